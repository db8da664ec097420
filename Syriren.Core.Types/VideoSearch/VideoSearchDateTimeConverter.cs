using System;
using System.Xml;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// xs:dateTime text, keeping the time's kind (UTC, local or unspecified).
    /// </summary>
    public class VideoSearchDateTimeConverter : VideoSearchConverter
    {
        protected override object Parse(string text)
        {
            return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
        }

        protected override string Format(object value)
        {
            return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
        }
    }
}
