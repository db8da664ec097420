/*
 * Builds and maintains one XML diagnostics report per culture, held by a shared instance that
 * counts its clients, where each report is a tree of namespaced Category elements carrying name,
 * value and result attributes. The first Connect creates empty documents through InitNew.
 * UpdateValues then fills the fixed categories synchronously, and UpdateLongRunningValues starts
 * background threads that rebuild the camera, e-mail and disk-usage sections, query the HomePlug
 * bridge and powerline links, and finally run per-camera bandwidth tests. Elements whose values
 * arrive later are kept in per-culture maps and pending dictionaries, then filled in as tests and
 * threads finish, each change announced through CategoryAdded, CategoryChanged, CategoryRemoved or
 * StatusChanged. When the client count returns to zero, Cleanup unhooks handlers, aborts the
 * bandwidth thread and empties every map.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.Werks.Properties;
using Syriren.Core.Attributes;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.XMPP;
using LogLevel = SyriRen.Logging.LogLevel;

#endregion

// DECLARATIONS ////////////////////////////////////////////////////////////////////////////////

namespace SyriRen.Werks.Diagnostics
{
	#region DiagnosticsSummary class

	/// <summary>
	/// Shared diagnostics model. The constructor is protected, so callers reach the instance only
	/// through Connect, and every later method assumes InitNew has already created the per-culture
	/// documents.
	/// </summary>
	public class DiagnosticsSummary
	{
		#region Singleton initializers

		/// <summary>
		/// Returns the shared instance, creating it on first use, and registers one more client.
		/// Only the caller whose increment moves the count from 0 to 1 builds the documents, using
		/// its culture list. For example, two clients connecting in turn see counts 1 and 2, and
		/// the second client's culture list is ignored.
		/// </summary>
		public static DiagnosticsSummary Connect(Object client, List<CultureInfo> cultures)
		{
			// The instance is reset to null when the last client disconnects, so a Connect after
			// that builds a fresh object with empty maps.
			if (Instance == null)
			{
				Instance = new DiagnosticsSummary();
			}

			// Interlocked gives each concurrent caller its own post-increment value, so the count
			// passed to OnConnect is never shared between two callers.
			var clientCount = Interlocked.Increment(ref s_clientCount);
			if (Instance != null)
			{
				Instance.OnConnect(client, cultures, clientCount);				
			}
			return Instance;
		}

		/// <summary>
		/// Releases one client. At a count of 0, OnDisconnect runs Cleanup before the instance
		/// reference is dropped. For example, going from 2 to 1 leaves the documents intact, while
		/// going from 1 to 0 clears them and nulls Instance.
		/// </summary>
		public static void Disconnect(Object client)
		{
			var clientCount = Interlocked.Decrement(ref s_clientCount);
			if (Instance != null)
			{
				Instance.OnDisconnect(client, clientCount);
			}
			// The test is below 1 rather than equal to 0, so a count driven negative by extra
			// Disconnect calls also leaves no instance behind.
			if (clientCount < 1)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// Number of connected clients. It changes only through Interlocked in Connect and
		/// Disconnect.
		/// </summary>
		protected static int s_clientCount = 0;

		#endregion

		#region Constructor

		/// <summary>
		/// The three pending dictionaries are used as their own lock objects. They are created once
		/// here and only cleared afterwards, never replaced, so every lock statement keeps
		/// targeting the same object.
		/// </summary>
		protected DiagnosticsSummary()
		{
			_pendingUpdateItemsErrorTests = new Dictionary<CBackgroundErrorChecker.CTestState, Dictionary<CultureInfo, XmlElement>>();
			_pendingUpdateItemsPowerlinePerformance = new Dictionary<CCamera, Dictionary<CultureInfo, XmlElement>>();
			_pendingUpdateItemsBandwidthTest = new Dictionary<CCamera, Dictionary<CultureInfo, XmlElement>>();
		}

		/// <summary>
		/// Only the first client triggers document creation. Later clients share the documents
		/// built for the first client's cultures.
		/// </summary>
		protected void OnConnect(Object client, List<CultureInfo> cultures, int newClientCount)
		{
			if (newClientCount == 1)
			{
				InitNew(cultures.ToArray());
			}
		}

		/// <summary>
		/// Teardown happens only when the last client leaves. Earlier disconnects leave all
		/// documents and running threads untouched.
		/// </summary>
		protected void OnDisconnect(Object client, int newClientCount)
		{
			if (newClientCount == 0)
			{
				Cleanup();
			}
		}

		/// <summary>
		/// Undoes everything InitNew and the CreateCategory and Refresh methods set up. InitNew
		/// also calls it first, so re-initialising always starts from empty maps. Resetting
		/// m_initialUpdateComplete at the end makes the next UpdateValues rebuild every category.
		/// </summary>
		protected void Cleanup()
		{
			G.RemoteViewing.OnRVLoginStatusChanged -= RemoteViewing_LoginStatusChanged;
			// NodeRemoved handlers are detached while the documents are still reachable. After the
			// Clear below, there would be no reference left to unsubscribe from.
			foreach (var summaryDocument in _summaryDocuments.Values)
			{
				summaryDocument.NodeRemoved -= SummaryDocument_NodeRemoved;
			}
			_summaryDocuments.Clear();
			if (m_summaryDocumentNamespaceManager != null)
			{
				m_summaryDocumentNamespaceManager = null;
			}
			// The documents are cleared before the abort. The aborted bandwidth thread therefore
			// finds an empty document map, logs the run as cancelled and raises no status text,
			// while its finally block still restores live streaming and archiving.
			if (m_bandwidthWorkerThread != null)
			{
				m_bandwidthWorkerThread.Abort();
				m_bandwidthWorkerThread = null;
			}
			// Each pending map is cleared under its own lock because background refresh threads
			// and the test-completion handler read and remove entries under those same locks.
			lock (_pendingUpdateItemsErrorTests)
			{
				_pendingUpdateItemsErrorTests.Clear();
			}
			lock (_pendingUpdateItemsPowerlinePerformance)
			{
				_pendingUpdateItemsPowerlinePerformance.Clear();
			}
			lock (_pendingUpdateItemsBandwidthTest)
			{
				_pendingUpdateItemsBandwidthTest.Clear();
			}
			_onlineLoginStatusElements.Clear();
			_onlineConnectionModeStatusElements.Clear();
			_onlinePlatinumStatusElements.Clear();
			_localCamerasDiskUsageElements.Clear();
			_remoteCamerasDiskUsageElements.Clear();
			_powerBridgeMacAddresses.Clear();
			_powerBridgeManufactureInfo.Clear();
			_powerBridgeDeviceTypeInfo.Clear();
			_powerBridgeVersion.Clear();
			_powerBridgePasswordMatch.Clear();
			_camerasElements.Clear();
			_emailNotificationElements.Clear();
			// With the flag cleared, UpdateValues_NewThread builds the categories again instead of
			// skipping them.
			m_initialUpdateComplete = false;
		}

		#endregion Singleton Intializers

		#region Constants	
		/// <summary>
		/// Namespace URI used for the root element and for every Category element, always paired
		/// with the prefix below.
		/// </summary>
		protected const string _namespaceUri = "urn:calbelia-com:calbelia-alert:diagnostics:summary";

		protected const string _namespacePrefix = "d";

		/// <summary>
		/// Local name of every report node below the root. SummaryDocument_NodeRemoved uses it to
		/// tell removed categories apart from other nodes.
		/// </summary>
		protected const string _CategoryElementName = "Category";

		/// <summary>
		/// Attribute holding the label shown for a category.
		/// </summary>
		protected const string _nameAttr = "name";

		/// <summary>
		/// Attribute holding the displayed value text. It may be absent on container categories.
		/// </summary>
		protected const string _valueAttr = "value";

		/// <summary>
		/// Attribute holding a ResultType name such as Success or Pending. An absent attribute
		/// stands for ResultType.None.
		/// </summary>
		protected const string _resultAttr = "result";

		/// <summary>
		/// Length of each camera's bandwidth test in seconds. It is shown in the category
		/// description, sent to the camera as the test duration, and doubled to give the wait
		/// timeout.
		/// </summary>
		protected const uint _testTimeSeconds = 5;

		/// <summary>
		/// Exposes the bandwidth test length, for example for UI text, without letting callers
		/// change it.
		/// </summary>
		public static uint DiagBandwidthtestTimeSeconds
		{
			get
			{
				return _testTimeSeconds;
			}
		}

		#endregion

		#region Data Members

		/// <summary>
		/// The shared instance. It is null before the first Connect and after the last Disconnect.
		/// </summary>
		protected static DiagnosticsSummary Instance;

		/// <summary>
		/// Rebuilt for each document created in InitNew. After the loop it belongs to the last
		/// document's name table.
		/// </summary>
		protected XmlNamespaceManager m_summaryDocumentNamespaceManager;

		/// <summary>
		/// Set once all categories exist, so repeated UpdateValues calls do not append a second
		/// copy of every category.
		/// </summary>
		protected bool m_initialUpdateComplete;

		/// <summary>
		/// One report document per culture. Its key set drives every per-culture loop in the
		/// refresh and event-handler code.
		/// </summary>
		protected Dictionary<CultureInfo, XmlDocument> _summaryDocuments = new Dictionary<CultureInfo, XmlDocument>(2);

		/// <summary>
		/// Per-culture login-status element. RemoteViewing_LoginStatusChanged rewrites it through
		/// UpdateCategory_CalbeliaAlertOnline_LoginStatus.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _onlineLoginStatusElements = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// Per-culture map that Cleanup clears. No method shown here adds to it.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _onlineConnectionModeStatusElements = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// Per-culture map that Cleanup clears. No method shown here adds to it.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _onlinePlatinumStatusElements = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// Per-culture element under the local disk-usage category. Its children are discarded and
		/// rebuilt, one per camera, by RefreshValues_CameraDiskUsage_Local_NewThread.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _localCamerasDiskUsageElements = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// Per-culture remote disk-usage category. Its placeholder children are replaced by
		/// RefreshValues_CameraDiskUsage_Remote_NewThread.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _remoteCamerasDiskUsageElements = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// These five maps hold, per culture, the HomePlug bridge rows that
		/// RefreshValues_HomePlugAVPowerBridge fills. If the HomePlug thread is aborted first, they
		/// are marked Unknown with an Error result.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _powerBridgeMacAddresses = new Dictionary<CultureInfo, XmlElement>(2);

		protected Dictionary<CultureInfo, XmlElement> _powerBridgeManufactureInfo = new Dictionary<CultureInfo, XmlElement>(2);

		protected Dictionary<CultureInfo, XmlElement> _powerBridgeDeviceTypeInfo = new Dictionary<CultureInfo, XmlElement>(2);

		protected Dictionary<CultureInfo, XmlElement> _powerBridgeVersion = new Dictionary<CultureInfo, XmlElement>(2);

		protected Dictionary<CultureInfo, XmlElement> _powerBridgePasswordMatch = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// Per-culture powerline category. RefreshValues_CameraPowerLinePerformance appends rows to
		/// it for HomePlug devices that match no camera.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _remotePowerlinePerformance = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// Per-culture Cameras category. Its children are rebuilt on every
		/// RefreshValues_Cameras_NewThread run.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _camerasElements = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// Per-culture E-mail category. RefreshValues_EmailNotifications_NewThread appends
		/// recipient, alert and schedule subcategories to it.
		/// </summary>
		protected Dictionary<CultureInfo, XmlElement> _emailNotificationElements = new Dictionary<CultureInfo, XmlElement>(2);

		/// <summary>
		/// Error tests that had not completed when their rows were created, each mapped to the row
		/// for every culture. Entries are removed as each test reports completion.
		/// </summary>
		protected Dictionary<CBackgroundErrorChecker.CTestState, Dictionary<CultureInfo, XmlElement>> _pendingUpdateItemsErrorTests;

		/// <summary>
		/// Cameras whose powerline rows still wait for a HomePlug match, each mapped to its
		/// per-culture rows. Entries are removed as matches are found and cleared when the HomePlug
		/// thread is aborted.
		/// </summary>
		protected Dictionary<CCamera, Dictionary<CultureInfo, XmlElement>> _pendingUpdateItemsPowerlinePerformance;

		/// <summary>
		/// Cameras queued for the bandwidth test, each mapped to its per-culture rows. The
		/// bandwidth thread walks this map while holding its lock.
		/// </summary>
		protected Dictionary<CCamera, Dictionary<CultureInfo, XmlElement>> _pendingUpdateItemsBandwidthTest;

		/// <summary>
		/// The HomePlug refresh thread, kept so its 30-second timer can abort it. It is reset to
		/// null in that thread's finally block.
		/// </summary>
		protected Thread m_homePlugAVWorkerThread;

		/// <summary>
		/// The bandwidth test thread, kept so the 3-minute timer and Cleanup can abort it. It is
		/// reset to null in that thread's finally block.
		/// </summary>
		protected Thread m_bandwidthWorkerThread;

		#endregion

		#region Properties

		/// <summary>
		/// Throws KeyNotFoundException for any culture that was not passed to InitNew.
		/// </summary>
		public XmlDocument SummaryDocument(CultureInfo culture)
		{
			return _summaryDocuments[culture];
		}

		/// <summary>
		/// Returns a snapshot array, so callers do not see later additions to the map. Dictionary
		/// enumerates Keys and Values in matching order, so index i here corresponds to index i of
		/// Cultures.
		/// </summary>
		public XmlDocument[] XmlDocuments
		{
			get
			{
				var results = new XmlDocument[_summaryDocuments.Count];
				_summaryDocuments.Values.CopyTo(results, 0);
				return results;
			}
		}

		/// <summary>
		/// Snapshot of the cultures that have documents, in the same order as XmlDocuments.
		/// </summary>
		public CultureInfo[] Cultures
		{
			get
			{
				var results = new CultureInfo[_summaryDocuments.Count];
				_summaryDocuments.Keys.CopyTo(results, 0);
				return results;
			}
		}

		public static string DefaultFileName
		{
			get
			{
				return "Commander Diagnostics Summary.xml";
			}
		}

		/// <summary>
		/// Adds the culture's name to the default file name. For example, de-DE gives "Commander
		/// Diagnostics Summary (de-DE).xml". The invariant culture is used only for formatting the
		/// pattern itself.
		/// </summary>
		public static string CulturedFileName(CultureInfo culture)
		{
			return string.Format(CultureInfo.InvariantCulture, "Commander Diagnostics Summary ({0}).xml", culture);
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised whenever attributes of an element that is already in a document change. The event
		/// arguments carry that element.
		/// </summary>
		public event EventHandler<CategoryChangedEventArgs> CategoryChanged;

		/// <summary>
		/// Raised after a category has been appended. The event arguments carry the parent and the
		/// new child.
		/// </summary>
		public event EventHandler<CategoryChangedEventArgs> CategoryAdded;

		/// <summary>
		/// Raised from the documents' NodeRemoved hook whenever a Category element is removed, for
		/// example when a refresh clears old children.
		/// </summary>
		public event EventHandler<CategoryChangedEventArgs> CategoryRemoved;

		/// <summary>
		/// Carries progress text for the bandwidth test, optionally with a display time.
		/// </summary>
		public event EventHandler<StatusChangedEventArgs> StatusChanged;

		#endregion

		#region Operations

		/// <summary>
		/// Serialises one culture's document to a UTF-8 file, indented with one tab per level. The
		/// culture lookup sits outside the try block, so an unknown culture throws
		/// KeyNotFoundException to the caller. Failures while writing are only logged.
		/// </summary>
		public void SaveToFile(string fileName, CultureInfo culture)
		{
			var summaryDocument = _summaryDocuments[culture];
			try
			{
				// Convert the node to a document
				var reader = new XmlNodeReader(summaryDocument);
				var xmlTextWriter = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
				xmlTextWriter.Namespaces = true;
				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.IndentChar = '\t';
				xmlTextWriter.Indentation = 1;
				xmlTextWriter.QuoteChar = '\"';
				// The XML declaration is written by hand as a processing instruction before the
				// node copy, so the file starts with version and encoding information.
				xmlTextWriter.WriteProcessingInstruction(@"xml", @"version=""1.0"" encoding=""utf-8""");
				// Copies the whole document through the XmlNodeReader. Passing false means default
				// attributes are not added.
				xmlTextWriter.WriteNode(reader, false);
				xmlTextWriter.Flush();
				xmlTextWriter.Close();
			}

			catch (Exception ex)
			{
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
			}
		}

		public void SaveToClipboard()
		{
		}

		/// <summary>
		/// Resets all state, then creates one document per culture with the root &lt;d:Diagnostics
		/// xmlns:d="urn:…" version="1.0" /&gt;. A duplicate culture makes Dictionary.Add throw.
		/// That exception is caught and logged, leaving documents only for the cultures before the
		/// duplicate.
		/// </summary>
		public void InitNew(CultureInfo[] cultures)
		{
			try
			{
				Cleanup();

				foreach (var culture in cultures)
				{
					var summaryDocument = new XmlDocument();
					// The prefix, root name, namespace URI and version are filled into the
					// template, giving a root element that declares the d prefix itself.
					var diagnosticsDocumentTemplate = string.Format(CultureInfo.InvariantCulture, "<{0}:{1} xmlns:{0}=\"{2}\" version=\"{3}\" />", _namespacePrefix, @"Diagnostics", _namespaceUri, "1.0");
					summaryDocument.LoadXml(diagnosticsDocumentTemplate);
					m_summaryDocumentNamespaceManager = new XmlNamespaceManager(summaryDocument.NameTable);
					m_summaryDocumentNamespaceManager.AddNamespace(_namespacePrefix, _namespaceUri);
					// This hook turns the removal of Category elements, as done when refreshes
					// clear old children, into CategoryRemoved events.
					summaryDocument.NodeRemoved += SummaryDocument_NodeRemoved;
					_summaryDocuments.Add(culture, summaryDocument);
				}
			}

			catch (Exception ex)
			{
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
			}
		}

		/// <summary>
		/// Runs the category build on a named worker thread but Joins it, so the caller blocks
		/// until every category exists. Threads are started under G.Lock_ThreadCreation, as
		/// elsewhere in this class.
		/// </summary>
		public void UpdateValues()
		{
			Thread workerThread = new Thread(UpdateValues_NewThread);
			workerThread.Name = "UpdateValues_NewThread";
			lock (G.Lock_ThreadCreation)
			{
				workerThread.Start();
			}
			workerThread.Join();
		}

		/// <summary>
		/// Builds every category, in a fixed order, for each culture's document. It runs once per
		/// InitNew, guarded by m_initialUpdateComplete. The refresh methods assume this has run,
		/// because they index the per-culture maps that these steps fill.
		/// </summary>
		private void UpdateValues_NewThread()
		{
			try
			{
				if (!m_initialUpdateComplete)
				{
					XmlDocument summaryDocument;
					foreach (CultureInfo culture in _summaryDocuments.Keys)
					{
						// The per-culture maps are keyed by the thread's UI culture, and the
						// resource strings follow the thread culture. Each document is therefore
						// built inside a CultureSwitch for its own culture.
						using (var sw = new CultureSwitch(culture))
						{
							summaryDocument = _summaryDocuments[culture];
							CreateCategory_Application(summaryDocument);
							CreateCategory_ErrorTests(summaryDocument);
							CreateCategory_CalbeliaAlertOnline(summaryDocument);
							CreateCategory_Cameras(summaryDocument);
							CreateCategory_DiskUsage(summaryDocument);
							CreateCategory_HomePlugAVPowerBridge(summaryDocument);
							CreateCategory_PowerlinePerformance(summaryDocument);
							CreateCategory_BandwidthTest(summaryDocument);
							CreateCategory_MotionDetection(summaryDocument);
							CreateCategory_EmailNotifications(summaryDocument);
						}
					}
					// Reached only when no step throws. After an exception the flag stays false
					// and the next call runs the build again.
					m_initialUpdateComplete = true;
				}
			}
			catch (Exception ex)
			{
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
			}
		}

		/// <summary>
		/// Starts the long-running refresh and returns at once. Results reach listeners only
		/// through the CategoryAdded, CategoryChanged and StatusChanged events.
		/// </summary>
		public void UpdateLongRunningValues()
		{
			var workerThread = new Thread(RefreshValues_NewThread);
			workerThread.Name = "RefreshValues_NewThread";
			lock (G.Lock_ThreadCreation)
			{
				workerThread.Start();
			}
		}

		/// <summary>
		/// Drives the long-running refresh. It rescans HomePlug, runs the HomePlug query on its own
		/// thread in parallel, then rebuilds the camera, e-mail and disk-usage sections on this
		/// thread, and starts the bandwidth test thread last. It needs UpdateValues to have run
		/// first, since each step indexes maps filled there. Exceptions are logged and stop the
		/// remaining steps.
		/// </summary>
		protected void RefreshValues_NewThread()
		{
			var sw = new Stopwatch();
			sw.Start();
			SyriRenCultureManager.SetThreadCulture();
			try
			{
				// When the security service is not found, the rescan is skipped and the HomePlug
				// thread still starts. That thread returns early because the device type stays
				// None.
				var nvrSecurityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
				if (nvrSecurityService != null)
				{
					nvrSecurityService.NetworkInterfaceHomePlug.RescanHomePlugDevice();								
				}

				// The thread is stored in m_homePlugAVWorkerThread before it starts, so its abort
				// timer always finds the reference.
				lock (G.Lock_ThreadCreation)
				{
					m_homePlugAVWorkerThread = new Thread(RefreshValues_HomePlugAV_NewThread);
					m_homePlugAVWorkerThread.Name = "RefreshValues_HomePlugAV_NewThread";
					m_homePlugAVWorkerThread.Start();
				}

				RefreshValues_Cameras_NewThread();
				// The e-mail refresh fills only the current thread culture's map, so it runs once
				// under each document's culture.
				foreach (CultureInfo culture in _summaryDocuments.Keys)
				{
					using (var cultureSwitch = new CultureSwitch(culture))
					{
						RefreshValues_EmailNotifications_NewThread();
					}
				}
				RefreshValues_CameraDiskUsage_NewThread();

				// The logged time covers everything above but not the bandwidth test, which starts
				// after this line.
				sw.Stop();
				Console.WriteLine(string.Format("{0}, elapsed milliseconds {1}", MethodBase.GetCurrentMethod().Name, sw.ElapsedMilliseconds));

				// The bandwidth thread is created and stored under the thread-creation lock.
				// Cleanup and the 3-minute timer abort it through m_bandwidthWorkerThread.
				lock (G.Lock_ThreadCreation)
				{
					m_bandwidthWorkerThread = new Thread(RefreshValues_BandwidthTest_NewThread);
					m_bandwidthWorkerThread.Name = "RefreshValues_BandwidthTest_NewThread";
					m_bandwidthWorkerThread.Start();
				}
			}
			catch (Exception ex)
			{
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
			}
		}

		/// <summary>
		/// Adds the Application category with instance, site and service-URL attributes, followed
		/// by child rows for version, install folder, mode and layout, and time settings. Every row
		/// is added under the current UI culture, which decides which document owns it.
		/// </summary>
		protected void CreateCategory_Application(XmlDocument doc)
		{
			XmlElement categoryElement = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_Application);
			if (categoryElement != null)
			{
				var activeSite = G.RemoteViewing.SiteManager.ActiveSite;
				categoryElement.SetAttribute("instanceId", G.GetInstanceIdString());
				// The site id attribute falls back to an empty string when there is no active
				// site.
				categoryElement.SetAttribute("siteId", activeSite != null ? activeSite.SiteIdString : string.Empty);
				categoryElement.SetAttribute("serviceConfigUrl", G.RemoteViewing.ServiceConfigUrl);

				// Application version elements
				var assembly = Assembly.GetExecutingAssembly();
				var name = assembly.GetName();
				var version = name.Version;
				string strVersion = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", version.Major, version.Minor, version.Build);
				if (version.Revision != 0)
				{
					strVersion += string.Format(CultureInfo.InvariantCulture, ".{0}", version.Revision);
				}
				AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_Version, strVersion);
				// Install location
				AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_InstallDirectory, Application.StartupPath);

				// Current mode elements
				XmlElement modeElement = AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_CurrentMode);
				if (modeElement != null)
				{
					string appMode = string.Empty;
					// A DvssMode of 0 is shown as Live. Any other value is shown as Search.
					if ((int)G.MainForm.DvssMode == 0)
					{
						appMode = DiagnosticsResources.DiagnosticsSummary_Application_CurrentMode_Live;
					}
					else
					{
						appMode = DiagnosticsResources.DiagnosticsSummary_Application_CurrentMode_Search;
					}
					// Current Layout (Asymmetrical/Grid)
					string appLayout = string.Empty;
					// The three known layouts use localised names. Any other enum value falls back
					// to its enum name.
					switch (G.WindowMgr.ActiveLayoutStyleEnum)
					{
						case ImageLayoutStyle.OneImage:
                            appLayout = DiagnosticsResources.DiagnosticsSummary_Application_CurrentMode_OneImageView;
							break;
						case ImageLayoutStyle.Grid:
                            appLayout = DiagnosticsResources.DiagnosticsSummary_Application_CurrentMode_GridView;
							break;
						case ImageLayoutStyle.Asymmetrical:
                            appLayout = DiagnosticsResources.DiagnosticsSummary_Application_CurrentMode_AsymmetricalView;
							break;
						default:
							appLayout = G.WindowMgr.ActiveLayoutStyleEnum.ToString();
							break;
					}
					// The localised pattern places the mode text in slot 0 and the layout text in
					// slot 1.
					string appModeLayout = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_Application_CurrentMode_LiveSearch_Layout, appMode, appLayout);
					modeElement.SetAttribute(_valueAttr, appModeLayout);
				}

				// Timezone elements
				AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_TimeZone_Name, TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now) ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName);

				// The time-server rows are added only when NTP check information exists. Otherwise
				// the category ends after the time-zone name.
				var tziTimeServerInformation = G.MainForm.NTPTimeCheckInfo;
				if (tziTimeServerInformation != null)
				{
					AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_TimeZone_Offset, string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_Application_TimeZone_Offset_Value, tziTimeServerInformation.strPcTimeZoneOffset_CurrentCulture));
					AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_TimeZone_CurrentTime, DateTime.Now.ToString(CultureInfo.CurrentCulture));
					AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_TimeZone_LastCalibration, tziTimeServerInformation.dtLocalTime_PC.ToString(CultureInfo.CurrentCulture));
					AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_TimeZone_TimeError, tziTimeServerInformation.strPcTimeError_CurrentCulture);
					AddNewCategoryElement(categoryElement, DiagnosticsResources.DiagnosticsSummary_Application_TimeZone_TimeServer, tziTimeServerInformation.TimeServer);
				}
			}
		}

		/// <summary>
		/// Adds the error-test category with one row for the firewall test and one for the
		/// software-version test. Neither row is negated.
		/// </summary>
		protected void CreateCategory_ErrorTests(XmlDocument doc)
		{
			var errorTestCategory = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_ErrorTests);
			if (errorTestCategory != null)
			{
				// Firewall Test
				CreateCategory_ErrorTest(errorTestCategory, DiagnosticsResources.DiagnosticsSummary_ErrorTests_FirewallTest, G.BkgdErrorChecker.Test_Firewall, false);

				// Software Versions Test
				CreateCategory_ErrorTest(errorTestCategory, DiagnosticsResources.DiagnosticsSummary_ErrorTests_LatestSoftware, G.BkgdErrorChecker.Test_SoftwareUpdate, false);
			}
		}

		/// <summary>
		/// Adds one test row. A completed test gets its pass or fail text and a Success or Error
		/// result straight away, with negateResult flipping the outcome. An incomplete test gets a
		/// Pending result and is recorded under the current UI culture, so
		/// BackgroundErrorTest_TestCompletedChanged can fill every culture's row later.
		/// </summary>
		protected XmlElement CreateCategory_ErrorTest(XmlElement parentCategory, string name, CBackgroundErrorChecker.CTestState test, bool negateResult)
		{
			var errorResult = AddNewCategoryElement(parentCategory, name);
			if (test.bTestCompleted)
			{
				bool result = test.bTestResult;
				if (negateResult)
				{
					result = !result;
				}
				errorResult.SetAttribute(_valueAttr, result ? DiagnosticsResources.DiagnosticsSummary_ErrorTests_TestPassed : DiagnosticsResources.DiagnosticsSummary_ErrorTests_TestFailed);
				errorResult.SetAttribute(_resultAttr, result ? ResultType.Success.ToString() : ResultType.Error.ToString());
			}
			else
			{
				errorResult.SetAttribute(_resultAttr, ResultType.Pending.ToString());
				lock (_pendingUpdateItemsErrorTests)
				{
					if (_pendingUpdateItemsErrorTests.ContainsKey(test))
					{
						// A second culture building the same pending test adds its row to the
						// existing map. Adding a culture that is already there would throw.
						_pendingUpdateItemsErrorTests[test].Add(Thread.CurrentThread.CurrentUICulture, errorResult);
					}
					else
					{
						var newDict = new Dictionary<CultureInfo, XmlElement>();
						newDict.Add(Thread.CurrentThread.CurrentUICulture, errorResult);
						_pendingUpdateItemsErrorTests.Add(test, newDict);
					}
				}
				// The handler detaches itself on the first completion event and then updates every
				// culture recorded for this test.
				test.TestCompletedChanged += BackgroundErrorTest_TestCompletedChanged;
			}
			return errorResult;
		}

		/// <summary>
		/// Adds the Online category. Its value and result depend on whether remote viewing is
		/// enabled. Site-name and user-name rows are marked Disabled when it is off. The
		/// login-status row is stored per culture and filled at once.
		/// </summary>
		protected void CreateCategory_CalbeliaAlertOnline(XmlDocument doc)
		{
			XmlElement onlineCategory = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_Online);
			if (onlineCategory != null)
			{
				bool remoteViewingEnabled = G.RemoteViewing.Enabled;

				if (remoteViewingEnabled)
				{
					onlineCategory.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_Online_Enabled);
					onlineCategory.SetAttribute(_resultAttr, ResultType.Success.ToString());
				}
				else
				{
					onlineCategory.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_Online_Disabled);
					onlineCategory.SetAttribute(_resultAttr, ResultType.Disabled.ToString());
				}

				var activeSite = G.RemoteViewing.SiteManager.ActiveSite;
				// A missing active site produces an empty site-name value rather than omitting the
				// row.
				var siteNameBuilderElement = AddNewCategoryElement(onlineCategory, DiagnosticsResources.DiagnosticsSummary_Online_SiteName, activeSite != null ? activeSite.SiteName : string.Empty);
				if (siteNameBuilderElement != null)
				{
					if (!remoteViewingEnabled)
					{
						siteNameBuilderElement.SetAttribute(_resultAttr, ResultType.Disabled.ToString());
					}
				}

				var usernameBuilderElement = AddNewCategoryElement(onlineCategory, DiagnosticsResources.DiagnosticsSummary_Online_Username, G.RemoteViewing.UserName);
				if (usernameBuilderElement != null)
				{
					if (!remoteViewingEnabled)
					{
						usernameBuilderElement.SetAttribute(_resultAttr, ResultType.Disabled.ToString());
					}
				}

				// The element must be stored before the call below, because
				// UpdateCategory_CalbeliaAlertOnline_LoginStatus looks it up under the current UI
				// culture.
				_onlineLoginStatusElements.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(onlineCategory, DiagnosticsResources.DiagnosticsSummary_Online_Status));
				UpdateCategory_CalbeliaAlertOnline_LoginStatus(remoteViewingEnabled);

				// Later login changes reach RemoteViewing_LoginStatusChanged, which refreshes the
				// row for every culture. Cleanup detaches this handler.
				G.RemoteViewing.OnRVLoginStatusChanged += RemoteViewing_LoginStatusChanged;
			}
		}

		/// <summary>
		/// Adds the local and remote disk-usage categories. The local one lists archive settings,
		/// totals, the discard point and drive space, and ends with a placeholder for per-camera
		/// usage. The remote one gets an "Updating" Pending row per camera, which
		/// RefreshValues_CameraDiskUsage_Remote_NewThread replaces.
		/// </summary>
		protected void CreateCategory_DiskUsage(XmlDocument doc)
		{
			// Local Cameras Disk Usage
			XmlElement localCamerasCategory = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_Local);
			if (localCamerasCategory != null)
			{
				string videoPath = G.VideoFileManager.RootVideoDirectory;
				string valueString;
				ResultType resultType;

				// Choosing the video-path row: archiving disabled gives a Disabled result, a
				// non-empty path is shown with no result, and an empty or null path shows a
				// no-path message with an Error result.
				if (!G.VideoFileManager.Enabled)
				{
					valueString = DiagnosticsResources.DiagnosticsSummary_DiskUsage_ArchivingDisabled;
					resultType = ResultType.Disabled;
				}
				else if (videoPath != null && videoPath.Length > 0)
				{
					valueString = videoPath;
					resultType = ResultType.None;
				}
				else
				{
					valueString = DiagnosticsResources.DiagnosticsSummary_DiskUsage_NoVideoPathValue;
					resultType = ResultType.Error;
				}

				AddNewCategoryElement(localCamerasCategory, DiagnosticsResources.DiagnosticsSummary_DiskUsage_VideoPath, valueString, resultType);
				AddNewCategoryElement(localCamerasCategory, DiagnosticsResources.DiagnosticsSummary_DiskUsage_MaxVideoAllocation, Shlwapi.StrFormatByteSize(G.VideoFileManager.DiskQuotaBytes));

				// Day quota - may or may not be enforced
				if (G.VideoFileManager.DayQuota > 0)
				{
					string daysString = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticSummary_DiskUsage_Days, G.VideoFileManager.DayQuota);
					AddNewCategoryElement(localCamerasCategory, DiagnosticsResources.DiagnosticsSummary_DiskUsage_DayQuota, daysString);
				}
				else
				{
					AddNewCategoryElement(localCamerasCategory, DiagnosticsResources.DiagnosticsSummary_DiskUsage_DayQuota, DiagnosticsResources.DiagnosticsSummary_DiskUsage_DayQuota_Unlimited);
				}

				AddNewCategoryElement(localCamerasCategory, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalVideoSize, Shlwapi.StrFormatByteSize(G.VideoFileManager.TotalDiskSpaceUsed.UsedBytes));

				CCamera camera = null;
				var earliestSegment = G.VideoFileManager.FindEarliestUnprotectedVideoSegment(out camera);
				// The discard point is the start of the earliest unprotected segment, shown as
				// long date and short time separated by two spaces. With no segments, a fixed
				// message is shown.
				var timeString = (earliestSegment != null) ? string.Format(CultureInfo.CurrentCulture, @"{0}  {1}", earliestSegment.StartTime.ToLongDateString(), earliestSegment.StartTime.ToShortTimeString()) : Resources.DiskUsageForm_NoVideoSegments;
				AddNewCategoryElement(localCamerasCategory, DiagnosticsResources.DiagnosticsSummary_DiskUsage_DiscardingFrom, timeString);

				// Drive empty/free elements
				XmlElement localDiskElement = AddNewCategoryElement(localCamerasCategory, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem);
				if (localDiskElement != null)
				{
					try
					{
						// Free and total space are read only when the root directory is valid. An
						// invalid directory, or any exception from DriveInfo, yields the same
						// no-path text with Error results.
						if (G.VideoFileManager.IsRootVideoDirectoryValid)
						{
							DriveInfo driveInfo = new DriveInfo(G.VideoFileManager.RootVideoDirectory);
							long bytesFree = driveInfo.AvailableFreeSpace;
							AddNewCategoryElement(localDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem_FreeSpace, Shlwapi.StrFormatByteSize(bytesFree));
							long driveSize = driveInfo.TotalSize;
							AddNewCategoryElement(localDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem_TotalSpace, Shlwapi.StrFormatByteSize(driveSize));
						}
						else
						{
							AddNewCategoryElement(localDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem_FreeSpace, DiagnosticsResources.DiagnosticsSummary_DiskUsage_NoVideoPathValue, ResultType.Error);
							AddNewCategoryElement(localDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem_TotalSpace, DiagnosticsResources.DiagnosticsSummary_DiskUsage_NoVideoPathValue, ResultType.Error);
						}
					}
					catch (Exception)
					{
						AddNewCategoryElement(localDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem_FreeSpace, DiagnosticsResources.DiagnosticsSummary_DiskUsage_NoVideoPathValue, ResultType.Error);
						AddNewCategoryElement(localDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem_TotalSpace, DiagnosticsResources.DiagnosticsSummary_DiskUsage_NoVideoPathValue, ResultType.Error);
					}
				}

				// Empty placeholder row whose children
				// RefreshValues_CameraDiskUsage_Local_NewThread rebuilds. It is stored per culture
				// so that method can find it.
				_localCamerasDiskUsageElements.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(localCamerasCategory, DiagnosticsResources.DiagnosticsSummary_CameraDiskUsage));
			}

			// Remote Cameras Disk Usage
			XmlElement remoteCamerasCategory = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_Remote);
			if (remoteCamerasCategory != null)
			{
				_remoteCamerasDiskUsageElements.Add(Thread.CurrentThread.CurrentUICulture, remoteCamerasCategory);
				// Camera numbers run from 1 to C.s8MaxSyriRenCams. Numbers with no camera return
				// null and are skipped.
				for (sbyte cameraNumber = 1; cameraNumber <= C.s8MaxSyriRenCams; cameraNumber++)
				{
					CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraNumber);
					if (camera != null)
					{
						// These placeholders are removed, firing CategoryRemoved, when the remote
						// refresh clears this category's children.
						AddNewCategoryElement(Thread.CurrentThread.CurrentUICulture, remoteCamerasCategory, camera.strGenericName, DiagnosticsResources.DiagnosticsSummary_ItemResultPending_Updating, ResultType.Pending);
					}
				}
			}
		}

		/// <summary>
		/// Adds the HomePlug bridge category with five empty rows. Each row is stored per culture
		/// so the HomePlug thread can fill it, or mark it Unknown if that thread is aborted.
		/// </summary>
		protected void CreateCategory_HomePlugAVPowerBridge(XmlDocument doc)
		{
			XmlElement powerBridgeCategory = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_HomePlugAVBridge);
			if (powerBridgeCategory != null)
			{
				_powerBridgeMacAddresses.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(powerBridgeCategory, DiagnosticsResources.DiagnosticsSummary_HomePlugAV_MacAddress, ResultType.None));
				_powerBridgeManufactureInfo.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(powerBridgeCategory, DiagnosticsResources.DiagnosticsSummary_HomePlugAV_ManufacturerInfo, ResultType.None));
				_powerBridgeDeviceTypeInfo.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(powerBridgeCategory, DiagnosticsResources.DiagnosticsSummary_HomePlugAV_DeviceTypeInfo, ResultType.None));
				_powerBridgeVersion.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(powerBridgeCategory, DiagnosticsResources.DiagnosticsSummary_HomePlugAV_Version, ResultType.None));
				_powerBridgePasswordMatch.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(powerBridgeCategory, DiagnosticsResources.DiagnosticsSummary_HomePlugAVBridge_PasswordMatch, ResultType.None));
			}
		}

		/// <summary>
		/// Adds the powerline category and one row per camera. Cameras with a powerline MAC, and
		/// cameras that are not detected, get a Pending row queued for matching. Every other camera
		/// is shown as not applicable with a Success result.
		/// </summary>
		protected void CreateCategory_PowerlinePerformance(XmlDocument doc)
		{
			XmlElement powerlineCategory = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_PowerlinePerformance);
			if (powerlineCategory != null)
			{
				_remotePowerlinePerformance.Add(Thread.CurrentThread.CurrentUICulture, powerlineCategory);

				for (sbyte cameraNumber = 1; cameraNumber <= C.s8MaxSyriRenCams; cameraNumber++)
				{
					CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraNumber);
					if (camera != null)
					{
						// Undetected cameras are queued too, with their row already set to Error.
						// If a HomePlug device later matches one of them, that Error result is
						// turned into Disabled instead of being graded.
						if (camera.bHasPlMac || !camera.IsDetected)
						{
							// add element to be updated later
							var builderPowerline = AddNewCategoryElement(powerlineCategory, camera.strGenericName, DiagnosticsResources.DiagnosticsSummary_ItemResultPending_Testing, ResultType.Pending);
							if (!camera.IsDetected)
							{
								builderPowerline.SetAttribute(_resultAttr, ResultType.Error.ToString());
								builderPowerline.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_CameraNotDetected);								
							}
							// The lock matches RefreshValues_CameraPowerLinePerformance, which
							// removes entries from this map on the HomePlug thread.
							lock (_pendingUpdateItemsPowerlinePerformance)
							{
								if (_pendingUpdateItemsPowerlinePerformance.ContainsKey(camera))
								{
									_pendingUpdateItemsPowerlinePerformance[camera].Add(Thread.CurrentThread.CurrentUICulture, builderPowerline);
								}
								else
								{
									var newDict = new Dictionary<CultureInfo, XmlElement>();
									newDict.Add(Thread.CurrentThread.CurrentUICulture, builderPowerline);
									_pendingUpdateItemsPowerlinePerformance.Add(camera, newDict);
								}
							}
						}
						else
						{
							AddNewCategoryElement(powerlineCategory, camera.strGenericName, DiagnosticsResources.NA_NotApplicable, ResultType.Success);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the bandwidth category, whose description includes the test length (5 seconds).
		/// Each camera gets a Pending row. Only cameras not in the NotDetected state are queued for
		/// testing; the others are marked Error right away and never tested.
		/// </summary>
		protected void CreateCategory_BandwidthTest(XmlDocument doc)
		{
			XmlElement bandwidthTestCategory = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_BandwidthTest_CategoryName, string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_BandwidthTest_CategoryDescription, _testTimeSeconds));
			if (bandwidthTestCategory != null)
			{
				for (sbyte cameraNumber = 1; cameraNumber <= C.s8MaxSyriRenCams; cameraNumber++)
				{
					CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraNumber);
					if (camera != null)
					{
						var builderBandwidthTest = AddNewCategoryElement(bandwidthTestCategory, camera.strGenericName, DiagnosticsResources.DiagnosticsSummary_ItemResultPending_Testing, ResultType.Pending);
						if (camera.DiscoveryState != CCamera.DiscovState.NotDetected)
						{
							lock (_pendingUpdateItemsBandwidthTest)
							{
								if (_pendingUpdateItemsBandwidthTest.ContainsKey(camera))
								{
									_pendingUpdateItemsBandwidthTest[camera].Add(Thread.CurrentThread.CurrentUICulture, builderBandwidthTest);
								}
								else
								{
									var newDict = new Dictionary<CultureInfo, XmlElement>();
									newDict.Add(Thread.CurrentThread.CurrentUICulture, builderBandwidthTest);
									_pendingUpdateItemsBandwidthTest.Add(camera, newDict);
								}
							}
						}
						else
						{
							builderBandwidthTest.SetAttribute(_resultAttr, ResultType.Error.ToString());
							builderBandwidthTest.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_CameraNotDetected);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates the empty Cameras category per culture. RefreshValues_Cameras_NewThread fills
		/// it.
		/// </summary>
		protected void CreateCategory_Cameras(XmlDocument doc)
		{
			_camerasElements.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_Cameras));
		}

		/// <summary>
		/// Creates the empty E-mail category per culture.
		/// RefreshValues_EmailNotifications_NewThread fills it.
		/// </summary>
		protected void CreateCategory_EmailNotifications(XmlDocument doc)
		{
			_emailNotificationElements.Add(Thread.CurrentThread.CurrentUICulture, AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_EmailNotifications));
		}

		/// <summary>
		/// Adds one motion-zone row per camera, labelled by camera number. An undetected camera is
		/// shown as such with a Disabled result. Otherwise the zones are read from the camera, and
		/// an exception for one camera is logged without stopping the loop.
		/// </summary>
		protected void CreateCategory_MotionDetection(XmlDocument doc)
		{
			var categoryMotionDetection = AddNewCategoryElement(doc.DocumentElement, DiagnosticsResources.DiagnosticsSummary_MotionDetection);
			if (categoryMotionDetection != null)
			{
				for (sbyte cameraNumber = 1; cameraNumber <= C.s8MaxSyriRenCams; cameraNumber++)
				{
					var camera = G.CameraMgr.CameraNumber2Camera(cameraNumber);
					if (camera != null)
					{
						var categoryMotionCamera = AddNewCategoryElement(categoryMotionDetection, string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_MotionDetection_CameraZonesByCameraNumber, cameraNumber));
						if (categoryMotionCamera != null)
						{
							bool bDetected = camera.DiscoveryState != CCamera.DiscovState.NotDetected;
							ResultType resultTypeCamera = ResultType.None;

							if (!bDetected)
							{
								categoryMotionCamera.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_CameraNotDetected);
								categoryMotionCamera.SetAttribute(_resultAttr, ResultType.Disabled.ToString());
							}
							else
							{
								try
								{
									IMeldeToCameraVideoMotionDetection videoMotionDetection = camera.WasatchCamera.VideoMotionDetection;
									IMeldeToCameraVideoMotionZoneList motionZones = videoMotionDetection.MotionZones; // local copy

									int numZones = motionZones.Count;
									// A single zone equal to the full motion extent is reported as
									// covering the whole image, with no child rows.
									if ((numZones == 1) && (motionZones[0].Polygon.EquivalentToRectangle(videoMotionDetection.MotionZoneFullExtent)))
									{
										// Whole image is a zone
										categoryMotionCamera.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_MotionDetection_ZoneIsEntireImage);
									}
									else
									{
										// Zones are listed with 1-based ids. A rectangular zone
										// shows X, Y, width and height from its bounds. Any other
										// polygon shows its points.
										for (int zoneIndex = 0; zoneIndex < numZones; ++zoneIndex)
										{
											string motionZoneDescription;
											IMeldeToPolygon motionPolygon = motionZones[zoneIndex].Polygon;
											if (motionPolygon.IsRectangle())
											{
												MeldeToRectangle boundingRectangle = motionPolygon.Bounds;
												Rectangle boundingRectangleW = boundingRectangle.ToRectangle();
												motionZoneDescription = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_MotionDetection_ZoneCoordinates
													, boundingRectangleW.X, boundingRectangleW.Y, boundingRectangleW.Width, boundingRectangleW.Height);
											}
											else // not a rectangle; write out points
											{
												IMeldeToStructList_MeldeToPoint points = motionPolygon.Points;
												var sb = new System.Text.StringBuilder();
												for (int i = 0; i < points.Count; i ++)
												{
													// Doubled braces are literal braces in the format
													// string, so the points (0,0), (10,0) and (5,8) give
													// " {0,0} {10,0} {5,8}".
													sb.AppendFormat(@" {{{0},{1}}}", points[i].X, points[i].Y);
												}
												motionZoneDescription = sb.ToString();
											}

											AddNewCategoryElement(categoryMotionCamera, string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_MotionDetection_ZoneId, (zoneIndex + 1).ToString()), motionZoneDescription, resultTypeCamera);
										}
									}
								}
								catch (Exception ex)
								{
									G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex));
								}
							}
						}
					}
				}
			}
		}

		// Support functions
		public enum ResultType
		{
			None,
			Information,
			Success,
			Error,
			Warning,
			Pending,
			Disabled
		}

		/// <summary>
		/// Outcome of one camera's bandwidth test. PerformBandwidthTestOnCamera returns only
		/// Success or Failed, and the bandwidth thread maps each value to a value and result on the
		/// camera's rows.
		/// </summary>
		private enum BWTestResult
		{
			NoTestResultYet,
			InvalidIPAddress,
			CameraNotDetected,
			Failed,
			Success
		}

		/// <summary>
		/// Rewrites the login-status row for the current UI culture, doing nothing if that culture
		/// has no row. The value comes from the status enum's short description in Resources. The
		/// result is Success for LoggedIn and Error for any other status.
		/// </summary>
		protected void UpdateCategory_CalbeliaAlertOnline_LoginStatus(bool remoteViewingEnabled)
		{
			if (_onlineLoginStatusElements != null)
			{
				if (_onlineLoginStatusElements.ContainsKey(Thread.CurrentThread.CurrentUICulture))
				{
					ResultType resultType = remoteViewingEnabled ? ResultType.None : ResultType.Disabled;
					var displayName = EnumAttributeHelper.GetShortDescription(G.RemoteViewing.LoginStatus, Resources.ResourceManager);
					if (G.RemoteViewing.LoginStatus == LoginStatus.LoggedIn)
					{
						resultType = ResultType.Success;
					}
					else
					{
						resultType = ResultType.Error;
					}
					_onlineLoginStatusElements[Thread.CurrentThread.CurrentUICulture].SetAttribute(_valueAttr, displayName);
					if (resultType == ResultType.None)
					{
						_onlineLoginStatusElements[Thread.CurrentThread.CurrentUICulture].RemoveAttribute(_resultAttr);
					}
					else
					{
						_onlineLoginStatusElements[Thread.CurrentThread.CurrentUICulture].SetAttribute(_resultAttr, resultType.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the local and remote per-camera disk usage for each culture, inside that
		/// culture's CultureSwitch so resource text matches the document. It returns true whatever
		/// the outcome.
		/// </summary>
		protected bool RefreshValues_CameraDiskUsage_NewThread()
		{
			foreach (CultureInfo culture in _summaryDocuments.Keys)
			{
				using (var sw = new CultureSwitch(culture))
				{
					RefreshValues_CameraDiskUsage_Local_NewThread(culture);
					RefreshValues_CameraDiskUsage_Remote_NewThread(culture);
				}
			}
			return true;
		}

		/// <summary>
		/// Picks one of four localised patterns, depending on whether there are files and whether
		/// any bytes are protected. Every pattern receives the file count, used size and protected
		/// size as slots 0, 1 and 2, and each pattern chooses what to show. For example, 0 files
		/// and 0 protected bytes selects the "Used" pattern.
		/// </summary>
		protected string FormatMediaRecordingDiskUsage(int fileCount, long protectedBytes, long usedBytes)
		{
			string bytesProtected = Shlwapi.StrFormatByteSize(protectedBytes);
			string bytesUsed = Shlwapi.StrFormatByteSize(usedBytes);
			string displayString;

			if (fileCount > 0)
			{
				if (protectedBytes > 0)
				{
                    displayString = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_CameraDiskUsage_CameraValue_FilesUsedProtected, fileCount, bytesUsed, bytesProtected);
				}
				else
				{
					displayString = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_CameraDiskUsage_CameraValue_FilesUsed, fileCount, bytesUsed, bytesProtected);
				}
			}
			else
			{
				if (protectedBytes > 0)
				{
					displayString = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_CameraDiskUsage_CameraValue_UsedProtected, fileCount, bytesUsed, bytesProtected);
				}
				else
				{
					displayString = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_CameraDiskUsage_CameraValue_Used, fileCount, bytesUsed, bytesProtected);
				}
			}
			return displayString;
		}

		/// <summary>
		/// Turns volume-type flags into a short label. Removable is tested first, then Fixed,
		/// Remote, Optical and Ram, so the first matching flag wins. For removable media, the
		/// media-type bits pick USB, SD, SDHC or SDXC; any other media type stays "Unknown".
		/// </summary>
		protected string FormatVolumeTypeString(VolumeType volumeType)
		{
			string result = "Unknown";
			if ((volumeType & VolumeType.Removable) == VolumeType.Removable)
			{
				// Masking with MediaTypeNamePart isolates the media-type bits, so other flags set
				// alongside Removable do not affect the match.
				switch (volumeType & VolumeType.MediaTypeNamePart)
				{
					case VolumeType.MediaTypeUsb:
						result = "USB";
						break;
					case VolumeType.MediaTypeSd:
						result = "SD";
						break;
					case VolumeType.MediaTypeSdhc:
						result = "SDHC";
						break;
					case VolumeType.MediaTypeSdxc:
						result = "SDXC";
						break;
				}
			}
			else if ((volumeType & VolumeType.Fixed) == VolumeType.Fixed)
			{
				result = "Fixed";
			}
			else if ((volumeType & VolumeType.Remote) == VolumeType.Remote)
			{
				result = "Remote";
			}
			else if ((volumeType & VolumeType.Optical) == VolumeType.Optical)
			{
				result = "OpticalDisk";
			}
			else if ((volumeType & VolumeType.Ram) == VolumeType.Ram)
			{
				result = "RamDisk";
			}
			return result;
		}


		/// <summary>
		/// Discards the per-camera rows under the local usage placeholder, raising CategoryRemoved
		/// for each, then appends a fresh row per camera from its local video segment index and
		/// raises CategoryAdded with the parent. It throws KeyNotFoundException if UpdateValues
		/// never built this culture's disk-usage category.
		/// </summary>
		protected bool RefreshValues_CameraDiskUsage_Local_NewThread(CultureInfo culture)
		{
			// All current children are selected first and then removed one by one, so each removal
			// goes through the document's NodeRemoved hook.
			var childrenNodes = _localCamerasDiskUsageElements[culture].SelectNodes("child::*");
			foreach (XmlNode childNode in childrenNodes)
			{
				_localCamerasDiskUsageElements[culture].RemoveChild(childNode);
			}

			for (sbyte cameraNumber = 1; cameraNumber <= C.s8MaxSyriRenCams; cameraNumber++)
			{
				CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraNumber);
				if (camera != null)
				{
					VideoSegmentsIndex videoSegmentsIndex = camera.VideoSegments;
					string formattedDiskUsageString = FormatMediaRecordingDiskUsage(videoSegmentsIndex.Count, videoSegmentsIndex.DiskSpaceUsed.ProtectedBytes, videoSegmentsIndex.DiskSpaceUsed.UsedBytes);

					var cameraBuilder = AddNewCategoryElement(culture, _localCamerasDiskUsageElements[culture], camera.strGenericName, formattedDiskUsageString, ResultType.None);
					EventHelper.FireEventAsync(CategoryAdded, this, new CategoryChangedEventArgs(_localCamerasDiskUsageElements[culture], cameraBuilder), G.WerksEventLog);
				}
			}
			return true;
		}

		/// <summary>
		/// Rebuilds the remote usage category. An undetected camera gets an Error row. A detected
		/// camera gets a row whose children come from the camera's media recording summary: its own
		/// totals, totals for other cameras, durations, the earliest and latest recordings, and
		/// file-system details. CategoryAdded is raised for each camera row.
		/// </summary>
		protected bool RefreshValues_CameraDiskUsage_Remote_NewThread(CultureInfo culture)
		{
			var childrenNodes = _remoteCamerasDiskUsageElements[culture].SelectNodes("child::*");
			foreach (XmlNode childNode in childrenNodes)
			{
				_remoteCamerasDiskUsageElements[culture].RemoveChild(childNode);
			}

			for (sbyte cameraNumber = 1; cameraNumber <= C.s8MaxSyriRenCams; cameraNumber++)
			{
				CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraNumber);
				if (camera != null)
				{
					bool bDetected = camera.IsDetected;

					if (!bDetected)
					{
						var cameraNotDetectedBuilder = AddNewCategoryElement(culture, _remoteCamerasDiskUsageElements[culture]
							, camera.strGenericName
							, DiagnosticsResources.DiagnosticsSummary_CameraNotDetected, ResultType.Error);
						EventHelper.FireEventAsync(CategoryAdded, this, new CategoryChangedEventArgs(_remoteCamerasDiskUsageElements[culture], cameraNotDetectedBuilder), G.WerksEventLog);
					}
					else
					{
						// The camera row is appended and its children added before CategoryAdded
						// is raised after the try block, so listeners see the finished subtree.
						var cameraSummaryBuilder = AddNewCategoryElement(culture, _remoteCamerasDiskUsageElements[culture], camera.strGenericName, string.Empty, ResultType.None);
						
						try
						{
							IDormeRaWasatchCameraDevice cameraDevice = camera.WasatchCamera as IDormeRaWasatchCameraDevice;
							if (cameraDevice != null)
							{
								var mediaRecordingManagement = cameraDevice.NvrCoreClient as IMeldeToMediaRecordingManagement;
								IMeldeToMediaRecordingFileSystemInformation mediaRecordingFileSystemInformation = null;
								var mediaRecordingSearchManagerCachedSummary = mediaRecordingManagement.ProduceMediaRecordingSummary(true, 0, 0, null, null, out mediaRecordingFileSystemInformation);
								var mediaRecordingSearchManagerCachedSummaryCount = mediaRecordingSearchManagerCachedSummary.Count;
								IMeldeToMediaRecordingSearchCamera camMediaRecordingSearchSummary = null; // cache the found entry
								int cameraMediaRecordingCount = 0;
								long cameraProtectedBytes = 0;
								long cameraUsedBytes = 0;
								REFERENCE_TIME messageProtectedDuration;
								messageProtectedDuration.ReferenceTime = 0;
								REFERENCE_TIME messageProtectedAndUnprotectedDuration;
								messageProtectedAndUnprotectedDuration.ReferenceTime = 0;
								// This camera's own entry supplies its count, bytes and durations.
								// The overall duration is the sum of the two values that
								// GetTotalDuration returns, while the first value alone feeds the
								// protected figure.
								if (mediaRecordingSearchManagerCachedSummary.ContainsCamera(cameraDevice.DeviceUniqueId))
								{
									camMediaRecordingSearchSummary = mediaRecordingSearchManagerCachedSummary[cameraDevice.DeviceUniqueId];
									cameraMediaRecordingCount = camMediaRecordingSearchSummary.MediaRecordingCount;
									cameraProtectedBytes = camMediaRecordingSearchSummary.DiskSpaceUsed.ProtectedBytes;
									cameraUsedBytes = camMediaRecordingSearchSummary.DiskSpaceUsed.UsedBytes;
									REFERENCE_TIME duration;
									REFERENCE_TIME durationIncludingOverlap;
									camMediaRecordingSearchSummary.GetTotalDuration(out duration, out durationIncludingOverlap);
									messageProtectedDuration.ReferenceTime = duration.ReferenceTime;
									messageProtectedAndUnprotectedDuration.ReferenceTime = duration.ReferenceTime + durationIncludingOverlap.ReferenceTime;
								}
								int cachedCount = 0;
								long cachedProtectedBytes = 0;
								long cachedUsedBytes = 0;
								REFERENCE_TIME cachedProtectedDuration;
								cachedProtectedDuration.ReferenceTime = 0;
								REFERENCE_TIME cachedProtectedAndUnprotectedDuration;
								cachedProtectedAndUnprotectedDuration.ReferenceTime = 0;
								// Every summary entry with a different device id adds to the
								// other-cameras totals. For example, entries B with 3 files and 10
								// MB and C with 2 files and 5 MB give 5 files and 15 MB.
								for (int mediaRecordingSearchManagerCachedSummaryIndex = 0; mediaRecordingSearchManagerCachedSummaryIndex < mediaRecordingSearchManagerCachedSummaryCount; ++mediaRecordingSearchManagerCachedSummaryIndex)
								{
									var otherCamMediaRecordingSearchSummary = mediaRecordingSearchManagerCachedSummary[mediaRecordingSearchManagerCachedSummaryIndex];
									if (otherCamMediaRecordingSearchSummary.DeviceUniqueId != cameraDevice.DeviceUniqueId)
									{
										cachedCount += otherCamMediaRecordingSearchSummary.MediaRecordingCount;
										cachedProtectedBytes += otherCamMediaRecordingSearchSummary.DiskSpaceUsed.ProtectedBytes;
										cachedUsedBytes += otherCamMediaRecordingSearchSummary.DiskSpaceUsed.UsedBytes;
										REFERENCE_TIME camDuration;
										REFERENCE_TIME camDurationIncludingOverlap;
										otherCamMediaRecordingSearchSummary.GetTotalDuration(out camDuration, out camDurationIncludingOverlap);
										cachedProtectedDuration.ReferenceTime += camDuration.ReferenceTime;
										cachedProtectedAndUnprotectedDuration.ReferenceTime += camDuration.ReferenceTime + camDurationIncludingOverlap.ReferenceTime;
									}
								}
								AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalVideoSize, FormatMediaRecordingDiskUsage(cameraMediaRecordingCount, cameraProtectedBytes, cameraUsedBytes));
								// The other-cameras row appears only when some other entry has
								// files or bytes.
								if (cachedCount > 0 || cachedProtectedBytes > 0 || cachedUsedBytes > 0)
								{
                                    AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalVideoSizeOtherCameras, FormatMediaRecordingDiskUsage(cachedCount, cachedProtectedBytes, cachedUsedBytes));
								}
								// When the protected duration is positive, the pattern shows both
								// the overall and the protected time. Otherwise it shows the
								// overall time alone.
								if (messageProtectedDuration.ReferenceTime > 0)
								{
									string formattedMessageDuration = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalDuration_WithProtected_Value, REFERENCE_TIME.ToTimeSpan(messageProtectedAndUnprotectedDuration), REFERENCE_TIME.ToTimeSpan(messageProtectedDuration));
									AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalDuration, formattedMessageDuration);
								}
								else
								{
									string formattedMessageDuration = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalDuration_Value, REFERENCE_TIME.ToTimeSpan(messageProtectedAndUnprotectedDuration));
									AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalDuration, formattedMessageDuration);
								}
								// A second duration row, under the same label, describes the other
								// cameras. It is added only when their overall duration is
								// positive.
								if (cachedProtectedAndUnprotectedDuration.ReferenceTime > 0)
								{
									string formattedCachedDuration;
									if (cachedProtectedDuration.ReferenceTime > 0)
									{
										formattedCachedDuration = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalDuration_WithProtected_Value, REFERENCE_TIME.ToTimeSpan(cachedProtectedAndUnprotectedDuration), REFERENCE_TIME.ToTimeSpan(cachedProtectedDuration));
									}
									else
									{
										formattedCachedDuration = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalDuration_Value, REFERENCE_TIME.ToTimeSpan(cachedProtectedAndUnprotectedDuration));
									}
									AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_TotalDuration, formattedCachedDuration);
								}
								// The discard-point and latest-recording rows need this camera's
								// own entry. Without it, both are left out.
								if (camMediaRecordingSearchSummary != null)
								{
									var earliestMediaRecording = camMediaRecordingSearchSummary.EarliestUnprotectedMediaRecording;
									if (earliestMediaRecording != null)
									{
										var startTime = CALENDAR_TIME.ToDateTime(earliestMediaRecording.StartTimeUtc);
										var timeString = string.Format(CultureInfo.CurrentCulture, @"{0}  {1}", startTime.ToLongDateString(), startTime.ToShortTimeString());
										AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_DiscardingFrom, timeString);
									}
									else
									{
										AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_DiscardingFrom, Resources.DiskUsageForm_NoVideoSegments);
									}
									var latestMediaRecording = camMediaRecordingSearchSummary.LatestMediaRecording;
									if (latestMediaRecording != null)
									{
										var startTime = CALENDAR_TIME.ToDateTime(latestMediaRecording.StartTimeUtc);
										var timeString = string.Format(CultureInfo.CurrentCulture, @"{0}  {1}", startTime.ToLongDateString(), startTime.ToShortTimeString());
										AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_LatestRecording, timeString);
									}
								}
								// Free space, total space, readiness, volume type, format and
								// serial number come from the file-system information that the
								// summary call returned.
								XmlElement remoteDiskElement = AddNewCategoryElement(cameraSummaryBuilder, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem);
								if (remoteDiskElement != null)
								{
									AddNewCategoryElement(remoteDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem_FreeSpace, Shlwapi.StrFormatByteSize(mediaRecordingFileSystemInformation.FreeSpaceInBytes));
									AddNewCategoryElement(remoteDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_FileSystem_TotalSpace, Shlwapi.StrFormatByteSize(mediaRecordingFileSystemInformation.TotalSpaceInBytes));
									var isReady = mediaRecordingFileSystemInformation.IsReady;
									// A ready volume gets a Success result. A volume that is not
									// ready gets Error.
									AddNewCategoryElement(remoteDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_Status, isReady ? DiagnosticsResources.DiagnosticsSummary_DiskUsage_Status_Ready : DiagnosticsResources.DiagnosticsSummary_DiskUsage_Status_NotReady, isReady ? ResultType.Success : ResultType.Error);
									AddNewCategoryElement(remoteDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_Type, FormatVolumeTypeString(mediaRecordingFileSystemInformation.VolumeType));
									AddNewCategoryElement(remoteDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_Format, mediaRecordingFileSystemInformation.FileSystemFormatName);
									AddNewCategoryElement(remoteDiskElement, DiagnosticsResources.DiagnosticsSummary_DiskUsage_SerialNumber, mediaRecordingFileSystemInformation.VolumeSerialNumber);
								}
							}
						}

						catch (System.Exception ex)
						{
							G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unable to get Media Recording Summary information for {0} ({1}): {2}", camera.strMacAddress_Camera, camera.strAssignedName, ex));
						}
						EventHelper.FireEventAsync(CategoryAdded, this, new CategoryChangedEventArgs(_remoteCamerasDiskUsageElements[culture], cameraSummaryBuilder), G.WerksEventLog);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Runs on a timer thread 30 seconds after the HomePlug work starts. It aborts the HomePlug
		/// thread if that thread is still registered, which triggers the Unknown marking in its
		/// abort handler.
		/// </summary>
		protected void TimerCallback_HomePlugAVAbort(object state)
		{
			SyriRenCultureManager.SetThreadCulture();
			if (m_homePlugAVWorkerThread != null)
			{
				m_homePlugAVWorkerThread.Abort();
			}
		}

		/// <summary>
		/// Queries the HomePlug bridge, then matches powerline devices to cameras. It returns at
		/// once when no HomePlug device type is reported, which leaves the powerline rows Pending.
		/// A 30-second timer aborts the work. On abort, rows from any step that did not succeed are
		/// set to Unknown with an Error result.
		/// </summary>
		protected void RefreshValues_HomePlugAV_NewThread()
		{
			SyriRenCultureManager.SetThreadCulture();
			bool bHomePlugAVPowerBridgeDiagnosticsSuccessful = false;
			bool bCameraPowerLinePerformanceDiagnosticsSuccessful = false;
			HomePlugAVDeviceType homePlugAVDeviceType = HomePlugAVDeviceType.None;
			IDormeRaSecurityService nvrSecurityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
			if (nvrSecurityService != null)
			{
				IMeldeToNetworkInterfaceHomePlug netHomePlug = nvrSecurityService.NetworkInterfaceHomePlug;
				homePlugAVDeviceType = netHomePlug.HomePlugDeviceType;
			}
			if (homePlugAVDeviceType == HomePlugAVDeviceType.None)
			{
				return; // Nothing to do
			}
			try
			{
				try
				{
					// The due time is 30 times the milliseconds per second, so 30 seconds.
					// Timeout.Infinite as the period makes the timer fire only once.
					var hpAVTimer = new System.Threading.Timer(TimerCallback_HomePlugAVAbort, null, 30 * C.s32_1MS_Per_Second, Timeout.Infinite);

					bHomePlugAVPowerBridgeDiagnosticsSuccessful = RefreshValues_HomePlugAVPowerBridge();
					bCameraPowerLinePerformanceDiagnosticsSuccessful = RefreshValues_CameraPowerLinePerformance();
					// Disposing the timer after both steps stops the abort from firing once the
					// work has finished.
					hpAVTimer.Dispose();
				}
				catch (ThreadAbortException)
				{
					G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Aborting {0}.{1} ({2})", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, (_summaryDocuments.Count > 0) ? "still viewing diagnostics" : "cancelled viewing diagnostics"));
					try
					{
						foreach (CultureInfo culture in _summaryDocuments.Keys)
						{
							using (var sw = new CultureSwitch(culture))
							{
								if (!bHomePlugAVPowerBridgeDiagnosticsSuccessful)
								{
									_powerBridgeMacAddresses[culture].SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_UnknownValue);
									_powerBridgeMacAddresses[culture].SetAttribute(_resultAttr, ResultType.Error.ToString());
									_powerBridgeManufactureInfo[culture].SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_UnknownValue);
									_powerBridgeManufactureInfo[culture].SetAttribute(_resultAttr, ResultType.Error.ToString());
									_powerBridgeDeviceTypeInfo[culture].SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_UnknownValue);
									_powerBridgeDeviceTypeInfo[culture].SetAttribute(_resultAttr, ResultType.Error.ToString());
									_powerBridgeVersion[culture].SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_UnknownValue);
									_powerBridgeVersion[culture].SetAttribute(_resultAttr, ResultType.Error.ToString());
									_powerBridgePasswordMatch[culture].SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_UnknownValue);
									_powerBridgePasswordMatch[culture].SetAttribute(_resultAttr, ResultType.Error.ToString());
									EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgeMacAddresses[culture]), G.WerksEventLog);
									EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgeManufactureInfo[culture]), G.WerksEventLog);
									EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgeDeviceTypeInfo[culture]), G.WerksEventLog);
									EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgeVersion[culture]), G.WerksEventLog);
									EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgePasswordMatch[culture]), G.WerksEventLog);
								}
								if (!bCameraPowerLinePerformanceDiagnosticsSuccessful)
								{
									lock (_pendingUpdateItemsPowerlinePerformance)
									{
										foreach (Dictionary<CultureInfo, XmlElement> pendingElements in _pendingUpdateItemsPowerlinePerformance.Values)
										{
											XmlElement xmlElement;
											if (pendingElements.TryGetValue(culture, out xmlElement) && xmlElement != null)
											{
												xmlElement.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_UnknownValue);
												xmlElement.SetAttribute(_resultAttr, ResultType.Error.ToString());
												EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(xmlElement), G.WerksEventLog);
											}
										}
									}
								}
							}	
						}
						// After marking, the pending powerline map is emptied, so no later pass
						// updates those rows.
						lock (_pendingUpdateItemsPowerlinePerformance)
						{
							_pendingUpdateItemsPowerlinePerformance.Clear();
						}
					}
					catch (Exception ex)
					{
						G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected nested exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
					}
				}
				catch (Exception exInner)
				{
					G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} ({2}): {3}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, (_summaryDocuments.Count > 0) ? "still viewing diagnostics" : "cancelled viewing diagnostics", exInner));
				}
			}
			finally
			{
				// The reference is cleared in every exit path except the early return, so
				// TimerCallback_HomePlugAVAbort finds nothing to abort once this thread has
				// finished.
				m_homePlugAVWorkerThread = null;
			}
		}

		/// <summary>
		/// Fills the bridge rows for each culture from the HomePlug interface. An empty MAC address
		/// returns false immediately, which also skips any remaining cultures. Manufacturer, type
		/// and version rows are updated only when their strings are non-empty. The password row is
		/// graded only for base-station and HSX devices and is marked skipped for other types.
		/// </summary>
		protected bool RefreshValues_HomePlugAVPowerBridge()
		{
			foreach (CultureInfo culture in _summaryDocuments.Keys)
			{
				using (var sw = new CultureSwitch(culture))
				{
					var nvrSecurityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
					if (nvrSecurityService != null)
					{
						IMeldeToNetworkInterfaceHomePlug homePlugNetInterface = nvrSecurityService.NetworkInterfaceHomePlug;

						// Determine availability of Power Bridge and get information
						var macAddress = homePlugNetInterface.NetworkInterfaceMacAddress;
						// The MAC address decides whether a bridge is present. Without it, the
						// rows keep their initial empty state unless an abort later marks them
						// Unknown.
						if (macAddress == null || macAddress.Length < 1)
						{
							return false;
						}
						_powerBridgeMacAddresses[culture].SetAttribute(_valueAttr, macAddress);
						_powerBridgeMacAddresses[culture].RemoveAttribute(_resultAttr);
						EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgeMacAddresses[culture]), G.WerksEventLog);

						// Gets the Power Bridge manufacturer information string.
						var manufactureInfo = homePlugNetInterface.HomePlugDeviceManufacturerInfo;
						if (manufactureInfo != null && manufactureInfo.Length > 0)
						{
							_powerBridgeManufactureInfo[culture].SetAttribute(_valueAttr, manufactureInfo);
							_powerBridgeManufactureInfo[culture].RemoveAttribute(_resultAttr);
							EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgeManufactureInfo[culture]), G.WerksEventLog);
						}

						// Gets the Power Bridge device type information.
						var homeplugDeviceTypeInfo = homePlugNetInterface.HomePlugDeviceTypeInfo;
						if (homeplugDeviceTypeInfo != null && homeplugDeviceTypeInfo.Length > 0)
						{
							_powerBridgeDeviceTypeInfo[culture].SetAttribute(_valueAttr, homeplugDeviceTypeInfo);
							_powerBridgeDeviceTypeInfo[culture].RemoveAttribute(_resultAttr);
							EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgeDeviceTypeInfo[culture]), G.WerksEventLog);
						}

						// Gets the Power Bridge device version information.
						var homePlugDeviceVersion = homePlugNetInterface.HomePlugDeviceVersion;
						if (homePlugDeviceVersion != null && homePlugDeviceVersion.Length > 0)
						{
							_powerBridgeVersion[culture].SetAttribute(_valueAttr, homePlugDeviceVersion);
							_powerBridgeVersion[culture].RemoveAttribute(_resultAttr);
							EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgeVersion[culture]), G.WerksEventLog);
						}

						var homePlugAVDeviceType = homePlugNetInterface.HomePlugDeviceType;
						if (homePlugAVDeviceType == HomePlugAVDeviceType.BaseStation || homePlugAVDeviceType == HomePlugAVDeviceType.HSX)
						{
							bool bUsingDefaultSecurityKey = nvrSecurityService.UsingDefaultSecurityKey;
							MeldeToSecurityKeyMatchResult securityKeyMatchesLocalHardware = nvrSecurityService.SecurityKeyMatchesLocalHardware;
							// A matching key gives Success and a mismatch gives Error, each with
							// text that says whether the default key is in use. Any other match
							// result leaves the row unchanged but still raises CategoryChanged.
							if (securityKeyMatchesLocalHardware == MeldeToSecurityKeyMatchResult.MeldeToSecurityKeyMatch)
							{
								_powerBridgePasswordMatch[culture].SetAttribute(_valueAttr, bUsingDefaultSecurityKey ? DiagnosticsResources.DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Yes_Default : DiagnosticsResources.DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Yes_Custom);
								_powerBridgePasswordMatch[culture].SetAttribute(_resultAttr, ResultType.Success.ToString());
							}
							else if (securityKeyMatchesLocalHardware == MeldeToSecurityKeyMatchResult.MeldeToSecurityKeyMismatch)
							{
								_powerBridgePasswordMatch[culture].SetAttribute(_valueAttr, bUsingDefaultSecurityKey ? DiagnosticsResources.DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_No_Default : DiagnosticsResources.DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_No_Custom);
								_powerBridgePasswordMatch[culture].SetAttribute(_resultAttr, ResultType.Error.ToString());
							}
							EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgePasswordMatch[culture]), G.WerksEventLog);
						}
						else
						{
							_powerBridgePasswordMatch[culture].SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Skipped);
							_powerBridgePasswordMatch[culture].RemoveAttribute(_resultAttr);
							EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_powerBridgePasswordMatch[culture]), G.WerksEventLog);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Matches every remote HomePlug device to a pending camera by comparing the camera MAC
		/// with the device's remote interface MAC, ignoring case, and requires a positive data
		/// rate. A matched camera's rows get the rate and a grade from the link quality. An
		/// unmatched real device gets a new row per culture. It returns true only when no camera
		/// remains pending, or when the service is missing.
		/// </summary>
		protected bool RefreshValues_CameraPowerLinePerformance()
		{
			G.MsgToEventLog("DiagnosticsSummary: All HomePlugAV devices found:", false);
			// The pending map stays locked for the whole scan. CreateCategory_PowerlinePerformance
			// and the abort handler use the same lock.
			lock (_pendingUpdateItemsPowerlinePerformance)
			{
				var nvrSecurityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
				if (nvrSecurityService != null)
				{
					IMeldeToNetworkInterfaceHomePlug homePlugNetInterface = nvrSecurityService.NetworkInterfaceHomePlug;
					IMeldeToStringList remoteDevices = homePlugNetInterface.HomePlugRemoteDevices;

					for (int i = 0; i < remoteDevices.Count; i++)
					{
						string remoteDeviceMacAddress = remoteDevices[i];
						string remoteNetInterfaceMacAddress = "";
						// These defaults apply if the lookup leaves an out value unchanged. A rate
						// of -1 fails every "rate above zero" test below.
						double phyDataRateMbps = -1;
						int plQuality = 0;
						string manufacturerInfo = "";
						string typeInfo = "";
						string version = "";
						homePlugNetInterface.FindHomePlugRemoteDeviceInfo(remoteDeviceMacAddress, out remoteNetInterfaceMacAddress, out phyDataRateMbps, out plQuality, out manufacturerInfo, out typeInfo, out version);
						G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.CurrentCulture, "DiagnosticsSummary: FindHomePlugRemoteDeviceInfo[{0}]: MAC: {1}, remote NIC: {2}, rate: {3}, quality: {4}, manufacturer info: {5}, type info: {6}, version: {7}",
							i, remoteDeviceMacAddress, remoteNetInterfaceMacAddress, phyDataRateMbps, plQuality, manufacturerInfo, typeInfo, version));

						// reserved cameraBuilder values
						Dictionary<CultureInfo, XmlElement> elementBuilder = null;

						// determine unmatched remote HPAV device entries
						foreach (CCamera camera in _pendingUpdateItemsPowerlinePerformance.Keys)
						{
							if (camera != null )
							{
								// The dictionary is modified while being enumerated, which is
								// allowed here only because the loop breaks immediately after the
								// Remove.
								if (string.Compare(camera.strMacAddress_Camera, remoteNetInterfaceMacAddress, true, CultureInfo.InvariantCulture) == 0 && phyDataRateMbps > 0)
								{
									elementBuilder = _pendingUpdateItemsPowerlinePerformance[camera];
									_pendingUpdateItemsPowerlinePerformance.Remove(camera);
									break;
								}
							}
						}

						// if we didn't find pending item but have a homeplug device, it is unregistered with a camera
						if (elementBuilder == null && !string.IsNullOrEmpty(remoteDeviceMacAddress) && string.Compare(remoteDeviceMacAddress, "FF-FF-FF-FF-FF-FF", true) != 0 && phyDataRateMbps > 0)
						{
							var displayMacAddress = remoteDeviceMacAddress;
							if (!string.IsNullOrEmpty(typeInfo))
							{
								// The device type, when known, is appended in brackets to the MAC
								// address shown as the row name.
								displayMacAddress += string.Format(CultureInfo.CurrentCulture, " ({0})", typeInfo);
							}
							// add elements to be updated later
							foreach (CultureInfo culture in _remotePowerlinePerformance.Keys)
							{
								// The rate is formatted with the document's own culture. A neutral
								// culture is first turned into a specific one with
								// CultureInfo.CreateSpecificCulture.
								var remoteDeviceBuilder = AddNewCategoryElement(culture, _remotePowerlinePerformance[culture]
									, displayMacAddress
									, string.Format(culture.IsNeutralCulture ? CultureInfo.CreateSpecificCulture(culture.Name) : culture, DiagnosticsResources.DiagnosticsSummary_PowerlinePerformance_Values, phyDataRateMbps)
								, ResultType.None);
								elementBuilder = new Dictionary<CultureInfo, XmlElement>();
								elementBuilder.Add(culture, remoteDeviceBuilder);
								EventHelper.FireEventAsync(CategoryAdded, this, new CategoryChangedEventArgs(_remotePowerlinePerformance[culture], remoteDeviceBuilder), G.WerksEventLog);
							}
						}
						if (elementBuilder != null)
						{
							foreach (CultureInfo culture in elementBuilder.Keys)
							{
								using (var sw = new CultureSwitch(culture))
								{
									var elementBuilderForCulture = elementBuilder[culture];
									elementBuilderForCulture.SetAttribute(_valueAttr, string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_PowerlinePerformance_Values, phyDataRateMbps));
									// An Error result here means the camera was not detected when
									// the row was created. It becomes Disabled instead of
									// receiving a quality grade.
									if (elementBuilderForCulture.GetAttribute(_resultAttr) == ResultType.Error.ToString())
									{
										elementBuilderForCulture.SetAttribute(_resultAttr, ResultType.Disabled.ToString());
									}
									else
									{
										elementBuilderForCulture.RemoveAttribute(_resultAttr);
										// Link down gives Error, poor quality gives Warning, and
										// fair, good or excellent give Success. Any other quality
										// value leaves the row with no result, because the
										// attribute was just removed.
										switch (plQuality)
										{
											case (int)IMeldeToNetworkInterfaceHomePlug.PlChannelQuality.PhysicalLinkDown:
												elementBuilderForCulture.SetAttribute(_resultAttr, ResultType.Error.ToString());
												break;
											case (int)IMeldeToNetworkInterfaceHomePlug.PlChannelQuality.PoorQuality:
												elementBuilderForCulture.SetAttribute(_resultAttr, ResultType.Warning.ToString());
												break;
											case (int)IMeldeToNetworkInterfaceHomePlug.PlChannelQuality.FairQuality:
											case (int)IMeldeToNetworkInterfaceHomePlug.PlChannelQuality.GoodQuality:
											case (int)IMeldeToNetworkInterfaceHomePlug.PlChannelQuality.ExcellentQuality:
												elementBuilderForCulture.SetAttribute(_resultAttr, ResultType.Success.ToString());
												break;
										}
									}
									EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(elementBuilderForCulture), G.WerksEventLog);
								}									
							}
						}
					}
					// True only when every queued camera found its HomePlug device during this
					// scan.
					return _pendingUpdateItemsPowerlinePerformance.Count == 0;
				}
				return true;
			}
		}

		/// <summary>
		/// Runs on a timer thread 3 minutes after the bandwidth test starts. It aborts the test
		/// thread if that thread is still registered.
		/// </summary>
		protected void TimerCallback_BandwidthTestAbort(object state)
		{
			SyriRenCultureManager.SetThreadCulture();
			if (m_bandwidthWorkerThread != null)
			{
				m_bandwidthWorkerThread.Abort();
			}
		}

		/// <summary>
		/// Runs the bandwidth tests one camera at a time. It announces the start, arms a 3-minute
		/// abort timer, pauses all archivers and live streaming, waits 2.5 seconds, then tests each
		/// queued camera and updates its row in every culture. The finally block turns streaming
		/// and archiving back on, whether the run finished, failed or was aborted.
		/// </summary>
		protected void RefreshValues_BandwidthTest_NewThread()
		{
			SyriRenCultureManager.SetThreadCulture();
			var sw = new Stopwatch();
			sw.Start();
			try
			{
				try
				{
					FireEventAsync_Status(DiagnosticsResources.DiagnosticsSummary_BandwidthTest_Status_Start);

					// The due time is 3 times the milliseconds per minute, so 3 minutes for the
					// whole run, not per camera.
					var bwTimer = new System.Threading.Timer(TimerCallback_BandwidthTestAbort, null, 3 * C.s32_1MS_Per_Minute, Timeout.Infinite);
					MeldeToMediaRecordingArchiveManager.PauseAllArchivers(true);
					G.CameraMgr.LiveVideoStreamingEnabled(false);
					Thread.Sleep(2500);
					// The queue stays locked while all cameras are tested, so no other code can
					// change it mid-run.
					lock (_pendingUpdateItemsBandwidthTest)
					{
						int nCompletedCameras = 0;
						foreach (object key in _pendingUpdateItemsBandwidthTest.Keys)
						{
							int KBPS = 0;
							BWTestResult result = BWTestResult.NoTestResultYet;
							CCamera camera = key as CCamera;
							if (camera != null)
							{
								// show camera that we're doing the testing on
								EventHelper.FireEventAsync(StatusChanged, this, new StatusChangedEventArgs(string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_BandwidthTest_Status_Running, camera.s8CameraNumber, ++nCompletedCameras, _pendingUpdateItemsBandwidthTest.Count)), G.WerksEventLog);

								if (result == BWTestResult.NoTestResultYet)
								{
									result = PerformBandwidthTestOnCamera(camera, out KBPS);
								}
								foreach (CultureInfo culture in _summaryDocuments.Keys)
								{
									using (var sw2 = new CultureSwitch(culture))
									{
										// Indexing by culture assumes CreateCategory_BandwidthTest
										// queued this camera under every document's culture.
										// Otherwise KeyNotFoundException ends the run, which the
										// general catch reports as an error.
										var cameraElementBuilder = _pendingUpdateItemsBandwidthTest[camera][culture];
										switch (result)
										{
											// Success shows the rate in kilobits per second with
											// no result attribute. Every other outcome sets Error
											// and a matching message.
											case BWTestResult.Success:
												cameraElementBuilder.RemoveAttribute(_resultAttr);
												cameraElementBuilder.SetAttribute(_valueAttr, string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_BandwidthTest_Result_SucceededValue, KBPS));
												break;
											case BWTestResult.CameraNotDetected:
												cameraElementBuilder.SetAttribute(_resultAttr, ResultType.Error.ToString());
												cameraElementBuilder.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_CameraNotDetected);
												break;
											case BWTestResult.InvalidIPAddress:
												cameraElementBuilder.SetAttribute(_resultAttr, ResultType.Error.ToString());
												cameraElementBuilder.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_BandwidthTest_InvalidIpAddress);
												break;
											default:
												cameraElementBuilder.SetAttribute(_resultAttr, ResultType.Error.ToString());
												cameraElementBuilder.SetAttribute(_valueAttr, DiagnosticsResources.DiagnosticsSummary_BandwidthTest_Result_FailedValue);
												break;
										}
										EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(cameraElementBuilder), G.WerksEventLog);
									}
								}
							}
						}
					}
					// The completion message carries a display time of 20 times the milliseconds
					// per second, so 20 seconds.
					EventHelper.FireEventAsync(StatusChanged, this, new StatusChangedEventArgs(DiagnosticsResources.DiagnosticsSummary_BandwidthTest_Status_Complete, 20 * C.s32_1MS_Per_Second), G.WerksEventLog); // Allow message to be seen
					bwTimer.Dispose();
				}
				catch (ThreadAbortException)
				{
					G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Aborting {0}.{1} ({2})", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, (_summaryDocuments.Count > 0) ? "still viewing diagnostics" : "cancelled viewing diagnostics"));
					// A cancelled status is raised only while documents exist. After Cleanup has
					// emptied them, nobody is left to show it.
					if (_summaryDocuments.Count > 0)
					{
						FireEventAsync_Status(DiagnosticsResources.DiagnosticsSummary_BandwidthTest_Status_Cancelled);
					}
				}
				catch (Exception ex)
				{
					G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} ({2}): {3}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, (_summaryDocuments.Count > 0) ? "still viewing diagnostics" : "cancelled viewing diagnostics", ex));
					if (_summaryDocuments.Count > 0)
					{
						FireEventAsync_Status(DiagnosticsResources.DiagnosticsSummary_BandwidthTest_Status_Error);
					}
				}
			}
			finally
			{
				G.CameraMgr.LiveVideoStreamingEnabled(true);
				MeldeToMediaRecordingArchiveManager.PauseAllArchivers(false);
				m_bandwidthWorkerThread = null;
			}
			sw.Stop();
			Console.WriteLine(string.Format("{0}, elapsed msec:{1}", MethodBase.GetCurrentMethod().Name, sw.ElapsedMilliseconds));
		}

		private void FireEventAsync_Status(string status)
		{
			EventHelper.FireEventAsync(StatusChanged, this, new StatusChangedEventArgs(status), G.WerksEventLog);
		}

		/// <summary>
		/// Runs one test through the camera's system management service. It registers a result
		/// handler, starts the test with the configured duration, waits up to twice that long, and
		/// converts the average bit rate into kilobits per second. Any exception, such as a
		/// timeout, a missing key or an unparsable number, is logged and returns Failed. The
		/// handler is always removed in finally.
		/// </summary>
		private static BWTestResult PerformBandwidthTestOnCamera(CCamera camera, out int KBPS)
		{
			KBPS = 0;

			IDormeRaWasatchCameraDevice camDevice = camera.WasatchCamera as IDormeRaWasatchCameraDevice;
			if (camDevice != null)
			{
				IMeldeToSystemManagementService camSMS = camDevice.NvrCoreClient as IMeldeToSystemManagementService;
				IMeldeToSystemManagementServiceEventSource camSMSEventSource = camDevice.NvrCoreClient as IMeldeToSystemManagementServiceEventSource;
				if ((camSMS != null) && (camSMSEventSource != null))
				{
					MeldeToSystemManagementServiceBandwidthTestEventHandler bandwidthTestEventHandler = new MeldeToSystemManagementServiceBandwidthTestEventHandler();
					try
					{
						camSMSEventSource.AddEventHandler(bandwidthTestEventHandler);

						IMeldeToStringMap commandArguments;
						Calbelia.Brarenia.MeldeTo.Interop.WelreRexUtil.CreateMeldeToStringMap(false, out commandArguments);
						TimeSpan testTime = new TimeSpan(0, 0, (int)_testTimeSeconds);
						// XmlConvert writes the TimeSpan in ISO 8601 duration form, so 5 seconds
						// is sent as "PT5S".
						commandArguments["Duration"] = XmlConvert.ToString(testTime);
						camSMS.StartBandwidthTest(commandArguments);

						// The timeout is the test time added to itself, 10 seconds for a 5-second
						// test.
						IMeldeToStringMap bandwidthTestResults = bandwidthTestEventHandler.WaitForBandwidthTestResults(testTime.Add(testTime));
						// The integer division by 1024 turns bits per second into kilobits per
						// second. For example, an AverageBitRate of 2097152 gives 2048.
						KBPS = (int)(long.Parse(bandwidthTestResults["AverageBitRate"]) / 1024); // kilobits per second
					}
					catch (Exception ex)
					{
						G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
						return DiagnosticsSummary.BWTestResult.Failed;
					}
					finally
					{
						camSMSEventSource.RemoveEventHandler(bandwidthTestEventHandler);
					}
				}
			}
			return DiagnosticsSummary.BWTestResult.Success;
		}

		/// <summary>
		/// Fills the E-mail category for the current UI culture. For each recipient it adds a "To"
		/// subcategory with name, address and message type, then adds alert frequency and motion
		/// filter, then camera schedules ordered by number and name. Any exception is logged, and
		/// the category then shows the not-logged-in text with an Error result.
		/// </summary>
		protected void RefreshValues_EmailNotifications_NewThread()
		{
			try
			{
				var alertsState = G.AlertDomainModel.GetAlertState();
				var recipients = alertsState.Recipients;
				foreach (var recipient in recipients)
				{
					var recipientCategory = AddNewCategoryElement(_emailNotificationElements[Thread.CurrentThread.CurrentUICulture], DiagnosticsResources.DiagnosticsSummary_EmailNotifications_To);
					if (recipientCategory != null)
					{
						AddNewCategoryElement(recipientCategory, DiagnosticsResources.DiagnosticsSummary_EmailNotifications_Recipient_Name, recipient.Name);
						AddNewCategoryElement(recipientCategory, DiagnosticsResources.DiagnosticsSummary_EmailNotifications_To_Address, recipient.EmailAddress);

						var messageTypeValue = EnumAttributeHelper.GetDescription(recipient.AttachmentType, Resources.ResourceManager);
						AddNewCategoryElement(recipientCategory, DiagnosticsResources.DiagnosticsSummary_EmailNotifications_TypeOfMessage, messageTypeValue);
					}
					// CategoryAdded is raised for each recipient, after that recipient's child
					// rows have been appended.
					EventHelper.FireEventAsync(CategoryAdded, this, new CategoryChangedEventArgs(_emailNotificationElements[Thread.CurrentThread.CurrentUICulture], recipientCategory), G.WerksEventLog);
				}
				var alertsCategory = AddNewCategoryElement(_emailNotificationElements[Thread.CurrentThread.CurrentUICulture], DiagnosticsResources.DiagnosticsSummary_EmailNotifications_CameraNotifications);
				if (alertsCategory != null)
				{
					// The frequency is passed as a string inside an object array, so it fills slot
					// 0 of the minutes pattern.
					AddNewCategoryElement(alertsCategory, DiagnosticsResources.DiagnosticsSummary_Alerts_AlertFrequency, string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_Generic_Minutes, new object[] { alertsState.AlertFrequency.ToString() }));
					AddNewCategoryElement(alertsCategory, DiagnosticsResources.DiagnosticsSummary_Alerts_Motion_Filter, string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_Generic_Seconds, alertsState.MotionFilter.ToString()));
					EventHelper.FireEventAsync(CategoryAdded, this, new CategoryChangedEventArgs(_emailNotificationElements[Thread.CurrentThread.CurrentUICulture], alertsCategory), G.WerksEventLog);
				}
				SyriRen.Werks.Scheduler.ScheduleCollection schedules = null;
				// A failure to load schedules is swallowed, and the schedule subcategory is then
				// left out.
				try
				{
					schedules = G.ScheduleDomainModel.GetSchedules();
				}
				catch (Exception)
				{
				}
				if (alertsState != null && schedules != null)
				{
					var alertSchedulesCategory = AddNewCategoryElement(_emailNotificationElements[Thread.CurrentThread.CurrentUICulture], DiagnosticsResources.DiagnosticsSummary_EmailNotifications_CameraAlertSchedules);
					if (alertSchedulesCategory != null)
					{
						foreach (var camera in alertsState.Cameras.OrderBy(camera => camera.Number).ThenBy(camera => camera.Name))
						{
							// Cameras whose schedule id does not resolve get no row.
							var scheduleInfo = schedules.GetScheduleInfoById(camera.ScheduleID);
							if (scheduleInfo != null)
							{
								AddNewCategoryElement(alertSchedulesCategory, camera.Name, scheduleInfo.Name);
							}
						}
						EventHelper.FireEventAsync(CategoryAdded, this, new CategoryChangedEventArgs(_emailNotificationElements[Thread.CurrentThread.CurrentUICulture], alertSchedulesCategory), G.WerksEventLog);
					}
				}
			}
			catch (Exception ex)
			{
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
				var displayName = EnumAttributeHelper.GetShortDescription(LoginStatus.NotLoggedIn, Resources.ResourceManager);
				_emailNotificationElements[Thread.CurrentThread.CurrentUICulture].SetAttribute(_valueAttr, displayName);
				_emailNotificationElements[Thread.CurrentThread.CurrentUICulture].SetAttribute(_resultAttr, ResultType.Error.ToString());
				EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_emailNotificationElements[Thread.CurrentThread.CurrentUICulture]), G.WerksEventLog);
			}
		}

		/// <summary>
		/// For each culture, discards all camera rows (firing CategoryRemoved) and rebuilds one per
		/// camera. Each row holds detection state, name, enabled state, firmware, device type,
		/// addresses, power supply, and video and audio settings. An undetected camera gets an
		/// Error result on its row and a Disabled result on its child rows. An exception for one
		/// camera is logged, and CategoryAdded still fires for its row.
		/// </summary>
		protected bool RefreshValues_Cameras_NewThread()
		{
			foreach (var culture in _summaryDocuments.Keys)
			{
				using (var sw = new CultureSwitch(culture))
				{
					var childrenNodes = _camerasElements[culture].SelectNodes("child::*");
					foreach (XmlNode childNode in childrenNodes)
					{
						_camerasElements[culture].RemoveChild(childNode);
					}

					// now create up-to-date elements
					for (sbyte cameraNumber = 1; cameraNumber <= C.s8MaxSyriRenCams; cameraNumber++)
					{
						CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraNumber);
						if (camera != null)
						{
							var camerasElement = AddNewCategoryElement(_camerasElements[culture], camera.strGenericName);
							if (camerasElement != null)
							{
								try
								{
									var bDetected = camera.DiscoveryState != CCamera.DiscovState.NotDetected;
									camerasElement.SetAttribute(_valueAttr, bDetected ? DiagnosticsResources.DiagnosticsSummary_CameraDetected : DiagnosticsResources.DiagnosticsSummary_CameraNotDetected);
									var resultType = ResultType.None;
									if (!bDetected)
									{
										camerasElement.SetAttribute(_resultAttr, ResultType.Error.ToString());
										resultType = ResultType.Disabled;
									}
									AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Camera_Name, camera.strAssignedName, resultType);
									var enabledElement = AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Camera_Enabled, resultType);
									if (enabledElement != null)
									{
										bool enabledLive = camera.bEnabled_Live;
										bool enabledRecorded = camera.bEnabled_Playback;
										var enabledResult = ResultType.None;
										string enabledValue;
										// Live and recorded both enabled gives no result. Only one
										// of them enabled gives Warning. Neither enabled gives
										// Error.
										if (enabledLive && enabledRecorded)
										{
											enabledValue = DiagnosticsResources.DiagnosticsSummary_Camera_Enabled_LiveYes_SearchYes;
										}
										else if (enabledLive)
										{
											enabledValue = DiagnosticsResources.DiagnosticsSummary_Camera_Enabled_LiveYes_SearchNo;
											enabledResult = ResultType.Warning;
										}
										else if (enabledRecorded)
										{
											enabledValue = DiagnosticsResources.DiagnosticsSummary_Camera_Enabled_LiveNo_SearchYes;
											enabledResult = ResultType.Warning;
										}
										else
										{
											enabledValue = DiagnosticsResources.DiagnosticsSummary_Camera_Enabled_LiveNo_SearchNo;
											enabledResult = ResultType.Error;
										}
										enabledElement.SetAttribute(_valueAttr, enabledValue);
										if (enabledResult != ResultType.None)
										{
											enabledElement.SetAttribute(_resultAttr, enabledResult.ToString());
										}
										// For an undetected camera, Disabled replaces any result
										// from the enabled state, so the row shows Disabled rather
										// than Warning or Error.
										if (resultType != ResultType.None)
										{
											enabledElement.SetAttribute(_resultAttr, resultType.ToString());
										}
									}
									AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Camera_FirmwareVersion, camera.strFirmwareVersion, resultType);
									ushort deviceType = camera.strCamCtrl.u16ProductID;
									var productFriendlyName = FirmwareDeviceTypeUtil.DeviceTypeFriendlyName(deviceType);
									if (productFriendlyName == null)
									{
										// An unknown product id is still shown, by putting the raw
										// number into the unknown-device pattern.
										productFriendlyName = string.Format(CultureInfo.CurrentCulture, DiagnosticsResources.DiagnosticsSummary_Camera_DeviceTypeUnknown, deviceType);
									}
									AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Camera_DeviceType, productFriendlyName, resultType);
									AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Camera_CameraMacAddress, camera.strMacAddress_Camera, resultType);
									AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Camera_CameraIpAddress, camera.strIPAddress, resultType);

									// The last-detected time is listed only for cameras that are
									// currently not detected.
									if (!camera.IsDetected)
									{
										AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Camera_LastDetected, camera.LastDiscoveryStateChangeTime.ToString(CultureInfo.CurrentCulture), resultType);
									}

									var powerSupplyElement = AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_HomePlugAVPowerSupply);
									if (powerSupplyElement != null)
									{
										AddNewCategoryElement(powerSupplyElement, DiagnosticsResources.DiagnosticsSummary_HomePlugAV_MacAddress, camera.strMacAddress_HomePlugAV, resultType);
										AddNewCategoryElement(powerSupplyElement, DiagnosticsResources.DiagnosticsSummary_HomePlugAV_ManufacturerInfo, camera.strManufactureInfo_HomePlugAV, resultType);
										AddNewCategoryElement(powerSupplyElement, DiagnosticsResources.DiagnosticsSummary_HomePlugAV_DeviceTypeInfo, camera.strDeviceTypeInfo_HomePlugAV, resultType);
										AddNewCategoryElement(powerSupplyElement, DiagnosticsResources.DiagnosticsSummary_HomePlugAV_Version, camera.strDeviceVersion_HomePlugAV, resultType);
									}

									// The Video Settings category is added before the device
									// check, so it stays empty when the camera is not a Wasatch
									// device. The audio category is created only inside the check.
									var videoElement = AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Video_Settings);
									var wasatchCamera = camera.WasatchCamera as IDormeRaWasatchCameraDevice;
									if (wasatchCamera != null)
									{
										bool autoLevelsEnabled = wasatchCamera.VideoSettings.AutoLevelsEnabled;
										AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_AutoLevels, autoLevelsEnabled ? DiagnosticsResources.DiagnosticsSummary_OnValue : DiagnosticsResources.DiagnosticsSummary_OffValue, resultType);
										// With auto levels on, brightness and contrast show
										// placeholder text with a Disabled result instead of their
										// numeric values.
										if (autoLevelsEnabled)
										{
											AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_Brightness, DiagnosticsResources.DiagnosticsSummary_Camera_AutoLevels_Enabled, ResultType.Disabled);
											AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_Contrast, DiagnosticsResources.DiagnosticsSummary_Camera_AutoLevels_Enabled, ResultType.Disabled);
										}
										else
										{
											AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_Brightness, wasatchCamera.VideoSettings.Brightness.ToString(CultureInfo.CurrentCulture), resultType);
											AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_Contrast, wasatchCamera.VideoSettings.Contrast.ToString(CultureInfo.CurrentCulture), resultType);
										}
										AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_FlipImage, wasatchCamera.VideoSettings.Flip ? DiagnosticsResources.DiagnosticsSummary_OnValue : DiagnosticsResources.DiagnosticsSummary_OffValue, resultType);
										AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_MirrorImage, wasatchCamera.VideoSettings.Mirror ? DiagnosticsResources.DiagnosticsSummary_OnValue : DiagnosticsResources.DiagnosticsSummary_OffValue, resultType);

										// The resolution row shows this fixed string with the
										// camera's detection-based result.
										var resolution = "960x720";
										var resolutionResult = resultType;
										AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_Resolution, resolution, resolutionResult);
										var motionDetectionSensitivity = wasatchCamera.VideoMotionDetection.OverallMotionSensitivity.ToString(CultureInfo.CurrentCulture);
										AddNewCategoryElement(videoElement, DiagnosticsResources.DiagnosticsSummary_Camera_MotionDetectionSensitivity, motionDetectionSensitivity, resultType);

										var audioElement = AddNewCategoryElement(camerasElement, DiagnosticsResources.DiagnosticsSummary_Audio_Settings);
										bool audioEnabled = wasatchCamera.AudioSettings.AudioEnabled;
										AddNewCategoryElement(audioElement, DiagnosticsResources.DiagnosticsSummary_Audio_Settings_Enabled, audioEnabled ? DiagnosticsResources.DiagnosticsSummary_OnValue : DiagnosticsResources.DiagnosticsSummary_OffValue, resultType);
										// The microphone level row is added only when audio is
										// enabled.
										if (audioEnabled)
										{
											var microphoneLevel = wasatchCamera.AudioSettings.Gain.ToString(CultureInfo.CurrentCulture);
											AddNewCategoryElement(audioElement, DiagnosticsResources.DiagnosticsSummary_Audio_Settings_Microphone_Level, microphoneLevel, resultType);
										}
									}
								}
								catch (Exception ex)
								{
									G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
								}
								EventHelper.FireEventAsync(CategoryAdded, this, new CategoryChangedEventArgs(_camerasElements[culture], camerasElement), G.WerksEventLog);
							}
						}
					}	
				}
			}
			return true;
		}

	#region XmlNode utilities

		/// <summary>
		/// The element is created by the culture's own document. A node can only be appended inside
		/// the document that created it, so the culture must match the parent's document.
		/// </summary>
		protected XmlElement CreateEmptyCategoryElement(CultureInfo culture)
		{
			return _summaryDocuments[culture].CreateElement(_namespacePrefix, _CategoryElementName, _namespaceUri);
		}

		/// <summary>
		/// Convenience form with no value and no result. It uses the current UI culture to choose
		/// the owning document.
		/// </summary>
		protected XmlElement AddNewCategoryElement(XmlNode parentNode, string name)
		{
			return AddNewCategoryElement(parentNode, name, null, ResultType.None);
		}

		/// <summary>
		/// Convenience form with a value and no result.
		/// </summary>
		protected XmlElement AddNewCategoryElement(XmlNode parentNode, string name, string value)
		{
			return AddNewCategoryElement(parentNode, name, value, ResultType.None);
		}

		/// <summary>
		/// Convenience form with a result and no value.
		/// </summary>
		protected XmlElement AddNewCategoryElement(XmlNode parentNode, string name, ResultType resultType)
		{
			return AddNewCategoryElement(parentNode, name, null, resultType);
		}

		/// <summary>
		/// Every culture-less overload ends here. The thread's UI culture selects the document, so
		/// callers must run under a CultureSwitch that matches the parent node's document.
		/// </summary>
		protected XmlElement AddNewCategoryElement(XmlNode parentNode, string name, string value, ResultType resultType)
		{
			return AddNewCategoryElement(Thread.CurrentThread.CurrentUICulture, parentNode, name, value, resultType);
		}

		/// <summary>
		/// Creates a Category element in the culture's document, sets only the attributes that were
		/// given, and appends it to the parent. A null parent returns null without creating
		/// anything. For example, (parent, "Version", "3.2.15", None) appends &lt;d:Category
		/// name="Version" value="3.2.15"/&gt;.
		/// </summary>
		protected XmlElement AddNewCategoryElement(CultureInfo culture, XmlNode parentNode, string name, string value, ResultType resultType)
		{
			XmlElement newChild = null;
			if (parentNode != null)
			{
				newChild = CreateEmptyCategoryElement(culture);
				if (newChild != null)
				{
					if (name != null)
					{
						newChild.SetAttribute(_nameAttr, name);
					}
					if (value != null)
					{
						newChild.SetAttribute(_valueAttr, value);
					}
					if (resultType != ResultType.None)
					{
						newChild.SetAttribute(_resultAttr, resultType.ToString());
					}
					parentNode.AppendChild(newChild);
				}
			}
			return newChild;
		}

	#endregion

		/// <summary>
		/// Completes a pending error test. It detaches itself from the test, takes and removes the
		/// test's culture-to-row map under its lock, then sets pass or fail text and a result on
		/// each culture's row and raises CategoryChanged. If the test is no longer pending, for
		/// example after Cleanup, nothing is updated.
		/// </summary>
		protected void BackgroundErrorTest_TestCompletedChanged(object sender, EventArgs e)
		{
			CBackgroundErrorChecker.CTestState test = (CBackgroundErrorChecker.CTestState)sender;
			test.TestCompletedChanged -= BackgroundErrorTest_TestCompletedChanged;
			Dictionary<CultureInfo, XmlElement> elementBuilder = null;
			lock (_pendingUpdateItemsErrorTests)
			{
				if (_pendingUpdateItemsErrorTests.ContainsKey(test))
				{
					elementBuilder = _pendingUpdateItemsErrorTests[test];
					_pendingUpdateItemsErrorTests.Remove(test);
				}
			}
			if (elementBuilder != null)
			{
				foreach (CultureInfo culture in elementBuilder.Keys)
				{
					using (var sw = new CultureSwitch(culture))
					{
						// A true result is a pass for every test, as in the initial display.
						bool bSuccess = test.bTestResult;
						elementBuilder[culture].SetAttribute(_valueAttr, bSuccess ? DiagnosticsResources.DiagnosticsSummary_ErrorTests_TestPassed : DiagnosticsResources.DiagnosticsSummary_ErrorTests_TestFailed);
						elementBuilder[culture].SetAttribute(_resultAttr, bSuccess ? ResultType.Success.ToString() : ResultType.Error.ToString());
						EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(elementBuilder[culture]), G.WerksEventLog);
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the login-status row for every culture inside its CultureSwitch and raises
		/// CategoryChanged for each. The indexer throws if a culture's Online category was never
		/// built.
		/// </summary>
		protected void RemoteViewing_LoginStatusChanged(object sender, EventArgs e)
		{
			if (_onlineLoginStatusElements != null)
			{
				foreach (CultureInfo culture in _summaryDocuments.Keys)
				{
					using (var sw = new CultureSwitch(culture))
					{
						UpdateCategory_CalbeliaAlertOnline_LoginStatus(G.RemoteViewing.Enabled);
						EventHelper.FireEventAsync(CategoryChanged, this, new CategoryChangedEventArgs(_onlineLoginStatusElements[culture]), G.WerksEventLog);
					}
				}
			}
		}

		/// <summary>
		/// Forwards the removal of Category elements only. Removing other node types, such as
		/// attributes, raises no CategoryRemoved event.
		/// </summary>
		private void SummaryDocument_NodeRemoved(object sender, XmlNodeChangedEventArgs e)
		{
			if (e.Action == XmlNodeChangedAction.Remove && e.Node.NodeType == XmlNodeType.Element && e.Node.LocalName == _CategoryElementName)
			{
				EventHelper.FireEventAsync(CategoryRemoved, this, new CategoryChangedEventArgs(e.Node as XmlElement), G.WerksEventLog);
			}
		}

		#endregion
	}

	#endregion
}
