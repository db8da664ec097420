/*
 * Backs a first-run wizard page that lets the user name up to 16 cameras and turn their audio on
 * or off. Initialize fills a binding list with 16 placeholder entries, subscribes to camera
 * discovery events and copies each camera's name, number, audio flag and a live snapshot into its
 * entry. A snapshot that cannot be captured at once is retried on a thread-pool loop every 500 ms,
 * and the result is handed back to the view's thread. Discovery changes rerun the same update.
 * TryCommit writes names and audio flags back to the cameras, and Terminate or Dispose
 * unsubscribes and stops the retry loops.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SyriRen.Logging;
using SyriRen.Werks.Controls;
using System.Drawing;
using SyriRen.Werks.Utilities;
using System.ComponentModel;

namespace SyriRen.Werks.FirstRunWizard
{
    public class CameraNames : ObservableObject, ICameraNames, ITaskRunner
    {
        /// <summary>
        /// One row of the list. It owns its bitmap and disposes it when replaced or disposed,
        /// unless that bitmap is the shared placeholder.
        /// </summary>
        public class CameraData : ItemViewModelBase
        {
            /// <summary>
            /// Shared by every instance, so the setter, Refresh and Dispose all compare against it
            /// by reference and never dispose it.
            /// </summary>
            private static Image _nullImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.FirstRunWizard.NoCamera.png", false);
            private string m_name;
            private System.Drawing.Image m_image;
            private bool m_isDiscovered;

            public string Name
            {
                get { return m_name; }
                set { CheckAndNotifyIfValueChanged(ref m_name, value, "Name"); }
            }

            /// <summary>
            /// Holds the camera's own number, not its list position; TryCommit finds the camera by
            /// this value.
            /// </summary>
            public sbyte Number { get; set; }

            public System.Drawing.Image Image
            {
                get { return m_image; }
                set
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value", "Camera image cannot be null.");
                    }
                    // Assigning the current bitmap again does nothing, so an image is never
                    // disposed while it is still in use. The change is raised before the old
                    // bitmap is disposed, so bindings move to the new image first.
                    if (object.ReferenceEquals(m_image, value) == false)
                    {
                        System.Drawing.Image oldImage = m_image;
                        m_image = value;
                        RaisePropertyChangedEvent("Image");

                        if (object.ReferenceEquals(_nullImage, oldImage) == false)
                        {
                            oldImage.TryDispose();
                        }
                    }
                }
            }

            /// <summary>
            /// False for the placeholder and for null. The retry loop in RefreshImageAsync keeps
            /// polling while this stays false.
            /// </summary>
            public bool IsImageSet
            {
                get { return object.ReferenceEquals(m_image, _nullImage) == false && m_image != null; }
            }

            public bool IsDiscovered
            {
                get { return m_isDiscovered; }
                set { CheckAndNotifyIfValueChanged(ref m_isDiscovered, value, "IsDiscovered"); }
            }

            public ObservableValueProperty<bool> AudioEnabled { get; private set; }

            /// <summary>
            /// Each new entry starts with the placeholder image and audio off.
            /// </summary>
            public CameraData()
                : base(null) 
            {
                m_image = _nullImage;
                AudioEnabled = new ObservableValueProperty<bool>() { Value = false };
            }

            public override void Refresh(IItemViewModel other, bool fullRefresh = false)
            {
                // The cast throws if other is not a CameraData. Image is copied unless it is the
                // shared placeholder, so each copy owns and disposes its own bitmap.
                CameraData data = (CameraData)other;
                base.Refresh(other, fullRefresh);
                Name = data.Name;
                Number = data.Number;
                Image = (data.Image == null || object.ReferenceEquals(data.Image, _nullImage)) ? data.Image : (System.Drawing.Image)data.Image.Clone();
                IsDiscovered = data.IsDiscovered;
                AudioEnabled.Value = data.AudioEnabled.Value;
            }

            /// <summary>
            /// Passing fullRefresh as true makes the copy take its own clone of a real bitmap, so
            /// disposing either object leaves the other intact.
            /// </summary>
            public override IItemViewModel Clone()
            {
                CameraData data = new CameraData();
                data.Refresh(this, true);
                return data;
            }

            public override string ToString()
            {
                return string.Format("CamData: #{0} Name:{1} Discovered:{2} AudioOn:{3}", Number, m_name, m_isDiscovered, AudioEnabled.Value);
            }

            #region IDisposable

            /// <summary>
            /// Releases the bitmap unless it is the placeholder, then drops references so later
            /// reads see null.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (object.ReferenceEquals(m_image, _nullImage) == false)
                    {
                        m_image.TryDispose();
                    }
                    m_image = null;
                    AudioEnabled.TryDispose();
                    AudioEnabled = null;
                    m_name = null;
                }
                base.Dispose(disposing);
            }
            #endregion
        }

        /// <summary>
        /// The view supplies the snapshot size and the Invoke used to reach its thread.
        /// </summary>
        private readonly ICameraNamesView m_view;
        /// <summary>
        /// Volatile because the thread-pool loops read it while Initialize and Terminate write it
        /// from another thread.
        /// </summary>
        private volatile bool m_cancelImageRefresh = false;
        /// <summary>
        /// Counts the running UpdateCameras call plus each retry loop that has started; IsBusy is
        /// true while it is above zero.
        /// </summary>
        private int m_workersCount;
        private System.Threading.Tasks.TaskStatus m_status;
        private BindingList<CameraData> m_cameras;
        private bool m_noDiscoveredCameras;

        public CameraNames(ICameraNamesView view)
        {
            m_view = view;
            Cameras = new BindingList<CameraData>();
            m_status = System.Threading.Tasks.TaskStatus.Created;
        }

        /// <summary>
        /// Existing entries are disposed and 16 new ones are added before UpdateCameras, which
        /// indexes Cameras[0] through Cameras[15]. The cancel flag is reset so new retry loops can
        /// run after a previous Terminate.
        /// </summary>
        public void Initialize()
        {
            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged += CameraDiscoveryStatusChanged;
            Cameras.TryClearAndDisposeItems();
            for (int i = 0; i < 16; i++)
            {
                Cameras.Add(new CameraData());
            }

            m_cancelImageRefresh = false;
            UpdateCameras();
        }

        public void Terminate()
        {
            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged -= CameraDiscoveryStatusChanged;
            m_cancelImageRefresh = true;
        }

        /// <summary>
        /// Entries with no matching camera are skipped, and a null name leaves the camera's
        /// assigned name unchanged. Always returns true.
        /// </summary>
        public bool TryCommit()
        {
            foreach (CameraData cameraData in Cameras)
            {
                CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraData.Number);
                if (camera != null)
                {
                    if (cameraData.Name != null)
                    {
                        camera.strAssignedName = cameraData.Name;
                    }
                    camera.AudioEnabled = cameraData.AudioEnabled.Value;
                }
            }
            return true;
        }

        /// <summary>
        /// Determine if the audio was set.
        /// </summary>
        /// <returns>true if any of the cameras had the audio enabled.</returns>
        public bool IsAudioEnabled()
        {
            foreach (var cameraData in Cameras)
            {
                if (cameraData.AudioEnabled.Value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only clears the flags in the list; the cameras themselves change only when TryCommit
        /// runs.
        /// </summary>
        public void ResetAudio()
        {
            foreach (CameraData cameraData in Cameras)
            {
                cameraData.AudioEnabled.Value = false;
            }
        }

        public BindingList<CameraData> Cameras
        {
            get { return m_cameras; }
            set { CheckAndNotifyIfObjectChanged(ref m_cameras, value, "Cameras"); }
        }

        public bool NoDiscoveredCameras
        {
            get { return m_noDiscoveredCameras; }
            set { CheckAndNotifyIfValueChanged(ref m_noDiscoveredCameras, value, "NoDiscoveredCameras"); }
        }

        /// <summary>
        /// Maps list index i to the camera at index i and copies its state into entry i. An
        /// exception at any index stops the remaining indexes, sets the status to Faulted and
        /// leaves NoDiscoveredCameras unchanged.
        /// </summary>
        private void UpdateCameras()
        {
            m_status = System.Threading.Tasks.TaskStatus.Running;
            Interlocked.Increment(ref m_workersCount);
            try 
            {
                for (sbyte i = 0; i < 16; i++)
                {
                    CameraData cameraData = Cameras[i];
                    CCamera camera = G.CameraMgr.CameraIndex2Camera(i);
                    if (camera != null)
                    {
                        cameraData.IsDiscovered = camera.IsDetected;
                        cameraData.Name = camera.strCamNameNotNullOrEmpty;
                        cameraData.Number = camera.s8CameraNumber;
                        cameraData.AudioEnabled.Value = camera.AudioEnabled;
                        // Cameras that are not detected keep whatever image their entry already
                        // has.
                        if (cameraData.IsDiscovered)
                        {
                            Bitmap b = camera.CaptureCurrentPtzLiveImage(m_view.CameraImageSize, 100);
                            if (b != null)
                            {
                                cameraData.Image = b;
                            }
                            else
                            {
                                // A failed immediate capture falls back to background polling, so
                                // the page does not wait on the camera.
                                RefreshImageAsync(cameraData, camera);
                            }
                        }
                    }
                }
                NoDiscoveredCameras = (G.CameraMgr.u8NumCameras_Detected == 0);
                m_status = System.Threading.Tasks.TaskStatus.RanToCompletion;
            }
            catch
            {
                m_status = System.Threading.Tasks.TaskStatus.Faulted;
            }
            finally
            {
                Interlocked.Decrement(ref m_workersCount);
            }
        }

        /// <summary>
        /// The loop ends once the entry is disposed, gets a real image, is cancelled, or its camera
        /// stops being detected. Capturing runs on the pool thread, but the assignment goes through
        /// the view's Invoke so property changes are raised on the view's thread.
        /// </summary>
        private void RefreshImageAsync(CameraData cameraData, CCamera camera)
        {
            ThreadPool.QueueUserWorkItem(
            (o) =>
            {
                Interlocked.Increment(ref m_workersCount);
                bool wasException = false;
                while (cameraData.IsDisposed == false && cameraData.IsImageSet == false && m_cancelImageRefresh == false && camera.IsDetected)
                {
                    try
                    {
                        Bitmap b = camera.CaptureCurrentPtzLiveImage(m_view.CameraImageSize, 100);
                        if (b != null)
                        {
                            m_view.Invoke(new Action(() => cameraData.Image = (b)), null);
                        }
                    }
                    catch (Exception e) 
                    {
                        // Only the first failure in a loop is logged. For example, a camera that
                        // throws for 10 seconds is tried about 20 times but logs once.
                        if (wasException == false)
                        {
                            wasException = true;
                            G.WerksEventLog.WriteInvariant(LogLevel.ErrorOrException, "Unexpected exception in RefreshImageAsync, background worker.\r\n{0}", e);
                        }
                    }
                    Thread.Sleep(500);
                }
                Interlocked.Decrement(ref m_workersCount);
            });
        }

        /// <summary>
        /// Ignored during application shutdown. Otherwise the update is moved to the view's thread
        /// when the event arrives on another thread.
        /// </summary>
        private void CameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
        {
            if (G.bAppTerminating)
            {
                return;
            }
            if (m_view.InvokeRequired)
            {
                m_view.Invoke(new Action(() => UpdateCameras()), null);
            }
            else
            {
                UpdateCameras();
            }
        }

        /// <summary>
        /// Terminate runs first so retry loops and discovery callbacks stop before the entries are
        /// disposed. Cameras is set to null only if clearing succeeded.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Terminate();
                if (Cameras.TryClearAndDisposeItems())
                {
                    Cameras = null;
                }
            }
            base.Dispose(disposing);
        }

        #region ITaskRunner

        /// <summary>
        /// Runs the update synchronously on the caller's thread and does not use taskStatus.
        /// </summary>
        public void Run(ITaskStatus taskStatus)
        {
            UpdateCameras();
        }

        public bool IsBusy
        {
            get { return Thread.VolatileRead(ref m_workersCount) > 0; }
            // The setter does nothing; busy state comes only from the worker count.
            set { }
        }

        public System.Threading.Tasks.TaskStatus Status
        {
            get { return m_status; }
        }

        #endregion
    }
}
