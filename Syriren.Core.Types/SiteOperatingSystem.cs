using System;

namespace Syriren.Core.Types
{
    /// <summary>
    /// The operating system a site runs on, as reported when the site registers.
    /// </summary>
    public class SiteOperatingSystem
    {
        public Version Version { get; set; }

        public string Platform { get; set; }

        public string VersionString { get; set; }
    }
}
