using System.Web;
using System.Security.Cryptography;
using System.Web.UI;
using System.Management;
using System.Linq;
using System.Linq.Expressions;

namespace ValmeRio.KFileUploadPlus
{
    /// <summary>
    /// The purpose of this class is to generate the report for report collection , which holds
    /// various info about the uploaded file collection.
    /// </summary>
    public sealed class KUploadReport
    {

        private string kFileName;
        private string originalFileName;
        private string newFileName;
        private string srcLoc;
        private string destLoc;
        private string fileSize;
        private string downloadLink;
        private string error;

        /// <summary>
        /// Every field starts as null, so a property not yet set reads back as null rather than an
        /// empty string.
        /// </summary>
        public KUploadReport()
        {
            kFileName = null;
            originalFileName = null;
            newFileName = null;
            srcLoc = null;
            destLoc = null;
            fileSize = null;
            downloadLink = null;
            error = null;
        }

        internal string GetInputName()
        {
            return kFileName;
        }

        /// <summary>
        /// The input name is internal only and is kept apart from the public report properties.
        /// </summary>
        internal void SetInputName(string FileName)
        {
            kFileName = FileName;
        }

        /// <summary>
        /// Gets and Sets the orignal file name , which is its name when it was uploaded.
        /// </summary>

        public string OriginalFileName
        {
            get { return originalFileName; }
            set { originalFileName = value; }
        }

        /// <summary>
        /// Gets and Sets the new file name , which is a uniquely generated file name.
        /// </summary>
        public string NewFileName
        {
            get { return newFileName; }
            set { newFileName = value; }
        }


        /// <summary>
        /// Gets the source location , additional information , where the file resides before moving.
        /// </summary>
        public string SourceLocation
        {
            get { return srcLoc; }
            set { srcLoc = value; }
        }

        /// <summary>
        /// Gets the destination where the file had been saved.
        /// </summary>
        public string DestinationLocation
        {
            get { return destLoc; }
            set { destLoc = value; }
        }

        /// <summary>
        /// Gets the size of the file in bytes
        /// </summary>
        public string FileSize
        {
            // The size is stored as text with no numeric check, so any string set here is returned
            // unchanged.
            get { return fileSize; }
            set { fileSize = value; }
        }


        /// <summary>
        /// Gets the link where to download the file from , this is a direct link which
        /// retains the directory structure.
        /// </summary>
        public string DownloadLink
        {
            get { return downloadLink; }
            set { downloadLink = value; }
        }


        /// <summary>
        /// Gets the error occured while saving the uploaded file.
        /// </summary>
        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// Gets the html formatted upload report.
        /// </summary>
        /// <param name="repCollection"></param>
        /// <returns></returns>
        public static string HTMLUploadReport(KUploadReportCollection repCollection)
        {
            // All markup comes from AppConstants; this method adds nothing to it.
            return AppConstants.HTMLUploadReport(repCollection);
        }
        /// <summary>
        /// Saves the htmluploadreport to a html file.For plain text , get the html report and then just strip
        /// the markup to get the text.
        /// </summary>
        /// <param name="repCollection"></param>
        /// <param name="FileName"></param>
        public static void SaveHTMLUploadReportAs(KUploadReportCollection repCollection, string FileName)
        {
            // A null or empty file name makes this a silent no-op: nothing is written and no
            // exception is raised.
            if (FileName == null || FileName == string.Empty)
                return;

            // Relative paths are mapped against the current request, so this needs
            // HttpContext.Current and fails outside a request when given a relative name.
            if (AppConstants.IsRelativePath(FileName))
                FileName = HttpContext.Current.Request.MapPath(FileName);

            // The report body sits between two resolved strings, in this order, so the saved file
            // holds more than HTMLUploadReport returns.
            string content = StringResolver.ResolveString(570568626) +

                                          HTMLUploadReport(repCollection) + StringResolver.ResolveString(570568274);
            AppConstants.SaveReportToHtmlFile(content, FileName);
        }

    }

}
