using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SyriRen.Werks;
using Xunit;

namespace SyriRen.Start.Tests
{
    /// <summary>
    /// The main window's playback mode, the tray icon and the playback image menu of the started program (issues 25
    /// and 27).
    /// </summary>
    public partial class StartTests
    {
        private static void InPlayback(Action test)
        {
            RunningProgram.OnUi(() => G.MainForm.DvssMode = DvssModes.Search);
            try
            {
                test();
            }
            finally
            {
                RunningProgram.OnUi(() => G.MainForm.DvssMode = DvssModes.LiveView);
            }
        }

        [Fact]
        public void Playback_ShowsTheTimeLineInItsPanelWithTheRecordedSegments()
        {
            CCamera camera = DetectedCamera(RunningProgram.FrontDoor);
            RunningProgram.Wait(() => camera.VideoSegments.Count > 0, "no recording was archived");
            InPlayback(() =>
            {
                RunningProgram.Wait(() => RunningProgram.OnUi(() => G.TimeLine.Visible
                                                                     && G.TimeLine.GetVisibleVideoSegmentsForCameraTimeLine(camera.s8CameraNumber - 1).Count > 0),
                                    "the time line shows no recording");
                Assert.Equal(RunningProgram.OnUi(() => G.TimeLine.Parent.PointToScreen(G.TimeLine.Location)),
                             RunningProgram.OnUi(() => G.TimeLine.PointToScreen(Point.Empty)));
            });
        }

        [Fact]
        public void Playback_DatePickedInTheCalendar_MovesPlaybackToThatDay()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            InPlayback(() =>
            {
                RunningProgram.OnUi(() => { G.MainForm.PlaybackController.SetCalendarDate(day, true); return true; });
                Assert.Equal(day, DateTime.FromFileTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime).Date);
            });
        }

        /// <summary>
        /// A left click on the icon opens its menu once the clicks have settled; the test closes it as a click
        /// elsewhere would.
        /// </summary>
        [Fact]
        public void TrayIcon_ShowsAndALeftClickOpensItsMenu()
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            NotifyIcon icon = (NotifyIcon)typeof(CSystemTray).GetField("m_NotifyIcon", Private).GetValue(G.SystemTray);
            Assert.True(RunningProgram.OnUi(() => icon.Visible));

            bool opened = false;
            EventHandler popup = (sender, e) =>
            {
                opened = true;
                G.SystemTray.BeginInvoke(new MethodInvoker(() => typeof(ContextMenu).GetMethod("Hide", Private).Invoke(icon.ContextMenu, null)));
            };
            icon.ContextMenu.Popup += popup;
            try
            {
                RunningProgram.OnUi(() =>
                {
                    typeof(CSystemTray).GetMethod("m_NotifyIcon_MouseUp", Private).Invoke(G.SystemTray, new object[] { icon, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                    typeof(CSystemTray).GetMethod("m_NotifyIcon_Click", Private).Invoke(G.SystemTray, new object[] { icon, EventArgs.Empty });
                    return true;
                });
                RunningProgram.Wait(() => opened, "the menu did not open", 10);
            }
            finally
            {
                icon.ContextMenu.Popup -= popup;
            }
            Assert.False(G.bAppTerminating);
        }

        [Fact]
        public void PlaybackImageMenu_SendEmail_OpensTheSendForm()
        {
            RunningProgram.OnUi(() =>
            {
                G.Mail.strMyEmailAddress = "me@example.com";
                G.Mail.strEmailAccountName = "me";
                G.Mail.strEmailPassword = "secret";
                G.Mail.strEmailServer = "127.0.0.1";
                return true;
            });
            sbyte number = DetectedCamera(RunningProgram.FrontDoor).s8CameraNumber;
            InPlayback(() =>
            {
                MenuItem item = RunningProgram.OnUi(() => new CRightClickMenu_PB(number, true).RCMenu.MenuItems.Cast<MenuItem>().Single(i => "SendEmail".Equals(Convert.ToString(i.Tag))));
                G.MainForm.BeginInvoke(new MethodInvoker(item.PerformClick));
                Form form = null;
                RunningProgram.Wait(() => (form = RunningProgram.OnUi(() => Application.OpenForms.OfType<CSendVideoToRecipientForm>().FirstOrDefault(f => f.Visible))) != null,
                                    "the send form did not open", 20);
                RunningProgram.OnUi(() => { form.Close(); return true; });
            });
        }
    }
}
