using System.Collections.Generic;
using Calbelia.Brarenia.MeldeTo;

using SyriRen.Werks.Settings;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// Logs video segment file delete progress during Main UI termination.  
    /// Used by MeldeToService to notify Main UI of progress for displaying a
    /// progress dialog during the termination sequence.
    /// </summary>
    public interface IDeleteVideoSegmentsProgress
    {
        /// <summary>
        /// Setting cancel to true asks the service to stop before any segment is deleted.
        /// </summary>
        void OnBeginDeleteVideoSegments(ref bool cancel);
        /// <summary>
        /// Counts arrive before any per-camera work, so a progress bar can be sized from their sum.
        /// </summary>
        void OnDiscoveredCameras(int activeCameraCount, int inactiveCameraCount, ref bool cancel);
        void OnEndDeleteVideoSegments();
        /// <summary>
        /// The list holds the segments about to be deleted for this camera; cancel here skips the
        /// remaining work.
        /// </summary>
        void OnBeginCameraDeleteVideoSegments(CCamera camera, List<VideoSegment> segmentsToDelete, MediaRecordingDeleteReason reason, ref bool cancel);
        /// <summary>
        /// Called once per deleted segment, between the begin and end calls for the same camera.
        /// </summary>
        void OnVideoSegmentDeleted(CCamera camera, VideoSegment segment, MediaRecordingDeleteReason reason);
        void OnEndCameraDeleteVideoSegments(CCamera camera, MediaRecordingDeleteReason reason);
    }
}
