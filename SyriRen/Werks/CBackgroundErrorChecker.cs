/*
 * Runs a fixed sequence of one-time startup checks, one at a time, from a timer that calls
 * Timer_Update on each tick. Each check is a CTestState that pairs a start action with a skip
 * rule. Most actions only start a thread or queue pool work, and that worker later sets
 * bTestResult and bTestCompleted, which a later tick sees before the next entry in m_activeTests
 * is started. Workers that need the user move onto the main form's UI thread with Invoke or
 * BeginInvoke, and the site and credentials checks depend on m_onlineManager, which is filled in
 * only when NotifyObjectCreated receives a remote viewing manager. When the list empties,
 * OnTestsComplete is raised and later ticks do nothing; the admin-rights check is a separate
 * public entry point with its own completion event.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml;

using AC = SyriRen.PerformAdminAction;
using AdminActions = SyriRen.Werks.CBackgroundErrorChecker.AdminActions;
using MyResources = SyriRen.Werks.Properties.Resources;
using RecordedVideo = SyriRen.Werks.RecordedVideo;
using Site = SyriRen.Werks.Site;
using UAC = SyriRen.Interop.UAC;
using VideoManager = SyriRen.Werks.RecordedVideo.VideoFileManager;
using HostService = Calbelia.Brarenia.DormeRa.IDormeRaSecurityService;
using PasswordResult = Calbelia.Brarenia.MeldeTo.MeldeToSecurityKeyMatchResult;
using Calbelia.Brarenia.MeldeTo;
using System.Drawing;
using SyriRen.Werks.FirstRunWizard;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
#endregion

namespace SyriRen.Werks
{
    #region CBackgroundErrorChecker class declaration
    /// <summary>
    /// Implements IObjectCreateDestroyObserver, whose created notification is the only place
    /// m_onlineManager is assigned.
    /// </summary>
    public class CBackgroundErrorChecker : CommonTypes.IObjectCreateDestroyObserver
    {
        /// <summary>
        /// Name of the embedded copy of the graphics adapter list, passed to XmlConfigurationFile
        /// together with the local file path and the remote address.
        /// </summary>
        private const string _graphicsAdaptersConfigResourceName = "SyriRen.Werks.Configuration.GraphicsAdapters.xml";
        /// <summary>
        /// Default remote location of the adapter list, used only when the
        /// GraphicsAdaptersConfigUrl app setting is absent.
        /// </summary>
        private const string _graphicsAdaptersConfigRemoteUrl = "http://content.example/alert/commander/config/GraphicsAdapters.xml";
        /// <summary>
        /// File name of the local copy, combined with the per-application settings folder in
        /// LoadGraphicsAdaptersConfig.
        /// </summary>
        private const string _graphicsAdaptersConfigLocalName = "GraphicsAdapters.xml";
        /// <summary>
        /// Prefix bound to the namespace URI below; both XPath strings in
        /// CheckForKnownBadVideoDrivers_NewThread are built from this constant, so the binding and
        /// the queries always agree.
        /// </summary>
        private const string _graphicsAdaptersConfigSelectionNamespacePrefix = "g";
        /// <summary>
        /// Has to equal the namespace declared by the adapter XML, otherwise the prefixed XPath
        /// queries select nothing and no adapter is ever matched.
        /// </summary>
        private const string _graphicsAdaptersConfigSelectionNamespaceUri = "urn:calbelia-com:calbelia-alert:configuration:graphics-adapters";

        /// <summary>
        /// Limit used by RetryOrStopCheckForPasswordMatch with a post-increment compare, so counter
        /// values 0, 1 and 2 re-arm the timeout and the fourth call stops.
        /// </summary>
        private const int _passwordMatchRetryMax = 3;

        /// <summary>
        /// Static, so one loaded adapter list is shared by every instance;
        /// LoadGraphicsAdaptersConfig only builds it while it is still null.
        /// </summary>
        private static XmlConfigurationFile m_graphicsAdaptersConfig = null;

        #region Test status
        /// <summary>
        /// State of one startup check: started, result and completed flags, each of which logs and
        /// raises its own event on every assignment, plus the action that starts the check and the
        /// rule that says when it needs no more waiting.
        /// </summary>
        public class CTestState
        {
            #region Private data members
            /// <summary>
            /// Volatile because these flags are written from worker threads, timer callbacks or the
            /// UI thread and read by the timer tick in Timer_Update.
            /// </summary>
            private volatile bool m_bTestStarted;
            private volatile bool m_bTestResult;
            private volatile bool m_bTestCompleted;
            private readonly string m_strTestName;
            /// <summary>
            /// Starts the check; most actions only launch a thread or queue work and return at
            /// once, so completion arrives later through bTestCompleted.
            /// </summary>
            private readonly Action<CTestState> m_testAction;
            /// <summary>
            /// Returns true when the check needs no further waiting; by default that is simply
            /// bTestCompleted.
            /// </summary>
            private readonly Func<CTestState,bool> m_skipChecker;
            #endregion // Private data members 

            #region Public properties
            #region Event for test started status
            public event EventHandler TestStartedChanged;
            #endregion // Event for test started status
            #region bool - Test has been started
            public bool bTestStarted
            {
                get { return m_bTestStarted; }
                // Every assignment logs the "starting" message and raises TestStartedChanged,
                // including the assignments of false that the site checks make when they finish.
                set
                {
                    m_bTestStarted = value;
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "BEC, starting {0} test", m_strTestName), false);
                    // The handler is copied to a local before the null test so a subscriber
                    // removed on another thread between the test and the call cannot leave a null
                    // delegate to invoke.
                    EventHandler handler = TestStartedChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
            #endregion // bool - Test has been started
            #region Event for test result
            public event EventHandler TestResultChanged;
            #endregion // Event for test result
            #region bool - Test result (bool)
            public bool bTestResult
            {
                get { return m_bTestResult; }
                set
                {
                    m_bTestResult = value;
                    // Passes !m_bTestResult as the second logging argument, so that argument is
                    // true exactly when the new result is a failure.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "BEC, set test result for {0} test to {1}",
                        m_strTestName, FormatTestResult()), !m_bTestResult);
                    EventHandler handler = TestResultChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
            #endregion // bool - Test result (bool)
            #region Event for test completion status
            public event EventHandler TestCompletedChanged;
            #endregion // Event for test completion status
            #region bool - Test complete
            public bool bTestCompleted
            {
                get { return m_bTestCompleted; }
                set
                {
                    // Logs whatever result is current at this moment, so the completion log line
                    // and TestCompletedChanged handlers show the final result only when it was
                    // assigned before completion.
                    m_bTestCompleted = value;
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "BEC, completed {0} test, result: {1}", m_strTestName, FormatTestResult()), !m_bTestResult);
                    EventHandler handler = TestCompletedChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
            #endregion // bool - Test complete
            #endregion // Public properties
            #region Constructor(s)
            /// <summary>
            /// Without a skipChecker the check counts as done once completed; supplying one lets a
            /// check be skipped up front, as the first run wizard and the old file conversion do.
            /// </summary>
            public CTestState(string TestName, Action<CTestState> testAction, Func<CTestState, bool> skipChecker = null)
            {
                m_strTestName = TestName;
                m_skipChecker = skipChecker ?? (testState => testState.bTestCompleted);
                m_testAction = testAction;
            }
            #endregion // Constructor(s)
            #region Public methods
            /// <summary>
            /// Starts the check at most once and reports whether the caller must keep waiting on
            /// it. Example: a check whose skip rule is already true returns false without running;
            /// an unstarted pending check is marked started, its action runs, and it returns true
            /// unless the action completed the check itself, as the software update check does.
            /// </summary>
            public bool TryStart()
            {
                if (!m_skipChecker(this) && !m_bTestStarted)
                {
                    bTestStarted = true;
                    m_testAction(this);
                }
                // Evaluated again after the action, so a check that completes inside its own
                // action is reported as done on the same call.
                return !m_skipChecker(this);
            }
            #region ToString()
            public override string ToString()
            {
                return string.Format("BEC.Test '{0}' Started:{1} Completed:{2} Result:{3}", m_strTestName, m_bTestStarted, m_bTestCompleted, m_bTestResult);
            }
            private string FormatTestResult()
            {
                return m_bTestResult ? "Passed" : "FAILED";
            }
            #endregion // ToString()
            #endregion // Public methods
        }
        #endregion // TestState

        #region AdminActions
        /// <summary>
        /// Bit flags, so several needed actions combine into one value; for example
        /// AppDataFolderPermission together with WindowsFirewallUnblock is 0x05.
        /// </summary>
        [Flags]
        public enum AdminActions
        {
            None = 0x00,
            AppDataFolderPermission = 0x01,
            AppVideoFolderPermission = 0x02,
            WindowsFirewallUnblock = 0x04,
            IpAddressSetup = 0x08
        }
        #endregion // AdminActions

        #region Private data members
        /// <summary>
        /// Checks still waiting, kept in run order; Timer_Update locks it while taking a snapshot
        /// or removing a finished entry, and the constructor adds ten checks, matching the initial
        /// capacity.
        /// </summary>
        private readonly List<CTestState> m_activeTests = new List<CTestState>(10);

        /// <summary>
        /// Lock object for ConvertOldVideoFiles_NewThread, taken with Monitor.TryEnter so an
        /// overlapping run returns at once instead of waiting.
        /// </summary>
        private object m_lockCheckConvertOldVideoFiles_NewThread = new object();

        // Tests:

        private CTestState m_Test_AdminTasksRequired;

        private CTestState m_Test_ClientMessage;

        private CTestState m_Test_FirstRunWizard;

        private CTestState m_Test_OnlineCredentials;

        private CTestState m_Test_ChooseSite;

        private CTestState m_Test_PasswordMatch;

        private CTestState m_Test_Firewall;

        // 6. On-line check for a new version of the software.


        private CTestState m_Test_SoftwareUpdate;


        // 8.  Check for the device driver

        private CTestState m_Test_VideoDriverRev;


        // 9.  Old Orphan Clips

        private CTestState m_Test_ConvertOldVideoFiles;


        // 10.  Time Zone Change requiring VideoFile Rebuild

        private CTestState m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild;


        /// <summary>
        /// While true, Timer_Update starts no checks at all.
        /// </summary>
        private bool m_bProdTestVersion = false;
        /// <summary>
        /// Set on the tick that empties m_activeTests; while true, Timer_Update returns without
        /// doing anything.
        /// </summary>
        private bool m_bOneTimeTestsComplete = false;

        /// <summary>
        /// Null until NotifyObjectCreated receives a remote viewing manager; the online credentials
        /// and site checks dereference it, so it has to be set before those checks start.
        /// </summary>
        private RemoteViewing.IRemoteViewingManager m_onlineManager = null;

        /// <summary>
        /// Captured at construction and used for every Invoke, BeginInvoke and dialog owner in this
        /// class.
        /// </summary>
        private IMainForm m_mainForm;


        /// <summary>
        /// Set while a time zone check or its warning dialog is in progress, so a second start of
        /// CheckForTimeZoneChangeRequiringVideoFileRebuild_NewThread returns immediately.
        /// </summary>
        private volatile bool m_checkingForTimeZoneChangeRequiringVideoFileRebuild = false;
        #endregion // Private data members

        #region OnTestsComplete event (when all tests are complete)
        /// <summary>
        /// Raised by Timer_Update, with null event args, on the tick where the last pending check
        /// is removed.
        /// </summary>
        public event EventHandler OnTestsComplete;
        #endregion OnTestsComplete event (when all tests are complete)

        #region Constructors and initialization
        /// <summary>
        /// Takes the main form reference that the check actions use when they later run, builds the
        /// check list, then loads the shared adapter list.
        /// </summary>
        public CBackgroundErrorChecker()
        {
            m_mainForm = G.MainForm;
            InitializeActiveTests();

            LoadGraphicsAdaptersConfig();
        }
        /// <summary>
        /// The order of the Add calls is the run order: Timer_Update never starts a check until
        /// every earlier one is done, so moving an entry changes which prompts the user sees first
        /// and which checks wait behind a blocking one.
        /// </summary>
        private void InitializeActiveTests()
        {

            // Skipped when the main form already reports the wizard complete; the wizard itself
            // runs on the UI thread, which DoFirstRunWizard_NewThread arranges.
            m_activeTests.Add(m_Test_FirstRunWizard = new CTestState("First Run Wizard",
                                                                     testState => ThreadHelpers.StartNewBackgroundThread(DoFirstRunWizard_NewThread, null),
                                                                     testState => m_mainForm.bFirstRunWizardComplete || testState.bTestCompleted));

            // Queued to the thread pool; completes as soon as the last online response type has
            // been inspected.
            m_activeTests.Add(m_Test_OnlineCredentials = new CTestState("Online Credentials",
                                                                        testState => ThreadPool.QueueUserWorkItem(CheckOnlineCredentials_BackgroundThread),
                                                                        testState => testState.bTestCompleted));

            // Decides synchronously when it can: an already active site passes, no-online-account
            // mode completes as failed, and only otherwise is a pool thread asked to pick a site.
            m_activeTests.Add(m_Test_ChooseSite = new CTestState("Choose Site",
                                                                 testState =>
                                                                 {
                                                                     if (m_onlineManager.SiteManager.ActiveSite != null)
                                                                     {
                                                                         // bTestStarted is cleared again once the check is
                                                                         // finished, as in the other site selection paths;
                                                                         // the default skip rule still treats it as done
                                                                         // because it is completed.
                                                                         testState.bTestStarted = false;
                                                                         testState.bTestResult = true;
                                                                         testState.bTestCompleted = true;

                                                                         G.MainForm.HandleFullscreenStartupMode();
                                                                     }
                                                                     else if (m_onlineManager.NoOnlineAccountMode)
                                                                     {
                                                                         m_Test_ChooseSite.bTestStarted = false;
                                                                         m_Test_ChooseSite.bTestResult = false;
                                                                         m_Test_ChooseSite.bTestCompleted = true;

                                                                         G.MainForm.HandleFullscreenStartupMode();
                                                                     }
                                                                     else
                                                                     {
                                                                         ThreadPool.QueueUserWorkItem(ChooseActiveSite_BackgroundThread);
                                                                     }
                                                                 },
                                                                 testState => testState.bTestCompleted));

            // Uses the default skip rule, so this check holds back all later checks until a match,
            // the mismatch prompts, retry exhaustion or the timeout marks it complete.
            m_activeTests.Add(m_Test_PasswordMatch = new CTestState("HomePlugAV Device Password Match",
                                                                    testState => ThreadHelpers.StartNewBackgroundThread(CheckForPasswordMatch_NewThread, null)));

            m_activeTests.Add(m_Test_ClientMessage = new CTestState("Client Message check",
                                                                    testState => ThreadHelpers.StartNewBackgroundThread(DisplayClientMessage_NewThread, null)));

            // Runs inside Timer_Update itself; the result arrives later through the non-Windows
            // firewall event, whose handler completes the check.
            m_activeTests.Add(m_Test_Firewall = new CTestState("Firewall",
                                                               testState =>
                                                               {
                                                                   CFirewallTest fwt = new CFirewallTest();
                                                                   SubscribeToFirewallEvents(fwt, "Background Error Checker");
                                                                   fwt.RunNonWindowsFirewallTests();
                                                               }));

            m_activeTests.Add(m_Test_VideoDriverRev = new CTestState("Video Driver Rev",
                                                                     testState => ThreadHelpers.StartNewBackgroundThread(CheckForKnownBadVideoDrivers_NewThread, null)));

            // Completes within its own action, so TryStart returns false and the next check can
            // start on the same tick; the result is recorded as false whatever the update check
            // finds.
            m_activeTests.Add(m_Test_SoftwareUpdate = new CTestState("Software Update",
                                                                     testState =>
                                                                     {
                                                                         WerksUpdates.StartupCheckForUpdates();
                                                                         testState.bTestResult = false;
                                                                         testState.bTestCompleted = true;
                                                                     }));

            // Runs on a foreground thread and is skipped whenever G.bNeedWorkOnOldFiles is false,
            // which the conversion itself sets once it finishes.
            m_activeTests.Add(m_Test_ConvertOldVideoFiles = new CTestState("Rebuild Old Orphan Clips",
                                                                           testState => ThreadHelpers.StartNewForegroundThread(ConvertOldVideoFiles_NewThread, null),
                                                                           testState => !G.bNeedWorkOnOldFiles || testState.bTestCompleted));

            // The action only starts a thread; the check ends when that thread, or the warning
            // dialog it raises, sets bTestCompleted.
            m_activeTests.Add(m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild = new CTestState("Check For Time Zone Change Requiring Video File Rebuild",
                                                                                                      testState => CheckForTimeZoneChangeRequiringVideoFileRebuild()));
        }
        /// <summary>
        /// Loads the shared adapter list the first time any instance is constructed; later
        /// instances reuse the already loaded object.
        /// </summary>
        private void LoadGraphicsAdaptersConfig()
        {
            if ( m_graphicsAdaptersConfig == null )
            {
                var namespaces = new Dictionary<string,string>();
                // Maps the "g" prefix to the adapter namespace so the prefixed XPath queries can
                // resolve their element names.
                namespaces.Add(_graphicsAdaptersConfigSelectionNamespacePrefix,_graphicsAdaptersConfigSelectionNamespaceUri);
                string localPath = Path.Combine(G.GetSettingsPerApplicationFolder(),_graphicsAdaptersConfigLocalName);
                // An AppSettings entry named GraphicsAdaptersConfigUrl replaces the built-in
                // remote address.
                m_graphicsAdaptersConfig = new XmlConfigurationFile(namespaces,_graphicsAdaptersConfigResourceName,localPath,System.Configuration.ConfigurationManager.AppSettings["GraphicsAdaptersConfigUrl"] ?? _graphicsAdaptersConfigRemoteUrl);
                m_graphicsAdaptersConfig.Load();
            }
        }
        #endregion // Constructors and initialization

        #region Misc properties
        #region CTestState - Admin tasks required
        public CTestState Test_AdminTasksRequired
        {
            get { return m_Test_AdminTasksRequired; }
        }
        #endregion // CTestState - Admin tasks required
        #region CTestState - Product notice
        public CTestState Test_ClientMessage
        {
            get { return m_Test_ClientMessage; }
        }
        #endregion // CTestState - Product notice
        #region CTestState - Choose Wifi
        public CTestState Test_ChooseSite
        {
            get { return m_Test_ChooseSite; }
        }
        #endregion // CTestState - Choose Wifi
        #region CTestState - HomePlug w/PID match
        public CTestState Test_PasswordMatch
        {
            get { return m_Test_PasswordMatch; }
        }
        #endregion // CTestState - HomePlug w/PID match
        #region CTestState - Firewall
        public CTestState Test_Firewall
        {
            get { return m_Test_Firewall; }
        }
        #endregion // CTestState - Firewall
        #region CTestState - AutomaticUpdate
        public CTestState Test_SoftwareUpdate
        {
            get { return m_Test_SoftwareUpdate; }
        }
        #endregion // CTestState - AutomaticUpdate
        #region CTestState - Video driver rev
        public CTestState Test_VideoDriverRev
        {
            get { return m_Test_VideoDriverRev; }
        }
        #endregion // CTestState - Video driver rev
        #region CTestState - Convert old video file format
        public CTestState Test_ConvertOldVideoFiles
        {
            get { return m_Test_ConvertOldVideoFiles; }
        }
        #endregion // CTestState - Convert old video file format
        #region CTestState - Time zone change rebuild
        public CTestState Test_CheckForTimeZoneChangeRequiringVideoFileRebuild
        {
            get { return m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild; }
        }
        #endregion // CTestState - Time zone change rebuild
        #endregion // Misc properties

        #region Timer code to kick off and evaluate tests
        #region Run all the tests (timer tick)
        /// <summary>
        /// This is the entry point from mainForm_Timer3_Tick.  The rest of the tests are all in other functions, 
        /// '  manually launched by that timer. This function launches the tests.
        /// </summary>
        public void Timer_Update()
        {
            // Does nothing once every check has been removed or when the test-version flag is set.
            if (!m_bProdTestVersion && !m_bOneTimeTestsComplete)
            {
                CTestState[] tempTestArray;

                // Works on a snapshot so entries can be removed under the lock during the loop
                // without the foreach seeing a modified collection.
                lock (m_activeTests)
                {
                    tempTestArray = new CTestState[m_activeTests.Count];
                    m_activeTests.CopyTo(tempTestArray, 0);
                }

                foreach (CTestState testState in tempTestArray)
                {
                    // A true result means this check is still pending, so the pass ends here and
                    // later checks wait for a future tick; this is what keeps the checks strictly
                    // one at a time. Example: with the wizard already complete and credentials not
                    // yet checked, the first tick removes the wizard entry, starts the credentials
                    // check and returns.
                    if (testState.TryStart())
                    {
                        return;
                    }

                    // Finished or skipped checks are dropped, so later ticks no longer evaluate
                    // them.
                    lock (m_activeTests)
                    {
                        m_activeTests.Remove(testState);
                    }
                }

                // Reached only on a tick where every snapshot entry reported done.
                if (m_activeTests.Count == 0)
                {
                    m_bOneTimeTestsComplete = true;
                    // The handler is copied to a local first so a concurrent unsubscribe cannot
                    // null it between the test and the call.
                    EventHandler tmp = OnTestsComplete;
                    Thread.MemoryBarrier();
                    if (tmp != null)
                    {
                        tmp(this, null);
                    }
                }
                // A pending check returns earlier, so this runs only on a tick where no check was
                // pending, normally the tick that empties the list, after which
                // m_bOneTimeTestsComplete stops further passes.
                if (G.MainForm.IsOkToDisplayNewFeatureInfo)
                {
                    G.MainForm.DisplayVersion34NewFeatures();
                }
            }
        }
        #endregion // Run all the tests (timer tick)
        #endregion // Timer code to kick off and evaluate tests

        #region AdminTask 

        public bool bManualInstructionsDisplayed;

        #region OnCheckForAdminTasksRequiredComplete event (when this test is complete)
        /// <summary>
        /// Raised through EventHelper.FireEventAsync at the end of every path through
        /// CheckForAdminTasksRequired_NewThread.
        /// </summary>
        public event EventHandler OnCheckForAdminTasksRequiredComplete;
        #endregion // OnCheckForAdminTasksRequiredComplete event (when this test is complete)

        /// <summary>
        /// Although physically this function is all in the background thread, logically this 
        /// is the beginning of the processing, as the timer, background thread and form timer
        /// all process each test sequentially, in the order they are tested.
        /// 
        /// The first thing we do is see if we have the administrative privilege required to 
        /// create directories and save files in the video recording hierarchy.  If not, we 
        /// ask for that privilege.
        /// </summary>
        public void CheckForAdminTasksRequired_NewThread()
        {
            // Applies the application culture to this new thread before any resource strings are
            // read, as every thread entry point in this class does first.
            SyriRenCultureManager.SetThreadCulture();

            // An invalid root video folder ends the check as failed before any permissions are
            // tested; here the event is raised before the result is set.
            if (!G.VideoFileManager.IsRootVideoDirectoryValid)
            {
                EventHelper.FireEventAsync(OnCheckForAdminTasksRequiredComplete, this, EventArgs.Empty, G.WerksEventLog);
                m_Test_AdminTasksRequired.bTestResult = false;
                m_Test_AdminTasksRequired.bTestCompleted = true;
                return;
            }

            string appDataFolder = G.GetSettingsPerApplicationFolder();
            string videoFolder = G.VideoFileManager.RootVideoDirectory;
            // Finds which folder permissions and firewall entry are missing; an empty result means
            // no elevation is requested.
            AdminActions actions = GetAdminActionsNeeded(appDataFolder, videoFolder);
            string Arguments = string.Empty;
            string bulletList = string.Empty;

            if (actions != AdminActions.None)
            {
                // Builds the single argument string for the privileged action and the matching
                // bullet text shown to the user.
                PrepareArgumentsAndBulletList(ref actions, appDataFolder, videoFolder, ref Arguments, ref bulletList);
            }

            // Nothing to do: pass and report completion without prompting the user.
            if (actions == AdminActions.None)
            {
                m_Test_AdminTasksRequired.bTestResult = true;
                m_Test_AdminTasksRequired.bTestCompleted = true;
                EventHelper.FireEventAsync(OnCheckForAdminTasksRequiredComplete, this, EventArgs.Empty, G.WerksEventLog);
                return;
            }

            string Caption = MyResources.AdministratorPrivilegesRequired; ;


            StringBuilder sb = new StringBuilder(500);
            // The bullet list sits between the two general paragraphs, separated by blank lines.
            sb.Append(MyResources.AdminPrivilegesRequired_GeneralMsg_1);
            sb.AppendLine();
            sb.Append(bulletList);
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(MyResources.AdminPrivilegesRequired_GeneralMsg_2);

            m_mainForm.ShowModalMessageBox(sb.ToString(), Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

            // The exit code returned here is compared as a whole for success and for the no-admin
            // case, and read as a set of failure bits otherwise.
            AC.ExitCodes exitCode = G.PerformAdminAction(Arguments, 180000);

            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                "BEC, Admin Action arguments {0}, exit code 0x{1:x8}",
                Arguments, (int)exitCode), false);

            bool mustExit = false;

            if (exitCode != AC.ExitCodes.AC_EXITCODE_SUCCEED)
            {
                // The same StringBuilder is cleared and reused for the follow-up message.
                sb.Length = 0;

                // Without admin rights, any requested folder permission makes the application shut
                // down after the message; firewall or IP needs only add manual instructions and
                // let it continue.
                if (exitCode == AC.ExitCodes.AC_EXITCODE_NO_ADMIN)
                {
                    if ((actions & AdminActions.AppDataFolderPermission) != 0 ||
                        (actions & AdminActions.AppVideoFolderPermission) != 0)
                    {
                        mustExit = true;
                        sb.Append(MyResources.BEC_AdminCredentialsNotProvided_MustExit);
                    }
                    else
                    {
                        sb.Append(MyResources.BEC_AdminCredentialsNotProvided_CanContinue);
                        sb.Append(Environment.NewLine + Environment.NewLine);
                        if ((actions & AdminActions.WindowsFirewallUnblock) != 0)
                            sb.Append(GetManualInstructions_Firewall());
                        if ((actions & AdminActions.IpAddressSetup) != 0)
                            sb.Append(GetManualInstructions_IpConfig() + Environment.NewLine);
                    }
                }
                else
                {
                    // Other failures are read as bits, so an exit code carrying both the IP config
                    // and the firewall failure bits lists both sets of manual instructions.
                    if ((exitCode & AC.ExitCodes.AC_EXITCODE_FAIL_IP_CONFIG) != 0)
                        sb.Append(GetManualInstructions_IpConfig() + Environment.NewLine);
                    if ((exitCode & AC.ExitCodes.AC_EXITCODE_FAIL_FOLDERPERMISSION) != 0)
                        sb.Append(GetManualInstructions_FolderPermission(appDataFolder, videoFolder) + Environment.NewLine);
                    if ((exitCode & AC.ExitCodes.AC_EXITCODE_FAIL_WINDOWSFIREWALL) != 0)
                        sb.Append(GetManualInstructions_Firewall() + Environment.NewLine);
                }

                m_mainForm.ShowModalMessageBox(sb.ToString(), MyResources.BEC_UnableToCompleteAdministratorActions, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                if (mustExit)
                {
                    m_mainForm.ShutDown(true);
                }
                m_Test_AdminTasksRequired.bTestResult = false;
                m_Test_AdminTasksRequired.bTestCompleted = true;
            }

            m_Test_AdminTasksRequired.bTestResult = true;
            m_Test_AdminTasksRequired.bTestCompleted = true;
            EventHelper.FireEventAsync(OnCheckForAdminTasksRequiredComplete, this, EventArgs.Empty, G.WerksEventLog);
        }
        /// <summary>
        /// Attached only for the duration of RunWindowsFirewallTest in GetAdminActionsNeeded; the
        /// events are not acted on.
        /// </summary>
        void fwt_OnWindowsFirewallTestEvent(object sender, CFirewallTest.WindowsFirewallTestEventArgs e)
        {
        }
        /// <summary>
        /// Collects needed actions as flags: an unwritable app data folder, a video folder that
        /// exists but fails its permission test, and a Windows Firewall that does not list the
        /// application; a null or missing video folder adds nothing. Example: writable app data, a
        /// failing video folder and a firewall that does not list the application give
        /// AppVideoFolderPermission | WindowsFirewallUnblock, 0x06.
        /// </summary>
        private AdminActions GetAdminActionsNeeded(string strAppFolder, string strVideoFolder)
        {
            AdminActions actions = AdminActions.None;

            bool bFolderPermission = G.TestFolderWritePermissions(strAppFolder);

            if (!bFolderPermission)
            {
                actions |= AdminActions.AppDataFolderPermission;
            }

            if (strVideoFolder != null && Directory.Exists(strVideoFolder) &&
                !VideoManager.TestRootVideoDirectoryPermissions(strVideoFolder))
            {
                actions |= AdminActions.AppVideoFolderPermission;
            }

            CFirewallTest fwt = new CFirewallTest();
            if (fwt != null)
            {
                // Subscribed just around the call and removed straight after, so the temporary
                // tester keeps no handler pointing back at this object.
                fwt.OnWindowsFirewallTestEvent += fwt_OnWindowsFirewallTestEvent;
                bool bWindowsFirewallHasUs = fwt.RunWindowsFirewallTest();
                fwt.OnWindowsFirewallTestEvent -= fwt_OnWindowsFirewallTestEvent;

                if (!bWindowsFirewallHasUs)
                {
                    actions |= AdminActions.WindowsFirewallUnblock;
                }
            }

            return actions;
        }
        /// <summary>
        /// Builds one argument string from segments of the form ACTION$value$, with the firewall
        /// segment carrying both a display name and a path. The final '$' is trimmed and the whole
        /// string is wrapped in quotes. For example, video folder plus firewall gives
        /// "&lt;grant&gt;$D:\Video$&lt;allow&gt;$Calbelia Alert Commander$C:\App\app.exe".
        /// </summary>
        private void PrepareArgumentsAndBulletList(ref AdminActions ActionsNeeded,
                                                   string strAppFolder,
                                                   string strVideoFolder,
                                                   ref string Arguments,
                                                   ref string bulletList)
        {
            // Each needed action appends its own segment and bullet, always in the order app data,
            // video folder, firewall.
            if ((ActionsNeeded & AdminActions.AppDataFolderPermission) != 0)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "BEC, Requesting admin privilege for app data folder {0}",
                    strAppFolder), false);

                Arguments += string.Format(CultureInfo.InvariantCulture,
                    "\"{0}${1}\"",
                    AC.AdminActions.AC_ADMIN_GRANTFOLDERPERMISSION, strAppFolder);

                // Every bullet is preceded by a newline; the TrimStart below removes the one
                // before the first bullet.
                bulletList += Environment.NewLine + MyResources.AdminBullets_AppDataFolder;
            }

            if ((ActionsNeeded & AdminActions.AppVideoFolderPermission) != 0)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "BEC, Requesting admin privilege for video folder {0}",
                    strVideoFolder), false);

                Arguments += string.Format(CultureInfo.InvariantCulture,
                    "{0}${1}$",
                    AC.AdminActions.AC_ADMIN_GRANTFOLDERPERMISSION, strVideoFolder);

                bulletList += Environment.NewLine + MyResources.AdminBullets_VideoFolder;
            }

            if ((ActionsNeeded & AdminActions.WindowsFirewallUnblock) != 0)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "BEC, Requesting admin privilege for Windows Firewall"), false);

                string AppDisplayName = string.Format(CultureInfo.InvariantCulture,
                    "Calbelia Alert Commander");

                // The firewall entry is requested for the full path of the running executable.
                string executablePath = Application.ExecutablePath;

                Arguments += string.Format(CultureInfo.InvariantCulture,
                    "{0}${1}${2}$",
                    AC.AdminActions.AC_ADMIN_WINDOWSFIREWALLALLOW, AppDisplayName, executablePath);

                bulletList += Environment.NewLine + MyResources.AdminBullets_WindowsFirewall;
            }

            // Remove the trailing '$'.
            Arguments = Arguments.TrimEnd('$');
            bulletList = bulletList.TrimStart('\r', '\n');
            Arguments = string.Format(CultureInfo.InvariantCulture,
                "\"{0}\"", Arguments);
        }

        /// <summary>
        /// Builds the IP setup instructions from resource strings, chosen by OS and elevation: on
        /// Vista or later a non-elevated process gets one extra line that depends on whether it can
        /// elevate, and on older systems a non-elevated process gets an extra paragraph. Both paths
        /// end with the same two closing paragraphs before the text is passed to
        /// G.WrapStringToWidth.
        /// </summary>
        public string GetManualInstructions_IpConfig()
        {
            StringBuilder sbExplanation = new StringBuilder();

            sbExplanation.Append(MyResources.BEC_IpSetupInstructions_Heading);
            sbExplanation.Append(Environment.NewLine + Environment.NewLine);
            sbExplanation.Append(MyResources.BEC_IpSetupInstructions_1);
            sbExplanation.Append(Environment.NewLine + Environment.NewLine);

            if (UAC.IsVistaOrLater)
            {
                sbExplanation.Append(MyResources.BEC_IpSetupInstructions_Vista_1 + Environment.NewLine);

                if (!UAC.IsElevated())
                {
                    if (UAC.CanElevate())
                    {
                        sbExplanation.Append(MyResources.BEC_IpSetupInstructions_Vista_2 + Environment.NewLine);
                    }
                    else
                    {
                        sbExplanation.Append(MyResources.BEC_IpSetupInstructions_Vista_3 + Environment.NewLine);
                    }
                }

                sbExplanation.Append(MyResources.BEC_IpSetupInstructions_Vista_4 + Environment.NewLine);
            }
            else // XP
            {
                if (!UAC.IsElevated())
                {
                    sbExplanation.Append(MyResources.BEC_IpSetupInstructions_XP_NonAdmin_1 + Environment.NewLine);
                    sbExplanation.Append(Environment.NewLine);
                }

                sbExplanation.Append(MyResources.BEC_IpSetupInstructions_XP_2 + Environment.NewLine);
            }
            sbExplanation.Append(MyResources.BEC_IpSetupInstructions_Common_After_1 + Environment.NewLine);
            sbExplanation.Append(Environment.NewLine);
            sbExplanation.Append(MyResources.BEC_IpSetupInstructions_Common_After_2 + Environment.NewLine);

            
            return G.WrapStringToWidth(sbExplanation.ToString(), 450, new Font("Tahoma", 11, GraphicsUnit.Pixel));
        }
        /// <summary>
        /// Returns the firewall instructions followed by a blank line, so callers can append
        /// further sections directly after them.
        /// </summary>
        public string GetManualInstructions_Firewall()
        {
            StringBuilder sbExplanation = new StringBuilder();

            sbExplanation.Append(MyResources.BEC_WindowsFirewall_ManualInstructions);
            sbExplanation.Append(Environment.NewLine + Environment.NewLine);

            return sbExplanation.ToString();
        }
        /// <summary>
        /// Lists both folders, each indented by two spaces, under the instructions, whichever of
        /// them actually failed.
        /// </summary>
        public string GetManualInstructions_FolderPermission(string strAppFolder, string strVideoFolder)
        {
            StringBuilder sbExplanation = new StringBuilder();

            sbExplanation.Append(MyResources.BEC_FolderPermission_ManualInstructions);
            sbExplanation.Append(Environment.NewLine);
            sbExplanation.AppendFormat(CultureInfo.CurrentCulture, "  {0}", strAppFolder);
            sbExplanation.Append(Environment.NewLine);
            sbExplanation.AppendFormat(CultureInfo.CurrentCulture, "  {0}", strVideoFolder);
            sbExplanation.Append(Environment.NewLine);

            return sbExplanation.ToString();
        }
        #endregion // AdminTask

        #region WindowsFirewall
        /// <summary>
        /// Attaches the non-Windows firewall handler; strCaller only goes into the log, and a null
        /// tester is ignored.
        /// </summary>
        public void SubscribeToFirewallEvents(CFirewallTest fwt, string strCaller)
        {
            if (fwt != null)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "BEC, subscribing to firewall test events for {0}",
                    strCaller), false);
                fwt.OnNonWindowsFirewallTestEvent += new CFirewallTest.NonWindowsFirewallTestEventHandler(fwt_OnNonWindowsFirewallTestEvent);
            }
        }
        /// <summary>
        /// Finishes the firewall check from the tester's event and detaches itself, so each
        /// subscribed tester reports to this class once.
        /// </summary>
        void fwt_OnNonWindowsFirewallTestEvent(object sender, CFirewallTest.NonWindowsFirewallTestEventArgs e)
        {
            CFirewallTest fwt = (CFirewallTest)sender;
            if (fwt != null)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the handler attached in SubscribeToFirewallEvents.
                fwt.OnNonWindowsFirewallTestEvent -= new CFirewallTest.NonWindowsFirewallTestEventHandler(fwt_OnNonWindowsFirewallTestEvent);
                if (e.EventType == CFirewallTest.NonWindowsFirewallTestEventArgs.EventTypes.Success)
                {
                    m_Test_Firewall.bTestResult = true;
                }
                else
                {
                    m_Test_Firewall.bTestResult = false;

                    // The results form is shown only when u8NumCameras_Detected is below
                    // u8NumCamerasExpected and no stream is active; otherwise the failure is only
                    // logged.
                    if (G.CameraMgr.u8NumCameras_Detected < G.CameraMgr.u8NumCamerasExpected
                        && !G.CameraMgr.GetAnyStreamingActive())
                    {
                        fwt.DisplayFirewallTestResultsForm();
                    }
                    else
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "BEC, firewall warning dialog skipped because all expected cameras are found"), false);
                    }
                }
            }
            else
            {
                m_Test_Firewall.bTestResult = false;
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "BEC, null fwt in fwt_OnNonWindowsFirewallTestEvent"), true);
            }
            // Set on every path, including a null sender, so once the event fires the firewall
            // check no longer holds back later checks.
            m_Test_Firewall.bTestCompleted = true;
        }
        #endregion // WindowsFirewall

        /// <summary>
        /// Setting this false lets Timer_Update run again, but it only starts checks still left in
        /// m_activeTests, which is empty after a full pass.
        /// </summary>
        public bool bOneTimeTestsComplete
        {
            get { return m_bOneTimeTestsComplete; }
            set { m_bOneTimeTestsComplete = value; }
        }

        #region Internal flags
        /// <summary>
        /// Reads and writes the password match check's result directly, so a write here also logs
        /// and raises TestResultChanged.
        /// </summary>
        public bool bLocalAdapterPasswordMatch
        {
            get { return m_Test_PasswordMatch.bTestResult; }
            set { m_Test_PasswordMatch.bTestResult = value; }
        }

        #endregion // Internal flags

        #region Client Message
        /// <summary>
        /// The actual messages and processing is in WerksMessages.cs.  This just kicks it off for the real world.
        /// Some kind of mock-up could be utilized to fake out that part for testing, so we want to keep that aspect
        /// of it separate from the tester for this part.
        /// </summary>
        public void DisplayClientMessage_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            // The check completes as soon as StartupCheckForMessages returns on this thread.
            WerksMessages.StartupCheckForMessages();
            m_Test_ClientMessage.bTestCompleted = true;
        }
        #endregion // Client Message

        #region First Run Wizard
        /// <summary>
        /// Re-enters itself on the UI thread through a synchronous Invoke, so the starting
        /// background thread waits until the wizard closes. On the UI thread it disables and closes
        /// the splash screen before showing the modal wizard, then saves state and records whether
        /// the wizard was finished as the result.
        /// </summary>
        public void DoFirstRunWizard_NewThread()
        {
            if (m_mainForm.InvokeRequired)
            {
                m_mainForm.Invoke(new MethodInvoker(DoFirstRunWizard_NewThread), null);
            }
            else
            {
                G.bWantSplashScreen = false;
                G.WerksSplashScreen.Close();

                WizardForm.ShowModalFirstRunWizard(m_mainForm, true);

                m_mainForm.SaveState();
                m_Test_FirstRunWizard.bTestResult = m_mainForm.bFirstRunWizardComplete;
                m_Test_FirstRunWizard.bTestCompleted = true;
            }
        }
        #endregion // First Run Wizard

        #region Online Credentials
        private void CheckOnlineCredentials_BackgroundThread(object state)
        {
            SyriRenCultureManager.SetThreadCulture();

            // Only an InvalidCredentials last response fails the check; any other response type
            // passes.
            if (m_onlineManager.LastResponseType == Syriren.Core.Types.RemoteViewing.ResponseType.InvalidCredentials)
            {
                m_Test_OnlineCredentials.bTestResult = false;

                // Invoke waits, so completion below is set only after the user has dismissed the
                // message and the logout attempt has returned.
                G.MainForm.Invoke(new MethodInvoker(delegate()
                {
                    G.MainForm.ShowModalMessageBox(MyResources.AccountCredentialsChanged,
                                                   MyResources.ApplicationName,
                                                   MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                                                   MessageBoxDefaultButton.Button1);

                    G.MainForm.LoginManager.TryLogout(false);
                }));           
            }
            else
            {
                m_Test_OnlineCredentials.bTestResult = true;
            }
            m_Test_OnlineCredentials.bTestCompleted = true;
        }
        #endregion // Online Credentials

        #region Active Site
        /// <summary>
        /// Without a user name the check ends as failed at once. Otherwise it tries to reuse the
        /// last active site and falls back to a selection dialog on the UI thread.
        /// </summary>
        private void ChooseActiveSite_BackgroundThread(object state)
        {
            SyriRenCultureManager.SetThreadCulture();

            if (string.IsNullOrEmpty(m_onlineManager.UserName))
            {
                m_Test_ChooseSite.bTestResult = false;
                m_Test_ChooseSite.bTestCompleted = true;
                m_Test_ChooseSite.bTestStarted = false;
                G.MainForm.HandleFullscreenStartupMode();
                return;
            }

            Site.ISiteManager siteManager = m_onlineManager.SiteManager;

            Site.ISite activeSite = null;

            // If there was a last active site, find that
            if (!string.IsNullOrEmpty(siteManager.LastActiveSiteId))
            {
                // Work item #3265
                if (CPers.CompareReadFileVersionToVersion(0, 0, 0) > 0 && CPers.CompareReadFileVersionToVersion(3, 4, 0) < 0)
                {
                    // Applies when CPers places the read settings file version above 0.0.0 and
                    // below 3.4.0: automatic reselection is turned on only for at most one site.
                    // Example: two saved sites turn it off, so the user is asked to choose.
                    int numSites = siteManager.Sites.Count;
                    if (numSites > 1)
                    {
                        siteManager.AutomaticallySelectLastActiveSite = false;
                    }
                    else
                    {
                        siteManager.AutomaticallySelectLastActiveSite = true;
                    }
                    G.WerksEventLog.Write(Logging.LogLevel.Info,
                                          string.Format(CultureInfo.InvariantCulture,
                                                        "ChooseActiveSite_BackgroundThread: Upgrading from version older than 3.4.  Site count: {0}, AutomaticallySelectLastActiveSite: {1}",
                                                        numSites, siteManager.AutomaticallySelectLastActiveSite));
                }

                // When automatic reselection is off, activeSite stays null and the dialog path
                // below is taken even though a last site id exists.
                if (siteManager.AutomaticallySelectLastActiveSite == true)
                {
                    activeSite = siteManager.FindSiteByStringId(siteManager.LastActiveSiteId);
                }
            }

            // If we still couldn't find active site, prompt the user
            if (activeSite == null)
            {
                // Work item #3336
                m_mainForm.BeginInvoke(new MethodInvoker(ChooseActiveSite_ShowDialog), null);
                // BeginInvoke does not wait, so this thread returns with the check still pending;
                // ChooseActiveSite_ShowDialog completes it on the UI thread.
                return;
            }

            // The site is made active and the window manager finalized before completion is
            // signalled, so the next check already sees the chosen site.
            m_onlineManager.SiteManager.ActiveSite = activeSite;
            m_Test_ChooseSite.bTestResult = true;
            G.MainForm.FinalizeWindowManagerAfterSiteSelection();
            m_Test_ChooseSite.bTestCompleted = true;
            m_Test_ChooseSite.bTestStarted = false;

            G.MainForm.HandleFullscreenStartupMode();
        }

        /// <summary>
        /// Repeats the modal site dialog until ShowModal returns true, so the check never ends
        /// without a choice, then passes the check on the UI thread.
        /// </summary>
        private void ChooseActiveSite_ShowDialog()
        {
            bool bForNewSelection = true;
            bool bCancel = false;

            while (!Site.ChooseSiteDialog.ShowModal(bForNewSelection, bCancel))
            {
            }

            m_Test_ChooseSite.bTestResult = true;
            G.MainForm.FinalizeWindowManagerAfterSiteSelection();
            m_Test_ChooseSite.bTestCompleted = true;

            G.MainForm.HandleFullscreenStartupMode();
        }
        #endregion // Active Site

        #region Password Match
        /// <summary>
        /// Counts calls to RetryOrStopCheckForPasswordMatch; never reset, so the limit covers the
        /// whole lifetime of this instance.
        /// </summary>
        private int m_passwordMatchRetry = 0;
        /// <summary>
        /// One-shot timeout timer, null whenever no timeout is pending; each path that completes
        /// the check detaches the handler, stops the timer and clears the field first.
        /// </summary>
        private System.Timers.Timer m_Timer_PasswordMatchTimeout = null;

        /// <summary>
        /// Looks up the security service, reads the HomePlug interface and device type, and only
        /// for the two handled device types compares the stored key with the local hardware. A
        /// match passes; a mismatch runs the interactive IssuePasswordMismatchWarning flow before
        /// completing; any other answer, or an exception, goes through
        /// RetryOrStopCheckForPasswordMatch. Other device types, including none present, complete
        /// as passed without a comparison.
        /// </summary>
        private void CheckForPasswordMatch_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            try
            {
                // Step 1
                HostService clientSecurityService =
                    SyriRen.Werks.Wasatch.DormeRaManager.Client.ServiceManager.
                    FindService("MeldeTo:Client:Service:Security") as HostService;

                if (clientSecurityService != null)
                {
                    // Step 2
                    IMeldeToNetworkInterfaceHomePlug networkInterfaceHomePlug = clientSecurityService.NetworkInterfaceHomePlug;
                    if (networkInterfaceHomePlug != null)
                    {
                        // Step 3
                        HomePlugAVDeviceType adapterType =
                            networkInterfaceHomePlug.HomePlugDeviceType;
                        if (adapterType == HomePlugAVDeviceType.Calbelia ||
                            adapterType == HomePlugAVDeviceType.HomePlugAV)
                        {
                            // Step 4
                            PasswordResult result = clientSecurityService.SecurityKeyMatchesLocalHardware;
                            if (result == PasswordResult.PasswordMatches)
                            {
                                if (m_Timer_PasswordMatchTimeout != null)
                                {
                                    m_Timer_PasswordMatchTimeout.Elapsed -= new ElapsedEventHandler(m_Timer_PasswordMatchTimeout_Elapsed);
                                    m_Timer_PasswordMatchTimeout.Stop();
                                    m_Timer_PasswordMatchTimeout = null;
                                }
                                m_Test_PasswordMatch.bTestResult = true;
                                m_Test_PasswordMatch.bTestCompleted = true;
                            }
                            else if (result == PasswordResult.PasswordMismatches)
                            {
                                if (m_Timer_PasswordMatchTimeout != null)
                                {
                                    m_Timer_PasswordMatchTimeout.Elapsed -= new ElapsedEventHandler(m_Timer_PasswordMatchTimeout_Elapsed);
                                    m_Timer_PasswordMatchTimeout.Stop();
                                    m_Timer_PasswordMatchTimeout = null;
                                }
                                // Blocks this thread until the user has finished or cancelled the
                                // key prompts.
                                IssuePasswordMismatchWarning();
                                m_Test_PasswordMatch.bTestCompleted = true;
                            }
                            else
                            {
                                G.WerksEventLog.Write(Logging.LogLevel.Warn,
                                    string.Format(CultureInfo.InvariantCulture,
                                        "BEC, CheckForPasswordMatch: SecurityKeyMatchesLocalHardware returned {0}.  Retry or stop.",
                                        result));
                                RetryOrStopCheckForPasswordMatch();
                            }
                        }
                        else
                        {
                            if (m_Timer_PasswordMatchTimeout != null)
                            {
                                m_Timer_PasswordMatchTimeout.Elapsed -= new ElapsedEventHandler(m_Timer_PasswordMatchTimeout_Elapsed);
                                m_Timer_PasswordMatchTimeout.Stop();
                                m_Timer_PasswordMatchTimeout = null;
                            }

                            // Both skip cases pass; only the log text tells apart a missing device
                            // from an unhandled device type.
                            if (adapterType == HomePlugAVDeviceType.NotPresent)
                            {
                                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                    "BEC, CheckForPasswordMatch test skipped (HomePlugAV device not found)"), false);
                            }
                            else
                            {
                                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                    "BEC, CheckForPasswordMatch test skipped (HomePlugAV device isn't Calbelia HomePlugAV PowerBridge)"), false);
                            }
                            m_Test_PasswordMatch.bTestCompleted = true;
                            m_Test_PasswordMatch.bTestResult = true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(Logging.LogLevel.Error,
                    string.Format(CultureInfo.InvariantCulture,
                        "BEC, CheckForPasswordMatch: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                try
                {
                    RetryOrStopCheckForPasswordMatch();
                }
                catch (Exception ex2)
                {
                    G.WerksEventLog.Write(Logging.LogLevel.Error,
                        string.Format(CultureInfo.InvariantCulture,
                            "BEC, CheckForPasswordMatch: Unexpected error in exception handling {0}: {1}",
                            System.Reflection.MethodBase.GetCurrentMethod().Name, ex2));
                }
            }
        }
        /// <summary>
        /// Within the retry limit it arms or re-arms the 15 second one-shot timer, whose Elapsed
        /// handler ends the check as failed; past the limit it stops the timer and ends the check
        /// as passed. Example: the fourth call sees the counter at 3, stops, and logs 4 because the
        /// counter was already incremented.
        /// </summary>
        private void RetryOrStopCheckForPasswordMatch()
        {
            if (m_passwordMatchRetry++ < _passwordMatchRetryMax)
            {
                // Reuses an existing timer, so a re-arm restarts the same countdown rather than
                // adding a second handler.
                if (m_Timer_PasswordMatchTimeout == null)
                {
                    m_Timer_PasswordMatchTimeout = new System.Timers.Timer();
                    m_Timer_PasswordMatchTimeout.Elapsed += new ElapsedEventHandler(m_Timer_PasswordMatchTimeout_Elapsed);
                }
                if (m_Timer_PasswordMatchTimeout != null)
                {
                    m_Timer_PasswordMatchTimeout.Interval = 15000;
                    // AutoReset false makes Elapsed fire once per Start.
                    m_Timer_PasswordMatchTimeout.AutoReset = false;
                    m_Timer_PasswordMatchTimeout.Start();
                }
            }
            else
            {
                if (m_Timer_PasswordMatchTimeout != null)
                {
                    m_Timer_PasswordMatchTimeout.Elapsed -= new ElapsedEventHandler(m_Timer_PasswordMatchTimeout_Elapsed);
                    m_Timer_PasswordMatchTimeout.Stop();
                    m_Timer_PasswordMatchTimeout = null;
                }
                G.WerksEventLog.Write(Logging.LogLevel.Warn,
                    string.Format(CultureInfo.InvariantCulture,
                        "BEC, CheckForPasswordMatch: Stopping after {0} retries.",
                        m_passwordMatchRetry));
                m_Test_PasswordMatch.bTestCompleted = true;
                m_Test_PasswordMatch.bTestResult = true;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so the culture is set here; the
        /// handler detaches itself, drops the timer and completes the check as failed with an
        /// inconclusive result.
        /// </summary>
        private void m_Timer_PasswordMatchTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            SyriRenCultureManager.SetThreadCulture();

            m_Timer_PasswordMatchTimeout.Elapsed -= new ElapsedEventHandler(m_Timer_PasswordMatchTimeout_Elapsed);
            m_Timer_PasswordMatchTimeout = null;

            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                "BEC, CheckForPasswordMatch test timed out with inconclusive result."), true);

            m_Test_PasswordMatch.bTestResult = false;
            m_Test_PasswordMatch.bTestCompleted = true;
        }

        /// <summary>
        /// Keeps the current user name, stores newKey as the current password, then asks the
        /// service to change the encryption password to newKey; only the ChangeSecurityKey result
        /// decides the return value.
        /// </summary>
        private bool SetLocalSecurityKey(HostService clientSecurityService, string newKey)
        {
            string strOldName;
            string strOldPassword;
            clientSecurityService.GetCurrentCredentials(out strOldName, out strOldPassword);
            clientSecurityService.SetCurrentCredentials(strOldName, newKey);
            LNRESULT result = clientSecurityService.ChangeSecurityKey(ChangeSecurityKeyMode.ChangeEncryptionPassword, newKey, null);
            if (LNRESULT_Check.Succeeded(result))
            {
                G.WerksEventLog.Write(Logging.LogLevel.Info,
                    string.Format(CultureInfo.InvariantCulture,
                        "BEC, CheckForPasswordMatch: Changing security key succeeded. result={0}",
                            result));
                return true;

            }
            else
            {
                G.WerksEventLog.Write(Logging.LogLevel.Error,
                    string.Format(CultureInfo.InvariantCulture,
                        "BEC, CheckForPasswordMatch: Changing security key ran into an error: ChangeSecurityKey result={0}",
                        result));
                return false;
            }
        }

        #region Invoke style modal dialogs, task prompt and security key mismatch retry

        private delegate string PromptPasswordMismatchWarning_Delegate(string caption, string description, string label);
        /// <summary>
        /// Marshals itself to the UI thread with a synchronous Invoke and returns the entered text
        /// after OK, or null for any other dialog result, which the caller treats as cancel.
        /// </summary>
        private string PromptPasswordMismatchWarning(string caption, string description, string label)
        {
            if (m_mainForm.InvokeRequired)
            {
                return m_mainForm.Invoke(new PromptPasswordMismatchWarning_Delegate(PromptPasswordMismatchWarning), new object[] { caption, description, label }) as string;
            }
            else
            {
                using (TaskPrompt taskPrompt = new TaskPrompt())
                {
                    taskPrompt.Caption = caption;
                    taskPrompt.Description = description;
                    taskPrompt.Label = label;
                    DialogResult result = taskPrompt.ShowDialog(m_mainForm.FormInstance);
                    return (result == DialogResult.OK) ? taskPrompt.Result : null;
                }
            }
        }

        private delegate DialogResult ShowSecurityKeyMismatchRetryDialog_Delegate();
        /// <summary>
        /// Same pattern: shows the retry dialog on the UI thread and hands its DialogResult back to
        /// the calling thread.
        /// </summary>
        private DialogResult ShowSecurityKeyMismatchRetryDialog()
        {
            if (m_mainForm.InvokeRequired)
            {
                return (DialogResult)m_mainForm.Invoke(new ShowSecurityKeyMismatchRetryDialog_Delegate(ShowSecurityKeyMismatchRetryDialog), null);
            }
            else
            {
                using (SecurityKeyMismatchRetryDialog retryDialog = new SecurityKeyMismatchRetryDialog())
                {
                    return retryDialog.ShowDialog(m_mainForm.FormInstance);
                }
            }
        }

        #endregion // Invoke style modal dialogs, task prompt and security key mismatch retry

        // work item #3085, show the dialog with information and ask for password.
        private delegate bool IssuePasswordMismatchWarning_Delegate();
        /// <summary>
        /// Runs its prompt loop off the UI thread: when called on the UI thread it runs itself
        /// through the delegate's BeginInvoke and waits for the answer, otherwise it runs the loop
        /// directly. Returns true only when a key was accepted and stored.
        /// </summary>
        public bool IssuePasswordMismatchWarning()
        {
            if (!m_mainForm.InvokeRequired)
            {
                IssuePasswordMismatchWarning_Delegate del = new IssuePasswordMismatchWarning_Delegate(IssuePasswordMismatchWarning);
                // The delegate's BeginInvoke runs this same method on a pool thread, where
                // InvokeRequired is true, so the else branch executes there.
                IAsyncResult asyncResult = del.BeginInvoke(null, null);
                asyncResult.AsyncWaitHandle.WaitOne();
                asyncResult.AsyncWaitHandle.Close();
                return del.EndInvoke(asyncResult);
            }
            else
            {
                try
                {
                    // Work item #3751
                    HostService clientSecurityService =
                        SyriRen.Werks.Wasatch.DormeRaManager.Client.ServiceManager.
                        FindService("MeldeTo:Client:Service:Security") as HostService;

                    if (clientSecurityService != null)
                    {
                        bool bPasswordProvided = false;

                        bool bDone = false;
                        // Each round: cancelling the prompt ends with no key, a key the device
                        // accepts is stored, and a rejected key asks Retry, Abort or other.
                        // Example: a wrong key, then Retry, then a right key that stores
                        // successfully returns true after two rounds.
                        while (!bDone)
                        {
                            string securityKeyNew = PromptPasswordMismatchWarning(
                                FirstRunWizardResources.SecurityKeyMismatchCaption,
                                FirstRunWizardResources.SecurityKeyMismatchDescription,
                                FirstRunWizardResources.SecurityKeyMismatchLabel);

                            if (securityKeyNew == null)
                            {
                                bDone = true;
                                bPasswordProvided = false;
                                continue;
                            }

                            bool bPasswordSet = false;
                            bool bRetry = false;

                            // The entered key is checked against the device before anything is
                            // stored locally.
                            if (clientSecurityService.NetworkInterfaceHomePlug.IsHomePlugDevicePasswordMatch(securityKeyNew) == LNRESULT.LNR_OK)
                            {
                                bPasswordSet = SetLocalSecurityKey(clientSecurityService, securityKeyNew);
                            }
                            else
                            {
                                // ask for retry
                                DialogResult result = ShowSecurityKeyMismatchRetryDialog();

                                // Retry loops back to the prompt; Abort stores a null key, the
                                // "use default" choice named in the log; any other answer ends the
                                // loop with no key.
                                if (result == DialogResult.Retry)
                                {
                                    bRetry = true;
                                }
                                else if (result == DialogResult.Abort)
                                {
                                    G.WerksEventLog.Write(Logging.LogLevel.Error,
                                        string.Format(CultureInfo.InvariantCulture,
                                            "BEC IssuePasswordMismatchWarning: The user entered a security key that did not match the HomePlug password, and chose to 'use default' when asked to retry."));
                                    bPasswordSet = SetLocalSecurityKey(clientSecurityService, null);
                                }
                                else
                                {
                                    G.WerksEventLog.Write(Logging.LogLevel.Error,
                                        string.Format(CultureInfo.InvariantCulture,
                                            "BEC IssuePasswordMismatchWarning: The user entered a security key that did not match the HomePlug password, but cancelled when asked to retry."));
                                }
                            }
                            // end of work item #3751

                            if (bPasswordSet)
                            {
                                bDone = true;
                                bPasswordProvided = true;
                            }
                            else if (bRetry)
                            {
                                bDone = false;
                            }
                            else
                            {
                                bDone = true;
                                bPasswordProvided = false;
                            }
                        }
                        if (!bPasswordProvided)
                        {
                            // Logs the service's current match result to record the state left
                            // behind when no key was stored.
                            G.WerksEventLog.Write(Logging.LogLevel.Error,
                                string.Format(CultureInfo.InvariantCulture,
                                    "BEC IssuePasswordMismatchWarning: SecurityKey doesn't match local HomePlugAV device password, error: {0}.",
                                    clientSecurityService.SecurityKeyMatchesLocalHardware));
                        }
                        return bPasswordProvided;
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(
                        string.Format(CultureInfo.InvariantCulture,
                            "Unexpected exception in {0}.{1}.\r\n{2}",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            ex));
                }
                // Reached when the security service is not found or an exception was logged.
                return false;
            }
        }
        #endregion // Password Match

        #region Firewall
        private void DoFirewallTests()
        {
        }
        #endregion // Firewall

        #region Known bad video drivers
        /// <summary>
        /// Compares each graphics adapter found against the problem list in the shared XML, first
        /// by driver name or device identifier, then by driver version ranges; the first hit is
        /// logged in full, shown to the user and fails the check. A missing list or no adapters
        /// passes, and an exception in the scan is logged and passes unless a bad adapter was
        /// already found.
        /// </summary>
        private void CheckForKnownBadVideoDrivers_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            CMeldeToDxCam.IGraphicsAdapterInformationItem BadAdapter = null;
            Version version = null;

            if (m_graphicsAdaptersConfig != null)
            {
                try
                {
                    CMeldeToDxCam.IGraphicsAdapterInformationList list = null;

                    CMeldeToDxCam.FindGraphicsAdaptersInformation(out list);

                    if ( list != null )
                    {
                        int nSize = list.Count;
                        // Stops at the first bad adapter found.
                        for ( int i = 0; i < nSize && BadAdapter == null; ++i )
                        {
                            CMeldeToDxCam.IGraphicsAdapterInformationItem item = list[i];
                            if ( item != null )
                            {
                                // Matches a ProblemGraphicsAdapter entry whose driver attribute
                                // equals the adapter's driver or whose deviceIdentifier attribute
                                // equals its identifier formatted with the B specifier.
                                string xpath = string.Format(CultureInfo.InvariantCulture, "/{0}:GraphicsAdapters/{0}:ProblemGraphicsAdapters/{0}:ProblemGraphicsAdapter[@driver='{1}' or @deviceIdentifier='{2:B}']", 
                                                             _graphicsAdaptersConfigSelectionNamespacePrefix,
                                                             item.Driver, item.DeviceIdentifier);
                                XmlNode node = m_graphicsAdaptersConfig.SelectSingleNode(xpath);

                                if (node != null)
                                {
                                    Version nodeVersion = CMeldeToDxCam.VersionFromGRAPHICSADAPTERDRIVERVERSION(item.DriverVersion);

                                    string xpath2 = string.Format(CultureInfo.InvariantCulture, "{0}:BadDriverVersionRange",
                                                                 _graphicsAdaptersConfigSelectionNamespacePrefix);
                                    XmlNodeList versionRanges = m_graphicsAdaptersConfig.SelectNodes(node, xpath2);

                                    // An entry with no BadDriverVersionRange children marks every
                                    // driver version of that adapter as bad.
                                    if (versionRanges == null || versionRanges.Count < 1)
                                    {
                                        BadAdapter = item;
                                        version = nodeVersion;
                                        break;
                                    }

                                    foreach (XmlElement range in versionRanges)
                                    {
                                        Version bottom = new Version(0, 0, 0, 0);
                                        Version top = new Version(int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);

                                        string minInclusive = range.GetAttribute("minInclusive");
                                        string maxInclusive = range.GetAttribute("maxInclusive");

                                        if (!string.IsNullOrEmpty(minInclusive))
                                        {
                                            bottom = new Version(minInclusive);
                                        }

                                        if (!string.IsNullOrEmpty(maxInclusive))
                                        {
                                            top = new Version(maxInclusive);
                                        }

                                        if (nodeVersion >= bottom && nodeVersion <= top)
                                        {
                                            BadAdapter = item;
                                            version = nodeVersion;
                                            // Leaves only the range loop; the outer loop then ends
                                            // because BadAdapter is now set.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(
                        string.Format(CultureInfo.InvariantCulture,
                            "Unexpected exception in {0}.{1}.\r\n{2}",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            ex));
                }
            }

            if (BadAdapter != null && version != null)
            {
                string strBadAdapterInfo = (string.Format(CultureInfo.InvariantCulture,
                    "BEC, known-bad video driver found:\r\n" +
                    "Driver:              {0}\r\n" +
                    "Description:         {1}\r\n" +
                    "Device Name:         {2}\r\n" +
                    "Driver Version:      {3}\r\n" +
                    "Vendor Id:           {4}\r\n" +
                    "Device Id:           {5}\r\n" +
                    "Sub-System Id:       {6}\r\n" +
                    "Revision:            {7}\r\n" +
                    "Device Identifier:   {8}\r\n" +
                    "WHQL Level:          {9}",
                    BadAdapter.Driver,
                    BadAdapter.Description,
                    BadAdapter.DeviceName,
                    version,
                    BadAdapter.VendorId,
                    BadAdapter.DeviceId,
                    BadAdapter.SubSysId,
                    BadAdapter.Revision,
                    BadAdapter.DeviceIdentifier,
                    BadAdapter.WHQLLevel));
                G.WerksEventLog.Write(Logging.LogLevel.Error, strBadAdapterInfo);

                // Invoke waits for the warning dialog to close, so the failing result is set only
                // after the user has seen it.
                ShowKnownBadVideoDriverWarning(BadAdapter.Description, version);

                m_Test_VideoDriverRev.bTestResult = false;
            }
            else
            {
                m_Test_VideoDriverRev.bTestResult = true;
            }
            m_Test_VideoDriverRev.bTestCompleted = true;
        }
        private delegate void ShowKnownBadVideoDriverWarning_Delegate(string graphicsAdapterDescription, Version driverVersion);
        /// <summary>
        /// Marshals itself to the UI thread with a synchronous Invoke and shows the driver warning
        /// modally, owned by the main form.
        /// </summary>
        private void ShowKnownBadVideoDriverWarning(string graphicsAdapterDescription, Version driverVersion)
        {
            if (m_mainForm.InvokeRequired == true)
            {
                m_mainForm.Invoke(new ShowKnownBadVideoDriverWarning_Delegate(ShowKnownBadVideoDriverWarning), new object[] { graphicsAdapterDescription, driverVersion });
            }
            else
            {
                using (VideoDriverWarningForm dlg = new VideoDriverWarningForm(graphicsAdapterDescription, driverVersion))
                {
                    dlg.ShowDialog(this.m_mainForm.FormInstance);
                }
            }
        }
        #endregion // Known bad video drivers

        #region Convert old video files
        /// <summary>
        /// Calls ConvertOldVideoFiles on the shared converter once; if another thread holds the
        /// lock it returns without touching the check, leaving completion to that run. Afterwards
        /// it clears G.bNeedWorkOnOldFiles, which also satisfies this check's skip rule, and drops
        /// the stored progress form reference when that form is no longer visible.
        /// </summary>
        private void ConvertOldVideoFiles_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            if (Monitor.TryEnter(m_lockCheckConvertOldVideoFiles_NewThread))
            {
                G.VideoFileFormatConverter.ConvertOldVideoFiles();

                G.bNeedWorkOnOldFiles = false;
                // Held while testing and clearing the shared progress form reference, so code
                // using the same lock sees either the form or null.
                lock (G.VideoConvertProgressFormLock)
                {
                    // some kind of race condition where the form is returning true but it's already closed?
                    if (G.VideoConvertProgressForm != null && !G.VideoConvertProgressForm.bFormVisible)
                    {
                        G.VideoConvertProgressForm = null;
                    }
                }

                m_Test_ConvertOldVideoFiles.bTestResult = true;
                m_Test_ConvertOldVideoFiles.bTestCompleted = true;

                Monitor.Exit(m_lockCheckConvertOldVideoFiles_NewThread);
            }
        }
        #endregion // Convert old video files

        #region Time zone change rebuild
        /// <summary>
        /// Baseline for the time zone check: the settings save time, its string form and the zone
        /// name, filled from the main form's original settings values on the first run and replaced
        /// after a rebuild.
        /// </summary>
        string m_dateTimeForTimeZoneCheckString = null;
        /// <summary>
        /// Placeholder value; the first run replaces it before it is compared.
        /// </summary>
        DateTime m_dateTimeForTimeZoneCheck = DateTime.Now;
        string m_lastTimeZoneNameForTimeZoneCheck = null;
        /// <summary>
        /// isn't even a test, but we want similar functionality, and it's a natural to add to the list.
        /// </summary>
        public void CheckForTimeZoneChangeRequiringVideoFileRebuild()
        {
            ThreadHelpers.StartNewBackgroundThread(CheckForTimeZoneChangeRequiringVideoFileRebuild_NewThread, null);
        }
        private void CheckForTimeZoneChangeRequiringVideoFileRebuild_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            // Another check or its warning is still running; return without touching this check's
            // state.
            if (m_checkingForTimeZoneChangeRequiringVideoFileRebuild)
            {
                return;
            }
            Thread.MemoryBarrier();
            m_checkingForTimeZoneChangeRequiringVideoFileRebuild = true;

            // get the time the video settings file was saved last time originally
            if (string.IsNullOrEmpty(m_dateTimeForTimeZoneCheckString))
            {
                m_dateTimeForTimeZoneCheck = G.MainForm.SettingsFileLastSaveTimeOriginal;
                m_dateTimeForTimeZoneCheckString = G.MainForm.SettingsFileLastSaveTimeStringOriginal;
                m_lastTimeZoneNameForTimeZoneCheck = G.MainForm.SettingsFileTimeZoneNameOriginal;
            }

            // A missing save time string or zone name leaves nothing to compare, so the check
            // passes.
            if (!string.IsNullOrEmpty(m_dateTimeForTimeZoneCheckString) &&
                !string.IsNullOrEmpty(m_lastTimeZoneNameForTimeZoneCheck))
            {
                // The stored save time is converted to a string again now; only when that no
                // longer equals the string saved with the settings is the zone name compared.
                // Example: an unchanged zone gives the same string, and the check passes without
                // asking.
                string checkTimeString = G.MainForm.ConvertSettingsFileSaveTimeToString(m_dateTimeForTimeZoneCheck);

                // test to see if the time zone actually changed.
                if (m_dateTimeForTimeZoneCheckString != checkTimeString)
                {
                    // get the current time zone
                    string currentTimeZoneName = DateTime.Now.IsDaylightSavingTime() ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName;

                    // Warns only when the zone name differs and the video file manager reports
                    // UsedBytes above zero; otherwise the check passes.
                    if (m_lastTimeZoneNameForTimeZoneCheck != currentTimeZoneName && G.VideoFileManager.TotalDiskSpaceUsed.UsedBytes > 0)
                    {
                        G.WerksEventLog.Write(Logging.LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
                            "{0}.{1} detected that the time zone has changed from '{2}' to '{3}'. Warning user, and requesting rebuild",
                            MethodBase.GetCurrentMethod().DeclaringType.Name,
                            MethodBase.GetCurrentMethod().Name,
                            m_lastTimeZoneNameForTimeZoneCheck,
                            currentTimeZoneName));
                        // The warning method itself finishes the check and clears the in-progress
                        // flag on both OK and Cancel.
                        ShowTimeZoneChangeRequiringVideoFileRebuildWarning(m_lastTimeZoneNameForTimeZoneCheck, currentTimeZoneName);
                    }
                    else
                    {
                        m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestResult = true;
                        m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestCompleted = true;
                        m_checkingForTimeZoneChangeRequiringVideoFileRebuild = false;
                    }
                }
                else
                {
                    m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestResult = true;
                    m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestCompleted = true;
                    m_checkingForTimeZoneChangeRequiringVideoFileRebuild = false;
                }
            }
            else
            {
                m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestResult = true;
                m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestCompleted = true;
                m_checkingForTimeZoneChangeRequiringVideoFileRebuild = false;
            }
        }
        private delegate void ShowTimeZoneChangeRequiringVideoFileRebuildWarning_Delegate(string timeZoneOriginal, string timeZoneCurrent);
        /// <summary>
        /// Asks the user on the UI thread whether to rebuild. OK pauses archivers and live
        /// streaming, runs the rebuild dialog and saves state, resuming both in finally even when
        /// the rebuild throws; the baseline then moves to the current time and zone so the same
        /// change is not reported again. Cancel logs, explains the consequence and ends the check
        /// as failed.
        /// </summary>
        private void ShowTimeZoneChangeRequiringVideoFileRebuildWarning(string timeZoneOriginal, string timeZoneCurrent)
        {
            if (m_mainForm.InvokeRequired)
            {
                m_mainForm.Invoke(new ShowTimeZoneChangeRequiringVideoFileRebuildWarning_Delegate(ShowTimeZoneChangeRequiringVideoFileRebuildWarning), new object[] { timeZoneOriginal, timeZoneCurrent });
            }
            else
            {
                DialogResult result = m_mainForm.ShowModalMessageBox(string.Format(CultureInfo.CurrentCulture,
                                                                          MyResources.VideoFileManager_TimeZoneChangedRequiringRebuild_Message,
                                                                          timeZoneOriginal, timeZoneCurrent),
                                                                     MyResources.VideoFileManager_TimeZoneChangedRequiringRebuild_Title,
                                                                     MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.OK)
                {
                    try
                    {
                        MeldeToMediaRecordingArchiveManager.PauseAllArchivers(true);

                        G.CameraMgr.LiveVideoStreamingEnabled(false);
                        G.WerksEventLog.Write(Logging.LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
                          "{0}.{1} launching rebuild all due to time zone change from '{2}' to '{3}'.",
                          MethodBase.GetCurrentMethod().DeclaringType.Name,
                          MethodBase.GetCurrentMethod().Name,
                          timeZoneOriginal,
                          timeZoneCurrent));
                        RecordedVideo.VideoFileOperationDialog.CreateAndShowDialog_RebuildAllCameraSegmentsIndex(m_mainForm.FormInstance,
                            MyBitmaps.CommandCenterIcon, MyResources.DiskUsageForm_RebuildingVideoLists);
                        m_mainForm.SaveState();
                        G.WerksEventLog.Write(Logging.LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
                          "{0}.{1} finished rebuild all due to time zone change from '{2}' to '{3}'.",
                          MethodBase.GetCurrentMethod().DeclaringType.Name,
                          MethodBase.GetCurrentMethod().Name,
                          timeZoneOriginal,
                          timeZoneCurrent));
                    }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.Write(Logging.LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
                          "{0}.{1} unexpected exception doing rebuild all due to time zone change from '{2}' to '{3}':\r\n{4}",
                          MethodBase.GetCurrentMethod().DeclaringType.Name,
                          MethodBase.GetCurrentMethod().Name,
                          timeZoneOriginal,
                          timeZoneCurrent,
                          ex));
                    }
                    finally
                    {
                        // Resumes in the reverse order of pausing: live streaming first, then the
                        // archivers, then the timelines are invalidated if the DVSS mode is
                        // Search.
                        G.CameraMgr.LiveVideoStreamingEnabled(true);

                        MeldeToMediaRecordingArchiveManager.PauseAllArchivers(false);

                        if (m_mainForm.DvssController.DvssMode == DvssModes.Search)
                        {
                            G.TimeLine.InvalidateTimelines();
                        }
                    }

                    // update the time zone and local time we're testing for change against
                    string currentTimeZoneName = DateTime.Now.IsDaylightSavingTime() ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName;
                    m_dateTimeForTimeZoneCheck = DateTime.Now;
                    m_dateTimeForTimeZoneCheckString = G.MainForm.ConvertSettingsFileSaveTimeToString(m_dateTimeForTimeZoneCheck);
                    m_lastTimeZoneNameForTimeZoneCheck = currentTimeZoneName;

                    m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestResult = true;
                }
                else
                {
                    G.WerksEventLog.Write(Logging.LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
                      "{0}.{1} - user cancelled rebuild all needed due to time zone change from '{2}' to '{3}'.",
                      MethodBase.GetCurrentMethod().DeclaringType.Name,
                      MethodBase.GetCurrentMethod().Name,
                      timeZoneOriginal,
                      timeZoneCurrent));

                    G.MainForm.ShowModalMessageBox(string.Format(CultureInfo.CurrentCulture, MyResources.VideoFileManager_TimeZoneChangedRequiringRebuildCancel_Message,
                        timeZoneOriginal),
                                                   MyResources.VideoFileManager_TimeZoneChangedRequiringRebuild_Title,
                                                   MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                    m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestResult = false;
                }
                // Both branches finish here, so the flag blocking concurrent checks is cleared
                // only after every dialog has closed.
                m_Test_CheckForTimeZoneChangeRequiringVideoFileRebuild.bTestCompleted = true;
                m_checkingForTimeZoneChangeRequiringVideoFileRebuild = false;
            }
        }
        #endregion // Time zone change rebuild

        #region CommonTypes.IObjectCreateDestroyObserver Members

        /// <summary>
        /// Keeps the last created object that is a remote viewing manager; other senders are
        /// ignored.
        /// </summary>
        void CommonTypes.IObjectCreateDestroyObserver.NotifyObjectCreated(object sender, bool initialized)
        {
            RemoteViewing.IRemoteViewingManager onlineManager = sender as RemoteViewing.IRemoteViewingManager;
            if (onlineManager != null)
            {
                m_onlineManager = onlineManager;
            }
        }

        /// <summary>
        /// Nothing is released on destruction, so m_onlineManager keeps its reference.
        /// </summary>
        void CommonTypes.IObjectCreateDestroyObserver.NotifyObjectDestroying(object sender)
        {

        }

        #endregion
    }
    #endregion // CBackgroundErrorChecker class declaration
}
