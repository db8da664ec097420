using System;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// The outcome of a site list refresh: the error if it failed, and what changed.
    /// </summary>
    public class RefreshSitesEventArgs : EventArgs
    {
        public RefreshSitesEventArgs(Exception error, bool siteAddedRemovedOrChanged, bool cameraAddedRemovedOrChanged)
        {
            Error = error;
            SiteAddedRemovedOrChanged = siteAddedRemovedOrChanged;
            CameraAddedRemovedOrChanged = cameraAddedRemovedOrChanged;
        }

        public Exception Error { get; private set; }

        public bool SiteAddedRemovedOrChanged { get; private set; }

        public bool CameraAddedRemovedOrChanged { get; private set; }
    }
}
