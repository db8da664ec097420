/*
 * Prepares a recorded segment's file for a write, rename or delete and undoes that preparation on
 * Dispose, so it should wrap the operation in a using block. The constructor stops playback of the
 * segment in Search mode and clears the file's read-only attribute, remembering both in flags.
 * Dispose resumes playback and restores read-only according to those flags. The three subclasses
 * only fix the Action.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using SyriRen.Logging;

namespace SyriRen.Werks.RecordedVideo
{
    public class AllowVideoFileModify : IDisposable
    {
        private ICamera m_camera;
        private VideoSegment m_segment;
        private FileInfo m_fileInfo;
        private readonly IVideoFileManager m_videoFileManager;

        private bool m_fileRestoreReadOnly;
        private bool m_fileOpenForPlayback;

        public AllowVideoFileModify(ICamera camera, VideoSegment segment, Action action,
            IVideoFileManager videoFileManager = null)
        {
            // When no manager is passed, G.VideoFileManager resolves the segment's path.
            m_videoFileManager = videoFileManager ?? G.VideoFileManager;
            m_camera = camera;
            m_segment = segment;

            m_fileRestoreReadOnly = false;
            m_fileOpenForPlayback = false;

            //Just force close
            if (G.MainForm.DvssMode == DvssModes.Search && m_camera.PlaybackSegment == m_segment)
            {
                // In Search mode, playback of this segment stops for every action, but only
                // non-delete actions mark it for resumption.
                if (action != Action.Delete)
                {
                    m_fileOpenForPlayback = true;
                }
                m_camera.Playback_TerminateSegmentPlayback();
            }

            // Rename skips attribute handling, so m_fileInfo stays null and read-only is never
            // restored.
            if (action != Action.Rename)
            {
                try
                {
                    var filePath = m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);
                    m_fileInfo = new FileInfo(filePath);
                    if (m_fileInfo.Exists)
                    {
                        if ((m_fileInfo.IsReadOnly) && (action != Action.Delete))
                        {
                            m_fileRestoreReadOnly = true;
                        }
                        // The attribute is cleared for Delete too, because a read-only file cannot
                        // be deleted through .NET file APIs.
                        m_fileInfo.IsReadOnly = false;
                    }
                }
                catch (Exception e)
                {
                    // Failures resolving the path or changing the attribute are logged and
                    // swallowed, so construction does not throw from here.
                    G.WerksEventLog.Write(LogLevel.ERROR,
                        String.Format(CultureInfo.InvariantCulture,
                            "Unexpected exception in AllowVideoFileModify constructor: {0}", e));
                }
            }
        }

        public void Dispose()
        {
            // Playback resumes only if the view is still in Search mode. It seeks to the current
            // reference time, not the position at the moment of closing.
            if (m_fileOpenForPlayback && G.MainForm.DvssMode == DvssModes.Search)
            {
                m_camera.Playback_SetTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime);
            }

            // This flag is true only when the file existed, was read-only, and the action was not
            // Delete.
            if (m_fileRestoreReadOnly)
            {
                try
                {
                    if (m_fileInfo != null)
                    {
                        m_fileInfo.IsReadOnly = true;
                    }
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR,
                        String.Format(CultureInfo.InvariantCulture,
                            "Unexpected exception in AllowVideoFileModify Dispose: {0}", e));
                }
            }

        }

        #region Nested type: Action

        public enum Action
        {
            Write,
            Rename,
            Delete,
        }

        #endregion
    }

    public class AllowVideoFileWrite : AllowVideoFileModify
    {
        public AllowVideoFileWrite(ICamera camera, VideoSegment segment)
            : base(camera, segment, Action.Write)
        {
        }
    }

    public class AllowVideoFileRename : AllowVideoFileModify
    {
        public AllowVideoFileRename(CCamera camera, VideoSegment segment)
            : base(camera, segment, Action.Rename)
        {
        }
    }

    public class AllowVideoFileDelete : AllowVideoFileModify
    {
        public AllowVideoFileDelete(CCamera camera, VideoSegment segment)
            : base(camera, segment, Action.Delete)
        {
        }
    }
}
