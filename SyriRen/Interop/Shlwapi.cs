using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SyriRen.Interop
{
    /// <summary>
    /// The shlwapi.dll functions the program calls.
    /// </summary>
    public static class Shlwapi
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrFormatByteSizeW")]
        private static extern IntPtr StrFormatByteSize(long qdw, StringBuilder pszBuf, int cchBuf);

        /// <summary>
        /// Formats a byte count the way the shell does, e.g. "3.61 MB".
        /// </summary>
        public static string StrFormatByteSize(long byteCount)
        {
            StringBuilder sb = new StringBuilder(32);
            StrFormatByteSize(byteCount, sb, sb.Capacity);
            return sb.ToString();
        }
    }
}
