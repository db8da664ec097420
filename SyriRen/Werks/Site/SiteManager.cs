/*
 * Keeps the in-memory list of sites and the chosen active site, keeps that list in step with the
 * sites fetched from the remote viewing web service, and pushes the active site's cameras into the
 * global camera manager. A refresh starts in RefreshSiteListAsync, and its callback GotAllSites
 * merges the fetched sites into the list and raises change events. CreateNewSite builds on this by
 * blocking until that refresh reports back. The site list and active site are guarded by one lock
 * object, and the ActiveSite setter and the refresh callback raise their events through
 * EventHelper.FireEventAsync only after leaving it. RestoreState and SaveState read and write the
 * same line sequence, so the two must change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CommonTypes = SyriRen.Werks.CommonTypes;
using Global = SyriRen.Werks.G;
using SyriRen.Logging;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.XMPP;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// A class to manage the Sites
    /// </summary>
    public class SiteManager : ISiteManager
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public SiteManager(RemoteViewingManager onlineManager)
        {
            // RefreshSiteListAsync does nothing when this is null, while CreateNewSite and
            // ActiveSite_SiteNameChanged use it directly.
            m_onlineManager = onlineManager;
            // Starts empty; sites arrive from RestoreState or from a refresh handled by
            // GotAllSites.
            m_sites = new List<ISite>();
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// Returns a snapshot copied under the lock, so callers can enumerate it while a refresh
        /// changes the list; the ISite objects in it are the same instances the manager holds.
        /// </summary>
        public IList<ISite> Sites
        {
            get
            {
                IList<ISite> copySites;
                lock (m_lock)
                {
                    copySites = new List<ISite>(m_sites);
                }

                return copySites;
            }
        }

        public ISite ActiveSite
        {
            get
            {
                ISite activeSite;
                lock(m_lock)
                {
                    activeSite = m_activeSite;
                }

                return activeSite;
            }
            set
            {
                // The need for an event is decided inside the lock, but the event is raised after
                // the lock is released, so handlers never start while it is held.
                bool fireActiveSiteChangedEvent = false;
                ISite returnActiveSite = null;
                lock(m_lock)
                {
                    // Refresh the SiteCamera numbers with the CCamera numbers of the active site
                    RefreshSiteCameraNumbersForActiveSite();

                    // Clearing the active site drops the name-change subscription and the
                    // remembered id and name, but leaves PreviousActiveSite as it was; clearing
                    // when nothing is active raises no event.
                    if (value == null)
                    {
                        if (m_activeSite != null)
                        {
                            m_activeSite.SiteNameChanged -= ActiveSite_SiteNameChanged;
                            m_activeSite = null;
                            m_lastActiveSiteId = null;
                            m_lastActiveSiteName = null;
                            fireActiveSiteChangedEvent = true;
                        }
                    }
                    else
                    {
                        // Looks the site up by id, so the active site is always the instance held
                        // in the list and not the object passed in; FindSiteById takes the same
                        // lock again, which the re-entrant Monitor lock allows.
                        ISite actualSite = FindSiteById(value.SiteId);

                        if (actualSite == null)
                        {
                            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The site {0} ({1}) is not in the site list, and cannot be made the active site.", value.SiteName, value.SiteId), "value");
                        }

                        // Choosing the site that is already active does nothing and raises no
                        // event. For example, setting site X while X is active leaves
                        // PreviousActiveSite unchanged.
                        if (m_activeSite == null || m_activeSite.SiteId != actualSite.SiteId)
                        {
                            if (m_activeSite != null)
                            {
                                m_activeSite.SiteNameChanged -= ActiveSite_SiteNameChanged;
                            }

                            // The outgoing site, which may be null, becomes PreviousActiveSite.
                            m_previousActiveSite = m_activeSite;
                            m_activeSite = actualSite;
                            // Only the active site is subscribed, so a rename of it is re-raised
                            // as ActiveSiteNameChanged and pushed to the web service.
                            m_activeSite.SiteNameChanged += ActiveSite_SiteNameChanged;

                            // Remembered so that SaveState can persist which site was last active.
                            m_lastActiveSiteId = m_activeSite.SiteIdString;
                            m_lastActiveSiteName = m_activeSite.SiteName;

                            fireActiveSiteChangedEvent = true;
                        }
                    }

                    returnActiveSite = m_activeSite;
                }

                if (fireActiveSiteChangedEvent)
                {
                    EventHelper.FireEventAsync(ActiveSiteChanged, this, new SiteEventArgs(returnActiveSite), Global.WerksEventLog);
                }
            }
        }

        public ISite PreviousActiveSite
        {
            get
            {
                ISite previousActiveSite;
                lock (m_lock)
                {
                    previousActiveSite = m_previousActiveSite;
                }

                return previousActiveSite;
            }
        }

        /// <summary>
        /// Handler attached only to the current active site's SiteNameChanged. It raises
        /// ActiveSiteNameChanged and, when the login status is OnlineReady, sends the new name to
        /// the web service under the site's existing id.
        /// </summary>
        void ActiveSite_SiteNameChanged(object sender, EventArgs e)
        {
            // Fire Active Site Name Changed event
            EventHelper.FireEventAsync(ActiveSiteNameChanged, this, EventArgs.Empty, Global.WerksEventLog);

            // Push the active site to Web Service if we are online
            if (m_onlineManager.LoginStatus == LoginStatus.OnlineReady)
            {
                m_onlineManager.WebService_CreateOrUpdateSite(m_activeSite.SiteId, m_activeSite.SiteName);
            }
        }

        /// <summary>
        /// Plain field access with no lock. The ActiveSite setter also writes this field and sets
        /// it to null when the active site is cleared, and RestoreState fills it from the saved
        /// state.
        /// </summary>
        public string LastActiveSiteId
        {
            get
            {
                return m_lastActiveSiteId;
            }
            set
            {
                if (m_lastActiveSiteId != value)
                {
                    m_lastActiveSiteId = value;
                }
            }
        }

        public string LastActiveSiteName
        {
            get
            {
                return m_lastActiveSiteName;
            }
            set
            {
                if (m_lastActiveSiteName != value)
                {
                    m_lastActiveSiteName = value;
                }
            }
        }

        /// <summary>
        /// Only stored, persisted and restored here; nothing in this class acts on the flag.
        /// </summary>
        public bool AutomaticallySelectLastActiveSite
        {
            get
            {
                return m_automaticallySelectLastActiveSite;
            }
            set
            {
                if (m_automaticallySelectLastActiveSite != value)
                {
                    m_automaticallySelectLastActiveSite = value;
                }
            }
        }


        #endregion


        #region Public Methods

        /// <summary>
        /// Clears the active site first, through the setter, so its subscription is dropped and
        /// ActiveSiteChanged fires with null before the list is emptied. RefreshedSites then
        /// reports no error, with both changed flags set.
        /// </summary>
        public void ClearSiteList()
        {
            ActiveSite = null;

            lock (m_lock)
            {
                m_sites.Clear();
            }

            EventHelper.FireEventAsync(RefreshedSites, this, new RefreshSitesEventArgs(null, true, true), Global.WerksEventLog);
        }

        /// <summary>
        /// Start the async get
        /// </summary>
        public void RefreshSiteListAsync()
        {
            // Without an online manager there is nothing to fetch, and the call returns silently.
            if (m_onlineManager != null)
            {
                try
                {
                    // m_asyncResult doubles as an in-progress flag: while a fetch is outstanding,
                    // another call starts nothing, and GotAllSites clears the flag when the fetch
                    // completes.
                    if (m_asyncResult == null)
                    {
                        IAllSitesStatusCollection sites = new AllSitesStatusCollection();
                        m_asyncResult = m_onlineManager.GetSitesAsync(sites, GotAllSites);
                    }
                }
                catch (Exception ex)
                {
                    // A failure to start the fetch is logged, not thrown, and in that case no
                    // RefreshedSites event follows.
                    Global.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}.\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex));
                }
            }
        }

        /// <summary>
        /// Creates the site on the web service under a freshly generated id, then blocks the
        /// calling thread until the next RefreshedSites event, so that the returned object is the
        /// one GotAllSites added to the list.
        /// </summary>
        public ISite CreateNewSite(string siteName)
        {
            Guid newSiteId = Guid.NewGuid();
            m_onlineManager.WebService_CreateOrUpdateSite(newSiteId, siteName);

            ManualResetEvent createSiteRefreshComplete = new ManualResetEvent(false);
            Exception createSiteRefreshException = null;
            // The handler records the refresh's error and signals the wait. It is attached before
            // the refresh starts, so the event cannot slip past unobserved.
            EventHandler<RefreshSitesEventArgs> waitForRefreshSites =
                (o, e) =>
                    {
                        createSiteRefreshComplete.Set();
                        createSiteRefreshException = e.Error;
                    };

            RefreshedSites += waitForRefreshSites;
            RefreshSiteListAsync();

            // Waits up to 30000 ms, which is 30 seconds; the handler is detached whether or not
            // the wait succeeded.
            bool complete = createSiteRefreshComplete.WaitOne(30000);
            RefreshedSites -= waitForRefreshSites;

            // A refresh error takes precedence over the timeout and is rethrown to the caller as
            // is.
            if (createSiteRefreshException != null)
            {
                throw createSiteRefreshException;
            }

            if (!complete)
            {
                throw new TimeoutException("Timeout in CreateNewSite waiting for site list to refresh.");
            }

            // Returns null if the refresh finished but the new id was not among the fetched sites.
            return FindSiteById(newSiteId);
        }

        /// <summary>
        /// Linear search under the lock. Returns the first site with a matching id, or null when
        /// none matches or the list is empty.
        /// </summary>
        public ISite FindSiteById(Guid siteId)
        {
            lock (m_lock)
            {
                foreach (ISite site in m_sites)
                {
                    if (site.SiteId == siteId)
                    {
                        return site;
                    }
                }
            }

            return null;
        }

        public ISite FindSiteByStringId(string siteId)
        {
            // A null or unparseable string leaves Guid.Empty, so the lookup matches only a site
            // whose id is itself empty and otherwise returns null.
            Guid siteGuid = Guid.Empty;
            Guid.TryParse(siteId, out siteGuid);

            return FindSiteById(siteGuid);
        }

        /// <summary>
        /// Adds a camera with number -1 to the given site. It first removes any camera with the
        /// same MAC address from every listed site, the target included, so among listed sites the
        /// address then sits only on the target.
        /// </summary>
        public SiteCamera AddNewlyDiscoveredCameraToSite(ISite site, string name, string macAddress)
        {
            SiteCamera newSiteCamera = new SiteCamera(name, macAddress, -1, true, true);

            // Iterates the Sites snapshot, so the list lock is not held while the camera
            // collections are changed.
            foreach (ISite s in Sites)
            {
                SiteCamera existingSiteCamera = s.SiteCameras.FindByMacAddress(macAddress);
                if (existingSiteCamera != null)
                {
                    s.SiteCameras.Remove(existingSiteCamera);
                }
            }

            site.SiteCameras.Add(newSiteCamera);

            // Raised asynchronously with both the site and the new camera, after the camera is
            // already in the site's collection.
            EventHelper.FireEventAsync(NewlyDiscoveredCameraAddedToSite, this, new SiteCameraEventArgs(site, newSiteCamera), Global.WerksEventLog);
            return newSiteCamera;
        }

        /// <summary>
        /// Makes the camera manager match the active site. Cameras not on the site are removed
        /// first, then site cameras the manager lacks are added with the site's name and SD card
        /// state.
        /// </summary>
        public void UpdateCameraManagerWithActiveSite()
        {
            ClearCamerasNotOnSite();     // Remove cameras not on the active site

            // Get the internal data in a thread safe manner
            List<SiteCamera> cameras = new List<SiteCamera>();

            lock (m_lock)
            {
                if (m_activeSite != null)
                {
                    // Cameras are copied in number-then-name order under the lock, and the camera
                    // manager is called only after the lock is released.
                    foreach (SiteCamera siteCamera in m_activeSite.SiteCameras.OrderBy(camera => camera.Number).ThenBy(camera => camera.Name))
                    {
                        cameras.Add(siteCamera);
                    }
                }
            }

            // Process the data
            if (cameras.Count > 0)
            {
                // Suspend the SuspendLayout to stop callbacks
                Global.WindowMgr.SuspendLayout();

                // Add the site's cameras to the CameraManager (if they don't already exist)
                foreach (SiteCamera camera in cameras)
                {
                    // A camera the manager already knows by MAC address keeps its current
                    // settings; only missing ones are created and given the site's name and SD
                    // card state.
                    CCamera cam = Global.CameraMgr.MacAddress2Camera(camera.MacAddress);

                    if (cam == null)
                    {
                        // GetOrAddCamera can return null, in which case that camera is skipped.
                        cam = Global.CameraMgr.GetOrAddCamera(camera.MacAddress);

                        if (cam != null)
                        {
                            cam.strAssignedName = camera.Name;
                            cam.IsSDCardReady = camera.IsSDCardOk;
                        }
                    }
                }

                // Resume the layout
                Global.WindowMgr.ResumeLayout();
            }

            // The UPnP control point keeps only the cameras still listed, so a UPnP camera removed
            // above is handed to the camera manager again when it is next found.
            Interop.WiUPnPInterface.ReconcileDiscoveredCamerasWithUPnPList();
        }

        /// <summary>
        /// Clear out the cameras in the CameraManager that are not on the active site
        /// </summary>
        private void ClearCamerasNotOnSite()
        {
            List<CCamera> culledCameras = new List<CCamera>(16);

            // Get the internal data in a thread safe manner
            bool cameraListNullActiveSite = false;
            lock (m_lock)
            {
                if (m_activeSite == null)
                {
                    cameraListNullActiveSite = true;
                }
                else
                {
                    // Checks camera numbers 1 through 16 and collects each camera whose MAC
                    // address is not on the active site; numbers with no camera are skipped.
                    for (sbyte i = 1; i <= 16; i++)
                    {
                        CCamera camera = Global.CameraMgr.CameraNumber2Camera(i);
                        if (camera != null && m_activeSite.SiteCameras.FindByMacAddress(camera.strMacAddress_Camera) == null)
                        {
                            culledCameras.Add(camera);
                        }
                    }
                }
            }

            // Process the data
            if (cameraListNullActiveSite || culledCameras.Count > 0)
            {
                // Suspend the SuspendLayout to stop callbacks
                Global.WindowMgr.SuspendLayout();

                // With no active site, the manager drops all its cameras instead of a culled
                // subset.
                if (cameraListNullActiveSite)
                {
                    Global.CameraMgr.ClearCameraObjects();
                }
                else
                {
                    Global.CameraMgr.RemoveCameras(culledCameras);
                }

                // Resume the layout
                Global.WindowMgr.ResumeLayout();
            }
        }

        #endregion


        #region Public Events

        /// <summary>
        /// Raised at the end of every refresh callback, with or without an error, and by
        /// ClearSiteList; CreateNewSite waits on it.
        /// </summary>
        public event EventHandler<RefreshSitesEventArgs> RefreshedSites;
        public event EventHandler<SiteEventArgs> ActiveSiteChanged;
        /// <summary>
        /// ActiveSiteUpdated reports a rename or camera change on the active site found by a
        /// refresh, while ActiveSiteNameChanged reports a rename seen through the active site's own
        /// SiteNameChanged event.
        /// </summary>
        public event EventHandler ActiveSiteUpdated;
        public event EventHandler ActiveSiteNameChanged;
        /// <summary>
        /// Raised when a refresh renames a site other than the active one, or adds, changes or
        /// removes cameras on such a site.
        /// </summary>
        public event EventHandler NonActiveSiteUpdated;
        /// <summary>
        /// SiteAdded and SiteRemoved are each raised at most once per refresh, however many sites
        /// were added or removed.
        /// </summary>
        public event EventHandler SiteAdded;
        public event EventHandler SiteRemoved;
        public event EventHandler<SiteCameraEventArgs> NewlyDiscoveredCameraAddedToSite;
        #endregion

        #region Persistence

        /// <summary>
        /// Reads the lines SaveState writes, in the same order, and skips fields that the saved
        /// file's version predates: nothing is read before 3.3.4, the auto-select flag needs 3.3.5,
        /// the ignore cameras need 3.4.3 and the active site name needs 3.4.9. Only each line's
        /// value field is used; the object, index and field name are read but not checked. Sites
        /// are appended to the current list without clearing it.
        /// </summary>
        public void RestoreState(StreamReader sr)
        {
            if (CPers.CompareFileVersionToVersion(3, 3, 4) >= 0)
            {
                lock (m_lock)
                {
                    if (CPers.GetParamsFromNextLine(sr, out string pszObjIdent, out string pszIndexString, out string sFieldName, out string sFieldValue))
                    {
                        m_lastActiveSiteId = sFieldValue;
                    }
                    if (CPers.CompareFileVersionToVersion(3, 4, 9) >= 0 && CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                    {
                        m_lastActiveSiteName = sFieldValue;
                    }
                    if (CPers.CompareFileVersionToVersion(3, 3, 5) >= 0 && CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                    {
                        // Convert.ToBoolean accepts the True or False text that SaveState writes
                        // and throws on other text.
                        m_automaticallySelectLastActiveSite = Convert.ToBoolean(sFieldValue);
                    }

                    if (CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                    {
                        int siteCount = 0;
                        // A missing or unparseable count leaves zero, so no sites are read.
                        int.TryParse(sFieldValue, out siteCount);

                        for (int site = 0; site < siteCount; site++)
                        {
                            string siteIdString = string.Empty;
                            string siteName = string.Empty;

                            if (CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                            {
                                siteIdString = sFieldValue;
                            }
                            if (CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                            {
                                siteName = sFieldValue;
                            }

                            // An unparseable id yields a site whose id is Guid.Empty.
                            Guid siteId = Guid.Empty;
                            Guid.TryParse(siteIdString, out siteId);
                            Site aSite = new Site(siteId, siteName);
                            m_sites.Add(aSite);

                            if (CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                            {
                                int siteCameraCount = 0;
                                int.TryParse(sFieldValue, out siteCameraCount);

                                for (int siteCamera = 0; siteCamera < siteCameraCount; siteCamera++)
                                {
                                    string siteCameraName = string.Empty;
                                    string macAddress = string.Empty;

                                    if (CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                                    {
                                        siteCameraName = sFieldValue;
                                    }
                                    if (CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                                    {
                                        macAddress = sFieldValue;
                                    }

                                    // Camera numbers are not stored; each camera is numbered by
                                    // its position in the file, starting at 1. SaveState writes
                                    // cameras sorted by number then name, so saved cameras
                                    // numbered 2, 5 and 9 come back as 1, 2 and 3.
                                    int number = siteCamera + 1;

                                    SiteCamera aSiteCamera = new SiteCamera(siteCameraName, macAddress, number, false, true);
                                    aSite.SiteCameras.Add(aSiteCamera);
                                }

                                // The ignore list is read only inside the camera-count branch, so
                                // it is read only when that count line was read.
                                if (CPers.CompareFileVersionToVersion(3, 4, 3) >= 0 && CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                                {
                                    int ignoreCameraCount = 0;
                                    int.TryParse(sFieldValue, out ignoreCameraCount);

                                    for (int ignoreCamera = 0; ignoreCamera < ignoreCameraCount; ignoreCamera++)
                                    {
                                        string ignoreCameraName = string.Empty;
                                        string macAddress = string.Empty;

                                        if (CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                                        {
                                            ignoreCameraName = sFieldValue;
                                        }
                                        if (CPers.GetParamsFromNextLine(sr, out pszObjIdent, out pszIndexString, out sFieldName, out sFieldValue))
                                        {
                                            macAddress = sFieldValue;
                                        }

                                        // Ignored cameras get number -1, the same as a newly
                                        // discovered camera.
                                        SiteCamera aIgnoreCamera = new SiteCamera(ignoreCameraName, macAddress, -1, false, true);
                                        aSite.SiteIgnoreCameras.Add(aIgnoreCamera);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes one line per field as object:index:field:value using the invariant culture, and
        /// ends the block with a slash line. The header lines use index 1, site lines use the
        /// site's position, and camera lines use the camera's position within its own list.
        /// </summary>
        public void SaveState(StreamWriter sw)
        {
            string sLine;
            lock (m_lock)
            {
                // Copies the camera manager's current numbers onto the active site first, so both
                // the sort below and the positions that RestoreState turns back into numbers
                // reflect them.
                RefreshSiteCameraNumbersForActiveSite();

                // A null id or name is written as an empty value, as happens after the active site
                // has been cleared.
                sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSite, 1, "LastActiveSiteId", m_lastActiveSiteId != null ? m_lastActiveSiteId : string.Empty);
                sw.WriteLine(sLine);
                sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSite, 1, "LastActiveSiteName", m_lastActiveSiteName != null ? m_lastActiveSiteName : string.Empty);
                sw.WriteLine(sLine);
                // The bool is formatted as True or False, which Convert.ToBoolean reads back in
                // RestoreState.
                sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSite, 1, "AutomaticallySelectLastActiveSite", m_automaticallySelectLastActiveSite);
                sw.WriteLine(sLine);
                sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSite, 1, "SiteCount", m_sites.Count);
                sw.WriteLine(sLine);

                int siteNumber = 0;
                foreach (ISite site in m_sites)
                {
                    sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSite, siteNumber, "SiteId", site.SiteIdString);
                    sw.WriteLine(sLine);
                    sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSite, siteNumber, "Name", site.SiteName);
                    sw.WriteLine(sLine);

                    ISiteCameraCollection cameras = site.SiteCameras;

                    sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSite, siteNumber, "CameraCount", cameras.Count);
                    sw.WriteLine(sLine);
                    
                    int cameraNumber = 0;
                    foreach (SiteCamera camera in cameras.OrderBy(camera => camera.Number).ThenBy(camera => camera.Name))
                    {
                        sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSiteCamera, cameraNumber, "Name", camera.Name);
                        sw.WriteLine(sLine);
                        sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSiteCamera, cameraNumber, "MacAddress", camera.MacAddress);
                        sw.WriteLine(sLine);

                        cameraNumber++;
                    }


                    // Ignored cameras are sorted by name only and written with the same object tag
                    // as site cameras.
                    ISiteCameraCollection ignoreCameras = site.SiteIgnoreCameras;

                    sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSite, siteNumber, "IgnoreCameraCount", ignoreCameras.Count);
                    sw.WriteLine(sLine);

                    int ignoreCameraNumber = 0;
                    foreach (SiteCamera camera in ignoreCameras.OrderBy(camera => camera.Name))
                    {
                        sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSiteCamera, ignoreCameraNumber, "Name", camera.Name);
                        sw.WriteLine(sLine);
                        sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.OnlineSiteCamera, ignoreCameraNumber, "MacAddress", camera.MacAddress);
                        sw.WriteLine(sLine);

                        ignoreCameraNumber++;
                    }

                    siteNumber++;
                }
            }

            // The closing slash line is written even when there are no sites.
            sw.WriteLine("/");
        }
        #endregion


        #region Helper Methods

        /// <summary>
        /// For each active-site camera that the camera manager knows by MAC address, copies the
        /// manager's camera number into SiteCamera.Number; cameras the manager lacks keep their old
        /// number. The ActiveSite setter calls it before switching, so the outgoing site keeps the
        /// numbers that were in use at that moment.
        /// </summary>
        public void RefreshSiteCameraNumbersForActiveSite()
        {
            lock (m_lock)
            {
                if (m_activeSite != null)
                {
                    foreach (SiteCamera siteCamera in m_activeSite.SiteCameras)
                    {
                        CCamera camera = Global.CameraMgr.MacAddress2Camera(siteCamera.MacAddress);
                        if (camera != null)
                        {
                            siteCamera.Number = camera.s8CameraNumber;
                        }
                    }
                }
            }
        }

        #endregion Helper Methods


        /// <summary>
        /// Handle the async callback for getting the site data
        /// </summary>
        private void GotAllSites(IAllSitesStatusCollection sites, Exception error)
        {
            // Flags gathered under the lock decide which events fire after the lock is released.
            bool firedSiteAdded = false;
            bool firedSiteRemoved = false;

            bool firedGeneralSiteUpdated = false;
            bool firedActiveSiteNameChanged = false;
            bool firedCameraAddedToSite = false;
            bool firedCameraRemovedFromSite = false;
            bool firedCameraAddedToActiveSite = false;
            bool firedCameraRemovedFromActiveSite = false;
            bool firedCameraChangedOnActiveSite = false;

            // On error the list is left as it was, and only RefreshedSites fires, carrying the
            // error.
            if (error == null)
            {
                lock (m_lock)
                {
                    // Maps sites to remove
                    Dictionary<Guid, ISite> mapSitesToRemove = new Dictionary<Guid, ISite>();

                    // Every current site starts as a removal candidate, and each one matched in
                    // the fetched list is taken out. Site ids must be unique, because
                    // Dictionary.Add throws on a duplicate key.
                    foreach(ISite site in m_sites)
                    {
                        mapSitesToRemove.Add(site.SiteId, site);
                    }

                    // For example, with sites A and B held and B and C fetched, B is updated, C is
                    // added, and A is removed unless it is the active site.
                    foreach (ISiteStatus siteStatus in sites)
                    {
                        Guid siteId = Guid.Empty;
                        // An unparseable fetched id becomes Guid.Empty, which matches only a held
                        // site with an empty id.
                        Guid.TryParse(siteStatus.SiteId, out siteId);

                        ISite site = FindSiteById(siteId);

                        // In the site list already
                        if (site != null)
                        {
                            // Make sure not to delete this one
                            mapSitesToRemove.Remove(siteId);

                            // Check the name
                            if (site.SiteName != siteStatus.Name)
                            {
                                site.SiteName = siteStatus.Name;

                                // Flag an active site update if appropriate
                                // Note: a name change on a non active site is reported as a general site update (it changes the mapping of the site in a site image map).
                                if (m_activeSite != null && m_activeSite.SiteId == site.SiteId)
                                {
                                    firedActiveSiteNameChanged = true;
                                }
                                else
                                {
                                    firedGeneralSiteUpdated = true;
                                }
                            }

                            // Map the cameras
                            Dictionary<string, SiteCamera> mapCamerasToRemove = new Dictionary<string, SiteCamera>();

                            // Cameras are matched by MAC address in the same way as sites: every
                            // current camera is a removal candidate until a fetched camera with
                            // its address is found. MAC addresses must be unique within the site
                            // for Dictionary.Add.
                            foreach (SiteCamera camera in site.SiteCameras)
                            {
                                mapCamerasToRemove.Add(camera.MacAddress, camera);
                            }

                            foreach (SiteCamera camera in siteStatus.Cameras)
                            {
                                SiteCamera existingCamera = null;

                                // Look for an existing camera
                                if (mapCamerasToRemove.ContainsKey(camera.MacAddress))
                                {
                                    existingCamera = mapCamerasToRemove[camera.MacAddress];

                                    // Adjust the existing camera
                                    mapCamerasToRemove.Remove(camera.MacAddress);

                                    // Only the name and online state are compared and copied; the
                                    // camera's other fields stay as they were.
                                    bool cameraChanged = false;

                                    // .. name
                                    if (existingCamera.Name != camera.Name)
                                    {
                                        existingCamera.Name = camera.Name;
                                        cameraChanged = true;
                                    }

                                    // .. online state
                                    if (existingCamera.IsOnline != camera.IsOnline)
                                    {
                                        existingCamera.IsOnline = camera.IsOnline;
                                        cameraChanged = true;
                                    }

                                    if (cameraChanged)
                                    {
                                        if (m_activeSite != null && m_activeSite.SiteId == site.SiteId)
                                        {
                                            firedCameraChangedOnActiveSite = true;
                                        }
                                        else
                                        {
                                            // A changed camera on a non-active site is reported
                                            // through the same flag as an added one, and both lead
                                            // to NonActiveSiteUpdated.
                                            firedCameraAddedToSite = true;
                                        }
                                    }
                                }
                                // Create a new camera 
                                else
                                {
                                    // A new SiteCamera is built from the fetched one and added to
                                    // the held site.
                                    SiteCamera newCamera = new SiteCamera(camera);
                                    site.SiteCameras.Add(newCamera);

                                    if (m_activeSite != null && m_activeSite.SiteId == site.SiteId)
                                    {
                                        firedCameraAddedToActiveSite = true;
                                    }
                                    else
                                    {
                                        firedCameraAddedToSite = true;
                                    }
                                }
                            }

                            // Remove cameras not in the new site's camera list
                            foreach (SiteCamera camera in mapCamerasToRemove.Values)
                            {
                                site.SiteCameras.Remove(camera);

                                if (m_activeSite != null && m_activeSite.SiteId == site.SiteId)
                                {
                                    firedCameraRemovedFromActiveSite = true;
                                }
                                else
                                {
                                    firedCameraRemovedFromSite = true;
                                }
                            }
                        }
                        else // Site is new.  Create it
                        {
                            // A new site gets all the fetched cameras but sets no camera flag;
                            // only SiteAdded reports it.
                            Site newSite = new Site(siteId, siteStatus.Name);

                            foreach (SiteCamera camera in siteStatus.Cameras)
                            {
                                newSite.SiteCameras.Add(new SiteCamera(camera));
                            }
                            m_sites.Add(newSite);
                            firedSiteAdded = true;
                        }
                    }

                    // Remove stale sites
                    foreach (ISite site in mapSitesToRemove.Values)
                    {
                        // The active site is never removed here, even if the service no longer
                        // lists it, so ActiveSite keeps pointing at a site in the list.
                        if(m_activeSite == null || !(m_activeSite.SiteId == site.SiteId))
                        {
                            m_sites.Remove(site);
                            firedSiteRemoved = true;
                        }
                    }
                }

                if (firedSiteAdded)
                {
                    EventHelper.FireEventAsync(SiteAdded, this, EventArgs.Empty, Global.WerksEventLog);
                }

                if (firedSiteRemoved)
                {
                    EventHelper.FireEventAsync(SiteRemoved, this, EventArgs.Empty, Global.WerksEventLog);
                }

                if (firedGeneralSiteUpdated || firedCameraAddedToSite || firedCameraRemovedFromSite)
                {
                    EventHelper.FireEventAsync(NonActiveSiteUpdated, this, EventArgs.Empty, Global.WerksEventLog);
                }

                if (firedActiveSiteNameChanged || firedCameraAddedToActiveSite || firedCameraRemovedFromActiveSite || firedCameraChangedOnActiveSite)
                {
                    // Broadcast that the active site has been updated
                    EventHelper.FireEventAsync(ActiveSiteUpdated, this, EventArgs.Empty, Global.WerksEventLog);
                }
            }

            // Raised on both success and error. The second argument is true when any site was
            // added, removed or renamed, and the third when any camera was added, changed or
            // removed.
            EventHelper.FireEventAsync(RefreshedSites, this, new RefreshSitesEventArgs(error, firedSiteAdded || firedSiteRemoved || firedGeneralSiteUpdated || firedActiveSiteNameChanged, firedCameraAddedToSite || firedCameraRemovedFromSite || firedCameraAddedToActiveSite || firedCameraRemovedFromActiveSite || firedCameraChangedOnActiveSite), Global.WerksEventLog);

            // Clearing the handle last lets the next RefreshSiteListAsync call start a new fetch.
            m_asyncResult.TryDispose();
            m_asyncResult = null;
        }

        #region Protected Members
        /// <summary>
        /// Source of the site fetch, the login status, and the create-or-update call that pushes a
        /// site's id and name.
        /// </summary>
        protected RemoteViewingManager m_onlineManager;
        protected List<ISite> m_sites;

        /// <summary>
        /// Always either null or an instance taken from m_sites, and it is the only site subscribed
        /// to for SiteNameChanged.
        /// </summary>
        protected ISite m_activeSite;
        protected ISite m_previousActiveSite;
        /// <summary>
        /// Starts empty, but the ActiveSite setter sets it to null when clearing; SaveState writes
        /// both cases as an empty value.
        /// </summary>
        protected string m_lastActiveSiteId = String.Empty;
        protected string m_lastActiveSiteName = String.Empty;
        protected bool m_automaticallySelectLastActiveSite;

        /// <summary>
        /// Non-null while a fetch started by RefreshSiteListAsync is outstanding.
        /// </summary>
        protected CommonTypes.ICancellableAsyncResult<IAllSitesStatusCollection> m_asyncResult;
        /// <summary>
        /// Guards the site list, the active and previous site, and the restored fields. It is taken
        /// re-entrantly, for example by FindSiteById inside the ActiveSite setter or GotAllSites.
        /// </summary>
        protected object m_lock = new object();
        #endregion
    }
}
