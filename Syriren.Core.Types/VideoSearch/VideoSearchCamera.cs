/*
 * Per-camera result of a video search: the same details as IRegisterCamera (without implementing
 * it), video counts and sizes, and a result list.
 */
using System;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// A searchable camera: its details, how much video it has and its latest videos.
    /// </summary>
    public class VideoSearchCamera
    {
        /// <summary>
        /// Created with the camera and exposed read-only, so results are added to this list rather
        /// than replacing it.
        /// </summary>
        private readonly VideoSearchResultItemCollection m_requestedVideos = new VideoSearchResultItemCollection();

        public VideoSearchCamera(MacAddress mac)
        {
            Mac = mac;
        }

        public MacAddress Mac { get; set; }

        public string Name { get; set; }

        public int ProductId { get; set; }

        public string Firmware { get; set; }

        public bool Online { get; set; }

        public Guid SiteGuid { get; set; }

        public long VideoCount { get; set; }

        public long VideoBytesTotal { get; set; }

        public long VideoBytesProtected { get; set; }

        public VideoSearchResultItemCollection RequestedVideos
        {
            get { return m_requestedVideos; }
        }
    }
}
