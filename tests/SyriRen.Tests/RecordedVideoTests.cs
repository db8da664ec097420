/*
 * Tests for recorded video: each camera's segments index, the video file manager that lays out
 * folders and applies quotas, the camera manager's slots, and the time line's time-to-pixel
 * mapping. CameraSetUp.Init fills the shared globals once. Each test's constructor then installs a
 * fresh VideoFileManager with its own empty temporary root as G.VideoFileManager, so the indexes
 * that cameras build resolve their folders under that test's root (the expected path in
 * FinishedRecording_IsMovedIntoItsDayFolderAndIndexed depends on this). Seg, Store and
 * NewRecording build segments, and the files on disk that loading, rebuilding and auditing read
 * back. Tests that swap a global restore it in a finally block, because every test in the
 * "Program" collection shares the same G.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Drawing;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Logging;
using SyriRen.Werks;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.TimeLine;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The globals the recorded video and alert code reach for: an event log, no splash screen, and a
    /// camera manager. The camera manager subscribes to the main form and the system events handler,
    /// which cannot be built here (the handler's constructor starts the whole program through
    /// G.GetInstance, the main form does not build under Mono yet): instances without their
    /// constructors stand in, for their events only.
    /// </summary>
    internal static class CameraSetUp
    {
        /// <summary>
        /// Each global is set only when still null, so calling this from every test's constructor
        /// keeps the first instances. The main form and the system events handler must be in G
        /// before the camera manager is constructed.
        /// </summary>
        public static void Init()
        {
            G.WerksEventLog = G.WerksEventLog ?? new DebuggerLog();
            G.bWantSplashScreen = false;
            if (G.CameraMgr == null)
            {
                G.MainForm = G.MainForm ?? Bare<CMainForm>();
                G.SystemEventsHandler = G.SystemEventsHandler ?? Bare<CSystemEventsHandler>();
                G.CameraMgr = new CCameraMgr();
            }
        }

        /// <summary>
        /// GetUninitializedObject allocates the object without running any constructor, so all of
        /// its fields are zero or null.
        /// </summary>
        private static T Bare<T>()
        {
            T o = (T)FormatterServices.GetUninitializedObject(typeof(T));
            // Keeps a finalizer, if the type has one, from running on an object whose constructor
            // never ran.
            GC.SuppressFinalize(o);
            return o;
        }

        /// <summary>
        /// The "N" GUID format gives 32 hex digits with no hyphens, so each call gets a new folder.
        /// CreateDirectory also creates the shared SyriRenTests parent. Nothing here deletes these
        /// folders.
        /// </summary>
        public static string NewDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SyriRenTests", Guid.NewGuid().ToString("N"))).FullName;
        }
    }

    /// <summary>
    /// Recorded video as the program keeps it: a camera's segments index (MediaRecordingIndex.xml) in
    /// its folder "name (MAC)" under the root video directory, the recordings in yyyy/MM/dd folders
    /// named after their segment, and the video file manager's quotas; the time line's mapping.
    /// </summary>
    [Collection("Program")]
    public class RecordedVideoTests
    {
        /// <summary>
        /// Used both as the camera's MAC and as the prefix expected in folder names and video ids.
        /// </summary>
        private const string Mac = "00-12-AB-01-02-03";
        /// <summary>
        /// Local kind, so ToFileTime converts from local time and day folders follow local dates.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2023, 3, 5, 10, 0, 0, DateTimeKind.Local);
        private readonly VideoFileManager m_manager;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty root
        /// directory and a manager with default quotas.
        /// </summary>
        public RecordedVideoTests()
        {
            CameraSetUp.Init();
            G.VideoFileManager = m_manager = new VideoFileManager();
            m_manager.RootVideoDirectory = CameraSetUp.NewDirectory();
        }

        /// <summary>
        /// Every call builds a separate object with the same MAC and name. A second camera
        /// therefore maps to the folder the first one saved to, which is how the load tests read an
        /// index back.
        /// </summary>
        private static CCamera NewCamera()
        {
            return new CCamera(-1) { strMacAddress_Camera = Mac, strAssignedName = "Front Door" };
        }

        /// <summary>
        /// Duration is in 100 ns units: the default 60 seconds becomes 600,000,000. The defaults
        /// give a 1000-byte, unprotected H264InMP4 segment.
        /// </summary>
        private static VideoSegment Seg(DateTime start, int seconds = 60, long size = 1000, bool isProtected = false)
        {
            return new VideoSegment(start.ToFileTime(), seconds * 10000000L, 0, size, isProtected, false, false, false, true, false, VideoSegment.VideoSegmentType.H264InMP4);
        }

        /// <summary>
        /// With the last argument false, a segment that began before the range start is left out.
        /// Over the widest possible range nothing began earlier, so this returns every segment in
        /// start order.
        /// </summary>
        private static List<VideoSegment> All(VideoSegmentsIndex index)
        {
            return index.FindInDateRange(DateTime.MinValue, DateTime.MaxValue, false);
        }

        /// <summary>Puts a recording's file where the manager keeps it.</summary>
        private string Store(CCamera camera, VideoSegment segment)
        {
            // The path is computed before the directory is made. The five-byte content only needs
            // to exist; the path is returned so callers can mark the file read-only.
            string path = m_manager.GetFullFilePathForVideoSegment(camera, segment);
            m_manager.EnsureVideoSegmentDirectoryExists(camera, segment);
            File.WriteAllText(path, "video");
            return path;
        }

        private static string NewRecording()
        {
            // Every recording gets its own new folder. Integrating several with the same file name
            // therefore never collides before the index moves them.
            string path = Path.Combine(CameraSetUp.NewDirectory(), "LMN S2023 E.mp4");
            File.WriteAllText(path, "video");
            return path;
        }

        private static VideoSegment Integrate(VideoSegmentsIndex index, string file, DateTime start, long duration100ns)
        {
            string moved;
            // The moved path is thrown away; callers that need it call IntegrateVideoFile
            // directly.
            return index.IntegrateVideoFile(file, VideoSegment.VideoSegmentType.H264InMP4, start.ToFileTime(), duration100ns, 0, 5, false, false, false, true, false, out moved);
        }

        [Fact]
        public void SegmentsIndex_SavedInTheCameraFolder_LoadsBackWithItsDiskUsage()
        {
            CCamera camera = NewCamera();
            // One segment on the test day, one a day later (protected), one a year later, so the
            // saved index spans several days and years.
            VideoSegment[] segments = { Seg(Day, size: 1000), Seg(Day.AddDays(1), size: 2000, isProtected: true), Seg(Day.AddYears(1), size: 4000) };
            foreach (VideoSegment segment in segments)
            {
                camera.VideoSegments.Add(segment);
            }
            // Save returns the number of segments written.
            Assert.Equal(3, camera.VideoSegments.Save(null));

            // A fresh camera has an empty index, so every segment checked below comes from the
            // file just saved.
            VideoSegmentsIndex loaded = NewCamera().VideoSegments;
            Assert.Equal(3, loaded.Load(null));
            // Zip pairs the loaded segments in order with the originals, checking both field
            // equality and start order. Zip stops at the shorter list, so the count check on the
            // previous line is what guards the length.
            Assert.True(All(loaded).Zip(segments, VideoSegment.StrongCompare).All(same => same));
            // Unprotected bytes are 1000 + 4000. The protected 2000 are counted separately on the
            // next line.
            Assert.Equal(5000, loaded.DiskSpaceUsed.UnprotectedBytes);
            Assert.Equal(2000, loaded.DiskSpaceUsed.ProtectedBytes);

            // The first run wizard reads an existing video folder's use from the indexes' totals.
            int count;
            // 5000 unprotected plus 2000 protected gives 7000. The count is the number of segments
            // found.
            Assert.Equal(7000, VideoFileManager.DetectCandidateVideoDirectoryExistingDiskUsage(m_manager.RootVideoDirectory, out count).UsedBytes);
            Assert.Equal(3, count);
        }

        [Fact]
        public void FinishedRecording_IsMovedIntoItsDayFolderAndIndexed()
        {
            CCamera camera = NewCamera();
            string recording = NewRecording();
            string moved;
            // 600,000,000 is a 60-second duration and 100,000,000 is ten seconds. The out
            // parameter returns where the file ended up.
            VideoSegment segment = camera.VideoSegments.IntegrateVideoFile(recording, VideoSegment.VideoSegmentType.H264InMP4, Day.ToFileTime(), 600000000, 100000000, 5, false, true, false, true, false, out moved);

            // Expected layout: root, then the "name (MAC)" folder, then year, month and day
            // folders, then the segment's own file name.
            Assert.Equal(Path.Combine(m_manager.RootVideoDirectory, "Front Door (" + Mac + ")", "2023", "03", "05", segment.FileName), moved);
            Assert.True(File.Exists(moved));
            // The source file must be gone, showing it was moved rather than copied.
            Assert.False(File.Exists(recording));
            Assert.Same(segment, camera.VideoSegments.Find(Day));
            Assert.True(segment.TriggeredEmailAlert);
        }

        [Fact]
        public void FinishedRecording_IsRefusedWhenAlreadyIndexedTooLongInTheFutureOrOverlappingMuch()
        {
            VideoSegmentsIndex index = NewCamera().VideoSegments;
            // The first recording, 60 seconds at 10:00, is the one every later attempt is checked
            // against.
            Assert.NotNull(Integrate(index, NewRecording(), Day, 600000000));

            // Same start as the indexed segment.
            Assert.Null(Integrate(index, NewRecording(), Day, 600000000));
            // A three-day duration.
            Assert.Null(Integrate(index, NewRecording(), Day.AddDays(1), 3 * TimeSpan.TicksPerDay));
            // Starts an hour after the current time.
            Assert.Null(Integrate(index, NewRecording(), DateTime.Now.AddHours(1), 600000000));
            // Starts 30 seconds into the 60-second segment, so half of it overlaps.
            Assert.Null(Integrate(index, NewRecording(), Day.AddSeconds(30), 600000000));
            // Ends 30 seconds into the indexed segment.
            Assert.Null(Integrate(index, NewRecording(), Day.AddSeconds(-30), 600000000));
            // None of the refused attempts reached the index.
            Assert.Equal(1, index.Count);
        }

        [Fact]
        public void FinishedRecording_OverlappingTheLatestByLessThanTwoSeconds_TrimsItAndKeepsItsFile()
        {
            CCamera camera = NewCamera();
            VideoSegment first = Integrate(camera.VideoSegments, NewRecording(), Day, 600000000);
            // Starts at 59.5 seconds, so it overlaps the first segment's last half second.
            VideoSegment next = Integrate(camera.VideoSegments, NewRecording(), Day.AddSeconds(59.5), 600000000);

            Assert.NotNull(next);
            // 59.5 seconds is 595,000,000 units. The first segment is cut to one unit less, so it
            // ends just before the next one starts.
            Assert.Equal(594999999, first.Duration100ns);
            Assert.True(File.Exists(m_manager.GetFullFilePathForVideoSegment(camera, first)));
            Assert.True(File.Exists(m_manager.GetFullFilePathForVideoSegment(camera, next)));
        }

        [Fact]
        public void LostIndex_IsRebuiltFromTheRecordingsFileNames()
        {
            CCamera camera = NewCamera();
            // Two segments on the test day and one two months on, so the rebuild must cross day
            // and month folders.
            VideoSegment[] segments = { Seg(Day), Seg(Day.AddMinutes(5)), Seg(Day.AddMonths(2)) };
            foreach (VideoSegment segment in segments)
            {
                Store(camera, segment);
            }
            // A read-only file is a protected recording.
            new FileInfo(Store(camera, segments[1])).IsReadOnly = true;

            // No index file was saved, so loading has only the files' names and attributes to go
            // on.
            VideoSegmentsIndex rebuilt = NewCamera().VideoSegments;
            rebuilt.Load(null);
            List<VideoSegment> found = All(rebuilt);

            Assert.Equal(segments.Select(s => s.StartTime), found.Select(s => s.StartTime));
            // Only the second file was marked read-only, and only it comes back protected.
            Assert.Equal(new[] { false, true, false }, found.Select(s => s.IsProtected));
            // Loading writes the rebuilt index back into the camera's folder.
            Assert.True(File.Exists(Path.Combine(m_manager.GetNominalCameraVideoDirectory(camera), "MediaRecordingIndex.xml")));
        }

        [Fact]
        public void IndexSavedWhileADayChanged_IsRepairedFromThatDaysFilesOnLoad()
        {
            CCamera camera = NewCamera();
            // kept is saved in the index with no file on disk. lost is added after the save with
            // no file. found has a file but is never added.
            VideoSegment kept = Seg(Day), lost = Seg(Day.AddDays(1)), found = Seg(Day.AddDays(1).AddHours(1));
            camera.VideoSegments.Add(kept);
            camera.VideoSegments.Save(null);
            Store(camera, found);
            // Adding marks the segment's day for a rebuild in the saved index.
            camera.VideoSegments.Add(lost);

            VideoSegmentsIndex loaded = NewCamera().VideoSegments;
            loaded.Load(null);

            // Only the marked day is rebuilt from disk: lost, with no file, drops out and found
            // appears. kept stays even without a file, because its day is not rebuilt.
            Assert.Equal(new[] { kept.StartTime, found.StartTime }, All(loaded).Select(s => s.StartTime));
        }

        [Fact]
        public void VideoId_FindsItsSegmentAgain()
        {
            VideoSegmentsIndex index = NewCamera().VideoSegments;
            // The half-second offset checks that the id carries fractional seconds.
            VideoSegment segment = Seg(Day.AddMilliseconds(500));
            index.Add(segment);
            // A second segment, so the lookup by id must choose between two.
            index.Add(Seg(Day.AddMinutes(1)));

            string videoId = index.VideoIdFromVideoSegment(segment);

            // The id is the MAC, a backslash, then the local start time down to a fraction of a
            // second.
            Assert.StartsWith(Mac + "\\2023-03-05T10:00:00.5", videoId);
            Assert.Same(segment, index.VideoSegmentFromVideoId(videoId));
            // The same time under another MAC finds nothing.
            Assert.Null(index.VideoSegmentFromVideoId("00-12-AB-09-09-09" + videoId.Substring(Mac.Length)));
        }

        [Fact]
        public void Find_WalksSegmentsAcrossTheYearAndTakesTheOnePlayingAtTheStart()
        {
            VideoSegmentsIndex index = NewCamera().VideoSegments;
            DateTime newYear = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Local);
            // lastOfYear starts 30 seconds before the year's first midnight and, at 60 seconds,
            // plays until 30 seconds after it. first starts at 40 seconds, second ten hours in.
            VideoSegment lastOfYear = Seg(newYear.AddSeconds(-30)), first = Seg(newYear.AddSeconds(40)), second = Seg(newYear.AddHours(10));
            // Added out of order, so the results below show sorting by start time.
            index.Add(second);
            index.Add(lastOfYear);
            index.Add(first);

            Assert.Same(first, index.FindEarliestAfter(lastOfYear));
            Assert.Same(lastOfYear, index.FindLatestBefore(first));
            // The two latest segments come back oldest first.
            Assert.Equal(new[] { first, second }, index.FindLatest(2));
            Assert.Same(lastOfYear, index.EarliestVideoSegment);
            // From 10 seconds to one hour with true: lastOfYear is still playing at 10 seconds and
            // is included.
            Assert.Equal(new[] { lastOfYear, first }, index.FindInDateRange(newYear.AddSeconds(10), newYear.AddHours(1), true));
            // With false, only segments that start inside the range count.
            Assert.Equal(new[] { first }, index.FindInDateRange(newYear.AddSeconds(10), newYear.AddHours(1), false));
        }

        [Fact]
        public void DeleteInDateRange_LeavesProtectedSegmentsAndOtherDays()
        {
            VideoSegmentsIndex index = NewCamera().VideoSegments;
            // Sizes are powers of two, so each byte total shows which segments it includes.
            VideoSegment[] segments = { Seg(Day, size: 10), Seg(Day.AddMinutes(5), size: 20, isProtected: true), Seg(Day.AddMinutes(10), size: 40), Seg(Day.AddDays(1), size: 80) };
            foreach (VideoSegment segment in segments)
            {
                index.Add(segment);
            }

            // Within the first hour of the test day, segments 0 and 2 are deleted. The protected
            // segment 1 and the next day's segment 3 are not.
            Assert.Equal(2, index.DeleteInDateRange(Day, Day.AddHours(1), MediaRecordingDeleteReason.User, null));
            Assert.Equal(new[] { segments[1], segments[3] }, All(index));
            // Only segment 3's 80 bytes are left as unprotected; the protected 20 are not counted
            // here.
            Assert.Equal(80, index.DiskSpaceUsed.UnprotectedBytes);
            Assert.Same(segments[3], index.EarliestUnprotectedVideoSegment);
        }

        /// <summary>
        /// Deleting a camera's recordings as the delete dialog's worker does, with the dialog's progress callback,
        /// while the dialog is not on screen (not shown yet, or hidden): every unprotected recording goes.
        /// </summary>
        [Fact]
        public void DeleteInDateRange_WithTheDeleteDialogNotOnScreen_DeletesTheRecordings()
        {
            // One protected segment among three unprotected ones' worth of time, so the expected
            // deletion count is two.
            VideoSegmentsIndex index = NewCamera().VideoSegments;
            VideoSegment[] segments = { Seg(Day), Seg(Day.AddMinutes(5), isProtected: true), Seg(Day.AddMinutes(10)) };
            foreach (VideoSegment segment in segments)
            {
                index.Add(segment);
            }

            using (var dialog = new VideoFileOperationDialog())
            {
                // The dialog is constructed but never shown. The callback reports progress to it
                // while it is off screen.
                var callback = new VideoFileOperationDialog_DeleteCameraUnprotectedVideoFilesProgressCallback(1, 0) { VideoFileOperationDlog = dialog };
                // The range ends at the current time, which covers every segment since they are
                // all in the past.
                Assert.Equal(2, index.DeleteInDateRange(DateTime.MinValue, DateTime.Now, MediaRecordingDeleteReason.UserInitiatedTotal, callback));
                // The callback counts one processed file for each deletion.
                Assert.Equal(2, callback.FilesProcessed);
            }
            // Only the protected segment is left.
            Assert.Equal(new[] { segments[1] }, All(index));
        }

        [Fact]
        public void DayRebuild_WithARecordingGoneFromDisk_NoLongerOffersItForDeletion()
        {
            CCamera camera = NewCamera();
            // On the test day, gone is the only unprotected segment. nextDay lies outside the
            // rebuilt range.
            VideoSegment first = Seg(Day, isProtected: true), gone = Seg(Day.AddMinutes(5)), last = Seg(Day.AddMinutes(10), isProtected: true), nextDay = Seg(Day.AddDays(1));
            foreach (VideoSegment segment in new[] { first, gone, last, nextDay })
            {
                camera.VideoSegments.Add(segment);
            }
            // Only first and last get files, marked read-only so the rebuild still sees them as
            // protected. gone has no file.
            new FileInfo(Store(camera, first)).IsReadOnly = true;
            new FileInfo(Store(camera, last)).IsReadOnly = true;

            // The range runs from midnight of the test day to one tick before the next midnight.
            camera.VideoSegments.RebuildInDateRange(Day.Date, Day.Date.AddDays(1).AddTicks(-1), null);

            // gone was dropped by the rebuild. nextDay keeps its place even with no file, because
            // its day was not rebuilt.
            Assert.Same(nextDay, camera.VideoSegments.EarliestUnprotectedVideoSegment);
        }

        [Theory]
        [InlineData(200, -1)]
        [InlineData(100000, 3)]
        public void OverQuota_TheOldestUnprotectedRecordingsAreDeleted(long quotaMB, int quotaDays)
        {
            // Shifting by 20 multiplies by 1,048,576, turning megabytes into bytes: 200 becomes
            // 209,715,200.
            m_manager.DiskQuotaBytes = quotaMB << 20;
            // Both cases expect the same result. With 200 MB, the 450 MB unprotected total loses
            // its oldest 150 MB pieces until 150 MB remain. With a three-day quota, the recordings
            // ten and five days old are too old.
            m_manager.DayQuota = quotaDays;
            CCamera camera = NewCamera();
            DateTime now = DateTime.Now;
            // The protected recording is the oldest of all and must survive either quota.
            VideoSegment[] segments = { Seg(now.AddDays(-20), size: 1 << 20, isProtected: true), Seg(now.AddDays(-10), size: 150 << 20), Seg(now.AddDays(-5), size: 150 << 20), Seg(now.AddHours(-1), size: 150 << 20) };
            foreach (VideoSegment segment in segments)
            {
                camera.VideoSegments.Add(segment);
            }
            // Saved so that the manager's load below finds the camera's folder on disk.
            camera.VideoSegments.Save(null);

            // Loading finds the camera by its folder, then checks the quotas.
            m_manager.LoadAllSegmentsIndexes(null);
            // This camera is not in the camera manager, so the manager lists it as inactive, keyed
            // by MAC.
            VideoSegmentsIndex index = m_manager.InactiveCamerasWithVideoDirectory[Mac].VideoSegments;
            // Polls for up to 100 × 100 ms, since the deletions may still be going on when
            // LoadAllSegmentsIndexes returns.
            for (int i = 0; i < 100 && index.Count > 2; i++)
            {
                Thread.Sleep(100);
            }

            Assert.Equal(new[] { segments[0].StartTime, segments[3].StartTime }, All(index).Select(s => s.StartTime));
        }

        [Fact]
        public void OldLayoutFolderOfAnInactiveCamera_IsConvertedAndTheConversionEnds()
        {
            CCamera camera = NewCamera();
            camera.VideoSegments.Add(Seg(Day));
            camera.VideoSegments.Save(null);
            // The camera's current-layout folder is loaded before the old-layout folder is
            // created.
            m_manager.LoadAllSegmentsIndexes(null);
            // The old layout names the folder by MAC alone, holding numbered WMV files and a
            // segment list.
            string oldFolder = Directory.CreateDirectory(Path.Combine(m_manager.RootVideoDirectory, Mac)).FullName;
            File.WriteAllText(Path.Combine(oldFolder, "F_000001.wmv"), "video");
            File.WriteAllText(Path.Combine(oldFolder, "SegmentList.txt"), "");
            try
            {
                CVideoFileFormatConverter converter = CVideoFileFormatConverter.GetInstance();
                // The folder just created is what the converter is expected to detect.
                Assert.True(converter.HasOldVideoFolders());
                converter.CreateNewVideoFolders();
                // Making the new folders sets the global flag that says every camera is being
                // converted.
                Assert.True(G.bConvertingAllCameras);

                converter.ConvertOldVideoFiles();

                // The flag must be cleared once conversion finishes.
                Assert.False(G.bConvertingAllCameras);
            }
            finally
            {
                // Resets both flags so a failed assertion cannot leave a conversion in progress
                // for later tests sharing G.
                G.bConvertingAllCameras = G.bConvertingActiveCameras = false;
            }
        }

        [Fact]
        public void CameraManager_BuiltBeforeTheMainForm_StartsWithNoCameras()
        {
            // The current main form is kept and put back in the finally block, since the other
            // tests need it.
            CMainForm mainForm = G.MainForm;
            G.MainForm = null;
            try
            {
                // With no main form in G, a new manager counts zero cameras.
                Assert.Equal(0, new CCameraMgr().u8NumCameraObjects);
            }
            finally
            {
                G.MainForm = mainForm;
            }
        }

        /// <summary>
        /// Two cameras added at once while one slot is free: the add that finds the slot taken gets no camera.
        /// </summary>
        [Fact]
        public void CameraManager_AddWhileTheLastSlotIsTaken_GivesNoCamera()
        {
            // The shared manager is swapped out and restored, so this test's cameras do not leak
            // into others.
            CCameraMgr cameras = G.CameraMgr;
            CCameraMgr manager = G.CameraMgr = new CCameraMgr();
            try
            {
                // Adds one camera fewer than the maximum, leaving one slot. X2 gives two hex
                // digits, so 10 becomes "0A".
                for (int i = 1; i < C.s8MaxSyriRenCams; i++)
                {
                    manager.GetOrAddCamera(string.Format("00-12-AB-00-00-{0:X2}", i));
                }
                // The manager's private lock for assigning new cameras, read by reflection so the
                // test can hold it.
                object assignment = typeof(CCameraMgr).GetField("m_Lock_NewCameraAssignment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(manager);
                CCamera other = null;
                Thread adding = new Thread(() => other = manager.GetOrAddCamera("00-12-AB-00-00-FE"));
                // While the test holds the lock, the other thread's add blocks. C# monitors are
                // reentrant, so this thread's own add is not blocked by a lock it already holds.
                lock (assignment)
                {
                    adding.Start();
                    // WaitSleepJoin shows the thread is blocked, presumably on the held lock; the
                    // wait gives up after ten seconds.
                    Assert.True(SpinWait.SpinUntil(() => adding.ThreadState == ThreadState.WaitSleepJoin, 10000));
                    // This add takes the last free slot before the blocked add can go on.
                    Assert.NotNull(manager.GetOrAddCamera("00-12-AB-00-00-FF"));
                }
                // Once the lock is released, the blocked add finds no slot and returns null.
                adding.Join();

                Assert.Null(other);
            }
            finally
            {
                G.CameraMgr = cameras;
            }
        }

        [Fact]
        public void FileSystemAudit_DropsTheRecordingsMissingFromDisk()
        {
            CCameraMgr cameras = G.CameraMgr;
            G.CameraMgr = new CCameraMgr();
            // The audit logs to the tamper log, which the other setup does not create.
            G.TamperLog = G.TamperLog ?? new DebuggerLog();
            try
            {
                // Unlike the other tests, this camera is registered in the manager, which is where
                // the audit looks for cameras.
                CCamera camera = G.CameraMgr.GetOrAddCamera(Mac);
                camera.strAssignedName = "Front Door";
                VideoSegment kept = Seg(Day), missing = Seg(Day.AddMinutes(5));
                camera.VideoSegments.Add(kept);
                camera.VideoSegments.Add(missing);
                camera.VideoSegments.Save(null);
                // Only kept gets a file, so missing is the one the audit should drop.
                Store(camera, kept);
                m_manager.LoadAllSegmentsIndexes(null);

                // Only constructed. Its audit then runs with no further calls and may finish
                // later, so the next line polls for up to ten seconds.
                new FileSystemMonitor();

                Assert.True(SpinWait.SpinUntil(() => camera.VideoSegments.Count == 1, 10000));
                Assert.Equal(kept.StartTime, camera.VideoSegments.EarliestVideoSegment.StartTime);
            }
            finally
            {
                G.CameraMgr = cameras;
            }
        }

        [Fact]
        public void SegmentFileName_ReadsBackIntoTheSegment()
        {
            // Starts 250 ms past the test time, lasts 30.5 seconds (305,000,000 units), and is a
            // WMV.
            VideoSegment segment = new VideoSegment(Day.AddMilliseconds(250).ToFileTime(), 305000000, 12340000, 0, true, true, false, true, false, false, VideoSegment.VideoSegmentType.WMV);
            string path = Path.Combine(CameraSetUp.NewDirectory(), segment.FileName);
            // Five bytes, which is the size read back from the file.
            File.WriteAllText(path, "12345");

            VideoSegment read = VideoSegment.CreateFromFileInfo(new FileInfo(path), Day.Date);

            // The file name stores values in milliseconds, 100 ns units divided by 10,000:
            // 305,000,000 becomes D30500 and 12,340,000 becomes A1234. These are followed by the
            // persisted flags and the E suffix.
            Assert.EndsWith(" D30500 A1234 F" + segment.PersistedFlags + " E.wmv", segment.FileName);
            // The segment was built with size 0. It gets the file's five bytes so that only the
            // name-derived fields are compared.
            segment.FileSizeBytes = 5;
            Assert.True(VideoSegment.StrongCompare(segment, read));
        }

        [Theory]
        [InlineData("LMN S100000.0000000+0100 D1 A1 F0 E.mp4")]
        [InlineData("LMR S100000.0000000+0100 D1 A1 E.mp4")]
        [InlineData("LMR S1000 D1 A1 F0 E.mp4")]
        [InlineData("LMR S100000.0000000+0100 Dx A1 F0 E.mp4")]
        [InlineData("LMR S100000.0000000+0100 D1 M1 F0 E.mp4")]
        [InlineData("LMR S100000.0000000+0100 D1 A1 F-1 E.mp4")]
        public void SegmentFileName_NotInTheRecordingsFormat_IsNoSegment(string name)
        {
            // Each name differs from the accepted form in one field: the LMN prefix, a missing F
            // field, a short start, a non-numeric duration, M in place of A, or a negative flags
            // value. No file is created, so the rejection rests on the name.
            Assert.Null(VideoSegment.CreateFromFileInfo(new FileInfo(name), Day.Date));
        }

        [Theory]
        [InlineData("Front Door (00-12-AB-01-02-03)", "Front Door", "00-12-AB-01-02-03")]
        [InlineData("Yard (00-12-AB-01-02-03) old", null, null)]
        [InlineData("(00-12-AB-01-02-03)", null, null)]
        [InlineData("Yard 00-12-AB-01-02-03", null, null)]
        public void CameraFolderName_GivesTheCamerasNameAndMac(string folder, string name, string mac)
        {
            string readName, readMac;
            // Only the exact "name (MAC)" form is accepted. Trailing text, an empty name or
            // missing parentheses make it fail.
            Assert.Equal(mac != null, VideoFileManager.ExtractCameraNameAndMacFromFolderName(folder, out readName, out readMac));
            Assert.Equal(mac, readMac);
            // The name is only checked when the folder was accepted.
            if (mac != null)
            {
                Assert.Equal(name, readName);
            }
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("video", false)]
        [InlineData("\\\\server\\video", false)]
        [InlineData("/srv/video", true)]
        [InlineData("/srv/", false, 200)]
        public void RootVideoDirectory_MustBeALocalAbsolutePathShortEnough(string path, bool supported, int extraLength = 0)
        {
            string warning;
            // Empty, relative and UNC paths are rejected, and so is an absolute path made long by
            // 200 extra characters.
            Assert.Equal(supported, VideoFileManager.IsDirectorySupportedForVideoDirectory(path + new string('v', extraLength), out warning));
            // A warning is given exactly when the path is rejected.
            Assert.Equal(supported, warning == null);
        }

        [Fact]
        public void TimeLine_MapsTimesToPixelsAndKeepsTheCursorWhenZooming()
        {
            // 100 pixels for each hour in the first zoom, and for each ten minutes in the second.
            Zoom[] zooms = { new Zoom(100, TimeSpan.FromHours(1)), new Zoom(100, TimeSpan.FromMinutes(10)) };
            // A 1000-pixel line starting at the test time, so the first zoom shows ten hours.
            TimeLine timeLine = new TimeLine(1000, Day, zooms);

            // 150 minutes is 2.5 hours, which at 100 pixels per hour is 250 pixels.
            Assert.Equal(250, timeLine.TimeToPos(Day.AddMinutes(150)));
            Assert.Equal(Day.AddHours(5), timeLine.PosToTime(500));
            Assert.Equal(Day.AddHours(10), timeLine.ViewportEnd);
            // One reference point for each full hour in view, ten in all.
            Assert.Equal(Enumerable.Range(0, 10).Select(h => Day.AddHours(h)), timeLine.ReferencePoints.Select(p => p.Time));

            // A time outside the view moves the view; the cursor stands at its alignment.
            Assert.True(timeLine.MoveCursorToTime(Day.AddHours(20), CursorAlignment.Left));
            // At 100 pixels per hour the view starts at hour 19, so hour 20 sits at 100 pixels.
            Assert.Equal(Day.AddHours(19), timeLine.ViewportBegin);
            // Hour 21 is already in view (hours 19 to 29), so the view does not move and false is
            // returned.
            Assert.False(timeLine.MoveCursorToTime(Day.AddHours(21), CursorAlignment.Left));
            // Two hours after the view's start is 200 pixels.
            Assert.Equal(200, timeLine.Cursor.Pos);

            // The cursor stays at 200 pixels. At 100 pixels per ten minutes that is 20 minutes, so
            // the view now starts 20 minutes before the cursor's time.
            timeLine.ZoomLevelIndex = 1;
            Assert.Equal(Day.AddHours(21).AddMinutes(-20), timeLine.ViewportBegin);
            Assert.Equal(200, timeLine.TimeToPos(Day.AddHours(21)));
        }

        [Fact]
        public void TimeLine_RightScrollerTakesClicksAtItsFinalPlace()
        {
            using (TimeLineControl control = new TimeLineControl())
            {
                // Widened after its first layout, as the main window gives it its width.
                control.Width = 1000;
                // Laid out again after widening, as happens when the main window sizes the
                // control.
                control.PerformLayout();
                // The scrollers are found by type name. The rightmost, by left edge, is the one
                // that must have moved.
                WindowlessControl right = control.WindowlessControls.Cast<WindowlessControl>().Where(c => c.GetType().Name == "Scroller").OrderBy(c => c.Left).Last();

                // Its right edge lies past 900 of the 1000 pixels, so it was placed for the new
                // width.
                Assert.True(right.Right > 900);
                // Hit-testing at its center must find it, showing the lookup uses its new bounds.
                Assert.Same(right, control.WindowlessControls.FindControl(new Point(right.Left + right.Width / 2, right.Top + right.Height / 2)));
            }
        }
    }
}
