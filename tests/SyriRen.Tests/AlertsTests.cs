/*
 * Tests the alert settings AlertsManager keeps per site and per camera, its paid-product gate, the
 * self-closing notification window, the background checks' start rule, the SNTP client and the PC
 * clock check. The settings are static and live for the whole run, so each test uses its own
 * camera MAC and puts back any site value it changes. The class shares the "Program" collection,
 * so xUnit does not run it in parallel with the other classes of that collection. The time tests
 * answer the program's requests from sockets on local addresses, port 123.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SyriRen.Werks;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.RemoteViewing;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// Desktop alerts (AlertsManager's settings, the paid-product gate, the notification window), the
    /// background checks' queue, and the PC clock check against a time server.
    /// </summary>
    [Collection("Program")]
    public class AlertsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test; the ?? keeps
        /// the first RemoteViewingManager rather than making a new one each time.
        /// </summary>
        public AlertsTests()
        {
            CameraSetUp.Init();
            G.RemoteViewing = G.RemoteViewing ?? new RemoteViewingManager();
        }

        [Fact]
        public void AlertSettings_SavedInTheSettingsFile_AreRestored()
        {
            const string mac = "00-12-AB-0A-0B-01";
            // Switched off so the restore must bring back Unchecked, while the lines below set the
            // other fields the restore must also bring back.
            AlertsManager.EnableMotionDetectedNotification(mac, false);
            AlertTypeSettings motion = AlertsManager.CameraAlertSettings[mac][AlertType.MotionDetected];
            motion.ExtendedParameters[AlertTypeExtendedParameterName.MinimumMotion] = new AlertTypeTimeSpanParameterValue(TimeSpan.FromSeconds(7));
            motion.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.Alert];
            AlertTypeSettings found = AlertsManager.SiteAlertSettings[AlertType.NewCameraDiscovered];
            found.EnableRunAppAlert = true;
            found.ApplicationPath = @"C:\Tools\notify.exe";
            found.ApplicationArguments = "-n \"$(CameraName)\"";
            AlertsManager.SiteAlertSettings[AlertType.RemoteViewingReconnectionAfterDisconnection].EnableNotificationAlert = true;

            // The version header is written before the state because ReadVersion must consume it
            // before RestoreState reads, in the same order.
            StringBuilder file = new StringBuilder();
            using (StreamWriter sw = new StreamWriter(new MemoryStream()))
            {
                CPers.WriteVersion(sw);
                AlertsManager.SaveState(sw);
                sw.Flush();
                // The text is taken while the writer is still open, after Flush has pushed the
                // buffered characters into the stream.
                file.Append(Encoding.UTF8.GetString(((MemoryStream)sw.BaseStream).ToArray()));
            }
            // Each saved value is changed here, so the asserts below pass only if RestoreState
            // overwrites it.
            motion.EnableNotificationAlert = true;
            motion.ExtendedParameters.Clear();
            motion.Sound = null;
            found.ApplicationPath = found.ApplicationArguments = null;
            found.EnableRunAppAlert = false;
            using (StreamReader sr = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(file.ToString()))))
            {
                Assert.True(CPers.ReadVersion(sr));
                AlertsManager.RestoreState(sr);
            }

            Assert.Equal(CheckState.Unchecked, AlertsManager.IsMotionDetectedNotificationEnabled(mac));
            Assert.Equal(TimeSpan.FromSeconds(7), motion.GetExtendedParameterValue(AlertTypeExtendedParameterName.MinimumMotion, TimeSpan.Zero));
            // This test never set MaximumFrequency and the parameters were cleared above, so the
            // two minutes come from the saved or restored state.
            Assert.Equal(TimeSpan.FromMinutes(2), motion.GetExtendedParameterValue(AlertTypeExtendedParameterName.MaximumFrequency, TimeSpan.Zero));
            Assert.Equal("Alert", motion.Sound.Id);
            Assert.Equal(@"C:\Tools\notify.exe", found.ApplicationPath);
            Assert.Equal("-n \"$(CameraName)\"", found.ApplicationArguments);
            Assert.True(found.EnableRunAppAlert);
            // The connection alerts always start off.
            Assert.False(AlertsManager.SiteAlertSettings[AlertType.RemoteViewingReconnectionAfterDisconnection].EnableNotificationAlert);
        }

        [Fact]
        public void NotificationSwitches_ActOnTheirGroupAndShowMixedStates()
        {
            // The site is switched off before camera 02 is first queried, so the camera takes the
            // off value.
            AlertsManager.SiteAlertSettings[AlertType.MotionDetected].EnableNotificationAlert = false;
            // A camera first asked about takes the site's motion settings, later site changes not.
            Assert.Equal(CheckState.Unchecked, AlertsManager.IsMotionDetectedNotificationEnabled("00-12-AB-0A-0B-02"));
            // Switching the site on after that does not reach camera 02, but camera 03, first
            // queried now, is Checked.
            AlertsManager.SiteAlertSettings[AlertType.MotionDetected].EnableNotificationAlert = true;
            Assert.Equal(CheckState.Unchecked, AlertsManager.IsMotionDetectedNotificationEnabled("00-12-AB-0A-0B-02"));
            Assert.Equal(CheckState.Checked, AlertsManager.IsMotionDetectedNotificationEnabled("00-12-AB-0A-0B-03"));

            AlertsManager.EnableCameraDiscoveryNotification(true);
            Assert.Equal(CheckState.Checked, AlertsManager.IsCameraDiscoveryNotificationEnabled());
            // The discovery switch covers several alert types; turning off just this one leaves
            // the group mixed, reported as Indeterminate.
            AlertsManager.SiteAlertSettings[AlertType.ExistingCameraNotDetected].EnableNotificationAlert = false;
            Assert.Equal(CheckState.Indeterminate, AlertsManager.IsCameraDiscoveryNotificationEnabled());
            AlertsManager.EnableCameraDiscoveryNotification(false);
            Assert.Equal(CheckState.Unchecked, AlertsManager.IsCameraDiscoveryNotificationEnabled());
        }

        /// <summary>
        /// The camera copies the site's switch value but shares the same Sound object, which
        /// Assert.Same checks by reference.
        /// </summary>
        [Fact]
        public void CameraMotionSettings_TakeTheSitesSoundSwitchedOff()
        {
            AlertTypeSettings site = AlertsManager.SiteAlertSettings[AlertType.MotionDetected];
            site.EnableSoundAlert = false;
            try
            {
                AlertsManager.IsMotionDetectedNotificationEnabled("00-12-AB-0A-0B-05");
                AlertTypeSettings camera = AlertsManager.CameraAlertSettings["00-12-AB-0A-0B-05"][AlertType.MotionDetected];
                Assert.False(camera.EnableSoundAlert);
                Assert.Same(site.Sound, camera.Sound);
            }
            finally
            {
                // The site settings are static and outlive this test, so the sound switch is put
                // back even when an assert fails.
                site.EnableSoundAlert = true;
            }
        }

        /// <summary>
        /// Without the platinum product every desktop alert switch reads as off, and only
        /// MuteAllSounds = true is accepted; false throws.
        /// </summary>
        [Fact]
        public void DesktopAlerts_StayOffWithoutAPaidProduct()
        {
            Assert.False(G.RemoteViewing.IsPlatinum);
            Assert.False(AlertsManager.IsDesktopAlertsEnabled);
            Assert.True(AlertsManager.DisableAllNotificationWindows);
            Assert.True(AlertsManager.MuteAllSounds);
            Assert.True(AlertsManager.DisableAllApplicationAlerts);

            AlertsManager.MuteAllSounds = true;
            Assert.Throws<UnauthorizedAccessException>(() => AlertsManager.MuteAllSounds = false);
        }

        /// <summary>
        /// The window runs its own message loop on a new thread, as the alerts manager shows it;
        /// Join returns only once that loop ends, when the window closes.
        /// </summary>
        [Fact]
        public void NotificationWindow_ShowsItsTextAndClosesItselfAfterFiveSeconds()
        {
            NotificationWindowParameters parameters = new NotificationWindowParameters(
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.IndoorMotionDetected], null, "Motion detected", "Front Door", "at 10:00");
            // Shown as the alerts manager does, with a message loop of its own until it closes.
            NotificationWindow window = null;
            DateTime shown = DateTime.Now;
            Thread thread = new Thread(() =>
            {
                window = new NotificationWindow(parameters);
                Application.Run(window);
            });
            thread.Start();
            // Waits up to 5 s for the other thread to create and show the window.
            Assert.True(SpinWait.SpinUntil(() => window != null && window.Visible, 5000));
            Assert.Equal(parameters.NotificationBackground.BackgroundImageSize, window.BackgroundImage.Size);

            Assert.True(thread.Join(10000));
            Assert.True(window.IsDisposed);
            // The window closes itself about five seconds after it is shown, so the elapsed time
            // must lie between 4.5 and 10 seconds.
            Assert.InRange(DateTime.Now - shown, TimeSpan.FromSeconds(4.5), TimeSpan.FromSeconds(10));
        }

        [Fact]
        public void BackgroundCheck_RunsOnceAndHoldsTheQueueUntilDone()
        {
            int runs = 0;
            // TryStart runs the action once and returns true while bTestCompleted is false, which
            // holds the queue.
            CBackgroundErrorChecker.CTestState check = new CBackgroundErrorChecker.CTestState("Check", s => runs++);
            Assert.True(check.TryStart());
            // A second TryStart still returns true but does not run the action again, so runs
            // stays 1.
            Assert.True(check.TryStart());
            Assert.Equal(1, runs);
            check.bTestCompleted = true;
            Assert.False(check.TryStart());

            // A check whose third argument returns true is not run and does not hold the queue;
            // one that completes during its run returns false at once. So runs ends at 2: one from
            // the first check, one from "At once".
            Assert.False(new CBackgroundErrorChecker.CTestState("Not needed", s => runs++, s => true).TryStart());
            Assert.False(new CBackgroundErrorChecker.CTestState("At once", s => { runs++; s.bTestCompleted = true; }).TryStart());
            Assert.Equal(2, runs);
        }

        /// <summary>Answers one SNTP request with the given transmit time, or with a short packet.</summary>
        private static Task<byte[]> TimeServer(UdpClient server, DateTime transmitUtc, int length = 48)
        {
            // For a 48-byte reply the transmit timestamp goes at offset 40 as big-endian seconds
            // since 1900, and its fraction at offset 44 in units of 2^-32 s; any other length
            // sends that many zero bytes.
            return Task.Run(() =>
            {
                IPEndPoint from = null;
                byte[] request = server.Receive(ref from);
                byte[] reply = new byte[length];
                if (length == 48)
                {
                    double seconds = (transmitUtc - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                    // A 2024 time is about 3.9 billion seconds, above int.MaxValue, so the value
                    // goes through uint and is reinterpreted as int to keep its bits for
                    // HostToNetworkOrder.
                    BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)(uint)seconds)).CopyTo(reply, 40);
                    // For 250 ms the fraction is 0.25 × 2^32 = 1073741824.
                    BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)(uint)((seconds % 1) * 4294967296.0))).CopyTo(reply, 44);
                }
                server.Send(reply, reply.Length, from);
                return request;
            });
        }

        [Fact]
        public void TimeServer_AnswerGivesTheServersTime()
        {
            DateTime serverTime = new DateTime(2024, 2, 29, 12, 30, 15, 250, DateTimeKind.Utc);
            using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123)))
            {
                Task<byte[]> request = TimeServer(server, serverTime);
                NTPClient client = new NTPClient("127.0.0.1");
                client.Connect(false);

                // 0x1B is the SNTP client header byte: version 3, client mode.
                Assert.Equal(0x1B, request.Result[0]);
                // The client gives the transmit time in local time, so the UTC server time is
                // converted before comparing.
                Assert.Equal(serverTime.ToLocalTime(), client.TransmitTimestamp);

                // A 20-byte answer is too short to hold a timestamp, so Connect throws
                // InvalidDataException.
                TimeServer(server, serverTime, 20);
                Assert.Throws<InvalidDataException>(() => client.Connect(false));
                Assert.Throws<NotSupportedException>(() => client.Connect(true));
            }
        }

        [Fact]
        public void ClockCheck_ADeadFirstTimeServerAddsNothingToTheNextOnesError()
        {
            // The time servers of App.config (NtpServers), read again where System.Web took the configuration over.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RemoteAdapterWSTests).TypeHandle);
            using (new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 123)))
            using (new OnlineService.TimeServer(123))
            {
                NTPTimeChecker.PcTimeInfoEventArgs result = null;
                NTPTimeChecker checker = new NTPTimeChecker();
                checker.OnPcTimeInfoReady += (s, e) => result = e;
                checker.GetPcTimeInfo();
                // The result comes through an event raised asynchronously, so the test waits up to
                // 20 s for it.
                ProgramSetUp.WaitFor(() => result != null, 20000);

                // ServerNumber 2 means the second server answered, and the error within one second
                // shows the wait on the first server is not counted in its result.
                Assert.Equal(2, result.info.ServerNumber);
                Assert.InRange((result.info.dtLocalTime_PC - result.info.dtLocalTime_Nist).TotalSeconds, -1, 1);
            }
        }
    }
}
