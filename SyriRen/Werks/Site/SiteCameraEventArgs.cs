using System;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// Carries a camera together with the site it was added to.
    /// </summary>
    public class SiteCameraEventArgs : EventArgs
    {
        public SiteCameraEventArgs(ISite site, SiteCamera camera)
        {
            Site = site;
            Camera = camera;
        }

        public ISite Site { get; private set; }

        public SiteCamera Camera { get; private set; }
    }
}
