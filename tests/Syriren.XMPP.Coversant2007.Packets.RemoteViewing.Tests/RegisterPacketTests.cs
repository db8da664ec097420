/*
 * Passes the registration packets a site sends for itself and its cameras, and the gateway's
 * answers, through Wire.RoundTrip. Each set value must come back, and the unset optional values
 * checked must come back null. The site answer carries registered products with their limits, and
 * the same product object is reused in a product message. Camera registration and camera update
 * both add entries through AddNew on their Cameras collections.
 */
using System;
using System.Globalization;
using Syriren.Core.Interfaces;
using Syriren.Core.Types;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;
using Xunit;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing.Tests
{
    public class RegisterPacketTests
    {
        [Fact]
        public void SiteRegistrationKeepsSiteAndProducts()
        {
            // The culture is set as a CultureInfo and read back through SiteCulture as its name,
            // fr-FR.
            RegisterSiteSetPacket site = new RegisterSiteSetPacket
            {
                Build = 4, Major = 2, Minor = 1, Revision = 99, SiteName = "Home", SiteGuid = Guid.NewGuid(), Online = true, Culture = new CultureInfo("fr-FR"),
                OperatingSystem = new SiteOperatingSystem { Version = new Version(6, 1, 7601), Platform = "Win32NT" },
            };

            RegisterSiteSetPacket read = Wire.RoundTrip(site);
            Assert.Equal(new[] { 4, 2, 1, 99 }, new[] { read.Build, read.Major, read.Minor, read.Revision });
            Assert.Equal("Home", read.SiteName);
            Assert.Equal(site.SiteGuid, read.SiteGuid);
            Assert.True(read.Online);
            Assert.Equal("fr-FR", read.SiteCulture);
            Assert.Equal(new Version(6, 1, 7601), read.OperatingSystem.Version);
            Assert.Equal("Win32NT", read.OperatingSystem.Platform);
            // Only Version was set, so VersionString stays null after reading.
            Assert.Null(read.OperatingSystem.VersionString);

            // The answer is built from the read request, as the reply to it.
            RegisterSiteResultResponse result = new RegisterSiteResultResponse(read) { Result = ResponseType.OK, MaxReconnectDelay = TimeSpan.FromMinutes(10) };
            RegisteredProduct product = new RegisteredProduct { ProductId = Guid.NewGuid(), Sku = "PLAT-1", Name = "Platinum", IsActive = true, DateExpires = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc) };
            product.ProductLimits.Add(new ProductLimit { LimitId = Guid.NewGuid(), LimitTypeId = ProductLimitType.CloudStorage, Unit = 5, UnitId = UnitType.GB });
            result.RegisteredProducts.Add(product);

            // result is replaced by its read copy, so the asserts below check what survived the
            // trip.
            result = Wire.RoundTrip(result);
            Assert.Equal(ResponseType.OK, result.Result);
            Assert.Equal(TimeSpan.FromMinutes(10), result.MaxReconnectDelay);
            // With Result OK and no exception set, ResultException reads back null.
            Assert.Null(result.ResultException);
            RegisteredProduct readProduct = result.RegisteredProducts[0];
            Assert.Equal(product.ProductId, readProduct.ProductId);
            Assert.Equal("PLAT-1", readProduct.Sku);
            Assert.True(readProduct.IsActive);
            Assert.Equal(product.DateExpires, readProduct.DateExpires);
            // DateRegistered was never set and comes back null.
            Assert.Null(readProduct.DateRegistered);
            Assert.Equal(UnitType.GB, readProduct.ProductLimits[0].UnitId);
            Assert.Equal(5, readProduct.ProductLimits[0].Unit);

            // The product built above is reused, so its values are already known.
            RegisteredProductMessagePacket message = new RegisteredProductMessagePacket();
            message.RegisteredProducts.Add(product);
            Assert.Equal("Platinum", Wire.RoundTrip(message).RegisteredProducts[0].Name);

            Assert.Equal("jane", Wire.RoundTrip(new UserCredentialsChangedMessagePacket { UserName = "jane" }).UserName);
        }

        [Fact]
        public void CameraRegistrationAndUpdateKeepEachCamera()
        {
            Guid siteGuid = Guid.NewGuid();
            RegisterCamerasSetPacket register = new RegisterCamerasSetPacket();
            // AddNew creates the camera entry for the MAC and returns it, so the remaining fields
            // can be set on it.
            IRegisterCamera camera = register.Cameras.AddNew(new MacAddress("001122334455"));
            camera.SiteGuid = siteGuid;
            camera.Online = true;

            // camera now holds the first camera of the read packet.
            camera = Wire.RoundTrip(register).Cameras[0];
            Assert.Equal(new MacAddress("001122334455"), camera.Mac);
            Assert.Equal(siteGuid, camera.SiteGuid);
            Assert.True(camera.Online);

            UpdateCamerasSetPacket update = new UpdateCamerasSetPacket();
            camera = update.Cameras.AddNew(new MacAddress("00AABBCCDDEE"));
            camera.SiteGuid = siteGuid;
            camera.Firmware = "1.2.3";
            camera.Name = "Garage";
            camera.ProductId = 12;

            camera = Wire.RoundTrip(update).Cameras[0];
            Assert.Equal(new MacAddress("00AABBCCDDEE"), camera.Mac);
            // Online was not set on the update and comes back false.
            Assert.False(camera.Online);
            Assert.Equal("1.2.3", camera.Firmware);
            Assert.Equal("Garage", camera.Name);
            Assert.Equal(12, camera.ProductId);

            // A result other than OK still reads back with a null ResultException.
            UpdateCamerasResultResponse result = Wire.RoundTrip(new UpdateCamerasResultResponse(update) { Result = ResponseType.NotConnectedToServer });
            Assert.Equal(ResponseType.NotConnectedToServer, result.Result);
            Assert.Null(result.ResultException);
        }
    }
}
