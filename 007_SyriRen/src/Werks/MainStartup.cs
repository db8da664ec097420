using System.Globalization;

using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Properties;

using SyriRen.Werks.Interop;
using SyriRen.Interop;
namespace SyriRen.Werks
{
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
                }
            }

            // start the torture test now that everything is up and running
            if (G.bFirmwareUpdateTortureTest)
            {
                // The firmware torture test is started last, once the main form, login and splash
                // handling are all finished.
                G.futt = new FirmwareUpdateTortureTest();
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
