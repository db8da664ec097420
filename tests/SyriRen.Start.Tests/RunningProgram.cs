using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Werks;
using Xunit;

namespace SyriRen.Start.Tests
{
    /// <summary>
    /// One run of the program, started as the runtime starts it (SyriRen.exe executed on an STA thread of this
    /// process, with the stand-ins beside it) and ended by its own exit. First the network the camera host simulates
    /// (CameraHost.xml: two DormeRa cameras, one seeing motion every few seconds) and the settings the program reads
    /// at start (Commander.ini as the program writes it: the first-run wizard done, no online account, a video
    /// folder) are written; both are put back afterwards. A hidden start (Settings, Startup: hidden) is the same
    /// run with StartUpHidden set, and a first start the same run without Commander.ini (the first-run wizard
    /// shows); the program is started once per test process, so each has a project of its own.
    /// </summary>
    public class RunningProgram : IDisposable
    {
        public const string FrontDoor = "00-1D-7E-10-00-01", BackYard = "00-1D-7E-10-00-02";

        private const string Network = "<CameraHost>"
            + "<Camera kind='DormeRa' name='Front Door' id='" + FrontDoor + "' address='127.0.0.2' productId='CalbeliaAlertCamera-700i' firmware='3.1.20' motionSeconds='5' recordSeconds='2' sdCardMB='64' />"
            + "<Camera kind='DormeRa' name='Back Yard' id='" + BackYard + "' address='127.0.0.3' productId='CalbeliaAlertCamera-700e' firmware='3.1.20' />"
            + "</CameraHost>";

        /// <summary>
        /// Commander.ini's first parts, an object with its settings each, in the order the program reads them.
        /// </summary>
        private static readonly string[] Settings =
        {
            "MainForm|LastSaveTime:2024-01-01T00:00:00.0000000+00:00|TimeZoneName:UTC|WinLoc_X:0|WinLoc_Y:0|WinWidth:1000|WinHeight:720"
            + "|ShowSystemShutdownWarning:False|ShowUserExitWarning:False|ShowCloseWarning:True|ShowStandbyWarning:False|ShowDiagnosticsTestWarning:True"
            + "|ShowCameraLocationWarning:True|DvssMode:LiveView|AutoRestartEnabled:False|AutoRestartTime:03:10|RecordingQueueDepth:2|StartUpHidden:False"
            + "|StartUpFullscreen:False|AdjustStreamResolution:True|EmailVideoFrameDelay:1500|TipOfTheDayMode:0|TipOfTheDayNextTip:0"
            + "|PreferredRenderer:VMR7-CustomAllocatorPresenter|NetworkConnectionType:HomePlug|FirstRunWizardComplete:True|PbRenderOverloadAction:KeyFrameOnly"
            + "|AlertArmExitDelay:5|AlertsManuallyArmedOnShutdown:False|Volume:0|DisplayNewVersionFeatures:False|IsLoginRequired:False",
            "CalbeliaAlertOnline|Enabled:False|ServiceConfigUrl:http://127.0.0.1:8780/services/config.svc|NoOnlineAccountMode:True|UserName:|Password:"
            + "|DeviceCredentialsUserName:|DeviceCredentialsPassword:",
            "OnlineSite|LastActiveSiteId:|LastActiveSiteName:|AutomaticallySelectLastActiveSite:False|SiteCount:0",
            "SetupCtrlForm|WinLoc_X:0|WinLoc_Y:0|Visible:False" + string.Concat(Enumerable.Repeat("|CustomColor:16777215", 16)) + "|AudioDisclaimerAccepted:False",
            "SetupCtrlForm_Aux|WinLoc_X:0|WinLoc_Y:0",
            "WindowMgr|SelectedLayoutStyle:OneImage|AllowSuspendLayout:False",
            "VideoFileManager|Enabled:True|DiskQuotaBytes:209715200|DayQuota:-1|RootVideoDirectory:",
        };

        /// <summary>
        /// The video folder the settings name.
        /// </summary>
        public readonly string VideoFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SyriRenTests", Guid.NewGuid().ToString("N"))).FullName;

        private readonly string m_networkFile = Path.Combine(Path.GetDirectoryName(typeof(RunningProgram).Assembly.Location), "CameraHost.xml");
        private readonly string m_settingsFile = Path.Combine(G.GetSettingsPerApplicationFolder(), "Commander.ini");
        private readonly string m_network;
        private readonly string[] m_settings;
        private readonly Thread m_main = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(typeof(MainStartup).Assembly.Location)) { IsBackground = true };

        public RunningProgram()
            : this(false)
        {
        }

        protected RunningProgram(bool startUpHidden, bool firstStart = false)
        {
            m_network = File.ReadAllText(m_networkFile);
            m_settings = File.Exists(m_settingsFile) ? File.ReadAllLines(m_settingsFile) : null;
            File.WriteAllText(m_networkFile, Network);
            if (firstStart)
            {
                File.Delete(m_settingsFile);
            }
            else
            {
                File.WriteAllText(m_settingsFile, "Version:3:4:10" + string.Concat(Settings.SelectMany(o => o.Split('|').Skip(1).Select(s => "\n" + o.Split('|')[0] + ":1:" + s))).Replace("StartUpHidden:False", "StartUpHidden:" + startUpHidden) + VideoFolder + "\n");
            }

            m_main.SetApartmentState(ApartmentState.STA);
            m_main.Start();
            try
            {
                Wait(() => G.MainForm != null && (firstStart ? G.MainForm.IsHandleCreated && SyriRen.Werks.FirstRunWizard.WizardForm.IsFirstRunWizardActive
                    : startUpHidden ? G.SystemTray.IsHandleCreated : G.MainForm.Visible), "the program did not start");
            }
            catch
            {
                Restore();
                throw;
            }
        }

        public static T OnUi<T>(Func<T> call)
        {
            return (T)G.MainForm.Invoke(call);
        }

        public static void Wait(Func<bool> condition, string failure, int seconds = 120)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, failure);
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Exits as the program does when its exit is chosen. CMainForm's Dispose, and so its finalizer, ends the
        /// process (Process.Kill), which would end the test run too, so the close that ends the shutdown is refused;
        /// the message loop ends with the tray form, and Main returns.
        /// </summary>
        public void Dispose()
        {
            try
            {
                GC.SuppressFinalize(G.MainForm);
                G.MainForm.FormClosing += (sender, e) => e.Cancel = true;
                G.MainForm.BeginInvoke(new MethodInvoker(G.SystemTray.ExitApplication));
                Assert.True(m_main.Join(TimeSpan.FromSeconds(60)), "the program did not exit");
            }
            finally
            {
                Restore();
            }
        }

        private void Restore()
        {
            File.WriteAllText(m_networkFile, m_network);
            Directory.Delete(VideoFolder, true);
            if (m_settings != null)
            {
                File.WriteAllLines(m_settingsFile, m_settings);
            }
            else
            {
                File.Delete(m_settingsFile);
            }
        }
    }
}
