using System.Net;

namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// Type-safe factory pattern interface for HttpWebRequest objects.
    /// </summary>
    public interface IHttpWebRequestFactory
    {
        /// <summary>
        /// The auth token and user agent are passed to every GET request.
        /// </summary>
        HttpWebRequest CreateGetRequest(string serviceUrl, string userCredentialsAuthToken, string userAgent);
    }
}
