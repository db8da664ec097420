/*
 * Windows Media INSSBuffer COM interface. It gives the used and maximum length of a native buffer,
 * plus a raw pointer to its bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.Buffers
{
    /// <summary>
    /// Represents and manages access to a local buffer object.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("E1CD3524-03D7-11d2-9EED-006097D2D7CF")]
    public interface INSSBuffer
    {
        /// <summary>
        /// The declaration order sets the vtable slots, so keep it.
        /// </summary>
        void GetLength(out uint pdwLength);
        void SetLength([In] uint dwLength);
        void GetMaxLength(out uint pdwLength);
        void GetBuffer(out IntPtr ppdwBuffer);
        void GetBufferAndLength(out IntPtr ppdwBuffer, out uint pdwLength);
    }
}
