using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Syriren.Core.Types.XMPP
{
    /// <summary>
    /// XmlSerializer for one payload type written as a child element, with the given name and
    /// namespace, of a packet's XML.
    /// </summary>
    public class SyrirenSerializer
    {
        private readonly XmlSerializer m_serializer;
        private readonly string m_elementName;
        private readonly string m_namespace;

        public SyrirenSerializer(Type type, string elementName, string ns)
        {
            m_serializer = new XmlSerializer(type, new XmlRootAttribute(elementName) { Namespace = ns });
            m_elementName = elementName;
            m_namespace = ns;
        }

        /// <summary>
        /// Appends value as a child element of parent.
        /// </summary>
        public void Serialize(XmlElement parent, object value)
        {
            StringWriter text = new StringWriter();
            m_serializer.Serialize(text, value);
            XmlDocument document = new XmlDocument();
            document.LoadXml(text.ToString());
            parent.AppendChild(parent.OwnerDocument.ImportNode(document.DocumentElement, true));
        }

        /// <summary>
        /// Reads the payload child of parent; null when parent has no such child.
        /// </summary>
        public object Deserialize(XmlElement parent)
        {
            XmlElement element = parent[m_elementName, m_namespace];
            return element == null ? null : m_serializer.Deserialize(new XmlNodeReader(element));
        }
    }
}
