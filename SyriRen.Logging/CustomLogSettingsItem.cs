using System.Configuration;
using System.ComponentModel;

namespace SyriRen.Logging
{
    /// <summary>
    /// A log of a type of its own: the type that implements ILog and the string handed to its
    /// constructor.
    /// </summary>
    public class CustomLogSettingsItem : ConfigurationElement
    {
        [ConfigurationProperty("type", DefaultValue = "", IsRequired = true, IsKey = true)]
        [TypeConverter(typeof(WhiteSpaceTrimStringConverter))]
        public string Type
        {
            get
            {
                return ((string)(this["type"]));
            }
        }
        [ConfigurationProperty("initializeData", DefaultValue = "", IsRequired = false)]
        public string InitializeData
        {
            get
            {
                return ((string)(this["initializeData"]));
            }
        }
    }
}
