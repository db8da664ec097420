/*
 * Lookups over video segments keyed by start time, with inclusive or exclusive bounds given in
 * each parameter name.
 */
using System;
using System.Collections.Generic;

namespace SyriRen.Werks.RecordedVideo
{
    public interface IVideoSegmentsIndex
    {
        VideoSegment Find(DateTime startTimeExact);
        List<VideoSegment> FindInDateRange(DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, bool includePartiallyContainedSegmentBefore);
        VideoSegment FindEarliestAfter(DateTime startTimeMinExclusive);
        /// <summary>
        /// These overloads take a neighbouring segment instead of a time, so a caller can walk the
        /// index one segment at a time.
        /// </summary>
        VideoSegment FindEarliestAfter(VideoSegment segmentBeforeTarget);
        VideoSegment FindEarliest();
        List<VideoSegment> FindEarliest(int count);
        VideoSegment FindLatestBefore(DateTime startTimeMaxExclusive);
        VideoSegment FindLatestBefore(VideoSegment segmentAfterTarget);
        VideoSegment FindLatestOnOrBefore(DateTime startTimeMaxInclusive);
        VideoSegment FindLatest();
        List<VideoSegment> FindLatest(int count);

        string VideoIdFromVideoSegment(VideoSegment m_segment);
    }
}
