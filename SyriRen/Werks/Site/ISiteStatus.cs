namespace SyriRen.Werks.Site
{
    /// <summary>
    /// An interface to a site status object.
    /// </summary>
    public interface ISiteStatus
    {
        /// <summary>
        /// Gets or Set the site id string.
        /// </summary>
        string SiteId { get; set; }

        /// <summary>
        /// Gets or sets the site name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// One or more XMPP camera IDs this site owns.
        /// </summary>
        ISiteCameraCollection Cameras { get; set; }
    }
}
