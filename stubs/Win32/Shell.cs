// Stand-in for shlwapi.dll (byte-size text) and shell32.dll (file operations done with System.IO, the delete
// confirmation asked with a message box).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Win32StandIn
{
    public static class Shell
    {
        private const uint FO_MOVE = 1, FO_DELETE = 3;
        private const ushort FOF_NOCONFIRMATION = 0x10;
        private const int ERROR_CANCELLED = 1223;
        private static readonly string[] Units = { "KB", "MB", "GB", "TB", "PB", "EB" };

        [StructLayout(LayoutKind.Sequential)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public IntPtr pFrom;
            public IntPtr pTo;
            public ushort fFlags;
            public int fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public IntPtr lpszProgressTitle;
        }

        /// <summary>
        /// "532 bytes", "1.30 KB", "22.9 KB", "0.99 MB": three significant digits, truncated.
        /// </summary>
        public static IntPtr StrFormatByteSizeW(long size, IntPtr buffer, int length)
        {
            string text;
            if (size < 1024)
            {
                text = size.ToString(CultureInfo.CurrentCulture) + " bytes";
            }
            else
            {
                int unit = 0;
                decimal divisor = 1024;
                while (unit < Units.Length - 1 && size >= 1000 * divisor)
                {
                    divisor *= 1024;
                    unit++;
                }
                decimal value = size / divisor;
                int digits = value < 10 ? 2 : value < 100 ? 1 : 0;
                decimal scale = digits == 2 ? 100 : digits == 1 ? 10 : 1;
                text = (decimal.Floor(value * scale) / scale).ToString("F" + digits, CultureInfo.CurrentCulture) + " " + Units[unit];
            }
            text = text.Substring(0, Math.Min(text.Length, Math.Max(0, length - 1))) + '\0';
            Marshal.Copy(text.ToCharArray(), 0, buffer, text.Length);
            return buffer;
        }

        private static IEnumerable<string> Paths(IntPtr list)
        {
            for (string path; list != IntPtr.Zero && (path = Marshal.PtrToStringUni(list)).Length > 0; list += (path.Length + 1) * 2)
            {
                yield return path.Replace('\\', '/');
            }
        }

        private static IEnumerable<string> Expand(string path)
        {
            string name = Path.GetFileName(path);
            return name.IndexOfAny(new[] { '*', '?' }) < 0 ? new[] { path } : Directory.GetFileSystemEntries(Path.GetDirectoryName(path), name);
        }

        public static int SHFileOperationW(IntPtr fileOp)
        {
            SHFILEOPSTRUCT op = (SHFILEOPSTRUCT)Marshal.PtrToStructure(fileOp, typeof(SHFILEOPSTRUCT));
            // Only move and delete are carried out, and FO_COPY and FO_RENAME are not.
            if (op.wFunc != FO_MOVE && op.wFunc != FO_DELETE)
            {
                return Native.Fail(87);
            }
            int result = 0;
            bool aborted = false;
            try
            {
                List<string> from = Paths(op.pFrom).SelectMany(Expand).ToList();
                // Deletion is always permanent: FOF_ALLOWUNDO and every flag but
                // FOF_NOCONFIRMATION are ignored, so nothing goes to the Recycle Bin and no
                // progress is shown.
                if (op.wFunc == FO_DELETE && (op.fFlags & FOF_NOCONFIRMATION) == 0)
                {
                    string what = from.Count == 1 ? "'" + Path.GetFileName(from[0]) + "'" : from.Count + " items";
                    aborted = MessageBox.Show(Native.ControlOf(op.hwnd), "Are you sure you want to permanently delete " + what + "?", "Delete",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes;
                }
                string to = Paths(op.pTo).FirstOrDefault();
                foreach (string path in aborted ? new List<string>() : from)
                {
                    if (op.wFunc == FO_DELETE)
                    {
                        Delete(path);
                    }
                    else
                    {
                        Directory.CreateDirectory(to);
                        MoveInto(path, to);
                    }
                }
            }
            catch (Exception e)
            {
                result = e is UnauthorizedAccessException ? 5 : e is FileNotFoundException || e is DirectoryNotFoundException ? 2 : 1;
            }
            Marshal.WriteInt32(fileOp, (int)Marshal.OffsetOf(typeof(SHFILEOPSTRUCT), "fAnyOperationsAborted"), Native.Bool(aborted));
            return aborted ? ERROR_CANCELLED : result;
        }

        private static void Delete(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
            else
            {
                throw new FileNotFoundException(path);
            }
        }

        /// <summary>
        /// Moves a file or directory into a directory; a directory already there takes the contents.
        /// </summary>
        private static void MoveInto(string path, string directory)
        {
            string target = Path.Combine(directory, Path.GetFileName(path));
            if (Directory.Exists(path) && Directory.Exists(target))
            {
                foreach (string entry in Directory.GetFileSystemEntries(path))
                {
                    MoveInto(entry, target);
                }
                Directory.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                Directory.Move(path, target);
            }
            else
            {
                // A file already at the target is replaced without asking, where Windows asks
                // unless FOF_NOCONFIRMATION is set.
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
                File.Move(path, target);
            }
        }
    }
}
