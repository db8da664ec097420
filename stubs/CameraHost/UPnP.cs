// Stand-in for WiUPnP.dll, the UPnP control point for the UPnP cameras of CameraHost.xml (kind="UPnP"). Once
// started it looks for them every few seconds and on every search: each camera on the network sends its notify
// and, when new, is handed to the program (add sink); a camera that leaves is taken back (remove sink). Each
// camera keeps what the UPnP calls set: its camera control block (read by GetCamCtrl), motion rectangles, LEDs,
// pan/tilt/zoom position and password.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    internal sealed partial class Camera
    {
        /// <summary>
        /// The camera control block as the camera sends it: version, product id, firmware major and minor, image
        /// and sensor sizes, frame rate, bit rate, brightness, contrast and motion threshold (16 bits each, low
        /// byte first), then the auto brightness, motion LED, flip, mirror, motion detection and day/night bytes.
        /// </summary>
        public byte[] CamCtrl;
        public string MotionRects = string.Empty, Challenge, Password;
        public bool LedsEnabled = true, BandwidthTest, FirmwareUpdateArmed;

        public void UPnPDefaults()
        {
            Version firmware = new Version(Firmware);
            ushort productId;
            ushort.TryParse(Entry.ProductId, out productId);
            CamCtrl = new byte[31];
            CamCtrl[0] = 1;
            ushort[] words = { productId, (ushort)firmware.Major, (ushort)firmware.Minor, (ushort)Sensor.Width, (ushort)Sensor.Height, (ushort)Sensor.Width, (ushort)Sensor.Height, 150, (ushort)Entry.Kbps, 50, 50, 50 };
            for (int i = 0; i < words.Length; i++)
            {
                BitConverter.GetBytes(words[i]).CopyTo(CamCtrl, 1 + 2 * i);
            }
            new byte[] { 1, 1, 0, 0, 1, 0 }.CopyTo(CamCtrl, 25);
        }
    }

    internal static class UPnP
    {
        public const int AutoBrightness = 25, MotionLed = 26, Flip = 27, Mirror = 28, MotionDetection = 29, DayNight = 30, MotionThreshold = 23;

        private static readonly HashSet<Camera> s_pool = new HashSet<Camera>();
        private static Delegate s_addSink, s_removeSink, s_bootDevice, s_debugInfo, s_notify;
        private static bool s_accept = true;
        private static Timer s_search;

        public static string Udn(Camera camera)
        {
            return "uuid:CameraHost-" + camera.Entry.Id.Replace("-", string.Empty);
        }

        /// <summary>
        /// The UPnP camera with this UDN that is on the network, or null.
        /// </summary>
        private static Camera Device(string udn)
        {
            return Camera.All.FirstOrDefault(c => c.Entry.IsUPnP && c.Present && Udn(c) == udn);
        }

        private static void Debug(string message)
        {
            Delegate debugInfo = s_debugInfo;
            if (debugInfo != null)
            {
                debugInfo.DynamicInvoke("WiUPnP: " + message, false);
            }
        }

        private static void Search()
        {
            lock (s_pool)
            {
                if (s_search == null)
                {
                    return;
                }
                foreach (Camera camera in Camera.Sync().Where(c => c.Entry.IsUPnP))
                {
                    string udn = Udn(camera);
                    if (camera.Present)
                    {
                        s_notify?.DynamicInvoke(camera.Entry.Id.Replace("-", string.Empty), "http://" + camera.Entry.Address + ":49152/description.xml", udn);
                        if (s_accept && s_pool.Add(camera))
                        {
                            if (camera.CamCtrl == null)
                            {
                                camera.UPnPDefaults();
                            }
                            Debug(string.Format(CultureInfo.InvariantCulture, "found {0} ({1}) at {2}", camera.Name, udn, camera.Entry.Address));
                            s_addSink?.DynamicInvoke(udn, camera.Name, camera.Entry.Address, "urn:schemas-upnp-org:device:Camera:1");
                        }
                    }
                    else if (s_pool.Remove(camera))
                    {
                        Debug(string.Format(CultureInfo.InvariantCulture, "lost {0} ({1})", camera.Name, udn));
                        s_removeSink?.DynamicInvoke(udn);
                    }
                }
            }
        }

        private static Delegate Callback(IntPtr callback, Type type)
        {
            return callback == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(callback, type);
        }

        #region Exports
        public delegate void AddSink([MarshalAs(UnmanagedType.LPStr)] string udn, [MarshalAs(UnmanagedType.LPStr)] string friendlyName, [MarshalAs(UnmanagedType.LPStr)] string ip, [MarshalAs(UnmanagedType.LPStr)] string deviceType);
        public delegate void Udn1([MarshalAs(UnmanagedType.LPStr)] string udn);
        public delegate void DebugInfo([MarshalAs(UnmanagedType.LPStr)] string debugInfo, bool abnormal);
        public delegate void Notify([MarshalAs(UnmanagedType.LPStr)] string mac, [MarshalAs(UnmanagedType.LPStr)] string location, [MarshalAs(UnmanagedType.LPStr)] string udn);

        public static void SetAddSinkCallback(IntPtr callback) { s_addSink = Callback(callback, typeof(AddSink)); }
        public static void SetRemoveSinkCallback(IntPtr callback) { s_removeSink = Callback(callback, typeof(Udn1)); }
        public static void SetBootDeviceCallback(IntPtr callback) { s_bootDevice = Callback(callback, typeof(Udn1)); }
        public static void SetWiUPnPDebugInfoCallback(IntPtr callback) { s_debugInfo = Callback(callback, typeof(DebugInfo)); }
        public static void SetWiUPnPNotifyCallback(IntPtr callback) { s_notify = Callback(callback, typeof(Notify)); }

        /// <summary>
        /// This control point never resets a powerline adapter or finds two cameras on one address, so these
        /// callbacks are not called.
        /// </summary>
        public static void SetUnusedCallback(IntPtr callback)
        {
        }

        public static void WiUPnPCPInit()
        {
            Camera.Sync();
        }

        public static void WiUPnPCPUnInit()
        {
            WiUPnPCPStop();
        }

        public static void WiUPnPCPStart()
        {
            lock (s_pool)
            {
                s_search = s_search ?? new Timer(state => Host.Guard(Search), null, 500, 10000);
            }
        }

        /// <summary>
        /// Stops looking and forgets the cameras found, each reported removed, so a restarted control point hands
        /// them to the program again.
        /// </summary>
        public static void WiUPnPCPStop()
        {
            lock (s_pool)
            {
                if (s_search != null)
                {
                    s_search.Dispose();
                    s_search = null;
                }
                foreach (Camera camera in s_pool)
                {
                    s_removeSink?.DynamicInvoke(Udn(camera));
                }
                s_pool.Clear();
            }
        }

        public static void WiUPnPCPAcceptNewDevices(bool accept)
        {
            s_accept = accept;
        }

        public static void WiUPnPCPReSearchDevice()
        {
            ThreadPool.QueueUserWorkItem(state => Host.Guard(Search));
        }

        /// <summary>
        /// No camera is ever refused, so the black list is always empty.
        /// </summary>
        public static void WiUPnPCPRemoveAllBlackListDevice()
        {
        }

        /// <summary>
        /// Keeps the listed cameras; the others are reported removed, forgotten and handed to the program again when found.
        /// </summary>
        public static void WiUPnPCPKeepLiveCameras(string udn0, string udn1, string udn2, string udn3, string udn4, string udn5)
        {
            string[] keep = { udn0, udn1, udn2, udn3, udn4, udn5 };
            lock (s_pool)
            {
                foreach (Camera camera in s_pool.Where(c => !keep.Contains(Udn(c))).ToList())
                {
                    s_pool.Remove(camera);
                    s_removeSink?.DynamicInvoke(Udn(camera));
                }
            }
        }

        public static bool WiUPnPCPGetMacAddress(string udn, out string macAddress)
        {
            Camera camera = Device(udn);
            macAddress = camera != null ? camera.Entry.Id : null;
            return camera != null;
        }

        public static bool WiUPnPCPGetCamCtrl(string udn, out string camCtrl)
        {
            Camera camera = Device(udn);
            camCtrl = camera != null ? string.Concat(camera.CamCtrl.Select(b => b.ToString("X2", CultureInfo.InvariantCulture))) : null;
            return camera != null;
        }

        /// <summary>
        /// Takes a new control block; the product id and firmware version stay the camera's own.
        /// </summary>
        public static bool WiUPnPCPSetCamCtrl(string udn, string camCtrl)
        {
            Camera camera = Device(udn);
            if (camera == null || camCtrl == null || camCtrl.Length != 2 * camera.CamCtrl.Length)
            {
                return false;
            }
            for (int i = 7; i < camera.CamCtrl.Length; i++)
            {
                camera.CamCtrl[i] = byte.Parse(camCtrl.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return true;
        }

        public static bool WiUPnPCPGetMDRects(string udn, out string rects)
        {
            Camera camera = Device(udn);
            rects = camera != null ? camera.MotionRects : null;
            return camera != null;
        }

        public static bool WiUPnPCPSendMotDetRectsHexData(string udn, string rects)
        {
            return Change(udn, c => c.MotionRects = rects ?? string.Empty);
        }

        public static bool WiUPnPCPClearAllMotionDetectionRects(string udn, int clearAllRects)
        {
            return Change(udn, c => c.MotionRects = clearAllRects != 0 ? string.Empty : c.MotionRects);
        }

        public static bool WiUPnPCPSetImageFlip(string udn, int value) { return Change(udn, c => c.CamCtrl[Flip] = (byte)value); }
        public static bool WiUPnPCPSetImageMirror(string udn, int value) { return Change(udn, c => c.CamCtrl[Mirror] = (byte)value); }
        public static bool WiUPnPCPSetMoDetLed(string udn, int value) { return Change(udn, c => c.CamCtrl[MotionLed] = (byte)value); }
        public static bool WiUPnPCPSetDayNightMode(string udn, int value) { return Change(udn, c => c.CamCtrl[DayNight] = (byte)value); }
        public static bool WiUPnPCPSetMotionDetectionEnabled(string udn, int value) { return Change(udn, c => c.CamCtrl[MotionDetection] = (byte)value); }
        public static bool WiUPnPCPSetLedsEnable(string udn, int value) { return Change(udn, c => c.LedsEnabled = value != 0); }
        public static bool WiUPnPCPSetBWTest(string udn, int value) { return Change(udn, c => c.BandwidthTest = value != 0); }
        public static bool WiUPnPCPSetFWUpdate(string udn, int value) { return Change(udn, c => c.FirmwareUpdateArmed = value != 0); }

        public static bool WiUPnPCPSetMotionDetectionThreshold(string udn, short threshold, short status, out short result)
        {
            result = 0;
            return Change(udn, c => BitConverter.GetBytes(threshold).CopyTo(c.CamCtrl, MotionThreshold));
        }

        public static bool WiUPnPCPSetPtzPosition(string udn, int pan, int tilt, int zoom, int height, int transition)
        {
            return Change(udn, c => c.CurrentPosition = new MeldeToRectangle(pan, tilt, zoom, height));
        }

        /// <summary>
        /// Standby resets the camera: it restarts and is booted from the pool.
        /// </summary>
        public static bool WiUPnPCPSetCameraStandbyModeEnabled(string udn, int value)
        {
            Camera camera = Device(udn);
            if (camera == null || value == 0)
            {
                return camera != null;
            }
            camera.Restart(20);
            lock (s_pool)
            {
                s_pool.Remove(camera);
            }
            s_bootDevice?.DynamicInvoke(udn);
            return true;
        }

        public static bool WiUPnPCPGetChallenge(string udn, out string authenticate, out int clientStatus)
        {
            Camera camera = Device(udn);
            authenticate = camera != null ? camera.Challenge = Guid.NewGuid().ToString("N") : null;
            clientStatus = 0;
            return camera != null;
        }

        /// <summary>
        /// Takes a new password when an answer comes for the challenge the camera gave out.
        /// </summary>
        public static bool WiUPnPCPSetCamPassword(string udn, string authenticate, string password, out int clientStatus)
        {
            Camera camera = Device(udn);
            bool answered = camera != null && camera.Challenge != null && !string.IsNullOrEmpty(authenticate);
            clientStatus = answered ? 0 : 1;
            if (answered)
            {
                camera.Password = password;
                camera.Challenge = null;
            }
            return camera != null;
        }
        #endregion

        private static bool Change(string udn, Action<Camera> change)
        {
            Camera camera = Device(udn);
            if (camera != null)
            {
                change(camera);
            }
            return camera != null;
        }
    }
}
