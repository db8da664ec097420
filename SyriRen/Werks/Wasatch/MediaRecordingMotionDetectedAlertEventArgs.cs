using System;
using Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// Contains information related to an event where a media recording was just started
    /// and is configured to generate an alert due to motion detection.
    /// </summary>
    public class MediaRecordingMotionDetectedAlertEventArgs : EventArgs
    {
        /// <summary>
        /// All fields are set only in the constructor and exposed through getters alone, so
        /// handlers see the same values the raiser passed and cannot alter them for later
        /// subscribers.
        /// </summary>
        private IMeldeToCamera m_wasatchCamera;
        private CALENDAR_TIME m_startTimeUtc;
        private REFERENCE_TIME m_amountOfMotionSoFar;
        private MediaRecordingReason m_reason;
        private ISample m_fullFrameSnapshot;
        private ISample m_thumbnailSnapshot;

        /// <summary>
        /// No argument is checked; null camera or snapshots are stored as given, so handlers must
        /// test the sample properties before use.
        /// </summary>
        public MediaRecordingMotionDetectedAlertEventArgs(IMeldeToCamera wasatchCamera, 
            CALENDAR_TIME startTimeUtc, REFERENCE_TIME amountOfMotionSoFar, MediaRecordingReason reason,
            ISample fullFrameSnapshot, ISample thumbnailSnapshot)
        {
            m_wasatchCamera = wasatchCamera;
            m_startTimeUtc = startTimeUtc;
            m_amountOfMotionSoFar = amountOfMotionSoFar;
            m_reason = reason;
            m_fullFrameSnapshot = fullFrameSnapshot;
            m_thumbnailSnapshot = thumbnailSnapshot;
        }

        public IMeldeToCamera WasatchCamera
        {
            get { return m_wasatchCamera; }
        }

        /// <remarks>
        /// UTC time at which the media recording began.
        /// </remarks>
        public CALENDAR_TIME StartTimeUtc
        {
            get { return m_startTimeUtc; }
        }

        /// <remarks>
        /// Motion amount so far.
        /// </remarks>
        public REFERENCE_TIME AmountOfMotionSoFar
        {
            // Typed as a REFERENCE_TIME, so this is a duration of motion accumulated up to the
            // moment the alert is raised, not a final total.
            get { return m_amountOfMotionSoFar; }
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
    }
}
