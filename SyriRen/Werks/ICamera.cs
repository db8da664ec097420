/*
 * Contract for one camera. It joins the overlay, playback, status and email interfaces with live
 * video start and stop, a target window handle, still capture and Ptz and motion-zone queries. It
 * also exposes recorded segments, identity fields and discovery state, plus events for name and
 * motion-zone rectangle changes.
 */
namespace SyriRen.Werks
{
    using Calbelia.Brarenia.MeldeTo;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using SyriRen.Logging;
    using SyriRen.Werks;
    using SyriRen.Werks.RecordedVideo;
    using SyriRen.Werks.Utilities;
    using SyriRen.Werks.Wasatch;

    public interface ICamera : ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService
    {
        event CCamera.CameraNameChangedEvent OnCameraNameChanged;

        event CCamera.CameraMDRectsChangedEvent OnCameraMDRectsChanged;

        event CCamera.CameraSelectedMDRectChangedEvent OnCameraSelectedMDRectChanged;

        IVideoSegments VideoSegments { get; }

        void SetTargetWindow(IntPtr hwnd, bool bSameWindowCheck);
        void StopLiveVideo(bool bWaitForComplete);
        void StartVideoStream(long delay);
        Bitmap CaptureFullSensorLiveImage(Size size, int quality);
        bool CurrentPtzPositionIncludesMotionZone();

        /// <summary>
        /// s8Index and s8CameraNumber are separate sbyte values; ICameraManager looks cameras up
        /// and renumbers them by number, while RemoveCamera takes a value named as an index.
        /// </summary>
        sbyte s8Index { get; set; }
        sbyte s8CameraNumber { get; set; }
        string strAssignedName { get; set; }
        string strMacAddress_Camera { get; set; }
        DateTime LastDiscoveryStateChangeTime { get; }
        CCamera.DiscovState DiscoveryState { get; set; }
        string strCamNameNotNullOrEmpty { get; }
        IImageWindow MyWindow { get; set; }
        IMeldeToCamera WasatchCamera { get; }
        bool IsDetected { get; }
        bool bEnabled_Live { get; set; }
        bool CanControlPtz { get; }
        bool UseLowResolution { get; set; }
        bool bStreamingActive { get; }
    }
}
