using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace SyriRen.Interop
{
    /// <summary>
    /// User Account Control state of the running process.
    /// </summary>
    public static class UAC
    {
        public enum TOKEN_ELEVATION_TYPE
        {
            TokenElevationTypeDefault = 1,
            TokenElevationTypeFull = 2,
            TokenElevationTypeLimited = 3
        }

        private const uint TOKEN_QUERY = 0x0008;
        private const int TokenElevationType = 18;

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, out TOKEN_ELEVATION_TYPE tokenInformation, int tokenInformationLength, out int returnLength);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// True on Windows Vista and later, where UAC exists.
        /// </summary>
        public static bool IsVistaOrLater
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
        }

        /// <summary>
        /// True when the process runs with administrator rights.
        /// </summary>
        public static bool IsElevated()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// True when the user could start the process elevated (a split UAC token).
        /// </summary>
        public static bool CanElevate()
        {
            return GetElevationType() == TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited;
        }

        public static TOKEN_ELEVATION_TYPE GetElevationType()
        {
            TOKEN_ELEVATION_TYPE type = TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault;
            IntPtr token;
            if (IsVistaOrLater && OpenProcessToken(GetCurrentProcess(), TOKEN_QUERY, out token))
            {
                int length;
                if (!GetTokenInformation(token, TokenElevationType, out type, sizeof(int), out length))
                {
                    type = TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault;
                }
                CloseHandle(token);
            }
            return type;
        }
    }
}
