using SyriRen.Werks.Settings;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// Logs video segment file index saving progress during Main UI termination.  
    /// Used by MeldeToService to notify Main UI of progress for displaying a
    /// progress dialog during the termination sequence.
    /// </summary>
    public interface ISaveSegmentsIndexProgress
    {
        /// <summary>
        /// Setting cancel to true stops the save before any index is written.
        /// </summary>
        void OnBeginSave(ref bool cancel);
        /// <summary>
        /// The long total file count lets progress run over all cameras.
        /// </summary>
        void OnDiscoveredSegmentsIndexesToSave(int activeCameraCount, int inactiveCameraCount, long totalFileCount, ref bool cancel);
        void OnEndSave();
        /// <summary>
        /// The long segment count is this camera's total, used as the denominator for its progress.
        /// </summary>
        void OnBeginCameraSegmentsIndexSave(CCamera camera, long totalSegmentCount, ref bool cancel);
        /// <summary>
        /// The file count is a long; cancel can stop the save part way.
        /// </summary>
        void OnSegmentsIndexFound(CCamera camera, long fileCount, ref bool cancel);
        /// <summary>
        /// The saved count may be lower than the total from the begin call if the save stopped
        /// early.
        /// </summary>
        void OnEndCameraSegmentsIndexSave(CCamera camera, long segmentsSavedCount);
    }
}
