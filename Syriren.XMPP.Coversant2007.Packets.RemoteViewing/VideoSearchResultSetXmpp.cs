using System;
using System.Globalization;
using System.Xml;

using Coversant.SoapBox.Base;

using Syriren.Core.Types.VideoSearch;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	/// <summary>
	/// Writes and reads the paging of a video search as a result set management (XEP-0059) set
	/// element inside the query element.
	/// </summary>
	public class VideoSearchResultSetXmpp : VideoSearchResultSet
	{
		/// <summary>
		/// Result Set Management Namespace URI
		/// </summary>
		public const string ResultSetNamespaceUri = "http://jabber.org/protocol/rsm";

		/// <summary>
		/// Get Properties. Nothing is written while no paging value is set.
		/// </summary>
		/// <param name="parent"></param>
		public void GetProperties(XmlElement parent)
		{
			if (!this.Enabled)
			{
				return;
			}

			XmlElement set = XMLNodeUtilities.GetCreateElement(parent, "set", ResultSetNamespaceUri, true);
			SetText(set, "max", this.Max);
			SetText(set, "after", this.After);
			// An empty before element asks for the last page, so an empty Before is written too.
			SetText(set, "before", this.Before);
			SetText(set, "index", this.Index);
			SetText(set, "count", this.Count);
			XmlElement first = SetText(set, "first", this.First);
			if (first != null && this.FirstIndex.HasValue)
			{
				first.SetAttribute("index", this.FirstIndex.Value.ToString(CultureInfo.InvariantCulture));
			}
			SetText(set, "last", this.Last);
		}

		/// <summary>
		/// Set Properties. Values missing from the set element keep their current value.
		/// </summary>
		/// <param name="parent"></param>
		public void SetProperties(XmlElement parent)
		{
			XmlElement set = XMLNodeUtilities.GetElement(parent, "set", ResultSetNamespaceUri);
			if (set == null)
			{
				return;
			}

			this.Max = GetInt(set["max"]) ?? this.Max;
			this.After = XMLNodeUtilities.GetNodeText(set["after"], this.After);
			this.Before = XMLNodeUtilities.GetNodeText(set["before"], this.Before);
			this.Index = GetInt(set["index"]) ?? this.Index;
			this.Count = GetInt(set["count"]) ?? this.Count;
			this.First = XMLNodeUtilities.GetNodeText(set["first"], this.First);
			if (set["first"] != null && set["first"].HasAttribute("index"))
			{
				this.FirstIndex = Int32.Parse(set["first"].GetAttribute("index"), CultureInfo.InvariantCulture);
			}
			this.Last = XMLNodeUtilities.GetNodeText(set["last"], this.Last);
		}

		private static XmlElement SetText(XmlElement set, string name, object value)
		{
			return value == null ? null : XMLNodeUtilities.SetElementText(set, name, Convert.ToString(value, CultureInfo.InvariantCulture), ResultSetNamespaceUri);
		}

		private static Int32? GetInt(XmlElement element)
		{
			return element == null ? (Int32?)null : Int32.Parse(element.InnerText, CultureInfo.InvariantCulture);
		}
	}
}
