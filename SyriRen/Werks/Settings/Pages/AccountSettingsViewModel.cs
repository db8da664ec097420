/*
 * Loads, edits, validates and saves the account page's two local-network secrets, the HomePlug
 * network key and the camera password, each with a flag saying whether a non-default value is in
 * use. LoadFromModel reads both from the security service found by name, and
 * LoadFromModelCompleted copies them into the bound properties and records the loaded values as
 * originals. SavingToModel checks validation and asks for confirmation, and SaveToModel sends only
 * changed values to the service before starting a background camera search. Per-property error
 * messages live in one dictionary shared by the setters, the save check and the IDataErrorInfo
 * indexer. The account commands refresh UserName, which drives HasAccount and NeedsAccount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.MeldeTo.Interop;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Logging;
using SyriRen.Werks;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
    internal class AccountSettingsViewModel : SettingsViewModel, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Supplies the dialogs, message boxes and control validation this model triggers; set once
        /// in the constructor.
        /// </summary>
        private IAccountSettingsView m_view;

        #region Fields

        private string m_userName;
        private bool m_hasAccount;
        /// <summary>
        /// Starts true, with m_hasAccount false, matching an empty UserName before any load; the
        /// UserName setter keeps the two opposite.
        /// </summary>
        private bool m_needsAccount = true;
        private bool m_isLocalHomePlugNetworkSecured;
        private bool m_isLocalCameraNetworkSecured;
        private string m_securityKeyHomePlug;
        /// <summary>
        /// Key as loaded, or null when the network was not secured at load; SaveToModel compares
        /// against it to decide whether to call the service.
        /// </summary>
        private string m_securityKeyHomePlugOriginal;
        private string m_securityKeyCamera;
        /// <summary>
        /// Same rule as m_securityKeyHomePlugOriginal, for the camera password.
        /// </summary>
        private string m_securityKeyCameraOriginal;
        private bool m_isHomePlugPresent;
        /// <summary>
        /// Maps a property name to its error message, where an empty string means valid; each
        /// Validate method always writes its entry, so there are at most two keys.
        /// </summary>
        private Dictionary<string, string> m_validationErrors;

        #endregion Fields

        public AccountSettingsViewModel(IAccountSettingsView view)
        {
            m_view = view;
            m_validationErrors = new Dictionary<string, string>();
        }

        /// <summary>
        /// If the service is not found, the returned info keeps its constructor defaults (not
        /// secured, null keys) and IsHomePlugPresent is left unchanged.
        /// </summary>
        protected override object LoadFromModel()
        {
            SecureLocalNetworkInfo info = new SecureLocalNetworkInfo();

            IDormeRaSecurityService securityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
            if (securityService != null)
            {
                info.SecurityKeyHomePlug = securityService.SecurityKey;
                // A network counts as secured exactly when the service reports that its default is
                // not in use; the camera flag below treats default credentials the same way.
                info.IsLocalHomePlugNetworkSecured = securityService.UsingDefaultSecurityKey == false;

                string sCurrentUsername;
                string sCurrentPssword;
                // Only the password is kept; the user name output is discarded here.
                securityService.GetCurrentCredentials(out sCurrentUsername, out sCurrentPssword);

                info.SecurityKeyCamera = sCurrentPssword;
                info.IsLocalCameraNetworkSecured = securityService.UsingDefaultCredentials == false;


                IMeldeToNetworkInterfaceHomePlug hpgNwIntf = securityService.NetworkInterfaceHomePlug;

                // Sets the property rather than the info object, so a bound view gets the change
                // notification directly.
                if (hpgNwIntf.IsHomePlugDeviceFound)
                {
                    this.IsHomePlugPresent = true;
                }
                else
                {
                    this.IsHomePlugPresent = false;
                }
            }            

            return info;
        }

        /// <summary>
        /// operationState must be a SettingsLoadedEventArgs whose Info is a SecureLocalNetworkInfo.
        /// UserName is refreshed even when loading failed, while the network fields are copied only
        /// when Error is null.
        /// </summary>
        protected override void LoadFromModelCompleted(object operationState)
        {
            SettingsLoadedEventArgs args = operationState as SettingsLoadedEventArgs;
            SecureLocalNetworkInfo info = args.Info as SecureLocalNetworkInfo;

            this.UserName = G.RemoteViewing.UserName;

            if (args.Error == null)
            {
                this.IsLocalHomePlugNetworkSecured = info.IsLocalHomePlugNetworkSecured;

                // NOTE: SecurityKeyHomePlug setter applies validation which relies on IsLocalHomePlugNetworkSecured
                this.SecurityKeyHomePlug = info.SecurityKeyHomePlug;
                // Example: loaded secured with key "abc" gives original "abc"; loaded unsecured
                // gives null, which is also what SaveToModel sends for an unsecured network, so an
                // untouched unsecured page triggers no change.
                this.m_securityKeyHomePlugOriginal = info.IsLocalHomePlugNetworkSecured ? info.SecurityKeyHomePlug : null;

                this.IsLocalCameraNetworkSecured = info.IsLocalCameraNetworkSecured;

                // NOTE: SecurityKeyCamera setter applies validation which relies on IsLocalCameraNetworkSecured
                this.SecurityKeyCamera = info.SecurityKeyCamera;
                this.m_securityKeyCameraOriginal = info.IsLocalCameraNetworkSecured ? info.SecurityKeyCamera : null;
            }

            // Drops any errors the setters above recorded, such as a secured network with an empty
            // key, so a freshly loaded page reports no validation error.
            this.m_validationErrors.Clear();
            base.LoadFromModelCompleted(operationState);
        }

        /// <summary>
        /// Returns false when any validation message is non-empty (after a warning) or when the
        /// user declines the camera-detection confirmation; otherwise true.
        /// </summary>
        protected override bool SavingToModel()
        {
            m_view.ValidateControls();

            bool success = HasValidationErrors == false;
            if (success == false)
            {
                m_view.ShowMessageBox(Properties.Resources.Settings_AccountSettings_SecurityKeyInvalid, Properties.Resources.Settings_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }

            if (success == true)
            {
                // success == false if they canceled password change
                success = this.CheckAllowPasswordChange();
            }

            return success;

        }

        /// <summary>
        /// Runs on the background thread started by SaveToModel: one existing-camera check, then a
        /// loop that waits up to 20 s, stops if the terminating event fires or all expected cameras
        /// are found, and otherwise starts a new-camera search. Worst case is 16 waits and 16
        /// searches, about 320 s.
        /// </summary>
        private void SearchCamerasAfterPasswordChange_NewThread()
        {
            DormeRaManager.Client.DeviceManager.StartDeviceSearch(DeviceSearchType.ExistingCamerasCheck, null);
                
            // Stop after 16 searches, 20 seconds apart, even if not all
            // expected cameras have been detected.
            int iCheckCount = 0;
            for (iCheckCount = 0; iCheckCount < 16; ++iCheckCount)
            {
                // WaitOne returns true at once when the event is set, so shutdown ends the loop
                // without waiting out the 20 s; the camera check is evaluated only after a full
                // timeout.
                if (G.WerksTerminatingEvent.WaitOne(20 * 1000, false)
                    || G.CameraMgr.bAllExpectedCamerasFound)
                {
                    return;
                }

                DormeRaManager.Client.DeviceManager.StartDeviceSearch(DeviceSearchType.NewCamerasSearch, null);
            }
        }

        /// <summary>
        /// Returns true without asking when all expected cameras are found. Otherwise it builds a
        /// warning whose first part depends on whether zero or some cameras were detected, and
        /// returns true only on Yes; No is the default button.
        /// </summary>
        private bool CheckAllowPasswordChange()
        {
            bool bAllow = true;

            if (G.CameraMgr.bAllExpectedCamerasFound == false)
            {
                StringBuilder msg = new System.Text.StringBuilder(300);
                if (G.CameraMgr.u8NumCameras_Detected == 0)
                {
                    msg.Append(Properties.Resources.PasswordEntryForm_CheckAllow_Msg1_NoCamerasDetected);
                }
                else
                {
                    msg.Append(Properties.Resources.PasswordEntryForm_CheckAllow_Msg2_NotAllCamerasDetected);
                }

                msg.Append(Properties.Resources.PasswordEntryForm_CheckAllow_Msg5_Recommend);
                msg.Append(Environment.NewLine);
                msg.Append(Environment.NewLine);
                msg.Append(Properties.Resources.PasswordEntryForm_CheckAllow_Msg6_WantToContinue);

                DialogResult eResult = m_view.ShowMessageBox(msg.ToString(), Properties.Resources.PasswordEntryForm_CheckAllow_Title,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

                bAllow = eResult == DialogResult.Yes;
            }

            return bAllow;
        }

        /// <summary>
        /// Unsecured networks are saved as a null key, matching how the originals are recorded at
        /// load, so a change is found by plain string comparison. Example: camera password loaded
        /// secured as "abc", user clears the flag: securityKeyCamera is null, differs from "abc",
        /// and ChangeUserPassword receives null. If the service is not found, nothing is sent and
        /// no error is raised.
        /// </summary>
        protected override void SaveToModel()
        {
            string securityKeyHomePlug = IsLocalHomePlugNetworkSecured ? this.SecurityKeyHomePlug : null;
            string securityKeyCamera = this.IsLocalCameraNetworkSecured ? this.SecurityKeyCamera : null;


            IDormeRaSecurityService securityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
            if (securityService != null)
            {
                string sCurrentUsername;
                string sCurrentPssword;
                securityService.GetCurrentCredentials(out sCurrentUsername, out sCurrentPssword);

                IMeldeToStringList strlstMeldeTo_Temp;
                // Every camera in a copy of the camera collection contributes its MAC address; the
                // same list goes to both change calls.
                WelreRexUtil.CreateMeldeToStringList(false, out strlstMeldeTo_Temp);
                CCameraCollection colCameras_Temp = G.CameraMgr.GetCameraCollectionCopy();
                foreach (CCamera camera_Temp in colCameras_Temp)
                {
                    strlstMeldeTo_Temp.Add(camera_Temp.strMacAddress_Camera);
                }

                // Apply password change
                LNRESULT eChangeUserPasswordResult = default(LNRESULT);
                if (securityKeyCamera != m_securityKeyCameraOriginal)
                {
                    // Passes the current user name and password read above along with the new
                    // password.
                    eChangeUserPasswordResult = securityService.ChangeUserPassword(sCurrentUsername, sCurrentPssword, securityKeyCamera, strlstMeldeTo_Temp);
                }

                LNRESULT eChangeSecurityKeyResult = default(LNRESULT);
                // The HomePlug key is sent only when a HomePlug device was found at load;
                // otherwise an edited key is not sent.
                if (securityKeyHomePlug != m_securityKeyHomePlugOriginal && this.IsHomePlugPresent)
                {
                    eChangeSecurityKeyResult = securityService.ChangeSecurityKey(ChangeSecurityKeyMode.HpgpNetworkSecurityKey, securityKeyHomePlug, strlstMeldeTo_Temp);
                }

                // The search thread starts whenever the service exists, even if neither value
                // changed, and before results are checked, so it runs even when an exception
                // follows; IsBackground keeps it from holding the process open.
                System.Threading.Thread thrdSearchCamerasAfterPasswordChange_New = new System.Threading.Thread(SearchCamerasAfterPasswordChange_NewThread);
                thrdSearchCamerasAfterPasswordChange_New.IsBackground = true;
                thrdSearchCamerasAfterPasswordChange_New.Name = string.Format(CultureInfo.InvariantCulture, "SearchCamerasAfterPasswordChange_NewThread");

                lock (G.Lock_ThreadCreation)
                {
                    thrdSearchCamerasAfterPasswordChange_New.Start();
                }

                // Either failed result raises a ModelException with both results in its text plus
                // a resource message; the other change may already have been applied.
                if (LNRESULT_Check.Failed(eChangeUserPasswordResult) || LNRESULT_Check.Failed(eChangeSecurityKeyResult))
                {
                    throw new ModelException(string.Format(CultureInfo.InvariantCulture,
                        "Changing security key ran into an error: ChangeUserPassword result={0}, ChangeSecurityKey result={1}",
                        eChangeUserPasswordResult.ToString(), eChangeSecurityKeyResult.ToString()), Properties.Resources.Settings_AccountSettings_SecurityKeyError);
                }
            }
        }

        #region Properties

        /// <summary>
        /// A different value raises its event, then derives NeedsAccount (name null or empty) and
        /// HasAccount (the opposite), each raising its own event only if it changed.
        /// </summary>
        public string UserName
        {
            get { return m_userName; }
            set
            {
                if (m_userName != value)
                {
                    m_userName = value;
                    RaisePropertyChangedEvent("UserName");

                    this.NeedsAccount = string.IsNullOrEmpty(m_userName);
                    this.HasAccount = !this.NeedsAccount;
                }
            }
        }

        public bool HasAccount
        {
            get { return m_hasAccount; }
            set
            {
                if (m_hasAccount != value)
                {
                    m_hasAccount = value;
                    RaisePropertyChangedEvent("HasAccount");
                }
            }
        }

        public bool NeedsAccount
        {
            get { return m_needsAccount; }
            set
            {
                if (m_needsAccount != value)
                {
                    m_needsAccount = value;
                    RaisePropertyChangedEvent("NeedsAccount");
                }
            }
        }

        /// <summary>
        /// Changing the flag marks the page dirty and revalidates the stored key, because an empty
        /// key is an error only while secured; the change event follows validation.
        /// </summary>
        public bool IsLocalHomePlugNetworkSecured
        {
            get { return m_isLocalHomePlugNetworkSecured; }
            set
            {
                if (m_isLocalHomePlugNetworkSecured != value)
                {
                    m_isLocalHomePlugNetworkSecured = value;
                    IsDirty = true;
                    this.ValidateSecurityKeyHomePlug(this.m_securityKeyHomePlug);
                    RaisePropertyChangedEvent("IsLocalHomePlugNetworkSecured");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsLocalHomePlugNetworkSecured, for the camera password.
        /// </summary>
        public bool IsLocalCameraNetworkSecured
        {
            get { return m_isLocalCameraNetworkSecured; }
            set
            {
                if (m_isLocalCameraNetworkSecured != value)
                {
                    m_isLocalCameraNetworkSecured = value;
                    IsDirty = true;
                    this.ValidateSecurityKeyCamera(this.m_securityKeyCamera);
                    RaisePropertyChangedEvent("IsLocalCameraNetworkSecured");
                }
            }
        }


        /// <summary>
        /// The new value is validated against the current secured flag before it is stored; an
        /// unchanged value skips validation and does not mark the page dirty.
        /// </summary>
        public string SecurityKeyHomePlug
        {
            get { return m_securityKeyHomePlug; }
            set
            {
                if (m_securityKeyHomePlug != value)
                {
                    this.ValidateSecurityKeyHomePlug(value);
                    m_securityKeyHomePlug = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("SecurityKeyHomePlug");
                }
            }
        }

        /// <summary>
        /// Read-only key as loaded; null when the network was not secured at load.
        /// </summary>
        public string SecurityKeyHomePlugOriginal
        {
            get { return m_securityKeyHomePlugOriginal; }
        }

        public string SecurityKeyCamera
        {
            get { return m_securityKeyCamera; }
            set
            {
                if (m_securityKeyCamera != value)
                {
                    this.ValidateSecurityKeyCamera(value);
                    m_securityKeyCamera = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("SecurityKeyCamera");
                }
            }
        }

        public string SecurityKeyCameraOriginal
        {
            get { return m_securityKeyCameraOriginal; }
        }

        /// <summary>
        /// Set only by LoadFromModel within this class; SaveToModel skips the HomePlug key change
        /// when it is false.
        /// </summary>
        public bool IsHomePlugPresent
        {
            get { return m_isHomePlugPresent; }
            set
            {
                if (m_isHomePlugPresent != value)
                {
                    m_isHomePlugPresent = value;
                    RaisePropertyChangedEvent("IsHomePlugPresent");
                }
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Records an error only for a secured network with a null or empty key; every other case
        /// writes an empty message, clearing an earlier error. Example: secured with "" gives the
        /// invalid-key message, unsecured with "" gives empty.
        /// </summary>
        private void ValidateSecurityKeyHomePlug(string value)
        {
            if (this.IsLocalHomePlugNetworkSecured && string.IsNullOrEmpty(value))
            {
                m_validationErrors["SecurityKeyHomePlug"] = Properties.Resources.Settings_AccountSettings_SecurityKeyInvalid;
            }
            else
            {
                m_validationErrors["SecurityKeyHomePlug"] = string.Empty;
            }
        }

        /// <summary>
        /// Same rule as ValidateSecurityKeyHomePlug, for the camera password.
        /// </summary>
        private void ValidateSecurityKeyCamera(string value)
        {
            if (this.IsLocalCameraNetworkSecured && string.IsNullOrEmpty(value))
            {
                m_validationErrors["SecurityKeyCamera"] = Properties.Resources.Settings_AccountSettings_SecurityKeyInvalid;
            }
            else
            {
                m_validationErrors["SecurityKeyCamera"] = string.Empty;
            }
        }

        #endregion

        #region Account

        /// <summary>
        /// Each account command refreshes UserName from G.RemoteViewing only when its dialog
        /// returns OK; cancelling leaves the page unchanged.
        /// </summary>
        internal void CreateNewAccount()
        {
            if (m_view.ShowCreateAccountDialog() == DialogResult.OK)
            {
                this.UserName = G.RemoteViewing.UserName;
            }
        }

        /// <summary>
        /// After a successful login the site chooser opens modally, with command-line auto-launch
        /// off and auto-connect to the home base on.
        /// </summary>
        internal void LoginExistingAccount()
        {
            if (m_view.ShowLoginDialog() == DialogResult.OK)
            {
                this.UserName = G.RemoteViewing.UserName;

                bool bAutoLaunchFromCmdLine = false;
                bool bAutoConnectToHomeBase = true;

                SyriRen.Werks.Site.ChooseSiteDialog.ShowModal(bAutoLaunchFromCmdLine, bAutoConnectToHomeBase);                
            }
        }

        internal void EditExistingAccount()
        {
            if (m_view.ShowEditAccountConfirmDialog() == DialogResult.OK)
            {
                this.UserName = G.RemoteViewing.UserName;
            }
        }

        /// <summary>
        /// Both link commands open a named UrlManager address in the web browser and change no
        /// model state.
        /// </summary>
        internal void GoToOnline()
        {
            UrlManager.LaunchUrlInWebBrowser(UrlManager.UrlName.CalbeliaAlertOnline);
        }

        internal void GoToMobileInfo()
        {
            UrlManager.LaunchUrlInWebBrowser(UrlManager.UrlName.MobileInfo);
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// True when any stored message is non-empty; an empty dictionary, as right after load,
        /// counts as no errors.
        /// </summary>
        private bool HasValidationErrors
        {
            get
            {
                foreach (var message in m_validationErrors.Values)
                {
                    if (string.IsNullOrEmpty(message) == false)
                    {
                        // Return immediately. That's all we need to know
                        return true;
                    }
                }

                // At this point, we've tested all of the messages and no error messages have been found
                return false;
            }
        }

        /// <summary>
        /// Object-level IDataErrorInfo error; always null, so only per-property messages are
        /// reported.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the message stored for the property, or empty for a property never validated,
        /// which IDataErrorInfo treats as no error.
        /// </summary>
        public virtual string this[string columnName]
        {
            get
            {
                if (this.m_validationErrors.ContainsKey(columnName))
                    return this.m_validationErrors[columnName];
                else
                    return string.Empty;
            }
        }

        #endregion
    }
}
