using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Syriren.Core.Types.Products
{
    /// <summary>
    /// A list of products. Its XML form is a RegisteredProducts element in the product collection
    /// namespace, written by Serialize and read by Load.
    /// </summary>
    [XmlRoot("RegisteredProducts", Namespace = ProductCollectionNamespace)]
    public class ProductCollection<T> : List<T> where T : Product
    {
        public const string ProductCollectionNamespace = "urn:syriren-com:core:types:products:productcollection";

        /// <summary>
        /// The collection as XML text, without an XML declaration.
        /// </summary>
        public string Serialize
        {
            get
            {
                StringWriter text = new StringWriter();
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    Serializer.Serialize(writer, this);
                }
                return text.ToString();
            }
        }

        public static ProductCollection<T> Load(string xml)
        {
            return (ProductCollection<T>)Serializer.Deserialize(new StringReader(xml));
        }

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ProductCollection<T>), new[] { typeof(Product), typeof(RegisteredProduct) });
    }
}
