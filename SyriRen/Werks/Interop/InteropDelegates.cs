using System.Runtime.InteropServices;

namespace SyriRen.Werks.Interop
{
    /// <summary>
    /// Passed as a callback from unmanaged code; keep a managed reference alive while it is
    /// registered so it is not collected.
    /// </summary>
    public delegate void WiResetIntellon(bool bResetFlag);

    /// <summary>
    /// Strings arrive as ANSI, so the marshaller converts them from single-byte characters on each
    /// call.
    /// </summary>
    public delegate void WiUPnPDebugInfo([MarshalAs(UnmanagedType.LPStr)] string DebugInfo, bool bAbnormal);

    /// <summary>
    /// Raised when two cameras report the same IP; both MAC addresses and the shared IP arrive as
    /// ANSI strings.
    /// </summary>
    public delegate void WiUPnPDuplicateIP([MarshalAs(UnmanagedType.LPStr)] string ExistCamMac, [MarshalAs(UnmanagedType.LPStr)] string NewCamMac, [MarshalAs(UnmanagedType.LPStr)] string IP);

    /// <summary>
    /// Marshalled as ANSI strings, unlike the Wasatch callbacks, which use wide strings.
    /// </summary>
    public delegate void WiUPnPNotify([MarshalAs(UnmanagedType.LPStr)] string CamMac, [MarshalAs(UnmanagedType.LPStr)] string Location, [MarshalAs(UnmanagedType.LPStr)] string UDN);

    /// <summary>
    /// Reports a newly discovered UPnP camera; all four strings arrive as ANSI.
    /// </summary>
    public delegate void WiAddSink([MarshalAs(UnmanagedType.LPStr)] string DeviceUDN, [MarshalAs(UnmanagedType.LPStr)] string DeviceFriendlyName, [MarshalAs(UnmanagedType.LPStr)] string DeviceIP, [MarshalAs(UnmanagedType.LPStr)] string DeviceType);

    public delegate void WiRemoveSink([MarshalAs(UnmanagedType.LPStr)] string DeviceUDN);

    public delegate void WiBootDevice([MarshalAs(UnmanagedType.LPStr)] string DeviceUDN);

    public delegate void CamMaintenanceInfo([MarshalAs(UnmanagedType.LPWStr)] string DebugInfo, bool bAbnormal);

    /// <summary>
    /// One step of a camera firmware update; s32Param carries the byte count while a transfer or
    /// flash is in progress.
    /// </summary>
    public delegate void CB_FirmwareUpdateResult([MarshalAs(UnmanagedType.LPStr)] string strIpAddress, FirmwareUpdateResult currentState, int s32Param);
}
