/*
 * Checks how the packet code answers requests it cannot accept. A camera registration with a
 * malformed site Guid gets an IQ error reply, and a search packet handed the wrong query throws an
 * unexpected-request error.
 */
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core.IQ;
using Xunit;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing.Tests
{
    public class RejectedRequestTests
    {
        [Fact]
        public void RequestTheCodeRejectsIsAnsweredWithItsError()
        {
            Wire wire = new Wire();
            // The siteguid text is not a Guid, so reading it fails and the Wire produces an answer
            // in place of the request.
            wire.Receive(Wire.Xml("<iq type='set' id='r1' from='gateway.example.test'><registercameras xmlns='urn:syriren-com:xmpp:iq:camera:register'>"
                + "<cameras><camera><mac>001122334455</mac><siteguid>not-a-guid</siteguid><isonline>1</isonline></camera></cameras></registercameras></iq>"));

            IQErrorResponse answer = Assert.IsType<IQErrorResponse>(wire.Answer);
            // The error goes back to the sender under the request's id and keeps the rejected
            // packet.
            Assert.Equal("gateway.example.test", answer.To.ToString());
            Assert.Equal("r1", answer.ID);
            Assert.IsType<RegisterCamerasSetPacket>(answer.Error.Packet);
            Assert.Equal("bad-request", answer.Error.Condition);
            Assert.Contains("<bad-request", answer.GetXML());
        }

        [Fact]
        public void SearchPacketRejectsAnotherRequestWithUnexpectedRequest()
        {
            // SetProperties refuses this query element and throws rather than returning.
            UnexpectedRequestPacketException error = Assert.Throws<UnexpectedRequestPacketException>(() => new VideoSearchFieldsGetPacket().SetProperties(
                Wire.Xml("<iq type='get' id='q1' from='viewer@example.test/web'><query xmlns='urn:syriren-com:xmpp:iq:video:search'/></iq>")));
            Assert.Equal("unexpected-request", error.Condition);
        }
    }
}
