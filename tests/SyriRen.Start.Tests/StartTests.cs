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
    /// The program's start: it creates G and shows the main window, the tray form loaded behind it.
    /// </summary>
    public partial class StartTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram m_program;

        public StartTests(RunningProgram program)
        {
            m_program = program;
        }

        [Fact]
        public void Start_ShowsTheMainWindow()
        {
            Assert.False(G.bAppInitializing);
            Assert.True(RunningProgram.OnUi(() => G.MainForm.Visible && G.MainForm.WindowState == FormWindowState.Normal && G.SystemTray.IsHandleCreated));
        }
    }
}
