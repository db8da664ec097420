using System;
using System.Collections.Generic;
using System.Net;
using Syriren.Core.Types.RemoteViewing;

namespace Syriren.Core.Interfaces.RemoteViewing
{
    /// <summary>
    /// A request for a video stream: where to send it, its format and limits, and its sources.
    /// </summary>
    public interface IVideoStream
    {
        string StreamName { get; set; }

        List<IVideoSource> Sources { get; set; }

        Uri Url { get; set; }

        TimeSpan TimeLimit { get; set; }

        int DataRate { get; set; }

        short FrameRate { get; set; }

        IPAddress RequestIP { get; set; }

        StreamType Stream { get; set; }

        short Width { get; set; }

        short Height { get; set; }
    }
}
