/*
 * Finishes the main form's start-up, switches between live view and search (playback) mode, saves
 * settings to disk, and shuts the application down, optionally starting it again.
 * FinalizeInitialization connects event handlers, creates window handles, restores saved state,
 * starts UPnP, remote viewing and alerts, and arms the auto-restart timer; it then sets
 * m_bInitComplete and switches to live view. SaveState writes every setting as a text line to a
 * temporary file and replaces the real settings file only when the whole write succeeded. ShutDown
 * runs on the UI thread, tears down subsystems, optionally saves, and then asks the camera manager
 * to clear its cameras. ShutdownPart2_OnClearCameraObjectsComplete runs when that finishes, or
 * directly after a shutdown exception; it releases UPnP and logging, starts a new process if a
 * restart was requested, and closes the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Syriren.Core.Types.RemoteViewing;
using Microsoft.Win32;
using System.Reflection;
using SyriRen.Logging;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Diagnostics;
using SyriRen.Werks.Interop;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Site;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using SyriRen.PerformAdminAction;
using SyriRen.Werks.CommonTypes;
using Calbelia.Brarenia.DormeRa;
using System.Security.Cryptography.X509Certificates;
using Syriren.Core;

namespace SyriRen.Werks
{
    public partial class CMainForm : Form, IMainForm, IModalMessagesManager, IMessageFilter,
                                     IFRWStateController, IMainFormVisibilityController, IDvssController, IDvssUIController,
                                     CommonTypes.IObjectCreateDestroyObserver
    {
        #region IMainForm Implementation
        /// <summary>
        /// Order matters here: handlers are attached and window handles created before
        /// RestoreState; m_bInitComplete is set only near the end, just before the final
        /// SetDvssMode call, which re-enables the update timer. The method always returns true, and
        /// any exception is passed to the caller.
        /// </summary>
        public bool FinalizeInitialization()
        {
            CCamMaint.CamMaintenanceInit();

            // The playback calendar is set up before any mode switch can ask it to reset its bold
            // dates.
            m_controlsPanel.PlaybackController.InitCalendar();
            G.CameraMgr.OnAnyCameraNewSegmentCreated += CameraMgr_OnAnyCameraNewSegmentCreated;
            G.CameraMgr.OnAnyCameraAlertsArmedStatusChanged += CameraMgr_OnAnyCameraAlertsArmedStatusChanged;
            G.TimeLine.CursorTimeChanged += TimeLine_OnCursorTimeChange;
            // Registers this form as a message filter, so its IMessageFilter implementation sees
            // messages on the application's message loop before they are dispatched.
            Application.AddMessageFilter(this);

            // This sets the mode on the controls panel's DvssController; the form's own m_DvssMode
            // field changes only in SetDvssMode, which is called at the end of this method.
            DvssController.DvssMode = DvssModes.LiveView;

            //for product
            G.DiskUsageForm.Hide();
            // Every change on the volume control is passed to the renderer through CurrentVolume.
            m_controlsPanel.VolumeController.VolumeChanged += Volume_VolumeChanged;

            // Register for Password Events
            G.Password.RegisterForExternalEvents();
            // When password authorization expires, PasswordAuthorizationExpired leaves search mode
            // if playback is protected.
            G.Password.PasswordAuthorizationExpired += PasswordAuthorizationExpired;

            // The firewall data check runs on a foreground thread, which keeps the process alive
            // until the check returns, even after the UI thread ends.
            ThreadHelpers.StartNewForegroundThread(CFirewallTest.CheckWebForRevisedFirewallData);

            // The container's window is made first, as the time line's panel's below: a window added
            // to a control that has none yet is not put into it once it has one (Mono), and would
            // show on its own while the main window is hidden.
            IntPtr videoWindowContainerHandle = VideoWindowContainer.Handle;
            // FinalizeWindowManagerAfterSiteSelection registers the same container again later.
            G.WindowMgr.SetNormalWindowLayoutModeContainerWindow(VideoWindowContainer);

            // The checks below read fields such as m_bStartUpHidden, m_bAutoRestartEnabled and
            // m_preferredRenderer, all of which SaveState writes to the settings file; they are
            // read only after this call.
            RestoreState();

            // Users without platinum access have their access-control settings reset on every
            // start, whatever was restored.
            if (!G.RemoteViewing.IsPlatinum)
            {
                //Set to Non- Platinum values, as we are downgraded user
                G.Password.AccessControlObject.SetToNonPlatinumValues();
            }

            // The time line stays hidden in live view; SetDvssMode shows it on entering search
            // mode and hides it again on returning to live view.
            G.TimeLine.Visible = false;
            // The panel's window is made first: the time line's window, made with the control,
            // is put into the panel's window only if that exists when the time line is added.
            IntPtr timeLineAreaHandle = m_timeLineArea.Handle;
            m_timeLineArea.Controls.Add(G.TimeLine);
            G.TimeLine.Dock = DockStyle.Fill;
            // The time line can grow to 316 pixels high and shrink to 56; its width can range from
            // 100 to 10000.
            G.TimeLine.MaximumSize = new Size(10000, 316);
            G.TimeLine.MinimumSize = new Size(100, 56);

            // OnActiveSiteChanged calls this again after a site change in search mode.
            SetTimeLineContainerMinSize();

            // Set renderer
            CMeldeToDxCam.SetRenderer(m_preferredRenderer);

            // Initialize the UPnP stack
            G.WerksEventLog.WriteInvariant("SyriRen UPnP Start by MainForm, FinalizeInitialization");

            // Init runs before WiUPnPCPStartUp; shutdown reverses this: ShutDown stops accepting
            // new devices, and part 2 calls WiUPnPCPStop and then WiUPnPCPUnInit.
            WiUPnPInterface.Init();
            WiUPnPInterface.WiUPnPCPStartUp();

            // The DVSS buttons are refreshed once UPnP is running and the mode has been set on the
            // controller.
            m_controlsPanel.DvssController.UpdateGui();

            // Both checks are paired with Uninitialize calls in ShutDown; IsSDCardReady and the
            // video directory validity decide which error overlay the settings button shows.
            InitializeVideoDirectoryCheck();
            InitializeSDCardCheck();

            // These three handlers reset the calendar's bold dates only while in search mode.
            G.CameraMgr.OnAnyCameraRemoved += OnAnyCameraRemoved;
            G.CameraMgr.OnCameraObjectCreated += OnAnyCameraObjectCreated;
            G.RemoteViewing.SiteManager.ActiveSiteChanged += OnActiveSiteChanged;
            // The time line is given the camera manager, the file manager and the playback
            // controller, so it must follow their creation.
            G.TimeLine.Initialize(G.CameraMgr, G.VideoFileManager, PlaybackController);
            G.VideoFileManager.RootVideoDirectoryChanged += new EventHandler<DirectoryChangedEventArgs>(VideoFileManager_RootVideoDirectoryChanged);

            m_ToolTip.Active=true;
            // ShowAlways lets tooltips appear even when the form is not the active window.
            m_ToolTip.ShowAlways=true;

            // A URL already set, for example by restored state, is kept; only an empty or null one
            // is replaced from the application configuration, which gives null if the key is
            // missing.
            if ( string.IsNullOrEmpty(G.RemoteViewing.ServiceConfigUrl))
            {
                G.RemoteViewing.ServiceConfigUrl = System.Configuration.ConfigurationManager.AppSettings["ServiceConfigUrl"];
            }

            if (G.RemoteViewing.Enabled)
            {
                // A credentials prompt is allowed only when a user name was already stored; with
                // no user name the result-type handler is never attached.
                if (!String.IsNullOrEmpty(G.RemoteViewing.UserName))
                {
                    // When starting up with preset user credentials, let the user know 
                    // if they are wrong by prompting for a login.  
                    // Only do so once.
                    m_allowCredentialsPrompt = true;
                    G.RemoteViewing.OnRVLastResultTypeChanged += RemoteViewing_OnRVLastResultTypeChanged;
                }
                // The online connection starts asynchronously, so the credential result may arrive
                // after this method has returned and set m_bInitComplete.
                G.RemoteViewing.StartOnlineConnectionAsync(0);
            }

            AlertsManager.Initialize();
            // AlertsManager and the status monitor are stopped again in ShutDown, before remote
            // viewing is uninitialized.
            CameraStatusRequestMonitor.Start();

            // Start time is recorded as local-time ticks, which are 100-nanosecond units.
            G.s64InitialTicks = DateTime.Now.Ticks;

            SetWindowMenu();

            // The window is shown or hidden here only if showing the command center is not
            // password-protected or the password is still the default; otherwise it stays as it is
            // until UserRequestedShow authenticates the user.
            if (!G.Password.AccessControlObject.ProtectShowCommandCenter || G.Password.bPasswordIsDefault)
            {
                if (m_bStartUpHidden)
                {
                    HideWerks();
                }
                else
                {
                    // Raise the main UI window above the splash screen
                    G.WerksSplashScreen.SetTopMost(true);
                    // UserRequestedShow clears the user-hidden state, restores the window state
                    // and activates the form.
                    UserRequestedShow();
                    G.WerksSplashScreen.SetTopMost(false); // This allows other modal windows, dialogs, etc to pop up in front of full screen app
                }
            }

            // Only the hour and minute of the restart time are used. For example, at 22:30 with a
            // restart time of 03:15, today's 03:15 is already past, so the alarm moves to
            // tomorrow's 03:15 and the wait is 4 h 45 min.
            if (m_bAutoRestartEnabled)
            {
                // The timer is created only once; a later call to this method re-arms the same
                // timer through Change.
                if (m_timer_AutoRestart == null)
                {
                    m_timer_AutoRestart = new System.Threading.Timer(TimerCallback_AutoRestart);
                }

                var now = DateTime.Now;
                var alarmTime = new DateTime(now.Year, now.Month, now.Day,
                                             m_dtAutoRestartTime.Hour, m_dtAutoRestartTime.Minute, 0);
                // alarmTime always has zero seconds, so it equals now only at the exact start of
                // that minute; then the wait is zero and the timer fires at once.
                if (alarmTime < now)
                {
                    alarmTime = alarmTime.AddDays(1);
                }
                var timeUntilAutoRestart = alarmTime - now;
                var log = string.Format(CultureInfo.InvariantCulture, "Setting auto restart to occur at {0}, (in {1} hours {2} minutes {3} seconds)",
                                        alarmTime.ToShortTimeString(), timeUntilAutoRestart.Hours, timeUntilAutoRestart.Minutes, timeUntilAutoRestart.Seconds);
                G.WerksEventLog.Write(LogLevel.Information, log);

                // An infinite period makes the timer fire once; TimerCallback_AutoRestart then
                // restarts the whole application.
                m_timer_AutoRestart.Change(timeUntilAutoRestart, TimeSpan.FromMilliseconds(Timeout.Infinite));
            }

            m_controlsPanel.PlaybackController.CalendarDateChanged += OnPlaybackCalendarDateChanged;

            G.WerksEventLog.WriteInvariant("FinalizeInitialization() Complete");
            // Must be set before SetDvssMode so that the mode switch re-enables the update timer;
            // RemoteViewing_OnRVLastResultTypeChanged also waits for this flag.
            m_bInitComplete = true;

            // SetDvssMode does nothing if m_DvssMode already equals LiveView.
            SetDvssMode(DvssModes.LiveView);

            return true;
        }

        /// <summary>
        /// The calendar's bold dates depend on the set of cameras, so they are rebuilt only while
        /// the calendar is in use in search mode.
        /// </summary>
        private void OnAnyCameraObjectCreated(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
            if (m_DvssMode == DvssModes.Search)
            {
                m_controlsPanel.PlaybackController.ResetCalendarBoldDates();
            }
        }

        private void OnAnyCameraRemoved(object sender, CCameraMgr.CameraRemovedEventArgs e)
        {
            if (m_DvssMode == DvssModes.Search)
            {
                m_controlsPanel.PlaybackController.ResetCalendarBoldDates();
            }
        }

        /// <summary>
        /// In search mode a site change stops playback, rebuilds the calendar dates and resizes the
        /// time line container; in either mode the time line is scrolled back to its top.
        /// </summary>
        private void OnActiveSiteChanged(object sender, SiteEventArgs e)
        {
            if (m_DvssMode == DvssModes.Search)
            {
                m_controlsPanel.PlaybackController.PlaybackState = PlaybackStates.Stopped;
                m_controlsPanel.PlaybackController.ResetCalendarBoldDates();
                SetTimeLineContainerMinSize();
            }
            G.TimeLine.ScrollTop();
        }

        /// <summary>
        /// Registers the video container again, defaults an undefined layout to six images, lets
        /// the window manager choose the best layout for the number of cameras and assign windows,
        /// and then selects window 1.
        /// </summary>
        public void FinalizeWindowManagerAfterSiteSelection()
        {
            G.WindowMgr.SetNormalWindowLayoutModeContainerWindow(VideoWindowContainer);
            if (m_controlsPanel.ImagesLayoutController.ImageLayout == ImageLayoutStyle.Undefined)
            {
                m_controlsPanel.ImagesLayoutController.ImageLayout = ImageLayoutStyle.SixImages;
            }
            G.WindowMgr.PickBestWindowLayoutForNumberOfCameras();
            G.WindowMgr.ComputeWindowAssignmentsForActiveLayout(false);
            G.WindowMgr.SelectWindow(1);
        }

        public void CheckCameraLocation()
        {
            // The timeout passed is twice the maximum find-camera duration in milliseconds; for
            // example, a 30 s duration gives 60000.
            CameraLocationWarningDialog.CameraLocationCheck.CheckAsync((int)(2 * C.MaxFindCameraDuration.TotalMilliseconds));
        }

        /// <summary>
        /// Acts only on an invalid-credentials result, and only once: the flag is cleared even when
        /// init is not yet complete, in which case no prompt appears. If a login is needed, none is
        /// in progress, and TryLogin fails, the application shuts down and saves state.
        /// </summary>
        void RemoteViewing_OnRVLastResultTypeChanged(object sender, EventArgs e)
        {
            if (G.RemoteViewing.LastResponseType == ResponseType.Core_InvalidCredentials)
            {
                if (!m_allowCredentialsPrompt) return;
                m_allowCredentialsPrompt = false;
                if (m_bInitComplete && LoginManager.IsLoginRequired && !LoginManager.LoginInProgress && !LoginManager.TryLogin())
                {
                    G.MainForm.ShutDown(true);
                }
            }
        }
        #endregion
        #region AutoRestart
        /// <summary>
        /// Runs on a thread-pool thread owned by the timer; the restart is marked intentional, so
        /// RestartWerks always requests a new process.
        /// </summary>
        protected void TimerCallback_AutoRestart(Object state)
        {
            // Containing thread is part of thread pool inside thread timer object, needs culture
            SyriRenCultureManager.SetThreadCulture();

            RestartWerks("Auto restart event", true);
        }
        #endregion


        #region Help on starting up maximized or minimized

        /// <summary>
        /// StartUpHidden and StartUpFullscreen exclude each other: setting either one to true
        /// clears the other, while setting one to false leaves the other unchanged.
        /// </summary>
        public bool StartUpHidden
        {
            get { return m_bStartUpHidden; }
            set
            {
                m_bStartUpHidden = value;
                if (m_bStartUpHidden)
                {
                    m_bStartUpFullscreen = false;
                }
            }
        }

        /// <summary>
        /// Passes the camera's SD card ready state on to IsSDCardReady, which redraws the overlay
        /// only when the state changes.
        /// </summary>
        private void CameraMgr_OnAnyCameraSDCardReadyChanged(object sender, CCamera.SDCardEventArgs e)
        {
            IsSDCardReady = e.Ready;
        }

        public bool IsSDCardReady
        {
            get { return m_isSdCardReady; }
            set
            {
                // Redraws only on a real change, so repeated events with the same state do not
                // touch the UI.
                if (m_isSdCardReady != value)
                {
                    m_isSdCardReady = value;
                    SetImageErrorOverlay();
                }
            }
        }

        /// <summary>
        /// An SD card error takes priority over a video directory error; when both are fine, null
        /// clears the overlay on the settings button.
        /// </summary>
        private void SetImageErrorOverlay()
        {
            m_controlsPanel.SettingsController.SetSettingsImageError(!IsSDCardReady ? Resources.SDError_Main
                                                                     : !IsVideoDirectoryValid ? Resources.DiskErrorOverlayForSettingsButton
                                                                     : null);
        }

        public bool StartUpFullscreen
        {
            get { return m_bStartUpFullscreen; }
            set
            {
                m_bStartUpFullscreen = value;
                if (m_bStartUpFullscreen)
                {
                    m_bStartUpHidden = false;
                }
            }
        }

        public bool AdjustStreamResolution
        {
            get { return m_bAdjustStreamResolution; }
            set { m_bAdjustStreamResolution = value; }
        }
        #endregion

        #region Starting up at Windows login

        /// <summary>
        /// The getter reports true when a named value exists under the machine-wide Run key, and
        /// false when the key is missing. If reading the registry throws, it asks the admin-action
        /// helper instead and compares the returned number with a fixed constant.
        /// </summary>
        public bool StartAtLogin
        {
            get
            {
                try
                {
                    using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                    {
                        if (rk != null)
                        {
                            return rk.GetValue("Calbelia Alert Commander") != null;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                catch (Exception)
                {
                    return (int)G.PerformAdminAction(AdminActions.IsStartAtLogin.ToString(), 180 * C.s32_1MS_Per_Second) == 16777216;  
                }
            }

            set
            {
                // Adding sends a quoted "action$path" string, for example "\"AddStartAtLogin$<exe
                // path>\""; removing sends only the action name. Both use the same timeout
                // argument as the getter's fallback.
                string arg = value ? String.Format(CultureInfo.InvariantCulture, "\"{0}${1}\"",
                                                    AdminActions.AddStartAtLogin, Application.ExecutablePath) :
                                      AdminActions.RemoveStartAtLogin.ToString();
                G.PerformAdminAction(arg, 180 * C.s32_1MS_Per_Second);
            }
        }
        #endregion

        /// <summary>
        /// Playback is left only when it is protected and the form is in search mode; setting
        /// DvssMode goes through the controls panel's controller.
        /// </summary>
        void PasswordAuthorizationExpired(object sender, EventArgs e)
        {
            // Reset playback back to liveview mode if playback requires authentication
            if (G.Password.AccessControlObject.ProtectPlayback && m_DvssMode == DvssModes.Search)
            {
                DvssMode = DvssModes.LiveView;
            }
        }

        #region Main Window Diagnostics Area

        /// <summary>
        /// The change check has no further effect; the setter fires no event.
        /// </summary>
        public bool bNonWindowsFirewallTestActive
        {
            get
            {
                return m_bNonWindowsFirewallTestActive;
            }
            set
            {
                if (value != m_bNonWindowsFirewallTestActive)
                {
                    m_bNonWindowsFirewallTestActive = value;
                }
            }
        }

        #endregion // Diagnostics

        #region IModalMessagesManager Implementation

        /// <summary>
        /// Calls from other threads are marshalled with Invoke, which waits, so every caller gets
        /// the button the user pressed; the box is always owned by this form.
        /// </summary>
        public DialogResult ShowModalMessageBox(string text,
                                                string caption = null,
                                                MessageBoxButtons buttons = MessageBoxButtons.OK,
                                                MessageBoxIcon icon = MessageBoxIcon.None,
                                                MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            if (InvokeRequired)
            {
                return (DialogResult)Invoke(new ShowModalMessageBox_Delegate(ShowModalMessageBox),
                                            text, caption, buttons, icon, defaultButton);
            }
            return MessageBox.Show(this, text, caption, buttons, icon, defaultButton);
        }
        #endregion

        public bool bInitComplete
        {
            get
            {
                return m_bInitComplete;
            }
        }

        #region IFRWStateController Implementation

        /// <summary>
        /// The change event is fired asynchronously and only when the value actually changes;
        /// errors from handlers go to the event log passed in.
        /// </summary>
        public bool bFirstRunWizardActive
        {
            get
            {
                return m_bFirstRunWizardActive;
            }
            set
            {
                if (m_bFirstRunWizardActive != value)
                {
                    m_bFirstRunWizardActive = value;
                    EventHelper.FireEventAsync(FirstRunWizardActiveChanged,
                                               this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }


        /// <summary>
        /// Same rule as bFirstRunWizardActive: an event is raised only on an actual change, and
        /// asynchronously.
        /// </summary>
        public bool bFirstRunWizardComplete
        {
            get
            {
                return m_bFirstRunWizardComplete;
            }
            set
            {
                if (m_bFirstRunWizardComplete != value)
                {
                    m_bFirstRunWizardComplete = value;
                    EventHelper.FireEventAsync(FirstRunWizardCompleteChanged,
                                               this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        public bool bExistingUser
        {
            get
            {
                return m_bExistingUser;
            }
            set
            {
                m_bExistingUser = value;
            }
        }

        public bool IsOkToDisplayNewFeatureInfo
        {
            get { return m_displayNewFeatureInfo; }
            set { m_displayNewFeatureInfo = value; }
        }
        #endregion
        #region IMainFormVisibilityController Implementation
        public bool bAttemptingUserRequestedShow
        {
            get
            {
                return m_bAttemptingUserRequestedShow;
            }
            set 
            {
                m_bAttemptingUserRequestedShow = value;
            }
        }
        #endregion
        #region Network Connectivity type

        /// <summary>
        /// A change is logged and the network password configuration is worked out again; setting
        /// the same value does nothing.
        /// </summary>
        public NetworkConnectionTypes NetworkConnectionType
        {
            get
            {
                return m_NetworkConnectionType;
            }

            set
            {
                if (m_NetworkConnectionType != value)
                {
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Changing Network Connection Type from {0} to {1}",
                                                  m_NetworkConnectionType, value), false);
                    m_NetworkConnectionType = value;
                    UpdateNetworkPasswordConfig();
                }
            }
        }

        /// <summary>
        /// HomePlug always maps to the HomePlug configuration; NonHomePlug maps to default or
        /// private depending on the password at call time. Undefined or any other type leaves the
        /// configuration unchanged, and a later password change is reflected only when this method
        /// runs again.
        /// </summary>
        public void UpdateNetworkPasswordConfig()
        {
            switch (NetworkConnectionType)
            {
                case NetworkConnectionTypes.HomePlug:
                    m_Network_Password_Config = Network_Password_Configs.HomePlug;
                    break;

                case NetworkConnectionTypes.NonHomePlug:
                    if (G.Password.bPasswordIsDefault)
                    {
                        m_Network_Password_Config = Network_Password_Configs.NonHomePlug_Default;
                    }
                    else // Private (customized) password in use
                    {
                        m_Network_Password_Config = Network_Password_Configs.NonHomePlug_Private;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion // Network connectivity type

        #region New Feature Info Dialog

        /// <summary>
        /// As with the other warning flags below, the setter only stores the value and has no side
        /// effects.
        /// </summary>
        public bool bNewFeatureInfoDialogActive
        {
            get
            {
                return m_newFeatureInfoDialogActive;
            }
            set
            {
                if (m_newFeatureInfoDialogActive != value)
                {
                    m_newFeatureInfoDialogActive = value;
                }
            }
        }
        #endregion  New Feature Info Dialog

        #region Low Disk Space Warning

        public bool bLowDiskSpaceWarningActive
        {
            get
            {
                return m_bLowDiskSpaceWarningActive;
            }
            set
            {
                if (m_bLowDiskSpaceWarningActive != value)
                {
                    m_bLowDiskSpaceWarningActive = value;
                }
            }
        }

        #endregion  Low Disk Space Warning

        #region Message Notify Form

        public bool bMessageNotifyFormActive
        {
            get
            {
                return m_bMessageNotifyFormActive;
            }
            set
            {
                if (m_bMessageNotifyFormActive != value)
                {
                    m_bMessageNotifyFormActive = value;
                }
            }
        }

        #endregion  Message Notify Form
        
        #region Alert exit delay
        public DateTime LastTimeShown { get { return m_lastTimeShown; } }
        /// <summary>
        /// SaveState stores only the Minutes component of this span.
        /// </summary>
        public TimeSpan AlertArmExitDelay
        {
            get { return m_AlertArmExitDelay; }
            set { m_AlertArmExitDelay = value; }
        }
        #endregion // AlertArmExitDelay

        #region Window Restart
        public bool bRestartRequest
        {
            get { return m_bRestartRequest; }
            set { m_bRestartRequest = value; }
        }

        /// <summary>
        /// Runs once only: later calls, or calls after the application has begun terminating,
        /// return at once. A restart is requested when the restart is intentional or init has
        /// completed, so an unexpected termination before FinalizeInitialization finishes shuts
        /// down without starting a new process. State is always saved.
        /// </summary>
        public void RestartWerks(string strReason, 
                                 bool bIsIntentional)
        {
            // Only need to go through this once. Everythig that we want to happen when the app terminates will happen. 
            if (m_bRestartInProgress || G.bAppTerminating)
            {
                return;
            }

            m_bRestartInProgress = true;

            if(bIsIntentional)
            {
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Normal Application Termination:  {0}", strReason), false);
            }
            else
            {
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, 
                                              "UNEXPECTED APPLICATION TERMINATION:  {0}",
                                              strReason), true);
            }

            // For example, an unexpected termination after init gives true, and one during init
            // gives false.
            m_bRestartRequest = (bIsIntentional || m_bInitComplete);

            ShutDown(true);
        }
        #endregion // Window restart

        /// <summary>
        /// A flag guards against re-entry, so a second call during a save logs and returns. Each
        /// setting is written as a line "object:instance:subobject:value" to a .tmp file, and the
        /// real file is replaced only if every step succeeded.
        /// </summary>
        public void SaveState()
        {
            if ( m_savingState )
            {
                G.WerksEventLog.Write( LogLevel.Critical_2, "SaveState: Already saving." );
                return;
            }

            m_savingState = true;

            bool bSaved = false;
            G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "SaveState Started" ), false );

            // The temporary file sits next to the real settings file, so the later replace or move
            // stays in the same folder.
            string tempName = Path.Combine( G.GetSettingsPerApplicationFolder(), CPers.strPersistenceFilename + ".tmp" );

            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                // FileMode.Create truncates any .tmp file left behind by an earlier failed save.
                fs = new FileStream( tempName, FileMode.Create, FileAccess.Write );
                sw = new StreamWriter( fs );

                CPers.WriteVersion( sw );

                {
                    m_settingsFileLastSaveTime = DateTime.Now;
                    m_settingsFileLastSaveTimeString = ConvertSettingsFileSaveTimeToString( m_settingsFileLastSaveTime );

                    var strx = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.LastSaveTime, m_settingsFileLastSaveTimeString );
                    sw.WriteLine( strx ); // This is the action of writing the PersistenceStatement line to the file itself.
                }

                {
                    // The zone name depends on whether daylight saving applies at the moment of
                    // saving, so the same machine writes different names in summer and winter.
                    m_settingsFileTimeZoneName = DateTime.Now.IsDaylightSavingTime() ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName;
                    var strx = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.TimeZoneName, m_settingsFileTimeZoneName );
                    sw.WriteLine( strx ); // This is the action of writing the PersistenceStatement line to the file itself.
                }

                // DesktopBounds gives the window's position and size in desktop coordinates;
                // ShutDown restores the window state to Normal before calling this.
                var s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.WinLoc_X, DesktopBounds.Left );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.WinLoc_Y, DesktopBounds.Top );
                sw.WriteLine( s );

                // The width is never saved below the minimum; for example, with a minimum of 800
                // and a current width of 640, 800 is written.
                int width = C.MinimumFormWidth > DesktopBounds.Width ? C.MinimumFormWidth : DesktopBounds.Width;
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.WinWidth, width );
                sw.WriteLine( s );

                int height = C.MinimumFormHeight > DesktopBounds.Height ? C.MinimumFormHeight : DesktopBounds.Height;
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.WinHeight, height );
                sw.WriteLine( s );

                // This warning and the user exit and standby warnings are always written as false,
                // whatever their current state.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowSystemShutdownWarning, false );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowUserExitWarning, false );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowCloseWarning, m_bShowCloseWarning );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowStandbyWarning, false ); // force to not show warning, as now user does not have to manually put system to standby
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowDiagnosticsTestWarning, m_bShowDiagnosticsTestWarning );
                sw.WriteLine( s );

                // The stored flag is the inverse of DoNotShowAgain: true means the warning is
                // still to be shown.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowCameraLocationWarning, !CameraLocationWarningDialog.CameraLocationCheck.DoNotShowAgain );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.DvssMode, m_DvssMode );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AutoRestartEnabled, m_bAutoRestartEnabled );
                sw.WriteLine( s );

                // The 24-hour "HH:mm" form drops seconds; FinalizeInitialization also uses only
                // the hour and minute, so 03:15:40 is treated as 03:15.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AutoRestartTime, m_dtAutoRestartTime.ToString( "HH:mm" ) );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.RecordingQueueDepth, G.MainForm.m_RecordingQueueDepth );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.StartUpHidden, m_bStartUpHidden );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.StartUpFullscreen, m_bStartUpFullscreen );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AdjustStreamResolution, m_bAdjustStreamResolution );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.EmailVideoFrameDelay, m_s32EmailVideoFrameDelay_Msec );
                sw.WriteLine( s );

                // The tip-of-the-day mode and next tip are always written as zero.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.TipOfTheDayMode, 0 );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.TipOfTheDayNextTip, 0 );
                sw.WriteLine( s );

                // Explanatory lines start with "/" and hold resource text rather than a four-field
                // setting.
                string sPR = string.Format( CultureInfo.InvariantCulture, "/ {0}:  VMR7-Windowless, VMR7-CustomAllocatorPresenter", Resources.MainForm_PreferredRendererTypes );
                sw.WriteLine( sPR );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.PreferredRenderer, m_preferredRenderer );
                sw.WriteLine( s );

                // Saving has a side effect: an undefined type is replaced through the property,
                // which logs the change and updates the network password configuration.
                if ( m_NetworkConnectionType == NetworkConnectionTypes.Undefined )
                {
                    NetworkConnectionType = NetworkConnectionTypes.HomePlug;
                }
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.NetworkConnectionType, m_NetworkConnectionType );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.FirstRunWizardComplete, m_bFirstRunWizardComplete );
                sw.WriteLine( s );

                sPR = string.Format( CultureInfo.InvariantCulture, "/ {0}: ReduceSpeed or KeyFrameOnly", Resources.MainForm_PlaybackOverloadRendererActionTypes );
                sw.WriteLine( sPR );
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.PbRenderOverloadAction, m_PbRenderOverloadAction );
                sw.WriteLine( s );

                // Only the Minutes component is written, which ranges from 0 to 59 for positive
                // spans; a delay of 1 h 30 min writes 30.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AlertArmExitDelay, m_AlertArmExitDelay.Minutes );
                sw.WriteLine( s );

                // Always written as false.
                var armedAlertsExist = false;

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AlertsManuallyArmedOnShutdown, armedAlertsExist );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.Volume, m_controlsPanel.VolumeController.Volume );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.DisplayNewVersionFeatures, m_displayNewFeatureInfo );
                sw.WriteLine( s );

                // The login manager writes its own lines into the same writer, before the "/"
                // separator line.
                m_loginLogoutManager.SaveState( sw );

                sw.WriteLine( "/" );

                // Every subsystem appends its own section to the same stream, so the file's layout
                // follows this call order.
                G.RemoteViewing.SaveState( sw );

                G.Settings.SaveState( sw );
                G.DiskUsageForm.SaveState( sw );
                G.TimeLine.SaveState( sw );
                G.WindowMgr.SaveState( sw );
                G.VideoFileManager.SaveState( sw );
                G.Mail.SaveState( sw );
                SyriRen.Werks.Utilities.SaveImage.SaveState( sw );

                WerksUpdates.SaveState( sw );
                WerksMessages.SaveState( sw );
                FirmwareDevicesNeedingNewSoftwarePassword.SaveState( sw );

                CameraStatusRequestMonitor.SaveState( sw );

                G.CameraMgr.SaveState( sw );
                SyriRen.Werks.Wasatch.DormeRaManager.SaveState( sw );

                SyriRen.Werks.Alerts.AlertSounds.SaveState( sw );
                SyriRen.Werks.Alerts.AlertsManager.SaveState( sw );

                // Saving the segment indexes can take a while; the watchdog stays disabled for
                // that time.
                G.MainForm.Enable_Timer_Watchdog( false ); // prevent re-entrant calls

                // Make sure significant events are already in an index file (on disk).
                G.VideoFileManager.SaveAllSegmentsIndexes( null );

                // Re-enable main form timers now that any re-entrant calls have occurred.
                G.MainForm.Enable_Timer_Watchdog( true ); // enable it
                G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "SaveState Completed" ), false );
                bSaved = true;
            }
            catch ( Exception ex )
            {
                // After an error, bSaved stays false, so the real settings file is left as it was
                // and the partial .tmp file remains.
                G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "CMainForm.SaveState() error:  {0}", ex ), true );
            }
            finally
            {
                // The writer is flushed before it is closed so that its buffered text reaches the
                // file stream; closing the StreamWriter also closes the stream under it.
                if ( sw != null )
                {
                    sw.Flush();
                }

                if ( fs != null )
                {
                    fs.Flush();
                }

                if ( sw != null )
                {
                    sw.Close();
                    sw = null;
                }

                if ( fs != null )
                {
                    fs.Close();
                    fs = null;
                }

                // File.Replace swaps the .tmp file in with no backup file and ignores metadata
                // errors; Move is used the first time, when no settings file exists yet. A failure
                // here is swallowed.
                if ( bSaved )
                {
                    // Only copy the .tmp back to the actual file if the file has successfully saved so far, to avoid overwriting a correct .werks file at next save.
                    try
                    {
                        string actualFilename = Path.Combine( G.GetSettingsPerApplicationFolder(), CPers.strPersistenceFilename );

                        if ( File.Exists( actualFilename ) )
                        {
                            File.Replace( tempName, actualFilename, null, true );
                        }
                        else
                        {
                            File.Move( tempName, actualFilename );
                        }
                    }
                    catch
                    {
                        // File.Replace has failed.  A .werks.tmp file may still remain.
                    }
                }

                // Cleared in finally, so a failed save never blocks later saves.
                m_savingState = false;
            }
        }

        #region Window Shutdown

        /// <summary>
        /// Calls from other threads are queued with BeginInvoke and return at once, without
        /// waiting. The teardown runs in order: events are unhooked, subsystems are uninitialized,
        /// the window is restored, timers and DirectX are released, state is saved if asked, and
        /// the camera objects are cleared, whose completion starts part 2.
        /// </summary>
        public void ShutDown(bool bWantSaveState)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(ShutDown), bWantSaveState);
                return;
            }

            try
            {
                G.MsgToEventLog("Commander Termination Started", false);

                // Disable the Error Reporting dialog box, we'll display our own.
                ReportCrash.ChangeGlobalOptions(ReportCrash.Options.UIMask, ReportCrash.Options.NoUI);

                // Shut down any video file conversion that is in progress.
                G.VideoFileFormatConverter.bBreakConversion = true;
                // Signals threads waiting on the terminating event that shutdown has begun.
                G.WerksTerminatingEvent.Set();

                // Shut down the UPnP stack
                // Wait until any currently processing event has finished, and then
                // close the socket to prevent new events.
                WiUPnPInterface.WiUPnPCPAcceptNewDevices(false);

                // We don't want to respond to these events anymore
                G.CameraMgr.OnAnyCameraAlertsArmedStatusChanged -= CameraMgr_OnAnyCameraAlertsArmedStatusChanged;
                G.TimeLine.CursorTimeChanged -= TimeLine_OnCursorTimeChange;

                // Notify dependent objects that they are about to be discarded.
                NotifyObjectsDestroying(m_controlsPanel.PtzController, G.CameraMgr);
                
                G.DiskUsageForm.UnregisterForExternalEvents();
                G.Password.UnRegisterForExternalEvents();

                UninitializeVideoDirectoryCheck();
                UninitializeSDCardCheck();

                // Notify dependent objects that they are about to be discarded.
                NotifyObjectsDestroying(G.SystemTray, G.RemoteViewing, G.WindowMgr, G.Password, this);


                BringToFront();

                // Go to LiveView mode to make window visible. We don't want these things done in full screen mode, with the window hidden
                if (m_DvssMode == DvssModes.Search)
                {
                    m_DvssMode = DvssModes.LiveView; 
                    G.WindowMgr.ActiveLayoutStyleEnum = ImageLayoutStyle.OneImage; // Go back to one image view.
                }
                HideAllSetupPanels();

                // DormeRa, URL, status monitoring and alerts are all stopped before remote viewing
                // is uninitialized.
                DormeRaManager.Uninitialize();
                UrlManager.Uninitialize();
                CameraStatusRequestMonitor.Stop();
                AlertsManager.Uninitialize();
                G.RemoteViewing.Uninitialize();

                // SaveState later writes DesktopBounds, so the window is restored first; the saved
                // position and size are then those of the normal window.
                if (WindowState != FormWindowState.Normal)
                {
                    WindowState = FormWindowState.Normal;
                }

                // Stop the timers for the IsAlive test.
                Enable_Timer_Watchdog(true);
                // The update and watchdog timers are disabled and then disposed before the save.
                Enable_Timer_Update(false);
                Dispose_Timer_Update();
                Enable_Timer_Watchdog(false);
                Dispose_Timer_Watchdog();

                // Release Directx object and its resources.
                try
                {
                    // A failure to release DirectX is logged and shutdown continues.
                    CMeldeToDxCam.ReleaseDxCam();
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "ReleaseDxCam() successful."), false);
                }
                catch (Exception)
                {
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "MainForm.cs:Dispose(), error with ReleaseDxCam()"), true);
                }

                // Save Settings to disk
                if(bWantSaveState)
                {
                    // Saving runs after the UI has been reset, so the saved DVSS mode is live view
                    // if the form was in search mode.
                    SaveState();
                }

                G.VideoFileManager.LowAvailableFreeSpaceSinceQuotaChange -= VideoFileManager_LowAvailableFreeSpaceSinceQuotaChange;
                G.VideoFileManager.UnregisterForExternalEvents();

                // Tell the System Events Handler to stop answering events.  (We don't need it anymore.)
                G.SystemEventsHandler.ShutDown();

                // This gets its own event because asynchronously communicating with the cameras can take time, and it is much better user-wise to let the UI close window than to force the user to wait. 
                G.CameraMgr.OnClearCameraObjectsComplete += ShutdownPart2_OnClearCameraObjectsComplete;
                // The completion handler is attached before the call so that the event cannot be
                // missed; part 2 then runs when the cameras are cleared.
                G.CameraMgr.ClearCameraObjects();
                // Waits at most 30 seconds for the old index file refresh, then closes the handle
                // whether or not it was signalled.
                if (G.bNeedWaitRefreshOldIndexFile)
                {
                    G.WaitRefreshOldIndexFileHandle.WaitOne(30000);
                    G.WaitRefreshOldIndexFileHandle.Close();
                }
            }
            catch (Exception ex)
            {
                // The report joins the message and stack trace of every exception in the
                // inner-exception chain. The event log is reopened if needed, and part 2 runs
                // directly so the form still closes and any requested restart still happens.
                string strReport = String.Format(CultureInfo.InvariantCulture, "Commander exception while shutting down:\r\n\r\n");
                while (ex != null)
                {
                    strReport += String.Format(CultureInfo.InvariantCulture, "  Error:  {0} \r\n  Stack Trace:  {1}\r\n\r\n",
                                               ex.Message, ex.StackTrace);
                    ex = ex.InnerException;
                }

                if(!G.WerksEventLog.IsOpen)
                {
                    try
                    {
                        G.WerksEventLog.ReOpen();
                    }
                    catch (Exception)
                    {
                    }
                }

                if(G.WerksEventLog.IsOpen)
                {
                    G.WerksEventLog.Write(LogLevel.Error, strReport);
                }

                ShutdownPart2_OnClearCameraObjectsComplete(null, null);
            }
        }

        #region Volume

        /// <summary>
        /// The renderer receives the value mapped by CurrentVolume, not the control's own number.
        /// </summary>
        private void Volume_VolumeChanged(object sender, EventArgs e)
        {
            CMeldeToDxCam.SetVolume(CurrentVolume);
        }

        /// <summary>
        /// A control volume of 0 means silence (-10000); any other volume v becomes (v - 1) × 4000.
        /// For example, 0.5 gives -2000 and 1 gives 0.
        /// </summary>
        public long CurrentVolume
        {
            get
            {
                float currentVol = m_controlsPanel.VolumeController.Volume == 0 ? -10000 : (m_controlsPanel.VolumeController.Volume - 1.0f) * 4000 ;
                return (long)currentVol;
            }
            set
            {
                // Values below -4000 would map to a control volume under 0, so they set the
                // control volume to 0, which the getter reports as silence (-10000).
                if(value < -4000L)
                {
                    if(m_controlsPanel.VolumeController.Volume != 0)
                    {
                        m_controlsPanel.VolumeController.Volume = 0;
                    }
                }
                else
                {
                    // This is the getter's inverse: -2000 gives 0.5 and -4000 gives exactly 0.
                    m_controlsPanel.VolumeController.Volume = value / 4000.0f + 1.0f;
                }
            }
        }
        #endregion

        /// <summary>
        /// Marshalled to the UI thread without waiting. Errors while releasing UPnP or the tray are
        /// logged; the finally block always shuts down logging, starts a new process if one was
        /// requested, and closes the form.
        /// </summary>
        private void ShutdownPart2_OnClearCameraObjectsComplete(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(ShutdownPart2_OnClearCameraObjectsComplete), sender, e);
                return;
            }

            try
            {
                try
                {
                    // The handler is detached first so that a second completion event cannot run
                    // part 2 again.
                    G.CameraMgr.OnClearCameraObjectsComplete -= ShutdownPart2_OnClearCameraObjectsComplete;

                    // Release resources
                    WiUPnPInterface.WiUPnPCPStop();
                    WiUPnPInterface.WiUPnPCPUnInit();
                    
                    G.SystemTray.Dispose();
                }
                catch (Exception ex)
                {
                    string strReport = String.Format(CultureInfo.InvariantCulture, "Commander exception while shutting down:\r\n\r\n");
                    while (ex != null)
                    {
                        strReport += String.Format(CultureInfo.InvariantCulture, "  Error:  {0} \r\n  Stack Trace:  {1}\r\n\r\n",
                                                   ex.Message, ex.StackTrace);
                        ex = ex.InnerException;
                    }

                    if(!G.WerksEventLog.IsOpen)
                    {
                        try
                        {
                            G.WerksEventLog.ReOpen();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if(G.WerksEventLog.IsOpen)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, strReport);
                    }
                }
            }
            finally
            {
                G.UninitializeEventLog();
                G.UninitializeSyriRenLogging();
                // Restart the app  
                Process proc = Process.GetCurrentProcess();
                if (m_bRestartRequest)
                {
                    string   strPath = System.Windows.Forms.Application.ExecutablePath;

                    // The old process drops to idle priority before starting the new instance, so
                    // the closing process competes less with the new one.
                    proc.PriorityClass = ProcessPriorityClass.Idle;
                    Process.Start(strPath);
                }

                // Close runs even after errors above.
                Close();
            }
        }
        #endregion
        /// <summary>
        /// Marshalled to the UI thread without waiting; the only setup panel hidden here is the
        /// disk usage form.
        /// </summary>
        public void HideAllSetupPanels()
        {
            if(InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(HideAllSetupPanels));
                return;
            }
            if (G.DiskUsageForm.Visible)
            {
                G.DiskUsageForm.Hide();
            }
        }
        public bool bShowDiagnosticsTestWarning
        {
            get { return m_bShowDiagnosticsTestWarning; }
            set { m_bShowDiagnosticsTestWarning = value; }
        }

        public bool bAppIsMinimized
        {
            get
            {
                return WindowState == FormWindowState.Minimized; 
            }
        }

        /// <summary>
        /// Setting this to true hides a visible form at once; setting it to false does not show the
        /// form again. While it is true, UserRequestedShow shows a dialog instead of the form.
        /// </summary>
        public bool bKeepHidden
        {
            get
            {
                return m_bKeepHidden;
            }
            set
            {
                if (m_bKeepHidden != value)
                {
                    m_bKeepHidden = value;
                    if (m_bKeepHidden)
                    {
                        if (Visible)
                        {
                            Hide();
                        }
                    }
                }
            }
        }

        public bool UserHidden
        {
            get
            {
                return m_userHidden;
            }
        }

        #region Fullscreen Startup Mode
        /// <summary>
        /// Runs only once: the flag is checked before marshalling with the waiting Invoke, and is
        /// set before the layout change. Full screen is applied only if StartUpFullscreen was set.
        /// </summary>
        public void HandleFullscreenStartupMode()
        {
            if (m_handledFullScreenStartupMode)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(HandleFullscreenStartupMode));
                return;
            }

            m_handledFullScreenStartupMode = true;

            if (m_bStartUpFullscreen)
            {
                G.WindowMgr.ActiveWindowLayoutMode = WindowLayoutMode.FullScreen;

            }
        }
        #endregion // Fullscreen Startup Mode
        #region DVSS related functions

        /// <summary>
        /// The property reads and writes the controls panel's controller, while SetDvssMode changes
        /// the form's m_DvssMode field; the two can differ.
        /// </summary>
        public DvssModes DvssMode
        {
            get { return m_controlsPanel.DvssController.DvssMode; }
            set { m_controlsPanel.DvssController.DvssMode = value; }
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. Phase 1 subscribers hear of the switch before
        /// every player is released and re-initialized; phase 2 subscribers hear of it after the
        /// GUI is updated. The update timer restarts only once init is complete.
        /// </summary>
        void SetDvssMode(DvssModes value)
        {
            if (m_DvssMode != value)
            {
                m_DvssMode = value;
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Switch to {0} mode beginning", m_DvssMode, false), false);

                // Disable the WatchDog timer while we handle the mode change
                Enable_Timer_Update(false);
                Enable_Timer_Watchdog(true);

                if (OnDvssModeChanged_Phase1 != null)
                {
                    OnDvssModeChanged_Phase1(m_DvssMode);  // Alert subscribers that we are begining a mode switch.
                }

                // Stop streaming for all of the players while the player receiver has not been updated
                CMeldeToDxCam.ReleaseAndInit_Devices_All();
                VideoWindowContainer.Refresh();

                if (m_DvssMode == DvssModes.Search)
                {
                    // This can show a modal question, and possibly the settings dialog, in the
                    // middle of the mode switch.
                    CheckVideoFileManagerEnabled();
                    G.TimeLine.Visible = true;
                    // CursorTime holds a Windows FILETIME, so FromFileTime turns it into local
                    // time for the date shown on the controls panel.
                    m_controlsPanel.UpdateDateTime(System.DateTime.FromFileTime(G.TimeLine.CursorTime), false);
                    m_controlsPanel.PlaybackController.ResetCalendarBoldDates();
                    G.TimeLine.Focus();
                }
                else if (m_DvssMode == DvssModes.LiveView)
                {
                    G.TimeLine.Visible = false;
                }

                m_controlsPanel.DvssController.UpdateGui();

                if (OnDvssModeChanged_Phase2 != null)
                {
                    OnDvssModeChanged_Phase2(m_DvssMode); // Alert subscribers that the mode switch has been completed.
                }

                m_controlsPanel.PlaybackController.ResetJogWheel();

                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Mode Switch Complete"), false);

                // Re-enable the WatchDog timer
                if (m_bInitComplete)
                {
                    Enable_Timer_Update(true);
                }
            }
        }

        public void ResetJogWheel()
        {
            m_controlsPanel.PlaybackController.ResetJogWheel();
        }

        /// <summary>
        /// Asks only when the video file manager is disabled; a Yes opens settings at the computer
        /// storage page. An exception from the settings dialog is logged and thrown again to the
        /// caller.
        /// </summary>
        private void CheckVideoFileManagerEnabled()
        {
            if (!G.VideoFileManager.Enabled)
            {
                var res = MessageBox.Show(Werks.Properties.Resources.MainForm_PlaybackModeWarning, Werks.Properties.Resources.MainForm_PlaybackMode, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                {
                    try
                    {
                        // Punch up the Settings to the Computer Storage page.
                        G.Settings.ShowDialog(SettingsPageId.ComputerStorage);
                    }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, "Exception in Settings: " + ex);
                        throw;
                    }
                }
            }
        }
        #endregion // DVSS related functions
        #region Process Stats

        /// <summary>
        /// This is a structure that helps us to isolate and return just the stats that belong to the main EXE
        /// </summary>
        /// <param name="Stats">Struct to hold the stats if they are wanted</param>
        /// <param name="bWantText">Do we desire the text?</param>
        /// <param name="StatsText">String to put the text into if so</param>
        public void GetProcessStats(out ProcessStats Stats, bool bWantText, out string StatsText)
        {
            // Reads from the current process: thread and handle counts, working set in KB (for
            // example, 52,428,800 bytes gives 51200), and the priority name. The text form is
            // tab-separated, and is null when not wanted.
            Process proc = Process.GetCurrentProcess();
            Stats.s32Threads = proc.Threads.Count;
            Stats.s32Handles = proc.HandleCount;
            Stats.s64Memory_KB = proc.WorkingSet64 / 1024;
            Stats.strPriority = proc.PriorityClass.ToString();

            if (bWantText)
            {
                StatsText = String.Format(CultureInfo.InvariantCulture, "\tThreads\t{0}\tHandles\t{1}\tMemory\t{2}\tPriority\t{3}", 
                                          Stats.s32Threads, Stats.s32Handles, Stats.s64Memory_KB, Stats.strPriority);
            }
            else
            {
                StatsText = null;
            }
        }
        #endregion // Process Stats
        #region User Requested Show Command Center
        /// <summary>
        /// Marshalled to the UI thread with a waiting Invoke, and guarded against re-entry by
        /// bAttemptingUserRequestedShow. A visible form is restored and activated; a form kept
        /// hidden shows an information dialog instead; otherwise a private password may be asked
        /// for before the form is shown.
        /// </summary>
        public void UserRequestedShow()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(UserRequestedShow));
                return;
            }
            if (!bAttemptingUserRequestedShow)
            {
                bAttemptingUserRequestedShow = true;
                if (Visible)
                {
                    m_userHidden = false;
                    if (WindowState != FormWindowState.Normal)
                    {
                        WindowState = FormWindowState.Normal;
                    }
                    BringToFront();
                    Activate();
                }
                else if (bKeepHidden)
                {
                    bool bKeepHiddenFromNow_ShowAgain = false;
                    CDoNotShowAgainDialog.CreateAndShowDialog(this,
                                                              SystemIcons.Information,
                                                              Resources.ApplicationName,
                                                              Resources.MainForm_SyriRenCommandCenterCanNotBeShownAgainUntilYourResolutionIsIncreased,
                                                              false, ref bKeepHiddenFromNow_ShowAgain,
                                                              true, 20, true, null);
                }
                else
                {
                    if (G.Password.AccessControlObject.ProtectShowCommandCenter && G.Password.bUsingPrivatePassword)
                    {
                        // A wrong or cancelled password clears the guard flag and returns without
                        // showing the form.
                        CPassword.PwdAuthenticateResult r = G.Password.AuthenticatePassword(Resources.PasswordAuthenticationReason_ShowCommandCenter, true);
                        if (r != CPassword.PwdAuthenticateResult.CorrectPwd)
                        {
                            bAttemptingUserRequestedShow = false;
                            return;
                        }
                    }
                    // Marks the form as no longer hidden by the user before it is shown.
                    m_userHidden = false;
                    Show();
                }
                bAttemptingUserRequestedShow = false;
            }
        }
        #endregion
    }
}
