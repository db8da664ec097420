using System;
using Syriren.Core.Types.RemoteViewing;

namespace Syriren.Core.Interfaces.RemoteViewing
{
    /// <summary>
    /// Notice that a video stream ended, and in which state.
    /// </summary>
    public interface IVideoStreamEnded
    {
        string StreamName { get; set; }

        StreamType Stream { get; set; }

        Uri Url { get; set; }

        StateCodes State { get; set; }
    }
}
