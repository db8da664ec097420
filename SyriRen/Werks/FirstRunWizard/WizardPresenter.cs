/*
 * Runs a multi-page setup wizard in which the view reports each page change to Navigating.
 * Navigating calls the old page's Leave handler and then the new page's Enter handler. A Leave
 * handler can veto the move by setting Cancel or redirect it by setting GoToPage. Slow steps run
 * on the view's background worker: account creation, login, site creation, the system check and
 * the camera search. While they run their status is kept so Cancel can stop them, and their
 * completion handlers re-enable the buttons and push the view forward. m_selectedPage records the
 * account path the user took and steers later back and next redirects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using Resources = SyriRen.Werks.Properties.Resources;

#pragma warning disable 67

namespace SyriRen.Werks.FirstRunWizard
{
	/// <summary>
	/// Presenter for the wizard view; exposes bindable state such as CanMoveNext, CanMoveBack,
	/// BridgeInstructions and BridgeImage, and raises change events through ObservableObject.
	/// </summary>
	public class WizardPresenter : ObservableObject
	{
		readonly IWizardView m_view;
		WizardMode m_wizardMode;

		/// <summary>
		/// Status of the background job currently running, or null; CancelBackgroundTask uses it to
		/// stop that job.
		/// </summary>
		ITaskStatus m_backgroundTaskStatus;
		/// <summary>
		/// Account path chosen on the setup options page (new, existing or skip), later overwritten
		/// with CreateSite when a site is created; Page.None means the setup options page has not
		/// settled a choice yet.
		/// </summary>
		Page m_selectedPage;
		/// <summary>
		/// First and last pages of the run, taken from navigations that start from or end at
		/// Page.None; the CanMoveBack and CanMoveNext setters consult them.
		/// </summary>
		Page m_firstPage;
		Page m_lastPage;

		readonly ILog m_Log;
		/// <summary>
		/// Runners that Cancel terminates.
		/// </summary>
		IList<ITaskRunner> m_taskRunners;

		readonly IAudioDisclaimer m_AudioDisclaimer;
		readonly IModalMessagesManager m_modalMessages;

		readonly IRemoteViewingManager m_onlineManager;

		public WizardPresenter(
			IWizardView view,
			WizardMode wizardMode,
			IOnlineAccountNew<OnlineAccountNew> newOnlineAccount = null,
			IOnlineAccount<OnlineAccount> existingOnlineAccount = null,
			ILog log = null,
			IChooseSite chooseSite = null,
			ICreateSite createSite = null,
			ICameraNames cameraNames = null,
			IAudioDisclaimer audioDisclaimer = null,
			IModalMessagesManager modalMessages = null,
			IRemoteViewingManager onlineManager = null)
		{
			m_view = view;
			m_wizardMode = wizardMode;
			// Every optional dependency falls back to an application-wide instance or a new
			// default, so the view and mode are the only required arguments.
			m_onlineManager = onlineManager ?? G.RemoteViewing;

			OnlineAccountNew = newOnlineAccount ?? new OnlineAccountNew(m_onlineManager);
			OnlineAccountExisting = existingOnlineAccount ?? new OnlineAccount(true, m_onlineManager);

			m_Log = log ?? G.WerksEventLog;

			ChooseSite = chooseSite ?? new ChooseSiteViewModel(view);
			CreateSite = createSite ?? new CreateSiteViewModel(view);
			CameraNames = cameraNames ?? new CameraNames(view);
			m_AudioDisclaimer = audioDisclaimer ?? G.Settings;
			// The view itself serves as the modal message source unless another is injected.
			m_modalMessages = modalMessages ?? view;

			UsingPoeVisible = new ObservableValueProperty<bool>();
			// A 1x1 placeholder keeps BridgeImage non-null until the bridge page loads a picture;
			// each later assignment disposes the image it replaces.
			BridgeImage = new Bitmap(1, 1);
			WhereAmI = new WhereAmI();

			CanMoveNext = true;

			SystemCheck = new SystemCheckViewModel();
			CameraSearch = new CameraSearchViewModel(view);
			// The view is passed to DiskQuota only if it implements IDiskQuotaView; otherwise the
			// as-cast yields null.
			DiskQuota = new DiskQuota((object) view as IDiskQuotaView);

			// The system check signals the end of its work through this event rather than through
			// a TaskCompleted handler like the other background jobs.
			SystemCheck.Completed += SystemCheck_Completed;

			// Disk quota validity and busy state drive both navigation buttons and the wait
			// cursor.
			DiskQuota.PropertyChanged += DiskQuota_PropertyChanged;

			IsPoeActivated = false;

			SetupNewAccountOption = new ObservableValueProperty<bool>();
			SetupSkipAccountOption = new ObservableValueProperty<bool>();
			SetupExistingAccountOption = new ObservableValueProperty<bool>();

			// Must run after the runner properties above are assigned, because the list captures
			// their current references.
			RegisterRunners();
		}

		void RegisterRunners()
		{
			// Only six runners are added, so Cancel terminates only these six; CreateSite and
			// DiskQuota are not in the list.
			m_taskRunners = new List<ITaskRunner>(15);
			m_taskRunners.Add(SystemCheck);
			m_taskRunners.Add(CameraSearch);
			m_taskRunners.Add(CameraNames);
			m_taskRunners.Add(ChooseSite);
			m_taskRunners.Add(OnlineAccountNew);
			m_taskRunners.Add(OnlineAccountExisting);
		}

		public WizardMode Mode
		{
			get { return m_wizardMode; }
		}

		/// <summary>
		/// Entry point for every page change. A navigation redirected by a Leave handler is
		/// remembered in lastNavigation. When the next call targets that redirect's GoToPage, the
		/// old page's Leave handler is not run a second time.
		/// </summary>
		public void Navigating(PageNavigation navigation)
		{
			// log
			FormatInvariantLogger.WriteInvariant(m_Log, "FRW navigation from {0} to {1}", navigation.OldPage, navigation.NewPage);

			// track first & last
			if (navigation.OldPage == Page.None) m_firstPage = navigation.NewPage;
			// Navigating to Page.None marks the end of the wizard, so the page being left is
			// recorded as the last one.
			if (navigation.NewPage == Page.None) m_lastPage = navigation.OldPage;

			// leaving page?
			if (lastNavigation == null || lastNavigation.GoToPage != navigation.NewPage)
			{
				// Leave handlers may set Cancel or GoToPage on the navigation, and the checks
				// below react to that.
				NavigationFrom(navigation);
			}

			// don't proceed?
			if (navigation.Cancel) return;

			// navigation was changed?
			if(navigation.IsChanged())
			{
				// A changed navigation gets no Enter handler here; it is kept so the follow-up
				// navigation to its target skips the Leave step.
				lastNavigation = navigation;
				return;
			}

			// reset
			NavigationTo(navigation);
			// Cleared only after a plain, unredirected move has entered its page.
			lastNavigation = null;
		}

		/// <summary>
		/// Dispatches to the Leave handler for the page being left; pages not listed here have no
		/// Leave handling.
		/// </summary>
		void NavigationFrom(PageNavigation navigation)
		{
			switch (navigation.OldPage)
			{
				case Page.GetStarted: LeaveGetStarted(navigation); break;
				case Page.OnlineSetupOptions: LeaveOnlineSetupOptions(navigation); break;
				case Page.OnlineSkipAccount: LeaveOnlineSkipAccount(navigation); break;
				case Page.OnlineExistingAccount: LeaveOnlineExistingAccount(navigation); break;
				case Page.ChooseSite: LeaveChooseSite(navigation); break;
				case Page.OnlineNewAccount: LeaveOnlineNewAccount(navigation); break;
				case Page.PlugInBridge: LeavePlugInBridge(navigation); break;
				case Page.SystemCheck: LeaveSystemCheck(navigation); break;
				case Page.CreateSite: LeaveCreateSite(navigation); break;
				case Page.CameraSearch: LeaveCameraSearch(navigation); break;
				case Page.CameraNames: LeaveCameraNames(navigation); break;
				case Page.DiskQuota: LeaveDiskQuota(navigation); break;
				case Page.ThatsIt: LeaveThatsIt(navigation); break;
				case Page.Finish: LeaveFinish(navigation); break;
			}
		}

		/// <summary>
		/// Dispatches to the Enter handler for the page being shown; the result is always true.
		/// </summary>
		bool NavigationTo(PageNavigation navigation)
		{
			switch (navigation.NewPage)
			{
				case Page.GetStarted: EnterGetStarted(navigation); break;
				case Page.OnlineSetupOptions: EnterOnlineSetupOptions(navigation); break;
				case Page.OnlineSkipAccount: EnterOnlineSkipAccount(navigation); break;
				case Page.OnlineExistingAccount: EnterOnlineExistingAccount(navigation); break;
				case Page.ChooseSite: EnterChooseSite(navigation); break;
				case Page.OnlineNewAccount: EnterOnlineNewAccount(navigation); break;
				case Page.PlugInBridge: EnterPlugInBridge(navigation); break;
				case Page.SystemCheck: EnterSystemCheck(navigation); break;
				case Page.CreateSite: EnterCreateSite(navigation); break;
				case Page.CameraSearch: EnterCameraSearch(navigation); break;
				case Page.CameraNames: EnterCameraNames(navigation); break;
				case Page.DiskQuota: EnterDiskQuota(navigation); break;
				case Page.ThatsIt: EnterThatsIt(navigation); break;
				case Page.Finish: EnterFinish(navigation); break;
			}

			return true;
		}

		/// <summary>
		/// Returns true when the wizard should stay open. In any mode other than FirstRunWizard it
		/// stops all work without asking and returns false.
		/// </summary>
		public bool CancellingEx(Page currentPage)
		{
			if (m_wizardMode == WizardMode.FirstRunWizard)
				return CancellingFRW(currentPage);

			Cancel();
			return false;
		}


		bool CancellingFRW(Page currentPage)
		{

			// Relies on the Page enum order: leaving at or after ThatsIt counts as a finished
			// setup, so no confirmation is shown.
			if (currentPage >= Page.ThatsIt)
			{
				G.MainForm.bFirstRunWizardComplete = true;
			}
			else
			{
				// Retry keeps the wizard open (true); Cancel stops all work and exits the whole
				// application.
				DialogResult result = m_view.ShowModalMessageBox(
						FirstRunWizardResources.ConfirmSetupCancelationDlgText,
						FirstRunWizardResources.ConfirmSetupCancelationDlgCaption,
						MessageBoxButtons.RetryCancel,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button1);

				if (result == DialogResult.Retry)
				{
					return true;
				}

				Cancel();
				G.SystemTray.ExitApplication();
			}

			return false;
		}

		/// <summary>
		/// Asks Yes/No; Yes stops all work and returns false so the wizard may close, and No
		/// returns true so the user stays.
		/// </summary>
		public bool Cancelling()
		{
			var cancelled = false;

			var result = m_view.ShowModalMessageBox(
				FirstRunWizardResources.CancelPrompt,
				FirstRunWizardResources.MessageCaption,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1);

			if (result == DialogResult.Yes)
			{
				Cancel();
			}
			else
			{
				// stay
				cancelled = true;
			}
			return cancelled;
		}

		/// <summary>
		/// Stops the running background job first, then calls Terminate on each registered runner.
		/// </summary>
		public void Cancel()
		{
			// cancel background task
			CancelBackgroundTask();

			// cancel task runners
			foreach (var runner in m_taskRunners)
			{
				runner.Terminate();
			}
		}

		void CancelBackgroundTask()
		{
			// The field is cleared before CancelAsync, so a repeated call finds nothing to cancel.
			var bg = m_backgroundTaskStatus;
			m_backgroundTaskStatus = null;
			if (bg != null)
			{
				bg.CancelAsync();
			}
			// The cursor is reset even when no job was running.
			m_view.Cursor = Cursors.Default;
		}

		public bool CanMoveNext
		{
			get { return m_canMoveNext; }
			// A false value is always accepted; true is refused only when m_selectedPage equals a
			// recorded last page. The event is raised only on a real change.
			set
			{
				if (m_canMoveNext != value)
				{
					// can't set true if this is last page
					if (value && m_selectedPage == m_lastPage && m_lastPage != Page.None)
						return;

					m_canMoveNext = value;
					RaisePropertyChangedEvent("CanMoveNext");
				}
			}
		}

		public bool CanMoveBack
		{
			get { return m_canMoveBack; }
			// Mirror of CanMoveNext: true is refused only when m_selectedPage equals a recorded
			// first page.
			set
			{
				if (m_canMoveBack != value)
				{
					// can't set true if this is first page
					if (value && m_selectedPage == m_firstPage && m_firstPage != Page.None)
						return;

					m_canMoveBack = value;
					RaisePropertyChangedEvent("CanMoveBack");
				}
			}
		}

		public WhereAmI WhereAmI { get; set; }
		
		public ObservableValueProperty<bool> UsingPoeVisible { get; private set; }

		public bool IsPoeActivated { get; private set; }

		/// <summary>
		/// From the bridge page this jumps forward to CreateSite, which LeavePlugInBridge reads as
		/// activating PoE. From the skip-account page it goes back to setup options. The flag tells
		/// LeaveOnlineSkipAccount to route Back there instead of to the bridge page. Any other page
		/// only clears the flag.
		/// </summary>
		internal void GoUsePoE(Page activePage)
		{
			m_onSkipAccountBackPressed = false;

			if (activePage == Page.PlugInBridge)
			{
				m_view.MoveNextTo(Page.CreateSite);
			}
			else if (activePage == Page.OnlineSkipAccount)
			{
				m_onSkipAccountBackPressed = true;
				m_view.MoveBackTo(Page.OnlineSetupOptions);
			}
		}

		/// <summary>
		/// Returning to the start resets PoE state and disables Back, since this is the opening
		/// page.
		/// </summary>
		void EnterGetStarted(PageNavigation navigation)
		{
			UsingPoeVisible.Value = false;
			IsPoeActivated = false;
			CanMoveBack = false;
			CanMoveNext = true;

			SetupCurrentStep(Step.One);
		}

		void LeaveGetStarted(PageNavigation navigation)
		{
			CanMoveBack = true;
		}

		public IOnlineAccount<OnlineAccount> OnlineAccountExisting { get; set; }
		public IOnlineAccountNew<OnlineAccountNew> OnlineAccountNew { get; set; }

		public ObservableValueProperty<bool> SetupNewAccountOption { get; set; }
		public ObservableValueProperty<bool> SetupExistingAccountOption { get; set; }
		public ObservableValueProperty<bool> SetupSkipAccountOption { get; set; }

		/// <summary>
		/// Clearing m_selectedPage lets LeaveOnlineSetupOptions work the choice out from the radio
		/// values unless a radio handler records one first.
		/// </summary>
		internal void EnterOnlineSetupOptions(PageNavigation navigation)
		{
			m_skipAccount = false;
			m_selectedPage = Page.None;

			m_view.DefaultButtons = true;

			SetupCurrentStep(Step.One);
			CanMoveNext = true;

			// Handlers are attached before the defaults below are set, so those assignments pass
			// through the same handlers as a click would.
			AttachSetupAccountEventHandlers();

			// look at radio button defaults
			if (!String.IsNullOrEmpty(m_onlineManager.UserName))
			{
				// A stored user name preselects the existing-account option. Otherwise only a
				// forward arrival preselects new account, and coming back keeps the earlier radio
				// values.
				SetupNewAccountOption.Value = false;
				SetupExistingAccountOption.Value = true;
				SetupSkipAccountOption.Value = false;
			}
			else if (navigation.Direction == PageDirection.Next)
			{
				SetupNewAccountOption.Value = true;
				SetupExistingAccountOption.Value = false;
				SetupSkipAccountOption.Value = false;
			}
		}

		internal void LeaveOnlineSetupOptions(PageNavigation navigation)
		{
			// Detached so that radio changes made by later pages cannot alter the recorded choice.
			DetachSetupAccountEventHandlers();

			if (m_selectedPage == Page.None)
			{
				// Precedence when no handler decided: new account, then existing account, else
				// skip.
				m_selectedPage = SetupNewAccountOption.Value ? Page.OnlineNewAccount :
					SetupExistingAccountOption.Value ? Page.OnlineExistingAccount :
					Page.OnlineSkipAccount;
			}

			// Going back needs no redirect or internet check.
			if (navigation.Direction == PageDirection.Back)
				return;

			CanMoveNext = true;

			navigation.GoToPage = m_selectedPage;

			// Skipping needs no connection; for the account options the internet is checked and a
			// prompt appears only when it fails.
			if (m_selectedPage == Page.OnlineSkipAccount || m_onlineManager.CheckInternet())
				return;

			var result = m_view.ShowModalMessageBox(
				FirstRunWizardResources.NoInternetForOnlineAccount,
				FirstRunWizardResources.MessageCaption,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1);

			// Yes abandons online setup: the move goes to the bridge page and online credentials
			// are cleared. For example, choosing existing account with no connection and answering
			// Yes lands on PlugInBridge.
			m_skipAccount = result == DialogResult.Yes;

			if (m_skipAccount)
			{
				navigation.GoToPage = Page.PlugInBridge;
				ApplyNoOnlineAccountMode();
			}
			else
			{
				// don't change page
				navigation.Cancel = true;
				// The page stays, so the radio handlers detached above must be reattached.
				AttachSetupAccountEventHandlers();
			}
		}

		void EnterOnlineSkipAccount(PageNavigation navigation)
		{
			// Default buttons are turned off on this page and restored in LeaveOnlineSkipAccount.
			SetupCurrentStep(Step.Two);
			m_view.DefaultButtons = false;
			m_onSkipAccountBackPressed = false;

			if (navigation.Direction == PageDirection.Next)
			{
				m_selectedPage = Page.OnlineSkipAccount;
			}
		}

		void LeaveOnlineSkipAccount(PageNavigation navigation)
		{
			m_view.DefaultButtons = true;

			// back or next?
			if (navigation.Direction == PageDirection.Next)
			{
				// sign up for account
				navigation.GoToPage = Page.OnlineNewAccount;
			}
			else if (navigation.Direction == PageDirection.Back)
			{
				// Only a Back issued through GoUsePoE returns to setup options; the plain Back
				// button goes to the bridge page.
				navigation.GoToPage = m_onSkipAccountBackPressed
					? Page.OnlineSetupOptions
					: Page.PlugInBridge;
			}

			// skip account?
			m_skipAccount = navigation.GoToPage == Page.PlugInBridge;

			// show PoE page?
			if (m_skipAccount)
			{
				ApplyNoOnlineAccountMode();
			}

			m_onSkipAccountBackPressed = false;
		}

		/// <summary>
		/// Turns off remote viewing and wipes stored credentials and every site selection, so
		/// nothing from an earlier account survives.
		/// </summary>
		void ApplyNoOnlineAccountMode()
		{
			m_onlineManager.Enabled = false;
			m_onlineManager.UserName = null;
			m_onlineManager.Password = null;

			m_onlineManager.NoOnlineAccountMode = true;
			m_onlineManager.SiteManager.ActiveSite = null;
			m_onlineManager.SiteManager.LastActiveSiteId = null;
			m_onlineManager.SiteManager.LastActiveSiteName = null;
		}

		internal void EnterOnlineNewAccount(PageNavigation navigation)
		{
			// In account-creation-only mode this is the first page, so Back is disabled.
			if (m_wizardMode == WizardMode.CreateAccont)
			{
				CanMoveBack = false;
			}

			// The radios are set directly and m_selectedPage is recorded here, since the radio
			// handlers may not be attached on this path.
			if (navigation.Direction == PageDirection.Next || navigation.Direction == PageDirection.Reload)
			{
				SetupNewAccountOption.Value = true;
				SetupExistingAccountOption.Value = false;
				SetupSkipAccountOption.Value = false;

				m_selectedPage = Page.OnlineNewAccount;
			}

			OnlineAccountNew.Initialize();
		}

		internal void LeaveOnlineNewAccount(PageNavigation navigation)
		{
			if (navigation.Direction == PageDirection.Next)
			{
				m_selectedPage = Page.OnlineNewAccount;

				// The move forward is held back until the creation task has finished successfully.
				// The completion handler then calls MoveNextTo to navigate again.
				if (OnlineAccountNew.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
				{
					// don't leave page until background task is complete
					navigation.Cancel = true;

					// run task and return
					OnlineCreateAccount();
				}
			}
			else
			{
				// Going back abandons any creation in progress and always returns to setup
				// options.
				OnlineAccountNew.Terminate();
				navigation.GoToPage = Page.OnlineSetupOptions;
			}
		}

		void OnlineCreateAccount()
		{
			try
			{
				// clear message
				OnlineAccountNew.ErrorMessage = string.Empty;

				// validate
				m_view.Validate(Page.OnlineNewAccount);
				// Terms opt-in is checked in addition to the view's own validation.
				OnlineAccountNew.AsObject.ValidateTermsOptIn(OnlineAccountNew.AsObject.TermsOptIn);

				// validation errors? An entry in error (a confirmation that differs) gives the
				// validation message, as the error provider's reading of the account does where
				// the runtime has it (Mono's does not ask).
				if (OnlineAccountNew.AsObject.HasValidationErrors)
				{
					OnlineAccountNew.ErrorMessage = FirstRunWizardResources.ValidationError;
				}
				// The background job starts only when no error message has been set by validation.
				if (!OnlineAccountNew.HasErrorMessage)
				{
					// background task
					CanMoveNext = false;
					CanMoveBack = false;
					OnlineAccountNew.IsBusy = true;
					m_view.RunBackgroundWorkerAsync(status =>
						{
							status.TaskCompleted += CreateAccountAttemptCompleted;
							// Stored so Cancel can stop this job while it runs.
							m_backgroundTaskStatus = status;
							OnlineAccountNew.Run(status);
						});
				}
			}
			catch (Exception boom)
			{
				// Exceptions thrown before the job starts are logged and shown as a generic error.
				FormatInvariantLogger.WriteInvariant(m_Log, "Exception attempting to create new account. " + boom);
				OnlineAccountNew.ErrorMessage = FirstRunWizardResources.GenericNewAccountError;
			}
		}

		void CreateAccountAttemptCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Cancelled jobs and completions arriving after Dispose, when the runner properties
			// have been nulled, are ignored.
			if (e.Cancelled || IsDisposed)
				return;

			CanMoveNext = true;
			// Back stays off in account-creation-only mode, matching EnterOnlineNewAccount.
			CanMoveBack = m_wizardMode != WizardMode.CreateAccont;
			OnlineAccountNew.IsBusy = false;

			// error?
			if (e.Error != null)
			{
				string message = null;
				if (e.Error is ModelException)
				{
					message = ((ModelException) e.Error).UserMessage;
				}

				// A ModelException's user message is shown when non-empty; any other failure gets
				// the generic text.
				OnlineAccountNew.ErrorMessage = !String.IsNullOrEmpty(message)
					? message
					: FirstRunWizardResources.GenericNewAccountError;
			}
			else if (!OnlineAccountNew.HasErrorMessage && OnlineAccountNew.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
			{
				// succeeded
				OnlineAccountNew.Terminate();

				// Moving on requires both no error message and a completed task status.
				m_view.MoveNextTo(Page.PlugInBridge);
			}
		}

		internal void EnterOnlineExistingAccount(PageNavigation navigation)
		{
			SetupCurrentStep(Step.Two);

			if (navigation.Direction == PageDirection.Next)
			{
				m_selectedPage = Page.OnlineExistingAccount;
			}

			OnlineAccountExisting.Initialize();
		}

		internal void LeaveOnlineExistingAccount(PageNavigation navigation)
		{
			if (navigation.Direction == PageDirection.Next)
			{
				// Same hold-and-run pattern as the new-account page: navigation is cancelled and
				// the view is moved on to ChooseSite when login succeeds.
				if (OnlineAccountExisting.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
				{
					// don't leave page until background task is complete
					navigation.Cancel = true;

					// run task and return
					OnlineLogIn();
				}
			}
			else
			{
				OnlineAccountExisting.Terminate();
				navigation.GoToPage = Page.OnlineSetupOptions;
			}
		}

		void OnlineLogIn()
		{
			try
			{
				// clear message
				OnlineAccountExisting.ErrorMessage = null;

				// validate
				m_view.Validate(Page.OnlineExistingAccount);

				// validation errors?
				if (!OnlineAccountExisting.HasErrorMessage)
				{
					// background task
					CanMoveNext = false;
					CanMoveBack = false;
					OnlineAccountExisting.IsBusy = true;
					m_view.RunBackgroundWorkerAsync(status =>
						{
							status.TaskCompleted += LogInAttemptCompleted;
							m_backgroundTaskStatus = status;
							OnlineAccountExisting.Run(status);
						});
				}
			}
			catch (Exception boom)
			{
				FormatInvariantLogger.WriteInvariant(m_Log, "Exception attempting to log in to online. " + boom);
				OnlineAccountExisting.ErrorMessage = FirstRunWizardResources.GenericLogInError;
			}
		}

		void LogInAttemptCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled || IsDisposed)
				return;

			CanMoveNext = true;
			CanMoveBack = true;
			OnlineAccountExisting.IsBusy = false;

			// error?
			if (e.Error != null)
			{
				FormatInvariantLogger.WriteInvariant(m_Log, "Exception attempting to log in to online. " + e.Error);
				OnlineAccountExisting.ErrorMessage = FirstRunWizardResources.GenericLogInError;
			}

			// Unlike account creation, success here is judged by the absence of an error message
			// alone, without checking the task status.
			if (!OnlineAccountExisting.HasErrorMessage)
			{
				// succeeded
				OnlineAccountExisting.Terminate();

				m_view.MoveNextTo(Page.ChooseSite);
			}
		}

		void AttachSetupAccountEventHandlers()
		{
			SetupNewAccountOption.PropertyChanged += OnSetupNewAccountSelected;
			SetupExistingAccountOption.PropertyChanged += OnSetupExistingAccountSelected;
			SetupSkipAccountOption.PropertyChanged += OnSetupSkipAccountSelected;
		}

		void DetachSetupAccountEventHandlers()
		{
			SetupNewAccountOption.PropertyChanged -= OnSetupNewAccountSelected;
			SetupExistingAccountOption.PropertyChanged -= OnSetupExistingAccountSelected;
			SetupSkipAccountOption.PropertyChanged -= OnSetupSkipAccountSelected;
		}

		/// <summary>
		/// The three radio handlers keep the options mutually exclusive and record the matching
		/// page and skip flag. They do not inspect the new value, so any change event on an option
		/// selects that option's page.
		/// </summary>
		void OnSetupNewAccountSelected(object sender, PropertyChangedEventArgs args)
		{
			m_skipAccount = false;
			m_selectedPage = Page.OnlineNewAccount;

			SetupExistingAccountOption.Value = false;
			SetupSkipAccountOption.Value = false;
		}

		void OnSetupExistingAccountSelected(object sender, PropertyChangedEventArgs args)
		{
			m_skipAccount = false;
			m_selectedPage = Page.OnlineExistingAccount;

			SetupNewAccountOption.Value = false;
			SetupSkipAccountOption.Value = false;
		}

		void OnSetupSkipAccountSelected(object sender, PropertyChangedEventArgs args)
		{
			m_skipAccount = true;
			m_selectedPage = Page.OnlineSkipAccount;

			SetupNewAccountOption.Value = false;
			SetupExistingAccountOption.Value = false;
		}


		void EnterChooseSite(PageNavigation navigation)
		{
			ChooseSite.Initialize();

			// Turned off each time the page is entered, so the user must make the site choice.
			ChooseSite.AutomaticallySelectLastActiveSite = false;

			if (navigation.Direction == PageDirection.Next)
			{
				// Arriving forward defaults to creating a new site; coming back keeps the previous
				// option.
				ChooseSite.ChooseCreateNewSiteOption = true;
			}
			
			// Subscribed for the busy cursor and removed in LeaveChooseSite. A cancelled Leave
			// returns before the removal because the page stays.
			ChooseSite.PropertyChanged += OnChooseSitePropertyChanged;

			ChooseSite.Refresh();

			SetupCurrentStep(Step.Three);
		}

		void LeaveChooseSite(PageNavigation navigation)
		{
			if (navigation.Direction == PageDirection.Next)
			{
				if (ChooseSite.ChooseUseExistingSiteOption)
				{
					// validate
					if (!ChooseSite.IsValid || !ChooseSite.SelectExistingSite())
					{
						navigation.Cancel = true;
						ChooseSite.Refresh();
						return;
					}
					// Reusing a site skips the bridge and site-creation pages.
					navigation.GoToPage = Page.CameraSearch;
				}
				else
				{
					navigation.GoToPage = Page.PlugInBridge;
				}
			}
			else
			{
				// back to existing account page
				navigation.GoToPage = Page.OnlineExistingAccount;
			}

			ChooseSite.Terminate();
			ChooseSite.PropertyChanged -= OnChooseSitePropertyChanged;
		}

		void OnChooseSitePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsBusy")
			{
				OnBusyPropertyChanged(sender, e);
			}
		}

		/// <summary>
		/// Each entry restarts with the router variant of the instructions and shows the PoE
		/// option.
		/// </summary>
		internal void EnterPlugInBridge(PageNavigation navigation)
		{
			SetupCurrentStep(Step.Three);
			m_routerInstructions = true;
			SetBridgeInstructions();
			IsPoeActivated = false;
			UsingPoeVisible.Value = true;
		}

		void LeavePlugInBridge(PageNavigation navigation)
		{
			UsingPoeVisible.Value = false;
			// True only for a forward move to CreateSite, which is the jump GoUsePoE makes.
			IsPoeActivated = (navigation.Direction == PageDirection.Next) && (navigation.NewPage == Page.CreateSite);

			if (navigation.Direction == PageDirection.Back)
			{
				// Back returns to site selection on the existing-account path and to setup options
				// on every other path.
				navigation.GoToPage = m_selectedPage == Page.OnlineExistingAccount ? Page.ChooseSite : Page.OnlineSetupOptions;
			}
		}

		void SetBridgeInstructions()
		{
			if (m_routerInstructions)
			{
				BridgeInstructions = FirstRunWizardResources.PlugBridgeIntoRouterInstructions;
				// Both branches replace BridgeImage, whose setter disposes the previous picture.
				BridgeImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.FirstRunWizard.BridgeToRouter.png");
			}
			else
			{
				BridgeInstructions = FirstRunWizardResources.PlugBridgeIntoPCInstructions;
				BridgeImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.FirstRunWizard.BridgeToPC.png");
			}
		}

		/// <summary>
		/// Switches between router and PC instructions, reloading both the text and the picture.
		/// </summary>
		internal void ToggleBridge()
		{
			m_routerInstructions = !m_routerInstructions;
			SetBridgeInstructions();
		}

		public string BridgeInstructions
		{
			get { return m_bridgeInstructions; }
			set
			{
				if (m_bridgeInstructions != value)
				{
					m_bridgeInstructions = value;
					RaisePropertyChangedEvent("BridgeInstructions");
				}
			}
		}

		public Image BridgeImage
		{
			get { return m_bridgeImage; }
			set
			{
				// Subscribers are notified of the new image before the old one is disposed.
				if (!ReferenceEquals(m_bridgeImage, value))
				{
					Image old = m_bridgeImage;
					m_bridgeImage = value;
					RaisePropertyChangedEvent("BridgeImage");
					old.TryDispose();
				}
			}
		}

		public SystemCheckViewModel SystemCheck { get; private set; }

		public void EnterSystemCheck(PageNavigation navigation)
		{
			// The check runs only on a forward arrival, so returning here keeps the previous
			// results. The first run sets TestTask.Pass to false and RetrySystemCheck sets it to
			// true.
			if (navigation.Direction == PageDirection.Next)
			{
				// run actual system check
				TestTask.Pass = false;

				RunSystemCheck();
			}
		}

		public void LeaveSystemCheck(PageNavigation navigation)
		{
			// check system check
			if (navigation.Direction == PageDirection.Next)
			{
				// problems found?
				if (SystemCheck.Problems.Count > 0)
				{
					var result = m_view.ShowModalMessageBox(
						FirstRunWizardResources.SystemCheckIgnoreProblems,
						FirstRunWizardResources.MessageCaption,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button1);

					// hold up, hold up
					if (result == DialogResult.No)
					{
						navigation.Cancel = true;
						return;
					}
				}
			}

			// Reached on Back and on confirmed Next, but not when the user chose to stay.
			SystemCheck.Terminate();
		}

		public void RetrySystemCheck()
		{
			// run actual system check
			TestTask.Pass = true;

			RunSystemCheck();
		}

		void RunSystemCheck()
		{
			// Navigation stays disabled until SystemCheck_Completed re-enables it.
			CanMoveNext = false;
			CanMoveBack = false;
			SystemCheck.Initialize();

			m_view.RunBackgroundWorkerAsync(status =>
				{
					m_backgroundTaskStatus = status;
					SystemCheck.Run(status);
				});
		}

		void SystemCheck_Completed(object sender, EventArgs e)
		{
			// Clears the stored status so a later Cancel does not try to stop a finished job.
			m_backgroundTaskStatus = null;
			CanMoveNext = true;
			CanMoveBack = true;
		}

		public ICreateSite CreateSite { get; set; }

		void EnterCreateSite(PageNavigation navigation)
		{
			// first time here?
			if (navigation.Direction == PageDirection.Next || navigation.Direction == PageDirection.Reload)
			{
				// Initialization and clearing of system-check problems happen only when arriving
				// forward or reloading, so coming back preserves the form.
				CreateSite.Initialize();
				SystemCheck.Problems.Clear();
				// This overwrites the account path, so later routing in LeaveDiskQuota and
				// LeaveFinish treats this run as not using an existing account.
				m_selectedPage = Page.CreateSite;
			}

			// clear message
			CreateSite.ErrorMessage = string.Empty;
		}

		void LeaveCreateSite(PageNavigation navigation)
		{
			if (m_wizardMode == WizardMode.FindCamera)
			{
				if (navigation.Direction == PageDirection.Next)
				{
					// Just get the count for the Find Cameras mode
					G.CameraMgr.u8NumCamerasExpected = (byte)CreateSite.NumberOfCameras;
				}
			}
			else
			{
				if (navigation.Direction == PageDirection.Next)
				{
					m_selectedPage = Page.CreateSite;

					// Same hold-and-run pattern as account creation; CreateSiteAttemptCompleted
					// moves the view on to CameraSearch.
					if (CreateSite.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
					{
						// don't leave page until background task is complete
						navigation.Cancel = true;

						// run task and return
						CreateNewSite();
					}
				}
				else if (IsPoeActivated)
				{
					// if in PoE mode from back button press, force page
					navigation.GoToPage = Page.PlugInBridge;
				}
			}
		}

		void CreateNewSite()
		{
			try
			{
				// clear message
				CreateSite.ErrorMessage = string.Empty;

				// validate
				m_view.Validate(Page.CreateSite);

				// validation errors?
				if (!CreateSite.HasValidationErrors)
				{
					// background task
					CanMoveNext = false;
					CanMoveBack = false;
					CreateSite.IsBusy = true;
					m_view.RunBackgroundWorkerAsync(status =>
						{
							status.TaskCompleted += CreateSiteAttemptCompleted;
							m_backgroundTaskStatus = status;
							CreateSite.Run(status);
						});
				}
			}
			catch (Exception boom)
			{
				FormatInvariantLogger.WriteInvariant(m_Log, "Exception attempting to create new site. " + boom);
				CreateSite.ErrorMessage = Resources.Site_Error_CreateNew;
			}
		}

		void CreateSiteAttemptCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled || IsDisposed)
				return;

			CanMoveNext = true;
			CanMoveBack = true;
			CreateSite.IsBusy = false;

			// error?
			if (e.Error != null)
			{
				FormatInvariantLogger.WriteInvariant(m_Log, "Exception attempting to create new site. {0}", e.Error);
				CreateSite.ErrorMessage = Resources.Site_Error_CreateNew;
			}

			// The move forward depends on IsValid alone, whether or not the error branch above
			// ran.
			if (CreateSite.IsValid)
			{
				// succeeded
				m_view.MoveNextTo(Page.CameraSearch);
			}
		}

		public CameraSearchViewModel CameraSearch { get; set; }

		void EnterCameraSearch(PageNavigation navigation)
		{
			// A search starts on every entry, from either direction. Unlike the other background
			// jobs it leaves the navigation buttons enabled.
			RunCameraSearch();
		}

		void LeaveCameraSearch(PageNavigation navigation)
		{
			if (navigation.Direction == PageDirection.Next)
			{
				// Confirm user wants to continue 
				if (!CameraSearch.AllCamerasFound)
				{
					var message = new StringBuilder();
					// Different message depending on if any found
					if (G.CameraMgr.u8NumCameras_Detected > 0)
					{
						message.Append(string.Format(FirstRunWizardResources.FindingFewCamerasFail, G.CameraMgr.u8NumCameras_Detected, G.CameraMgr.u8NumCamerasExpected));
					}
					else
					{
						message.Append(string.Format(FirstRunWizardResources.FindingAllCamerasFail, G.CameraMgr.u8NumCamerasExpected));
					}
					// In no-account mode, devices seen on a different account produce that note
					// instead of a security-key hint.
					if (G.RemoteViewing.NoOnlineAccountMode && DormeRaManager.DeviceIdsOnDifferentAccount.Count > 0)
					{
						message.Append(Environment.NewLine + FirstRunWizardResources.FindCamerasNoOnlineAccountModeFoundOther + Environment.NewLine + Environment.NewLine + FirstRunWizardResources.FindCamerasSecurityKeyWarning);
					}
					else
					{
						// The hint depends on whether the search used a password.
						if (!CameraSearch.UsingPassword)
						{
							message.Append(Environment.NewLine + FirstRunWizardResources.FindCamerasTryWithoutSecurityKeyMessage + Environment.NewLine + Environment.NewLine + FirstRunWizardResources.FindCamerasSecurityKeyWarning);
						}
						else
						{
							message.Append(Environment.NewLine + FirstRunWizardResources.FindCamerasTryWithSecurityKeyMessage + Environment.NewLine + Environment.NewLine + FirstRunWizardResources.FindCamerasSecurityKeyWarning);
						}
					}

					message.Append(Environment.NewLine + Environment.NewLine + Environment.NewLine + FirstRunWizardResources.FindCamerasIgnoreMissing + Environment.NewLine + Environment.NewLine);

					// present warning
					var result = m_view.ShowModalMessageBox(
						message.ToString(),
						FirstRunWizardResources.MessageCaption,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button1);

					// if confirmed stay on this page
					if (result == DialogResult.No)
					{
						// Answering No keeps the user here, and the search is not terminated.
						navigation.Cancel = true;
						return;
					}
				}
			}
			else
			{
				// go back
				if (m_selectedPage == Page.OnlineExistingAccount && ChooseSite.ChooseUseExistingSiteOption)
				{
					// return to site page if user is re-using a site
					navigation.GoToPage = Page.ChooseSite;
				}
			}

			CameraSearch.Terminate();
		}

		public void RetryCameraSearch()
		{
			RunCameraSearch();
		}

		void RunCameraSearch()
		{
			CameraSearch.Initialize();

			m_view.RunBackgroundWorkerAsync(status =>
				{
					m_backgroundTaskStatus = status;
					CameraSearch.Run(status);
				});
		}

		public ICameraNames CameraNames { get; set; }

		public void EnterCameraNames(PageNavigation navigation)
		{
			CameraNames.Initialize();
		}

		public void LeaveCameraNames(PageNavigation navigation)
		{
			// back or next?
			if (navigation.Direction == PageDirection.Next)
			{
				// check to see if the user is tryng to enable audio and has not accepted the audio/video disclaimer yet
				var isEnablingAudioWithoutAcceptingDisclaimer = !m_AudioDisclaimer.Accepted && CameraNames.IsAudioEnabled();

				// If the user is trying to enable audio and can't do so prevent them from leaving this page
				if (isEnablingAudioWithoutAcceptingDisclaimer && !m_AudioDisclaimer.CanEnableAudio())
				{
					// The user stays on this page, the audio choice is turned off and an
					// information box explains why.
					navigation.Cancel = true;
					navigation.GoToPage = Page.CameraNames;

					// Force the camera names page audio setting back to false
					CameraNames.ResetAudio();

					m_modalMessages.ShowModalMessageBox(Resources.CameraAudio_YouHaveChosenNoAudio_InfoMsg,
									Resources.ApplicationName,
									MessageBoxButtons.OK,
									MessageBoxIcon.Asterisk,
									MessageBoxDefaultButton.Button1);
				}
				else
				{	
					//Continue to do the camera name commit
					CameraNames.TryCommit();
				}
			}
			// Terminate runs on every exit from this handler, including the cancelled case.
			CameraNames.Terminate();
		}

		public DiskQuota DiskQuota { get; set; }

		internal void EnterDiskQuota(PageNavigation navigation)
		{
			SetupCurrentStep(Step.Three);
			DiskQuota.Initialize();
		}

		internal void LeaveDiskQuota(PageNavigation navigation)
		{
			if (navigation.Direction == PageDirection.Next)
			{
				// A failed commit keeps the user on this page.
				if (!DiskQuota.TryCommit())
				{
					navigation.Cancel = true;
					return;
				}

				// skip qos page if we're not coming from existing account
				if (navigation.NewPage == Page.Finish)
				{
					// A navigation already headed for Finish keeps that target. Otherwise the
					// existing-account path goes to Finish and every other path goes to ThatsIt.
					navigation.GoToPage = Page.Finish;
				}
				else
				{
					//If we are using existing account and had username, then go on to the finish page
					//Otherwise, continue on to the that's-it page
					navigation.GoToPage = m_selectedPage == Page.OnlineExistingAccount
						? Page.Finish
						: Page.ThatsIt;
				}
			}
		}

		void DiskQuota_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Both buttons follow the same rule: enabled only when the quota is valid and not
			// busy. For example, IsValid true with IsBusy true disables both.
			if (e.PropertyName == "IsValid" || e.PropertyName == "IsBusy")
			{
				// can't move forward or back if busy
				CanMoveBack = DiskQuota.IsValid && !DiskQuota.IsBusy;
				CanMoveNext = DiskQuota.IsValid && !DiskQuota.IsBusy;
			}

			if (e.PropertyName == "IsBusy")
			{
				OnBusyPropertyChanged(DiskQuota, e);
			}
		}

		void OnBusyPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Senders that are not task runners are ignored and leave the cursor unchanged.
			var sendingProperty = sender as ITaskRunner;

			if (sendingProperty != null)
			{
				m_view.Cursor = sendingProperty.IsBusy
					? Cursors.WaitCursor
					: Cursors.Default;
			}
		}


		void EnterThatsIt(PageNavigation navigation)
		{
			SetupCurrentStep(Step.Done);
		}

		void LeaveThatsIt(PageNavigation navigation)
		{
		}

		internal void EnterFinish(PageNavigation navigation)
		{
			SetupCurrentStep(Step.Done);
		}

		void LeaveFinish(PageNavigation navigation)
		{
			// skip qos page if we're not coming from existing account
			if (navigation.Direction == PageDirection.Back)
			{
				// Back returns to DiskQuota on the existing-account path; any other path keeps the
				// target the navigation already had.
				navigation.GoToPage = m_selectedPage == Page.OnlineExistingAccount
					? Page.DiskQuota
					: navigation.NewPage;
			}
		}

		internal void Help()
		{
			G.MainForm.ShowLocalizedHelp();
		}



		void SetupCurrentStep(Step value)
		{
			// Assigns only when the step actually differs.
			if (WhereAmI.CurrentStep != value)
			{
				WhereAmI.CurrentStep = value;
			}
		}

		/// <summary>
		/// Releases child view models, the bridge image and the radio properties, and unsubscribes
		/// from DiskQuota. Nulling the runner properties is why the completion handlers check
		/// IsDisposed first.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				OnlineAccountNew.TryDispose();
				OnlineAccountNew = null;

				OnlineAccountExisting.TryDispose();
				OnlineAccountExisting = null;

				CameraSearch.TryDispose();
				CameraSearch = null;

				CameraNames.TryDispose();
				CameraNames = null;

				ChooseSite.TryDispose();
				ChooseSite = null;

				m_bridgeImage.TryDispose();
				m_bridgeImage = null;

				SystemCheck.TryDispose();
				SystemCheck = null;

				WhereAmI = null;
				DiskQuota.PropertyChanged -= DiskQuota_PropertyChanged;
				SetupNewAccountOption.TryDispose();
				SetupNewAccountOption = null;
				SetupSkipAccountOption.TryDispose();
				SetupSkipAccountOption = null;
				SetupExistingAccountOption.TryDispose();
				SetupExistingAccountOption = null;

				m_taskRunners.Clear();
				m_taskRunners = null;
			}

			base.Dispose(disposing);
		}

		public IChooseSite ChooseSite { get; private set; }

		/// <summary>
		/// A navigation that a Leave handler redirected, held until the next navigation reaches its
		/// target; null otherwise.
		/// </summary>
		PageNavigation lastNavigation;
		bool m_canMoveNext;
		bool m_canMoveBack;
		/// <summary>
		/// Set by GoUsePoE so that leaving the skip-account page goes back to setup options;
		/// cleared on every entry to and exit from that page.
		/// </summary>
		bool m_onSkipAccountBackPressed;
		/// <summary>
		/// True when the user is continuing without an online account.
		/// </summary>
		bool m_skipAccount;
		/// <summary>
		/// True shows the plug-into-router instructions, false the plug-into-PC ones.
		/// </summary>
		bool m_routerInstructions;
		string m_bridgeInstructions;
		Image m_bridgeImage;
	}
}
