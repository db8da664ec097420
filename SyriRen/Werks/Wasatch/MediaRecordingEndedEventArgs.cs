/*
 * Carries the details of a finished media recording to event handlers: the constructor stores
 * every value once, and read-only properties hand them back, so no field can be reassigned after
 * the event is raised.
 */
using System;
using Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// Contains information related to an event where a media recording just ended.
    /// </summary>
    public class MediaRecordingEndedEventArgs : EventArgs
    {
        /// <summary>
        /// Each field is written only by the constructor, and none is checked for null, so handlers
        /// may get null from any reference-typed property.
        /// </summary>
        private IMeldeToCamera m_wasatchCamera;
        private IMeldeToMediaRecording m_mediaRecording;
        private string m_mediaId;
        private MediaRecordingReason m_reason;
        private ISample m_fullFrameSnapshot;
        private ISample m_thumbnailSnapshot;
        private LNRESULT m_integrateResult;

        /// <summary>
        /// Takes every value as given, with no validation; the two snapshots are kept as
        /// references, so handlers share the sample objects the caller passed in.
        /// </summary>
        public MediaRecordingEndedEventArgs(IMeldeToCamera wasatchCamera, IMeldeToMediaRecording mediaRecording,
            string mediaId, MediaRecordingReason reason, ISample fullFrameSnapshot, ISample thumbnailSnapshot,
            LNRESULT integrateResult)
        {
            m_wasatchCamera = wasatchCamera;
            m_reason = reason;
            m_mediaRecording = mediaRecording;
            m_mediaId = mediaId;
            m_fullFrameSnapshot = fullFrameSnapshot;
            m_thumbnailSnapshot = thumbnailSnapshot;
            m_integrateResult = integrateResult;
        }

        public IMeldeToCamera WasatchCamera
        {
            get { return m_wasatchCamera; }
        }

        public IMeldeToMediaRecording MediaRecording
        {
            get { return m_mediaRecording; }
        }

        public string MediaId
        {
            get { return m_mediaId; }
        }

        public MediaRecordingReason Reason
        {
            get { return m_reason; }
        }

        public ISample FullFrameSnapshot
        {
            get { return m_fullFrameSnapshot; }
        }

        public ISample ThumbnailSnapshot
        {
            get { return m_thumbnailSnapshot; }
        }

        public LNRESULT IntegrateResult
        {
            get { return m_integrateResult; }
        }
    }
}
