using SyriRen.WindowsMedia.MediaTypes;

namespace SyriRen.WindowsMedia.Common
{
    /// <summary>
    /// An output media type of a Windows Media file with its video or audio format block.
    /// </summary>
    public class WindowsMediaType
    {
        public WindowsMediaType(WM_MEDIA_TYPE mediaType)
        {
            MediaType = mediaType;
        }

        public WindowsMediaType(WM_MEDIA_TYPE mediaType, WMVIDEOINFOHEADER videoInfoHeader)
            : this(mediaType)
        {
            WindowsMediaVideoInfoHeader = videoInfoHeader;
        }

        public WindowsMediaType(WM_MEDIA_TYPE mediaType, WAVEFORMATEX waveFormatEx)
            : this(mediaType)
        {
            WaveFormatEx = waveFormatEx;
        }

        public WM_MEDIA_TYPE MediaType { get; private set; }

        /// <summary>
        /// Set when the format type is WMFORMAT_VideoInfo.
        /// </summary>
        public WMVIDEOINFOHEADER WindowsMediaVideoInfoHeader { get; private set; }

        /// <summary>
        /// Set when the format type is WMFORMAT_WaveFormatEx.
        /// </summary>
        public WAVEFORMATEX WaveFormatEx { get; private set; }
    }
}
