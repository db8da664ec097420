/*
 * Partial class for the main application window, covering its setup, view-mode switching, minimise
 * and restore handling, a resize rubber band, time checking and some notice dialogs. The
 * constructor sets the initial state, subscribes to the title-bar buttons and the controls panel's
 * events, starts an NTP time check, and queues the watchdog setup on the thread pool. A mode
 * change first goes through a changing handler, which may demand a password and cancel. It then
 * goes through a changed handler, which may wait on video conversion before calling SetDvssMode.
 * Hiding or minimising pauses video, and restoring restarts the live graphs. While resizing, a
 * screen region is saved before an inverted border is drawn over it, and the saved pixels are
 * later pasted back. Events raised off the UI thread are re-posted with BeginInvoke before they
 * touch any controls.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using System.Reflection;
using System.Security.Cryptography;
using System.Globalization;
using System.Resources;
using System.Media;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Net.NetworkInformation;
using Syriren.Core;
using SyriRen.Controls;
using SyriRen.Interop;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.Settings;
using SyriRen.Werks.XMPP;
using SyriRen.Logging;
using Calbelia.Brarenia.DormeRa;

using System.Web;
using System.Linq;

using System.Runtime.CompilerServices;

using SyriRen.Werks.CommonTypes;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Concurrent;
using System.Runtime.Serialization.Formatters.Binary;
using SyriRen.Werks.Scheduler;
using System.IO.Compression;

namespace SyriRen.Werks
{
public partial class CMainForm : Form, IMainForm, IModalMessagesManager,
    ISynchronizeInvoke, IMessageFilter, IFRWStateController, IMainFormVisibilityController, IDvssController, IDvssUIController, IObjectCreateDestroyObserver
{
    /// <summary>
    /// Holds the create/destroy observers; the constructor registers the controls panel's PTZ
    /// controller here.
    /// </summary>
    private ObjectCreateDestroyObserversController m_observersController = new ObjectCreateDestroyObserversController();
    private DateTime m_lastTimeShown = DateTime.Now;
    private DateTime m_settingsFileLastSaveTime = DateTime.MinValue;
    private DateTime m_settingsFileLastSaveTimeOriginal = DateTime.MinValue;
    private DateTime m_dtTimeOfLastWebServerUpdate = new DateTime(2004, 1, 1);
    /// <summary>
    /// Lock object kept for serialising alert GUI updates; nothing in this class locks on it.
    /// </summary>
    private object m_Lock_UpdateAlertsGui = new object();

    public CMainForm() : base()
    {
        // Reading Handle here makes the window handle be created before InitializeComponent runs,
        // and its value is written to the log in hex.
        FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "MainForm handle 0x{0:x8}", Handle);
        DoubleBuffered = true;
        m_DateTimeFormatInfo = SyriRenCultureManager.FormatCulture.DateTimeFormat;
        // During splash-screen startup, each stage bumps the shared progress counter after reading
        // it, out of a total of 18 steps.
        if (G.bWantSplashScreen) { G.WerksSplashScreen.ChangeProgressText(Properties.Resources.SplashScreenMsg_InitMainForm); G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18); }
        m_NTPTimeChecker = new NTPTimeChecker();
        m_NTPTimeCheckInfo = new NTPTimeChecker.PcTimeCheckInfo();
        // The time check starts before the form's components exist, and its result arrives later
        // through NTPTimeChecker_OnPcTimeInfoReady.
        UpdateNTPTimeChecker();
        //initialize MainForm before it's being used.
        InitializeComponent();
        // MinimumSize is set only after InitializeComponent, so designer values cannot override
        // it.
        MinimumSize = new Size(C.MinimumFormWidth, C.MinimumFormHeight);

        m_titleBarLogo = Properties.Resources.TitleLogo;

        // Once registered, the PTZ controller is told when objects are created or destroyed.
        m_observersController.RegisterObserver<IPtzController>(m_controlsPanel.PtzController);

        m_controlsPanel.TimeUpdateEnabled = true;
        m_controlsPanel.SetDateTimeFormat(m_DateTimeFormatInfo);
        m_controlsPanel.UpdateDateTime(DateTime.Now, false);
        //Culture info is to be used to find appropriate helpfile
        m_helpProvider.HelpNamespace = SyriRenCultureManager.FindHelpFileFullPath();
        Icon = MyBitmaps.CommandCenterIcon;
        // Corners are rounded with radius 5; OnSizeChanged repeats this call because the region
        // has to match the current size.
        SetupRoundRegion(Width, Height, 5);
        Enabled = true;

        //set stuff

        m_Timer_Update.Enabled = false;
        // The update timer is left disabled with a one-second interval, so it does not run until
        // something else enables it.
        m_Timer_Update.Interval = 1000;
        m_s8TimerHoldoffCount = 5;
        m_u8TicksThisMinute = 0;

        // 255 lies outside the minute range 0–59, so this starting value matches no real minute.
        m_u8PreviousTimerMinute = 255;
        m_PersObj = PersObj.MainForm;
        m_u8InstanceNum = 1;
        m_bShowCloseWarning = true;
        m_bShowDiagnosticsTestWarning = true;
        m_Button_RestoreWerksGui.Hide();
        m_NetworkConnectionType = NetworkConnectionTypes.Undefined;
        m_Network_Password_Config = Network_Password_Configs.Undefined;
        // Network, password and view-mode settings all start as Undefined until settings or the
        // first-run wizard set them.
        m_DvssMode = DvssModes.Undefined;

        // The watchdog timer is created on a thread-pool thread, so the form's UI thread does not
        // own it.
        ThreadPool.QueueUserWorkItem(StartWatchdog);

        m_bNonWindowsFirewallTestActive = false;
        m_bInitComplete = false;
        m_bKeepHidden = false;

        m_userHidden = false;
        m_bRestartRequest = false;
        m_bRestartInProgress = false;
        m_bStartUpHidden = false;
        m_bStartUpFullscreen = false;
        
        m_bAdjustStreamResolution = true;
        m_bFirstRunWizardActive = false;
        m_bFirstRunWizardComplete = false;
        m_bExistingUser = false;
        
        m_displayNewFeatureInfo = true;
        m_newFeatureInfoDialogActive = false;
        
        m_bLowDiskSpaceWarningActive = false;
        
        m_bMessageNotifyFormActive = false;
        m_s32EmailVideoFrameDelay_Msec = 1500;

        m_preferredRenderer = "VMR7-CustomAllocatorPresenter";
        m_Tooltip_CamEnabledButton_Normal.ShowAlways = true;
        m_Tooltip_CamEnabledButton_CtrlKey.ShowAlways = true;
        m_RecordingQueueDepth = 2;
        m_PbRenderOverloadAction = PbRenderOverloadAction.KeyFrameOnly;

        // Title-bar buttons live on a separate control, so their clicks are wired here to this
        // form's handlers.
        TitlebarControls.m_Button_InfoButton.Click += m_Button_InfoButton_Click;
        TitlebarControls.m_Button_Collapse.Click += m_Button_Collapse_Click;
        TitlebarControls.m_Button_FullScreen.Click += m_Button_FullScreen_Click;
        TitlebarControls.m_Button_Close.Click += m_Button_Close_Click;
        
        m_controlsPanel.ImagesLayoutController.ImageLayoutChanged += OnImageLayoutChanged;
        // DvssModeChanging can veto a switch, and DvssModeChanged carries it out once it has been
        // accepted.
        m_controlsPanel.DvssController.DvssModeChanged += OnDvssModeChanged;
        m_controlsPanel.DvssController.DvssModeChanging += OnDvssModeChanging;

        m_controlsPanel.SettingsController.SettingsActivated += OnSettingsActivated;
        m_controlsPanel.SettingsController.AlertsSettingsActivated += OnAlertsActivated;
        m_bAttemptingUserRequestedShow = false;
    	// Manual alert arming waits five minutes after the exit delay starts.
    	m_AlertArmExitDelay = TimeSpan.FromMinutes(5.0);
	    m_bCountdownToManualAlertArmingActive = false;
    	m_bCountdownToEarlyEventFiringActive = false;
    	m_bAutoRestartEnabled = false;
        m_dtAutoRestartTime = new DateTime(2008, 1, 24, 3, 10, 0);
    }
        
    /// <summary>
    /// Handles the controls panel's pre-switch event. Moving into Search mode asks for the password
    /// only when playback is protected and a private password is in use. Any result other than
    /// CorrectPwd sets Cancel, and the mode stays as it was.
    /// </summary>
    void OnDvssModeChanging(object sender, DvssModeChangingEventArgs e)
    {
        //For restricting playback Mode
        if (e.NewValue == DvssModes.Search && G.Password.AccessControlObject.ProtectPlayback && G.Password.bUsingPrivatePassword)
        {
            CPassword.PwdAuthenticateResult result = G.Password.AuthenticatePassword(Properties.Resources.PasswordAuthenticationReason_EnterPlaybackMode, true);
            if (result != CPassword.PwdAuthenticateResult.CorrectPwd)
            {
                e.Cancel = true;
            }
        }
    }

    void OnDvssModeChanged(object sender, DvssModeChangedEventArgs e)
    {
        // Mode changes that arrive before initialisation completes are ignored, so startup code
        // decides the first mode itself.
        if (!m_bInitComplete)
            return;
        
        if (e.NewValue == DvssModes.LiveView)
        {
            using (new WaitCursor())
            {
                SetDvssMode(DvssModes.LiveView);
            }
        }
        else if (e.NewValue == DvssModes.Search)
        {
            // When switching to Search while active cameras are being converted, the conversion
            // progress is shown modally first, and the switch only goes ahead once conversion has
            // finished.
            using (new WaitCursor())
            {
	            if (G.bConvertingActiveCameras)
	            {
	                if (G.VideoConvertProgressForm != null)
	                {
	                    G.VideoConvertProgressForm.bDisplayForAllCameras = false;
	                    G.VideoConvertProgressForm.ShowDialog(this);
	                }
	                
	                // The progress form is shared with the all-cameras conversion. It is disposed
	                // and cleared under its lock only when that conversion is not still using it.
	                lock (G.VideoConvertProgressFormLock)
	                    if (G.VideoConvertProgressForm != null && !G.bConvertingAllCameras)
	                    {
	                        G.VideoConvertProgressForm.Dispose();
	                        G.VideoConvertProgressForm = null;
	                    }
	
	                // If conversion is still running after the dialog closes, the method returns
	                // and the form stays in its current mode.
	                if (G.bConvertingActiveCameras)
	                    return;
	            }
	            SetDvssMode(DvssModes.Search);
            }
        }
    }
    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        // While m_smallResizing is set, size changes skip the minimise/restore logic but still
        // reshape the rounded region.
        if (!m_smallResizing)
            HandleMinimizeMaximize();
        SetupRoundRegion(Width, Height, 5);
    }

    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);
        // Mono raises no SizeChanged when a minimised window is restored, only this message, so a
        // restore it finds after a handled minimise is handled here.
        if (m.Msg == WM_WINDOWPOSCHANGED && m_bHiddenOrMinimized && WindowState != FormWindowState.Minimized && Visible)
            HandleMinimizeMaximize();
    }

    /// <summary>
    /// Works out hidden versus shown from WindowState and Visible. If hiding is not allowed and the
    /// window was minimised, it is put back to Normal and the reason is shown. The exception is
    /// when showing is password protected with a non-default password, in which case the minimise
    /// stands. After initialisation, the first hide pauses video and each restore re-lays out the
    /// windows; in LiveView a restore also restarts the camera graphs.
    /// </summary>
    private void HandleMinimizeMaximize()
    {
        string reason;
        if (!(AllowExitOrHide(out reason)) && this.WindowState == FormWindowState.Minimized)
        {
            if (!G.Password.AccessControlObject.ProtectShowCommandCenter || G.Password.bPasswordIsDefault)
            {
                WindowState = FormWindowState.Normal;
                MessageBox.Show(this, reason, Properties.Resources.CannotHideCommandCenter,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        
        if (m_bInitComplete)
        {
            if (this.WindowState == FormWindowState.Minimized || !Visible)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Hiding or minimizing Commander", new object[] { }), false);
                // Setting this flag lets WndProc spot the matching restore on platforms that raise
                // no SizeChanged for it.
                m_bHiddenOrMinimized = true;
                TryPauseVideoStreaming();
            }
            else
            {
                m_bHiddenOrMinimized = false;
                G.WindowMgr.UpdateWindowsSizeAndLocation();
               
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Restoring Commander from being hidden or minimized", new object[] { }), false);
                if (m_DvssMode == DvssModes.LiveView)
                {
                    G.CameraMgr.Live_RestartAllCameraLiveGraphs();
                }
            }
        }
    }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            G.WerksEventLog.Write(LogLevel.Debug, "Showing the MainForm for the first time");

            // A form that started hidden and is now visible in LiveView restarts its camera
            // graphs, so live video starts playing once the form appears.
            if (StartUpHidden && Visible && m_DvssMode == DvssModes.LiveView)
            {
                G.CameraMgr.Live_RestartAllCameraLiveGraphs();
            }
        }

        /// <summary>
        /// Update the object
        /// </summary>
        public void UpdateNTPTimeChecker()
        {

            // Subscribes before starting the query so that a quick reply is not missed. The
            // handler removes one subscription each time it runs, so every call here is matched by
            // one notification.
            if (m_NTPTimeChecker != null)
            {
                m_NTPTimeChecker.OnPcTimeInfoReady += new NTPTimeChecker.PcTimeInfoEvent(NTPTimeChecker_OnPcTimeInfoReady);
                m_NTPTimeChecker.GetPcTimeInfo();
                m_dtTimeOfLastPcTimeCheck = DateTime.Now;
            }
        }

        /// <summary>
        /// Keeps e.info even when the check failed, so NTPTimeCheckInfo shows the last reply,
        /// whatever its result. Only a successful reply with non-null info writes the five detail
        /// lines to the event log.
        /// </summary>
        private void NTPTimeChecker_OnPcTimeInfoReady(Object sender, NTPTimeChecker.PcTimeInfoEventArgs e)
        {
            m_NTPTimeChecker.OnPcTimeInfoReady -= new NTPTimeChecker.PcTimeInfoEvent(NTPTimeChecker_OnPcTimeInfoReady);
            m_NTPTimeCheckInfo = e.info;
            if (e.bSuccess)
            {
                if (m_NTPTimeCheckInfo != null)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Time Info:  Local Time (NIST): {0}", m_NTPTimeCheckInfo.dtLocalTime_Nist), false);
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Time Info:  Local Time (PC): {0}", m_NTPTimeCheckInfo.dtLocalTime_PC), false);
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Time Info:  Current PC Time Error: {0}", m_NTPTimeCheckInfo.strPcTimeError_Invariant), false);
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Time Info:  PC Time Zone Offset: {0} minutes", m_NTPTimeCheckInfo.strPcTimeZoneOffset_Invariant), false);
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Time Info:  Time Server: {0}", m_NTPTimeCheckInfo.TimeServer), false);
                }
            }
            else
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Time Info:  Unable to connect to time server for PC time check"), false);
            }
        }

        public NTPTimeChecker.PcTimeCheckInfo NTPTimeCheckInfo
        {
            get { return m_NTPTimeCheckInfo; }
        }

        private void SetWindowMenu()
        {
            SyriRen.Interop.User32.ModifyStyle(Handle, SyriRen.Interop.User32.WindowStyle.WS_GROUP, SyriRen.Interop.User32.WindowStyle.WS_SYSMENU | SyriRen.Interop.User32.WindowStyle.WS_GROUP);
        }

        /// <summary>
        /// Runs on a thread-pool thread. SynchronizingObject is null, so Elapsed fires on a pool
        /// thread and not on the UI thread. With AutoReset false the timer fires once per start,
        /// and the interval is the configured timeout in seconds converted to milliseconds.
        /// </summary>
        private void StartWatchdog(object state)
        {
            m_Timer_Watchdog = new System.Timers.Timer();
            m_Timer_Watchdog.SynchronizingObject = null;
            m_Timer_Watchdog.Interval = C.s32WatchdogTimer_Timeout_Sec * 1000;
            m_Timer_Watchdog.AutoReset = false;
            m_Timer_Watchdog.Elapsed += Timer_Watchdog_Elapsed;
            Enable_Timer_Watchdog(true);
        }

        private int m_cursorCaptureCornerSize = 20;
        /// <summary>
        /// Screen and memory device contexts used by DrawImageOntoScreen; both must hold valid DCs
        /// before any resize drawing.
        /// </summary>
        private IntPtr m_screenDc = IntPtr.Zero;
        private IntPtr m_memoryDc = IntPtr.Zero;
        /// <summary>
        /// Calculate new bounds for main form based on cursor position and
        /// cursor move direction. Cursor position defines one of four form rectangle edge points,
        /// main form rectungle is formed movinf along direction defined by direction param
        /// </summary>
        /// <param name="direction">form resize direction, it's position of cursor pos in relation to main form rectangle.</param>
        /// <param name="cursorPos">cursor position in client coordinates of main form</param>
        /// <returns>new form bounds</returns>
        private Rectangle CalculateNewFormBounds
            (Scheduler.Position direction, Point cursorPos)
        {
            // Keeps the edge or corner opposite the cursor fixed and moves the rest to the cursor.
            // For example, with Left=100, Right=900 and the cursor at X=150 under Position.Left,
            // the result has X=150 and width 900−150=750, with the top and height unchanged. Any
            // other direction, None included, returns the current Bounds.
            Rectangle newBounds;
            int width , height;
            if (direction == SyriRen.Werks.Scheduler.Position.Left)
            {
                width = Right - cursorPos.X; height = Height;
                newBounds = new Rectangle(
                    new Point(cursorPos.X, Top),
                    new Size(width, height));
            }
            else if (direction == Scheduler.Position.LeftTop)
            {
                width = Right - cursorPos.X; height = Bottom - cursorPos.Y;
                newBounds = new Rectangle(cursorPos, new Size(width, height));
            }
            else if (direction == Scheduler.Position.LeftBottom)
            {
                width = Right - cursorPos.X; height = cursorPos.Y - Top;
                newBounds = new Rectangle(new Point(cursorPos.X, Top),
                    new Size(width, height));
            }
            else if (direction == Scheduler.Position.Right)
            {
                width = cursorPos.X - Left; height = Height;
                newBounds = new Rectangle(Location,
                    new Size(width, height));
            }
            else if (direction == Scheduler.Position.RightTop)
            {
                width = cursorPos.X - Left; height = Bottom - cursorPos.Y;
                newBounds = new Rectangle(new Point(Left, cursorPos.Y),
                    new Size(width, height));
            }
            else if (direction == Scheduler.Position.RightBottom)
            {
                width = cursorPos.X - Left; height = cursorPos.Y - Top;
                newBounds = new Rectangle(Location, new Size(width, height));
            }
            else if (direction == Scheduler.Position.Top)
            {
                width = Width; height = Bottom - cursorPos.Y;
                newBounds = new Rectangle(
                    new Point(Left, cursorPos.Y),
                    new Size(width, height));
            }
            else if (direction == Scheduler.Position.Bottom)
            {
                width = Width; height = cursorPos.Y - Top;
                newBounds = new Rectangle(Location,
                    new Size(width, height));
            }
            else
            {
                newBounds = Bounds;
            }
            return newBounds;
        }
        /// <summary>
        /// If necessary and possible pause video streaming
        /// </summary>
        /// <returns>true if streaming was paused</returns>
        private bool TryPauseVideoStreaming()
        {
            // LiveView stops live processing and keeps the last frame. Search pauses only while
            // playing forward, going to Paused_Fwd. In every other case nothing changes and the
            // result is false.
            bool result = false;
            if (m_controlsPanel.DvssController.DvssMode == DvssModes.LiveView)
            {
                G.CameraMgr.StopAllCameraLiveVideo(false); //Stop video processing and hold on to last image
                result = true;
            }
            else if (m_controlsPanel.DvssController.DvssMode == DvssModes.Search &&
                m_controlsPanel.PlaybackController.PlaybackState == PlaybackStates.Play_Fwd)
            {
                m_controlsPanel.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
                result = true;
            }
            return result;
        }
        /// <summary>
        /// If video streaming was stopped befor main form resize starting then streaming will be restored
        /// and video will continue to play after cursor will be released 
        /// or will be continued if streaming wasn't stopped.
        /// </summary>
        private void RestoreVideoStreaming()
        {
            // Does nothing unless the disabled flag is set, and clears it first so the restore
            // runs once. Every mode other than LiveView is sent back to forward play.
            if (m_videoStreamingDisabled)
            {	
                m_videoStreamingDisabled = false;

                if (m_controlsPanel.DvssController.DvssMode == DvssModes.LiveView)
                {
                    G.CameraMgr.Live_RestartAllCameraLiveGraphs();
                }
                else
                {
                    m_controlsPanel.PlaybackController.PlaybackState = PlaybackStates.Play_Fwd;
                }
            }
        }
        private void RestoreCursor()
        {
            // Releases mouse capture and clears the resize direction and shift, so later mouse
            // moves are no longer taken as a resize. The panel's clock updates are switched back
            // on.
            Capture = false;
            m_cursorMoveDirection = Scheduler.Position.None;
            m_cursorCaptureShiftSize = Size.Empty;
            Cursor = Cursors.Default;
            m_controlsPanel.TimeUpdateEnabled = true;
        }
        
        /// <summary>
        /// Pastes the pixels saved by DrawResizeRect back with restore set, so no outline is drawn.
        /// It then disposes the bitmap and reports whether there was anything to restore.
        /// </summary>
        private bool RestoreScreenImage()
        {
            bool restore = m_lastStoredScreenImage != null;
            if (restore)
            {
                bool restoreFlag = true;
                DrawImageOntoScreen(m_lastStoredScreenImage, m_lastStoredScreenImageLocation, CopyPixelOperation.SourceCopy, restoreFlag, /*unused!*/ 4);
                m_lastStoredScreenImage.Dispose();
                m_lastStoredScreenImage = null;
            }
            return restore;
        }
        /// <summary>
        /// Erases the previous rubber band before saving the new area, so each saved image holds
        /// clean screen pixels. It then draws the outline and re-blits the inside of the area from
        /// that saved image.
        /// </summary>
        private void DrawResizeRect(Rectangle screenArea)
        {
            RestoreScreenImage();
            m_lastStoredScreenImageLocation = screenArea.Location;
            m_lastStoredScreenImage = new Bitmap(screenArea.Width, screenArea.Height,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(m_lastStoredScreenImage))
            {
                g.CopyFromScreen(screenArea.Location, Point.Empty,
                    screenArea.Size, CopyPixelOperation.SourceCopy);
            }
            DrawImageOntoScreen(m_lastStoredScreenImage, screenArea.Location, CopyPixelOperation.SourceCopy, false, 4);
        }

        private void DrawImageOntoScreen(Bitmap image, Point location,
            CopyPixelOperation opCode = CopyPixelOperation.SourceCopy,
            bool restore = false, Int32 outLineWidth = 4)
        {
            //note: this method draws outline rectangle around given image and then
            // draws image incide the border, border width defines inner rect shift size
            IntPtr hImageGDI = IntPtr.Zero;
            IntPtr old_hbitmap = IntPtr.Zero;
            try
            {
                // GetHbitmap creates a separate GDI bitmap, which has to be freed with
                // DeleteObject; the finally block does this.
                hImageGDI = image.GetHbitmap();
                old_hbitmap = Gdi32.SelectObject(m_memoryDc, hImageGDI);

                Point imageSourcePoint = Point.Empty;
                Rectangle drawRect = new Rectangle(location, image.Size);
                // When not restoring, the border is inverted on screen and then both the target
                // rectangle and the source point move inward by the outline width. Only the inside
                // is copied over, so the inverted frame stays visible. For example, a 100×50 area
                // with width 4 copies 92×42 pixels starting at source (4,4).
                if (!restore)
                {
                    DrawOutline(m_screenDc, drawRect, outLineWidth);
                    drawRect.Inflate(-outLineWidth, -outLineWidth);
                    imageSourcePoint.Offset(outLineWidth, outLineWidth);
                }

                Gdi32.BitBlt(m_screenDc, drawRect.X, drawRect.Y,
                    drawRect.Width, drawRect.Height, m_memoryDc,
                    imageSourcePoint.X, imageSourcePoint.Y, opCode);
            }
            finally
            {
                // The DC's previous bitmap is selected back before the temporary one is deleted,
                // because a bitmap still selected into a DC cannot be deleted.
                Gdi32.SelectObject(m_memoryDc, old_hbitmap);
                if (hImageGDI != IntPtr.Zero)
                {
                    Gdi32.DeleteObject(hImageGDI);
                }
            }
        }
        /// <summary>
        /// Inverts four strips with DestinationInvert and no source DC. For a 100×50 area at the
        /// origin with width 4, the inner rectangle is (4,4,92,42). The strips are the top rows 0–3
        /// at full width, the left and right columns 0–3 and 96–99 over rows 4–45, and the bottom
        /// rows 46–49 at full width. No pixel is inverted twice.
        /// </summary>
        private void DrawOutline(IntPtr targetDC, Rectangle dstArea,
            int outLineWidth)
        {
            Rectangle drawOutlineRect = dstArea;
            Rectangle innerRect = Rectangle.Inflate(drawOutlineRect,
                -outLineWidth, -outLineWidth);

            Gdi32.BitBlt(targetDC, drawOutlineRect.X, drawOutlineRect.Y,
                drawOutlineRect.Width, outLineWidth, IntPtr.Zero, 0, 0,
                CopyPixelOperation.DestinationInvert);

            Gdi32.BitBlt(targetDC, drawOutlineRect.X, innerRect.Y,
                outLineWidth, innerRect.Height, IntPtr.Zero, 0, 0,
                CopyPixelOperation.DestinationInvert);

            Gdi32.BitBlt(targetDC, innerRect.Right, innerRect.Top,
                outLineWidth, innerRect.Height, IntPtr.Zero, 0, 0,
                CopyPixelOperation.DestinationInvert);

            Gdi32.BitBlt(targetDC, drawOutlineRect.X, innerRect.Bottom,
                drawOutlineRect.Width, outLineWidth, IntPtr.Zero, 0, 0,
                CopyPixelOperation.DestinationInvert);
        }

        private void RefreshImagesLayout()
        {
            G.WindowMgr.UpdateWindowsSizeAndLocation();
        }
       
        protected override void Dispose(bool disposing)
        {
            // Clean up any resources being used.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            // After the base dispose, the whole process is killed at once, so code that would run
            // later on any thread does not run.
            Process thisProcess = Process.GetCurrentProcess();
            if (thisProcess != null)
            {
                // Force any remaining threads to exit.
                thisProcess.Kill();
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // CreateParams is read when the window handle is created, so this class style only
                // applies to handles created after that.
                CreateParams styles = base.CreateParams;
                styles.ClassStyle |= CS_DROPSHADOW; // adding a drop shadow to the form
                return styles;
            }
        }

        public double FFPlaybackRate
        {
            get { return m_controlsPanel.PlaybackController.PlaybackRate; }
        }

        #region IMainForm Members

        public event ModeChangeEvent_Phase1 OnDvssModeChanged_Phase1;
        public event ModeChangeEvent_Phase2 OnDvssModeChanged_Phase2;
        public event EventHandler FirstRunWizardCompleteChanged;
        public event EventHandler FirstRunWizardActiveChanged;

        #endregion

        #region Private Members

        private void TimeLine_OnCursorTimeChange (object sender, EventArgs e)
        {
            // Timeline events can come from other threads, so the call is re-posted to the UI
            // thread and the handler runs again there.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(TimeLine_OnCursorTimeChange), sender, e);
            }
            else
            {
                // Time accurate to local time zone
                DateTime dt = DateTime.FromFileTime(G.TimeLine.CursorTime);

                // CursorTime is treated as a Windows file time, and FromFileTime converts it to
                // local time before the panel and the bold dates in the calendar are updated.
                m_controlsPanel.UpdateDateTime(dt, true);
             
                m_controlsPanel.PlaybackController.UpdateCalendarBoldDates();
            }
        }

        #endregion

        
        public void DisplayVersion34NewFeatures()
        {
            // Shows the feature notice only to existing users, and only when special dialogs and
            // feature notices are both allowed. The do-not-show choice is not read afterwards.
            // Clearing IsOkToDisplayNewFeatureInfo blocks any later feature notice.
            if (bExistingUser && IsOkToShowSpecialDialog && IsOkToDisplayNewFeatureInfo)
            {
                bNewFeatureInfoDialogActive = true;
                Boolean bDoNotShow = false;
                CDoNotShowAgainDialog.CreateAndShowDialog(this,
                    SystemIcons.Information,
                    Properties.Resources.What_New_Feature_In_This_Version,
                    Properties.Resources.NewFeature_3dot4, false, ref bDoNotShow,
                    false, 0, false, string.Empty, Properties.Resources.OK);

                IsOkToDisplayNewFeatureInfo = false;
                bNewFeatureInfoDialogActive = false;
            }
        }

        public void DisplayScheduleAlertFeatureInfo()
        {
            // Also needs a remote-viewing user name and a logged-in status. If the user picks OK,
            // the Alerts settings page opens, and any exception from it is logged and not passed
            // on.
            if (bExistingUser && !string.IsNullOrEmpty(G.RemoteViewing.UserName) &&
                G.RemoteViewing.LoginStatus == SyriRen.Werks.XMPP.LoginStatus.LoggedIn &&
                IsOkToShowSpecialDialog && IsOkToDisplayNewFeatureInfo)
            {
                bNewFeatureInfoDialogActive = true;
                Boolean bDoNotShow = false;
                DialogResult dr = CDoNotShowAgainDialog.CreateAndShowDialog(this,
                    SystemIcons.Information,
                    Properties.Resources.What_New_Feature_In_This_Version,
                    Properties.Resources.Settings_AlertSettings_New_Schedule_Feature, false, ref bDoNotShow,
                    false, 0, false,
                    Properties.Resources.What_New_Feature_In_This_Version_Cancel_Button,
                    Properties.Resources.What_New_Feature_In_This_Version_Ok_Button);

                IsOkToDisplayNewFeatureInfo = false;
                bNewFeatureInfoDialogActive = false;

                if (dr == DialogResult.OK)
                {
                    try
                    {
                        G.Settings.ShowDialog(SettingsPageId.Alerts);
                    }
                    catch (Exception exception)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, "Exception in Settings: " + exception);
                    }
                }
            }
        }

        void VideoFileManager_LowAvailableFreeSpaceSinceQuotaChange(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(VideoFileManager_LowAvailableFreeSpaceSinceQuotaChange), sender, e);
            }
            else
            {
                // Skipped while every camera is being converted. Otherwise the warning still
                // appears when the directory is invalid or DriveInfo fails, showing zero free
                // space and "(invalid)" for the drive.
                if (!G.bConvertingAllCameras)
                {
                    long availableFreeSpace = 0;
                    string driveLetter = "(invalid)";

                    if (G.VideoFileManager.IsRootVideoDirectoryValid)
                    {
                        try
                        {
                            DriveInfo driveInfo = new DriveInfo(G.VideoFileManager.RootVideoDirectory);
                            availableFreeSpace = driveInfo.AvailableFreeSpace;
                            driveLetter = driveInfo.Name;
                        }
                        catch (Exception ex)
                        {
                            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} trying to determine available free space and drive letter:\r\n{1}", MethodBase.GetCurrentMethod().Name, ex));
                            // Suppress exception
                        }
                    }

                    if (IsOkToShowSpecialDialog)
                    {
                        // The flag is set only for the time the modal box is open, so other code
                        // can see that this warning is showing.
                        bLowDiskSpaceWarningActive = true;
                        string messageBoxMsg = String.Format(CultureInfo.CurrentCulture, Properties.Resources.VideoFileManager_VideoDriveRunningLowOnFreeDiskSpace, new object[] { driveLetter, Shlwapi.StrFormatByteSize(availableFreeSpace), Shlwapi.StrFormatByteSize(G.VideoFileManager.DiskQuotaBytes) });
                        DialogResult dr = this.ShowModalMessageBox(messageBoxMsg, Properties.Resources.VideoFileManager_LowDiskSpaceWarning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                 
                        bLowDiskSpaceWarningActive = false;

                        // OK opens the computer storage settings page. An exception from it is
                        // logged and then dropped.
                        if (dr == DialogResult.OK)
                        {												
						    try
						    {
							    G.Settings.ShowDialog(SettingsPageId.ComputerStorage);
						    }
						    catch (Exception exception)
						    {
							    G.WerksEventLog.Write(LogLevel.Error, "Exception in Settings: " + exception);
						    }
						}
                    }
                }
            }
        }
    }
}
