using System;

namespace SyriRen.WindowsMedia.MediaTypes
{
    /// <summary>
    /// Format type GUIDs of WM_MEDIA_TYPE.formattype.
    /// </summary>
    public static class MediaTypes
    {
        public static readonly Guid WMFORMAT_VideoInfo = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");
        public static readonly Guid WMFORMAT_WaveFormatEx = new Guid("05589F81-C356-11CE-BF01-00AA0055595A");
    }
}
