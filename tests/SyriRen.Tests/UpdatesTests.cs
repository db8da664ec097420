using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using OnlineService;
using SyriRen.Werks;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The software update check: the updater in the LU folder beside the program (stubs/Updater) asks the
    /// online service stand-in for the latest version, and the check reads the outcome it leaves.
    /// </summary>
    [Collection("Program")]
    public class UpdatesTests
    {
        [Fact]
        public void UpdateCheck_FindsTheSoftwareUpToDateOnlyWhileTheServiceHasNoNewerVersion()
        {
            ProgramSetUp.Init();
            G.FirmwareUpdateCheck = G.FirmwareUpdateCheck ?? new CFirmwareUpdateCheck();
            G.BkgdErrorChecker = G.BkgdErrorChecker ?? new CBackgroundErrorChecker();
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
            ProcessStartInfo manual = (ProcessStartInfo)typeof(WerksUpdates).GetMethod("UpdateProcessInfo", Private).Invoke(null, new object[] { true });
            Assert.Equal(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "LU", "LULnchr.exe"), manual.FileName);
            // The test host runs from another folder: the updater built beside the program here is started,
            // as the manual check starts it, and its end handled by the check's own handler.
            manual.WorkingDirectory = Path.Combine(Path.GetDirectoryName(typeof(G).Assembly.Location), "LU");
            manual.FileName = Path.Combine(manual.WorkingDirectory, "LULnchr.exe");
            Func<bool> check = () =>
            {
                using (Process updater = Process.Start(manual))
                {
                    updater.WaitForExit();
                    typeof(WerksUpdates).GetMethod("process_Exited", Private).Invoke(null, new object[] { updater, EventArgs.Empty });
                }
                return G.BkgdErrorChecker.Test_SoftwareUpdate.bTestResult;
            };
            Version version = G.GetWerksVersion();
            using (OnlineServer service = new OnlineServer(8780))
            {
                service.SetLatestVersion("alert", version.ToString(3));
                G.BkgdErrorChecker.Test_SoftwareUpdate.bTestResult = false;
                Assert.True(check());
                service.SetLatestVersion("alert", new Version(version.Major, version.Minor, version.Build + 1).ToString());
                Assert.False(check());
            }
        }
    }
}
