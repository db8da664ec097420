using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;

using Calbelia.Brarenia.MeldeTo;

using Syriren.Core.Types;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.RecordedVideo
{
        /// <summary>
        /// A VideoSegmentsIndex represents all the segments for a single camera.
        /// 
        /// A VideoSegmentsIndex is composed of year indices, each holding month indices, which in turn hold day indices.
        /// </summary>
        public class VideoSegmentsIndex : IVideoSegments, IVideoSegmentsIndex
    {
        #region Constructors (1) 

                /// <summary>
        /// Constructor.
        /// </summary>
        public VideoSegmentsIndex(CCamera camera, VideoFileManager videoFileManager)
                    {
            this.m_camera = camera;
            this.m_videoFileManager = videoFileManager;
            this.m_videoFileManagerCallback = videoFileManager;
                    }

        #endregion Constructors 

        #region Delegates and Events (19) 

                // Events (19) 

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentEventArgs> VideoSegmentAdded;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentsEventArgs> VideoSegmentsAdded;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentEventArgs> VideoSegmentRemoved;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentsEventArgs> VideoSegmentsRemoved;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentDeleteCancelEventArgs> VideoSegmentDeleting;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentDeleteEventArgs> VideoSegmentDeleted;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentsDeleteCancelEventArgs> VideoSegmentsDeleting;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentsDeleteEventArgs> VideoSegmentsDeleted;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentEventArgs> VideoSegmentHasThumbnailChanged;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentEventArgs> VideoSegmentIsProtectedChanged;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentEventArgs> VideoSegmentTriggeredEmailAlertChanged;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentEventArgs> VideoSegmentIsUploadedOnlineChanged;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// </summary>
        public event EventHandler<VideoSegmentEventArgs> VideoSegmentPendingDownloadChanged;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// Synchronous event, executed on the calling thread.
        /// </summary>
        public event EventHandler<CancelEventArgs> Loading;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// Asynchronous event, executed on worker thread outside of protected locks.
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// Synchronous event, executed on the calling thread.
        /// </summary>
        public event EventHandler<CancelEventArgs> Saving;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// Asynchronous event, executed on worker thread outside of protected locks.
        /// </summary>
        public event EventHandler Saved;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// Synchronous event, executed on the calling thread.
        /// </summary>
        public event EventHandler<VideoSegmentsIndexRebuildingCancelEventArgs> Rebuilding;

        /// <summary>
        /// Event, has its own locking spin lock.
        /// Asynchronous event, executed on worker thread outside of protected locks.
        /// </summary>
        public event EventHandler<VideoSegmentsIndexRebuiltEventArgs> Rebuilt;

        #endregion Delegates and Events 

        #region Fields 

        /// <summary>
        /// Number of video segments in this index.
        /// </summary>
        int m_totalSegmentCount;

        /// <summary>
        /// Cached earliest video segment.
        /// </summary>
        VideoSegment m_earliestVideoSegment;

        /// <summary>
        /// Cached earliest unprotected video segment.
        /// </summary>
        VideoSegment m_earliestUnprotectedVideoSegment;

        /// <summary>
        /// Cached latest video segment.
        /// </summary>
        VideoSegment m_latestVideoSegment;

        /// <summary>
        /// Cached latest unprotected video segment.
        /// </summary>
        VideoSegment m_latestUnprotectedVideoSegment;

        /// <summary>
        /// The camera this index belongs to.
        /// </summary>
        CCamera m_camera;

        /// <summary>
        /// The manager of the video files on disk.
        /// </summary>
        VideoFileManager m_videoFileManager;

        /// <summary>
        /// Callback interface of the video file manager.
        /// </summary>
        IVideoFileManagerCallback m_videoFileManagerCallback;

        /// <summary>
        /// Number of changes since the index was last saved.
        /// </summary>
        int m_changeCountSinceLastSave;

        /// <summary>
        /// Revision of the saved index file.
        /// </summary>
        int m_revision;

        /// <summary>
        /// Whether the index is currently loading.
        /// </summary>
        bool m_loadingSegmentsIndex;

        /// <summary>
        /// Whether the index has been loaded.
        /// </summary>
        bool m_loadedSegmentsIndex;

        /// <summary>
        /// Whether the index is currently rebuilding.
        /// </summary>
        bool m_rebuildingSegmentsIndex;

        /// <summary>
        /// The rebuild needed for this index, if any.
        /// </summary>
        RebuildAction m_rebuildAction;

        #endregion Fields 

        /// <summary>
        /// Strongly-typed list of the year indices.
        /// </summary>
        List<VideoSegmentsYearIndex> m_yearIndexList = new List<VideoSegmentsYearIndex>();

        /// <summary>
        /// Protected and unprotected bytes used on disk by the video segments in this index.
        /// </summary>
        StorageSpace m_diskSpaceUsed = new StorageSpace(0, 0, 0);

        /// <summary>
        /// Time of last save.
        /// </summary>
        DateTime m_timeOfLastSave = DateTime.Now;

        /// <summary>
        /// Lock object.
        /// </summary>
        object m_lock = new object();

        /// <summary>
        /// The day that needs to be repaired, if any.
        /// Note: Time is irrelevant for this variable.
        /// </summary>
        DateTime m_rebuildDay = DateTime.FromFileTime(0);

        #region Properties (10) 

        /// <summary>
        /// Instance of CCamera for this index.
        /// </summary>
        public CCamera Camera
        {
            get
            {
                return m_camera;
            }
        }

        /// <summary>
        /// Number of video segments in this index.
        /// </summary>
        public int Count
        {
            get
            {
                return m_totalSegmentCount;
            }
        }

        /// <summary>
        /// Disk space used by this index.
        /// </summary>
        public StorageSpace DiskSpaceUsed
        {
            get
            {
                return m_diskSpaceUsed;
            }
        }

        /// <summary>
        /// Earliest recorded video.
        /// </summary>
        public VideoSegment EarliestVideoSegment
        {
            get
            {
                return m_earliestVideoSegment;
            }
        }

        /// <summary>
        /// Earliest unprotected recorded video.
        /// </summary>
        public VideoSegment EarliestUnprotectedVideoSegment
        {
            get
            {
                return m_earliestUnprotectedVideoSegment;
            }
        }

        /// <summary>
        /// Latest recorded video.
        /// </summary>
        public VideoSegment LatestVideoSegment
        {
            get
            {
                return m_latestVideoSegment;
            }
        }

        /// <summary>
        /// Latest unprotected recorded video.
        /// </summary>
        public VideoSegment LatestUnprotectedVideoSegment
        {
            get
            {
                return m_latestUnprotectedVideoSegment;
            }
        }

        /// <summary>
        /// Whether this segments index has had the segment index loaded.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return m_loadedSegmentsIndex;
            }
        }

        /// <summary>
        /// Whether this segments index is currently loading.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return m_loadingSegmentsIndex;
            }
        }

        /// <summary>
        /// Whether this index is currently rebuilding the index.
        /// </summary>
        public bool IsRebuilding
        {
            get
            {
                return m_rebuildingSegmentsIndex;
            }
        }

        #endregion Properties 

        #region API Methods (16) 

        /// <summary>
        /// Determines if two video segment indices have any overlap in time.
        /// </summary>
        /// <param name="a">A VideoSegmentsIndex instance.</param>
        /// <param name="b">A VideoSegmentsIndex instance.</param>
        /// <returns>Obvious.</returns>
        public static bool DoVideoSegmentsIndicesOverlap( VideoSegmentsIndex a, VideoSegmentsIndex b )
                {
            // An empty index has no earliest or latest segment, and dereferencing one would throw.
            if (a.Count < 1 || b.Count < 1)
                    {
                return false;
            }

            // If the earliest segment in our index is within thier range
            if (a.EarliestVideoSegment.StartFileTime <= b.LatestVideoSegment.EndFileTime &&
                a.LatestVideoSegment.EndFileTime >= b.EarliestVideoSegment.StartFileTime)
            {
                // We have indices that overlap
                return true;
            }
            return false;
                }

        /// <summary>
        /// Determine how much disk space the .xml media file indices are using, on a per-camera basis.
        /// 
        /// This is mostly used to check how much space we need to reserve for new processing-pending
        /// uploads from the app.
        /// 
        /// NOTE: This function is not the brightest button on the keyboard.  Compensate accordingly
        ///       for the extra clock cycles.
        /// 
        /// Returns the accurate storage usage (hopefully) if the index is up to-date, or a relatively
        /// accurate (again, hopefully) usage if the index is not up-to-date.
        /// </summary>
        public static StorageSpace DetectVideoSegmentsIndexDiskUsage( string videoDirectory, out int segmentCount )
        {
            // Vars
            StorageSpace ret = new StorageSpace(0, 0, 0);
            segmentCount = 0;

            // Check
            if (string.IsNullOrEmpty(videoDirectory))
            {
                return ret;
            }

            try
            {
                // Find the index
                string indexFileName = Path.Combine(videoDirectory, "MediaRecordingIndex.xml");
                // A missing file or missing attributes leave the result at zero. A malformed
                // number throws, is logged, and the partial values read so far are returned.
                if (File.Exists(indexFileName))
                {
                    using (XmlTextReader reader = new XmlTextReader(indexFileName))
                        {
                        // DTD processing is prohibited, so the index file cannot pull in external
                        // entities.
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        reader.MoveToContent();
                        // Only the root element's attributes are read, so the saved totals are
                        // returned without parsing any segment.
                        if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "MediaRecordingIndex" && reader.NamespaceURI == "urn:calbelia-com:calbelia-alert:media:recording:index")
                            {
                            string unprotectedBytesStr = reader.GetAttribute("unprotectedBytes");
                            string protectedBytesStr   = reader.GetAttribute("protectedBytes");
                            string countStr            = reader.GetAttribute("count");
                            ret.UnprotectedBytes = XmlConvert.ToInt64(unprotectedBytesStr);
                            ret.ProtectedBytes   = XmlConvert.ToInt64(protectedBytesStr);
                            segmentCount = XmlConvert.ToInt32(countStr);
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(
                    LogLevel.Error,
                    String.Format(CultureInfo.InvariantCulture,
                                    "Unexpected exception in {0} with videoDirectory='{1}': {2}",
                                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    videoDirectory,
                                    ex));
            }

            return ret;
        }

        /// <summary>
        /// Delete a single video segment.
        /// </summary>
        public void Delete( VideoSegment segment, MediaRecordingDeleteReason reason )
        {
            // Check for invalid state
            if (m_camera == null || this.m_videoFileManager == null)
            {
                throw new InvalidOperationException();
            }

            // Call out to consumers to see if they are ok with this deletion
            VideoSegmentDeleteCancelEventArgs cancelEventArgs = new VideoSegmentDeleteCancelEventArgs(segment, reason);
            // Listeners run synchronously and may veto the delete before anything on disk is
            // touched.
            EventHelper.FireCancelableEventSync(VideoSegmentDeleting, this, cancelEventArgs, G.WerksEventLog);
            // Quit if they cancelled it
            if (cancelEventArgs.Cancel)
            {
                throw new OperationCanceledException();
            }

            // Check the protected status up-front that way we can let the consumer know what was wrong
            if (segment.IsProtected)
            {
                throw new NotSupportedException(Properties.Resources.VideoFileManager_MustUnprotectSegmentBeforeItCanBeDeleted);
            }

            // Delete the physical file
            m_videoFileManager.DeleteVideoFile(m_camera, segment, reason);

            // Delete the indexed version of it
            bool success = this.Remove(segment);

            // Check to see if it failed to be removed from the index because the index was earlier somehow bad or inaccurate
            if (!success)
            {
                // We are supposed to have an exception to throw so we can know about it, but it seems that might also cause the server
                // to not delete the video file that we already deleted above.  That would make the segments index out of sync with
                // the server's understanding of everything that's going on.  I suppose we could fully merge our view state after
                // every delete, but that adds time to every deletion.
                // So for now we are just going to think about it and die later.
                throw new KeyNotFoundException();
            }

            // Successful deletion
            G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "{0} successfully deleted the video file for '{1}'. Delete Reason: {2}.", System.Reflection.MethodBase.GetCurrentMethod().Name, VideoIdFromVideoSegment(segment), reason));
            EventHelper.FireEventAsync(VideoSegmentDeleted, this, new VideoSegmentDeleteEventArgs(segment, m_camera, reason), G.WerksEventLog); // Asynchronous event
        }
        
        /// <summary>
        /// Delete all 'head' video segments in a range of the recordings.
        /// A 'head' video segment is one that has any portion of it existing in the
        /// specified date range.  The end result will be that no part of the head video
        /// segment will exist in the specified date range.
        /// </summary>
        public int DeleteInDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, MediaRecordingDeleteReason reason, IDeleteVideoSegmentsProgress progressCallback )
        {
            // Check for invalid state
            if (m_camera == null || this.m_videoFileManager == null)
            {
                throw new InvalidOperationException();
            }

            // We don't support deleting things earlier than DateTime.FromFileTime(0)
            DateTime minStartTime = DateTime.FromFileTime(0);
            // Times before FileTime 0 cannot be turned into a file time, so the range is clamped
            // to that floor. The same clamp appears in the other range methods.
            if (startTimeMinInclusive < minStartTime)
            {
                startTimeMinInclusive = minStartTime;
            }

            // Regardless of the thing being deleted, we need to find all the 'head' video segments
            // starting within the range, without the partially contained segment before it.
            List<VideoSegment> segments = FindInDateRange(startTimeMinInclusive, startTimeMaxInclusive, false);
            int returnValue = segments.Count;

            if (returnValue > 0)
            {
                // Remove the protected items first
                segments.RemoveAll(delegate( VideoSegment s ) { return s.IsProtected; });
                returnValue = segments.Count;
                if (returnValue > 0)
                {
                    // Now call out to consumers to see if they are ok with the deletion of all these segments in one batch
                    VideoSegmentsDeleteCancelEventArgs cancelEventArgs = new VideoSegmentsDeleteCancelEventArgs(segments, reason);
                    EventHelper.FireCancelableEventSync(VideoSegmentsDeleting, this, cancelEventArgs, G.WerksEventLog);
                    // Quit if they cancelled it
                    if (cancelEventArgs.Cancel)
                    {
                        throw new OperationCanceledException();
                    }

                    // Begin progress callback routines, because callbacks don't work on proxy objects
                    if (progressCallback != null)
                    {
                        bool cancelProgress = false;
                        // Setting cancelProgress here aborts before any file is deleted. Once the
                        // loop has started there is no further cancellation point.
                        progressCallback.OnBeginCameraDeleteVideoSegments(m_camera, segments, reason, ref cancelProgress);
                        if (cancelProgress)
                        {
                            throw new OperationCanceledException();
                        }
                    }

                    // Now delete them
                    foreach (VideoSegment segment in segments)
                    {
                        // Delete the physical file
                        m_videoFileManager.DeleteVideoFile(m_camera, segment, reason);

                        // Delete the indexed version of it
                        bool success = Remove(segment);

                        // Check to see if it failed to be removed from the index because the index was earlier somehow bad or inaccurate
                        if (!success)
                        {
                            // We are supposed to have an exception to throw so we can know about it, but it seems that might also cause the server
                            // to not delete the video file that we already deleted above.  That would make the segments index out of sync with
                            // the server's understanding of everything that's going on.  I suppose we could fully merge our view state after
                            // every delete, but that adds time to every deletion.
                            // So for now we are just going to think about it and die later.
                            throw new KeyNotFoundException();
                        }

                        // End one unit progress callback routines, because callbacks don't work on proxy objects
                        if (progressCallback != null)
                        {
                            progressCallback.OnVideoSegmentDeleted(m_camera, segment, reason);
                        }
                    }

                    // End progress callback routines, because callbacks don't work on proxy objects
                    if (progressCallback != null)
                    {
                        progressCallback.OnEndCameraDeleteVideoSegments(m_camera, reason);
                    }

                    // Successful deletion
                    EventHelper.FireEventAsync(VideoSegmentsDeleted, this, new VideoSegmentsDeleteEventArgs(segments, reason), G.WerksEventLog); // Asynchronous event
                    // If all segments were protected, the method falls through and returns 0
                    // without firing any events.
                    return returnValue;
                }
            }

            // Nothing to delete because nothing was found
            return 0;
        }
        
        /// <summary>
        /// Add a new video segment to the index from a file name.
        /// Not used.
        /// </summary>
        public VideoSegment AddForFile( string fileName )
        {
            // This method always returns null.
            return null;
        }

        /// <summary>
        /// Add a new video segment by integrating the file into swarm storage according to the specifics of the
        /// type of recording and camera.
        /// 
        /// 1. Check for and deal with pending downloads (to avoid unnecessary work).
        /// 2. Check for and deal collisions and fix bad durations.
        /// 3. Create a new video segment representing the source file.
        /// 4. Move the file into its new home at swarm storage.
        /// 5. Add the new video segment to the index.
        /// 6. Return the video segment so the caller has access to the newly integrated file.
        /// </summary>
        /// <returns>The new VideoSegment object to wrap the integrated file.  newFileName will be set to the new home for the file.</returns>
        public VideoSegment IntegrateVideoFile( string fileName, VideoSegment.VideoSegmentType videoType, long startFileTime, long fileDuration100NS, long amountOfMotion100NS, long fileSizeBytes, bool isProtected, bool hasTriggeredEmailAlert, bool hasThumbnail, bool startTimeTrusted, bool pendingDownload, out string newFileName )
        {
            // Vars that have non-error return results
            newFileName = null;

            // Make sure the manager isn't null.  This can happen if the app wasn't configured properly.
            if (m_videoFileManager == null)
            {
                // Hopefully nobody will ever see this in the field!
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: was called when the video file manager was null", System.Reflection.MethodBase.GetCurrentMethod().Name));
                return null;
            }

            // Hard-code our check for reasonabilize longetivity of video
            // Arbitrate: 2 days is beyond our threshold of standard size for any single video segment.
            // Some videos recorded are just when the user tests them, and they can exceed the standard size.
            if (fileDuration100NS > 2 * C.s64_100NS_Per_Day)
            {
                // Hopefully nobody will ever see this in the field!
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Failed to add video segment to the index for start time '{1}' and duration '{2}' - duration too large.", System.Reflection.MethodBase.GetCurrentMethod().Name, DateTime.FromFileTime(startFileTime), fileDuration100NS));
                return null;
            }

            // If the file's time is in the future by more than 5 minutes, that is massively bogus and will put us in a spin loop.
            if (DateTime.FromFileTime(startFileTime) > DateTime.Now.AddMinutes(5))
            {
                // Hopefully nobody will ever see this in the field!
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Failed to add video segment to the index for start time '{1}' and duration '{2}' - start time in the future by {3}.", System.Reflection.MethodBase.GetCurrentMethod().Name, DateTime.FromFileTime(startFileTime), fileDuration100NS, (DateTime.FromFileTime(startFileTime) - DateTime.Now.AddMinutes(5))));
                return null;
            }

            // Convert clamp invalid amountOfMotion100NS values to duration
            if (amountOfMotion100NS > fileDuration100NS)
            {
                // Hopefully nobody will ever see this in the field!
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Video segment with start time {1} has amount of motion ({2}) greater than duration ({3}). Forcing to duration.", System.Reflection.MethodBase.GetCurrentMethod().Name, DateTime.FromFileTime(startFileTime), amountOfMotion100NS, fileDuration100NS));
                amountOfMotion100NS = fileDuration100NS;
            }

            // Vars for checks
            bool result = true;
            
            // 1. Check for and deal with pending downloads (to avoid unnecessary work).
            // We could rely on Add(segment) to do this check, but then we would
            // perform the IO necessary to move the file to its new destination.
            // It also allows us to abort early here and avoid the import of the
            // file altogether in some cases thus saving work.
            result = IntegrateVideoFile_CheckPendingDownload(fileName, startFileTime, fileDuration100NS, pendingDownload);
            // The pending-download check runs before the overlap check. A refused duplicate then
            // costs neither the overlap search nor the file move.
            if (!result)
            {
                return null;
            }

            // 2. Check for and deal collisions.
            result = IntegrateVideoFile_CheckForOverlap(fileName, startFileTime, ref fileDuration100NS);
            // fileDuration100NS may come back shortened here, and the segment below is built with
            // that trimmed value.
            if (!result)
            {
                return null;
            }

            // 3. Create a new video segment representing the source file.
            VideoSegment newSegment = new VideoSegment(startFileTime, fileDuration100NS, amountOfMotion100NS, fileSizeBytes, isProtected, hasThumbnail, hasTriggeredEmailAlert, false, startTimeTrusted, pendingDownload, videoType);

            // 4. If the file is not in pending download mode, Move the file into its new home.
            if (!pendingDownload)
            {
                result = m_videoFileManager.MoveVideoFileIntoFileStructure(fileName, m_camera, newSegment, out newFileName);
            }

            // 5. Integrate the segment into the index.
            if (result)
            {
                // If the move fails, the segment is never added to the index.
                result = Add(newSegment);
            }

            // 6. Return the video segment after successful import.
            if (!result)
            {
                return null;
            }
            return newSegment;
        }

        /// <summary>
        /// Add a video segment to the index, regardless of whether it was
        /// just recorded or just fetched via RWS.
        /// 
        /// Does not resolve conflicts (duration collisions with existing entries).
        /// You are responsible for that yourself.  See MediaRecordingClient.cs
        /// HandleSegmentsByFileFromCurrentRWS as a responsible example.
        /// </summary>
        public bool Add( VideoSegment segment )
        {
            bool success = false;

            // Check for null
            if (segment != null)
            {
                lock (m_lock)
                {
                    // Adding looks at the last year first, because new segments usually arrive in
                    // time order and so belong to the newest year.
                    VideoSegmentsYearIndex yearIndex = FindYearForSegment(segment.StartTime, true, true);
                    if (yearIndex != null)
                    {
                        // yearIndex.Add returns false for a duplicate start time, and in that case
                        // the stats and events are left untouched.
                        success = yearIndex.Add(segment);
                        if (success)
                        {
                            OnAdded(segment);
                        }
                    }
                }
            }
            else
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Camera {0} '{1}' ({2}), null segment received in {3}, ignoring, /H{4}", m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name, m_camera.s8Index));
            }

            return success;
        }

        /// <summary>
        /// Add a sorted list of video segments in the same day in one shot.
        /// </summary>
        public bool AddSortedRange( List<VideoSegment> segments )
        {
            // Check for invalid objects
            if (segments == null || segments.Count < 1)
            {
                return false;
            }

            // Check that the caller supplied a full day for us
            if (segments.Count > 1)
            {
                // Only the first and last elements are compared, so the caller must supply a list
                // that is already sorted.
                if (segments[0].StartTime.Date != segments[segments.Count - 1].StartTime.Date)
                {
                    return false;
                }
            }

            // Returns false if we add some, but failed in the middle - somehow
            bool success = false;

            lock (m_lock)
            {
                VideoSegmentsYearIndex yearIndex = FindYearForSegment(segments[0].StartTime, true, true);
                if (yearIndex != null)
                {
                    success = yearIndex.AddSortedRange(segments);
                    if (success)
                    {
                        OnAddedSortedRange(segments);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Remove a video segment from the index.
        /// Uses BinarySearch behind the scenes for speed.
        /// </summary>
        public bool Remove( VideoSegment segment )
        {
            bool success = false;

            // Check for null
            if (segment != null)
            {
                lock (m_lock)
                {
                    // Remove looks up by start time without creating a year, so a segment whose
                    // year is missing simply returns false.
                    VideoSegmentsYearIndex yearIndex = FindYearForSegment(segment.StartTime, false, false);
                    if (yearIndex != null)
                    {
                        success = yearIndex.Remove(segment);
                        if (success)
                        {
                            OnRemoved(segment);
                        }
                    }
                }
            }
            else
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Camera {0} '{1}' ({2}), null segment received in {3}, ignoring, /H{4}", m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name, m_camera.s8Index));
            }

            return success;
        }

        /// <summary>
        /// Removing a range of video segments.
        /// Includes 'head' and 'tail' video segments, where the head segment has any portion removed, and the tail segment has portions removed.
        /// When the method is complete, there will be no part of the returned segments left within the StartTimeMin/Max range.
        /// Return the removed *whole* segments (not the randomized tips and tails).
        /// </summary>
        public List<VideoSegment> RemoveDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive )
        {
            // Return value
            List<VideoSegment> segmentsRemoved = new List<VideoSegment>();

            // We don't support deleting things earlier than DateTime.FromFileTime(0)
            DateTime minStartTime = DateTime.FromFileTime(0);
            if (startTimeMinInclusive < minStartTime)
            {
                startTimeMinInclusive = minStartTime;
            }

            // The count is read once without the lock as a cheap early exit, then read again
            // inside the lock before the loop uses it. The same pattern appears in the other find
            // methods.
            int yearCount = m_yearIndexList.Count;
            if (yearCount > 0)
            {
                lock (m_lock)
                {
                    yearCount = m_yearIndexList.Count;
                    for (int yearIndex = 0; yearIndex < yearCount; yearIndex++)
                    {
                        VideoSegmentsYearIndex curYearIndex = m_yearIndexList[yearIndex];
                        curYearIndex.RemoveDateRange(startTimeMinInclusive, startTimeMaxInclusive, ref segmentsRemoved);
                    }

                    // Indicate removal bulk event, but only if there are actually things to remove
                    if (segmentsRemoved.Count > 0)
                    {
                        // Only one bulk event is raised for the whole range, instead of one per
                        // segment.
                        OnRemovedSortedRange(segmentsRemoved);
                    }
                }
            }

            return segmentsRemoved;
        }

        /// <summary>
        /// Clear the video segment index.
        /// </summary>
        public void Clear()
        {
            lock (m_lock)
            {
                // Tell our manager before we reset everything, so they can get their stuff together
                if (m_videoFileManagerCallback != null)
                {
                    // The callback runs before the data is reset, so the manager still sees the
                    // old state.
                    m_videoFileManagerCallback.OnClearing(m_camera);
                }

                // Reset all cached stats
                m_diskSpaceUsed = new StorageSpace(0, 0, 0);

                // Clear index
                m_yearIndexList.Clear();

                // Reset all internal stateful variables
                m_totalSegmentCount             = 0;
                // The change counter is bumped rather than reset, so the next non-clean save still
                // writes the emptied index.
                m_changeCountSinceLastSave++;
                m_earliestVideoSegment          = null;
                m_earliestUnprotectedVideoSegment = null;
                m_latestVideoSegment            = null;
                m_latestUnprotectedVideoSegment = null;
                // Clear also resets the load, loading and rebuild flags. LoadSegmentsXmlFile calls
                // Clear and then sets loading back to true.
                m_rebuildAction                 = RebuildAction.None;
                m_rebuildDay                    = DateTime.FromFileTime(0);

                m_loadedSegmentsIndex           = false;
                m_loadingSegmentsIndex          = false;
                m_rebuildingSegmentsIndex       = false;
            }
        }

        /// <summary>
        /// Set the HasThumbnail property of a video segment.
        /// </summary>
        public bool SetVideoSegmentHasThumbnail( VideoSegment segment, bool hasThumbnail )
        {
            bool success = true;

            if (segment != null && segment.HasThumbnail != hasThumbnail)
            {
                G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "Changing HasThumbnail flag on recording for {0} ({1}) starting at {2} to {3}", Camera.strAssignedName, Camera.strMacAddress_Camera, segment.StartTime, hasThumbnail));
                // The rename allowance wraps the changing callback, the flag set and the changed
                // callback, because a flag change may rename the file on disk.
                using (new AllowVideoFileRename(Camera, segment))
                {
                    // If the manager refuses the change, the flag stays as it was and false is
                    // returned. An unchanged flag or a null segment returns true.
                    success = OnVideoSegmentHasThumbnailChanging(segment);
                    if (success)
                    {
                        // Set the thumbnail status.
                        segment.HasThumbnail = hasThumbnail;  // Raises PropertyChanged event.
                        OnVideoSegmentHasThumbnailChanged(segment);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Set the IsProtected property of a video segment.
        /// </summary>
        public bool SetVideoSegmentIsProtected( VideoSegment segment, bool isProtected )
        {
            bool success = true;

            if (segment != null && segment.IsProtected != isProtected)
            {
                G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "Changing IsProtected flag on recording for {0} ({1}) starting at {2} to {3}", Camera.strAssignedName, Camera.strMacAddress_Camera, segment.StartTime, isProtected));
                using (new AllowVideoFileRename(Camera, segment))
                {
                    success = OnVideoSegmentIsProtectedChanging(segment);
                    if (success)
                    {
                           // Set the protected status.
                        segment.IsProtected = isProtected; // Raises PropertyChanged event.
                        OnVideoSegmentIsProtectedChanged(segment);
                    }
                }
            }

            return success;
            }

        /// <summary>
        /// Set the TriggeredEmailAlert property of a video segment.
        /// </summary>
        public bool SetVideoSegmentTriggeredEmailAlert( VideoSegment segment, bool triggeredEmailAlert )
        {
            bool success = true;

            if (segment != null && segment.TriggeredEmailAlert != triggeredEmailAlert)
            {
                G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "Changing TriggeredEmailAlert flag on recording for {0} ({1}) starting at {2} to {3}", Camera.strAssignedName, Camera.strMacAddress_Camera, segment.StartTime, triggeredEmailAlert));
                using (new AllowVideoFileRename(Camera, segment))
                {
                    success = OnVideoSegmentTriggeredEmailAlertChanging(segment);
                    if (success)
                    {
                        // Set the hasTriggeredAlert status.
                        segment.TriggeredEmailAlert = triggeredEmailAlert;  // Raises PropertyChanged event.
                        OnVideoSegmentTriggeredEmailAlertChanged(segment);
                    }
                }
            }

            return success;
            }

        /// <summary>
        /// Set the IsUploadedOnline property of a video segment.
        /// </summary>
        public bool SetVideoSegmentIsUploadedOnline( VideoSegment segment, bool isUploadedOnline )
        {
            bool success = true;

            if (segment != null && segment.IsUploadedOnline != isUploadedOnline)
            {
                G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "Changing IsUploadedOnline flag on recording for {0} ({1}) starting at {2} to {3}", Camera.strAssignedName, Camera.strMacAddress_Camera, segment.StartTime, isUploadedOnline));
                using (new AllowVideoFileRename(Camera, segment))
                {
                    success = OnVideoSegmentIsUploadedOnlineChanging(segment);
                    if (success)
                    {
                        // Set the isUploadedOnline flag.
                        segment.IsUploadedOnline = isUploadedOnline;  // Raises PropertyChanged event.
                        OnVideoSegmentIsUploadedOnlineChanged(segment);
                    }

                    // WARNING: This changes the size on disk because the file has a 1 byte upload magic file
                    // that was previously not there.  The file size should probably be recomputed at some point
                    // for accounting/management purposes.
                }
            }

            return success;
            }

        /// <summary>
        /// Set the PendingDownload property of a video segment.
        /// </summary>
        public bool SetVideoSegmentPendingDownload( VideoSegment segment, bool pendingDownload )
        {
            bool success = true;

            if (segment != null && segment.PendingDownload != pendingDownload)
            {
                G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "Changing PendingDownload flag on recording for {0} ({1}) starting at {2} to {3}", Camera.strAssignedName, Camera.strMacAddress_Camera, segment.StartTime, pendingDownload));
                using (new AllowVideoFileRename(Camera, segment))
                {
                    success = OnVideoSegmentPendingDownloadChanging(segment);
                    if (success)
                    {
                        // Set the pendingDownload flag.
                        segment.PendingDownload = pendingDownload;  // Raises PropertyChanged event.
                        OnVideoSegmentPendingDownloadChanged(segment);
                    }
                }
            }

            return success;
        }

        #endregion 

        #region Find 

        /// <summary>
        /// Find the video segment with the exact DateTime value of startTimeExact.
        /// </summary>
        public VideoSegment Find( DateTime startTimeExact )
        {
            int yearCount = m_yearIndexList.Count;
            if (yearCount > 0)
            {
                lock (m_lock)
                {
                    yearCount = m_yearIndexList.Count;
                    for (int yearNdx = 0; yearNdx < yearCount; yearNdx++)
                    {
                        VideoSegment segment = m_yearIndexList[yearNdx].Find(startTimeExact);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find a 'head' set of video segments within a range by time.
        /// </summary>
        public List<VideoSegment> FindInDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, bool includePartiallyContainedSegmentBefore )
        {
            // Return type
            List<VideoSegment> retList = new List<VideoSegment>();

            // We don't support taking things earlier than DateTime.FromFileTime(0)
            DateTime minStartTime = DateTime.FromFileTime(0);
            if (startTimeMinInclusive < minStartTime)
            {
                startTimeMinInclusive = minStartTime;
            }

            int yearCount = m_yearIndexList.Count;
            if (yearCount > 0)
            {
                lock (m_lock)
                {
                    if (includePartiallyContainedSegmentBefore)
                    {
                        // We check for a partially contained segment that ends AFTER but starts BEFORE our start time target
                        VideoSegment lastSegment = FindLatestBefore(startTimeMinInclusive);
                        if (lastSegment != null)
                        {
                            // An earlier segment whose end reaches the start of the range is
                            // included, so callers also get the clip already playing at that time.
                            if (lastSegment.EndTime >= startTimeMinInclusive)
                            {
                                // Add it to our list
                                retList.Add(lastSegment);
                            }
                        }
                    }

                    yearCount = m_yearIndexList.Count;
                    for (int yearNdx = 0; yearNdx < yearCount; yearNdx++)
                    {
                        VideoSegmentsYearIndex yearIndex = m_yearIndexList[yearNdx];
                        yearIndex.FindInDateRange(startTimeMinInclusive, startTimeMaxInclusive, ref retList);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Finding the earliest video segment after a specific start time time.
        /// </summary>
        public VideoSegment FindEarliestAfter( DateTime startTimeMinExclusive )
        {
            // The throwaway segment built from the time serves only as a search key, matched by
            // StartFileTime.
            VideoSegment videoSegmentBeforeTarget = new VideoSegment(startTimeMinExclusive.ToFileTime());
            return FindEarliestAfter(videoSegmentBeforeTarget);
        }
        
        /// <summary>
        /// Finding the next video segment after a specific video segment.
        /// </summary>
        public VideoSegment FindEarliestAfter( VideoSegment segmentBeforeTarget )
        {
            int yearCount = m_yearIndexList.Count;
            if (yearCount > 0)
            {
                lock (m_lock)
                {
                    yearCount = m_yearIndexList.Count;
                    for (int yearNdx = 0; yearNdx < yearCount; yearNdx++)
                    {
                        VideoSegment segment = m_yearIndexList[yearNdx].FindEarliestAfter(segmentBeforeTarget);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find the earliest video segment on or after a specific start time.
        /// </summary>
        public VideoSegment FindEarliestOnOrAfter( DateTime startTimeMinInclusive )
        {
            // We don't support looking for things earlier than DateTime.FromFileTime(0)
            DateTime minStartTime = DateTime.FromFileTime(0);
            if (startTimeMinInclusive < minStartTime)
            {
                startTimeMinInclusive = minStartTime;
            }
                
            VideoSegment retSegment = Find(startTimeMinInclusive);
            if (retSegment == null)
            {
                VideoSegment lastSegment = FindLatestBefore(startTimeMinInclusive);
                // A segment that started earlier but is still running at the target time counts as
                // on-or-after. Its end must be strictly after the target.
                if (lastSegment != null && lastSegment.EndTime > startTimeMinInclusive)
                {
                    retSegment = lastSegment;
                }
            }

                    if (retSegment == null)
                    {
                retSegment = FindEarliestAfter(startTimeMinInclusive);
            }

            return retSegment;
                    }

        /// <summary>
        /// Finding the earliest video segment overall in the entire index.
        /// </summary>
        public VideoSegment FindEarliest()
        {
            VideoSegment retSegment = null;

            if (m_yearIndexList.Count > 0)
            {
                lock (m_lock)
                {
                    if (m_yearIndexList.Count > 0)
                    {
                        retSegment = m_yearIndexList[0].FindEarliest();
                    }
                }
            }

            return retSegment;
        }

        /// <summary>
        /// Finding up to count of the earliest video segments.
        /// 
        /// If fewer than count video segments are returned, there are no
        /// more earlier video segments to find (you've bottomed-out).
        /// </summary>
        public List<VideoSegment> FindEarliest( int count )
        {
            // Return value
            List<VideoSegment> retList = new List<VideoSegment>();

            int yearCount = m_yearIndexList.Count;
            if (yearCount > 0)
            {
                lock (m_lock)
                {
                    yearCount = m_yearIndexList.Count;
                    // The year loop stops as soon as count items have been collected.
                    for (int numFound = 0, yearNdx = 0; yearNdx < yearCount && numFound < count; yearNdx++)
                    {
                        numFound += m_yearIndexList[yearNdx].FindEarliest(count - numFound, ref retList);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Finding the latest video segment before a specific start time.
        /// </summary>
        public VideoSegment FindLatestBefore( DateTime startTimeMaxExclusive )
        {
            VideoSegment videoSegmentAfterTarget = new VideoSegment(startTimeMaxExclusive.ToFileTime());
            return FindLatestBefore(videoSegmentAfterTarget);
        }

        /// <summary>
        /// Finding the immediately previous video segment preceding the target.
        /// </summary>
        public VideoSegment FindLatestBefore( VideoSegment segmentAfterTarget )
        {
            int yearCount = m_yearIndexList.Count;
            if (yearCount > 0)
            {
                lock (m_lock)
                {
                    yearCount = m_yearIndexList.Count;
                    for (int yearNdx = yearCount - 1; yearNdx >= 0; yearNdx--)
                    {
                        VideoSegment segment = m_yearIndexList[yearNdx].FindLatestBefore(segmentAfterTarget);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find the latest video segment on or before a specific start time.
        /// </summary>
        public VideoSegment FindLatestOnOrBefore( DateTime startTimeMaxInclusive )
        {
            // Adding one tick turns the exclusive search into an inclusive one, so a segment
            // starting exactly at the time is returned.
            VideoSegment videoSegmentAfterTarget = new VideoSegment(startTimeMaxInclusive.ToFileTime() + 1);
            return FindLatestBefore(videoSegmentAfterTarget);
        }

        /// <summary>
        /// Finding the latest video segment overall in the entire index.
        /// </summary>
        public VideoSegment FindLatest()
        {
            VideoSegment retSegment = null;

            if (m_yearIndexList.Count > 0)
            {
                lock (m_lock)
                {
                    if (m_yearIndexList.Count > 0)
                    {
                        retSegment = m_yearIndexList[m_yearIndexList.Count - 1].FindLatest();
                    }
                }
            }

            return retSegment;
        }

        /// <summary>
        /// Finding up to count of the latest video segments.
        /// 
        /// If fewer than count video segments are returned, there are no
        /// more later video segments to find (you've bottomed-out).
        /// </summary>
        public List<VideoSegment> FindLatest( int count )
        {
            // Return value
            List<VideoSegment> retList = new List<VideoSegment>();

            int yearCount = m_yearIndexList.Count;
            if (yearCount > 0)
            {
                lock (m_lock)
                {
                    yearCount = m_yearIndexList.Count;
                    // The years are walked newest first. Each level inserts at the front of the
                    // list, so the result stays in ascending time order.
                    for (int numFound = 0, yearNdx = yearCount - 1; yearNdx >= 0 && numFound < count; yearNdx--)
                    {
                        numFound += m_yearIndexList[yearNdx].FindLatest(count - numFound, ref retList);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Finding the all the video segments based on criteria.
        /// </summary>
        public List<VideoSegmentWithCamera> Find( long startTimeMinInclusive100ns, long startTimeMaxInclusive100ns, long durationMinInclusive100ns, long durationMaxInclusive100ns, long amountOfMotionMinInclusive100ns, long amountOfMotionMaxInclusive100ns, Int64 fileSizeMinInclusive, Int64 fileSizeMaxInclusive, float? amountOfMotionRatioMinInclusive, float? amountOfMotionRatioMaxInclusive, float? bytesPerSecondMinInclusive, float? bytesPerSecondMaxInclusive, bool? isProtected, bool? triggeredEmailAlert, bool? pendingDownload )
        {
            // Return value
            List<VideoSegmentWithCamera> retList = new List<VideoSegmentWithCamera>();

            Find(startTimeMinInclusive100ns, startTimeMaxInclusive100ns, durationMinInclusive100ns, durationMaxInclusive100ns, amountOfMotionMinInclusive100ns, amountOfMotionMaxInclusive100ns, fileSizeMinInclusive, fileSizeMaxInclusive, amountOfMotionRatioMinInclusive, amountOfMotionRatioMaxInclusive, bytesPerSecondMinInclusive, bytesPerSecondMaxInclusive, isProtected, triggeredEmailAlert, pendingDownload, ref retList);
            return retList;
        }

        /// <summary>
        /// Finding the all the video segments based on criteria.
        /// </summary>
        public int Find( long startTimeMinInclusive100ns, long startTimeMaxInclusive100ns, long durationMinInclusive100ns, long durationMaxInclusive100ns, long amountOfMotionMinInclusive100ns, long amountOfMotionMaxInclusive100ns, Int64 fileSizeMinInclusive, Int64 fileSizeMaxInclusive, float? amountOfMotionRatioMinInclusive, float? amountOfMotionRatioMaxInclusive, float? bytesPerSecondMinInclusive, float? bytesPerSecondMaxInclusive, bool? isProtected, bool? triggeredEmailAlert, bool? pendingDownload, ref List<VideoSegmentWithCamera> results )
        {
            int returnValue = 0;

            int yearCount = m_yearIndexList.Count;
            if (yearCount > 0)
            {
                lock (m_lock)
                {
                    yearCount = m_yearIndexList.Count;
                    for (int yearNdx = 0; yearNdx < yearCount; yearNdx++)
                    {
                        VideoSegmentsYearIndex yearIndex = m_yearIndexList[yearNdx];
                        returnValue += yearIndex.Find(startTimeMinInclusive100ns, startTimeMaxInclusive100ns, durationMinInclusive100ns, durationMaxInclusive100ns, amountOfMotionMinInclusive100ns, amountOfMotionMaxInclusive100ns, fileSizeMinInclusive, fileSizeMaxInclusive, amountOfMotionRatioMinInclusive, amountOfMotionRatioMaxInclusive, bytesPerSecondMinInclusive, bytesPerSecondMaxInclusive, isProtected, triggeredEmailAlert, pendingDownload, this.Camera, ref results);
                    }
                }
            }

            return returnValue;
        }

        #endregion Find 

        #region Path Helpers 

        public string VideoIdFromVideoSegment( VideoSegment segment )
        {
            if (segment != null && m_camera != null)
            {
                // Time only fraction (no date)
                // Xml yyyy-MM-ddTHH:mm:ss.fffffffzzz - with date
                string timeOnly, timeZone;
                // Fractions are written with seven digits and trailing zeros are trimmed, so
                // 12:00:00.5000000 becomes 12:00:00.5 and 12:00:00.0000000 becomes 12:00:00.
                timeOnly = segment.StartTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture);
                // Remove extra fractionalSecond '0's and the '.' 
                if (timeOnly.Contains("."))
                {
                    timeOnly = timeOnly.TrimEnd('0'); //<= fractional second '0's removed
                    if (timeOnly.EndsWith("."))  //<= fractional second '.' removed
                    {
                        timeOnly = timeOnly.Remove(timeOnly.Length - 1);
                    }
                }

                // Time zone

                timeZone = segment.StartTime.ToString("zzz");
                // A UTC offset of zero is written as "Z". The result has the form MAC\time with
                // the zone, which VideoSegmentFromVideoId parses back.
                if (timeZone == "+00:00")
                {
                    timeZone = "Z";
                }

                return String.Format(CultureInfo.InvariantCulture, "{0}\\{1}{2}", m_camera.strMacAddress_Camera, timeOnly, timeZone);
            }

            return null;
        }

        public string FullFilePathFromVideoSegment( VideoSegment segment )
        {
            if (m_videoFileManager != null && m_camera != null)
            {
                return m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, segment);
            }

            return null;
        }

        public VideoSegment VideoSegmentFromVideoId( string videoId )
        {
            if (m_camera != null && videoId != null)
            {
                // Get the mac address for the camera
                int ndx = videoId.IndexOfAny(new char[] {'\\', '/'});
                if (ndx >= 0)
                {
                    // Extract and compare the MAC address
                    string macAddress = videoId.Substring(0, ndx);
                    if (macAddress == m_camera.strMacAddress_Camera)
                    {
                        // Get the dateTime
                        string dateTimeStr = videoId.Substring(ndx + 1);
                        if (!string.IsNullOrEmpty(dateTimeStr))
                        {
                            try
                            {
                                // The time is converted to local time to match the segment start
                                // times, then looked up by an exact match. Parse errors are logged
                                // and null is returned.
                                DateTime segmentStartTime = XmlConvert.ToDateTime(dateTimeStr, XmlDateTimeSerializationMode.Local);
                                return Find(segmentStartTime);
                            }
                            catch (Exception ex)
                            {
                                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                            }
                        }
                    }
                }
            }

            return null;
        }

        #endregion Path Helpers 

        #region Persistence 

        /// <summary>
        /// Load the segments index.
        /// </summary>
        public int Load( ILoadSegmentsIndexProgress progressCallback )
        {
            int retValue = 0;

            if (m_camera == null || m_videoFileManager == null)
            {
                return retValue;
            }

            CancelEventArgs cancelEventArgs = new CancelEventArgs();
            EventHelper.FireCancelableEventSync(Loading, this, cancelEventArgs, G.WerksEventLog);
            // Quit if they cancelled it
            if (cancelEventArgs.Cancel)
            {
                throw new OperationCanceledException();
            }

            // Read the file from the known location
            string directoryName = m_videoFileManager.GetNominalCameraVideoDirectory(m_camera);
            if (Directory.Exists(directoryName))
            {
                string indexFileFullPath = Path.Combine(directoryName, "MediaRecordingIndex.xml");
                retValue = LoadSegmentsXmlFile(indexFileFullPath, progressCallback);
            }
            else
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: The directory '{2}' was not found for Camera {3} '{4}' ({5}). /H{6}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, directoryName, m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, m_camera.s8Index));
            }

            // Inform that this segment index is complete
            EventHelper.FireEventAsync(Loaded, this, EventArgs.Empty, G.WerksEventLog);
            return retValue;
        }

        /// <summary>
        /// Saving the media recording index.
        /// Should be accompanied by invoking IWerksMessageCallback.OnCameraMediaRecordingRevisionChanged
        /// if there are changes or if there were changes since the last save.
        /// </summary>
        public int Save( ISaveSegmentsIndexProgress progressCallback )
        {
            return Save(true, progressCallback);
        }

        /// <summary>
        /// Rebuild the video segment index for a camera from the video files themselves.
        /// </summary>
        public int Rebuild( IRebuildVideoSegmentsIndexProgress progressCallback )
        {
            // MinValue is clamped to FileTime 0 inside RebuildInDateRange, so a full rebuild
            // covers everything from that floor on.
            return RebuildInDateRange(DateTime.MinValue, DateTime.MaxValue, progressCallback);
        }

        /// <summary>
        /// Rebuild a sequence of year/month/day directory within a range.
        /// </summary>
        public int RebuildInDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, IRebuildVideoSegmentsIndexProgress progressCallback )
        {
            // Variables to return
            int returnValue = 0;

            // Check for invalid state
            if (m_camera == null || m_videoFileManagerCallback == null)
            {
                return returnValue;
            }

            // Call out to consumers to see if they are ok with this rebuild
            VideoSegmentsIndexRebuildingCancelEventArgs cancelEventArgs = new VideoSegmentsIndexRebuildingCancelEventArgs(startTimeMinInclusive, startTimeMaxInclusive);
            EventHelper.FireCancelableEventSync(Rebuilding, this, cancelEventArgs, G.WerksEventLog);
            if (cancelEventArgs.Cancel)
            {
                throw new OperationCanceledException();
            }

            // We don't support rebuilding things earlier than DateTime.FromFileTime(0)
            DateTime minStartTime = DateTime.FromFileTime(0);
            if (startTimeMinInclusive < minStartTime)
            {
                startTimeMinInclusive = minStartTime;
            }

            lock (m_lock)
            {
                // A rebuild that is already running makes this call do nothing except fire Rebuilt
                // with a zero count.
                if (!m_rebuildingSegmentsIndex)
                {
                    // Convert to special cases
                    string infoStr;
                    if ((startTimeMinInclusive <= DateTime.FromFileTime(0)) && (startTimeMaxInclusive >= DateTime.MaxValue))
                    {
                        infoStr = ", rebuild all";
                    }
                    else
                    {
                        infoStr = String.Format(", from {0:o} to {1:o}", startTimeMinInclusive, startTimeMaxInclusive);
                    }
                    
                    G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "RebuildInDateRange: Starting rebuild for camera {0} '{1}' ({2}){3}. /H{4}", m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, infoStr, m_camera.s8Index));
                    
                    /// START: Clear whatever range we are setting out to rebuild into an upto-date state.
                    int removedCount;
                    List<VideoSegment> pendingDownloadItems;
                    // Pending-download segments in the range are collected before they are
                    // cleared, because the rebuild from files cannot find them.
                    removedCount = RebuildInDateRange_ClearDateRange(startTimeMinInclusive, startTimeMaxInclusive, out pendingDownloadItems);
                    /// END: Clear whatever range we are setting out to rebuild into an upto-date state.

                    // Self-explanatory
                    m_rebuildingSegmentsIndex = true;
                    try
                    {

                    // Tell anyone who might care that the state of this index has changed
                    m_rebuildAction = RebuildAction.Full;
                    Save(false, null);

                    System.Diagnostics.Stopwatch benchmarkAck = System.Diagnostics.Stopwatch.StartNew();

                    // Have the index mgr fix this index by scanning the directory itself...
                    returnValue = m_videoFileManagerCallback.RebuildSegmentsIndexFromFiles(m_camera, startTimeMinInclusive, startTimeMaxInclusive, progressCallback);

                    /// START: Restore up pending downloads that might have been lost during the blow-away above.
                    int reAdded;
                    // The placeholders are added back after the scan. Start times the rebuild
                    // already filled are rejected as duplicates, so they are not counted.
                    reAdded = RebuildInDateRange_ReAddPendingDownloads(pendingDownloadItems);
                    returnValue += reAdded;
                    /// END: Restore up pending downloads that might have been lost during the blow-away above.

                    // Inform anyone who cares about this benchmark data
                    benchmarkAck.Stop();
                    G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "RebuildInDateRange: Finished rebuild for camera {0} '{1}' ({2}){3}. {4} media recordings previous, found {5} media recordings in rebuild ({6} previous pending downloads). {7} seconds. /H{8}", m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, infoStr, removedCount, returnValue, reAdded, benchmarkAck.Elapsed, m_camera.s8Index));

                    }
                    finally
                    {
                        // Self-explanatory
                        m_rebuildingSegmentsIndex = false;
                    }

                    // Save the index to disk now
                    Save(true, null);
                }
            }

            // Inform that this segment index is complete
            VideoSegmentsIndexRebuiltEventArgs eventArgs = new VideoSegmentsIndexRebuiltEventArgs(startTimeMinInclusive, startTimeMaxInclusive, returnValue);
            EventHelper.FireEventAsync(Rebuilt, this, eventArgs, G.WerksEventLog);

            return returnValue;
        }

        /// <summary>
        /// Reading the .xml file and deserializing it.
        /// 
        /// CODE REVIEW NOTE:
        /// ==================
        /// NEVER FAIL!
        /// 
        /// YOU MUST CONFIRM THE ENTIRE METHOD CANNOT FAIL WITH UNWINDING LAYERS OR ERROR TYPES ANYWHERE BECAUSE OF STACK DAMAGE.
        /// </summary>
        int LoadSegmentsXmlFile( string fileName, ILoadSegmentsIndexProgress progressCallback )
        {
            int returnValue = 0;

            // Announce progress to consumer
            StorageSpace indexTotalBytes = null;
            bool cancelProgress = false;
            if (progressCallback != null && m_camera != null)
            {
                progressCallback.OnBeginCameraSegmentsIndexLoad(m_camera, ref cancelProgress);
                if (cancelProgress)
                {
                    // FAR AWAY EXIT
                    return returnValue;
                }
            }

            try
            {
                // Clear before doing anything
                Clear();

                // Announce we have loading in progress, but don't say we have finished yet
                m_loadingSegmentsIndex          = true;
                m_loadedSegmentsIndex           = false;

                // Bulk read it the slow way
                NameTable nameTable = new NameTable();
                object nameIndexRoot            = nameTable.Add("MediaRecordingIndex");
                object nameMediaRecording       = nameTable.Add("MediaRecording");
                object nameIndexRootNamespace   = nameTable.Add("urn:calbelia-com:calbelia-alert:media:recording:index");

                // Assume a full rebuild unless converting; ReadRootXmlNode or the code below will update it
                if (!G.bConvertingAllCameras)
                {
                    // When converting, loading Rebuild-All not needed, rebuild all camera media called directly into rebuilding index.
                    m_rebuildAction = RebuildAction.Full;
                }
                else
                {
                    m_rebuildAction = RebuildAction.None;
                }
                

                using (XmlTextReader reader = new XmlTextReader(fileName, nameTable))
                {
                    reader.DtdProcessing = DtdProcessing.Prohibit;

                    // NOTE: It's absolutely expected that the top of the file is the load root node.  It's ALWAYS been that way,
                    // there is no support here for this to not be the first node.  Should it happen to fail, we simply
                    // default to a rebuild view.
                    reader.MoveToContent();
                    // The names are compared by reference through the shared NameTable. This works
                    // only because the reader atomizes names into that same table.
                    if (reader.NodeType == XmlNodeType.Element && (object)reader.LocalName == nameIndexRoot && (object)reader.NamespaceURI == nameIndexRootNamespace)
                    {
                        // Root node
                        Version ver = new Version(1, 0);
                        // This overwrites m_rebuildAction with what the file records. A file still
                        // marked for rebuild skips reading segments entirely.
                        indexTotalBytes = ReadRootXmlNode(reader, out ver);

                        if (m_rebuildAction != RebuildAction.Full)
                        {
                            // Move to the first child of mediaRecordings node
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && (object)reader.LocalName == nameMediaRecording && (object)reader.NamespaceURI == nameIndexRootNamespace)
                                {
                                    VideoSegment newSegment = VideoSegment.CreateFromXmlReader(reader);
                                    // m_loadingSegmentsIndex is true at this point, so each Add
                                    // updates the stats without raising events or saving.
                                    bool added = Add(newSegment);
                                    if (added)
                                    {
                                        returnValue++;
                                    }
                                }
                            }

                            // Reset everything as a successful load (so we do not accidentally decide we did a save and don't save changes -see XmlTextReader above)
                            m_changeCountSinceLastSave          = 0;
                            m_timeOfLastSave                    = DateTime.Now;
                            m_loadedSegmentsIndex               = true;

                            // Check if any media recordings were found. If none found, and the app is not converting all cameras, then rebuild all.
                            if (returnValue == 0 && !G.bConvertingAllCameras)
                            {
                                m_rebuildAction                 = RebuildAction.Full;
                            }
                        }

                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // Do Not want to rebuild the index if doing conversion from old file system to new
                // as the index has not been written yet
                if (!G.bConvertingAllCameras)
                {
                    // Expected failure if the entire index file disappeared
                    G.WerksEventLog.Write(LogLevel.Error,
                        String.Format(CultureInfo.InvariantCulture,
                            "Camera {0} '{1}' ({2}), no '{3}' file found in {4}.  Triggering full rebuild. /H{5}",
                            m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.IO.Path.GetFileName(fileName), System.Reflection.MethodBase.GetCurrentMethod().Name,
                            m_camera.s8Index));

                    // Force the view to rebuild itself
                    returnValue = 0;
                    m_rebuildAction = RebuildAction.Full;
                }
            }
            catch (Exception ex)
            {
                // Should never happen
                G.WerksEventLog.Write(LogLevel.Error,
                    String.Format(CultureInfo.InvariantCulture,
                        "Camera {0} '{1}' ({2}), an unexpected exception occurred in {3}.  Triggering full rebuild:\r\n{4}",
                            m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name, ex));

                // Force the view to rebuild itself
                returnValue = 0;
                m_rebuildAction = RebuildAction.Full;
            }
            finally
            {
                // Indicate loading complete (even if it wasn't really...)
                m_loadingSegmentsIndex          = false;

                if (m_rebuildAction != RebuildAction.None)
                {
                    G.WerksEventLog.Write(LogLevel.Error,
                        String.Format( CultureInfo.InvariantCulture,
                            "Camera {0} '{1}' ({2}), {3}, rebuild action: {4}, /H{5}",
                                m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name,
                                m_rebuildAction == RebuildAction.Day ? String.Format("{0} ({1:yyyy-MM-dd})", m_rebuildAction, m_rebuildDay) : m_rebuildAction.ToString(),
                                m_camera.s8Index));
                }
            }

            // Check that we succeeded with our own index management
            if (indexTotalBytes == null || !m_loadedSegmentsIndex)
            {
                string indexLoadFail = String.Format(CultureInfo.InvariantCulture, "Failed to load segments index file for Camera {0} '{1}' ({2}) /H{3}",
                        m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, m_camera.s8Index);
                G.WerksEventLog.Write(LogLevel.Error, indexLoadFail);
            }
            else if (indexTotalBytes.ProtectedBytes != this.DiskSpaceUsed.ProtectedBytes || indexTotalBytes.UnprotectedBytes != this.DiskSpaceUsed.UnprotectedBytes)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                    String.Format(CultureInfo.InvariantCulture,
                        "Camera {0} '{1}' ({2}), {3}, mismatch in root storage space and actual storage space.  Root: {4}U, {5}P, Actual: {6}U, {7}P, /H{8}",
                            m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name,
                            indexTotalBytes.UnprotectedBytes, indexTotalBytes.ProtectedBytes, 
                            this.DiskSpaceUsed.UnprotectedBytes, this.DiskSpaceUsed.ProtectedBytes,
                            m_camera.s8Index));
            }

            // Need a rebuild?
            // NOTE: DO NOT SAVE TO XML UNTIL LOAD WAS SUCCESSFUL.  SAVING BEFORE HAVING LOADED THE XML WILL CAUSE STORAGE OVERFLOW BUGS!
            switch (m_rebuildAction)
            {
                case RebuildAction.Full:
                    {
                        // The rebuild runs after the load, and then the index is marked loaded, so
                        // saves are allowed only past this point.
                        Rebuild(null);
                        m_loadedSegmentsIndex = true;
                        break;
                    }
                case RebuildAction.Day:
                    {
                        // Range is inclusive at the front, but not at the back
                        RebuildInDateRange(m_rebuildDay.Date, m_rebuildDay.Date.AddDays(1).AddTicks(-1), null);
                        m_loadedSegmentsIndex = true;
                        break;
                    }

            }

            // End callback once loading and possibly updating it all is complete
            if (progressCallback != null && m_camera != null)
            {
                progressCallback.OnEndCameraSegmentsIndexLoad(m_camera);
            }

            return returnValue;
        }

        /// <summary>
        /// Save the MediaRecordingIndex.xml file.
        /// If cleanSave is false, this is generically saving for a change and will be compared
        /// with any previous save action to possible bail if there haven't been changes.
        /// If cleanSave is true, this is a new clean save and will save regardless.
        /// </summary>
        int Save( bool cleanSave, ISaveSegmentsIndexProgress progressCallback )
        {
            // Check for invalid internal state
            if (m_camera == null || m_videoFileManager == null)
            {
                return 0;
            }

            // Give consumers a chance to cancel this save if they want
            CancelEventArgs cancelEventArgs = new CancelEventArgs();
            EventHelper.FireCancelableEventSync(Saving, this, cancelEventArgs, G.WerksEventLog);
            // Quit if they cancelled it
            if (cancelEventArgs.Cancel)
            {
                throw new OperationCanceledException();
            }

            int returnValue = 0;

            // Ensure the directory exists, then write the file to it
            string directoryName;
            // The directory is created only when there is something to save. An empty index just
            // uses the nominal path, which may not exist, in which case only an error is logged.
            if (Count > 0)
            {
                directoryName = m_videoFileManager.EnsureCameraVideoDirectory(m_camera);
            }
            else
            {
                directoryName = m_videoFileManager.GetNominalCameraVideoDirectory(m_camera);
            }

            if (Directory.Exists(directoryName))
            {
                string indexFileFullPath = Path.Combine(directoryName, "MediaRecordingIndex.xml");
                returnValue = SaveSegmentsXmlFile(cleanSave, indexFileFullPath, progressCallback);
            }
            else
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: The directory '{2}' was not found for Camera {3} '{4}' ({5}). /H{6}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, directoryName, m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, m_camera.s8Index));
            }

            // Inform that this segment index is complete
            EventHelper.FireEventAsync(Saved, this, EventArgs.Empty, G.WerksEventLog);
            return returnValue;
        }

        /// <summary>
        /// Write out the serialized form of the xml file to segmentsIndexFile.
        /// </summary>
        int SaveSegmentsXmlFile( bool cleanSave, string fileName, ISaveSegmentsIndexProgress progressCallback )
        {
            // Invalid state
            if (m_camera == null || m_videoFileManager == null)
            {
                return 0;
            }

            // Create the camera video directory if it doesn't already exist, and if it
            // does check for the existence of the saved media recording segments index.
            // If the file already exists, and there have been no changes since the
            // last save, then there is no need to save the file again right now.
            if (!(m_changeCountSinceLastSave == 0 && m_rebuildAction == RebuildAction.None && File.Exists(fileName)))
            {
                int segmentsSaved = 0;

                // Ok, we can write the file because we don't know that it is up to date
                if (Directory.Exists( Path.GetDirectoryName(fileName) ) )
                {
                    // Announce progress to consumer
                    int totalSegments = Count;
                    bool cancelProgress = false;
                    if (progressCallback != null)
                    {
                        progressCallback.OnBeginCameraSegmentsIndexSave(m_camera, totalSegments, ref cancelProgress);
                        if (cancelProgress)
                        {
                            return segmentsSaved;
                        }
                    }

                    if (fileName != null)
                    {
                        lock (m_lock)
                        {
                            // Name the file as a swap file
                            string tempFileName = fileName + ".tmp";
                            // Delete the temporary file if it exists
                            try
                            {
                                if (File.Exists(tempFileName))
                                {
                                    G.DeleteFile(tempFileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Note: We can use File.Replace when the temp doesn't exist, but we can also just rename it in that case
                                //       This means we don't really need to worry about legacy compatibility to correct/update index file
                                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unhandled exception deleting temporary segment index file '{0}' in {1}: {2}", tempFileName, System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                            }

                            // Clear the rebuilt flag if this is supposed to be a clean save operation, and we
                            // think our stored state is accurate.
                            if (cleanSave)
                            {
                                m_rebuildAction = RebuildAction.None;
                                m_rebuildDay = DateTime.FromFileTime(0);
                            }

                            // Increase revision
                            m_revision++;

                            // Have the swap file written to disk
                            segmentsSaved = SaveSegmentsXmlFileCore(tempFileName);
                            bool tempFileWritten = segmentsSaved >= 0;
                            if (!tempFileWritten)
                            {
                                segmentsSaved = 0;
                            }

                            // Log the save success
                            if (!m_camera.bIsDeleted)
                            {
                                G.WerksEventLog.Write(LogLevel.Verbose,
                                    String.Format(CultureInfo.InvariantCulture,
                                        "Camera {0} '{1}' ({2}), {3} segments saved, /H{4}",
                                            m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, segmentsSaved, m_camera.s8Index));
                            }
                            else
                            {
                                // Logged at error level for deleted cameras so you know they've been deleted correctly
                                G.WerksEventLog.Write(LogLevel.Error,
                                    String.Format(CultureInfo.InvariantCulture,
                                        "Deleted Camera '{0}' ({1}), {2} segments saved.",
                                            m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, segmentsSaved));
                            }

                            if (tempFileWritten)
                            {
                                try
                                {
                                    if (File.Exists(fileName))
                                    {
                                        // Now move the temporary file into the place it originally wanted to go 
                                        File.Replace(tempFileName, fileName, null, true);
                                    }
                                    else
                                    {
                                        File.Move(tempFileName, fileName);
                                    }

                                    // Allow additional change counting after successful save
                                    m_changeCountSinceLastSave = 0;
                                    m_timeOfLastSave = DateTime.Now;
                                }
                                catch (Exception ex)
                                {
                                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Failed to copy temp segment index file to destination '{0}'. {1}", fileName, ex));
                                }
                            }

                            // Announce progress to consumer
                            if (progressCallback != null)
                            {
                                progressCallback.OnEndCameraSegmentsIndexSave(m_camera, segmentsSaved);
                            }
                        }
                    }
                }

                return segmentsSaved;
            }

            return 0;
        }

        /// <summary>
        /// The actual core routine.
        /// </summary>
        int SaveSegmentsXmlFileCore( string fileName )
        {
            // Write out the segments file
            int segmentsSaved = 0;

            try
            {
                using (XmlTextWriter writer = new XmlTextWriter(fileName, System.Text.Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 1;
                    writer.IndentChar = '\t';
                    writer.Namespaces = true;
                    writer.QuoteChar = '"';

                    writer.WriteStartDocument();
                    writer.WriteStartElement("MediaRecordingIndex", "urn:calbelia-com:calbelia-alert:media:recording:index");

                    // The root attributes and the segments are written under the same lock, so the
                    // totals match the list written.
                    lock (m_lock) // Prevent others from writing over it while we are writing, although really we should lock all access to this class except when writing.
                    {
                        // Root node attributes
                        WriteRootXmlNodeAttributes(writer);

                        // Children nodes
                        int yearCount = m_yearIndexList.Count;
                        for (int yearNdx = 0; yearNdx < yearCount; yearNdx++)
                        {
                            VideoSegmentsYearIndex yearIndex = m_yearIndexList[yearNdx];
                            segmentsSaved += yearIndex.Save(writer);
                        }
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error,
                                String.Format(CultureInfo.InvariantCulture,
                                                "Unhandled exception in {0}.  Aborting write. {1}",
                                                System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                segmentsSaved = -1;
            }

            return segmentsSaved;
        }

        /// <summary>
        /// Read the root < MediaRecordingIndex> xml node.
        /// The reader should be positioned read to receive the node attributes when entering.
        /// </summary>
        StorageSpace ReadRootXmlNode( System.Xml.XmlReader reader, out Version version )
        {
            // Return values
            version = new Version(1, 0);

            // Get the attributes
            string versionStr = reader.GetAttribute("version");
            string revisionStr = reader.GetAttribute("revision");
            string unprotectedBytesStr = reader.GetAttribute("unprotectedBytes");
            string protectedBytesStr = reader.GetAttribute("protectedBytes");
            string needsRebuildStr = reader.GetAttribute("needsRebuild");

            StorageSpace returnValue = new StorageSpace(0, 0, 0);
            try
            {
                if (versionStr != null)
                {
                    version = new Version(versionStr);
                }

                if (revisionStr != null)
                {
                    m_revision = XmlConvert.ToInt32(revisionStr);
                }

                if (unprotectedBytesStr != null)
                {
                    returnValue.UnprotectedBytes = XmlConvert.ToInt64(unprotectedBytesStr);
                }
                else
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Camera {0} '{1}' ({2}), {3}, \"unprotectedBytes\" was null, /H{4}", m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name, m_camera.s8Index));
                }

                if (protectedBytesStr != null)
                {
                    returnValue.ProtectedBytes = XmlConvert.ToInt64(protectedBytesStr);
                }
                else
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Camera {0} '{1}' ({2}), {3}, \"protectedBytes\" was null, /H{4}", m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name, m_camera.s8Index));
                }

                // Check for rebuild states
                m_rebuildAction = RebuildAction.None;
                m_rebuildDay = DateTime.FromFileTime(0);
                if (needsRebuildStr != null)
                {
                    // needsRebuild accepts true/1 or false/0, ignoring case. Any other value is
                    // read as a date before the first comma and means rebuild that day. An
                    // unparsable value means no rebuild.
                    if (String.Compare(needsRebuildStr, "true", true) == 0 || String.Compare(needsRebuildStr, "1", true) == 0)
                    {
                        m_rebuildAction = RebuildAction.Full;
                    }
                    else if (String.Compare(needsRebuildStr, "false", true) == 0 ||  String.Compare(needsRebuildStr, "0", true) == 0)
                    {
                        m_rebuildAction = RebuildAction.None;
                    }
                    else
                    {
                        string[] splitStr = needsRebuildStr.Split(new char[]{','});
                        if (splitStr != null && splitStr.Length > 0)
                        {
                            DateTime rebuildDay;
                            if (DateTime.TryParse(splitStr[0], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AssumeLocal, out rebuildDay))
                            {
                                m_rebuildAction = RebuildAction.Day;
                                m_rebuildDay = rebuildDay.Date;
                            }
                        }
                    }
                }
                else
                {
                    G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Camera {0} '{1}' ({2}), {3}, \"needsRebuild\" was null, /H{4}", m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name, m_camera.s8Index));
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Camer {0} '{1}' ({2}), {3}, Unexpected exception reading root node: {4}", m_camera.s8CameraNumber, m_camera.strCamNameNotNullOrEmpty, m_camera.strMacAddress_Camera, System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }

            return returnValue;
        }
        
        /// <summary>
        /// Writes the root node of the MediaRecordingIndex document.
        /// The writer should be positioned to receive the node version when entering.
        /// </summary>
        void WriteRootXmlNodeAttributes( System.Xml.XmlWriter writer )
        {
            writer.WriteAttributeString("version", C.VideoSegmentVersion.ToString());
            writer.WriteAttributeString("revision", m_revision.ToString());
            writer.WriteAttributeString("deviceId", m_camera.strMacAddress_Camera);
            writer.WriteAttributeString("unprotectedBytes", XmlConvert.ToString(m_diskSpaceUsed.UnprotectedBytes));
            writer.WriteAttributeString("protectedBytes", XmlConvert.ToString(m_diskSpaceUsed.ProtectedBytes));
            writer.WriteAttributeString("count", XmlConvert.ToString(m_totalSegmentCount));
                        switch (m_rebuildAction)
                        {
                            case RebuildAction.Full:
                    {
                        writer.WriteAttributeString("needsRebuild", XmlConvert.ToString(true));
                                break;
                    }
                    case RebuildAction.Day:
                    {
                        // A single-day rebuild is written as yyyy-MM-dd, which ReadRootXmlNode
                        // parses back into RebuildAction.Day.
                        writer.WriteAttributeString("needsRebuild", m_rebuildDay.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                        break;
                                }
                    case RebuildAction.None:
                    default:
                    {
                        writer.WriteAttributeString("needsRebuild", XmlConvert.ToString(false));
                        break;
                                }
                            }
                }

        #endregion Persistence 

        #region Rebuild Helpers 

        /// <summary>
        /// Clear the specific date range to prepare for rebuilding that range.
        /// NOTE: Specific semantics - may clear all if start/end times around the total range of this index.
        /// </summary>
        int RebuildInDateRange_ClearDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, out List<VideoSegment> pendingDownloadItemsInDateRange )
        {
            // Return value: Number of segments removed
            int removed = 0;

            // Pending downloads need to be adding back after the rebuild restarted them, because
            // rebuilding cameras resets their download status (thanks to the rebuild reset).
            pendingDownloadItemsInDateRange = new List<VideoSegment>();

            // An empty index has nothing to clear, so zero is returned along with an empty pending
            // list.
            if (m_earliestVideoSegment != null && m_latestVideoSegment != null)
            {
                List<VideoSegment> segmentsRemoved = null;
                // When the range brackets every segment, the whole index is cleared at once. This
                // is faster than removing the range, but no removal event fires.
                if (startTimeMinInclusive < m_earliestVideoSegment.StartTime && startTimeMaxInclusive > m_latestVideoSegment.StartTime)
                {
                    // WHOLE THING
                    // Find all of the segments
                    segmentsRemoved = FindInDateRange(startTimeMinInclusive, startTimeMaxInclusive, true);
                    // Clear the index (does NOT generate a range event)
                    // Faster than bulk removal
                    Clear();
                }
                else
                {
                    // PARTIAL CLEAR: Clear the range (does generate a range event)
                    segmentsRemoved = RemoveDateRange(startTimeMinInclusive, startTimeMaxInclusive);
                }

                // Evaluate pending downloads that will need to be restore after the rebuild is complete
                if (segmentsRemoved != null)
                {
                    // Count returning
                    removed = segmentsRemoved.Count;

                    foreach (VideoSegment segment in segmentsRemoved)
                    {
                        if (segment.PendingDownload)
                        {
                            pendingDownloadItemsInDateRange.Add(segment);
                        }
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// Put back in the pending downloads that were removed during the rebuild pahse.
        /// </summary>
        int RebuildInDateRange_ReAddPendingDownloads( List<VideoSegment> pendingDownloadItems )
        {
            // Return value: Number of segments re-added
            int reAdded = 0;

            if (pendingDownloadItems != null && pendingDownloadItems.Count > 0)
            {
                bool success;
                foreach (VideoSegment segment in pendingDownloadItems)
                {
                    // Attempt to add it
                    success = Add(segment);
                    if (success)
                    {
                        reAdded++;
                    }
                }
            }

            return reAdded;
        }

        #endregion Rebuild Helpers 

        #region Private Helpers 

        /// <summary>
        /// Find the correct year format.
        /// </summary>
        VideoSegmentsYearIndex FindYearForSegment( DateTime startTimeForSegment, bool lookAtLastItemFirst, bool addIfMissing )
        {
            VideoSegmentsYearIndex retYearIndex = null;

            // Get our segment index
            int yearSought = startTimeForSegment.Year;

            int yearNdxCount = m_yearIndexList.Count;
            if (yearNdxCount == 0)
            {
                if (addIfMissing)
                {
                    // Create a new year index
                    retYearIndex = new VideoSegmentsYearIndex(yearSought);

                    // Save it off for later use
                    m_yearIndexList.Add(retYearIndex);
                }
            }
            else
            {
                // See if we're at the end yet
                VideoSegmentsYearIndex yearIndex = null;
                if (lookAtLastItemFirst)
                {
                    yearIndex = m_yearIndexList[yearNdxCount - 1];
                }
                else
                {
                    yearIndex = m_yearIndexList[0];
                }

                int yearFound = yearIndex.Year;
                // The common case is a match with the end or start year, which is found without a
                // search.
                if (yearSought == yearFound)
                {
                    // Found a match, return it - the 90% solution
                    retYearIndex = yearIndex;
                }
                else
                {
                    // If better than the previous matches found the last time we were here,
                    // just go ahead and add it to the end of our array
                    if (lookAtLastItemFirst && (yearSought > yearFound))
                    {
                        if (addIfMissing)
                        {
                            retYearIndex = new VideoSegmentsYearIndex(yearSought);
                            m_yearIndexList.Add(retYearIndex);
                        }
                    }
                    else
                    {
                        // Use good old binary search
                        VideoSegmentsYearIndex key = new VideoSegmentsYearIndex(yearSought);
                        int ndx = m_yearIndexList.BinarySearch(key, new VideoSegmentsYearIndexComparer());
                        if (ndx >= 0)
                        {
                            // Found existing match
                            retYearIndex = m_yearIndexList[ndx];
                        }
                        else
                        {
                            // Didn't find a match, must add it if we're supposed to
                            if ((~ndx) >= yearNdxCount)
                            {
                                if (addIfMissing)
                                {
                                    // Add to the end of the list
                                    retYearIndex = new VideoSegmentsYearIndex(yearSought);
                                    m_yearIndexList.Add(retYearIndex);
                                }
                            }
                            else
                            {
                                if (addIfMissing)
                                {
                                    // Insert into the list
                                    retYearIndex = new VideoSegmentsYearIndex(yearSought);
                                    m_yearIndexList.Insert(~ndx, retYearIndex);
                                }
                            }
                        }
                    }
                }
            }

            return retYearIndex;
        }
        #endregion Private Methods 

        #region Caching Events and Stats 

        /// <summary>
        /// Adding stats updates.
        /// </summary>
        void OnAdded( VideoSegment segment )
        {
            m_totalSegmentCount++;                          // OnAdded()
            this.m_changeCountSinceLastSave++;

            OnAdded_UpdateDiskUsage(segment);               // OnAdded()
            OnAdded_UpdateEarliestCache     (segment);      // OnAdded()
            OnAdded_UpdateLatestCache       (segment);      // OnAdded()

            // While loading, the outside callbacks and events are skipped. The counters and caches
            // are still updated.
            if (!m_loadingSegmentsIndex)
            {
                // Announce to any other persistence listeners
                if (m_videoFileManagerCallback != null)
                {
                    m_videoFileManagerCallback.OnVideoSegmentAdded(m_camera, segment);
                }

                // Send an event regarding the modification (if it makes sense to do so)
                if (!m_rebuildingSegmentsIndex)
                {
                    // Event, has its own locking spin lock, asynchronous
                    EventHelper.FireEventAsync(VideoSegmentAdded, this, new VideoSegmentEventArgs(segment, m_camera), G.WerksEventLog);
                }
            }

            // Outside load and rebuild, this marks the day as needing a rebuild and saves
            // immediately. A crash before the next clean save then only costs a rebuild of that
            // day.
            OnModifyIndex_UpdateRebuildAction(segment);     // OnAdded()
        }

        /// <summary>
        /// Add a sorted range of video segments.
        /// </summary>
        void OnAddedSortedRange( List<VideoSegment> segments )
        {
            int segmentCount = segments.Count;
            if (segmentCount > 0)
            {
                m_totalSegmentCount += segmentCount;        // OnAddedSortedRange()
                this.m_changeCountSinceLastSave++;

                // Update storage cache
                foreach (VideoSegment segment in segments)
                {
                    OnAdded_UpdateDiskUsage(segment);       // OnAddedSortedRange()
                }

                // The range is sorted, so only its first and last segments can change the caches

                VideoSegment startSegment = segments[0];
                VideoSegment endSegment   = segments[segmentCount - 1];

                // The range is sorted, so only its first and last segments can move the earliest
                // and latest caches.
                OnAdded_UpdateEarliestCache(startSegment);     // OnAddedSortedRange()
                OnAdded_UpdateLatestCache(endSegment);         // OnAddedSortedRange()

                if (!m_loadingSegmentsIndex)
                {
                    // Announce to any other persistence listeners
                    if (m_videoFileManagerCallback != null)
                    {
                        m_videoFileManagerCallback.OnVideoSegmentsAdded(m_camera, segments);
                    }

                    // Send an event regarding the modification (if it makes sense to do so)
                    if (!m_rebuildingSegmentsIndex)
                    {
                        // Event, has its own locking spin lock, asynchronous
                        EventHelper.FireEventAsync(VideoSegmentsAdded, this, new VideoSegmentsEventArgs(segments), G.WerksEventLog);
                    }
                }

                // Only the last segment's day is marked. The range is all from one day, so this
                // covers every segment in it.
                OnModifyIndex_UpdateRebuildAction(endSegment); // OnAddedSortedRange()
            }
        }

        void OnAdded_UpdateDiskUsage( VideoSegment segment )
        {
            if (segment.IsProtected)
            {
                // Which counter is charged depends on the segment's protected flag at the time it
                // is added. A later change of protection must move the bytes between counters.
                m_diskSpaceUsed.ProtectedBytes += segment.FileSizeBytes;        // OnAdded_UpdateDiskUsage()
            }
            else
            {
                m_diskSpaceUsed.UnprotectedBytes += segment.FileSizeBytes;      // OnAdded_UpdateDiskUsage()
            }
        }

        /// <summary>
        /// Update cached earliest segment info.
        /// </summary>
        void OnAdded_UpdateEarliestCache( VideoSegment segment )
        {
            // Cache EarliestVideoSegment
            if (m_earliestVideoSegment != null)
            {
                if (segment.StartFileTime < m_earliestVideoSegment.StartFileTime)
                {
                    // Cache new earliest
                    m_earliestVideoSegment = segment;               // OnAdded_UpdateEarliestCache()
                }
            }
            else
            {
                // Newest segment is the earliest segment
                m_earliestVideoSegment = segment;                   // OnAdded_UpdateEarliestCache() 
            }

            // Cache EarliestUnprotectedVideoSegment
            if (!segment.IsProtected)
            {
                if (m_earliestUnprotectedVideoSegment != null)
                {
                    if (segment.StartFileTime < m_earliestUnprotectedVideoSegment.StartFileTime)
                    {
                        // Cache new earliest
                        m_earliestUnprotectedVideoSegment = segment; // OnAdded_UpdateEarliestCache()
                    }
                }
                else
                {
                    // Newest segment is the earliest segment
                    m_earliestUnprotectedVideoSegment = segment;    // OnAdded_UpdateEarliestCache()
                }
            }
        }

        /// <summary>
        /// Update cached latest segment info.
        /// </summary>
        void OnAdded_UpdateLatestCache( VideoSegment segment )
        {
            // Cache LatestRecordedVideo
            if (m_latestVideoSegment != null)
            {
                if (segment.StartFileTime > m_latestVideoSegment.StartFileTime)
                {
                    // Cache new latest
                    m_latestVideoSegment = segment;                     // OnAdded_UpdateLatestCache()
                }
            }
            else
            {
                // Newest segment is the latest segment
                m_latestVideoSegment = segment;                         // OnAdded_UpdateLatestCache()
            }

            // Cache LatestUnprotectedRecordedVideo
            if (!segment.IsProtected)
            {
                if (m_latestUnprotectedVideoSegment != null)
                {
                    if (segment.StartFileTime > m_latestUnprotectedVideoSegment.StartFileTime)
                    {
                        // Cache new latest
                        m_latestUnprotectedVideoSegment = segment;       // OnAdded_UpdateLatestCache()
                    }
                }
                else
                {
                    // Newest segment is the latest segment
                    m_latestUnprotectedVideoSegment = segment;          // OnAdded_UpdateLatestCache()
                }
            }
        }

        /// <summary>
        /// Subtracting stats updates.
        /// </summary>
        void OnRemoved( VideoSegment segment )
        {
            m_totalSegmentCount--;                              // OnRemoved()
            this.m_changeCountSinceLastSave++;

            OnRemoved_UpdateDiskUsage(segment);                 // OnRemoved()
            OnRemoved_UpdateEarliestCache(segment);             // OnRemoved()
            OnRemoved_UpdateLatestCache(segment);               // OnRemoved()

            if (!m_loadingSegmentsIndex)
            {
                // Announce to any other persistence listeners
                if (m_videoFileManagerCallback != null)
                {
                    m_videoFileManagerCallback.OnVideoSegmentRemoved(m_camera, segment);
                }

                // Send an event regarding the modification (if it makes sense to do so)
                if (!m_rebuildingSegmentsIndex)
                {
                    // Event, has its own locking spin lock, asynchronous
                    EventHelper.FireEventAsync(VideoSegmentRemoved, this, new VideoSegmentEventArgs(segment, m_camera), G.WerksEventLog);
                }
            }

            OnModifyIndex_UpdateRebuildAction(segment);         // OnRemoved()
                }

        /// <summary>
        /// Remove a sorted range of video segments.
        /// </summary>
        void OnRemovedSortedRange( List<VideoSegment> segments )
        {
            int segmentCount = segments.Count;
            if (segmentCount > 0)
            {
                m_totalSegmentCount -= segmentCount;        // OnRemovedSortedRange()
                this.m_changeCountSinceLastSave++;

                // Update storage cache
                foreach (VideoSegment segment in segments)
                {
                    OnRemoved_UpdateDiskUsage(segment);     // OnRemovedSortedRange()
                }

                VideoSegment startSegment   = segments[0];
                VideoSegment endSegment     = segments[segmentCount - 1];

                // The first and last removed segments update the earliest and latest caches. An
                // unprotected cache pointing inside the range is updated by the loop below.
                OnRemoved_UpdateEarliestCache(startSegment);     // OnRemovedSortedRange()
                OnRemoved_UpdateLatestCache(endSegment);         // OnRemovedSortedRange()
                foreach (VideoSegment segment in segments)
                {
                    if (object.ReferenceEquals(segment, m_earliestUnprotectedVideoSegment))
                    {
                        OnRemoved_UpdateEarliestCache(segment);
                    }
                    if (object.ReferenceEquals(segment, m_latestUnprotectedVideoSegment))
                    {
                        OnRemoved_UpdateLatestCache(segment);
                    }
                }

                if (!m_loadingSegmentsIndex)
                {
                    // Announce to any other persistence listeners
                    if (m_videoFileManagerCallback != null)
                    {
                        m_videoFileManagerCallback.OnVideoSegmentsRemoved(m_camera, segments);
                    }

                    // Send an event regarding the modification (if it makes sense to do so)
                    if (!m_rebuildingSegmentsIndex)
                    {
                        // Event, has its own locking spin lock, asynchronous
                        EventHelper.FireEventAsync(VideoSegmentsRemoved, this, new VideoSegmentsEventArgs(segments), G.WerksEventLog);
                    }
                }

                OnModifyIndex_UpdateRebuildAction(endSegment);  // OnRemovedSortedRange()
            }
        }

        void OnRemoved_UpdateDiskUsage( VideoSegment segment )
        {
            if (segment.IsProtected)
            {
                m_diskSpaceUsed.ProtectedBytes -= segment.FileSizeBytes;    // OnRemoved_UpdateDiskUsage()
            }
            else
            {
                m_diskSpaceUsed.UnprotectedBytes -= segment.FileSizeBytes;  // OnRemoved_UpdateDiskUsage()
            }
        }

        /// <summary>
        /// Update cached earliest segment info.
        /// </summary>
        void OnRemoved_UpdateEarliestCache( VideoSegment segment )
        {
            if (object.ReferenceEquals(m_earliestVideoSegment, segment))
            {
                // Keep cache up-to-date (which is easy to compute, it's the next index)
                m_earliestVideoSegment          = FindEarliestAfter(segment);
                if (m_earliestVideoSegment == null)
                {
                    // There are no more earliest segments
                    m_earliestUnprotectedVideoSegment = null;
                }
                else if (object.ReferenceEquals(m_earliestUnprotectedVideoSegment, segment) && !m_earliestVideoSegment.IsProtected)
                {
                    // Keep cache up-to-date (which is easy to compute, it's the next index)
                    m_earliestUnprotectedVideoSegment = m_earliestVideoSegment;
                }
            }

            // The unprotected cache is checked separately, because it can be the removed segment
            // even when the overall earliest was not.
            if (object.ReferenceEquals(m_earliestUnprotectedVideoSegment, segment))
            {
                // Keep cache up-to-date (which is unfortuantely more difficult because we have to check for protected status as well [if it matters])
                VideoSegment nextVideoSegment = FindEarliestAfter(segment);
                // This walks forward, skipping protected segments. It costs one search per skipped
                // segment.
                while (nextVideoSegment != null)
                {
                    if (!nextVideoSegment.IsProtected)
                    {
                        break;
                    }
                    nextVideoSegment = FindEarliestAfter(nextVideoSegment);
                }
                m_earliestUnprotectedVideoSegment = nextVideoSegment;
            }
        }
        
        /// <summary>
        /// Update cached latest segment info.
        /// </summary>
        void OnRemoved_UpdateLatestCache( VideoSegment segment )
        {
            if (object.ReferenceEquals(segment, m_latestVideoSegment))
            {
                // Keep cache up-to-date (which is easy to compute, it's the next index)
                m_latestVideoSegment = FindLatestBefore(segment);
                if (m_latestVideoSegment == null)
                {
                    // There are no more latest segments
                    m_latestUnprotectedVideoSegment = null;
                }
                else if (object.ReferenceEquals(segment, m_latestUnprotectedVideoSegment) && !m_latestVideoSegment.IsProtected)
                {
                    // Keep cache up-to-date (which is easy to compute, it's the next index)
                    m_latestUnprotectedVideoSegment = m_latestVideoSegment;
                }
            }

            if (object.ReferenceEquals(segment, m_latestUnprotectedVideoSegment))
            {
                // Keep cache up-to-date (which is unfortuantely more difficult because we have to check for protected status as well [if it matters])
                VideoSegment nextVideoSegment = FindLatestBefore(segment);
                while (nextVideoSegment != null)
                {
                    if (!nextVideoSegment.IsProtected)
                    {
                        break;
                    }
                    nextVideoSegment = FindLatestBefore(nextVideoSegment);
                }
                m_latestUnprotectedVideoSegment = nextVideoSegment;
            }
        }

        /// <summary>
        /// When a video segment is inserted/removed, whenever after loading/rebuilding - to trigger a save later on.
        /// </summary>
        void OnModifyIndex_UpdateRebuildAction( VideoSegment segment )
        {
            // Will save only outside of load & rebuild range
            if (!m_loadingSegmentsIndex && !m_rebuildingSegmentsIndex)
            {
                // If not marked as needing a repair, flip the bit then save to file so the fastpath can avoid unecessary repairs
                if (m_rebuildAction == RebuildAction.None || (m_rebuildAction == RebuildAction.Day && m_rebuildDay != segment.StartTime.Date))
                {
                    // Toggle bit
                    m_rebuildAction = RebuildAction.Day;
                    m_rebuildDay = segment.StartTime.Date;

                    // Save to disk
                    Save(false, null);
                }
            }
        }
        #endregion Caching Events and Stats

        #region Property Change Helpers

        /// <summary>
        /// Ask the manager whether the HasThumbnail flag of a segment may change.
        /// </summary>
        bool OnVideoSegmentHasThumbnailChanging( VideoSegment segment )
        {
            if (m_videoFileManagerCallback == null)
            {
                return true;
            }
            return m_videoFileManagerCallback.OnVideoSegmentHasThumbnailChanging(m_camera, segment);
        }

        /// <summary>
        /// The HasThumbnail flag of a segment has changed.
        /// </summary>
        void OnVideoSegmentHasThumbnailChanged( VideoSegment segment )
        {
            this.m_changeCountSinceLastSave++;

            // Announce to any other persistence listeners
            if (m_videoFileManagerCallback != null)
            {
                m_videoFileManagerCallback.OnVideoSegmentHasThumbnailChanged(m_camera, segment);
            }

            // Event, has its own locking spin lock, asynchronous
            EventHelper.FireEventAsync(VideoSegmentHasThumbnailChanged, this, new VideoSegmentEventArgs(segment, m_camera), G.WerksEventLog);

            OnModifyIndex_UpdateRebuildAction(segment);
        }

        /// <summary>
        /// Ask the manager whether the IsProtected flag of a segment may change.
        /// </summary>
        bool OnVideoSegmentIsProtectedChanging( VideoSegment segment )
        {
            if (m_videoFileManagerCallback == null)
            {
                return true;
            }
            return m_videoFileManagerCallback.OnVideoSegmentIsProtectedChanging(m_camera, segment);
        }

        /// <summary>
        /// The IsProtected flag of a segment has changed, update the stats and caches.
        /// </summary>
        void OnVideoSegmentIsProtectedChanged( VideoSegment segment )
        {
            this.m_changeCountSinceLastSave++;

            bool isSegmentProtected = segment.IsProtected;
            // segment.IsProtected already holds the new value here. The bytes are moved away from
            // the side that was charged before the change.
            OnVideoSegmentIsProtectedChanged_UpdateDiskUsage(segment, isSegmentProtected);
            OnVideoSegmentIsProtectedChanged_UpdateEarliestCache(segment, isSegmentProtected);
            OnVideoSegmentIsProtectedChanged_UpdateLatestCache(segment, isSegmentProtected);

            // Announce to any other persistence listeners
            if (m_videoFileManagerCallback != null)
            {
                m_videoFileManagerCallback.OnVideoSegmentIsProtectedChanged(m_camera, segment);
            }

            // Event, has its own locking spin lock, asynchronous
            EventHelper.FireEventAsync(VideoSegmentIsProtectedChanged, this, new VideoSegmentEventArgs(segment, m_camera), G.WerksEventLog);

            OnModifyIndex_UpdateRebuildAction(segment);
        }

        /// <summary>
        /// Move the size of the segment between the protected and unprotected bytes.
        /// </summary>
        void OnVideoSegmentIsProtectedChanged_UpdateDiskUsage( VideoSegment segment, bool isSegmentProtected )
        {
            if (isSegmentProtected)
            {
                m_diskSpaceUsed.ProtectedBytes += segment.FileSizeBytes;
                m_diskSpaceUsed.UnprotectedBytes -= segment.FileSizeBytes;
            }
            else
            {
                m_diskSpaceUsed.ProtectedBytes -= segment.FileSizeBytes;
                m_diskSpaceUsed.UnprotectedBytes += segment.FileSizeBytes;
            }
        }

        /// <summary>
        /// Update cached earliest unprotected segment after a protection change.
        /// </summary>
        void OnVideoSegmentIsProtectedChanged_UpdateEarliestCache( VideoSegment segment, bool isSegmentProtected )
        {
            if (isSegmentProtected)
            {
                if (object.ReferenceEquals(segment, m_earliestUnprotectedVideoSegment))
                {
                    // Look for the next unprotected segment
                    VideoSegment nextVideoSegment = FindEarliestAfter(segment);
                    while (nextVideoSegment != null && nextVideoSegment.IsProtected)
                    {
                        nextVideoSegment = FindEarliestAfter(nextVideoSegment);
                    }
                    m_earliestUnprotectedVideoSegment = nextVideoSegment;
                }
            }
            else
            {
                // A segment that has just become unprotected takes the cache only if it starts
                // earlier than the current earliest unprotected segment.
                if (m_earliestUnprotectedVideoSegment == null || segment.StartFileTime < m_earliestUnprotectedVideoSegment.StartFileTime)
                {
                    m_earliestUnprotectedVideoSegment = segment;
                }
            }
        }

        /// <summary>
        /// Update cached latest unprotected segment after a protection change.
        /// </summary>
        void OnVideoSegmentIsProtectedChanged_UpdateLatestCache( VideoSegment segment, bool isSegmentProtected )
        {
            if (isSegmentProtected)
            {
                if (object.ReferenceEquals(segment, m_latestUnprotectedVideoSegment))
                {
                    // Look for the previous unprotected segment
                    VideoSegment previousVideoSegment = FindLatestBefore(segment);
                    while (previousVideoSegment != null && previousVideoSegment.IsProtected)
                    {
                        previousVideoSegment = FindLatestBefore(previousVideoSegment);
                    }
                    m_latestUnprotectedVideoSegment = previousVideoSegment;
                }
            }
            else
            {
                if (m_latestUnprotectedVideoSegment == null || segment.StartFileTime > m_latestUnprotectedVideoSegment.StartFileTime)
                {
                    m_latestUnprotectedVideoSegment = segment;
                }
            }
        }

        /// <summary>
        /// Ask the manager whether the TriggeredEmailAlert flag of a segment may change.
        /// </summary>
        bool OnVideoSegmentTriggeredEmailAlertChanging( VideoSegment segment )
        {
            if (m_videoFileManagerCallback == null)
            {
                return true;
            }
            return m_videoFileManagerCallback.OnVideoSegmentTriggeredEmailAlertChanging(m_camera, segment);
        }

        /// <summary>
        /// The TriggeredEmailAlert flag of a segment has changed.
        /// </summary>
        void OnVideoSegmentTriggeredEmailAlertChanged( VideoSegment segment )
        {
            this.m_changeCountSinceLastSave++;

            // Announce to any other persistence listeners
            if (m_videoFileManagerCallback != null)
            {
                m_videoFileManagerCallback.OnVideoSegmentTriggeredEmailAlertChanged(m_camera, segment);
            }

            // Event, has its own locking spin lock, asynchronous
            EventHelper.FireEventAsync(VideoSegmentTriggeredEmailAlertChanged, this, new VideoSegmentEventArgs(segment, m_camera), G.WerksEventLog);

            OnModifyIndex_UpdateRebuildAction(segment);
        }

        /// <summary>
        /// Ask the manager whether the IsUploadedOnline flag of a segment may change.
        /// </summary>
        bool OnVideoSegmentIsUploadedOnlineChanging( VideoSegment segment )
        {
            if (m_videoFileManagerCallback == null)
            {
                return true;
            }
            return m_videoFileManagerCallback.OnVideoSegmentIsUploadedOnlineChanging(m_camera, segment);
        }

        /// <summary>
        /// The IsUploadedOnline flag of a segment has changed.
        /// </summary>
        void OnVideoSegmentIsUploadedOnlineChanged( VideoSegment segment )
        {
            this.m_changeCountSinceLastSave++;

            // Announce to any other persistence listeners
            if (m_videoFileManagerCallback != null)
            {
                m_videoFileManagerCallback.OnVideoSegmentIsUploadedOnlineChanged(m_camera, segment);
            }

            // Event, has its own locking spin lock, asynchronous
            EventHelper.FireEventAsync(VideoSegmentIsUploadedOnlineChanged, this, new VideoSegmentEventArgs(segment, m_camera), G.WerksEventLog);

            OnModifyIndex_UpdateRebuildAction(segment);
        }

        /// <summary>
        /// Ask the manager whether the PendingDownload flag of a segment may change.
        /// </summary>
        bool OnVideoSegmentPendingDownloadChanging( VideoSegment segment )
        {
            if (m_videoFileManagerCallback == null)
            {
                return true;
            }
            return m_videoFileManagerCallback.OnVideoSegmentPendingDownloadChanging(m_camera, segment);
        }

        /// <summary>
        /// The PendingDownload flag of a segment has changed.
        /// </summary>
        void OnVideoSegmentPendingDownloadChanged( VideoSegment segment )
        {
            this.m_changeCountSinceLastSave++;

            // Announce to any other persistence listeners
            if (m_videoFileManagerCallback != null)
            {
                m_videoFileManagerCallback.OnVideoSegmentPendingDownloadChanged(m_camera, segment);
            }

            // Event, has its own locking spin lock, asynchronous
            EventHelper.FireEventAsync(VideoSegmentPendingDownloadChanged, this, new VideoSegmentEventArgs(segment, m_camera), G.WerksEventLog);

            OnModifyIndex_UpdateRebuildAction(segment);
        }

        #endregion Property Change Helpers

        #region IntegrateVideoFile Helpers

        /// <summary>
        /// When downloading a video segment, we might have partially downloading it
        /// already.  This routine handles bumping off the pending download status
        /// when we have fully downloaded the item.
        /// </summary>
        /// <param name="fileName">Source file name, if any.</param>
        /// <param name="pendingDownload">If true, no action will be taken ever.</param>
        /// <returns>False, will cause the calling routine to abort the file import (because it's already been imported).</returns>
        bool IntegrateVideoFile_CheckPendingDownload( string fileName, long startFileTime, long fileDuration100NS, bool pendingDownload )
        {
            if (!pendingDownload && !string.IsNullOrEmpty(fileName))
            {
                // A segment already at this exact start time is either a pending-download
                // placeholder, which is replaced here, or a real duplicate, which is rejected
                // before any file IO takes place.
                VideoSegment existingVideoSegment = Find(DateTime.FromFileTime(startFileTime));
                if (existingVideoSegment != null)
                {
                    // A pending download video segment was already tracking this video
                    // We call Remove() directly, therefore the OnRecentChanged flags will not be set by the call here,
                    // but they will be set (if necessary) by the integration of the real video segment later on.
                    if (existingVideoSegment.PendingDownload)
                    {
                        G.WerksEventLog.Write(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "{0}: Video segment with start time {1} was pending download, but is now being updated with full file.", System.Reflection.MethodBase.GetCurrentMethod().Name, DateTime.FromFileTime(startFileTime)));
                        // This Remove goes through the full index path. The counters, the caches
                        // and the Removed event all update before the real segment is added.
                        Remove(existingVideoSegment);
                    }
                    else
                    {
                        // Already downloaded, don't need to do that...
                        G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Video segment with start time {1} already exists.", System.Reflection.MethodBase.GetCurrentMethod().Name, DateTime.FromFileTime(startFileTime)));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// When checking for overlaps we do two scans:
        /// 1. Check in latest (most common place to overlap)
        /// 2. Fully check if latest did not win, otherwise
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="startFileTime"></param>
        /// <param name="fileDuration100NS"></param>
        bool IntegrateVideoFile_CheckForOverlap( string fileName, long startFileTime, ref long fileDuration100NS )
        {
            // First check the most common case (overlap with end time of latest)
            // If this fails, do the full overlap check
            VideoSegment latest = LatestVideoSegment;
            if (latest != null)
            {
                // The index is sorted by start time. A new start at or after the latest start can
                // only collide with the latest segment, so no wider search is needed.
                if (startFileTime >= latest.StartFileTime)
                {
                    if (startFileTime < latest.EndFileTime)
                    {
                        // Overlap with the end of the latest, therefore cannot overlap elsewhere
                        // Only resolve the first overlap, because our API doesn't check for any more
                        return IntegrateVideoFile_FixOverlapOrReject(fileName, startFileTime, ref fileDuration100NS, latest);
                    }
                    else
                    {
                        // No overlapping blocks, so no further handling
                        return true;
                    }
                }
                else
                {
                    // Possible overlap with middle of index, search for overlap
                    DateTime newFileStartTimeDT = DateTime.FromFileTime(startFileTime);
                    // This includes the segment that starts before the new one and still reaches
                    // into it. Each hit trims fileDuration100NS through ref, so later checks in
                    // the loop see the already shortened duration.
                    List<VideoSegment> segments = FindInDateRange(newFileStartTimeDT, newFileStartTimeDT.AddTicks(fileDuration100NS), true);
                    if (segments.Count > 0)
                    {
                        foreach (VideoSegment videoSegment in segments)
                        {
                            // A single overlap beyond the threshold rejects the whole file, even
                            // if earlier overlaps in the loop were already trimmed.
                            if (!IntegrateVideoFile_FixOverlapOrReject(fileName, startFileTime, ref fileDuration100NS, videoSegment))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
            }

        bool IntegrateVideoFile_FixOverlapOrReject( string fileName, long startFileTime, ref long fileDuration100NS, VideoSegment existingVideoSegment )
        {
            // Compute overlap, based on portion still available at the start of file time
            DateTime fileStartTimeDT = DateTime.FromFileTime(startFileTime);

            // Some vars so that we can calc the overlap and new duration instantly
            string resolveSide = null;
            long overlapStart          = 0;
            long overlapDuration       = 0;
            long overlap               = 0;

            // An existing segment that starts earlier gets its tail trimmed. Otherwise the new
            // segment gets its own tail trimmed, because it runs into an existing segment that
            // starts at or after it.
            if (existingVideoSegment.StartFileTime < startFileTime)
            {
                // There is a 'middle' overlap
                // We can try to still resolve the overlap of the existing, to match the new segment
                resolveSide        = "existing";
                overlapStart       = existingVideoSegment.StartFileTime;
                overlapDuration    = existingVideoSegment.Duration100ns;
                // This is the portion of the existing segment that runs past the new segment's
                // start.
                overlap            = (existingVideoSegment.EndFileTime - startFileTime);
            }
            else
            {
                // There is a 'head' overlap
                // Equivalent to interim special case, where a new segment can arrive with the end-time
                // closely matching interim segments < a few hundred milliseconds, under which circumstances
                // we want to trim the duration of the head segment to be the time-corrected version
                resolveSide        = "new";
                overlapStart       = startFileTime;
                overlapDuration    = fileDuration100NS;
                // This is the portion of the new segment that runs past the existing segment's
                // start.
                overlap            = (startFileTime + fileDuration100NS - existingVideoSegment.StartFileTime);
            }

            // Check overlap against our resolution criteria
            // Arbitration: 20000000 (100 ns) is the cut off, which is 2 whole seconds.  Anything overlapping less than that,
            // we can safely jump forward the amount to be accurate.  
            // Why is is safe?  Well, because our middle/head segment definitions are loosely defined, and partially downloaded means
            // that at worst we are going to be 1 minute earlier or later than the actual start time of the video segment, and that gives
            // (with a 2-second cut-off) a 98.333% accuracy rate.  98.333% correct is better than the precision of a media recording segment
            // which is between 30 seconds and 1 minute, depending on the settings configured by the user.
            //
            // Arbitration: 5% was selected as a further arbitration, this means that a chunk can overlap less than 5% of itself (whole seconds accounted
            // used for this)...
            if (overlap < 20000000 || ((100 * overlap / overlapDuration) < 5))
            {
                // NOTE: For expected behavior, the overlap would be the difference between 
                // the overlapped video's start and the new file's end

                // Take the extended length off the extended side
                long newDuration = overlapDuration - overlap - 1;

                // Logging tracking when this happens
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Overlap detected. The new video file '{1}' with start time {2:yyyy-MM-ddTHHmmss.fffffffzzzz}, duration {3} (100 ns) and end time {4:yyyy-MM-ddTHHmmss.fffffffzzzz} overlaps the {5} video file: \r\n\tStart Time: {6:yyyy-MM-ddTHHmmss.fffffffzzzz}, Duration: {7} (100ns), End Time: {8:yyyy-MM-ddTHHmmss.fffffffzzzz}, File Name: {9}, Overlap: {10} (100 ns) - {11:p2}\r\n\tThe overlap is within our allowable threshold, so we'll adjust the duration of the {12} video segment from {13} to {14} (for a new end time of {15:yyyy-MM-ddTHHmmss.fffffffzzzz}).", System.Reflection.MethodBase.GetCurrentMethod().Name, fileName, fileStartTimeDT, fileDuration100NS, fileStartTimeDT.AddTicks(fileDuration100NS), existingVideoSegment == LatestVideoSegment ? "latest" : "middle", existingVideoSegment.StartTime, existingVideoSegment.Duration100ns, existingVideoSegment.EndTime, existingVideoSegment.FileName, overlap, 1.0*overlap/overlapDuration, resolveSide, overlapDuration, newDuration, DateTime.FromFileTime(overlapStart + newDuration)));

                // OK, this is really a reasonable case, so let caller determine how we fix it
                if (existingVideoSegment.StartFileTime < startFileTime)
                {
                    // Fix the 'middle' overlap, on the side of the existing
                    // Fix the duration from the head to the end of the new duration
                    if (m_videoFileManagerCallback != null)
                    {
                        m_videoFileManagerCallback.OnVideoSegmentDurationChanging(m_camera, existingVideoSegment, overlapDuration, newDuration);
                    }
                    existingVideoSegment.Duration100ns = newDuration;

                    // Generate size ramifications to consumer
                    if (m_videoFileManagerCallback != null)
                    {
                        // The old duration is passed so the manager can account for the change in
                        // length.
                        m_videoFileManagerCallback.OnVideoSegmentDurationChanged(m_camera, existingVideoSegment, overlapDuration);
                    }
                }
                else
                {
                    // Fix the 'head' overlap, on the side of the new file
                    fileDuration100NS = newDuration;
                }
            }
            else
            {
                // Malformed new video trying to go against the index, we don't support trying to resolve overlap beyond the cut-off
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "{0}: Overlap detected. The new video file '{1}' with start time {2:yyyy-MM-ddTHHmmss.fffffffzzzz}, duration {3} (100 ns) and end time {4:yyyy-MM-ddTHHmmss.fffffffzzzz} overlaps {5} video file: \r\n\tStart Time: {6:yyyy-MM-ddTHHmmss.fffffffzzzz}, Duration: {7} (100ns), End Time: {8:yyyy-MM-ddTHHmmss.fffffffzzzz}, File Name: {9}, Overlap: {10} (100 ns) - {11:p2}\r\n\tThe overlap is beyond our allowable threshold, so we are rejecting it.", System.Reflection.MethodBase.GetCurrentMethod().Name, fileName, fileStartTimeDT, fileDuration100NS, fileStartTimeDT.AddTicks(fileDuration100NS), existingVideoSegment == LatestVideoSegment ? "the latest" : "a middle", existingVideoSegment.StartTime, existingVideoSegment.Duration100ns, existingVideoSegment.EndTime, existingVideoSegment.FileName, overlap, 1.0 * overlap / overlapDuration));
                return false;
            }

            return true;
        }

        #endregion IntegrateVideoFile Helpers

        #region Helper Classes

        /// <summary>
        /// Our dynamically generated day index, created on-the-fly and populated from the MediaRecordingIndex.xml file.
        /// </summary>
        class VideoSegmentsDayIndex : IVideoSegmentIndexSearch
        {
            #region Constructors (1)

            /// <summary>
            /// Constructor.
            /// </summary>
            public VideoSegmentsDayIndex( int year, int month, int day )
            {
                // Packs the date as day*1000000 + month*10000 + year, so 2023-07-15 becomes
                // 15072023. Year must stay below 10000 and month at or below 99, or the fields
                // bleed into each other when Year, Month and Day are unpacked.
                m_yearAndMonthAndDay = (1000000 * day) + (10000 * month) + year;
                }

            #endregion Constructors

            #region Properties (8)

            public int Year
            {
                get
                {
                    // Unpacks the year by subtracting the month and day parts. For 15072023 that
                    // is 15072023 - 70000 - 15000000 = 2023.
                    return m_yearAndMonthAndDay - (Month * 10000) - (Day * 1000000);
                }
                private set
                {
                    m_yearAndMonthAndDay = value + (Month * 10000) + (Day * 1000000);
                }
            }

            public int Month
            {
                get
                {
                    // Strips the day part and divides by 10000, so 15072023 becomes (15072023 -
                    // 15000000) / 10000 = 7. The year part is below 10000 and drops out in the
                    // integer division.
                    return (m_yearAndMonthAndDay - (Day * 1000000)) / 10000;
                }
                private set
                {
                    m_yearAndMonthAndDay = Year + (value * 10000) + (Day * 1000000);
                }
            }

            public int Day
            {
                get
                {
                    // The day sits in the highest digits, so integer division alone recovers it:
                    // 15072023 / 1000000 = 15.
                    return (m_yearAndMonthAndDay) / 1000000;
                }
                private set
                {
                    m_yearAndMonthAndDay = Year + (Month * 10000) + (value * 1000000);
                }
            }

            /// <summary>
            /// The number of video segments managed by this day index.
            /// </summary>
            public int SegmentCount
            {
                get
                {
                    return m_segments.Count;
                }
            }

            /// <summary>
            /// The earliest startTime of any video segment managed by this day index.
            /// </summary>
            public DateTime EarliestStartTime
            {
                get
                {
                    int segmentCount = m_segments.Count;
                    if (segmentCount > 0)
                    {
                        	  VideoSegment segment = m_segments[0];
                        return (segment.StartTime);
                    }
                    return DateTime.MinValue;
                }
            }

            /// <summary>
            /// The earliest startTime100ns DateTime ticks of any video segment managed by this day index.
            /// </summary>
            public long EarliestStartTime100ns
            {
                get
                {
                    int segmentCount = m_segments.Count;
                    if (segmentCount > 0)
                    {
                        	  VideoSegment segment = m_segments[0];
                        return (segment.StartFileTime);
                    }
                    DateTime earliestStartTime = DateTime.MinValue;
                    return earliestStartTime.ToFileTime();
                }
            }

            /// <summary>
            /// The latest startTime of any video segment managed by this day index.
            /// </summary>
            public DateTime LatestStartTime
            {
                get
                {
                    int segmentCount = m_segments.Count;
                    if (segmentCount > 0)
                    {
                        	  VideoSegment segment = m_segments[segmentCount - 1];
                        return (segment.StartTime);
                    }
                    return DateTime.MaxValue;
                }
            }

            /// <summary>
            /// The latest startTime100ns DateTime ticks of any video segment managed by this day index.
            /// </summary>
            public long LatestStartTime100ns
            {
                get
                {
                    int segmentCount = m_segments.Count;
                    if (segmentCount > 0)
                    {
                        	  VideoSegment segment = m_segments[segmentCount - 1];
                        return (segment.StartFileTime);
                    }
                    DateTime latestStartTime = DateTime.MaxValue;
                    return latestStartTime.ToFileTime();
                }
            }

            #endregion Properties

            #region Instance Fields (2)

            /// <summary>
            /// Combines Year/Month/Day as 'Year + Month*10000 + Day*1000000'.
            /// </summary>
            int m_yearAndMonthAndDay;

            /// <summary>
            /// Strongly-type list of video segment (sorted by start time).
            /// </summary>
            List<VideoSegment> m_segments = new List<VideoSegment>();

            #endregion Instance Fields

            #region IVideoSegmentIndexSearch Implementation

            #region VideoSegmentsDayIndex API Methods

            /// <summary>
            /// Add a video segment to the video segment index.
            /// </summary>
            public bool Add( VideoSegment segment )
            {
                bool success = false;

                if (segment != null)
                {
                    DateTime curSegmentStartTime = segment.StartTime;
                    // A segment is only accepted for this exact day. The parent levels route by
                    // year, month and day.
                    if (curSegmentStartTime.Year != Year || curSegmentStartTime.Month != Month || curSegmentStartTime.Day != Day)
                    {
                        return false;
                    }

                    // Search for quick path where sorted list is at the end
                    int segmentCount = m_segments.Count;
                    if (segmentCount == 0)
                    {
                        m_segments.Add(segment);
                        success = true;
                    }
                    else
                    {
                        VideoSegment lastSegment = m_segments[segmentCount - 1];
                        DateTime lastTime = lastSegment.StartTime;
                        // Appending is the fast path for segments that arrive in time order. An
                        // equal start time is treated as a duplicate and refused.
                        if (curSegmentStartTime > lastTime)
                        {
                            // New segment start time is after all existing, add at end
                            m_segments.Add(segment);
                            success = true;
                        }
                        else if (curSegmentStartTime == lastTime)
                        {
                            // Found exact match, don't add to index
                            success = false;
                        }
                        else
                        {
                            // Could not find a simple append to end of index, must insert via binary search
                            int segmentNdx = m_segments.BinarySearch(segment, new VideoSegmentsIndex.VideoSegmentStartTimeComparer());
                            if (segmentNdx >= 0)
                            {
                                // Found an exact match - meaning this is a duplicate, don't add it
                                success = false;
                            }

                            else if ((~segmentNdx) >= segmentCount)
                            {
                                m_segments.Add(segment);
                                success = true;
                            }
                            else
                            {
                                m_segments.Insert(~segmentNdx, segment);
                                success = true;
                            }
                        }
                    }
                }

                return success;
            }

            public bool AddSortedRange( List<VideoSegment> segments )
            {
                if (segments == null)
                {
                    return false;
                }

                int segmentCount = segments.Count;
                if (segmentCount < 1)
                {
                    return false;
                }

                // Check that multiple items came from the same day
                if (segments[0].StartTime.Date != segments[segmentCount - 1].StartTime.Date)
                {
                    return false;
                }

                bool success = false;

                int currentSegmentCount = m_segments.Count;
                if (currentSegmentCount == 0)
                {
                    // The caller's list is copied, so later changes to it do not affect the index.
                    m_segments = new List<VideoSegment>(segments);
                    success = true;
                }
                else
                {
                    // Check if it appends nicely to the end
                    if (m_segments[currentSegmentCount - 1].StartTime < segments[0].StartTime)
                    {
                        m_segments.AddRange(segments);
                        success = true;
                    }
                    else if (m_segments[0].StartTime > segments[segmentCount - 1].StartTime)
                    {
                        m_segments.InsertRange(0, segments);
                        success = true;
                    }
                    else
                    {
                        // Cannot append nicely as a sorted range, add in one by one - slower
                        foreach (VideoSegment segment in segments)
                        {
                            // A duplicate in a mixed range stops the loop. Segments added before
                            // it stay, but AddSortedRange returns false, so the parent skips the
                            // stats update for the whole range.
                            success = Add(segment);
                            if (!success)
                            {
                                // Failure! The ones added before the failure stay in the index.
                                // We stop here and abort the operation, just in-case the operation is supposed to be atomic.
                                break;
                            }
                        }
                    }
                }

                return success;
            }

            /// <summary>
            /// Removing a video segment from the video segment index.
            /// </summary>
            public bool Remove( VideoSegment segment )
            {
                bool success = false;

                if (segment != null)
                {
                    // List.Remove matches by Equals, not by start time, so the caller must pass
                    // the segment instance held in the index unless VideoSegment overrides Equals.
                    success = m_segments.Remove(segment);
                }

                return success;
            }

            /// <summary>
            /// Takes the index and removes it, retaining the size and building the actual removed items.
            /// </summary>
            public int RemoveDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, ref List<VideoSegment> videoSegmentsRemoved )
            {
                // Find the range of things to remove
                int removeNdx, retainNdxOnwardsOrNeg1;
                // The second out value is the last index included, not a count, so the span is
                // removeNdx through that index.
                int removableSegmentCount = FindVideoSegmentIndexesInDateRange(startTimeMinInclusive.ToFileTime(), startTimeMaxInclusive.ToFileTime(), out removeNdx, out retainNdxOnwardsOrNeg1);
                if (removableSegmentCount > 0 && removeNdx <= retainNdxOnwardsOrNeg1)
                {
                    videoSegmentsRemoved.AddRange(m_segments.GetRange(removeNdx, removableSegmentCount));
                    m_segments.RemoveRange(removeNdx, removableSegmentCount);
                }

                return removableSegmentCount;
            }

            /// <summary>
            /// Find a video segment exactly on the startTime.
            /// </summary>
            public VideoSegment Find( DateTime startTimeExact )
            {
                int segmentCount = m_segments.Count;
                if (segmentCount > 0)
                {
                    long firstSegmentStartFileTime = m_segments[0].StartFileTime;
                    long lastSegmentStartFileTime = m_segments[segmentCount - 1].StartFileTime;

                    long sought100NsTime = startTimeExact.ToFileTime();
                    if (sought100NsTime == firstSegmentStartFileTime)
                    {
                        return m_segments[0];
                    }
                    if (sought100NsTime == lastSegmentStartFileTime)
                    {
                        return m_segments[segmentCount - 1];
                    }
                    if (sought100NsTime >= firstSegmentStartFileTime && sought100NsTime <= lastSegmentStartFileTime)
                    {
                        VideoSegment key = new VideoSegment(startTimeExact.ToFileTime());
                        key.StartFileTime = sought100NsTime;
                        int ndx = m_segments.BinarySearch(key, new VideoSegmentsIndex.VideoSegmentStartTimeComparer());
                        if (ndx >= 0)
                        {
                            return m_segments[ndx];
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Find a 'head' video segment (partially yet at least contained) in a given start time range.
            /// 
            /// Upon completion, the destination list will be populated with 'head' video segments in the range (sorted).
            /// </summary>
            public int FindInDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, ref List<VideoSegment> segments )
            {
                int segmentNdx, segmentCount;
                int returnValue = FindVideoSegmentIndexesInDateRange(startTimeMinInclusive.ToFileTime(), startTimeMaxInclusive.ToFileTime(), out segmentNdx, out segmentCount);
                if (returnValue > 0 && segmentNdx <= segmentCount)
                {
                    segments.AddRange(m_segments.GetRange(segmentNdx, returnValue));
                }
                return returnValue;
            }

            int FindVideoSegmentIndexesInDateRange( long startTimeMinInclusive_FileTime, long startTimeMaxInclusive_FileTime, out int startIndex, out int endIndex )
            {
                int segmentCount = m_segments.Count;
                int returnValue = 0;

                startIndex = -1;
                endIndex = -1;

                if (segmentCount > 0)
                {
                    VideoSegment firstSegment = m_segments[0];
                    VideoSegment lastSegment = m_segments[segmentCount - 1];
                    long firstSegmentStartFileTime = firstSegment.StartFileTime;
                    long lastSegmentStartFileTime = lastSegment.StartFileTime;

                    if (firstSegmentStartFileTime > startTimeMaxInclusive_FileTime)
                    {
                        return 0;
                    }
                    if (lastSegmentStartFileTime < startTimeMinInclusive_FileTime)
                    {
                        return 0;
                    }

                    // Find the matching segments using binary search
                    startIndex = 0;
                    endIndex = segmentCount - 1;

                    if (firstSegmentStartFileTime < startTimeMinInclusive_FileTime)
                    {
                        // The search is for the first segment after min-1, which is the first
                        // segment starting at or after min.
                        VideoSegment key = new VideoSegment(startTimeMinInclusive_FileTime - 1);
                        int ndx = FindEarliestVideoSegmentIndexAfter(key);
                        if (ndx >= 0)
                        {
                            startIndex = ndx;
                        }
                        else
                        {
                            // No segment starts at or after min, so startIndex is pushed past the
                            // end and the count comes out as zero.
                            startIndex = segmentCount;
                        }
                    }

                    if (lastSegmentStartFileTime > startTimeMaxInclusive_FileTime)
                    {
                        // The search is for the last segment before max+1, which is the last
                        // segment starting at or before max.
                        VideoSegment key = new VideoSegment(startTimeMaxInclusive_FileTime + 1);
                        int ndx = FindLatestVideoSegmentIndexBefore(key);
                        if (ndx >= 0)
                        {
                            endIndex = ndx;
                        }
                        else
                        {
                            endIndex = -1;
                        }
                    }

                    if (startIndex <= endIndex)
                    {
                        returnValue = endIndex - startIndex + 1;
                    }
                }

                return returnValue;
            }

            /// <summary>
            /// Finding the next neighbor of the target segment, if one exists, otherwise null.
            /// </summary>
            public VideoSegment FindEarliestAfter( VideoSegment segmentBeforeTarget )
            {
                int neighborSegmentNdx = FindEarliestVideoSegmentIndexAfter(segmentBeforeTarget);
                if (neighborSegmentNdx >= 0)
                {
                    return m_segments[neighborSegmentNdx];
                }
                return null;
            }

            int FindEarliestVideoSegmentIndexAfter( VideoSegment segmentBeforeTarget )
            {
                int segmentCount = m_segments.Count;
                if (segmentCount > 0)
                {
                    long sought100NsTime = segmentBeforeTarget.StartFileTime;

                    VideoSegment firstSegment = m_segments[0];
                    long firstSegmentStartFileTime = firstSegment.StartFileTime;

                    VideoSegment lastSegment = m_segments[segmentCount - 1];
                    long lastSegmentStartFileTime = lastSegment.StartFileTime;

                    // If beyond all bounds, no neighbor exists
                    if (lastSegmentStartFileTime <= sought100NsTime)
                    {
                        return -1;
                    }
                    // Check for quick acceptance paths
                    if (firstSegmentStartFileTime > sought100NsTime)
                    {
                        return 0;
                    }
                    // An exact hit on the first element returns the next element, because "after"
                    // is exclusive.
                    if (firstSegmentStartFileTime == sought100NsTime)
                    {
                        if (segmentCount > 1)
                        {
                            return 1;
                        }
                        else
                        {
                            // Only head of one - no next
                            return -1;
                        }
                    }

                    // Binary search
                    int ndx = m_segments.BinarySearch(segmentBeforeTarget, new VideoSegmentsIndex.VideoSegmentStartTimeComparer());
                    if (ndx >= 0)
                    {
                        // The regular index search successfully found the match,
                        // as long as it isn't the last item in the list, we accept it
                        if (ndx + 1 < segmentCount)
                        {
                            return ndx + 1;
                        }
                    }
                    else
                    {
                        if ((~ndx) >= segmentCount)
                        {
                            // End of range, no item
                            return -1;
                        }

                        return (~ndx);
                    }
                }
                return -1;
            }

            /// <summary>
            /// Find the earliest segment in this day index, an easy index cache lookup.
            /// </summary>
            public VideoSegment FindEarliest()
            {
                VideoSegment retSegment = null;

                if (m_segments.Count > 0)
                {
                    retSegment = m_segments[0];
                }

                return retSegment;
            }

            /// <summary>
            /// Finding up to count number of segments.
            /// </summary>
            public int FindEarliest( int count, ref List<VideoSegment> segments )
            {
                int findCount = 0;

                int segmentCount = m_segments.Count;
                for (int segNdx = 0; segNdx < segmentCount && findCount < count; segNdx++)
                {
                    findCount++;
                    segments.Add(m_segments[segNdx]);
                }

                return findCount;
            }

            /// <summary>
            /// Finding the previous neighbor of the target segment, if one exists, otherwise null.
            /// </summary>
            public VideoSegment FindLatestBefore( VideoSegment segmentAfterTarget )
            {
                int neighborSegmentNdx = FindLatestVideoSegmentIndexBefore(segmentAfterTarget);
                if (neighborSegmentNdx >= 0)
                {
                    return m_segments[neighborSegmentNdx];
                }
                return null;
            }

            int FindLatestVideoSegmentIndexBefore( VideoSegment segmentAfterTarget )
            {
                int segmentCount = m_segments.Count;
                if (segmentCount > 0)
                {
                    long sought100NsTime = segmentAfterTarget.StartFileTime;

                    VideoSegment firstSegment = m_segments[0];
                    long firstSegmentStartFileTime = firstSegment.StartFileTime;

                    VideoSegment lastSegment = m_segments[segmentCount - 1];
                    long lastSegmentStartFileTime = lastSegment.StartFileTime;

                    // If sought is before all bounds, no neighbor exists
                    if (firstSegmentStartFileTime >= sought100NsTime)
                    {
                        return -1;
                    }
                    // Check for quick acceptance paths
                    if (lastSegmentStartFileTime < sought100NsTime)
                    {
                        return segmentCount - 1;
                    }
                    if (lastSegmentStartFileTime == sought100NsTime)
                    {
                        // An exact hit on the last element returns the one before it. With a
                        // single element that gives -1, meaning none.
                        return segmentCount - 2;
                    }

                    // Binary search
                    int ndx = m_segments.BinarySearch(segmentAfterTarget, new VideoSegmentsIndex.VideoSegmentStartTimeComparer());
                    if (ndx >= 0)
                    {
                        // The regular index search successfully found the match,
                        // we accept the previous always - since we have separate logic for catching the case of ' == sought100NsTime' above that 
                        return ndx - 1;
                    }
                    else
                    {
                        if ((~ndx) >= segmentCount)
                        {
                            // End of range, return the last item
                            return segmentCount - 1;
                        }
                        // Depends on the last entry in the list, returns -1 if nothing as the final iteration of the search
                        return (~ndx) - 1;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Find the latest segment in this day index, an easy index cache lookup.
            /// </summary>
            public VideoSegment FindLatest()
            {
                VideoSegment retSegment = null;

                int segmentCount = m_segments.Count;
                if (segmentCount > 0)
                {
                    retSegment = m_segments[segmentCount - 1];
                }

                return retSegment;
            }

            /// <summary>
            /// Finding up to count number of segments.
            /// </summary>
            public int FindLatest( int count, ref List<VideoSegment> segments )
            {
                int findCount = 0;

                int segmentCount = m_segments.Count;
                for (int segNdx = segmentCount - 1; segNdx >= 0 && findCount < count; segNdx--)
                {
                    findCount++;
                    // Each item is inserted at the front, so the collected list stays in ascending
                    // order while this walks backwards.
                    segments.Insert(0, m_segments[segNdx]);
                }

                return findCount;
            }

            /// <summary>
            /// Returns the number of matching video segments recursively found within this day index.
            /// </summary>
            public int Find( long startTimeMinInclusive100ns, long startTimeMaxInclusive100ns, long durationMinInclusive100ns, long durationMaxInclusive100ns, long amountOfMotionMinInclusive100ns, long amountOfMotionMaxInclusive100ns, Int64 fileSizeMinInclusive, Int64 fileSizeMaxInclusive, float? amountOfMotionRatioMinInclusive, float? amountOfMotionRatioMaxInclusive, float? bytesPerSecondMinInclusive, float? bytesPerSecondMaxInclusive, bool? isProtected, bool? triggeredEmailAlert, bool? pendingDownload, /*Pass-through for later use*/ CCamera camera, ref List<VideoSegmentWithCamera> results )
            {
                int returnValue = 0;

                int segmentNdx, segmentCount;
                int findResultCount = FindVideoSegmentIndexesInDateRange(startTimeMinInclusive100ns, startTimeMaxInclusive100ns, out segmentNdx, out segmentCount);

                if (findResultCount > 0 && segmentNdx <= segmentCount)
                {
                    // segmentCount here holds the last index included, so the bound is inclusive.
                    for (int ndx = segmentNdx; ndx <= segmentCount; ndx++)
                    {
                    VideoSegment segment = m_segments[ndx];
                        bool matches = true;

                        // Quick search on local members
                        if (matches)
                        {
                            if (segment.Duration100ns < durationMinInclusive100ns || segment.Duration100ns > durationMaxInclusive100ns || segment.AmountOfMotion100ns < amountOfMotionMinInclusive100ns || segment.AmountOfMotion100ns > amountOfMotionMaxInclusive100ns || segment.FileSizeBytes < fileSizeMinInclusive || segment.FileSizeBytes > fileSizeMaxInclusive)
                            {
                                matches = false;
                            }
                        }
                        if (matches && amountOfMotionRatioMinInclusive != null)
                        {
                            if (segment.AmountOfMotionRatio < amountOfMotionRatioMinInclusive)
                            {
                                matches = false;
                            }
                        }
                        if (matches && amountOfMotionRatioMaxInclusive != null)
                        {
                            if (segment.AmountOfMotionRatio > amountOfMotionRatioMaxInclusive)
                            {
                                matches = false;
                            }
                        }
                        if (matches && bytesPerSecondMinInclusive != null)
                        {
                            if (segment.BytesPerSecond < bytesPerSecondMinInclusive)
                            {
                                matches = false;
                            }
                        }
                        if (matches && bytesPerSecondMaxInclusive != null)
                        {
                            if (segment.BytesPerSecond > bytesPerSecondMaxInclusive)
                            {
                                matches = false;
                            }
                        }
                        if (matches && isProtected != null)
                        {
                            if (isProtected == segment.IsProtected)
                            {
                                matches = true;
                            }
                            else
                            {
                                matches = false;
                            }
                        }
                        if (matches && triggeredEmailAlert != null)
                        {
                            if (triggeredEmailAlert == segment.TriggeredEmailAlert)
                            {
                                matches = true;
                            }
                            else
                            {
                                matches = false;
                            }
                        }
                        if (matches && pendingDownload != null)
                        {
                            if (pendingDownload == segment.PendingDownload)
                            {
                                matches = true;
                            }
                            else
                            {
                                matches = false;
                            }
                        }

                        // Return successful matches
                        if (matches)
                        {
                            returnValue++;
                            results.Add(new VideoSegmentWithCamera(camera, segment));
                        }
                    }
                }

                return returnValue;
            }

            #endregion

            #region Persistence (1)

            /// <summary>
            /// Serialize this day index to an XmlTextWriter.
            /// Return the number of segments serialized.
            /// </summary>
            public int Save( XmlTextWriter writer )
            {
                int segmentsSaved = 0;

                foreach (VideoSegment mediaRecordingSegment in m_segments)
                {
                    mediaRecordingSegment.WriteToXml(writer);
                    segmentsSaved++;
                }

                return segmentsSaved;
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Compare video segments based on their start times.
        /// </summary>
        public class VideoSegmentStartTimeComparer : IComparer<VideoSegment>
        {
            #region Constructors (1)

            public VideoSegmentStartTimeComparer()
            {
            }

            #endregion Constructors

            public int Compare( VideoSegment x, VideoSegment y )
            {
                // Compare by start file time
                long ndxDiff = x.StartFileTime - y.StartFileTime;
                if (ndxDiff == 0)
                {
                    return 0;
                }
                else if (ndxDiff < 0)
                {
                    return -1;
                }
                return 1;
            }
        }

        /// <summary>
        /// Compare year index data for sort purposes.
        /// </summary>
        class VideoSegmentsYearIndexComparer : IComparer<VideoSegmentsYearIndex>
        {
            public int Compare( VideoSegmentsYearIndex x, VideoSegmentsYearIndex y )
            {
                // Compare by year
                long ndxDiff = x.Year - y.Year;
                if (ndxDiff == 0)
                {
                    return 0;
                }
                else if (ndxDiff < 0)
                {
                    return -1;
                }
                return 1;
            }
        }

        /// <summary>
        /// Our dynamically generated month index, created on-the-fly and populated from the MediaRecordingIndex.xml file.
        /// </summary>
        class VideoSegmentsMonthIndex : IVideoSegmentIndexSearch
        {
            #region Constructors (1)

            /// <summary>
            /// Constructor.
            /// </summary>
            public VideoSegmentsMonthIndex( int year, int month )
            {
                // Packs the pair as year + month*10000, so July 2023 becomes 72023. Month is then
                // recovered with / 10000, and Year by subtracting the month part.
                m_yearAndMonth = year + (month * 10000);

                m_dayIndexList = new List<VideoSegmentsDayIndex>(31);
            }

            #endregion Constructors

            #region Properties (3)

            /// <summary>
            /// Specific year information.
            /// </summary>
            public int Year
            {
                get
                {
                    return m_yearAndMonth - (Month * 10000);
                }
                private set
                {
                    m_yearAndMonth = value + (Month * 10000);
                }
            }

            /// <summary>
            /// Specific month information.
            /// </summary>
            public int Month
            {
                get
                {
                    return m_yearAndMonth / 10000;
                }
                private set
                {
                    m_yearAndMonth = Year + (value * 10000);
                }
            }

            /// <summary>
            /// The number of day indices managed by this month index.
            /// </summary>
            public int DayCount
            {
                get
                {
                    return m_dayIndexList.Count;
                }
            }

            #endregion Properties

            #region Instance Fields (2)

            /// <summary>
            /// Combines Year & Month as 'Year + Month*10000'.
            /// </summary>
            int m_yearAndMonth;

            /// <summary>
            /// Strongly-typed list of day indices 'managed' by this month index.
            /// </summary>
            List<VideoSegmentsDayIndex> m_dayIndexList;

            #endregion Instance Fields

            #region IVideoSegmentIndexSearch Implementation

            #region VideoSegmentsMonthIndex API Methods

            /// <summary>
            /// Add a video segment to the video segment index.
            /// </summary>
            public bool Add( VideoSegment segment )
            {
                bool success = false;

                if (segment != null)
                {
                    DateTime segmentStartTime = segment.StartTime;
                    if (segmentStartTime.Year != Year || segmentStartTime.Month != Month)
                    {
                        return false;
                    }

                    // Find the day index for this segment
                    VideoSegmentsDayIndex dayIndex = FindDayForSegment(segmentStartTime, true, true);
                        if (dayIndex != null)
                        {
                        // Update the actual index
                            success = dayIndex.Add(segment);
                        }
                    }

                return success;
            }

            /// <summary>
            /// Adding a sorted range of segments.
            /// Parent index owns locking for us.
            /// </summary>
            public bool AddSortedRange( List<VideoSegment> segments )
            {
                // Check for invalid data
                if (segments == null || segments.Count < 1)
                {
                    return false;
                }

                // Check that multiples all happened on the same day
                if (segments.Count > 1 && segments[0].StartTime.Date != segments[segments.Count - 1].StartTime.Date)
                {
                    return false;
                }

                // Success return status
                bool success = false;

                // Find the day index for this segment
                VideoSegmentsDayIndex dayIndex = FindDayForSegment(segments[0].StartTime, true, true);
                if (dayIndex != null)
                {
                    // Update the actual index
                    success = dayIndex.AddSortedRange(segments);
                }

                return success;
            }

            /// <summary>
            /// Removing a video segment from the video segment index.
            /// </summary>
            public bool Remove( VideoSegment segment )
            {
                bool success = false;

                if (segment != null)
                {
                    VideoSegmentsDayIndex dayIndex = FindDayForSegment(segment.StartTime, false, false);
                    if (dayIndex != null)
                    {
                        // Update the actual index
                        success = dayIndex.Remove(segment);
                    }
                }

                return success;
            }

            /// <summary>
            /// Removing a range of all of the contained day indices, going from earliest to latest.
            /// </summary>
            public int RemoveDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, ref List<VideoSegment> videoSegmentsRemoved )
            {
                int returnValue = 0;

                // Check if we even overlap
                DateTime bounds = new DateTime(Year, Month, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddMonths(1).AddTicks(-1);
                if (startTimeMaxInclusive < bounds || startTimeMinInclusive > boundsEnd)
                {
                    return 0;
                }

                // Month match and range match found, start search, earliest to latest
                int dayCount = m_dayIndexList.Count;
                if (dayCount > 0)
                {
                    for (int dayNdx = 0; dayNdx < dayCount; dayNdx++)
                {
                        VideoSegmentsDayIndex dayIndex = m_dayIndexList[dayNdx];
                        returnValue += dayIndex.RemoveDateRange(startTimeMinInclusive, startTimeMaxInclusive, ref videoSegmentsRemoved);
                    }
                }

                return returnValue;
            }

            /// <summary>
            /// Find a video segment exactly on the startTime.
            /// </summary>
            public VideoSegment Find( DateTime startTimeExact )
            {
                // Check for matching bounds
                DateTime bounds = new DateTime(Year, Month, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddMonths(1).AddTicks(-1);
                if (startTimeExact < bounds || startTimeExact > boundsEnd)
                {
                    return null;
                }

                int dayCount = m_dayIndexList.Count;
                if (dayCount > 0)
                {
                    for (int dayNdx = 0; dayNdx < dayCount; dayNdx++)
                    {
                        VideoSegment segment = m_dayIndexList[dayNdx].Find(startTimeExact);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Finding all video segments in a date range, sorted by start time (earliest to latest).
            /// Used for 'head' video segments.
            /// </summary>
            public int FindInDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, ref List<VideoSegment> segments )
            {
                int returnValue = 0;

                // Check if we even overlap
                DateTime bounds = new DateTime(Year, Month, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddMonths(1).AddTicks(-1);
                if (startTimeMaxInclusive < bounds || startTimeMinInclusive > boundsEnd)
                    {
                    return 0;
                    }

                int dayCount = m_dayIndexList.Count;
                if (dayCount > 0)
                    {
                    for (int dayNdx = 0; dayNdx < dayCount; dayNdx++)
                        {
                        VideoSegmentsDayIndex dayIndex = m_dayIndexList[dayNdx];
                        returnValue += dayIndex.FindInDateRange(startTimeMinInclusive, startTimeMaxInclusive, ref segments);
                    }
                }

                return returnValue;
            }

            /// <summary>
            /// Finding the oldest item in this month index that is newer than the target item.
            /// 
            /// Returns null if the newer neighbor is in some other index before or after this one.
            /// </summary>
            public VideoSegment FindEarliestAfter( VideoSegment segmentBeforeTarget )
            {
                // Check for matching bounds
                DateTime bounds = new DateTime(Year, Month, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddMonths(1).AddTicks(-1);
                // Only later months are excluded here. Earlier months are still searched, and
                // FindEarliestAfter returns null inside them.
                if (segmentBeforeTarget.StartTime > boundsEnd)
                {
                    return null;
                }

                int dayCount = m_dayIndexList.Count;
                if (dayCount > 0)
                {
                    for (int dayNdx = 0; dayNdx < dayCount; dayNdx++)
                    {
                        VideoSegment segment = m_dayIndexList[dayNdx].FindEarliestAfter(segmentBeforeTarget);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Find the earliest segment in this month index, an easy index cache lookup.
            /// </summary>
            public VideoSegment FindEarliest()
            {
                if (m_dayIndexList.Count > 0)
                {
                    return m_dayIndexList[0].FindEarliest();
                }
                return null;
            }

            /// <summary>
            /// Finding up to count number of segments.
            /// </summary>
            public int FindEarliest( int count, ref List<VideoSegment> segments )
            {
                int numFound = 0;

                int dayCount = m_dayIndexList.Count;
                for (int dayNdx = 0; dayNdx < dayCount && numFound < count; dayNdx++)
                {
                    numFound += m_dayIndexList[dayNdx].FindEarliest(count - numFound, ref segments);
                }

                return numFound;
            }

            /// <summary>
            /// Finding the previous neighbor of the target segment, but only in this month index, otherwise null.
            /// </summary>
            public VideoSegment FindLatestBefore( VideoSegment segmentAfterTarget )
            {
                // Check for matching bounds
                DateTime bounds = new DateTime(Year, Month, 1, CultureInfo.InvariantCulture.Calendar);
                // Months that start after the target are skipped, because they cannot contain an
                // earlier segment.
                if (segmentAfterTarget.StartTime < bounds)
                {
                    return null;
                }

                int dayCount = m_dayIndexList.Count;
                if (dayCount > 0)
                {
                    // The days are walked newest first, so the first hit is the nearest earlier
                    // segment.
                    for (int dayNdx = dayCount - 1; dayNdx >= 0; dayNdx--)
                    {
                        VideoSegment segment = m_dayIndexList[dayNdx].FindLatestBefore(segmentAfterTarget);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Find the latest segment in this month index, an easy index cache lookup.
            /// </summary>
            public VideoSegment FindLatest()
            {
                int dayCount = m_dayIndexList.Count;
                if (dayCount > 0)
                {
                    return m_dayIndexList[dayCount - 1].FindLatest();
                }
                return null;
            }

            /// <summary>
            /// Finding up to count number of segments.
            /// </summary>
            public int FindLatest( int count, ref List<VideoSegment> segments )
            {
                int numFound = 0;

                int dayCount = m_dayIndexList.Count;
                for (int dayNdx = dayCount - 1; dayNdx >= 0 && numFound < count; dayNdx--)
                {
                    numFound += m_dayIndexList[dayNdx].FindLatest(count - numFound, ref segments);
                }

                return numFound;
            }

            /// <summary>
            /// Returns the number of matching video segments recursively found within this month index.
            /// </summary>
            public int Find( long startTimeMinInclusive100ns, long startTimeMaxInclusive100ns, long durationMinInclusive100ns, long durationMaxInclusive100ns, long amountOfMotionMinInclusive100ns, long amountOfMotionMaxInclusive100ns, Int64 fileSizeMinInclusive, Int64 fileSizeMaxInclusive, float? amountOfMotionRatioMinInclusive, float? amountOfMotionRatioMaxInclusive, float? bytesPerSecondMinInclusive, float? bytesPerSecondMaxInclusive, bool? isProtected, bool? triggeredEmailAlert, bool? pendingDownload, CCamera camera, ref List<VideoSegmentWithCamera> results )
            {
                int returnValue = 0;

                // Check if we even overlap
                DateTime bounds = new DateTime(Year, Month, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddMonths(1).AddTicks(-1);
                if (startTimeMaxInclusive100ns < bounds.ToFileTime()|| startTimeMinInclusive100ns > boundsEnd.ToFileTime())
                {
                    return 0;
                }

                int dayCount = m_dayIndexList.Count;
                if (dayCount > 0)
                {
                    for (int dayNdx = 0; dayNdx < dayCount; dayNdx++)
                    {
                        VideoSegmentsDayIndex dayIndex = m_dayIndexList[dayNdx];
                        returnValue += dayIndex.Find(startTimeMinInclusive100ns, startTimeMaxInclusive100ns, durationMinInclusive100ns, durationMaxInclusive100ns, amountOfMotionMinInclusive100ns, amountOfMotionMaxInclusive100ns, fileSizeMinInclusive, fileSizeMaxInclusive, amountOfMotionRatioMinInclusive, amountOfMotionRatioMaxInclusive, bytesPerSecondMinInclusive, bytesPerSecondMaxInclusive, isProtected, triggeredEmailAlert, pendingDownload, camera, ref results);
                    }
                }

                return returnValue;
            }

            #endregion VideoSegmentsMonthIndex API Methods

            #region Persistence (1)

            /// <summary>
            /// Serialize this month index to an XmlTextWriter.
            /// Return the number of segments serialized.
            /// </summary>
            public int Save( XmlTextWriter writer )
            {
                int segmentsSaved = 0;

                int dayCount = m_dayIndexList.Count;
                for (int dayNdx = 0; dayNdx < dayCount; dayNdx++)
                {
                    VideoSegmentsDayIndex dayIndex = m_dayIndexList[dayNdx];
                    segmentsSaved += (dayIndex.Save(writer));
                }

                return segmentsSaved;
            }

            #endregion Persistence

            #endregion

            #region Private Methods (1)

            /// <summary>
            /// Find the correct day format.
            /// </summary>
            VideoSegmentsDayIndex FindDayForSegment( DateTime startTimeForSegment, bool lookAtLastItemFirst, bool addIfMissing )
            {
                VideoSegmentsDayIndex retDayIndex = null;

                // Get our segment index
                int daySought = startTimeForSegment.Day;

                int dayNdxCount = m_dayIndexList.Count;
                if (dayNdxCount == 0)
                {
                    if (addIfMissing)
                    {
                        // Create a new day index
                        retDayIndex = new VideoSegmentsDayIndex(Year, Month, daySought);

                        // Save it off for later use
                        m_dayIndexList.Add(retDayIndex);
                    }
                    }
                else
                {
                    // See if we're at the end yet
                    VideoSegmentsDayIndex yearIndex = null;
                    if (lookAtLastItemFirst)
                    {
                        yearIndex = m_dayIndexList[dayNdxCount - 1];
                    }
                    else
                    {
                        yearIndex = m_dayIndexList[0];
                    }
                    int dayFound = yearIndex.Day;

                    if (daySought == dayFound)
                    {
                        // Found a match, return it - the 90% solution
                        retDayIndex = yearIndex;
                    }
                    else
                    {
                        // If better than the previous matches found the last time we were here,
                        // just go ahead and add it to the end of our array
                        if (lookAtLastItemFirst && (daySought > dayFound))
                        {
                            if (addIfMissing)
                            {
                                retDayIndex = new VideoSegmentsDayIndex(Year, Month, daySought);
                                m_dayIndexList.Add(retDayIndex);
                            }
                        }
                        else
                        {
                            // Use good old binary search
                            VideoSegmentsDayIndex key = new VideoSegmentsDayIndex(Year, Month, daySought);
                            int ndx = m_dayIndexList.BinarySearch(key, new VideoSegmentsDayIndexComparer());
                            if (ndx >= 0)
                            {
                                // Found existing match
                                retDayIndex = m_dayIndexList[ndx];
                            }
                            else
                            {
                                // Didn't find a match, must add it if we're supposed to
                                if ((~ndx) >= dayNdxCount)
                                {
                                    if (addIfMissing)
                                    {
                                        // Add to the end of the list
                                        retDayIndex = key;
                                        m_dayIndexList.Add(retDayIndex);
                                    }
                                    }
                                else
                                    {
                                    if (addIfMissing)
                                    {
                                        // Insert into the list
                                        retDayIndex = key;
                                        m_dayIndexList.Insert(~ndx, retDayIndex);
                                    }
                                }
                            }
                        }
                    }
                }

                return retDayIndex;
            }
            #endregion Private Methods
        }

        /// <summary>
        /// Compare day index data for sort purposes.
        /// </summary>
        class VideoSegmentsDayIndexComparer : IComparer<VideoSegmentsDayIndex>
        {
            public int Compare( VideoSegmentsDayIndex x, VideoSegmentsDayIndex y )
            {
                // Compare by day
                long ndxDiff = x.Day - y.Day;
                if (ndxDiff == 0)
                {
                    return 0;
                }
                else if (ndxDiff < 0)
                {
                    return -1;
                }
                return 1;
            }
        }

        /// <summary>
        /// Our dynamically generated year index, created on-the-fly and populated from the MediaRecordingIndex.xml file.
        /// </summary>
        class VideoSegmentsYearIndex : IVideoSegmentIndexSearch
        {
            #region Constructors (1)

            /// <summary>
            /// Constructor.
            /// </summary>
            public VideoSegmentsYearIndex( int year )
            {
                m_year = year;

                m_monthIndexList = new List<VideoSegmentsMonthIndex>(12);
            }

            #endregion Constructors

            #region Properties (2)

            /// <summary>
            /// The year that this year index is managing.
            /// </summary>
            public int Year
            {
                get
                {
                    return m_year;
                }
                set
                {
                    m_year = value;
                }
            }

            /// <summary>
            /// The number of month indices managed by this year index.
            /// </summary>
            public int MonthCount
            {
                get
                {
                    return m_monthIndexList.Count;
                }
            }

            #endregion Properties

            #region Instance Fields (2)

            /// <summary>
            /// The year that this year index is managing.
            /// </summary>
            int m_year;

            /// <summary>
            /// Strongly-typed list of month indices 'managed' by this year index.
            /// </summary>
            List<VideoSegmentsMonthIndex> m_monthIndexList;

            #endregion Instance Fields

            #region IVideoSegmentIndexSearch Implementation

            #region VideoSegmentsYearIndex API Methods

            /// <summary>
            /// Add a video segment to the video segment index.
            /// </summary>
            public bool Add( VideoSegment segment )
            {
                bool success = false;

                if (segment != null)
                {
                    DateTime segmentStartTime = segment.StartTime;
                    if (segmentStartTime.Year != Year)
                    {
                        return false;
                    }

                    // Find the month index for this segment
                    VideoSegmentsMonthIndex monthIndex = FindMonthForSegment(segmentStartTime, true, true);
                    if (monthIndex != null)
                    {
                        // Update the actual index
                        success = monthIndex.Add(segment);
                    }
                }

                return success;
            }

            /// <summary>
            /// Adding a sorted range of segments.
            /// Parent index owns locking for us.
            /// </summary>
            public bool AddSortedRange( List<VideoSegment> segments )
            {
                // Check for invalid data
                if (segments == null || segments.Count < 1)
                {
                    return false;
                }

                // Check that multiples all happened on the same day
                if (segments.Count > 1 && segments[0].StartTime.Date != segments[segments.Count - 1].StartTime.Date)
                {
                    return false;
                }

                // Success return status
                bool success = false;

                // Find the month index for this segment
                VideoSegmentsMonthIndex monthIndex = FindMonthForSegment(segments[0].StartTime, true, true);
                if (monthIndex != null)
                {
                    // Update the actual index
                    success = monthIndex.AddSortedRange(segments);
                }

                return success;
            }

            /// <summary>
            /// Removing a video segment from the video segment index.
            /// </summary>
            public bool Remove( VideoSegment segment )
            {
                bool success = false;

                if (segment != null)
                {
                    VideoSegmentsMonthIndex monthIndex = FindMonthForSegment(segment.StartTime, false, false);
                    if (monthIndex != null)
                    {
                        // Update the actual index
                        success = monthIndex.Remove(segment);
                    }
                }

                return success;
            }

            /// <summary>
            /// Removing a range of all of the contained month indices, going from earliest to latest.
            /// </summary>
            public int RemoveDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, ref List<VideoSegment> videoSegmentsRemoved )
            {
                int returnValue = 0;

                // Check if we even overlap
                DateTime bounds = new DateTime(Year, 1, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddYears(1).AddTicks(-1);
                if (startTimeMaxInclusive < bounds || startTimeMinInclusive > boundsEnd)
                {
                    return 0;
                }

                // Year match and range match found, start search, earliest to latest
                int monthCount = m_monthIndexList.Count;
                if (monthCount > 0)
                {
                    for (int monthNdx = 0; monthNdx < monthCount; monthNdx++)
                    {
                        VideoSegmentsMonthIndex monthIndex = m_monthIndexList[monthNdx];
                        returnValue += monthIndex.RemoveDateRange(startTimeMinInclusive, startTimeMaxInclusive, ref videoSegmentsRemoved);
                    }
                }

                return returnValue;
            }

            /// <summary>
            /// Find a video segment exactly on the startTime.
            /// </summary>
            public VideoSegment Find( DateTime startTimeExact )
            {
                // Check for matching bounds
                DateTime bounds = new DateTime(Year, 1, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddYears(1).AddTicks(-1);
                if (startTimeExact < bounds || startTimeExact > boundsEnd)
                {
                    return null;
                }

                // Year match and range match found, start search, earliest to latest
                int monthCount = m_monthIndexList.Count;
                if (monthCount > 0)
                {
                    for (int monthNdx = 0; monthNdx < monthCount; monthNdx++)
                    {
                        VideoSegment segment = m_monthIndexList[monthNdx].Find(startTimeExact);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Finding all video segments in a date range, sorted by start time (earliest to latest).
            /// Used for 'head' video segments.
            /// </summary>
            public int FindInDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, ref List<VideoSegment> segments )
            {
                int returnValue = 0;

                // Check if we even overlap
                DateTime bounds = new DateTime(Year, 1, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddYears(1).AddTicks(-1);
                if (startTimeMaxInclusive < bounds || startTimeMinInclusive > boundsEnd)
                {
                    return 0;
                }

                int monthCount = m_monthIndexList.Count;
                if (monthCount > 0)
                {
                    for (int monthNdx = 0; monthNdx < monthCount; monthNdx++)
                    {
                        VideoSegmentsMonthIndex monthIndex = m_monthIndexList[monthNdx];
                        returnValue += monthIndex.FindInDateRange(startTimeMinInclusive, startTimeMaxInclusive, ref segments);
                    }
                }

                return returnValue;
            }

            /// <summary>
            /// Finding the oldest item in this year index that is newer than the target item.
            /// </summary>
            public VideoSegment FindEarliestAfter( VideoSegment segmentBeforeTarget )
            {
                // Check for matching bounds
                DateTime bounds = new DateTime(Year, 1, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddYears(1).AddTicks(-1);
                if (segmentBeforeTarget.StartTime > boundsEnd)
                {
                    return null;
                }

                int monthCount = m_monthIndexList.Count;
                if (monthCount > 0)
                {
                    for (int monthNdx = 0; monthNdx < monthCount; monthNdx++)
                    {
                        VideoSegment segment = m_monthIndexList[monthNdx].FindEarliestAfter(segmentBeforeTarget);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Find the earliest segment in this year index, an easy index cache lookup.
            /// </summary>
            public VideoSegment FindEarliest()
            {
                if (m_monthIndexList.Count > 0)
                {
                    return m_monthIndexList[0].FindEarliest();
                }
                return null;
            }

            /// <summary>
            /// Finding up to count number of segments.
            /// </summary>
            public int FindEarliest( int count, ref List<VideoSegment> segments )
            {
                int numFound = 0;

                int monthCount = m_monthIndexList.Count;
                for (int monthNdx = 0; monthNdx < monthCount && numFound < count; monthNdx++)
                {
                    numFound += m_monthIndexList[monthNdx].FindEarliest(count - numFound, ref segments);
                }

                return numFound;
            }

            /// <summary>
            /// Finding the previous neighbor of the target segment, but only in this year index, otherwise null.
            /// </summary>
            public VideoSegment FindLatestBefore( VideoSegment segmentAfterTarget )
            {
                // Check for matching bounds
                DateTime bounds = new DateTime(Year, 1, 1, CultureInfo.InvariantCulture.Calendar);
                if (segmentAfterTarget.StartTime < bounds)
                {
                    return null;
                }

                int monthCount = m_monthIndexList.Count;
                if (monthCount > 0)
                {
                    for (int monthNdx = monthCount - 1; monthNdx >= 0; monthNdx--)
                    {
                        VideoSegment segment = m_monthIndexList[monthNdx].FindLatestBefore(segmentAfterTarget);
                        if (segment != null)
                        {
                            return segment;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Find the latest segment in this year index, an easy index cache lookup.
            /// </summary>
            public VideoSegment FindLatest()
            {
                int monthCount = m_monthIndexList.Count;
                if (monthCount > 0)
                {
                    return m_monthIndexList[monthCount - 1].FindLatest();
                }
                return null;
            }

            /// <summary>
            /// Finding up to count number of segments.
            /// </summary>
            public int FindLatest( int count, ref List<VideoSegment> segments )
            {
                int numFound = 0;

                int monthCount = m_monthIndexList.Count;
                for (int monthNdx = monthCount - 1; monthNdx >= 0 && numFound < count; monthNdx--)
                {
                    numFound += m_monthIndexList[monthNdx].FindLatest(count - numFound, ref segments);
                }

                return numFound;
            }

            /// <summary>
            /// Returns the number of matching video segments recursively found within this year index.
            /// </summary>
            public int Find( long startTimeMinInclusive100ns, long startTimeMaxInclusive100ns, long durationMinInclusive100ns, long durationMaxInclusive100ns, long amountOfMotionMinInclusive100ns, long amountOfMotionMaxInclusive100ns, Int64 fileSizeMinInclusive, Int64 fileSizeMaxInclusive, float? amountOfMotionRatioMinInclusive, float? amountOfMotionRatioMaxInclusive, float? bytesPerSecondMinInclusive, float? bytesPerSecondMaxInclusive, bool? isProtected, bool? triggeredEmailAlert, bool? pendingDownload, CCamera camera, ref List<VideoSegmentWithCamera> results )
            {
                int returnValue = 0;

                // Check if we even overlap
                DateTime bounds = new DateTime(Year, 1, 1, CultureInfo.InvariantCulture.Calendar);
                DateTime boundsEnd = bounds.AddYears(1).AddTicks(-1);
                if (startTimeMaxInclusive100ns < bounds.ToFileTime() || startTimeMinInclusive100ns > boundsEnd.ToFileTime())
                {
                    return 0;
                }

                int monthCount = m_monthIndexList.Count;
                if (monthCount > 0)
                {
                    for (int monthNdx = 0; monthNdx < monthCount; monthNdx++)
                    {
                        VideoSegmentsMonthIndex monthIndex = m_monthIndexList[monthNdx];
                        returnValue += monthIndex.Find(startTimeMinInclusive100ns, startTimeMaxInclusive100ns, durationMinInclusive100ns, durationMaxInclusive100ns, amountOfMotionMinInclusive100ns, amountOfMotionMaxInclusive100ns, fileSizeMinInclusive, fileSizeMaxInclusive, amountOfMotionRatioMinInclusive, amountOfMotionRatioMaxInclusive, bytesPerSecondMinInclusive, bytesPerSecondMaxInclusive, isProtected, triggeredEmailAlert, pendingDownload, camera, ref results);
                    }
                }

                return returnValue;
            }

            #endregion VideoSegmentsYearIndex API Methods

            #region Persistence (1)

            /// <summary>
            /// Serialize this year index to an XmlTextWriter.
            /// Return the number of segments serialized.
            /// </summary>
            public int Save( XmlTextWriter writer )
            {
                int segmentsSaved = 0;

                int monthCount = m_monthIndexList.Count;
                for (int monthNdx = 0; monthNdx < monthCount; monthNdx++)
                {
                    VideoSegmentsMonthIndex monthIndex = m_monthIndexList[monthNdx];
                    segmentsSaved += (monthIndex.Save(writer));
                }

                return segmentsSaved;
            }

            #endregion Persistence

            #endregion

            #region Private Methods (1)

            /// <summary>
            /// Find the correct month format.
            /// </summary>
            VideoSegmentsMonthIndex FindMonthForSegment( DateTime startTimeForSegment, bool lookAtLastItemFirst, bool addIfMissing )
            {
                VideoSegmentsMonthIndex retMonthIndex = null;

                // Get our segment index
                int monthSought = startTimeForSegment.Month;

                int monthNdxCount = m_monthIndexList.Count;
                if (monthNdxCount == 0)
                {
                    if (addIfMissing)
                    {
                        // Create a new month index
                        retMonthIndex = new VideoSegmentsMonthIndex(Year, monthSought);

                        // Save it off for later use
                        m_monthIndexList.Add(retMonthIndex);
                    }
                    }
                else
                {
                    // See if we're at the end yet
                    VideoSegmentsMonthIndex yearIndex = null;
                    if (lookAtLastItemFirst)
                    {
                        yearIndex = m_monthIndexList[monthNdxCount - 1];
                    }
                    else
                    {
                        yearIndex = m_monthIndexList[0];
                    }
                    int monthFound = yearIndex.Month;

                    if (monthSought == monthFound)
                    {
                        // Found a match, return it - the 90% solution
                        retMonthIndex = yearIndex;
                    }
                    else
                    {
                        // If better than the previous matches found the last time we were here,
                        // just go ahead and add it to the end of our array
                        if (lookAtLastItemFirst && (monthSought > monthFound))
                        {
                            if (addIfMissing)
                            {
                                retMonthIndex = new VideoSegmentsMonthIndex(Year, monthSought);
                                m_monthIndexList.Add(retMonthIndex);
                            }
                        }
                        else
                        {
                            // Use good old binary search
                            VideoSegmentsMonthIndex key = new VideoSegmentsMonthIndex(Year, monthSought);
                            int ndx = m_monthIndexList.BinarySearch(key, new VideoSegmentsMonthIndexComparer());
                            if (ndx >= 0)
                            {
                                // Found existing match
                                retMonthIndex = m_monthIndexList[ndx];
                            }
                            else
                            {
                                // Didn't find a match, must add it if we're supposed to
                                if ((~ndx) >= monthNdxCount)
                                {
                                    if (addIfMissing)
                                    {
                                        // Add to the end of the list
                                        retMonthIndex = key;
                                        m_monthIndexList.Add(retMonthIndex);
                                    }
                                    }
                                else
                                    {
                                    if (addIfMissing)
                                    {
                                        // Insert into the list
                                        retMonthIndex = key;
                                        m_monthIndexList.Insert(~ndx, retMonthIndex);
                                    }
                                }
                            }
                        }
                    }
                }

                return retMonthIndex;
            }
            #endregion Private Methods
        }

        /// <summary>
        /// Compare month index data for sort purposes.
        /// </summary>
        class VideoSegmentsMonthIndexComparer : IComparer<VideoSegmentsMonthIndex>
        {
            public int Compare( VideoSegmentsMonthIndex x, VideoSegmentsMonthIndex y )
            {
                // Compare by month
                long ndxDiff = x.Month - y.Month;
                if (ndxDiff == 0)
                {
                    return 0;
                }
                else if (ndxDiff < 0)
                {
                    return -1;
                }
                return 1;
            }
        }

        /// <summary>
        /// Internal logic for tracking rebulid state.
        /// </summary>
        enum RebuildAction : int
        {
            /// <summary>
            /// None means the file is up to date. Full rebuilds everything from the video files.
            /// Day rebuilds only the date in m_rebuildDay.
            /// </summary>
            None, Full, Day
        }

        /// <summary>
        ///	Intermediate helper interface to ease implementations of Month and Day index searches.
        /// </summary>
        interface IVideoSegmentIndexSearch
        {
            VideoSegment Find( DateTime startTimeExact );
            int FindInDateRange( DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, ref List<VideoSegment> segments );
            VideoSegment FindEarliestAfter( VideoSegment segmentBeforeTarget );
            VideoSegment FindEarliest();
            int FindEarliest( int count, ref List<VideoSegment> segments );
            VideoSegment FindLatestBefore( VideoSegment segmentAfterTarget );
            VideoSegment FindLatest();
            int FindLatest( int count, ref List<VideoSegment> segments );
            int Find( long startTimeMinInclusive100ns, long startTimeMaxInclusive100ns, long durationMinInclusive100ns, long durationMaxInclusive100ns, long amountOfMotionMinInclusive100ns, long amountOfMotionMaxInclusive100ns, Int64 fileSizeMinInclusive, Int64 fileSizeMaxInclusive, float? amountOfMotionRatioMinInclusive, float? amountOfMotionRatioMaxInclusive, float? bytesPerSecondMinInclusive, float? bytesPerSecondMaxInclusive, bool? isProtected, bool? triggeredEmailAlert, bool? pendingDownload, CCamera camera, ref List<VideoSegmentWithCamera> results );
        }
        #endregion
    }
}
