/*
 * Drives the online-account login step of a first-run wizard by validating the user's entered
 * credentials, handing them to a remote-viewing manager to log in, and waiting for the result.
 * Property setters raise change notifications, and OnPropertyChanged sends each one to handlers
 * registered by property name, so a new error message feeds HasErrorMessage, IsValid and a Faulted
 * Status. Initialize subscribes to the manager's result event and Terminate unsubscribes; Run
 * should follow Initialize, because only the subscription releases the login wait. The manager's
 * credentials are saved at construction and after each successful login, and are written back when
 * a login fails, is cancelled or times out.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Syriren.Core.Attributes;
using Syriren.Core.Types.RemoteViewing;

using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
    public class OnlineAccount : ObservableObjectErrorInfo, IOnlineAccount<OnlineAccount>, IDisposable, ITaskRunner, IValidator, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Both constants bound the login wait: it runs for at most _maxWaitCycles waits.
        /// </summary>
        private const int _waitTimeout = 1000;
        private const int _maxWaitCycles = 60;

        /// <summary>
        /// Set by the manager's result event and waited on by CancelableWaitForResult; Dispose
        /// closes it and sets it to null.
        /// </summary>
        private AutoResetEvent m_loginResultEvent;

        /// <summary>
        /// Raised by Initialize and lowered by Terminate, so it counts subscriptions that are still
        /// open.
        /// </summary>
        private int m_initCallCount;

        private readonly IRemoteViewingManager m_remoteViewing;
        /// <summary>
        /// Snapshot of the manager's credentials before a login, taken by StoreLocalUserCredentials
        /// and written back by RestoreOnlineUserCredentials.
        /// </summary>
        private string m_originalUserName;
        private string m_originalPassword;

        /// <summary>
        /// Maps a property name to the actions run when that property changes; one name can hold
        /// several chained delegates.
        /// </summary>
        private readonly IDictionary<string, Action<string>> m_extHandlers = new Dictionary<string, Action<string>>();

        #region ctor/dtor

        public OnlineAccount(bool attachHandlers = true, IRemoteViewingManager remoteViewing = null)
        {
            // Uses G.RemoteViewing when no manager is passed in.
            m_remoteViewing = remoteViewing ?? G.RemoteViewing;
            m_loginResultEvent = new AutoResetEvent(false);

            if (attachHandlers)
            {
                // The handlers validate the backing field rather than the lambda argument, which
                // is only the property name.
                AttachExtHandler("UserName", name => ValidateUserName(m_userName), false);
                AttachExtHandler("Password", name => ValidatePassword(m_password), false);
                // Any non-empty ErrorMessage turns HasErrorMessage on and an empty one turns it
                // off, so ClearErrors clears both.
                AttachExtHandler("ErrorMessage", name => HasErrorMessage = !string.IsNullOrEmpty(m_errorMessage), false);
                AttachExtHandler("HasErrorMessage", name =>
                {
                    RaisePropertyChangedEvent("IsValid");

                    if (m_hasErrorMessage)
                    {
                        Status = System.Threading.Tasks.TaskStatus.Faulted;
                    }
                }, false);
            }

            // Takes the first credential snapshot, so a failed first login can restore what the
            // manager held before.
            StoreLocalUserCredentials();
        }

        #endregion

        protected IRemoteViewingManager RemoteViewing
        {
            get { return m_remoteViewing; }
        }

        #region Field Validation

        protected void ValidateUserName(string value)
        {
            // Only null or empty is reported as missing; a whitespace-only name is passed on to
            // the manager's check.
            if (string.IsNullOrEmpty(value))
            {
                ValidationErrors["UserName"] = FirstRunWizardResources.UserNameInvalidMissing;
            }
            else if (!m_remoteViewing.ValidateEmailUsername(value))
            {
                ValidationErrors["UserName"] = FirstRunWizardResources.UserNameInvalid;
            }
            else
            {
                ValidationErrors.Remove("UserName");
            }
        }

        protected void ValidatePassword(string value)
        {
            if (!m_remoteViewing.ValidatePassword(value))
            {
                ValidationErrors["Password"] = FirstRunWizardResources.PasswordInvalid;
            }
            else
            {
                ValidationErrors.Remove("Password");
            }
        }

        protected void ValidateUserNameConfirm(string value)
        {
            // Plain string equality, so a null confirmation matches a null UserName.
            if (value != UserName)
            {
                ValidationErrors["UserNameConfirm"] = FirstRunWizardResources.UserNameConfirmInvalid;
            }
            else
            {
                ValidationErrors.Remove("UserNameConfirm");
            }
        }

        protected void ValidatePasswordConfirm(string value)
        {
            if (value != Password)
            {
                ValidationErrors["PasswordConfirm"] = FirstRunWizardResources.PasswordConfirmInvalid;
            }
            else
            {
                ValidationErrors.Remove("PasswordConfirm");
            }
        }

        protected void ValidateFirstName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                ValidationErrors["FirstName"] = FirstRunWizardResources.FirstNameInvalid;
            }
            else
            {
                ValidationErrors.Remove("FirstName");
            }
        }

        protected void ValidateLastName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                ValidationErrors["LastName"] = FirstRunWizardResources.LastNameInvalid;
            }
            else
            {
                ValidationErrors.Remove("LastName");
            }
        }

        protected void ValidateSecretAnswer(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                ValidationErrors["SecretAnswer"] = FirstRunWizardResources.SecretAnswerInvalid;
            }
            else
            {
                ValidationErrors.Remove("SecretAnswer");
            }
        }

        protected internal void ValidateTermsOptIn(bool value)
        {
            if (!value)
            {
                ValidationErrors["TermsOptIn"] = FirstRunWizardResources.TermsOptInInvalid;
            }
            else
            {
                ValidationErrors.Remove("TermsOptIn");
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// With replace false an existing entry is combined with the new action, so both run in the
        /// order they were added; with replace true the old actions are dropped.
        /// </summary>
        protected void AttachExtHandler(string name, Action<string> action, bool replace = false)
        {
            if (m_extHandlers.ContainsKey(name))
            {
                if (replace)
                {
                    m_extHandlers[name] = action;
                }
                else
                {
                    m_extHandlers[name] += action;
                }
            }
            else
            {
                m_extHandlers.Add(name, action);
            }
        }

        #endregion

        public virtual void Initialize()
        {
            // Pre-fills UserName from the manager, which also runs the UserName validator through
            // its change handler.
            if (!string.IsNullOrEmpty(m_remoteViewing.UserName))
            {
                UserName = m_remoteViewing.UserName;
            }

            m_remoteViewing.OnRVLastResultTypeChanged += RemoteViewing_OnRVLastResultTypeChanged;

            ClearErrors();
            // Resets a Faulted or finished Status from an earlier run, so the step can be run
            // again.
            Status = System.Threading.Tasks.TaskStatus.WaitingForActivation;
            m_initCallCount++;
        }

        #region Properties

        private string m_userName;
        public string UserName
        {
            get { return m_userName; }
            set { CheckAndNotifyIfValueChanged(ref m_userName, value, new string[] { "UserName" }); }
        }

        private string m_password;
        public string Password
        {
            get { return m_password; }
            set { CheckAndNotifyIfValueChanged(ref m_password, value, new string[] { "Password" }); }
        }

        private string m_errorMessage;
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { CheckAndNotifyIfValueChanged(ref m_errorMessage, value, new string[] { "ErrorMessage" }); }
        }

        private bool m_isBusy;
        public bool IsBusy
        {
            get { return m_isBusy; }
            set { CheckAndNotifyIfValueChanged(ref m_isBusy, value, new string[] { "IsBusy" }); }
        }

        private bool m_hasErrorMessage;
        public bool HasErrorMessage
        {
            get { return m_hasErrorMessage; }
            set { CheckAndNotifyIfValueChanged(ref m_hasErrorMessage, value, new string[] { "HasErrorMessage" }); }
        }

        public bool IsValid
        {
            // IsValid is the inverse of HasErrorMessage, so it is false while an error message
            // is shown.
            get { return !HasErrorMessage; }
            set { HasErrorMessage = !value; }
        }

        public void ClearErrors()
        {
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Runs each time a binding asks for one column's error. While any validation error is
        /// present it shows the shared validation message; once none remain, it clears the message
        /// only if it is still that shared text, so service or progress messages stay.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                if (HasValidationErrors)
                {
                    ErrorMessage = FirstRunWizardResources.ValidationError;
                }
                else if (string.CompareOrdinal(ErrorMessage, FirstRunWizardResources.ValidationError) == 0)
                {
                    ClearErrors();
                }

                return base[columnName];
            }
        }

        public System.Threading.Tasks.TaskStatus Status { get; protected set; }

        #endregion

        #region Actions (Log In)

        /// <summary>
        /// Wrapper for the ITaskRunner.Run() method.
        /// </summary>
        public virtual void Run(ITaskStatus taskStatus)
        {
            RunLogin(taskStatus);
        }

        protected void RunLogin(ITaskStatus taskStatus)
        {
            // Subscribes to progress so that messages reported through taskStatus end up in
            // ErrorMessage.
            Status = System.Threading.Tasks.TaskStatus.Running;
            taskStatus.ProgressChanged += OnTaskProgressChanged;

            m_loginResultEvent.Reset();
            // The numeric and boolean arguments are passed unchanged to the manager.
            m_remoteViewing.StartLogin(m_userName, m_password, 5, true, true);
            // The event is reset only before StartLogin, so a result raised while StartLogin was
            // still running still ends the wait below.

            CancelableWaitForResult(taskStatus);
        }

        public void Terminate()
        {
            m_remoteViewing.OnRVLastResultTypeChanged -= RemoteViewing_OnRVLastResultTypeChanged;
            // Dispose also calls this, so disposing after Terminate lowers the count a second
            // time.
            m_initCallCount--;
        }

        public void LaunchUrlInWebBrowser(UrlManager.UrlName url)
        {
            UrlManager.LaunchUrlInWebBrowser(url);
        }

        internal void RecoverPassword()
        {
            this.LaunchUrlInWebBrowser(UrlManager.UrlName.CalbeliaAlertOnlineForgottenPassword);
        }

        #endregion Actions (Log In)

        #region Event Handling

        /// <summary>
        /// Only names registered through AttachExtHandler do anything here; other property changes
        /// stop at this method.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            Action<string> handler;

            if (m_extHandlers.TryGetValue(propertyName, out handler))
            {
                handler.Invoke(propertyName);
            }
        }

        protected virtual void OnTaskProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Only progress whose UserState is a TaskStatus carries a message; other reports are
            // ignored.
            TaskStatus progress = e.UserState as TaskStatus;

            if (progress != null)
            {
                this.ErrorMessage = progress.Message;
            }
        }

        #region RemoteViewing

        /// <summary>
        /// Each cycle waits for the result event and then checks for cancellation, so a cancel is
        /// noticed within one wait period. It returns true when a result arrives or the user
        /// cancels, and false on timeout. For a timeout, all 60 waits pass without a signal, the
        /// timeout is logged and reported, and Status becomes Faulted.
        /// </summary>
        private bool CancelableWaitForResult(ITaskStatus taskStatus)
        {
            for (int i = 0; i < _maxWaitCycles; i++)
            {
                if (m_loginResultEvent.WaitOne(C.s32_1MS_Per_Second, false))
                {
                    // A result only means the manager answered, so Status becomes RanToCompletion
                    // whatever the response type; a failed login reaches the user as a progress
                    // message instead.
                    HandleServiceResponse(taskStatus);

                    this.Status = System.Threading.Tasks.TaskStatus.RanToCompletion;
                    return true;
                }

                if (taskStatus.CancelPending)
                {
                    // Acknowledges the cancel before restoring credentials, so the caller sees it
                    // handled even if the login is still under way.
                    taskStatus.CancelAcknowledged();

                    this.Status = System.Threading.Tasks.TaskStatus.Canceled;
                    RestoreOnlineUserCredentials();

                    return true;
                }
            }

            G.MsgToEventLog("Timed out waiting for RemoteViewing to report the result of connecting to online.", true);
            taskStatus.ReportProgress(FirstRunWizardResources.ServiceTimeout, 100);

            this.Status = System.Threading.Tasks.TaskStatus.Faulted;
            RestoreOnlineUserCredentials();

            return false;
        }

        private void RemoteViewing_OnRVLastResultTypeChanged(object sender, EventArgs e)
        {
            // Dispose sets the event to null, so a late result raised after disposal is ignored.
            if (m_loginResultEvent != null)
            {
                m_loginResultEvent.Set();
            }
        }

        private void HandleServiceResponse(ITaskStatus taskStatus)
        {
            ResponseType rvResult = m_remoteViewing.LastResponseType;

            // Any response other than Success restores the earlier credentials and reports a
            // message for that response type at 100 percent.
            if (rvResult != ResponseType.Success)
            {
                RestoreOnlineUserCredentials();

                taskStatus.ReportProgress(GetServiceErrorMessage(rvResult), 100);
                return;
            }

            // On success the new credentials become the snapshot, so a later failed login restores
            // them rather than the older ones.
            StoreLocalUserCredentials();
        }

        private string GetServiceErrorMessage(ResponseType responseType)
        {
            // Looks up the text for the enum value's description attribute in the project's
            // resource manager.
            return EnumAttributeHelper.GetDescription(responseType, Properties.Resources.ResourceManager);
        }

        #endregion RemoteViewing

        #endregion Event Handling

        #region IOnlineAccount<OnlineAccount>

        OnlineAccount IOnlineAccount<OnlineAccount>.AsObject
        {
            get { return this; }
        }

        #endregion IOnlineAccount<OnlineAccount>

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes first, so the manager no longer calls into this object once the
                // event is closed.
                Terminate();

                if (m_loginResultEvent != null)
                {
                    m_loginResultEvent.Close();
                    m_loginResultEvent = null;
                }

                // Drops all property handlers, so later property changes no longer reach any
                // handler.
                m_extHandlers.Clear();
            }

            base.Dispose(disposing);
        }

        private void StoreLocalUserCredentials()
        {
            this.m_originalUserName = this.m_remoteViewing.UserName;
            this.m_originalPassword = this.m_remoteViewing.Password;
        }

        private void RestoreOnlineUserCredentials()
        {
            // A blank saved name means there was nothing to restore, so the manager's current
            // credentials are left alone; the password is restored only together with the name.
            if (!string.IsNullOrWhiteSpace(m_originalUserName))
            {
                this.m_remoteViewing.UserName = m_originalUserName;
                this.m_remoteViewing.Password = m_originalPassword;
            }
        }

    }
}
