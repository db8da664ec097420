// Stand-in for the Telerik WinForms controls: themes. A theme is an XML document whose root carries the
// theme's name and whose Property elements set control properties, for example
//   <Theme ThemeName="CommanderTheme"><Property Name="BackColor" Value="White" /></Theme>
// Values are read with the property's type converter (invariant culture).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Telerik.WinControls
{
    public enum ThemeStorageType
    {
        File,
        Resource
    }

    public class ThemeSource
    {
        private static readonly Dictionary<string, XmlElement> themes = new Dictionary<string, XmlElement>();

        public ThemeStorageType StorageType { get; set; }

        /// <summary>
        /// A file path, or the name of an embedded resource (its full name or the end of it).
        /// </summary>
        public string ThemeLocation { get; set; }

        /// <summary>
        /// Reads the theme and registers it under its name, replacing a theme of the same name.
        /// A resource that no loaded assembly holds registers nothing.
        /// </summary>
        public void ReloadThemeFromStorage()
        {
            XmlDocument document = new XmlDocument();
            if (StorageType == ThemeStorageType.File)
            {
                document.Load(ThemeLocation);
            }
            else
            {
                Stream stream = OpenResource();
                if (stream == null)
                {
                    return;
                }
                using (stream)
                {
                    document.Load(stream);
                }
            }
            themes[document.DocumentElement.GetAttribute("ThemeName")] = document.DocumentElement;
        }

        private Stream OpenResource()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                foreach (string name in assembly.GetManifestResourceNames())
                {
                    if (name == ThemeLocation || name.EndsWith("." + ThemeLocation, StringComparison.Ordinal))
                    {
                        return assembly.GetManifestResourceStream(name);
                    }
                }
            }
            return null;
        }

        internal static void Apply(Control control, string themeName)
        {
            XmlElement theme;
            if (themeName == null || !themes.TryGetValue(themeName, out theme))
            {
                return;
            }
            foreach (XmlElement setting in theme.GetElementsByTagName("Property"))
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(control)[setting.GetAttribute("Name")];
                if (property != null)
                {
                    property.SetValue(control, property.Converter.ConvertFromInvariantString(setting.GetAttribute("Value")));
                }
            }
        }
    }

    /// <summary>
    /// Themes load as they are added.
    /// </summary>
    public class ThemeSourceCollection : Collection<ThemeSource>
    {
        public void AddRange(ThemeSource[] themeSources)
        {
            foreach (ThemeSource themeSource in themeSources)
            {
                Add(themeSource);
            }
        }

        protected override void InsertItem(int index, ThemeSource item)
        {
            base.InsertItem(index, item);
            item.ReloadThemeFromStorage();
        }
    }

    public class RadThemeManager : Component
    {
        public RadThemeManager()
        {
            LoadedThemes = new ThemeSourceCollection();
        }

        public ThemeSourceCollection LoadedThemes { get; private set; }
    }
}
