// Stand-in for the Coversant SoapBox XMPP library: message stanzas.
using System.Xml;
using Coversant.SoapBox.Base;

namespace Coversant.SoapBox.Core.Message
{
    /// <summary>
    /// A message; packets of their own payload derive from it and say in MatchesXML which
    /// messages are theirs.
    /// </summary>
    public abstract class AbstractMessagePacket : Packet
    {
        public override XmlDocument XMLSkeleton
        {
            get { return Skeleton("message"); }
        }
    }

    /// <summary>
    /// A message with a subject and a body (each written only when set).
    /// </summary>
    public class MessagePacket : AbstractMessagePacket
    {
        public MessagePacket()
        {
        }

        public MessagePacket(JabberID from, JabberID to, string subject, string body)
            : this(from, to, body)
        {
            Subject = subject;
        }

        public MessagePacket(JabberID from, JabberID to, string body)
        {
            From = from;
            To = to;
            Body = body;
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement message = Root(properties);
            if (Subject != null)
            {
                message.SetElementText("subject", Subject, message.NamespaceURI);
            }
            if (Body != null)
            {
                message.SetElementText("body", Body, message.NamespaceURI);
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement message = Root(properties);
            Subject = XMLNodeUtilities.GetNodeText(message["subject"]);
            Body = XMLNodeUtilities.GetNodeText(message["body"]);
        }
    }

    /// <summary>
    /// Any message that is not an error.
    /// </summary>
    public class NormalMessagePacket : MessagePacket
    {
        public override bool MatchesXML(XmlDocument XML)
        {
            return XML.DocumentElement.LocalName == "message" && XML.DocumentElement.GetAttribute("type") != "error";
        }
    }

    /// <summary>
    /// A message of type error; Error holds the stanza error.
    /// </summary>
    public class MessageErrorPacket : MessagePacket, IErrorPacket
    {
        public PacketException Error { get; set; }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            Root(properties).SetAttribute("type", "error");
            Error.WriteError(Root(properties));
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            Error = PacketException.ReadError(Root(properties), this);
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            return XML.DocumentElement.LocalName == "message" && XML.DocumentElement.GetAttribute("type") == "error";
        }
    }
}
