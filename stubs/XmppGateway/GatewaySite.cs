// Stand-in for the online service's XMPP gateway: what the gateway keeps for one account (a site):
// its online storage and videos, the cameras the site last reported and the streams it ended.
using System.Collections.Generic;
using Syriren.Core.Types;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;

namespace XmppGateway
{
    public class GatewaySite
    {
        public GatewaySite()
        {
            Videos = new List<StoredVideo>();
            Cameras = new RegisterCameraCollection();
            EndedStreams = new List<VideoStreamEndedGetPacket>();
        }

        /// <summary>
        /// The online storage allowed to the site, in bytes.
        /// </summary>
        public long StorageBytes { get; set; }

        public List<StoredVideo> Videos { get; private set; }

        public RegisterCameraCollection Cameras { get; set; }

        public List<VideoStreamEndedGetPacket> EndedStreams { get; private set; }
    }

    public class StoredVideo
    {
        public StoredVideo(string id, long bytes, bool isProtected)
        {
            Id = id;
            Bytes = bytes;
            Protected = isProtected;
        }

        public string Id { get; private set; }

        public long Bytes { get; private set; }

        public bool Protected { get; private set; }
    }
}
