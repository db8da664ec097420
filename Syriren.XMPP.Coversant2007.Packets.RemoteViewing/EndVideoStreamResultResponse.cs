/*
 * Answers an end-streaming request with a state code and an optional recorded duration.
 * GetProperties writes three children into the EndVideoStream element: State as its integer value,
 * DurationValid as "1" or "0", and Duration in XML duration form. SetProperties parses the same
 * three children back. DurationValid tells whether Duration holds a real value, and Duration stays
 * TimeSpan.Zero when nothing sets it.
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
    
    [AsynchronousPacket(typeof(IQResultResponse))]
    [Traceable(TraceLevel.High)]
    public class EndVideoStreamResultResponse : IQResultPacket, IRemoteViewingStateResult, IVideoDuration
    {
        private const string VideoRequestGetNamespace = "urn:syriren-com:xmpp:iq:video:end-streaming " ;
        private const string VideoRequestElementName = "EndVideoStream";
        /// <summary>
        /// Holds the StateCodes value 0 until it is set or parsed.
        /// </summary>
        private StateCodes _resultCode;

        /// <summary>
        /// When false, Duration should not be read as a measured length.
        /// </summary>
        private bool _durationValid = false;
        private TimeSpan _duration = TimeSpan.Zero;

        public EndVideoStreamResultResponse():
            base(VideoRequestGetNamespace, VideoRequestElementName)
        {
        }

        public EndVideoStreamResultResponse(EndVideoStreamGetPacket p) :
            base(VideoRequestGetNamespace, VideoRequestElementName, p)
        {
        }

       	#region IRemoteViewingStateResult Members
        [PacketPayload]
        public StateCodes State
        {
            get { return _resultCode; }
            set { _resultCode = value; }
        }
        #endregion

        #region IVideoDuration Members
        [PacketPayload]
        public bool DurationValid
        {
            get { return _durationValid; }
            set { _durationValid = value; }
        }

        [PacketPayload]
        public TimeSpan Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
        #endregion
        
        public override void GetProperties(System.Xml.XmlNode properties)
        {
            base.GetProperties (properties);
            XmlElement element = properties["iq"][VideoRequestElementName];
            // The enum goes over the wire as its number, so reordering StateCodes would change the
            // meaning of packets already being exchanged.
            XMLNodeUtilities.SetElementText(element, "State", ((int)this.State).ToString(), VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(element, "DurationValid", (this.DurationValid) ? "1" : "0", VideoRequestGetNamespace);
            // XmlConvert writes an ISO 8601 duration, so 90 seconds becomes PT1M30S, which
            // XmlConvert.ToTimeSpan in SetProperties reads back.
            XMLNodeUtilities.SetElementText(element, "Duration", XmlConvert.ToString(this.Duration), VideoRequestGetNamespace);

        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement element = properties["iq"][VideoRequestElementName];
            // The integer is cast straight to StateCodes, and "0" is the default text used for a
            // missing State.
            this.State = (StateCodes)Convert.ToInt32(XMLNodeUtilities.GetNodeText(element["State"], "0"));
            // XmlConvert.ToBoolean accepts both 1/0 and true/false, so this also reads the
            // true/false form that VideoStreamEndedGetPacket writes.
            this.DurationValid = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(element["DurationValid"], "0"));
            this.Duration = XmlConvert.ToTimeSpan(XMLNodeUtilities.GetNodeText(element["Duration"], "0"));
        }

        public override Packet CreateInstance()
        {
            return new EndVideoStreamResultResponse();
        }
    }
}
