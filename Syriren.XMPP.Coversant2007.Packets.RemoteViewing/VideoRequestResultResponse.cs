/*
 * Replies to a video request with a single state code. GetProperties writes State as its integer
 * value into a lowercase state child of the VideoRequest element. SetProperties parses it back,
 * falling back to "0" when the child is absent. ResultException is a placeholder: it always reads
 * null and drops whatever is assigned.
 */
namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    using System;
    using System.Xml;
    using Coversant.SoapBox.Base;
    using Coversant.SoapBox.Core;
    using Coversant.SoapBox.Core.IQ;
    using Coversant.Trace;
    using Syriren.Core.Interfaces.RemoteViewing;
    using Syriren.Core.Types.RemoteViewing;
    using Syriren.Core.Types.XMPP;
    
    [Traceable(TraceLevel.High)]
    [AsynchronousPacket(typeof(IQResultResponse))]
    public class VideoRequestResultResponse : IQResultPacket, IRemoteViewingStateResult
    {
        private const string VideoRequestGetNamespace = "urn:syriren-com:xmpp:iq:video:request";
        private const string VideoRequestElementName = "VideoRequest";
        /// <summary>
        /// Starts at the StateCodes value 0, the same value the read falls back to.
        /// </summary>
        private StateCodes _resultCode = 0;

        public VideoRequestResultResponse() 
            :base(VideoRequestGetNamespace, VideoRequestElementName)
        {
        }

        /// <summary>
        /// Takes the request that this result answers and passes it to the base.
        /// </summary>
        public VideoRequestResultResponse(VideoRequestGetPacket p) 
            :base(VideoRequestGetNamespace, VideoRequestElementName, p)
        {
        }

        #region IRemoteViewingResult Members

        /// <summary>
        /// Nothing is stored, so an exception set here never reaches the wire or a later read.
        /// </summary>
        public Exception ResultException
        {
            get
            {
                return null;
            }
            set
            {
                ;
            }
        }
        #endregion

        public override void GetProperties(System.Xml.XmlNode properties)
        {
            base.GetProperties (properties);

            XmlElement videoRequestElement = properties["iq"][VideoRequestElementName];
            // The child is named state in lowercase. SetProperties reads the same name, while the
            // end-streaming reply uses State.
            XMLNodeUtilities.SetElementText(videoRequestElement, "state", ((int)State).ToString(), VideoRequestGetNamespace);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement videoRequestElement = properties["iq"][VideoRequestElementName];
            State = (StateCodes)Convert.ToInt32(XMLNodeUtilities.GetNodeText(videoRequestElement["state"], "0"));
        }

        public override Packet CreateInstance()
        {
            return new VideoRequestResultResponse();
        }

       	#region IRemoteViewingStateResult Members
        public StateCodes State
        {
            get { return _resultCode; }
            set { _resultCode = value; }
        }
        #endregion
    }
}
