/*
 * Turns camera discovery, recording, segment protection and remote-viewing events into user
 * alerts. An alert can be a pop-up notification window, a sound, or the launch of an external
 * program, and each alert type has its own settings. Initialize attaches static handlers to
 * G.RemoteViewing, its SiteManager and G.CameraMgr; each handler decides which alert applies and
 * calls a TriggerAlertsFor method, which reads the site-wide settings (per-camera settings for
 * motion) and passes them to DisplayNotificationWindow, PlaySoundAlert and RunAppAlert. A camera
 * that stops being detected is held as a candidate, and a one-shot timer rechecks it after a
 * ten-second threshold before any alert is raised. SaveState and RestoreState write and read the
 * settings as positional text lines, so their field order must match exactly.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Diagnostics;

using SyriRen.Logging;
using SyriRen.Interop;
using SyriRen.Werks;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Site;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Properties;

using Syriren.Core.Attributes;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;
using SyriRen.Werks.XMPP;

using Calbelia.Brarenia.MeldeTo;
using LogLevel = SyriRen.Logging.LogLevel;

namespace SyriRen.Werks.Alerts
{
    /// <summary>
    /// Every member is static. Event handlers that may run on different threads share the fields
    /// below, so the shared collections are guarded by locks taken on the collection itself or on
    /// m_camerasGoneMissingLock.
    /// </summary>
    public class AlertsManager
    {
        #region Static Class Constructor and Structures
        
        /// <summary>
        /// Minus one millisecond, the value System.Threading.Timer.Change treats as "never". It is
        /// passed as the period so the gone-missing timer fires once per scheduling, and as both
        /// arguments to stop the timer.
        /// </summary>
        private static readonly TimeSpan _infiniteTimeSpan;
        /// <summary>
        /// A camera must stay out of DetectedAndReady for longer than this before it is reported as
        /// not detected. The same span is the default wait passed to
        /// FindNextTimeOutForExistingCameraGoneMissingCheck.
        /// </summary>
        private static readonly TimeSpan _cameraMissingAlertThreshold;

        /// <summary>
        /// Lower bound on the timer wait, so a candidate whose deadline has already passed is
        /// checked after one second instead of with a zero due time.
        /// </summary>
        private static readonly TimeSpan _minimumNextExistingCameraGoneMissingCheck;

        /// <summary>
        /// Makes Initialize return early on a second call so the handlers are not attached twice;
        /// Uninitialize clears it so Initialize can attach them again.
        /// </summary>
        private static bool m_initialized;

        /// <summary>
        /// MAC addresses recorded by CameraMgr_OnCameraObjectCreated in no-online-account mode. The
        /// first DetectedAndReady event for such a MAC raises a new camera alert instead of an
        /// existing camera alert and removes the entry.
        /// </summary>
        private static StringCollection m_newCameras;
        /// <summary>
        /// Cameras that reported NotDetected and are waiting out the threshold. The timer callback
        /// either drops them or moves them to the list below.
        /// </summary>
        private static StringCollection m_camerasGoneMissingAlertCandidates;
        /// <summary>
        /// Cameras for which the not-detected alert has been raised. When one returns to
        /// DetectedAndReady it gets the after-missing alert and is removed.
        /// </summary>
        private static StringCollection m_camerasGoneMissingThatNeedAlert;
        /// <summary>
        /// Last discovery state change time seen per MAC. It lets the discovery handler ignore
        /// repeated status events that carry no new change.
        /// </summary>
        private static Dictionary<string, DateTime> m_camerasLastDiscoveryStateChange;
        /// <summary>
        /// Lock object for the two gone-missing lists and for timer rescheduling. The timer
        /// callback and the discovery handler can run at the same time.
        /// </summary>
        private static object m_camerasGoneMissingLock;
        /// <summary>
        /// Created by Initialize with no due time, so it is idle until a NotDetected camera
        /// schedules it. Its callback runs on a thread-pool thread.
        /// </summary>
        private static System.Threading.Timer m_camerasGoneMissingTimer;

        /// <summary>
        /// Stored values behind the public properties of the same names. SaveState writes these
        /// fields and RestoreState sets them directly, so restoring raises no change events.
        /// </summary>
        private static bool m_disableAllNotificationWindows;
        private static bool m_muteAllSounds;
        private static bool m_disableAllApplicationAlerts;

        /// <summary>
        /// Set after a disconnection alert. The next OK response while Connected raises one
        /// reconnection alert and clears this flag.
        /// </summary>
        private static bool m_alertOnRemoteViewingReconnection;
        /// <summary>
        /// False after any login status other than Connected. The next registered products event
        /// only sets it to true and raises nothing.
        /// </summary>
        private static bool m_receivedFirstRegisteredProductsAfterLogin;
        /// <summary>
        /// Set when an OK response arrives while the login status is still Online.
        /// RemoteViewing_LoginStatusChanged reruns the connection logic when the status reaches
        /// Connected.
        /// </summary>
        private static bool m_triggerRemoteViewingReconnectionAlertOnLoginStatusConnected;

        /// <summary>
        /// Start of a ten-second quiet period during which new camera, connection and registered
        /// product alerts are dropped. Initialize and RestoreState both reset it.
        /// </summary>
        private static DateTime m_initializedTime;

        /// <summary>
        /// Site-wide settings per alert type, filled with defaults by the static constructor. The
        /// trigger methods index it directly; a missing key throws inside their try blocks and is
        /// logged.
        /// </summary>
        private static Dictionary<AlertType, AlertTypeSettings> m_siteAlertSettings;
        /// <summary>
        /// Per-camera settings keyed by MAC address. EnsureCameraAlertSettingsInitialized gives
        /// each new camera a single MotionDetected entry cloned from the site setting.
        /// </summary>
        private static Dictionary<string, Dictionary<AlertType, AlertTypeSettings>> m_cameraAlertSettings;

        /// <summary>
        /// Parameters of the notification windows on screen, kept in ascending OffsetFromBottom
        /// order by SetNotificationWindowOffsetFromBottom. Access is guarded by locking the list.
        /// </summary>
        private static List<NotificationWindowParameters> m_currentNotificationWindows;
        /// <summary>
        /// Lowest offset, in pixels above the bottom of the working area, known to be free for the
        /// next window. Closing windows can lower it, and placing windows raises it.
        /// </summary>
        private static int m_lowestAvailableNotificationWindowOffset;

        /// <summary>
        /// Together with m_maxNotifyFrequency, this allows at most one protected-segment window per
        /// five seconds, across all cameras.
        /// </summary>
        private static DateTime m_lastNotifyWindow;
        private static TimeSpan m_maxNotifyFrequency;

        /// <summary>
        /// Builds the collections and default site settings before the class is first used. The
        /// order matters: InitializeDefaultSiteAlertSettings runs last because it fills
        /// m_siteAlertSettings, created just above. Event subscriptions wait for Initialize.
        /// </summary>
        static AlertsManager()
        {
            // Timeout.Infinite is -1, so this is a span of minus one millisecond, which the timer
            // treats as "disabled".
            _infiniteTimeSpan = new TimeSpan(0, 0, 0, 0, System.Threading.Timeout.Infinite);
            _cameraMissingAlertThreshold = new TimeSpan(0, 0, 10);

            _minimumNextExistingCameraGoneMissingCheck = new TimeSpan(0, 0, 1);

            m_initialized = false;

            m_camerasGoneMissingLock = new object();

            m_disableAllNotificationWindows = false;
            m_muteAllSounds = false;
            m_disableAllApplicationAlerts = false;

            m_alertOnRemoteViewingReconnection = false;
            m_receivedFirstRegisteredProductsAfterLogin = false;
            m_triggerRemoteViewingReconnectionAlertOnLoginStatusConnected = false;

            m_currentNotificationWindows = new List<NotificationWindowParameters>();
            m_lowestAvailableNotificationWindowOffset = 0;

            // With MinValue, the first protected-segment change always passes the five-second
            // check, because Now minus MinValue is far larger.
            m_lastNotifyWindow = DateTime.MinValue;
            m_maxNotifyFrequency = new TimeSpan(0, 0, 5);

            m_newCameras = new StringCollection();

            m_camerasGoneMissingAlertCandidates = new StringCollection();
            m_camerasGoneMissingThatNeedAlert = new StringCollection();
            m_camerasLastDiscoveryStateChange = new Dictionary<string, DateTime>();

            m_siteAlertSettings = new Dictionary<AlertType, AlertTypeSettings>();
            m_cameraAlertSettings = new Dictionary<string, Dictionary<AlertType, AlertTypeSettings>>();

            // Site defaults must exist before any camera entry is created, because camera entries
            // clone the site MotionDetected setting.
            InitializeDefaultSiteAlertSettings();
        }

        #endregion

        #region Initialize and Uninitialize Methods

        /// <summary>
        /// Returns at once if already initialized. G.RemoteViewing, its SiteManager and G.CameraMgr
        /// must already exist, because they are dereferenced here without null checks.
        /// </summary>
        public static void Initialize()
        {
            if (m_initialized)
            {
                return;
            }

            // No due time or period is given, so the timer stays idle until the discovery handler
            // calls Change for a NotDetected camera.
            m_camerasGoneMissingTimer = new System.Threading.Timer(CheckForExistingCameraGoneMissingCallback);

            // Login, streaming, last result and registered product events feed the connection and
            // remote-viewing alerts. The handlers read G.RemoteViewing state directly rather than
            // the event arguments.
            G.RemoteViewing.OnRVLoginStatusChanged += RemoteViewing_LoginStatusChanged;
            G.RemoteViewing.OnRVStreamingStatusChanged += RemoteViewing_OnRVStreamingStatusChanged;
            G.RemoteViewing.OnRVLastResultTypeChanged += RemoteViewing_OnRVLastResultTypeChanged;
            G.RemoteViewing.OnRVRegisteredProductsChanged += RemoteViewing_OnRVRegisteredProductsChanged;

            G.RemoteViewing.SiteManager.NewlyDiscoveredCameraAddedToSite += SiteManager_NewlyDiscoveredCameraAddedToSite;

            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged += CameraMgr_OnAnyCameraDiscoveryStatusChanged;
            G.CameraMgr.AnyCameraMediaRecordingStartingEvent += CameraMgr_AnyCameraMediaRecordingStartingAlertEvent;
            G.CameraMgr.AnyCameraMediaRecordingStartedEvent += CameraMgr_AnyCameraMediaRecordingStartedAlertEvent;
            G.CameraMgr.AnyCameraMediaRecordingMotionDetectedAlertEvent += CameraMgr_AnyCameraMediaRecordingMotionDetectedAlertEvent;
            G.CameraMgr.AnyCameraMediaRecordingEndedEvent += CameraMgr_AnyCameraMediaRecordingEndedAlertEvent;
            G.CameraMgr.OnAnySegmentProtectedStatusChanged += CameraMgr_OnAnySegmentProtectedStatusChanged;
            G.CameraMgr.OnCameraObjectCreated += CameraMgr_OnCameraObjectCreated;
            G.CameraMgr.OnCameraObjectDestroyed += CameraMgr_OnCameraObjectDestroyed;

            // Starts the ten-second quiet period, so discovery and connection events raised during
            // startup produce no alert.
            m_initializedTime = DateTime.Now;

            m_initialized = true;
        }

        /// <summary>
        /// Stops the timer and detaches every handler Initialize attached. Unlike Initialize, it
        /// checks the managers for null. Disposing a Timer does not wait for a callback already
        /// running.
        /// </summary>
        public static void Uninitialize()
        {
            m_initialized = false;

            if (m_camerasGoneMissingTimer != null)
            {
                m_camerasGoneMissingTimer.Dispose();
                // Both the discovery handler and the timer callback check for null before
                // rescheduling, so clearing the field stops any further rescheduling.
                m_camerasGoneMissingTimer = null;
            }

            // The SiteManager is still dereferenced without a check once G.RemoteViewing is
            // non-null.
            if (G.RemoteViewing != null)
            {
                G.RemoteViewing.OnRVLoginStatusChanged -= RemoteViewing_LoginStatusChanged;
                G.RemoteViewing.OnRVStreamingStatusChanged -= RemoteViewing_OnRVStreamingStatusChanged;
                G.RemoteViewing.OnRVLastResultTypeChanged -= RemoteViewing_OnRVLastResultTypeChanged;
                G.RemoteViewing.OnRVRegisteredProductsChanged -= RemoteViewing_OnRVRegisteredProductsChanged;

                G.RemoteViewing.SiteManager.NewlyDiscoveredCameraAddedToSite -= SiteManager_NewlyDiscoveredCameraAddedToSite;
            }

            if (G.CameraMgr != null)
            {
                G.CameraMgr.OnAnyCameraDiscoveryStatusChanged -= CameraMgr_OnAnyCameraDiscoveryStatusChanged;
                G.CameraMgr.AnyCameraMediaRecordingStartingEvent -= CameraMgr_AnyCameraMediaRecordingStartingAlertEvent;
                G.CameraMgr.AnyCameraMediaRecordingStartedEvent -= CameraMgr_AnyCameraMediaRecordingStartedAlertEvent;
                G.CameraMgr.AnyCameraMediaRecordingMotionDetectedAlertEvent -= CameraMgr_AnyCameraMediaRecordingMotionDetectedAlertEvent;
                G.CameraMgr.AnyCameraMediaRecordingEndedEvent -= CameraMgr_AnyCameraMediaRecordingEndedAlertEvent;
                G.CameraMgr.OnAnySegmentProtectedStatusChanged -= CameraMgr_OnAnySegmentProtectedStatusChanged;
                G.CameraMgr.OnCameraObjectCreated -= CameraMgr_OnCameraObjectCreated;
                G.CameraMgr.OnCameraObjectDestroyed -= CameraMgr_OnCameraObjectDestroyed;
            }
        }

        #endregion

        #region Properties

        
        /// <summary>
        /// Returns the live dictionary, not a copy. Edits by callers affect the next alert and are
        /// written by SaveState.
        /// </summary>
        public static Dictionary<AlertType, AlertTypeSettings> SiteAlertSettings
        {
            get { return m_siteAlertSettings; }
        }
        
        /// <summary>
        /// Returns the live per-camera map, not a copy. The discovery handler indexes it by MAC
        /// right after EnsureCameraAlertSettingsInitialized has created the entry.
        /// </summary>
        public static Dictionary<string, Dictionary<AlertType, AlertTypeSettings>> CameraAlertSettings
        {
            get { return m_cameraAlertSettings; }
        }

        #region Session Variables

        public static event EventHandler DisableAllNotificationWindowsChanged;
        public static event EventHandler MuteAllSoundsChanged;
        public static event EventHandler DisableAllApplicationAlertsChanged;

        /// <summary>
        /// Reads as true whenever IsDesktopAlertsEnabled is false, whatever is stored. Setting
        /// false without that subscription throws UnauthorizedAccessException, but only if the
        /// stored value differs. Example: the stored value is false and there is no subscription;
        /// the getter returns true, and setting false does nothing because it equals the stored
        /// value.
        /// </summary>
        public static bool DisableAllNotificationWindows
        {
            get { return (!IsDesktopAlertsEnabled) ? true : m_disableAllNotificationWindows; }
            set
            {
                if (value != m_disableAllNotificationWindows)
                {
                    // Turning a switch on is always allowed. Only turning one off needs the
                    // subscription.
                    if (value == false && !IsDesktopAlertsEnabled)
                    {
                        throw new UnauthorizedAccessException(
                            "A SyriRen Platinum subscription is required for this feature.");
                    }

                    m_disableAllNotificationWindows = value;

                    // The event fires asynchronously through EventHelper, so listeners may run
                    // after the setter has returned.
                    EventHelper.FireEventAsync(DisableAllNotificationWindowsChanged, null, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Same rules as DisableAllNotificationWindows: reads as true without the subscription, and
        /// setting false throws then only if the stored value is true.
        /// </summary>
        public static bool MuteAllSounds
        {
            get { return (!IsDesktopAlertsEnabled) ? true : m_muteAllSounds; }
            set
            {
                if (value != m_muteAllSounds)
                {
                    if (value == false && !IsDesktopAlertsEnabled)
                    {
                        throw new UnauthorizedAccessException(
                            "A SyriRen Platinum subscription is required for this feature.");
                    }

                    m_muteAllSounds = value;

                    EventHelper.FireEventAsync(MuteAllSoundsChanged, null, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Same pattern for the external program alerts. All four RunAppAlert overloads read this
        /// property.
        /// </summary>
        public static bool DisableAllApplicationAlerts
        {
            get { return (!IsDesktopAlertsEnabled) ? true : m_disableAllApplicationAlerts; }
            set
            {
                if (value != m_disableAllApplicationAlerts)
                {
                    if (value == false && !IsDesktopAlertsEnabled)
                    {
                        throw new UnauthorizedAccessException(
                            "A SyriRen Platinum subscription is required for this feature.");
                    }

                    m_disableAllApplicationAlerts = value;

                    EventHelper.FireEventAsync(DisableAllApplicationAlertsChanged, null, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// True only when G.RemoteViewing exists and reports IsPlatinum. When it is false, the
        /// three switches above read as on: windows disabled, sounds muted and programs disabled.
        /// </summary>
        public static bool IsDesktopAlertsEnabled
        {
            get { return (G.RemoteViewing != null && G.RemoteViewing.IsPlatinum); }
        }

        #endregion

        #region Convenience Functions For Alert Types

        /// <summary>
        /// Collapses several alert types into one tri-state value for a checkbox. Example: two
        /// types enabled and one disabled give Indeterminate; all enabled give Checked; all
        /// disabled, or null arguments, give Unchecked. A type missing from the dictionary throws
        /// KeyNotFoundException.
        /// </summary>
        private static CheckState AreNotificationsEnabled(Dictionary<AlertType, AlertTypeSettings> settings, 
            AlertType[] alertTypes)
        {
            int enabled = 0;
            int disabled = 0;

            if (settings != null && alertTypes != null)
            {
                foreach (AlertType alertType in alertTypes)
                {
                    if (settings[alertType].EnableNotificationAlert)
                    {
                        enabled++;
                    }
                    else
                    {
                        disabled++;
                    }
                }
            }

            // Enabled and disabled types at the same time give the mixed state.
            if (enabled > 0 && disabled > 0)
            {
                return CheckState.Indeterminate;
            }
            else if (enabled > 0)
            {
                return CheckState.Checked;
            }
            else
            {
                return CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Sets the notification flag in place on each listed type, leaving sound and program flags
        /// alone. Null arguments make it do nothing, and a missing type throws.
        /// </summary>
        private static void EnableNotifications(bool enable, Dictionary<AlertType, AlertTypeSettings> settings,
            AlertType[] alertTypes)
        {
            if (settings != null && alertTypes != null)
            {
                foreach (AlertType alertType in alertTypes)
                {
                    settings[alertType].EnableNotificationAlert = enable;
                }
            }
        }

        /// <summary>
        /// EnsureCameraAlertSettingsInitialized adds the entry if absent, so the Unchecked fallback
        /// below only guards the case where no entry was added. The result reflects only this
        /// camera's own MotionDetected entry.
        /// </summary>
        public static CheckState IsMotionDetectedNotificationEnabled(string macAddress)
        {
            EnsureCameraAlertSettingsInitialized(macAddress);

            if (m_cameraAlertSettings.ContainsKey(macAddress))
            {
                return
                    AreNotificationsEnabled(m_cameraAlertSettings[macAddress],
                        new AlertType[] { AlertType.MotionDetected });
            }

            return CheckState.Unchecked;
        }

        /// <summary>
        /// Changes this camera's copy, not the site default, so other cameras and cameras created
        /// later keep their own setting.
        /// </summary>
        public static void EnableMotionDetectedNotification(string macAddress, bool enable)
        {
            EnsureCameraAlertSettingsInitialized(macAddress);

            if (m_cameraAlertSettings.ContainsKey(macAddress))
            {
                EnableNotifications(enable,
                    m_cameraAlertSettings[macAddress],
                    new AlertType[] { AlertType.MotionDetected });
            }
        }

        /// <summary>
        /// The discovery checkbox covers these three site types. ExistingCameraDiscovered is not
        /// among them, so this pair of methods leaves it unchanged.
        /// </summary>
        public static CheckState IsCameraDiscoveryNotificationEnabled()
        {
            return
                AreNotificationsEnabled(m_siteAlertSettings,
                    new AlertType[]
                    {
                        AlertType.NewCameraDiscovered, 
                        AlertType.ExistingCameraNotDetected, 
                        AlertType.ExistingCameraDiscoveredAfterMissing
                    });
        }

        /// <summary>
        /// Must list the same types as IsCameraDiscoveryNotificationEnabled so the checkbox reads
        /// back exactly what it wrote.
        /// </summary>
        public static void EnableCameraDiscoveryNotification(bool enable)
        {
            EnableNotifications(enable, m_siteAlertSettings, 
                new AlertType[] 
                { 
                    AlertType.NewCameraDiscovered, 
                    AlertType.ExistingCameraNotDetected, 
                    AlertType.ExistingCameraDiscoveredAfterMissing 
                });
        }

        /// <summary>
        /// Scheduler begin and end share one checkbox; if only one of them is enabled the state is
        /// Indeterminate.
        /// </summary>
        public static CheckState IsScheduleItemNotificationEnabled()
        {
            return
                AreNotificationsEnabled(m_siteAlertSettings, 
                    new AlertType[] { AlertType.SchedulerEventBegin, AlertType.SchedulerEventEnd });
        }

        public static void EnableScheduleItemNotification(bool enable)
        {
            EnableNotifications(enable, m_siteAlertSettings, 
                new AlertType[] { AlertType.SchedulerEventBegin, AlertType.SchedulerEventEnd });
        }

        /// <summary>
        /// One checkbox covers live and recorded viewing, for both start and stop.
        /// </summary>
        public static CheckState IsRemoteViewingNotificationEnabled()
        {
            return
                AreNotificationsEnabled(m_siteAlertSettings, 
                    new AlertType[] 
                    { 
                        AlertType.LiveRemoteViewingStarted, AlertType.LiveRemoteViewingStopped, 
                        AlertType.RecordedRemoteViewingStarted, AlertType.RecordedRemoteViewingStopped 
                    });
        }

        public static void EnableRemoteViewingNotification(bool enable)
        {
            EnableNotifications(enable, m_siteAlertSettings, 
                new AlertType[] 
                { 
                    AlertType.LiveRemoteViewingStarted, AlertType.LiveRemoteViewingStopped, 
                    AlertType.RecordedRemoteViewingStarted, AlertType.RecordedRemoteViewingStopped
                });

        }

        /// <summary>
        /// Includes the disconnection and reconnection types. RestoreState turns their
        /// notification, sound and program flags off after every load.
        /// </summary>
        public static CheckState IsOtherRemoteNotificationsEnabled()
        {
            return
                AreNotificationsEnabled(m_siteAlertSettings, 
                    new AlertType[]
                    {
                        AlertType.CameraSettingsChangedRemotely,
                        AlertType.OnlineStoredVideoDeletedRemotely,
                        AlertType.RegisteredProductsChanged,
                        AlertType.RemoteViewingUnexpectedDisconnection,
                        AlertType.RemoteViewingReconnectionAfterDisconnection,
                    });
        }

        /// <summary>
        /// Must list the same five types as IsOtherRemoteNotificationsEnabled.
        /// </summary>
        public static void EnableOtherRemoteNotifications(bool enable)
        {
            EnableNotifications(enable, m_siteAlertSettings, 
                    new AlertType[]
                    {
                        AlertType.CameraSettingsChangedRemotely,
                        AlertType.OnlineStoredVideoDeletedRemotely,
                        AlertType.RegisteredProductsChanged,
                        AlertType.RemoteViewingUnexpectedDisconnection,
                        AlertType.RemoteViewingReconnectionAfterDisconnection,
                    });
        }

        /// <summary>
        /// Quota and overload alerts share one checkbox.
        /// </summary>
        public static CheckState IsOtherLocalNotificationsEnabled()
        {
            return
                AreNotificationsEnabled(m_siteAlertSettings, 
                    new AlertType[]
                    {
                        AlertType.HitLocalQuotaSinceChange,
                        AlertType.OverloadStateEnter,
                        AlertType.OverloadStateExit
                    });
        }

        public static void EnableOtherLocalNotifications(bool enable)
        {
            EnableNotifications(enable, m_siteAlertSettings,
                    new AlertType[]
                    {
                        AlertType.HitLocalQuotaSinceChange,
                        AlertType.OverloadStateEnter,
                        AlertType.OverloadStateExit
                    });
        }

        #endregion

        #endregion

        #region Save/Restore State Methods

        /// <summary>
        /// Reads what SaveState writes, line by line in the same order. CPers splits each line and
        /// compares the stored file format version. Reads are positional, so a line added or
        /// removed on one side shifts every later value. When a read fails or a value will not
        /// parse, the default already in place is kept. Files older than 2.0.20 carry no alert
        /// data, so only the camera linking and the forced settings at the end run.
        /// </summary>
        public static void RestoreState(StreamReader sr)
        {
            if (CPers.CompareFileVersionToVersion(2, 0, 20) >= 0)
            {
                string persName, persIndex, persElement, persValue;

                if (CPers.GetParamsFromNextLine(sr,
                    out persName, out persIndex, out persElement, out persValue))
                {
                    try
                    {
                        m_disableAllNotificationWindows = Convert.ToBoolean(persValue,
                            CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        // do nothing, just use the default
                    }
                }

                if (CPers.GetParamsFromNextLine(sr,
                   out persName, out persIndex, out persElement, out persValue))
                {
                    try
                    {
                        m_muteAllSounds = Convert.ToBoolean(persValue,
                            CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        // do nothing, just use the default
                    }
                }

                // The program alert switch exists from format 2.0.29; earlier files lack that
                // line, and reading it would consume the next field.
                if (CPers.CompareFileVersionToVersion(2, 0, 29) >= 0)
                {
                    if (CPers.GetParamsFromNextLine(sr,
                       out persName, out persIndex, out persElement, out persValue))
                    {
                        try
                        {
                            m_disableAllApplicationAlerts = Convert.ToBoolean(persValue,
                                CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            // do nothing, just use the default
                        }
                    }
                }

                // For files from 2.0.20 up to before 2.0.22, the two flags are still read, to keep
                // the line position, but their values are replaced with false.
                if (CPers.CompareFileVersionToVersion(2, 0, 22) < 0)
                {
                    m_disableAllNotificationWindows = false;
                    m_muteAllSounds = false;
                }

                // Number of site alert entries that follow. If the value will not parse it stays
                // 0, and no entries are read.
                int alertSettingsCount = 0;
                if (CPers.GetParamsFromNextLine(sr,
                    out persName, out persIndex, out persElement, out persValue))
                {
                    try
                    {
                        alertSettingsCount = Convert.ToInt32(persValue,
                            CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        // do nothing, just use the default
                    }
                }

                // Updates m_siteAlertSettings in place, so alert types absent from the file keep
                // their built-in defaults.
                RestoreState_AlertSettings(sr, m_siteAlertSettings, alertSettingsCount);

                int cameraAlertSettingsCount = 0;
                if (CPers.GetParamsFromNextLine(sr,
                    out persName, out persIndex, out persElement, out persValue))
                {
                    cameraAlertSettingsCount = Convert.ToInt32(persValue,
                            CultureInfo.InvariantCulture);
                }

                // Each camera block is a MAC line, a count line and that many alert entries,
                // matching the loop in SaveState.
                for (int i = 0; i < cameraAlertSettingsCount; i++)
                {
                    string macAddress = string.Empty;
                    if (CPers.GetParamsFromNextLine(sr,
                        out persName, out persIndex, out persElement, out persValue))
                    {
                        macAddress = persValue;
                    }

                    // Creates the camera entry, with the cloned MotionDetected default, before the
                    // file values are merged over it, so the indexer on the next line finds the
                    // key.
                    EnsureCameraAlertSettingsInitialized(macAddress);
                    Dictionary<AlertType, AlertTypeSettings> alertSettings =
                        m_cameraAlertSettings[macAddress];

                    alertSettingsCount = 0;
                    if (CPers.GetParamsFromNextLine(sr,
                        out persName, out persIndex, out persElement, out persValue))
                    {
                        try
                        {
                            alertSettingsCount = Convert.ToInt32(persValue,
                                CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            // do nothing, just use the default
                        }
                    }

                    RestoreState_AlertSettings(sr, alertSettings, alertSettingsCount);
                }
            }

            // link up MAC addresses with camera objects
            // this may be redundant as the camera object should already exist and
            // EnsureCameraAlertSettingsInitialized will trigger a callback if one doesn't exist

            for (sbyte camera = 1; camera <= C.s8MaxSyriRenCams; camera++)
            {
                // Each camera number from 1 up to the bound is looked up; empty slots return null.
                // Each existing camera gets a settings entry and has its stored minimum motion
                // copied onto the camera object.
                CCamera workingCamera = G.CameraMgr.CameraNumber2Camera(camera);

                if (workingCamera != null)
                {
                    EnsureCameraAlertSettingsInitialized(workingCamera.strMacAddress_Camera);
                }
            }

            // Restarts the quiet period, so alerts caused by loading, or arriving just after, are
            // dropped for another ten seconds.
            m_initializedTime = DateTime.Now;

            // Whatever the file contained, the unexpected disconnection alert ends up with
            // notification, sound and program all off.
            if (m_siteAlertSettings.ContainsKey(AlertType.RemoteViewingUnexpectedDisconnection))
            {
                AlertTypeSettings rvdFoundSettings =
                    m_siteAlertSettings[AlertType.RemoteViewingUnexpectedDisconnection];

                rvdFoundSettings.EnableNotificationAlert = false;
                rvdFoundSettings.EnableSoundAlert = false;
                rvdFoundSettings.EnableRunAppAlert = false;
            }

            // The reconnection alert is switched off the same way, so after a restore neither
            // connection alert does anything until the user enables it again.
            if (m_siteAlertSettings.ContainsKey(AlertType.RemoteViewingReconnectionAfterDisconnection))
            {
                AlertTypeSettings rvrFoundSettings =
                    m_siteAlertSettings[AlertType.RemoteViewingReconnectionAfterDisconnection];

                rvrFoundSettings.EnableNotificationAlert = false;
                rvrFoundSettings.EnableSoundAlert = false;
                rvrFoundSettings.EnableRunAppAlert = false;
            }
        }

        /// <summary>
        /// Reads count entries into the given dictionary. Each entry is: alert type, notification
        /// flag, sound flag, program flag and sound id; then, from 2.0.28, program path and
        /// arguments; then, from 2.0.21, an extended parameter count followed by that many lines.
        /// Existing entries are updated in place and unknown types are added.
        /// </summary>
        private static void RestoreState_AlertSettings(StreamReader sr, Dictionary<AlertType, AlertTypeSettings> alertSettings, int count)
        {
            string persName, persIndex, persElement, persValue;

            for (int i = 0; i < count; i++)
            {
                // If the type line is missing or does not parse, the values that follow are
                // applied to the MotionDetected entry.
                AlertType alertType = AlertType.MotionDetected;
                if (CPers.GetParamsFromNextLine(sr,
                    out persName, out persIndex, out persElement, out persValue))
                {
                    try
                    {
                        alertType = (AlertType)Enum.Parse(typeof(AlertType), persValue);
                    }
                    catch (Exception)
                    {
                        // do nothing, just use the default
                    }
                }

                AlertTypeSettings workingSettings;
                if (alertSettings.ContainsKey(alertType))
                {
                    workingSettings = alertSettings[alertType];
                }
                else
                {
                    // The new entry is stored before its fields are filled, so the assignments
                    // below land in the dictionary.
                    workingSettings = new AlertTypeSettings();
                    alertSettings[alertType] = workingSettings;
                }
                
                if (CPers.GetParamsFromNextLine(sr,
                    out persName, out persIndex, out persElement, out persValue))
                {
                    try
                    {
                        workingSettings.EnableNotificationAlert = Convert.ToBoolean(persValue,
                            CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        // do nothing, just use the default
                    }
                }

                // Defaults to enabled. It is applied only after the sound has been chosen, because
                // that step can replace the settings' sound.
                bool backwardsCompatEnableSoundAlert = true;
                if (CPers.GetParamsFromNextLine(sr,
                    out persName, out persIndex, out persElement, out persValue))
                {
                    try
                    {
                        backwardsCompatEnableSoundAlert = Convert.ToBoolean(persValue,
                            CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        // do nothing, just use the default
                    }
                }

                if (CPers.GetParamsFromNextLine(sr,
                    out persName, out persIndex, out persElement, out persValue))
                {
                    workingSettings.EnableRunAppAlert = Convert.ToBoolean(persValue,
                        CultureInfo.InvariantCulture);
                }

                string backwardsCompatSound = null;
                if (CPers.GetParamsFromNextLine(sr,
                    out persName, out persIndex, out persElement, out persValue))
                {
                    backwardsCompatSound = persValue;
                }

                // Before 2.0.23 the stored sound field is ignored, and the sound comes from the
                // site entry of the same type. For the site dictionary itself, that is the entry's
                // own current sound.
                if (CPers.CompareFileVersionToVersion(2, 0, 23) < 0)
                {
                    if (m_siteAlertSettings.ContainsKey(alertType))
                    {
                        workingSettings.Sound = m_siteAlertSettings[alertType].Sound;
                    }
                }
                else
                {
                    // From 2.0.23 the stored id is looked up among the available sounds. If it is
                    // not found, camera entries take the site sound, while site entries keep the
                    // sound they already have.
                    if (AlertSounds.AvailableAlertSounds.ContainsKey(backwardsCompatSound))
                    {
                        workingSettings.Sound = AlertSounds.AvailableAlertSounds[backwardsCompatSound];
                    }
                    else if (alertSettings != m_siteAlertSettings && m_siteAlertSettings.ContainsKey(alertType))
                    {
                        workingSettings.Sound = m_siteAlertSettings[alertType].Sound;
                    }
                }

                // The sound flag is applied whether or not a sound was found; PlaySoundAlert skips
                // a null sound.
                workingSettings.EnableSoundAlert = backwardsCompatEnableSoundAlert;

                // Path and arguments are read only for files that store them, so older files do
                // not lose a line to these reads.
                if (CPers.CompareFileVersionToVersion(2, 0, 28) >= 0)
                {
                    if (CPers.GetParamsFromNextLine(sr,
                        out persName, out persIndex, out persElement, out persValue))
                    {
                        workingSettings.ApplicationPath = persValue;
                    }

                    if (CPers.GetParamsFromNextLine(sr, 
                        out persName, out persIndex, out persElement, out persValue))
                    {
                        workingSettings.ApplicationArguments = persValue;
                    }
                }

                // The extended parameter count sets how many of the following lines belong to this
                // entry. If it does not parse, it stays 0 and none are read.
                if (CPers.CompareFileVersionToVersion(2, 0, 21) >= 0)
                {
                    int extendedParameterCount = 0;
                    if (CPers.GetParamsFromNextLine(sr,
                        out persName, out persIndex, out persElement, out persValue))
                    {
                        try
                        {
                            extendedParameterCount = Convert.ToInt32(persValue,
                                CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            // do nothing, just use the default
                        }
                    }

                    // Each parameter occupies one line; a failure on one line skips only that
                    // parameter.
                    for (int j = 0; j < extendedParameterCount; j++)
                    {
                        if (CPers.GetParamsFromNextLine(sr,
                            out persName, out persIndex, out persElement, out persValue))
                        {
                            try
                            {
                                AlertTypeExtendedParameterName persParameterName =  // unused if throws an exception
                                    (AlertTypeExtendedParameterName)Enum.Parse(typeof(AlertTypeExtendedParameterName), persElement);

                                // The parameter name comes from the element field of the line and
                                // the value from the value field. A null result from the helper
                                // means the value was not accepted, and the parameter is left
                                // unchanged.
                                AlertTypeExtendedParameterValue persParameterValue =
                                    AlertTypeAttributeHelpers.CreateAlertTypeExtendedParameterValueClass(
                                        persParameterName, persValue);

                                if (persParameterValue != null)
                                {
                                    workingSettings.ExtendedParameters[persParameterName] =
                                        persParameterValue;
                                }
                            }
                            catch (Exception)
                            {
                                // do nothing, unexpected extended parameter value
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes, in order: three session flags, the site settings block, a slash line, the camera
        /// count, then each camera's MAC and settings block, and a final slash line. Every data
        /// line is name:index:element:value in invariant culture.
        /// </summary>
        public static void SaveState(StreamWriter sw)
        {
            // Booleans are written as True or False, which Convert.ToBoolean reads back during
            // restore.
            string perString1 = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                PersObj.AlertsManager, 1,
                "DisableAllNotifications", m_disableAllNotificationWindows);
            sw.WriteLine(perString1);

            perString1 = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                PersObj.AlertsManager, 1,
                "MuteAllSounds", m_muteAllSounds);
            sw.WriteLine(perString1);

            perString1 = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                PersObj.AlertsManager, 1,
                "DisableAllApplicationAlerts", m_disableAllApplicationAlerts);
            sw.WriteLine(perString1);

            SaveState_AlertSettings(sw, 1, 
                m_siteAlertSettings, "SiteAlertSetting");
            // Writes a bare slash line between the site block and the camera count.
            sw.WriteLine("/");

            perString1 = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                PersObj.AlertsManager, 1,
                "CameraAlertSettingsCount", m_cameraAlertSettings.Count);
            sw.WriteLine(perString1);

            // cameraIndex only labels the lines. RestoreState ignores the index field and relies
            // on line order, so the camera order here is the order of restore.
            int cameraIndex = 0;
            foreach (string macAddress in m_cameraAlertSettings.Keys)
            {
                Dictionary<AlertType, AlertTypeSettings> alertSettings =
                    m_cameraAlertSettings[macAddress];

                perString1 = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    PersObj.AlertsManager, cameraIndex,
                    "CameraAlertSettingsMac", macAddress);
                sw.WriteLine(perString1);

                SaveState_AlertSettings(sw, cameraIndex, alertSettings, "CameraAlertSettingForMac");

                cameraIndex++;
            }

            sw.WriteLine("/");
        }

        /// <summary>
        /// Writes a count line named by alertSettingsClassification plus Count, then seven fixed
        /// lines per alert type and an extended parameter block. The field order must match the
        /// reads in RestoreState_AlertSettings.
        /// </summary>
        private static void SaveState_AlertSettings(StreamWriter sw, int item, Dictionary<AlertType, AlertTypeSettings> alertSettings, string alertSettingsClassification)
        {
            string perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                PersObj.AlertsManager, item,
                alertSettingsClassification + "Count", alertSettings.Count);
            sw.WriteLine(perString);

            int index = 0;
            foreach (AlertType alertType in alertSettings.Keys)
            {
                AlertTypeSettings settings = alertSettings[alertType];

                perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    alertSettingsClassification, index,
                    "AlertType", alertType);
                sw.WriteLine(perString);

                perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    alertSettingsClassification, index,
                    "EnableNotificationAlert", settings.EnableNotificationAlert);
                sw.WriteLine(perString);

                perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    alertSettingsClassification, index,
                    "EnableSoundAlert", settings.EnableSoundAlert);
                sw.WriteLine(perString);

                perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    alertSettingsClassification, index,
                    "EnableRunAppAlert", settings.EnableRunAppAlert);
                sw.WriteLine(perString);

                perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    alertSettingsClassification, index,
                    "Sound", (settings.Sound != null) ? settings.Sound.Id : string.Empty);
                sw.WriteLine(perString);

                perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    alertSettingsClassification, index,
                    "ApplicationPath", settings.ApplicationPath);
                sw.WriteLine(perString);

                perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    alertSettingsClassification, index,
                    "ApplicationArguments", settings.ApplicationArguments);
                sw.WriteLine(perString);

                // A zero count is still written so the reader always finds a count line after the
                // arguments.
                if (!settings.HasExtendedParameters)
                {
                    perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                        alertSettingsClassification, index,
                        "ExtendedParameterCount", "0");
                    sw.WriteLine(perString);
                }
                else
                {
                    perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                        alertSettingsClassification, index,
                        "ExtendedParameterCount", 
                        settings.ExtendedParameters.Count);
                    sw.WriteLine(perString);

                    foreach (AlertTypeExtendedParameterName extendedParameterName in 
                        settings.ExtendedParameters.Keys)
                    {
                        // The parameter name goes into the element field, which
                        // RestoreState_AlertSettings parses back into
                        // AlertTypeExtendedParameterName.
                        perString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", 
                            alertSettingsClassification, index,
                            extendedParameterName,
                            settings.ExtendedParameters[extendedParameterName].GetValueAsString());
                        sw.WriteLine(perString);
                    }
                }

                index++;
            }
        }

        #endregion

        #region Alert Manager Intializing Functions

        /// <summary>
        /// Builds one AlertTypeSettings per site alert type with its built-in sound. Remote and
        /// local system alerts also get a fixed notification background. Entries are looked up in
        /// AvailableAlertSounds and Backgrounds by built-in ids.
        /// </summary>
        private static void InitializeDefaultSiteAlertSettings()
        {
            AlertTypeSettings alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.MotionDetected];
            // Motion defaults are 1 second of motion and at most one alert per 2 minutes. The
            // discovery handler and EnsureCameraAlertSettingsInitialized use the same 1 second
            // fallback. TriggerAlertsForMotionDetected falls back to zero for the frequency.
            alertSettings.ExtendedParameters[AlertTypeExtendedParameterName.MinimumMotion] =
                new AlertTypeTimeSpanParameterValue(new TimeSpan(0, 0, 1));
            alertSettings.ExtendedParameters[AlertTypeExtendedParameterName.MaximumFrequency] =
                new AlertTypeTimeSpanParameterValue(new TimeSpan(0, 2, 0));
            m_siteAlertSettings[AlertType.MotionDetected] = alertSettings;

            // Camera alerts set no background here because their triggers choose one from the
            // camera's device type.
            alertSettings = new AlertTypeSettings();
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.CameraFound];
            m_siteAlertSettings[AlertType.NewCameraDiscovered] = alertSettings;

            // Uses the three-argument constructor and turns the sound off explicitly. None of the
            // checkbox groups above includes this type.
            alertSettings = new AlertTypeSettings(false, false, false);
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.CameraFound];
            alertSettings.EnableSoundAlert = false;
            m_siteAlertSettings[AlertType.ExistingCameraDiscovered] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.Reconnect];
            m_siteAlertSettings[AlertType.ExistingCameraDiscoveredAfterMissing] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.CameraNotDetected];
            m_siteAlertSettings[AlertType.ExistingCameraNotDetected] = alertSettings;

            // From here on, the triggers copy alertSettings.NotificationBackground into the
            // window, so each of these types needs a background.
            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground = 
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.RemoteConnection];
            m_siteAlertSettings[AlertType.LiveRemoteViewingStarted] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.RemoteDisconnection];
            m_siteAlertSettings[AlertType.LiveRemoteViewingStopped] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.RemoteConnection];
            m_siteAlertSettings[AlertType.RecordedRemoteViewingStarted] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.RemoteDisconnection];
            m_siteAlertSettings[AlertType.RecordedRemoteViewingStopped] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.Problem];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.Problem];
            m_siteAlertSettings[AlertType.RemoteViewingUnexpectedDisconnection] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.Reconnect];
            m_siteAlertSettings[AlertType.RemoteViewingReconnectionAfterDisconnection] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.CashRegister];
            m_siteAlertSettings[AlertType.RegisteredProductsChanged] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.RemoteConnection];
            m_siteAlertSettings[AlertType.CameraSettingsChangedRemotely] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.Alert];
            m_siteAlertSettings[AlertType.OnlineStoredVideoDeletedRemotely] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksProblem];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.Problem];
            m_siteAlertSettings[AlertType.OverloadStateEnter] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksGeneral];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.Reconnect];
            m_siteAlertSettings[AlertType.OverloadStateExit] = alertSettings;

            alertSettings = new AlertTypeSettings();
            alertSettings.NotificationBackground =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.WerksProblem];
            alertSettings.Sound = AlertSounds.AvailableAlertSounds[BuiltInAlertSoundId.Problem];
            m_siteAlertSettings[AlertType.HitLocalQuotaSinceChange] = alertSettings;
        }

        #endregion

        #region RemoteViewing Event Handling

        /// <summary>
        /// Reads the current G.RemoteViewing.LoginStatus rather than anything in the event
        /// arguments. Every status other than Connected makes the next registered products event be
        /// swallowed.
        /// </summary>
        private static void RemoteViewing_LoginStatusChanged(object sender, EventArgs e)
        {
            // reset the "first" status any time we log in successfully
            // we need to eat the first round of registered products every session because they may not be updated yet,
            // to keep from raising a false "registered products changed" event
            if (G.RemoteViewing.LoginStatus != LoginStatus.Connected)
            {
                m_receivedFirstRegisteredProductsAfterLogin = false;
            }

            // trigger a Server Connection Established or Restored alert if we haven't had chance to trigger it earlier
            if (G.RemoteViewing.LoginStatus == LoginStatus.Connected &&
                m_triggerRemoteViewingReconnectionAlertOnLoginStatusConnected)
            {
                // This finishes a reconnection alert that
                // TriggerAlertsForSyriRenOnlineConnectionStatusChanged deferred while the status
                // was Online.
                TriggerAlertsForSyriRenOnlineConnectionStatusChanged(G.RemoteViewing.LastResponseType);
            }
        }

        /// <summary>
        /// Any stream format other than RECORD is treated as live viewing. The stream type then
        /// decides between started and stopped.
        /// </summary>
        private static void RemoteViewing_OnRVStreamingStatusChanged(object sender, StreamingStatusEventArgs e)
        {
            if (e.FormatOfStream == StreamFunctionType.RECORD)
            {
                TriggerAlertsForRecordedRemoteViewingChanged(e.TypeOfStream);
            }
            else
            {
                TriggerAlertsForLiveRemoteViewingChanged(e.TypeOfStream);
            }
        }

        /// <summary>
        /// Every change of the last response type is re-evaluated.
        /// TriggerAlertsForSyriRenOnlineConnectionStatusChanged chooses between no alert, deferral,
        /// reconnection and disconnection.
        /// </summary>
        private static void RemoteViewing_OnRVLastResultTypeChanged(object sender, EventArgs e)
        {
            TriggerAlertsForSyriRenOnlineConnectionStatusChanged(G.RemoteViewing.LastResponseType);
        }

        /// <summary>
        /// Example: after a login, the first event only sets the flag. The second and later events
        /// reach the trigger, which still applies its quiet period and five-second throttle.
        /// </summary>
        private static void RemoteViewing_OnRVRegisteredProductsChanged(object sender, EventArgs e)
        {
            if (m_receivedFirstRegisteredProductsAfterLogin) // skip the first one, because it might not be updated
            {
                TriggerAlertsForRegisteredProductsChanged(G.RemoteViewing.RegisteredProducts);
            }
            else
            {
                m_receivedFirstRegisteredProductsAfterLogin = true;
            }
        }

        #endregion

        #region SiteManager Event Handling

        /// <summary>
        /// Maps the site camera to a camera object by MAC. A MAC that G.CameraMgr does not know
        /// produces no alert.
        /// </summary>
        private static void SiteManager_NewlyDiscoveredCameraAddedToSite(object sender, SiteCameraEventArgs e)
        {
            CCamera camera = G.CameraMgr.MacAddress2Camera(e.Camera.MacAddress);
            if (camera != null)
            {
                TriggerAlertsForNewCameraDiscovered(camera);
            }
        }

        #endregion

        #region CameraMgr Event Handling

        /// <summary>
        /// Ignores senders that are not CCamera. It deduplicates by LastDiscoveryStateChangeTime,
        /// then maps the discovery state to alert decisions held in local flags.
        /// DetectedButDisabled gives an existing camera alert. DetectedAndReady gives a new camera
        /// alert once per m_newCameras entry, otherwise an existing camera alert, plus an
        /// after-missing alert if the camera had been reported missing. NotDetected schedules the
        /// gone-missing check. The triggers run only after every lock is released.
        /// </summary>
        private static void CameraMgr_OnAnyCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
        {
            CCamera camera = sender as CCamera;
            
            if (camera != null)
            {
                bool stateChanged = false;
                bool alertNewCamera = false;
                bool alertExistingCameraFoundNotMissing = false;
                bool alertExistingCameraFoundAfterMissing = false;
                bool updateMotionAlertOptions = false;
                string mac = camera.strMacAddress_Camera;

                // Locking the dictionary makes the compare and store one step, so two threads
                // delivering the same change cannot both treat it as new.
                lock (m_camerasLastDiscoveryStateChange)
                {
                    DateTime lastDiscoveryStateChangeTime = camera.LastDiscoveryStateChangeTime;
                    if (m_camerasLastDiscoveryStateChange.ContainsKey(mac))
                    {
                        DateTime cachedLastDiscoveryStateChangeTime = m_camerasLastDiscoveryStateChange[mac];
                        if (cachedLastDiscoveryStateChangeTime != lastDiscoveryStateChangeTime)
                        {
                            m_camerasLastDiscoveryStateChange[mac] = lastDiscoveryStateChangeTime;
                            stateChanged = true;
                        }
                        else
                        {
                            // the last state change is not new, we need to ignore this event
                            stateChanged = false;
                        }
                    }
                    else
                    {
                        // first callback for camera, ensure cache initialization and an alert
                        m_camerasLastDiscoveryStateChange.Add(mac, lastDiscoveryStateChangeTime);
                        stateChanged = true;
                    }
                }

                // An event whose change time equals the cached one raises no alert and does not
                // push motion options.
                if (stateChanged)
                {

                    // Check the state of the camera's discovery and take appropriate action for alerts
                    // we need a mutex around everyone of these actions to avoid race conditions

                    if (camera.DiscoveryState == CCamera.DiscovState.DetectedButDisabled)
                    {
                        alertExistingCameraFoundNotMissing = true;
                    }
                    else if (camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady)
                    {
                        EnsureCameraAlertSettingsInitialized(mac);
                        updateMotionAlertOptions = true;

                        // The unlocked Contains is a quick filter. The check is repeated under the
                        // lock so only one thread removes the MAC and raises the new camera alert.
                        if (m_newCameras.Contains(mac))
                        {
                            lock (m_newCameras)
                            {
                                if (m_newCameras.Contains(mac))
                                {
                                    alertNewCamera = true;
                                    m_newCameras.Remove(mac);
                                }
                                else
                                {
                                    alertExistingCameraFoundNotMissing = true;
                                }
                            }
                        }
                        else
                        {
                            alertExistingCameraFoundNotMissing = true;
                        }

                        // A camera that returns before the threshold is dropped from the
                        // candidates without any alert. One that was already reported missing gets
                        // the after-missing alert and leaves that list.
                        if (m_camerasGoneMissingAlertCandidates.Contains(mac) ||
                            m_camerasGoneMissingThatNeedAlert.Contains(mac))
                        {
                            lock (m_camerasGoneMissingLock)
                            {
                                if (m_camerasGoneMissingAlertCandidates.Contains(mac))
                                {
                                    m_camerasGoneMissingAlertCandidates.Remove(mac);
                                }

                                if (m_camerasGoneMissingThatNeedAlert.Contains(mac))
                                {
                                    alertExistingCameraFoundAfterMissing = true;
                                    m_camerasGoneMissingThatNeedAlert.Remove(mac);
                                }
                            }
                        }
                    }
                    else if (camera.DiscoveryState == CCamera.DiscovState.NotDetected)
                    {
                        // While G.Password.bAddSinkDisable is set or a firmware update is in
                        // progress, losses are not tracked, so no not-detected alert follows.
                        lock (m_camerasGoneMissingLock)
                        {
                            if (!G.Password.bAddSinkDisable && !CFirmwareUpdateCheck.bUpdateInProgress)
                            {
                                if (m_camerasGoneMissingTimer != null)
                                {
                                    // Reschedules the one-shot timer for the earliest candidate
                                    // deadline. The MAC is added only after that, but its deadline
                                    // of about now plus ten seconds equals the default used in the
                                    // computation.
                                    // FindNextTimeOutForExistingCameraGoneMissingCheck takes the
                                    // same lock again, which Monitor allows on the owning thread.
                                    m_camerasGoneMissingTimer.Change(
                                        FindNextTimeOutForExistingCameraGoneMissingCheck
                                            (_cameraMissingAlertThreshold),
                                                _infiniteTimeSpan);
                                }

                                m_camerasGoneMissingAlertCandidates.Add(mac);
                            }
                        }
                    }
                }

                // These calls run after all locks above have been released, so alert code that
                // takes other locks or shows UI does not run under them.
                if (alertNewCamera)
                {
                    TriggerAlertsForNewCameraDiscovered(camera);
                }

                if (alertExistingCameraFoundNotMissing)
                {
                    TriggerAlertsForExistingCameraDiscovered(camera);
                }

                if (alertExistingCameraFoundAfterMissing)
                {
                    TriggerAlertsForExistingCameraDiscoveredAfterMissing(camera);
                }

                // update Wasatch Camera with latest camera properties

                if (updateMotionAlertOptions)
                {
                    // Only DetectedAndReady events push motion options. A failure here is logged
                    // and does not affect the alerts already raised.
                    try
                    {
                        IMeldeToMediaRecorderEventSource eventSource =
                            camera.WasatchCamera as IMeldeToMediaRecorderEventSource;
                        if (eventSource != null)
                        {
                            // The defaults of 1 s minimum motion and 2 min maximum frequency match
                            // the site defaults set in InitializeDefaultSiteAlertSettings.
                            TimeSpan timeSpan1 = CameraAlertSettings[camera.strMacAddress_Camera][AlertType.MotionDetected].
                                GetExtendedParameterValue<TimeSpan>(
                                    AlertTypeExtendedParameterName.MinimumMotion,
                                        new TimeSpan(0, 0, 1));

                            TimeSpan timeSpan2 = CameraAlertSettings[camera.strMacAddress_Camera][AlertType.MotionDetected].
                                GetExtendedParameterValue<TimeSpan>(
                                    AlertTypeExtendedParameterName.MaximumFrequency,
                                        new TimeSpan(0, 2, 0));

                            // Both spans are converted to REFERENCE_TIME values before being
                            // handed to the camera's event source.
                            eventSource.SetMotionDetectedAlertOptions(
                                REFERENCE_TIME.FromTimeSpan(timeSpan1), REFERENCE_TIME.FromTimeSpan(timeSpan2));
                        }
                    }
                    catch (Exception exc)
                    {
                        G.WerksEventLog.Write(
                            LogLevel.Forced,
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Unexpected exception in {0}.{1}.\r\n{2}",
                                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                System.Reflection.MethodBase.GetCurrentMethod().Name,
                                exc)
                           );
                    }
                }
            }
        }

        /// <summary>
        /// Returns the due time for the gone-missing timer: the earliest of now plus defaultTimeOut
        /// and each candidate's last change plus defaultTimeOut, clamped to now, then raised to at
        /// least one second. Example with 10 s: a candidate that changed 7 s ago gives 3 s; one
        /// that changed 12 s ago gives 0 s, raised to 1 s.
        /// </summary>
        private static TimeSpan FindNextTimeOutForExistingCameraGoneMissingCheck(TimeSpan defaultTimeOut)
        {
            /*
             * This method returns the next time interval before we should look for 
             * a camera that is gone missing. This algorithm is finding the next closest time interval
             * for just this task so that the thread we're working in can sleep for the minimum 
             * amount of time, rather than being active all the time or polling at regular intervals
             */

            lock (m_camerasGoneMissingLock)
            {
                // now is exactly now
                DateTime now = DateTime.Now;

                // find the time that is the default amount after now, this should be the next
                // when we check for existing camera gone missing
                DateTime nextCheck = now.Add(defaultTimeOut);

                // loop through any candidates that are already known
                foreach (string mac in m_camerasGoneMissingAlertCandidates)
                {
                    // Candidates without a camera object are skipped here; the timer callback
                    // removes them from the list.
                    CCamera camera = G.CameraMgr.MacAddress2Camera(mac);
                    if (camera != null)
                    {
                        // for each camera, find the next time we should check for this camera to be
                        // gone missing, based on it's last state change time; if this time is sooner 
                        // than the current next closest time, reset the next check time interval to this
                        // time
                        DateTime nextCameraCheck = camera.LastDiscoveryStateChangeTime.Add(defaultTimeOut);
                        if (nextCameraCheck < nextCheck)
                        {
                            if (nextCameraCheck < now)
                            {
                                // its happening now! Set the next time check time to now
                                nextCameraCheck = now;
                            }

                            nextCheck = nextCameraCheck;
                        }
                    }
                }

                // calculate the time interval from now
                TimeSpan nextCheckInterval = nextCheck - now;
                // A zero or negative wait is replaced by the one-second floor.
                if (nextCheckInterval < _minimumNextExistingCameraGoneMissingCheck)
                {
                    nextCheckInterval = _minimumNextExistingCameraGoneMissingCheck;
                }

                return nextCheckInterval;
            }
        }

        /// <summary>
        /// Thread-pool callback for the timer. Under the lock it sorts the candidates: a camera
        /// that is ready again or no longer known is dropped; one absent for longer than the
        /// threshold is dropped and queued for an alert; the rest wait for the next run. It then
        /// rearms or stops the timer. Example: changed 11 s ago is alerted; changed 8 s ago stays,
        /// and the timer is rearmed for about 2 s.
        /// </summary>
        private static void CheckForExistingCameraGoneMissingCallback(object state)
        {
            // Sets the application's culture on this pool thread before the triggers format any
            // localized text.
            SyriRenCultureManager.SetThreadCulture();

            // check the task queue to see if any candidates have now been found and must be removed
            // from the list; if any candidates have gone missing, remove from task queue and add to
            // new queue
            StringCollection workOnReadyList = new StringCollection();
            // The collections are changed only after enumeration, because a StringCollection
            // cannot be modified while it is being enumerated.
            StringCollection workOnMissingList = new StringCollection();

            lock (m_camerasGoneMissingLock)
            {
                foreach (string mac in m_camerasGoneMissingAlertCandidates)
                {
                    CCamera camera = G.CameraMgr.MacAddress2Camera(mac);
                    if (camera != null)
                    {
                        if (camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady)
                        {
                            workOnReadyList.Add(mac);
                        }
                        else
                        {
                            TimeSpan lastDiscoveryStateDuration = DateTime.Now - camera.LastDiscoveryStateChangeTime;
                            // The comparison is strictly greater, so a camera absent for exactly
                            // ten seconds waits for the next run.
                            if (lastDiscoveryStateDuration > _cameraMissingAlertThreshold)
                            {
                                workOnReadyList.Add(mac);
                                workOnMissingList.Add(mac);
                            }
                        }
                    }
                    else
                    {
                        workOnReadyList.Add(mac);
                    }
                }

                // StringCollection.Remove drops only the first matching entry.
                foreach (string mac in workOnReadyList)
                {
                    m_camerasGoneMissingAlertCandidates.Remove(mac);
                }

                foreach (string mac in workOnMissingList)
                {
                    m_camerasGoneMissingThatNeedAlert.Add(mac);
                }

                // set a new check time, but only if there actually is a new thing to check on
                if (m_camerasGoneMissingTimer != null)
                {
                    // if we still have items in the queue, reset the timer, otherwise clear the timer
                    // this will cause the timer to be reset if another camera enters the queue
                    if (m_camerasGoneMissingAlertCandidates.Count > 0)
                    {
                        // Candidates still waiting keep the timer running; the due time comes from
                        // the earliest remaining deadline.
                        m_camerasGoneMissingTimer.Change(
                            FindNextTimeOutForExistingCameraGoneMissingCheck(_cameraMissingAlertThreshold),
                                _infiniteTimeSpan);
                    }
                    else
                    {
                        // With no candidates left, the timer is stopped until the discovery
                        // handler schedules it again.
                        m_camerasGoneMissingTimer.Change(_infiniteTimeSpan, _infiniteTimeSpan);
                    }
                }
            }

            // we don't want to call TriggerAlertsForExistingCameraNotDetected inside a lock statement 
            // because it will need to use locks for lookups and it may cause a deadlock. so, we 
            // store trigger list in a separate collection and then call trigger outside of the lock 
            // statement.
            foreach (string mac in workOnMissingList)
            {
                // The camera is looked up again outside the lock. If it has been removed in the
                // meantime, the trigger returns on null.
                CCamera camera = G.CameraMgr.MacAddress2Camera(mac);
                TriggerAlertsForExistingCameraNotDetected(camera);
            }
        }

        private static void CameraMgr_AnyCameraMediaRecordingStartingAlertEvent(
            object sender, MediaRecordingStartingEventArgs e)
        {
            CCamera camera = sender as CCamera;

            if (camera != null)
            {
                // CALENDAR_TIME gives a UTC DateTime, which is converted to local time for
                // display.
                DateTime utcTime =
                    CALENDAR_TIME.ToDateTimeUtc(e.StartTimeUtc);
                DateTime localTime = utcTime.ToLocalTime();

                TriggerAlertsForRecordingStarting(camera, localTime);
            }
        }

        private static void CameraMgr_AnyCameraMediaRecordingStartedAlertEvent(
            object sender, MediaRecordingStartedEventArgs e)
        {
            CCamera camera = sender as CCamera;

            if (camera != null)
            {
                DateTime utcTime =
                    CALENDAR_TIME.ToDateTimeUtc(e.StartTimeUtc);
                DateTime localTime = utcTime.ToLocalTime();

                TriggerAlertsForRecordingStarted(camera, localTime);
            }
        }

        /// <summary>
        /// Copies the thumbnail sample out of native memory into a managed array and decodes it as
        /// a Bitmap. A null sample or a zero size leaves the thumbnail null. The stream is not
        /// closed, because a Bitmap needs its source stream for as long as the image is used.
        /// </summary>
        private static void CameraMgr_AnyCameraMediaRecordingMotionDetectedAlertEvent(
            object sender, MediaRecordingMotionDetectedAlertEventArgs e)
        {
            CCamera camera = sender as CCamera;

            if (camera != null)
            {
                Image thumbnailImage = null;

                ISample sample = e.ThumbnailSnapshot;
                if (sample != null)
                {
                    int bufferSize = sample.GetBufferSize();
                    if (bufferSize > 0)
                    {
                        byte[] buffer = new byte[bufferSize];
                        System.Runtime.InteropServices.Marshal.Copy(
                            sample.BufferPointer, buffer, 0, bufferSize);

                        // The MemoryStream wraps the copied array directly, so the Bitmap reads
                        // the bytes copied from native memory.
                        MemoryStream stream = new MemoryStream(buffer, true);
                        thumbnailImage = new Bitmap(stream);
                    }
                }

                // Accumulated motion, compared with the camera's MinimumMotion in
                // TriggerAlertsForMotionDetected.
                TimeSpan perTimeSpan =
                    REFERENCE_TIME.ToTimeSpan(e.AmountOfMotionSoFar);

                DateTime utcTime =
                    CALENDAR_TIME.ToDateTimeUtc(e.StartTimeUtc);
                DateTime localTime = utcTime.ToLocalTime();

                TriggerAlertsForMotionDetected(camera,
                    perTimeSpan, localTime, thumbnailImage);
            }
        }

        private static void CameraMgr_AnyCameraMediaRecordingEndedAlertEvent(
            object sender, MediaRecordingEndedEventArgs e)
        {
            CCamera camera = sender as CCamera;

            if (camera != null)
            {
                TriggerAlertsForRecordingEnded(camera);
            }
        }

        /// <summary>
        /// One throttle covers all cameras: a change within five seconds of the last accepted one
        /// is dropped. No AlertTypeSettings apply here, so no sound plays and no program runs, and
        /// the window does not go through DisplayNotificationWindow.
        /// </summary>
        private static void CameraMgr_OnAnySegmentProtectedStatusChanged(object sender, VideoSegmentEventArgs e)
        {
            if (DateTime.Now - m_lastNotifyWindow > m_maxNotifyFrequency)
            {
                // Updated before the checks below, so a change whose window is then suppressed
                // still starts a new five-second period.
                m_lastNotifyWindow = DateTime.Now;

                // load this as a constant text resource for alerts manager, necessary for thread safety
                // when we use it in DisplayNotificationCallback
                ResourceLoader.Current.TryLoadLocalizedIconResource(
                    "SyriRen.Werks.Icons.CommandCenterIcon.ico",
                        new Size(32, 32));

                NotificationWindowParameters parameters = new NotificationWindowParameters();
                parameters.NotificationBackground =
                    NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.Outdoor];
                parameters.Headline = AlertsResources.AlertsManager_Notification_VideoProtected_Headline;
                parameters.SubHeadline = e.Camera.strCamNameNotNullOrEmpty;
                DateTime timeOfEvent = DateTime.Now;
                // The details differ for protected and unprotected. The time shown is when this
                // handler ran.
                if (e.Segment.IsProtected)
                {
                    parameters.Details = string.Format(
                        CultureInfo.CurrentCulture,
                        AlertsResources.AlertsManager_Notification_VideoProtected_Details_Protected,
                        timeOfEvent);
                }
                else
                {
                    parameters.Details = string.Format(
                        CultureInfo.CurrentCulture,
                        AlertsResources.AlertsManager_Notification_VideoProtected_Details_Unprotected,
                        timeOfEvent);
                }

                // Checked directly because this path bypasses DisplayNotificationWindow.
                if (G.bAppTerminating == false && DisableAllNotificationWindows == false)
                {
                    StartNotificationWindowThread(parameters);
                }
            }
        }

        private static void CameraMgr_OnSustainedLiveVideoOverloadChanged(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
        }

        /// <summary>
        /// A camera whose MAC fails G.IsValidMA gets no settings entry and is never marked as new.
        /// </summary>
        private static void CameraMgr_OnCameraObjectCreated(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
            // check that the camera has a valid MAC address
            bool valid = G.IsValidMA(e.Camera.strMacAddress_Camera);

            if (valid)
            {
                // make sure there is an alert settings entry for the camera
                string macAddress = e.Camera.strMacAddress_Camera;
                EnsureCameraAlertSettingsInitialized(macAddress);

                // without an online account, remember the camera as new so that its
                // first detection raises a new camera alert

                if (G.RemoteViewing.NoOnlineAccountMode)
                {
                    // Double-checked add under the lock, matching the double-checked removal in
                    // the discovery handler.
                    if (!m_newCameras.Contains(macAddress))
                    {
                        lock (m_newCameras)
                        {
                            if (!m_newCameras.Contains(macAddress))
                            {
                                m_newCameras.Add(macAddress);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops a pending gone-missing candidate for a camera object that no longer exists, so no
        /// not-detected alert follows for it. Its per-camera settings remain until
        /// DeleteCameraAlertSettings.
        /// </summary>
        private static void CameraMgr_OnCameraObjectDestroyed(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
            string macAddress = e.Camera.strMacAddress_Camera;

            if (m_camerasGoneMissingAlertCandidates.Contains(macAddress))
            {
                lock (m_camerasGoneMissingLock)
                {
                    m_camerasGoneMissingAlertCandidates.Remove(macAddress);
                }
            }
        }

        #endregion

        #region Camera Specific Settings Functions

        /// <summary>
        /// On first sight, creates a camera's settings with only a MotionDetected entry cloned from
        /// the current site default, so later site changes do not reach existing cameras. If the
        /// camera object exists, it then copies the stored MinimumMotion onto it when it differs.
        /// Repeated calls add nothing new. It is called from restore, discovery, camera creation
        /// and the public motion methods.
        /// </summary>
        private static void EnsureCameraAlertSettingsInitialized(string macAddress)
        {
            // ensure there's a settings entry for the camera in camera settings
            if (!m_cameraAlertSettings.ContainsKey(macAddress))
            {
                lock (m_cameraAlertSettings)
                {
                    // Rechecked under the lock so two threads cannot both add the same MAC;
                    // Dictionary.Add would throw on the second.
                    if (!m_cameraAlertSettings.ContainsKey(macAddress))
                    {
                        Dictionary<AlertType, AlertTypeSettings> cameraSettings =
                            new Dictionary<AlertType, AlertTypeSettings>();
                        cameraSettings[AlertType.MotionDetected] = m_siteAlertSettings[AlertType.MotionDetected].Clone();
                        m_cameraAlertSettings.Add(macAddress, cameraSettings);
                    }
                }
            }

            // ensure any settings persisted into the Wasatch library again
            if (m_cameraAlertSettings.ContainsKey(macAddress))
            {
                // The camera object may not exist yet, for example while settings for a MAC are
                // being restored. In that case only the entry is created.
                CCamera camera = G.CameraMgr.MacAddress2Camera(macAddress);
                if (camera != null)
                {
                    TimeSpan minMotion = m_cameraAlertSettings[camera.strMacAddress_Camera][AlertType.MotionDetected].
                        GetExtendedParameterValue<TimeSpan>(
                            AlertTypeExtendedParameterName.MinimumMotion,
                                new TimeSpan(0, 0, 1));

                    // if different than what we have in working settings for this camera,
                    // trigger process to add to library
                    if (minMotion != camera.MinMotionForMotionDetectedEvent)
                    {
                        // Assigned only when the value differs, so repeated calls do not reassign
                        // the same value.
                        camera.MinMotionForMotionDetectedEvent = minMotion;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the camera's settings entirely. A later EnsureCameraAlertSettingsInitialized
        /// call recreates them from the current site default.
        /// </summary>
        public static void DeleteCameraAlertSettings(string macAddress)
        {
            // ensure there's a settings entry for the camera in camera settings
            if (m_cameraAlertSettings.ContainsKey(macAddress))
            {
                lock (m_cameraAlertSettings)
                {
                    if (m_cameraAlertSettings.ContainsKey(macAddress))
                    {
                        m_cameraAlertSettings.Remove(macAddress);
                    }
                }
            }
        }

        #endregion

        #region Convenience Functions

        /// <summary>
        /// Chooses the motion window background by device type: outdoor and day/night types get the
        /// outdoor image, the spy type its own image, and all other types the indoor image.
        /// </summary>
        private static NotificationWindowBackground FindMotionDetectedBackgroundForCamera(CCamera camera)
        {
            NotificationWindowBackground background =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.IndoorMotionDetected];

            switch (camera.DeviceType)
            {
                case FirmwareDeviceType.SyriRenOutdoorCamera:
                case FirmwareDeviceType.SyriRenDayNightCamera:
                case FirmwareDeviceType.SyriRenDayNightPoECamera:
                case FirmwareDeviceType.WasatchOutdoorCamera:
                    background = NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.OutdoorMotionDetected];
                    break;

                case FirmwareDeviceType.SyriRenSpyCamera:
                    background = NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.SpyMotionDetected];
                    break;

                case FirmwareDeviceType.SyriRenStandardCamera:
                case FirmwareDeviceType.WasatchIndoorCamera:
                case FirmwareDeviceType.WasatchIndoorNightVisionCamera:
                default:
                    background = NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.IndoorMotionDetected];
                    break;
            }

            return background;
        }

        /// <summary>
        /// Same mapping as the motion version, but with the general backgrounds used by discovery
        /// and not-detected alerts.
        /// </summary>
        private static NotificationWindowBackground FindGeneralBackgroundForCamera(CCamera camera)
        {
            NotificationWindowBackground background =
                NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.Indoor];

            switch (camera.DeviceType)
            {
                case FirmwareDeviceType.SyriRenOutdoorCamera:
                case FirmwareDeviceType.SyriRenDayNightCamera:
                case FirmwareDeviceType.SyriRenDayNightPoECamera:
                case FirmwareDeviceType.WasatchOutdoorCamera:
                    background = NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.Outdoor];
                    break;

                case FirmwareDeviceType.SyriRenSpyCamera:
                    background = NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.Spy];
                    break;

                case FirmwareDeviceType.SyriRenStandardCamera:
                case FirmwareDeviceType.WasatchIndoorCamera:
                case FirmwareDeviceType.WasatchIndoorNightVisionCamera:
                default:
                    background = NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.Indoor];
                    break;
            }

            return background;
        }

        #endregion

        #region Desktop Notification Functions

        /// <summary>
        /// Gates motion alerts per camera. Motion below MinimumMotion (1 s by default) is skipped,
        /// as is an alert within MaximumFrequency of LastAlertTime. Example with 1 s and 2 min: 0.5
        /// s of motion gives nothing; 3 s of motion 90 s after the last alert gives nothing; 3 s
        /// after 3 minutes alerts. A window, a sound or a program start each reset LastAlertTime.
        /// </summary>
        internal static void TriggerAlertsForMotionDetected(
            CCamera camera, TimeSpan accumulatedMotionSoFar, DateTime timeOfMinimumMotion, Image thumbnailImage)
        {
            try
            {
                if (camera == null)
                {
                    return;
                }

                // Creates settings for an unseen camera before reading them. If there is still no
                // entry afterwards, the alert is dropped.
                if (!m_cameraAlertSettings.ContainsKey(camera.strMacAddress_Camera))
                {
                    EnsureCameraAlertSettingsInitialized(camera.strMacAddress_Camera);
                    if (!m_cameraAlertSettings.ContainsKey(camera.strMacAddress_Camera))
                    {
                        return;
                    }
                }

                AlertTypeSettings alertSettings = m_cameraAlertSettings[camera.strMacAddress_Camera][AlertType.MotionDetected];
                TimeSpan minMotion = alertSettings.GetExtendedParameterValue<TimeSpan>(
                    AlertTypeExtendedParameterName.MinimumMotion,
                        new TimeSpan(0, 0, 1));
                // Motion is reported as it accumulates, so an early event below the minimum is
                // skipped, and a later event with more motion can still alert.
                if (accumulatedMotionSoFar < minMotion)
                {
                    return;
                }

                // This falls back to zero, not the 2-minute site default, so a camera without the
                // parameter is not rate-limited.
                TimeSpan maxFrequency = alertSettings.GetExtendedParameterValue<TimeSpan>(
                    AlertTypeExtendedParameterName.MaximumFrequency, TimeSpan.Zero);
                if (maxFrequency > DateTime.Now - alertSettings.LastAlertTime)
                {
                    return;
                }

                // DisplayNotificationWindow repeats these checks. Checking here also avoids
                // building parameters for a window that would not be shown.
                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    // display notification window
                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = FindMotionDetectedBackgroundForCamera(camera);
                    parameters.ThumbnailImage = thumbnailImage;
                    parameters.Headline = AlertsResources.AlertsManager_Notification_MotionDetected_Headline;
                    parameters.SubHeadline = camera.strCamNameNotNullOrEmpty;
                    parameters.Details = string.Format(
                        CultureInfo.CurrentCulture,
                        AlertsResources.AlertsManager_Notification_MotionDetected_Details,
                        timeOfMinimumMotion);
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                // Sound and program still run when the window is suppressed; each checks its own
                // switch.
                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.MotionDetected, camera);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Uses the site setting for NewCameraDiscovered, not the camera's settings. The details
        /// show the camera's firmware version, MAC and IP address. Clicking opens live view.
        /// </summary>
        private static void TriggerAlertsForNewCameraDiscovered(CCamera camera)
        {
            /*
             * The CameraMgr and Wasatch library can fire this event off before the application
             * is even ready to talk to the user, so before announcing to the user that a camera
             * has been discovered, check that the application is past its initial delay timeout
             */
            try
            {
                // Example: an event 4 s after m_initializedTime is dropped; one at 11 s goes
                // ahead.
                TimeSpan discoveryTimeout = new TimeSpan(0, 0, 10);
                if (DateTime.Now - m_initializedTime < discoveryTimeout)
                {
                    return;
                }

                // The first lookup that can throw is inside the try, so a missing site entry is
                // only logged.
                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.NewCameraDiscovered];

                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    // load this as a constant text resource for alerts manager, necessary for thread safety
                    // when we use it in DisplayNotificationCallback
                    ResourceLoader.Current.TryLoadLocalizedIconResource(
                        "SyriRen.Werks.Icons.CommandCenterIcon.ico",
                            new Size(32, 32));

                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = FindGeneralBackgroundForCamera(camera);
                    parameters.Headline = AlertsResources.AlertsManager_Notification_NewCameraDiscovered_Headline;
                    parameters.SubHeadline = camera.DeviceFriendlyName;
                    parameters.Details = string.Format(
                        CultureInfo.CurrentCulture,
                        AlertsResources.AlertsManager_Notification_NewCameraDiscovered_Details,
                        camera.strFirmwareVersion,
                        camera.strMacAddress_Camera,
                        camera.strIPAddress);
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.NewCameraDiscovered, camera);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Logs at debug level before the try, then raises the ExistingCameraDiscovered alert with
        /// its own settings. The window reuses the after-missing headline and details strings.
        /// </summary>
        private static void TriggerAlertsForExistingCameraDiscovered(CCamera camera)
        {
            if (camera == null)
            {
                return;
            }

            G.WerksEventLog.Write(
                LogLevel.Debug,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Alerts Manager: Camera {0} ({1}) has been found. Triggering 'Existing Camera Discovered' desktop alert. /H{2}",
                    camera.s8CameraNumber,
                    camera.strCamNameNotNullOrEmpty,
                    camera.s8Index));

            try
            {
                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.ExistingCameraDiscovered];

                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    // load this as a constant text resource for alerts manager, necessary for thread safety
                    // when we use it in DisplayNotificationCallback
                    ResourceLoader.Current.TryLoadLocalizedIconResource(
                        "SyriRen.Werks.Icons.CommandCenterIcon.ico",
                            new Size(32, 32));

                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = FindGeneralBackgroundForCamera(camera);
                    // The details get the camera name and the current time.
                    parameters.Headline = AlertsResources.AlertsManager_Notification_ExistingCameraDiscoveredAfterMissing_Headline;
                    parameters.SubHeadline = camera.strCamNameNotNullOrEmpty;
                    parameters.Details = string.Format(CultureInfo.CurrentCulture, AlertsResources.AlertsManager_Notification_ExistingCameraDiscoveredAfterMissing_Details, camera.strCamNameNotNullOrEmpty, DateTime.Now);
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.ExistingCameraDiscovered, camera);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Raised by the discovery handler only for cameras that had been reported missing by the
        /// timer callback.
        /// </summary>
        private static void TriggerAlertsForExistingCameraDiscoveredAfterMissing(CCamera camera)
        {
            if (camera == null)
            {
                return;
            }

            G.WerksEventLog.Write(
                LogLevel.Debug,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Alerts Manager: Camera {0} ({1}) has been found after being missing for a while. Triggering 'Existing Camera Discovered after missing' desktop alert. /H{2}",
                    camera.s8CameraNumber,
                    camera.strCamNameNotNullOrEmpty,
                    camera.s8Index));

            try
            {
                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.ExistingCameraDiscoveredAfterMissing];

                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    // load this as a constant text resource for alerts manager, necessary for thread safety
                    // when we use it in DisplayNotificationCallback
                    ResourceLoader.Current.TryLoadLocalizedIconResource(
                        "SyriRen.Werks.Icons.CommandCenterIcon.ico",
                            new Size(32, 32));

                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = FindGeneralBackgroundForCamera(camera);
                    parameters.Headline = AlertsResources.AlertsManager_Notification_ExistingCameraDiscoveredAfterMissing_Headline;
                    parameters.SubHeadline = camera.strCamNameNotNullOrEmpty;
                    parameters.Details = string.Format(CultureInfo.CurrentCulture, AlertsResources.AlertsManager_Notification_ExistingCameraDiscoveredAfterMissing_Details, camera.strCamNameNotNullOrEmpty, DateTime.Now);
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.ExistingCameraDiscoveredAfterMissing, camera);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// internal, so code outside this class can raise it as well. The details show the camera's
        /// last discovery state change time, which is when it stopped being detected.
        /// </summary>
        internal static void TriggerAlertsForExistingCameraNotDetected(CCamera camera)
        {
            if (camera == null)
            {
                return;
            }

            G.WerksEventLog.Write(
                LogLevel.Debug,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Alerts Manager: Camera {0} ({1}) has been gone since {2}. Triggering 'Camera Not Detected' desktop alert. /H{3}",
                    camera.s8CameraNumber,
                    camera.strCamNameNotNullOrEmpty,
                    camera.LastDiscoveryStateChangeTime,
                    camera.s8Index));

            try
            {
                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.ExistingCameraNotDetected];

                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    // load this as a constant text resource for alerts manager, necessary for thread safety
                    // when we use it in DisplayNotificationCallback
                    ResourceLoader.Current.TryLoadLocalizedIconResource(
                        "SyriRen.Werks.Icons.CommandCenterIcon.ico",
                            new Size(32, 32));

                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = FindGeneralBackgroundForCamera(camera);
                    parameters.Headline = AlertsResources.AlertsManager_Notification_ExistingCameraNotDetected_Headline;
                    parameters.SubHeadline = camera.strCamNameNotNullOrEmpty;
                    // The time shown is LastDiscoveryStateChangeTime, not the time of the alert,
                    // so it is about ten seconds or more before the window appears.
                    parameters.Details = string.Format(CultureInfo.CurrentCulture, AlertsResources.AlertsManager_Notification_ExistingCameraNotDetected_Details, camera.strCamNameNotNullOrEmpty, camera.LastDiscoveryStateChangeTime);
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.ExistingCameraNotDetected, camera);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// DIRECT and RELAYED both map to Started, with different subheadlines; NOT_STREAMING and
        /// any other value map to Stopped. Clicking the window opens the online settings page.
        /// </summary>
        private static void TriggerAlertsForLiveRemoteViewingChanged(StreamType streamingStatus)
        {
            try
            {
                AlertType alertType;
                string subHeadline;
                string details;
                // Each case picks the settings entry and the two text strings together, so adding
                // a stream type means adding all three.
                switch (streamingStatus)
                {
                    case StreamType.DIRECT:
                        alertType = AlertType.LiveRemoteViewingStarted;
                        subHeadline = AlertsResources.AlertsManager_Notification_RemoteViewing_SubHeadline_StartDirect;
                        details = AlertsResources.AlertsManager_Notification_LiveRemoteViewing_Details_Started;
                        break;

                    case StreamType.RELAYED:
                        alertType = AlertType.LiveRemoteViewingStarted;
                        subHeadline = AlertsResources.AlertsManager_Notification_RemoteViewing_SubHeadline_StartRelay;
                        details = AlertsResources.AlertsManager_Notification_LiveRemoteViewing_Details_Started;
                        break;

                    case StreamType.NOT_STREAMING:
                    default:
                        alertType = AlertType.LiveRemoteViewingStopped;
                        subHeadline = AlertsResources.AlertsManager_Notification_RemoteViewing_SubHeadline_Stopped;
                        details = AlertsResources.AlertsManager_Notification_LiveRemoteViewing_Details_Stopped;
                        break;
                }

                // Started and Stopped are separate entries, so each can have its own sound and
                // switches.
                AlertTypeSettings alertSettings = m_siteAlertSettings[alertType];

                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = alertSettings.NotificationBackground;
                    parameters.Headline =
                        AlertsResources.AlertsManager_Notification_LiveRemoteViewing_Headline;
                    parameters.SubHeadline = subHeadline;
                    parameters.Details = details;
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, alertType);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Same mapping as the live version, using the recorded settings entries and texts.
        /// </summary>
        private static void TriggerAlertsForRecordedRemoteViewingChanged(StreamType streamingStatus)
        {
            try
            {
                AlertType alertType;
                string subHeadline;
                string details;
                switch (streamingStatus)
                {
                    case StreamType.DIRECT:
                        alertType = AlertType.RecordedRemoteViewingStarted;
                        subHeadline = AlertsResources.AlertsManager_Notification_RemoteViewing_SubHeadline_StartDirect;
                        details = AlertsResources.AlertsManager_Notification_RecordedRemoteViewing_Details_Started;
                        break;

                    case StreamType.RELAYED:
                        alertType = AlertType.RecordedRemoteViewingStarted;
                        subHeadline = AlertsResources.AlertsManager_Notification_RemoteViewing_SubHeadline_StartRelay;
                        details = AlertsResources.AlertsManager_Notification_RecordedRemoteViewing_Details_Started;
                        break;

                    case StreamType.NOT_STREAMING:
                    default:
                        alertType = AlertType.RecordedRemoteViewingStopped;
                        subHeadline = AlertsResources.AlertsManager_Notification_RemoteViewing_SubHeadline_Stopped;
                        details = AlertsResources.AlertsManager_Notification_RecordedRemoteViewing_Details_Stopped;
                        break;
                }

                AlertTypeSettings alertSettings = m_siteAlertSettings[alertType];

                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = alertSettings.NotificationBackground;
                    parameters.Headline =
                        AlertsResources.AlertsManager_Notification_RecordedRemoteViewing_Headline;
                    parameters.SubHeadline = subHeadline;
                    parameters.Details = details;
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, alertType);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Handles the online connection state. An OK response while Online (the site's session not yet logged in) defers the alert
        /// until the login status becomes Connected. An OK response while Connected raises the
        /// reconnection alert, but only after an earlier disconnection alert. Any other response
        /// raises the disconnection alert and arms the reconnection alert.
        /// </summary>
        private static void TriggerAlertsForSyriRenOnlineConnectionStatusChanged(ResponseType connectionResponse)
        {
            // Example: a failed response raises the disconnection alert and arms reconnection. An
            // OK response while Online sets the deferral flag. When LoginStatus reaches Connected,
            // the login handler calls back, and an OK while Connected raises one reconnection
            // alert and disarms it. Further OK responses raise nothing.
            try
            {
                // search in the LoginStatus callback handler for an explanation
                // of the following line.
                m_triggerRemoteViewingReconnectionAlertOnLoginStatusConnected = false;

                /*
                 * The XMPP server can fire this event off before the application
                 * is even ready to talk to the user, so before announcing to the user that a camera
                 * has been discovered, check that the application is past its initial delay timeout
                 */
                TimeSpan connectionTimeout = new TimeSpan(0, 0, 10);
                // The deferral flag was cleared just above, so an OK response that arrives while
                // Online during the quiet period is not deferred and produces no alert later.
                if (DateTime.Now - m_initializedTime < connectionTimeout)
                {
                    return;
                }

                // While still Online and not yet Connected, the alert is held back.
                // RemoteViewing_LoginStatusChanged calls this method again once the status is
                // Connected.
                if (connectionResponse == ResponseType.OK &&
                    G.RemoteViewing.LoginStatus == LoginStatus.Online)
                {
                    // Do not produce an alert yet because we're still technically in the middle
                    // of logging in. Instead wait until the connection is complete, which will be signalled
                    // by the login status changed event, will then call this function again

                    // set the flag so that we know to check when the login status changes
                    m_triggerRemoteViewingReconnectionAlertOnLoginStatusConnected = true;
                }
                else if (connectionResponse == ResponseType.OK &&
                    G.RemoteViewing.LoginStatus == LoginStatus.Connected)
                {
                    // Only the first OK response after a disconnection alert raises the
                    // reconnection alert.
                    if (m_alertOnRemoteViewingReconnection)
                    {
                        m_alertOnRemoteViewingReconnection = false;

                        AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.RemoteViewingReconnectionAfterDisconnection];

                        if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                        {
                            NotificationWindowParameters parameters = new NotificationWindowParameters();
                            parameters.NotificationBackground = alertSettings.NotificationBackground;
                            parameters.Headline =
                                AlertsResources.AlertsManager_Notification_Online_Headline;
                            parameters.SubHeadline =
                                AlertsResources.AlertsManager_Notification_RemoteViewingReconnectionAfterDisconnection_SubHeadline;
                            parameters.Details =
                                AlertsResources.AlertsManager_Notification_RemoteViewingReconnectionAfterDisconnection_Details;
                            parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup);
                            parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup);

                            DisplayNotificationWindow(alertSettings, parameters);
                        }

                        PlaySoundAlert(alertSettings);

                        RunAppAlert(alertSettings, AlertType.RemoteViewingReconnectionAfterDisconnection);
                    }
                }
                else
                {
                    // Any non-OK response, or an OK with a status other than Online or Connected,
                    // counts as a disconnection. Repeated failures alert each time and keep the
                    // reconnection alert armed.
                    AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.RemoteViewingUnexpectedDisconnection];

                    if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                    {
                        NotificationWindowParameters parameters = new NotificationWindowParameters();
                        parameters.NotificationBackground = alertSettings.NotificationBackground;
                        parameters.Headline =
                            AlertsResources.AlertsManager_Notification_Online_Headline;
                        parameters.SubHeadline =
                            AlertsResources.AlertsManager_Notification_RemoteViewingUnexpectedDisconnection_SubHeadline;
                        parameters.Details = SyriRen.Werks.Properties.Resources.LoginStatus_Disconnected_Description;
                        parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);
                        parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);

                        DisplayNotificationWindow(alertSettings, parameters);
                    }

                    PlaySoundAlert(alertSettings);

                    RunAppAlert(alertSettings, AlertType.RemoteViewingUnexpectedDisconnection);

                    // The reconnection alert is armed even when all three disconnection outputs
                    // are switched off, so a later reconnection can still alert if its own
                    // settings allow.
                    m_alertOnRemoteViewingReconnection = true;
                }
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Three gates: the ten-second quiet period, five seconds since this type's LastAlertTime,
        /// then the window, sound and program switches. Example: two change events 2 s apart give
        /// one alert, provided the first one set LastAlertTime.
        /// </summary>
        private static void TriggerAlertsForRegisteredProductsChanged(ProductCollection<RegisteredProduct> registeredProducts)
        {
            try
            {
                /*
                 * The XMPP server can fire this event off before the application
                 * is even ready to talk to the user, so before announcing to the user that a camera
                 * has been discovered, check that the application is past its initial delay timeout
                 */
                TimeSpan changeTimeout = new TimeSpan(0, 0, 10);
                if (DateTime.Now - m_initializedTime < changeTimeout)
                {
                    return;
                }

                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.RegisteredProductsChanged];

                // check to see if we triggered an alert for this recently, within the last 5 seconds,
                // there may be multiple sources triggering the same change

                DateTime lastAlertTime = alertSettings.LastAlertTime;
                // Fixed at five seconds; no extended parameter is read for this type.
                TimeSpan maxFrequency = new TimeSpan(0, 0, 5);
                if (maxFrequency > DateTime.Now - lastAlertTime)
                {
                    return;
                }

                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    // The product count and combined storage are read from G.RemoteViewing when
                    // the window is built.
                    int numRegisteredProducts = 0;
                    long combinedStorageAmount = 0;
                    G.RemoteViewing.ExtractRegisteredProductInfo(
                        out numRegisteredProducts, out combinedStorageAmount);

                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = alertSettings.NotificationBackground;
                    parameters.Headline =
                        AlertsResources.AlertsManager_Notification_RegisteredProductsChanged_Headline;
                    parameters.SubHeadline = string.Empty;
                    // If either number is positive, the storage text is used, with the byte count
                    // formatted by Shlwapi.StrFormatByteSize; otherwise the no-storage text is
                    // shown.
                    if (numRegisteredProducts > 0 || combinedStorageAmount > 0)
                    {
                        parameters.Details = string.Format(
                            CultureInfo.CurrentCulture,
                            AlertsResources.AlertsManager_Notification_RegisteredProductsChanged_Details_HaveStorage,
                            numRegisteredProducts, Shlwapi.StrFormatByteSize(combinedStorageAmount));
                    }
                    else
                    {
                        parameters.Details =
                            AlertsResources.AlertsManager_Notification_RegisteredProductsChanged_Details_NoStorage;
                    }
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.RegisteredProductsChanged);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Uses the site setting. The camera is used only for the program argument variables, and
        /// the window has no subheadline.
        /// </summary>
        private static void TriggerAlertsForCameraSettingsChangedRemotely(CCamera camera)
        {
            try
            {
                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.CameraSettingsChangedRemotely];

                if (!DisableAllNotificationWindows && alertSettings.EnableNotificationAlert)
                {
                    NotificationWindowParameters parameters = new NotificationWindowParameters();
                    parameters.NotificationBackground = alertSettings.NotificationBackground;
                    parameters.Headline =
                        AlertsResources.AlertsManager_Notification_CameraSettingsChangedRemotely_Headline;
                    parameters.SubHeadline = string.Empty;
                    parameters.Details =
                        AlertsResources.AlertsManager_Notification_CameraSettingsChangedRemotely_Details;
                    parameters.ClickImageCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);
                    parameters.ClickWindowCallback = new EventHandler(OnClickNotificationWindow_ShowLiveView);

                    DisplayNotificationWindow(alertSettings, parameters);
                }

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.CameraSettingsChangedRemotely, camera);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Plays the sound and runs the program but shows no window.
        /// </summary>
        private static void TriggerAlertsForOnlineStoredVideoDeletedRemotely()
        {
            try
            {
                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.OnlineStoredVideoDeletedRemotely];

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.OnlineStoredVideoDeletedRemotely);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Uses the settings of OverloadStateEnter for both sound and program, without a window.
        /// </summary>
        private static void TriggerAlertsForOverloadConditionChanged()
        {
            try
            {
                // OverloadStateExit settings are not read here.
                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.OverloadStateEnter];

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.OverloadStateEnter);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Sound and program only, using the HitLocalQuotaSinceChange settings.
        /// </summary>
        private static void TriggerAlertsForHittingLocalQuotaSinceChange()
        {
            try
            {
                AlertTypeSettings alertSettings = m_siteAlertSettings[AlertType.HitLocalQuotaSinceChange];

                PlaySoundAlert(alertSettings);

                RunAppAlert(alertSettings, AlertType.HitLocalQuotaSinceChange);
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        private static void TriggerAlertsForRecordingStarting(CCamera camera, DateTime timeOfRecordingStarted)
        {
        }

        private static void TriggerAlertsForRecordingStarted(CCamera camera, DateTime timeOfRecordingStarted)
        {
            try
            {
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        private static void TriggerAlertsForRecordingEnded(CCamera camera)
        {
            try
            {
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        #endregion

        #region Notification Window Used Callback Functions

        /// <summary>
        /// Clicks arrive on the notification window's own thread. The handler reposts itself to the
        /// main form's thread with BeginInvoke and does the work there.
        /// </summary>
        private static void OnClickNotificationWindow_ShowLiveView(object sender, EventArgs eventArgs)
        {
            if (G.MainForm.InvokeRequired)
            {
                G.MainForm.BeginInvoke(new EventHandler(OnClickNotificationWindow_ShowLiveView), sender, eventArgs);
                return;
            }

            G.MainForm.UserRequestedShow();
            if (G.MainForm.DvssMode != DvssModes.LiveView)
            {
                G.MainForm.DvssMode = DvssModes.LiveView;
            }
        }

        /// <summary>
        /// Same marshalling pattern, but it switches the main form to search mode.
        /// </summary>
        private static void OnClickNotificationWindow_ShowSearchView(object sender, EventArgs eventArgs)
        {
            if (G.MainForm.InvokeRequired)
            {
                G.MainForm.BeginInvoke(new EventHandler(OnClickNotificationWindow_ShowSearchView), sender, eventArgs);
                return;
            }

            G.MainForm.UserRequestedShow();
            if (G.MainForm.DvssMode != DvssModes.Search)
            {
                G.MainForm.DvssMode = DvssModes.Search;
            }
        }

        /// <summary>
        /// If G.Settings is null, the click does nothing after the marshalling.
        /// </summary>
        private static void OnClickNotificationWindow_ShowSyriRenOnlineSetup(object sender, EventArgs eventArgs)
        {
            if (G.MainForm.InvokeRequired)
            {
                G.MainForm.BeginInvoke(new EventHandler(OnClickNotificationWindow_ShowSyriRenOnlineSetup), sender, eventArgs);
                return;
            }

            if (G.Settings != null)
            {
                G.Settings.ShowDialog(SettingsPageId.Online);
            }
        }

        #endregion

        #region Notification Windows, Sounds, and Apps

        /// <summary>
        /// Thread body for one notification window. It reserves a slot, runs the window's message
        /// loop until it closes, then frees the slot. Example with 100-pixel windows at offsets 0,
        /// 101 and 202: the one at 0 closes, the lowest free offset drops to 0, and the next window
        /// goes there.
        /// </summary>
        private static void DisplayNotificationWindowCallback(object state)
        {
            SyriRenCultureManager.SetThreadCulture();

            try
            {
                NotificationWindowParameters parameters = state as NotificationWindowParameters;
                if (parameters != null)
                {
                    // The slot is reserved on this thread, before the window is created, so the
                    // window can be positioned from OffsetFromBottom.
                    SetNotificationWindowOffsetFromBottom(parameters);

                    NotificationWindow notificationWindow = new NotificationWindow(parameters);
                    // Application.Run blocks this thread until the window closes, which is why
                    // each window has its own thread.
                    Application.Run(notificationWindow);

                    // Lowering the free offset only when the freed slot is below it keeps the
                    // lowest known gap.
                    lock (m_currentNotificationWindows)
                    {
                        m_currentNotificationWindows.Remove(parameters);
                        if (parameters.OffsetFromBottom < m_lowestAvailableNotificationWindowOffset)
                        {
                            m_lowestAvailableNotificationWindowOffset = parameters.OffsetFromBottom;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                G.WerksEventLog.Write(
                    LogLevel.Forced,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Alerts Manager: Unexpected error in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        exc)
                   );
            }
        }

        /// <summary>
        /// Assigns a vertical slot, measured upward from the bottom, with one pixel between
        /// windows, and inserts the parameters so the list stays in offset order. An earlier gap is
        /// used first. Otherwise, if the last window's top is beyond the limit, stacking starts
        /// again at 0; otherwise the new window goes just above the last one.
        /// </summary>
        private static void SetNotificationWindowOffsetFromBottom(NotificationWindowParameters parameters)
        {
            int backgroundHeight = parameters.NotificationBackground.BackgroundImageSize.Height;
            // Highest top edge allowed for a window of this height; the last window's top is
            // compared against it.
            int bottomOfWorkingArea =
                Screen.PrimaryScreen.WorkingArea.Bottom - backgroundHeight;

            lock (m_currentNotificationWindows)
            {
                // With no windows open, the new one sits at the bottom and the next free slot is
                // just above it.
                if (m_currentNotificationWindows.Count < 1)
                {
                    parameters.OffsetFromBottom = 0;
                    m_lowestAvailableNotificationWindowOffset = parameters.OffsetFromBottom + backgroundHeight + 1;
                    m_currentNotificationWindows.Add(parameters);
                }
                else
                {
                    NotificationWindowParameters last = m_currentNotificationWindows[m_currentNotificationWindows.Count - 1];
                    int lastOffset = last.OffsetFromBottom;
                    int lastHeight = last.NotificationBackground.BackgroundImageSize.Height;

                    // if track of an open offset window spot, use it
                    if (m_lowestAvailableNotificationWindowOffset < lastOffset)
                    {
                        parameters.OffsetFromBottom = m_lowestAvailableNotificationWindowOffset;
                        m_lowestAvailableNotificationWindowOffset = parameters.OffsetFromBottom + backgroundHeight + 1;

                        int insertIndex = -1;
                        // Windows at or below the new one set the insert position. A window that
                        // starts at or below the free offset pushes it above itself, and the walk
                        // stops at the first window above it, which marks a real gap.
                        for (int i = 0; i < m_currentNotificationWindows.Count; i++)
                        {
                            NotificationWindowParameters walk = m_currentNotificationWindows[i];
                            int walkOffset = walk.OffsetFromBottom;
                            int walkHeight = walk.NotificationBackground.BackgroundImageSize.Height;
                            if (walkOffset <= parameters.OffsetFromBottom)
                            {
                                insertIndex = i;
                                continue;
                            }

                            if (walkOffset > m_lowestAvailableNotificationWindowOffset)
                            {
                                break;
                            }

                            m_lowestAvailableNotificationWindowOffset = walkOffset + walkHeight + 1;
                        }
                        // insertIndex stays -1 when every window sits above the new one, so the
                        // new window goes to the front.
                        m_currentNotificationWindows.Insert(insertIndex + 1, parameters);
                    }
                    // if we're at the bottom of the screen, wrap around back to the top
                    else if (lastOffset + lastHeight > bottomOfWorkingArea)
                    {
                        // Example: with WorkingArea.Bottom at 1000 and 100-pixel windows, the
                        // limit is 900. After the window at 808, whose top is at 908, the next one
                        // starts again at 0.
                        parameters.OffsetFromBottom = 0;
                        m_lowestAvailableNotificationWindowOffset = parameters.OffsetFromBottom + backgroundHeight + 1;
                        m_currentNotificationWindows.Add(parameters);
                    }
                    // if we're on the lastest window and it's above the bottom 
                    // of the screen, move the new one up
                    else
                    {
                        // Stacks directly above the last window, with a one-pixel gap.
                        parameters.OffsetFromBottom = lastOffset + lastHeight + 1;
                        m_lowestAvailableNotificationWindowOffset = parameters.OffsetFromBottom + backgroundHeight + 1;
                        m_currentNotificationWindows.Add(parameters);
                    }
                }
            }
        }

        /// <summary>
        /// Checks termination, the global window switch and the type's own switch, then starts the
        /// window thread. The LastAlertTime stamp is read by the motion and registered products
        /// throttles.
        /// </summary>
        private static void DisplayNotificationWindow(AlertTypeSettings alertTypeInfo, NotificationWindowParameters parameters)
        {
            // run modeless window on another thread, not the UI/CommandCenter thread

            if (G.bAppTerminating == false && 
                DisableAllNotificationWindows == false &&
                alertTypeInfo.EnableNotificationAlert == true)
            {
                StartNotificationWindowThread(parameters);

                alertTypeInfo.LastAlertTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Each window gets a new thread, started while holding G.Lock_ThreadCreation.
        /// </summary>
        private static void StartNotificationWindowThread(NotificationWindowParameters parameters)
        {
            Thread notificationWindowThread = new Thread(DisplayNotificationWindowCallback);
            // A foreground thread keeps the process running until its window closes.
            notificationWindowThread.IsBackground = false;
            notificationWindowThread.Name = "Notification Window Thread - " + parameters.Headline;
            lock (G.Lock_ThreadCreation)
            {
                notificationWindowThread.Start(parameters);
            }
        }

        /// <summary>
        /// Plays without waiting and stamps LastAlertTime only when a sound is set. Exceptions from
        /// the sound are logged, and do not stop the program alert that follows.
        /// </summary>
        private static void PlaySoundAlert(AlertTypeSettings alertTypeInfo)
        {
            if (G.bAppTerminating == false && MuteAllSounds == false && 
                alertTypeInfo.EnableSoundAlert == true)
            {
                try
                {
                    var sound = alertTypeInfo.Sound;
                    if (sound != null)
                    {
                        sound.PlayAsync();
                        alertTypeInfo.LastAlertTime = DateTime.Now;
                    }
                }
                catch (Exception exc)
                {
                    G.WerksEventLog.Write(
                        LogLevel.Forced,
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Alerts Manager: Unexpected error in {0}: {1}",
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            exc)
                    );
                }
            }
        }

        /// <summary>
        /// Builds the variable table only when the arguments contain "$(", so plain arguments need
        /// no lookups. The table gets AlertTypeName plus the general variables.
        /// </summary>
        private static void RunAppAlert(AlertTypeSettings alertTypeInfo, AlertType alertType)
        {
            if (G.bAppTerminating == false && DisableAllApplicationAlerts == false &&
                alertTypeInfo.EnableRunAppAlert == true)
            {
                Dictionary<string, string> argumentVariables = new Dictionary<string, string>();

                string appArguments = alertTypeInfo.ApplicationArguments;
                // If the arguments contain no token, the table stays empty and the substitution
                // overload leaves the arguments unchanged.
                if (!string.IsNullOrEmpty(appArguments) && appArguments.Contains("$("))
                {
                    argumentVariables.Add("AlertTypeName", alertType.ToString());
                    LoadAppAlertArgumentVariables_General(ref argumentVariables);
                }

                RunAppAlert(alertTypeInfo, argumentVariables);
            }
        }

        /// <summary>
        /// Like the overload without a camera, plus camera variables. A null camera gives empty
        /// strings for every camera variable.
        /// </summary>
        private static void RunAppAlert(AlertTypeSettings alertTypeInfo, AlertType alertType, CCamera camera)
        {
            if (G.bAppTerminating == false && DisableAllApplicationAlerts == false &&
                alertTypeInfo.EnableRunAppAlert == true)
            {
                Dictionary<string, string> argumentVariables = new Dictionary<string, string>();

                string appArguments = alertTypeInfo.ApplicationArguments;
                if (!string.IsNullOrEmpty(appArguments) && appArguments.Contains("$("))
                {
                    argumentVariables.Add("AlertTypeName", alertType.ToString());
                    LoadAppAlertArgumentVariables_General(ref argumentVariables);
                    // Both loaders use Dictionary.Add, so each key may be added only once per
                    // table; a duplicate throws.
                    LoadAppAlertArgumentVariables_Camera(ref argumentVariables, camera);
                }

                RunAppAlert(alertTypeInfo, argumentVariables);
            }
        }

        /// <summary>
        /// Adds one entry per general variable. A site that is null gives empty site name and id.
        /// </summary>
        private static void LoadAppAlertArgumentVariables_General(ref Dictionary<string, string> argumentVariables)
        {
            // Read once so both site variables come from the same active site.
            SyriRen.Werks.Site.ISite site = G.RemoteViewing.SiteManager.ActiveSite;

            // Parameter Name                       Description
            // $(ApplicationDataDirectory)          Per-user Application Data Directory
            // $(ApplicationDirectory)              Application Directory
            // $(ApplicationVersion)                Application Version Number
            // $(InstanceId)                        Per-user SyriRen Instance ID
            // $(CalbeliaAlertOnlineEnabled)        Online Service Connection Enabled
            // $(CalbeliaAlertSiteName)             Online Service Site Name
            // $(CalbeliaAlertSiteId)               Online Service Site ID
            // $(CalbeliaAlertUserName)             Online Service User Name
            // $(RootVideoDirectory)                Root Directory Where Video Is Stored
            // $(ActiveCameraObjectCount)           Number of camera objects in the system
            // $(ActiveDiscoveredCameraCount)       Number of discovered cameras in the system
            // $(CurrentDateTime)                   Current date and time (in XML format)
            argumentVariables.Add("ApplicationDataDirectory", G.GetSettingsPerApplicationFolder());
            argumentVariables.Add("ApplicationDirectory", Path.GetDirectoryName(Application.ExecutablePath));
            // The version is given to three components, major.minor.build.
            argumentVariables.Add("ApplicationVersion", G.GetWerksVersion().ToString(3));
            argumentVariables.Add("InstanceId", G.GetInstanceIdString());
            argumentVariables.Add("CalbeliaAlertOnlineEnabled", G.RemoteViewing.Enabled ? "true" : "false");
            argumentVariables.Add("CalbeliaAlertSiteName", (site != null) ? site.SiteName : string.Empty);
            argumentVariables.Add("CalbeliaAlertSiteId", (site != null) ? site.SiteIdString : string.Empty);
            argumentVariables.Add("CalbeliaAlertUserName", G.RemoteViewing.UserName);
            argumentVariables.Add("RootVideoDirectory", G.VideoFileManager.RootVideoDirectory);
            argumentVariables.Add("ActiveCameraObjectCount", G.CameraMgr.u8NumCameraObjects.ToString(CultureInfo.InvariantCulture));
            argumentVariables.Add("ActiveDiscoveredCameraCount", G.CameraMgr.u8NumCameras_Detected.ToString(CultureInfo.InvariantCulture));
            // XML date-time format with the local time zone offset.
            argumentVariables.Add("CurrentDateTime", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
        }

        /// <summary>
        /// Every camera variable uses the same null guard, so alerts without a camera can still
        /// expand the tokens, to empty text.
        /// </summary>
        private static void LoadAppAlertArgumentVariables_Camera(ref Dictionary<string, string> argumentVariables, CCamera camera)
        {
            // Parameter Name                       Description
            // $(CameraName)                        Camera Name
            // $(CameraNumber)                      Camera Number
            // $(CameraIndex)                       Camera Index
            // $(CameraFirmwareVersion)             Camera Firmware Version
            // $(CameraProductId)                   Camera Firmware Product ID
            // $(CameraDeviceType)                  Camera Firmware Device Type
            // $(CameraDeviceFriendlyName)          Camera Firmware Device Friendly Name
            // $(CameraPowerlineMacAddress)         Camera Powerline Device MAC Address
            // $(CameraMacAddress)                  Camera MAC Address
            // $(CameraIpAddress)                   Camera IP Address
            // $(CameraEnabled)                     Camera Enabled
            // $(CameraResolution)                  Camera Resolution
            // $(CameraFrameRate)                   Camera Frame Rate
            // $(CameraIsDetected)                  Camera Has Been Actively Detected This Session
            // $(CameraDiscoveryState)              Camera Discovery State
            // $(CameraLastDiscoveryStateChangeTime)Camera Last Discovery State Change Time (in XML Format)
            // $(CameraPtzPosition)                 Camera PTZ Position
            // $(CameraMotionRectangleCount)        Camera Number or Detection Rectangles Set
            // $(CameraMotionDetectionSensitivity)  Camera Motion Detection Trigger Sensitivity
            // $(CameraVideoSegmentsCount)          Camera Number of Recorded Video Segments
            argumentVariables.Add("CameraName", (camera != null) ? camera.strCamNameNotNullOrEmpty : string.Empty);
            argumentVariables.Add("CameraNumber", (camera != null) ? camera.s8CameraNumber.ToString(CultureInfo.InvariantCulture) : string.Empty);
            argumentVariables.Add("CameraIndex", (camera != null) ? camera.s8Index.ToString(CultureInfo.InvariantCulture) : string.Empty);
            argumentVariables.Add("CameraFirmwareVersion", (camera != null) ? camera.strFirmwareVersion : string.Empty);
            argumentVariables.Add("CameraProductId", (camera != null) ? camera.ProductId.ToString(CultureInfo.InvariantCulture) : string.Empty);
            argumentVariables.Add("CameraDeviceType", (camera != null) ? camera.DeviceType.ToString() : string.Empty);
            argumentVariables.Add("CameraDeviceFriendlyName", (camera != null) ? camera.DeviceFriendlyName : string.Empty);
            argumentVariables.Add("CameraPowerlineMacAddress", (camera != null) ? camera.strMacAddress_HomePlugAV : string.Empty);
            argumentVariables.Add("CameraMacAddress", (camera != null) ? camera.strMacAddress_Camera : string.Empty);
            argumentVariables.Add("CameraIpAddress", (camera != null) ? camera.strIPAddress : string.Empty);
            argumentVariables.Add("CameraEnabled", (camera != null) ? (camera.bEnabled_Live ? "true" : "false") : string.Empty);
            argumentVariables.Add("CameraResolution", (camera != null) ? camera.CamResolution.ToString() : string.Empty);
            // u16FrameRateX10 holds ten times the frame rate, and integer division drops the
            // tenths: 75 becomes 7.
            argumentVariables.Add("CameraFrameRate", (camera != null) ? (camera.u16FrameRateX10 / 10).ToString(CultureInfo.InvariantCulture) : string.Empty);
            argumentVariables.Add("CameraIsDetected", (camera != null) ? (camera.IsDetected ? "true" : "false") : string.Empty);
            argumentVariables.Add("CameraDiscoveryState", (camera != null) ? camera.DiscoveryState.ToString() : string.Empty);
            argumentVariables.Add("CameraLastDiscoveryStateChangeTime",
                (camera != null) ? XmlConvert.ToString(camera.LastDiscoveryStateChangeTime, XmlDateTimeSerializationMode.Local) : string.Empty);
            // Formatted as (left,top)-(right,bottom).
            argumentVariables.Add("CameraPtzPosition", 
                (camera != null) ? string.Format(
                    CultureInfo.InvariantCulture, "({0},{1})-({2},{3})",
                    camera.PtzPosition.Left, camera.PtzPosition.Top, camera.PtzPosition.Right, camera.PtzPosition.Bottom) : 
                        string.Empty);
            argumentVariables.Add("CameraMotionRectangleCount", (camera != null) ? camera.s8NumMotDetRects.ToString(CultureInfo.InvariantCulture) : string.Empty);
            argumentVariables.Add("CameraMotionDetectionSensitivity", (camera != null) ? camera.u16MotionDetSens.ToString(CultureInfo.InvariantCulture) : string.Empty);
            argumentVariables.Add("CameraVideoSegmentsCount", (camera != null) ? camera.VideoSegments.Count.ToString(CultureInfo.InvariantCulture) : string.Empty);
        }

        /// <summary>
        /// Replaces each $(Name) token with its value, escaping double quotes as backslash-quote
        /// first. Example: a camera named Back "Yard" becomes Back \"Yard\" inside the arguments.
        /// Tokens with no matching variable stay as written, and a null value removes the token.
        /// Then it launches ApplicationPath.
        /// </summary>
        private static void RunAppAlert(AlertTypeSettings alertTypeInfo, Dictionary<string, string> argumentVariables)
        {
            if (G.bAppTerminating == false && DisableAllApplicationAlerts == false &&
                alertTypeInfo.EnableRunAppAlert == true)
            {
                string appArguments = alertTypeInfo.ApplicationArguments;
                if (!string.IsNullOrEmpty(appArguments) && appArguments.Contains("$("))
                {
                    foreach (KeyValuePair<string, string> kvp in argumentVariables)
                    {
                        // The token is matched exactly, with the variable name as stored in the
                        // table.
                        string keyWithToken = string.Format(CultureInfo.InvariantCulture, "$({0})", kvp.Key);

                        if (appArguments.Contains(keyWithToken))
                        {
                            // keep quotes inside values from breaking out of quoted arguments
                            string escapedValue = (kvp.Value != null) ? kvp.Value.Replace("\"", "\\\"") : null;
                            appArguments = appArguments.Replace(keyWithToken, escapedValue);
                        }
                    }
                }

                // The program path comes from the settings; only the arguments are substituted.
                RunAppAlert(alertTypeInfo, alertTypeInfo.ApplicationPath, appArguments);
            }
        }

        /// <summary>
        /// Runs only when the path names an existing file. The working directory is the program's
        /// own folder, with no shell, no window and no error dialog. LastAlertTime is set only
        /// after Start succeeds.
        /// </summary>
        private static void RunAppAlert(AlertTypeSettings alertTypeInfo, string appPath, string appArguments)
        {
            if (G.bAppTerminating == false && DisableAllApplicationAlerts == false &&
                alertTypeInfo.EnableRunAppAlert == true && appPath != null && File.Exists(appPath))
            {
                // The argument string has already been substituted and is passed as a single
                // string.
                ProcessStartInfo pstartInfo = new ProcessStartInfo(appPath);
                pstartInfo.WorkingDirectory = Path.GetDirectoryName(appPath);
                if (!string.IsNullOrEmpty(appArguments))
                {
                    pstartInfo.Arguments = appArguments;
                }
                pstartInfo.CreateNoWindow = true;
                // UseShellExecute false means the path must be an executable file rather than a
                // document opened by association.
                pstartInfo.UseShellExecute = false;
                pstartInfo.ErrorDialog = false;

                // The process is not waited on. Disposing the Process object releases the handle
                // without stopping the program.
                using (Process appProcess = new Process())
                {
                    try
                    {
                        appProcess.StartInfo = pstartInfo;
                        appProcess.Start();

                        // A start failure is logged and leaves LastAlertTime unchanged, so the
                        // program alert does not count toward the throttles.
                        alertTypeInfo.LastAlertTime = DateTime.Now;
                    }
                    catch (Exception exc)
                    {
                        G.WerksEventLog.Write(
                            LogLevel.Forced,
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Alerts Manager: Unexpected error in {0}: {1}",
                                System.Reflection.MethodBase.GetCurrentMethod().Name,
                                exc)
                        );
                    }
                }
            }
        }

        #endregion
    }
}
