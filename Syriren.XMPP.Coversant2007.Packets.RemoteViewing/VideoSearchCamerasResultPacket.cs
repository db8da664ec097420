/*
 * Carries the answer to a camera request: a collection of cameras, each with identity, status and
 * storage figures plus a list of requested videos. GetProperties writes one camera element per
 * entry under the cameras element in the video search namespace. Scalar values become attributes,
 * and the videos are handed to VideoSearchResultItemXmpp under a requestedVideos child.
 * SetProperties reverses this, adding a camera to the collection for each camera element that has
 * a Mac and filling its properties from the attributes it can parse. Both methods throw
 * UnexpectedRequestPacketException when the cameras element is absent.
 */
using System;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Client.Connections;
using Coversant.SoapBox.Core.IQ;

using Syriren.Core.Types.VideoSearch;
using System.Xml;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	/// <summary>
	/// Summary description for VideoSearchCamerasResultPacket.
	/// </summary>
	[Coversant.SoapBox.Core.AsynchronousPacket(typeof(Coversant.SoapBox.Core.IQ.IQResultResponse))]
	public class VideoSearchCamerasResultPacket : Coversant.SoapBox.Core.IQ.IQResultPacket
	{
        /// <summary>
        /// Constructor
        /// </summary>
		public VideoSearchCamerasResultPacket()
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchCamerasElementName)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="p"></param>
		public VideoSearchCamerasResultPacket(VideoSearchCamerasGetPacket p)
			: base(VideoSearchConstants.VideoSearchNamespaceUri, VideoSearchConstants.VideoSearchCamerasElementName, p)
		{
		}

		/// <summary>
		/// Create Instance.
		/// </summary>
		/// <returns></returns>
		override public Packet CreateInstance()
		{
			// Returns an instance whose camera collection is empty.
			return (Packet) new VideoSearchCamerasResultPacket();

		}
		#region packet

		/// <summary>
		/// Get Properties
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

            // The element is matched by local name and namespace URI together, as in the request
            // packet.
            XmlElement iqElement = properties["iq"][VideoSearchConstants.VideoSearchCamerasElementName, VideoSearchConstants.VideoSearchNamespaceUri] as XmlElement;
			if (iqElement == null)
				throw new UnexpectedRequestPacketException(String.Format("{0}.{1} received an unexpected XML document.  Expecting <{2} xmlns=\"{3}\"> as the first child", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, VideoSearchConstants.VideoSearchCamerasElementName, VideoSearchConstants.VideoSearchNamespaceUri));

			XmlDocument doc = iqElement.OwnerDocument;

            // An empty collection leaves the cameras element with no children.
            foreach (VideoSearchCamera cameraItem in this._cameras)
            {
                XmlElement camera = doc.CreateElement("camera", VideoSearchConstants.VideoSearchNamespaceUri);
                camera.SetAttribute("Mac", cameraItem.Mac.ToString());
                camera.SetAttribute("Name", cameraItem.Name);
                camera.SetAttribute("ProductId", cameraItem.ProductId.ToString());
                camera.SetAttribute("FirmwareVersion", cameraItem.Firmware);
                // XmlConvert writes the lowercase forms true and false, which XmlConvert.ToBoolean
                // reads back in SetProperties.
                camera.SetAttribute("Online", XmlConvert.ToString(cameraItem.Online));
                camera.SetAttribute("SiteGuid", cameraItem.SiteGuid.ToString());
                camera.SetAttribute("VideoCount", cameraItem.VideoCount.ToString());
                camera.SetAttribute("VideoBytesTotal", cameraItem.VideoBytesTotal.ToString());
                camera.SetAttribute("VideoBytesProtected", cameraItem.VideoBytesProtected.ToString());

                // The requestedVideos element is appended for every camera, even one with no
                // videos. Each video is written by the helper under the element name item, which
                // is the same name the reader selects.
                XmlElement requestedVideos = doc.CreateElement("requestedVideos", VideoSearchConstants.VideoSearchNamespaceUri);
                foreach (VideoSearchResultItem item in cameraItem.RequestedVideos)
                {
                    VideoSearchResultItemXmpp.GetProperties(requestedVideos, item, "item");
                }
                camera.AppendChild(requestedVideos);

                iqElement.AppendChild(camera);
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

            // Only direct camera children are selected, matched by local name whatever their
            // namespace.
            XmlNodeList camerasNode = iqElement.SelectNodes("*[local-name()='camera']");
            foreach (XmlNode cameraNode in camerasNode)
            {
                XmlElement cameraElement = cameraNode as XmlElement;

                string macValue = cameraElement.GetAttribute("Mac");
                // Camera elements without a Mac value are skipped and never reach the collection.
                if (!string.IsNullOrEmpty(macValue))
                {

                    VideoSearchCamera camera = this._cameras.AddNew(macValue);

                    // Name and Firmware are copied as found, so a missing attribute becomes an
                    // empty string instead of leaving the earlier value.
                    camera.Name = cameraElement.GetAttribute("Name");

                    Int32 productIdValue;
                    // Numeric values are set only when they parse. For example, ProductId="abc"
                    // leaves ProductId as AddNew created it, and the same holds for the three
                    // Int64 counts below.
                    if (Int32.TryParse(cameraElement.GetAttribute("ProductId"), out productIdValue))
                    {
                        camera.ProductId = productIdValue;
                    }

                    camera.Firmware = cameraElement.GetAttribute("FirmwareVersion");

                    string onlineValue = cameraElement.GetAttribute("Online");
                    // An absent Online attribute leaves the value alone. A present one that is not
                    // true, false, 1 or 0 makes XmlConvert.ToBoolean throw a FormatException.
                    if (!string.IsNullOrEmpty(onlineValue))
                    {
                        camera.Online = System.Xml.XmlConvert.ToBoolean(onlineValue);
                    }

                    string siteGuidValue = cameraElement.GetAttribute("SiteGuid");
                    if (!string.IsNullOrEmpty(siteGuidValue))
                    {
                        // A malformed GUID string makes the Guid constructor throw, which ends the
                        // parse for this camera and every later one.
                        camera.SiteGuid = new Guid(siteGuidValue);
                    }

                    Int64 videoCountValue;
                    if (Int64.TryParse(cameraElement.GetAttribute("VideoCount"), out videoCountValue))
                    {
                        camera.VideoCount = videoCountValue;
                    }

                    Int64 bytesTotalValue;
                    if (Int64.TryParse(cameraElement.GetAttribute("VideoBytesTotal"), out bytesTotalValue))
                    {
                        camera.VideoBytesTotal = bytesTotalValue;
                    }

                    Int64 bytesProtectedValue;
                    if (Int64.TryParse(cameraElement.GetAttribute("VideoBytesProtected"), out bytesProtectedValue))
                    {
                        camera.VideoBytesProtected = bytesProtectedValue;
                    }

                    // Each item element is handed to the helper together with this camera's
                    // RequestedVideos collection.
                    XmlNodeList requestedVideosNodeList = cameraElement.SelectNodes("*[local-name()='requestedVideos']/*[local-name()='item']");
                    foreach (XmlNode requestedVideoNode in requestedVideosNodeList)
                    {
                        System.Xml.XmlElement requestedVideoElement = requestedVideoNode as XmlElement;

                        // Sets all items found in this node.  Only expecting item's node.
                        VideoSearchResultItemXmpp.SetProperties(camera.RequestedVideos, requestedVideoElement);
                    }
                }
            }
        }
        #endregion packet

        #region properties
        /// <summary>
        /// Cameras 
        /// </summary>
        [Syriren.Core.Types.XMPP.PacketPayload]
        public VideoSearchCameraCollection Cameras
        {
            // The property has only a getter, so the collection is filled in place.
            get { return _cameras; }
        }
        private VideoSearchCameraCollection _cameras = new VideoSearchCameraCollection();
		#endregion properties
	}
}
