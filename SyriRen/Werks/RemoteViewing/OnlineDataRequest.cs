/*
 * Adapts an HttpWebRequest to IOnlineDataRequest and wraps each response it yields in an
 * OnlineDataResponse. The synchronous call wraps the response at once. The asynchronous pair
 * returns the raw IAsyncResult from BeginGetResponse and wraps only in EndGetResponse, so callers
 * must pass that same result back to EndGetResponse on this object.
 */
using System;
using System.Net;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.RemoteViewing {
    public class OnlineDataRequest : IOnlineDataRequest {
        #region ctor
        public OnlineDataRequest(HttpWebRequest webRequest) {
            // Rejecting null here lets every other member use the field without a null check.
            if (webRequest == null) {
                throw new ArgumentNullException("webRequest");
            }
            m_webRequest = webRequest;
        }
        #endregion
        #region IOnlineDataRequest Members
        public IOnlineDataResponse GetResponse() {
            return new OnlineDataResponse(m_webRequest.GetResponse());
        }
        public IAsyncResult BeginGetResponse(AsyncCallback callback, object state) {
            return m_webRequest.BeginGetResponse(callback, state);
        }
        public IOnlineDataResponse EndGetResponse(IAsyncResult asyncResult) {
            // Wrapping happens only after EndGetResponse has completed the request.
            return new OnlineDataResponse(m_webRequest.EndGetResponse(asyncResult));
        }
        #endregion
        #region object overrides
        public override string ToString() {
            return "OnlineDataRequest '{0}'".FormatAsInvariant(m_webRequest.RequestUri);
        }
        #endregion
        #region private properties
        private HttpWebRequest m_webRequest;
        #endregion
    }
}
