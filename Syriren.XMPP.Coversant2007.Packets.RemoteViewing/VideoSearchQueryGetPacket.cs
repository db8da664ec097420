/*
 * Carries a video search query in three parts: result set details handled by a
 * VideoSearchResultSetXmpp helper, the names of fields to return, and criteria fields. Each
 * criteria field has values, an optional label, sort settings and, for range fields, bounds.
 * GetProperties lets the helper write first and then writes results/field and criteria/field
 * children under the query element in the video search namespace. SetProperties reads the same
 * layout back, again starting with the helper. Both constructors fix VideoSearchQueryResultPacket
 * as the reply type, and both methods throw UnexpectedRequestPacketException when the query
 * element is missing.
 */
using System;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Client.Connections;
using Coversant.SoapBox.Core.IQ;

using Syriren.Core.Types.VideoSearch;

using Syriren.Core.Interfaces.VideoSearch;

using System.Xml;
using Coversant.Trace;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	/// <summary>
	/// Summary description for VideoSearchQueryGetPacket.
	/// </summary>
	[Coversant.SoapBox.Core.AsynchronousPacket(typeof(Coversant.SoapBox.Core.IQ.GenericIQGetPacket))]
	public class VideoSearchQueryGetPacket : IQGetPacket
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public VideoSearchQueryGetPacket()
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchQueryElementName, typeof(VideoSearchQueryResultPacket))
		{
            // This is set in both constructors, so instances from CreateInstance match those built
            // with a target.
            this.HideCultureInfo = false;
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="to"></param>
		public VideoSearchQueryGetPacket(Coversant.SoapBox.Base.JabberID to)
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchQueryElementName, typeof(VideoSearchQueryResultPacket), to)
		{
            this.HideCultureInfo = false;
		}

		/// <summary>
		/// Create Instance.
		/// </summary>
		/// <returns></returns>
		override public Packet CreateInstance()
		{
			// The new instance starts with an empty result set helper and empty field collections.
			return (Packet) new VideoSearchQueryGetPacket();

		}
		#region packet

		/// <summary>
		/// Get Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

            // The element is looked up by local name and namespace together, so a query element in
            // any other namespace counts as missing.
            XmlElement search = properties["iq"][VideoSearchConstants.VideoSearchQueryElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (search == null)
            {
                throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchQueryElementName, VideoSearchConstants.VideoSearchNamespaceUri)); 
            }

            // Pass packet processing to result set helper.
            this._resultSet.GetProperties(search);

            XmlDocument doc = search.OwnerDocument;

            // The results element is obtained from the query element through GetCreateElement, and
            // every result field is written beneath it as a field element with a name attribute.
            XmlElement results = Coversant.SoapBox.Base.XMLNodeUtilities.GetCreateElement(search, "results", VideoSearchConstants.VideoSearchNamespaceUri, true);

            // Only names are written for result fields; no other property of VideoSearchField
            // reaches the XML.
            foreach (VideoSearchField resultField in this._resultFields)
            {
                XmlElement propertyElement = doc.CreateElement("field", VideoSearchConstants.VideoSearchNamespaceUri);
                propertyElement.SetAttribute("name", resultField.Name);
                results.AppendChild(propertyElement);
            }

            XmlElement criteria = Coversant.SoapBox.Base.XMLNodeUtilities.GetCreateElement(search, "criteria", VideoSearchConstants.VideoSearchNamespaceUri, true);

            // Each criteria field becomes one field element carrying name and type. It gets a
            // label only when one is set, plus one value child per entry in Values, in list order.
            foreach (VideoSearchDataField searchField in this._criteriaFields)
            {
                XmlElement fieldElement = doc.CreateElement("field", VideoSearchConstants.VideoSearchNamespaceUri);
                fieldElement.SetAttribute("name", searchField.Name);

                // The type string written here is the one SetProperties passes to AddNew, so it
                // decides which kind of field is rebuilt on reading.
                fieldElement.SetAttribute("type", VideoSearchEnumHelpers.GetXmlTypeForFieldType(searchField.Type));
                if (!string.IsNullOrEmpty(searchField.Label))
                {
                    fieldElement.SetAttribute("label", searchField.Label);
                }

                foreach (string value in searchField.Values)
                {
                    XmlElement valueElement = doc.CreateElement("value", VideoSearchConstants.VideoSearchNamespaceUri);
                    valueElement.InnerText = value;
                    fieldElement.AppendChild(valueElement);
                }

                // A sort element appears only when sorting is allowed and at least one of Order or
                // Direction has a value. A field with Allowed true but neither value set writes no
                // sort element, so that flag is not carried in the XML.
                if (searchField.Sort.Allowed && (searchField.Sort.Order != null || searchField.Sort.Direction != null))
                {
                    XmlElement sortElement = Coversant.SoapBox.Base.XMLNodeUtilities.GetCreateElement(fieldElement, "sort", VideoSearchConstants.VideoSearchNamespaceUri, true);
                    if (searchField.Sort.Order != null)
                    {
                        // ToString on the nullable values gives a number for Order and the enum
                        // name for Direction, and Int32.Parse and Enum.Parse accept these forms on
                        // reading.
                        sortElement.SetAttribute("order", searchField.Sort.Order.ToString());
                    }
                    if (searchField.Sort.Direction != null)
                    {
                        sortElement.SetAttribute("direction", searchField.Sort.Direction.ToString());
                    }
                }

                // Only fields implementing IVideoSearchDataRangeField write bounds. Each bound is
                // written only when its string form is not null, so an open-ended range leaves out
                // that side.
                if (searchField is IVideoSearchDataRangeField)
                {
                    IVideoSearchDataRangeField rangeField = searchField as IVideoSearchDataRangeField;

                    string minInclusive = rangeField.MinInclusiveToString();
                    if (minInclusive != null)
                    {
                        Coversant.SoapBox.Base.XMLNodeUtilities.SetElementText(fieldElement, "minInclusive", minInclusive, VideoSearchConstants.VideoSearchNamespaceUri);
                    }

                    string maxInclusive = rangeField.MaxInclusiveToString();
                    if (maxInclusive != null)
                    {
                        Coversant.SoapBox.Base.XMLNodeUtilities.SetElementText(fieldElement, "maxInclusive", maxInclusive, VideoSearchConstants.VideoSearchNamespaceUri);
                    }
                }

                criteria.AppendChild(fieldElement);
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

            // Pass packet processing to result set helper.
            this._resultSet.SetProperties(search);

            // Result field names are added to the collection as it stands, one new entry per field
            // element, matched by local name only.
            XmlNodeList resultFieldNodeList = search.SelectNodes("*[local-name()='results']/*[local-name()='field']");
            foreach (XmlNode resultFieldsNode in resultFieldNodeList)
            {
                XmlElement propertyElement = resultFieldsNode as XmlElement;

                VideoSearchField videoSearchField = this._resultFields.AddNew();
                videoSearchField.Name = propertyElement.GetAttribute("name");
            }

            XmlNodeList criteriaFieldNodeList = search.SelectNodes("*[local-name()='criteria']/*[local-name()='field']");
            foreach (XmlNode criteriaNode in criteriaFieldNodeList)
            {
                XmlElement fieldElement = criteriaNode as XmlElement;

                // The type attribute goes to AddNew, and the returned object is tested below for
                // IVideoSearchDataRangeField. So the kind of field, and whether bounds are read,
                // depends on what AddNew builds for that type.
                VideoSearchDataField videoSearchField = this._criteriaFields.AddNew(fieldElement.GetAttribute("type"));
                videoSearchField.Name = fieldElement.GetAttribute("name");

                string labelValue = fieldElement.GetAttribute("label");
                // An empty or missing label leaves Label as AddNew set it.
                if (!string.IsNullOrEmpty(labelValue))
                {
                    videoSearchField.Label = labelValue;
                }

                // Values are appended in document order, which matches the order GetProperties
                // writes them.
                XmlNodeList valuesNodeSet = fieldElement.SelectNodes("*[local-name()='value']");
                foreach (XmlNode valueNode in valuesNodeSet)
                {
                    videoSearchField.Values.Add(valueNode.InnerText);
                }

                // parse sort attribute
                XmlElement sortElement = fieldElement["sort"];
                // Any sort element, even one without attributes, marks sorting as allowed. The
                // element is looked up by qualified name, so a prefixed sort element is not found,
                // unlike the local-name() selections above.
                if (sortElement != null)
                {
                    videoSearchField.Sort.Allowed = true;
                    string orderStr = sortElement.GetAttribute("order");
                    if (!string.IsNullOrEmpty(orderStr))
                    {
                        // Int32.Parse throws on a non-numeric order, for example order="first".
                        videoSearchField.Sort.Order = new System.Nullable<int>(Int32.Parse(orderStr));
                    }
                    string directionStr = sortElement.GetAttribute("direction");
                    if (!string.IsNullOrEmpty(directionStr))
                    {
                        // Enum.Parse here is case-sensitive and throws on a name that
                        // FieldSortDirection does not define; it also accepts a numeric string.
                        videoSearchField.Sort.Direction = (System.Nullable<FieldSortDirection>)System.Enum.Parse(typeof(FieldSortDirection), directionStr);
                    }
                }

                if (videoSearchField is IVideoSearchDataRangeField)
                {
                    IVideoSearchDataRangeField rangeField = videoSearchField as IVideoSearchDataRangeField;

                    // Bounds are looked up by qualified name, and their element text is passed to
                    // the range field's own string setters.
                    if ((fieldElement["minInclusive"] != null))
                    {
                        rangeField.SetMinInclusiveFromString((Coversant.SoapBox.Base.XMLNodeUtilities.GetNodeText(fieldElement["minInclusive"])));
                    }

                    if ((fieldElement["maxInclusive"] != null))
                    {
                        rangeField.SetMaxInclusiveFromString((Coversant.SoapBox.Base.XMLNodeUtilities.GetNodeText(fieldElement["maxInclusive"])));
                    }
                }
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
        /// The field is held as the XMPP helper type, which supplies the GetProperties and
        /// SetProperties calls above, while the property exposes it as VideoSearchResultSet.
        /// </summary>
        private VideoSearchResultSetXmpp _resultSet = new VideoSearchResultSetXmpp();

        /// <summary>
        /// ResultFields.
        /// </summary>
        [Syriren.Core.Types.XMPP.PacketPayload]
        public VideoSearchFieldCollection<VideoSearchField> ResultFields
        {
            get { return this._resultFields; }
        }
        private VideoSearchFieldCollection<VideoSearchField> _resultFields = new VideoSearchFieldCollection<VideoSearchField>();

        /// <summary>
        /// CriteriaFields.
        /// </summary>
        [Syriren.Core.Types.XMPP.PacketPayload]
        public VideoSearchFieldCollection<VideoSearchDataField> CriteriaFields
        {
            // All three payload properties have only getters, so callers fill the collections in
            // place.
            get { return this._criteriaFields; }
        }
        private VideoSearchFieldCollection<VideoSearchDataField> _criteriaFields = new VideoSearchFieldCollection<VideoSearchDataField>();

        #endregion properties
	}
}
