namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// Status checker interface
    /// </summary>
    public interface IOnlineStatusChecker
    {
        /// <summary>
        /// True when the internet is reachable.
        /// </summary>
        bool CheckInternet();
    }
}
