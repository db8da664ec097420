/*
 * Carries a camera request in the video search namespace, made of an optional count of latest
 * videos and a list of camera MAC addresses. GetProperties lets the base class write first and
 * then adds these two values as child elements of the cameras element inside the iq node.
 * SetProperties reads the same layout back into the fields. Both constructors fix
 * VideoSearchCamerasResultPacket as the reply type. Both methods first require the cameras element
 * in this namespace and throw UnexpectedRequestPacketException when it is missing.
 */
using System;
using System.Collections.Generic;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Client.Connections;
using Coversant.SoapBox.Core.IQ;

using Syriren.Core.Types.VideoSearch;
using System.Xml;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	/// <summary>
	/// Summary description for VideoSearchCamerasGetPacket.
	/// </summary>
	[Coversant.SoapBox.Core.AsynchronousPacket(typeof(Coversant.SoapBox.Core.IQ.GenericIQGetPacket))]
	public class VideoSearchCamerasGetPacket : IQGetPacket
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public VideoSearchCamerasGetPacket()
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchCamerasElementName, typeof(VideoSearchCamerasResultPacket))
		{
			// This is set here and in the other constructor, so an instance from CreateInstance
			// has the same setting as one built with a target JabberID.
			this.HideCultureInfo = false;
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="to"></param>
		public VideoSearchCamerasGetPacket(Coversant.SoapBox.Base.JabberID to)
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchCamerasElementName, typeof(VideoSearchCamerasResultPacket), to)
		{
			this.HideCultureInfo = false;
		}

		/// <summary>
		/// Create Instance.
		/// </summary>
		/// <returns></returns>
		override public Packet CreateInstance()
		{
			// The new instance holds the field defaults: a latest count of 1 and an empty camera
			// list.
			return (Packet) new VideoSearchCamerasGetPacket();

		}
		#region packet

		/// <summary>
		/// Get Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			// The base class handles its part before this method looks for the cameras element
			// under iq.
			base.GetProperties (properties);

            // The indexer matches both the local name and the namespace URI, so a cameras element
            // in another namespace counts as missing.
            XmlElement iqElement = properties["iq"][VideoSearchConstants.VideoSearchCamerasElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (iqElement == null)
				throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchCamerasElementName, VideoSearchConstants.VideoSearchNamespaceUri));

			XmlDocument doc = iqElement.OwnerDocument;

            // A count of zero leaves out the requestVideos element entirely. With the default of 1
            // the output is requestVideos containing latest with count="1". Negative counts are
            // written unchanged.
            if (this._latestVideoRequestCount != 0)
            {
                XmlElement cameras = doc.CreateElement("requestVideos", VideoSearchConstants.VideoSearchNamespaceUri);
                if (cameras != null)
                {
                    XmlElement latest = doc.CreateElement("latest", VideoSearchConstants.VideoSearchNamespaceUri);
                    if (latest != null)
                    {
                        latest.SetAttribute("count", this._latestVideoRequestCount.ToString());
                        cameras.AppendChild(latest);
                    }
                    iqElement.AppendChild(cameras);
                }
            }

            // An empty list writes nothing. Otherwise each MAC address becomes one camera element
            // with a Mac attribute, all inside a single include element; for example, two
            // addresses give requestCameras/include with two camera children.
            if (this._requestedCameras.Count > 0)
            {
                XmlElement requestedCameras = doc.CreateElement("requestCameras", VideoSearchConstants.VideoSearchNamespaceUri);
                if (requestedCameras != null)
                {
                    XmlElement include = doc.CreateElement("include", VideoSearchConstants.VideoSearchNamespaceUri);
                    if (include != null)
                    {
                        foreach (Syriren.Core.Types.MacAddress mac in this._requestedCameras)
                        {
                            XmlElement camera = doc.CreateElement("camera", VideoSearchConstants.VideoSearchNamespaceUri);
                            if (camera != null)
                            {
                                camera.SetAttribute("Mac", mac.ToString());
                                include.AppendChild(camera);
                            }
                        }
                    }
                    requestedCameras.AppendChild(include);
                }
                iqElement.AppendChild(requestedCameras);
            }
		}

		/// <summary>
		/// Set Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

            XmlElement iqElement = properties["iq"][VideoSearchConstants.VideoSearchCamerasElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (iqElement == null)
				throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchCamerasElementName, VideoSearchConstants.VideoSearchNamespaceUri));

            // The XPath tests local names only, so these elements are found whatever namespace or
            // prefix they carry.
            XmlNode requestedVideo = iqElement.SelectSingleNode("*[local-name()='requestVideos']/*[local-name()='latest']/@count");
            if (requestedVideo != null)
            {
                int requestedVideoValue = 1;
                // The field changes only when the attribute parses as an Int32. A missing or
                // non-numeric count leaves the current value, which is 1 on a fresh instance.
                if (Int32.TryParse(requestedVideo.Value, out requestedVideoValue))
                {
                    this._latestVideoRequestCount = requestedVideoValue;
                }
            }

            XmlNodeList requestedCameras = iqElement.SelectNodes("*[local-name()='requestCameras']/*[local-name()='include']/*[local-name()='camera']");
            // Addresses are appended to the list as it stands; the list is not cleared first.
            foreach (XmlNode requestedCameraNode in requestedCameras)
            {
                // The XPath step * selects element nodes only, so this cast always yields an
                // element.
                XmlElement requestedCameraElement = requestedCameraNode as XmlElement;

                string macValue = requestedCameraElement.GetAttribute("Mac");
                // A camera element with a missing or empty Mac attribute is skipped, because
                // GetAttribute returns an empty string for a missing attribute.
                if (!string.IsNullOrEmpty(macValue))
                {
                    this._requestedCameras.Add(new Syriren.Core.Types.MacAddress(macValue));
                }
            }
        }
		#endregion packet
		#region properties
		
		/// <summary>
		/// LatestVideoRequestCount
		/// </summary>
		[Syriren.Core.Types.XMPP.PacketPayload]
        public Int32 LatestVideoRequestCount
		{
			get { return _latestVideoRequestCount; }
			set { _latestVideoRequestCount = value; }
		}
        /// <summary>
        /// The field starts at 1, so unless it is changed GetProperties writes a count of 1.
        /// </summary>
        private Int32 _latestVideoRequestCount = 1;

        /// <summary>
        /// RequestedCameras
        /// </summary>
        [Syriren.Core.Types.XMPP.PacketPayload]
        public List<Syriren.Core.Types.MacAddress> RequestedCameras
        {
            // The property has only a getter, so callers fill the list in place instead of
            // replacing it.
            get { return _requestedCameras; }
        }
        private List<Syriren.Core.Types.MacAddress> _requestedCameras = new List<Syriren.Core.Types.MacAddress>();
		#endregion properties
	}
}
