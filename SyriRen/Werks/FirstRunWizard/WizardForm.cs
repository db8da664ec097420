/*
 * Runs a multi-page setup dialog in one of three modes: first run, create account or create site.
 * Each static ShowModal entry point can take a per-mode single-instance lock. It then builds the
 * form, shows it modally over the main window and sets the controller's active flag for as long as
 * the dialog is open. Construction has a fixed order. The designer builds the controls, each page
 * is tagged with its designer position, and the mode's index list re-sorts the pages and sets the
 * side bar's visibility. DataBind then ties controls to the presenter. Page tags are later
 * converted to and from Page values, so the tag numbering is shared state across the
 * page-navigation code.
 */
namespace SyriRen.Werks.FirstRunWizard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using Gui.Wizard;
    using SyriRen.Controls.PieChart;
    using SyriRen.Logging;
    using SyriRen.Werks.CommonTypes;
    using SyriRen.Werks.Controls;
    using SyriRen.Werks.Controls.Windowless;
    using SyriRen.Werks.Properties;
    using SyriRen.Werks.Utilities;

    /// <summary>
    /// Hosts all wizard modes in one form. The mode chooses page order and whether the side bar
    /// shows, and the form acts as the view for the camera search, camera names and disk quota
    /// pages.
    /// </summary>
    public class WizardForm : WizardBaseForm, IWizardView,ICameraSearchView, ICameraNamesView, IDiskQuotaView
	{
		/// <summary>
		/// Null until InitializeWindowlessControls runs. OnLayout checks for null, and DataBind's
		/// PropertyChanged handler copies ProgressPercent into this bar.
		/// </summary>
		private WindowlessProgressBar m_systemCheckProgress;
		/// <summary>
		/// Set the first time OnLayout shrinks the form. It keeps later layout passes from
		/// subtracting the side bar width again.
		/// </summary>
		private bool m_sideBarSpaceRemoved;

		#region Constructor & Factory
		/// <summary>
		/// The order of these steps matters. Page tags are numbered from the designer order before
		/// InitializePageTags sorts the pages, and the bindings in DataBind attach to controls that
		/// exist only after InitializeComponent.
		/// </summary>
		public WizardForm(WizardMode mode = WizardMode.FirstRunWizard)
            : base(mode)
		{
			// Every field used by the later steps is created here, so this call has to come first.
			InitializeComponent();

			// Share Objects    
			SetSharedObjects(m_wizard, m_numberOfCamerasFld,
					m_noCamerasLbl, m_cameraSearchControl, m_cameraNamesLst);

			// The progress host exists only after InitializeComponent. From this point the null
			// check in OnLayout lets the bar's bounds be set.
			InitializeWindowlessControls();
			
            // InitIndexes reads m_presenter.Mode inside this call, so the presenter must already
            // exist when the constructor body runs.
            InitializePageTags();

            // Adds the two PoE handlers that Dispose later removes through DisposeCustom.
            InitializePoE();

			// DataBind runs last because it binds to the form's controls, including the progress
			// bar created above.
			DataBind();

			// ENTER key activates the Next button of this wizard
			AcceptButton = m_wizard.btnNext;
		}

		/// <summary>
		/// Returns DialogResult.Ignore without showing anything when another first-run wizard
		/// already holds the guard. Passing false skips the guard, so a second copy can open.
		/// </summary>
		public static DialogResult ShowModalFirstRunWizard(IFRWStateController frwController, bool checkSingleInstance = true)
		{
            // Assigned only on the guarded path. The unguarded path returns directly.
            DialogResult result;
		    // The guard is disposed right after the dialog closes, which releases the lock for the
		    // next caller.
		    if (checkSingleInstance)
            {
                // TryLock always returns a hold. LockedByThis tells whether this call actually won
                // the lock.
                using (var hold = SingletonGuard<FirstRunWizardGuard>.TryLock())
                {
					// When another holder has the lock, no form is built and the controller's
					// flags are left unchanged.
					result = hold.LockedByThis ? ShowModalFirstRunWizardCore(frwController) : DialogResult.Ignore;
                }
            }
		    else
		    {
                // Without the guard, the completion-flag rule in ShowModalFirstRunWizardCore still
                // applies.
                return ShowModalFirstRunWizardCore(frwController);
		    }

            return result;
		}

        /// <summary>
        /// Same single-instance rule as the first-run wizard, but with its own guard. A
        /// create-account wizard can run while a first-run wizard is open.
        /// </summary>
        public static DialogResult ShowModalCreateAccountWizard(IFRWStateController frwController, bool checkSingleInstance = true)
        {
            DialogResult result;
            if (checkSingleInstance)
            {
                // The guard type argument selects which lock is taken, so CreateAccountWizardGuard
                // never collides with FirstRunWizardGuard.
                using (var hold = SingletonGuard<CreateAccountWizardGuard>.TryLock())
                {
                    // A cancelled or blocked create-account run leaves bFirstRunWizardComplete as
                    // it was.
                    result = hold.LockedByThis ? ShowModalCreateAccountWizardCore(frwController) : DialogResult.Ignore;
                }
            }
            else
            {
                return ShowModalCreateAccountWizardCore(frwController);
            }

            return result;
        }

        /// <summary>
        /// Same single-instance rule, with a guard kept apart from the other two wizards.
        /// </summary>
        public static DialogResult ShowModalCreateSiteWizard(IFRWStateController frwController, bool checkSingleInstance = true)
        {
            DialogResult result;
            if (checkSingleInstance)
            {
                // CreateSiteWizardGuard is a third, separate lock type.
                using (var hold = SingletonGuard<CreateSiteWizardGuard>.TryLock())
                {
                    // DialogResult.Ignore tells the caller that another create-site wizard held
                    // the lock.
                    result = hold.LockedByThis ? ShowModalCreateSiteWizardCore(frwController) : DialogResult.Ignore;
                }
            }
            else
            {
                return ShowModalCreateSiteWizardCore(frwController);
            }

            return result;
        }

        /// <summary>
        /// True only while another holder has the lock. The form's own locked call does not count.
        /// </summary>
        public static bool IsFirstRunWizardActive
        {
            get
            {
                // A caller that is itself inside a guarded ShowModal sees false here, because its
                // own lock is not "other".
                return SingletonGuard<FirstRunWizardGuard>.LockedByOther;
            }
        }

		public static bool IsCreateAccountWizardActive
		{
			get
			{
				// Same rule as IsFirstRunWizardActive, applied to the create-account lock.
				return SingletonGuard<CreateAccountWizardGuard>.LockedByOther;
			}
		}

        public static bool IsCreateSiteWizardActive
        {
            get
            {
                // Same rule, applied to the create-site lock.
                return SingletonGuard<CreateSiteWizardGuard>.LockedByOther;
            }
        }

	    /// <summary>
		/// Holds the interlock for the application instances
		/// </summary>
		public class FirstRunWizardGuard
		{	
		}
		#endregion Constructor & Factory

		#region Overrides

		/// <summary>
		/// Runs once, when the form is about to be shown for the first time.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// The base load logic runs before the error icon is replaced.
			base.OnLoad(e);

			//ErrorProvider doesn't paint a visible error icon when created programmatically.
			//The below is a workaround for this issue
			var icon = Icon.FromHandle(ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.WarningHS.png").GetHicon());
			// From now on, this icon is what appears beside fields such as m_siteNameFld when
			// CreateSite reports an error.
			m_createSiteErrorProvider.Icon = icon;
		}

	    private void InitializeWindowlessControls()
		{
			// The progress bar is windowless, so it lives in the host's collection rather than in
			// Controls. Its bounds are set in OnLayout.
			m_systemCheckProgressHost.WindowlessControls.Add(m_systemCheckProgress = new WindowlessProgressBar(m_systemCheckProgressHost));
			// Both tick images come from the localized resource set, so a locale can supply its
			// own artwork.
			var tickEmpty = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.ProgressTickLight_Empty.png");
			var tickFull = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.ProgressTickLight_Full.png");
			m_systemCheckProgress.ImageTick_Empty = tickEmpty;
			m_systemCheckProgress.ImageTick_Full = tickFull;
			m_systemCheckProgress.TickSpacing = 3;			
		}

        /// <summary>
        /// Tags are 1-based positions in the designer's Pages list, taken before any sort. A page
        /// therefore keeps the same tag in every mode, and PageTagToPage relies on that.
        /// </summary>
        private void InitializePageTags()
        {
            // Runs over the designer's Pages list, which holds 15 pages before any sort.
            for (var i = 0; i < m_wizard.Pages.Count; i++)
            {
                // For example, m_getStartedPage gets tag 1, m_plugInBridgePage gets 7,
                // m_createSitePage gets 10 and m_finishPage gets 15. These tags stay the same
                // after the sort.
                m_wizard.Pages[i].Tag = i + 1;
            }

            // The first-run order matches the designer order, so only the other modes need
            // re-sorting by Index.
            if (InitIndexes())
            {
                // The sort orders pages by the Index values that SetIndexes assigned. In
                // create-site mode, m_createSitePage has Index 0, so it becomes the first page.
                m_wizard.Pages.Sort();
            }
        }
		#endregion

		#region Databinding

		/// <summary>
		/// Bindings created with DataSourceUpdateMode.OnPropertyChanged write control changes back
		/// to the presenter as soon as the control property changes. Most of the others pass no
		/// mode and use the helper's default.
		/// </summary>
		private void DataBind()
		{
            // Wizard buttons
            ControlHelpers.CreateBinding(m_wizard, "NextEnabled", m_presenter, "CanMoveNext");
            // The Back button's enabled state follows the presenter's CanMoveBack.
            ControlHelpers.CreateBinding(m_wizard, "BackEnabled", m_presenter, "CanMoveBack");

			// Variables happen to use the same name as properties.
            ControlHelpers.CreateBinding(m_wizard, "UsingPoeVisible", m_presenter.UsingPoeVisible, m_presenter.UsingPoeVisible.Name);

			// Online account setup radio buttons
			ControlHelpers.CreateBinding(m_accountSetupCreateNewRadioBtn, "Checked", m_presenter.SetupNewAccountOption, m_presenter.SetupNewAccountOption.Name, DataSourceUpdateMode.OnPropertyChanged);
			// Each account option radio button is bound two-way to its own option object. Checking
			// one button unchecks its siblings in the same flow panel, so the presenter receives
			// both changes.
			ControlHelpers.CreateBinding(m_accountSetupUseCurrentRadioBtn, "Checked", m_presenter.SetupExistingAccountOption, m_presenter.SetupExistingAccountOption.Name, DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_accountSetupSkipRadioBtn, "Checked", m_presenter.SetupSkipAccountOption, m_presenter.SetupSkipAccountOption.Name, DataSourceUpdateMode.OnPropertyChanged);
			
			// Bind to 'Choose Site' parameters
			m_chooseSiteSitesComboList.DisplayMember = "DisplaySite";
			// DisplayMember is set before DataSource so the first fill already shows DisplaySite.
			// Setting DataSource makes the combo show ExistingSites in place of the two items the
			// designer added.
			m_chooseSiteSitesComboList.DataSource = m_presenter.ChooseSite.ExistingSites;

            // The combo stays disabled until the presenter reports that site information is
            // available.
            ControlHelpers.CreateBinding(m_chooseSiteSitesComboList, "Enabled", m_presenter.ChooseSite, "SitesInfoAvailable", DataSourceUpdateMode.OnPropertyChanged);
            // SelectedIndex is bound after DataSource is set, so the index refers to the
            // ExistingSites list.
            ControlHelpers.CreateBinding(m_chooseSiteSitesComboList, "SelectedIndex", m_presenter.ChooseSite, "SelectedSiteIndex", DataSourceUpdateMode.OnPropertyChanged);
			// The use-existing option can only be chosen when ExistingSites has at least one
			// entry.
			ControlHelpers.CreateBinding(m_chooseSiteUseExistingRadioBtn, "Enabled", m_presenter.ChooseSite, "HasAtLeastOneExistingSite", DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_chooseSiteUseExistingRadioBtn, "Checked", m_presenter.ChooseSite, "ChooseUseExistingSiteOption", DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_chooseSiteCreateNewRadioBtn, "Checked", m_presenter.ChooseSite, "ChooseCreateNewSiteOption", DataSourceUpdateMode.OnPropertyChanged);
            // The label text follows the camera list of whichever site SelectedSiteIndex points
            // at.
            ControlHelpers.CreateBinding(m_chooseSiteCameraNames, "Text", m_presenter.ChooseSite, "SelectedSiteCameras", DataSourceUpdateMode.OnPropertyChanged);

			// The error panel's visibility and the error label's text come from the same
			// ChooseSite object, so they change together.
			ControlHelpers.CreateBinding(m_chooseSiteErrorPnl, "Visible", m_presenter.ChooseSite, "HasErrors", DataSourceUpdateMode.OnPropertyChanged);
			ControlHelpers.CreateBinding(m_chooseSiteErrorLbl, "Text", m_presenter.ChooseSite, "ErrorMessage", DataSourceUpdateMode.OnPropertyChanged);

			// The busy panel appears while ChooseSite is working.
			ControlHelpers.CreateBinding(m_chooseSiteBusyPnl, "Visible", m_presenter.ChooseSite, "IsBusy", DataSourceUpdateMode.OnPropertyChanged);

			// Bind to 'WhereAmI' parameters
            ControlHelpers.CreateBinding(m_step1Lbl, "IsDone", m_presenter.WhereAmI, "Step1Done");
            // Each side bar step has two parts: a done mark bound to StepNDone and a description
            // whose color comes from StepNColor.
            ControlHelpers.CreateBinding(m_step1DescLbl, "ForeColor", m_presenter.WhereAmI, "Step1Color");
            ControlHelpers.CreateBinding(m_step2Lbl, "IsDone", m_presenter.WhereAmI, "Step2Done");
            ControlHelpers.CreateBinding(m_step2DescLbl, "ForeColor", m_presenter.WhereAmI, "Step2Color");
            ControlHelpers.CreateBinding(m_step3Lbl, "IsDone", m_presenter.WhereAmI, "Step3Done");
            ControlHelpers.CreateBinding(m_step3DescLbl, "ForeColor", m_presenter.WhereAmI, "Step3Color");

            // Bind to 'PlugInBridge' parameters
            ControlHelpers.CreateBinding(m_plugInBridgeInstructionsLbl, "Text", m_presenter, "BridgeInstructions");
            // The bridge picture and instructions are both presenter properties, so ToggleBridge
            // can change them without the form's involvement.
            ControlHelpers.CreateBinding(m_plugInBridgePic, "Image", m_presenter, "BridgeImage");

			// System Check page parameters
            ControlHelpers.CreateBinding(m_systemCheckProgressHost, "Visible", m_presenter.SystemCheck, "ShowProgress");
            // The Retry button shows only when the system check sets ShowRetry. Clicking it calls
            // RetrySystemCheck.
            ControlHelpers.CreateBinding(m_systemCheckRetryBtn, "Visible", m_presenter.SystemCheck, "ShowRetry");
            // The status text under the progress bar follows ProgressMessage.
            ControlHelpers.CreateBinding(m_systemCheckDescLbl, "Text", m_presenter.SystemCheck, "ProgressMessage");

			// The all-passed panel and the problem list are fed separately: the panel follows
			// AllPassed, and the list follows the Problems collection.
			ControlHelpers.CreateBinding(m_systemCheckAllPassPnl, "Visible", m_presenter.SystemCheck, "AllPassed");
			m_systemCheckProblemLst.DataSource = m_presenter.SystemCheck.Problems;
			// Each problem is drawn with a TaskProblemItemTemplate created by this factory.
			m_systemCheckProblemLst.ItemsFactory = new ItemViewFactory<TaskProblemItemTemplate>();
			// The windowless progress bar has no data binding, so ProgressPercent is copied by
			// hand on each change. Other property changes are ignored.
			m_presenter.SystemCheck.PropertyChanged += (s, e) =>
			                                           	{
			                                           		// The match is on the exact string, so renaming the
			                                           		// presenter property would stop progress updates
			                                           		// without any error.
			                                           		if (e.PropertyName == "ProgressPercent")
			                                           		{
			                                           			// The value is read back from the presenter rather
			                                           			// than from the event arguments.
			                                           			m_systemCheckProgress.Value = m_presenter.SystemCheck.ProgressPercent;
			                                           		}
			                                           	};

			// Create Site page
            ControlHelpers.CreateBinding(m_siteNameFld, "Text", m_presenter.CreateSite, "SiteName");
			// ErrorProvider reads per-field errors from the bound object when it implements
			// IDataErrorInfo. It then shows the icon next to controls bound to that object, such
			// as m_siteNameFld.
			m_createSiteErrorProvider.DataSource = m_presenter.CreateSite;
			// This panel shows the page-level error message, separate from the per-field icon.
			ControlHelpers.CreateBinding(m_createSiteErrorPnl, "Visible", m_presenter.CreateSite, "HasErrorMessage", DataSourceUpdateMode.OnPropertyChanged);
			ControlHelpers.CreateBinding(m_createSiteErrorLbl, "Text", m_presenter.CreateSite, "ErrorMessage", DataSourceUpdateMode.OnPropertyChanged);

			// The busy panel appears while CreateSite reports IsBusy.
			ControlHelpers.CreateBinding(m_createSiteBusyPnl, "Visible", m_presenter.CreateSite, "IsBusy", DataSourceUpdateMode.OnPropertyChanged);

			BindData();			


            // Disk Quota
            m_diskQuotaControl.DataSource = m_presenter.DiskQuota;

            //Login Control
            ControlHelpers.CreateBinding(m_loginControl, "InputDisabled", m_presenter.OnlineAccountExisting, "IsBusy");
            // The login inputs are disabled while the existing-account presenter is busy.
            m_loginControl.DataSource = m_presenter.OnlineAccountExisting.AsObject;

			//Create Account Control
			m_createAccountControl.SetDataSource(m_presenter.OnlineAccountNew.AsObject);
		}

        /// <summary>
        /// Sets the progress bar's size and, in the stand-alone modes, narrows the form once.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Base layout runs first, so m_systemCheckProgressHost.Width is already final when it
            // is read below.
            base.OnLayout(levent);

            // The check is needed because layout can run inside InitializeComponent, before
            // InitializeWindowlessControls creates the bar.
            if (m_systemCheckProgress != null)
            {
                // This must execute after the layout logic executes or else the animations doesn't start
                m_systemCheckProgress.Bounds = new Rectangle(0, 0, m_systemCheckProgressHost.Width, 25);
            }

			//center the form if the side bar is hidden; once, as the narrower form is laid out again
			if (m_presenter.Mode == WizardMode.CreateAccont || m_presenter.Mode == WizardMode.CreateSite)
			{
				// Suppose the form is 800 wide and the side bar 200. On the first pass the form
				// becomes 600 wide; later passes see the flag and leave the width alone.
				if (!sideBarPnl.Visible && !m_sideBarSpaceRemoved)
				{
					// The flag is set before Bounds changes, because changing Bounds triggers
					// another layout pass that re-enters this method.
					m_sideBarSpaceRemoved = true;
					// Left and Top stay the same, so the form loses width on its right edge.
					this.Bounds = new Rectangle(this.Left, this.Top, this.Width - sideBarPnl.Width, this.Height);
				}
			}
        }
      	#endregion

		#region Data Validation

        /// <summary>
        /// The presenter passes a Page value, which is mapped to the page control before its fields
        /// are validated.
        /// </summary>
        public override void Validate(Page page)
		{
            // Only the controls on the page for the given Page value are validated.
            ControlHelpers.ValidateControls(PageTagToPage(page));
		}

        void IDiskQuotaView.SetStorageGraphItems(params PieChartItem[] items)
        {
            // The disk quota control draws the pie slices passed in by the presenter.
            m_diskQuotaControl.SetStorageGraphItems(items);
        }

		#endregion

		#region Event Handlers

		private void m_systemCheckRetryBtn_Click(object sender, EventArgs e)
		{
			// Starts the system check again. Progress and results come back through the
			// SystemCheck bindings and the PropertyChanged handler.
			m_presenter.RetrySystemCheck();
		}

		/// <summary>
		/// The minimum of one camera is applied only when the page is reached going forward. The
		/// designer sets the maximum to 16 and the starting value to 1.
		/// </summary>
		private void m_createSitePage_ShowFromNext(object sender, EventArgs e)
		{
			// NumericUpDown raises Value when Minimum goes above it. A value of 0 therefore
			// becomes 1 here, while the maximum of 16 is left unchanged.
			m_numberOfCamerasFld.Minimum = 1;
		}

        // Invoked when a control is validated
        private void TextFieldValidated(object sender, EventArgs e)
        {
            // Runs after a text field such as m_siteNameFld loses focus and has passed validation.
            ControlHelpers.TextFieldValidated(sender, e);
        }

		private void m_helpBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The help link only forwards to the presenter.
			m_presenter.Help();
		}

		private void m_plugInBridgePic_Click(object sender, EventArgs e)
		{
			// The equality test needs exactly Ctrl+Shift. Adding Alt, or pressing only one of the
			// two keys, does nothing.
			if (ModifierKeys == (Keys.Shift | Keys.Control))
			{
				// Switches the bridge image and instructions through their bound presenter
				// properties.
				m_presenter.ToggleBridge();
			}
		}
        #endregion

        #region PoE

        /// <summary>
        /// The two handlers added here are removed in DisposeCustom. Keep the two lists matched.
        /// </summary>
        private void InitializePoE()
        {
            // btnUsingPoE belongs to the wizard control. Because the form did not create that
            // event source, the handler is removed explicitly in DisposeCustom.
            m_wizard.btnUsingPoE.Click += OnUsingPoE_Click;

			// Transition from 'Create Site' back to 'PoE Bridge' when PoE is used
	        m_createSitePage.CloseFromBack += OnCreateSitePage_CloseFromBack;
        }

        private void DisposeCustom()
        {
            // Runs from Dispose(true), which the using block in ShowModalWizardCore triggers when
            // the dialog closes.
            m_wizard.btnUsingPoE.Click -= OnUsingPoE_Click;
            m_createSitePage.CloseFromBack -= OnCreateSitePage_CloseFromBack;
        }

        /// <summary>
        /// With PoE active, Back from Create Site jumps straight to the bridge page and skips the
        /// pages between them in the page order.
        /// </summary>
        private void OnCreateSitePage_CloseFromBack(object sender, PageEventArgs e)
        {
            // Without PoE, the wizard's normal previous page is kept.
            if (m_presenter.IsPoeActivated)
            {
                // Replacing e.Page changes where Back goes. PageTagToPage converts the Page value
                // to a page control by its tag.
                e.Page = PageTagToPage(Page.PlugInBridge);
            }
        }

        private void OnUsingPoE_Click(object sender, EventArgs e)
        {
            // The current page's tag is passed as a Page value, which relies on the numbering from
            // InitializePageTags.
            m_presenter.GoUsePoE((Page)m_wizard.Page.Tag);
        }
        #endregion
		#region IWizardView Members

		/// <summary>
		/// Starts true, so setting true before any false does nothing. Only a change to false
		/// applies the skip-account layout.
		/// </summary>
		private bool m_defaultButtons = true;
		bool IWizardView.DefaultButtons
		{
			get
			{
				return m_defaultButtons;
			}
			set
			{
				// Returning early when the value is unchanged avoids re-applying the button layout
				// on every set.
				if (m_defaultButtons == value)
					return;

				m_defaultButtons = value;

				// Exactly one of the two layouts is applied on each real change of the value.
				if (m_defaultButtons) m_wizard.ApplyDefaultLayout();
				else m_wizard.ApplySkipAccountCreateLayout();
			}
		}

		#endregion

        
        #region Context

        /// <summary>
        /// Each page gets its position in the argument list as its Index. Pages.Sort then uses this
        /// order, so every page must appear exactly once.
        /// </summary>
        private void SetIndexes(params WizardPage[] pages)
        {
            // For example, in create-site mode m_createSitePage gets 0, m_cameraSearchPage gets 1
            // and m_finishPage gets 3.
            for (var i = 0; i < pages.Length; i++)
            {
                pages[i].Index = i;
            }
        }

        private void InitFirstRunWizardIndexes()
        {
            // This list has the same order as the designer's Pages list, so in first-run mode each
            // page's Index equals its tag minus 1, and no sort is needed.
            SetIndexes(
                m_getStartedPage,
                m_onlineSetupOptionsPage,
                m_onlineSetupClarifyDisclaimedPage,
                m_onlineExistingAccountPage,
                m_chooseSitePage,
                m_onlineNewAccountPage,

                m_plugInBridgePage,
                m_plugInCamerasPage,
                m_systemCheckPage,
                m_createSitePage,
                m_cameraSearchPage,
                m_cameraNamesPage,
                m_diskQuotaPage,
                m_thatsItPage,
                m_finishPage);

            //When the Wizard type is for create site or account,
            //hide it from the side bar to display as a stand-alone window.
            //Other wise display its side bar.
            sideBarPnl.Visible = true;
        }

        /// <summary>
        /// The pages after m_finishPage come later in the sort order than the finish page. They are
        /// listed only so each page still gets a unique index.
        /// </summary>
        private void InitCreateAccountWizardIndexes()
        {
			// m_finishPage gets Index 7, so the create-account flow runs through the first eight
			// entries in this list.
			SetIndexes(
				m_onlineNewAccountPage,
				m_plugInBridgePage,
				m_plugInCamerasPage,
				m_systemCheckPage,
				m_createSitePage,
				m_cameraSearchPage,
				m_cameraNamesPage,
				m_finishPage,
				
				m_getStartedPage,
				m_onlineSetupOptionsPage,
				m_onlineSetupClarifyDisclaimedPage,
				m_onlineExistingAccountPage,
				m_chooseSitePage,
				m_diskQuotaPage,
				m_thatsItPage);

            //When the Wizard type is for create site or account,
            //hide it from the side bar to display as a stand-alone window.
            //Other wise display its side bar.
            sideBarPnl.Visible = false;
        }

		/// <summary>
		/// As in create-account mode, the pages listed after the finish page are there only to
		/// complete the ordering.
		/// </summary>
		private void InitCreateSiteWizardIndexes()
		{
			// m_finishPage gets Index 3, so the create-site flow opens on m_createSitePage.
			SetIndexes(
				m_createSitePage,
				m_cameraSearchPage,
				m_cameraNamesPage,
				m_finishPage,

				m_getStartedPage,
				m_onlineSetupOptionsPage,
				m_onlineSetupClarifyDisclaimedPage,
				m_onlineExistingAccountPage,
				m_chooseSitePage,
				m_onlineNewAccountPage,
				m_plugInBridgePage,
				m_plugInCamerasPage,
				m_systemCheckPage,
				m_diskQuotaPage,
				m_thatsItPage);

            //When the Wizard type is for create site or account,
            //hide it from the side bar to display as a stand-alone window.
            //Other wise display its side bar.
			sideBarPnl.Visible = false;
		}

        /// <summary>
        /// Returns true when the pages need re-sorting. In first-run mode the indexes match the
        /// designer order.
        /// </summary>
        private bool InitIndexes()
        {
            // Only two exact modes are checked here. Any other mode value falls through to the
            // first-run order with the side bar shown.
            if (m_presenter.Mode == WizardMode.CreateAccont)
            {
                InitCreateAccountWizardIndexes();    
            }
            else if (m_presenter.Mode == WizardMode.CreateSite)
            {
                InitCreateSiteWizardIndexes();
            }
            else
            {
                InitFirstRunWizardIndexes();
                // Returning false keeps the designer order, which already matches the first-run
                // indexes.
                return false;
            }
            // Both stand-alone modes reach this line, and their pages are then sorted.
            return true;
        }

        #endregion
        #region Modal Support

        /// <summary>
        /// Has no members. It is used only as a type argument that selects the create-account lock.
        /// </summary>
        public class CreateAccountWizardGuard
        {              
        }

		/// <summary>
		/// Has no members. It is used only as a type argument that selects the create-site lock.
		/// </summary>
		public class CreateSiteWizardGuard
		{
		}

        /// <summary>
        /// Any result other than Cancel marks the first run as complete.
        /// </summary>
        private static DialogResult ShowModalFirstRunWizardCore(IFRWStateController frwController)
        {
            // The null check and the active flag are handled inside ShowModalWizardCore.
            var result = ShowModalWizardCore(WizardMode.FirstRunWizard, frwController);

            // OK, Ignore or any other non-Cancel result counts as finishing the first run.
            if (result != DialogResult.Cancel)
            {
                frwController.bFirstRunWizardComplete = true;
            }

            return result;
        }

        /// <summary>
        /// Creating an account also marks the first run complete unless the wizard was cancelled.
        /// </summary>
        private static DialogResult ShowModalCreateAccountWizardCore(IFRWStateController frwController)
        {
            // CreateAccont is the name of the mode as it is used throughout this form.
            var result = ShowModalWizardCore(WizardMode.CreateAccont, frwController);

            if (result != DialogResult.Cancel)
            {
                frwController.bFirstRunWizardComplete = true;
            }

            return result;
        }

    	/// <summary>
    	/// Creating a site never changes the first-run completion flag.
    	/// </summary>
    	private static DialogResult ShowModalCreateSiteWizardCore(IFRWStateController frwController)
        {
			// The result is passed on unchanged.
			return ShowModalWizardCore(WizardMode.CreateSite, frwController);
        }

        //Show this wizard as a stand-alone editor window.
        private static DialogResult ShowModalWizardCore(WizardMode mode, IFRWStateController frwController)
        {
            // The check runs before the form is built, so a null controller never opens a window.
            if (frwController == null)
            {
				throw new ArgumentNullException("FRW Controller");
            }

            var result = DialogResult.None;
            // The using block disposes the form after ShowDialog returns or throws. That runs
            // Dispose(true), which removes the PoE handlers.
            using (var form = new WizardForm(mode))
            {
                try
                {
                    // The active flag covers the whole time the dialog is open. The finally block
                    // clears it even when ShowDialog throws.
                    frwController.bFirstRunWizardActive = true;
                    // Owned by the main window, so the main window raised later stays below it.
                    result = form.ShowDialog(G.MainForm.FormInstance);
                }
                catch (Exception e)
                {
                    // The exception is logged and then rethrown with throw, which keeps the
                    // original stack trace.
                    FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), e); 
                    throw;
                }
                finally
                {
                    frwController.bFirstRunWizardActive = false;
                }
            }
            // Stays None only if ShowDialog never returned a value.
            return result;
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Owns the ErrorProvider created in InitializeComponent. Dispose releases it when
        /// disposing is true.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Holds every page. The form reads and sorts its Pages list and binds its button states.
        /// </summary>
        private Gui.Wizard.Wizard m_wizard;
        private Gui.Wizard.WizardPage m_getStartedPage;
        private Gui.Wizard.WizardPage m_onlineSetupClarifyDisclaimedPage;
        private Gui.Wizard.WizardPage m_plugInBridgePage;
        private Label label1;
        /// <summary>
        /// Made visible or hidden by the mode's index method. OnLayout subtracts its width from the
        /// form when it is hidden.
        /// </summary>
        private TableLayoutPanel sideBarPnl;
        private StepControl m_step3Lbl;
        private StepControl m_step2Lbl;
        private TransparentLabel m_step1DescLbl;
        private TransparentLabel m_step3DescLbl;
        private TransparentLabel m_step2DescLbl;
        private Label label2;
        private Label m_plugInBridgeInstructionsLbl;
        private Gui.Wizard.WizardPage m_plugInCamerasPage;
        private Label label3;
        private Label label4;
        private Gui.Wizard.WizardPage m_systemCheckPage;
        private Label label5;
        private Label label6;
        private PictureBox pictureBox1;
        private PictureBox m_plugInBridgePic;
        private WindowlessHost m_systemCheckProgressHost;
        private Label m_systemCheckDescLbl;
        private Gui.Wizard.WizardPage m_createSitePage;
        private Label label8;
        private Label label7;
        /// <summary>
        /// Passed to the base through SetSharedObjects. Its minimum is raised to 1 each time the
        /// create-site page is reached with Next.
        /// </summary>
        private NumericUpDown m_numberOfCamerasFld;
        private Gui.Wizard.WizardPage m_cameraSearchPage;
        private Label m_cameraSearchCaption;
        private Gui.Wizard.WizardPage m_cameraNamesPage;
        private Label label11;
        private Label label10;
        private Gui.Wizard.WizardPage m_diskQuotaPage;
        private Label label13;
        private Label label12;
        private Gui.Wizard.WizardPage m_onlineSetupOptionsPage;
        private Label m_accountSetupLabel;
        private Label m_accountSetupTextLabel1;
        private Gui.Wizard.WizardPage m_onlineNewAccountPage;
        private Label label16;
        private Gui.Wizard.WizardPage m_onlineExistingAccountPage;
        private Label label31;
        private Button m_systemCheckRetryBtn;
        private Label label35;
        private TextBox m_siteNameFld;
        private StepControl m_step1Lbl;
        private Button button1;
        private Gui.Wizard.WizardPage m_thatsItPage;
        private Label m_thatsItCaption;
        /// <summary>
        /// Its icon is replaced in OnLoad, and its DataSource is set to CreateSite in DataBind.
        /// </summary>
        private ErrorProvider m_createSiteErrorProvider;
        private Label m_thatsItDescription;
        private LinkLabel m_helpBtn;
        private RepeaterEx m_cameraNamesLst;
        private DiskQuotaControl m_diskQuotaControl;
        private LoginControl m_loginControl;
        private CreateAccountControl m_createAccountControl;
        private CameraSearchControl m_cameraSearchControl;
        private Label m_noCamerasLbl;
        /// <summary>
        /// A repeater filled from SystemCheck.Problems with one template view per problem.
        /// </summary>
        private RepeaterEx m_systemCheckProblemLst;
        private FlowLayoutPanel m_systemCheckAllPassPnl;
        private PictureBox m_noProblemsPic;
        private Label m_noProblemsLbl;
        private Label m_welcomeLabel;
        private Label m_welcomeTextLabel2;
        private Label m_welcomeTextLabel1;
        private RadioButton m_accountSetupUseCurrentRadioBtn;
        private RadioButton m_accountSetupCreateNewRadioBtn;
        private FlowLayoutPanel m_accountSetupMainFlowPanel;
        private Label m_accountSetupTextLabel2;
        private FlowLayoutPanel m_getStartedMainFlowPanel;
        private RadioButton m_accountSetupSkipRadioBtn;
        private FlowLayoutPanel m_onlineSetupDisclaimedMainFlowPanel;
        private Label m_onlineSetupDisclaimedCaption;
        private Label m_onlineSetupDisclaimedChapter1;
        private Label m_onlineSetupDisclaimedChapter1String1;
        private Label m_onlineSetupDisclaimedChapter1String2;
        private Label m_onlineSetupDisclaimedChapter1String3;
        private Label m_onlineSetupDisclaimedChapter2;
        private Label m_onlineSetupDisclaimedChapter2String1;
        private Gui.Wizard.WizardPage m_chooseSitePage;
        private FlowLayoutPanel m_chooseSiteMainFlowPanel;
        private Label m_chooseSiteCaption;
        private ComboBox m_chooseSiteSitesComboList;
        private Label m_chooseSiteCameraNames;
        private RadioButton m_chooseSiteUseExistingRadioBtn;
        private RadioButton m_chooseSiteCreateNewRadioBtn;
        private Gui.Wizard.WizardPage m_finishPage;
        private Label m_finishWhatElseText;
        private FlowLayoutPanel m_finishMainFlowPanel;
        private Label m_thatsItSubCaption;
        private FlowLayoutPanel m_thatsItMainFlowPanel;
        private Label m_thatsItText;
        private TableLayoutPanel m_chooseSiteErrorPnl;
        private PictureBox pictureBox8;
        private Label m_chooseSiteErrorLbl;
        private TableLayoutPanel m_chooseSiteBusyPnl;
        private PictureBox pictureBox2;
        private Label label9;
        private TableLayoutPanel m_createSiteErrorPnl;
        private PictureBox m_createSiteErrorImage;
        private Label m_createSiteErrorLbl;
        private TableLayoutPanel m_createSiteBusyPnl;
        private PictureBox m_createSiteBusyImage;
        private Label m_createSiteBusyMessage;
        private Panel m_wizardPanel;

        /// <summary>
        /// Releases the designer components first, then the PoE handlers, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is null only if InitializeComponent never ran.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The custom handlers are removed whenever disposing is true, even when components is
            // null.
            if (disposing)
            {
                DisposeCustom();
            }
            // The base dispose runs last, after the custom handlers are gone, so disposing child
            // controls cannot trigger them.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The page order that matters is the Pages.AddRange list, not the order of the
        /// Controls.Add calls. Every page's Index starts at 0 here and is overwritten by
        /// SetIndexes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(WizardForm));
            this.label1 = new Label();
            this.sideBarPnl = new TableLayoutPanel();
            this.m_step3DescLbl = new TransparentLabel();
            this.m_step2DescLbl = new TransparentLabel();
            this.m_step1DescLbl = new TransparentLabel();
            this.m_step3Lbl = new StepControl();
            this.m_step2Lbl = new StepControl();
            this.m_step1Lbl = new StepControl();
            this.button1 = new Button();
            this.m_createSiteErrorProvider = new ErrorProvider(this.components);
            this.m_siteNameFld = new TextBox();
            this.m_wizard = new Gui.Wizard.Wizard();
            this.m_cameraSearchPage = new Gui.Wizard.WizardPage();
            this.m_cameraSearchControl = new CameraSearchControl();
            this.m_cameraSearchCaption = new Label();
            this.m_createSitePage = new Gui.Wizard.WizardPage();
            this.m_createSiteErrorPnl = new TableLayoutPanel();
            this.m_createSiteErrorImage = new PictureBox();
            this.m_createSiteErrorLbl = new Label();
            this.m_createSiteBusyPnl = new TableLayoutPanel();
            this.m_createSiteBusyImage = new PictureBox();
            this.m_createSiteBusyMessage = new Label();
            this.label35 = new Label();
            this.m_numberOfCamerasFld = new NumericUpDown();
            this.label8 = new Label();
            this.label7 = new Label();
            this.m_systemCheckPage = new Gui.Wizard.WizardPage();
            this.m_systemCheckAllPassPnl = new FlowLayoutPanel();
            this.m_noProblemsPic = new PictureBox();
            this.m_noProblemsLbl = new Label();
            this.m_systemCheckProblemLst = new RepeaterEx();
            this.m_systemCheckRetryBtn = new Button();
            this.m_systemCheckDescLbl = new Label();
            this.m_systemCheckProgressHost = new WindowlessHost();
            this.label5 = new Label();
            this.label6 = new Label();
            this.m_plugInCamerasPage = new Gui.Wizard.WizardPage();
            this.pictureBox1 = new PictureBox();
            this.label3 = new Label();
            this.label4 = new Label();
            this.m_plugInBridgePage = new Gui.Wizard.WizardPage();
            this.m_plugInBridgePic = new PictureBox();
            this.m_plugInBridgeInstructionsLbl = new Label();
            this.label2 = new Label();
            this.m_onlineNewAccountPage = new Gui.Wizard.WizardPage();
            this.m_createAccountControl = new CreateAccountControl();
            this.label16 = new Label();
            this.m_chooseSitePage = new Gui.Wizard.WizardPage();
            this.m_chooseSiteMainFlowPanel = new FlowLayoutPanel();
            this.m_chooseSiteCaption = new Label();
            this.m_chooseSiteSitesComboList = new ComboBox();
            this.m_chooseSiteCameraNames = new Label();
            this.m_chooseSiteUseExistingRadioBtn = new RadioButton();
            this.m_chooseSiteCreateNewRadioBtn = new RadioButton();
            this.m_chooseSiteErrorPnl = new TableLayoutPanel();
            this.pictureBox8 = new PictureBox();
            this.m_chooseSiteErrorLbl = new Label();
            this.m_chooseSiteBusyPnl = new TableLayoutPanel();
            this.pictureBox2 = new PictureBox();
            this.label9 = new Label();
            this.m_onlineExistingAccountPage = new Gui.Wizard.WizardPage();
            this.m_loginControl = new LoginControl();
            this.label31 = new Label();
            this.m_onlineSetupClarifyDisclaimedPage = new Gui.Wizard.WizardPage();
            this.m_onlineSetupDisclaimedMainFlowPanel = new FlowLayoutPanel();
            this.m_onlineSetupDisclaimedCaption = new Label();
            this.m_onlineSetupDisclaimedChapter1 = new Label();
            this.m_onlineSetupDisclaimedChapter1String1 = new Label();
            this.m_onlineSetupDisclaimedChapter1String2 = new Label();
            this.m_onlineSetupDisclaimedChapter1String3 = new Label();
            this.m_onlineSetupDisclaimedChapter2 = new Label();
            this.m_onlineSetupDisclaimedChapter2String1 = new Label();
            this.m_onlineSetupOptionsPage = new Gui.Wizard.WizardPage();
            this.m_accountSetupMainFlowPanel = new FlowLayoutPanel();
            this.m_accountSetupLabel = new Label();
            this.m_accountSetupTextLabel1 = new Label();
            this.m_accountSetupTextLabel2 = new Label();
            this.m_accountSetupCreateNewRadioBtn = new RadioButton();
            this.m_accountSetupUseCurrentRadioBtn = new RadioButton();
            this.m_accountSetupSkipRadioBtn = new RadioButton();
            this.m_getStartedPage = new Gui.Wizard.WizardPage();
            this.m_getStartedMainFlowPanel = new FlowLayoutPanel();
            this.m_welcomeLabel = new Label();
            this.m_welcomeTextLabel1 = new Label();
            this.m_welcomeTextLabel2 = new Label();
            this.m_finishPage = new Gui.Wizard.WizardPage();
            this.m_finishMainFlowPanel = new FlowLayoutPanel();
            this.m_thatsItSubCaption = new Label();
            this.m_finishWhatElseText = new Label();
            this.m_thatsItPage = new Gui.Wizard.WizardPage();
            this.m_thatsItMainFlowPanel = new FlowLayoutPanel();
            this.m_thatsItCaption = new Label();
            this.m_thatsItDescription = new Label();
            this.m_thatsItText = new Label();
            this.m_helpBtn = new LinkLabel();
            this.m_diskQuotaPage = new Gui.Wizard.WizardPage();
            this.m_diskQuotaControl = new DiskQuotaControl();
            this.label13 = new Label();
            this.label12 = new Label();
            this.m_cameraNamesPage = new Gui.Wizard.WizardPage();
            this.m_noCamerasLbl = new Label();
            this.m_cameraNamesLst = new RepeaterEx();
            this.label11 = new Label();
            this.label10 = new Label();
            this.m_wizardPanel = new Panel();
            this.sideBarPnl.SuspendLayout();
            ((ISupportInitialize)(this.m_createSiteErrorProvider)).BeginInit();
            this.m_wizard.SuspendLayout();
            this.m_cameraSearchPage.SuspendLayout();
            this.m_createSitePage.SuspendLayout();
            this.m_createSiteErrorPnl.SuspendLayout();
            ((ISupportInitialize)(this.m_createSiteErrorImage)).BeginInit();
            this.m_createSiteBusyPnl.SuspendLayout();
            ((ISupportInitialize)(this.m_createSiteBusyImage)).BeginInit();
            ((ISupportInitialize)(this.m_numberOfCamerasFld)).BeginInit();
            this.m_systemCheckPage.SuspendLayout();
            this.m_systemCheckAllPassPnl.SuspendLayout();
            ((ISupportInitialize)(this.m_noProblemsPic)).BeginInit();
            this.m_plugInCamerasPage.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.m_plugInBridgePage.SuspendLayout();
            ((ISupportInitialize)(this.m_plugInBridgePic)).BeginInit();
            this.m_onlineNewAccountPage.SuspendLayout();
            this.m_chooseSitePage.SuspendLayout();
            this.m_chooseSiteMainFlowPanel.SuspendLayout();
            this.m_chooseSiteErrorPnl.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox8)).BeginInit();
            this.m_chooseSiteBusyPnl.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.m_onlineExistingAccountPage.SuspendLayout();
            this.m_onlineSetupClarifyDisclaimedPage.SuspendLayout();
            this.m_onlineSetupDisclaimedMainFlowPanel.SuspendLayout();
            this.m_onlineSetupOptionsPage.SuspendLayout();
            this.m_accountSetupMainFlowPanel.SuspendLayout();
            this.m_getStartedPage.SuspendLayout();
            this.m_getStartedMainFlowPanel.SuspendLayout();
            this.m_finishPage.SuspendLayout();
            this.m_finishMainFlowPanel.SuspendLayout();
            this.m_thatsItPage.SuspendLayout();
            this.m_thatsItMainFlowPanel.SuspendLayout();
            this.m_diskQuotaPage.SuspendLayout();
            this.m_cameraNamesPage.SuspendLayout();
            this.m_wizardPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = Color.FromArgb(0, 190, 190);
            this.label1.Name = "label1";
            // 
            // sideBarPnl
            // 
            this.sideBarPnl.BackgroundImage = Resources.FirstRunWizardSidebar;
            resources.ApplyResources(this.sideBarPnl, "sideBarPnl");
            this.sideBarPnl.Controls.Add(this.m_step3DescLbl, 1, 3);
            this.sideBarPnl.Controls.Add(this.m_step2DescLbl, 1, 2);
            this.sideBarPnl.Controls.Add(this.m_step1DescLbl, 1, 1);
            this.sideBarPnl.Controls.Add(this.m_step3Lbl, 0, 3);
            this.sideBarPnl.Controls.Add(this.m_step2Lbl, 0, 2);
            this.sideBarPnl.Controls.Add(this.m_step1Lbl, 0, 1);
            this.sideBarPnl.Name = "sideBarPnl";
            // 
            // m_step3DescLbl
            // 
            resources.ApplyResources(this.m_step3DescLbl, "m_step3DescLbl");
            this.m_step3DescLbl.BackColor = Color.Transparent;
            this.m_step3DescLbl.ForeColor = Color.Black;
            this.m_step3DescLbl.Name = "m_step3DescLbl";
            // 
            // m_step2DescLbl
            // 
            resources.ApplyResources(this.m_step2DescLbl, "m_step2DescLbl");
            this.m_step2DescLbl.BackColor = Color.Transparent;
            this.m_step2DescLbl.ForeColor = Color.Black;
            this.m_step2DescLbl.Name = "m_step2DescLbl";
            // 
            // m_step1DescLbl
            // 
            resources.ApplyResources(this.m_step1DescLbl, "m_step1DescLbl");
            this.m_step1DescLbl.BackColor = Color.Transparent;
            this.m_step1DescLbl.ForeColor = Color.Black;
            this.m_step1DescLbl.Name = "m_step1DescLbl";
            // 
            // m_step3Lbl
            // 
            resources.ApplyResources(this.m_step3Lbl, "m_step3Lbl");
            this.m_step3Lbl.BackColor = Color.Transparent;
            this.m_step3Lbl.DoneImage = Resources.Check;
            this.m_step3Lbl.ForeColor = Color.FromArgb(102, 102, 102);
            this.m_step3Lbl.IsDone = false;
            this.m_step3Lbl.Name = "m_step3Lbl";
            // 
            // m_step2Lbl
            // 
            resources.ApplyResources(this.m_step2Lbl, "m_step2Lbl");
            this.m_step2Lbl.BackColor = Color.Transparent;
            this.m_step2Lbl.DoneImage = Resources.Check;
            this.m_step2Lbl.ForeColor = Color.FromArgb(102, 102, 102);
            this.m_step2Lbl.IsDone = false;
            this.m_step2Lbl.Name = "m_step2Lbl";
            // 
            // m_step1Lbl
            // 
            resources.ApplyResources(this.m_step1Lbl, "m_step1Lbl");
            this.m_step1Lbl.BackColor = Color.Transparent;
            this.m_step1Lbl.DoneImage = Resources.Check;
            this.m_step1Lbl.ForeColor = Color.FromArgb(102, 102, 102);
            this.m_step1Lbl.IsDone = false;
            this.m_step1Lbl.Name = "m_step1Lbl";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // m_createSiteErrorProvider
            // 
            this.m_createSiteErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.m_createSiteErrorProvider.ContainerControl = this;
            // 
            // m_siteNameFld
            // 
            this.m_createSiteErrorProvider.SetIconPadding(this.m_siteNameFld, ((int)(resources.GetObject("m_siteNameFld.IconPadding"))));
            resources.ApplyResources(this.m_siteNameFld, "m_siteNameFld");
            this.m_siteNameFld.Name = "m_siteNameFld";
            this.m_siteNameFld.Validated += new EventHandler(this.TextFieldValidated);
            // 
            // m_wizard
            // 
            this.m_wizard.BackColor = Color.White;
            this.m_wizard.Controls.Add(this.m_cameraNamesPage);
            this.m_wizard.Controls.Add(this.m_cameraSearchPage);
            this.m_wizard.Controls.Add(this.m_createSitePage);
            this.m_wizard.Controls.Add(this.m_systemCheckPage);
            this.m_wizard.Controls.Add(this.m_plugInCamerasPage);
            this.m_wizard.Controls.Add(this.m_plugInBridgePage);
            this.m_wizard.Controls.Add(this.m_onlineNewAccountPage);
            this.m_wizard.Controls.Add(this.m_chooseSitePage);
            this.m_wizard.Controls.Add(this.m_onlineExistingAccountPage);
            this.m_wizard.Controls.Add(this.m_onlineSetupClarifyDisclaimedPage);
            this.m_wizard.Controls.Add(this.m_onlineSetupOptionsPage);
            this.m_wizard.Controls.Add(this.m_getStartedPage);
            this.m_wizard.Controls.Add(this.m_finishPage);
            this.m_wizard.Controls.Add(this.m_thatsItPage);
            this.m_wizard.Controls.Add(this.m_diskQuotaPage);
            resources.ApplyResources(this.m_wizard, "m_wizard");
            this.m_wizard.Name = "m_wizard";
            this.m_wizard.Pages.AddRange(new Gui.Wizard.WizardPage[] {
            this.m_getStartedPage,
            this.m_onlineSetupOptionsPage,
            this.m_onlineSetupClarifyDisclaimedPage,
            this.m_onlineExistingAccountPage,
            this.m_chooseSitePage,
            this.m_onlineNewAccountPage,
            this.m_plugInBridgePage,
            this.m_plugInCamerasPage,
            this.m_systemCheckPage,
            this.m_createSitePage,
            this.m_cameraSearchPage,
            this.m_cameraNamesPage,
            this.m_diskQuotaPage,
            this.m_thatsItPage,
            this.m_finishPage});
            // 
            // m_cameraSearchPage
            // 
            this.m_cameraSearchPage.Controls.Add(this.m_cameraSearchControl);
            this.m_cameraSearchPage.Controls.Add(this.m_cameraSearchCaption);
            resources.ApplyResources(this.m_cameraSearchPage, "m_cameraSearchPage");
            this.m_cameraSearchPage.Index = 0;
            this.m_cameraSearchPage.IsFinishPage = false;
            this.m_cameraSearchPage.Name = "m_cameraSearchPage";
            // 
            // m_cameraSearchControl
            // 
            this.m_cameraSearchControl.DataSource = null;
            resources.ApplyResources(this.m_cameraSearchControl, "m_cameraSearchControl");
            this.m_cameraSearchControl.Name = "m_cameraSearchControl";
            this.m_cameraSearchControl.Progress = 0F;
            // 
            // m_cameraSearchCaption
            // 
            resources.ApplyResources(this.m_cameraSearchCaption, "m_cameraSearchCaption");
            this.m_cameraSearchCaption.Name = "m_cameraSearchCaption";
            // 
            // m_createSitePage
            // 
            this.m_createSitePage.Controls.Add(this.m_createSiteErrorPnl);
            this.m_createSitePage.Controls.Add(this.m_createSiteBusyPnl);
            this.m_createSitePage.Controls.Add(this.m_siteNameFld);
            this.m_createSitePage.Controls.Add(this.label35);
            this.m_createSitePage.Controls.Add(this.m_numberOfCamerasFld);
            this.m_createSitePage.Controls.Add(this.label8);
            this.m_createSitePage.Controls.Add(this.label7);
            resources.ApplyResources(this.m_createSitePage, "m_createSitePage");
            this.m_createSitePage.Index = 0;
            this.m_createSitePage.IsFinishPage = false;
            this.m_createSitePage.Name = "m_createSitePage";
            this.m_createSitePage.ShowFromNext += new EventHandler(this.m_createSitePage_ShowFromNext);
            // 
            // m_createSiteErrorPnl
            // 
            resources.ApplyResources(this.m_createSiteErrorPnl, "m_createSiteErrorPnl");
            this.m_createSiteErrorPnl.Controls.Add(this.m_createSiteErrorImage, 0, 0);
            this.m_createSiteErrorPnl.Controls.Add(this.m_createSiteErrorLbl, 1, 0);
            this.m_createSiteErrorPnl.Name = "m_createSiteErrorPnl";
            // 
            // m_createSiteErrorImage
            // 
            this.m_createSiteErrorImage.Image = Resources.WarningHS;
            resources.ApplyResources(this.m_createSiteErrorImage, "m_createSiteErrorImage");
            this.m_createSiteErrorImage.Name = "m_createSiteErrorImage";
            this.m_createSiteErrorImage.TabStop = false;
            // 
            // m_createSiteErrorLbl
            // 
            resources.ApplyResources(this.m_createSiteErrorLbl, "m_createSiteErrorLbl");
            this.m_createSiteErrorLbl.Name = "m_createSiteErrorLbl";
            // 
            // m_createSiteBusyPnl
            // 
            resources.ApplyResources(this.m_createSiteBusyPnl, "m_createSiteBusyPnl");
            this.m_createSiteBusyPnl.Controls.Add(this.m_createSiteBusyImage, 0, 0);
            this.m_createSiteBusyPnl.Controls.Add(this.m_createSiteBusyMessage, 1, 0);
            this.m_createSiteBusyPnl.Name = "m_createSiteBusyPnl";
            // 
            // m_createSiteBusyImage
            // 
            this.m_createSiteBusyImage.Image = Resources.Busy;
            resources.ApplyResources(this.m_createSiteBusyImage, "m_createSiteBusyImage");
            this.m_createSiteBusyImage.Name = "m_createSiteBusyImage";
            this.m_createSiteBusyImage.TabStop = false;
            // 
            // m_createSiteBusyMessage
            // 
            resources.ApplyResources(this.m_createSiteBusyMessage, "m_createSiteBusyMessage");
            this.m_createSiteBusyMessage.Name = "m_createSiteBusyMessage";
            // 
            // label35
            // 
            resources.ApplyResources(this.label35, "label35");
            this.label35.Name = "label35";
            // 
            // m_numberOfCamerasFld
            // 
            resources.ApplyResources(this.m_numberOfCamerasFld, "m_numberOfCamerasFld");
            this.m_numberOfCamerasFld.Maximum = new decimal(new int[] { 16, 0, 0, 0 });
            this.m_numberOfCamerasFld.Name = "m_numberOfCamerasFld";
            this.m_numberOfCamerasFld.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // m_systemCheckPage
            // 
            this.m_systemCheckPage.Controls.Add(this.m_systemCheckAllPassPnl);
            this.m_systemCheckPage.Controls.Add(this.m_systemCheckProblemLst);
            this.m_systemCheckPage.Controls.Add(this.m_systemCheckRetryBtn);
            this.m_systemCheckPage.Controls.Add(this.m_systemCheckDescLbl);
            this.m_systemCheckPage.Controls.Add(this.m_systemCheckProgressHost);
            this.m_systemCheckPage.Controls.Add(this.label5);
            this.m_systemCheckPage.Controls.Add(this.label6);
            resources.ApplyResources(this.m_systemCheckPage, "m_systemCheckPage");
            this.m_systemCheckPage.Index = 0;
            this.m_systemCheckPage.IsFinishPage = false;
            this.m_systemCheckPage.Name = "m_systemCheckPage";
            // 
            // m_systemCheckAllPassPnl
            // 
            resources.ApplyResources(this.m_systemCheckAllPassPnl, "m_systemCheckAllPassPnl");
            this.m_systemCheckAllPassPnl.Controls.Add(this.m_noProblemsPic);
            this.m_systemCheckAllPassPnl.Controls.Add(this.m_noProblemsLbl);
            this.m_systemCheckAllPassPnl.Name = "m_systemCheckAllPassPnl";
            // 
            // m_noProblemsPic
            // 
            this.m_noProblemsPic.Image = Resources.CheckSuccess;
            resources.ApplyResources(this.m_noProblemsPic, "m_noProblemsPic");
            this.m_noProblemsPic.Name = "m_noProblemsPic";
            this.m_noProblemsPic.TabStop = false;
            // 
            // m_noProblemsLbl
            // 
            resources.ApplyResources(this.m_noProblemsLbl, "m_noProblemsLbl");
            this.m_noProblemsLbl.Name = "m_noProblemsLbl";
            // 
            // m_systemCheckProblemLst
            // 
            this.m_systemCheckProblemLst.AddButton = false;
            this.m_systemCheckProblemLst.ButtonPosition = AnchorStyles.Bottom | AnchorStyles.Left;
            resources.ApplyResources(this.m_systemCheckProblemLst, "m_systemCheckProblemLst");
            this.m_systemCheckProblemLst.DataSource = null;
            this.m_systemCheckProblemLst.FlowDirection = FlowDirection.LeftToRight;
            this.m_systemCheckProblemLst.Name = "m_systemCheckProblemLst";
            // 
            // m_systemCheckRetryBtn
            // 
            resources.ApplyResources(this.m_systemCheckRetryBtn, "m_systemCheckRetryBtn");
            this.m_systemCheckRetryBtn.Name = "m_systemCheckRetryBtn";
            this.m_systemCheckRetryBtn.UseVisualStyleBackColor = true;
            this.m_systemCheckRetryBtn.Click += new EventHandler(this.m_systemCheckRetryBtn_Click);
            // 
            // m_systemCheckDescLbl
            // 
            resources.ApplyResources(this.m_systemCheckDescLbl, "m_systemCheckDescLbl");
            this.m_systemCheckDescLbl.Name = "m_systemCheckDescLbl";
            // 
            // m_systemCheckProgressHost
            // 
            this.m_systemCheckProgressHost.ButtonFont = null;
            resources.ApplyResources(this.m_systemCheckProgressHost, "m_systemCheckProgressHost");
            this.m_systemCheckProgressHost.Name = "m_systemCheckProgressHost";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // m_plugInCamerasPage
            // 
            this.m_plugInCamerasPage.Controls.Add(this.pictureBox1);
            this.m_plugInCamerasPage.Controls.Add(this.label3);
            this.m_plugInCamerasPage.Controls.Add(this.label4);
            resources.ApplyResources(this.m_plugInCamerasPage, "m_plugInCamerasPage");
            this.m_plugInCamerasPage.Index = 0;
            this.m_plugInCamerasPage.IsFinishPage = false;
            this.m_plugInCamerasPage.Name = "m_plugInCamerasPage";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.PlugInCamera;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_plugInBridgePage
            // 
            this.m_plugInBridgePage.Controls.Add(this.m_plugInBridgePic);
            this.m_plugInBridgePage.Controls.Add(this.m_plugInBridgeInstructionsLbl);
            this.m_plugInBridgePage.Controls.Add(this.label2);
            resources.ApplyResources(this.m_plugInBridgePage, "m_plugInBridgePage");
            this.m_plugInBridgePage.Index = 0;
            this.m_plugInBridgePage.IsFinishPage = false;
            this.m_plugInBridgePage.Name = "m_plugInBridgePage";
            // 
            // m_plugInBridgePic
            // 
            resources.ApplyResources(this.m_plugInBridgePic, "m_plugInBridgePic");
            this.m_plugInBridgePic.Name = "m_plugInBridgePic";
            this.m_plugInBridgePic.TabStop = false;
            this.m_plugInBridgePic.Click += new EventHandler(this.m_plugInBridgePic_Click);
            // 
            // m_plugInBridgeInstructionsLbl
            // 
            resources.ApplyResources(this.m_plugInBridgeInstructionsLbl, "m_plugInBridgeInstructionsLbl");
            this.m_plugInBridgeInstructionsLbl.Name = "m_plugInBridgeInstructionsLbl";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_onlineNewAccountPage
            // 
            this.m_onlineNewAccountPage.Controls.Add(this.m_createAccountControl);
            this.m_onlineNewAccountPage.Controls.Add(this.label16);
            resources.ApplyResources(this.m_onlineNewAccountPage, "m_onlineNewAccountPage");
            this.m_onlineNewAccountPage.Index = 0;
            this.m_onlineNewAccountPage.IsFinishPage = false;
            this.m_onlineNewAccountPage.Name = "m_onlineNewAccountPage";
            // 
            // m_createAccountControl
            // 
            resources.ApplyResources(this.m_createAccountControl, "m_createAccountControl");
            this.m_createAccountControl.Name = "m_createAccountControl";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // m_chooseSitePage
            // 
            this.m_chooseSitePage.Controls.Add(this.m_chooseSiteMainFlowPanel);
            resources.ApplyResources(this.m_chooseSitePage, "m_chooseSitePage");
            this.m_chooseSitePage.Index = 0;
            this.m_chooseSitePage.IsFinishPage = false;
            this.m_chooseSitePage.Name = "m_chooseSitePage";
            // 
            // m_chooseSiteMainFlowPanel
            // 
            resources.ApplyResources(this.m_chooseSiteMainFlowPanel, "m_chooseSiteMainFlowPanel");
            this.m_chooseSiteMainFlowPanel.Controls.Add(this.m_chooseSiteCaption);
            this.m_chooseSiteMainFlowPanel.Controls.Add(this.m_chooseSiteSitesComboList);
            this.m_chooseSiteMainFlowPanel.Controls.Add(this.m_chooseSiteCameraNames);
            this.m_chooseSiteMainFlowPanel.Controls.Add(this.m_chooseSiteUseExistingRadioBtn);
            this.m_chooseSiteMainFlowPanel.Controls.Add(this.m_chooseSiteCreateNewRadioBtn);
            this.m_chooseSiteMainFlowPanel.Controls.Add(this.m_chooseSiteErrorPnl);
            this.m_chooseSiteMainFlowPanel.Controls.Add(this.m_chooseSiteBusyPnl);
            this.m_chooseSiteMainFlowPanel.Name = "m_chooseSiteMainFlowPanel";
            // 
            // m_chooseSiteCaption
            // 
            resources.ApplyResources(this.m_chooseSiteCaption, "m_chooseSiteCaption");
            this.m_chooseSiteCaption.Name = "m_chooseSiteCaption";
            // 
            // m_chooseSiteSitesComboList
            // 
            this.m_chooseSiteSitesComboList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_chooseSiteSitesComboList.FormattingEnabled = true;
            this.m_chooseSiteSitesComboList.Items.AddRange(new object[] {
            resources.GetString("m_chooseSiteSitesComboList.Items"),
            resources.GetString("m_chooseSiteSitesComboList.Items1")});
            resources.ApplyResources(this.m_chooseSiteSitesComboList, "m_chooseSiteSitesComboList");
            this.m_chooseSiteSitesComboList.Name = "m_chooseSiteSitesComboList";
            // 
            // m_chooseSiteCameraNames
            // 
            resources.ApplyResources(this.m_chooseSiteCameraNames, "m_chooseSiteCameraNames");
            this.m_chooseSiteCameraNames.Name = "m_chooseSiteCameraNames";
            // 
            // m_chooseSiteUseExistingRadioBtn
            // 
            resources.ApplyResources(this.m_chooseSiteUseExistingRadioBtn, "m_chooseSiteUseExistingRadioBtn");
            this.m_chooseSiteUseExistingRadioBtn.Name = "m_chooseSiteUseExistingRadioBtn";
            this.m_chooseSiteUseExistingRadioBtn.TabStop = true;
            this.m_chooseSiteUseExistingRadioBtn.UseVisualStyleBackColor = true;
            // 
            // m_chooseSiteCreateNewRadioBtn
            // 
            resources.ApplyResources(this.m_chooseSiteCreateNewRadioBtn, "m_chooseSiteCreateNewRadioBtn");
            this.m_chooseSiteCreateNewRadioBtn.Name = "m_chooseSiteCreateNewRadioBtn";
            this.m_chooseSiteCreateNewRadioBtn.TabStop = true;
            this.m_chooseSiteCreateNewRadioBtn.UseVisualStyleBackColor = true;
            // 
            // m_chooseSiteErrorPnl
            // 
            resources.ApplyResources(this.m_chooseSiteErrorPnl, "m_chooseSiteErrorPnl");
            this.m_chooseSiteErrorPnl.Controls.Add(this.pictureBox8, 0, 0);
            this.m_chooseSiteErrorPnl.Controls.Add(this.m_chooseSiteErrorLbl, 1, 0);
            this.m_chooseSiteErrorPnl.Name = "m_chooseSiteErrorPnl";
            // 
            // pictureBox8
            // 
            this.pictureBox8.Image = Resources.WarningHS;
            resources.ApplyResources(this.pictureBox8, "pictureBox8");
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.TabStop = false;
            // 
            // m_chooseSiteErrorLbl
            // 
            resources.ApplyResources(this.m_chooseSiteErrorLbl, "m_chooseSiteErrorLbl");
            this.m_chooseSiteErrorLbl.Name = "m_chooseSiteErrorLbl";
            // 
            // m_chooseSiteBusyPnl
            // 
            resources.ApplyResources(this.m_chooseSiteBusyPnl, "m_chooseSiteBusyPnl");
            this.m_chooseSiteBusyPnl.Controls.Add(this.pictureBox2, 0, 0);
            this.m_chooseSiteBusyPnl.Controls.Add(this.label9, 1, 0);
            this.m_chooseSiteBusyPnl.Name = "m_chooseSiteBusyPnl";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Resources.Busy;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // m_onlineExistingAccountPage
            // 
            this.m_onlineExistingAccountPage.Controls.Add(this.m_loginControl);
            this.m_onlineExistingAccountPage.Controls.Add(this.label31);
            resources.ApplyResources(this.m_onlineExistingAccountPage, "m_onlineExistingAccountPage");
            this.m_onlineExistingAccountPage.Index = 0;
            this.m_onlineExistingAccountPage.IsFinishPage = false;
            this.m_onlineExistingAccountPage.Name = "m_onlineExistingAccountPage";
            // 
            // m_loginControl
            // 
            this.m_loginControl.DataSource = null;
            resources.ApplyResources(this.m_loginControl, "m_loginControl");
            this.m_loginControl.InputDisabled = false;
            this.m_loginControl.InputEnabled = true;
            this.m_loginControl.Name = "m_loginControl";
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // m_onlineSetupClarifyDisclaimedPage
            // 
            this.m_onlineSetupClarifyDisclaimedPage.Controls.Add(this.m_onlineSetupDisclaimedMainFlowPanel);
            resources.ApplyResources(this.m_onlineSetupClarifyDisclaimedPage, "m_onlineSetupClarifyDisclaimedPage");
            this.m_onlineSetupClarifyDisclaimedPage.Index = 0;
            this.m_onlineSetupClarifyDisclaimedPage.IsFinishPage = false;
            this.m_onlineSetupClarifyDisclaimedPage.Name = "m_onlineSetupClarifyDisclaimedPage";
            // 
            // m_onlineSetupDisclaimedMainFlowPanel
            // 
            resources.ApplyResources(this.m_onlineSetupDisclaimedMainFlowPanel, "m_onlineSetupDisclaimedMainFlowPanel");
            this.m_onlineSetupDisclaimedMainFlowPanel.Controls.Add(this.m_onlineSetupDisclaimedCaption);
            this.m_onlineSetupDisclaimedMainFlowPanel.Controls.Add(this.m_onlineSetupDisclaimedChapter1);
            this.m_onlineSetupDisclaimedMainFlowPanel.Controls.Add(this.m_onlineSetupDisclaimedChapter1String1);
            this.m_onlineSetupDisclaimedMainFlowPanel.Controls.Add(this.m_onlineSetupDisclaimedChapter1String2);
            this.m_onlineSetupDisclaimedMainFlowPanel.Controls.Add(this.m_onlineSetupDisclaimedChapter1String3);
            this.m_onlineSetupDisclaimedMainFlowPanel.Controls.Add(this.m_onlineSetupDisclaimedChapter2);
            this.m_onlineSetupDisclaimedMainFlowPanel.Controls.Add(this.m_onlineSetupDisclaimedChapter2String1);
            this.m_onlineSetupDisclaimedMainFlowPanel.Name = "m_onlineSetupDisclaimedMainFlowPanel";
            // 
            // m_onlineSetupDisclaimedCaption
            // 
            resources.ApplyResources(this.m_onlineSetupDisclaimedCaption, "m_onlineSetupDisclaimedCaption");
            this.m_onlineSetupDisclaimedCaption.Name = "m_onlineSetupDisclaimedCaption";
            // 
            // m_onlineSetupDisclaimedChapter1
            // 
            resources.ApplyResources(this.m_onlineSetupDisclaimedChapter1, "m_onlineSetupDisclaimedChapter1");
            this.m_onlineSetupDisclaimedChapter1.Name = "m_onlineSetupDisclaimedChapter1";
            // 
            // m_onlineSetupDisclaimedChapter1String1
            // 
            resources.ApplyResources(this.m_onlineSetupDisclaimedChapter1String1, "m_onlineSetupDisclaimedChapter1String1");
            this.m_onlineSetupDisclaimedChapter1String1.Name = "m_onlineSetupDisclaimedChapter1String1";
            // 
            // m_onlineSetupDisclaimedChapter1String2
            // 
            resources.ApplyResources(this.m_onlineSetupDisclaimedChapter1String2, "m_onlineSetupDisclaimedChapter1String2");
            this.m_onlineSetupDisclaimedChapter1String2.Name = "m_onlineSetupDisclaimedChapter1String2";
            // 
            // m_onlineSetupDisclaimedChapter1String3
            // 
            resources.ApplyResources(this.m_onlineSetupDisclaimedChapter1String3, "m_onlineSetupDisclaimedChapter1String3");
            this.m_onlineSetupDisclaimedChapter1String3.Name = "m_onlineSetupDisclaimedChapter1String3";
            // 
            // m_onlineSetupDisclaimedChapter2
            // 
            resources.ApplyResources(this.m_onlineSetupDisclaimedChapter2, "m_onlineSetupDisclaimedChapter2");
            this.m_onlineSetupDisclaimedChapter2.Name = "m_onlineSetupDisclaimedChapter2";
            // 
            // m_onlineSetupDisclaimedChapter2String1
            // 
            resources.ApplyResources(this.m_onlineSetupDisclaimedChapter2String1, "m_onlineSetupDisclaimedChapter2String1");
            this.m_onlineSetupDisclaimedChapter2String1.Name = "m_onlineSetupDisclaimedChapter2String1";
            // 
            // m_onlineSetupOptionsPage
            // 
            this.m_onlineSetupOptionsPage.Controls.Add(this.m_accountSetupMainFlowPanel);
            resources.ApplyResources(this.m_onlineSetupOptionsPage, "m_onlineSetupOptionsPage");
            this.m_onlineSetupOptionsPage.Index = 0;
            this.m_onlineSetupOptionsPage.IsFinishPage = false;
            this.m_onlineSetupOptionsPage.Name = "m_onlineSetupOptionsPage";
            // 
            // m_accountSetupMainFlowPanel
            // 
            resources.ApplyResources(this.m_accountSetupMainFlowPanel, "m_accountSetupMainFlowPanel");
            this.m_accountSetupMainFlowPanel.Controls.Add(this.m_accountSetupLabel);
            this.m_accountSetupMainFlowPanel.Controls.Add(this.m_accountSetupTextLabel1);
            this.m_accountSetupMainFlowPanel.Controls.Add(this.m_accountSetupTextLabel2);
            this.m_accountSetupMainFlowPanel.Controls.Add(this.m_accountSetupCreateNewRadioBtn);
            this.m_accountSetupMainFlowPanel.Controls.Add(this.m_accountSetupUseCurrentRadioBtn);
            this.m_accountSetupMainFlowPanel.Controls.Add(this.m_accountSetupSkipRadioBtn);
            this.m_accountSetupMainFlowPanel.Name = "m_accountSetupMainFlowPanel";
            // 
            // m_accountSetupLabel
            // 
            resources.ApplyResources(this.m_accountSetupLabel, "m_accountSetupLabel");
            this.m_accountSetupLabel.Name = "m_accountSetupLabel";
            // 
            // m_accountSetupTextLabel1
            // 
            resources.ApplyResources(this.m_accountSetupTextLabel1, "m_accountSetupTextLabel1");
            this.m_accountSetupTextLabel1.Name = "m_accountSetupTextLabel1";
            // 
            // m_accountSetupTextLabel2
            // 
            resources.ApplyResources(this.m_accountSetupTextLabel2, "m_accountSetupTextLabel2");
            this.m_accountSetupTextLabel2.Name = "m_accountSetupTextLabel2";
            // 
            // m_accountSetupCreateNewRadioBtn
            // 
            resources.ApplyResources(this.m_accountSetupCreateNewRadioBtn, "m_accountSetupCreateNewRadioBtn");
            this.m_accountSetupCreateNewRadioBtn.Checked = true;
            this.m_accountSetupCreateNewRadioBtn.Name = "m_accountSetupCreateNewRadioBtn";
            this.m_accountSetupCreateNewRadioBtn.TabStop = true;
            this.m_accountSetupCreateNewRadioBtn.UseVisualStyleBackColor = true;
            // 
            // m_accountSetupUseCurrentRadioBtn
            // 
            resources.ApplyResources(this.m_accountSetupUseCurrentRadioBtn, "m_accountSetupUseCurrentRadioBtn");
            this.m_accountSetupUseCurrentRadioBtn.Name = "m_accountSetupUseCurrentRadioBtn";
            this.m_accountSetupUseCurrentRadioBtn.UseVisualStyleBackColor = true;
            // 
            // m_accountSetupSkipRadioBtn
            // 
            resources.ApplyResources(this.m_accountSetupSkipRadioBtn, "m_accountSetupSkipRadioBtn");
            this.m_accountSetupSkipRadioBtn.Name = "m_accountSetupSkipRadioBtn";
            this.m_accountSetupSkipRadioBtn.UseVisualStyleBackColor = true;
            // 
            // m_getStartedPage
            // 
            this.m_getStartedPage.Controls.Add(this.m_getStartedMainFlowPanel);
            resources.ApplyResources(this.m_getStartedPage, "m_getStartedPage");
            this.m_getStartedPage.Index = 0;
            this.m_getStartedPage.IsFinishPage = false;
            this.m_getStartedPage.Name = "m_getStartedPage";
            // 
            // m_getStartedMainFlowPanel
            // 
            resources.ApplyResources(this.m_getStartedMainFlowPanel, "m_getStartedMainFlowPanel");
            this.m_getStartedMainFlowPanel.Controls.Add(this.m_welcomeLabel);
            this.m_getStartedMainFlowPanel.Controls.Add(this.m_welcomeTextLabel1);
            this.m_getStartedMainFlowPanel.Controls.Add(this.m_welcomeTextLabel2);
            this.m_getStartedMainFlowPanel.Name = "m_getStartedMainFlowPanel";
            // 
            // m_welcomeLabel
            // 
            resources.ApplyResources(this.m_welcomeLabel, "m_welcomeLabel");
            this.m_welcomeLabel.Name = "m_welcomeLabel";
            // 
            // m_welcomeTextLabel1
            // 
            resources.ApplyResources(this.m_welcomeTextLabel1, "m_welcomeTextLabel1");
            this.m_welcomeTextLabel1.Name = "m_welcomeTextLabel1";
            // 
            // m_welcomeTextLabel2
            // 
            resources.ApplyResources(this.m_welcomeTextLabel2, "m_welcomeTextLabel2");
            this.m_welcomeTextLabel2.Name = "m_welcomeTextLabel2";
            // 
            // m_finishPage
            // 
            this.m_finishPage.Controls.Add(this.m_finishMainFlowPanel);
            resources.ApplyResources(this.m_finishPage, "m_finishPage");
            this.m_finishPage.Index = 0;
            this.m_finishPage.IsFinishPage = true;
            this.m_finishPage.Name = "m_finishPage";
            // 
            // m_finishMainFlowPanel
            // 
            resources.ApplyResources(this.m_finishMainFlowPanel, "m_finishMainFlowPanel");
            this.m_finishMainFlowPanel.Controls.Add(this.m_thatsItSubCaption);
            this.m_finishMainFlowPanel.Controls.Add(this.m_finishWhatElseText);
            this.m_finishMainFlowPanel.Name = "m_finishMainFlowPanel";
            // 
            // m_thatsItSubCaption
            // 
            resources.ApplyResources(this.m_thatsItSubCaption, "m_thatsItSubCaption");
            this.m_thatsItSubCaption.Name = "m_thatsItSubCaption";
            // 
            // m_finishWhatElseText
            // 
            resources.ApplyResources(this.m_finishWhatElseText, "m_finishWhatElseText");
            this.m_finishWhatElseText.Name = "m_finishWhatElseText";
            // 
            // m_thatsItPage
            // 
            this.m_thatsItPage.Controls.Add(this.m_thatsItMainFlowPanel);
            this.m_thatsItPage.Controls.Add(this.m_helpBtn);
            resources.ApplyResources(this.m_thatsItPage, "m_thatsItPage");
            this.m_thatsItPage.Index = 0;
            this.m_thatsItPage.IsFinishPage = false;
            this.m_thatsItPage.Name = "m_thatsItPage";
            // 
            // m_thatsItMainFlowPanel
            // 
            resources.ApplyResources(this.m_thatsItMainFlowPanel, "m_thatsItMainFlowPanel");
            this.m_thatsItMainFlowPanel.Controls.Add(this.m_thatsItCaption);
            this.m_thatsItMainFlowPanel.Controls.Add(this.m_thatsItDescription);
            this.m_thatsItMainFlowPanel.Controls.Add(this.m_thatsItText);
            this.m_thatsItMainFlowPanel.Name = "m_thatsItMainFlowPanel";
            // 
            // m_thatsItCaption
            // 
            resources.ApplyResources(this.m_thatsItCaption, "m_thatsItCaption");
            this.m_thatsItCaption.Name = "m_thatsItCaption";
            // 
            // m_thatsItDescription
            // 
            resources.ApplyResources(this.m_thatsItDescription, "m_thatsItDescription");
            this.m_thatsItDescription.Name = "m_thatsItDescription";
            // 
            // m_thatsItText
            // 
            resources.ApplyResources(this.m_thatsItText, "m_thatsItText");
            this.m_thatsItText.Name = "m_thatsItText";
            // 
            // m_helpBtn
            // 
            this.m_helpBtn.ActiveLinkColor = Color.FromArgb(0, 190, 190);
            resources.ApplyResources(this.m_helpBtn, "m_helpBtn");
            this.m_helpBtn.LinkColor = Color.FromArgb(0, 190, 190);
            this.m_helpBtn.Name = "m_helpBtn";
            this.m_helpBtn.TabStop = true;
            this.m_helpBtn.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_helpBtn_LinkClicked);
            // 
            // m_diskQuotaPage
            // 
            this.m_diskQuotaPage.Controls.Add(this.m_diskQuotaControl);
            this.m_diskQuotaPage.Controls.Add(this.label13);
            this.m_diskQuotaPage.Controls.Add(this.label12);
            resources.ApplyResources(this.m_diskQuotaPage, "m_diskQuotaPage");
            this.m_diskQuotaPage.Index = 0;
            this.m_diskQuotaPage.IsFinishPage = false;
            this.m_diskQuotaPage.Name = "m_diskQuotaPage";
            // 
            // m_diskQuotaControl
            // 
            this.m_diskQuotaControl.DataSource = null;
            resources.ApplyResources(this.m_diskQuotaControl, "m_diskQuotaControl");
            this.m_diskQuotaControl.Name = "m_diskQuotaControl";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // m_cameraNamesPage
            // 
            this.m_cameraNamesPage.Controls.Add(this.m_noCamerasLbl);
            this.m_cameraNamesPage.Controls.Add(this.m_cameraNamesLst);
            this.m_cameraNamesPage.Controls.Add(this.label11);
            this.m_cameraNamesPage.Controls.Add(this.label10);
            resources.ApplyResources(this.m_cameraNamesPage, "m_cameraNamesPage");
            this.m_cameraNamesPage.Index = 0;
            this.m_cameraNamesPage.IsFinishPage = false;
            this.m_cameraNamesPage.Name = "m_cameraNamesPage";
            // 
            // m_noCamerasLbl
            // 
            resources.ApplyResources(this.m_noCamerasLbl, "m_noCamerasLbl");
            this.m_noCamerasLbl.Name = "m_noCamerasLbl";
            // 
            // m_cameraNamesLst
            // 
            this.m_cameraNamesLst.AddButton = false;
            this.m_cameraNamesLst.ButtonPosition = AnchorStyles.Bottom | AnchorStyles.Left;
            resources.ApplyResources(this.m_cameraNamesLst, "m_cameraNamesLst");
            this.m_cameraNamesLst.DataSource = null;
            this.m_cameraNamesLst.FlowDirection = FlowDirection.LeftToRight;
            this.m_cameraNamesLst.Name = "m_cameraNamesLst";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // m_wizardPanel
            // 
            this.m_wizardPanel.Controls.Add(this.label1);
            this.m_wizardPanel.Controls.Add(this.m_wizard);
            resources.ApplyResources(this.m_wizardPanel, "m_wizardPanel");
            this.m_wizardPanel.Name = "m_wizardPanel";
            // 
            // WizardForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.m_wizardPanel);
            this.Controls.Add(this.sideBarPnl);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardForm";
            this.ShowInTaskbar = false;
            this.sideBarPnl.ResumeLayout(false);
            this.sideBarPnl.PerformLayout();
            ((ISupportInitialize)(this.m_createSiteErrorProvider)).EndInit();
            this.m_wizard.ResumeLayout(false);
            this.m_wizard.PerformLayout();
            this.m_cameraSearchPage.ResumeLayout(false);
            this.m_cameraSearchPage.PerformLayout();
            this.m_createSitePage.ResumeLayout(false);
            this.m_createSitePage.PerformLayout();
            this.m_createSiteErrorPnl.ResumeLayout(false);
            this.m_createSiteErrorPnl.PerformLayout();
            ((ISupportInitialize)(this.m_createSiteErrorImage)).EndInit();
            this.m_createSiteBusyPnl.ResumeLayout(false);
            this.m_createSiteBusyPnl.PerformLayout();
            ((ISupportInitialize)(this.m_createSiteBusyImage)).EndInit();
            ((ISupportInitialize)(this.m_numberOfCamerasFld)).EndInit();
            this.m_systemCheckPage.ResumeLayout(false);
            this.m_systemCheckPage.PerformLayout();
            this.m_systemCheckAllPassPnl.ResumeLayout(false);
            this.m_systemCheckAllPassPnl.PerformLayout();
            ((ISupportInitialize)(this.m_noProblemsPic)).EndInit();
            this.m_plugInCamerasPage.ResumeLayout(false);
            this.m_plugInCamerasPage.PerformLayout();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.m_plugInBridgePage.ResumeLayout(false);
            this.m_plugInBridgePage.PerformLayout();
            ((ISupportInitialize)(this.m_plugInBridgePic)).EndInit();
            this.m_onlineNewAccountPage.ResumeLayout(false);
            this.m_onlineNewAccountPage.PerformLayout();
            this.m_chooseSitePage.ResumeLayout(false);
            this.m_chooseSitePage.PerformLayout();
            this.m_chooseSiteMainFlowPanel.ResumeLayout(false);
            this.m_chooseSiteMainFlowPanel.PerformLayout();
            this.m_chooseSiteErrorPnl.ResumeLayout(false);
            this.m_chooseSiteErrorPnl.PerformLayout();
            ((ISupportInitialize)(this.pictureBox8)).EndInit();
            this.m_chooseSiteBusyPnl.ResumeLayout(false);
            this.m_chooseSiteBusyPnl.PerformLayout();
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            this.m_onlineExistingAccountPage.ResumeLayout(false);
            this.m_onlineExistingAccountPage.PerformLayout();
            this.m_onlineSetupClarifyDisclaimedPage.ResumeLayout(false);
            this.m_onlineSetupClarifyDisclaimedPage.PerformLayout();
            this.m_onlineSetupDisclaimedMainFlowPanel.ResumeLayout(false);
            this.m_onlineSetupDisclaimedMainFlowPanel.PerformLayout();
            this.m_onlineSetupOptionsPage.ResumeLayout(false);
            this.m_onlineSetupOptionsPage.PerformLayout();
            this.m_accountSetupMainFlowPanel.ResumeLayout(false);
            this.m_accountSetupMainFlowPanel.PerformLayout();
            this.m_getStartedPage.ResumeLayout(false);
            this.m_getStartedPage.PerformLayout();
            this.m_getStartedMainFlowPanel.ResumeLayout(false);
            this.m_getStartedMainFlowPanel.PerformLayout();
            this.m_finishPage.ResumeLayout(false);
            this.m_finishPage.PerformLayout();
            this.m_finishMainFlowPanel.ResumeLayout(false);
            this.m_finishMainFlowPanel.PerformLayout();
            this.m_thatsItPage.ResumeLayout(false);
            this.m_thatsItPage.PerformLayout();
            this.m_thatsItMainFlowPanel.ResumeLayout(false);
            this.m_thatsItMainFlowPanel.PerformLayout();
            this.m_diskQuotaPage.ResumeLayout(false);
            this.m_diskQuotaPage.PerformLayout();
            this.m_cameraNamesPage.ResumeLayout(false);
            this.m_cameraNamesPage.PerformLayout();
            this.m_wizardPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
