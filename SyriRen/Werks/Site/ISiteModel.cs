using SyriRen.Werks.CommonTypes;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// An interface defining a sites model that makes it possible to open a site and to perform various
    /// methods on the model.
    /// </summary>
    public interface ISiteModel
    {
        /// <summary>
        /// Gets the site status.
        /// </summary>
        /// <returns></returns>
        SiteStatus GetSiteStatus();
    }
}
