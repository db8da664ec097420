/*
 * Declares a configuration collection of CustomLogSettingsItem elements, keyed by their Type value
 * and also readable by position.
 */
using System;
using System.Configuration;

namespace SyriRen.Logging
{
    [ConfigurationCollection(typeof(CustomLogSettingsItem))]
    public class CustomLogSettingsItems : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new CustomLogSettingsItem();
        }

        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((CustomLogSettingsItem)element).Type;
        }

        public CustomLogSettingsItem this[int index]
        {
            // Looks up by position, not by type key, and gives null if the element there is not a
            // CustomLogSettingsItem.
            get { return BaseGet(index) as CustomLogSettingsItem; }
        }
    }
}
