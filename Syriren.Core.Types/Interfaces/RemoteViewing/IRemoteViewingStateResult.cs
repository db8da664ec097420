using Syriren.Core.Types.RemoteViewing;

namespace Syriren.Core.Interfaces.RemoteViewing
{
    /// <summary>
    /// The state a video stream request reached.
    /// </summary>
    public interface IRemoteViewingStateResult
    {
        StateCodes State { get; set; }
    }
}
