/*
 * Carries the answer to a video search query over XMPP. GetProperties writes the packet's paging,
 * result fields and found items into the query element of the iq XML, and SetProperties reads them
 * from such XML into the same three members. Both run the base class first and throw when the iq
 * has no query element in the video search namespace. Items are handed one element at a time to
 * VideoSearchResultItemXmpp. Reading adds to the field and item collections without clearing them,
 * and paging values missing from the XML keep their current values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core.IQ;

using Syriren.Core.Interfaces.VideoSearch;
using Syriren.Core.Types.VideoSearch;

using System.Xml;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	/// <summary>
	/// Result of VideoSearchQueryGetPacket: the paging of the results, the result fields with the
	/// criteria applied to them, and one page of found videos.
	/// <![CDATA[
	/// <query xmlns='urn:syriren-com:xmpp:iq:video:search'>
	///     <set xmlns='http://jabber.org/protocol/rsm'>...</set>
	///     <results><field name='StartTime' type='dateTime' label='Start Time'>...</field></results>
	///     <items><item id='...'>...</item></items>
	/// </query>
	/// ]]>
	/// </summary>
	[Coversant.SoapBox.Core.AsynchronousPacket(typeof(Coversant.SoapBox.Core.IQ.IQResultResponse))]
	public class VideoSearchQueryResultPacket : Coversant.SoapBox.Core.IQ.IQResultPacket
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public VideoSearchQueryResultPacket()
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchQueryElementName)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="p"></param>
		public VideoSearchQueryResultPacket(VideoSearchQueryGetPacket p)
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchQueryElementName, p)
		{
		}

		/// <summary>
		/// Create Instance.
		/// </summary>
		/// <returns></returns>
		override public Packet CreateInstance()
		{
			// Gives an empty packet with new, empty collections; none of this packet's data is
			// carried over.
			return (Packet) new VideoSearchQueryResultPacket();
		}

		#region packet

		/// <summary>
		/// Get Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			XmlElement search = properties["iq"][VideoSearchConstants.VideoSearchQueryElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (search == null)
			{
				throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchQueryElementName, VideoSearchConstants.VideoSearchNamespaceUri));
			}

			// Paging goes first and writes nothing while no paging value is set.
			this._resultSet.GetProperties(search);

			XmlDocument doc = search.OwnerDocument;
			XmlElement results = XMLNodeUtilities.GetCreateElement(search, "results", VideoSearchConstants.VideoSearchNamespaceUri, true);
			foreach (VideoSearchDataField resultField in this._resultFields)
			{
				XmlElement fieldElement = doc.CreateElement("field", VideoSearchConstants.VideoSearchNamespaceUri);
				fieldElement.SetAttribute("name", resultField.Name);
				// SetProperties passes this type name to AddNew(string), which picks the field
				// class, so the name must be one that GetFieldTypeFromXmlType maps back to the
				// same FieldType.
				fieldElement.SetAttribute("type", VideoSearchEnumHelpers.GetXmlTypeForFieldType(resultField.Type));
				XMLNodeUtilities.SetAttribute(fieldElement, "label", resultField.Label);
				if (resultField.Required)
				{
					// The attribute appears only for required fields; on reading, its absence
					// means false.
					fieldElement.SetAttribute("required", XmlConvert.ToString(true));
				}

				// Each value becomes its own value element in list order, and reading adds them
				// back in document order.
				foreach (string value in resultField.Values)
				{
					XmlElement valueElement = doc.CreateElement("value", VideoSearchConstants.VideoSearchNamespaceUri);
					valueElement.InnerText = value;
					fieldElement.AppendChild(valueElement);
				}

				// The option's Key becomes the label attribute and its Value the value attribute,
				// the same pairing SetProperties uses to rebuild it.
				foreach (KeyValuePair<string, string> option in resultField.Options)
				{
					XmlElement optionElement = doc.CreateElement("option", VideoSearchConstants.VideoSearchNamespaceUri);
					optionElement.SetAttribute("label", option.Key);
					optionElement.SetAttribute("value", option.Value);
					fieldElement.AppendChild(optionElement);
				}

				// The sort element tells whether the field sorts, its default direction and, when
				// the query asked for it, its order and direction.
				if (resultField.Sort.Allowed)
				{
					XmlElement sortElement = XMLNodeUtilities.GetCreateElement(fieldElement, "sort", VideoSearchConstants.VideoSearchNamespaceUri, true);
					// The enum member name is written, because reading parses it back with
					// Enum.Parse.
					sortElement.SetAttribute("default", resultField.Sort.DefaultDirection.ToString());
					if (resultField.Sort.Order != null)
					{
						sortElement.SetAttribute("order", resultField.Sort.Order.Value.ToString(CultureInfo.InvariantCulture));
					}
					if (resultField.Sort.Direction != null)
					{
						sortElement.SetAttribute("direction", resultField.Sort.Direction.ToString());
					}
				}

				// Only range fields carry bounds. A bound whose text is null is left out, so an
				// open side of the range writes no element.
				IVideoSearchDataRangeField rangeField = resultField as IVideoSearchDataRangeField;
				if (rangeField != null)
				{
					if (rangeField.MinInclusiveToString() != null)
					{
						// The text comes from the converter of the field's Type, or else the
						// default converter of the bound's underlying type, in invariant culture.
						XMLNodeUtilities.SetElementText(fieldElement, "minInclusive", rangeField.MinInclusiveToString(), VideoSearchConstants.VideoSearchNamespaceUri);
					}
					if (rangeField.MaxInclusiveToString() != null)
					{
						XMLNodeUtilities.SetElementText(fieldElement, "maxInclusive", rangeField.MaxInclusiveToString(), VideoSearchConstants.VideoSearchNamespaceUri);
					}
				}

				results.AppendChild(fieldElement);
			}

			// Each item is written with the element name item, holding its id and one field child
			// per set value other than Id.
			XmlElement items = XMLNodeUtilities.GetCreateElement(search, "items", VideoSearchConstants.VideoSearchNamespaceUri, true);
			foreach (VideoSearchResultItem item in this._resultItems)
			{
				VideoSearchResultItemXmpp.GetProperties(items, item, "item");
			}
		}

		/// <summary>
		/// Set Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

			XmlElement search = properties["iq"][VideoSearchConstants.VideoSearchQueryElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (search == null)
			{
				throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchQueryElementName, VideoSearchConstants.VideoSearchNamespaceUri));
			}

			// With no set element, the paging values stay as they were.
			this._resultSet.SetProperties(search);

			// Matching on local-name() finds results and field elements whatever their namespace.
			foreach (XmlNode fieldNode in search.SelectNodes("*[local-name()='results']/*[local-name()='field']"))
			{
				// The XPath step * selects only elements, so this cast never yields null.
				XmlElement fieldElement = fieldNode as XmlElement;

				// The type attribute chooses the field class, and so whether the range bounds are
				// read.
				VideoSearchDataField resultField = this._resultFields.AddNew(fieldElement.GetAttribute("type"));
				// The field is already in _resultFields at this point, so an exception in any
				// later step leaves a partly filled field in the collection. A missing name
				// attribute gives an empty string.
				resultField.Name = fieldElement.GetAttribute("name");
				// Without a label attribute, the label stays as AddNew left it.
				if (fieldElement.HasAttribute("label"))
				{
					resultField.Label = fieldElement.GetAttribute("label");
				}
				// XmlConvert.ToBoolean accepts true, false, 1 and 0, and throws FormatException on
				// any other text.
				resultField.Required = fieldElement.HasAttribute("required") && XmlConvert.ToBoolean(fieldElement.GetAttribute("required"));

				foreach (XmlNode valueNode in fieldElement.SelectNodes("*[local-name()='value']"))
				{
					resultField.Values.Add(valueNode.InnerText);
				}

				foreach (XmlNode optionNode in fieldElement.SelectNodes("*[local-name()='option']"))
				{
					XmlElement optionElement = optionNode as XmlElement;
					resultField.Options.Add(new KeyValuePair<string, string>(optionElement.GetAttribute("label"), optionElement.GetAttribute("value")));
				}

				// The indexer matches the element's qualified name, unlike the local-name() XPath
				// above. A present sort element alone marks the field sortable, and a missing
				// default attribute keeps the current DefaultDirection.
				XmlElement sortElement = fieldElement["sort"];
				if (sortElement != null)
				{
					resultField.Sort.Allowed = true;
					if (sortElement.HasAttribute("default"))
					{
						// Enum.Parse is case-sensitive here and throws ArgumentException on an
						// unknown name, so the text must match what GetProperties writes.
						resultField.Sort.DefaultDirection = (FieldSortDirection)Enum.Parse(typeof(FieldSortDirection), sortElement.GetAttribute("default"));
					}
					if (sortElement.HasAttribute("order"))
					{
						// Int32.Parse throws on text that is not an invariant-culture integer.
						resultField.Sort.Order = Int32.Parse(sortElement.GetAttribute("order"), CultureInfo.InvariantCulture);
					}
					if (sortElement.HasAttribute("direction"))
					{
						resultField.Sort.Direction = (FieldSortDirection)Enum.Parse(typeof(FieldSortDirection), sortElement.GetAttribute("direction"));
					}
				}

				IVideoSearchDataRangeField rangeField = resultField as IVideoSearchDataRangeField;
				if (rangeField != null)
				{
					// Each bound is converted from invariant text and then changed to the
					// underlying value type. A missing bound element leaves that bound as it was,
					// which is null for a new field.
					if (fieldElement["minInclusive"] != null)
					{
						rangeField.SetMinInclusiveFromString(XMLNodeUtilities.GetNodeText(fieldElement["minInclusive"]));
					}
					if (fieldElement["maxInclusive"] != null)
					{
						rangeField.SetMaxInclusiveFromString(XMLNodeUtilities.GetNodeText(fieldElement["maxInclusive"]));
					}
				}
			}

			// Items are added to _resultItems in document order, after any already there.
			foreach (XmlNode itemNode in search.SelectNodes("*[local-name()='items']/*[local-name()='item']"))
			{
				VideoSearchResultItemXmpp.SetProperties(this._resultItems, itemNode as XmlElement);
			}
		}
		#endregion packet

		#region properties

		/// <summary>
		/// ResultSet.
		/// </summary>
		[Syriren.Core.Types.XMPP.PacketPayload]
		public VideoSearchResultSet ResultSet
		{
			get { return this._resultSet; }
		}
		/// <summary>
		/// The field has the XMPP subclass type so GetProperties and SetProperties can reach its
		/// XML methods, while ResultSet exposes only the base type.
		/// </summary>
		private VideoSearchResultSetXmpp _resultSet = new VideoSearchResultSetXmpp();

		/// <summary>
		/// ResultFields.
		/// </summary>
		[Syriren.Core.Types.XMPP.PacketPayload]
		public VideoSearchFieldCollection<VideoSearchDataField> ResultFields
		{
			get { return this._resultFields; }
		}
		/// <summary>
		/// The property has no setter, but the collection stays mutable: callers fill it through
		/// its AddNew methods, and SetProperties appends to it.
		/// </summary>
		private VideoSearchFieldCollection<VideoSearchDataField> _resultFields = new VideoSearchFieldCollection<VideoSearchDataField>();

		/// <summary>
		/// ResultItems.
		/// </summary>
		[Syriren.Core.Types.XMPP.PacketPayload]
		public VideoSearchResultItemCollection ResultItems
		{
			get { return this._resultItems; }
		}
		private VideoSearchResultItemCollection _resultItems = new VideoSearchResultItemCollection();

		#endregion properties
	}
}
