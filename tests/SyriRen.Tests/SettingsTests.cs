using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SyriRen.Logging;
using SyriRen.UPnP.Authentication;
using SyriRen.Werks;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Settings.Pages;
using SyriRen.Werks.Site;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The smallest part of the program's globals (G) the settings, wizard, diagnostics and layout
    /// tests need: an event log, no splash screen, the camera password client, the online manager
    /// and a main form. The main form cannot be built in the test host (its constructor looks for the
    /// help file beside the entry assembly, which the host has none of), so an instance without its
    /// constructor stands in: only its plain members are used (ISynchronizeInvoke for
    /// ObservableObject's notifications, the network password setting).
    /// </summary>
    internal static class ProgramSetUp
    {
        public static void Init()
        {
            // Only the first call creates the main form; later calls keep it, since
            // ObservableObject holds on to the first main form it finds.
            if (G.MainForm == null)
            {
                // GetUninitializedObject allocates the form without running any constructor, so
                // every field keeps its default value.
                G.MainForm = (CMainForm)FormatterServices.GetUninitializedObject(typeof(CMainForm));
                // Keeps the garbage collector from running the finalizer that Component declares
                // on an object that was never constructed.
                GC.SuppressFinalize(G.MainForm);
            }
            // The ?? keeps an object from an earlier call, so each test's constructor reuses the
            // same log, camera client and online manager.
            G.WerksEventLog = G.WerksEventLog ?? new DebuggerLog();
            G.bWantSplashScreen = false;
            G.UPnPCameraClientAuthentication = G.UPnPCameraClientAuthentication ?? new ClientAuthentication();
            G.RemoteViewing = G.RemoteViewing ?? new RemoteViewingManager();
        }

        /// <summary>A text of the program's resources (the classes are internal).</summary>
        public static string Text(string resources, string key)
        {
            // Goes through a ResourceManager on the program's assembly because the generated
            // resource classes are internal. GetString uses the current UI culture.
            return new ResourceManager(resources, typeof(G).Assembly).GetString(key);
        }

        public static StreamReader Reader(string text)
        {
            // The reader takes over the memory stream holding the UTF-8 bytes.
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>Writes the version line and what save writes, as the main form's SaveState does.</summary>
        public static string Save(Action<StreamWriter> save)
        {
            var stream = new MemoryStream();
            using (var sw = new StreamWriter(stream))
            {
                // The version line is written first, as RestoreState expects when reading back.
                CPers.WriteVersion(sw);
                save(sw);
            }
            // Read only after the writer is disposed, so its buffer has been flushed; ToArray
            // still works on a closed MemoryStream. StreamWriter's default UTF-8 writes no byte
            // order mark, so the text starts with "Version:".
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>Reads the version line then hands the reader on, as the main form's RestoreState does.</summary>
        public static StreamReader Restore(string text, Action<StreamReader> restore)
        {
            StreamReader sr = Reader(text);
            // The version line must be accepted before the component reads its own lines.
            Assert.True(CPers.ReadVersion(sr));
            restore(sr);
            // Returned so callers can go on reading what follows the component's lines.
            return sr;
        }

        public static void WaitFor(Func<bool> condition, int timeout = 15000)
        {
            // Polls every 25 ms up to timeout milliseconds (600 polls for the default 15000), then
            // checks once more so a timeout fails the test.
            for (int i = 0; i < timeout / 25 && !condition(); i++)
            {
                Thread.Sleep(25);
            }
            Assert.True(condition());
        }
    }

    /// <summary>
    /// The tests touching the program's globals run one after another, on ProgramSetUp's globals set
    /// before the first of them (ObservableObject keeps the main form it first finds).
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramCollection.SetUp>
    {
        /// <summary>
        /// xUnit creates one instance of this for the collection before its first test and shares
        /// it among the collection's tests.
        /// </summary>
        public class SetUp
        {
            public SetUp()
            {
                ProgramSetUp.Init();
            }
        }
    }

    /// <summary>
    /// A stand-in for an interface the program takes: property values and event handlers are kept,
    /// "get_X" or a method name in Values gives a value (or a Func of the arguments), interface
    /// properties give stand-ins in turn, the rest gives defaults.
    /// </summary>
    internal class Fake<T> : RealProxy
    {
        /// <summary>
        /// Keys are the CLR method names: "get_X" for properties, any method name for methods, and
        /// the bare event name for the combined handlers that add_ and remove_ calls keep.
        /// </summary>
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Fake() : base(typeof(T))
        {
        }

        public T Object
        {
            // Each read returns a transparent proxy, and every call made on it reaches Invoke.
            get { return (T)GetTransparentProxy(); }
        }

        /// <summary>Raises an event the program subscribed to.</summary>
        public void Raise(string name, params object[] args)
        {
            object handlers;
            // An event with nothing subscribed, or whose last handler was removed, raises nothing.
            if (Values.TryGetValue(name, out handlers) && handlers != null)
            {
                ((Delegate)handlers).DynamicInvoke(args);
            }
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            object value = null;
            if (method.Name.StartsWith("set_"))
            {
                // A setter's value is its last argument; it is stored under the getter's key, so a
                // later get returns it.
                Values["get_" + method.Name.Substring(4)] = call.Args.Last();
            }
            else if (method.Name.StartsWith("add_") || method.Name.StartsWith("remove_"))
            {
                string name = method.Name.Substring(method.Name.IndexOf('_') + 1);
                Values.TryGetValue(name, out value);
                // Delegate.Combine and Remove maintain the handler list; removing the last handler
                // leaves null.
                Values[name] = method.Name[0] == 'a' ? Delegate.Combine((Delegate)value, (Delegate)call.Args[0]) : Delegate.Remove((Delegate)value, (Delegate)call.Args[0]);
                // Cleared because add and remove return nothing.
                value = null;
            }
            else if (Values.TryGetValue(method.Name, out value))
            {
                var func = value as Func<object[], object>;
                // A stored Func<object[], object> is called with the call's arguments each time,
                // so it can give a different answer per call, as the audio disclaimer test does
                // with a queue.
                value = func != null ? func(call.Args) : value;
            }
            else if (method.Name.StartsWith("get_") && method.ReturnType.IsInterface)
            {
                // An interface-typed property with no stored value gets a new Fake of that
                // interface, which is stored so that later reads return the same object.
                Values[method.Name] = value = ((RealProxy)Activator.CreateInstance(typeof(Fake<>).MakeGenericType(method.ReturnType))).GetTransparentProxy();
            }
            else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
            {
                // Value types return their default (0, false, an all-default struct); reference
                // types return null.
                value = Activator.CreateInstance(method.ReturnType);
            }
            // A void method returns null. The message carries no out arguments.
            return new ReturnMessage(method.ReturnType == typeof(void) ? null : value, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// A web server on this machine answering each request with the next queued text (null: 404).
    /// </summary>
    internal sealed class TinyServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        public readonly BlockingCollection<string> Responses = new BlockingCollection<string>();
        /// <summary>
        /// Incremented once per answered request and read by tests waiting for the server.
        /// </summary>
        public int Requests;

        public TinyServer()
        {
            // Port 0 lets the operating system choose a free loopback port; the probe is stopped
            // so the HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // HttpListener prefixes must end with "/".
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            new Thread(() =>
            {
                try
                {
                    // Runs until Dispose. Closing the listener makes GetContext throw, and
                    // CompleteAdding makes Take throw once the queue is empty; either ends the
                    // loop quietly.
                    while (true)
                    {
                        HttpListenerContext context = m_listener.GetContext();
                        // Blocks until a test queues an answer, so requests are answered in order
                        // with the next queued text.
                        string text = Responses.Take();
                        // A queued null gives a 404 with an empty body.
                        context.Response.StatusCode = text == null ? 404 : 200;
                        byte[] body = Encoding.UTF8.GetBytes(text ?? "");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                        // Counted after the response is closed, so a test sees the count only once
                        // the answer has been sent.
                        Interlocked.Increment(ref Requests);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            // CompleteAdding wakes a Take that is waiting on an empty queue.
            Responses.CompleteAdding();
            m_listener.Close();
        }
    }

    /// <summary>
    /// Settings kept in the persistence file (CPers), sites, the password, the settings dialog's
    /// presenter and pages, and the downloadable configuration files.
    /// </summary>
    [Collection("Program")]
    public class SettingsTests
    {
        /// <summary>
        /// Two fixed site ids, written into the sites block and expected back from it.
        /// </summary>
        internal const string Home = "5b0f4f39-6d1c-4a56-8c77-0c8f5b1d2e01";
        internal const string Cabin = "9e2b7d10-3a4f-4c6b-9d8e-7f1a2b3c4d02";

        public SettingsTests()
        {
            ProgramSetUp.Init();
        }

        private static SettingsPresenter NewPresenter(IMainForm mainForm)
        {
            // Everything except the main form is a Fake; the third argument is passed as null.
            return new SettingsPresenter(new Fake<ISettingsViewFactory>().Object, new Fake<ICameraCollection<CameraInfo>>().Object, null, mainForm, new Fake<ICameraManager>().Object);
        }

        internal static string SitesBlock(bool withName, bool withIgnoreLists, string lastActive = Home)
        {
            // The ignore lines belong to site 0 (Home) and come after its camera lines.
            string ignore = withIgnoreLists ? "OnlineSite:0:IgnoreCameraCount:1\nOnlineSiteCamera:0:Name:Neighbour\nOnlineSiteCamera:0:MacAddress:00-12-AB-00-00-09\n" : "";
            // Lines have the form Component:index:Key:Value and end with a lone "/". Site 0, Home,
            // has two cameras; site 1, Cabin, has none. The last active site name and the per-site
            // ignore counts are written only when asked for, to match older files.
            return "OnlineSite:1:LastActiveSiteId:" + lastActive + "\n" +
                   (withName ? "OnlineSite:1:LastActiveSiteName:Home\n" : "") +
                   "OnlineSite:1:AutomaticallySelectLastActiveSite:True\nOnlineSite:1:SiteCount:2\n" +
                   "OnlineSite:0:SiteId:" + Home + "\nOnlineSite:0:Name:Home\nOnlineSite:0:CameraCount:2\n" +
                   "OnlineSiteCamera:0:Name:Porch\nOnlineSiteCamera:0:MacAddress:00-12-AB-00-00-01\n" +
                   "OnlineSiteCamera:1:Name:Garage\nOnlineSiteCamera:1:MacAddress:00-12-AB-00-00-02\n" + ignore +
                   "OnlineSite:1:SiteId:" + Cabin + "\nOnlineSite:1:Name:Cabin\nOnlineSite:1:CameraCount:0\n" +
                   (withIgnoreLists ? "OnlineSite:1:IgnoreCameraCount:0\n" : "") + "/\n";
        }

        internal static SiteManager RestoredSites(string version, string block)
        {
            var sites = new SiteManager(null);
            // The "Next" line after the block checks that RestoreState reads exactly its own lines
            // and leaves the next component's line unread.
            ProgramSetUp.Restore("Version:" + version + "\n" + block + "Next:1:Line:1\n", sr =>
            {
                sites.RestoreState(sr);
                string p1, p2, p3, p4;
                Assert.True(CPers.GetParamsFromNextLine(sr, out p1, out p2, out p3, out p4));
                Assert.Equal("Next", p1);
            });
            return sites;
        }

        [Fact]
        public void SettingsPresenter_SavedStateIsReadBackAfterReload()
        {
            // The disclaimer answer is set through the interface the presenter implements.
            SettingsPresenter presenter = NewPresenter(new Fake<IMainForm>().Object);
            ((IAudioDisclaimer)presenter).Accepted = true;
            // A following component's line is appended so the restore below can show where the
            // presenter stops reading.
            string file = ProgramSetUp.Save(presenter.SaveState) + "Next:1:Line:1\n";
            // Save writes the version line first, then the presenter's lines, which begin with the
            // dialog's window position.
            Assert.StartsWith("Version:" + CPers.LatestVersionFileString + Environment.NewLine + "SetupCtrlForm:1:WinLoc_X:", file);

            SettingsPresenter reloaded = NewPresenter(new Fake<IMainForm>().Object);
            ProgramSetUp.Restore(file, sr =>
            {
                reloaded.RestoreState(sr);
                // Exactly its own lines are read: the next component's line comes next.
                string key, value;
                // The two-field overload gives the first field as the key, here "Next".
                Assert.True(CPers.GetParamsFromNextLine(sr, out key, out value));
                Assert.Equal("Next", key);
            });
            // The accepted answer must survive the save and reload.
            Assert.True(((IAudioDisclaimer)reloaded).Accepted);
        }

        [Fact]
        public void SettingsDialog_MotionPageOfACameraOpensWhenNoCameraIsListed()
        {
            // G.Password is replaced by a fresh one and put back in finally, so the other tests in
            // the collection see the earlier value.
            IPassword previous = G.Password;
            G.Password = new CPassword();
            try
            {
                var view = new Fake<ISettingsView>();
                // The view fake needs a control list and a null page; CreateView returns the view.
                view.Values["get_Controls"] = new System.Collections.ArrayList();
                view.Values["get_NullPage"] = new SettingsPage();
                var factory = new Fake<ISettingsViewFactory>();
                factory.Values["CreateView"] = view.Object;
                // A real, empty CameraCollection, so no camera is listed.
                var presenter = new SettingsPresenter(factory.Object, new CameraCollection<CameraInfo>(null, null, true, new Fake<ICameraManager>().Object), null, new Fake<IMainForm>().Object, new Fake<ICameraManager>().Object);
                // Asks for the motion page of camera 1.
                presenter.ShowDialog(SettingsPageId.Motion, 1);
                // The presenter's set of CurrentSectionItem on the view is stored by Fake under
                // "get_CurrentSectionItem"; its text must be the no-cameras message.
                Assert.Equal(ProgramSetUp.Text("SyriRen.Werks.Properties.Resources", "SetupControls_NoCamerasDetected"), ((SyriRen.Werks.Controls.AccordionSectionItem)view.Values["get_CurrentSectionItem"]).Text);
            }
            finally
            {
                G.Password = previous;
            }
        }

        [Fact]
        public void AudioDisclaimer_AskedUntilAcceptedThenRemembered()
        {
            var mainForm = new Fake<IMainForm>();
            // Three answers are queued, but only two should ever be asked for before the reset.
            var answers = new Queue<DialogResult>(new[] { DialogResult.No, DialogResult.Yes, DialogResult.No });
            // Each ShowModalMessageBox call takes the next queued answer.
            mainForm.Values["ShowModalMessageBox"] = (Func<object[], object>)(args => answers.Dequeue());
            IAudioDisclaimer disclaimer = NewPresenter(mainForm.Object);

            // First call asks and gets No; second asks and gets Yes; third does not ask, so one
            // answer remains.
            Assert.False(disclaimer.CanEnableAudio());
            Assert.True(disclaimer.CanEnableAudio());
            Assert.True(disclaimer.CanEnableAudio());
            Assert.Single(answers);

            ((SettingsPresenter)disclaimer).ResetAudioDisclaimer();
            // After the reset it asks again and takes the last answer, No.
            Assert.False(disclaimer.CanEnableAudio());
            Assert.Empty(answers);
        }

        [Fact]
        public void PersistenceLines_CommentsSkippedValueKeepsColonsVersionComparedPartByPart()
        {
            // Blank lines and lines starting with "/", "\" or ";" are expected to be skipped;
            // "03:10" stays whole because the line is split into at most four fields.
            using (StreamReader sr = ProgramSetUp.Reader("\n/ a note\n\\ another\n; and another\nMainForm:1:AutoRestartTime:03:10\n; trailing\n;\nMainForm:1:Short\nVersion:3:x:1\nSiteId:abc\nKey:\n"))
            {
                string p1, p2, p3, p4;
                Assert.True(CPers.GetParamsFromNextLine(sr, out p1, out p2, out p3, out p4));
                Assert.Equal(new[] { "MainForm", "1", "AutoRestartTime", "03:10" }, new[] { p1, p2, p3, p4 });
                // Too few fields: refused (the line is used up).
                Assert.False(CPers.GetParamsFromNextLine(sr, out p1, out p2, out p3, out p4));
                // "Version:3:x:1" is refused since x is not a number.
                Assert.False(CPers.ReadVersion(sr));
                // "SiteId:abc" is read as two fields.
                Assert.True(CPers.GetParamsFromNextLine(sr, out p1, out p2));
                Assert.Equal("abc", p2);
                // A key without a value is refused, as is the end of the file.
                Assert.False(CPers.GetParamsFromNextLine(sr, out p1, out p2));
                Assert.False(CPers.GetParamsFromNextLine(sr, out p1, out p2));
            }
            // Only a line whose key is Version is taken as the version.
            Assert.False(CPers.ReadVersion(ProgramSetUp.Reader("Revision:3:4:10\n")));

            Assert.True(CPers.ReadVersion(ProgramSetUp.Reader("Version:3:4:9\n")));
            // After 3:4:9 is read, the file version is 3.4.9.
            Assert.Equal(new Version(3, 4, 9), CPers.FileVersion);
            // Parts are compared in order, major first: 2.9.99 is older than 3.4.9 despite its
            // larger minor and build, so the result is 1 (file newer). -1 means the file is older
            // and 0 equal.
            Assert.Equal(1, CPers.CompareFileVersionToVersion(2, 9, 99));
            Assert.Equal(-1, CPers.CompareFileVersionToVersion(3, 5, 0));
            Assert.Equal(1, CPers.CompareFileVersionToVersion(3, 4, 8));
            Assert.Equal(0, CPers.CompareFileVersionToVersion(3, 4, 9));
            // The latest version is newer than 3.4.9.
            Assert.Equal(-1, CPers.CompareFileVersionToLatestVersion());
            // Writing moves the file version to the latest.
            ProgramSetUp.Save(sw => { });
            Assert.Equal(0, CPers.CompareFileVersionToLatestVersion());
            // The version read stays 3.4.9 and is tracked separately from the file version that
            // writing raised.
            Assert.Equal(-1, CPers.CompareReadFileVersionToVersion(3, 4, 10));
        }

        [Fact]
        public void Sites_SavedSitesCamerasAndIgnoredCamerasAreReadBack()
        {
            string block = SitesBlock(true, true);
            // Restored from a block written in the latest format, with the name and ignore lists.
            SiteManager sites = RestoredSites(CPers.LatestVersionFileString, block);

            Assert.Equal(new[] { "Home", "Cabin" }, sites.Sites.Select(s => s.SiteName));
            Assert.Equal(Home, sites.LastActiveSiteId);
            Assert.Equal("Home", sites.LastActiveSiteName);
            Assert.True(sites.AutomaticallySelectLastActiveSite);
            ISite home = sites.FindSiteByStringId(Home);
            // Cameras are numbered by their saved order.
            Assert.Equal(new[] { "Porch:1", "Garage:2" }, home.SiteCameras.Select(c => c.Name + ":" + c.Number));
            // Home's one ignored camera is the MAC address from the ignore lines.
            Assert.Equal("00-12-AB-00-00-09", home.SiteIgnoreCameras.Single().MacAddress);
            // Restoring records the last active site but makes no site active.
            Assert.Null(sites.ActiveSite);

            // Saving writes the same block back exactly; "\r" is removed because StreamWriter ends
            // lines with Environment.NewLine.
            Assert.Equal("Version:" + CPers.LatestVersionFileString + "\n" + block, ProgramSetUp.Save(sites.SaveState).Replace("\r", ""));
        }

        [Fact]
        public void OlderSettingsFiles_AreReadWithoutTheLinesAddedLater()
        {
            // 3.4.8: no last active site name; 3.4.2: no ignored cameras; before 3.3.4: no sites.
            SiteManager sites = RestoredSites("3:4:8", SitesBlock(false, true));
            // A 3.4.8 file has no name line, which leaves an empty string rather than null.
            Assert.Equal("", sites.LastActiveSiteName);
            Assert.True(sites.AutomaticallySelectLastActiveSite);
            // Ignore lines are still read at 3.4.8.
            Assert.Single(sites.FindSiteByStringId(Home).SiteIgnoreCameras);

            // A 3.4.2 block has no ignore lines, and the sites are still read.
            sites = RestoredSites("3:4:2", SitesBlock(false, false));
            Assert.Equal("Cabin", sites.FindSiteByStringId(Cabin).SiteName);
            Assert.Empty(sites.FindSiteByStringId(Home).SiteIgnoreCameras);

            // Before 3.3.4 no site lines are read, and the "Next" line still follows right away.
            Assert.Empty(RestoredSites("3:3:3", "").Sites);

            // The audio disclaimer answer is kept from 3.0.4 on.
            SettingsPresenter presenter = NewPresenter(new Fake<IMainForm>().Object);
            ((IAudioDisclaimer)presenter).Accepted = true;
            // The presenter's own version line is dropped so an older one can be put in its place.
            string file = string.Join("\n", ProgramSetUp.Save(presenter.SaveState).Split('\n').Skip(1));
            SettingsPresenter older = NewPresenter(new Fake<IMainForm>().Object);
            ProgramSetUp.Restore("Version:3:0:3\n" + file, older.RestoreState);
            // The answer is in the file but is not read for 3.0.3.
            Assert.False(((IAudioDisclaimer)older).Accepted);
        }

        [Fact]
        public void ActiveSite_OnlyListedSitesAndChangesRecordedAndAnnounced()
        {
            SiteManager sites = RestoredSites(CPers.LatestVersionFileString, SitesBlock(true, true));
            ISite home = sites.FindSiteByStringId(Home), cabin = sites.FindSiteByStringId(Cabin);
            int changes = 0;
            sites.ActiveSiteChanged += (s, e) => Interlocked.Increment(ref changes);

            // A site that is not in the list is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => sites.ActiveSite = new Site(Guid.NewGuid(), "Elsewhere"));
            Assert.Null(sites.FindSiteByStringId("not a site id"));

            // The listed instance is taken, whatever instance names the id.
            sites.ActiveSite = new Site(cabin.SiteId, "Other name");
            Assert.Same(cabin, sites.ActiveSite);
            // Setting the same site again is not a change; only one event is expected up to here.
            sites.ActiveSite = cabin;
            Assert.Equal(Cabin, sites.LastActiveSiteId);
            ProgramSetUp.WaitFor(() => changes == 1);

            sites.ActiveSite = null;
            // Clearing the active site clears both the last active id and name.
            Assert.Null(sites.LastActiveSiteId);
            Assert.Null(sites.LastActiveSiteName);
            sites.ActiveSite = cabin;
            sites.ActiveSite = home;
            Assert.Equal("Home", sites.LastActiveSiteName);
            Assert.Same(cabin, sites.PreviousActiveSite);
            // Four changes in all: Cabin, null, Cabin, Home.
            ProgramSetUp.WaitFor(() => changes == 4);

            // A camera found again goes to the one site it is added to, without a number yet.
            SiteCamera porch = sites.AddNewlyDiscoveredCameraToSite(cabin, "Porch", "00-12-AB-00-00-01");
            // int.MaxValue stands for a camera without a number yet.
            Assert.Equal(int.MaxValue, porch.Number);
            Assert.Same(porch, cabin.SiteCameras.FindByMacAddress("00-12-AB-00-00-01"));
            Assert.Null(home.SiteCameras.FindByMacAddress("00-12-AB-00-00-01"));
            // A lower-case copy of Garage's MAC finds nothing, so the lookup is expected to match
            // the address exactly.
            Assert.Null(home.SiteCameras.FindByMacAddress("00-12-ab-00-00-02"));
        }

        [Fact]
        public void SiteName_OneToFiftyCharactersAndChangeAnnouncedOnce()
        {
            var site = new Site(Guid.NewGuid(), "Home");
            // Guid.Empty gives an empty id string.
            Assert.Equal(string.Empty, new Site(Guid.Empty, "x").SiteIdString);
            int changes = 0;
            site.SiteNameChanged += (s, e) => Interlocked.Increment(ref changes);
            // Assert.Throws checks the exact type, so the setter must throw Exception itself.
            Assert.Throws<Exception>(() => site.SiteName = "");
            Assert.Throws<Exception>(() => site.SiteName = new string('a', 51));
            Assert.Throws<Exception>(() => site.SiteName = null);
            Assert.Equal("Home", site.SiteName);
            site.SiteName = new string('a', 50);
            // Setting the same name again is expected to announce nothing.
            site.SiteName = new string('a', 50);
            ProgramSetUp.WaitFor(() => changes == 1);
            // After the first event, waits briefly so a late second event would show before the
            // count is checked.
            Thread.Sleep(100);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ConfigurationFile_TakesTheNewestRevisionOfResourceLocalFileAndDownload()
        {
            // Bound to the prefix u below for XPath queries.
            const string ns = "urn:calbelia-com:calbelia-alert:configuration:urls";
            Func<string, string> document = revision => "<Urls xmlns=\"" + ns + "\"" + revision + "><Culture xml:lang=\"en-US\" /></Urls>";
            string local = Path.Combine(Path.GetTempPath(), "SettingsTests-" + Guid.NewGuid().ToString("N") + ".xml");
            // The local copy starts at revision 3.
            File.WriteAllText(local, document(" revision=\"3\""));
            using (var server = new TinyServer())
            {
                // Arguments: the namespace prefixes, the embedded resource name, the local file
                // path and the download URL.
                var config = new XmlConfigurationFile(new Dictionary<string, string> { { "u", ns } }, "SyriRen.Werks.Configuration.Urls.xml", local, server.Url + "Urls.xml");
                Func<string> revision = () => config.SelectSingleNode("/u:Urls/@revision")?.Value;
                int downloads = 0;
                config.NewRevisionDownloaded += (s, e) => Interlocked.Increment(ref downloads);
                // Short intervals so retries and refreshes happen well within WaitFor's 15
                // seconds.
                config.ChangeAutoDownloadFailedRetryInterval(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1), 1.5, 0.25);
                config.ChangeAutoDownloadSuccessRefreshInterval(TimeSpan.FromSeconds(1));
                try
                {
                    Assert.True(config.Load());
                    // Load takes the local file's revision 3 over the embedded one.
                    Assert.Equal("3", revision());
                    ProgramSetUp.WaitFor(() => downloads == 1);

                    // The local file replaced the embedded document. The first download fails and is
                    // tried again; a newer revision replaces the document and the local copy, an older
                    // one does not, one without a revision does.
                    server.Responses.Add(null);
                    server.Responses.Add(document(" revision=\"5\""));
                    // After the 404, the retry gets revision 5.
                    ProgramSetUp.WaitFor(() => downloads == 2);
                    Assert.Equal("5", revision());
                    // The newer revision is also written to the local file.
                    Assert.Contains("revision=\"5\"", File.ReadAllText(local));
                    server.Responses.Add(document(" revision=\"4\""));
                    server.Responses.Add(document(""));
                    // Four requests (404, 5, 4, no revision) but only three downloads counted:
                    // revision 4 is not taken.
                    ProgramSetUp.WaitFor(() => downloads == 3 && server.Requests == 4);
                    // The document without a revision replaced revision 5, so the attribute is
                    // gone.
                    Assert.Null(revision());
                }
                finally
                {
                    // Disposed in finally so downloading stops even when an assertion fails.
                    config.Dispose();
                    File.Delete(local);
                }
                // Dispose unloads the document.
                Assert.Null(config.DocumentElement);
            }

            // Without a local file (or with a broken one) the embedded revision stays.
            var embedded = new XmlConfigurationFile(null, "SyriRen.Werks.Configuration.Urls.xml", local);
            Assert.True(embedded.Load());
            // The embedded document's revision is 1.
            Assert.Equal("1", embedded.DocumentElement.GetAttribute("revision"));
            // A missing embedded resource makes Load return false.
            Assert.False(new XmlConfigurationFile(null, "No.Such.Resource.xml", local).Load());
        }

        [Fact]
        public void Password_DefaultOpensProtectedFunctionsAndBootingCamerasTakeIt()
        {
            var password = new CPassword();
            // A new password starts as the default.
            Assert.True(password.bPasswordIsDefault);
            // The default password opens a protected function such as Exit.
            Assert.Equal(CPassword.PwdAuthenticateResult.CorrectPwd, password.AuthenticatePassword("Exit", false));
            // Lengths 6 through 50 are valid; 5, 51 and null are not.
            Assert.Equal(new[] { false, true, true, false, false }, new[] { "12345", "123456", new string('x', 50), new string('x', 51), null }.Select(password.CheckForValidLength));

            // A camera still in its first boot knows only the default password.
            var camera = new ServerAuthentication();
            // The camera side starts out holding the default password.
            camera.StorePassword("DEFAULT_PASSWORD");
            // The authentication code is built from the camera's challenge, and the new password
            // is sent encrypted for transit.
            string code = password.GenerateAuthenticationCodeStringForDefaultPassword(camera.GenerateChallenge());
            camera.SetPassword(code, password.EncryptNewPasswordForTransitForDefaultPassword());
            // The camera now holds the user's password.
            Assert.True(camera.ComparePasswordToStoredPassword(password.GetUserPassword()));
        }

        [Fact]
        public void Password_OlderSettingsFileGivesThePasswordBackToTheCameraClient()
        {
            var password = new CPassword();
            password.SetUserPassword("s3cret-pw", true, SetPasswordModes.BeginDefaultPasswordDeviceSearch, true);
            Assert.False(password.bPasswordIsDefault);
            password.AccessControlObject.ProtectPlayback = true;
            // The file version is set to 3.0.5 so SaveState writes the password section.
            Assert.True(CPers.ReadVersion(ProgramSetUp.Reader("Version:3:0:5\n")));
            var stream = new MemoryStream();
            using (var sw = new StreamWriter(stream))
            {
                password.SaveState(sw);
            }
            string file = "Version:3:0:5\n" + Encoding.UTF8.GetString(stream.ToArray());
            // The password does not appear in the written text.
            Assert.DoesNotContain("s3cret", file);

            var restored = new CPassword();
            ProgramSetUp.Restore(file, restored.RestoreState);
            Assert.Equal("s3cret-pw", restored.GetUserPassword());
            // Restoring also hands the password to the global camera client authentication.
            Assert.True(G.UPnPCameraClientAuthentication.ComparePasswordToStoredPassword("s3cret-pw"));
            // Without a paid product the protections fall back to the minimal ones.
            Assert.False(restored.AccessControlObject.ProtectPlayback);
            // A private password is asked for, unless a sign-in period runs and the caller accepts it.
            restored.AccessControlObject.AutoAuthenticateTimer_Start();
            // While the sign-in period runs, Playback is accepted without asking because the
            // caller passes true.
            Assert.Equal(CPassword.PwdAuthenticateResult.CorrectPwd, restored.AuthenticatePassword("Playback", true));

            // From 3.0.6 on the section is neither written nor read.
            Assert.Equal("Version:" + CPers.LatestVersionFileString + "\n", ProgramSetUp.Save(password.SaveState).Replace("\r", ""));
        }

        [Fact]
        public void Password_ChangeCancelledBySubscriberIsReportedOnceAndKeepsThePassword()
        {
            var password = new CPassword();
            // Every change is cancelled.
            password.PasswordChanging += (s, e) => e.Cancel = true;
            var statuses = new ConcurrentQueue<CPassword.PasswordChangedEventArgs.Status>();
            password.PasswordChanged += (s, e) => statuses.Enqueue(e.ChangeStatus);

            password.SetUserPassword("new-secret", true, SetPasswordModes.SetOnlyDefaultPasswordDevices, true);
            // Success is fired, but exactly one Cancelled status must be reported.
            password.FirePasswordChangedEventAsync(CPassword.PasswordChangedEventArgs.Status.Success);
            ProgramSetUp.WaitFor(() => statuses.Count == 1);
            // Waits briefly so a late duplicate would show before Single is checked.
            Thread.Sleep(100);
            Assert.Equal(CPassword.PasswordChangedEventArgs.Status.Cancelled, statuses.Single());
            // The password stays the default, and no change is left in progress.
            Assert.True(password.bPasswordIsDefault);
            Assert.False(password.bPasswordChangeInProgress);
        }

        [Fact]
        public void AccessControl_DefaultsFloorNonPlatinumResetAndSignInExpiry()
        {
            var password = new CPassword();
            CPassword._AccessControlObject access = password.AccessControlObject;
            int changes = 0, expiries = 0;
            password.AccessControlChanged += (s, e) => Interlocked.Increment(ref changes);
            password.PasswordAuthorizationExpired += (s, e) => Interlocked.Increment(ref expiries);
            // By default only exit and file delete are protected.
            Assert.Equal(new[] { true, true, false, false, false, false, false },
                         new[] { access.ProtectExitCommandCenter, access.ProtectFileDelete, access.ProtectPlayback, access.ProtectSetupOptions, access.ProtectShowCommandCenter, access.ProtectArmDisarm, access.ProtectPanTiltZoom });

            access.PasswordAutoAuthenticatePeriod = TimeSpan.FromSeconds(30);
            // 30 seconds is raised to one minute.
            Assert.Equal(TimeSpan.FromMinutes(1), access.PasswordAutoAuthenticatePeriod);
            access.ProtectPlayback = true;
            access.ProtectPlayback = true;
            access.ProtectArmDisarm = true;
            // Turns playback and arm/disarm protection off and sets the period to ten minutes.
            access.SetToNonPlatinumValues();
            Assert.False(access.ProtectPlayback || access.ProtectArmDisarm);
            Assert.Equal(TimeSpan.FromMinutes(10), access.PasswordAutoAuthenticatePeriod);
            // Exactly four AccessControlChanged events must come from these settings and the
            // reset, and no more may arrive during the timer steps.
            ProgramSetUp.WaitFor(() => changes == 4);

            // A reset when the timer is not running does not start it.
            access.AutoAuthenticateTimer_ResetTimerIfActive();
            Assert.False(access.bAutoAthenticateActive);
            access.AutoAuthenticateTimer_Start();
            Assert.True(access.bAutoAthenticateActive);
            access.AutoAuthenticateTimer_Stop();
            // A second Stop adds no expiry; exactly one is expected.
            access.AutoAuthenticateTimer_Stop();
            Assert.False(access.bAutoAthenticateActive);
            ProgramSetUp.WaitFor(() => expiries == 1);
            Thread.Sleep(100);
            Assert.Equal(1, expiries);
            Assert.Equal(4, changes);
        }

        [Fact]
        public void EditAccountConfirmation_RefusesBlankAndWrongPasswordsAndClearsTheErrorOnEdit()
        {
            // The password is set on the global online manager that the view model checks against.
            G.RemoteViewing.Password = "s3cret-pass";
            var confirmation = new EditAccountConfirmationViewModel(G.RemoteViewing);
            // Validating with no password entered gives the no-password message.
            confirmation.Validate();
            Assert.Equal(ProgramSetUp.Text("SyriRen.Werks.Properties.Resources", "Message_NoPassword"), confirmation.ErrorMessage);
            confirmation.Password = "wrong";
            // Editing the password clears the error.
            Assert.False(confirmation.HasErrorMessage);
            confirmation.Validate();
            Assert.True(confirmation.HasErrorMessage);
            confirmation.Password = "s3cret-pass";
            confirmation.Validate();
            Assert.False(confirmation.HasErrorMessage);
        }

        [Fact]
        public void SettingsPage_LoadsInTheBackgroundAndSavesOnlyChanges()
        {
            // A plain settings page.
            var page = new NullViewModel();
            int loaded = 0;
            // The first callback runs on a successful load, the second on an error.
            page.LoadFromModelAsync(() => Interlocked.Increment(ref loaded), e => { });
            ProgramSetUp.WaitFor(() => page.IsLoaded && loaded == 1);
            // After loading, the page is neither busy nor dirty.
            Assert.False(page.IsBusy || page.IsDirty);

            // Nothing changed: no save is started (its callbacks would be called without a check).
            page.SaveToModelAsync(null, null);
            Assert.False(page.IsBusy);
            // Reset clears the loaded state.
            page.Reset();
            Assert.False(page.IsLoaded);
        }
    }
}
