/*
 * Tests the program's diagnostics code after ProgramSetUp.Init has prepared the globals for each
 * test. The areas covered are the support package zip built from the summaries and both event log
 * files, one summary shared by several connected clients, the test warning dialog's countdown, the
 * bandwidth test, firewall data loading, scanning and downloading, and the update reminders in the
 * settings file. UI work is posted with UiThread.Post while the test thread polls with
 * ProgramSetUp.WaitFor. Tests that replace a static global, such as G.WerksEventLog, G.CameraMgr,
 * the firewall data URL, the UI culture or the local FirewallData.xml, put it back in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using OnlineService;
using SyriRen.Logging;
using SyriRen.Werks;
using SyriRen.Werks.Diagnostics;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// Diagnostics: the summary document, the support package's zip, the firewall data and the
    /// update reminders kept in the settings file.
    /// </summary>
    [Collection("Program")]
    public class DiagnosticsTests
    {
        /// <summary>
        /// This is the resource set the diagnostics texts are looked up in. Expected strings are
        /// read through ProgramSetUp.Text, so the checks follow the resources instead of fixed
        /// wording.
        /// </summary>
        private const string Diagnostics = "SyriRen.Werks.Diagnostics.DiagnosticsResources";
        private static readonly CultureInfo English = new CultureInfo("en-US"), German = new CultureInfo("de-DE");

        public DiagnosticsTests()
        {
            ProgramSetUp.Init();
        }

        /// <summary>
        /// Each call makes a new folder under the temp path, and its GUID name keeps the files of
        /// separate tests apart.
        /// </summary>
        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DiagnosticsTests", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Reads every zip entry as text into a map from name to content. Dictionary.Add throws on
        /// a repeated name, so a duplicate entry fails the test.
        /// </summary>
        private static Dictionary<string, string> Entries(byte[] zip)
        {
            var entries = new Dictionary<string, string>();
            using (var file = new ZipFile(new MemoryStream(zip)))
            {
                foreach (ZipEntry entry in file)
                {
                    entries.Add(entry.Name, new StreamReader(file.GetInputStream(entry)).ReadToEnd());
                }
            }
            return entries;
        }

        [Fact]
        public void SupportPackage_ZipsTheSummaryOfEachLanguageAndBothEventLogFiles()
        {
            string folder = NewFolder();
            var settings = new FileLogSettingsItem();
            var locations = new LogLocationDictionary();
            // The AssemblyPath location is replaced by the new folder before CalculateFullPath, so
            // both log files are written there.
            locations.Remove("AssemblyPath");
            locations.Add("AssemblyPath", folder);
            settings.CalculateFullPath(locations);
            var log = new FileLog("Commander Event Log", settings, null);
            log.Open();
            log.Write(LogLevel.Error, "camera 3 lost");
            log.Flush();
            // The secondary file gets its own known text, so the zip can be checked to hold it as
            // Log 2.txt.
            File.WriteAllText(log.FileNameSecondary, "older entries");
            ILog eventLog = G.WerksEventLog;
            // This test connects as the summary's client with two languages, so one summary file
            // is expected for each.
            DiagnosticsSummary summaryForm = DiagnosticsSummary.Connect(this, new List<CultureInfo> { English, German });
            var zip = new MemoryStream();
            try
            {
                // The page zips the files of G.WerksEventLog, so the test's log is put there, and
                // the saved log is restored in finally.
                G.WerksEventLog = log;
                using (var page = new SendDiagnosticsGeneratePage(null, null))
                using (var s = new ZipOutputStream(zip) { IsStreamOwner = false })
                {
                    // Reading Handle creates the page's window before its methods run.
                    Assert.NotEqual(IntPtr.Zero, page.Handle);
                    Assert.True(page.CreateAndZipSummaryInfo(s, 25, 40, 100));
                    page.ZipLogFiles(s, 60, 80, 100);
                    // Finish writes the end of the zip. IsStreamOwner set to false means disposing
                    // the ZipOutputStream leaves the MemoryStream open for ToArray below.
                    s.Finish();
                }
            }
            finally
            {
                G.WerksEventLog = eventLog;
                DiagnosticsSummary.Disconnect(this);
                log.Dispose();
            }

            Dictionary<string, string> entries = Entries(zip.ToArray());
            // The names are sorted ordinally, so the zip's own order does not matter. Log 2.txt
            // sorts before Log.txt because a space comes before a dot.
            Assert.Equal(new[] { "Commander Diagnostics Summary (de-DE).xml", "Commander Diagnostics Summary (en-US).xml", "Log 2.txt", "Log.txt" },
                         entries.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Contains("camera 3 lost", entries["Log.txt"]);
            Assert.Equal("older entries", entries["Log 2.txt"]);
            Assert.Contains("urn:calbelia-com:calbelia-alert:diagnostics:summary", entries["Commander Diagnostics Summary (de-DE).xml"]);
        }

        [Fact]
        public void Summary_FirstClientChoosesTheLanguagesLastOneClearsAndApplicationIsDescribed()
        {
            object first = new object(), second = new object();
            string file = Path.Combine(NewFolder(), "summary.xml");
            // The first client's languages become the summary's. A second Connect returns the same
            // object and leaves its German list unused.
            DiagnosticsSummary summary = DiagnosticsSummary.Connect(first, new List<CultureInfo> { English });
            try
            {
                Assert.Same(summary, DiagnosticsSummary.Connect(second, new List<CultureInfo> { German }));
                Assert.Equal(new[] { English }, summary.Cultures);

                // UpdateValues fills the summary documents before they are queried.
                summary.UpdateValues();
                var ns = new XmlNamespaceManager(new NameTable());
                ns.AddNamespace("d", "urn:calbelia-com:calbelia-alert:diagnostics:summary");
                // Category names are localised resource texts, so the XPath is built from the
                // resources under the summary namespace prefix d.
                XmlElement application = (XmlElement)summary.SummaryDocument(English).SelectSingleNode("/d:Diagnostics/d:Category[@name='" + ProgramSetUp.Text(Diagnostics, "DiagnosticsSummary_Application") + "']", ns);
                Assert.Equal(G.GetInstanceIdString(), application.GetAttribute("instanceId"));
                Assert.Equal(typeof(G).Assembly.GetName().Version.ToString(3), ((XmlElement)application.SelectSingleNode("d:Category[@name='" + ProgramSetUp.Text(Diagnostics, "DiagnosticsSummary_Application_Version") + "']", ns)).GetAttribute("value"));
                summary.SaveToFile(file, English);
                Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", File.ReadAllText(file));
                // The saved file must parse back to the same root element as the document in
                // memory.
                Assert.Equal(summary.SummaryDocument(English).DocumentElement.OuterXml, new XmlDocument { InnerXml = File.ReadAllText(file) }.DocumentElement.OuterXml);

                // Disconnecting the second client leaves one language. Disconnecting the last
                // client empties the list, so the next Connect chooses its languages afresh.
                DiagnosticsSummary.Disconnect(second);
                Assert.Single(summary.Cultures);
            }
            finally
            {
                DiagnosticsSummary.Disconnect(first);
            }
            Assert.Empty(summary.Cultures);
            DiagnosticsSummary again = DiagnosticsSummary.Connect(first, new List<CultureInfo> { German });
            Assert.Equal(new[] { German }, again.Cultures);
            DiagnosticsSummary.Disconnect(first);
        }

        [Fact]
        public void TestWarning_ClosingByItsCountdownLeavesTheFormBelowEnabled()
        {
            Form below = null;
            DialogResult result = DialogResult.None;
            UiThread.Post(() =>
            {
                below = new Form();
                below.Show();
                bool doNotShowAgain = false;
                // The dialog is shown over a visible owner form on the UI thread, and result stays
                // None until the call returns.
                result = CDoNotShowAgainDialog.CreateAndShowDialog(below, System.Drawing.SystemIcons.Information,
                    ProgramSetUp.Text(Diagnostics, "DiagnosticsSummaryForm_MessageBoxTitle"),
                    ProgramSetUp.Text(Diagnostics, "DiagnosticsSummaryForm_VideoDisabledTemporarilyWarning"),
                    true, ref doNotShowAgain, true, 1, true, null);
            });
            // The dialog is never clicked, so it can only return through its countdown, as
            // AutoCloseTimeout confirms.
            ProgramSetUp.WaitFor(() => result != DialogResult.None);
            try
            {
                Assert.True(CDoNotShowAgainDialog.AutoCloseTimeout);
                Assert.True(below.Enabled);
            }
            finally
            {
                // The owner form is disposed on the UI thread that made it.
                UiThread.Post(below.Dispose);
            }
        }

        [Fact]
        public void SupportPackage_AZipThatCannotBeWrittenEndsShowingCancelled()
        {
            var info = new SendDiagnosticsWizardInfo();
            // The removed folder subfolder is never created, so writing the zip fails.
            info.ZipFileName = Path.Combine(NewFolder(), "removed folder", "support.zip");
            SendDiagnosticsGeneratePage page = null;
            UiThread.Post(() =>
            {
                var created = new SendDiagnosticsGeneratePage(null, info);
                Assert.NotEqual(IntPtr.Zero, created.Handle);
                // OnSetActive starts the page's work, and the page is published to the test thread
                // only after that.
                created.OnSetActive();
                page = created;
            });
            ProgramSetUp.WaitFor(() => page != null);
            // The private status label is found by its control name.
            Control status = page.Controls.Find("m_Label_StatusText", true).Single();
            // The failed write must end on the localised Cancelled status text.
            ProgramSetUp.WaitFor(() => status.Text == ProgramSetUp.Text(Diagnostics, "DiagnosticsSummaryForm_Status_Cancelled"));
            UiThread.Post(page.Dispose);
        }

        [Fact]
        public void BandwidthTest_ACycleWhereNoCameraTakesTheTestModeEndsTheRun()
        {
            CameraSetUp.Init();
            CCameraMgr cameras = G.CameraMgr;
            // The camera manager is swapped for an empty one, so only the camera below takes part,
            // and the original is put back in finally.
            G.CameraMgr = new CCameraMgr();
            BandwidthTestForm form = null;
            try
            {
                // A detected UPnP camera whose device does not answer, so its test mode cannot be switched on.
                CCamera camera = G.CameraMgr.GetOrAddCamera("00-1D-7E-10-00-03");
                camera.DeviceUDN = "uuid:CameraHost-000000000000";
                // The discovery state is set directly, so the form counts the camera without any
                // discovery taking place.
                camera.DiscoveryState = CCamera.DiscovState.DetectedAndReady;
                bool clicked = false;
                UiThread.Post(() =>
                {
                    var created = new BandwidthTestForm();
                    created.Show();
                    form = created;
                    ((Button)form.Controls.Find("m_Button_StartSimultaneous", true).Single()).PerformClick();
                    clicked = true;
                });
                ProgramSetUp.WaitFor(() => clicked);
                Control individual = form.Controls.Find("m_button_Run_Individual", true).Single();
                Control together = form.Controls.Find("m_Button_StartSimultaneous", true).Single();
                // The run has ended once both start buttons are enabled again and the camera's
                // live video is back on.
                ProgramSetUp.WaitFor(() => individual.Enabled && together.Enabled && camera.bEnabled_Live);
            }
            finally
            {
                // form stays null if the posted UI work never got as far as creating it.
                if (form != null)
                {
                    UiThread.Post(form.Close);
                    // The test waits until the form is disposed before the original camera manager
                    // is put back.
                    ProgramSetUp.WaitFor(() => form.IsDisposed);
                }
                G.CameraMgr = cameras;
            }
        }

        [Fact]
        public void FirewallData_LanguageSectionChosenAndItsFirewallsFoundAmongRunningPrograms()
        {
            // The test process's own name, upper-cased, is used as a ServiceName, so a scan finds
            // that program running.
            string running = Process.GetCurrentProcess().ProcessName.ToUpperInvariant();
            string local = Path.Combine(G.GetSettingsPerApplicationFolder(), "FirewallData.xml");
            // The en-US section lists the running program with a known help id and one absent
            // program. The de section lists the running program with an unknown help id and an LSP
            // entry.
            File.WriteAllText(local, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FirewallData revision=\"7\">" +
                "<Language xml:lang=\"en-US\"><Firewall ServiceName=\"" + running + "\" ProgramName=\"English wall\" HelpId=\"HID_Firewall_Norton\" /><Firewall ServiceName=\"no-such-program\" ProgramName=\"Absent\" /></Language>" +
                "<Language xml:lang=\"de\"><Firewall ServiceName=\"" + running + "\" ProgramName=\"German wall\" HelpId=\"NoSuchHelp\" /><LSP FileName=\"" + running + "\" ProgramName=\"Filter\" /></Language>" +
                "</FirewallData>");
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
            Func<string, List<CFirewallTest.BlockerInfo>> found = culture =>
            {
                // LoadFirewallData chooses its section by the thread's UI culture, so each call
                // sets the culture first.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                using (var test = new CFirewallTest())
                {
                    test.LoadFirewallData();
                    return test.FwTestResults.m_BlockerInfo;
                }
            };
            try
            {
                // de-AT falls back to its parent's section, fr-FR to US English.
                CFirewallTest.BlockerInfo german = found("de-AT").Single();
                Assert.Equal("German wall", german.BlockerProgramName);
                // An unknown help id comes back as HID_Firewall_Basics.
                Assert.Equal(CMainForm.HelpIds.HID_Firewall_Basics, german.BlockerHelpId);
                CFirewallTest.BlockerInfo english = found("fr-FR").Single();
                Assert.Equal("English wall", english.BlockerProgramName);
                Assert.Equal(CMainForm.HelpIds.HID_Firewall_Norton, english.BlockerHelpId);
            }
            finally
            {
                // The culture and the local file are restored even on failure, and with the file
                // gone the call below reads the embedded data.
                Thread.CurrentThread.CurrentUICulture = ui;
                File.Delete(local);
            }
            // Without a local file the embedded data (no firewalls) is used.
            Assert.Empty(found("en-US"));
            // found has changed the culture again, which is why it is restored a second time.
            Thread.CurrentThread.CurrentUICulture = ui;
        }

        [Fact]
        public void FirewallScan_GoesPastProgramsThatEndWhileTheRunningProgramsAreRead()
        {
            // The shell loop keeps starting and ending short-lived processes, so some end between
            // the scan reading the process list and looking at each entry.
            using (Process churn = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"while :; do /bin/true; done\"") { UseShellExecute = false }))
            using (var test = new CFirewallTest())
            {
                try
                {
                    // Two hundred scans make it likely to hit such a process, and the test passes
                    // as long as no scan throws.
                    for (int i = 0; i < 200; i++)
                    {
                        test.ScanForDetectedBlockers();
                    }
                }
                finally
                {
                    // The loop's shell is killed in finally so that it does not outlive the test.
                    churn.Kill();
                }
            }
        }

        [Fact]
        public void FirewallData_DownloadedOnlyWhenTheWebRevisionIsNewer()
        {
            string local = Path.Combine(G.GetSettingsPerApplicationFolder(), "FirewallData.xml");
            // Builds a minimal data file with the given revision and an empty en-US section.
            Func<int, string> data = revision => "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FirewallData revision=\"" + revision + "\"><Language xml:lang=\"en-US\" /></FirewallData>";
            string url = CFirewallTest.s_strFirewallDataUrl;
            try
            {
                using (var server = new TinyServer())
                {
                    CFirewallTest.s_strFirewallDataUrl = server.Url + "FirewallData.xml";
                    File.WriteAllText(local, data(7));
                    // The local file has revision 7 and the served file revision 6, so the check
                    // must keep the local file unchanged.
                    server.Responses.Add(data(6));
                    CFirewallTest.CheckWebForRevisedFirewallData();
                    Assert.Equal(data(7), File.ReadAllText(local));

                    // Revision 8 is queued twice, because this check makes two requests where the
                    // first check made one, giving three requests in all.
                    server.Responses.Add(data(8));
                    server.Responses.Add(data(8));
                    CFirewallTest.CheckWebForRevisedFirewallData();
                    Assert.Equal(data(8), File.ReadAllText(local));
                    // The replaced revision 7 file is kept beside the new one with _old appended
                    // to its name.
                    Assert.Equal(data(7), File.ReadAllText(local + "_old"));
                    ProgramSetUp.WaitFor(() => server.Requests == 3);
                }
            }
            finally
            {
                CFirewallTest.s_strFirewallDataUrl = url;
                File.Delete(local);
                File.Delete(local + "_old");
            }
        }

        [Fact]
        public void FirewallData_ARevisionRaisedAtTheOnlineServiceIsDownloadedAndItsListRead()
        {
            string local = Path.Combine(G.GetSettingsPerApplicationFolder(), "FirewallData.xml");
            string content = NewFolder();
            // The served file has revision 9 and lists a firewall and an LSP that do not run,
            // while the local file has revision 1.
            File.WriteAllText(Path.Combine(content, "FirewallData.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!-- the service's file -->\n<FirewallData revision=\"9\">" +
                "<Language xml:lang=\"en-US\"><Firewall ServiceName=\"no-such-program\" ProgramName=\"Wall\" /><LSP FileName=\"no-such-filter\" ProgramName=\"Filter\" /></Language></FirewallData>");
            File.WriteAllText(local, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FirewallData revision=\"1\"><Language xml:lang=\"en-US\" /></FirewallData>");
            string url = CFirewallTest.s_strFirewallDataUrl;
            ILog eventLog = G.WerksEventLog;
            var log = new Fake<ILog>();
            var lines = new List<string>();
            // The fake log's Write collects its last argument, the message text, into lines.
            log.Values["Write"] = (Func<object[], object>)(args => { lines.Add((string)args.Last()); return null; });
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Port 0 lets the system choose a free port, and the listener is stopped at once
                // so OnlineServer can bind to that port.
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                using (var service = new OnlineServer(port) { ContentFolder = content })
                {
                    CFirewallTest.s_strFirewallDataUrl = service.Prefix + "content/FirewallData.xml";
                    G.WerksEventLog = log.Object;
                    // The en-US culture selects the en-US section, whose item count is checked
                    // below.
                    Thread.CurrentThread.CurrentUICulture = English;
                    CFirewallTest.CheckWebForRevisedFirewallData();
                    using (var test = new CFirewallTest())
                    {
                        test.LoadFirewallData();
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = ui;
                G.WerksEventLog = eventLog;
                CFirewallTest.s_strFirewallDataUrl = url;
                File.Delete(local);
                File.Delete(local + "_old");
            }
            Assert.Contains("Downloaded new firewall data file ver 9 replacing ver 1", lines);
            // The count of 2 covers both the Firewall and the LSP entry, even though neither one
            // is running.
            Assert.EndsWith("revision 9, language en-US, items in list 2", lines.Last());
        }

        [Fact]
        public void UpdateReminders_KeptInTheSettingsFileWithBadTimesSkipped()
        {
            // The data starts with an older Version line. RestoreState must leave the following
            // Next line unread, so it is still the next line after the call.
            ProgramSetUp.Restore("Version:2:0:5\nNext:1:Line:1\n", sr =>
            {
                WerksUpdates.RestoreState(sr);
                Assert.StartsWith("Next", sr.ReadLine());
            });
            // This section holds a count of 3, one reminder, one entry whose time cannot be read,
            // one valid entry, and the / that ends the section. The reader must stop after /, so
            // Next is the next line read.
            ProgramSetUp.Restore("Version:3:4:10\nUpdateService:1:UpdateNextDisplayTimeCount:3\nUpdateService:1:Commander 3.5:2024-05-01T10:00:00\n" +
                                 "UpdateService:2:Firmware:not a time\nUpdateService:3:Firmware:2024-06-02T08:30:00\n/\nNext:1:Line:1\n", sr =>
            {
                WerksUpdates.RestoreState(sr);
                string p1, p2;
                Assert.True(CPers.GetParamsFromNextLine(sr, out p1, out p2));
                Assert.Equal("Next", p1);
            });
            // The save writes the latest file version and a count of 2 where 3 was read. The
            // unreadable entry is dropped and the valid Firmware entry is renumbered 2. Removing
            // \r makes the comparison independent of line endings.
            Assert.Equal("Version:" + CPers.LatestVersionFileString + "\nUpdateService:1:UpdateNextDisplayTimeCount:2\nUpdateService:1:Commander 3.5:2024-05-01T10:00:00\nUpdateService:2:Firmware:2024-06-02T08:30:00\n/\n",
                         ProgramSetUp.Save(WerksUpdates.SaveState).Replace("\r", ""));
        }
    }
}
