using System.Collections.Generic;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// Interface to notify about changes in the segments index.  The sequence for renaming a video file
    /// which has changed its thumbnail status to true is:
    /// 1)   OnVideoSegmentHasThumbnailChanging, which indicates that a thumbnail bit has changed, but not
    ///         yet written into the index.
    /// 2)   OnSegmentHasThumbnailChanged, which indicates that the thumbnail bit has been written to
    ///         the index.  (This notification is triggered when the automatic index save is invoked,
    ///         which happens periodically, as well as forced via calls to explicitly flush the index.)
    /// 3)   The UI should be queried (or notified) of the new thumbnail state on OnSegmentHasThumbnailChanged,
    ///         which would cause an event to trigger for a file rename?
    /// </summary>
    public interface IVideoFileManagerCallback
    {
        /// <summary>
        /// The single and list forms both exist so that bulk changes can be reported in one call.
        /// </summary>
        void OnVideoSegmentAdded(CCamera camera, VideoSegment segment);
        void OnVideoSegmentsAdded(CCamera camera, List<VideoSegment> segments);
        void OnVideoSegmentRemoved(CCamera camera, VideoSegment segment);
        void OnVideoSegmentsRemoved(CCamera camera, List<VideoSegment> segments);

        /// <summary>
        /// The bool-returning Changing calls run before the flag is written to the index; the
        /// matching Changed call follows once it is stored.
        /// </summary>
        bool OnVideoSegmentHasThumbnailChanging(CCamera camera, VideoSegment segment);
        void OnVideoSegmentHasThumbnailChanged(CCamera camera, VideoSegment segment);

        /// <summary>
        /// Follows the same Changing then Changed pair as the thumbnail flag.
        /// </summary>
        bool OnVideoSegmentIsProtectedChanging(CCamera camera, VideoSegment segment);
        void OnVideoSegmentIsProtectedChanged(CCamera camera, VideoSegment segment);

        /// <summary>
        /// Follows the same Changing then Changed pair for the e-mail alert flag.
        /// </summary>
        bool OnVideoSegmentTriggeredEmailAlertChanging(CCamera camera, VideoSegment segment);
        void OnVideoSegmentTriggeredEmailAlertChanged(CCamera camera, VideoSegment segment);

        /// <summary>
        /// Follows the same Changing then Changed pair for the online upload flag.
        /// </summary>
        bool OnVideoSegmentIsUploadedOnlineChanging(CCamera camera, VideoSegment segment);
        void OnVideoSegmentIsUploadedOnlineChanged(CCamera camera, VideoSegment segment);

        /// <summary>
        /// Follows the same Changing then Changed pair for the pending download flag.
        /// </summary>
        bool OnVideoSegmentPendingDownloadChanging(CCamera camera, VideoSegment segment);
        void OnVideoSegmentPendingDownloadChanged(CCamera camera, VideoSegment segment);

        /// <summary>
        /// Durations are in 100-nanosecond units, so 10,000,000 equals one second; both old and new
        /// values are passed.
        /// </summary>
        bool OnVideoSegmentDurationChanging(CCamera camera, VideoSegment segment, long oldDuration100ns, long newDuration100ns);
        /// <summary>
        /// Only the old duration is passed, since the segment already holds the new one.
        /// </summary>
        void OnVideoSegmentDurationChanged(CCamera camera, VideoSegment segment, long oldDuration100ns);

        /// <summary>
        /// Raised before a camera's index is emptied, while its segments can still be read.
        /// </summary>
        void OnClearing(CCamera camera);

        /// <summary>
        /// Both time bounds are inclusive; the int returned is the result of the rebuild for this
        /// camera.
        /// </summary>
        int RebuildSegmentsIndexFromFiles(CCamera camera, System.DateTime startTimeMinInclusive,
                                            System.DateTime startTimeMaxInclusive, IRebuildVideoSegmentsIndexProgress progressCallback);
    }
}
