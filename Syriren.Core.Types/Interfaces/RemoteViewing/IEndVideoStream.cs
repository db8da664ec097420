using System;

namespace Syriren.Core.Interfaces.RemoteViewing
{
    /// <summary>
    /// A request to stop a video stream.
    /// </summary>
    public interface IEndVideoStream
    {
        Uri Url { get; set; }

        string StreamName { get; set; }
    }
}
