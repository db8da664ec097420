using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Resources;
using System.ComponentModel;


namespace SyriRen.Logging
{
    /// <summary>
    /// Classes to deal with the Logging configuration section.
    /// </summary>
    public class FileLogSettingsItem : ConfigurationElement
    {
        /// <summary>
        /// Stays null until CalculateFullPath runs, and FullPath returns whatever that call last
        /// computed.
        /// </summary>
        protected string m_fullPath;

        #region Properties

        /// <summary>
        /// The location of the (fileSpec) specified in this element.
        /// </summary>        
        [ConfigurationProperty("location", DefaultValue = "$(AssemblyPath)", IsRequired = false)]
        [TypeConverter(typeof(WhiteSpaceTrimStringConverter))]
        public string Location
        {
            get { return (string)base["location"]; }
        }

        /// <summary>
        /// The file specification (i.e., path) of the log file.
        /// </summary>
        [ConfigurationProperty("fileSpec", DefaultValue = "Log.txt", IsRequired = false)]
        [TypeConverter(typeof(WhiteSpaceTrimStringConverter))]
        public string FileSpec
        {
            get { return (string)base["fileSpec"]; }
        }

        /// <summary>
        /// The maximum size of the Log file.
        /// </summary>
        [ConfigurationProperty("maxSize", DefaultValue = "Infinite", IsRequired = false)]
        [TypeConverter(typeof(InfiniteIntConverter))]
        public int MaxSize
        {
            // The default "Infinite" is a string, so it goes through InfiniteIntConverter the same
            // way a configured value does.
            get { return (int)base["maxSize"]; }
        }

        /// <summary>
        /// Whether to put a timestamp in the Log file.
        /// </summary>
        [ConfigurationProperty("useTimeStamp", DefaultValue = "true", IsRequired = false)]
        public bool UseTimeStamp
        {
            get { return (bool)base["useTimeStamp"]; }
        }

        /// <summary>
        /// The log level of the log file.
        /// </summary>
        [ConfigurationProperty("logLevel", DefaultValue = SyriRen.Logging.LogLevel.Info, IsRequired = false)]
        public LogLevel LogLevel
        {
            get { return (LogLevel)base["logLevel"]; }
        }

        /// <summary>
        /// The full name of the log file.
        /// </summary>
        public string FullPath
        {
            get { return m_fullPath; }
        }

        #endregion

        #region Class Helper Methods

        /// <summary>
        /// Calculate and set the FullPath member variable based on the location dictionary passed.
        /// </summary>
        /// <param name="locationDictionary"></param>
        public void CalculateFullPath(LogLocationDictionary locationDictionary)
        {
            // Placeholders are replaced in dictionary enumeration order. A substituted value that
            // itself contains "$(Name)" is expanded only if that key comes later. A placeholder
            // with no matching key stays in the path literally.
            string newLocation = Location;
            foreach (KeyValuePair<string, string> kvp in locationDictionary)
            {
                string varName = string.Format(CultureInfo.InvariantCulture, "$({0})", kvp.Key);
                if (newLocation.Contains(varName)) newLocation = newLocation.Replace(varName, kvp.Value);
            }
            // Example: Location "$(AssemblyPath)\Logs" with AssemblyPath mapped to "D:\App" gives
            // "D:\App\Logs\Log.txt". A rooted FileSpec makes Path.Combine return FileSpec alone,
            // ignoring Location.
            this.m_fullPath = Path.Combine(newLocation, this.FileSpec);
        }
        #endregion
    }
}
