/*
 * Reads and writes TimeSpan values as xs:duration text through XmlConvert; Parse throws on text
 * that is not a valid duration, and Format needs a boxed TimeSpan.
 */
using System;
using System.Xml;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// xs:duration text, such as "PT1M30S".
    /// </summary>
    public class VideoSearchDurationConverter : VideoSearchConverter
    {
        protected override object Parse(string text)
        {
            return XmlConvert.ToTimeSpan(text);
        }

        protected override string Format(object value)
        {
            return XmlConvert.ToString((TimeSpan)value);
        }
    }
}
