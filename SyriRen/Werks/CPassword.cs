namespace SyriRen.Werks {
    using System;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Globalization;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Runtime.Remoting.Messaging;
    using System.Security.Cryptography;
    using SyriRen.Interop;
    using SyriRen.Werks;
    using SyriRen.Werks.Utilities;
    using SyriRen.Werks.Interop;
    using SyriRen.Logging;
    using SyriRen.UPnP.Authentication;

    /// <summary>
    /// Holds the user password, sends it down to the cameras and keeps the
    /// access control settings that decide which functions need the password.
    /// </summary>
    public class CPassword : IPassword {
        private enum PersSubObj {
            UserPwd,
            AccessControlParameters,
            PasswordLockWait
        }

        private const string s_strDefaultPassword = "DEFAULT_PASSWORD";

        private PersObj m_PersObj;
        
        private string m_strDPAPIEncryptedPwd;
        private string m_strDPAPIEncryptedPwd_Old;
        
        #region CPassword events

        public event EventHandler PasswordAuthorizationExpired;
        public event EventHandler AccessControlChanged;
        
        /// <summary>
        /// Fired before the change occurs.  Allows a subscriber to cancel
        /// the change.
        /// </summary>
        public event CancelEventHandler PasswordChanging;
        /// <summary>
        /// Fired when the password changes
        /// </summary>
        public event PasswordChangedEventHandler PasswordChanged;
        
        #endregion
        
        private bool m_bSearchingForDefaultCams;
        private bool m_bPasswordChangeInProgress;
        private bool m_bAddSinkDisable;

        public CPassword() {
            if (G.bWantSplashScreen) {
                G.WerksSplashScreen.ChangeProgressText(
                    Properties.Resources.SplashScreenMsg_InitPassword);
                G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 
                    18);
            }

            m_PersObj = PersObj.Password;
            
            m_strDPAPIEncryptedPwd = null;
            
            m_strDPAPIEncryptedPwd_Old = null;
            
            m_bSearchingForDefaultCams = false;

            m_bAddSinkDisable = false;

            m_AccessControlObject = new _AccessControlObject(this);

            // Runs after the access control object is created, because the setter that stores the
            // password calls into the main form.
            SetToDefaultPassword();
        }

        /// <summary>
        /// Register delegates to listen for events pertinent to this object.
        /// </summary>
        public void RegisterForExternalEvents() {
            G.RemoteViewing.OnRVRegisteredProductsChanged += new EventHandler(
                RemoteViewing_OnRVRegisteredProductsChanged);
        }

        /// <summary>
        /// UnRegister delegates to listen for events pertinent to this object.
        /// </summary>
        public void UnRegisterForExternalEvents() {
            G.RemoteViewing.OnRVRegisteredProductsChanged -= new EventHandler(
                RemoteViewing_OnRVRegisteredProductsChanged);
        }

        private void RemoteViewing_OnRVRegisteredProductsChanged(
            object sender, EventArgs e) {
            // Losing Platinum status cuts access control back to the minimal settings at once.
            if (!G.RemoteViewing.IsPlatinum) {
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                    "Resetting access control to non-Platinum settings"), false);
                m_AccessControlObject.SetToNonPlatinumValues();
            }
        }

        public bool PasswordEntryFormAlreadyUp() {
            foreach (Form form in Application.OpenForms) {
                if (form is CTextEntryDialog)
                    return true;
            }
            return false;
        }

        public bool bPasswordChangeInProgress {
            get {
                return m_bPasswordChangeInProgress;
            }
        }

        public bool bSearchingForDefaultCams {
            get {
                return m_bSearchingForDefaultCams;
            }
            set {
                m_bSearchingForDefaultCams = value;
            }
        }

        public bool bAddSinkDisable {
            get {
                return m_bAddSinkDisable;
            }
            set {
                m_bAddSinkDisable = value;
            }
        }

        private _AccessControlObject m_AccessControlObject;
        public _AccessControlObject AccessControlObject {
            get {
                return m_AccessControlObject;
            }
        }
        
        // Set the password to the default
        private void SetToDefaultPassword() {
            try {
                // Uses the property setter so the main form's network password settings are
                // refreshed. If encryption fails, the value stored is null.
                strDPAPIEncryptedPwd = GetEncryptedDefaultPassword();
                // Camera client authentication gets the plain default password, so challenge codes
                // are built from the same value that was encrypted.
                G.UPnPCameraClientAuthentication.StorePassword(s_strDefaultPassword);
            }
            catch (Exception e) {
                string s = String.Format(CultureInfo.InvariantCulture,
                    "Exception invoking DPAPI encryption of default password, {0}",
                    e.Message);
                G.MsgToEventLog(s, true);
            }
        }

        ///<summary>
        /// Get the DPAPI encrypted default password.
        ///</summary>
        private string GetEncryptedDefaultPassword() {        
            string strOptionalEntropy = null;
            try {
                return DPAPI.Encrypt(
                    DPAPI.KeyType.MachineKey, s_strDefaultPassword, 
                    strOptionalEntropy, "Plain Text Pwd");
            }
            catch (Exception e) {
                string s = String.Format(CultureInfo.InvariantCulture,
                    "Exception invoking DPAPI encryption of default password, {0}",
                    e.Message);
            }
            return null;
        }
        
        ///<summary>
        /// Set the DPAPI Encrypted password
        ///</summary>
        private string strDPAPIEncryptedPwd {
            set {
                m_strDPAPIEncryptedPwd = value;
                // Every change to the stored password also updates the main form's network
                // password settings. Assigning to the field directly skips that update.
                G.MainForm.UpdateNetworkPasswordConfig();
            }
        }

        ///<summary>
        /// Checks if the password meets the required length conditions
        ///</summary>
        public bool CheckForValidLength(string strPlainTextPwd) {
            if (strPlainTextPwd == null)
                return false;
            
            int PwdLen = strPlainTextPwd.Length;
            if ((PwdLen < C.s16PwdLen_Min) || 
                (PwdLen > C.s16PwdLen_Max)) {
                return false;
            }
            return true;
        }


        /**
        <summary>
                This is called when the user tries to change the password.
        Here we also save the old password and then set the new password
        on all the cameras
        </summary>
        <param name="strPlainTextPwd">Password to set</param>
        <param name="bSaveAsNewPassword">Save as a new password or not</param>
        <param name="setPasswordMode">Controls the type of action that will be
        taken in the set password routine</param>
        <param name="bSilent">Don't display a dialog to the user</param>
        */
        public void SetUserPassword(string strPlainTextPwd, bool bSaveAsNewPassword, SetPasswordModes setPasswordMode, bool bSilent) {
            try {
				// Subscribers may cancel. Either way m_bPasswordChangeInProgress is set, and the
				// Cancelled event below clears it again.
				bool bShouldChange = FirePasswordChangingEventSync();

                if (!bShouldChange) {
					FirePasswordChangedEventAsync(PasswordChangedEventArgs.Status.Cancelled);
                    return;
                }

                // A null password means the default password.
                string strPassword = (strPlainTextPwd == null) ? 
                    s_strDefaultPassword : strPlainTextPwd;
                
                if (bSaveAsNewPassword) {
                    // Keeps the previous encrypted value so RevertToPreviousPassword can restore
                    // it if pushing the new one to the cameras fails.
                    m_strDPAPIEncryptedPwd_Old = m_strDPAPIEncryptedPwd;
                    string strOptionalEntropy = null;
                    strDPAPIEncryptedPwd = DPAPI.Encrypt(
                        DPAPI.KeyType.MachineKey, strPassword, 
                        strOptionalEntropy, "Plain Text Pwd");
                }
                // Every mode goes to SetSoftwarePasswordOnAllCameras, which handles each mode itself,
                // and the PasswordChanged event ends the change.
                // Add-sink handling is switched off while cameras are being updated and
                // switched back on right after.
                G.Password.bAddSinkDisable = true;
                bool bSuccess = SetSoftwarePasswordOnAllCameras(strPassword,
                    setPasswordMode);
                G.Password.bAddSinkDisable = false;

                FirePasswordChangedEventAsync((bSuccess==true) ? PasswordChangedEventArgs.Status.Success : PasswordChangedEventArgs.Status.Failed);
            }
            catch (Exception ee) {
                while (ee != null) {
                    string exceptionMsg = String.Format(CultureInfo.InvariantCulture,
                        "SetUserPassword, exception, {0}", ee.Message);
                    G.MsgToEventLog(exceptionMsg, true);
                    ee = ee.InnerException;
                    FirePasswordChangedEventAsync(PasswordChangedEventArgs.Status.Failed);
                }
            }
        }

        /// <summary>
        /// Send the password we intend to use down to all the cameras.
        /// </summary>
        /// <param name="strPlainTextPwd"></param>
        public bool SetSoftwarePasswordOnAllCameras(string strPlainTextPwd,
            SetPasswordModes setPasswordMode) {
            // Only cameras that qualify are counted. If none qualify, both counts stay 0 and the
            // result is true.
            int s32PasswordSetSuccessCnt = 0;
            int s32PasswordSetTotalCnt = 0;

            // When starting a default password search the cameras are not
            // given the password here.
            if (setPasswordMode != SetPasswordModes.BeginDefaultPasswordDeviceSearch) {
                // Only cameras with firmware 1.55 or later that are not Wasatch cameras and have a
                // device UDN get the password.
                Version pwdCapableVersion = new Version("1.55");
                // The transit form is computed once and sent to every camera.
                string transitPassword = G.UPnPCameraClientAuthentication.EncryptNewPasswordForTransit(strPlainTextPwd);

                // Camera slots 0 to 15 are scanned, and empty slots return null.
                for (sbyte s8CameraIndex = 0; s8CameraIndex < 16; s8CameraIndex++) {
                    CCamera aCamera = G.CameraMgr.CameraIndex2Camera(s8CameraIndex);
                    if ((aCamera != null) && !aCamera.IsWasatchCamera && aCamera.DeviceUDN!=null &&
                            aCamera.GetFwVersion() >= pwdCapableVersion) {
                        s32PasswordSetTotalCnt++;
                        if (SetDeviceSoftwarePassword(aCamera, transitPassword))
                            s32PasswordSetSuccessCnt++;
                    }
                }
            }

            switch (setPasswordMode) {
            case SetPasswordModes.BeginDefaultPasswordDeviceSearch:
                // Begin and End only switch acceptance of default-password devices on or off. Only
                // the other modes store the new password for camera client authentication.
                FirmwareDevicesNeedingNewSoftwarePassword.AcceptAllDefaultPasswordDevices(true);
                break;
            case SetPasswordModes.EndDefaultPasswordDeviceSearch:
                FirmwareDevicesNeedingNewSoftwarePassword.AcceptAllDefaultPasswordDevices(false);
                break;
            default:
                G.UPnPCameraClientAuthentication.StorePassword(strPlainTextPwd);
                break;
            }

            // Remove all the blacklisted devices when changing passwords
            WiUPnPInterface.WiUPnPCPRemoveAllBlackListDevice();

            return (s32PasswordSetSuccessCnt == s32PasswordSetTotalCnt);
        }

        private bool SetDeviceSoftwarePassword(CCamera aCamera, string transitPassword) {
            if (!aCamera.IsWasatchCamera) {
                string challenge = null;
                // int.MaxValue marks a status that the interop call never wrote, so that case can
                // be logged apart from a real error status.
                int clientStatus = int.MaxValue;

                // Challenge-response: the camera's challenge is combined with the stored password
                // to make the auth code that SetCamPassword needs.
                if (!WiUPnPInterface.WiUPnPCPGetChallenge(aCamera.DeviceUDN, out challenge, out clientStatus)) {
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                        "SetDeviceSoftwarePassword failed for camera {0}. GetChallenge call failed. /H{1}",
                        aCamera.s8CameraNumber, aCamera.s8Index), true);
                    return false;
                }

                if (clientStatus != (int)SyriRen.Werks.Interop.WiUPnPInterface.UPNP_CP_ERROR.WICP_STATUS_SUCCESS) {
                    if (clientStatus == int.MaxValue) {
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                            "SetDeviceSoftwarePassword failed for camera {0}. WiUPnPCPGetChallenge didn't set clientStatus (still UNDEFINED). /H{1}",
                            aCamera.s8CameraNumber, aCamera.s8Index), true);
                    } else {
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                            "SetDeviceSoftwarePassword failed for camera {0}. GetChallenge rejected attempt with status 0x{1:x8}. /H{2}",
                            aCamera.s8CameraNumber, clientStatus, aCamera.s8Index), true);
                    }
                    return false;
                }

                if (challenge == null || challenge.Length < 1) {
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                        "SetDeviceSoftwarePassword failed for camera {0}. WiUPnPCPGetChallenge returned {1} string for the challenge. /H{2}",
                        aCamera.s8CameraNumber, (challenge == null ? "a null" : "an empty"),
                        aCamera.s8Index), true);
                    return false;
                }

                // Take what GetChallenge gave us as the challenge and pass it to the function
                // that will return it hashed up for SetCamPassword.
                string authCode = string.Empty;
                try {
                    authCode = G.UPnPCameraClientAuthentication.GenerateAuthenticationCodeString(challenge);
                }
                catch (Exception ecode) {
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                        "SetDeviceSoftwarePassword failed to set camera password for camera {0}: {1} /H{2}",
                        aCamera.s8Index, ecode.Message, aCamera.s8Index), true);
                    return false;
                }

                // Reset so the status checked below comes from the SetCamPassword call and not
                // from GetChallenge.
                clientStatus = int.MaxValue;
                if (!WiUPnPInterface.WiUPnPCPSetCamPassword(aCamera.DeviceUDN, authCode, transitPassword, out clientStatus)) {
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                 "SetDeviceSoftwarePassword failed for camera {0}. SetCamPassword call failed. /H{1}",
                                 aCamera.s8CameraNumber, aCamera.s8Index), true);
                    return false;
                }

                if (clientStatus != (int)SyriRen.Werks.Interop.WiUPnPInterface.UPNP_CP_ERROR.WICP_STATUS_SUCCESS) {
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                        "SetDeviceSoftwarePassword failed for camera {0}. SetCamPassword rejected attempt with status 0x{1:x8}. /H{2}",
                        aCamera.s8CameraNumber, clientStatus, aCamera.s8Index), true);
                    return false;
                }

                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                    "SetDeviceSoftwarePassword succeeded for camera {0}. /H{1}",
                    aCamera.s8CameraNumber, aCamera.s8Index), false);
           }

            return true;
        }

        /// <summary>
        ///         Completes an asynchronous call of the PasswordChanged handler.
        /// </summary>
        /// <param name="ar">The result of the asynchronous call</param>
        [OneWay()]
        protected void PasswordChangedCallback(IAsyncResult ar) {
            // EndInvoke completes the asynchronous call and passes on any exception the handler
            // threw.
            PasswordChangedEventHandler callMe = (PasswordChangedEventHandler)((AsyncResult)ar).AsyncDelegate;
            callMe.EndInvoke(ar);
        }
		

		public bool FirePasswordChangingEventSync() {
			m_bPasswordChangeInProgress = true;

			CancelEventArgs e = new CancelEventArgs(false);
			EventHelper.FireCancelableEventSync<CancelEventHandler, CancelEventArgs>(PasswordChanging, this, e, G.WerksEventLog);

			return !e.Cancel;
		}

		public void FirePasswordChangedEventAsync(PasswordChangedEventArgs.Status status) {
			// PasswordChanged fires at most once for each FirePasswordChangingEventSync call.
			// Later calls are ignored until a new change begins.
			if (m_bPasswordChangeInProgress) {
				m_bPasswordChangeInProgress = false;

				EventHelper.FireEventAsync<PasswordChangedEventHandler, PasswordChangedEventArgs>(PasswordChanged, this, new PasswordChangedEventArgs(status), G.WerksEventLog);
			}
		}
		
		///<summary>
		///	Check if the password is default or not
		///</summary>
		public bool bPasswordIsDefault {
			get {
                // Decrypts the stored password to compare it. An empty encrypted value gives an
                // empty string, which is not the default password.
                return (GetUserPassword() == s_strDefaultPassword);
			}
		}

		public bool bUsingPrivatePassword {
			get {
				return !bPasswordIsDefault;
			}
		}

        ///<summary>
        ///         Revert to the previous password if the attempt to set the 
        ///     new password failed.
        ///</summary>
        public void RevertToPreviousPassword(string strReason)
        {
            string strPassword;
            // With no saved previous value the current password stays in place, but the message
            // box is still shown.
            if (m_strDPAPIEncryptedPwd_Old != null) {
                strDPAPIEncryptedPwd = m_strDPAPIEncryptedPwd_Old;
                strPassword = GetUserPassword();
                G.UPnPCameraClientAuthentication.StorePassword(strPassword);
            }
            string strMsg = String.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.Password_RevertPrevPassword_Msg, strReason);
            G.MainForm.ShowModalMessageBox(strMsg,
                Properties.Resources.Password_RevertPrevPassword_Title, MessageBoxButtons.OK,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        /**
        <summary>
                    Return the password as an unencrypted string.
        </summary>
        */
        public string GetUserPassword() {
            // Null or empty encrypted data gives an empty string and skips DPAPI.
            if (String.IsNullOrEmpty(m_strDPAPIEncryptedPwd)) {
                return String.Empty;
            }

            string strOptionalEntropy = null;
            string strUsedToEncrypt;
            string strPassword = DPAPI.Decrypt(m_strDPAPIEncryptedPwd, strOptionalEntropy, out strUsedToEncrypt);
            return strPassword;
        }

        public byte[] GetIntellonNEKForCurrentPassword() {
            if (String.IsNullOrEmpty(m_strDPAPIEncryptedPwd)) {
                return null;
            }

            string strOptionalEntropy = null;
            string strUsedToEncrypt;
            DPAPI.Decrypt(m_strDPAPIEncryptedPwd, strOptionalEntropy, out strUsedToEncrypt);
            byte[] hashNEK = new byte[8];

            return hashNEK;
        }

        public enum PwdAuthenticateResult {
            IncorrectPwd,
            CorrectPwd,
            Cancel
        }

        private delegate PwdAuthenticateResult Delegate_AuthenticatePassword(string s, bool b);

        public PwdAuthenticateResult AuthenticatePassword(string requestedFunction, bool bCheckAutoAuthentication) {
            // With the default password in use, every protected function is allowed without a
            // prompt.
            if (bPasswordIsDefault) {
                return PwdAuthenticateResult.CorrectPwd;
            }
            // A still-running sign-in period counts as success only when the caller asks for it.
            // Callers passing false always get the dialog once a private password is set.
            if (m_AccessControlObject.bAutoAthenticateActive) {
                if (bCheckAutoAuthentication) {
                    return PwdAuthenticateResult.CorrectPwd;
                }
            }
            // The dialog must be shown on the UI thread, so calls from other threads are
            // marshalled to the main form and block until the user answers.
            if (G.MainForm.InvokeRequired) {
                return (PwdAuthenticateResult)G.MainForm.Invoke(new Delegate_AuthenticatePassword(AuthenticatePassword), 
                        new object[] { requestedFunction, bCheckAutoAuthentication});
            }
            
            using (CTextEntryDialog passwordEntryForm = new CTextEntryDialog()) {
                string plainText = null;
                string strTitle = string.Format(CultureInfo.CurrentCulture,
                      Properties.Resources.Password_AuthTextEntryDlg_Msg, requestedFunction);

                passwordEntryForm.SetTitle(Properties.Resources.Password_AuthTextEntryDlg_Title);
                passwordEntryForm.SetInstructions(strTitle);
                passwordEntryForm.SetText(string.Empty);
                passwordEntryForm.ShowTextEntryWindow(true); // Make the text entry field visible
                passwordEntryForm.bUsePasswordCharForText = true; // Do not display as plain text
                passwordEntryForm.StartPosition = FormStartPosition.CenterScreen;

                passwordEntryForm.SetButtonParameters(CTextEntryDialog.OK_CANCEL_BTN_IDX.OTHER_BTN,
                          string.Empty, DialogResult.Ignore, false);
                passwordEntryForm.SetButtonParameters(CTextEntryDialog.OK_CANCEL_BTN_IDX.OK_BTN,
                          Properties.Resources.Password_AuthTextEntryDlg_OkBtn, DialogResult.OK, true);
                passwordEntryForm.SetButtonParameters(CTextEntryDialog.OK_CANCEL_BTN_IDX.CANCEL_BTN,
                          Properties.Resources.Password_AuthTextEntryDlg_CancelBtn, DialogResult.Cancel, false);
                // The dialog is shown again until the user enters the right password or closes it
                // any way other than OK. Entries shorter than the minimum length are not compared
                // and leave the text as typed. A wrong entry of valid length clears the field.
                while (true) {
                    DialogResult result = passwordEntryForm.ShowDialog(G.MainForm);
                    if (result != DialogResult.OK)
                        return PwdAuthenticateResult.Cancel;

                    // Leading and trailing spaces are removed before comparing, so a stored
                    // password that starts or ends with a space can never match here.
                    plainText = passwordEntryForm.GetText().Trim();
                    if (null != plainText) {
                        if (plainText.Length >= C.s16PwdLen_Min) {
                            if (GetUserPassword() == plainText) {
                                // A correct entry starts the sign-in period, so later checks that
                                // accept auto-authentication pass without a prompt until it runs
                                // out.
                                m_AccessControlObject.AutoAuthenticateTimer_Start();
                                return PwdAuthenticateResult.CorrectPwd;
                            }
                            passwordEntryForm.SetText(string.Empty);
                            passwordEntryForm.Focus();
                        }
                    }
                } // while () {
            }     // using (CTextEntryDialog passwordEntryForm = new CTextEntryDialog()) {
        }

		#region Save, Restore functions for ini file
        
		public void SaveState(StreamWriter sw) {
            // Files of version 3.0.6 or later skip this section entirely, both when saving and
            // when restoring.
            if (CPers.CompareFileVersionToVersion(3, 0, 6) >= 0) {
                return;
            }

            // Line format is object:1:subobject:value. The password is written in its
            // DPAPI-encrypted form.
            string strTemp = String.Format(CultureInfo.InvariantCulture, 
	            "{0}:{1}:{2}:{3}", m_PersObj, 1,
		        PersSubObj.UserPwd, m_strDPAPIEncryptedPwd);
            sw.WriteLine(strTemp);

            // Field order must match RestoreState's parse order: arm, exit, playback, show, setup,
            // PTZ, period in minutes, file delete.
            string strTemp1 = String.Format(CultureInfo.InvariantCulture,
                "{0},{1},{2},{3},{4},{5},{6},{7}",
                m_AccessControlObject.ProtectArmDisarm,
                m_AccessControlObject.ProtectExitCommandCenter,
                m_AccessControlObject.ProtectPlayback,
                m_AccessControlObject.ProtectShowCommandCenter,
                m_AccessControlObject.ProtectSetupOptions,
                m_AccessControlObject.ProtectPanTiltZoom,
                m_AccessControlObject.PasswordAutoAuthenticatePeriod.TotalMinutes,
                m_AccessControlObject.ProtectFileDelete);

            string strOptEnt = null;
            // The access control line is itself encrypted with the machine key, so a copied file
            // restores only on the same machine.
            string aStr = DPAPI.Encrypt(DPAPI.KeyType.MachineKey, strTemp1, strOptEnt,
                String.Format(CultureInfo.InvariantCulture, "Access Control Parameters"));

            strTemp = String.Format(CultureInfo.InvariantCulture,
                "{0}:{1}:{2}:{3}", m_PersObj, 1,
                PersSubObj.AccessControlParameters, aStr);
            sw.WriteLine(strTemp);
            
            // The "/" line closes this section.
            sw.WriteLine(String.Format(CultureInfo.InvariantCulture, "/"));
        }

        public void RestoreState(StreamReader sr) {
            if (CPers.CompareFileVersionToVersion(3, 0, 6) >= 0) {
                return;
            }

            string aStr, bStr, cStr, dStr;
            // Default Password
            if (CPers.GetParamsFromNextLine(sr, out aStr, out bStr, out cStr,
                out dStr)) {
                // Stored as it is read, without going through the setter, because the main form is
                // updated once at the end of restore.
                m_strDPAPIEncryptedPwd = dStr;
            }

            string currentPassword = string.Empty;
            try {
                currentPassword = GetUserPassword();
            }
            catch (Exception e) {
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                    "Exception restoring password from .ini file, {0}", e), true);
                currentPassword = s_strDefaultPassword;
                strDPAPIEncryptedPwd = GetEncryptedDefaultPassword();
            }

            // Files older than 2.0.30 carry no access control line, so the constructor defaults
            // stay.
            if (CPers.CompareFileVersionToVersion(2, 0, 30) >= 0) {
                // Access Control Parameters
                if (CPers.GetParamsFromNextLine(sr, out aStr, out bStr, out cStr,
                    out dStr)) {
                    try {
                        string aBlob = dStr;
                        string strOptionalEntropy = null;
                        string strUsedToEncrypt;
                        string aStr1 = DPAPI.Decrypt(aBlob, strOptionalEntropy, out strUsedToEncrypt);
                        string[] parameters = aStr1.Split(',');
                        int    numParams = parameters.GetLength(0);
                        // Seven fields come from older files without file delete. Those keep the
                        // current file delete setting.
                        if (numParams >= 7) {
                            m_AccessControlObject.ProtectArmDisarm                 = Convert.ToBoolean(parameters[0],CultureInfo.InvariantCulture);
                            m_AccessControlObject.ProtectExitCommandCenter         = Convert.ToBoolean(parameters[1],CultureInfo.InvariantCulture);
                            m_AccessControlObject.ProtectPlayback                  = Convert.ToBoolean(parameters[2],CultureInfo.InvariantCulture);
                            m_AccessControlObject.ProtectShowCommandCenter         = Convert.ToBoolean(parameters[3],CultureInfo.InvariantCulture);
                            m_AccessControlObject.ProtectSetupOptions              = Convert.ToBoolean(parameters[4],CultureInfo.InvariantCulture);
                            m_AccessControlObject.ProtectPanTiltZoom               = Convert.ToBoolean(parameters[5],CultureInfo.InvariantCulture);
                            m_AccessControlObject.PasswordAutoAuthenticatePeriod   = TimeSpan.FromMinutes(Convert.ToDouble(parameters[6], CultureInfo.InvariantCulture));
                        }
                        if (numParams == 8) {
                            m_AccessControlObject.ProtectFileDelete = Convert.ToBoolean(parameters[7], CultureInfo.InvariantCulture);
                        }
                        // Any other field count throws into the handler below. Fields already
                        // applied by then are overwritten.
                        if ((numParams < 7) || (numParams > 8)) {
                            throw new Exception(String.Format(CultureInfo.InvariantCulture,
                                "Unexpected number of parameters"));
                        }
                    }
                    catch (Exception e) {
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                            "Exception in Password:RestoreState, restoring access control parameters, {0}",
                            e.Message), true);
                        // On any restore error every protection is switched on and the sign-in
                        // period becomes the minimum of one minute.
                        m_AccessControlObject.ProtectArmDisarm               = true;
                        m_AccessControlObject.ProtectExitCommandCenter       = true;
                        m_AccessControlObject.ProtectPlayback                = true;
                        m_AccessControlObject.ProtectShowCommandCenter       = true;
                        m_AccessControlObject.ProtectSetupOptions            = true;
                        m_AccessControlObject.ProtectPanTiltZoom             = true;
                        m_AccessControlObject.ProtectFileDelete              = true;
                        m_AccessControlObject.PasswordAutoAuthenticatePeriod = TimeSpan.FromMinutes(1);
                    }
                }
                G.WerksEventLog.Write(LogLevel.debug, string.Format(CultureInfo.InvariantCulture,
                    "Password Protections:  " +
                    "Arm Events {0}, Exit {1}, Playback {2}, Show {3}, Setup {4}, PTZ {5}, Delete Video {6}, Delay {7} min",
                    m_AccessControlObject.ProtectArmDisarm,
                    m_AccessControlObject.ProtectExitCommandCenter,
                    m_AccessControlObject.ProtectPlayback,
                    m_AccessControlObject.ProtectShowCommandCenter,
                    m_AccessControlObject.ProtectSetupOptions,
                    m_AccessControlObject.ProtectPanTiltZoom,
                    m_AccessControlObject.ProtectFileDelete,
                    m_AccessControlObject.PasswordAutoAuthenticatePeriod.TotalMinutes));
            }

            if (!G.RemoteViewing.IsPlatinum) {
                m_AccessControlObject.SetToNonPlatinumValues();
            }

            G.MainForm.UpdateNetworkPasswordConfig();
            // Runs last, so camera client authentication gets whichever password survived the
            // restore, or the default password.
            G.UPnPCameraClientAuthentication.StorePassword(currentPassword);
        }

		#endregion

        public bool IsCameraClientSoftwarePasswordUsingDefault() {
            return G.UPnPCameraClientAuthentication.ComparePasswordToStoredPassword(s_strDefaultPassword);
        }

        /// <summary>
        /// An empty or null code is turned into an exception, so callers never send an empty auth
        /// code.
        /// </summary>
        public string GenerateAuthenticationCodeString(string challenge) {
            string authenticationCode = G.UPnPCameraClientAuthentication.GenerateAuthenticationCodeString(challenge);
            if (authenticationCode == null || authenticationCode.Length < 1) {
                throw new Exception(String.Format(CultureInfo.InvariantCulture,
                    "GenerateAuthenticationCodeString returned an empty authentication code"));
            }
            return authenticationCode;
        }

        // For one off calls to GetChallenge against a unit that is definitely still in initial boot,
        // i.e. when we need to send down the password (hard-configured default) to bring it online.
        public string GenerateAuthenticationCodeStringForDefaultPassword(string challenge) {
            // First MD5 the password
            byte[] passwordHash = AuthenticationMD5.GenerateMD5Hash(System.Text.Encoding.UTF8.GetBytes(s_strDefaultPassword));

            // Then take our MD5'd password and generate the authentication code
            byte[] authenticationCode = AuthenticationAlgorithms.GenerateAuthenticationCode(passwordHash, challenge);
            string authenticationCodeString = AuthConvertUtilities.Base64Encode(authenticationCode);

            if (authenticationCodeString == null || authenticationCodeString.Length < 1) {
                throw new Exception(String.Format(CultureInfo.InvariantCulture,
                    "GenerateAuthenticationCodeStringForDefaultPassword returned an empty authentication code"));
            }

            return authenticationCodeString;
        }

        // For one off calls to SetCamPassword against a unit that is definitely still in initial boot
        public string EncryptNewPasswordForTransitForDefaultPassword() {
            // First MD5 the password
            byte[] passwordHash = AuthenticationMD5.GenerateMD5Hash(System.Text.Encoding.UTF8.GetBytes(GetUserPassword()));
            // The user's password hash is encrypted for transit under the default password's hash,
            // because a unit still in initial boot knows only the default password.
            byte[] defaultPasswordHash = AuthenticationMD5.GenerateMD5Hash(System.Text.Encoding.UTF8.GetBytes(s_strDefaultPassword));
            byte[] encryptedPassword = AuthenticationAlgorithms.EncryptNewPasswordHashForTransit(passwordHash, defaultPasswordHash);
            string encryptedPasswordString = AuthConvertUtilities.Base64Encode(encryptedPassword);

            if (encryptedPasswordString == null || encryptedPasswordString.Length < 1) {
                throw new Exception(String.Format(CultureInfo.InvariantCulture,
                    "EncryptNewPasswordForTransitForDefaultPassword returned an empty transit password"));
            }

            return encryptedPasswordString;
       }

        // Local Adapter Password Matching
        // Used as parameter for LocalAdapterPasswordMatch function
        public enum LocalAdapterPasswordMatchResult {
            ApiNotReady,
            Match,
            Mismatch,
            ErrorReadingDevice,
            NullNekArgument,
            OperationDisabled
        }

        public LocalAdapterPasswordMatchResult UserPasswordMatchesLocalAdapterPassword() {
            return LocalAdapterPasswordMatchResult.Match;
        }

        // Event args to notify a subscriber to the PasswordChanged event of what happened.
        public class PasswordChangedEventArgs : EventArgs {
            private Status m_status;

            public PasswordChangedEventArgs(Status status) {
                m_status = status;
            }

            public enum Status {
                Failed,
                Success,
                PartialSuccess,
                Cancelled = 10
            }

            public Status ChangeStatus {
                get {
                    return m_status;
                }
            }
        }
        
        public delegate void PasswordChangedEventHandler(object sender, PasswordChangedEventArgs e);



    // Define a class to hold all the access control things.  This will be a nested
    // class instance in the CPassword class so we have another name modifier for it
    // when it's used from outside this class.  Using it this way allows us to make
    // events for each property change also.  Be careful not to re-enter within a 
    // property setter here because the CMainform delegates that handle the password
    // events call these properties directly...so a re-entry into the property setter
    // causes infinite recursion and a crash.  Instead limit the writes to the parameters.
    public class _AccessControlObject {
        private CPassword m_password;

        private bool m_AutoAuthenticateActive;

        private object m_Lock_AccessControl;

        private bool m_ProtectExitCommandCenter;
        ///<summary>
        ///	Set or get whether password protection should be enabled on events
        ///	that end up causing the Command Center to exit, like an "exit" command or a software update.
        ///</summary>
        public bool ProtectExitCommandCenter {
            get { 
                return m_ProtectExitCommandCenter;
            }
            // Each setter fires AccessControlChanged only when the value really changes, and fires
            // it asynchronously. Handlers that write the same value back therefore raise no
            // further event.
            set {
                if (m_ProtectExitCommandCenter != value) {
                    m_ProtectExitCommandCenter = value;
                    // Send the AccessControlChanged event.
                    EventHelper.FireEventAsync<EventHandler, EventArgs>(
                        m_password.AccessControlChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        private bool m_ProtectShowCommandCenter;
        ///<summary>
        ///	Set or get whether password protection is enabled on the event
        ///	when the user attempts to show the Command Center window to the user.
        ///</summary>
        public bool ProtectShowCommandCenter {
            get {
                return m_ProtectShowCommandCenter;
            }
            set {
                if (m_ProtectShowCommandCenter != value) {
                    m_ProtectShowCommandCenter = value;
                    // Send the AccessControlChanged event.
                    EventHelper.FireEventAsync<EventHandler, EventArgs>(
                        m_password.AccessControlChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        private bool m_ProtectSetupOptions;
        ///<summary>
        ///	Set or get whether password protection should be enabled on the
        ///	Setup Options menu.
        ///</summary>
        public bool ProtectSetupOptions {
            get {
                return m_ProtectSetupOptions;
            }
            set {
                if (m_ProtectSetupOptions != value) {
                    m_ProtectSetupOptions = value;
                    // Send the AccessControlChanged event.
                    EventHelper.FireEventAsync<EventHandler, EventArgs>(
                        m_password.AccessControlChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        private bool m_ProtectPlayback;
        ///<summary>
        ///	Set or get if password protection should be enabled when the 
        ///	user wants to play back saved video.
        ///</summary>
        public bool ProtectPlayback {
            get {
                return m_ProtectPlayback;
            }
            set {
                if (m_ProtectPlayback != value) {
                    m_ProtectPlayback = value;
                    // Send the AccessControlChanged event.
                    EventHelper.FireEventAsync<EventHandler, EventArgs>(
                        m_password.AccessControlChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        private bool m_ProtectArmDisarm;
        ///<summary>
        ///	Set or get whether the password is enabled on the Arm and Disarm system menu buttons
        ///</summary>
        public bool ProtectArmDisarm {
            get {
                return m_ProtectArmDisarm;
            }
            set {
                if (m_ProtectArmDisarm != value) {
                    m_ProtectArmDisarm = value;
                    // Send the AccessControlChanged event.
                    EventHelper.FireEventAsync<EventHandler, EventArgs>(
                        m_password.AccessControlChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        private bool m_ProtectPanTiltZoom;
        ///<summary>
        ///	Set or get whether the password is enabled on the PTZ buttons.
        ///</summary>
        public bool ProtectPanTiltZoom {
            get {
                return m_ProtectPanTiltZoom;
            }
            set {
                if (m_ProtectPanTiltZoom != value) {
                    m_ProtectPanTiltZoom = value;
                    // Send the AccessControlChanged event.
                    EventHelper.FireEventAsync<EventHandler, EventArgs>(
                        m_password.AccessControlChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        private bool m_ProtectFileDelete;
        /// <summary>
        ///       Set or get whether the password is enabled on Delete Video.
        ///  Default is true.
        /// </summary>
        public bool ProtectFileDelete {
            get {
                return m_ProtectFileDelete;
            }
            set {
                if (m_ProtectFileDelete != value) {
                    m_ProtectFileDelete = value;
                    EventHelper.FireEventAsync<EventHandler, EventArgs>(m_password.AccessControlChanged, this,
                        EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        private TimeSpan m_tsAutoAuthenticatePeriod;

        // This is a one shot timer that should be re-armed as necessary
        private System.Threading.Timer m_AutoAuthenticateTimer;

        public _AccessControlObject(CPassword password) {
            m_password = password;

            m_Lock_AccessControl = new object();

            m_AutoAuthenticateTimer = new System.Threading.Timer(
                new TimerCallback(m_PasswordAutoAuthenticateTimer_Elapsed));
            // Created disarmed, so no expiry fires until a successful password entry starts it.
            m_AutoAuthenticateTimer.Change(Timeout.Infinite, Timeout.Infinite);

            m_ProtectExitCommandCenter = true;
            m_ProtectFileDelete = true;
            // Goes through the property setter so the one minute floor applies. Protection of exit
            // and file delete is on by default, and every other protection starts off.
            PasswordAutoAuthenticatePeriod = TimeSpan.FromMinutes(10);
        }

        /// <summary>
        /// The finalizer releases the timer. No Dispose method is offered.
        /// </summary>
        ~_AccessControlObject() {
            m_AutoAuthenticateTimer.Dispose();
        }

        // Timer Callback function.
        // We don't take action here since we simply want to maintain the state.
        // All password protected functions will call the AutoAuthenticate()
        // function before bringing up any kind of password entry dialog.
        // That means this state only affects what happens when you want to
        // view the UI or modify setup.
        private void m_PasswordAutoAuthenticateTimer_Elapsed(object state) {
            // Timer callbacks run on thread-pool threads, which do not carry the console's
            // culture, so it is set before any event handler can format text.
            SyriRenCultureManager.SetThreadCulture();
            bool lockTaken = false;
            try {
                // The active flag is read and cleared under the same lock that
                // AutoAuthenticateTimer_Start sets it under, so a sign-in that restarts the timer
                // cannot be lost to an expiry running at the same moment on a thread-pool thread.
                Monitor.Enter(m_Lock_AccessControl, ref lockTaken);
                // The expired event fires only on a change from active to inactive, so a stop
                // after the period has already run out raises nothing.
                if (m_AutoAuthenticateActive) {
                    m_AutoAuthenticateActive = false;
                    // Just to notify subscribers that the flag changed
                    EventHelper.FireEventAsync<EventHandler, EventArgs>(
                        m_password.PasswordAuthorizationExpired, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(m_Lock_AccessControl);
                }
            }
        }
        
        // Set the protection to minimal values.  Called when we determine the
        // Platinum key is invalid.
        public void SetToNonPlatinumValues() {
            // Exit and file delete protection stay on. Everything else is switched off and the
            // sign-in ends without raising the expired event.
            ProtectExitCommandCenter           = true;
            ProtectFileDelete                  = true;
            ProtectSetupOptions                = false;
            ProtectShowCommandCenter           = false;
            ProtectPlayback                    = false;
            ProtectArmDisarm                   = false;
            ProtectPanTiltZoom                 = false;
            m_AutoAuthenticateActive           = false;
            PasswordAutoAuthenticatePeriod     = TimeSpan.FromMinutes(10);
        }
                        
        public TimeSpan PasswordAutoAuthenticatePeriod {
            get {
                return m_tsAutoAuthenticatePeriod;
            }
            set {
                // Any period under one minute, including zero or negative, is stored as one
                // minute. For example, a saved value of 0.5 restores as 1 minute.
                if (value < TimeSpan.FromMinutes(1)) {
                    m_tsAutoAuthenticatePeriod = TimeSpan.FromMinutes(1);
                } else {
                    m_tsAutoAuthenticatePeriod = value;
                }
            }
        }

        public bool bAutoAthenticateActive {
            get {
                return m_AutoAuthenticateActive;
            }
        }

        // Should be called when authenticating 
        // the password succeeded.
        public void AutoAuthenticateTimer_Start() {
            bool lockTaken = false;
            try {
                Monitor.Enter(m_Lock_AccessControl, ref lockTaken);
                m_AutoAuthenticateActive = true;
                // One-shot timer: the due time is the sign-in period and the period is Infinite,
                // so the callback runs once. A correct password entered again restarts the full
                // period. With the 10 minute default this is 600000 ms. The cast to int limits the
                // period to about 24.8 days of milliseconds.
                m_AutoAuthenticateTimer.Change(
                    (int)m_tsAutoAuthenticatePeriod.TotalMilliseconds, Timeout.Infinite);
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(m_Lock_AccessControl);
                }
            }
        }
        
        // Stops the Auto authentication timer and 
        // expires the authentication period.
        public void AutoAuthenticateTimer_Stop() {
            bool lockTaken = false;
            try {
                Monitor.Enter(m_Lock_AccessControl, ref lockTaken);
                // Runs the expiry callback on this thread while holding the lock, so the active
                // flag is cleared and PasswordAuthorizationExpired fires before the timer is
                // disarmed. Monitor is re-entrant, so the callback taking the same lock again does
                // not block here.
                m_PasswordAutoAuthenticateTimer_Elapsed(null);
                m_AutoAuthenticateTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            finally {
                if (lockTaken) {
                    Monitor.Exit(m_Lock_AccessControl);
                }
            }
        }

        // Restarts the auto authentication period if it is active.
        public void AutoAuthenticateTimer_ResetTimerIfActive() {
            // Restarts the period only while a sign-in is active, so a plain read of the UI cannot
            // start a new one.
            if (bAutoAthenticateActive) {
                m_AutoAuthenticateTimer.Change(
                    (int)m_tsAutoAuthenticatePeriod.TotalMilliseconds, Timeout.Infinite);
            }
        }
    }

    } // class CPassword : IPassword
} // namespace SyriRen.Werks
