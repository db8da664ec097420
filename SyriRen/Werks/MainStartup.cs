using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Properties;

using SyriRen.Werks.Interop;
using SyriRen.Interop;
namespace SyriRen.Werks
{
    /// <summary>
    /// The program's entry point: one instance per machine, on a supported system and account,
    /// with crash reporting installed, then the global objects and the message loop.
    /// </summary>
    public static class MainStartup
    {
        private const string InstanceMutexName = @"Global\Calbelia Alert Commander";

        /// <summary>
        /// How long a new instance waits for an instance that is exiting to restart the program.
        /// </summary>
        private const int RestartWaitMilliseconds = 30000;

        private static readonly Size MinimumScreenSize = new Size(1024, 768);

        /// <summary>
        /// Set when an instance that was exiting started this one: it let go of the instance lock
        /// normally, or it ended without letting go of it.
        /// </summary>
        public static bool g_bAutoStartFromExitingInstance_NoException;
        public static bool g_bAutoStartFromExitingInstance_Exception;

        private static Mutex s_instanceMutex;

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            SyriRenCultureManager.Initialize(false);

            if (!AcquireInstance() || !CheckPlatformAndAccount())
            {
                return;
            }
            bool bScreenLargeEnough = CheckScreenResolution();

            string miniDumpDirectory = G.GetMiniDumpDirectory();
            Directory.CreateDirectory(miniDumpDirectory);
            ReportCrash.SetMiniDumpDirectory(miniDumpDirectory);
            ReportCrash.Install(ReportCrash.Options.NoUI | ReportCrash.Options.WriteMiniDump,
                                ReportCrash.MiniDumpType.MiniDumpWithDataSegs | ReportCrash.MiniDumpType.MiniDumpWithIndirectlyReferencedMemory | ReportCrash.MiniDumpType.MiniDumpWithThreadInfo);

            G.GetInstance();
            // The main window stays hidden while no display can hold it.
            G.MainForm.bKeepHidden = !bScreenLargeEnough;
            // Let go of the instance lock before the closing main window ends the process, so a
            // restarted instance can take it.
            G.MainForm.FormClosed += (sender, e) => s_instanceMutex.ReleaseMutex();

            // The hidden tray form shows the main window when it loads, and closes with it.
            Application.Run(G.SystemTray);
        }

        /// <summary>
        /// An instance that is exiting to restart the program lets go of the instance lock within
        /// the wait; while another instance keeps running, this one ends.
        /// </summary>
        private static bool AcquireInstance()
        {
            s_instanceMutex = new Mutex(false, InstanceMutexName);
            try
            {
                if (s_instanceMutex.WaitOne(0))
                {
                    return true;
                }
                if (s_instanceMutex.WaitOne(RestartWaitMilliseconds))
                {
                    g_bAutoStartFromExitingInstance_NoException = true;
                    return true;
                }
            }
            catch (AbandonedMutexException)
            {
                g_bAutoStartFromExitingInstance_Exception = true;
                return true;
            }

            Process current = Process.GetCurrentProcess();
            if (Process.GetProcessesByName(current.ProcessName).Any(process => process.SessionId != current.SessionId))
            {
                MessageBox.Show(Resources.MainStartup_AnotherInstanceRunningInOtherSession_Message, Resources.MainStartup_AnotherInstanceRunningInOtherSession_Title,
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return false;
        }

        /// <summary>
        /// Windows 95/98/Me, Windows before XP, XP before Service Pack 2 and the guest account are
        /// not supported.
        /// </summary>
        private static bool CheckPlatformAndAccount()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform == PlatformID.Win32S || os.Platform == PlatformID.Win32Windows || os.Platform == PlatformID.WinCE)
            {
                return Refuse(Resources.MainStartup_UnsupportedPlatform_Message, Resources.MainStartup_UnsupportedPlatform_Title);
            }

            if (os.Platform == PlatformID.Win32NT && os.Version < new Version(5, 2)
                && (os.Version < new Version(5, 1) || string.CompareOrdinal(os.ServicePack, "Service Pack 2") < 0))
            {
                return Refuse(os.Version < new Version(5, 1) ? Resources.MainStartup_UnsupportedOperatingSystem_Message : Resources.MainStartup_UnsupportedOperatingSystem_XPWithoutSP2,
                              Resources.MainStartup_UnsupportedOperatingSystem_Title);
            }

            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                if (identity.IsGuest)
                {
                    return Refuse(Resources.MainStartup_UnsupportedGuestAccount, Resources.MainStartup_UnsupportedAccountType_Title);
                }
            }
            return true;
        }

        private static bool Refuse(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Warns about the displays too small for the main window, listing their resolutions and
        /// the smallest one that does. Returns false when no display is large enough.
        /// </summary>
        private static bool CheckScreenResolution()
        {
            Screen[] screens = Screen.AllScreens;
            Screen[] smallScreens = screens.Where(screen => screen.Bounds.Width < MinimumScreenSize.Width || screen.Bounds.Height < MinimumScreenSize.Height).ToArray();
            if (smallScreens.Length == 0)
            {
                return true;
            }

            string format = screens.Length == 1 ? Resources.MainStartup_ScreenResolutionWarning_OneDisplay_Message
                            : smallScreens.Length == screens.Length ? Resources.MainStartup_ScreenResolutionWarning_MultipleDisplays_Message
                            : Resources.MainStartup_ScreenResolutionWarning_MultipleDisplaysSingleWarning_Message;
            string resolutions = string.Join(Resources.MainStartup_ScreenResolutionWarning_ResolutionSeparator,
                                             smallScreens.Select(screen => FormatResolution(screen.Bounds.Size)).ToArray());
            MessageBox.Show(string.Format(CultureInfo.CurrentCulture, format, resolutions, FormatResolution(MinimumScreenSize)),
                            Resources.MainStartup_ScreenResolutionWarning_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return smallScreens.Length < screens.Length;
        }

        private static string FormatResolution(Size size)
        {
            return string.Format(CultureInfo.CurrentCulture, Resources.MainStartup_ScreenResolutionWarning_SingleDisplayResolution, size.Width, size.Height);
        }
    }

    /// <summary>
    /// This class provides initializations we need to do when starting the server, including the
    /// splash screen update and functionality that must be done at the beginning of the initialization
    /// order.
    /// </summary>
    public class CInitTicksTimer
    {
        public CInitTicksTimer()
        {
            if (G.bWantSplashScreen)		// update splash screen
            {
                G.WerksSplashScreen.ChangeProgressText(Resources.SplashScreenMsg_InitTimer);
                // Each startup step moves the splash bar one step out of a total of 18.
                G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
            }
        }		// CInitTicksTimer


    }	// CInitTicksTimer

    public class CInitStart
    {
        public CInitStart()
        {
            // Set first, so code that runs during the rest of initialization can tell startup is
            // still going.
            G.bAppInitializing = true;                      // we are initializing.  Set flag to let rest of app know

            // Logging is set up before the splash screen and before the restart messages below,
            // which write to the event log.
            G.InitializeSyriRenLogging();                    // initialize new logging code
            G.InitializeEventLog();
            G.InitializeTamperLog();
            if (G.bWantSplashScreen)                        // update splash screen
            {
                G.s32InitProgress = 1;

                G.WerksSplashScreen.CreateAndShowSplashScreen();
                G.WerksSplashScreen.ChangeProgressText(Resources.CreateEventLog);
                G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
            }

            if (MainStartup.g_bAutoStartFromExitingInstance_NoException)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "System auto restart, no exception encountered"), false);
            }

            if (MainStartup.g_bAutoStartFromExitingInstance_Exception)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "System auto restart, exception encountered"), true);
            }
        }		// CInitStart
    }	// CInitStart


    public class CInitComplete
    {
        public CInitComplete()
        {
            G.WindowMgr.RegisterForEventNotifications();

            // if init routines fail we need to shut down the service gracefully
            if (G.MainForm.FinalizeInitialization())
            {
                G.bAppInitializing = false;
            }
            else
            {
                TerminateWerks();
                return;
            }

            if (G.bWantSplashScreen)		// update splash screen
            {
                G.WerksSplashScreen.ChangeProgressText(Resources.SplashScreenMsg_InitDone);
                G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);

                // Cleared before the fade-out starts, so later steps no longer try to update the
                // splash screen.
                G.bWantSplashScreen = false;
                G.WerksSplashScreen.CloseFadeOut(2000);
            }

            ILoginManager loginManager = G.MainForm.LoginManager;
            if (loginManager.IsLoginRequired)
            {
                if (!loginManager.TryLogin())
                {
                    TerminateWerks();
                    return;
                }
            }

            // start the torture test now that everything is up and running
            if (G.bFirmwareUpdateTortureTest)
            {
                // The firmware torture test is started last, once the main form, login and splash
                // handling are all finished.
                G.FirmwareTortureTest = new FirmwareUpdateTortureTest();
            }

        }		// CInitComplete

        private void TerminateWerks()
        {
            // The terminating event is signalled before the tray icon is disposed and the form
            // closed.
            G.WerksTerminatingEvent.Set();

            if (G.SystemTray != null)
            {
                G.SystemTray.Dispose();

            }
            G.MainForm.Close();
        }

    }	// CInitComplete
}		// namespace SyriRen.Werks
