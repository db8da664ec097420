/*
 * Wraps a native video engine that is reached through a COM interface and created on first use,
 * and passes each camera's calls, keyed by a device ID string, on to it. A locked static list of
 * registered device IDs lets volume, mute, pause, rate and release calls go to every camera. Those
 * loops work on a copied array, so no lock is held while the engine is called. The constructor
 * registers three callbacks, through which the engine asks for target windows, reports stream
 * events and sends log text. Still frames arrive as unmanaged bitmaps that are copied and freed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// The program's side of the DirectShow video engine: one graph per camera, named by the
    /// camera's MAC address, for live video, playback of recorded files, overlays (title, border
    /// and motion zones) and still images. The engine is created on first use.
    /// </summary>
    public class CMeldeToDxCam
    {
        #region Graphics adapters

        /// <summary>
        /// Describes one graphics adapter as the engine reports it. The property order follows the
        /// native interface's layout.
        /// </summary>
        [ComImport, Guid("934f8803-ad96-420b-82e9-770888e7fc15"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IGraphicsAdapterInformationItem
        {
            string Driver { get; }
            string Description { get; }
            string DeviceName { get; }
            /// <summary>
            /// The four version parts packed two per DWORD, most significant first.
            /// </summary>
            long DriverVersion { get; }
            uint VendorId { get; }
            uint DeviceId { get; }
            uint SubSysId { get; }
            uint Revision { get; }
            Guid DeviceIdentifier { get; }
            uint WHQLLevel { get; }
        }

        [ComImport, Guid("517a549d-a4a9-4d06-aeac-5826d188b0db"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IGraphicsAdapterInformationList
        {
            int Count { get; }
            IGraphicsAdapterInformationItem this[int index] { get; }
        }

        /// <summary>
        /// The high 32 bits hold major and minor and the low 32 bits hold build and revision, 16
        /// bits each. For example, 0x0001000200030004 gives high 0x00010002, which is 1.2, and low
        /// 0x00030004, which is .3.4, so 1.2.3.4. The &amp; 0xFFFF masks drop the sign bits that an
        /// arithmetic shift of a negative int brings in.
        /// </summary>
        public static Version VersionFromGRAPHICSADAPTERDRIVERVERSION(long driverVersion)
        {
            int high = (int)(driverVersion >> 32);
            int low = (int)driverVersion;
            return new Version((high >> 16) & 0xFFFF, high & 0xFFFF, (low >> 16) & 0xFFFF, low & 0xFFFF);
        }

        public static void FindGraphicsAdaptersInformation(out IGraphicsAdapterInformationList list)
        {
            // A failure HRESULT becomes an exception. On success the engine has filled list.
            Marshal.ThrowExceptionForHR(DxCam.FindGraphicsAdaptersInformation(out list));
        }

        #endregion

        /// <summary>
        /// Steps one camera's playback by one frame on a thread-pool thread and signals the event
        /// when done.
        /// </summary>
        public class FrameStepOperation
        {
            private readonly string m_deviceID;
            private readonly ManualResetEvent m_doneEvent;

            public FrameStepOperation(string deviceID, ManualResetEvent doneEvent)
            {
                m_deviceID = deviceID;
                m_doneEvent = doneEvent;
            }

            /// <summary>
            /// Read both results only after the done event is set. After an exception Succeeded
            /// stays false and ChangeInPos100NS stays 0.
            /// </summary>
            public bool Succeeded { get; private set; }

            public long ChangeInPos100NS { get; private set; }

            public void ThreadPoolCallback(object state)
            {
                try
                {
                    long changeInPos;
                    // Counts any success HRESULT, S_FALSE included, as success.
                    Succeeded = DxCam.IncrementOneFrame_Wasatch(m_deviceID, out changeInPos) >= 0;
                    ChangeInPos100NS = changeInPos;
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Frame step failed for {0}.\r\n{1}", m_deviceID, ex));
                }
                finally
                {
                    // Set in finally, so a thread waiting on the event is released even when the
                    // step throws.
                    m_doneEvent.Set();
                }
            }
        }

        /// <summary>
        /// Native factory that returns an HRESULT and hands out the engine interface.
        /// </summary>
        [DllImport("DxCam_service_module.dll")]
        private static extern int CreateMeldeToDxCam([MarshalAs(UnmanagedType.Interface)] out ICMeldeToDxCamDll dxCam);

        /// <summary>
        /// Live streams that end or fail are started again after this many milliseconds.
        /// </summary>
        private const long s_liveRestartDelayMs = 5000;

        /// <summary>
        /// Guards both the lazy creation of s_dxCam and every access to s_devices.
        /// </summary>
        private static readonly object s_lock = new object();
        private static ICMeldeToDxCamDll s_dxCam;
        /// <summary>
        /// Device IDs registered through AddDevice, used by the calls that act on every camera.
        /// </summary>
        private static readonly List<string> s_devices = new List<string>();

        // The engine holds these callbacks; the fields keep them from being collected.
        private static CB_GetTargetWindow_Wasatch s_cbGetTargetWindow;
        private static CB_EventNotify_Wasatch s_cbEventNotify;
        private static CB_DebugMessage s_cbDebugMessage;

        /// <summary>
        /// Hands the engine its callbacks and initializes it; G creates the one instance at start-up.
        /// </summary>
        public CMeldeToDxCam()
        {
            // Updates the splash text first, so the splash screen shows this step while the engine
            // starts.
            G.GetInstance().ChangeSplashTextAndProgress(Resources.SplashScreenMsg_InitDxCam);

            s_cbGetTargetWindow = GetTargetWindow;
            s_cbEventNotify = EventNotify;
            s_cbDebugMessage = DebugMessage;
            // The delegates are stored in the fields above before they are passed, and the
            // callbacks are in place before InitDxCam starts the engine.
            DxCam.SetCallbackFunctions_Wasatch(s_cbGetTargetWindow, s_cbEventNotify, s_cbDebugMessage);
            DxCam.InitDxCam(false);
        }

        private static ICMeldeToDxCamDll DxCam
        {
            get
            {
                lock (s_lock)
                {
                    // Creating inside the lock means concurrent first callers share one engine
                    // instance.
                    if (s_dxCam == null)
                    {
                        Marshal.ThrowExceptionForHR(CreateMeldeToDxCam(out s_dxCam));
                    }
                    return s_dxCam;
                }
            }
        }

        private static string[] Devices
        {
            get
            {
                lock (s_lock)
                {
                    // Returns a copy, so callers can loop and call the engine without the lock
                    // while AddDevice and RemoveDevice change the list.
                    return s_devices.ToArray();
                }
            }
        }

        #region Engine callbacks

        private static IntPtr GetTargetWindow(string deviceID)
        {
            // Called by the engine to find the window to render into. An unknown device, or no
            // camera manager yet, gives IntPtr.Zero.
            CCamera camera = G.CameraMgr != null ? G.CameraMgr.MacAddress2Camera(deviceID) : null;
            return camera != null ? camera.GetTargetWindow() : IntPtr.Zero;
        }

        /// <summary>
        /// The end of a played file moves playback on; the end or failure of a live stream starts
        /// the stream again.
        /// </summary>
        private static void EventNotify(string deviceID, long eventCode, long param2, long param1)
        {
            CCamera camera = G.CameraMgr != null ? G.CameraMgr.MacAddress2Camera(deviceID) : null;
            if (camera == null)
            {
                return;
            }

            // Only these three event codes are acted on; every other code is ignored.
            switch ((DSEventCodes)eventCode)
            {
                case DSEventCodes.EC_COMPLETE:
                case DSEventCodes.EC_ERRORABORT:
                case DSEventCodes.EC_STREAM_ERROR_STOPPED:
                    // A camera with a file loaded is treated as playback, and the event counts as
                    // the end of the file, even if a live stream flag is also set.
                    if (camera.PB_State != CCamera.PlaybackState.State_NoFile)
                    {
                        G.CameraMgr.Playback_EOFReceived(camera);
                    }
                    else if (camera.bStreamingActive)
                    {
                        // param1 is logged in hex with the event name. A live stream that is not
                        // marked active is left stopped.
                        G.WerksEventLog.Write(LogLevel.Warning, string.Format(CultureInfo.InvariantCulture, "Live video of {0} stopped ({1}, 0x{2:X}), restarting it", deviceID, (DSEventCodes)eventCode, param1));
                        camera.bStreamingActive = false;
                        camera.StartVideoStream(s_liveRestartDelayMs);
                    }
                    break;
            }
        }

        private static void DebugMessage(string msg, bool bIsAbnormal)
        {
            G.MsgToEventLog(msg, bIsAbnormal);
        }

        #endregion

        #region Devices and live video

        public static void AddDevice(string deviceID)
        {
            lock (s_lock)
            {
                // A repeated ID is kept once in the list, but the engine's AddDeviceID is still
                // called each time.
                if (!s_devices.Contains(deviceID))
                {
                    s_devices.Add(deviceID);
                }
            }
            // Called outside the lock, so a slow engine call does not block other users of s_lock.
            DxCam.AddDeviceID(deviceID);
        }

        public static void RemoveDevice(string deviceID)
        {
            lock (s_lock)
            {
                // Removing an unknown ID leaves the list as it is, and the engine is still told to
                // remove it.
                s_devices.Remove(deviceID);
            }
            DxCam.RemoveDeviceID(deviceID);
        }

        /// <summary>
        /// Throws when the graph cannot be built, so that the caller retries.
        /// </summary>
        public static void InitGraph_Live(string deviceID, string rtspUrl, long volume)
        {
            Marshal.ThrowExceptionForHR(DxCam.InitGraph_Live_Wasatch(deviceID, rtspUrl, volume));
        }

        /// <summary>
        /// Stops the device's video and waits until its graph is torn down.
        /// </summary>
        public static void ReleaseAndInit_Device(string deviceID)
        {
            DxCam.ReleaseAndInit_Device_Wasatch(deviceID);
        }

        public static void ReleaseAndInit_Device_Async(string deviceID)
        {
            // Returns at once. The blocking teardown runs on a thread-pool thread.
            ThreadPool.QueueUserWorkItem(state => ReleaseAndInit_Device(deviceID));
        }

        public static void ReleaseAndInit_Devices_All()
        {
            foreach (string deviceID in Devices)
            {
                // Tears the devices down one after another, each waiting for its graph to be
                // released.
                ReleaseAndInit_Device(deviceID);
            }
        }

        public static void SetVolume(long volume)
        {
            foreach (string deviceID in Devices)
            {
                DxCam.SetVolume_Wasatch(deviceID, volume);
            }
        }

        /// <summary>
        /// Only the selected camera is heard; every other camera is muted.
        /// </summary>
        public static void SetSelectedDevice(string deviceID)
        {
            foreach (string device in Devices)
            {
                // Mutes every device whose ID differs. An ID that is not registered, or null,
                // mutes them all.
                DxCam.SetMute_Wasatch(device, device != deviceID);
            }
        }

        public static void SetTargetWindow(string deviceID, IntPtr hwnd, bool bSameWindowCheck)
        {
            DxCam.SetTargetWindow_Wasatch(deviceID, hwnd, bSameWindowCheck);
        }

        /// <summary>
        /// Paints the device's video into its window. Returns false when called off the main
        /// window's thread, so that the caller paints again from there.
        /// </summary>
        public static bool OnPaint(string deviceID, bool bPaintVideo)
        {
            // InvokeRequired is true off the main window's thread. With no main window yet,
            // painting goes ahead on any thread.
            if (G.MainForm != null && G.MainForm.InvokeRequired)
            {
                return false;
            }
            // With bPaintVideo false, the call returns true without painting.
            if (bPaintVideo)
            {
                DxCam.OnPaint_Wasatch(deviceID);
            }
            return true;
        }

        public static void SetRenderer(string preferredRenderer)
        {
            DxCam.SetRenderer_Wasatch(preferredRenderer);
        }

        public static void ReleaseDxCam()
        {
            DxCam.ReleaseDxCam();
        }

        public static void GetOperatingSystemFullVersionString(out string operatingSystemVersion)
        {
            DxCam.GetOperatingSystemFullVersionString(out operatingSystemVersion);
        }

        public static void GetOperatingSystemPlatformName(out string platformName)
        {
            DxCam.GetOperatingSystemPlatformName(out platformName);
        }

        #endregion

        #region Overlays

        public static void VMR_RefreshOverlay(string deviceID)
        {
            DxCam.VMR_RefreshOverlay_Wasatch(deviceID);
        }

        public static void Overlay_SetText(string deviceID, string overlayText, TextAlign overlayTextAlign, int overlayTextColor)
        {
            DxCam.Overlay_SetText_Wasatch(deviceID, overlayText, overlayTextAlign, overlayTextColor);
        }

        public static void Overlay_UpdateBorder(string deviceID, int lineColor, bool enabled)
        {
            DxCam.Overlay_UpdateBorder_Wasatch(deviceID, lineColor, enabled);
        }

        public static void Overlay_HideMotionZones(string deviceID, bool hide)
        {
            DxCam.Overlay_HideMotionZones_Wasatch(deviceID, hide);
        }

        public static void Overlay_ForceDrawAllMotionZones(string deviceID, bool forceDrawAll)
        {
            DxCam.Overlay_ForceDrawAllMotionZones_Wasatch(deviceID, forceDrawAll);
        }

        public static void Overlay_AddNewMotionZoneRect(string deviceID, short id, short left, short top, short right, short bottom, bool hasMotion, bool isSelected)
        {
            DxCam.Overlay_AddNewMotionZoneRect_Wasatch(deviceID, id, left, top, right, bottom, hasMotion, isSelected);
        }

        public static void Overlay_SetMotionZoneHasMotion(string deviceID, short id, bool hasMotion)
        {
            DxCam.Overlay_SetMotionZoneHasMotion_Wasatch(deviceID, id, hasMotion);
        }

        public static void Overlay_SetMotionZoneSelected(string deviceID, short id, bool isSelected)
        {
            DxCam.Overlay_SetMotionZoneSelected_Wasatch(deviceID, id, isSelected);
        }

        public static void Overlay_DeleteMotionZone(string deviceID, short id)
        {
            DxCam.Overlay_DeleteMotionZone_Wasatch(deviceID, id);
        }

        public static void Overlay_ClearAllMotionZones(string deviceID)
        {
            DxCam.Overlay_ClearAllMotionZones_Wasatch(deviceID);
        }

        public static void Overlay_ClearMotionForAllMotionZones(string deviceID)
        {
            DxCam.Overlay_ClearMotionForAllMotionZones_Wasatch(deviceID);
        }

        #endregion

        #region Playback

        /// <summary>
        /// Throws when the file cannot be opened.
        /// </summary>
        public static void OpenFileForPlayback(string deviceID, string fileLocation, long volume)
        {
            Marshal.ThrowExceptionForHR(DxCam.OpenFileForPlayback_Wasatch(deviceID, fileLocation, volume));
        }

        public static void StartPlayback(string deviceID)
        {
            DxCam.StartPlayback_Wasatch(deviceID);
        }

        public static void PausePlayback()
        {
            foreach (string deviceID in Devices)
            {
                // Pausing acts on every registered device, while StartPlayback starts one.
                DxCam.PausePlayback_Wasatch(deviceID);
            }
        }

        public static void SetPlaybackFilePosition(string deviceID, long s64FilePosition)
        {
            DxCam.SetPlaybackFilePosition_Wasatch(deviceID, s64FilePosition);
        }

        /// <summary>
        /// All cameras play at the same rate; 1.0 is normal speed.
        /// </summary>
        public static void SetPlaybackRate(double ffRate)
        {
            foreach (string deviceID in Devices)
            {
                DxCam.SetPlaybackRate_Wasatch(deviceID, ffRate);
            }
        }

        public static void GetLastKeyframeTime(string deviceID, out long changeInPos100NS)
        {
            DxCam.GetLastKeyframeTime_Wasatch(deviceID, out changeInPos100NS);
        }

        /// <summary>
        /// Throws when no thumbnail can be read from the file.
        /// </summary>
        public static void ExtractThumbnailFromMp4File(string filePath, int destinationQuality, out ISample thumbnail)
        {
            Marshal.ThrowExceptionForHR(DxCam.ExtractThumbnailFromMp4File(filePath, destinationQuality, out thumbnail));
        }

        #endregion

        #region Still images

        /// <summary>
        /// The frame the device's window shows now, or null when there is none. The engine hands
        /// over a packed DIB (BITMAPINFOHEADER and pixels), which is freed here.
        /// </summary>
        public static Bitmap GetCurrentVMRImage(string deviceID)
        {
            // The engine returns IntPtr.Zero when it has no current frame.
            IntPtr dib = DxCam.VMR_GetCurrentImage_AsBitmap_Wasatch(deviceID);
            if (dib == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                // Fields of the BITMAPINFOHEADER at the start of the block: biSize at offset 0,
                // biWidth at 4, biHeight at 8 and the 16-bit biBitCount at 14. The pixels start
                // headerSize bytes in.
                int headerSize = Marshal.ReadInt32(dib, 0);
                int width = Marshal.ReadInt32(dib, 4);
                int height = Marshal.ReadInt32(dib, 8);
                int bitCount = Marshal.ReadInt16(dib, 14);
                // Rows are padded to whole 4-byte words. For example, width 641 at 24 bits gives
                // (15384 + 31) / 32 = 481 words, so 1924 bytes, one more than the 1923 bytes of
                // pixels.
                int stride = ((width * bitCount + 31) / 32) * 4;
                // A bit count of 32 maps to 32bpp RGB, and every other bit count is read as 24bpp.
                PixelFormat format = (bitCount == 32) ? PixelFormat.Format32bppRgb : PixelFormat.Format24bppRgb;
                // This wrapper reads pixels straight from the unmanaged block. The copy below must
                // be made before the finally frees that block.
                using (Bitmap frame = new Bitmap(width, Math.Abs(height), stride, format, new IntPtr(dib.ToInt64() + headerSize)))
                {
                    // Copies the pixels into a bitmap that GDI+ owns, which outlives the freed
                    // block.
                    Bitmap image = new Bitmap(frame);
                    // A positive height means the rows are stored bottom-up.
                    if (height > 0)
                    {
                        image.RotateFlip(RotateFlipType.RotateNoneFlipY);
                    }
                    return image;
                }
            }
            finally
            {
                // Frees the block with the COM task allocator on both the return and the exception
                // path.
                Marshal.FreeCoTaskMem(dib);
            }
        }

        public static Bitmap GetCurrentVMRImage(string deviceID, int width, int height)
        {
            // The full-size frame is disposed once the resized copy exists. A missing frame gives
            // null.
            using (Bitmap image = GetCurrentVMRImage(deviceID))
            {
                return (image != null) ? ResizeImage(image, width, height) : null;
            }
        }

        /// <summary>
        /// A new bitmap of the given size with the image drawn across all of it; the source is
        /// left as it is.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap image, int width, int height)
        {
            // The image is stretched to the target size, so a size with a different aspect ratio
            // distorts it.
            Bitmap resized = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(resized))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(0, 0, width, height));
            }
            return resized;
        }

        #endregion
    }
}
