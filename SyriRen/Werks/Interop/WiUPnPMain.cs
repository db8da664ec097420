using System;
using System.Globalization;

namespace SyriRen.Werks.Interop
{
    /// <summary>
    /// Brings up the camera behind a UPnP device reported by WiAddSink; AddSink runs on its own
    /// thread so the DLL callback returns at once.
    /// </summary>
    public class WiUPnPMain
    {
        public string DeviceUDN;
        public string DeviceFriendlyName;
        public string DeviceIP;
        public string DeviceType;

        /// <summary>
        /// Finds or adds the camera with the device's MAC address, hands it the device's UDN and IP
        /// address, reads its control structure and starts its initialization.
        /// </summary>
        public void AddSink()
        {
            SyriRenCultureManager.SetThreadCulture();

            try
            {
                string strMacAddress;
                if (G.bAppTerminating || !WiUPnPInterface.WiUPnPCPGetMacAddress(DeviceUDN, out strMacAddress) || string.IsNullOrEmpty(strMacAddress))
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "WiAddSink: no MAC address for {0}, IP {1}", DeviceUDN, DeviceIP), true);
                    return;
                }

                CCamera camera = G.CameraMgr.GetOrAddCamera(strMacAddress.ToUpper(CultureInfo.InvariantCulture));
                if (camera == null)
                {
                    return;
                }

                camera.DeviceUDN = DeviceUDN;
                camera.strIPAddress = DeviceIP;
                if (camera.GetCamCtrlStructure())
                {
                    camera.UPnPDetected_Set();
                }
            }
            catch (Exception ex)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception in WiUPnPMain.AddSink for {0}, {1}", DeviceUDN, ex), true);
            }
        }
    }
}
