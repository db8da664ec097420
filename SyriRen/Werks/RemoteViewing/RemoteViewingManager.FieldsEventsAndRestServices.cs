/*
 * Holds the remote viewing manager's state, its change events and its calls to the online REST
 * service. Property setters store a value only when it differs and then announce it through
 * EventHelper.FireEventAsync. The XMPP handlers take m_threadlock while they replace the product
 * and video lists. Most service calls build their URL from the configured secure service URL plus
 * the active site's ID, then go through WebService_Send, which adds the user's token and throws on
 * any reply but 200. The async gets instead use an IOnlineDataRequest and an
 * AsyncWebOperationState, whose bytes callback parses the reply into the caller's collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using SyriRen.Logging;
using SyriRen.Werks.ClientMessage;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Site;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.XMPP;
using IVideoSource = Syriren.Core.Interfaces.RemoteViewing.IVideoSource;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;

namespace SyriRen.Werks.RemoteViewing
{
    public partial class RemoteViewingManager : IRemoteViewingManager, IOnlineStatusChecker, IOnlineUserInfoManager, IDisposable
    {
        #region Fields

        /// <summary>
        /// Held by HandleRegisteredProductsMessage and HandleDeletedVideosMessage, so their list
        /// replacements don't interleave.
        /// </summary>
        private readonly object m_threadlock = new object();
        private readonly InternetChecker m_internetAccessChecker = new InternetChecker();
        private readonly IOnlineDataRequestFactory m_onlineDataRequestFactory = new DefaultOnlineDataRequestFactory();
        private readonly IHttpWebRequestFactory m_httpWebRequestFactory = new DefaultHttpWebRequestFactory();
        private readonly byte[] m_cachedProductListEntropy = Encoding.UTF8.GetBytes(_cachedProductListEntropyPart1);
        private readonly Dictionary<string, bool> m_previousCameraStatus = new Dictionary<string, bool>();
        private string m_username;
        private bool m_noOnlineAccountMode;
        /// <summary>
        /// Both XMPP settings start at their defaults and are read through the private
        /// ServiceConfig properties below.
        /// </summary>
        private int m_serviceConfigXmppServerPort = _defaultXmppServerPort;
        private int m_serviceConfigXmppReconnectInterval = _defaultXmppServerReconnectInterval;
        private RandomizedRetryInterval m_loginRandomizedRetryInterval;
        private int _scriptCommandBitrate;
        private bool _useVideoHeader;
        private bool _useVideoFooter;
        private string _remoteViewingOutputFile;
        private int _availablePresenceInterval = 7200000;

        #endregion

        #region Events

        /// <summary>
        /// The setters below raise these through EventHelper.FireEventAsync, and only when the
        /// value really changes.
        /// </summary>
        public event EventHandler OnRVEnabledChanged;
        public event EventHandler OnRVServiceConfigUrlChanged;
        public event EventHandler OnRVUsernameChanged;
        public event EventHandler OnRVPasswordChanged;
        public event EventHandler OnRVDeviceCredentialsUsernameChanged;
        public event EventHandler OnRVDeviceCredentialsPasswordChanged;
        public event EventHandler OnRVLoginStatusChanged;
        public event EventHandler<StreamingStatusEventArgs> OnRVStreamingStatusChanged;
        public event EventHandler OnRVLastResultTypeChanged;
        public event EventHandler OnRVRegisteredProductsChanged;
        public event EventHandler NoOnlineAccountModeChanged;
        public event EventHandler<VideoCollectionEventArgs> StoredVideosUpdated;
        public event EventHandler CurrentStorageSpaceChanged;

        #endregion

        /// <summary>
        /// Starts disabled and offline, with the product list cached by an earlier session.
        /// </summary>
        public RemoteViewingManager()
        {
            // Set on the field rather than the property, so building the object fires no
            // OnRVLoginStatusChanged.
            m_loginStatus = LoginStatus.Offline;
            m_siteManager = new SiteManager(this);
            m_siteManager.ActiveSiteChanged += SiteManager_ActiveSiteChanged;
            // Both timers are created stopped: an Infinite due time and period mean their
            // callbacks run only after a later Change call.
            m_startOnlineConnection = new System.Threading.Timer(StartOnlineConnection, null, Timeout.Infinite, Timeout.Infinite);
            _checkPlatinumStatus = new System.Threading.Timer(CheckPlatinumStatus, null, Timeout.Infinite, Timeout.Infinite);
            LoadCachedProductList();
        }

        /// <summary>
        /// The XMPP session belongs to the active site, so a site chosen after the login, or another
        /// site chosen while its session is up, connects again.
        /// </summary>
        private void SiteManager_ActiveSiteChanged(object sender, SiteEventArgs e)
        {
            // A site change while offline, or one that leaves no active site, starts no
            // connection.
            if ((LoginStatus == LoginStatus.Online || LoginStatus == LoginStatus.LoggedIn) && e.Site != null)
            {
                StartOnlineConnectionAsync(0);
            }
        }

        #region Properties

        public ISiteManager SiteManager
        {
            get { return m_siteManager; }
        }

        public LoginStatus LoginStatus
        {
            get { return m_loginStatus; }
            private set
            {
                // Assigning the current status again does nothing, so repeated sets raise no
                // event.
                if (m_loginStatus != value)
                {
                    m_loginStatus = value;
                    EventHelper.FireEventAsync(OnRVLoginStatusChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        public ResponseType LastResponseType
        {
            get { return m_lastResponse; }
            private set
            {
                if (m_lastResponse != value)
                {
                    m_lastResponse = value;
                    EventHelper.FireEventAsync(OnRVLastResultTypeChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        public StreamType StreamingStatus
        {
            get { return m_currentStreamType; }
            private set
            {
                if (m_currentStreamType != value)
                {
                    m_currentStreamType = value;
                    // The event carries m_currentStreamFormat as it stands now together with the
                    // new type; this setter never changes the format.
                    EventHelper.FireEventAsync(OnRVStreamingStatusChanged, this, new StreamingStatusEventArgs(m_currentStreamFormat, value), G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// The products the online service reports for the account; each new list is cached.
        /// </summary>
        public ProductCollection<RegisteredProduct> RegisteredProducts
        {
            get { return m_registeredProducts; }
            private set
            {
                // This compares references, not contents. A new collection with the same products
                // is still saved and announced, while changes made inside the current collection
                // are neither saved nor announced.
                if (!ReferenceEquals(m_registeredProducts, value))
                {
                    m_registeredProducts = value;
                    // The list is saved before the change event fires.
                    SaveCachedProductList(value);
                    EventHelper.FireEventAsync(OnRVRegisteredProductsChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// True while a registered product has not expired. The free version counts as one active
        /// product, so only a count above one means a paid product.
        /// </summary>
        public bool IsPlatinum
        {
            get
            {
                int activeProducts;
                long totalActiveStorage;
                // A failed extraction gives false whatever the count. Example: the free version
                // plus one paid product gives 2, so true; the free version alone gives 1, so
                // false. The storage total is not used here.
                return ExtractRegisteredProductInfo(out activeProducts, out totalActiveStorage) && (activeProducts > 1);
            }
        }

        private string ServiceConfigXmppServerName
        {
            get { return m_serviceConfigXmppServerName; }
        }

        private int ServiceConfigXmppServerPort
        {
            get { return m_serviceConfigXmppServerPort; }
        }

        private int ServiceConfigXmppReconnectInterval
        {
            get { return m_serviceConfigXmppReconnectInterval; }
        }

        private string ServiceConfigBrareniaServiceUrl
        {
            get { return m_serviceConfigBrareniaServiceUrl; }
        }

        private string ServiceConfigBrareniaServiceSecureUrl
        {
            get { return m_serviceConfigBrareniaServiceSecureUrl; }
        }

        #endregion

        #region Validation

        public bool ValidateEmailUsername(string value)
        {
            return CMail.ValidateEmailAddress(value);
        }

        public bool ValidatePassword(string value)
        {
            // Only null and empty are rejected; a password of spaces passes.
            return !string.IsNullOrEmpty(value);
        }

        public bool ValidateSiteName(string value)
        {
            return SyriRen.Werks.Site.Site.ValidateSiteName(value);
        }

        private bool ValidateRemoteViewingParameters(string username, string password)
        {
            // The && stops early, so the password is not checked when the username fails.
            return ValidateEmailUsername(username) && ValidatePassword(password);
        }

        #endregion

        /// <summary>
        /// Stops the online connection and its timers for good.
        /// </summary>
        public void Uninitialize()
        {
            // The connection stops before the timers are disposed. A disposed
            // System.Threading.Timer throws ObjectDisposedException on Change, so the timers
            // cannot be started again.
            StopOnlineConnection();
            m_startOnlineConnection.Dispose();
            _checkPlatinumStatus.Dispose();
        }

        #region XMPP handlers

        private void HandleRegisteredProductsMessage(ProductCollection<RegisteredProduct> registeredProducts)
        {
            lock (m_threadlock)
            {
                RegisteredProducts = registeredProducts;
            }
        }

        private void HandleDeletedVideosMessage(Collection<VideoFile> files)
        {
            lock (m_threadlock)
            {
                // Null means no video list is held yet; the deletion is then dropped.
                if (m_storedVideos != null)
                {
                    // Keeps every stored video whose Id matches no Id in files, and assigns the
                    // result as a new collection. Example: stored Ids 1, 2 and 3 with files
                    // holding 2 gives 1 and 3. Every stored video is compared against every file.
                    StoredVideos = new Collection<VideoFile>(m_storedVideos.Where(v => !files.Any(f => f.Id == v.Id)).ToList());
                }
            }
        }

        /// <summary>
        /// The account's credentials were changed elsewhere, so a new login finds out whether the
        /// stored ones still hold.
        /// </summary>
        private void HandleUserCredentialsChanged(string userName)
        {
            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "RV: credentials changed for {0}, logging in again.", userName);
            StartOnlineConnectionAsync(0);
        }

        /// <summary>
        /// The cameras send their own video to the online service; this client has no video writer.
        /// </summary>
        private StateCodes HandleVideoRequest(string streamName, List<IVideoSource> sources, Uri url, TimeSpan timeLimit, Int32 dataRate, Int16 frameRate, IPAddress requestIP, StreamType stream, Int16 width, Int16 height)
        {
            // Every request is refused with ErrorNotCurrentlySupported, whatever its parameters.
            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "RV: video request {0} to {1} is not supported.", streamName, url);
            return StateCodes.ErrorNotCurrentlySupported;
        }

        private StateCodes HandleEndVideoStreamRequest(out bool durationValid, out TimeSpan duration)
        {
            durationValid = false;
            duration = TimeSpan.Zero;
            // Always returns Success and reports no duration. The setter raises a status event
            // only if a stream type other than NotStreaming was set before.
            StreamingStatus = StreamType.NotStreaming;
            return StateCodes.Success;
        }

        private void HandleVideoControlMessage(VideoControl control, string currentItem)
        {
            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "RV: video control {0} for {1} ignored, no stream.", control, currentItem);
        }

        #endregion

        #region Web services

        private static HttpWebRequest CreateHttpWebGetRequest(string serviceUrl, string userCredentialsAuthToken, string userAgent)
        {
            HttpWebRequest webRequest = WebRequest.Create(serviceUrl) as HttpWebRequest;
            webRequest.Method = "GET";
            webRequest.Accept = "*/*";
            webRequest.AllowAutoRedirect = true;
            // With write buffering off, a request body goes straight to the network, so
            // ContentLength has to be set before the body is written; WebService_Send does this.
            webRequest.AllowWriteStreamBuffering = false;
            webRequest.KeepAlive = true;
            // NoCacheNoStore makes every reply come from the server, and no reply is kept in a
            // cache.
            webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webRequest.UserAgent = userAgent;
            // Sends the UI culture's name, such as "en-US", so the server can pick its reply
            // language.
            webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            // The token goes into the Authorization header exactly as given, with no scheme prefix
            // added.
            webRequest.Headers.Add("Authorization", userCredentialsAuthToken);
            // One timeout covers both getting a response and each read or write on the streams.
            webRequest.Timeout = _webServiceTimeoutMs;
            webRequest.ReadWriteTimeout = _webServiceTimeoutMs;
            return webRequest;
        }

        /// <summary>
        /// Reads the declared number of bytes, or up to the end when the length is -1.
        /// </summary>
        public static byte[] GetStreamBytes(int contentLength, Stream stream)
        {
            // contentLength only sets the starting capacity, and -1 is clamped to 0. CopyTo reads
            // from the stream's current position until it ends.
            using (MemoryStream buffer = new MemoryStream(Math.Max(contentLength, 0)))
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private void CheckBrareniaServiceSecureUrl(string methodName)
        {
            // Every REST call runs this check before building a URL, so a missing setting fails
            // with the calling method's name.
            if (string.IsNullOrEmpty(ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "{0}: brarenia-service-secure not configured.", methodName));
            }
        }

        /// <summary>
        /// Gives "{secure url}Site.svc/{active site id}/{path}"; throws without a configured URL
        /// or an active site.
        /// </summary>
        private string GetActiveSiteServiceUrl(string methodName, string path)
        {
            // The method name is logged before the checks, so a failed call still leaves a log
            // line.
            G.WerksEventLog.Write(LogLevel.Info, methodName);
            CheckBrareniaServiceSecureUrl(methodName);
            ISite currentSite = SiteManager.ActiveSite;
            if (currentSite == null)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "{0}: There is not a current active site.", methodName));
            }
            // The path is appended straight after the base URL, so the base must end in "/".
            // Example: base B, site S and path "schedules" give B + "Site.svc/S/schedules".
            return string.Format(CultureInfo.InvariantCulture, "{0}Site.svc/{1}/{2}", ServiceConfigBrareniaServiceSecureUrl, currentSite.SiteIdString, path);
        }

        /// <summary>
        /// Sends one XML request with the user's token (or the one given) and returns the reply
        /// body; any status but 200 throws.
        /// </summary>
        private byte[] WebService_Send(string method, string url, byte[] requestBuffer, string authToken = null)
        {
            // A null authToken falls back to the user's token. WebService_GetClientMessage passes
            // the API token here instead.
            HttpWebRequest webRequest = m_httpWebRequestFactory.CreateGetRequest(url, authToken ?? m_userCredentialsAuthToken, WebService_UserAgent);
            webRequest.Method = method;
            // A GET gets no content headers. Any other method gets an XML content type and a
            // ContentLength, which is 0 for a DELETE with no body.
            if (method != "GET")
            {
                webRequest.ContentType = "application/xml; charset=utf-8";
                webRequest.ContentLength = (requestBuffer != null) ? requestBuffer.Length : 0;
            }
            // Only a non-null buffer is written, so bodiless DELETE and GET calls never open the
            // request stream.
            if (requestBuffer != null)
            {
                using (Stream postStream = webRequest.GetRequestStream())
                {
                    postStream.Write(requestBuffer, 0, requestBuffer.Length);
                    postStream.Flush();
                }
            }
            using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
            {
                // GetResponse itself throws WebException for error statuses. This check also
                // rejects other success codes, so a 201 or 204 reply throws here too.
                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Failed to {0} {1}", method, url));
                }
                return GetResponseContentBytes(webResponse);
            }
        }

        private ICancellableAsyncResult<T> WebService_GetAsync<T>(string url, T items, Action<T, Exception> callback, Action<AsyncWebOperationState<T>> gotBytesCallback)
        {
            // The user's token is read when the request is made, so a token changed later does not
            // affect this request.
            IOnlineDataRequest request = m_onlineDataRequestFactory.CreateGetRequest(url, m_userCredentialsAuthToken, WebService_UserAgent);
            var state = new AsyncWebOperationState<T>(request, items, callback, gotBytesCallback);
            // The state travels inside the state.GotResponse delegate, so no separate async state
            // object is passed.
            request.BeginGetResponse(state.GotResponse, null);
            // The returned state is the caller's handle to the running request.
            return state;
        }

        /// <summary>
        /// Gets every site of the account (SiteInfo elements) into items.
        /// </summary>
        private ICancellableAsyncResult<IAllSitesStatusCollection> WebService_GetAllSitesAsync(IAllSitesStatusCollection items, Action<IAllSitesStatusCollection, Exception> callback)
        {
            G.WerksEventLog.Write(LogLevel.Info, "WebService_GetAllSitesAsync");
            CheckBrareniaServiceSecureUrl("WebService_GetAllSitesAsync");
            // No site ID is in this URL: "Site.svc/" under the secure base covers all of the
            // account's sites.
            string url = string.Format(CultureInfo.InvariantCulture, "{0}Site.svc/", ServiceConfigBrareniaServiceSecureUrl);
            // The lambda is passed as gotBytesCallback. It parses state.StreamBytes into
            // state.ClientData, which is the items collection passed in.
            return WebService_GetAsync(url, items, callback, state =>
                {
                    using (var reader = new ReadGetAllSitesServiceResponse(new MemoryStream(state.StreamBytes)))
                    {
                        reader.ReadGetAllSiteStatuses(state.ClientData);
                    }
                });
        }

        /// <summary>
        /// Gets the status of every site of the account (SiteStatus elements) into items.
        /// </summary>
        private ICancellableAsyncResult<IAllSitesStatusCollection> WebService_GetAllSitesStatusAsync(IAllSitesStatusCollection items, Action<IAllSitesStatusCollection, Exception> callback)
        {
            G.WerksEventLog.Write(LogLevel.Info, "WebService_GetAllSitesStatusAsync");
            CheckBrareniaServiceSecureUrl("WebService_GetAllSitesStatusAsync");
            // Differs from WebService_GetAllSitesAsync only in the "status" path and in the reader
            // that parses the reply.
            string url = string.Format(CultureInfo.InvariantCulture, "{0}Site.svc/status", ServiceConfigBrareniaServiceSecureUrl);
            return WebService_GetAsync(url, items, callback, state =>
                {
                    using (var reader = new ReadGetAllSitesStatusServiceResponse(new MemoryStream(state.StreamBytes)))
                    {
                        reader.ReadGetAllSiteStatuses(state.ClientData);
                    }
                });
        }

        private void WebService_GetSiteStatus(SiteStatus siteStatus)
        {
            string url = GetActiveSiteServiceUrl("WebService_GetSiteStatus", "status");
            // Runs synchronously, and errors from building the URL or from the request are thrown
            // before anything is read into siteStatus.
            using (var reader = new ReadGetSiteStatusResponse(new MemoryStream(WebService_Send("GET", url, null))))
            {
                reader.ReadGetSiteStatus(siteStatus);
            }
        }

        /// <summary>
        /// Tells the service that the camera left the account.
        /// </summary>
        private void WebService_DeleteCamera(string macAddress)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_DeleteCamera {0}", macAddress));
            CheckBrareniaServiceSecureUrl("WebService_DeleteCamera");
            // Not scoped to a site. UrlEncode escapes the address, so "00:11" becomes "00%3a11".
            // The reply body is discarded.
            string url = string.Format(CultureInfo.InvariantCulture, "{0}Camera.svc/{1}", ServiceConfigBrareniaServiceSecureUrl, HttpUtility.UrlEncode(macAddress, Encoding.UTF8));
            WebService_Send("DELETE", url, null);
        }

        private void WebService_GetSchedules(ScheduleCollection schedules)
        {
            string url = GetActiveSiteServiceUrl("WebService_GetSchedules", "schedules");
            using (var reader = new ReadGetSchedulesResponse(new MemoryStream(WebService_Send("GET", url, null))))
            {
                reader.ReadSchedules(schedules);
            }
        }

        private void WebService_GetSchedule(string id, ScheduleInfo schedule)
        {
            // The ID is URL-encoded here, while the update and delete calls use ID.ToString("D")
            // unencoded.
            string url = GetActiveSiteServiceUrl("WebService_GetSchedule", "schedules/" + HttpUtility.UrlEncode(id, Encoding.UTF8));
            using (var reader = new ReadGetSchedulesResponse(new MemoryStream(WebService_Send("GET", url, null))))
            {
                reader.ReadSchedule(schedule);
            }
        }

        /// <summary>
        /// Creates the schedule; the reply is the stored schedule, read back so it gets its ID.
        /// </summary>
        private void WebService_PostSchedule(ScheduleInfo schedule)
        {
            string url = GetActiveSiteServiceUrl("WebService_PostSchedule", "schedules");
            // The reply is read back into the same object, so the fields it carries overwrite what
            // was sent.
            using (var reader = new ReadGetSchedulesResponse(new MemoryStream(WebService_Send("POST", url, WriteScheduleRequest(schedule)))))
            {
                reader.ReadSchedule(schedule);
            }
        }

        private void WebService_UpdateSchedule(ScheduleInfo schedule)
        {
            string url = GetActiveSiteServiceUrl("WebService_UpdateSchedule", "schedules/" + schedule.ID.ToString("D"));
            // The reply body is ignored; WebService_Send throws only on a status other than 200.
            WebService_Send("PUT", url, WriteScheduleRequest(schedule));
        }

        private void WebService_DeleteSchedule(ScheduleInfo schedule)
        {
            string url = GetActiveSiteServiceUrl("WebService_DeleteSchedule", "schedules/" + schedule.ID.ToString("D"));
            WebService_Send("DELETE", url, null);
        }

        private static byte[] WriteScheduleRequest(ScheduleInfo schedule)
        {
            using (MemoryStream requestStream = new MemoryStream())
            {
                // The writer is disposed before ToArray so its buffered XML reaches the stream.
                // MemoryStream.ToArray still works after the stream is closed.
                using (WriteUpdateScheduleRequest request = new WriteUpdateScheduleRequest(requestStream))
                {
                    request.WriteSchedule(schedule);
                }
                return requestStream.ToArray();
            }
        }

        /// <summary>
        /// Gets the message the service has for this client. No user need be signed in, so the
        /// API token is used, as for WebService_PostMail.
        /// </summary>
        private void WebService_GetClientMessage(ClientMessageInfo clientMessageInfo, bool runTestMode)
        {
            G.WerksEventLog.Write(LogLevel.Info, "WebService_GetClientMessage");
            CheckBrareniaServiceSecureUrl("WebService_GetClientMessage");
            // The API token is fetched once and then kept in the field, so later calls reuse it
            // without authenticating again.
            if (string.IsNullOrEmpty(m_apiCredentialsAuthToken))
            {
                m_apiCredentialsAuthToken = WebService_Authenticate(_apiCredentialsUsername, _apiCredentialsPassword);
            }
            // Test mode adds the query "?test=1"; otherwise the URL has no query string.
            string url = string.Format(CultureInfo.InvariantCulture, "{0}Client.svc/message{1}", ServiceConfigBrareniaServiceSecureUrl, runTestMode ? "?test=1" : string.Empty);
            // The API token is passed explicitly, so the user's token is never used for this call.
            using (var reader = new ReadGetClientMessageResponse(new MemoryStream(WebService_Send("GET", url, null, m_apiCredentialsAuthToken))))
            {
                reader.ReadClientMessageInfo(clientMessageInfo);
            }
        }

        #endregion
    }
}
