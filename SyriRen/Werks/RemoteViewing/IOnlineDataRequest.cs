using System;

namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// A request for remote viewing service data from MeldeTo No-Port online servers.
    /// </summary>
    public interface IOnlineDataRequest
    {
        /// <summary>
        /// Synchronous form; the Begin and End pair gives the async pattern.
        /// </summary>
        IOnlineDataResponse GetResponse();
        IAsyncResult BeginGetResponse(AsyncCallback callback, object state);
        /// <summary>
        /// Call once with the IAsyncResult from BeginGetResponse.
        /// </summary>
        IOnlineDataResponse EndGetResponse(IAsyncResult asyncResult);
    }
}
