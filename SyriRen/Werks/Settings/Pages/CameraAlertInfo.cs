using System.Linq;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Stores camera object and alert state.
    /// </summary>
    class CameraAlertInfo : CameraInfo
    {
        /// <summary>
        /// Holds the per-camera alert switch and sound id that the alert settings edit.
        /// </summary>
        private bool m_alertsEnabled;

        private string m_soundId;

        /// <summary>
        /// Creates a new instance of CameraAlertInfo.
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="alertsEnabled"></param>
        public CameraAlertInfo(CCamera camera, bool alertsEnabled)
            : this(camera, alertsEnabled, null)
        { }


        /// <summary>
        /// Creates a new instance of CameraAlertInfo.
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="alertsEnabled"></param>
        /// <param name="soundId"></param>
        public CameraAlertInfo(CCamera camera, bool alertsEnabled, string soundId) :
            base(camera)
        {
            AlertsEnabled = alertsEnabled;
            // Going through the setters raises change events during construction, before any
            // listener is attached.
            SoundId = soundId;
        }

        /// <summary>
        /// Refreshes this old information with the new information received from another instance.
        /// </summary>
        /// <param name="newInfo"></param>
        /// <param name="fullRefresh"></param>
        public override void Refresh(CameraInfo newInfo, bool fullRefresh)
        {
            base.Refresh(newInfo, fullRefresh);

            if (fullRefresh)
            {
                // Full refresh requires newInfo to be a CameraAlertInfo; any other type throws
                // InvalidCastException.
                var cameraActionInfo = (CameraAlertInfo)newInfo;

                this.AlertsEnabled = cameraActionInfo.AlertsEnabled;
                this.SoundId = cameraActionInfo.SoundId;
            }
        }

        public bool AlertsEnabled
        {
            get
            {
                return m_alertsEnabled;
            }
            set
            {
                if (m_alertsEnabled != value)
                {
                    this.m_alertsEnabled = value;
                    // The name is passed as a literal, so renaming the property also needs this
                    // string changed.
                    RaisePropertyChangedEvent("AlertsEnabled");
                }
            }
        }

        /// <summary>
        /// Stores the id that identifies which sound to play when alert is fired. 
        /// </summary>
        public string SoundId
        {
            get
            {
                return m_soundId;
            }
            set
            {
                // A null sound id means none was given; changing between null and a value also
                // raises the event.
                if (m_soundId != value)
                {
                    this.m_soundId = value;
                    RaisePropertyChangedEvent("SoundId");
                }
            }
        }
    }
}
