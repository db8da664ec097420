using Syriren.Core.Interfaces.RemoteViewing;

namespace Syriren.Core.Types.RemoteViewing
{
    /// <summary>
    /// One source of a requested video stream: a camera or a recorded file, shown as the stream
    /// function says, for Interval seconds when sources are cycled.
    /// </summary>
    public class VideoSource : IVideoSource
    {
        public StreamFunctionType StreamFunction { get; set; }

        public MacAddress CameraMac { get; set; }

        public string File { get; set; }

        public int Interval { get; set; }
    }
}
