// Stand-in for DormeRa.dll, the camera client library: the client (IDormeRa) with its service manager and its
// device manager, the event loop, the user settings and the log factory of WelreRexLogging.dll. The device
// manager watches the DormeRa cameras of CameraHost.xml: while anyone listens it looks for them every few
// seconds and on every search, raises DeviceAdded for a camera it finds and again whenever the camera's
// detection changes, and DeviceRemoved for a camera gone from the settings file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Calbelia.Brarenia.DormeRa;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    internal sealed class Host
    {
        private static readonly ManualResetEvent s_stop = new ManualResetEvent(false);
        private static IMeldeToLog s_log;
        private static Host s_current;

        private readonly object m_lock = new object();
        private readonly List<object> m_handlers = new List<object>();
        private readonly Dictionary<Camera, bool> m_devices = new Dictionary<Camera, bool>();
        private readonly Security m_security = new Security();
        private readonly object m_deviceManager, m_serviceManager;
        private Timer m_search;

        private Host(string instanceUniqueId)
        {
            InstanceUniqueId = instanceUniqueId;
            Com = Stand.For(this, "IDormeRa");
            m_deviceManager = Stand.For(this, "IDormeRaDeviceManager", "IMeldeToDeviceManagerEventSource");
            m_serviceManager = Stand.For(this, "IMeldeToServiceManager");
        }

        public readonly object Com;

        #region Exports
        public static LNRESULT CreateDormeRa(string instanceUniqueId, IntPtr options, out IntPtr client)
        {
            s_current = new Host(instanceUniqueId);
            client = Stand.Pointer(s_current.Com);
            return LNRESULT.LNR_S_OK;
        }

        public static LNRESULT DestroyDormeRa()
        {
            s_current = null;
            return LNRESULT.LNR_S_OK;
        }

        /// <summary>
        /// The user settings: the two files they come from (the local one wins).
        /// </summary>
        public static LNRESULT LoadDormeRaUserSettingsFile(IntPtr log, string defaultUserSettingsFile, string localUserSettingsFile, out IntPtr userSettings)
        {
            Map settings = new Map(null);
            settings["DefaultUserSettingsFile"] = defaultUserSettingsFile;
            settings["LocalUserSettingsFile"] = localUserSettingsFile;
            userSettings = Stand.Pointer(Stand.For(settings, "IMeldeToSettings"));
            return LNRESULT.LNR_S_OK;
        }

        public static LNRESULT RunDormeRaEventLoop()
        {
            s_stop.WaitOne();
            s_stop.Reset();
            return LNRESULT.LNR_S_OK;
        }

        public static LNRESULT StopDormeRaEventLoop()
        {
            s_stop.Set();
            return LNRESULT.LNR_S_OK;
        }

        public static LNRESULT SetMeldeToLogFactory(IMeldeToLogFactory logFactory)
        {
            s_log = logFactory == null ? null : logFactory.CreateMeldeToLog("DormeRa.CameraHost");
            return LNRESULT.LNR_S_OK;
        }
        #endregion

        /// <summary>
        /// The security service of the client the program made.
        /// </summary>
        public static Security SecurityService
        {
            get { return s_current != null ? s_current.m_security : null; }
        }

        /// <summary>
        /// Runs work of the host's own threads; what goes wrong there is logged, as it cannot go back to a caller.
        /// </summary>
        public static void Guard(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Log(e.ToString());
            }
        }

        /// <summary>
        /// Writes to the log the program's log factory made.
        /// </summary>
        public static void Log(string message)
        {
            IMeldeToLog log = s_log;
            if (log != null)
            {
                log.Write(Calbelia.Brarenia.MeldeTo.LogLevel.Information, message);
            }
        }

        #region Client
        public string InstanceUniqueId { get; private set; }
        public object ConfigurationSettings { get; private set; }
        public object UserSettings { get; private set; }
        public string CurrentUICulture { get; set; }
        public string CurrentFormatCulture { get; set; }
        public TimeSource DeviceTimeSource { get; set; }

        public object ServiceManager
        {
            get { return m_serviceManager; }
        }

        public object DeviceManager
        {
            get { return m_deviceManager; }
        }

        public void Load(object configurationSettings, object userSettings)
        {
            ConfigurationSettings = configurationSettings;
            UserSettings = userSettings;
            m_search = new Timer(state => Guard(() => Search(false)), null, 1000, 10000);
        }

        public void Unload()
        {
            m_search.Dispose();
        }

        public object FindService(string serviceId)
        {
            return serviceId == Calbelia.Brarenia.DormeRa.ServiceIds.DORMERASECURITY_SERVICEID ? m_security.Com : null;
        }
        #endregion

        #region Device manager
        public object FindDevice(string deviceId)
        {
            Camera camera = Camera.Find(deviceId);
            lock (m_lock)
            {
                return camera != null && m_devices.ContainsKey(camera) ? camera.Com : null;
            }
        }

        public object Devices
        {
            get
            {
                lock (m_lock)
                {
                    return new ItemList(m_devices.Keys.Select(c => c.Com), "IMeldeToInterfaceList_IMeldeToDevice").Com;
                }
            }
        }

        /// <summary>
        /// Looks for the cameras now; a restart or a check of the existing cameras reports every known camera again.
        /// </summary>
        public void StartDeviceSearch(DeviceSearchType searchType, object discoveryIds)
        {
            ThreadPool.QueueUserWorkItem(state => Guard(() => Search(searchType == DeviceSearchType.Restart || searchType == DeviceSearchType.Force)));
        }

        /// <summary>
        /// Nothing to stop: no search waits for single addresses, since every camera on the network is found.
        /// </summary>
        public void StopDeviceSearch(DeviceSearchType searchType, object discoveryIds)
        {
        }

        public void AddEventHandler(IMeldeToDeviceManagerEventHandler eventHandler)
        {
            lock (m_lock)
            {
                m_handlers.Add(eventHandler);
            }
        }

        public void RemoveEventHandler(IMeldeToDeviceManagerEventHandler eventHandler)
        {
            lock (m_lock)
            {
                m_handlers.Remove(eventHandler);
            }
        }

        private void Search(bool reportAll)
        {
            lock (m_lock)
            {
                if (m_handlers.Count == 0)
                {
                    return;
                }
                foreach (Camera camera in Camera.Sync().Where(c => !c.Entry.IsUPnP))
                {
                    bool reported, known = m_devices.TryGetValue(camera, out reported);
                    if (!camera.Listed)
                    {
                        if (known)
                        {
                            m_devices.Remove(camera);
                            Log(string.Format(CultureInfo.InvariantCulture, "Camera {0} ({1}) removed", camera.Name, camera.Entry.Id));
                            m_handlers.OfType<IMeldeToDeviceManagerEventHandler>().ToList().ForEach(h => h.DeviceRemoved(camera.Entry.Id));
                        }
                        continue;
                    }
                    bool detected = camera.Present;
                    if (known ? reported == detected && !reportAll : !detected)
                    {
                        continue;
                    }
                    m_devices[camera] = detected;
                    Log(string.Format(CultureInfo.InvariantCulture, "Camera {0} ({1}) at {2} {3}", camera.Name, camera.Entry.Id, camera.Entry.Address, detected ? "detected" : "not detected"));
                    m_handlers.OfType<IMeldeToDeviceManagerEventHandler>().ToList().ForEach(h => h.DeviceAdded((IMeldeToDevice)camera.Com));
                }
            }
        }
        #endregion
    }
}
