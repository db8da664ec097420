/*
 * Gathers, as public constants, the namespace URIs and element names used by the remote-viewing
 * packets, so other code can refer to them by name.
 */
namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    public class VideoStreamConstants
    {
        public const string VideoRequestIQNamespace = "urn:syriren-com:xmpp:iq:video:request";
        public const string VideoRequestGetNamespace = "urn:syriren-com:xmpp:iq:video:request";
        public const string VideoRequestGetSourcesNamespace = "urn:syriren-com:xmpp:video:source";
        public const string VideoRequestElementName = "VideoRequest";
        public const string VideoRequestSourcesElementName ="sources";

        /// <summary>
        /// The IQ and Get variants for end-streaming differ only by the trailing space in the Get
        /// value, which is the exact string EndVideoStreamGetPacket and its reply use.
        /// </summary>
        public const string EndVideoStreamIQNamespace = "urn:syriren-com:xmpp:iq:video:end-streaming";
        public const string EndVideoStreamGetNamespace = "urn:syriren-com:xmpp:iq:video:end-streaming ";
        public const string EndVideoStreamElementName = "EndVideoStream";

        public const string VideoStreamEndedIQNamespace = "urn:syriren-com:xmpp:iq:video:stream-ended";
        public const string VideoStreamEndedGetNamespace = "urn:syriren-com:xmpp:iq:video:stream-ended";
        public const string VideoStreamEndedElementName = "VideoStreamEnded";

        /// <summary>
        /// Used by VideoControlMessagePacket to find, create and fill its VideoStreamControl child.
        /// </summary>
        public const string VideoStreamControlMsgNamespace = "urn:syriren-com:xmpp:msg:video:stream-control";
        public const string VideoStreamControlElementName = "VideoStreamControl";
    }
}
