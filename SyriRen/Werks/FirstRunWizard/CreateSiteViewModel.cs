using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Site;
using ISite = SyriRen.Werks.Site.ISite;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// A view model for a <see cref="CreateSiteView"/> object.
    /// </summary>
    public class CreateSiteViewModel : ObservableObjectErrorInfo, ICreateSite
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSiteViewModel"/> class.
        /// </summary>
        /// <param name="onlineManager">An object that provides services for
        /// interaction with the web service application.</param>
        /// <param name="view">A view that manages modal messages</param>
        /// <param name="log">A log for event reporting.</param>
        public CreateSiteViewModel(IModalMessagesManager view, IRemoteViewingManager onlineManager = null, ILog log = null)
        {
            m_view = view;
            m_onlineManager = onlineManager ?? G.RemoteViewing;
            m_log = log ?? G.WerksEventLog;
        }

        /// <summary>
        /// Gets or sets device count.
        /// </summary>
        public int NumberOfCameras
        {
            get { return m_numberOfCameras; }

            set
            {
                if (m_numberOfCameras != value)
                {
                    m_numberOfCameras = value;
                    RaisePropertyChangedEvent("NumberOfCameras");
                }
            }
        }

        /// <summary>
        /// Gets or sets site name.
        /// </summary>
        public string SiteName
        {
            get { return m_siteName; }

            set
            {
                if (m_siteName != value)
                {
                    ValidateSiteName(value);
                    m_siteName = value;
                    RaisePropertyChangedEvent("SiteName");
                }
            }
        }

        /// <summary>
        /// Validates the site name entered by the user.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        private void ValidateSiteName(string value)
        {
            // Goes through G.RemoteViewing rather than the injected manager, so a manager passed
            // to the constructor is not used here.
            if (!G.RemoteViewing.ValidateSiteName(value))
            {
                // Validation runs before the value is stored, so an invalid name is still kept and
                // only flagged.
                this.ValidationErrors["SiteName"] = FirstRunWizardResources.SiteNameInvalid;
                return;
            }

            // An empty string clears the error for this field.
            this.ValidationErrors["SiteName"] = String.Empty;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            this.ClearValidationErrors();
            // Puts the step back to its not-started state each time the wizard shows it.
            Status = System.Threading.Tasks.TaskStatus.WaitingForActivation;

            // At least 1 camera: with 0 detected and 0 expected the count starts at 1; with 3
            // detected and 5 expected it starts at 5.
            NumberOfCameras = Math.Max(1, (int)Math.Max(G.CameraMgr.u8NumCameras_Detected, G.CameraMgr.u8NumCamerasExpected));
        }

        /// <summary>
        /// Terminates this instance.
        /// </summary>
        public void Terminate()
        {
        }

        /// <summary>
        /// Runs the specified task status.
        /// </summary>
        /// <param name="taskStatus">The task status.</param>
        public void Run(ITaskStatus taskStatus)
        {
            Status = System.Threading.Tasks.TaskStatus.Running;

            // A null or empty name ends the step as Canceled without touching the site manager; a
            // name of only spaces passes this check.
            if (String.IsNullOrEmpty(SiteName))
            {
                Status = System.Threading.Tasks.TaskStatus.Canceled;
                return;
            }

            try
            {
                // Deferral stays on for the whole step; the finally block always turns it off
                // again, even on failure.
                DormeRaManager.SetDeferSiteConfigurationCheck(true);

                // Handler is detached only on the normal path, so after an exception it stays
                // attached to taskStatus.
                taskStatus.ProgressChanged += this.taskStatus_ProgressChanged;

                // The cast keeps only the low 8 bits, so counts above 255 wrap; 256 becomes 0.
                G.CameraMgr.u8NumCamerasExpected = (byte)NumberOfCameras;

                // Without an online account no site object is created; only the name is
                // remembered.
                if (m_onlineManager.NoOnlineAccountMode)
                {
                    // There's no need to recalc common settings since we don't have device scan info.
                    m_onlineManager.SiteManager.LastActiveSiteName = SiteName.Trim();
                }
                else
                {
                    // The name is trimmed before it is stored, while validation saw the untrimmed
                    // value.
                    ISite site = m_onlineManager.SiteManager.CreateNewSite(SiteName.Trim());
                    m_onlineManager.SiteManager.ActiveSite = site;

                    // we just made a new site with the right name, so don't do automaticallySelect which might want to load
                    // the camera settings
                    m_onlineManager.SiteManager.AutomaticallySelectLastActiveSite = false;
                }

                // Save new site name
                G.MainForm.SaveState();

                // Did we actually manage to run the task to completion or was it cancelled?
                if (taskStatus.CancelPending)
                {
                    taskStatus.CancelAcknowledged();
                    Status = System.Threading.Tasks.TaskStatus.Canceled;
                }
                else
                {
                    // Report a progress of 100% -- do not report a null message because
                    // it gets ignored. We want to update this thing but there's no use-
                    // ful message to report (since the error was handled in UI).
                    taskStatus.ReportProgress(string.Empty, 100);
                    // ReportProgress may raise ProgressChanged, which can set ErrorMessage and
                    // mark the step Faulted; this line then overwrites that status.
                    Status = System.Threading.Tasks.TaskStatus.RanToCompletion;
                }

                taskStatus.ProgressChanged -= this.taskStatus_ProgressChanged;
            }
            catch (Exception ex)
            {
                // Only an HTTP 401 gets the credentials message; every other exception, including
                // other web errors, gets the general one.
                bool handled = false;
                
                if (ex is WebException)
                {
                    WebException wex = ex as WebException;
                    if (wex.Status == WebExceptionStatus.ProtocolError)
                    {
                        HttpWebResponse resp = wex.Response as HttpWebResponse;
                        if (resp != null && resp.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            ReportUnauthorizedFailure(taskStatus, ex);
                            handled = true;
                        }
                    }
                }

                if (!handled)
                {
                    ReportGeneralFailure(taskStatus, ex);
                }
            }
            finally
            {
                DormeRaManager.SetDeferSiteConfigurationCheck(false);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is busy; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusy
        {
            get { return m_isBusy; }
            set
            {
                if (m_isBusy != value)
                {
                    m_isBusy = value;
                    this.RaisePropertyChangedEvent("IsBusy");
                }
            }
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public System.Threading.Tasks.TaskStatus Status
        {
            get;
            protected set;
        }

        /// <summary>
        /// Reports the unauthorized failure.
        /// </summary>
        /// <param name="taskStatus">The task status.</param>
        /// <param name="e">The exception.</param>
        private void ReportUnauthorizedFailure(ITaskStatus taskStatus, Exception e)
        {
            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(m_log, "Exception attempting to create new site. " + e);
            taskStatus.ReportProgress(SyriRen.Werks.Properties.Resources.AccountCredentialsChanged, 100);
            Status = System.Threading.Tasks.TaskStatus.Faulted;
        }

        /// <summary>
        /// Reports the general failure.
        /// </summary>
        /// <param name="taskStatus">The task status.</param>
        /// <param name="e">The exception.</param>
        private void ReportGeneralFailure(ITaskStatus taskStatus, Exception e)
        {
            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(m_log, "Exception attempting to create new site. " + e);
            taskStatus.ReportProgress(SyriRen.Werks.Properties.Resources.Site_Error_CreateNew, 100);
            Status = System.Threading.Tasks.TaskStatus.Faulted;
        }

        /// <summary>
        /// Copies the status message into ErrorMessage, which in turn sets HasErrorMessage and can
        /// fault the step.
        /// </summary>
        protected virtual void taskStatus_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This TaskStatus is the wizard's own type, not System.Threading.Tasks.TaskStatus,
            // which is always written fully qualified in this file.
            TaskStatus detail = e.UserState as TaskStatus;

            // update any text based on the status text or things like that
            if (detail != null)
            {
                this.ErrorMessage = detail.Message;
            }
        }

       // Local Fields
        private readonly IRemoteViewingManager m_onlineManager;
        private readonly IModalMessagesManager m_view;
        private int m_numberOfCameras;
        private string m_siteName;
        private readonly ILog m_log;
        private bool m_isBusy;
        private string m_errorMessage;
        private bool m_hasErrorMessage;

        #region ICreateSite Members

        /// <summary>
        /// Indicates whether the site has been created successfully.
        /// </summary>
        public bool IsValid { get {
                // Both conditions must hold: a completed run with any error text left over still
                // counts as invalid.
                return Status == System.Threading.Tasks.TaskStatus.RanToCompletion && !this.HasErrorMessage;
        } }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set
            {
                if (m_errorMessage != value)
                {
                    m_errorMessage = value;
                    RaisePropertyChangedEvent("ErrorMessage");
                    // Raised after ErrorMessage changes; null and empty both count as having no
                    // error.
                    HasErrorMessage = !string.IsNullOrEmpty(m_errorMessage);
                }
            }
        }
        public bool HasErrorMessage
        {
            get { return m_hasErrorMessage; }
            set
            {
                if (m_hasErrorMessage != value)
                {
                    m_hasErrorMessage = value;
                    RaisePropertyChangedEvent("HasErrorMessage");
                    RaisePropertyChangedEvent("IsValid");
                    if (m_hasErrorMessage)
                    {
                        // Clearing the error never resets Status, so a step stays Faulted until
                        // Initialize or Run sets it again.
                        Status = System.Threading.Tasks.TaskStatus.Faulted;
                    }
                }
            }
        }

        #endregion
   }


}
