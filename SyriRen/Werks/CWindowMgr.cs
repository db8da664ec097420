/*
 * Keeps an array of up to sixteen image windows inside a host control, places them with the active
 * ImagesLayoutStrategy and binds camera number n to window index n-1. Layout changes go through
 * TrySetActiveLayoutStyle or RefreshLayout into SetStrategy, which creates missing windows.
 * UpdateWindowsSizeAndLocation then places the windows and ComputeWindowAssignmentsForActiveLayout
 * assigns cameras to them. A full-view window overrides the active strategy with a one-image
 * strategy until it is cleared, and full-screen mode swaps the host control for a separate form.
 * Camera manager events trigger relayout and reassignment. When restored state allows it,
 * SuspendLayout detaches those events and unbinds all cameras, and the last matching ResumeLayout
 * rebuilds after a 50 ms timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

using SyriRen.Logging;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.ImageWindows;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks
{
    public class CWindowMgr : IWindowManager, IPersistentStateController, IObjectCreateDestroyObserver
    {
        #region Public Fields
        /// <summary>
        /// Threshold for stream resolution: a camera whose window is narrower than 480 or shorter
        /// than 360 pixels gets the low-resolution stream (see IsLowResolution).
        /// </summary>
        public const int HIGH_RES_VIDEO_WIDTH = 480;
        public const int HIGH_RES_VIDEO_HEIGHT = 360;
        #endregion // Public Fields

        #region Private Fields
        /// <summary>
        /// Active ImageLayoutStyle held as a long so Interlocked can read and swap it atomically;
        /// TryPickBestWindowLayoutForNumberOfCameras compares it directly with the camera count.
        /// </summary>
        private long m_activeLayoutStyleValue;
        /// <summary>
        /// Gates SuspendLayout and ResumeLayout. Only RestoreState sets it, so until state is
        /// restored both calls do nothing.
        /// </summary>
        private bool m_allowSuspendLayout;
        /// <summary>
        /// Only FourImages makes RefreshLayout choose symmetric strategies; Undefined stops
        /// SetWindowSizeAndLocation from placing windows outside full view.
        /// </summary>
        private ImageLayoutStyle m_UserSelectedLayout;
        private WindowLayoutMode m_activeWindowLayoutMode;
        /// <summary>
        /// Host used in Normal mode, kept so that leaving full-screen mode can move the windows
        /// back into it.
        /// </summary>
        private Control m_normalVideoWindowsContainer;
        /// <summary>
        /// Current host of all windows: either the normal container or the full-screen form.
        /// </summary>
        private Control m_videoWindowsContainer;
        private FullScreenWindowsContainerForm m_fullScreenContainer;
        /// <summary>
        /// One-based camera number of the selected window, whose window index is this value minus
        /// one; zero until a selection is made.
        /// </summary>
        private long m_selectedCameraNumber;
        private IMainForm m_mainForm;
        private ICameraManager m_cameraMgr;
        /// <summary>
        /// While true, TrySetActiveLayoutStyle and the UserSelectedLayout setter do nothing; it is
        /// true only during UpdateImagesLayoutGUIElements.
        /// </summary>
        private volatile bool m_internalImageLayoutChanges;
        /// <summary>
        /// Incremented once per created window. IsValidWindowIndex and DoForAllWindows treat
        /// indices below it as existing slots, and SetStrategy starts creating windows at this
        /// index.
        /// </summary>
        private long m_createdWindowsCount;
        /// <summary>
        /// Window currently enlarged by the one-image strategy; null while full view is off.
        /// </summary>
        private IImageWindow m_fullViewWindow;
        /// <summary>
        /// Indexed by window index 0..15, matching camera numbers 1..16 in
        /// ComputeWindowAssignmentsForActiveLayout.
        /// </summary>
        private readonly IImageWindow[] m_windows = new IImageWindow[16];
        private ImagesLayoutStrategy m_activeLayout;
        /// <summary>
        /// Created on the first ToggleFullView that turns full view on, and used to size the
        /// full-view window.
        /// </summary>
        private ImagesLayoutStrategy m_oneImageLayout;
        /// <summary>
        /// Zero/one flag guarding UpdateWindowsSizeAndLocation: a call that arrives while another
        /// is running is dropped, not queued.
        /// </summary>
        private long m_updateWindowsSizeAndLocationRequests;
        private WindowsFactory m_windowFactory;
        /// <summary>
        /// Zero/one flag that makes SelectWindow non-reentrant; nested calls return at once.
        /// </summary>
        private int m_selectWindowRequestsCount;
        /// <summary>
        /// Result generator for the bool overload of DoForAllWindows. Every predicate passed to
        /// that overload here returns false, so the loop visits all windows.
        /// </summary>
        private Func<int, IImageWindow, bool> m_defaultResultGenerator = (index, window) => true;
        /// <summary>
        /// One-shot 50 ms timer that finishes ResumeLayout. It is reused through Change, so
        /// repeated resumes restart the delay.
        /// </summary>
        private System.Threading.Timer m_postponeResumeTimer;
        /// <summary>
        /// Nesting count of SuspendLayout calls; the layout counts as frozen while it is above
        /// zero.
        /// </summary>
        private long m_freezeLayoutRequests;
        /// <summary>
        /// Last container size handled, so SizeChanged events without a real size change are
        /// skipped.
        /// </summary>
        private Size m_lastProcessedContainerSize = Size.Empty;
        private readonly Object m_pagesLock = new Object();
        /// <summary>
        /// Serialises ComputeWindowAssignmentsForActiveLayout, which takes it with a 100 ms
        /// timeout.
        /// </summary>
        private readonly object m_lock_ComputeWindowAssignments = new object();
        #endregion Private Fields

        #region Constructor & Destructor
        /// <summary>
        /// Dependencies that are not passed fall back to the G instances. The user layout starts as
        /// SixImages while the strategy is the one for Undefined, and SetStrategy creates as many
        /// windows as that strategy holds. No host is set here, so windows are placed only after
        /// SetNormalWindowLayoutModeContainerWindow.
        /// </summary>
        public CWindowMgr(IMainForm mainForm = null, ICameraManager camMgr = null, ISplashScreenController splashScreenController = null, WindowsFactory wndFactory = null)
        {
            // Only a debug check; release builds fall back to G.CameraMgr.
            Debug.Assert(camMgr != null, "CWindowManager - Camera Manager not specified.");
            m_cameraMgr = camMgr ?? G.CameraMgr;

            m_windowFactory = wndFactory ?? new WindowsFactory();

            m_mainForm = mainForm ?? G.MainForm;
            // Any DVSS mode change refreshes the state of all windows through OnDvssModeChanged.
            m_mainForm.DvssController.OnDvssModeChanged_Phase1 += OnDvssModeChanged;
            ISplashScreenController splashScreen = splashScreenController ?? G.GetInstance();
            splashScreen.ChangeSplashTextAndProgress(Resources.InitWindowManager);

            m_UserSelectedLayout = ImageLayoutStyle.SixImages;
            SetStrategy(AsymmetricImagesLayoutStrategy.GetStrategyForLayout(ImageLayoutStyle.Undefined));

            m_selectedCameraNumber = 0;
        }

        public void RegisterForEventNotifications()
        {
        }

        private void OnDvssModeChanged(DvssModes NewMode)
        {
            UpdateWindowState_AllWindows();
        }
        #endregion //Constructor

        #region Public Methods
        public ImagesLayoutStrategy ActiveLayout
        {
            // CompareExchange with null for both values is an atomic read of the reference; it
            // never changes the field.
            get { return Interlocked.CompareExchange(ref m_activeLayout, null, null); }
        }

        public IImageWindow FullViewWindow
        {
            get { return m_fullViewWindow; }
            set
            {
                if (m_fullViewWindow == value)
                {
                    return;
                }
                
                if (value == null)
                {
                    ClearFullViewMode();
                    return;
                }

                // m_fullViewWindow is cleared before SetWindowSizeAndLocation because that method
                // places windows with the active strategy only when no full-view window is set.
                if (m_fullViewWindow != null)
                {
                    IImageWindow oldFullViewWindow = m_fullViewWindow;
                    m_fullViewWindow = null;
                    oldFullViewWindow.bIsFullViewWindow = false;
                    SetWindowSizeAndLocation(oldFullViewWindow, VideoWindowArea);
                }

                m_fullViewWindow = value;
                m_fullViewWindow.bIsFullViewWindow = true;
                // With m_fullViewWindow set, SetWindowSizeAndLocation only sizes the new full-view
                // window through OneImageLayout and leaves the others where they are; window
                // states are cleared and refreshed around it.
                UpdateWindowsSizeAndLocation();
            }
        }

        public bool IsFullViewActivated()
        {
            return m_fullViewWindow != null;
        }

        public bool IsFullViewWindow(IImageWindow window) {
            return m_fullViewWindow == window;
        }
        
        /// <summary>
        /// Empty when there is no host; otherwise derived from the host's client area.
        /// </summary>
        public Rectangle CalculateFullViewWindowBounds()
        {
            if (m_videoWindowsContainer == null)
            {
                return Rectangle.Empty;
            }

            // Shrinks the area by 2 px on each side. The one cell of a 1x1 grid gets the largest
            // 4:3 (1.3333334) rectangle centred in it.
            Rectangle videoWindowArea = Rectangle.Inflate(this.VideoWindowArea, -2, -2);
            Rectangle rc = ImagesLayoutStrategy.CalculateWindowBounds(0, videoWindowArea, 1, 1, 2, 2, 1.3333334f);

            return rc;
        }

        /// <summary>
        /// Needs both a full-view window and a host; otherwise it does nothing. The released window
        /// is placed by the active strategy over the client area. States are then refreshed for the
        /// windows counted by OneImageLayout, or for all created windows while that strategy does
        /// not exist yet.
        /// </summary>
        public void ClearFullViewMode() {
            IImageWindow keepFullViewWindow = m_fullViewWindow;
            if (keepFullViewWindow == null || m_videoWindowsContainer == null)
            {
                return;
            }

            m_fullViewWindow = null;
            keepFullViewWindow.bIsFullViewWindow = false;
            SetWindowSizeAndLocation(keepFullViewWindow, m_videoWindowsContainer.ClientRectangle);
            UpdateWindowsState(OneImageLayout);
        }

        /// <summary>
        /// Only the first of nested calls, taking the count from zero to one, detaches camera
        /// events, unbinds every camera from its window and stops its live video; later calls only
        /// count.
        /// </summary>
        public void SuspendLayout()
        {
            if (m_allowSuspendLayout)
            {
                if (Interlocked.Increment(ref m_freezeLayoutRequests) == 1)
                {
                    DetachEventHandlers(m_cameraMgr);
                    ResetWindowsAssignmentsAndStopStream();
                }
            }
        }

        /// <summary>
        /// When the count drops below one, the rebuild is deferred 50 ms on a timer thread, and
        /// another resume within that time restarts the delay. While the app is terminating the
        /// method returns before the counter is changed.
        /// </summary>
        public void ResumeLayout()
        {
            if (m_allowSuspendLayout)
            {
                if (G.bAppTerminating || m_mainForm == null)
                {
                    return;
                }

                if (Interlocked.Decrement(ref m_freezeLayoutRequests) < 1)
                {
                    if (m_postponeResumeTimer == null) {
                        m_postponeResumeTimer = new System.Threading.Timer(OnEndDelayAfterResumeTick, null, 50, Timeout.Infinite);
                        return;
                    }

                    m_postponeResumeTimer.Change(50, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// For each created window, it clears the camera's link to the window, stops its video and
        /// assigns null to the window. assignmentsCount stays zero because a null camera is never
        /// counted.
        /// </summary>
        private void ResetWindowsAssignmentsAndStopStream()
        {
            int assignmentsCount = 0;
            this.DoForAllWindows(
                (index, window) =>
                {
                    ICamera camera = window.MyCamera;
                    if (camera != null)
                    {
                        camera.MyWindow = null;
                        camera.StopLiveVideo(false);
                    }
                    this.SetupWindowForIndex(index, null, ref assignmentsCount);
                    return false;
                });
        }

        /// <summary>
        /// Runs on a timer thread. If matching the style to the camera count changed it, that path
        /// has already recomputed assignments; otherwise they are recomputed here with forced, so
        /// the lock is retried until it is taken. Events are reattached only after assignment, and
        /// the repaint is marshalled to the UI thread.
        /// </summary>
        private void OnEndDelayAfterResumeTick(object state) {
            if (G.bAppTerminating || m_mainForm == null)
            {
                return;
            }

            bool wasAdjusted = TryPickBestWindowLayoutForNumberOfCameras();
            if (!wasAdjusted)
            {
                ComputeWindowAssignmentsForActiveLayout(true);
            }
            AttachEventHandlers(m_cameraMgr);

            m_mainForm.BeginInvoke(new MethodInvoker(() =>
            {
                ContainerWindow.Invalidate(true);
            }), null);
        }

        public bool IsLayoutFrozen()
        {
            return Interlocked.Read(ref m_freezeLayoutRequests) > 0;
        }

        /// <summary>
        /// A renumbered camera belongs to a different window, so full view is dropped and all
        /// sixteen slots are reassigned, waiting for the lock if needed.
        /// </summary>
        private void OnAnyCameraNumberChanged(object sender, CCamera.CameraEventArgs e)
        {
            ClearFullViewMode();
            ComputeWindowAssignmentsForActiveLayout(true);
        }

        /// <summary>
        /// A new camera can change the count, so the style is matched to it; that path also
        /// recomputes assignments when the style changes.
        /// </summary>
        private void OnCameraObjectCreated(object sender, CCameraMgr.CameraMgrEventArgs e) {
            ClearFullViewMode();
            TryPickBestWindowLayoutForNumberOfCameras();
        }

        private void CameraMgr_OnAnyCameraEnabledSearchChanged(object sender, CCamera.CameraEventArgs e)
        {
            // Not forced: if another pass holds the lock for more than 100 ms, this pass is
            // skipped.
            ComputeWindowAssignmentsForActiveLayout();
        }

        private void CameraMgr_OnAnyCameraRemoved(object sender, CCameraMgr.CameraRemovedEventArgs e)
        {
            ClearFullViewMode();
            TryPickBestWindowLayoutForNumberOfCameras();

            // Selection moves to camera 1 only when the selected number equals both the removed
            // camera's number and the manager's current count plus one; for example, a count of 4
            // with camera 5 selected and removed.
            sbyte selectedCameraNumber = SelectedCameraNumber;
            if (selectedCameraNumber == e.OldCameraNumber && selectedCameraNumber == m_cameraMgr.u8NumCameraObjects + 1) {
                SelectWindow((sbyte)1);
            }
        }

        /// <summary>
        /// Stores the normal host and makes it current. If it is already current, the
        /// ContainerWindow setter does nothing; passing null throws there once a host has been set.
        /// </summary>
        public void SetNormalWindowLayoutModeContainerWindow(Control container)
        {
            if (m_normalVideoWindowsContainer != container)
            {
                m_normalVideoWindowsContainer = container;
            }

            // Auto Switch to default/previous Layout Mode.
            ContainerWindow = m_normalVideoWindowsContainer;
        }

        public Control ContainerWindow
        {
            get { return m_videoWindowsContainer; }
            // Moving to a new host unhooks the size event, removes every window from the old host,
            // adds them to the new one and drops any full view. Setting the current host again
            // does nothing.
            private set
            {
                if (m_videoWindowsContainer != value)
                {
                    if (value == null) 
                    {
                        throw new ArgumentNullException("ContainerWindow");
                    }

                    if (m_videoWindowsContainer != null) 
                    {
                        m_videoWindowsContainer.SizeChanged -= OnContainerSizeChanged;
                        PopWindowsFromContainer(m_videoWindowsContainer);
                    }

                    m_videoWindowsContainer = value;
                    m_videoWindowsContainer.SizeChanged += OnContainerSizeChanged;
                    PushWindowsIntoContainer(m_videoWindowsContainer);
                    if (this.IsFullViewActivated())
                    {
                        this.ClearFullViewMode();
                    }
                    // Sizes are recomputed from the new client area before cameras are reassigned,
                    // and SetupWindowForIndex uses those window sizes to pick stream resolution.
                    UpdateWindowsSizeAndLocation();
                    ComputeWindowAssignmentsForActiveLayout();
                }
            }
        }

        /// <summary>
        /// Setting goes through TrySetActiveLayoutStyle and may be ignored.
        /// </summary>
        public ImageLayoutStyle ActiveLayoutStyleEnum
        {
            get { return (ImageLayoutStyle) Interlocked.Read(ref m_activeLayoutStyleValue); }
            set { TrySetActiveLayoutStyle(value); }
        }

        /// <summary>
        /// Ignored when the style is unchanged and no full view is on, or during internal GUI
        /// updates; an unchanged style with full view on still clears it. The strategy itself comes
        /// from RefreshLayout, which uses the camera count and UserSelectedLayout, not value.
        /// Returns true when it acted.
        /// </summary>
        private bool TrySetActiveLayoutStyle(ImageLayoutStyle value)
        {
            if (((ActiveLayoutStyleEnum == value) && !IsFullViewActivated()) || m_internalImageLayoutChanges)
            {
                return false;
            }

            AtomicSetActiveLayoutStyleEnumValue(value);
            ClearFullViewMode();
            RefreshLayout();
            UpdateWindowsSizeAndLocation();
            ComputeWindowAssignmentsForActiveLayout();
            UpdateWindowsVisibility();
            return true;
        }

        /// <summary>
        /// Windows whose index is below the strategy's image count are shown and the rest hidden.
        /// It is skipped while frozen and reposts itself to the main form when called off the UI
        /// thread.
        /// </summary>
        public void UpdateWindowsVisibility()
        {
            if (IsLayoutFrozen())
            {
                return;
            }

            if (m_mainForm != null && m_mainForm.InvokeRequired)
            {
                m_mainForm.BeginInvoke(new MethodInvoker(UpdateWindowsVisibility), null);
                return;
            }

            int visibleImagesCount = ActiveLayout.ImagesCount;
            DoForAllWindows(
                (index, window) =>
                { 
                    window.Control.Visible = index < visibleImagesCount;
                    return false;
                });
        }

        private ImagesLayoutStrategy OneImageLayout
        {
            get { return Interlocked.CompareExchange(ref m_oneImageLayout, null, null); }
            set { Interlocked.Exchange(ref m_oneImageLayout, value); }
        }

        public void UpdateWindowsSizeAndLocation()
        {
            UpdateWindowsSizeAndLocation(ActiveLayout);
        }
        /// <summary>
        /// Clears states, places windows and refreshes states for the windows counted by strategy.
        /// Skipped while frozen, and a call that overlaps a running one on any thread is dropped.
        /// The state refresh may be posted to the UI thread and run after the flag is reset.
        /// </summary>
        public void UpdateWindowsSizeAndLocation(ImagesLayoutStrategy strategy)
        {
            if (IsLayoutFrozen())
            {
                return;
            }

            if (Interlocked.CompareExchange(ref m_updateWindowsSizeAndLocationRequests, 1, 0) == 0)
            {
                ClearWindowStates(strategy);
                SetWindowsSizeAndLocation(strategy);
                UpdateWindowsState(strategy);
                Interlocked.Exchange(ref m_updateWindowsSizeAndLocationRequests, 0);
            }
        }

        public WindowLayoutMode ActiveWindowLayoutMode
        {
            get { return m_activeWindowLayoutMode; }
            set
            {
                if (value != m_activeWindowLayoutMode)
                {
                    m_activeWindowLayoutMode = value;
                    switch (value)
                    {
                        case WindowLayoutMode.FullScreen:
                            if (m_fullScreenContainer != null)
                            {
                                m_fullScreenContainer.Close(); // close any previous fullScreen container.
                            }

                            // Full view is dropped and the GUI layout control is set back to the
                            // active layout before the host changes.
                            if (IsFullViewActivated()) {
                                ClearFullViewMode();
                                UpdateImagesLayoutGUIElements(ActiveLayout.Layout);
                            }

                            Form apphandle = m_mainForm.FormInstance;
                            m_fullScreenContainer = new FullScreenWindowsContainerForm(apphandle);
                            // The main form is hidden before the container switch so the windows
                            // move into the full-screen form. That form is shown owned by the
                            // hidden main form, before the windows move in: a window whose handle
                            // is made while the form has none stays unmapped under a window manager.
                            apphandle.Hide();
                            m_fullScreenContainer.Show(apphandle);
                            // Change the active container to the FullScreen Container
                            ContainerWindow = m_fullScreenContainer;
                            m_fullScreenContainer.FormClosed += this.FullScreenContainer_FormClosed;
                            break;
                        case WindowLayoutMode.Normal:
                            // The host switch happens before the full-screen form closes, so the
                            // windows are already out of it when it goes away.
                            ContainerWindow = m_normalVideoWindowsContainer;// return to the preview one
                            if (m_fullScreenContainer != null)
                            {
                                // Closing raises FullScreenContainer_FormClosed, whose request for
                                // Normal is ignored because the mode is already Normal.
                                m_fullScreenContainer.Close();
                                if (IsFullViewActivated())
                                {
                                    ClearFullViewMode();
                                    UpdateImagesLayoutGUIElements(ActiveLayout.Layout);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// False when there is no host or the host is hidden. Otherwise true unless its top-level
        /// form is minimized; a host with no top-level Form counts as visible.
        /// </summary>
        public bool IsVideoWindowAreaVisible
        {
            get
            {
                if (m_videoWindowsContainer != null && m_videoWindowsContainer.Visible)
                {
                    Form topLevelForm = m_videoWindowsContainer.TopLevelControl as Form;
                    return topLevelForm == null || topLevelForm.WindowState != FormWindowState.Minimized;
                }

                return false;
            }
        }

        /// <summary>
        /// Also runs when the full-screen form is closed directly; clearing the field and
        /// requesting Normal moves the windows back to the normal host.
        /// </summary>
        private void FullScreenContainer_FormClosed(object sender, FormClosedEventArgs e)
        {
            Form fullScreenContainer = sender as Form;
            if (fullScreenContainer != null)
            {
                fullScreenContainer.FormClosed -= FullScreenContainer_FormClosed;                
            }
            m_fullScreenContainer = null;
            ActiveWindowLayoutMode = WindowLayoutMode.Normal;
        }

        public ImageLayoutStyle UserSelectedLayout
        {
            get { return m_UserSelectedLayout; }
            // RefreshLayout only tells FourImages from any other style, so switching between two
            // other styles keeps the same strategy unless the camera count changed. Camera
            // assignments are not recomputed here.
            set
            {
                if (m_UserSelectedLayout != value && !m_internalImageLayoutChanges)
                {
                    m_UserSelectedLayout = value;
                    RefreshLayout();
                    UpdateWindowsSizeAndLocation();
                }
            }
        }

        /// <summary>
        /// Keeps the current strategy when its image count equals the camera count and its symmetry
        /// matches. Otherwise it fetches a strategy for that count; for example, 3 cameras with
        /// FourImages selected replace an asymmetric strategy with
        /// SymmetricImagesLayoutStrategy.GetStrategyForImagesCount(3).
        /// </summary>
        private void RefreshLayout()
        {
            int numberOfImages = m_cameraMgr.u8NumCameraObjects;
            ImagesLayoutStrategy layout = this.ActiveLayout;

            if (layout.ImagesCount != numberOfImages
                || layout.Symmetric != IsSymmetricLayout())
            {
                ImagesLayoutStrategy newLayout = IsSymmetricLayout()
                    ? (ImagesLayoutStrategy)SymmetricImagesLayoutStrategy.GetStrategyForImagesCount(numberOfImages)
                    : AsymmetricImagesLayoutStrategy.GetStrategyForImagesCount(numberOfImages);

                SetStrategy(newLayout);
            }
        }

        /// <summary>
        /// Does nothing if the slot is already filled. Off the UI thread it reposts itself, so the
        /// window and the created count appear only later. With a host present, the new window is
        /// added, placed and cameras are reassigned; without one it waits for
        /// PushWindowsIntoContainer.
        /// </summary>
        private void CreateNewWindow(sbyte index)
        {
            IImageWindow window = m_windows[index];
            if (window != null)
            {
                return;
            }

            if (m_mainForm.InvokeRequired)
            {
                m_mainForm.BeginInvoke(new Action<sbyte>(CreateNewWindow), new object[] { index });
                return;
            }

            IImageWindow newWindow = m_windowFactory.CreateWindow(index, this, m_mainForm, m_cameraMgr);
            m_windows[index] = newWindow;
            Interlocked.Increment(ref m_createdWindowsCount);

            if (m_videoWindowsContainer != null)
            {
                m_videoWindowsContainer.Controls.Add(newWindow.Control);
                SetWindowSizeAndLocation(newWindow, VideoWindowArea);
                ComputeWindowAssignmentsForActiveLayout();
            }
        }

        /// <summary>
        /// Publishes the strategy atomically, then creates windows from the created count up to the
        /// strategy's image count. Windows are only ever added to m_windows, so a smaller strategy
        /// leaves the extra windows in place for UpdateWindowsVisibility to hide.
        /// </summary>
        private void SetStrategy(ImagesLayoutStrategy strategy)
        {
            Interlocked.Exchange(ref m_activeLayout, strategy);
            long createdWindowsCount = Interlocked.Read(ref m_createdWindowsCount);
            for (long window = createdWindowsCount; window < strategy.ImagesCount; window++)
            {
                CreateNewWindow((sbyte) window);
            }
        }

        /// <summary>
        /// FourImages is the only style treated as symmetric.
        /// </summary>
        private bool IsSymmetricLayout()
        {
            return m_UserSelectedLayout == ImageLayoutStyle.FourImages;
        }

        /// <summary>
        /// Public wrapper that discards whether the style changed.
        /// </summary>
        public void PickBestWindowLayoutForNumberOfCameras()
        {
            TryPickBestWindowLayoutForNumberOfCameras();
        }

        /// <summary>
        /// Frozen layouts are left alone. The camera count is cast straight to ImageLayoutStyle:
        /// with 6 cameras and a stored style value of 4,
        /// TrySetActiveLayoutStyle((ImageLayoutStyle)6) is called.
        /// </summary>
        private bool TryPickBestWindowLayoutForNumberOfCameras()
        {
            if (IsLayoutFrozen())
            {
                return false;
            }

            sbyte numberOfCameras = (sbyte)m_cameraMgr.u8NumCameraObjects;

            long curActiveLayoutStyle = Interlocked.Read(ref m_activeLayoutStyleValue);
            if (curActiveLayoutStyle != numberOfCameras)
            {
                return TrySetActiveLayoutStyle((ImageLayoutStyle)numberOfCameras);
            }
            return false;
        }

        public sbyte SelectedCameraNumber
        {
            get { return (sbyte)Interlocked.Read(ref m_selectedCameraNumber); }
        }

        public void SelectWindow(sbyte cameraNumber)
        {
            SelectWindow(cameraNumber, false);
        }

        /// <summary>
        /// Nested calls, for example from a reassignment that RefreshLayout sets off inside this
        /// method, return at once. The number is stored first. The layout may then change to reveal
        /// it, selected flags are updated and PtzController is told. The new and the previous
        /// camera both get their stream resolution checked again.
        /// </summary>
        public void SelectWindow(sbyte cameraNumber, bool changeLayoutIfNecessary)
        {
            if (Interlocked.CompareExchange(ref m_selectWindowRequestsCount, 1, 0) == 1)
            {
                return;
            }

            try {
                sbyte oldCameraNumber = (sbyte) Interlocked.Exchange(ref m_selectedCameraNumber, cameraNumber);
                // Only when asked to, and only if the camera is not already shown.
                if (changeLayoutIfNecessary && !IsCameraVisible(cameraNumber))
                {
                    ChangeActiveLayoutToShow(cameraNumber, true);
                }

                UpdateActiveLayoutSelection(cameraNumber);

                m_mainForm.PtzController.SelectedCameraNumber = cameraNumber;

                ICamera selectedCamera = m_cameraMgr.CameraNumber2Camera(cameraNumber);
                if (selectedCamera != null)
                {
                    AdjustVideoResolutionBasedOnWindowSize(selectedCamera);
                    CMeldeToDxCam.SetSelectedDevice(selectedCamera.strMacAddress_Camera);
                }

                if (oldCameraNumber != cameraNumber)
                {
                    ICamera oldCamera = m_cameraMgr.CameraNumber2Camera(oldCameraNumber);
                    if (oldCamera != null)
                    {
                        AdjustVideoResolutionBasedOnWindowSize(oldCamera);
                    }
                }
            }
            finally 
            {
                Interlocked.Exchange(ref m_selectWindowRequestsCount, 0);
            }
        }

        /// <summary>
        /// With full view on, a camera is visible only if the full-view window shows it. Otherwise
        /// camera n is visible when the strategy holds at least n images; for example, camera 5
        /// under a 4-image strategy gives 4 &gt; 4, which is false.
        /// </summary>
        private bool IsCameraVisible(sbyte cameraNumber)
        {
            if (this.IsFullViewActivated())
            {
                return m_fullViewWindow.MyCamera != null && m_fullViewWindow.MyCamera.s8CameraNumber == cameraNumber;
            }

            return this.ActiveLayout.ImagesCount > (cameraNumber - 1);
        }

        /// <summary>
        /// With full view kept, the full-view window moves to index cameraNumber - 1. Otherwise
        /// RefreshLayout runs, and it changes the strategy only if the camera count or symmetry no
        /// longer match.
        /// </summary>
        private void ChangeActiveLayoutToShow(sbyte cameraNumber, bool keepFullView)
        {
            if (keepFullView && this.IsFullViewActivated())
            {
                this.FullViewWindow = m_windows[cameraNumber - 1];
                return;
            }

            RefreshLayout();
        }

        /// <summary>
        /// Marshalled to the UI thread. Only the window at index cameraNumber - 1 is marked
        /// selected and all others are cleared, so camera number 0 leaves none selected.
        /// </summary>
        private void UpdateActiveLayoutSelection(sbyte cameraNumber)
        {
            if (m_mainForm.InvokeRequired)
            {
                m_mainForm.BeginInvoke(new Action<sbyte>(UpdateActiveLayoutSelection), new object[] { cameraNumber });
                return;
            }

            DoForAllWindows(
                (index, window) => 
                {
                    window.IsSelected = (index == (cameraNumber - 1));
                    return false;
                });
        }

        /// <summary>
        /// Ignored while frozen, and unless the window has a camera whose MAC address G.IsValidMA
        /// accepts. ActiveLayout itself is never replaced by full view. Turning it off re-places
        /// windows with the old layout and restores the GUI control unless that layout was
        /// OneImage. Turning it on sizes the window through OneImageLayout.
        /// </summary>
        public void ToggleFullView(IImageWindow window)
        {
            if (IsLayoutFrozen())
            {
                return;
            }

            if (window.MyCamera != null && G.IsValidMA(window.MyCamera.strMacAddress_Camera))
            {
                ImagesLayoutStrategy oldLayout = ActiveLayout;
                if (m_fullViewWindow != null)
                {
                    ClearFullViewMode();
                    if (ImageLayoutStyle.OneImage != oldLayout.Layout)
                    {
                        UpdateWindowsSizeAndLocation(oldLayout);
                        UpdateImagesLayoutGUIElements(oldLayout.Layout);
                    }
                }
                else
                {
                    if (OneImageLayout == null)
                    {
                        OneImageLayout = SymmetricImagesLayoutStrategy.GetStrategyForLayout(ImageLayoutStyle.OneImage);
                    }
                    FullViewWindow = window;

                    // Second pass, over the windows counted by OneImageLayout, after the setter's
                    // pass over the active strategy.
                    UpdateWindowsSizeAndLocation(OneImageLayout);
                    UpdateImagesLayoutGUIElements(ImageLayoutStyle.OneImage);
                }
            }
        }

        /// <summary>
        /// The finally clears the flag even if the controller throws, so TrySetActiveLayoutStyle
        /// and UserSelectedLayout are ignored only for the duration of this update.
        /// </summary>
        private void UpdateImagesLayoutGUIElements(ImageLayoutStyle layout)
        {
            try
            {
                m_internalImageLayoutChanges = true;
                m_mainForm.ImagesLayoutController.ImageLayout = layout;
            } finally {
                m_internalImageLayoutChanges = false;
            }
        }

        /// <summary>
        /// Returns the previous style.
        /// </summary>
        private ImageLayoutStyle AtomicSetActiveLayoutStyleEnumValue(ImageLayoutStyle value)
        {
            return (ImageLayoutStyle) Interlocked.Exchange(ref m_activeLayoutStyleValue, (long)value);
        }

        /// <summary>
        /// Null for an invalid index or for a window with no camera.
        /// </summary>
        public ICamera WinIndex2Camera(sbyte s8WinIndex)
        {
            IImageWindow window = this.WindowIndex2Window(s8WinIndex);
            return window == null ? null : window.MyCamera;
        }

        #endregion // Public Methods

        #region Private Methods
        /// <summary>
        /// Limited to the windows counted by strategy, or all created windows when it is null.
        /// </summary>
        private void ClearWindowStates(ImagesLayoutStrategy strategy)
        {
            DoForAllWindows(
                (index, window) =>
                {
                    window.ClearWindowState();
                    return false;
                },
                strategy);
        }

        /// <summary>
        /// Places windows with the active strategy without clearing or refreshing their states;
        /// skipped while frozen.
        /// </summary>
        public void SetSizeAndLocation_AllWindows()
        {
            if (IsLayoutFrozen())
            {
                return;
            }

            SetWindowsSizeAndLocation(ActiveLayout);
        }

        /// <summary>
        /// With full view on, only the full-view window is placed (by OneImageLayout, if it exists)
        /// and every other window is left untouched. Otherwise a window is placed only if the user
        /// layout is not Undefined and its index is within the strategy's image count; under a
        /// 4-image strategy, index 5 is not moved.
        /// </summary>
        private void SetWindowSizeAndLocation(IImageWindow videoWindow, Rectangle containerArea)
        {
            if (m_fullViewWindow != null) {
                if (m_fullViewWindow.s8WindowIndex == videoWindow.s8WindowIndex && OneImageLayout != null) {
                    OneImageLayout.SetWindowSizeAndLocation(videoWindow, containerArea);
                }
                return;
            }

            if (m_UserSelectedLayout == ImageLayoutStyle.Undefined || ActiveLayout.ImagesCount <= videoWindow.s8WindowIndex)
            {
                return;
            }

            ActiveLayout.SetWindowSizeAndLocation(videoWindow, containerArea);
        }

        /// <summary>
        /// Client area of the current host, or an empty rectangle without one.
        /// </summary>
        public Rectangle VideoWindowArea
        {
            get { return m_videoWindowsContainer == null ? Rectangle.Empty : m_videoWindowsContainer.ClientRectangle; }
        }

        /// <summary>
        /// Uses the host's client area; nothing happens without a host.
        /// </summary>
        private void SetWindowsSizeAndLocation(ImagesLayoutStrategy strategy)
        {
            if (m_videoWindowsContainer != null)
            {
                DoForAllWindows(
                    (index, window) =>
                    {
                        SetWindowSizeAndLocation(window, m_videoWindowsContainer.ClientRectangle);
                        return false;
                    },
                    strategy);
            }
        }

        /// <summary>
        /// Reposts itself to the UI thread when needed. A window whose stored index differs from
        /// its array slot is logged as an error but still updated.
        /// </summary>
        private void UpdateWindowsState(ImagesLayoutStrategy strategy)
        {

            if (m_mainForm != null && m_mainForm.InvokeRequired)
            {
                m_mainForm.BeginInvoke(new Action<ImagesLayoutStrategy>(UpdateWindowsState), new object[] { strategy });
                return;
            }

            DoForAllWindows(
                (index, window) =>
                {
                    Debug.Assert(window.s8WindowIndex == index, "The window index should be the same as window's index in the array.");
                    if (window.s8WindowIndex != index)
                    {
                        G.WerksEventLog.WriteInvariant(LogLevel.ERROR, "WindowMgr: UpdateWindowState_AllWindows, WinIndex should be {0}, but was {1}", index, window.s8WindowIndex);
                    }

                    window.UpdateWindowState();
                    return false;
                },
                strategy);
        }

        /// <summary>
        /// Passes a null strategy so every created window is updated; skipped while frozen.
        /// </summary>
        public void UpdateWindowState_AllWindows()
        {
            if (IsLayoutFrozen())
            {
                return;
            }
            UpdateWindowsState(null);
        }
        #endregion //Private Methods

        #region Persistence
        /// <summary>
        /// Sub-object names written by SaveState, in the order the lines are written.
        /// </summary>
        private enum PersSubObj
        {
            SelectedLayoutStyle,
            AllowSuspendLayout
        };

        /// <summary>
        /// Writes two lines, each made of the persisted object, occurrence 1, the sub-object and
        /// the value joined by colons, then a line holding only a slash. The AllowSuspendLayout
        /// line carries True or False.
        /// </summary>
        public void SaveState(StreamWriter sw)
        {
            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.WindowMgr, 1, PersSubObj.SelectedLayoutStyle, ActiveLayoutStyleEnum));
            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.WindowMgr, 1, PersSubObj.AllowSuspendLayout, m_allowSuspendLayout));
            sw.WriteLine("/");
        }

        /// <summary>
        /// The first line, the saved layout style, is read and discarded here. The second line is
        /// read only when CPers reports a file version of at least 3.4.8, and older files leave
        /// m_allowSuspendLayout as it was. Convert.ToBoolean throws FormatException for text other
        /// than True or False.
        /// </summary>
        public void RestoreState(StreamReader sr)
        {
            string wordPersObj, wordSubObj, wordOcc, sValue;

            CPers.GetParamsFromNextLine(sr, out wordPersObj, out wordSubObj, out wordOcc, out sValue);

            if (CPers.CompareFileVersionToVersion(3, 4, 8) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out wordPersObj, out wordSubObj, out wordOcc, out sValue))
                {
                    m_allowSuspendLayout = Convert.ToBoolean(sValue);
                }
            }
        }
        #endregion //Persistence

        #region IWindowManager
        /// <summary>
        /// Null for indices outside the created range; a slot inside it can still be empty while a
        /// window is being created.
        /// </summary>
        public IImageWindow WindowIndex2Window(int s8WinIndex)
        {
            if (!IsValidWindowIndex(s8WinIndex))
            {
                return null;
            }
            return m_windows[s8WinIndex];
        }
        #endregion // IWindowManager

        #region Query
        /// <summary>
        /// Index of the first window, scanning from 0, that shows this camera; -1 if none does or
        /// the camera is null.
        /// </summary>
        public sbyte Camera2WindowIndex(ICamera aCamera)
        {
            sbyte sbyteWin = -1;

            if (aCamera != null)
            {
                return
                    this.DoForAllWindows(
                        (index, window) => window.MyCamera == aCamera,
                        (index, window) => (sbyte)index,
                        sbyteWin);
            }
            return sbyteWin;
        }

        /// <summary>
        /// First window, scanning from index 0, that shows this camera; null if none does or the
        /// camera is null.
        /// </summary>
        public IImageWindow Camera2Window(ICamera aCamera)
        {
            if (aCamera != null)
            {
                return this.DoForAllWindows(
                    (index, window) => window.MyCamera == aCamera, 
                    (index, window) => window, 
                    null);
            }
            return null;
        }

        /// <summary>
        /// Empty size for an invalid index or an empty slot.
        /// </summary>
        public Size GetWindowSize(sbyte s8WinIndex)
        {
            if (!IsValidWindowIndex(s8WinIndex) || m_windows[s8WinIndex] == null)
            {
                return Size.Empty;
            }
            return m_windows[s8WinIndex].WindowSize;
        }
        #endregion // Query

        #region Cameras/Windows Management
        /// <summary>
        /// Without forced, a 100 ms lock timeout skips the pass; with forced it retries until the
        /// lock is taken. Monitor is re-entrant, so a nested call on the same thread through
        /// SelectWindow and RefreshLayout gets the lock at once. The inner loop repeats while
        /// ActiveLayout changes under it. After the lock is released, the count is logged and
        /// window states are refreshed.
        /// </summary>
        public void ComputeWindowAssignmentsForActiveLayout(bool forced = false)
        {
            ImagesLayoutStrategy oldLayout = null;
            int assignmentsCount = 0;

            bool lockAcquired = false;
            try
            {
                do
                {
                    System.Threading.Monitor.TryEnter(m_lock_ComputeWindowAssignments, 100, ref lockAcquired);

                    while (lockAcquired && oldLayout != ActiveLayout)
                    {
                        oldLayout = ActiveLayout;

                        sbyte camNum = 1;
                        sbyte windowIndex = 0;
                        for (; camNum <= 16; camNum++, windowIndex++)
                        {
                            // Slots not created yet are skipped, so a camera whose number exceeds
                            // the created windows stays unbound; a number with no camera sets that
                            // window's camera to null.
                            this.SetupWindowForIndex(windowIndex, m_cameraMgr.CameraNumber2Camera(camNum), ref assignmentsCount);
                        }

                        if (assignmentsCount > 0)
                        {
                            // Selection is reapplied only if some window got a new camera,
                            // defaulting to camera 1 when nothing is selected.
                            SelectWindow(SelectedCameraNumber > 0 ? SelectedCameraNumber : (sbyte)1);
                        }
                    }
                }
                while (forced && !lockAcquired);
            }
            finally
            {
                if (lockAcquired)
                {
                    System.Threading.Monitor.Exit(m_lock_ComputeWindowAssignments);
                    G.WerksEventLog.WriteInvariant("WindowMgr: ComputeWindowAssignmentsForActiveLayout exiting, {0} assignments for {1}", assignmentsCount, oldLayout);
                    UpdateWindowState_AllWindows();
                }
            }
        }

        /// <summary>
        /// A camera already linked to this window is not counted, so a pass that changes nothing
        /// yields zero and skips the SelectWindow call. A window that gets a new camera has its
        /// stream resolution checked at once.
        /// </summary>
        private void SetupWindowForIndex(int s8WndIndex, ICamera aCamera, ref int numAssignments)
        {
            IImageWindow onWindow = WindowIndex2Window(s8WndIndex);
            
            if (onWindow == null)
            {
                return; // end of the line.
            }

            if (onWindow.MyCamera != aCamera)
            {
                onWindow.MyCamera = aCamera;
            }

            // Even if the window will remain blank and not associated with any cam, 
            // make sure it has it's text & controls flags updated.
            if (aCamera != null && aCamera.MyWindow != onWindow)
            {
                aCamera.MyWindow = onWindow;
                AdjustVideoResolutionBasedOnWindowSize(aCamera);
                numAssignments++;
            }
        }

        /// <summary>
        /// Checks the resolution again for every camera numbered 1 to 16; numbers with no camera
        /// are skipped.
        /// </summary>
        public void AdjustVideoResolutionBasedOnWindowSizeForAllCameras()
        {
            ICamera camera = null;
            for (sbyte cameraNumber = 1; cameraNumber <= 16; cameraNumber++)
            {
                camera = m_cameraMgr.CameraNumber2Camera(cameraNumber);
                if (camera != null)
                {
                    AdjustVideoResolutionBasedOnWindowSize(camera);
                }
            }
        }

        /// <summary>
        /// Low when either dimension is below its threshold: 640x300 is low because 300 &lt; 360,
        /// while 480x360 is high.
        /// </summary>
        public bool IsLowResolution(Size windowSize)
        {
           return windowSize.Width < HIGH_RES_VIDEO_WIDTH || windowSize.Height < HIGH_RES_VIDEO_HEIGHT;
        }
        
        /// <summary>
        /// Does nothing for a null camera or one without a window. The XOR is true only when the
        /// wanted resolution differs from the current one, so the stream is stopped, switched and
        /// restarted only on a real change.
        /// </summary>
        public void AdjustVideoResolutionBasedOnWindowSize(ICamera aCamera)
        {
            if (aCamera == null || aCamera.MyWindow == null)
            {
                return;
            }

            // Resolution is adjusted only when that option is on and live video is shown.
            if (m_mainForm.DvssController.AdjustStreamResolution && m_mainForm.DvssController.DvssMode == DvssModes.LiveView)
            {
                Size windowSize = aCamera.MyWindow.Control.Size;
                bool useLowResolutionStream = IsLowResolution(windowSize);

                if (useLowResolutionStream ^ aCamera.UseLowResolution)
                {
                    aCamera.StopLiveVideo(true);
                    aCamera.UseLowResolution = useLowResolutionStream;
                    G.WerksEventLog.WriteInvariant(
                        "Cam {0} with video window Width: {1} height: {2}, AdjustVideoResolutionBasedOnWindowSize to {3} Resolution", 
                        aCamera.strAssignedName, windowSize.Width, windowSize.Height,
                        aCamera.UseLowResolution ? "Low" : "High");
                    aCamera.StartVideoStream(0);
                }
            }
        }

        /// <summary>
        /// Applies to every created window, whatever the active strategy.
        /// </summary>
        public void FreezeWindows(bool value)
        {
            DoForAllWindows(
                (index, window) =>
                    {
                        window.FreezeImage(value);
                        return false;
                    });
        }
        #endregion // Cameras/Windows Management

        #region Private Instance Methods
        /// <summary>
        /// Valid indices run from 0 to the created count minus one; the count is read without
        /// Interlocked here.
        /// </summary>
        private bool IsValidWindowIndex(int index)
        {
            return index >= 0 && index < m_createdWindowsCount;
        }

        /// <summary>
        /// Layout on the host is suspended while all created windows are added, so it lays out once
        /// when resumed.
        /// </summary>
        private void PushWindowsIntoContainer(Control container)
        {
            container.SuspendLayout();

            DoForAllWindows(
                (index, window) =>
                {
                    container.Controls.Add(window.Control);
                    return false; 
                });

            container.ResumeLayout();
        }

        /// <summary>
        /// Removes every created window from the host under one suspended layout.
        /// </summary>
        private void PopWindowsFromContainer(Control container)
        {
            container.SuspendLayout();

            DoForAllWindows(
                (index, window) =>
                {
                    container.Controls.Remove(window.Control);
                    return false; 
                });

            container.ResumeLayout();
        }

        /// <summary>
        /// Compares the control's full size, not its client size, with the last size processed;
        /// only a change triggers relayout.
        /// </summary>
        private void OnContainerSizeChanged(object sender, EventArgs e)
        {
            Size size = ((Control) sender).Size;
            if (m_lastProcessedContainerSize != size)
            {
                m_lastProcessedContainerSize = size;
                UpdateWindowsSizeAndLocation();
            }
        }

        // This function must execute without touching m_mainHandle control, 
        // if we need to update the UI from this method, we must invoke it on the main thread.
        private T DoForAllWindows<T>(Func<int, IImageWindow, bool> predicate, Func<int, IImageWindow, T> resultGenerator, T defaultResult=default(T), ImagesLayoutStrategy strategy = null)
        {
            // Visits slots from 0 up to the created count, or up to strategy.ImagesCount when a
            // strategy is given, skipping empty slots. The first window the predicate accepts
            // yields resultGenerator's value, otherwise defaultResult is returned. For a camera in
            // window 2, Camera2WindowIndex returns 2.
            long count = Interlocked.Read(ref m_createdWindowsCount);
            if (strategy != null)
            {
                count = strategy.ImagesCount;
            }

            for (int index = 0; index < count; index++)
            {
                if (m_windows[index] != null)
                {
                    if (predicate(index, m_windows[index]))
                    {
                        return resultGenerator(index, m_windows[index]);
                    }
                }
            }
            return defaultResult;
        }

        /// <summary>
        /// Visits windows for side effects and discards the bool that the generic overload returns.
        /// </summary>
        private void DoForAllWindows(Func<int, IImageWindow, bool> predicate, ImagesLayoutStrategy strategy = null)
        {
            DoForAllWindows<bool>(predicate, m_defaultResultGenerator, false, strategy);
        }

        /// <summary>
        /// Logs every filled slot below the created count with its index and the window's ToString
        /// text, one per line.
        /// </summary>
        private void PrintWindows()
        {
            StringBuilder sb = new StringBuilder(200);
            for (int windIndex = 0; windIndex < m_createdWindowsCount; windIndex++)
            {
                if (m_windows[windIndex] != null)
                {
                    sb.AppendLine().Append("(#").Append(windIndex).Append(" => ").Append(m_windows[windIndex]).Append(") ");
                }
            }
            G.WerksEventLog.WriteInvariant("Windows: {0}", sb.ToString());
        }
        #endregion //Private Instance Methods
        #region IObjectCreateDestroyObserver

        /// <summary>
        /// Adopts the camera manager and hooks its events only when none is set yet; a manager set
        /// in the constructor is kept and nothing is attached.
        /// </summary>
        void IObjectCreateDestroyObserver.NotifyObjectCreated(object sender, bool initialized)
        {
            ICameraManager cameraManager = sender as ICameraManager;
            if (cameraManager != null && m_cameraMgr == null)
            {
                m_cameraMgr = cameraManager;
                AttachEventHandlers(cameraManager);
            }
        }

        /// <summary>
        /// Unhooks events from the manager being destroyed; m_cameraMgr keeps its reference.
        /// </summary>
        void IObjectCreateDestroyObserver.NotifyObjectDestroying(object sender)
        {
            ICameraManager cameraManager = sender as ICameraManager;
            if (cameraManager != null)
            {
                DetachEventHandlers(cameraManager);
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Null does nothing. These are the same four handlers that DetachEventHandlers removes, so
        /// SuspendLayout and the resume timer can pair them.
        /// </summary>
        private void AttachEventHandlers(ICameraManager cameraManager)
        {
            if (cameraManager != null)
            {
                cameraManager.OnAnyCameraNumberChanged += OnAnyCameraNumberChanged;
                cameraManager.OnCameraObjectCreated += OnCameraObjectCreated;
                cameraManager.OnAnyCameraEnabledSearchChanged += CameraMgr_OnAnyCameraEnabledSearchChanged;
                cameraManager.OnAnyCameraRemoved += CameraMgr_OnAnyCameraRemoved;
            }
        }

        private void DetachEventHandlers(ICameraManager cameraManager)
        {
            if (cameraManager != null)
            {
                cameraManager.OnAnyCameraNumberChanged -= OnAnyCameraNumberChanged;
                cameraManager.OnCameraObjectCreated -= OnCameraObjectCreated;
                cameraManager.OnAnyCameraEnabledSearchChanged -= CameraMgr_OnAnyCameraEnabledSearchChanged;
                cameraManager.OnAnyCameraRemoved -= CameraMgr_OnAnyCameraRemoved;
            }
        }
        #endregion
    }
}
