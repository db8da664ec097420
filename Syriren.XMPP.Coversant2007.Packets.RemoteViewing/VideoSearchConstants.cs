namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	/// <summary>
	/// Summary description for VideoSearchConstants.
	/// </summary>
	public class VideoSearchConstants
	{
        /// <summary>
        /// Video Search Namespace URI
        /// </summary>
		public const string VideoSearchNamespaceUri				= "urn:syriren-com:xmpp:iq:video:search";
        /// <summary>
        /// Query Element Name
        /// </summary>
        public const string VideoSearchQueryElementName = "query";
        /// <summary>
        /// Fields Element Name
        /// </summary>
        public const string VideoSearchFieldsElementName = "fields";
        /// <summary>
        /// Cameras Element Name
        /// </summary>
        public const string VideoSearchCamerasElementName = "cameras";
	}
}
