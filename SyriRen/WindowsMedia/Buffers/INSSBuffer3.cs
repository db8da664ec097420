using System;
using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.Buffers
{
    /// <summary>
    /// Represents and manages access to a local buffer object for quick transport of highly structured data. 
    /// This interface supports user-specified buffer properties.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),Guid("C87CEAAF-75BE-4bc4-84EB-AC2798507672")]
    public interface INSSBuffer3 : INSSBuffer2
    {
        /// <summary>
        /// Every method of INSSBuffer and INSSBuffer2 is declared again in order so the vtable
        /// slots line up.
        /// </summary>
        new void GetLength(out uint pdwLength);
        /// <summary>
        /// Keeps the inherited slot order.
        /// </summary>
        new void SetLength([In] uint dwLength);
        /// <summary>
        /// Keeps the inherited slot order.
        /// </summary>
        new void GetMaxLength(out uint pdwLength);
        /// <summary>
        /// Keeps the inherited slot order.
        /// </summary>
        new void GetBuffer(out IntPtr ppdwBuffer);
        /// <summary>
        /// Keeps the inherited slot order.
        /// </summary>
        new void GetBufferAndLength(out IntPtr ppdwBuffer, out uint pdwLength);

        /// <summary>
        /// Keeps the INSSBuffer2 slot order; reordering these breaks the COM calls.
        /// </summary>
        new void GetSampleProperties(
            [In] uint cbProperties,
            out byte pbProperties);
        /// <summary>
        /// Keeps the INSSBuffer2 slot order.
        /// </summary>
        new void SetSampleProperties(
            [In] uint cbProperties,
            [In] ref byte pbProperties);

        /// <summary>
        /// The property is named by a GUID; the size gives the bytes at the pointer.
        /// </summary>
        void SetProperty(
            [In] Guid guidBufferProperty,
            [In] IntPtr pvBufferProperty,
            [In] uint dwBufferPropertySize);
        /// <summary>
        /// The size is in and out: it gives the buffer size going in and the bytes written coming
        /// out.
        /// </summary>
        void GetProperty(
            [In] Guid guidBufferProperty,
            IntPtr pvBufferProperty,
            [In, Out] ref uint pdwBufferPropertySize);
    }
}
