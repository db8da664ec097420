// Stand-in for advapi32.dll (the process token reports a standard user: no split UAC token) and crypt32.dll
// (data protection: AES-256 and HMAC-SHA256 under a key kept in the user's config directory on this machine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Win32StandIn
{
    public static class Security
    {
        private const int TokenElevationType = 18, TokenElevationTypeDefault = 1;
        private const int ERROR_INVALID_HANDLE = 6, ERROR_INVALID_DATA = 13, ERROR_INVALID_PARAMETER = 87, ERROR_INSUFFICIENT_BUFFER = 122;

        private static readonly HashSet<IntPtr> Tokens = new HashSet<IntPtr>();
        private static int s_nextToken = 0x20000;

        [DllImport("libc")]
        private static extern int chmod(string path, int mode);

        /// <summary>
        /// process and access are ignored and the call always succeeds, with a handle known only to
        /// this class.
        /// </summary>
        public static int OpenProcessToken(IntPtr process, uint access, IntPtr token)
        {
            IntPtr handle = new IntPtr(Interlocked.Increment(ref s_nextToken));
            lock (Tokens)
            {
                Tokens.Add(handle);
            }
            Marshal.WriteIntPtr(token, handle);
            return 1;
        }

        internal static bool CloseToken(IntPtr token)
        {
            lock (Tokens)
            {
                return Tokens.Remove(token);
            }
        }

        public static int GetTokenInformation(IntPtr token, int infoClass, IntPtr info, int length, IntPtr returnLength)
        {
            lock (Tokens)
            {
                if (!Tokens.Contains(token))
                {
                    return Native.Fail(ERROR_INVALID_HANDLE);
                }
            }
            // Only TokenElevationType is answered, always as TokenElevationTypeDefault, where
            // Windows answers many classes and reports the real elevation type.
            if (infoClass != TokenElevationType)
            {
                return Native.Fail(ERROR_INVALID_PARAMETER);
            }
            Marshal.WriteInt32(returnLength, 4);
            if (length < 4)
            {
                return Native.Fail(ERROR_INSUFFICIENT_BUFFER);
            }
            Marshal.WriteInt32(info, TokenElevationTypeDefault);
            return 1;
        }

        /// <summary>
        /// Out: IV, AES-CBC of (description length, description, data), HMAC of both. The keys come
        /// from the machine key and the optional entropy.
        /// </summary>
        public static int CryptProtectData(IntPtr dataIn, IntPtr description, IntPtr entropy, IntPtr reserved, IntPtr prompt, int flags, IntPtr dataOut)
        {
            // prompt, flags and reserved are ignored, and the blob format is this class's own, so
            // Windows cannot unprotect it and this stub cannot read a Windows blob.
            byte[] text = Encoding.Unicode.GetBytes(description != IntPtr.Zero ? Marshal.PtrToStringUni(description) : string.Empty);
            byte[] plain = BitConverter.GetBytes(text.Length).Concat(text).Concat(Blob(dataIn)).ToArray();
            using (Aes aes = Aes.Create())
            using (HMACSHA256 mac = new HMACSHA256(Key("mac", entropy)))
            {
                aes.Key = Key("aes", entropy);
                byte[] cipher = aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                SetBlob(dataOut, cipher.Concat(mac.ComputeHash(cipher)).ToArray());
            }
            return 1;
        }

        public static int CryptUnprotectData(IntPtr dataIn, IntPtr description, IntPtr entropy, IntPtr reserved, IntPtr prompt, int flags, IntPtr dataOut)
        {
            byte[] blob = Blob(dataIn);
            if (blob.Length < 16 + 16 + 32)
            {
                return Native.Fail(ERROR_INVALID_DATA);
            }
            byte[] cipher = blob.Take(blob.Length - 32).ToArray();
            byte[] plain;
            using (Aes aes = Aes.Create())
            using (HMACSHA256 mac = new HMACSHA256(Key("mac", entropy)))
            {
                if (!mac.ComputeHash(cipher).SequenceEqual(blob.Skip(cipher.Length)))
                {
                    return Native.Fail(ERROR_INVALID_DATA);
                }
                aes.Key = Key("aes", entropy);
                aes.IV = cipher.Take(16).ToArray();
                plain = aes.CreateDecryptor().TransformFinalBlock(cipher, 16, cipher.Length - 16);
            }
            int textLength = BitConverter.ToInt32(plain, 0);
            if (description != IntPtr.Zero)
            {
                Marshal.WriteIntPtr(description, Marshal.StringToHGlobalUni(Encoding.Unicode.GetString(plain, 4, textLength)));
            }
            SetBlob(dataOut, plain.Skip(4 + textLength).ToArray());
            return 1;
        }

        /// <summary>
        /// DATA_BLOB: the byte count, then a pointer to the bytes.
        /// </summary>
        private static byte[] Blob(IntPtr blob)
        {
            byte[] data = new byte[blob != IntPtr.Zero ? Marshal.ReadInt32(blob) : 0];
            if (data.Length > 0)
            {
                Marshal.Copy(Marshal.ReadIntPtr(blob, IntPtr.Size), data, 0, data.Length);
            }
            return data;
        }

        private static void SetBlob(IntPtr blob, byte[] data)
        {
            IntPtr memory = Marshal.AllocHGlobal(Math.Max(1, data.Length));
            Marshal.Copy(data, 0, memory, data.Length);
            Marshal.WriteInt32(blob, data.Length);
            Marshal.WriteIntPtr(blob, IntPtr.Size, memory);
        }

        private static byte[] Key(string use, IntPtr entropy)
        {
            using (HMACSHA256 hmac = new HMACSHA256(MachineKey()))
            {
                return hmac.ComputeHash(Encoding.ASCII.GetBytes(use + "\0").Concat(Blob(entropy)).ToArray());
            }
        }

        /// <summary>
        /// 32 random bytes made on first use, readable by the user alone.
        /// </summary>
        private static byte[] MachineKey()
        {
            // The key is a file under the user's application data folder, where Windows derives
            // data protection keys from the user's logon secrets.
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Win32StandIn");
            string path = Path.Combine(directory, "dpapi.key");
            lock (Tokens)
            {
                if (!File.Exists(path))
                {
                    byte[] key = new byte[32];
                    using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(key);
                    }
                    Directory.CreateDirectory(directory);
                    File.WriteAllBytes(path, new byte[0]);
                    chmod(path, 0x180);
                    File.WriteAllBytes(path, key);
                }
                return File.ReadAllBytes(path);
            }
        }
    }
}
