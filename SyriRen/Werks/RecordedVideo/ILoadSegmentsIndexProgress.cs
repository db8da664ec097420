using SyriRen.Werks.Settings;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// Logs video segment file index loading progress during Main UI startup.  
    /// Used by MeldeToService to notify Main UI of progress for displaying a
    /// progress dialog during the startup sequence.
    /// </summary>
    public interface ILoadSegmentsIndexProgress
    {
        /// <summary>
        /// Setting cancel to true stops loading before any index is read.
        /// </summary>
        void OnBeginLoad(ref bool cancel);
        /// <summary>
        /// Counts arrive first, so progress can be sized as active plus inactive cameras.
        /// </summary>
        void OnDiscoveredSegmentsIndexesToLoad(int activeCameraCount, int inactiveCameraCount, ref bool cancel);
        void OnEndLoad();
        /// <summary>
        /// Each begin is paired with the end call for the same camera.
        /// </summary>
        void OnBeginCameraSegmentsIndexLoad(CCamera camera, ref bool cancel);
        void OnEndCameraSegmentsIndexLoad(CCamera camera);
    }
}
