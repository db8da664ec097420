/*
 * Answers a fields request with a result that has no payload of its own. GetProperties and
 * SetProperties call the base class and then only confirm that the fields element in the video
 * search namespace sits under iq. A missing element raises UnexpectedRequestPacketException in
 * either direction. The second constructor takes a VideoSearchFieldsGetPacket and passes it to the
 * base constructor.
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
	/// Summary description for VideoSearchFieldsResultPacket.
	/// </summary>
	[Coversant.SoapBox.Core.AsynchronousPacket(typeof(Coversant.SoapBox.Core.IQ.IQResultResponse))]
	public class VideoSearchFieldsResultPacket : Coversant.SoapBox.Core.IQ.IQResultPacket
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public VideoSearchFieldsResultPacket()
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchFieldsElementName)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="p"></param>
		public VideoSearchFieldsResultPacket(VideoSearchFieldsGetPacket p)
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchFieldsElementName, p)
		{
		}

		/// <summary>
		/// Create Instance.
		/// </summary>
		/// <returns></returns>
		override public Packet CreateInstance()
		{
			// Returns a fresh instance built by the parameterless constructor.
			return (Packet) new VideoSearchFieldsResultPacket();

		}
		#region packet

		/// <summary>
		/// Get Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

            // The element is checked for presence only and stays empty.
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

            // This is a presence check only; nothing is read into the packet.
            XmlElement search = properties["iq"][VideoSearchConstants.VideoSearchFieldsElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (search == null)
				throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchFieldsElementName, VideoSearchConstants.VideoSearchNamespaceUri));

		}
		#endregion packet
	}
}
