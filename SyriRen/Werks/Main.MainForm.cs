/*
 * A borderless main window (no border, no control box) that lays out its title bar, video area,
 * timeline and controls panel in InitializeComponent and then does its own moving and resizing.
 * Pressing on the title panel records the cursor-to-corner offset, moves follow the cursor, and
 * release or leave ends the drag and shrinks the form if it landed on a smaller monitor. Pressing
 * in the margin around m_rootLayout picks an edge or corner with GetResizeCursor, captures the
 * mouse and opens device contexts. Each move computes bounds through ProcessNewBounds and hands
 * changed rectangles to DrawResizeRect, and FinishResizing applies the final bounds and releases
 * what the press acquired. m_smallResizing, m_cursorMoveDirection, m_cursorCaptureShiftSize and
 * m_lastAcceptedFormBounds carry state from press through moves to release.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Controls;

namespace SyriRen.Werks
{
    /// <summary>
    /// Provides the primary user interface for Alert Commander.
    /// </summary>
    public partial class CMainForm : Form, IMainForm, IModalMessagesManager, System.ComponentModel.ISynchronizeInvoke, IMessageFilter, IFRWStateController, IMainFormVisibilityController, IDvssController, IDvssUIController, IObjectCreateDestroyObserver
    {
        #region WinApis
        private const int CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// Win32 window-message identifiers and hit-test results, with the values defined by the
        /// Windows API headers.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        private const int WM_NCLBUTTONDBLCLK = 0x00A3;
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int WM_INITMENUPOPUP = 0x0117;
        private const int WM_APPCOMMAND = 0x0319;

        private const int HTCLIENT = 1;
        private const int HTCAPTION = 2;

        /// <summary>
        /// Win32 menu-item flags: MF_BYCOMMAND or MF_BYPOSITION selects how an item is identified,
        /// and the enabled, grayed and disabled flags set its state.
        /// </summary>
        private const int MF_BYCOMMAND = 0x00000000;
        private const int MF_BYPOSITION = 0x00000400;
        private const int MF_ENABLED = 0x00000000;
        private const int MF_GRAYED = 0x00000001;
        private const int MF_DISABLED = 0x00000002;

        #endregion WinApis

        #region Component designer variables
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion Component designer variables

        #region Private data members
        /// <summary>
        /// Set up in InitializeComponent with AutoReset false and a 1000 ms interval, so Elapsed
        /// fires once per Start, and SynchronizingObject is this form, so the handler runs on the
        /// UI thread.
        /// </summary>
        private System.Timers.Timer m_Timer_Update;
        private Controls.GarlanixToolTip m_ToolTip;
        private System.Windows.Forms.Panel m_Button_RestoreWerksGui;
        /// <summary>
        /// ENDSESSION_LOGOFF is the Win32 lParam bit on WM_QUERYENDSESSION and WM_ENDSESSION that
        /// marks a user logoff rather than a shutdown.
        /// </summary>
        protected const uint ENDSESSION_LOGOFF = 0x80000000;
        protected const int WM_QUERYENDSESSION = 0x0011;
        protected const int WM_ENDSESSION = 0x0016;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private System.Windows.Forms.ToolTip m_Tooltip_CamEnabledButton_Normal;
        private System.Windows.Forms.ToolTip m_Tooltip_CamEnabledButton_CtrlKey;
        private System.Timers.Timer m_Timer_Watchdog;
        private byte m_u8TicksThisMinute;
        private byte m_u8PreviousTimerMinute;
        private System.Windows.Forms.HelpProvider m_helpProvider;
        private bool m_bShowCloseWarning;
        private bool m_bShowDiagnosticsTestWarning;
        private System.Windows.Forms.ToolTip m_Tooltip_Balloon;
        private DvssModes m_DvssMode = DvssModes.Undefined;
        private bool m_bInitComplete;
        private bool m_bKeepHidden; 
        private bool m_userHidden;
        private bool m_bRestartRequest;
        private bool m_bRestartInProgress;
        private bool m_bStartUpHidden;
        private bool m_bStartUpFullscreen;
        private bool m_bAdjustStreamResolution = false;
        private bool m_bFirstRunWizardActive;
        private bool m_newFeatureInfoDialogActive;
        private bool m_bLowDiskSpaceWarningActive;
        private bool m_bMessageNotifyFormActive;
        private int m_s32EmailVideoFrameDelay_Msec;
        private string m_preferredRenderer = "";

        private NetworkConnectionTypes m_NetworkConnectionType;

        private Network_Password_Configs m_Network_Password_Config;

        private TitlebarControls TitlebarControls;
        private System.Windows.Forms.Panel m_titleBarPanel;

        // ========================= Screen Layout ==============================
        ///                             FormLayout 
        ///      ------------------------------------------------
        ///     |      Title Bar                                 |
        ///      ------------------------------------------------
        /// 
        ///           -> m_rootLayout ------------------------------
        ///              ---------------------------------------
        ///             |      m_mainAreaLayout                 |
        ///             |             --------------------------|
        ///             |     m_controlsPanel                   |
        ///             |-------------------------------------- |
        ///             |     m_splitContainer                  |
        ///             |------------------------------------------------
        ///             |     VideoWindowContainer                       |  
        ///             |                                      ----------|
        ///             |                                     |          |
        ///              -------------------------------------|          |
        ///                                                   | TimeLine |
        ///                                                    ----------|
        ///                 -> m_timeLineArea

        private System.Windows.Forms.ToolTip m_Tooltip_CamEnabledButton_Disabled;
        private System.Windows.Forms.TableLayoutPanel m_mainAreaLayout;
        private ControlsPanel m_controlsPanel;
        private System.Windows.Forms.TableLayoutPanel m_rootLayout;
        private System.Windows.Forms.SplitContainer m_splitContainer;
        
        private System.Windows.Forms.Panel VideoWindowContainer;
        private Controls.LogoPanel m_timeLineArea;
        private System.Drawing.Image m_titleBarLogo;

        private string m_lastScreenName = "";
        private Rectangle m_lastScreenBounds = new Rectangle();

        private bool m_bFirstRunWizardComplete;
        
        // Resizing from Form edges
        private bool m_dragEnter = false;
        /// <summary>
        /// Offset from the cursor to the form's top-left corner in screen coordinates, captured on
        /// a title-bar press so the form keeps the same grip point while dragged.
        /// </summary>
        private Size m_dragShift = Size.Empty;

        /// <summary>
        /// True from OnMouseDown until FinishResizing; it switches OnMouseMove between resizing the
        /// form and only updating the cursor shape.
        /// </summary>
        private bool m_smallResizing = false;

        /// <summary>
        /// Bounds most recently passed to DrawResizeRect; OnMouseDown seeds it with the current
        /// Bounds so unchanged positions are not redrawn.
        /// </summary>
        private Rectangle m_lastAcceptedFormBounds;

        private bool m_bExistingUser;
        /// <summary>
        /// Reset to false on each press and set to the result of TryPauseVideoStreaming on the
        /// first move of a resize.
        /// </summary>
        private bool m_videoStreamingDisabled = false;
        private bool m_bHiddenOrMinimized = false;
        private Bitmap m_lastStoredScreenImage;
        private Point m_lastStoredScreenImageLocation;
        /// <summary>
        /// Edge or corner chosen at press time; None when the press was outside every resize band.
        /// </summary>
        private Scheduler.Position m_cursorMoveDirection = Scheduler.Position.None;
        /// <summary>
        /// Added to the cursor position so the computed point sits on the dragged edge rather than
        /// on the cursor.
        /// </summary>
        private Size m_cursorCaptureShiftSize;

        public ushort m_RecordingQueueDepth;
        private bool m_displayNewFeatureInfo;

        private bool m_bNonWindowsFirewallTestActive;

        private PbRenderOverloadAction m_PbRenderOverloadAction;
        /// <summary>
        /// True is we are attempting to show werks in a visible state on purpose (IE, not a background event);
        /// </summary>
        private bool m_bAttemptingUserRequestedShow;
        private sbyte m_s8TimerHoldoffCount;
        private NTPTimeChecker m_NTPTimeChecker;
        private NTPTimeChecker.PcTimeCheckInfo m_NTPTimeCheckInfo;
        private DateTime m_dtTimeOfLastPcTimeCheck;
        private TimeSpan m_AlertArmExitDelay;
        private DateTime m_dtCountdownArmTime;
        private bool m_bCountdownToManualAlertArmingActive;
        private bool m_bCountdownToEarlyEventFiringActive;
        private System.Globalization.DateTimeFormatInfo m_DateTimeFormatInfo;
        private DateTime m_dtAutoRestartTime;
        private bool m_bAutoRestartEnabled;
        private System.Threading.Timer m_timer_AutoRestart;

        private bool m_isSdCardReady;
        private bool m_isVideoDirectoryValid;
        private bool m_allowCredentialsPrompt;
        private bool m_handledFullScreenStartupMode;

        private System.Windows.Forms.Form m_FormForHelp;
        private PersObj m_PersObj;
        private byte m_u8InstanceNum;
        private string m_settingsFileLastSaveTimeString;
        private string m_settingsFileLastSaveTimeStringOriginal;
        private string m_settingsFileTimeZoneName;
        private string m_settingsFileTimeZoneNameOriginal;
        private bool m_savingState;
        private bool m_bHideModelessDialog;
        private ILoginManager m_loginLogoutManager;
        #endregion Private data members

        #region Private functions

        #region Main Form UI

        /// <summary>
        /// InitializeComponent - Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( CMainForm ) );
            this.m_Timer_Update = new System.Timers.Timer();
            this.m_Button_RestoreWerksGui = new System.Windows.Forms.Panel();
            this.m_helpProvider = new System.Windows.Forms.HelpProvider();
            this.m_titleBarPanel = new System.Windows.Forms.Panel();
            this.TitlebarControls = new SyriRen.Werks.Controls.TitlebarControls();
            this.m_mainAreaLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_controlsPanel = new SyriRen.Werks.Controls.ControlsPanel();
            this.m_splitContainer = new System.Windows.Forms.SplitContainer();
            this.VideoWindowContainer = new System.Windows.Forms.Panel();
            this.m_timeLineArea = new SyriRen.Werks.Controls.LogoPanel();
            this.m_rootLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_Tooltip_CamEnabledButton_Normal = new System.Windows.Forms.ToolTip( this.components );
            this.m_Tooltip_CamEnabledButton_CtrlKey = new System.Windows.Forms.ToolTip( this.components );
            this.m_Tooltip_CamEnabledButton_Disabled = new System.Windows.Forms.ToolTip( this.components );
            this.m_Tooltip_Balloon = new System.Windows.Forms.ToolTip( this.components );
            this.m_ToolTip = new SyriRen.Werks.Controls.GarlanixToolTip( this.components );
            ((System.ComponentModel.ISupportInitialize)(this.m_Timer_Update)).BeginInit();
            this.m_titleBarPanel.SuspendLayout();
            this.m_mainAreaLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).BeginInit();
            this.m_splitContainer.Panel1.SuspendLayout();
            this.m_splitContainer.Panel2.SuspendLayout();
            this.m_splitContainer.SuspendLayout();
            this.m_rootLayout.SuspendLayout();
            this.SuspendLayout();
            this.m_Timer_Update.AutoReset = false;
            this.m_Timer_Update.Interval = 1000;
            this.m_Timer_Update.SynchronizingObject = this;
            this.m_Timer_Update.Elapsed += new System.Timers.ElapsedEventHandler( this.Timer_Update_Elapsed );
            // 
            // m_Button_RestoreWerksGui
            // 
            resources.ApplyResources( this.m_Button_RestoreWerksGui, "m_Button_RestoreWerksGui" );
            this.m_Button_RestoreWerksGui.BackColor = System.Drawing.Color.Black;
            this.m_Button_RestoreWerksGui.Name = "m_Button_RestoreWerksGui";
            this.m_helpProvider.SetShowHelp( this.m_Button_RestoreWerksGui, ((bool)(resources.GetObject( "m_Button_RestoreWerksGui.ShowHelp" ))) );
            this.m_ToolTip.SetToolTip( this.m_Button_RestoreWerksGui, resources.GetString( "m_Button_RestoreWerksGui.ToolTip" ) );
            this.m_Button_RestoreWerksGui.Click += new System.EventHandler( this.m_Button_RestoreWerksGui_Click );
            // 
            // m_helpProvider
            // 
            resources.ApplyResources( this.m_helpProvider, "m_helpProvider" );
            // 
            // m_titleBarPanel
            // 
            this.m_titleBarPanel.Controls.Add( this.TitlebarControls );
            this.m_titleBarPanel.Controls.Add( this.m_Button_RestoreWerksGui );
            resources.ApplyResources( this.m_titleBarPanel, "m_titleBarPanel" );
            this.m_titleBarPanel.Name = "m_titleBarPanel";
            this.m_helpProvider.SetShowHelp( this.m_titleBarPanel, ((bool)(resources.GetObject( "m_titleBarPanel.ShowHelp" ))) );
            this.m_titleBarPanel.Paint += new System.Windows.Forms.PaintEventHandler( this.OnTitleBarPaint );
            this.m_titleBarPanel.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnTitleMouseDown );
            this.m_titleBarPanel.MouseLeave += new System.EventHandler( this.OnTitleMouseLeave );
            this.m_titleBarPanel.MouseMove += new System.Windows.Forms.MouseEventHandler( this.OnTitleMouseMove );
            this.m_titleBarPanel.MouseUp += new System.Windows.Forms.MouseEventHandler( this.OnTitleMouseUp );
            // 
            // TitlebarControls
            // 
            resources.ApplyResources( this.TitlebarControls, "TitlebarControls" );
            this.TitlebarControls.BackColor = System.Drawing.Color.Transparent;
            this.TitlebarControls.ButtonFont = new System.Drawing.Font( "Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.TitlebarControls.Name = "TitlebarControls";
            this.m_helpProvider.SetShowHelp( this.TitlebarControls, ((bool)(resources.GetObject("TitlebarControls.ShowHelp"))) );

            // 
            // m_mainAreaLayout
            // 
            resources.ApplyResources( this.m_mainAreaLayout, "m_mainAreaLayout" );
            this.m_mainAreaLayout.BackColor = System.Drawing.Color.FromArgb( ((int)(((byte)(35)))), ((int)(((byte)(31)))), ((int)(((byte)(32)))) );
            this.m_mainAreaLayout.Controls.Add( this.m_controlsPanel, 1, 0 );
            this.m_mainAreaLayout.Controls.Add( this.m_splitContainer, 0, 0 );
            this.m_mainAreaLayout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
            this.m_mainAreaLayout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 286F ) );
            this.m_mainAreaLayout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.m_mainAreaLayout.Name = "m_mainAreaLayout";
            this.m_helpProvider.SetShowHelp( this.m_mainAreaLayout, ((bool)(resources.GetObject( "m_mainAreaLayout.ShowHelp" ))) );
            // 
            // m_controlsPanel
            // 
            resources.ApplyResources( this.m_controlsPanel, "m_controlsPanel" );
            this.m_controlsPanel.Name = "m_controlsPanel";
            this.m_helpProvider.SetShowHelp( this.m_controlsPanel, ((bool)(resources.GetObject( "m_controlsPanel.ShowHelp" ))) );
            this.m_controlsPanel.TimeUpdateEnabled = false;
            
            // 
            // m_splitContainer
            // 
            this.m_splitContainer.BackColor = System.Drawing.Color.FromArgb( ((int)(((byte)(239)))), ((int)(((byte)(240)))), ((int)(((byte)(240))))); 
            resources.ApplyResources( this.m_splitContainer, "m_splitContainer" );
            // Set Video area on the Top (area 1)
            // Set TimeLine Area on the bottom (area 2).
            this.m_splitContainer.FixedPanel = FixedPanel.Panel2;
            this.m_splitContainer.Name = "m_splitContainer";

            // 
            // m_splitContainer.Panel1 
            // 
            this.m_splitContainer.Panel1.Controls.Add( this.VideoWindowContainer );

            // 
            // m_splitContainer.Panel2
            // 
            this.m_splitContainer.Panel2.Controls.Add( this.m_timeLineArea );

            // Events.
            this.m_splitContainer.SplitterMoving += new System.Windows.Forms.SplitterCancelEventHandler( this.OnTimeLineSplitterMoving );
            this.m_splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler( this.OnTimeLineSplitterMoved );
            // 
            // VideoWindowContainer
            // 
            VideoWindowContainer.BackColor = System.Drawing.Color.FromArgb( ((int)(((byte)(243)))), ((int)(((byte)(243)))), ((int)(((byte)(243)))) );
            resources.ApplyResources( this.VideoWindowContainer, "VideoWindowContainer" );
            this.VideoWindowContainer.Name = "VideoWindowContainer";
            this.m_helpProvider.SetShowHelp( this.VideoWindowContainer, ((bool)(resources.GetObject( "VideoWindowContainer.ShowHelp" ))) );
            // 
            // m_timeLineArea
            // 
            this.m_timeLineArea.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources( this.m_timeLineArea, "m_timeLineArea" );
            this.m_timeLineArea.Name = "m_timeLineArea";
            this.m_helpProvider.SetShowHelp( this.m_timeLineArea, ((bool)(resources.GetObject( "m_timeLineArea.ShowHelp" ))) );
            // 
            // m_rootLayout
            // 
            resources.ApplyResources( this.m_rootLayout, "m_rootLayout" );
            this.m_rootLayout.Controls.Add( this.m_titleBarPanel, 0, 0 );
            this.m_rootLayout.Controls.Add( this.m_mainAreaLayout, 0, 1 );
            this.m_rootLayout.Name = "m_rootLayout";
            this.m_helpProvider.SetShowHelp( this.m_rootLayout, ((bool)(resources.GetObject( "m_rootLayout.ShowHelp" ))) );
            // 
            // m_Tooltip_CamEnabledButton_Disabled
            // 
            this.m_Tooltip_CamEnabledButton_Disabled.AutoPopDelay = 5000;
            this.m_Tooltip_CamEnabledButton_Disabled.InitialDelay = 0;
            this.m_Tooltip_CamEnabledButton_Disabled.IsBalloon = true;
            this.m_Tooltip_CamEnabledButton_Disabled.ReshowDelay = 100;
            this.m_Tooltip_CamEnabledButton_Disabled.ShowAlways = true;
            this.m_Tooltip_CamEnabledButton_Disabled.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Warning;
            this.m_Tooltip_CamEnabledButton_Disabled.ToolTipTitle = "Camera disabled";
            // 
            // m_Tooltip_Balloon
            // 
            this.m_Tooltip_Balloon.IsBalloon = true;
            this.m_Tooltip_Balloon.ToolTipTitle = "Playback Speed Reduced";
            this.m_ToolTip.AutoPopDelay = 5000;
            this.m_ToolTip.BackColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this.m_ToolTip.ForeColor = System.Drawing.Color.White;
            this.m_ToolTip.InitialDelay = 1000;
            this.m_ToolTip.OwnerDraw = true;
            this.m_ToolTip.ReshowDelay = 1000;
            this.m_ToolTip.ShowAlways = true;   
            // 
            // CMainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb( ((int)(((byte)(35)))), ((int)(((byte)(31)))), ((int)(((byte)(32)))) );
            this.CausesValidation = false;
            resources.ApplyResources( this, "$this" );
            this.ControlBox = false;
            this.Controls.Add( this.m_rootLayout );
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.Red;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CMainForm";
            this.m_helpProvider.SetShowHelp( this, ((bool)(resources.GetObject( "$this.ShowHelp" ))) );
            ((System.ComponentModel.ISupportInitialize)(this.m_Timer_Update)).EndInit();
            this.m_titleBarPanel.ResumeLayout( false );
            this.m_mainAreaLayout.ResumeLayout( false );
            this.m_splitContainer.Panel1.ResumeLayout( false );
            this.m_splitContainer.Panel2.ResumeLayout( false );
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).EndInit();
            this.m_splitContainer.ResumeLayout( false );
            this.m_rootLayout.ResumeLayout( false );
            this.m_rootLayout.PerformLayout();
            this.ResumeLayout( false );
        }

        /// <summary>
        /// Draws the logo at the panel's origin at its own pixel size; it assumes m_titleBarLogo is
        /// assigned before the panel first paints.
        /// </summary>
        private void OnTitleBarPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.DrawImageUnscaled(m_titleBarLogo, Point.Empty);
        }
        
        /// <summary>
        /// Example: with the form at Left 100, Top 50 and a press at screen (130, 60), the shift is
        /// (-30, -10); moving the cursor to (230, 160) then places the form at (200, 150).
        /// </summary>
        private void OnTitleMouseDown( object sender, MouseEventArgs e )
        {
            m_dragEnter = true;

            Point mouse = PointToScreen( e.Location );
            m_dragShift = new Size( Left - mouse.X, Top - mouse.Y );
            // Remember the screen the drag started on
            Screen currentScreen = Screen.FromHandle( Handle );
            m_lastScreenName = currentScreen.DeviceName;
            m_lastScreenBounds = currentScreen.Bounds;
        }

        private void OnTitleMouseMove( object sender, MouseEventArgs e )
        {
            // Moves only while a title-bar press is active; hovering over the panel does nothing.
            if( m_dragEnter )
            {
                Point mouse = PointToScreen( e.Location );
                Location = new Point( mouse.X + m_dragShift.Width, mouse.Y + m_dragShift.Height );
            }
        }

        private void OnTitleMouseUp( object sender, MouseEventArgs e )
        {
            // Release shares the leave logic, so a drag ends and the screen check runs whichever
            // comes first.
            OnTitleMouseLeave( sender, e );
        }

        private void OnTitleMouseLeave( object sender, EventArgs e )
        {
            // Clearing the flag first makes a later leave or release a no-op for this drag.
            if( m_dragEnter )
            {
                m_dragEnter = false;

                Screen currentScreen = Screen.FromHandle( Handle );
                Rectangle screenBounds = currentScreen.Bounds;
                // Nothing to do if the form stayed on the same monitor or the new monitor is at
                // least as wide and as tall as the old one. Example: from 1920x1080 to 1280x1024
                // the width is smaller, so the check continues.
                if( currentScreen.DeviceName == m_lastScreenName ||
                    ( screenBounds.Width >= m_lastScreenBounds.Width && screenBounds.Height >= m_lastScreenBounds.Height ) )
                    return;

                // Shrink the form to fit a smaller screen
                Rectangle formBounds = DesktopBounds;
                // Each dimension is clamped separately: a 1600x900 form on a 1280x1024 screen
                // becomes 1280x900.
                Size newSize = formBounds.Size;
                if( screenBounds.Width < formBounds.Width )
                    newSize.Width = screenBounds.Width;
                if( screenBounds.Height < formBounds.Height )
                    newSize.Height = screenBounds.Height;

                if( newSize != formBounds.Size )
                {
                    // The shrunk form is moved to the new screen's top-left corner, not kept at
                    // the dropped position, and the layout is refreshed for the new size.
                    DesktopBounds = new Rectangle( currentScreen.Bounds.Location, newSize );
                    RefreshImagesLayout();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// The form gets its own mouse events only where no child control covers it, which is the
        /// margin around m_rootLayout that the resize bands are built from.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs e )
        {
            base.OnMouseDown( e );
            
            if( !m_bInitComplete )
                return;

            Cursor resizeCursor;

            Point screenPoint = PointToScreen( e.Location );
            // direction may come back None when the press is outside every band;
            // InitCursorCaptureDelta then uses an empty shift.
            resizeCursor = GetResizeCursor( screenPoint, out m_cursorMoveDirection );
            InitCursorCaptureDelta( e, m_cursorMoveDirection );
            m_smallResizing = true;
            // Seeding with the current bounds means the first move draws only if the bounds
            // actually change.
            m_lastAcceptedFormBounds = Bounds;
            m_videoStreamingDisabled = false;
            m_controlsPanel.TimeUpdateEnabled = false;

            // The screen DC and a compatible memory DC are held for the whole resize and released
            // in FinishResizing.
            m_screenDc = SyriRen.Interop.User32.GetDC( IntPtr.Zero );
            m_memoryDc = SyriRen.Interop.Gdi32.CreateCompatibleDC( m_screenDc );

            Cursor.Current = resizeCursor;
            // Mouse capture keeps move and up messages coming to the form after the cursor passes
            // its edge, so the form can be dragged larger.
            Capture = true;
        }
        
        protected override void OnMouseMove( MouseEventArgs e )
        {
            base.OnMouseMove( e );
            if( !m_bInitComplete )
                return;

            if( m_smallResizing )
            {
                // pausing and resuming the video when switching between the 
                // regular mouse cursor and resize mouse cursor
                if( !m_videoStreamingDisabled )
                {
                    m_videoStreamingDisabled = TryPauseVideoStreaming();
                    G.WindowMgr.FreezeWindows( true );
                }

                Rectangle newFormBounds = ProcessNewBounds( e );

                // Only changed rectangles are drawn, so moves within the same pixel or held at the
                // minimum size cost nothing.
                if( m_lastAcceptedFormBounds != newFormBounds )
                {
                    m_lastAcceptedFormBounds = newFormBounds;
                    DrawResizeRect( newFormBounds );
                }
            }
            else
            {
                // When no resize is in progress, the cursor shape follows the band under the
                // pointer, and the cursor is assigned only when it differs.
                Scheduler.Position direction;
                Cursor resizeCursor = GetResizeCursor( PointToScreen( e.Location ), out direction );

                if( resizeCursor != Cursor )
                    Cursor = resizeCursor;
            }
        }
        
        protected override void OnMouseUp( MouseEventArgs e )
        {
            base.OnMouseUp( e );
            FinishResizing( e );
        }
        
        protected override void OnMouseLeave( EventArgs e )
        {
            base.OnMouseLeave( e );
            FinishResizing( e );
        }

        /// <summary>
        /// Ends a resize started in OnMouseDown; when no resize is in progress it only calls
        /// RestoreCursor.
        /// </summary>
        private void FinishResizing( EventArgs e )
        {
            if( m_smallResizing )
            {
                // droping the video off last cursor position
                RestoreScreenImage();
                
                if( m_screenDc != IntPtr.Zero )
                    SyriRen.Interop.User32.ReleaseDC( IntPtr.Zero, m_screenDc );
                if( m_memoryDc != IntPtr.Zero )
                    SyriRen.Interop.Gdi32.DeleteDC( m_memoryDc );

                // A leave event carries no position, so the cast yields null and only a mouse-up
                // applies the final bounds; a leave just cleans up.
                MouseEventArgs realEvento = e as MouseEventArgs;
                if( null != realEvento )
                {
                    Rectangle newFormBounds = ProcessNewBounds( realEvento );
                    // Bounds are set and images re-laid-out only when the size or position really
                    // changed.
                    if( Bounds != newFormBounds )
                    {
                        Bounds = newFormBounds;
                        RefreshImagesLayout();
                    }
                }

                // Pairs with the FreezeWindows(true) call made on the first move of the resize.
                G.WindowMgr.FreezeWindows( false );

                RestoreVideoStreaming();
                Refresh();

                m_smallResizing = false;
                
                // Collect here because calling it while moving leads to very poor performance.
                System.GC.Collect();
            }

            RestoreCursor();
        }

        /// <summary>
        /// e is in client coordinates, and a borderless form's client area spans the whole window.
        /// Example: a press at client x 3 on the left band gives shift -3, and a press at x 797 on
        /// an 800-wide form's right band gives +3, so the shifted point lands exactly on the edge.
        /// </summary>
        private void InitCursorCaptureDelta( MouseEventArgs e, Scheduler.Position direction )
        {
            switch( direction )
            {
                case Scheduler.Position.Left:
                    m_cursorCaptureShiftSize = new Size( -e.X, 0 );
                    break;

                case Scheduler.Position.Right:
                    m_cursorCaptureShiftSize = new Size( ClientRectangle.Right - e.X, 0 );
                    break;

                case Scheduler.Position.Top:
                    m_cursorCaptureShiftSize = new Size( 0, -e.Y );
                    break;

                case Scheduler.Position.Bottom:
                    m_cursorCaptureShiftSize = new Size( 0, ClientRectangle.Bottom - e.Y );
                    break;

                case Scheduler.Position.LeftTop:
                    m_cursorCaptureShiftSize = new Size( -e.X, -e.Y );
                    break;

                case Scheduler.Position.RightBottom:
                    m_cursorCaptureShiftSize = new Size( ClientRectangle.Right - e.X, ClientRectangle.Bottom - e.Y );
                    break;

                case Scheduler.Position.LeftBottom:
                    m_cursorCaptureShiftSize = new Size( -e.X, ClientRectangle.Bottom - e.Y );
                    break;

                case Scheduler.Position.RightTop:
                    m_cursorCaptureShiftSize = new Size( ClientRectangle.Right - e.X, -e.Y );
                    break;

                default:
                    // With no edge selected the cursor position is used unshifted.
                    m_cursorCaptureShiftSize = Size.Empty;
                    break;
            }
        }

        /// <summary>
        /// Turns the current cursor position into the form bounds the resize would give, growing
        /// the result back to MinimumSize when it is below C's limits.
        /// </summary>
        private Rectangle ProcessNewBounds( MouseEventArgs e )
        {
            Point screenMousePoint = Point.Add( PointToScreen( e.Location ), m_cursorCaptureShiftSize );

            Rectangle newFormBounds = CalculateNewFormBounds( m_cursorMoveDirection, screenMousePoint );

            if( !AcceptBoundsByFormMinimumSize( newFormBounds ) )
            {
                int newWidth = Math.Max( newFormBounds.Width, MinimumSize.Width );
                int newHeight = Math.Max( newFormBounds.Height, MinimumSize.Height );

                // A changed location means the left or top edge was dragged, so the grown
                // rectangle is shifted back to keep the opposite edge fixed.
                if( newFormBounds.Location != Location )
                {
                    // Example: Left 100, width 800, MinimumSize width 400, left edge dragged to
                    // 700 gives X 700, width 200; the sign is -1 and the deficit is 200, so X
                    // becomes 500 and the right edge stays at 900. An axis whose coordinate did
                    // not move gets sign 0 and no shift.
                    int horizontalSign = Math.Sign( newFormBounds.X - Left ) * -1;
                    int verticalSign = Math.Sign( newFormBounds.Y - Top ) * -1;

                    newFormBounds.Offset( Math.Abs( newFormBounds.Width - newWidth ) * horizontalSign,
                         Math.Abs( newFormBounds.Height - newHeight ) * verticalSign );
                }

                newFormBounds.Size = new Size( newWidth, newHeight );
            }

            return newFormBounds;
        }

        /// <summary>
        /// Side bands run from the form's outer edge to m_rootLayout's edge and stop
        /// m_cursorCaptureCornerSize short of each corner. Client and screen offsets line up
        /// because the form has no border, so m_rootLayout's client position plus Left or Top is a
        /// screen position.
        /// </summary>
        private Rectangle GetCursorLeftScreenArea()
        {
            return Rectangle.FromLTRB( Left, Top + m_cursorCaptureCornerSize,
                Left + m_rootLayout.Left, Bottom - m_cursorCaptureCornerSize );
        }

        private Rectangle GetCursorRightScreenArea()
        {
            return Rectangle.FromLTRB( Left + m_rootLayout.Left + m_rootLayout.Width, Top + m_cursorCaptureCornerSize,
                Right, Bottom - m_cursorCaptureCornerSize );
        }

        private Rectangle GetCursorTopScreenArea()
        {
            return Rectangle.FromLTRB( Left + m_cursorCaptureCornerSize, Top,
                Right - m_cursorCaptureCornerSize, Top + m_rootLayout.Top );
        }

        private Rectangle GetCursorBottomScreenArea()
        {
            return Rectangle.FromLTRB( Left + m_cursorCaptureCornerSize, Top + m_rootLayout.Top + m_rootLayout.Height,
                Right - m_cursorCaptureCornerSize, Bottom );
        }

        /// <summary>
        /// Corner squares of side m_cursorCaptureCornerSize sit at the form's outer corners; the
        /// side bands stop where these squares begin, so the two never overlap.
        /// </summary>
        private Rectangle GetCursorLeftTopScreenArea()
        {
            return Rectangle.FromLTRB( Left, Top, Left + m_cursorCaptureCornerSize, Top + m_cursorCaptureCornerSize );
        }

        private Rectangle GetCursorLeftBottomScreenArea()
        {
            return Rectangle.FromLTRB( Left, Bottom - m_cursorCaptureCornerSize, Left + m_cursorCaptureCornerSize, Bottom );
        }

        private Rectangle GetCursorRightBottomScreenArea()
        {
            return Rectangle.FromLTRB( Right - m_cursorCaptureCornerSize, Bottom - m_cursorCaptureCornerSize, Right, Bottom );
        }

        private Rectangle GetCursorRightTopScreenArea()
        {
            return Rectangle.FromLTRB( Right - m_cursorCaptureCornerSize, Top, Right, Top + m_cursorCaptureCornerSize );
        }

        /// <summary>
        /// Bands are tested in order, sides first and then corners, and the first hit wins.
        /// Example: with the form at (100, 100), m_rootLayout at client (4, 4) and a corner size of
        /// 8, point (102, 400) falls in the left band and gives Left with SizeWE. A point inside no
        /// band gives Default and None.
        /// </summary>
        private Cursor GetResizeCursor( Point screenPoint, out Scheduler.Position direction )
        {
            Rectangle leftScreenAreaRect = GetCursorLeftScreenArea();
            if( leftScreenAreaRect.Contains( screenPoint ) )
            {
                direction = Scheduler.Position.Left;
                return Cursors.SizeWE;
            }

            Rectangle rightScreenAreaRect = GetCursorRightScreenArea();
            if( rightScreenAreaRect.Contains( screenPoint ) )
            {
                direction = Scheduler.Position.Right;
                return Cursors.SizeWE;
            }

            Rectangle topScreenAreaRect = GetCursorTopScreenArea();
            if( topScreenAreaRect.Contains( screenPoint ) )
            {
                direction = Scheduler.Position.Top;
                return Cursors.SizeNS;
            }

            Rectangle bottomScreenAreaRect = GetCursorBottomScreenArea();
            if( bottomScreenAreaRect.Contains( screenPoint ) )
            {
                direction = Scheduler.Position.Bottom;
                return Cursors.SizeNS;
            }

            Rectangle leftTopScreenAreaRect = GetCursorLeftTopScreenArea();
            if( leftTopScreenAreaRect.Contains( screenPoint ) )
            {
                direction = Scheduler.Position.LeftTop;
                return Cursors.SizeNWSE;
            }

            Rectangle rightBottomScreenAreaRect = GetCursorRightBottomScreenArea();
            if( rightBottomScreenAreaRect.Contains( screenPoint ) )
            {
                direction = Scheduler.Position.RightBottom;
                return Cursors.SizeNWSE;
            }

            Rectangle leftBottomScreenAreaRect = GetCursorLeftBottomScreenArea();
            if( leftBottomScreenAreaRect.Contains( screenPoint ) )
            {
                direction = Scheduler.Position.LeftBottom;
                return Cursors.SizeNESW;
            }

            Rectangle rightTopScreenAreaRect = GetCursorRightTopScreenArea();
            if( rightTopScreenAreaRect.Contains( screenPoint ) )
            {
                direction = Scheduler.Position.RightTop;
                return Cursors.SizeNESW;
            }

            direction = Scheduler.Position.None;
            return Cursors.Default;
        }

        private bool AcceptBoundsByFormMinimumSize( Rectangle bounds )
        {
            // These limits are C's minimum form size and are separate from the form's MinimumSize, which
            // ProcessNewBounds uses to grow the rectangle back.
            const int formMinWidth = C.MinimumFormWidth;
            // The comparisons are inclusive, so a width or height exactly equal to the limit is
            // accepted.
            bool bWidthOk = formMinWidth <= bounds.Width;

            const int formMinHeight = C.MinimumFormHeight;
            bool bHeightOk = formMinHeight <= bounds.Height;

            // Both dimensions must pass; one too-small side is enough for ProcessNewBounds to
            // adjust the rectangle.
            return bWidthOk && bHeightOk;
        }

        #endregion Main Form UI

        #endregion Private functions
    }
}
