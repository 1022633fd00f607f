/*
 * Tracks uploads in ASP.NET application state for requests whose content type starts with a fixed
 * prefix, and swaps the request body once the upload has been handled. Init loads the module's
 * config section through Create, which stores a buffer size and a maximum size, then hooks
 * BeginRequest, Error and EndRequest. OnBeginRequest builds per-upload keys from the upload id in
 * the query string and checks that the target path stays inside the upload folder. It fills the
 * entries, hands the raw body stream to a KUploadRequest, then writes the rebuilt body back into
 * the worker request by reflection. Static getters let other requests read an upload's entries by
 * id, and EndRequest or Error removes them once, from the instance that registered the upload.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Xml;

namespace ValmeRio.KFileUploadPlus
{
    /// <summary>
    /// One class acts as both the configuration section handler and the HTTP module; per-request
    /// data lives in instance fields, while data other requests read lives in
    /// HttpContext.Current.Application under keys built from the upload id.
    /// </summary>
    public sealed class UploadModule : IConfigurationSectionHandler, IHttpModule
    {
        /// <summary>
        /// Application-state keys for the upload being handled, each the upload id from the query
        /// string plus a fixed suffix; they are set in OnBeginRequest and stay null until a request
        /// passes the size check.
        /// </summary>
        private string uploadedBytesKey;
        private string isActiveKey;
        private string totalLengthKey;
        private string startTimeKey;
        private string progressKey;
        private string bufferSizeKey;
        private string requestKey;
        private string stateKey;
        private string handlerKey;
        /// <summary>
        /// Created anew at the start of each request and used by every Set* method; each lock wait
        /// is capped at 1000 ms (0x3e8).
        /// </summary>
        private ReaderWriterLock stateLock;
        /// <summary>
        /// Upload folder resolved per request in OnBeginRequest; it is also passed to every trace
        /// call, so traces made before the first accepted upload get null.
        /// </summary>
        private string workingPath;

        public UploadModule()
        {
        }

        public void Dispose()
        {
            GC.Collect();
        }

        /// <summary>
        /// Like the other setters, writes under the instance key with a writer lock held for at
        /// most 1000 ms; AcquireWriterLock throws on timeout, and the finally block releases the
        /// lock on every path, including the early return.
        /// </summary>
        private void SetTotalLength(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                // A null removes the key, so no entry is left behind.
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.totalLengthKey);
                    return;
                }
                HttpContext.Current.Application[this.totalLengthKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Static getters read an upload's entries by id from any request; the suffix added here is
        /// the one OnBeginRequest uses to build totalLengthKey, so both sides address the same
        /// entry. A missing entry reads as null.
        /// </summary>
        internal static object GetTotalLength(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                return HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570566288)];
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Reads the entry written through uploadedBytesKey; null until it is first set, and again
        /// after the request's cleanup.
        /// </summary>
        internal static object GetUploadedBytes(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                return HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570566307)];
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns true when no entry exists, so an unknown or cleared upload reads as active;
        /// during OnBeginRequest the entry is false from before the upload request object is built
        /// until after the body has been replaced.
        /// </summary>
        internal static object GetIsActive(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                if (HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570565960)] != null)
                {
                    return (bool) HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570565960)];
                }
                return true;
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The start time is stored as the string form of DateTime.Now, so callers get a string,
        /// not a DateTime.
        /// </summary>
        internal static object GetStartTime(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                return HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570565978)];
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        internal static object GetBufferSize(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                return HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570565997)];
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        internal static object GetProgress(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                return HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570566003)];
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns the KUploadRequest stored for the upload; OnBeginRequest itself reads it back
        /// through this getter to rebuild the body.
        /// </summary>
        internal static object GetRequest(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                return HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570565916)];
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns the boxed UploadState or null; unlike GetCurrentState it does not fall back to
        /// Completed.
        /// </summary>
        internal static object GetState(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                return HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570565933)];
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns the module instance that registered the upload; ShouldResetState compares
        /// against this entry.
        /// </summary>
        internal static object GetHandler(string uploadId)
        {
            ReaderWriterLock readerLock = new ReaderWriterLock();
            try
            {
                readerLock.AcquireReaderLock(0x3e8);
                return HttpContext.Current.Application[uploadId + StringResolver.ResolveString(570565949)];
            }
            finally
            {
                readerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Internal, as are SetProgress and SetState, so other code in the assembly can update
        /// these entries; null removes the entry.
        /// </summary>
        internal void SetUploadedBytes(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.uploadedBytesKey);
                    return;
                }
                HttpContext.Current.Application[this.uploadedBytesKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        private void SetIsActive(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.isActiveKey);
                    return;
                }
                HttpContext.Current.Application[this.isActiveKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        private void SetBufferSize(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.bufferSizeKey);
                    return;
                }
                HttpContext.Current.Application[this.bufferSizeKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        private void SetStartTime(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.startTimeKey);
                    return;
                }
                HttpContext.Current.Application[this.startTimeKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        internal void SetProgress(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.progressKey);
                    return;
                }
                HttpContext.Current.Application[this.progressKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        private void SetRequest(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.requestKey);
                    return;
                }
                HttpContext.Current.Application[this.requestKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        private void SetHandler(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.handlerKey);
                    return;
                }
                HttpContext.Current.Application[this.handlerKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        internal void SetState(object value)
        {
            this.stateLock.AcquireWriterLock(0x3e8);
            try
            {
                if (value == null)
                {
                    HttpContext.Current.Application.Remove(this.stateKey);
                    return;
                }
                HttpContext.Current.Application[this.stateKey] = value;
            }
            finally
            {
                this.stateLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Reads without taking the lock and reports Completed when no state entry exists, so a
        /// cleared upload looks finished.
        /// </summary>
        internal object GetCurrentState()
        {
            if (HttpContext.Current.Application[this.stateKey] != null)
            {
                return HttpContext.Current.Application[this.stateKey];
            }
            return UploadState.Completed;
        }

        /// <summary>
        /// Returns the buffer size Create stored, or 2048 (0x800) when none is present.
        /// </summary>
        internal object GetConfiguredBufferSize()
        {
            if (HttpContext.Current.Application[StringResolver.ResolveString(570566083)] != null)
            {
                return HttpContext.Current.Application[StringResolver.ResolveString(570566083)];
            }
            return 0x800;
        }

        /// <summary>
        /// The limit is treated as kilobytes by the acceptance check in OnBeginRequest; the default
        /// 2097151 (0x1fffff) is about 2 GB when read that way.
        /// </summary>
        internal long GetMaxFileSize()
        {
            long maxFileSize = 0x1fffffL;
            if (HttpContext.Current.Application[StringResolver.ResolveString(570566122)] != null)
            {
                maxFileSize = (long) HttpContext.Current.Application[StringResolver.ResolveString(570566122)];
            }
            return maxFileSize;
        }

        /// <summary>
        /// Called by the configuration system for the module's section, reached from Init through
        /// ConfigurationManager.GetSection; it stores the settings in Application state and returns
        /// null instead of a settings object.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            if (section != null)
            {
                // A missing node makes SelectSingleNode return null and a bad number makes
                // int.Parse throw; either is caught and the buffer size falls back to 1024
                // (0x400), which differs from the 2048 used when there is no section at all.
                try
                {
                    HttpContext.Current.Application[StringResolver.ResolveString(570566083)] = int.Parse(section.SelectSingleNode(StringResolver.ResolveString(570566129)).Value);
                }
                catch (Exception)
                {
                    HttpContext.Current.Application[StringResolver.ResolveString(570566083)] = 0x400;
                }
                // The maximum size is parsed the same way and falls back to 2097151 on any
                // failure.
                try
                {
                    HttpContext.Current.Application[StringResolver.ResolveString(570566122)] = long.Parse(section.SelectSingleNode(StringResolver.ResolveString(570566019)).Value);
                }
                catch (Exception)
                {
                    HttpContext.Current.Application[StringResolver.ResolveString(570566122)] = 0x1fffffL;
                }
            }
            else
            {
                // With no section, the buffer size is 2048 and the maximum size 2097151.
                HttpContext.Current.Application[StringResolver.ResolveString(570566083)] = 0x800;
                HttpContext.Current.Application[StringResolver.ResolveString(570566122)] = 0x1fffffL;
            }
            AppConstants.TraceStage(StringResolver.ResolveString(570566059), this.workingPath);
            return null;
        }

        /// <summary>
        /// A null handlerKey means this instance never accepted an upload, so there is nothing of
        /// its own to clear.
        /// </summary>
        private bool ShouldResetState()
        {
            // True while the upload this instance tracks still has its entries in Application
            // state, so they are removed once, when its request ends or fails.
            return (this.handlerKey != null) && (HttpContext.Current.Application[this.handlerKey] == this);
        }

        /// <summary>
        /// Runs once per HttpApplication instance; the GetSection call lets Create store the buffer
        /// and size settings before the handlers are attached.
        /// </summary>
        public void Init(HttpApplication app)
        {
            AppConstants.TraceStage(StringResolver.ResolveString(570566072), this.workingPath);
            ConfigurationManager.GetSection(StringResolver.ResolveString(570565710));
            app.BeginRequest += new EventHandler(this.OnBeginRequest);
            app.Error += new EventHandler(this.OnError);
            app.EndRequest += new EventHandler(this.OnEndRequest);
        }

        /// <summary>
        /// Accepted uploads are handled entirely inside this event: the upload request object is
        /// built and the body replaced before later pipeline stages read the request.
        /// </summary>
        private void OnBeginRequest(object sender, EventArgs args)
        {
            AppConstants.TraceStage(StringResolver.ResolveString(570565739), this.workingPath);
            HttpApplication application = sender as HttpApplication;
            HttpWorkerRequest workerRequest = this.GetWorkerRequest(application.Context);
            // A fresh lock for this request; every Set* call below relies on it being assigned
            // first.
            this.stateLock = new ReaderWriterLock();
            if (application.Context.Request.ContentType.ToString().ToLower().StartsWith(StringResolver.ResolveString(570565750)))
            {
                // A request whose query value for this key equals a fixed marker passes through
                // untouched.
                if ((application.Context.Request.QueryString[StringResolver.ResolveString(570565648)] != null) && (application.Context.Request.QueryString[StringResolver.ResolveString(570565648)].ToString() == StringResolver.ResolveString(570567488)))
                {
                    return;
                }
                // Length is divided by 1024, so the limit is in kilobytes: with a limit of 1024, a
                // body of 1,048,576 bytes gives 1024 and is accepted, while 2,000,000 bytes gives
                // 1953 and falls to the else branch. An empty body takes neither branch.
                if ((application.Context.Request.ContentLength > 0) && ((application.Context.Request.ContentLength / 0x400) <= this.GetMaxFileSize()))
                {
                    // All nine keys share the upload id from the query string, so any request
                    // carrying the same id addresses the same entries.
                    this.uploadedBytesKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570566307);
                    this.totalLengthKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570566288);
                    this.isActiveKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570565960);
                    this.bufferSizeKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570565997);
                    this.startTimeKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570565978);
                    this.progressKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570566003);
                    this.requestKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570565916);
                    this.stateKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570565933);
                    this.handlerKey = application.Context.Request.QueryString[StringResolver.ResolveString(570565666)] + StringResolver.ResolveString(570565949);
                    // The working folder is computed from this request; uploadPrefix extends it,
                    // and the id is turned into a file name placed under that prefix.
                    this.workingPath = AppConstants.RetTrueRootFilesPathOri(AppConstants.RetDefaultDirNameOfSignalPage(), application.Context.Request);
                    string source = AppConstants.RetAbsoluteFileName(application.Context.Request.QueryString[StringResolver.ResolveString(570565666)]);
                    string uploadPrefix = this.workingPath + StringResolver.ResolveString(570568643);
                    // The id comes from the query string, so the combined path is resolved and
                    // must stay inside the upload folder; an id that climbs out of it stops the
                    // request with an exception.
                    if (!IsInsideFolder(uploadPrefix, uploadPrefix + source))
                    {
                        throw new Exception("Invalid upload id.");
                    }
                    // Marks the upload inactive before its entries are filled; the total length
                    // entry holds ContentLength in bytes.
                    this.SetIsActive(false);
                    if ((int) application.Application[StringResolver.ResolveString(570566083)] > 0)
                    {
                    }
                    this.SetTotalLength(application.Context.Request.ContentLength);
                    // Registers this instance as the owner, so ShouldResetState lets only this
                    // instance clear the entries later.
                    this.SetHandler(this);
                    this.SetBufferSize(this.GetConfiguredBufferSize());
                    // State moves from Start to Transfering, or to InvalidLicense when the license
                    // check on the request fails.
                    this.SetState(UploadState.Start);
                    this.SetStartTime(DateTime.Now.ToString());
                    if (!AppConstants.am(application.Context.Request))
                    {
                        this.SetState(UploadState.InvalidLicense);
                    }
                    else
                    {
                        this.SetState(UploadState.Transfering);
                    }
                    // The upload request object gets the raw body stream, the destination path,
                    // this module and the request encoding; the state check below reads whatever
                    // state is set once it has been built.
                    this.SetRequest(new KUploadRequest(new EntityBodyStream(workerRequest), uploadPrefix + source, this, application.Context.Request.ContentEncoding));
                    // Only Canceled leads to a redirect; any other state, InvalidLicense included,
                    // is overwritten with Completed and the body is replaced.
                    if (((UploadState) this.GetCurrentState()) == UploadState.Canceled)
                    {
                        // Set before Redirect because Redirect ends the response, so the
                        // SetIsActive call after this branch is not reached on this path.
                        this.SetIsActive(true);
                        // The user is sent back to the page the upload came from, or to the site's root
                        // when the browser sent no referrer.
                        application.Context.Response.Redirect((application.Context.Request.UrlReferrer != null) ? application.Context.Request.UrlReferrer.AbsoluteUri : application.Context.Request.ApplicationPath);
                    }
                    else
                    {
                        // The Completed state stays visible for one second before the body is
                        // rebuilt.
                        this.SetState(UploadState.Completed);
                        Thread.Sleep(0x3e8);
                        // The request object is read back through the static getter by upload id,
                        // and its rebuilt bytes replace the body that later pipeline stages will
                        // read.
                        this.ReplaceRequestBody(application, workerRequest, ((KUploadRequest) GetRequest(application.Context.Request.QueryString[StringResolver.ResolveString(570565666)])).RebuildBody());
                    }
                    this.SetIsActive(true);
                }
                else if (application.Context.Request.ContentLength > this.GetMaxFileSize())
                {
                    // Reached only when the kilobyte check fails; this test compares raw bytes to
                    // the same limit, so 2,000,000 bytes against a limit of 1024 throws here.
                    throw  new Exception(StringResolver.ResolveString(570565693));
                }
            }
        }

        /// <summary>
        /// Clears every entry for the upload, but only from the instance that registered it, so a
        /// request that reused the id leaves the newer upload's data alone.
        /// </summary>
        private void OnEndRequest(object sender, EventArgs args)
        {
            AppConstants.TraceStage(StringResolver.ResolveString(570565859), this.workingPath);
            HttpApplication application = sender as HttpApplication;
            string[] strArray = (string[]) application.Application[StringResolver.ResolveString(570565772)];
            if (this.ShouldResetState())
            {
                this.SetTotalLength(null);
                this.SetUploadedBytes(null);
                this.SetBufferSize(null);
                this.SetStartTime(null);
                this.SetIsActive(null);
                this.SetProgress(null);
                this.SetRequest(null);
                this.SetState(null);
                this.SetHandler(null);
            }
        }

        /// <summary>
        /// Same cleanup as OnEndRequest, run when the pipeline raises Error, such as for the size
        /// or id exceptions thrown in OnBeginRequest.
        /// </summary>
        private void OnError(object sender, EventArgs args)
        {
            AppConstants.TraceStage(StringResolver.ResolveString(570565790), this.workingPath);
            HttpApplication application = sender as HttpApplication;
            string[] strArray = (string[]) application.Application[StringResolver.ResolveString(570565772)];
            if (this.ShouldResetState())
            {
                this.SetTotalLength(null);
                this.SetUploadedBytes(null);
                this.SetBufferSize(null);
                this.SetStartTime(null);
                this.SetIsActive(null);
                this.SetProgress(null);
                this.SetRequest(null);
                this.SetState(null);
                this.SetHandler(null);
            }
        }

        internal bool ShouldSkipUpload()
        {
            return false;
        }

        private static bool IsInsideFolder(string prefix, string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(prefix + "x"));
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // Comparison ignores case, as Windows file names do.
            return fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes the worker request from HttpContext.Current through its IServiceProvider
        /// interface.
        /// </summary>
        private HttpWorkerRequest GetWorkerRequest(HttpContext context)
        {
            AppConstants.TraceStage(StringResolver.ResolveString(570565794), this.workingPath);
            IServiceProvider current = HttpContext.Current;
            return (HttpWorkerRequest) current.GetService(typeof(HttpWorkerRequest));
        }

        /// <summary>
        /// Walks up the worker request's type chain to the first of four known runtime types, then
        /// writes the new body and its length into that type's non-public fields by name; if no
        /// known type is found, nothing changes and the original body stays.
        /// </summary>
        private void ReplaceRequestBody(HttpApplication application, HttpWorkerRequest workerRequest, byte[] body)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            Type baseType = workerRequest.GetType();
            while (((baseType != null) && (baseType.FullName != StringResolver.ResolveString(570565456))) && ((baseType.FullName != StringResolver.ResolveString(570565604)) && ((baseType.FullName != StringResolver.ResolveString(570565535)) && (baseType.FullName != StringResolver.ResolveString(570565196)))))
            {
                baseType = baseType.BaseType;
            }
            if (baseType != null)
            {
                string fullName = baseType.FullName;
                Type requestType = application.Context.Request.GetType();
                // For this type, two length fields, the body buffer and a flag are set, and the
                // cached Content-Length header is rewritten.
                if (fullName == StringResolver.ResolveString(570565456))
                {
                    // If a field name does not exist on the type, GetField returns null and
                    // SetValue throws NullReferenceException.
                    baseType.GetField(StringResolver.ResolveString(570565388), flags).SetValue(workerRequest, body.Length);
                    baseType.GetField(StringResolver.ResolveString(570565398), flags).SetValue(workerRequest, body.Length);
                    baseType.GetField(StringResolver.ResolveString(570565424), flags).SetValue(workerRequest, body);
                    baseType.GetField(StringResolver.ResolveString(570565592), flags).SetValue(workerRequest, true);
                    string[] knownHeaders = (string[]) baseType.GetField(StringResolver.ResolveString(570565202), flags).GetValue(workerRequest);
                    // The Content-Length entry of the known-header array is overwritten with the new
                    // length so the header agrees with the replaced body.
                    knownHeaders[HttpWorkerRequest.HeaderContentLength] = body.Length.ToString();
                }
                else if (fullName == StringResolver.ResolveString(570565604))
                {
                    // For this type the request's worker field is swapped for a
                    // PreloadedWorkerRequest wrapping the original worker and the new body,
                    // instead of editing the worker's fields.
                    requestType.GetField(StringResolver.ResolveString(570565245), flags).SetValue(application.Context.Request, new PreloadedWorkerRequest(workerRequest, body));
                }
                else if ((fullName == StringResolver.ResolveString(570565535)) || (fullName == StringResolver.ResolveString(570565196)))
                {
                    // The remaining two types share field names: two length fields and the buffer
                    // are set, then the same header update follows.
                    baseType.GetField(StringResolver.ResolveString(570565239), flags).SetValue(workerRequest, body.Length);
                    baseType.GetField(StringResolver.ResolveString(570565424), flags).SetValue(workerRequest, body);
                    baseType.GetField(StringResolver.ResolveString(570565148), flags).SetValue(workerRequest, body.Length);
                    string[] knownHeaders = (string[]) baseType.GetField(StringResolver.ResolveString(570565202), flags).GetValue(workerRequest);
                    knownHeaders[HttpWorkerRequest.HeaderContentLength] = body.Length.ToString();
                }
            }
        }
    }
}
