/*
 * Binds a CCamera to an IMeldeToCamera device from the client SDK and keeps local fields in step
 * with that device. Before the stream starts, it copies the device's identity, RTSP credentials,
 * matching powerline adapter details, discovery state and RTSP port, and applies a one-time
 * settings reset. After the stream starts, it reads video, audio, PTZ, LED and SD card state into
 * m_strCamCtrl and related fields, then checks firmware. ConfigureAndStreamWasatchCamera runs
 * these steps in that order and then adds a recording archiver. Device events arrive through one
 * MeldeToCameraEventHandler, registered at most once, and each is raised again asynchronously with
 * this camera as the sender.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Interop;
using SyriRen.Werks.PanTiltZoom;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using Telerik.WinControls.UI;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using DeviceInfoExtensions = SyriRen.Werks.Utilities.DeviceInfoExtensions;
using FirmwareUpdateResult = SyriRen.Werks.Interop.FirmwareUpdateResult;
using System.Linq;
using Caching = System.Web.Caching;
using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;
using DateFormat = System.Globalization.DateTimeFormatInfo;

#endregion Using Directives

namespace SyriRen.Werks
{
    #region Classes

    /// <summary>
    /// Camera with ActiveX Control base class.
    /// </summary>
    public partial class CCamera : ICamera, ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService, IDisposable
    {
        /// <summary>
        /// Sets up per-camera state without touching any device: overlay defaults, the control
        /// block that the refresh methods later fill, motion detection init, the segment index and
        /// a stream-start timer.
        /// </summary>
        public CCamera(sbyte s8CamIdx)
        {
            m_s8CamIndex = s8CamIdx;

            OverlayTextColor = Color.White;
            OverlayTextAlign = TextAlign.TopLeft;

            // m_strCamCtrl must exist before either refresh method runs, because both write
            // product ID and image settings straight into it.
            m_strCamCtrl = new strCamCtrl();

            MD_Init();

            IlluminationMode = Illumination.NotDefined;

            m_videoSegments = new VideoSegmentsIndex(this, G.VideoFileManager);

            // Infinite due time and infinite period leave the timer disarmed, so StartVideoStream
            // runs from it only after its schedule is changed with Change.
            _startVideoStream = new Timer(StartVideoStream, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Runs the three steps in a fixed order: the before-refresh stores the device, credentials
        /// and RTSP port, then the stream starts, then the after-refresh reads settings back. The
        /// archiver is added only after all three return. An exception from the before-refresh, for
        /// example from the factory settings fix, ends the method before the stream starts.
        /// </summary>
        public void ConfigureAndStreamWasatchCamera(IMeldeToCamera wasatchCamera)
        {
            G.WerksEventLog.Write(
                String.Format(CultureInfo.InvariantCulture, ">>>>> ConfigureAndStreamWasatchCamera, start, {0}",
                              wasatchCamera.DeviceUniqueId));

            RefreshForWasatchCamera_BeforeStartVideoStream(wasatchCamera);
            // Calls the timer's callback directly, so the stream starts at once instead of waiting
            // for the timer.
            StartVideoStream(0L);
            RefreshForWasatchCamera_AfterStartVideoStream(wasatchCamera);

            MeldeToMediaRecordingArchiveManager.AddArchiverForCamera(this);

            G.WerksEventLog.Write(
                String.Format(CultureInfo.InvariantCulture, ">>>>> ConfigureAndStreamWasatchCamera, end, {0}",
                              wasatchCamera.DeviceUniqueId));
        }

        /// <summary>
        /// Copies the device's identity and network data into this camera's fields and reads RTSP
        /// credentials from the security service. It then matches a HomePlug adapter by MAC, sets
        /// DiscoveryState and reads the RTSP port. Last, it applies the factory settings fix, adds
        /// the device to CMeldeToDxCam and registers for device events.
        /// </summary>
        public void RefreshForWasatchCamera_BeforeStartVideoStream(IMeldeToCamera wasatchCamera)
        {
            m_wasatchCamera = wasatchCamera;

            // The firmware device type enum is stored as its numeric value in the product ID
            // field; DeviceType and IsWasatchCamera compare against the same enum.
            m_strCamCtrl.u16ProductID = (ushort)wasatchCamera.LookupFirmwareDeviceType();

            // System.Version throws on a null or unparsable string. This line is outside any try,
            // so such a failure ends the refresh before any credentials, discovery state or port
            // are set.
            m_wasatchCameraSoftwareVersion = new Version(m_wasatchCamera.DeviceSoftwareVersion);
            m_strMacAddress_Camera = m_wasatchCamera.DeviceUniqueId;
            strAssignedName = m_wasatchCamera.DeviceName;
            m_strIPAddress = m_wasatchCamera.DevicePrimaryNetworkAddress;

            // The service is found by name and cast with as. If it is missing or of another type,
            // the credentials and HomePlug fields keep whatever values they had before.
            IDormeRaSecurityService securityService =
                DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as
                IDormeRaSecurityService;
            if (securityService != null)
            {
                // Both branches fill the same two RTSP fields. Which pair is used depends only on
                // the service's UsingDefaultCredentials flag.
                if (securityService.UsingDefaultCredentials)
                {
                    securityService.GetDefaultCredentials(out m_wasatchCameraRtspUsername,
                                                         out m_wasatchCameraRtspPassword);
                }
                else
                {
                    securityService.GetCurrentCredentials(out m_wasatchCameraRtspUsername,
                                                         out m_wasatchCameraRtspPassword);
                }

                IMeldeToNetworkInterfaceHomePlug networkInterfaceHomePlug = securityService.NetworkInterfaceHomePlug;
                // Remote adapters are scanned only when the local interface reports that a
                // HomePlug device is present.
                if (networkInterfaceHomePlug.IsHomePlugDeviceFound)
                {
                    IMeldeToStringList homePlugRemoteDevices = networkInterfaceHomePlug.HomePlugRemoteDevices;
                    // For each remote adapter, its details are looked up and the camera identity
                    // it reports is compared with this camera's MAC. The first match wins, and
                    // later adapters are not checked.
                    for (int i = 0; i < homePlugRemoteDevices.Count; i++)
                    {
                        string camera = String.Empty;
                        // These initial values are placeholders; the out call overwrites every one
                        // of them.
                        Double powerlineDataRate = -1;
                        int signalStrength = 0;
                        string manufacturer = String.Empty;
                        string deviceType = String.Empty;
                        string deviceVersion = String.Empty;
                        networkInterfaceHomePlug.FindHomePlugRemoteDeviceInfo(homePlugRemoteDevices[i], out camera,
                                                                              out powerlineDataRate, out signalStrength,
                                                                              out manufacturer, out deviceType,
                                                                              out deviceVersion);
                        // The comparison ignores case, so a camera MAC of "AA-BB" matches an
                        // adapter reporting "aa-bb".
                        if (String.Compare(m_strMacAddress_Camera, camera, true, CultureInfo.InvariantCulture) == 0)
                        {
                            m_strMacAddress_HomePlugAV = homePlugRemoteDevices[i];
                            m_strManufactureInfo_HomePlugAV = manufacturer;
                            m_strDeviceTypeInfo_HomePlugAV = deviceType;
                            m_strDeviceVersion_HomePlugAV = deviceVersion;

                            // The data rate is formatted with two decimals, so 85.333 is logged as
                            // 85.33.
                            G.MsgToEventLog(
                                String.Format(CultureInfo.InvariantCulture,
                                                             "Camera: {0}, Power Supply: {1}, Powerline Data Rate: ({2:f2}).",
                                                             camera, homePlugRemoteDevices[i],
                                                             powerlineDataRate), false);
                            break;
                        }
                    }
                }
            }

            // A detected and enabled device becomes DetectedAndReady, a detected but disabled one
            // becomes DetectedButDisabled, and an undetected one becomes NotDetected whatever its
            // enabled flag.
            bool deviceDetected = wasatchCamera.DeviceDetected;
            bool deviceEnabled = wasatchCamera.DeviceEnabled;
            if (deviceDetected && deviceEnabled)
            {
                DiscoveryState = DiscovState.DetectedAndReady;
            }
            else if (deviceDetected)
            {
                DiscoveryState = DiscovState.DetectedButDisabled;
            }
            else
            {
                DiscoveryState = DiscovState.NotDetected;
            }

            try
            {
                // Resetting to the default first means a device with no RTSP_Direct method, or no
                // Port item, gets the default rather than a port left over from an earlier
                // refresh.
                m_wasatchCameraRtspPort = _wasatchCameraRtspPortDefault;

                IMeldeToStringToInterfaceMap_IMeldeToMediaFormat availableLiveMediaFormats;
                IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod availableLiveMediaDeliveryMethods;
                wasatchCamera.GetAvailableLiveMediaStreamsInfo(out availableLiveMediaFormats,
                                                               out availableLiveMediaDeliveryMethods);
                if (availableLiveMediaDeliveryMethods.Contains("RTSP_Direct"))
                {
                    IMeldeToMediaDeliveryMethod rtspDeliveryMethod =
                        availableLiveMediaDeliveryMethods["RTSP_Direct"];
                    if (rtspDeliveryMethod.ContainsDataItem("Port"))
                    {
                        int port = m_wasatchCameraRtspPort;
                        // TryParse writes 0 to port when it fails, but the field is assigned only
                        // on success. So "554" gives 554, while "abc" leaves the default in place.
                        if (
                            int.TryParse(
                                rtspDeliveryMethod["Port"],
                                out port))
                        {
                            m_wasatchCameraRtspPort = port;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so the refresh still goes on to the
                // factory fix and event registration with the port as set so far.
                G.WerksEventLog.Write(LogLevel.Exception,
                                     String.Format(
                                         CultureInfo.InvariantCulture,
                                         "Exception getting video configuration for Wasatch Camera in {0}.{1}.\r\n{2}",
                                         MethodBase.GetCurrentMethod().DeclaringType.Name,
                                         MethodBase.GetCurrentMethod().Name, exception));
            }

            // This step must follow the version parse above, because the fix decides by comparing
            // m_wasatchCameraSoftwareVersion.
            FixFactorySettingsIssueIfNeeded(wasatchCamera);

            CMeldeToDxCam.AddDevice(wasatchCamera.DeviceUniqueId);

            // Registration is guarded inside, so repeated refreshes of the same camera do not
            // subscribe the relays twice.
            RegisterForWasatchCameraEvents();
        }

        /// <summary>
        /// Runs at most once per camera, guarded by m_fixedFactorySettingsIssue. The flag is set at
        /// once for other device types, for any other firmware version, or when the device reports
        /// valid default credentials. Otherwise the device's video, audio and PTZ settings are
        /// rewritten and then the flag is set. Any exception is logged and rethrown, so the calling
        /// refresh stops before CMeldeToDxCam.AddDevice and event registration.
        /// </summary>
        public void FixFactorySettingsIssueIfNeeded(IMeldeToCamera wasatchCamera)
        {
            try
            {
                if (!m_fixedFactorySettingsIssue)
                {
                    FirmwareDeviceType deviceType = wasatchCamera.LookupFirmwareDeviceType();
                    // Only these three device types can need the reset; every other type is marked
                    // as fixed without any device call.
                    if ((deviceType != FirmwareDeviceType.WasatchOutdoorCamera) &&
                        (deviceType != FirmwareDeviceType.WasatchIndoorCamera) &&
                        (deviceType != FirmwareDeviceType.Wasatch700x))
                    {
                        m_fixedFactorySettingsIssue = true;
                    }
                    else if (m_wasatchCameraSoftwareVersion != new Version(3, 0, 167))
                    {
                        m_fixedFactorySettingsIssue = true;
                    }
                    else
                    {
                        // These defaults matter when the device does not implement
                        // IDormeRaWasatchCameraDevice: validCredentials stays false, so the reset
                        // branch below runs.
                        bool validCredentials = false;
                        bool usingDefaultCredentials = false;
                        string firmwareVersion = null;
                        OnlineConnectionStatus onlineConnectionStatus = 0;
                        OnlineStatus onlineStatus = 0;
                        OnlineStreamingStatus onlineStreamingStatus = 0;
                        string ipAddress = null;
                        string macAddress = null;
                        Guid connectId = new Guid();
                        string connectStatus = null;

                        IDormeRaWasatchCameraDevice wasatchCameraClient =
                            wasatchCamera as IDormeRaWasatchCameraDevice;
                        if (wasatchCameraClient != null)
                        {
                            wasatchCameraClient.NvrCoreClient.GetOnlineConfiguration(
                                out validCredentials,
                                out usingDefaultCredentials,
                                out firmwareVersion,
                                out onlineConnectionStatus,
                                out onlineStatus,
                                out onlineStreamingStatus,
                                out ipAddress,
                                out macAddress,
                                out connectId,
                                out connectStatus);
                        }

                        // Skipping the reset needs both valid and default credentials; every other
                        // combination resets the settings.
                        if (validCredentials && usingDefaultCredentials)
                        {
                            m_fixedFactorySettingsIssue = true;
                        }
                        else
                        {
                            G.WerksEventLog.Write(LogLevel.Diagnostic,
                                                 String.Format(CultureInfo.InvariantCulture,
                                                               "Discovered {0} ({1}) with {2} firmware that we haven't marked as having the factory settings issue fix applied (that we've determined probably needs it).  Resetting some settings to their defaults.",
                                                               m_strAssignedName, m_strMacAddress_Camera,
                                                               m_wasatchCameraSoftwareVersion));

                            // The values below go to VideoSettings.Set by position, so they must
                            // stay in the order flip, mirror, auto levels, brightness, contrast,
                            // night vision, line frequency.
                            bool videoFlip = false;
                            bool videoMirror = false;
                            bool autoLevels = true;
                            int brightness = 50;
                            int contrast = 50;
                            TriStateBoolean nightVision = TriStateBoolean.Auto;
                            int lineFrequency = -1;
                            wasatchCamera.VideoSettings.Set(videoFlip, videoMirror, autoLevels, brightness, contrast,
                                                            nightVision, lineFrequency);

                            // Passed by position to AudioSettings.Set in the order enabled, noise
                            // filter, microphone gain.
                            bool audioEnabled = false;
                            bool noiseFilterEnabled = false;
                            int microphoneGain = 50;
                            wasatchCamera.AudioSettings.Set(audioEnabled, noiseFilterEnabled, microphoneGain);

                            // set the following settings to the defaults: .CurrentPosition=.HomePosition
                            wasatchCamera.VideoPtz.CurrentPosition = wasatchCamera.VideoPtz.HomePosition;

                            // The stored audio disclaimer setting is reset in the same step that
                            // turns audio off on the device.
                            G.Settings.ResetAudioDisclaimer();

                            // The flag is set only after every device write has succeeded. If one
                            // throws, the flag stays false, and the next refresh tries the whole
                            // reset again.
                            m_fixedFactorySettingsIssue = true;

                            G.WerksEventLog.Write(LogLevel.Diagnostic,
                                                 String.Format(CultureInfo.InvariantCulture,
                                                               "Successfully fixed the factory settings issue for {0} ({1}).",
                                                               m_strAssignedName, m_strMacAddress_Camera));
                        }
                    }

                    // Reached whenever the flag was clear on entry, including for other device
                    // types. The main form's PTZ view is refreshed only when this camera is the
                    // selected one.
                    if (G.WindowMgr.SelectedCameraNumber == s8CameraNumber)
                    {
                        G.MainForm.RefreshPtz();
                    }
                }
            }
            catch (Exception exception)
            {
                G.WerksEventLog.Write(LogLevel.Exception,
                                     String.Format(
                                         CultureInfo.InvariantCulture,
                                         "Exception fixing factory MP settings issue in {0}.{1}.\r\n{2}",
                                         MethodBase.GetCurrentMethod().DeclaringType.Name,
                                         MethodBase.GetCurrentMethod().Name, exception));
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Reads the device's current settings into local fields in three phases. Settings are read
        /// inside one try, so a failure skips the remaining reads and leaves those fields at their
        /// earlier values. The SD card probe follows in its own try, then the firmware check.
        /// </summary>
        public void RefreshForWasatchCamera_AfterStartVideoStream(IMeldeToCamera wasatchCamera)
        {
            try
            {
                IMeldeToCameraVideoSettings videoSettings = wasatchCamera.VideoSettings;
                if (videoSettings != null)
                {
                    // Booleans are stored in the control block as bytes, 1 for true and 0 for
                    // false.
                    m_strCamCtrl.bImageFlip = (byte) (videoSettings.Flip ? 1 : 0);
                    m_strCamCtrl.bImageMirror = (byte) (videoSettings.Mirror ? 1 : 0);
                    m_strCamCtrl.bAutoBrightness = (byte) (videoSettings.AutoLevelsEnabled ? 1 : 0);
                    m_strCamCtrl.u16Brightness = (ushort) videoSettings.Brightness;
                    m_strCamCtrl.u16Contrast = (ushort) videoSettings.Contrast;
                    m_strCamCtrl.u16SensorSizeH = (ushort) videoSettings.SensorSize.Width;
                    m_strCamCtrl.u16SensorSizeV = (ushort) videoSettings.SensorSize.Height;
                    // The mapping is Disabled to 1, Enabled to 2, and Auto or any other value to
                    // 0. When night vision is unavailable, u8DayNightMode keeps its earlier value.
                    if (videoSettings.IsNightVisionAvailable)
                    {
                        switch (videoSettings.NightVisionEnabled)
                        {
                            case TriStateBoolean.Disabled:
                                m_strCamCtrl.u8DayNightMode = 1;
                                break;
                            case TriStateBoolean.Enabled:
                                m_strCamCtrl.u8DayNightMode = 2;
                                break;
                            default:
                                m_strCamCtrl.u8DayNightMode = 0;
                                break;
                        }
                    }
                }

                IMeldeToCameraAudioSettings audioSettings = wasatchCamera.AudioSettings;
                if (audioSettings != null)
                {
                    AudioEnabled = audioSettings.AudioEnabled;
                }

                IMeldeToCameraVideoPtz videoPtz = wasatchCamera.VideoPtz;
                if (videoPtz != null)
                {
                    // The zoom limits and current position replace the defaults set when the
                    // fields were declared.
                    m_ptzZoomInMaxSize = videoPtz.MaxZoomIn.ToSize();
                    m_ptzZoomOutMaxSize = videoPtz.MaxZoomOut.ToSize();
                    m_ptzPosition = videoPtz.CurrentPosition.ToRectangle();
                }

                IMeldeToCameraAlertSettings alertSettings = wasatchCamera.AlertSettings;

                IMeldeToWasatchCamera wasatchCameraInterface = wasatchCamera as IMeldeToWasatchCamera;
                if (wasatchCameraInterface != null)
                {
                    IMeldeToCameraWasatchSettings wasatchSettings = wasatchCameraInterface.WasatchSettings;
                    if (wasatchSettings != null)
                    {
                        // The motion LED byte is 1 only when the LED both exists and is on;
                        // otherwise it is 0.
                        m_strCamCtrl.bEnableMotionLED = (wasatchSettings.IsMotionLedAvailable &&
                                                        wasatchSettings.MotionLedEnabled)
                                                            ? (byte) 1
                                                            : (byte) 0;
                        m_bEnableStatusLEDs = wasatchSettings.IsStatusLedAvailable && wasatchSettings.StatusLedEnabled;
                    }
                }
            }
            catch (Exception exception)
            {
                G.WerksEventLog.Write(LogLevel.Exception,
                                     String.Format(
                                         CultureInfo.InvariantCulture,
                                         ">>>>> Exception getting camera settings for Wasatch Camera in {0}.{1}.\r\n{2}",
                                         MethodBase.GetCurrentMethod().DeclaringType.Name,
                                         MethodBase.GetCurrentMethod().Name, exception));
            }

            // Asks the recording service for a summary and copies the file system's IsReady flag.
            // DirectoryNotFoundException means not ready, and COMException is treated as ready.
            // Any other exception leaves this method, so CheckForNewFirmware is skipped.
            try
            {
                IDormeRaWasatchCameraDevice wasatchCameraClient =
                    wasatchCamera as IDormeRaWasatchCameraDevice;
                if (wasatchCameraClient != null)
                {
                    IMeldeToMediaRecordingManagement nvrCoreClient =
                        wasatchCameraClient.NvrCoreClient as IMeldeToMediaRecordingManagement;

                    IMeldeToMediaRecordingFileSystemInformation recordingFileSystem = null;
                    nvrCoreClient.ProduceMediaRecordingSummary(
                        true,
                        0, 0,
                        null,
                        null,
                        out recordingFileSystem);

                    IsSDCardReady = recordingFileSystem.IsReady;
                }
            }
            catch (DirectoryNotFoundException)
            {
                IsSDCardReady = false;
            }
            catch (COMException)
            {
                IsSDCardReady = true;
            }

            // Runs only after both phases, and only if the SD card probe did not throw an uncaught
            // exception.
            CheckForNewFirmware();
        }

        public IMeldeToCamera WasatchCamera
        {
            get { return m_wasatchCamera; }
        }

        /// <summary>
        /// True only for the four Wasatch types listed here. It is based on DeviceType, so the
        /// result follows whatever product ID the refresh methods stored.
        /// </summary>
        public bool IsWasatchCamera
        {
            get
            {
                return (DeviceType == FirmwareDeviceType.WasatchUnknown) ||
                       (DeviceType == FirmwareDeviceType.WasatchIndoorCamera) ||
                       (DeviceType == FirmwareDeviceType.WasatchOutdoorCamera) ||
                       (DeviceType == FirmwareDeviceType.WasatchIndoorNightVisionCamera);
            }
        }

        public bool RegisteredForWasatchCameraEvents
        {
            // The handler field is non-null only between RegisterForWasatchCameraEvents and
            // UnregisterForWasatchCameraEvents.
            get { return m_wasatchCameraEventHandler != null; }
        }

        /// <summary>
        /// Does nothing if this camera is already registered. Otherwise it adopts the device only
        /// when none is stored yet, copying its product ID, version and IP address, but not its MAC
        /// or name, and then registers for events.
        /// </summary>
        public void RegisterForWasatchCameraEventsForUndetectedCamera(IMeldeToCamera wasatchCamera)
        {
            if (m_wasatchCameraEventHandler == null)
            {
                G.WerksEventLog.WriteInvariant(LogLevel.Diagnostic,
                                              "{0} for {1}. CCamera instance is not registered for Wasatch Client SDK events, so register now. (m_wasatchCamera==null): {2}",
                                              FormatInvariantLogger.GetFullName(MethodInfo.GetCurrentMethod()),
                                              wasatchCamera.DeviceUniqueId, m_wasatchCamera == null);

                if (m_wasatchCamera == null)
                {
                    m_wasatchCamera = wasatchCamera;

                    m_strCamCtrl.u16ProductID = (ushort) wasatchCamera.LookupFirmwareDeviceType();

                    // The same version parse as in the before-refresh; an unparsable string throws
                    // here before registration happens.
                    m_wasatchCameraSoftwareVersion = new Version(m_wasatchCamera.DeviceSoftwareVersion);
                    m_strIPAddress = m_wasatchCamera.DevicePrimaryNetworkAddress;
                }

                RegisterForWasatchCameraEvents();
            }
        }

        /// <summary>
        /// Creates the handler and attaches all seven relays. The null guard makes repeated calls
        /// harmless, and each relay is subscribed exactly once.
        /// </summary>
        public void RegisterForWasatchCameraEvents()
        {
            if (m_wasatchCameraEventHandler == null)
            {
                m_wasatchCameraEventHandler = MeldeToCameraEventHandler.CreateAndRegisterForEvents(this);

                m_wasatchCameraEventHandler.MediaRecordingStartingEvent += WasatchCameraEventHandler_MediaRecordingStartingEvent;
                m_wasatchCameraEventHandler.MediaRecordingStartedEvent += WasatchCameraEventHandler_MediaRecordingStartedEvent;
                m_wasatchCameraEventHandler.MediaRecordingMotionDetectedAlertEvent += WasatchCameraEventHandler_MediaRecordingMotionDetectedAlertEvent;
                m_wasatchCameraEventHandler.MediaRecordingEndedEvent += WasatchCameraEventHandler_MediaRecordingEndedEvent;
                m_wasatchCameraEventHandler.AudioEnabledChangedEvent += WasatchCameraEventHandler_AudioEnabledChangedEvent;
                m_wasatchCameraEventHandler.VideoFlipChangedEvent += WasatchCameraEventHandler_VideoFlipChangedEvent;
                m_wasatchCameraEventHandler.VideoMirrorChangedEvent += WasatchCameraEventHandler_VideoMirrorChangedEvent;
            }
        }

        /// <summary>
        /// Detaches every relay before unregistering the handler. Clearing the field afterwards
        /// lets a later registration build a fresh handler, and makes
        /// RegisteredForWasatchCameraEvents report false.
        /// </summary>
        public void UnregisterForWasatchCameraEvents()
        {
            if (m_wasatchCameraEventHandler != null)
            {
                m_wasatchCameraEventHandler.MediaRecordingStartingEvent -= WasatchCameraEventHandler_MediaRecordingStartingEvent;
                m_wasatchCameraEventHandler.MediaRecordingStartedEvent -= WasatchCameraEventHandler_MediaRecordingStartedEvent;
                m_wasatchCameraEventHandler.MediaRecordingMotionDetectedAlertEvent -= WasatchCameraEventHandler_MediaRecordingMotionDetectedAlertEvent;
                m_wasatchCameraEventHandler.MediaRecordingEndedEvent -= WasatchCameraEventHandler_MediaRecordingEndedEvent;
                m_wasatchCameraEventHandler.AudioEnabledChangedEvent -= WasatchCameraEventHandler_AudioEnabledChangedEvent;
                m_wasatchCameraEventHandler.VideoFlipChangedEvent -= WasatchCameraEventHandler_VideoFlipChangedEvent;
                m_wasatchCameraEventHandler.VideoMirrorChangedEvent -= WasatchCameraEventHandler_VideoMirrorChangedEvent;

                m_wasatchCameraEventHandler.UnregisterForEvents();
                m_wasatchCameraEventHandler = null;
            }
        }

        /// <summary>
        /// Each relay raises the device event again with this camera as the sender. EventHelper
        /// raises it asynchronously and logs to WerksEventLog.
        /// </summary>
        private void WasatchCameraEventHandler_MediaRecordingStartingEvent(object sender,
                                                                           MediaRecordingStartingEventArgs e)
        {
            EventHelper.FireEventAsync(MediaRecordingStartingEvent, this, e, G.WerksEventLog);
        }

        private void WasatchCameraEventHandler_MediaRecordingStartedEvent(object sender,
                                                                          MediaRecordingStartedEventArgs e)
        {
            EventHelper.FireEventAsync(MediaRecordingStartedEvent, this, e, G.WerksEventLog);
        }

        private void WasatchCameraEventHandler_MediaRecordingMotionDetectedAlertEvent(
            object sender,
            MediaRecordingMotionDetectedAlertEventArgs e)
        {
            EventHelper.FireEventAsync(MediaRecordingMotionDetectedAlertEvent, this, e, G.WerksEventLog);
        }

        private void WasatchCameraEventHandler_MediaRecordingEndedEvent(object sender, MediaRecordingEndedEventArgs e)
        {
            EventHelper.FireEventAsync(MediaRecordingEndedEvent, this, e, G.WerksEventLog);
        }

        /// <summary>
        /// Only enabling audio has side effects. If the main form's volume is at or below -4000 it
        /// is raised to -2000, so -5000 becomes -2000 while -3000 stays the same. The stream is
        /// then restarted. Disabling audio is only relayed.
        /// </summary>
        private void WasatchCameraEventHandler_AudioEnabledChangedEvent(object sender, BoolPropertyChangedEventArgs e)
        {
            if (e.NewValue) // audio has been enabled
            {
                if (G.MainForm.CurrentVolume <= -4000L)
                {
                    G.MainForm.CurrentVolume = -2000L;
                }

                StartVideoStream(0L);
            }

            EventHelper.FireEventAsync(AudioEnabledChangedEvent, this, e, G.WerksEventLog);
        }

        private void WasatchCameraEventHandler_VideoFlipChangedEvent(object sender, BoolPropertyChangedEventArgs e)
        {
            // The flip and mirror events have custom accessors, so the relays raise the private
            // backing delegates rather than the events themselves.
            EventHelper.FireEventAsync(m_videoFlipChangedEvent, this, e, G.WerksEventLog);
        }

        private void WasatchCameraEventHandler_VideoMirrorChangedEvent(object sender, BoolPropertyChangedEventArgs e)
        {
            EventHelper.FireEventAsync(m_videoMirrorChangedEvent, this, e, G.WerksEventLog);
        }

        #region Member Variables

        /// <summary>
        /// Holds "None" until the before-refresh copies the device's MAC into it; the HomePlug
        /// match compares adapters against this field.
        /// </summary>
        private string m_strMacAddress_Camera = string.Format(CultureInfo.InvariantCulture, "None");
        /// <summary>
        /// These four HomePlug fields stay empty unless an adapter reporting this camera's MAC is
        /// found.
        /// </summary>
        private string m_strMacAddress_HomePlugAV = string.Empty;
        private string m_strManufactureInfo_HomePlugAV = string.Empty;
        private string m_strDeviceTypeInfo_HomePlugAV = string.Empty;
        private string m_strDeviceVersion_HomePlugAV = string.Empty;

        private sbyte m_s8CameraNumber = -1;
        private string m_strAssignedName = string.Empty;
        private string m_strDevicePassword = string.Empty;

        private RandomizedRetryInterval _videoStreamRetry = new RandomizedRetryInterval(2, 20, 1.5, 1D, 1);

        /// <summary>
        /// Treated as ready until the after-refresh probe replaces it.
        /// </summary>
        private bool m_isSdCardReady = true;

        private bool m_bEnableStatusLEDs = true;

        private bool m_bEnabled_Live_User = true;
        private long m_s64DeletionTimeStamp = -1;

        private short m_SetMotDetCmd_Result_Status = -1;

        private Rectangle m_LastLiveVideoFramePtzPosition = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// Stays 0.0 until a refresh parses the device's version string; the factory fix compares
        /// against this field.
        /// </summary>
        private Version m_wasatchCameraSoftwareVersion = new Version(0, 0);

        /// <summary>
        /// Set to the default both here and at the start of each port lookup in the before-refresh.
        /// </summary>
        private int m_wasatchCameraRtspPort = _wasatchCameraRtspPortDefault;

        private UInt16 m_u16MinMotionForEmail_Manual = 1;
        private UInt16 m_u16MaxFrequencyForEmail_Manual = 300;
        private DateTime m_dtLastEmailNotification = DateTime.MinValue;
        private FirmwareUpdateResult m_FirmwareUpdateCurrentState = FirmwareUpdateResult.RESULT_NONE;
        private TimeSpan m_minMotionForMotionDetectedEvent = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Backing delegates for the two custom events below; the flip and mirror relays invoke
        /// these directly.
        /// </summary>
        private EventHandler<BoolPropertyChangedEventArgs> m_videoFlipChangedEvent;
        private EventHandler<BoolPropertyChangedEventArgs> m_videoMirrorChangedEvent;

        #endregion Member Variables

        /// <summary>
        /// Custom accessors store subscribers in m_videoFlipChangedEvent so the relay can raise
        /// them.
        /// </summary>
        public event EventHandler<BoolPropertyChangedEventArgs> VideoFlipChangedEvent
        {
            add { m_videoFlipChangedEvent += value; }
            remove { m_videoFlipChangedEvent -= value; }
        }

        public event EventHandler<BoolPropertyChangedEventArgs> VideoMirrorChangedEvent
        {
            add { m_videoMirrorChangedEvent += value; }
            remove { m_videoMirrorChangedEvent -= value; }
        }

        private PersObj m_PersObj = PersObj.Camera;

        #region Member Variables
        private bool m_bEnabled_Playback = true;
        private DateTime m_lastDiscoveryStateChangeTime = DateTime.Now;

        #endregion Member Variables

        #region Thread Safety
        private readonly object m_lockUPnP_BoolProperty = new object();

        #endregion Thread Safety

        /// <summary>
        /// The PTZ position and both zoom limits start from C.Res_VGA_640_480 until the
        /// after-refresh reads the device's values.
        /// </summary>
        private Rectangle m_ptzPosition = new Rectangle(Point.Empty, C.Res_VGA_640_480);

        private Size m_ptzZoomOutMaxSize = C.Res_VGA_640_480;
        private Size m_ptzZoomInMaxSize = C.Res_VGA_640_480;

        #region Private Properties

        private List<PtzPreset> m_ptzPresets = new List<PtzPreset>();

        #endregion Private Properties
    }

    #endregion
}
