// Stand-in for kernel32.dll: file finds, module and debugger queries answered from the file system and /proc,
// and the handle and memory calls the program pairs with them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;
using System.Threading;

namespace Win32StandIn
{
    public static class Kernel32
    {
        private const int ERROR_FILE_NOT_FOUND = 2, ERROR_PATH_NOT_FOUND = 3, ERROR_INVALID_HANDLE = 6, ERROR_NO_MORE_FILES = 18, ERROR_MOD_NOT_FOUND = 126;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WIN32_FIND_DATA
        {
            public int dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public int nFileSizeHigh;
            public int nFileSizeLow;
            public int dwReserved0;
            public int dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        private static readonly Dictionary<IntPtr, IEnumerator<string>> Finds = new Dictionary<IntPtr, IEnumerator<string>>();
        private static int s_nextFind = 0x30000;

        public static IntPtr FindFirstFileW(IntPtr fileName, IntPtr findData)
        {
            return Find(Marshal.PtrToStringUni(fileName), false, findData);
        }

        public static IntPtr FindFirstFileExW(IntPtr fileName, int infoLevel, IntPtr findData, int searchOp, IntPtr searchFilter, int flags)
        {
            // infoLevel, searchFilter and flags are ignored, and searchOp 1 filters strictly to
            // directories, where Windows may ignore that limit.
            return Find(Marshal.PtrToStringUni(fileName), searchOp == 1, findData);
        }

        private static IntPtr Find(string fileName, bool directoriesOnly, IntPtr findData)
        {
            string path = fileName.Replace('\\', '/');
            string directory = Path.GetDirectoryName(path), pattern = Path.GetFileName(path);
            if (string.IsNullOrEmpty(directory))
            {
                directory = ".";
            }
            if (!Directory.Exists(directory))
            {
                Native.Fail(ERROR_PATH_NOT_FOUND);
                return INVALID_HANDLE_VALUE;
            }
            IEnumerable<string> entries;
            if (pattern.IndexOfAny(new[] { '*', '?' }) < 0)
            {
                entries = File.Exists(path) || Directory.Exists(path) ? new[] { path } : new string[0];
            }
            else
            {
                entries = Directory.EnumerateFileSystemEntries(directory, pattern);
                if (pattern == "*" || pattern == "*.*")
                {
                    entries = new[] { Path.Combine(directory, "."), Path.Combine(directory, "..") }.Concat(entries);
                }
            }
            IEnumerator<string> found = (directoriesOnly ? entries.Where(Directory.Exists) : entries).GetEnumerator();
            if (!found.MoveNext())
            {
                Native.Fail(ERROR_FILE_NOT_FOUND);
                return INVALID_HANDLE_VALUE;
            }
            Fill(found.Current, findData);
            IntPtr handle = new IntPtr(Interlocked.Increment(ref s_nextFind));
            lock (Finds)
            {
                Finds[handle] = found;
            }
            return handle;
        }

        private static void Fill(string path, IntPtr findData)
        {
            FileSystemInfo info = Directory.Exists(path) ? (FileSystemInfo)new DirectoryInfo(path) : new FileInfo(path);
            long size = info is FileInfo ? ((FileInfo)info).Length : 0;
            // The short name is always empty and dwReserved0 always zero, where Windows fills in
            // the 8.3 name where one exists and a reparse tag for reparse points.
            WIN32_FIND_DATA data = new WIN32_FIND_DATA
            {
                dwFileAttributes = (int)info.Attributes,
                ftCreationTime = FileTime(info.CreationTimeUtc),
                ftLastAccessTime = FileTime(info.LastAccessTimeUtc),
                ftLastWriteTime = FileTime(info.LastWriteTimeUtc),
                nFileSizeHigh = (int)(size >> 32),
                nFileSizeLow = (int)size,
                cFileName = Path.GetFileName(path),
                cAlternateFileName = string.Empty
            };
            Marshal.StructureToPtr(data, findData, false);
        }

        private static FILETIME FileTime(DateTime time)
        {
            long value = time.ToFileTimeUtc();
            return new FILETIME { dwLowDateTime = (int)value, dwHighDateTime = (int)(value >> 32) };
        }

        public static int FindNextFileW(IntPtr findFile, IntPtr findData)
        {
            IEnumerator<string> found;
            lock (Finds)
            {
                if (!Finds.TryGetValue(findFile, out found))
                {
                    return Native.Fail(ERROR_INVALID_HANDLE);
                }
            }
            if (!found.MoveNext())
            {
                return Native.Fail(ERROR_NO_MORE_FILES);
            }
            Fill(found.Current, findData);
            return 1;
        }

        public static int FindClose(IntPtr findFile)
        {
            lock (Finds)
            {
                return Finds.Remove(findFile) ? 1 : Native.Fail(ERROR_INVALID_HANDLE);
            }
        }

        /// <summary>
        /// The address a module (a native library or an assembly file) is mapped at in this process,
        /// from /proc/self/maps; the first mapped file for a null name.
        /// </summary>
        public static IntPtr GetModuleHandleW(IntPtr moduleName)
        {
            string module = moduleName != IntPtr.Zero ? Path.GetFileName(Marshal.PtrToStringUni(moduleName).Replace('\\', '/')) : null;
            if (module != null && Path.GetExtension(module).Length == 0)
            {
                module += ".dll";
            }
            // Only file names are compared, so a path matches any mapping of that name, and a null
            // name takes the first file-backed mapping.
            foreach (string line in File.ReadLines("/proc/self/maps"))
            {
                int slash = line.IndexOf('/');
                if (slash > 0 && (module == null || string.Equals(Path.GetFileName(line.Substring(slash)), module, StringComparison.OrdinalIgnoreCase)))
                {
                    return new IntPtr(Convert.ToInt64(line.Substring(0, line.IndexOf('-')), 16));
                }
            }
            Native.Fail(ERROR_MOD_NOT_FOUND);
            return IntPtr.Zero;
        }

        public static int IsDebuggerPresent()
        {
            string tracer = File.ReadLines("/proc/self/status").FirstOrDefault(line => line.StartsWith("TracerPid:", StringComparison.Ordinal));
            // Any tracer, such as strace, counts as a debugger here, where Windows reports only an
            // attached user-mode debugger.
            return Native.Bool(tracer != null && tracer.Substring(10).Trim() != "0");
        }

        public static IntPtr GetCurrentProcess()
        {
            return new IntPtr(-1);
        }

        public static int CloseHandle(IntPtr handle)
        {
            // Only token handles from Security can be closed, and any other handle fails with
            // ERROR_INVALID_HANDLE, unlike Windows.
            return Security.CloseToken(handle) ? 1 : Native.Fail(ERROR_INVALID_HANDLE);
        }

        public static IntPtr LocalFree(IntPtr memory)
        {
            if (memory != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(memory);
            }
            return IntPtr.Zero;
        }
    }
}
