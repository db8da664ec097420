using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace SyriRen.Interop
{
    /// <summary>
    /// Encrypts and decrypts strings with the Windows Data Protection API (crypt32.dll). The
    /// cipher text is Base64.
    /// </summary>
    public static class DPAPI
    {
        public enum KeyType
        {
            UserKey = 1,
            MachineKey
        }

        private const int CRYPTPROTECT_UI_FORBIDDEN = 0x1;
        private const int CRYPTPROTECT_LOCAL_MACHINE = 0x4;

        [StructLayout(LayoutKind.Sequential)]
        private struct DATA_BLOB
        {
            public int cbData;
            public IntPtr pbData;
        }

        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CryptProtectData(ref DATA_BLOB pDataIn, string szDataDescr, ref DATA_BLOB pOptionalEntropy, IntPtr pvReserved, IntPtr pPromptStruct, int dwFlags, ref DATA_BLOB pDataOut);

        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CryptUnprotectData(ref DATA_BLOB pDataIn, out IntPtr ppszDataDescr, ref DATA_BLOB pOptionalEntropy, IntPtr pvReserved, IntPtr pPromptStruct, int dwFlags, ref DATA_BLOB pDataOut);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        public static string Encrypt(KeyType keyType, string plainText, string entropy, string description)
        {
            DATA_BLOB plain = ToBlob(Encoding.UTF8.GetBytes(plainText ?? String.Empty));
            DATA_BLOB entropyBlob = ToBlob(Encoding.UTF8.GetBytes(entropy ?? String.Empty));
            DATA_BLOB cipher = new DATA_BLOB();
            try
            {
                int flags = CRYPTPROTECT_UI_FORBIDDEN;
                if (keyType == KeyType.MachineKey)
                {
                    flags |= CRYPTPROTECT_LOCAL_MACHINE;
                }
                if (!CryptProtectData(ref plain, description ?? String.Empty, ref entropyBlob, IntPtr.Zero, IntPtr.Zero, flags, ref cipher))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                return Convert.ToBase64String(FromBlob(cipher));
            }
            finally
            {
                Marshal.FreeHGlobal(plain.pbData);
                Marshal.FreeHGlobal(entropyBlob.pbData);
                LocalFree(cipher.pbData);
            }
        }

        public static string Decrypt(string cipherText, string entropy, out string description)
        {
            DATA_BLOB cipher = ToBlob(Convert.FromBase64String(cipherText));
            DATA_BLOB entropyBlob = ToBlob(Encoding.UTF8.GetBytes(entropy ?? String.Empty));
            DATA_BLOB plain = new DATA_BLOB();
            IntPtr descr = IntPtr.Zero;
            try
            {
                if (!CryptUnprotectData(ref cipher, out descr, ref entropyBlob, IntPtr.Zero, IntPtr.Zero, CRYPTPROTECT_UI_FORBIDDEN, ref plain))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                description = Marshal.PtrToStringUni(descr);
                return Encoding.UTF8.GetString(FromBlob(plain));
            }
            finally
            {
                Marshal.FreeHGlobal(cipher.pbData);
                Marshal.FreeHGlobal(entropyBlob.pbData);
                LocalFree(plain.pbData);
                LocalFree(descr);
            }
        }

        private static DATA_BLOB ToBlob(byte[] data)
        {
            DATA_BLOB blob = new DATA_BLOB();
            blob.cbData = data.Length;
            blob.pbData = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
            Marshal.Copy(data, 0, blob.pbData, data.Length);
            return blob;
        }

        private static byte[] FromBlob(DATA_BLOB blob)
        {
            byte[] data = new byte[blob.cbData];
            Marshal.Copy(blob.pbData, data, 0, blob.cbData);
            return data;
        }
    }
}
