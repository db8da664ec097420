/*
 * Custom marshaler that turns a managed string into a zero-terminated UTF-8 buffer allocated with
 * CoTaskMem, and reads such a buffer back by scanning to its first zero byte. The runtime gets the
 * single shared instance through GetInstance. It calls MarshalManagedToNative before the native
 * call and CleanUpNativeData afterwards to free the buffer. A null string maps to a null pointer
 * and back.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Calbelia.Brarenia.MeldeTo.Util
{
    /// <summary>
    /// Marshals a string as a null-terminated UTF-8 buffer (IMeldeToLog.WriteUtf8).
    /// </summary>
    public class MarshalAsUtf8String : ICustomMarshaler
    {
        private static readonly MarshalAsUtf8String s_instance = new MarshalAsUtf8String();

        public static ICustomMarshaler GetInstance(string cookie)
        {
            return (s_instance);
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            if (managedObj == null)
            {
                return (IntPtr.Zero);
            }
            byte[] bytes = Encoding.UTF8.GetBytes((string)managedObj);
            // One extra byte holds the terminator: "héllo" encodes to 6 bytes, so 7 are allocated
            // and byte 6 is set to zero.
            IntPtr nativeData = Marshal.AllocCoTaskMem(bytes.Length + 1);
            Marshal.Copy(bytes, 0, nativeData, bytes.Length);
            Marshal.WriteByte(nativeData, bytes.Length, 0);
            return (nativeData);
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            if (pNativeData == IntPtr.Zero)
            {
                return (null);
            }
            int length = 0;
            // Requires a zero-terminated buffer, since the length is found by counting bytes up to
            // the first zero.
            while (Marshal.ReadByte(pNativeData, length) != 0)
            {
                length++;
            }
            byte[] bytes = new byte[length];
            Marshal.Copy(pNativeData, bytes, 0, length);
            return (Encoding.UTF8.GetString(bytes));
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            Marshal.FreeCoTaskMem(pNativeData);
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize()
        {
            // -1 tells the runtime that the native data has no fixed size.
            return (-1);
        }
    }
}
