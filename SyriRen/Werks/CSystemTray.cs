using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using SyriRen.Logging;
using SyriRen.Werks.Site;
using System.Diagnostics.Contracts;
using System.Text;
using System.Collections.Generic;
using SyriRen.Werks.Controls;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Alerts;
using System.Reflection;

namespace SyriRen.Werks {
    /// <summary>
    /// Hidden borderless form that owns the tray icon and its context menu. It learns about the
    /// main form, online manager, password and window manager only through object create/destroy
    /// notifications, so any of those references may still be null when a handler runs.
    /// </summary>
    public class CSystemTray : Form, CommonTypes.IObjectCreateDestroyObserver {
        /// <summary>
        /// Each value is the index of its item in m_MenuItems. Gaps (2, 5, 7, 9) are separator slots,
        /// so adding or reordering menu items must keep these numbers in step.
        /// </summary>
        public enum MenuItemId {
            ShowCommander,
            HideCommander,
            DisableAllDesktopAlerts = 3,
            MuteAllDesktopAlerts = 4,
            ChangeSite = 6,
            Logout = 8,
            Exit = 10
        }

        /// <summary>
        /// Separator items are recognised by this text, which is how RecalculateDefault skips them.
        /// </summary>
        private const string SPLITTER_TEXT = "-";

        private System.ComponentModel.IContainer components;
        private NotifyIcon m_NotifyIcon;
        private ContextMenu m_NotifyIconMenu;
        private Timer m_Timer_LeftClickContextMenu; // Timer is the Windows.Forms.Timer type
        private Timer m_Timer_BlinkIcon; // Timer is the Windows.Forms.Timer type
        private MenuItem[] m_MenuItems;

        private bool m_bIconInGrayedState;

        private bool m_bConnectedToOnline;

        private bool m_bIconBlinkingMode; // are we blinking the system tray icon to indicate live computer overload
        private bool m_bDoubleClickOnIcon; // used to distinguish between single-click and double-click on the icon

        private MouseButtons m_bLastMouseButtonUp;

        // book-keeping for the taskbar context menu.
        private readonly List<MenuItemId> m_itemsToDisable = new List<MenuItemId>(10);
        private bool m_askingToExitApplication = false;
        private MenuItem m_lastDefaultItem;
        private IMainForm m_mainForm = null;
        private RemoteViewingManager m_onlineManager = null;
        private IPassword m_password = null;
        private IWindowManager m_windowManager = null;
        private bool m_disposed = false;

        public CSystemTray() {
            G.GetInstance().ChangeSplashTextAndProgress(global::SyriRen.Werks.Properties.Resources.SplashScreenMsg_InitSystemTray);

            this.InitializeComponent();

            Icon = MyBitmaps.CommandCenterIcon;
            this.AutoScaleMode = AutoScaleMode.None;
            TransparencyKey = Color.FromArgb(255, 0, 255);

            // Initialize NotifyIcon
            this.InitializeNotifyIcon();

            // Initialize icon state stuff
            m_bIconInGrayedState = false;
            m_bIconBlinkingMode = false;
            m_bDoubleClickOnIcon = false;

            // Initialize application-specific stuff.
            m_askingToExitApplication = false;
        }

        #region Implementation

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSystemTray));
            this.m_NotifyIcon = new System.Windows.Forms.NotifyIcon(components);
            this.m_Timer_LeftClickContextMenu = new System.Windows.Forms.Timer(components);
            this.m_Timer_BlinkIcon = new System.Windows.Forms.Timer(components);
            this.SuspendLayout();
            // 
            // NotifyIcon
            // 
            resources.ApplyResources(this.m_NotifyIcon, "m_NotifyIcon");
            this.m_NotifyIcon.DoubleClick += new System.EventHandler(this.m_NotifyIcon_DoubleClick);
            this.m_NotifyIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.m_NotifyIcon_MouseUp);
            // 
            // m_Timer_LeftClickContextMenu
            // 
            this.m_Timer_LeftClickContextMenu.Tick += new System.EventHandler(this.m_Timer_LeftClickContextMenu_Tick);
            // 
            // m_Timer_BlinkIcon
            // 
            this.m_Timer_BlinkIcon.Interval = 1000;
            this.m_Timer_BlinkIcon.Tick += new System.EventHandler(this.m_Timer_BlinkIcon_Tick);
            // 
            // CSystemTray
            // 
            this.AccessibleRole = AccessibleRole.None;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CSystemTray";
            this.ShowInTaskbar = false;
            this.WindowState = FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.CSystemTray_Load);
            this.ResumeLayout(false);
        }
        #endregion

        // Called when the visibility of the main form changes
        private void MainForm_VisibleChanged(object sender, EventArgs e) {
            this.SetNotifyIconTooltip();
        }

        private void CSystemTray_Load(object sender, EventArgs e) {
            if (m_mainForm != null) {
                if (!m_mainForm.bKeepHidden && !G.MainForm.StartUpHidden) {
                    m_mainForm.UserRequestedShow();
                }

                // set and display the Notify Icon tooltip
                this.SetNotifyIconTooltip();

                // hide the hidden form that holds our NotifyIcon (once it is shown: a form hidden
                // while it loads is shown all the same where no minimized window is hidden)
                this.BeginInvoke(new MethodInvoker(this.Hide));
            }
        }

        private void Password_AccessControlChanged(object sender, EventArgs e) {
            this.SetNotifyIconTooltip();
        }

        private void ShowMainForm(object sender, EventArgs e) {
            if (m_mainForm != null) {
                if (m_windowManager != null && m_windowManager.ActiveWindowLayoutMode == WindowLayoutMode.FullScreen && m_windowManager.IsVideoWindowAreaVisible == true) {
                    // Bring fullscreen window with video to front
                    if (m_windowManager.ContainerWindow != null && m_windowManager.ContainerWindow.TopLevelControl as Form != null) {
                        Form topLevelForm = m_windowManager.ContainerWindow.TopLevelControl as Form;
                        topLevelForm.BringToFront();
                        topLevelForm.Activate();
                    }
                }
                else {
                    m_mainForm.UserRequestedShow();
                }
            }
        }

        private void HideMainForm(object sender, EventArgs e) {
            if (m_mainForm != null) {
                if (m_windowManager != null && m_windowManager.ActiveWindowLayoutMode == WindowLayoutMode.FullScreen) {
                    m_windowManager.ActiveWindowLayoutMode = WindowLayoutMode.Normal;
                }
                m_mainForm.UserRequestedHide();
            }
        }
        private void ChangeSite_Clicked(object sender, EventArgs e) {
            if (m_mainForm != null && ChooseSiteDialog.ReadyToShow(true)) {
                bool showTooltipOnLeaveSite = true;
                ChooseSiteDialog.ShowModal(false, showTooltipOnLeaveSite);
            }
        }

        // Before we Log Out, we need to logout from AMS
        private void OnLogOut(object sender, EventArgs e) {
            m_mainForm.LoginManager.TryLogout(true);
        }

        // This method is called when the user from the SystemTray Context Menu chooses to Close the CommandCenter
        private void ExitApplication(object sender, EventArgs e) {
            // The Activation of the Dlg happens within.
            this.ExitApplicationWithChecks();
        }

        /// <summary>
        /// Separate from the menu handler so other callers can request an exit with the same
        /// password and settings checks.
        /// </summary>
        public void ExitApplicationWithChecks() {
            // Don't allow this method to be reentered while checking if the user should be prompted for a password
            if (m_askingToExitApplication) {
                // A password dialog is already open from an earlier call. Bring it (or the main
                // form) to the front instead of stacking a second prompt.
                bool bFoundNested = false;
                foreach (Form form in m_mainForm.FormInstance.OwnedForms)
                {
                    Type type = form.GetType();
                    if (type == typeof(CTextEntryDialog) ||
                        type == typeof(CDoNotShowAgainDialog))
                    {
                        bFoundNested = true;
                        form.Activate();
                        break;
                    }
                }
                if (!bFoundNested)
                    m_mainForm.FormInstance.Activate();
                return; // just leave
            }

            string sMessage;
            // if our main form owns any windows or is running Theater Mode, don't allow the app to exit until those windows are closed
            if (!m_mainForm.FormInstance.Visible || m_mainForm.FormInstance.WindowState != FormWindowState.Normal || m_mainForm.AllowExitOrHide(out sMessage)) {
                bool bQuit = false;
                // First check with PasswordMgr to see if the application is currently locked and the user needs
                // to enter the global password before they can exit
                while (true) {
                    bool bQuitOK = false;

                    if (m_password.bUsingPrivatePassword && m_password.AccessControlObject.ProtectExitCommandCenter) {
                        // Don't allow an immediate re-entry to this method
                        m_askingToExitApplication = true;
                        CPassword.PwdAuthenticateResult dlgResult = m_password.AuthenticatePassword(global::SyriRen.Werks.Properties.Resources.PasswordAuthenticationReason_ExitCommandCenter, false);
                        m_askingToExitApplication = false;

                        if (dlgResult == CPassword.PwdAuthenticateResult.CorrectPwd) {
                            bQuitOK = true;
                        }
                        else if (dlgResult == CPassword.PwdAuthenticateResult.Cancel) {
                            break;
                        }
                        // Fallthrough means wrong password, keep trying.
                    }
                    else bQuitOK = true; // No password dialog, let the application quit

                    if (bQuitOK)
                    {
                        // Allow the application to exit after any needed password dialog or cancel
                        // Let the user save their settings here before shutting down.  We are going
                        // to give them a chance to cancel here if they want and if they choose, everything
                        // will simply stop here and return to it's running state, which is what we want
                        // to do.  Basically, as long as the Quit is not Cancelled, we should just return
                        bQuit = G.Settings.CanExit();
                        // Settings refused the exit (for example the user cancelled saving), so
                        // the app keeps running.
                        if (!bQuit) break;
                    }

                    if (bQuit)
                    {
                        // Finally, all checks are complete and the Form can indeed, be exited
                        ExitApplication();
                        break;
                    }
                }
            } else {
                MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, "{0}", sMessage), global::SyriRen.Werks.Properties.Resources.CommandCenterExitWarningTitle,
                                         MessageBoxButtons.OK, MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button2);
            }
        }
        /// <summary>
        /// Actually exits the application.
        /// </summary>
        public void ExitApplication() {
            // Hidden first so it does not stay on screen while the main form shuts down.
            if ((G.DiskUsageForm != null) && G.DiskUsageForm.Visible) {
                G.DiskUsageForm.Hide();
            }

            // Dispose the system tray icon to clear the debug assertion. SyriRenVideoSecuritySystem.exe must be properly exited 
            // with systray icon destructed before the application ends.
            if (m_mainForm != null) {
                // Cleared so the shutdown is not treated as a restart.
                m_mainForm.bRestartRequest = false;
                m_mainForm.ShutDown(true);
            }
        }

        protected override void Dispose(bool disposing) {
            try {
                // Guards against a second Dispose. The tray icon is hidden before disposal so no
                // stale icon is left in the notification area.
                if (disposing && !m_disposed) {
                    m_disposed = true;

                    try {
                        m_NotifyIcon.Visible = false; // disappear the system tray icon
                        m_NotifyIcon.Dispose();
                    } catch (Exception exc) {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception disposing system tray icon in SystemTray.Dispose: {0}", exc), true);
                    }

                    if (components != null) {
                        components.Dispose();
                    }
                }

                // Base disposal sits inside the outer try, so a failure there is logged rather
                // than thrown out of Dispose.
                base.Dispose(disposing);
            } catch (Exception exc) {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception disposing system tray object: {0}", exc), true);
            }
        }

        /// <summary>
        /// Menu state is rebuilt every time the menu opens, from the main form, alerts settings and
        /// the m_itemsToDisable list.
        /// </summary>
        private void NotifyIconMenu_Popup(object sender, EventArgs e) {
            int mnuShowCommandCenter = (int)MenuItemId.ShowCommander;
            int mnuHideCommandCenter = (int)MenuItemId.HideCommander;
            MenuItem mnuShowCommand = m_MenuItems[mnuShowCommandCenter];
            MenuItem mnuHideCommand = m_MenuItems[mnuHideCommandCenter];
            mnuShowCommand.Visible = true;
            mnuHideCommand.Visible = true;

            if (m_mainForm != null && m_onlineManager != null) {
                // An item that SetEnabled disabled stays disabled here even when the app's own
                // state would allow it.
                mnuShowCommand.Enabled = !(m_mainForm.bKeepHidden == true) && !m_itemsToDisable.Contains(MenuItemId.ShowCommander);
                string stopMsg;
                mnuHideCommand.Enabled = m_windowManager != null && m_windowManager.IsVideoWindowAreaVisible && m_mainForm.AllowExitOrHide(out stopMsg) && !m_itemsToDisable.Contains(MenuItemId.HideCommander);
            }

            bool enableAlertMenuItem = AlertsManager.IsDesktopAlertsEnabled;
            // separator above the alert items
            m_MenuItems[2].Visible = enableAlertMenuItem;

            var disableAllDesktopAlertsMenuItem = m_MenuItems[(int)MenuItemId.DisableAllDesktopAlerts];
            disableAllDesktopAlertsMenuItem.Checked = AlertsManager.DisableAllNotificationWindows;
            disableAllDesktopAlertsMenuItem.Enabled = enableAlertMenuItem && !m_itemsToDisable.Contains(MenuItemId.DisableAllDesktopAlerts);
            disableAllDesktopAlertsMenuItem.Visible = enableAlertMenuItem;

            var muteAllDesktopAlertsMenuItem = m_MenuItems[(int)MenuItemId.MuteAllDesktopAlerts];
            muteAllDesktopAlertsMenuItem.Checked = AlertsManager.MuteAllSounds;
            muteAllDesktopAlertsMenuItem.Enabled = enableAlertMenuItem && !m_itemsToDisable.Contains(MenuItemId.MuteAllDesktopAlerts);
            muteAllDesktopAlertsMenuItem.Visible = enableAlertMenuItem;

            var logoutMenuItem = m_MenuItems[(int)MenuItemId.Logout];
            logoutMenuItem.Enabled = (G.MainForm != null) && (G.MainForm.bFirstRunWizardComplete == true) && (G.bAppInitializing == false)
                && !m_itemsToDisable.Contains(MenuItemId.Logout);
            // The same item becomes Login when no online account is in use.
            logoutMenuItem.Text = (m_onlineManager != null && m_onlineManager.NoOnlineAccountMode) ? global::SyriRen.Werks.Properties.Resources.SystemTray_Login : global::SyriRen.Werks.Properties.Resources.SystemTray_LogOut;

            var changeSiteMenuItem = m_MenuItems[(int)MenuItemId.ChangeSite];
            changeSiteMenuItem.Enabled = ChooseSiteDialog.ReadyToShow(true);

            RecalculateDefault();
        }

        /// <summary>
        /// Makes the first enabled, non-separator item the bold default. The current default is
        /// kept while it is still enabled.
        /// </summary>
        private void RecalculateDefault() {
            if (m_lastDefaultItem != null) {
                if (m_lastDefaultItem.Enabled && m_lastDefaultItem.DefaultItem) return;
                m_lastDefaultItem.DefaultItem = false;
                m_lastDefaultItem = null;
            }

            for (int i = 0; i < m_MenuItems.Length; ++i) {
                MenuItem mnu = m_MenuItems[i];
                if (mnu.Enabled && mnu.Text != SPLITTER_TEXT) {
                    m_lastDefaultItem = mnu;
                    m_lastDefaultItem.DefaultItem = true;
                    break;
                }
            }
        }

        private void InitializeNotifyIcon() {
            // Initialize notification tray icon
            m_NotifyIcon.Text = global::SyriRen.Werks.Properties.Resources.SystemTray_Tooltip_SyriRenVideoSecuritySystem;
            m_NotifyIcon.Icon = MyBitmaps.CommandCenterIcon;

            // Initialize right-click context menu that appears when the notification tray icon is left-clicked
            // (a context menu also appears automatically when the notification tray icon is right-clicked)
            m_MenuItems = new MenuItem[] {
                // --------------------- ORDER CORRESPONDS TO MenuItemId ---------------------
                new MenuItem(global::SyriRen.Werks.Properties.Resources.SystemTray_MenuItem_ShowCommandCenter, new EventHandler(this.ShowMainForm)),
                new MenuItem(global::SyriRen.Werks.Properties.Resources.SystemTray_MenuItem_HideCommandCenter, new EventHandler(this.HideMainForm)),
                new MenuItem(SPLITTER_TEXT),
                new MenuItem(global::SyriRen.Werks.Properties.Resources.SystemTray_MenuItem_DisableAllNotificationWindows, DisableAllNotificationWindows_Clicked),
                new MenuItem(global::SyriRen.Werks.Properties.Resources.SystemTray_MenuItem_MuteAllSounds, MuteAllSounds_Clicked),
                new MenuItem(SPLITTER_TEXT),
                new MenuItem(global::SyriRen.Werks.Properties.Resources.SystemTray_MenuItem_ChangeSite, ChangeSite_Clicked),
                new MenuItem(SPLITTER_TEXT),
                new MenuItem(global::SyriRen.Werks.Properties.Resources.SystemTray_LogOut, new EventHandler(this.OnLogOut)),
                new MenuItem(SPLITTER_TEXT),
                new MenuItem(global::SyriRen.Werks.Properties.Resources.SystemTray_MenuItem_Exit, new EventHandler(this.ExitApplication))
            };

            // Must run after m_MenuItems is built, because it scans that array.
            RecalculateDefault();

            m_NotifyIconMenu = new ContextMenu(m_MenuItems);
            m_NotifyIcon.ContextMenu = m_NotifyIconMenu;

            // Must handle Popup event to update the state of the menu items
            m_NotifyIconMenu.Popup += new EventHandler(this.NotifyIconMenu_Popup);
        }

        private void m_NotifyIcon_MouseUp(object sender, MouseEventArgs e) {
            m_bLastMouseButtonUp = e.Button;
            // Mono raises no Click after a double-click on the icon, but MouseUp for every click.
            m_NotifyIcon_Click(sender, e);
        }

        /// <summary>
        /// A left click is delayed by slightly more than the system double-click time. A
        /// double-click can then cancel the menu before it opens.
        /// </summary>
        private void m_NotifyIcon_Click(object sender, EventArgs e) {
            if (m_bLastMouseButtonUp == MouseButtons.Left) {
                // Transform left mouse-click to right mouse-click to make context menu appear on left-click
                m_Timer_LeftClickContextMenu.Stop();
                // Example: with a 500 ms double-click time, the menu opens 520 ms after the last
                // click.
                m_Timer_LeftClickContextMenu.Interval = SystemInformation.DoubleClickTime + 20;
                // keep restarting the timer until the user is actually done clicking. only then will our code execute
                m_Timer_LeftClickContextMenu.Start();
            }
        }

        private void m_NotifyIcon_DoubleClick(object sender, EventArgs e) {
            m_bDoubleClickOnIcon = true;
            if (m_mainForm != null) {
                this.ShowMainForm(sender, e);
            }
        }

        /// <summary>
        /// Runs once the clicks have settled. A double-click in between only resets the flag and
        /// shows no menu.
        /// </summary>
        private void m_Timer_LeftClickContextMenu_Tick(object sender, EventArgs e) {
            m_Timer_LeftClickContextMenu.Stop();

            // check if we are double clicking, if so, don't do anything
            if (m_bDoubleClickOnIcon) {
                m_bDoubleClickOnIcon = false; // reset for next time
                return;
            } 
            
            if (m_mainForm != null && !G.bAppTerminating) {
                System.Type notifyIconType = m_NotifyIcon.GetType();
                // NotifyIcon has no public way to open its menu, so its non-public ShowContextMenu
                // is invoked by reflection. This is the same menu a right click shows. Where the
                // runtime has no such method (Mono), the menu is shown at the cursor.
                if (notifyIconType.GetMethod("ShowContextMenu", BindingFlags.NonPublic | BindingFlags.Instance) != null) {
                    notifyIconType.InvokeMember("ShowContextMenu", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, m_NotifyIcon, null, CultureInfo.CurrentCulture);
                } else {
                    // Mono's menu takes the mouse through the form it is shown on, so that a click elsewhere closes it
                    // and no window raised meanwhile covers it: the last open form that is shown and enabled (a modal
                    // dialog while one is up), not this hidden one.
                    Form menuForm = m_mainForm.FormInstance;
                    foreach (Form form in Application.OpenForms) {
                        if (form.Visible && form.Enabled) menuForm = form;
                    }
                    m_NotifyIconMenu.Show(menuForm, menuForm.PointToClient(Cursor.Position));
                }
            }
        }

        protected void RemoteViewing_LoginStatusChanged(object sender, EventArgs e) {
            if (m_onlineManager != null) {
                m_bConnectedToOnline = (m_onlineManager.LoginStatus == XMPP.LoginStatus.Connected);
                SetNotifyIconTooltip();
            }
        }

        // this method causes the icon for our NotifyIcon to render alternatively between MyBitmaps.CommandCenterIconDim and MyBitmaps.CommandCenterIcon
        private void m_Timer_BlinkIcon_Tick(object sender, EventArgs e) {
            // Alternates between the dim and normal icon on each tick of the 1 s blink timer.
            m_NotifyIcon.Icon = (m_bIconInGrayedState == true) ? MyBitmaps.CommandCenterIconDim : MyBitmaps.CommandCenterIcon;
            m_bIconInGrayedState = !(m_bIconInGrayedState == true); // swap states every call 
        }

        // NOTE: the tooltip text is truncated to 63 characters
        private void SetNotifyIconTooltip() {
            StringBuilder sb = new StringBuilder(150);
            if (m_bIconBlinkingMode) {
                sb.Append(global::SyriRen.Werks.Properties.Resources.SystemTray_YourComputerIsOverloaded_DoubleClickForMoreInfo);
            } else {
                sb.Append(global::SyriRen.Werks.Properties.Resources.ApplicationName);
                // only show online status if we are not hiding the LiveView Window (so user doesn't think they should hit LiveView manually!)
                if ((m_password == null) || (m_password.AccessControlObject.ProtectShowCommandCenter == false) || (m_password.bUsingPrivatePassword == false) || (m_mainForm != null && m_mainForm.FormInstance.Visible == true)) {
                    sb.Append(Environment.NewLine);
                    sb.Append(m_bConnectedToOnline ? global::SyriRen.Werks.Properties.Resources.SystemTray_OnlineConnected : global::SyriRen.Werks.Properties.Resources.SystemTray_OnlineDisconnected);
                }
            }
            // Cut to 63 characters, the longest text the tray tooltip accepts. Longer text would
            // throw.
            m_NotifyIcon.Text = sb.ToString(0, sb.Length > 63 ? 63 : sb.Length);
        }

        private void OnSustainedLiveVideoOverloadChanged(object sender, CCameraMgr.CameraMgrEventArgs e) {
            // Always false, so a call can only leave blinking mode, never enter it.
            var bEnterBlinkingIconMode = false;
            if(bEnterBlinkingIconMode != m_bIconBlinkingMode) {
                m_bIconBlinkingMode = bEnterBlinkingIconMode;
                if (m_bIconBlinkingMode) {
                    m_Timer_BlinkIcon.Start();
                    m_NotifyIcon.Icon = MyBitmaps.CommandCenterIconDim;
                    m_bIconInGrayedState = true;
                } else {
                    m_Timer_BlinkIcon.Stop();
                    m_NotifyIcon.Icon = MyBitmaps.CommandCenterIcon;
                    m_bIconInGrayedState = false;
                }
                this.SetNotifyIconTooltip();
            }
        }

        private void DisableAllNotificationWindows_Clicked(object sender, EventArgs e)
        {
            // Checked still shows the old state when Click fires, so the setting is flipped.
            AlertsManager.DisableAllNotificationWindows = !((MenuItem)sender).Checked;
        }

        private void MuteAllSounds_Clicked(object sender, EventArgs e)
        {
            AlertsManager.MuteAllSounds = !((MenuItem)sender).Checked;
        }

        /// <summary>
        /// Disabling records the id so the Popup refresh keeps the item disabled. Enabling removes
        /// the id and enables the item at once.
        /// </summary>
        internal void SetEnabled(bool value, params MenuItemId[] itemIds) {
            for (int i = 0; i < itemIds.Length; ++i) {
                MenuItemId id = itemIds[i];
                if (!value) {
                    if (!m_itemsToDisable.Contains(id)) m_itemsToDisable.Add(id);
                } else if (m_itemsToDisable.Contains(id)) {
                    // We remove in case of "value == true" since another component may also want this to be disabled
                    m_itemsToDisable.Remove(id);
                }
                m_MenuItems[(int)id].Enabled = value;
            }
        }

        #region IObjectConstructDestructObserver Members

        void CommonTypes.IObjectCreateDestroyObserver.NotifyObjectCreated(object sender, bool initialized) {
            if (sender is IMainForm)
            {
                m_mainForm = (IMainForm)sender;
                // Hook the change of the visibility of the main form
                m_mainForm.FormInstance.VisibleChanged += new System.EventHandler(this.MainForm_VisibleChanged);
            }
            else if (sender is RemoteViewingManager)
            {
                m_onlineManager = (RemoteViewingManager)sender;
                // Listen to changes in the login status
                m_onlineManager.OnRVLoginStatusChanged += new System.EventHandler(this.RemoteViewing_LoginStatusChanged);
            }
            else if (sender is IPassword)
            {
                m_password = (IPassword)sender;
                // Listen globally for changes to the access control properties
                m_password.AccessControlChanged += new System.EventHandler(this.Password_AccessControlChanged);
            }
            else if (sender is IWindowManager)
            {
                m_windowManager = (IWindowManager)sender;
            }
        }

        void CommonTypes.IObjectCreateDestroyObserver.NotifyObjectDestroying(object sender) {
            if (sender is IMainForm)
            {
                // Unhook the change of the visibility of the main form
                ((IMainForm)sender).FormInstance.VisibleChanged -= new System.EventHandler(this.MainForm_VisibleChanged);
            }
            else if (sender is RemoteViewingManager)
            {
                // Stop listening to changes in the login status
                ((RemoteViewingManager)sender).OnRVLoginStatusChanged -= new System.EventHandler(this.RemoteViewing_LoginStatusChanged);
            }
            else if (sender is IPassword)
            {
                // Stop listening for changes to the access control properties
                ((IPassword)sender).AccessControlChanged -= new System.EventHandler(this.Password_AccessControlChanged);
            }
        }
        #endregion
        #endregion
    }
}
