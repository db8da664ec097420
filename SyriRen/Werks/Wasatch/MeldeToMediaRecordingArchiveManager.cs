/*
 * Keeps one background archiver per camera, keyed by the camera's MAC address string, that copies
 * recordings from the camera into the local video store. Each archiver runs up to three threads. A
 * find thread pages through the camera's recording search and records each hit as a pending
 * segment in the camera's local index, then starts a prioritize thread that queues segments from
 * that index. A download thread takes media ids from a shared linked list and transfers them one
 * at a time. The list, the enabled flag, the restart timer and the thread references are guarded
 * by m_lock, and ManualResetEvents carry the stop, enabled-changed, items-pending and
 * queue-drained signals between the threads. Camera, file-manager, firmware and system events
 * either recompute the enabled flag or schedule a delayed restart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.DormeRa;
using Microsoft.Win32;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.FirmwareUpdate;
using SyriRen.Werks.RecordedVideo;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// Static registry of per-camera archivers. Every public method takes m_camerasAccessLock, so
    /// creating, restarting, stopping and removing archivers never interleave for the same or
    /// different cameras.
    /// </summary>
    public class MeldeToMediaRecordingArchiveManager
    {
        /// <summary>
        /// Needs no setup: the registry and its lock are static readonly fields, created when the
        /// type is first used.
        /// </summary>
        public static void Initialize()
        {

        }

        /// <summary>
        /// Stops every archiver, passing C.s32_1MS_Per_Second as the join timeout for each of its
        /// threads, then empties the registry so that a later AddArchiverForCamera builds fresh
        /// archivers instead of restarting stopped ones.
        /// </summary>
        public static void Uninitialize()
        {
            lock (m_camerasAccessLock)
            {
                foreach (MeldeToMediaRecordingCameraArchiver cameraArchiver in m_cameraArchivers.Values)
                {
                    cameraArchiver.Stop(C.s32_1MS_Per_Second);
                }
                m_cameraArchivers.Clear();
            }
        }

        /// <summary>
        /// Creates and starts an archiver the first time a MAC address is seen. A second call for
        /// the same address does not create another one; it schedules a debounced restart of the
        /// existing archiver, which searches the camera again from the latest local segment. A null
        /// camera is ignored.
        /// </summary>
        public static void AddArchiverForCamera(CCamera camera)
        {
            if (camera == null)
                return;
            MeldeToMediaRecordingCameraArchiver archiver = null;
            string macAddress = camera.strMacAddress_Camera;
            lock (m_camerasAccessLock)
            {
                if (m_cameraArchivers.TryGetValue(macAddress, out archiver))
                {
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "Media Recording Archiver for {0} ({1}): Restarting archiver because of repeated call to AddArchiverForCamera.", camera.strAssignedName, camera.strMacAddress_Camera));
                    archiver.RestartAsync();
                }
                else
                {
                    // Creation, storing and Start all happen under the registry lock, so two
                    // concurrent calls for one MAC cannot each create an archiver.
                    archiver = new MeldeToMediaRecordingCameraArchiver(camera);
                    m_cameraArchivers[macAddress] = archiver;
                    archiver.Start();
                }
            }
        }

        /// <summary>
        /// Stops the camera's archiver, then removes it from the registry. Returns false for a null
        /// camera or a MAC that has no archiver, and true when an entry was removed.
        /// </summary>
        public static bool RemoveArchiverForCamera(CCamera camera)
        {
            if (camera == null)
                return false;
            lock (m_camerasAccessLock)
            {
                MeldeToMediaRecordingCameraArchiver archiver = null;
                string macAddress = camera.strMacAddress_Camera;
                if (m_cameraArchivers.TryGetValue(macAddress, out archiver))
                    archiver.Stop(C.s32_1MS_Per_Second);
                return m_cameraArchivers.Remove(macAddress);
            }
        }

        /// <summary>
        /// Forwards to every registered archiver. Each archiver counts pause and resume calls, so
        /// two Pause(true) calls need two Pause(false) calls before downloads can resume.
        /// </summary>
        public static void PauseAllArchivers(bool pause)
        {
            lock (m_camerasAccessLock)
            {
                foreach (MeldeToMediaRecordingCameraArchiver cameraArchiver in m_cameraArchivers.Values)
                {
                    cameraArchiver.Pause(pause);
                }
            }
        }

        /// <summary>
        /// Guards m_cameraArchivers and serialises the public methods above.
        /// </summary>
        private static readonly object m_camerasAccessLock = new object();
        private static readonly Dictionary<string, MeldeToMediaRecordingCameraArchiver> m_cameraArchivers = new Dictionary<string, MeldeToMediaRecordingCameraArchiver>();

        /// <summary>
        /// Per-camera worker. Start launches the download and find threads, the find thread later
        /// launches the prioritize thread, and Stop or a restart tears all of them down. Work runs
        /// only while Enabled is true; the threads block in WaitForStopOrEnabled otherwise.
        /// </summary>
        private class MeldeToMediaRecordingCameraArchiver
        {
            public MeldeToMediaRecordingCameraArchiver(CCamera camera)
            {
                m_camera = camera;
                // The wait-handle arrays are built here because field initializers cannot read
                // other instance fields. The stop event sits at index 0 in each array, so WaitAny,
                // which reports the lowest signalled index, returns 0 whenever a stop was
                // requested, even if the other event is also set.
                m_stopAndPendingEvents = new WaitHandle[] { m_stopThread, m_pendingItems };
                m_stopAndEnabledEvents = new WaitHandle[] { m_stopThread, m_enabledChanged };
                m_stopAndPendingProcessedEvents = new WaitHandle[] { m_stopThread, m_pendingItemsAllProcessed };
            }

            /// <summary>
            /// Starts the archiver. The state is set and published first. The stop event is cleared
            /// so new threads do not see the Set left by an earlier Stop. Enabled is recomputed
            /// before any thread runs. The thread starters only create a thread when the matching
            /// field is null, so calling Start while threads still exist does not duplicate them.
            /// </summary>
            public void Start()
            {
                lock (m_lock)
                {
                    m_state = State.Start;
                    Thread.MemoryBarrier();
                    m_stopThread.Reset();
                    UpdateEnabled();
                    StartDownloadThread();
                    StartFindThread();
                }
                // Local event subscriptions are added outside m_lock. Their handlers call
                // UpdateEnabled and RestartAsync, which take m_lock themselves.
                RegisterForLocalMediaRecordingEvents();
            }

            /// <summary>
            /// Tears the archiver down in a fixed order. It marks the state Stopping so IsActive
            /// turns false and new queue requests are dropped. It clears Enabled, which sets
            /// m_enabledChanged and wakes any thread blocked in WaitForStopOrEnabled. It removes
            /// the local subscriptions and sets the stop event that every wait loop checks.
            /// </summary>
            public bool Stop(int timeoutWaitMs)
            {
                m_state = State.Stopping;
                Thread.MemoryBarrier();
                Enabled = false;
                UnregisterForLocalMediaRecordingEvents();
                m_stopThread.Set();
                Thread findThread;
                Thread prioritizeThread;
                Thread downloadThread;
                // Under the lock it cancels a pending restart, drops queued ids and takes the
                // thread references, nulling the fields so a later Start creates new threads. The
                // joins happen after the lock is released, because each thread takes m_lock in its
                // final step to clear its own field.
                lock (m_lock)
                {
                    if (m_restartTimer != null)
                        m_restartTimer.Dispose();
                    m_restartTimer = null;
                    m_items.Clear();
                    findThread = m_findThread;
                    prioritizeThread = m_prioritizeThread;
                    downloadThread = m_downloadThread;
                    m_findThread = null;
                    m_prioritizeThread = null;
                    m_downloadThread = null;
                }
                // Each Join that runs overwrites success, so the value returned is the result of
                // the last thread joined. When no thread exists, true is returned.
                bool success = true;
                if (findThread != null)
                    success = findThread.Join(timeoutWaitMs);
                if (prioritizeThread != null)
                    success = prioritizeThread.Join(timeoutWaitMs);
                if (downloadThread != null)
                    success = downloadThread.Join(timeoutWaitMs);
                m_state = State.Stopped;
                Thread.MemoryBarrier();
                return success;
            }

            /// <summary>
            /// Schedules a full Stop and Start after _restartCallbackWaitMs. Setting m_restarting
            /// first makes IsActive false, and UpdateEnabled then disables the threads at once.
            /// Returns immediately while the application is terminating.
            /// </summary>
            public void RestartAsync()
            {
                if (G.bAppTerminating)
                    return;
                try
                {
                    m_restarting = true;
                    Thread.MemoryBarrier();
                    UpdateEnabled();
                    lock (m_lock)
                    {
                        // The timer fires once. A further call before it fires only pushes the
                        // deadline out again. For example, events 5 s apart at 0 s, 5 s and 10 s
                        // produce a single restart at 25 s.
                        if (m_restartTimer == null)
                        {
                            m_restartTimer = new Timer(RestartAsyncCallback, null, _restartCallbackWaitMs, Timeout.Infinite);
                        }
                        else
                        {
                            m_restartTimer.Change(_restartCallbackWaitMs, Timeout.Infinite);
                        }

                    }
                }
                catch (Exception ex)
                {
                    if (G.WerksEventLog != null)
                        G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture,
                            "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}",
                            MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                            m_camera != null ? m_camera.strAssignedName : string.Empty,
                            m_camera != null ? m_camera.strMacAddress_Camera : string.Empty,
                            ex));
                }
            }

            /// <summary>
            /// Pause adds 1 and resume subtracts 1 with an interlocked update. UpdateEnabled keeps
            /// the archiver disabled until the count returns to exactly zero.
            /// </summary>
            public void Pause(bool pause)
            {
                Interlocked.Add(ref m_pauseCount, pause ? 1 : -1);
                UpdateEnabled();
            }

            /// <summary>
            /// Timer callback that carries out the restart scheduled by RestartAsync.
            /// </summary>
            private void RestartAsyncCallback(object o)
            {
                SyriRenCultureManager.SetThreadCulture();
                if (G.bAppTerminating)
                    return;
                try
                {
                    lock (m_lock)
                    {
                        // A null timer means Stop already cancelled the restart, so nothing is
                        // restarted. The timer is disposed and cleared under the lock so that a
                        // racing RestartAsync creates a new one instead of changing a disposed
                        // one.
                        if (m_restartTimer == null)
                            return;
                        m_restartTimer.Dispose();
                        m_restartTimer = null;
                    }
                    // Stop joins each thread with a 5000 ms timeout. m_restarting is cleared
                    // before Start so that Start's call to UpdateEnabled can enable the archiver
                    // again.
                    Stop(_restartStopWaitMs);
                    m_restarting = false;
                    Thread.MemoryBarrier();
                    Start();
                }
                catch (Exception ex)
                {
                    if (G.WerksEventLog != null)
                        G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture,
                            "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}",
                            MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                            m_camera != null ? m_camera.strAssignedName : string.Empty,
                            m_camera != null ? m_camera.strMacAddress_Camera : string.Empty,
                            ex));
                }
            }

            public CCamera Camera { get { return m_camera; } }
            /// <summary>
            /// Reads and writes go through m_lock. The setter acts only on a real change: it stores
            /// the value, sets m_enabledChanged to wake the waiters, and logs after the lock is
            /// released. Setting the current value again does nothing.
            /// </summary>
            private bool Enabled
            {
                get { lock (m_lock) { return m_enabled; } }
                set
                {
                    bool enabledChanged = false;
                    lock (m_lock)
                    {
                        if (m_enabled != value)
                        {
                            m_enabled = value;
                            // m_enabledChanged is cleared only inside WaitForStopOrEnabled, so the
                            // signal stays set until a waiting thread consumes it.
                            m_enabledChanged.Set();
                            enabledChanged = true;
                        }
                    }
                    if (enabledChanged)
                        G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Enabled changed from {2} to {3} for camera {4} ({5}).", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, !value, value, m_camera.strMacAddress_Camera, m_camera.strAssignedName));
                }
            }

            /// <summary>
            /// Recomputes Enabled from all blocking conditions and logs every input when the result
            /// is false. Every event handler that can change a condition calls this method.
            /// </summary>
            private void UpdateEnabled()
            {
                // && binds tighter than ||, so an open firmware-update form disables archiving
                // only when the NTFS firmware-update form is not the active one.
                if (!m_camera.IsDetected || m_restarting || m_pauseCount != 0 ||
                    CFirmwareUpdateCheck.bUpdateInProgress || HomePlugFirmwareCheck.UpdateInProgress ||
                    CFirmwareUpdateCheck.bUpdateFormActive && (!CFirmwareUpdateCheck.bNTFSFirmwareUpdateFormActive) ||
                    !G.VideoFileManager.IsRootVideoDirectoryValid)
                {
                    G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Enabled = false. G.VideoFileManager.IsRootVideoDirectoryValid:{2} m_camera.IsDetected:{3} m_restarting:{4} m_pauseCount:{5} CFirmwareUpdateCheck.bUpdateInProgress:{6} HomePlugFirmwareCheck.UpdateInProgress:{7} CFirmwareUpdateCheck.bUpdateFormActive:{8} CFirmwareUpdateCheck.bNTFSFirmwareUpdateFormActive:{9}",
                        MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                        G.VideoFileManager.IsRootVideoDirectoryValid,
                        m_camera != null ? m_camera.IsDetected : false, m_restarting, m_pauseCount,
                        CFirmwareUpdateCheck.bUpdateInProgress, HomePlugFirmwareCheck.UpdateInProgress,
                        CFirmwareUpdateCheck.bUpdateFormActive, CFirmwareUpdateCheck.bNTFSFirmwareUpdateFormActive));
                    Enabled = false;
                }
                else
                {
                    Enabled = true;
                }
            }

            /// <summary>
            /// Number of media ids waiting in the download queue, read under the lock.
            /// </summary>
            public int ItemCount { get { lock (m_lock) { return m_items.Count; } } }

            /// <summary>
            /// False from Stop until the next Start, and for the whole of a pending restart. The
            /// queue and the transfer loop both check it.
            /// </summary>
            public bool IsActive { get { return m_state != State.Stopping && m_state != State.Stopped && !m_restarting; } }

            /// <summary>
            /// Adds a media id to the download queue. asFirstItem puts it at the head, so it is
            /// downloaded next; otherwise it goes to the tail. Requests are dropped while the
            /// archiver is not active. No duplicate check is made. Resetting the all-processed
            /// event holds the prioritize thread in its wait, and setting the pending event wakes
            /// the download thread.
            /// </summary>
            public void QueueMediaRecordingForDownload(string mediaId, bool asFirstItem)
            {
                lock (m_lock)
                {
                    if (IsActive)
                    {
                        if (asFirstItem)
                            m_items.AddFirst(mediaId);
                        else
                            m_items.AddLast(mediaId);
                        m_pendingItemsAllProcessed.Reset();
                        m_pendingItems.Set();
                    }
                }
            }

            /// <summary>
            /// Subscribes to the camera's recording-ended event. The find thread calls this after
            /// its first empty search, and the download thread unsubscribes when it exits. The flag
            /// stops a second subscription when a restart runs the find thread again before the
            /// download thread has exited.
            /// </summary>
            private void RegisterForRemoteMediaRecorderEvents()
            {
                if (m_camera != null)
                {
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "RegisterForRemoteMediaRecorderEvents: Camera {0} ({1}), registering.",
                        m_camera.strAssignedName, m_camera.strMacAddress_Camera));
                    if (!m_registeredForMediaRecorderEvents)
                    {
                        m_registeredForMediaRecorderEvents = true;
                        m_camera.MediaRecordingEndedEvent += Camera_MediaRecordingEndedEvent;
                        G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "RegisterForRemoteMediaRecorderEvents: Camera {0} ({1}), registered.",
                            m_camera.strAssignedName, m_camera.strMacAddress_Camera));
                    }
                }
            }

            private void UnregisterForRemoteMediaRecorderEvents()
            {
                if (m_camera != null)
                {
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "UnregisterForRemoteMediaRecorderEvents: Camera {0} ({1}), unregistering.",
                        m_camera.strAssignedName, m_camera.strMacAddress_Camera));
                    if (m_registeredForMediaRecorderEvents)
                    {
                        m_camera.MediaRecordingEndedEvent -= Camera_MediaRecordingEndedEvent;
                        m_registeredForMediaRecorderEvents = false;
                        G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "UnregisterForRemoteMediaRecorderEvents: Camera {0} ({1}), unregistered.",
                            m_camera.strAssignedName, m_camera.strMacAddress_Camera));
                    }
                }
            }

            /// <summary>
            /// Subscribes to index, discovery, file-manager, firmware and system events that change
            /// whether archiving can run or that need a restart. Start adds these subscriptions and
            /// Stop removes them.
            /// </summary>
            private void RegisterForLocalMediaRecordingEvents()
            {
                if (m_camera != null)
                {
                    m_camera.VideoSegments.VideoSegmentDeleted += VideoSegments_VideoSegmentDeleted;
                    m_camera.VideoSegments.VideoSegmentsDeleted += VideoSegments_VideoSegmentsDeleted;
                    m_camera.VideoSegments.VideoSegmentIsProtectedChanged += VideoSegments_VideoSegmentIsProtectedChanged;
                    m_camera.OnCameraDiscoveryStatusChanged += Camera_OnCameraDiscoveryStatusChanged;
                }
                G.VideoFileManager.EnabledChanged += VideoFileManager_EnabledChanged;
                G.VideoFileManager.RootVideoDirectoryChanged += VideoFileManager_RootVideoDirectoryChanged;
                G.VideoFileManager.IsRootVideoDirectoryValidChanged += VideoFileManager_IsRootVideoDirectoryValidChanged;
                CFirmwareUpdateCheck.UpdateFormActiveChanged += CFirmwareUpdateCheck_UpdateFormActiveChanged;
                CFirmwareUpdateCheck.UpdateInProgressChanged += CFirmwareUpdateCheck_UpdateInProgressChanged;
                CFirmwareUpdateCheck.NTFSFirmwareUpdateFormChanged += CFirmwareUpdateCheck_NTFSFirmwareUpdateFormActiveChanged;
                HomePlugFirmwareCheck.UpdateInProgressChanged += HomePlugFirmwareCheck_UpdateInProgressChanged;
                SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
                SystemEvents.TimeChanged += SystemEvents_TimeChanged;
            }

            private void UnregisterForLocalMediaRecordingEvents()
            {
                if (m_camera != null)
                {
                    m_camera.VideoSegments.VideoSegmentDeleted -= VideoSegments_VideoSegmentDeleted;
                    m_camera.VideoSegments.VideoSegmentsDeleted -= VideoSegments_VideoSegmentsDeleted;
                    m_camera.VideoSegments.VideoSegmentIsProtectedChanged -= VideoSegments_VideoSegmentIsProtectedChanged;
                    m_camera.OnCameraDiscoveryStatusChanged -= Camera_OnCameraDiscoveryStatusChanged;
                }
                G.VideoFileManager.EnabledChanged -= VideoFileManager_EnabledChanged;
                G.VideoFileManager.RootVideoDirectoryChanged -= VideoFileManager_RootVideoDirectoryChanged;
                G.VideoFileManager.IsRootVideoDirectoryValidChanged -= VideoFileManager_IsRootVideoDirectoryValidChanged;
                CFirmwareUpdateCheck.UpdateFormActiveChanged -= CFirmwareUpdateCheck_UpdateFormActiveChanged;
                CFirmwareUpdateCheck.UpdateInProgressChanged -= CFirmwareUpdateCheck_UpdateInProgressChanged;
                CFirmwareUpdateCheck.NTFSFirmwareUpdateFormChanged -= CFirmwareUpdateCheck_NTFSFirmwareUpdateFormActiveChanged;
                HomePlugFirmwareCheck.UpdateInProgressChanged -= HomePlugFirmwareCheck_UpdateInProgressChanged;
                SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
                SystemEvents.TimeChanged -= SystemEvents_TimeChanged;
            }

            /// <summary>
            /// Creates the find thread only when none exists. CompareExchange publishes the new
            /// thread only if the field is still null, so a racing caller's thread object is simply
            /// never started.
            /// </summary>
            private void StartFindThread()
            {
                if (m_findThread == null)
                {
                    Thread findThread = new Thread(FindMediaRecordingsThread) { Name = "FindMediaRecordingsThread", IsBackground = true };
                    findThread.SetApartmentState(ApartmentState.MTA);
                    if (Interlocked.CompareExchange<Thread>(ref m_findThread, findThread, null) == null)
                    {
                        m_state = State.StartFindPendingItems;
                        Thread.MemoryBarrier();
                        // Thread starts are serialised on the Lock_ThreadCreation object.
                        lock (G.Lock_ThreadCreation)
                        {
                            m_findThread.Start();
                        }
                    }
                }
            }

            /// <summary>
            /// Finds recordings on the camera that are newer than the local index and marks each as
            /// pending in the index. It pages ascending by start time, moving the lower bound past
            /// the last hit of each page. When the camera reports no more, it repeats once, starts
            /// the prioritize thread, and exits.
            /// </summary>
            private void FindMediaRecordingsThread()
            {
                SyriRenCultureManager.SetThreadCulture();
                if (m_camera == null || G.bAppTerminating)
                    return;
                // The MAC address and display name are captured first, so the outer catch can
                // still log them if the camera lookups below throw.
                string deviceUniqueId = m_camera.strMacAddress_Camera;
                string deviceName = m_camera.strCamNameNotNullOrEmpty;
                try
                {
                    IMeldeToCamera camera = m_camera.WasatchCamera;
                    IMeldeToMediaRecordingManagement mediaRecordingManagement = null;
                    IDormeRaWasatchCameraDevice clientCamera = camera as IDormeRaWasatchCameraDevice;
                    if (clientCamera != null)
                        mediaRecordingManagement = clientCamera.NvrCoreClient as IMeldeToMediaRecordingManagement;
                    // Without the media-recording management interface this thread cannot search,
                    // so it exits without starting the prioritize thread.
                    if (mediaRecordingManagement == null)
                    {
                        G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture, "Aborting FindMediaRecordingsThread: Camera {0} ({1}) does not support media recording search",
                            camera.DeviceName, camera.DeviceUniqueId));
                        return;
                    }
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "FindMediaRecordingsThread: Starting for camera {0} ({1}).",
                        camera.DeviceName, camera.DeviceUniqueId));
                    deviceUniqueId = camera.DeviceUniqueId;
                    VideoSegmentsIndex segments = m_camera.VideoSegments;
                    IMeldeToMediaRecordingSearchResultSet resultSet;
                    // Each search returns at most 100 results starting at index 0. Paging works by
                    // raising the start-time lower bound, not by moving Index.
                    Calbelia.Brarenia.MeldeTo.Interop.WelreRexMedia.CreateMeldeToMediaRecordingSearchResultSet(out resultSet);
                    resultSet.Max = 100;
                    resultSet.Index = 0;
                    IMeldeToMediaRecordingSearchFieldCollection selectFields;
                    Calbelia.Brarenia.MeldeTo.Interop.WelreRexMedia.CreateMeldeToMediaRecordingSearchFieldCollection(out selectFields);
                    selectFields.AddNewByFieldType("Id", MediaRecordingSearchFieldType.DataField);
                    selectFields.AddNewByFieldType("StartTime", MediaRecordingSearchFieldType.DataField);
                    selectFields.AddNewByFieldType("Duration", MediaRecordingSearchFieldType.DataField);
                    IMeldeToMediaRecordingSearchFieldCollection searchFilters;
                    Calbelia.Brarenia.MeldeTo.Interop.WelreRexMedia.CreateMeldeToMediaRecordingSearchFieldCollection(out searchFilters);
                    // The filter matches this device's id and start times above the lower bound,
                    // sorted ascending on start time.
                    IMeldeToMediaRecordingSearchDataField deviceIdSearchField = searchFilters.AddNewByFieldType("DeviceId", MediaRecordingSearchFieldType.EqualSearch) as IMeldeToMediaRecordingSearchDataField;
                    deviceIdSearchField.Values.Add(clientCamera.DeviceUniqueId);
                    IMeldeToMediaRecordingSearchDataRangeField startTimeSearchField = searchFilters.AddNewByFieldType("StartTime", MediaRecordingSearchFieldType.GreaterThanSearch) as IMeldeToMediaRecordingSearchDataRangeField;
                    startTimeSearchField.SortOrder = 1;
                    startTimeSearchField.SortDirection = MediaRecordingSearchSortDirection.Ascending;
                    bool firstSearchCompleted = false;
                    int failureCount = 0;
                    // A fixed default lower bound is used when the index is empty. Otherwise the
                    // bound is one second after the newest local segment's start, so recordings
                    // already known locally are not returned again.
                    var zero = new DateTime(2010, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                    var segment = segments.LatestVideoSegment;
                    if (segment != null)
                        zero = segment.StartTime.Add(TimeSpan.FromSeconds(1));
                    if (IsActive)
                    {
                        m_state = State.FindPendingItems;
                        Thread.MemoryBarrier();
                    }
                    // Waits until enabled and then another 12000 ms before the first search. It
                    // returns true if a stop was requested during either wait.
                    bool stopThread = WaitForStopOrEnabled(12000);
                    while (!stopThread)
                    {
                        int foundItemCount = -1;
                        try
                        {
                            // The bound is sent as a local-time XML date-time string and is
                            // rewritten before every search.
                            startTimeSearchField.MinInclusiveAsString =
                                           XmlConvert.ToString(zero, XmlDateTimeSerializationMode.Local);
                            IMeldeToMediaRecordingSearchResultSet
                            resultSetOut;
                            IMeldeToMediaRecordingSearchFieldCollection
                            resultSearchFields;
                            IMeldeToMediaRecordingSearchResultItemCollection
                            resultItems;
                            mediaRecordingManagement.SearchMediaRecordings(resultSet, selectFields, searchFilters, out resultSetOut,
                                out resultSearchFields, out resultItems);

                            // A successful search clears the failure count, so the back-off below
                            // starts again at one second after the next error.
                            foundItemCount = resultItems.Count;
                            failureCount = 0;
                            
                            int idIndex = -1;
                            int startTimeIndex = -1;
                            int durationIndex = -1;
                            for (int i = 0; i < foundItemCount; i++)
                            {
                                try
                                {
                                    IMeldeToMediaRecordingSearchResultItem resultItem = resultItems[i];
                                    // Column positions are looked up once, on the first item, and
                                    // reused for every later row of the page.
                                    if (idIndex < 0)
                                        idIndex = resultItems.SearchFields.FindIndexForFieldName("Id");
                                    if (startTimeIndex < 0)
                                        startTimeIndex = resultItems.SearchFields.FindIndexForFieldName("StartTime");
                                    if (durationIndex < 0)
                                        durationIndex = resultItems.SearchFields.FindIndexForFieldName("Duration");
                                    // The start time's CalendarTime is passed on as a Windows file
                                    // time, together with the duration in 100 ns units, to create
                                    // the pending index entry.
                                    IntegrateMediaRecordingPendingDownload
                                        (resultItem[idIndex], (long)resultItem.GetUtcDateTimeValueByIndex(startTimeIndex).CalendarTime,
                                         resultItem.GetDurationValueByIndex(durationIndex).ReferenceTime);
                                }
                                catch (Exception ex)
                                {
                                    G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "FindMediaRecordingsThread: Camera {0} ({1}) failed to find items: {2}.", m_camera.strAssignedName, deviceUniqueId, ex));
                                }
                            }

                            // The next lower bound is the last row's start plus
                            // TimeSpan.FromSeconds(1).Ticks, which is 10,000,000 units of 100 ns.
                            // For example, a last start at file time T gives a bound of T +
                            // 10,000,000, one second later.
                            if (foundItemCount > 0)
                            {
                                IMeldeToMediaRecordingSearchResultItem lastRecording = resultItems[foundItemCount - 1];
                                var startTime = lastRecording.GetUtcDateTimeValueByName("StartTime");
                                zero = DateTime.FromFileTime((long)startTime.CalendarTime + TimeSpan.FromSeconds(1).Ticks);
                            }
                            // Persists the index after each page, so pending entries survive a
                            // restart.
                            m_camera.VideoSegments.Save(null);
                            // Results mean another page follows after 1500 ms. The first empty
                            // page subscribes to recording-ended events and searches once more
                            // straight away, which catches recordings that ended before the
                            // subscription. A second empty page ends the loop.
                            if (foundItemCount != 0)
                            {
                                stopThread = WaitForStopOrEnabled(1500);
                            }
                            else if (firstSearchCompleted)
                            {
                                stopThread = true;
                            }
                            else
                            {
                                RegisterForRemoteMediaRecorderEvents();
                                firstSearchCompleted = true;
                                if (IsActive)
                                {
                                    m_state = State.FindPendingItemsLastTime;
                                    Thread.MemoryBarrier();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // On a search error the thread stops if the camera is no longer
                            // detected. Otherwise it waits on the stop event for min(failureCount,
                            // 20) seconds: 1 s, 2 s, 3 s and so on, up to 20 s from the twentieth
                            // failure onward.
                            G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "FindMediaRecordingsThread: Camera {0} ({1}) failed to search for media recording: {2}.", m_camera.strAssignedName, deviceUniqueId, ex));
                            try
                            {
                                failureCount++;
                                stopThread = !camera.DeviceDetected;
                                if (!stopThread)
                                    stopThread = m_stopThread.WaitOne(Math.Min(failureCount, 20) * 1000, false);
                            }
                            catch (Exception) { }
                        }
                    }
                    if (IsActive)
                    {
                        m_state = State.StartPrioritizeForDownload;
                        Thread.MemoryBarrier();
                    }
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "FindMediaRecordingsThread: Stopping for camera {0} ({1}).",
                        camera.DeviceName, camera.DeviceUniqueId));
                    // Blocks while disabled. The prioritize thread starts only if no stop was
                    // requested.
                    if (!WaitForStopOrEnabled(0))
                        StartPrioritizeThread();
                }
                catch (Exception ex)
                {
                    if (!G.bAppTerminating && G.WerksEventLog != null)
                        G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}",
                            MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                            deviceName, deviceUniqueId, ex));

                }
                // Clearing the field under the lock lets a later Start create a new find thread;
                // Stop reads and clears the same field under the same lock.
                lock (m_lock)
                {
                    m_findThread = null;
                }
            }

            /// <summary>
            /// Creates the prioritize thread only when none exists, using the same CompareExchange
            /// publication as the find thread.
            /// </summary>
            private void StartPrioritizeThread()
            {
                if (m_prioritizeThread == null)
                {
                    Thread prioritizeThread = new Thread(PrioritizeMediaRecordingArchivingThread) { Name = "PrioritizeMediaRecordingArchivingThread", IsBackground = true };
                    prioritizeThread.SetApartmentState(ApartmentState.MTA);
                    if (Interlocked.CompareExchange<Thread>(ref m_prioritizeThread, prioritizeThread, null) == null)
                    {
                        lock (G.Lock_ThreadCreation)
                        {
                            m_prioritizeThread.Start();
                        }
                    }
                }
            }

            /// <summary>
            /// Feeds the download queue from the local index in batches and waits for each batch to
            /// be drained before fetching the next one. It exits when a wait ends with nothing
            /// found, after which new recordings reach the queue only through the recording-ended
            /// event.
            /// </summary>
            private void PrioritizeMediaRecordingArchivingThread()
            {
                SyriRenCultureManager.SetThreadCulture();
                if (m_camera == null || G.bAppTerminating)
                    return;
                string deviceUniqueId = m_camera.strMacAddress_Camera;
                string deviceName = m_camera.strCamNameNotNullOrEmpty;
                try
                {
                    IMeldeToCamera camera = m_camera.WasatchCamera;
                    VideoSegmentsIndex segments = m_camera.VideoSegments;
                    int failureCount = 0;
                    // The wide bounds turn the duration, motion and length filters into no limit,
                    // and the end time, 100 years from now, into no upper time limit. Only the
                    // moving start time narrows the search.
                    long lastProcessedMediaIdFileTime = 0;
                    long endTime = DateTime.Now.AddYears(100).ToFileTime();
                    long minDuration = TimeSpan.MinValue.Ticks;
                    long maxDuration = TimeSpan.MaxValue.Ticks;
                    long minAom = TimeSpan.MinValue.Ticks;
                    long maxAom = TimeSpan.MaxValue.Ticks;
                    long minLength = long.MinValue;
                    long maxLength = long.MaxValue;
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "PrioritizeMediaRecordingArchivingThread: Starting for camera {0} ({1}).",
                        camera.DeviceName, camera.DeviceUniqueId));
                    if (IsActive)
                    {
                        m_state = State.PrioritizeForDownload;
                        Thread.MemoryBarrier();
                    }
                    // Waits until enabled, plus 1000 ms.
                    bool stopThread = WaitForStopOrEnabled(1000);
                    while (!stopThread)
                    {
                        int foundItemCount = -1;
                        try
                        {
                            List<VideoSegmentWithCamera> foundSegments = segments.Find(lastProcessedMediaIdFileTime, endTime, minDuration, maxDuration,
                                minAom, maxAom, minLength, maxLength, null, null, null, null, null, null, true);
                            foundItemCount = foundSegments.Count;
                            if (foundItemCount > 0)
                            {
                                // The next search starts one file-time unit before the start of
                                // the first returned segment.
                                lastProcessedMediaIdFileTime = foundSegments[0].Segment.StartFileTime - 1;
                                int processedCount = 0;
                                // Segments are queued from the end of the list backwards.
                                // processedCount is incremented before the test, so 21 ids are
                                // queued before the break: after the 21st, ++processedCount is 21,
                                // which is greater than 20.
                                for (int i = foundItemCount - 1; i >= 0; i--)
                                {
                                    string mediaId = segments.VideoIdFromVideoSegment(foundSegments[i].Segment);
                                    QueueMediaRecordingForDownload(mediaId, false);
                                    if (++processedCount > 20)
                                        break;
                                }
                            }
                            // Waits for a stop or for the download thread to empty the queue. The
                            // all-processed event starts out set and is reset by every accepted
                            // enqueue, so an empty batch does not block here.
                            switch (WaitHandle.WaitAny(m_stopAndPendingProcessedEvents))
                            {
                                case 0:
                                    stopThread = true;
                                    break;
                                case 1:
                                    // An empty batch followed by a drained queue ends the thread.
                                    // A non-empty batch loops to search again.
                                    if (foundItemCount == 0)
                                    {
                                        G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "{0}: No media recordings found that were pending download for camera {1} ({2}).  Stopping prioritize thread, and just depending on events to pick up new recordings.", MethodBase.GetCurrentMethod().Name, m_camera.strAssignedName, m_camera.strMacAddress_Camera));
                                        stopThread = true;
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "PrioritizeMediaRecordingArchivingThread: Camera {0} ({1}) failed to process items: {2}.", m_camera.strAssignedName, m_camera.strMacAddress_Camera, ex));
                            try
                            {
                                failureCount++;
                                stopThread = !camera.DeviceDetected;
                                if (!stopThread)
                                    stopThread = m_stopThread.WaitOne(Math.Min(failureCount, 20) * 1000, false);
                            }
                            catch (Exception) { }
                        }
                    }
                    // The state is moved only while active, so a Stopping, Stopped or restarting
                    // state is not overwritten.
                    if (IsActive)
                    {
                        m_state = State.HandlingEndedEventOnly;
                        Thread.MemoryBarrier();
                    }
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "PrioritizeMediaRecordingArchivingThread: Stopping for camera {0} ({1}).",
                        camera.DeviceName, camera.DeviceUniqueId));
                }
                catch (Exception ex)
                {
                    if (!G.bAppTerminating && G.WerksEventLog != null)
                        G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}",
                            MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                            deviceName, deviceUniqueId, ex));

                }
                lock (m_lock)
                {
                    m_prioritizeThread = null;
                }
            }

            /// <summary>
            /// Creates the download thread only when none exists, using the same CompareExchange
            /// publication as the other threads.
            /// </summary>
            private void StartDownloadThread()
            {
                if (m_downloadThread == null)
                {
                    Thread downloadThread = new Thread(DownloadMediaRecordingsThread) { Name = "DownloadMediaRecordingsThread", IsBackground = true };
                    downloadThread.SetApartmentState(ApartmentState.MTA);
                    if (Interlocked.CompareExchange<Thread>(ref m_downloadThread, downloadThread, null) == null)
                    {
                        lock (G.Lock_ThreadCreation)
                        {
                            m_downloadThread.Start();
                        }
                    }
                }
            }

            /// <summary>
            /// Single consumer of m_items. It waits for the pending event, then for Enabled, then a
            /// pacing delay, and then transfers one id. This repeats until stopped, so at most one
            /// transfer runs per archiver.
            /// </summary>
            private void DownloadMediaRecordingsThread()
            {
                SyriRenCultureManager.SetThreadCulture();
                if (m_camera == null || G.bAppTerminating)
                    return;
                string deviceUniqueId = m_camera.strMacAddress_Camera;
                string deviceName = m_camera.strCamNameNotNullOrEmpty;
                // The pacing delay is 5000 ms between downloads, and 100 ms while the NTFS
                // firmware-update form is active.
                const int timeoutWaitMs = _restartStopWaitMs;
                const int waitAfterWrittenWaitMs = 100;
                try
                {
                    IMeldeToCamera camera = m_camera.WasatchCamera;
                    IMeldeToMediaRecordingManagement mediaRecordingManagement = null;
                    IDormeRaWasatchCameraDevice clientCamera = camera as IDormeRaWasatchCameraDevice;
                    if (clientCamera != null)
                        mediaRecordingManagement = clientCamera.NvrCoreClient as IMeldeToMediaRecordingManagement;
                    if (mediaRecordingManagement == null)
                    {
                        G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture, "Aborting DownloadMediaRecordingsThread: Camera {0} ({1}) does not support media recording search",
                            camera.DeviceName, camera.DeviceUniqueId));
                        return;
                    }
                    deviceUniqueId = camera.DeviceUniqueId;
                    deviceName = camera.DeviceName;
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "DownloadMediaRecordingsThread: Starting for camera {0} ({1}).",
                        deviceName, deviceUniqueId));
                    // A zero wait still blocks while disabled, so a Stop issued before the thread
                    // is enabled ends it here.
                    bool stopThread = WaitForStopOrEnabled(0);
                    while (!stopThread)
                    {
                        // Index 0 is the stop event. Index 1 is the pending event, which stays set
                        // until the queue is found empty.
                        switch (WaitHandle.WaitAny(m_stopAndPendingEvents))
                        {
                            case 0:
                                stopThread = true;
                                break;
                            case 1:
                                if (CFirmwareUpdateCheck.bNTFSFirmwareUpdateFormActive)
                                    stopThread = WaitForStopOrEnabled(waitAfterWrittenWaitMs);
                                else
                                    stopThread = WaitForStopOrEnabled(timeoutWaitMs);
                                if (!stopThread)
                                {
                                    string itemToDownload = null;
                                    // Dequeues the head under the lock. Finding the queue empty
                                    // clears the pending event and sets the all-processed event,
                                    // which releases the prioritize thread's wait.
                                    lock (m_lock)
                                    {
                                        if (m_items.Count > 0)
                                        {
                                            itemToDownload = m_items.First.Value;
                                            m_items.RemoveFirst();
                                        }
                                        if (itemToDownload == null)
                                        {
                                            m_pendingItems.Reset();
                                            m_pendingItemsAllProcessed.Set();
                                        }
                                    }
                                    if (itemToDownload != null)
                                        TransferMediaRecording(itemToDownload, deviceUniqueId, mediaRecordingManagement);
                                }
                                break;
                        }
                    }
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "DownloadMediaRecordingsThread: Stopping for camera {0} ({1}).",
                        deviceName, deviceUniqueId));
                    // Removing the recording-ended subscription here ties it to the download
                    // thread's lifetime, since that thread is the one that consumes what the event
                    // queues.
                    UnregisterForRemoteMediaRecorderEvents();
                }
                catch (Exception ex)
                {
                    if (!G.bAppTerminating && G.WerksEventLog != null)
                        G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}",
                            MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                            deviceName, deviceUniqueId, ex));

                }
                lock (m_lock)
                {
                    m_downloadThread = null;
                }
            }

            /// <summary>
            /// Downloads one recording to a new local file and adds it to the index, with up to 5
            /// attempts. It returns true only on success. Some outcomes put the id back on the
            /// queue, and a hard failure removes the pending entry from the index and the queue.
            /// </summary>
            private bool TransferMediaRecording(string mediaId, string deviceUniqueId, IMeldeToMediaRecordingManagement mediaRecordingManagement)
            {
                if (m_camera == null || G.bAppTerminating)
                    return false;
                string cameraName = m_camera.strAssignedName;

                try
                {
                    bool failed = true;
                    string errorText = string.Empty;
                    const int maxTransferAttemptCount = 5;
                    for (int attempt = 0; attempt < maxTransferAttemptCount; attempt++)
                    {
                        // With 5 attempts, the last one is attempt 4, so isLastAttempt is true
                        // only there.
                        bool isLastAttempt = attempt >= maxTransferAttemptCount - 1;
                        // Returns early when a stop or restart has begun. The id was already
                        // dequeued and is not put back here.
                        if (!IsActive)
                            return false;
                        String retryText = attempt > 0 ? string.Format("Retry #{0}", attempt + 1) : "";
                        // An undetected camera disables the archiver and puts the id back at the
                        // head of the queue, so the same recording is fetched first once the
                        // camera is rediscovered. failed is cleared so the pending index entry is
                        // kept.
                        if (!m_camera.IsDetected)
                        {
                            G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Camera {0} ({1}) failed to transfer media recording '{2}' {3}: Camera Not Discovered.  Disabling until rediscovered.",
                                cameraName, deviceUniqueId, mediaId, retryText));
                            Enabled = false;
                            QueueMediaRecordingForDownload(mediaId, true);
                            failed = false;
                            break;
                        }
                        // A fresh target path is requested for every attempt, and each failed
                        // attempt deletes its file.
                        string filePath = G.VideoFileManager.GetFullFilePathForNewRecording(m_camera, MediaRecordingType.Unknown);
                        try
                        {
                            G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Starting download of media recording '{0}' for camera {1}. {2}",
                                mediaId, deviceUniqueId, retryText));
                            Stopwatch sw = Stopwatch.StartNew();
                            IMeldeToMediaRecording mediaRecording = null;
                            mediaRecordingManagement.TransferMediaRecordingFile(mediaId, filePath, out mediaRecording);
                            if (mediaRecording != null)
                            {
                                sw.Stop();
                                string downloadSpeed = FormatDownloadSpeedString(mediaRecording.FileSize, sw.Elapsed.TotalSeconds);
                                G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Finished downloading media recording '{0}' for camera {1} in {2} (size: {3}, rate: {4}). {5}",
                                    mediaId, deviceUniqueId, sw.Elapsed, mediaRecording.FileSize, downloadSpeed, retryText));
                                string outputMediaId;
                                // The downloaded file's type, start time, duration, motion amount,
                                // size, protection, email, thumbnail and trusted-time values are
                                // all passed on from the camera's recording object.
                                m_camera.IntegrateNewVideoFile(filePath, (VideoSegment.VideoSegmentType)mediaRecording.MediaRecordingType, (long)mediaRecording.StartTimeUtc.CalendarTime, mediaRecording.Duration.ReferenceTime,
                                                          mediaRecording.AmountOfMotion.ReferenceTime, mediaRecording.FileSize, mediaRecording.IsProtected, mediaRecording.TriggeredEmailAlert,
                                                          mediaRecording.HasThumbnail, mediaRecording.IsStartTimeTrusted, false, out outputMediaId);
                                failed = false;
                                return true;
                            }
                            G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Camera {0} ({1}) failed to transfer media recording '{2}' (no exception, but no media recording). {3}",
                                cameraName, deviceUniqueId, mediaId, retryText));
                            // No exception but also no recording: the file is deleted and the loop
                            // tries again. Only on the last attempt does this count as a hard
                            // failure.
                            G.DeleteFile(filePath);
                            if (isLastAttempt)
                            {
                                failed = true;
                                errorText = "No exception, but no media recording";
                            }
                        }
                        catch (COMException ex)
                        {
                            // This code is handled as "cannot find the media recording", as the
                            // error text says. It fails at once, with no further attempts, and the
                            // pending entry is removed below.
                            if (ex.ErrorCode == -0x7FF8FB70)
                            {
                                G.DeleteFile(filePath);
                                failed = true;
                                errorText = "Cannot find the media recording";
                                break;
                            }
                            else if (ex.ErrorCode == -0x7FFEFEF8)
                            {
                                G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Camera {0} ({1}) failed to transfer media recording '{2}' {3}: LNR_E_DISCONNECTED.  Disabling until rediscovered.",
                                    cameraName, deviceUniqueId, mediaId, retryText));
                                G.DeleteFile(filePath);
                                Enabled = false;
                                QueueMediaRecordingForDownload(mediaId, true);
                                failed = false;
                                break;
                            }
                            else if (ex.ErrorCode == -0x7FFEFEE1 || ex.ErrorCode == -0x7FF8FFEB)
                            {
                                G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Camera {0} ({1}) failed to transfer media recording '{2}' {3}: LNR_E_TIMEOUT.  Retry or requeue.",
                                    cameraName, deviceUniqueId, mediaId, retryText));
                                G.DeleteFile(filePath);
                                if (!isLastAttempt)
                                    continue;
                                QueueMediaRecordingForDownload(mediaId, false);
                                failed = false;
                                break;
                            }

                            // Any other COM error is retried. On the last attempt the error text
                            // is the code as 8 hex digits; for example, ErrorCode -1 becomes
                            // "0xffffffff".
                            G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Camera {0} ({1}) failed to transfer media recording '{2}' {3}: {4}.",
                                cameraName, deviceUniqueId, mediaId, retryText,ex));
                            G.DeleteFile(filePath);
                            if (isLastAttempt)
                            {
                                failed = true;
                                errorText = string.Format(CultureInfo.InvariantCulture, "0x{0:x8}", ex.ErrorCode);
                            }
                        }
                        catch (Exception ex)
                        {
                            G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Camera {0} ({1}) failed to transfer media recording '{2}' {3}: {4}.",
                                cameraName, deviceUniqueId, mediaId, retryText, ex));
                            G.DeleteFile(filePath);
                            if (isLastAttempt)
                            {
                                failed = true;
                                errorText = ex.ToString();
                            }
                        }
                    }
                    // On a hard failure, the index entry is removed only while it is still marked
                    // pending, so an already-downloaded segment is kept. The id is also removed
                    // from the queue in case it was queued again, and the all-processed event is
                    // set when the queue is left empty.
                    if (failed)
                    {
                        bool removedFromIndex = false;
                        bool removedFromPendingList = false;
                        VideoSegment segment = m_camera.VideoSegments.VideoSegmentFromVideoId(mediaId);
                        if (segment != null && segment.PendingDownload)
                        {
                            removedFromIndex = m_camera.VideoSegments.Remove(segment);
                        }
                        lock (m_lock)
                        {
                            removedFromPendingList = m_items.Remove(mediaId);
                            if (m_items.Count < 1)
                            {
                                m_pendingItems.Reset();
                                m_pendingItemsAllProcessed.Set();
                            }
                        }
                        G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Removing pending item for Camera {0} ({1}), Media ID: {2}, Reason: {3}. {4}. {5}.",
                                cameraName, deviceUniqueId, mediaId, errorText, removedFromIndex ? "Removed from index" : "Not removed from index", removedFromPendingList ? "Removed pending download" : "Not a pending download anymore"));
                    }
                }
                catch (Exception ex)
                {
                    if (G.WerksEventLog != null)
                        G.WerksEventLog.Write(LogLevel.Debug1, string.Format(CultureInfo.InvariantCulture, "TransferMediaRecording: Camera {0} ({1}) failed for media ID '{2}': {3}.",
                            cameraName, deviceUniqueId, mediaId, ex));
                    QueueMediaRecordingForDownload(mediaId, false);
                }
                return false;
            }

            /// <summary>
            /// Creates a pending index entry for a recording that has not been downloaded yet. It
            /// passes a null file path, an unknown type, and zero motion and size, with the last
            /// two flags set to true. Returns true when a segment was produced. The id the index
            /// derives for that segment is compared with the camera's media id, and any difference
            /// is only logged.
            /// </summary>
            private bool IntegrateMediaRecordingPendingDownload(string mediaId, long startFileTime, long fileDuration100ns)
            {
                bool success = false;
                string outputMediaId = null;
                VideoSegment pendingSegment = m_camera.IntegrateNewVideoFile(null, VideoSegment.VideoSegmentType.Unknown, startFileTime, fileDuration100ns, 0, 0, false, false, false, true, true, out outputMediaId);
                if (pendingSegment != null)
                {
                    success = true;
                    string pendingSegmentMediaId = m_camera.VideoSegments.VideoIdFromVideoSegment(pendingSegment);
                    if (pendingSegmentMediaId != mediaId)
                    {
                        string message = string.Format(CultureInfo.InvariantCulture, "FindMediaRecordingsThread: Camera {0} ({1}) - the Commander ID for the recording ({2}) is different than media ID from the camera ({3}).",
                            m_camera.strAssignedName, m_camera.strMacAddress_Camera, pendingSegmentMediaId, mediaId);
                        G.WerksEventLog.Write(LogLevel.Debug1, message);
                    }
                }
                return success;
            }

            /// <summary>
            /// Determine best display unit, from highest to lowest, of: Gbps, Mbps, Kbps, and bps.
            /// </summary>
            private string FormatDownloadSpeedString(long fileSize, double totalSeconds)
            {
                string downloadSpeed;
                // Elapsed times under one microsecond are reported as "very fast" instead of
                // dividing by a near-zero value.
                if (totalSeconds < 0.000001)
                {
                    downloadSpeed = "very fast";
                }
                else
                {
                    // Bytes are converted to bits. A unit is chosen only when the rate is more
                    // than twice that unit's constant. For example, a rate of 1.5 times
                    // C.s64OneMB, but above twice C.s64OneKB, is printed in Kbps.
                    double bitsPerSecondSent = ((fileSize * 8) / totalSeconds);
                    if (bitsPerSecondSent > 2 * C.s64OneGB)
                        downloadSpeed = string.Format(CultureInfo.InvariantCulture,
                                                      "{0:f2} Gbps", bitsPerSecondSent / C.s64OneGB);
                    else if (bitsPerSecondSent > 2 * C.s64OneMB)
                        downloadSpeed = string.Format(CultureInfo.InvariantCulture,
                                                      "{0:f2} Mbps", bitsPerSecondSent / C.s64OneMB);
                    else if (bitsPerSecondSent > 2 * C.s64OneKB)
                        downloadSpeed = string.Format(CultureInfo.InvariantCulture,
                                                      "{0:f2} Kbps", bitsPerSecondSent / C.s64OneKB);
                    else
                        downloadSpeed = string.Format(CultureInfo.InvariantCulture, "{0:f2} bps", bitsPerSecondSent);
                }
                return downloadSpeed;
            }


            /// <summary>
            /// Blocks while the archiver is disabled, until it is enabled again or a stop is
            /// requested. If enabled, it then waits up to timeToWaitForStopMs more on the stop
            /// event. Returns true when the calling thread should exit. A zero timeout only polls
            /// the stop event.
            /// </summary>
            private bool WaitForStopOrEnabled(int timeToWaitForStopMs)
            {
                bool stopThread = false;
                bool enabled = false;
                lock (m_lock)
                    enabled = m_enabled;
                while (!stopThread && !enabled)
                {
                    // WaitAny reports the stop event first whenever it is set.
                    int waitResult = WaitHandle.WaitAny(m_stopAndEnabledEvents);
                    switch (waitResult)
                    {
                        case 0:
                            stopThread = true;
                            break;
                        case 1:
                            bool changed = false;
                            lock (m_lock)
                            {
                                if (enabled != m_enabled)
                                {
                                    enabled = m_enabled;
                                    changed = true;
                                }
                                // The enabled-changed event is cleared under the same lock that
                                // read m_enabled, so a later change sets it again and cannot be
                                // lost between the read and the reset.
                                m_enabledChanged.Reset();
                            }
                            if (changed)
                                G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Enabled changed from {2} to {3} for camera {4} ({5}).", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, !enabled, enabled, m_camera.strMacAddress_Camera, m_camera.strAssignedName));
                            break;
                    }
                }
                // Returns the stop result, or waits for the requested time when enabled.
                if (!stopThread)
                    stopThread = m_stopThread.WaitOne(timeToWaitForStopMs, false);
                return stopThread;
            }

            /// <summary>
            /// Wraps a single deletion as a one-item list and forwards it to the batch handler.
            /// </summary>
            private void VideoSegments_VideoSegmentDeleted(object sender, VideoSegmentDeleteEventArgs e)
            {
                List<VideoSegment> segments = new List<VideoSegment> { e.Segment };
                VideoSegments_VideoSegmentsDeleted(sender, new VideoSegmentsDeleteEventArgs(segments, e.Reason));
            }

            /// <summary>
            /// Runs the batch handler on a thread-pool thread through the delegate's BeginInvoke.
            /// The callback calls EndInvoke to complete the call, so the thread raising the event
            /// is not held up by the camera call.
            /// </summary>
            void VideoSegments_VideoSegmentsDeleted(object sender, VideoSegmentsDeleteEventArgs e)
            {
                EventHandler<VideoSegmentsDeleteEventArgs> eh = VideoSegments_VideoSegmentsDeleted_Async;
                eh.BeginInvoke(sender, e, delegate(IAsyncResult ar)
                {
                    ((EventHandler<VideoSegmentsDeleteEventArgs>)ar.AsyncState).EndInvoke(ar);
                }, eh);
            }

            /// <summary>
            /// Runs the protection update on a thread-pool thread in the same way as deletions.
            /// </summary>
            void VideoSegments_VideoSegmentIsProtectedChanged(object sender, VideoSegmentEventArgs e)
            {
                EventHandler<VideoSegmentEventArgs> eh = VideoSegments_VideoSegmentIsProtectedChanged_Async;
                eh.BeginInvoke(sender, e, delegate(IAsyncResult ar)
                {
                    ((EventHandler<VideoSegmentEventArgs>)ar.AsyncState).EndInvoke(ar);
                }, eh);
            }

            /// <summary>
            /// When the camera is rediscovered while the archiver is disabled and already past its
            /// first search (in the last-search, prioritize or ended-only states), a restart is
            /// scheduled so that recordings missed while the camera was away are found. Enabled is
            /// recomputed in every case.
            /// </summary>
            void Camera_OnCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
            {
                if (!Enabled && m_camera.IsDetected)
                {
                    Thread.MemoryBarrier();
                    switch (m_state)
                    {
                        case State.FindPendingItemsLastTime:
                        case State.StartPrioritizeForDownload:
                        case State.PrioritizeForDownload:
                        case State.HandlingEndedEventOnly:
                            G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "Media Recording Archiver for {0} ({1}): Restarting archiver due to camera discovered while in the {2} state.", m_camera != null ? m_camera.strAssignedName : "Camera", m_camera != null ? m_camera.strMacAddress_Camera : string.Empty, m_state));
                            RestartAsync();
                            break;
                    }
                }
                UpdateEnabled();
            }

            /// <summary>
            /// Mirrors deletions made by the user onto the camera; deletions for any other reason
            /// are left alone there. The id list is built as it goes, so a failure log names the
            /// ids gathered so far.
            /// </summary>
            void VideoSegments_VideoSegmentsDeleted_Async(object sender, VideoSegmentsDeleteEventArgs e)
            {
                if (e.Reason == MediaRecordingDeleteReason.DeletedByUser)
                {
                    StringBuilder deletedNameList = new StringBuilder();
                    try
                    {
                        IMeldeToMediaRecordingManagement mediaRecordingManagement = null;
                        IDormeRaWasatchCameraDevice clientCamera = m_camera.WasatchCamera as IDormeRaWasatchCameraDevice;
                        if (clientCamera != null)
                            mediaRecordingManagement = clientCamera.NvrCoreClient as IMeldeToMediaRecordingManagement;
                        if (mediaRecordingManagement != null)
                        {
                            IMeldeToStringList mediaRecordingIds;
                            Calbelia.Brarenia.MeldeTo.Interop.WelreRexUtil.CreateMeldeToStringList(false, out mediaRecordingIds);
                            foreach (VideoSegment segment in e.Segments)
                            {
                                string mediaId = m_camera.VideoSegments.VideoIdFromVideoSegment(segment);
                                mediaRecordingIds.Add(mediaId);
                                if (deletedNameList.Length > 0)
                                    deletedNameList.Append(", ");
                                deletedNameList.Append(mediaId);
                            }
                            mediaRecordingManagement.DeleteMediaRecordings(mediaRecordingIds, e.Reason);
                        }
                    }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "VideoSegments_VideoSegmentsDeleted_Async: Camera {0} ({1}) failed to delete {2}: {3}.", m_camera.strAssignedName, m_camera.strMacAddress_Camera, deletedNameList.ToString(), ex));
                    }
                }
            }

            /// <summary>
            /// Copies the segment's new protected flag to the matching recording on the camera.
            /// isProtected starts as true only so that the failure log has a value if reading the
            /// segment throws.
            /// </summary>
            void VideoSegments_VideoSegmentIsProtectedChanged_Async(object sender, VideoSegmentEventArgs e)
            {
                string mediaId = null;
                bool isProtected = true;
                try
                {
                    isProtected = e.Segment.IsProtected;
                    IMeldeToMediaRecordingManagement mediaRecordingManagement = null;
                    IDormeRaWasatchCameraDevice clientCamera = e.Camera.WasatchCamera as IDormeRaWasatchCameraDevice;
                    if (clientCamera != null)
                        mediaRecordingManagement = clientCamera.NvrCoreClient as IMeldeToMediaRecordingManagement;
                    if (mediaRecordingManagement != null)
                    {
                        mediaId = e.Camera.VideoSegments.VideoIdFromVideoSegment(e.Segment);
                        IMeldeToStringList mediaRecordingIds;
                        Calbelia.Brarenia.MeldeTo.Interop.WelreRexUtil.CreateMeldeToStringList(false, out mediaRecordingIds);
                        mediaRecordingIds.Add(mediaId);
                        mediaRecordingManagement.ProtectMediaRecordings(isProtected, mediaRecordingIds);
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "VideoSegments_VideoSegmentIsProtectedChanged_Async: Camera {0} ({1}) failed to change the protected status for '{2}' to {3}: {4}.", m_camera.strAssignedName, m_camera.strMacAddress_Camera, mediaId, isProtected, ex));
                }
            }

            /// <summary>
            /// Directory, file-manager and firmware changes only affect whether archiving may run,
            /// so these handlers just recompute Enabled.
            /// </summary>
            void VideoFileManager_EnabledChanged(object sender, EventArgs e)
            {
                UpdateEnabled();
            }

            void VideoFileManager_RootVideoDirectoryChanged(object sender, DirectoryChangedEventArgs e)
            {
                UpdateEnabled();
            }

            void VideoFileManager_IsRootVideoDirectoryValidChanged(object sender, EventArgs e)
            {
                UpdateEnabled();
            }

            void CFirmwareUpdateCheck_UpdateFormActiveChanged(object sender, EventArgs e)
            {
                UpdateEnabled();
            }

            void CFirmwareUpdateCheck_UpdateInProgressChanged(object sender, EventArgs e)
            {
                UpdateEnabled();
            }

            void CFirmwareUpdateCheck_NTFSFirmwareUpdateFormActiveChanged(object sender, EventArgs e)
            {
                UpdateEnabled();
            }

            void HomePlugFirmwareCheck_UpdateInProgressChanged(object sender, EventArgs e)
            {
                UpdateEnabled();
            }

            /// <summary>
            /// After the system resumes from suspend, a restart is scheduled so that the searches
            /// start again from the local index.
            /// </summary>
            void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
            {
                if (e.Mode == PowerModes.Resume)
                {
                    G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "Media Recording Archiver for {0} ({1}): Restarting archiver due to power mode changed.", m_camera != null ? m_camera.strAssignedName : "Camera", m_camera != null ? m_camera.strMacAddress_Camera : string.Empty));
                    RestartAsync();
                }
            }

            /// <summary>
            /// A system clock change schedules a restart, since the search bounds and index windows
            /// are times.
            /// </summary>
            void SystemEvents_TimeChanged(object sender, EventArgs e)
            {
                G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "Media Recording Archiver for {0} ({1}): Restarting archiver due to time changed.", m_camera != null ? m_camera.strAssignedName : "Camera", m_camera != null ? m_camera.strMacAddress_Camera : string.Empty));
                RestartAsync();
            }

            /// <summary>
            /// A recording finished on the camera. It is put at the head of the download queue and
            /// given a pending index entry, but only when the camera reports a successful integrate
            /// result and the NTFS firmware-update form is not active. Errors are logged and not
            /// rethrown.
            /// </summary>
            void Camera_MediaRecordingEndedEvent(object sender, MediaRecordingEndedEventArgs e)
            {
                try
                {
                    if (!CFirmwareUpdateCheck.bNTFSFirmwareUpdateFormActive && LNRESULT_Check.Succeeded(e.IntegrateResult))
                    {
                        string mediaId = e.MediaId;
                        IMeldeToMediaRecording mediaRecording = e.MediaRecording;
                        G.WerksEventLog.Write(LogLevel.Debug3, string.Format(CultureInfo.InvariantCulture, "MediaRecordingEnded from camera {0} ({1}) for mediaId {2}", m_camera.strAssignedName, m_camera.strMacAddress_Camera, mediaId));
                        QueueMediaRecordingForDownload(mediaId, true);
                        IntegrateMediaRecordingPendingDownload(mediaId, (long)mediaRecording.StartTimeUtc.CalendarTime, mediaRecording.Duration.ReferenceTime);
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.Debug2, string.Format(CultureInfo.InvariantCulture, "MediaRecordingEnded: Camera {0} ({1}) unexpected exception: {2}.", m_camera.strAssignedName, m_camera.strMacAddress_Camera, ex));
                }
            }

            /// <summary>
            /// Delay before a scheduled restart runs; every further RestartAsync call during the
            /// delay starts the count again.
            /// </summary>
            private const int _restartCallbackWaitMs = 15000;

            /// <summary>
            /// Phases in the order the threads move through them.
            /// Camera_OnCameraDiscoveryStatusChanged uses the later phases to decide whether a
            /// restart is needed, and IsActive treats Stopping and Stopped as inactive.
            /// </summary>
            private enum State
            {
                Start,
                StartFindPendingItems,
                FindPendingItems,
                FindPendingItemsLastTime,
                StartPrioritizeForDownload,
                PrioritizeForDownload,
                HandlingEndedEventOnly,
                Stopping,
                Stopped
            }

            /// <summary>
            /// Join timeout used during a restart, and the download thread's pacing delay.
            /// </summary>
            private const int _restartStopWaitMs = 5000;
            private readonly CCamera m_camera;
            /// <summary>
            /// Set by Stop and reset by Start. Every wait loop checks it, and it sits first in each
            /// wait-handle array.
            /// </summary>
            private readonly ManualResetEvent m_stopThread = new ManualResetEvent(false);
            private readonly ManualResetEvent m_enabledChanged = new ManualResetEvent(false);
            private readonly ManualResetEvent m_pendingItems = new ManualResetEvent(false);
            /// <summary>
            /// Starts set, so the prioritize thread's wait passes before anything has been queued.
            /// </summary>
            private readonly ManualResetEvent m_pendingItemsAllProcessed = new ManualResetEvent(true);
            private readonly object m_lock = new object();
            /// <summary>
            /// Starts true; Start calls UpdateEnabled before any thread runs, which sets the real
            /// value.
            /// </summary>
            private bool m_enabled = true;
            private int m_pauseCount = 0;
            private bool m_registeredForMediaRecorderEvents = false;
            private bool m_restarting = false;
            private Timer m_restartTimer = null;
            /// <summary>
            /// Download queue of media ids. The head is taken next, and priority items are added to
            /// the head.
            /// </summary>
            private readonly LinkedList<string> m_items = new LinkedList<string>();
            private Thread m_downloadThread;
            private Thread m_findThread;
            private Thread m_prioritizeThread;
            /// <summary>
            /// Starts Stopped, so IsActive is false until Start runs.
            /// </summary>
            private State m_state = State.Stopped;
            private readonly WaitHandle[] m_stopAndPendingProcessedEvents;
            private readonly WaitHandle[] m_stopAndPendingEvents;
            private readonly WaitHandle[] m_stopAndEnabledEvents;
        }
    }
}
