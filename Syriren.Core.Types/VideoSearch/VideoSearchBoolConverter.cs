using System.Xml;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// xs:boolean text: "true" or "false" is written, "1" and "0" are read as well.
    /// </summary>
    public class VideoSearchBoolConverter : VideoSearchConverter
    {
        protected override object Parse(string text)
        {
            return XmlConvert.ToBoolean(text);
        }

        protected override string Format(object value)
        {
            return XmlConvert.ToString((bool)value);
        }
    }
}
