// Stand-in for DormeRa.dll's security service: the camera credentials and the security key, first from the
// Security element of CameraHost.xml and then as the program changes them, and the powerline adapter of this
// computer (the Powerline element, with each camera's adapter named by its powerline attribute).
using System;
using System.IO;
using System.Linq;
using Calbelia.Brarenia.DormeRa;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    internal sealed class Security
    {
        private string m_user, m_password, m_key, m_powerlineKey;
        public readonly object Com;

        public Security()
        {
            HostSettings settings = HostSettings.Current;
            m_user = settings.User;
            m_password = settings.Password;
            m_key = settings.SecurityKey;
            m_powerlineKey = settings.PowerlineKey;
            Com = Stand.For(this, "IMeldeToService", "IDormeRaSecurityService");
        }

        private static HostSettings Settings
        {
            get { return HostSettings.Current; }
        }

        public string ServiceId { get { return Calbelia.Brarenia.DormeRa.ServiceIds.DORMERASECURITY_SERVICEID; } }
        public string ServiceName { get { return "Security"; } }
        public bool AcceptAllDefaultCredentialDevices { get; set; }

        #region Credentials and key
        public string SecurityKey
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public string DefaultSecurityKey { get { return Settings.DefaultSecurityKey; } }
        public bool UsingDefaultSecurityKey { get { return m_key == DefaultSecurityKey; } }

        /// <summary>
        /// A null key stands for the default key; the powerline key needs the adapter.
        /// </summary>
        public LNRESULT ChangeSecurityKey(ChangeSecurityKeyMode changeMode, string newSecurityKey, object deviceIdFilter)
        {
            string key = newSecurityKey ?? DefaultSecurityKey;
            if (changeMode != ChangeSecurityKeyMode.HpgpNetworkSecurityKey)
            {
                m_key = key;
            }
            else if (IsHomePlugDeviceFound)
            {
                m_powerlineKey = key;
            }
            else
            {
                return LNRESULT.LNR_E_NOTREADY;
            }
            return LNRESULT.LNR_S_OK;
        }

        public MeldeToSecurityKeyMatchResult SecurityKeyMatchesLocalHardware
        {
            get { return !IsHomePlugDeviceFound ? MeldeToSecurityKeyMatchResult.DeviceNotReady : m_key == m_powerlineKey ? MeldeToSecurityKeyMatchResult.Match : MeldeToSecurityKeyMatchResult.Mismatch; }
        }

        public void GetCurrentCredentials(out string username, out string password)
        {
            username = m_user;
            password = m_password;
        }

        public void SetCurrentCredentials(string username, string password)
        {
            m_user = username;
            m_password = password;
        }

        public LNRESULT ChangeUserPassword(string username, string oldPassword, string newPassword, object deviceIdFilter)
        {
            if (username != m_user || oldPassword != m_password)
            {
                return LNRESULT.LNR_E_INVALID_PASSWORD;
            }
            m_password = newPassword;
            return LNRESULT.LNR_S_OK;
        }

        public void GetDefaultCredentials(out string username, out string password)
        {
            username = Settings.DefaultUser;
            password = Settings.DefaultPassword;
        }

        public bool UsingDefaultCredentials
        {
            get { return m_user == Settings.DefaultUser && m_password == Settings.DefaultPassword; }
        }
        #endregion

        #region Powerline adapter
        public object NetworkInterfaceHomePlug
        {
            get { return Stand.For(this, "IMeldeToNetworkInterfaceHomePlug"); }
        }

        public bool IsHomePlugDeviceFound { get { return Settings.PowerlineMac != null; } }
        public string NetworkInterfaceMacAddress { get { return Settings.PowerlineMac ?? string.Empty; } }
        public HomePlugAVDeviceType HomePlugDeviceType { get { return IsHomePlugDeviceFound ? HomePlugAVDeviceType.HomePlugAV : HomePlugAVDeviceType.None; } }
        public string HomePlugDeviceTypeInfo { get { return IsHomePlugDeviceFound ? "HomePlug AV" : string.Empty; } }
        public string HomePlugDeviceManufacturerInfo { get { return IsHomePlugDeviceFound ? "CameraHost" : string.Empty; } }
        public string HomePlugDeviceVersion { get { return Settings.PowerlineVersion ?? string.Empty; } }

        /// <summary>
        /// The adapters of the cameras on the network.
        /// </summary>
        public object HomePlugRemoteDevices
        {
            get { return new ItemList(Camera.Sync().Where(c => c.Present && c.Entry.Powerline != null).Select(c => c.Entry.Powerline), "IMeldeToStringList").Com; }
        }

        /// <summary>
        /// The camera behind a remote adapter; the powerline rate (Mbps) follows the camera's link rate.
        /// </summary>
        public void FindHomePlugRemoteDeviceInfo(string remoteDeviceMac, out string remoteNicMac, out double remoteDeviceRate, out int remoteDeviceQuality, out string homePlugManufacturerInfo, out string homePlugDeviceTypeInfo, out string homePlugVersion)
        {
            Camera camera = Camera.Sync().FirstOrDefault(c => c.Present && string.Equals(c.Entry.Powerline, remoteDeviceMac, StringComparison.OrdinalIgnoreCase));
            remoteNicMac = camera != null ? camera.Entry.Id : string.Empty;
            remoteDeviceRate = camera != null ? camera.Entry.Kbps / 1000.0 : 0;
            remoteDeviceQuality = remoteDeviceRate <= 0 ? 0 : remoteDeviceRate < 0.5 ? 1 : remoteDeviceRate < 1 ? 2 : remoteDeviceRate < 2 ? 3 : 4;
            homePlugManufacturerInfo = HomePlugDeviceManufacturerInfo;
            homePlugDeviceTypeInfo = HomePlugDeviceTypeInfo;
            homePlugVersion = HomePlugDeviceVersion;
        }

        public LNRESULT IsHomePlugDevicePasswordMatch(string plainTextPassword)
        {
            return !IsHomePlugDeviceFound ? LNRESULT.LNR_E_NOTREADY : plainTextPassword == m_powerlineKey ? LNRESULT.LNR_S_OK : LNRESULT.LNR_E_INVALID_PASSWORD;
        }

        public void RescanHomePlugDevice()
        {
            Camera.Sync();
        }

        /// <summary>
        /// Takes the firmware for this computer's adapter or a camera's adapter.
        /// </summary>
        public HomePlugAVError UpdateHomePlugDeviceFirmware(string deviceMac, byte[] templatePibBuffer, uint templatePibLength, byte[] nvmBuffer, uint nvmLength)
        {
            bool known = string.Equals(deviceMac, Settings.PowerlineMac, StringComparison.OrdinalIgnoreCase) || Camera.Sync().Any(c => c.Present && string.Equals(c.Entry.Powerline, deviceMac, StringComparison.OrdinalIgnoreCase));
            return known && templatePibLength > 0 && nvmLength > 0 ? HomePlugAVError.HomePlugAVError_Success : HomePlugAVError.HomePlugAVError_UpdateFailed;
        }

        public void GenerateHomePlugDiagnostics(string fileName)
        {
            File.WriteAllLines(fileName, new[] { "Adapter " + NetworkInterfaceMacAddress + " " + HomePlugDeviceTypeInfo + " " + HomePlugDeviceVersion }
                .Concat(Camera.Sync().Where(c => c.Present && c.Entry.Powerline != null).Select(c => "Remote adapter " + c.Entry.Powerline + " of camera " + c.Entry.Id + ", " + c.Entry.Kbps / 1000.0 + " Mbps")));
        }
        #endregion
    }
}
