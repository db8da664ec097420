/*
 * Sends a video control command as an ordinary XMPP message rather than an IQ. The command and the
 * current item travel in a VideoStreamControl child of the message element, in the stream-control
 * message namespace. MatchesXML recognises incoming XML by that child, XMLSkeleton supplies the
 * empty message-with-child shape, GetProperties writes the two fields into it, and SetProperties
 * reads them back. Addresses, subject and body are left to the base message class.
 */
namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    using System;
    using System.Xml;
    using Coversant.SoapBox.Base;
    using Coversant.SoapBox.Core;
    using Coversant.SoapBox.Core.Message;
    using Coversant.Trace;
    using Syriren.Core.Types.RemoteViewing;

    [AsynchronousPacket(typeof(NormalMessagePacket)), Traceable(TraceLevel.High)]
    public class VideoControlMessagePacket : MessagePacket
    {
        /// <summary>
        /// Goes over the wire as the enum's integer value.
        /// </summary>
        private VideoControl _control;
        /// <summary>
        /// Starts as an empty string rather than null, but the constructors can still set it to
        /// null.
        /// </summary>
        private string _currentItem = String.Empty;

        public VideoControlMessagePacket () : base()
        {
        }

        /// <summary>
        /// The two full constructors differ only in whether a subject is passed to the base. Both
        /// store control and currentItem directly.
        /// </summary>
        public VideoControlMessagePacket(JabberID fromJID, JabberID toJID, string msgSubject, string msgBody, VideoControl control, string currentItem) : base(fromJID, toJID, msgSubject, msgBody)
        {
            this._control = control;
            this._currentItem = currentItem;
        }

        public VideoControlMessagePacket(JabberID fromJID, JabberID toJID, string msgBody, VideoControl control, string currentItem) : base(fromJID, toJID, msgBody)
        {
            this._control = control;
            this._currentItem = currentItem;
        }

        public VideoControl Control
        {
            get { return _control; }
            set { _control = value; }
        }
		
        public string CurrentItem
        {
            get { return _currentItem; }
            set { _currentItem = value;}
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement messageElement = properties["message"];

            // The child is looked up by local name and namespace, so a VideoStreamControl element
            // in any other namespace is not found here.
            XmlElement videoControlMessageElement = messageElement["VideoStreamControl", VideoStreamConstants.VideoStreamControlMsgNamespace];
            XMLNodeUtilities.SetElementText(videoControlMessageElement, "videoControl", ((int)_control).ToString(), VideoStreamConstants.VideoStreamControlMsgNamespace);
            XMLNodeUtilities.SetElementText(videoControlMessageElement, "currentItem", _currentItem, VideoStreamConstants.VideoStreamControlMsgNamespace);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement messageElement = properties["message"];

            XmlElement videoControlMessageElement = messageElement["VideoStreamControl", VideoStreamConstants.VideoStreamControlMsgNamespace];
            // The text is parsed as an integer and cast to VideoControl. A number outside the
            // enum's defined values is kept as it is, without error.
            _control = (VideoControl)Convert.ToInt32(XMLNodeUtilities.GetNodeText(videoControlMessageElement["videoControl", VideoStreamConstants.VideoStreamControlMsgNamespace]));
            _currentItem = XMLNodeUtilities.GetNodeText(videoControlMessageElement["currentItem", VideoStreamConstants.VideoStreamControlMsgNamespace]);
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement root = XML.DocumentElement;

            // Both conditions must hold: the root must be named message, and it must contain the
            // control child in the stream-control namespace.
            if (root.Name == "message" && 
                root["VideoStreamControl", VideoStreamConstants.VideoStreamControlMsgNamespace] != null )
            return true;

            return false;
        }

        public override XmlDocument XMLSkeleton
        {
            get
            {
                // A new document is built on every read, so a caller can change the returned
                // document without affecting later calls.
                XmlDocument doc = new XmlDocument();
                XmlElement messageElement = doc.CreateElement("message");
                messageElement.AppendChild(doc.CreateElement("VideoStreamControl", VideoStreamConstants.VideoStreamControlMsgNamespace));
                doc.AppendChild(messageElement);

                return doc;
            }
        }
        public override Packet CreateInstance()
        {
            return new VideoControlMessagePacket();
        }
    }
}
