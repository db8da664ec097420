// Stand-in for the Coversant SoapBox XMPP library: helpers that read and write the child
// elements and attributes of a packet's XML.
using System;
using System.Globalization;
using System.Xml;

namespace Coversant.SoapBox.Base
{
    public static class XMLNodeUtilities
    {
        /// <summary>
        /// The child of parent with this name and namespace, or null.
        /// </summary>
        public static XmlElement GetElement(XmlElement parent, string name, string ns)
        {
            return parent[name, ns ?? String.Empty];
        }

        /// <summary>
        /// The child of parent with this name and namespace; when there is none and create is
        /// true, a new empty child is appended and returned, otherwise null.
        /// </summary>
        public static XmlElement GetCreateElement(this XmlElement parent, string name, string ns, bool create)
        {
            XmlElement element = GetElement(parent, name, ns);
            if (element == null && create)
            {
                element = parent.OwnerDocument.CreateElement(name, ns ?? String.Empty);
                parent.AppendChild(element);
            }
            return element;
        }

        /// <summary>
        /// As GetCreateElement; with replace true an existing child is removed first, so the
        /// child returned is always new and empty.
        /// </summary>
        public static XmlElement GetCreateElement(this XmlElement parent, string name, string ns, bool create, bool replace)
        {
            XmlElement element = GetElement(parent, name, ns);
            if (element != null && replace)
            {
                parent.RemoveChild(element);
            }
            return GetCreateElement(parent, name, ns, create);
        }

        /// <summary>
        /// Sets the text of the named child, creating the child when needed; null text leaves it
        /// empty.
        /// </summary>
        public static XmlElement SetElementText(this XmlElement parent, string name, string text, string ns)
        {
            XmlElement element = GetCreateElement(parent, name, ns, true);
            element.InnerText = text ?? String.Empty;
            return element;
        }

        /// <summary>
        /// The text of node; null when node is null.
        /// </summary>
        public static string GetNodeText(this XmlNode node)
        {
            return GetNodeText(node, null);
        }

        /// <summary>
        /// The text of node; defaultValue when node is null.
        /// </summary>
        public static string GetNodeText(this XmlNode node, string defaultValue)
        {
            return node == null ? defaultValue : node.InnerText;
        }

        /// <summary>
        /// Sets the attribute; a null value removes it.
        /// </summary>
        public static void SetAttribute(XmlElement element, string name, string value)
        {
            if (value == null)
            {
                element.RemoveAttribute(name);
            }
            else
            {
                element.SetAttribute(name, value);
            }
        }

        /// <summary>
        /// Sets the attribute to value, or removes it when value is the default, which
        /// GetIntegerAttribute gives back for a missing attribute.
        /// </summary>
        public static void SetAttribute(XmlElement element, string name, int value, int defaultValue)
        {
            SetAttribute(element, name, value == defaultValue ? null : value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The attribute as an integer, 0 when it is missing or empty.
        /// </summary>
        public static int GetIntegerAttribute(XmlElement element, string name)
        {
            string value = element.GetAttribute(name);
            return value.Length == 0 ? 0 : Int32.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the attribute is "1" or "true" in any case; false otherwise, also when it is
        /// missing.
        /// </summary>
        public static bool GetBooleanAttribute(XmlElement element, string name)
        {
            string value = element.GetAttribute(name);
            return value == "1" || String.Equals(value, Boolean.TrueString, StringComparison.OrdinalIgnoreCase);
        }
    }
}
