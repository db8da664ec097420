using System;
using System.IO;

namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// A response to a remote viewing service data request from MeldeTo No-Port online servers.
    /// </summary>
    public interface IOnlineDataResponse : IDisposable
    {
        /// <summary>
        /// The response must be disposed, since the interface extends IDisposable.
        /// </summary>
        long ContentLength { get; }

        Stream GetResponseStream();
        /// <summary>
        /// Generic over struct so callers can pass their own status code enum.
        /// </summary>
        bool AcceptStatusCode<T>(T value) where T : struct;
        T GetStatusCode<T>();
    }
}
