using System;
using System.Text;
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web;

using ICSharpCode.SharpZipLib.Zip;

using SyriRen.Logging;

using SyriRen.Werks.Utilities;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Diagnostics;

namespace SyriRen.Werks
{
    public partial class CCamera : ICamera, ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService, IDisposable
    {
        #region SyriRen Camera
        /// <summary>
        /// Timer callback that starts live video streaming for this camera, or stops it
        /// when the application state doesn't allow live viewing. A failed start is
        /// retried after a randomized interval.
        /// </summary>
        private void StartVideoStream(object state)
        {
            SyriRenCultureManager.SetThreadCulture();

            if (G.bAppTerminating)
            {
                return;
            }

            // Any one of these conditions stops live video, and it also resets the retry back-off
            // so a later start begins from the first interval.
            if (DiscoveryState != DiscovState.DetectedAndReady
                || G.MainForm.DvssMode != DvssModes.LiveView
                || G.MainForm.WindowState == FormWindowState.Minimized
                || G.MainForm.UserHidden
                || !bEnabled_Live
                || G.SystemEventsHandler.IsScreenSaverRunning
                || G.SystemEventsHandler.IsSessionLocked
                || G.SystemEventsHandler.IsSessionRemote)
            {
                G.WerksEventLog.Write(string.Format(CultureInfo.InvariantCulture,
                    "{0}: video shouldn't be running? DiscoveryState:{1} DvssMode:{2} WindowState:{3} G.MainForm.UserHidden: {4} bEnabled_Live:{5} ScreenSaver:{6} SessionLocked:{7} SessionRemote:{8}",
                    MethodBase.GetCurrentMethod().Name, DiscoveryState, G.MainForm.DvssMode, G.MainForm.WindowState,
                    G.MainForm.UserHidden, bEnabled_Live, G.SystemEventsHandler.IsScreenSaverRunning,
                    G.SystemEventsHandler.IsSessionLocked, G.SystemEventsHandler.IsSessionRemote));
                // The stop is asynchronous, so the stream may still be tearing down when this
                // callback returns.
                StopVideoStreamAsync();
                _videoStreamRetry.Reset();
                return;
            }

            // The stream URL carries the credentials; the logged URL doesn't
            string streamUrl = string.Empty;
            string loggedUrl = string.Empty;
            if (m_bUseLowResolution)
            {
                // The user name and password are URL-encoded as UTF-8 so that ':' and '@' in them
                // don't break the userinfo part of the URL.
                streamUrl = string.Format("{0}://{1}:{2}@{3}:{4}/LowResolutionVideo",
                    G.CameraMgr.StreamingProtocol,
                    HttpUtility.UrlEncode(m_wasatchCameraRtspUsername, Encoding.UTF8),
                    HttpUtility.UrlEncode(m_wasatchCameraRtspPassword, Encoding.UTF8),
                    strIPAddress, m_wasatchCameraRtspPort);
                loggedUrl = string.Format("{0}://{1}:{2}/LowResolutionVideo",
                    G.CameraMgr.StreamingProtocol, strIPAddress, m_wasatchCameraRtspPort);
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "Camera {0}, IP: {1} started streaming with  Low Resolution Video",
                    strAssignedName, strIPAddress), false);
            }
            else
            {
                streamUrl = string.Format("{0}://{1}:{2}@{3}:{4}/HighResolutionVideo",
                    G.CameraMgr.StreamingProtocol,
                    HttpUtility.UrlEncode(m_wasatchCameraRtspUsername, Encoding.UTF8),
                    HttpUtility.UrlEncode(m_wasatchCameraRtspPassword, Encoding.UTF8),
                    strIPAddress, m_wasatchCameraRtspPort);
                loggedUrl = string.Format("{0}://{1}:{2}/HighResolutionVideo",
                    G.CameraMgr.StreamingProtocol, strIPAddress, m_wasatchCameraRtspPort);
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "Camera {0}, IP: {1} started streaming with  High Resolution Video",
                    strAssignedName, strIPAddress), false);
            }

            try
            {
                // The full URL is passed to the graph because it contains the credentials. Only
                // loggedUrl goes into the event log.
                Wasatch.CMeldeToDxCam.InitGraph_Live(strMacAddress_Camera, streamUrl, G.MainForm.CurrentVolume);
                G.WerksEventLog.Write(string.Format(CultureInfo.InvariantCulture,
                    "{0}: video started for camera {1}, {2}",
                    MethodBase.GetCurrentMethod().Name, strMacAddress_Camera, loggedUrl));
                bStreamingActive = true;
            }
            catch (Exception)
            {
                try
                {
                    // A failed start asks for an asynchronous device release and re-init, then
                    // falls through to the retry below.
                    Wasatch.CMeldeToDxCam.ReleaseAndInit_Device_Async(strMacAddress_Camera);
                }
                catch
                {
                    // the device reset is best effort only
                }

                try
                {
                    bStreamingActive = false;
                }
                catch
                {
                    return;
                }
            }

            if (!bStreamingActive)
            {
                // The retry interval is in seconds and is converted to msec. For example, 7
                // becomes 7000.
                long delay = _videoStreamRetry.GetNextInterval() * 1000;
                G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
                    "Attempting video streaming again for {0} ({1}) in {2} msec",
                    strAssignedName, strMacAddress_Camera, delay));
                // This calls the public overload, which re-arms the one-shot timer. It does not
                // recurse, so the callback returns before the next attempt.
                StartVideoStream(delay);
                return;
            }

            // The back-off resets only after a successful start. Failures keep growing the next
            // interval.
            _videoStreamRetry.Reset();
        }

        /// <summary>
        /// Schedules the start of the video streaming after the given delay (msec).
        /// </summary>
        public void StartVideoStream(long delay)
        {
            _startVideoStream.Change(delay, Timeout.Infinite);
        }
        #endregion

        #region Camera
        /// <summary>
        /// Raised when clearing the UPnP detection of this camera has completed.
        /// </summary>
        public event EventHandler OnUPnPDetected_ClearComplete;

        /// <summary>
        /// Used to start a complete shut down of the context and underlying GUI
        /// elements. This method runs the process on a separate thread because
        /// otherwise it will deadlock on irrelevant GUI (outside of our window)
        /// components. The only elements that comprise our application that can
        /// interfere with this orderly shut down are those owned by our form and
        /// all of it's user controls - our app GUI.
        /// </summary>
        public void UPnPDetected_Clear()
        {
            // NOT detected
            if (m_discoveryState == DiscovState.NotDetected)
            {
                // shouldn't happen
                Debug.Assert(false);

                // notify the caller
                if (OnUPnPDetected_ClearComplete != null)
                {
                    // The not-detected case still raises the completion event synchronously, so
                    // waiters always get exactly one notification.
                    OnUPnPDetected_ClearComplete(this, EventArgs.Empty);
                }

                // leave
                return;
            }

            // Detection is in progress
            DiscoveryState = DiscovState.CancelInProgress;

            // The teardown runs on its own thread so the caller isn't blocked. State is already
            // CancelInProgress, so StartVideoStream stops instead of starting.
            Thread t = new Thread(UPnPDetected_Clear_NewThread);
            t.Name = string.Format(CultureInfo.InvariantCulture,
                "Cam {0}, UPnPDetected_Clear_NewThread", m_s8CameraNumber);
            // Starting threads is serialized through a shared lock with the rest of the
            // application.
            lock (G.Lock_ThreadCreation)
            {
                t.Start();
            }
        }

        /// <summary>
        /// The worker thread that does the actual shut down of the context and
        /// underlying GUI elements.
        /// </summary>
        void UPnPDetected_Clear_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            try
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "Cam {0}, UPnPDetected_Clear_NewThread starting, /H{1}",
                    m_s8CameraNumber, m_s8CamIndex), false);

                // Stop camera video streaming
                StopVideoStreamAsync();

                // Zones are cleared before the state goes back to NotDetected, so a new detection
                // doesn't find stale rectangles.
                Overlay_ClearAllMotionZones();

                // Mark discovery state as "Not Detected."
                DiscoveryState = DiscovState.NotDetected;

                // During shutdown, layout and repaint are skipped because the main form may
                // already be closing.
                if (!G.bAppTerminating)
                {
                    // Re-layout the remaining camera layout.
                    G.WindowMgr.ComputeWindowAssignmentsForActiveLayout(true);

                    // Make sure the main form gets re-painted
                    G.MainForm.Invalidate();
                }
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "Cam {0}, removed from UPnP, /H{1}",
                    m_s8CameraNumber, m_s8CamIndex), false);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
                    "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}",
                    MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name,
                    strCamNameNotNullOrEmpty,
                    strMacAddress_Camera,
                    exc));
            }
            finally
            {
                // Completion is raised from finally, so it fires even after a teardown exception.
                // It is raised asynchronously, off this worker thread.
                SyriRen.Werks.Utilities.EventHelper.FireEventAsync(OnUPnPDetected_ClearComplete, this, EventArgs.Empty, G.WerksEventLog);
            }
        }

        /// <summary>
        /// Issues UPnP firmware reset command to the camera. SyriRen
        /// cameras (also) use UPnP for such resets (other DvSS may reset
        /// the camera firmware with a socket side-band message, direct HTTP
        /// POST command, etc.). After a reset, the device is forgotten by WiAPI,
        /// all services and interpreters shut down, etc.
        /// </summary>
        public bool IssueFirmwareResetToCamera()
        {
            // initialize to failure as baseline
            bool retVal = false;

            // execute if not a Wasatch Frankencamera. The D/Link version of
            // the camera doesn't support UPnP firmware reset.
            if (!IsWasatchCamera)
            {
                // execute if the UPnP interface exists
                if (DeviceUDN != null)
                {
                    // Call the UPnP SetCameraStandbyModeEnabled method
                    retVal = Interop.WiUPnPInterface.WiUPnPCPSetCameraStandbyModeEnabled(DeviceUDN, 1);
                }
                else
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in IssueFirmwareResetToCamera, /H{1}",
                        this.m_s8CameraNumber, this.m_s8CamIndex), true);

                    // leave
                    return false;
                }
            }

            // remove this camera from all video playback until it reappears
            this.UPnPDetected_Clear();

            // return success or failure
            return retVal;
        }

        public bool SetCamCtrlStructure(strCamCtrl s)
        {
            // Camera control settings are not model specific, so we can set it on
            // all supported models. But Wasatch cameras don't implement UPnP, so
            // we just copy the changes into memory representation and make the
            // settings available via the proper Wasatch abstraction class.
            return this.IsWasatchCamera ? true : Interop.WiUPnPInterface.WiUPnPCPSetCamCtrl(this.DeviceUDN, G.ConvertToBinHex(s));
        }

        /// <summary>
        /// UPnP Camera Control.
        /// </summary>
        public strCamCtrl strCamCtrl { get { return this.m_strCamCtrl; } }

        /// <summary>
        /// Gets the camera firmware version.
        /// </summary>
        public string strFirmwareVersion
        {
            get { return String.Format(CultureInfo.CurrentCulture, "{0}", GetFwVersion()); }
        }

        /// <summary>
        /// Gets and sets the Target Bitrate value.
        /// </summary>
        public ushort u16TargetBitrateKbps
        {
            get
            {
                return IsDetected ? m_strCamCtrl.u16BitRate : (ushort)0;
            }
            set
            {
                if (IsDetected)
                {
                    // Target Bitrate values must be in range 110 to 2000 Kbps.
                    if (value > 2000)
                    {
                        string sMessageText = string.Format(CultureInfo.CurrentCulture,
                            Resources.Camera_InputIgnoredMaxValueIs0Kbps_Format, 2000);
                        G.MainForm.ShowModalMessageBox(sMessageText, Resources.Camera_InputError, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        return;
                    }
                    else if (value < 110)
                    {
                        string sMessageText = string.Format(CultureInfo.CurrentCulture,
                            Resources.Camera_InputIgnoredMinValueIs0Kbps_Format, 110);
                        G.MainForm.ShowModalMessageBox(sMessageText, Resources.Camera_InputError, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        return;
                    }

                    // The cache is updated before the DeviceUDN check, so a null UDN leaves memory
                    // and camera out of step.
                    m_strCamCtrl.u16BitRate = value;
                    // No need to refresh on a Wasatch Frankencamera, since live viewing does the latest status refresh
                    if (!IsWasatchCamera)
                    {
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in u16TargetBitrateKbps:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }
                        // setcamctrl - Set the hardware parameters
                        SetCamCtrlStructure(m_strCamCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets the Frame Rate value.
        /// </summary>
        public ushort u16FrameRateX10
        {
            get
            {
                return IsDetected ? m_strCamCtrl.u16FrameRateX10 : (ushort)0;
            }
            set
            {
                if (IsDetected)
                {
                    // Frame rate must be reported as fps range is 0.5 to 15 fps
                    if (value > 150)
                    {
                        string sMessageText = string.Format(CultureInfo.CurrentCulture,
                            Resources.Camera_InputIgnoredMaxValueIs0Fps_Format, 15.0);
                        G.MainForm.ShowModalMessageBox(sMessageText, Resources.Camera_InputError, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        return;
                    }
                    else if (value < 5)
                    {
                        string sMessageText = string.Format(CultureInfo.CurrentCulture,
                            Resources.Camera_InputIgnoredMinValueIs0Fps_Format, 0.5);
                        G.MainForm.ShowModalMessageBox(sMessageText, Resources.Camera_InputError, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        return;
                    }

                    m_strCamCtrl.u16FrameRateX10 = value;
                    // Will not work for the Wasatch cameras as the CMeldeToDxCam wrapper does not have support
                    // for this property. The WC overrides the proper DetectAndGetCapabilitiesAndStatus. For now
                    // do nothing.
                    if (!IsWasatchCamera)
                    {
                        // Falls in here for all SyriRen cameras (use UPnP)
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in u16FrameRateX10:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }
                        // setcamctrl - Set the hardware parameters
                        SetCamCtrlStructure(m_strCamCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets the active Image Resolution.
        /// </summary>
        public Size ImageRes
        {
            get
            {
                return IsDetected ? new Size((int)m_strCamCtrl.u16ImageResH, (int)m_strCamCtrl.u16ImageResV) : new Size(0, 0);
            }
            set
            {
                if (IsDetected)
                {
                    if (value.Height != (int)m_strCamCtrl.u16ImageResV || value.Width != (int)m_strCamCtrl.u16ImageResH)
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                            "Cam {0}, ImageRes:Set changing res from {1} to {2} via UPnP, /H{3}",
                            m_s8CameraNumber, new Size((int)m_strCamCtrl.u16ImageResH, (int)m_strCamCtrl.u16ImageResV),
                            value, m_s8CamIndex), false);

                        // The casts to ushort wrap negative or oversized sizes without an error.
                        m_strCamCtrl.u16ImageResH = (ushort)value.Width;
                        m_strCamCtrl.u16ImageResV = (ushort)value.Height;
                        // No need to refresh since it is done as part of the video streaming (live viewing)
                        if (!IsWasatchCamera)
                        {
                            if (DeviceUDN == null)
                            {
                                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                    "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in ImageRes:Set, /H{1}",
                                    m_s8CameraNumber, m_s8CamIndex), true);
                                return;
                            }
                            // setcamctrl - Set the hardware parameters
                            SetCamCtrlStructure(m_strCamCtrl);
                        }
                    }
                }
            }
        }

        public CamRes CamResolution
        {
            get
            {
                ushort width = this.m_strCamCtrl.u16ImageResH;

                // If this is changed, you need to modify GetResolutionDescription = > MetadataCsv
                if (width == C.Res_VGA_640_480.Width)
                {
                    return CamRes.VGA_640x480;
                }
                else if (width == C.Res_CIF_352_288.Width)
                {
                    return CamRes.CIF_352x288;
                }
                else if (width == C.Res_QVGA_320_240.Width)
                {
                    return CamRes.QVGA_320x240;
                }
                else if (width == C.Res_QCIF_176_144.Width)
                {
                    return CamRes.QCIF_176x144;
                }
                else if (width == C.Res_QSIF_160_120.Width)
                {
                    return CamRes.QSIF_160x120;
                }
                else
                {
                    return CamRes.Other;
                }
            }
        }

        /// <summary>
        /// Gets and sets a switch to enable or disable Auto Brightness compensation
        /// in the camera. Controlled through the UPnP protocol.
        /// </summary>
        public bool bAutoBrightness
        {
            get
            {
                if (!IsDetected) return false;

                return m_strCamCtrl.bAutoBrightness == 0 ? false : true;
            }
            set
            {
                if (IsDetected)
                {
                    m_strCamCtrl.bAutoBrightness = value == true ? (byte)1 : (byte)0;
                    // Wasatch camera does not need/implement UPNP. But
                    // we don't have a way to set the auto brightness via the CMeldeToDxCam right now
                    // so we don't save the value to the camera for now. For SyriRen brodabcand cameras we
                    // do now want to save the value this way.
                    if (!IsWasatchCamera)
                    {
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in bAutoBrightness:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }
                        // setcamctrl - Set the hardware parameters
                        SetCamCtrlStructure(m_strCamCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets a switch to enable or disable camera image flipping
        /// mode, controlled through the UPnP protocol.
        /// </summary>
        public bool bImageFlip
        {
            get
            {
                if (!IsDetected) return false;

                // WHY is this needed? WHY CAN't'we just return the value!!!
                lock (m_lockUPnP_BoolProperty)
                {
                    return m_strCamCtrl.bImageFlip == 1;
                }
            }
            set
            {
                // WHY is this needed? WHY CAN't'we just set the value!!!
                lock (m_lockUPnP_BoolProperty)
                {
                    m_strCamCtrl.bImageFlip = (value == true) ? (byte)1 : (byte)0;
                }

                if (IsDetected)
                {
                    // Wasatch cameras don't need or implement this. Implement this when we do...
                    if (!IsWasatchCamera)
                    {
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in bImageFlip:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }
                        // setimageflip - Set the hardware parameters
                        Interop.WiUPnPInterface.WiUPnPCPSetImageFlip(DeviceUDN, value == true ? 1 : 0);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets a switch to enable or disable camera image mirroring
        /// mode, controlled through the UPnP protocol.
        /// </summary>
        public bool bImageMirror
        {
            get
            {
                if (!IsDetected) return false;

                // WHY is this needed? WHY CAN't'we just return the value!!!
                lock (m_lockUPnP_BoolProperty)
                {
                    return m_strCamCtrl.bImageMirror == 1;
                }
            }
            set
            {
                // WHY is this needed? WHY CAN't'we just set the value!!!
                lock (m_lockUPnP_BoolProperty)
                {
                    m_strCamCtrl.bImageMirror = (value == true) ? (byte)1 : (byte)0;
                }

                if (IsDetected)
                {
                    // Wasatch cameras don't need or implement this. Implement this when we do...
                    if (!this.IsWasatchCamera)
                    {
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in bImageMirror:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }
                        // setimagemirror - Set the hardware parameters
                        Interop.WiUPnPInterface.WiUPnPCPSetImageMirror(DeviceUDN, value == true ? 1 : 0);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets a switch to enable the blue and red lights on
        /// the camera, controlled through the UPnP protocol.
        /// </summary>
        public bool bEnableStatusLEDs
        {
            get
            {
                // When undetected, the getter reports true (LEDs on) rather than false like the
                // other switches.
                if (!IsDetected) return true;

                // WHY is this needed? WHY CAN't'we just return the value!!!
                lock (m_lockUPnP_BoolProperty)
                {
                    return m_bEnableStatusLEDs;
                }
            }
            set
            {
                // WHY is this needed? WHY CAN't'we just return the value!!!
                lock (m_lockUPnP_BoolProperty)
                {
                    m_bEnableStatusLEDs = value;
                }
                if (IsDetected)
                {
                    // Wasatch cameras don't need or implement this. Implement this when we do...
                    if (!this.IsWasatchCamera)
                    {
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in bEnableStatusLEDs:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }
                        switch (this.DeviceType)
                        {
                            case FirmwareDeviceType.SyriRenStandardCamera:
                            case FirmwareDeviceType.SyriRenStandardPoECamera:
                                {
                                    // UPnP SetLedsEnable
                                    if (GetFwVersion() >= new Version(1, 54))
                                    {
                                        Interop.WiUPnPInterface.WiUPnPCPSetLedsEnable(DeviceUDN, value == true ? 1 : 0);
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
        }

        public bool bEnableMotionLED
        {
            get
            {
                // WHY is this needed? WHY CAN't'we just return the value!!!
                lock (m_lockUPnP_BoolProperty)
                {
                    return m_strCamCtrl.bEnableMotionLED == 1;
                }
            }
            set
            {
                // WHY is this needed? WHY CAN't'we just return the value!!!
                lock (m_lockUPnP_BoolProperty)
                {
                    m_strCamCtrl.bEnableMotionLED = value == true ? (byte)1 : (byte)0;
                }
                if (IsDetected)
                {
                    // Wasatch cameras don't need or implement this. Implement this when we do...
                    if (!this.IsWasatchCamera)
                    {
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in bEnableMotionLED:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }

                        // UPnP SetMoDetLed
                        Interop.WiUPnPInterface.WiUPnPCPSetMoDetLed(DeviceUDN, value == true ? 1 : 0);
                    }
                }
            }
        }


        /// <summary>
        /// Gets and sets the illumination mode.
        /// </summary>
        public Illumination IlluminationMode
        {
            get
            {
                if (!IsDetected) return Illumination.Auto;

                if ((DeviceType != FirmwareDeviceType.SyriRenDayNightCamera)
                    && (DeviceType != FirmwareDeviceType.SyriRenDayNightPoECamera))
                    return Illumination.Auto;

                return (Illumination)m_strCamCtrl.u8DayNightMode;
            }
            set
            {
                if (!IsDetected) return;

                // Non-day/night models silently ignore the mode and always report Auto.
                if ((DeviceType != FirmwareDeviceType.SyriRenDayNightCamera)
                    && (DeviceType != FirmwareDeviceType.SyriRenDayNightPoECamera))
                    return;

                m_strCamCtrl.u8DayNightMode = (byte)value;
                // Wasatch cameras don't need or implement this
                Interop.WiUPnPInterface.WiUPnPCPSetDayNightMode(DeviceUDN, (int)value);
            }
        }

        public ushort u16CameraBrightness
        {
            get
            {
                return IsDetected ? m_strCamCtrl.u16Brightness : (ushort)0;
            }
            set
            {
                if (IsDetected)
                {
                    m_strCamCtrl.u16Brightness = value;
                    // No need to refresh on a Wasatch Frankencamera, since live viewing does a refresh
                    if (!IsWasatchCamera)
                    {
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in CameraBrightness:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }
                        // setcamctrl - Set the hardware parameters
                        SetCamCtrlStructure(m_strCamCtrl);
                    }
                }
            }
        }

        public ushort u16CameraContrast
        {
            get
            {
                return IsDetected ? m_strCamCtrl.u16Contrast : (ushort)0;
            }
            set
            {
                if (IsDetected)
                {
                    m_strCamCtrl.u16Contrast = value;
                    // No need to refresh on a Wasatch Frankencamera, since live viewing does a refresh
                    if (!IsWasatchCamera)
                    {
                        if (DeviceUDN == null)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in CameraContrast:Set, /H{1}",
                                m_s8CameraNumber, m_s8CamIndex), true);
                            return;
                        }
                        // setcamctrl - Set the hardware parameters
                        SetCamCtrlStructure(m_strCamCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the HomePlugAV MAC Address.
        /// </summary>
        public string strMacAddress_HomePlugAV
        {
            get
            {
                return m_strMacAddress_HomePlugAV;
            }
        }

        /// <summary>
        /// Gets the HomePlugAV Manufacturer Information.
        /// </summary>
        public string strManufactureInfo_HomePlugAV
        {
            get
            {
                return m_strManufactureInfo_HomePlugAV;
            }
        }

        /// <summary>
        /// Gets the HomePlugAV Device Type Information.
        /// </summary>
        public string strDeviceTypeInfo_HomePlugAV
        {
            get
            {
                return m_strDeviceTypeInfo_HomePlugAV;
            }
        }

        /// <summary>
        /// Gets the HomePlugAV Device Version Number.
        /// </summary>
        public string strDeviceVersion_HomePlugAV
        {
            get
            {
                return m_strDeviceVersion_HomePlugAV;
            }
        }

        /// <summary>
        /// Gets whether HomePlugAV has discovery support.
        /// </summary>
        public bool bHasPlMac
        {
            get
            {
                // Empty, all-zero, broadcast and the two error markers all count as having no
                // powerline MAC.
                return !string.IsNullOrEmpty(m_strMacAddress_HomePlugAV)
                        && m_strMacAddress_HomePlugAV != "00-00-00-00-00-00"
                        && m_strMacAddress_HomePlugAV != "FF-FF-FF-FF-FF-FF"
                        && m_strMacAddress_HomePlugAV != "UPNP_ERROR"
                        && m_strMacAddress_HomePlugAV != "NOT_POWERSUPPLY";
            }
        }
        #endregion

        #region Camera/ICamera
        /// <summary>
        /// Get Camera Control UPnP Structure using UPnP
        /// </summary>
        /// <returns></returns>
        public bool GetCamCtrlStructure()
        {
            // Wasatch Franken-cameras don't implement UPnP
            if (this.IsWasatchCamera)
            {
                // There is nothing in m_strCamCtrl, since we don't call them, 
                // except for something like the low resolution flag, but that's NOT
                // sufficient to lookup streaming information for the new Monaco test
                // camera at this time.
                return true;
            }

            // execute if the UPnP interface exists
            if (DeviceUDN != null)
            {
                string strBinHexCamCtrl;
                if (!Interop.WiUPnPInterface.WiUPnPCPGetCamCtrl(DeviceUDN, out strBinHexCamCtrl))
                {
                    // Output to log file
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "Cam {0}, WiUPnPCPGetCamCtrl call failed in GetCamCtrlStructure, /H{1}",
                        this.m_s8CameraNumber, this.m_s8CamIndex), true);
                    return false;
                }

                if (strBinHexCamCtrl == null || strBinHexCamCtrl.Length == 0)
                {
                    // GetCamCtrlStructure_Hex Command Failure
                    // Output to log file
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "Cam {0}, GetCamCtrlStructure_Hex command failure, /H{1}",
                        this.m_s8CameraNumber, this.m_s8CamIndex), true);
                    return false;
                }
                else
                // GetCamCtrlStructure_Hex Command Success
                {
                    // 2 characters in the string represent 1 byte; 8 bytes in the CamCtrlStructure
                    IntPtr pUnmanaged = IntPtr.Zero;
                    try
                    {
                        // Allocate a block of memory of the same size as our managed struct
                        int structSize = Marshal.SizeOf(m_strCamCtrl);
                        pUnmanaged = Marshal.AllocHGlobal(structSize);
                        Marshal.Copy(new byte[structSize], 0, pUnmanaged, structSize);

                        // Convert string to a byte array
                        byte[] binHexCamCtrl = G.ConvertFromBinHex(strBinHexCamCtrl);

                        // Copy the bytes from this unmanaged memory to our struct,
                        // never more than the struct can hold
                        int copyLength = (binHexCamCtrl == null) ? 0 : Math.Min(binHexCamCtrl.Length, structSize);
                        if (copyLength > 0)
                        {
                            Marshal.Copy(binHexCamCtrl, 0, pUnmanaged, copyLength);
                        }

                        // Copy the unmanaged structure to our managed structure
                        this.m_strCamCtrl = (strCamCtrl)Marshal.PtrToStructure(pUnmanaged, typeof(strCamCtrl));

                        // For some reason, the UPnP structure does not
                        // always set the camera control _Version_ before 1.29
                        if (GetFwVersion() < new Version(1, 29))
                        {
                            m_strCamCtrl.u8Version = 1;
                        }
                    }
                    finally
                    {
                        // The finally block runs even when conversion or marshalling throws, so
                        // the HGlobal block is always freed exactly once.
                        if (pUnmanaged != IntPtr.Zero)
                        {
                            // Free the allocated memory
                            Marshal.FreeHGlobal(pUnmanaged);
                            pUnmanaged = IntPtr.Zero;
                        }
                    }
                }
            }
            else
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in GetCamCtrlStructure, /H{1}",
                        this.m_s8CameraNumber, this.m_s8CamIndex), true);

                // leave
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get Motion Detection Rectangle using UPnP.
        /// </summary>
        public void GetMotDetRects()
        {
            if (DeviceUDN == null)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in GetMotDetRects, /H{1}",
                    m_s8CameraNumber, m_s8CamIndex), true);
                return;
            }

            // Zones are cleared for Wasatch cameras too, so those cameras always end up with no
            // zones.
            Overlay_ClearAllMotionZones();

            // Wasatch cameras don't implement this. UPnP is used for SyriRen cameras only
            if (!this.IsWasatchCamera)
            {
                // Get the motion zones from the motion detection array in the camera
                string strMotionDetectionArray;
                // The call's result is ignored, and a null or empty reply leaves the zones
                // cleared.
                Interop.WiUPnPInterface.WiUPnPCPGetMDRects(DeviceUDN, out strMotionDetectionArray);

                // Create the Motion Detection Rectangles array to store motion recording zone data
                HexData2MDRects(strMotionDetectionArray);
            }
        }
        /// <summary>
        /// Convert hex motion detection data to rectangles.
        /// </summary>
        /// <param name="HexData">The hexadecimal motion detection data.</param>
        private void HexData2MDRects(string HexData)
        {
            if (HexData != null && HexData.Length > 0)
            {
                // Each field is four hex characters (the text width of one short), read in the
                // order count, then ID, X, Y, end X, end Y for each rectangle.
                short start = 0;
                short Chars = sizeof(short) * 2; // strings, not bytes so need double the size

                string HexTmp = HexData.Substring(start, Chars);

                // Get the number of rectangles
                sbyte s8NumMDRects = 0;
                // The count field is four hex characters, but the result is narrowed to sbyte.
                s8NumMDRects = (sbyte)G.ConvertFromBinHex(HexTmp, s8NumMDRects.GetType());

                // A count above C.s8MaxMotDetZones, or a negative one, discards every zone; the
                // array is set to null, not emptied.
                if (s8NumMDRects < 0 || s8NumMDRects > C.s8MaxMotDetZones)
                {
                    m_s8NumMotDetRects = 0;
                    m_s8MotDetRects_ArraySize = 0;
                    m_MotDetRects = null;
                    return;
                }

                // Initialize the motion detection rectangles array
                MD_ArrayInit(s8NumMDRects);

                for (sbyte i = 0; i < s8NumMDRects; i++)
                {
                    Rectangle rect = new Rectangle();

                    // Get the ID
                    start += Chars;
                    HexTmp = HexData.Substring(start, Chars);

                    sbyte s8ID = 0;
                    // An ID that converts to a negative sbyte marks a deleted entry.
                    s8ID = (sbyte)G.ConvertFromBinHex(HexTmp, s8ID.GetType());

                    // If the ID is valid, keep proceeding,
                    // and ignore otherwise (it may have been a negative number representing a deleted rectangle)
                    if (s8ID >= 0)
                    {
                        // Get Start X
                        start += Chars;
                        HexTmp = HexData.Substring(start, Chars);
                        rect.X = (int)(G.ConvertFromBinHex(HexTmp, rect.X.GetType()));

                        // Get Start Y
                        start += Chars;
                        HexTmp = HexData.Substring(start, Chars);
                        rect.Y = (int)(G.ConvertFromBinHex(HexTmp, rect.Y.GetType()));

                        // Get End X
                        start += Chars;
                        HexTmp = HexData.Substring(start, Chars);
                        // ControlTool sends end of rectangle instead of width, so calculate
                        rect.Width = (int)(G.ConvertFromBinHex(HexTmp, rect.Width.GetType())) - rect.X + 1;

                        // Get End Y
                        start += Chars;
                        HexTmp = HexData.Substring(start, Chars);
                        // ControlTool sends end of rectangle instead of height, so calculate
                        rect.Height = (int)(G.ConvertFromBinHex(HexTmp, rect.Height.GetType())) - rect.Y + 1;

                        // If this is the last rectangle, then zone 3 will have full alarm checked,
                        // regardless of what it is in the control tool (not intuitive, but what we need).
                        if (i == s8NumMDRects - 1)
                        {
                            MD_AddRect(rect, s8ID, false, true);
                        }
                        else
                        {
                            MD_AddRect(rect, s8ID, false, false);
                        }
                    }
                    else
                    {
                        // Step over the four coordinate fields of the deleted entry
                        start += (short)(Chars * 4);
                    }
                }
            }
        }
        #endregion

        #region ICameraStatus
        /// <summary>
        /// Sets Motion Detection Threshold using UPnP.
        /// </summary>
        /// <param name="u16NewValue"></param>
        public void SetMotDetThreshold(ushort u16NewValue)
        {
            // make sure all SyriRen camera operations affect only our UPnP image of
            // the world to yield multi-threaded concurrency
            if (!IsWasatchCamera)
            {
                // execute if the UPnP interface exists
                if (DeviceUDN == null)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in SetMotDetThreshold, /H{1}",
                        m_s8CameraNumber, m_s8CamIndex), true);

                    return;
                }

                // avoid doing anything when another command is in progress
                if (m_SetMotDetCmd_Result_Status == 0)
                {
                    return;
                }

                // Pass off the UPnP request to a worker thread so as not block the GUI
                // thread.
                FcnU16 fcn = new FcnU16(SetMotDetThreshold_NewThread);
                // BeginInvoke runs the worker on a thread-pool thread. No EndInvoke is called, so
                // exceptions there are not seen here.
                fcn.BeginInvoke(u16NewValue, null, null);
            }
        }

        /// <summary>
        /// Set Motion Detection Threshold using UPnP.
        /// </summary>
        /// <param name="u16NewValue"></param>
        private void SetMotDetThreshold_NewThread(ushort u16NewValue)
        {
            SyriRenCultureManager.SetThreadCulture();

            // store local status here, so we can toss it across to instance
            // variable scope at the end of the operation
            short cmdStatus = -1;

            // If not a Wasatch camera
            if (!IsWasatchCamera)
            {
                // execute if the UPnP interface exists
                if (DeviceUDN == null)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in SetMotDetThreshold_NewThread, /H{1}",
                        m_s8CameraNumber, m_s8CamIndex), true);
                }
                else
                {
                    // set the new motion detection threshold in the camera
                    Interop.WiUPnPInterface.WiUPnPCPSetMotionDetectionThreshold(this.DeviceUDN,
                        (short)u16NewValue, m_SetMotDetCmd_Result_Status, out cmdStatus);
                }
            }
            else
            {
                // The status is used in various ways by non-Wasatch FrankenCamera code, and is
                // intended to mean success with the value 1.
                cmdStatus = 1;
            }

            // store the result
            m_SetMotDetCmd_Result_Status = cmdStatus;

            // keep the new threshold on success, log on failure
            if (cmdStatus == 1)
            {
                // The cached threshold changes only when the camera reports 1. Other non-(-1)
                // values neither update it nor log.
                m_strCamCtrl.u16MotDetThresh = u16NewValue;
            }
            else if (cmdStatus == -1)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "Cam {0}, failure to set MD threshold to {1}, /H{2}",
                    m_s8CameraNumber, u16NewValue, m_s8CamIndex), true);
            }
        }
        #endregion
    }
}
