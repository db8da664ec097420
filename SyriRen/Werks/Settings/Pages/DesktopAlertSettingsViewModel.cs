/*
 * Edits desktop motion alerts: a per-camera list of alert on/off and sound choice, plus a
 * site-wide minimum motion time in seconds and maximum frequency in minutes. Loading refreshes the
 * list, whose entries are built from AlertsManager, and then reads the two site values into
 * integer properties bounded 0 to 99. Editing either integer, or AlertsEnabled or SoundId on a
 * list item, sets IsDirty. Saving writes both durations to the site settings and then, for each
 * camera the camera manager still knows, to its alert settings and to the device.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Werks.Alerts;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Werks.Settings.ViewModels;
using CheckState = System.Windows.Forms.CheckState;

namespace SyriRen.Werks.Settings.Pages {
    class DesktopAlertSettingsViewModel : SettingsViewModel {

        CameraCollection<CameraAlertInfo> m_cameras;
        int m_frequency;
        int m_frequencyMax;
        int m_frequencyMin;
        int m_motionFilter;
        int m_motionFilterMax;
        int m_motionFilterMin;

        public DesktopAlertSettingsViewModel( ISettingsPageView view ) {
            m_cameras = new CameraCollection<CameraAlertInfo>(CreateCameraInfo, SynchronizationContext.Current, true);
            m_cameras.ListChanged += CamerasListChanged;
        }

        protected override void Dispose( bool disposing ) {
            base.Dispose( disposing );
            if ( disposing ) {
                m_cameras.ListChanged -= CamerasListChanged;
                m_cameras.Dispose();
                m_cameras = null;
            }
        }

        /// <summary>
        /// Only item edits of the two named properties mark the page dirty; additions, removals and
        /// resets do not.
        /// </summary>
        private void CamerasListChanged( object sender, ListChangedEventArgs e ) {
            if ( AlertsEnabledChanged( e ) || AlertSoundChanged( e ) ) IsDirty = true;
        }

        /// <summary>
        /// Both tests need an ItemChanged event whose property descriptor names the changed
        /// property.
        /// </summary>
        private static bool AlertsEnabledChanged( ListChangedEventArgs e ) {
            return e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null && e.PropertyDescriptor.Name == "AlertsEnabled";
        }

        private static bool AlertSoundChanged( ListChangedEventArgs e ) {
            return e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null && e.PropertyDescriptor.Name == "SoundId";
        }

        protected override object LoadFromModel() {
            m_cameras.Refresh( true );
            return null;
        }

        protected override void LoadFromModelCompleted( object operationState ) {
            // The defaults apply when nothing is stored: 1 second of motion and 2 minutes between
            // alerts. The cast truncates, so a stored 90 seconds of frequency reads as 1 minute.
            var minMotion = AlertsManager.SiteAlertSettings[ AlertType.MotionDetected ].GetExtendedParameterValue( AlertTypeExtendedParameterName.MinimumMotion,TimeSpan.FromSeconds( 1 ) );
            var maxFreq = AlertsManager.SiteAlertSettings[ AlertType.MotionDetected ].GetExtendedParameterValue( AlertTypeExtendedParameterName.MaximumFrequency, TimeSpan.FromMinutes( 2 ) );
            MotionFilter = (int)minMotion.TotalSeconds;
            MotionFilterMin = 0;
            MotionFilterMax = 99;
            Frequency = (int)maxFreq.TotalMinutes;
            FrequencyMin = 0;
            FrequencyMax = 99;
            base.LoadFromModelCompleted( operationState );
        }

        protected override void SaveToModel() {
            // Whole numbers convert back to durations; for example, Frequency 5 becomes 5 minutes.
            TimeSpan minMotion = TimeSpan.FromSeconds( MotionFilter );
            TimeSpan maxFreq = TimeSpan.FromMinutes( Frequency );

            // The site-wide values are written before the per-camera loop.
            var siteMinMotion =  AlertsManager.SiteAlertSettings[ AlertType.MotionDetected ].ExtendedParameters[ AlertTypeExtendedParameterName.MinimumMotion ] as AlertTypeTimeSpanParameterValue;
            siteMinMotion.Value = minMotion;
            var siteMaxFreq = AlertsManager.SiteAlertSettings[ AlertType.MotionDetected ].ExtendedParameters[ AlertTypeExtendedParameterName.MaximumFrequency ] as AlertTypeTimeSpanParameterValue;
            siteMaxFreq.Value = maxFreq;

            // Each camera has its own try, so one failure is logged and the others still save. A
            // number that no longer maps to a camera is skipped.
            foreach ( var cameraInfo in m_cameras ) {
                var camera = G.CameraMgr.CameraNumber2Camera( (sbyte)cameraInfo.Number );
                if (camera != null)
                {
                    try
                    {
                        AlertTypeSettings alertSettings = AlertsManager.CameraAlertSettings[camera.strMacAddress_Camera][AlertType.MotionDetected];
                        alertSettings.EnableNotificationAlert = cameraInfo.AlertsEnabled;
                        if (string.IsNullOrEmpty(cameraInfo.SoundId))
                        {
                            // no sound
                            alertSettings.Sound = null;
                        }
                        else
                        {
                            // The id is looked up in AvailableAlertSounds, and the sound alert
                            // follows the camera's AlertsEnabled flag.
                            alertSettings.Sound = AlertSounds.AvailableAlertSounds[cameraInfo.SoundId];
                            alertSettings.EnableSoundAlert = cameraInfo.AlertsEnabled;
                        }

                        var min = alertSettings.ExtendedParameters[AlertTypeExtendedParameterName.MinimumMotion] as AlertTypeTimeSpanParameterValue;
                        min.Value = minMotion;
                        var max = alertSettings.ExtendedParameters[AlertTypeExtendedParameterName.MaximumFrequency] as AlertTypeTimeSpanParameterValue;
                        max.Value = maxFreq;

                        // Set alert settings at cameras as well
                        var wasatchCamera = camera.WasatchCamera as IMeldeToMediaRecorderEventSource;
                        // The same durations are sent to the device as REFERENCE_TIME when it
                        // exposes IMeldeToMediaRecorderEventSource.
                        if (wasatchCamera != null)
                        {
                            wasatchCamera.SetMotionDetectedAlertOptions(REFERENCE_TIME.FromTimeSpan(minMotion), REFERENCE_TIME.FromTimeSpan(maxFreq));
                        }
                    }
                    catch (Exception e) {
                        Logging.FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, System.Reflection.MethodBase.GetCurrentMethod(), e);
                    }
                }
            }
        }

        /// <summary>
        /// Alerts count as enabled only for CheckState.Checked, so Unchecked and Indeterminate both
        /// read as off. If the camera entry or its sound is missing, the lookup throws and the
        /// entry gets a null SoundId.
        /// </summary>
        private CameraAlertInfo CreateCameraInfo( CCamera camera ) {
            bool isEnabled = AlertsManager.IsMotionDetectedNotificationEnabled( camera.strMacAddress_Camera ) == CheckState.Checked;
            string soundId = null;
            try {
                soundId = AlertsManager.CameraAlertSettings[ camera.strMacAddress_Camera ][ AlertType.MotionDetected ].Sound.Id;
            } catch ( Exception ) {}
            return new CameraAlertInfo( camera, isEnabled, soundId );
        }

        public CameraCollection<CameraAlertInfo> Cameras {
            get { return m_cameras; }
        }

        /// <summary>
        /// Frequency and MotionFilter mark the page dirty when they change. The Min and Max
        /// properties only raise notifications, as they carry the bounds set during load.
        /// </summary>
        public int Frequency {
            get { return m_frequency; }
            set {
                if ( value != m_frequency ) {
                    m_frequency = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent( "Frequency" );
                }
            }
        }

        public int FrequencyMax {
            get { return m_frequencyMax; }
            set { CheckAndNotifyIfValueChanged( ref m_frequencyMax, value, "FrequencyMax" ); }
        }

        public int FrequencyMin {
            get { return m_frequencyMin; }
            set { CheckAndNotifyIfValueChanged( ref m_frequencyMin, value, "FrequencyMin" ); }
        }

        public int MotionFilter {
            get { return m_motionFilter; }
            set {
                if ( value != m_motionFilter ) {
                    m_motionFilter = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent( "MotionFilter" );
                }
            }
        }

        public int MotionFilterMax {
            get { return m_motionFilterMax; }
            set { CheckAndNotifyIfValueChanged( ref m_motionFilterMax, value, "MotionFilterMax" ); }
        }

        public int MotionFilterMin {
            get { return m_motionFilterMin; }
            set { CheckAndNotifyIfValueChanged( ref m_motionFilterMin, value, "MotionFilterMin" ); }
        }
    }
}
