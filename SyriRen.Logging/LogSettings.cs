/*
 * Declares the configuration section that InitializeApplicationLogs reads: a required "Logs"
 * collection of "Log" elements and, per log, a category collection. Both collections are keyed by
 * element name. The configuration system creates elements through CreateNewElement and identifies
 * them by the key from GetElementKey.
 */
using System;
using System.Configuration;

namespace SyriRen.Logging
{
    public sealed class LogSettings : ConfigurationSection
    {
        [ConfigurationProperty("Logs", IsRequired = true)]
        public LogSettingsItems Logs
        {
            // The "as" cast yields null rather than throwing if the stored property is not a
            // LogSettingsItems.
            get { return this["Logs"] as LogSettingsItems; }
        }

    }

    [ConfigurationCollection(typeof(LogSettingsItem))]
    public class LogSettingsItems : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new LogSettingsItem();
        }

        protected override Object GetElementKey(ConfigurationElement element)
        {
            // The log name is the key that identifies each entry, and it later becomes the key
            // under which Logs stores the built log.
            return ((LogSettingsItem)element).Name;
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap means entries are written directly as "Log" elements instead of
                // add/remove/clear elements.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override string ElementName
        {
            get
            {
                return "Log";
            }
        }

        public LogSettingsItem this[int index]
        {
            // The index follows the order in which the elements appear in the configuration.
            get { return BaseGet(index) as LogSettingsItem; }
        }
    }

    [ConfigurationCollection(typeof(LogCategory))]
    public class LogCategories : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new LogCategory();
        }

        protected override Object GetElementKey(ConfigurationElement element)
        {
            LogCategory category = (LogCategory)element;
            return category.Name;
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // AddRemoveClearMap lets the configuration use add, remove and clear elements for
                // categories, so inherited categories can be removed or cleared.
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }

        protected override string ElementName { get { return base.ElementName; } }

        public LogCategory this[int index]
        {
            get { return BaseGet(index) as LogCategory; }
        }
    }
}
