using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using KUploadPlus.com.valmerio.webservices;
using ValmeRio.KFileUploadPlus;

internal sealed partial class AppConstants {
    // Methods

    /// <summary>
    /// A path without a backslash that is not rooted is relative to the site and is mapped
    /// against the current request; system and network paths are used as they are.
    /// </summary>
    internal static bool IsRelativePath(string path) {
        return (path.IndexOf('\\') < 0) && !Path.IsPathRooted(path);
    }

    /// <summary>
    /// Physical path of a folder of the site, without a trailing separator.
    /// </summary>
    internal static string RetTrueRootFilesPathOri(string folder, HttpRequest request) {
        return request.MapPath(folder, request.ApplicationPath, false).TrimEnd(new char[] { '\\', '/' });
    }

    /// <summary>
    /// Name of the site folder that receives the uploads and their temporary files.
    /// </summary>
    internal static string RetDefaultDirNameOfSignalPage() {
        return "Uploads";
    }

    /// <summary>
    /// Name of the file an upload id stands for in the upload folder.
    /// </summary>
    internal static string RetAbsoluteFileName(string uploadId) {
        return uploadId + ".tmp";
    }

    /// <summary>
    /// A request is valid when it carries an upload id whose request the module has stored.
    /// </summary>
    internal static bool IsValidKRequest(HttpRequest request) {
        string uploadId = request.QueryString[StringResolver.ResolveString(570565666)];
        return (uploadId != null) && (UploadModule.GetRequest(uploadId) is KUploadRequest);
    }

    internal static string RetHackingAttemptException() {
        return "Hacking attempt: the request was not received by the upload module.";
    }

    internal static string HTMLUploadReport(KUploadReportCollection repCollection) {
        StringBuilder html = new StringBuilder();
        html.Append("<table class=\"KUploadReport\">");
        html.Append("<tr><th>Original file name</th><th>New file name</th><th>Source location</th><th>Destination location</th><th>File size</th><th>Download link</th><th>Error</th></tr>");
        foreach (KUploadReport report in repCollection) {
            html.Append("<tr>");
            foreach (string field in new string[] { report.OriginalFileName, report.NewFileName, report.SourceLocation, report.DestinationLocation, report.FileSize, report.DownloadLink, report.Error }) {
                html.Append("<td>").Append(HttpUtility.HtmlEncode(field)).Append("</td>");
            }
            html.Append("</tr>");
        }
        html.Append("</table>");
        return html.ToString();
    }

    internal static void SaveReportToHtmlFile(string content, string fileName) {
        File.WriteAllText(fileName, content, Encoding.UTF8);
    }

    /// <summary>
    /// Traces a stage of the module, with the upload folder it works in.
    /// </summary>
    internal static void TraceStage(string message, string workingPath) {
        Trace.WriteLine(message, workingPath);
    }

    /// <summary>
    /// The licence check: the licence must be enabled and the licence service must answer that
    /// its key has not expired.
    /// </summary>
    internal static bool am(HttpRequest request) {
        if (SharedSettings.GetEdition() == LicenseEdition.disable) {
            return false;
        }
        return !new KLicenseService().IsDemoExpired(SharedSettings.GetLicenseKey());
    }

    /// <summary>
    /// Code of a feature name: its upper-case MD5 digest in hexadecimal.
    /// </summary>
    internal static string an(string feature) {
        using (MD5 md5 = MD5.Create()) {
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(feature))).Replace("-", string.Empty);
        }
    }
}
