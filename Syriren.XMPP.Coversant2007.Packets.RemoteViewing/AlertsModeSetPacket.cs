/*
 * An IQ set request that sends the chosen alerts mode as a single string. GetProperties writes it
 * as the text of activeAlertsMode inside the alertsMode element, and SetProperties reads that text
 * back. Unlike the get reply, the value sits directly in activeAlertsMode rather than in a nested
 * value child, and no options are sent.
 */
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Core.IQ;
using System.Xml;
using Syriren.Core.Types.XMPP;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	[AsynchronousPacket(typeof (GenericIQSetPacket))]
	public class AlertsModeSetPacket : IQSetPacket
	{
		#region Constructor
		public AlertsModeSetPacket() : base(SiteSettingsConstants.SiteSettingsNamespaceUri, SiteSettingsConstants.AlertsModeElementName, typeof(AlertsModeSetResultPacket))
		{ }
		public AlertsModeSetPacket(JabberID to) : base(SiteSettingsConstants.SiteSettingsNamespaceUri, SiteSettingsConstants.AlertsModeElementName, typeof (AlertsModeSetResultPacket), to)
		{ }
		#endregion

		/// <summary>
		/// Stays null until it is set through ActiveAlertsMode or parsed by SetProperties.
		/// </summary>
		private string _alertsMode;
		
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties((XmlNode)properties);
			XmlElement soapboxElement = (XmlElement)properties["iq"][SiteSettingsConstants.AlertsModeElementName, SiteSettingsConstants.SiteSettingsNamespaceUri];
			XMLNodeUtilities.SetElementText(soapboxElement, "activeAlertsMode", this._alertsMode, SiteSettingsConstants.SiteSettingsNamespaceUri); 
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties((XmlNode)properties);
			XmlElement soapboxElement = (XmlElement)properties["iq"][SiteSettingsConstants.AlertsModeElementName, SiteSettingsConstants.SiteSettingsNamespaceUri];
			// The child is found by its unprefixed name, whereas its parent is matched by local
			// name and namespace.
			this._alertsMode = XMLNodeUtilities.GetNodeText((XmlNode)soapboxElement["activeAlertsMode"]);
		}

		public override Packet CreateInstance()
		{
			return new AlertsModeSetPacket();
		}

		[PacketPayload]
		public string ActiveAlertsMode
		{
			get { return this._alertsMode; }
			set { this._alertsMode = value; }
		}
	}
}
