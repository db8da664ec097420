/*
 * Provides do-nothing singletons for the main form, camera manager, playback manager and video
 * file manager, so code that holds one of their interfaces can call its members without testing
 * for null. Each has a private constructor and a static instance created once when its type is
 * initialized. The null camera manager returns the null playback manager through PBTimeManager, so
 * one empty object leads to the next. The null video file manager is the only one with real state:
 * two flags, and a thread-safe handler list that is raised whenever the directory-valid flag is
 * assigned. The CMainForm part declares nested enums, delegates and a struct: Win32 command codes,
 * help ids, persisted-setting indices and network options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Security.AccessControl;
using Calbelia.Brarenia.DormeRa;

namespace SyriRen.Werks
{
    #region Support and utilty classes
    
    /// <summary>
    /// Answers most IMainForm queries with fixed values. Location is Point.Empty and Width is 1024,
    /// and their setters discard input. The controller properties return null. ISynchronizeInvoke
    /// reports InvokeRequired as false, while Invoke and BeginInvoke return null without running
    /// the delegate, so work passed to them never happens.
    /// </summary>
    public class NullMainForm: IMainForm, IModalMessagesManager, ISynchronizeInvoke, IMessageFilter, IFRWStateController, IMainFormVisibilityController
    {
        /// <summary>
        /// Private, so the instance held in m_instance is the only one; it is created when the type
        /// is first initialized.
        /// </summary>
        private NullMainForm()
            : base()
        {
            return;
        }
        public static IMainForm Instance { get { return m_instance; }}
        private static IMainForm m_instance = new NullMainForm();

        /// <summary>
        /// Always reads true; assignments are ignored.
        /// </summary>
        public bool IsSDCardReady { get { return true; } set { return; } }
        /// <summary>
        /// Reports success without reading anything, and SaveState below writes nothing.
        /// </summary>
        public bool RestoreState() { return true; }
        public void SaveState() { return; }

        public Point Location
        {
            get
            {
                return Point.Empty;
            }
            set
            {
                return;
            }
        }
        public int Width
        {
            get
            {
                return 1024;
            }
            set
            {
                return;
            }
        }
        /// <summary>
        /// Returns DialogResult.Abort whatever arguments are given, so no dialog appears and a
        /// caller testing for OK or Yes takes its negative branch.
        /// </summary>
        public DialogResult ShowModalMessageBox(string text, string caption = null,
                                                  MessageBoxButtons buttons = MessageBoxButtons.OK,
                                                  MessageBoxIcon icon = MessageBoxIcon.None,
                                                  MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return DialogResult.Abort;
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args) { return null; }
        public object EndInvoke(IAsyncResult result) { return null; }
        /// <summary>
        /// The delegate is never called; null comes straight back as its result.
        /// </summary>
        public object Invoke(Delegate method, object[] args) { return null; }
        public bool InvokeRequired { get { return false; } }
        /// <summary>
        /// Nothing in this class assigns FormInstance, so the explicit IMainForm.FormInstance below
        /// yields null.
        /// </summary>
        private Form FormInstance { get; set; }
        Form IMainForm.FormInstance { get { return FormInstance;  } }
        /// <summary>
        /// The accessors are empty, so a subscribed handler is not stored and never runs.
        /// </summary>
        public event EventHandler Activated { add { } remove { } }

        /// <summary>
        /// Returning false lets every message continue to normal dispatch, since an IMessageFilter
        /// removes a message only when it returns true.
        /// </summary>
        public bool PreFilterMessage(ref Message m) { return false; }

        /// <summary>
        /// These controller getters return null rather than further null objects, so callers still
        /// have to check each result.
        /// </summary>
        public IPtzController PtzController { get { return null; } }

        public IVolumeController VolumeController { get { return null; } }

        public IPlaybackController PlaybackController { get { return null; } }

        public IDvssController DvssController { get { return null; } }

        public IImagesLayoutController ImagesLayoutController { get { return null; } }

        /// <summary>
        /// Returns false, meaning no logout took place.
        /// </summary>
        public bool UserRequestedLogout() { return false; }

        public void UserRequestedShow() { return; }

        public void ShutDown(bool p) { return; }

        /// <summary>
        /// Plain auto-properties that start false and keep whatever is set; changing them raises
        /// nothing, because the matching events below have empty accessors.
        /// </summary>
        public bool bFirstRunWizardComplete { get; set; }
        public bool bFirstRunWizardActive   { get; set; }


        public SyriRen.Werks.CommonTypes.ILoginManager LoginManager { get { throw new NotImplementedException(); } }
        public bool AllowExitOrHide(out string explanation) { throw new NotImplementedException(); }
        public event EventHandler FirstRunWizardCompleteChanged { add { } remove { } }
        public event EventHandler FirstRunWizardActiveChanged { add { } remove { } }
        public bool bKeepHidden { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public void UserRequestedHide() { throw new NotImplementedException(); }

        public bool bRestartRequest { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// Empty camera manager. Lookups by number or MAC address return null, and renumbering and
    /// removal are ignored. Subscribers to its camera events are dropped. Its camera count starts
    /// at 16 and can be overwritten, but no camera list backs it.
    /// </summary>
    public class NullCameraManager : ICameraManager
    {
        private NullCameraManager()
        : base()
        {
            // This count is what callers see until someone assigns it; CameraNumber2Camera still
            // returns null for any number.
            u8NumCameraObjects = 16;
            return;
        }
        public static NullCameraManager Instance  { get { return m_instance; }}
        private static NullCameraManager m_instance = new NullCameraManager();
           #pragma warning disable 67

        public event CCameraMgr.AnyCameraSDCardReadyChangedEvent             OnAnyCameraSDCardReadyChanged { add { } remove { } }
        public event CCameraMgr.AnyCameraNameChangedEvent                    OnAnyCameraNameChanged        { add { } remove { } }
        public event CCameraMgr.AnyCameraNumberChangedEvent                  OnAnyCameraNumberChanged      { add { } remove { } }
        public event CCameraMgr.AnyCameraEnabledSearchChangedEvent           OnAnyCameraEnabledSearchChanged { add { } remove { } }

        public event CCameraMgr.AnyCameraNewSegmentCreatedEvent OnAnyCameraNewSegmentCreated { add { } remove { } }

        public event CCameraMgr.AnySegmentProtectedStatusChangedEvent  OnAnySegmentProtectedStatusChanged { add { } remove { } }
        public event CCameraMgr.AnySegmentDeletingEvent                OnAnySegmentDeleting              { add { } remove { } }
        public event CCameraMgr.AnySegmentDeletedEvent                 OnAnySegmentDeleted               { add { } remove { } }
        public event CCameraMgr.CameraObjectCreatedEvent               OnCameraObjectCreated             { add { } remove { } }
        public event CCameraMgr.CameraRemovedEvent                     OnAnyCameraRemoved                { add { } remove { } }
        public event CCameraMgr.AnyCameraDiscoveryStatusChangedEvent   OnAnyCameraDiscoveryStatusChanged { add { } remove { } }
        public event EventHandler<CCamera.PtzPositionEventArgs>        OnAnyCameraPtzPositionChanged     { add { } remove { } }
public event System.EventHandler<SyriRen.Werks.Wasatch.BoolPropertyChangedEventArgs> AnyCameraVideoFlipChangedEvent { add { } remove { } }
public event System.EventHandler<SyriRen.Werks.Wasatch.BoolPropertyChangedEventArgs> AnyCameraVideoMirrorChangedEvent { add { } remove { } }

            #pragma warning restore 67
        public ICamera CameraNumber2Camera(sbyte s8CamNumber) { return null; }
        public void Playback_SetToTime(long s64PlaybackTime) { return; }
        /// <summary>
        /// Returns the null playback manager instead of null, so time queries made through it never
        /// hit a missing manager.
        /// </summary>
        public IPlaybackManager PBTimeManager { get { return NullPlaybackManager.Instance; }}
        public byte u8NumCameraObjects { get; set; }
        public void ChangeCameraNumber(ICamera CameraToChange, sbyte s8NewCamNum) { return;}
        public ICamera MacAddress2Camera(string deviceID) { return null; }
        public void RemoveCamera(sbyte cameraIndex) { return; }
    }

    /// <summary>
    /// Playback manager whose only member reports the current time.
    /// </summary>
    public class NullPlaybackManager : IPlaybackManager
    {
        private NullPlaybackManager()
            : base()
        {
            return;
        }
        public static IPlaybackManager Instance { get { return m_instance; } }
        private static IPlaybackManager m_instance = new NullPlaybackManager();

        public long CurrentReferenceTime
        {
            get
            {
                // DateTime.ToFileTime converts local time to UTC and counts 100-nanosecond
                // intervals since 1601, so each read returns a fresh value that grows with the
                // clock.
                return (DateTime.Now.ToFileTime()); // would prefer just 0
            }
        }
    }

    /// <summary>
    /// Video file manager that keeps Enabled and IsRootVideoDirectoryValid as plain flags, both
    /// starting true. It builds segment paths under the process's current directory and returns no
    /// thumbnails. Only the directory-valid event keeps handlers; the other two events drop them.
    /// </summary>
    public class NullVideoFileManager : SyriRen.Werks.RecordedVideo.IVideoFileManager
    {
        public static NullVideoFileManager Instance { get { return m_instance; } }
        private static NullVideoFileManager m_instance = new NullVideoFileManager();

        private NullVideoFileManager()
            :base()
        {
            return;
        }
        private bool m_enabled = true;
        private bool rootVDValid = true;
        public event EventHandler EnabledChanged { add { } remove { } }
        public event EventHandler<SyriRen.Werks.RecordedVideo.DirectoryChangedEventArgs> RootVideoDirectoryChanged { add { } remove { } }
        /// <summary>
        /// Backing list for IsRootVideoDirectoryValidChanged. It is replaced only through
        /// Interlocked.CompareExchange, so concurrent add and remove calls cannot lose each other's
        /// handlers.
        /// </summary>
        private EventHandler m_rootVDValidChanged;
        public event EventHandler IsRootVideoDirectoryValidChanged
        {
            add
            {
                // Lock-free add: read the current list, build a combined delegate, and publish it
                // only if the field still holds the list that was read. If another thread swapped
                // in a different list meanwhile, CompareExchange returns that list, which differs
                // from initial, and the loop retries with it. Example: thread A reads null while
                // thread B installs H1; A's exchange then returns H1, so A combines H1 and H2 and
                // succeeds.
                EventHandler initial, changed;
                changed = m_rootVDValidChanged;
                do
                {
                    initial = changed;
                    EventHandler combination = (EventHandler)Delegate.Combine(initial, value);
                    changed = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_rootVDValidChanged, combination, initial);
                } while (changed != initial);
            }
            remove
            {
                // Same retry loop as add, but using Delegate.Remove. Removing a handler that is
                // not in the list returns the same list, so the exchange succeeds on the first
                // pass.
                EventHandler initial, changed;
                changed = m_rootVDValidChanged;
                do
                {
                    initial = changed;
                    EventHandler combination = (EventHandler)Delegate.Remove(initial, value);
                    changed = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_rootVDValidChanged, combination, initial);
                } while (changed != initial);
            }
        }
        /// <summary>
        /// Stores any value, but EnabledChanged has empty accessors, so toggling it notifies
        /// nobody.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set { m_enabled = value; }
        }
        public bool IsRootVideoDirectoryValid
        {
            get
            {
                return rootVDValid;
            }
            set
            {
                // The event fires on every assignment, including one that writes the same value
                // again.
                rootVDValid = value;
                // Copying the field to a local first means a handler removed on another thread
                // between the null test and the call cannot leave a null delegate to invoke.
                var t = m_rootVDValidChanged; if (t != null) t(this, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// Ignores the camera and combines the current working directory with the segment's name
        /// and extension. Example: FileName "seg01" and FileExtension "mp4" give the current
        /// directory joined by Path.Combine with "seg01.mp4". A null segment throws
        /// NullReferenceException when FileName is read.
        /// </summary>
        public string GetFullFilePathForVideoSegment(ICamera camera, SyriRen.Werks.RecordedVideo.VideoSegment segment) { return Path.Combine(Directory.GetCurrentDirectory(), segment.FileName + "." + segment.FileExtension); }
        /// <summary>
        /// The size parameters are not read; the result is always null.
        /// </summary>
        public Image GetThumbnailForVideoSegment(ICamera camera, SyriRen.Werks.RecordedVideo.VideoSegment segment, int imageWidth = 320, int imageHeight = 240) { return null; }
    }

    #endregion
    #region Pseudo-display-class MainForm
   
    public partial class CMainForm : System.Windows.Forms.Form, IMainForm, IModalMessagesManager, ISynchronizeInvoke, IMessageFilter, IFRWStateController, IMainFormVisibilityController, IDvssController, IDvssUIController, CommonTypes.IObjectCreateDestroyObserver
    {
        /// <summary>
        /// Values follow the Win32 WM_APPCOMMAND command codes; codes 16 to 26 are not listed here.
        /// </summary>
        private enum AppCommand_Command : int
        {
            APPCOMMAND_BROWSER_BACKWARD = 1,
            APPCOMMAND_BROWSER_FORWARD = 2,
            APPCOMMAND_BROWSER_REFRESH = 3,
            APPCOMMAND_BROWSER_STOP = 4,
            APPCOMMAND_BROWSER_SEARCH = 5,
            APPCOMMAND_BROWSER_FAVORITES = 6,
            APPCOMMAND_BROWSER_HOME = 7,
            APPCOMMAND_VOLUME_MUTE = 8,
            APPCOMMAND_VOLUME_DOWN = 9,
            APPCOMMAND_VOLUME_UP = 10,
            APPCOMMAND_MEDIA_NEXTTRACK = 11,
            APPCOMMAND_MEDIA_PREVIOUSTRACK = 12,
            APPCOMMAND_MEDIA_STOP = 13,
            APPCOMMAND_MEDIA_PLAY_PAUSE = 14,
            APPCOMMAND_LAUNCH_MAIL = 15,
            APPCOMMAND_HELP = 27,
            APPCOMMAND_FIND = 28,
            APPCOMMAND_NEW = 29,
            APPCOMMAND_OPEN = 30,
            APPCOMMAND_CLOSE = 31,
            APPCOMMAND_SAVE = 32,
            APPCOMMAND_PRINT = 33,
            APPCOMMAND_UNDO = 34,
            APPCOMMAND_REDO = 35,
            APPCOMMAND_COPY = 36,
            APPCOMMAND_CUT = 37,
            APPCOMMAND_PASTE = 38,
            APPCOMMAND_REPLY_TO_MAIL = 39,
            APPCOMMAND_FORWARD_MAIL = 40,
            APPCOMMAND_SEND_MAIL = 41,
            APPCOMMAND_SPELL_CHECK = 42,
            APPCOMMAND_DICTATE_OR_COMMAND_CONTROL_TOGGLE = 43,
            APPCOMMAND_MIC_ON_OFF_TOGGLE = 44,
            APPCOMMAND_CORRECTION_LIST = 45,
            APPCOMMAND_MEDIA_PLAY = 46,
            APPCOMMAND_MEDIA_PAUSE = 47,
            APPCOMMAND_MEDIA_RECORD = 48,
            APPCOMMAND_MEDIA_FAST_FORWARD = 49,
            APPCOMMAND_MEDIA_REWIND = 50,
            APPCOMMAND_MEDIA_CHANNEL_UP = 51,
            APPCOMMAND_MEDIA_CHANNEL_DOWN = 52,
        }

        /// <summary>
        /// Device flags carried in the top four bits of the high word of a WM_APPCOMMAND lParam;
        /// FAPPCOMMAND_MASK separates them from the command. Example: a high word of 0x8008 gives
        /// device 0x8000 (mouse), and 0x8008 with the mask cleared gives command 8, volume mute.
        /// </summary>
        private enum AppCommand_Device : uint
        {
            FAPPCOMMAND_KEY = 0u,
            FAPPCOMMAND_MOUSE = 0x8000u,
            FAPPCOMMAND_OEM = 0x1000u,
            FAPPCOMMAND_MASK = 0xF000u,
        }

        /// <summary>
        /// Marked as flags so key-state bits can be combined; MK_CONTROL is the bit set while Ctrl
        /// is held.
        /// </summary>
        [Flags]
        private enum AppCommand_Keys : int
        {
            MK_CONTROL = 8,
        }

        /// <summary>
        /// Every id is explicit and the members are not declared in numeric order. Moving a member
        /// therefore changes nothing, while editing a number changes the stored value.
        /// </summary>
        public enum HelpIds : int
        {
            HID_Undefined = 0,
            HID_MainHelp = 1,
            HID_LiveMode = 1002,
            HID_SearchMode = 1006,
            HID_TabPage_Camera = 1004,
            HID_TabPage_Recording = 1005,
            HID_TabPage_Alerts = 1001,
            HID_TabPage_Online = 1003,
            HID_TabPage_Advanced = 1000,
            HID_CameraInfo = 1007,
            HID_DiskUsage = 1008,
            HID_PowerlineNetworkInfo = 1009,
            HID_RecordingSchedule = 1010,
            HID_FindNewCameras = 1011,
            HID_PasswordChange = 1012,
            HID_UpdateFirmware = 1013,
            HID_Firewall_Basics = 2001,
            HID_Firewall_Windows = 2002,
            HID_Firewall_Norton = 2003,
            HID_Firewall_McAfee = 2004,
            HID_Firewall_ZoneAlarm = 2005,
            HID_Firewall_BlackICE = 2006,
            HID_Firewall_WindowsOneCare = 2007,
            HID_Firewall_McAfeePrivacyService = 1523,
            HID_Firewall_McAfeeSecurityCenter = 2009,
            HID_ManagingMotionDetectionZones = 1501,
            HID_LiveVideoContextMenus = 1503,
            HID_QuickCameraOnAndOff = 1504,
            HID_DeletingACamera = 1505,
            HID_CreatingANewRecordingSchedule = 1506,
            HID_ProtectARecordedVideoSegment = 1507,
            HID_PrintingARecordedVideo = 1508,
            HID_PrintOrSaveARecordedVideo = 1509,
            HID_EmailRecordedVideo = 1510,
            HID_RemoteViewingOverview = 1511,
            HID_ChangeCameraNumber = 1512,
            HID_SettingMotionDetectionSensitivity = 1513,
            HID_CreatingCellPhoneAlerts = 1514,
            HID_RediscoveringCameras = 1515,
            HID_CheckForUpdates = 1516,
            HID_ChangingAutoRestartTime = 1517,
            HID_ViewingVideoUsingCycle = 1518,
            HID_DirectVsRelayMode = 1519,
            HID_ChangingCameraOrder = 1520,
            HID_ViewingVideoForAllCameras = 1521,
            HID_SendEmailDialog = 1522,
            HID_PlatinumFeaturesEnableDisable = 2101,
            HID_ScheduledAlerts = 2102,
            HID_DitigalPTZ = 2103,
            HID_NoMotionAlerts = 2104,
            HID_DesktopPopupAlerts = 2105,
            HID_OnlineVideoStorage = 2106,
            HID_PasswordLockWiCC = 2107,
            HID_ManualAlertProperties = 2108,
            HID_ArmEventEarlyProperties = 2109,
            HID_ScheduleEventProperties = 2110,
            HID_EmailSetup = 2111,
            HID_CameraAlertOptions = 2112,
            HID_UploadAndProtectVideos = 2113,
            HID_RemotelyViewRecordedVideo = 2114,
            HID_AdapterConflictingIpAddress = 5678,
        }

        /// <summary>
        /// These two delegate types have the same signature but stay distinct, so a Phase1 delegate
        /// cannot be assigned where a Phase2 one is expected without wrapping it.
        /// </summary>
        public delegate void ModeChangeEvent_Phase1(DvssModes m);
        public delegate void ModeChangeEvent_Phase2(DvssModes m);

        /// <summary>
        /// Undefined is -1, so default(NetworkConnectionTypes), which is 0, reads as HomePlug
        /// rather than Undefined.
        /// </summary>
        public enum NetworkConnectionTypes : int
        {
            Undefined = -1,
            HomePlug = 0,
            NonHomePlug = 1,
        }

        /// <summary>
        /// Same layout as above: zero is HomePlug and Undefined is -1.
        /// </summary>
        public enum Network_Password_Configs : int
        {
            Undefined = -1,
            HomePlug = 0,
            NonHomePlug_Default = 1,
            NonHomePlug_Private = 2,
        }

        /// <summary>
        /// Unlike the two enums above, Undefined is 0 here, so an unassigned field of this type
        /// reads as Undefined.
        /// </summary>
        public enum PbRenderOverloadAction : int
        {
            Undefined = 0,
            ReduceSpeed = 1,
            KeyFrameOnly = 2,
        }

        /// <summary>
        /// Each member has an explicit number, running from 0 to 33 with no gaps. Unused1 and
        /// Unused2 keep 22 and 23 occupied, so the members after them keep their values.
        /// </summary>
        private enum PersSubObj : int
        {
            LastSaveTime = 0,
            TimeZoneName = 1,
            WinLoc_X = 2,
            WinLoc_Y = 3,
            WinHeight = 4,
            WinWidth = 5,
            ShowCloseWarning = 6,
            ShowStandbyWarning = 7,
            ShowDiagnosticsTestWarning = 8,
            ShowCameraLocationWarning = 9,
            DvssMode = 10,
            AutoRestartEnabled = 11,
            AutoRestartTime = 12,
            StartUpHidden = 13,
            EmailVideoFrameDelay = 14,
            TipOfTheDayMode = 15,
            TipOfTheDayNextTip = 16,
            PreferredRenderer = 17,
            NetworkConnectionType = 18,
            FirstRunWizardComplete = 19,
            RecordingQueueDepth = 20,
            PbRenderOverloadAction = 21,
            Unused1 = 22,
            Unused2 = 23,
            AlertArmExitDelay = 24,
            AlertsManuallyArmedOnShutdown = 25,
            StartUpFullscreen = 26,
            AdjustStreamResolution = 27,
            ShowSystemShutdownWarning = 28,
            ShowUserExitWarning = 29,
            Volume = 30,
            DisplayNewVersionFeatures = 31,
            LastMessageID = 32,
            IsLoginRequired = 33,
        }

        /// <summary>
        /// A value type, so assigning it copies all four fields; its default has a null string and
        /// zero counts.
        /// </summary>
        public struct ProcessStats
        {
            public string strPriority;
            public int s32Threads;
            public int s32Handles;
            public long s64Memory_KB;
        }

        /// <summary>
        /// Mirrors the five parameters of ShowModalMessageBox without their defaults, so a call to
        /// that method can be wrapped in this delegate type with every argument supplied.
        /// </summary>
        private delegate DialogResult ShowModalMessageBox_Delegate(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);

        /// <summary>
        /// Win32 WM_SYSCOMMAND codes. The system uses the low four bits of wParam itself, so wParam
        /// is usually masked with 0xFFF0 before it is compared with these values. SC_SEPARATOR,
        /// 0xF00F, is the only one here with those bits set.
        /// </summary>
        private enum SysCommand_Command : int
        {
            SC_SIZE = 0xF000,
            SC_MOVE = 0xF010,
            SC_MINIMIZE = 0xF020,
            SC_MAXIMIZE = 0xF030,
            SC_NEXTWINDOW = 0xF040,
            SC_PREVWINDOW = 0xF050,
            SC_CLOSE = 0xF060,
            SC_VSCROLL = 0xF070,
            SC_HSCROLL = 0xF080,
            SC_MOUSEMENU = 0xF090,
            SC_KEYMENU = 0xF100,
            SC_ARRANGE = 0xF110,
            SC_RESTORE = 0xF120,
            SC_TASKLIST = 0xF130,
            SC_SCREENSAVE = 0xF140,
            SC_HOTKEY = 0xF150,
            SC_DEFAULT = 0xF160,
            SC_MONITORPOWER = 0xF170,
            SC_CONTEXTHELP = 0xF180,
            SC_SEPARATOR = 0xF00F,
        }
    }
    #endregion
}
