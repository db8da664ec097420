using System;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// Carries the site an event is about, for example the new active site (null when none).
    /// </summary>
    public class SiteEventArgs : EventArgs
    {
        public SiteEventArgs(ISite site)
        {
            Site = site;
        }

        public ISite Site { get; private set; }
    }
}
