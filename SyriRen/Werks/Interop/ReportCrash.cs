using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using SyriRen.Werks.Interop;

namespace SyriRen.Werks.Interop
{
    /// <summary>
    /// Wrapper Class
    /// For ReportCrash.dll
    /// </summary>
    public class ReportCrash
    {
        #region External Methods

        /// <summary>
        /// ExactSpelling means the entry point must be exported under exactly this name. The zero
        /// and null reserved arguments are passed by the wrappers below.
        /// </summary>
        [DllImportAttribute("ReportCrash.dll", SetLastError = false, ExactSpelling = true)]
        private static extern void ReportCrash_Install(Options options, MiniDumpType miniDumpType, UInt32 reservedDWORD, IntPtr reservedPointer);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, ExactSpelling = true)]
        private static extern void ReportCrash_Uninstall();

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, ExactSpelling = true)]
        private static extern bool ReportCrash_GenerateMiniDump(Options options, MiniDumpType miniDumpType, UInt32 reservedDWORD, IntPtr reservedPointer);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, ExactSpelling = true)]
        private static extern int ReportCrash_GenerateReport(Options options, MiniDumpType miniDumpType, UInt32 reservedDWORD, IntPtr reservedPointer);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, ExactSpelling = true)]
        private static extern Options ReportCrash_ChangeGlobalOptions(Options remove, Options add);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, ExactSpelling = true)]
        private static extern MiniDumpType ReportCrash_ChangeGlobalMiniDumpType(MiniDumpType remove, MiniDumpType add);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, ExactSpelling = true)]
        private static extern UInt32 ReportCrash_GetExceptionCount();

        /// <summary>
        /// CharSet.Auto with LPTStr marshals strings as Unicode on Windows NT-family systems, so
        /// the DLL is expected to export the matching wide-character entry points.
        /// </summary>
        [DllImportAttribute("ReportCrash.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private static extern void ReportCrash_SetMiniDumpDirectory([MarshalAs(UnmanagedType.LPTStr)]string directory);

        /// <summary>
        /// Calling with a null buffer and size 0 asks for the required size. The getters below use
        /// this to size the real buffer.
        /// </summary>
        [DllImportAttribute("ReportCrash.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private static extern UInt32 ReportCrash_GetMiniDumpDirectory([MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, UInt32 bufferSize);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private static extern void ReportCrash_SetMiniDumpFileName([MarshalAs(UnmanagedType.LPTStr)]string fileName);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private static extern void ReportCrash_SetMiniDumpFileNamePrefix([MarshalAs(UnmanagedType.LPTStr)]string fileNamePrefix);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private static extern UInt32 ReportCrash_GetMiniDumpFileNamePrefix([MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, UInt32 bufferSize);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private static extern UInt32 ReportCrash_GetLastMiniDumpFileFullPath([MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, UInt32 bufferSize);

        [DllImportAttribute("ReportCrash.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private static extern void ReportCrash_TestCrash(TestTypes crashType);
        #endregion
        #region Types

        /// <summary>
        /// Option flags used to drive the behavious of the Report Crash handler.
        /// </summary>
        [Flags]
        public enum Options : uint
        {
            /// <summary>
            /// Show the standard Windows UI.
            /// </summary>
            WindowsUI = 0x00000000,

            /// <summary>
            /// No UI.
            /// </summary>
            NoUI = 0x00000001,

            /// <summary>
            /// Report an exception to the console.
            /// </summary>
            StdErr = 0x00000002,

            /// <summary>
            /// Mask for user interface flags.
            /// </summary>
            UIMask = 0x0000000F,

            /// <summary>
            /// Write a minidump, the level of detail written is controlled by the 
            /// miniDumpType parameter to ReportCrash_Install.
            /// </summary>
            WriteMiniDump = 0x00000010,

            /// <summary>
            /// Mask for memory dump flags.
            /// </summary>
            WriteMask = 0x00000FF0,

            /// <summary>
            /// Do not send a report anywhere.
            /// </summary>
            SendNone = 0x00000000,

            /// <summary>
            /// Mask for send flags.
            /// </summary>
            SendMask = 0x000F0000,

            /// <summary>
            /// Do not auto-close the crash reporter UI (if it is being displayed).
            /// </summary>
            AutoCloseUINone = 0x00000000,

            /// <summary>
            /// Timeout after 10 seconds.
            /// </summary>
            AutoCloseUI10 = 0x00100000,

            /// <summary>
            /// Timeout after 60 seconds.
            /// </summary>
            AutoCloseUI60 = 0x00200000,

            /// <summary>
            /// Timeout after 300 seconds.
            /// </summary>
            AutoCloseUI300 = 0x00300000,

            /// <summary>
            /// Mask for auto-close flags.
            /// </summary>
            AutoCloseUIMask = 0x00300000,

            /// <summary>
            /// Request that the application should abort after the exception has
            /// been processed (the default).
            /// </summary>
            Abort = 0x00000000,

            /// <summary>
            /// Continue (handle the exception), if possible.
            /// </summary>
            Continue = 0x01000000,

            /// <summary>
            /// Mask for result flags.
            /// </summary>
            ResultMask = 0x03000000
        }

        /// <summary>
        /// Type of debug information that is written when a minidump is generated.
        /// </summary>
        [Flags]
        public enum MiniDumpType : uint
        {
            /// <summary>
            /// Minimal information is written to the minidump.
            /// </summary>
            MiniDumpNormal = 0x00000000,
            // ReSharper disable InconsistentNaming
            /// <summary>
            /// Data sections of all loaded modules are written to the minidump.
            /// </summary>
            MiniDumpWithDataSegs = 0x00000001,

            /// <summary>
            /// Entire memory should be written to the minidump.
            /// </summary>
            MiniDumpWithFullMemory = 0x00000002,

            /// <summary>
            /// Write all handle information that is available from the system 
            /// object manager.
            /// </summary>
            MiniDumpWithHandleData = 0x00000004,

            /// <summary>
            /// Stack and backing store memory should be marked in the minidump.
            /// </summary>
            MiniDumpFilterMemory = 0x00000008,

            /// <summary>
            /// Search for pointers to memory in the minidump.
            /// </summary>
            MiniDumpScanMemory = 0x00000010,

            /// <summary>
            /// Enumerate loaded modules and include unloaded modules which have not 
            /// been unloaded.
            /// </summary>
            MiniDumpWithUnloadedModules = 0x00000020,

            /// <summary>
            /// Pointer references in all the memory that is included are written out.
            /// </summary>
            MiniDumpWithIndirectlyReferencedMemory = 0x00000040,

            /// <summary>
            /// DLL names captured in the working set will be filtered by the sign 
            /// verification or timestamp process.
            /// </summary>
            MiniDumpFilterModulePaths = 0x00000080,

            /// <summary>
            /// The mini-dump will contain a list of each thread's operating system 
            /// environment information.
            /// </summary>
            MiniDumpWithProcessThreadData = 0x00000100,

            /// <summary>
            /// All memory which is private, writable and executable together with 
            /// other memory which is conventionally visible.
            /// </summary>
            MiniDumpWithPrivateReadWriteMemory = 0x00000200,

            /// <summary>
            /// This flag is not defined.
            /// </summary>
            MiniDumpWithoutOptionalData = 0x00000400,

            /// <summary>
            /// Full memory block information is included (from MEMORY_BASIC_INFORMATION).
            /// </summary>
            MiniDumpWithFullMemoryInfo = 0x00000800,

            /// <summary>
            /// Include per-thread information.
            /// </summary>
            MiniDumpWithThreadInfo = 0x00001000,

            /// <summary>
            /// Include all read-only and executable memory.
            /// </summary>
            MiniDumpWithCodeSegs = 0x00002000,

            /// <summary>
            /// This flag is not defined.
            /// </summary>
            MiniDumpWithoutAuxiliaryState = 0x00004000,

            /// <summary>
            /// This flag is not defined.
            /// </summary>
            MiniDumpWithFullAuxiliaryState = 0x00008000
            // ReSharper restore InconsistentNaming
        }

        /// <summary>
        /// Types of crash to generate (for testing).
        /// </summary>
        public enum TestTypes
        {
            /// <summary>
            /// Null pointer dereference.
            /// </summary>
            DereferenceNull = 1,

            /// <summary>
            /// Access violation.
            /// </summary>
            AccessViolation,

            /// <summary>
            /// Pure virtual function call.
            /// </summary>
            CallPureVirtual,

            /// <summary>
            /// Divide by zero.
            /// </summary>
            DivideByZero
        }
        #endregion

        #region Methods

        /// <summary>
        /// Installs the unhandled exception handler. The unhandled exception handler provides level of 
        /// consistency when handling exceptions.
        /// </summary>
        /// <param name="options">The options controlling behaviour of ReportCrash.</param>
        /// <param name="miniDumpType">Type of the mini dump to create (if any).</param>
        public static void Install(Options options, MiniDumpType miniDumpType)
        {
            // The trailing 0 and IntPtr.Zero fill the reserved parameters of the native call.
            ReportCrash_Install(options, miniDumpType, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Uninstalls the unhandled exception handler and restores the previously installed handler. The 
        /// action of ReportCrash_Install can be entirely reversed by 
        /// calling ReportCrash_Uninstall.
        /// </summary>
        public static void Uninstall()
        {
            // Reverses Install, putting back the previously installed handler.
            ReportCrash_Uninstall();
        }

        /// <summary>
        /// Generates a mini dump in the current process.
        /// </summary>
        /// <param name="options">The options controlling behaviour of ReportCrash.</param>
        /// <param name="miniDumpType">Type of the mini dump to create (if any).</param>
        /// <returns>
        ///    <value>true</value>If a minidump is created.<value>false</value>If a minidump is not 
        /// created or no minidump was requested.
        /// </returns>
        public static bool GenerateMiniDump(Options options, MiniDumpType miniDumpType)
        {
            // The native bool is marshalled as a 4-byte Win32 BOOL by default.
            return ReportCrash_GenerateMiniDump(options, miniDumpType, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Generates a crash report. This function carries out the same 
        /// actions as the unhandled exception handler.
        /// </summary>
        /// <param name="options">The options controlling behaviour of ReportCrash.</param>
        /// <param name="miniDumpType">Type of the mini dump to create (if any).</param>
        /// <returns>
        /// The result of the native report call.
        /// </returns>
        public static int GenerateReport(Options options, MiniDumpType miniDumpType)
        {
            return ReportCrash_GenerateReport(options, miniDumpType, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Changes the global options.
        /// </summary>
        /// <param name="remove">Flags to remove from the options.</param>
        /// <param name="add">Flags to add to the options.</param>
        /// <returns>
        /// The updated options.
        /// </returns>
        public static Options ChangeGlobalOptions(Options remove, Options add)
        {
            // Flags in remove are cleared and flags in add are set. The returned value is the
            // resulting set of options.
            return ReportCrash_ChangeGlobalOptions(remove, add);
        }

        /// <summary>
        /// Changes the type of the global mini dump.
        /// </summary>
        /// <param name="remove">The remove.</param>
        /// <param name="add">The add.</param>
        /// <returns>
        /// The update type of mini dump.
        /// </returns>
        public static MiniDumpType ChangeGlobalMiniDumpType(MiniDumpType remove, MiniDumpType add)
        {
            return ReportCrash_ChangeGlobalMiniDumpType(remove, add);
        }

        /// <summary>
        /// Gets the exception count.
        /// </summary>
        /// <value>The exception count.</value>
        /// <returns>
        /// The number of exceptions raised since Install was called.
        /// </returns>
        public static UInt32 GetExceptionCount()
        {
            return ReportCrash_GetExceptionCount();
        }

        /// <summary>
        /// Sets the mini dump directory.
        /// </summary>
        /// <param name="directory">The directory.</param>
        public static void SetMiniDumpDirectory(String directory)
        {
            ReportCrash_SetMiniDumpDirectory(directory);
        }

        /// <summary>
        /// Gets the mini dump directory.
        /// </summary>
        /// <returns>
        /// The current mini-dump directory.
        /// </returns>
        public static String GetMiniDumpDirectory()
        {
            // The first call, with a null buffer and size 0, only returns the size needed for the
            // string.
            UInt32 size = ReportCrash_GetMiniDumpDirectory(null, 0);

            // The capacity comes from the size reported above. The size passed on the second call
            // tells the native side how much room the buffer has.
            StringBuilder path = new StringBuilder((int)size);
            ReportCrash_GetMiniDumpDirectory(path, size);
            return path.ToString();
        }

        /// <summary>
        /// Sets the name of the mini dump file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <remarks>
        /// <para>The path should only contain characters that are valid in a file 
        /// name. This function will not check the file name prefix, and if it contains 
        /// invalid characters file writes will fail.</para>
        /// <para>If this function is used to set the mini-dump file name it will replace the normally 
        /// generated mini-dump file name.</para>
        /// </remarks>
        public static void SetMiniDumpFileName(String fileName)
        {
            ReportCrash_SetMiniDumpFileName(fileName);
        }

        /// <summary>
        /// Sets the mini dump file name prefix.
        /// </summary>
        /// <param name="fileNamePrefix">The file name prefix.</param>
        public static void SetMiniDumpFileNamePrefix(String fileNamePrefix)
        {
            ReportCrash_SetMiniDumpFileNamePrefix(fileNamePrefix);
        }

        /// <summary>
        /// Gets the mini dump file name prefix.
        /// </summary>
        /// <returns>
        /// The current mini-dump file name prefix.
        /// </returns>
        public static String GetMiniDumpFileNamePrefix()
        {
            // Same two-call pattern as GetMiniDumpDirectory: ask for the size first, then fill a
            // buffer of that capacity.
            UInt32 size = ReportCrash_GetMiniDumpFileNamePrefix(null, 0);

            StringBuilder prefix = new StringBuilder((int)size);
            ReportCrash_GetMiniDumpFileNamePrefix(prefix, size);
            return prefix.ToString();
        }

        /// <summary>
        /// Gets the last mini dump file.
        /// </summary>
        /// <returns>
        /// The last mini dump file created or requested.
        /// </returns>
        public static String GetLastMiniDumpFileFullPath()
        {
            // Same two-call size query as the other getters.
            UInt32 size = ReportCrash_GetLastMiniDumpFileFullPath(null, 0);

            StringBuilder fullPath = new StringBuilder((int)size);
            ReportCrash_GetLastMiniDumpFileFullPath(fullPath, size);
            return fullPath.ToString();
        }

        /// <summary>
        /// Generates a crash.
        /// </summary>
        /// <param name="crashType">Type of the crash.</param>
        /// <remarks>
        /// <para>This method is provided for testing purposes.</para>
        /// </remarks>
        public static void TestCrash(TestTypes crashType)
        {
            // Deliberately raises a native fault of the chosen kind, so this call is expected not
            // to return normally.
            ReportCrash_TestCrash(crashType);
        }
        #endregion
    }
}
