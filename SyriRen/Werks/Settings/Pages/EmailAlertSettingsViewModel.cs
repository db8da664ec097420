/*
 * Backs the email alert settings page with bindable cameras, recipients, alert frequency and
 * motion filter values. Loading starts three model calls at once (schedules, site status, alert
 * state), waits for all of them, and wraps the results in an AlertSettingsInfo whose cameras and
 * recipients are merged into this model's collections. Changes to recipients, cameras, frequency
 * or motion filter mark the model dirty, and SaveToModel builds a new alert site state from the
 * current values and posts it. When the shared schedule list changes, the data is reloaded on the
 * thread that raised the event. UpdateCameras is then handed to the page's BeginInvoke and keeps
 * each camera's earlier schedule id while that schedule still exists.
 */
namespace SyriRen.Werks.Settings.Pages
{
	using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Collections.Generic;
    using System.Linq;
    using SyriRen.Werks.Alerts;
    using SyriRen.Werks.CommonTypes;
    using SyriRen.Werks.Scheduler;
    using SyriRen.Werks.Site;
    using SyriRen.Werks.Utilities;
    using SyriRen.Werks.Settings.ViewModels;

	/// <summary>
	/// Presentation model for the EmailAlertSettingsPage class.
	/// </summary>
	public class EmailAlertSettingsViewModel : SettingsViewModel
	{
        // ----- constants
        private const int _maxRecipients = 5;

        // ----- instance fields
        private readonly IEmailAlertPage             m_page;
        /// <summary>
        /// Not readonly because Dispose sets it to null and the Cameras setter can swap it;
        /// SchedulesListChangedAsync treats null as "disposed".
        /// </summary>
        private OnlineSiteCameraCollection           m_cameras;
        /// <summary>
        /// Replaced by each load and update; the same collection object is handed to every camera
        /// so they share one schedule list.
        /// </summary>
        private SyriRen.Werks.Scheduler.ScheduleCollection                 m_schedules;
        private readonly RecipientCollection         m_recipients;
        private SyriRen.Werks.Site.SiteStatus              m_siteStatus;
        /// <summary>
        /// True while fewer than _maxRecipients recipients exist; recomputed on every recipient
        /// list change and after each load.
        /// </summary>
        private bool                                 m_canAddRecipients;
        /// <summary>
        /// Frequency and MotionFilter are the values saved; their Min/Max fields are copied from
        /// the loaded site state for binding and are not sent back.
        /// </summary>
        private int                                  m_frequency;
        private int                                  m_frequencyMax;
        private int                                  m_frequencyMin;
        private int                                  m_motionFilter;
        private int                                  m_motionFilterMax;
        private int                                  m_motionFilterMin;

        /// <summary>
        /// Collections start empty and are filled by LoadFromModelCompleted. The schedule
        /// subscription is on a shared domain model, so it keeps this instance reachable until
        /// Dispose removes it.
        /// </summary>
        public EmailAlertSettingsViewModel(IEmailAlertPage page)
        {
            m_page = page;
            m_cameras = new OnlineSiteCameraCollection();
            m_cameras.ListChanged += CamerasListChanged;

            m_recipients = new RecipientCollection();
            m_recipients.ListChanged += RecipientsListChanged;

            m_schedules = new ScheduleCollection();
            G.ScheduleDomainModel.ScheduleListChanged += SchedulesListChangedAsync;

            m_siteStatus = new SyriRen.Werks.Site.SiteStatus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing first stops new reloads from starting; a reload already running
                // sees IsDisposed or the null m_cameras and stops.
                G.ScheduleDomainModel.ScheduleListChanged -= SchedulesListChangedAsync;

                m_cameras.ListChanged -= CamerasListChanged;
                m_cameras.Clear();
                m_cameras = null;

                m_recipients.ListChanged -= RecipientsListChanged;
                m_recipients.Clear();

                m_schedules.Clear();
                m_schedules = null;

                m_siteStatus = null;
            }

            base.Dispose(disposing);
        }

        private void CamerasListChanged(object sender, ListChangedEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// True only for an ItemChanged event whose property descriptor is named AlertsEnabled;
        /// adds, removes, resets or a null descriptor give false.
        /// </summary>
        private static bool AlertsEnabledChanged(ListChangedEventArgs e)
        {
            return ((e.ListChangedType == ListChangedType.ItemChanged) &&
                    (e.PropertyDescriptor != null) &&
                    (e.PropertyDescriptor.Name == "AlertsEnabled"));
        }

        private void RecipientsListChanged(object sender, ListChangedEventArgs e)
        {
            IsDirty = true;
            // Example: with 5 recipients 5 < 5 is false, so adding is disabled; removing one gives
            // 4 < 5 and enables it again.
            CanAddRecipients = (m_recipients.Count < _maxRecipients);
        }

        /// <summary>
        /// Runs on whatever thread raises ScheduleListChanged, and LoadOnlineData blocks that
        /// thread until all three model calls return.
        /// </summary>
        private void SchedulesListChangedAsync(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            // CompareExchange with null as both value and comparand never changes the field; it
            // only reads it atomically with a full fence.
            var cameras = Interlocked.CompareExchange(ref m_cameras, null, null);
            if (cameras != null)
            {
                // Track the alert cameras schedules (that may have recently been deleted and replaced with a scheduled marked as default)
                var camerasScheduleInfos = new Dictionary<string, Guid>(cameras.Count);

                // Dictionary.Add throws ArgumentException if two cameras share a MAC address.
                foreach (var camera in cameras)
                {
                    camerasScheduleInfos.Add(camera.MacAddress, camera.ScheduleId);
                }

                var alertSettings = LoadOnlineData();
                // The object array supplies the two UpdateCameras arguments in parameter order:
                // the fresh settings and the snapshot of previous schedule ids.
                m_page.BeginInvoke(new Action<AlertSettingsInfo, IDictionary<string, Guid>>(UpdateCameras),
                                   new object[] { alertSettings, camerasScheduleInfos });
            }
        }

        /// <summary>
        /// The AlertSettingsInfo returned here comes back as the Info of the
        /// SettingsLoadedEventArgs in LoadFromModelCompleted.
        /// </summary>
        protected override object LoadFromModel()
        {
            return LoadOnlineData();
        }

        protected override void LoadFromModelCompleted(object operationState)
        {
            var e = operationState as SettingsLoadedEventArgs;
            // On a load error or after disposal, every field keeps its old value and only the base
            // completion runs.
            if (e.Error == null && !IsDisposed)
            {
                var alertSettings = e.Info as AlertSettingsInfo;
                var siteState     = alertSettings.AlertSiteState;

                m_schedules        = alertSettings.UserSchedules;
                m_siteStatus       = alertSettings.SiteStatus;
                // The full fence keeps the two reference writes above from moving past the
                // collection merges that follow.
                Thread.MemoryBarrier();
                m_recipients.MergeWith(alertSettings.Recipients, true);
                CanAddRecipients = (m_recipients.Count < _maxRecipients);
                m_cameras.MergeWith(alertSettings.OnlineSiteCameras, true);
                // The info's camera and recipient lists are emptied once their items have been
                // merged; its site state is still read below.
                alertSettings.ClearCache();
                alertSettings = null;

                // The Frequency and MotionFilter setters set IsDirty when the loaded value differs
                // from the current one.
                FrequencyMax       = siteState.AlertFrequencyMax;
                Frequency          = siteState.AlertFrequency;
                FrequencyMin       = siteState.AlertFrequencyMin;

                MotionFilterMax    = siteState.MotionFilterMax;
                MotionFilter       = siteState.MotionFilter;
                MotionFilterMin    = siteState.MotionFilterMin;
            }

            base.LoadFromModelCompleted(operationState);
        }

        /// <summary>
        /// For each camera in the fresh site state, ordered by Number then Name, the schedule id
        /// taken is the one the camera had before the reload if that schedule still exists,
        /// otherwise the one the site state reports. Example: camera AA used schedule X and the
        /// server now reports Y; if X is still in schedules, AA keeps X, and if X was deleted it
        /// takes Y. Cameras already present are updated in place and new ones are appended; none
        /// are removed.
        /// </summary>
        private void UpdateCameras(AlertSettingsInfo alertSettings, IDictionary<string, Guid> camerasScheduleInfos)
        {
            if (IsDisposed)
            {
                return;
            }

            var cameras = m_cameras;

            var schedules = m_schedules = alertSettings.UserSchedules;
            var siteStatus = m_siteStatus = alertSettings.SiteStatus;
            Thread.MemoryBarrier();

            foreach (var alertCamera in
                alertSettings.AlertSiteState.Cameras.OrderBy(camera => camera.Number).
                                                     ThenBy(camera => camera.Name))
            {
                var macAddress      = alertCamera.MacAddress;
                // Guid.Parse throws FormatException if the site state holds a malformed schedule
                // id.
                var scheduleId      = Guid.Parse(alertCamera.ScheduleID);
                var existingCamera  = cameras.FindCameraByMac(macAddress);

                if (camerasScheduleInfos.ContainsKey(macAddress))
                {
                    var cameraScheduleInfo = schedules.GetScheduleInfoById(camerasScheduleInfos[macAddress]);
                    if (cameraScheduleInfo != null)
                    {
                        scheduleId = camerasScheduleInfos[macAddress];
                    }
                }

                // False when the chosen schedule is not in the fresh list, as well as when it is
                // found but not editable.
                var isScheduleEditable = AlertSettingsInfo.IsScheduleEditable(scheduleId, schedules);

                if (existingCamera != null)
                {
                    existingCamera.Schedules   = schedules;
                    existingCamera.IsEnabled    = alertCamera.IsEnabled;
                    existingCamera.ScheduleId   = scheduleId;
                    existingCamera.IsEditable   = isScheduleEditable;
                }
                else
                {
                    // Only cameras created here get an online flag; existing cameras keep their
                    // earlier IsOnline value.
                    var isCameraOnline = AlertSettingsInfo.IsCameraOnline(macAddress, siteStatus);

                    var siteCamera = new OnlineSiteCamera(
                            alertCamera.Name,
                            macAddress,
                            alertCamera.IsEnabled,
                            isCameraOnline,
                            scheduleId,
                            isScheduleEditable,
                            schedules);

                    cameras.Add(siteCamera);
                }
            }

            // Clear the schedule ids for the updated cameras
            camerasScheduleInfos.Clear();
        }

        /// <summary>
        /// Starts from a new site state rather than the loaded one, so only frequency, motion
        /// filter, recipients and cameras are sent. Schedule ids go back as strings, matching the
        /// Guid parsing used on load.
        /// </summary>
        protected override void SaveToModel()
        {
            var siteState = G.AlertDomainModel.CreateAlertSiteState();
            Thread.MemoryBarrier();

            siteState.AlertFrequency = m_frequency;
            siteState.MotionFilter = m_motionFilter;

            foreach (var r in m_recipients)
            {
                siteState.AddRecipient(r.Name, r.Email, r.MessageType);
            }

            Thread.MemoryBarrier();

            var cameras = m_cameras;
            foreach (var camera in cameras)
            {
                siteState.Cameras.Add(new SyriRen.Werks.Alerts.AlertCamera(camera.Name, camera.MacAddress, camera.IsEnabled, camera.ScheduleId.ToString()));
            }

            G.AlertDomainModel.PostAlertState(siteState);
        }

		/// <summary>
		/// Gets the collection of recipients.
		/// </summary>
		public RecipientCollection Recipients
		{
            get { return m_recipients; }
		}

        /// <summary>
        /// Creates a new instance of RecipientInfo and prompts the user to edit
        /// the recipient.
        /// </summary>
        public void AddNewRecipient()
        {
            // The recipient is added only when the dialog returns OK; the add goes through
            // RecipientsListChanged, which marks the model dirty and rechecks the recipient limit.
            var r = new RecipientInfo();
            if (m_page.EditRecipient(r) == System.Windows.Forms.DialogResult.OK)
            {
                m_recipients.Add(r);
            }
        }

        /// <summary>
        /// Prompts the user to edit the specified recipient.
        /// </summary>
        public void EditRecipient(RecipientInfo recipient)
        {
            // The dialog edits a copy, so Cancel leaves the original untouched; on OK the copy's
            // values are refreshed back into the original.
            var r = new RecipientInfo(recipient);
            if (m_page.EditRecipient(r) == System.Windows.Forms.DialogResult.OK)
            {
                recipient.Refresh(r, false);
            }
        }

        /// <summary>
        /// Gets/sets the camera collection.
        /// </summary>
        public OnlineSiteCameraCollection Cameras
		{
            get
            {
                return m_cameras;
            }
			set 
			{
                // Captured first because after CheckAndNotifyIfObjectChanged returns, m_cameras
                // already holds the new list.
                var oldCameras = m_cameras;
                // The old list is unhooked and the new list hooked only when the reference actually
                // changed, so changes to the new list keep marking the page dirty.
                if (CheckAndNotifyIfObjectChanged(ref m_cameras, value, "Cameras"))
                {
                    oldCameras.ListChanged -= CamerasListChanged;
                    if (m_cameras != null)
                    {
                        m_cameras.ListChanged += CamerasListChanged;
                    }
                }
			}
		}

        /// <summary>
        /// Always true; the getter has no condition.
        /// </summary>
        public bool CanCreateCustomSchedule
        {
            get { return true; }
        }

        public bool CanAddRecipients
        {
            get
            {
                return m_canAddRecipients;
            }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_canAddRecipients, value, "CanAddRecipients");
            }
        }

        public int Frequency
        {
            get
            {
                return m_frequency;
            }
            set
            {
                if (CheckAndNotifyIfValueChanged(ref m_frequency, value, "Frequency"))
                {
                    IsDirty = true;
                }
            }
        }

        public int FrequencyMax
        {
            get
            {
                return m_frequencyMax;
            }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_frequencyMax, value, "FrequencyMax");
            }
        }

        public int FrequencyMin
        {
            get
            {
                return m_frequencyMin;
            }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_frequencyMin, value, "FrequencyMin");
            }
        }

        public int MotionFilter
        {
            get
            {
                return m_motionFilter;
            }
            set
            {
                if (CheckAndNotifyIfValueChanged(ref m_motionFilter, value, "MotionFilter"))
                {
                    IsDirty = true;
                }
            }
        }

        public int MotionFilterMax
        {
            get
            {
                return m_motionFilterMax;
            }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_motionFilterMax, value, "MotionFilterMax");
            }
        }

        public int MotionFilterMin
        {
            get
            {
                return m_motionFilterMin;
            }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_motionFilterMin, value, "MotionFilterMin");
            }
        }

        /// <summary>
        /// Starts all three model calls on delegate BeginInvoke and then waits on each in turn, so
        /// the total wait is about the slowest call rather than their sum. Each delegate is passed
        /// as its own async state.
        /// </summary>
        private AlertSettingsInfo LoadOnlineData()
        {
            // Make these calls asynchronously
            var getSchedules = new Func<ScheduleCollection>(
                () =>
                {
                    return G.ScheduleDomainModel.GetSchedules();
                });

            var getSiteStatus = new Func<SiteStatus>(
                () =>
                {
                    return G.SiteDomainModel.GetSiteStatus();
                });

            var getAlertState = new Func<IAlertSiteState>(
                () =>
                {
                    return G.AlertDomainModel.GetAlertState();
                });

            var schedulesAsyncResult = getSchedules.BeginInvoke(null, getSchedules);
            var siteAsyncResult = getSiteStatus.BeginInvoke(null, getSiteStatus);
            var alertAsyncResult = getAlertState.BeginInvoke(null, getAlertState);

            IAlertSiteState siteState = null;
            ScheduleCollection schedules = null;
            SiteStatus siteStatus = null;

            siteStatus =
                DelegateAsyncHelpers.OnEndFunction<SiteStatus>(siteAsyncResult, true);

            siteState =
                DelegateAsyncHelpers.OnEndFunction<IAlertSiteState>(alertAsyncResult, true);

            schedules =
                DelegateAsyncHelpers.OnEndFunction<ScheduleCollection>(schedulesAsyncResult, true);

            // The AlertSettingsInfo constructor reads siteState.Cameras and Recipients, so a null
            // site state throws there.
            return new AlertSettingsInfo(siteState, schedules, siteStatus);
        }
    }

    /// <summary>
    /// Immutable snapshot of one load: the raw alert site state, schedules and site status, plus
    /// camera and recipient lists derived from them in the constructor. Its static checks are also
    /// used by UpdateCameras, so both paths judge online and editable status the same way.
    /// </summary>
    public sealed class AlertSettingsInfo
    {
        private readonly IAlertSiteState m_siteState;
        private readonly ScheduleCollection m_schedules;
        private readonly SiteStatus m_siteStatus;
        private readonly List<OnlineSiteCamera> m_siteCameras;
        private readonly List<RecipientInfo> m_recipients;

        public AlertSettingsInfo(IAlertSiteState siteState, ScheduleCollection schedules, SiteStatus siteStatus)
        {
            m_siteState = siteState;
            m_schedules = schedules;
            m_siteStatus = siteStatus;

            // Cameras are ordered by Number then Name, the same order UpdateCameras uses, so
            // merged and updated lists line up.
            m_siteCameras = new List<OnlineSiteCamera>(siteState.Cameras.Count);
            foreach
                (
                var camera in
                    siteState.Cameras.OrderBy(camera => camera.Number).
                                      ThenBy(camera => camera.Name)
                )
            {
                // The Guid constructor throws FormatException on a malformed schedule id, which
                // fails the whole load.
                var scheduleId = new Guid(camera.ScheduleID);

                m_siteCameras.Add(new OnlineSiteCamera(
                    camera.Name,
                    camera.MacAddress,
                    camera.IsEnabled,
                    IsCameraOnline(camera.MacAddress, siteStatus),
                    scheduleId,
                    IsScheduleEditable(scheduleId, schedules),
                    schedules));
            }

            m_recipients = new List<RecipientInfo>(siteState.Recipients.Count);
            foreach (var r in siteState.Recipients)
            {
                // The recipient's AttachmentType becomes the RecipientInfo's third value, which
                // SaveToModel sends back as MessageType.
                m_recipients.Add(new RecipientInfo(r.Name, r.EmailAddress, r.AttachmentType));
            }
        }

        /// <summary>
        /// False when the id is not in the collection, so an unknown or deleted schedule counts as
        /// not editable.
        /// </summary>
        public static bool IsScheduleEditable(Guid scheduleId, ScheduleCollection schedules)
        {
            var foundScheduleInfo = schedules.GetScheduleInfoById(scheduleId);
            return (foundScheduleInfo != null && foundScheduleInfo.IsEditable);
        }

        /// <summary>
        /// False when the site status does not list the MAC address, so unknown cameras count as
        /// offline.
        /// </summary>
        public static bool IsCameraOnline(string cameraMacAddress, SiteStatus siteStatus)
        {
            var foundSiteCamera = siteStatus.FindCameraByMac(cameraMacAddress);
            return (foundSiteCamera != null && foundSiteCamera.IsOnline);
        }

        public IAlertSiteState AlertSiteState
        {
            get { return m_siteState; }
        }

        public ScheduleCollection UserSchedules
        {
            get { return m_schedules; }
        }

        public SiteStatus SiteStatus
        {
            get { return m_siteStatus; }
        }

        public List<OnlineSiteCamera> OnlineSiteCameras
        {
            get { return m_siteCameras; }
        }

        public List<RecipientInfo> Recipients
        {
            get { return m_recipients; }
        }

        /// <summary>
        /// Empties only the derived camera and recipient lists; the site state, schedules and site
        /// status remain readable.
        /// </summary>
        public void ClearCache()
        {
            m_siteCameras.Clear();
            m_recipients.Clear();
        }
    }
}
