/*
 * Holds a camera's motion detection settings for binding to a settings page. LoadFromModel reads
 * the sensitivity, the zone limit, the zones, the current PTZ rectangle and a live still from the
 * camera into a MotionSettingsInfo. LoadFromModelCompleted then copies that onto the bindable
 * properties. SaveToModel writes the sensitivity and then either resets the camera's zones or
 * replaces them with the user's rectangles. Changes to ZoneOption, to Sensitivity and, once
 * IsLoaded is true, to MotionZones set IsDirty; the other properties only raise change
 * notifications.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Werks.Settings.ViewModels;
namespace SyriRen.Werks.Settings.Pages
{
    class MotionSettingsViewModel : SettingsViewModel
    {
        #region Constructors
        public MotionSettingsViewModel(int cameraNumber, Size imageSize)
        {
            // The number is cast to sbyte, so values outside -128..127 wrap before the lookup.
            m_camera = G.CameraMgr.CameraNumber2Camera((sbyte)cameraNumber);

            // Starts on the shared 1x1 placeholder, which the ViewportStill setter never disposes.
            m_viewportStill = _emptyBitmap;
            m_viewportImageSize = imageSize;

            MotionZones = new BindingList<Rectangle>();
            // Every add, remove or clear can change CanClearZones, so it is re-announced here.
            // IsDirty is set only when IsLoaded is true, so list changes made while IsLoaded is
            // false do not mark the page dirty.
            MotionZones.ListChanged += delegate
            {
                RaisePropertyChangedEvent("CanClearZones");

                if (IsLoaded)
                {
                    IsDirty = true;
                }
            };
        }

        #endregion

        #region SettingsViewModel overrides

        protected override void LoadingFromModel()
        {
            base.LoadingFromModel();
            // Empties the bound list so the zones added in LoadFromModelCompleted do not pile onto
            // the ones from an earlier load.
            MotionZones.Clear();
        }

        protected override object LoadFromModel()
        {
            VerifyCameraAvailable(m_camera);

            var mmInfo = new MotionSettingsInfo
            {
                OverallMotionSensitivity = m_camera.WasatchCamera.VideoMotionDetection.OverallMotionSensitivity,
                MotionZoneMaxCount = m_camera.WasatchCamera.VideoMotionDetection.MotionZoneMaxCount,
                MotionZoneFullExtent = m_camera.WasatchCamera.VideoMotionDetection.MotionZoneFullExtent.ToRectangle(),
                Ptz = m_camera.WasatchCamera.VideoPtz.CurrentPosition.ToRectangle(),
                ViewportStill = GetCameraStillImage()
            };

            var motionDetection = m_camera.WasatchCamera.VideoMotionDetection;
            var zones = motionDetection.MotionZones;
            var fullSensor = mmInfo.FullSensor = IsFullSensor(zones,
                motionDetection.MotionZoneFullExtent);

            // In full sensor mode no zones are copied, so the bound list stays empty and
            // CanClearZones stays false.
            if (!fullSensor)
            {
                for (var i = 0; i < zones.Count; i++)
                {
                    var zone = zones[i];
                    // Only the polygon's bounding box is kept, so a non-rectangular zone becomes
                    // its enclosing rectangle here and is saved back as that rectangle.
                    mmInfo.MotionZones.Add(zone.Polygon.Bounds.ToRectangle());
                }
            }

            return mmInfo;
        }

        private Image GetCameraStillImage()
        {
            var img = m_camera.CaptureCurrentPtzLiveImage(m_viewportImageSize, 100);
            // When no image is captured, the placeholder is used so ViewportStill is never set to
            // null from here.
            return img ?? _emptyBitmap;
        }

        /// <summary>
        /// Returns true for a null or empty list, false for two or more zones, and for exactly one
        /// zone returns true only if its polygon matches the full extent. For example, one zone
        /// covering the whole extent counts as full sensor and loads as FullSensor with no user
        /// zones.
        /// </summary>
        private static bool IsFullSensor(IMeldeToCameraVideoMotionZoneList motionZones, MeldeToRectangle fullExtent)
        {
            if (motionZones == null || motionZones.Count == 0)
            {
                return true;
            }

            if (motionZones.Count > 1)
            {
                return false;
            }
            return motionZones[0].Polygon.EquivalentToRectangle(fullExtent);
        }

        protected override void LoadFromModelCompleted(object operationState)
        {
            // Both the result and any error arrive in the SettingsLoadedEventArgs; when Error is
            // set, the properties keep their earlier values.
            var slea = operationState as SettingsLoadedEventArgs;

            var mmInfo = slea.Info as MotionSettingsInfo;

            if (slea.Error == null)
            {
                ZoneOption = mmInfo.FullSensor ? ZoneOption.FullSensor : ZoneOption.UserDefined;

                Ptz = mmInfo.Ptz;
                // Assigning through the property disposes the previous still unless it is the
                // placeholder.
                ViewportStill = mmInfo.ViewportStill;
                Sensitivity = mmInfo.OverallMotionSensitivity;
                MotionZoneMaxCount = mmInfo.MotionZoneMaxCount;

                foreach (var zone in mmInfo.MotionZones)
                {
                    MotionZones.Add(zone);
                }

                // The warning is raised when the camera's current PTZ position does not include a
                // motion zone.
                FieldOfViewWarning = !m_camera.CurrentPtzPositionIncludesMotionZone();
            }

            base.LoadFromModelCompleted(operationState);
        }


        protected override void SaveToModel()
        {
            VerifyCameraAvailable(m_camera);
            m_camera.WasatchCamera.VideoMotionDetection.OverallMotionSensitivity = Sensitivity;

            // An empty user zone list is saved as full sensor, which also switches the bound
            // ZoneOption and raises its dependent notifications.
            if (MotionZones.Count == 0)
            {
                ZoneOption = ZoneOption.FullSensor;
            }
            if (ZoneOption == ZoneOption.FullSensor)
            {
                // Full sensor clears all zones on the camera and returns before any user
                // rectangles are written.
                m_camera.WasatchCamera.VideoMotionDetection.ResetMotionZones();
                return;
            }
            // A fresh list is filled from every bound rectangle and then assigned in one step,
            // replacing the camera's zones as a whole.
            var zones = m_camera.WasatchCamera.VideoMotionDetection.CreateNewMotionZoneList();

            foreach (var zone in MotionZones)
            {
                zones.Add(zones.CreateNewRectangleMotionZone(MeldeToRectangle.FromRectangle(zone)));
            }
            m_camera.WasatchCamera.VideoMotionDetection.MotionZones = zones as IMeldeToCameraVideoMotionZoneList;
        }

        protected override void SaveToModelCompleted(object operationState)
        {
            var slea = operationState as SettingsLoadedEventArgs;

            if (slea.Error == null)
            {
                // After a successful save the zones may differ, so the field-of-view check is
                // redone against the current PTZ position.
                FieldOfViewWarning = !m_camera.CurrentPtzPositionIncludesMotionZone();
            }
            base.SaveToModelCompleted(operationState);
        }


        #endregion

        #region Public properties

        /// <summary>
        /// HasFullImage, HasUserZones and CanClearZones are all derived from this value, so each of
        /// them is announced whenever it changes.
        /// </summary>
        public ZoneOption ZoneOption
        {
            get { return m_zoneOption; }
            set
            {
                if (m_zoneOption != value)
                {
                    m_zoneOption = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("ZoneOption");
                    RaisePropertyChangedEvent("HasFullImage");
                    RaisePropertyChangedEvent("HasUserZones");
                    RaisePropertyChangedEvent("CanClearZones");
                }
            }
        }

        public bool HasFullImage
        {
            get { return ZoneOption == ZoneOption.FullSensor; }
        }

        public bool HasUserZones
        {
            get { return ZoneOption == ZoneOption.UserDefined; }
        }

        public bool CanClearZones
        {
            // True only in user-defined mode with at least one zone; it is kept current by the
            // ListChanged handler and the ZoneOption setter.
            get { return HasUserZones && MotionZones.Count > 0; }
        }


        /// <summary>
        /// This is display state only, so changing it does not set IsDirty.
        /// </summary>
        public bool FieldOfViewWarning
        {
            get { return m_fieldOfViewWarning; }
            set
            {
                if (m_fieldOfViewWarning != value)
                {
                    m_fieldOfViewWarning = value;
                    RaisePropertyChangedEvent("FieldOfViewWarning");
                }
            }
        }

        public Rectangle Ptz
        {
            get { return m_ptz; }
            set
            {
                if (m_ptz != value)
                {
                    m_ptz = value;
                    RaisePropertyChangedEvent("Ptz");
                }
            }
        }

        public BindingList<Rectangle> MotionZones { get; private set; }

        public int MotionZoneMaxCount
        {
            get { return m_motionZoneMaxCount; }
            set
            {
                if (m_motionZoneMaxCount != value)
                {
                    m_motionZoneMaxCount = value;
                    RaisePropertyChangedEvent("MotionZoneMaxCount");
                }
            }
        }

        /// <summary>
        /// The view model owns the images it is given: the old one is disposed on replacement
        /// unless it is the placeholder, so an image must not be used elsewhere after it has been
        /// replaced here.
        /// </summary>
        public Image ViewportStill
        {
            get { return m_viewportStill; }
            set
            {
                if (m_viewportStill != value)
                {
                    if (m_viewportStill != null && m_viewportStill != _emptyBitmap)
                    {
                        m_viewportStill.Dispose();
                    }
                    m_viewportStill = value;
                    RaisePropertyChangedEvent("ViewportStill");
                }
            }
        }

        public int Sensitivity
        {
            get { return m_sensitivity; }
            set
            {
                if (m_sensitivity != value)
                {
                    m_sensitivity = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("Sensitivity");
                }
            }
        }

        /// <summary>
        /// True only when a camera is present and its firmware version is at least 3.0.196; the
        /// check runs again on each read.
        /// </summary>
        public bool Supports0AsNeverRecord
        {
            get { return m_camera != null && m_camera.GetFwVersion() >= new Version(3, 0, 196); }
        }

        public bool Supports100AsAlwaysRecord
        {
            get { return m_camera != null && m_camera.GetFwVersion() >= new Version(3, 4, 33); }
        }

        #endregion

        #region Private data

        private CCamera m_camera;
        /// <summary>
        /// Static, so one placeholder is shared by every instance; this is why the setter skips
        /// disposing it.
        /// </summary>
        private static Bitmap _emptyBitmap = new Bitmap(1, 1);
        // The current still image for the camera
        private Image m_viewportStill = null;
        // The size to display the above image
        private Size m_viewportImageSize = Size.Empty;
        // The current ptz field-of-view for the camera
        private Rectangle m_ptz = Rectangle.Empty;

        private int m_sensitivity;
        private ZoneOption m_zoneOption;

        private bool m_fieldOfViewWarning;
        private int m_motionZoneMaxCount;

        #endregion

        #region private classes

        /// <summary>
        /// Carries everything LoadFromModel gathers so that LoadFromModelCompleted can apply it; it
        /// reaches that method through SettingsLoadedEventArgs.Info.
        /// </summary>
        private class MotionSettingsInfo
        {
            public MotionSettingsInfo()
            {
                MotionZones = new BindingList<Rectangle>();
            }

            public bool FullSensor { get; set; }

            public BindingList<Rectangle> MotionZones { get; set; }

            public int OverallMotionSensitivity { get; set; }

            public Rectangle MotionZoneFullExtent { get; set; }

            public int MotionZoneMaxCount { get; set; }

            public Rectangle Ptz { get; set; }

            public Image ViewportStill { get; set; }
        }
        #endregion
    }
}
