/*
 * Reports that a video stream has ended, as an XMPP IQ get carrying a VideoStreamEnded element.
 * The element holds the stream name, stream type, Url, a state code and an optional duration.
 * GetProperties writes these six values as text children after the base writes the iq envelope,
 * and SetProperties parses them back in the same order. VideoStreamEndedResultResponse is passed
 * to the base as the result type. Unlike the end-streaming reply, DurationValid is written as true
 * or false rather than 1 or 0.
 */
namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    using System;
    using Coversant.SoapBox.Base;
    using Coversant.SoapBox.Core.IQ;
    using Coversant.SoapBox.Core;
    using System.Xml;
    using Coversant.Trace;
    using Syriren.Core.Interfaces.RemoteViewing;
    using Syriren.Core.Types.RemoteViewing;
    using Syriren.Core.Types.XMPP;

    [Traceable(TraceLevel.High)]
    [AsynchronousPacket(typeof(GenericIQGetPacket))]
    public class VideoStreamEndedGetPacket : IQGetPacket, IVideoStreamEnded, IRemoteViewingStateResult, IVideoDuration
    {
        private const string VideoRequestGetNamespace = "urn:syriren-com:xmpp:iq:video:stream-ended";
        private const string VideoRequestElementName = "VideoStreamEnded";

        private string _streamName = null;
        private StreamType _streamType;
        private Uri _url = null;
        /// <summary>
        /// Holds the StateCodes value 0 until it is set or parsed.
        /// </summary>
        private StateCodes _state;

        private bool _durationValid = false;
        /// <summary>
        /// Meaningful only when _durationValid is true.
        /// </summary>
        private TimeSpan _duration = TimeSpan.Zero;

        public VideoStreamEndedGetPacket()
            : base(VideoRequestGetNamespace, VideoRequestElementName, typeof(VideoStreamEndedResultResponse))
        {
        }

        public VideoStreamEndedGetPacket(JabberID to)
            : base(VideoRequestGetNamespace, VideoRequestElementName, typeof(VideoStreamEndedResultResponse), to)
        {
        }
	
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            // Get the video request element - based on the Query Element of the IQ.

            XmlElement videoEndStreamElement = properties["iq"][VideoRequestElementName];

            // Url must be set before this runs, because ToString is called on it directly.
            XMLNodeUtilities.SetElementText(videoEndStreamElement, "StreamName", StreamName, VideoRequestGetNamespace);
            // Stream and State go out as integer enum values, so the numeric order of both enums
            // is part of the wire format.
            XMLNodeUtilities.SetElementText(videoEndStreamElement, "Stream", ((int)Stream).ToString(), VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(videoEndStreamElement, "Url", Url.ToString(), VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(videoEndStreamElement, "State", ((int)State).ToString(), VideoRequestGetNamespace);
            // XmlConvert writes true or false here, and ToBoolean on the read also accepts 1 or 0.
            XMLNodeUtilities.SetElementText(videoEndStreamElement, "DurationValid", XmlConvert.ToString(DurationValid), VideoRequestGetNamespace);
            // Duration is written in ISO 8601 form, so a stream of 2 hours 5 minutes becomes
            // PT2H5M.
            XMLNodeUtilities.SetElementText(videoEndStreamElement, "Duration", XmlConvert.ToString(Duration), VideoRequestGetNamespace);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            // Get the video request element - based on the Query Element of the IQ.

            XmlElement videoEndStreamElement = properties["iq"][VideoRequestElementName];

            StreamName = XMLNodeUtilities.GetNodeText(videoEndStreamElement["StreamName"]);
            Stream = (StreamType) Convert.ToInt32(XMLNodeUtilities.GetNodeText(videoEndStreamElement["Stream"], "0"));
            // The value is assigned through the Url setter, so text that is not a valid absolute
            // Uri throws from the Uri constructor, and State and the duration fields are not read.
            Url = new Uri(XMLNodeUtilities.GetNodeText(videoEndStreamElement["Url"]));
            State = (StateCodes)Convert.ToInt32(XMLNodeUtilities.GetNodeText(videoEndStreamElement["State"], "0"));
            DurationValid = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(videoEndStreamElement["DurationValid"], "0"));
            Duration = XmlConvert.ToTimeSpan(XMLNodeUtilities.GetNodeText(videoEndStreamElement["Duration"], "0"));
        }

        public override Packet CreateInstance()
        {
            return new VideoStreamEndedGetPacket();
        }


        #region IVideoStreamEnded Members
        [PacketPayload]
        public string StreamName
        {
            get { return _streamName; }
            set { _streamName = value; }
        }

        [PacketPayload]
        public StreamType Stream
        {
            get { return _streamType; }
            set { _streamType = value; }
        }

        [PacketPayload]
        public Uri Url
        {
            get { return _url; }
            set 
            {
                // Refusing null keeps Url either unset or holding a real Uri once it is assigned.
                if (value == null)
                    throw new ArgumentNullException("Uri");
                _url = value;
            }
        }

        [PacketPayload]
        public StateCodes State
        {
            get { return _state; }
            set { _state = value; }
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
    }
}
