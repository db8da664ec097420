namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    /// <summary>
    /// This class provides all the constants related to the camera settings packets
    /// </summary>
    public class CameraSettingsConstants
    {
        /// <summary>
        /// The namespace used with the camera settings packets
        /// </summary>
        public const string CameraSettingsNamespaceUri = "urn:syriren-com:xmpp:iq:camera:settings";

        /// <summary>
        /// The element name used for the camera settings packets
        /// </summary>
        public const string CameraSettingsElementName = "camera";
    }
}
