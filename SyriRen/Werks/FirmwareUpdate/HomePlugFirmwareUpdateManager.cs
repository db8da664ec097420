/*
 * Loads a HomePlug firmware package from a zip archive and flashes it onto a list of HomePlug
 * devices, identified by MAC address, on a background thread. The constructor copies the device
 * list and reads the NVM image, template PIB and version text from the newest package for the
 * HomePlugAv6x00 device type; UpdateFileLoaded reports whether that worked. BeginUpdate starts
 * UpdateDevicesThread, which updates devices one at a time through the HomePlug network interface,
 * raises starting, progress and complete events, and files each device under DevicesUpdated or
 * DevicesFailed with a readable name. CancelUpdate sets a flag the thread checks before each
 * device.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Logging;
using SyriRen.Werks.Utilities;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace SyriRen.Werks.FirmwareUpdate
{
    public class HomePlugFirmwareUpdateManager
    {
        /// <summary>
        /// Archive entry names read by LoadHomePlugFirmwareUpdate; the NVM and PIB entries must
        /// both be present and non-empty for the package to load, while the version entry is
        /// optional and only logged.
        /// </summary>
        private const string _updateNvmZipEntryName = "update.nvm";
        private const string _templatePibZipEntryName = "template.pib";
        private const string _versionZipEntryName = "version.txt";

        /// <summary>
        /// Firmware version strings that mark a device as needing this update;
        /// HomePlugFirmwareCheck tests reported versions against them with List.Contains, so a
        /// reported string must match one of these exactly.
        /// </summary>
        public static readonly List<string> HomePlugVersionsToUpdate = 
            new List<string>(new string[] { "INT6000-MAC-4-1-4102-00-3679-20090724-FINAL-B",
                                            "INT6000-MAC-4-3-4314-00-4412-20100731-FINAL-B" });

        #region EventHandler declarations
        /// <summary>
        /// Raised from UpdateDevicesThread through EventHelper.FireEventSync with a null sender:
        /// starting once before any device, progress twice per device processed, complete once at
        /// the end, even after an exception.
        /// </summary>
        public event EventHandler UpdateAttemptStarting;
        public event EventHandler<HomePlugUpdateProgressChangedEventArgs> UpdateProgressChanged;
        public event EventHandler UpdateAttemptComplete;
        #endregion EventHandler declarations

        #region Member fields
        /// <summary>
        /// Devices that took the update, as (MAC address, friendly name) pairs; it is never
        /// cleared, so it accumulates across repeated BeginUpdate runs on the same manager.
        /// </summary>
        private List<KeyValuePair<string,string>> m_devicesUpdated = new List<KeyValuePair<string,string>>();
        /// <summary>
        /// Devices whose update returned an error or threw, as (MAC address, friendly name) pairs;
        /// cleared at the start of each run, so it describes only the latest run.
        /// </summary>
        private List<KeyValuePair<string,string>> m_devicesFailed = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Private copy of the caller's list; successful devices are removed from it, so a later
        /// BeginUpdate retries only devices not yet updated.
        /// </summary>
        private List<string> m_devicesToUpdate;
        private Thread m_updateThread;
        /// <summary>
        /// Volatile so the update thread sees a stop request made on another thread; it is read
        /// only between devices, never during one.
        /// </summary>
        private volatile bool m_stop;

        /// <summary>
        /// Payloads from the archive; all three are cleared together unless both byte arrays load
        /// with data.
        /// </summary>
        private byte[] m_homePlugUpdateNvm;
        private byte[] m_homePlugTemplatePib;
        private string m_homePlugUpdateVersion;
        #endregion Member fields

        #region Constructors and destructors
        public HomePlugFirmwareUpdateManager(List<string> homePlugDevicesToUpdate)
        {
            // Copying means removals made by the update thread never touch the caller's list.
            m_devicesToUpdate = new List<string>();
            m_devicesToUpdate.AddRange(homePlugDevicesToUpdate);
            // The archive is read on the constructing thread, so UpdateFileLoaded is valid as soon
            // as the constructor returns.
            LoadHomePlugFirmwareUpdate();
        }
        #endregion Constructors and destructors

        #region Methods
        /// <summary>
        /// Returns false without starting anything when no package is loaded. Otherwise any earlier
        /// run is stopped and waited for, then a new background MTA thread is started and true is
        /// returned.
        /// </summary>
        public bool BeginUpdate()
        {
            if (!UpdateFileLoaded)
            {
                return false;
            }

            if (m_updateThread != null)
            {
                // Join waits until the old thread finishes the device it is on, since the stop
                // flag is only read between devices.
                m_stop = true;
                m_updateThread.Join();
                m_updateThread = null;
            }

            m_stop = false;
            m_updateThread = new Thread(UpdateDevicesThread);
            m_updateThread.SetApartmentState(ApartmentState.MTA);
            m_updateThread.IsBackground = true;
            m_updateThread.Name = "UpdateDevicesThread";
            lock (G.Lock_ThreadCreation)
            {
                m_updateThread.Start();
            }

            return true;
        }

        /// <summary>
        /// Only sets the flag and returns: the device in progress still completes, remaining
        /// devices are skipped, and the rescan and UpdateAttemptComplete still happen.
        /// </summary>
        public void CancelUpdate()
        {
            m_stop = true;
        }
        #endregion Methods

        #region Properties

        public bool UpdateFileLoaded
        {
            // Checking the NVM image alone is enough, because a failed load clears the PIB and
            // version along with it.
            get { return m_homePlugUpdateNvm != null; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so its contents can change while the update thread
        /// runs.
        /// </summary>
        public List<KeyValuePair<string, string>> DevicesUpdated
        {
            get { return m_devicesUpdated; }
        }

        public List<KeyValuePair<string, string>> DevicesFailed
        {
            get { return m_devicesFailed; }
        }
        #endregion Properties

        #region Private Methods
        /// <summary>
        /// Body of the update thread. It loops over a snapshot of m_devicesToUpdate because
        /// UpdateHomePlugDevice removes successes from that list during the loop.
        /// </summary>
        private void UpdateDevicesThread(object state)
        {
            // Sets the thread culture before any resource strings are formatted for friendly names
            // on this thread.
            SyriRenCultureManager.SetThreadCulture();
            // Only failures are reset per run; DevicesUpdated keeps earlier successes.
            m_devicesFailed.Clear();
            EventHelper.FireEventSync(UpdateAttemptStarting, null, EventArgs.Empty, G.WerksEventLog);
            try
            {
                IDormeRaSecurityService clientServiceSecurity = SyriRen.Werks.Wasatch.DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
                if (clientServiceSecurity != null)
                {
                    Calbelia.Brarenia.MeldeTo.IMeldeToNetworkInterfaceHomePlug homePlugInterface = clientServiceSecurity.NetworkInterfaceHomePlug;
                    if (homePlugInterface != null)
                    {
                        List<string> deviceList = new List<string>();
                        deviceList.AddRange(m_devicesToUpdate);
                        // After a stop request the loop still counts through the list but skips
                        // every remaining device, so no progress events fire for them.
                        for (int i = 0; i < deviceList.Count; ++i)
                        {
                            if (!m_stop)
                            {
                                // Progress before and after each device uses integer division on a
                                // one-based device number: with three devices the percentages go 0
                                // then 33, 33 then 66, 66 then 100.
                                HomePlugUpdateProgressChangedEventArgs progressArgsBefore = new HomePlugUpdateProgressChangedEventArgs(i + 1,
                                                                                                                                       deviceList.Count,
                                                                                                                                       (i * 100) / deviceList.Count,
                                                                                                                                       null);
                                EventHelper.FireEventSync(UpdateProgressChanged, null, progressArgsBefore, G.WerksEventLog);
                                UpdateHomePlugDevice(homePlugInterface, deviceList[i]);
                                HomePlugUpdateProgressChangedEventArgs progressArgsAfter = new HomePlugUpdateProgressChangedEventArgs(i + 1,
                                                                                                                                       deviceList.Count,
                                                                                                                                       ((i + 1) * 100) / deviceList.Count,
                                                                                                                                       null);
                                EventHelper.FireEventSync(UpdateProgressChanged, null, progressArgsAfter, G.WerksEventLog); 
                            }
                        }
                        // Rescans after the loop, even when cancelled, so later reads of devices
                        // and versions come from a fresh scan.
                        homePlugInterface.RescanHomePlugDevice();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service lookup or the loop end the run here; per-device
                // failures are already caught inside UpdateHomePlugDevice.
                G.WerksEventLog.Write(LogLevel.Error,
                                      String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    "Unexpected exception in {0}.{1}:\r\n{2}",
                                                    MethodInfo.GetCurrentMethod().DeclaringType,
                                                    MethodInfo.GetCurrentMethod().Name,
                                                    ex));
            }
            // Placed outside the try so listeners always hear the run has ended, including after
            // an exception or when the service was not found.
            EventHelper.FireEventSync(UpdateAttemptComplete, null, EventArgs.Empty, G.WerksEventLog);
        }

        /// <summary>
        /// Sends the template PIB and NVM image, with their lengths, to one device and records the
        /// outcome. Success and UpdateRebootRequired both count as updated; any other status, or an
        /// exception, counts as failed. The friendly name is resolved before the attempt so both
        /// lists carry it.
        /// </summary>
        private Calbelia.Brarenia.MeldeTo.HomePlugAVError UpdateHomePlugDevice(Calbelia.Brarenia.MeldeTo.IMeldeToNetworkInterfaceHomePlug homePlugInterface, string homePlugDeviceMacAddress)
        {
            Calbelia.Brarenia.MeldeTo.HomePlugAVError updateStatus = Calbelia.Brarenia.MeldeTo.HomePlugAVError.HomePlugAVError_UpdateFailed;
            string friendlyName = FriendlyNameForHomePlugDevice(homePlugInterface, homePlugDeviceMacAddress);
            try
            {
                updateStatus = homePlugInterface.UpdateHomePlugDeviceFirmware(homePlugDeviceMacAddress,
                                                                              m_homePlugTemplatePib,
                                                                              (uint)m_homePlugTemplatePib.Length,
                                                                              m_homePlugUpdateNvm,
                                                                              (uint)m_homePlugUpdateNvm.Length);

                if ((updateStatus == Calbelia.Brarenia.MeldeTo.HomePlugAVError.HomePlugAVError_Success) ||
                    (updateStatus == Calbelia.Brarenia.MeldeTo.HomePlugAVError.HomePlugAVError_UpdateRebootRequired))
                {
                    G.WerksEventLog.Write(LogLevel.Info,
                                          String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                        "Successfully updated the HomePlug device firmware for {0} to version {1}. Details: {2}",
                                                        homePlugDeviceMacAddress,
                                                        m_homePlugUpdateVersion,
                                                        updateStatus));
                    m_devicesUpdated.Add(new KeyValuePair<string,string>(homePlugDeviceMacAddress, friendlyName));
                    // Removing the device means another BeginUpdate on this manager will not flash
                    // it again.
                    m_devicesToUpdate.Remove(homePlugDeviceMacAddress);
                }
                else
                {
                    G.WerksEventLog.Write(LogLevel.Error,
                                          String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                        "Failed to update the HomePlug device firmware for {0} to version {1}. Error: {2}",
                                                        homePlugDeviceMacAddress,
                                                        m_homePlugUpdateVersion,
                                                        updateStatus));
                    m_devicesFailed.Add(new KeyValuePair<string, string>(homePlugDeviceMacAddress, friendlyName));
                }

            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    "Unexpected exception in {0}.{1}:\r\n{2}",
                                                    MethodInfo.GetCurrentMethod().DeclaringType,
                                                    MethodInfo.GetCurrentMethod().Name,
                                                    ex));
                updateStatus = Calbelia.Brarenia.MeldeTo.HomePlugAVError.HomePlugAVError_UpdateFailed;
                m_devicesFailed.Add(new KeyValuePair<string, string>(homePlugDeviceMacAddress, friendlyName));
            }

            return updateStatus;
        }

        /// <summary>
        /// Builds a display name, starting from the bare MAC address. The local adapter uses its
        /// device type info; a remote device uses its reported type and any linked camera, giving
        /// four forms: type and camera, camera only, type and MAC, or MAC only.
        /// </summary>
        private string FriendlyNameForHomePlugDevice(Calbelia.Brarenia.MeldeTo.IMeldeToNetworkInterfaceHomePlug homePlugInterface,
                                                     string homePlugDeviceMacAddress)
        {
            string deviceFriendlyName = homePlugDeviceMacAddress;
            try
            {
                // Treated as the local adapter only when an adapter is found and the MAC matches
                // its own; every other address is looked up as a remote device.
                if (homePlugInterface.IsHomePlugDeviceFound && (homePlugDeviceMacAddress == homePlugInterface.NetworkInterfaceMacAddress))
                {
                    if ((homePlugInterface.HomePlugDeviceTypeInfo != null) && (homePlugInterface.HomePlugDeviceTypeInfo.Length > 0))
                    {
                        deviceFriendlyName = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                           Properties.Resources.HomePlugUpdate_FriendlyName_NetworkAdapter,
                                                           homePlugInterface.HomePlugDeviceTypeInfo, homePlugDeviceMacAddress);
                    }
                    else
                    {
                        deviceFriendlyName = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                           Properties.Resources.HomePlugUpdate_FriendlyName_NetworkAdapterNoDeviceType,
                                                           homePlugDeviceMacAddress);
                    }
                }
                else
                {
                    string deviceAssignedToIpAddress = string.Empty;
                    double linkConnectivityValue = -1;
                    int antennaPower = 0;
                    string deviceNetworkInterface = string.Empty;
                    string deviceType = string.Empty;
                    string deviceFirmwareVersion = string.Empty;
                    homePlugInterface.FindHomePlugRemoteDeviceInfo(homePlugDeviceMacAddress,
                                                                   out deviceAssignedToIpAddress, out linkConnectivityValue, out antennaPower,
                                                                   out deviceNetworkInterface, out deviceType, out deviceFirmwareVersion);

                    // The deviceAssignedToIpAddress value from the lookup is passed to
                    // MacAddress2Camera; a null result means no linked camera, so the type or MAC
                    // is used instead.
                    CCamera camera = G.CameraMgr.MacAddress2Camera(deviceAssignedToIpAddress);
                    if ((camera != null) && (deviceType != null) && (deviceType.Length > 0))
                    {
                        deviceFriendlyName = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                           Properties.Resources.HomePlugUpdate_FriendlyName_DeviceTypeAndCamera,
                                                           deviceType, camera.strCamNameNotNullOrEmpty);
                    }
                    else if (camera != null)
                    {
                        deviceFriendlyName = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                           Properties.Resources.HomePlugUpdate_FriendlyName_CameraNoDeviceType,
                                                           camera.strCamNameNotNullOrEmpty);
                    }
                    else if ((deviceType != null) && (deviceType.Length > 0))
                    {
                        deviceFriendlyName = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                           Properties.Resources.HomePlugUpdate_FriendlyName_NetworkAdapter,
                                                           deviceType, homePlugDeviceMacAddress);
                    }
                    else
                    {
                        deviceFriendlyName = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                           Properties.Resources.HomePlugUpdate_FriendlyName_NetworkAdapterNoDeviceType,
                                                           homePlugDeviceMacAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    "Unexpected exception in {0}.{1}:\r\n{2}",
                                                    MethodInfo.GetCurrentMethod().DeclaringType,
                                                    MethodInfo.GetCurrentMethod().Name,
                                                    ex));
                // Any failure while building the name falls back to the bare MAC address.
                deviceFriendlyName = homePlugDeviceMacAddress;
            }
            return deviceFriendlyName;
        }

        /// <summary>
        /// Reads the package at most once per manager: the null check makes a second call do
        /// nothing once the NVM image is loaded.
        /// </summary>
        private bool LoadHomePlugFirmwareUpdate()
        {
            try
            {
                if (m_homePlugUpdateNvm == null)
                {
                    // Latest package known for the HomePlugAv6x00 type; null is logged and leaves
                    // UpdateFileLoaded false.
                    FirmwareUpdateFile latestFirmwareFile = G.FirmwareUpdateCheck.LatestFirmwareUpdateFiles[FirmwareDeviceType.HomePlugAv6x00];
                    if (latestFirmwareFile == null)
                    {
                        G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                            "{0} failed to find any candidate HomePlug firmware update files.",
                                                            MethodInfo.GetCurrentMethod().Name));
                    }
                    else
                    {
                        string homePlugUpdateFileName = latestFirmwareFile.FirmwareFileName;
                        using (ZipFile updateFile = new ZipFile(homePlugUpdateFileName))
                        {
                            // TestArchive(true) checks the entries' data as well as the headers; a
                            // failing archive throws, and the catch below clears all three fields.
                            if (!updateFile.TestArchive(true))
                            {
                                throw new Exception(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                                  "{0} failed the Test Archive check",
                                                                  homePlugUpdateFileName));
                            }

                            // A missing entry leaves its field null, which the size check below
                            // turns into a failed load.
                            ZipEntry entryNvm = updateFile.GetEntry(_updateNvmZipEntryName);
                            if (entryNvm != null)
                            {
                                using (System.IO.Stream nvmStream = updateFile.GetInputStream(entryNvm))
                                {
                                    // The buffer is sized from the entry header, and reads repeat
                                    // until it is filled.
                                    m_homePlugUpdateNvm = new byte[entryNvm.Size];
                                    StreamUtils.ReadFully(nvmStream, m_homePlugUpdateNvm);
                                }
                            }
                            ZipEntry entryPib = updateFile.GetEntry(_templatePibZipEntryName);
                            if (entryPib != null)
                            {
                                using (System.IO.Stream pibStream = updateFile.GetInputStream(entryPib))
                                {
                                    m_homePlugTemplatePib = new byte[entryPib.Size];
                                    StreamUtils.ReadFully(pibStream, m_homePlugTemplatePib);
                                }
                            }
                            ZipEntry entryVersion = updateFile.GetEntry(_versionZipEntryName);
                            if (entryVersion != null)
                            {
                                // Only the first line of the version entry is kept, and it is used
                                // only in log messages.
                                using (System.IO.StreamReader versionReader = new System.IO.StreamReader(updateFile.GetInputStream(entryVersion)))
                                {
                                    m_homePlugUpdateVersion = versionReader.ReadLine();
                                }
                            }

                            // Both payloads must be present and non-empty; the version may still
                            // be null.
                            if ((m_homePlugUpdateNvm != null) && (m_homePlugUpdateNvm.Length > 0) &&
                                (m_homePlugTemplatePib != null) && (m_homePlugTemplatePib.Length > 0))
                            {
                                G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                                    "{0} successfully loaded the HomePlug firmware update file {1}.  NVM size: {2}, Template PIB size: {3}, Version: {4}",
                                                                    MethodInfo.GetCurrentMethod().Name, homePlugUpdateFileName,
                                                                    m_homePlugUpdateNvm.Length, m_homePlugTemplatePib.Length,
                                                                    m_homePlugUpdateVersion));
                            }
                            else
                            {
                                G.WerksEventLog.Write(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                                    "{0} failed to load the HomePlug firmware update file {1}.  NVM size: {2}, Template PIB size: {3}, Version: {4}",
                                                                    MethodInfo.GetCurrentMethod().Name, homePlugUpdateFileName,
                                                                    m_homePlugUpdateNvm == null ? -1 : m_homePlugUpdateNvm.Length,
                                                                    m_homePlugTemplatePib == null ? -1 : m_homePlugTemplatePib.Length,
                                                                    m_homePlugUpdateVersion));
                                // A partial load is discarded so UpdateFileLoaded never reports a
                                // half-loaded package.
                                m_homePlugUpdateNvm = null;
                                m_homePlugTemplatePib = null;
                                m_homePlugUpdateVersion = null;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                      String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    "Unexpected exception in {0}.{1}:\r\n{2}",
                                                    MethodInfo.GetCurrentMethod().DeclaringType,
                                                    MethodInfo.GetCurrentMethod().Name,
                                                    ex));
                // An exception at any step, including a failed archive test, also discards
                // whatever was already read.
                m_homePlugUpdateNvm = null;
                m_homePlugTemplatePib = null;
                m_homePlugUpdateVersion = null;
            }

            return false;
        }
        #endregion Private Methods
    }
}
