using System;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// Represents an alert network of one or more cameras logically grouped together relative to a single user, and equivalent to one instance of the alert app.
    /// </summary>
    public interface ISite
    {
        /// <summary>
        /// Gets the site identifier.  When a site is first created this ID is a new guid, afterwords it changes to the ID of the first camera that connects to the site.
        /// </summary>
        Guid SiteId { get; }

        /// <summary>
        /// Gets the site identifier as a string.
        /// </summary>
        string SiteIdString { get; }

        /// <summary>
        /// Gets or sets the site name.
        /// </summary>
        string SiteName { get; set; }

        /// <summary>
        /// Gets the site camera collection.
        /// </summary>
        ISiteCameraCollection SiteCameras { get; }

        /// <summary>
        /// Gets the site cameras to ignore.
        /// </summary>
        ISiteCameraCollection SiteIgnoreCameras { get; }
        
        /// <summary>
        /// Raised when the site name has changed.
        /// </summary>
        event EventHandler SiteNameChanged;
    }
}
