// Stand-in for the online service on 127.0.0.1 (HTTP): the service configuration document naming the XMPP
// server and the web services, the REST web services (Membership.svc, Site.svc, Camera.svc, Client.svc,
// System.svc) answered from its own store of accounts, sites (each with the schedule it starts with),
// cameras (a camera reporting itself with an account's device credentials joins its site), alerts and
// schedules, the check of device credentials the XMPP gateway asks for at a login (devices), the forms
// login and video upload, the configuration files the program downloads (content/) and the latest
// software versions the updater asks for (updates/, stubs/Updater).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using MimeKit;

namespace OnlineService
{
    public class OnlineServer : IDisposable
    {
        private static readonly XNamespace UploadNs = "urn:syriren.com:video:upload:response";
        private static readonly XNamespace SerializationNs = "http://schemas.microsoft.com/2003/10/Serialization/";
        private const int MaxScheduleNameLength = 50;
        private const int MinutesPerWeek = 10080;

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, SiteRecord> _sites = new Dictionary<string, SiteRecord>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, XElement> _messages = new Dictionary<string, XElement>();
        private readonly Dictionary<string, string> _latestVersions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The configuration document's revision: seconds since 2000 at start, so a restarted service's
        /// document (its addresses may have changed) replaces the copy the program keeps.
        /// </summary>
        private readonly int _revision = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;

        /// <summary>
        /// Listens on http://127.0.0.1:port/.
        /// </summary>
        public OnlineServer(int port)
        {
            Port = port;
            XmppHost = "127.0.0.1";
            XmppPort = 5222;
            ContentFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content");
            _listener.Prefixes.Add(Prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "Online service" }.Start();
        }

        public int Port { get; private set; }

        public string Prefix
        {
            get { return string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", Port); }
        }

        public string XmppHost { get; set; }

        public int XmppPort { get; set; }

        /// <summary>
        /// Where the mail the service sends (System.svc/mail) goes: the SMTP sink on 127.0.0.1.
        /// </summary>
        public int SmtpPort { get; set; }

        public int NtpPort { get; set; }

        public string ContentFolder { get; set; }

        /// <summary>
        /// A server with the ports, accounts, sites, cameras, messages and software versions of a settings file (see
        /// service.settings).
        /// </summary>
        public static OnlineServer Load(string path)
        {
            string[][] lines = File.ReadAllLines(path).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(l => l.Length > 0 && !l[0].StartsWith("#", StringComparison.Ordinal)).ToArray();
            Func<string, int> port = key => lines.Where(l => l[0] == key).Select(l => int.Parse(l[1], CultureInfo.InvariantCulture)).LastOrDefault();
            OnlineServer server = new OnlineServer(port("http")) { SmtpPort = port("smtp"), NtpPort = port("ntp") };
            foreach (string[] line in lines)
            {
                Func<int, string> rest = n => string.Join(" ", line.Skip(n));
                switch (line[0])
                {
                    case "xmpp":
                        server.XmppHost = line[1];
                        server.XmppPort = int.Parse(line[2], CultureInfo.InvariantCulture);
                        break;
                    case "api":
                        server.AddAccount(line[1], line[2], null, null, null, null).Api = true;
                        break;
                    case "user":
                        server.AddAccount(line[1], line[2], line[3], line[4], line[5], line[6]);
                        break;
                    case "question":
                        server._accounts[line[1]].Question = rest(3);
                        server._accounts[line[1]].Answer = line[2];
                        break;
                    case "storage":
                        server._accounts[line[1]].StorageBytes = long.Parse(line[2], CultureInfo.InvariantCulture);
                        break;
                    case "site":
                        server.AddSite(line[1], line[2], rest(3));
                        break;
                    case "camera":
                        server._sites[line[1]].Cameras.Add(CameraInfo(line[2], rest(4), line[3] == "online"));
                        break;
                    case "update":
                        server.SetLatestVersion(line[1], line[2]);
                        break;
                    case "message":
                        server._messages[line[1]] = new XElement("ClientMessage", new XElement("MessageId", line[2]), new XElement("Culture", "en-US"),
                            new XElement("Title", rest(4).Split('|')[0]), new XElement("Text", rest(4).Split('|').Last()),
                            new XElement("Severity", line[3]), new XElement("CanIgnore", "true"), new XElement("RecheckAfter", 86400));
                        break;
                }
            }
            return server;
        }

        /// <summary>
        /// Adds an account; deviceName and devicePassword are its XMPP login (see stubs/XmppGateway).
        /// </summary>
        public Account AddAccount(string userName, string password, string deviceName, string devicePassword, string firstName, string lastName)
        {
            lock (_lock)
            {
                Account account = new Account { Name = userName, Password = password, DeviceName = deviceName, DevicePassword = devicePassword };
                account.Info = new XElement("UserInfo", new XElement("UserId", Guid.NewGuid().ToString("D")), new XElement("UserName", userName),
                    new XElement("LastName", lastName), new XElement("FirstName", firstName), new XElement("Culture", "en-US"), new XElement("OptIns"));
                _accounts[userName] = account;
                return account;
            }
        }

        public void AddSite(string userName, string siteId, string siteName)
        {
            lock (_lock)
            {
                _sites[siteId] = new SiteRecord { Id = siteId, Name = siteName, Owner = _accounts[userName] };
            }
        }

        /// <summary>
        /// The latest version of a product's software, which the updater (stubs/Updater) asks for.
        /// </summary>
        public void SetLatestVersion(string product, string version)
        {
            lock (_lock)
            {
                _latestVersions[product] = version;
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            XElement reply = null;
            try
            {
                lock (_lock)
                {
                    reply = Route(context.Request, response);
                }
            }
            catch (ServiceException ex)
            {
                response.StatusCode = ex.Status;
                if (ex.ErrorCode != null)
                {
                    response.Headers["X-Error-Code"] = ex.ErrorCode;
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = (ex is FileNotFoundException) ? 404 : (ex is SmtpException) ? 500 : 400;
                Console.WriteLine("{0} {1}: {2}", context.Request.HttpMethod, context.Request.Url, ex.Message);
            }
            string text = reply == null ? string.Empty : reply.ToString(SaveOptions.DisableFormatting);
            if (reply != null && context.Request.Url.AbsolutePath.StartsWith("/content/", StringComparison.Ordinal))
            {
                // A configuration file goes out as a file, with its XML declaration.
                text = new XDeclaration("1.0", "utf-8", null) + text;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = "application/xml; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private XElement Route(HttpListenerRequest request, HttpListenerResponse response)
        {
            string[] s = request.Url.AbsolutePath.Trim('/').Split('/').Select(p => HttpUtility.UrlDecode(p)).ToArray();
            string call = request.HttpMethod + " " + s[0] + "/" + s.Length;
            XElement body = request.ContentLength64 > 0 && request.ContentType.StartsWith("application/xml", StringComparison.Ordinal)
                ? XElement.Load(request.InputStream) : null;
            switch (call)
            {
                case "GET services/2":
                    return ConfigurationDocument();
                case "GET content/2":
                    return GetContent(s[1]);
                case "GET devices/1":
                    Device(request);
                    return null;
                case "GET updates/2":
                    string version;
                    return _latestVersions.TryGetValue(s[1], out version) ? new XElement("Update", new XAttribute("product", s[1]), new XAttribute("version", version)) : Fail(404);
                case "POST upload/2":
                    return s[1] == "login" ? UploadLogin(request, response) : Upload(request);
                case "POST Membership.svc/2":
                    return s[1] == "authenticate" ? Authenticate(body, response) : CreateUser(Api(request), body, request.Headers["Accept-Language"]);
                case "GET Membership.svc/3":
                    return Own(request, s[2]).Info;
                case "PUT Membership.svc/3":
                    Own(request, s[2]).Info = body;
                    return null;
                case "GET Membership.svc/5":
                    return s[3] == "credentials" ? GetDeviceCredentials(Own(request, s[2])) : GetQuestion(Own(request, s[2]));
                case "PUT Membership.svc/4":
                    return s[3] == "username" ? UpdateUserName(Own(request, s[2]), body) : UpdatePassword(Own(request, s[2]), body);
                case "PUT Membership.svc/5":
                    return UpdateQuestion(Own(request, s[2]), body);
                case "GET Site.svc/1":
                    return new XElement("Sites", SitesOf(Caller(request)).Select(SiteInfo));
                case "GET Site.svc/2":
                    return s[1] == "status" ? new XElement("Sites", SitesOf(Caller(request)).Select(SiteStatus)) : Fail(404);
                case "PUT Site.svc/2":
                    return PutSite(Caller(request), s[1], body);
                case "GET Site.svc/3":
                case "POST Site.svc/3":
                    return SiteCall(request, OwnSite(request, s[1]), s[2], body);
                case "GET Site.svc/4":
                case "PUT Site.svc/4":
                case "DELETE Site.svc/4":
                    return ScheduleCall(request.HttpMethod, OwnSite(request, s[1]), s[3], body);
                case "GET Camera.svc/1":
                    return new XElement("ArrayOfCameraInfo", OwnSite(request, request.QueryString["siteid"]).Cameras);
                case "PUT Camera.svc/2":
                    return PutCamera(Device(request), s[1], body);
                case "DELETE Camera.svc/2":
                    SitesOf(Caller(request)).ForEach(site => site.Cameras.RemoveAll(c => string.Equals((string)c.Element("Mac"), s[1], StringComparison.OrdinalIgnoreCase)));
                    return null;
                case "POST Client.svc/1":
                    Caller(request).Client = body;
                    return null;
                case "GET Client.svc/2":
                    Caller(request);
                    XElement message;
                    return _messages.TryGetValue(request.QueryString["test"] == "1" ? "test" : "live", out message) ? message : new XElement("ClientMessage");
                case "POST System.svc/3":
                    Api(request);
                    SendMail(s[2], request.QueryString["mobile"] == "1");
                    return null;
            }
            return Fail(404);
        }

        private XElement ConfigurationDocument()
        {
            return new XElement("Services", new XAttribute("revision", _revision),
                new XElement("Service", new XAttribute("type", "xmpp"), new XAttribute("host", XmppHost), new XAttribute("port", XmppPort), new XAttribute("reconnectInterval", 300)),
                new XElement("Service", new XAttribute("type", "brarenia-service"), new XAttribute("uri", Prefix)),
                new XElement("Service", new XAttribute("type", "brarenia-service-secure"), new XAttribute("uri", Prefix)));
        }

        /// <summary>
        /// A file of content/ (its comments left out); CalbeliaAlertUrls.{culture}.xml falls back to
        /// CalbeliaAlertUrls.xml, which holds every culture.
        /// </summary>
        private XElement GetContent(string fileName)
        {
            string path = Path.Combine(ContentFolder, Path.GetFileName(fileName));
            string[] parts = fileName.Split('.');
            if (!File.Exists(path) && parts.Length == 3)
            {
                path = Path.Combine(ContentFolder, parts[0] + "." + parts[2]);
            }
            return XElement.Load(path);
        }

        #region Membership

        private XElement Authenticate(XElement authInfo, HttpListenerResponse response)
        {
            Account account;
            if (!_accounts.TryGetValue((string)authInfo.Element("UserName"), out account) || account.Password != (string)authInfo.Element("Password"))
            {
                return Fail(401);
            }
            response.Headers["X-Authorization-Token"] = NewToken(account);
            return null;
        }

        private XElement CreateUser(Account api, XElement newUser, string culture)
        {
            string name = (string)newUser.Element("UserName");
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty((string)newUser.Element("Password")))
            {
                return Fail(400);
            }
            if (_accounts.ContainsKey(name))
            {
                return Fail(409);
            }
            Account account = AddAccount(name, (string)newUser.Element("Password"), "device-" + Guid.NewGuid().ToString("N").Substring(0, 12),
                Guid.NewGuid().ToString("N"), (string)newUser.Element("FirstName"), (string)newUser.Element("LastName"));
            account.Question = (string)newUser.Element("SecurityQuestion");
            account.Answer = (string)newUser.Element("SecurityAnswer");
            account.Info.Element("Culture").Value = culture ?? string.Empty;
            account.Info.Element("OptIns").Add(newUser.Descendants("UserOptInInfo"));
            return null;
        }

        private XElement GetDeviceCredentials(Account account)
        {
            if (string.IsNullOrEmpty(account.DeviceName))
            {
                return Fail(404);
            }
            return new XElement("DeviceCredentials", new XElement("UserName", account.DeviceName), new XElement("Password", account.DevicePassword));
        }

        private XElement UpdateUserName(Account account, XElement userNameInfo)
        {
            string newName = (string)userNameInfo.Element("NewUserName");
            CheckPassword(account, (string)userNameInfo.Element("Password"));
            if (string.IsNullOrEmpty(newName))
            {
                return Fail(400);
            }
            if (_accounts.ContainsKey(newName) && !string.Equals(newName, account.Name, StringComparison.OrdinalIgnoreCase))
            {
                return Fail(409);
            }
            _accounts.Remove(account.Name);
            account.Name = newName;
            account.Info.SetElementValue("UserName", newName);
            _accounts[newName] = account;
            return null;
        }

        private XElement UpdatePassword(Account account, XElement changePasswordInfo)
        {
            CheckPassword(account, (string)changePasswordInfo.Element("OldPassword"));
            string newPassword = (string)changePasswordInfo.Element("NewPassword");
            if (string.IsNullOrEmpty(newPassword))
            {
                return Fail(400);
            }
            account.Password = newPassword;
            return null;
        }

        private XElement GetQuestion(Account account)
        {
            return string.IsNullOrEmpty(account.Question) ? Fail(404) : new XElement(SerializationNs + "string", account.Question);
        }

        private XElement UpdateQuestion(Account account, XElement secretQuestionInfo)
        {
            CheckPassword(account, (string)secretQuestionInfo.Element("Password"));
            account.Question = (string)secretQuestionInfo.Element("Question");
            account.Answer = (string)secretQuestionInfo.Element("Answer");
            return null;
        }

        private static void CheckPassword(Account account, string password)
        {
            if (account.Password != password)
            {
                Fail(401);
            }
        }

        #endregion

        #region Sites, alerts and schedules

        private List<SiteRecord> SitesOf(Account account)
        {
            return _sites.Values.Where(site => site.Owner == account).ToList();
        }

        private static XElement SiteInfo(SiteRecord site)
        {
            return new XElement("SiteInfo", new XElement("SiteId", site.Id), new XElement("SiteName", site.Name),
                new XElement("SiteCameras", site.Cameras.Select(c => new XElement("CameraInfo", c.Element("Mac"), c.Element("Name"), c.Element("IsOnline")))));
        }

        private static XElement SiteStatus(SiteRecord site)
        {
            return new XElement("SiteStatus", new XElement("SiteId", site.Id), new XElement("Name", site.Name),
                new XElement("Cameras", site.Cameras.Select(c => new XElement("CameraStatus", c.Elements()))));
        }

        private XElement PutSite(Account account, string siteId, XElement siteInfo)
        {
            SiteRecord site;
            if (_sites.TryGetValue(siteId, out site) && site.Owner != account)
            {
                return Fail(403);
            }
            if (site == null)
            {
                _sites[siteId] = site = new SiteRecord { Id = siteId, Owner = account };
            }
            site.Name = (string)siteInfo.Element("SiteName");
            return null;
        }

        private XElement SiteCall(HttpListenerRequest request, SiteRecord site, string call, XElement body)
        {
            switch (request.HttpMethod + " " + call)
            {
                case "GET status":
                    return SiteStatus(site);
                case "GET alerts":
                    return Alerts(site);
                case "POST alerts":
                    site.Alerts = body;
                    return null;
                case "POST alertsenabled":
                    XElement alerts = Alerts(site);
                    foreach (XElement camera in alerts.Descendants("Camera"))
                    {
                        camera.SetElementValue("AlertsEnabled", (string)body.Element("AlertsEnabled"));
                    }
                    site.Alerts = alerts;
                    return new XElement("AlertsEnabledResult", new XElement("Cameras", alerts.Descendants("Camera").Select(c => new XElement("Camera", c.Elements(),
                        new XElement("ScheduleName", site.Schedules.Where(x => (string)x.Element("Id") == (string)c.Element("ScheduleId")).Select(x => (string)x.Element("Name")).FirstOrDefault())))));
                case "GET schedules":
                    return new XElement("Schedules", site.Schedules);
                case "POST schedules":
                    return PutSchedule(site, body, Guid.NewGuid().ToString("D"));
            }
            return Fail(404);
        }

        /// <summary>
        /// The alert settings last posted, else the site's cameras with alerts off on the site's starting
        /// schedule and no recipients.
        /// </summary>
        private static XElement Alerts(SiteRecord site)
        {
            return site.Alerts ?? new XElement("AlertInfo", new XElement("Frequency", 0), new XElement("MotionFilter", 0),
                new XElement("Cameras", site.Cameras.Select(c => new XElement("Camera", new XElement("CameraName", (string)c.Element("Name")),
                    new XElement("MacAddress", (string)c.Element("Mac")), new XElement("AlertsEnabled", "false"), new XElement("ScheduleId", site.StartScheduleId)))),
                new XElement("Recipients"));
        }

        private static XElement CameraInfo(string mac, string name, bool online)
        {
            return new XElement("CameraInfo", new XElement("Mac", mac), new XElement("Name", name), new XElement("IsOnline", online ? "true" : "false"), new XElement("IsSDCardOk", "true"));
        }

        /// <summary>
        /// A camera given an account's device credentials and one of its sites reports itself (a CameraInfo
        /// with SiteId and Name): it is then that site's camera, online, and on no other site.
        /// </summary>
        private XElement PutCamera(Account account, string mac, XElement cameraInfo)
        {
            SiteRecord site;
            if (!_sites.TryGetValue((string)cameraInfo.Element("SiteId") ?? string.Empty, out site))
            {
                return Fail(404);
            }
            if (site.Owner != account)
            {
                return Fail(403);
            }
            foreach (SiteRecord other in _sites.Values)
            {
                other.Cameras.RemoveAll(c => string.Equals((string)c.Element("Mac"), mac, StringComparison.OrdinalIgnoreCase));
            }
            site.Cameras.Add(CameraInfo(mac, (string)cameraInfo.Element("Name"), true));
            return null;
        }

        private XElement ScheduleCall(string method, SiteRecord site, string id, XElement body)
        {
            XElement schedule = site.Schedules.FirstOrDefault(x => string.Equals((string)x.Element("Id"), id, StringComparison.OrdinalIgnoreCase));
            if (schedule == null)
            {
                return Fail(404);
            }
            switch (method)
            {
                case "GET":
                    return schedule;
                case "PUT":
                    site.Schedules.Remove(schedule);
                    try
                    {
                        return PutSchedule(site, body, id);
                    }
                    catch (ServiceException)
                    {
                        site.Schedules.Add(schedule);
                        throw;
                    }
            }
            site.Schedules.Remove(schedule);
            return null;
        }

        /// <summary>
        /// Checks and stores a schedule under the given id; a check that fails answers 400 with its
        /// X-Error-Code. Spans are minutes of the week (0 to 10080).
        /// </summary>
        private static XElement PutSchedule(SiteRecord site, XElement schedule, string id)
        {
            string name = ((string)schedule.Element("Name") ?? string.Empty).Trim();
            var spans = schedule.Descendants("Span").Select(x => new { Start = (int)x.Element("Start"), Stop = (int)x.Element("Stop") }).OrderBy(x => x.Start).ToList();
            string error = (name.Length == 0) ? "EmptyScheduleName"
                : (name.Length > MaxScheduleNameLength) ? "ScheduleNameTooLong"
                : (spans.Count == 0) ? "NoScheduleSpans"
                : site.Schedules.Any(x => string.Equals((string)x.Element("Name"), name, StringComparison.OrdinalIgnoreCase)) ? "DuplicateScheduleName"
                : spans.Any(x => x.Start < 0 || x.Stop > MinutesPerWeek || x.Start >= x.Stop) ? "InvalidSpanRange"
                : spans.Skip(1).Where((x, i) => x.Start < spans[i].Stop).Any() ? "OverlappingSpans"
                : null;
            if (error != null)
            {
                Fail(400, error);
            }
            schedule.SetElementValue("Id", id);
            site.Schedules.Add(schedule);
            return schedule;
        }

        #endregion

        #region Mail and upload

        private void SendMail(string address, bool mobile)
        {
            using (SmtpClient client = new SmtpClient("127.0.0.1", SmtpPort))
            {
                client.Send("service@127.0.0.1", address, "Test message", mobile ? "Test" : "This is a test message from the online service.");
            }
        }

        /// <summary>
        /// Forms login: right credentials set the auth cookie; wrong ones answer 200 without it.
        /// </summary>
        private XElement UploadLogin(HttpListenerRequest request, HttpListenerResponse response)
        {
            string form;
            using (StreamReader reader = new StreamReader(request.InputStream))
            {
                form = reader.ReadToEnd();
            }
            var fields = HttpUtility.ParseQueryString(form);
            Account account;
            if (_accounts.TryGetValue(fields["UserName"] ?? string.Empty, out account) && account.Password == fields["Password"])
            {
                response.SetCookie(new Cookie("auth", NewToken(account), "/"));
            }
            return null;
        }

        private XElement Upload(HttpListenerRequest request)
        {
            Cookie cookie = request.Cookies["auth"];
            Account account;
            if (cookie == null || !_tokens.TryGetValue(cookie.Value, out account))
            {
                return UploadResult(null, "ErrorAuthentication");
            }
            Multipart form = (Multipart)MimeEntity.Load(ContentType.Parse(request.ContentType), request.InputStream);
            Dictionary<string, MimePart> parts = form.OfType<MimePart>().ToDictionary(p => p.ContentDisposition.Parameters["name"]);
            string videoId;
            using (StreamReader reader = new StreamReader(parts["VideoId"].Content.Open()))
            {
                videoId = reader.ReadToEnd();
            }
            if (!parts.ContainsKey("VideoFile"))
            {
                return UploadResult(account, "ErrorMissingFileComponent");
            }
            if (account.Videos.ContainsKey(videoId))
            {
                return UploadResult(account, "ErrorDuplicateClip");
            }
            long bytes;
            using (MemoryStream video = new MemoryStream())
            {
                parts["VideoFile"].Content.DecodeTo(video);
                bytes = video.Length;
            }
            if (account.Videos.Values.Sum() + bytes > account.StorageBytes)
            {
                return UploadResult(account, "ErrorQuotaExceeded");
            }
            account.Videos[videoId] = bytes;
            return UploadResult(account, null);
        }

        private static XElement UploadResult(Account account, string error)
        {
            return new XElement(UploadNs + "VideoFileUploadResponse",
                account == null ? null : new XElement(UploadNs + "Quota", new XAttribute("total", account.StorageBytes), new XAttribute("protected", 0), new XAttribute("unprotected", account.Videos.Values.Sum())),
                new XElement(UploadNs + "Message", new XAttribute("type", error == null ? "success" : "error"), error == null ? null : new XAttribute("value", error)));
        }

        #endregion

        #region Callers

        private string NewToken(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            _tokens[token] = account;
            return token;
        }

        /// <summary>
        /// The account whose token the request's Authorization header holds; 401 without one.
        /// </summary>
        private Account Caller(HttpListenerRequest request)
        {
            Account account;
            if (!_tokens.TryGetValue(request.Headers["Authorization"] ?? string.Empty, out account))
            {
                Fail(401);
            }
            return account;
        }

        /// <summary>
        /// The account whose device credentials (a camera's online login) the request's Basic
        /// Authorization header holds; 401 without them.
        /// </summary>
        private Account Device(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"] ?? string.Empty;
            string[] credentials = header.StartsWith("Basic ", StringComparison.Ordinal)
                ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2) : new string[2];
            Account account = _accounts.Values.FirstOrDefault(a => a.DeviceName != null && a.DeviceName == credentials[0] && a.DevicePassword == credentials.Last());
            if (account == null)
            {
                Fail(401);
            }
            return account;
        }

        private Account Own(HttpListenerRequest request, string userName)
        {
            Account account = Caller(request);
            if (!string.Equals(account.Name, userName, StringComparison.OrdinalIgnoreCase))
            {
                Fail(403);
            }
            return account;
        }

        private Account Api(HttpListenerRequest request)
        {
            Account account = Caller(request);
            if (!account.Api)
            {
                Fail(403);
            }
            return account;
        }

        private SiteRecord OwnSite(HttpListenerRequest request, string siteId)
        {
            Account account = Caller(request);
            SiteRecord site;
            if (!_sites.TryGetValue(siteId ?? string.Empty, out site))
            {
                Fail(404);
            }
            if (site.Owner != account)
            {
                Fail(403);
            }
            return site;
        }

        private static XElement Fail(int status, string errorCode = null)
        {
            throw new ServiceException(status, errorCode);
        }

        #endregion

        public class Account
        {
            public Account()
            {
                Videos = new Dictionary<string, long>();
            }

            public string Name { get; set; }
            public string Password { get; set; }
            public string DeviceName { get; set; }
            public string DevicePassword { get; set; }
            public string Question { get; set; }
            public string Answer { get; set; }
            public bool Api { get; set; }
            public long StorageBytes { get; set; }
            public XElement Info { get; set; }
            public XElement Client { get; set; }

            /// <summary>
            /// Bytes of each uploaded video, by video id.
            /// </summary>
            public Dictionary<string, long> Videos { get; private set; }
        }

        private class SiteRecord
        {
            /// <summary>
            /// A site starts with the service's own schedule, the whole week, which can't be edited; its
            /// cameras' alerts follow it until other alert settings are saved.
            /// </summary>
            public SiteRecord()
            {
                Cameras = new List<XElement>();
                StartScheduleId = Guid.NewGuid().ToString("D");
                Schedules = new List<XElement> { new XElement("Schedule", new XElement("Name", "Always"), new XElement("Id", StartScheduleId), new XElement("IsEditable", "false"),
                    new XElement("Spans", new XElement("Span", new XElement("Start", 0), new XElement("Stop", MinutesPerWeek)))) };
            }

            public string Id { get; set; }
            public string Name { get; set; }
            public Account Owner { get; set; }
            public List<XElement> Cameras { get; private set; }
            public XElement Alerts { get; set; }
            public List<XElement> Schedules { get; private set; }
            public string StartScheduleId { get; private set; }
        }

        private class ServiceException : Exception
        {
            public ServiceException(int status, string errorCode)
            {
                Status = status;
                ErrorCode = errorCode;
            }

            public int Status { get; private set; }
            public string ErrorCode { get; private set; }
        }
    }
}
