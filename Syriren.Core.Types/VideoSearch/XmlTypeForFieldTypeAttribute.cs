using System;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// The type name a FieldType member has in the search XML.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class XmlTypeForFieldTypeAttribute : Attribute
    {
        public XmlTypeForFieldTypeAttribute(string xmlType)
        {
            XmlType = xmlType;
        }

        public string XmlType { get; private set; }
    }
}
