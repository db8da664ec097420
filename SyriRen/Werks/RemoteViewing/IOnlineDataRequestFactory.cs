namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// Factory interface for creating objects that implement IOnlineDataRequest.
    /// </summary>
    public interface IOnlineDataRequestFactory
    {
        /// <summary>
        /// Returns the interface so requests can be replaced in tests.
        /// </summary>
        IOnlineDataRequest CreateGetRequest(string serviceUrl, string userCredentialsAuthToken, string userAgent);
    }
}
