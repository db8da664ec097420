using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SyriRen.Interop
{
    /// <summary>
    /// The shell32.dll file operations the program calls.
    /// </summary>
    public static class Shell32
    {
        public enum FileOpFunction : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004
        }

        [Flags]
        public enum FileOpFlags : ushort
        {
            FOF_NOCONFIRMATION = 0x0010,
            FOF_NOCONFIRMMKDIR = 0x0200
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FileOpFunction wFunc;
            public string pFrom;
            public string pTo;
            public FileOpFlags fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// Deletes the directories, the shell asking the user to confirm.
        /// </summary>
        public static int DeleteDirectoriesPromptUser(List<string> directories, IWin32Window owner, out bool userAborted)
        {
            return Run(FileOpFunction.FO_DELETE, directories, null, 0, owner, out userAborted);
        }

        /// <summary>
        /// Deletes the directories without asking.
        /// </summary>
        public static int DeleteDirectoriesNoPrompt(List<string> directories, IWin32Window owner, out bool userAborted)
        {
            return Run(FileOpFunction.FO_DELETE, directories, null, FileOpFlags.FOF_NOCONFIRMATION, owner, out userAborted);
        }

        /// <summary>
        /// Moves everything in <paramref name="fromDirectory"/> into <paramref name="toDirectory"/>.
        /// </summary>
        public static int MoveAllSubdirectoriesAndFiles(string fromDirectory, string toDirectory, FileOpFlags flags, IWin32Window owner, out bool userAborted)
        {
            return Run(FileOpFunction.FO_MOVE, new List<string>() { Path.Combine(fromDirectory, "*") }, toDirectory, flags, owner, out userAborted);
        }

        private static int Run(FileOpFunction function, List<string> from, string to, FileOpFlags flags, IWin32Window owner, out bool userAborted)
        {
            // Both path lists are double-null terminated.
            StringBuilder sb = new StringBuilder();
            foreach (string path in from)
            {
                sb.Append(path).Append('\0');
            }
            sb.Append('\0');

            SHFILEOPSTRUCT op = new SHFILEOPSTRUCT();
            op.hwnd = (owner != null) ? owner.Handle : IntPtr.Zero;
            op.wFunc = function;
            op.pFrom = sb.ToString();
            op.pTo = (to != null) ? to + '\0' + '\0' : null;
            op.fFlags = flags;
            int result = SHFileOperation(ref op);
            userAborted = op.fAnyOperationsAborted;
            return result;
        }
    }
}
