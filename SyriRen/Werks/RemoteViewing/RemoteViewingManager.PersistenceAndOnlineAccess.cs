/*
 * Saves and restores the remote viewing manager's settings and stored credentials as
 * colon-separated lines, and handles camera deletion, site-list queries, login and event cleanup.
 * SaveState writes fixed records in a fixed order, ends them with a "/" line, and then hands the
 * same writer to the site manager. RestoreState reads the same records back in that order, using
 * the file version to decide which older or newer lines are present. It then passes the same
 * reader to the site manager, so the two methods must stay in step line for line. The online calls
 * first check Internet access and wrap start-up failures in ModelException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Site;
using SyriRen.Werks.XMPP;
using System.Xml.XPath;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using SyriRen.Logging;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Configuration;
using Syriren.Core.Types.RemoteViewing;
using SyriRen.Werks.Settings;
using System.Security.Cryptography;
using SyriRen.Werks.ClientMessage;


namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// This object is responsible for communicating to 
    /// cloud services.
    /// </summary>
    public partial class RemoteViewingManager : IRemoteViewingManager, IOnlineStatusChecker, IOnlineUserInfoManager, IDisposable
    {
        #region online accessors

        /// <summary>
        /// Removes the camera from the active site's list and returns whether that removal
        /// succeeded; the result is false when there is no active site or no camera with that MAC
        /// address.
        /// </summary>
        public bool DeleteCameraFromActiveSite(string macAddress)
        {
            var bRet = false;

            var activeSite = SiteManager.ActiveSite;
            if (activeSite != null)
            {
                var siteCamera = activeSite.SiteCameras.FindByMacAddress(macAddress);
                if (siteCamera != null)
                {
                    bRet = activeSite.SiteCameras.Remove(siteCamera);
                }
            }
            // Tell RVES that the camera got deleted
            if (!String.IsNullOrEmpty(UserName))
            {
                ThreadPool.QueueUserWorkItem((o) =>
                    {
                        // Pool threads do not inherit the UI culture, so it is set before any web
                        // call that may format or log text.
                        SyriRenCultureManager.SetThreadCulture();
                        try
                        {
                            WebService_DeleteCamera(macAddress);
                        }
                        catch (Exception ex)
                        {
                            G.WerksEventLog.WriteUnexpectedError(MethodBase.GetCurrentMethod(), ex);
                        }
                    });
            }
            return bRet;

        }

        /// <summary>
        /// Restore state variables.
        /// </summary>
        /// <param name="sr"></param>
        public void RestoreState(StreamReader sr)
        {
            string cId;
            string keyword;
            string pType;
            string pId;
            string value;

            // The application setting is the default and is replaced only by a URL stored in a
            // file of version 3.3.3 or later.
            var serviceConfigUrl = ConfigurationManager.AppSettings["ServiceConfigUrl"];


            // Each record is read positionally, whatever its keyword, so the order here must match
            // SaveState exactly; a value that fails to parse keeps the current field.
            if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
            // Enabled Flag
            {
                bool enabled;
                if (Boolean.TryParse(value, out enabled))
                {
                    m_enabled = enabled;
                }
            }

            if (CPers.CompareFileVersionToVersion(3, 0, 12) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
                // Config URL
                {
                    // Files from 3.0.12 up to before 3.3.3 contain a URL line that is read only to
                    // move past it, and the stored value is ignored.
                    if (CPers.CompareFileVersionToVersion(3, 3, 3) >= 0)
                    {
                        serviceConfigUrl = value;
                    }
                }
            }

            // Site ID and name lines exist only in files older than 3.3.6; newer files no longer
            // store them here, so reading them would shift every later record.
            if ((CPers.CompareFileVersionToVersion(3, 0, 1) >= 0) &&  // was added in version 3.0.1
                (CPers.CompareFileVersionToVersion(3, 3, 6) < 0))
            {
                if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
                // Last active site ID
                {
                    SiteManager.LastActiveSiteId = value;
                }
            }

            if (CPers.CompareFileVersionToVersion(3, 3, 6) < 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
                // Last active site name
                {
                    SiteManager.LastActiveSiteName = value;
                }
            }


            if (CPers.CompareFileVersionToVersion(3, 0, 0) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
                // no online account mode
                {
                    bool noOnlineAccountMode;
                    if (Boolean.TryParse(value, out noOnlineAccountMode))
                    {
                        m_noOnlineAccountMode = noOnlineAccountMode;
                    }
                }
            }

            if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
            // Username
            {
                m_username = value;
                // A stored user name overrides the no-account flag read just above, so both can
                // never come back as true together.
                if (!string.IsNullOrEmpty(m_username))
                {
                    // if we have a non-empty username, then we don't want to be in NoOnlineAccountMode
                    m_noOnlineAccountMode = false;
                }
            }

            if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
            // Password
            {
                try
                {
                    // Stored values are base64 of already-encrypted bytes; a malformed string is
                    // ignored and leaves the previous bytes in place.
                    m_passwordEncrypted = Convert.FromBase64String(value);
                }
                catch (Exception)
                {
                }
            }

            if (CPers.CompareFileVersionToVersion(3, 0, 3) >= 0) // started in version 3.0.3
            {
                if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
                // Device Credentials Username
                {
                    try
                    {
                        m_deviceCredentialsUsernameEncrypted = Convert.FromBase64String(value);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value))
                // Device Credentials Password
                {
                    try
                    {
                        m_deviceCredentialsPasswordEncrypted = Convert.FromBase64String(value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Files older than 3.4.10 hold ten more lines that are read and discarded so the site
            // manager starts reading at its own records.
            if (CPers.CompareFileVersionToVersion(3, 4, 10) < 0)
            {
                // Skip LastSynchronized and LastUploaded properties each of which are two lines.
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
                CPers.GetParamsFromNextLine(sr, out cId, out keyword, out pType, out value);
            }


            // Assigned through the property after parsing, so the change logic behind
            // ServiceConfigUrl runs once with the final value.
            ServiceConfigUrl = serviceConfigUrl;
            m_siteManager.RestoreState(sr);

            // This check runs after the site manager has restored its state, so it sees the final
            // no-account flag.
            if (CPers.CompareFileVersionToVersion(3, 4, 0) < 0)
            {
                if (m_noOnlineAccountMode)
                {
                    // Going to 3.4 from 3.0 or later, if the user is in NoOnlineAccountMode then make sure the 
                    // first run wizard shows. Auto-upgrade will now work for NoOnlineAccountMode users in 3.4.
                    G.MainForm.bFirstRunWizardComplete = false;
                }
            }

        }

        public void SaveState(StreamWriter sw)
        {
            // Each line has the form owner:1:keyword:value using invariant culture; for example
            // Enabled is written as "...:1:Enabled:True", which Boolean.TryParse reads back.
            var output = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.CalbeliaAlertOnline,
                1 /* not used*/, "Enabled", m_enabled);
            sw.WriteLine(output);

            output = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.CalbeliaAlertOnline,
                1 /* not used*/, "ServiceConfigUrl", m_serviceConfigUrl);
            sw.WriteLine(output);

            output = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.CalbeliaAlertOnline,
                1 /* not used*/, "NoOnlineAccountMode", m_noOnlineAccountMode);
            sw.WriteLine(output);

            output = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.CalbeliaAlertOnline,
                1 /* not used*/, "UserName", m_username);
            sw.WriteLine(output);

            // A null byte array is written as an empty value; on restore the empty string decodes
            // to an empty array, not null.
            var encryptedTextBase64 = "";
            if (m_passwordEncrypted != null)
            {
                encryptedTextBase64 = Convert.ToBase64String(m_passwordEncrypted);
            }
            output = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.CalbeliaAlertOnline,
                1 /* not used*/, "Password", encryptedTextBase64);
            sw.WriteLine(output);

            var deviceCredentialsUsernameEncryptedTextBase64 = "";
            if (m_deviceCredentialsUsernameEncrypted != null)
            {
                deviceCredentialsUsernameEncryptedTextBase64 = Convert.ToBase64String(m_deviceCredentialsUsernameEncrypted);
            }
            output = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.CalbeliaAlertOnline,
                1 /* not used*/, "DeviceCredentialsUserName", deviceCredentialsUsernameEncryptedTextBase64);
            sw.WriteLine(output);

            var deviceCredentialsPasswordEncryptedTextBase64 = "";
            if (m_deviceCredentialsPasswordEncrypted != null)
            {
                deviceCredentialsPasswordEncryptedTextBase64 = Convert.ToBase64String(m_deviceCredentialsPasswordEncrypted);
            }
            output = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.CalbeliaAlertOnline,
                1 /* not used*/, "DeviceCredentialsPassword", deviceCredentialsPasswordEncryptedTextBase64);
            sw.WriteLine(output);

            // The "/" line separates these records from the site manager's output written next.
            sw.WriteLine("/");
            m_siteManager.SaveState(sw);
        }

        /// <summary>
        /// Negative values are ignored without logging, so the previous bitrate stays in effect.
        /// </summary>
        public int ScriptCommandBitrate
        {
            get { return _scriptCommandBitrate; }
            set
            {
                if (value >= 0)
                {
                    _scriptCommandBitrate = value;
                }
            }
        }

        public bool UseVideoHeader
        {
            get { return _useVideoHeader; }
            set
            {
                _useVideoHeader = value;
            }
        }

        public bool UseVideoFooter
        {
            get { return _useVideoFooter; }
            set
            {
                _useVideoFooter = value;
            }
        }

        public bool LoopAfterLastClip
        {
            get { return _loopAfterLastClip; }
            set
            {
                _loopAfterLastClip = value;
            }
        }

        public string RemoteViewingOutputFile
        {
            get
            {
                return _remoteViewingOutputFile;
            }
            set
            {
                _remoteViewingOutputFile = value;
            }
        }

        /// <summary>
        /// Only -1 or values of 300000 and above are accepted; for example 60000 is logged as an
        /// error and the old interval is kept.
        /// </summary>
        public int AvailablePresenceInterval
        {
            get { return _availablePresenceInterval; }

            set
            {
                if (value == -1)
                {
                    _availablePresenceInterval = value;
                }
                else if (value >= 300000)
                {
                    _availablePresenceInterval = value;
                }
                else
                {
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "RV, {0}: invalid value specified: {1}, retaining old value: {2}", MethodBase.GetCurrentMethod().Name, value, _availablePresenceInterval));
                }
            }
        }

        #endregion online accessors

        #region Alert - online

        /// <summary>
        /// Throws before starting anything when there is no Internet; otherwise errors raised while
        /// starting the request are wrapped, and failures that occur after this returns are not
        /// caught here.
        /// </summary>
        public ICancellableAsyncResult<IAllSitesStatusCollection> GetSitesAsync(IAllSitesStatusCollection items, Action<IAllSitesStatusCollection, Exception> callback)
        {
            if (!CheckInternet())
            {
                throw new ModelException("Couldn't get site list - no Internet connection", Werks.Properties.Resources.Site_Error_NoInternet);
            }

            ICancellableAsyncResult<IAllSitesStatusCollection> iarSites = null;
            try
            {
                iarSites = WebService_GetAllSitesAsync(items, callback);
            }
            catch (Exception ex)
            {
                throw new ModelException("Couldn't get site list from online", Werks.Properties.Resources.Site_Error_Load, ex);
            }
            return iarSites;
        }

        /// <summary>
        /// Follows the same pattern as GetSitesAsync but requests only the status of each site.
        /// </summary>
        public ICancellableAsyncResult<IAllSitesStatusCollection> GetSitesStatusAsync(IAllSitesStatusCollection items, Action<IAllSitesStatusCollection, Exception> callback)
        {
            if (!CheckInternet())
            {
                throw new ModelException("Couldn't get site status - no Internet connection", Werks.Properties.Resources.Site_Error_NoInternet);
            }

            ICancellableAsyncResult<IAllSitesStatusCollection> iarSitesStatus = null;
            try
            {
                iarSitesStatus = WebService_GetAllSitesStatusAsync(items, callback);
            }
            catch (Exception ex)
            {
                throw new ModelException("Couldn't get site status from online", Werks.Properties.Resources.Site_Error_Load, ex);
            }
            return iarSitesStatus;
        }

        /// <summary>
        /// Check to see if we have Internet access, using the Internet access checker.
        /// </summary>
        /// <returns></returns>
        public bool CheckInternet()
        {
            // Delegates to the injected checker, so tests can supply their own.
            return m_internetAccessChecker.CheckInternet();
        }

        #endregion

        /// <summary>
        /// Only detaches every subscriber from the manager's events, so handlers are no longer
        /// referenced or invoked.
        /// </summary>
        public void Dispose()
        {
            OnRVEnabledChanged = null;
            OnRVServiceConfigUrlChanged = null;
            OnRVUsernameChanged = null;
            OnRVPasswordChanged = null;
            OnRVDeviceCredentialsUsernameChanged = null;
            OnRVDeviceCredentialsPasswordChanged = null;
            OnRVLoginStatusChanged = null;
            OnRVStreamingStatusChanged = null;
            OnRVLastResultTypeChanged = null;
            OnRVRegisteredProductsChanged = null;
            NoOnlineAccountModeChanged = null;
            StoredVideosUpdated = null;
            CurrentStorageSpaceChanged = null;
        }

        /// <summary>
        /// Credentials are set before stopping and restarting, so the new connection uses them;
        /// with forceStop false an existing connection is left running while another start is
        /// requested after the delay.
        /// </summary>
        public void StartLogin(string userName, string password, int delay = 0, bool forceStop = true, bool forceEnable = true)
        {
            UserName = userName;
            Password = password;
            if (forceEnable)
            {
                Enabled = true;
            }
            if (forceStop)
            {
                StopOnlineConnection();
            }
            StartOnlineConnectionAsync(delay);
        }

        private static readonly byte[] _protectedDataEntropy = { 0x01, 0x02, 0x03 };

        #region online helpers

        // the default ServiceFactory
        private class DefaultOnlineDataRequestFactory : IOnlineDataRequestFactory
        {
            /// <summary>
            /// Wraps the same HttpWebRequest that DefaultHttpWebRequestFactory returns, so both
            /// factories build identically configured GET requests.
            /// </summary>
            public IOnlineDataRequest CreateGetRequest(string serviceUrl, string userCredentialsAuthToken, string userAgent)
            {
                return new OnlineDataRequest(CreateHttpWebGetRequest(serviceUrl, userCredentialsAuthToken, userAgent));
            }
        }

        // the default WebRequestFactory
        private class DefaultHttpWebRequestFactory : IHttpWebRequestFactory
        {
            /// <summary>
            /// Returns the raw request for callers that work with HttpWebRequest directly.
            /// </summary>
            public HttpWebRequest CreateGetRequest(string serviceUrl, string userCredentialsAuthToken, string userAgent)
            {
                return CreateHttpWebGetRequest(serviceUrl, userCredentialsAuthToken, userAgent);
            }
        }

        #endregion online helpers

        private delegate void PromptForNewOnlineCredentialsDelegate(string defaultUsername);
    }
}
