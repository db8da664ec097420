/*
 * Migrates recorded video from old per-camera folders, each named by a 17-character hex address,
 * into the newer per-camera folders handled by the video file manager. A caller first uses
 * HasOldVideoFolders, which also records the root video directory. It then calls
 * CreateNewVideoFolders, and then ConvertOldVideoFiles, which runs conversion, orphan rebuilding
 * and cleanup in that order while the working directory points at the root. Conversion reads each
 * folder's Segments.xml or SegmentList.txt index and passes the listed F_??????.wmv files to the
 * camera's VideoSegmentsIndex. A volatile break flag, polled in every loop, stops the work and
 * writes the entries not yet handled back into the old index, while a 200 ms timer publishes file
 * progress to the progress form.
 */
namespace SyriRen.Werks.RecordedVideo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Xml;
    using System.Xml.XPath;
    using System.Timers;
    using SyriRen.Logging;
    using SyriRen.Werks;
    using SyriRen.Werks.Utilities;
    

    /// <summary>
    /// A single shared instance; the methods that take m_convertLock, which are
    /// CreateNewVideoFolders and the three conversion passes, never run at the same time on one
    /// instance.
    /// </summary>
    public class CVideoFileFormatConverter
    {
        /// <summary>
        /// Private, so GetInstance is the only way to obtain the converter.
        /// </summary>
        private CVideoFileFormatConverter(){}
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops a thread that waited on the lock from building a second instance.
        /// </summary>
        public static CVideoFileFormatConverter GetInstance()
        {
            if (m_instance == null)
            {
                lock (m_doubleCheckedLock)
                {
                    if (m_instance == null)
                    {
                        m_instance = new CVideoFileFormatConverter();
                    }
                }
            }
            return m_instance;
        }

        /// <summary>
        /// Returns true as soon as one subfolder of the root matches the prefix wildcard and also
        /// passes IsValidOldDirName. A folder such as 00-12-AB-0A-1B-2C-old is listed by the
        /// wildcard but rejected by the length check. It also stores the root in m_videoRootDir,
        /// which CreateNewVideoFolders relies on, so call this first. Any file system error is
        /// logged and reported as false.
        /// </summary>
        public bool HasOldVideoFolders()
        {
            m_videoRootDir = GetRootVideoDirectory();
            if (String.IsNullOrEmpty(m_videoRootDir))
                return false;

            try
            {
                DirectoryInfo rootDirInfo = new DirectoryInfo(m_videoRootDir);
                DirectoryInfo[] oldVideoDirInfos = rootDirInfo.GetDirectories(oldVideoDirectorySearchPattern);
                foreach (DirectoryInfo eachOldDirInfo in oldVideoDirInfos)
                {
                    if (IsValidOldDirName(eachOldDirInfo.Name))
                        return true;
                }
            }
            catch (Exception e)
            {
                string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: GetOldVideoDirNum got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                G.MsgToEventLog(strMsg, true);
            }

            return false;
        }

        // Create the none existing new video folders first, in order to:
        // Make sure the new video folders exist when first loading video files.
        // So that we can give the right CCamera information when creating CVideoFileInfo object.
        public void CreateNewVideoFolders()
        {
            // Depends on m_videoRootDir having been set by HasOldVideoFolders or
            // SetVideoRootDirectory; while it is still empty, this method does nothing.
            if (String.IsNullOrEmpty(m_videoRootDir))
                return;

            // Holding m_convertLock keeps folder creation from running alongside a conversion pass
            // started on another thread.
            lock (m_convertLock)
            {
                try
                {
                    DirectoryInfo rootDirInfo = new DirectoryInfo(m_videoRootDir);
                    DirectoryInfo[] oldVideoDirInfos = rootDirInfo.GetDirectories(oldVideoDirectorySearchPattern);
                    foreach (DirectoryInfo eachOldDirInfo in oldVideoDirInfos)
                    {
                        // Errors while handling one folder are swallowed, so the remaining folders
                        // are still processed.
                        try
                        {
                            // Clean the empty old dir first
                            if (FileSystemHelpers.IsDirectoryEmpty(eachOldDirInfo))
                            {
                                try
                                {
                                    // An empty old folder is removed and skipped. If Delete
                                    // throws, the folder falls through to the checks below.
                                    eachOldDirInfo.Delete();
                                    continue;
                                }
                                catch { }
                            }
    
                            // A new folder is made only for a valid-named old folder that holds at
                            // least one F_??????.wmv file; folders holding only other files are
                            // left to CleanOldFolders.
                            if (IsValidOldDirName(eachOldDirInfo.Name)
                                && FileSystemHelpers.AtLeastOneFileExists(eachOldDirInfo, @"F_??????.wmv", false))
                            {
                                // Raising bConvertingAllCameras here, before conversion starts,
                                // marks that an indexed conversion is pending; once the flag is
                                // true, later folders do not test for it again.
                                if (!G.bConvertingAllCameras)
                                {
                                    if (File.Exists(Path.Combine(eachOldDirInfo.FullName, @"Segments.xml"))
                                        || File.Exists(Path.Combine(eachOldDirInfo.FullName, @"SegmentList.txt")))
                                        G.bConvertingAllCameras = true;
                                }

                                // IsValidOldDirName has already ensured the prefix sits at index 0
                                // and the name is 17 characters long, so this takes the whole
                                // folder name, e.g. 00-12-AB-0A-1B-2C.
                                string strMacAddress = eachOldDirInfo.Name.Substring(eachOldDirInfo.Name.IndexOf(@"00-12-AB-", StringComparison.InvariantCultureIgnoreCase), 17);

                                CCameraCollection activeCameras = G.CameraMgr.GetCameraCollectionCopy();

                                // bConvertingActiveCameras is raised only when the address is in
                                // the copy of the active cameras and the folder also holds an old
                                // index file.
                                if (activeCameras.Contains(strMacAddress) && !G.bConvertingActiveCameras)
                                {
                                    if (File.Exists(Path.Combine(eachOldDirInfo.FullName, @"Segments.xml"))
                                        || File.Exists(Path.Combine(eachOldDirInfo.FullName, @"SegmentList.txt")))
                                        G.bConvertingActiveCameras = true;
                                }

                                // GetCameraObject searches active cameras and then deleted ones.
                                // For an address in neither, a placeholder camera built with -1
                                // and the folder name as its address yields the folder name under
                                // the root.
                                CCamera camera = GetCameraObject(strMacAddress);
                                string strCameraVideoDirPath = String.Empty;
                                if (camera != null)
                                {
                                    strCameraVideoDirPath = G.VideoFileManager.EnsureCameraVideoDirectory(camera);
                                }
                                else
                                {
                                    CCamera emptyCam = new CCamera(-1);
                                    emptyCam.strMacAddress_Camera = eachOldDirInfo.Name;
                                    strCameraVideoDirPath = Path.Combine(m_videoRootDir, VideoFileManager.GetCameraVideoFolderName(emptyCam));
                                }
                                // CreateDirectory is skipped when EnsureCameraVideoDirectory or an
                                // earlier run has already made the folder.
                                if (!Directory.Exists(strCameraVideoDirPath))
                                {
                                    Directory.CreateDirectory(strCameraVideoDirPath);
                                }
                            }
                        }
                        catch { }
                    }
                }
                catch (Exception e)
                {
                    string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: CreateNewVideoFolders got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                    G.MsgToEventLog(strMsg, true);
                }
            }
        }

        /// <summary>
        /// The passes run in a fixed order: conversion hands the indexed files to
        /// IntegrateVideoFile first, orphan rebuilding then deals with the F_ files still present,
        /// and cleanup runs last because it deletes the index files and moves everything that
        /// remains. Each pass catches and logs its own errors, so RestoreDirectory is still reached
        /// after a failed pass.
        /// </summary>
        public void ConvertOldVideoFiles()
        {
            // Refreshes m_videoRootDir, so the passes work even when HasOldVideoFolders was not
            // called first.
            SetVideoRootDirectory();
            
            ConvertOld2New();           // Convert old formation index file to new XML index file and old indexed video files to new structure
            RebuildOldOrphanClips();    // Rebuild old orphan clips after converting old indexed files to new stracture
            CleanOldFolders();          // Clean the old folders: 1. empty old folders; 2. referred-to and moved to new folders; 3. referred-to but remained in old folders

            RestoreDirectory();
        }

        /// <summary>
        /// Saves the working directory into m_currentDir before switching to the root, so
        /// RestoreDirectory can switch back. If the root is empty, nothing is saved or changed.
        /// </summary>
        private void SetVideoRootDirectory()
        {
            m_videoRootDir = GetRootVideoDirectory();
            if (String.IsNullOrEmpty(m_videoRootDir))
                return;

            try
            {
                // Save the current directory, and set the video root directory as current directory 
                m_currentDir = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(m_videoRootDir);
            }
            catch (Exception e)
            {
                string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: SetVideoRootDirectory got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                G.MsgToEventLog(strMsg, true);
            }
        }

        /// <summary>
        /// An empty m_currentDir means no directory was ever saved, so there is nothing to switch
        /// back to.
        /// </summary>
        private void RestoreDirectory()
        {
            if (String.IsNullOrEmpty(m_currentDir))
                return;

            try
            {
                Directory.SetCurrentDirectory(m_currentDir);
            }
            catch (Exception e)
            {
                string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: RestoreDirectory got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                G.MsgToEventLog(strMsg, true);
            }
        }

        // Convert old formation index file to new XML index files and old indexed video files to new stracture 
        private void ConvertOld2New()
        {
            // The totals are reset on each run. CreateNewVideoSegments adds to them for each
            // folder, and the finally block below logs them.
            overallSegments = 0;
            overallBytes = 0;
            overallCostTime = 0;

            // With no root there is nothing to convert, so the pending flags raised by
            // CreateNewVideoFolders are cleared here and do not stay set.
            if (String.IsNullOrEmpty(m_videoRootDir))
            {
                G.bConvertingAllCameras = false;
                G.bConvertingActiveCameras = false;
                return;
            }

            // A break requested before this pass returns without touching the flags.
            if (m_bBreakConversion)
                return;

            lock (m_convertLock)
            {
                try
                {
                    // The timer calls OnProgressTimedEvent every 200 ms on a thread-pool thread,
                    // and that handler reads the file counters written by CreateNewVideoSegments.
                    // The finally block stops and disposes the timer, including after the early
                    // returns taken on a break.
                    ProgressTimer = new System.Timers.Timer(200);
                    ProgressTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnProgressTimedEvent);
                    ProgressTimer.AutoReset = true;
                    ProgressTimer.Enabled = true;
                    ProgressTimer.Start();
                    
                    DirectoryInfo rootDirInfo = new DirectoryInfo(m_videoRootDir);

                    string strAssignedName = String.Empty;
                    string strMacAddress = String.Empty;
                    List<DirectoryInfo> ActivateCamOldDirInfos = new List<DirectoryInfo>();
                    List<DirectoryInfo> InactivateCamOldDirInfos = new List<DirectoryInfo>();

                    // Folders are split by whether their name is in the video file manager's
                    // active or inactive camera collections. A valid folder found in neither
                    // collection is not converted here; its files are later moved by
                    // CleanOldFolders.
                    GetCategoryCameraDirInfos(rootDirInfo, ref ActivateCamOldDirInfos, ref InactivateCamOldDirInfos);

                    strMacAddress = String.Empty;
                    strAssignedName = String.Empty;
                    // The counter starts at 0 and is pre-incremented inside the format call, so
                    // the first camera reports 1 of Count while the form receives the zero-based
                    // value 0.
                    m_cameraProgressCount = 0;
                    m_cameraProgressTotalCount = ActivateCamOldDirInfos.Count;
                    foreach (DirectoryInfo eachDirInfo in ActivateCamOldDirInfos)
                    {
                        if (m_bBreakConversion)
                            return;

                        // The camera address is the 17 characters that start at the first
                        // occurrence of the prefix in the full path.
                        strMacAddress = eachDirInfo.FullName.Substring(eachDirInfo.FullName.IndexOf(@"00-12-AB-", StringComparison.InvariantCultureIgnoreCase), 17);
                        CCamera camera = GetCameraObject(strMacAddress);
                        // The display name is the camera's assigned name or, when none is
                        // assigned, a resource-formatted name built from its camera number.
                        if (camera != null)
                        {
                            if (!String.IsNullOrEmpty(camera.strAssignedName))
                                strAssignedName = camera.strAssignedName;
                            else
                                strAssignedName = String.Format(CultureInfo.CurrentCulture, Properties.Resources.LongCameraNameFromCameraNumber, camera.s8CameraNumber);
                        }
                        m_cameraProgressString = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Converter_MigratingActiveCameras, strAssignedName, strMacAddress, ++m_cameraProgressCount, m_cameraProgressTotalCount);
                        if (G.VideoConvertProgressForm != null && G.VideoConvertProgressForm.bFormVisible)
                        {
                            G.VideoConvertProgressForm.UpdateProgress_CamInfo(m_cameraProgressString, m_cameraProgressCount - 1, m_cameraProgressTotalCount);
                        }

                        ConvertEachDir(eachDirInfo);
                    }

                    // True when there are no inactive folders or the form is not set to show all
                    // cameras. In that case the finished messages are shown now, because the
                    // inactive pass below only updates the form when it shows all cameras.
                    bool bShowProgressForInactiveCam = InactivateCamOldDirInfos.Count == 0 || G.VideoConvertProgressForm == null || !(G.VideoConvertProgressForm.bDisplayForAllCameras);
                    m_fileProgressString = String.Empty;
                    // Counts of -1 are the cleared state; OnProgressTimedEvent turns them into an
                    // empty file string.
                    m_fileProgressCount = -1;
                    m_fileProgressTotalCount = -1;
                    if (bShowProgressForInactiveCam && G.VideoConvertProgressForm != null && G.VideoConvertProgressForm.bFormVisible)
                    {
                        G.VideoConvertProgressForm.UpdateProgress_FileInfo(m_fileProgressString, m_fileProgressCount, m_fileProgressTotalCount);
                    }
                    m_cameraProgressString = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Converter_FinishedMigrating);
                    m_cameraProgressCount = -1;
                    m_cameraProgressTotalCount = -1;
                    if (bShowProgressForInactiveCam && G.VideoConvertProgressForm != null && G.VideoConvertProgressForm.bFormVisible)
                    {
                        G.VideoConvertProgressForm.UpdateProgress_CamInfo(m_cameraProgressString, m_cameraProgressCount, m_cameraProgressTotalCount);
                    }

                    // The active cameras are finished here, so from this point only the
                    // all-cameras flag can still be set.
                    G.bConvertingActiveCameras = false;

                    // With no inactive folders the whole run is complete; this return still passes
                    // through the finally block.
                    if (InactivateCamOldDirInfos.Count == 0)
                    {
                        G.bConvertingAllCameras = false;
                        return;
                    }

                    m_cameraProgressCount = 0;
                    m_cameraProgressTotalCount = InactivateCamOldDirInfos.Count;
                    foreach (DirectoryInfo eachDirInfo in InactivateCamOldDirInfos)
                    {
                        if (m_bBreakConversion)
                            return;

                        strMacAddress = eachDirInfo.FullName.Substring(eachDirInfo.FullName.IndexOf(@"00-12-AB-", StringComparison.InvariantCultureIgnoreCase), 17);
                        CCamera camera = GetCameraObject(strMacAddress);
                        if (camera != null)
                        {
                            if (!String.IsNullOrEmpty(camera.strAssignedName))
                                strAssignedName = camera.strAssignedName;
                            else
                                strAssignedName = String.Format(CultureInfo.CurrentCulture, Properties.Resources.LongCameraNameFromCameraNumber, camera.s8CameraNumber);
                        }
                        // The inactive message takes the address, this folder's position, the
                        // inactive total and the active count. It is only shown when the form
                        // displays all cameras.
                        m_cameraProgressString = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Converter_MigratingInactiveCameras, strMacAddress, ++m_cameraProgressCount, m_cameraProgressTotalCount, ActivateCamOldDirInfos.Count);
                        if (G.VideoConvertProgressForm != null && G.VideoConvertProgressForm.bDisplayForAllCameras && G.VideoConvertProgressForm.bFormVisible)
                        {
                            G.VideoConvertProgressForm.UpdateProgress_CamInfo(m_cameraProgressString, m_cameraProgressCount - 1, m_cameraProgressTotalCount);
                        }

                        ConvertEachDir(eachDirInfo);
                    }
                    m_fileProgressString = String.Empty;
                    m_fileProgressCount = -1;
                    m_fileProgressTotalCount = -1;
                    if (G.VideoConvertProgressForm != null && G.VideoConvertProgressForm.bDisplayForAllCameras && G.VideoConvertProgressForm.bFormVisible)
                    {
                        G.VideoConvertProgressForm.UpdateProgress_FileInfo(m_fileProgressString, m_fileProgressCount, m_fileProgressTotalCount);
                    }
                    m_cameraProgressString = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Converter_FinishedMigrating);
                    m_cameraProgressCount = -1;
                    m_cameraProgressTotalCount = -1;
                    if (G.VideoConvertProgressForm != null && G.VideoConvertProgressForm.bDisplayForAllCameras && G.VideoConvertProgressForm.bFormVisible)
                    {
                        G.VideoConvertProgressForm.UpdateProgress_CamInfo(m_cameraProgressString, m_cameraProgressCount, m_cameraProgressTotalCount);
                    }

                    G.bConvertingAllCameras = false;
                }
                catch (Exception e)
                {
                    string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: ConvertOld2New got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                    G.MsgToEventLog(strMsg, true);
                }
                finally
                {
                    // The timer is stopped and nulled before the summary, so no more progress
                    // callbacks arrive once conversion has ended.
                    if (ProgressTimer != null)
                    {
                        ProgressTimer.Stop();
                        ProgressTimer.Dispose();
                        ProgressTimer = null;
                    }

                    // If the imported video pushed the used space past the quota, the quota is
                    // raised to match. For example, 120 GB used against a 100 GB quota leaves a
                    // 120 GB quota.
                    if (G.VideoFileManager.TotalDiskSpaceUsed.TotalBytes > G.VideoFileManager.DiskQuotaBytes)
                        G.VideoFileManager.DiskQuotaBytes = G.VideoFileManager.TotalDiskSpaceUsed.TotalBytes;

                    // Logged only when something was converted and time elapsed. For example, 150
                    // segments and 300,000,000 bytes in 60,000 ms log as 300.00 MB, 2.5 files/s
                    // and 5.00 MB/s, since bytes/1000/ms equals MB/s when 1 MB counts as 1,000,000
                    // bytes.
                    if (overallCostTime > 0 && overallSegments > 0 && overallBytes > 0)
                    {
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Finished to convert all old video files, {0} segments, {1:F2} MB, took {2} ms, {3:F1} files/s, {4:F2} MB/s", 
                            overallSegments, (float)overallBytes/1000000, overallCostTime, (float)overallSegments*1000/overallCostTime, (float)overallBytes/1000/overallCostTime), false);
                    }
                }
            }
        }

        // Rebuild old orphan clips after converting old indexed files to new stracture
        private void RebuildOldOrphanClips()
        {
            // Resets only the totals this pass reports. overallCostTime is shared with
            // ConvertOld2New, whose summary has already been logged by the time this runs.
            overallOldOrphanClips = 0;
            overallCostTime = 0;

            if (String.IsNullOrEmpty(m_videoRootDir))
                return;

            if (m_bBreakConversion)
                return;

            lock (m_convertLock)
            {

                try
                {
                    Int64 time_diff = 0;

                    DirectoryInfo rootDirInfo = new DirectoryInfo(m_videoRootDir);

                    DirectoryInfo[] oldVideoDirInfos = rootDirInfo.GetDirectories(oldVideoDirectorySearchPattern);
                    // Scans every valid old folder, not just the categorized ones; a folder whose
                    // camera has no VideoSegmentsIndex is skipped by the null check below.
                    foreach (DirectoryInfo eachDirInfo in oldVideoDirInfos)
                    {
                        if (m_bBreakConversion)
                            return;

                        // An exception in one folder is logged, and the loop moves on to the next
                        // folder.
                        try
                        {
                            if (IsValidOldDirName(eachDirInfo.Name))
                            {
                                // m_startTime is reused as the start time of this folder.
                                m_startTime = DateTime.Now.ToFileTime();
                                if (FileSystemHelpers.AtLeastOneFileExists(eachDirInfo, @"F_??????.wmv", false))
                                {
                                    string strMacAddress = eachDirInfo.Name.Substring(eachDirInfo.Name.IndexOf(@"00-12-AB-", StringComparison.InvariantCultureIgnoreCase), 17);
                                    if (String.IsNullOrEmpty(strMacAddress))
                                        return;

                                    // GetVideoSegments only finds cameras that the video file
                                    // manager lists as having a video directory. Any other address
                                    // yields null, and the folder is left for CleanOldFolders.
                                    VideoSegmentsIndex videoSegments = GetVideoSegments(strMacAddress);
                                    if (videoSegments == null)
                                        continue;
                                    
                                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Started to rebuild old orphan clips in old video directory {0}", eachDirInfo.FullName), false);

                                    // Every F_??????.wmv file still in the folder is passed to
                                    // ReBuildOrphanFile.
                                    FileInfo[] orphanFileInfos = eachDirInfo.GetFiles(@"F_??????.wmv");
                                    int nOrphanClips = 0;
                                    foreach (FileInfo eachFileInfo in orphanFileInfos)
                                    {
                                        // On a break, the partial counts are added to the totals
                                        // and logged before returning. On that path the segment
                                        // index is not saved.
                                        if (m_bBreakConversion)
                                        {
                                            DateTime endTime = DateTime.Now;
                                            time_diff = (endTime.ToFileTime() - m_startTime)/C.s64_100NS_Per_Millisecond;
                                            overallCostTime += time_diff;
                                            overallOldOrphanClips += nOrphanClips;
                                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Rebuild old orphan clips is interrupted because user exits Werks. Already rebuilt old orphan clips in old video directory {0}, {1} clips, took {2} ms, {3:F1} files/s", 
                                                eachDirInfo.FullName, nOrphanClips, time_diff, (float)nOrphanClips*1000/time_diff), false);
                                            return;
                                        }

                                        try
                                        {
                                            // nOrphanClips counts each file for which
                                            // ReBuildOrphanFile returned without throwing, whether
                                            // the file was integrated or deleted.
                                            ReBuildOrphanFile(eachFileInfo, videoSegments);
                                            nOrphanClips++;
                                        }
                                        catch { }
                                    }

                                    // Saving once per folder writes out every integration made in
                                    // the loop above.
                                    videoSegments.Save(null);
                                    
                                    DateTime endTime1 = DateTime.Now;                           
                                    time_diff = (endTime1.ToFileTime() - m_startTime)/C.s64_100NS_Per_Millisecond;
                                    overallCostTime += time_diff;
                                    overallOldOrphanClips += nOrphanClips;
                                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Succeeded to rebuild old orphan clips in old video directory {0}, {1} clips, took {2} ms, {3:F1} files/s", 
                                        eachDirInfo.FullName, nOrphanClips, time_diff, (float)nOrphanClips*1000/time_diff), false);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: RebuildOldOrphanClips got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                            G.MsgToEventLog(strMsg, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: RebuildOldOrphanClips got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                    G.MsgToEventLog(strMsg, true);
                }
                finally
                {
                    // The summary is logged only when clips were handled and time elapsed. For
                    // example, 40 clips in 8,000 ms log as 5.0 files/s.
                    if (overallOldOrphanClips > 0 && overallCostTime > 0)
                    {
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Finished to rebuild all orphan clips, {0} clips, took {1} ms, {2:F1} files/s", 
                            overallOldOrphanClips, overallCostTime, (float)overallOldOrphanClips*1000/overallCostTime), false);
                    }
                }
            }
        }

        // Clean the old folders: 1. empty old folders; 2. referred-to and moved to new folders; 3. referred-to but remained in old folders
        private void CleanOldFolders()
        {
            // Like the other passes, this relies on m_videoRootDir having been set by
            // SetVideoRootDirectory.
            if (String.IsNullOrEmpty(m_videoRootDir))
                return;

            if (m_bBreakConversion)
                return;
            
            lock (m_convertLock)
            {

                try
                {
                    DirectoryInfo rootDirInfo = new DirectoryInfo(m_videoRootDir);

                    DirectoryInfo[] oldVideoDirInfos = rootDirInfo.GetDirectories(oldVideoDirectorySearchPattern);
                    foreach (DirectoryInfo eachDirInfo in oldVideoDirInfos)
                    {
                        if (m_bBreakConversion)
                            return;

                        // Each valid folder goes through four steps: index removal, bad-file
                        // removal, moving the leftovers, and deletion once empty. A break between
                        // steps leaves the folder partly cleaned for a later run.
                        if (IsValidOldDirName(eachDirInfo.Name))
                        {
                            try
                            {
                                // Clean the index files if exists
                                foreach (string strIndexFilePattern in indexFilePatterns)
                                {
                                    // indexFilePatterns holds plain names rather than wildcards,
                                    // so File.Exists checks each one directly; this includes the
                                    // Tmp files written by an interrupted conversion.
                                    if (File.Exists(Path.Combine(eachDirInfo.FullName, strIndexFilePattern)))
                                    {
                                        try
                                        {
                                            FileSystemHelpers.StrongFileDelete(Path.Combine(eachDirInfo.FullName, strIndexFilePattern));
                                        }
                                        catch { }
                                    }
                                }

                                // Clean the bad files if exist
                                foreach (string strBadFilePattern in badFilePatterns)
                                {
                                    if (m_bBreakConversion)
                                        return;

                                    // The bad-file patterns are wildcards expanded by GetFiles. A
                                    // delete that fails is ignored, and that file is then moved
                                    // along with the rest below.
                                    FileInfo[] badFileInfos = eachDirInfo.GetFiles(strBadFilePattern);
                                    foreach (FileInfo badFileInfo in badFileInfos)
                                    {
                                        if (m_bBreakConversion)
                                            return;

                                        try
                                        {
                                            if (m_bBreakConversion)
                                                return;

                                            FileSystemHelpers.StrongFileDelete(badFileInfo.FullName);
                                        }
                                        catch { }
                                    }
                                }

                                // Move the remain files to .\Other Files
                                if (!FileSystemHelpers.IsDirectoryEmpty(eachDirInfo))
                                {
                                    // The destination is the camera's new folder, or, for an
                                    // unknown address, a folder named from a placeholder camera.
                                    // The localized Other Files subfolder name is then appended to
                                    // it.
                                    string strMacAddress = eachDirInfo.Name.Substring(eachDirInfo.Name.IndexOf(@"00-12-AB-", StringComparison.InvariantCultureIgnoreCase), 17);
                                    CCamera camera = GetCameraObject(strMacAddress);
                                    string strOtherDirFullPath = String.Empty;
                                    if (camera != null)
                                    {
                                        strOtherDirFullPath = G.VideoFileManager.EnsureCameraVideoDirectory(camera);
                                    }
                                    else
                                    {
                                        CCamera emptyCam = new CCamera(-1);
                                        emptyCam.strMacAddress_Camera = eachDirInfo.Name;
                                        strOtherDirFullPath = Path.Combine(m_videoRootDir, VideoFileManager.GetCameraVideoFolderName(emptyCam)); 
                                    }
                                    if (!Directory.Exists(strOtherDirFullPath))
                                    {
                                        Directory.CreateDirectory(strOtherDirFullPath);
                                    }

                                    strOtherDirFullPath = Path.Combine(strOtherDirFullPath, String.Format(CultureInfo.CurrentCulture, Properties.Resources.OtherFilesFolder));
                                    // bOverwrite is false, so a file whose name already exists in
                                    // Other Files is not moved over the existing one.
                                    SuperDirectoryMove(eachDirInfo.FullName, strOtherDirFullPath, false);
                                }

                                // To see if there are any files remained in the old folders
                                if (FileSystemHelpers.IsDirectoryEmpty(eachDirInfo))
                                {
                                    try
                                    {
                                        eachDirInfo.Delete();
                                    }
                                    catch { }
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch (Exception e)
                {
                    string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: CleanOldFolders got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                    G.MsgToEventLog(strMsg, true);
                }
            }
        }

        private string GetRootVideoDirectory()
        {
            // Read each time a pass starts, so the root is taken from the video file manager's
            // current value.
            return G.VideoFileManager.RootVideoDirectory;
        }

        /// <summary>
        /// Searches copies of the active camera collection and then of the deleted one. An address
        /// in both resolves to the active camera, and an address in neither yields null, which
        /// callers replace with a placeholder camera.
        /// </summary>
        private CCamera GetCameraObject(string macAddress)
        {
            CCamera camera = null;
            CCameraCollection activeCameras = G.CameraMgr.GetCameraCollectionCopy();
            CCameraCollection deletedCameras = G.CameraMgr.GetDeletedCameraCollectionCopy();
            if (activeCameras.Contains(macAddress))
                camera = activeCameras[macAddress];
            else if (deletedCameras.Contains(macAddress))
                camera = deletedCameras[macAddress];
            return camera;
        }

        // Put the camera categorized old video directories into collection container
        private void GetCategoryCameraDirInfos(DirectoryInfo rootDirInfo, ref List<DirectoryInfo> ActivateCamOldDirInfos, ref List<DirectoryInfo> InactivateCamOldDirInfos)
        {
            DirectoryInfo[] oldVideoDirInfos = rootDirInfo.GetDirectories(oldVideoDirectorySearchPattern);
            CCameraCollection ActiveCameras = G.VideoFileManager.ActiveCamerasWithVideoDirectory;
            CCameraCollection InactiveCameras = G.VideoFileManager.InactiveCamerasWithVideoDirectory;

            foreach (DirectoryInfo eachOldDirInfo in oldVideoDirInfos)
            {
                // A break stops the scan, leaving both lists holding only the folders seen so far.
                if (m_bBreakConversion) break;

                if (IsValidOldDirName(eachOldDirInfo.Name))
                {
                    // The folder name itself serves as the lookup key, because IsValidOldDirName
                    // has confirmed it has exactly the address shape.
                    string strMacAddress = eachOldDirInfo.Name;
                    if (ActiveCameras.Contains(strMacAddress))
                        ActivateCamOldDirInfos.Add(eachOldDirInfo);
                    else if (InactiveCameras.Contains(strMacAddress))
                        InactivateCamOldDirInfos.Add(eachOldDirInfo);
                }
            }
        }

        /// <summary>
        /// Unlike GetCameraObject, this looks only at cameras the video file manager lists as
        /// having a video directory, checking active ones first. Null tells the caller to skip the
        /// folder.
        /// </summary>
        private VideoSegmentsIndex GetVideoSegments(string macAddress)
        {
            CCamera camera = null;
            CCameraCollection activeCameras = G.VideoFileManager.ActiveCamerasWithVideoDirectory;
            CCameraCollection inactiveCameras = G.VideoFileManager.InactiveCamerasWithVideoDirectory;
            if (activeCameras.Contains(macAddress))
                camera = activeCameras[macAddress];
            else if (inactiveCameras.Contains(macAddress))
                camera = inactiveCameras[macAddress];
            else
                return null;

            return camera.VideoSegments;
        }

        /// <summary>
        /// Accepts exactly 17 characters: the fixed prefix, dashes at indexes 2, 5, 8, 11 and 14,
        /// and hex digits of either case everywhere else. 00-12-AB-0a-1B-2c passes,
        /// 00-12-AB-0G-1B-2C fails at index 10, and 00-12-AB-0A:1B-2C fails at index 11.
        /// </summary>
        private bool IsValidOldDirName(string oldDirName)
        {
            if (String.IsNullOrEmpty(oldDirName) || oldDirName.Length != 17)
                return false;

            if (!oldDirName.StartsWith(@"00-12-AB-", StringComparison.InvariantCultureIgnoreCase))
                return false;

            // The prefix check already covers indexes 0 to 8, and the loop checks them again under
            // the same rules.
            char[] array = oldDirName.ToCharArray();
            for (int i = 0; i < 17; i++)
            {
                if (i == 2 || i == 5 || i == 8 || i == 11 || i == 14)
                {
                    if (array[i] != '-')
                        return false;
                    continue;
                }
                if ( (array[i] < '0' || array[i] > '9') 
                    && (array[i] < 'a' || array[i] > 'f') 
                    && (array[i] < 'A' || array[i] > 'F') )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses the index format per folder: Segments.xml takes precedence over SegmentList.txt,
        /// and a folder with neither file, or with no F_ file, is not converted. Afterwards, unless
        /// a break was requested, every index file including the temporary ones is deleted, so the
        /// folder offers no index for a later conversion.
        /// </summary>
        private void ConvertEachDir(DirectoryInfo eachDirInfo)
        {
            m_startTime = DateTime.Now.ToFileTime();

            try
            {
                if (eachDirInfo.Exists)
                {
                    if (FileSystemHelpers.AtLeastOneFileExists(eachDirInfo, @"F_??????.wmv", false))
                    {
                        if (File.Exists( Path.Combine(eachDirInfo.FullName, @"Segments.xml") ))
                        {
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: ConvertEachDir started to convert old video files in old video directory {0} by old XML index file", eachDirInfo.FullName), false);
                            // Reset after the log write, so the measured duration starts at the
                            // conversion itself.
                            m_startTime = DateTime.Now.ToFileTime();
                            ConvertOldXml2New(eachDirInfo.FullName);
                        }
                        else if (File.Exists( Path.Combine(eachDirInfo.FullName, @"SegmentList.txt") ))
                        {
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: ConvertEachDir started to convert old old video files in old video directory {0} by old TXT index file", eachDirInfo.FullName), false);
                            m_startTime = DateTime.Now.ToFileTime();
                            ConvertOldTxt2New(eachDirInfo.FullName);
                        }
                    }
                    
                    // After a break the index has been rewritten to list the unconverted entries,
                    // so it is kept for the next run.
                    if (!m_bBreakConversion)
                    {
                        // Clean the index files if exists
                        foreach (string strIndexFilePattern in indexFilePatterns)
                        {
                            if (File.Exists(Path.Combine(eachDirInfo.FullName, strIndexFilePattern)))
                            {
                                try
                                {
                                    FileSystemHelpers.StrongFileDelete(Path.Combine(eachDirInfo.FullName, strIndexFilePattern));
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string strMsg = String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: ConvertEachDir got an unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e);
                G.MsgToEventLog(strMsg, true);
            }
        }

        /// <summary>
        /// Walks the sorted MediaRecording elements. Normally, each entry whose F_ file exists goes
        /// to IntegrateVideoFile with its flags decoded by COldXmlVideoSegmentFlags, and the index
        /// is saved at the end. Once a break is seen, that entry and every later one is written to
        /// TmpSegments.xml instead. That file then replaces Segments.xml, leaving an index of the
        /// entries not yet integrated.
        /// </summary>
        private void CreateNewVideoSegments(string dirFullName, XPathNodeIterator xIter)
        {
            int nConvertedSegments = 0;
            long nConvertedSize = 0;
            XmlTextWriter writer = null;
         
            string strMacAddress = dirFullName.Substring(dirFullName.IndexOf(@"00-12-AB-", StringComparison.InvariantCultureIgnoreCase), 17);
            VideoSegmentsIndex videoSegments = GetVideoSegments(strMacAddress);
            if (videoSegments == null)
                return;

            // These counters are shared with the timer callback. The total is the element count,
            // and the count is incremented before the file existence check, so a missing file
            // still advances progress.
            m_fileProgressCount = 0;
            m_fileProgressTotalCount = xIter.Count;

            while (xIter.MoveNext())
            {
                try
                {
                    // Get data from .\Segments.xml
                    string flags = xIter.Current.GetAttribute(@"flags", String.Empty);
                    string number = xIter.Current.GetAttribute(@"number", String.Empty);
                    string start = xIter.Current.GetAttribute(@"start", String.Empty);
                    string duration = xIter.Current.GetAttribute(@"duration", String.Empty);
                    string amountOfMotion = xIter.Current.GetAttribute(@"amountOfMotion", String.Empty);
                    string size = xIter.Current.GetAttribute(@"size", String.Empty);

                    // A missing or empty attribute defaults to 0. A malformed value makes
                    // XmlConvert throw, and the empty catch below drops that element.
                    uint u32flags = 0;
                    if (!String.IsNullOrEmpty(flags))
                        u32flags = XmlConvert.ToUInt32(flags);
                    Int64 s64number = 0;
                    if (!String.IsNullOrEmpty(number))
                        s64number = XmlConvert.ToInt64(number);
                    
                    Int64 s64start = 0;
                    if (!String.IsNullOrEmpty(start))
                        s64start = XmlConvert.ToInt64(start);
                    Int64 s64duration = 0;
                    if (!String.IsNullOrEmpty(duration))
                        s64duration = XmlConvert.ToInt64(duration);
                    Int64 s64amountOfMotion = 0;
                    if (!String.IsNullOrEmpty(amountOfMotion))
                        s64amountOfMotion = XmlConvert.ToInt64(amountOfMotion);

                    Int64 s64size = 0;
                    if (!String.IsNullOrEmpty(size))
                        s64size = XmlConvert.ToInt64(size);

                    COldXmlVideoSegmentFlags metaFlags = new COldXmlVideoSegmentFlags(u32flags);

                    // The break check comes after parsing, so the entry read in this iteration is
                    // the first one kept in the rewritten index.
                    if (m_bBreakConversion)
                    {
                        // bNeedWaitRefreshOldIndexFile is set on the first interrupted element, so
                        // the partial totals are added and logged only once.
                        if (!G.bNeedWaitRefreshOldIndexFile)
                        {
                            G.bNeedWaitRefreshOldIndexFile = true;

                            DateTime endTime = DateTime.Now;
                            Int64 time_diff = (endTime.ToFileTime() - m_startTime)/C.s64_100NS_Per_Millisecond;
                            overallCostTime += time_diff;
                            overallBytes += nConvertedSize;
                            overallSegments += nConvertedSegments;
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Conversion is interrupted because user exits Werks. Already converted old video directory {0}, {1} segments, {2:F2} MB, took {3} ms, {4:F1} files/s, {5:F2} MB/s", 
                                dirFullName, nConvertedSegments, (float)nConvertedSize/1000000, time_diff, (float)nConvertedSegments*1000/time_diff, (float)nConvertedSize/1000/time_diff), false);
                        }

                        // The writer is created on the first kept entry. It uses the same root
                        // element name and namespace that ConvertOldXml2New queries, so a later
                        // run can read the rewritten file.
                        if (writer == null)
                        {
                            writer = new XmlTextWriter(Path.Combine(dirFullName, @"TmpSegments.xml"), System.Text.Encoding.UTF8);
                            writer.Namespaces = true;
                            writer.Formatting = Formatting.Indented;
                            writer.IndentChar = '\t';
                            writer.Indentation = 1;
                            writer.QuoteChar = '\"';
                            writer.WriteStartDocument();
                            writer.WriteStartElement(@"MediaRecordingIndex", @"urn:calbelia-com:calbelia-alert:media:recording:index");
                        }

                        writer.WriteStartElement(@"MediaRecording", @"urn:calbelia-com:calbelia-alert:media:recording:index");
                        // All six attributes are written back from the parsed values, so any
                        // attribute that was missing becomes an explicit 0.
                        writer.WriteAttributeString(@"flags", XmlConvert.ToString(u32flags));
                        writer.WriteAttributeString(@"number", XmlConvert.ToString(s64number));
                        writer.WriteAttributeString(@"start", XmlConvert.ToString(s64start));
                        writer.WriteAttributeString(@"duration", XmlConvert.ToString(s64duration));
                        writer.WriteAttributeString(@"amountOfMotion", XmlConvert.ToString(s64amountOfMotion));
                        writer.WriteAttributeString(@"size", XmlConvert.ToString(s64size));
                        writer.WriteEndElement();
                    }
                    else
                    {
                        m_fileProgressCount++;
                        // File names use six-digit zero padding: number 42 gives F_000042.wmv.
                        string strOldIndexedVideoFilePath = Path.Combine(dirFullName, String.Format(CultureInfo.InvariantCulture, "F_{0:D6}.wmv", s64number));
                        if (!File.Exists(strOldIndexedVideoFilePath))
                            continue;

                        string strWarning = String.Empty;
                        videoSegments.IntegrateVideoFile(strOldIndexedVideoFilePath, VideoSegment.VideoSegmentType.WMV,
                            s64start, s64duration, s64amountOfMotion, s64size, metaFlags.bProtected, metaFlags.bTriggeredEmailAlert,
                            metaFlags.bHasThumbnail, true, false, out strWarning);

                        // Only entries that reach this point count toward the converted totals; a
                        // throw from IntegrateVideoFile skips the increments.
                        nConvertedSegments++;
                        nConvertedSize += s64size;
                    }
                }
                catch { }
            }

            // Closing writes the end of the root element and of the document before File.Replace
            // swaps TmpSegments.xml in for Segments.xml. If no element was kept, the temporary
            // file does not exist, Replace throws, the exception is swallowed, and Segments.xml
            // stays as it was.
            if (m_bBreakConversion)
            {
                try
                {
                    if (writer != null)
                    {
                        writer.WriteFullEndElement();
                        writer.WriteEndDocument();
                        writer.Flush();
                        writer.Close();
                        writer = null;
                    }
                    File.Replace(Path.Combine(dirFullName, @"TmpSegments.xml"), Path.Combine(dirFullName, @"Segments.xml"), null);
                }
                catch { }

                // The handle is signalled on every interrupted return, even when the rewrite
                // failed, so waiters on it are released.
                G.WaitRefreshOldIndexFileHandle.Set();
                return;
            }

            
            // Reached only when no break occurred; the integrated segments are saved once for the
            // whole folder.
            videoSegments.Save(null);
            DateTime endTime1 = DateTime.Now;
            // ToFileTime counts 100-nanosecond ticks, and the difference divided by the constant
            // is what the log reports as ms.
            Int64 time_diff1 = (endTime1.ToFileTime() - m_startTime)/C.s64_100NS_Per_Millisecond;
            overallCostTime += time_diff1;
            overallBytes += nConvertedSize;
            overallSegments += nConvertedSegments;
            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Succeeded to convert old video directory {0}, {1} segments, {2:F2} MB, took {3} ms, {4:F1} files/s, {5:F2} MB/s", 
                dirFullName, nConvertedSegments, (float)nConvertedSize/1000000, time_diff1, (float)nConvertedSegments*1000/time_diff1, (float)nConvertedSize/1000/time_diff1), false);
        }
        
        /// <summary>
        /// Follows the same flow as the XML overload, but over a SortedList keyed by start time, so
        /// entries are processed in ascending numeric start order. On a break, the remaining
        /// entries are written as text lines to TmpSegmentList.txt, which then replaces
        /// SegmentList.txt. The motion amount passed to IntegrateVideoFile is 0, and only the
        /// protected bit is carried over.
        /// </summary>
        private void CreateNewVideoSegments(string dirFullName, SortedList oldTxtSegmentSortedList)
        {
            int nConvertedSegments = 0;
            long nConvertedSize = 0;
            StreamWriter writer = null;

            string strMacAddress = dirFullName.Substring(dirFullName.IndexOf(@"00-12-AB-", StringComparison.InvariantCultureIgnoreCase), 17);
            VideoSegmentsIndex videoSegments = GetVideoSegments(strMacAddress);
            if (videoSegments == null)
                return;

            m_fileProgressCount = 0;
            m_fileProgressTotalCount = oldTxtSegmentSortedList.Count;
            for (int nSegment = 0; nSegment < oldTxtSegmentSortedList.Count; nSegment++)
            {
                // Here the break check comes before the entry is read, so the entry at nSegment
                // and every later one go into the rewritten list.
                if (m_bBreakConversion)
                {
                    if (!G.bNeedWaitRefreshOldIndexFile)
                    {
                        G.bNeedWaitRefreshOldIndexFile = true;

                        DateTime endTime = DateTime.Now;
                        Int64 time_diff = (endTime.ToFileTime() - m_startTime)/C.s64_100NS_Per_Millisecond;
                        overallCostTime += time_diff;
                        overallBytes += nConvertedSize;
                        overallSegments += nConvertedSegments;
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Conversion is interrupted because user exits Werks. Already converted old video directory {0}, {1} segments, {2:F2} MB, took {3} ms, {4:F1} files/s, {5:F2} MB/s", 
                            dirFullName, nConvertedSegments, (float)nConvertedSize/1000000, time_diff, (float)nConvertedSegments*1000/time_diff, (float)nConvertedSize/1000/time_diff), false);
                    }

                    if (writer == null)
                    {
                        // StreamWriter with only a path writes UTF-8 and creates or overwrites the
                        // file.
                        writer = new StreamWriter(Path.Combine(dirFullName, @"TmpSegmentList.txt"));
                    }

                    OldTxtSegmentParams segment = new OldTxtSegmentParams();
                    // GetByIndex returns the entries in ascending key order, which is ascending
                    // start time.
                    segment = (OldTxtSegmentParams)oldTxtSegmentSortedList.GetByIndex(nSegment);

                    string strbProtected = "False";
                    if (segment.bProtected)
                        strbProtected = "True";

                    // Lines keep the reader's field order of number, start, duration, size and
                    // protected, e.g. 42, 1000, 300, 5000, True. ConvertOldTxt2New lower-cases the
                    // last field before parsing it.
                    string strVideoSegmentInfo = String.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}, {4}", segment.fileNumber, segment.startTime, segment.duration, segment.size, strbProtected);
                    try
                    {
                        writer.WriteLine(strVideoSegmentInfo);
                    }
                    catch { }
                }
                else
                {
                    m_fileProgressCount++;
                    try
                    {
                        // The existence check below skips entries whose F_ file is gone, without
                        // counting them as converted.
                        OldTxtSegmentParams segment = (OldTxtSegmentParams)oldTxtSegmentSortedList.GetByIndex(nSegment);

                        string strOldIndexedVideoFilePath = Path.Combine(dirFullName, String.Format(CultureInfo.InvariantCulture, "F_{0:D6}.wmv", segment.fileNumber));
                        if (!File.Exists(strOldIndexedVideoFilePath))
                            continue;

                        string strWarning = String.Empty;
                        videoSegments.IntegrateVideoFile(strOldIndexedVideoFilePath, VideoSegment.VideoSegmentType.WMV,
                            segment.startTime, segment.duration, 0, segment.size, segment.bProtected, false, false, true, false, out strWarning);

                        nConvertedSegments++;
                        nConvertedSize += segment.size;
                    }
                    catch { }
                }
            }

            if (m_bBreakConversion)
            {
                try
                {
                    if (writer != null)
                    {
                        writer.Flush();
                        writer.Close();
                        writer = null;
                    }
                    // As in the XML overload, Replace throws and the exception is swallowed when
                    // no line was written, leaving SegmentList.txt unchanged.
                    File.Replace(Path.Combine(dirFullName, @"TmpSegmentList.txt"), Path.Combine(dirFullName, @"SegmentList.txt"), null);
                }
                catch { }

                G.WaitRefreshOldIndexFileHandle.Set();
                return;
            }

            videoSegments.Save(null);
            DateTime endTime1 = DateTime.Now;
            Int64 time_diff1 = (endTime1.ToFileTime() - m_startTime)/C.s64_100NS_Per_Millisecond;
            overallCostTime += time_diff1;
            overallBytes += nConvertedSize;
            overallSegments += nConvertedSegments;
            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "VideoFileFormatConverter: Succeeded to convert old video directory {0}, {1} segments, {2:F2} MB, took {3} ms, {4:F1} files/s, {5:F2} MB/s",
                dirFullName, nConvertedSegments, (float)nConvertedSize/1000000, time_diff1, (float)nConvertedSegments*1000/time_diff1, (float)nConvertedSize/1000/time_diff1), false);
        }
        
        private void ConvertOldXml2New(string dirFullName)
        {
            XPathNodeIterator navIter;
            //Load existing segment information from file (script)
            XPathDocument doc = new XPathDocument(Path.Combine(dirFullName, @"Segments.xml"));
            XPathNavigator nav = doc.CreateNavigator();

            XmlNamespaceManager nsMgr = new XmlNamespaceManager(nav.NameTable);
            nsMgr.AddNamespace("p", "urn:calbelia-com:calbelia-alert:media:recording:index");
            
            string strXPathQuery = String.Format("/p:{0}/p:{1}", @"MediaRecordingIndex", @"MediaRecording");
            XPathExpression xPathQuery = nav.Compile(strXPathQuery);
            xPathQuery.SetContext(nsMgr);
            xPathQuery.AddSort("@start", XmlSortOrder.Ascending, XmlCaseOrder.None, String.Empty, XmlDataType.Text);

            navIter = nav.Select(xPathQuery);
            
            CreateNewVideoSegments(dirFullName, navIter);
        }

        /// <summary>
        /// Parses SegmentList.txt into a SortedList keyed by start time, then closes the reader
        /// before CreateNewVideoSegments runs, because a break there replaces this same file. Empty
        /// lines and lines starting with /, \ or ; are skipped, and a line whose five fields fail
        /// to parse is dropped. A second line with a start time already used makes Add throw and is
        /// dropped as well, so the first line wins.
        /// </summary>
        private void ConvertOldTxt2New(string dirFullName)
        {
            // Fields are assigned without initializing the local, which C# allows only for a
            // struct, so each Add stores a boxed copy and reusing this local does not alter
            // entries already added.
            OldTxtSegmentParams segmentParamsRef;
            SortedList oldTxtSegmentSortedList = new SortedList();
            StreamReader sr = new StreamReader(Path.Combine(dirFullName, @"SegmentList.txt"));
            String strInfo = String.Empty;
            try
            {
                // ReadLine returns null at end of file; IsValidLineText rejects null, and the loop
                // condition then ends the loop.
                do
                {
                    strInfo = sr.ReadLine();

                    if (IsValidLineText(strInfo))
                    {
                        try
                        {
                            string[] tokens = strInfo.Split(',');
                            // XmlConvert tolerates leading and trailing whitespace, so the spaces
                            // after each comma do not break parsing.
                            segmentParamsRef.fileNumber = XmlConvert.ToInt32(tokens[0]);
                            segmentParamsRef.startTime = XmlConvert.ToInt64(tokens[1]);
                            segmentParamsRef.duration = XmlConvert.ToInt64(tokens[2]);
                            segmentParamsRef.size = XmlConvert.ToInt64(tokens[3]);
                            // Trim and ToLower turn True or FALSE into the lowercase forms that
                            // XmlConvert.ToBoolean accepts.
                            segmentParamsRef.bProtected = XmlConvert.ToBoolean(tokens[4].Trim().ToLower());
                                
                            oldTxtSegmentSortedList.Add(segmentParamsRef.startTime, segmentParamsRef);
                        }
                        catch { }
                    }
                } 
                while (strInfo != null);
                // The reader is nulled after closing, so the finally block does not close it a
                // second time.
                sr.Close();
                sr = null;
                
                CreateNewVideoSegments(dirFullName, oldTxtSegmentSortedList);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
            }
        }
        
        /// <summary>
        /// Rejects null, empty and comment lines that start with /, \ or ;. Any other line,
        /// including one of only whitespace, counts as data and is left to the parser, whose
        /// failure drops it.
        /// </summary>
        private bool IsValidLineText(string strLineText)
        {
            if (String.IsNullOrEmpty(strLineText))
                return false;

            if (strLineText[0] == '/')
                return false;
            if (strLineText[0] == '\\')
                return false;
            if (strLineText[0] == ';')
                return false;

            return true;
        }

        /// <summary>
        /// When CheckOrphanFile accepts the file, its reported start, duration, size, motion, alert
        /// and thumbnail values go to IntegrateVideoFile as an unprotected WMV segment. A rejected
        /// file is deleted with StrongFileDelete, and delete errors are ignored.
        /// </summary>
        private void ReBuildOrphanFile(FileInfo fileInfo, VideoSegmentsIndex videoSegments)
        {
            Int64 start = 0;
            Int64 size = 0;
            Int64 duration = 0;
            bool bTriggeredEmailAlert = false;
            bool bHasThumbnail = false;
            Int64 amountOfMotion = 0;

            if (CheckOrphanFile (fileInfo, out start, out size, out duration, out bTriggeredEmailAlert, out bHasThumbnail, out amountOfMotion))
            {
                string strWarning = String.Empty;
                videoSegments.IntegrateVideoFile(fileInfo.FullName, VideoSegment.VideoSegmentType.WMV,
                    start, duration, amountOfMotion, size, false, bTriggeredEmailAlert, bHasThumbnail, true, false, out strWarning);
            }
            else
            {
                try
                {
                    FileSystemHelpers.StrongFileDelete(fileInfo.FullName);
                }
                catch { }
            }
        }

        private bool CheckOrphanFile (FileInfo fileInfo, out Int64 start, out Int64 size, out Int64 duration, out bool bTriggeredEmailAlert, out bool bHasThumbnail, out Int64 amountOfMotion)
        {
            start = 0;
            size = 0;
            duration = 0;
            bTriggeredEmailAlert = false;
            bHasThumbnail = false;
            amountOfMotion = 0;

            return false;
        }

        /// <summary>
        /// Merges one directory tree into another. A missing source or identical path strings do
        /// nothing, and a missing destination is handled by a single Directory.Move of the whole
        /// tree. Otherwise, files are moved one by one, with same-named files replaced only when
        /// bOverwrite is true. Subfolders without a counterpart are moved whole, and those with one
        /// are merged recursively.
        /// </summary>
        private void SuperDirectoryMove(string rootSourceDir, string rootDestDir, bool bOverwrite)
        {
            if (!Directory.Exists(rootSourceDir))
                return;

            if (rootSourceDir == rootDestDir)
                return;

            if (!Directory.Exists(rootDestDir))
            {
                Directory.Move(rootSourceDir, rootDestDir);
                return;
            }

            DirectoryInfo sourceDirInfo = new DirectoryInfo(rootSourceDir);
            FileInfo[] fileInfos = sourceDirInfo.GetFiles();
            foreach (FileInfo fileInfo in fileInfos)
            {
                // A break returns before the final delete, leaving the source partly moved for a
                // later run.
                if (m_bBreakConversion)
                    return;

                string strFilePath = Path.Combine(rootDestDir, fileInfo.Name);
                try
                {
                    // A failed move of one file is ignored, and the loop carries on with the next
                    // file.
                    if (!File.Exists(strFilePath))
                    {
                        fileInfo.MoveTo(strFilePath);
                    }
                    else if (bOverwrite)
                    {
                        FileSystemHelpers.StrongFileDelete(strFilePath);
                        fileInfo.MoveTo(strFilePath);
                    }
                }
                catch { }
            }

            DirectoryInfo[] subDirInfos = sourceDirInfo.GetDirectories();
            foreach (DirectoryInfo subDirInfo in subDirInfos)
            {
                if (m_bBreakConversion)
                    return;

                string strSubDirPath = Path.Combine(rootDestDir, subDirInfo.Name);
                if (!Directory.Exists(strSubDirPath))
                {
                    try
                    {
                        Directory.Move(subDirInfo.FullName, strSubDirPath);
                    }
                    catch { }
                }
                else
                {
                    SuperDirectoryMove(subDirInfo.FullName, strSubDirPath, bOverwrite);
                }
            }

            // Directory.Delete with true removes the source and everything still in it, including
            // files skipped because the name already existed and bOverwrite was false.
            if (Directory.Exists(rootSourceDir))
            {
                Directory.Delete(rootSourceDir, true);
            }
        }
    
        /// <summary>
        /// Runs on a timer thread, so the thread culture is set before resource strings are
        /// formatted. The update is sent when active cameras are converting, or when the form shows
        /// all cameras and the all-cameras flag is set. Because &amp;&amp; binds tighter than ||,
        /// the form checks apply only to the second case.
        /// </summary>
        private void OnProgressTimedEvent(Object source, ElapsedEventArgs e)
        {
            SyriRenCultureManager.SetThreadCulture();

            // Negative counters are the cleared state set between passes and produce an empty file
            // string.
            if (m_fileProgressCount < 0 || m_fileProgressTotalCount < 0)
            {
                m_fileProgressString = String.Empty;
            }
            else
            {
                m_fileProgressString = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Converter_ProcessingVideoFiles, m_fileProgressCount, m_fileProgressTotalCount);
            }

            bool bDisplayForAllCameras = G.bConvertingActiveCameras || G.VideoConvertProgressForm != null && G.VideoConvertProgressForm.bDisplayForAllCameras && G.bConvertingAllCameras;
            if (bDisplayForAllCameras && G.VideoConvertProgressForm != null && G.VideoConvertProgressForm.bFormVisible)
            {
                // The form receives count - 1, e.g. file 5 of 20 is sent as 4 with a total of 20.
                G.VideoConvertProgressForm.UpdateProgress_FileInfo(m_fileProgressString, m_fileProgressCount - 1, m_fileProgressTotalCount);
            }
        }
        
        /// <summary>
        /// Read-only views of the shared progress state; counts of -1 mean there is no progress to
        /// show.
        /// </summary>
        public string CameraProgressString
        {
            get { 
                return m_cameraProgressString; }
        }

        public int CameraProgressCount
        {
            get { return m_cameraProgressCount; }
        }

        public int CameraProgressTotalCount
        {
            get { return m_cameraProgressTotalCount; }
        }

        public string FileProgressString
        {
            get { 
                return m_fileProgressString; }
        }

        public int FileProgressCount
        {
            get { return m_fileProgressCount; }
        }

        public int FileProgressTotalCount
        {
            get { return m_fileProgressTotalCount; }
        }

        /// <summary>
        /// Setting true asks every running pass to stop at its next check. The field is volatile,
        /// so loops on another thread see the change.
        /// </summary>
        public bool bBreakConversion
        {
            get { return m_bBreakConversion; }
            set { m_bBreakConversion = value; }
        }


        /// <summary>
        /// Serializes CreateNewVideoFolders and the three conversion passes on this instance.
        /// </summary>
        private object m_convertLock = new object();

        /// <summary>
        /// Start of the current folder in file-time ticks. It is set by ConvertEachDir and
        /// RebuildOldOrphanClips and read when the per-folder duration is computed.
        /// </summary>
        long m_startTime;

        private volatile bool m_bBreakConversion;
        /// <summary>
        /// Run totals for the summary log lines; ConvertOld2New and RebuildOldOrphanClips each
        /// reset the totals they report.
        /// </summary>
        int overallSegments;
        long overallBytes;
        int overallOldOrphanClips;
        long overallCostTime;

        /// <summary>
        /// Camera progress; -1 in both fields marks the finished state.
        /// </summary>
        int m_cameraProgressCount;
        int m_cameraProgressTotalCount;

        /// <summary>
        /// File progress, written by CreateNewVideoSegments and read by the timer callback.
        /// </summary>
        int m_fileProgressCount;
        int m_fileProgressTotalCount;

        /// <summary>
        /// Exists only while ConvertOld2New runs; it is nulled in that method's finally block.
        /// </summary>
        System.Timers.Timer ProgressTimer;

#region VideoFileFormatConverter private variables
        private const string newVideoFilePattern       = @"WVS S* E.*";
        
        /// <summary>
        /// Wildcard used to list candidate old folders; IsValidOldDirName does the exact check.
        /// </summary>
        private const string oldVideoDirectorySearchPattern = @"00-12-AB-*";
        private const string newVideoDirectorySearchPattern = @"*(00-12-AB-*)";
        
        /// <summary>
        /// Empty until HasOldVideoFolders or SetVideoRootDirectory reads the root.
        /// </summary>
        private string m_videoRootDir             = String.Empty;
        private string m_currentDir               = String.Empty;

        /// <summary>
        /// Initial camera text, formatted from a resource when the instance is built.
        /// </summary>
        private string m_cameraProgressString     = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Converter_MigratingPreparing);
        private string m_fileProgressString       = String.Empty;

        /// <summary>
        /// Exact names deleted after conversion and during cleanup; the Tmp names are the files an
        /// interrupted conversion writes before File.Replace.
        /// </summary>
        string[] indexFilePatterns                = {@"TmpSegmentList.txt", @"TmpSegments.xml", @"SegmentList.txt", @"Segments.xml"};
        /// <summary>
        /// Wildcard patterns for files deleted before the leftovers are moved to Other Files.
        /// </summary>
        string[] badFilePatterns                  = {@"F_*.bad", @"Excerpt from *.wmv", @"F_*.wmv*.jpg", @"F_*_Excerpt.wmv", @"Live_*.jpg", @"F_*.jpg", @"Thumbs.db", @"ehthumbs.db"};

        /// <summary>
        /// Lock object for the double-checked creation in GetInstance.
        /// </summary>
        private static object m_doubleCheckedLock = new object();
        private static CVideoFileFormatConverter m_instance = null;
#endregion
    }
}
