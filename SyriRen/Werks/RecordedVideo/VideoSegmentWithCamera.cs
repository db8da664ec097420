namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// A video segment together with the camera that recorded it.
    /// </summary>
    public class VideoSegmentWithCamera
    {
        public VideoSegmentWithCamera(CCamera camera, VideoSegment segment)
        {
            Camera = camera;
            Segment = segment;
        }

        public CCamera Camera { get; private set; }

        public VideoSegment Segment { get; private set; }
    }
}
