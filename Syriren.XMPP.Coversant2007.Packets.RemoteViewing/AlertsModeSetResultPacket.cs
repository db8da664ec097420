/*
 * An empty acknowledgement for an alerts-mode set. It adds no fields, leaves writing and reading
 * XML to the base class, and can be built from the AlertsModeSetPacket it answers.
 */
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Base;
using System.Xml;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	[AsynchronousPacket(typeof (IQResultResponse))]
	public class AlertsModeSetResultPacket : IQResultPacket
	{
		public AlertsModeSetResultPacket()
			: base(SiteSettingsConstants.SiteSettingsNamespaceUri, SiteSettingsConstants.AlertsModeElementName)
		{ }
		/// <summary>
		/// Hands the request being answered to the base class along with the namespace and element
		/// name.
		/// </summary>
		public AlertsModeSetResultPacket(AlertsModeSetPacket p) : base(SiteSettingsConstants.SiteSettingsNamespaceUri, SiteSettingsConstants.AlertsModeElementName, p)
		{ }

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties((XmlNode)properties);
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties((XmlNode)properties);
		}
		public override Packet CreateInstance()
		{
			return new AlertsModeSetResultPacket();
		}
	}
}
