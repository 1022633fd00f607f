using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;

#region 'ResourceHelper'
internal sealed partial class ResourceHelper
{
    private static Hashtable Resources;
    private static string CurrentLanguage;
    private static string ResourcesDirectoryName;

    static ResourceHelper()
    {
        ResourcesDirectoryName = "KFileUploadPlus";
        LoadResourcesDirectory("Language", "en-gb");
    }

    public ResourceHelper()
    {            
    }
}
#endregion

#region 'ResourceStrings'

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
internal sealed partial class ResourceStrings
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal ResourceStrings()
    {
    }
}

#endregion

namespace ValmeRio.KFileUploadPlus.WebControls
{
    #region 'KFileUploadPlusProgressBar' class

    [ToolboxData("<{0}:KFileUploadPlusProgressBar runat=server></{0}:KFileUploadPlusProgressBar>")]
    public class KFileUploadPlusProgressBar : WebControl, ICallbackEventHandler
    {
        #region 'Private Fields'

        private string resourcesDirectoryName;
        private Point location;
        private bool enableDraging;
        private string callbackResult = StringResolver.ResolveString(-383172834);
        private string skinPath = StringResolver.ResolveString(-383173263);
        private bool showTotalProgressBar = true;
        private bool showTotalProgressData = true;
        private bool showCurrentFileName = true;
        private bool showTimerData = true;
        private bool showCancelButton = true;
        private bool showSeparator = true;
        private string language = "Language";
        private bool visible = true;

        #endregion

        public KFileUploadPlusProgressBar()
        {
        }

        #region 'Public Members'

        public event EventHandler<EventArgs> UploadCancelled;

        public string GetCallbackResult()
        {
            return callbackResult;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                ProgressBar progressBar = null;
                string[] arguments = eventArgument.Split(new char[] { ',' });
                string separator = StringResolver.ResolveString(-383176227);

                switch (arguments.Length)
                {
                    case 1:
                    {
                        progressBar = new ProgressBar(arguments[0]);
                        callbackResult = progressBar.Progress.ToString() + separator;

                        //Progress data
                        string progressData = ResourceHelper.GetString(StringResolver.ResolveString(-383176235));
                        progressData = progressData.Replace(StringResolver.ResolveString(-383176259), Math.Round(progressBar.UploadedBytes / 1024d, 2).ToString());
                        progressData = progressData.Replace(StringResolver.ResolveString(-383176316), Math.Round(progressBar.TotalBytes / 1024d, 2).ToString());
                        progressData = progressData.Replace(StringResolver.ResolveString(-383176304), progressBar.Progress.ToString());
                        progressData = progressData.Replace(StringResolver.ResolveString(-383176607), Math.Round(progressBar.TransferRate / 1024d, 2).ToString());
                        callbackResult = callbackResult + progressData + separator;

                        //Current file name
                        string fileCaption = ResourceHelper.GetString(StringResolver.ResolveString(-383176625));
                        fileCaption = fileCaption.Replace(StringResolver.ResolveString(-383176621), progressBar.CurrentFileName.ToString());
                        callbackResult = callbackResult + fileCaption + separator;

                        //Timer data
                        string timeFormat = StringResolver.ResolveString(-383176652);
                        string timeSeparator = StringResolver.ResolveString(-383176691);

                        int timeLeft = progressBar.TimeLeft;
                        int timeElapsed = progressBar.TotalTimeRequired - progressBar.TimeLeft;
                        int totalTime = progressBar.TotalTimeRequired;

                        string timeLeftText = ((int)(timeLeft / 3600d)).ToString(timeFormat) + timeSeparator
                            + ((int)(timeLeft % 3600d / 60d)).ToString(timeFormat) + timeSeparator
                            + ((int)(timeLeft % 3600d % 60d)).ToString(timeFormat);

                        string timeElapsedText = ((int)(timeElapsed / 3600d)).ToString(timeFormat) + timeSeparator
                            + ((int)(timeElapsed % 3600d / 60d)).ToString(timeFormat) + timeSeparator
                            + ((int)(timeElapsed % 3600d % 60d)).ToString(timeFormat);

                        string totalTimeText = ((int)(totalTime / 3600d)).ToString(timeFormat) + timeSeparator
                            + ((int)(totalTime % 3600d / 60d)).ToString(timeFormat) + timeSeparator
                            + ((int)(totalTime % 3600d % 60d)).ToString(timeFormat);

                        string timer = ResourceHelper.GetString(StringResolver.ResolveString(-383176699));
                        timer = timer.Replace(StringResolver.ResolveString(-383176687), timeElapsedText);
                        timer = timer.Replace(StringResolver.ResolveString(-383176455), timeLeftText);
                        timer = timer.Replace(StringResolver.ResolveString(-383176486), totalTimeText);
                        callbackResult = callbackResult + timer + separator;

                        //Upload information
                        string info = string.Empty;
                        if (progressBar.Info.ToString() == StringResolver.ResolveString(-383176539))
                        {
                            info = ResourceHelper.GetString(StringResolver.ResolveString(-383176526));
                        }
                        else if (progressBar.Info.ToString() == StringResolver.ResolveString(-383176552))
                        {
                            info = ResourceHelper.GetString(StringResolver.ResolveString(-383172757));
                        }
                        callbackResult += info;
                        break;
                    }
                    case 2:
                    {
                        progressBar = new ProgressBar(arguments[0]);
                        string cancelCommand = StringResolver.ResolveString(-383172752);
                        if (arguments[1].ToLower() == cancelCommand)
                        {
                            if (progressBar.IsUploadComplete)
                            {
                                callbackResult = StringResolver.ResolveString(-383172795);
                            }
                            else if (!progressBar.Info.ToString().ToLower().Contains(cancelCommand))
                            {
                                progressBar.CancelUpload();
                                callbackResult = StringResolver.ResolveString(-383172770) + progressBar.Info.ToString();
                                OnUploadCancelled();
                            }
                            else
                            {
                                callbackResult = StringResolver.ResolveString(-383172803);
                            }
                        }
                        break;
                    }
                    default:
                        callbackResult = StringResolver.ResolveString(-383172834);
                        break;
                }
            }
            catch (SystemException)
            {
                callbackResult = StringResolver.ResolveString(-383172626);
            }
        }

        public string Skin
        {
            get
            {
                if (this.ViewState["Skin"] != null)
                    skinPath = (string)this.ViewState["Skin"];

                string[] parts = skinPath.Split(new char[] { '/' });
                if (parts[1] != null)
                    return parts[1];
                return string.Empty;
            }
            set
            {
                this.ViewState["Skin"] = (skinPath = StringResolver.ResolveString(-383172660) + value + StringResolver.ResolveString(-383172671));
            }
        }

        public bool ShowTotalProgressBar
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383172673)] != null)
                    showTotalProgressBar = (bool)this.ViewState[StringResolver.ResolveString(-383172673)];
                return showTotalProgressBar;
            }
            set
            {
                this.ViewState[StringResolver.ResolveString(-383172673)] = (showTotalProgressBar = value);
            }
        }

        public bool ShowTotalProgressData
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383172707)] != null)
                    showTotalProgressData = (bool)this.ViewState[StringResolver.ResolveString(-383172707)];
                return showTotalProgressData;
            }
            set
            {
                this.ViewState[StringResolver.ResolveString(-383172707)] = (showTotalProgressData = value);
            }
        }

        public bool ShowCurrentFileName
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383172996)] != null)
                    showCurrentFileName = (bool)this.ViewState[StringResolver.ResolveString(-383172996)];
                return showCurrentFileName;
            }
            set
            {
                this.ViewState[StringResolver.ResolveString(-383172996)] = (showCurrentFileName = value);
            }
        }

        public bool ShowTimerData
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383173055)] != null)
                    showTimerData = (bool)this.ViewState[StringResolver.ResolveString(-383173055)];
                return showTimerData;
            }
            set
            {
                this.ViewState[StringResolver.ResolveString(-383173055)] = (showTimerData = value);
            }
        }

        public bool ShowCancelButton
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383173080)] != null)
                    showCancelButton = (bool)this.ViewState[StringResolver.ResolveString(-383173080)];
                return showCancelButton;
            }
            set
            {
                this.ViewState[StringResolver.ResolveString(-383173080)] = (showCancelButton = value);
            }
        }

        public int Left
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383173070)] != null)
                    location.X = ((Point)this.ViewState[StringResolver.ResolveString(-383173070)]).X;
                return location.X;
            }
            set
            {
                location.X = value;
                this.ViewState[StringResolver.ResolveString(-383173070)] = location;
            }
        }

        public int Top
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383173070)] != null)
                    location.Y = ((Point)this.ViewState[StringResolver.ResolveString(-383173070)]).Y;
                return location.Y;
            }
            set
            {
                location.Y = value;
                this.ViewState[StringResolver.ResolveString(-383173070)] = location;
            }
        }

        public bool EnableDraging
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383173092)] != null)
                    enableDraging = (bool)this.ViewState[StringResolver.ResolveString(-383173092)];
                return enableDraging;
            }
            set
            {
                this.ViewState[StringResolver.ResolveString(-383173092)] = (enableDraging = value);
            }
        }

        public string Language
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383172885)] != null)
                    language = (string)this.ViewState[StringResolver.ResolveString(-383172885)];
                return language;
            }
            set
            {
                ResourceHelper.LoadResourcesDirectory(value);
                this.ViewState[StringResolver.ResolveString(-383172885)] = (language = value);
            }
        }

        public string ResourcesDirectoryName
        {
            get
            {
                if (string.IsNullOrEmpty(ResourceHelper.GetResourcesDirectoryName()))
                    ResourceHelper.SetResourcesDirectoryName("KFileUploadPlus");
                else
                    resourcesDirectoryName = ResourceHelper.GetResourcesDirectoryName();
                return resourcesDirectoryName;
            }
            set
            {
                ResourceHelper.SetResourcesDirectoryName(resourcesDirectoryName = value);
                ResourceHelper.LoadResourcesDirectory(Language);
            }
        }

        public override bool Visible
        {
            get
            {
                if (this.ViewState[StringResolver.ResolveString(-383172921)] != null)
                    visible = (bool)this.ViewState[StringResolver.ResolveString(-383172921)];
                return true;
            }
            set
            {
                this.ViewState[StringResolver.ResolveString(-383172921)] = (visible = value);
            }
        }

        #endregion

        #region 'Protected Members'

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //Calls 'RaiseCallbackEvent()' on Server to get the new progress
            string cbReference = this.Page.ClientScript.GetCallbackEventReference
            (
                this,
                "arg",
                "Fire_CB_Event", //This JavaScript function will be called when data is received from the 'CallbackEvent'
                "context", //'context' will be supplied to 'Fire_CB_Event'
                "HandleError", //This JavaScript function will be called during an error is occured during 'CallbackEvent'
                false
            );

            // Generate Client Script to Invoke 'Fire_CB_Event'

            string cbScript = "function CallServer(arg, context){" + cbReference + ";}";
            this.Page.ClientScript.RegisterClientScriptBlock
            (
                this.GetType(),
                "KFileUploadPlus_PB_function_CallServer",
                cbScript,
                true
            );
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {            
            CheckResourcesDirectory();
            base.Render(writer);

            //It renders the <div> Tag
            if (this.ViewState["Skin"]==null)
                writer.Write(@"<div id='KFileUploadPlus_Skin_Environment' class = '" + skinPath +  @"'>");
            else
                writer.Write(@"<div id='KFileUploadPlus_Skin_Environment' class = '" + (string)this.ViewState["Skin"] + @"'>");

            writer.Write(@"<div id='KFU_PB_MainContainer'>");

            //Inserts the <div> tag to show "Move Icon" when user 
            //places mouse pointer on the Main Progress Bar Window
            if (EnableDraging == true)
            {
                writer.Write(ResourceStrings.MoveIcon + StringResolver.ResolveString(-383175077));
            }

            writer.Write(ResourceStrings.ProgressBarContainer);
            writer.Write(StringResolver.ResolveString(-383175124));
            writer.Write(StringResolver.ResolveString(-383175108));
            if (EnableDraging == true)
            {
                writer.Write(StringResolver.ResolveString(-383174939) + Top.ToString() + StringResolver.ResolveString(-383174959) + Left.ToString() + StringResolver.ResolveString(-383175008));
            }

            string display = string.Empty;
            if (visible == false)
                display = StringResolver.ResolveString(-383175337);

            writer.Write(StringResolver.ResolveString(-383175376) + display + StringResolver.ResolveString(-383175191));
            writer.Write(StringResolver.ResolveString(-383175204));
            writer.Write(StringResolver.ResolveString(-383175573));

            /* Show/Hide the controls according to the value of the following Properties */

            //It renders TotalProgressBar
            if (ShowTotalProgressBar == true)
            {
                writer.Write(StringResolver.ResolveString(-383175447));
            }

            //It renders TotalProgresssizeData
            if (ShowTotalProgressData == true)
            {
                writer.Write(StringResolver.ResolveString(-383175836));
            }
            
            //It renders CurrentFileName
            if (ShowCurrentFileName == true) 
            {
                writer.Write(StringResolver.ResolveString(-383175934));
            }

            //It renders Timer
            if (ShowTimerData == true)
            {
                writer.Write(StringResolver.ResolveString(-383175750));
            }

            //It renders Separator
            if (showSeparator == true)
            { writer.Write(StringResolver.ResolveString(-383176101)); }

            //It renders PB_CancelButton
            if (ShowCancelButton == true) 
            {
                writer.Write(StringResolver.ResolveString(-383176009));
            }

            //It renders the last part
            writer.Write(StringResolver.ResolveString(-383176199));

            writer.Write(StringResolver.ResolveString(-383176248));

            if (EnableDraging == true)
            {
                writer.Write(StringResolver.ResolveString(-383176248));
            }
        }

        protected virtual void OnUploadCancelled()
        {
            if (UploadCancelled != null)
                UploadCancelled(this, new EventArgs());
        }        

        #endregion

        #region 'Private Members'

        private void CheckResourcesDirectory()
        {
            string separator = StringResolver.ResolveString(-383172952);
            string languageFile = AppDomain.CurrentDomain.BaseDirectory.ToString().Replace(StringResolver.ResolveString(-383172912), separator)
                + separator + ResourceHelper.GetResourcesDirectoryName()
                + separator + Language + StringResolver.ResolveString(-383172960);

            if (!File.Exists(languageFile))
                throw new Exception(StringResolver.ResolveString(-383172962));
        }

        #endregion
    }

    #endregion
}
