using System.Collections.ObjectModel;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// The statuses of all the account's sites, filled one site at a time by the service reply
    /// readers.
    /// </summary>
    public class AllSitesStatusCollection : Collection<ISiteStatus>, IAllSitesStatusCollection
    {
        public ISiteStatus CreateNew()
        {
            return new SiteStatus();
        }

        public ISiteStatus AddNew()
        {
            var siteStatus = CreateNew();
            Add(siteStatus);
            return siteStatus;
        }
    }
}
