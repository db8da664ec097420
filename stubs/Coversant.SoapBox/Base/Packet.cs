// Stand-in for the Coversant SoapBox XMPP library: the base of every stanza (iq, message,
// presence). GetProperties writes a packet into its XML, SetProperties reads it back.
using System;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace Coversant.SoapBox.Base
{
    public abstract class Packet
    {
        private const string XmlNamespace = "http://www.w3.org/XML/1998/namespace";
        private static readonly string s_idPrefix = Guid.NewGuid().ToString("N").Substring(0, 6);
        private static int s_lastID;

        protected Packet()
        {
            ID = s_idPrefix + "_" + Interlocked.Increment(ref s_lastID).ToString(CultureInfo.InvariantCulture);
            Culture = Thread.CurrentThread.CurrentUICulture;
            HideCultureInfo = true;
        }

        public JabberID To { get; set; }

        public JabberID From { get; set; }

        public string ID { get; set; }

        /// <summary>
        /// Written as xml:lang only when HideCultureInfo is false; a packet read without xml:lang
        /// has the invariant culture.
        /// </summary>
        public CultureInfo Culture { get; set; }

        public bool HideCultureInfo { get; set; }

        /// <summary>
        /// A new document holding the empty stanza this packet is written into.
        /// </summary>
        public abstract XmlDocument XMLSkeleton { get; }

        public virtual void GetProperties(XmlNode properties)
        {
            XmlElement root = Root(properties);
            XMLNodeUtilities.SetAttribute(root, "to", To == null ? null : To.ToString());
            XMLNodeUtilities.SetAttribute(root, "from", From == null ? null : From.ToString());
            XMLNodeUtilities.SetAttribute(root, "id", ID);
            if (!HideCultureInfo && Culture != null && Culture.Name.Length > 0)
            {
                root.SetAttribute("lang", XmlNamespace, Culture.Name);
            }
        }

        public virtual void SetProperties(XmlNode properties)
        {
            XmlElement root = Root(properties);
            To = root.HasAttribute("to") ? new JabberID(root.GetAttribute("to")) : null;
            From = root.HasAttribute("from") ? new JabberID(root.GetAttribute("from")) : null;
            ID = root.HasAttribute("id") ? root.GetAttribute("id") : null;
            Culture = CultureInfo.InvariantCulture;
            try
            {
                Culture = CultureInfo.GetCultureInfo(root.GetAttribute("lang", XmlNamespace));
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// True when XML is a stanza of this packet's kind; the packet factory creates the first
        /// registered packet that matches.
        /// </summary>
        public virtual bool MatchesXML(XmlDocument XML)
        {
            return false;
        }

        /// <summary>
        /// A blank packet of this type, filled afterwards through SetProperties.
        /// </summary>
        public virtual Packet CreateInstance()
        {
            return (Packet)Activator.CreateInstance(GetType());
        }

        public string GetXML()
        {
            XmlDocument document = XMLSkeleton;
            GetProperties(document);
            return document.DocumentElement.OuterXml;
        }

        public override string ToString()
        {
            return GetXML();
        }

        protected static XmlElement Root(XmlNode properties)
        {
            XmlDocument document = properties as XmlDocument;
            return document != null ? document.DocumentElement : (XmlElement)properties;
        }

        protected static XmlDocument Skeleton(string rootName)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateElement(rootName));
            return document;
        }
    }
}
