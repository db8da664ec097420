/*
 * Stores recorded camera video under one root directory, in a "name (MAC)" folder per camera with
 * year, month and day subfolders, and tracks the space it uses. Cameras sit in an active
 * collection (those the camera manager holds) or an inactive one (deleted or unknown cameras that
 * still have a folder). Each collection has a StorageSpace total, which the
 * IVideoFileManagerCallback methods adjust under m_lockDiskSpaceSync. LoadAllSegmentsIndexes or
 * RebuildAll fills both collections, starts the worker and schedules a disk check. The check's
 * timer signals the worker, which deletes the earliest unprotected segments until the byte, day
 * and free-space limits hold, and autosaves the indexes between signals.
 */
namespace SyriRen.Werks.RecordedVideo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Timers;
    using System.Xml;
    using Calbelia.Brarenia.MeldeTo;
    using Calbelia.Brarenia.MeldeTo.Interop;
    using Syriren.Core.Types;
    using SyriRen.Interop;
    using SyriRen.Logging;
    using LogLevel = SyriRen.Logging.LogLevel;
    using SyriRen.Werks;
    using SyriRen.Werks.Utilities;
    using SyriRen.Werks.Wasatch;

    public class VideoFileManager : IVideoFileManager, IVideoFileManagerCallback
    {
        /// <summary>
        /// Caps how many segments one EnforceDiskQuota pass deletes before the worker goes back to
        /// waiting, so a large overrun is worked off in batches spaced by later checks. Segments
        /// still pending download do not count against it. In the free-space case the cap is
        /// stretched one deletion at a time while less than half of the shortfall has been freed.
        /// </summary>
        private const int
            _enforceDiskQuotaMaxFilesToDeleteAtOnce = 50;

        /// <summary>
        /// Matches folders whose names end in a parenthesised value beginning with the fixed prefix
        /// in the pattern. Every scan that uses it also requires
        /// ExtractCameraNameAndMacFromFolderName to succeed before it treats a match as a camera
        /// folder.
        /// </summary>
        private const string
            _cameraVideoDirectorySearchPattern = "*(00-12-AB-*)";

        /// <summary>
        /// Changed only through Enabled, which raises cancelable events. While false,
        /// IsRootVideoDirectoryValid returns false, which turns off loading, saving, rebuilding,
        /// path building and every other step that requires a valid root.
        /// </summary>
        private bool
            m_enabled = false;

        /// <summary>
        /// Null until the RootVideoDirectory setter or RestoreState assigns it. RestoreState writes
        /// it directly, so a restored value has not passed the setter's existence, support and
        /// permission checks.
        /// </summary>
        private string
            m_rootVideoDirectory = null;

        /// <summary>
        /// Holds the last validity result, so that IsRootVideoDirectoryValidChanged fires only when
        /// the result flips rather than on every check.
        /// </summary>
        private bool
            m_rootVideoDirectoryValidOnLastCheck = false;

        /// <summary>
        /// True while LoadAllSegmentsIndexes refills the collections. The per-segment disk usage
        /// handlers do nothing while it is set, because the load adds each index's whole
        /// DiskSpaceUsed itself, and counting each segment as well would double the totals.
        /// EnforceDiskQuota also deletes nothing while it is set. Marked volatile because the
        /// worker and timer threads read it.
        /// </summary>
        private volatile bool
            m_loadingAll = false;

        /// <summary>
        /// True while RebuildAll rebuilds the indexes. EnforceDiskQuota deletes nothing while it is
        /// set, so no segment is removed from an index in the middle of a rebuild.
        /// </summary>
        private volatile bool
            m_rebuildingAll = false;

        /// <summary>
        /// Byte quota for all recorded video. The setter never stores less than the minimum allowed
        /// constant. EnforceDiskQuota treats a negative value as no byte limit, and the timer check
        /// applies the quota only when it is greater than zero.
        /// </summary>
        private long
            m_diskQuotaBytes = C.s64DiskQuota_MinAllowed;

        /// <summary>
        /// Maximum age in days of the earliest unprotected segment. CheckDayQuota applies it only
        /// when it is greater than zero, so the default of -1, or 0, means no age limit.
        /// </summary>
        private int
            m_dayQuota = -1;

        /// <summary>
        /// Cameras the camera manager knows, looked up by MAC string through Contains and the
        /// indexer. LoadAllSegmentsIndexes and RebuildAll replace the whole object, and public
        /// readers get a copy made under m_lockDiskSpaceSync.
        /// </summary>
        private CCameraCollection
            m_activeCamerasWithVideoDirectory = new CCameraCollection();

        /// <summary>
        /// Deleted cameras and cameras known only from an orphan folder on disk, kept under the
        /// same keying and replacement rules as the active collection. A camera moves between the
        /// two through OnCameraBecomingActive and OnCameraBecomingInactive.
        /// </summary>
        private CCameraCollection
            m_inactiveCamerasWithVideoDirectory = new CCameraCollection();

        /// <summary>
        /// Space used by the active cameras' segments, split into protected and unprotected bytes.
        /// It is reset to zero whenever the active collection is cleared and is otherwise changed
        /// under m_lockDiskSpaceSync.
        /// </summary>
        private StorageSpace
            m_activeCameraDiskSpaceUsed = new StorageSpace(0, 0, 0);

        /// <summary>
        /// Space used by the inactive cameras' segments. It is kept by the same rules as the active
        /// total, and every quota test adds the two together.
        /// </summary>
        private StorageSpace
            m_inactiveCameraDiskSpaceUsed = new StorageSpace(0, 0, 0);

        /// <summary>
        /// Guards both camera collections and both StorageSpace totals, so a camera's bytes are
        /// added or removed together with its membership.
        /// </summary>
        private object
            m_lockDiskSpaceSync = new object();

        /// <summary>
        /// Sizes taken from constants and replaced only by RestoreState. This class exposes them
        /// and writes them back in SaveState, but applies neither itself.
        /// </summary>
        private int
            m_maxVideoFileSizeBytes = C.s32MaxVideoFileSize_Bytes;

        private int
            m_minTimeBetweenFilesMilliseconds = C.s32MinTimeBetweenFiles_Msec;

        /// <summary>
        /// Serialises RebuildSegmentsIndexFromFiles, so only one camera folder tree is walked at a
        /// time.
        /// </summary>
        private object
            m_cameraRebuildLock = new object();

        /// <summary>
        /// One-shot debounce timer for camera name and number changes. The first change creates it,
        /// each later change pushes it back, and its callback sets it to null so the next change
        /// makes a new one.
        /// </summary>
        private System.Threading.Timer
            m_cameraNameChangeTimer = null;

        /// <summary>
        /// Cameras waiting for their folder to be renamed after a name or number change. The
        /// collection is also the lock for itself and for m_cameraNameChangeTimer.
        /// </summary>
        private CCameraCollection
            m_cameraNameChangeList = new CCameraCollection();

        /// <summary>
        /// Time between the worker's autosave passes. The worker reads it when it schedules the
        /// next pass, so a change takes effect after the current wait.
        /// </summary>
        private TimeSpan
            m_autoSaveInterval = new TimeSpan(0, C.s32SegmentFileAutoSaveInterval_Mins, 0);

        /// <summary>
        /// Signalled means no worker should run. It starts signalled; StartWorkerThread starts a
        /// thread only when it is signalled and then resets it, and StopWorkerThread sets it to
        /// make the worker return.
        /// </summary>
        private ManualResetEvent
            m_stopWorkerThreadEvent = new ManualResetEvent(true);

        /// <summary>
        /// Manual-reset signal from the disk check timer to the worker that a limit is exceeded.
        /// The worker resets it after each enforcement pass.
        /// </summary>
        private ManualResetEvent
            m_enforceDiskQuotaEvent = new ManualResetEvent(false);

        /// <summary>
        /// Current worker thread. The worker sets it back to null in its finally block when it
        /// exits.
        /// </summary>
        private System.Threading.Thread
            m_workerThread = null;

        /// <summary>
        /// Latch so that LowAvailableFreeSpaceSinceQuotaChange fires once per low-space episode.
        /// The quota and root directory setters clear it, so the warning can fire again after
        /// either changes.
        /// </summary>
        private bool
            m_lowAvailableFreeSpaceSinceQuotaChange = false;

        /// <summary>
        /// Records when the disk check last found every limit met or EnforceDiskQuota last
        /// finished. CheckDiskUsage waits the full repeat interval when this time is within that
        /// interval.
        /// </summary>
        private DateTime
            m_enforceDiskQuotaLastDateTime = DateTime.MinValue;

        /// <summary>
        /// Thirty seconds. It is both the spacing between disk checks after a recent one and the
        /// retry delay the worker uses after a pass that left a limit unmet.
        /// </summary>
        private TimeSpan
            m_enforceDiskQuotaRepeatInterval = new TimeSpan(0, 0, 30);

        /// <summary>
        /// Lazily created one-shot timer (AutoReset false) that runs CheckDiskUsageTimer_Elapsed.
        /// It fires again only after another Start.
        /// </summary>
        private System.Timers.Timer
            m_checkDiskUsageTimer = null;

        /// <summary>
        /// Held by the timer handler for the whole check. CheckDiskUsage probes it so that it does
        /// not arm the timer while a check is running.
        /// </summary>
        private object
            m_checkQuotaLock = new object();

        #region Events

        /// <summary>
        /// Raised synchronously before Enabled changes. Setting Cancel makes the setter throw
        /// OperationCanceledException and leaves the value unchanged.
        /// </summary>
        public event EventHandler<CancelEventArgs> EnabledChanging;

        public event EventHandler EnabledChanged;

        /// <summary>
        /// Raised synchronously by the RootVideoDirectory setter after its checks pass. Setting
        /// Cancel makes the setter return quietly and keeps the old directory.
        /// </summary>
        public event EventHandler<DirectoryChangingCancelEventArgs> RootVideoDirectoryChanging;

        public event EventHandler<DirectoryChangedEventArgs> RootVideoDirectoryChanged;

        /// <summary>
        /// Raised asynchronously each time a validity check gives a different result from the
        /// previous one.
        /// </summary>
        public event EventHandler IsRootVideoDirectoryValidChanged;

        /// <summary>
        /// Raised asynchronously the first time the disk check sees free space below the lower
        /// limit after the latch was last cleared, unless G.bConvertingAllCameras is set.
        /// </summary>
        public event EventHandler LowAvailableFreeSpaceSinceQuotaChange;

        /// <summary>
        /// Raised synchronously after the progress callback's OnBeginLoad. A cancel throws
        /// OperationCanceledException, so the callback has seen a begin with no matching end. The
        /// saving and rebuilding events follow the same pattern.
        /// </summary>
        public event EventHandler<CancelEventArgs> LoadingAllSegmentsIndexes;

        /// <summary>
        /// Raised asynchronously after the camera indexes have been loaded and before the worker is
        /// started.
        /// </summary>
        public event EventHandler LoadedAllSegmentsIndexes;

        public event EventHandler<CancelEventArgs> SavingAllSegmentsIndexes;

        public event EventHandler SavedAllSegmentsIndexes;

        public event EventHandler<CancelEventArgs> RebuildingAllSegmentsIndexes;

        public event EventHandler RebuiltAllSegmentsIndexes;

        #endregion

        #region Initialization Level 1

        /// <summary>
        /// Does nothing: every field gets its value from its declaration, and hookup to the camera
        /// manager is left to RegisterForExternalEvents.
        /// </summary>
        public VideoFileManager()
        {
        }

        #endregion

        #region Initialization Level 2

        /// <summary>
        /// Subscribes to camera creation, destruction, name and number changes, and to drive
        /// changes. Each call adds another set of delegates, so calling it twice makes every
        /// handler run twice per event.
        /// </summary>
        public void RegisterForExternalEvents()
        {
            G.CameraMgr.OnCameraObjectCreated += this.CameraMgr_OnCameraObjectCreated;
            G.CameraMgr.OnCameraObjectCreated_FirstTime += this.CameraMgr_OnCameraObjectCreated_FirstTime;
            G.CameraMgr.OnCameraObjectDestroyed += this.CameraMgr_OnCameraObjectDestroyed;
            G.CameraMgr.OnAnyCameraNameChanged += this.CameraMgr_OnAnyCameraNameChanged;
            G.CameraMgr.OnAnyCameraNumberChanged += this.CameraMgr_OnAnyCameraNumberChanged;
            G.SystemEventsHandler.DriveChange += this.SystemEventsHandler_DriveChange;
        }

        /// <summary>
        /// Removes the same six handlers. Removing a delegate that was never added has no effect.
        /// </summary>
        public void UnregisterForExternalEvents()
        {
            G.CameraMgr.OnCameraObjectCreated -= this.CameraMgr_OnCameraObjectCreated;
            G.CameraMgr.OnCameraObjectCreated_FirstTime -= this.CameraMgr_OnCameraObjectCreated_FirstTime;
            G.CameraMgr.OnCameraObjectDestroyed -= this.CameraMgr_OnCameraObjectDestroyed;
            G.CameraMgr.OnAnyCameraNameChanged -= this.CameraMgr_OnAnyCameraNameChanged;
            G.CameraMgr.OnAnyCameraNumberChanged -= this.CameraMgr_OnAnyCameraNumberChanged;
            G.SystemEventsHandler.DriveChange -= this.SystemEventsHandler_DriveChange;
        }

        #endregion

        #region Singleton pattern

        private static VideoFileManager s_defaultInstance;

        /// <summary>
        /// Creates the shared instance on first access, and later accesses return that same object.
        /// The instance is not registered for external events here.
        /// </summary>
        public static VideoFileManager Default
        {
            get
            {
                if (s_defaultInstance == null)
                {
                    System.Threading.Thread.MemoryBarrier();
                    s_defaultInstance = new VideoFileManager();
                }
                return s_defaultInstance;
            }
        }

        #endregion

        #region Statics

        /// <summary>
        /// Builds the folder name from the sanitised display name, a space and the MAC in
        /// parentheses. For example, a camera named Front Door with MAC AA-BB gives "Front Door
        /// (AA-BB)" if sanitising leaves the name unchanged. A null camera gives null, which
        /// callers treat as having no folder.
        /// </summary>
        public static string GetCameraVideoFolderName(CCamera camera)
        {
            if (camera != null)
            {
                return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1})", FileSystemHelpers.SanitizeStringForUseInFileName(camera.strCamNameNotNullOrEmpty),camera.strMacAddress_Camera);
            }
            return null;
        }

        /// <summary>
        /// Reverses GetCameraVideoFolderName. The name is everything before the last space, and the
        /// MAC is the text between the first '(' and the first ')' after that space. For "Front
        /// Door (AA-BB)" the last space is at 10, '(' is at 11 and ')' is at 17, giving "Front
        /// Door" and Substring(12, 5) = "AA-BB". On a false return cameraName may already hold text
        /// while cameraMacAddress stays null.
        /// </summary>
        public static bool ExtractCameraNameAndMacFromFolderName(string directoryName, out string cameraName, out string cameraMacAddress)
        {
            cameraName = null;
            cameraMacAddress = null;
            if (!String.IsNullOrEmpty(directoryName))
            {
                // Splitting at the last space keeps names that contain spaces intact. A folder
                // name with no space at all fails here.
                int iLastSpaceIndex = directoryName.LastIndexOf(' ');
                if (iLastSpaceIndex >= 0)
                {
                    cameraName = directoryName.Substring(0, iLastSpaceIndex);
                    int iOpenParenthesisIndex = directoryName.IndexOf('(', iLastSpaceIndex);
                    int iClosingParenthesisIndex = directoryName.IndexOf(')', iLastSpaceIndex);
                    // Both parentheses must follow the last space, with the closing one after the
                    // opening one; otherwise the method returns false.
                    if (iOpenParenthesisIndex >= 0 && iClosingParenthesisIndex >= 0 && iClosingParenthesisIndex > iOpenParenthesisIndex)
                    {
                        cameraMacAddress = directoryName.Substring(iOpenParenthesisIndex + 1, iClosingParenthesisIndex - iOpenParenthesisIndex - 1);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tests write-and-delete access on the root, then on each folder that both matches the
        /// camera pattern and parses as "name (MAC)", stopping at the first failure. Other
        /// subfolders are not tested. A missing or empty path fails at once with an error logged.
        /// </summary>
        public static bool TestRootVideoDirectoryPermissions(string proposedRootVideoDirectoryFullPath)
        {
            if (String.IsNullOrEmpty(proposedRootVideoDirectoryFullPath) || !Directory.Exists(proposedRootVideoDirectoryFullPath))
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0} was passed a proposed directory that does not exist: {1}", MethodBase.GetCurrentMethod().Name, proposedRootVideoDirectoryFullPath));
                return false;
            }
            else
            {
                // Test permissions with the top level root directory first
                if (!TestDirectoryPermissions(proposedRootVideoDirectoryFullPath))
                {
                    return false;
                }
                DirectoryInfo dirInfo = new DirectoryInfo(proposedRootVideoDirectoryFullPath);
                DirectoryInfo[] cameraDirInfoArray = dirInfo.GetDirectories(_cameraVideoDirectorySearchPattern);
                foreach (DirectoryInfo cameraDirInfo in cameraDirInfoArray)
                {
                    string strCamName;
                    string strCamMac;
                    if (ExtractCameraNameAndMacFromFolderName(cameraDirInfo.Name, out strCamName, out strCamMac))
                    {
                        if (!TestDirectoryPermissions(cameraDirInfo.FullName))
                        {
                            return false;
                        }
                    }
                }
                G.WerksEventLog.Write(LogLevel.Audit, String.Format(CultureInfo.InvariantCulture, "{0} succeeded with permission tests.", MethodBase.GetCurrentMethod().Name));
            }
            return true;
        }

        /// <summary>
        /// Proves write and delete access by creating "Delete Me.txt" in the directory, writing a
        /// line to it and deleting it through G.DeleteFile. A missing directory, a failed create or
        /// write, or a failed delete each log an entry and return false.
        /// </summary>
        public static bool TestDirectoryPermissions(string proposedDirectoryFullPath)
        {
            if (String.IsNullOrEmpty(proposedDirectoryFullPath) || !Directory.Exists(proposedDirectoryFullPath))
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0} was passed a proposed directory that does not exist: {1}", MethodBase.GetCurrentMethod().Name, proposedDirectoryFullPath));
                return false;
            }
            string fullTestFileName = Path.Combine(proposedDirectoryFullPath, "Delete Me.txt");
            try
            {
                // OpenOrCreate reuses a leftover test file of the same name instead of failing on
                // it. The using blocks close the file before the delete below.
                using (FileStream fs = new FileStream(fullTestFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine(Werks.Properties.Resources.VideoFileManager_DeleteThisFile);
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0} failed doing file creation for {1}, exception: {2}", MethodBase.GetCurrentMethod().Name, fullTestFileName, ex.Message));
                return false;
            }
            const int DeleteFileRetryCount = 4;
            bool bFileDeleted = G.DeleteFile(fullTestFileName);
            if (!bFileDeleted)
            {
                G.WerksEventLog.Write(LogLevel.Warning, String.Format(CultureInfo.InvariantCulture, "{0} failed to delete '{1}' after {2} attempts, giving up.", MethodBase.GetCurrentMethod().Name, fullTestFileName, DeleteFileRetryCount + 1));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tests a drive to see whether or not we can put video on it.
        /// </summary>
        /// <param name="driveInfo"></param>
        /// <param name="restrictToFixedDrives">If specified then the method will only return true for a drive that is a 'Fixed Drive'</param>
        /// <returns></returns>
        public static bool IsDriveSupportedForVideoDirectory(DriveInfo driveInfo, bool restrictToFixedDrives)
        {
            // Same test, with the explanation text dropped.
            string warningMessageOut;
            return IsDriveSupportedForVideoDirectory(driveInfo, restrictToFixedDrives, out warningMessageOut);
        }
        /// <summary>
        /// Same test, with network drives allowed.
        /// </summary>
        public static bool IsDriveSupportedForVideoDirectory(DriveInfo driveInfo, out string warningMessageOut)
        {
            return IsDriveSupportedForVideoDirectory(driveInfo, false, out warningMessageOut);
        }
        /// <summary>
        /// Tests a drive to see whether or not we can put video on it.
        /// </summary>
        /// <param name="driveInfo"></param>
        /// <param name="restrictToFixedDrives">If specified then the method will only return true for a drive that is a 'Fixed Drive'</param>
        /// <param name="warningMessageOut">An explanation if the directory is unsupported</param>
        /// <returns></returns>
        public static bool IsDriveSupportedForVideoDirectory(DriveInfo driveInfo, bool restrictToFixedDrives, out string warningMessageOut)
        {
            // Only Fixed drives, and Network drives when not restricted, can pass, and then only
            // when IsReady. The message starts with the drive name prefix and gains a
            // type-specific reason. It is returned only for unsupported drives, so a fixed or
            // network drive that is not ready gets the prefix alone.
            warningMessageOut = null;
            bool bIsSupported = false;
			StringBuilder unsupportedDriveMessage = new StringBuilder();
			unsupportedDriveMessage.AppendFormat(CultureInfo.CurrentCulture, Werks.Properties.Resources.VideoFileManager_IsNotAValidEntry_Format, driveInfo.Name);
			unsupportedDriveMessage.Append("  ");
			
            if ( driveInfo != null )
            {
                switch (driveInfo.DriveType)
                {
				    // We don't care about these
                    case DriveType.CDRom:
					    unsupportedDriveMessage.Append(Werks.Properties.Resources.VideoFileManager_CDRomDrivesNotSupported);
                        break;

                    case DriveType.NoRootDirectory:
					    unsupportedDriveMessage.Append(Werks.Properties.Resources.VideoFileManager_DriveNotFound);
                        break;

                    case DriveType.Ram:
					    unsupportedDriveMessage.Append(Werks.Properties.Resources.VideoFileManager_RAMDrivesNotSupported);
                        break;

                    case DriveType.Removable:
					    unsupportedDriveMessage.Append(Werks.Properties.Resources.VideoFileManager_RemovableDrivesNotSupported);
                        break;

                    // network drives are only allowed when not restricted to fixed drives
                    case DriveType.Network:
                        // With the restriction off, a network drive is supported exactly when it
                        // is ready. With it on, the drive is rejected with its own reason.
                        if (!restrictToFixedDrives)
                        {
                            bIsSupported = driveInfo.IsReady;
                        }
                        else
                        {
                            unsupportedDriveMessage.Append(Werks.Properties.Resources.VideoFileManager_NetworkedDrivesNotSupported);
                        }
                        break;

                    case DriveType.Fixed:
                        bIsSupported = driveInfo.IsReady;
                        break;

                    case DriveType.Unknown: // fall through
                    default:
					    unsupportedDriveMessage.Append(Werks.Properties.Resources.VideoFileManager_UnknownDriveTypeNotSupported);
					    break;
                }
            }

            if (!bIsSupported)
            {
                warningMessageOut = unsupportedDriveMessage.ToString();
            }

            return bIsSupported;
        }

        /// <summary>
        /// Tests a directory to see whether or not it is a valid video directory for our application
        /// </summary>
        /// <param name="proposedRootVideoDirectory"></param>
        /// <param name="warningMessageOut"></param>
        /// <returns></returns>
        public static bool IsDirectorySupportedForVideoDirectory(string proposedRootVideoDirectory, out string warningMessageOut)
        {
            // Checks in order that the path is non-empty, has at least two characters, does not
            // begin with two backslashes, is rooted and is short enough. Any exception from these
            // checks becomes the warning text and a false result. Existence and permissions are
            // not checked here; the RootVideoDirectory setter does those separately.
            warningMessageOut = null;
			if (String.IsNullOrEmpty(proposedRootVideoDirectory))
			{
                warningMessageOut = Werks.Properties.Resources.VideoFileManager_PleaseEnterADirectoryToStoreVideoSegments;
                return false;
			}

            // Two characters are needed before [0] and [1] can be indexed for the double-backslash
            // test below.
            if (proposedRootVideoDirectory.Length < 2)
            {
                warningMessageOut = Werks.Properties.Resources.VideoFileManager_CheckYourEntryForErrorsAndTryAgain;
                return false;
            }

			if (proposedRootVideoDirectory[0] == '\\' && proposedRootVideoDirectory[1] == '\\')
			{
                warningMessageOut = Werks.Properties.Resources.VideoFileManager_CurrentlyCommandCenterDoesNotSupportUNCPathsForTheVideoDirectory;
                return false;
			}
			
            try
            {
                // Ensure that we are getting a rooted path
                if (!Path.IsPathRooted(proposedRootVideoDirectory))
                {
                    warningMessageOut = Werks.Properties.Resources.VideoFileManager_IsDirectorySupportedForVideoDirectory_AbsolutePathRequired;
                    return false;
                }

                // Verify that the path to the directory is short enough to fit all of our video directories:
                // camera name, MAC address, year, month and day folders and the video file name
                var lengthLimit = C.s8MaxLenCameraName + 1 + 20 + 1 + 4 + 1 + 2 + 1 + 2 + 1 + 50;

                var lengthToCheck = proposedRootVideoDirectory.Length;
                // The root must leave room for the deepest path below it: the fixed parts sum to
                // 83 characters, plus the maximum camera name length. For example, with a name
                // limit of 32 the root may be at most 260 - 115 = 145 characters.
                if (lengthToCheck > MAX_PATH - lengthLimit)
                {
                    warningMessageOut = Werks.Properties.Resources.VideoFileManager_ThePathIsTooLong_PleaseTryAgainWithAShorterPath;
                    return false;
                }
            }
            catch (Exception ex)
            {
                warningMessageOut = ex.Message;
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Same measurement, with the segment count dropped.
        /// </summary>
        public static StorageSpace DetectCandidateVideoDirectoryExistingDiskUsage(string proposedRootVideoDirectoryFullPath)
        {
            int segmentCount = 0;  // Sent as a discard variable
            return DetectCandidateVideoDirectoryExistingDiskUsage(proposedRootVideoDirectoryFullPath, out segmentCount);
        }
	    /// <summary>
	    /// Sums DetectVideoSegmentsIndexDiskUsage over each folder that matches the camera pattern
	    /// and parses as "name (MAC)", and adds each folder's segment count into segmentCount. A
	    /// null, empty or missing path gives zero space and a zero count. An exception stops the
	    /// scan, which then returns the totals gathered so far.
	    /// </summary>
	    public static StorageSpace DetectCandidateVideoDirectoryExistingDiskUsage(string proposedRootVideoDirectoryFullPath, out int segmentCount)
        {
            StorageSpace retVal = new StorageSpace(0, 0, 0);

            segmentCount = 0;
            if (!String.IsNullOrEmpty(proposedRootVideoDirectoryFullPath))
            {
                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(proposedRootVideoDirectoryFullPath);
                    if (dirInfo.Exists)
                    {
                        DirectoryInfo[] cameraDirInfoArray = dirInfo.GetDirectories(_cameraVideoDirectorySearchPattern);
                        foreach (DirectoryInfo cameraDirInfo in cameraDirInfoArray)
                        {
                            string strCamName;
                            string strCamMac;
                            if (ExtractCameraNameAndMacFromFolderName(cameraDirInfo.Name, out strCamName, out strCamMac))
                            {
                                int segmentCountForCamera = 0;
                                retVal += VideoSegmentsIndex.DetectVideoSegmentsIndexDiskUsage(cameraDirInfo.FullName, out segmentCountForCamera);
                                segmentCount += segmentCountForCamera;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} with proposedRootVideoDirectoryFullPath='{1}': {2}", MethodBase.GetCurrentMethod().Name, proposedRootVideoDirectoryFullPath, ex));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the supported drives that have at least the given free space, sorted by available free space
        /// </summary>
        /// <param name="minSize">The minimum free space that we require</param>
        /// <param name="restrictToFixedDrives">If true, restricts return values to drives of the type DriveType.Fixed</param>
        /// <returns>The candidate drives, or null if the drives could not be enumerated</returns>
        private static List<DriveInfo> GetCandidateVideoDrives(long minSize, bool restrictToFixedDrives)
        {
            List<DriveInfo> driveInfoOnlyCandidates = new List<DriveInfo>();

            try
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo driveInfo in allDrives)
                {
                    if ( driveInfo != null )
                    {
                        try
                        {
                            // The support test runs first, so AvailableFreeSpace is read only on
                            // ready drives of an allowed type.
                            if (IsDriveSupportedForVideoDirectory(driveInfo, restrictToFixedDrives) && driveInfo.AvailableFreeSpace >= minSize)
                            {
                                driveInfoOnlyCandidates.Add(driveInfo);
                            }
                        }
                        catch (Exception ex)
                        { 
                            G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} for drive {1}, drive skipped: {2}", MethodBase.GetCurrentMethod().Name, driveInfo.RootDirectory.FullName, ex.Message));
                        }
                    }
                }
                driveInfoOnlyCandidates.Sort(new DriveInfoAvailableFreeSpaceComparer(false));

                return driveInfoOnlyCandidates;
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}, exception getting available drives: {1}", MethodBase.GetCurrentMethod().Name, ex.Message));
            }

            return null;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The setter does nothing when the value is unchanged. Otherwise EnabledChanging runs
        /// synchronously first, and a cancel throws before the field changes; EnabledChanged runs
        /// synchronously afterwards.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                if (m_enabled != value)
                {
                    // Fire the changing event
                    CancelEventArgs args = new CancelEventArgs();
                    this.EnabledChanging.FireCancelableEventSync(this, args, G.WerksEventLog);
                    if (args.Cancel)
                    {
                        throw new OperationCanceledException();
                    }

                    // Set the value
                    m_enabled = value;

                    // Fire the changed event
                    this.EnabledChanged.FireEventSync(this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// The classic Windows path length limit, used as the budget in
        /// IsDirectorySupportedForVideoDirectory.
        /// </summary>
        private const int MAX_PATH = 260;

        public string DefaultVideoFolderName
        {
            get
            {
                return Werks.Properties.Resources.VideoFileManager_DefaultVideoFolderName;
            }
        }
        
        /// <summary>
        /// Picks the first candidate fixed drive with at least 100 MB free and appends the default
        /// video folder name to its root, so a drive named "D:\" gives "D:\" followed by that name.
        /// Returns null when no drive qualifies or the drives cannot be listed. The folder itself
        /// is not created.
        /// </summary>
        public string RecommendedVideoDirectory
        {
            get
            {
                List<DriveInfo> driveCandidates = VideoFileManager.GetCandidateVideoDrives(100L * C.s64OneMB, true);
                if (driveCandidates != null && driveCandidates.Count > 0)
                {
                    return Path.Combine(driveCandidates[0].Name, this.DefaultVideoFolderName);
                }
                return null;
            }
        }

        /// <summary>
        /// A new value is validated, offered to listeners, and then the old indexes are saved and
        /// cleared, the value is stored and the manager is enabled. Setting the same string again
        /// does nothing.
        /// </summary>
        public string RootVideoDirectory
        {
            get
            {
                return m_rootVideoDirectory;
            }
            set
            {
                // On change, the checks run in this order: null or empty throws
                // ArgumentNullException, a missing directory throws DirectoryNotFoundException, an
                // unsupported path throws ArgumentException carrying the warning, and failed write
                // access throws UnauthorizedAccessException. No state has changed when any of
                // these throw.
                if (m_rootVideoDirectory != value)
                {
                    // Check the value
                    if (String.IsNullOrEmpty(value))
                    {
                        throw new ArgumentNullException();
                    }
                    if (!Directory.Exists(value))
                    {
                        throw new DirectoryNotFoundException();
                    }
                    string warningMessage;
                    if (!IsDirectorySupportedForVideoDirectory(value, out warningMessage))
                    {
                        throw new ArgumentException(warningMessage);
                    }
                    if (!TestDirectoryPermissions(value))
                    {
                        throw new UnauthorizedAccessException();
                    }

                    // Fire the changing event
                    DirectoryChangingCancelEventArgs args = new DirectoryChangingCancelEventArgs(m_rootVideoDirectory, value);
                    // A cancel here returns without throwing, unlike the Enabled setter.
                    this.RootVideoDirectoryChanging.FireCancelableEventSync(this, args, G.WerksEventLog);
                    if (args.Cancel)
                    {
                        return;
                    }

                    // We need to save the current index before changing
                    if (this.IsRootVideoDirectoryValid)
                    {
                        // Saving must come before the clears below, which empty every camera's
                        // index. It is skipped while the manager is disabled, because
                        // IsRootVideoDirectoryValid is then false.
                        this.SaveAllSegmentsIndexes(null);
                    }

                    // Clear the lists.  Saving exceptions are already absorbed and reported by the appropriate methods
                    this.ClearActiveCamerasWithVideoDirectory();
                    this.ClearInactiveCamerasWithVideoDirectory();
                    // A new directory may be on a different drive, so the low-space warning is
                    // re-armed.
                    m_lowAvailableFreeSpaceSinceQuotaChange = false;

                    // Change the value
                    m_rootVideoDirectory = value;
                    // Marked valid directly because the checks above have just passed; this may
                    // raise IsRootVideoDirectoryValidChanged.
                    this.UpdateVideoDirectoryValidOnLastCheck(true);

                    // Fire the changed event
                    DirectoryChangedEventArgs args2 = new DirectoryChangedEventArgs(args.OldDirectory, args.NewDirectory);
                    // The changed event carries the old and new paths from the changing event's
                    // arguments. The Enabled assignment that follows can still throw if
                    // EnabledChanging is cancelled, after the new directory is already stored.
                    this.RootVideoDirectoryChanged.FireEventAsync(this, args2, G.WerksEventLog);

                    // Realize the root directory and its contents
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Valid only when the manager is enabled, the path is set, the directory exists and its
        /// file list can be read. Where access control lists are available, none of its rules,
        /// explicit or inherited, may be a Deny rule, even one for an unrelated account. Every read
        /// touches the disk and may raise IsRootVideoDirectoryValidChanged through
        /// UpdateVideoDirectoryValidOnLastCheck.
        /// </summary>
        public bool IsRootVideoDirectoryValid
        {
            get
            {
                bool valid = false;

                // Check for existence
                if (this.Enabled && !String.IsNullOrEmpty(m_rootVideoDirectory))
                {
                    valid = Directory.Exists(m_rootVideoDirectory);
                    if (valid)
                    {
                        // Checking if the directory exists doesn't check if we have permission
                        // to read the directory.  GetFiles is a simple directory only enumeration, 
                        // so if we can successfully determine that we can read it, then we can move on.
                        try
                        {
                            // The returned array is not used. The call only proves the directory
                            // can be listed; a failure falls to the catch below and marks the
                            // directory invalid.
                            string[] files = Directory.GetFiles(m_rootVideoDirectory);

                            // Additional verification for denied privileges on security access.
                            // We check this only if we can actually read the directory contents.
                            AuthorizationRuleCollection authorizationRules = Directory.GetAccessControl(m_rootVideoDirectory).GetAccessRules(true, true, typeof(NTAccount));
                            // AccessControlType has only Allow and Deny, so any rule that is not
                            // Allow is a Deny rule.
                            foreach (FileSystemAccessRule securityRule in authorizationRules)
                            {
                                if (securityRule.AccessControlType != AccessControlType.Allow)
                                {
                                    valid = false;
                                    break;
                                }
                            }
                        }
                        catch (PlatformNotSupportedException)
                        {
                            // No access control lists on this platform (Mono): reading the directory is the check.
                        }
                        catch (Exception ex)
                        {
                            valid = false;
                            G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} when trying to read the directory '{1}' with exception:\r\n{2}", MethodBase.GetCurrentMethod().Name, m_rootVideoDirectory, ex.Message));
                        }
                    }
                }

                // Update on change
                this.UpdateVideoDirectoryValidOnLastCheck(valid);

                return valid;
            }
        }

        /// <summary>
        /// Stores the new result and raises IsRootVideoDirectoryValidChanged asynchronously, but
        /// only when it differs from the stored one.
        /// </summary>
        private void UpdateVideoDirectoryValidOnLastCheck(bool newIsValid)
        {
            if (m_rootVideoDirectoryValidOnLastCheck != newIsValid)
            {
                // Update
                m_rootVideoDirectoryValidOnLastCheck = newIsValid;

                // Fire the event
                this.IsRootVideoDirectoryValidChanged.FireEventAsync(this, EventArgs.Empty, G.WerksEventLog);
            }
        }

        /// <summary>
        /// Values below the minimum allowed are raised to it, with an audit log showing both sizes.
        /// Every change clears the low-space latch and is logged with the old and new byte counts.
        /// The new limit takes effect at the next disk check, which this setter does not schedule.
        /// </summary>
        public long DiskQuotaBytes
        {
            get
            {
                return m_diskQuotaBytes;
            }
            set
            {
                if (m_diskQuotaBytes != value)
                {
                    // Record the old value for the log message
                    long oldValue = m_diskQuotaBytes;

                    // Update the quota
                    if (value >= C.s64DiskQuota_MinAllowed)
                    {
                        m_diskQuotaBytes = value;
                        m_lowAvailableFreeSpaceSinceQuotaChange = false;
                    }
                    else
                    {
                        m_diskQuotaBytes = C.s64DiskQuota_MinAllowed;
                        m_lowAvailableFreeSpaceSinceQuotaChange = false;
                        G.WerksEventLog.Write(LogLevel.Audit, String.Format(CultureInfo.InvariantCulture, "Disk quota set to min allowed value of {0} instead of {1} in DiskQuotaBytes_set", Shlwapi.StrFormatByteSize(C.s64DiskQuota_MinAllowed), Shlwapi.StrFormatByteSize(value)));
                    }

                    // Log
                    G.WerksEventLog.Write(LogLevel.Audit, String.Format(CultureInfo.InvariantCulture, "Disk quota bytes changed from {0} to {1}", oldValue, m_diskQuotaBytes));
                }
            }
        }

        /// <summary>
        /// Stored without validation. A zero or negative value turns off the age limit in
        /// CheckDayQuota. Each change is logged.
        /// </summary>
        public int DayQuota
        {
            get
            {
                return m_dayQuota;
            }
            set
            {
                if (m_dayQuota != value)
                {
                    int oldValue = m_dayQuota;
                    m_dayQuota = value;
                    G.WerksEventLog.Write(LogLevel.Audit, String.Format(CultureInfo.InvariantCulture, "Day quota changed from {0} to {1}", oldValue, m_dayQuota));
                }
            }
        }

        public StorageSpace ActiveCameraDiskSpaceUsed
        {
            get
            {
                return m_activeCameraDiskSpaceUsed;
            }
        }

        public StorageSpace InactiveCameraDiskSpaceUsed
        {
            get
            {
                return m_inactiveCameraDiskSpaceUsed;
            }
        }

        /// <summary>
        /// Both totals are summed under the lock so the two halves are consistent, and TotalBytes
        /// is replaced by the byte quota. EnforceDiskQuota compares this value's UsedBytes against
        /// the quota.
        /// </summary>
        public StorageSpace TotalDiskSpaceUsed
        {
            get
            {
                StorageSpace tmp;
                lock (m_lockDiskSpaceSync)
                {
                    tmp = m_activeCameraDiskSpaceUsed + m_inactiveCameraDiskSpaceUsed;
                    tmp.TotalBytes = m_diskQuotaBytes;
                }
                return tmp;
            }
        }

        public int MaxVideoFileSizeBytes
        {
            get
            {
                return m_maxVideoFileSizeBytes;
            }
        }

        public int MinTimeBetweenFilesMilliseconds
        {
            get
            {
                return m_minTimeBetweenFilesMilliseconds;
            }
        }

        public TimeSpan AutoSaveInterval
        {
            get
            {
                return m_autoSaveInterval;
            }
            set
            {
                m_autoSaveInterval = value;
            }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while the live
        /// collection changes.
        /// </summary>
        public CCameraCollection ActiveCamerasWithVideoDirectory
        {
            get
            {
                CCameraCollection tmp;
                lock (m_lockDiskSpaceSync)
                {
                    tmp = new CCameraCollection(m_activeCamerasWithVideoDirectory);
                }
                return tmp;
            }
        }

        public CCameraCollection InactiveCamerasWithVideoDirectory
        {
            get
            {
                CCameraCollection tmp;
                lock (m_lockDiskSpaceSync)
                {
                    tmp = new CCameraCollection(m_inactiveCamerasWithVideoDirectory);
                }
                return tmp;
            }
        }

        /// <summary>
        /// Builds the camera folder path from the root and GetCameraVideoFolderName without
        /// checking that the folder exists. An invalid root logs an error and returns null; a null
        /// camera also returns null.
        /// </summary>
        public string GetNominalCameraVideoDirectory(CCamera camera)
        {
            if (this.IsRootVideoDirectoryValid)
            {
                string subFolderName = GetCameraVideoFolderName(camera);
                if (!String.IsNullOrEmpty(subFolderName))
                {
                    return Path.Combine(this.RootVideoDirectory, subFolderName);
                }
            }
            else
            {
				G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Root video directory is unexpectedly invalid.", MethodBase.GetCurrentMethod().Name));
            }
            return null;
        }

        /// <summary>
        /// Ensures the camera folder exists, then names the new file "LMN S&lt;timestamp&gt;
        /// E.&lt;extension&gt;" directly in that folder rather than in a dated subfolder.
        /// MoveVideoFileIntoFileStructure later moves it, and CleanupOldOrphanRecordings deletes
        /// old ones left behind. The extension comes from the recording type. Returns null if the
        /// folder cannot be ensured.
        /// </summary>
        public string GetFullFilePathForNewRecording(CCamera camera, MediaRecordingType mediaRecordingType)
        {
            string cameraVideoDirectoryValidated = EnsureCameraVideoDirectory(camera);
            if (!String.IsNullOrEmpty(cameraVideoDirectoryValidated))
            {
                string fileName;
                
                // Windows uses long file names now (unlike it used to), so we no longer need to shorten our file names.
                {
                    DateTime now = DateTime.Now;
                    // Local time down to 100 ns ticks plus the UTC offset, so two recordings
                    // started in the same second still get different names.
                    fileName = now.ToString("yyyy-MM-ddTHHmmss.fffffffzzzz", CultureInfo.InvariantCulture);
					// Colons are not allowed in Windows file names. The time part has none, so
					// this affects only the offset.
					fileName = fileName.Replace(":", "");
                }

                return Path.Combine(cameraVideoDirectoryValidated, String.Format(CultureInfo.InvariantCulture, "LMN S{0} E.{1}", fileName, Calbelia.Brarenia.MeldeTo.Interop.WelreRexMedia.GetMediaRecordingFileExtension(mediaRecordingType)));
            }
            return null;
        }

        /// <summary>
        /// Composes root\name (MAC)\yyyy\MM\dd\FileName, with the year padded to four digits and
        /// the month and day to two, all taken from the segment's StartTime. For a segment starting
        /// on day 7 of month 3, the last two folders are "03\07". Nothing is created; a null
        /// camera, a null segment or an invalid root gives null.
        /// </summary>
        public string GetFullFilePathForVideoSegment(CCamera camera, VideoSegment segment)
        {
            if (camera != null && segment != null)
            {
                string nominalCameraVideoDirectory = GetNominalCameraVideoDirectory(camera);
                if (!String.IsNullOrEmpty(nominalCameraVideoDirectory))
                {
                    DateTime startDateTime = segment.StartTime;
                    return Path.Combine(nominalCameraVideoDirectory, startDateTime.Year.ToString("D4", CultureInfo.InvariantCulture), startDateTime.Month.ToString("D2", CultureInfo.InvariantCulture), startDateTime.Day.ToString("D2", CultureInfo.InvariantCulture), segment.FileName);
                }
            }
            return null;
        }

        /// <summary>
        /// Implementation of <see cref="IVideoFileManager.GetThumbnailForVideoSegment(ICamera, VideoSegment, int, int)"/>
        /// </summary>
        Image IVideoFileManager.GetThumbnailForVideoSegment(ICamera camera, VideoSegment segment, int imageWidth, int imageHeight)
        {
            return GetThumbnailForVideoSegment(camera, segment, this, imageWidth, imageHeight);
        }

        /// <summary>
        /// Creates a thumbnail image using information found in the given parameters.
        /// </summary>
        /// <param name="aVideoFileMgr"></param>
        /// <param name="camera"></param>
        /// <param name="segment"></param>
        /// <param name="imageWidth"></param>
        /// <param name="imageHeight"></param>
        /// <returns></returns>
        public static Image GetThumbnailForVideoSegment(ICamera camera, VideoSegment segment, IVideoFileManager aVideoFileMgr = null, int imageWidth = 160, int imageHeight = 120)
        {
            Image imageRetVal = null;
            IVideoFileManager videoFileMgr = aVideoFileMgr ?? G.VideoFileManager;
            string pathToSegmentFile = videoFileMgr.GetFullFilePathForVideoSegment(camera, segment);
            try
            {
                const int thumbnailQuality = 85;
                ISample thumbnailSample;
                CMeldeToDxCam.ExtractThumbnailFromMp4File(pathToSegmentFile, thumbnailQuality, out thumbnailSample);

				int iImageSize = thumbnailSample.GetBufferSize();
				if (iImageSize > 0)
                {
                    byte[] baThumbnailImageBytes = new byte[iImageSize];
                    // Marshal.Copy moves the native thumbnail bytes into a managed array that a
                    // MemoryStream can wrap for Bitmap to decode.
                    Marshal.Copy(thumbnailSample.BufferPointer, baThumbnailImageBytes, 0, iImageSize);
                    using (MemoryStream msThunbnailImageStream = new MemoryStream(baThumbnailImageBytes))
                    {
                        using (Bitmap bmThumbnailImage = new Bitmap(msThunbnailImageStream))
                        {
                            // GetThumbnailImage creates a new image, so the result stays usable
                            // after the source bitmap and stream are disposed.
                            imageRetVal = bmThumbnailImage.GetThumbnailImage(imageWidth, imageHeight, null, IntPtr.Zero);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Error, "Unexpected exception in {0} for {1}.\r\n{2}", FormatInvariantLogger.GetFullName(MethodBase.GetCurrentMethod()), pathToSegmentFile, ex);
                imageRetVal = null;
            }
            return imageRetVal;
        }

        /// <summary>
        /// Moves a finished recording into root\name (MAC)\yyyy\MM\dd, keeping the segment's
        /// FileName, and stamps the file's creation, access and write times with the segment start.
        /// It fails with a log entry when the root is invalid, the source is missing or the dated
        /// folder cannot be made. newFileName is set only on success.
        /// </summary>
        public bool MoveVideoFileIntoFileStructure(string fileName, CCamera camera, VideoSegment segment, out string newFileName)
        {
            newFileName = null;
            if (!this.IsRootVideoDirectoryValid)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Attempt to move new video file into file structure when root video directory is not valid: {1}", MethodBase.GetCurrentMethod().Name, fileName));
                return false;
            }
            if (!File.Exists(fileName))
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Attempt to move new video file into file structure that doesn't exist: {1}", MethodBase.GetCurrentMethod().Name, fileName));
                return false;
            }
            string cameraVideoDirectoryValidated = this.EnsureVideoSegmentDirectoryExists(camera, segment);
            if (String.IsNullOrEmpty(cameraVideoDirectoryValidated))
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Attempt to move new video file into file structure, but failed to ensure the necessary video directory exists or is created for file '{1}'", MethodBase.GetCurrentMethod().Name, fileName));
                return false;
            }
            string fullPath = Path.Combine(cameraVideoDirectoryValidated, segment.FileName);
            try
            {
                // An identical path, compared ordinally, means the file is already in place. That
                // counts as success, with no move and no timestamp change.
                if (String.CompareOrdinal(fileName, fullPath) != 0)
                {
                    // A file already at the target is deleted so that File.Move, which fails when
                    // the target exists, can proceed.
                    if (File.Exists(fullPath))
                    {
                        G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Unexpectedly found a file by the same name that already exists - '{1}'. Deleting file, and renaming {2} to the name.", MethodBase.GetCurrentMethod().Name, fullPath, fileName));
                        File.Delete(fullPath);
                    }

                    // If the source file is no longer where we expect it, look for it in the camera's video directory
                    if (!File.Exists(fileName))
                    {
                        // Looks for a file of the same name directly in the camera folder, which
                        // is where GetFullFilePathForNewRecording puts new recordings.
                        string nominalCameraVideoDirectoryValidated = GetNominalCameraVideoDirectory(camera);
                        fileName = Path.Combine(nominalCameraVideoDirectoryValidated, Path.GetFileName(fileName));
                    }
                    File.Move(fileName, fullPath);
                    // Setting all three times to the segment start makes the file's timestamps
                    // agree with its place in the dated tree.
                    File.SetCreationTime(fullPath, segment.StartTime);
                    File.SetLastAccessTime(fullPath, segment.StartTime);
                    File.SetLastWriteTime(fullPath, segment.StartTime);
                }
                newFileName = fullPath;
                return true;
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} when trying to move the new video file '{1}' to '{2}':\r\n{3}", MethodBase.GetCurrentMethod().Name, fileName, fullPath, ex));
            }
            return false;
        }

        /// <summary>
        /// Returns the camera's nominal folder, making it if needed. If it is missing but a folder
        /// ending in this camera's "(MAC)" exists, that folder is renamed to the nominal name, so
        /// "Porch (AA-BB)" becomes "Front (AA-BB)" after the camera is renamed Front. If the rename
        /// fails, the old folder's path is returned; if no folder matches, one is created. Null
        /// means no usable folder.
        /// </summary>
        public string EnsureCameraVideoDirectory(CCamera camera)
        {
            string nominalCameraVideoDirectory = GetNominalCameraVideoDirectory(camera);
            if (String.IsNullOrEmpty(nominalCameraVideoDirectory))
            {
                return null;
            }

            // An existing nominal folder is used as is, even if another folder with the same MAC
            // also exists.
            if (Directory.Exists(nominalCameraVideoDirectory))
            {
                // Found the right directory
                return nominalCameraVideoDirectory;
            }

            DirectoryInfo rootVideoDirInfo = new DirectoryInfo(this.RootVideoDirectory);

            // Note: it is possible that more than one directory exists that matches this mac address.
            // Since mac addresses are unique, this should never occur and we handle it gracefully.
            string macAddressPattern = String.Format(CultureInfo.InvariantCulture, "*({0})", camera.strMacAddress_Camera);
            // Matches any folder ending in this MAC in parentheses, whatever name comes before it.
            DirectoryInfo[] macDirInfoArray = rootVideoDirInfo.GetDirectories(macAddressPattern);
            int macDirCount = macDirInfoArray.Length;
            if (macDirCount > 0)
            {
                // Handle the warning if it occurs
                if (macDirCount > 1)
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: More than one sub-directory with the Mac address {1} was found. Using the first one found.", MethodBase.GetCurrentMethod().Name, camera.strMacAddress_Camera));
                }

                // Log that we are renaming the directory
                DirectoryInfo dirInfo = macDirInfoArray[0];
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: We were expecting the directory {1}, but found {2}. Renaming to {1}.", MethodBase.GetCurrentMethod().Name, nominalCameraVideoDirectory, dirInfo.Name));

                // Rename it
                try
                {
                    dirInfo.MoveTo(nominalCameraVideoDirectory);
                    if (Directory.Exists(nominalCameraVideoDirectory))
                    {
                        return nominalCameraVideoDirectory;
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} when trying to move the directory '{1}' to '{2}'. Using '{1}' until called again:\r\n{3}", MethodBase.GetCurrentMethod().Name, dirInfo.FullName, nominalCameraVideoDirectory, ex));
                    // Refresh drops the DirectoryInfo's cached state, so Exists reflects the disk
                    // after the failed move.
                    dirInfo.Refresh();
                    if (dirInfo.Exists)
                    {
                        return dirInfo.FullName;
                    }
                }
            }
            else
            {
                // Try to create the directory
                try
                {
                    // CreateDirectory also creates any missing parents, and it does not fail if
                    // the folder has appeared in the meantime.
                    DirectoryInfo dirInfo = Directory.CreateDirectory(nominalCameraVideoDirectory);
                    if (dirInfo.Exists)
                    {
                        return nominalCameraVideoDirectory;
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} when trying to create the camera directory '{1}': {2}", MethodBase.GetCurrentMethod().Name, nominalCameraVideoDirectory, ex));
                }
            }
            return null;
        }

        /// <summary>
        /// Ensures the camera folder and then its year, month and day folders from the segment's
        /// StartTime. Returns the day folder, or null if any level fails.
        /// </summary>
        public string EnsureVideoSegmentDirectoryExists(CCamera camera, VideoSegment segment)
        {
            string cameraVideoDirectoryValidated = EnsureCameraVideoDirectory(camera);
            if (!String.IsNullOrEmpty(cameraVideoDirectoryValidated))
            {
                DateTime startDate = segment.StartTime;
                string yearMonthDayDirectoryValidated = EnsureYearMonthDayVideoDirectory(cameraVideoDirectoryValidated, startDate);
                if (!String.IsNullOrEmpty(yearMonthDayDirectoryValidated))
                {
                    return yearMonthDayDirectoryValidated;
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes the segment's file and then any day, month and year folders it leaves empty.
        /// Segments pending download have no file and are skipped, as are segments whose path
        /// cannot be built or whose file is already gone. A read-only file is treated as protected:
        /// the segment is marked protected and NotSupportedException is thrown without deleting
        /// anything.
        /// </summary>
        public void DeleteVideoFile(CCamera camera, VideoSegment segment, MediaRecordingDeleteReason reason)
        {
            if (segment != null && !segment.PendingDownload)
            {
                string fileName = this.GetFullFilePathForVideoSegment(camera, segment);
                if (fileName != null)
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    if (fileInfo.Exists)
                    {
                        // Check if the file is read-only.
                        if (fileInfo.IsReadOnly)
                        {
                            camera.VideoSegments.SetVideoSegmentIsProtected(segment, true);
                            throw new NotSupportedException(Werks.Properties.Resources.VideoFileManager_FileIsReadOnly_MustMakeItWriteable);
                        }

                        // Delete the file
                        using(new AllowVideoFileDelete(camera, segment))
                        {
                            // The delete runs inside an AllowVideoFileDelete scope for this camera
                            // and segment, which is disposed straight afterwards.
                            fileInfo.Delete();
                        }
                        this.OnDeletedVideoFile(camera, segment, reason, fileInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Loads every camera index and returns the number of segments loaded. The order is
        /// progress begin, cancelable event, discovery, swapping in the new collections and loading
        /// under the lock, progress end, loaded event, then starting the worker and scheduling a
        /// disk check. An invalid root or a progress cancel returns 0 with the collections
        /// unchanged; an event cancel throws OperationCanceledException.
        /// </summary>
        public int LoadAllSegmentsIndexes(ILoadSegmentsIndexProgress progressCallback)
        {
            G.WerksEventLog.Write(LogLevel.Audit, "VideoFileManager.LoadAllSegmentsIndexes called.");
            if (!IsRootVideoDirectoryValid)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: Root video directory is not currently valid.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name));
                return 0;
            }
           
            bool callbackCancel = false;
            
            // Let the progress callback know we're beginning
            if (progressCallback != null)
            {
                progressCallback.OnBeginLoad(ref callbackCancel);
                if (callbackCancel)
                {
                    return 0;
                }
            }

            // Let other interested parties know we're beginning
            CancelEventArgs cancelEventArgs = new CancelEventArgs(false);
            this.LoadingAllSegmentsIndexes.FireCancelableEventSync(this, cancelEventArgs, G.WerksEventLog);
            if (cancelEventArgs.Cancel)
            {
                throw new OperationCanceledException();
            }

            // Determine the # of cameras we have to load
            CCameraCollection activeCamerasWithVideoDirectory;
            CCameraCollection inactiveCamerasWithVideoDirectory;
            // Discovery scans the root folder and the camera manager's lists before the lock is
            // taken.
            this.FindCamerasWithVideoDirectory(out activeCamerasWithVideoDirectory, out inactiveCamerasWithVideoDirectory);
            if (progressCallback != null)
            {
                progressCallback.OnDiscoveredSegmentsIndexesToLoad(activeCamerasWithVideoDirectory.Count, inactiveCamerasWithVideoDirectory.Count, ref callbackCancel);
                if (callbackCancel)
                {
                    return 0;
                }
            }

            // Load them
            int segmentCount = 0;
            // If another load is already filling the collections, this call skips the load but
            // still reports completion, starts the worker and checks disk usage, then returns 0.
            if (!m_loadingAll)
            {
                m_loadingAll = true;
                // Clearing and loading both happen under the lock, so collection readers that take
                // it wait until the whole load is done.
                lock (m_lockDiskSpaceSync)
                {
                    this.ClearActiveCamerasWithVideoDirectory();
                    this.ClearInactiveCamerasWithVideoDirectory();
                    m_activeCamerasWithVideoDirectory = activeCamerasWithVideoDirectory;
                    m_inactiveCamerasWithVideoDirectory = inactiveCamerasWithVideoDirectory;
                    foreach (CCamera activeCamera in activeCamerasWithVideoDirectory)
                    {
                        VideoSegmentsIndex index = activeCamera.VideoSegments;
                        if (!index.IsLoaded)
                        {
                            // Only indexes that are not yet loaded are loaded and counted. Each
                            // one's protected and unprotected bytes are added whole to the
                            // matching total, which is why m_loadingAll suppresses the per-segment
                            // callbacks.
                            segmentCount += index.Load(progressCallback);
                            m_activeCameraDiskSpaceUsed.UnprotectedBytes += index.DiskSpaceUsed.UnprotectedBytes;
                            m_activeCameraDiskSpaceUsed.ProtectedBytes += index.DiskSpaceUsed.ProtectedBytes;
                        }
                        this.SubscribeToActiveCameraEvents(activeCamera);
                    }
                    foreach (CCamera inactiveCamera in inactiveCamerasWithVideoDirectory)
                    {
                        VideoSegmentsIndex index = inactiveCamera.VideoSegments;
                        if (!index.IsLoaded)
                        {
                            segmentCount += index.Load(progressCallback);
                            m_inactiveCameraDiskSpaceUsed.UnprotectedBytes += index.DiskSpaceUsed.UnprotectedBytes;
                            m_inactiveCameraDiskSpaceUsed.ProtectedBytes += index.DiskSpaceUsed.ProtectedBytes;
                        }
                        this.SubscribeToInactiveCameraEvents(inactiveCamera);
                    }
                }
                m_loadingAll = false;
            }
  
            // Let the progress callback know we're done
            if (progressCallback != null)
            {
                progressCallback.OnEndLoad();
            }
            // After the loaded event, the worker is started (which does nothing if one is running)
            // and a disk check is scheduled, so an overrun found in the loaded indexes is acted
            // on.
            this.LoadedAllSegmentsIndexes.FireEventAsync(this, EventArgs.Empty, G.WerksEventLog);

            // Start the worker thread
            this.StartWorkerThread();

            // Start tracking any overuse of disk space
            this.CheckDiskUsage();
            
            // done
            return segmentCount;
        }

        /// <summary>
        /// Saves every camera index in both collections and returns the sum of what each Save
        /// returns. It first counts the cameras with at least one segment and the total segments,
        /// for the progress callback; indexes with no segments are still saved. An invalid root or
        /// a progress cancel returns 0; an event cancel throws OperationCanceledException.
        /// </summary>
        public int SaveAllSegmentsIndexes(ISaveSegmentsIndexProgress progressCallback)
        {
            G.WerksEventLog.Write(LogLevel.Audit, "VideoFileManager.SaveAllSegmentsIndexes called.");
            if (!IsRootVideoDirectoryValid)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: Root video directory is not currently valid.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name));
                return 0;
            }

            int fileCount = 0;
            bool callbackCancel = false;

            // Let the progress callback know we're beginning
            if (progressCallback != null)
            {
                progressCallback.OnBeginSave(ref callbackCancel);
                if (callbackCancel)
                {
                    return 0;
                }
            }

            // Let other interested parties know we're beginning
            CancelEventArgs cancelEventArgs = new CancelEventArgs(false);
            this.SavingAllSegmentsIndexes.FireCancelableEventSync(this, cancelEventArgs, G.WerksEventLog);
            if (cancelEventArgs.Cancel)
            {
                throw new OperationCanceledException();
            }

            // Report how many indexes we have to save
            {
                // These counts are used only for progress reporting. For example, three active
                // cameras with 0, 5 and 2 segments report 2 active cameras and 7 segments.
                int activeCamerasWithVideoSegments = 0;
                int inactiveCamerasWithVideoSegments = 0;
                long totalSegments = 0;
                foreach (CCamera activeCamera in m_activeCamerasWithVideoDirectory)
                {
                    int segmentCount = activeCamera.VideoSegments.Count;
                    totalSegments += segmentCount;
                    if (segmentCount > 0)
                    {
                        ++activeCamerasWithVideoSegments;
                    }
                }
                foreach (CCamera inactiveCamera in m_inactiveCamerasWithVideoDirectory)
                {
                    int segmentCount = inactiveCamera.VideoSegments.Count;
                    totalSegments += segmentCount;
                    if (segmentCount > 0)
                    {
                        ++inactiveCamerasWithVideoSegments;
                    }
                }
                if (progressCallback != null)
                {
                    progressCallback.OnDiscoveredSegmentsIndexesToSave(activeCamerasWithVideoSegments, inactiveCamerasWithVideoSegments, totalSegments, ref callbackCancel);
                    if (callbackCancel)
                    {
                        return 0;
                    }
                }
            }

            // Save them
            foreach (CCamera activeCamera in m_activeCamerasWithVideoDirectory)
            {
                // The live collections are iterated here, not copies.
                fileCount += activeCamera.VideoSegments.Save(progressCallback);
            }
            foreach (CCamera inactiveCamera in m_inactiveCamerasWithVideoDirectory)
            {
                fileCount += inactiveCamera.VideoSegments.Save(progressCallback);
            }

            // Let the progress callback know we're done
            if (progressCallback != null)
            {
                progressCallback.OnEndSave();
            }
            this.SavedAllSegmentsIndexes.FireEventAsync(this, EventArgs.Empty, G.WerksEventLog);

            // done
            return fileCount;
        }

        /// <summary>
        /// Saves the current indexes, rediscovers the cameras and swaps in fresh collections, then
        /// loads and rebuilds each index from the files on disk; returns the number of segments
        /// rebuilt. It ends like LoadAllSegmentsIndexes, by starting the worker and scheduling a
        /// disk check. Unlike the load, only the swap runs under the lock, and the totals that the
        /// clears reset are not added back here.
        /// </summary>
        public int RebuildAll(IRebuildVideoSegmentsIndexProgress progressCallback)
        {
            G.WerksEventLog.Write(LogLevel.Audit, "VideoFileManager.RebuildAll called.");
            if (!IsRootVideoDirectoryValid)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: Root video directory is not currently valid.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name));
                return 0;
            }

            bool callbackCancel = false;

            // Let the progress callback know we're beginning
            if (progressCallback != null)
            {
                progressCallback.OnBeginRebuild(ref callbackCancel);
                if (callbackCancel)
                {
                    return 0;
                }
            }

            // Let other interested parties know we're beginning
            CancelEventArgs cancelEventArgs = new CancelEventArgs(false); 
            this.RebuildingAllSegmentsIndexes.FireCancelableEventSync(this, cancelEventArgs, G.WerksEventLog);
            if (cancelEventArgs.Cancel)
            {
                throw new OperationCanceledException();
            }
            
            // Save any existing indices if they are loaded
            if (this.IsRootVideoDirectoryValid)
            {
                // Saving first preserves unsaved index changes, because the clears below empty
                // every index.
                this.SaveAllSegmentsIndexes(null);
            }

            // Determine the # of cameras we have to rebuild
            CCameraCollection activeCamerasWithVideoDirectory;
            CCameraCollection inactiveCamerasWithVideoDirectory;
            this.FindCamerasWithVideoDirectory(out activeCamerasWithVideoDirectory, out inactiveCamerasWithVideoDirectory);
            if (progressCallback != null)
            {
                progressCallback.OnDiscoveredCamerasToRebuild(activeCamerasWithVideoDirectory.Count, inactiveCamerasWithVideoDirectory.Count, ref callbackCancel);
                if (callbackCancel)
                {
                    return 0;
                }
            }

            // Rebuild them
            int totalSegmentCount = 0;
            // If a rebuild is already in progress, this call skips the work and returns 0 after
            // the completion steps.
            if (!m_rebuildingAll)
            {
                m_rebuildingAll = true;
                lock (m_lockDiskSpaceSync)
                {
                    this.ClearActiveCamerasWithVideoDirectory();
                    this.ClearInactiveCamerasWithVideoDirectory();
                    m_activeCamerasWithVideoDirectory = activeCamerasWithVideoDirectory;
                    m_inactiveCamerasWithVideoDirectory = inactiveCamerasWithVideoDirectory;
                }
                foreach (CCamera activeCamera in activeCamerasWithVideoDirectory)
                {
                    if (!activeCamera.VideoSegments.IsLoading && !activeCamera.VideoSegments.IsLoaded)
                    {
                        activeCamera.VideoSegments.Load(null); // Make sure it is loaded.  This helps us get an accurate count of the # of new files added in the OnVideoSegmentsAdded_UpdateTotalDiskSpaceUsed method
                    }
                    // Each index is loaded first when it is neither loading nor loaded, then
                    // rebuilt with the progress callback, and the counts are summed.
                    totalSegmentCount += activeCamera.VideoSegments.Rebuild(progressCallback);
                    this.SubscribeToActiveCameraEvents(activeCamera);
                }
                foreach (CCamera inactiveCamera in inactiveCamerasWithVideoDirectory)
                {
                    if (!inactiveCamera.VideoSegments.IsLoading && !inactiveCamera.VideoSegments.IsLoaded)
                    {
                        inactiveCamera.VideoSegments.Load(null); // Make sure it is loaded.  This helps us get an accurate count of the # of new files added in the OnVideoSegmentsAdded_UpdateTotalDiskSpaceUsed method
                    }
                    totalSegmentCount += inactiveCamera.VideoSegments.Rebuild(progressCallback);
                    this.SubscribeToInactiveCameraEvents(inactiveCamera);
                }
                m_rebuildingAll = false;
            }

            // Let the progress callback know we're done
            if (progressCallback != null)
            {
                progressCallback.OnEndRebuild();
            }
            this.RebuiltAllSegmentsIndexes.FireEventAsync(this, EventArgs.Empty, G.WerksEventLog);

            // Start the worker thread
            this.StartWorkerThread();

            // Start tracking any overuse of disk space
            this.CheckDiskUsage();

            // done
            return totalSegmentCount;
        }

        public int RefreshCamerasWithVideoDirectoryLists()
        {
            CCameraCollection newActiveCameras;
            CCameraCollection obsoleteActiveCameras;
            CCameraCollection newInactiveCameras;
            CCameraCollection obsoleteInactiveCameras;
            return this.RefreshCamerasWithVideoDirectoryLists(out newActiveCameras, out obsoleteActiveCameras, out newInactiveCameras, out obsoleteInactiveCameras);
        }

        /// <summary>
        /// Reconciles the collections with a fresh scan, matching by MAC, and returns how many
        /// cameras were added or dropped on each side. Held cameras that the scan no longer finds
        /// are dropped with their bytes, unless the other collection holds them. For example, a
        /// camera with a folder that was deleted from the camera manager counts twice, as obsolete
        /// active and as new inactive, so the result is 2.
        /// </summary>
        public int RefreshCamerasWithVideoDirectoryLists(out CCameraCollection newActiveCameras, out CCameraCollection obsoleteActiveCameras, out CCameraCollection newInactiveCameras, out CCameraCollection obsoleteInactiveCameras)
        {
            int refreshCount = 0;
            newActiveCameras = new CCameraCollection();
            obsoleteActiveCameras = new CCameraCollection();
            newInactiveCameras = new CCameraCollection();
            obsoleteInactiveCameras = new CCameraCollection();
            lock (m_lockDiskSpaceSync)
            {
                // Discover new camera lists
                CCameraCollection discoveredActiveCameras;
                CCameraCollection discoveredInactiveCameras;
                this.FindCamerasWithVideoDirectory(out discoveredActiveCameras, out discoveredInactiveCameras);

                // Determine what cameras already exist in our existing lists
                foreach (CCamera existingActiveCamera in m_activeCamerasWithVideoDirectory)
                {
                    // Removing matches from the discovered copy leaves only cameras not yet held,
                    // which the loops below treat as new.
                    if (discoveredActiveCameras.Contains(existingActiveCamera.strMacAddress_Camera))
                    {
                        discoveredActiveCameras.Remove(existingActiveCamera.strMacAddress_Camera);
                    }
                    else
                    {
                        obsoleteActiveCameras.Add(existingActiveCamera);
                    }
                }
                foreach (CCamera existingInactiveCamera in m_inactiveCamerasWithVideoDirectory)
                {
                    if (discoveredInactiveCameras.Contains(existingInactiveCamera.strMacAddress_Camera))
                    {
                        discoveredInactiveCameras.Remove(existingInactiveCamera.strMacAddress_Camera);
                    }
                    else
                    {
                        obsoleteInactiveCameras.Add(existingInactiveCamera);
                    }
                }

                // The remaining cameras in the dicover lists are new, so we need to load them
                foreach (CCamera newActiveCamera in discoveredActiveCameras)
                {
                    // New cameras are loaded unless the other collection already holds them, so a
                    // camera moving between collections keeps its loaded index. Each is then
                    // placed through OnCameraBecomingActive or OnCameraBecomingInactive.
                    if (!m_inactiveCamerasWithVideoDirectory.Contains(newActiveCamera.strMacAddress_Camera))
                    {
                        newActiveCamera.VideoSegments.Load(null);
                    }
                    this.OnCameraBecomingActive(newActiveCamera);
                    newActiveCameras.Add(newActiveCamera);
                }
                foreach (CCamera newInactiveCamera in discoveredInactiveCameras)
                {
                    if (!m_activeCamerasWithVideoDirectory.Contains(newInactiveCamera.strMacAddress_Camera))
                    {
                        newInactiveCamera.VideoSegments.Load(null);
                    }
                    this.OnCameraBecomingInactive(newInactiveCamera);
                    newInactiveCameras.Add(newInactiveCamera);
                }

                // Remove obsolete cameras
                foreach (CCamera activeCamera in obsoleteActiveCameras)
                {
                    // A camera that the other collection now holds was already moved, and its
                    // bytes transferred, by OnCameraBecomingActive or OnCameraBecomingInactive.
                    // Subtracting here would remove its bytes a second time.
                    if (!m_inactiveCamerasWithVideoDirectory.Contains(activeCamera.strMacAddress_Camera))
                    {
                        m_activeCamerasWithVideoDirectory.Remove(activeCamera.strMacAddress_Camera);
                        m_activeCameraDiskSpaceUsed -= activeCamera.VideoSegments.DiskSpaceUsed;
                    }
                }
                foreach (CCamera inactiveCamera in obsoleteInactiveCameras)
                {
                    if (!m_activeCamerasWithVideoDirectory.Contains(inactiveCamera.strMacAddress_Camera))
                    {
                        m_inactiveCamerasWithVideoDirectory.Remove(inactiveCamera.strMacAddress_Camera);
                        m_inactiveCameraDiskSpaceUsed -= inactiveCamera.VideoSegments.DiskSpaceUsed;
                    }
                }

                // Report the count of how many changed
                refreshCount = newActiveCameras.Count + obsoleteActiveCameras.Count + newInactiveCameras.Count + obsoleteInactiveCameras.Count;
            }
            return refreshCount;
        }

        public VideoSegment FindEarliestVideoSegment(out CCamera camera)
        {
            return this.FindEarliestVideoSegment(false, out camera);
        }

        public VideoSegment FindEarliestUnprotectedVideoSegment(out CCamera camera)
        {
            return this.FindEarliestVideoSegment(true, out camera);
        }

        /// <summary>
        /// Scans active and then inactive cameras for the segment with the smallest StartFileTime,
        /// optionally skipping protected ones; ties keep the first camera seen. When no index
        /// offers a candidate the result is null, but camera may still name the last camera
        /// examined, so callers must test the segment. The collections are read without the lock.
        /// </summary>
        public VideoSegment FindEarliestVideoSegment(bool skipProtected, out CCamera camera)
        {
            camera = null;
            VideoSegment earliestSegment = null;
            foreach (CCamera activeCamera in m_activeCamerasWithVideoDirectory)
            {
                VideoSegment candidateSegment = skipProtected ? activeCamera.VideoSegments.EarliestUnprotectedVideoSegment : activeCamera.VideoSegments.EarliestVideoSegment;
                if (earliestSegment == null)
                {
                    camera = activeCamera;
                    earliestSegment = candidateSegment;
                }
                else if (candidateSegment != null && candidateSegment.StartFileTime < earliestSegment.StartFileTime)
                {
                    camera = activeCamera;
                    earliestSegment = candidateSegment;
                }
            }
            foreach (CCamera inactiveCamera in m_inactiveCamerasWithVideoDirectory)
            {
                VideoSegment candidateSegment = skipProtected ? inactiveCamera.VideoSegments.EarliestUnprotectedVideoSegment : inactiveCamera.VideoSegments.EarliestVideoSegment;
                if (earliestSegment == null)
                {
                    camera = inactiveCamera;
                    earliestSegment = candidateSegment;
                }
                else if (candidateSegment != null && candidateSegment.StartFileTime < earliestSegment.StartFileTime)
                {
                    camera = inactiveCamera;
                    earliestSegment = candidateSegment;
                }
            }
            return earliestSegment;
        }

        /// <summary>
        /// Deletes the earliest unprotected segment through its index and returns it. Returns null
        /// when there is none, when the index is loading or rebuilding, or when the delete throws;
        /// camera can still be set in those cases. EnforceDiskQuota stops its loop on null.
        /// </summary>
        public VideoSegment DeleteEarliestUnprotectedVideoSegment(MediaRecordingDeleteReason reason, out CCamera camera)
        {
            VideoSegment earliestVideoSegment = this.FindEarliestUnprotectedVideoSegment(out camera);
            if (camera != null && earliestVideoSegment != null)
            {
                VideoSegmentsIndex candidateIndex = camera.VideoSegments;
                if (!candidateIndex.IsRebuilding && !candidateIndex.IsLoading)
                {
                    try
                    {
                        candidateIndex.Delete(earliestVideoSegment, reason);
                    }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} trying to delete the earliest video segment '{1}': {2}", MethodBase.GetCurrentMethod().Name, camera.VideoSegments.VideoIdFromVideoSegment(earliestVideoSegment), ex));
                        earliestVideoSegment = null;
                    }
                }
                else
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Avoiding deleting the earliest unprotected video segment in {0}, because the index is rebuilding or loading '{1}' (video segment: {2}, delete reason: {3}).", MethodBase.GetCurrentMethod().Name, camera.strCamNameNotNullOrEmpty, camera.VideoSegments.VideoIdFromVideoSegment(earliestVideoSegment), reason));
                    earliestVideoSegment = null;
                }
            }
            return earliestVideoSegment;
        }

        /// <summary>
        /// Resolves a video ID to its camera and segment, then to the file path. An unknown ID
        /// gives null.
        /// </summary>
        public string FullPathFromVideoId(string videoId)
        {
            CCamera camera = null;
            VideoSegmentsIndex index = null;
            VideoSegment segment = this.VideoSegmentFromVideoId(videoId, out camera, out index);
            if (camera != null && segment != null)
            {
                return this.GetFullFilePathForVideoSegment(camera, segment);
            }
            return null;
        }

        public VideoSegment VideoSegmentFromVideoId(string videoId)
        {
            CCamera camera = null;
            VideoSegmentsIndex index = null;
            return this.VideoSegmentFromVideoId(videoId, out camera, out index);
        }
        
        public VideoSegment VideoSegmentFromVideoId(string videoId, out VideoSegmentsIndex index)
        {
            index = null;
            CCamera camera = null;
            return this.VideoSegmentFromVideoId(videoId, out camera, out index);
        }

        public VideoSegment VideoSegmentFromVideoId(string videoId, out CCamera camera)
        {
            camera = null;
            VideoSegmentsIndex index = null;
            return this.VideoSegmentFromVideoId(videoId, out camera, out index);
        }

        /// <summary>
        /// The text before the first '\' or '/' of the ID is taken as the camera MAC, so
        /// "AA-BB/rest" gives "AA-BB". The active collection is tried before the inactive one, and
        /// the whole ID is then passed to that camera's index. An ID with no separator, or a MAC
        /// that neither collection holds, returns null.
        /// </summary>
        public VideoSegment VideoSegmentFromVideoId(string videoId, out CCamera camera, out VideoSegmentsIndex index)
        {
            camera = null;
            index = null;
            if (videoId != null)
            {
                int u1 = videoId.IndexOfAny(new char[] { '\\', '/' });
                if (u1 >= 0)
                {
                    string camMA = videoId.Substring(0, u1);
                    if (m_activeCamerasWithVideoDirectory.Contains(camMA))
                    {
                        camera = m_activeCamerasWithVideoDirectory[camMA];
                    }
                    else if (m_inactiveCamerasWithVideoDirectory.Contains(camMA))
                    {
                        camera = m_inactiveCamerasWithVideoDirectory[camMA];
                    }

                    if (camera != null)
                    {
                        index = camera.VideoSegments;
                        if (index != null)
                        {
                            return index.VideoSegmentFromVideoId(videoId);
                        }
                    }
                }
            }
            return null;
        }

        public VideoSegment VideoSegmentFromFullFilePath(string fullFilePath)
        {
            CCamera camera = null;
            VideoSegmentsIndex index = null;
            return this.VideoSegmentFromFullFilePath(fullFilePath, out camera, out index);
        }

        public VideoSegment VideoSegmentFromFullFilePath(string fullFilePath, out VideoSegmentsIndex index)
        {
            index = null;
            CCamera camera = null;
            return this.VideoSegmentFromFullFilePath(fullFilePath, out camera, out index);
        }

        public VideoSegment VideoSegmentFromFullFilePath(string fullFilePath, out CCamera camera)
        {
            camera = null;
            VideoSegmentsIndex index = null;
            return this.VideoSegmentFromFullFilePath(fullFilePath, out camera, out index);
        }

        /// <summary>
        /// Maps a file path back to its indexed segment by walking up five folders: day, month,
        /// year, camera and root. The root must equal the stored root, ignoring case. The date
        /// folders must parse and be in range, and the camera folder must parse as "name (MAC)" for
        /// a held camera. That camera's index must hold a segment with the same start time, and the
        /// index's own object is returned. Any other path, or an exception, gives null.
        /// </summary>
        public VideoSegment VideoSegmentFromFullFilePath(string fullFilePath, out CCamera camera, out VideoSegmentsIndex index)
        {
            camera = null;
            index = null;
            if (!String.IsNullOrEmpty(fullFilePath))
            {
                try
                {
                    // Get the required path parts
                    string filePathPart1 = null; // day folder
                    string filePathPart2 = null; // month folder
                    string filePathPart3 = null; // year folder
                    string filePathPart4 = null; // camera folder, "name (mac)"
                    string filePathPart5 = null; // root video directory
                    // Each level is computed only if the one below it was found, so a short path
                    // leaves the upper parts null and fails the root check.
                    filePathPart1 = Path.GetDirectoryName(fullFilePath);
                    if (!String.IsNullOrEmpty(filePathPart1))
                    {
                        filePathPart2 = Path.GetDirectoryName(filePathPart1);
                    }
                    if (!String.IsNullOrEmpty(filePathPart2))
                    {
                        filePathPart3 = Path.GetDirectoryName(filePathPart2);
                    }
                    if (!String.IsNullOrEmpty(filePathPart3))
                    {
                        filePathPart4 = Path.GetDirectoryName(filePathPart3);
                    }
                    if (!String.IsNullOrEmpty(filePathPart4))
                    {
                        filePathPart5 = Path.GetDirectoryName(filePathPart4);
                    }

                    // Check for the video directory
                    if (!String.IsNullOrEmpty(filePathPart5))
                    {
                        if (String.Compare(filePathPart5, m_rootVideoDirectory, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // This file is not in the video directory structure
                            return null;
                        }
                        // Try parsing the recording time
                        int day = 0;
                        int month = 0;
                        int year = 0;
                        bool goodParse = true;
                        if (goodParse)
                        {
                            // A failed parse leaves its value at 0 and skips the later parses,
                            // which stay at 0 too, so the range check below rejects the path.
                            goodParse = Int32.TryParse(Path.GetFileName(filePathPart1), out day);
                        }
                        if (goodParse)
                        {
                            goodParse = Int32.TryParse(Path.GetFileName(filePathPart2), out month);
                        }
                        if (goodParse)
                        {
                            goodParse = Int32.TryParse(Path.GetFileName(filePathPart3), out year);
                        }
                        // Days up to 31 pass for every month. A day the month lacks makes the
                        // DateTime constructor throw, and the catch logs it and returns null. The
                        // lower year bound is the year of file time zero.
                        if (year >= DateTime.FromFileTime(0).Year && year <= DateTime.MaxValue.Year && month >= 1 && month <= 12 && day >= 1 && day <= 31)
                        {
                            DateTime date = new DateTime(year, month, day, 0, 0, 0, 0, System.Globalization.CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local);
                            // CreateFromFileInfo receives the folder date along with the file. A
                            // null result skips the camera lookup.
                            VideoSegment candidateSegment = VideoSegment.CreateFromFileInfo(new FileInfo(fullFilePath), date);

                            // Now try parsing the camera name and mac
                            string camName;
                            string camNac;
                            if (candidateSegment != null && VideoFileManager.ExtractCameraNameAndMacFromFolderName(Path.GetFileName(filePathPart4), out camName, out camNac))
                            {
                                CCamera candidateCamera = null;
                                if (m_activeCamerasWithVideoDirectory.Contains(camNac))
                                {
                                    candidateCamera = m_activeCamerasWithVideoDirectory[camNac];
                                }
                                else if (m_inactiveCamerasWithVideoDirectory.Contains(camNac))
                                {
                                    candidateCamera = m_inactiveCamerasWithVideoDirectory[camNac];
                                }
                                if (candidateCamera != null)
                                {
                                    // The lookup is by start time only, so any file in that
                                    // camera's folder that yields the same start time maps to the
                                    // same indexed segment.
                                    VideoSegment segmentFromIndex = candidateCamera.VideoSegments.Find(candidateSegment.StartTime);
                                    if (segmentFromIndex != null)
                                    {
                                        // This is the segment we were looking for!
                                        camera = candidateCamera;
                                        index = candidateCamera.VideoSegments;
                                        return segmentFromIndex;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
                }
            }
            return null;
        }

        #endregion

        #region Persistence

        /// <summary>
        /// Writes seven "object:1:name:value" lines in a fixed order, followed by a "/" terminator.
        /// RestoreState reads them back by position, not by name, so the order must match there.
        /// Values use invariant formatting, and booleans come out as True or False.
        /// </summary>
        public void SaveState(StreamWriter sw)
        {
            string strParam;

            strParam = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.VideoFileManager, 1, "Enabled", m_enabled);
            sw.WriteLine(strParam);

            strParam = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.VideoFileManager, 1, "DiskQuotaBytes", DiskQuotaBytes);
            sw.WriteLine(strParam);

            strParam = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.VideoFileManager, 1, "DayQuota", DayQuota);
            sw.WriteLine(strParam);

            strParam = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.VideoFileManager, 1, "RootVideoDirectory", RootVideoDirectory);
            sw.WriteLine(strParam);

            strParam = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.VideoFileManager, 1, "MaxVideoFileSizeBytes", MaxVideoFileSizeBytes);
            sw.WriteLine(strParam);

            strParam = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.VideoFileManager, 1, "MinTimeBetweenFilesMilliseconds", MinTimeBetweenFilesMilliseconds);
            sw.WriteLine(strParam);

            // The interval is written as an XML duration, so five minutes becomes "PT5M", which
            // XmlConvert.ToTimeSpan reads back.
            strParam = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.VideoFileManager, 1, "AutoSaveInterval", XmlConvert.ToString(this.AutoSaveInterval));
            sw.WriteLine(strParam);

            sw.WriteLine("/");
        }

        /// <summary>
        /// Reads the lines SaveState wrote, in the same order, skipping the Enabled and DayQuota
        /// lines for files older than the versions named. Enabled and DiskQuotaBytes go through
        /// their setters, with events, clamping and logs. The root, the file size and the file
        /// interval are stored directly with no checks. After the first run wizard has completed,
        /// an empty root is replaced by RecommendedVideoDirectory and a missing root is created.
        /// </summary>
        public void RestoreState(StreamReader sr)
        {
            string s_file;
            string s_object;
            string s_param;
            string s_val;

            if (CPers.CompareFileVersionToVersion(3, 0, 7) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out s_file, out s_object, out s_param, out s_val))
                {
                    this.Enabled = Convert.ToBoolean(s_val, CultureInfo.InvariantCulture);
                }
            }
            if (CPers.GetParamsFromNextLine(sr, out s_file, out s_object, out s_param, out s_val))
            {
                this.DiskQuotaBytes = Convert.ToInt64(s_val, CultureInfo.InvariantCulture);
            }
            if (CPers.CompareFileVersionToVersion(3, 0, 11) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out s_file, out s_object, out s_param, out s_val))
                {
                    this.DayQuota = Convert.ToInt32(s_val, CultureInfo.InvariantCulture);
                }
            }
            if (CPers.GetParamsFromNextLine(sr, out s_file, out s_object, out s_param, out s_val))
            {
                G.WerksEventLog.Write(LogLevel.Audit, String.Format(CultureInfo.InvariantCulture, "Setting SyriRen video path to {0}", s_val));
                // Stored without validation, and without raising any event.
                m_rootVideoDirectory = s_val;
            }
            if (CPers.GetParamsFromNextLine(sr, out s_file, out s_object, out s_param, out s_val))
            {
                m_maxVideoFileSizeBytes = Convert.ToInt32(s_val, CultureInfo.InvariantCulture);
            }
            if (CPers.GetParamsFromNextLine(sr, out s_file, out s_object, out s_param, out s_val))
            {
                m_minTimeBetweenFilesMilliseconds = Convert.ToInt32(s_val, CultureInfo.InvariantCulture);
            }
            if (CPers.GetParamsFromNextLine(sr, out s_file, out s_object, out s_param, out s_val))
            {
                try
                {
                    // An unreadable duration leaves the current interval unchanged.
                    this.AutoSaveInterval = XmlConvert.ToTimeSpan(s_val);
                }
                catch (Exception)
                {
                    // Don't save the value
                }
            }

            // Ensure our root directory exists
            if (G.MainForm.bFirstRunWizardComplete)
            {
                // If no drive qualifies, the recommended path is null; CreateDirectory below then
                // throws, and the catch marks the directory invalid.
                if (String.IsNullOrEmpty(m_rootVideoDirectory))
                {
                    m_rootVideoDirectory = this.RecommendedVideoDirectory;
                    G.WerksEventLog.Write(String.Format(CultureInfo.InvariantCulture, "The first run wizard has completed previously, but the root video directory is empty.  Setting it to the recommended directory '{0}'.", m_rootVideoDirectory));
                }
                try
                {
                    if (!Directory.Exists(m_rootVideoDirectory))
                    {
                        G.WerksEventLog.Write(String.Format(CultureInfo.InvariantCulture, "The root video directory '{0}' does not exist. Attempting to create.", m_rootVideoDirectory));
                        Directory.CreateDirectory(m_rootVideoDirectory);
                    }
                    // Validity is recorded as true once the directory exists, without the
                    // permission tests the setter runs.
                    this.UpdateVideoDirectoryValidOnLastCheck(true);
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} creating the root video directory '{1}'(that didn't exist):\r\n{2}", MethodBase.GetCurrentMethod().Name, m_rootVideoDirectory, ex));
                    this.UpdateVideoDirectoryValidOnLastCheck(false);
                }
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Ensures cameraFolder\yyyy\MM\dd for the date, creating each missing level, so month 3
        /// day 7 yields folders "03" and "07" under the four-digit year. Returns the day folder
        /// path, or null if any level fails.
        /// </summary>
        private string EnsureYearMonthDayVideoDirectory(string cameraVideoDirectoryValidated, DateTime dateTime)
        {
            // Year
            string yearDirStr = dateTime.Year.ToString("D4", CultureInfo.InvariantCulture);
            string yearDirPath = this.EnsureSubDirectory(cameraVideoDirectoryValidated, yearDirStr);
            if (!String.IsNullOrEmpty(yearDirPath))
            {
                // Month
                string monthDirStr = dateTime.Month.ToString("D2", CultureInfo.InvariantCulture);
                string monthDirPath = this.EnsureSubDirectory(yearDirPath, monthDirStr);
                if (!String.IsNullOrEmpty(monthDirPath))
                {
                    // Day
                    string dayDirStr = dateTime.Day.ToString("D2", CultureInfo.InvariantCulture);
                    string dayDirPath = this.EnsureSubDirectory(monthDirPath, dayDirStr);
                    if (!String.IsNullOrEmpty(dayDirPath))
                    {
                        return dayDirPath;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns parent\name, creating it if missing. A creation error is logged and gives null.
        /// </summary>
        private string EnsureSubDirectory(string parentDirectoryValidated, string subDirectoryName)
        {
            string subPath = Path.Combine(parentDirectoryValidated, subDirectoryName);
            if (Directory.Exists(subPath))
            {
                // Found the right directory
                return subPath;
            }
            DirectoryInfo subDirInfo = null;
            try
            {
                subDirInfo = Directory.CreateDirectory(subPath);
                if (subDirInfo.Exists)
                {
                    return subPath;
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} when trying to create the sub-directory '{1}': {2}", MethodBase.GetCurrentMethod().Name, subPath, ex));
            }
            return null;
        }

        /// <summary>
        /// Empties every active camera's index, drops the cameras and zeroes the active total. The
        /// C# lock is reentrant, so LoadAllSegmentsIndexes can call this while it already holds the
        /// lock.
        /// </summary>
        private void ClearActiveCamerasWithVideoDirectory()
        {
            lock (m_lockDiskSpaceSync)
            {
                foreach (CCamera camera in m_activeCamerasWithVideoDirectory)
                {
                    this.UnsubscribeFromActiveCameraEvents(camera);
                    camera.VideoSegments.Clear();
                }
                m_activeCamerasWithVideoDirectory.Clear();
                m_activeCameraDiskSpaceUsed = new StorageSpace(0, 0, 0);
            }
        }

        /// <summary>
        /// Same steps for the inactive collection and its total.
        /// </summary>
        private void ClearInactiveCamerasWithVideoDirectory()
        {
            lock (m_lockDiskSpaceSync)
            {
                foreach (CCamera camera in m_inactiveCamerasWithVideoDirectory)
                {
                    this.UnsubscribeFromInactiveCameraEvents(camera);
                    camera.VideoSegments.Clear();
                }
                m_inactiveCamerasWithVideoDirectory.Clear();
                m_inactiveCameraDiskSpaceUsed = new StorageSpace(0, 0, 0);
            }
        }

        /// <summary>
        /// Builds fresh active and inactive collections from the folders under the root and the
        /// camera manager's lists, and returns their combined count. Folders are visited in
        /// case-insensitive name order, and the first folder for a MAC wins. A known camera's MAC
        /// makes it active, a deleted camera's MAC makes it inactive, and an unknown MAC gets an
        /// orphan camera in the inactive collection. Finally, every known camera is added as active
        /// even without a folder.
        /// </summary>
        private int FindCamerasWithVideoDirectory(out CCameraCollection activeCamerasWithVideoDirectory, out CCameraCollection inactiveCamerasWithVideoDirectory)
        {
            activeCamerasWithVideoDirectory = new CCameraCollection();
            inactiveCamerasWithVideoDirectory = new CCameraCollection();
            try
            {
                // Get the currently known cameras so we can follow the convention of preferring existing camera objects when we have a collision
                CCameraCollection existingCameras = G.CameraMgr.GetCameraCollectionCopy();
                CCameraCollection deletedCameras = G.CameraMgr.GetDeletedCameraCollectionCopy();

                // Verify a valid video directory setup exists
                bool rootVideoDirectoryValid = this.IsRootVideoDirectoryValid;
                // With an invalid root the collections stay empty, and only the error is logged.
                if (!rootVideoDirectoryValid)
                {
					G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Root video directory is unexpectedly invalid.", MethodBase.GetCurrentMethod().Name));
                }
                else
                {
                    // Do the lookup
                    DirectoryInfo dirInfo = new DirectoryInfo(this.RootVideoDirectory);
                    // First find any sub directories that appear to be camera video directories
                    DirectoryInfo[] cameraDirInfoArray = dirInfo.GetDirectories(_cameraVideoDirectorySearchPattern);

                    // Sort the names of the directories so we create our lists in a well defined consistent order.
                    Array.Sort(cameraDirInfoArray, new DirectoryInfoNameComparer(StringComparison.CurrentCultureIgnoreCase));

                    // For each directory
                    foreach (DirectoryInfo cameraDirInfo in cameraDirInfoArray)
                    {
						// A failure on one folder is logged, and the scan goes on with the next
						// folder.
						try
						{
							// .. look for a valid mac camera name
							string strCamName;
							string strCamMac;
                            // This is one of our directories
							if (ExtractCameraNameAndMacFromFolderName(cameraDirInfo.Name, out strCamName, out strCamMac))
							{
                                // We have a camera name and mac, find the equivalent known or deleted camera if we have one
								if (existingCameras.Contains(strCamMac))
								{
									CCamera existingCamera = existingCameras[strCamMac];
         
                                    // A second folder for the same MAC is ignored, along with the
                                    // name it carries.
                                    if ( !activeCamerasWithVideoDirectory.Contains(strCamMac) && !inactiveCamerasWithVideoDirectory.Contains(strCamMac) )
                                    {
									    activeCamerasWithVideoDirectory.Add(existingCamera);

                                        // Ensure the directory names for existing cameras are consistent
                                        if (existingCamera.strCamNameNotNullOrEmpty != strCamName)
                                        {
                                            // When the folder's name part differs from the
                                            // camera's current name, EnsureCameraVideoDirectory
                                            // renames a folder with this MAC to the current name,
                                            // provided the nominal folder does not exist yet.
                                            this.EnsureCameraVideoDirectory(existingCamera);
                                        }
                                    }
								}
								else if (deletedCameras.Contains(strCamMac))
								{
									CCamera deletedCamera = deletedCameras[strCamMac];
                                    if ( ! activeCamerasWithVideoDirectory.Contains(strCamMac) && ! inactiveCamerasWithVideoDirectory.Contains(strCamMac))
                                    {
									    inactiveCamerasWithVideoDirectory.Add(deletedCamera);
                                    }


                                    // Ensure the directory names for deleted cameras are consistent
                                    if (deletedCamera.strCamNameNotNullOrEmpty != strCamName)
                                    {
                                        // Deleted cameras get this rename check even when an
                                        // earlier folder for their MAC was already taken.
                                        this.EnsureCameraVideoDirectory(deletedCamera);
                                    }
								}
								else
								{
									// A new orphan CCamera object is built on every scan for a MAC
									// that the camera manager does not know.
									CCamera orphanCamera = this.CreateOrphanCamera(strCamName, strCamMac);
                                    if ( ! activeCamerasWithVideoDirectory.Contains(strCamMac) && ! inactiveCamerasWithVideoDirectory.Contains(strCamMac) )
                                    {									
								        inactiveCamerasWithVideoDirectory.Add(orphanCamera);
                                    }
								}
							}
						}
						catch (Exception ex)
						{
							var msg = String.Format(CultureInfo.InvariantCulture, "Unexpected exception in foreach in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex);
		                    G.WerksEventLog.Write(LogLevel.Error, msg);
						}
                    }

                    // Add any currently active cameras that do not yet have directories
                    foreach (CCamera existingCamera in existingCameras)
                    {
                        // Known cameras that have no folder yet are still placed in the active
                        // collection, so the loads and rebuilds treat them like the others.
                        if (!activeCamerasWithVideoDirectory.Contains(existingCamera.strMacAddress_Camera))
                        {
                            activeCamerasWithVideoDirectory.Add(existingCamera);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
				var msg = String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex);
                G.WerksEventLog.Write(LogLevel.Error, msg);
            }

            return activeCamerasWithVideoDirectory.Count + inactiveCamerasWithVideoDirectory.Count;
        }

        /// <summary>
        /// Builds a CCamera from the folder's name and MAC, so an unknown camera's recordings can
        /// be indexed like those of any other inactive camera.
        /// </summary>
        private CCamera CreateOrphanCamera(string cameraName, string cameraMacAddress)
        {
            CCamera orphanCamera = new CCamera(-1);
            orphanCamera.strMacAddress_Camera = cameraMacAddress;
            orphanCamera.strAssignedName = cameraName;
            return orphanCamera;
        }

        /// <summary>
        /// Returns the free space on the root's drive. If the root is invalid or the lookup throws,
        /// it returns one byte more than the lower limit, which passes both free-space tests. In
        /// EnforceDiskQuota, for instance, the shortfall then becomes limit - (limit + 1) = -1, so
        /// no free-space deletion starts.
        /// </summary>
        private long GetRootVideoDirectoryDriveAvailableFreeSpace()
        {
            // We need to make this robust so that we won't use too much space, and that the case of a failure is handled robustly.
            if (this.IsRootVideoDirectoryValid)
            {
                try
                {
                    DriveInfo parentDrive = new DriveInfo(this.RootVideoDirectory);
                    return parentDrive.AvailableFreeSpace;
                }
                catch (Exception)
                {
                    // Handled below
                }
            }
            return C.s64FreeSpaceLowerLimit + 1;
        }

        /// <summary>
        /// Starts a background worker unless one is running; the stop event is the test. Not
        /// signalled means a worker was started and not told to stop, so nothing happens and
        /// repeated loads do not create extra threads. When the event is signalled but the old
        /// thread reference is still set, it waits up to two seconds for that thread, then resets
        /// the event and starts the new thread under G.Lock_ThreadCreation.
        /// </summary>
        private void StartWorkerThread()
        {
            // WaitOne(0) reads the event state without blocking.
            bool reset = m_stopWorkerThreadEvent.WaitOne(0, false);
            if (reset)
            {
                if (m_workerThread != null)
                {
                    // Bad state
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Warning: WorkerThreadProc was running while still being signalled to quit.  Waiting for a bit to let it exit."));
                    System.Threading.Thread oldWorkerThread = m_workerThread;
                    try
                    {
                        if (oldWorkerThread.Join(2000))
                        {
                            G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Old WorkerThreadProc exited."));
                        }
                        else
                        {
                            G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Timed out waiting for old WorkerThreadProc exited."));
                        }
                    }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Exception waiting for old WorkerThreadProc to exit.\r\n{0}", ex));
                    }
                }
                m_stopWorkerThreadEvent.Reset();
                m_workerThread = new System.Threading.Thread(WorkerThreadProc);
                m_workerThread.IsBackground = true;
                m_workerThread.Name = "VideoFileManager Worker Thread";
                lock (G.Lock_ThreadCreation)
                {
                    m_workerThread.Start();
                }
            }
        }

        /// <summary>
        /// Signals the worker to return and, if asked, waits for it with no timeout. An exception
        /// from Join is logged.
        /// </summary>
        private void StopWorkerThread(bool waitForThreadStop)
        {
            m_stopWorkerThreadEvent.Set();

            if (waitForThreadStop)
            {
                System.Threading.Thread tmp = m_workerThread;
                try
                {
                    if (tmp != null)
                    {
                        tmp.Join();
                    }
                }
                catch (Exception ex)
                {
                    String str = String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex);
                    G.WerksEventLog.Write(LogLevel.Error, str);
                }
            }
        }

        /// <summary>
        /// Deletes recordings named "LMN S* E.*" left directly in a camera folder when their parsed
        /// start time is older than now minus the given age; with three days, any such file started
        /// more than three days ago. Files in dated subfolders are not touched. Deleted paths are
        /// logged together at audit level, and an exception stops the cleanup and is logged.
        /// </summary>
        private void CleanupOldOrphanRecordings(TimeSpan cleanupAgeThreshold)
        {
            DateTime cleanupAgeThresholdDateTime = DateTime.Now.Subtract(cleanupAgeThreshold);
            List<string> cleanedUpOrphanRecordings = new List<string>();
            try
            {
                // Both collections are copied into one list before the disk work starts.
                List<CCamera> knownCameras = new List<CCamera>();
                knownCameras.AddRange(m_activeCamerasWithVideoDirectory);
                knownCameras.AddRange(m_inactiveCamerasWithVideoDirectory);
                foreach (CCamera camera in knownCameras)
                {
                    string pendingSegmentsDirectoryPath = GetNominalCameraVideoDirectory(camera);
                    if (!String.IsNullOrEmpty(pendingSegmentsDirectoryPath) && Directory.Exists(pendingSegmentsDirectoryPath))
                    {
                        string[] pendingSegmentsDirectoryFiles = Directory.GetFiles(pendingSegmentsDirectoryPath, "LMN S* E.*", SearchOption.TopDirectoryOnly);
                        if (pendingSegmentsDirectoryFiles != null)
                        {
                            foreach (string pendingSegmentsDirectoryFile in pendingSegmentsDirectoryFiles)
                            {
                                bool deleteOk = CleanupOldOrphanRecording(pendingSegmentsDirectoryFile, cleanupAgeThresholdDateTime);
                                if (deleteOk)
                                {
                                    cleanedUpOrphanRecordings.Add(pendingSegmentsDirectoryFile);
                                }
                            }
                        }
                    }
                }

                if (cleanedUpOrphanRecordings.Count > 0)
                {
                    G.WerksEventLog.Write(LogLevel.Audit, String.Format(CultureInfo.InvariantCulture, "{0}.{1} has deleted the following old orphan recordings that are older than {2:s}:\r\n{3}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, cleanupAgeThresholdDateTime, String.Join("\r\n", cleanedUpOrphanRecordings.ToArray())));
                }
            }
            catch (Exception ex)
            {
                String str = String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex);
                G.WerksEventLog.Write(LogLevel.Error, str);
            }
        }

        /// <summary>
        /// Deletes one file when its name without extension splits on spaces into at least three
        /// parts, with "LMN" first and a second part that parses as a start time earlier than the
        /// threshold. Files that fail any of these tests are kept. The return value is
        /// G.DeleteFile's result.
        /// </summary>
        private static bool CleanupOldOrphanRecording(string fullFileName, DateTime cleanupAgeThresholdDateTime)
        {
            string recordingFileName = Path.GetFileNameWithoutExtension(fullFileName);
            if (recordingFileName.StartsWith("LMN"))
            {
                const char recordingFileNamePartSeparator = ' ';
                string[] recordingFileNameParts = recordingFileName.Split(new char[] { recordingFileNamePartSeparator }, StringSplitOptions.RemoveEmptyEntries);
                if (recordingFileNameParts != null && recordingFileNameParts.Length >= 3 && recordingFileNameParts[0] == "LMN")
                {
                    const long startTimePartIndex = 1;

                    DateTime startTime = DateTime.Now;
                    if (TryParseStartTimeFromRecordingFileNamePart(recordingFileNameParts[startTimePartIndex], out startTime) && startTime < cleanupAgeThresholdDateTime)
                    {
                        return G.DeleteFile(fullFileName);
                    }
                }
            }
            return false;
        }

        private static bool TryParseStartTimeFromRecordingFileNamePart(string startTimePart, out DateTime startTime)
        {
            startTime = DateTime.Now;
            // Requires a leading 'S' and at least 22 characters, then parses the rest as a local
            // timestamp with optional fractional digits. Callers use startTime only when the
            // method returns true.
            if (startTimePart != null && startTimePart[0] == 'S' && startTimePart.Length >= 22)
            {
                string tmp = startTimePart.Substring(1);
                return DateTime.TryParseExact(tmp, "yyyy-MM-ddTHHmmss.FFFFFFFzzzz", CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AssumeLocal, out startTime);
            }
            return false;
        }

        /// <summary>
        /// Arms the one-shot check timer unless it is already pending or a check is running, so
        /// bursts of calls collapse into one check. The delay is two seconds if the last clean
        /// check or enforcement pass is older than 30 seconds, otherwise the full 30 seconds. A
        /// call 10 s after the last pass therefore checks 30 s later, and a call 40 s after checks
        /// 2 s later.
        /// </summary>
        private void CheckDiskUsage()
        {
            // We may have to use a timer, because if the process of enforcing the quota deletes a legftover file, disk
            // usage may not immediately reflect that, eventhough the deletion is done at the file system level.  The
            // enforce routine should be robust against any timing conditions that arise.

            if (m_checkDiskUsageTimer == null)
            {
                m_checkDiskUsageTimer = new System.Timers.Timer();
                m_checkDiskUsageTimer.AutoReset = false;
                m_checkDiskUsageTimer.Interval = 2000;
                m_checkDiskUsageTimer.Enabled = false;
                m_checkDiskUsageTimer.Elapsed += this.CheckDiskUsageTimer_Elapsed;
            }

            if (!m_checkDiskUsageTimer.Enabled)
            {
                // Test the lock
                if (Monitor.TryEnter(m_checkQuotaLock))
                {
                    // The lock is released at once; TryEnter only tests whether the timer handler
                    // is inside its check.
                    Monitor.Exit(m_checkQuotaLock);
                    if (DateTime.Now > (m_enforceDiskQuotaLastDateTime + m_enforceDiskQuotaRepeatInterval) )
                    {
                        m_checkDiskUsageTimer.Interval = 2000;
                    }
                    else
                    {
                        m_checkDiskUsageTimer.Interval = m_enforceDiskQuotaRepeatInterval.TotalMilliseconds;
                    }
                    m_checkDiskUsageTimer.Start();
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Under m_checkQuotaLock it stops the timer and tests, in
        /// order, the byte quota, the day quota and the free-space floor, and the first failed test
        /// signals the worker. Low free space also raises the warning event once per latch, unless
        /// G.bConvertingAllCameras is set.
        /// </summary>
        private void CheckDiskUsageTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            SyriRenCultureManager.SetThreadCulture();

            // Only let one thread check and then stop checking repeatedly
            lock (m_checkQuotaLock)
            {
                m_checkDiskUsageTimer.Stop();
                // For example, with a 10 GB quota, 8 GB used by active cameras and 2.5 GB by
                // inactive ones sum to 10.5 GB, above the quota, so the worker is signalled.
                long totalSpace = m_activeCameraDiskSpaceUsed.UsedBytes + m_inactiveCameraDiskSpaceUsed.UsedBytes;
                // A zero or negative quota skips the byte test.
                if (m_diskQuotaBytes > 0 && totalSpace > m_diskQuotaBytes)
                {
                    m_enforceDiskQuotaEvent.Set();
                }
                else if (!this.CheckDayQuota())
                {
                    m_enforceDiskQuotaEvent.Set();
                }
                else if (this.GetRootVideoDirectoryDriveAvailableFreeSpace() < C.s64FreeSpaceLowerLimit)
                {
                    if (!m_lowAvailableFreeSpaceSinceQuotaChange && !G.bConvertingAllCameras)
                    {
                        m_lowAvailableFreeSpaceSinceQuotaChange = true;
                        this.LowAvailableFreeSpaceSinceQuotaChange.FireEventAsync(this, EventArgs.Empty, G.WerksEventLog);    
                    }
                    m_enforceDiskQuotaEvent.Set();
                }
                else
                {
                    // The time is recorded only on a clean check, so CheckDiskUsage waits the full
                    // interval after one.
                    m_enforceDiskQuotaLastDateTime = DateTime.Now;
                }

            }
        }

        /// <summary>
        /// Deletes the earliest unprotected segments to meet the limits and returns whether all of
        /// them are met afterwards. A free-space shortfall takes priority and sets the reason to
        /// FreeSpaceLimitExceeded. Otherwise the byte quota is checked and then the day quota, and
        /// the reason names the limit being enforced. Nothing is deleted while a full load or
        /// rebuild runs, and every pass updates the last-check time.
        /// </summary>
        private bool EnforceDiskQuota(int maxFilesToDeleteAtOnce)
        {
            MediaRecordingDeleteReason segmentDeleteReason = default(MediaRecordingDeleteReason);

            // Check for immediate problems
            long availableSpace = this.GetRootVideoDirectoryDriveAvailableFreeSpace();
            // A positive value means the drive has that many bytes less free space than the lower
            // limit. It is the amount the free-space mode tries to delete.
            long freeSpaceCorrection = C.s64FreeSpaceLowerLimit - availableSpace;
            bool fixFreeSpace = freeSpaceCorrection > 0;
            long freeSpaceCorrected = 0;
            bool quotaSatisfied = false;
            if (fixFreeSpace)
            {
                // We don't want to hit the storage limit, so we want to try to free some space
                quotaSatisfied = false;
                segmentDeleteReason = MediaRecordingDeleteReason.FreeSpaceLimitExceeded;
            }
            else
            {
                // If not a low space condition, lets check the quota space that the user asked us to map out.  If someone set the quota lower than the current size, we need to free up room as well
                quotaSatisfied = m_diskQuotaBytes < 0 || this.TotalDiskSpaceUsed.UsedBytes < m_diskQuotaBytes;
                segmentDeleteReason = MediaRecordingDeleteReason.DiskQuotaExceeded;
                if (quotaSatisfied)
                {
                    quotaSatisfied = this.CheckDayQuota();
                    segmentDeleteReason = MediaRecordingDeleteReason.DayQuotaExceeded;
                }
            }

            // Correct the worst space problems, deleting the furthest in the past videos that are unprotected first
            if (!m_loadingAll && !m_rebuildingAll)
            {
                int deletionCount = 0;
                // Stops at the deletion cap, when the limits are met, or when nothing more can be
                // deleted. Segments pending download do not count toward the cap, but their sizes
                // do count as freed.
                while ((deletionCount < maxFilesToDeleteAtOnce) && !quotaSatisfied)
                {
                    CCamera deletionCamera;
                    VideoSegment deletionSegment = this.DeleteEarliestUnprotectedVideoSegment(segmentDeleteReason, out deletionCamera);
                    if (deletionSegment != null)
                    {
                        if (!deletionSegment.PendingDownload)
                        {
                            ++deletionCount;
                        }
                        freeSpaceCorrected += deletionSegment.FileSizeBytes;
                    }
                    else
                    {
                        // Nothing could be deleted, so there is no point in trying again right away
                        break;
                    }
                    // In quota mode the totals and the day quota are re-read after each deletion.
                    // In free-space mode the drive is not re-read, so the loop runs on the cap and
                    // the sum of freed bytes alone.
                    if (!fixFreeSpace)
                    {
                        // If not a low space condition, lets check the quota again
                        quotaSatisfied = deletionSegment == null || m_diskQuotaBytes < 0 || this.TotalDiskSpaceUsed.UsedBytes < m_diskQuotaBytes;
                        segmentDeleteReason = MediaRecordingDeleteReason.DiskQuotaExceeded;
                        if (quotaSatisfied)
                        {
                            quotaSatisfied = this.CheckDayQuota();
                            segmentDeleteReason = MediaRecordingDeleteReason.DayQuotaExceeded;
                        }
                    }
                    else
                    {
                        segmentDeleteReason = MediaRecordingDeleteReason.FreeSpaceLimitExceeded;
                        // For example, with a 1000 MB shortfall and 8 MB segments, 50 deletions
                        // free only 400 MB, under half. Each further deletion then lowers the
                        // count back to 49, until 63 segments have freed 504 MB. With 10 MB
                        // segments, the 50th deletion frees exactly 500 MB, which is not under
                        // half, so the loop stops there.
                        if (deletionCount >= maxFilesToDeleteAtOnce && deletionSegment != null && freeSpaceCorrected < (freeSpaceCorrection / 2))
                        {
                            // If we've hit our limit and still haven't freed half of the space we need, allow one more deletion at a time until we do.
                            --deletionCount;
                        }
                    }
                }
            }

            m_enforceDiskQuotaLastDateTime = DateTime.Now;

            // Freeing less than the whole shortfall, such as 504 of 1000 MB, counts as unmet, so
            // the worker retries after the repeat interval.
            if (freeSpaceCorrection > 0 && freeSpaceCorrected < freeSpaceCorrection)
            {
                return false;
            }

            // Check the day quota
            if (!this.CheckDayQuota())
            {
                return false;
            }

            // As our final check, check the space quota.  If the quota is < 0, then ignore it
            if (m_diskQuotaBytes < 0)
            {
                return true;
            }

            // Reached only after the free-space and day tests pass; a negative quota has already
            // returned true.
            return (this.TotalDiskSpaceUsed.UsedBytes < m_diskQuotaBytes);
        }

        /// <summary>
        /// Fails only when DayQuota is above zero and the earliest unprotected segment across all
        /// cameras started more than DayQuota days ago; with 7 days, a segment started 8 days ago
        /// fails it. Protected segments never cause a failure.
        /// </summary>
        private bool CheckDayQuota()
        {
            // Check the day quota
            bool dayQuotaCleared = true;

            if (this.DayQuota > 0)
            {
                CCamera earliestCamera = null;
                VideoSegment earliestSegment = this.FindEarliestVideoSegment(true, out earliestCamera);
                if (earliestSegment != null  &&  earliestSegment.StartTime < (DateTime.Now - TimeSpan.FromDays(this.DayQuota)))
                {
                    dayQuotaCleared = false;
                }
            }
            return dayQuotaCleared;
        }

        /// <summary>
        /// Body of the background worker. It first deletes orphan recordings at least three days
        /// old, then loops waiting on its stop event, the global terminating event and the quota
        /// event, with a timeout that ends at the next autosave time. Stop or terminate returns,
        /// the quota event runs one enforcement pass, and the timeout saves every idle index. On
        /// exit it clears m_workerThread and stops a pending check timer.
        /// </summary>
        private void WorkerThreadProc()
        {
            SyriRenCultureManager.SetThreadCulture();
            // WaitAny reports the lowest signalled index, so stop and terminate take priority over
            // a pending quota signal.
            WaitHandle[] events = new WaitHandle[3] { m_stopWorkerThreadEvent, G.WerksTerminatingEvent, m_enforceDiskQuotaEvent };
            try
            {
                try
                {
                    // Before we start doing things, let's delete any orphan recordings that are 3 days or more old
                    this.CleanupOldOrphanRecordings(TimeSpan.FromDays(3));

                    DateTime autoSaveDateTime = DateTime.Now + m_autoSaveInterval;
                    while (true)
                    {
                        long ticksToStart = autoSaveDateTime.Ticks - DateTime.Now.Ticks;
                        TimeSpan timeSpanUntilNextAutoSave = TimeSpan.FromTicks(ticksToStart);
                        // A past autosave time gives a zero wait, so the timeout case runs at
                        // once.
                        int millisecondsUntilNextAutoSave = Math.Max((int)timeSpanUntilNextAutoSave.TotalMilliseconds, 0);
                        int waitIndex = WaitHandle.WaitAny(events, millisecondsUntilNextAutoSave, false);

                        switch (waitIndex)
                        {
                            case 0:
                            case 1:
                                {
                                    // Exit
                                    return;
                                }
                            case 2:
                                {
                                    // Enforce the disk quota
                                    bool bQuotaEnforced = this.EnforceDiskQuota(_enforceDiskQuotaMaxFilesToDeleteAtOnce);
                                    // A pass that left a limit unmet restarts the check timer at
                                    // the repeat interval, so enforcement continues in later
                                    // batches.
                                    if (!bQuotaEnforced && m_checkDiskUsageTimer != null)
                                    {
                                        // Our no space condition was not corrected.  Let's recheck at our time intervals
                                        m_checkDiskUsageTimer.Stop();
                                        m_checkDiskUsageTimer.Interval = m_enforceDiskQuotaRepeatInterval.TotalMilliseconds;
                                        m_checkDiskUsageTimer.Start();
                                    }
                                    // Cleared after the pass; the next timer check sets it again
                                    // if a limit is still exceeded.
                                    m_enforceDiskQuotaEvent.Reset();
                                    break;
                                }
                            case WaitHandle.WaitTimeout:
                                {
                                    // Auto save
                                    autoSaveDateTime = DateTime.Now + m_autoSaveInterval;

                                    // Autosave the active and inactive video segment indices
                                    try
                                    {
                                        // Copy the lists so they can change while we save
                                        List<CCamera> autosaveCameras = new List<CCamera>();
                                        // The collections are copied, so the saves below run over
                                        // a fixed list.
                                        autosaveCameras.AddRange(m_activeCamerasWithVideoDirectory);
                                        autosaveCameras.AddRange(m_inactiveCamerasWithVideoDirectory);
                                        foreach (CCamera camera in autosaveCameras)
                                        {
                                            VideoSegmentsIndex index = camera.VideoSegments;
                                            // Indexes that are loading or rebuilding are skipped
                                            // until the next autosave.
                                            if (!index.IsLoading && !index.IsRebuilding)
                                            {
                                                int saveCount = index.Save(null);
                                                if (saveCount > 0)
                                                {
                                                    // After an index that wrote something, the worker
                                                    // pauses up to ten seconds, and returns at once if
                                                    // stop or terminate is signalled. A set quota event
                                                    // also ends the pause early. Because that event
                                                    // stays set, the remaining saves run without pauses
                                                    // until the outer wait handles it.
                                                    int waitIndex2 = WaitHandle.WaitAny(events, 10000, false);
                                                    switch (waitIndex2)
                                                    {
                                                        case 0:
                                                        case 1:
                                                            {
                                                                // Exit
                                                                return;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        String str = String.Format(CultureInfo.InvariantCulture, "Unexpected exception (case 2) in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex);
                                        G.WerksEventLog.Write(LogLevel.Error, str);
                                    }
                                    break;
                                }
                        }
                    }
                }
                catch (Exception ex)
                {
                    String str = String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex);
                    if (G.WerksEventLog != null)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, str);
                    }
                }
            }
            finally
            {
                // Clearing the reference lets StartWorkerThread skip waiting for this thread.
                m_workerThread = null;
                if (m_checkDiskUsageTimer != null && m_checkDiskUsageTimer.Enabled)
                {
                    m_checkDiskUsageTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Only segments not pending download had a file on disk, so only they can leave empty
        /// folders behind.
        /// </summary>
        private void OnDeletedVideoFile(CCamera camera, VideoSegment segment, MediaRecordingDeleteReason reason, FileInfo deletedFileInfo)
        {
            if (segment != null && !segment.PendingDownload)
            {
                this.OnDeletedVideoFile_DeleteEmptyFolders(camera, segment, reason, deletedFileInfo);
            }
        }

        /// <summary>
        /// Deletes the day folder if the file left it empty, then the month and year folders in
        /// turn, stopping at the first that still holds something. The camera folder is never
        /// removed. Errors are logged and ignored.
        /// </summary>
        private void OnDeletedVideoFile_DeleteEmptyFolders(CCamera camera, VideoSegment segment, MediaRecordingDeleteReason reason, FileInfo deletedFileInfo)
        {
            try
            {
                DirectoryInfo dayFolder = deletedFileInfo.Directory;
                DirectoryInfo monthFolder = dayFolder.Parent;
                DirectoryInfo yearFolder = monthFolder.Parent;
                if (dayFolder.Exists && FileSystemHelpers.IsDirectoryEmpty(dayFolder))
                {
                    dayFolder.Delete();
                    if (monthFolder.Exists && FileSystemHelpers.IsDirectoryEmpty(monthFolder))
                    {
                        monthFolder.Delete();
                        if (yearFolder.Exists && FileSystemHelpers.IsDirectoryEmpty(yearFolder))
                        {
							yearFolder.Delete(); // Only delete if empty 
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }


        #endregion

        #region Proxying

        private void SubscribeToActiveCameraEvents(CCamera activeCamera)
        {
        }

        private void SubscribeToInactiveCameraEvents(CCamera inactiveCamera)
        {
        }

        private void UnsubscribeFromActiveCameraEvents(CCamera activeCamera)
        {
        }

        private void UnsubscribeFromInactiveCameraEvents(CCamera inactiveCamera)
        {
        }

        #endregion

        #region External Event handlers

        /// <summary>
        /// Moves the camera into the active collection under the lock. Its index's space is
        /// subtracted from the inactive total if it was there, and added to the active total unless
        /// the camera is already present. Then its folder is renamed or created to match the
        /// current name.
        /// </summary>
        private void OnCameraBecomingActive(CCamera camera)
        {
            lock (m_lockDiskSpaceSync)
            {
                // Check for an inactive local copy
                string macAddress = camera.strMacAddress_Camera;
                if (m_inactiveCamerasWithVideoDirectory.Contains(macAddress))
                {
                    m_inactiveCamerasWithVideoDirectory.Remove(macAddress);
                    m_inactiveCameraDiskSpaceUsed -= camera.VideoSegments.DiskSpaceUsed;
                }

                // Add the new camera
                if (!m_activeCamerasWithVideoDirectory.Contains(macAddress))
                {
                    m_activeCamerasWithVideoDirectory.Add(camera);
                    m_activeCameraDiskSpaceUsed += camera.VideoSegments.DiskSpaceUsed;
                }

                // Ensure the folder name is up to date
                this.EnsureCameraVideoDirectory(camera);
            }
        }

        /// <summary>
        /// Mirror of OnCameraBecomingActive in the other direction, without the folder step.
        /// </summary>
        private void OnCameraBecomingInactive(CCamera camera)
        {
            lock (m_lockDiskSpaceSync)
            {
                // Check for an active local copy
                string macAddress = camera.strMacAddress_Camera;
                if (m_activeCamerasWithVideoDirectory.Contains(macAddress))
                {
                    m_activeCamerasWithVideoDirectory.Remove(macAddress);
                    m_activeCameraDiskSpaceUsed -= camera.VideoSegments.DiskSpaceUsed;
                }

                // Add the new camera
                if (!m_inactiveCamerasWithVideoDirectory.Contains(macAddress))
                {
                    m_inactiveCamerasWithVideoDirectory.Add(camera);
                    m_inactiveCameraDiskSpaceUsed += camera.VideoSegments.DiskSpaceUsed;
                }
            }
        }

        /// <summary>
        /// Cameras whose MAC G.IsValidMA rejects are ignored; the rest become active.
        /// </summary>
        private void CameraMgr_OnCameraObjectCreated(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
            CCamera camera = e.Camera;
            if (camera != null)
            {
                string macAddress = camera.strMacAddress_Camera;
                if (G.IsValidMA(macAddress))
                {
                    this.OnCameraBecomingActive(camera);
                }
            }
        }

        /// <summary>
        /// Handled the same way as an ordinary creation.
        /// </summary>
        private void CameraMgr_OnCameraObjectCreated_FirstTime(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
            CCamera camera = e.Camera;
            if (camera != null)
            {
                string macAddress = camera.strMacAddress_Camera;
                if (G.IsValidMA(macAddress))
                {
                    this.OnCameraBecomingActive(camera);
                }
            }
        }

        /// <summary>
        /// A destroyed camera moves to the inactive collection together with its space, and its
        /// index is left as it is, so its recordings still count toward the quotas.
        /// </summary>
        private void CameraMgr_OnCameraObjectDestroyed(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
            CCamera camera = e.Camera;
            if (camera != null)
            {
                string macAddress = camera.strMacAddress_Camera;
                if (G.IsValidMA(macAddress))
                {
                    this.OnCameraBecomingInactive(camera);
                }
            }
        }

        /// <summary>
        /// Queues the camera once and arms, or re-arms, a one-shot four-second timer. Every further
        /// change pushes it back, so a name typed over several seconds leads to one folder rename
        /// four seconds after the last change.
        /// </summary>
        private void CameraMgr_OnAnyCameraNameChanged(object sender, CCamera.CameraEventArgs e)
        {
            CCamera cc = sender as CCamera;
            if (cc != null)
            {
                lock (m_cameraNameChangeList)
                {
                    if (!m_cameraNameChangeList.Contains(cc))
                    {
                        m_cameraNameChangeList.Add(cc);
                    }
                    if (m_cameraNameChangeTimer == null)
                    {
                        System.Threading.TimerCallback tcb = this.CameraNameChangeCallback;
                        m_cameraNameChangeTimer = new System.Threading.Timer(tcb, null, 4000, System.Threading.Timeout.Infinite);
                    }
                    else
                    {
                        m_cameraNameChangeTimer.Change(4000, System.Threading.Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Only cameras with an empty assigned name are queued, with a one-second delay. The list
        /// and timer are shared with name changes, so a number change can shorten a pending
        /// four-second wait to one second.
        /// </summary>
        private void CameraMgr_OnAnyCameraNumberChanged(object sender, CCamera.CameraEventArgs e)
        {
            CCamera cc = sender as CCamera;
            if (cc != null)
            {
                lock (m_cameraNameChangeList)
                {
                    if (String.IsNullOrEmpty(cc.strAssignedName))
                    {
                        if (!m_cameraNameChangeList.Contains(cc))
                        {
                            m_cameraNameChangeList.Add(cc);
                        }
                        if (m_cameraNameChangeTimer == null)
                        {
                            System.Threading.TimerCallback tcb = this.CameraNameChangeCallback;
                            m_cameraNameChangeTimer = new System.Threading.Timer(tcb, null, 1000, System.Threading.Timeout.Infinite);
                        }
                        else
                        {
                            m_cameraNameChangeTimer.Change(1000, System.Threading.Timeout.Infinite);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Under the list lock it takes and empties the queue and
        /// drops the timer, so changes arriving afterwards start a new timer. It then renames each
        /// queued camera's folder outside the lock.
        /// </summary>
        private void CameraNameChangeCallback(object state)
        {
            SyriRenCultureManager.SetThreadCulture();

            // Dispose of the timer and get a copy of the list
            List<CCamera> cameraNameChangeListCopy = null;
            lock (m_cameraNameChangeList)
            {
                cameraNameChangeListCopy = new List<CCamera>(m_cameraNameChangeList);
                m_cameraNameChangeList.Clear();
                m_cameraNameChangeTimer = null;
            }
            
            // Update directories
            foreach (CCamera camera in cameraNameChangeListCopy)
            {
                this.EnsureCameraVideoDirectory(camera);
            }
        }

        /// <summary>
        /// Acts only when the changed drives include the root's drive. The root is re-checked, and
        /// if it is still valid its write access is also tested and recorded; the outcome is logged
        /// with the event details.
        /// </summary>
        private void SystemEventsHandler_DriveChange(object sender, Werks.CSystemEventsHandler.DriveChangeEventArgs eventArgs)
        {
            if (G.SystemEventsHandler.DriveMaskReferencesDirectory(eventArgs.DriveMask, m_rootVideoDirectory))
            {
                bool validState = this.IsRootVideoDirectoryValid;
                if (validState)
                {
                    validState = TestDirectoryPermissions(RootVideoDirectory);
                    this.UpdateVideoDirectoryValidOnLastCheck(validState);
                }
                G.WerksEventLog.Write(LogLevel.Audit, String.Format(System.Globalization.CultureInfo.InvariantCulture, "Video File Manager: Received drive change event.  Reason: {0}, Drive Mask: 0x{1:x8}, Volume Type: {2}, is valid: {3}", eventArgs.Reason, eventArgs.DriveMask, eventArgs.VolumeType, validState));
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Adds the new segment's size to its camera's total, then schedules a disk check unless
        /// the index is rebuilding or not yet loaded.
        /// </summary>
        void IVideoFileManagerCallback.OnVideoSegmentAdded(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return;
            }
            this.OnVideoSegmentAdded_UpdateDiskUsage(camera, segment);
            this.OnVideoSegmentOrSegmentsAdded_CheckQuota(camera);
        }

        /// <summary>
        /// Same for a batch: each segment is added, then one check is scheduled.
        /// </summary>
        void IVideoFileManagerCallback.OnVideoSegmentsAdded(CCamera camera, List<VideoSegment> segments)
        {
            if (camera == null || segments == null)
            {
                return;
            }
            this.OnVideoSegmentsAdded_UpdateDiskUsage(camera, segments);
            this.OnVideoSegmentOrSegmentsAdded_CheckQuota(camera);
        }

        /// <summary>
        /// Subtracts the segment's size. Removals never schedule a check.
        /// </summary>
        void IVideoFileManagerCallback.OnVideoSegmentRemoved(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return;
            }
            this.OnVideoSegmentRemoved_UpdateDiskUsage(camera, segment);
        }

        void IVideoFileManagerCallback.OnVideoSegmentsRemoved(CCamera camera, List<VideoSegment> segments)
        {
            if (camera == null || segments == null)
            {
                return;
            }
            this.OnVideoSegmentsRemoved_UpdateDiskUsage(camera, segments);
        }

        /// <summary>
        /// Approves a thumbnail flag change by renaming the file to the path that a copy with the
        /// flag flipped would use. Returns false when the camera or segment is null or the rename
        /// fails, including when the file is missing. Pending downloads have no file and are
        /// approved without disk work.
        /// </summary>
        bool IVideoFileManagerCallback.OnVideoSegmentHasThumbnailChanging(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return false;
            }
            
            // Test new state
            VideoSegment testSegment = segment.Clone();
            testSegment.HasThumbnail = !segment.HasThumbnail;
            if (!segment.PendingDownload) // Pending downloads have no state on disk yet
            {
                FileInfo oldFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, segment));
                FileInfo newFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, testSegment));

                return this.OnVideoSegmentPropertyChanged_RenameForFlagChange(camera, segment, oldFile, newFile);
            }

            return true;
        }

        /// <summary>
        /// Nothing further happens once the change is made.
        /// </summary>
        void IVideoFileManagerCallback.OnVideoSegmentHasThumbnailChanged(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return;
            }
        }

        /// <summary>
        /// Renames the file for the flipped protection flag. If that works, it makes the renamed
        /// file read-only when protecting or writable when unprotecting. The attribute step does
        /// not affect the return value.
        /// </summary>
        bool IVideoFileManagerCallback.OnVideoSegmentIsProtectedChanging(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return false;
            }
            
            // Test new state
            VideoSegment testSegment = segment.Clone();
            testSegment.IsProtected = !segment.IsProtected;
            if (!segment.PendingDownload) // Pending downloads have no state on disk yet
            {
                FileInfo oldFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, segment));
                FileInfo newFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, testSegment));

                bool ok = this.OnVideoSegmentPropertyChanged_RenameForFlagChange(camera, segment, oldFile, newFile);
                if (ok)
                {
                    this.OnVideoSegmentIsProtectedChanging_UpdateReadOnly(camera, segment, testSegment.IsProtected, newFile);
                }

                return ok;
            }
   
            // done
            return true;
        }

        /// <summary>
        /// Called after the flag changed, so segment.IsProtected already holds the new state used
        /// to move its bytes between buckets.
        /// </summary>
        void IVideoFileManagerCallback.OnVideoSegmentIsProtectedChanged(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return;
            }
            this.OnVideoSegmentIsProtectedChanged_UpdateDiskUsage(camera, segment, segment.IsProtected);
        }
        
        /// <summary>
        /// Renames the file for the flipped flag and, if that works, writes the new value into the
        /// file's boolean metadata attribute. Only the rename decides the result.
        /// </summary>
        bool IVideoFileManagerCallback.OnVideoSegmentTriggeredEmailAlertChanging(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return false;
            }
            
            // Test new state
            VideoSegment testSegment = segment.Clone();
            testSegment.TriggeredEmailAlert = !segment.TriggeredEmailAlert;
            if (!segment.PendingDownload) // Pending downloads have no state on disk yet
            {
                FileInfo oldFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, segment));
                FileInfo newFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, testSegment));

                bool ok = this.OnVideoSegmentPropertyChanged_RenameForFlagChange(camera, segment, oldFile, newFile);
                if (ok)
                {
                    this.OnVideoSegmentPropertyChanged_UpdateMetaDataAttribute(camera, segment, newFile, "MeldeToTriggeredEmailAlert", testSegment.TriggeredEmailAlert);
                }

                return ok;
            }
   
            // done
            return true;
        }

        void IVideoFileManagerCallback.OnVideoSegmentTriggeredEmailAlertChanged(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return;
            }
        }
         
        /// <summary>
        /// Only the rename; this flag has no other effect on disk.
        /// </summary>
        bool IVideoFileManagerCallback.OnVideoSegmentIsUploadedOnlineChanging(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return false;
            }
            
            // Test new state
            VideoSegment testSegment = segment.Clone();
            testSegment.IsUploadedOnline = !segment.IsUploadedOnline;
            if (!segment.PendingDownload) // Pending downloads have no state on disk yet
            {
                FileInfo oldFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, segment));
                FileInfo newFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, testSegment));

                return this.OnVideoSegmentPropertyChanged_RenameForFlagChange(camera, segment, oldFile, newFile);
            }
   
            // done
            return true;
        }

        void IVideoFileManagerCallback.OnVideoSegmentIsUploadedOnlineChanged(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return;
            }
        }

        /// <summary>
        /// Renames the video file on disk when a video segment's state changes between pending download and finished downloading
        /// </summary>
        /// <param name="camera">The camera object owning the video segment</param>
        /// <param name="segment">The segment whose property is being changed</param>
        /// <returns>True if pending download state change worked, false otherwise</returns>
        bool IVideoFileManagerCallback.OnVideoSegmentPendingDownloadChanging(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return false;
            }
            
            // Test new state
            VideoSegment testSegment = segment.Clone();
            testSegment.PendingDownload = !segment.PendingDownload;
            if (!segment.PendingDownload) // Pending downloads have no state on disk yet
            {
                FileInfo oldFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, segment));
                FileInfo newFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, testSegment));

                return this.OnVideoSegmentPropertyChanged_RenameForFlagChange(camera, segment, oldFile, newFile);
            }
   
            // done
            return true;
        }

        void IVideoFileManagerCallback.OnVideoSegmentPendingDownloadChanged(CCamera camera, VideoSegment segment)
        {
            if (camera == null || segment == null)
            {
                return;
            }
        }

		/// <summary>
		/// Renames the video file on disk when the duration of a video segment changes
		/// </summary>
		/// <param name="camera">The camera object owning the video segment</param>
        /// <param name="segment">The segment whose property is being changed</param>
		/// <returns>True if rename worked, false otherwise</returns>
		bool IVideoFileManagerCallback.OnVideoSegmentDurationChanging(CCamera camera, VideoSegment segment, long oldDuration100ns, long newDuration100ns)
		{
			if (camera == null || segment == null)
			{
				return false;
			}
			
			// Test new state
			VideoSegment testSegment = segment.Clone();
			// The target path comes from a copy carrying the new duration, so any part of FileName
			// that depends on the duration follows the change.
			testSegment.Duration100ns = newDuration100ns;

			if (!segment.PendingDownload) // Pending downloads have no state on disk yet
			{
				FileInfo oldFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, segment));
				FileInfo newFile = new FileInfo(this.GetFullFilePathForVideoSegment(camera, testSegment));

				return this.OnVideoSegmentPropertyChanged_RenameForFlagChange(camera, segment, oldFile, newFile);
			}
   
			// done
			return true;
		}

		/// <summary>
		/// Doesn't do anything
		/// </summary>
		/// <param name="camera">The camera</param>
        /// <param name="segment">The segment whose property has changed</param>
        /// <param name="oldDuration100ns">The old value for duration</param>
		void IVideoFileManagerCallback.OnVideoSegmentDurationChanged(CCamera camera, VideoSegment segment, long oldDuration100ns)
		{
			if (camera == null || segment == null)
			{
				return;
			}
		}

        /// <summary>
        /// Subtracts the index's current space from whichever total holds the camera, matching the
        /// collection by the camera object. A camera in neither collection changes nothing.
        /// </summary>
        void IVideoFileManagerCallback.OnClearing(CCamera camera)
        {
            if (camera == null)
            {
                return;
            }

            lock (m_lockDiskSpaceSync)
            {
                VideoSegmentsIndex index = camera.VideoSegments;
                if (m_activeCamerasWithVideoDirectory.Contains(camera))
                {
                    m_activeCameraDiskSpaceUsed.UnprotectedBytes -= index.DiskSpaceUsed.UnprotectedBytes;
                    m_activeCameraDiskSpaceUsed.ProtectedBytes -= index.DiskSpaceUsed.ProtectedBytes;
                }
                else if (m_inactiveCamerasWithVideoDirectory.Contains(camera))
                {
                    m_inactiveCameraDiskSpaceUsed.UnprotectedBytes -= index.DiskSpaceUsed.UnprotectedBytes;
                    m_inactiveCameraDiskSpaceUsed.ProtectedBytes -= index.DiskSpaceUsed.ProtectedBytes;
                }
            }
        }

        /// <summary>
        /// Rebuilds one camera's index from its year, month and day folders within the inclusive
        /// start-time range, and returns the number of segments added. The camera folder is ensured
        /// first, and the walk runs under m_cameraRebuildLock. Any exception, including one from a
        /// null folder path, is logged and stops the walk. The progress callback still gets its
        /// begin and end pair, unless it cancels at begin.
        /// </summary>
        int IVideoFileManagerCallback.RebuildSegmentsIndexFromFiles(CCamera camera, DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, IRebuildVideoSegmentsIndexProgress progressCallback)
        {
            if (camera == null)
            {
                return 0;
            }

            // Track the count
            int segmentCountForCamera = 0;

            // Let the progress callback know we're beginning
            bool callbackCancel = false;
            if (progressCallback != null)
            {
                progressCallback.OnBeginCameraRebuild(camera, startTimeMinInclusive, startTimeMaxInclusive, ref callbackCancel);
                if (callbackCancel)
                {
                    return 0;
                }
            }

            try
            {
                // Get the directory
                string cameraDirectory = this.EnsureCameraVideoDirectory(camera);
                DirectoryInfo cameraDirInfo = new DirectoryInfo(cameraDirectory);
                if (cameraDirInfo.Exists)
                {
                    // Rebuild
                    lock (m_cameraRebuildLock)
                    {
                        // Reset mins, so we can compare years
                        DateTime dateTimeMin = DateTime.FromFileTime(0);
                        if (startTimeMinInclusive < dateTimeMin)
                        {
                            startTimeMinInclusive = dateTimeMin;
                        }

                        DirectoryInfo[] yearDirInfo = cameraDirInfo.GetDirectories();
                        // Ordinal sorting puts four-digit year names in numeric order, so years
                        // are walked oldest first.
                        Array.Sort(yearDirInfo, new DirectoryInfoNameComparer(StringComparison.Ordinal));
                        foreach (DirectoryInfo yearDirInfoEntry in yearDirInfo)
                        {
                            segmentCountForCamera += this.RebuildIndexForCameraYear(camera, startTimeMinInclusive, startTimeMaxInclusive, yearDirInfoEntry, progressCallback);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                String str = String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex);
                G.WerksEventLog.Write(LogLevel.Error, str);
            }

            // Let the progress callback know we're done
            if (progressCallback != null)
            {
                progressCallback.OnEndCameraRebuild(camera);
            }

            // done
            return segmentCountForCamera;
        }

        /// <summary>
        /// Adds the segment's size to the protected or unprotected bytes of whichever total holds
        /// the camera. A camera in neither collection changes nothing, and nothing happens during a
        /// full load.
        /// </summary>
        private void OnVideoSegmentAdded_UpdateDiskUsage(CCamera camera, VideoSegment segment)
        {
            if (!m_loadingAll)
            {
                lock (m_lockDiskSpaceSync)
                {
                    if (segment.IsProtected)
                    {
                        if (m_activeCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_activeCameraDiskSpaceUsed.ProtectedBytes += segment.FileSizeBytes;
                        }
                        else if (m_inactiveCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_inactiveCameraDiskSpaceUsed.ProtectedBytes += segment.FileSizeBytes;
                        }
                    }
                    else
                    {
                        if (m_activeCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_activeCameraDiskSpaceUsed.UnprotectedBytes += segment.FileSizeBytes;
                        }
                        else if (m_inactiveCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_inactiveCameraDiskSpaceUsed.UnprotectedBytes += segment.FileSizeBytes;
                        }
                    }
                }
            }
        }

        private void OnVideoSegmentsAdded_UpdateDiskUsage(CCamera camera, List<VideoSegment> segments)
        {
            foreach (VideoSegment segment in segments)
            {
                this.OnVideoSegmentAdded_UpdateDiskUsage(camera, segment);
            }
        }

        /// <summary>
        /// Indexes that are rebuilding or not yet loaded skip the check, so bulk additions from a
        /// load or rebuild do not trigger deletions partway through.
        /// </summary>
        private void OnVideoSegmentOrSegmentsAdded_CheckQuota(CCamera camera)
        {
            if (!camera.VideoSegments.IsRebuilding && camera.VideoSegments.IsLoaded)
            {
                this.CheckDiskUsage();
            }
        }

        /// <summary>
        /// Mirror of the add: subtracts from the protected or unprotected bytes according to the
        /// segment's current flag.
        /// </summary>
        private void OnVideoSegmentRemoved_UpdateDiskUsage(CCamera camera, VideoSegment segment)
        {
            if (!m_loadingAll)
            {
                lock (m_lockDiskSpaceSync)
                {
                    if (segment.IsProtected)
                    {
                        if (m_activeCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_activeCameraDiskSpaceUsed.ProtectedBytes -= segment.FileSizeBytes;
                        }
                        else if (m_inactiveCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_inactiveCameraDiskSpaceUsed.ProtectedBytes -= segment.FileSizeBytes;
                        }
                    }
                    else
                    {
                        if (m_activeCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_activeCameraDiskSpaceUsed.UnprotectedBytes -= segment.FileSizeBytes;
                        }
                        else if (m_inactiveCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_inactiveCameraDiskSpaceUsed.UnprotectedBytes -= segment.FileSizeBytes;
                        }
                    }
                }
            }
        }

        private void OnVideoSegmentsRemoved_UpdateDiskUsage(CCamera camera, List<VideoSegment> segments)
        {
            foreach (VideoSegment segment in segments)
            {
                this.OnVideoSegmentRemoved_UpdateDiskUsage(camera, segment);
            }
        }

        /// <summary>
        /// Sets the read-only attribute only when it differs from the wanted state. Errors are
        /// logged and not reported to the caller.
        /// </summary>
        private void OnVideoSegmentIsProtectedChanging_UpdateReadOnly(CCamera camera, VideoSegment segment, bool isSegmentProtected, FileInfo fileInfo)
        {
            try
            {
                if (fileInfo.Exists)
                {
                    if (isSegmentProtected && !fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = true;
                    }
                    else if (!isSegmentProtected && fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected error in {0} trying to set the video file '{1}' to read-only: {2}", MethodBase.GetCurrentMethod().Name, camera.VideoSegments.VideoIdFromVideoSegment(segment), ex));
            }
        }

        /// <summary>
        /// Moves the segment's size between the protected and unprotected bytes of its camera's
        /// total according to segment.IsProtected. For example, protecting a 50 MB segment adds 50
        /// MB to protected and removes 50 MB from unprotected, so the total used is unchanged.
        /// </summary>
        private void OnVideoSegmentIsProtectedChanged_UpdateDiskUsage(CCamera camera, VideoSegment segment, bool isSegmentProtected)
        {
            if (!m_loadingAll)
            {
                lock (m_lockDiskSpaceSync)
                {
                    if (segment.IsProtected)
                    {
                        if (m_activeCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_activeCameraDiskSpaceUsed.ProtectedBytes += segment.FileSizeBytes;
                            m_activeCameraDiskSpaceUsed.UnprotectedBytes -= segment.FileSizeBytes;
                        }
                        else if (m_inactiveCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_inactiveCameraDiskSpaceUsed.ProtectedBytes += segment.FileSizeBytes;
                            m_inactiveCameraDiskSpaceUsed.UnprotectedBytes -= segment.FileSizeBytes;
                        }
                    }
                    else
                    {
                        if (m_activeCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_activeCameraDiskSpaceUsed.ProtectedBytes -= segment.FileSizeBytes;
                            m_activeCameraDiskSpaceUsed.UnprotectedBytes += segment.FileSizeBytes;
                        }
                        else if (m_inactiveCamerasWithVideoDirectory.Contains(camera))
                        {
                            m_inactiveCameraDiskSpaceUsed.ProtectedBytes -= segment.FileSizeBytes;
                            m_inactiveCameraDiskSpaceUsed.UnprotectedBytes += segment.FileSizeBytes;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes any file already at the new path, then moves the old file there. Returns true
        /// only when the old file existed and the move succeeded; errors are logged and give false.
        /// </summary>
        private bool OnVideoSegmentPropertyChanged_RenameForFlagChange(CCamera camera, VideoSegment segment, FileInfo oldFileInfo, FileInfo newFileInfo)
        {
            try
            {
                if (newFileInfo.Exists)
                {
					G.DeleteFile(newFileInfo.FullName);
                }
                if (oldFileInfo.Exists)
                {
                    oldFileInfo.MoveTo(newFileInfo.FullName);
					// Refresh updates newFileInfo's cached state, so its Exists and IsReadOnly
					// describe the moved file for the read-only and metadata updates that use it
					// next.
					newFileInfo.Refresh();
                    return true;
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected error in {0} trying to rename the video file from '{1}' to '{2}': {3}", MethodBase.GetCurrentMethod().Name, oldFileInfo.FullName, newFileInfo.FullName, ex));
            }
            return false;
        }

        /// <summary>
        /// Only WMV segments have their metadata written; every other segment type returns false.
        /// </summary>
        private bool OnVideoSegmentPropertyChanged_UpdateMetaDataAttribute(CCamera camera, VideoSegment segment, FileInfo fileInfo, string metaDataAttributeName, bool metaDataAttributeValue)
        {
            bool retVal = false;
			switch (segment.SegmentType)
			{
				case VideoSegment.VideoSegmentType.WMV:
				    retVal = this.OnVideoSegmentPropertyChanged_UpdateMetaDataAttribute_WMV(camera, segment, fileInfo, metaDataAttributeName, metaDataAttributeValue);
					break;
			}
            return retVal;
        }

        /// <summary>
        /// Opens the file read-write inside an AllowVideoFileWrite scope, sets the attribute and
        /// closes the file. Returns false if opening fails or anything throws.
        /// </summary>
        private bool OnVideoSegmentPropertyChanged_UpdateMetaDataAttribute_WMV(CCamera camera, VideoSegment segment, FileInfo fileInfo, string metaDataAttributeName, bool metaDataAttributeValue)
        {
            try
            {
                using (new AllowVideoFileWrite(camera, segment))
                {
                    using (var me = new SyriRen.WindowsMedia.MetaData.WMFSDKMetadataEditor(G.WerksEventLog))
                    {
                        if (me.OpenFileForReadWrite(fileInfo.FullName))
                        {
                            me.SetAttribute(metaDataAttributeName, metaDataAttributeValue);
                            me.CloseFile();

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0} setting the meta-data attribute {1} to {2} for {3}: {4}", MethodBase.GetCurrentMethod().Name, metaDataAttributeName, metaDataAttributeValue, camera.VideoSegments.VideoIdFromVideoSegment(segment), ex));
            }
            return false;
        }

        /// <summary>
        /// Walks the month folders of a year folder whose name parses to a year within the range's
        /// years, in ordinal name order. Other folders are ignored.
        /// </summary>
        private int RebuildIndexForCameraYear(CCamera camera, DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, DirectoryInfo yearSubDirectory, IRebuildVideoSegmentsIndexProgress progressCallback)
        {
            int retVal = 0;
            int year = 0;

            if (Int32.TryParse(yearSubDirectory.Name, out year) && year >= startTimeMinInclusive.Year && year <= startTimeMaxInclusive.Year)
            {
                // Sort the months
                DirectoryInfo[] monthDirInfo = yearSubDirectory.GetDirectories();
                Array.Sort(monthDirInfo, new DirectoryInfoNameComparer(StringComparison.Ordinal));
                foreach (DirectoryInfo monthDirInfoEntry in monthDirInfo)
                {
                    retVal += this.RebuildIndexForCameraMonth(camera, startTimeMinInclusive, startTimeMaxInclusive, year, monthDirInfoEntry, progressCallback);
                }
            }

            return retVal;
        }

        private int RebuildIndexForCameraMonth(CCamera camera, DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, int year, DirectoryInfo monthSubDirectory, IRebuildVideoSegmentsIndexProgress progressCallback)
        {
            int retVal = 0;
            int month = 0;
            if (Int32.TryParse(monthSubDirectory.Name, out month) && month >= 1 && month <= 12)
            {
                // The month spans from its first tick to the tick before the next month. It is
                // walked when that span overlaps the requested range, so a range starting
                // mid-month still includes that month.
                DateTime startMonth = new DateTime(year, month, 1, 0, 0, 0, 0, System.Globalization.CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local);
                DateTime endMonth = startMonth.AddMonths(1).AddTicks(-1);
                if (endMonth >= startTimeMinInclusive && startMonth <= startTimeMaxInclusive)
                {
                    // Sort the days
                    DirectoryInfo[] dayDirInfo = monthSubDirectory.GetDirectories();
                    Array.Sort(dayDirInfo, new DirectoryInfoNameComparer(StringComparison.Ordinal));
                    foreach (DirectoryInfo dayDirInfoEntry in dayDirInfo)
                    {
                        retVal += this.RebuildIndexForCameraDay(camera, startTimeMinInclusive, startTimeMaxInclusive, year, month, dayDirInfoEntry, progressCallback);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Collects segments from one day folder that overlaps the range. Files matching "LMR S*
        /// E.*" are read in ordinal order, and each becomes a segment whose protection is
        /// reconciled with the read-only attribute. Misnamed files are moved to their computed
        /// path. Segments belonging to this day are added to the index as one sorted batch; the
        /// return value is their count, or 0 if the add fails.
        /// </summary>
        private int RebuildIndexForCameraDay(CCamera camera, DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, int year, int month, DirectoryInfo daySubDirectory, IRebuildVideoSegmentsIndexProgress progressCallback)
        {
            int retVal = 0;
            int day = 0;
            // Days up to 31 pass for every month. A day the month lacks makes the constructor
            // below throw, which ends the whole camera walk in RebuildSegmentsIndexFromFiles.
            if (Int32.TryParse(daySubDirectory.Name, out day) && day >= 1 && day <= 31)
            {
                DateTime startDay = new DateTime(year, month, day, 0, 0, 0, 0, System.Globalization.CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local);
                DateTime endDay = startDay.AddDays(1).AddTicks(-1);
                if (endDay >= startTimeMinInclusive && startDay <= startTimeMaxInclusive)
                {
                    // Get a list of the recorded video files in this day folder
                    FileInfo[] fileInfo = daySubDirectory.GetFiles("LMR S* E.*");
                    Array.Sort(fileInfo, new FileInfoNameComparer(StringComparison.Ordinal));
                    List<VideoSegment> foundSegments = new List<VideoSegment>(fileInfo.Length);
                    int consecutiveFailedCreationCount = 0;
                    foreach (FileInfo fileInfoEntry in fileInfo)
                    {
                        try
                        {
                            // Try to create a video segment from this file
                            VideoSegment segment = VideoSegment.CreateFromFileInfo(fileInfoEntry, startDay);
                            if (segment != null)
                            {
                                // Ensure the protection state matches the read-only and treats the read only as the ultimate truth
                                if (fileInfoEntry.IsReadOnly)
                                {
                                    // The read-only attribute wins: a read-only file always yields
                                    // a protected segment.
                                    if (segment.IsProtected == false)
                                    {
                                        segment.IsProtected = true; // Events are not hooked up to a collection yet, so ok to change now
                                    }
                                }
                                else
                                {
                                    // A protected segment on a writable file makes the file
                                    // read-only, so the flag and the attribute agree afterwards.
                                    if (segment.IsProtected)
                                    {
                                        fileInfoEntry.IsReadOnly = true;
                                    }
                                }

                                // Rename the file as appropriate
                                if (String.Compare(fileInfoEntry.Name, segment.FileName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    // A file whose name matches the computed name, ignoring case,
                                    // is already in the right place.
                                    foundSegments.Add(segment);
                                }
                                else
                                {
                                    // The file was invalid or at least named in such a way that it is deemed invalid - like an invalid or screwed up time zone or some such
                                    // Move it to a location that we think is right.  This algorithm is completely inefficient, since it will figure out where to move double hits a 2nd
                                    // time, but we do eventually move thing to their proper location in the file structure
                                    string newFullPath = this.GetFullFilePathForVideoSegment(camera, segment);
                                    // The target folders are created before the move. A moved
                                    // segment is added here individually only if it now starts
                                    // before this day, or after both this day and the end of the
                                    // range. One starting after this day but within the range is
                                    // not added here.
                                    try
                                    {
                                        string directoryPath = Path.GetDirectoryName(newFullPath);
                                        if (!Directory.Exists(directoryPath))
                                        {
                                            Directory.CreateDirectory(directoryPath);
                                        }
                                        fileInfoEntry.MoveTo(newFullPath);

                                        // Add the video segment to the index only if we are adding files for this day
                                        DateTime newStartDate = segment.StartTime;
                                        if (newStartDate < startDay)
                                        {
                                            camera.VideoSegments.Add(segment);
                                        }
                                        else if (newStartDate > endDay)
                                        {
                                            if (newStartDate > startTimeMaxInclusive)
                                            {
                                                camera.VideoSegments.Add(segment);
                                            }
                                        }
                                        else
                                        {
                                            foundSegments.Add(segment);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: The video segment needed to be renamed from {1} to {2}, but we were unable to:\r\n{3}", MethodBase.GetCurrentMethod().Name, fileInfoEntry.FullName, newFullPath, ex));
                                    }
                                }
                            }
                            else
                            {
                                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Failed to create a VideoSegment for the file name '{1}'.", MethodBase.GetCurrentMethod().Name, fileInfoEntry.FullName));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the first exception in this day folder is logged; later ones
                            // only raise the counter.
                            if (consecutiveFailedCreationCount < 1)
                            {
                                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Failed to create a VideoSegment for the file name '{1}' in the directory for {2}:\r\n{3}", MethodBase.GetCurrentMethod().Name, fileInfoEntry.Name, startDay, ex));
                            }
                            ++consecutiveFailedCreationCount;
                        }
                    }
                    if (foundSegments.Count > 0)
                    {
                        // Add the files we were able to create objects for into the segments index
                        bool addRangeResult = camera.VideoSegments.AddSortedRange(foundSegments);
                        // The count is returned and progress reported only when the index accepts
                        // the sorted batch.
                        if (addRangeResult)
                        {
                            retVal = foundSegments.Count;
                            if (progressCallback != null)
                            {
                                progressCallback.OnCameraFilesForDayProcessed(camera, startDay, retVal);
                            }
                        }
                    }
                }
            }
            return retVal;
        }
        #endregion

        #region IVideoFileManager methods

        /// <summary>
        /// Casts to CCamera, so an ICamera of any other type throws InvalidCastException.
        /// </summary>
        string IVideoFileManager.GetFullFilePathForVideoSegment(ICamera camera, VideoSegment segment)
        {
            return this.GetFullFilePathForVideoSegment((CCamera)camera, segment);
        }

        #endregion
    }
}
