/*
 * Connects the application to the native WiUPnP.dll control point. It declares the DLL's exports,
 * registers managed callbacks with it, and keeps a fixed table of discovered device UDNs. Init
 * must run first: it wraps each callback in a delegate held in a static field and registers all of
 * them before WiUPnPCPInit. Device events from the DLL arrive through the callbacks; an add fills
 * a free slot in WiDeviceArray and hands the device to a WiUPnPMain on a new thread, while remove
 * and boot events empty the slot again. WiRescan passes parameters to a single background thread
 * that repeats search requests on a schedule. ReconcileDiscoveredCamerasWithUPnPList sends up to
 * six active camera UDNs back to the DLL to keep alive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SyriRen.Werks.Properties;
using System.Threading;
using System.Globalization;
using SyriRen.Logging;
using System.Windows.Forms;

namespace SyriRen.Werks.Interop
{
    /// <summary>
    /// Static-only holder for the native imports, the registered callback delegates, the
    /// discovered-device table and the state shared with the rescan thread; no instance members are
    /// declared.
    /// </summary>
    class WiUPnPInterface
    {
        /// <summary>
        /// Sets the number of slots in WiDeviceArray and bounds every loop that scans it. Once all
        /// slots hold a UDN, a further new UDN reported by the DLL is not stored.
        /// </summary>
        public const int MAX_SYRIREN_DEVICE_NUM = 64;

        /// <summary>
        /// The client status the camera reports through ClientStatus.
        /// </summary>
        public enum UPNP_CP_ERROR
        {
            /// <summary>
            /// Only the zero value is named, so any nonzero ClientStatus returned by the challenge,
            /// client-enable or password imports has no name in this enum.
            /// </summary>
            WICP_STATUS_SUCCESS = 0
        }

        /// <summary>
        /// Each delegate handed to the DLL is kept in a static field because the marshaled function
        /// pointer stays valid only while the delegate object is reachable. If the garbage
        /// collector reclaimed one, the next native callback would jump into freed memory.
        /// </summary>
        private static WiAddSink m_WiAddSink;
        private static WiRemoveSink m_WiRemoveSink;
        private static WiBootDevice m_WiBootDevice;
        private static WiUPnPDebugInfo m_WiUPnPDebugInfo;
        private static WiUPnPNotify m_WiUPnPNotify;
        private static WiUPnPDuplicateIP m_WiUPnPDuplicateIP;
        private static WiResetIntellon m_WiResetIntellon;

        #region PInvoke Prototypes

        /// <summary>
        /// A delegate passed to a registration import is converted by the marshaller into a native
        /// function pointer that uses the delegate type's calling convention.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void SetAddSinkCallback(WiAddSink x);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void SetRemoveSinkCallback(WiRemoveSink x);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void SetBootDeviceCallback(WiBootDevice x);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void SetWiUPnPDebugInfoCallback(WiUPnPDebugInfo x);

        /// <summary>
        /// Unlike the other imports, ExactSpelling is left at its default here, so with the default
        /// ANSI character set the runtime may also try an A-suffixed export name if the plain name
        /// is not found.
        /// </summary>
        [DllImport("WiUPnP.dll", CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void SetWiResetIntellonCallback(WiResetIntellon x);

        /// <summary>
        /// Registers the WiUPnPNotifyCallback function with WiUPNP.DLL that will be called 
        /// when WiUPnP.DLL receives a UPnP Notify message from a device on the network being monitored
        /// </summary>
        /// <param name="x">Reference to WiUPnPNotifyCallback function provided by SyriRen.Werks</param>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void SetWiUPnPNotifyCallback(WiUPnPNotify x);

        /// <summary>
        /// Registers the WiUPnPDuplicateIPCallback function with WiUPNP.DLL that will be called 
        /// when WiUPnP.DLL detects different devices have the same IP address
        /// </summary>
        /// <param name="x">Reference to WiUPnPDuplicateIPCallback function provided by SyriRen.Werks</param>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void SetWiUPnPDuplicateIPCallback(WiUPnPDuplicateIP x);

        /// <summary>
        /// Initializes the native control point. Init calls it last, after all seven callbacks are
        /// registered.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPInit();

        /// <summary>
        /// Counterpart of WiUPnPCPInit. It is declared here but no method in this file calls it.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPUnInit();

        /// <summary>
        /// Starts native discovery. Callers in this file go through WiUPnPCPStartUp, which skips
        /// the call while the application is terminating.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPStart();

        /// <summary>
        /// Stops native discovery, reached through WiUPnPCPShutdown with the same termination
        /// check.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPStop();

        /// <summary>
        /// A C# bool parameter is marshaled by default as a four-byte Win32 BOOL, so bAccept
        /// arrives as zero or nonzero.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPAcceptNewDevices(bool bAccept);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPNetworkChanged();

        /// <summary>
        /// Asks the DLL for a new device search. In this file only the rescan thread calls it,
        /// outside the parameter lock.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPReSearchDevice();

        /// <summary>
        /// UDN and IP strings are passed as null-terminated ANSI copies, so characters outside the
        /// system code page are replaced during the call.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPRemoveDevice([MarshalAs(UnmanagedType.LPStr)] string UDN);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPRemoveDeviceByIP([MarshalAs(UnmanagedType.LPStr)] string IP);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPIgnoreDevice([MarshalAs(UnmanagedType.LPStr)] string UDN);

        /// <summary>
        /// This bool result, and those of the getters and setters below, is read from a four-byte
        /// BOOL return value.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPIsRunning();

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPRemoveAllBlackListDevice();

        /// <summary>
        /// Always receives exactly six UDN arguments. ReconcileDiscoveredCamerasWithUPnPList fills
        /// the unused ones with empty strings, not null.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPKeepLiveCameras([MarshalAs(UnmanagedType.LPStr)] string UDN_Device0,
                                                          [MarshalAs(UnmanagedType.LPStr)] string UDN_Device1,
                                                          [MarshalAs(UnmanagedType.LPStr)] string UDN_Device2,
                                                          [MarshalAs(UnmanagedType.LPStr)] string UDN_Device3,
                                                          [MarshalAs(UnmanagedType.LPStr)] string UDN_Device4,
                                                          [MarshalAs(UnmanagedType.LPStr)] string UDN_Device5);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void UPnPCPRemoveAllAuthenticateDevice();

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern void WiUPnPCPRemoveAllDevice();

        /// <summary>
        /// Common form of the camera-property getters: the UDN selects the device, the value comes
        /// back through the out parameter, and the native bool is returned alongside it.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetDayNightMode([MarshalAs(UnmanagedType.LPStr)] string UDN, out int DayNightMode);

        /// <summary>
        /// Common form of the setters that match the getters: the same UDN, with the new value
        /// passed by value.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetDayNightMode([MarshalAs(UnmanagedType.LPStr)] string UDN, int DayNightMode);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetBackLightEnable([MarshalAs(UnmanagedType.LPStr)] string UDN, out int BackLightEnable);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetBackLightEnable([MarshalAs(UnmanagedType.LPStr)] string UDN, int BackLightEnable);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetIrLedsEnable([MarshalAs(UnmanagedType.LPStr)] string UDN, out int IrLedsEnable);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetIrLedsEnable([MarshalAs(UnmanagedType.LPStr)] string UDN, int IrLedsEnable);

        /// <summary>
        /// Returns four values in one call, in this order: width and height for the zoom-out
        /// maximum, then width and height for the zoom-in maximum.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetPtzZoomRange([MarshalAs(UnmanagedType.LPStr)] string UDN, out int WidthZoomOutMax, out int HeightZoomOutMax, out int WidthZoomInMax, out int HeightZoomInMax);

        /// <summary>
        /// Transition is an extra input on the setter. WiUPnPCPGetPtzPosition has no matching
        /// output and returns only pan, tilt, zoom and height.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetPtzPosition([MarshalAs(UnmanagedType.LPStr)] string UDN, int Pan, int Tilt, int Zoom, int Height, int Transition);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetPtzPosition([MarshalAs(UnmanagedType.LPStr)] string UDN, out int Pan, out int Tilt, out int Zoom, out int Height);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetZoom([MarshalAs(UnmanagedType.LPStr)] string UDN, out int Zoom);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetZoom([MarshalAs(UnmanagedType.LPStr)] string UDN, int Zoom);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetTilt([MarshalAs(UnmanagedType.LPStr)] string UDN, out int Tilt);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetTilt([MarshalAs(UnmanagedType.LPStr)] string UDN, int Tilt);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetPan([MarshalAs(UnmanagedType.LPStr)] string UDN, out int Pan);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetPan([MarshalAs(UnmanagedType.LPStr)] string UDN, int Pan);

        /// <summary>
        /// For a BStr out string, the native side allocates a BSTR and the marshaller copies it
        /// into a managed string and then frees the BSTR, so the DLL must allocate it with the BSTR
        /// allocator. ClientStatus comes back as a plain int.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetChallenge([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string Authenticate, out int ClientStatus);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetKeyFrameDistance([MarshalAs(UnmanagedType.LPStr)] string UDN, out int KeyFrameDistance);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetKeyFrameDistance([MarshalAs(UnmanagedType.LPStr)] string UDN, int KeyFrameDistance);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetLedsEnable([MarshalAs(UnmanagedType.LPStr)] string UDN, out int LedsEnable);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetLedsEnable([MarshalAs(UnmanagedType.LPStr)] string UDN, int LedsEnable);

        /// <summary>
        /// Authenticate is sent as an ANSI input, and a client status comes back through
        /// ClientStatus, as with WiUPnPCPGetChallenge.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetClientEnable([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.LPStr)] string Authenticate, out int ClientStatus);

        /// <summary>
        /// The authentication string and the new password go in together in one call, and the
        /// status comes back in ClientStatus.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetCamPassword([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.LPStr)] string Authenticate, [MarshalAs(UnmanagedType.LPStr)] string CamPassword, out int ClientStatus);

        /// <summary>
        /// The password is read back as a BSTR-marshaled string, copied and freed as described for
        /// WiUPnPCPGetChallenge.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetCamPassword([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string CamPassword);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetIpAddress([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.LPStr)] string IPAddress);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetIpAddress([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string IPAddress);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetMacAddress([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string MacAddress);

        /// <summary>
        /// Firmware revision parts come back as 16-bit shorts, with one call each for major and
        /// minor, so the out type must stay short to match the native width.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetFirmwareRevMajor([MarshalAs(UnmanagedType.LPStr)] string UDN, out short RevMajor);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetFirmwareRevMinor([MarshalAs(UnmanagedType.LPStr)] string UDN, out short RevMinor);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetCamCtrl([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string CamCtrl);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetPSMacAddress([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string PSMacAddress);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetPSDEK([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string DEK);

        /// <summary>
        /// Takes CamCtrl as an ANSI string, while WiUPnPCPGetCamCtrl returns it as a BSTR, so the
        /// two directions use different string marshaling.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetCamCtrl([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.LPStr)] string CamCtrl);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetBWTest([MarshalAs(UnmanagedType.LPStr)] string UDN, int BWTest);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetFWUpdate([MarshalAs(UnmanagedType.LPStr)] string UDN, int FileNet);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetMoDetLed([MarshalAs(UnmanagedType.LPStr)] string UDN, out int MoDetLed);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetImageMirror([MarshalAs(UnmanagedType.LPStr)] string UDN, out int ImageMirror);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetImageFlip([MarshalAs(UnmanagedType.LPStr)] string UDN, out int ImageFlip);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetHeaderVersion([MarshalAs(UnmanagedType.LPStr)] string UDN, out int HeaderVersion);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetHeaderVersion([MarshalAs(UnmanagedType.LPStr)] string UDN, int HeaderVersion);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetImageFlip([MarshalAs(UnmanagedType.LPStr)] string UDN, int ImageFlip);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetImageMirror([MarshalAs(UnmanagedType.LPStr)] string UDN, int ImageMirror);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetMoDetLed([MarshalAs(UnmanagedType.LPStr)] string UDN, int MoDetLed);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetCameraStandbyModeEnabled([MarshalAs(UnmanagedType.LPStr)] string UDN, int CameraStandbyModeEnabled);

        /// <summary>
        /// ClearAllRects is passed as an int value, not a bool.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPClearAllMotionDetectionRects([MarshalAs(UnmanagedType.LPStr)] string UDN, int ClearAllRects);

        /// <summary>
        /// Rectangles are sent as one ANSI string. WiUPnPCPGetMDRects and WiUPnPCPGetMDRect return
        /// theirs as BSTR strings.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSendMotDetRectsHexData([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.LPStr)] string SendRects);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetMDRects([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string GetRects);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetMDRect([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string GetRect);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetMotionDetectionEnabled([MarshalAs(UnmanagedType.LPStr)] string UDN, int MotionDetectionEnabled);

        /// <summary>
        /// Mixes widths: the threshold and status go in as 16-bit shorts and UPnPResult comes back
        /// as a short. Under Cdecl these widths must match the native prototype, or the arguments
        /// are read from the wrong stack positions.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetMotionDetectionThreshold([MarshalAs(UnmanagedType.LPStr)] string UDN, short MotionDetectionThreshold, short UPnPStatus, out short UPnPResult);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetMotionDetectionEnabled([MarshalAs(UnmanagedType.LPStr)] string UDN, out int MotionDetectionEnabled);

        /// <summary>
        /// Returns the threshold and a result code through two short out parameters, matching the
        /// widths used by the setter.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetMotionDetectionThreshold([MarshalAs(UnmanagedType.LPStr)] string UDN, out short MotionDetectionThreshold, out short UPnPResult);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetBitRate([MarshalAs(UnmanagedType.LPStr)] string UDN, out short BitRate);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetBitRate([MarshalAs(UnmanagedType.LPStr)] string UDN, short BitRate);

        /// <summary>
        /// The bit-rate type is a single byte, unlike the 16-bit value used by WiUPnPCPGetBitRate
        /// and WiUPnPCPSetBitRate.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetBitRateType([MarshalAs(UnmanagedType.LPStr)] string UDN, out byte BitRate);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetBitRateType([MarshalAs(UnmanagedType.LPStr)] string UDN, byte BitRate);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetImageResH([MarshalAs(UnmanagedType.LPStr)] string UDN, out short ImageResH);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetImageResH([MarshalAs(UnmanagedType.LPStr)] string UDN, short ImageResH);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetImageResV([MarshalAs(UnmanagedType.LPStr)] string UDN, out short ImageResV);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetImageResV([MarshalAs(UnmanagedType.LPStr)] string UDN, short ImageResV);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetFrameRateX10([MarshalAs(UnmanagedType.LPStr)] string UDN, out short FrameRateX10);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetFrameRateX10([MarshalAs(UnmanagedType.LPStr)] string UDN, short FrameRateX10);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetImageOffsetH([MarshalAs(UnmanagedType.LPStr)] string UDN, out short ImageOffsetH);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetImageOffsetH([MarshalAs(UnmanagedType.LPStr)] string UDN, short ImageOffsetH);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetImageOffsetV([MarshalAs(UnmanagedType.LPStr)] string UDN, out short ImageOffsetV);

        /// <summary>
        /// The vertical-offset setter is imported under the export name WiUPnPCPSetGetImageOffsetV.
        /// Because ExactSpelling is set, this name must match the DLL export exactly.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetGetImageOffsetV([MarshalAs(UnmanagedType.LPStr)] string UDN, short ImageOffsetV);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPResetUPnPSocket([MarshalAs(UnmanagedType.LPStr)] string UDN, int UPnPSocketRestart);

        /// <summary>
        /// Declared with an out parameter, so the level is returned from the DLL rather than
        /// supplied by the caller. WiUPnPCPSendContrastLevel below has the same form.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSendBrightnessLevel([MarshalAs(UnmanagedType.LPStr)] string UDN, out short BrightnessLevel);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSendContrastLevel([MarshalAs(UnmanagedType.LPStr)] string UDN, out short ContrastLevel);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetProductId([MarshalAs(UnmanagedType.LPStr)] string UDN, [MarshalAs(UnmanagedType.BStr)] out string ProductId);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetSensorSizeH([MarshalAs(UnmanagedType.LPStr)] string UDN, out short SensorSizeH);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetSensorSizeV([MarshalAs(UnmanagedType.LPStr)] string UDN, out short SensorSizeV);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetNumberOfUsers([MarshalAs(UnmanagedType.LPStr)] string UDN, out short NumberOfUsers);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetQueLength([MarshalAs(UnmanagedType.LPStr)] string UDN, out int QueLength);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetHWVersion([MarshalAs(UnmanagedType.LPStr)] string UDN, out int HWVersion);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPCurrentFRate([MarshalAs(UnmanagedType.LPStr)] string UDN, out int CurrentFRate);

        /// <summary>
        /// Returns fifteen out values in one call. The first eleven are the settings that
        /// WiUPnPCPSetLoadMgmtValues writes, in the same order, followed by CurrentBRate,
        /// LoadMgmtActive, QueLength and CollisionRate.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetLoadMgmtValues([MarshalAs(UnmanagedType.LPStr)] string UDN, out int LoadMgmtEnable, out int KeyFrameMgmtEnable,
                                                            out int LoadSampleTime, out int LoadQueThresholdMin, out int LoadQueThresholdMax,
                                                            out int LoadColThresholdMin, out int LoadColThresholdMax, out int LoadBRateMinimum,
                                                            out int LoadBRateMaximum, out int LoadBRateStepDown, out int LoadBRateStepUp,
                                                            out int CurrentBRate, out int LoadMgmtActive, out int QueLength, out int CollisionRate);

        /// <summary>
        /// Takes the same eleven settings in the same order as the first eleven outputs of
        /// WiUPnPCPGetLoadMgmtValues.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetLoadMgmtValues([MarshalAs(UnmanagedType.LPStr)] string UDN, int LoadMgmtEnable, int KeyFrameMgmtEnable,
                                                            int LoadSampleTime, int LoadQueThresholdMin, int LoadQueThresholdMax,
                                                            int LoadColThresholdMin, int LoadColThresholdMax, int LoadBRateMinimum,
                                                            int LoadBRateMaximum, int LoadBRateStepDown, int LoadBRateStepUp);

        /// <summary>
        /// Register access: the address is passed by value, and for the getters the register
        /// contents come back through the out int. The two setters take address and data both by
        /// value.
        /// </summary>
        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetMicronCore_Reg([MarshalAs(UnmanagedType.LPStr)] string UDN, int MicronCore_Address, out int MicronCore_Data);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetMicronCore_Reg([MarshalAs(UnmanagedType.LPStr)] string UDN, int MicronCore_Address, int MicronCore_Data);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPGetMicronIFP_Reg([MarshalAs(UnmanagedType.LPStr)] string UDN, int MicronIFP_Address, out int MicronIFP_Data);

        [DllImport("WiUPnP.dll", ExactSpelling = true, CallingConvention =
            CallingConvention.Cdecl)]
        public static extern bool WiUPnPCPSetMicronIFP_Reg([MarshalAs(UnmanagedType.LPStr)] string UDN, int MicronIFP_Address, int MicronIFP_Data);

        #endregion

        /// <summary>
        /// Initialize UPnP callback functions and call WiUPnPCP_Init
        /// </summary>
        public static void Init()
        {
            // Splash updates run only when a splash screen is wanted. The counter is passed before
            // it is incremented, so this stage reports the current step and the next stage gets
            // the following one.
            if (G.bWantSplashScreen)
            {
                G.WerksSplashScreen.ChangeProgressText(SyriRen.Werks.Properties.Resources.SplashScreenMsg_InitUPnP);
                G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
            }

            // One delegate is created for each of the seven callback kinds, before any
            // registration, and each is stored in its static field so it stays alive for the life
            // of the process.
            WiUPnPInterface.m_WiAddSink = new WiAddSink(WiUPnPInterface.WiAddSinkCallback);
            WiUPnPInterface.m_WiRemoveSink = new WiRemoveSink(WiUPnPInterface.WiRemoveSinkCallback);
            WiUPnPInterface.m_WiBootDevice = new WiBootDevice(WiUPnPInterface.WiBootDeviceCallback);
            WiUPnPInterface.m_WiUPnPDebugInfo = new WiUPnPDebugInfo(WiUPnPInterface.WiUPnPDebugInfoCallback);
            m_WiUPnPNotify = new WiUPnPNotify(WiUPnPInterface.WiUPnPNotifyCallback);
            m_WiUPnPDuplicateIP = new WiUPnPDuplicateIP(WiUPnPInterface.WiUPnPDuplicateIPCallback);
            m_WiResetIntellon = new WiResetIntellon(WiUPnPInterface.WiResetIntellonCallback);

            // All seven registrations come before WiUPnPCPInit on the last line, so the DLL holds
            // every callback pointer before the control point is initialized.
            WiUPnPInterface.SetAddSinkCallback(WiUPnPInterface.m_WiAddSink);
            WiUPnPInterface.SetRemoveSinkCallback(WiUPnPInterface.m_WiRemoveSink);
            WiUPnPInterface.SetBootDeviceCallback(WiUPnPInterface.m_WiBootDevice);
            WiUPnPInterface.SetWiUPnPDebugInfoCallback(WiUPnPInterface.m_WiUPnPDebugInfo);
            WiUPnPInterface.SetWiUPnPNotifyCallback(WiUPnPInterface.m_WiUPnPNotify);
            WiUPnPInterface.SetWiUPnPDuplicateIPCallback(WiUPnPInterface.m_WiUPnPDuplicateIP);
            WiUPnPInterface.SetWiResetIntellonCallback(WiUPnPInterface.m_WiResetIntellon);

            WiUPnPCPInit();
        }

        /// <summary>
        /// Safely calls the native function to start looking for devices on the network
        /// </summary>
        public static void WiUPnPCPStartUp()
        {
            // While the application is terminating, the native start is skipped and only a message
            // is logged, with the second argument true. A normal start is logged with false before
            // the call.
            if (!G.bAppTerminating)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiUPnPCPStart called"), false);
                WiUPnPCPStart();
            }
            else
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiUPnPCPStart not called because WiCC terminating"), true);
            }
        }

        /// <summary>
        /// Safely calls the native function to stop looking for devices on the network
        /// </summary>
        public static void WiUPnPCPShutdown()
        {
            // Unlike WiUPnPCPStartUp, a normal stop is not logged. Only a stop skipped during
            // termination writes a message.
            if (!G.bAppTerminating)
            {
                WiUPnPCPStop();
            }
            else
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiUPnPCPStop not called because WiCC terminating"), true);
            }
        }

        /// <summary>
        /// The native function callback during normal discovery
        /// </summary>
        /// <param name="DeviceUDN"></param>
        /// <param name="DeviceFriendlyName"></param>
        /// <param name="DeviceIP"></param>
        /// <param name="DeviceType"></param>
        public static void WiAddSinkCallback(string DeviceUDN, string DeviceFriendlyName, string DeviceIP, string DeviceType)
        {
            // Used by both scans below, first to look for an existing entry and then to find a
            // free slot.
            int n = 0;

            // The add is logged before the termination check, so adds ignored during shutdown
            // still appear in the log.
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiAddSink: ++++++++++++Add Camera, {0}, IP {1}", DeviceUDN, DeviceIP), false);
            if (G.bAppTerminating)
            {
                return;
            }

            //check if already in the array
            for (n = 0; n < MAX_SYRIREN_DEVICE_NUM; n++)
            {
                // The first pass checks all slots, including empty ones. A repeated announcement
                // for a stored UDN returns here without starting a second AddSink thread. A null
                // DeviceUDN matches the first empty slot's null and also returns without adding
                // anything.
                if (WiUPnPInterface.WiDeviceArray[n].DeviceUDN == DeviceUDN)
                {
                    return;                         //already here
                }
            }


            //add to list if not there
            for (n = 0; n < MAX_SYRIREN_DEVICE_NUM; n++)
            {
                // The second pass takes the lowest empty slot. If every slot is occupied, the loop
                // ends without storing the device or starting a thread, and nothing is logged.
                if (WiUPnPInterface.WiDeviceArray[n].DeviceUDN == null)
                {
                    WiUPnPInterface.WiDeviceArray[n].DeviceUDN = DeviceUDN;
                    WiUPnPInterface.WiDeviceArray[n].DeviceFriendlyName = DeviceFriendlyName;
                    WiUPnPInterface.WiDeviceArray[n].DeviceIP = DeviceIP;
                    WiUPnPInterface.WiDeviceArray[n].DeviceType = DeviceType;

                    // The WiUPnPMain is filled from the slot just written, so the worker reads its
                    // own references and not the shared array, which a remove callback may clear
                    // at any time.
                    WiUPnPMain WUM = new WiUPnPMain();
                    WUM.DeviceUDN = WiUPnPInterface.WiDeviceArray[n].DeviceUDN;
                    WUM.DeviceFriendlyName = WiUPnPInterface.WiDeviceArray[n].DeviceFriendlyName;
                    WUM.DeviceIP = WiUPnPInterface.WiDeviceArray[n].DeviceIP;
                    WUM.DeviceType = WiUPnPInterface.WiDeviceArray[n].DeviceType;

                    // AddSink runs on its own thread, so this callback returns to the DLL without
                    // waiting for the camera to be set up.
                    Thread thrAdd = new Thread(WUM.AddSink);
                    // The start is made while holding Lock_ThreadCreation, the same lock WiRescan
                    // holds when starting its thread, so thread starts from this file do not
                    // overlap.
                    lock (G.Lock_ThreadCreation)
                    {
                        thrAdd.Start();
                    }
                    // Leaving after the first insertion gives the UDN exactly one slot.
                    break;                          //added - done
                }
            }
        }

        /// <summary>
        /// The native function callback when device is lost
        /// </summary>
        /// <param name="DeviceUDN">UDN of device that will be removed</param>
        public static void WiRemoveSinkCallback(string DeviceUDN)
        {
            // Clearing is done by WiClearDeviceInUPnPPool, which empties only the table slot. A
            // not-found result is logged as abnormal and otherwise ignored.
            bool bFound = WiUPnPInterface.WiClearDeviceInUPnPPool(DeviceUDN);

            if (!bFound)
            {
                //device not found in UPnP pool, means we already cleared for this device independently
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiRemoveSink: ---------------------Request failed, device {0} not found in array", DeviceUDN), true);
            }
            else { G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiRemoveSink: ---------------------Remove Camera {0} succeeded", DeviceUDN), false); }
        }

        /// <summary>
        /// Empties the first slot whose UDN equals DeviceUDN, using case-sensitive ordinal string
        /// equality, and reports whether one matched. WiRemoveSinkCallback and WiBootDeviceCallback
        /// both use it. A null DeviceUDN matches the first empty slot and returns true, although
        /// nothing was stored there.
        /// </summary>
        public static bool WiClearDeviceInUPnPPool(string DeviceUDN)
        {
            bool bFound = false;

            //remove from list
            for (int n = 0; n < MAX_SYRIREN_DEVICE_NUM; n++)
            {
                if (WiUPnPInterface.WiDeviceArray[n].DeviceUDN == DeviceUDN)
                {
                    bFound = true;

                    // The IP is read for the log before the slot is cleared.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiClearDeviceInUPnPPool: ---------------------Clear Camera in C# UPnP pool, UDN {0}, IP {1}", DeviceUDN, WiUPnPInterface.WiDeviceArray[n].DeviceIP), false);
                    // Setting DeviceUDN to null puts the slot back in the empty state that
                    // WiAddSinkCallback looks for. The other three fields are cleared so no stale
                    // data remains.
                    WiUPnPInterface.WiDeviceArray[n].DeviceUDN = null;
                    WiUPnPInterface.WiDeviceArray[n].DeviceFriendlyName = null;
                    WiUPnPInterface.WiDeviceArray[n].DeviceIP = null;
                    WiUPnPInterface.WiDeviceArray[n].DeviceType = null;
                    // Only the first match is cleared. Because WiAddSinkCallback skips UDNs
                    // already present, a single match is expected.
                    break;  //removed - done
                }
            }

            return (bFound);
        }

        /// <summary>
        /// This DLL callback that requests the detection and/or the update of the firmware for the specific camera
        /// device after it's being occured after the firmware has been downloaded into the device.
        /// </summary>
        /// <param name="DeviceUDN"> UDN of camera that began firmware update</param>
        public static void WiBootDeviceCallback(string DeviceUDN)
        {
            // bFoundUDN records whether a camera object carried this UDN. bFound records whether
            // the pool table held it.
            bool bFound = false;
            bool bFoundUDN = false;

            //Since the device is at boot, we need to remove the original UDN and reset its content for update purpose
            //Then the firmware update procedure will be responsible to re-populate the information based on the
            //firmware version and etc.

            for (sbyte s8Idx = 0; s8Idx < 16; s8Idx++)
            {
                // Scans camera indexes 0 through 15. Only the first camera whose UDN matches is
                // handled, because of the break below.
                CCamera Camera = G.CameraMgr.CameraIndex2Camera(s8Idx);
                if ((Camera != null) && (Camera.DeviceUDN == DeviceUDN))
                {
                    bFoundUDN = true;
                    // Emptying the pool slot means the next add callback for this UDN is treated
                    // as a new device, instead of being dropped as already present.
                    bFound = WiClearDeviceInUPnPPool(DeviceUDN);
                    if (bFound)
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiBootDevice: ---------------------Boot Camera, {0}", DeviceUDN), false);
                    }
                    else
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiBootDevice: ---------------------Boot Camera, {0}, device was not found in array", DeviceUDN), true);
                    }

                    // Detaching the UDN and clearing the camera's UPnP-detected state leaves the
                    // camera unmatched until the device is announced again.
                    Camera.DeviceUDN = null;

                    Camera.UPnPDetected_Clear();

                    break;
                }
            }

            // When no camera carries the UDN, the pool slot is still cleared. A device that was
            // announced but never linked to a camera can therefore be added again after booting.
            if (bFoundUDN == false)   //if UDN not found, we check if device in array first
            {
                if (bFound == false)
                {
                    bFound = WiClearDeviceInUPnPPool(DeviceUDN);
                }

                if (bFound)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiBootDevice: ---------------------Boot Camera, {0}, no camera object was found", DeviceUDN), false);
                }
                else
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiBootDevice: ---------------------Boot Camera, {0}, no camera object was found, device was not found in array", DeviceUDN), true);
                }
            }
        }

        /// <summary>
        /// Callback function when the Syriren UPnP Dll is inserted to report the common log
        /// Information.
        /// </summary>
        /// <param name="DebugInfo">Debug/Event Log Information</param>
        public static void WiUPnPDebugInfoCallback(string DebugInfo, bool bAbnormal)
        {
            // DebugInfo is passed as a format argument, not as the format string, so braces in the
            // native text cannot break formatting, and a null becomes an empty message. bAbnormal
            // is forwarded as the log's second argument.
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "{0}", DebugInfo), bAbnormal);
        }

        /// <summary>
        /// A callback function invoked when Intellon device is rebooting.
        /// </summary>
        /// <param name="bResetFlag">Reset Flag</param>
        public static void WiResetIntellonCallback(bool bResetFlag)
        {
        }

        /// <summary>
        /// Callback function when the Syriren UPnP Dll is inserted and received 
        /// UPnP Notify message. 
        /// </summary>
        /// <param name="CamMac">The MAC address</param>
        /// <param name="Location">The LOCATION field in UPnP NOTIFY message header</param>
        /// <param name="UDN">The UDN string from unique string(uuid)</param>
        public static void WiUPnPNotifyCallback(string CamMac, string Location, string UDN)
        {
            String sLog;

            // A null MAC is logged at Stream level and dropped before it reaches the camera
            // manager.
            if (CamMac == null)
            {
                sLog = string.Format(CultureInfo.InvariantCulture, "WiUPnPNotifyCallback received null MAC address");
                G.WerksEventLog.Write(LogLevel.Stream, sLog);
                return;
            }
            // Only exactly 12 characters are accepted. A MAC that already contains separators, or
            // has any other length, is rejected, but the characters themselves are not checked.
            if (CamMac.Length != 12)
            {
                sLog = string.Format(CultureInfo.InvariantCulture, "WiUPnPNotifyCallback received improper MAC address of {0}", CamMac);
                G.WerksEventLog.Write(LogLevel.Stream, sLog);
                return;
            }

            // Inserts a dash after every second character, keeping the original case; for example
            // "0011223344AA" becomes "00-11-22-33-44-AA".
            string sMac = string.Format(CultureInfo.InvariantCulture, "{0}{1}-{2}{3}-{4}{5}-{6}{7}-{8}{9}-{10}{11}",
                                        CamMac[0], CamMac[1], CamMac[2], CamMac[3], CamMac[4], CamMac[5],
                                        CamMac[6], CamMac[7], CamMac[8], CamMac[9], CamMac[10], CamMac[11]);

            // Location and UDN are forwarded without checks and may be null.
            G.CameraMgr.UPnPNotifyReceived(sMac, Location, UDN);
        }

        /// <summary>
        /// Has the same signature as ShowDuplicateIP, so the method can queue a call to itself on
        /// the UI thread.
        /// </summary>
        private delegate void Delegate_ShowDuplicateIP(string ExistCamMac, string NewCamMac, string IP);
        private static void ShowDuplicateIP(string ExistCamMac, string NewCamMac, string IP)
        {
            // Native callbacks arrive on a thread other than the UI thread. In that case the call
            // is re-posted with BeginInvoke and returns at once, without waiting for the message
            // box to be closed.
            if (G.MainForm.InvokeRequired)
            {
                G.MainForm.BeginInvoke(new Delegate_ShowDuplicateIP(ShowDuplicateIP), new object[] { ExistCamMac, NewCamMac, IP });
                return;
            }

            // Uses CurrentCulture because the text is shown to the user. The resource format
            // receives four arguments in order: existing MAC, new MAC, IP, and the knowledge-base
            // URL.
            String sIP = string.Format(CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.UPnP_DuplicateIPAddressError_Msg, ExistCamMac, NewCamMac, IP, UrlManager.GetUrl(UrlManager.UrlName.KnowledgeBase));
            // Runs only on the UI thread, because of the check above, and shows a modal error box
            // with a single OK button.
            G.MainForm.ShowModalMessageBox(sIP, SyriRen.Werks.Properties.Resources.UPnP_DuplicateIPAddressError_Title, MessageBoxButtons.OK,
                                            MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Callback function when the Syriren UPnP Dll found different devices that were assgined
        /// the same IP address.
        /// </summary>
        /// <param name="ExistCamMac">The existig Camera MAC address</param>
        /// <param name="NewCamMac">New discovered Camera MAC address</param>
        /// <param name="IP">Duplicate IP</param>
        public static void WiUPnPDuplicateIPCallback(string ExistCamMac, string NewCamMac, string IP)
        {
            // Passes the arguments straight through; the marshaling to the UI thread happens
            // inside ShowDuplicateIP.
            ShowDuplicateIP(ExistCamMac, NewCamMac, IP);
        }

        // if previous scanning is gone at the command level but the camera list is not yet updated, send command again
        private static Thread s_RescanThread = null;
        /// <summary>
        /// Number of searches still due in the current series. Zero means no series is pending,
        /// which lets WiRescan replace all three parameters at once.
        /// </summary>
        private static sbyte s_s8NumRescans = 0;
        /// <summary>
        /// Guards the counter, pre-wait and interval, which both WiRescan and the rescan thread
        /// read and write.
        /// </summary>
        private static object s_Lock_RescanParameters = new object();
        /// <summary>
        /// Created unsignaled. WiRescan sets it when parameters change, and the rescan thread
        /// resets it and starts a new series when it wakes on it.
        /// </summary>
        private static ManualResetEvent s_WiRescanThread_NewDataAvailable = new ManualResetEvent(false);
        /// <summary>
        /// Wait before first rescan
        /// </summary>
        /// <param name="s32PreWait_MSec">Total time for the 1st Rescan</param>
        /// <param name="s8NumRescans">Repeat # number rescan MDNS </param>
        /// <param name="s32Interval_MSec">Repeat rescan interval</param>
        public static void WiRescan(sbyte s8NumRescans, int s32PreWait_MSec, int s32Interval_MSec)
        {
            // Returns before touching shared state during shutdown, so no parameters change and no
            // thread starts.
            if (G.bAppTerminating) return;

            bool bNewData = false;

            lock (s_Lock_RescanParameters)
            {
                // With no series pending, the call's count, pre-wait and interval replace the
                // stored ones and the thread is signaled.
                if (s_s8NumRescans == 0)
                {
                    bNewData = true;
                    s_s32PreWait_MSec = s32PreWait_MSec;
                    s_s8NumRescans = s8NumRescans;
                    s_s32Interval_MSec = s32Interval_MSec;
                }
                else
                {
                    // During a series, parameters can only become more frequent. A larger count
                    // replaces the remaining count, and the pre-wait is ignored. For example,
                    // stored count 2 with interval 5000 and a call of (5, 3000, 1000) results in
                    // count 5, interval 1000, and a signal.
                    if (s8NumRescans > s_s8NumRescans)
                    {
                        bNewData = true;
                        s_s8NumRescans = s8NumRescans;
                    }
                    // A shorter interval is taken only when more than one search is requested,
                    // because a single search never uses the interval.
                    if ((s32Interval_MSec < s_s32Interval_MSec) && (s8NumRescans > 1))
                    {
                        bNewData = true;
                        s_s32Interval_MSec = s32Interval_MSec;
                    }
                }
            }
            // The event is set after the lock is released. The thread reads the new values under
            // the lock on its next pass.
            if (bNewData) s_WiRescanThread_NewDataAvailable.Set();

            // The thread is created on the first call only. Later calls just update the parameters
            // and signal.
            if (s_RescanThread == null)
            {
                try
                {
                    // Reset before the thread starts, so this first call's signal does not wake
                    // the new thread. The thread already reads the parameters on its first pass,
                    // and the signal would only restart the same series.
                    s_WiRescanThread_NewDataAvailable.Reset();
                    s_RescanThread = new Thread(new ThreadStart(WiRescan_NewThread));

                    if (s_RescanThread != null)
                    {
                        // The name makes the thread identifiable in a debugger's thread list.
                        s_RescanThread.Name = string.Format(CultureInfo.InvariantCulture, "WiRescan_NewThread");
                        lock (G.Lock_ThreadCreation)
                        {
                            s_RescanThread.Start();
                        }
                    }
                }
                catch (Exception TheException)
                {
                    // A failure to create or start the thread is logged as abnormal and not
                    // rethrown to the caller.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception starting thread in WiRescan, {0}", TheException.Message), true);
                }
            }

        }
        /// <summary>
        /// The pre-wait and interval are stored with the counter and are read and written only
        /// under s_Lock_RescanParameters.
        /// </summary>
        private static int s_s32PreWait_MSec = 0;
        private static int s_s32Interval_MSec = 0;

        private static void WiRescan_NewThread()
        {
            // Applies the application's culture settings to this new thread.
            SyriRenCultureManager.SetThreadCulture();
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiRescan_NewThread started."), false);
            // Index 0 is termination and index 1 is new parameters. WaitAny returns the lowest
            // signaled index, so termination wins if both are set.
            WaitHandle[] waitHandle = new WaitHandle[] { G.WerksTerminatingEvent, s_WiRescanThread_NewDataAvailable };
            bool bFirstTime = true;
            bool bKeepWaiting = true;
            while (bKeepWaiting)
            {
                // -1 is an infinite timeout. Unless a branch below sets a positive time, the
                // thread sleeps until one of the two events is signaled.
                int s32WaitTime_MSec = -1;
                bool bSendRescan = false;
                bool bPrewait = false;

                /// Without this cause ManualResetEvent object in WiUPnPInterface to hang and 
                /// blocking all threads that trying to call WiRescan().
                {
                    lock (s_Lock_RescanParameters)
                    {
                        // On the first pass of a series, a positive pre-wait means this pass only
                        // waits, without sending and without using up a search. Trace for count 3,
                        // pre-wait 2000, interval 5000: pass 1 waits 2000 ms; pass 2 sends with 2
                        // left and waits 5000; pass 3 sends with 1 left and waits 5000; pass 4
                        // sends the last search and then waits with no timeout.
                        if (bFirstTime)
                        {
                            bFirstTime = false;
                            if (s_s32PreWait_MSec > 0)
                            {
                                bPrewait = true;
                                s32WaitTime_MSec = s_s32PreWait_MSec;
                            }
                            else if (s_s8NumRescans > 1)
                            {
                                // With no pre-wait and more than one search due, the first search
                                // goes out immediately and the interval follows it.
                                s32WaitTime_MSec = s_s32Interval_MSec;
                            }
                        }
                        else if (s_s8NumRescans > 1)
                        {
                            // Every pass after the first waits one interval while more than one
                            // search remains.
                            s32WaitTime_MSec = s_s32Interval_MSec;
                        }
                        else
                        {
                            // When one search or fewer remains, no timer is set. After the last
                            // search the thread waits only for new parameters or termination.
                            s32WaitTime_MSec = -1;
                        }

                        if (!bPrewait)
                        {
                            // The counter is decremented before the send checks, so a search
                            // skipped because all expected cameras are found, or a firmware update
                            // is running, still uses up its turn.
                            if (--s_s8NumRescans >= 0)
                            {
                                if ((!G.CameraMgr.bAllExpectedCamerasFound)
                                    && (!CFirmwareUpdateCheck.bUpdateInProgress))
                                {
                                    bSendRescan = true;
                                }
                            }
                        }
                    }
                } // Lock_RescanParameters

                if (bSendRescan)
                {
                    // The counter is already decremented, so it shows how many searches are still
                    // to come after this one.
                    if (s_s8NumRescans > 0)
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Sending UPnP M_SEARCH command, wait time {0} msec, {1} more to come", s32WaitTime_MSec, s_s8NumRescans), false);
                    }
                    else
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Sending UPnP M_SEARCH command, end of current series"), false);
                    }
                    // Called after the lock is released, so WiRescan callers are not blocked while
                    // the native search runs.
                    WiUPnPCPReSearchDevice();
                }
                // The false argument means the wait does not exit a synchronization context before
                // waiting.
                switch (WaitHandle.WaitAny(waitHandle, s32WaitTime_MSec, false))
                {
                    case 0:     // G.WerksTerminatingEvent, exit thread
                        bKeepWaiting = false;
                        break;
                    case 1:     // New rescan parameters, reset to start new rescan series
                        // Reset first so the same signal does not wake the thread again. The new
                        // series starts from its first pass and applies the stored pre-wait again.
                        s_WiRescanThread_NewDataAvailable.Reset();
                        bFirstTime = true;
                        break;
                    // On timeout the loop runs again and sends the next search of the series.
                    case WaitHandle.WaitTimeout:     // Resend discovery command
                        break;
                }
            }
            // The event is closed only when the thread exits because termination was signaled.
            s_WiRescanThread_NewDataAvailable.Close();
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiRescan_NewThread exited."), false);
        }

        /// <summary>
        /// Special interface to provide a series of device UDN to the DLL to keepalive
        /// </summary>
        public static void ReconcileDiscoveredCamerasWithUPnPList()
        {
            //build list of all camera UDNs
            System.Collections.Generic.List<string> CameraUdns = new System.Collections.Generic.List<string>();

            // Checks camera indexes 0 through 15 in order, so lower indexes take the six available
            // places first.
            for (sbyte s8Idx = 0; s8Idx < 16; s8Idx++)
            {
                CCamera Camera = G.CameraMgr.CameraIndex2Camera(s8Idx);
                if (Camera != null)
                {
                    // Only cameras in the DetectedAndReady or DetectedButDisabled state are kept
                    // alive; cameras in any other state are left out.
                    if (Camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady || Camera.DiscoveryState == CCamera.DiscovState.DetectedButDisabled)
                    {
                        // A camera with a null or empty UDN is skipped, so it cannot take one of
                        // the six places.
                        if (!string.IsNullOrEmpty(Camera.DeviceUDN))
                        {
                            CameraUdns.Add(Camera.DeviceUDN);
                        }
                    }
                }
            }


            // Unused places are sent as empty strings, which marshal as empty ANSI strings and not
            // as null pointers.
            string sDeviceUDN0 = string.Empty;
            string sDeviceUDN1 = string.Empty;
            string sDeviceUDN2 = string.Empty;
            string sDeviceUDN3 = string.Empty;
            string sDeviceUDN4 = string.Empty;
            string sDeviceUDN5 = string.Empty;

            // Only the first six UDNs found are sent, and any beyond that are left out. For
            // example, with four cameras, places 4 and 5 stay empty.
            if (CameraUdns.Count > 0) sDeviceUDN0 = CameraUdns[0];
            if (CameraUdns.Count > 1) sDeviceUDN1 = CameraUdns[1];
            if (CameraUdns.Count > 2) sDeviceUDN2 = CameraUdns[2];
            if (CameraUdns.Count > 3) sDeviceUDN3 = CameraUdns[3];
            if (CameraUdns.Count > 4) sDeviceUDN4 = CameraUdns[4];
            if (CameraUdns.Count > 5) sDeviceUDN5 = CameraUdns[5];

            //Built list, send to DLL to handle
            WiUPnPCPKeepLiveCameras(sDeviceUDN0, sDeviceUDN1, sDeviceUDN2, sDeviceUDN3, sDeviceUDN4, sDeviceUDN5);

        }

        private static object m_Lock_UPnPDeviceArray = new object();
        /// <summary>
        /// Shared table of devices reported by the add callback. A slot is empty when its DeviceUDN
        /// is null. The table is written by WiAddSinkCallback and WiClearDeviceInUPnPPool, both of
        /// which run on the DLL's callback threads.
        /// </summary>
        public static WiDevice[] WiDeviceArray = new WiDevice[MAX_SYRIREN_DEVICE_NUM];
    }
}
