/*
 * Checks that the live-video packets keep their values through a write-to-XML-and-read-back trip
 * in Wire. The packets covered are the video request and its result, the stream-ended notice and
 * its result, the end-stream request and its result, and a control message. One test edits the
 * written XML before reading it, to show that a missing TimeLimit element reads as no limit. Each
 * result packet is made from the read-back request it answers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using Coversant.SoapBox.Base;
using Syriren.Core.Interfaces.RemoteViewing;
using Syriren.Core.Types;
using Syriren.Core.Types.RemoteViewing;
using Xunit;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing.Tests
{
    public class VideoStreamPacketTests
    {
        /// <summary>
        /// One stream address is used by the request, ended and end-stream packets.
        /// </summary>
        private static readonly Uri Url = new Uri("rtsp://127.0.0.1/stream1");

        [Fact]
        public void VideoRequestKeepsFormatLimitsAndSources()
        {
            // The recipient is passed to the constructor, and the read-back To must keep the
            // resource after the slash.
            VideoRequestGetPacket request = new VideoRequestGetPacket(new JabberID("site@example.test/Werks"))
            {
                StreamName = "stream1", Url = Url, TimeLimit = TimeSpan.FromMinutes(5), DataRate = 300000, FrameRate = 10,
                RequestIP = IPAddress.Parse("127.0.0.1"), Stream = StreamType.PullStream, Width = 640, Height = 480,
                Sources = new List<IVideoSource>
                {
                    new VideoSource { StreamFunction = StreamFunctionType.CycleCameras, CameraMac = new MacAddress("001122334455"), Interval = 10 },
                    new VideoSource { StreamFunction = StreamFunctionType.Files, File = "clip-1" },
                },
            };

            request = Wire.RoundTrip(request);
            Assert.Equal("site@example.test/Werks", request.To.ToString());
            Assert.Equal("stream1", request.StreamName);
            Assert.Equal(Url, request.Url);
            Assert.Equal(TimeSpan.FromMinutes(5), request.TimeLimit);
            Assert.Equal(300000, request.DataRate);
            Assert.Equal(10, request.FrameRate);
            Assert.Equal(IPAddress.Parse("127.0.0.1"), request.RequestIP);
            Assert.Equal(StreamType.PullStream, request.Stream);
            Assert.Equal(640, request.Width);
            Assert.Equal(480, request.Height);
            // Each source sets only the fields of its own function, either a camera cycle or a
            // file.
            VideoSource camera = (VideoSource)request.Sources[0], file = (VideoSource)request.Sources[1];
            Assert.Equal(StreamFunctionType.CycleCameras, camera.StreamFunction);
            Assert.Equal(new MacAddress("001122334455"), camera.CameraMac);
            Assert.Equal(10, camera.Interval);
            // The camera source never had a File, so it must come back null, as must the file
            // source's CameraMac below.
            Assert.Null(camera.File);
            Assert.Equal("clip-1", file.File);
            Assert.Null(file.CameraMac);

            // Built from the read-back request; only the error state is set and checked.
            VideoRequestResultResponse result = new VideoRequestResultResponse(request) { State = StateCodes.ErrorInvalidMACAddressRequested };
            Assert.Equal(StateCodes.ErrorInvalidMACAddressRequested, Wire.RoundTrip(result).State);
        }

        [Fact]
        public void VideoRequestWithoutTimeLimitIsReadWithNoLimit()
        {
            VideoRequestGetPacket request = new VideoRequestGetPacket(new JabberID("site@example.test/Werks"))
            {
                StreamName = "stream1", Url = Url, RequestIP = IPAddress.Parse("127.0.0.1"),
            };
            // The request is written to XML and parsed into a document so that an element can be
            // removed before reading.
            XmlDocument xml = Wire.Xml(request.GetXML());
            XmlNode timeLimit = xml.GetElementsByTagName("TimeLimit")[0];
            // Removing TimeLimit leaves the XML without that element, which is the case the reader
            // must turn into TimeSpan.Zero.
            timeLimit.ParentNode.RemoveChild(timeLimit);

            // The edited document is read with a fresh Wire directly, because RoundTrip would
            // write the packet anew and bring the element back.
            request = (VideoRequestGetPacket)new Wire().CreatePacket(xml);
            Assert.Equal("stream1", request.StreamName);
            Assert.Equal(TimeSpan.Zero, request.TimeLimit);
        }

        [Fact]
        public void EndedAndEndStreamPacketsKeepStateAndDuration()
        {
            // The ended notice is built inline and round-tripped at once, with DurationValid
            // carried alongside Duration.
            VideoStreamEndedGetPacket ended = Wire.RoundTrip(new VideoStreamEndedGetPacket
            {
                StreamName = "stream1", Stream = StreamType.PushStream, Url = Url, State = StateCodes.StreamingFinished, DurationValid = true, Duration = TimeSpan.FromSeconds(95),
            });
            Assert.Equal("stream1", ended.StreamName);
            Assert.Equal(StreamType.PushStream, ended.Stream);
            Assert.Equal(StateCodes.StreamingFinished, ended.State);
            Assert.True(ended.DurationValid);
            Assert.Equal(TimeSpan.FromSeconds(95), ended.Duration);

            // The result carries an error kind and an exception; after the trip only the kind and
            // the exception's message text are checked, the message by containment.
            VideoStreamEndedResultResponse endedResult = new VideoStreamEndedResultResponse(ended) { Result = ResponseType.ServerErrorInternal, ResultException = new InvalidOperationException("busy") };
            endedResult = Wire.RoundTrip(endedResult);
            Assert.Equal(ResponseType.ServerErrorInternal, endedResult.Result);
            Assert.Contains("busy", endedResult.ResultException.Message);

            EndVideoStreamGetPacket end = Wire.RoundTrip(new EndVideoStreamGetPacket { Url = Url, StreamName = "stream1" });
            Assert.Equal(Url, end.Url);
            Assert.Equal("stream1", end.StreamName);

            EndVideoStreamResultResponse endResult = Wire.RoundTrip(new EndVideoStreamResultResponse(end) { State = StateCodes.Success, DurationValid = true, Duration = TimeSpan.FromMinutes(2) });
            Assert.Equal(StateCodes.Success, endResult.State);
            Assert.True(endResult.DurationValid);
            Assert.Equal(TimeSpan.FromMinutes(2), endResult.Duration);
        }

        [Fact]
        public void ControlMessageIsReadAsItsOwnPacket()
        {
            // The arguments give the two addresses, the body text, the control and the current
            // item; the asserts below match them to Body, Control and CurrentItem.
            VideoControlMessagePacket message = new VideoControlMessagePacket(new JabberID("viewer@example.test"), new JabberID("site@example.test"), "pause", VideoControl.Pause, "clip-1");
            message = Wire.RoundTrip(message);
            Assert.Equal(VideoControl.Pause, message.Control);
            Assert.Equal("clip-1", message.CurrentItem);
            Assert.Equal("pause", message.Body);
        }
    }
}
