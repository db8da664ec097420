/*
 * Carries the reply to an alerts-mode get: the active mode as a string and the selectable modes as
 * name/value pairs. GetProperties writes the active mode as a value child of activeAlertsMode,
 * with each option as an attribute-only element under options. SetProperties reads that same shape
 * back into the fields. Both look up the alertsMode child of iq by name and namespace, and throw
 * if it is missing.
 */
using System.Collections.Generic;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Base;
using System.Xml;
using Syriren.Core.Types.XMPP;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	[AsynchronousPacket(typeof (IQResultResponse))]
	public class AlertsModeGetResultPacket : IQResultPacket
	{
		private string _alertsMode;
		private List<KeyValuePair<string, string>> _alertsModes = new List<KeyValuePair<string, string>>();

		public AlertsModeGetResultPacket()
			: base(SiteSettingsConstants.SiteSettingsNamespaceUri, SiteSettingsConstants.AlertsModeElementName)
		{ }
		public AlertsModeGetResultPacket(AlertsModeGetPacket p) : base(SiteSettingsConstants.SiteSettingsNamespaceUri, SiteSettingsConstants.AlertsModeElementName, p)
		{ }

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties((XmlNode)properties);
			XmlElement soapboxElement = (XmlElement)properties["iq"][SiteSettingsConstants.AlertsModeElementName, SiteSettingsConstants.SiteSettingsNamespaceUri];
			XmlDocument doc = soapboxElement.OwnerDocument;

			XmlElement activeAlertsModeElement = XMLNodeUtilities.GetCreateElement(soapboxElement, "activeAlertsMode", SiteSettingsConstants.SiteSettingsNamespaceUri, true);
			XMLNodeUtilities.SetElementText(activeAlertsModeElement, "value", this._alertsMode, SiteSettingsConstants.SiteSettingsNamespaceUri);

			// A null or empty list writes no options element, so the reply then holds only the
			// active value.
			if (this._alertsModes != null && this._alertsModes.Count > 0)
			{
				XmlElement optionsElement = XMLNodeUtilities.GetCreateElement(activeAlertsModeElement, "options", SiteSettingsConstants.SiteSettingsNamespaceUri, true);

				foreach (KeyValuePair<string, string> kvp in this._alertsModes)
				{
					// Each pair becomes one option element; the pair ("a", "1") gives name a and
					// value 1.
					var ele = doc.CreateElement("option", SiteSettingsConstants.SiteSettingsNamespaceUri);
					ele.SetAttribute("name", kvp.Key);
					ele.SetAttribute("value", kvp.Value);
					optionsElement.AppendChild(ele);
				}
			}
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties((XmlNode)properties);
			XmlElement soapboxElement = (XmlElement)properties["iq"][SiteSettingsConstants.AlertsModeElementName, SiteSettingsConstants.SiteSettingsNamespaceUri];

			XmlElement activeAlertsModeElement = (XmlElement)soapboxElement["activeAlertsMode"];
			// Without activeAlertsMode nothing is read, and the mode and list keep whatever they
			// held before.
			if (activeAlertsModeElement != null)
			{
				this._alertsMode = XMLNodeUtilities.GetNodeText((XmlNode)activeAlertsModeElement["value"]);

				// Matching by local-name finds options and option elements in any namespace, not
				// only the one GetProperties writes.
				var options = activeAlertsModeElement.SelectNodes("*[local-name()='options']/*[local-name()='option']");
				foreach (XmlNode opt in options)
				{
					var optEle = opt as XmlElement;

					var name = optEle.GetAttribute("name");
					var value = optEle.GetAttribute("value");

					// Entries are appended, so parsing into an instance that already holds options
					// keeps the old ones ahead of the new.
					this._alertsModes.Add(new KeyValuePair<string, string>(name, value));
				}
			}
		}
		public override Packet CreateInstance()
		{
			return new AlertsModeGetResultPacket();
		}

		[PacketPayload]
		public string ActiveAlertsMode
		{
			get { return this._alertsMode; }
			set { this._alertsMode = value; }
		}

		[PacketPayload]
		public List<KeyValuePair<string, string>> AlertsModes
		{
			get { return this._alertsModes; }
			set { this._alertsModes = value; }
		}
	}
}
