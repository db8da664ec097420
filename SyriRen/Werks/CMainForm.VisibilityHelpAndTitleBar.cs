using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;

namespace SyriRen.Werks
{
    public partial class CMainForm
    {
        #region IMessageFilter Implementation
        public bool PreFilterMessage(ref Message m)
        {
            // Returning true stops the message from being dispatched any further.
            return ProcessKey(ref m);
        }
        #endregion

        #region IMainFormVisibilityController Implementation
        /// <summary>
        /// Exit and hide wait until the dialogs the main window has open are closed; the
        /// explanation lists them.
        /// </summary>
        public bool AllowExitOrHide(out string explanation)
        {
            explanation = string.Join(Environment.NewLine,
                                      OwnedForms.Where(form => form.Visible && form.Modal).Select(form => form.Text).ToArray());
            return explanation.Length == 0;
        }

        public void UserRequestedHide()
        {
            if (InvokeRequired)
            {
                // Invoke waits, so OwnedForms and the message box are only touched on the UI
                // thread.
                Invoke(new MethodInvoker(UserRequestedHide));
                return;
            }

            string reason;
            if (AllowExitOrHide(out reason))
            {
                // Only a user hide sets this flag; logout hides without it.
                m_userHidden = true;
                HideWerks();
            }
            else
            {
                MessageBox.Show(this, reason, Resources.CannotHideCommandCenter, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The window stays hidden from a confirmed logout until the next login shows it again.
        /// </summary>
        public bool UserRequestedLogout()
        {
            string reason;
            if (!AllowExitOrHide(out reason))
            {
                MessageBox.Show(this, reason, Resources.CommandCenterExitWarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // Logout sets no user-hidden flag, unlike a user hide.
            HideWerks();
            return true;
        }
        #endregion

        public void HideWerks()
        {
            if (InvokeRequired)
            {
                // BeginInvoke does not wait, so from another thread the window may still be
                // visible when this returns.
                BeginInvoke(new MethodInvoker(HideWerks));
                return;
            }
            Hide();
        }

        /// <summary>
        /// Special dialogs (new features, low disk space, updates, messages) are shown one at a
        /// time, and only once start-up and the first run wizard are over.
        /// </summary>
        public bool IsOkToShowSpecialDialog
        {
            get
            {
                // Every flag must be clear at once; any active dialog or wizard blocks the next
                // one.
                return m_bInitComplete && !m_bFirstRunWizardActive && !m_newFeatureInfoDialogActive
                       && !m_bLowDiskSpaceWarningActive && !m_bMessageNotifyFormActive && !m_bNonWindowsFirewallTestActive;
            }
        }

        public void UpdateUserSelectedLayout(ImageLayoutStyle layout)
        {
            m_controlsPanel.ImagesLayoutController.ImageLayout = layout;
        }

        public void RefreshPtz()
        {
            m_controlsPanel.PtzController.RefreshPtz();
        }

        #region Help
        /// <summary>
        /// The form whose help is shown; the main window when none is set.
        /// </summary>
        public Form FormForHelp
        {
            get { return m_FormForHelp; }
            set { m_FormForHelp = value; }
        }

        public void ShowLocalizedHelp()
        {
            // Without a help file configured nothing is shown.
            if (!string.IsNullOrEmpty(m_helpProvider.HelpNamespace))
            {
                // A disposed help form falls back to the main window, so a stale reference never
                // becomes the help owner.
                Form form = (m_FormForHelp != null && !m_FormForHelp.IsDisposed) ? m_FormForHelp : this;
                Help.ShowHelp(form, m_helpProvider.HelpNamespace);
            }
        }
        #endregion

        #region Video directory and SD card checks
        public bool IsVideoDirectoryValid
        {
            get { return m_isVideoDirectoryValid; }
            set
            {
                // Setting the same value does not redraw the error overlay.
                if (m_isVideoDirectoryValid != value)
                {
                    m_isVideoDirectoryValid = value;
                    SetImageErrorOverlay();
                }
            }
        }

        private void InitializeVideoDirectoryCheck()
        {
            // Subscribing before reading the value means a change in between still leaves the
            // current value in the field.
            G.VideoFileManager.IsRootVideoDirectoryValidChanged += VideoFileManager_IsRootVideoDirectoryValidChanged;
            m_isVideoDirectoryValid = G.VideoFileManager.IsRootVideoDirectoryValid;
            SetImageErrorOverlay();
        }

        private void UninitializeVideoDirectoryCheck()
        {
            G.VideoFileManager.IsRootVideoDirectoryValidChanged -= VideoFileManager_IsRootVideoDirectoryValidChanged;
        }

        private void VideoFileManager_IsRootVideoDirectoryValidChanged(object sender, EventArgs e)
        {
            IsVideoDirectoryValid = G.VideoFileManager.IsRootVideoDirectoryValid;
        }

        private void VideoFileManager_RootVideoDirectoryChanged(object sender, DirectoryChangedEventArgs e)
        {
            IsVideoDirectoryValid = G.VideoFileManager.IsRootVideoDirectoryValid;
            if (m_DvssMode == DvssModes.Search)
            {
                m_controlsPanel.PlaybackController.ResetCalendarBoldDates();
            }
        }

        /// <summary>
        /// Cards start out ready; the camera manager reports when one is not.
        /// </summary>
        private void InitializeSDCardCheck()
        {
            G.CameraMgr.OnAnyCameraSDCardReadyChanged += CameraMgr_OnAnyCameraSDCardReadyChanged;
            // Nothing is read from the cards here; the flag only changes when the camera manager
            // raises its event.
            m_isSdCardReady = true;
            SetImageErrorOverlay();
        }

        private void UninitializeSDCardCheck()
        {
            G.CameraMgr.OnAnyCameraSDCardReadyChanged -= CameraMgr_OnAnyCameraSDCardReadyChanged;
        }
        #endregion

        #region Event handlers
        private void CameraMgr_OnAnyCameraNewSegmentCreated(object sender, CCamera.CameraEventArgs e)
        {
            if (m_DvssMode == DvssModes.Search)
            {
                m_controlsPanel.PlaybackController.ResetCalendarBoldDates();
            }
        }

        /// <summary>
        /// Moves playback and the time line to the chosen day, keeping the time of day.
        /// </summary>
        private void OnPlaybackCalendarDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            // FromFileTime and ToFileTime both work in local time. A cursor at 14:30 on 3 March
            // with 5 March picked gives 5 March 14:30.
            DateTime cursorTime = DateTime.FromFileTime(G.TimeLine.CursorTime);
            DateTime newTime = e.NewValue.Date + cursorTime.TimeOfDay;
            G.CameraMgr.Playback_SetToTime(newTime.ToFileTime());
            G.TimeLine.SetCursorTime(newTime);
        }

        private void OnSettingsActivated(object sender, EventArgs e)
        {
            try
            {
                G.Settings.ShowDialog();
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.WARN, "Exception in Settings: " + ex);
                // The error is logged and then rethrown unchanged, so callers still see it.
                throw;
            }
        }

        /// <summary>
        /// One image shows the selected camera's window in full view; the other layouts become
        /// the user's choice for the window manager.
        /// </summary>
        private void OnImageLayoutChanged(object sender, WindowsLayoutChangedEventArgs e)
        {
            if (e.NewValue == ImageLayoutStyle.OneImage)
            {
                // SelectedCameraNumber counts from 1 and window indices from 0, so camera 1 is
                // window 0. With no window for that camera the layout change does nothing here.
                IImageWindow window = G.WindowMgr.WindowIndex2Window(G.WindowMgr.SelectedCameraNumber - 1);
                // The full view is only toggled when it is off, since toggling while on would
                // leave full view instead.
                if (window != null && !G.WindowMgr.IsFullViewActivated())
                {
                    G.WindowMgr.ToggleFullView(window);
                }
            }
            else
            {
                // Full view is cleared before the new layout is stored, so the layout is not
                // applied on top of full view.
                G.WindowMgr.ClearFullViewMode();
                G.WindowMgr.UserSelectedLayout = e.NewValue;
            }
        }

        public void PostFirmwareUpdate_OnNonWindowsFirewallTestEvent(object sender, CFirewallTest.NonWindowsFirewallTestEventArgs e)
        {
            CFirewallTest firewallTest = (CFirewallTest)sender;
            // Unsubscribing first makes this handler run once per test. The sender must be a
            // CFirewallTest or the cast throws.
            firewallTest.OnNonWindowsFirewallTestEvent -= PostFirmwareUpdate_OnNonWindowsFirewallTestEvent;
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Firewall test after firmware update: {0}", e.EventType), false);
            if (e.EventType == CFirewallTest.NonWindowsFirewallTestEventArgs.EventTypes.Failed)
            {
                firewallTest.DisplayFirewallTestResultsForm();
            }
        }
        #endregion

        #region Hidden controls mode
        /// <summary>
        /// Hides the controls beside the images, or shows them again; the Restore button in the
        /// title bar shows while they are hidden.
        /// </summary>
        private void ToggleHiddenControlsMode()
        {
            // The Restore button is visible exactly while the panel is hidden.
            bool hide = m_controlsPanel.Visible;
            m_controlsPanel.Visible = !hide;
            m_Button_RestoreWerksGui.Visible = hide;
            // The images are laid out again to fit the space the panel leaves or takes.
            RefreshImagesLayout();
        }

        private void m_Button_RestoreWerksGui_Click(object sender, EventArgs e)
        {
            ToggleHiddenControlsMode();
        }
        #endregion

        #region Title bar
        private void m_Button_InfoButton_Click(object sender, EventArgs e)
        {
            ShowLocalizedHelp();
        }

        private void m_Button_Collapse_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void m_Button_FullScreen_Click(object sender, EventArgs e)
        {
            G.WindowMgr.ActiveWindowLayoutMode = WindowLayoutMode.FullScreen;
        }

        private void m_Button_Close_Click(object sender, EventArgs e)
        {
            G.SystemTray.ExitApplicationWithChecks();
        }

        /// <summary>
        /// Cuts the window's corners round with the given radius.
        /// </summary>
        private void SetupRoundRegion(int width, int height, int radius)
        {
            // For width 200, height 100 and radius 10 the diameter is 20 and the corner arcs sit
            // at (0,0), (180,0), (180,80) and (0,80). The radius should stay within half the
            // shorter side, or the arcs overlap.
            int diameter = 2 * radius;
            using (GraphicsPath path = new GraphicsPath())
            {
                // Start angles 180, 270, 0 and 90 trace the corners clockwise from top left, so
                // CloseFigure only has to join the last arc to the first.
                path.AddArc(0, 0, diameter, diameter, 180, 90);
                path.AddArc(width - diameter, 0, diameter, diameter, 270, 90);
                path.AddArc(width - diameter, height - diameter, diameter, diameter, 0, 90);
                path.AddArc(0, height - diameter, diameter, diameter, 90, 90);
                path.CloseFigure();
                Region = new Region(path);
            }
        }
        #endregion
    }
}
