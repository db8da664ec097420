/*
 * Answers a stream-ended notice with a ResponseType code and an optional exception. GetProperties
 * writes the code as its integer value into resultcode, and adds an exception child only when
 * ResultException is set. SetProperties reads the code, defaulting to "0", and rebuilds an
 * exception only when that child is present.
 */
namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    using System;
    using Coversant.SoapBox.Base;
    using Coversant.SoapBox.Core;
    using Coversant.SoapBox.Core.IQ;
    using Coversant.Trace;
    using Syriren.Core.Interfaces.RemoteViewing;
    using Syriren.Core.Types.RemoteViewing;
    using Syriren.Core.Types.XMPP;

    [Traceable(TraceLevel.High)]
    [AsynchronousPacket(typeof(IQResultResponse))]
    public class VideoStreamEndedResultResponse : IQResultPacket, IRemoteViewingResult
    {
        private const string VideoRequestGetNamespace = "urn:syriren-com:xmpp:iq:video:stream-ended";
        private const string VideoRequestElementName = "VideoStreamEnded";
        /// <summary>
        /// Holds the ResponseType value 0 until it is set or parsed.
        /// </summary>
        private ResponseType _resultCode;
        private Exception _exception;

        public VideoStreamEndedResultResponse()
            :base(VideoRequestGetNamespace, VideoRequestElementName)
        {
        }

        public VideoStreamEndedResultResponse(VideoStreamEndedGetPacket p) 
            :base(VideoRequestGetNamespace, VideoRequestElementName, p)
        {
        }       
        
        public override void GetProperties(System.Xml.XmlNode properties)
        {
            base.GetProperties (properties);

            System.Xml.XmlElement videoStreamEndedResultElement = properties["iq"][VideoRequestElementName];
            XMLNodeUtilities.SetElementText(videoStreamEndedResultElement, "resultcode", ((int)Result).ToString(), VideoRequestGetNamespace);
            if (ResultException != null)
            {
                // Exception.ToString includes the type name, the message and the stack trace, and
                // all of it becomes the element text.
                XMLNodeUtilities.SetElementText(videoStreamEndedResultElement, "exception", ResultException.ToString(), VideoRequestGetNamespace);
            }
        }

        public override void SetProperties(System.Xml.XmlNode properties)
        {
            base.SetProperties (properties);

            System.Xml.XmlElement videoStreamEndedResultElement = properties["iq"][VideoRequestElementName];
            Result = (ResponseType)Convert.ToInt32(XMLNodeUtilities.GetNodeText(videoStreamEndedResultElement["resultcode"], "0"));
            // An absent exception child leaves ResultException as it was, which is null on a fresh
            // instance.
            if (videoStreamEndedResultElement["exception"] != null)
            {
                // Only text survives the trip. The rebuilt object is a plain Exception whose
                // message is the sender's full ToString output, not an instance of the sender's
                // exception type.
                ResultException = new Exception(XMLNodeUtilities.GetNodeText(videoStreamEndedResultElement["exception"]));
            }
        }

        public override Packet CreateInstance()
        {
            return new VideoStreamEndedResultResponse();
        }

        #region IRemoteViewingResult Members
        [PacketPayload]
        public ResponseType Result
        {
            get { return _resultCode; }
            set { _resultCode = value; }
        }

        [PacketPayload]
        public Exception ResultException
        {
            get { return _exception; }
            set { _exception = value; }
        }
        #endregion
    }
}
