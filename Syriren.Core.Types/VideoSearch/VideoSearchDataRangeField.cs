using System;
using System.ComponentModel;
using System.Globalization;
using Syriren.Core.Interfaces.VideoSearch;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// A search field bounded by an inclusive range. T is a nullable type; a null bound does not
    /// limit. The bounds are read and written as text through the converter of the field's Type.
    /// </summary>
    public class VideoSearchDataRangeField<T> : VideoSearchDataField, IVideoSearchDataRangeField
    {
        public T MinInclusive { get; set; }

        public T MaxInclusive { get; set; }

        public string MinInclusiveToString()
        {
            return Format(MinInclusive);
        }

        public string MaxInclusiveToString()
        {
            return Format(MaxInclusive);
        }

        public void SetMinInclusiveFromString(string value)
        {
            MinInclusive = Parse(value);
        }

        public void SetMaxInclusiveFromString(string value)
        {
            MaxInclusive = Parse(value);
        }

        private static Type ValueType
        {
            get { return Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T); }
        }

        private TypeConverter Converter
        {
            get { return VideoSearchEnumHelpers.GetTypeConverter(Type) ?? TypeDescriptor.GetConverter(ValueType); }
        }

        private string Format(T value)
        {
            return value == null ? null : Converter.ConvertToInvariantString(value);
        }

        private T Parse(string text)
        {
            return (T)Convert.ChangeType(Converter.ConvertFromInvariantString(text), ValueType, CultureInfo.InvariantCulture);
        }
    }
}
