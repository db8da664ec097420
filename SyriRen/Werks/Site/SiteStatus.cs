namespace SyriRen.Werks.Site
{
    /// <summary>
    /// A site as the online service reports it: its id, name and cameras with their state.
    /// </summary>
    public class SiteStatus : ISiteStatus
    {
        public SiteStatus()
        {
            Cameras = new SiteCameraCollection();
        }

        public string SiteId { get; set; }

        public string Name { get; set; }

        public ISiteCameraCollection Cameras { get; set; }

        /// <summary>
        /// Returns null when no camera of the site has that MAC address.
        /// </summary>
        public SiteCamera FindCameraByMac(string macAddress)
        {
            return Cameras.FindByMacAddress(macAddress);
        }
    }
}
