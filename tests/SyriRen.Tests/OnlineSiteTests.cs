using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Werks;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Settings.Pages;
using SyriRen.Werks.Site;
using SyriRen.Werks.Wasatch;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// A new site of the online service stand-in as the program, logged in, works with it: its e-mail alert
    /// settings and a camera of the camera host stand-in claimed for it.
    /// </summary>
    [Collection("Program")]
    public class OnlineSiteTests : IDisposable
    {
        /// <summary>
        /// MAC address of the camera the constructor's settings line puts on the site; the tests
        /// look for it on the alert page and after a refresh.
        /// </summary>
        private const string Porch = "00-1D-7E-10-00-09";
        /// <summary>
        /// Milliseconds allowed for every wait here, both ProgramSetUp.WaitFor and the refresh
        /// event.
        /// </summary>
        private const int Timeout = 20000;
        private readonly OnlineStandIns m_online;
        private readonly RemoteViewingManager m_manager;

        public OnlineSiteTests()
        {
            ProgramSetUp.Init();
            CameraSetUp.Init();
            // A new GUID for each test instance, so every test names its own site.
            string site = Guid.NewGuid().ToString("D");
            // With restoreProgram false, Dispose restores only G.RemoteViewing; the two lines give
            // User a site named Cabin and put Porch on it as an online camera.
            m_online = new OnlineStandIns(false, "site " + OnlineStandIns.User + " " + site + " Cabin", "camera " + site + " " + Porch + " online Porch");
            m_manager = m_online.Manager;
            // The site list is not assumed to be filled when LogIn returns, so the next line polls
            // for exactly one site.
            m_online.LogIn(OnlineStandIns.Password, new Fake<ITaskStatus>().Object);
            ProgramSetUp.WaitFor(() => m_manager.SiteManager.Sites.Count == 1, Timeout);
            // Later steps read ActiveSite (its SiteIdString and its cameras), so it must be set
            // before any test runs.
            m_manager.SiteManager.ActiveSite = m_manager.SiteManager.Sites[0];
        }

        public void Dispose()
        {
            m_online.Dispose();
        }

        [Fact]
        public void EmailAlertSettings_LoadForANewSiteOnTheScheduleItStartsWith()
        {
            // Single fails unless the page loads exactly one camera.
            OnlineSiteCamera porch = LoadEmailAlertPageCameras().Single();
            Assert.Equal(Porch, porch.MacAddress);
            Assert.NotEqual(Guid.Empty, porch.ScheduleId);
            Assert.False(porch.IsEditable);
        }

        [Fact]
        public void EmailAlertSettings_LoadWithAnEmptyElementTheProgramDoesNotKnowBeforeTheCameras()
        {
            // The site's alert settings as a newer service keeps them: an empty element unknown to the
            // program before the cameras.
            using (WebClient client = new WebClient())
            {
                string service = m_manager.ServiceConfigUrl.Replace("services/config.svc", string.Empty);
                string alerts = service + "Site.svc/" + m_manager.SiteManager.ActiveSite.SiteIdString + "/alerts";
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                // Authenticates outside the program; the next line sends the token from
                // X-Authorization-Token back as Authorization.
                client.UploadString(service + "Membership.svc/authenticate", "<AuthInfo><UserName>" + OnlineStandIns.User + "</UserName><Password>" + OnlineStandIns.Password + "</Password></AuthInfo>");
                client.Headers["Authorization"] = client.ResponseHeaders["X-Authorization-Token"];
                XElement alertInfo = XElement.Parse(client.DownloadString(alerts));
                // Element throws if the document has no Cameras element; the empty Quiet element
                // goes just ahead of it.
                alertInfo.Element("Cameras").AddBeforeSelf(new XElement("Quiet"));
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                // DisableFormatting writes the XML back without added whitespace.
                client.UploadString(alerts, alertInfo.ToString(SaveOptions.DisableFormatting));
            }
            // The load must still find the Porch camera past the unknown element.
            Assert.Equal(Porch, LoadEmailAlertPageCameras().Single().MacAddress);
        }

        /// <summary>
        /// The cameras of the e-mail alert page loaded from the program's models of the online data (internal), as
        /// G makes them.
        /// </summary>
        private static List<OnlineSiteCamera> LoadEmailAlertPageCameras()
        {
            // Passing true lets Activator use the models' non-public constructors; an unknown type
            // name makes GetType return null and creation throw.
            Func<string, object> model = name => Activator.CreateInstance(typeof(G).Assembly.GetType(name), true);
            // New model instances replace whatever G held, so each load reads the current service
            // data.
            G.AlertDomainModel = (IAlertModel)model("SyriRen.Werks.Alerts.AlertModel");
            G.ScheduleDomainModel = (IScheduleModel)model("SyriRen.Werks.Scheduler.ScheduleModel");
            G.SiteDomainModel = (ISiteModel)model("SyriRen.Werks.Site.SiteModel");
            using (EmailAlertSettingsViewModel page = new EmailAlertSettingsViewModel(new Fake<IEmailAlertPage>().Object))
            {
                Exception error = null;
                int loaded = 0;
                // Completion and failure come back through callbacks; Interlocked keeps the count
                // correct if the callback runs on another thread.
                page.LoadFromModelAsync(() => Interlocked.Increment(ref loaded), e => error = e);
                // Waits until the load completes once or reports an error; the asserts then tell
                // which.
                ProgramSetUp.WaitFor(() => loaded == 1 || error != null, Timeout);

                Assert.Null(error);
                // Copied into a list before the page is disposed at the end of the using block.
                return page.Cameras.ToList();
            }
        }

        [Fact]
        public void CameraAddedToTheSiteInTheClaimDialog_IsStillOnTheSiteAfterTheNextRefresh()
        {
            // A second camera that the test waits for discovery to find, distinct from Porch.
            const string FrontDoor = "00-1D-7E-10-00-01";
            // The site checks of the discovery (and their claim dialog) are held back: the test takes the
            // dialog's "Add to site" path itself.
            DormeRaManager.SetDeferSiteConfigurationCheck(true);
            // From here on the finally block stops discovery and clears the defer flag, whatever
            // the test outcome.
            DormeRaManager.Initialize();
            try
            {
                ProgramSetUp.WaitFor(() => DormeRaManager.Client.DeviceManager.FindDevice(FrontDoor) != null, Timeout);
                IMeldeToCamera camera = (IMeldeToCamera)DormeRaManager.Client.DeviceManager.FindDevice(FrontDoor);
                ISite site = m_manager.SiteManager.ActiveSite;
                m_manager.Enabled = true;
                m_manager.SiteManager.AddNewlyDiscoveredCameraToSite(site, camera.DeviceName, FrontDoor);
                // Calls the private static SetOnlineConfiguration by reflection and requires it to
                // return true.
                Assert.True((bool)typeof(DormeRaManager).GetMethod("SetOnlineConfiguration", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { camera, site }));

                using (ManualResetEventSlim refreshed = new ManualResetEventSlim())
                {
                    // Subscribed before the refresh starts, so a quick completion is not missed.
                    m_manager.SiteManager.RefreshedSites += (sender, e) => refreshed.Set();
                    m_manager.SiteManager.RefreshSiteListAsync();
                    // Wait returns false on timeout, which fails the test.
                    Assert.True(refreshed.Wait(Timeout));
                }
                // The claimed camera and the original Porch camera must both be on the refreshed
                // site.
                Assert.NotNull(m_manager.SiteManager.ActiveSite.SiteCameras.FindByMacAddress(FrontDoor));
                Assert.NotNull(m_manager.SiteManager.ActiveSite.SiteCameras.FindByMacAddress(Porch));
            }
            finally
            {
                // Stopped in this order so later tests in the collection start with discovery off
                // and site checks no longer deferred.
                DormeRaManager.Uninitialize();
                DormeRaManager.SetDeferSiteConfigurationCheck(false);
            }
        }
    }
}
