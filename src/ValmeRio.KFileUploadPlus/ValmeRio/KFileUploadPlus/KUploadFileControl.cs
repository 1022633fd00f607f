using System;
using System.Linq.Expressions;
using System.IO;
using System.Web.UI;
using System.Web;
using System.Web.Util;

namespace ValmeRio.KFileUploadPlus
{
    /// <summary>
    /// The purpose of this class is to manage the application root path as inteded , this class helps
    ///to deal with the management of KFileUploadPlus path's.
    /// </summary>
    public sealed class KUploadFileControl
    {
        private string _fileName;
        private long _fileSize;
        private int _fileCount;
        private string _guid;
        private KUploadRequest _kReq;
        private KUploadReportCollection _repCollection;

        private bool _overWrite = true;
        private string _defaultPath;
        private string _error;


        private HttpRequest _request;
        private bool _uniqueFileName;
        private string _kFPDefaultPath;
        private string _kFPDefaultDirName;


        public KUploadFileControl()
        {
            // init

            _fileName = string.Empty;

            _fileSize = 00;

            _fileCount = 1;

            _error = string.Empty;

            UniqueFileName = true;

            Overwrite = false;

            _request = HttpContext.Current.Request;

            //get guid
            _guid = _request.QueryString[StringResolver.ResolveString(570565666)];

            //kreq
            _kReq = (KUploadRequest) UploadModule.GetRequest(_guid);

            // handle collection
            _repCollection = new KUploadReportCollection();

            _initSettings();
        }


        //members for root path management , case : move the uploaded files to any directory
        //and change the default path property , to the newly created directory

        /// <summary>
        ///     The KRequest
        /// </summary>
        public KUploadRequest KRequest
        {
            get { return _kReq; }
        }

        /// <summary>
        ///     The ReportCollection
        /// </summary>
        public KUploadReportCollection ReportCollection
        {
            get { return _repCollection; }
        }

        /// <summary>
        ///     returns the error string , if happens any exception which throws a new exception , catche that and then you
        ///     can use Error member to display to the 
        ///     end user.
        /// </summary>
        public string Error
        {
            get { return _error; }
        }

        /// <summary>
        ///    Overwrite property , set to false to enable uniquely generating file names ;
        /// </summary>
        public bool Overwrite
        {
            get { return _overWrite; }
            set { _overWrite = value; }
        }

        /// <summary>
        ///     Uniquefilename property , set to true to enable uniquely generated file names , overwrite must be set to
        ///     false to enable uniquely generated file names
        /// </summary>
        public bool UniqueFileName
        {
            get { return _uniqueFileName; }
            set { _uniqueFileName = value; }
        }

        /// <summary>
        ///     Gets and sets the default path , must be already created , if a relative path is 
        /// provided it is converted to absolute path.
        /// </summary>
        public string DefaultPath
        {
            get { return _defaultPath; }
            set
            {
                //check for a relative file path or system /network path 
                //if suppose no backslashed are there then relative default path is provided
                //else system/network/KFileUploadPlus/dir paths are provided.
                if (AppConstants.IsRelativePath(value))
                {
                    if (
                        Directory.Exists(
                            AppConstants.RetTrueRootFilesPathOri(value, _request)))
                    {
                        _kFPDefaultDirName = value;
                        _defaultPath =
                            AppConstants.
                                RetTrueRootFilesPathOri(
                                    value, _request);
                    }
                    else
                        throw new Exception(StringResolver.ResolveString(570565311));
                }
                // provide the absolute/system/KFileUploadPlus/network dir paths
                else
                {
                    _kFPDefaultDirName = string.Empty;
                    if (Directory.Exists(value))
                        _defaultPath = value;
                    else
                        throw new Exception(StringResolver.ResolveString(570565311));
                }
            }
        }


        private void _initSettings()
        {
            if (!AppConstants.IsValidKRequest(_request))
            {
                _error = AppConstants.RetHackingAttemptException();
                return;
            }

            _fileCount = KRequest.FileCount;

            _kFPDefaultDirName = string.Empty;

            _kFPDefaultDirName = AppConstants.RetDefaultDirNameOfSignalPage();

            _kFPDefaultPath = AppConstants.RetTrueRootFilesPathOri(AppConstants.RetDefaultDirNameOfSignalPage(), _request);

            _defaultPath = _kFPDefaultPath;

            if (UniqueFileName && Overwrite)
                _error = StringResolver.ResolveString(570564930);
        }
        private string _getDefaulPath()
        {
            return _kFPDefaultPath;
        }
        private string _retUniqueFileName(string fileName)
        {
            //this is being done to get unique filename.
            int i = 1;
            while (File.Exists(DefaultPath + StringResolver.ResolveString(570568643) + i + StringResolver.ResolveString(570566449) + fileName))
            {
                i++;
            }
            return i + StringResolver.ResolveString(570566449) + fileName;
        }

        private void _saveKfile(string serverFileName, int index)
        {
            //save the body.
            KRequest.FileCollection[index].SaveAs(serverFileName, true);
        }


        private void _cleanExistingSessionVars()
        {
            File.Delete(AppConstants.RetTrueRootFilesPathOri(
                            AppConstants.RetDefaultDirNameOfSignalPage(), _request) + StringResolver.ResolveString(570568643) + AppConstants.RetAbsoluteFileName(_guid));
            for (int i = 0; i < _fileCount; i++)
            {
                if (File.Exists(KRequest.FileCollection[i].TempFileName))
                {
                    File.Delete(KRequest.FileCollection[i].TempFileName);
                }
            }
        }

        private string _retKFPath()
        {
            return _kFPDefaultDirName;
        }

        /// <summary>
        ///     checks the for errors occured after many functions of UploadControl.
        /// </summary>
        /// 
        /// <returns>true if error occured </returns>
        public bool HasError()
        {
            if (Error != string.Empty)
                return true;
            return false;
        }

        /// <summary>
        ///     saves the files to the default path with unique filename if set.Before calling this function , inspect for 
        /// HasError() , to see that things are okay .Typical of the situation where create directory permission may be needed.
        /// 
        /// </summary>
        public void AutoSave()
        {
            string fileName, failLog = string.Empty;

            try
            {
                int index = 0;
                for (int i = 0; i < _fileCount; i++)
                {
                    KUploadReport rep = new KUploadReport();

                    _repCollection.Add(rep);

                    rep.SetInputName(KRequest.FileCollection[i].GetKey());

                    rep.FileSize = KRequest.FileCollection[i].ContentLength.ToString();

                    rep.OriginalFileName = Path.GetFileName(KRequest.FileCollection[i].FileName);

                    rep.SourceLocation = KRequest.FileCollection[i].FileName;

                    _fileName = fileName = rep.OriginalFileName;

                    if (fileName == string.Empty || KRequest.FileCollection[i].ContentLength == 0)
                    {
                        continue;
                        //Skip this file ;
                    }

                    _fileSize = KRequest.FileCollection[i].ContentLength;

                    //if _overwrite == false then get unique file name , this logic generates yet another 
                    //file name , if as file is already there.
                    if (!Overwrite && File.Exists(DefaultPath + StringResolver.ResolveString(570568643) + fileName))
                    {
                        if (UniqueFileName)
                        {
                            //get server side file name ;
                            rep.NewFileName = fileName = _retUniqueFileName(fileName);

                            //get file dest loc
                            rep.DestinationLocation = DefaultPath + StringResolver.ResolveString(570568643) + fileName;

                            //get download link
                            if (_retKFPath() != null && _retKFPath() != string.Empty)
                                rep.DownloadLink = StringResolver.ResolveString(570565064) + _retKFPath() +
                                               StringResolver.ResolveString(570567387) + rep.NewFileName + StringResolver.ResolveString(570565061);
                            else
                                rep.DownloadLink = string.Empty;

                            //save file to the server.
                            _saveKfile(rep.DestinationLocation, i);
                            index++;
                        }
                        else
                        {
                            //write to fail log the file name. which could not be saved.
                            rep.Error = StringResolver.ResolveString(570565085);

                            failLog += StringResolver.ResolveString(570565094) + fileName + StringResolver.ResolveString(570564996) + KRequest.FileCollection[i].ContentLength +
                                       StringResolver.ResolveString(570565042) + DefaultPath + StringResolver.ResolveString(570568643) + fileName + StringResolver.ResolveString(570564704);
                        }
                    }
                    else
                    {
                        rep.DestinationLocation = DefaultPath + StringResolver.ResolveString(570568643) + fileName;

                        //get download link
                        if (_retKFPath() != null && _retKFPath() != string.Empty)
                            rep.DownloadLink = StringResolver.ResolveString(570565064) + _retKFPath() +
                                           StringResolver.ResolveString(570567387) +
                                           rep.OriginalFileName + StringResolver.ResolveString(570565061);
                        else
                            rep.DownloadLink = string.Empty;

                        //save file to the server.
                        _saveKfile(rep.DestinationLocation, i);
                        index++;
                    }
                }
            }
            catch (UnauthorizedAccessException eUnAccess)
            {
                _error = (StringResolver.ResolveString(570564667));
            }
            catch (Exception ex)
            {
                _error = (StringResolver.ResolveString(570564777) + ex.Message);
            }
            finally
            {
                _cleanExistingSessionVars();
                GC.Collect();
            }
        }


        public string GetLicenseInfo()
        {
            return AppConstants.SharedSettings.HV();
        }
    }
}
