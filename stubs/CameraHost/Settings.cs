// Stand-in for the vendor device host: the settings file CameraHost.xml beside the program says which cameras
// the simulated network holds, how the network, the firewall and the internet answer, and which credentials
// and keys the cameras take. It is read again whenever it changes, so cameras can come and go while the
// program runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CameraHost
{
    /// <summary>
    /// One camera of the settings file.
    /// </summary>
    internal sealed class CameraEntry
    {
        public string Kind, Name, Id, Address, ProductId, Firmware, Powerline, Account, SiteName;
        public Guid SiteId;
        public bool Present, NightVision;
        public int Kbps, RtspPort, MotionSeconds, RecordSeconds;
        public long SdCardBytes;

        public bool IsUPnP
        {
            get { return string.Equals(Kind, "UPnP", StringComparison.OrdinalIgnoreCase); }
        }
    }

    internal sealed class HostSettings
    {
        private static readonly object s_lock = new object();
        private static HostSettings s_current;
        private static DateTime s_written;

        public List<CameraEntry> Cameras;
        public bool Router, Internet;
        public string LocalAddress;
        public string[] Blocked;
        public string User, Password, DefaultUser, DefaultPassword, SecurityKey, DefaultSecurityKey;
        public string PowerlineMac, PowerlineVersion, PowerlineKey;

        public static string FilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(HostSettings).Assembly.Location), "CameraHost.xml"); }
        }

        /// <summary>
        /// The settings as the file holds them now.
        /// </summary>
        public static HostSettings Current
        {
            get
            {
                lock (s_lock)
                {
                    DateTime written = File.GetLastWriteTimeUtc(FilePath);
                    if (s_current == null || written != s_written)
                    {
                        s_written = written;
                        try
                        {
                            s_current = Load(XDocument.Load(FilePath).Root);
                        }
                        catch (Exception e)
                        {
                            Host.Log("CameraHost.xml cannot be read, so the network holds no cameras: " + e.Message);
                            s_current = Load(new XElement("CameraHost"));
                        }
                    }
                    return s_current;
                }
            }
        }

        private static HostSettings Load(XElement root)
        {
            XElement network = root.Element("Network") ?? new XElement("Network");
            XElement security = root.Element("Security") ?? new XElement("Security");
            XElement powerline = root.Element("Powerline");
            return new HostSettings
            {
                Cameras = root.Elements("Camera").Select(c => new CameraEntry
                {
                    Kind = Text(c, "kind", "DormeRa"),
                    Name = Text(c, "name", ""),
                    Id = Text(c, "id", "").ToUpperInvariant(),
                    Address = Text(c, "address", "127.0.0.1"),
                    ProductId = Text(c, "productId", ""),
                    Firmware = Text(c, "firmware", "1.0"),
                    Powerline = Text(c, "powerline", null),
                    Account = Text(c, "account", ""),
                    SiteName = Text(c, "siteName", ""),
                    SiteId = new Guid(Text(c, "siteId", Guid.Empty.ToString())),
                    Present = Flag(c, "present", true),
                    NightVision = Flag(c, "nightVision", false),
                    Kbps = Number(c, "kbps", 2000),
                    RtspPort = Number(c, "rtspPort", 554),
                    MotionSeconds = Number(c, "motionSeconds", 0),
                    RecordSeconds = Number(c, "recordSeconds", 5),
                    SdCardBytes = Number(c, "sdCardMB", 0) * 1024L * 1024L,
                }).ToList(),
                Router = Flag(network, "router", true),
                Internet = Flag(network, "internet", true),
                LocalAddress = Text(network, "localAddress", "127.0.0.1"),
                Blocked = Text(network, "blocked", "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries),
                User = Text(security, "user", "admin"),
                Password = Text(security, "password", "admin"),
                DefaultUser = Text(security, "defaultUser", "admin"),
                DefaultPassword = Text(security, "defaultPassword", "admin"),
                SecurityKey = Text(security, "key", ""),
                DefaultSecurityKey = Text(security, "defaultKey", ""),
                PowerlineMac = powerline == null ? null : Text(powerline, "mac", ""),
                PowerlineVersion = powerline == null ? null : Text(powerline, "version", ""),
                PowerlineKey = powerline == null ? null : Text(powerline, "key", ""),
            };
        }

        private static string Text(XElement element, string name, string fallback)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute != null ? attribute.Value : fallback;
        }

        private static bool Flag(XElement element, string name, bool fallback)
        {
            return bool.Parse(Text(element, name, fallback.ToString()));
        }

        private static int Number(XElement element, string name, int fallback)
        {
            return int.Parse(Text(element, name, fallback.ToString()));
        }
    }
}
