using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.ComponentModel;

namespace SyriRen.Logging
{
    /// <summary>
    /// Classes to deal with the Logging configuration section.
    /// </summary>
    public class TamperLogSettingsItem : ConfigurationElement
    {
        /// <summary>
        /// Null until CalculateFullPath is called. Nothing recomputes it later, so callers must run
        /// that method before reading FullPath.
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
        /// The file specification (i.e., path) of the Tamper Log file.
        /// </summary>
        [TypeConverter(typeof(WhiteSpaceTrimStringConverter))]
        [ConfigurationProperty("fileSpec", DefaultValue = "Tamper Log.txt", IsRequired = false)]
        public string FileSpec
        {
            get { return (string)base["fileSpec"]; }
        }

        /// <summary>
        /// The maximum size of the Tamper Log file.
        /// </summary>
        [ConfigurationProperty("maxSize", DefaultValue = "Infinite", IsRequired = false)]
        [TypeConverter(typeof(InfiniteIntConverter))]
        public int MaxSize
        {
            get { return (int)base["maxSize"]; }
        }

        /// <summary>
        /// The maximum number of days this log will contain.
        /// </summary>
        [ConfigurationProperty("maxLengthDays", DefaultValue = "30", IsRequired = false)]
        [TypeConverter(typeof(InfiniteIntConverter))]
        public int MaxLengthDays
        {
            // The default "30" is a string and is turned into an int by InfiniteIntConverter, just
            // as a value from the configuration file would be.
            get { return (int)base["maxLengthDays"]; }
        }

        /// <summary>
        /// The full name of the Tamper Log file.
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
            // Each "$(Key)" is replaced in dictionary enumeration order. An unknown placeholder is
            // left in the path unchanged. An empty dictionary leaves Location as it is.
            string newLocation = Location;
            foreach (KeyValuePair<string, string> kvp in locationDictionary)
            {
                string varName = string.Format(CultureInfo.InvariantCulture, "$({0})", kvp.Key);
                if (newLocation.Contains(varName)) newLocation = newLocation.Replace(varName, kvp.Value);
            }
            // Example: Location "$(AssemblyPath)" with AssemblyPath mapped to "D:\App" gives
            // "D:\App\Tamper Log.txt". The space in the default file name is kept. If FileSpec is
            // rooted, Location is dropped.
            this.m_fullPath = Path.Combine(newLocation, this.FileSpec);
        }
        #endregion

    }
    /// <summary>
    /// Classes to deal with the Logging configuration section.
    /// </summary>
    public class DebuggerLogSettingsItem : ConfigurationElement
    {
        #region Properties
        /// <summary>
        /// Whether to put a timestamp in the Debugger Log file.
        /// </summary>
        [ConfigurationProperty("useTimeStamp", DefaultValue = "true", IsRequired = false)]
        public bool UseTimeStamp
        {
            // The string default "true" is converted to bool by the configuration system. This
            // element has no path or size settings, only timestamp and level.
            get { return (bool)base["useTimeStamp"]; }
        }

        /// <summary>
        /// The log level of the Debugger Log.
        /// </summary>
        [ConfigurationProperty("logLevel", DefaultValue = SyriRen.Logging.LogLevel.Info, IsRequired = false)]
        public LogLevel LogLevel
        {
            get { return (LogLevel)base["logLevel"]; }
        }
        #endregion

    }
}
