// Stand-in for the vendor device host's native DLLs (DormeRa.dll, WelreRexMedia.dll, WelreRexUtil.dll,
// WelreRexLogging.dll, WiUPnP.dll, CamMaintenance.dll, ReportCrash.dll, DxCam_service_module.dll): the exports
// the program calls, each declared with the marshalling of the program's DllImport. The native shims (native/)
// look them up here by name and call them through function pointers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    public static class Exports
    {
        private delegate LNRESULT Result();
        private delegate LNRESULT CreateObject(out IntPtr result);
        private delegate LNRESULT CreateDormeRa([MarshalAs(UnmanagedType.LPWStr)] string instanceUniqueId, IntPtr options, out IntPtr client);
        private delegate LNRESULT LoadUserSettings(IntPtr log, [MarshalAs(UnmanagedType.LPWStr)] string defaultFile, [MarshalAs(UnmanagedType.LPWStr)] string localFile, out IntPtr settings);
        private delegate LNRESULT SetLogFactory([MarshalAs(UnmanagedType.Interface)] IMeldeToLogFactory logFactory);
        private delegate LNRESULT CreateCollection([MarshalAs(UnmanagedType.U1)] bool threadSafe, out IntPtr collection);
        private delegate LNRESULT CreateImageParameters(MeldeToSize resolution, int quality, [MarshalAs(UnmanagedType.LPWStr)] string mimeType, MeldeToRectangle ptzPosition, out IntPtr parameters);
        private delegate IntPtr Extension(MediaRecordingType type);
        private delegate void Callback(IntPtr callback);
        private delegate void Action0();
        private delegate void Accept(bool accept);
        private delegate void KeepLive([MarshalAs(UnmanagedType.LPStr)] string udn0, [MarshalAs(UnmanagedType.LPStr)] string udn1, [MarshalAs(UnmanagedType.LPStr)] string udn2, [MarshalAs(UnmanagedType.LPStr)] string udn3, [MarshalAs(UnmanagedType.LPStr)] string udn4, [MarshalAs(UnmanagedType.LPStr)] string udn5);
        private delegate bool GetText([MarshalAs(UnmanagedType.LPStr)] string udn, [MarshalAs(UnmanagedType.BStr)] out string value);
        private delegate bool SetText([MarshalAs(UnmanagedType.LPStr)] string udn, [MarshalAs(UnmanagedType.LPStr)] string value);
        private delegate bool SetNumber([MarshalAs(UnmanagedType.LPStr)] string udn, int value);
        private delegate bool SetThreshold([MarshalAs(UnmanagedType.LPStr)] string udn, short threshold, short status, out short result);
        private delegate bool SetPosition([MarshalAs(UnmanagedType.LPStr)] string udn, int pan, int tilt, int zoom, int height, int transition);
        private delegate bool GetChallenge([MarshalAs(UnmanagedType.LPStr)] string udn, [MarshalAs(UnmanagedType.BStr)] out string authenticate, out int clientStatus);
        private delegate bool SetPassword([MarshalAs(UnmanagedType.LPStr)] string udn, [MarshalAs(UnmanagedType.LPStr)] string authenticate, [MarshalAs(UnmanagedType.LPStr)] string password, out int clientStatus);
        private delegate bool Check();
        private delegate bool WriteReport([MarshalAs(UnmanagedType.LPWStr)] string fileName);
        private delegate uint ChangeOptions(uint remove, uint add);
        private delegate bool GenerateDump(uint options, uint miniDumpType, uint reservedDWORD, IntPtr reservedPointer);
        private delegate uint GetPath(IntPtr buffer, uint bufferSize);
        private delegate void Crash(int crashType);
        private delegate void Install(uint options, uint miniDumpType, uint reservedDWORD, IntPtr reservedPointer);
        private delegate void SetDirectory([MarshalAs(UnmanagedType.LPTStr)] string directory);
        private delegate int CreateEngine(out IntPtr dxCam);

        private static readonly Dictionary<string, Delegate> s_exports = new Dictionary<string, Delegate>
        {
            { "CreateDormeRa", (CreateDormeRa)Host.CreateDormeRa },
            { "DestroyDormeRa", (Result)Host.DestroyDormeRa },
            { "LoadDormeRaUserSettingsFile", (LoadUserSettings)Host.LoadDormeRaUserSettingsFile },
            { "RunDormeRaEventLoop", (Result)Host.RunDormeRaEventLoop },
            { "StopDormeRaEventLoop", (Result)Host.StopDormeRaEventLoop },
            { "SetMeldeToLogFactory", (SetLogFactory)Host.SetMeldeToLogFactory },

            { "CreateMeldeToStringList", (CreateCollection)Media.CreateMeldeToStringList },
            { "CreateMeldeToStringMap", (CreateCollection)Media.CreateMeldeToStringMap },
            { "CreateMeldeToLiveImageParameters", (CreateImageParameters)Media.CreateMeldeToLiveImageParameters },
            { "CreateMeldeToMediaRecordingSearchResultSet", (CreateObject)Media.CreateMeldeToMediaRecordingSearchResultSet },
            { "CreateMeldeToMediaRecordingSearchFieldCollection", (CreateObject)Media.CreateMeldeToMediaRecordingSearchFieldCollection },
            { "GetMediaRecordingFileExtensionW", (Extension)Media.GetMediaRecordingFileExtensionW },

            { "SetAddSinkCallback", (Callback)UPnP.SetAddSinkCallback },
            { "SetRemoveSinkCallback", (Callback)UPnP.SetRemoveSinkCallback },
            { "SetBootDeviceCallback", (Callback)UPnP.SetBootDeviceCallback },
            { "SetWiUPnPDebugInfoCallback", (Callback)UPnP.SetWiUPnPDebugInfoCallback },
            { "SetWiUPnPNotifyCallback", (Callback)UPnP.SetWiUPnPNotifyCallback },
            { "SetWiResetIntellonCallback", (Callback)UPnP.SetUnusedCallback },
            { "SetWiUPnPDuplicateIPCallback", (Callback)UPnP.SetUnusedCallback },
            { "WiUPnPCPInit", (Action0)UPnP.WiUPnPCPInit },
            { "WiUPnPCPUnInit", (Action0)UPnP.WiUPnPCPUnInit },
            { "WiUPnPCPStart", (Action0)UPnP.WiUPnPCPStart },
            { "WiUPnPCPStop", (Action0)UPnP.WiUPnPCPStop },
            { "WiUPnPCPAcceptNewDevices", (Accept)UPnP.WiUPnPCPAcceptNewDevices },
            { "WiUPnPCPReSearchDevice", (Action0)UPnP.WiUPnPCPReSearchDevice },
            { "WiUPnPCPRemoveAllBlackListDevice", (Action0)UPnP.WiUPnPCPRemoveAllBlackListDevice },
            { "WiUPnPCPKeepLiveCameras", (KeepLive)UPnP.WiUPnPCPKeepLiveCameras },
            { "WiUPnPCPGetMacAddress", (GetText)UPnP.WiUPnPCPGetMacAddress },
            { "WiUPnPCPGetCamCtrl", (GetText)UPnP.WiUPnPCPGetCamCtrl },
            { "WiUPnPCPSetCamCtrl", (SetText)UPnP.WiUPnPCPSetCamCtrl },
            { "WiUPnPCPGetMDRects", (GetText)UPnP.WiUPnPCPGetMDRects },
            { "WiUPnPCPSendMotDetRectsHexData", (SetText)UPnP.WiUPnPCPSendMotDetRectsHexData },
            { "WiUPnPCPClearAllMotionDetectionRects", (SetNumber)UPnP.WiUPnPCPClearAllMotionDetectionRects },
            { "WiUPnPCPSetImageFlip", (SetNumber)UPnP.WiUPnPCPSetImageFlip },
            { "WiUPnPCPSetImageMirror", (SetNumber)UPnP.WiUPnPCPSetImageMirror },
            { "WiUPnPCPSetLedsEnable", (SetNumber)UPnP.WiUPnPCPSetLedsEnable },
            { "WiUPnPCPSetMoDetLed", (SetNumber)UPnP.WiUPnPCPSetMoDetLed },
            { "WiUPnPCPSetDayNightMode", (SetNumber)UPnP.WiUPnPCPSetDayNightMode },
            { "WiUPnPCPSetMotionDetectionEnabled", (SetNumber)UPnP.WiUPnPCPSetMotionDetectionEnabled },
            { "WiUPnPCPSetMotionDetectionThreshold", (SetThreshold)UPnP.WiUPnPCPSetMotionDetectionThreshold },
            { "WiUPnPCPSetCameraStandbyModeEnabled", (SetNumber)UPnP.WiUPnPCPSetCameraStandbyModeEnabled },
            { "WiUPnPCPSetBWTest", (SetNumber)UPnP.WiUPnPCPSetBWTest },
            { "WiUPnPCPSetFWUpdate", (SetNumber)UPnP.WiUPnPCPSetFWUpdate },
            { "WiUPnPCPGetChallenge", (GetChallenge)UPnP.WiUPnPCPGetChallenge },
            { "WiUPnPCPSetCamPassword", (SetPassword)UPnP.WiUPnPCPSetCamPassword },
            { "WiUPnPCPSetPtzPosition", (SetPosition)UPnP.WiUPnPCPSetPtzPosition },

            { "SetCamMaintenanceInfoCallback", (Callback)Maintenance.SetCamMaintenanceInfoCallback },
            { "GetAdapterDiagInfo", (WriteReport)Maintenance.GetAdapterDiagInfo },
            { "SearchRouter", (Check)Maintenance.SearchRouter },
            { "CheckInternet", (Check)Maintenance.CheckInternet },
            { "GetFwTestLocalIP", (Action0)Maintenance.GetFwTestLocalIP },
            { "FwUdpBTest", (Check)Maintenance.FwUdpBTest },
            { "FwUdpPTest", (Check)Maintenance.FwUdpPTest },
            { "FwUpnpTest", (Check)Maintenance.FwUpnpTest },
            { "FwTcpTest", (Check)Maintenance.FwTcpTest },
            { "FwXmppTest", (Check)Maintenance.FwXmppTest },

            { "ReportCrash_Install", (Install)ReportCrash.ReportCrash_Install },
            { "ReportCrash_SetMiniDumpDirectory", (SetDirectory)ReportCrash.ReportCrash_SetMiniDumpDirectory },
            { "ReportCrash_ChangeGlobalOptions", (ChangeOptions)ReportCrash.ReportCrash_ChangeGlobalOptions },
            { "ReportCrash_GenerateMiniDump", (GenerateDump)ReportCrash.ReportCrash_GenerateMiniDump },
            { "ReportCrash_GetMiniDumpDirectory", (GetPath)ReportCrash.ReportCrash_GetMiniDumpDirectory },
            { "ReportCrash_GetMiniDumpFileNamePrefix", (GetPath)ReportCrash.ReportCrash_GetMiniDumpFileNamePrefix },
            { "ReportCrash_GetLastMiniDumpFileFullPath", (GetPath)ReportCrash.ReportCrash_GetLastMiniDumpFileFullPath },
            { "ReportCrash_TestCrash", (Crash)ReportCrash.ReportCrash_TestCrash },

            { "CreateMeldeToDxCam", (CreateEngine)DxCam.CreateMeldeToDxCam },
        };

        /// <summary>
        /// Called by the native shims: a function pointer for the named export, or zero when there is none.
        /// </summary>
        public static IntPtr Find(string name)
        {
            Delegate export;
            return s_exports.TryGetValue(name, out export) ? Marshal.GetFunctionPointerForDelegate(export) : IntPtr.Zero;
        }
    }
}
