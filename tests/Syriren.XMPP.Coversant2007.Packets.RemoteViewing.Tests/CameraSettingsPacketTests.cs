/*
 * Passes the camera settings request, its answer and the settings change through Wire.RoundTrip
 * and compares what comes back with what was set. Unset values are checked as well: a plain bool
 * comes back false, while a nullable one comes back null.
 */
using System;
using System.Collections.Generic;
using Syriren.Core.Types;
using Xunit;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing.Tests
{
    public class CameraSettingsPacketTests
    {
        /// <summary>
        /// Shared by both tests; MacAddress compares by value, so the read Mac can be compared with
        /// it.
        /// </summary>
        private static readonly MacAddress Mac = new MacAddress("001122334455");

        [Fact]
        public void SettingsAnswerKeepsValuesAndAllowedChoices()
        {
            CameraGetSettingsPacket get = Wire.RoundTrip(new CameraGetSettingsPacket { Mac = Mac });
            Assert.Equal(Mac, get.Mac);

            // The answer is built from the read request, as the reply to it.
            CameraGetSettingsResultResponse result = new CameraGetSettingsResultResponse(get)
            {
                Mac = Mac, SiteGuid = Guid.NewGuid(), Name = "Porch", MaxNameLength = 32, Resolution = "VGA", FrameRate = 150, BitRate = 600,
                Mirror = true, EnableStatusLed = false, MotionSensitivity = 40, MotionSensitivityMax = 100,
                AlertsEnabled = true, MinAlertMotion = 3, MinAlertMotionUnits = "seconds", MaxAlertFrequency = 10, AlertAction = "SendTextMsg",
            };
            // AddNew returns the new resolution entry, so its allowed bit rates are filled in the
            // same statement. Each choice is a label-value pair.
            result.AllowedResolutions.AddNew("VGA (640x480)", "VGA").AllowedBitRates.Add(new KeyValuePair<string, string>("600 kbps", "600"));
            result.AllowedFrameRates.Add(new KeyValuePair<string, string>("15 FPS", "150"));
            result.AlertActions.Add(new KeyValuePair<string, string>("Text Message", "SendTextMsg"));

            CameraGetSettingsResultResponse read = Wire.RoundTrip(result);
            Assert.Equal(result.SiteGuid, read.SiteGuid);
            Assert.Equal(Mac, read.Mac);
            Assert.Equal("Porch", read.Name);
            Assert.Equal(32, read.MaxNameLength);
            Assert.Equal("VGA", read.Resolution);
            Assert.Equal(150, read.FrameRate);
            Assert.Equal(600, read.BitRate);
            Assert.True(read.Mirror);
            // Invert was never set and comes back false, while EnableMotionLed, also never set,
            // comes back null.
            Assert.False(read.Invert);
            Assert.Equal(false, read.EnableStatusLed);
            Assert.Null(read.EnableMotionLed);
            Assert.Equal(100, read.MotionSensitivityMax);
            Assert.Equal(true, read.AlertsEnabled);
            Assert.Equal("seconds", read.MinAlertMotionUnits);
            Assert.Equal(10, read.MaxAlertFrequency);
            Assert.Equal("SendTextMsg", read.AlertAction);
            Assert.Equal("VGA", read.AllowedResolutions[0].Value);
            Assert.Equal("600", read.AllowedResolutions[0].AllowedBitRates[0].Value);
            Assert.Equal("150", read.AllowedFrameRates[0].Value);
            Assert.Equal("Text Message", read.AlertActions[0].Key);

            // After a round trip with true, null must survive too rather than turn into false.
            result.AlertsEnabled = null;
            Assert.Null(Wire.RoundTrip(result).AlertsEnabled);
        }

        [Fact]
        public void SettingsChangeKeepsItsValues()
        {
            CameraSetSettingsPacket set = new CameraSetSettingsPacket
            {
                Mac = Mac, SiteGuid = Guid.NewGuid(), Name = "Porch", Online = true, ProductId = 7, Invert = true, Resolution = "QVGA",
                FrameRate = 100, BitRate = 300, EnableBacklight = true, EnableMotionDetection = true, MotionSensitivity = 55,
                AlertsEnabled = false, MinAlertMotion = 2, MaxAlertFrequency = 5, AlertAction = "DoNothing",
            };

            CameraSetSettingsPacket read = Wire.RoundTrip(set);
            Assert.Equal(set.SiteGuid, read.SiteGuid);
            Assert.Equal(Mac, read.Mac);
            Assert.Equal("Porch", read.Name);
            Assert.True(read.Online);
            Assert.Equal(7, read.ProductId);
            Assert.True(read.Invert);
            // Mirror was never set and reads false; EnableStatusLed was never set and reads null.
            Assert.False(read.Mirror);
            Assert.Equal("QVGA", read.Resolution);
            Assert.Equal(100, read.FrameRate);
            Assert.Equal(300, read.BitRate);
            Assert.Equal(true, read.EnableBacklight);
            Assert.Null(read.EnableStatusLed);
            Assert.True(read.EnableMotionDetection);
            Assert.Equal(55, read.MotionSensitivity);
            Assert.Equal(false, read.AlertsEnabled);
            Assert.Equal(2, read.MinAlertMotion);
            Assert.Equal(5, read.MaxAlertFrequency);
            Assert.Equal("DoNothing", read.AlertAction);
        }
    }
}
