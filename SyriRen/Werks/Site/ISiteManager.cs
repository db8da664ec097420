using System;
using System.Collections.Generic;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// An interface to a singleton that manages the list of sites available and the currently
    /// selected site the UI.
    /// </summary>
    public interface ISiteManager
    {
        /// <summary>
        /// Gets the list of sites available to select.
        /// </summary>
        IList<ISite> Sites { get; }

        /// <summary>
        /// Gets or sets the active site.
        /// </summary>
        ISite ActiveSite { get; set; }

        /// <summary>
        /// Gets the previously selected (active) site. 
        /// </summary>
        ISite PreviousActiveSite { get; }

        /// <summary>
        /// Gets or sets the identifier of the last active site.  It is a string to account for the special
        /// default id.
        /// </summary>
        string LastActiveSiteId { get; set; }   // a string for cases like going back to "default site"

        /// <summary>
        /// @property{SiteManager} stores the name of the default site the last time the default site was active, or it stores the name of the last non-default site the last time a non-default site was active.
        /// </summary>
        string LastActiveSiteName { get; set; }

        /// <summary>
        /// Gets or sets whether the active site changes when the site list is refreshed or a new site is
        /// created.
        /// </summary>
        bool AutomaticallySelectLastActiveSite { get; set; }

        /// <summary>
        /// Removes all the sites from the current site list.
        /// </summary>
        void ClearSiteList();   // this one is for clearing the local cache (e.g. user changed)

        /// <summary>
        /// Makes an asynchronous request to refresh the local cache of site list from the online server.
        /// </summary>
        void RefreshSiteListAsync();

        /// <summary>
        /// Creates a new site.
        /// </summary>
        /// <param name="siteName">Name for the new site</param>
        /// <returns>An interface to the new site.</returns>
        ISite CreateNewSite(string siteName);

        /// <summary>
        /// Finds a site by id.
        /// </summary>
        /// <param name="siteId">ID to search for.</param>
        /// <returns>The site matching the id.</returns>
        ISite FindSiteById(Guid siteId);

        /// <summary>
        /// Finds a site by id.
        /// </summary>
        /// <param name="siteId">ID to search for specified as a string.</param>
        /// <returns>The site matching the id.</returns>
        ISite FindSiteByStringId(string siteId);

        /// <summary>
        /// Adds a newly discovered camera to the collection. No events are triggered. Appropriate in uninformative contexts only.
        /// </summary>
        /// <param name="site">The site to add the camera to.</param>
        /// <param name="name">Friendly name of the camera.</param>
        /// <param name="macAddress">Camera's mac address as a string of hex characters (colons optional).</param>
        SiteCamera AddNewlyDiscoveredCameraToSite(ISite site, string name, string macAddress);

        /// <summary>
        /// Updates the camera manager (@see{CameraManager.MasterCameraList_}) with the cameras from the current active site, if the default ("none") active
        /// site is selected it makes an empty list.
        /// </summary>
        void UpdateCameraManagerWithActiveSite();

        /// <summary>
        /// Notification raised when the collection of sites has been refreshed with new sites.
        /// </summary>
        event EventHandler<RefreshSitesEventArgs> RefreshedSites;

        /// <summary>
        /// Notification raised when the active site has changed.
        /// </summary>
        event EventHandler<SiteEventArgs> ActiveSiteChanged;

        /// <summary>
        /// Notification raised when the active site camera collection was updated.
        /// </summary>
        event EventHandler ActiveSiteUpdated;

        /// <summary>
        /// Notification raised when the active site's name was changed.
        /// </summary>
        event EventHandler ActiveSiteNameChanged;

        /// <summary>
        /// Notification raised when any non-active site was updated.
        /// </summary>
        event EventHandler NonActiveSiteUpdated;

        /// <summary>
        /// Notification raised when a new site is added to the collection.
        /// </summary>
        event EventHandler SiteAdded;

        /// <summary>
        /// Notification raised when a site is removed from the collection.
        /// </summary>
        event EventHandler SiteRemoved;

        /// <summary>
        /// Notification raised when a discovered camera is added to a site.
        /// </summary>
        event EventHandler<SiteCameraEventArgs> NewlyDiscoveredCameraAddedToSite;
    }
}
