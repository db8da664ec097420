using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks
{
    /// <summary>
    /// Follows the state of the user's session (locked, console or remote, screen saver) and the
    /// arrival and removal of drives, and raises an event for each change.
    /// </summary>
    public class CSystemEventsHandler : NativeWindow
    {
        public class SessionEventArgs : EventArgs
        {
            private readonly SessionSwitchReason m_reason;

            public SessionEventArgs(SessionSwitchReason reason)
            {
                m_reason = reason;
            }

            public SessionSwitchReason Reason
            {
                get { return m_reason; }
            }
        }

        public class DriveChangeEventArgs : EventArgs
        {
            private readonly int m_reason;
            private readonly uint m_driveMask;
            private readonly short m_volumeType;

            public DriveChangeEventArgs(int reason, uint driveMask, short volumeType)
            {
                m_reason = reason;
                m_driveMask = driveMask;
                m_volumeType = volumeType;
            }

            /// <summary>
            /// The device change code: DBT_DEVICEARRIVAL (0x8000) or DBT_DEVICEREMOVECOMPLETE (0x8004).
            /// </summary>
            public int Reason
            {
                get { return m_reason; }
            }

            /// <summary>
            /// One bit per drive letter, bit 0 being A:.
            /// </summary>
            public uint DriveMask
            {
                get { return m_driveMask; }
            }

            /// <summary>
            /// DBTF_MEDIA (1) for a media change, DBTF_NET (2) for a network volume.
            /// </summary>
            public short VolumeType
            {
                get { return m_volumeType; }
            }
        }

        public event EventHandler<SessionEventArgs> SessionLock;
        public event EventHandler<SessionEventArgs> SessionUnlock;
        public event EventHandler<SessionEventArgs> SessionConsoleConnect;
        public event EventHandler<SessionEventArgs> SessionConsoleDisconnect;
        public event EventHandler<SessionEventArgs> SessionRemoteConnect;
        public event EventHandler<SessionEventArgs> SessionRemoteDisconnect;
        public event EventHandler<SessionEventArgs> SessionStartScreenSaver;
        public event EventHandler<SessionEventArgs> SessionStopScreenSaver;
        public event EventHandler<DriveChangeEventArgs> DriveChange;

        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 2;
        private const uint SPI_GETSCREENSAVERRUNNING = 0x0072;

        /// <summary>
        /// Field order and sizes must match the native DEV_BROADCAST_VOLUME, or PtrToStructure
        /// reads the mask and flags from the wrong offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_VOLUME
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            public uint dbcv_unitmask;
            public short dbcv_flags;
        }

        /// <summary>
        /// Declared with an out bool so that SPI_GETSCREENSAVERRUNNING's answer comes back
        /// directly.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, [MarshalAs(UnmanagedType.Bool)] out bool pvParam, uint fWinIni);

        /// <summary>
        /// Volatile because the screen-saver timer callback runs on a thread-pool thread while
        /// other threads read these flags.
        /// </summary>
        private volatile bool m_isSessionLocked;
        private volatile bool m_isSessionConsole;
        private volatile bool m_isSessionRemote;
        private volatile bool m_isScreenSaverRunning;
        private System.Threading.Timer m_screenSaverTimer;

        public CSystemEventsHandler()
        {
            G.GetInstance().ChangeSplashTextAndProgress(Resources.SplashScreenMsg_InitEventHandlers);

            // Lock state cannot be known at startup and starts as unlocked; only the
            // remote/console state is seeded.
            m_isSessionRemote = SystemInformation.TerminalServerSession;
            m_isSessionConsole = !m_isSessionRemote;

            // A hidden top-level window so that broadcast WM_DEVICECHANGE messages reach WndProc.
            CreateHandle(new CreateParams { Caption = string.Empty });
            // SystemEvents is static and holds this handler until ShutDown removes it.
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            // Windows sends no message when the screen saver starts or stops, so it is polled.
            m_screenSaverTimer = new System.Threading.Timer(CheckScreenSaver, null, 0, 5000);
        }

        public bool IsSessionLocked
        {
            get { return m_isSessionLocked; }
        }

        public bool IsSessionConsole
        {
            get { return m_isSessionConsole; }
        }

        public bool IsSessionRemote
        {
            get { return m_isSessionRemote; }
        }

        public bool IsScreenSaverRunning
        {
            get { return m_isScreenSaverRunning; }
        }

        /// <summary>
        /// Stops answering system events; called once when the program shuts down.
        /// </summary>
        public void ShutDown()
        {
            // Unhooked first so that no session event arrives while the rest is torn down.
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            m_screenSaverTimer.Dispose();
            // Mono's DestroyHandle takes any window for a control's and throws; the window goes with the process.
            ReleaseHandle();
        }

        /// <summary>
        /// True when the directory lies on one of the drives in the mask.
        /// </summary>
        public bool DriveMaskReferencesDirectory(uint driveMask, string directory)
        {
            // E.g. "D:\\Video" has root "D:\\", bit 3, mask 0x8. UNC paths ("\\\\server\\share"),
            // relative paths and null or empty input give false.
            string root = string.IsNullOrEmpty(directory) ? null : Path.GetPathRoot(directory);
            if (string.IsNullOrEmpty(root) || root.Length < 2 || root[1] != ':' || !char.IsLetter(root[0]))
            {
                return false;
            }
            // Lower-case drive letters are upper-cased first; 'Z' gives shift 25, within the
            // 32-bit mask.
            return (driveMask & (1u << (char.ToUpperInvariant(root[0]) - 'A'))) != 0;
        }

        protected override void WndProc(ref Message m)
        {
            // Other device-change codes and messages with no broadcast header pass straight to the
            // base handler.
            if (m.Msg == WM_DEVICECHANGE && m.LParam != IntPtr.Zero
                && ((int)m.WParam == DBT_DEVICEARRIVAL || (int)m.WParam == DBT_DEVICEREMOVECOMPLETE))
            {
                DEV_BROADCAST_VOLUME volume = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
                // The header is shared by every broadcast type; the unit mask and flags are valid
                // only for volumes.
                if (volume.dbcv_devicetype == DBT_DEVTYP_VOLUME)
                {
                    DriveChange.RaiseChanged(this, new DriveChangeEventArgs((int)m.WParam, volume.dbcv_unitmask, volume.dbcv_flags));
                }
            }
            // Always called so default processing of every message continues.
            base.WndProc(ref m);
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            SessionEventArgs args = new SessionEventArgs(e.Reason);
            // Other reasons, such as logon or logoff, change no state and raise nothing.
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    m_isSessionLocked = true;
                    SessionLock.RaiseChanged(this, args);
                    break;
                case SessionSwitchReason.SessionUnlock:
                    m_isSessionLocked = false;
                    SessionUnlock.RaiseChanged(this, args);
                    break;
                case SessionSwitchReason.ConsoleConnect:
                    m_isSessionConsole = true;
                    SessionConsoleConnect.RaiseChanged(this, args);
                    break;
                case SessionSwitchReason.ConsoleDisconnect:
                    m_isSessionConsole = false;
                    SessionConsoleDisconnect.RaiseChanged(this, args);
                    break;
                case SessionSwitchReason.RemoteConnect:
                    m_isSessionRemote = true;
                    SessionRemoteConnect.RaiseChanged(this, args);
                    break;
                case SessionSwitchReason.RemoteDisconnect:
                    m_isSessionRemote = false;
                    SessionRemoteDisconnect.RaiseChanged(this, args);
                    break;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so these events are raised there. A failed query changes
        /// nothing, and an event fires only when the state flips. Reason 0 carries no session
        /// meaning; handlers tell start from stop by the event itself.
        /// </summary>
        private void CheckScreenSaver(object state)
        {
            bool running;
            if (SystemParametersInfo(SPI_GETSCREENSAVERRUNNING, 0, out running, 0) && running != m_isScreenSaverRunning)
            {
                m_isScreenSaverRunning = running;
                (running ? SessionStartScreenSaver : SessionStopScreenSaver).RaiseChanged(this, new SessionEventArgs(0));
            }
        }
    }
}
