/*
 * Holds the account and connection state of the remote viewing manager and drives its login to the
 * online service. The password and device credentials are stored only as DPAPI-protected byte
 * arrays (local machine scope) and are decrypted on each read. Setters raise their change events
 * through EventHelper.FireEventAsync only when they detect a change. StartOnlineConnectionAsync
 * schedules StartOnlineConnection on m_startOnlineConnection. Under m_threadlock,
 * StartOnlineConnection tears down any earlier connection, authenticates, fetches device
 * credentials, refreshes sites and client info, and opens an XMPP session through
 * StartOnlineXmppConnection when device credentials exist. That session needs the host, port and
 * reconnect interval that UpdateServiceConfigInfo reads from the configuration loaded by
 * ServiceConfigUrl.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;


using Telerik.WinControls;


using Syriren.Core;
using Syriren.Core.Types;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;

using SyriRen.Logging;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.XMPP;
using SyriRen.Werks.XMPP.HandlerDelegates;

#endregion

namespace SyriRen.Werks.RemoteViewing
{
    public partial class RemoteViewingManager : IRemoteViewingManager, IOnlineStatusChecker, IOnlineUserInfoManager, IDisposable
    {
        #region Public

        #region Public Properties

        /// <summary>
        /// Starts or shuts down the online account manager.
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                // OnRVEnabledChanged fires only on a real change. Setting the flag does not
                // connect or disconnect anything by itself. StartOnlineConnection reads it, and
                // when it is false that method logs, sets LastResponseType to UserNotEnabled and
                // returns.
                if (m_enabled != value)
                {
                    m_enabled = value;
                    EventHelper.FireEventAsync(OnRVEnabledChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// The Service Config Url.
        /// </summary>
        public string ServiceConfigUrl
        {
            get { return m_serviceConfigUrl; }
            set
            {
                // A null, empty or unchanged URL is ignored, so assigning the same URL again does
                // not reload the configuration. Otherwise the old XmlConfigurationFile is unhooked
                // from ServiceConfig_NewRevisionDownloaded before it is dropped, so its revision
                // event no longer reaches this manager.
                if (!string.IsNullOrEmpty(value) && (string.Compare(m_serviceConfigUrl, value) != 0))
                {
                    if (m_serviceConfig != null)
                    {
                        m_serviceConfig.NewRevisionDownloaded -= ServiceConfig_NewRevisionDownloaded;
                        m_serviceConfig = null;
                    }
                    m_serviceConfigUrl = value;

                    var requiredNamespaces = new Dictionary<string,string>();
                    // The cache path joins the per-application settings folder with
                    // _serviceConfigFileLocalName, so every URL shares one cache file name.
                    var cachePathName = Path.Combine(new[]
                                                      {
                                                          G.GetSettingsPerApplicationFolder(),
                                                          _serviceConfigFileLocalName
                                                      }
                        );
                    m_serviceConfig = new XmlConfigurationFile(requiredNamespaces, null, cachePathName, m_serviceConfigUrl);
                    // The handler is attached before Load is called. The XMPP and service fields
                    // are refreshed from the loaded document before OnRVServiceConfigUrlChanged is
                    // raised, so listeners see the new values.
                    m_serviceConfig.NewRevisionDownloaded += ServiceConfig_NewRevisionDownloaded;
                    m_serviceConfig.Load();
                    UpdateServiceConfigInfo();
                    EventHelper.FireEventAsync(OnRVServiceConfigUrlChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Set when the user wants to run Remote Viewing without any online credentials
        /// If so, UserName will be null, and any attempt to login to it's web service will fail. 
        /// </summary>
        public bool NoOnlineAccountMode
        {
            get { return m_noOnlineAccountMode; }
            set
            {
                // NoOnlineAccountModeChanged fires only on a real change. UserName clears this
                // flag whenever a non-null name is assigned, but setting UserName to null does not
                // turn it on.
                if (m_noOnlineAccountMode != value)
                {
                    m_noOnlineAccountMode = value;
                    EventHelper.FireEventAsync(NoOnlineAccountModeChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Gets and Sets the current username to use when trying to establish an online connection.
        /// </summary>
        public string UserName
        {
            get { return m_username; }
            set
            {
                // A non-null name must pass ValidateEmailUsername, or the setter throws before any
                // state changes. Null skips validation and is accepted.
                if (value != null)
                {
                    if (!ValidateEmailUsername(value))
                        throw new Exception("Invalid username!");
                }
                // Changing the account drops everything tied to the old one. The site list is
                // emptied, automatic reselection of the last active site is turned off, both
                // device credentials are cleared (each raising its own event if it was set) and
                // the auth token is reset. The next StartOnlineConnection must therefore
                // authenticate and fetch device credentials again.
                if (m_username != value)
                {
                    m_username = value;
                    m_siteManager.ClearSiteList();
                    m_siteManager.AutomaticallySelectLastActiveSite = false;
                    DeviceCredentialsUsername = null;
                    DeviceCredentialsPassword = null;
                    m_userCredentialsAuthToken = string.Empty;

                    EventHelper.FireEventAsync(OnRVUsernameChanged,
                                               this,
                                               EventArgs.Empty,
                                               G.WerksEventLog);
                }
                // This runs even when the name is unchanged, so assigning any non-null name,
                // including the current one, leaves NoOnlineAccountMode off.
                if (value != null)
                {
                    NoOnlineAccountMode = false;
                }
            }
        }

        /// <summary>
        /// Gets and sets the PasswordEncrypted.
        /// </summary>
        public byte[] PasswordEncrypted
        {
            get { return m_passwordEncrypted; }
            // Code in this class can replace the protected bytes directly, which skips
            // ValidatePassword and OnRVPasswordChanged.
            private set { m_passwordEncrypted = value; }
        }

        /// <summary>
        /// Gets the Passwird, encrypted in RAM.  When setting it, the Password will be encrypted for use in RAM.
        /// </summary>
        public string Password
        {
            get
            {
                try
                {
                    // Each read decrypts with DataProtectionScope.LocalMachine and
                    // _protectedDataEntropy, so the bytes are readable only on the same machine
                    // with that entropy. Empty storage and any decryption failure both yield
                    // String.Empty, and a failure is logged as SEVERE rather than thrown. Callers
                    // therefore cannot tell an unset password from an unreadable one.
                    if ((m_passwordEncrypted != null) && (m_passwordEncrypted.Length > 0))
                    {
                        var resultant = ProtectedData.Unprotect(m_passwordEncrypted, _protectedDataEntropy,
                                                                DataProtectionScope.LocalMachine);
                        if (resultant != null)
                        {
                            return Encoding.UTF8.GetString(resultant);
                        }
                    }
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(
                        LogLevel.SEVERE,
                            string.Format(CultureInfo.InvariantCulture,
                            "{0}.{1}: Exception decrypting the password: {2}.",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            e)
                        );
                }
                return String.Empty;
            }
            set
            {
                // A non-null value must pass ValidatePassword, or the setter throws before
                // anything is stored. Null is accepted and clears the stored bytes.
                if (value != null)
                {
                    if (!ValidatePassword(value))
                        throw new Exception("Invalid remote viewing password!");
                }
                // An encryption failure is logged and not rethrown, and the previously stored
                // bytes stay in place.
                try
                {
                    byte[] passwordEncrypted = null;
                    if (value != null)
                    {
                        var plainTextBytes = Encoding.UTF8.GetBytes(value);
                        passwordEncrypted =
                            ProtectedData.Protect(plainTextBytes, _protectedDataEntropy,
                                                  DataProtectionScope.LocalMachine);
                    }
                    // This compares array references, not contents. Any non-null value produces a
                    // freshly protected array, which counts as a change and raises
                    // OnRVPasswordChanged even when the text is the same. The event is skipped
                    // only when null is assigned while nothing is stored.
                    if (passwordEncrypted != m_passwordEncrypted)
                    {
                        m_passwordEncrypted = passwordEncrypted;
                        EventHelper.FireEventAsync(OnRVPasswordChanged,
                                                   this,
                                                   EventArgs.Empty,
                                                   G.WerksEventLog);
                    }
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(
                        LogLevel.SEVERE,
                            string.Format(CultureInfo.InvariantCulture,
                            "{0}.{1}: Exception encrypting the password: {2}.",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            e)
                        );
                }
            }
        }

        /// <summary>
        /// Gets and sets the DeviceCredentialsUsernameEncrypted.
        /// </summary>
        public byte[] DeviceCredentialsUsernameEncrypted
        {
            get { return m_deviceCredentialsUsernameEncrypted; }
            // Code in this class can replace the protected bytes directly, which skips
            // OnRVDeviceCredentialsUsernameChanged.
            private set { m_deviceCredentialsUsernameEncrypted = value; }
        }

        /// <summary>
        /// Gets the DeviceCredentialsUsername, encrypted in RAM.  When calling it, the DeviceCredentialsUsername will be decrypted.
        /// This property can be set to null, which could remove the device credentials username previously established.
        /// </summary>
        public string DeviceCredentialsUsername
        {
            get
            {
                // This follows the same scheme as Password: it decrypts on each read and returns
                // String.Empty when nothing is stored or decryption fails, logging the failure.
                // StartOnlineConnection and StartOnlineXmppConnection treat an empty result as
                // missing credentials.
                if ((m_deviceCredentialsUsernameEncrypted != null) && (m_deviceCredentialsUsernameEncrypted.Length > 0))
                {
                    try
                    {
                        var resultant = ProtectedData.Unprotect(m_deviceCredentialsUsernameEncrypted, _protectedDataEntropy,
                                                                DataProtectionScope.LocalMachine);
                        if (resultant != null)
                        {
                            return Encoding.UTF8.GetString(resultant);
                        }
                    }
                    catch (Exception e)
                    {
                        G.WerksEventLog.Write(
                            LogLevel.SEVERE,
                            string.Format(CultureInfo.InvariantCulture,
                            "{0}.{1}: Exception decrypting the deviceCredentialsUsername: {2}.",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            e)
                        );
                    }
                }
                return String.Empty;
            }
            private set
            {
                // Null and empty both clear the stored bytes. The event fires only if something
                // was stored, so clearing twice raises it once. UserName uses this path to drop
                // the credentials when the account changes.
                if (string.IsNullOrEmpty(value))
                {
                    if (m_deviceCredentialsUsernameEncrypted != null)
                    {
                        m_deviceCredentialsUsernameEncrypted= null;
                        EventHelper.FireEventAsync(OnRVDeviceCredentialsUsernameChanged,
                                                   this,
                                                   EventArgs.Empty,
                                                   G.WerksEventLog);
                    }
                }
                else
                {
                    try
                    {
                        var plainTextBytes = Encoding.UTF8.GetBytes(value);
                        var resultant =
                            ProtectedData.Protect(plainTextBytes, _protectedDataEntropy,
                                                  DataProtectionScope.LocalMachine);
                        // This is a reference comparison, and the freshly protected array is never
                        // the stored one. Every non-empty assignment therefore raises
                        // OnRVDeviceCredentialsUsernameChanged, even with unchanged text. An
                        // encryption failure is logged and the old bytes are kept.
                        if (resultant != m_deviceCredentialsUsernameEncrypted)
                        {
                            m_deviceCredentialsUsernameEncrypted = resultant;
                            EventHelper.FireEventAsync(OnRVDeviceCredentialsUsernameChanged,
                                                       this,
                                                       EventArgs.Empty,
                                                       G.WerksEventLog);
                        }
                    }
                    catch (Exception e)
                    {
                        G.WerksEventLog.Write(
                            LogLevel.SEVERE,
                            string.Format(CultureInfo.InvariantCulture,
                            "{0}.{1}: Exception encrypting the device credentials username: {2}.",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            e)
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets the DeviceCredentialsPasswordEncrypted.
        /// </summary>
        public byte[] DeviceCredentialsPasswordEncrypted
        {
            get { return m_deviceCredentialsPasswordEncrypted; }
            private set { m_deviceCredentialsPasswordEncrypted = value; }
        }

        /// <summary>
        /// Gets the DeviceCredentialsPassword, encrypted in RAM.  When calling it, the DeviceCredentialsPassword will be decrypted.
        /// This property can be set to null, which could remove the device credentials password previously established.
        /// </summary>
        public string DeviceCredentialsPassword
        {
            get
            {
                // This mirrors DeviceCredentialsUsername: an empty result means nothing is stored
                // or decryption failed.
                if ((m_deviceCredentialsPasswordEncrypted != null) && (m_deviceCredentialsPasswordEncrypted.Length > 0))
                {
                    try
                    {
                        var resultant = ProtectedData.Unprotect(m_deviceCredentialsPasswordEncrypted, _protectedDataEntropy,
                                                                DataProtectionScope.LocalMachine);
                        if (resultant != null)
                        {
                            return Encoding.UTF8.GetString(resultant);
                        }
                    }
                    catch (Exception e)
                    {
                        G.WerksEventLog.Write(
                            LogLevel.SEVERE,
                            string.Format(CultureInfo.InvariantCulture,
                            "{0}.{1}: Exception decrypting the deviceCredentialsPassword: {2}.",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            e)
                        );
                    }
                }
                return String.Empty;
            }
            private set
            {
                // As with the username, null or empty clears the stored bytes, and the event fires
                // only if bytes were stored.
                if (string.IsNullOrEmpty(value))
                {
                    if (m_deviceCredentialsPasswordEncrypted != null)
                    {
                        m_deviceCredentialsPasswordEncrypted = null;
                        EventHelper.FireEventAsync(OnRVDeviceCredentialsPasswordChanged,
                                                   this,
                                                   EventArgs.Empty,
                                                   G.WerksEventLog);
                    }
                }
                else
                {
                    try
                    {
                        var plainTextBytes = Encoding.UTF8.GetBytes(value);
                        var resultant =
                            ProtectedData.Protect(plainTextBytes, _protectedDataEntropy,
                                                  DataProtectionScope.LocalMachine);
                        // This is a reference comparison, so any non-empty value counts as a
                        // change and raises OnRVDeviceCredentialsPasswordChanged. On an encryption
                        // failure the previous bytes are kept.
                        if (resultant != m_deviceCredentialsPasswordEncrypted)
                        {
                            m_deviceCredentialsPasswordEncrypted = resultant;
                            EventHelper.FireEventAsync(OnRVDeviceCredentialsPasswordChanged,
                                                       this,
                                                       EventArgs.Empty,
                                                       G.WerksEventLog);
                        }
                    }
                    catch (Exception e)
                    {
                        G.WerksEventLog.Write(
                            LogLevel.SEVERE,
                            string.Format(CultureInfo.InvariantCulture,
                            "{0}.{1}: Exception encrypting the device credentials username: {2}.",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            e)
                        );
                    }
                }
            }
        }

        /// <summary>
        /// The list of stored videos.
        /// </summary>
        public Collection<VideoFile> StoredVideos
        {
            get { return m_storedVideos; }
            set
            {
                // Only a different collection instance raises StoredVideosUpdated. Changing the
                // items of the current collection and assigning it back raises nothing. The event
                // arguments carry the collection now stored.
                if (!ReferenceEquals(m_storedVideos, value))
                {
                    m_storedVideos = value;
                    EventHelper.FireEventAsync(StoredVideosUpdated,
                                               this,
                                               new VideoCollectionEventArgs(m_storedVideos),
                                               G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// The current free disk space.
        /// </summary>
        public StorageSpace CurrentStorageSpace
        {
            get { return m_currentStorageSpace; }
            set
            {
                // CurrentStorageSpaceChanged fires only when the new value differs from the stored
                // one under the != operator of StorageSpace.
                if (m_currentStorageSpace != value)
                {
                    m_currentStorageSpace = value;
                    EventHelper.FireEventAsync(CurrentStorageSpaceChanged,
                                               this,
                                               EventArgs.Empty,
                                               G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Gets the XmppClientSessionManager instance.
        /// </summary>
        public ClientSessionManager ClientSession
        {
            // This is null until StartOnlineXmppConnection creates a session, and null again after
            // StopOnlineXmppConnection disposes it, so callers must check for null.
            get { return m_sessionManager; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts (or restarts) an asynchronous attempt to connect to the online service.
        /// </summary>
        public void StartOnlineConnectionAsync(int delay)
        {
            // This only reschedules m_startOnlineConnection. A due time of delay milliseconds with
            // an infinite period gives a single run. Calling this again before it fires replaces
            // the pending due time rather than queuing a second attempt. StopOnlineConnection
            // cancels it the same way.
            m_startOnlineConnection.Change(delay, Timeout.Infinite);
        }

        /// <summary>
        /// Starts an * synchronous* attempt to connect to the online service.
        /// </summary>
        private void StartOnlineConnection(object obj)
        {
            // Applies the application's culture to the calling thread before any work, as
            // CheckPlatinumStatus also does.
            SyriRenCultureManager.SetThreadCulture();

            // The whole attempt runs under m_threadlock, so it cannot overlap another attempt or a
            // StopOnlineConnection on another thread. The nested lock taken inside
            // StopOnlineConnection is re-entered on this thread, because C# lock is reentrant.
            lock (m_threadlock)
            {
                // don't try to start another login attempt if we are already attempting to login.
                if (LoginStatus == LoginStatus.LoggingIn)
                {
                    G.WerksEventLog.Write(
                        string.Format(CultureInfo.InvariantCulture,
                        "{0}: current login status is {1}, exiting...",
                        MethodBase.GetCurrentMethod().Name, LoginStatus)
                        );
                    return;
                }

                // don't try to start another login attempt if the app
                // is terminating.
                if (G.bAppTerminating)
                {
                    G.WerksEventLog.Write(
                        string.Format(CultureInfo.InvariantCulture,
                        "{0}: app terminating, " +
                        "so we won't login...",
                        MethodBase.GetCurrentMethod().Name)
                        );
                    return;
                }

                // before trying to start a new connection attempt,
                // stop any previous attempt (if there is one).
                StopOnlineConnection();
                // StopOnlineConnection runs before the Enabled check. Starting while disabled
                // therefore still tears down any existing connection and leaves LoginStatus
                // Offline. The XMPP trace window is set up only once, on the first attempt that
                // gets this far.
                if (!XmppTrace.TraceWindowInitialized)
                {
                    XmppTrace.InitializeTraceWindow(G.MainForm);
                }

                // don't try to start another login attempt if remote
                // viewing is no enabled.
                if (!Enabled)
                {
                    G.WerksEventLog.Write(LogLevel.CONFIG,
                        string.Format(CultureInfo.InvariantCulture,
                        "{0}: Enabled is false, " +
                        "so we won't login...",
                        MethodBase.GetCurrentMethod().Name)
                        );
                    // When disabled, the attempt ends with LoginStatus Offline, as set by
                    // StopOnlineConnection, and LastResponseType UserNotEnabled.
                    LastResponseType = ResponseType.UserNotEnabled;
                    return;
                }

                // start a new login attempt.
                LoginStatus = LoginStatus.LoggingIn;
                try
                {
                    // Any exception from here on is caught below. A WebException is mapped to a
                    // response type; anything else, including these invalid parameters, becomes
                    // WebConnectionError. In both cases LoginStatus ends Offline.
                    if (!ValidateRemoteViewingParameters(m_username, Password))
                    {
                        throw new Exception("Invalid Remote Viewing Parameters");
                    }

                    // authenticate the user.
                    m_lastResponse = ResponseType.Authenticating;
                    // If WebService_Authenticate throws, nothing after this line runs. On success
                    // the token is kept in m_userCredentialsAuthToken, which UserName resets when
                    // the account changes.
                    m_userCredentialsAuthToken = WebService_Authenticate(UserName, Password);

                    // This is computed before the fetch. If WebService_GetDeviceCredentials
                    // throws, device credentials already stored from an earlier login still count
                    // and the XMPP connection can still be attempted. After a successful fetch the
                    // check is re-evaluated.
                    var deviceCredentialsFound = (!string.IsNullOrEmpty(DeviceCredentialsUsername) &&
                                                  !string.IsNullOrEmpty(DeviceCredentialsPassword));
                    try
                    {
                        // get the XMPP deviceId and password
                        WebService_GetDeviceCredentials();
                        deviceCredentialsFound = (!string.IsNullOrEmpty(DeviceCredentialsUsername) &&
                                                  !string.IsNullOrEmpty(DeviceCredentialsPassword));
                    }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.Write(LogLevel.SEVERE,
                            string.Format(CultureInfo.InvariantCulture,
                                "Unexpected exception calling WebService_GetDeviceCredentials: {0}",
                                ex)
                            );
                    }

                    // Online here only means device credentials are present; the XMPP session has
                    // not connected yet. Without them the user is authenticated, but LoginStatus
                    // is Offline while LastResponseType is still Ok.
                    if (deviceCredentialsFound)
                    {
                        LoginStatus = LoginStatus.Online;
                    }
                    else
                    {
                        LoginStatus = LoginStatus.Offline;
                    }
                    LastResponseType = ResponseType.Ok;
                    // The site refresh and the client-info update run whether or not device
                    // credentials exist. A client-info failure is logged and does not change the
                    // login outcome.
                    m_siteManager.RefreshSiteListAsync();
                    try
                    {
                        // create or update client info
                        WebService_CreateOrUpdateClientInfo();
                    }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.Write(LogLevel.SEVERE,
                                string.Format(CultureInfo.InvariantCulture,
                                    "Unexpected exception calling WebService_CreateOrUpdateClientInfo: {0}",
                                    ex)
                            );
                    }
                    // StartOnlineXmppConnection throws when there is no active site, no device
                    // credentials or no XMPP host. These errors are logged here and LoginStatus
                    // stays Online. In the missing-host case it first sets LastResponseType to
                    // UserNotEnabled, overwriting the Ok set above.
                    if (deviceCredentialsFound)
                    {
                        try
                        {
                            // connect to the XMPP server, where remote viewers reach this client.
                            StartOnlineXmppConnection();
                        }
                        catch (Exception ex)
                        {
                            G.WerksEventLog.Write(LogLevel.SEVERE,
                                    string.Format(CultureInfo.InvariantCulture,
                                        "Unexpected exception calling StartOnlineXmppConnection: {0}",
                                        ex)
                                );
                        }
                    }
                }
                catch (System.Net.WebException webEx)
                {
                    // WebConnectionError is the default, and only an HTTP protocol error that
                    // carries a response is refined by status code. Example: a 409 reply gives
                    // ServerIsFull, a 401 gives AuthenticationError and a 403 gives
                    // NemoPasswordInvalid. A 500 reply or a timeout stays WebConnectionError.
                    var userResultString = ResponseType.WebConnectionError;
                    G.WerksEventLog.Write(LogLevel.SEVERE,
                        string.Format(CultureInfo.InvariantCulture,
                        "{0}: WebException when starting online connection: {1}",
                        MethodBase.GetCurrentMethod().Name, webEx)
                        );
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        var resp = webEx.Response as HttpWebResponse;
                        if (resp != null)
                        {
                            if (resp.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                userResultString = ResponseType.AuthenticationError;
                            }
                            else if (resp.StatusCode == HttpStatusCode.Forbidden)
                            {
                                userResultString = ResponseType.NemoPasswordInvalid;
                            }
                            else if (resp.StatusCode ==HttpStatusCode.Conflict)
                            {
                                userResultString = ResponseType.ServerIsFull;
                            }
                        }
                    }
                    LastResponseType = userResultString;
                    LoginStatus = LoginStatus.Offline;
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.SEVERE,
                        string.Format(CultureInfo.InvariantCulture,
                        "{0}: Error when starting online connection: {1}",
                        MethodBase.GetCurrentMethod().Name, ex)
                        );
                    LastResponseType = ResponseType.WebConnectionError;
                    LoginStatus = LoginStatus.Offline;
                }
            }
        }

        /// <summary>
        /// Stops the current online connection.
        /// </summary>
        public void StopOnlineConnection()
        {
            // StartOnlineConnection calls this while already holding m_threadlock, and the lock is
            // re-entered. LoginStatus reads ShuttingDown during the teardown and Offline
            // afterwards.
            lock (m_threadlock)
            {
                LoginStatus = LoginStatus.ShuttingDown;
                try
                {
                    // Cancels both m_startOnlineConnection and _checkPlatinumStatus. An
                    // ObjectDisposedException means that timer is already disposed and has nothing
                    // left to cancel, so it is ignored. A run already in progress is not affected.
                    m_startOnlineConnection.Change(Timeout.Infinite, Timeout.Infinite);
                }
                catch (ObjectDisposedException)
                {
                }
                try
                {
                    _checkPlatinumStatus.Change(Timeout.Infinite, Timeout.Infinite);
                }
                catch (ObjectDisposedException)
                {
                }
                // The XMPP session is torn down before the streaming status is reset.
                // m_previousCameraStatus is then emptied, so a later session starts with that
                // collection empty.
                StopOnlineXmppConnection();
                StreamingStatus = StreamType.NotStreaming;
                LoginStatus = LoginStatus.Offline;
                m_previousCameraStatus.Clear();
            }
            // This runs outside the lock. The trace window is removed only while the application
            // is terminating, only when a main form exists, and only on that form's own thread.
            // From any other thread the window is left in place.
            if (G.bAppTerminating)
            {
                if ((G.MainForm != null) && (!G.MainForm.InvokeRequired))
                {
                    XmppTrace.UninitializeTraceWindow();
                }
            }
        }

        /// <summary>
        /// Starts an attempt to connect to the XMPP server.
        /// </summary>
        private void StartOnlineXmppConnection()
        {
            // Device credentials and an active site are required. The exception is caught and
            // logged by StartOnlineConnection.
            if (string.IsNullOrEmpty(DeviceCredentialsUsername) ||
                string.IsNullOrEmpty(DeviceCredentialsPassword) ||
                (G.RemoteViewing.SiteManager.ActiveSite == null))
            {
                throw new Exception("Invalid Remote Viewing Parameters");
            }

            // UpdateServiceConfigInfo leaves the host empty when the configuration has no xmpp
            // service element or no host attribute. Without a host no session can be made.
            if (string.IsNullOrEmpty(ServiceConfigXmppServerName))
            {
                LastResponseType = ResponseType.UserNotEnabled;
                throw new Exception(
                    string.Format(CultureInfo.InvariantCulture,
                    "{0}: We don't have the online service config info yet...",
                    MethodBase.GetCurrentMethod().Name)
                    );
            }

            // A new session is built on every call. StopOnlineConnection, which runs at the start
            // of each attempt, has already disposed the previous one through
            // StopOnlineXmppConnection. The session receives the active site's id string and the
            // application version.
            m_sessionManager = new ClientSessionManager(
                ServiceConfigXmppServerName,
                ServiceConfigXmppServerPort,
                G.RemoteViewing.SiteManager.ActiveSite.SiteIdString,
                G.GetWerksVersion());

            // StopOnlineXmppConnection detaches every event subscribed and every handler delegate
            // assigned here. Anything added to this list must be removed there too, or the
            // disposed session keeps a delegate that references this manager.
            m_sessionManager.LoginComplete += XMPPSessionManager_LoginComplete;
            m_sessionManager.RegisterSiteComplete += XMPPSessionManager_RegisterSiteComplete;
            m_sessionManager.SessionStreamOpened += XMPPSessionManager_SessionStreamOpened;
            m_sessionManager.SessionStreamClosed += XMPPSessionManager_SessionStreamClosed;
            m_sessionManager.RegisterCamerasComplete += XMPPSessionManager_RegisterCamerasComplete;
            m_sessionManager.UpdateCamerasComplete += XMPPSessionManager_UpdateCamerasComplete;
            m_sessionManager.StorageSpaceRequestComplete += XMPPSessionManager_StorageSpaceRequestComplete;
            m_sessionManager.StoredVideoRequestComplete += XMPPSessionManager_StoredVideoRequestComplete;
            m_sessionManager.CameraGetSettingsHandler = CameraSettingsHandler.Get;
            m_sessionManager.CameraSetSettingsHandler = CameraSettingsHandler.Set;
            m_sessionManager.VideoSearchCamerasHandler = VideoSearchHandler.CamerasGet;
            m_sessionManager.VideoSearchFieldsHandler = VideoSearchHandler.FieldsGet;
            m_sessionManager.VideoSearchQueryHandler = VideoSearchHandler.QueryGet;
            m_sessionManager.RegisteredProductHandler = HandleRegisteredProductsMessage;
            m_sessionManager.EndVideoStreamHandler = HandleEndVideoStreamRequest;
            m_sessionManager.VideoControlMessageHandler = HandleVideoControlMessage;
            m_sessionManager.VideoRequestHandler = HandleVideoRequest;
            m_sessionManager.AlertsModeGetHandler = AlertsModeHandler.Get;
            m_sessionManager.AlertsModeSetHandler = AlertsModeHandler.Set;
            m_sessionManager.DeletedVideosMessagePacketHandler = HandleDeletedVideosMessage;
            m_sessionManager.UserCredentialsChangedHandler = HandleUserCredentialsChanged;

            // The client type string sent with the login ends with G.GetInstanceIdString, so it
            // varies with the instance id.
            var clientTypeString = String.Format(CultureInfo.InvariantCulture, 
                    "CalbeliaAlertCommander/{0}",
                    G.GetInstanceIdString());
            // These are static members of ClientSessionManager, so every session shares the same
            // UI and format cultures. They are set before LoginAsync is called.
            ClientSessionManager.UICulture = SyriRenCultureManager.UICulture;
            ClientSessionManager.FormatCulture = SyriRenCultureManager.FormatCulture;
            m_sessionManager.AvailablePresencePacketMillisecondInterval = AvailablePresenceInterval;
            m_sessionManager.LoginAsync(DeviceCredentialsUsername, DeviceCredentialsPassword, clientTypeString);
            // The retry bounds come from the configured reconnect interval. The first argument is
            // half the interval, and the second is that half raised to at least 1800. Example: an
            // interval of 3000 gives 1500 and 1800, 6000 gives 3000 and 3000, and 3001 gives 1500
            // by integer division. A negative interval makes Convert.ToUInt32 throw
            // OverflowException.
            var maximum = Convert.ToUInt32(ServiceConfigXmppReconnectInterval / 2);
            if (maximum <= 1800)
            {
                maximum = 1800;
            }
            m_loginRandomizedRetryInterval = new RandomizedRetryInterval(
                Convert.ToUInt32(ServiceConfigXmppReconnectInterval / 2),
                maximum,
                1.5,
                1d,
                1u);
        }

        /// <summary>
        /// Takes down any existing connection to the XMPP server.
        /// </summary>
        private void StopOnlineXmppConnection()
        {
            // Returns at once when there is no session, so StopOnlineConnection can call it
            // whether or not a session was ever started. Handlers and events are detached before
            // Logout and Dispose, so this manager's handlers are no longer attached while the
            // session logs out.
            if (m_sessionManager != null)
            {
                m_sessionManager.CameraGetSettingsHandler = null;
                m_sessionManager.CameraSetSettingsHandler = null;
                m_sessionManager.VideoSearchCamerasHandler = null;
                m_sessionManager.VideoSearchFieldsHandler = null;
                m_sessionManager.VideoSearchQueryHandler = null;
                m_sessionManager.RegisteredProductHandler = null;
                m_sessionManager.EndVideoStreamHandler = null;
                m_sessionManager.VideoControlMessageHandler = null;
                m_sessionManager.VideoRequestHandler = null;
                m_sessionManager.AlertsModeGetHandler = null;
                m_sessionManager.AlertsModeSetHandler = null;
                m_sessionManager.DeletedVideosMessagePacketHandler = null;
                m_sessionManager.UserCredentialsChangedHandler = null;
                m_sessionManager.SessionStreamClosed -= XMPPSessionManager_SessionStreamClosed;
                m_sessionManager.SessionStreamOpened -= XMPPSessionManager_SessionStreamOpened;
                m_sessionManager.RegisterSiteComplete -= XMPPSessionManager_RegisterSiteComplete;
                m_sessionManager.LoginComplete -= XMPPSessionManager_LoginComplete;
                m_sessionManager.UpdateCamerasComplete -= XMPPSessionManager_UpdateCamerasComplete;
                m_sessionManager.RegisterCamerasComplete -= XMPPSessionManager_RegisterCamerasComplete;
                m_sessionManager.StorageSpaceRequestComplete -= XMPPSessionManager_StorageSpaceRequestComplete;
                m_sessionManager.StoredVideoRequestComplete -= XMPPSessionManager_StoredVideoRequestComplete;
                m_sessionManager.Logout();
                m_sessionManager.Dispose();
                // Clearing the field makes ClientSession return null until the next
                // StartOnlineXmppConnection.
                m_sessionManager = null;
            }
        }

        /// <summary>
        /// Updates local ServiceConfig info against the objects XML component.
        /// </summary>
        private void UpdateServiceConfigInfo()
        {
            // Every value is reset first, so a configuration that lacks an entry does not keep a
            // value from an earlier configuration. The host and URIs become empty, and the port
            // and reconnect interval take their defaults.
            m_serviceConfigXmppServerName = string.Empty;
            m_serviceConfigXmppServerPort = _defaultXmppServerPort;
            m_serviceConfigXmppReconnectInterval = _defaultXmppServerReconnectInterval;
            m_serviceConfigBrareniaServiceUrl = string.Empty;
            m_serviceConfigBrareniaServiceSecureUrl = string.Empty;

            // GetAttribute returns an empty string for a missing attribute. A missing host
            // therefore leaves the name empty, which StartOnlineXmppConnection rejects.
            var xmppUrlPropertyElem = m_serviceConfig.SelectSingleNode("/Services/Service[@type='xmpp']") as XmlElement;
            if (xmppUrlPropertyElem != null)
            {
                m_serviceConfigXmppServerName = xmppUrlPropertyElem.GetAttribute("host");
                var xmppServerPort = xmppUrlPropertyElem.GetAttribute("port");
                // The port and the reconnect interval keep the defaults set above when the
                // attribute is missing or not a number.
                int parsedXmppServerPort;
                // Example: port="5222" gives 5222, while port="" or port="x" keeps
                // _defaultXmppServerPort. int.TryParse uses the current culture's integer format.
                if (int.TryParse(xmppServerPort, out parsedXmppServerPort))
                {
                    m_serviceConfigXmppServerPort = parsedXmppServerPort;
                }
                string xmppServerReconnectInterval = xmppUrlPropertyElem.GetAttribute("reconnectInterval");
                int parsedXmppReconnectInterval;
                if (int.TryParse(xmppServerReconnectInterval, out parsedXmppReconnectInterval))
                {
                    m_serviceConfigXmppReconnectInterval = parsedXmppReconnectInterval;
                }
            }

            // The plain service URI stays empty when its element is missing. The secure URI below
            // falls back to it.
            var brareniaUrlPropertyElem = m_serviceConfig.SelectSingleNode("/Services/Service[@type='brarenia-service']") as XmlElement;
            if (brareniaUrlPropertyElem != null)
            {
                m_serviceConfigBrareniaServiceUrl = brareniaUrlPropertyElem.GetAttribute("uri");
            }

            var brareniaUrlSecurePropertyElem = m_serviceConfig.SelectSingleNode("/Services/Service[@type='brarenia-service-secure']") as XmlElement;
            if (brareniaUrlSecurePropertyElem != null)
            {
                m_serviceConfigBrareniaServiceSecureUrl = brareniaUrlSecurePropertyElem.GetAttribute("uri");
            }
            else
            {
                // With no secure entry, the secure URI is the plain one with every "http:"
                // replaced by "https:", so a URI that starts with http: now starts with https:.
                // The replacement is case-sensitive, and an empty plain URI gives an empty secure
                // one.
                m_serviceConfigBrareniaServiceSecureUrl = m_serviceConfigBrareniaServiceUrl.Replace("http:", "https:"); 
            }
        }

        #endregion

        #region Private

        #region Registered Product Methods
        /// <summary>
        /// Called at an interval when the NemoPressence message tells us to check the Platinum status.
        /// </summary>
        private void CheckPlatinumStatus(object obj)
        {
            // Builds a new collection with the same items in the same order and assigns it back.
            // RegisteredProducts therefore receives a different instance even though its contents
            // are unchanged. The object parameter is not used.
            SyriRenCultureManager.SetThreadCulture();
            var productList = new ProductCollection<RegisteredProduct>();
            foreach (var regProduct in RegisteredProducts)
            {
                productList.Add(regProduct);
            }
            RegisteredProducts = productList;
        }

        /// <summary>
        /// This method tries to re-load our list of video-recording cameras. 
        /// 
        /// If it's successful, it returns true.  If it can't find a previously saved 
        /// list of video-recording cameras, it returns false.
        /// </summary>
        private bool LoadCachedProductList()
        {
            // Returns false when the file is absent or any step fails. Failures are logged, not
            // thrown.
            var returnVal = false;

            // The cache sits in the per-application settings folder, the same folder as the
            // service configuration cache, under _cachedProductListFileName.
            var cachedProductsFileNamePath = Path.Combine(G.GetSettingsPerApplicationFolder(), _cachedProductListFileName);
            if (File.Exists(cachedProductsFileNamePath))
            {
                try
                {
                    //read the file contents
                    var buf = File.ReadAllBytes(cachedProductsFileNamePath);
                    // The file must hold protected XML whose root element wraps a serialized
                    // ProductCollection<RegisteredProduct>. The reader steps into the root before
                    // deserializing and out of it afterwards. The result is written straight to
                    // m_registeredProducts, bypassing the RegisteredProducts setter.
                    if (buf != null)
                    {
                        // The cache is protected with m_cachedProductListEntropy at machine scope,
                        // not with the credential entropy, so it can be read only on the same
                        // machine with that entropy. DTD processing is prohibited on the XML
                        // reader.
                        var decryptedBuf = ProtectedData.Unprotect(buf, m_cachedProductListEntropy, DataProtectionScope.LocalMachine);
                        //create proper formal XML reader for the file
                        var memStream = new MemoryStream(decryptedBuf);
                        var xmlReader = new XmlTextReader(memStream);
                        xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                        //create an XML serializer (template object)
                        var serializer = new XmlSerializer(
                            typeof(ProductCollection<RegisteredProduct>),
                            new Type[] { typeof(Product), typeof(RegisteredProduct) });
                        //"open" the file XML reference control
                        xmlReader.ReadStartElement(); 
                        //using the given serializer template object, convert the XML to an object
                        m_registeredProducts = serializer.Deserialize(xmlReader) as ProductCollection<RegisteredProduct>;
                        //"close" the file XML reader
                        xmlReader.ReadEndElement();
                        //close the file session
                        xmlReader.Close();
                        //if we managed to do all that, m_registeredProducts will be non-null
                        returnVal = (m_registeredProducts != null);
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.SEVERE,
                        string.Format(CultureInfo.InvariantCulture,
                        "Exception reading the cached product list. Ignoring it.\r\n{0}",
                        ex)
                        );
                }
            }
            // True means deserialization produced a collection; that collection may still be
            // empty.
            return returnVal;
        }
        #endregion
        #endregion

        #endregion
    }
}
