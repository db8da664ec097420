// Stand-in for the vendor device host: a DormeRa camera's NVR client: its online configuration (kept as set,
// first from the camera's account and site in CameraHost.xml; once set with credentials and a site, the camera
// reports itself to the online service), and its system management: the bandwidth test
// (the camera's link rate, kbps in CameraHost.xml), the software update, the diagnostics report and resets.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    internal sealed partial class Camera
    {
        private bool m_onlineEnabled;
        private string m_serviceConfigUrl = string.Empty, m_displayUsername, m_deviceUsername, m_devicePassword = string.Empty, m_siteName;
        private Guid m_siteId;

        private void OnlineDefaults()
        {
            m_onlineEnabled = Entry.Account.Length > 0;
            m_displayUsername = m_deviceUsername = Entry.Account;
            m_siteId = Entry.SiteId;
            m_siteName = Entry.SiteName;
        }

        private void NeedPresent()
        {
            if (!Present)
            {
                throw new COMException("The camera does not answer.", unchecked((int)LNRESULT.LNR_E_DISCONNECTED));
            }
        }

        #region NVR core
        public string DiscoveryId { get { return Entry.Id; } }
        public string NetworkAddress { get { return Entry.Address; } }

        /// <summary>
        /// The camera is connected to the online service while it is configured and enabled for it and the
        /// internet answers.
        /// </summary>
        public void GetOnlineConfiguration(out bool isConfigured, out bool isOnlineEnabled, out string serviceConfigUrl, out OnlineConnectionStatus onlineConnectionStatus, out OnlineStatus onlineStatus, out OnlineStreamingStatus onlineStreamingStatus, out string displayUsername, out string deviceUsername, out Guid siteId, out string siteName)
        {
            isConfigured = !string.IsNullOrEmpty(m_deviceUsername);
            isOnlineEnabled = m_onlineEnabled;
            serviceConfigUrl = m_serviceConfigUrl;
            bool connected = isConfigured && isOnlineEnabled && HostSettings.Current.Internet;
            onlineConnectionStatus = connected ? OnlineConnectionStatus.Connected : OnlineConnectionStatus.Disconnected;
            onlineStatus = connected ? OnlineStatus.OK : isOnlineEnabled ? OnlineStatus.CommunicationError : OnlineStatus.Unknown;
            onlineStreamingStatus = OnlineStreamingStatus.NoStream;
            displayUsername = m_displayUsername;
            deviceUsername = m_deviceUsername;
            siteId = m_siteId;
            siteName = m_siteName;
        }

        public void SetOnlineConfiguration(bool isOnlineEnabled, string serviceConfigUrl, string displayUsername, string deviceUsername, string devicePassword, ref Guid siteId, string siteName)
        {
            NeedPresent();
            m_onlineEnabled = isOnlineEnabled;
            m_serviceConfigUrl = serviceConfigUrl ?? string.Empty;
            m_displayUsername = displayUsername ?? string.Empty;
            m_deviceUsername = deviceUsername ?? string.Empty;
            m_devicePassword = devicePassword ?? string.Empty;
            m_siteId = siteId;
            m_siteName = siteName ?? string.Empty;
            ReportOnline();
        }

        /// <summary>
        /// A camera enabled online with device credentials and a site reports itself to the online service its
        /// configuration document names (brarenia-service): PUT Camera.svc/{id} with its site and name, logged in
        /// with the device credentials. What goes wrong is logged; the camera keeps its configuration.
        /// </summary>
        private void ReportOnline()
        {
            if (!m_onlineEnabled || m_deviceUsername.Length == 0 || m_siteId == Guid.Empty || m_serviceConfigUrl.Length == 0 || !HostSettings.Current.Internet)
            {
                return;
            }
            Host.Guard(() =>
            {
                string service = XElement.Load(m_serviceConfigUrl).Elements("Service").First(s => (string)s.Attribute("type") == "brarenia-service").Attribute("uri").Value;
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m_deviceUsername + ":" + m_devicePassword));
                    client.Headers[HttpRequestHeader.ContentType] = "application/xml; charset=utf-8";
                    client.UploadString(service + "Camera.svc/" + Uri.EscapeDataString(Entry.Id), "PUT",
                        new XElement("CameraInfo", new XElement("SiteId", m_siteId), new XElement("Name", Name)).ToString(SaveOptions.DisableFormatting));
                }
            });
        }
        #endregion

        #region System management
        /// <summary>
        /// Sends test data for the Duration asked (an XML duration) and then reports the average bit rate, which
        /// the camera's link rate limits.
        /// </summary>
        public object StartBandwidthTest(object input)
        {
            NeedPresent();
            string requested = ((IMeldeToStringMap)input)["Duration"];
            TimeSpan duration = string.IsNullOrEmpty(requested) ? TimeSpan.FromSeconds(5) : XmlConvert.ToTimeSpan(requested);
            long bytesSent = (long)(Entry.Kbps * 1024L / 8 * duration.TotalSeconds);
            Task.Delay(duration).ContinueWith(task => Host.Guard(() =>
            {
                Map results = new Map(null);
                results["Duration"] = XmlConvert.ToString(duration);
                results["BytesSent"] = XmlConvert.ToString(bytesSent);
                results["AverageBitRate"] = XmlConvert.ToString((long)(bytesSent * 8 / Math.Max(duration.TotalSeconds, 0.001)));
                Raise<IMeldeToSystemManagementServiceEventHandler>(h => h.BandwidthTestComplete((IMeldeToStringMap)Stand.For(results, "IMeldeToStringMap")));
            }));
            Map started = new Map(null);
            started["Duration"] = XmlConvert.ToString(duration);
            return Stand.For(started, "IMeldeToStringMap");
        }

        /// <summary>
        /// Takes the update file over (reporting the progress), lets the handlers cancel before it is committed,
        /// and restarts the camera with the new version.
        /// </summary>
        public void UpdateSoftware(string softwareUpdateFileFullPath, string softwareUpdateVersion, CALENDAR_TIME softwareUpdateDateUtc, string softwareUpdateDescription)
        {
            NeedPresent();
            long total = new FileInfo(softwareUpdateFileFullPath).Length;
            for (long sent = 0; sent < total;)
            {
                sent = Math.Min(total, sent + Math.Max(1, total / 4));
                long progress = sent;
                Raise<IMeldeToSystemManagementServiceEventHandler>(h => h.SoftwareUpdateFileTransferProgress(progress, total), true);
            }
            bool cancel = false;
            Raise<IMeldeToSystemManagementServiceEventHandler>(h => h.SoftwareUpdateCommitting(ref cancel), true);
            Raise<IMeldeToSystemManagementServiceEventHandler>(h => h.SoftwareUpdateFileTransferComplete(cancel ? LNRESULT.LNR_E_CALL_CANCELLED : LNRESULT.LNR_S_OK), true);
            if (!cancel)
            {
                Firmware = softwareUpdateVersion;
                Host.Log(string.Format(CultureInfo.InvariantCulture, "Camera {0} ({1}) updated to {2}, restarting", Name, Entry.Id, Firmware));
                Restart(20);
            }
        }

        /// <summary>
        /// Writes a zip file with the camera's description and settings.
        /// </summary>
        public void GenerateDiagnosticsReport(string diagnosticsReportFileFullPath, object reportOptions)
        {
            NeedPresent();
            using (ZipArchive zip = new ZipArchive(File.Create(diagnosticsReportFileFullPath), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("CameraSupportInfo.txt").Open()))
            {
                writer.WriteLine("Camera {0} ({1}), {2} at {3}, software {4}", Name, Entry.Id, Entry.ProductId, Entry.Address, Firmware);
                writer.WriteLine("Video: flip {0}, mirror {1}, auto levels {2}, brightness {3}, contrast {4}, night vision {5}", m_flip, m_mirror, m_autoLevels, m_brightness, m_contrast, m_nightVision);
                writer.WriteLine("Audio: {0}, gain {1}, noise filter {2}; motion sensitivity {3}, zones {4}; PTZ {5}", m_audioEnabled, m_gain, m_noiseFilter, m_sensitivity, m_zones.Count, m_ptzPosition);
                writer.WriteLine("Recordings: {0} on a {1} MB SD card", Recordings.Count, Entry.SdCardBytes / (1024 * 1024));
            }
            Raise<IMeldeToSystemManagementServiceEventHandler>(h => h.DiagnosticsReportGenerated(diagnosticsReportFileFullPath, (IMeldeToStringMap)reportOptions));
        }

        public void Reset(NvrResetType resetType)
        {
            NeedPresent();
            Host.Log(string.Format(CultureInfo.InvariantCulture, "Camera {0} ({1}): {2}", Name, Entry.Id, resetType));
            switch (resetType)
            {
                case NvrResetType.Reboot:
                    Restart(20);
                    break;
                case NvrResetType.Shutdown:
                    m_backAt = DateTime.MaxValue;
                    break;
                case NvrResetType.ReformatSdCard:
                    lock (m_lock)
                    {
                        m_recordings.Clear();
                    }
                    break;
                case NvrResetType.FactoryDefaultsAndReformatSdCard:
                    lock (m_lock)
                    {
                        m_recordings.Clear();
                    }
                    goto case NvrResetType.FactoryDefaults;
                case NvrResetType.FactoryDefaults:
                    FactoryDefaults();
                    Name = Entry.Name;
                    OnlineDefaults();
                    Restart(20);
                    break;
                default:
                    throw new COMException("Not supported: " + resetType, unchecked((int)LNRESULT.LNR_E_NOTSUPPORTED));
            }
        }
        #endregion
    }
}
