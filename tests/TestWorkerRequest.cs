/*
 * Feeds HttpWorkerRequest with fixed bytes: a preloaded body, the remaining bytes read
 * sequentially from a memory stream, and a Content-Length header equal to their sum. Every other
 * request value is a constant, and every response call discards what it receives.
 */
using System;
using System.IO;
using System.Web;

/// <summary>
/// A worker request of the tests' own: a preloaded body, the rest of the body on its
/// connection, and the total length in the Content-Length header.
/// </summary>
internal sealed class TestWorkerRequest : HttpWorkerRequest
{
    private readonly byte[] preloaded;
    private readonly MemoryStream connection;

    public TestWorkerRequest(byte[] preloaded, byte[] rest)
    {
        this.preloaded = preloaded;
        this.connection = new MemoryStream(rest);
    }

    /// <summary>
    /// This returns null when the request was constructed without a preloaded body.
    /// </summary>
    public override byte[] GetPreloadedEntityBody() { return preloaded; }
    public override bool IsClientConnected() { return true; }
    /// <summary>
    /// Reporting false makes a reader continue on the connection after the preloaded part.
    /// </summary>
    public override bool IsEntireEntityBodyIsPreloaded() { return false; }
    public override int ReadEntityBody(byte[] buffer, int size) { return connection.Read(buffer, 0, size); }
    /// <summary>
    /// The memory stream keeps its position, so each read continues where the previous one stopped
    /// and returns 0 at the end.
    /// </summary>
    public override int ReadEntityBody(byte[] buffer, int offset, int size) { return connection.Read(buffer, offset, size); }

    public override string GetKnownRequestHeader(int index)
    {
        // Only Content-Length is answered: the preloaded length (0 when null) plus the connection
        // length, for example 4 + 4 = 8. Every other known header is null.
        return index == HeaderContentLength ? ((preloaded == null ? 0 : preloaded.Length) + connection.Length).ToString() : null;
    }

    public override string GetUriPath() { return "/"; }
    public override string GetQueryString() { return string.Empty; }
    public override string GetRawUrl() { return "/"; }
    public override string GetHttpVerbName() { return "POST"; }
    public override string GetHttpVersion() { return "HTTP/1.1"; }
    public override string GetRemoteAddress() { return "127.0.0.1"; }
    public override int GetRemotePort() { return 0; }
    public override string GetLocalAddress() { return "127.0.0.1"; }
    public override int GetLocalPort() { return 80; }
    public override void SendStatus(int statusCode, string statusDescription) { }
    public override void SendKnownResponseHeader(int index, string value) { }
    public override void SendUnknownResponseHeader(string name, string value) { }
    public override void SendResponseFromMemory(byte[] data, int length) { }
    public override void SendResponseFromFile(string filename, long offset, long length) { }
    public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
    public override void FlushResponse(bool finalFlush) { }
    public override void EndOfRequest() { }
}
