/*
 * Events raised when a camera's discovery or streaming status changes.
 */
namespace SyriRen.Werks
{
    public interface ICameraStatus
    {
        event CCamera.CameraDiscoveryStatusChangedEvent OnCameraDiscoveryStatusChanged;
        event CCamera.CameraStreamingStatusChangedEvent OnCameraStreamingStatusChanged;
    }
}
