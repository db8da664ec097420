/*
 * Feeds a timeline control with its time points, the camera line count and visibility, the visible
 * video segments for each line index, and each segment's drawing rectangle within a given top and
 * height.
 */
using System.Collections.Generic;
using System.Drawing;

using SyriRen.Werks.RecordedVideo;

namespace SyriRen.Werks.TimeLine
{
    public interface ITimeLineContentProvider
    {
        IList<TimeLinePoint> GetTimePoints();
        IList<VideoSegment> GetVisibleVideoSegmentsForCameraTimeLine(int lineIndex);
        bool IsSegmentVisible(VideoSegment segment);
        int GetTimeLineCamerasCount();
        bool IsCameraSegmentsVisible(int index);
        Rectangle CalculateSegmentArea(VideoSegment segment, int top, int height);
        bool HasErrors();
    }
}
