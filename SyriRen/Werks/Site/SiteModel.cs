using SyriRen.Werks.RemoteViewing;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// Thin bridge between the site pages and the remote viewing manager held in G.
    /// </summary>
    class SiteModel : ISiteModel
    {
        /// <summary>
        /// Builds an empty status and lets the remote viewing manager fill it in.
        /// </summary>
        public SiteStatus GetSiteStatus()
        {
            SiteStatus siteStatus = new SiteStatus();
            RemoteViewingManager rvMgr = G.RemoteViewing;
            rvMgr.GetSiteStatus(siteStatus);
            return siteStatus;
        }
    }
}
