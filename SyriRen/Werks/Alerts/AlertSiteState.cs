/*
 * Holds one site's alert settings: an alert frequency in minutes, a motion filter in seconds, the
 * email recipients and the cameras. The frequency and motion filter setters clamp every value into
 * fixed ranges, and the Min and Max properties expose those bounds for trackbars. AddRecipient
 * stops adding once five recipients are present. Cameras have no limit.
 */
using System;
using System.Linq;

namespace SyriRen.Werks.Alerts
{
    public class AlertSiteState : IAlertSiteState
    {
        /// <summary>
        /// Only AddRecipient checks this cap, so adding through the Recipients collection directly,
        /// or assigning a new collection, gets past it.
        /// </summary>
        const int _maxRecipients = 5;

        IAlertRecipientCollection m_recipients;
        IAlertCameraCollection m_cameras;
        /// <summary>
        /// Both fields start at 0, below their minimum of 1, until their setters run.
        /// </summary>
        int m_alertFrequency;        // [Min .. Max] minutes
        int m_alertMotionFilter;     // [Min .. Max] seconds

        public AlertSiteState()
        {
            m_recipients = new AlertRecipientCollection();
            m_cameras = new AlertCameraCollection();
        }

        #region Alert Frequency Trackbar

        public int AlertFrequencyMin
        {
            get { return 1; }
        }

        public int AlertFrequencyMax
        {
            get { return 120; }
        }

        public int AlertFrequency
        {
            get { return m_alertFrequency; }
            // Clamps into [1, 120], so 0 becomes 1, 500 becomes 120, and 45 stays 45.
            set { m_alertFrequency = Math.Min(Math.Max(value, this.AlertFrequencyMin), this.AlertFrequencyMax); }
        }

        #endregion // Alert Frequency Trackbar

        #region Motion Filter Trackbar

        public int MotionFilterMin
        {
            get { return 1; }
        }

        public int MotionFilterMax
        {
            get { return 20; }
        }

        public int MotionFilter
        {
            get { return m_alertMotionFilter; }
            // Clamps into [1, 20] the same way, so -3 becomes 1 and 30 becomes 20.
            set { m_alertMotionFilter = Math.Min(Math.Max(value, this.MotionFilterMin), this.MotionFilterMax); }
        }

        #endregion // Motion Filter Trackbar

        #region Alert Recipients

        public IAlertRecipientCollection Recipients
        {
            get { return m_recipients; }
            // Replaces the whole collection, and no recipient count check is applied to whatever
            // it already holds.
            set { m_recipients = value; }
        }

        public void ClearRecipients()
        {
            m_recipients.Clear();
        }

        public void AddRecipient(string name, string email, AlertAttachmentType attachmentType)
        {
            // When five recipients are already present, the call returns without adding anything
            // or reporting that it skipped the recipient.
            if (m_recipients.Count < _maxRecipients)
            {
                AlertRecipient ar = new AlertRecipient();
                ar.Name = name;
                ar.EmailAddress = email;
                ar.AttachmentType = attachmentType;
                m_recipients.Add(ar);
            }
        }
        #endregion // Alert Recipients

        #region Alert Cameras
        public IAlertCameraCollection Cameras
        {
            get { return m_cameras; }
            set { m_cameras = value; }
        }

        public void ClearCameras()
        {
            m_cameras.Clear();
        }

        public void AddCamera(string name, string macAddress, int number, bool isEnabled, string scheduleId)
        {
            // There is no cap or duplicate check, so the same camera can be added more than once.
            AlertCamera ac = new AlertCamera(name, macAddress, number, isEnabled, scheduleId);
            m_cameras.Add(ac);
        }

        #endregion // Alert Cameras
    }
}
