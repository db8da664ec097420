/*
 * Maps a pixel-wide viewport onto a span of time at one of several zoom levels, keeping a cursor
 * point and a list of evenly spaced reference points consistent with it, and fronts camera,
 * video-file and playback objects for a timeline view. The span is the viewport width times the
 * current zoom's ticks per pixel; begin and end are kept exactly that span apart, and each change
 * to width, begin, end or zoom rebuilds the reference points under one lock. Moving the viewport
 * keeps the cursor's pixel and recomputes its time, while zooming and recentering keep the
 * cursor's time and rebuild the viewport around it. Null managers and controllers are swapped for
 * null objects so members can be called without checks. Further helpers find, protect, delete or
 * thumbnail recorded segments at a time, prompting through the main form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;

namespace SyriRen.Werks.TimeLine
{
    public class TimeLine
    {
        public const string CameraManagerProperty = "CameraManager";
        public const string VideoFileManagerProperty = "VideoFileManager";

        /// <summary>
        /// A Monitor lock, so it is reentrant: setters called from inside other locked methods take
        /// it again without blocking. It is also exposed as ReferencePointsSyncObject.
        /// </summary>
        private readonly object m_thisLock = new object();

        private ICameraManager m_cameraMgr = NullCameraManager.Instance;
        private IVideoFileManager m_videoFileManager = NullVideoFileManager.Instance;
        private IPlaybackController m_playbackController = NullMainForm.Instance.PlaybackController;
        private DateTime m_viewportBegin;
        private DateTime m_viewportEnd;
        private int m_viewportWidth;
        private TimeLinePoint m_cursor;
        private readonly List<TimeLinePoint> m_referencePoints = new List<TimeLinePoint>(50);
        private IList<Zoom> m_zoomLevels;
        private int m_zoomLevelIndex;
        /// <summary>
        /// Only a starting value; setting CameraMgr and the camera manager's create and remove
        /// events overwrite it with u8NumCameraObjects.
        /// </summary>
        private int m_camerasCount = 16;

        public TimeLine(int viewportWidth, DateTime viewportBegin, IList<Zoom> zoomLevels)
        {
            m_viewportWidth = viewportWidth;
            // Zoom levels must be stored before ViewportBegin is set, because the setter reads
            // ViewportSpan and therefore CurrentZoom.
            m_zoomLevels = zoomLevels;
            // m_cursor is still null here, so the ResetCursor inside the setter does nothing; the
            // cursor is created on the next lines at the middle pixel.
            ViewportBegin = viewportBegin;
            var cursorPos = viewportWidth / 2;
            m_cursor = new TimeLinePoint(PosToTime(cursorPos), cursorPos);
            // Called again because the setter skips its rebuild when viewportBegin equals the
            // default DateTime.
            CalculateReferencePoints();
        }

        /// <summary>
        /// Keeps the begin time fixed and moves the end, so widening the control shows more time at
        /// the same zoom; the cursor keeps its pixel and gets a new time. This method takes no lock
        /// of its own.
        /// </summary>
        public void UpdateViewportWidth(int width)
        {
            m_viewportWidth = width;
            m_viewportEnd = m_viewportBegin + ViewportSpan;
            CalculateReferencePoints();
            ResetCursor();
        }

        private TimeSpan ViewportSpan
        {
            // Example: a width of 800 pixels at 10,000,000 ticks per pixel gives 8,000,000,000
            // ticks, an 800-second span. The product is truncated to whole ticks.
            get { return TimeSpan.FromTicks((long)(m_viewportWidth * CurrentZoom.ReferenceTicksPerPixel)); }
        }

        public DateTime ViewportBegin
        {
            get { lock (m_thisLock) { return m_viewportBegin; } }
            set
            {
                lock (m_thisLock)
                {
                    if (m_viewportBegin != value)
                    {
                        m_viewportBegin = value;
                        // End is derived from begin, so the two stay one ViewportSpan apart after
                        // every assignment.
                        m_viewportEnd = m_viewportBegin + ViewportSpan;
                        CalculateReferencePoints();
                        ResetCursor();
                    }
                }
            }
        }

        public DateTime ViewportEnd
        {
            get { lock (m_thisLock) { return m_viewportEnd; } }
            set
            {
                lock (m_thisLock)
                {
                    if (m_viewportEnd != value)
                    {
                        m_viewportEnd = value;
                        // Setting the end moves the begin by the same amount, so the span never
                        // changes here.
                        m_viewportBegin = m_viewportEnd - ViewportSpan;
                        CalculateReferencePoints();
                        ResetCursor();
                    }
                }
            }
        }

        public TimeLinePoint Cursor
        {
            get { lock (m_thisLock) { return m_cursor; } }
            // The event is raised after the inner lock is released, but callers such as
            // MoveCursorToTime still hold their own lock on the same object while handlers run.
            private set { lock (m_thisLock) { m_cursor = value; } OnCursorTimeChanged(); }
        }

        /// <summary>
        /// Keeps the cursor at its current pixel and recomputes the time under it after the
        /// viewport has moved. It does nothing while the cursor is null, which is only the case
        /// during construction.
        /// </summary>
        private void ResetCursor(bool notify = true)
        {
            var cursorPosChanged = false;
            lock (m_thisLock)
            {
                if (m_cursor != null)
                {
                    var cursorPos = m_cursor.Pos;
                    m_cursor = new TimeLinePoint(PosToTime(cursorPos), cursorPos);
                    cursorPosChanged = true;
                }
            }
            if (cursorPosChanged)
            {
                if (notify)
                {
                    OnCursorTimeChanged();
                }
            }
        }

        public event EventHandler CursorTimeChanged;
        private void OnCursorTimeChanged()
        {
            EventHandler handler = CursorTimeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns false when the time is already visible and only the cursor moves; returns true
        /// when the viewport had to be rebuilt around the new time.
        /// </summary>
        public bool MoveCursorToTime(DateTime newTime, CursorAlignment cursorAlignment)
        {
            lock (m_thisLock)
            {
                // Both ends are inclusive, so a time exactly at m_viewportEnd is placed at pixel
                // m_viewportWidth.
                if (newTime >= m_viewportBegin && newTime <= m_viewportEnd)
                {
                    var newPos = TimeToPos(newTime);
                    Cursor = new TimeLinePoint(newTime, newPos);
                    return false;
                }
                // Any alignment value not handled below leaves the cursor at pixel 0.
                var cursorX = 0;
                switch (cursorAlignment)
                {
                    case CursorAlignment.Left:
                        // Example: with a width of 800 the cursor goes to pixel 80, so the target
                        // time is shown near the left edge with most of the viewport after it.
                        cursorX = (int)(m_viewportWidth * 0.1);
                        break;
                    case CursorAlignment.Center:
                        cursorX = (int)(m_viewportWidth * 0.5);
                        break;
                    case CursorAlignment.Right:
                        cursorX = (int)(m_viewportWidth * 0.9);
                        break;
                }
                // The Cursor setter raises CursorTimeChanged before m_viewportBegin is updated, so
                // handlers see the old viewport bounds.
                Cursor = new TimeLinePoint(newTime, cursorX);
                // Pixel 0 relative to the cursor gives the new left edge, so the new time lands
                // exactly at cursorX.
                m_viewportBegin = PosToTimeFromCursor(0);
                m_viewportEnd = m_viewportBegin + ViewportSpan;
                CalculateReferencePoints();
                return true;
            }
        }

        /// <summary>
        /// Takes no lock and does no bounds check, so a position outside 0..width gives a time
        /// outside the viewport.
        /// </summary>
        public void MoveCursorToPos(int newPos)
        {
            Cursor = new TimeLinePoint(PosToTime(newPos), newPos);
        }

        public void CenterViewport()
        {
            lock (m_thisLock)
            {
                // Keeps the cursor time but moves it to the middle pixel, then rebuilds the
                // viewport so that time sits in the centre.
                Cursor = new TimeLinePoint(Cursor.Time, m_viewportWidth / 2);
                m_viewportBegin = PosToTimeFromCursor(0);
                m_viewportEnd = m_viewportBegin + ViewportSpan;
                CalculateReferencePoints();
            }
        }

        public IList<TimeLinePoint> ReferencePoints
        {
            // Returns the live list, not a copy; CalculateReferencePoints clears and refills it,
            // so enumerate it while holding ReferencePointsSyncObject.
            get { lock (m_thisLock) { return m_referencePoints; } }
        }

        public object ReferencePointsSyncObject
        {
            get { return m_thisLock; }
        }

        public int ZoomLevelIndex
        {
            get { lock (m_thisLock) { return m_zoomLevelIndex; } }
            // No range check against ZoomLevelMax is made here; CurrentZoom indexes the zoom list
            // directly with this value.
            set
            {
                lock (m_thisLock)
                {
                    if (m_zoomLevelIndex != value)
                    {
                        m_zoomLevelIndex = value;
                        // ViewportSpan now reflects the new zoom, and the viewport is rebuilt
                        // around the cursor's unchanged time and pixel, so zooming pivots on the
                        // cursor.
                        m_viewportBegin = PosToTimeFromCursor(0);
                        m_viewportEnd = m_viewportBegin + ViewportSpan;
                        CalculateReferencePoints();
                    }
                }
            }
        }

        public int ZoomLevelMax
        {
            get { return m_zoomLevels.Count - 1; }
        }

        public Zoom CurrentZoom
        {
            get { return m_zoomLevels[ZoomLevelIndex]; }
        }

        /// <summary>
        /// The ViewportBegin setter already moves the end, rebuilds reference points and resets the
        /// cursor time; the extra rebuild here repeats that work.
        /// </summary>
        public void ScrollLeft()
        {
            lock (m_thisLock)
            {
                // Moves by one reference interval, the spacing between reference points.
                ViewportBegin -= CurrentZoom.ReferenceSpan;
                CalculateReferencePoints();
            }
        }

        public void ScrollRight()
        {
            lock (m_thisLock)
            {
                ViewportBegin += CurrentZoom.ReferenceSpan;
                CalculateReferencePoints();
            }
        }

        public void PageLeft()
        {
            lock (m_thisLock)
            {
                // Moves by a whole viewport, so the old left edge becomes the new right edge.
                ViewportBegin -= ViewportSpan;
                CalculateReferencePoints();
            }
        }

        public void PageRight()
        {
            lock (m_thisLock)
            {
                ViewportBegin += ViewportSpan;
                CalculateReferencePoints();
            }
        }

        /// <summary>
        /// Linear mapping with no clamping. Example: begin 10:00:00, an 800-second span over 800
        /// pixels, time 10:05:00 gives t = 300/800 = 0.375 and pixel 300; times before begin give
        /// negative pixels.
        /// </summary>
        public int TimeToPos(DateTime time)
        {
            lock (m_thisLock)
            {
                var deltaT = time - m_viewportBegin;
                var t = (double)deltaT.Ticks / (double)ViewportSpan.Ticks;
                return (int)(t * m_viewportWidth);
            }
        }

        public DateTime PosToTime(int pos)
        {
            lock (m_thisLock)
            {
                // Inverse of TimeToPos; the cast truncates toward zero, so a round trip can lose
                // part of a pixel's worth of ticks.
                var ticks = (long)((double)pos / (double)m_viewportWidth * ViewportSpan.Ticks);
                return m_viewportBegin.AddTicks(ticks);
            }
        }

        /// <summary>
        /// Converts a position to a time relative to the cursor, given the current zoom level.
        /// This method is useful for re-centering the viewport on the cursor when changing zoom levels.
        /// </summary>
        private DateTime PosToTimeFromCursor(int pos)
        {
            lock (m_thisLock)
            {
                // Example: cursor at pixel 400 in an 800-pixel viewport, pos 0 gives deltaPos
                // -400, t = -0.5, so the result is the cursor time minus half the span.
                var deltaPos = pos - m_cursor.Pos;
                var t = (double)deltaPos / (double)m_viewportWidth;
                return m_cursor.Time.AddTicks((long)(t * ViewportSpan.Ticks));
            }
        }

        /// <summary>
        /// Compute the earliest timestamp not before <paramref name="time"/> that is a perfect multiple of <paramref name="interval"/>.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public static DateTime CeilingTime(DateTime time, TimeSpan interval)
        {
            // Can't use the TimeSpan blindly, it could exceed 24 hours!
            var ticksTime = time.Ticks;
            // A zero interval makes the division below throw DivideByZeroException.
            var ticksInterval = interval.Ticks;
            var ticksIntervals = ticksTime / ticksInterval;
            var remainder = ticksTime % ticksInterval;
            if (remainder != 0) ticksIntervals++;
            // Example: 125 ticks with an interval of 50 gives 2 whole intervals and remainder 25,
            // rounded up to 3, so 150 ticks; an exact multiple is returned unchanged.
            var ticksFinal = ticksIntervals * ticksInterval;
            // The result has DateTimeKind.Unspecified whatever the kind of the input.
            return new DateTime(ticksFinal);
        }

        /// <summary>
        /// We go to the trouble of pre-calculating locations within the viewport and their corresponding times so we
        /// can snap the cursor to the nearest change boundary in constant time. Good for playback.
        /// </summary>
        private void CalculateReferencePoints()
        {
            lock (m_thisLock)
            {
                m_referencePoints.Clear();
                // The first point is the first multiple of ReferenceSpan at or after the begin,
                // and the end is exclusive, so a point exactly at m_viewportEnd is left out.
                for (var time = CeilingTime(m_viewportBegin, CurrentZoom.ReferenceSpan); time < m_viewportEnd; time = time.Add(CurrentZoom.ReferenceSpan))
                {
                    var p = new TimeLinePoint(time, TimeToPos(time));
                    m_referencePoints.Add(p);
                }
            }
        }

        public ICameraManager CameraMgr
        {
            get
            {
                return m_cameraMgr;
            }
            set
            {
                // Null becomes the null-object manager, so both the old and the new value always
                // have events that can be unsubscribed and subscribed.
                var cameraManager = value ?? NullCameraManager.Instance;
                if (m_cameraMgr != cameraManager)
                {
                    var oldCameraManager = m_cameraMgr;
                    m_cameraMgr = cameraManager;

                    // The old manager is detached before the new one is attached, so events from a
                    // replaced manager no longer change the camera count.
                    oldCameraManager.OnAnyCameraRemoved -= OnAnyCameraAddedOrRemoved;
                    oldCameraManager.OnCameraObjectCreated -= OnCameraObjectCreated;

                    cameraManager.OnAnyCameraRemoved += OnAnyCameraAddedOrRemoved;
                    cameraManager.OnCameraObjectCreated += OnCameraObjectCreated;

                    // The count is refreshed at once rather than waiting for the next create or
                    // remove event.
                    m_camerasCount = m_cameraMgr.u8NumCameraObjects;
                    RaisePropertyValueChanged(CameraManagerProperty, oldCameraManager, cameraManager);
                }
            }
        }

        public IVideoFileManager VideoFileManager
        {
            get
            {
                return m_videoFileManager;
            }
            set
            {
                var videoFileManager = value ?? NullVideoFileManager.Instance;
                if (m_videoFileManager != videoFileManager)
                {
                    var oldVideoFileManager = m_videoFileManager;
                    m_videoFileManager = videoFileManager;
                    RaisePropertyValueChanged(VideoFileManagerProperty, oldVideoFileManager, videoFileManager);
                }
            }
        }

        public IPlaybackController PlaybackController
        {
            get
            {
                return m_playbackController;
            }
            set
            {
                // Unlike the two managers, replacing the playback controller raises no
                // PropertyChanged notification.
                var playbackController = value ?? NullMainForm.Instance.PlaybackController;
                if (m_playbackController != playbackController)
                {
                    m_playbackController = playbackController;
                }
            }
        }

        /// <summary>
        /// Call BeginDragCursor() and EndDragCursor() to wrap any call to Cursor.set and PlaybackController.set
        /// which is the result of dragging the cursor, so Play mode can be reentered once the cursor is dropped.
        /// </summary>
        public void OnBeginDragCursor()
        {
            // Only forward play is remembered; any other state leaves the flag false, so the drop
            // does not start playback.
            if (m_playbackController.PlaybackState == PlaybackStates.Play_Fwd)
            {
                m_replayAtEndDrag = true;
                Pause();
            }
            else
            {
                m_replayAtEndDrag = false;
            }
        }

        public void OnEndDragCursor()
        {
            if (m_replayAtEndDrag)
            {
                // Cleared before Play so a second end-drag without a new begin-drag does nothing.
                m_replayAtEndDrag = false;
                Play();
            }
        }

        private bool m_replayAtEndDrag;

        public void Play()
        {
            m_playbackController.PlaybackState = PlaybackStates.Play_Fwd;
        }

        public void Pause()
        {
            m_playbackController.PlaybackState = PlaybackStates.Paused_Fwd;
        }

        /// <summary>
        /// Update the camera manager Playback timestamp to match the cursor.
        /// Can call this safely from the main UI thread.
        /// </summary>
        public void UpdatePlaybackTime()
        {
            // Playback_SetToTime apparently involves a media source seek which can take quite a while, especially on slow systems.
            // Call it asynchronously to prevent GUI slow-down or even deadlocks.
            CCameraMgr.FcnS64 method = CameraMgr.Playback_SetToTime;
            // The delegate is bound to whichever camera manager is current at call time and passed
            // as the async state so the callback can end the same invocation; the cursor time is
            // converted to a FILETIME value.
            method.BeginInvoke(Cursor.Time.ToFileTime(), OnPlaybackSetTimeFinished, method);
        }

        private void OnPlaybackSetTimeFinished(IAsyncResult ar)
        {
            // This callback runs on a thread-pool thread, not the UI thread.
            var method = (CCameraMgr.FcnS64)ar.AsyncState;
            try
            {
                // If we don't call EndInvoke, then this call becomes a resource leak.
                method.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                // EndInvoke rethrows any exception raised by the seek; it is logged here instead
                // of escaping on the worker thread.
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ex);
            }
        }

        public bool IsPlaybackEnabled()
        {
            // Only forward play counts; a paused state reports false.
            return m_playbackController.PlaybackState == PlaybackStates.Play_Fwd;
        }

        public void EnablePlaybackForCamera(int cameraNumber, bool enable)
        {
            // The cast to sbyte wraps numbers above 127 to negative values in the default
            // unchecked context; a camera that is not found is ignored.
            var camera = m_cameraMgr.CameraNumber2Camera((sbyte)cameraNumber);
            if (camera != null)
            {
                camera.bEnabled_Playback = enable;
            }
        }

        public long GetCurrentPlaybackTime()
        {
            return m_cameraMgr.PBTimeManager.CurrentReferenceTime;
        }

        public IList<VideoSegment> GetVisibleVideoSegmentsForCameraNumber(int cameraNumber)
        {
            var camera = CameraMgr.CameraNumber2Camera((sbyte)cameraNumber);
            // A missing camera, disabled playback or a rebuilding segment list all yield an empty
            // array rather than null, so callers can iterate without checks.
            if (camera == null || !camera.bEnabled_Playback || camera.VideoSegments.IsRebuilding)
            {
                return new VideoSegment[0];
            }
            // Uses the locked ViewportBegin and ViewportEnd getters, read one after the other.
            return camera.VideoSegments.FindInDateRange(ViewportBegin, ViewportEnd, true);
        }

        /// <summary>
        /// Protect or unprotect video segments at a specific time.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="prompt"></param>
        /// <param name="isProtected"></param>
        public void ProtectSegments(DateTime dateTime, bool prompt, bool isProtected)
        {
            var segments = new List<VideoSegmentWithCamera>();
            // Walks the camera collection of the global G.CameraMgr, not the manager assigned to
            // this instance, and skips cameras with playback disabled.
            foreach (CCamera camera in G.CameraMgr.GetCameraCollectionCopy())
            {
                if (!camera.bEnabled_Playback) continue;
                var segment = GetVideoSegmentContainsTime(camera, dateTime);
                // Only segments whose protection differs from the requested state are collected,
                // so cameras already in that state are not prompted for or changed.
                if (segment != null && segment.ContainsTime(dateTime.ToFileTime()) && segment.IsProtected != isProtected)
                {
                    segments.Add(new VideoSegmentWithCamera(camera, segment));
                }
            }

            if (segments.Count > 0)
            {
                // With prompt false the result stays OK and the change is applied without asking.
                var result = DialogResult.OK;
                if (prompt)
                {
                    string text;
                    if (segments.Count == 1)
                    {
                        // One camera gets a single-camera message; more cameras get a tab-indented
                        // list of names, one per line.
                        text = string.Format(CultureInfo.CurrentCulture, isProtected ? Resources.TimeLine_ProtectCurrentSegments_Single : Resources.TimeLine_UnprotectCurrentSegments_Single, dateTime, segments[0].Camera.strCamNameNotNullOrEmpty);
                    }
                    else
                    {
                        var segmentNames = new System.Text.StringBuilder();
                        foreach (var cs in segments)
                        {
                            segmentNames.AppendFormat(CultureInfo.CurrentCulture, "\t{0}\r\n", cs.Camera.strCamNameNotNullOrEmpty);
                        }
                        text = string.Format(CultureInfo.CurrentCulture, isProtected ? Resources.TimeLine_ProtectCurrentSegments_Multiple : Resources.TimeLine_UnprotectCurrentSegments_Multiple, dateTime, segmentNames);
                    }
                    var caption = isProtected ? Resources.TimeLine_ProtectCurrentSegments_Caption : Resources.TimeLine_UnprotectCurrentSegments_Caption;
                    result = G.MainForm.ShowModalMessageBox(text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                }
                if (result == DialogResult.OK)
                {
                    foreach (var cs in segments)
                    {
                        var success = cs.Camera.VideoSegments.SetVideoSegmentIsProtected(cs.Segment, isProtected);
                        // Each failure shows its own error box, and the loop goes on with the
                        // remaining segments.
                        if (!success)
                        {
                            G.MainForm.ShowModalMessageBox(string.Format(CultureInfo.CurrentCulture, Resources.VideoFileManager_ErrorProtect, cs.Segment.StartTime, cs.Camera.strCamNameNotNullOrEmpty, cs.Camera.strMacAddress_Camera), Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete video segments at a specific time.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="prompt"></param>
        public void DeleteSegments(DateTime dateTime, bool prompt)
        {
            var segments = new List<VideoSegmentWithCamera>();
            foreach (CCamera camera in G.CameraMgr.GetCameraCollectionCopy())
            {
                if (!camera.bEnabled_Playback) continue;
                var segment = GetVideoSegmentContainsTime(camera, dateTime);
                // Unlike ProtectSegments, every segment covering the time is collected regardless
                // of its protection state.
                if (segment != null && segment.ContainsTime(dateTime.ToFileTime()))
                {
                    segments.Add(new VideoSegmentWithCamera(camera, segment));
                }
            }

            if (segments.Count > 0)
            {
                var result = DialogResult.OK;
                if (prompt)
                {
                    string text;
                    if (segments.Count == 1)
                    {
                        text = string.Format(CultureInfo.CurrentCulture, Resources.TimeLine_DeleteCurrentSegments_Single, dateTime, segments[0].Camera.strCamNameNotNullOrEmpty);
                    }
                    else
                    {
                        var segmentNames = new System.Text.StringBuilder();
                        foreach (var cs in segments)
                        {
                            segmentNames.AppendFormat(CultureInfo.CurrentCulture, "\t{0}\r\n", cs.Camera.strCamNameNotNullOrEmpty);
                        }
                        text = string.Format(CultureInfo.CurrentCulture, Resources.TimeLine_DeleteCurrentSegments_Multiple, dateTime, segmentNames);
                    }
                    var caption = Resources.TimeLine_DeleteCurrentSegments_Caption;
                    result = G.MainForm.ShowModalMessageBox(text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                }
                if (result == DialogResult.OK)
                {
                    foreach (var cs in segments)
                    {
                        // Deletion is left to DeleteSegmentIfAllowed, which decides per segment;
                        // nothing here reports whether it happened.
                        CRightClickMenu_PB.DeleteSegmentIfAllowed(false, cs.Camera, cs.Segment);
                    }
                }
            }
        }

        public bool GetCameraInfo(int cameraNumber, out bool segmentsRebuilding, out bool playbackEnabled, out string displayName)
        {
            var camera = CameraMgr.CameraNumber2Camera((sbyte)cameraNumber);
            // On a missing camera every out value is set to a default and false is returned, so
            // callers must check the result before using them.
            if (camera == null)
            {
                segmentsRebuilding = false;
                playbackEnabled = false;
                displayName = null;
                return false;
            }
            playbackEnabled = camera.bEnabled_Playback;
            segmentsRebuilding = camera.VideoSegments.IsRebuilding;
            displayName = camera.strCamNameNotNullOrEmpty;
            return true;
        }

        public bool HasVideoDirectoryError()
        {
            // A bad root directory counts as an error only while the video file manager is
            // enabled.
            return m_videoFileManager.Enabled && !m_videoFileManager.IsRootVideoDirectoryValid;
        }

        public bool GetContextMenu(int cameraNumber, DateTime time, out CRightClickMenu_PB menu)
        {
            menu = null;
            // GetCamera may return null; GetVideoSegmentContainsTime then returns null and no menu
            // is built.
            var camera = GetCamera(cameraNumber);
            var segment = GetVideoSegmentContainsTime(camera, time);
            if (segment != null && segment.ContainsTime(time.ToFileTime()))
            {
                menu = new CRightClickMenu_PB((int)camera.s8CameraNumber, false, camera.VideoSegments, segment);
                return true;
            }
            return false;
        }

        public Image GetThumbnailImage(ICamera camera, VideoSegment segment)
        {
            // Returns null for a null camera or segment or a segment still pending download.
            if (camera != null && segment != null && !segment.PendingDownload)
            {
                Image image = null;
                // A stored thumbnail is requested at 160 by 120 only when the segment reports one;
                // a null result falls through to the placeholder.
                if (segment.HasThumbnail) image = m_videoFileManager.GetThumbnailForVideoSegment(camera, segment, 160, 120);
                if (image == null)
                {
                    // The placeholder is a new bitmap showing the start time centred in a
                    // rectangle inset 3 pixels on each side of the 160 by 120 image.
                    image = new Bitmap(160, 120);
                    using (var g = Graphics.FromImage(image))
                    {
                        g.DrawImageUnscaledAndClipped(MyBitmaps.VideoPanel_6_Small, new Rectangle(Point.Empty, image.Size));
                        using (var f = new Font("Tahoma", 8.25f))
                        {
                            using (var s = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.NoClip, Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                            {
                                g.DrawString(FormatSegmentStartTime(segment), f, Brushes.White, new RectangleF(3, 3, 154, 114), s);
                            }
                        }
                    }
                }
                return image;
            }
            return null;
        }

        public static string FormatSegmentStartTime(VideoSegment segment)
        {
            var ci = CultureInfo.CurrentCulture;
            var sb = new System.Text.StringBuilder(100);
            // Gives two lines, long time first and long date second, both in the current culture.
            sb.AppendLine(segment.StartTime.ToString(ci.DateTimeFormat.LongTimePattern, ci));
            sb.Append(segment.StartTime.ToString(ci.DateTimeFormat.LongDatePattern, ci));
            return sb.ToString();
        }

        public ICamera GetCamera(int cameraNumber)
        {
            // Accepts numbers from 0 up to and including m_camerasCount; anything else returns
            // null without asking the camera manager.
            if (cameraNumber < 0 || cameraNumber > m_camerasCount) return null;
            return m_cameraMgr.CameraNumber2Camera((sbyte)cameraNumber);
        }

        public VideoSegment GetVideoSegmentContainsTime(int cameraNumber, DateTime time)
        {
            return GetVideoSegmentContainsTime(GetCamera(cameraNumber), time);
        }

        public VideoSegment GetVideoSegmentContainsTime(ICamera camera, DateTime time)
        {
            if (camera != null)
            {
                // The candidate segment is returned only if it actually covers the time as a
                // FILETIME value, so a time falling in a gap between recordings gives null.
                var segment = camera.VideoSegments.FindLatestOnOrBefore(time);
                if (segment != null && segment.ContainsTime(time.ToFileTime()))
                {
                    return segment;
                }
            }
            return null;
        }

        #region PropertyChanged support
        private event EventHandler<PropertyValueChangedEventArgs<object>> m_propertyChanged;

        public event EventHandler<PropertyValueChangedEventArgs<object>> PropertyChanged
        {
            add
            {
                m_propertyChanged += value;
                // Each new subscriber immediately receives the current camera manager and video
                // file manager with a null old value, so it can set itself up without waiting for
                // a change; existing subscribers are not called.
                value(this, new PropertyValueChangedEventArgs<object>(CameraManagerProperty, null, m_cameraMgr));
                value(this, new PropertyValueChangedEventArgs<object>(VideoFileManagerProperty, null, m_videoFileManager));
            }
            remove { m_propertyChanged -= value; }
        }

        private void RaisePropertyValueChanged(string propName, object oldValue, object newValue)
        {
            var handler = m_propertyChanged;
            if (handler != null) handler(this, new PropertyValueChangedEventArgs<object>(propName, oldValue, newValue));
        }
        #endregion

        public int CameraCount
        {
            // Reads the field without the lock; it is rewritten from camera manager events.
            get { return m_camerasCount; }
        }

        private void OnAnyCameraAddedOrRemoved(object sender, CCameraMgr.CameraRemovedEventArgs e)
        {
            // Subscribed only to the manager's camera-removed event; creation is handled by
            // OnCameraObjectCreated below.
            m_camerasCount = m_cameraMgr.u8NumCameraObjects;
        }

        private void OnCameraObjectCreated(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
            m_camerasCount = m_cameraMgr.u8NumCameraObjects;
        }
    }
}
