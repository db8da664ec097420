/*
 * Base TypeConverter for search values: subclasses supply Parse and Format, and these overrides
 * route string conversions to them, ignoring culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// Converts a search value to and from its text in the search XML.
    /// </summary>
    public abstract class VideoSearchConverter : TypeConverter
    {
        protected abstract object Parse(string text);

        protected abstract string Format(object value);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string sources are offered; ConvertFrom still casts whatever it gets to string.
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return Parse((string)value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // For example, the bool converter's ConvertTo(true, typeof(string)) returns "true"
            // from Format; any other destination type is handled by the base TypeConverter.
            return destinationType == typeof(string) ? Format(value) : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
