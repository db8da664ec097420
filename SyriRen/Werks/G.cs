/*
 * Holds process-wide application state in static fields, together with the startup sequence and
 * the helpers that the rest of the program calls directly. The first GetInstance call creates the
 * single G and runs Initialize. Initialize builds the components in a fixed order, passes every
 * component it creates through RegisterObserver, and stores each one in a static field. Any
 * exception during that sequence is written to the event log if it is open; the code then closes
 * logging, shows a message box, disposes the tray and kills the process. The logging setup,
 * settings folder lookup, elevated helper launch, registry and instance id lookup, hex conversion,
 * text wrapping and duration formatting are static methods that need no instance. Shutdown is
 * signalled through WerksTerminatingEvent, which bAppTerminating polls.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Calbelia.Brarenia.DormeRa;
using System.Text;

using SyriRen;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.PerformAdminAction;
using SyriRen.UPnP.Authentication;
using SyriRen.Werks;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Interop;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Site;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Settings;
using SyriRen.Werks.TimeLine;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using System.Diagnostics.CodeAnalysis;

namespace SyriRen.Werks
{
    // This is a special singleton class which holds global objects and variables needed all over the application
    public class G :
        ISplashScreenController
    {
        #region Public variables
        public static object Lock_ThreadCreation = new object();
        /// <summary>
        /// Manual-reset and created unsignaled. Once another part of the program sets it, it stays
        /// set, so bAppTerminating returns true for every later check on any thread.
        /// </summary>
        public static System.Threading.ManualResetEvent WerksTerminatingEvent = new System.Threading.ManualResetEvent(false);
        public static volatile bool bAppInitializing = false;
        /// <summary>
        /// GetInstance sets this after Initialize returns. Because the field is volatile, other
        /// threads see the write without taking a lock.
        /// </summary>
        public static volatile bool bAppInitialized = false;
        /// <summary>
        /// Total step count passed to the splash screen. ChangeSplashTextAndProgress reports the
        /// running counter against it.
        /// </summary>
        public const int s32InitTotalProgress = 18;
        /// <summary>
        /// Advanced only by ChangeSplashTextAndProgress, and only while the splash screen is
        /// wanted.
        /// </summary>
        public static int s32InitProgress = 0;
        public static long s64MostRecentTimeUpdate = 0;
        public static System.Net.IPAddress m_IPInterfaceToHost = null;
        public static SyriRen.Logging.ILog WerksEventLog = null;
        public static System.IO.StreamWriter WerksDebugLog = null;
        public static SyriRen.Logging.ILog TamperLog = null;
        public static SplashScreenProxy WerksSplashScreen = null;
        public static CModelessMsgBox ModelessMsgBox = null;
        public static CInitStart InitStart = null;
        public static CSystemEventsHandler SystemEventsHandler = null;
        /// <summary>
        /// Baseline for GetTicksSinceStart. While it stays 0, that method returns the full
        /// DateTime.Now tick count instead of an elapsed time.
        /// </summary>
        public static long s64InitialTicks = 0;
        public static CInitTicksTimer InitTicksTimer = null;
        public static SyriRen.Werks.Wasatch.CMeldeToDxCam MeldeToDxCam = null;
        public static SyriRen.UPnP.Authentication.ClientAuthentication UPnPCameraClientAuthentication = null;
        public static IPassword Password = null;
        public static CMainForm MainForm = null;
        public static CBackgroundErrorChecker BkgdErrorChecker = null;
        public static CMessageBox_EmailError MBox_EmailError = null;
        public static CCameraMgr CameraMgr = null;
        public static RemoteViewingManager RemoteViewing = null;
        public static CSystemTray SystemTray = null;
        public static CWindowMgr WindowMgr = null;
        public static SyriRen.Werks.Settings.SettingsPresenter Settings = null;
        public static CDiskUsageForm DiskUsageForm = null;
        public static VideoFileManager VideoFileManager = null;
        public static TimeLineControl TimeLine = null;
        public static CMail Mail = null;
        /// <summary>
        /// Read and written both through the ISplashScreenController property and directly by
        /// ChangeSplashTextAndProgress, so the two share one value.
        /// </summary>
        public static bool bWantSplashScreen = true;
        /// <summary>
        /// Cache for GetInstanceIdString. Null means the registry has not been consulted yet in
        /// this process.
        /// </summary>
        private static string s_instanceIdString = null;
        // Intellon Statistics
        public static bool bIntellonStatsRunning = false;
        // Camera discovery torture test
        public static bool bCameraDiscoveryTortureTest = false;
        public static int s32TortureTestInterval = 60000;
        // Firmware update torture test
        public static bool bFirmwareUpdateTortureTest = false;
        // Indicates whether the app has been launched at the user's logon or manually.
        public static bool bStartedAtLogon = false;
        public static CFirmwareUpdateDLL FwUpdateDll = null;
        public static CFirmwareUpdateCheck FirmwareUpdateCheck = null;
        public static CInitComplete InitComplete = null;
        public static FirmwareUpdateTortureTest FirmwareTortureTest = null;
        // convert rv file at startup if necessary
        public static CVideoFileFormatConverter VideoFileFormatConverter = null;
        public static string FirmwareUpdateTortureTest_FwVersion = "";
        public static bool bNeedWorkOnOldFiles = false;
        public static bool bConvertingAllCameras = false;
        public static bool bConvertingActiveCameras = false;

        public static bool bNeedWaitRefreshOldIndexFile = false;
        /// <summary>
        /// Auto-reset, unlike the terminating event. Each Set releases at most one waiting thread,
        /// and the event then returns to unsignaled by itself.
        /// </summary>
        public static System.Threading.EventWaitHandle WaitRefreshOldIndexFileHandle = new System.Threading.AutoResetEvent(false);

        public static object VideoConvertProgressFormLock = new object();
        public static SyriRen.Werks.RecordedVideo.VideoFileOperationDialog VideoFileOperation = null;
        public static SyriRen.Werks.RecordedVideo.CVideoConvertProgressForm VideoConvertProgressForm = null;
        public static SyriRen.Werks.Alerts.IAlertModel AlertDomainModel = null;
        public static FileSystemMonitor FSMonitor = null;
        public static SyriRen.Werks.Scheduler.IScheduleModel ScheduleDomainModel = null;
        public static SyriRen.Werks.Site.ISiteModel SiteDomainModel = null;
        #endregion Public variables

        #region Events
        /// <summary>
        /// Raised by PerformAdminAction through EventHelper.FireEventAsync with a null sender, just
        /// before the helper process is started.
        /// </summary>
        public static event EventHandler PerformingAdminAction;
        /// <summary>
        /// Raised from PerformAdminAction's finally block, so it follows PerformingAdminAction even
        /// when the start fails or the helper times out.
        /// </summary>
        public static event EventHandler PerformedAdminAction;
        #endregion
        #region parts for ISplashScreenController interface
        /// <summary>
        /// Explicit interface implementation over the static flag. Callers holding the G as an
        /// ISplashScreenController and static code reading bWantSplashScreen see the same setting.
        /// </summary>
        bool
            ISplashScreenController.WantSplashScreen
            {
                get
                { return bWantSplashScreen; }
                set
                { bWantSplashScreen = value; }
            }

        /// <summary>
        /// Forwards to the static splash proxy. It relies on Initialize having already assigned
        /// WerksSplashScreen.
        /// </summary>
        void
            ISplashScreenController.ChangeProgressText(string text)
            {
                G.WerksSplashScreen.ChangeProgressText(text);
            }

        /// <summary>
        /// Forwards progress unchanged. Unlike ChangeSplashTextAndProgress, it neither checks
        /// bWantSplashScreen nor touches the shared counter.
        /// </summary>
        void
            ISplashScreenController.UpdateProgress(int progress, int totalProgress)
            {
                G.WerksSplashScreen.UpdateProgress(progress, totalProgress);
            }
        #endregion parts for ISplashScreenController interface

        /// <summary>
        /// Does nothing when the splash screen is not wanted, and in that case the counter is not
        /// advanced. Otherwise it sets the text and reports the counter, then increments it.
        /// Because the increment is a post-increment, the first call shows 0 of 18, the second 1 of
        /// 18, and so on.
        /// </summary>
        public void ChangeSplashTextAndProgress(string text)
        {
            if (bWantSplashScreen)
            {
                G.WerksSplashScreen.ChangeProgressText(text);
                G.WerksSplashScreen.UpdateProgress(s32InitProgress++, s32InitTotalProgress);
            }
        }

        #region Singleton infrastructure
        private static G GInstance = null;

        /// <summary>
        /// Lazily creates the instance. GInstance is assigned before Initialize runs, so any code
        /// reached during Initialize that calls GetInstance gets this same object back instead of
        /// starting a second construction. Later calls return the cached object without running
        /// Initialize again.
        /// </summary>
        public static G GetInstance()
        {
            if (GInstance == null)
            {
                GInstance = new G();
                GInstance.Initialize();
                bAppInitialized = true;
            }
            return GInstance;
        }
        #endregion

        // Test if application is terminating
        public static bool bAppTerminating
        {
            // A zero timeout makes WaitOne a non-blocking poll that returns true once the event
            // has been set.
            get { return G.WerksTerminatingEvent.WaitOne(0, false); }
        }

        /// <summary>
        /// Every component created in Initialize passes through this controller via
        /// RegisterObserver, first as a creation notice and then as a registration.
        /// </summary>
        private readonly ObjectCreateDestroyObserversController m_observersController = new ObjectCreateDestroyObserversController();

        /// <summary>
        /// Private, so GetInstance is the only way an instance is created.
        /// </summary>
        private G()
        {
        }

        /// <summary>
        /// Builds all components in dependency order. The existing note about MainForm and the disk
        /// usage form is one such dependency, and VideoFileManager must exist before
        /// SettingsPresenter, which receives it. The whole sequence sits in one try block, so the
        /// first exception stops creation of the remaining components. Fields assigned before the
        /// failure keep their objects.
        /// </summary>
        private void Initialize()
        {
            try
            {
                // Runs before any component is constructed.
                UrlManager.Initialize();

                WerksSplashScreen = RegisterObserver(new SplashScreenProxy());
                ModelessMsgBox = RegisterObserver(new CModelessMsgBox());
                InitStart = RegisterObserver(new CInitStart());
                SystemTray = RegisterObserver(new CSystemTray());
                SystemEventsHandler = RegisterObserver(new CSystemEventsHandler());
                InitTicksTimer = RegisterObserver(new CInitTicksTimer());
                MeldeToDxCam = RegisterObserver(new CMeldeToDxCam());
                UPnPCameraClientAuthentication = RegisterObserver(new ClientAuthentication());
                MainForm = RegisterObserver(new CMainForm());
                Password = RegisterObserver(new CPassword());
                BkgdErrorChecker = RegisterObserver(new CBackgroundErrorChecker());
                MBox_EmailError = RegisterObserver(new CMessageBox_EmailError());
                // The window manager is constructed with all four arguments null.
                WindowMgr = RegisterObserver(new CWindowMgr(null, null, null, null));
                CameraMgr = RegisterObserver(new CCameraMgr());
                RemoteViewing = RegisterObserver(new RemoteViewingManager());

                // Create instance of the VideoFileManager
                VideoFileManager = RegisterObserver(SyriRen.Werks.RecordedVideo.VideoFileManager.Default);
                Mail = RegisterObserver(new CMail());

                // The camera collection is bound to SynchronizationContext.Current as captured on
                // the thread running Initialize. On a thread with no context installed, Current is
                // null.
                Settings = RegisterObserver(new SyriRen.Werks.Settings.SettingsPresenter(
                                                new SettingsFormFactory(),
                                                new CameraCollection<CameraInfo>(null, System.Threading.SynchronizationContext.Current, false, null),
                                                VideoFileManager,
                                                null, null));

                //NOTE:  need MainForm to exist first for disk usage form
				DiskUsageForm = RegisterObserver(new CDiskUsageForm());

				TimeLine = RegisterObserver(new TimeLineControl());
                FwUpdateDll = RegisterObserver(new CFirmwareUpdateDLL());
				FirmwareUpdateCheck = RegisterObserver(new CFirmwareUpdateCheck());
                // Also reuses a shared instance through GetInstance rather than creating a new
                // converter.
                VideoFileFormatConverter = RegisterObserver(CVideoFileFormatConverter.GetInstance());
                VideoConvertProgressForm = RegisterObserver(new CVideoConvertProgressForm());
                AlertDomainModel = RegisterObserver(new AlertModel());

				InitComplete = RegisterObserver(new CInitComplete());

                FSMonitor = RegisterObserver(new FileSystemMonitor());

                ScheduleDomainModel = RegisterObserver(new ScheduleModel());

                SiteDomainModel = RegisterObserver(new SiteModel());

                // Runs only after every component field above has been assigned. The MainForm
                // update timer is enabled last, so its updates start with the full set of globals
                // in place.
                DormeRaManager.Initialize();
                MainForm.Enable_Timer_Update(true);
            }

            catch (WerksStartupException ex)
            {
                // Writes the failure to the event log only if that log is open, then closes both
                // the event log and application logging. Any exception raised during this cleanup
                // is swallowed, so the message box and process termination below still happen.
                try
                {
                    if (WerksEventLog != null && WerksEventLog.IsOpen)
                    {
                        WerksEventLog.Write(LogLevel.Error,
                                            string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                          "Unexpected error during startup: {0}", ex));
                        UninitializeEventLog();
                        UninitializeSyriRenLogging();
                    }
                }
                catch (Exception)
                {
                    // Ignore
                }
                // For this startup exception type, only ex.Message is inserted into the localized
                // text. The general branch below inserts the whole exception object instead.
                MessageBox.Show(null,
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.UnexpectedStartupError_PleaseContactTechnicalSupport, ex.Message),
                    Resources.Global_UnexpectedStartupError_Description,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                // SystemTray is null if the failure happened before it was created, hence the
                // check before disposing.
                if (SystemTray != null)
                {
                    SystemTray.Dispose();
                }
                // Killing the current process ends it immediately. Initialize therefore never
                // returns to GetInstance on this path, and bAppInitialized is not set.
                System.Diagnostics.Process.GetCurrentProcess().Kill();

            }

            catch (Exception ex)
            {
                // Same cleanup as the branch above, but for any other exception type.
                try
                {
                    if (WerksEventLog != null && WerksEventLog.IsOpen)
                    {
                        WerksEventLog.Write(LogLevel.Error,
                                            string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                          "Unexpected error during startup: {0}", ex));
                        UninitializeEventLog();
                        UninitializeSyriRenLogging();
                    }
                }
                catch (Exception)
                {
                    // Ignore
                }
                // Passing ex itself formats through its ToString, so the dialog shows the type,
                // message and stack trace rather than just the message.
                MessageBox.Show(null,
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.UnexpectedStartupError_PleaseContactTechnicalSupport, ex),
                    Resources.Global_UnexpectedStartupError_Description,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                if (SystemTray != null)
                {
                    SystemTray.Dispose();
                }
                // Ends the process, as in the branch above.
                System.Diagnostics.Process.GetCurrentProcess().Kill();

            }
        }

        /// <summary>
        /// Opens the named log once. Later calls return immediately while TamperLog is non-null.
        /// </summary>
        public static void InitializeTamperLog()
        {
            if (TamperLog == null)
            {
                TamperLog = Logs.OpenNamedLog("Tamper Log");
            }
        }

        /// <summary>
        /// Guarded by the null check, so repeated calls open the log at most once until
        /// UninitializeEventLog clears it. WerksEventLog_Initialize either assigns WerksEventLog or
        /// kills the process, which is why the Write calls that follow do not check for null. Its
        /// return value is ignored because the same text arrives through the out parameter.
        /// </summary>
        public static void InitializeEventLog()
        {
            if (WerksEventLog == null)
            {
                string strFolderAccessMessage;
                WerksEventLog_Initialize(out strFolderAccessMessage, "Commander Event Log");

                // Issue a log message to prove the log works.
                System.Version version = GetWerksVersion();
                WerksEventLog.Write(LogLevel.Information,
                                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                  ">>>>> Calbelia Alert Commander Version {0}.{1} (build {2})",
                                                  version.Major, version.Minor, version.Build));
                WerksEventLog.Write(LogLevel.Information, strFolderAccessMessage);

                string fullVersionString;
                CMeldeToDxCam.GetOperatingSystemFullVersionString(out fullVersionString);
                // Logs the operating system string together with the current elevation state, so
                // later entries can be read in that context.
                WerksEventLog.Write(LogLevel.Information,
                                    String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                  "Operating system version: {0}. Running elevated: {1}",
                                                  fullVersionString, UAC.IsElevated()));
            }
        }

        /// <summary>
        /// Clearing the field after Close lets InitializeEventLog open a fresh log later, and makes
        /// MsgToEventLog a no-op in between.
        /// </summary>
        public static void UninitializeEventLog()
        {
            if (WerksEventLog != null)
            {
                WerksEventLog.Close();
                WerksEventLog = null;
            }
        }

        /// <summary>
        /// The lock keeps concurrent initialize and uninitialize calls from interleaving. Two
        /// locations are registered: the machine-wide settings folder and the folder holding the
        /// executable. If InitializeApplicationLogs throws, the flag stays false and the next call
        /// tries again.
        /// </summary>
        public static void InitializeSyriRenLogging()
        {
            lock (m_logInitLock)
            {
                if (!m_SyriRenLoggingInitialized)
                {
                    var locations = new LogLocationDictionary();
                    locations.Add("ApplicationData", GetSettingsPerApplicationFolder());
                    locations.Add("ApplicationDirectory", Path.GetDirectoryName(Application.ExecutablePath));
                    Logs.InitializeApplicationLogs(locations);
                }

                m_SyriRenLoggingInitialized = true;
            }

        }

        /// <summary>
        /// Resets the flag, so a later InitializeSyriRenLogging call initializes the application
        /// logs again. Both startup failure paths in Initialize call this after closing the event
        /// log.
        /// </summary>
        public static void UninitializeSyriRenLogging()
        {
            lock (m_logInitLock)
            {
                if (m_SyriRenLoggingInitialized)
                {
                    Logs.UninitializeApplicationLogs();
                    m_SyriRenLoggingInitialized = false;
                }
            }
        }

        /// <summary>
        /// On any failure, it shows a warning, disposes the tray and kills the process, so callers
        /// never continue without the debug log.
        /// </summary>
        public static void WerksDebugLog_Initialize()
        {
            try
            {
                string strFileName = Path.Combine(GetSettingsPerApplicationFolder(), "Commander Debug Log.txt");

                // The true argument opens in append mode, so earlier sessions are kept. The writer
                // stays open for the life of the process, and each session is marked by a blank
                // line and a start marker.
                WerksDebugLog = new StreamWriter(strFileName, true);
                WerksDebugLog.WriteLine("");
                WerksDebugLog.WriteLine("New Session Start");

            }

            catch (Exception ex)
            {
                MessageBox.Show(null,
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_UnableToCreateDebugLog, ex.Message),
                    Resources.Global_UnableToCreateDebugLogCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                SystemTray.Dispose();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Checks that the machine-wide settings folder is writable before opening the named log.
        /// Elevated processes skip the check. Otherwise a test file is written, and if that fails
        /// the user is told why and the permission helper is run. The returned message records
        /// which of the three paths was taken. If the helper or the log opening fails, the process
        /// is killed and this method does not return.
        /// </summary>
        private static string WerksEventLog_Initialize(out string strFolderAccessMessage, string namedLog)
        {
            strFolderAccessMessage = "";
            if (UAC.IsElevated())
            {
                //	If we have administrator privileges, this folder access is not a problem.
                strFolderAccessMessage = "App folder access OK due to user's elevated privileges";
            }
            else
            {
                string strApplicationDataFolder = G.GetSettingsPerApplicationFolder();

                // test if we can write there
                if (TestFolderWritePermissions(strApplicationDataFolder))
                {
                    strFolderAccessMessage = "App folder write access verified by creating temp file";
                }
                else
                {
                    // if not, ask to change permissions for that folder as administrator
                    string strTitle = Resources.AdministratorPrivilegesRequired;
                    string strMessage = Resources.AdminPrivilegesRequired_GeneralMsg_1;
                    strMessage = strMessage + "\r\n" + Resources.AdminBullets_AppDataFolder + "\n\n";
                    strMessage = strMessage + Resources.AdminPrivilegesRequired_GeneralMsg_2;

                    MessageBox.Show(strMessage, strTitle, MessageBoxButtons.OK);

                    // call PerformAdminAction
                    string s = string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"{0}${1}\"", AdminActions.SetFolderPermissions, strApplicationDataFolder);
                    // Waits up to 10000 ms for the helper. Anything other than ExitCodes.Success
                    // ends the process, including the GeneralFailure that PerformAdminAction
                    // returns on timeout or a declined elevation prompt.
                    if (PerformAdminAction(s, 10000) != ExitCodes.Success)
                    {
                        MessageBox.Show(Resources.AdminCredentialsFailed_MustExit);
                        Process.GetCurrentProcess().Kill();
                    }

                    // only of the previous step succeeded, we know that we will be able to write
                    strFolderAccessMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                           "Set full access permission for Everyone group to folder \"{0}\"",
                                                           strApplicationDataFolder);
                }

            }
            try
            {
                // Opened only after the folder access question has been settled one way or the
                // other.
                WerksEventLog = Logs.OpenNamedLog(namedLog);
            }
            catch (Exception ex)
            {
                //log control creation failed
                MessageBox.Show(null,
                                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_UnableToCreateEventLog, ex.Message),
                                Resources.Global_UnableToCreateEventLogCaption,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                UAC.IsElevated();
                UAC.CanElevate();
                UAC.GetElevationType();

                if (G.SystemTray != null)
                {
                    G.SystemTray.Dispose();
                }
                Process.GetCurrentProcess().Kill();
            }

            return strFolderAccessMessage;
        }

        /// <summary>
        /// Returns true only if a test file can be created, written, closed and deleted in the
        /// folder. Any exception yields false, including a missing folder, denied access, or a
        /// delete that fails after a successful create. A leftover test file from an earlier run is
        /// deleted first, so its presence does not affect the result.
        /// </summary>
        public static bool TestFolderWritePermissions(string strPath)
        {
            bool result = false;

            try
            {
                string strFile = Path.Combine(strPath, "CommanderTestFile_DeleteMe");

                //create if not exists
                if (File.Exists(strFile))
                {
                    File.Delete(strFile);
                }

                // The using block disposes the writer before the delete below. Deleting the file
                // while this process still has it open would throw and make the test report false.
                using (StreamWriter fileWriter = File.CreateText(strFile))
                {
                    //write something
                    fileWriter.WriteLine("Test");

                    //close before deletion
                }

                //delete (to avoid consuming that temporarily)
                if (File.Exists(strFile))
                {
                    File.Delete(strFile);
                }

                //reached that point - can write
                result = true;
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Starts the helper from the executable's folder. When already elevated, it starts
        /// directly with UseShellExecute off and inherits the current token. Otherwise it uses the
        /// shell with the "runas" verb, which requires UseShellExecute and makes Windows ask for
        /// elevation. A declined prompt makes Process.Start throw, which the catch turns into
        /// GeneralFailure. The error dialog is parented to MainForm, so the main form must already
        /// exist.
        /// </summary>
        public static ExitCodes PerformAdminAction(String arguments, int MaxWaitMsec)
        {
            string strExePath = Path.Combine(GetExecutableDirectory(), "PerformAdminAction.exe");
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = strExePath;
            startInfo.Arguments = arguments;
            startInfo.ErrorDialogParentHandle = MainForm.Handle;

            if (UAC.IsElevated())
            {
                startInfo.UseShellExecute = false;
            }
            else
            {
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
            }

            try
            {
                EventHelper.FireEventAsync(PerformingAdminAction,
                                            null, EventArgs.Empty,
                                            WerksEventLog);
                var p = Process.Start(startInfo);
                // If the helper is still running when the timeout expires, WaitForExit returns
                // false and reading ExitCode throws. The catch then reports GeneralFailure. A
                // helper that exits in time has its exit code cast directly to ExitCodes.
                p.WaitForExit(MaxWaitMsec);
                return (ExitCodes)p.ExitCode;
            }
            catch (Exception)
            {
                return ExitCodes.GeneralFailure;
            }
            finally
            {
                // In a finally block, so listeners hear about completion on success, exception and
                // timeout alike.
                EventHelper.FireEventAsync(PerformedAdminAction,
                                            null, EventArgs.Empty,
                                            WerksEventLog);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Property.")]
        public static string GetSettingsPerApplicationFolder()
        {
            // CommonApplicationData is machine-wide and shared by all users. That is why
            // WerksEventLog_Initialize may need to change its permissions.
            return GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Property.")]
        public static string GetSettingsPerUserRoamingFolder()
        {
            // The per-user folder that roams with the user's profile.
            return GetSettingsFolder(Environment.SpecialFolder.ApplicationData);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Property.")]
        public static string GetSettingsPerUserNonRoamingFolder()
        {
            // The per-user folder that stays on the local machine.
            return GetSettingsFolder(Environment.SpecialFolder.LocalApplicationData);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Property.")]
        public static string GetExecutableDirectory()
        {
            // GetEntryAssembly can return null, for example when the code is hosted from unmanaged
            // code. In that case the assembly containing G is used instead.
            var currentAssembly = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(G).Assembly;
            return Path.GetDirectoryName(currentAssembly.Location);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Property.")]
        public static string GetMiniDumpDirectory()
        {
            // Only combines paths. GetSettingsFolder creates the base settings folder, but the
            // "support" subfolder is not created here.
            return Path.Combine(GetSettingsPerApplicationFolder(), "support");
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Property.")]
        public static string GetMiniDumpDirectorySent()
        {
            // Also not created here. It nests "sent" under the support folder.
            return Path.Combine(GetMiniDumpDirectory(), "sent");
        }

        /// <summary>
        /// Builds special folder, company name and product name, with the last two taken from the
        /// application's assembly attributes. For example, a CommonApplicationData of
        /// C:\ProgramData yields C:\ProgramData\&lt;company&gt;\&lt;product&gt;. A missing folder
        /// is created. Every creation error is swallowed and the path is returned anyway, so
        /// callers cannot assume the folder exists.
        /// </summary>
        private static string GetSettingsFolder(Environment.SpecialFolder specialFolder)
        {
            string strCompanySubFolder = Path.Combine(Application.CompanyName, Application.ProductName);
            string strSettingsFolder = Path.Combine(Environment.GetFolderPath(specialFolder), strCompanySubFolder);

            if (!Directory.Exists(strSettingsFolder))
            {
                // Set a breakpoint here to debug the creation of the setup folder if it doesn't get created.
                try
                {
                    Directory.CreateDirectory(strSettingsFolder);
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (PathTooLongException)
                {
                }
                catch (DirectoryNotFoundException)
                {
                }
                catch (IOException)
                {
                }
                catch (Exception)
                {
                }
            }

            return strSettingsFolder;

        }

        #region WerksEventLog Functions
        /// <summary>
        /// Silently drops the message when the event log is not open. The flag selects Error level
        /// rather than Information.
        /// </summary>
        public static void MsgToEventLog(string message, bool isAbnormal)
        {
            if (WerksEventLog != null)
            {
                WerksEventLog.Write(isAbnormal ? LogLevel.Error : LogLevel.Information, message);
            }
        }
        #endregion

        #region WerksDebugLog Functions
        /// <summary>
        /// Writes nothing when the debug log was never opened. The date and time text follows the
        /// current culture, because ToShortDateString and ToLongTimeString run before the invariant
        /// format is applied to the resulting strings. Flushing after every line means entries
        /// already reach the file when the process later ends through Kill.
        /// </summary>
        public static void MsgToDebugLog(string message)
        {
            if (WerksDebugLog != null)
            {
                DateTime now = DateTime.Now;

                WerksDebugLog.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "{0} {1}, {2}", now.ToShortDateString(), now.ToLongTimeString(), message));
                WerksDebugLog.Flush();
            }
        }
        #endregion

        public static long GetTicksSinceStart()
        {
            // Ticks are 100 ns units, so one elapsed second is 10,000,000. Because DateTime.Now is
            // local time, a clock or time-zone change shifts the result.
            return DateTime.Now.Ticks - s64InitialTicks;
        }

        public static TimeSpan GetTimeSpanSinceStart()
        {
            // Wraps the same tick difference, so the same baseline rules apply.
            return new TimeSpan(GetTicksSinceStart());
        }

        /// <summary>
        /// Checks only the shape: 17 characters with dashes at indexes 2, 5, 8, 11 and 14. The
        /// characters between the dashes are not examined. "00-11-43-89-2D-FA" passes.
        /// "0011-4389-2DF2" fails on length 14, and null returns false before any indexing.
        /// </summary>
        public static bool IsValidMA(string strMacAddress)
        {
            //+0011 4389 2DF2        invalid
            //00-11-4389-2DF2        invalid
            //0011-4389-2DF2        invalid
            //Totally Valid: 00-11-43-89-2D-FA      valid
            if (strMacAddress == null)
            {
                return false;
            }
            if (strMacAddress.Length != 17)
            {
                return false;
            }
            if (strMacAddress[2] != '-')
            {
                return false;
            }
            if (strMacAddress[5] != '-')
            {
                return false;
            }
            if (strMacAddress[8] != '-')
            {
                return false;
            }
            if (strMacAddress[11] != '-')
            {
                return false;
            }
            if (strMacAddress[14] != '-')
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts whatever IPAddress.Parse accepts, including IPv6 and short IPv4 forms such as
        /// "1", which parses as 0.0.0.1. Null or unparsable text throws inside Parse and is
        /// reported as false.
        /// </summary>
        public static bool IsValidIP(string strIpAddress)
        {
            try
            {
                System.Net.IPAddress addr = System.Net.IPAddress.Parse(strIpAddress);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null and empty arrays are rejected with ArgumentException. Each byte becomes two
        /// uppercase hex digits with no separator, so {0x0A, 0xFF} gives "0AFF". The builder is
        /// sized at two characters per byte, which is exactly the output length.
        /// </summary>
        public static string ConvertToBinHex(byte[] buffer)
        {
            if (buffer == null || buffer.Length < 1)
            {
                throw new System.ArgumentException(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "ConvertToBinHex requires a non-empty buffer"),
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "buffer"));
            }

            var sb = new StringBuilder(buffer.Length * 2);
            foreach (byte b in buffer)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }

        //Take all the white space out of a string.
        public static string TrimAllWhitespace(string OriginalString)
        {
            // Null input throws NullReferenceException at Length. The output can never be longer
            // than the input, so the original length is enough capacity. Char.IsWhiteSpace removes
            // spaces, tabs and line breaks anywhere, so "0A 1b\r\n" becomes "0A1b".
            var OutputString = new StringBuilder(OriginalString.Length);

            foreach (char AChar in OriginalString)
            {
                if (!Char.IsWhiteSpace(AChar))
                {
                    OutputString.Append(AChar);
                }
            }
            return OutputString.ToString();
        }
        public static object ConvertFromBinHex(string hexString, System.Type typeToConvertTo)
        {
            // Decodes with the byte-array overload, so the same whitespace, emptiness and
            // even-length rules apply before the target type is involved.
            byte[] rawData = ConvertFromBinHex(hexString);
            // The decoded bytes go by ref, with the event log and the target type, to
            // InteropHelpers.RawDataToObject, which produces the returned object.
            return InteropHelpers.RawDataToObject(WerksEventLog, ref rawData, typeToConvertTo);
        }

        /// <summary>
        /// Whitespace is removed before validation, so "0A 1B" and "0a1b" decode identically, and
        /// the HexNumber style accepts either case. Text that is empty after trimming, or has an
        /// odd digit count, throws ArgumentException. A pair that is not hex throws FormatException
        /// from byte.Parse. For example, "0A 1B" trims to "0A1B", four digits, giving the two bytes
        /// 0x0A and 0x1B.
        /// </summary>
        public static byte[] ConvertFromBinHex(string hexString)
        {
            string TrimmedHexString = TrimAllWhitespace(hexString);
            if (string.IsNullOrEmpty(TrimmedHexString))
            {
                throw new System.ArgumentException(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                  "hexString was either null, empty, or contained only whitespace characters."));
            }
            if ((TrimmedHexString.Length % 2) != 0)
            {
                throw new System.ArgumentException(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "hexString must have an even number of characters!"));
            }

            var data = new byte[TrimmedHexString.Length / 2];
            for (int index = 0; index < TrimmedHexString.Length; index += 2)
            {
                // Each pair of digits fills one byte. The index advances by two, so index / 2 is
                // the output position: pairs 0, 2, 4 fill bytes 0, 1, 2.
                data[index / 2] = byte.Parse(TrimmedHexString.Substring(index, 2),
                    System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }
            return data;
        }

        /// <summary>
        /// Marshals the object into a temporary unmanaged block of Marshal.SizeOf bytes, copies
        /// that block back into a managed array and hex-encodes it. The object must have a
        /// marshalable layout, or SizeOf throws. On a little-endian machine, a struct holding the
        /// int 0x01020304 encodes as "04030201".
        /// </summary>
        public static string ConvertToBinHex(object obj)
        {
            var arr = new byte[System.Runtime.InteropServices.Marshal.SizeOf(obj)];
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(arr.Length);
                // The false argument skips destroying old contents, which suits a block that was
                // freshly allocated and never held a structure.
                System.Runtime.InteropServices.Marshal.StructureToPtr(obj, ptr, false);
                System.Runtime.InteropServices.Marshal.Copy(ptr, arr, 0, arr.Length);
                // A byte[] argument binds to the array overload because it is more specific than
                // object, so this line does not call back into this method.
                return ConvertToBinHex(arr);
            }
            finally
            {
                // The finally block frees the unmanaged block even if marshalling or encoding
                // throws, which prevents a leak on every failed call.
                if (ptr != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                    ptr = IntPtr.Zero;
                }
            }
        }

        public static System.Version GetWerksVersion()
        {
            // Uses the assembly that contains G, which may differ from the entry assembly used by
            // GetExecutableDirectory.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        }

        public static string GetWerksVersionInfo()
        {
            System.Version version = GetWerksVersion();
            // Formats Major, Minor and Build into a localized resource string using the current
            // culture. The revision is not included.
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_WiCCVersionInformation, version.Major, version.Minor, version.Build);
        }

        //GetApplicationLocalMachineRegistryKey - get the Local Machine registry key
        //  Returns null if it cannot be opened or created.
        //  NOTE: the caller MUST dispose of the returned registry key.
        //  Use the "using" language construct to ensure that 
        //  the registry key will be disposed even if there is an exception.
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Registry key intended to be returned open.")]
        public static Microsoft.Win32.RegistryKey GetApplicationLocalMachineRegistryKey(System.Security.AccessControl.RegistryRights registryRights)
        {
            // Read-only access is the default. If any listed right that the code treats as needing
            // write access is requested, the key is opened for read-write instead. QueryValues
            // alone stays read-only, while QueryValues with SetValue becomes read-write. The
            // caller owns the returned key, which is null if it could neither be opened nor
            // created.
            Microsoft.Win32.RegistryKeyPermissionCheck regkeyCheck = Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree;
            //if any of these rights is set then we should allow writing to the registry key.
            if ((registryRights & (System.Security.AccessControl.RegistryRights.SetValue |
                            System.Security.AccessControl.RegistryRights.CreateSubKey |
                            System.Security.AccessControl.RegistryRights.CreateLink |
                            System.Security.AccessControl.RegistryRights.Delete |
                            System.Security.AccessControl.RegistryRights.ReadPermissions |
                            System.Security.AccessControl.RegistryRights.ChangePermissions |
                            System.Security.AccessControl.RegistryRights.TakeOwnership)) != 0)
            {
                regkeyCheck = Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree;
            }

            // A null result means the key is absent or could not be opened, which triggers the
            // create-and-retry step below.
            Microsoft.Win32.RegistryKey rkGarlanix = Microsoft.Win32.Registry.LocalMachine
                            .OpenSubKey(@"SOFTWARE\Calbelia\Calbelia Alert Commander", regkeyCheck, registryRights);
            //If registry key is not present, then create it.
            if (rkGarlanix == null && CreateApplicationLocalMachineRegistryKey())
            {
                // Reopens with the caller's own rights, because the key created in
                // CreateApplicationLocalMachineRegistryKey was disposed right after creation.
                rkGarlanix = Microsoft.Win32.Registry.LocalMachine
                            .OpenSubKey(@"SOFTWARE\Calbelia\Calbelia Alert Commander", regkeyCheck, registryRights);
            }
            return rkGarlanix;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Registry key intended to be returned open.")]
        private static bool CreateApplicationLocalMachineRegistryKey()
        {
            // CreateSubKey returns the key whether it already existed or was just made. Only
            // success matters here, so the handle is disposed at once. Writing under HKLM
            // generally needs administrative rights, and a denial surfaces as an exception from
            // this call.
            using (Microsoft.Win32.RegistryKey rkGarlanix = Microsoft.Win32.Registry.LocalMachine
                            .CreateSubKey(@"SOFTWARE\Calbelia\Calbelia Alert Commander", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (rkGarlanix != null)
                {
                    return true;
                }
            }

            //if we didn't create the registry key, return false.
            return false;
        }

        /// <summary>
        /// Take an array of bytes, and return a string that contains the
        /// colon-seperated hex equivalent.
        /// </summary>
        /// <param name="BinArray"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string BinArray2String(byte[] BinArray, byte len)
        {
            // Only the first len bytes are formatted. Because len and the counter are bytes, at
            // most 255 bytes can be shown. A colon goes between values but not after the last, so
            // {0x00, 0x1A, 0xFF} with len 3 gives "00:1A:FF". A len of 0 returns "", and a len
            // greater than the array length throws IndexOutOfRangeException.
            string OutputString = "";
            for (byte i = 0; i < len; i++)
            {
                OutputString += string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:X2}", BinArray[i]);
                if (i < len - 1)
                {
                    OutputString += ":";
                }
            }
            return OutputString;
        }

        /// <summary>
        /// Deletes the file with the specified path.
        /// </summary>
        /// <param name="fullFilePathToDelete">the fulle file path to delete.</param>
        public static bool DeleteFile(string fullFilePathToDelete)
        {
            // Returns true when the file was deleted or did not exist, and false after any
            // exception. The read-only attribute is cleared first because deleting a read-only
            // file throws UnauthorizedAccessException. Every catch writes the path and the
            // exception kind to WerksEventLog.
            try
            {
                var fileInfoToDelete = new FileInfo(fullFilePathToDelete);
                if (fileInfoToDelete.Exists)
                {
                    if (fileInfoToDelete.IsReadOnly)
                    {
                        fileInfoToDelete.IsReadOnly = false;
                    }

                    fileInfoToDelete.Delete();
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    "Failed deleting file '{0}', UnauthorizedAccessException",
                                                    fullFilePathToDelete));
                //"Error deleting file: '{0}', unauthorized access.  Check permissions.",
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_ErrorAttemptingToDeleteFileInsufficientPermission, fullFilePathToDelete);
            }
            catch (ArgumentNullException)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    "Failed deleting file '{0}', ArgumentNullException",
                                                    fullFilePathToDelete));
                //"Error deleting file: '{0}', the filename was an empty string.",
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_ErrorAttemptingToDeleteFileZeroLength, fullFilePathToDelete);
            }
            catch (ArgumentException ex)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                  "Failed deleting file '{0}', ArgumentException: {1}",
                                                  fullFilePathToDelete, ex.Message));
                //"Error deleting file: '{0}', the filename was empty, contained only whitespace, or all or part of the name consists of invalid characters.",
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_ErrorAttemptingToDeleteFileBlankOrInvalidCharacters, fullFilePathToDelete);
            }
            catch (PathTooLongException)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                  "Failed deleting file '{0}', PathTooLongException",
                                                  fullFilePathToDelete));
                //"Error deleting file: '{0}', the file's name was too long.",
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_ErrorAttemptingToDeleteFileNameTooLong, fullFilePathToDelete);
            }
            catch (DirectoryNotFoundException)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                  "Failed deleting file '{0}', DirectoryNotFoundException",
                                                  fullFilePathToDelete));
                //"Error deleting file: '{0}', the specified directory was not found.",
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_ErrorAttemptingToDeleteFileDirectoryNotFound, fullFilePathToDelete);
            }
            catch (IOException ex)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                  "Failed deleting file '{0}', IOException: {1}",
                                                  fullFilePathToDelete, ex.Message));
                //"Error deleting file: '{0}', the specified file was in use.",
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_ErrorAttemptingToDeleteFileInUse, fullFilePathToDelete);
            }
            catch (NotSupportedException)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                  "Failed deleting file '{0}', NotSupportedException",
                                                  fullFilePathToDelete));
                //"Error deleting file: '{0}', an unknown error.",
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_ErrorAttemptingToDeleteFile, fullFilePathToDelete);
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                  "Failed deleting file '{0}', {1}: {2}",
                                                  fullFilePathToDelete, ex.GetType().Name, ex.Message));

                //"Error deleting file: '{0}', an unknown error.",
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Global_ErrorAttemptingToDeleteFile, fullFilePathToDelete);
            }
            return false;
        }

        /// <summary>
        /// Convert an Argb color (such as yellow=0xffffffff) to the BGR color (Win32, yellow=0x00ffff)
        /// </summary>
        /// <param name="argb"></param>
        /// <returns></returns>
        public static int ConvertArgbToBgr(int argb)
        {
            // Swaps the red and blue bytes and drops alpha. Masking before shifting keeps a
            // negative argb, where alpha is 0x80 or higher, from carrying sign bits down. For
            // 0xFF102030 (red 10, green 20, blue 30), this yields 0x00302010.
            return ((argb & 0x00ff0000) >> 16) | ((argb & 0x0000ff00)) | ((argb & 0x000000ff) << 16);
        }


        public static int ConvertColorToBgr(System.Drawing.Color colorToConvert)
        {
            // Color.ToArgb packs the channels as alpha, red, green, blue from the high byte down,
            // which is the layout ConvertArgbToBgr expects.
            return ConvertArgbToBgr(colorToConvert.ToArgb());
        }

        public static void BeepMorseNumber(int s32Tone, int s32Number)
        {
        }

        public static Guid GetInstanceId()
        {
            // Parses the cached string, so a null id throws ArgumentNullException and a malformed
            // one throws FormatException from the Guid constructor.
            return new Guid(GetInstanceIdString());
        }

        public static string GetInstanceIdString()
        {
            // The ID is looked up once per process and cached. The order is the InstanceId value,
            // then the SelneVik InstanceGuid, then the Site GUID, and finally a new GUID that is
            // written to InstanceId.
            if (s_instanceIdString == null)
            {
                //NOTE: the using statement construct ensures the registry 
                // will always be closed.
                using (Microsoft.Win32.RegistryKey rkGarlanix = GetApplicationLocalMachineRegistryKey(System.Security.AccessControl.RegistryRights.QueryValues))
                {
                    // GetValue returns null when the value is missing, and that null drives the
                    // fallbacks below. Opening with QueryValues alone keeps the key read-only.
                    s_instanceIdString = (string)rkGarlanix.GetValue("InstanceId");
                }
                #region WIC v2.0 compatibility
                if (string.IsNullOrEmpty(s_instanceIdString))
                {
                    s_instanceIdString = GetWerks1xInstanceGuid();
                }
                if (string.IsNullOrEmpty(s_instanceIdString))
                {
                    s_instanceIdString = GetWiCC2xSiteGuid();
                }
                if (string.IsNullOrEmpty(s_instanceIdString))
                {
                    using (Microsoft.Win32.RegistryKey rkGarlanix = GetApplicationLocalMachineRegistryKey(System.Security.AccessControl.RegistryRights.QueryValues 
                                                                                                    | System.Security.AccessControl.RegistryRights.SetValue))
                    {
                        // A Guid is not one of the registry's native value types, so SetValue
                        // stores its ToString text as a string value. Reading it back as a string
                        // therefore succeeds.
                        rkGarlanix.SetValue("InstanceId", Guid.NewGuid());
                        s_instanceIdString = (string)rkGarlanix.GetValue("InstanceId");
                    }
                }
                #endregion WIC v2.0 compatibility
                if (!string.IsNullOrEmpty(s_instanceIdString))
                {
                    //reformat the guid into the "D" format.
                    s_instanceIdString = new Guid(s_instanceIdString).ToString(@"D");
                }
            }
            return s_instanceIdString;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Warning about returning GUID from private function.")]
        private static string GetWerks1xInstanceGuid()
        {
            // Opens the other product's key read-only and never creates it. A missing key yields
            // null, so the caller moves on to the next source.
            using (Microsoft.Win32.RegistryKey rkWerks1X = Microsoft.Win32.Registry.LocalMachine
                .OpenSubKey(@"SOFTWARE\SyriRen\SelneVik", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues))
            {
                //Version 1.5 of Commander did not get the InstanceGuid when it was supposed to be created during first-time setup.
                //instead, when Commander is first started, we now provide a value for the specific GUID if it does not exist.
                //This is the first value a customer would have when the registry is queried at startup.
                if (rkWerks1X != null)
                {
                    return (string)rkWerks1X.GetValue("InstanceGuid");
                }
            }
            return null;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Warning about returning GUID from private function.")]
        private static string GetWiCC2xSiteGuid()
        {
            // Reads "Site GUID" from the same key path that GetApplicationLocalMachineRegistryKey
            // uses, but without creating it when absent.
            using (Microsoft.Win32.RegistryKey rkWiCC2X = Microsoft.Win32.Registry.LocalMachine
                .OpenSubKey(@"SOFTWARE\Calbelia\Calbelia Alert Commander", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues))
            {
                if (rkWiCC2X != null)
                {
                    return (string)rkWiCC2X.GetValue("Site GUID");
                }
            }
            return null;
        }

        public static string WrapStringToWidth(string s, double maxWidth, System.Drawing.Font font)
        {
            //wrap a string to a certain display width using Graphics.MeasureString Method
            var result = new StringBuilder();
            //a string builder, to collect words until they exceed the maxwidth
            var line = new StringBuilder();

            // Measurement uses a Graphics created from MainForm, so the main form must exist. The
            // object is disposed in the finally block below.
            System.Drawing.Graphics graphicsInformation = MainForm.CreateGraphics();

            // An empty string returns "" without measuring.
            if (graphicsInformation != null && s.Length > 0)
            {
                // Greedy fill: each word keeps its trailing delimiters, and words are appended
                // while the running width stays below maxWidth. For example, with maxWidth 100 and
                // widths "one " 30, "two " 30, "three " 50, the third word would reach 110. That
                // line is closed with "\n", and "three " starts the next one, giving "one two
                // \nthree ".
                double lineWidth = 0;
                int pos = 0;

                try
                {
                    string str;
                    do
                    {
                        str = GetNextWord(s, ref pos);

                        double wordWidth = graphicsInformation.MeasureString(str, font).Width;

                        // A word containing a line break ends the current line as-is. Its measured
                        // width is not added because the next word starts a new line at width 0.
                        if (str.IndexOf('\n') >= 0)
                        {
                            //carriage return
                            line.Append(str);
                            result.Append(line);
                            line.Length = 0;
                            lineWidth = 0;
                        }
                        else if (lineWidth + wordWidth < maxWidth)
                        {
                            line.Append(str);
                            lineWidth += wordWidth;
                        }
                        else
                        {
                            if (line[line.Length - 1] != '\n')
                            {
                                line.Append("\n");
                            }
                            result.Append(line);
                            line.Length = 0;
                            line.Append(str);
                            lineWidth = wordWidth;
                        }
                    }

                    while (str != null && pos < s.Length);

                    // Flushes the last, partly filled line, which never gets a line break of its
                    // own.
                    result.Append(line);
                }
                catch (Exception ex)
                {
                    // On any exception, it logs the error and returns the input unwrapped,
                    // discarding partial output.
                    MsgToEventLog(string.Format(System.Globalization.CultureInfo.InvariantCulture, "WrapStringForWidth exception:\n {0}", ex), true);
                    result.Length = 0;
                    result.Append(s);
                }
                finally
                {
                    graphicsInformation.Dispose();
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// A word is a run of non-delimiter characters followed by every delimiter directly after
        /// it. For "Hi, there." starting at 0, the first call returns "Hi, " and moves pos to 4,
        /// and the next returns "there." with pos at 10. Starting on a delimiter returns just the
        /// delimiter run. It returns null once pos reaches the end.
        /// </summary>
        private static string GetNextWord(string s, ref int pos)
        {
            //a word is defined as a series of characters delimited by the end character list below

            if (pos >= s.Length)
            {
                return null;
            }

            int posWordBegin = pos;

            // The delimiter list is filled on the first call and reused afterwards: space, comma,
            // line feed and period.
            if (m_WordEndChars.Count == 0)
            {
                m_WordEndChars.Add(' ');
                m_WordEndChars.Add(',');
                m_WordEndChars.Add('\n');
                m_WordEndChars.Add('.');
            }

            int b = pos;

            while (!m_WordEndChars.Contains(s[b]))
            {
                //spin forward to the end character
                b++;

                if (b >= s.Length)
                {
                    break;
                }
            }

            // Collects all trailing delimiters into the word, so runs of spaces are never returned
            // as separate words after a word.
            while (b < s.Length && m_WordEndChars.Contains(s[b]))
            {
                //spin forward past end chars
                b++;
            }

            string r = s.Substring(posWordBegin, b - posWordBegin);

            // Equals b, leaving pos on the first character of the next word.
            pos = posWordBegin + r.Length;

            return r;
        }

        public static string GetFormattedTimeSpanDuration(TimeSpan ts, TimeSpan ts_IncludeFractionalSecondsUnderThisValue)
        {
            var result = new StringBuilder(50);
            // The parameterless DateTimeFormatInfo is culture-invariant, so the separator used
            // below is ":" regardless of the user's culture.
            var dfi = new System.Globalization.DateTimeFormatInfo();

            if (dfi == null)
            {
                return string.Empty;
            }

            string strTimeSeparator = dfi.TimeSeparator;
            bool bUseFractionalSeconds = false;

            // Compared before the sign is removed, so any negative span is below a positive
            // threshold and gets fractional seconds.
            if (ts < ts_IncludeFractionalSecondsUnderThisValue)
            {
                //for durations under the given value, include fractional seconds
                bUseFractionalSeconds = true;
            }

            // Negative spans get a leading "-" and are then formatted by magnitude. For example,
            // -3.2 s becomes "-3.2".
            if (ts.TotalSeconds < 0)
            {
                result.Append("-");
                ts = ts.Duration();
            }

            //more than 24 hours
            if (ts.TotalDays >= 1)
            {
                result.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                    "{1}{0}{2:D2}{0}{3:D2}{0}{4:D2}", strTimeSeparator, ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
            }
            //between 1 and 24 hours
            else if (ts.TotalHours >= 1)
            {
                result.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                    "{1}{0}{2:D2}{0}{3:D2}", strTimeSeparator, ts.Hours, ts.Minutes, ts.Seconds);
            }
            //between 1 and 60 minutes
            else if (ts.TotalMinutes >= 1)
            {
                result.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                    "{1}{0}{2:D2}", strTimeSeparator, ts.Minutes, ts.Seconds);
            }
            //between 10 and 60 seconds
            else if (ts.TotalSeconds >= 10)
            {
                result.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                    "{0:D2}", ts.Seconds);
            }
            //less than 10 seconds
            else
            {
                result.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                    "{0:D1}", ts.Seconds);
            }

            //add fractional seconds
            if (bUseFractionalSeconds)
            {
                // Tenths of a second, truncated: 460 ms gives 4. With a two-minute threshold,
                // 75.46 s therefore becomes "1:15" plus the separator and 4, for example "1:15.4".
                int fractions = ts.Milliseconds / 100;

                // The decimal separator comes from SyriRenCultureManager.FormatCulture, unlike the
                // time separator, which is invariant.
                result.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                    "{0}{1}", SyriRenCultureManager.FormatCulture.NumberFormat.NumberDecimalSeparator, fractions);
            }
            return result.ToString();
        }


        /// <summary>
        /// Asks for the password only when a private password is in use and setup options are
        /// protected. Then it returns true only for a CorrectPwd result. In every other
        /// configuration, it returns true without prompting. It reads the static Password, so
        /// Initialize must have run first.
        /// </summary>
        public static bool HasPrivileges(string requestedFunction)
        {
            if (Password.bUsingPrivatePassword && G.Password.AccessControlObject.ProtectSetupOptions)
            {
                CPassword.PwdAuthenticateResult result = G.Password.AuthenticatePassword(requestedFunction, true);
                return result == CPassword.PwdAuthenticateResult.CorrectPwd;
            }
            return true;
        }

        /// <summary>
        /// Guards m_SyriRenLoggingInitialized so that initialize and uninitialize see a consistent
        /// flag.
        /// </summary>
        private static readonly object m_logInitLock = new object();
        private static bool m_SyriRenLoggingInitialized = false;

        /// <summary>
        /// Shared delimiter set for GetNextWord. It stays empty until that method's first call
        /// fills it.
        /// </summary>
        private static System.Collections.Generic.List<char> m_WordEndChars = new System.Collections.Generic.List<char>();


        /// <summary>
        /// Announces the object to the controller first, with initialized defaulting to true, and
        /// then registers it. The value that the controller's RegisterObserver returns is what
        /// Initialize stores in each static field. Every call in Initialize uses the default flag.
        /// </summary>
        private T RegisterObserver<T>(T obj, bool initialized = true) where T : class
        {
            m_observersController.NotifyObjectCreated(obj, initialized);

            return m_observersController.RegisterObserver(obj);
        }
    }
}
