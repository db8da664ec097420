using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SyriRen.Start.Tests;
using SyriRen.Werks;
using Xunit;

namespace SyriRen.HiddenStart.Tests
{
    /// <summary>
    /// The program started with Settings, Startup "hidden" chosen.
    /// </summary>
    public sealed class HiddenProgram : RunningProgram
    {
        public HiddenProgram()
            : base(true)
        {
        }
    }

    /// <summary>
    /// A hidden start leaves only the tray icon, from which the main window is shown with the cameras'
    /// image windows in it (not on their own, where they were made while the main window was hidden).
    /// </summary>
    public class HiddenStartTests : IClassFixture<HiddenProgram>
    {
        [Fact]
        public void HiddenStart_LeavesOnlyTheTrayIcon()
        {
            NotifyIcon icon = (NotifyIcon)typeof(CSystemTray).GetField("m_NotifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(G.SystemTray);
            RunningProgram.Wait(() => RunningProgram.OnUi(() => G.SystemTray.IsHandleCreated && !G.SystemTray.Visible), "the tray form did not hide");
            Assert.False(G.bAppInitializing);
            Assert.False(RunningProgram.OnUi(() => G.MainForm.Visible));
            Assert.True(RunningProgram.OnUi(() => icon.Visible));

            RunningProgram.Wait(() => RunningProgram.OnUi(() => G.WindowMgr.WindowIndex2Window(1) != null), "no image window was made for the cameras");
            RunningProgram.OnUi(() => { G.MainForm.UserRequestedShow(); return true; });
            Assert.True(RunningProgram.OnUi(() => G.MainForm.Visible));
            Control window = RunningProgram.OnUi(() => G.WindowMgr.WindowIndex2Window(0).Control);
            Assert.Equal(RunningProgram.OnUi(() => window.Parent.PointToScreen(window.Location)), RunningProgram.OnUi(() => window.PointToScreen(Point.Empty)));
        }
    }
}
