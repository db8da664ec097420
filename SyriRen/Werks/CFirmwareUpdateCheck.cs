/*
 * Scans the program folder for firmware images named like ABC_v1.2.bin, keeps them per device type
 * in a CLatestFirmwareUpdateFiles, and later asks the user whether to update cameras. Callers
 * queue cameras with AddCameraForFirmwareUpdate, and each call restarts a timer, so the prompt
 * comes only after the queue has been quiet for the whole interval. The timer fires on the main
 * form's thread. Once G.MainForm allows a special dialog and
 * HomePlugFirmwareCheck.UpdateAttemptCount is at least 1, the timer is disposed, the user is
 * asked, the update form may open, and the queue is emptied. Static flags record prompt, form and
 * update activity, block overlapping prompts and raise change events, while a pause count keeps
 * the timer stopped.
 */
using System;

using System.IO;



using System.Collections.Generic;



using System.Reflection;
using System.Threading;
using System.Timers;

using System.Windows.Forms;

using System.Globalization;

using SyriRen.Werks.Utilities;
using SyriRen.Werks.FirmwareUpdate;
using SyriRen.Werks.Properties;

using SyriRen.Logging;
namespace SyriRen.Werks
{
    public class CFirmwareUpdateCheck
    {
        #region Events
        public static event EventHandler UpdatePromptActiveChanged;
        public static event EventHandler UpdateFormActiveChanged;
        public static event EventHandler UpdateInProgressChanged;
        public static event EventHandler NTFSFirmwareUpdateFormChanged;
        #endregion


        /// <summary>
        /// Created by the first queued camera and disposed when it fires for real; null means no
        /// countdown is pending.
        /// </summary>
        protected System.Timers.Timer m_cameraUpdateTimer;
        private static bool m_bUpdatePromptActive = false;
        private static bool m_bUpdateFormActive = false;
        private static bool m_bUpdateInProgress = false;
        private static bool m_bNTFSFirmwareUpdateFormActive = false;
        /// <summary>
        /// When set, the next prompt ignores the queued cameras and rebuilds the list from every
        /// detected camera whose firmware is older than the file for its device type, except during
        /// the torture test.
        /// </summary>
        private static bool m_bAlreadyUpdatedOnce = false;

        /// <summary>
        /// Guards m_camerasToUpdate and m_cameraUpdateTimer across the adding, pausing and timer
        /// paths.
        /// </summary>
        protected object m_lockCamerasToUpdate = new object();
        protected List<CCamera> m_camerasToUpdate;
        /// <summary>
        /// Nesting count of pause requests, changed with Interlocked; the timer is only started
        /// while it is zero or below.
        /// </summary>
        protected int m_pauseCount;

        /// <summary>
        /// Indicates we are prompting the user to perform a firmware update using a dialog control.
        /// </summary>
        public static bool bUpdatePromptActive
        {
            get { return m_bUpdatePromptActive; }
            set
            {
                // Only a real change logs and raises the event, so setting the same value twice
                // fires nothing; handlers run asynchronously with a null sender.
                if (m_bUpdatePromptActive != value)
                {
                    m_bUpdatePromptActive = value;
                    G.WerksEventLog.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Changing value to {2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, value));
                    EventHelper.FireEventAsync(UpdatePromptActiveChanged, null, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Indicates we are prompting the user to perform a firmware update using a form.
        /// </summary>
        public static bool bUpdateFormActive
        {
            get { return m_bUpdateFormActive; }
            set
            {
                if (m_bUpdateFormActive != value)
                {
                    m_bUpdateFormActive = value;
                    G.WerksEventLog.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Changing value to {2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, value));
                    EventHelper.FireEventAsync(UpdateFormActiveChanged, null, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }
        /// <summary>
        /// Firmware update is in action.
        /// </summary>
        public static bool bUpdateInProgress
        {
            get { return m_bUpdateInProgress; }
            set
            {
                if (m_bUpdateInProgress != value)
                {
                    m_bUpdateInProgress = value;
                    G.WerksEventLog.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Changing value to {2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, value));
                    EventHelper.FireEventAsync(UpdateInProgressChanged, null, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        public static bool bNTFSFirmwareUpdateFormActive
        {
            get { return m_bNTFSFirmwareUpdateFormActive; }
            set
            {
                if (m_bNTFSFirmwareUpdateFormActive != value)
                {
                    m_bNTFSFirmwareUpdateFormActive = value;
                    G.WerksEventLog.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Changing value to {2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, value));
                    EventHelper.FireEventAsync(NTFSFirmwareUpdateFormChanged, null, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }
        public static bool bAlreadyUpdatedOnce
        {
            get { return m_bAlreadyUpdatedOnce; }
            // Unlike the other flags, setting this one neither compares, logs nor raises an event.
            set
            {
                m_bAlreadyUpdatedOnce = value;
            }
        }
        protected CLatestFirmwareUpdateFiles m_latestFirmwareUpdateFiles = new CLatestFirmwareUpdateFiles();


        public CFirmwareUpdateCheck()
        {
            // Scans at construction, so the per-device table is filled before any camera is
            // queued.
            SearchForLatestFirmwareFiles();
        }
        public CLatestFirmwareUpdateFiles LatestFirmwareUpdateFiles
        {
            get { return m_latestFirmwareUpdateFiles; }
        }

        public int SearchForLatestFirmwareFiles()
        {
            if (m_latestFirmwareUpdateFiles != null)
            {
                // Emptying the old collection first means any caller still holding the previous
                // LatestFirmwareUpdateFiles object sees it empty after a rescan.
                m_latestFirmwareUpdateFiles.Clear();
            }
            m_latestFirmwareUpdateFiles = FindFirmwareUpdateFiles(Application.StartupPath);
            if (m_latestFirmwareUpdateFiles != null)
            {
                return m_latestFirmwareUpdateFiles.Count;
            }
            return 0;

        }

        public void PauseFirmwareUpdateCheck(bool pause)
        {
            // The old value is read before the Interlocked call so the transition can be seen: two
            // pause(true) calls go 0 to 1 (timer stops) then 1 to 2 (nothing), and two
            // pause(false) calls go 2 to 1 (nothing) then 1 to 0 (timer restarts).
            int oldPauseCount = m_pauseCount;

            int newPauseCount = pause ?
                Interlocked.Increment(ref m_pauseCount) :
                Interlocked.Decrement(ref m_pauseCount);

            if ((oldPauseCount == 0 && newPauseCount == 1) || (oldPauseCount == 1 && newPauseCount == 0))
            {
                lock (m_lockCamerasToUpdate)
                {
                    // With no queued cameras or no timer there is nothing to hold;
                    // AddCameraForFirmwareUpdate checks the count itself before starting a timer.
                    if (m_camerasToUpdate != null && m_camerasToUpdate.Count > 0 && m_cameraUpdateTimer != null)
                    {
                        if (newPauseCount == 1)
                        {
                            m_cameraUpdateTimer.Stop();
                        }
                        else
                        {
                            m_cameraUpdateTimer.Start();
                        }
                    }
                }
            }
        }

        //  adds a camera to the list of cameras to test for firmware update
        public void AddCameraForFirmwareUpdate(CCamera camera)
        {
            // attempt to lock, but don't wait.  Just continue on if we can't lock.  Taking too
            // long to lock.
            if (Monitor.TryEnter(m_lockCamerasToUpdate, 100))
            {
                try
                {
                    // The list is created on demand and set back to null when the timer handler
                    // finishes, so null and empty both mean nothing is queued.
                    if (m_camerasToUpdate == null)
                    {
                        m_camerasToUpdate = new List<CCamera>();
                    }

                    // A camera already queued is not added twice; Contains uses the list's default
                    // equality for CCamera.
                    if (!m_camerasToUpdate.Contains(camera))
                    {
                        m_camerasToUpdate.Add(camera);
                    }

                    if (m_cameraUpdateTimer == null)
                    {
                        // The timeout is in seconds and is multiplied by 1000, because
                        // System.Timers.Timer counts milliseconds.
                        m_cameraUpdateTimer = new System.Timers.Timer(C.s32FirmwareUpdateCheckPromptTimer_Timeout_Sec * 1000);
                        m_cameraUpdateTimer.SynchronizingObject = G.MainForm; // make sure to use thread method invoking to make check for firmware
                        m_cameraUpdateTimer.Elapsed += m_cameraUpdateTimer_Elapsed;
                        if (m_pauseCount <= 0)
                        {
                            m_cameraUpdateTimer.Start();
                        }
                    }
                    else
                    {
                        // Stop then Start restarts the full interval, so every new camera pushes
                        // the prompt back; while paused the timer stays stopped.
                        m_cameraUpdateTimer.Stop();
                        if (m_pauseCount <= 0)
                        {
                            m_cameraUpdateTimer.Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the lock is still released in finally, so one failed
                    // add doesn't block later ones.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex), true);

                }
                finally
                {
                    Monitor.Exit(m_lockCamerasToUpdate);
                }
            }
        }

        void m_cameraUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // An Elapsed arriving after the timer was disposed only discards the queue and never
            // prompts.
            if (m_cameraUpdateTimer == null)
            {
                if (m_camerasToUpdate != null)
                {
                    m_camerasToUpdate.Clear();
                    m_camerasToUpdate = null;
                }
                return;
            }

            // While no special dialog may be shown, or HomePlugFirmwareCheck.UpdateAttemptCount is
            // below 1, the countdown restarts instead of prompting, so the check retries every
            // interval and keeps the queue.
            if (!G.MainForm.IsOkToShowSpecialDialog || HomePlugFirmwareCheck.UpdateAttemptCount < 1)
            {
                m_cameraUpdateTimer.Stop();
                if (m_pauseCount <= 0)
                {
                    m_cameraUpdateTimer.Start();
                }
                return;
            }

            lock (m_lockCamerasToUpdate)
            {
                // The timer is disposed before prompting so it cannot fire again while the modal
                // dialogs below are open; a later AddCameraForFirmwareUpdate creates a new one.
                if (m_cameraUpdateTimer != null)
                {
                    m_cameraUpdateTimer.Stop();
                    m_cameraUpdateTimer.Elapsed -= m_cameraUpdateTimer_Elapsed;
                    m_cameraUpdateTimer.Dispose();
                    m_cameraUpdateTimer = null;
                }

                // If the app is closing or any prompt, update form or update is already active,
                // the queued cameras are dropped rather than kept for later.
                if (G.bAppTerminating || bUpdatePromptActive || bUpdateFormActive || bUpdateInProgress)
                {
                    if (m_camerasToUpdate != null)
                    {
                        m_camerasToUpdate.Clear();
                        m_camerasToUpdate = null;
                    }
                    return;
                }

                try
                {

                    if (G.MainForm != null && !bUpdatePromptActive)
                    {
                        try
                        {
                            // Set for the whole prompt and cleared in finally, so an exception
                            // cannot leave later prompts blocked.
                            bUpdatePromptActive = true;

                            // During the torture test the queue is used as it is and
                            // bAlreadyUpdatedOnce stays set.
                            if (!G.bFirmwareUpdateTortureTest)	// don't terminate the torture test prematurely
                            {

                                if (bAlreadyUpdatedOnce)
                                {
                                    // Cleared first so the rescan happens once for each time the
                                    // flag is set.
                                    bAlreadyUpdatedOnce = false;
                                    if (m_camerasToUpdate != null)
                                    {
                                        m_camerasToUpdate.Clear();
                                        m_camerasToUpdate = null;
                                    }

                                    // Camera numbers 1 to 16 are each looked up; a camera is
                                    // queued only when detected (ready or disabled) and its
                                    // version is below the file's, e.g. 1.2 against 1.3 queues it,
                                    // 1.3 against 1.3 does not.
                                    for (sbyte s8CameraNumber = 1; s8CameraNumber <= 16; s8CameraNumber++)		// go thru list of cameras
                                    {
                                        CCamera camera = G.CameraMgr.CameraNumber2Camera(s8CameraNumber);
                                        if (camera != null)
                                        {
                                            if ((camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady) || 
                                                (camera.DiscoveryState == CCamera.DiscovState.DetectedButDisabled))
                                            {
                                                Version fwVersion = camera.GetFwVersion();
                                                // Read through G.FirmwareUpdateCheck rather than
                                                // this instance's own field.
                                                FirmwareUpdateFile updatefile = G.FirmwareUpdateCheck.LatestFirmwareUpdateFiles[camera.DeviceType];
                                                if (updatefile != null && fwVersion < updatefile.FirmwareVersion)
                                                {
                                                    string sMsg = string.Format(CultureInfo.InvariantCulture, "Double firmware update check, Cam {0}, has firmware version {1}.  Firmware version {2} is available.",
                                                        camera.s8CameraNumber, fwVersion, updatefile.FirmwareVersion);
                                                    G.MsgToEventLog(sMsg, false);
                                                    if (m_camerasToUpdate == null)
                                                    {
                                                        m_camerasToUpdate = new List<CCamera>();
                                                    }
                                                    m_camerasToUpdate.Add(camera);
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                            // Any non-null list prompts; the cameras themselves are not passed on,
                            // since FirmwareUpdateForm_All is created without them.
                            if (m_camerasToUpdate != null)		// need to update at least one
                            {
                                string sMsg = Resources.FirmwareUpdateNotify_Msg;
                                DialogResult result = G.MainForm.ShowModalMessageBox(sMsg, Resources.FirmwareUpdateNotify_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

                                if (result == DialogResult.Yes)
                                {
                                    // The form is shown modally over G.MainForm and disposed when
                                    // it closes.
                                    using (FirmwareUpdateForm_All dlg = new FirmwareUpdateForm_All())
                                    {
                                        dlg.ShowDialog(G.MainForm);
                                    }
                                }
                            }



                        }
                        catch (Exception exc)
                        {
                            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}. {2}",
                                MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, exc));
                        }
                        finally
                        {
                            bUpdatePromptActive = false;
                        }
                    }

                    // The queue is emptied on every path out of a real prompt attempt, whatever
                    // the user answered.
                    if (m_camerasToUpdate != null)
                    {
                        m_camerasToUpdate.Clear();
                        m_camerasToUpdate = null;
                    }

                }
                catch (Exception ex)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex), true);
                }
            }
        }

        /// <summary>
        /// Returns an empty collection, not null, when nothing matches; each parsed file of a known
        /// device type is handed to AddIfNewer.
        /// </summary>
        public static CLatestFirmwareUpdateFiles FindFirmwareUpdateFiles(string directory)
        {
            CLatestFirmwareUpdateFiles latestFlashFiles = new CLatestFirmwareUpdateFiles();

            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            if (dirInfo != null)
            {
                // The wildcard only narrows the list; ParseFirmwareFileName does the exact checks,
                // such as the extension being exactly .bin.
                FileInfo[] flashFileInfos = dirInfo.GetFiles("*_v*.bin");
                if (flashFileInfos != null)
                {
                    foreach (FileInfo fileInfo in flashFileInfos)
                    {
                        if (fileInfo.Exists)
                        {
                            FirmwareUpdateFile flashFile = ParseFirmwareFileName(fileInfo.FullName);
                            if (flashFile != null && flashFile.DeviceType != FirmwareDeviceType.UnknownDevice)
                            {
                                latestFlashFiles.AddIfNewer(flashFile);
                            }
                        }
                    }
                }
            }

            return latestFlashFiles;
        }

        /// <summary>
        /// Unlike FindFirmwareUpdateFiles this keeps every version for one device type, in the
        /// order GetFiles returns them, which is not sorted.
        /// </summary>
        public static List<FirmwareUpdateFile> GetAvailableUpdateFiles(string directory, FirmwareDeviceType deviceType)
        {
            List<FirmwareUpdateFile> updateFilesList = new List<FirmwareUpdateFile>();

            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            if (dirInfo != null)
            {
                FileInfo[] flashFileInfos = dirInfo.GetFiles("*_v*.bin");
                if (flashFileInfos != null)
                {
                    foreach (FileInfo fileInfo in flashFileInfos)
                    {
                        if (fileInfo.Exists)
                        {
                            FirmwareUpdateFile flashFile = ParseFirmwareFileName(fileInfo.FullName);
                            if (flashFile != null && flashFile.DeviceType == deviceType)
                            {
                                updateFilesList.Add(flashFile);
                            }
                        }
                    }
                }
            }

            return updateFilesList;
        }

        public static FirmwareUpdateFile ParseFirmwareFileName(string fullFileName)
        {
            FirmwareUpdateFile flashFile = null;

            // The extension comparison is case-sensitive, so ABC_v1.2.BIN is rejected.
            if (null == fullFileName || fullFileName.Length < 1 ||
                Path.GetExtension(fullFileName).CompareTo(".bin") != 0)
            {
                return null;
            }
            string fullFilenameNoExt = Path.GetFileNameWithoutExtension(fullFileName);

            // Example: ABC_v2.1.3_x splits into ABC, v2.1.3 and x; parts after the second are
            // ignored, and a name without an underscore yields null.
            string[] partsSplitOnUnderscore = fullFilenameNoExt.Split(new char[] { '_' });

            if (partsSplitOnUnderscore != null && partsSplitOnUnderscore.Length >= 2)
            {
                string deviceTypeStr = partsSplitOnUnderscore[0];
                FirmwareDeviceType deviceType = FirmwareDeviceTypeUtil.LookupFirmwareDeviceType(deviceTypeStr);

                if (deviceType != FirmwareDeviceType.UnknownDevice)
                {
                    string versionStr = partsSplitOnUnderscore[1];

                    // The version part must start with v or V, which is removed: v2.1.3 becomes
                    // 2.1.3, parsed as Version 2.1.3.
                    if (versionStr != null && versionStr.Length > 0 && (versionStr[0] == 'v' || versionStr[0] == 'V'))
                    {
                        versionStr = versionStr.Remove(0, 1);
                        // Version needs two to four numeric parts, so v5 or v1.x throws here and
                        // the method returns null instead of failing the scan.
                        try
                        {
                            Version fwVersion = new Version(versionStr);

                            flashFile = new FirmwareUpdateFile();
                            flashFile.DeviceType = deviceType;
                            flashFile.FirmwareVersion = fwVersion;
                            flashFile.FirmwareFileName = fullFileName;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return flashFile;
        }
    }
}
