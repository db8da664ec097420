/*
 * Declares entry points of the native CamMaintenance.dll, all using the cdecl calling convention,
 * and wires up its logging callback. CamMaintenanceInit hands a managed delegate to
 * SetCamMaintenanceInfoCallback, and each report the native code makes through it then reaches the
 * event log via CamMaintenanceInfoCallback.
 */
using System.Runtime.InteropServices;

namespace SyriRen.Werks.Interop
{
    public class CCamMaint
    {
        /// <summary>
        /// Holds the delegate given to native code; the static reference keeps the garbage
        /// collector from collecting it while the native side still holds its function pointer.
        /// </summary>
        private static CamMaintenanceInfo m_CamMaintenanceInfo;

        [DllImport("CamMaintenance.dll", EntryPoint = "SetCamMaintenanceInfoCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCamMaintenanceInfoCallback(CamMaintenanceInfo x);
        /// <summary>
        /// The file name is passed as a null-terminated UTF-16 string; the bool results use the
        /// default marshalling of a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("CamMaintenance.dll", EntryPoint = "GetAdapterDiagInfo", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetAdapterDiagInfo([MarshalAs(UnmanagedType.LPWStr)] string filename);

        [DllImport("CamMaintenance.dll", EntryPoint = "SearchRouter", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SearchRouter();
        [DllImport("CamMaintenance.dll", EntryPoint = "CheckInternet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CheckInternet();
        [DllImport("CamMaintenance.dll", EntryPoint = "GetFwTestLocalIP", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetFwTestLocalIP();
        [DllImport("CamMaintenance.dll", EntryPoint = "FwUdpBTest", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool FwUdpBTest();
        [DllImport("CamMaintenance.dll", EntryPoint = "FwUdpPTest", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool FwUdpPTest();
        [DllImport("CamMaintenance.dll", EntryPoint = "FwUpnpTest", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool FwUpnpTest();
        [DllImport("CamMaintenance.dll", EntryPoint = "FwTcpTest", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool FwTcpTest();
        [DllImport("CamMaintenance.dll", EntryPoint = "FwXmppTest", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool FwXmppTest();

        public static void CamMaintenanceInit()
        {
            // Calling this again replaces the stored delegate with a new one and registers that
            // one instead.
            m_CamMaintenanceInfo = new CamMaintenanceInfo(CamMaintenanceInfoCallback);
            SetCamMaintenanceInfoCallback(m_CamMaintenanceInfo);
        }
        /// <param name="DebugInfo"></param>
        /// <param name="bAbnormal"></param>
        public static void CamMaintenanceInfoCallback(string DebugInfo, bool bAbnormal)
        {
            // Runs on whichever thread the native code calls from, passing the text and flag
            // straight to G.MsgToEventLog.
            G.MsgToEventLog(DebugInfo, bAbnormal);
        }

    }
}
