/*
 * Backs the settings page for one camera. LoadFromModel captures the camera's current values in a
 * CameraSettingsInfo snapshot, and LoadFromModelCompleted copies that snapshot into bindable
 * properties, converting the low-light preference from the camera's 0 to 100 scale to
 * 0..m_LLPrefMax. Each editable setter marks the page dirty and raises change notifications,
 * including those for derived flags such as CanSetBrightness and the low-light/night-vision
 * combinations. SaveToModel writes the values back to the camera object and to its audio, video
 * and LED settings, and does nothing when the camera is not detected. The title position, title
 * colour and night-vision choice lists are built on first access and cleared on dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
    class CameraSettingsViewModel : SettingsViewModel
    {
        /// <summary>
        /// Async event args for loaded settings
        /// </summary>
        private class CameraSettingsLoadedEventArgs : AsyncCompletedEventArgs
        {
            /// <summary>
            /// Passes the error, cancel flag and user state straight to AsyncCompletedEventArgs;
            /// Info is left for the caller to fill in.
            /// </summary>
            public CameraSettingsLoadedEventArgs(Exception error, bool cancelled, object userState)
                : base(error, cancelled, userState) { }

            public CameraSettingsInfo Info { get; set; }
        }

        /// <summary>
        /// Async thread information for loading settings
        /// </summary>
        private class CameraSettingsInfo
        {
            /// <summary>
            /// Reads everything from the camera in one pass. When the camera is not detected, only
            /// the name, title, colour and audio flag are read, and every device field keeps its
            /// type default (so LowLightPreference is 0 here, not -1).
            /// </summary>
            public CameraSettingsInfo(CCamera camera)
            {
                IsDetected = camera.IsDetected;
                Name = camera.strAssignedName;
                TitlePosition = camera.OverlayTextAlign;
                // by value, as the list's colours are, so that a named colour (the default white) is found in the list
                TitleColor = Color.FromArgb(camera.OverlayTextColor.ToArgb());
                AudioEnabled = camera.AudioEnabled;

                if (camera.IsDetected)
                {
                    Gain = camera.WasatchCamera.AudioSettings.Gain;
                    Flip = camera.WasatchCamera.VideoSettings.Flip;
                    Mirror = camera.WasatchCamera.VideoSettings.Mirror;
                    AutoLevels = camera.WasatchCamera.VideoSettings.AutoLevelsEnabled;
                    Brightness = camera.WasatchCamera.VideoSettings.Brightness;
                    Contrast = camera.WasatchCamera.VideoSettings.Contrast; 
                    HasNightVision = camera.WasatchCamera.VideoSettings.IsNightVisionAvailable;
                    NightVisionEnabled = camera.WasatchCamera.VideoSettings.NightVisionEnabled;
                    LowLightPreference = camera.WasatchCamera.VideoSettings.LowLightPreference;

                    IMeldeToWasatchCamera camWasatchCath;
                    // The LED settings exist only on cameras that also implement
                    // IMeldeToWasatchCamera; for any other camera the LED flags stay false.
                    if ((camWasatchCath = camera.WasatchCamera as IMeldeToWasatchCamera) != null)
                    {
                        IMeldeToCameraWasatchSettings settings = camWasatchCath.WasatchSettings;
                        if (settings != null)
                        {
                            try
                            {
                                // Each LED state is read only when its availability flag is true.
                                // A throw is logged and not rethrown, so fields read before the
                                // failure keep their values and the rest stay false.
                                HasMotionLed = settings.IsMotionLedAvailable;
                                if (HasMotionLed)
                                {
                                    MotionLed = settings.MotionLedEnabled;
                                }
                                HasStatusLed = settings.IsStatusLedAvailable;
                                if (HasStatusLed)
                                {
                                    StatusLed = settings.StatusLedEnabled;
                                }
                            }
                            catch (Exception e)
                            {
                                G.WerksEventLog.Write(LogLevel.Error, "Error loading wasatch settings: " + e.ToString());
                            }
                        }
                    }
                }
            }

            public bool IsDetected { get; private set; }
            public string Name { get; set; }
            public TextAlign TitlePosition { get; set; }
            public Color TitleColor { get; set; }
            public bool AudioEnabled { get; set; }
            public int Gain { get; set; }
            public bool Flip { get; set; }
            public bool Mirror { get; set; }
            public bool AutoLevels { get; set; }
            public int Brightness { get; set; }
            public int Contrast { get; set; }
            public bool HasMotionLed { get; set; }
            public bool MotionLed { get; set; }
            public bool HasStatusLed { get; set; }
            public bool StatusLed { get; set; }
            public bool HasNightVision { get; set; }
            public TriStateBoolean NightVisionEnabled { get; set; }
            /// <summary>
            /// Holds the raw value as the camera reports it; conversion to the page's scale happens
            /// in LoadFromModelCompleted.
            /// </summary>
            public int LowLightPreference { get; set; } // -1 = unavailable
        }

        /// <summary>
        /// The camera this page edits, resolved once from the number given to the constructor and
        /// used by load, save and DeleteCamera.
        /// </summary>
        private CCamera m_camera;
        /// <summary>
        /// Consulted by the AudioEnabled setter before audio can be turned on, and marked accepted
        /// on load when the camera already has audio enabled.
        /// </summary>
        private IAudioDisclaimer m_audioDisclaimer;
        
        public CameraSettingsViewModel(int cameraNumber, IAudioDisclaimer audioDisclaimer)
        {
            // The page number is narrowed to sbyte because that is the type CameraNumber2Camera
            // takes.
            m_camera = G.CameraMgr.CameraNumber2Camera((sbyte)cameraNumber);
            m_audioDisclaimer = audioDisclaimer;
        }

        protected override object LoadFromModel()
        {
            // Builds the snapshot. Its result is what LoadFromModelCompleted later finds in the
            // Info of the SettingsLoadedEventArgs it receives.
            return new CameraSettingsInfo(m_camera);
        }

        protected override void LoadFromModelCompleted(object operationState)
        {
            // On a load error the snapshot is not applied, but the base completion and the
            // IsNotDetected notification still run.
            var e = operationState as SettingsLoadedEventArgs;
            var settings = e.Info as CameraSettingsInfo;
            if (e.Error == null)
            {
                // Every assignment here goes through the public setters, so each one raises its
                // change events and sets IsDirty, as a user edit would.
                Name = settings.Name;
                IsDetected = settings.IsDetected;
                TitlePosition = settings.TitlePosition;
                TitleColor = settings.TitleColor;
                
                Gain = settings.Gain;
                Flip = settings.Flip;
                Mirror = settings.Mirror;
                AutoLevels = settings.AutoLevels;
                Brightness = settings.Brightness;
                Contrast = settings.Contrast;
                HasMotionLed = settings.HasMotionLed;
                MotionLed = settings.MotionLed;
                HasStatusLed = settings.HasStatusLed;
                StatusLed = settings.StatusLed;

                HasNightVision = settings.HasNightVision; // must be before setting NightVisionEnabled due to depedency
                NightVisionEnabled = settings.NightVisionEnabled;
                // The raw value is assigned first so that -1 (unavailable) carries through
                // unchanged; any other value is replaced just below.
                LowLightPreference = settings.LowLightPreference;

                // LowLightPreference is a two-stop value, but is reported by the camera with a scale from {0 -> 100}, so
                // the reported value must be converted to our two-stop model.
                if (settings.LowLightPreference != -1)
                {
                    // Example with m_LLPrefMax = 2: 24 gives (48+50)/100 = 0, 30 gives (60+50)/100
                    // = 1, and 75 gives (150+50)/100 = 2, so the value rounds to the nearest stop.
                    LowLightPreference = ((settings.LowLightPreference * m_LLPrefMax) + 50) / 100; // + 50 to round up
                    // A reported value above 100 could give 3 or more (150 gives (300+50)/100 =
                    // 3), and a value at or below -100 could give a negative result, so the result
                    // is clamped to 0..m_LLPrefMax.
                    if (LowLightPreference > m_LLPrefMax)
                    {
                        LowLightPreference = m_LLPrefMax;
                    }
                    else if (LowLightPreference < 0)
                    {
                        LowLightPreference = 0;
                    }
                }

                // The disclaimer is marked accepted before AudioEnabled is assigned, because the
                // setter asks m_audioDisclaimer.CanEnableAudio before it accepts true.
                if (settings.AudioEnabled)
                {
                    m_audioDisclaimer.Accepted = true;
                }
                AudioEnabled = settings.AudioEnabled;
            }
            base.LoadFromModelCompleted(operationState);
            // Raised again after the base call because IsNotDetected also depends on IsLoaded, not
            // only on IsDetected.
            RaisePropertyChangedEvent("IsNotDetected");
        }

        protected override void SaveToModel()
        {
            // Hack to maintain model integrity - the UI should not allow the save button to be enabled when the camera
            // is not detected, but there seem to be some race issues with the notification to the model, so this
            // simply skips all updates to the model
            if (!m_camera.IsDetected)
            {
                return;
            }

            // Stays -1 when the camera offered no low-light preference, and is passed to
            // VideoSettings.Set that way.
            int LLPref = -1;
            if (LowLightPreference != -1)
            {
                // Similar (but inverse) calculation as above, but without the + 50 round to account for the fact that
                // we also cap the value at 100
                LLPref = (LowLightPreference * 100) / m_LLPrefMax;
                if (LLPref > 100)
                {
                    LLPref = 100;
                }
                else if (LLPref < 0)
                {
                    LLPref = 0;
                }
            }

            // The conversion above only touches this object's own state; the camera is checked
            // before the first write to it.
            VerifyCameraAvailable(m_camera);
            m_camera.strAssignedName = Name;

            m_camera.OverlayTextAlign = TitlePosition;
            // Audio, video and LED settings below are written in that order; a throw from the
            // audio or video Set stops the rest and is not caught here.
            m_camera.OverlayTextColor = TitleColor;
            // Kept in step with the camera, as the page loads audio from here.
            m_camera.AudioEnabled = AudioEnabled;
            // Audio and gain are written together in one call, with the second argument always
            // false.
            m_camera.WasatchCamera.AudioSettings.Set(AudioEnabled, false, Gain);
            m_camera.WasatchCamera.VideoSettings.Set(Flip, Mirror, AutoLevels, Brightness, Contrast, NightVisionEnabled, LLPref);
            IMeldeToWasatchCamera camWasatchCath;
            // The same IMeldeToWasatchCamera check as on load. LED states are written only when
            // the camera reported the LED as available, and a failure is logged instead of failing
            // the save.
            if ((camWasatchCath = m_camera.WasatchCamera as IMeldeToWasatchCamera) != null)
            {
                IMeldeToCameraWasatchSettings settings = camWasatchCath.WasatchSettings;
                if (settings != null)
                {
                    try
                    {
                        if (HasMotionLed)
                        {
                            settings.MotionLedEnabled = MotionLed;
                        }
                        if (HasStatusLed)
                        {
                            settings.StatusLedEnabled = StatusLed;
                        }
                    }
                    catch (Exception e)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, "Error saving wasatch settings: " + e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Top of the page's low-light scale; both conversions scale by it, so changing it changes
        /// how the camera's 0 to 100 value maps to stops.
        /// </summary>
        public static int m_LLPrefMax = 2;

        #region Properties

        private string m_name;
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                if (m_name != value)
                {
                    m_name = value;
                    // Every editable setter follows this pattern: it acts only on a real change,
                    // then sets IsDirty and raises the change event, so assigning an equal value
                    // leaves the page clean.
                    IsDirty = true;
                    RaisePropertyChangedEvent("Name");
                }
            }
        }
        
        private bool m_isDetected;
        /// <summary>
        /// Not marked dirty on change, because detection is reported by the camera, not edited by
        /// the user.
        /// </summary>
        public bool IsDetected
        {
            get
            {
                return m_isDetected;
            }
            set
            {
                if (m_isDetected != value)
                {
                    m_isDetected = value;
                    RaisePropertyChangedEvent("IsDetected");
                    // IsNotDetected is derived from m_isDetected, so it is notified with it.
                    RaisePropertyChangedEvent("IsNotDetected");
                }
            }
        }
        public bool IsNotDetected
        {
            get
            {
                // IsLoaded to prevent the exclamation message before page actually loads
                return !m_isDetected && IsLoaded; 
            }
        }

        private bool m_audioEnabled;
        public bool AudioEnabled
        {
            get
            {
                return m_audioEnabled;
            }
            set
            {
                if (m_audioEnabled != value)
                {
                    // Turning audio off always succeeds; turning it on is accepted only if the
                    // disclaimer allows it.
                    if (!value || m_audioDisclaimer.CanEnableAudio())
                    {
                        m_audioEnabled = value;
                        IsDirty = true;
                        RaisePropertyChangedEvent("AudioEnabled");
                    }
                    else
                    {
                        // The stored value is left unchanged, and the notification is raised from
                        // a thread-pool item instead of inline, so it arrives after this setter
                        // returns and the bound control re-reads the old false.
                        ThreadPool.QueueUserWorkItem(o => RaisePropertyChangedEvent("AudioEnabled")); // bounce back
                    }
                }
            }
        }

        private int m_gain;
        public int Gain
        {
            get
            {
                return m_gain;
            }
            set
            {
                if (m_gain != value)
                {
                    m_gain = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("Gain");
                }
            }
        }

        /// <summary>
        /// Set only during load from the snapshot; it decides whether StatusLed is written back on
        /// save.
        /// </summary>
        public bool HasStatusLed
        {
            get;
            private set;
        }

        private bool m_statusLed;
        public bool StatusLed
        {
            get
            {
                return m_statusLed;
            }
            set
            {
                if (m_statusLed != value)
                {
                    m_statusLed = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("StatusLed");
                }
            }
        }
        
        /// <summary>
        /// Set only during load from the snapshot; it decides whether MotionLed is written back on
        /// save.
        /// </summary>
        public bool HasMotionLed
        {
            get;
            private set;
        }

        private bool m_motionLed;
        public bool MotionLed
        {
            get
            {
                return m_motionLed;
            }
            set
            {
                if (m_motionLed != value)
                {
                    m_motionLed = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("MotionLed");
                }
            }
        }

        private IList<TitlePosition> m_titlePositions;
        /// <summary>
        /// Built on first access and then reused. Each entry pairs an alignment with its display
        /// text from the resources.
        /// </summary>
        public IList<TitlePosition> TitlePositions
        {
            get
            {
                if (m_titlePositions == null)
                {
                    m_titlePositions = new List<TitlePosition>();
                    m_titlePositions.Add(new TitlePosition(TextAlign.TopLeft, Resources.Settings_CameraSettings_TitlePosTL));
                    m_titlePositions.Add(new TitlePosition(TextAlign.TopRight, Resources.Settings_CameraSettings_TitlePosTR));
                    m_titlePositions.Add(new TitlePosition(TextAlign.BottomLeft, Resources.Settings_CameraSettings_TitlePosBL));
                    m_titlePositions.Add(new TitlePosition(TextAlign.BottomRight, Resources.Settings_CameraSettings_TitlePosBR));
                }
                return m_titlePositions;
            }
        }

        private TextAlign m_titlePosition;
        public TextAlign TitlePosition
        {
            get
            {
                return m_titlePosition;
            }
            set
            {
                if (m_titlePosition != value)
                {
                    m_titlePosition = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("TitlePosition");
                }
            }
        }

        private IList<TitleColor> m_titleColors;
        public IList<TitleColor> TitleColors
        {
            get
            {
                if (m_titleColors == null)
                {
                    m_titleColors = new List<TitleColor>();
                    // Opaque white is built from its ARGB value instead of as a named colour, so
                    // it compares equal to the snapshot's TitleColor, which is also built by
                    // value.
                    m_titleColors.Add(new TitleColor(Color.FromArgb(unchecked((int)0xFFFFFFFF))));
                    m_titleColors.Add(new TitleColor(C.Color_CalbeliaGray7));
                }
                return m_titleColors;
            }
        }

        private Color m_titleColor;
        public Color TitleColor
        {
            get
            {
                return m_titleColor;
            }
            set
            {
                // Color comparison here also takes into account whether a colour is named, which
                // is why both sides are built by value.
                if (m_titleColor != value)
                {
                    m_titleColor = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("TitleColor");
                }
            }
        }

        private bool m_autoLevels;
        public bool AutoLevels
        {
            get
            {
                return m_autoLevels;
            }
            set
            {
                if (m_autoLevels != value)
                {
                    m_autoLevels = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("AutoLevels");
                    // Brightness and contrast are editable only when auto levels are off, so both
                    // derived flags are notified here.
                    RaisePropertyChangedEvent("CanSetBrightness");
                    RaisePropertyChangedEvent("CanSetContrast");
                }
            }
        }

        public bool CanSetBrightness
        {
            get
            {
                return !AutoLevels;
            }
        }

        private int m_brightness;
        public int Brightness
        {
            get
            {
                return m_brightness;
            }
            set
            {
                if (m_brightness != value)
                {
                    m_brightness = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("Brightness");
                }
            }
        }

        public bool CanSetContrast
        {
            get
            {
                return !AutoLevels;
            }
        }

        private int m_contrast;
        public int Contrast
        {
            get
            {
                return m_contrast;
            }
            set
            {
                if (m_contrast != value)
                {
                    m_contrast = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("Contrast");
                }
            }
        }

        private bool m_flip;
        public bool Flip
        {
            get
            {
                return m_flip;
            }
            set
            {
                if (m_flip != value)
                {
                    m_flip = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("Flip");
                }
            }
        }

        private bool m_mirror;
        public bool Mirror
        {
            get
            {
                return m_mirror;
            }
            set
            {
                if (m_mirror != value)
                {
                    m_mirror = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("Mirror");
                }
            }
        }

        private bool m_hasNightVision;
        public bool HasNightVision
        {
            get
            {
                return m_hasNightVision;
            }
            set
            {
                if (m_hasNightVision != value)
                {
                    m_hasNightVision = value;
                    // Not marked dirty, because availability comes from the camera.
                    // LoadFromModelCompleted sets it before NightVisionEnabled.
                    RaisePropertyChangedEvent("HasNightVision");
                }
            }
        }
        
        private IList<TriStateBoolenDescribed> m_nightVisionStates;
        public IList<TriStateBoolenDescribed> NightVisionStates
        {
            get
            {
                if (m_nightVisionStates == null)
                {
                    // Only two modes are offered: UNDEFINED, shown as auto, and FALSE, shown as
                    // off.
                    m_nightVisionStates = new List<TriStateBoolenDescribed>();
                    m_nightVisionStates.Add(new TriStateBoolenDescribed(TriStateBoolean.UNDEFINED, Resources.Settings_CameraSettings_NightVisionAuto));
                    m_nightVisionStates.Add(new TriStateBoolenDescribed(TriStateBoolean.FALSE, Resources.Settings_CameraSettings_NightVisionOff));
                }
                return m_nightVisionStates;
            }
        }

        private TriStateBoolean m_nightVisionEnabled = TriStateBoolean.UNDEFINED;
        public TriStateBoolean NightVisionEnabled
        {
            get
            {
                return m_nightVisionEnabled;
            }
            set
            {
                if (m_nightVisionEnabled != value)
                {
                    m_nightVisionEnabled = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("NightVisionEnabled");
                    // NightVisionIsAuto is derived from this field, so it is notified on each
                    // change.
                    RaisePropertyChangedEvent("NightVisionIsAuto");
                }
            }
        }
        public bool NightVisionIsAuto
        {
            get
            {
                return m_nightVisionEnabled == TriStateBoolean.UNDEFINED;
            }
            set
            {
                // true maps to UNDEFINED (auto) and false to FALSE (off). The two combined
                // low-light flags are notified here in addition to what the NightVisionEnabled
                // setter raises.
                NightVisionEnabled = value ? TriStateBoolean.UNDEFINED : TriStateBoolean.FALSE;
                RaisePropertyChangedEvent("LowLightPreferenceAvailableAndNightVisionAuto");
                RaisePropertyChangedEvent("LowLightPreferenceAvailableAndNightVisionNotAuto");
            }
        }

        /// <summary>
        /// Starts at -1 so that the page shows the preference as unavailable until a load supplies
        /// a value.
        /// </summary>
        private int m_lowLightPreference = -1;
        public int LowLightPreference
        {
            get
            {
                return m_lowLightPreference;
            }
            set
            {
                if (m_lowLightPreference != value)
                {
                    m_lowLightPreference = value;
                    IsDirty = true;
                    // Every flag derived from this value is notified, because moving to or from -1
                    // changes whether the preference is available.
                    RaisePropertyChangedEvent("LowLightPreference");
                    RaisePropertyChangedEvent("LowLightPreferenceUnavailable");
                    RaisePropertyChangedEvent("LowLightPreferenceAvailable");
                    RaisePropertyChangedEvent("LowLightPreferenceAvailableAndNightVisionAuto");
                    RaisePropertyChangedEvent("LowLightPreferenceAvailableAndNightVisionNotAuto");
                }
            }
        }
        public bool LowLightPreferenceUnavailable
        {
            get
            {
                return m_lowLightPreference == -1;
            }
        }
        public bool LowLightPreferenceAvailable
        {
            get
            {
                return !LowLightPreferenceUnavailable;
            }
        }
        public bool LowLightPreferenceAvailableAndNightVisionAuto
        {
            get
            {
                // Example: with a preference of 1 and night vision UNDEFINED this is true; with
                // night vision FALSE the NotAuto variant below is true instead.
                return LowLightPreferenceAvailable && NightVisionIsAuto;
            }
        }
        public bool LowLightPreferenceAvailableAndNightVisionNotAuto
        {
            get
            {
                return LowLightPreferenceAvailable && !NightVisionIsAuto;
            }
        }

        #endregion

        #region Methods

        public void DeleteCamera()
        {
            // The index and MAC address are read before RemoveCamera runs, so both the camera
            // manager and the remote-viewing site get the identifiers of this camera.
            sbyte cameraNumber = m_camera.s8Index;
            string macAddress = m_camera.strMacAddress_Camera;
            G.CameraMgr.RemoveCamera(cameraNumber);
            G.RemoteViewing.DeleteCameraFromActiveSite(macAddress);
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Called through public Dispose only (C# cannot access properties from finalizer)
                if (m_nightVisionStates != null)
                {
                    // Each list exists only if its property was read, hence the null checks before
                    // clearing.
                    m_nightVisionStates.Clear();
                }
                if (m_titlePositions != null)
                {
                    m_titlePositions.Clear();
                }
                if (m_titleColors != null)
                {
                    m_titleColors.Clear();
                }
            }
            // The base disposal runs whether or not disposing is true.
            base.Dispose(disposing);
        }

        #endregion
    }

    /// <summary>
    /// One entry of the title-position choice list: an alignment with its display text.
    /// </summary>
    public class TitlePosition
    {
        public TitlePosition(TextAlign position, string positionName)
        {
            Position = position;
            PositionName = positionName;
        }

        public TextAlign Position { get; set; }
        public string PositionName { get; set; }
    }

    /// <summary>
    /// One entry of the title-colour choice list, wrapping a single colour.
    /// </summary>
    public class TitleColor
    {
        public TitleColor(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; set; }
    }

    /// <summary>
    /// One entry of the night-vision choice list: a tri-state value with its display text.
    /// </summary>
    public class TriStateBoolenDescribed
    {
        public TriStateBoolenDescribed(TriStateBoolean state, string description)
        {
            State = state;
            Description = description;
        }

        public TriStateBoolean State { get; set; }
        public string Description { get; set; }
    }
}
