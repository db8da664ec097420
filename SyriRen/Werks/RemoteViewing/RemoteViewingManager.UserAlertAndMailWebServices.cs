/*
 * Client calls to a remote web service over HTTP for account settings (secret question, profile,
 * user name, password), site alert settings and mail registration, using the base address in
 * ServiceConfigBrareniaServiceSecureUrl. Each method follows the same path: check that the base
 * address is configured, build an XML body in memory if there is one, set up a non-caching
 * HttpWebRequest with the language and Authorization headers, write the body, then check the
 * response status. Most calls use m_userCredentialsAuthToken and either the current UserName or
 * the active site's id in the path. The mail call instead uses an API token that is fetched and
 * kept on first use. Response bodies that are parsed (the secret question and the alert state) are
 * copied into memory first, so they can be parsed and then re-read for the log.
 */
using System;
using System.Text;
using System.Xml;
using System.Net;
using SyriRen.Logging;
using System.Globalization;
using System.Net.Cache;
using System.IO;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.User;
using SyriRen.Werks.Site;

namespace SyriRen.Werks.RemoteViewing
{
    public partial class RemoteViewingManager : IRemoteViewingManager, IOnlineStatusChecker, IOnlineUserInfoManager, IDisposable
    {

        #region users


        /// <summary>
        /// Fetches the current user's secret question with a GET and stores it in
        /// userInfo.SecretQuestion. It throws if the service address or UserName is empty, if the
        /// status is not 200, if the body has no string element, or if that element is empty; on
        /// any of these throws userInfo is left unchanged.
        /// </summary>
        private void WebService_GetSecretQuestionForUser(IUserInfo userInfo)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_GetSecretQuestionForUser"));
            // Both checks run before any request is built, so a missing setting fails fast without
            // network traffic.
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_GetSecretQuestionForUser: brarenia-service-secure not configured.");
            }

            if (string.IsNullOrEmpty(this.UserName))
            {
                throw new Exception("WebService_GetSecretQuestionForUser: There is not a current user.");
            }

            // The base address is joined to the path with no separator, so it must end with a
            // slash. For example, a base of "X/" and user "alice" gives
            // "X/Membership.svc/users/alice/password/question". UserName is inserted as is,
            // without escaping.
            string url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/users/{1}/password/question", this.ServiceConfigBrareniaServiceSecureUrl, this.UserName);


            // The same request setup is repeated in every method here: follow redirects, keep the
            // connection alive, bypass every cache, send the UI culture as Accept-Language, and
            // apply _webServiceTimeoutMs both to getting the response and to each stream read or
            // write.
            HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
            webRequest.Method = "GET";
            webRequest.Accept = "*/*";
            webRequest.AllowAutoRedirect = true;
            webRequest.AllowWriteStreamBuffering = false;
            webRequest.KeepAlive = true;
            // NoCacheNoStore makes every call go to the server, so a changed question or alert
            // state is never served from a local cache.
            webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webRequest.ContentType = "application/xml; charset=utf-8";
            webRequest.ContentLength = 0;
            webRequest.UserAgent = WebService_UserAgent;
            webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            webRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
            webRequest.Timeout = _webServiceTimeoutMs;
            webRequest.ReadWriteTimeout = _webServiceTimeoutMs;

            // HttpWebRequest.GetResponse raises WebException for error status codes such as 4xx
            // and 5xx. The explicit check below therefore only catches other non-200 results, such
            // as 204 or a redirect that was not followed.
            using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
            {

                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to get Secret Question For User");
                }

                // Read contents of response


                byte[] responseBuffer = GetResponseContentBytes(webResponse);

                // The buffered bytes back a MemoryStream, so the XML reader parses a complete body
                // rather than the live network stream.
                using (MemoryStream responseStream = new MemoryStream(responseBuffer))
                using (XmlTextReader reader = new XmlTextReader(responseStream))
                {
                    // With no resolver, the reader will not fetch external DTDs or entities named
                    // in the response.
                    reader.XmlResolver = null;
                    // ReadToFollowing skips forward to the first element named "string" at any
                    // depth. The question is the text of that element, and anything else in the
                    // body is ignored.
                    if (reader.ReadToFollowing("string"))
                    {
                        string secretQuestion = reader.ReadString();
                        // An empty element is treated as a failure, so the caller never receives a
                        // blank SecretQuestion from this call.
                        if (string.IsNullOrEmpty(secretQuestion))
                        {
                            throw new Exception("WebService_GetSecretQuestionForUser: secretQuestion is empty");
                        }
                        userInfo.SecretQuestion = secretQuestion;
                        G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_GetSecretQuestionForUser: Succeeded to get SecretQuestion For User: {0}", secretQuestion));
                    }
                    else
                    {
                        throw new Exception("WebService_GetSecretQuestionForUser: string is missing");
                    }
                }

            }

        }

        /// <summary>
        /// Sends the fields of userInfo to the service with a PUT and returns with no result.
        /// Success means a 200 response; any other outcome throws, and nothing is read back into
        /// userInfo.
        /// </summary>
        public void WebService_UpdateUserInfo(IUserInfo userInfo)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_UpdateUserInfo with username: {0}, firstname: {1}, lastname: {2}", userInfo.UserName, userInfo.FirstName, userInfo.LastName));
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new InvalidOperationException("WebService_UpdateUserInfo: brarenia-service-secure not configured.");
            }

            byte[] requestBuffer;
            // WriteUpdateUserInfoRequest serializes userInfo into this in-memory stream. The bytes
            // are captured once so the exact same buffer can be logged, measured for ContentLength
            // and sent.
            using (MemoryStream requestStream = new MemoryStream())
            {
                using (WriteUpdateUserInfoRequest request = new WriteUpdateUserInfoRequest(requestStream))
                {
                    request.WriteUserInfo(userInfo);
                }
                // MemoryStream.ToArray still works after the stream is closed, so the buffer can
                // be taken after the request writer has been disposed.
                requestBuffer = requestStream.ToArray();
            }

            // The path uses this.UserName, the signed-in name, not userInfo.UserName. The record
            // updated on the server is always the current user's record, whatever name userInfo
            // carries.
            string url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/users/{1}", this.ServiceConfigBrareniaServiceSecureUrl, this.UserName);

            HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
            webRequest.Method = "PUT";
            webRequest.Accept = "*/*";
            webRequest.AllowAutoRedirect = true;
            // With write buffering off, ContentLength must be set before GetRequestStream is
            // called, which is why the body is built before the request is configured.
            webRequest.AllowWriteStreamBuffering = false;
            webRequest.KeepAlive = true;
            webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webRequest.ContentType = "application/xml; charset=utf-8";
            webRequest.ContentLength = requestBuffer.Length;
            webRequest.UserAgent = WebService_UserAgent;
            webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            webRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
            webRequest.Timeout = _webServiceTimeoutMs;
            webRequest.ReadWriteTimeout = _webServiceTimeoutMs;

            // The body is decoded from a fresh stream over the same buffer just for the log line,
            // so the bytes sent below are not affected.
            using (MemoryStream requestStream = new MemoryStream(requestBuffer))
            using (StreamReader reader = new StreamReader(requestStream))
            {
                string payload = reader.ReadToEnd();
                G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Put update user info payload: {0}", payload));
            }


            // The body is written in full and flushed before GetResponse. The stream has to be
            // closed, which the using block does, before the response can be requested.
            using (Stream postStream = webRequest.GetRequestStream())
            {
                postStream.Write(requestBuffer, 0, requestBuffer.Length);
                postStream.Flush();
            }

            // Only a 200 counts as success. The log line after the check is written only when the
            // status is 200.
            using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
            {

                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to update user info");
                }
                G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_UpdateUserInfo with username: {0}, firstname: {1}, lastname: {2} succeeded", userInfo.UserName, userInfo.FirstName, userInfo.LastName));

            }

        }

        /// <summary>
        /// Renames the current user with a PUT. The new name goes in the XML body, the current name
        /// goes in the path, and the current Password is sent with it. Nothing here changes
        /// this.UserName afterwards, so later calls still use the old name until it is updated
        /// elsewhere.
        /// </summary>
        public void WebService_UpdateUserName(string newUserName)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_UpdateUserName with username: {0} with  new UserName: {1}", UserName, newUserName));
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new InvalidOperationException("WebService_UpdateUserName: brarenia-service-secure not configured.");
            }

            // Create request stream (XML)

            byte[] requestBuffer;
            // The request is written by hand with XmlTextWriter as a UserNameInfo element holding
            // NewUserName and Password. Everything that follows runs inside these using blocks, so
            // the writer and stream stay open until the response has been checked.
            using (MemoryStream requestStream = new MemoryStream())
            using (XmlTextWriter writer = new XmlTextWriter(requestStream, System.Text.Encoding.UTF8))
            {
                // Formatting.None keeps the body free of added whitespace, so the byte count
                // matches exactly what the server parses.
                writer.Formatting = Formatting.None;
                // XmlTextWriter does not emit a declaration unless asked, so one is written as a
                // processing instruction before the root element.
                writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                writer.WriteStartElement("UserNameInfo");
                writer.WriteElementString("NewUserName", newUserName);
                writer.WriteElementString("Password", this.Password);
                writer.WriteEndElement();
                // XmlTextWriter buffers its output. Without this Flush, ToArray could return a
                // truncated body and ContentLength would not match the closing tags.
                writer.Flush();
                requestStream.Seek(0, SeekOrigin.Begin);

                requestBuffer = requestStream.ToArray();

                // Send the Create Request message
                string url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/users/{1}/username", this.ServiceConfigBrareniaServiceSecureUrl, this.UserName);


                HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
                webRequest.Method = "PUT";
                webRequest.Accept = "*/*";
                webRequest.AllowAutoRedirect = true;
                webRequest.AllowWriteStreamBuffering = false;
                webRequest.KeepAlive = true;
                webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webRequest.ContentType = "application/xml; charset=utf-8";
                // requestStream.Length equals requestBuffer.Length here because the whole body was
                // flushed before the copy was taken. The two must agree, or the write below fails
                // the length check.
                webRequest.ContentLength = requestStream.Length;
                webRequest.UserAgent = WebService_UserAgent;
                webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);

                webRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
                webRequest.Timeout = _webServiceTimeoutMs;
                webRequest.ReadWriteTimeout = _webServiceTimeoutMs;

                // Send Request
                using (Stream postStream = webRequest.GetRequestStream())
                {
                    postStream.Write(requestBuffer, 0, requestBuffer.Length);
                    postStream.Flush();
                }

                // Only a 200 is treated as success. Errors reported by the server surface as
                // WebException from GetResponse, before this check is reached.
                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {

                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Failed to update user name");
                    }
                    G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_UpdateUserName for username: {0} with  new UserName: {1} succeeded", UserName, newUserName));
                }
            }
        }

        /// <summary>
        /// Changes the current user's password with a PUT. The current Password is sent as
        /// OldPassword and the argument as NewPassword. This method does not store newPassword in
        /// this.Password, so that field is updated only elsewhere, if at all.
        /// </summary>
        public void WebService_UpdateUserPassword(string newPassword)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_UpdateUserPassword for username: {0}", UserName));
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new InvalidOperationException("WebService_UpdateUserPassword: brarenia-service-secure not configured.");
            }

            // Create request stream (XML)

            byte[] requestBuffer;

            using (MemoryStream requestStream = new MemoryStream())
            using (XmlTextWriter writer = new XmlTextWriter(requestStream, System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.None;
                writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                // The body is a ChangePasswordInfo element. The element names and their order are
                // what the service receives, so they must match its schema.
                writer.WriteStartElement("ChangePasswordInfo");
                writer.WriteElementString("OldPassword", this.Password);
                writer.WriteElementString("NewPassword", newPassword);
                writer.WriteEndElement();
                writer.Flush();
                requestStream.Seek(0, SeekOrigin.Begin);

                requestBuffer = requestStream.ToArray();

                // Send the Create Request message
                string url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/users/{1}/password", this.ServiceConfigBrareniaServiceSecureUrl, this.UserName);


                HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
                webRequest.Method = "PUT";
                webRequest.Accept = "*/*";
                webRequest.AllowAutoRedirect = true;
                webRequest.AllowWriteStreamBuffering = false;
                webRequest.KeepAlive = true;
                webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webRequest.ContentType = "application/xml; charset=utf-8";
                // The length is taken from the stream after Flush, so it matches the buffer that
                // is written below.
                webRequest.ContentLength = requestStream.Length;
                webRequest.UserAgent = WebService_UserAgent;
                webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
                webRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
                webRequest.Timeout = _webServiceTimeoutMs;
                webRequest.ReadWriteTimeout = _webServiceTimeoutMs;

                // Send Request
                using (Stream postStream = webRequest.GetRequestStream())
                {
                    postStream.Write(requestBuffer, 0, requestBuffer.Length);
                    postStream.Flush();
                }

                // The status check mirrors the other update calls. There is no response body to
                // read, and the log line after the check is written only when the status is 200.
                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {

                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Failed to update user passwordr");
                    }
                    G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_UpdateUserPassword for username: {0} succeeded", UserName));
                }
            }
        }

        /// <summary>
        /// Sets the secret question and answer with a PUT to the same path the GET above reads,
        /// with the current Password included as confirmation. Its not-configured message reads
        /// WebService_UpdateUser, not this method's name.
        /// </summary>
        public void WebService_UpdateSecretQuestion(string question, string answer)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_UpdateSecretQuestion for username: {0}", UserName));
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new InvalidOperationException("WebService_UpdateUser: brarenia-service-secure not configured.");
            }

            // Create request stream (XML)

            byte[] requestBuffer;
            using (MemoryStream requestStream = new MemoryStream())
            using (XmlTextWriter writer = new XmlTextWriter(requestStream, System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.None;
                writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                // The body is a SecretQuestionInfo element holding Question, Answer and Password.
                // XmlTextWriter escapes markup characters in these values, so any text can be
                // sent.
                writer.WriteStartElement("SecretQuestionInfo");
                writer.WriteElementString("Question", question);
                writer.WriteElementString("Answer", answer);
                writer.WriteElementString("Password", this.Password);
                writer.WriteEndElement();
                writer.Flush();

                // Position has no effect on ToArray, which always copies the whole stream. The
                // buffer therefore holds the complete body that was just flushed.
                requestStream.Seek(0, SeekOrigin.Begin);
                requestBuffer = requestStream.ToArray();

                // Send the Create Request message


                string url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}Membership.svc/users/{1}/password/question", this.ServiceConfigBrareniaServiceSecureUrl, this.UserName);


                // Same request setup as the other PUTs. The Authorization header uses the user
                // token, so the question can only be set for the signed-in account.
                HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
                webRequest.Method = "PUT";
                webRequest.Accept = "*/*";
                webRequest.AllowAutoRedirect = true;
                webRequest.AllowWriteStreamBuffering = false;
                webRequest.KeepAlive = true;
                webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webRequest.ContentType = "application/xml; charset=utf-8";
                webRequest.ContentLength = requestStream.Length;
                webRequest.UserAgent = WebService_UserAgent;
                webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
                webRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
                webRequest.Timeout = _webServiceTimeoutMs;
                webRequest.ReadWriteTimeout = _webServiceTimeoutMs;


                // Send Request
                using (Stream postStream = webRequest.GetRequestStream())
                {
                    postStream.Write(requestBuffer, 0, requestBuffer.Length);
                    postStream.Flush();
                }

                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {

                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Failed to Update Secret Question");
                    }
                    G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_UpdateSecretQuestion with username: {0} succeeded", UserName));
                }
            }

        }





        #endregion

        #region alerts

        /// <summary>
        /// Fetches the alert settings of the active site and loads them into siteState through
        /// ReadGetAlertsResponse. On a parse failure the raw body is logged at Error level and the
        /// exception is rethrown, so the caller sees the original failure.
        /// </summary>
        private void WebService_GetAlerts(IAlertSiteState siteState)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture, "WebService_GetAlerts"));
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_GetAlerts: brarenia-service-secure not configured.");
            }

            // Alerts belong to a site, not a user. Without an active site there is no id for the
            // path, so the call throws before any request is made.
            ISite currentSite = SiteManager.ActiveSite;
            if (currentSite == null)
            {
                throw new Exception("WebService_GetAlerts: There is not a current active site.");
            }

            // For example, a base of "X/" and a site id string "42" give "X/Site.svc/42/alerts".
            // The POST in WebService_PostAlerts uses the same address.
            string url = string.Format(CultureInfo.InvariantCulture, "{0}Site.svc/{1}/alerts", this.ServiceConfigBrareniaServiceSecureUrl, currentSite.SiteIdString);


            HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
            webRequest.Method = "GET";
            webRequest.Accept = "*/*";
            webRequest.AllowAutoRedirect = true;
            webRequest.AllowWriteStreamBuffering = false;
            webRequest.KeepAlive = true;
            webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webRequest.ContentType = "application/xml; charset=utf-8";
            webRequest.ContentLength = 0;
            webRequest.UserAgent = WebService_UserAgent;
            webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            webRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
            webRequest.Timeout = _webServiceTimeoutMs;
            webRequest.ReadWriteTimeout = _webServiceTimeoutMs;

            // A non-200 result, or an error status raised by GetResponse, ends the call before
            // siteState is touched.
            using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
            {

                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to GetAlerts");
                }

                // Read contents of response


                byte[] responseBuffer = GetResponseContentBytes(webResponse);

                // Keeping the body in a seekable MemoryStream lets it be parsed first and then
                // rewound for logging. A network stream could only be read once.
                using (MemoryStream responseStream = new MemoryStream(responseBuffer))
                {
                    ReadGetAlertsResponse reader = new ReadGetAlertsResponse(responseStream);
                    try
                    {
                        // siteState is filled in place. If parsing fails partway, some fields may
                        // already have been updated when the exception propagates.
                        reader.ReadAlertSiteState(siteState);

                        // The parser has consumed the stream, so it is rewound to log the full
                        // payload after a successful read.
                        responseStream.Position = 0;

                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            string payload = streamReader.ReadToEnd();
                            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Get Alerts: Payload: {0}", payload));
                        }

                    }
                    catch (Exception ex)
                    {
                        // Rewinding here gives the error log the complete body rather than only
                        // the part left after the point where parsing stopped.
                        responseStream.Position = 0;

                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            string payload = streamReader.ReadToEnd();
                            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Get Alerts: Response not understood: {0}", payload));
                        }

                        // The exception is raised again after logging, so a body that cannot be
                        // parsed is both recorded and reported to the caller.
                        throw (ex);
                    }
                }

            }

        }

        /// <summary>
        /// Sends the alert settings held in siteState to the active site with a POST. The response
        /// body is not read, and success means a 200 status.
        /// </summary>
        private void WebService_PostAlerts(IAlertSiteState siteState)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_PostAlerts"));
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_PostAlerts: brarenia-service-secure not configured.");
            }

            // The site is checked before the body is built, so a missing site fails without
            // serializing siteState.
            ISite currentSite = SiteManager.ActiveSite;
            if (currentSite == null)
            {
                throw new Exception("WebService_PostAlerts: There is not a current active site.");
            }


            // WriteUpdateAlertsRequest serializes siteState into memory, and the bytes are copied
            // out after the writer is disposed so that ContentLength is exact.
            byte[] requestBuffer;
            using (MemoryStream requestStream = new MemoryStream())
            {
                using (WriteUpdateAlertsRequest request = new WriteUpdateAlertsRequest(requestStream))
                {
                    request.WriteAlertState(siteState);
                }
                requestBuffer = requestStream.ToArray();
            }

            string url = string.Format(CultureInfo.InvariantCulture, "{0}Site.svc/{1}/alerts", this.ServiceConfigBrareniaServiceSecureUrl, currentSite.SiteIdString);

            HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
            // POST to the same address that WebService_GetAlerts reads with GET. Together the two
            // methods read and write the same alert state.
            webRequest.Method = "POST";
            webRequest.Accept = "*/*";
            webRequest.AllowAutoRedirect = true;
            webRequest.AllowWriteStreamBuffering = false;
            webRequest.KeepAlive = true;
            webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webRequest.ContentType = "application/xml; charset=utf-8";
            webRequest.ContentLength = requestBuffer.Length;
            webRequest.UserAgent = WebService_UserAgent;
            webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            webRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
            webRequest.Timeout = _webServiceTimeoutMs;
            webRequest.ReadWriteTimeout = _webServiceTimeoutMs;

            # region prints XML request payload for debugging
            // A separate stream over the buffer is decoded for the log, so the buffer itself stays
            // as it is for the write below.
            using (MemoryStream requestStream2 = new MemoryStream(requestBuffer))
            using (StreamReader reader = new StreamReader(requestStream2))
            {
                string payload = reader.ReadToEnd();
                G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Post Alerts payload: {0}", payload));
            }
            #endregion

            // Send Request
            using (Stream postStream = webRequest.GetRequestStream())
            {
                postStream.Write(requestBuffer, 0, requestBuffer.Length);
                postStream.Flush();
            }
            // Nothing from the response is used. Only the status decides success or failure.
            using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
            {

                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to Post Alerts");
                }
            }

        }




        /// <summary>
        /// Turns alerts on or off for the active site by POSTing alertEnabled to the alertsenabled
        /// address. It then parses the reply into siteState, so after a successful call siteState
        /// reflects what the server reports rather than the value that was sent.
        /// </summary>
        private void WebService_PostAlertsEnabled(IAlertSiteState siteState, bool alertEnabled)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_PostAlertsEnabled"));
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_PostAlertsEnabled: brarenia-service-secure not configured.");
            }

            ISite currentSite = SiteManager.ActiveSite;
            if (currentSite == null)
            {
                throw new Exception("WebService_PostAlertsEnabled: There is not a current active site.");
            }

            byte[] requestBuffer;
            using (MemoryStream requestStream = new MemoryStream())
            {
                // Only the flag is serialized; siteState is used just for the reply. The buffer is
                // again copied out after the writer is disposed.
                using (WriteUpdateAlertsEnabledRequest request = new WriteUpdateAlertsEnabledRequest(requestStream))
                {
                    request.WriteAlertState(alertEnabled);
                }
                requestBuffer = requestStream.ToArray();
            }

            // A separate address from the full alert settings: with base "X/" and site id "42" it
            // is "X/Site.svc/42/alertsenabled".
            string url = string.Format(CultureInfo.InvariantCulture, "{0}Site.svc/{1}/alertsenabled", this.ServiceConfigBrareniaServiceSecureUrl, currentSite.SiteIdString);

            HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
            webRequest.Method = "POST";
            webRequest.Accept = "*/*";
            webRequest.AllowAutoRedirect = true;
            webRequest.AllowWriteStreamBuffering = false;
            webRequest.KeepAlive = true;
            webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webRequest.ContentType = "application/xml; charset=utf-8";
            webRequest.ContentLength = requestBuffer.Length;
            webRequest.UserAgent = WebService_UserAgent;
            webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            webRequest.Headers.Add("Authorization", m_userCredentialsAuthToken);
            webRequest.Timeout = _webServiceTimeoutMs;
            webRequest.ReadWriteTimeout = _webServiceTimeoutMs;

            using (MemoryStream requestStream = new MemoryStream(requestBuffer))
            using (StreamReader reader = new StreamReader(requestStream))
            {
                string payload = reader.ReadToEnd();
                G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Post Alerts Enabled: {0}", payload));
            }

            // Send Request
            using (Stream postStream = webRequest.GetRequestStream())
            {
                postStream.Write(requestBuffer, 0, requestBuffer.Length);
                postStream.Flush();
            }

            // Same status rule as the other calls. A non-200 result throws before the reply is
            // parsed, so siteState stays unchanged.
            using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
            {

                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to get responce PostAlertsEnabled");
                }

                // Read contents of response


                byte[] responseBuffer = GetResponseContentBytes(webResponse);

                using (MemoryStream responseStream = new MemoryStream(responseBuffer))
                {
                    // The body is buffered as in WebService_GetAlerts, so it can be parsed and
                    // then rewound for the success or failure log.
                    ReadAlertsEnabledResponse reader = new ReadAlertsEnabledResponse(responseStream);
                    try
                    {
                        // ReadAlertsEnabledResponse writes the server's answer into siteState. A
                        // parse failure goes to the catch below, which logs the body and rethrows.
                        reader.ReadAlertsEnabledResult(siteState);

                        responseStream.Position = 0;

                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            string payload = streamReader.ReadToEnd();
                            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "get Post Alerts Enabled: Payload: {0}", payload));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rewound so the error log holds the whole reply that could not be
                        // understood.
                        responseStream.Position = 0;

                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            string payload = streamReader.ReadToEnd();
                            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Get Post Alerts Enabled : Response not understood: {0}", payload));
                        }

                        throw (ex);
                    }
                }

            }

        }

        #endregion

        #region mail settings

        /// <summary>
        /// Registers an email address with the service by a POST with no body. It uses the API
        /// credentials rather than the signed-in user's token, so it works whether or not a user is
        /// signed in.
        /// </summary>
        private void WebService_PostMail(string emailAddress, bool mobile)
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "WebService_PostMail"));
            if (string.IsNullOrEmpty(this.ServiceConfigBrareniaServiceSecureUrl))
            {
                throw new Exception("WebService_PostMail: brarenia-service-secure not configured.");
            }

            // The API token is fetched only when the field is empty and is then kept in
            // m_apiCredentialsAuthToken. Later calls reuse it without signing in again. If
            // WebService_Authenticate throws, no request is sent.
            if (string.IsNullOrEmpty(m_apiCredentialsAuthToken))
            {
                m_apiCredentialsAuthToken = WebService_Authenticate(_apiCredentialsUsername, _apiCredentialsPassword);
            }

            // The address is placed in the path unescaped, and mobile only adds a query string.
            // For example, base "X/" with mobile true gives
            // "X/System.svc/mail/{address}?mobile=1"; with mobile false the query is left off.
            string url = string.Format(CultureInfo.InvariantCulture, "{0}System.svc/mail/{1}{2}", this.ServiceConfigBrareniaServiceSecureUrl, emailAddress, mobile ? "?mobile=1" : string.Empty);


            HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
            webRequest.Method = "POST";
            webRequest.Accept = "*/*";
            webRequest.AllowAutoRedirect = true;
            webRequest.AllowWriteStreamBuffering = false;
            webRequest.KeepAlive = true;
            webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webRequest.ContentType = "application/xml; charset=utf-8";
            webRequest.ContentLength = 0;
            webRequest.UserAgent = WebService_UserAgent;
            webRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            // The API token, not m_userCredentialsAuthToken, authorizes this call, which is why it
            // is fetched above before the request is built.
            webRequest.Headers.Add("Authorization", m_apiCredentialsAuthToken);
            webRequest.Timeout = _webServiceTimeoutMs;
            webRequest.ReadWriteTimeout = _webServiceTimeoutMs;


            // There is no request body, so GetRequestStream is never called. The response is
            // checked for a 200 status and otherwise ignored.
            using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
            {

                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Failed to Post Mail");
                }
            }

        }

        #endregion
    }
}
