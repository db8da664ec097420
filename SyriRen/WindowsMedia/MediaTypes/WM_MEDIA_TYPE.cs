using System;
using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.MediaTypes
{
    /// <summary>
    /// Media type of a stream or output; pbFormat points to cbFormat bytes of the format block
    /// named by formattype.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class WM_MEDIA_TYPE
    {
        public Guid majortype;
        public Guid subtype;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bFixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bTemporalCompression;
        public uint lSampleSize;
        public Guid formattype;
        public IntPtr pUnk;
        public uint cbFormat;
        public IntPtr pbFormat;
    }
}
