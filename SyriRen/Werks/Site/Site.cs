using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using SyriRen.Logging;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// Site. Contains camera collection.
    /// </summary>
    public class Site : ISite
    {
        protected Guid m_siteId = Guid.Empty;
        protected string m_siteName = String.Empty;
        protected SiteCameraCollection m_siteCameras = new SiteCameraCollection();
        protected SiteCameraCollection m_siteIgnoreCameras = new SiteCameraCollection();
        protected object m_lock = new object();

        /// <summary>
        /// Construct site.
        /// </summary>
        /// <param name="id">Site id.</param>
        /// <param name="name">Site name.</param>
        public Site(Guid id, string name)
        {
            m_siteId = id;
            m_siteName = name;
        }

        /// <summary>
        /// Site id.
        /// </summary>
        public Guid SiteId
        {
            get { return m_siteId; }
        }

        /// <summary>
        /// Site id string in Guid.ToString("D") format.
        /// </summary>
        public string SiteIdString
        {
            get 
            {
                // An unset id gives an empty string rather than the all-zero "D" text.
                if (m_siteId == Guid.Empty)
                {
                    return String.Empty;
                }
                return m_siteId.ToString("D");
            }
        }

        /// <summary>
        /// Site name.
        /// Can not be null string or empty string.
        /// </summary>
        public string SiteName
        {
            get
            {
                lock (m_lock)
                {
                    return m_siteName;
                }
            }
            set
            {
                // Validation runs before the lock is taken, so a rejected value throws and leaves
                // the current name untouched.
                if (!ValidateSiteName(value))
                {
                    throw new Exception("Invalid sitename!");
                }

                lock (m_lock)
                {
                    // The event fires only on a real change, so setting the same name again raises
                    // nothing.
                    if (m_siteName != value)
                    {
                        m_siteName = value;
                        // The event is raised asynchronously while the lock is held, so a handler
                        // reading SiteName is not run inside this lock.
                        EventHelper.FireEventAsync<EventHandler, EventArgs>(SiteNameChanged, this, EventArgs.Empty, G.WerksEventLog);
                    }
                }
            }
        }

        /// <summary>
        /// Site camera collection
        /// </summary>
        public ISiteCameraCollection SiteCameras
        {
            get
            {
                SiteCameraCollection siteCameras;
                // The collection is built under the same lock that guards the name, so it is not
                // created while another thread holds that lock.
                lock (m_lock)
                {
                    siteCameras = new SiteCameraCollection(m_siteCameras);
                }
                return siteCameras;
            }
        }

        /// <summary>
        /// Site ignore camera collection
        /// </summary>
        public ISiteCameraCollection SiteIgnoreCameras
        {
            get
            {
                SiteCameraCollection siteCameras;
                lock (m_lock)
                {
                    siteCameras = new SiteCameraCollection(m_siteIgnoreCameras);
                }
                return siteCameras;
            }
        }

        /// <summary>
        /// Site name changed event.
        /// </summary>
        public event EventHandler SiteNameChanged;

        /// <summary>
        /// Validates SiteName.
        /// </summary>
        /// <param name="siteName">string. SiteName.</param>
        /// <returns>True or false.</returns>
        public static bool ValidateSiteName(string siteName)
        {
            // Accepts only 1 to 50 characters inclusive: "" and a 51-character name fail, while a
            // 50-character name passes. Every rejection, including null, is logged at error level
            // before returning false.
            if (siteName == null || siteName.Length < 1 || siteName.Length > 50)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                    String.Format(CultureInfo.InvariantCulture, "{0}: SiteName not valid: {1}", MethodBase.GetCurrentMethod().Name, siteName));
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// SiteCamera.
    /// Represent a camera in site.
    /// </summary>
    public class SiteCamera
    {
        /// <summary>
        /// Construct SiteCamera from nothing.
        /// </summary>
        public SiteCamera()
        {
            // int.MaxValue marks a camera that has no position number. Name and MacAddress stay
            // null until set.
            Number = int.MaxValue;
        }

        /// <summary>
        /// Construct SiteCamera from string of name and macAddress.
        /// Set Number to int.MaxValue.
        /// </summary>
        public SiteCamera(string name, string macAddress, bool isOnline, bool isSDCardOk)
        {
            Name = name;
            MacAddress = macAddress;
            IsOnline = isOnline;
            IsSDCardOk = isSDCardOk;
            Number = int.MaxValue;
        }

        /// <summary>
        /// Construct SiteCamera from string of name, macAddress and number.
        /// </summary>
        public SiteCamera(string name, string macAddress, int number, bool isOnline, bool isSDCardOk)
        {
            Name = name;
            MacAddress = macAddress;
            // Zero and negative numbers are stored as int.MaxValue, e.g. 0 or -3 both become
            // 2147483647. The same value is used when no number is given.
            Number = number > 0 ? number : int.MaxValue;
            IsOnline = isOnline;
            IsSDCardOk = isSDCardOk;
        }
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="cam">SiteCamera to be copied.</param>
        public SiteCamera(SiteCamera cam)
            : this(cam.Name, cam.MacAddress, cam.Number, cam.IsOnline, cam.IsSDCardOk)
        {
        }
        /// <summary>
        /// Name of the camera.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// MacAddress of the camera.
        /// </summary>
        public string MacAddress { get; set; }
        /// <summary>
        /// Number within the site the camera latest to..
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// Whether the camera is online.
        /// </summary>
        public bool IsOnline { get; set; }
        /// <summary>
        /// Whether the SD card of the camera is ready for recording.
        /// </summary>
        public bool IsSDCardOk { get; set; }
    }

    /// <summary>
    /// A collection of SiteCamera object.
    /// </summary>
    public class SiteCameraCollection : System.Collections.ObjectModel.Collection<SiteCamera>, ISiteCameraCollection
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SiteCameraCollection()
        {
        }

        /// <summary>
        /// Constructor that needs a collection of SiteCameras.
        /// </summary>
        /// <param name="listToCopy">IList of SiteCameras.</param>
        public SiteCameraCollection(IList<SiteCamera> listToCopy) :
            base(listToCopy)
        {
        }

        /// <summary>
        /// Find a camera by mac address.
        /// </summary>
        /// <param name="macAddress">String. MacAddress of the camera.</param>
        /// <returns>SiteCamera found or null.</returns>
        public SiteCamera FindByMacAddress(string macAddress)
        {
            foreach (SiteCamera sc in this.Items)
            {
                // The comparison is ordinal and case-sensitive, so "AA-BB" does not match "aa-bb".
                // A null argument matches a camera whose MacAddress is null.
                if (sc.MacAddress == macAddress)
                {
                    // Only the first match is returned when several cameras share an address.
                    return sc;
                }
            }
            // Null is returned both when nothing matches and when the collection is empty.
            return null;
        }
    }
}
