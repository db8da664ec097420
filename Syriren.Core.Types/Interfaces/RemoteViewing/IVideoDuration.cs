using System;

namespace Syriren.Core.Interfaces.RemoteViewing
{
    /// <summary>
    /// How long a stream ran; Duration counts only when DurationValid is true.
    /// </summary>
    public interface IVideoDuration
    {
        bool DurationValid { get; set; }

        TimeSpan Duration { get; set; }
    }
}
