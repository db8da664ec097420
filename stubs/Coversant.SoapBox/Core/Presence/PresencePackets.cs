// Stand-in for the Coversant SoapBox XMPP library: presence stanzas, one class per presence
// type.
using System;
using System.Collections.Generic;
using System.Xml;
using Coversant.SoapBox.Base;

namespace Coversant.SoapBox.Core.Presence
{
    public abstract class PresencePacket : Packet
    {
        private readonly string m_presenceType;

        /// <param name="presenceType">The type attribute; null for available presence.</param>
        protected PresencePacket(string presenceType)
        {
            m_presenceType = presenceType;
        }

        public string Status { get; set; }

        public override XmlDocument XMLSkeleton
        {
            get { return Skeleton("presence"); }
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement presence = Root(properties);
            XMLNodeUtilities.SetAttribute(presence, "type", m_presenceType);
            if (Status != null)
            {
                presence.SetElementText("status", Status, presence.NamespaceURI);
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            Status = XMLNodeUtilities.GetNodeText(Root(properties)["status"]);
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement presence = XML.DocumentElement;
            return presence.LocalName == "presence" && presence.GetAttribute("type") == (m_presenceType ?? String.Empty);
        }
    }

    /// <summary>
    /// Available presence, with the entity capabilities (XEP-0115) of the client.
    /// </summary>
    public class AvailableRequest : PresencePacket
    {
        private const string CapsNamespace = "http://jabber.org/protocol/caps";
        private static readonly string[] s_showValues = { null, "away", "chat", "dnd", "xa" };
        private readonly List<string> m_entityCapabilitiesExtensions = new List<string>();

        public enum ShowValuesEnum
        {
            Normal,
            Away,
            Chat,
            DoNotDisturb,
            ExtendedAway,
        }

        public AvailableRequest()
            : base(null)
        {
        }

        public AvailableRequest(ShowValuesEnum show, string status)
            : base(null)
        {
            Show = show;
            Status = status;
        }

        public ShowValuesEnum Show { get; set; }

        public string EntityCapabilitiesNode { get; set; }

        public string EntityCapabilitiesVersion { get; set; }

        public List<string> EntityCapabilitiesExtensions
        {
            get { return m_entityCapabilitiesExtensions; }
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement presence = Root(properties);
            if (Show != ShowValuesEnum.Normal)
            {
                presence.SetElementText("show", s_showValues[(int)Show], presence.NamespaceURI);
            }
            if (EntityCapabilitiesNode != null)
            {
                XmlElement caps = presence.GetCreateElement("c", CapsNamespace, true);
                caps.SetAttribute("node", EntityCapabilitiesNode);
                XMLNodeUtilities.SetAttribute(caps, "ver", EntityCapabilitiesVersion);
                if (m_entityCapabilitiesExtensions.Count > 0)
                {
                    caps.SetAttribute("ext", String.Join(" ", m_entityCapabilitiesExtensions.ToArray()));
                }
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement presence = Root(properties);
            Show = (ShowValuesEnum)Math.Max(0, Array.IndexOf(s_showValues, XMLNodeUtilities.GetNodeText(presence["show"])));
            XmlElement caps = presence["c", CapsNamespace];
            m_entityCapabilitiesExtensions.Clear();
            if (caps != null)
            {
                EntityCapabilitiesNode = caps.GetAttribute("node");
                EntityCapabilitiesVersion = caps.GetAttribute("ver");
                m_entityCapabilitiesExtensions.AddRange(caps.GetAttribute("ext").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }

    public class UnavailableRequest : PresencePacket
    {
        public UnavailableRequest()
            : base("unavailable")
        {
        }

        public UnavailableRequest(string status)
            : this()
        {
            Status = status;
        }
    }

    public class ProbeRequest : PresencePacket
    {
        public ProbeRequest()
            : base("probe")
        {
        }
    }

    public class SubscribeRequest : PresencePacket
    {
        public SubscribeRequest()
            : base("subscribe")
        {
        }
    }

    public class SubscribedResponse : PresencePacket
    {
        public SubscribedResponse()
            : base("subscribed")
        {
        }
    }

    public class UnsubscribeRequest : PresencePacket
    {
        public UnsubscribeRequest()
            : base("unsubscribe")
        {
        }
    }

    public class UnsubscribedResponse : PresencePacket
    {
        public UnsubscribedResponse()
            : base("unsubscribed")
        {
        }
    }

    /// <summary>
    /// A presence of type error; Error holds the stanza error.
    /// </summary>
    public class ErrorResponse : PresencePacket, IErrorPacket
    {
        public ErrorResponse()
            : base("error")
        {
        }

        public PacketException Error { get; set; }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            Error.WriteError(Root(properties));
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            Error = PacketException.ReadError(Root(properties), this);
        }
    }
}
