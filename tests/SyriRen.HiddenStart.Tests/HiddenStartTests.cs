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
    /// A hidden start (issue 25) leaves only the tray icon, from which the main window is shown.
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

            RunningProgram.OnUi(() => { G.MainForm.UserRequestedShow(); return true; });
            Assert.True(RunningProgram.OnUi(() => G.MainForm.Visible));
        }
    }
}
