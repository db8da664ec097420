/*
 * Requests the set of video search fields. The request carries no payload beyond the fields
 * element in the video search namespace, and both constructors fix VideoSearchFieldsResultPacket
 * as the reply type. GetProperties and SetProperties each defer to the base class and then only
 * check that this element is present under iq, throwing UnexpectedRequestPacketException when it
 * is not. Unlike the camera and query requests, neither constructor changes HideCultureInfo, and
 * the class carries a Traceable attribute at LEVEL_3.
 */
using System;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Client.Connections;
using Coversant.SoapBox.Core.IQ;

using System.Xml;
using Coversant.Trace;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	/// <summary>
	/// Summary description for VideoSearchFieldsGetPacket.
	/// </summary>
	[Traceable(TraceLevel.LEVEL_3)]
	[Coversant.SoapBox.Core.AsynchronousPacket(typeof(Coversant.SoapBox.Core.IQ.GenericIQGetPacket))]
	public class VideoSearchFieldsGetPacket : IQGetPacket
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public VideoSearchFieldsGetPacket()
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchFieldsElementName, typeof(VideoSearchFieldsResultPacket))
		{
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="to"></param>
		public VideoSearchFieldsGetPacket(Coversant.SoapBox.Base.JabberID to)
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchFieldsElementName, typeof(VideoSearchFieldsResultPacket), to)
		{
		}

		/// <summary>
		/// Create Instance.
		/// </summary>
		/// <returns></returns>
		override public Packet CreateInstance()
		{
			// Returns a new instance through the parameterless constructor, since there is no
			// state to carry over.
			return (Packet) new VideoSearchFieldsGetPacket();

		}
		#region packet

		/// <summary>
		/// Get Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

            // The element is fetched only to validate the document; nothing is added to it.
            XmlElement search = properties["iq"][VideoSearchConstants.VideoSearchFieldsElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (search == null)
				throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchFieldsElementName, VideoSearchConstants.VideoSearchNamespaceUri));

		}

		/// <summary>
		/// Set Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

            // This is validation only; no values are read from the element.
            XmlElement search = properties["iq"][VideoSearchConstants.VideoSearchFieldsElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (search == null)
				throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchFieldsElementName, VideoSearchConstants.VideoSearchNamespaceUri));

		}
		#endregion packet
	}
}
