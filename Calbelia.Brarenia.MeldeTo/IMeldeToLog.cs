/*
 * Logging sink for one category, which writes messages either as UTF-16 or as UTF-8 strings.
 */
using System.Runtime.InteropServices;
using Calbelia.Brarenia.MeldeTo.Util;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("7A8672E3-36C3-412c-9993-1D0F475E25B4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToLog
    {
        /// <summary>
        /// PreserveSig returns the native one-byte boolean directly rather than an HRESULT, so
        /// callers can check a level cheaply before building a message.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsCategoryEnabled(LogLevel logLevel);
        void Write(
            LogLevel logLevel,
            [MarshalAs(UnmanagedType.LPWStr)]string message
            );
        /// <summary>
        /// The custom marshaler is named by its full type name as a string, so renaming that class
        /// breaks this call at run time.
        /// </summary>
        void WriteUtf8(
            LogLevel logLevel,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Calbelia.Brarenia.MeldeTo.Util.MarshalAsUtf8String")]string messageUtf8
            );
    }
}
