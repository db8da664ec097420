using System.Xml;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing.Tests
{
    /// <summary>
    /// The packet factory as a session uses it, with the packet classes of the part registered;
    /// the answers it makes are kept instead of sent.
    /// </summary>
    internal class Wire : PacketFactory
    {
        public Packet Answer;

        public Wire()
        {
            AssemblyPacketScanner.BuildPriorityTrees(typeof(VideoRequestGetPacket).Assembly, this);
        }

        /// <summary>
        /// Writes p as XML and reads the XML back as an incoming packet.
        /// </summary>
        public static T RoundTrip<T>(T p) where T : Packet
        {
            return (T)new Wire().CreatePacket(Xml(p.GetXML()));
        }

        public static XmlDocument Xml(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        protected override void Reply(Packet answer)
        {
            Answer = answer;
        }
    }
}
