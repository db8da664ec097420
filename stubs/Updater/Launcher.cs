// Stand-in for the vendor's software updater (LU/LULnchr.exe beside the program). Started as
// "/check [/install] /version:X.Y.Z /lang:LANG /po:0 /prod:PRODUCT [/qs:...]", it asks the online service
// (UpdateServiceUrl in its .config, the online service stand-in) for the product's latest version and writes
// the outcome where the program reads it, HKCU\SOFTWARE\Calbelia\AlertUpdater\Updater, value
// LastHiLevelResult: -16 when the version given is the latest, -14 when a newer one is out (the stand-in has
// nothing to download, as when the user declines the download), -13 when the service can't be reached.
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Updater
{
    public static class Launcher
    {
        public static void Main(string[] args)
        {
            Func<string, string> arg = name => args.Where(a => a.StartsWith("/" + name + ":", StringComparison.OrdinalIgnoreCase))
                .Select(a => a.Substring(name.Length + 2)).FirstOrDefault();
            int result;
            try
            {
                XElement update = XElement.Load(ConfigurationManager.AppSettings["UpdateServiceUrl"] + Uri.EscapeDataString(arg("prod")));
                result = new Version((string)update.Attribute("version")) > new Version(arg("version")) ? -14 : -16;
                Console.WriteLine("{0} {1}: latest version {2}", arg("prod"), arg("version"), (string)update.Attribute("version"));
            }
            catch (WebException ex)
            {
                result = -13;
                Console.WriteLine("{0}: {1}", ConfigurationManager.AppSettings["UpdateServiceUrl"], ex.Message);
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Calbelia\AlertUpdater\Updater"))
            {
                key.SetValue("LastHiLevelResult", result);
                key.Flush();
            }
        }
    }
}
