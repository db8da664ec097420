/*
 * Drives the running program's main window through playback mode, the tray icon, minimising and
 * the playback image menu. Most steps run on the UI thread through RunningProgram.OnUi and call
 * private handlers by reflection. Every StartTests test shares one program, so each test puts back
 * what it changes: the playback mode through InPlayback, an added segment, a menu handler and the
 * window state, all in finally blocks. The minimise test marks the window's frame hidden itself
 * with Xlib calls.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyriRen.Werks;
using SyriRen.Werks.RecordedVideo;
using Xunit;

namespace SyriRen.Start.Tests
{
    /// <summary>
    /// The main window's playback mode, the tray icon and the playback image menu of the started program.
    /// </summary>
    public partial class StartTests
    {
        /// <summary>
        /// Switches to Search mode, the playback mode these tests use, and always returns to
        /// LiveView afterwards, even when an assertion fails, so later tests on the shared program
        /// start in live view.
        /// </summary>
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
            // The camera's segment list fills only once a recording has been archived, and without
            // one the time line would have nothing to show.
            RunningProgram.Wait(() => camera.VideoSegments.Count > 0, "no recording was archived");
            InPlayback(() =>
            {
                // The time line's camera rows are indexed by camera number minus one, so camera 1
                // is row 0.
                RunningProgram.Wait(() => RunningProgram.OnUi(() => G.TimeLine.Visible
                                                                     && G.TimeLine.GetVisibleVideoSegmentsForCameraTimeLine(camera.s8CameraNumber - 1).Count > 0),
                                    "the time line shows no recording");
                // The time line's location mapped through its parent equals its own origin on
                // screen only when it is a child placed inside that parent panel.
                Assert.Equal(RunningProgram.OnUi(() => G.TimeLine.Parent.PointToScreen(G.TimeLine.Location)),
                             RunningProgram.OnUi(() => G.TimeLine.PointToScreen(Point.Empty)));
            });
        }

        [Fact]
        public void Playback_DatePickedInTheCalendar_MovesPlaybackToThatDay()
        {
            // Yesterday is a day other than today, so a move of the reference time is visible.
            DateTime day = DateTime.Today.AddDays(-1);
            InPlayback(() =>
            {
                RunningProgram.OnUi(() => { G.MainForm.PlaybackController.SetCalendarDate(day, true); return true; });
                // CurrentReferenceTime is a file time, and only its date is compared, so the time
                // of day the controller chooses does not matter.
                Assert.Equal(day, DateTime.FromFileTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime).Date);
            });
        }

        /// <summary>
        /// A recording whose file is gone cannot be played: a step back a keyframe from after it, with no camera
        /// playing, lands at its end and stays there.
        /// </summary>
        [Fact]
        public void Playback_KeyframeBackWithNoCameraPlaying_StopsAtTheEndOfTheEarlierRecording()
        {
            CCamera camera = DetectedCamera(RunningProgram.BackYard);
            VideoSegment gone = new VideoSegment(DateTime.Today.AddDays(-2).ToFileTime(), 600000000, 0, 1000, false, false, false, false, true, false, VideoSegment.VideoSegmentType.H264InMP4);
            // Added straight to the camera's list, this segment has no file behind it.
            camera.VideoSegments.Add(gone);
            try
            {
                InPlayback(() =>
                {
                    long time = RunningProgram.OnUi(() =>
                    {
                        // A paused state means the keyframe step runs with no camera playing.
                        G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
                        // The position is set an hour past the segment's end. Back Yard has no
                        // motion settings in the network, so this segment is its only earlier
                        // recording.
                        G.CameraMgr.Playback_SetToTime(gone.EndFileTime + TimeSpan.TicksPerHour);
                        G.CameraMgr.Playback_BackupOneKeyframeInterval();
                        return G.CameraMgr.PBTimeManager.CurrentReferenceTime;
                    });
                    // The step stops one tick inside the segment: for an end file time E, the
                    // reference time is left at E - 1.
                    Assert.Equal(gone.EndFileTime - 1, time);
                });
            }
            finally
            {
                // Removed in finally so that the segment without a file does not reach other tests
                // of the shared program.
                camera.VideoSegments.Remove(gone);
            }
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
            // The Popup handler records that the menu opened. It posts the menu's private Hide
            // with BeginInvoke, so the menu closes after Popup returns and the UI thread can go
            // on.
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
                    // MouseUp is raised before Click, the order a real left click produces. Both
                    // handlers are private, so they are called through reflection.
                    typeof(CSystemTray).GetMethod("m_NotifyIcon_MouseUp", Private).Invoke(G.SystemTray, new object[] { icon, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                    typeof(CSystemTray).GetMethod("m_NotifyIcon_Click", Private).Invoke(G.SystemTray, new object[] { icon, EventArgs.Empty });
                    return true;
                });
                // Polled for up to 10 seconds, because the menu opens after the click handlers
                // have returned.
                RunningProgram.Wait(() => opened, "the menu did not open", 10);
            }
            finally
            {
                // Unhooked in finally so that the handler does not stay on the shared program's
                // tray menu.
                icon.ContextMenu.Popup -= popup;
            }
            // The click must not have started the program's exit.
            Assert.False(G.bAppTerminating);
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11")]
        private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, IntPtr[] data, int count);
        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// Does a window manager's part (none runs under Xvfb): sets the _NET_WM_STATE of the window that frames
        /// the form's client window, hidden (minimised) or empty (restored).
        /// </summary>
        private static void SetWindowManagerState(IntPtr client, bool minimised)
        {
            // XQueryTree's parent output is the frame window that wraps the form's client window,
            // and the state is set on that frame.
            IntPtr display = XOpenDisplay(IntPtr.Zero), root, window, children;
            int count;
            XQueryTree(display, client, out root, out window, out children, out count);
            // In Xlib, type 4 is XA_ATOM and mode 0 is PropModeReplace, with 32-bit items. A count
            // of 1 leaves only _NET_WM_STATE_HIDDEN, while a count of 0 replaces the state with an
            // empty list, which reads as restored.
            XChangeProperty(display, window, XInternAtom(display, "_NET_WM_STATE", false), (IntPtr)4, 32, 0,
                            new[] { XInternAtom(display, "_NET_WM_STATE_HIDDEN", false) }, minimised ? 1 : 0);
            XCloseDisplay(display);
        }

        /// <summary>
        /// The title bar's minimise button, the window manager minimising the window, the tray menu's Show and the
        /// window manager restoring it: the live video paused for the minimise runs again.
        /// </summary>
        [Fact]
        public void MinimisedThenShownFromTheTray_RunsTheLiveVideoAgain()
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            CCamera camera = DetectedCamera(RunningProgram.FrontDoor);
            // Live video must be running first, or the later check that it paused would pass at
            // once.
            RunningProgram.Wait(() => camera.bStreamingActive, "no live video");
            // The handle is read on the UI thread, while the Xlib calls below run on the test
            // thread over their own display connection.
            IntPtr client = RunningProgram.OnUi(() => G.MainForm.Handle);
            try
            {
                // The collapse button's private click handler stands for the title bar's minimise
                // button.
                RunningProgram.OnUi(() => typeof(CMainForm).GetMethod("m_Button_Collapse_Click", Private).Invoke(G.MainForm, new object[] { null, EventArgs.Empty }));
                SetWindowManagerState(client, true);
                RunningProgram.Wait(() => !camera.bStreamingActive, "minimising did not pause the live video", 20);
                // This is the tray menu's Show, called through its private handler.
                RunningProgram.OnUi(() => typeof(CSystemTray).GetMethod("ShowMainForm", Private).Invoke(G.SystemTray, new object[] { null, EventArgs.Empty }));
            }
            finally
            {
                // The hidden state is cleared even when the pause check fails, so the shared
                // program's window is not left minimised.
                SetWindowManagerState(client, false);
            }
            // The live video only has to run again once the frame is restored, which is why this
            // wait comes after the finally block.
            RunningProgram.Wait(() => camera.bStreamingActive, "the live video did not run again", 20);
        }

        [Fact]
        public void PlaybackImageMenu_SendEmail_OpensTheSendForm()
        {
            RunningProgram.OnUi(() =>
            {
                // Mail account values are filled on the UI thread before the menu is built, with
                // the server on the loopback address.
                G.Mail.strMyEmailAddress = "me@example.com";
                G.Mail.strEmailAccountName = "me";
                G.Mail.strEmailPassword = "secret";
                G.Mail.strEmailServer = "127.0.0.1";
                return true;
            });
            sbyte number = DetectedCamera(RunningProgram.FrontDoor).s8CameraNumber;
            InPlayback(() =>
            {
                // The item is matched by its Tag, not its text, and Convert.ToString turns a null
                // Tag into an empty string, so items without a tag do not match.
                MenuItem item = RunningProgram.OnUi(() => new CRightClickMenu_PB(number, true).RCMenu.MenuItems.Cast<MenuItem>().Single(i => "SendEmail".Equals(Convert.ToString(i.Tag))));
                // The click is posted rather than invoked, so the test thread does not wait for
                // the click's handler to return.
                G.MainForm.BeginInvoke(new MethodInvoker(item.PerformClick));
                Form form = null;
                // Polls the open forms for a visible send form and keeps the one found in form, so
                // it can be closed on the UI thread.
                RunningProgram.Wait(() => (form = RunningProgram.OnUi(() => Application.OpenForms.OfType<CSendVideoToRecipientForm>().FirstOrDefault(f => f.Visible))) != null,
                                    "the send form did not open", 20);
                RunningProgram.OnUi(() => { form.Close(); return true; });
            });
        }
    }
}
