// Stand-in for the Windows DLLs: what the user32, gdi32, kernel32, shell and security parts share.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Win32StandIn
{
    internal static class Native
    {
        private static readonly Type XplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");

        /// <summary>
        /// Sets the value Marshal.GetLastWin32Error reads once the call returns.
        /// </summary>
        [DllImport("Win32StandIn")]
        internal static extern void W32SetLastError(int error);

        internal static int Fail(int error)
        {
            W32SetLastError(error);
            return 0;
        }

        internal static int Bool(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// The control behind a window handle; null for no window or a bare NativeWindow (which
        /// Control.FromHandle does not take under Mono).
        /// </summary>
        internal static Control ControlOf(IntPtr hWnd)
        {
            NativeWindow window = NativeWindow.FromHandle(hWnd);
            return window != null && window.GetType().DeclaringType == typeof(Control) ? Control.FromHandle(hWnd) : null;
        }

        /// <summary>
        /// Calls Mono's own window layer (System.Windows.Forms.XplatUI) where no public member does the work.
        /// </summary>
        internal static object Xplat(string name, params object[] args)
        {
            return XplatUI.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
        }
    }
}
