/*
 * Talks to the remote-viewing web service at the configured secure URL through synchronous
 * HttpWebRequest calls. These calls authenticate, fetch device credentials, list the active site's
 * cameras, create or update a site, register this client, create a user and read user info. Each
 * call that sends data builds its XML body in a MemoryStream and sends it in UTF-8. Every call
 * turns off caching, applies the shared 30-second timeouts and user agent, and throws if the
 * status is not OK. Most calls send m_userCredentialsAuthToken as the raw Authorization header, so
 * a user token must be in place before them; user creation instead uses an API token it obtains on
 * demand.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.Cache;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using SyriRen.Logging;
using SyriRen.Werks.XMPP;
using Syriren.Core;
using Syriren.Core.Types;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;
using System.Reflection;
using System.Resources;
using SyriRen.Werks.Site;
using SyriRen.Werks.User;
using SyriRen.Werks.Wasatch;
using System.Web;
using System.Collections.Specialized;

namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// Manages communication with RemoteViewing services
    /// </summary>
    public partial class RemoteViewingManager : IRemoteViewingManager, IOnlineStatusChecker, IOnlineUserInfoManager, IDisposable
    {
        // Configuration
        private const string _serviceConfigFileLocalName = "OnlineServiceConfig.xml";
        private XmlConfigurationFile m_serviceConfig;
        private string m_serviceConfigXmppServerName;
        /// <summary>
        /// 5222 is the standard XMPP client port; the reconnect interval below carries no unit in
        /// this code.
        /// </summary>
        private const int _defaultXmppServerPort = 5222;
        private const int _defaultXmppServerReconnectInterval = 300;
        private string m_serviceConfigBrareniaServiceUrl;
        private string m_serviceConfigBrareniaServiceSecureUrl;
        /// <summary>
        /// These fixed credentials are passed to WebService_Authenticate by WebService_CreateUser
        /// to obtain m_apiCredentialsAuthToken, so account creation runs under this API account
        /// rather than any user's token.
        /// </summary>
        private const string _apiCredentialsUsername = "<api-username>";
        private const string _apiCredentialsPassword = "<api-password>";

        // SyriRen.Werks.Site site ID provider
        private SiteManager m_siteManager;

        // Web Services
        private const int _webServiceTimeoutMs = 30000;

        // Cached Product List
        private const string _cachedProductListFileName = "SyriRen.wccopl";
        private const string _cachedProductListEntropyPart1 = "<product-list-entropy>";
        private const string _cachedProductListRootElementLocalName = "SyriRenOnlineProductList";

        /// <summary>
        /// Reads a whole response body into a byte array, sizing it from the response's
        /// ContentLength cast to int and passing that with the stream to GetStreamBytes. The
        /// response stream is disposed on return, so callers that need the body again must keep
        /// these bytes, as WebService_GetUserInfo does.
        /// </summary>
        public static byte[] GetResponseContentBytes(WebResponse serviceResponse)
        {
            using (Stream s = serviceResponse.GetResponseStream())
            {
                return RemoteViewingManager.GetStreamBytes((int)(serviceResponse.ContentLength), s);
            }
        }

        // XMPP
        private LoginStatus m_loginStatus;
        private StreamType m_currentStreamType;
        private StreamFunctionType m_currentStreamFormat;
        private ResponseType m_lastResponse;

        // Services Status
        private bool m_enabled;

        // Configuration
        private string m_serviceConfigUrl;

        // User credentials
        private byte[] m_passwordEncrypted;
        /// <summary>
        /// WebService_GetDeviceCredentials fills the device credentials through the
        /// DeviceCredentialsUsername and DeviceCredentialsPassword properties, not through these
        /// fields directly.
        /// </summary>
        private byte[] m_deviceCredentialsUsernameEncrypted;
        private byte[] m_deviceCredentialsPasswordEncrypted;
        /// <summary>
        /// Sent verbatim as the Authorization header by the device-credential, camera, site,
        /// client-info and user-info calls; it must be set before any of them runs.
        /// </summary>
        private string m_userCredentialsAuthToken;
        /// <summary>
        /// Empty until WebService_CreateUser first needs it; once set, later CreateUser calls reuse
        /// it without authenticating again.
        /// </summary>
        private string m_apiCredentialsAuthToken;

        // Registered products
        private ProductCollection<RegisteredProduct> m_registeredProducts;

        // Stored videos
        private System.Collections.ObjectModel.Collection<VideoFile> m_storedVideos;

        // Cloud recording
        private StorageSpace m_currentStorageSpace;

        // Playback
        private bool _loopAfterLastClip;

        private System.Threading.Timer m_startOnlineConnection;
        private System.Threading.Timer _checkPlatinumStatus;
        private ClientSessionManager m_sessionManager;
        private RemoteCertificateValidationCallback m_originalServerCertValidationDelegate;

        /// <summary>
        /// Identifies the client with its version and instance id; the same
        /// "DesktopClient-Alert-Windows" name is also sent as the Name in the client-info body.
        /// </summary>
        private string WebService_UserAgent
        {
            get { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "AlertCommander/3.0 (DesktopClient-Alert-Windows {0:3}; {1})", G.GetWerksVersion(), G.GetInstanceIdString()); }
        }

        /// <summary>
        /// POSTs an AuthInfo XML document with the username and password to
        /// Membership.svc/authenticate and returns the token the server puts in the
        /// X-Authorization-Token response header, not in the body. It throws on a missing URL, a
        /// non-OK status, or an empty or missing token. Only the username is logged, never the
        /// password.
        /// </summary>
        private string WebService_Authenticate(string username, string password)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_Authenticate with username {0}", username));

            if (String.IsNullOrEmpty(ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_Authenticate: brarenia-service-secure not configured.");
            }
            // The XML is built in memory first so its exact byte length is known before the
            // request is opened.
            MemoryStream loginInfo = new MemoryStream();
            using (XmlTextWriter loginInfoWriter = new XmlTextWriter(loginInfo, System.Text.Encoding.UTF8))
            {
                loginInfoWriter.Formatting = System.Xml.Formatting.None;
                loginInfoWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                loginInfoWriter.WriteStartElement("AuthInfo");
                loginInfoWriter.WriteElementString("UserName", username);
                loginInfoWriter.WriteElementString("Password", password);
                loginInfoWriter.WriteEndElement();
                // The flush pushes the writer's buffered output into the MemoryStream; without it,
                // Length and ToArray could miss the tail of the document.
                loginInfoWriter.Flush();
                loginInfo.Seek(0, SeekOrigin.Begin);

                byte[] encodedLoginInfo = loginInfo.ToArray();

                string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/authenticate", ServiceConfigBrareniaServiceSecureUrl);

                HttpWebRequest webServiceRequest = WebRequest.Create(url) as HttpWebRequest;
                webServiceRequest.Method = "POST";
                webServiceRequest.Accept = "*/*";
                webServiceRequest.AllowAutoRedirect = true;
                // With write buffering off, HttpWebRequest needs ContentLength set before
                // GetRequestStream, which is why the length is taken from the finished
                // MemoryStream below.
                webServiceRequest.AllowWriteStreamBuffering = false;
                webServiceRequest.KeepAlive = true;
                webServiceRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webServiceRequest.ContentType = "application/xml; charset=utf-8";
                webServiceRequest.ContentLength = loginInfo.Length;
                webServiceRequest.UserAgent = this.WebService_UserAgent;
                webServiceRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
                webServiceRequest.Timeout = _webServiceTimeoutMs;
                webServiceRequest.ReadWriteTimeout = _webServiceTimeoutMs;
                using (Stream webServiceRequestStream = webServiceRequest.GetRequestStream())
                {
                    webServiceRequestStream.Write(encodedLoginInfo, 0, encodedLoginInfo.Length);
                    webServiceRequestStream.Flush();
                }
                using (HttpWebResponse webServiceResponse = webServiceRequest.GetResponse() as HttpWebResponse)
                {
                    if (webServiceResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Failed to authenticate");
                    }
                    // The token is whatever string the header holds; callers store it and send it
                    // back unchanged as the Authorization header.
                    string token = webServiceResponse.Headers["X-Authorization-Token"];
                    if (String.IsNullOrEmpty(token))
                    {
                        throw new InvalidDataException("Authenticate succeeded, but X-Authorization-Token is missing");
                    }
                    G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_Authenticate with username {0} succeeded.", username));
                    return token;
                }
            }
        }

        /// <summary>
        /// GETs the device credentials of the current user, reads the first UserName element and
        /// then the next Password element, and stores both through the DeviceCredentials
        /// properties. ReadToFollowing only moves forward, so the Password must come after the
        /// UserName in the response.
        /// </summary>
        private void WebService_GetDeviceCredentials()
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_GetDeviceCredentials"));

            if (String.IsNullOrEmpty(ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_GetDeviceCredentials: brarenia-service-secure not configured.");
            }

            // The user name is URL-encoded as UTF-8 for the path segment, so a name such as "a
            // b@c" becomes "a+b%40c".
            string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/users/{1}/credentials/device", ServiceConfigBrareniaServiceSecureUrl, HttpUtility.UrlEncode(this.UserName, System.Text.Encoding.UTF8));

            HttpWebRequest webServiceRequest = WebRequest.Create(url) as HttpWebRequest;
            webServiceRequest.Method = "GET";
            webServiceRequest.Accept = "*/*";
            webServiceRequest.AllowAutoRedirect = true;
            webServiceRequest.AllowWriteStreamBuffering = false;
            webServiceRequest.KeepAlive = true;
            webServiceRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webServiceRequest.UserAgent = this.WebService_UserAgent;
            webServiceRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            webServiceRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
            webServiceRequest.Timeout = _webServiceTimeoutMs;
            webServiceRequest.ReadWriteTimeout = _webServiceTimeoutMs;
            using (HttpWebResponse webServiceResponse = webServiceRequest.GetResponse() as HttpWebResponse)
            {
                if (webServiceResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to authenticate");
                }
                using (XmlTextReader reader = new XmlTextReader(webServiceResponse.GetResponseStream()))
                {
                    // A missing or empty UserName throws before the password is read, so the
                    // stored device credentials stay unchanged in that case.
                    if (reader.ReadToFollowing("UserName"))
                    {
                        string deviceUsername = reader.ReadString();
                        if (String.IsNullOrEmpty(deviceUsername))
                        {
                            throw new Exception("WebService_GetDeviceCredentials: UserName is empty");
                        }
                        else
                        {
                            // The username is stored before the password is checked, so a missing
                            // or empty Password still throws but leaves this new username in place
                            // beside the old password.
                            this.DeviceCredentialsUsername = deviceUsername;
                            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_GetDeviceCredentials: Succeeded to get username: {0}", deviceUsername));
                        }
                    }
                    else
                    {
                        throw new Exception("WebService_GetDeviceCredentials: UserName is missing");
                    }

                    if (reader.ReadToFollowing("Password"))
                    {
                        string devicePassword = reader.ReadString();
                        if (String.IsNullOrEmpty(devicePassword))
                        {
                            throw new Exception("WebService_GetDeviceCredentials: Password is empty");
                        }
                        else
                        {
                            this.DeviceCredentialsPassword = devicePassword;
                            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_GetDeviceCredentials: Succeeded to get password"));
                        }
                    }
                    else
                    {
                        throw new Exception("WebService_GetDeviceCredentials: Password is missing");
                    }
                }
            }
        }

        /// <summary>
        /// Asks Camera.svc for the cameras of the active site and returns a map keyed by each
        /// CameraInfo's Mac value. Each value holds the element-name and text pairs that follow Mac
        /// inside that CameraInfo. If the response has no CameraInfo elements, the map is empty.
        /// </summary>
        private Dictionary<string, NameValueCollection> WebService_GetCamerasBySite()
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_GetCamerasBySite"));

            Dictionary<string, NameValueCollection> onlineCameraMetaData = new Dictionary<string, NameValueCollection>();
            // The URL check comes first, then the active-site check; either failure throws before
            // any request is made.
            if (String.IsNullOrEmpty(ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_GetCamerasBySite: brarenia-service-secure not configured.");
            }
            ISite activeSite = this.SiteManager.ActiveSite;
            if (activeSite == null)
            {
                throw new Exception("WebService_GetCamerasBySite: There is not a current active site.");
            }
            
            // The site id is URL-encoded into the query string, so only cameras of the current
            // active site are asked for.
            string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Camera.svc/?siteid={1}", ServiceConfigBrareniaServiceSecureUrl, HttpUtility.UrlEncode(activeSite.SiteIdString, System.Text.Encoding.UTF8));

            HttpWebRequest webServiceRequest = WebRequest.Create(url) as HttpWebRequest;
            webServiceRequest.Method = "GET"; 
            webServiceRequest.Accept = "*/*";
            webServiceRequest.AllowAutoRedirect = true;
            webServiceRequest.AllowWriteStreamBuffering = false;
            webServiceRequest.KeepAlive = true;
            webServiceRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webServiceRequest.UserAgent = this.WebService_UserAgent;
            webServiceRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            webServiceRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
            webServiceRequest.Timeout = _webServiceTimeoutMs;
            webServiceRequest.ReadWriteTimeout = _webServiceTimeoutMs;

            using (HttpWebResponse webServiceResponse = webServiceRequest.GetResponse() as HttpWebResponse)
            {
                if (webServiceResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to authenticate");
                }

                using (XmlTextReader reader = new XmlTextReader(webServiceResponse.GetResponseStream()))
                {
                    // Name is "CameraInfo" on both start and end tags, so this branch relies on
                    // the inner loop below consuming each entry up to its end tag.
                    while (reader.Read())
                    {
                        if (reader.Name == "CameraInfo")
                        {
                            NameValueCollection cameraItemMetaDataList = new NameValueCollection();

                            // Elements placed before Mac inside a CameraInfo are passed over by
                            // ReadToFollowing and do not reach the collection.
                            reader.ReadToFollowing("Mac");
                            string deviceMacAddress = reader.ReadString();

                            // An entry whose Mac is empty is skipped and is not added to the
                            // result.
                            if (String.IsNullOrEmpty(deviceMacAddress))
                            {
                                continue;
                            }

                            // This loop walks from the end of Mac to the CameraInfo end tag,
                            // adding each element's text under its name. For example,
                            // <CameraInfo><Mac>X</Mac><Name>Door</Name></CameraInfo> yields key
                            // "X" with Name=Door. Mac itself is not in the collection because the
                            // reader is already past its start tag.
                            while ((reader.Name != "CameraInfo") || (reader.NodeType != XmlNodeType.EndElement))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    cameraItemMetaDataList.Add(reader.Name, reader.ReadString());
                                }
                                reader.Read();
                            }

                            // Dictionary.Add throws ArgumentException if two CameraInfo entries
                            // carry the same Mac, which ends the whole call.
                            onlineCameraMetaData.Add(deviceMacAddress, cameraItemMetaDataList);
                        }
                    }

                    G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_GetCamerasBySite with Site: {0}, Site ID: {1} succeeded", activeSite.SiteName, activeSite.SiteIdString));
                }
            }

            return onlineCameraMetaData;
        }

        /// <summary>
        /// PUTs a SiteInfo document holding the site id and name to Site.svc/{id} under the user
        /// token. Unlike the private calls, it is public and checks the URL through the shared
        /// helper.
        /// </summary>
        public void WebService_CreateOrUpdateSite(Guid siteId, string siteName)
        {
            // An empty Guid is rejected up front, so no request is ever sent for the all-zero id.
            if (siteId == Guid.Empty)
            {
                throw new ArgumentException("CreateOrUpdateSite requires a site ID", "siteId");
            }

            // The "D" format gives 32 hex digits split by hyphens; the same string goes into both
            // the body and the URL path, so the two always match.
            string siteIdString = siteId.ToString("D");

            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "WebService_CreateOrUpdateSite with Site: {0} ({1})", siteName, siteIdString);

            // The method's own name, read by reflection, is passed to the URL check.
            this.CheckBrareniaServiceSecureUrl(System.Reflection.MethodBase.GetCurrentMethod().Name);

            MemoryStream siteInfo = new MemoryStream();
            using (XmlTextWriter siteInfoWriter = new XmlTextWriter(siteInfo, System.Text.Encoding.UTF8))
            {
                siteInfoWriter.Formatting = System.Xml.Formatting.None;
                siteInfoWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                siteInfoWriter.WriteStartElement("SiteInfo");
                siteInfoWriter.WriteElementString("SiteId", siteIdString);
                siteInfoWriter.WriteElementString("SiteName", siteName);
                siteInfoWriter.WriteEndElement();
                siteInfoWriter.Flush();
                siteInfo.Seek(0, SeekOrigin.Begin);

                byte[] encodedSiteInfo = siteInfo.ToArray();

                string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Site.svc/{1}", ServiceConfigBrareniaServiceSecureUrl, siteIdString);

                HttpWebRequest webServiceRequest = WebRequest.Create(url) as HttpWebRequest;
                // PUT addresses the site by its id in the path, while the body repeats that id
                // together with the name.
                webServiceRequest.Method = "PUT";
                webServiceRequest.Accept = "*/*";
                webServiceRequest.AllowAutoRedirect = true;
                webServiceRequest.AllowWriteStreamBuffering = false;
                webServiceRequest.KeepAlive = true;
                webServiceRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webServiceRequest.ContentType = "application/xml; charset=utf-8";
                webServiceRequest.ContentLength = siteInfo.Length;
                webServiceRequest.UserAgent = this.WebService_UserAgent;
                webServiceRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
                webServiceRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
                webServiceRequest.Timeout = _webServiceTimeoutMs;
                webServiceRequest.ReadWriteTimeout = _webServiceTimeoutMs;
                using (Stream webServiceRequestStream = webServiceRequest.GetRequestStream())
                {
                    webServiceRequestStream.Write(encodedSiteInfo, 0, encodedSiteInfo.Length);
                    webServiceRequestStream.Flush();
                }
                using (HttpWebResponse webServiceResponse = webServiceRequest.GetResponse() as HttpWebResponse)
                {
                    if (webServiceResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Failed to CreateOrUpdateSite");
                    }
                    G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_CreateOrUpdateSite with Site: {0} ({1}) succeeded", siteName, siteIdString));
                }
            }
        }

        /// <summary>
        /// Registers this installation with Client.svc by POSTing its instance id, client name,
        /// version and operating-system details under the user token.
        /// </summary>
        private void WebService_CreateOrUpdateClientInfo()
        {
            String fullVersionString = null;
            // The two out strings filled here are logged and sent as PlatformDescription and
            // Platform. The numeric PlatformVersion comes from Environment.OSVersion instead.
            CMeldeToDxCam.GetOperatingSystemFullVersionString(out fullVersionString);
            String platformName = null;
            CMeldeToDxCam.GetOperatingSystemPlatformName(out platformName);

            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_CreateOrUpdateClientInfo with online username {0}, OS Version {1}", UserName, fullVersionString));

            if (String.IsNullOrEmpty(ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_CreateOrUpdateClientInfo: brarenia-service-secure not configured.");
            }

            MemoryStream clientInfo = new MemoryStream();
            using (XmlTextWriter clientInfoWriter = new XmlTextWriter(clientInfo, System.Text.Encoding.UTF8))
            {
                clientInfoWriter.Formatting = System.Xml.Formatting.None;
                clientInfoWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                clientInfoWriter.WriteStartElement("ClientInfo");
                // The instance id sent here is the same one embedded in the user agent.
                clientInfoWriter.WriteElementString("InstanceId", G.GetInstanceIdString());
                clientInfoWriter.WriteElementString("Name", "DesktopClient-Alert-Windows");
                clientInfoWriter.WriteElementString("Version", G.GetWerksVersion().ToString());
                clientInfoWriter.WriteElementString("Platform", platformName);
                clientInfoWriter.WriteElementString("PlatformVersion", Environment.OSVersion.Version.ToString());
                clientInfoWriter.WriteElementString("PlatformDescription", fullVersionString);
                clientInfoWriter.WriteEndElement();
                clientInfoWriter.Flush();
                clientInfo.Seek(0, SeekOrigin.Begin);

                byte[] encodedClientInfo = clientInfo.ToArray();

                string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Client.svc/", ServiceConfigBrareniaServiceSecureUrl);

                HttpWebRequest webServiceRequest = WebRequest.Create(url) as HttpWebRequest;
                webServiceRequest.Method = "POST";
                webServiceRequest.Accept = "*/*";
                webServiceRequest.AllowAutoRedirect = true;
                webServiceRequest.AllowWriteStreamBuffering = false;
                webServiceRequest.KeepAlive = true;
                webServiceRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webServiceRequest.ContentType = "application/xml; charset=utf-8";
                webServiceRequest.ContentLength = clientInfo.Length;
                webServiceRequest.UserAgent = this.WebService_UserAgent;
                webServiceRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
                webServiceRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
                webServiceRequest.Timeout = _webServiceTimeoutMs;
                webServiceRequest.ReadWriteTimeout = _webServiceTimeoutMs;
                using (Stream webServiceRequestStream = webServiceRequest.GetRequestStream())
                {
                    webServiceRequestStream.Write(encodedClientInfo, 0, encodedClientInfo.Length);
                    webServiceRequestStream.Flush();
                }
                using (HttpWebResponse webServiceResponse = webServiceRequest.GetResponse() as HttpWebResponse)
                {
                    if (webServiceResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Failed to CreateOrUpdateClientInfo");
                    }
                    G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_CreateOrUpdateClientInfo with online username {0} succeeded", UserName));
                }
            }
        }

        /// <summary>
        /// Creates an account by POSTing a NewUserInfo document to Membership.svc/users. It
        /// authenticates with the API credentials rather than a user token, since the new user has
        /// none yet. Only the username and names are logged, not the password or the security
        /// answer.
        /// </summary>
        public void WebService_CreateUser(
            string username,
            string password,
            string firstname,
            string lastname,
            string question,
            string answer,
            bool termsOptIn,
            bool contactOptIn,
            bool productOptIn,
            string OnlineCultureName
            )
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_CreateUser with username: {0}, firstname: {1}, lastname: {2}", username, firstname, lastname));

            if (String.IsNullOrEmpty(ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new InvalidOperationException("WebService_CreateUser: brarenia-service-secure not configured.");
            }

            // The API token is fetched once and cached; a failure inside WebService_Authenticate
            // propagates, and no user request is sent.
            if (String.IsNullOrEmpty(m_apiCredentialsAuthToken))
            {
                m_apiCredentialsAuthToken = WebService_Authenticate(_apiCredentialsUsername, _apiCredentialsPassword);
            }

            MemoryStream requestPayload = new MemoryStream();
            using (XmlTextWriter requestPayloadWriter = new XmlTextWriter(requestPayload, System.Text.Encoding.UTF8))
            {
                requestPayloadWriter.Formatting = System.Xml.Formatting.None;
                requestPayloadWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                requestPayloadWriter.WriteStartElement("NewUserInfo");
                requestPayloadWriter.WriteElementString("UserName", username);
                requestPayloadWriter.WriteElementString("Password", password);
                requestPayloadWriter.WriteElementString("FirstName", firstname);
                requestPayloadWriter.WriteElementString("LastName", lastname);
                requestPayloadWriter.WriteElementString("SecurityQuestion", question);
                requestPayloadWriter.WriteElementString("SecurityAnswer", answer);
                //Terms
                requestPayloadWriter.WriteStartElement("UserOptIns");
                // The three opt-ins are sent as fixed ids: 1 for terms, 2 for contact and 3 for
                // product.
                requestPayloadWriter.WriteStartElement("UserOptInInfo");
                requestPayloadWriter.WriteElementString("OptInId", "1");
                // bool.ToString gives "True" or "False", lowered here to "true" or "false".
                requestPayloadWriter.WriteElementString("OptInValue", termsOptIn.ToString().ToLower());
                requestPayloadWriter.WriteEndElement();
                //Contact
                requestPayloadWriter.WriteStartElement("UserOptInInfo");
                requestPayloadWriter.WriteElementString("OptInId", "2");
                requestPayloadWriter.WriteElementString("OptInValue", contactOptIn.ToString().ToLower());
                requestPayloadWriter.WriteEndElement();
                //Product
                requestPayloadWriter.WriteStartElement("UserOptInInfo");
                requestPayloadWriter.WriteElementString("OptInId", "3");
                requestPayloadWriter.WriteElementString("OptInValue", productOptIn.ToString().ToLower());
                requestPayloadWriter.WriteEndElement();

                // These two end calls close UserOptIns and then NewUserInfo; the order must mirror
                // the start calls above.
                requestPayloadWriter.WriteEndElement();
                requestPayloadWriter.WriteEndElement();
                requestPayloadWriter.Flush();
                requestPayload.Seek(0, SeekOrigin.Begin);

                byte[] encodedRequestPayload = requestPayload.ToArray();

                string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/users", ServiceConfigBrareniaServiceSecureUrl);

                HttpWebRequest webServiceRequest = WebRequest.Create(url) as HttpWebRequest;
                webServiceRequest.Method = "POST";
                webServiceRequest.Accept = "*/*";
                webServiceRequest.AllowAutoRedirect = true;
                webServiceRequest.AllowWriteStreamBuffering = false;
                webServiceRequest.KeepAlive = true;
                webServiceRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webServiceRequest.ContentType = "application/xml; charset=utf-8";
                webServiceRequest.ContentLength = requestPayload.Length;
                webServiceRequest.UserAgent = this.WebService_UserAgent;
                // A caller-supplied culture name overrides the UI culture for Accept-Language; a
                // null or empty one falls back to SyriRenCultureManager.UICulture.
                if (string.IsNullOrEmpty(OnlineCultureName))
                {
                    webServiceRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);    
                }
                else
                {
                    webServiceRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, OnlineCultureName);
                }
                // This call uses the API token, not m_userCredentialsAuthToken.
                webServiceRequest.Headers.Add("Authorization", m_apiCredentialsAuthToken);
                webServiceRequest.Timeout = _webServiceTimeoutMs;
                webServiceRequest.ReadWriteTimeout = _webServiceTimeoutMs;
                using (Stream webServiceRequestStream = webServiceRequest.GetRequestStream())
                {
                    webServiceRequestStream.Write(encodedRequestPayload, 0, encodedRequestPayload.Length);
                    webServiceRequestStream.Flush();
                }
                using (HttpWebResponse webServiceResponse = webServiceRequest.GetResponse() as HttpWebResponse)
                {
                    if (webServiceResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Failed to create new user");
                    }
                    G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_CreateUser with username: {0}, firstname: {1}, lastname: {2} succeeded", username, firstname, lastname));
                }
            }
        }

        /// <summary>
        /// GETs Membership.svc/users/{UserName} and hands the supplied userInfo to
        /// ReadGetUserInfoResponse for parsing. The raw payload is logged at Info on success, or at
        /// Fatal when parsing throws, before the exception is rethrown.
        /// </summary>
        private void WebService_GetUserInfo(IUserInfo userInfo)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_GetUserInfo"));

            if (String.IsNullOrEmpty(ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_GetUserInfo: brarenia-service-secure not configured.");
            }
            if (String.IsNullOrEmpty(UserName))
            {
                throw new Exception("WebService_GetUserInfo: There is not a current user.");
            }

            // UserName is inserted into the path as is here, unlike the URL-encoded form used for
            // device credentials.
            string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/users/{1}", ServiceConfigBrareniaServiceSecureUrl, UserName);

            HttpWebRequest webServiceRequest = WebRequest.Create(url) as HttpWebRequest;
            webServiceRequest.Method = "GET";
            webServiceRequest.Accept = "*/*";
            webServiceRequest.AllowAutoRedirect = true;
            webServiceRequest.AllowWriteStreamBuffering = false;
            webServiceRequest.KeepAlive = true;
            webServiceRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webServiceRequest.ContentType = "application/xml; charset=utf-8";
            // A GET has no body, so the length is declared as zero.
            webServiceRequest.ContentLength = 0;
            webServiceRequest.UserAgent = this.WebService_UserAgent;
            webServiceRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            webServiceRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
            webServiceRequest.Timeout = _webServiceTimeoutMs;
            webServiceRequest.ReadWriteTimeout = _webServiceTimeoutMs;

            using (HttpWebResponse webServiceResponse = webServiceRequest.GetResponse() as HttpWebResponse)
            {
                if (webServiceResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to get user Info");
                }

                // The body is copied into memory so that it can be parsed and then read a second
                // time for the log.
                byte[] responseContentBytes = RemoteViewingManager.GetResponseContentBytes(webServiceResponse);
                MemoryStream webServiceResponseStream = new MemoryStream(responseContentBytes);
                ReadGetUserInfoResponse parser = new ReadGetUserInfoResponse(webServiceResponseStream);
                try
                {
                    parser.ReadUserInfo(userInfo);
                    // Parsing has moved the stream forward, so it is rewound before the payload is
                    // read back as text.
                    webServiceResponseStream.Position = 0;
                    using (StreamReader reader = new StreamReader(webServiceResponseStream))
                    {
                        string debugText = reader.ReadToEnd();

                        G.WerksEventLog.Write(LogLevel.Info, String.Format(System.Globalization.CultureInfo.InvariantCulture, "Get user info: Payload: {0}", debugText));
                    }
                }
                catch (Exception ex)
                {
                    // The stream is rewound here too, since parsing may have stopped anywhere in
                    // the body.
                    webServiceResponseStream.Position = 0;
                    using (StreamReader reader = new StreamReader(webServiceResponseStream))
                    {
                        string debugText = reader.ReadToEnd();

                        G.WerksEventLog.Write(LogLevel.Fatal, String.Format(System.Globalization.CultureInfo.InvariantCulture, "Get user Info: Response not understood: {0}", debugText));
                    }
                    // Rethrowing after the log means the caller still sees the parse failure,
                    // while the log keeps the payload that caused it.
                    throw ex;
                }
            }
        }
    }
}
