/*
 * Tests the enum extension methods that read attributes off enum values. A description is looked
 * up in the given ResourceManager under the current UI culture and falls back to the attribute's
 * own text when the lookup gives null. GetResolution reads the size from the Resolution attribute.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;
using Syriren.Core.Attributes;
using Syriren.Core.Types.RemoteViewing;
using Xunit;

namespace Syriren.Core.Types.Tests
{
    public class EnumAttributeHelperTests
    {
        private enum Resolution
        {
            /// <summary>
            /// ShortDescription takes a resource key and a fallback text; with no resources, VGA is
            /// returned.
            /// </summary>
            [Resolution(640, 480), ShortDescription("Resolution_Vga_ShortDescription", "VGA")]
            Vga,
        }

        /// <summary>
        /// Resources holding one text, in French.
        /// </summary>
        private class FrenchResources : ResourceManager
        {
            /// <summary>
            /// Null for every other name or culture, which makes the caller use the fallback. A
            /// null culture means the current UI culture.
            /// </summary>
            public override string GetString(string name, CultureInfo culture)
            {
                return name == "StateCodes_ErrorUnknown_Description" && (culture ?? CultureInfo.CurrentUICulture).Name == "fr-FR" ? "Erreur inconnue" : null;
            }
        }

        [Fact]
        public void DescriptionComesFromTheResourcesElseFromTheFallback()
        {
            CultureInfo uiCulture = CultureInfo.CurrentUICulture;
            // The UI culture is restored in finally, so a failed Assert cannot leave fr-FR set for
            // later tests.
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
                Assert.Equal("Erreur inconnue", StateCodes.ErrorUnknown.GetDescription(new FrenchResources()));
                // FrenchResources does not know this key, so the English fallback text comes back.
                Assert.Equal("An invalid MAC address was requested", StateCodes.ErrorInvalidMACAddressRequested.GetDescription(new FrenchResources()));
                Assert.Equal("Streaming", StateCodes.Streaming.GetDescription(new FrenchResources()));
            }
            finally
            {
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void ShortDescriptionWithoutResourcesIsTheFallbackAndResolutionItsSize()
        {
            Assert.Equal("VGA", Resolution.Vga.GetShortDescription());
            Assert.Equal(new Size(640, 480), Resolution.Vga.GetResolution());
        }
    }
}
