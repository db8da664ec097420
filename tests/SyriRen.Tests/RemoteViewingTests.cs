using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using OnlineService;
using Syriren.Core.Types;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;
using SyriRen.Logging;
using SyriRen.Werks;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.User;
using SyriRen.Werks.XMPP;
using Xunit;
using XmppGateway;

namespace SyriRen.Tests
{
    /// <summary>
    /// The program's online account manager against the online service and XMPP gateway stand-ins
    /// on loopback (free ports): the login as the login dialog runs it, user info, sites,
    /// schedules and the XMPP session remote viewers reach the program through.
    /// </summary>
    [Collection("Program")]
    public class RemoteViewingTests : IDisposable
    {
        private const int Timeout = 20000;
        private readonly OnlineStandIns m_online;
        private readonly RemoteViewingManager m_manager;

        public RemoteViewingTests()
        {
            G.WerksEventLog = G.WerksEventLog ?? new DebuggerLog();
            G.bWantSplashScreen = false;
            m_online = new OnlineStandIns(true, "site " + OnlineStandIns.User + " " + Guid.NewGuid().ToString("D") + " Home", "api <api-username> <api-password>");
            m_online.Gateway.AddAccount("viewer", "viewer-secret");
            m_manager = m_online.Manager;
        }

        public void Dispose()
        {
            AlertsManager.Uninitialize();
            m_online.Dispose();
            // The product list a test registered, which the manager keeps for the next start.
            File.Delete(Path.Combine(G.GetSettingsPerApplicationFolder(), "SyriRen.wccopl"));
        }

        private static T Blank<T>()
        {
            object blank = FormatterServices.GetUninitializedObject(typeof(T));
            GC.SuppressFinalize(blank);
            return (T)blank;
        }

        /// <summary>
        /// Logs in as the login dialog does; the error it reports, or null.
        /// </summary>
        private string LogIn(string password)
        {
            Progress progress = new Progress();
            m_online.LogIn(password, progress);
            return progress.Message;
        }

        /// <summary>
        /// Logs in and makes the account's site (from the site list the login fetches) active.
        /// </summary>
        private void LogInToSite()
        {
            Assert.Null(LogIn(OnlineStandIns.Password));
            ProgramSetUp.WaitFor(() => m_manager.SiteManager.Sites.Count == 1, Timeout);
            // The login's own attempt holds the manager's lock until it ends and connects a site chosen
            // meanwhile, whose choice then drops that session and logs in again. Chosen once the attempt
            // is over, as the user chooses it, the site is connected by its choice alone.
            lock (typeof(RemoteViewingManager).GetField("m_threadlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_manager))
            {
            }
            m_manager.SiteManager.ActiveSite = m_manager.SiteManager.Sites[0];
        }

        /// <summary>
        /// Logs in and chooses the site, which connects to the XMPP server for that site.
        /// </summary>
        private void GoOnline()
        {
            LogInToSite();
            ProgramSetUp.WaitFor(() => m_manager.ClientSession != null && m_manager.ClientSession.IsConnected, Timeout);
        }

        [Fact]
        public void LoginReadsTheUsersInfo()
        {
            Assert.Null(LogIn(OnlineStandIns.Password));
            UserInfo info = new UserInfo();
            m_manager.GetUserInfo(info);

            Assert.Equal(ResponseType.OK, m_manager.LastResponseType);
            Assert.Equal(new[] { OnlineStandIns.User, "Pat", "Owner" }, new[] { info.UserName, info.FirstName, info.LastName });
        }

        [Fact]
        public void UserInfoWithAnEmptyFieldTheProgramDoesNotKnowIsReadWhole()
        {
            // The account's info as a newer service keeps it: an empty field unknown to the program first.
            Assert.Null(LogIn(OnlineStandIns.Password));
            using (WebClient client = new WebClient())
            {
                string service = m_manager.ServiceConfigUrl.Replace("services/config.svc", string.Empty);
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                client.UploadString(service + "Membership.svc/authenticate", "<AuthInfo><UserName>" + OnlineStandIns.User + "</UserName><Password>" + OnlineStandIns.Password + "</Password></AuthInfo>");
                client.Headers["Authorization"] = client.ResponseHeaders["X-Authorization-Token"];
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                client.UploadString(service + "Membership.svc/users/" + OnlineStandIns.User, "PUT", "<UserInfo><Phone /><UserId>user-1</UserId><UserName>" + OnlineStandIns.User
                    + "</UserName><LastName>Owner</LastName><FirstName>Pat</FirstName></UserInfo>");
            }
            UserInfo info = new UserInfo();
            m_manager.GetUserInfo(info);

            Assert.Equal(new[] { "user-1", OnlineStandIns.User, "Pat", "Owner" }, new[] { info.UserId, info.UserName, info.FirstName, info.LastName });
        }

        [Fact]
        public void AccountOfA346SettingsFileIsReadFromItsOwnLines()
        {
            // A 3.4.6 file: the no-account flag before the account, then the ten sync lines later versions dropped.
            string online = "CalbeliaAlertOnline:1:Enabled:False\nCalbeliaAlertOnline:1:ServiceConfigUrl:" + m_manager.ServiceConfigUrl + "\nCalbeliaAlertOnline:1:NoOnlineAccountMode:False\n"
                + "CalbeliaAlertOnline:1:UserName:" + OnlineStandIns.User + "\nCalbeliaAlertOnline:1:Password:\nCalbeliaAlertOnline:1:DeviceCredentialsUserName:\n"
                + "CalbeliaAlertOnline:1:DeviceCredentialsPassword:\n" + string.Concat(Enumerable.Repeat("CalbeliaAlertOnline:1:Synchronized:\n", 10));
            ProgramSetUp.Restore("Version:3:4:6\n" + online + SettingsTests.SitesBlock(false, true), m_manager.RestoreState);

            Assert.Equal(OnlineStandIns.User, m_manager.UserName);
            Assert.Equal("Home", m_manager.SiteManager.FindSiteByStringId(SettingsTests.Home).SiteName);
        }

        [Fact]
        public void LoginIsUnderWayUntilTheSitesSessionIsConnected()
        {
            // Signed in to the service, no site chosen yet: no XMPP session, so not connected.
            Assert.Null(LogIn(OnlineStandIns.Password));
            LoginStatus signedIn = m_manager.LoginStatus;
            ProgramSetUp.WaitFor(() => m_manager.SiteManager.Sites.Count == 1, Timeout);
            m_manager.SiteManager.ActiveSite = m_manager.SiteManager.Sites[0];

            Assert.Equal(LoginStatus.Online, signedIn);
            Assert.NotEqual(LoginStatus.Connected, signedIn);
            ProgramSetUp.WaitFor(() => m_manager.LoginStatus == LoginStatus.Connected, Timeout);
        }

        [Fact]
        public void NewAccountsNewSiteConnectsWithTheDeviceCredentialsTheServiceMadeForIt()
        {
            // As the wizard creates the account and then the site.
            Progress progress = new Progress();
            using (OnlineAccountNew account = new OnlineAccountNew(m_manager))
            {
                account.Initialize();
                account.UserName = "new@home.example";
                account.Password = "new-secret";
                account.Run(progress);
            }
            Assert.Null(progress.Message);
            m_manager.SiteManager.ActiveSite = m_manager.SiteManager.CreateNewSite("Cabin");

            ProgramSetUp.WaitFor(() => m_manager.LoginStatus == LoginStatus.Connected, Timeout);
            Assert.NotEqual(ResponseType.InvalidCredentials, m_manager.LastResponseType);
        }

        [Fact]
        public void WrongPasswordAnswersBadLogin()
        {
            Assert.NotNull(LogIn("wrong"));
            Assert.Equal(ResponseType.BadLogin, m_manager.LastResponseType);
            ProgramSetUp.WaitFor(() => m_manager.LoginStatus == LoginStatus.Offline, Timeout);
        }

        [Fact]
        public void SitesAndSchedulesComeFromTheService()
        {
            LogInToSite();
            ScheduleInfo nights = new ScheduleInfo("Nights", Guid.Empty, true, new SpanCollection { new ScheduleSpanInfo(0, 480) });
            ScheduleCollection schedules = new ScheduleCollection();

            Assert.Equal(ScheduleStatusCode.Success, m_manager.PostSchedule(nights));
            m_manager.GetSchedules(schedules);
            ScheduleStatusCode again = m_manager.PostSchedule(new ScheduleInfo("Nights", Guid.Empty, true, new SpanCollection { new ScheduleSpanInfo(600, 700) }));

            Assert.Equal("Home", m_manager.SiteManager.ActiveSite.SiteName);
            Assert.Equal(nights.ID, schedules.Single(s => s.IsEditable).ID);
            Assert.Equal(480, schedules.Single(s => s.IsEditable).Spans.Single().Stop);
            Assert.Equal(ScheduleStatusCode.DuplicateScheduleName, again);
        }

        [Fact]
        public void RemoteViewersRequestsReachTheHandlers()
        {
            // The camera manager needs a main form and the system events handler, which cannot be
            // built in a test run yet: instances without their constructors stand in.
            G.MainForm = G.MainForm ?? Blank<CMainForm>();
            G.SystemEventsHandler = G.SystemEventsHandler ?? Blank<CSystemEventsHandler>();
            G.CameraMgr = new CCameraMgr();
            GoOnline();
            using (Session viewer = Session.EndLogin(Session.BeginLogin("viewer", "viewer-secret", "viewer", false, new ConnectionOptions("127.0.0.1", m_online.Gateway.Port), null, null)))
            {
                JabberID site = new JabberID("site-device@127.0.0.1");
                MacAddress unknown = new MacAddress("00:0E:8F:7F:7F:7F");
                VideoSearchCamerasGetPacket search = new VideoSearchCamerasGetPacket(site);
                search.RequestedCameras.Add(unknown);

                Assert.IsType<AlertsModeGetResultPacket>(viewer.Send(new AlertsModeGetPacket { To = site }));
                Assert.Throws<ItemNotFoundPacketException>(() => viewer.Send(new CameraGetSettingsPacket { To = site, Mac = unknown }));
                Assert.Throws<ItemNotFoundPacketException>(() => viewer.Send(search));

                // The cameras the program holds, as a viewer names them (by MacAddress).
                G.CameraMgr.GetOrAddCamera("00-1D-7E-10-00-01").strAssignedName = "Front Door";
                G.CameraMgr.GetOrAddCamera("00-1D-7E-10-00-02").strAssignedName = "Back Yard";
                VideoSearchCamerasResultPacket cameras = (VideoSearchCamerasResultPacket)viewer.Send(new VideoSearchCamerasGetPacket(site));
                // The camera is found; no camera host sees it on the network here.
                ItemNotFoundPacketException settings = Assert.Throws<ItemNotFoundPacketException>(() => viewer.Send(new CameraGetSettingsPacket { To = site, Mac = new MacAddress("001D7E100001") }));

                Assert.Equal(new[] { "Back Yard", "Front Door" }, cameras.Cameras.Select(c => c.Name).OrderBy(n => n));
                Assert.Equal("The camera is not detected.", settings.Message);
            }
            // The stand-in registers no product: no paid features.
            Assert.False(m_manager.IsPlatinum);
        }

        [Fact]
        public void ClosedXmppStreamStopsTheConnection()
        {
            GoOnline();
            // The manager listens for the stream's end only once its login callback has finished.
            ProgramSetUp.WaitFor(() => typeof(Session).GetField("StreamCloseEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(typeof(ClientSessionManager).GetField("m_session", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_manager.ClientSession)) != null, Timeout);
            m_online.Gateway.Dispose();

            ProgramSetUp.WaitFor(() => m_manager.ClientSession == null, Timeout);
            Assert.Equal(ResponseType.NotConnectedToServer, m_manager.LastResponseType);
        }

        [Fact]
        public void ReconnectionAfterADisconnectionShowsTheOnlineAlert()
        {
            G.MainForm = G.MainForm ?? Blank<CMainForm>();
            G.SystemEventsHandler = G.SystemEventsHandler ?? Blank<CSystemEventsHandler>();
            G.CameraMgr = new CCameraMgr();
            AlertsManager.Initialize();
            // As if started ten seconds ago: the alerts manager ignores connection changes before that.
            typeof(AlertsManager).GetField("m_initializedTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.Now.AddSeconds(-10));
            // The reconnection window on, the disconnection window off (two windows opened at once
            // on their own threads crash Mono's X11 driver).
            AlertsManager.SiteAlertSettings[AlertType.RemoteViewingReconnectionAfterDisconnection].EnableNotificationAlert = true;
            AlertsManager.SiteAlertSettings[AlertType.RemoteViewingUnexpectedDisconnection].EnableNotificationAlert = false;
            GoOnline();
            // The service tells the site of the account's paid product.
            using (Session service = Session.EndLogin(Session.BeginLogin("viewer", "viewer-secret", "service", false, new ConnectionOptions("127.0.0.1", m_online.Gateway.Port), null, null)))
            {
                RegisteredProductMessagePacket products = new RegisteredProductMessagePacket { To = new JabberID("site-device@127.0.0.1") };
                products.RegisteredProducts.Add(new RegisteredProduct { ProductId = Guid.NewGuid(), Sku = "PLAT-1", Name = "Platinum", IsActive = true, DateExpires = DateTime.Now.AddDays(30) });
                service.SendAndForget(products);
                ProgramSetUp.WaitFor(() => AlertsManager.IsDesktopAlertsEnabled, Timeout);
            }
            // The manager listens for the stream's end only once its login callback has finished.
            ProgramSetUp.WaitFor(() => typeof(Session).GetField("StreamCloseEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(typeof(ClientSessionManager).GetField("m_session", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_manager.ClientSession)) != null, Timeout);
            int port = m_online.Gateway.Port;
            m_online.Gateway.Dispose();
            ProgramSetUp.WaitFor(() => m_manager.ClientSession == null, Timeout);

            using (Gateway restarted = new Gateway(port))
            {
                restarted.AddAccount("site-device", "device-secret");
                // The manager retries at a random time up to five minutes on, set while its stream
                // handler holds its lock: once that is done, the retry is made due now.
                lock (typeof(RemoteViewingManager).GetField("m_threadlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_manager))
                {
                }
                m_manager.StartOnlineConnectionAsync(0);

                ProgramSetUp.WaitFor(() => m_manager.LoginStatus == LoginStatus.Connected, Timeout);
                ProgramSetUp.WaitFor(() => Application.OpenForms.OfType<NotificationWindow>().ToArray().Any(w => w.Parameters.SubHeadline == "Was Unexpectedly Disconnected, But has been Reconnected"), Timeout);
            }
        }

        [Fact]
        public void MotionAlertMailArrivesAtTheMailServer()
        {
            G.Mail = new CMail();
            G.Mail.strMyEmailAddress = "commander@home.example";
            G.Mail.strEmailAccountName = "commander";
            G.Mail.strEmailPassword = "mail-secret";
            G.Mail.strEmailServer = "127.0.0.1";
            G.Mail.EmailDestinations_AlertsList = new MailAddressCollection { OnlineStandIns.User };
            CCamera camera = new CCamera(-1) { strAssignedName = "Front Door" };
            using (MailSink sink = new MailSink(25))
            {
                camera.EmailFrame(null, CCamera.EmailReason.MotionEvent, null, DateTime.Now, null, CMail.RecipientsType.AlertsRecipients);

                ProgramSetUp.WaitFor(() => sink.Received.Length == 1, Timeout);
                Assert.Equal(OnlineStandIns.User, sink.Received.Single().To.Mailboxes.Single().Address);
                Assert.Contains("Front Door", sink.Received.Single().Subject);
            }
        }

        /// <summary>
        /// The login's progress reports, as the dialog's worker would show them.
        /// </summary>
        private class Progress : ITaskStatus
        {
            public string Message { get; private set; }

            public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
            public event EventHandler<RunWorkerCompletedEventArgs> TaskCompleted;

            public bool CancelPending
            {
                get { return false; }
            }

            public void ReportProgress(string message, int percentComplete)
            {
                Message = message;
            }

            public void ReportProblem(TaskProblem problem)
            {
            }

            public void CancelAsync()
            {
            }

            public void CancelAcknowledged()
            {
            }
        }
    }
}
