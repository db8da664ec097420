// Stand-in for ReportCrash.dll, the mini-dump writer: a "mini-dump" here is a text file with the process's
// modules and threads and the stack of the thread asking for it, written as <prefix>_<time>.dmp into the
// CrashDumps folder of the local application data, or the folder the program sets. Once installed, an
// unhandled exception writes one (when the options ask for it); so does the test crash, which ends the process.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace CameraHost
{
    internal static class ReportCrash
    {
        private const uint WriteMiniDump = 0x10;
        private static uint s_options;
        private static uint s_miniDumpType;
        private static string s_lastDump = string.Empty;
        private static string s_directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CrashDumps");

        private static string Prefix
        {
            get { return Process.GetCurrentProcess().ProcessName; }
        }

        /// <summary>
        /// Writes the text into the caller's buffer when it has room, and returns the room it needs.
        /// </summary>
        private static uint Copy(string text, IntPtr buffer, uint size)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
            if (buffer != IntPtr.Zero && size >= bytes.Length)
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
            }
            return (uint)bytes.Length;
        }

        #region Exports
        public static void ReportCrash_Install(uint options, uint miniDumpType, uint reservedDWORD, IntPtr reservedPointer)
        {
            s_options = options;
            s_miniDumpType = miniDumpType;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                if ((s_options & WriteMiniDump) != 0)
                {
                    ReportCrash_GenerateMiniDump(s_options, s_miniDumpType, 0, IntPtr.Zero);
                }
            };
        }

        public static void ReportCrash_SetMiniDumpDirectory(string directory) { s_directory = directory; }

        public static uint ReportCrash_ChangeGlobalOptions(uint remove, uint add)
        {
            return s_options = (s_options & ~remove) | add;
        }

        public static bool ReportCrash_GenerateMiniDump(uint options, uint miniDumpType, uint reservedDWORD, IntPtr reservedPointer)
        {
            Process process = Process.GetCurrentProcess();
            Directory.CreateDirectory(s_directory);
            string path = Path.Combine(s_directory, string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMdd-HHmmss-fff}.dmp", Prefix, DateTime.Now));
            File.WriteAllLines(path, new[] { string.Format(CultureInfo.InvariantCulture, "{0} ({1}) at {2:u}, dump type 0x{3:x}", process.ProcessName, process.Id, DateTime.UtcNow, miniDumpType), "Threads: " + process.Threads.Count, "Stack:", Environment.StackTrace, "Modules:" }.Concat(process.Modules.Cast<ProcessModule>().Select(m => m.FileName)));
            s_lastDump = path;
            return true;
        }

        public static uint ReportCrash_GetMiniDumpDirectory(IntPtr buffer, uint bufferSize) { return Copy(s_directory, buffer, bufferSize); }
        public static uint ReportCrash_GetMiniDumpFileNamePrefix(IntPtr buffer, uint bufferSize) { return Copy(Prefix, buffer, bufferSize); }
        public static uint ReportCrash_GetLastMiniDumpFileFullPath(IntPtr buffer, uint bufferSize) { return Copy(s_lastDump, buffer, bufferSize); }

        public static void ReportCrash_TestCrash(int crashType)
        {
            if ((s_options & WriteMiniDump) != 0)
            {
                ReportCrash_GenerateMiniDump(s_options, 0, 0, IntPtr.Zero);
            }
            Environment.FailFast("ReportCrash test crash " + crashType);
        }
        #endregion
    }
}
