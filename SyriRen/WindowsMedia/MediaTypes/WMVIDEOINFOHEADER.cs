using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.MediaTypes
{
    /// <summary>
    /// Format block of a WMFORMAT_VideoInfo media type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class WMVIDEOINFOHEADER
    {
        public RECT rcSource;
        public RECT rcTarget;
        public uint dwBitRate;
        public uint dwBitErrorRate;
        public long AvgTimePerFrame;
        public BITMAPINFOHEADER bmiHeader;
    }
}
