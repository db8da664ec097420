/*
 * Four progress-callback classes turn events from long-running video segment-index operations
 * (rebuild, save, load, delete) into progress-bar values and two text lines on a
 * VideoFileOperationDialog. Every class exposes a public dialog field that must be assigned before
 * the first callback, because each callback reads the dialog's CancelWorkerThread flag, returns it
 * through the ref cancel parameter where there is one, and posts to the dialog only when not
 * cancelled and the dialog has a handle and is visible. Begin, end and discovery events post with
 * Invoke, so the calling thread waits for OnProgress_Message to run on the UI thread. Per-day and
 * per-segment events post with BeginInvoke and are throttled to one post per 200 ms. The
 * constructors take a camera count and the index of the current camera, so percentages can include
 * cameras already finished.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Calbelia.Brarenia.MeldeTo;
using SyriRen.Logging;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// Used as a call back for GetCameraVideoFiles. Updates the progress bar.
    /// </summary>
    public class VideoFileOperationDialog_RebuildSegmentsIndexProgressCallback : IRebuildVideoSegmentsIndexProgress
    {
        /// <summary>
        /// Every callback dereferences this dialog without a null check, so it must be set before
        /// the operation calls into the object.
        /// </summary>
        public VideoFileOperationDialog VideoFileOperationDlog = null;

        protected const long startupWorkPercent = 1;
        /// <summary>
        /// Passed as the maximum with every progress message and used as the cap for computed
        /// progress.
        /// </summary>
        protected const long finishWorkPercent = 100;

        /// <summary>
        /// Divisor for the per-camera share of progress. It starts at 1, is replaced by the
        /// constructor, and is replaced again by OnDiscoveredCamerasToRebuild when the dialog is
        /// showing.
        /// </summary>
        protected long m_totalCameraCount = 1;
        protected long m_filesProcessed = 0;
        /// <summary>
        /// Zero-based index of the camera now being rebuilt. Displayed as index + 1 and advanced by
        /// OnEndCameraRebuild.
        /// </summary>
        protected int m_camerasProcessed = 0;
        /// <summary>
        /// MinValue makes the first 200 ms throttle check pass, because Now minus MinValue is far
        /// larger than 200 ms.
        /// </summary>
        protected DateTime m_lastUpdateToGui = DateTime.MinValue;

        /// <summary>
        /// First day date reported for the current camera. Day progress is measured from this
        /// anchor.
        /// </summary>
        protected DateTime m_startTime;
        /// <summary>
        /// Span from the anchor day to the moment it was set. It serves as the denominator for the
        /// fraction of days covered.
        /// </summary>
        protected TimeSpan m_totalDiffTime;
        protected TimeSpan m_cameraDiffTime;
        protected long m_workDone;

        /// <summary>
        /// True until the first day of a camera is reported. OnEndCameraRebuild sets it back to
        /// true so the next camera picks a new anchor.
        /// </summary>
        protected bool m_isFirstDay = true;
        protected long m_startupWorkPercent = startupWorkPercent;

        protected string progressText;
        protected string cameraText;

        /// <summary>
        /// Held while the camera counters are written.
        /// </summary>
        protected object m_lock = new object();


        public VideoFileOperationDialog_RebuildSegmentsIndexProgressCallback(
            int cameraCount,
            int cameraIndex)
        {
            m_totalCameraCount = cameraCount;
            m_camerasProcessed = cameraIndex;
        }

        public long FilesProcessed
        {
            get { return m_filesProcessed; }
        }

        public void OnBeginRebuild(
            ref bool cancel)
        {
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && VideoFileOperationDlog.IsHandleCreated &&
                 VideoFileOperationDlog.Visible)
            {
                // Invoke blocks the worker until the UI thread has handled the message. The array
                // carries the current work value, the maximum and two text lines.
                VideoFileOperationDlog.Invoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                    VideoFileOperationDlog.OnProgress_Message),
                    new object[]{ m_workDone, finishWorkPercent, Resources.VideoFileManager_RebuildingSegmentList,
                    Resources.VideoFileOperationDialog_BeginningCameraSegmentListRebuild } );
            }
        }

        public void OnDiscoveredCamerasToRebuild(
            int activeCameraCount,
            int inactiveCameraCount,
            ref bool cancel)
        {
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) &&
                (VideoFileOperationDlog.Visible))
            {

                lock (m_lock)
                {
                    // Replaces the constructor's count with the discovered total, so later
                    // percentages divide by active + inactive cameras. This happens only when the
                    // dialog is showing.
                    m_totalCameraCount = activeCameraCount + inactiveCameraCount;
                }

                // The format receives the total camera count and the active count.
                string cameraDescriptionText =
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_Discovered0FilesToProcessFor1Cameras_Format,
                        m_totalCameraCount,
                        activeCameraCount);
                VideoFileOperationDlog.Invoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                    VideoFileOperationDlog.OnProgress_Message),
                    new object[]{ m_workDone, finishWorkPercent, Resources.VideoFileManager_RebuildingSegmentList,
                    cameraDescriptionText });
            }
        }

        public void OnEndRebuild()
        {
            bool cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
            {
                // Sends finishWorkPercent as the value so the bar shows full, whatever m_workDone
                // holds.
                VideoFileOperationDlog.Invoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                    VideoFileOperationDlog.OnProgress_Message),
                    new object[]{ finishWorkPercent, finishWorkPercent, Resources.VideoFileManager_RebuildingSegmentList,
                    Resources.VideoFileOperationDialog_FinishedRebuildingSegmentListsForCurrentCameras } );
            }
        }

        public void OnBeginCameraRebuild(
            CCamera camera,
            DateTime startTimeMinInclusive,
            DateTime startTimeMaxInclusive,
            ref bool cancel)
        {
            // Runs before the cancel check, so m_workDone is current even when nothing is posted.
            // Example: camera index 2 of 5 gives (2*100)/5 = 40.
            m_workDone = (long)((m_camerasProcessed * 100d) / m_totalCameraCount);
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
            {
                string cameraText =
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_CameraProgress,
                        camera.strCamNameNotNullOrEmpty,
                        camera.strMacAddress_Camera,
                        m_camerasProcessed + 1,
                        m_totalCameraCount );
                VideoFileOperationDlog.Invoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                    VideoFileOperationDlog.OnProgress_Message),
                    new object[]{ m_workDone, finishWorkPercent, cameraText,
                    Resources.VideoFileOperationDialog_BeginningCameraSegmentListRebuild } );
            }
        }

        public void OnCameraFilesForDayProcessed(CCamera camera, DateTime dayDate, int filesForDay)
        {
            // Files are counted even after cancellation, so FilesProcessed reflects every reported
            // day.
            m_filesProcessed += filesForDay;
            // Kludge for slow updates to GUI.
            if (false == VideoFileOperationDlog.CancelWorkerThread)
            {
                if (m_isFirstDay)
                {
                    // The first reported day anchors the camera. The span from it to now is the
                    // full range that later days are measured against.
                    m_isFirstDay = false;
                    m_startTime = dayDate;
                    m_totalDiffTime = DateTime.Now - m_startTime;
                    m_cameraDiffTime = TimeSpan.MinValue;
                }
                // Throttle: the rest of the block runs at most once per 200 ms, and skipped days
                // only add to the file count.
                if ((DateTime.Now - m_lastUpdateToGui).TotalMilliseconds > 200) // milliseconds
                {
                    // Example: anchor 10 days ago, current day 5 days after it, 4 cameras, index
                    // 1. dayWorkDone = 100*5/(4*10) = 12 (12.5 truncated), cameraWorkDone = 25,
                    // total 37.
                    m_cameraDiffTime = dayDate - m_startTime;
                    long dayWorkDone =
                        (long)((100 * m_cameraDiffTime.TotalDays) / (m_totalCameraCount * m_totalDiffTime.TotalDays));
                    long cameraWorkDone = (long)((100d * m_camerasProcessed) / m_totalCameraCount);
                    m_workDone = cameraWorkDone + dayWorkDone;
                    // Caps the sum so the bar never exceeds its maximum.
                    if (m_workDone > finishWorkPercent)
                    {
                        m_workDone = finishWorkPercent;
                    }

                    string line1 =
                            string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.VideoFileOperationDialog_CameraProgress,
                            camera.strCamNameNotNullOrEmpty,
                            camera.strMacAddress_Camera,
                            m_camerasProcessed + 1,
                            m_totalCameraCount );

                    string line2 = string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_RebuiltVideoForDay,
                        dayDate);
                    // The cancel flag and the dialog state are checked again right before posting,
                    // since they may have changed while the text was built.
                    if ((false == VideoFileOperationDlog.CancelWorkerThread) && VideoFileOperationDlog.IsHandleCreated && VideoFileOperationDlog.Visible)
                    {
                        // BeginInvoke returns without waiting. The boxed long values in the array
                        // are the values at this moment, not later ones.
                        VideoFileOperationDlog.BeginInvoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                            VideoFileOperationDlog.OnProgress_Message),
                            new object[]{ m_workDone, finishWorkPercent,  line1, line2 } );
                    }
                    // Updated even when nothing was posted, so a hidden dialog still follows the
                    // 200 ms rhythm.
                    m_lastUpdateToGui = DateTime.Now;
                }
            }
        }

        public void OnEndCameraRebuild(CCamera camera)
        {
            lock (m_lock)
            {
                // Advancing the index moves the base percentage in OnBeginCameraRebuild and
                // OnCameraFilesForDayProcessed to the next camera's share.
                m_camerasProcessed++;
            }

            // Makes the next camera's first day set a fresh anchor.
            m_isFirstDay = true;
        }
    }

    /// <summary>
    /// Used as a call back for SaveSegmentsIndex. Updates the progress bar.
    /// </summary>
    public class VideoFileOperationDialog_SaveCameraIndexFileProgressCallback : ISaveSegmentsIndexProgress
    {
        public VideoFileOperationDialog VideoFileOperationDlog = null;

        /// <summary>
        /// Copied into m_startupWorkPercent. It is the floor of the progress computed in
        /// OnSegmentsIndexFound and the value shown after discovery.
        /// </summary>
        protected const long startupWorkPercent = 3;
        protected const long finishWorkPercent = 100;

        protected int m_totalCameraCount = 1;
        protected int m_activeCameraCount;
        /// <summary>
        /// Starts at 1, and each OnSegmentsIndexFound adds its fileCount, so the denominator is one
        /// more than the files reported.
        /// </summary>
        protected long m_totalFileCount = 1;
        /// <summary>
        /// Counts OnSegmentsIndexFound calls (one per found index), not the fileCount values they
        /// report.
        /// </summary>
        protected long m_filesProcessed = 0;
        protected int m_camerasProcessed = 0;
        protected int m_cameraFilesProcessed = 0;
        protected DateTime m_lastUpdateToGui = DateTime.MinValue;
        protected long m_workDone;
        protected long m_startupWorkPercent = startupWorkPercent;

        protected object m_lock = new object();


        public VideoFileOperationDialog_SaveCameraIndexFileProgressCallback(
            int cameraCount,
            int cameraNumber)
        {
            m_totalCameraCount = cameraCount;
            m_camerasProcessed = cameraNumber;
        }

        public long FilesProcessed
        {
            get { return m_filesProcessed; }
        }

        public void OnBeginSave(ref bool cancel)
        {
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && VideoFileOperationDlog.IsHandleCreated && VideoFileOperationDlog.Visible)
            {
                // The save starts with the bar at 0 and an empty first line.
                VideoFileOperationDlog.Invoke(
                    new VideoFileOperationDialog.OnProgressMessageEventHandler(VideoFileOperationDlog.OnProgress_Message),
                    new object[] { 0, finishWorkPercent, "", Resources.VideoFileOperationDialog_BeginningSegmentIndexFileSave });
            }
        }

        public void OnDiscoveredSegmentsIndexesToSave(
            int activeCameraCount,
            int inactiveCameraCount,
            long totalFileCount,
            ref bool cancel)
        {
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
            {
                // Counts are stored only when the dialog is showing.
                lock (m_lock)
                {
                    m_activeCameraCount = activeCameraCount;
                    m_totalCameraCount = activeCameraCount + inactiveCameraCount;
                }
                string cameraDescriptionText = "";
                // With no files the second line stays empty, not a "0 files" message.
                if (totalFileCount > 0)
                    cameraDescriptionText =
                        string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_Discovered0FilesToProcessFor1Cameras_Format,
                        totalFileCount,
                        activeCameraCount);
                VideoFileOperationDlog.Invoke(
                    new VideoFileOperationDialog.OnProgressMessageEventHandler(VideoFileOperationDlog.OnProgress_Message),
                    new object[] { m_startupWorkPercent, finishWorkPercent, " ", cameraDescriptionText });
            }
        }

        public void OnEndSave()
        {
            bool cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
            {
                VideoFileOperationDlog.Invoke(
                    new VideoFileOperationDialog.OnProgressMessageEventHandler(VideoFileOperationDlog.OnProgress_Message),
                    new object[] { finishWorkPercent, finishWorkPercent, "", Resources.VideoFileOperationDialog_FinishedSavingIndexFilesForCurrentCameras });
            }
        }

        public void OnBeginCameraSegmentsIndexSave(
            CCamera camera,
            long totalSegmentCount,
            ref bool cancel)
        {
            // Only passes the cancel flag back; no UI update happens per camera start.
            cancel = VideoFileOperationDlog.CancelWorkerThread;
        }

        public void OnSegmentsIndexFound(
            CCamera camera,
            long fileCount,
            ref bool cancel)
        {
            // Both counters change before the cancel check, so they stay consistent even when no
            // update is posted.
            m_filesProcessed++;
            m_totalFileCount += fileCount;
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if (false == cancel)
            {
                if ((DateTime.Now - m_lastUpdateToGui).TotalMilliseconds > 200) // milliseconds
                {
                    // Startup share plus the remaining 97 points scaled by found/total. Example: 5
                    // found, total 51: 3 + (long)(97 * 5/51) = 3 + 9 = 12.
                    long thisCameraWorkDone = m_startupWorkPercent + (long)(
                        (100d - m_startupWorkPercent) * ((double)m_filesProcessed * 1.0d / m_totalFileCount));
                    if (thisCameraWorkDone > finishWorkPercent)
                    {
                        thisCameraWorkDone = finishWorkPercent;
                    }

                    string cameraText = string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.LongCameraNameFromCameraNumber,
                        camera.s8CameraNumber);

                    string line2;
                    // Picks between two format resources when the per-camera count equals
                    // fileCount. Both receive the same four values.
                    if (m_cameraFilesProcessed == fileCount)
                    {
                        line2 = string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.VideoFileOperationDialog_0of1FilesProcessed_Format,
                            m_cameraFilesProcessed,
                            fileCount,
                            m_filesProcessed,
                            m_totalFileCount);
                    }
                    else
                    {
                        line2 = string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.VideoFileOperationDialog_0of1FilesForCamera234FilesTotalProcessed_Format,
                            m_cameraFilesProcessed,
                            fileCount,
                            m_filesProcessed,
                            m_totalFileCount);
                    }
                    // The ref cancel is refreshed, so the caller sees the latest flag even when
                    // the throttle lets this block run.
                    cancel = VideoFileOperationDlog.CancelWorkerThread;
                    if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
                    {
                        VideoFileOperationDlog.BeginInvoke(
                            new VideoFileOperationDialog.OnProgressMessageEventHandler(VideoFileOperationDlog.OnProgress_Message),
                            new object[] { thisCameraWorkDone, finishWorkPercent, cameraText, line2 });
                    }
                    m_lastUpdateToGui = DateTime.Now;
                }
            }
        }

        public void OnEndCameraSegmentsIndexSave(CCamera camera, long segmentsSavedCount)
        {
            lock (m_lock)
            {
                // Counted under the lock, as in the other classes.
                m_camerasProcessed++;
            }
        }
    }

    /// <summary>
    /// Used as a call back for LoadSegmentsIndexFile. Updates the progress bar.
    /// </summary>
    public class VideoFileOperationDialog_LoadSegmentsIndexFileProgressCallback : ILoadSegmentsIndexProgress
    {
        public VideoFileOperationDialog VideoFileOperationDlog = null;

        protected const long startupWorkPercent = 3;
        protected const long finishWorkPercent = 100;

        protected int m_totalCameraCount = 1;
        protected int m_activeCameraCount;
        /// <summary>
        /// Set by OnDiscoveredSegmentsIndexesToLoad to the sum of active and inactive cameras.
        /// </summary>
        protected long m_totalLineCount = 0;
        protected long m_linesProcessed = 0;
        protected int m_camerasProcessed = 0;
        protected DateTime m_lastUpdateToGui = DateTime.MinValue;
        /// <summary>
        /// Camera number passed to the constructor.
        /// </summary>
        protected int m_cameraNumber = 0;
        protected long m_workDone;
        protected long m_startupWorkPercent = startupWorkPercent;

        protected object m_lock = new object();


        public VideoFileOperationDialog_LoadSegmentsIndexFileProgressCallback(
            int cameraCount,
            int cameraNumber)
        {
            m_totalCameraCount = cameraCount;
            m_cameraNumber = cameraNumber;
        }

        public long LinesProcessed
        {
            get { return m_linesProcessed; }
        }

        public void OnBeginLoad(ref bool cancel)
        {
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && VideoFileOperationDlog.IsHandleCreated && VideoFileOperationDlog.Visible)
            {
                VideoFileOperationDlog.Invoke(
                    new VideoFileOperationDialog.OnProgressMessageEventHandler(VideoFileOperationDlog.OnProgress_Message),
                    new object[] { 0, finishWorkPercent, "", Resources.VideoFileOperationDialog_BeginningSegmentIndexFileRestore });
            }
        }

        public void OnDiscoveredSegmentsIndexesToLoad(int activeCameraCount, int inactiveCameraCount, ref bool cancel)
        {
            // The sum is computed before the cancel check, but it is stored and shown only when
            // the dialog is showing.
            int totalCameraCount = activeCameraCount + inactiveCameraCount;
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
            {
                lock (m_lock)
                {
                    m_activeCameraCount = activeCameraCount;
                    m_totalLineCount = totalCameraCount;
                }
                string cameraDescriptionText = "";
                // A zero total leaves the second line empty.
                if (totalCameraCount > 0)
                    cameraDescriptionText =
                        string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_Discovered0FilesToProcessFor1Cameras_Format,
                        totalCameraCount,
                        activeCameraCount);
                VideoFileOperationDlog.Invoke(
                    new VideoFileOperationDialog.OnProgressMessageEventHandler(VideoFileOperationDlog.OnProgress_Message),
                    new object[] { 0, finishWorkPercent, "", cameraDescriptionText });
            }
        }

        public void OnEndLoad()
        {
            bool cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
            {
                // Sets the bar to full at the end of the load.
                VideoFileOperationDlog.Invoke(
                    new VideoFileOperationDialog.OnProgressMessageEventHandler(VideoFileOperationDlog.OnProgress_Message),
                    new object[] { finishWorkPercent, finishWorkPercent, "", Resources.VideoFileOperationDialog_FinishedSavingIndexFilesForCurrentCameras });
            }
        }

        public void OnBeginCameraSegmentsIndexLoad(CCamera camera, ref bool cancel)
        {
            // Only passes the cancel flag back; no UI update happens here.
            cancel = VideoFileOperationDlog.CancelWorkerThread;
        }

        public void OnEndCameraSegmentsIndexLoad(CCamera camera)
        {
            lock (m_lock)
            {
                m_camerasProcessed++;
            }
        }
    }


    /// <summary>
    /// Used as a call back for videoFileManager.DeleteCameraUnprotectedVideoFiles. Updates the progress bar.
    /// </summary>
    public class VideoFileOperationDialog_DeleteCameraUnprotectedVideoFilesProgressCallback : IDeleteVideoSegmentsProgress
    {
        public VideoFileOperationDialog VideoFileOperationDlog = null;

        /// <summary>
        /// Integer constants, so m_percent is computed with integer division and truncates (e.g. 2
        /// of 3 gives 66).
        /// </summary>
        protected const int startupWorkPercent = 1;
        protected const int finishWorkPercent = 100;

        protected long m_totalCameraCount = 1;
        protected long m_totalFileCount = 1;
        protected long m_filesProcessed = 0;
        protected int m_camerasProcessed = 0;
        /// <summary>
        /// Segments planned for the current camera, set in OnBeginCameraDeleteVideoSegments.
        /// </summary>
        protected int m_segmentsCount = 0;
        /// <summary>
        /// Segments deleted so far for the current camera. It is reset to 0 at each camera start.
        /// </summary>
        protected int m_segmentsDeleted = 0;
        protected DateTime m_lastUpdateToGui = DateTime.MinValue;
        protected int m_percent = 0;
        /// <summary>
        /// Starts at 3, and this is the bar value shown by OnBeginDeleteVideoSegments and
        /// OnDiscoveredCameras before any deletion is counted.
        /// </summary>
        protected long m_workDone = 3;
        protected long m_startupWorkPercent = startupWorkPercent;

        protected object m_lock = new object();


        public VideoFileOperationDialog_DeleteCameraUnprotectedVideoFilesProgressCallback(
            int totalCameras, int camera)
        {
            m_totalCameraCount = totalCameras;
            m_camerasProcessed = camera;
        }

        public long FilesProcessed
        {
            get { return m_filesProcessed; }
        }

        public void OnBeginDeleteVideoSegments(ref bool cancel)
        {
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && VideoFileOperationDlog.IsHandleCreated && VideoFileOperationDlog.Visible)
            {
                VideoFileOperationDlog.Invoke(
                    new VideoFileOperationDialog.OnProgressMessageEventHandler(VideoFileOperationDlog.OnProgress_Message),
                    new object[] { m_workDone, finishWorkPercent, Resources.VideoFileOperationDialog_PreparingToDeleteFiles, " " });
                // The file total is cleared only when the dialog was showing.
                m_totalFileCount = 0;
            }
        }

        /// <summary>
        /// The active and inactive counts are not stored here. The text uses the total from the
        /// constructor alongside the active count.
        /// </summary>
        public void OnDiscoveredCameras(
            int activeCameraCount,
            int inactiveCameraCount,
            ref bool cancel)
        {
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            if ((false == cancel) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
            {
                lock (m_lock)
                {
                    // totalCameras set in constructor
                }

                string cameraDescriptionText =
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_Discovered0FilesToProcessFor1Cameras_Format,
                        m_totalCameraCount,
                        activeCameraCount);
                VideoFileOperationDlog.Invoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                    VideoFileOperationDlog.OnProgress_Message),
                    new object[]{ m_workDone, finishWorkPercent, Resources.VideoFileManager_Deleting,
                    cameraDescriptionText });

            }
        }

        public void OnEndDeleteVideoSegments()
        {
            if ((false == VideoFileOperationDlog.CancelWorkerThread) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
            {
                // Math.Max keeps the divisor at least 1 when a camera had no segments. Example: 7
                // of 10 deleted gives 100*7/10 = 70.
                m_percent = (finishWorkPercent * (m_segmentsDeleted)) / Math.Max(m_segmentsCount, 1);
                string cameraDescriptionText =
                        string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_0of1Deleted2PctComplete_Format,
                        m_segmentsDeleted,
                        m_segmentsCount,
                        m_percent);
                VideoFileOperationDlog.Invoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                    VideoFileOperationDlog.OnProgress_Message),
                    new object[]{ finishWorkPercent, finishWorkPercent,
                    cameraDescriptionText,
                    Resources.VideoFileOperationDialog_FinishedRebuildingSegmentListsForCurrentCameras });
            }
        }

        public void OnBeginCameraDeleteVideoSegments(
            CCamera camera,
            List<VideoSegment> segmentsToDelete,
            MediaRecordingDeleteReason reason,
            ref bool cancel)
        {
            cancel = VideoFileOperationDlog.CancelWorkerThread;
            // Resets the per-camera deleted count before the new camera's segments are counted.
            m_segmentsDeleted = 0;
            // The segment count is captured even when the dialog is not showing, because the
            // percentage calculations in later callbacks divide by it.
            m_segmentsCount = segmentsToDelete.Count;
            if ((false == cancel) && VideoFileOperationDlog.IsHandleCreated && VideoFileOperationDlog.Visible)
            {

                // Starts each camera at a fixed bar value of 3, with the camera's assigned name as
                // the first line.
                VideoFileOperationDlog.Invoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                    VideoFileOperationDlog.OnProgress_Message),
                    new object[]{ 3, finishWorkPercent, camera.strAssignedName,
                     Resources.VideoFileManager_Deleting });
            }
        }

        public void OnVideoSegmentDeleted(
            CCamera camera,
            VideoSegment segment,
            MediaRecordingDeleteReason reason)
        {
            // Both counters rise on every deletion, before the cancel check and the throttle.
            m_filesProcessed++;
            m_segmentsDeleted++;
            // Kludge for slow updates to GUI.
            if (false == VideoFileOperationDlog.CancelWorkerThread)
            {
                if ((DateTime.Now - m_lastUpdateToGui).TotalMilliseconds > 200) // milliseconds
                {
                    // The bar runs from 1 toward 100 and divides by count + 1. Example: 5 of 10
                    // gives 1 + (long)(99*5/11) = 46, and 10 of 10 gives 1 + 90 = 91. The end
                    // callback then posts 100.
                    m_workDone = 1 + (long)(99 * (double)(m_segmentsDeleted * 1.0 / (m_segmentsCount + 1)));
                    if (m_workDone > 100)
                    {
                        m_workDone = 100;
                    }

                    string line1 =
                            string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.VideoFileOperationDialog_CameraProgress,
                            camera.strCamNameNotNullOrEmpty,
                            camera.strMacAddress_Camera,
                            m_camerasProcessed + 1,
                            m_totalCameraCount);
                    // The text percentage divides by the count itself. Example: 5 of 10 gives 50.
                    m_percent = (finishWorkPercent * (m_segmentsDeleted)) / Math.Max(m_segmentsCount, 1);
                    string line2 = string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_0of1Deleted2PctComplete_Format,
                        m_segmentsDeleted,
                        m_segmentsCount,
                        m_percent);
                    if ((false == VideoFileOperationDlog.CancelWorkerThread) && (VideoFileOperationDlog.IsHandleCreated) && (VideoFileOperationDlog.Visible))
                    {
                        // Posted asynchronously so the deleting thread does not wait on the UI.
                        VideoFileOperationDlog.BeginInvoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                            VideoFileOperationDlog.OnProgress_Message),
                            new object[]{ m_workDone, finishWorkPercent, line1, line2 });
                    }
                    // Updated even when the dialog was hidden, so the 200 ms throttle still holds.
                    m_lastUpdateToGui = DateTime.Now;
                }
            }
        }

        public void OnEndCameraDeleteVideoSegments(
            CCamera camera,
            MediaRecordingDeleteReason reason)
        {
            // Computed even when nothing is posted, so m_percent always holds the finished
            // camera's final ratio.
            m_percent = (finishWorkPercent * (m_segmentsDeleted)) / Math.Max(m_segmentsCount, 1);
            if ((false == VideoFileOperationDlog.CancelWorkerThread) && (VideoFileOperationDlog.IsHandleCreated) &&
                (VideoFileOperationDlog.Visible))
            {
                // Posted before the counter is advanced, so the text still shows the camera that
                // just finished.
                string cameraText =
                        string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.VideoFileOperationDialog_CameraProgress,
                        camera.strCamNameNotNullOrEmpty,
                        camera.strMacAddress_Camera,
                        m_camerasProcessed + 1,
                        m_totalCameraCount);
                string segmentsDeletedText = string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.VideoFileOperationDialog_0of1Deleted2PctComplete_Format,
                    m_segmentsDeleted,
                    m_segmentsCount,
                    m_percent);
                VideoFileOperationDlog.Invoke(new VideoFileOperationDialog.OnProgressMessageEventHandler(
                    VideoFileOperationDlog.OnProgress_Message),
                    new object[]{ finishWorkPercent, finishWorkPercent, cameraText,
                    segmentsDeletedText });
            }

            lock (m_lock)
            {
                // Advanced even when cancelled or hidden, so the next camera's text shows the
                // right index.
                m_camerasProcessed++;
            }
        }
    }
}
