/*
 * Declares System.Configuration elements for one named log and for a single log category. The log
 * element carries a category list and optional file, tamper, debugger and custom log outputs. Each
 * property reads its value by key from the element's attributes or child elements, so the keys
 * must match the configuration markup exactly.
 */
using System.Configuration;
using System.ComponentModel;
namespace SyriRen.Logging
{
    public class LogSettingsItem : ConfigurationElement
    {

        /// <summary>
        /// Required attribute marked as the element's key; the type converter on the next line is
        /// applied when the value is read.
        /// </summary>
        [ConfigurationProperty("name", DefaultValue = "", IsRequired = true, IsKey = true)]
        [TypeConverter(typeof(WhiteSpaceTrimStringConverter))]
        public string Name
        {
            get
            {
                return ((string)(this["name"]));
            }
        }
        [ConfigurationProperty("Categories", IsRequired = false)]
        public LogCategories Categories
        {
            get
            {
                // Uses as, so a stored value of another type reads as null instead of throwing.
                return this["Categories"] as LogCategories;
            }
        }
        [ConfigurationProperty("FileLog", IsRequired = false)]
        public FileLogSettingsItem FileLog
        {
            get
            {
                return this["FileLog"] as FileLogSettingsItem;
            }
        }
        [ConfigurationProperty("TamperLog", IsRequired = false)]
        public TamperLogSettingsItem TamperLog
        {
            get
            {
                return this["TamperLog"] as TamperLogSettingsItem;
            }
        }
        [ConfigurationProperty("DebuggerLog", IsRequired = false, DefaultValue = null)]
        public DebuggerLogSettingsItem DebuggerLog
        {
            get
            {
                return this["DebuggerLog"] as DebuggerLogSettingsItem;
            }
        }
        [ConfigurationProperty("CustomLogs", IsRequired = false)]
        public CustomLogSettingsItems CustomLogs
        {
            get
            {
                return this["CustomLogs"] as CustomLogSettingsItems;
            }
        }
    }
    public class LogCategory : ConfigurationElement
    {
        [ConfigurationProperty("name", DefaultValue = "", IsRequired = true, IsKey = true)]
        [TypeConverter(typeof(WhiteSpaceTrimStringConverter))]
        public string Name
        {
            get
            {
                return ((string)(this["name"]));
            }
        }
        /// <summary>
        /// The default is given as the string true, which the configuration system converts to
        /// bool, so a category without the attribute counts as enabled.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = "true", IsRequired = false, IsKey = false)]
        public bool Enabled
        {
            get
            {
                return ((bool)(this["enabled"]));
            }
        }
    }
}
