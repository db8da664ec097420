using System;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// Receives a Wasatch camera's recording and settings notifications and passes them on to the
    /// camera's <see cref="CCamera"/> as events. Settings notifications are compared with the values
    /// last seen, so that only real changes of name, audio, flip and mirror are passed on.
    /// </summary>
    public class MeldeToCameraEventHandler : IMeldeToMediaRecorderEventHandler, IMeldeToSettingsEventHandler
    {
        public event EventHandler<MediaRecordingStartingEventArgs> MediaRecordingStartingEvent;
        public event EventHandler<MediaRecordingStartedEventArgs> MediaRecordingStartedEvent;
        public event EventHandler<MediaRecordingMotionDetectedAlertEventArgs> MediaRecordingMotionDetectedAlertEvent;
        public event EventHandler<MediaRecordingEndedEventArgs> MediaRecordingEndedEvent;
        public event EventHandler<BoolPropertyChangedEventArgs> AudioEnabledChangedEvent;
        public event EventHandler<BoolPropertyChangedEventArgs> VideoFlipChangedEvent;
        public event EventHandler<BoolPropertyChangedEventArgs> VideoMirrorChangedEvent;

        private readonly CCamera m_camera;
        private readonly IMeldeToCamera m_wasatchCamera;
        private readonly object m_lock = new object();
        private string m_deviceName;
        private bool m_audioEnabled;
        private bool m_videoFlip;
        private bool m_videoMirror;

        private MeldeToCameraEventHandler(CCamera camera)
        {
            m_camera = camera;
            m_wasatchCamera = camera.WasatchCamera;
            TrackNameChanges = true;
            TrackAudioEnabledChanges = true;
            ReadSettings(out m_deviceName, out m_audioEnabled, out m_videoFlip, out m_videoMirror);
        }

        /// <summary>
        /// While false, a name the device reports is not taken over by the camera; the camera clears
        /// it while its own name is on the way to the device.
        /// </summary>
        public bool TrackNameChanges { get; set; }

        /// <summary>
        /// While false, a change of the device's audio setting is not passed on.
        /// </summary>
        public bool TrackAudioEnabledChanges { get; set; }

        public static MeldeToCameraEventHandler CreateAndRegisterForEvents(CCamera camera)
        {
            MeldeToCameraEventHandler handler = new MeldeToCameraEventHandler(camera);
            IMeldeToMediaRecorderEventSource recorderEvents = handler.m_wasatchCamera as IMeldeToMediaRecorderEventSource;
            if (recorderEvents != null)
            {
                recorderEvents.AddEventHandler(handler);
            }
            IMeldeToSettingsEventSource settingsEvents = handler.m_wasatchCamera as IMeldeToSettingsEventSource;
            if (settingsEvents != null)
            {
                settingsEvents.AddEventHandler(handler);
            }
            return handler;
        }

        public void UnregisterForEvents()
        {
            IMeldeToMediaRecorderEventSource recorderEvents = m_wasatchCamera as IMeldeToMediaRecorderEventSource;
            if (recorderEvents != null)
            {
                recorderEvents.RemoveEventHandler(this);
            }
            IMeldeToSettingsEventSource settingsEvents = m_wasatchCamera as IMeldeToSettingsEventSource;
            if (settingsEvents != null)
            {
                settingsEvents.RemoveEventHandler(this);
            }
        }

        private void ReadSettings(out string deviceName, out bool audioEnabled, out bool videoFlip, out bool videoMirror)
        {
            IMeldeToCameraAudioSettings audioSettings = m_wasatchCamera.AudioSettings;
            IMeldeToCameraVideoSettings videoSettings = m_wasatchCamera.VideoSettings;
            deviceName = m_wasatchCamera.DeviceName;
            audioEnabled = audioSettings != null && audioSettings.AudioEnabled;
            videoFlip = videoSettings != null && videoSettings.Flip;
            videoMirror = videoSettings != null && videoSettings.Mirror;
        }

        private void CheckForChangedSettings()
        {
            string deviceName;
            bool audioEnabled, videoFlip, videoMirror;
            ReadSettings(out deviceName, out audioEnabled, out videoFlip, out videoMirror);
            bool oldAudioEnabled, oldVideoFlip, oldVideoMirror;
            bool nameChanged;
            lock (m_lock)
            {
                nameChanged = deviceName != m_deviceName;
                oldAudioEnabled = m_audioEnabled;
                oldVideoFlip = m_videoFlip;
                oldVideoMirror = m_videoMirror;
                m_deviceName = deviceName;
                m_audioEnabled = audioEnabled;
                m_videoFlip = videoFlip;
                m_videoMirror = videoMirror;
            }

            if (nameChanged && TrackNameChanges)
            {
                m_camera.strAssignedName = deviceName;
            }
            if (audioEnabled != oldAudioEnabled && TrackAudioEnabledChanges)
            {
                AudioEnabledChangedEvent.RaiseChanged(this, new BoolPropertyChangedEventArgs(oldAudioEnabled, audioEnabled));
            }
            if (videoFlip != oldVideoFlip)
            {
                VideoFlipChangedEvent.RaiseChanged(this, new BoolPropertyChangedEventArgs(oldVideoFlip, videoFlip));
            }
            if (videoMirror != oldVideoMirror)
            {
                VideoMirrorChangedEvent.RaiseChanged(this, new BoolPropertyChangedEventArgs(oldVideoMirror, videoMirror));
            }
        }

        #region IMeldeToMediaRecorderEventHandler Members

        public void MediaRecordingStarting(IMeldeToCamera camera, CALENDAR_TIME startTimeUtc, MediaRecordingReason reason)
        {
            MediaRecordingStartingEvent.RaiseChanged(this, new MediaRecordingStartingEventArgs(camera, startTimeUtc, reason));
        }

        public void MediaRecordingStarted(IMeldeToCamera camera, CALENDAR_TIME startTimeUtc, MediaRecordingReason reason, ISample fullFrameSnapshot, ISample thumbnailSnapshot)
        {
            MediaRecordingStartedEvent.RaiseChanged(this, new MediaRecordingStartedEventArgs(camera, startTimeUtc, reason, fullFrameSnapshot, thumbnailSnapshot));
        }

        public void MediaRecordingMotionDetectedAlert(IMeldeToCamera camera, CALENDAR_TIME startTimeUtc, REFERENCE_TIME amountOfMotionSoFar, MediaRecordingReason reason, ISample fullFrameSnapshot, ISample thumbnailSnapshot)
        {
            MediaRecordingMotionDetectedAlertEvent.RaiseChanged(this, new MediaRecordingMotionDetectedAlertEventArgs(camera, startTimeUtc, amountOfMotionSoFar, reason, fullFrameSnapshot, thumbnailSnapshot));
        }

        public void MediaRecordingEnded(IMeldeToCamera camera, IMeldeToMediaRecording mediaRecording, string mediaId, MediaRecordingReason reason, ISample fullFrameSnapshot, ISample thumbnailSnapshot, LNRESULT integrateResult)
        {
            MediaRecordingEndedEvent.RaiseChanged(this, new MediaRecordingEndedEventArgs(camera, mediaRecording, mediaId, reason, fullFrameSnapshot, thumbnailSnapshot, integrateResult));
        }

        #endregion

        #region IMeldeToSettingsEventHandler Members

        public bool SettingsSaving(IMeldeToSettings settings, ref bool cancel)
        {
            return true;
        }

        public void SettingsSaved(IMeldeToSettings settings, LNRESULT saveResult)
        {
            CheckForChangedSettings();
        }

        public void SettingsItemValueChanged(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup, IMeldeToSettingsItem item, IMeldeToStringList oldValues, string newValue)
        {
            CheckForChangedSettings();
        }

        public void SettingsItemValuesChanged(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup, IMeldeToSettingsItem item, IMeldeToStringList oldValues, IMeldeToStringList newValues)
        {
            CheckForChangedSettings();
        }

        public void SettingsGroupAdded(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup, IMeldeToSettingsGroup group) { }
        public void SettingsGroupRemoved(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup, IMeldeToSettingsGroup group) { }
        public void SettingsGroupsRemoved(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup, IMeldeToInterfaceList_IMeldeToSettingsGroup groups) { }
        public void SettingsGroupsCleared(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup) { }
        public void SettingsItemAdded(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup, IMeldeToSettingsItem item) { }
        public void SettingsItemRemoved(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup, IMeldeToSettingsItem item) { }
        public void SettingsItemsCleared(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup) { }
        public void SettingsItemValuesCleared(IMeldeToSettings settings, IMeldeToSettingsGroup parentGroup, IMeldeToSettingsItem item, IMeldeToStringList oldValues) { }

        #endregion
    }
}
