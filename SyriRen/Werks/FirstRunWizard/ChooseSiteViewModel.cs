/*
 * Runs a first-run wizard page where the user either picks one of their existing remote sites or
 * chooses to create a new one. Initialize subscribes to the site manager's RefreshedSites event
 * and to the bound site list. Refresh (also reached through Run) moves to the UI thread, shows the
 * cached sites, sets Status and IsBusy, then asks the site manager for a fresh list without
 * waiting for it. The RefreshedSites handler merges SiteInfo wrappers into ExistingSites, picks a
 * default site and finishes Status, whose setter reruns Validate. SelectExistingSite writes the
 * chosen site back to the site manager, and Terminate, which Dispose also calls, removes the event
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using System.Threading.Tasks;
using SyriRen.Logging;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Site;
using ISite = SyriRen.Werks.Site.ISite;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Properties;
using System.Windows.Forms;

namespace SyriRen.Werks.FirstRunWizard
{
    public class ChooseSiteViewModel : ObservableObjectErrorInfo, IChooseSite, ITaskRunner
    {
        #region member variables
        /// <summary>
        /// Used here only to get onto the UI thread, through InvokeRequired, Invoke and
        /// BeginInvoke.
        /// </summary>
        private readonly IModalMessagesManager      m_view;
        private readonly IRemoteViewingManager      m_onlineManager;
        private readonly ILog                       m_log;

        /// <summary>
        /// Set only by the SelectedSiteIndex setter when it gets a non-negative index; IsValid
        /// requires it to be non-null.
        /// </summary>
        private SiteInfo                            m_selectedSite;

        /// <summary>
        /// The shown code never replaces this list; refreshes merge into the same instance, so
        /// bound controls and the ListChanged handler stay attached.
        /// </summary>
        private BindingList<SiteInfo>               m_existingSites;

        /// <summary>
        /// A snapshot taken from the site manager once, in the constructor; the public setter
        /// changes only this field and never writes back.
        /// </summary>
        protected bool                              m_automaticallySelectLastActiveSite;

        /// <summary>
        /// Feeds IsValid and HasErrors, and every write through the Status setter runs Validate.
        /// </summary>
        private       System.Threading.Tasks.TaskStatus                   m_status;
        /// <summary>
        /// -1 means that nothing is selected; SitesInfoAvailable reports whether this is
        /// non-negative.
        /// </summary>
        private       int                          m_selectedSiteIndex;
        private       string                       m_selectedSiteCameras;
        private       bool                         m_isBusy;
        private       bool                         m_chooseUseExistingSiteOption;
        private       bool                         m_chooseCreateNewSiteOption;
        private       string                       m_errorMessage;

        #endregion

        #region Construction/Initialization

        /// <summary>
        /// Primary constructor
        /// </summary>
        public ChooseSiteViewModel(IModalMessagesManager view, IRemoteViewingManager onlineManager = null, ILog log = null)
        {
            m_view = view;
            // If a dependency is omitted, the shared instance from G is used instead.
            m_onlineManager = onlineManager ?? G.RemoteViewing;
            m_log = log ?? G.WerksEventLog;
            m_existingSites = new BindingList<SiteInfo>();

            m_status = System.Threading.Tasks.TaskStatus.WaitingToRun;

            m_selectedSiteIndex = -1;
            m_selectedSite = null;

            m_automaticallySelectLastActiveSite = m_onlineManager.SiteManager.AutomaticallySelectLastActiveSite;
        }


        public void Initialize()
        {
            // Each call adds another handler, so calls to Initialize should be paired with
            // Terminate.
            m_onlineManager.SiteManager.RefreshedSites += SiteManager_RefreshedSites;

            m_existingSites.ListChanged += m_existingSites_ListChanged;

            // These go through the setters so that bound controls are notified and start out
            // empty.
            ErrorMessage = string.Empty;
            SelectedSiteCameras = string.Empty;
        }

        /// <summary>
        /// Called when we should no longer be pulling information
        /// from the server.
        /// </summary>
        public void Terminate()
        {
            m_onlineManager.SiteManager.RefreshedSites -= SiteManager_RefreshedSites;

            // stop updating the existing site information
            m_existingSites.ListChanged -= m_existingSites_ListChanged;

            // Puts busy and status back to the values the constructor sets, so the next Refresh
            // starts from a known state.
            IsBusy = false;
            Status = System.Threading.Tasks.TaskStatus.WaitingToRun;
        }

        /// <summary>
        /// Get the lists refreshed (usually called when we are transitioning
        /// to the current page).
        /// </summary>
        public void Refresh()
        {
            // After disposal the event handlers are gone, so there is nothing to update.
            if (IsDisposed)
            {
                return;
            }

            // Runs again synchronously on the UI thread, because changes to the BindingList raise
            // events that reach bound WinForms controls.
            if (m_view.InvokeRequired)
            {
                m_view.Invoke(new Action(Refresh), null);
                return;
            }

            // fromRequest is false, so this only copies the site manager's cached sites and leaves
            // IsBusy and Status alone.
            RefreshSitesFromSiteManager(false, true, null);

            // If sites are cached, the page can be used at once, because RanToCompletion lets
            // IsValid pass while the background refresh runs. If none are cached, Running together
            // with IsBusy shows progress until RefreshedSites arrives.
            if (m_existingSites.Count < 1)
            {
                IsBusy = true;
                Status = System.Threading.Tasks.TaskStatus.Running;
            }
            else
            {
                Status = System.Threading.Tasks.TaskStatus.RanToCompletion;
            }

            // The result comes back through the RefreshedSites event, which
            // SiteManager_RefreshedSites handles.
            m_onlineManager.SiteManager.RefreshSiteListAsync();
        }

        /// <summary>
        ///  If site selection process is valid, will select the chosen site on the remote viewing manager/site manager.
        /// </summary>
        public bool SelectExistingSite()
        {
            // Returns false without touching the site manager when validation fails.
            if (!IsValid)
            {
                return false;
            }

            bool ret = true;

            try
            {
                // If no site has this ID, nothing changes and the method still returns true.
                ISite site = m_onlineManager.SiteManager.FindSiteById(m_selectedSite.SiteId);
                if (site != null)
                {
                    m_onlineManager.SiteManager.ActiveSite = site;
                    // After an explicit choice, auto-selection is turned off on the site manager;
                    // the local m_automaticallySelectLastActiveSite is not updated.
                    m_onlineManager.SiteManager.AutomaticallySelectLastActiveSite = false;
                }
            }
            catch (Exception ex)
            {
                // A non-empty ErrorMessage also makes IsValid false until it is cleared, for
                // example by the next Status change.
                ret = false;
                ErrorMessage = Resources.Site_Error_Save;
                FormatInvariantLogger.WriteUnexpectedError(m_log, MethodInfo.GetCurrentMethod(), ex);
            }

            return ret;
        }
        #endregion

        public void Run(ITaskStatus taskStatus)
        {
            // The taskStatus argument is not used; running the task just refreshes the page.
            Refresh();
        }

        #region Properties and events

        public System.Threading.Tasks.TaskStatus Status
        {
            get { return m_status; }
            // Validate clears ErrorMessage first, so any status change wipes an error set
            // elsewhere, such as the save error from SelectExistingSite.
            private set 
            { 
                m_status = value; 
                Validate();
            }
        }

        /// <summary>
        /// Raised after each handled RefreshedSites event, once the local list is updated, and
        /// passes on the site manager's own event arguments.
        /// </summary>
        public event EventHandler<RefreshSitesEventArgs> RefreshComplete;

        /// <summary>
        /// Returns true only if the internet is reachable, the manager is enabled, the last
        /// response was not an authentication failure, and the login status is Connected or Online.
        /// Each failed check sets its own ErrorMessage, and the first one that fails wins.
        /// </summary>
        private bool CheckConnection()
        {
            bool ret = m_onlineManager.CheckInternet() && m_onlineManager.Enabled;
            if (!ret)
            {
                ErrorMessage = FirstRunWizardResources.FRW_InternetProblem_Msg;
            }
            else if (m_onlineManager.LastResponseType == Syriren.Core.Types.RemoteViewing.ResponseType.AuthenticationFailure)
            {
                ErrorMessage = Resources.AccountCredentialsChanged;
                ret = false;
            }
            else if (m_onlineManager.LoginStatus != SyriRen.Werks.XMPP.LoginStatus.Connected && m_onlineManager.LoginStatus != SyriRen.Werks.XMPP.LoginStatus.Online)
            {
                ErrorMessage = FirstRunWizardResources.FRW_UnableToContactServer_Title;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// fromRequest is true only for the RefreshedSites path; sitesChanged decides whether the
        /// list is rebuilt; error comes from the event.
        /// </summary>
        private void RefreshSitesFromSiteManager(bool fromRequest, bool sitesChanged, Exception error)
        {
            // If we have no sites, we should assume we are offline and give the option to create a new one
            if (fromRequest)
            {
                IsBusy = false;

                // Only an empty list combined with an error ends the refresh as Faulted. If sites
                // are already shown, the error is ignored and the older list stays.
                if (m_existingSites.Count < 1)
                {
                    if (error != null)
                    {
                        // Setting Faulted runs Validate, which sets either a connection message or
                        // Site_Error_Load before the create-new option is forced.
                        Status = System.Threading.Tasks.TaskStatus.Faulted;
                        ChooseCreateNewSiteOption = true;
                        Trace.WriteLine("Unable to get site list!");
                        return;
                    }
                }
            }

            // Update the existing sites from the latest info we have from the remote site
            if (sitesChanged)
            {
                // Clearing the selection first means the index later set by SelectDefaultSite
                // differs from the current one, so the setter's notifications and camera text
                // refresh always run.
                SelectedSiteIndex = -1;

                IList<ISite> sites = m_onlineManager.SiteManager.Sites;

                if (sites == null || sites.Count < 1)
                {
                    m_existingSites.Clear();
                    if (fromRequest)
                    {
                        // Setting the index to -1 refreshes the camera text only if the index
                        // actually changed. This call covers an index that was already -1, so the
                        // no-sites text appears.
                        RefreshSelectedSiteCameras();
                    }
                    // Through the paired setters, this also clears ChooseUseExistingSiteOption.
                    ChooseCreateNewSiteOption = true;
                }
                else
                {
                    var remoteSiteList = new List<SiteInfo>(sites.Count);
                    foreach (ISite site in sites)
                    {
                        remoteSiteList.Add(new SiteInfo(site));
                    }

                    // Merging into the bound list, instead of assigning a new one, keeps
                    // ListChanged firing, and that updates HasAtLeastOneExistingSite.
                    m_existingSites.MergeWith(remoteSiteList, true);

                    SelectDefaultSite();

                    ChooseUseExistingSiteOption = true;
                }
            }

            if (fromRequest)
            {
                // RanToCompletion passes through Validate without checks, so any leftover
                // ErrorMessage is cleared.
                Status = System.Threading.Tasks.TaskStatus.RanToCompletion;
            }
        }

        private void SelectDefaultSite()
        {
            if (m_existingSites.Count > 0)
            {
                var active = m_onlineManager.SiteManager.ActiveSite;
                string lastActive = m_onlineManager.SiteManager.LastActiveSiteId;
                // new Guid throws FormatException if the stored ID is not empty but is not a valid
                // GUID string.
                var lastId = string.IsNullOrEmpty(lastActive) ? Guid.Empty : new Guid(lastActive);

                SiteInfo pickSite = null;

                // First we attempt to choose the active site
                // next we choose the last active site
                // finally we choose the first site that has cameras attached otherwise index zero
                foreach (SiteInfo site in m_existingSites)
                {
                    // The rule is chosen by which data exists, not by which site matches. If an
                    // active site is set but is not in the list, neither the last-active ID nor
                    // the camera rule is tried, pickSite stays null and index 0 is selected.
                    if (active != null)
                    {
                        if (active.SiteId == site.SiteId)
                        {
                            pickSite = site;
                        }
                    }
                    else if (lastId != Guid.Empty)
                    {
                        if (lastId == site.SiteId)
                        {
                            pickSite = site;
                        }
                    }
                    else if (pickSite == null && site.Cameras.Count > 0)
                    {
                        // choose the first site in the list that has a camera
                        pickSite = site;
                    }
                }

                // Example: sites A with 0 cameras and B with 2, no active site and no last ID
                // gives B at index 1; if no site has a camera, index 0 is used.
                SelectedSiteIndex = pickSite == null ? 0 : m_existingSites.IndexOf(pickSite);
            }
        }

        private void SiteManager_RefreshedSites(object sender, RefreshSitesEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            if (m_view.InvokeRequired)
            {
                // BeginInvoke only queues the call on the UI thread, unlike the Invoke in Refresh,
                // so the thread that raised the event is not blocked.
                m_view.BeginInvoke(new Action<object, RefreshSitesEventArgs>(SiteManager_RefreshedSites), new object[] { sender, e });
                return;
            }

            // Camera changes also trigger a rebuild, because camera counts appear in DisplaySite
            // and in the camera text.
            RefreshSitesFromSiteManager(true, e.SiteAddedRemovedOrChanged || e.CameraAddedRemovedOrChanged, e.Error);

            if (RefreshComplete != null)
            {
                RefreshComplete(this, e);
            }
        }

        /// <summary>
        /// Listens to when groups are added or removed from the list
        /// of all groups.
        /// </summary>
        /// <remarks>
        /// This may not be good enough to listen for property changes
        /// from within the children, could be a problem later!
        /// </remarks>
        void m_existingSites_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only events that ControlHelpers classes as default list changes raise the
            // notification; all others are ignored.
            if (ControlHelpers.IsDefaultListChangedEvent(e))
            {
                RaisePropertyChangedEvent(PropName.ChooseSite.HasAtLeastOneExistingSite);
            }
        }

        /// <summary>
        /// The list of existing sites.
        /// </summary>
        public BindingList<SiteInfo> ExistingSites
        {
            get { return m_existingSites; }
            private set { CheckAndNotifyIfObjectChanged(ref m_existingSites, value, PropName.ChooseSite.ExistingSites); }
        }

        public bool HasAtLeastOneExistingSite
        {
            get { return m_existingSites != null && m_existingSites.Count > 0; }
        }

        public bool ChooseCreateNewSiteOption
        {
            get { return m_chooseCreateNewSiteOption; }
            set
            {
                // The two options are kept opposite. Each setter flips the other only on a real
                // change, so the recursion stops after one step: setting create to true sets use
                // to false, and that sets create to true again, which is no change.
                if (CheckAndNotifyIfValueChanged(ref m_chooseCreateNewSiteOption, value, PropName.ChooseSite.ChooseCreateNewSiteOption))
                {
                    ChooseUseExistingSiteOption = !value;
                    // HasErrors depends on IsValid, which reads the create-new flag.
                    RaisePropertyChangedEvent(PropName.ChooseSite.HasErrors);
                }
            }
        }

        public bool ChooseUseExistingSiteOption
        {
            get { return m_chooseUseExistingSiteOption; }
            set
            {
                if (CheckAndNotifyIfValueChanged(ref m_chooseUseExistingSiteOption, value, PropName.ChooseSite.ChooseUseExistingSiteOption))
                {
                    ChooseCreateNewSiteOption = !value;
                    RaisePropertyChangedEvent(PropName.ChooseSite.HasErrors);
                }
            }
        }

        public bool SitesInfoAvailable
        {
            // True whenever an index is set, even if that site has no cameras.
            get { return m_selectedSiteIndex >= 0; }
        }

        public int SelectedSiteIndex
        {
            get { return m_selectedSiteIndex; }
            set
            {
                if (m_selectedSiteIndex != value)
                {
                    m_selectedSiteIndex = value;
                    if (m_selectedSiteIndex >= 0)
                    {
                        // The index must be less than ExistingSites.Count or the indexer throws;
                        // the callers shown pass -1, 0 or an index found in the list.
                        SiteInfo si = m_existingSites[m_selectedSiteIndex];
                        si.Selected = true;
                        m_selectedSite = si;
                    }
                    RaisePropertyChangedEvent(PropName.ChooseSite.SelectedSiteIndex);
                    RaisePropertyChangedEvent(PropName.ChooseSite.SitesInfoAvailable);
                    RefreshSelectedSiteCameras();
                }
            }
        }

        public string SelectedSiteCameras
        {
            get { return m_selectedSiteCameras; }
            private set { CheckAndNotifyIfValueChanged(ref m_selectedSiteCameras, value, PropName.ChooseSite.SelectedSiteCameras); }
        }

        private void RefreshSelectedSiteCameras()
        {
            if (m_existingSites.Count > 0)
            {
                ISiteCameraCollection siteCameras = null;

                // If sites exist but none is selected, siteCameras stays null and the text becomes
                // the no-cameras message.
                if (0 <= m_selectedSiteIndex && m_selectedSiteIndex < m_existingSites.Count)
                {
                    siteCameras = m_existingSites[m_selectedSiteIndex].Cameras;
                }

                SelectedSiteCameras = SiteInfo.GetSiteCamerasAsText(siteCameras);
            }
            else
            {
                SelectedSiteCameras = FirstRunWizardResources.FRW_Site_NoSites;
            }
        }

        public bool IsBusy
        {
            get { return m_isBusy; }
            set { CheckAndNotifyIfValueChanged(ref m_isBusy, value, PropName.TaskRunner.IsBusy); }
        }

        /// <summary>
        /// Indicates whether the data entered by the user is sufficient/correct
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Choosing to create a new site is always valid. Using an existing site needs a
                // finished load, a stored selected site and no error text.
                return m_chooseCreateNewSiteOption ||
                        (Status == System.Threading.Tasks.TaskStatus.RanToCompletion &&
                         m_selectedSite != null &&
                         string.IsNullOrWhiteSpace(m_errorMessage));
            }
        }

        public bool HasErrors
        {
            get
            {
                // An invalid state counts as an error only once loading has ended. For example,
                // Running with no selection gives IsValid false but HasErrors false, so no error
                // shows while busy.
                return !IsValid &&
                       (Status == System.Threading.Tasks.TaskStatus.RanToCompletion ||
                        Status == System.Threading.Tasks.TaskStatus.Canceled ||
                        Status == System.Threading.Tasks.TaskStatus.Faulted);
            }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            // Notifies IsValid and HasErrors together with the message, because both are computed
            // from it.
            set { CheckAndNotifyIfValueChanged(ref m_errorMessage, value, PropName.Validator.ErrorMessage, PropName.Validator.IsValid, PropName.ChooseSite.HasErrors); }
        }

        public bool AutomaticallySelectLastActiveSite
        {
            get { return m_automaticallySelectLastActiveSite; }
            set { CheckAndNotifyIfValueChanged(ref m_automaticallySelectLastActiveSite, value, PropName.ChooseSite.AutomaticallySelectLastActiveSite); }
        }
        #endregion

        #region Validation

        public void Validate()
        {
            // Clearing first means every status other than Canceled or Faulted ends with no error.
            ErrorMessage = string.Empty;

            switch (Status)
            {
                case System.Threading.Tasks.TaskStatus.Created:
                case System.Threading.Tasks.TaskStatus.WaitingForActivation:
                case System.Threading.Tasks.TaskStatus.WaitingToRun:
                case System.Threading.Tasks.TaskStatus.Running:
                case System.Threading.Tasks.TaskStatus.WaitingForChildrenToComplete:
                case System.Threading.Tasks.TaskStatus.RanToCompletion:
                    break;
                case System.Threading.Tasks.TaskStatus.Canceled:
                case System.Threading.Tasks.TaskStatus.Faulted:
                    // Have no prior knowledge about connection to server, check once they have finished updating
                    if (CheckConnection())
                    {
                        ErrorMessage = Resources.Site_Error_Load;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Releases managed/unmanaged resources used by the object that we aren't otherwise responsible for disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handler from the site manager's event, so the site manager no longer
                // calls into this object.
                Terminate();
            }

            base.Dispose(disposing);
        }
        #endregion

    }

    /// <summary>
    /// Wraps one ISite for display in the list, passing the site's ID string to ItemViewModelBase.
    /// </summary>
    public class SiteInfo : ItemViewModelBase
    {
        private ISite m_site;
        private bool m_selected;

        public SiteInfo(ISite site)
            : base(site.SiteIdString)
        {
            m_site = site;
        }

        #region Propertes

        public virtual Guid SiteId
        {
            get { return m_site.SiteId; }
        }

        public virtual string Name
        {
            get { return m_site.SiteName; }
        }

        public virtual ISiteCameraCollection Cameras
        {
            get { return m_site.SiteCameras; }
        }

        public bool Selected
        {
            get { return m_selected; }
            set { CheckAndNotifyIfValueChanged(ref m_selected, value, "Selected"); }
        }

        public virtual string DisplaySite
        {
            get
            {
                // A null camera collection counts as zero, and the singular format is used only
                // when there is exactly one camera.
                int cameras = m_site.SiteCameras == null ? 0 : m_site.SiteCameras.Count;
                return string.Format(FirstRunWizardResources.Culture,
                    cameras == 1 ? FirstRunWizardResources.FRW_Site_DisplayListItemFormatOne : FirstRunWizardResources.FRW_Site_DisplayListItemFormat,
                    m_site.SiteName, cameras);
            }
        }

        public virtual string DisplaySiteCameras
        {
            get { return GetSiteCamerasAsText(m_site.SiteCameras).ToString(FirstRunWizardResources.Culture); }
        }

        /// <summary>
        /// Example: cameras "Door" and "Yard" give the prefix followed by "Door, Yard"; null or
        /// empty gives the no-cameras text.
        /// </summary>
        public static string GetSiteCamerasAsText(ISiteCameraCollection cameras)
        {
            var sb = new StringBuilder(200);

            int camCnt = cameras == null ? 0 : cameras.Count;

            if (camCnt == 0)
            {
                sb.Append(FirstRunWizardResources.FRW_Site_NoCameras);

                return sb.ToString();
            }

            sb.Append(FirstRunWizardResources.FRW_Site_CamerasNamesPrefix);

            foreach (SiteCamera cam in cameras)
            {
                sb.Append(cam.Name);
                // camCnt counts down as a "remaining" value. With 2 cameras, after Door the test
                // 1<2 adds ", " and leaves 1; after Yard the test 1<1 adds nothing.
                if (1 < camCnt--)
                {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copy attributes of the specified member into this member.
        /// </summary>
        /// <remarks>
        /// Do not use this method for comparing members, use 'Equals'
        /// that is overridden.
        /// </remarks>
        public override void Refresh(IItemViewModel other, bool fullRefresh = false)
        {
            // Throws InvalidCastException if other is not a SiteInfo.
            var otherSiteInfo = (SiteInfo)other;

            base.Refresh(other, fullRefresh);

            // Swaps in the other wrapper's ISite and raises only "Name" when the reference
            // differs; Cameras and DisplaySite get no notification of their own.
            CheckAndNotifyIfObjectChanged(ref m_site, otherSiteInfo.m_site, "Name");
            Selected = otherSiteInfo.Selected;
        }

        /// <summary>
        /// Copies this object
        /// </summary>
        /// <returns></returns>
        public override IItemViewModel Clone()
        {
            // Built around the same ISite, then fullRefresh copies the base state and Selected
            // from this instance.
            var si = new SiteInfo(m_site);

            si.Refresh(this, true);

            return si;
        }
        #endregion
    }

    /// <summary>
    /// A common Site Info event argument, one that 'is on the way out', don't create any more
    /// of these after this change to base of `ItemViewModel`...
    /// </summary>
    public class SiteInfoEventArgs : EventArgs
    {
        private SiteInfo m_itemInfo;

        public SiteInfoEventArgs(SiteInfo itemInfo)
        {
            m_itemInfo = itemInfo;
        }

        /// <summary>
        /// The Site Information object.
        /// </summary>
        public SiteInfo ItemInfo
        {
            get { return m_itemInfo; }
        }
    }
}
