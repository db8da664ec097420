/*
 * Holds the shared namespace URI and element names that the site-settings packet classes build and
 * match.
 */
namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	public class SiteSettingsConstants
	{
		public const string SiteSettingsNamespaceUri = @"urn:syriren-com:xmpp:iq:site:settings";
		public const string AlertsModeElementName = @"alertsMode";
		public const string EmailSettingsElementName = @"emailSettings";
		public const string ProfileElementName = @"profile";
	}
}
