using System.Collections.Generic;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// An interface to a collection of cameras at a site.
    /// </summary>
    public interface ISiteCameraCollection : ICollection<SiteCamera>
    {
        /// <summary>
        /// Finds a SiteCamera by mac address.
        /// </summary>
        /// <param name="macAddress">a camera mac address</param>
        /// <returns>The site camera found.</returns>
        SiteCamera FindByMacAddress(string macAddress);
    }
}
