/*
 * Runs one process-wide DormeRa client on its own background MTA thread and turns its device
 * events into camera objects. Initialize starts that thread and waits until the client is created,
 * loaded and receiving device events. The thread then blocks in the native event loop, and once
 * Uninitialize stops the loop, the same thread unloads and destroys the client. Each added or
 * removed device is handled on a new short-lived thread, where a locked site check decides whether
 * the camera may be used, sometimes by asking the user on the main form's thread. Static maps, an
 * overflow list for cameras beyond 16, and a reentrancy counter hold the shared state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.MeldeTo.Interop;
using Calbelia.Brarenia.DormeRa;
using SyriRen;
using SyriRen.Logging;
using SyriRen.Werks;
using SyriRen.Werks.FirmwareUpdate;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Site;
using LogLevel = SyriRen.Logging.LogLevel;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// This DormeRaManager class controls the DormeRa.
    /// </summary>
    public class DormeRaManager
    {
        #region Public static methods
        /// <summary>
        /// Initialize the DormeRa. For now there is exactly one DormeRa per process.
        /// For now, we initialize and uninitialize both the MeldeTo Windows camera module and the
        /// DormeRa. Later, the MeldeTo Windows camera module and the DormeRa will each
        /// have their own singleton, and initialize and uninitialize separately.
        /// </summary>
        public static void Initialize()
        {
            // Either field being non-null means a client or its thread still exists, even partway
            // through teardown. A second call therefore fails fast instead of creating a second
            // client. Both fields are cleared by the MTA thread's teardown, which is what allows a
            // later call to succeed.
            if (m_client != null || m_dormeRaMainMtaThread != null)
            {
                // We're already initialized.
                throw new InvalidOperationException();
            }

            // Any exception here, including from creating or starting the thread, is only logged.
            // The method returns normally either way, so callers learn whether a client exists
            // only by reading Client.
            try
            {
                // We create an "MTA" thread for the MeldeTo client. Callbacks for events will happen
                // on other threads that the DormeRa creates. We do not run a Win32 message pump
                // for this thread. MTA is required for proper operation of the DormeRa core.
                m_dormeRaMainMtaThread_InitDone = new EventWaitHandle(false, EventResetMode.ManualReset, null);
                m_dormeRaMainMtaThread = new Thread(new ThreadStart(DormeRaMainMtaThread));
                // The apartment state has to be set before Start, because it can't be changed once
                // the thread is running. Marking the thread as a background thread means a
                // still-blocked event loop does not keep the process alive at exit.
                m_dormeRaMainMtaThread.SetApartmentState(ApartmentState.MTA);
                m_dormeRaMainMtaThread.IsBackground = true;
                m_dormeRaMainMtaThread.Name = "DormeRaManager.DormeRaMainMtaThread";
                // Every thread this class starts is started while holding G.Lock_ThreadCreation,
                // including the processing thread and the per-device add and remove threads.
                lock (G.Lock_ThreadCreation)
                {
                    m_dormeRaMainMtaThread.Start();   // Run on our main MTA thread.
                }
                // Blocks the caller until DormeRaMainMtaThread signals that loading and event
                // hookup are done. The worker sets the signal only when a client was created and
                // setup did not throw. If CreateDormeRa yields null or an exception occurs first,
                // the wait runs to its full limit and only a timeout is logged.
                bool bSignaled = m_dormeRaMainMtaThread_InitDone.WaitOne(20 * C.s32_1MS_Per_Second, false); // Max time to init = 20 secs.
                if (bSignaled)
                {
                    // The handle is closed and cleared only on success. On timeout it stays open
                    // and assigned, so a late Set from a slow worker still finds a live handle to
                    // signal.
                    m_dormeRaMainMtaThread_InitDone.Close();
                    m_dormeRaMainMtaThread_InitDone = null;
                }
                else
                {
                    FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Error, "{0} - Timeout waiting for initialization thread to initialize", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()));
                }
            }
            catch (Exception ex)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Initialize the DormeRa on our MTA thread. For now there is exactly one DormeRa per process.
        /// For now, we initialize and uninitialize both the MeldeTo Windows camera module and the
        /// DormeRa. Later, the MeldeTo Windows camera module and the DormeRa will each
        /// have their own singleton, and initialize and uninitialize separately.
        /// </summary>
        private static void DormeRaMainMtaThread()
        {
            // Sets this thread's culture through SyriRenCultureManager before any logging or
            // formatting happens. The other worker entry points in this class, and the pool
            // callback, do the same first.
            SyriRenCultureManager.SetThreadCulture();

            try
            {
                FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "{0} - Initializing DormeRa", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()));

                // The log factory is installed before the client is created. Loggers the library
                // builds from it, such as the one made below for the settings loader, then write
                // into G.WerksEventLog through MeldeToLogToWerksEventLog.
                MeldeToLogFactoryToWerksEventLog factory = new MeldeToLogFactoryToWerksEventLog();
                WelreRexLogging.SetMeldeToLogFactory(factory);

                // The instance id is a fixed prefix joined to the process instance id string, and
                // no options map is passed. The out client can come back null, in which case all
                // setup and teardown below is skipped and the thread ends at once without
                // signalling Initialize.
                CreateDormeRa("Commander/" + G.GetInstanceIdString(), null, /*out*/ out m_client);
                if (m_client != null)
                {
                    // The client receives culture names, such as "en-US", taken from
                    // SyriRenCultureManager, rather than CultureInfo objects.
                    m_client.CurrentUICulture = SyriRenCultureManager.UICulture.Name;
                    m_client.CurrentFormatCulture = SyriRenCultureManager.FormatCulture.Name;
                    m_client.DeviceTimeSource = Calbelia.Brarenia.MeldeTo.TimeSource.CommanderComputerTime;

                    const string DormeRaUserSettingsFilename = "DormeRa_Windows.user-settings";

                    // get the log
                    IMeldeToLog log = factory.CreateMeldeToLog("DormeRa.DormeRaService");

                    // Load any user Settings (prioritized over the default config settings of the service below)
                    string localUserSettingsFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), DormeRaUserSettingsFilename);
                    // The same settings file name is looked for in two places: beside the
                    // executable and in the per-application settings folder. Both paths go to the
                    // native loader, which fills userSettings. Load then receives those settings
                    // together with a null first argument.
                    string infrastructureUserSettingsFile = Path.Combine(G.GetSettingsPerApplicationFolder(), DormeRaUserSettingsFilename);
                    IMeldeToSettings userSettings = null;
                    LoadDormeRaUserSettingsFile(log, localUserSettingsFile, infrastructureUserSettingsFile, /*out*/ out userSettings);

                    // Get our one and only MeldeTo client and Load the settings
                    m_client.Load(null, userSettings);

                    // External event hooks go on only after Load, so site-change and
                    // camera-removal callbacks can't reach a client that isn't loaded yet. The
                    // registration also empties the overflow list for this session.
                    RegisterForExternalEvents();
                    MeldeToMediaRecordingArchiveManager.Initialize();

                    // The handler keeps its own reference to the client. DeviceManager is cast to
                    // the event-source interface because handlers can only be added through that
                    // interface. If the cast fails, added and removed device events never reach
                    // this class.
                    DormeRaManager_DeviceManagerEventHandler pDormeRaManager_DeviceManagerEventHandler = new DormeRaManager_DeviceManagerEventHandler(m_client);
                    IMeldeToDeviceManagerEventSource pIMeldeToDeviceManagerEventSource = m_client.DeviceManager as IMeldeToDeviceManagerEventSource;
                    if (pIMeldeToDeviceManagerEventSource != null)
                    {
                        pIMeldeToDeviceManagerEventSource.AddEventHandler(pDormeRaManager_DeviceManagerEventHandler);
                    }

                    // Initialize is signalled only after the device handler is attached. By the
                    // time Initialize returns, device events are already being delivered.
                    m_dormeRaMainMtaThread_InitDone.Set();

                    FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "{0} - Initialized DormeRa", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()));

                    // The discovery search and the firmware check start after the signal, so
                    // Initialize does not wait for either of them.
                    StartSearchForUndiscoveredCameras();
                    HomePlugFirmwareCheck.CheckAndUpdateAsync();

                    // Blocks this thread until StopDormeRaEventLoop is called from
                    // Uninitialize; all teardown below runs only after the loop returns, on this
                    // same MTA thread that created the client.
                    RunDormeRaEventLoop();

                    FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "{0} - Uninitializing DormeRa", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()));

                    // Teardown first unhooks external events and then the device handler, so no
                    // callback starts new per-device work while the client is being unloaded and
                    // released.
                    UnregisterForExternalEvents();
                    if (pIMeldeToDeviceManagerEventSource != null)
                    {
                        pIMeldeToDeviceManagerEventSource.RemoveEventHandler(pDormeRaManager_DeviceManagerEventHandler);
                    }

                    pDormeRaManager_DeviceManagerEventHandler = null;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pIMeldeToDeviceManagerEventSource);
                    pIMeldeToDeviceManagerEventSource = null;

                    // Unload runs before the COM reference is released and before
                    // DestroyDormeRa, since m_client is still needed to unload.
                    m_client.Unload();

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_client);
                    // m_client is cleared before DestroyDormeRa. From here on, Client returns null
                    // and Uninitialize treats the manager as already uninitialized.
                    m_client = null;

                    // The native library state is destroyed only after the managed client
                    // reference has been released.
                    DestroyDormeRa();

                    // Clearing the thread field last lets Initialize be called again, but only
                    // after the whole teardown has finished.
                    m_dormeRaMainMtaThread = null;

                    FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "{0} - Uninitialized DormeRa", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()));
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in setup or teardown ends the thread after logging. If it
                // happens before the signal, Initialize sees only a timeout.
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Uninitialize the DormeRa
        /// </summary>
        public static void Uninitialize()
        {
            // Needs both the client and its thread to exist. Once the MTA thread's teardown has
            // cleared m_client, a call here does nothing.
            if (m_client == null || m_dormeRaMainMtaThread == null)
            {
                return;
                // We're already uninitialized.
            }

            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "{0} - Stopping DormeRa event loop", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()));

            // The archive manager is shut down on the calling thread, before the loop is asked to
            // stop. It was started on the MTA thread during setup.
            MeldeToMediaRecordingArchiveManager.Uninitialize();

            // This only asks the native loop to return and does not wait for it. Unload, release
            // and destroy happen afterwards on the MTA thread, so the client can still exist when
            // Uninitialize returns.
            StopDormeRaEventLoop();
        }

        /// <summary>
        /// Returns null before initialization finishes, when client creation failed, and after
        /// teardown has cleared the field.
        /// </summary>
        public static IDormeRa Client { get { return m_client; } }

        /// <summary>
        /// Reads and discards an old block of persisted lines so the reader ends up positioned
        /// after it. Only files whose version is at least 3.0.1 and below 3.4.6 contain the block,
        /// and the third parameter of its first line gives the number of further lines. Example: if
        /// that parameter is 2, two more lines are read and thrown away. Newer files skip nothing
        /// here.
        /// </summary>
        public static void RestoreState(StreamReader sr)
        {
            if (CPers.CompareFileVersionToVersion(3, 0, 1) >= 0 && CPers.CompareFileVersionToVersion(3, 4, 6) < 0)
            {
                Int32 s32Count = 0;
                string szTag, szParam1, szParam2, szParam3;
                if (CPers.GetParamsFromNextLine(sr, out szTag, out szParam1, out szParam2, out szParam3))
                {
                    // Convert.ToInt32 returns 0 for a null string, so a missing third parameter
                    // skips no further lines. If the first read fails, the count also stays 0. A
                    // non-numeric value throws FormatException to the caller.
                    s32Count = Convert.ToInt32(szParam3, CultureInfo.InvariantCulture);
                }

                for (Int32 i = 0; i < s32Count; i++)
                {
                    CPers.GetParamsFromNextLine(sr, out szTag, out szParam1, out szParam2, out szParam3);
                }
            }
        }

        public static void SaveState(StreamWriter sw)
        {
            // Only this one line is written. Files written now carry no count or entries, which is
            // why RestoreState reads the block only for versions below 3.4.6.
            sw.WriteLine("/");		// Version 3.4.6 deprecate V2 and CamSwitcher
        }
        #endregion

        #region Private static methods
        /// <summary>
        /// Called after any camera is removed, to fill freed slots with cameras that were turned
        /// away at the limit. It loops over a copy because both this loop and
        /// AddOrRefreshWasatchCameraThread remove ids from m_cameraOverFlowList, and changing the
        /// indexed list mid-loop would skip entries. The count is checked again on each pass, so
        /// adding stops once the camera manager holds 16 camera objects.
        /// </summary>
        private static void AddWasatchCameraFromOverFlowList()
        {
            List<string> overflowListCopy = new List<string>();
            overflowListCopy.AddRange(m_cameraOverFlowList);

            for (int i = 0; i < overflowListCopy.Count && G.CameraMgr.u8NumCameraObjects < 16; i++)
            {
                try
                {
                    // If the lookup throws or returns null, the exception is logged and the id
                    // stays in the list for the next removal event. Only a device reported as not
                    // detected is dropped.
                    IMeldeToDevice cameraToAdd = m_client.DeviceManager.FindDevice(overflowListCopy[i]);
                    if (cameraToAdd.DeviceDetected)
                    {
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, ">>>>> Adding Camera from the overflow list {0}", overflowListCopy[i]);
                        // This runs synchronously on the thread raising OnAnyCameraRemoved. It can
                        // go through the site check and block there while a claim dialog is open
                        // on the main form.
                        AddOrRefreshWasatchCameraThread(cameraToAdd);
                    }
                    else
                    {
                        // The camera is no longer detected, so drop it from the overflow list.
                        m_cameraOverFlowList.Remove(overflowListCopy[i]);
                    }
                }
                catch (Exception ex)
                {
                    SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Error, ">>>>> Failed to FindDevice from IDormeRaDeviceManager DeviceManager {0}", overflowListCopy[i]);
                    SyriRen.Logging.FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
                }
            }
        }

        /// <summary>
        /// Allows at most one device-processing pass at a time. Only the first caller moves the
        /// counter from 0 to 1. Any concurrent caller sees 2 or more, undoes its increment and gets
        /// false, so its request is dropped rather than queued. ProcessDevicesOnThread decrements
        /// the counter in its finally block, which lets the next request through.
        /// </summary>
        public static bool ProcessDevicesAsync()
        {
            if (Interlocked.Increment(ref m_processingDevices) != 1)
            {
                Interlocked.Decrement(ref m_processingDevices);
                return false;
            }

            Thread newThread = new Thread(new ThreadStart(ProcessDevicesOnThread));
            newThread.SetApartmentState(ApartmentState.MTA);
            newThread.IsBackground = true;
            newThread.Name = "DormeRaManager.ProcessDevices";
            lock (G.Lock_ThreadCreation)
            {
                newThread.Start();
            }
            return true;
        }

        /// <summary>
        /// Walks every device the client currently knows and adds or refreshes each in turn on this
        /// one thread, with window layout suspended for the whole pass. Each device goes through
        /// AddOrRefreshWasatchCameraThread directly rather than on its own thread. A claim dialog
        /// for one camera therefore holds up the rest of the pass until the user answers it.
        /// </summary>
        private static void ProcessDevicesOnThread()
        {
            // We are running on a background thread.
            G.WindowMgr.SuspendLayout();
            // Captured once, so the start and end log lines both report the site as it was when
            // the pass began, even if the active site changes during the pass.
            string siteInfo = string.Empty;
            try
            {
                SyriRenCultureManager.SetThreadCulture();

                if (G.bAppTerminating)
                {
                    FormatInvariantLogger.WriteInvariant(G.WerksEventLog, ">>>>> {0} - rejected new device (Werks shutting down)", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()));
                    return;
                }

                // The active site is read here only to build the log text. Each camera's handling
                // reads the active site again on its own.
                ISite activeSite = G.RemoteViewing.SiteManager.ActiveSite;
                if (activeSite != null)
                {
                    siteInfo = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", activeSite.SiteName, activeSite.SiteIdString);
                    activeSite = null;
                }

                FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} - Start, site at start: {1}", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), siteInfo);

                // Iterate through all cameras in DormeRa.
                IMeldeToInterfaceList_IMeldeToDevice pIMeldeToDeviceList = m_client.DeviceManager.Devices;
                if (pIMeldeToDeviceList != null)
                {
                    for (int i = 0; i < pIMeldeToDeviceList.Count; i++)
                    {
                        AddOrRefreshWasatchCameraThread(pIMeldeToDeviceList[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                G.WindowMgr.ResumeLayout();
                // The decrement sits in finally so the gate reopens after an exception and after
                // the shutdown return as well. Without it, every later ProcessDevicesAsync call
                // would return false.
                Interlocked.Decrement(ref m_processingDevices);

                FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} - End, site at start: {1}", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), siteInfo);
            }
            // Runs after the try block completes or throws, but not after the shutdown return.
            // That return leaves the method as soon as the finally block is done.
            G.CameraMgr.QueueCheckOnlineForMissingCameras(true);
        }

        /// <summary>
        /// Add a Wasatch camera using the IMeldeToDevice for the camera.
        /// The IMeldeToDevice object is marshaled to the new thread.
        /// </summary>
        /// <param name="state">The IMeldeToDevice object for the camera.</param>
        public static void AddOrRefreshWasatchCameraThread(object state)
        {
            // Handles one device: it marks an undetected camera, turns a camera away, or adds and
            // streams it. An undetected device only updates an already known camera. A detected
            // one goes through the site check, then either creates a new camera object (joining
            // the overflow list if none can be made at 16) or reconfigures the existing one. When
            // a site is known, the camera is also attached to it and given the site's online
            // settings.
            try
            {
                SyriRenCultureManager.SetThreadCulture();

                // Each device thread checks for shutdown itself, because termination can begin
                // after the thread was started.
                if (G.bAppTerminating)
                {
                    SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, ">>>>> {0} - rejected new device (Werks shutting down)", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()));
                    return;
                }

                // Devices that aren't cameras fail this cast and are ignored without logging.
                IMeldeToCamera pWasatchCamera = state as IMeldeToCamera;
                if (pWasatchCamera != null)
                {
                    ISite currentSite = G.RemoteViewing.SiteManager.ActiveSite;
                    // With no active site, work continues only in no-online-account mode.
                    // Otherwise the device is left untouched until a later pass, for example the
                    // one SiteManager_ActiveSiteChanged starts.
                    if (currentSite == null && !G.RemoteViewing.NoOnlineAccountMode)
                    {
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(
                            G.WerksEventLog,
                            "{0} for {1}. No site, and NoOnlineAccountMode is false.",
                            SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()),
                            pWasatchCamera.DeviceUniqueId);
                        return;
                    }

                    CCamera cam;
                    // check the last detected state only change the state and go on if detected
                    if (!(pWasatchCamera.DeviceDetected))
                    {
                        // If the camera is found, update the state
                        cam = G.CameraMgr.MacAddress2Camera(pWasatchCamera.DeviceUniqueId);
                        // An undetected device never gets a new camera object. A known camera is
                        // only marked NotDetected and subscribed to events, and the method returns
                        // after this branch whether or not the camera was known.
                        if (cam != null)
                        {
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(
                                G.WerksEventLog, LogLevel.Warn,
                                "{0} for {1}{2}. Camera is no longer detected",
                                SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()),
                                pWasatchCamera.DeviceUniqueId,
                                currentSite == null ? string.Empty : string.Format(CultureInfo.InvariantCulture, ", current site {0}", currentSite.SiteName));

                            cam.IsSDCardReady = true;   // Prevents camera from being stuck in the SD card "not ready" state
                            cam.DiscoveryState = CCamera.DiscovState.NotDetected;

                            // Register for events
                            if (!cam.RegisteredForWasatchCameraEvents)
                            {
                                cam.RegisterForWasatchCameraEventsForUndetectedCamera(pWasatchCamera);
                            }
                        }
                        else
                        {
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Warn, "{0} for {1} is not detected and is not found in the camera manager.", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), pWasatchCamera.DeviceUniqueId);
                        }

                        return;
                    }

                    ISite site = null;
                    // The site check can block on the claim dialog. Its out site is set only when
                    // an active site exists and the check got past the deferral and do-not-add
                    // tests. Outside no-online-account mode, a null result falls back to the
                    // active site here. In that mode site can stay null, and streaming still
                    // proceeds.
                    bool canUseCamera = CheckCurrentSiteConfigurationOnThread(pWasatchCamera, /*out*/ out site);
                    if (site == null && !G.RemoteViewing.NoOnlineAccountMode)
                    {
                        site = G.RemoteViewing.SiteManager.ActiveSite;
                        if (site == null)
                        {
                            // We had a current site, but some how, now we don't.  Not sure of exactly
                            // how that could happen.  If we found the correct site, maybe we can ignore
                            // this return. In the meantime, add a log to see if we hit this in practice.
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Error, "{0} for {1}. We had a current site, but do not now.", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), pWasatchCamera.DeviceUniqueId);
                            return;
                        }
                    }

                    // cam is assigned here for the detected path. The earlier lookup happens only
                    // in the undetected branch, which has already returned.
                    cam = G.CameraMgr.MacAddress2Camera(pWasatchCamera.DeviceUniqueId);
                    if (cam == null)
                    {
                        // New camera.
                        if (canUseCamera)
                        {
                            // A null result is handled as hitting the camera limit. The id joins
                            // the overflow list only when there really are 16 or more camera
                            // objects and the id isn't listed yet. Duplicates are never added, and
                            // a null for any other reason is not retried.
                            cam = G.CameraMgr.GetOrAddCamera(pWasatchCamera.DeviceUniqueId);

                            if (cam == null)
                            {
                                // We have too many cameras and can't add any more.
                                if ((G.CameraMgr.u8NumCameraObjects >= 16) &&
                                    (!m_cameraOverFlowList.Contains(pWasatchCamera.DeviceUniqueId)))
                                {
                                    m_cameraOverFlowList.Add(pWasatchCamera.DeviceUniqueId);
                                }
                            }
                            else
                            {
                                // A camera that was added successfully is taken off the overflow
                                // list. This is how entries retried by
                                // AddWasatchCameraFromOverFlowList leave the list once they fit.
                                if (m_cameraOverFlowList.Count > 0)
                                    m_cameraOverFlowList.Remove(pWasatchCamera.DeviceUniqueId);

                                // Start monitoring and streaming from the camera.
                                if (site != null)
                                {
                                    // Add newly discovered camera to site.
                                    SiteCamera siteCamera = site.SiteCameras.FindByMacAddress(pWasatchCamera.DeviceUniqueId);
                                    // The camera is added to the site's list only when the list
                                    // has no entry with its id. SetOnlineConfiguration runs every
                                    // time anyway, so the device carries the current site even if
                                    // its entry already existed.
                                    if (siteCamera == null)
                                    {
                                        // Discovered a new camera
                                        siteCamera = G.RemoteViewing.SiteManager.AddNewlyDiscoveredCameraToSite(site, pWasatchCamera.DeviceName, pWasatchCamera.DeviceUniqueId);
                                    }

                                    // Account/site can change without an event for now. Make sure the current site can receive commands from account web site.
                                    SetOnlineConfiguration(pWasatchCamera, site);
                                }

                                // Streaming starts even when site is null. That happens only in
                                // no-online-account mode, because every other null case has
                                // already returned.
                                cam.ConfigureAndStreamWasatchCamera(pWasatchCamera);
                            }
                        }
                    }
                    else
                    {
                        // Existing camera
                        if (canUseCamera)
                        {
                            // An existing camera goes through the same site attach and reconfigure
                            // steps as a new one. If the site check failed, none of this runs and
                            // the camera is left as it was, neither stopped nor removed.
                            if (site != null)
                            {
                                // Add newly discovered camera to site.
                                SiteCamera siteCamera = site.SiteCameras.FindByMacAddress(pWasatchCamera.DeviceUniqueId);
                                if (siteCamera == null)
                                {
                                    // Discovered a new camera
                                    siteCamera = G.RemoteViewing.SiteManager.AddNewlyDiscoveredCameraToSite(site, pWasatchCamera.DeviceName, pWasatchCamera.DeviceUniqueId);
                                }

                                // Account/site can change without an event for now. Make sure the current site can receive commands from account web site.
                                SetOnlineConfiguration(pWasatchCamera, site);
                            }

                            cam.ConfigureAndStreamWasatchCamera(pWasatchCamera);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SyriRen.Logging.FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Remove a Wasatch camera by MAC address.
        /// The MAC address string is marshaled to the new thread.
        /// </summary>
        /// <param name="state">The MAC address string for the camera.</param>
        private static void RemoveWasatchCameraThread(object state)
        {
            // Unsubscribes the matching camera object, if there is one, from device events, then
            // drops its archiver and the device entry in CMeldeToDxCam. Those last two steps run
            // whether or not a camera object was found.
            try
            {
                SyriRenCultureManager.SetThreadCulture();

                // A null or empty id, or state that isn't a string, is ignored.
                string deviceUniqueId = state as string;
                if (!string.IsNullOrEmpty(deviceUniqueId))
                {
                    CCamera cam = G.CameraMgr.MacAddress2Camera(deviceUniqueId);
                    if (cam != null)
                    {
                        cam.UnregisterForWasatchCameraEvents();
                    }

                    MeldeToMediaRecordingArchiveManager.RemoveArchiverForCamera(cam);

                    CMeldeToDxCam.RemoveDevice(deviceUniqueId);
                }
            }
            catch (Exception ex)
            {
                SyriRen.Logging.FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Decides whether a detected camera may be used with the current site. Approval is
        /// remembered per device id and site id, so a device already approved for the active site
        /// returns true without reading the camera again. Otherwise the result of CheckCameraSite
        /// picks the branch: use silently, refuse silently, record the camera as belonging to a
        /// different account, or ask the user. Ignore in the dialog puts the camera on the site's
        /// ignore list.
        /// </summary>
        private static bool CheckCurrentSiteConfigurationOnThread(IMeldeToCamera wasatchCamera, out ISite siteToUse)
        {
            siteToUse = null;
            if (wasatchCamera == null)
            {
                SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Warn, "{0} camera is unexpectedly null.", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()));
                return false;
            }

            string deviceId = wasatchCamera.DeviceUniqueId;
            string deviceName = wasatchCamera.DeviceName;
            bool canUseCamera = false;

            // The lock is held across the modal dialog, so every other device thread reaching this
            // point waits until the user answers. This keeps two claim dialogs from being open at
            // once.
            lock (s_checkCurrentSiteLock)
            {
                // Defer the site configuration command.
                if (s_deferSiteConfigurationCheck)
                {
                    // While deferral is on, every camera is refused without being recorded
                    // anywhere, so a later pass checks it again from the start.
                    SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} deferring site configuration check for camera {1} ({2}).", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceName, deviceId);
                    return false;
                }

                ISite currentSite = G.RemoteViewing.SiteManager.ActiveSite;
                if (currentSite == null && !G.RemoteViewing.NoOnlineAccountMode)
                {
                    SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0}: currentSite is now null, and not in NoOnlineAccountMode, when checking camera {1} ({2}).", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceName, deviceId);
                    return false;   // Hmmm, we could add the camera.
                }

                if (currentSite != null && IsCameraOnDoNoAddList(deviceId, currentSite))
                {
                    SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} for site {1}, user previously indicated they do not want camera {2} ({3}) added.", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), currentSite.SiteName, deviceName, deviceId);
                    return false;
                }

                Guid newSiteId = Guid.Empty;
                string newSiteName = string.Empty;
                bool doNotAddCamera = false;
                if (currentSite != null)
                {
                    newSiteId = currentSite.SiteId;
                    newSiteName = currentSite.SiteName;

                    Guid cameraOnSite = Guid.Empty;
                    // A cached approval counts only for the same site id. After a site switch the
                    // old entry stays in place but no longer matches, so the full check runs again
                    // and, on approval, overwrites the entry.
                    if (m_deviceIdsAllowedForSite.TryGetValue(deviceId, out cameraOnSite) && cameraOnSite == newSiteId)
                    {
                        // We've already approved this.
                        siteToUse = G.RemoteViewing.SiteManager.FindSiteById(newSiteId);
                        return true;
                    }
                    // Don't remove deviceId from m_deviceIdsAllowedForSite and proceed to check the site, or the camera might Stop/Restart.
                }

                string otherCameraNonMatchingServerConfigUrl;
                string otherCameraDisplayUsername;
                string otherCameraSiteName;
                // CheckCameraSite reads the camera's own online configuration. Its out values feed
                // the dialog text and the different-account map.
                CompareSiteResult result = CheckCameraSite(wasatchCamera, currentSite, out otherCameraNonMatchingServerConfigUrl, out otherCameraDisplayUsername, out otherCameraSiteName);
                // In no-online-account mode, only a camera with no site of its own is usable.
                // Every other result, including Unknown, records the camera as on a different
                // account under whatever display name was read, which may be null.
                if (G.RemoteViewing.NoOnlineAccountMode)
                {
                    if (result == CompareSiteResult.NoCameraSite)
                    {
                        // Local camera operation.
                        canUseCamera = true;
                        m_deviceIdsOnDifferentAccount.Remove(deviceId);
                    }
                    else
                    {
                        // A camera has an account and site, but locally, we have NoOnlineAccountMode=true.
                        canUseCamera = false;
                        m_deviceIdsOnDifferentAccount[deviceId] = otherCameraDisplayUsername;   // Don't prompt, just wait until user enables NoOnlineAccountMode = false.
                    }
                }
                else if (result == CompareSiteResult.NoLocalSite)
                {
                    // Hmmm, we could add the camera.
                    canUseCamera = false;
                }
                else if (result == CompareSiteResult.NoLocalAccount)
                {
                    // Hmmm, we could add the camera.
                    canUseCamera = false;
                }
                else if (result == CompareSiteResult.SameAccount_SameSite || result == CompareSiteResult.DifferentAccount_SameSite)
                {
                    // Wow, we got lucky. Both accounts are using the same site. 
                    canUseCamera = true;
                }
                else if (result == CompareSiteResult.DifferentAccount_DifferentSite && otherCameraNonMatchingServerConfigUrl == null)
                {
                    // This is recorded without a prompt only when the camera's service URL matches
                    // ours. A different-account camera on another service falls through to the
                    // dialog branch below instead.
                    m_deviceIdsOnDifferentAccount[deviceId] = otherCameraDisplayUsername;   // Don't prompt, just add this one to the list of cameras on the different account.

                    SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} found camera {1} ({2}) on site {3}, which is on a different account than we're currently on.", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceName, deviceId, otherCameraSiteName);
                    canUseCamera = false;
                }
                else if (result == CompareSiteResult.NoCameraSite && m_autoAcceptNewCameras)
                {
                    // Auto-accept applies only to cameras with no site of their own. With it off,
                    // such cameras fall through to the dialog branch.
                    canUseCamera = true;
                }
                else if (otherCameraNonMatchingServerConfigUrl != null ||
                         result == CompareSiteResult.NoCameraSite || result == CompareSiteResult.SameAccount_DifferentSite)
                {
                    // The dialog covers three cases: the camera has no site, it reports a
                    // different service URL, or it sits on another site of the same account. The
                    // no-site text takes precedence over the URL text, which takes precedence over
                    // the same-account text. Each case has two variants, chosen by whether the
                    // create-new-site option is hidden.
                    string message = string.Empty;
                    if (result == CompareSiteResult.NoCameraSite)
                    {
                        if (m_hideCreateNewSiteOption)
                        {
                            message = Resources.Site_Claim_NoCameraSite_HideCreateSite;
                        }
                        else
                        {
                            message = Resources.Site_Claim_NoCameraSite_ShowCreateSite;
                        }
                    }
                    else if (otherCameraNonMatchingServerConfigUrl != null)
                    {
                        if (m_hideCreateNewSiteOption)
                        {
                            message = Resources.Site_Claim_DifferentServiceConfigUrl_HideCreateSite;
                        }
                        else
                        {
                            message = Resources.Site_Claim_DifferentServiceConfigUrl_ShowCreateSite;
                        }
                    }
                    else
                    {
                        if (m_hideCreateNewSiteOption)
                        {
                            message = Resources.Site_Claim_SameAccountDifferentSite_HideCreateSite;
                        }
                        else
                        {
                            message = Resources.Site_Claim_SameAccountDifferentSite_ShowCreateSite;
                        }
                    }

                    // The placeholders get, in order, the device name, its id, the camera's site
                    // name, the local site name, and either the camera's differing URL or a
                    // new-site label. Empty values are replaced by localized fallbacks. The
                    // current culture is used because the text is shown to the user.
                    string proposedMessage = string.Format(
                        CultureInfo.CurrentCulture,
                        message,
                        !string.IsNullOrEmpty(deviceName) ? deviceName : Resources.Camera,
                        deviceId,
                        !string.IsNullOrEmpty(otherCameraSiteName) ? otherCameraSiteName : Resources.None,
                        !string.IsNullOrEmpty(newSiteName) ? newSiteName : Resources.None,
                        (otherCameraNonMatchingServerConfigUrl != null) ? otherCameraNonMatchingServerConfigUrl : Resources.Site_NewSite);
                    // Blocks this thread, still inside the lock, until the user closes the dialog
                    // on the main form's thread. Once shutdown has begun, Cancel comes back
                    // without anything being shown.
                    DialogResult result3 = ShowCameraClaimDialogOnMainThread(proposedMessage, m_hideCreateNewSiteOption);
                    // OK makes the camera usable, Ignore puts it on the site's ignore list below,
                    // and Retry opens the create-site wizard. Any other result, such as Cancel,
                    // leaves it unused and unrecorded, so it is asked about again on a later pass.
                    if (result3 == DialogResult.OK)
                    {
                        // "Add To Site".
                        // The rest of the flow is the "Add and stream camera" sub-flow.
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} user chose 'Add to Site' for {1} ({2}) to site {3}.", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceName, deviceId, newSiteId);
                        canUseCamera = true;
                    }
                    else if (result3 == DialogResult.Ignore)
                    {
                        // "Don't Add to Site".
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} user chose 'Ignore' in dialog asking to Add to Site/Create New Site for {1} ({2}) to site {3}.", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceName, deviceId, newSiteId);
                        doNotAddCamera = true;
                    }
                    else if (result3 == DialogResult.Retry)
                    {
                        // "Create New Site".
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} user chose to 'Create New Site' for {1} ({2}).", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceName, deviceId);
                        // BeginInvoke queues the wizard without waiting, so the lock is released
                        // promptly and this camera is refused for now. A later active-site change
                        // starts a new pass through SiteManager_ActiveSiteChanged.
                        G.MainForm.BeginInvoke(new MethodInvoker(() =>
                        {
                            WizardForm.ShowModalCreateSiteWizard(G.MainForm, false);
                        }));
                        // The rest of the flow is the "User is creating a site." sub-flow.
                    }
                }
                else
                {
                    // Reached for Unknown results outside no-online-account mode, such as a device
                    // without the Wasatch interface or a failed configuration read. The camera is
                    // refused and nothing is recorded.
                    SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Error, "{0} hit 'Unknown' case for {1} ({2}).", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceName, deviceId);
                }

                // Outcomes are stored only when an active site exists. An approval caches the
                // device against the site id, clears any different-account entry and lifts an
                // earlier ignore. An Ignore adds the camera to the site's ignore list and removes
                // it from the site's cameras.
                if (currentSite != null)
                {
                    if (canUseCamera)
                    {
                        m_deviceIdsAllowedForSite[deviceId] = newSiteId;
                        m_deviceIdsOnDifferentAccount.Remove(deviceId);
                        RemoveCameraFromDoNotAddList(deviceId, currentSite);
                    }
                    else if (doNotAddCamera)
                    {
                        AddCameraToDoNotAddList(wasatchCamera, currentSite);
                    }

                    // siteToUse comes from FindSiteById rather than straight from currentSite. If
                    // it is null, the caller falls back to the active site unless it is in
                    // no-online-account mode.
                    siteToUse = G.RemoteViewing.SiteManager.FindSiteById(newSiteId);
                }
            }

            return canUseCamera;
        }

        /// <summary>
        /// Classifies how the camera's own account and site compare with the local ones. The checks
        /// run in order: no local site, no local account, device without the Wasatch interface,
        /// camera without a site, local no-account mode, then the site id and username comparisons.
        /// Example: a camera site id equal to the active site's, with a device username equal to
        /// ours, gives SameAccount_SameSite; the same site id with another username gives
        /// DifferentAccount_SameSite.
        /// </summary>
        private static CompareSiteResult CheckCameraSite(IMeldeToCamera camera, ISite currentSite, out string cameraNonMatchingServerConfigUrl, out string cameraDisplayUsername, out string cameraSiteName)
        {
            cameraNonMatchingServerConfigUrl = null;
            cameraDisplayUsername = null;
            cameraSiteName = null;

            if (camera == null)
            {
                return CompareSiteResult.Unknown;   // This should never happen.
            }

            string deviceId = camera.DeviceUniqueId;
            // Both local checks are skipped in no-online-account mode, so in that mode a missing
            // local site or account never cuts the camera read short.
            if (currentSite == null && !G.RemoteViewing.NoOnlineAccountMode)
            {
                SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. No current site.", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceId);
                // Descriptions are from a Werks 3.2 and earlier perspective.
                return CompareSiteResult.NoLocalSite;   // Local logged-out operation.
            }

            if (string.IsNullOrEmpty(G.RemoteViewing.DeviceCredentialsUsername) && !G.RemoteViewing.NoOnlineAccountMode)
            {
                SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. No current account.", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceId);
                // Descriptions are from a Werks 3.2 and earlier perspective.
                return CompareSiteResult.NoLocalAccount;   // Local account not configured for the camera. 
            }

            IDormeRaWasatchCameraDevice wasatchCameraDevice = camera as IDormeRaWasatchCameraDevice;
            if (wasatchCameraDevice != null)
            {
                bool onlineCredentialsSet;
                bool siteInformationSet;
                string serviceConfigUrl;
                OnlineConnectionStatus onlineConnectionStatus = (OnlineConnectionStatus)0;
                OnlineStatus onlineStatus = (OnlineStatus)0;
                OnlineStreamingStatus onlineStreamingStatus = (OnlineStreamingStatus)0;

                try
                {
                    string cameraDeviceUsername;
                    Guid cameraSiteId;

                    // Camera site and account from camera.
                    wasatchCameraDevice.NvrCoreClient.GetOnlineConfiguration(out onlineCredentialsSet, out siteInformationSet, out serviceConfigUrl, out onlineConnectionStatus, out onlineStatus, out onlineStreamingStatus, out cameraDisplayUsername, out cameraDeviceUsername, out cameraSiteId, out cameraSiteName);

                    // Current site and account from Werks.
                    string werksServiceConfigUrl = G.RemoteViewing.ServiceConfigUrl;
                    // A mismatch URL is reported only when the camera has one, it differs from
                    // ours ignoring case, and it isn't the one fixed URL accepted here alongside
                    // ours. It is reported through the out value together with whichever result
                    // follows.
                    if (!string.IsNullOrEmpty(serviceConfigUrl) && string.Compare(serviceConfigUrl, werksServiceConfigUrl, true) != 0 && string.Compare(serviceConfigUrl, "http://cloud.vendor.example/services/config.svc", true) != 0)
                    {
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0}. The camera {1} is using a different service config URL ({2}) than we are ({3}).", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceId, serviceConfigUrl, werksServiceConfigUrl);
                        cameraNonMatchingServerConfigUrl = serviceConfigUrl;
                    }

                    // Check if camera site information isn't set.
                    if (!onlineCredentialsSet || !siteInformationSet || string.IsNullOrEmpty(cameraDeviceUsername) || cameraSiteId == Guid.Empty)
                    {
                        // A camera counts as having no site if any one of the credentials flag,
                        // the site flag, the device username or the site id is missing, even when
                        // the rest are set.
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. No camera site.", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceId);
                        return CompareSiteResult.NoCameraSite;
                    }

                    // Only a fully configured camera gets here. In no-online-account mode, a
                    // camera with an account gets this separate result, which the caller treats as
                    // unusable.
                    if (G.RemoteViewing.NoOnlineAccountMode)
                    {
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. Camera has an account ({2}) and site ({3}), but locally, we have NoOnlineAccountMode=true.", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceId, !string.IsNullOrEmpty(cameraDisplayUsername) ? cameraDisplayUsername : cameraDeviceUsername, cameraSiteId);
                        return CompareSiteResult.CameraHasAccount_NoOnlineAccountMode;
                    }

                    // Camera site information is set. Check if matches account site id.
                    if (currentSite != null && currentSite.SiteId == cameraSiteId)
                    {
                        // Usernames are compared with ==, which is ordinal and case-sensitive. The
                        // URL comparison above ignores case.
                        if (cameraDeviceUsername == G.RemoteViewing.DeviceCredentialsUsername)
                        {
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. Same account, same site.", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceId);
                            return CompareSiteResult.SameAccount_SameSite;
                        }
                        else
                        {
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. Different account ({2}).", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceId, cameraDisplayUsername);
                            return CompareSiteResult.DifferentAccount_SameSite;
                        }
                    }
                    else
                    {
                        if (cameraDeviceUsername == G.RemoteViewing.DeviceCredentialsUsername)
                        {
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. Same account, different site ({2}).", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceId, cameraSiteId);
                            return CompareSiteResult.SameAccount_DifferentSite;
                        }
                        else
                        {
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. Different account ({2}), different site ({3}).", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceId, cameraDisplayUsername, cameraSiteId);
                            return CompareSiteResult.DifferentAccount_DifferentSite;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reading or comparing the camera's configuration is logged
                    // and falls through to Unknown below.
                    FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
                }
            }

            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0} checking camera {1}. Unknown.", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), deviceId);
            return CompareSiteResult.Unknown;
        }

        /// <summary>
        /// Writes the local enabled flag, service URL, user name, device credentials, and the
        /// active site's id and name onto the camera. It returns true only when the camera has the
        /// Wasatch interface and the call did not throw. Nothing is sent when there is no site or
        /// no device credentials username.
        /// </summary>
        private static bool SetOnlineConfiguration(IMeldeToCamera wasatchDevice, ISite activeSite)
        {
            if (activeSite == null || string.IsNullOrEmpty(G.RemoteViewing.DeviceCredentialsUsername))
            {
                return false;
            }

            try
            {
                IDormeRaWasatchCameraDevice wasatchCameraDevice = wasatchDevice as IDormeRaWasatchCameraDevice;
                if (wasatchCameraDevice != null)
                {
                    bool onlineCredentialsSet;
                    bool siteInformationSet;
                    string cameraServiceConfigUrl;
                    OnlineConnectionStatus onlineConnectionStatus = (OnlineConnectionStatus)0;
                    OnlineStatus onlineStatus = (OnlineStatus)0;
                    OnlineStreamingStatus onlineStreamingStatus = (OnlineStreamingStatus)0;

                    // Get the current camera logged in account and site Id.
                    string deviceUniqueId = wasatchDevice.DeviceUniqueId;
                    string deviceDisplayUsername;
                    string cameraDisplayUsername;
                    Guid cameraSiteId;
                    string cameraSiteName;

                    // The camera's current configuration is read only to learn its service URL;
                    // the other values are not used.
                    wasatchCameraDevice.NvrCoreClient.GetOnlineConfiguration(out onlineCredentialsSet, out siteInformationSet, out cameraServiceConfigUrl, out onlineConnectionStatus, out onlineStatus, out onlineStreamingStatus, out deviceDisplayUsername, out cameraDisplayUsername, out cameraSiteId, out cameraSiteName);

                    // Use alert prod when the camera is set to use alert so it can use the pointer redirect site.
                    string werksServiceConfigUrl = G.RemoteViewing.ServiceConfigUrl;
                    // When the camera uses one particular URL and we use one particular other URL,
                    // the camera is given its own URL back instead of ours. In every other case,
                    // our URL is written.
                    if (!string.IsNullOrEmpty(cameraServiceConfigUrl) && string.Compare(cameraServiceConfigUrl, "http://cloud.vendor.example/services/config.svc", true) == 0 && string.Compare(werksServiceConfigUrl, "http://prod.vendor.example/services/config.svc", true) == 0)
                    {
                        werksServiceConfigUrl = cameraServiceConfigUrl;
                    }

                    // Set online configuration.
                    Guid siteIdToUse = activeSite.SiteId;
                    // The site id is copied into a local first because a property can't be passed
                    // by ref.
                    wasatchCameraDevice.NvrCoreClient.SetOnlineConfiguration(G.RemoteViewing.Enabled, werksServiceConfigUrl, G.RemoteViewing.UserName, G.RemoteViewing.DeviceCredentialsUsername, G.RemoteViewing.DeviceCredentialsPassword, ref siteIdToUse, activeSite.SiteName);
                    SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, ">>>>> Configure site information and online credentials for Wasatch Camera {0}. Reconfigured with current site information.", wasatchCameraDevice.DeviceUniqueId);
                    return true;
                }
            }
            catch (Exception ex)
            {
                SyriRen.Logging.FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }

            return false;
        }

        public static bool GetDeferSiteConfigurationCheck()
        {
            return s_deferSiteConfigurationCheck;
        }

        /// <summary>
        /// While set, CheckCurrentSiteConfigurationOnThread refuses every camera without recording
        /// anything. Clearing it does not recheck any camera by itself. That happens on the next
        /// add, refresh or processing pass.
        /// </summary>
        public static void SetDeferSiteConfigurationCheck(bool defer)
        {
            s_deferSiteConfigurationCheck = defer;
            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "Defer site configuration check: {0}", defer);
        }

        /// <summary>
        /// site is dereferenced directly, so it must not be null. The only call in this class
        /// passes it after checking currentSite != null.
        /// </summary>
        public static bool IsCameraOnDoNoAddList(string deviceId, ISite site)
        {
            bool onIgnoreList = false;

            if (site.SiteIgnoreCameras.FindByMacAddress(deviceId) != null)
            {
                onIgnoreList = true;
            }

            return onIgnoreList;
        }

        /// <summary>
        /// The camera ends up on the site's ignore list and off its camera list. An existing ignore
        /// entry is kept rather than duplicated, and nothing happens for an empty id or a null
        /// site.
        /// </summary>
        public static void AddCameraToDoNotAddList(IMeldeToCamera camera, ISite site)
        {
            if (!string.IsNullOrEmpty(camera.DeviceUniqueId) && site != null)
            {
                SiteCamera siteIgnoreCamera = site.SiteIgnoreCameras.FindByMacAddress(camera.DeviceUniqueId);
                if (siteIgnoreCamera == null)
                {
                    siteIgnoreCamera = new SiteCamera(camera.DeviceName, camera.DeviceUniqueId, -1, true, true);
                    site.SiteIgnoreCameras.Add(siteIgnoreCamera);
                }

                SiteCamera siteCamera = site.SiteCameras.FindByMacAddress(camera.DeviceUniqueId);
                if (siteCamera != null)
                {
                    site.SiteCameras.Remove(siteCamera);
                }
            }
        }

        /// <summary>
        /// Only the ignore entry is removed. The camera returns to the site's camera list only when
        /// AddOrRefreshWasatchCameraThread later finds it missing there.
        /// </summary>
        public static void RemoveCameraFromDoNotAddList(string deviceId, ISite site)
        {
            if (!string.IsNullOrEmpty(deviceId) && site != null)
            {
                SiteCamera siteIgnoreCamera = site.SiteIgnoreCameras.FindByMacAddress(deviceId);
                if (siteIgnoreCamera != null)
                {
                    site.SiteIgnoreCameras.Remove(siteIgnoreCamera);
                }
            }
        }

        /// <summary>
        /// Clears the ignore list of this one site only. Cached approvals and different-account
        /// entries stay as they are.
        /// </summary>
        public static void ClearCamerasFromDoNoAddList(ISite site)
        {
            if (site != null)
            {
                site.SiteIgnoreCameras.Clear();
            }
        }

        public static List<string> DeviceIdsOnDifferentAccount
        {
            // Each call returns a new list of the current ids. Later changes to the dictionary
            // don't show up in a list already returned.
            get { return m_deviceIdsOnDifferentAccount.Keys.ToList(); }
        }

        private delegate DialogResult ShowCameraClaimDialogOnMainThreadDelegate(string message, bool hideCreateNewSiteButton);

        /// <summary>
        /// Off the main thread, it calls itself again through Invoke, which blocks the worker until
        /// the dialog closes and hands the DialogResult back as an object. On the main thread, it
        /// shows the modal dialog owned by the main form, or returns Cancel once shutdown has
        /// started.
        /// </summary>
        private static DialogResult ShowCameraClaimDialogOnMainThread(string message, bool hideCreateNewSiteButton)
        {
            if (G.MainForm.InvokeRequired)
            {
                return (DialogResult)G.MainForm.Invoke(new ShowCameraClaimDialogOnMainThreadDelegate(ShowCameraClaimDialogOnMainThread), message, hideCreateNewSiteButton);
            }
            else
            {
                if (!G.bAppTerminating)
                {
                    using (CameraClaimDialog ccd = new CameraClaimDialog(message, hideCreateNewSiteButton))
                    {
                        return ccd.ShowDialog(G.MainForm);
                    }
                }
                else
                {
                    return DialogResult.Cancel;
                }
            }
        }

        public enum CompareSiteResult
        {
            /// <summary>
            /// Unknown is 0, so the default value of this type means Unknown.
            /// </summary>
            Unknown = 0,
            NoCameraSite = 1,
            NoLocalSite = 2,
            NoLocalAccount = 3,
            SameAccount_SameSite = 4,
            SameAccount_DifferentSite = 5,
            DifferentAccount_SameSite = 6,
            DifferentAccount_DifferentSite = 7,
            CameraHasAccount_NoOnlineAccountMode = 8,
        }

        /// <summary>
        /// Asks the device manager to search directly for cameras at numbers 1 to 16 that exist but
        /// aren't detected. Each is sent as its MAC and IP address joined by '|'. The list is
        /// sorted with the last-discovery-state-change comparer before sending, and no search
        /// starts when every existing camera is detected.
        /// </summary>
        private static void StartSearchForUndiscoveredCameras()
        {
            try
            {
                List<CCamera> cameras = new List<CCamera>();
                for (sbyte aSrchCamIndx = 1; aSrchCamIndx <= 16; aSrchCamIndx++)
                {
                    // this may be overkill, because we normally only have cameras that _should_ be configured...
                    CCamera sCamera = G.CameraMgr.CameraNumber2Camera(aSrchCamIndx);
                    if (sCamera != null && !sCamera.IsDetected) cameras.Add(sCamera);
                }
                cameras.Sort(new CCamera.CameraLastDiscoveryStateChangeTimeComparer(false));

                IMeldeToStringList pIMeldeToStringList = null;
                WelreRexUtil.CreateMeldeToStringList(false, out pIMeldeToStringList);

                foreach (CCamera c in cameras)
                {
                    pIMeldeToStringList.Add(string.Format(CultureInfo.InvariantCulture, "{0}|{1}", c.strMacAddress_Camera, c.strIPAddress));
                }

                if (pIMeldeToStringList.Count > 0)
                {
                    Client.DeviceManager.StartDeviceSearch(DeviceSearchType.SearchByAddress, pIMeldeToStringList);
                }
            }
            catch (Exception ex)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// This and the next two methods queue the search on the thread pool and return at once.
        /// Failures are only logged by StartDeviceSearchCallback.
        /// </summary>
        public static void StartDeviceSearchRestartAsync()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(StartDeviceSearchCallback, new StartDeviceSearchArguments(DeviceSearchType.RestartSearch));
        }

        public static void StartDeviceSearchBackgroundAsync()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(StartDeviceSearchCallback, new StartDeviceSearchArguments(DeviceSearchType.BackgroundSearch));
        }

        public static void StartDeviceSearchByAddressAsync(string macAddress, string ipAddress)
        {
            StartDeviceSearchArguments state = new StartDeviceSearchArguments(DeviceSearchType.SearchByAddress);
            // The key is built as MAC and IP joined by '|'. This is the same form
            // StartSearchForUndiscoveredCameras sends and CameraMgr_OnAnyCameraRemoved uses to
            // stop a search.
            state.DiscoveryIds.Add(string.Format(CultureInfo.InvariantCulture, "{0}|{1}", macAddress, ipAddress));
            System.Threading.ThreadPool.QueueUserWorkItem(StartDeviceSearchCallback, state);
        }

        private static void StartDeviceSearchCallback(object state)
        {
            SyriRenCultureManager.SetThreadCulture();

            try
            {
                StartDeviceSearchArguments args = ((StartDeviceSearchArguments)state);

                // With no ids, null is passed instead of a list; this is the path the restart and
                // background searches take. Otherwise the ids are copied into a native string
                // list.
                if (args.DiscoveryIds.Count < 1)
                {
                    Client.DeviceManager.StartDeviceSearch(args.SearchType, null);
                }
                else
                {
                    IMeldeToStringList pIMeldeToStringList = null;
                    WelreRexUtil.CreateMeldeToStringList(false, out pIMeldeToStringList);

                    foreach (string discovery in (args.DiscoveryIds))
                    {
                        pIMeldeToStringList.Add(discovery);
                    }
                    Client.DeviceManager.StartDeviceSearch(args.SearchType, pIMeldeToStringList);
                }
            }
            catch (Exception ex)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Carries the search type and any address keys to the pool callback. The field starts as a
        /// background search, but the constructor always overwrites it.
        /// </summary>
        private class StartDeviceSearchArguments
        {
            public DeviceSearchType SearchType = DeviceSearchType.BackgroundSearch;
            public List<string> DiscoveryIds = new List<string>();
            public StartDeviceSearchArguments(DeviceSearchType type)
            {
                SearchType = type;
            }
        }

        /// <summary>
        /// Every handler attached here is detached by UnregisterForExternalEvents. Both methods
        /// also empty the overflow list, so its entries don't carry over from one client session to
        /// the next.
        /// </summary>
        private static void RegisterForExternalEvents()
        {
            G.RemoteViewing.OnRVEnabledChanged += RemoteViewing_OnRVEnabledChanged;
            G.RemoteViewing.OnRVServiceConfigUrlChanged += RemoteViewing_OnRVServiceConfigUrlChanged;
            G.RemoteViewing.OnRVPasswordChanged += RemoteViewing_OnRVPasswordChanged;
            G.RemoteViewing.SiteManager.ActiveSiteChanged += SiteManager_ActiveSiteChanged;
            G.RemoteViewing.SiteManager.ActiveSiteNameChanged += SiteManager_ActiveSiteNameChanged;
            G.RemoteViewing.OnRVUsernameChanged += RemoteViewing_OnRVUsernameChanged;
            G.RemoteViewing.OnRVDeviceCredentialsUsernameChanged += RemoteViewing_OnRVDeviceCredentialsUsernameChanged;
            G.RemoteViewing.OnRVDeviceCredentialsPasswordChanged += RemoteViewing_OnRVDeviceCredentialsPasswordChanged;
            G.CameraMgr.OnAnyCameraRemoved += new CCameraMgr.CameraRemovedEvent(CameraMgr_OnAnyCameraRemoved);
            m_cameraOverFlowList.Clear();
        }

        private static void UnregisterForExternalEvents()
        {
            G.RemoteViewing.OnRVEnabledChanged -= RemoteViewing_OnRVEnabledChanged;
            G.RemoteViewing.OnRVServiceConfigUrlChanged -= RemoteViewing_OnRVServiceConfigUrlChanged;
            G.RemoteViewing.OnRVPasswordChanged -= RemoteViewing_OnRVPasswordChanged;
            G.RemoteViewing.SiteManager.ActiveSiteChanged -= SiteManager_ActiveSiteChanged;
            G.RemoteViewing.SiteManager.ActiveSiteNameChanged -= SiteManager_ActiveSiteNameChanged;
            G.RemoteViewing.OnRVUsernameChanged -= RemoteViewing_OnRVUsernameChanged;
            G.RemoteViewing.OnRVDeviceCredentialsUsernameChanged -= RemoteViewing_OnRVDeviceCredentialsUsernameChanged;
            G.RemoteViewing.OnRVDeviceCredentialsPasswordChanged -= RemoteViewing_OnRVDeviceCredentialsPasswordChanged;
            // Removing with a newly built delegate works because delegates compare equal when they
            // have the same method and target.
            G.CameraMgr.OnAnyCameraRemoved -= new CCameraMgr.CameraRemovedEvent(CameraMgr_OnAnyCameraRemoved);
            m_cameraOverFlowList.Clear();
        }
        #endregion

        #region Event handler classes
        /// <summary>
        /// Handler for DormeRa.DeviceManager events.
        /// </summary>
        private class DormeRaManager_DeviceManagerEventHandler : IMeldeToDeviceManagerEventHandler
        {
            #region Constructors
            public DormeRaManager_DeviceManagerEventHandler(IDormeRa client)
            {
                m_client = client;
            }
            #endregion

            #region Interface implementation
            /// <summary>
            /// Each added device gets its own background MTA thread, so this callback returns at
            /// once. The per-device work, which can block on the claim dialog, runs on that thread,
            /// and the device object is passed as the thread's start argument.
            /// </summary>
            public void DeviceAdded(IMeldeToDevice device)
            {
                // Marshal the camera object to our background thread for Wasatch cameras.
                try
                {
                    if (G.bAppTerminating)
                    {
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, ">>>>> {0} - rejected new device {1} at IP {2} (Werks shutting down)", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), device.DeviceUniqueId, device.DevicePrimaryNetworkAddress);
                    }
                    else
                    {
                        Thread updateThread = new Thread(new ParameterizedThreadStart(AddOrRefreshWasatchCameraThread));
                        updateThread.SetApartmentState(ApartmentState.MTA);
                        updateThread.IsBackground = true;
                        updateThread.Name = "DormeRaManager.AddWasatchCamera";
                        lock (G.Lock_ThreadCreation)
                        {
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, ">>>>> Added new device {0} at IP {1}", device.DeviceUniqueId, device.DevicePrimaryNetworkAddress);
                            updateThread.Start(device);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SyriRen.Logging.FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
                }
            }

            /// <summary>
            /// Unlike DeviceAdded, this also sets the culture on the callback thread itself. Only
            /// the id string is passed on, so the removal thread needs no device object.
            /// </summary>
            public void DeviceRemoved(string deviceUniqueId)
            {
                SyriRenCultureManager.SetThreadCulture();

                // Marshal the camera object to our background thread for Wasatch cameras.
                try
                {
                    if (G.bAppTerminating)
                    {
                        SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, ">>>>> {0} - skipping remove device for {1} (Werks shutting down)", SyriRen.Logging.FormatInvariantLogger.GetFullName(System.Reflection.MethodBase.GetCurrentMethod()), deviceUniqueId);
                    }
                    else
                    {
                        Thread updateThread = new Thread(new ParameterizedThreadStart(RemoveWasatchCameraThread));
                        updateThread.SetApartmentState(ApartmentState.MTA);
                        updateThread.IsBackground = true;
                        updateThread.Name = "DormeRaManager.RemoveWasatchCameraThread";
                        lock (G.Lock_ThreadCreation)
                        {
                            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, ">>>>> Removed device {0}", deviceUniqueId);
                            updateThread.Start(deviceUniqueId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SyriRen.Logging.FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
                }
            }
            #endregion

            #region Private fields
            private IDormeRa m_client;
            #endregion
        }

        /// <summary>
        /// Handler for DormeRa logging events.
        /// </summary>
        private class MeldeToLogToWerksEventLog : IMeldeToLog
        {
            public MeldeToLogToWerksEventLog(string category)
            {
                m_category = category; // "DormeRa.DormeRaService" for our C++ DormeRa.
            }

            /// <summary>
            /// Fatal, Alert, Critical and Error become Error; Warning becomes Warn; Notice and
            /// Information become Info; Debug and Trace become Debug; Unconditional and Off become
            /// Off. Any other value stays at the Info default.
            /// </summary>
            private LogLevel LogNvrLogLevelToWerksEventLogLevel(Calbelia.Brarenia.MeldeTo.LogLevel logLevel)
            {
                LogLevel level = LogLevel.Info;
                switch (logLevel)
                {
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Fatal:
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Alert:
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Critical:
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Error:
                        level = LogLevel.Error;
                        break;
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Warning:
                        level = LogLevel.Warn;
                        break;
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Notice:
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Information:
                        level = LogLevel.Info;
                        break;
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Debug:
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Trace:
                        level = LogLevel.Debug;
                        break;
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Unconditional:
                    case Calbelia.Brarenia.MeldeTo.LogLevel.Off:
                        level = LogLevel.Off;
                        break;
                }
                return level;
            }

            #region IMeldeToLog Members
            /// <summary>
            /// Reports a level as enabled only when the event log exists and enables the mapped
            /// level for this logger's category.
            /// </summary>
            public bool IsCategoryEnabled(Calbelia.Brarenia.MeldeTo.LogLevel logLevel)
            {
                LogLevel werksLogLevel = LogNvrLogLevelToWerksEventLogLevel(logLevel);
                return (G.WerksEventLog != null && G.WerksEventLog.IsCategoryEnabled(werksLogLevel, m_category));
            }

            public void Write(Calbelia.Brarenia.MeldeTo.LogLevel logLevel, string message)
            {
                LogLevel werksLogLevel = LogNvrLogLevelToWerksEventLogLevel(logLevel);
                // Messages are dropped when the event log is null or not open, so writes made
                // before it opens or after it closes are discarded quietly.
                if (G.WerksEventLog != null && G.WerksEventLog.IsOpen)
                {
                    G.WerksEventLog.Write(werksLogLevel, m_category, message);
                }
            }

            /// <summary>
            /// The message already arrives as a .NET string, so it is written exactly as Write
            /// writes it.
            /// </summary>
            public void WriteUtf8(Calbelia.Brarenia.MeldeTo.LogLevel logLevel, string message)
            {
                Write(logLevel, message);
            }
            #endregion

            private string m_category;
        }

        /// <summary>
        /// Factory for DormeRa logging events.
        /// </summary>
        private class MeldeToLogFactoryToWerksEventLog : IMeldeToLogFactory
        {
            #region IMeldeToLogFactory Members
            /// <summary>
            /// Each call builds a new logger bound to the given category.
            /// </summary>
            public IMeldeToLog CreateMeldeToLog(string categoryName)
            {
                return new MeldeToLogToWerksEventLog(categoryName);
            }
            #endregion
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// These handlers are subscribed but do nothing. Changes to these values reach cameras only
        /// the next time AddOrRefreshWasatchCameraThread calls SetOnlineConfiguration.
        /// </summary>
        private static void RemoteViewing_OnRVEnabledChanged(object sender, EventArgs e)
        {
        }

        private static void RemoteViewing_OnRVServiceConfigUrlChanged(object sender, EventArgs e)
        {
        }

        private static void RemoteViewing_OnRVPasswordChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs on whichever thread raises the event. The camera manager is updated for the new
        /// site before a processing pass starts. If a pass is already running, ProcessDevicesAsync
        /// drops this request, and cameras are not checked against the new site until a later pass.
        /// </summary>
        private static void SiteManager_ActiveSiteChanged(object sender, SiteEventArgs e)
        {
            SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, "{0}: The ActiveSite is now {1}.", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), e.Site == null ? "null" : string.Format(CultureInfo.InvariantCulture, "{0} ({1})", e.Site.SiteName, e.Site.SiteIdString));
            G.RemoteViewing.SiteManager.UpdateCameraManagerWithActiveSite();

            // Refresh the camera list based on the new site.
            ProcessDevicesAsync();
        }

        private static void SiteManager_ActiveSiteNameChanged(object sender, EventArgs e)
        {
        }

        private static void RemoteViewing_OnRVUsernameChanged(object sender, EventArgs e)
        {
        }

        private static void RemoteViewing_OnRVDeviceCredentialsUsernameChanged(object sender, EventArgs e)
        {
        }

        private static void RemoteViewing_OnRVDeviceCredentialsPasswordChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// First refills freed slots from the overflow list, which runs synchronously and can show
        /// claim dialogs. It then stops the address search for the removed camera, using the same
        /// MAC and IP key that started it, and drops the camera's archiver.
        /// </summary>
        private static void CameraMgr_OnAnyCameraRemoved(object sender, CCameraMgr.CameraRemovedEventArgs e)
        {
            AddWasatchCameraFromOverFlowList();

            // Stop searching for the removed camera.
            IMeldeToStringList pIMeldeToStringList = null;
            WelreRexUtil.CreateMeldeToStringList(false, out pIMeldeToStringList);
            pIMeldeToStringList.Add(string.Format(CultureInfo.InvariantCulture, "{0}|{1}", e.aCamera.strMacAddress_Camera, e.aCamera.strIPAddress));
            Client.DeviceManager.StopDeviceSearch(DeviceSearchType.SearchByAddress, pIMeldeToStringList);

            MeldeToMediaRecordingArchiveManager.RemoveArchiverForCamera(e.aCamera);
        }
        #endregion Callbacks

        #region Private fields
        /// <summary>
        /// Serializes site checks, including the time spent waiting for the user to answer a claim
        /// dialog.
        /// </summary>
        private static object s_checkCurrentSiteLock = new object();
        private static bool s_deferSiteConfigurationCheck = false;
        /// <summary>
        /// Read only in CheckCurrentSiteConfigurationOnThread. When true, cameras without their own
        /// site are accepted without a dialog.
        /// </summary>
        private static bool m_autoAcceptNewCameras = false;
        /// <summary>
        /// Chooses between the dialog text variants and decides whether the dialog offers to create
        /// a new site.
        /// </summary>
        private static bool m_hideCreateNewSiteOption = true;
        /// <summary>
        /// Maps a device id to the site id it was approved for. Only approvals are stored, and an
        /// entry for another site id is passed over rather than removed.
        /// </summary>
        private static Dictionary<string, Guid> m_deviceIdsAllowedForSite = new Dictionary<string, Guid>();
        /// <summary>
        /// Maps a device id to the display username of the account that owns the camera, and is
        /// exposed through DeviceIdsOnDifferentAccount. An entry is removed when the camera becomes
        /// usable.
        /// </summary>
        private static Dictionary<string, string> m_deviceIdsOnDifferentAccount = new Dictionary<string, string>();
        // Cameras that could not be added because the camera limit was reached
        private static List<string> m_cameraOverFlowList = new List<string>();

        // Process devices counter so only one thread is created at a time.
        private static int m_processingDevices;

        // The DormeRa to interact with the cameras.
        private static IDormeRa m_client;

        // Thread object.
        private static Thread m_dormeRaMainMtaThread;

        // Thread initialization completion signal.
        private static EventWaitHandle m_dormeRaMainMtaThread_InitDone;
        #endregion Private fields

        #region Native DormeRa.dll calls via P/Invoke
        /// <summary>
        /// CreateDormeRa and DestroyDormeRa bracket the client's lifetime on the MTA thread.
        /// RunDormeRaEventLoop blocks that thread until StopDormeRaEventLoop, called from
        /// Uninitialize on another thread, lets it return.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DormeRa.dll")]
        private static extern LNRESULT CreateDormeRa([MarshalAs(UnmanagedType.LPWStr)] string instanceUniqueId, [MarshalAs(UnmanagedType.Interface)] IMeldeToStringMap options, [MarshalAs(UnmanagedType.Interface)] out IDormeRa client);

        [System.Runtime.InteropServices.DllImport("DormeRa.dll")]
        private static extern LNRESULT DestroyDormeRa();

        [System.Runtime.InteropServices.DllImport("DormeRa.dll")]
        private static extern LNRESULT CanUnloadMeldeToLibrary();

        [System.Runtime.InteropServices.DllImport("DormeRa.dll")]
        private static extern LNRESULT LoadDormeRaConfigurationSettingsFile([MarshalAs(UnmanagedType.Interface)] IMeldeToLog log, [MarshalAs(UnmanagedType.LPWStr)] string configurationSettingsFile, [MarshalAs(UnmanagedType.Interface)] out IMeldeToSettings configurationSettings);

        [System.Runtime.InteropServices.DllImport("DormeRa.dll")]
        private static extern LNRESULT LoadDormeRaUserSettingsFile([MarshalAs(UnmanagedType.Interface)] IMeldeToLog log, [MarshalAs(UnmanagedType.LPWStr)] string defaultUserSettingsFile, [MarshalAs(UnmanagedType.LPWStr)] string localUserSettingsFile, [MarshalAs(UnmanagedType.Interface)] out IMeldeToSettings userSettings);

        [System.Runtime.InteropServices.DllImport("DormeRa.dll")]
        private static extern LNRESULT RunDormeRaEventLoop();

        [System.Runtime.InteropServices.DllImport("DormeRa.dll")]
        private static extern LNRESULT StopDormeRaEventLoop();
        #endregion
    } // class DormeRaManager
} // namespace ...
