// Stand-in for CamMaintenance.dll, the network checks: what they find is what the Network element of
// CameraHost.xml says: whether the router and the internet answer, this computer's address for the firewall
// tests, and which traffic a firewall blocks (blocked="xmpp tcp udp udp-broadcast upnp"). Each result is also
// reported through the program's info callback. The adapter report lists this computer's network interfaces.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace CameraHost
{
    internal static class Maintenance
    {
        private static Delegate s_info;

        public delegate void Info([MarshalAs(UnmanagedType.LPWStr)] string debugInfo, bool abnormal);

        private static bool Report(string check, bool result, bool abnormal)
        {
            Delegate info = s_info;
            if (info != null)
            {
                info.DynamicInvoke(string.Format(CultureInfo.InvariantCulture, "CamMaintenance: {0}: {1}", check, result), abnormal);
            }
            return result;
        }

        private static bool Blocked(string traffic)
        {
            bool blocked = HostSettings.Current.Blocked.Contains(traffic, StringComparer.OrdinalIgnoreCase);
            return Report("firewall blocks " + traffic, blocked, blocked);
        }

        #region Exports
        public static void SetCamMaintenanceInfoCallback(IntPtr callback)
        {
            s_info = callback == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(callback, typeof(Info));
        }

        public static bool SearchRouter()
        {
            bool found = HostSettings.Current.Router;
            return Report("router found", found, !found);
        }

        public static bool CheckInternet()
        {
            bool reachable = HostSettings.Current.Internet;
            return Report("internet reachable", reachable, !reachable);
        }

        public static void GetFwTestLocalIP()
        {
            Report("local address for the firewall tests is " + HostSettings.Current.LocalAddress, true, false);
        }

        public static bool FwUdpBTest() { return Blocked("udp-broadcast"); }
        public static bool FwUdpPTest() { return Blocked("udp"); }
        public static bool FwUpnpTest() { return Blocked("upnp"); }
        public static bool FwTcpTest() { return Blocked("tcp"); }
        public static bool FwXmppTest() { return Blocked("xmpp"); }

        public static bool GetAdapterDiagInfo(string filename)
        {
            File.WriteAllLines(filename, NetworkInterface.GetAllNetworkInterfaces().Select(n => string.Format(CultureInfo.InvariantCulture,
                "{0} ({1}), {2}, {3}, MAC {4}, addresses {5}", n.Name, n.Description, n.NetworkInterfaceType, n.OperationalStatus, n.GetPhysicalAddress(),
                string.Join(" ", n.GetIPProperties().UnicastAddresses.Select(a => a.Address.ToString())))));
            return true;
        }
        #endregion
    }
}
