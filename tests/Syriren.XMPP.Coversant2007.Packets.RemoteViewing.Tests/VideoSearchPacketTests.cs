/*
 * Checks that the video-search packets keep their values when written to XML and read back through
 * Wire.RoundTrip, which parses the text with a fresh packet factory. One test covers the camera
 * request and its result. The other covers the query with its result fields, criteria and paging.
 * Each result packet is built from the read-back request. Each nested camera, video, field or item
 * is created through its collection's AddNew before its values are set.
 */
using System;
using Syriren.Core.Types;
using Syriren.Core.Types.VideoSearch;
using Xunit;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing.Tests
{
    public class VideoSearchPacketTests
    {
        /// <summary>
        /// One address is shared by the request, the camera and the video item, so each equality
        /// check compares against the same value.
        /// </summary>
        private static readonly MacAddress Mac = new MacAddress("00:11:22:AA:BB:CC");

        [Fact]
        public void CamerasRequestAndResultKeepTheirValues()
        {
            VideoSearchCamerasGetPacket get = new VideoSearchCamerasGetPacket { LatestVideoRequestCount = 3 };
            get.RequestedCameras.Add(Mac);
            get = Wire.RoundTrip(get);
            Assert.Equal(3, get.LatestVideoRequestCount);
            Assert.Equal(new[] { Mac }, get.RequestedCameras);

            // Built from the request as read back from XML, rather than from the one first
            // created.
            VideoSearchCamerasResultPacket result = new VideoSearchCamerasResultPacket(get);
            VideoSearchCamera camera = result.Cameras.AddNew(Mac);
            camera.Name = "Porch";
            camera.Online = true;
            // Five billion is above the 2,147,483,647 limit of a 32-bit int, so this checks that
            // the byte total survives the trip without being cut to 32 bits.
            camera.VideoBytesTotal = 5000000000;
            VideoSearchResultItem video = camera.RequestedVideos.AddNew("clip-1");
            video.StartTime = new DateTime(2010, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            video.Duration = TimeSpan.FromSeconds(90);
            video.Protected = true;
            video.Thumbnail = new byte[] { 1, 2, 3 };
            video.Mac = Mac;

            camera = Wire.RoundTrip(result).Cameras[0];
            Assert.Equal(Mac, camera.Mac);
            Assert.Equal("Porch", camera.Name);
            Assert.True(camera.Online);
            Assert.Equal(5000000000, camera.VideoBytesTotal);
            video = camera.RequestedVideos[0];
            Assert.Equal("clip-1", video.Id);
            Assert.Equal(new DateTime(2010, 1, 2, 3, 4, 5, DateTimeKind.Utc), video.StartTime);
            Assert.Equal(TimeSpan.FromSeconds(90), video.Duration);
            Assert.True(video.Protected);
            Assert.Equal(new byte[] { 1, 2, 3 }, video.Thumbnail);
            Assert.Equal(Mac, video.Mac);
            // Title is never set, so it must come back null rather than as an empty value.
            Assert.Null(video.Title);
        }

        [Fact]
        public void QueryAndItsResultKeepFieldsCriteriaAndPaging()
        {
            VideoSearchQueryGetPacket query = new VideoSearchQueryGetPacket();
            query.ResultSet.Max = 10;
            // An empty Before is asserted back as an empty string below, so the writer must keep
            // an empty value apart from an unset one.
            query.ResultSet.Before = "";
            query.ResultFields.AddNewNameOnlyField(FieldName.Title);
            query.CriteriaFields.AddNew(FieldName.Camera).Values.Add(Mac.ToString());
            // AddNew for StartTime hands back a range field over nullable DateTime, and the cast
            // depends on that; only the lower bound is set.
            VideoSearchDataRangeField<DateTime?> start = (VideoSearchDataRangeField<DateTime?>)query.CriteriaFields.AddNew(FieldName.StartTime);
            start.MinInclusive = new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            start.Sort.Allowed = true;
            start.Sort.Order = 1;
            start.Sort.Direction = FieldSortDirection.Descending;

            query = Wire.RoundTrip(query);
            Assert.Equal(10, query.ResultSet.Max);
            Assert.Equal("", query.ResultSet.Before);
            Assert.Equal("Title", query.ResultFields[FieldName.Title].Name);
            Assert.Equal(new[] { Mac.ToString() }, query.CriteriaFields[FieldName.Camera].Values);
            start = (VideoSearchDataRangeField<DateTime?>)query.CriteriaFields[FieldName.StartTime];
            Assert.Equal(new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc), start.MinInclusive);
            // The upper bound was left unset, so it reads back null.
            Assert.Null(start.MaxInclusive);
            Assert.Equal(1, start.Sort.Order);
            Assert.Equal(FieldSortDirection.Descending, start.Sort.Direction);

            VideoSearchQueryResultPacket result = new VideoSearchQueryResultPacket(query);
            result.ResultSet.Count = 42;
            result.ResultSet.First = "clip-7";
            result.ResultSet.FirstIndex = 7;
            VideoSearchDataField camera = result.ResultFields.AddNew(FieldName.Camera);
            camera.Required = true;
            camera.Options.Add(new System.Collections.Generic.KeyValuePair<string, string>("Porch", Mac.ToString()));
            VideoSearchDataField name = result.ResultFields.AddNew(FieldName.CameraName);
            name.Sort.Allowed = true;
            name.Sort.DefaultDirection = FieldSortDirection.Descending;
            result.ResultItems.AddNew("clip-7").FileSize = 1234;

            result = Wire.RoundTrip(result);
            Assert.Equal(42, result.ResultSet.Count);
            Assert.Equal("clip-7", result.ResultSet.First);
            Assert.Equal(7, result.ResultSet.FirstIndex);
            Assert.True(result.ResultFields[FieldName.Camera].Required);
            Assert.Equal("Porch", result.ResultFields[FieldName.Camera].Options[0].Key);
            // The label was never set; it reads back as the display text for the CameraName field,
            // "Camera Name".
            Assert.Equal("Camera Name", result.ResultFields[FieldName.CameraName].Label);
            Assert.Equal(FieldSortDirection.Descending, result.ResultFields[FieldName.CameraName].Sort.DefaultDirection);
            Assert.Equal(1234, result.ResultItems[0].FileSize);
        }
    }
}
