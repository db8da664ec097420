/*
 * Adds per-segment edits to the index lookups: deletion with a reason, setters for the protected,
 * uploaded and thumbnail flags, and change events.
 */
using System;
using Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks.RecordedVideo
{
    public interface IVideoSegments : IVideoSegmentsIndex
    {
        event EventHandler<VideoSegmentEventArgs> VideoSegmentIsProtectedChanged;
        event EventHandler<VideoSegmentEventArgs> VideoSegmentIsUploadedOnlineChanged;
        event EventHandler<VideoSegmentEventArgs> VideoSegmentPendingDownloadChanged;
        event EventHandler<VideoSegmentEventArgs> VideoSegmentAdded;

        /// <summary>
        /// Lets callers see whether a rebuild is running before they edit segments.
        /// </summary>
        bool IsRebuilding { get; }                      // Indicates whether in RebuildSegmentsIndexFromFiles()

        /// <summary>
        /// The reason type is the same MediaRecordingDeleteReason passed to the
        /// IDeleteVideoSegmentsProgress callbacks.
        /// </summary>
        void Delete(VideoSegment segment, MediaRecordingDeleteReason reason);
        string FullFilePathFromVideoSegment(VideoSegment segment);
        bool SetVideoSegmentIsProtected(VideoSegment videoSegment, bool isProtected);
        bool SetVideoSegmentIsUploadedOnline(VideoSegment segment, bool isUploadedOnline);
        bool SetVideoSegmentHasThumbnail(VideoSegment segment, bool hasThumbnail);
    }
}
