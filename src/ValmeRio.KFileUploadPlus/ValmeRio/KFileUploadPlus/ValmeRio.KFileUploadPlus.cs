/*
 * Supports handling of uploaded files in an ASP.NET pipeline. PreloadedWorkerRequest wraps an
 * HttpWorkerRequest so that body-related answers come from a byte array held in memory, while
 * EntityBodyStream reads a request body forward only, first from the preloaded bytes and then from
 * the connection. KUploadedFile describes one uploaded file whose bytes sit in a temporary file
 * that SaveAs moves to its destination, and KUploadedFileCollection finds those files by key or
 * index. LicenseSettings fills license data from a comma-separated file under the application's
 * base directory or from fixed defaults, and MachineIdentifier tries three WMI queries in turn.
 * Much of the text comes from StringResolver, which decrypts entries of an embedded resource on
 * demand, caches them under a lock, and depends on a seed that ChecksumCalculator derives from the
 * assembly's identity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web;

/// <summary>
/// Forwards nearly every call to the wrapped request but answers body-related calls from the array
/// passed in: the Content-Length header, the preloaded body and both the total and preloaded
/// lengths come from that array. ReadEntityBody returns 0, so no bytes come through this wrapper
/// beyond the array. With a null inner request, each forwarding member returns a neutral value
/// (null, zero, false, IntPtr.Zero, Guid.Empty or the current time) instead of throwing.
/// </summary>
internal sealed class PreloadedWorkerRequest : HttpWorkerRequest {
    // Fields
    private byte[] entityBody;
    /// <summary>
    /// May be null; every forwarding member checks it before use.
    /// </summary>
    private HttpWorkerRequest innerRequest;

    // Methods
    public PreloadedWorkerRequest(HttpWorkerRequest request, byte[] body) {
        this.innerRequest = request;
        // Only the array reference is stored, so later changes to the caller's array show through
        // GetPreloadedEntityBody.
        this.entityBody = body;
    }

    public override void CloseConnection() {
        if (this.innerRequest != null) {
            this.innerRequest.CloseConnection();
        }
    }

    public override void EndOfRequest() {
        if (this.innerRequest != null) {
            this.innerRequest.EndOfRequest();
        }
    }

    /// <summary>
    /// Equality and hashing are delegated, so the wrapper compares like the request it wraps;
    /// without one, it equals only null and hashes to zero.
    /// </summary>
    public override bool Equals(object obj) {
        if (this.innerRequest != null) {
            return this.innerRequest.Equals(obj);
        }
        return (obj == null);
    }

    public override void FlushResponse(bool finalFlush) {
        if (this.innerRequest != null) {
            this.innerRequest.FlushResponse(finalFlush);
        }
    }

    public override string GetAppPath() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetAppPath();
        }
        return null;
    }

    public override string GetAppPathTranslated() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetAppPathTranslated();
        }
        return null;
    }

    public override string GetAppPoolID() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetAppPoolID();
        }
        return null;
    }

    public override long GetBytesRead() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetBytesRead();
        }
        return 0L;
    }

    public override byte[] GetClientCertificate() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetClientCertificate();
        }
        return null;
    }

    public override byte[] GetClientCertificateBinaryIssuer() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetClientCertificateBinaryIssuer();
        }
        return null;
    }

    public override int GetClientCertificateEncoding() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetClientCertificateEncoding();
        }
        return 0;
    }

    public override byte[] GetClientCertificatePublicKey() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetClientCertificatePublicKey();
        }
        return null;
    }

    public override DateTime GetClientCertificateValidFrom() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetClientCertificateValidFrom();
        }
        // With no inner request there is no certificate, so both validity dates fall back to the
        // current local time.
        return DateTime.Now;
    }

    public override DateTime GetClientCertificateValidUntil() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetClientCertificateValidUntil();
        }
        return DateTime.Now;
    }

    public override long GetConnectionID() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetConnectionID();
        }
        return 0L;
    }

    public override string GetFilePath() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetFilePath();
        }
        return null;
    }

    public override string GetFilePathTranslated() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetFilePathTranslated();
        }
        return null;
    }

    public override int GetHashCode() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetHashCode();
        }
        return 0;
    }

    public override string GetHttpVerbName() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetHttpVerbName();
        }
        return null;
    }

    public override string GetHttpVersion() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetHttpVersion();
        }
        return null;
    }

    public override string GetKnownRequestHeader(int index) {
        // The Content-Length header is answered from the in-memory body, so the reported length
        // always matches the bytes this wrapper hands out.
        if (index == HeaderContentLength) {
            // A null body yields no header value at all, not the text "0".
            if (this.entityBody == null) {
                return null;
            }
            return this.entityBody.Length.ToString();
        }
        if (this.innerRequest != null) {
            return this.innerRequest.GetKnownRequestHeader(index);
        }
        return null;
    }

    public override string GetLocalAddress() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetLocalAddress();
        }
        return null;
    }

    public override int GetLocalPort() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetLocalPort();
        }
        return 0;
    }

    public override string GetPathInfo() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetPathInfo();
        }
        return null;
    }

    /// <summary>
    /// The stored array is returned only while an inner request exists, whereas the two length
    /// members below check the array alone.
    /// </summary>
    public override byte[] GetPreloadedEntityBody() {
        if (this.innerRequest != null) {
            return this.entityBody;
        }
        return null;
    }

    /// <summary>
    /// Copies the whole body into buffer at offset, so the buffer needs room for the full body past
    /// offset or BlockCopy throws. Example: a 10-byte body copied at offset 4 needs a buffer of at
    /// least 14 bytes and returns 10.
    /// </summary>
    public override int GetPreloadedEntityBody(byte[] buffer, int offset) {
        int length = 0;
        byte[] body = this.GetPreloadedEntityBody();
        if (body != null) {
            length = body.Length;
            Buffer.BlockCopy(body, 0, buffer, offset, length);
        }
        return length;
    }

    public override int GetPreloadedEntityBodyLength() {
        if (this.entityBody != null) {
            return this.entityBody.Length;
        }
        return 0;
    }

    public override string GetProtocol() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetProtocol();
        }
        return null;
    }

    public override string GetQueryString() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetQueryString();
        }
        return null;
    }

    public override byte[] GetQueryStringRawBytes() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetQueryStringRawBytes();
        }
        return null;
    }

    public override string GetRawUrl() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetRawUrl();
        }
        return null;
    }

    public override string GetRemoteAddress() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetRemoteAddress();
        }
        return null;
    }

    public override string GetRemoteName() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetRemoteName();
        }
        return null;
    }

    public override int GetRemotePort() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetRemotePort();
        }
        return 0;
    }

    public override int GetRequestReason() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetRequestReason();
        }
        return 0;
    }

    public override string GetServerName() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetServerName();
        }
        return null;
    }

    public override string GetServerVariable(string name) {
        if (this.innerRequest != null) {
            return this.innerRequest.GetServerVariable(name);
        }
        return null;
    }

    /// <summary>
    /// Matches the Content-Length answer from GetKnownRequestHeader, since both are the in-memory
    /// array's length.
    /// </summary>
    public override int GetTotalEntityBodyLength() {
        if (this.entityBody != null) {
            return this.entityBody.Length;
        }
        return 0;
    }

    public override string GetUnknownRequestHeader(string name) {
        if (this.innerRequest != null) {
            return this.innerRequest.GetUnknownRequestHeader(name);
        }
        return null;
    }

    public override string[][] GetUnknownRequestHeaders() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetUnknownRequestHeaders();
        }
        return null;
    }

    public override string GetUriPath() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetUriPath();
        }
        return null;
    }

    public override long GetUrlContextID() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetUrlContextID();
        }
        return 0L;
    }

    public override IntPtr GetUserToken() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetUserToken();
        }
        return IntPtr.Zero;
    }

    public override IntPtr GetVirtualPathToken() {
        if (this.innerRequest != null) {
            return this.innerRequest.GetVirtualPathToken();
        }
        return IntPtr.Zero;
    }

    public override bool HeadersSent() {
        return ((this.innerRequest != null) && this.innerRequest.HeadersSent());
    }

    public override bool IsClientConnected() {
        return ((this.innerRequest != null) && this.innerRequest.IsClientConnected());
    }

    /// <summary>
    /// Unlike the length members, this answer comes from the wrapped request, not from the stored
    /// array.
    /// </summary>
    public override bool IsEntireEntityBodyIsPreloaded() {
        return ((this.innerRequest != null) && this.innerRequest.IsEntireEntityBodyIsPreloaded());
    }

    public override bool IsSecure() {
        return ((this.innerRequest != null) && this.innerRequest.IsSecure());
    }

    public override string MapPath(string virtualPath) {
        if (this.innerRequest != null) {
            return this.innerRequest.MapPath(virtualPath);
        }
        return null;
    }

    /// <summary>
    /// Returns 0, meaning no body bytes can be read through this wrapper beyond the stored array.
    /// </summary>
    public override int ReadEntityBody(byte[] buffer, int size) {
        return 0;
    }

    public override int ReadEntityBody(byte[] buffer, int offset, int size) {
        return 0;
    }

    public override void SendCalculatedContentLength(int contentLength) {
        if (this.innerRequest != null) {
            this.innerRequest.SendCalculatedContentLength(contentLength);
        }
    }

    public override void SendCalculatedContentLength(long contentLength) {
        if (this.innerRequest != null) {
            this.innerRequest.SendCalculatedContentLength(contentLength);
        }
    }

    public override void SendKnownResponseHeader(int index, string value) {
        if (this.innerRequest != null) {
            this.innerRequest.SendKnownResponseHeader(index, value);
        }
    }

    public override void SendResponseFromFile(IntPtr handle, long offset, long length) {
        if (this.innerRequest != null) {
            this.innerRequest.SendResponseFromFile(handle, offset, length);
        }
    }

    public override void SendResponseFromFile(string filename, long offset, long length) {
        if (this.innerRequest != null) {
            this.innerRequest.SendResponseFromFile(filename, offset, length);
        }
    }

    public override void SendResponseFromMemory(byte[] data, int length) {
        if (this.innerRequest != null) {
            this.innerRequest.SendResponseFromMemory(data, length);
        }
    }

    public override void SendResponseFromMemory(IntPtr data, int length) {
        if (this.innerRequest != null) {
            this.innerRequest.SendResponseFromMemory(data, length);
        }
    }

    public override void SendStatus(int statusCode, string statusDescription) {
        if (this.innerRequest != null) {
            this.innerRequest.SendStatus(statusCode, statusDescription);
        }
    }

    public override void SendUnknownResponseHeader(string name, string value) {
        if (this.innerRequest != null) {
            this.innerRequest.SendUnknownResponseHeader(name, value);
        }
    }

    public override void SetEndOfSendNotification(HttpWorkerRequest.EndOfSendNotification callback, object extraData) {
        if (this.innerRequest != null) {
            this.innerRequest.SetEndOfSendNotification(callback, extraData);
        }
    }

    /// <summary>
    /// Without an inner request this returns null rather than the type name that Object.ToString
    /// would give.
    /// </summary>
    public override string ToString() {
        if (this.innerRequest != null) {
            return this.innerRequest.ToString();
        }
        return null;
    }


    // Properties
    public override string MachineConfigPath {
        get {
            if (this.innerRequest != null) {
                return this.innerRequest.MachineConfigPath;
            }
            return null;
        }
    }

    public override string MachineInstallDirectory {
        get {
            if (this.innerRequest != null) {
                return this.innerRequest.MachineInstallDirectory;
            }
            return null;
        }
    }

    public override Guid RequestTraceIdentifier {
        get {
            if (this.innerRequest != null) {
                return this.innerRequest.RequestTraceIdentifier;
            }
            return Guid.Empty;
        }
    }

    public override string RootWebConfigPath {
        get {
            if (this.innerRequest != null) {
                return this.innerRequest.RootWebConfigPath;
            }
            return null;
        }
    }
}

internal sealed partial class RequestDetails {
    // Fields
    private string name;
    private string fileName;
    private string contentType;
    private string tempFileName;
    private long contentLength;
    private string key;
}

internal sealed partial class AppConstants {
    // Methods
    public AppConstants() {
    }


    // Properties
    public static string[] LookupKeys {
        // Reading either property initializes both members of Fields together, so the first read
        // of LookupKeys also loads the license file, and the first read of SharedSettings also
        // resolves the seven keys.
        get {
            return Fields.LookupKeys;
        }
    }

    public static LicenseSettings SharedSettings {
        get {
            return Fields.SharedSettings;
        }
    }

    // Nested Types
    // The fields are resolved on their first use, not on the first call of any member, so the
    // members that need no resolved text run without them.
    private static class Fields {
        // Fields
        public static string[] LookupKeys = new string[] {
            StringResolver.ResolveString(570567379),
            StringResolver.ResolveString(570567421),
            StringResolver.ResolveString(570567298),
            StringResolver.ResolveString(570567319),
            StringResolver.ResolveString(570567347),
            StringResolver.ResolveString(570566982),
            StringResolver.ResolveString(570566997)
        };
        /// <summary>
        /// One instance per application domain, shared by every caller; its constructor reads the
        /// license file whose name is resolved here.
        /// </summary>
        public static LicenseSettings SharedSettings = new LicenseSettings(StringResolver.ResolveString(570567155));
    }
}

internal sealed partial class EntityBodyStream : Stream {
    // Methods
    public EntityBodyStream(HttpWorkerRequest request) {
        this.innerRequest = request;
        // A request with no preloaded body starts directly on the connection; otherwise
        // readPreloaded keeps its initial true value until a preloaded read falls short.
        this.preloadedBody = request.GetPreloadedEntityBody();
        if (this.preloadedBody == null) {
            this.readPreloaded = false;
        }
    }

    /// <summary>
    /// The stream is read-only and forward-only: Flush, Seek, SetLength, Write and setting Position
    /// all throw NotSupportedException.
    /// </summary>
    public override void Flush() {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Serves each read from the preloaded bytes while they last. Example: if ReadPreloaded returns
    /// 100 bytes for a count of 4096, the connection is asked for 3996 more bytes at offset + 100,
    /// provided the client is still connected and the body was not fully preloaded, and the two
    /// counts are added.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count) {
        int bytesRead = 0;
        if (this.readPreloaded) {
            bytesRead = this.ReadPreloaded(buffer, offset, count);
            if (bytesRead < count) {
                if (this.innerRequest.IsClientConnected() && !this.innerRequest.IsEntireEntityBodyIsPreloaded()) {
                    bytesRead = checked(bytesRead + this.ReadFromConnection(buffer, offset + bytesRead, count - bytesRead));
                }
                // Set after the first short preloaded read, so later calls go only to the
                // connection and never back to the preloaded bytes.
                this.readPreloaded = false;
            }
        } else if (this.innerRequest.IsClientConnected() && !this.innerRequest.IsEntireEntityBodyIsPreloaded()) {
            bytesRead = this.ReadFromConnection(buffer, offset, count);
        }
        // Position counts every byte handed out from either source; checked arithmetic throws
        // OverflowException rather than wrapping.
        this.position = checked(this.position + bytesRead);
        // A read that yields no bytes throws a plain Exception instead of returning 0, so callers
        // must stop on their own, for example once Position reaches Length.
        if (bytesRead == 0) {
            throw new Exception();
        }
        return bytesRead;
    }

    public override long Seek(long offset, SeekOrigin origin) {
        throw new NotSupportedException();
    }

    public override void SetLength(long value) {
        throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count) {
        throw new NotSupportedException();
    }


    // Properties
    public override bool CanRead {
        get {
            return true;
        }
    }

    public override bool CanSeek {
        get {
            return false;
        }
    }

    public override bool CanWrite {
        get {
            return false;
        }
    }

    public override long Position {
        get {
            return this.position;
        }
        set {
            throw new NotSupportedException();
        }
    }

    public override long Length {
        get {
            // Length comes from the Content-Length header and throws if that header is missing or
            // not a number.
            return long.Parse(this.innerRequest.GetKnownRequestHeader(HttpWorkerRequest.HeaderContentLength));
        }
    }

    // Fields
    protected HttpWorkerRequest innerRequest;
    /// <summary>
    /// Total bytes returned by Read so far; only Read advances it.
    /// </summary>
    protected long position;
    private byte[] preloadedBody;
    /// <summary>
    /// Chooses which source Read tries first; it goes false for good once the preloaded bytes fall
    /// short or are absent.
    /// </summary>
    private bool readPreloaded = true;
}

internal sealed partial class LicenseSettings {
    // Fields
    private LicenseData license;
    private bool isChecked;
    private string message;
    private int counter;

    // Methods
    public LicenseSettings() {
        // Builds a disabled license with exactly two resolved feature entries, a fixed expiry date
        // and 30 trial days, without touching the file system.
        this.message = string.Empty;
        this.license = new LicenseData();
        this.license.ProductName = string.Empty;
        this.license.LicenseKey = string.Empty;
        this.license.Edition = LicenseEdition.disable;
        this.license.Features = new string[2];
        this.license.Features[0] = StringResolver.ResolveString(570567085);
        this.license.Features[1] = StringResolver.ResolveString(570567092);
        this.license.ExpiryDate = new DateTime(2012, 1, 1);
        this.license.TrialDays = 30;
        this.license.Notes = string.Empty;
    }

    /// <summary>
    /// Stores the arguments as given: the features array is kept by reference and Notes stays null.
    /// </summary>
    public LicenseSettings(string productName, string licenseKey, LicenseEdition edition, string[] features, DateTime expiryDate, int trialDays) {
        this.message = string.Empty;
        this.license = new LicenseData();
        this.license.ProductName = productName;
        this.license.LicenseKey = licenseKey;
        this.license.Edition = edition;
        this.license.Features = features;
        this.license.ExpiryDate = expiryDate;
        this.license.TrialDays = trialDays;
    }

    /// <summary>
    /// Reads the license from fileName in a directory derived from the application's base
    /// directory. The path is that directory with one resolved text replaced by another, then a
    /// resolved segment, then fileName.
    /// </summary>
    public LicenseSettings(string fileName) {
        StreamReader reader = null;
        this.message = string.Empty;
        this.license = new LicenseData();
        bool useDefaults = false;
        // The same path is built twice, once for the existence test and once to open the file, so
        // a change to one expression must be made to both.
        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory.ToString().Replace(StringResolver.ResolveString(570567387), StringResolver.ResolveString(570568643)) + StringResolver.ResolveString(570566747) + fileName)) {
            try {
                reader = File.OpenText(AppDomain.CurrentDomain.BaseDirectory.ToString().Replace(StringResolver.ResolveString(570567387), StringResolver.ResolveString(570568643)) + StringResolver.ResolveString(570566747) + fileName);
                string content = reader.ReadToEnd();
                if ((content != null) && (content != string.Empty)) {
                    // The content is split on commas: part 0 is the product name, part 1 the key,
                    // part 2 the edition as an integer, and each part from index 3 on becomes an
                    // extra feature after the two fixed ones. Example: "P,K,1,A,B" gives five
                    // parts, a features array of four, and A and B at indices 2 and 3.
                    string[] parts = content.Split(new char[] { ',' });
                    this.license.ProductName = parts[0];
                    this.license.LicenseKey = parts[1];
                    this.license.Edition = (LicenseEdition)int.Parse(parts[2]);
                    // The expiry date and trial days are fixed here and are not read from the
                    // file.
                    this.license.ExpiryDate = new DateTime(2005, 12, 12);
                    this.license.TrialDays = 30;
                    this.license.Features = new string[checked(parts.Length - 1)];
                    this.license.Features[0] = this.az(this.az(AppConstants.an(StringResolver.ResolveString(570567085))) + StringResolver.ResolveString(570566743));
                    this.license.Features[1] = this.az(this.az(AppConstants.an(StringResolver.ResolveString(570567092))) + StringResolver.ResolveString(570566743));
                    if (parts != null) {
                        int sourceIndex = 3;
                        int targetIndex = 2;
                        while (sourceIndex < parts.Length) {
                            this.license.Features[targetIndex] = parts[sourceIndex];
                            sourceIndex = checked(sourceIndex + 1);
                            targetIndex = checked(targetIndex + 1);
                        }
                    }
                } else {
                    // An empty file is handled like a missing one.
                    useDefaults = true;
                }
            } catch (Exception) {
                // Any failure while reading or parsing, such as fewer than three parts or a
                // non-numeric edition, falls through to the defaults below, which overwrite the
                // fields already set.
                useDefaults = true;
            } finally {
                if (reader != null) {
                    // Closed in finally so the file handle is released even when parsing throws.
                    reader.Close();
                }
            }
        } else {
            useDefaults = true;
        }
        // The defaults give a disabled edition with only the two fixed features.
        if (useDefaults) {
            this.license.ProductName = StringResolver.ResolveString(570566758);
            this.license.LicenseKey = StringResolver.ResolveString(570566769);
            this.license.Edition = LicenseEdition.disable;
            this.license.Features = new string[2];
            this.license.Features[0] = this.az(this.az(AppConstants.an(StringResolver.ResolveString(570567085))) + StringResolver.ResolveString(570566743));
            this.license.Features[1] = this.az(this.az(AppConstants.an(StringResolver.ResolveString(570567092))) + StringResolver.ResolveString(570566743));
            this.license.ExpiryDate = new DateTime(2012, 1, 1);
            this.license.TrialDays = 30;
        }
    }

    // Nested Types
    private struct LicenseData {
        // Fields
        public string ProductName;
        public string LicenseKey;
        public LicenseEdition Edition;
        /// <summary>
        /// The first two slots hold fixed features; the file constructor puts the file's extra
        /// parts after them.
        /// </summary>
        public string[] Features;
        public DateTime ExpiryDate;
        public int TrialDays;
        public string Notes;
    }
}

/// <summary>
/// Returns the first non-empty answer from three WMI queries tried in a fixed order, and throws
/// only when all three come back empty.
/// </summary>
internal sealed class MachineIdentifier {
    // Methods
    public static string GetMachineId() {
        string machineId = QueryPrimaryId();
        if (string.IsNullOrEmpty(machineId)) {
            machineId = QuerySecondaryId();
            if (string.IsNullOrEmpty(machineId)) {
                machineId = QueryTertiaryId();
                if (string.IsNullOrEmpty(machineId)) {
                    // The message is resolved text; callers receive a plain Exception.
                    throw new Exception(StringResolver.ResolveString(570566531));
                }
            }
        }
        return machineId;
    }

    /// <summary>
    /// Takes the resolved property from the first instance that has it and stops there. A
    /// ManagementException gives an empty result, but other exception types propagate out of
    /// GetMachineId.
    /// </summary>
    private static string QueryPrimaryId() {
        string result = string.Empty;
        try {
            ManagementObjectCollection instances = null;
            ManagementClass managementClass = new ManagementClass(StringResolver.ResolveString(570566226));
            if (managementClass != null) {
                instances = managementClass.GetInstances();
            }
            if (instances != null) {
                foreach (ManagementObject instance in instances) {
                    if (((instance != null) && (instance[StringResolver.ResolveString(570566266)] != null)) && (result == string.Empty)) {
                        result = result + instance[StringResolver.ResolveString(570566266)].ToString();
                        break;
                    }
                }
            }
        } catch (ManagementException) {
            result = string.Empty;
        }
        // Trimmed so that a value made only of whitespace counts as empty in GetMachineId.
        return result.Trim();
    }

    /// <summary>
    /// Concatenates the property from every instance that has it, in enumeration order, and then
    /// removes every occurrence of one resolved text. Any exception gives an empty result; unlike
    /// the first query, the result is not trimmed.
    /// </summary>
    private static string QueryTertiaryId() {
        string result = string.Empty;
        try {
            ManagementClass managementClass = new ManagementClass(StringResolver.ResolveString(570566147));
            ManagementObjectCollection instances = managementClass.GetInstances();
            foreach (ManagementObject instance in instances) {
                if (instance[StringResolver.ResolveString(570566203)] != null) {
                    result = result + instance[StringResolver.ResolveString(570566203)].ToString();
                }
            }
            result = result.Replace(StringResolver.ResolveString(570566348), string.Empty);
        } catch (Exception) {
            result = string.Empty;
        }
        return result;
    }

    /// <summary>
    /// Builds the identifier from three properties of the first instance only. A missing property
    /// or a null value throws inside the try, which gives an empty result and sends GetMachineId on
    /// to the next query.
    /// </summary>
    private static string QuerySecondaryId() {
        string result = string.Empty;
        try {
            ManagementClass managementClass = new ManagementClass(StringResolver.ResolveString(570566340));
            ManagementObjectCollection instances = managementClass.GetInstances();
            foreach (ManagementObject instance in instances) {
                if (result == string.Empty) {
                    result = instance.Properties[StringResolver.ResolveString(570566378)].Value.ToString();
                    result = result + instance.Properties[StringResolver.ResolveString(570566396)].Value.ToString();
                    result = result + instance.Properties[StringResolver.ResolveString(570566287)].Value.ToString();
                    break;
                }
            }
        } catch (Exception) {
            result = string.Empty;
        }
        return result;
    }
}

/// <summary>
/// Maps an integer id to text stored encrypted in an embedded resource and caches the results in a
/// dictionary that every caller shares.
/// </summary>
internal static class StringResolver {
    // Fields
    private static BinaryReader reader;
    /// <summary>
    /// Key shared by every entry when the resource header gives a non-zero key length; otherwise
    /// each entry's key is read with the entry.
    /// </summary>
    private static byte[] fixedKey;
    /// <summary>
    /// Length of each entry's key when no shared key exists; -1 means each entry stores its own
    /// length.
    /// </summary>
    private static short storedKeyLength;
    /// <summary>
    /// Built up from stack-frame checks while the resource is opened; the decoding steps compare
    /// values derived from it against fixed numbers to choose their branches.
    /// </summary>
    private static int state;
    /// <summary>
    /// The assembly's public key token, or null when it has none; used as an extra XOR mask on
    /// decrypted bytes.
    /// </summary>
    private static byte[] publicKeyToken;
    private static int storedSeed;
    /// <summary>
    /// The capacity equals the entry count at which the resource is released.
    /// </summary>
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(142);

    // Methods
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    internal static string ResolveString(int id) {
        string text;
        string result;
        int seed;
        int position;
        int flags;
        byte[] key;
        Dictionary<int, string> cacheLock;
        // The whole lookup runs under the lock on the cache, because the reader and its stream
        // position are shared by all callers.
        Monitor.Enter(cacheLock = cache);
        try {
            while (true) {
                // Cached ids return at once; the loop repeats only when an entry redirects to
                // another id.
                if (cache.TryGetValue(id, out text)) {
                    return text;
                }
                // The resource is opened lazily: on the first lookup, or on the first uncached
                // lookup after a full cache released the reader.
                if (reader == null) {
                    Assembly executing = Assembly.GetExecutingAssembly();
                    Assembly assembly = Assembly.GetCallingAssembly();
                    state = 1610370;
                    Stream resource = executing.GetManifestResourceStream("\u2000\u2009\u2002\u2000\u2008\u200A\u2002\u2007\u2000\u200A");
                    int depth = 1;
                    // The calling frame's declaring type, and whether there is one at all, change
                    // state, and state later decides whether the decoded text is returned or
                    // replaced.
                    StackTrace trace = new StackTrace(depth, false);
                    state ^= 6470 | depth;
                    depth--;
                    StackFrame frame = trace.GetFrame(depth);
                    MethodBase method = (frame != null) ? frame.GetMethod() : null;
                    state ^= depth + 128;
                    Type declaringType = (method != null) ? method.DeclaringType : null;
                    if (frame == null) {
                        state ^= 219315;
                    }
                    bool suspicious = (object)declaringType == (object)typeof(RuntimeMethodHandle);
                    state ^= 160;
                    if (!suspicious) {
                        suspicious = (object)declaringType == null;
                        if (suspicious) {
                            state ^= 219283;
                        }
                    }
                    if (suspicious == (trace != null)) {
                        state ^= 32;
                    }
                    state ^= 6502 | (depth + 1);
                    reader = new BinaryReader(resource);
                    // The header's first short, XORed with a constant, gives the shared key
                    // length; zero means there is no shared key, and the next short then gives the
                    // per-entry length.
                    short keyLength = (short)(reader.ReadInt16() ^ unchecked((short)~-(-~~-~-~8027)));
                    if (keyLength == 0) {
                        storedKeyLength = (short)(reader.ReadInt16() ^ unchecked((short)(-~~-(-~-~~8836))));
                    } else {
                        fixedKey = reader.ReadBytes((int)keyLength);
                    }
                    assembly = executing;
                    AssemblyName name;
                    try {
                        // If GetName throws, the name is rebuilt from the assembly's full display
                        // name.
                        name = assembly.GetName();
                    } catch {
                        name = new AssemblyName(assembly.FullName);
                    }
                    publicKeyToken = name.GetPublicKeyToken();
                    // An empty token is treated like no token at all.
                    if ((publicKeyToken != null) && (publicKeyToken.Length == 0)) {
                        publicKeyToken = null;
                    }
                    seed = 1186380356;
                    long checksum = ChecksumCalculator.ComputeChecksum();
                    // Mixes in the low 32 bits of ComputeChecksum, so entry positions and keys
                    // depend on the assembly's name, token and metadata tokens; a change to any of
                    // these moves every lookup to a different position.
                    seed ^= (int)(uint)checksum;
                    seed ^= unchecked(-~~-(-~-~~838885885));
                    storedSeed = seed;
                    state = (state & 268435314) ^ 6788;
                } else {
                    seed = storedSeed;
                }
                // Each id maps to a byte offset in the resource by XOR with a constant and the
                // seed; no range check is made before seeking.
                position = (id ^ 840442963) ^ seed;
                reader.BaseStream.Position = position;
                if (fixedKey != null) {
                    key = fixedKey;
                } else {
                    short length;
                    // A stored length of -1 means the entry starts with its own key length, XORed
                    // with a constant and the position.
                    if (storedKeyLength == -1) {
                        length = (short)(reader.ReadInt16() ^ -3678 ^ position);
                    } else {
                        length = storedKeyLength;
                    }
                    if (length == 0) {
                        // DecryptBytes indexes the key, so an entry decoded with a null key cannot
                        // be read.
                        key = null;
                    } else {
                        key = reader.ReadBytes((int)length);
                        for (int index = 0; index != key.Length; index++) {
                            // Each key byte is XORed with one byte of the stored seed, cycling
                            // from low to high: byte 0 uses bits 0 to 7, byte 1 bits 8 to 15, and
                            // byte 4 bits 0 to 7 again.
                            key[index] ^= (byte)(storedSeed >> ((index & 3) << 3));
                        }
                    }
                }
                // The next int, unmasked, is either -2 for a redirect or the entry's flags and
                // stored length.
                flags = reader.ReadInt32() ^ position ^ unchecked(-~~-(-~~-~-~25993126)) ^ seed;
                if (flags != -2) {
                    break;
                }
                byte[] redirect = reader.ReadBytes(4);
                id = -25993128 ^ seed;
                // The four redirect bytes at indices 1, 3, 0 and 2 form a value from high byte to
                // low, XORed with the negated seed constant. The text is later cached under this
                // new id, so the requesting id is never cached itself and repeats the redirect
                // read on each request.
                id = (redirect[2] | (redirect[3] << 16) | (redirect[0] << 8) | (redirect[1] << 24)) ^ -id;
            }
            bool isAnsi = (flags & int.MinValue) != 0;
            bool isCompressed = (flags & 0x40000000) != 0;
            bool skipCache = (flags & 0x20000000) != 0;
            // The top three bits are flags (8-bit text, compressed, not cached) and the low 29
            // bits are the stored byte count. Example: 0x40000010 marks a compressed entry with 16
            // stored bytes.
            flags &= 0x1FFFFFFF;
            // DecryptBytes decrypts in place and returns the same array.
            byte[] data = ByteDecryptor.DecryptBytes(key, reader.ReadBytes(flags));
            // The mask runs when the token's presence differs from state differing from its fixed
            // value; with state at that value, it runs exactly when a token exists. Each byte is
            // XORed with a token byte, cycling through eight and rotated left by three bits: token
            // byte 0x81 gives mask 0x0C.
            if ((publicKeyToken != null) != (state != 1607814)) {
                for (int index = 0; index < flags; index++) {
                    byte mask = publicKeyToken[index & 7];
                    mask = (byte)((mask << 3) | (mask >> 5));
                    data[index] = (byte)(data[index] ^ mask);
                }
            }
            int check = state - 12;
            byte[] plain;
            int plainLength;
            if (!isCompressed) {
                plain = data;
                plainLength = flags;
            } else {
                // A compressed entry begins with its unpacked length, whose bytes at indices 1, 0,
                // 3 and 2 run from high to low; the packed data starts at offset 4.
                plainLength = data[2] | (data[0] << 16) | (data[3] << 8) | (data[1] << 24);
                plain = new byte[plainLength];
                Decompress(data, 4, plain);
            }
            // Text flagged as 8-bit widens each byte to one char; all other text is read as UTF-16
            // little-endian.
            if (isAnsi && (check == 1607802)) {
                char[] chars = new char[plainLength];
                for (int index = 0; index < plainLength; index++) {
                    chars[index] = (char)plain[index];
                }
                text = new string(chars);
            } else {
                text = Encoding.Unicode.GetString(plain, 0, plain.Length);
            }
            check += (127 + (check & 3)) << 5;
            // Unless check ends at the fixed value, the decoded text is dropped and replaced by a
            // hexadecimal string computed from id and the stored length.
            if (check != 1611930) {
                text = ((id + flags) ^ 936568 ^ (check & 1293)).ToString("X");
            }
            // Uncached entries are decoded again on every request. Cached text is interned, and
            // once 142 entries are cached the reader, token and shared key are released; any later
            // lookup of an id not in the cache reopens the resource through the branch above.
            if (!skipCache) {
                text = string.Intern(text);
                cache.Add(id, text);
                if (cache.Count == 142) {
                    reader.Close();
                    reader = null;
                    publicKeyToken = null;
                    fixedKey = null;
                }
            }
            result = text;
        } finally {
            Monitor.Exit(cacheLock);
        }
        return result;
    }

    /// <summary>
    /// A flag byte comes before each group of eight items and is read from its lowest bit up; a set
    /// bit marks a two-byte back-reference and a clear bit a literal byte. Example: bytes 0x05 0x10
    /// copy (0x05 &gt;&gt; 2) + 3 = 4 bytes from 0x510 &amp; 0x3FF = 272 bytes back.
    /// </summary>
    private static void Decompress(byte[] source, int offset, byte[] target) {
        int written = 0;
        int flagByte = 0;
        int bit = 0x80;
        int length = target.Length;
        while (written < length) {
            bit = bit << 1;
            if (bit == 0x100) {
                bit = 1;
                flagByte = source[offset++];
            }
            if ((flagByte & bit) != 0) {
                int count = (source[offset] >> 2) + 3;
                int distance = ((source[offset] << 8) | source[offset + 1]) & 0x3ff;
                offset += 2;
                int from = written - distance;
                // A reference that reaches before the start of the output ends decoding, and the
                // rest of target keeps its zero bytes.
                if (from < 0) {
                    return;
                }
                // The copy runs forward one byte at a time, so a distance shorter than the count
                // repeats recent output.
                while (((count = count - 1) >= 0) && (written < length)) {
                    target[written++] = target[from++];
                }
            } else {
                target[written++] = source[offset++];
            }
        }
    }
}

internal static class ByteDecryptor {
    // Methods
    public static byte[] DecryptBytes(byte[] key, byte[] data) {
        // Decrypts in place and needs a key of at least three bytes. Each byte is XORed with
        // key[1], with the previous ciphertext byte plus 3, and with one byte of a linear
        // congruential generator seeded from key[0], key[2] and the first chaining value.
        byte keyByte = key[1];
        int length = data.Length;
        // Chaining value for byte 0: with a length of 5 and key[1] = 0x10, it is 16 ^ 0x17 = 0x07.
        byte previous = (byte)(length + 11 ^ keyByte + 7);
        uint generator = (uint)(((key[0] | (((uint)key[2]) << 8))) + (((uint)previous) << 3));
        ushort random = 0;
        for (int index = 0; index < length; index++) {
            // Each generator step supplies two bytes, low byte first, so the generator advances
            // only on even indices.
            if ((index & 1) == 0) {
                generator = (generator * 0x343FD) + 0x269EC3;
                random = (ushort)(generator >> 0x10);
            }
            byte randomByte = (byte)random;
            random = (ushort)(random >> 8);
            byte current = data[index];
            data[index] = (byte)((((current ^ keyByte) ^ (previous + 3)) ^ randomByte));
            // Chains on the ciphertext byte, saved before it was overwritten, not on the
            // plaintext.
            previous = current;
        }
        return data;
    }
}

internal static partial class ChecksumCalculator {
    // Fields
    private static ChecksumState state = new ChecksumState();

    /// <summary>
    /// Returns a fixed constant when called from another assembly or when CheckCallerFrame rejects
    /// the frame. Otherwise it computes a 64-bit hash once under a lock, caches it in state, and
    /// returns the cached value on later calls; a stored 0 means not yet computed.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    internal static long ComputeChecksum() {
        if (((object)Assembly.GetCallingAssembly() != (object)typeof(ChecksumCalculator).Assembly) || !IsTrustedCaller()) {
            return 5038234971328056794L;
        }
        long checksum;
        long result;
        ChecksumState stateLock;
        Monitor.Enter(stateLock = state);
        try {
            checksum = state.GetChecksum();
            if (checksum == 0L) {
                Assembly assembly = Assembly.GetExecutingAssembly();
                List<byte> bytes = new List<byte>();
                AssemblyName name;
                try {
                    name = assembly.GetName();
                } catch {
                    name = new AssemblyName(assembly.FullName);
                }
                byte[] token = name.GetPublicKeyToken();
                if ((token != null) && (token.Length == 0)) {
                    token = null;
                }
                // The hash input is the public key token if any, the simple name as UTF-16 bytes,
                // and then this type's metadata token and ModuleAnchor.GetModuleToken, interleaved
                // as type byte 3, module byte 2, type byte 1, module byte 0, type byte 2, module
                // byte 1, type byte 0, module byte 3.
                if (token != null) {
                    bytes.AddRange(token);
                }
                bytes.AddRange(Encoding.Unicode.GetBytes(name.Name));
                int typeToken = GetToken(typeof(ChecksumCalculator));
                int moduleValue = ModuleAnchor.GetModuleToken();
                bytes.Add((byte)(typeToken >> 24));
                bytes.Add((byte)(moduleValue >> 0x10));
                bytes.Add((byte)(typeToken >> 8));
                bytes.Add((byte)moduleValue);
                bytes.Add((byte)(typeToken >> 0x10));
                bytes.Add((byte)(moduleValue >> 8));
                bytes.Add((byte)typeToken);
                bytes.Add((byte)(moduleValue >> 0x18));
                int count = bytes.Count;
                ulong hash = 0L;
                // Each byte is added and mixed with a left shift of 20 and a right shift of 12;
                // list entries are zeroed as they are consumed.
                for (int index = 0; index != count; index++) {
                    hash += bytes[index];
                    hash += hash << 20;
                    hash ^= hash >> 12;
                    bytes[index] = 0;
                }
                // Final mixing and XOR with a constant; a change to the assembly's name, token or
                // these metadata tokens changes the result and so every string position in
                // StringResolver.
                hash += hash << 6;
                hash ^= hash >> 0x16;
                hash += hash << 30;
                checksum = (long)hash;
                checksum ^= -7417331041095209846L;
                state.SetChecksum(checksum);
            }
            result = checksum;
        } finally {
            Monitor.Exit(stateLock);
        }
        return result;
    }

    /// <summary>
    /// Returns CheckCallerFrame's answer unchanged; NoInlining keeps the frame count that
    /// CheckCallerFrame relies on.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller() {
        if (!CheckCallerFrame()) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Frame 3 counts from this method: 0 is CheckCallerFrame, 1 IsTrustedCaller, 2 ComputeChecksum
    /// or ComputeExpected, and 3 their caller. It passes only if that frame's method is declared in
    /// this assembly and not on RuntimeMethodHandle; a missing frame or type fails.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    private static bool CheckCallerFrame() {
        StackTrace trace = new StackTrace();
        StackFrame frame = trace.GetFrame(3);
        MethodBase method = (frame != null) ? frame.GetMethod() : null;
        Type declaringType = (method != null) ? method.DeclaringType : null;
        if ((object)declaringType == (object)typeof(RuntimeMethodHandle)) {
            return false;
        }
        if ((object)declaringType == null) {
            return false;
        }
        if ((object)declaringType.Assembly != (object)typeof(ChecksumCalculator).Assembly) {
            return false;
        }
        return true;
    }

    private static int GetToken(Type type) {
        return type.MetadataToken;
    }

    // Nested Types
    private sealed partial class ChecksumState {
        // Fields
        private int low;
        private int high;

        // Methods
        internal ChecksumState() {
            // Starts at zero, which ComputeChecksum reads as not yet computed.
            this.SetChecksum(0L);
        }
    }

    private sealed partial class ModuleAnchor {
    }

    private sealed class PaddingAnchor {
    }

    /// <summary>
    /// Has no members; only its metadata token is used, in IntegrityProbe.
    /// </summary>
    private sealed class TypeAnchor {
    }

    private sealed class ReservedAnchor {
    }

    private sealed partial class SeedProvider {
    }

    /// <summary>
    /// ComputeExpected returns a fixed constant for callers from another assembly or callers
    /// rejected by CheckCallerFrame. Otherwise it combines the metadata tokens of several nested
    /// types and a constant through the Arithmetic helpers and SeedProvider.GetTypeToken, so
    /// reordering those types changes the result.
    /// </summary>
    private sealed class IntegrityProbe {
        // Methods
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static int ComputeExpected() {
            if (((object)Assembly.GetCallingAssembly() != (object)typeof(ChecksumCalculator.IntegrityProbe).Assembly) || !ChecksumCalculator.IsTrustedCaller()) {
                return 1106695601;
            }
            return ChecksumCalculator.Arithmetic.Xor(ChecksumCalculator.GetToken(typeof(ChecksumCalculator.IntegrityProbe)), ChecksumCalculator.Arithmetic.Multiply(ChecksumCalculator.Arithmetic.Add(ChecksumCalculator.GetToken(typeof(ChecksumCalculator.SeedProvider)), ChecksumCalculator.GetToken(typeof(ChecksumCalculator.ModuleAnchor))), ChecksumCalculator.Arithmetic.Multiply(ChecksumCalculator.GetToken(typeof(ChecksumCalculator.TypeAnchor)) ^ unchecked(-~~-(-~~-~-~223987645)), ChecksumCalculator.SeedProvider.GetTypeToken())));
        }
    }
}

namespace ValmeRio.KFileUploadPlus {
    /// <summary>
    /// After a successful SaveAs the temporary file has been moved, so TempFileName no longer names
    /// an existing file and InputStream then throws.
    /// </summary>
    public sealed class KUploadedFile {
        // Fields
        private long contentLength;
        private string contentType;
        private string fileName;
        private Stream inputStream;
        /// <summary>
        /// The key matched by KUploadedFileCollection's string indexer; it can be set only through
        /// SetKey from within this assembly.
        /// </summary>
        private string key;
        private string tempFileName;

        // Methods
        public KUploadedFile() {
        }

        internal string GetKey() {
            return this.key;
        }
        internal void SetKey(string value) {
            this.key = value;
        }


        // Properties
        public string ContentType {
            get {
                return this.contentType;
            }
            set {
                this.contentType = value;
            }
        }

        public string FileName {
            get {
                return this.fileName;
            }
            set {
                this.fileName = value;
            }
        }

        /// <summary>
        /// Each read opens a new read-only stream on the temporary file; the caller must close it,
        /// and the file must exist.
        /// </summary>
        public Stream InputStream {
            get {
                try {
                    this.inputStream = new FileStream(this.TempFileName, FileMode.Open, FileAccess.Read);
                } catch (Exception error) {
                    // The field is cleared before rethrowing, so a failed open leaves no earlier
                    // stream in it.
                    this.inputStream = null;
                    throw error;
                }
                return this.inputStream;
            }
        }

        /// <summary>
        /// Set by whoever fills the object; nothing here checks it against the temporary file's
        /// size.
        /// </summary>
        public long ContentLength {
            get {
                return this.contentLength;
            }
            set {
                this.contentLength = value;
            }
        }

        public string TempFileName {
            get {
                return this.tempFileName;
            }
            set {
                this.tempFileName = value;
            }
        }

        // Methods
        public void SaveAs(string FileName, bool Overwrite) {
            // Returns silently, with nothing saved, when either the original file name or the
            // temporary path is null or empty.
            if (((this.FileName == null) || (this.FileName == string.Empty)) || ((this.TempFileName == null) || (this.TempFileName == string.Empty))) {
                return;
            }
            // Relative destinations are mapped against the current request, which requires
            // HttpContext.Current.
            if (AppConstants.IsRelativePath(FileName)) {
                FileName = HttpContext.Current.Request.MapPath(FileName);
            }
            try {
                // With Overwrite set, an existing destination is deleted first because File.Move
                // fails when the target exists; without it, an existing file raises an exception
                // before anything is moved.
                if (Overwrite) {
                    if (File.Exists(FileName)) {
                        File.Delete(FileName);
                    }
                } else if (File.Exists(FileName)) {
                    throw new Exception(StringResolver.ResolveString(570565312));
                }
                // A move, not a copy: the temporary file no longer exists afterwards.
                File.Move(this.TempFileName, FileName);
            } catch (Exception error) {
                // Every failure, including the exists check above, is rewrapped as a plain
                // Exception whose message is the original's full text, with its type and stack
                // trace.
                throw new Exception(error.ToString());
            }
        }
    }

    /// <summary>
    /// The indexers here hide ArrayList's own and cast each item to KUploadedFile, so every item
    /// must be a KUploadedFile. They return null instead of throwing for an unknown key or an index
    /// past the end.
    /// </summary>
    public sealed class KUploadedFileCollection : ArrayList {
        // Methods
        public KUploadedFileCollection() {
        }

        // Properties
        public KUploadedFile this[string key] {
            get {
                // Searches in list order with ordinal, case-sensitive comparison; with duplicate
                // keys the first match wins.
                foreach (KUploadedFile file in this) {
                    if (file.GetKey() == key) {
                        return file;
                    }
                }
                return null;
            }
        }

        public KUploadedFile this[int Index] {
            get {
                // Only the upper bound is checked; a negative index still reaches ArrayList, which
                // throws ArgumentOutOfRangeException.
                if (Index >= this.Count) {
                    return null;
                }
                return (KUploadedFile)base[Index];
            }
        }
    }
}
