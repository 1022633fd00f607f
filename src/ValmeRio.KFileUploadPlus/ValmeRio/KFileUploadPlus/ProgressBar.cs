using System;

namespace ValmeRio.KFileUploadPlus
{
    /// <summary>
    /// The purpose of this class is to report the progress of an upload , identified by its id.
    /// </summary>
    public sealed class ProgressBar
    {
        private double fileTransferRatePerSec = 0;
        private string sGUID;
        private int maxTime = 0;
        private int maxBytes = 0;
        private bool complete = true;


        public ProgressBar(string guid)
        {
            sGUID = guid;
            fileTransferRatePerSec = 0;
            maxTime = 0;
            string startTime = StartTime;
        }

        /// <summary>
        /// The max bytes the file is consisted of
        /// </summary>
        public int TotalBytes
        {
            get
            {

                if (!complete)
                {
                    return 0;
                }
                if (maxBytes == 0)
                {
                    if (UploadModule.GetTotalLength(sGUID) != null)
                    {
                        maxBytes = (int)UploadModule.GetTotalLength(sGUID);
                    }
                }

                return maxBytes;
            }
        }

        /// <summary>
        /// The total bytes that has been completed so far.
        /// </summary>
        public long UploadedBytes
        {
            get
            {
                if (!complete)
                {
                    return 0;
                }

                long uploadedBytes = 0;
                if (UploadModule.GetUploadedBytes(sGUID) != null)
                {
                    uploadedBytes = (long)UploadModule.GetUploadedBytes(sGUID);
                }
                return uploadedBytes;
            }
        }

        /// <summary>
        /// The transfer rate at a given instance
        /// </summary>
        public double TransferRate
        {
            get
            {
                DateTime oldTime;

                try
                {
                    oldTime = DateTime.Parse(StartTime);
                }
                catch (Exception)
                {
                    // the start time could not be parsed , so use the current time
                    oldTime = DateTime.Now;
                }
                TimeSpan ts = DateTime.Now - oldTime;

                if (ts.TotalSeconds != 0 )
                {     
                    fileTransferRatePerSec = UploadedBytes / ts.TotalSeconds;
                }
                return fileTransferRatePerSec;
            }
        }

        /// <summary>
        /// calcualetes whether welll the object have been completed.
        /// </summary>
        public bool IsUploadComplete
        {
            get
            {
                bool result = false;
                try
                {
                    result = (bool)UploadModule.GetIsActive(sGUID);
                    if (result)
                    {
                        result = (bool)UploadModule.GetIsActive(sGUID);
                    }
                }
                catch (Exception)
                {
                    result = true;
                }
                return result;
            }

        }

        /// <summary>
        /// starts the file upload supsecond reference , usefull for remaining calculation
        /// against a given instance
        /// </summary>
        public string StartTime
        {
            get
            {
                string sTime = string.Empty;
                if (UploadModule.GetStartTime(sGUID) != null)
                {
                    sTime = (string)UploadModule.GetStartTime(sGUID);
                }
                if (sTime.IndexOf(StringResolver.ResolveString(570565178)) >= 0)
                {
                    complete = false;
                }
                else
                {
                    complete = true;
                }
                return sTime;
            }
        }

        /// <summary>
        /// gets the total time required , before finishing the whole process , approximate time
        /// </summary>
        public int TotalTimeRequired
        { 
            get
            {
                if(TransferRate != 0)
                {
                maxTime = (int)(TotalBytes / TransferRate);
                }
                return maxTime;
            }
        }

        /// <summary>
        /// returns the progress in %
        /// </summary>
        public int Progress
        {
            get
            {
                int progress = 0;

                if (TotalBytes != 0)
                {
                    progress = (int) ((double)UploadedBytes / (double)TotalBytes * 100.00);
                }           
                return progress;
            }
        }

        /// <summary>
        /// gets filename which is uploading , usefull when uploading many files at a once.
        /// </summary>
        public string CurrentFileName
        {
            get
            {
                return (string)UploadModule.GetProgress(sGUID);
            }
        }

        /// <summary>
        /// returns the time left , calculated 
        /// </summary>
        public int TimeLeft
        {
            get
            {
                string startTime = StartTime;
                DateTime oTime;

                try
                {
                    oTime = DateTime.Parse(startTime);
                }
                catch (Exception)
                {
                    // the start time could not be parsed , so use the current time
                    oTime = DateTime.Now;
                }

                oTime = oTime.AddSeconds(TotalTimeRequired);

                TimeSpan ts = oTime - DateTime.Now;

                if (ts.TotalSeconds < 0)
                {
                    return TotalTimeRequired;
                }

                return (int)ts.TotalSeconds;
            }
        }

        /// <summary>
        /// this function tells what was the progress with each file , this sessions tell much better about
        /// the state of each file seperately.this property is meant to serverside use!!.
        /// </summary>
        public string Info
        {
            get
            {
                return AppConstants.LookupKeys[(int) (UploadState)UploadModule.GetState(sGUID)];
            }
        }

        /// <summary>
        /// cancels the upload progress , usefull for big file size transfer in midway.
        /// </summary>
        /// <returns></returns>
        public bool CancelUpload()
        {
            if ((UploadState) UploadModule.GetState(sGUID) != (UploadState.Canceling)
                && (UploadState) UploadModule.GetState(sGUID) != (UploadState.Canceled)
                && (UploadState) UploadModule.GetState(sGUID) != (UploadState.Completed))
            {
                ((UploadModule) UploadModule.GetHandler(sGUID)).SetState((UploadState.Canceling));                                
            }
            return true;       
        }

    }
}
