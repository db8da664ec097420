using System;
using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.Readers
{
    /// <summary>
    /// Media properties of a reader output.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("96406BD7-2B2B-11d3-B36B-00C04F6108FF")]
    public interface IWMOutputMediaProps
    {
        /// <summary>
        /// Skips IWMMediaProps.GetType.
        /// </summary>
        void _VtblGap1_1();

        /// <summary>
        /// With a zero pointer, only the size of the WM_MEDIA_TYPE and its format block is returned.
        /// </summary>
        void GetMediaType([In] IntPtr pType, [In, Out] ref uint pcbType);
    }
}
