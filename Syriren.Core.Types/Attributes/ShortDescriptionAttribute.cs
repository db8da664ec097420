using System;

namespace Syriren.Core.Attributes
{
    /// <summary>
    /// Short display text of an enum member: the resource key that holds it and the text used when
    /// no resource has the key. Read through EnumAttributeHelper.GetShortDescription.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShortDescriptionAttribute : Attribute
    {
        public ShortDescriptionAttribute(string resourceKey, string fallback)
        {
            ResourceKey = resourceKey;
            Fallback = fallback;
        }

        public string ResourceKey { get; private set; }

        public string Fallback { get; private set; }
    }
}
