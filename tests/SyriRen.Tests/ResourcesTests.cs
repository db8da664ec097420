using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The program's resources: every strongly typed resource property finds its value, and every
    /// embedded file the code loads by name is there and reads as what the code makes of it.
    /// </summary>
    public class ResourcesTests
    {
        private static readonly Assembly Program = Assembly.Load("SyriRen");

        [Fact]
        public void EveryResourcePropertyFindsItsValue()
        {
            var classes = Program.GetTypes().Where(t => t.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.NonPublic) != null).ToList();
            Assert.Contains(classes, t => t.FullName == "SyriRen.Werks.Properties.Resources");
            foreach (var property in classes.SelectMany(t => t.GetProperties(BindingFlags.Static | BindingFlags.NonPublic)))
            {
                if (property.Name == "ResourceManager" || property.Name == "Culture")
                {
                    continue;
                }
                object value = property.GetValue(null);
                Assert.True(value is string ? ((string)value).Length > 0 : property.PropertyType.IsInstanceOfType(value), property.DeclaringType.Name + "." + property.Name);
            }
        }

        [Fact]
        public void EveryEmbeddedResourceReads()
        {
            foreach (string name in Program.GetManifestResourceNames())
            {
                using (Stream stream = Program.GetManifestResourceStream(name))
                {
                    switch (Path.GetExtension(name))
                    {
                        case ".resources":
                            var set = new ResourceManager(name.Substring(0, name.Length - 10), Program).GetResourceSet(CultureInfo.InvariantCulture, true, true);
                            foreach (DictionaryEntry entry in set)
                            {
                                Assert.NotNull(entry.Value);
                            }
                            break;
                        case ".png":
                        case ".bmp":
                            Assert.True(new Bitmap(stream).Width > 0, name);
                            break;
                        case ".ico":
                            Assert.Equal(16, new Icon(stream, new Size(16, 16)).Width);
                            break;
                        case ".wav":
                            Assert.Equal("RIFF", new string(new BinaryReader(stream).ReadChars(4)));
                            break;
                        default:
                            new XmlDocument().Load(stream);
                            break;
                    }
                }
            }
        }

        [Fact]
        public void FilesTheProgramLoadsByNameAreThere()
        {
            string[] names =
            {
                "SyriRen.Werks.Images.Notifications.GeneralNotification.png",
                "SyriRen.Werks.Images.Notifications.IndoorMotionDetectedNotification.png",
                "SyriRen.Werks.Images.Notifications.IndoorNotification.png",
                "SyriRen.Werks.Images.Notifications.OutdoorMotionDetectedNotification.png",
                "SyriRen.Werks.Images.Notifications.OutdoorNotification.png",
                "SyriRen.Werks.Images.SplashScreen.png",
                "SyriRen.Werks.Icons.CommandCenterIcon.ico",
                "SyriRen.Werks.Icons.CommandCenterIconDim.ico",
                "SyriRen.Werks.Sounds.Alert.wav",
                "SyriRen.Werks.Configuration.FirewallData.xml",
                "SyriRen.Werks.Configuration.Urls.xml",
                "SyriRen.Werks.Configuration.GraphicsAdapters.xml",
                "SyriRen.Werks.Configuration.EmailServers.xml",
                "SyriRen.Werks.Scheduler.CommanderSchedulerTheme.xml",
                "SyriRen.Werks.Controls.CommanderTheme-Calendar.xml",
            };
            Assert.Empty(names.Except(Program.GetManifestResourceNames()));

            // The diagnostics summary cuts the strip into its four 16x16 status images.
            using (var strip = new Bitmap(Program.GetManifestResourceStream("SyriRen.Werks.Images.DiagnosticsSummaryImageList.bmp")))
            using (var images = new ImageList())
            {
                images.Images.AddStrip(strip);
                Assert.Equal(4, images.Images.Count);
            }

            // The firewall test reads the section of the UI language, falling back to en-US.
            var firewallData = new XmlDocument();
            firewallData.Load(Program.GetManifestResourceStream("SyriRen.Werks.Configuration.FirewallData.xml"));
            Assert.Equal("en-US", ((XmlElement)firewallData.DocumentElement.FirstChild).GetAttribute("xml:lang"));
        }
    }
}
