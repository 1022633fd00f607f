/// <summary>
/// One part of a multipart body: the input's name, its file name and content type, the
/// temporary file the content went to, its length, or the value of a plain form field.
/// </summary>
internal sealed partial class RequestDetails {
    // Fields
    private string contentString;

    // Methods
    internal void SetGUID(string value) {
        this.key = value;
    }

    internal string GetGUID() {
        return this.key;
    }

    internal void SetContentString(string value) {
        this.contentString = value;
    }

    internal string GetContentString() {
        return this.contentString;
    }

    // Properties

    /// <summary>
    /// A part without a file name reads as an empty string, which marks it as a form field.
    /// </summary>
    internal string FileName {
        get {
            return this.fileName ?? string.Empty;
        }
        set {
            this.fileName = value;
        }
    }

    internal string ContentType {
        get {
            return this.contentType;
        }
        set {
            this.contentType = value;
        }
    }

    internal string TempFileName {
        get {
            return this.tempFileName;
        }
        set {
            this.tempFileName = value;
        }
    }

    internal long ContentLength {
        get {
            return this.contentLength;
        }
        set {
            this.contentLength = value;
        }
    }
}
