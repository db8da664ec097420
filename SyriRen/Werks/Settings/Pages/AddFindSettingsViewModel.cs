/*
 * Backs a settings page that edits the site name and enables the find-cameras and choose-site
 * actions. The constructor subscribes to active-site changes, choose-site test completion and
 * first-run wizard activity, and Dispose removes those handlers. LoadFromModel picks the name
 * according to no-online-account mode, LoadFromModelCompleted copies it into SiteName, and
 * SaveToModel writes the trimmed name back the same way before saving the main form state. The
 * handlers recompute whether each action is ready and update the two observable flags.
 */
namespace SyriRen.Werks.Settings.Pages
{
    using SyriRen.Werks.FirstRunWizard;
    using SyriRen.Werks.RemoteViewing;
    using SyriRen.Werks.Site;
    using SyriRen.Werks.Utilities;

    using System;
    using SyriRen.Werks.Settings;
    using SyriRen.Werks.Settings.ViewModels;

    internal class AddFindSettingsViewModel : SettingsViewModel
    {
        /// <summary>
        /// The site name.
        /// </summary>
        string m_siteName;

        /// <summary>
        /// Taken from the remote viewing manager. It supplies both the active site and the last
        /// active site name used in no-online-account mode.
        /// </summary>
        ISiteManager m_siteManager;

        Werks.CBackgroundErrorChecker.CTestState m_chooseSiteTest;
        IRemoteViewingManager m_onlineManager;
        IMainForm m_mainForm;

        public AddFindSettingsViewModel()
        {
            m_chooseSiteTest = G.BkgdErrorChecker.Test_ChooseSite;
            m_mainForm = G.MainForm;
            m_onlineManager = G.RemoteViewing;
            m_siteManager = m_onlineManager.SiteManager;
            m_siteManager.ActiveSiteChanged += SiteManager_ActiveSiteChanged;
            m_chooseSiteTest.TestCompletedChanged += OnChooseSiteTestOrFRWCompleted;
            m_mainForm.FirstRunWizardActiveChanged += OnChooseSiteTestOrFRWCompleted;

            bool canFindCameras = FindCamerasWizardForm.ReadyToShow(true);
            // Choosing a site also needs a nonblank user name from the online manager, so it stays
            // disabled while the name is blank even if the dialog is ready.
            bool canChooseSite = ChooseSiteDialog.ReadyToShow(true) && !string.IsNullOrWhiteSpace(m_onlineManager.UserName);

            FindCamerasEnabled = new ObservableValueProperty<bool>() { Value = canFindCameras };
            ChooseSiteEnabled = new ObservableValueProperty<bool>() { Value = canChooseSite };
        }

        public ObservableValueProperty<bool> FindCamerasEnabled { get; private set; }
        public ObservableValueProperty<bool> ChooseSiteEnabled { get; private set; }

        protected override void Dispose(bool disposing)
        {
            m_siteManager.ActiveSiteChanged -= SiteManager_ActiveSiteChanged;
            m_chooseSiteTest.TestCompletedChanged -= OnChooseSiteTestOrFRWCompleted;
            m_mainForm.FirstRunWizardActiveChanged -= OnChooseSiteTestOrFRWCompleted;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads the state from model.
        /// </summary>
        /// <returns></returns>
        protected override object LoadFromModel()
        {
            // In no-online-account mode the name comes from the stored last active site name
            // rather than from the active site.
            if (m_onlineManager.NoOnlineAccountMode)
            {
                return m_siteManager.LastActiveSiteName;
            }
            else
            {
                var site = m_siteManager.ActiveSite;
                if (site != null)
                {
                    return site.SiteName;
                }

                // With no active site the page shows an empty name rather than null.
                return string.Empty;
            }
        }

        protected override void LoadFromModelCompleted(object operationState)
        {
            var settings = operationState as SettingsLoadedEventArgs;
            // The name returned by LoadFromModel arrives here in Info.
            SiteName = settings.Info as string;
            base.LoadFromModelCompleted(operationState);
        }

        protected override void SaveToModel()
        {

            if (m_onlineManager.NoOnlineAccountMode)
            {
                // Trimming keeps surrounding whitespace out of the stored name.
                m_siteManager.LastActiveSiteName = (SiteName.Trim());

            }
            else
            {
                var site = m_siteManager.ActiveSite;
                if (site != null)
                {
                  site.SiteName = SiteName.Trim();
                }
            }

            // The main form state is saved in both modes, even when no active site was there to
            // update.
            m_mainForm.SaveState(); 
        }

        /// <summary>
        /// Gets or sets the name of the site.
        /// </summary>
        /// <value>The name of the site.</value>
        public string SiteName
        {
            get { return m_siteName; }
            set
            {
                // IsDirty is set only when the new value differs from the stored one, so assigning
                // the same name does not mark the page dirty.
                if (CheckAndNotifyIfValueChanged(ref m_siteName, value, "SiteName"))
                {
                    IsDirty = true;
                }
            }
        }

        void SiteManager_ActiveSiteChanged(object sender, SiteEventArgs e)
        {
            // Events with a null site are ignored, so the displayed name is not cleared.
            if (e.Site != null)
            {
                // BeginInvoke queues the update on the main form's thread. The site name is
                // captured now as the delegate argument, and the enable flags are then
                // re-evaluated.
                m_mainForm.BeginInvoke((Action<string>)((siteName) =>
                {
                    SiteName = siteName;
                    OnChooseSiteTestOrFRWCompleted(null, EventArgs.Empty);
                }), new object[] { e.Site.SiteName });
            }
        }


        internal void FindCameras()
        {
            if (FindCamerasWizardForm.ReadyToShow(true))
            {
                FindCamerasWizardForm.ShowModal(true);
            }
        }

        internal void ChangeSite()
        {
            if (ChooseSiteDialog.ReadyToShow(true))
            {
                ChooseSiteDialog.ShowModal(false, true);
            }
        }

        /// <summary>
        /// Each subscription is removed once its action becomes available: the first-run wizard
        /// handler once find-cameras is ready, and the test handler once choose-site is ready.
        /// Since they are added only in the constructor, later changes from those sources are no
        /// longer tracked. The active-site handler keeps calling this method.
        /// </summary>
        void OnChooseSiteTestOrFRWCompleted(object sender, EventArgs e)
        {
           bool canFindCameras = FindCamerasWizardForm.ReadyToShow(true);
           bool canChooseSite = ChooseSiteDialog.ReadyToShow(true) && !string.IsNullOrWhiteSpace(m_onlineManager.UserName);

           if (canFindCameras)
           {
               m_mainForm.FirstRunWizardActiveChanged -= OnChooseSiteTestOrFRWCompleted;
           }

           if (canChooseSite)
           {
               m_chooseSiteTest.TestCompletedChanged -= OnChooseSiteTestOrFRWCompleted;
           }

            // XOR is true only when the stored flag and the new result differ, as in false ^ true,
            // so Value is assigned only on a real change.
            if ((FindCamerasEnabled.Value ^ canFindCameras))
            {
                FindCamerasEnabled.Value = canFindCameras;
            }

            if ((ChooseSiteEnabled.Value ^ canChooseSite))
            {
                ChooseSiteEnabled.Value = canChooseSite; 

            }
        }
    }
}
