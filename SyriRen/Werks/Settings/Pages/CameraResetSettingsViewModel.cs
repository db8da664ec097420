/*
 * Drives a page that reboots cameras or restores their factory defaults. Loading refreshes the
 * camera list and works out whether the security service uses non-default credentials;
 * LoadFromModelCompleted then copies that flag into IsLocalCameraNetworkSecured. Each action marks
 * the camera Running, runs the reset on a thread-pool thread, and posts the final Default or Error
 * state back through the view's BeginInvoke. Nothing is saved. Dispose releases the camera list
 * and drops the view, after which finished resets no longer post their state.
 */
using System;
using System.Threading;

using Calbelia.Brarenia.DormeRa;
using Calbelia.Brarenia.MeldeTo;

using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Settings.ViewModels;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// View model of the page that reboots cameras or resets them to their factory settings over
    /// the local network.
    /// </summary>
    internal class CameraResetSettingsViewModel : SettingsViewModel
    {
        private ISettingsPageView m_view;
        private CameraCollection<CameraActionInfo> m_cameras;
        private bool m_isLocalCameraNetworkSecured;

        public CameraResetSettingsViewModel(ISettingsPageView view)
        {
            m_view = view;
            // The collection captures the SynchronizationContext of the thread that constructs the
            // model, and wraps each camera in a CameraActionInfo.
            m_cameras = new CameraCollection<CameraActionInfo>(camera => new CameraActionInfo(camera), SynchronizationContext.Current, true);
        }

        public CameraCollection<CameraActionInfo> Cameras
        {
            get { return m_cameras; }
        }

        /// <summary>
        /// True when the cameras use credentials other than the default ones; a reset camera
        /// then has to be secured again.
        /// </summary>
        public bool IsLocalCameraNetworkSecured
        {
            get { return m_isLocalCameraNetworkSecured; }
            private set { CheckAndNotifyIfValueChanged(ref m_isLocalCameraNetworkSecured, value, "IsLocalCameraNetworkSecured"); }
        }

        protected override object LoadFromModel()
        {
            m_cameras.Refresh(true);

            // If the service is missing or is not an IDormeRaSecurityService, the result is false
            // and the network counts as not secured.
            var securityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
            return securityService != null && !securityService.UsingDefaultCredentials;
        }

        protected override void LoadFromModelCompleted(object operationState)
        {
            // Info holds the bool returned by LoadFromModel. On error the flag keeps its previous
            // value.
            var e = (SettingsLoadedEventArgs)operationState;
            if (e.Error == null)
            {
                IsLocalCameraNetworkSecured = (bool)e.Info;
            }
            base.LoadFromModelCompleted(operationState);
        }

        protected override void SaveToModel()
        {
            // The actions take effect at once; there is nothing to save.
        }

        public void RebootCamera(CameraActionInfo cameraInfo)
        {
            ResetCameraAsync(cameraInfo, NvrResetType.Reboot);
        }

        public void ResetCamera(CameraActionInfo cameraInfo)
        {
            ResetCameraAsync(cameraInfo, NvrResetType.FactoryDefaults);
        }

        /// <summary>
        /// The camera shows Running until its system management service has taken the request,
        /// then Default, or Error when the request failed.
        /// </summary>
        private void ResetCameraAsync(CameraActionInfo cameraInfo, NvrResetType resetType)
        {
            // This is set before queuing, on the calling thread, so the camera shows Running at
            // once.
            cameraInfo.CurrentState = CameraActionState.Running;
            ThreadPool.QueueUserWorkItem(state =>
            {
                // The result starts as Error, so any path that does not reach a returning Reset
                // ends in Error. That covers a missing camera, a missing service or an exception.
                var result = CameraActionState.Error;
                // CameraNumber2Camera may return null; the checks below turn a null camera, device
                // or service into the Error result.
                CCamera camera = G.CameraMgr.CameraNumber2Camera((sbyte)cameraInfo.Number);
                try
                {
                    var wasatchCamera = camera == null ? null : camera.WasatchCamera as IDormeRaWasatchCameraDevice;
                    var systemManager = wasatchCamera == null ? null : wasatchCamera.NvrCoreClient as IMeldeToSystemManagementService;
                    if (systemManager != null)
                    {
                        // Default is set only after Reset returns without throwing.
                        systemManager.Reset(resetType);
                        result = CameraActionState.Default;
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged as warnings, with the reset type and camera name;
                    // the user sees the Error state.
                    FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Warning, "Unable to {0} camera {1}: {2}", resetType, cameraInfo.Name, e);
                }

                // m_view is read once so that a Dispose which clears it between the check and the
                // call cannot cause a null dereference. After Dispose the state is simply not
                // posted.
                var view = m_view;
                if (view != null)
                {
                    // The final state is set on the view's thread, the same thread that set
                    // Running before the work was queued.
                    view.BeginInvoke(new Action(() => cameraInfo.CurrentState = result), null);
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            // The base is disposed first; then the camera list is disposed and the view dropped,
            // which stops pending resets from posting back.
            base.Dispose(disposing);
            if (disposing)
            {
                m_cameras.Dispose();
                m_view = null;
            }
        }
    }
}
