/*
 * Base64 form of VideoSearchConverter, turning text into byte arrays and back.
 */
using System;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// Binary data as base64 text.
    /// </summary>
    public class VideoSearchBase64Converter : VideoSearchConverter
    {
        protected override object Parse(string text)
        {
            return Convert.FromBase64String(text);
        }

        protected override string Format(object value)
        {
            // The value must be a byte array; any other type fails the cast.
            return Convert.ToBase64String((byte[])value);
        }
    }
}
