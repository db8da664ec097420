using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.MediaTypes
{
    /// <summary>
    /// Format block of a WMFORMAT_WaveFormatEx media type (packed, 18 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WAVEFORMATEX
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;
    }
}
