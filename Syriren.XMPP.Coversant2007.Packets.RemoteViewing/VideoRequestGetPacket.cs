/*
 * Asks a peer to start a video stream, sent as an XMPP IQ get whose VideoRequest child holds the
 * stream settings and a list of sources. GetProperties writes each scalar setting as a text child.
 * It then writes each source as a source element with attributes, under a sources element.
 * SetProperties parses the same layout back, using fixed defaults for missing settings and
 * building VideoSource objects from the attributes. Sources use their own namespace, separate from
 * the request namespace of the scalar fields, and VideoRequestResultResponse is passed to the base
 * as the result type.
 */
namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    using System;
    using Coversant.SoapBox.Base;
    using Coversant.SoapBox.Core.IQ;
    using Coversant.SoapBox.Core;
    using System.Xml;
    using Coversant.Trace;
    using System.Collections.Generic;
    using System.Net;
    using Syriren.Core.Interfaces.RemoteViewing;
    using Syriren.Core.Types;
    using Syriren.Core.Types.RemoteViewing;
    using Syriren.Core.Types.XMPP;

    [Traceable(TraceLevel.High)]
    [AsynchronousPacket(typeof(GenericIQGetPacket))]
    public class VideoRequestGetPacket : IQGetPacket, IVideoStream
    {
        /// <summary>
        /// Namespace of the VideoRequest element and its scalar children. It is the same value as
        /// VideoStreamConstants.VideoRequestGetNamespace.
        /// </summary>
        private const string VideoRequestGetNamespace       = "urn:syriren-com:xmpp:iq:video:request";
        private const string VideoRequestElementName        = "VideoRequest";
        /// <summary>
        /// Namespace given to each individual source element, distinct from the request namespace
        /// used by the sources container.
        /// </summary>
        private const string VideoRequestGetSourcesNamespace = "urn:syriren-com:xmpp:video:source";
        private const string VideoRequestSourcesElementName = "sources";

        private string _streamName = null;
        /// <summary>
        /// Stays null, not an empty list, when a parsed request has no source children.
        /// </summary>
        private List<IVideoSource> _sources = null;
        private Uri _url = null;
        /// <summary>
        /// All numeric settings start at zero here. The defaults 144000, 15, 320 and 240 come only
        /// from SetProperties, when an element is missing.
        /// </summary>
        private TimeSpan _timeLimit = TimeSpan.Zero;
        private Int32 _dataRate = 0;
        private Int16 _frameRate = 0;
        private IPAddress _requestIP = null;
        private StreamType _stream;
        private Int16 _width = 0;
        private Int16 _height = 0;

        public VideoRequestGetPacket()
            : base(VideoRequestGetNamespace, VideoRequestElementName, typeof(VideoRequestResultResponse))
        {
        }

        public VideoRequestGetPacket(JabberID to) 
            : base(VideoRequestGetNamespace, VideoRequestElementName, typeof(VideoRequestResultResponse), to)
        {
        }
	
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            // Get the video request element - based on the Query Element of the IQ.

            XmlElement videoRequestElement = properties["iq"][VideoRequestElementName];

            // StreamName is written as it is. Url and RequestIP must both be set before this runs,
            // because ToString is called on each directly.
            XMLNodeUtilities.SetElementText(videoRequestElement,"StreamName",StreamName,VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(videoRequestElement,"Url",Url.ToString(),VideoRequestGetNamespace);
            // TimeLimit goes out in ISO 8601 duration form, for example 30 minutes as PT30M, which
            // matches the XmlConvert.ToTimeSpan read.
            XMLNodeUtilities.SetElementText(videoRequestElement,"TimeLimit",XmlConvert.ToString(TimeLimit),VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(videoRequestElement,"DataRate",DataRate.ToString() ,VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(videoRequestElement,"FrameRate",FrameRate.ToString() , VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(videoRequestElement,"RequestIP",RequestIP.ToString() , VideoRequestGetNamespace);
            // Stream is written as its integer enum value, so the numeric order of StreamType is
            // part of the wire format.
            XMLNodeUtilities.SetElementText(videoRequestElement, "Stream", ((int)Stream).ToString(), VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(videoRequestElement, "Width",Width.ToString(), VideoRequestGetNamespace);
            XMLNodeUtilities.SetElementText(videoRequestElement, "Height", Height.ToString(), VideoRequestGetNamespace);
            
            // The sources element is requested before the loop whether or not any sources exist,
            // so the empty case still leaves one for SetProperties to read.
            XmlElement sourcesElement = XMLNodeUtilities.GetCreateElement(videoRequestElement, VideoRequestSourcesElementName, VideoRequestGetNamespace, true);

            if(_sources != null && _sources.Count > 0)
            {
                foreach(IVideoSource src in _sources)
                {
                    // Each entry must be a concrete VideoSource. Any other IVideoSource
                    // implementation throws InvalidCastException here.
                    VideoSource s = (VideoSource)src;
                    // Sources namespace.
                    XmlElement sourceElement = sourcesElement.OwnerDocument.CreateElement("source", VideoRequestGetSourcesNamespace);
                    XMLNodeUtilities.SetAttribute(sourceElement, "StreamFunction", ((int)s.StreamFunction).ToString());
                    // CameraMac is passed through the MacAddress explicit string conversion to
                    // become the attribute text.
                    XMLNodeUtilities.SetAttribute(sourceElement, "CameraMac", (string)((MacAddress)s.CameraMac));
                    XMLNodeUtilities.SetAttribute(sourceElement, "File", s.File);
                    XMLNodeUtilities.SetAttribute(sourceElement, "Interval", s.Interval, 0);

                    sourcesElement.AppendChild(sourceElement);
                }
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement videoRequestElement = properties["iq"][VideoRequestElementName];

            StreamName = XMLNodeUtilities.GetNodeText(videoRequestElement["StreamName"]);
            // Settings are assigned one after another, so a failing parse throws and leaves every
            // later field as it was before the call.
            Url = new Uri(XMLNodeUtilities.GetNodeText(videoRequestElement["Url"],""));
            TimeLimit = XmlConvert.ToTimeSpan(XMLNodeUtilities.GetNodeText(videoRequestElement["TimeLimit"],"PT0S"));
            // Missing settings fall back to a data rate of 144000, 15 frames and a 320 by 240
            // size.
            DataRate = Convert.ToInt32(XMLNodeUtilities.GetNodeText(videoRequestElement["DataRate"],"144000"));
            // Convert.ToInt16 throws OverflowException for text outside -32768 to 32767, for
            // example a frame rate of 40000. Width and Height behave the same way.
            FrameRate = Convert.ToInt16(XMLNodeUtilities.GetNodeText(videoRequestElement["FrameRate"],"15"));
            RequestIP = IPAddress.Parse(XMLNodeUtilities.GetNodeText(videoRequestElement["RequestIP"],""));
            Stream = (StreamType) Convert.ToInt32(XMLNodeUtilities.GetNodeText(videoRequestElement["Stream"],"0"));
            Width = Convert.ToInt16(XMLNodeUtilities.GetNodeText(videoRequestElement["Width"], "320"));
            Height = Convert.ToInt16(XMLNodeUtilities.GetNodeText(videoRequestElement["Height"], "240"));

            XmlElement videoSourcesElement = videoRequestElement["sources"];

            // HasChildNodes is false for an empty sources element. In that case _sources keeps its
            // prior value, which is null for a fresh instance.
            if (videoSourcesElement.HasChildNodes)
            {
                // A new list replaces any earlier one, so parsing twice does not accumulate
                // sources.
                _sources = new List<IVideoSource>();
                foreach (XmlNode node in videoSourcesElement)
                {
                    // Every child must be an element, because a text or comment node under sources
                    // fails this cast.
                    XmlElement sourceElement = (XmlElement)node;
                    
                    VideoSource source = new VideoSource();
                    // Interval and StreamFunction are read as integer attributes, and
                    // StreamFunction is then cast to StreamFunctionType.
                    source.Interval = XMLNodeUtilities.GetIntegerAttribute(sourceElement, "Interval");
                    // A missing or empty CameraMac or File attribute becomes null, so an empty
                    // string never round-trips as empty.
                    if (string.IsNullOrEmpty(sourceElement.GetAttribute("CameraMac"))) 
                    {
                        source.CameraMac = null;
                    }
                    else
                    {
                        source.CameraMac = (MacAddress)sourceElement.GetAttribute("CameraMac");
                    }
                    if (string.IsNullOrEmpty(sourceElement.GetAttribute("File")))
                    {
                        source.File = null;
                    }
                    else
                    {
                        source.File = sourceElement.GetAttribute("File");
                    }
                    source.StreamFunction = (StreamFunctionType)XMLNodeUtilities.GetIntegerAttribute(
                        sourceElement, "StreamFunction");                    

                    _sources.Add(source);
                }
            }
        }

        public override Packet CreateInstance()
        {
            return new VideoRequestGetPacket();
        }

    
        #region IVideoStream Members
        [PacketPayload]
        public string StreamName
        {
            get
            {
                return _streamName;
            }
            set
            {
                _streamName = value;
            }
        }

        [PacketPayload]
        public List<IVideoSource> Sources
        {
            get
            {
                return _sources;
            }
            set
            {
                _sources = value;
            }
        }

        [PacketPayload]
        public Uri Url
        {
            get
            {
                return _url;

            }
            set
            {
                // Null is refused, so Url is either still unset or holds a real Uri.
                if (value == null)
                    throw new ArgumentNullException("Uri");
                _url = value;
            }

        }

        [PacketPayload]
        public TimeSpan TimeLimit
        {
            get
            {
                return _timeLimit;
            }
            set
            {
                _timeLimit = value;
            }
        }

        [PacketPayload]
        public Int32 DataRate
        {
            get
            {
                return _dataRate;
            }
            set
            {
                _dataRate = value;
            }
        }

        [PacketPayload]
        public Int16 FrameRate
        {
            get
            {
                return _frameRate;
            }
            set
            {
                _frameRate = value;
            }
        }

        [PacketPayload]
        public IPAddress RequestIP
        {
            get
            {
                return _requestIP;
            }
            set
            {
                _requestIP = value;
            }
        }

        [PacketPayload]
        public StreamType Stream
        {
            get
            {
                return _stream;
            }
            set
            {
                _stream = value;
            }
        }

        [PacketPayload]
        public Int16 Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [PacketPayload]
        public Int16 Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }
        #endregion
    }
}
