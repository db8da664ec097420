/*
 * Keeps a tamper log of what happens to recorded video, from two sources: camera manager events
 * when segments are added or deleted, and a FileSystemWatcher on the root video directory that
 * reports .mp4 files created, changed, renamed or deleted in any subfolder. Whenever a watcher is
 * created, a background audit checks every non-pending segment of the active cameras against the
 * disk. Segments whose file is missing are logged and dropped from the camera's list. The watcher
 * is created at construction if the root directory is valid, or later when that directory changes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks
{
    public class FileSystemMonitor
    {
        private FileSystemWatcher _fileSystemWatcher;
        private readonly object _lock = new object();

        /// <summary>
        /// Subscribes to events as soon as it is constructed, so logging starts without any further
        /// call.
        /// </summary>
        public FileSystemMonitor()
        {
            G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_Starting));
            RegisterForExternalEvents();
        }

        /// <summary>
        /// Each call adds the handlers again, so a second call logs each event twice and, with a
        /// valid root, builds a new watcher and starts another audit.
        /// </summary>
        public void RegisterForExternalEvents()
        {
            G.VideoFileManager.RootVideoDirectoryChanged += VideoFileManager_RootVideoDirectoryChanged;
            G.VideoFileManager.EnabledChanged += VideoFileManager_EnabledChanged;
            G.CameraMgr.OnAnySegmentDeleted += CameraMgr_OnAnySegmentDeleted;
            G.CameraMgr.OnAnyCameraNewSegmentCreated += CameraMgr_OnAnyCameraNewSegmentCreated;
            if (G.VideoFileManager.IsRootVideoDirectoryValid)
            {
                CreateFileSystemWatcher(G.VideoFileManager.RootVideoDirectory);
            }
            else
            {
                G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_RootVideoDirectoryNotValid));
            }
        }

        /// <summary>
        /// Segments still pending download are not logged here, matching the audit, which also
        /// skips them.
        /// </summary>
        private void CameraMgr_OnAnyCameraNewSegmentCreated(object sender, CCamera.CameraEventArgs e)
        {
            if (!e.NewSegment.PendingDownload)
            {
                G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_CameraMgr_Added, e.Camera.strAssignedName, e.Camera.strMacAddress_Camera, e.NewSegment.FileName));
            }
        }

        /// <summary>
        /// Turns the delete reason into a localized text for the log entry; any reason not listed,
        /// including new enum values, is logged as unknown.
        /// </summary>
        private void CameraMgr_OnAnySegmentDeleted(object sender, RecordedVideo.VideoSegmentDeleteEventArgs e)
        {
            string deleteReason = String.Empty;
            switch (e.Reason)
            {
                case Calbelia.Brarenia.MeldeTo.MediaRecordingDeleteReason.TimedOutWaitingForDownloadRecording:
                {
                    deleteReason = Resources.TamperLog_Reason_DayQuota;
                    break;
                }
                case Calbelia.Brarenia.MeldeTo.MediaRecordingDeleteReason.OverQuota:
                {
                    deleteReason = Resources.TamperLog_Reason_DiskQuota;
                    break;
                }
                case Calbelia.Brarenia.MeldeTo.MediaRecordingDeleteReason.LowDiskSpace:
                {
                    deleteReason = Resources.TamperLog_Reason_LowFreeSpace;
                    break;
                }
                case Calbelia.Brarenia.MeldeTo.MediaRecordingDeleteReason.Admin:
                {
                    deleteReason = Resources.TamperLog_Reason_User;
                    break;
                }
                default:
                {
                    deleteReason = Resources.TamperLog_Reason_Unknown;
                    break;
                }
            }
            G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_CameraMgr_Deleted, e.Camera.strAssignedName, e.Camera.strMacAddress_Camera, e.Segment.FileName, deleteReason));
        }

        private void VideoFileManager_EnabledChanged(object sender, EventArgs e)
        {
            if (G.VideoFileManager.Enabled)
            {
                G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_FileSystemEnabled));
            }
            else
            {
                G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_FileSystemDisabled));
            }
        }

        /// <summary>
        /// Runs the audit on a background thread so the caller is not blocked by disk checks; the
        /// thread is named "FileSystemMonitor.AuditFileSystem" from the type and method, and being
        /// a background thread it does not keep the process alive.
        /// </summary>
        public void AuditFileSystem()
        {
            Thread thread = new Thread(Audit) { IsBackground = true, Name = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name) };
            thread.Start();
        }

        /// <summary>
        /// Example: a camera with 10 segments, 2 of them pending download and 1 whose file is gone,
        /// adds 10 to the total and 1 to the missing count, since pending segments are counted but
        /// never checked.
        /// </summary>
        private void Audit()
        {
            // Sets this thread's culture so the localized tamper log texts come out in the
            // product's culture.
            SyriRenCultureManager.SetThreadCulture();
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            int totalSegments = 0;
            int missingSegments = 0;
            var cameras = G.VideoFileManager.ActiveCamerasWithVideoDirectory;
            foreach (CCamera camera in cameras)
            {
                // The MinValue to MaxValue range takes in every segment of the camera.
                var videoSegments = camera.VideoSegments.FindInDateRange(DateTime.MinValue, DateTime.MaxValue, true);
                totalSegments += videoSegments.Count;
                foreach (var videoSegment in videoSegments)
                {
                    if (!videoSegment.PendingDownload)
                    {
                        string fullPath = G.VideoFileManager.GetFullFilePathForVideoSegment(camera, videoSegment);
                        if (!File.Exists(fullPath))
                        {
                            missingSegments++;
                            G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_Audit, fullPath));
                            camera.VideoSegments.Remove(videoSegment);
                        }
                    }
                }
            }
            long msecs = sw.ElapsedMilliseconds;
            // The event log line uses the invariant culture, while the tamper log uses the current
            // culture and localized resources.
            G.WerksEventLog.Write(String.Format(CultureInfo.InvariantCulture, "{0}.{1} verified {2} files in {3} msec, found {4} missing files", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, totalSegments, msecs, missingSegments));
            G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_AuditResults, totalSegments, missingSegments));
        }

        /// <summary>
        /// Only a newly created watcher triggers an audit; if one already exists, it is just
        /// pointed at the new path and no audit runs.
        /// </summary>
        private void VideoFileManager_RootVideoDirectoryChanged(object sender, RecordedVideo.DirectoryChangedEventArgs e)
        {
            G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_RootVideoDirectoryChanged, e.OldDirectory, e.NewDirectory));
            if (_fileSystemWatcher != null)
            {
                _fileSystemWatcher.Path = e.NewDirectory;
            }
            else
            {
                CreateFileSystemWatcher(G.VideoFileManager.RootVideoDirectory);
            }
        }

        /// <summary>
        /// Watches only .mp4 files, in the given folder and all its subfolders, and starts an audit
        /// right after it begins raising events.
        /// </summary>
        private void CreateFileSystemWatcher(String p)
        {
            _fileSystemWatcher = new FileSystemWatcher(p);
            if (_fileSystemWatcher != null)
            {
                _fileSystemWatcher.Filter = "*.mp4";
                _fileSystemWatcher.IncludeSubdirectories = true;
                _fileSystemWatcher.Created += _fileSystemWatcher_Created;
                _fileSystemWatcher.Changed += _fileSystemWatcher_Changed;
                _fileSystemWatcher.Deleted += _fileSystemWatcher_Deleted;
                _fileSystemWatcher.Renamed += _fileSystemWatcher_Renamed;
                _fileSystemWatcher.EnableRaisingEvents = true;
            }
            AuditFileSystem();
        }

        /// <summary>
        /// Watcher events come in on threads the watcher supplies, so each handler sets the culture
        /// before formatting its log text.
        /// </summary>
        private void _fileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            SyriRenCultureManager.SetThreadCulture();
            G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_Renamed, e.OldName, e.Name));
        }

        private void _fileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            SyriRenCultureManager.SetThreadCulture();
            G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_Deleted, e.Name));
        }

        /// <summary>
        /// Logs only events whose change type is Changed.
        /// </summary>
        private void _fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            SyriRenCultureManager.SetThreadCulture();
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_Changed, e.Name));
            }
        }

        private void _fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            SyriRenCultureManager.SetThreadCulture();
            G.TamperLog.Write(String.Format(CultureInfo.CurrentCulture, Resources.TamperLog_Created, e.Name));
        }
    }
}
