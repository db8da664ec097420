/*
 * Adapts a WebResponse to IOnlineDataResponse, passing the length and stream straight through.
 * Status codes are checked only when the wrapped response is an HttpWebResponse. Dispose clears
 * the field when TryDispose reports success; after that, members that read the field throw
 * NullReferenceException.
 */
using System;
using System.Net;
using System.IO;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.RemoteViewing {
    public class OnlineDataResponse : IOnlineDataResponse, IDisposable {
        #region ctor
        public OnlineDataResponse(WebResponse webResponse) {
            if (webResponse == null) {
                throw new ArgumentNullException("webResponse");
            }
            m_webResponse = webResponse;
        }
        #endregion
        #region IOnlineDataResponse Members
        public long ContentLength {
            get { return m_webResponse.ContentLength; }
        }
        public Stream GetResponseStream() {
            return m_webResponse.GetResponseStream();
        }
        /// <summary>
        /// The value is compared by its ToString text, so an enum member such as NotFound or a
        /// number such as 404 both parse to HttpStatusCode.NotFound; a response that is not an
        /// HttpWebResponse gives false.
        /// </summary>
        public bool AcceptStatusCode<T>(T value) where T : struct {
            HttpWebResponse httpWebResponse = AsHttpWebResponse;
            if (httpWebResponse == null) return false;
            HttpStatusCode statusCode;
            return Enum.TryParse(value.ToString(), out statusCode) && (statusCode == httpWebResponse.StatusCode);
        }
        public T GetStatusCode<T>() {
            // The status is boxed and then unboxed, so T must be a type a boxed HttpStatusCode
            // unboxes to, such as HttpStatusCode itself; a response that is not an HttpWebResponse
            // throws NullReferenceException here.
            return (T) (object) AsHttpWebResponse.StatusCode;
        }
        #endregion
        #region IDisposable Members
        public void Dispose() {
            if (m_webResponse.TryDispose()) m_webResponse = null;
        }
        #endregion
        #region private properties
        private HttpWebResponse AsHttpWebResponse {
            get { return m_webResponse as HttpWebResponse; }
        }

        private WebResponse m_webResponse;
        #endregion
    }
}
