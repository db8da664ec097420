/*
 * Finds programs, loaded modules and Windows Firewall settings that can block the application's
 * network traffic, and reports them to the user. Blocker definitions come from an XML file: a
 * downloaded copy in the per-application settings folder if there is one, otherwise an embedded
 * resource. The section matching the UI culture fills m_BlockersToCheckFor.
 * RunNonWindowsFirewallTests starts background threads for the network probes and the
 * layered-service-provider check; each writes into the shared TestResults and then calls
 * NonWindowsFwTests_CheckForComplete, which raises at most one Success or Failed event per run.
 * Two one-shot timers run on the main form's thread: one polls for completion, the other ends the
 * run after ten seconds. A separate group of methods queries the Windows Firewall COM objects,
 * reports its state through a second event, and can add an exception for the program or turn
 * exceptions on.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.Werks.Interop;
using SyriRen.Werks.Properties;
using Timer = System.Timers.Timer;

#endregion

namespace SyriRen.Werks
{
    /// <summary>
    /// One instance holds the state for repeated test runs. Its timers are created in the
    /// constructor, and their Elapsed handlers are attached only while a run is in progress.
    /// Dispose detaches the handlers and sets _disposed, so test threads that are still running
    /// return early from the completion check.
    /// </summary>
    public class CFirewallTest : IDisposable
    {
        // if for any reason this url is not valid, the test will still work but it won't have the latest firewall test data
        public static string s_strFirewallDataUrl = System.Configuration.ConfigurationManager.AppSettings["FirewallDataUrl"] ??
            string.Format(CultureInfo.InvariantCulture,
                          "http://firewall-data.example/alert/commander/config/FirewallData.xml");

        /// <summary>
        /// Both CheckWebForRevisedFirewallData and LoadFirewallData combine this name with the
        /// per-application settings folder, so the file the download writes is the same file the
        /// loader looks for first.
        /// </summary>
        private static string s_strFirewallDataFileName =
            string.Format(CultureInfo.InvariantCulture, "FirewallData.xml");

        /// <summary>
        /// Each completion flag is set to true by its worker thread after the result has been
        /// stored. NonWindowsFwTests_CheckForComplete reads the flags. RunNonWindowsFirewallTests
        /// resets a flag to false just before it creates the thread for that test.
        /// </summary>
        private bool m_bTestComplete_Xmpp = false;
        private bool m_bTestComplete_Tcp = false;
        private bool m_bTestComplete_UPnP = false;
        private bool m_bTestComplete_UdpBroadcast = false;
        private bool m_bTestComplete_UdpPointToPoint = false;
        private bool m_bTestComplete_BadLayeredServiceProviders = false;
        /// <summary>
        /// One-shot timer with a ten-second interval. If it elapses before a completion path
        /// detaches its handler, m_FwtTimeoutTimer_Elapsed logs every unfinished test and issues
        /// the result.
        /// </summary>
        private Timer m_FwtTimeoutTimer;
        /// <summary>
        /// One-shot timer with a 200 ms interval. NonWindowsFwTests_CheckForComplete disables it on
        /// entry and turns it back on while tests are still pending, so it acts as a poll that
        /// keeps repeating until the run ends.
        /// </summary>
        private Timer m_FwtCheckForStreamingTimer;
        /// <summary>
        /// Reset to false at the start of each run and computed only inside the two completion
        /// branches of NonWindowsFwTests_CheckForComplete. The timeout handler reads it to choose
        /// between Success and Failed.
        /// </summary>
        private bool m_bNonWindowsTestsPassed = false;
        /// <summary>
        /// Caps how many distinct blocker names become links in the results form. With 12 distinct
        /// names, only the first 10 are listed and linked.
        /// </summary>
        private int m_s32MaxFirewalls = 10;
        /// <summary>
        /// Makes the streaming shortcut in NonWindowsFwTests_CheckForComplete run at most once per
        /// run. It is reset in RunNonWindowsFirewallTests.
        /// </summary>
        private bool m_bStreamingDetected = false;
        /// <summary>
        /// Guarantees that a run raises at most one Success or Failed event, whether the completion
        /// check or the timeout gets there first. It is cleared at the start of each run.
        /// </summary>
        private bool m_bNonWindowsTestResultIssued = false;
        /// <summary>
        /// The same TestResults object is kept for the life of the instance. Its blocker list is
        /// cleared at the start of each run. Worker threads write its flags without the lock, and
        /// the completion check reads them under the lock.
        /// </summary>
        private TestResults m_Results;
        /// <summary>
        /// Rebuilt on every run: RunNonWindowsFirewallTests clears it and LoadFirewallData refills
        /// it from the XML. Firewall entries are matched against running process names; LSP entries
        /// are looked up as modules loaded into this process.
        /// </summary>
        private List<BlockerInfo> m_BlockersToCheckFor;
        private List<BlockerInfo> m_BlockersFound;
        /// <summary>
        /// Serializes NonWindowsFwTests_CheckForComplete, the poll handler and Dispose. The poll
        /// handler calls the completion check while it already holds this lock; C# lock is
        /// re-entrant on the same thread, so this does not deadlock.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// When one of these flags is true, the matching probe, process scan or module check
        /// reports a blocker no matter what the real test found.
        /// </summary>
        private bool m_bForceFail_XMPP;
        private bool m_bForceFail_TCP;
        private bool m_bForceFail_UPnP;
        private bool m_bForceFail_UdpBroadcast;
        private bool m_bForceFail_UdpPointToPoint;
        private bool m_bForceServiceDetected_CCAPP;
        private bool m_bForceServiceDetected_BLACKD;
        private bool m_bForceLspDetected_mclsp;
        private bool m_bForceLspDetected_gdlsphlr;

        /// <summary>
        /// Selects how BlockerReference is matched: Firewall entries against running process names,
        /// and LayeredServiceProvider entries against modules loaded into this process.
        /// </summary>
        public enum BlockerTypes
        {
            Firewall = 0,
            LayeredServiceProvider,
        }

        /// <summary>
        /// One blocker definition. BlockerReference holds the XML ServiceName for a Firewall entry
        /// or the FileName for an LSP entry. When a blocker is detected, the same instance is added
        /// to the results list; no copy is made.
        /// </summary>
        public class BlockerInfo
        {
            public CFirewallTest.BlockerTypes BlockerType;
            public string BlockerReference;
            public string BlockerProgramName;
            public CMainForm.HelpIds BlockerHelpId;
        }

        public delegate void NonWindowsFirewallTestEventHandler(object sender, NonWindowsFirewallTestEventArgs e);

        /// <summary>
        /// Must have a subscriber before RunNonWindowsFirewallTests will do anything. It can be
        /// raised on a worker thread, because those threads call the completion check directly, or
        /// on the main form's thread through the timers.
        /// </summary>
        public event NonWindowsFirewallTestEventHandler OnNonWindowsFirewallTestEvent = null;

        /// <summary>
        /// Carries the outcome together with a reference to the live m_Results object. TestResults
        /// is a class, so a later run changes what earlier handlers see.
        /// </summary>
        public class NonWindowsFirewallTestEventArgs : EventArgs
        {
            public enum EventTypes
            {
                Success,
                Failed
            }

            private EventTypes m_EventType;
            private TestResults m_TestResults;

            public NonWindowsFirewallTestEventArgs(EventTypes type, TestResults result)
            {
                m_EventType = type;
                m_TestResults = result;
            }

            public EventTypes EventType
            {
                get { return m_EventType; }
            }

            public TestResults TestResult
            {
                get { return m_TestResults; }
            }
        }

        /// <summary>
        /// Aggregated findings of the latest runs: one flag per network probe, the LSP flag, the
        /// Windows Firewall flag, and the detected blockers in the order they were found.
        /// </summary>
        public class TestResults
        {
            public bool m_bFirewallBlockingXmpp;
            public bool m_bFirewallBlockingTcp;
            public bool m_bFirewallBlockingUPnP;
            public bool m_bFirewallBlockingUdpBroadcast;
            public bool m_bFirewallBlockingUdpPointToPoint;
            public bool m_bFilterDetectedBadLayeredServiceProviders;
            public bool m_bFirewallDetected_Windows;
            public List<BlockerInfo> m_BlockerInfo;

            public TestResults()
            {
                m_bFirewallBlockingXmpp = false;
                m_bFirewallBlockingTcp = false;
                m_bFirewallBlockingUPnP = false;
                m_bFirewallBlockingUdpBroadcast = false;
                m_bFirewallBlockingUdpPointToPoint = false;
                m_bFilterDetectedBadLayeredServiceProviders = false;
                m_BlockerInfo = new List<BlockerInfo>();
            }

            /// <summary>
            /// Counts the Windows Firewall detection plus the five network-probe flags, so the
            /// result ranges from 0 to 6. The LSP flag is not counted here. For example, an enabled
            /// Windows Firewall with blocked UPnP gives 2.
            /// </summary>
            public int FirewallTestFailureCount
            {
                get
                {
                    int s32Result = 0;
                    if (m_bFirewallDetected_Windows)
                        s32Result++;
                    if (m_bFirewallBlockingXmpp)
                        s32Result++;
                    if (m_bFirewallBlockingTcp)
                        s32Result++;
                    if (m_bFirewallBlockingUPnP)
                        s32Result++;
                    if (m_bFirewallBlockingUdpBroadcast)
                        s32Result++;
                    if (m_bFirewallBlockingUdpPointToPoint)
                        s32Result++;
                    return s32Result;
                }
            }

            /// <summary>
            /// Counts LSP entries in the blocker list rather than reading the LSP flag. An entry
            /// added twice counts twice. For example, a list holding Windows, one process firewall
            /// and one LSP gives 1.
            /// </summary>
            public int FilterFailureTestCount
            {
                get
                {
                    int s32Result = 0;
                    foreach (BlockerInfo Info in m_BlockerInfo)
                    {
                        if (Info.BlockerType == BlockerTypes.LayeredServiceProvider)
                            s32Result++;
                    }
                    return s32Result;
                }
            }
        }

        /// <summary>
        /// Returns the shared results object itself, so its contents change when a later run
        /// starts.
        /// </summary>
        public TestResults FwTestResults
        {
            get { return m_Results; }
        }

        /// <summary>
        /// G.MainForm must already exist, because both timers use it as their SynchronizingObject
        /// and their Elapsed events are marshalled onto its thread. The timers start disabled and
        /// one-shot, with no handlers attached yet.
        /// </summary>
        public CFirewallTest()
        {
            m_Results = new TestResults();

            m_FwtTimeoutTimer = new Timer();
            m_FwtTimeoutTimer.SynchronizingObject = G.MainForm;
            m_FwtTimeoutTimer.Interval = 10000d;
            m_FwtTimeoutTimer.Enabled = false;
            m_FwtTimeoutTimer.AutoReset = false;

            m_FwtCheckForStreamingTimer = new Timer();
            m_FwtCheckForStreamingTimer.SynchronizingObject = G.MainForm;
            m_FwtCheckForStreamingTimer.Interval = 200d;
            m_FwtCheckForStreamingTimer.Enabled = false;
            m_FwtCheckForStreamingTimer.AutoReset = false;
            m_bStreamingDetected = false;

            m_BlockersToCheckFor = new List<BlockerInfo>();
            m_BlockersFound = new List<BlockerInfo>();
        }

        /// <summary>
        /// Static update check. It reads the revision attribute from the root of the local file and
        /// of the web file, and downloads the web file only when its number is strictly higher. A
        /// missing file, a missing attribute or an unparsable value counts as 0. With no local file
        /// and a web revision of 5, the file is downloaded; with a local 5 and a web 5, nothing
        /// happens.
        /// </summary>
        public static void CheckWebForRevisedFirewallData()
        {
            // set user then machine culture on thread
            SyriRenCultureManager.SetThreadCulture();
            
            string strReadRevision = null;
            string strWriteRevision = null;

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.PreserveWhitespace = true;
            NameTable nt = new NameTable();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.NameTable = nt;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            // CloseInput makes reader.Close also close the stream it was created on, which
            // releases the local file handle.
            settings.CloseInput = true;

            int s32ReadRevisionNumber = 0;
            int s32WriteRevisionNumber = 0;

            // find out what the local revision number is
            XmlReader reader;
            // This is the same path LoadFirewallData reads first.
            string strAppLogFolder = G.GetSettingsPerApplicationFolder();
            string strLocalFirewallDataFileName = Path.Combine(strAppLogFolder, s_strFirewallDataFileName);
            if (File.Exists(strLocalFirewallDataFileName))
            {
                try
                {
                    Stream xmlFile = File.OpenRead(strLocalFirewallDataFileName);
                    reader = XmlReader.Create(xmlFile, settings);
                    if (reader != null)
                    {
                        // GetFirewallFileRevision returns null when the attribute is absent and an
                        // empty string when reading fails. The null check skips the conversion; an
                        // empty string makes Convert.ToInt32 throw, which is logged and leaves the
                        // number at 0.
                        strWriteRevision = GetFirewallFileRevision(reader);
                        if (strWriteRevision != null)
                        {
                            try
                            {
                                s32WriteRevisionNumber = Convert.ToInt32(strWriteRevision, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                                              "Error getting revision level of local firewall file"),
                                                true);
                            }
                        }
                        reader.Close();
                    }
                }
                catch (Exception ex)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception in {0}, {1}",
                                                  System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message),
                                    true);
                }
            }

            try
            {
                // Passing a URI string makes XmlReader fetch the document over the network. If the
                // fetch cannot start, the method returns without comparing or downloading.
                reader = XmlReader.Create(s_strFirewallDataUrl, settings);
            }
            catch (Exception)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture,
                                  "No firewall data update check performed, file {0} not found on SyriRen web site.",
                                  s_strFirewallDataUrl), true);
                return;
            }

            if (reader != null)
            {
                strReadRevision = GetFirewallFileRevision(reader);
                // The web file's connection is freed for the download that may follow.
                reader.Close();
                if (strReadRevision != null)
                {
                    try
                    {
                        s32ReadRevisionNumber = Convert.ToInt32(strReadRevision, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                                      "Error getting revision level of web firewall file"), true);
                    }
                }
            }

            // A strictly greater web revision is required. For a local 4 and a web 4, or a web
            // file whose revision could not be read (0), the else branch logs the "same revision"
            // message, even when the web number is lower.
            if (s32ReadRevisionNumber > s32WriteRevisionNumber)
            {
                WebClient webClient = new WebClient();
                if (webClient != null)
                {
                    try
                    {
                        if (File.Exists(strLocalFirewallDataFileName))
                        {
                            // Before the download, the current file is copied to a name ending in
                            // _old (replacing any earlier backup) and then deleted. If
                            // DownloadFile then fails, no local file is left, and LoadFirewallData
                            // falls back to the embedded resource.
                            File.Copy(strLocalFirewallDataFileName,
                                      strLocalFirewallDataFileName +
                                      string.Format(CultureInfo.InvariantCulture, "_old"), true);
                            File.Delete(strLocalFirewallDataFileName);
                        }

                        // The file is fetched a second time here, separately from the revision
                        // read above.
                        webClient.DownloadFile(s_strFirewallDataUrl, strLocalFirewallDataFileName);

                        G.MsgToEventLog(
                            string.Format(CultureInfo.InvariantCulture,
                                          "Downloaded new firewall data file ver {0} replacing ver {1}",
                                          s32ReadRevisionNumber, s32WriteRevisionNumber), false);
                    }
                    catch (Exception ex)
                    {
                        G.MsgToEventLog(
                            string.Format(CultureInfo.InvariantCulture, "Error in {0}, {1}",
                                          System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message),
                            true);
                    }
                }
            }
            else
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture,
                                  "Local firewall data revision {0} same as SyriRen web revision, not updated.",
                                  s32WriteRevisionNumber), false);
            }
        }

        /// <summary>
        /// Adds entries to m_BlockersToCheckFor without clearing it first;
        /// RunNonWindowsFirewallTests clears the list before calling this. After parsing, it calls
        /// ScanForDetectedBlockers, which adds the detected blockers to m_Results.m_BlockerInfo. A
        /// local file that exists but cannot be opened falls through to the embedded resource.
        /// </summary>
        public void LoadFirewallData()
        {
            // Read the custom firewall data xml file if enabled
            Stream xmlFile = null;
            string strFileDescription = string.Empty;
            string strDataRevision = "?";
            string strXmlLanguage = "?";
            string strAppLogFolder = G.GetSettingsPerApplicationFolder();
            string strLocalFirewallDataFileName = Path.Combine(strAppLogFolder, s_strFirewallDataFileName);
            bool bLocalFound = false;
            if (File.Exists(strLocalFirewallDataFileName))
            {
                try
                {
                    xmlFile = File.OpenRead(strLocalFirewallDataFileName);
                    strFileDescription = "local FirewallData.xml file (in application settings folder)";
                    bLocalFound = true;
                }
                catch (Exception ex)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception in {0}, {1}",
                                                  System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message),
                                    true);
                }
            }

            if (!bLocalFound)
            {
                // Otherwise, read the embedded firewall data xml file
                string strResourceName = "SyriRen.Werks.Configuration.FirewallData.xml";
                // The embedded copy is used whenever no local copy could be opened. The
                // description string set below is used only in the summary log line.
                xmlFile = ResourceLoader.Current.TryLoadLocalizedStreamResource(strResourceName, false);
                strFileDescription = "embedded FirewallData.xml file";
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch any external DTD or entity that the file
            // refers to.
            doc.XmlResolver = null;
            try
            {
                doc.Load(xmlFile);
            }
            catch (Exception ex)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Exception attempting to load Firewall doc, {0}",
                                  ex.Message), true);
                // A document that fails to load leaves the revision and language shown as "?" in
                // the summary log, and no blockers are added.
                doc = null;
            }

            //see if there's a firewall data document, with proper root node
            if (doc != null)
            {
                // The data element is taken to be the second top-level node, after the XML
                // declaration. It must carry a revision attribute, because .Value is read from the
                // lookup without a null check.
                XmlNode node = doc.FirstChild;
                if (node != null)
                {
                    node = node.NextSibling;
                    if (node != null)
                    {
                        strDataRevision = node.Attributes.GetNamedItem("revision").Value;
                        {
                            XmlNodeList nodelist = node.SelectNodes("child::*");
                            XmlElement LanguageNeeded = null;
                            CultureInfo myDeviceSetInfo = CultureInfo.CurrentUICulture;
                            // Lookup order, shown for UI culture fr-CA: an exact "fr-CA" section,
                            // then an exact match on the parent "fr", then the first section whose
                            // xml:lang starts with the two-letter code "fr", and finally an exact
                            // "en-US". The parent step is skipped when the parent name is empty,
                            // as it is for a neutral culture.
                            LanguageNeeded = GetLanguageSection(nodelist, myDeviceSetInfo.Name, true);
                            if (LanguageNeeded == null && myDeviceSetInfo.Parent != null &&
                                !string.IsNullOrEmpty(myDeviceSetInfo.Parent.Name))
                            {
                                LanguageNeeded = GetLanguageSection(nodelist, myDeviceSetInfo.Parent.Name, true);
                            }

                            if (null == LanguageNeeded)
                            {
                                LanguageNeeded = GetLanguageSection(nodelist, myDeviceSetInfo.TwoLetterISOLanguageName,
                                                                    false);
                            }

                            if (null == LanguageNeeded)
                            {
                                G.MsgToEventLog(
                                    string.Format(CultureInfo.InvariantCulture,
                                                  "Firewall data xml file doesn't support language '{0}' - using US English instead",
                                                  myDeviceSetInfo.Name), true);
                                LanguageNeeded = GetLanguageSection(nodelist, "en-US", true);
                            }

                            if (LanguageNeeded != null)
                            {
                                // Each child element of the chosen culture section becomes one
                                // BlockerInfo in ParseBlockerData. Element names other than
                                // Firewall and LSP are ignored there.
                                XmlNodeList culture_node = LanguageNeeded.SelectNodes("child::*");
                                foreach (XmlNode child_node in culture_node)
                                {
                                    ParseBlockerData(child_node);
                                }

                                strXmlLanguage = LanguageNeeded.GetAttribute("xml:lang");
                                // Scanning happens only when a culture section was found, so with
                                // no usable data even the Windows Firewall check in
                                // ScanForDetectedBlockers is skipped.
                                ScanForDetectedBlockers();
                            }
                            else
                            {
                                G.MsgToEventLog(
                                    string.Format(CultureInfo.InvariantCulture,
                                                  "Unable to find firewall xml data section for either {0} or US English",
                                                  myDeviceSetInfo.Name), true);
                            }
                        }
                    }
                }
            }

            // Always logged, even on failure. The item count covers entries of both blocker types.
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                          "Using {0}, revision {1}, language {2}, items in list {3}", strFileDescription,
                                          strDataRevision, strXmlLanguage, m_BlockersToCheckFor.Count), false);
        }

        /// <summary>
        /// Returns the first section in document order whose xml:lang matches, either exactly or as
        /// a prefix. The foreach casts every node to XmlElement, which holds here because the
        /// caller selected with child::*. GetAttribute returns an empty string when the attribute
        /// is missing, so such a section never matches exactly.
        /// </summary>
        private XmlElement GetLanguageSection(XmlNodeList list, string languageString, bool bNeedExactMatch)
        {
            foreach (XmlElement node in list)
            {
                //match 1:  look for full and exact language code match
                if (bNeedExactMatch)
                {
                    if (node.GetAttribute("xml:lang") == languageString)
                        return node;
                }
                    //match 2:  look for partial language code match
                else
                {
                    // The prefix test uses the string overload of StartsWith, which compares
                    // culture-sensitively; for "fr" it accepts "fr", "fr-CA" and "fr-FR".
                    if (node.GetAttribute("xml:lang").StartsWith(languageString))
                        return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts one run. The LSP and XMPP threads always start; the TCP, UDP broadcast, UDP
        /// point-to-point and UPnP threads start only when no camera is streaming. Handlers for
        /// both timers are attached at the end. The run ends through the all-done branch, the
        /// streaming branch or the timeout, and each of these issues the single event.
        /// </summary>
        public void RunNonWindowsFirewallTests()
        {
            // bail out if initialization didn't try to do this
            if (OnNonWindowsFirewallTestEvent == null)
            {
                // The return happens before any state is touched. Removing a handler that was
                // never attached has no effect.
                m_FwtTimeoutTimer.Elapsed -= new ElapsedEventHandler(m_FwtTimeoutTimer_Elapsed);
                return;
            }
            // The lists are cleared before LoadFirewallData because it only appends. Without this,
            // each run would add another copy of every definition and detection.
            m_BlockersFound.Clear();
            m_Results.m_BlockerInfo.Clear();
            m_BlockersToCheckFor.Clear();
            LoadFirewallData();

            m_bNonWindowsTestResultIssued = false;

            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Starting PC firewall tests..."), false);

            // This flag stays true until a completion path, the timeout or Dispose clears it. The
            // poll handler keeps re-arming its timer while it is true.
            G.MainForm.bNonWindowsFirewallTestActive = true;
            m_bNonWindowsTestsPassed = false;
            m_bStreamingDetected = false;

            CCamMaint.GetFwTestLocalIP();

            m_bTestComplete_BadLayeredServiceProviders = false;
            Thread threadFwTestBadLayeredServiceProviders = new Thread(FwTest_BadLayeredServiceProviders_NewThread);
            threadFwTestBadLayeredServiceProviders.Name = string.Format(CultureInfo.InvariantCulture,
                                                                        "FwTest_BadLayeredServiceProviders_NewThread");
            threadFwTestBadLayeredServiceProviders.IsBackground = true;

            m_bTestComplete_Xmpp = false;
            Thread threadFwTestXmpp = new Thread(FwTest_Xmpp_NewThread);
            threadFwTestXmpp.Name = string.Format(CultureInfo.InvariantCulture, "FwTest_Xmpp_NewThread");
            threadFwTestXmpp.IsBackground = true;

            //these threads need to go into lock/unlock block
            lock (G.Lock_ThreadCreation)
            {
                threadFwTestBadLayeredServiceProviders.Start();
                threadFwTestXmpp.Start();
            }


            // While streaming, the four network probes are not started. Their completion flags are
            // left as they are, so such a run is ended by the streaming branch of the completion
            // check or by the timeout.
            if (G.CameraMgr.GetAnyStreamingActive() == true)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture,
                                  "Firewall tests, some tests skipped due to active streaming (still checking for content filters & DHCP ports)."),
                    false);
            }
            else
            {
                m_bTestComplete_Tcp = false;
                Thread threadFwTestTcp = new Thread(FwTest_Tcp_NewThread);
                threadFwTestTcp.Name = string.Format(CultureInfo.InvariantCulture, "FwTest_Tcp_NewThread");
                threadFwTestTcp.IsBackground = true;

                m_bTestComplete_UdpBroadcast = false;
                Thread threadFwTestUdpBroadcast = new Thread(FwTest_UdpBroadcast_NewThread);
                threadFwTestUdpBroadcast.Name = string.Format(CultureInfo.InvariantCulture,
                                                              "FwTest_UdpBroadcast_NewThread");
                threadFwTestUdpBroadcast.IsBackground = true;

                m_bTestComplete_UdpPointToPoint = false;
                Thread threadFwTestUdpPointToPoint = new Thread(FwTest_UdpPointToPoint_NewThread);
                threadFwTestUdpPointToPoint.Name = string.Format(CultureInfo.InvariantCulture,
                                                                 "FwTest_UdpPointToPoint_NewThread");
                threadFwTestUdpPointToPoint.IsBackground = true;

                m_bTestComplete_UPnP = false;
                Thread threadFwTestUPnP = new Thread(FwTest_UPnP_NewThread);
                threadFwTestUPnP.Name = string.Format(CultureInfo.InvariantCulture, "FwTest_UPnP_NewThread");
                threadFwTestUPnP.IsBackground = true;

                //these threads need to go into lock/unlock block
                lock (G.Lock_ThreadCreation)
                {
                    threadFwTestTcp.Start();
                    threadFwTestUdpBroadcast.Start();
                    threadFwTestUdpPointToPoint.Start();
                    threadFwTestUPnP.Start();
                }
            }

            // The handlers are attached on every run and detached by whichever path ends the run,
            // so a run that ended normally does not leave a duplicate subscription behind for the
            // next one. A worker that finishes before this point has already run the completion
            // check once.
            m_FwtTimeoutTimer.Elapsed += new ElapsedEventHandler(m_FwtTimeoutTimer_Elapsed);
            m_FwtTimeoutTimer.Start();
            m_FwtCheckForStreamingTimer.Elapsed += new ElapsedEventHandler(m_FwtCheckForStreamingTimer_Elapsed);
            m_FwtCheckForStreamingTimer.Start();
        }

        /// <summary>
        /// Called from every worker thread when its test finishes, and from the poll timer on the
        /// main form's thread. It takes _lock, disables the poll timer, then either issues the
        /// result for the streaming case, issues it when all six tests are done, or turns the poll
        /// timer back on.
        /// </summary>
        private void NonWindowsFwTests_CheckForComplete()
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }

                m_FwtCheckForStreamingTimer.Enabled = false;

                //if we've detected we're blocking and the we've notified the caller,
                //lets just ignore any other thread notifications
                if (m_bNonWindowsTestResultIssued)
                {
                    return;
                }

                //if we detect streaming, we skip all other network tests except
                //a) bad filter test
                if (G.CameraMgr.GetAnyStreamingActive() == true && bMandatoryTestsDone && m_bTestComplete_Xmpp && m_bStreamingDetected == false)
                {
                    //stop all the test procedures as we only want to do the filter tests
                    m_FwtCheckForStreamingTimer.Elapsed -= new ElapsedEventHandler(m_FwtCheckForStreamingTimer_Elapsed);
                    // Detaching both handlers here and in the all-done branch stops the timers
                    // from calling back into a run that has already ended.
                    m_FwtTimeoutTimer.Elapsed -= new ElapsedEventHandler(m_FwtTimeoutTimer_Elapsed);
                    m_bStreamingDetected = true;
                    m_FwtTimeoutTimer.Enabled = false;
                    // The result starts as passed and is cleared by any failure flag that counts
                    // for this branch.
                    m_bNonWindowsTestsPassed = true;

                    if (m_Results.m_bFirewallBlockingXmpp)
                        m_bNonWindowsTestsPassed = false;
                    if (m_Results.m_bFilterDetectedBadLayeredServiceProviders)
                        m_bNonWindowsTestsPassed = false;

                    if (!m_bNonWindowsTestResultIssued)
                    {
                        m_bNonWindowsTestResultIssued = true;
                        if (!m_bNonWindowsTestsPassed)
                        {
                            G.MsgToEventLog(
                                string.Format(CultureInfo.InvariantCulture,
                                              "Firewall tests complete, camera streaming, but either a DHCP blocker or a XMPP blocker or a known-bad layered service provider was found."),
                                true);
                            if (OnNonWindowsFirewallTestEvent != null)
                                OnNonWindowsFirewallTestEvent.Invoke(this,
                                                                     new NonWindowsFirewallTestEventArgs(
                                                                         NonWindowsFirewallTestEventArgs.EventTypes.
                                                                             Failed,
                                                                         m_Results));
                        }
                        else
                        {
                            G.MsgToEventLog(
                                string.Format(CultureInfo.InvariantCulture,
                                              "Firewall tests complete, no DHCP blockers or a XMPP blocker or known-bad layered service providers found."),
                                false);
                            G.MsgToEventLog(
                                string.Format(CultureInfo.InvariantCulture,
                                              "Other PC Firewall tests skipped due to active streaming."), false);
                            if (OnNonWindowsFirewallTestEvent != null)
                                OnNonWindowsFirewallTestEvent.Invoke(this,
                                                                     new NonWindowsFirewallTestEventArgs(
                                                                         NonWindowsFirewallTestEventArgs.EventTypes.
                                                                             Success,
                                                                         m_Results));
                        }
                    }
                    G.MainForm.bNonWindowsFirewallTestActive = false;
                    return;
                }

                //check to see if all the tests are done;  if all are done, just report the results
                if (m_bTestComplete_UdpBroadcast &&
                    m_bTestComplete_UdpPointToPoint &&
                    m_bTestComplete_UPnP &&
                    m_bTestComplete_Xmpp &&
                    m_bTestComplete_Tcp &&
                    m_bTestComplete_BadLayeredServiceProviders)
                {
                    m_FwtCheckForStreamingTimer.Elapsed -= new ElapsedEventHandler(m_FwtCheckForStreamingTimer_Elapsed);
                    m_FwtTimeoutTimer.Elapsed -= new ElapsedEventHandler(m_FwtTimeoutTimer_Elapsed);

                    m_bNonWindowsTestsPassed = true;
                    if (m_Results.m_bFirewallBlockingXmpp)
                        m_bNonWindowsTestsPassed = false;
                    if (m_Results.m_bFirewallBlockingTcp)
                        m_bNonWindowsTestsPassed = false;
                    if (m_Results.m_bFirewallBlockingUdpBroadcast)
                        m_bNonWindowsTestsPassed = false;
                    if (m_Results.m_bFirewallBlockingUdpPointToPoint)
                        m_bNonWindowsTestsPassed = false;
                    if (m_Results.m_bFirewallBlockingUPnP)
                        m_bNonWindowsTestsPassed = false;
                    if (m_Results.m_bFilterDetectedBadLayeredServiceProviders)
                        m_bNonWindowsTestsPassed = false;

                    // Only the timeout timer is stopped here. The poll timer was already disabled
                    // on entry and is not re-armed in this branch.
                    m_FwtTimeoutTimer.Enabled = false;
                    if (!m_bNonWindowsTestResultIssued)
                    {
                        m_bNonWindowsTestResultIssued = true;
                        if (m_bNonWindowsTestsPassed)
                        {
                            G.MsgToEventLog(
                                string.Format(CultureInfo.InvariantCulture, "Firewall tests complete, all tests passed"),
                                false);
                            if (OnNonWindowsFirewallTestEvent != null)
                                OnNonWindowsFirewallTestEvent.Invoke(this,
                                                                     new NonWindowsFirewallTestEventArgs(
                                                                         NonWindowsFirewallTestEventArgs.EventTypes.
                                                                             Success,
                                                                         m_Results));
                        }
                        else
                        {
                            G.MsgToEventLog(
                                string.Format(CultureInfo.InvariantCulture,
                                              "Firewall tests complete, one or more tests failed"), true);
                            if (OnNonWindowsFirewallTestEvent != null)
                                OnNonWindowsFirewallTestEvent.Invoke(this,
                                                                     new NonWindowsFirewallTestEventArgs(
                                                                         NonWindowsFirewallTestEventArgs.EventTypes.
                                                                             Failed, m_Results));
                        }
                    }
                    G.MainForm.bNonWindowsFirewallTestActive = false;
                }
                else
                {
                    // Tests are still pending, so the check runs again in 200 ms.
                    m_FwtCheckForStreamingTimer.Enabled = true;
                }
            }
        }

        private bool _disposed = false;

        /// <summary>
        /// Only the LSP check must finish before the streaming shortcut may report.
        /// </summary>
        private bool bMandatoryTestsDone
        {
            get { return m_bTestComplete_BadLayeredServiceProviders; }
        }

        private bool bAllTestsDone
        {
            get
            {
                return bMandatoryTestsDone && m_bTestComplete_Tcp && m_bTestComplete_UdpBroadcast &&
                       m_bTestComplete_UdpPointToPoint && m_bTestComplete_UPnP;
            }
        }

        /// <summary>
        /// Runs on the main form's thread through SynchronizingObject and does not take _lock.
        /// Every unfinished test is logged. m_bNonWindowsTestsPassed was reset to false when the
        /// run started, and the completion paths that set it also issue the result, so a timeout
        /// that still has to issue one reports Failed.
        /// </summary>
        private void m_FwtTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_FwtCheckForStreamingTimer.Elapsed -= new ElapsedEventHandler(m_FwtCheckForStreamingTimer_Elapsed);
            m_FwtTimeoutTimer.Elapsed -= new ElapsedEventHandler(m_FwtTimeoutTimer_Elapsed);

            //flag the outstanding tests as errors
            if (!m_bTestComplete_UdpBroadcast)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Firewall test timed out (UDP broadcast)"),
                    true);
            }
            if (!m_bTestComplete_UdpPointToPoint)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Firewall test timed out (UDP P2P)"),
                    true);
            }
            if (!m_bTestComplete_UPnP)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Firewall test timed out (UPnP)"),
                    true);
            }
            if (!m_bTestComplete_Xmpp)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Firewall test timed out (TCP)"),
                    true);
            }
            if (!m_bTestComplete_Tcp)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Firewall test timed out (TCP)"),
                    true);
            }
            if (!m_bTestComplete_BadLayeredServiceProviders)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Firewall test timed out (Bad LSP)"),
                    true);
            }

            if (!m_bNonWindowsTestsPassed)
            {
                if (!m_bNonWindowsTestResultIssued)
                {
                    m_bNonWindowsTestResultIssued = true;
                    if (OnNonWindowsFirewallTestEvent != null)
                        OnNonWindowsFirewallTestEvent.Invoke(this,
                                                             new NonWindowsFirewallTestEventArgs(
                                                                 NonWindowsFirewallTestEventArgs.EventTypes.Failed,
                                                                 m_Results));
                }
            }
            else if (!m_bNonWindowsTestResultIssued)
            {
                m_bNonWindowsTestResultIssued = true;
                if (OnNonWindowsFirewallTestEvent != null)
                    OnNonWindowsFirewallTestEvent.Invoke(this,
                                                         new NonWindowsFirewallTestEventArgs(
                                                             NonWindowsFirewallTestEventArgs.EventTypes.Success,
                                                             m_Results));
            }

            G.MainForm.bNonWindowsFirewallTestActive = false;
        }

        /// <summary>
        /// Takes _lock and then calls the completion check, which takes the same lock again on this
        /// thread. It re-arms the poll timer while the main form still marks a test run as active,
        /// so polling stops once a completion path or Dispose clears that flag.
        /// </summary>
        private void m_FwtCheckForStreamingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }

                NonWindowsFwTests_CheckForComplete();
                if (G.MainForm.bNonWindowsFirewallTestActive == true)
                    m_FwtCheckForStreamingTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Shows the results dialog on the UI thread, re-invoking itself there when needed. It does
        /// nothing while the first-run wizard is active or when there are no failures of either
        /// kind. The heading is chosen as follows: failures of both kinds use heading 1, firewall
        /// failures only use heading 2, and LSP failures only use heading 3.
        /// </summary>
        public void DisplayFirewallTestResultsForm()
        {
            if (G.MainForm.bFirstRunWizardActive)
                return;

            if (G.MainForm.InvokeRequired == true)
            {
                G.MainForm.Invoke(new MethodInvoker(DisplayFirewallTestResultsForm));
                return;
            }

            if (m_Results.FirewallTestFailureCount < 1 && m_Results.FilterFailureTestCount < 1)
                return;

            string strHeading;
            if (m_Results.FirewallTestFailureCount > 0 && m_Results.FilterFailureTestCount > 0)
            {
                strHeading = Resources.FirewallTest_DisplayResult_ListHeading1;
            }
            else if (m_Results.FirewallTestFailureCount > 0)
            {
                strHeading = Resources.FirewallTest_DisplayResult_ListHeading2;
            }
            else
                strHeading = Resources.FirewallTest_DisplayResult_ListHeading3;


            //generate our firewall report link string
            string strListOfBlockersForLog = strHeading;
            // The log line is the heading followed by "Name (Reference)," for each blocker, with
            // the trailing separator trimmed. A Windows Firewall entry appears as "Windows ()"
            // because its reference is empty.
            foreach (BlockerInfo BlockerInfo in m_Results.m_BlockerInfo)
            {
                if (BlockerInfo != null)
                    strListOfBlockersForLog += string.Format(CultureInfo.InvariantCulture, "{0} ({1}),",
                                                             BlockerInfo.BlockerProgramName,
                                                             BlockerInfo.BlockerReference);
            }
            strListOfBlockersForLog = strListOfBlockersForLog.TrimEnd(',', ' ');
            G.MsgToEventLog(strListOfBlockersForLog, true);

            //setup the error display form
            string strMessage = Resources.FirewallTest_DisplayResult_Msg + System.Environment.NewLine +
                                System.Environment.NewLine;
            strMessage += strHeading + System.Environment.NewLine;

            // Each LinkArea starts at the message length before the name is appended, so the link
            // covers exactly that name. For example, at length 120, "Windows" gives LinkArea(120,
            // 7); appending "Windows, " moves the next start to 129. Names already listed are
            // skipped, and the cap is m_s32MaxFirewalls.
            List<string> CheckedNames = new List<string>();
            LinkArea[] lastarea = new LinkArea[m_s32MaxFirewalls];
            BlockerInfo[] BlockerList = new BlockerInfo[m_s32MaxFirewalls];
            int s32LinkIndex = 0;

            foreach (BlockerInfo Info in m_Results.m_BlockerInfo)
            {
                //don't list the same app name twice
                if (!CheckedNames.Contains(Info.BlockerProgramName) && s32LinkIndex < m_s32MaxFirewalls)
                {
                    CheckedNames.Add(Info.BlockerProgramName);
                    lastarea[s32LinkIndex] = new LinkArea(strMessage.Length, Info.BlockerProgramName.Length);
                    BlockerList[s32LinkIndex] = Info;
                    ++s32LinkIndex;
                    strMessage += Info.BlockerProgramName +
                                  string.Format(CultureInfo.CurrentCulture, ", ");
                }
            }
            // Removes the ", " left after the last name.
            strMessage = strMessage.TrimEnd(',', ' ');
            strMessage += System.Environment.NewLine + System.Environment.NewLine;

            // The blocked-traffic lines are listed only for network or Windows Firewall failures.
            // TrimEnd drops any trailing comma or space left by the last piece of text appended.
            if (m_Results.FirewallTestFailureCount > 0)
            {
                strMessage += Resources.FirewallTest_DisplayResult_TypesBlocked + System.Environment.NewLine;
                if (m_Results.m_bFirewallBlockingXmpp)
                    strMessage += Resources.FirewallTest_DisplayResult_XMPPBlocked;
                if (m_Results.m_bFirewallBlockingTcp)
                    strMessage += Resources.FirewallTest_DisplayResult_TcpBlocked;
                if (m_Results.m_bFirewallBlockingUdpBroadcast)
                    strMessage += Resources.FirewallTest_DisplayResult_UdpbBlocked;
                if (m_Results.m_bFirewallBlockingUdpPointToPoint)
                    strMessage += Resources.FirewallTest_DisplayResult_UdppBlocked;
                if (m_Results.m_bFirewallBlockingUPnP)
                    strMessage += Resources.FirewallTest_DisplayResult_UPnPBlocked;
                strMessage = strMessage.TrimEnd(',', ' ');
            }


            //pop up the display form
            CFirewallErrorForm fwt_form = new CFirewallErrorForm();

            //setup the links
            fwt_form.SetMessage(strMessage);
            // Links are set only for the entries filled above; the unused slots in both arrays
            // stay null.
            for (int i = 0; i < s32LinkIndex; ++i)
                fwt_form.SetLink(lastarea[i], BlockerList[i]);

            {
                //least priority, add the admin dir if the phrase for the link is found
                string strPhraseForLink = Resources.FirewallTest_DisplayResult_Msg_PhraseForLink;
                // Only the first occurrence of the phrase becomes a link, and only if the message
                // resource contains that phrase. The link target passed is the phrase itself.
                int nStart = strMessage.IndexOf(strPhraseForLink, 0);
                if (nStart >= 0)
                {
                    fwt_form.SetLink(nStart, strPhraseForLink.Length, strPhraseForLink);
                }

                //now pop up the messagebox
                G.MainForm.Enable_Timer_Watchdog(false);
                if (!G.WindowMgr.IsVideoWindowAreaVisible)
                    G.MainForm.UserRequestedShow();
                fwt_form.ShowDialog(G.MainForm);
                G.MainForm.Enable_Timer_Watchdog(true);
            }
        }

        /// <summary>
        /// Every worker follows the same order: set the thread culture, run the probe, apply the
        /// force flag, set the completion flag, log, and call the completion check. The result is
        /// written before the completion flag, so the check never sees a finished test without its
        /// result.
        /// </summary>
        private void FwTest_Xmpp_NewThread()
        {
            // set user then machine culture on thread
            SyriRenCultureManager.SetThreadCulture();

            m_Results.m_bFirewallBlockingXmpp = CCamMaint.FwXmppTest();

            //fake test
            if (m_bForceFail_XMPP == true)
                m_Results.m_bFirewallBlockingXmpp = true;

            m_bTestComplete_Xmpp = true;
            if (m_Results.m_bFirewallBlockingXmpp == true)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Firewall blocking XMPP traffic"), true);
            }
            NonWindowsFwTests_CheckForComplete();
        }

        /// <summary>
        /// Same pattern as the XMPP worker, for the TCP probe. This thread is not started while a
        /// camera is streaming.
        /// </summary>
        private void FwTest_Tcp_NewThread()
        {
            // set user then machine culture on thread
            SyriRenCultureManager.SetThreadCulture();

            m_Results.m_bFirewallBlockingTcp = CCamMaint.FwTcpTest();

            //fake test
            if (m_bForceFail_TCP == true)
                m_Results.m_bFirewallBlockingTcp = true;

            m_bTestComplete_Tcp = true;
            if (m_Results.m_bFirewallBlockingTcp == true)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Firewall blocking TCP traffic"), true);
            }
            NonWindowsFwTests_CheckForComplete();
        }

        /// <summary>
        /// Same pattern, for the UDP broadcast probe. This thread is not started while a camera is
        /// streaming.
        /// </summary>
        private void FwTest_UdpBroadcast_NewThread()
        {
            // set user then machine culture on thread
            SyriRenCultureManager.SetThreadCulture();

            m_Results.m_bFirewallBlockingUdpBroadcast = CCamMaint.FwUdpBTest();

            //fake test
            if (m_bForceFail_UdpBroadcast == true)
                m_Results.m_bFirewallBlockingUdpBroadcast = true;

            m_bTestComplete_UdpBroadcast = true;
            if (m_Results.m_bFirewallBlockingUdpBroadcast == true)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Firewall blocking UDP broadcast traffic"), true);
            }
            NonWindowsFwTests_CheckForComplete();
        }

        /// <summary>
        /// Same pattern, for the UDP point-to-point probe. This thread is not started while a
        /// camera is streaming.
        /// </summary>
        private void FwTest_UdpPointToPoint_NewThread()
        {
            // set user then machine culture on thread
            SyriRenCultureManager.SetThreadCulture();

            m_Results.m_bFirewallBlockingUdpPointToPoint = CCamMaint.FwUdpPTest();

            //fake test
            if (m_bForceFail_UdpPointToPoint == true)
                m_Results.m_bFirewallBlockingUdpPointToPoint = true;

            m_bTestComplete_UdpPointToPoint = true;
            if (m_Results.m_bFirewallBlockingUdpPointToPoint == true)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Firewall blocking UDP pt-to-pt traffic"), true);
            }
            NonWindowsFwTests_CheckForComplete();
        }

        /// <summary>
        /// Same pattern, for the UPnP probe. This thread is not started while a camera is
        /// streaming.
        /// </summary>
        private void FwTest_UPnP_NewThread()
        {
            // set user then machine culture on thread
            SyriRenCultureManager.SetThreadCulture();

            m_Results.m_bFirewallBlockingUPnP = CCamMaint.FwUpnpTest();

            //fake test
            if (m_bForceFail_UPnP == true)
                m_Results.m_bFirewallBlockingUPnP = true;

            m_bTestComplete_UPnP = true;
            if (m_Results.m_bFirewallBlockingUPnP == true)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Firewall blocking UPnP traffic"), true);
            }
            NonWindowsFwTests_CheckForComplete();
        }

        /// <summary>
        /// Checks every LSP entry with GetModuleHandle, which returns a non-zero handle only when
        /// that file is already loaded into this process. For example, an entry with FileName
        /// "x.dll" is reported when x.dll is loaded here. Detected entries go into the results list
        /// and set the LSP flag; the completion flag is set only after the whole list has been
        /// checked.
        /// </summary>
        private void FwTest_BadLayeredServiceProviders_NewThread()
        {
            // set user then machine culture on thread
            SyriRenCultureManager.SetThreadCulture();

            // firewall tests can interfere with the core inits of the program, so hold off for a bit first
            Thread.Sleep(1000);

            // Cleared first, because the results object is reused from earlier runs.
            m_Results.m_bFilterDetectedBadLayeredServiceProviders = false;

            IntPtr hDll;
            foreach (BlockerInfo Info in m_BlockersToCheckFor)
            {
                if (Info.BlockerType == BlockerTypes.LayeredServiceProvider)
                {
                    hDll = Kernel32.GetModuleHandle(Info.BlockerReference);

                    //fake detection support
                    if (m_bForceLspDetected_mclsp == true)
                    {
                        if (Info.BlockerReference.StartsWith("mclsp", true, CultureInfo.InvariantCulture))
                            hDll = (IntPtr)1;
                    }
                    else if (m_bForceLspDetected_gdlsphlr == true)
                    {
                        if (Info.BlockerReference.StartsWith("gdlsphlr", true, CultureInfo.InvariantCulture))
                            hDll = (IntPtr)1;
                    }

                    if (hDll != IntPtr.Zero)
                    {
                        G.MsgToEventLog(
                            string.Format(CultureInfo.InvariantCulture,
                                          "Detected {0} layered service provider ({1}) loaded into process space.",
                                          Info.BlockerProgramName, Info.BlockerReference), true);
                        // The same BlockerInfo instance from m_BlockersToCheckFor is added, so it
                        // carries the help id parsed from the XML.
                        m_Results.m_BlockerInfo.Add(Info);
                        m_Results.m_bFilterDetectedBadLayeredServiceProviders = true;
                    }
                }
            }
            m_bTestComplete_BadLayeredServiceProviders = true;
            NonWindowsFwTests_CheckForComplete();
        }

        /// <summary>
        /// Returns true when the Windows Firewall is absent, turned off or not running, or when
        /// this program and the UPnP framework are both authorized. Returns false when exceptions
        /// are not allowed, when either one is not authorized, when an exception other than the
        /// service-not-running one occurs, or when there is no subscriber. Every outcome except the
        /// missing subscriber raises exactly one event.
        /// </summary>
        public bool RunWindowsFirewallTest()
        {
            // bail out if these aren't initialized
            if (OnWindowsFirewallTestEvent == null)
                return false;

            bool bResult = false;

            try
            {
                // On an OS outside the supported range, the result is reported as NotPresent and
                // counts as success.
                if (false == IsWindowsFirewallSupported)
                {
                    if (OnWindowsFirewallTestEvent != null)
                        OnWindowsFirewallTestEvent.Invoke(this,
                                                          new WindowsFirewallTestEventArgs(
                                                              WindowsFirewallTestEventArgs.EventTypes.NotPresent));
                    bResult = true;
                }
                else
                {
                    // see if windows firewall is enabled and get a list of windows exceptions
                    NetFwTypeLib.INetFwMgr fwmgr = GetWindowsFwMgr();

                    if (null == fwmgr)
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Windows firewall not present"),
                                        false);

                        if (OnWindowsFirewallTestEvent != null)
                            OnWindowsFirewallTestEvent.Invoke(this,
                                                              new WindowsFirewallTestEventArgs(
                                                                  WindowsFirewallTestEventArgs.EventTypes.NotPresent));
                        bResult = true;
                    }
                    else
                    {
                        NetFwTypeLib.INetFwPolicy MyPolicy = fwmgr.LocalPolicy;
                        NetFwTypeLib.INetFwProfile CurrentProfile = MyPolicy.CurrentProfile;

                        // A profile with the firewall turned off cannot block anything, so this
                        // also returns true.
                        if (!CurrentProfile.FirewallEnabled)
                        {
                            G.MsgToEventLog(
                                string.Format(CultureInfo.InvariantCulture, "Windows firewall present, but turned off"),
                                false);

                            if (OnWindowsFirewallTestEvent != null)
                                OnWindowsFirewallTestEvent.Invoke(this,
                                                                  new WindowsFirewallTestEventArgs(
                                                                      WindowsFirewallTestEventArgs.EventTypes.
                                                                          FirewallNotEnabled));
                            bResult = true;
                        }
                        else
                        {
                            // When the profile does not allow exceptions, authorization cannot
                            // help, so the result stays false.
                            if (CurrentProfile.ExceptionsNotAllowed)
                            {
                                if (OnWindowsFirewallTestEvent != null)
                                    OnWindowsFirewallTestEvent.Invoke(this,
                                                                      new WindowsFirewallTestEventArgs(
                                                                          WindowsFirewallTestEventArgs.EventTypes.
                                                                              ExceptionsNotAllowed));
                            }
                            else
                            {
                                bool bWerksIsEnabled = false;
                                bool bUpnpFrameworkEnabled = false;

                                NetFwTypeLib.INetFwAuthorizedApplications AuthorizedApplications =
                                    CurrentProfile.AuthorizedApplications;
                                NetFwTypeLib.INetFwServices Services = CurrentProfile.Services;

                                // Compares the full executable path case-insensitively with each
                                // enabled authorized-application entry.
                                string strCurrentProcName = Application.ExecutablePath;

                                foreach (NetFwTypeLib.INetFwAuthorizedApplication AuthApp in AuthorizedApplications)
                                {
                                    if (string.Compare(AuthApp.ProcessImageFileName, strCurrentProcName, true,
                                                       CultureInfo.InvariantCulture) == 0 && AuthApp.Enabled)
                                    {
                                        bWerksIsEnabled = true;
                                        break;
                                    }
                                }

                                // On Vista or later, rules are also looked up by two names.
                                // Rules.Item throws when a name is missing, and the empty catch
                                // blocks treat a missing rule as not enabled. The second name is
                                // tried only when the first did not enable authorization.
                                if (false == bWerksIsEnabled && UAC.IsVistaOrLater)
                                {
                                    NetFwTypeLib.INetFwPolicy2 fwPolicy2 = null;
                                    try
                                    {
                                        Type tFwPolicy2 =
                                            Type.GetTypeFromProgID(string.Format(CultureInfo.InvariantCulture,
                                                                                 "HNetCfg.FwPolicy2"));
                                        fwPolicy2 =
                                            (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(tFwPolicy2);
                                    }
                                    catch (Exception ex)
                                    {
                                        G.MsgToEventLog(
                                            string.Format(CultureInfo.InvariantCulture,
                                                          "RunWindowsFirewallTest, exception creating INetFwPolicy2, {0}, {1}",
                                                          ex.GetType().FullName, ex.Message), true);
                                    }

                                    if (fwPolicy2 != null)
                                    {
                                        try
                                        {
                                            NetFwTypeLib.INetFwRule FR1 = fwPolicy2.Rules.Item(
                                                string.Format(CultureInfo.InvariantCulture,
                                                              "Calbelia Alert Commander"));
                                            if (FR1.Enabled)
                                                bWerksIsEnabled = true;
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        if (false == bWerksIsEnabled)
                                        {
                                            try
                                            {
                                                NetFwTypeLib.INetFwRule FR1 =
                                                    fwPolicy2.Rules.Item(string.Format(CultureInfo.InvariantCulture,
                                                                                       "Werks"));
                                                if (FR1.Enabled)
                                                    bWerksIsEnabled = true;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }

                                // The UPnP framework service must also be enabled. Authorization
                                // needs both: if this program is listed but UPnP is off, the
                                // result is ExceptionsAllowed_WerksNotAuthorized and the method
                                // returns false.
                                foreach (NetFwTypeLib.INetFwService Service in Services)
                                {
                                    if (Service.Type == NetFwTypeLib.NET_FW_SERVICE_TYPE_.NET_FW_SERVICE_UPNP &&
                                        Service.Enabled)
                                    {
                                        bUpnpFrameworkEnabled = true;
                                        break;
                                    }
                                }

                                if (bWerksIsEnabled && bUpnpFrameworkEnabled)
                                {
                                    G.MsgToEventLog(
                                        string.Format(CultureInfo.InvariantCulture,
                                                      "Windows firewall, Werks is on authorized list"), false);

                                    if (OnWindowsFirewallTestEvent != null)
                                        OnWindowsFirewallTestEvent.Invoke(this,
                                                                          new WindowsFirewallTestEventArgs(
                                                                              WindowsFirewallTestEventArgs.EventTypes.
                                                                                  ExceptionsAllowed_WerksAuthorized));
                                    bResult = true;
                                }
                                else
                                {
                                    G.MsgToEventLog(
                                        string.Format(CultureInfo.InvariantCulture,
                                                      "Windows firewall, Werks is {0} authorized list, UPnP Framework is {1} authorized list",
                                                      bWerksIsEnabled ? "on" : "not on",
                                                      bUpnpFrameworkEnabled ? "on" : "not on"), true);

                                    if (OnWindowsFirewallTestEvent != null)
                                        OnWindowsFirewallTestEvent.Invoke(this,
                                                                          new WindowsFirewallTestEventArgs(
                                                                              WindowsFirewallTestEventArgs.EventTypes.
                                                                                  ExceptionsAllowed_WerksNotAuthorized));
                                }
                            }
                        }
                    }
                }
            }
            catch (COMException ex)
            {
                /* special handling: ErrorCode == 0x800706D9, firewall service not running on machine */
                if (ex.ErrorCode == unchecked( (int) 0x800706D9))
                {
                    G.MsgToEventLog(
                        string.Format(CultureInfo.InvariantCulture,
                                      "RunWindowsFirewallTest: firewall service is not running"), false);

                    if (OnWindowsFirewallTestEvent != null)
                        OnWindowsFirewallTestEvent.Invoke(this,
                                                          new WindowsFirewallTestEventArgs(
                                                              WindowsFirewallTestEventArgs.EventTypes.
                                                                  ServiceNotRunning));
                    bResult = true;
                }
                else
                {
                    string strDebug =
                        string.Format(CultureInfo.InvariantCulture,
                                      "Werks exception checking windows firewall: HRESULT: 0x{0:x8}\r\n  {1}",
                                      ex.ErrorCode, ex);
                    G.MsgToEventLog(strDebug, true);

                    if (OnWindowsFirewallTestEvent != null)
                        OnWindowsFirewallTestEvent.Invoke(this,
                                                          new WindowsFirewallTestEventArgs(
                                                              WindowsFirewallTestEventArgs.EventTypes.
                                                                  ExceptionOccurred));
                }
            }
            catch (Exception ex)
            {
                string strDebug = string.Format(CultureInfo.InvariantCulture,
                                                "Werks exception checking windows firewall:\r\n  {0}", ex);
                G.MsgToEventLog(strDebug, true);

                if (OnWindowsFirewallTestEvent != null)
                    OnWindowsFirewallTestEvent.Invoke(this,
                                                      new WindowsFirewallTestEventArgs(
                                                          WindowsFirewallTestEventArgs.EventTypes.ExceptionOccurred));
            }
            return bResult;
        }

        /// <summary>
        /// Carries only the outcome of RunWindowsFirewallTest. There are no results here to go with
        /// it.
        /// </summary>
        public class WindowsFirewallTestEventArgs : EventArgs
        {
            public enum EventTypes
            {
                NotPresent,
                ServiceNotRunning,
                FirewallNotEnabled,
                ExceptionsNotAllowed,
                ExceptionsAllowed_WerksNotAuthorized,
                ExceptionsAllowed_WerksAuthorized,
                ExceptionOccurred
            }

            private EventTypes m_EventType;

            public WindowsFirewallTestEventArgs(EventTypes type)
            {
                m_EventType = type;
            }

            public EventTypes EventType
            {
                get { return m_EventType; }
            }
        }

        public delegate void WindowsFirewallTestEventHandler(object sender, WindowsFirewallTestEventArgs e);

        public event WindowsFirewallTestEventHandler OnWindowsFirewallTestEvent = null;

        /// <summary>
        /// Adds this application and the UPnP framework to the Microsoft Windows firewall exceptions.
        /// </summary>
        public void AuthorizeWerksInWindowsFirewall()
        {
            // If the ProgID is not registered, GetTypeFromProgID with false returns null, and
            // Activator.CreateInstance(null) throws ArgumentNullException, which the general
            // handler below logs. A remote address of "*" allows any address.
            try
            {
                // Use the firewall type library to add an application exception to the Microsoft Windows Firewall

                Type tApplicationAuthorized =
                    Type.GetTypeFromProgID(string.Format(CultureInfo.InvariantCulture,
                                                         "HNetCfg.FwAuthorizedApplication"), false);
                NetFwTypeLib.INetFwAuthorizedApplication Werks = (NetFwTypeLib.INetFwAuthorizedApplication)
                                                                 Activator.CreateInstance(tApplicationAuthorized);
                Werks.Enabled = true;
                Werks.RemoteAddresses = string.Format(CultureInfo.InvariantCulture, "*");
                Werks.Name = string.Format(CultureInfo.InvariantCulture, "Calbelia Alert Commander");
                Werks.ProcessImageFileName = Application.ExecutablePath;

                NetFwTypeLib.INetFwMgr fwmgr = GetWindowsFwMgr();

                NetFwTypeLib.INetFwProfile CurrentProfile = null;
                if (null != fwmgr)
                {
                    NetFwTypeLib.INetFwPolicy MyPolicy = fwmgr.LocalPolicy;
                    if (null != MyPolicy)
                    {
                        CurrentProfile = MyPolicy.CurrentProfile;
                        if (null != CurrentProfile)
                        {
                            CurrentProfile.AuthorizedApplications.Add(Werks);
                        }
                        else
                        {
                            G.MsgToEventLog(
                                string.Format(CultureInfo.InvariantCulture,
                                              "Null CurrentProfile in AuthorizeWerksInWindowsFirewall"), true);
                        }
                    }
                    else
                    {
                        G.MsgToEventLog(
                            string.Format(CultureInfo.InvariantCulture,
                                          "Null MyPolicy in AuthorizeWerksInWindowsFirewall"), true);
                    }
                }
                else
                {
                    G.MsgToEventLog(
                        string.Format(CultureInfo.InvariantCulture, "Null fwMgr in AuthorizeWerksInWindowsFirewall"),
                        true);
                }

                // The UPnP framework service is enabled only when a current profile was obtained,
                // so it is changed together with the application entry.
                if (null != CurrentProfile)
                {
                    // also make sure that the UPnP Framework is enabled
                    NetFwTypeLib.INetFwService upnp_service =
                        CurrentProfile.Services.Item(NetFwTypeLib.NET_FW_SERVICE_TYPE_.NET_FW_SERVICE_UPNP);
                    if (null != upnp_service)
                    {
                        upnp_service.Enabled = true;
                    }
                }
            }
            catch (COMException ex)
            {
                /* special handling: ErrorCode == 0x800706D9, firewall service disabled on machine */
                if (ex.ErrorCode == unchecked( (int) 0x800706D9))
                    G.MsgToEventLog(
                        string.Format(CultureInfo.InvariantCulture,
                                      "AuthorizeWerksInWindowsFirewall: Windows firewall service is disabled"), false);
                else
                {
                    string strDebug =
                        string.Format(CultureInfo.InvariantCulture,
                                      "AuthorizeWerksInWindowsFirewall: COM exception: HRESULT: 0x{0:x8}\r\n  {1}",
                                      ex.ErrorCode, ex);
                    G.MsgToEventLog(strDebug, true);
                }
            }
            catch (Exception ex)
            {
                string strDebug =
                    string.Format(CultureInfo.InvariantCulture,
                                  "AuthorizeWerksInWindowsFirewall: unexpected exception:\r\n  {0}", ex);
                G.MsgToEventLog(strDebug, true);
            }
        }

        /// <summary>
        /// Sets ExceptionsNotAllowed to false on the current profile, which lets authorization
        /// entries take effect. Errors are logged and not rethrown.
        /// </summary>
        public void AllowExceptionsInWindowsFirewall()
        {
            try
            {
                NetFwTypeLib.INetFwMgr fwMgr = GetWindowsFwMgr();
                if (null != fwMgr)
                {
                    NetFwTypeLib.INetFwPolicy MyPolicy = fwMgr.LocalPolicy;
                    if (null != MyPolicy)
                    {
                        NetFwTypeLib.INetFwProfile CurrentProfile = MyPolicy.CurrentProfile;
                        if (null != CurrentProfile)
                        {
                            CurrentProfile.ExceptionsNotAllowed = false;
                            G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "Changing Windows firewall to allow exceptions, per user request."), false );
                        }
                        else
                        {
                            G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "Null CurrentProfile in AllowExceptionsInWindowsFirewall"), true );                            
                        }
                    }
                    else
                    {
                        G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "Null MyPolicy in AllowExceptionsInWindowsFirewall"), true );
                    }
                }
                else
                {
                    G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "Null fwMgr in AllowExceptionsInWindowsFirewall"), true );
                }
            }
            catch (COMException ex)
            {
                /* special handling: ErrorCode == 0x800706D9, firewall service disabled on machine */
                if (ex.ErrorCode == unchecked( (int) 0x800706D9))
                    G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "AllowExceptionsInWindowsFirewall: Windows firewall service is disabled"), false );
                else
                {
                    string strDebug = string.Format( CultureInfo.InvariantCulture, "AllowExceptionsInWindowsFirewall: COM exception: HRESULT: 0x{0:x8}\r\n  {1}", ex.ErrorCode, ex );
                    G.MsgToEventLog( strDebug, true );
                }
            }
            catch (Exception ex)
            {
                string strDebug = string.Format( CultureInfo.InvariantCulture, "AllowExceptionsInWindowsFirewall: unexpected exception:\r\n  {0}", ex );
                G.MsgToEventLog( strDebug, true );
            }
        }

        /// <summary>
        /// Returns null on an unsupported OS or when creating the manager fails. All callers shown
        /// check for null before using the result.
        /// </summary>
        private NetFwTypeLib.INetFwMgr GetWindowsFwMgr()
        {
            NetFwTypeLib.INetFwMgr fwMgr = null;
            if (IsWindowsFirewallSupported)
            {
                try
                {
                    Type tFwMgr = Type.GetTypeFromProgID(string.Format(CultureInfo.InvariantCulture, "HNetCfg.FwMgr"),
                                                         false);
                    fwMgr =
                        (NetFwTypeLib.INetFwMgr)
                        Activator.CreateInstance(tFwMgr);
                }
                catch (Exception)
                {
                    G.MsgToEventLog(
                        string.Format(CultureInfo.InvariantCulture,
                                      "Exception instantiating WindowsFirewallManager"), true);
                }
            }
            return fwMgr;
        }


        // Windows firewall is present only on:
        //		WindowsXP SP2 and later
        //		Windows2003 SP1 and later
        private static bool IsWindowsFirewallSupported
        {
            get
            {
                Version OsVersion = Environment.OSVersion.Version;

                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // windows xp SP2 and later
                    if (OsVersion >= new Version(5, 1, 2600, 131072) && OsVersion < new Version(5, 2))
                        return true;

                    // windows2003 and later
                    if (OsVersion >= new Version(5, 2, 3790, 65536))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Adds detections to m_Results.m_BlockerInfo. First, if the Windows Firewall is on, a
        /// "Windows" Firewall entry is added with an empty reference. Then every running process is
        /// checked against the Firewall definitions. Two running processes with the same matching
        /// name add the same entry twice; the results form lists each program name only once.
        /// </summary>
        public void ScanForDetectedBlockers()
        {
            // check for windows firewall
            if (IsWindowsFirewallSupported == true)
            {
                /* Obtains the current settings for the local firewall */
                NetFwTypeLib.INetFwMgr fwMgr = GetWindowsFwMgr();
                try
                {
                    if (null != fwMgr)
                    {
                        NetFwTypeLib.INetFwPolicy MyPolicy = fwMgr.LocalPolicy;
                        if (MyPolicy.CurrentProfile.FirewallEnabled == true)
                        {
                            m_Results.m_bFirewallDetected_Windows = true;
                            BlockerInfo MyBlockerInfo = new BlockerInfo();
                            MyBlockerInfo.BlockerProgramName = string.Format(CultureInfo.InvariantCulture, "Windows");
                            MyBlockerInfo.BlockerReference = string.Empty;
                            MyBlockerInfo.BlockerType = BlockerTypes.Firewall;
                            MyBlockerInfo.BlockerHelpId = CMainForm.HelpIds.HID_Firewall_Windows;
                            m_Results.m_BlockerInfo.Add(MyBlockerInfo);
                        }
                    }
                }
                catch (COMException ex)
                {
                    /* special handling: ErrorCode == 0x800706D9, firewall service disabled on machine */
                    if (ex.ErrorCode == unchecked( (int) 0x800706D9))
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "ScanForDetectedBlockers: Windows firewall service is disabled"), false);
                    else
                    {
                        string strDebug = string.Format(CultureInfo.InvariantCulture, "ScanForDetectedBlockers: COM exception: HRESULT: 0x{0:x8}\r\n  {1}", ex.ErrorCode, ex);
                        G.MsgToEventLog(strDebug, true);
                    }
                }
                catch (Exception ex)
                {
                    string strDebug;
                    // The detail text walks the whole InnerException chain, but it is built and
                    // logged only while the event log is open.
                    if (G.WerksEventLog.IsOpen == true)
                    {
                        strDebug = string.Format(CultureInfo.InvariantCulture, "ScanForDetectedBlockers, unexpected exception:\r\n\r\n");
                        for (; ex != null; ex = ex.InnerException)
                            strDebug += string.Format(CultureInfo.InvariantCulture, "  Error:  {0} \r\n  Stack Trace:  {1}\r\n\r\n", ex.Message, ex.StackTrace);
                        G.MsgToEventLog(strDebug, true);
                    }
                }
            }

            // get the list of running processes
            // scan for all firewalls
            Process[] MyProcessList = Process.GetProcesses();
            foreach (Process MyTestProc in MyProcessList)
            {
                // a process that ended after the list was taken has no name left to read (Mono reads it here)
                try
                {
                    // The list of processes is taken once, before the loop starts.
                    CheckProcessAgainstFirewallList(MyTestProc.ProcessName);
                }
                catch (InvalidOperationException)
                {
                }
            }

            //fake detection of firewalls
            if (m_bForceServiceDetected_BLACKD == true)
                CheckProcessAgainstFirewallList("BLACKD");
            if (m_bForceServiceDetected_CCAPP == true)
                CheckProcessAgainstFirewallList("CCAPP");
        }

        /// <summary>
        /// Compares case-insensitively with each Firewall entry's ServiceName. Process.ProcessName
        /// has no ".exe" extension, so a definition for "blackd" matches a process running from
        /// BLACKD.exe.
        /// </summary>
        private void CheckProcessAgainstFirewallList(string strProcName)
        {
            foreach (BlockerInfo Info in m_BlockersToCheckFor)
            {
                if (Info.BlockerType == CFirewallTest.BlockerTypes.Firewall)
                {
                    if (string.Compare(Info.BlockerReference, strProcName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        m_Results.m_BlockerInfo.Add(Info);
                    }
                }
            }
        }

        /// <summary>
        /// MoveToContent skips the declaration and whitespace so that the root element's revision
        /// attribute is read. Returns null if the attribute is absent, and an empty string for a
        /// null reader or when reading fails.
        /// </summary>
        private static string GetFirewallFileRevision(XmlReader reader)
        {
            if (reader == null)
                return string.Empty;

            string strFirewallDataRevision = string.Empty;

            try
            {
                reader.MoveToContent();

                strFirewallDataRevision = reader.GetAttribute("revision");
            }
            catch (Exception ex)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "{0}, {1}",
                                  System.Reflection.MethodBase.GetCurrentMethod().Name, ex), true);
            }

            return strFirewallDataRevision;
        }

        /// <summary>
        /// Turns one element into a definition. The HelpId text is parsed as a CMainForm.HelpIds
        /// name; a missing or unknown value falls back to HID_Firewall_Basics. Element names are
        /// compared case-insensitively. Firewall entries need ServiceName and ProgramName, and LSP
        /// entries need FileName and ProgramName; other element names are dropped.
        /// </summary>
        private void ParseBlockerData(XmlNode node)
        {
            if (node.NodeType == XmlNodeType.Element)
            {
                BlockerInfo MyBlockerInfo = new BlockerInfo();
                if (MyBlockerInfo != null)
                {
                    string strHelpId = string.Empty;
                    XmlNode id_node = node.Attributes.GetNamedItem("HelpId");
                    if (id_node != null)
                        strHelpId = id_node.Value;

                    try
                    {
                        MyBlockerInfo.BlockerHelpId =
                            (CMainForm.HelpIds)Enum.Parse(typeof (CMainForm.HelpIds), strHelpId);
                    }
                    catch
                    {
                        // Enum.Parse throws on an empty string, so an element with no HelpId also
                        // ends up here.
                        MyBlockerInfo.BlockerHelpId = CMainForm.HelpIds.HID_Firewall_Basics;
                    }

                    if (string.Compare(node.LocalName, "Firewall", true, CultureInfo.InvariantCulture) == 0)
                    {
                        string strServiceName = node.Attributes.GetNamedItem("ServiceName").Value;
                        string strProgramName = node.Attributes.GetNamedItem("ProgramName").Value;
                        MyBlockerInfo.BlockerType = BlockerTypes.Firewall;
                        MyBlockerInfo.BlockerReference = strServiceName;
                        MyBlockerInfo.BlockerProgramName = strProgramName;
                        m_BlockersToCheckFor.Add(MyBlockerInfo);
                    }
                    else if (string.Compare(node.LocalName, "LSP", true, CultureInfo.InvariantCulture) == 0)
                    {
                        string strFileName = node.Attributes.GetNamedItem("FileName").Value;
                        string strProgramName = node.Attributes.GetNamedItem("ProgramName").Value;
                        MyBlockerInfo.BlockerType = BlockerTypes.LayeredServiceProvider;
                        MyBlockerInfo.BlockerReference = strFileName;
                        MyBlockerInfo.BlockerProgramName = strProgramName;
                        m_BlockersToCheckFor.Add(MyBlockerInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Reader-based parse of the same data. It moves to the first Culture element, steps
        /// through sibling Culture elements until one's Language attribute equals the target
        /// exactly, then reads elements in order and stops at the first one that is neither
        /// Firewall nor LSP. It returns how many entries were added. The reader is always closed.
        /// </summary>
        private int ReadFirewallData(XmlReader reader, string strLanguage_Target)
        {
            int s32NumFirewalls = 0;
            try
            {
                if (reader != null)
                {
                    // Adding the strings to the reader's NameTable atomizes them. The reader
                    // returns the same string instances for matching names, which lets the loop
                    // below compare them by reference instead of by value.
                    Object nullNamespace = reader.NameTable.Add("urn:calbelia-com:calbelia-alert:configuration:firewalls");
                    Object cultureTag = reader.NameTable.Add("Culture");
                    Object firewallTag = reader.NameTable.Add("Firewall");
                    Object lspTag = reader.NameTable.Add("LSP");

                    reader.MoveToContent();
                    reader.ReadToDescendant(cultureTag.ToString(), nullNamespace.ToString());

                    // find the right language specific node
                    string strLanguage;
                    bool bNext = false;
                    bool bFound = false;
                    do
                    {
                        strLanguage = reader.GetAttribute("Language");
                        // An exact, case-sensitive comparison. When no sibling matches, bNext
                        // becomes false and the loop ends with bFound false.
                        bFound = (strLanguage == strLanguage_Target);
                        if (!bFound)
                            bNext = reader.ReadToNextSibling(cultureTag.ToString(), nullNamespace.ToString());
                    } while ((!bFound) && (bNext != false));

                    if (bFound)
                    {
                        if (XmlNodeType.Element == reader.NodeType)
                        {
                            // we're good to go, go through all the items
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    BlockerInfo Blocker = new BlockerInfo();

                                    string strHelpId = reader.GetAttribute("HelpId");
                                    try
                                    {
                                        Blocker.BlockerHelpId =
                                            (CMainForm.HelpIds)Enum.Parse(typeof (CMainForm.HelpIds), strHelpId);
                                    }
                                    catch
                                    {
                                        Blocker.BlockerHelpId = CMainForm.HelpIds.HID_Firewall_Basics;
                                    }

                                    if ((object)reader.LocalName == firewallTag && (object)reader.NamespaceURI == nullNamespace)
                                    {
                                        string strServiceName = reader.GetAttribute("ServiceName");
                                        string strProgramName = reader.GetAttribute("ProgramName");
                                        Blocker.BlockerType = BlockerTypes.Firewall;
                                        Blocker.BlockerReference = strServiceName;
                                        Blocker.BlockerProgramName = strProgramName;
                                        m_BlockersToCheckFor.Add(Blocker);
                                        s32NumFirewalls++;
                                    }
                                    else if ((object)reader.LocalName == lspTag && (object)reader.NamespaceURI == nullNamespace)
                                    {
                                        string strFileName = reader.GetAttribute("FileName");
                                        string strProgramName = reader.GetAttribute("ProgramName");
                                        Blocker.BlockerType = BlockerTypes.LayeredServiceProvider;
                                        Blocker.BlockerReference = strFileName;
                                        Blocker.BlockerProgramName = strProgramName;
                                        m_BlockersToCheckFor.Add(Blocker);
                                        s32NumFirewalls++;
                                    }
                                    else
                                        break;
                                }
                            }
                        }
                        else
                        {
                            G.MsgToEventLog(
                                string.Format(CultureInfo.InvariantCulture,
                                              "{0}, node was not an element, file processing terminated",
                                              System.Reflection.MethodBase.GetCurrentMethod().Name), true);
                        }
                    }
                    else
                    {
                        G.MsgToEventLog(
                            string.Format(CultureInfo.InvariantCulture, "{0}, language section {1} not found",
                                          System.Reflection.MethodBase.GetCurrentMethod().Name, strLanguage_Target), true);
                    }
                }
            }
            catch (Exception ex)
            {
                G.MsgToEventLog(
                    string.Format(CultureInfo.InvariantCulture, "Exception in ReadFirewallDataXmlFile, {0}",
                                  ex.Message), true);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return s32NumFirewalls;
        }

        #region IDisposable implementation
        /// <summary>
        /// Detaches both timer handlers and clears the main form's test-active flag on every path.
        /// The timers themselves are disposed only when bDisposeManagedResources is true. All of
        /// this happens under _lock, so a completion check in progress finishes first, and later
        /// checks see _disposed and return.
        /// </summary>
        protected virtual void Dispose(bool bDisposeManagedResources)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    if (m_FwtCheckForStreamingTimer != null)
                    {
                        m_FwtCheckForStreamingTimer.Elapsed -= new ElapsedEventHandler(m_FwtCheckForStreamingTimer_Elapsed);
                    }
                    if (m_FwtTimeoutTimer != null)
                    {
                        m_FwtTimeoutTimer.Elapsed -= new ElapsedEventHandler(m_FwtTimeoutTimer_Elapsed);
                    }

                    G.MainForm.bNonWindowsFirewallTestActive = false;

                    if (bDisposeManagedResources)
                    {
                        if (m_FwtCheckForStreamingTimer != null)
                        {
                            m_FwtCheckForStreamingTimer.Dispose();
                            m_FwtCheckForStreamingTimer = null;
                        }

                        if (m_FwtTimeoutTimer != null)
                        {
                            m_FwtTimeoutTimer.Dispose();
                            m_FwtTimeoutTimer = null;
                        }

                    }
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// The finalizer path detaches handlers and clears the main form flag, but leaves the
        /// timers undisposed.
        /// </summary>
        ~CFirewallTest()
        {
            Dispose(false);
        }
        /// <summary>
        /// Suppressing finalization after a full dispose keeps the finalizer from running the
        /// cleanup a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
