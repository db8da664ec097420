using System;
using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.Buffers
{
    /// <summary>
    /// Represents and manages access to a local buffer object for quick transport of highly structured data. 
    /// Use this interface to create samples that a codec uses to read input, write output to, 
    /// or store temporary data while encoding or decoding an stream.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("4F528693-1035-43fe-B428-757561AD3A68")]
    public interface INSSBuffer2 : INSSBuffer
    {
        /// <summary>
        /// COM vtable order: inherited methods are declared again with new so their slots come
        /// first.
        /// </summary>
        new void GetLength(out uint pdwLength);
        /// <summary>
        /// Slot order must match INSSBuffer exactly, or calls reach the wrong method.
        /// </summary>
        new void SetLength([In] uint dwLength);
        /// <summary>
        /// Keeps the slot order of the base interface.
        /// </summary>
        new void GetMaxLength(out uint pdwLength);
        /// <summary>
        /// Keeps the slot order of the base interface.
        /// </summary>
        new void GetBuffer(out IntPtr ppdwBuffer);
        /// <summary>
        /// Keeps the slot order of the base interface.
        /// </summary>
        new void GetBufferAndLength(out IntPtr ppdwBuffer, out uint pdwLength);

        /// <summary>
        /// The out byte is the first byte of a caller buffer of cbProperties bytes.
        /// </summary>
        void GetSampleProperties(
            [In] uint cbProperties,
            out byte pbProperties);
        /// <summary>
        /// The ref byte passes the start of a caller buffer of cbProperties bytes.
        /// </summary>
        void SetSampleProperties(
            [In] uint cbProperties,
            [In] ref byte pbProperties);
    }
}
