/*
 * Carries a request to end a named video stream as an XMPP IQ get, and passes
 * EndVideoStreamResultResponse to the base as its result type. The Url and StreamName payload goes
 * into the EndVideoStream child of the iq element. GetProperties writes the object into that XML
 * and SetProperties reads the XML back into the object. Both first let the base class handle the
 * iq envelope.
 */
namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    using System;
    using System.Xml;
    using Coversant.SoapBox.Base;
    using Coversant.SoapBox.Core.IQ;
    using Coversant.SoapBox.Core;
    using Coversant.Trace;
    using Syriren.Core.Interfaces.RemoteViewing;
    using Syriren.Core.Types.XMPP;

    [AsynchronousPacket(typeof(GenericIQGetPacket))]
    [Traceable(TraceLevel.High)]
    public class EndVideoStreamGetPacket : IQGetPacket, IEndVideoStream
    {
        /// <summary>
        /// Namespace of the EndVideoStream element and its children. It ends in a space, and the
        /// reply class uses the identical string, so the two must change together.
        /// </summary>
        private const string VideoRequestGetNamespace = "urn:syriren-com:xmpp:iq:video:end-streaming " ;
        private const string VideoRequestElementName = "EndVideoStream";

        private Uri _url = null;
        private string _streamName = null;

        public EndVideoStreamGetPacket()
            : base(VideoRequestGetNamespace, VideoRequestElementName, typeof(EndVideoStreamResultResponse))
        {
        }

        public EndVideoStreamGetPacket(JabberID to)
            : base(VideoRequestGetNamespace, VideoRequestElementName, typeof(EndVideoStreamResultResponse),  to)
        {
        }
	
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            // Get the video request element - based on the Query Element of the IQ.

            XmlElement endVideoStreamElement = properties["iq"][VideoRequestElementName];

            // Url must be set before this runs, because ToString is called on it directly.
            // StreamName is written as it is.
            XMLNodeUtilities.SetElementText(endVideoStreamElement, "Url",Url.ToString() , VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(endVideoStreamElement, "StreamName", StreamName , VideoRequestGetNamespace);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            // Get the video request element - based on the Query Element of the IQ.

            XmlElement endVideoStreamElement = properties["iq"][VideoRequestElementName];

            // The value is assigned through the Url setter, so text that does not parse as an
            // absolute Uri throws from the Uri constructor before StreamName is read.
            Url = new Uri(XMLNodeUtilities.GetNodeText(endVideoStreamElement["Url"]));
            StreamName = XMLNodeUtilities.GetNodeText(endVideoStreamElement["StreamName"]);
        }

        public override Packet CreateInstance()
        {
            return new EndVideoStreamGetPacket();
        }

        #region IEndVideoStream Members

        [PacketPayload]
        public Uri Url
        {
            get { return _url; }
            set 
            {
                // A null Url is refused, so once a set succeeds the field holds a real Uri. Until
                // the first set it is still null.
                if (value == null)
                    throw new ArgumentNullException("Uri");
                _url = value; 
            }
        }

        [PacketPayload]
        public string StreamName
        {
            get { return _streamName; }
            set { _streamName = value; }
        }
        #endregion
    }
}
