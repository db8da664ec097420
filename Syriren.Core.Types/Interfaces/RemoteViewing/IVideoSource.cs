using Syriren.Core.Types;
using Syriren.Core.Types.RemoteViewing;

namespace Syriren.Core.Interfaces.RemoteViewing
{
    /// <summary>
    /// One source of a video stream: a camera or a recorded file.
    /// </summary>
    public interface IVideoSource
    {
        StreamFunctionType StreamFunction { get; set; }

        MacAddress CameraMac { get; set; }

        string File { get; set; }

        int Interval { get; set; }
    }
}
