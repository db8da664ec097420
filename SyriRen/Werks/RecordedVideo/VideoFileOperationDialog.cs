/*
 * Runs one video-file maintenance action behind a modal progress dialog: trimming recordings down
 * to a disk quota, rebuilding, saving or loading segment indexes, or deleting unprotected
 * recordings. Each static CreateAndShowDialog_ method re-enters itself on the UI thread when
 * needed, records the action and its inputs through an InitializeFor method, and shows the dialog
 * modally. The Load handler starts the matching worker on a new thread and waits until that worker
 * has copied its inputs. Workers check a volatile cancel flag before posting completion with
 * BeginInvoke. Closing the form sets that flag if the worker is still alive, waits up to two
 * seconds, and clears the static in-progress flag.
 */
using System;

namespace SyriRen.Werks.RecordedVideo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using SyriRen.Interop;
    using SyriRen.Werks.Properties;
    using Calbelia.Brarenia.MeldeTo;

    /// <summary>
    /// The constructor is public, but the action can be set only through the private InitializeFor
    /// methods. A dialog built any other way keeps Action.Unknown and disposes itself on Load.
    /// </summary>
    public class VideoFileOperationDialog : Form
    {
        #region Enumerations

        /// <summary>
        /// Selects which worker method the Load handler starts. An InitializeFor method sets it
        /// once, before the dialog is shown.
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// This is the default value. The Load handler disposes the dialog and starts no thread
            /// for it.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Deletes the earliest unprotected segments until bytes in use no longer exceed the
            /// quota.
            /// </summary>
            DeleteFilesForQuota,
            RebuildAllCameraSegmentsIndex,
            RebuildListOfCameraSegmentsIndex,
            SaveAllCameraIndexFiles,
            SaveListOfCameraIndexFiles,
            LoadAllCameraIndexFiles,
            LoadListOfCameraIndexFiles,
            /// <summary>
            /// Deletes the unprotected segments of each camera in the supplied list, from
            /// DateTime.MinValue up to the current time.
            /// </summary>
            DeleteListOfCameraUnprotectedVideoFiles
        }

        #endregion

        #region Member Variables
        
        /// <summary>
        /// Shared by every instance. The constructor sets it true and the FormClosing handler
        /// clears it. With two dialogs alive, closing either one clears it.
        /// </summary>
        private static bool s_operationInProgress = false;
        /// <summary>
        /// Stays Unknown until an InitializeFor method runs. The Load handler switches on it
        /// exactly once.
        /// </summary>
        private Action m_operationAction = Action.Unknown;
        /// <summary>
        /// The worker signals this once it has read its inputs. The Load handler blocks on it, then
        /// closes it and sets the field to null, so each dialog uses it for a single start.
        /// </summary>
        private System.Threading.ManualResetEvent m_threadInitialized = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// DisableOwner saves the owner's Enabled state here. The default is true, so calling
        /// ReenableOwner without a prior DisableOwner enables the owner.
        /// </summary>
        private bool m_enableOwnerRestoreValue = true;
        /// <summary>
        /// The UI thread writes it and the worker thread reads it. It is volatile so a looping
        /// worker sees a cancellation instead of a cached value.
        /// </summary>
        private volatile bool m_cancelThread = false;
        /// <summary>
        /// Non-null from the Load handler until completion or closing. The closing handlers cancel
        /// and join it only while it is alive.
        /// </summary>
        private System.Threading.Thread m_workerThread = null;
        /// <summary>
        /// Quota inputs. m_totalBytesInUse and m_diskQuotaInBytes come from the factory method, and
        /// the Load handler derives m_totalBytesToDelete from them.
        /// </summary>
        private long m_totalBytesInUse = 0;
        private long m_totalBytesToDelete = 0;
        /// <summary>
        /// Written only on the UI thread, by OnProgress_Delete. The quota worker keeps its own
        /// running total in a local.
        /// </summary>
        private long m_totalBytesDeleted = 0;
        private long m_diskQuotaInBytes = 0;
        /// <summary>
        /// Written by several workers from their callback totals and by OnProgress_Delete.
        /// FilesEffected exposes it.
        /// </summary>
        private long m_filesAffected = 0;
        private sbyte m_cameraCount = 0;
        /// <summary>
        /// Camera list for the camera-based actions. It holds either the caller's collection or the
        /// one returned by G.CameraMgr.GetCameraCollectionCopy for the "All" actions.
        /// </summary>
        private CCameraCollection m_cameras = null;
        /// <summary>
        /// Set only while the Control overload of ShowDialog is running. This lets the closing
        /// handler restore the owner's Enabled state on the owner's thread.
        /// </summary>
        private Control m_owner;
        #endregion

        #region Designer Variables

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Label LabelCurrentProgress;
        private System.Windows.Forms.Label LabelCurrentItem;
        private System.Windows.Forms.ProgressBar Progress;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Marks an operation as in progress before the form's controls exist. Only the FormClosing
        /// handler clears the flag.
        /// </summary>
        public VideoFileOperationDialog()
        {
            s_operationInProgress = true;
            this.InitializeComponent();
        }

        /// <summary>
        /// Releases the designer container first, then lets Form release the controls and the
        /// window handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Delegates

        /// <summary>
        /// Each signature mirrors a factory method, so Control.Invoke can re-run that method on the
        /// owner's UI thread with the same arguments.
        /// </summary>
        private delegate DialogResult CreateAndShowDialog_DeleteFilesForQuota_Delegate(Control owner, Icon icon, string text,
                                                                                       long bytesInUse, long diskQuotaInBytes);
        private delegate DialogResult CreateAndShowDialog_DeleteListOfCameraUnprotectedVideoFiles_Delegate(Control owner, Icon icon, string text,
                                                                                       CCameraCollection cameras);
        private delegate DialogResult CreateAndShowDialog_LoadAllCameraIndexFiles_Delegate(Control owner, Icon icon, string text);
        private delegate DialogResult CreateAndShowDialog_LoadListOfCameraIndexFile_Delegate(Control owner, Icon icon, string text, CCameraCollection cameras);
        private delegate DialogResult CreateAndShowDialog_RebuildAllCameraSegmentsIndex_Delegate(Control owner, Icon icon, string text);
        private delegate DialogResult CreateAndShowDialog_RebuildListOfCameraSegmentsIndex_Delegate(Control owner, Icon icon, string text, CCameraCollection cameras);
        private delegate DialogResult CreateAndShowDialog_SaveAllCameraSegmentsIndex_Delegate(Control owner, Icon icon, string text);
        private delegate DialogResult CreateAndShowDialog_SaveListOfCameraSegmentsIndex_Delegate(Control owner, Icon icon, string text, CCameraCollection cameras);

        #endregion

        #region Public Delegates

        /// <summary>
        /// These match OnProgress_Delete, OnProgress_Message and OnThreadComplete_Success, so those
        /// methods can be wrapped for BeginInvoke or Invoke from a worker thread.
        /// </summary>
        public delegate void OnProgressDeleteEventHandler(long workDone, long totalWork, string fileName, DateTime fileTime, long fileCount);
        public delegate void OnProgressMessageEventHandler(long workDone, long totalWork, string currentItem, string message);
        public delegate void OnThreadCompleteEventHandler();

        #endregion

        #region Static Properties

        /// <summary>
        /// Reads the static flag. It is true from any dialog's construction until that dialog's
        /// FormClosing handler runs.
        /// </summary>
        public static bool OperationInProgress
        {
            get { return s_operationInProgress; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the quota-deletion dialog. When the caller is off the UI thread, the method
        /// re-enters itself through Invoke and blocks until the modal dialog closes, then returns
        /// that dialog's result. Every other factory method below follows the same steps and
        /// differs only in its InitializeFor call.
        /// </summary>
        public static DialogResult CreateAndShowDialog_DeleteFilesForQuota(
            Control owner, System.Drawing.Icon icon, string text,
            long bytesInUse, long diskQuotaInBytes)
        {
            Control currentOwner = owner;
            // A null owner falls back to G.MainForm only for the InvokeRequired test. If both are
            // null, the dialog is shown on the calling thread.
            if (currentOwner == null)
            {
                currentOwner = G.MainForm;
            }
            if (currentOwner != null && currentOwner.InvokeRequired)
            {
                // The original owner, possibly null, is forwarded rather than currentOwner, so the
                // re-entered call repeats the fallback on the UI thread.
                return (DialogResult)currentOwner.Invoke(
                    new CreateAndShowDialog_DeleteFilesForQuota_Delegate(VideoFileOperationDialog.CreateAndShowDialog_DeleteFilesForQuota),
                    owner, icon, text, bytesInUse, diskQuotaInBytes);
            }
            VideoFileOperationDialog dlog = new VideoFileOperationDialog();
            dlog.Icon = icon;
            dlog.Text = text;
            // This must run before ShowDialog, because the Load handler reads the action and its
            // inputs as soon as the form loads.
            dlog.InitializeForDeleteFilesForQuota(bytesInUse, diskQuotaInBytes);
            // owner is typed Control, so this call binds to the private ShowDialog(Control)
            // overload, which remembers the owner for the closing handler.
            return dlog.ShowDialog(owner);
        }

        /// <summary>
        /// Deletes the unprotected recordings of the given cameras. cameras must be non-null,
        /// because the InitializeFor method reads its Count.
        /// </summary>
        public static DialogResult CreateAndShowDialog_DeleteListOfCameraUnprotectedVideoFiles(Control owner,
            System.Drawing.Icon icon, string text, CCameraCollection cameras)
        {
            Control currentOwner = owner;
            if (currentOwner == null)
            {
                currentOwner = G.MainForm;
            }
            if (currentOwner != null && currentOwner.InvokeRequired)
            {
                return (DialogResult)currentOwner.Invoke(
                    new CreateAndShowDialog_DeleteListOfCameraUnprotectedVideoFiles_Delegate(
                    VideoFileOperationDialog.CreateAndShowDialog_DeleteListOfCameraUnprotectedVideoFiles),
                    owner, icon, text, cameras);
            }
            VideoFileOperationDialog dlog = new VideoFileOperationDialog();
            dlog.Icon = icon;
            dlog.Text = text;
            dlog.InitializeForDeleteListOfCameraUnprotectedVideoFiles(cameras);
            return dlog.ShowDialog(owner);
        }

        /// <summary>
        /// Loads index files for every camera, using the collection from
        /// G.CameraMgr.GetCameraCollectionCopy.
        /// </summary>
        public static DialogResult CreateAndShowDialog_LoadAllCameraIndexFiles(Control owner,
               System.Drawing.Icon icon, string text)
        {
            Control currentOwner = owner;
            if (currentOwner == null)
            {
                currentOwner = G.MainForm;
            }
            if (currentOwner != null && currentOwner.InvokeRequired)
            {
                return (DialogResult)currentOwner.Invoke(
                    new CreateAndShowDialog_LoadAllCameraIndexFiles_Delegate(VideoFileOperationDialog.CreateAndShowDialog_LoadAllCameraIndexFiles),
                    owner, icon, text);
            }
            VideoFileOperationDialog dlog = new VideoFileOperationDialog();
            dlog.Icon = icon;
            dlog.Text = text;
            dlog.InitializeForLoadAllCameraIndexFiles();
            return dlog.ShowDialog(owner);
        }
        /// <summary>
        /// Loads segment indexes for each camera in the given collection, which must be non-null.
        /// </summary>
        public static DialogResult CreateAndShowDialog_LoadListOfCameraIndexFile(Control owner,
           System.Drawing.Icon icon, string text, CCameraCollection cameras)
        {
            Control currentOwner = owner;
            if (currentOwner == null)
            {
                currentOwner = G.MainForm;
            }
            if (currentOwner != null && currentOwner.InvokeRequired)
            {
                return (DialogResult)currentOwner.Invoke(
                    new CreateAndShowDialog_LoadListOfCameraIndexFile_Delegate(VideoFileOperationDialog.CreateAndShowDialog_LoadListOfCameraIndexFile),
                    owner, icon, text, cameras);
            }
            VideoFileOperationDialog dlog = new VideoFileOperationDialog();
            dlog.Icon = icon;
            dlog.Text = text;
            dlog.InitializeForLoadListOfCameraIndexFile(cameras);
            return dlog.ShowDialog(owner);
        }

        /// <summary>
        /// Rebuilds segment indexes through G.VideoFileManager.RebuildAll. The Load handler hides
        /// the Cancel button for this action.
        /// </summary>
        public static DialogResult CreateAndShowDialog_RebuildAllCameraSegmentsIndex(
            Control owner, System.Drawing.Icon icon, string text)
        {
            Control currentOwner = owner;
            if (currentOwner == null)
            {
                currentOwner = G.MainForm;
            }
            if (currentOwner != null && currentOwner.InvokeRequired)
            {
                return (DialogResult)currentOwner.Invoke(
                    new CreateAndShowDialog_RebuildAllCameraSegmentsIndex_Delegate(VideoFileOperationDialog.CreateAndShowDialog_RebuildAllCameraSegmentsIndex),
                    owner, icon, text);
            }
            VideoFileOperationDialog dlog = new VideoFileOperationDialog();
            dlog.Icon = icon;
            dlog.Text = text;
            dlog.InitializeForRebuildAllCameraSegmentsIndex();
            return dlog.ShowDialog(owner);
        }

        /// <summary>
        /// Rebuilds the segment index of each listed camera in turn. cameras must be non-null.
        /// </summary>
        public static DialogResult CreateAndShowDialog_RebuildListOfCameraSegmentsIndex(
            Control owner, System.Drawing.Icon icon, string text,  CCameraCollection cameras)
        {
            Control currentOwner = owner;
            if (currentOwner == null)
            {
                currentOwner = G.MainForm;
            }
            if (currentOwner != null && currentOwner.InvokeRequired)
            {
                return (DialogResult)currentOwner.Invoke(
                    new CreateAndShowDialog_RebuildListOfCameraSegmentsIndex_Delegate(VideoFileOperationDialog.CreateAndShowDialog_RebuildListOfCameraSegmentsIndex),
                    owner, icon, text, cameras);
            }
            VideoFileOperationDialog dlog = new VideoFileOperationDialog();
            dlog.Icon = icon;
            dlog.Text = text;
            dlog.InitializeForRebuildListOfCameraSegmentsIndex(cameras);
            return dlog.ShowDialog(owner);
        }

        /// <summary>
        /// Despite the SegmentsIndex name, this sets up Action.SaveAllCameraIndexFiles through
        /// InitializeForSaveAllCameraIndexFiles.
        /// </summary>
        public static DialogResult CreateAndShowDialog_SaveAllCameraSegmentsIndex(
            Control owner, System.Drawing.Icon icon, string text)
        {
            Control currentOwner = owner;
            if (currentOwner == null)
            {
                currentOwner = G.MainForm;
            }
            if (currentOwner != null && currentOwner.InvokeRequired)
            {
                return (DialogResult)currentOwner.Invoke(
                    new CreateAndShowDialog_SaveAllCameraSegmentsIndex_Delegate(VideoFileOperationDialog.CreateAndShowDialog_SaveAllCameraSegmentsIndex),
                    owner, icon, text);
            }
            VideoFileOperationDialog dlog = new VideoFileOperationDialog();
            dlog.Icon = icon;
            dlog.Text = text;
            dlog.InitializeForSaveAllCameraIndexFiles();
            return dlog.ShowDialog(owner);
        }
        /// <summary>
        /// Sets up Action.SaveListOfCameraIndexFiles for the given cameras through
        /// InitializeForSaveListOfCameraIndexFiles.
        /// </summary>
        public static DialogResult CreateAndShowDialog_SaveListOfCameraSegmentsIndex(
            Control owner, System.Drawing.Icon icon, string text, CCameraCollection cameras)
        {
            Control currentOwner = owner;
            if (currentOwner == null)
            {
                currentOwner = G.MainForm;
            }
            if (currentOwner != null && currentOwner.InvokeRequired)
            {
                return (DialogResult)currentOwner.Invoke(
                    new CreateAndShowDialog_SaveListOfCameraSegmentsIndex_Delegate(VideoFileOperationDialog.CreateAndShowDialog_SaveListOfCameraSegmentsIndex),
                    owner, icon, text, cameras);
            }
            VideoFileOperationDialog dlog = new VideoFileOperationDialog();
            dlog.Icon = icon;
            dlog.Text = text;
            dlog.InitializeForSaveListOfCameraIndexFiles(cameras);
            return dlog.ShowDialog(owner);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Stores only the two byte counts. The Load handler computes the bytes-to-delete figure
        /// later.
        /// </summary>
        private void InitializeForDeleteFilesForQuota(
            long bytesInUse, long diskQuotaInBytes)
        {
            this.m_operationAction = Action.DeleteFilesForQuota;
            this.m_totalBytesInUse = bytesInUse;
            this.m_diskQuotaInBytes = diskQuotaInBytes;
        }

        /// <summary>
        /// Fetches the camera collection from G.CameraMgr at setup time and records its Count.
        /// </summary>
        private void InitializeForRebuildAllCameraSegmentsIndex()
        {
            this.m_operationAction = Action.RebuildAllCameraSegmentsIndex;
            this.m_cameras = G.CameraMgr.GetCameraCollectionCopy();
            this.m_cameraCount = (sbyte)this.m_cameras.Count;
        }

        /// <summary>
        /// Uses the caller's collection. A null collection throws here when Count is read.
        /// </summary>
        private void InitializeForRebuildListOfCameraSegmentsIndex(
            CCameraCollection cameras)
        {
            this.m_operationAction = Action.RebuildListOfCameraSegmentsIndex;
            this.m_cameras = cameras;
            this.m_cameraCount = (sbyte)this.m_cameras.Count;
        }

        /// <summary>
        /// Sets exactly the same state as InitializeForSaveListOfCameraIndexFiles.
        /// </summary>
        private void InitializeForSaveListOfCameraIndexFile(CCameraCollection cameras)
        {
            this.m_operationAction = Action.SaveListOfCameraIndexFiles;
            this.m_cameras = cameras;
            this.m_cameraCount = (sbyte)this.m_cameras.Count;
        }
        /// <summary>
        /// The save-all worker reads m_cameras[0], so the fetched collection is expected to hold at
        /// least one camera.
        /// </summary>
        private void InitializeForSaveAllCameraIndexFiles()
        {
            this.m_operationAction = Action.SaveAllCameraIndexFiles;
            this.m_cameras = G.CameraMgr.GetCameraCollectionCopy();
            this.m_cameraCount = (sbyte)this.m_cameras.Count;
        }

        private void InitializeForSaveListOfCameraIndexFiles(CCameraCollection cameras)
        {
            this.m_operationAction = Action.SaveListOfCameraIndexFiles;
            this.m_cameras = cameras;
            this.m_cameraCount = (sbyte)this.m_cameras.Count;
        }

        /// <summary>
        /// The load-all worker also reads m_cameras[0], so this collection is expected to be
        /// non-empty as well.
        /// </summary>
        private void InitializeForLoadAllCameraIndexFiles()
        {
            this.m_operationAction = Action.LoadAllCameraIndexFiles;
            this.m_cameras = G.CameraMgr.GetCameraCollectionCopy();
            this.m_cameraCount = (sbyte)this.m_cameras.Count;
        }

        /// <summary>
        /// The load-list worker reads m_cameras[0] as well as every entry, so the list is expected
        /// to be non-empty.
        /// </summary>
        private void InitializeForLoadListOfCameraIndexFile(CCameraCollection cameras)
        {
            this.m_operationAction = Action.LoadListOfCameraIndexFiles;
            this.m_cameras = cameras;
            this.m_cameraCount = (sbyte)this.m_cameras.Count;
        }

        /// <summary>
        /// Each camera in this list later has its segments deleted in index order.
        /// </summary>
        private void InitializeForDeleteListOfCameraUnprotectedVideoFiles(CCameraCollection cameras)
        {
            this.m_operationAction = Action.DeleteListOfCameraUnprotectedVideoFiles;
            this.m_cameras = cameras;
            this.m_cameraCount = (sbyte)this.m_cameras.Count;
        }

        /// <summary>
        /// Plain forwarding overload for callers that hold only an IWin32Window. No owner is
        /// remembered, so the closing handler restores nothing.
        /// </summary>
        private DialogResult ShowDialog(IWin32Window owner)
        {
            return base.ShowDialog(owner);
        }
        /// <summary>
        /// Keeps the owner in m_owner for the whole modal loop so the closing handler can re-enable
        /// it, and clears it once ShowDialog returns.
        /// </summary>
        private DialogResult ShowDialog(Control owner)
        {
            this.m_owner = owner;
            if (this.m_owner != null)
            {
                DialogResult result = base.ShowDialog(this.m_owner);
                this.m_owner = null;
                return result;
            }
            // Reached only when owner is null, in which case the dialog is shown without an
            // explicit owner.
            return base.ShowDialog(owner);
        }

        /// <summary>
        /// Saves the owner's current Enabled value before disabling it, so ReenableOwner puts back
        /// the earlier state instead of forcing true. m_owner must be non-null.
        /// </summary>
        private void DisableOwner()
        {
            this.m_enableOwnerRestoreValue = this.m_owner.Enabled;
            this.m_owner.Enabled = false;
        }

        /// <summary>
        /// The closing handler calls this through Invoke, so it runs on the owner's thread.
        /// </summary>
        private void ReenableOwner()
        {
            this.m_owner.Enabled = this.m_enableOwnerRestoreValue;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The caller reads these after ShowDialog returns. BytesToDelete is set in Load, and
        /// TotalBytesDeleted is set only by OnProgress_Delete.
        /// </summary>
        public long BytesInUse
        {
            get { return this.m_totalBytesInUse; }
        }
        public long BytesToDelete
        {
            get { return this.m_totalBytesToDelete; }
        }
        public long TotalBytesDeleted
        {
            get { return this.m_totalBytesDeleted; }
        }
        public long DiskQuotaInBytes
        {
            get { return this.m_diskQuotaInBytes; }
        }
        /// <summary>
        /// Holds the last count written by a worker or by OnProgress_Delete. For the rebuild, save
        /// and load list actions, it holds the last camera's count.
        /// </summary>
        public long FilesEffected
        {
            get { return this.m_filesAffected; }
        }
        public Action OperationAction
        {
            get { return this.m_operationAction; }
        }
        /// <summary>
        /// Other functions monitor this variable.  When it is set to true, they will abort their operations
        /// and return to the calling function.
        /// </summary>

        public bool CancelWorkerThread
        {
            get
            {
                return this.m_cancelThread;
            }
            // Any thread can set this true to ask the worker to stop. Within this class, the quota
            // loop checks it between files, and every worker checks it before posting completion.
            set
            {
                this.m_cancelThread = value;
            }
        }

        #endregion

        #region Private threads

        /// <summary>
        /// Deletes the oldest unprotected segments one at a time. It stops when the running
        /// bytes-in-use total is at or below the quota, when the manager returns no segment, or
        /// when cancellation is requested. Example: 10,000 MB in use, an 8,000 MB quota and 100 MB
        /// segments stop after 20 deletions, because 8,000 is not greater than 8,000.
        /// </summary>
        private void DeleteFilesForQuota_NewThread()
        {
            // Sets this new thread's culture through SyriRenCultureManager before any text is
            // loaded or formatted.
            SyriRenCultureManager.SetThreadCulture();
            // Copies the inputs to locals before signaling m_threadInitialized. The loop works on
            // these copies, not on the fields.
            long totalBytesInUse = this.m_totalBytesInUse;
            long diskQuotaInBytes = this.m_diskQuotaInBytes;
            long totalBytesToDelete = this.m_totalBytesToDelete;
            long totalBytesDeleted = this.m_totalBytesDeleted;
            DateTime timeOfLastProgressUpdate = DateTime.Now;
            VideoFileManager vidMgr = G.VideoFileManager;

            // Releases the Load handler, which stays blocked in WaitOne until this point.
            m_threadInitialized.Set();
            try
            {
                VideoSegment vidSeg = null;
                long filesDeleted = 0;
                long lastError = 0;
                // lastError is only a sentinel. It becomes -1 when no segment could be deleted,
                // which ends the loop even if usage is still above the quota.
                while ((m_cancelThread == false) &&
                    (totalBytesInUse > diskQuotaInBytes) &&
                    (lastError != -1))
                {
                    CCamera camera;
                    // Returns the deleted segment, or null when nothing was deleted.
                    vidSeg = vidMgr.DeleteEarliestUnprotectedVideoSegment(MediaRecordingDeleteReason.InternalVideoSegBufferQuotaBuild, out camera);
                    if (vidSeg == null)
                        lastError = -1;

                    if (vidSeg != null)
                    {
                        string fileName = Path.GetFileName(vidSeg.FileName);
                        filesDeleted++;
                        // totalBytesInUse drives the loop condition, and totalBytesDeleted drives
                        // the progress bar.
                        totalBytesDeleted += vidSeg.FileSizeBytes;
                        totalBytesInUse -= vidSeg.FileSizeBytes;
                        // Skips progress posts once cancellation starts or the window is gone,
                        // because BeginInvoke needs a created handle.
                        if (!m_cancelThread && IsHandleCreated && Visible)
                        {
                            TimeSpan t = DateTime.Now - timeOfLastProgressUpdate;
                            // Throttles UI updates to at most one per 200 ms so fast deletions do
                            // not flood the message queue. Totals reached between posts are not
                            // shown.
                            if (t.TotalMilliseconds > 200)
                            {
                                DateTime deletedTime = DateTime.FromFileTime(vidSeg.EndFileTime);
                                // BeginInvoke queues the update without waiting, so the worker
                                // never blocks on the UI thread. EndFileTime is read as a Windows
                                // file time.
                                BeginInvoke(new OnProgressDeleteEventHandler(this.OnProgress_Delete),
                                    totalBytesDeleted, totalBytesToDelete, fileName, deletedTime, filesDeleted);
                                timeOfLastProgressUpdate = DateTime.Now;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the worker method's name and the full exception text. Reporting then blocks
                // this thread until the user dismisses the error box.
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}",
                    System.Reflection.MethodInfo.GetCurrentMethod().Name, e), true);
                ShowModalMessageBox(SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToDeleteOldVideoFiles, SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_ErrorDeletingFiles,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            // Runs after success, cancellation and caught errors alike. Sizes are formatted by
            // Shlwapi.StrFormatByteSize.
            G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "Deleted {0} of video files. {1} remain.",
                    Shlwapi.StrFormatByteSize(totalBytesDeleted), Shlwapi.StrFormatByteSize(diskQuotaInBytes)), false);
            
            // Posts completion only if the run was not cancelled and the handle still exists.
            // After a caught error, this still closes the dialog with OK once the message box is
            // dismissed.
            if (!m_cancelThread && IsHandleCreated)
                BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
        }

        /// <summary>
        /// Rebuilds the segment indexes through a single VideoFileManager.RebuildAll call,
        /// reporting through a callback that holds a reference to this dialog.
        /// </summary>
        private void RebuildAllCameraSegmentsIndex_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();
            VideoFileManager vidMgr = G.VideoFileManager;

            m_threadInitialized.Set();
            try
            {
                // The callback is built from the camera count and a starting camera index of 0.
                VideoFileOperationDialog_RebuildSegmentsIndexProgressCallback callback =
                    new VideoFileOperationDialog_RebuildSegmentsIndexProgressCallback(
                        m_cameras.Count, 0);
                callback.VideoFileOperationDlog = this;
                vidMgr.RebuildAll(callback);
                // FilesProcessed is read only after RebuildAll has returned.
                m_filesAffected = callback.FilesProcessed;
            }
            catch (Exception e)
            {
                // This handler logs the message and stack trace separately instead of the whole
                // exception text.
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "An unexpected error occurred attempting to rebuild the video segment list. {0}, {1}",
                    e.Message, e.StackTrace), true);
                ShowModalMessageBox(SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToRebuildTheVideoSegmentList, SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_ErrorRebuildingSegmentList,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "Finished rebuilding segment list for all cameras.",
                    new object[] { }), false);
            if (!m_cancelThread && IsHandleCreated)
                BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
        }

        /// <summary>
        /// Rebuilds each listed camera's segment index in order. An exception from any camera ends
        /// the loop, so later cameras are skipped and the shared error handling runs.
        /// </summary>
        private void RebuildListOfCameraSegmentsIndex_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();
            m_threadInitialized.Set();
            try
            {
                for (int i = 0; i < this.m_cameras.Count; i++)
                {
                    // A new callback for each camera carries that camera's index. m_filesAffected
                    // is overwritten on each pass and ends with the last camera's count.
                    VideoFileOperationDialog_RebuildSegmentsIndexProgressCallback callback =
                        new VideoFileOperationDialog_RebuildSegmentsIndexProgressCallback(
                        m_cameras.Count, i);
                    callback.VideoFileOperationDlog = this;
                    this.m_cameras[i].VideoSegments.Rebuild(callback);
                    m_filesAffected = callback.FilesProcessed;
                }
            }
            catch (Exception e)
            {
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}",
                    System.Reflection.MethodInfo.GetCurrentMethod().Name, e), true);
                ShowModalMessageBox(SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToRebuildTheVideoSegmentList, SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_ErrorRebuildingSegmentList,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "{0}, finished",
                    System.Reflection.MethodInfo.GetCurrentMethod().Name), false);
            if (!m_cancelThread && IsHandleCreated)
                BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
        }

        /// <summary>
        /// Saves the segment indexes through one SaveAllSegmentsIndexes call. The callback is built
        /// from the camera count and the first camera's number, so m_cameras must not be empty.
        /// </summary>
        private void SaveAllCameraIndexFiles_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();
            m_threadInitialized.Set();
            try
            {
                VideoFileOperationDialog_SaveCameraIndexFileProgressCallback callback =
                    new VideoFileOperationDialog_SaveCameraIndexFileProgressCallback(
                    m_cameras.Count, this.m_cameras[0].s8CameraNumber);
                callback.VideoFileOperationDlog = this;
                G.VideoFileManager.SaveAllSegmentsIndexes(callback);
                m_filesAffected = callback.FilesProcessed;
            }
            catch (Exception e)
            {
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "An unexpected error occurred attempting to run SaveAllCameraIndexFiles_NewThread. {0}, {1}",
                    e.Message, e.StackTrace), true);
                ShowModalMessageBox(SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToSaveTheSegmentIndexFile, SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_ErrorSavingOrRestoringSegmentList,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "Finished saving segment list for all cameras..",
                    new object[] { }), false);
            if (!m_cancelThread && IsHandleCreated)
                BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
        }

        /// <summary>
        /// For each listed camera, builds a callback tagged with that camera's number and calls
        /// G.VideoFileManager.SaveAllSegmentsIndexes with it. m_filesAffected keeps the last call's
        /// count.
        /// </summary>
        private void SaveListOfCameraIndexFiles_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();
            m_threadInitialized.Set();
            try
            {
                foreach (CCamera camera in this.m_cameras)
                {
                    VideoFileOperationDialog_SaveCameraIndexFileProgressCallback callback =
                        new VideoFileOperationDialog_SaveCameraIndexFileProgressCallback(
                        m_cameras.Count, camera.s8CameraNumber);
                    callback.VideoFileOperationDlog = this;
                    G.VideoFileManager.SaveAllSegmentsIndexes(callback);
                    m_filesAffected = callback.FilesProcessed;
                }
            }
            catch (Exception e)
            {
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "An unexpected error occurred attempting to run SaveAllCameraIndexFiles_NewThread. {0}, {1}",
                    e.Message, e.StackTrace), true);
                ShowModalMessageBox(SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToSaveTheSegmentIndexFile, SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_ErrorSavingOrRestoringSegmentList,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "Finished saving segment list for all cameras..",
                    new object[] { }), false);
            if (!m_cancelThread && IsHandleCreated)
                BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
        }

        /// <summary>
        /// Loads the segment indexes through LoadAllSegmentsIndexes. This action stores
        /// LinesProcessed, not FilesProcessed, in m_filesAffected, and it needs at least one camera
        /// for m_cameras[0].
        /// </summary>
        private void LoadAllCameraIndexFiles_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();
            m_threadInitialized.Set();
            try
            {
                VideoFileOperationDialog_LoadSegmentsIndexFileProgressCallback callback =
                    new VideoFileOperationDialog_LoadSegmentsIndexFileProgressCallback(
                    m_cameras.Count, this.m_cameras[0].s8CameraNumber);
                callback.VideoFileOperationDlog = this;
                G.VideoFileManager.LoadAllSegmentsIndexes(callback);
                m_filesAffected = callback.LinesProcessed;
            }
            catch (Exception e)
            {
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "An unexpected error occurred attempting to run LoadAllCameraIndexFiles_NewThread. {0}, {1}",
                    e.Message, e.StackTrace), true);
                ShowModalMessageBox(SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToLoadTheVideoSegmentList, SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_ErrorSavingOrLoadingSegmentList,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "Finished loading segment indexes for all cameras.",
                    new object[] { }), false);
            if (!m_cancelThread && IsHandleCreated)
                BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
        }

        /// <summary>
        /// Calls VideoSegments.Load on each listed camera with a fresh callback. Each callback is
        /// built from the list count and the first camera's number, and m_filesAffected ends with
        /// the last camera's line count.
        /// </summary>
        private void LoadListOfCameraIndexFile_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();
            m_threadInitialized.Set();
            try
            {
                VideoFileOperationDialog_LoadSegmentsIndexFileProgressCallback callback;
                foreach (CCamera camera in this.m_cameras)
                {
                    callback = new VideoFileOperationDialog_LoadSegmentsIndexFileProgressCallback(
                        this.m_cameras.Count, this.m_cameras[0].s8CameraNumber);
                    callback.VideoFileOperationDlog = this;
                    camera.VideoSegments.Load(callback);
                    m_filesAffected = callback.LinesProcessed;
                }
            }
            catch (Exception e)
            {
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}",
                    System.Reflection.MethodInfo.GetCurrentMethod().Name, e), true);
                ShowModalMessageBox(SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToLoadTheSegmentIndexFile0_Format, SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_ErrorLoadingSegmentList,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            // Logs m_cameras[0] in its string form. This read also needs a non-empty list.
            G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "Finished loading index file for camera {0}.",
                    this.m_cameras[0]), false);
            if (!m_cancelThread && IsHandleCreated)
                BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
        }

        /// <summary>
        /// Deletes each listed camera's segments from DateTime.MinValue up to the current time,
        /// with reason UserInitiatedTotal. Each callback gets the camera count and the loop index.
        /// An exception ends the loop for the remaining cameras.
        /// </summary>
        private void DeleteUnprotectedVideoFiles_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();
            m_threadInitialized.Set();
            try
            {
                for (int index = 0; index < m_cameras.Count; ++index)
                {
                    VideoFileOperationDialog_DeleteCameraUnprotectedVideoFilesProgressCallback callback =
                        new VideoFileOperationDialog_DeleteCameraUnprotectedVideoFilesProgressCallback(
                        m_cameras.Count, index);
                    callback.VideoFileOperationDlog = this;
                    this.m_cameras[index].VideoSegments.DeleteInDateRange(
                        DateTime.MinValue, DateTime.Now, MediaRecordingDeleteReason.UserInitiatedTotal,  callback);
                }
            }
            catch (Exception e)
            {
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "An unexpected error occurred attempting to delete all unprotected video segments. {0}, {1}",
                    e.Message, e.StackTrace), true);
                ShowModalMessageBox(SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToDeleteOldVideoFiles, SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_ErrorDeletingFiles, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "Finished deleting unprotected segments for all cameras.",
                    new object[] { }), false);
            if (!m_cancelThread && IsHandleCreated)
                BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
        }

        #endregion

        #region Dialog and Thread Events

        /// <summary>
        /// Runs on the UI thread when the form first loads. It resets the bar, derives the deletion
        /// target, prepares the controls for the chosen action, then creates and starts the worker.
        /// </summary>
        private void VideoFileOperationDialog_Load(object sender, EventArgs e)
        {
            // A fixed 0 to 100 scale, so every bar value is a percentage.
            this.Progress.Minimum = 0;
            this.Progress.Maximum = 100;
            this.Progress.Value = 0;

            // Example: 10,000,000 bytes in use and an 8,000,000-byte quota give 2,000,000 bytes to
            // delete. For actions other than quota deletion, both inputs are zero, so the result
            // is 0.
            this.m_totalBytesToDelete = this.m_totalBytesInUse - this.m_diskQuotaInBytes;

            switch (m_operationAction)
            {
                case Action.Unknown:
                    {
                        // Disposes the form and leaves m_workerThread null, so no thread is
                        // started below.
                        this.Dispose();
                        break;
                    }
                // Quota deletion keeps the Cancel button, because its loop checks the cancel flag
                // between files.
                case Action.DeleteFilesForQuota:
                    {
                        this.LabelCurrentProgress.Text = Resources.VideoFileOperationDialog_PreparingToDeleteFiles;
                        // The thread is only created here. It is started after the switch.
                        this.m_workerThread = new System.Threading.Thread(this.DeleteFilesForQuota_NewThread);
                        this.m_workerThread.Name = "DeleteFilesForQuota_NewThread";
                        break;
                    }
                case Action.RebuildAllCameraSegmentsIndex:
                    {
                        this.ButtonCancel.Enabled = false;
                        this.ButtonCancel.Visible = false;
                        // Widens the bar over the space the hidden button used, from the bar's
                        // right edge to the button's right edge. Example: a bar ending at x=250
                        // and a 75-pixel button at x=260 gain 10 + 75 = 85 pixels.
                        int extraWidth = (this.ButtonCancel.Left - this.Progress.Right) + this.ButtonCancel.Width;
                        this.Progress.Width = this.Progress.Width + extraWidth;
                        this.LabelCurrentProgress.Text = SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_PreparingToRebuildSegmentChain;
                        this.m_workerThread = new System.Threading.Thread(this.RebuildAllCameraSegmentsIndex_NewThread);
                        this.m_workerThread.Name = "RebuildAllCameraSegmentsIndex_NewThread";
                        break;
                    }
                // Same layout change as the rebuild-all case. Only the label text and the worker
                // method differ, here and in the next four cases.
                case Action.RebuildListOfCameraSegmentsIndex:
                    {
                        this.ButtonCancel.Enabled = false;
                        this.ButtonCancel.Visible = false;
                        int extraWidth = (this.ButtonCancel.Left - this.Progress.Right) + this.ButtonCancel.Width;
                        this.Progress.Width = this.Progress.Width + extraWidth;
                        this.LabelCurrentProgress.Text = SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_PreparingToRebuildSegmentChain;
                        this.m_workerThread = new System.Threading.Thread(this.RebuildListOfCameraSegmentsIndex_NewThread);
                        this.m_workerThread.Name = "RebuildListOfCameraSegmentsIndex_NewThread";
                        break;
                    }
                case Action.SaveAllCameraIndexFiles:
                    {
                        this.ButtonCancel.Enabled = false;
                        this.ButtonCancel.Visible = false;
                        int extraWidth = (this.ButtonCancel.Left - this.Progress.Right) + this.ButtonCancel.Width;
                        this.Progress.Width = this.Progress.Width + extraWidth;
                        this.LabelCurrentProgress.Text = SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_PreparingToProcessIndexFile;
                        this.m_workerThread = new System.Threading.Thread(this.SaveAllCameraIndexFiles_NewThread);
                        this.m_workerThread.Name = "SaveAllCameraIndexFiles_NewThread";
                        break;
                    }
                case Action.SaveListOfCameraIndexFiles:
                    {
                        this.ButtonCancel.Enabled = false;
                        this.ButtonCancel.Visible = false;
                        int extraWidth = (this.ButtonCancel.Left - this.Progress.Right) + this.ButtonCancel.Width;
                        this.Progress.Width = this.Progress.Width + extraWidth;
                        this.LabelCurrentProgress.Text = SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_PreparingToProcessIndexFile;
                        this.m_workerThread = new System.Threading.Thread(this.SaveListOfCameraIndexFiles_NewThread);
                        this.m_workerThread.Name = "SaveListOfCameraIndexFiles_NewThread";
                        break;
                    }
                case Action.LoadAllCameraIndexFiles:
                    {
                        this.ButtonCancel.Enabled = false;
                        this.ButtonCancel.Visible = false;
                        int extraWidth = (this.ButtonCancel.Left - this.Progress.Right) + this.ButtonCancel.Width;
                        this.Progress.Width = this.Progress.Width + extraWidth;
                        this.LabelCurrentProgress.Text = SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_PreparingToLoadIndexFiles;
                        this.m_workerThread = new System.Threading.Thread(this.LoadAllCameraIndexFiles_NewThread);
                        this.m_workerThread.Name = "LoadAllCameraIndexFiles_NewThread";
                        break;
                    }
                case Action.LoadListOfCameraIndexFiles:
                    {
                        this.ButtonCancel.Enabled = false;
                        this.ButtonCancel.Visible = false;
                        int extraWidth = (this.ButtonCancel.Left - this.Progress.Right) + this.ButtonCancel.Width;
                        this.Progress.Width = this.Progress.Width + extraWidth;
                        this.LabelCurrentProgress.Text = SyriRen.Werks.Properties.Resources.VideoFileOperationDialog_PreparingToLoadIndexFiles;
                        this.m_workerThread = new System.Threading.Thread(this.LoadListOfCameraIndexFile_NewThread);
                        this.m_workerThread.Name = "LoadListOfCameraIndexFile_NewThread";
                        break;
                    }
                // Like quota deletion, this action keeps the Cancel button visible.
                case Action.DeleteListOfCameraUnprotectedVideoFiles:
                    {
                        this.LabelCurrentProgress.Text = Resources.VideoFileOperationDialog_PreparingToDeleteFiles;
                        this.m_workerThread = new System.Threading.Thread(this.DeleteUnprotectedVideoFiles_NewThread);
                        this.m_workerThread.Name = "DeleteUnprotectedVideoFiles_NewThread";
                        break;
                    }
            }

            // Create the new thread from the existing thread while holding a lock
            // to ensure only one thread creation is occurring at a time.
            if (this.m_workerThread != null)
            {
                lock (G.Lock_ThreadCreation)
                {
                    m_workerThread.Start();
                }

                // m_threadInitialized is signaled by the thread after all the variables needed by the
                // thread have been copied locally.
                m_threadInitialized.WaitOne();

                // Closing releases the wait handle. The field is null afterwards, so it cannot be
                // waited on again.
                m_threadInitialized.Close();
                m_threadInitialized = null;
            }
        }

        /// <summary>
        /// Attached to FormClosing in InitializeComponent. It restores the owner's Enabled state,
        /// asks a still-running worker to stop, waits at most 2000 ms, and then clears the static
        /// flag whatever the outcome.
        /// </summary>
        private void VideoFileOperationDialog_Closing(object sender, CancelEventArgs e)
        {
            if (this.m_owner != null && this.m_owner.IsHandleCreated)
            {
                // Invoke runs ReenableOwner on the thread that owns the owner control.
                this.m_owner.Invoke(new MethodInvoker(this.ReenableOwner));
            }
            if (this.m_workerThread != null && this.m_workerThread.IsAlive)
            {
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "{0}: Worker thread still running but dialog closing.",
                    "VideoFileOperationDialog_Closing"), true);
                // Workers that see this flag skip their completion post, so they do not set OK on
                // a form that is already closing.
                m_cancelThread = true;
            }
            if (this.m_workerThread != null && this.m_workerThread.IsAlive)
            {
                // Blocks the UI thread for up to 2 s. A worker still running after that is only
                // logged, and it keeps running after the form closes.
                bool stopped = this.m_workerThread.Join(2000);
                if (stopped == false)
                {
                    G.MsgToEventLog(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture, "{0}: Worker thread failed to stop after 2 seconds.",
                        "VideoFileOperationDialog_Closing"), true);
                }
            }
            // Cleared even when the worker did not stop in time.
            s_operationInProgress = false;
            this.m_workerThread = null;
        }

        #endregion

        #region Button Handlers

        /// <summary>
        /// Sets the volatile flag that the workers read.
        /// </summary>
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.m_cancelThread = true;
        }
        #endregion

        #region Public Deleagte Handlers

        /// <summary>
        /// Writes to controls directly, so it must run on the UI thread. It maps workDone/totalWork
        /// onto the bar's range and clamps at Maximum. Example: 30 of 120 gives 0.25 * 100 = 25.
        /// </summary>
        public void OnProgress_Message(long workDone, long totalWork, string currentItem, string message)
        {
            int range = this.Progress.Maximum - this.Progress.Minimum;
            double onePercent = (((double)workDone) / (double)totalWork);
            int val = (int)(onePercent * range);
            if (val > this.Progress.Maximum)
                val = this.Progress.Maximum;
            this.Progress.Value = val;
            // Each label is replaced only when its text actually changes.
            if (currentItem != this.LabelCurrentItem.Text)
            {
                this.LabelCurrentItem.Text = currentItem;
            }
            if (message != this.LabelCurrentProgress.Text)
            {
                this.LabelCurrentProgress.Text = message;
            }
        }
        /// <summary>
        /// Runs on the UI thread through BeginInvoke from the quota worker. It copies the worker's
        /// totals into the fields behind TotalBytesDeleted and FilesEffected, then scales the bar
        /// the same way as OnProgress_Message.
        /// </summary>
        public void OnProgress_Delete(long workDone, long totalWork, string fileName, DateTime fileTime, long fileCount)
        {
            // These fields hold the last posted values, which can trail the worker's locals by up
            // to the 200 ms throttle.
            this.m_totalBytesDeleted = workDone;
            this.m_filesAffected = fileCount;
            int range = this.Progress.Maximum - this.Progress.Minimum;
            double onePercent = (((double)workDone) / (double)totalWork);
            int val = (int)(onePercent * range);
            if (val > this.Progress.Maximum)
                val = this.Progress.Maximum;
            this.Progress.Value = val;
            // fileName may be null, in which case only the progress line is refreshed.
            if (fileName != null)
                this.LabelCurrentItem.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.VideoFileOperationDialog_Deleted0Dated1D1T_Format, fileName, fileTime);
            // Uses the percentage just written to the bar, so the text and the bar always agree.
            this.LabelCurrentProgress.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture,
                Resources.VideoFileOperationDialog_0of1Deleted2PctComplete_Format, Shlwapi.StrFormatByteSize(this.m_totalBytesDeleted), Shlwapi.StrFormatByteSize(this.m_totalBytesToDelete), this.Progress.Value);
        }

        /// <summary>
        /// Posted from a worker on success. Clearing m_workerThread first means the closing handler
        /// finds no thread to cancel or join. Setting DialogResult to OK gives the factory method
        /// its return value.
        /// </summary>
        private void OnThreadComplete_Success()
        {
            this.m_workerThread = null;
            this.DialogResult = DialogResult.OK;
            this.Dispose();
        }

        #endregion

        // Show a modal message box that appears on top of this dialog.
        // If this dialog isn't shown, the message box will appear
        // unparented and may be hidden behind other windows when it is shown.
        private delegate System.Windows.Forms.DialogResult ShowModalMessageBox_Delegate(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
        /// <summary>
        /// When called from a worker, this marshals to the UI thread with a blocking Invoke. The
        /// box is then owned by this dialog, and the worker waits for the user's answer.
        /// </summary>
        public DialogResult ShowModalMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (this.InvokeRequired == true)
            {
                return (DialogResult)this.Invoke(
                    new ShowModalMessageBox_Delegate(this.ShowModalMessageBox), text, caption, buttons, icon, defaultButton);
            }
            return MessageBox.Show(this, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// The shorter overloads fill in defaults step by step: Button1 as the default button, then
        /// MessageBoxIcon.None, then OK only, and finally Resources.ApplicationName as the caption.
        /// </summary>
        public DialogResult ShowModalMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowModalMessageBox(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public DialogResult ShowModalMessageBox(string text, string caption, MessageBoxButtons buttons)
        {
            return ShowModalMessageBox(text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }
        public DialogResult ShowModalMessageBox(string text, string caption)
        {
            return ShowModalMessageBox(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }
        public DialogResult ShowModalMessageBox(string text)
        {
            return ShowModalMessageBox(text, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Repeats VideoFileOperationDialog_Closing except that it leaves s_operationInProgress
        /// unchanged. InitializeComponent attaches the other handler to FormClosing.
        /// </summary>
        private void VideoFileOperationDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.m_owner != null && this.m_owner.IsHandleCreated)
            {
                this.m_owner.Invoke(new MethodInvoker(this.ReenableOwner));
            }
            if (this.m_workerThread != null && this.m_workerThread.IsAlive)
            {
                G.MsgToEventLog(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture, "{0}: Worker thread still running but dialog closing.",
                    "VideoFileOperationDialog_Closing"), true);
                this.m_cancelThread = true;
            }
            if (this.m_workerThread != null && this.m_workerThread.IsAlive)
            {
                bool stopped = this.m_workerThread.Join(2000);
                if (stopped == false)
                {
                    G.MsgToEventLog(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture, "{0}: Worker thread failed to stop after 2 seconds.",
                        "VideoFileOperationDialog_Closing"), true);
                }
            }
            this.m_workerThread = null;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. ButtonCancel is both AcceptButton and CancelButton, so Enter and Escape
        /// press it. Its DialogResult of Cancel closes the modal dialog, which raises FormClosing
        /// and so runs VideoFileOperationDialog_Closing. LabelCurrentItem spans two columns and is
        /// capped at 344 pixels wide.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoFileOperationDialog));
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.LabelCurrentProgress = new System.Windows.Forms.Label();
            this.LabelCurrentItem = new System.Windows.Forms.Label();
            this.Progress = new System.Windows.Forms.ProgressBar();
            this.m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel, "m_tableLayoutPanel");
            this.m_tableLayoutPanel.Controls.Add(this.ButtonCancel, 1, 2);
            this.m_tableLayoutPanel.Controls.Add(this.LabelCurrentProgress, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.LabelCurrentItem, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.Progress, 0, 2);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            // 
            // ButtonCancel
            // 
            resources.ApplyResources(this.ButtonCancel, "ButtonCancel");
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Name = "ButtonCancel";
            // 
            // LabelCurrentProgress
            // 
            resources.ApplyResources(this.LabelCurrentProgress, "LabelCurrentProgress");
            this.LabelCurrentProgress.Name = "LabelCurrentProgress";
            // 
            // LabelCurrentItem
            // 
            resources.ApplyResources(this.LabelCurrentItem, "LabelCurrentItem");
            this.m_tableLayoutPanel.SetColumnSpan(this.LabelCurrentItem, 2);
            this.LabelCurrentItem.MaximumSize = new System.Drawing.Size(344, 0);
            this.LabelCurrentItem.Name = "LabelCurrentItem";
            // 
            // Progress
            // 
            resources.ApplyResources(this.Progress, "Progress");
            this.Progress.Name = "Progress";
            // 
            // VideoFileOperationDialog
            // 
            this.AcceptButton = this.ButtonCancel;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.ButtonCancel;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoFileOperationDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VideoFileOperationDialog_Closing);
            this.Load += new System.EventHandler(this.VideoFileOperationDialog_Load);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
