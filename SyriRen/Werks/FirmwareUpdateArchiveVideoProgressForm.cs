/*
 * Shows progress while pending recordings are archived from a set of cameras, and closes with a
 * dialog result once the archive finishes, every camera is gone, or the user stops it. On load a
 * background thread counts each detected camera's pending-download segments into a shared total
 * and subscribes to that camera's segment and discovery events. The event handlers then raise the
 * total for new pending segments and raise the copied count when a pending segment is removed or
 * stops pending. A one-second timer reads both counters under m_lock to refresh the labels,
 * progress bar and time estimate, and ends the dialog once copied reaches total. All exit paths
 * funnel into CleanUpAndExit, which unsubscribes the events and runs its cleanup once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;

using SyriRen.Logging;
using SyriRen.Werks.RecordedVideo;

namespace SyriRen.Werks
{
    public partial class FirmwareUpdateArchiveVideoProgressForm : Form
    {
        /// <summary>
        /// Cameras still being archived; entries are removed as cameras stop being detected, and
        /// CleanUpAndExit unsubscribes whatever is left.
        /// </summary>
        private CCameraCollection m_cameras;
        /// <summary>
        /// Guards the segment counters, the camera count and the start time, which are written by
        /// the counting threads and camera event handlers and read by the UI timer.
        /// </summary>
        private object m_lock = new object();
        /// <summary>
        /// Set on the first CleanUpAndExit call so later calls, including the one raised by Close
        /// through FormClosing, do nothing.
        /// </summary>
        private bool m_cleanupSuccess;
        /// <summary>
        /// Set by GetTotalRecordingCountThread once the initial total is known; until then the
        /// timer tick does nothing.
        /// </summary>
        private bool m_hasRecordingCountThreadFinished;
        /// <summary>
        /// Taken when the form is constructed; the time estimate divides the seconds elapsed since
        /// then by the segments copied so far.
        /// </summary>
        private DateTime m_archiveStartTime = DateTime.Now;
        private long m_timePassedSinceStarting;
        /// <summary>
        /// Starts at the collection size and is decremented for each camera found undetected,
        /// whether during the initial count or through a later discovery event.
        /// </summary>
        private int m_camerasToArchiveCount;
        /// <summary>
        /// Number of pending segments seen to finish: removed while still pending, or whose pending
        /// flag turned off.
        /// </summary>
        private int m_totalVideoSegmentsCopied;
        /// <summary>
        /// Pending segments to archive: the initial count plus later additions, minus the pending
        /// segments of cameras that drop out.
        /// </summary>
        private int m_totalVideoSegmentCount;
        /// <summary>
        /// Copies seen since the last time estimate; FormatTimeRemainingString resets it to zero,
        /// and while it stays zero the previous estimate is shown again.
        /// </summary>
        private int m_filesCopiedPerSecond;
        /// <summary>
        /// Last estimate text, reused on ticks with no new copies; empty means no estimate has been
        /// made yet.
        /// </summary>
        private String m_timeRemaining = "";

        /// <summary>
        /// Only stores the cameras and their count; counting and event subscription wait until the
        /// form loads.
        /// </summary>
        public FirmwareUpdateArchiveVideoProgressForm(CCameraCollection camerasToArchiveVideoFrom)
        {
            InitializeComponent();

            Text = Properties.Resources.NTFSFirmwareUpdateDialog_Title;

            m_cameras = camerasToArchiveVideoFrom;
            m_camerasToArchiveCount = camerasToArchiveVideoFrom.Count;
        }

        private void FormCloseButton_Click(object sender, EventArgs e)
        {
            // Asks for confirmation; answering No leaves the copy running.
            DialogResult cancelFirmwareUpdateResult = MessageBox.Show(Properties.Resources.NTFSFirmwareUpdateDialog_Cancel,
                                                                        Properties.Resources.NTFSFirmwareUpdateDialog_CameraFirmwareUpdate,
                                                                        MessageBoxButtons.YesNo,
                                                                        MessageBoxIcon.Warning);
            if (cancelFirmwareUpdateResult == DialogResult.Yes)
            {
                // Set before CleanUpAndExit so the form closes with Cancel, whereas the
                // cancel-copy button closes with OK.
                DialogResult = DialogResult.Cancel;
                CleanUpAndExit();
            }
        }

        /// <summary>
        /// The timer starts right after the count thread, but its ticks skip all work until that
        /// thread sets m_hasRecordingCountThreadFinished.
        /// </summary>
        private void FirmwareUpdateArchiveVideoProgress_Load(object sender, EventArgs e)
        {
            CopyTimeRemainingLabel.Text = Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_CalculatingTimeRemaining;
            StartRecordingCountThread();
            CheckCopyProgressTimer.Start();
        }

        private void StartRecordingCountThread()
        {
            // Background thread, so it will not keep the process alive; it is started while
            // holding the shared thread-creation lock.
            Thread getRecordingCountThread = new Thread(GetTotalRecordingCountThread);
            getRecordingCountThread.SetApartmentState(ApartmentState.MTA);
            getRecordingCountThread.IsBackground = true;
            getRecordingCountThread.Name = "GetTotalRecordingCountThread";
            lock (G.Lock_ThreadCreation)
            {
                getRecordingCountThread.Start();
            }
        }

        /// <summary>
        /// Runs GetCameraPendingDownloadCountThread for one departing camera, passing the camera as
        /// the thread's start argument.
        /// </summary>
        private void CameraPendingDownloadCountThread(CCamera camera)
        {
            Thread getCameraPendingDownloadCountThread = new Thread(GetCameraPendingDownloadCountThread);
            getCameraPendingDownloadCountThread.SetApartmentState(ApartmentState.MTA);
            getCameraPendingDownloadCountThread.IsBackground = true;
            getCameraPendingDownloadCountThread.Name = "GetCameraPendingDownloadCountThread";
            lock (G.Lock_ThreadCreation)
            {
                getCameraPendingDownloadCountThread.Start(camera);
            }
        }


        /// <summary>
        /// Holds m_lock for the whole pass, so event handlers that also take m_lock block until the
        /// initial total is set.
        /// </summary>
        private void GetTotalRecordingCountThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            List<VideoSegment> cameraVideoSegmentList;
            CCameraCollection copyOfCamerasToArchive;
            Int32 recordingIndex;

            lock (m_lock)
            {
                // Iterates a copy because undetected cameras are removed from m_cameras inside the
                // loop.
                copyOfCamerasToArchive = new CCameraCollection(m_cameras);

                foreach (CCamera camera in copyOfCamerasToArchive)
                {
                    if(camera.IsDetected )
                    {
                        // Discovery, removal and pending-changed events are subscribed before this
                        // camera's pending segments are counted; the added events are subscribed
                        // only after that count.
                        camera.OnCameraDiscoveryStatusChanged += NTFS_FirmwareUpdate_OnCameraDiscoveryStatusChanged;
                        camera.VideoSegments.VideoSegmentRemoved += NTFS_FirmwareUpdate_VideoSegmentRemoved;
                        camera.VideoSegments.VideoSegmentsRemoved += NTFS_FirmwareUpdate_VideoSegmentsRemoved;
                        camera.VideoSegments.VideoSegmentPendingDownloadChanged += NTFS_FirmwareUpdate_VideoSegmentPendingDownloadChanged;

                        cameraVideoSegmentList = camera.VideoSegments.FindInDateRange(DateTime.MinValue, DateTime.MaxValue, true);

                        // Counts only segments still marked PendingDownload; for example 3 pending
                        // out of 5 found segments adds 3 to the total.
                        for (recordingIndex = 0; recordingIndex < cameraVideoSegmentList.Count; recordingIndex++)
                        {
                            if (cameraVideoSegmentList[recordingIndex].PendingDownload)
                            {
                                m_totalVideoSegmentCount++;
                            }
                        }

                        camera.VideoSegments.VideoSegmentAdded += NTFS_FirmwareUpdate_VideoSegmentAdded;
                        camera.VideoSegments.VideoSegmentsAdded += NTFS_FirmwareUpdate_VideoSegmentsAdded;
                        G.WerksEventLog.Write(LogLevel.INFO, String.Format(CultureInfo.InvariantCulture,
                                                                            "GetTotalRecordingCountThread() - Camera {0} is detected and subscribed to events",
                                                                            camera.strMacAddress_Camera));
                    }
                    else
                    {
                        // An undetected camera is dropped without subscribing any events and
                        // contributes nothing to the total.
                        m_cameras.Remove(camera);
                        m_camerasToArchiveCount--;
                        G.WerksEventLog.Write(LogLevel.INFO, String.Format(CultureInfo.InvariantCulture,
                                                                            "GetTotalRecordingCountThread() - Camera {0} is no longer detected",
                                                                            camera.strMacAddress_Camera));
                    }
                }

                G.WerksEventLog.Write(LogLevel.INFO, String.Format(CultureInfo.InvariantCulture,
                                                                    "GetTotalRecordingCountThread() - In preparation to format SD card with NTFS file system, Commander is archiving {0} recordings from {1} cameras.",
                                                                    m_totalVideoSegmentCount, m_camerasToArchiveCount));

                // Set inside the lock, after the total and the camera count are final, so the
                // first real tick sees both.
                m_hasRecordingCountThreadFinished = true;
            }
        }

        /// <summary>
        /// Recounts a departing camera's pending segments and subtracts them from the total, so its
        /// remaining recordings no longer count as outstanding.
        /// </summary>
        private void GetCameraPendingDownloadCountThread(object camera)
        {
            SyriRenCultureManager.SetThreadCulture();

            List<VideoSegment> cameraVideoSegmentList;
            int segmentToArchiveCount = 0;
            int recordingIndex;
            CCamera cameraToArchive;

            lock (m_lock)
            {
                cameraToArchive = (CCamera)camera;
                cameraVideoSegmentList = cameraToArchive.VideoSegments.FindInDateRange(DateTime.MinValue, DateTime.MaxValue, true);

                for (recordingIndex = 0; recordingIndex < cameraVideoSegmentList.Count; recordingIndex++)
                {
                    if (cameraVideoSegmentList[recordingIndex].PendingDownload)
                    {
                        segmentToArchiveCount++;
                    }
                }
                m_totalVideoSegmentCount -= segmentToArchiveCount;
            }
        }

        /// <summary>
        /// Reacts only to a camera becoming undetected; becoming detected again does nothing.
        /// </summary>
        private void NTFS_FirmwareUpdate_OnCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
        {
            try
            {
                CCamera camera = (CCamera)sender;
                if (!camera.IsDetected)
                {
                    // With more cameras left, only this camera is dropped: its pending count is
                    // removed on a separate thread and its events are unsubscribed.
                    if (m_camerasToArchiveCount > 1)
                    {
                        CameraPendingDownloadCountThread(camera);
                        UnsubscribeFromCameraEvents(camera);
                        m_cameras.Remove(camera);                        
                        m_camerasToArchiveCount--;
                        G.WerksEventLog.Write(LogLevel.INFO, String.Format(CultureInfo.InvariantCulture, "NTFS_FirmwareUpdate_OnCameraDiscoveryStatusChanged() Camera {0} is no longer detected", camera.strMacAddress_Camera));
                    }
                    else
                    {
                        // When the last camera goes away there is nothing left to copy, so the
                        // dialog ends with OK.
                        PrepForSuccessfulDialogExit();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception here is logged and not rethrown into the camera event source.
                G.WerksEventLog.Write(LogLevel.ERROR, String.Format(CultureInfo.InvariantCulture,
                                        "Unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod().Name, exception));
            }
        }

        /// <summary>
        /// A new segment counts toward the total only if it arrives pending download.
        /// </summary>
        private void NTFS_FirmwareUpdate_VideoSegmentAdded(object sender, VideoSegmentEventArgs e)
        {
            lock (m_lock)
            {
                if (e.Segment.PendingDownload)
                {
                    m_totalVideoSegmentCount++;
                }
            }
        }

        private void NTFS_FirmwareUpdate_VideoSegmentsAdded(object sender, VideoSegmentsEventArgs e)
        {
            lock (m_lock)
            {
                foreach (VideoSegment segment in e.Segments)
                {
                    if (segment.PendingDownload)
                    {
                        m_totalVideoSegmentCount++;
                    }
                }
            }
        }

        /// <summary>
        /// A segment removed while still pending counts as copied and also feeds the per-estimate
        /// counter used by the time estimate.
        /// </summary>
        private void NTFS_FirmwareUpdate_VideoSegmentRemoved(object sender, VideoSegmentEventArgs e)
        {
            lock (m_lock)
            {
                if (e.Segment.PendingDownload)
                {
                    m_totalVideoSegmentsCopied++;
                    m_filesCopiedPerSecond++;
                }
            }
        }

        private void NTFS_FirmwareUpdate_VideoSegmentsRemoved(object sender, VideoSegmentsEventArgs e)
        {
            lock (m_lock)
            {   
                foreach (VideoSegment segment in e.Segments)
                {
                    if (segment.PendingDownload)
                    {
                        m_totalVideoSegmentsCopied++;
                        m_filesCopiedPerSecond++;
                    }
                }
            }
        }

        /// <summary>
        /// The flag turning on adds a segment to the total; turning off counts it as copied.
        /// </summary>
        private void NTFS_FirmwareUpdate_VideoSegmentPendingDownloadChanged(object sender, VideoSegmentEventArgs e)
        {
            lock (m_lock)
            {
                if (e.Segment.PendingDownload)
                {
                    m_totalVideoSegmentCount++;
                }
                else
                {
                    m_totalVideoSegmentsCopied++;
                    m_filesCopiedPerSecond++;
                }
            }
        }

        private void CheckCopyProgressTimer_Tick(object sender, EventArgs e)
        {
            Int32 totalVideoSegmentsCopied;
            Int32 totalVideoSegmentCount;

            // Ticks before the initial count has finished leave the labels as they are, showing
            // the calculating text set in Load.
            if (m_hasRecordingCountThreadFinished)
            {
                totalVideoSegmentsCopied = 0;
                totalVideoSegmentCount = 0;

                lock (m_lock)
                {
                    // Snapshot taken under the lock so the completion test compares copied and
                    // total from the same moment.
                    totalVideoSegmentsCopied = m_totalVideoSegmentsCopied;
                    totalVideoSegmentCount = m_totalVideoSegmentCount;
                }

                FileCopyStatusLabel.Text = FormatRecordingCopyStatusString();
                CopyTimeRemainingLabel.Text = FormatTimeRemainingString();

                // Maximum follows the total as segments are added or a camera's pending count is
                // subtracted.
                ArchiveProgressBar.Maximum = m_totalVideoSegmentCount;

                // Also true when nothing was pending: a total of 0 with 0 copied ends the dialog
                // on the first tick after counting.
                if (totalVideoSegmentsCopied >= totalVideoSegmentCount)
                {
                    PrepForSuccessfulDialogExit();
                }
                else if (m_camerasToArchiveCount <= 0)
                {
                    PrepForSuccessfulDialogExit();
                }
                else
                {
                    ArchiveProgressBar.Value = m_totalVideoSegmentsCopied;
                }
            }

        }

        /// <summary>
        /// Fills the bar to show completion and closes with OK; every successful path comes through
        /// here.
        /// </summary>
        private void PrepForSuccessfulDialogExit()
        {
            ArchiveProgressBar.Value = ArchiveProgressBar.Maximum;
            DialogResult = DialogResult.OK;
            CleanUpAndExit();
        }

        private String FormatRecordingCopyStatusString()
        {
            String fileDownloadString;
            Int32 camerasRemaining = 0;
            lock (m_lock)
            {
                camerasRemaining = m_camerasToArchiveCount;
            }
            // Picks the single-camera or multiple-camera resource; both are formatted with copied,
            // total and camera count in that order.
            if (camerasRemaining == 1)
            {    
                fileDownloadString = String.Format(CultureInfo.CurrentCulture,
                                                    Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyStatusOneCamera,
                                                    m_totalVideoSegmentsCopied, 
                                                    m_totalVideoSegmentCount, 
                                                    m_camerasToArchiveCount);
            }
            else
            {       
                fileDownloadString = String.Format(CultureInfo.CurrentCulture,
                                                    Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyStatusMultipleCameras,
                                                    m_totalVideoSegmentsCopied, 
                                                    m_totalVideoSegmentCount, 
                                                    m_camerasToArchiveCount);
            }

            return fileDownloadString;
        }

        /// <summary>
        /// Estimates time left by assuming each remaining segment takes as long as the average so
        /// far, then picks a resource by hours and minutes.
        /// </summary>
        private String FormatTimeRemainingString()
        {
            Double hour = 0;
            Double minute = 0;
            Double minutesRemaining = 0;
            Int32 segmentCopyProgress = 0;
            Int32 segmentTotal = 0;
            Int64 timePass;
            String timeRemainingStr;
            DateTime now = DateTime.Now;
            DateTime archiveStartTime;

            lock (m_lock)
            {
                segmentCopyProgress = m_totalVideoSegmentsCopied;
                segmentTotal = m_totalVideoSegmentCount;
                segmentCopyProgress = m_totalVideoSegmentsCopied;
                archiveStartTime = m_archiveStartTime;
            }
            // Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds elapsed since
            // construction.
            timePass = (now.Ticks - archiveStartTime.Ticks) / 10000000;

            // Zero means no copy was seen since the last estimate, so the cached text is returned
            // instead.
            if (m_filesCopiedPerSecond != 0)
            {
                // Seconds per copied segment times segments left gives seconds; the next line
                // turns that into hours. Example: 600 s elapsed, 100 of 400 copied: 6 s each times
                // 300 is 1800 s, which is 0.5 hours.
                minutesRemaining = ((Double)timePass / (Double)segmentCopyProgress) * ((Double)(segmentTotal - segmentCopyProgress));
                minutesRemaining = minutesRemaining / 60 / 60;

                // Whole hours, with the fractional part becoming minutes: 0.5 gives 0 hours and 30
                // minutes; 1.75 gives 1 hour and 45 minutes.
                hour = Math.Floor(minutesRemaining);
                minute = (minutesRemaining - hour) * 60;
                minute = Math.Round(minute, 2);


                if (minute > Convert.ToDouble(0))
                {
                    // Rounding to two decimals can push the minutes to 60.00, for example from a
                    // fraction of 0.99999; that case is carried into the hour and the minutes
                    // become 0.
                    if (minute >= 60)
                    {
                        hour += Math.Floor(minute / 60);
                        minute = Math.Truncate(minute % 60);
                    }
                    else
                    {
                        minute = Math.Round(minute);
                    }
                }
                else
                {
                    minute = 0;
                }

                lock (m_lock)
                {
                    m_filesCopiedPerSecond = 0;
                }

                // Chooses a resource for plural or singular hours, each combined with plural,
                // singular or no minutes.
                if (hour > 1)
                {
                    if (minute > 1)
                    {
                        timeRemainingStr = String.Format(CultureInfo.CurrentCulture, Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours_Minutes, hour, minute);
                    }
                    else if (minute == 1)
                    {
                        timeRemainingStr = String.Format(CultureInfo.CurrentCulture, Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours_Minute, hour, minute);
                    }
                    else
                    {
                        timeRemainingStr = String.Format(CultureInfo.CurrentCulture, Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours, hour);
                    }
                }
                else if (hour == 1)
                {
                    if (minute > 1)
                    {
                        timeRemainingStr = String.Format(CultureInfo.CurrentCulture, Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour_Minutes, hour, minute);
                    }
                    else if (minute == 1)
                    {
                        timeRemainingStr = String.Format(CultureInfo.CurrentCulture, Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour_Minute, hour, minute);
                    }
                    else
                    {
                        timeRemainingStr = String.Format(CultureInfo.CurrentCulture, Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour, hour);
                    }
                }
                else if (hour == 0 && minute > 1)
                {
                    timeRemainingStr = String.Format(CultureInfo.CurrentCulture, Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Minutes, minute);
                }
                else
                {
                    timeRemainingStr = String.Format(CultureInfo.CurrentCulture, Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_LessThanOneMinute);
                }
                // Cached so ticks without new copies keep showing this estimate.
                m_timeRemaining = timeRemainingStr;
                return timeRemainingStr;
            }
            else
            {
                // Only before any estimate has been made does this fall back to the calculating
                // text.
                if (m_timeRemaining == "")
                {
                    m_timeRemaining = Properties.Resources.NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_CalculatingTimeRemaining;
                }
                return m_timeRemaining;
            }
        }

        /// <summary>
        /// After confirmation this closes with OK, the same result as a finished copy, while the
        /// close button gives Cancel.
        /// </summary>
        private void FormCancelVideoCopyAndUpgradeButton_Click(object sender, EventArgs e)
        {
            DialogResult cancelFirmwareUpdateResult = MessageBox.Show(Properties.Resources.NTFSFirmwareUpdateDialog_AbortQuestion,
                                                                        Properties.Resources.NTFSFirmwareUpdateDialog_CameraFirmwareUpdate,
                                                                        MessageBoxButtons.YesNo,
                                                                        MessageBoxIcon.Warning);

            if (cancelFirmwareUpdateResult == DialogResult.Yes)
            {
                DialogResult = DialogResult.OK;
                CleanUpAndExit();
            }
        }

        /// <summary>
        /// May be called from both buttons, the timer, a discovery event and FormClosing; the flag
        /// makes the cleanup run once.
        /// </summary>
        private void CleanUpAndExit()
        {
            try
            {
                if (!m_cleanupSuccess)
                {
                    m_cleanupSuccess = true;
                    // The timer is stopped before unsubscribing so no further tick can start
                    // another exit while cleanup runs.
                    CheckCopyProgressTimer.Stop();

                    foreach (CCamera camera in m_cameras)
                    {
                        UnsubscribeFromCameraEvents(camera);
                    }

                    // Close raises FormClosing, which calls back here; the flag set above turns
                    // that nested call into a no-op.
                    Close();
                }

            }
            catch (Exception exception)
            {
                G.WerksEventLog.Write(LogLevel.ERROR, String.Format(CultureInfo.InvariantCulture,
                                        "Unexpected exception in {0}.{1}:\r\n{2}",
                                            MethodBase.GetCurrentMethod().DeclaringType,
                                            MethodBase.GetCurrentMethod().Name,
                                            exception));
            }
            finally
            {
                // Runs on every call, including the nested and repeated ones that skip the
                // cleanup.
                G.WerksEventLog.Write(LogLevel.INFO, String.Format(CultureInfo.InvariantCulture,
                                                                    "Exiting 'Copying Recordings from Cameras to Commander' dialog."));
            }
        }

        /// <summary>
        /// Removes all six handlers added in GetTotalRecordingCountThread, so the form stops
        /// updating its counters from this camera.
        /// </summary>
        private void UnsubscribeFromCameraEvents(CCamera camera)
        {
            camera.VideoSegments.VideoSegmentAdded -= NTFS_FirmwareUpdate_VideoSegmentAdded;
            camera.VideoSegments.VideoSegmentsAdded -= NTFS_FirmwareUpdate_VideoSegmentsAdded;
            camera.VideoSegments.VideoSegmentRemoved -= NTFS_FirmwareUpdate_VideoSegmentRemoved;
            camera.VideoSegments.VideoSegmentsRemoved -= NTFS_FirmwareUpdate_VideoSegmentsRemoved;
            camera.VideoSegments.VideoSegmentPendingDownloadChanged -= NTFS_FirmwareUpdate_VideoSegmentPendingDownloadChanged;
            camera.OnCameraDiscoveryStatusChanged -= NTFS_FirmwareUpdate_OnCameraDiscoveryStatusChanged;
        }

        /// <summary>
        /// Covers closing by any means other than the buttons, so the events are still
        /// unsubscribed.
        /// </summary>
        private void FirmwareUpdateArchiveVideoProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CleanUpAndExit();
        }
    }
}
