/*
 * Passes the alerts-mode packets and the storage packets through Wire.RoundTrip. Modes must keep
 * their order, and the storage counts, challenge bytes and video lists must come back as set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syriren.Core.Types.RemoteViewing;
using Xunit;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing.Tests
{
    public class SiteAndStoragePacketTests
    {
        [Fact]
        public void AlertsModePacketsKeepModeAndOptions()
        {
            AlertsModeGetResultPacket result = new AlertsModeGetResultPacket(new AlertsModeGetPacket()) { ActiveAlertsMode = "Away" };
            result.AlertsModes.Add(new KeyValuePair<string, string>("Home", "Home"));
            result.AlertsModes.Add(new KeyValuePair<string, string>("Away", "Away"));

            result = Wire.RoundTrip(result);
            Assert.Equal("Away", result.ActiveAlertsMode);
            // Modes keep the order they were added in: Home, then Away.
            Assert.Equal(new[] { "Home", "Away" }, result.AlertsModes.ConvertAll(o => o.Value));

            Assert.Equal("Home", Wire.RoundTrip(new AlertsModeSetPacket { ActiveAlertsMode = "Home" }).ActiveAlertsMode);
        }

        [Fact]
        public void StoragePacketsKeepSpaceAndVideoLists()
        {
            // 5368709120 is larger than Int32.MaxValue, 2147483647, so Total must carry a 64-bit
            // value.
            StorageSpaceResultPacket space = Wire.RoundTrip(new StorageSpaceResultPacket(new StorageSpaceGetPacket()) { Total = 5368709120, Protected = 1, Unprotected = 2, AuthChallenge = new byte[] { 1, 2, 3 } });
            Assert.Equal(5368709120, space.Total);
            Assert.Equal(1, space.Protected);
            Assert.Equal(2, space.Unprotected);
            Assert.Equal(new byte[] { 1, 2, 3 }, space.AuthChallenge);

            StoredVideosResultResponse stored = new StoredVideosResultResponse(new StoredVideosGetPacket());
            stored.Files.Add(new VideoFile { Id = "clip-1" });
            stored.Files.Add(new VideoFile { Id = "clip-2" });
            // Files is copied into a List so that ConvertAll can be used; the ids come back in the
            // order added.
            Assert.Equal(new[] { "clip-1", "clip-2" }, new List<VideoFile>(Wire.RoundTrip(stored).Files).ConvertAll(f => f.Id));

            // Here Files is assigned a whole collection, whereas the result packet's Files was
            // added to.
            DeletedVideosMessagePacket deleted = new DeletedVideosMessagePacket { Files = new Collection<VideoFile> { new VideoFile { Id = "clip-2" } } };
            Assert.Equal("clip-2", Wire.RoundTrip(deleted).Files[0].Id);
        }
    }
}
