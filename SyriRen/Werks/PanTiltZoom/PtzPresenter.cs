/*
 * Connects a PTZ view to the camera system. It tracks the selected camera number, loads that
 * camera's PTZ state on background workers and passes it to the view, writes position changes back
 * the same way, and warns when a position leaves out the camera's motion zone. It only works fully
 * after NotifyObjectCreated supplies a camera manager, which wires the camera events and the
 * camera list, and a window manager, which sets the first selection. Camera events lead to
 * RefreshPtz, which turns the preview on or off and starts a fetch.
 */
namespace SyriRen.Werks.PanTiltZoom {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Threading;

    using Calbelia.Brarenia.MeldeTo;

    using SyriRen.Logging;
    using LogLevel = SyriRen.Logging.LogLevel;
    using SyriRen.Werks;
    using SyriRen.Werks.CommonTypes;
    using SyriRen.Werks.Settings;
    using SyriRen.Werks.Wasatch;

    public class PtzPresenter : IPtzController, IObjectCreateDestroyObserver, ICamerasDataProvider<CameraInfo>
    {
        IPtzView m_view;

        /// <summary>
        /// Starts at 0. It is turned into a camera only through the camera manager, so with no
        /// manager there is no selected camera.
        /// </summary>
        sbyte m_selectedCameraNumber;

        /// <summary>
        /// These are cached from the last fetch that finished for the selected camera. The public
        /// properties round them to integers, so 12.4 becomes 12 and 12.6 becomes 13. The sizes
        /// stay zero until the first fetch finishes.
        /// </summary>
        RectangleF m_currentPtzPosition;
        SizeF m_maxZoomInPtzSize;
        SizeF m_maxZoomOutPtzSize;
        
        /// <summary>
        /// Stays null until a camera manager is supplied, so Cameras returns null until then.
        /// </summary>
        CameraCollection<CameraInfo> m_cameras;

        ICameraManager m_cameraManager;
        IWindowManager m_windowManager;

        public PtzPresenter(IPtzView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            // The preview stays off until a camera is selected and found to be detected.
            m_view = view;
            view.EnablePreview(false);
            m_selectedCameraNumber = 0;
        }

        #region IPtzController Members
        public BindingList<CameraInfo> Cameras
        {
            get { return m_cameras; }
        }

        public sbyte SelectedCameraNumber
        {
            get
            {
                return m_selectedCameraNumber;
            }
            set
            {
                // Only a real change has an effect. The order is: store the number, update the
                // view, start a fetch, set the preview, then sync the window manager. Here only
                // detection decides the preview.
                if (m_selectedCameraNumber != value)
                {
                    m_selectedCameraNumber = value;
                    m_view.SelectCameraNumber(value);

                    // Does nothing for a null or undetected camera, so no fetch happens before a
                    // camera manager exists.
                    this.GetPtzAsync(this.SelectedCamera);

                    // Enable or disable the preview accordingly
                    m_view.EnablePreview(this.SelectedCamera != null && this.SelectedCamera.IsDetected);

                    if (m_windowManager != null)
                    {
                        // When this setter is run from NotifyObjectCreated, the value came from
                        // this same window manager.
                        m_windowManager.SelectWindow(value, true);
                    }
                }
            }
        }

        public ICamera SelectedCamera
        {
            get
            {
                // When there's no camera manager, we cannot compute!
                if (m_cameraManager != null)
                {
                    // The lookup runs on every access, so renumbering or removing cameras can
                    // change what this returns for the same stored number.
                    return m_cameraManager.CameraNumber2Camera(m_selectedCameraNumber);
                }
                return null;
            }
        }

        internal Rectangle CurrentPtzPosition
        {
            get { return Rectangle.Round(m_currentPtzPosition); }
            // The setter compares the float field with the integer rectangle after widening it.
            // Only a change starts a write. The field is updated at once, before the camera has
            // accepted the new position.
            set
            {
                if (m_currentPtzPosition != value)
                {
                    m_currentPtzPosition = value;
                    this.SetPtzAsync(this.SelectedCamera, value);
                }
            }
        }

        public Size MaxZoomOutPtzSize
        {
            get { return Size.Round(m_maxZoomOutPtzSize); }
        }

        public Size MaxZoomInPtzSize
        {
            get { return Size.Round(m_maxZoomInPtzSize); }
        }

        public void RefreshPtz()
        {
            this.RefreshPtz(this.SelectedCamera);
        }
        #endregion

        #region Internal Implementation
        /// <summary>
        /// Needs m_cameraManager to be set first. NotifyObjectCreated assigns it just before
        /// calling this.
        /// </summary>
        private void RegisterForExternalEvents()
        {
            m_cameraManager.OnAnyCameraDiscoveryStatusChanged += CameraMgr_OnAnyCameraDiscoveryStatusChanged;
            m_cameraManager.OnAnyCameraPtzPositionChanged += CameraMgr_OnAnyCameraPtzPositionChanged;
            m_cameraManager.OnAnyCameraNumberChanged += CameraMgr_OnAnyCameraNumberChanged;
            m_cameraManager.OnAnyCameraRemoved += CameraMgr_OnAnyCameraRemoved;
            m_cameraManager.AnyCameraVideoFlipChangedEvent += CameraMgr_AnyCameraVideoFlipChangedEvent;
            m_cameraManager.AnyCameraVideoMirrorChangedEvent += CameraMgr_AnyCameraVideoMirrorChangedEvent;
        }

        /// <summary>
        /// Removes the same handlers from m_cameraManager, which is still set because
        /// NotifyObjectDestroying does not clear it.
        /// </summary>
        private void UnregisterForExternalEvents()
        {
            m_cameraManager.OnAnyCameraDiscoveryStatusChanged -= CameraMgr_OnAnyCameraDiscoveryStatusChanged;
            m_cameraManager.OnAnyCameraPtzPositionChanged -= CameraMgr_OnAnyCameraPtzPositionChanged;
            m_cameraManager.OnAnyCameraNumberChanged -= CameraMgr_OnAnyCameraNumberChanged;
            m_cameraManager.OnAnyCameraRemoved -= CameraMgr_OnAnyCameraRemoved;
            m_cameraManager.AnyCameraVideoFlipChangedEvent -= CameraMgr_AnyCameraVideoFlipChangedEvent;
            m_cameraManager.AnyCameraVideoMirrorChangedEvent -= CameraMgr_AnyCameraVideoMirrorChangedEvent;
        }

        private void CameraMgr_OnAnyCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
        {
            // If the selected camera's discovery status changes,
            // refresh the PTZ window to reflect the new state
            this.RefreshPtzIfSelectedCameraChanged(sender as ICamera);
        }

        private void CameraMgr_OnAnyCameraPtzPositionChanged(object sender, CCamera.PtzPositionEventArgs e)
        {
            this.RefreshPtzIfSelectedCameraChanged(sender as ICamera);
        }

        /// <summary>
        /// A renumbering anywhere can change which camera the selected number points to, so this
        /// refreshes with a new lookup instead of filtering by sender.
        /// </summary>
        private void CameraMgr_OnAnyCameraNumberChanged(object sender, CCamera.CameraEventArgs e)
        {
            this.RefreshPtz(this.SelectedCamera);
        }

        private void CameraMgr_OnAnyCameraRemoved(object sender, CCameraMgr.CameraRemovedEventArgs e)
        {
            // A removal may be the selected camera itself, and then the lookup yields null and
            // RefreshPtz turns the preview off.
            this.RefreshPtz(this.SelectedCamera);
        }

        private void CameraMgr_AnyCameraVideoFlipChangedEvent(object sender, BoolPropertyChangedEventArgs e)
        {
            this.RefreshPtzIfSelectedCameraChanged(sender as CCamera);
        }

        private void CameraMgr_AnyCameraVideoMirrorChangedEvent(object sender, BoolPropertyChangedEventArgs e)
        {
            this.RefreshPtzIfSelectedCameraChanged(sender as ICamera);
        }

        /// <summary>
        /// Compares by camera number, so events from other cameras, or from a sender that does not
        /// cast, are ignored.
        /// </summary>
        private void RefreshPtzIfSelectedCameraChanged(ICamera camera)
        {
            if (camera != null && camera.s8CameraNumber == m_selectedCameraNumber)
            {
                this.RefreshPtz(camera);
            }
        }

        private void RefreshPtz(ICamera camera)
        {
            // The preview is on only for a detected camera with PTZ control. A null, undetected or
            // fixed camera turns it off.
            if (camera != null && camera.IsDetected && camera.CanControlPtz)
            {
                this.GetPtzAsync(camera);
                m_view.EnablePreview(true);
            }
            else
            {
                m_view.EnablePreview(false);
            }
        }

        private void GetPtzAsync(ICamera camera)
        {
            if (camera != null && camera.IsDetected)
            {
                // Each call makes its own worker, so several fetches can run at once. The
                // completion handler drops results for cameras that are no longer selected.
                BackgroundWorker getPtzWorker = new BackgroundWorker();
                getPtzWorker.DoWork += GetWorker_DoWork;
                getPtzWorker.RunWorkerCompleted += GetWorker_RunWorkerCompleted;
                getPtzWorker.RunWorkerAsync(camera);
            }
        }

        private void GetWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. An exception thrown while building Ptz is stored by the
            // worker and shows up in the completion handler.
            ICamera camera = (ICamera)e.Argument;
            Ptz ptz = new Ptz(camera.WasatchCamera.VideoPtz, camera);
            e.Result = ptz;
        }

        private void GetWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ICamera camera = null;
            try
            {
                // Reading Result rethrows any error from DoWork, so a failed fetch goes to the
                // catch with camera still null.
                Ptz ptz = (Ptz)e.Result;
                camera = ptz.Camera;

                // Apply the PTZ settings only if the camera
                // is still the selected one
                if (this.SelectedCamera == camera)
                {
                    m_currentPtzPosition = ptz.CurrentPosition;
                    m_maxZoomInPtzSize = ptz.MaxZoomIn;
                    m_maxZoomOutPtzSize = ptz.MaxZoomOut;
                    m_view.SetPreviewPtz(ptz);
                }
            }
            catch (Exception ex)
            {
                if (camera == null)
                {
                    // A failed fetch has no Ptz to name its camera, so the log uses the current
                    // selection, which may differ from the camera that failed.
                    camera = this.SelectedCamera;
                }

                G.WerksEventLog.Write(LogLevel.WARNING, string.Format(CultureInfo.InvariantCulture,
                    "Error loading PTZ from camera {0} ({1}), {2}. {3}",
                    camera != null ? camera.strCamNameNotNullOrEmpty : string.Empty,
                    camera != null ? camera.strMacAddress_Camera : string.Empty,
                    camera != null && camera.IsDetected ? "detected" : "not detected", ex));
            }

            ((BackgroundWorker)sender).Dispose();
        }

        private void SetPtzAsync(ICamera camera, Rectangle newPosition)
        {
            if (camera != null)
            {
                // One worker per write. SetPtzArgs carries the camera and position because
                // RunWorkerAsync takes a single argument.
                BackgroundWorker setPtzWorker = new BackgroundWorker();
                setPtzWorker.DoWork += SetWorker_DoWork;
                setPtzWorker.RunWorkerCompleted += SetWorker_RunWorkerCompleted;
                setPtzWorker.RunWorkerAsync(new SetPtzArgs(camera, newPosition));
            }

            // Runs right away with the camera's current state, before the write finishes. It runs
            // again in the completion handler once the write succeeds, and a null camera does
            // nothing past the thread check.
            this.CheckForPtzWarning(camera);
        }

        private void SetWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            SetPtzArgs args = (SetPtzArgs)e.Argument;
            // Assigning CurrentPosition is the write itself, with the rectangle converted to the
            // camera library's type.
            args.Camera.WasatchCamera.VideoPtz.CurrentPosition = MeldeToRectangle.FromRectangle(args.Position);
            e.Result = args.Camera;
        }

        private void SetWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // This check runs again now that the new position is stored, so the warning
                // reflects it.
                this.CheckForPtzWarning((CCamera)e.Result);
            }
            else
            {
                G.WerksEventLog.Write(LogLevel.WARNING,
                    string.Format(CultureInfo.InvariantCulture, "Error saving PTZ to camera. {0}", e.Error.ToString()));
            }

            ((BackgroundWorker)sender).Dispose();
        }

        /// <summary>
        /// Sets the PTZ warning if the camera's PTZ position doesn't
        /// include its motion zone.
        /// </summary>
        /// <param name="camera">The camera to check. May be null.</param>
        private void CheckForPtzWarning(ICamera camera)
        {
            // Call this method through the Action/Invoke routine so all methods it
            // calls run in the thread that created m_view.
            if (m_view.InvokeRequired)
            {
                // Invoke blocks until the call has run on the view's thread, and the return stops
                // the rest of the method from running twice.
                m_view.Invoke(new Action<ICamera>((c) => CheckForPtzWarning(c)), new object[] { camera });
                return;
            }

            if (camera != null)
            {
                // The camera's own test decides. True clears any warning shown before, and false
                // shows the resource text.
                bool intersects = camera.CurrentPtzPositionIncludesMotionZone();

                if (intersects)
                {
                    m_view.ClearWarning();
                }
                else
                {
                    m_view.ShowWarning(PtzControlResources.NoMotionZoneIntersectionWarning);
                }
            }
        }
        #endregion

        #region IObjectCreateDestroyObserver Members

        public void NotifyObjectCreated(object sender, bool initialized = true)
        {
            // The sender may be a camera manager, a window manager or both. Each case is checked
            // separately, so one call can set up both.
            ICameraManager cameraManager = sender as ICameraManager;
            if (cameraManager != null)
            {
                m_cameraManager = cameraManager;

                this.RegisterForExternalEvents();

                // Fire up the camera collection for exposure to the presenter.
                // Note that while the collection is constructed here, it won't
                // actually get updated until after the construction is complete
                // on the controller(s).
                m_cameras = new CameraCollection<CameraInfo>(null, SynchronizationContext.Current, true, cameraManager);

                // Setting the cameras collection may result in the selection index
                // changing, but since the event handlers are not connected yet,
                // we won't update at this time.
                m_view.SetCamerasDataSource(m_cameras);
            }

            IWindowManager windowManager = sender as IWindowManager;
            if (windowManager != null)
            {
                m_windowManager = windowManager;

                // Update the currently selected camera based on the new window manager.
                this.SelectedCameraNumber = m_windowManager.SelectedCameraNumber;
            }
        }

        public void NotifyObjectDestroying(object sender)
        {
            ICameraManager cameraManager = sender as ICameraManager;
            if (cameraManager != null)
            {
                // Only unsubscribes. The manager, the camera collection and the selection are
                // kept.
                this.UnregisterForExternalEvents();
            }
        }
        #endregion

        private class SetPtzArgs
        {
            public SetPtzArgs(ICamera camera, Rectangle position)
            {
                this.Camera = camera;
                this.Position = position;
            }

            public ICamera Camera
            {
                get;
                private set;
            }

            public Rectangle Position
            {
                get;
                private set;
            }
        }
    }
}
