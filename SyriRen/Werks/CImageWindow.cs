/*
 * Shows one camera's live or playback video inside a borderless child form and switches between
 * the video, a background logo and overlay panels for finding, offline or missing recordings.
 * Camera discovery events, the finding-camera timer, unfreezing and outside callers all run
 * UpdateWindowState. It moves to the UI thread, builds a fresh CVideoWindowState and passes it to
 * ProcessNewWindowState, which compares it with m_currentState and applies only what changed.
 * m_Camera is shared across threads under m_Lock_Camera, and readers that don't lock copy it to a
 * local first. While video shows, a separate hover form lies over the window. A left press that
 * moves or is held starts a camera drag, and dropping it reassigns camera numbers.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SyriRen.Controls;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks
{
    public class CImageWindow : Form, IImageWindow, IPersistentStateController
    {
        #region member variables

        private const bool _debugMessages = false;

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Cached copy of the window handle, kept in step by OnHandleCreated and OnHandleDestroyed,
        /// so other threads can read it without touching the Handle property.
        /// </summary>
        private IntPtr m_hWnd = IntPtr.Zero;

        /// <summary>
        /// Panel shown while a camera that is not yet ready is still inside its discovery period;
        /// its progress bar is driven by m_FindingCameraTimer.
        /// </summary>
        private FindingCameraControl m_FindingCamera;
        /// <summary>
        /// Ticks once a second from construction. It is set to null once the discovery period has
        /// run out, and IsFindingCamera treats that null as "stop showing the finding panel".
        /// </summary>
        private System.Windows.Forms.Timer m_FindingCameraTimer;
        /// <summary>
        /// MinValue means "not started"; the first tick stamps the current time, so the discovery
        /// period is counted from the first tick rather than from construction.
        /// </summary>
        private DateTime m_FindingCameraStart = DateTime.MinValue;

        private NoCameraControl m_CameraOffline;
        private NoRecordingControl m_NoRecording;

        /// <summary>
        /// Separate top-level form laid over this window while video shows. It must be positioned
        /// in screen coordinates and owned by the main form.
        /// </summary>
        private VideoHoverWindow m_videoHover;

        private ICamera m_Camera;

        /// <summary>
        /// Position of this window among the window manager's windows; it appears in logs, the
        /// title text and ToString.
        /// </summary>
        private SByte m_s8WindowIndex;

        /// <summary>
        /// Bounds used whenever this window is not the full-view window; GetWindowSizeAndLocation
        /// falls back to these.
        /// </summary>
        private Size m_TiledWindowSize = new Size();
        private Point m_TiledWindowLocation = new Point();
        /// <summary>
        /// Recomputed on every UpdateWindowState: false unless full view is active and this window
        /// is the full-view one.
        /// </summary>
        private bool m_bIsFullViewWindow;

        /// <summary>
        /// Last applied state. ProcessNewWindowState compares each new state against it and copies
        /// fields across only as they are applied.
        /// </summary>
        private CVideoWindowState m_currentState;

        private GarlanixToolTip m_ToolTip_CamInfo;

        /// <summary>
        /// (-1,-1) means no drag is pending; any X of zero or more marks a left press waiting to
        /// become a drag.
        /// </summary>
        Point m_Point_DragBegin = new Point(-1, -1);
        /// <summary>
        /// Fires a little after the double-click time if the left button is still down, starting
        /// the drag even without mouse movement.
        /// </summary>
        Timer m_Timer_DragBegin;
        /// <summary>
        /// Drag image for the current drag, or null when no drag is active or no video frame could
        /// be captured.
        /// </summary>
        ImageListDrag m_imageListDrag;

        #endregion

        #region member variables

        /// <summary>
        /// Lock around m_Camera
        /// </summary>
        private Object m_Lock_Camera;

        /// <summary>
        /// Selection flag mirrored onto the three overlay panels and onto the camera's overlay
        /// border by the IsSelected setter.
        /// </summary>
        private bool m_isSelected;

        /// <summary>
        /// Don't redraw when frozen.
        /// </summary>
        private volatile bool m_isFrozen;

        private IMainForm m_mainForm;
        private ICameraManager m_cameraMgr;
        private IWindowManager m_windowMgr;

        /// <summary>
        /// Copy of Visible taken on the UI thread so ToString can report visibility from any
        /// thread.
        /// </summary>
        private bool m_visibleFromAnyThread;

        #endregion

        #region constructor and destructor

        /// <summary>
        /// Wires the window to its managers, builds the child controls, forces the native handle to
        /// exist and hooks click events. s8WindowIndex is stored as given.
        /// </summary>
        public CImageWindow(SByte s8WindowIndex, IWindowManager windowMgr, IMainForm mainForm, ICameraManager cameraMgr)
        {
            m_mainForm = mainForm;
            m_cameraMgr = cameraMgr;
            m_windowMgr = windowMgr;

            m_s8WindowIndex = s8WindowIndex;

            // Creates the overlay panels and hover form that the rest of the constructor
            // subscribes to, and starts the finding-camera timer.
            InitializeComponent();

            // patch for Telerik brittleness, because the exact same control can not be child in 2 parents.
            TopLevel = false;
            // With TopLevel off the form can be hosted as a child control; it stays hidden until a
            // window state asks for it.
            Hide();

            m_Lock_Camera = new Object();

            // Repaints the whole window on every resize so the background logo and video are
            // redrawn at the new size.
            ResizeRedraw = true;

            m_bIsFullViewWindow = false;

            m_currentState = new CVideoWindowState();
            // Sentinel values here ensure the first ProcessNewWindowState sees changed bounds and
            // content and applies everything.
            ClearWindowState();
            SetBackgroundImage();

            // Reading Handle creates the native window now, so the cached handle and MyTargetHwnd
            // are valid before any camera is assigned.
            m_hWnd = Handle;
            m_currentState.MyTargetHwnd = m_hWnd;

            {
                string msg = string.Format("CImageWindow({0}) with handle:0x{1}",
                    s8WindowIndex, m_hWnd.ToInt32().ToString("x"));
                Trace.WriteLine(msg);
                SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "Window: " + msg);
            }
        
            // The hex handle in the title matches the logged message, so log lines can be matched
            // to this window.
            Text = string.Format("ImageWindow({0}) hwnd:0x{1}", s8WindowIndex, m_hWnd.ToInt32().ToString("x"));

            // On every main-form activation the hover is either reshown (mouse over live video) or
            // hidden.
            m_mainForm.Activated += new EventHandler(MainForm_Activated);

            // Clicks on any overlay panel behave like clicks on the window: a single click selects
            // the camera's window, a double click toggles full view.
            m_CameraOffline.Click += new EventHandler(NoVideo_Click);
            m_CameraOffline.DoubleClick += new EventHandler(NoVideo_DoubleClick);
            m_NoRecording.Click += new EventHandler(NoVideo_Click);
            m_NoRecording.DoubleClick += new EventHandler(NoVideo_DoubleClick);

            m_FindingCamera.Click += new EventHandler(NoVideo_Click);
            m_FindingCamera.DoubleClick += new EventHandler(NoVideo_DoubleClick);
        }

        /// <summary>
        /// Builds the child controls, the hover form and the tooltip, and applies the form's
        /// borderless, non-taskbar look. The three overlay panels are added as children; the hover
        /// is a separate form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(CImageWindow));

            this.m_FindingCameraTimer = new Timer(components);

            this.m_FindingCamera = new FindingCameraControl();
            this.m_CameraOffline = new NoCameraControl();
            this.m_NoRecording = new NoRecordingControl();

            this.m_videoHover = new VideoHoverWindow(null, null);
            this.m_ToolTip_CamInfo = new GarlanixToolTip(components);
            this.m_Timer_DragBegin = new System.Windows.Forms.Timer(components);
            this.SuspendLayout();
            // 
            // m_FindingCameraTimer
            // 
            m_FindingCameraTimer.Interval = 1000;
            m_FindingCameraTimer.Tick += FindingCameraTimer_Tick;
            m_FindingCameraTimer.Start();
            // 
            // m_FindingCamera
            // 
            this.m_FindingCamera.BackColor = System.Drawing.Color.Transparent;
            m_FindingCamera.Text = null;
            m_FindingCamera.Title = null;
            // 
            // m_CameraOffline
            // 
            this.m_CameraOffline.BackColor = System.Drawing.Color.Transparent;
            this.m_CameraOffline.ButtonFont = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))); 
            m_CameraOffline.Camera = null;
            resources.ApplyResources(m_CameraOffline, "m_CameraOffline");
            m_CameraOffline.Name = "m_CameraOffline";
            m_CameraOffline.Text = null;
            m_CameraOffline.Title = null;
            // 
            // m_NoRecording
            // 
            this.m_NoRecording.BackColor = System.Drawing.Color.Transparent;
            m_NoRecording.Name = "m_NoRecording";
            m_NoRecording.Text = null;
            m_NoRecording.Title = null;
            // 
            // m_videoHover
            // 
            this.m_videoHover.BackColor = System.Drawing.Color.Lime;
            this.m_videoHover.ButtonFont = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))); 
            m_videoHover.Camera = null;
            resources.ApplyResources(m_videoHover, "m_LiveHover");
            m_videoHover.ControlBox = false;
            m_videoHover.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            m_videoHover.ImageWindow = null;
            m_videoHover.Name = "m_LiveHover";
            m_videoHover.ShowIcon = false;
            m_videoHover.ShowInTaskbar = false;

            m_videoHover.MouseCaptureChanged += new System.EventHandler(m_LiveHover_MouseCaptureChanged);

            // 
            // m_ToolTip_CamInfo
            // 
            this.m_ToolTip_CamInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.m_ToolTip_CamInfo.ForeColor = System.Drawing.Color.White;
            this.m_ToolTip_CamInfo.OwnerDraw = true;
            this.m_ToolTip_CamInfo.ShowAlways = true;
            // 
            // m_Timer_DragBegin
            // 
            this.m_Timer_DragBegin.Tick += new System.EventHandler(this.m_Timer_DragBegin_Tick);

            // 
            // CImageWindow
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this, "$this");
            ControlBox = false;
            this.Controls.Add(this.m_FindingCamera);
            this.Controls.Add(this.m_CameraOffline);
            this.Controls.Add(this.m_NoRecording);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "CImageWindow";
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Advances the finding progress bar and, once the maximum discovery duration has passed,
        /// stops the timer and re-evaluates the window state so that cameras still not ready switch
        /// from finding to offline.
        /// </summary>
        private void FindingCameraTimer_Tick(object sender, EventArgs e)
        {
            if (m_FindingCameraStart == DateTime.MinValue)
                m_FindingCameraStart = DateTime.Now;
            TimeSpan elapsed = DateTime.Now - m_FindingCameraStart;
            if (!m_isFrozen)
            {
                // Fraction of the discovery period used so far; at half the maximum duration this
                // is 0.5, and it exceeds 1 only on the final tick.
                float value = (float)(elapsed.TotalSeconds / C.MaxFindCameraDuration.TotalSeconds);
                m_FindingCamera.ProgressValue = value;
            }
            if (elapsed > C.MaxFindCameraDuration)
            {
                m_FindingCameraTimer.Stop();
                // Dropping the reference is the signal IsFindingCamera reads; it must happen
                // before UpdateWindowState so the new state is computed without the finding case.
                m_FindingCameraTimer = null;
                UpdateWindowState();
            }
        }

        /// <summary>
        /// True with no camera, or while the camera is not DetectedAndReady and the discovery timer
        /// is still alive.
        /// </summary>
        private bool IsFindingCamera()
        {
            var camera = m_Camera;
            return camera == null || ((camera.DiscoveryState != CCamera.DiscovState.DetectedAndReady) && (m_FindingCameraTimer != null));
        }


        /// <summary>
        /// Picks a logo sized to the current width; for example, a 350-pixel-wide window falls into
        /// the second band and gets VideoPanel_4, and anything 540 or wider gets VideoPanel_1.
        /// </summary>
        private void SetBackgroundImage()
        {
            int width = WindowSize.Width;

            // Note: *any* video display window smaller than 300 wide
            // Note: will use this background logo. This is needed at startup, with two 
            // Note: monitors of unequal resolution.
            if (width < 300)
            {
                BackgroundImage = MyBitmaps.VideoPanel_6_Small;
            }
            // medium logo
            else if (width < 420)
            {
                BackgroundImage = MyBitmaps.VideoPanel_4;
            }
            // large logo
            else if (width < 540)
            {
                BackgroundImage = MyBitmaps.VideoPanel_6_Large;
            }
            else
            {
                BackgroundImage = MyBitmaps.VideoPanel_1;
            }
        }

        #endregion

        #region destructor

        protected override void OnHandleCreated(EventArgs e)
        {
            // Keeps the cached handle current if the native window is recreated.
            m_hWnd = Handle;

            base.OnHandleCreated(e);
        }

        protected override void OnHandleDestroyed(EventArgs e) // Shutdown
        {
            // Zero tells other threads that the native window no longer exists.
            m_hWnd = IntPtr.Zero;

            base.OnHandleDestroyed(e);
        }

        // This function is to suppress illegal cross thread error
        public IntPtr Handle_FromAnyThread
        {
            // Returns the cached value, so it is IntPtr.Zero before the handle exists and after it
            // is destroyed.
            get { return m_hWnd; }
        }

        #endregion
        
        #region camera handling

        /// <summary>
        /// The camera shown here. Setting a different camera moves all camera event subscriptions
        /// from the old camera to the new one under the camera lock, then updates the panels and
        /// the overlay.
        /// </summary>
        public ICamera MyCamera
        {
            get
            {
                return m_Camera;
            }
            set
            {
                // Reassigning the same camera is a no-op, so subscriptions are never doubled.
                if (m_Camera != value)
                {
                    // Unregister event-handlers for current camera...
                    lock (m_Lock_Camera)
                    {
                        if (m_Camera != null)
                        {
                            m_Camera.OnCameraDiscoveryStatusChanged -= OnCameraDiscoveryStatusChanged;
                            m_Camera.OnCameraStreamingStatusChanged -= OnCameraOverlayInfoChanged;
                            m_Camera.OnCameraNameChanged -= OnCameraOverlayTextChanged;
                            m_Camera.OnCameraMDRectsChanged -= OnCameraOverlayInfoChanged;
                            m_Camera.OnCameraSelectedMDRectChanged -= OnCameraOverlayInfoChanged;
                            m_Camera.OnCameraOverlayTextAlignmentChanged -= OnCameraOverlayTextChanged;
                            m_Camera.OnCameraOverlayTextColorChanged -= OnCameraOverlayTextChanged;
                            // SystemEvents is static and holds on to its handlers, so it is
                            // removed together with the old camera's handlers. Removal happens
                            // only when there was an old camera and adding only when there is a
                            // new one, so at most one subscription exists at a time.
                            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
                        }

                        m_Camera = value;

                        // Register event-handlers for new camera...
                        if (m_Camera != null)
                        {
                            m_Camera.OnCameraDiscoveryStatusChanged += OnCameraDiscoveryStatusChanged;
                            m_Camera.OnCameraStreamingStatusChanged += OnCameraOverlayInfoChanged;
                            m_Camera.OnCameraNameChanged += OnCameraOverlayTextChanged;
                            m_Camera.OnCameraMDRectsChanged += OnCameraOverlayInfoChanged;
                            m_Camera.OnCameraSelectedMDRectChanged += OnCameraOverlayInfoChanged;
                            m_Camera.OnCameraOverlayTextAlignmentChanged += OnCameraOverlayTextChanged;
                            m_Camera.OnCameraOverlayTextColorChanged += OnCameraOverlayTextChanged;
                            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

                            // Paints the teal selection border on the new camera straight away,
                            // matching the current IsSelected.
                            m_Camera.Overlay_UpdateBorder(C.Color_CalbeliaTealAccent, IsSelected);
                        }
                    }
                    
                    m_CameraOffline.Camera = value;
                    m_videoHover.Camera = value;
                    // Points the hover back at this window, which it needs for actions such as the
                    // camera menu.
                    m_videoHover.ImageWindow = this;

                    // Runs after the lock is released; UpdateOverlayInfo takes the lock itself and
                    // may re-post to the UI thread.
                    UpdateOverlayInfo(true);
                }
            }
        }

       void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
        }

        #endregion  

        #region public interface

        /// <summary>
        /// Tiled bounds used whenever this window is not in full view; setting them has no effect
        /// until the next UpdateWindowState.
        /// </summary>
        public Size TiledSize
        {
            get { return m_TiledWindowSize; }
            set { m_TiledWindowSize = value; }
        }

        public Point TiledLocation
        {
            get { return m_TiledWindowLocation; }
            set { m_TiledWindowLocation = value; }
        }

        /// <summary>
        /// Setting a new value updates the three overlay panels and the camera's teal border; an
        /// unchanged value does nothing.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                if (m_isSelected != value)
                {
                    m_isSelected = value;

                    m_CameraOffline.IsSelected = value;
                    m_FindingCamera.IsSelected = value;
                    m_NoRecording.IsSelected = value;

                    // Local copy so the null check and the call use the same camera even if
                    // another thread swaps it.
                    var camera = m_Camera;
                    if (camera != null)
                    {
                        camera.Overlay_UpdateBorder(C.Color_CalbeliaTealAccent, value);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the native target window to the current camera under the camera lock; with no
        /// camera nothing happens.
        /// </summary>
        private void SetTargetWindow( IntPtr WindowHandle, bool bSameWindowCheck)
        {
            ICamera camera;
            lock (m_Lock_Camera)
            {
                camera = m_Camera;
                if (camera != null)
                {
                    m_Camera.SetTargetWindow(WindowHandle, bSameWindowCheck);
                }
            }
        }

        #endregion

        #region window state handling

        /// <summary>
        /// Puts sentinel values into the current state (location -1,-1, size 0x0, Undefined
        /// content, camera index -1) so the next state compared against it always differs in every
        /// respect.
        /// </summary>
        public void ClearWindowState()
        {
            m_currentState.MyLocation = new Point(-1, -1); // old invalid window location
            m_currentState.MySize = new Size(0, 0); // old invalid window size
            m_currentState.MyWhatToShow = WhatToShow.WTS_Undefined;
            m_currentState.MyCamIndex = -1;
            m_currentState.MyCamDetected = false;
        }

        /// <summary>
        /// Works out what this window should show and applies it. Skipped while frozen, and
        /// re-posted to the UI thread when called from another thread. Content is chosen from
        /// full-view status, ForceHidden, the playback or live mode, and the camera's discovery,
        /// playback and enable flags.
        /// </summary>
        public void UpdateWindowState()
        {
            if (m_isFrozen)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateWindowState));
                return;
            }

            // The hover is hidden first; it reappears only when the mouse enters a window that is
            // showing video.
            HideHover();

            CVideoWindowState thisState = new CVideoWindowState();
            thisState.MyWhatToShow = WhatToShow.WTS_Nothing;
            thisState.MyTargetHwnd = Handle;

            m_bIsFullViewWindow = false;

            if (m_windowMgr.IsFullViewActivated())
            {
                // In full view only the full-view window stays visible. Recording Nothing here
                // ensures that, once full view ends, the next update sees a content change and
                // shows the window again.
                if (!m_windowMgr.IsFullViewWindow(this))
                {
                    // this window needs to closed.
                    Hide();
                    m_currentState.MyWhatToShow = WhatToShow.WTS_Nothing;
                    return;
                }

                m_bIsFullViewWindow = true;
            }

            // establish the bounds of this window
            GetWindowSizeAndLocation(m_bIsFullViewWindow, out thisState.MySize, out thisState.MyLocation);

            // The hover is placed at the newly computed bounds even before they are applied to the
            // window.
            UpdateHoverWindow(thisState);

            // Assume that the background will always show
            thisState.MyWhatToShow = WhatToShow.WTS_Background;

            ICamera camera;
            lock (m_Lock_Camera)
            {
                camera = m_Camera;

                if (camera != null)
                {
                    // Camera index and detection state form the SameCameraState check, so a change
                    // in either forces the panels to refresh and the window to be invalidated.
                    thisState.MyCamIndex = (SByte)camera.s8Index;
                    thisState.MyCamDetected = camera.IsDetected;

                    UpdateOverlayText(camera, true);

                    // ForceHidden wins over every mode and hides the window entirely.
                    if (ForceHidden)
                    {
                        thisState.MyWhatToShow = WhatToShow.WTS_Nothing;
                    }
                    else if (DvssMode == DvssModes.Search)
                    {
                        if (!camera.bEnabled_Playback)
                        {
                            thisState.MyWhatToShow = WhatToShow.WTS_Disabled;
                        }
                        else
                        {
                            VideoSegment segment = camera.PlaybackSegment;
                            // Playback counts as available only when the camera's segment covers
                            // the shared playback reference time; a missing segment or one that
                            // doesn't cover that time gives the no-recording panel.
                            if (segment != null && segment.ContainsTime(CameraMgr.PBTimeManager.CurrentReferenceTime))
                            {
                                if (segment.PendingDownload)
                                {
                                    thisState.MyWhatToShow = WhatToShow.WTS_PendingDownload;
                                }
                                else if (camera.PB_State != CCamera.PlaybackState.State_NoFile)
                                {
                                    // image filled video window
                                    thisState.MyWhatToShow = WhatToShow.WTS_Video;
                                }
                                else
                                {
                                    // nothing recorded there
                                    thisState.MyWhatToShow = WhatToShow.WTS_NoRecording;
                                }
                            }
                            else
                            {
                                // nothing recorded there
                                thisState.MyWhatToShow = WhatToShow.WTS_NoRecording;
                            }
                        }
                    }
                    else if (DvssMode == DvssModes.LiveView)
                    {
                        // A camera that is not ready shows the finding panel during the discovery
                        // period and the offline panel afterwards. A ready camera with live
                        // viewing disabled keeps the background value set above.
                        if ((IsFindingCamera()))
                        {
                            thisState.MyWhatToShow = WhatToShow.WTS_Finding;
                        }
                        else if (camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady)
                        {
                            if (camera.bEnabled_Live)
                                thisState.MyWhatToShow = WhatToShow.WTS_Video;
                        }
                        else
                        {
                            thisState.MyWhatToShow = WhatToShow.WTS_Offline;
                        }
                    }

                    // Runs while the camera lock is still held, so the camera cannot be swapped
                    // mid-update.
                    ProcessNewWindowState(thisState, camera);
                }
                else
                {
                    // With no camera the window always shows the background logo with sentinel
                    // camera values.
                    thisState.MyCamIndex = -1;
                    thisState.MyCamDetected = false;
                    thisState.MyWhatToShow = WhatToShow.WTS_Background;
                    ProcessNewWindowState(thisState, camera);
                    return;
                }
            }

        } // UpdateWindowState()

        #endregion
        
        #region window state pattern implementation

        /// <summary>
        /// BringToFront keeps the shown overlay above its sibling panels.
        /// </summary>
        private static void ShowControl(Control control)
        {
            control.Show();
            control.BringToFront();
        }

        /// <summary>
        /// Title as "number and name" from the resource format; an empty string when there is no
        /// camera.
        /// </summary>
        private static string GetCameraTitle(ICamera camera)
        {
            if (camera == null)
            {
                return string.Empty;
            }
            else
            {
                return string.Format(CultureInfo.CurrentCulture,
                        Resources.Window_CamNumAndName_C01_Format,
                        camera.s8CameraNumber, camera.strAssignedName);
            }
        }

        /// <summary>
        /// Appends the time of the last discovery change, or the unknown text when that time was
        /// never set (MinValue). With no camera only the label remains.
        /// </summary>
        private static string GetCameraOfflineText(ICamera camera)
        {
            return Resources.Window_CameraOfflineLabel +
                ((camera == null) ? string.Empty :
                    (camera.LastDiscoveryStateChangeTime == DateTime.MinValue) ? 
                    Resources.Window_CameraOfflineUnknown : 
                    camera.LastDiscoveryStateChangeTime.ToString());
        }

        /// <summary>
        /// Maps the three no-video playback cases to their panel text; any other value falls back
        /// to the no-recording text.
        /// </summary>
        private static string GetNoRecordingText(WhatToShow whatToShow)
        {
            switch (whatToShow)
            {
            case WhatToShow.WTS_Disabled:
                return Resources.Window_PlaybackDisabled;
            case WhatToShow.WTS_PendingDownload:
                return Resources.Window_PendingDownload;
            case WhatToShow.WTS_NoRecording:
            default:
                return Resources.Window_NoRecording;
            }
        }

        /// <summary>
        /// Applies one visibility pattern. Showing the window also refreshes the background logo
        /// for the current width. Passing false for hover hides it, while true leaves it as it is.
        /// </summary>
        private void SetControlsVisible(bool window, bool finding, bool offline, bool noRecordings, bool hover)
        {
            if (window)
            {
                SetBackgroundImage();
                ShowControl(this);
            }
            else
            {
                this.Hide();
            }

            if (finding)
                ShowControl(m_FindingCamera);
            else
                m_FindingCamera.Hide();

            if (offline)
                ShowControl(m_CameraOffline);
            else
                m_CameraOffline.Hide();

            if (noRecordings)
                ShowControl(m_NoRecording);
            else
                m_NoRecording.Hide();

            if (!hover)
                HideHover();
        }

        /// <summary>
        /// Applies the parts of newState that differ from m_currentState: bounds, then the panel
        /// and content, then invalidation and video retargeting. Each part is copied into the
        /// current state as it is applied.
        /// </summary>
        private void ProcessNewWindowState(CVideoWindowState newState, ICamera camera)
        {
            // Computed before any part is copied. If it were computed after, a change in bounds or
            // in what to show with the same camera would never invalidate the window or retarget
            // the video.
            bool shouldInvalidate = !newState.SameCameraState(m_currentState) || !newState.SameBounds(m_currentState) || !newState.SameWhatToShow(m_currentState);

            // SetWindowSizeAndLocation also copies the new size and location into m_currentState.
            if (!newState.SameBounds(m_currentState))
            {
                SetWindowSizeAndLocation(newState);
            }

            // A camera change is included so that panel titles and texts refresh even when the
            // kind of content stays the same.
            if (!newState.SameWhatToShow(m_currentState) || !newState.SameCameraState(m_currentState))
            {
                switch (newState.MyWhatToShow)
                {
                    case WhatToShow.WTS_Background:
                    // Video and background need no overlay panel; either the video or the
                    // background logo paints directly on the window.
                    case WhatToShow.WTS_Video:
                    {
                        SetControlsVisible(true, false, false, false, false);
                    }
                    break;
                    case WhatToShow.WTS_Finding:
                    {
                        SetControlsVisible(true, true, false, false, false);
                        m_FindingCamera.Title = GetCameraTitle(camera);
                        m_FindingCamera.Text = Resources.Window_FindingCamera;
                    }
                    break;
                    case WhatToShow.WTS_Offline:
                    {
                        SetControlsVisible(true, false, true, false, false);
                        m_CameraOffline.Title = GetCameraTitle(camera);
                        m_CameraOffline.Text = GetCameraOfflineText(camera);
                    }
                    break;
                    case WhatToShow.WTS_NoRecording:
                    case WhatToShow.WTS_PendingDownload:
                    case WhatToShow.WTS_Disabled:
                    {
                        SetControlsVisible(true, false, false, true, false);
                        m_NoRecording.Title = GetCameraTitle(camera);
                        m_NoRecording.Text = GetNoRecordingText(newState.MyWhatToShow);
                    }
                    break;
                    case WhatToShow.WTS_Nothing:
                    default:
                    {
                        SetControlsVisible(false, false, false, false, false);
                    }
                    break;
                }

                // Only the content kind is copied here; the camera fields are copied in the
                // invalidate block below.
                m_currentState.MyWhatToShow = newState.MyWhatToShow;
            } // if (!newState.SameWhatToShow(m_currentState))

            if (shouldInvalidate)
            {
                Invalidate();

                m_currentState.MyCamIndex = newState.MyCamIndex;
                m_currentState.MyCamDetected = newState.MyCamDetected;

                // The camera is pointed at this window's handle only when video is shown; the
                // same-window check is off so the target is always reapplied.
                if (newState.MyWhatToShow == WhatToShow.WTS_Video)
                {
                    SetTargetWindow(newState.MyTargetHwnd, false);
                }
            }
        }

        /// <summary>
        /// Forces the window to show nothing.
        /// </summary>
        public bool ForceHidden { get; set; }

        /// <summary>
        /// Describes the given window state.
        /// </summary>
        /// <returns></returns>
        private string PrintWindowStateInfo(CVideoWindowState state)
        {
            // Uses this window's ToString for the prefix and prints the handle in hex.
            return string.Format("State of [{0}]=> CamDetected:{1}, CamIndex:{2}, Rect:{3}, Hwnd:0x{4:x}, WhatToShow:{5}",
                    this, state.MyCamDetected, state.MyCamIndex, new Rectangle(state.MyLocation, state.MySize),
                    state.MyTargetHwnd.ToInt32(), state.MyWhatToShow);
        }

        /// <summary>
        /// Setting it stores the value and, with a camera present, logs the change. While playback
        /// is paused going forward it also invalidates so the paused frame is redrawn at the new
        /// bounds.
        /// </summary>
        public bool bIsFullViewWindow
        {
            get { return m_bIsFullViewWindow; }
            set
            {
                m_bIsFullViewWindow = value;
                var camera = m_Camera;
                if (camera != null)
                {
                    if (DvssMode == DvssModes.Search && m_mainForm.PlaybackController.PlaybackState == PlaybackStates.Paused_Fwd)
                    {
                        // Redraw frame with new bounds
                        Invalidate();
                    }

                    G.MsgToEventLog(
                            string.Format(CultureInfo.InvariantCulture, "Window: {0} / Camera {1} FSW={2} /H{3}", 
                                    s8WindowIndex, camera.s8CameraNumber, value, camera.s8Index), false);
                }
            }
        }

        /// <summary>
        /// Hides the window while applying new size and location, shows it again only if it was
        /// visible before, and records the new bounds in the current state.
        /// </summary>
        private void SetWindowSizeAndLocation(CVideoWindowState WindowState_New)
        {
            // Hide the window
            bool bWasVisible = Visible;
            Hide();

            WindowSize = WindowState_New.MySize;
            Location = WindowState_New.MyLocation;

            // Copy the new state into the current state
            m_currentState.MySize = WindowState_New.MySize;
            // These are the requested bounds, recorded even when the WindowSize setter declines
            // the size.
            m_currentState.MyLocation = WindowState_New.MyLocation;

            // Show the window
            if (bWasVisible)
                Show();
        }

        /// <summary>
        /// Tiled bounds by default; in full view the window manager's computed full-view rectangle
        /// replaces both size and location.
        /// </summary>
        private void GetWindowSizeAndLocation(bool bIsFullView, out Size aMySize, out Point aMyLocation)
        {
            aMySize = m_TiledWindowSize;
            aMyLocation = m_TiledWindowLocation;

            if (bIsFullView)
            {
                Rectangle rectFullView = m_windowMgr.CalculateFullViewWindowBounds();
                aMySize = rectFullView.Size;
                aMyLocation = rectFullView.Location;
            }
        }

        /// <summary>
        /// Moves the hover over the window's new bounds. The bounds are in the parent's client
        /// coordinates, and the hover is a top-level form, so they are converted to screen
        /// coordinates. Without a parent there is nothing to convert against, so it does nothing.
        /// </summary>
        private void UpdateHoverWindow(CVideoWindowState state)
        {
            if (Parent == null)
            {
                return;
            }

            // Record the current mode for alert border drawing
            m_videoHover.Mode = DvssMode;

            // Set hover location relative to the form
            Rectangle controlClientScreen = new Rectangle(state.MyLocation, state.MySize);
            m_videoHover.Bounds = Parent.RectangleToScreen(controlClientScreen);
        }

        public SByte s8WindowIndex
        {
            get
            {
                return m_s8WindowIndex;
            }
        }

        /// <summary>
        /// Setting resizes the window and the three overlay panels together, then retargets the
        /// camera. Two cases skip it: a full-view window exists and this is not it, or the size is
        /// unchanged.
        /// </summary>
        public Size WindowSize
        {
            get { return Size; }
            private set
            {
                // The "full image" window doesn't get resized like the others, so we
                // need to ignore the resize.
                if (m_windowMgr.FullViewWindow != null && !bIsFullViewWindow)
                    return;
                
                // Do not resize the window if values are the same
                if (value == Size)
                    return;

                // Adjust window
                Size = value;

                // Adjust child controls
                m_FindingCamera.Size = value;
                m_CameraOffline.Size = value;
                m_NoRecording.Size = value;

                // Same-window check on, so the camera is retargeted to the handle it already uses,
                // picking up the new size.
                SetTargetWindow(m_currentState.MyTargetHwnd, true);
            }
        }

        /// <summary>
        /// Refreshes the camera's border and motion-zone overlay and its text. It does nothing
        /// unless the camera is streaming live or has a playback file. A call from another thread
        /// is re-posted to the UI thread.
        /// </summary>
        public void UpdateOverlayInfo(bool redraw)
        {
            ICamera localCamera= null;
            lock (m_Lock_Camera)
            {
                localCamera = m_Camera;
            }

            if (!IsCameraNotNullAndStreamingActive(localCamera))
                return;

            if (InvokeRequired)
            {
                // This method should only be called on the UI thread
                this.BeginInvoke(new Action<bool>(UpdateOverlayInfo), redraw);
                return;
            }

            // Checked again under the lock because the camera may have been swapped or stopped
            // while the call was being posted.
            lock (m_Lock_Camera)
            {
                localCamera = m_Camera;
                if (!IsCameraNotNullAndStreamingActive(localCamera))
                    return;

                bool isCameraSelected = false;
                bool forceAll = false;

                localCamera.Overlay_UpdateBorder(C.Color_CalbeliaTealAccent, IsSelected);
                localCamera.Overlay_ForceDrawAllMotionZones(forceAll);

                bool bVideoIsFullSize = false;

                // With both flags false, showMzs is false and the motion zones are hidden.
                bool showMzs = (!forceAll) && (bVideoIsFullSize);
                localCamera.Overlay_HideMotionZones(!showMzs);
                UpdateOverlayText(localCamera, false);
            }
        }

        /// <summary>
        /// Builds "number and name" for the panel titles, then adds the live or playback mode for
        /// the camera's overlay text, e.g. title plus a space plus the live label in live mode. The
        /// camera redraws its overlay only when redraw is set. The camera must not be null.
        /// </summary>
        private void UpdateOverlayText(ICamera camera, bool redraw)
        {
            StringBuilder text = new StringBuilder(200);
            text.AppendFormat(CultureInfo.CurrentCulture, Resources.Window_CamNumAndName_C01_Format,
                    camera.s8CameraNumber, camera.strAssignedName);
            m_CameraOffline.Title = m_NoRecording.Title = text.ToString();
            text.Append(" ");
            text.Append((DvssMode == DvssModes.Search) ? Resources.Window_CameraMode_Playback : Resources.Window_CameraMode_Live);

            camera.Overlay_SetText(text.ToString());

            if (redraw)
                camera.RefreshOverlay(DvssMode);
        }

        #region IPersistentStateController Members

        public void SaveState(StreamWriter sw)
        {
        }

        public void RestoreState(StreamReader sr)
        {
        }

        #endregion
            
        #endregion

        #region Window Methods

        /// <summary>
        /// The window manager decides which window enters or leaves full view; the hover is
        /// invalidated so it redraws for the changed layout.
        /// </summary>
        public void ToggleFullView()
        {
            m_windowMgr.ToggleFullView(this);

            m_videoHover.Invalidate();
        }

        // Toggle image size
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            ToggleFullView();
        }

        #endregion

        #region Drag and Drop

        /// <summary>
        /// Allows a move whenever this window has a camera. The blue border flashes only when the
        /// dragged camera is a different camera.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            var camera = m_Camera;
            if (camera != null)
            {
                e.Effect = DragDropEffects.Move;
                // The drag carries the camera object itself, as set by DoDragDrop in
                // BeginCameraDrag.
                CCamera tag1 = e.Data.GetData(typeof(CCamera)) as CCamera;
                if (tag1 != null && tag1 != camera)
                {
                    // Only flash for legitimate drags
                    UpdateBorderAndRefreshOverlay(camera, System.Drawing.Color.Blue, true);
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            // Turns the blue drag border off again for the current camera, if any.
            UpdateBorderAndRefreshOverlay(m_Camera, Color.Blue, false);
        }

        /// <summary>
        /// Sets the border and redraws the camera's overlay for the current mode; a null camera is
        /// ignored.
        /// </summary>
        private void UpdateBorderAndRefreshOverlay(ICamera camera, Color color, bool enabled)
        {
            if (camera != null)
            {
                camera.Overlay_UpdateBorder(color, enabled);
                camera.RefreshOverlay(DvssMode);
            }
        }

        /// <summary>
        /// Dropping a different camera here gives it this window's camera number and selects that
        /// window. Drops onto the same camera, or where either number is zero or negative, do
        /// nothing.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            // Let any listeners process the event first
            base.OnDragDrop(e);

            // The dragged camera is attached to the dataset
            CCamera tag1 = (e.Data.GetData(typeof(CCamera)) as CCamera);

            var targetCamera = m_Camera;
            if (tag1 != null && targetCamera != null && tag1 != targetCamera)
            {
                SByte num = tag1.s8CameraNumber;
                SByte myCameraNumber = targetCamera.s8CameraNumber;

                // Non-positive numbers are treated as unassigned and cannot be swapped.
                if (myCameraNumber <= 0 || num <= 0)
                    return;

                if ((num != myCameraNumber))
                {
                    // Animate the drop
                    Size animateSize = new Size(80, 60);
                    Rectangle rectangleFromScreen = new Rectangle(Control.MousePosition, animateSize);
                    // Centres the 80x60 starting frame on the cursor.
                    rectangleFromScreen.Offset(-animateSize.Width / 2, -animateSize.Height / 2);
                    Rectangle rectangleToScreen = RectangleToScreen(ClientRectangle);
                    AnimateDrop(5, 200, rectangleFromScreen, rectangleToScreen);

                    CameraMgr.ChangeCameraNumber(tag1, myCameraNumber);

                    m_windowMgr.SelectWindow(myCameraNumber);

                } // if ((num != myCameraNumber) // 
            }
        }

        /// <summary>
        /// Draws a frame that moves and grows from fromRectScreen toward toRectScreen, blocking the
        /// calling thread for about durationMilliseconds in total.
        /// </summary>
        protected void AnimateDrop(int steps, int durationMilliseconds, Rectangle fromRectScreen, Rectangle toRectScreen)
        {
            Rectangle widgetRect = fromRectScreen;

            for (int i = 0; i < steps; i++)
            {
                // Integer interpolation with i from 0 to steps-1, so the last frame stops one step
                // short of the target; from X 100 to X 600 in 5 steps gives 100, 200, 300, 400,
                // 500.
                widgetRect.X = fromRectScreen.X - i * (fromRectScreen.X - toRectScreen.X) / steps;
                widgetRect.Y = fromRectScreen.Y - i * (fromRectScreen.Y - toRectScreen.Y) / steps;
                widgetRect.Width = fromRectScreen.Width + i * (toRectScreen.Width - fromRectScreen.Width) / steps;
                widgetRect.Height = fromRectScreen.Height + i * (toRectScreen.Height - fromRectScreen.Height) / steps;

                // A reversible frame drawn twice at the same place erases itself, so each step
                // leaves the screen as it was; each pause is 200/5 = 40 ms with the values used on
                // drop.
                ControlPaint.DrawReversibleFrame(widgetRect, Color.Black, FrameStyle.Thick);
                System.Threading.Thread.Sleep(durationMilliseconds / steps);
                ControlPaint.DrawReversibleFrame(widgetRect, Color.Black, FrameStyle.Thick);
            }
        }

        // Prevent drag animations from showing on edges of window
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            // The drag image is hidden wherever the drop would be refused and shown wherever it
            // would be accepted.
            base.OnGiveFeedback(e);
            if (m_imageListDrag != null)
            {
                if (e.Effect != DragDropEffects.None)
                    m_imageListDrag.HideDragImage(false);
                else
                    m_imageListDrag.HideDragImage(true);
            }
        }
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            // Escape cancels the drag; other keys and buttons use the default handling.
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
            }
            else
            {
                base.OnQueryContinueDrag(e);
            }
        }

        /// <summary>
        /// Starts a drag of this window's camera from either the drag-begin timer or mouse
        /// movement, and always leaves the drag-begin point reset. DoDragDrop blocks until the drop
        /// or cancel, so the drag image is built before and removed after it. Failures are logged
        /// rather than thrown.
        /// </summary>
        public void BeginCameraDrag()
        {
            // Stopped first so the timer cannot start a second drag once this one has begun.
            if (m_Timer_DragBegin.Enabled)
                m_Timer_DragBegin.Stop();

            var camera = m_Camera;
            if (camera == null)
            {
                // Indicate we are not in a dragging state
                m_Point_DragBegin = new Point(-1,-1);
                return;
            }

            try
            {
                CreateDragImage(camera);
                DoDragDrop(camera, DragDropEffects.Move);
                DestroyDragImage();
            }
            catch (Exception exception)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), exception);
            }

            // Indicate we are not in a dragging state
            m_Point_DragBegin = new Point(-1,-1);
        }

        private void CreateDragImageWindow()
        {

        }
        private void DestroyDragImageWindow()
        {
        }

        /// <summary>
        /// Abort callback that GetThumbnailImage requires; it never asks to abort.
        /// </summary>
        private bool CreateDragImageThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Captures the current video frame as a 160x120 thumbnail and starts showing it as the
        /// drag image. When no frame is available no image is created and the drag goes on without
        /// one.
        /// </summary>
        private void CreateDragImage(ICamera camera)
        {
            Bitmap bmp = CMeldeToDxCam.GetCurrentVMRImage(camera.strMacAddress_Camera);

            if (bmp != null)
            {
                // Create thumbnail of camera for dragging
                Image thumb = bmp.GetThumbnailImage(160, 120, CreateDragImageThumbnailCallback, System.IntPtr.Zero);
                    

                // Create drag image and start drag
                ImageList img = new ImageList();
                img.ImageSize = new Size(thumb.Width, thumb.Height);
                img.Images.Add(thumb);
                m_imageListDrag = new SyriRen.Controls.ImageListDrag(img);

                // Release temporary bitmaps
                bmp.Dispose();
                thumb.Dispose();
            }

            // Handle case where vmr image could not be aquired.
            if (m_imageListDrag != null)
            {
                // Scales the press point from window pixels to thumbnail pixels; a press at
                // 320,240 in a 640x480 window gives 80,60 in a 160x120 thumbnail, so the image is
                // held where it was grabbed.
                Size sz = m_imageListDrag.ImageSize;

                // special case m_Point_DragBegin as speciified by {-1,-1}
                Point pBeginImagePercent = new Point(
                    (int)(sz.Width * 1.0 * m_Point_DragBegin.X / (Width * 1.0)),
                    (int)(sz.Height * 1.0 * m_Point_DragBegin.Y / (Height * 1.0)));

                // Use drag image, but offset to position drag point in image
                m_imageListDrag.StartDrag(0, pBeginImagePercent.X, pBeginImagePercent.Y);
            }
        }

        /// <summary>
        /// Ends the drag image and releases it; does nothing when no image was created.
        /// </summary>
        private void DestroyDragImage()
        {
            if (m_imageListDrag != null)
            {
                // Release temporary resources
                m_imageListDrag.CompleteDrag();
                m_imageListDrag.Dispose();
                m_imageListDrag = null;
            }
        }

        /// <summary>
        /// Reached only when the left button has stayed down past the double-click time, since
        /// mouse up stops the timer.
        /// </summary>
        private void m_Timer_DragBegin_Tick(object sender, EventArgs e)
        {
            BeginCameraDrag();
        }

        #endregion

        #region mouse events

        /// <summary>
        /// Lets the camera's renderer paint into this window, but only while the layout is not
        /// frozen. When nothing was rendered, it queues another invalidation of the window and its
        /// children. Repaints therefore repeat until a frame is drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // If video not rendered then recall this method later
            var camera = m_Camera;
            if (camera != null)
            {
                bool videoRendered
                    = CMeldeToDxCam.OnPaint(camera.strMacAddress_Camera, !m_windowMgr.IsLayoutFrozen());
                if (!videoRendered)
                {
                    BeginInvoke((MethodInvoker)(() => this.Invalidate(true)));
                }
            }
        }

        /// <summary>
        /// Selects this camera's window; cameras without a positive number are ignored.
        /// </summary>
        private void NoVideo_Click(Object sender, EventArgs e)
        {
            var camera = m_Camera;
            if (camera != null && camera.s8CameraNumber > 0)
                m_windowMgr.SelectWindow(camera.s8CameraNumber);
        }

        private void NoVideo_DoubleClick(Object sender, EventArgs e)
        {
            ToggleFullView();
        }

        /// <summary>
        /// Mouse presses do nothing without a camera. A left press may prepare a drag, and Shift
        /// with the right button opens this camera's settings page.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (m_Camera == null)
                return;
            
            if (e.Button == MouseButtons.Left)
            {
                CImageWindow_MouseDown_LeftClick(e.Location);
            }
            if ((e.Button == MouseButtons.Right) && (ModifierKeys == Keys.Shift))
            {
                CImageWindow_MouseDown_ShiftRightClick(e.Location);
            }
        }

        /// <summary>
        /// Drags are prepared only when no full-view window exists and the layout holds more than
        /// one image. The timer interval is just past the double-click time, so a double click ends
        /// with mouse up before it fires.
        /// </summary>
        void CImageWindow_MouseDown_LeftClick(Point MouseDownPt)
        {
            if ((m_windowMgr.FullViewWindow == null) && (m_windowMgr.ActiveLayoutStyleEnum != ImageLayoutStyle.OneImage))
            {
                // Prepare for drag
                m_Point_DragBegin = MouseDownPt;

                // Wait for double-click...
                m_Timer_DragBegin.Interval = SystemInformation.DoubleClickTime + 10;
                m_Timer_DragBegin.Start();
            }
        }

        void CImageWindow_MouseDown_ShiftRightClick(Point MouseDownPt)
        {
            var camera = m_Camera;
            if (camera != null)
            {
                G.Settings.ShowDialog(SettingsPageId.Camera, camera.s8CameraNumber);
            }
        }


        /// <summary>
        /// A drag begins once the mouse moves at least half the system drag size on either axis
        /// from the press point; with a 4x4 drag size that is 2 pixels.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (m_Point_DragBegin.X >= 0)
            {
                if (Math.Abs(m_Point_DragBegin.X - e.X) >= SystemInformation.DragSize.Width / 2 ||
                    Math.Abs(m_Point_DragBegin.Y - e.Y) >= SystemInformation.DragSize.Height / 2)
                {
                    BeginCameraDrag();
                }
            }
        }

        /// <summary>
        /// Ends any pending drag, selects this camera's window, and opens the camera menu for a
        /// plain right click while video shows.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (m_Point_DragBegin.X >= 0)
            {
                // Indicate we are not in a dragging state
                m_Point_DragBegin = new Point(-1, -1);

                if (m_Timer_DragBegin.Enabled)
                    m_Timer_DragBegin.Stop();
            }

            var camera = m_Camera;
            if (m_mainForm != null && camera != null)
            {
                // Selection is requested on every mouse up while a camera is assigned, including
                // after a drag ends.
                m_windowMgr.SelectWindow(camera.s8CameraNumber);
            }

            // A right click on the video, passed on by the see-through part of the hover above it,
            // opens the camera's menu as the hover does.
            if (e.Button == MouseButtons.Right && ModifierKeys != Keys.Shift && camera != null &&
                m_currentState.MyWhatToShow == WhatToShow.WTS_Video)
            {
                m_videoHover.ShowCameraMenu(this, e.Location);
            }
        }

        #endregion

        #region video window hover

        /// <summary>
        /// Shows the hover owned by the main form over this window's screen area when it isn't
        /// already shown.
        /// </summary>
        private void ShowHover()
        {
            if (!m_videoHover.Visible)
            {
                m_videoHover.Show(m_mainForm.FormInstance);
                m_videoHover.Bounds = RectangleToScreen(ClientRectangle);

                // Places the main form directly below the hover in the z-order without moving,
                // sizing or activating it, keeping the hover on top of the main form.
                User32.SetWindowPos(m_mainForm.FormInstance.Handle, m_videoHover.Handle, 0, 0, 0, 0,
                    User32.SetWindowPosFlags.SWP_NOSIZE | User32.SetWindowPosFlags.SWP_NOMOVE | User32.SetWindowPosFlags.SWP_NOACTIVATE);
                // Dialogs owned by the main form are raised again so they stay above the hover's
                // owner.
                RaiseOwnedForms();
            }
        }

        /// <summary>
        /// The main form is brought to the front before the hover is hidden, unless it is minimised or hidden
        /// (under Mono a window manager restores a minimised form that is raised).
        /// </summary>
        private void HideHover()
        {
            // Skipped while the main form is hidden or minimised, so hiding the hover never
            // restores it.
            if (m_mainForm.FormInstance.Visible && m_mainForm.FormInstance.WindowState != FormWindowState.Minimized)
            {
                m_mainForm.FormInstance.BringToFront();
                RaiseOwnedForms();
            }

            m_videoHover.Visible = false;
        }

        /// <summary>
        /// Windows keeps owned windows (a modal dialog of the main window, and its own dialogs) above their owner;
        /// Mono raises the owner alone. Application.OpenForms is walked (owners open before the forms they own), as
        /// Mono's ShowDialog gives a dialog its owner without adding it to OwnedForms.
        /// </summary>
        private void RaiseOwnedForms()
        {
            // The list grows during the walk, so a dialog owned by an already raised dialog is
            // raised too. Forms with no owner never match, as the list holds no null.
            List<Form> raised = new List<Form> { m_mainForm.FormInstance };
            foreach (Form form in Application.OpenForms)
            {
                if (form.Visible && raised.Contains(form.Owner))
                {
                    form.BringToFront();
                    raised.Add(form);
                }
            }
        }

        /// <summary>
        /// After activation the hover is kept only if the mouse is over it and this visible window
        /// is showing video; otherwise it is hidden.
        /// </summary>
        void MainForm_Activated(object sender, EventArgs e)
        {
            if (Visible)
            {
                bool result = m_videoHover.Bounds.Contains(Control.MousePosition);
                if (result && m_currentState.MyWhatToShow == WhatToShow.WTS_Video)
                {
                    ShowHover();
                    return;
                }
            }

            HideHover();
        }

        /// <summary>
        /// The hover is shown only when one of the application's forms is active and video is
        /// showing.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            if (Form.ActiveForm == null)
            {
                return;
            }

            if (m_currentState.MyWhatToShow == WhatToShow.WTS_Video)
            {
                ShowHover();
            }
        }

        /// <summary>
        /// Keeps the hover when the mouse left this window onto the hover itself.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!(m_videoHover.IsMouseOverControl))
            {
                HideHover();
            }
        }

        /// <summary>
        /// When the hover loses mouse capture it is hidden unless the cursor is still over this
        /// window.
        /// </summary>
        void m_LiveHover_MouseCaptureChanged(object sender, EventArgs e)
        {
            if (!(IsMouseOver))
                HideHover();
        }

        /// <summary>
        /// Cursor.Position is in screen coordinates, so it is converted to client coordinates
        /// before testing against the client area.
        /// </summary>
        private bool IsMouseOver
        {
            get
            {
                Point p = PointToClient(Cursor.Position);
                return this.ClientRectangle.Contains(p);
            }
        }

        #endregion // video window hover

        #region event listeners

        /// <summary>
        /// A discovery change can move the window between finding, offline and video, so the whole
        /// state is re-evaluated.
        /// </summary>
        private void OnCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
        {
            UpdateWindowState();
        }
  
        private void OnCameraOverlayInfoChanged(object sender, CCamera.CameraEventArgs e)
        {
            UpdateOverlayInfo(true);
        }

        /// <summary>
        /// Refreshes the camera's overlay text under the camera lock, and only while it streams
        /// live or has a playback file.
        /// </summary>
        private void OnCameraOverlayTextChanged(object sender, CCamera.CameraEventArgs e)
        {
            lock (m_Lock_Camera)
            {
                if (IsCameraNotNullAndStreamingActive(m_Camera))
                {
                    UpdateOverlayText(m_Camera, true);
                }
            }
        }

        /// <summary>
        /// True for a camera that is ready and streaming live, or one whose playback state has a
        /// file, in either mode.
        /// </summary>
        private bool IsCameraNotNullAndStreamingActive(ICamera camera)
        {
            return (camera != null) &&
                ((camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady && camera.bStreamingActive) ||
                   (camera.PB_State != CCamera.PlaybackState.State_NoFile));
        }

        /// <summary>
        /// Falls back to the global camera manager when none was passed to the constructor, and
        /// caches it.
        /// </summary>
        private ICameraManager CameraMgr
        {
            get
            {
                if (m_cameraMgr == null)
                {
                    m_cameraMgr = G.CameraMgr;
                }
                return m_cameraMgr;
            }
        }

        #endregion

        #region IImageWindow Members

        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// While frozen, UpdateWindowState returns immediately and the finding progress bar stops
        /// advancing. Unfreezing runs one update to catch up with anything missed.
        /// </summary>
        public void FreezeImage(bool value)
        {
            m_isFrozen = value;
            if (!value)
            {
                UpdateWindowState();
            }
        }

        #endregion

        #region various

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            m_visibleFromAnyThread = Visible; // to see it from any thread
        }

        /// <summary>
        /// Renders window index, cached visibility, handle in hex, tiled bounds and, when present,
        /// the camera number and address. It uses only cached or plain fields so it can be called
        /// from any thread.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(100);
            builder.Append("{Wnd:#").Append(m_s8WindowIndex)
                .Append(", Vis:").Append(m_visibleFromAnyThread)
                .Append(", hwnd:0x").Append(m_hWnd.ToInt32().ToString("x"))
                .Append(", tBounds:").Append( new Rectangle(m_TiledWindowLocation, m_TiledWindowSize));

            if (m_Camera != null)
            {
                builder.Append(", cam #").Append(m_Camera.s8CameraNumber)
                       .Append(" mac:").Append(m_Camera.strMacAddress_Camera);
            }
            return builder.Append("}")
                .ToString();
        }

        #endregion various

        /// <summary>
        /// Read from the main form's controller on every use, so a mode change applies on the next
        /// update.
        /// </summary>
        private DvssModes DvssMode { get { return m_mainForm.DvssController.DvssMode; } }

        /// <summary>
        /// Explicit interface member passing straight through to the control's Tag.
        /// </summary>
        object IImageWindow.Tag
        {
            get{return Tag; }
            set{Tag = value; }
        }

        #region Nested Types

        /// <summary>
        /// Snapshot of what a window shows and where. Its three comparisons group the fields into
        /// content, bounds and camera; MyTargetHwnd is compared by none of them.
        /// </summary>
        public struct CVideoWindowState
        {
            public WhatToShow MyWhatToShow;
            public Size MySize;
            public Point MyLocation;
            public IntPtr MyTargetHwnd;
            public SByte MyCamIndex;
            public bool MyCamDetected;

            public bool SameWhatToShow(CVideoWindowState otherState)
            {
                return (MyWhatToShow == otherState.MyWhatToShow);
            }

            public bool SameBounds(CVideoWindowState otherState)
            {
                return MyLocation == otherState.MyLocation && MySize == otherState.MySize;
            }

            public bool SameCameraState(CVideoWindowState otherState)
            {
                return MyCamIndex == otherState.MyCamIndex && MyCamDetected == otherState.MyCamDetected;
            }
        }

        /// <summary>
        /// Content a window can show. Undefined is set only by ClearWindowState, so the first real
        /// state always differs.
        /// </summary>
        public enum WhatToShow
        {
            WTS_Undefined = 0,
            WTS_Nothing,
            WTS_Background,
            WTS_Finding,
            WTS_Offline,
            WTS_Video,
            WTS_NoRecording,
            WTS_PendingDownload,
            WTS_Disabled
        }

        #endregion
    }
}
