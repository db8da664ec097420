/*
 * An IQ get request asking for the alerts mode in the site-settings namespace. It carries no
 * fields of its own, so writing and reading XML are left entirely to the base class.
 */
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core;
using System.Xml;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    [AsynchronousPacket(typeof(GenericIQGetPacket))]
	public class AlertsModeGetPacket : IQGetPacket
    {
		/// <summary>
		/// The third argument names AlertsModeGetResultPacket as the reply type, and the overload
		/// below adds the recipient address.
		/// </summary>
		public AlertsModeGetPacket() : base(SiteSettingsConstants.SiteSettingsNamespaceUri, SiteSettingsConstants.AlertsModeElementName, typeof(AlertsModeGetResultPacket))
		{ }
		public AlertsModeGetPacket(JabberID to) : base(SiteSettingsConstants.SiteSettingsNamespaceUri, SiteSettingsConstants.AlertsModeElementName, typeof(AlertsModeGetResultPacket), to)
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
			return new AlertsModeGetPacket();
		}
    }
}
