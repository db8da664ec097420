using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using OnlineService;
using SyriRen.Logging;
using SyriRen.Werks;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Settings.Pages;
using SyriRen.Werks.Site;
using Xunit;
using XmppGateway;

namespace SyriRen.Tests
{
    /// <summary>
    /// The e-mail alert page of the settings dialog (issues 22 and 27): its address dialog, and the recipients it
    /// saves to the online service stand-in (on loopback, free ports) and reads back.
    /// </summary>
    [Collection("Program")]
    public class SettingsDialogTests : IDisposable
    {
        private const string User = "owner@home.example";
        private const string Password = "owner-secret";
        private readonly Gateway m_gateway = new Gateway(0);
        private readonly OnlineServer m_server;
        private readonly RemoteViewingManager m_previous = G.RemoteViewing;
        private readonly IAlertModel m_previousAlerts = G.AlertDomainModel;
        private readonly IScheduleModel m_previousSchedules = G.ScheduleDomainModel;
        private readonly ISiteModel m_previousSites = G.SiteDomainModel;
        private readonly RemoteViewingManager m_manager;
        private readonly string m_configCopy;

        public SettingsDialogTests()
        {
            ProgramSetUp.Init();
            m_gateway.AddAccount("site-device", "device-secret");
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            m_server = new OnlineServer(port) { XmppPort = m_gateway.Port };
            m_server.AddAccount(User, Password, "site-device", "device-secret", "Pat", "Owner");
            m_server.AddSite(User, Guid.NewGuid().ToString("D"), "Home");
            m_configCopy = Path.Combine(G.GetSettingsPerApplicationFolder(), "OnlineServiceConfig.xml");
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(m_server.Prefix + "services/config.svc", m_configCopy);
            }
            G.RemoteViewing = m_manager = new RemoteViewingManager();
            m_manager.ServiceConfigUrl = m_server.Prefix + "services/config.svc";
            // The program's models of the online alert settings, schedules and site status (internal classes).
            G.AlertDomainModel = (IAlertModel)Model("SyriRen.Werks.Alerts.AlertModel");
            G.ScheduleDomainModel = (IScheduleModel)Model("SyriRen.Werks.Scheduler.ScheduleModel");
            G.SiteDomainModel = (ISiteModel)Model("SyriRen.Werks.Site.SiteModel");
        }

        private static object Model(string type)
        {
            return Activator.CreateInstance(typeof(G).Assembly.GetType(type, true), true);
        }

        public void Dispose()
        {
            m_manager.Uninitialize();
            G.RemoteViewing = m_previous;
            G.AlertDomainModel = m_previousAlerts;
            G.ScheduleDomainModel = m_previousSchedules;
            G.SiteDomainModel = m_previousSites;
            m_gateway.Dispose();
            m_server.Dispose();
            File.Delete(m_configCopy);
        }

        /// <summary>
        /// Runs the call, answering the address dialogs it shows with the addresses in turn (typed, then OK) and
        /// the warnings shown over them with OK; the number of warnings.
        /// </summary>
        private static int Answer(Action call, params string[] addresses)
        {
            var next = new Queue<string>(addresses);
            int warnings = 0;
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    SetupEmailAddressForm dialog = Application.OpenForms.OfType<SetupEmailAddressForm>().FirstOrDefault(f => f.Visible);
                    if (box != null)
                    {
                        warnings++;
                        box.Controls.OfType<Button>().First().PerformClick();
                    }
                    else if (dialog != null && next.Count > 0)
                    {
                        dialog.EmailAddress = next.Dequeue();
                        // Clicked after the tick, as the warning it may show holds the tick until closed.
                        dialog.BeginInvoke(new MethodInvoker(((Button)dialog.AcceptButton).PerformClick));
                    }
                };
                timer.Start();
                call();
            }
            return warnings;
        }

        /// <summary>Waits for a load or save of the page's view model, pumping the messages its end is posted with.</summary>
        private static void Await(Action<Action, Action<Exception>> start)
        {
            bool done = false;
            Exception error = null;
            start(() => done = true, e => { error = e; done = true; });
            for (int i = 0; i < 800 && !done; i++)
            {
                Application.DoEvents();
                Thread.Sleep(25);
            }
            Assert.True(done);
            Assert.Null(error);
        }

        private void LogInToSite()
        {
            using (OnlineAccount account = new OnlineAccount(true, m_manager))
            {
                account.Initialize();
                account.UserName = User;
                account.Password = Password;
                account.Run(new Fake<ITaskStatus>().Object);
            }
            ProgramSetUp.WaitFor(() => m_manager.SiteManager.Sites.Count == 1, 20000);
            m_manager.SiteManager.ActiveSite = m_manager.SiteManager.Sites[0];
        }

        [Fact]
        public void AddressDialog_RefusesAWrongAddressAndStaysOpenForAnother()
        {
            using (var page = new EmailAlertSettings())
            {
                var recipient = new RecipientInfo();
                DialogResult result = DialogResult.None;

                int warnings = Answer(() => result = page.EditRecipient(recipient), "not-an-address", "pat@home.example");

                Assert.Equal(1, warnings);
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("pat@home.example", recipient.Email);
            }
        }

        [Fact]
        public void EmailAlertPage_AddedRecipientSurvivesAReload()
        {
            LogInToSite();
            using (var page = new EmailAlertSettings())
            {
                var model = (EmailAlertSettingsViewModel)page.ViewModel;
                Await(model.LoadFromModelAsync);
                Answer(model.AddNewRecipient, "pat@home.example");
                Await(model.SaveToModelAsync);
            }

            using (var page = new EmailAlertSettings())
            {
                var model = (EmailAlertSettingsViewModel)page.ViewModel;
                Await(model.LoadFromModelAsync);
                Assert.Equal(new[] { "pat@home.example" }, model.Recipients.Select(r => r.Email));
            }
        }
    }
}
