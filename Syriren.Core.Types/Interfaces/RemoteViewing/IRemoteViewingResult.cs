using System;
using Syriren.Core.Types.RemoteViewing;

namespace Syriren.Core.Interfaces.RemoteViewing
{
    /// <summary>
    /// The outcome of a remote viewing request, with the error that caused a failure.
    /// </summary>
    public interface IRemoteViewingResult
    {
        ResponseType Result { get; set; }

        Exception ResultException { get; set; }
    }
}
