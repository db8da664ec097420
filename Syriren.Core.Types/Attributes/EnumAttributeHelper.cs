using System;
using System.Drawing;
using System.Reflection;
using System.Resources;

namespace Syriren.Core.Attributes
{
    /// <summary>
    /// Reads the display attributes of enum members. A text is looked up in the given
    /// ResourceManager under the attribute's key, for the current UI culture; the attribute's
    /// fallback text is used when there is no ResourceManager or the key has no text, and the
    /// member name when the member has no attribute.
    /// </summary>
    public static class EnumAttributeHelper
    {
        public static string GetDescription(this Enum value, ResourceManager resourceManager)
        {
            DescriptionAttribute attribute = GetAttribute<DescriptionAttribute>(value);
            return attribute == null ? value.ToString() : GetText(resourceManager, attribute.ResourceKey, attribute.Fallback);
        }

        /// <summary>
        /// Without a ResourceManager the fallback text is returned, the same in every culture.
        /// </summary>
        public static string GetShortDescription(this Enum value)
        {
            return GetShortDescription(value, null);
        }

        public static string GetShortDescription(this Enum value, ResourceManager resourceManager)
        {
            ShortDescriptionAttribute attribute = GetAttribute<ShortDescriptionAttribute>(value);
            return attribute == null ? value.ToString() : GetText(resourceManager, attribute.ResourceKey, attribute.Fallback);
        }

        /// <summary>
        /// Null when the member has no ResourceStreamName attribute.
        /// </summary>
        public static string GetResourceStreamName(this Enum value)
        {
            ResourceStreamNameAttribute attribute = GetAttribute<ResourceStreamNameAttribute>(value);
            return attribute == null ? null : attribute.Name;
        }

        /// <summary>
        /// The picture size of a resolution member; Size.Empty when it has no Resolution attribute.
        /// </summary>
        public static Size GetResolution(this Enum value)
        {
            ResolutionAttribute attribute = GetAttribute<ResolutionAttribute>(value);
            return attribute == null ? Size.Empty : new Size(attribute.Width, attribute.Height);
        }

        /// <summary>
        /// The attribute of type T on the member that holds value, or null.
        /// </summary>
        public static T GetAttribute<T>(Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field == null ? null : (T)Attribute.GetCustomAttribute(field, typeof(T));
        }

        private static string GetText(ResourceManager resourceManager, string resourceKey, string fallback)
        {
            string text = (resourceManager != null && resourceKey != null) ? resourceManager.GetString(resourceKey) : null;
            return String.IsNullOrEmpty(text) ? fallback : text;
        }
    }
}
