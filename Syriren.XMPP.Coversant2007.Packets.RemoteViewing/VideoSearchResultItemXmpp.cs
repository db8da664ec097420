using System;
using System.ComponentModel;
using System.Xml;

using Syriren.Core.Types;
using Syriren.Core.Types.VideoSearch;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	/// <summary>
	/// Writes and reads one video search result: an element holding the video id and a field
	/// child, named after its FieldName, for each value that is set.
	/// <![CDATA[
	/// <item id='...'><field name='StartTime'>2010-01-02T03:04:05Z</field></item>
	/// ]]>
	/// </summary>
	public static class VideoSearchResultItemXmpp
	{
		/// <summary>
		/// Get Properties: appends item to parent as an element named elementName.
		/// </summary>
		public static void GetProperties(XmlElement parent, VideoSearchResultItem item, string elementName)
		{
			XmlDocument doc = parent.OwnerDocument;
			XmlElement itemElement = doc.CreateElement(elementName, VideoSearchConstants.VideoSearchNamespaceUri);
			itemElement.SetAttribute("id", item.Id);
			foreach (FieldName fieldName in Enum.GetValues(typeof(FieldName)))
			{
				object value = item.GetValue(fieldName);
				if (fieldName != FieldName.Id && value != null)
				{
					XmlElement fieldElement = doc.CreateElement("field", VideoSearchConstants.VideoSearchNamespaceUri);
					fieldElement.SetAttribute("name", fieldName.ToString());
					TypeConverter converter = VideoSearchEnumHelpers.GetTypeConverter(VideoSearchEnumHelpers.GetFieldType(fieldName));
					fieldElement.InnerText = converter == null ? value.ToString() : converter.ConvertToInvariantString(value);
					itemElement.AppendChild(fieldElement);
				}
			}
			parent.AppendChild(itemElement);
		}

		/// <summary>
		/// Set Properties: adds the item held by itemElement to items. Fields with a name that is
		/// no FieldName are skipped.
		/// </summary>
		public static void SetProperties(VideoSearchResultItemCollection items, XmlElement itemElement)
		{
			VideoSearchResultItem item = items.AddNew(itemElement.GetAttribute("id"));
			foreach (XmlNode fieldNode in itemElement.SelectNodes("*[local-name()='field']"))
			{
				XmlElement fieldElement = (XmlElement)fieldNode;
				FieldName? fieldName = VideoSearchEnumHelpers.GetFieldNameFromName(fieldElement.GetAttribute("name"));
				if (fieldName.HasValue && fieldName.Value != FieldName.Id)
				{
					TypeConverter converter = VideoSearchEnumHelpers.GetTypeConverter(VideoSearchEnumHelpers.GetFieldType(fieldName.Value));
					// Camera, the only field without a converter, holds a MAC address.
					item.SetValue(fieldName.Value, converter == null ? (object)new MacAddress(fieldElement.InnerText) : converter.ConvertFromInvariantString(fieldElement.InnerText));
				}
			}
		}
	}
}
