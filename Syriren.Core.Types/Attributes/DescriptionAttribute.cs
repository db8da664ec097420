using System;

namespace Syriren.Core.Attributes
{
    /// <summary>
    /// Long display text of an enum member: the resource key that holds it and the text used when
    /// no resource has the key. Read through EnumAttributeHelper.GetDescription.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string resourceKey, string fallback)
        {
            ResourceKey = resourceKey;
            Fallback = fallback;
        }

        public string ResourceKey { get; private set; }

        public string Fallback { get; private set; }
    }
}
