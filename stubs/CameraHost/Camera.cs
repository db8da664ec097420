// Stand-in for the vendor device host: one simulated camera of CameraHost.xml. A DormeRa camera answers the
// camera interfaces the program casts it to (device, camera and its settings parts, the DormeRa camera device,
// the recorder and settings event sources) and keeps what the program sets; its NVR client is in
// CameraNvr.cs and its recordings in CameraRecordings.cs. A UPnP camera keeps what the UPnP calls set (UPnP.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    internal sealed partial class Camera
    {
        private static readonly Dictionary<string, Camera> s_all = new Dictionary<string, Camera>();
        private static readonly Timer s_clock = new Timer(state => Host.Guard(() => All.ForEach(c => c.Tick())), null, 1000, 1000);

        private readonly object m_lock = new object();
        private readonly List<object> m_handlers = new List<object>();
        private Task m_events = Task.FromResult(0);
        private readonly object m_video, m_audio, m_ptz, m_motion, m_alerts, m_leds;
        private bool m_listed = true;
        private DateTime m_backAt, m_nextMotion;
        private bool m_flip, m_mirror, m_autoLevels, m_audioEnabled, m_noiseFilter, m_motionLed, m_statusLed;
        private int m_brightness, m_contrast, m_lowLight, m_gain, m_sensitivity;
        private TriStateBoolean m_nightVision;
        private Rectangle m_ptzPosition;
        private List<Rectangle> m_zones;

        /// <summary>
        /// The size of the camera's picture.
        /// </summary>
        public static readonly Size Sensor = new Size(640, 480);

        private Camera(CameraEntry entry)
        {
            Entry = entry;
            Name = entry.Name;
            Firmware = entry.Firmware;
            Com = Stand.For(this, "IMeldeToDevice", "IMeldeToCamera", "IMeldeToWasatchCamera", "IDormeRaWasatchCameraDevice", "IMeldeToMediaRecorderEventSource", "IMeldeToSettingsEventSource");
            Nvr = Stand.For(this, "IDormeRaNvrCore", "IMeldeToMediaRecordingManagement", "IMeldeToSystemManagementService", "IMeldeToSystemManagementServiceEventSource");
            m_video = Stand.For(this, "IMeldeToCameraVideoSettings");
            m_audio = Stand.For(this, "IMeldeToCameraAudioSettings");
            m_ptz = Stand.For(this, "IMeldeToCameraVideoPtz");
            m_motion = Stand.For(this, "IMeldeToCameraVideoMotionDetection");
            m_alerts = Stand.For(this, "IMeldeToCameraAlertSettings");
            m_leds = Stand.For(this, "IMeldeToCameraWasatchSettings");
            FactoryDefaults();
            OnlineDefaults();
            m_nextMotion = DateTime.UtcNow.AddSeconds(entry.MotionSeconds);
        }

        public static List<Camera> All
        {
            get
            {
                lock (s_all)
                {
                    return s_all.Values.ToList();
                }
            }
        }

        public static Camera Find(string id)
        {
            Camera camera;
            lock (s_all)
            {
                return id != null && s_all.TryGetValue(id.ToUpperInvariant(), out camera) ? camera : null;
            }
        }

        /// <summary>
        /// Brings the cameras in line with the settings file: new entries become cameras, and a camera whose entry
        /// is gone is no longer listed (it keeps its state should it come back).
        /// </summary>
        public static List<Camera> Sync()
        {
            List<CameraEntry> entries = HostSettings.Current.Cameras;
            lock (s_all)
            {
                foreach (CameraEntry entry in entries)
                {
                    Camera camera;
                    if (s_all.TryGetValue(entry.Id, out camera))
                    {
                        camera.Entry = entry;
                    }
                    else
                    {
                        s_all[entry.Id] = new Camera(entry);
                    }
                }
                foreach (Camera camera in s_all.Values)
                {
                    camera.m_listed = entries.Any(e => e.Id == camera.Entry.Id);
                }
                return s_all.Values.ToList();
            }
        }

        public CameraEntry Entry { get; private set; }

        public string Name { get; private set; }

        public string Firmware { get; private set; }

        public bool Listed
        {
            get { return m_listed; }
        }

        /// <summary>
        /// On the network and answering: listed, present in the file and not restarting.
        /// </summary>
        public bool Present
        {
            get { return m_listed && Entry.Present && DateTime.UtcNow >= m_backAt; }
        }

        /// <summary>
        /// The camera as the program's camera interfaces.
        /// </summary>
        public readonly object Com;

        /// <summary>
        /// The camera's NVR client (online configuration, recordings, system management).
        /// </summary>
        public readonly object Nvr;

        /// <summary>
        /// Takes the camera off the network for a while, as a restart does.
        /// </summary>
        public void Restart(int seconds)
        {
            m_backAt = DateTime.UtcNow.AddSeconds(seconds);
        }

        private void Tick()
        {
            if (!Entry.IsUPnP && Entry.MotionSeconds > 0 && Present && m_sensitivity > 0 && m_zones.Count > 0 && DateTime.UtcNow >= m_nextMotion)
            {
                m_nextMotion = DateTime.UtcNow.AddSeconds(Entry.MotionSeconds);
                Record();
            }
        }

        private void FactoryDefaults()
        {
            lock (m_lock)
            {
                m_flip = m_mirror = m_audioEnabled = m_noiseFilter = false;
                m_autoLevels = m_motionLed = m_statusLed = true;
                m_brightness = m_contrast = m_gain = m_lowLight = 50;
                m_sensitivity = 50;
                m_nightVision = TriStateBoolean.Auto;
                m_ptzPosition = new Rectangle(Point.Empty, Sensor);
                m_zones = new List<Rectangle> { m_ptzPosition };
            }
        }

        /// <summary>
        /// Calls the handlers of the given kind on the camera's event thread, one event after the other as the
        /// device host does, or on this thread when the call waits for them.
        /// </summary>
        private void Raise<T>(Action<T> call, bool wait = false) where T : class
        {
            List<T> handlers;
            lock (m_lock)
            {
                handlers = m_handlers.OfType<T>().ToList();
                if (!wait)
                {
                    m_events = m_events.ContinueWith(task => Host.Guard(() => handlers.ForEach(call)));
                    return;
                }
            }
            handlers.ForEach(call);
        }

        private void SettingsChanged()
        {
            Raise<IMeldeToSettingsEventHandler>(h => h.SettingsSaved(null, LNRESULT.LNR_S_OK));
        }

        #region Device
        public string DeviceUniqueId
        {
            get { return Entry.Id; }
        }

        public string DevicePrimaryNetworkAddress
        {
            get { return Entry.Address; }
        }

        public string DeviceName
        {
            get { return Name; }
            set
            {
                Name = value;
                SettingsChanged();
            }
        }

        public string DeviceProductId
        {
            get { return Entry.ProductId; }
        }

        public string DeviceSoftwareVersion
        {
            get { return Firmware; }
        }

        public bool DeviceEnabled
        {
            get { return true; }
        }

        public bool DeviceDetected
        {
            get { return Present; }
        }

        public object NvrCoreClient
        {
            get { return Nvr; }
        }

        public void GetAvailableLiveMediaStreamsInfo(out object mediaFormats, out object deliveryMethods)
        {
            Map rtsp = new Map("RTSP_Direct");
            rtsp["Port"] = Entry.RtspPort.ToString();
            Map methods = new Map(null);
            methods["RTSP_Direct"] = Stand.For(rtsp, "IMeldeToMediaDeliveryMethod");
            Map formats = new Map(null);
            formats["JPEG"] = null;
            mediaFormats = Stand.For(formats, "IMeldeToStringToInterfaceMap_IMeldeToMediaFormat");
            deliveryMethods = Stand.For(methods, "IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod");
        }

        /// <summary>
        /// A JPEG of what the camera sees now, at the size asked for (the sensor size when none is given).
        /// </summary>
        public object CaptureLiveImage(object parametersRequest, out object parametersResponse)
        {
            ImageParameters request = Stand.Of<ImageParameters>(parametersRequest);
            Size size = request.Resolution.Width > 0 && request.Resolution.Height > 0 ? request.Resolution.ToSize() : Sensor;
            int quality = request.Quality > 0 ? request.Quality : 85;
            ImageParameters response = new ImageParameters(MeldeToSize.FromSize(size), quality, "image/jpeg", MeldeToRectangle.FromRectangle(m_ptzPosition));
            parametersResponse = response.Com;
            return new Sample(Frames.Jpeg(Name, DateTime.Now, size, quality)).Com;
        }

        public void AddEventHandler(object eventHandler)
        {
            lock (m_lock)
            {
                if (!m_handlers.Contains(eventHandler))
                {
                    m_handlers.Add(eventHandler);
                }
            }
        }

        public void RemoveEventHandler(object eventHandler)
        {
            lock (m_lock)
            {
                m_handlers.Remove(eventHandler);
            }
        }
        #endregion

        #region Settings parts
        public object VideoSettings
        {
            get { return m_video; }
        }

        public object AudioSettings
        {
            get { return m_audio; }
        }

        public object VideoPtz
        {
            get { return m_ptz; }
        }

        public object VideoMotionDetection
        {
            get { return m_motion; }
        }

        public object AlertSettings
        {
            get { return m_alerts; }
        }

        public object WasatchSettings
        {
            get { return m_leds; }
        }

        public bool Flip { get { return m_flip; } }
        public bool Mirror { get { return m_mirror; } }
        public bool AutoLevelsEnabled { get { return m_autoLevels; } }
        public int Brightness { get { return m_brightness; } }
        public int Contrast { get { return m_contrast; } }
        public MeldeToSize SensorSize { get { return MeldeToSize.FromSize(Sensor); } }
        public bool IsNightVisionAvailable { get { return Entry.NightVision; } }
        public TriStateBoolean NightVisionEnabled { get { return m_nightVision; } }
        public int LowLightPreference { get { return m_lowLight; } }

        public void Set(bool flip, bool mirror, bool autoLevelsEnabled, int brightness, int contrast, TriStateBoolean nightVisionEnabled, int lowLightPreference)
        {
            m_flip = flip;
            m_mirror = mirror;
            m_autoLevels = autoLevelsEnabled;
            m_brightness = brightness;
            m_contrast = contrast;
            m_nightVision = nightVisionEnabled;
            m_lowLight = lowLightPreference;
            SettingsChanged();
        }

        public bool AudioEnabled
        {
            get { return m_audioEnabled; }
            set
            {
                m_audioEnabled = value;
                SettingsChanged();
            }
        }

        public int Gain { get { return m_gain; } }

        public void Set(bool audioEnabled, bool noiseFilterEnabled, int gain)
        {
            m_audioEnabled = audioEnabled;
            m_noiseFilter = noiseFilterEnabled;
            m_gain = gain;
            SettingsChanged();
        }

        public bool ControlEnabled { get { return true; } }
        public MeldeToRectangle FullExtent { get { return new MeldeToRectangle(0, 0, Sensor.Width, Sensor.Height); } }
        public MeldeToRectangle HomePosition { get { return FullExtent; } }
        public MeldeToSize MaxZoomIn { get { return new MeldeToSize(Sensor.Width / 4, Sensor.Height / 4); } }
        public MeldeToSize MaxZoomOut { get { return MeldeToSize.FromSize(Sensor); } }

        /// <summary>
        /// The part of the sensor the camera shows; a position reaching past the sensor is moved back onto it.
        /// </summary>
        public MeldeToRectangle CurrentPosition
        {
            get { return MeldeToRectangle.FromRectangle(m_ptzPosition); }
            set
            {
                Rectangle position = value.ToRectangle();
                position.Size = new Size(Math.Min(Math.Max(position.Width, Sensor.Width / 4), Sensor.Width), Math.Min(Math.Max(position.Height, Sensor.Height / 4), Sensor.Height));
                position.X = Math.Min(Math.Max(position.X, 0), Sensor.Width - position.Width);
                position.Y = Math.Min(Math.Max(position.Y, 0), Sensor.Height - position.Height);
                m_ptzPosition = position;
            }
        }

        public int OverallMotionSensitivity
        {
            get { return m_sensitivity; }
            set { m_sensitivity = value; }
        }

        public int MotionZoneMaxCount { get { return 4; } }
        public MeldeToRectangle MotionZoneFullExtent { get { return FullExtent; } }

        public object MotionZones
        {
            get
            {
                ZoneList zones = new ZoneList();
                lock (m_lock)
                {
                    m_zones.ForEach(r => zones.Add(new Zone(r).Com));
                }
                return zones.Com;
            }
            set
            {
                ZoneList zones = Stand.Of<ZoneList>(value);
                lock (m_lock)
                {
                    m_zones = zones.Items.Select(z => Stand.Of<Zone>(z).Rectangle).Take(MotionZoneMaxCount).ToList();
                }
            }
        }

        public object CreateNewMotionZoneList()
        {
            return new ZoneList().Com;
        }

        public void ResetMotionZones()
        {
            lock (m_lock)
            {
                m_zones = new List<Rectangle> { FullExtent.ToRectangle() };
            }
        }

        public bool EmailAlertsEnabled { get { return true; } }
        public bool IsMotionLedAvailable { get { return true; } }
        public bool IsStatusLedAvailable { get { return true; } }

        public bool MotionLedEnabled
        {
            get { return m_motionLed; }
            set
            {
                m_motionLed = value;
                SettingsChanged();
            }
        }

        public bool StatusLedEnabled
        {
            get { return m_statusLed; }
            set
            {
                m_statusLed = value;
                SettingsChanged();
            }
        }
        #endregion
    }
}
