/*
 * Checks that MacAddress accepts mixed separators and letter case, normalises to upper-case
 * dash-separated text, compares by value, converts to and from string, and rejects text of the
 * wrong length or with non-hex digits.
 */
using System;
using Xunit;

namespace Syriren.Core.Types.Tests
{
    public class MacAddressTests
    {
        [Fact]
        public void AnyWrittenFormIsTheSameAddress()
        {
            MacAddress mac = new MacAddress("00:1a:2B-33 44.55");
            Assert.Equal("00-1A-2B-33-44-55", mac.ToWerksString());
            Assert.Equal(new MacAddress("001A2B334455"), mac);
            Assert.Equal("00-1A-2B-33-44-55", (string)(MacAddress)"001a2b334455");
            // An empty string is accepted and gives empty text.
            Assert.Equal("", new MacAddress("").ToWerksString());
        }

        [Fact]
        public void TextThatIsNoAddressIsRejected()
        {
            Assert.Throws<FormatException>(() => new MacAddress("00112233445"));
            Assert.Throws<FormatException>(() => new MacAddress("00:11:22:33:44:GG"));
        }
    }
}
