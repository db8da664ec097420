/*
 * Loads each camera's SD card state for a settings page. For every camera in the collection it
 * queues a background worker that asks the camera's recording client for a media summary, then
 * writes the oldest clip time and card readiness onto that camera's info object.
 * m_runningOperations counts queued workers, and m_signal is set by the worker that brings the
 * count back to zero, so LoadFromModel blocks until its whole batch ends. Discovery and
 * SD-card-ready events queue the same worker for one camera. Formatting runs on its own worker
 * after a Yes/No confirmation and is not counted.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages {
    class CameraStorageSettingsViewModel : SettingsViewModel {

        /// <summary>
        /// Manual-reset and initially unset, so a wait blocks until the last worker of a batch
        /// calls Set.
        /// </summary>
        ManualResetEventSlim m_signal = new ManualResetEventSlim(false);
        /// <summary>
        /// Count of queued UpdateCameraInfoWorker calls not yet finished, changed only through
        /// Interlocked because workers run on pool threads.
        /// </summary>
        long m_runningOperations;
        ISettingsPageView m_view;
        CameraCollection<CameraStorageInfo> m_cameras;

        public CameraStorageSettingsViewModel( ISettingsPageView view ) {
            m_view = view;
            m_cameras = new CameraCollection<CameraStorageInfo>( CreateCameraInfo, SynchronizationContext.Current, true );
            // Both subscriptions are removed in Dispose; otherwise the camera manager would keep
            // this object alive and keep queuing workers.
            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged += CameraMgr_OnAnyCameraDiscoveryStatusChanged;
            G.CameraMgr.OnAnyCameraSDCardReadyChanged += CameraMgr_OnAnyCameraSDCardReadyChanged;
        }

        private delegate void UpdateCameraInfoDelegate( CameraStorageInfo cameraStorageInfo );

        /// <summary>
        /// Unsubscribes first so the handlers stop queuing work, then disposes and nulls the shared
        /// objects. A LoadFromModel still running then fails with NullReferenceException or
        /// ObjectDisposedException, which it catches.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            base.Dispose( disposing );
            if (disposing) {
                G.CameraMgr.OnAnyCameraDiscoveryStatusChanged -= CameraMgr_OnAnyCameraDiscoveryStatusChanged;
                G.CameraMgr.OnAnyCameraSDCardReadyChanged -= CameraMgr_OnAnyCameraSDCardReadyChanged;
                m_signal.Dispose();
                m_signal = null;
                m_cameras.Dispose();
                m_cameras = null;
                m_view = null;
            }
        }

        /// <summary>
        /// Rebuilds the camera list, waits out any workers still running from events, resets the
        /// counter and signal, queues one worker per camera and waits for the last one. Results
        /// land directly on the CameraStorageInfo objects, so it returns null.
        /// </summary>
        protected override object LoadFromModel() {
            if (IsDisposed) return null;
            try {
                m_cameras.Refresh(true);
                // Waiting with nothing in flight would block forever on an unset signal, for
                // example on the first load.
                if (Interlocked.Read( ref m_runningOperations ) > 0) m_signal.Wait();
                // Clears a Set left by earlier event-driven workers, so it cannot release the
                // final wait early.
                m_signal.Reset();
                Interlocked.Exchange( ref m_runningOperations, 0L );
                foreach ( CameraStorageInfo cameraInfo in m_cameras.TakeSnapshot() ) {
                    UpdateCameraInfoAsync( cameraInfo );
                }
                // Example: three cameras raise the count to 3, and only the worker that takes it
                // to 0 sets m_signal. If all three finish before this check, the count reads 0 and
                // no wait happens.
                if ( Interlocked.Read( ref m_runningOperations ) > 0 ) m_signal.Wait();
            } catch ( NullReferenceException e ) {
                // The Dispose might be called while running this method. Wait operations
                // may throw in this case. So just return the control to the main event loop.
                // This may leave the possibly lockable shared resources (such as events)
                // not unsubscribed. Added a trace to look after leaks
                if (IsDisposed) FormatInvariantLogger.WriteUnexpectedError( G.WerksEventLog, MethodBase.GetCurrentMethod(), e );
                else throw;
            }
            catch (ObjectDisposedException e) {
                // The Dispose might be called while running this method. Wait operations
                // may throw in this case. So just return the control to the main event loop.
                // This may leave the possibly lockable shared resources (such as events)
                // not unsubscribed. Added a trace to look after leaks
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), e);
            }
            return null;
        }

        /// <summary>
        /// The count is raised before queuing, so a fast worker cannot reach zero while the rest of
        /// the batch is still being queued. BeginInvoke runs the worker on a pool thread, and the
        /// delegate is passed as state for OnEndInvoke.
        /// </summary>
        private IAsyncResult UpdateCameraInfoAsync( CameraStorageInfo cameraStorageInfo ) {
            Interlocked.Increment( ref m_runningOperations );
            AsyncOperation opWorker = AsyncOperationManager.CreateOperation( cameraStorageInfo );
            var work = new Action<AsyncOperation>( UpdateCameraInfoWorker );
            return work.BeginInvoke( opWorker, OnEndInvoke, work );
        }

        /// <summary>
        /// An undetected camera, or one whose device is not an IDormeRaWasatchCameraDevice, gets
        /// the defaults: DateTime.MinValue and a null Ready.
        /// </summary>
        private void UpdateCameraInfoWorker( AsyncOperation asyncOp ) {
            CameraStorageInfo cameraInfo = (CameraStorageInfo)asyncOp.UserSuppliedState;
            if ( cameraInfo != null ) {
                CCamera camera = G.CameraMgr.CameraNumber2Camera( (sbyte)cameraInfo.Number );
                try {
                    if ( camera != null ) {
                        bool? ready;
                        ready = null;
                        DateTime oldestClipUtc = DateTime.MinValue;
                        try {
                            if ( camera.IsDetected ) {
                                var wasatchCamera = camera.WasatchCamera as IDormeRaWasatchCameraDevice;
                                if ( wasatchCamera != null ) {
                                    var recordingManager = wasatchCamera.NvrCoreClient as IMeldeToMediaRecordingManagement;
                                    IMeldeToMediaRecordingFileSystemInformation mediafs = null;
                                    // The file system information comes back through the out
                                    // parameter. The summary is indexed by the device's unique id
                                    // to reach this camera.
                                    IMeldeToMediaRecordingSearchCameraCollection searchResult = recordingManager.ProduceMediaRecordingSummary( true, 0, 0, null, null, out mediafs );
                                    IMeldeToMediaRecordingSearchCamera searchCamera = searchResult[wasatchCamera.DeviceUniqueId];
                                    IMeldeToMediaRecording oldestRec = searchCamera.EarliestMediaRecording;
                                    if (oldestRec != null) {
                                        oldestClipUtc = CALENDAR_TIME.ToDateTime( oldestRec.StartTimeUtc );
                                    }
                                    ready = mediafs.IsReady;
                                }
                            }
                        } catch (System.IO.DirectoryNotFoundException e) {
                            // A missing directory reports the card as not ready, while any other
                            // failure leaves Ready null.
                            ready = false;
                            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Warning, "Unable to get Media Recording Summary information for {0} ({1}): {2}", camera.strMacAddress_Camera, camera.strAssignedName, e);
                        }  catch (Exception e) {
                            FormatInvariantLogger.WriteInvariant( G.WerksEventLog, LogLevel.Warning, "Unable to get Media Recording Summary information for {0} ({1}): {2}", camera.strMacAddress_Camera, camera.strAssignedName, e );
                        }
                        // Written even after a failure, so a failed query replaces earlier values
                        // with the defaults.
                        cameraInfo.OldestClip = oldestClipUtc;
                        cameraInfo.Ready = ready;
                    }
                }
                finally {
                    // The decrement sits in finally so a camera number that no longer maps to a
                    // camera, or a failing property setter, cannot leave LoadFromModel waiting
                    // forever. m_signal is copied to a local because Dispose may set the field to
                    // null on another thread.
                    if ( Interlocked.Decrement( ref m_runningOperations ) == 0 && !IsDisposed) {
                        ManualResetEventSlim signal = m_signal;
                        if (signal != null)
                            signal.Set();
                    }
                }
            }
        }

        protected override void SaveToModel() {
            // Formatting a card acts at once, so there is nothing to save.
        }

        /// <summary>
        /// New entries start with no oldest clip and unknown readiness until a worker fills them
        /// in.
        /// </summary>
        private CameraStorageInfo CreateCameraInfo( CCamera camera ) {
            return new CameraStorageInfo( camera, DateTime.MinValue, null );
        }

        /// <summary>
        /// Reacts only when a camera becomes detected, and ignores cameras missing from the
        /// collection.
        /// </summary>
        private void CameraMgr_OnAnyCameraDiscoveryStatusChanged( object sender, CCamera.CameraEventArgs e ) {
            var camera = sender as CCamera;
            if ( camera != null && camera.IsDetected ) {
                CameraStorageInfo cameraInfo = m_cameras.FindCameraInfo( camera );
                if ( cameraInfo != null ) UpdateCameraInfoAsync( cameraInfo );
            }
        }

        /// <summary>
        /// Unlike the discovery handler, this ignores IsDetected; the worker then writes the
        /// defaults for an undetected camera.
        /// </summary>
        private void CameraMgr_OnAnyCameraSDCardReadyChanged( object sender, CCamera.SDCardEventArgs e ) {
            var camera = sender as CCamera;
            if ( camera != null ) {
                CameraStorageInfo cameraInfo = m_cameras.FindCameraInfo( camera );
                if ( cameraInfo != null ) UpdateCameraInfoAsync( cameraInfo );
            }
        }

        public CameraCollection<CameraStorageInfo> Cameras {
            get { return m_cameras; }
        }

        /// <summary>
        /// Yes is the default button. On Yes the reset is queued and the entry is marked as
        /// formatting; the counter is not touched, so a load never waits for a format.
        /// </summary>
        internal void FormatSDCard(CameraStorageInfo cameraStorageInfo)
        {
            DialogResult result = m_view.ShowMessageBox(
                Resources.Settings_CameraStorage_FormatConfirm,
                Resources.Settings_CameraStorage_FormatTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1
            );
            if (result == DialogResult.Yes)
            {
                AsyncOperation opWorker = AsyncOperationManager.CreateOperation(cameraStorageInfo);
                Action<AsyncOperation> work = FormatSDCardWorker;
                work.BeginInvoke(opWorker, OnEndInvoke, work);
                cameraStorageInfo.IsFormatting = true;
            }
        }

        /// <summary>
        /// Does nothing unless the camera and both interfaces are present. camera is declared
        /// outside the try so the log can name it, using empty strings if the failure came before
        /// the lookup.
        /// </summary>
        private void FormatSDCardWorker(AsyncOperation asyncOp)
        {
            CCamera camera = null;
            try
            {
                CameraStorageInfo cameraInfo = (CameraStorageInfo)asyncOp.UserSuppliedState;

                camera = G.CameraMgr.CameraNumber2Camera((sbyte)cameraInfo.Number);
                if (camera != null)
                {
                    var wasatchCamera = camera.WasatchCamera as IDormeRaWasatchCameraDevice;
                    if (wasatchCamera != null)
                    {
                        var systemManager = wasatchCamera.NvrCoreClient as IMeldeToSystemManagementService;
                        if (systemManager != null)
                        {
                            systemManager.Reset(NvrResetType.ReformatSdCard);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Warning, "Unable to reformat SD card for {0} ({1}): {2}", camera != null ? camera.strMacAddress_Camera : String.Empty, camera != null ? camera.strAssignedName : String.Empty,  e);
            }
        }
    }
}
