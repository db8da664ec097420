/*
 * Tests the first-run wizard's presenter, its account, site and sign-in models, and the sign-in
 * and change-site dialogs. WizardTests builds a WizardPresenter over a Fake view and a Fake
 * remote-viewing manager: member results are set through Values, events are fired through Raise,
 * and values the code writes through setters can be read back from the same Values. Go hands a
 * PageNavigation to the presenter's Navigating and returns it, so a test reads Cancel, GoToPage or
 * IsChanged. Message boxes are answered from a queue, and background work is only counted, never
 * run. Account models run on their own thread, and Answer raises the result event until that
 * thread ends. SignInDialogTests shows real dialogs modally on the UI thread against an
 * OnlineStandIns instance and drives their controls through Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Syriren.Core.Types.RemoteViewing;
using SyriRen.Werks;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Site;
using SyriRen.Werks.User;
using Xunit;
using TaskStatus = System.Threading.Tasks.TaskStatus;

namespace SyriRen.Tests
{
    /// <summary>
    /// The first-run wizard: its presenter's page routing, the account, site and sign-in models and
    /// their validators.
    /// </summary>
    [Collection("Program")]
    public class WizardTests
    {
        /// <summary>
        /// Resource base name of the wizard's texts; tests pass it with a key to ProgramSetUp.Text
        /// and compare against the result, so assertions follow the resources rather than literal
        /// English text.
        /// </summary>
        private const string Wizard = "SyriRen.Werks.FirstRunWizard.FirstRunWizardResources";
        private readonly Fake<IWizardView> m_view = new Fake<IWizardView>();
        private readonly Fake<IRemoteViewingManager> m_online = new Fake<IRemoteViewingManager>();
        /// <summary>
        /// Answers for the view's message boxes, taken in order. Queue.Dequeue throws
        /// InvalidOperationException on an empty queue, so a test must enqueue exactly one answer
        /// for each question it expects.
        /// </summary>
        private readonly Queue<DialogResult> m_answers = new Queue<DialogResult>();
        /// <summary>
        /// Texts of the questions asked, in order; tests check the first one or that none was asked
        /// at all.
        /// </summary>
        private readonly List<string> m_questions = new List<string>();
        /// <summary>
        /// Counts the calls to the view's RunBackgroundWorkerAsync. The work itself never runs, so
        /// a test can see that a task would start without waiting for it.
        /// </summary>
        private int m_backgroundTasks;

        public WizardTests()
        {
            // Called in every constructor, and xUnit makes a new instance for each test, so the
            // setup runs before each one.
            ProgramSetUp.Init();
            // args[0] is the message text. The question is recorded before the answer is taken, so
            // it is kept even when the queue is empty and Dequeue throws.
            m_view.Values["ShowModalMessageBox"] = (Func<object[], object>)(args =>
            {
                m_questions.Add((string)args[0]);
                return m_answers.Dequeue();
            });
            // Returns the count boxed as the call's result; the post-increment means the first
            // call returns 0.
            m_view.Values["RunBackgroundWorkerAsync"] = (Func<object[], object>)(args => m_backgroundTasks++);
        }

        /// <summary>
        /// The presenter gets null for the collaborators these tests never touch. Both site view
        /// models share the presenter's view and manager, so values set on m_online are seen by all
        /// three.
        /// </summary>
        private WizardPresenter NewPresenter(WizardMode mode = WizardMode.FirstRunWizard)
        {
            return new WizardPresenter(m_view.Object, mode, null, null, G.WerksEventLog, new ChooseSiteViewModel(m_view.Object, m_online.Object),
                                       new CreateSiteViewModel(m_view.Object, m_online.Object), null, new Fake<IAudioDisclaimer>().Object, null, m_online.Object);
        }

        /// <summary>
        /// The service's answer: the account drops one that comes while it is still starting the
        /// login, so it is repeated until the run ends.
        /// </summary>
        private void Answer(Thread run)
        {
            // At most 50 rounds of a 100 ms join, about five seconds in all. Each round in which
            // the thread is still running raises the result-changed event once more, and the loop
            // stops as soon as the join succeeds.
            for (int i = 0; i < 50 && !run.Join(100); i++)
            {
                m_online.Raise("OnRVLastResultTypeChanged", m_online.Object, EventArgs.Empty);
            }
            // Fails the test if the run is still going after every round.
            Assert.True(run.Join(0));
        }

        /// <summary>
        /// Navigating may set Cancel or GoToPage on the navigation it gets; returning it lets the
        /// caller see which of the two happened.
        /// </summary>
        private static PageNavigation Go(WizardPresenter presenter, Page from, Page to, PageDirection direction = PageDirection.Next)
        {
            var navigation = new PageNavigation(from, to, direction);
            presenter.Navigating(navigation);
            return navigation;
        }

        /// <summary>
        /// Builds a site manager from a settings block made by SettingsTests, with lastActive
        /// passed through as its last active site.
        /// </summary>
        private static SiteManager Sites(string lastActive)
        {
            return SettingsTests.RestoredSites(CPers.LatestVersionFileString, SettingsTests.SitesBlock(true, true, lastActive));
        }

        [Fact]
        public void Presenter_FirstRunWithoutAccount_GoesToTheBridgeWithOnlineTurnedOff()
        {
            m_online.Values["get_Enabled"] = true;
            m_online.Values["get_UserName"] = "ann@example.org";
            WizardPresenter presenter = NewPresenter();
            // Entering the first page starts step one, and Back is disabled there.
            Go(presenter, Page.None, Page.GetStarted);
            Assert.False(presenter.CanMoveBack);
            Assert.Equal(Step.One, presenter.WhereAmI.CurrentStep);

            // A known user name picks the existing account option; the user then skips the account.
            Go(presenter, Page.GetStarted, Page.OnlineSetupOptions);
            Assert.True(presenter.CanMoveBack);
            Assert.True(presenter.SetupExistingAccountOption.Value);
            // Skipping needs no internet (there is none here): the skip page comes next as it stands.
            presenter.SetupSkipAccountOption.Value = true;
            PageNavigation next = Go(presenter, Page.OnlineSetupOptions, Page.OnlineSkipAccount);
            // IsChanged false means GoToPage was left at the page asked for, so the navigation
            // goes ahead unchanged.
            Assert.False(next.Cancel || next.IsChanged());
            // Reaching the skip page moves the header to step two and marks step one as done.
            Assert.Equal(Step.Two, presenter.WhereAmI.CurrentStep);
            Assert.True(presenter.WhereAmI.Step1Done);

            // Going on without an account turns online off and forgets the account and site.
            Assert.Equal(Page.PlugInBridge, Go(presenter, Page.OnlineSkipAccount, Page.OnlineSetupOptions, PageDirection.Back).GoToPage);
            // Read back through Values: the presenter wrote Enabled false, UserName null and
            // NoOnlineAccountMode true through the manager's setters.
            Assert.Equal(new object[] { false, null, true }, new[] { m_online.Values["get_Enabled"], m_online.Values["get_UserName"], m_online.Values["get_NoOnlineAccountMode"] });
            Assert.Null(m_online.Object.SiteManager.LastActiveSiteId);
            // Arriving on the bridge page from the skip page shows the PoE option and the
            // plug-into-router instructions.
            Go(presenter, Page.OnlineSkipAccount, Page.PlugInBridge, PageDirection.Back);
            Assert.True(presenter.UsingPoeVisible.Value);
            Assert.Equal(ProgramSetUp.Text(Wizard, "PlugBridgeIntoRouterInstructions"), presenter.BridgeInstructions);

            // Back from the bridge returns to the options (no sign-in happened); the skip page's Next signs up.
            Assert.Equal(Page.OnlineSetupOptions, Go(presenter, Page.PlugInBridge, Page.OnlineSkipAccount, PageDirection.Back).GoToPage);
            // Leaving the bridge page hides the PoE option again.
            Assert.False(presenter.UsingPoeVisible.Value);
            Assert.Equal(Page.OnlineNewAccount, Go(presenter, Page.OnlineSkipAccount, Page.PlugInBridge).GoToPage);
            // No message box was shown anywhere in this path.
            Assert.Empty(m_questions);
        }

        [Fact]
        public void Presenter_AccountWithoutInternet_AsksFirstAndButtonsKeepTheirLimits()
        {
            // Nothing is preset on m_online here, so the options page falls back to the
            // new-account choice.
            WizardPresenter presenter = NewPresenter();
            Go(presenter, Page.None, Page.GetStarted);
            Go(presenter, Page.GetStarted, Page.OnlineSetupOptions);
            Assert.True(presenter.SetupNewAccountOption.Value);

            // No to the no-internet question cancels the move to the new-account page.
            m_answers.Enqueue(DialogResult.No);
            Assert.True(Go(presenter, Page.OnlineSetupOptions, Page.OnlineNewAccount).Cancel);
            Assert.Equal(ProgramSetUp.Text(Wizard, "NoInternetForOnlineAccount"), m_questions[0]);
            // The page stays and still takes the user's choice.
            presenter.SetupExistingAccountOption.Value = true;
            // Yes goes on without an account: the move is redirected to the bridge and no-account
            // mode is turned on.
            m_answers.Enqueue(DialogResult.Yes);
            Assert.Equal(Page.PlugInBridge, Go(presenter, Page.OnlineSetupOptions, Page.OnlineExistingAccount).GoToPage);
            Assert.Equal(true, m_online.Values["get_NoOnlineAccountMode"]);

            // Where the first page sets the choice (creating an account alone), Back cannot be
            // enabled on it; nor Next on the last page once it has been left.
            WizardPresenter createAccount = NewPresenter(WizardMode.CreateAccont);
            Go(createAccount, Page.None, Page.OnlineNewAccount);
            // The setter is ignored on the page that sets the choice; the getter still reports
            // false.
            createAccount.CanMoveBack = true;
            Assert.False(createAccount.CanMoveBack);
            // With the terms box ticked, Next from the account page is cancelled while exactly one
            // background task is started in its place.
            createAccount.OnlineAccountNew.AsObject.TermsOptIn = true;
            Assert.True(Go(createAccount, Page.OnlineNewAccount, Page.None).Cancel);
            Assert.Equal(1, m_backgroundTasks);
            // After the last page has been left, setting CanMoveNext has no effect.
            createAccount.CanMoveNext = true;
            Assert.False(createAccount.CanMoveNext);

            // A redirect to the page already asked for is no redirect.
            var navigation = new PageNavigation(Page.CreateSite, Page.CameraSearch, PageDirection.Next) { GoToPage = Page.CameraSearch };
            // GoToPage equal to the requested target does not count as a change.
            Assert.False(navigation.IsChanged());

            // Closing the first run asks first: Retry keeps the wizard open, as does No to cancelling.
            m_answers.Enqueue(DialogResult.Retry);
            // A true result means the closing is refused and the wizard stays open.
            Assert.True(presenter.CancellingEx(Page.CreateSite));
            m_answers.Enqueue(DialogResult.No);
            Assert.True(presenter.Cancelling());
            // Both queued answers were used, so two questions were asked.
            Assert.Empty(m_answers);
        }

        [Fact]
        public void Presenter_AfterTheDiskQuotaAnExistingAccountGoesToTheFinishOthersToThatsIt()
        {
            // The global video file manager is swapped for a fresh one and restored in finally, so
            // later tests of the collection see the previous instance again.
            var previous = G.VideoFileManager;
            G.VideoFileManager = new SyriRen.Werks.RecordedVideo.VideoFileManager();
            try
            {
                // Signed in to an existing account: the page after the disk quota is the finish,
                // from which Back returns to the disk quota.
                WizardPresenter signedIn = NewPresenter();
                // Entering the existing-account page records that path, and it decides the page
                // that follows the disk quota.
                Go(signedIn, Page.None, Page.OnlineExistingAccount);
                Assert.Equal(Page.Finish, Go(signedIn, Page.DiskQuota, Page.ThatsIt).GoToPage);
                Assert.Equal(Page.DiskQuota, Go(signedIn, Page.Finish, Page.ThatsIt, PageDirection.Back).GoToPage);

                WizardPresenter created = NewPresenter();
                Go(created, Page.None, Page.OnlineNewAccount);
                // On the new-account path, Next from the disk quota to ThatsIt is neither
                // cancelled nor redirected.
                PageNavigation next = Go(created, Page.DiskQuota, Page.ThatsIt);
                Assert.False(next.Cancel || next.IsChanged());
            }
            finally
            {
                G.VideoFileManager = previous;
            }
        }

        [Fact]
        public void NewAccount_AnUntouchedTermsBoxOrAConfirmationThatDiffersKeepsThePageWithTheValidationMessage()
        {
            // The manager's validators answer true, so only the model's own rules decide whether
            // the page can be left.
            m_online.Values["ValidateEmailUsername"] = true;
            m_online.Values["ValidatePassword"] = true;
            WizardPresenter presenter = NewPresenter(WizardMode.CreateAccont);
            Go(presenter, Page.None, Page.OnlineNewAccount);
            OnlineAccountNew account = presenter.OnlineAccountNew.AsObject;
            // Chained assignment gives the name and its confirmation the same value; the password
            // pair on the next line is set the same way.
            account.UserName = account.UserNameConfirm = "ann@example.org";
            account.Password = account.PasswordConfirm = "s3cret";
            account.FirstName = "Ann";
            account.LastName = "Lee";
            account.SecretAnswer = "Rex";

            // The terms box is still untouched: the page is kept, no task starts and the general
            // validation message is set.
            Assert.True(Go(presenter, Page.OnlineNewAccount, Page.None).Cancel);
            Assert.Equal(0, m_backgroundTasks);
            Assert.Equal(ProgramSetUp.Text(Wizard, "ValidationError"), account.ErrorMessage);

            account.TermsOptIn = true;
            // The confirmation differs from the password by one character, which is enough to keep
            // the page again.
            account.PasswordConfirm = "s3cre7";
            Assert.True(Go(presenter, Page.OnlineNewAccount, Page.None).Cancel);
            Assert.Equal(0, m_backgroundTasks);
            Assert.Equal(ProgramSetUp.Text(Wizard, "ValidationError"), account.ErrorMessage);

            // With every field valid, Next is still cancelled, but only because the background
            // task has started; the error message is cleared.
            account.PasswordConfirm = "s3cret";
            Assert.True(Go(presenter, Page.OnlineNewAccount, Page.None).Cancel);
            Assert.Equal(1, m_backgroundTasks);
            Assert.False(account.HasErrorMessage);
        }

        [Fact]
        public void ChooseSite_OffersTheLastActiveSiteAndMakesItActive()
        {
            // The restored sites name Cabin as the last active one.
            SiteManager sites = Sites(SettingsTests.Cabin);
            m_online.Values["get_SiteManager"] = sites;
            WizardPresenter presenter = NewPresenter();
            Go(presenter, Page.None, Page.ChooseSite);
            var choose = (ChooseSiteViewModel)presenter.ChooseSite;
            Assert.True(choose.ChooseUseExistingSiteOption);
            // The last active site is selected, at index 1 of the shown list.
            Assert.Equal(1, choose.SelectedSiteIndex);
            // Against a restored manager the refresh completes without any event being raised.
            Assert.Equal(TaskStatus.RanToCompletion, choose.Status);

            // Next from ChooseSite is redirected to the camera search; the chosen site becomes
            // active and automatic selection of the last active site is turned off.
            Assert.Equal(Page.CameraSearch, Go(presenter, Page.ChooseSite, Page.PlugInBridge).GoToPage);
            Assert.Equal("Cabin", sites.ActiveSite.SiteName);
            Assert.False(sites.AutomaticallySelectLastActiveSite);

            // Without a last active site the first site with cameras is offered.
            m_online.Values["get_SiteManager"] = Sites("");
            // Built directly rather than through the presenter; Initialize comes before Refresh,
            // as in the other site tests.
            var first = new ChooseSiteViewModel(m_view.Object, m_online.Object);
            first.Initialize();
            first.Refresh();
            Assert.Equal(0, first.SelectedSiteIndex);
            Assert.Contains("Porch", first.SelectedSiteCameras);
        }

        [Fact]
        public void ChooseSite_NoSitesAndFailedRefreshOffersANewSiteAndNamesTheCause()
        {
            // A site manager with nothing set up: Refresh leaves the model busy until
            // RefreshedSites is raised.
            var siteManager = new Fake<ISiteManager>();
            m_online.Values["get_SiteManager"] = siteManager.Object;
            var choose = new ChooseSiteViewModel(m_view.Object, m_online.Object);
            choose.Initialize();
            choose.Refresh();
            Assert.True(choose.IsBusy);
            // With no sites known the create-new option is chosen, even before the refresh has
            // ended.
            Assert.True(choose.ChooseCreateNewSiteOption);

            // The event carries a TimeoutException as its error; the model ends faulted, stays on
            // create-new and shows the internet-problem message.
            siteManager.Raise("RefreshedSites", siteManager.Object, new RefreshSitesEventArgs(new TimeoutException(), false, false));
            Assert.False(choose.IsBusy);
            Assert.Equal(TaskStatus.Faulted, choose.Status);
            Assert.True(choose.ChooseCreateNewSiteOption);
            Assert.Equal(ProgramSetUp.Text(Wizard, "FRW_InternetProblem_Msg"), choose.ErrorMessage);
        }

        [Fact]
        public void ChooseSite_RefreshedListIsMergedIntoTheShownOne()
        {
            var siteManager = new Fake<ISiteManager>();
            // No active site, so nothing is preselected from it.
            siteManager.Values["get_ActiveSite"] = null;
            ISite home = new Site(Guid.NewGuid(), "Home"), cabin = new Site(Guid.NewGuid(), "Cabin"), shed = new Site(Guid.NewGuid(), "Shed");
            siteManager.Values["get_Sites"] = new List<ISite> { home, cabin, shed };
            m_online.Values["get_SiteManager"] = siteManager.Object;
            var choose = new ChooseSiteViewModel(m_view.Object, m_online.Object);
            choose.Initialize();
            choose.Refresh();
            // Kept so the test can check that the refreshed list reuses this same item.
            SiteInfo shown = choose.ExistingSites[0];

            // Shown items are refreshed in place, missing ones removed.
            home.SiteName = "Home 2";
            // Shed is dropped from the refreshed list and Home has been renamed.
            siteManager.Values["get_Sites"] = new List<ISite> { home, cabin };
            siteManager.Raise("RefreshedSites", siteManager.Object, new RefreshSitesEventArgs(null, true, false));
            Assert.Equal(new[] { "Home 2", "Cabin" }, choose.ExistingSites.Select(site => site.Name));
            // The item is the same instance, updated in place with the new name.
            Assert.Same(shown, choose.ExistingSites[0]);
            Assert.Equal(TaskStatus.RanToCompletion, choose.Status);
        }

        [Fact]
        public void ItemsUpdater_KeepsTheItemsOfKnownModelsMakesNewOnesAndHandsBackTheRest()
        {
            // Problems that differ only by title; a new instance is made on every call.
            Func<string, TaskProblem> problem = title => new TaskProblem(title, "sub", "help");
            var deleted = new List<Control>();
            // The updater reads a control's model from its Tag, writes a model into a Tag, makes a
            // new control with the model as Tag and its title as Text, and passes the controls it
            // drops to deleted.AddRange.
            var updater = new UIItemsListUpdater<Control, TaskProblem>(control => control == null ? null : (TaskProblem)control.Tag, (control, model) => control.Tag = model,
                                                                        model => new Control { Tag = model, Text = model.Title }, deleted.AddRange);
            // With no shown controls every model gets a new control, in model order.
            Control[] shown = updater.SoftUpdate(null, new[] { problem("Router"), problem("Adapter"), problem("Camera") });
            // Worked: Camera matches shown[2] and Router shows[0], although both are new
            // TaskProblem instances, so matching is not by reference; Power gets a new control,
            // and Adapter's control, shown[1], is handed back.
            Control[] updated = updater.SoftUpdate(shown, new[] { problem("Camera"), problem("Router"), problem("Power") });
            Assert.Equal(new[] { shown[2], shown[0] }, updated.Take(2));
            Assert.Equal("Power", updated[2].Text);
            Assert.Equal(new[] { shown[1] }, deleted);
            // An empty model list gives an empty array.
            Assert.Empty(updater.SoftUpdate(updated, new TaskProblem[0]));
        }

        [Fact]
        public void WizardGuard_OnlyTheFirstHolderRunsTheWizardUntilReleased()
        {
            // TryLock returns a guard whether or not it got the lock; LockedByThis tells which.
            using (SingletonGuard<WizardForm.FirstRunWizardGuard> first = SingletonGuard<WizardForm.FirstRunWizardGuard>.TryLock())
            {
                Assert.True(first.LockedByThis);
                // A second TryLock while the first guard holds the lock does not get it.
                SingletonGuard<WizardForm.FirstRunWizardGuard> second = SingletonGuard<WizardForm.FirstRunWizardGuard>.TryLock();
                Assert.False(second.LockedByThis);
                // Disposing a guard that never held the lock, even twice, leaves the first
                // holder's lock in place.
                second.Dispose();
                second.Dispose();
                Assert.True(SingletonGuard<WizardForm.FirstRunWizardGuard>.LockedByOther);
                // Each guard type argument has its own lock, so the create-site wizard is not
                // blocked.
                Assert.False(SingletonGuard<WizardForm.CreateSiteWizardGuard>.LockedByOther);
            }
            // Disposing the first guard at the end of its using block releases the lock.
            Assert.False(SingletonGuard<WizardForm.FirstRunWizardGuard>.LockedByOther);
            using (SingletonGuard<WizardForm.FirstRunWizardGuard> next = SingletonGuard<WizardForm.FirstRunWizardGuard>.TryLock())
            {
                Assert.True(next.LockedByThis);
            }
        }

        [Fact]
        public void CreateSite_InvalidNameKeepsThePageAndStartsNothing()
        {
            WizardPresenter presenter = NewPresenter();
            var create = (CreateSiteViewModel)presenter.CreateSite;
            // A name of 51 characters is refused with the site-name message.
            create.SiteName = new string('a', 51);
            Assert.Equal(ProgramSetUp.Text(Wizard, "SiteNameInvalid"), create["SiteName"]);
            Assert.True(Go(presenter, Page.CreateSite, Page.CameraSearch).Cancel);
            Assert.Equal(0, m_backgroundTasks);

            create.SiteName = "Home";
            // An empty string from the indexer means the field has no error.
            Assert.Equal("", create["SiteName"]);
            // With a valid name, Next is cancelled while one background task starts; the model is
            // busy and both Back and Next are disabled.
            Assert.True(Go(presenter, Page.CreateSite, Page.CameraSearch).Cancel);
            Assert.Equal(1, m_backgroundTasks);
            Assert.True(create.IsBusy);
            Assert.False(presenter.CanMoveNext || presenter.CanMoveBack);

            // A name of nothing ends the task as cancelled; any error message fails the page.
            create.SiteName = "";
            // Run is called directly on the test thread with a Fake status.
            create.Run(new Fake<ITaskStatus>().Object);
            Assert.Equal(TaskStatus.Canceled, create.Status);
            // Setting any error message turns the status to Faulted and the model invalid.
            create.ErrorMessage = "Could not create the site.";
            Assert.Equal(TaskStatus.Faulted, create.Status);
            Assert.False(create.IsValid);
        }

        [Fact]
        public void NewAccount_ValidatorsRefuseWhatTheAccountRulesRefuse()
        {
            // A real RemoteViewingManager, so its own validation is what the model uses.
            var account = new OnlineAccountNew(new RemoteViewingManager());
            // The indexer returns a field's error text, or an empty string when the field is
            // valid.
            Func<string, string> error = name => account[name];
            // An empty user name also sets the general validation message and faults the model's
            // status.
            account.UserName = "";
            Assert.Equal(ProgramSetUp.Text(Wizard, "UserNameInvalidMissing"), error("UserName"));
            Assert.Equal(ProgramSetUp.Text(Wizard, "ValidationError"), account.ErrorMessage);
            Assert.True(account.HasErrorMessage);
            Assert.Equal(TaskStatus.Faulted, account.Status);
            // A malformed address gets a different message from a missing one.
            account.UserName = "ann@example";
            Assert.Equal(ProgramSetUp.Text(Wizard, "UserNameInvalid"), error("UserName"));

            account.UserName = "ann@example.org";
            account.UserNameConfirm = "ann@example.org";
            account.Password = "";
            account.PasswordConfirm = "other";
            account.FirstName = " ";
            account.LastName = "Lee";
            account.SecretAnswer = "\t";
            // Ticking and then clearing the terms box makes it count as refused.
            account.TermsOptIn = true;
            account.TermsOptIn = false;
            // An empty key stays empty; any other key is looked up as a wizard text.
            Func<string, string> text = key => key == "" ? "" : ProgramSetUp.Text(Wizard, key);
            // Worked: empty password gives PasswordInvalid; "other" against it gives
            // PasswordConfirmInvalid; a blank first name and a tab as the secret answer count as
            // missing; the matching user names and "Lee" give no error.
            Assert.Equal(new[] { "", "", "PasswordInvalid", "PasswordConfirmInvalid", "FirstNameInvalid", "", "SecretAnswerInvalid", "TermsOptInInvalid" }.Select(text),
                         new[] { "UserName", "UserNameConfirm", "Password", "PasswordConfirm", "FirstName", "LastName", "SecretAnswer", "TermsOptIn" }.Select(error));

            // A changed user name is checked against its confirmation again.
            account.UserName = "bob@example.org";
            Assert.Equal(ProgramSetUp.Text(Wizard, "UserNameConfirmInvalid"), error("UserNameConfirm"));

            // From here every field is valid, so no field error, no general message and no
            // validation errors remain.
            account.UserNameConfirm = "bob@example.org";
            account.Password = account.PasswordConfirm = "s3cret";
            account.FirstName = "Ann";
            account.SecretAnswer = "Rex";
            account.TermsOptIn = true;
            Assert.Equal("", error("UserName"));
            Assert.Equal("", account.ErrorMessage);
            Assert.False(account.HasValidationErrors);
        }

        [Fact]
        public void NewAccount_CreatesTheUserWithTheChoicesMadeThenSignsIn()
        {
            IUserInfo created = null;
            // CreateUser records the IUserInfo it is given, so its fields can be checked after the
            // run.
            m_online.Values["CreateUser"] = (Func<object[], object>)(args => created = (IUserInfo)args[0]);
            // The manager reports success for whatever response the run waits for.
            m_online.Values["get_LastResponseType"] = ResponseType.Success;
            var account = new OnlineAccountNew(m_online.Object) { UserName = "ann@example.org", Password = "s3cret", FirstName = "Ann", LastName = "Lee", SecretQuestion = "Pet?", SecretAnswer = "Rex", ProductOptIn = true, TermsOptIn = true };
            account.Initialize();
            // Run blocks until the service answers, so it runs on its own thread while the test
            // answers from this one.
            var run = new Thread(() => account.Run(new Fake<ITaskStatus>().Object));
            run.Start();
            // Waits until the task is running and the user has been created before answering, so
            // the answer is not raised too early.
            ProgramSetUp.WaitFor(() => account.Status == TaskStatus.Running && created != null);
            Answer(run);

            Assert.Equal(TaskStatus.RanToCompletion, account.Status);
            // The account's culture is the pending UI culture, not one the test sets.
            Assert.Equal(new[] { "ann@example.org", "Ann", "Lee", "Pet?", "Rex", SyriRenCultureManager.PendingUICulture.Name },
                         new[] { created.UserName, created.FirstName, created.LastName, created.SecretQuestion, created.SecretQuestionAnswer, created.Culture });
            // Three opt-ins are sent, ids 1 to 3, with the values shown.
            Assert.Equal(new[] { "1:True", "2:False", "3:True" }, created.UserOptIns.Select(optIn => optIn.OptInId + ":" + optIn.OptInValue));
            // After success the progress message reports the new account.
            Assert.Equal(ProgramSetUp.Text(Wizard, "NewAccountCreatedProgress"), account.ProgressMessage);
        }

        [Fact]
        public void SignIn_FailedOrCancelledSignInPutsThePreviousAccountBack()
        {
            // The account signed in before the test; a failed or cancelled sign-in must put these
            // back.
            m_online.Values["get_UserName"] = "old@example.org";
            m_online.Values["get_Password"] = "old-pass";
            m_online.Values["ValidateEmailUsername"] = true;
            m_online.Values["ValidatePassword"] = true;
            // StartLogin writes the new credentials into the Values, so the test can see them
            // swapped in and then restored.
            m_online.Values["StartLogin"] = (Func<object[], object>)(args =>
            {
                m_online.Values["get_UserName"] = args[0];
                m_online.Values["get_Password"] = args[1];
                return null;
            });
            var account = new OnlineAccount(true, m_online.Object);
            account.Initialize();
            // Initialize loads the current user name into the model.
            Assert.Equal("old@example.org", account.UserName);
            account.UserName = "ann@example.org";
            account.Password = "new-pass";

            var status = new Fake<ITaskStatus>();
            var reports = new List<object[]>();
            // args[0] is the progress message and args[1] the percentage.
            status.Values["ReportProgress"] = (Func<object[], object>)(args => { reports.Add(args); return null; });
            // The service's answer will be an authentication failure.
            m_online.Values["get_LastResponseType"] = ResponseType.AuthenticationFailure;
            var run = new Thread(() => account.Run(status.Object));
            run.Start();
            // Answering only after StartLogin has stored the new name makes sure the restore is
            // what the test observes.
            ProgramSetUp.WaitFor(() => account.Status == TaskStatus.Running && (string)m_online.Values["get_UserName"] == "ann@example.org");
            Answer(run);
            // The service's answer ends the task; its failure is told through the progress message.
            Assert.Equal(TaskStatus.RanToCompletion, account.Status);
            // Exactly one progress report, at 100 percent, with a non-empty message.
            Assert.Equal(100, reports.Single()[1]);
            Assert.False(string.IsNullOrEmpty((string)reports.Single()[0]));
            Assert.Equal(new[] { "old@example.org", "old-pass" }, new[] { m_online.Values["get_UserName"], m_online.Values["get_Password"] });

            // With a cancel pending, Run returns on this thread as cancelled, and the previous
            // user name stays in place.
            status.Values["get_CancelPending"] = true;
            account.Run(status.Object);
            Assert.Equal(TaskStatus.Canceled, account.Status);
            Assert.Equal("old@example.org", m_online.Values["get_UserName"]);
            account.Dispose();
        }

        [Fact]
        public void SignIn_AnAnswerGivenWhileTheLoginStartsEndsTheTask()
        {
            m_online.Values["ValidateEmailUsername"] = true;
            m_online.Values["ValidatePassword"] = true;
            // Any answer the account waits for reports success.
            m_online.Values["get_LastResponseType"] = ResponseType.Success;
            // The service answers before StartLogin has returned.
            m_online.Values["StartLogin"] = (Func<object[], object>)(args =>
            {
                // Raised synchronously inside StartLogin, before Run has begun to wait for the
                // answer.
                m_online.Raise("OnRVLastResultTypeChanged", m_online.Object, EventArgs.Empty);
                return null;
            });
            var account = new OnlineAccount(true, m_online.Object);
            account.Initialize();
            account.UserName = "ann@example.org";
            account.Password = "s3cret";

            // A background thread, so a run that never ends cannot keep the test process alive.
            var run = new Thread(() => account.Run(new Fake<ITaskStatus>().Object)) { IsBackground = true };
            run.Start();
            // The event is raised only once here, so the run ends within ten seconds only if that
            // early answer is kept.
            Assert.True(run.Join(10000));
            Assert.Equal(TaskStatus.RanToCompletion, account.Status);
            account.Dispose();
        }
    }

    /// <summary>
    /// The sign-in dialog and the change-site dialog, as a user works them, against the online
    /// service and XMPP gateway stand-ins on loopback (an account with two sites).
    /// </summary>
    [Collection("Program")]
    public class SignInDialogTests : IDisposable
    {
        /// <summary>
        /// Resource base name for the texts of the service's response types.
        /// </summary>
        private const string Resources = "SyriRen.Werks.Properties.Resources";
        /// <summary>
        /// Milliseconds allowed for each wait on a dialog or on the service.
        /// </summary>
        private const int Timeout = 20000;
        private readonly OnlineStandIns m_online;
        private readonly RemoteViewingManager m_manager;

        public SignInDialogTests()
        {
            ProgramSetUp.Init();
            // Each string describes a site of the test user with a fresh GUID and the name Home or
            // Cabin, so every test gets new site ids.
            m_online = new OnlineStandIns(true, "site " + OnlineStandIns.User + " " + Guid.NewGuid().ToString("D") + " Home",
                "site " + OnlineStandIns.User + " " + Guid.NewGuid().ToString("D") + " Cabin");
            // The manager whose user name and site manager the dialog tests read after the dialogs
            // close.
            m_manager = m_online.Manager;
        }

        /// <summary>
        /// xUnit calls this after each test, so the OnlineStandIns instance lives for one test
        /// only.
        /// </summary>
        public void Dispose()
        {
            m_online.Dispose();
        }

        /// <summary>
        /// Shows the dialog modally on the UI thread, as the program does; the returned task ends with the dialog,
        /// whose result it stores.
        /// </summary>
        private static Task Show(Func<Form> create, Action<Form> shown, Action<DialogResult> closed)
        {
            // Completes only after the dialog has been closed and disposed.
            var done = new TaskCompletionSource<bool>();
            // ShowDialog runs a modal message loop inside this posted callback, so the UI thread
            // keeps handling the Invoke calls the test sends.
            UiThread.Post(() =>
            {
                using (Form dialog = create())
                {
                    // Hands the dialog to the test once it is on screen; the tests wait for it to
                    // become non-null.
                    dialog.Shown += (sender, e) => shown(dialog);
                    closed(dialog.ShowDialog());
                }
                done.SetResult(true);
            });
            return done.Task;
        }

        private static T OnUi<T>(Form dialog, Func<T> call)
        {
            // Invoke runs the call on the dialog's thread and blocks until it returns, so control
            // state is read and changed only there.
            return (T)dialog.Invoke(call);
        }

        private static T Find<T>(Form dialog, string name) where T : Control
        {
            // Searches child controls recursively and takes the first match; First throws when no
            // control has that name.
            return OnUi(dialog, () => (T)dialog.Controls.Find(name, true).First());
        }

        [Fact]
        public void LoginDialog_RefusesAWrongPasswordWithTheServicesMessageThenSignsIn()
        {
            Form dialog = null;
            DialogResult result = DialogResult.None;
            // Shown in login mode with null as the second argument.
            Task ui = Show(() => new LoginDialog(LoginDialog.ViewMode.Login, null), shown => dialog = shown, closed => result = closed);
            ProgramSetUp.WaitFor(() => dialog != null, Timeout);
            // Fills both fields and clicks OK on the UI thread; it returns true only because OnUi
            // needs a result.
            Action<string> signIn = password => OnUi(dialog, () =>
            {
                Find<TextBox>(dialog, "m_userNameFld").Text = OnlineStandIns.User;
                Find<TextBox>(dialog, "m_passwordFld").Text = password;
                Find<Button>(dialog, "m_okBtn").PerformClick();
                return true;
            });

            signIn("wrong");
            Label error = Find<Label>(dialog, "m_errorLbl");
            // The error text appearing and OK being enabled again together show that the first
            // attempt has finished.
            ProgramSetUp.WaitFor(() => OnUi(dialog, () => error.Text.Length > 0 && Find<Button>(dialog, "m_okBtn").Enabled), Timeout);
            Assert.Equal(ProgramSetUp.Text(Resources, "ResponseType_ServiceResponseNotAuthorized_Description"), OnUi(dialog, () => error.Text));
            // The dialog is still open after the refusal.
            Assert.False(ui.IsCompleted);

            // The retry is not refused by the last error.
            signIn(OnlineStandIns.Password);
            Assert.True(ui.Wait(Timeout));
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(OnlineStandIns.User, m_manager.UserName);
        }

        [Fact]
        public void ChooseSiteDialog_ListsTheAccountsSitesAndSwitchesToTheOneChosen()
        {
            // Signs in before showing the dialog and waits until both sites of the account are
            // listed.
            m_online.LogIn(OnlineStandIns.Password, new Fake<ITaskStatus>().Object);
            ProgramSetUp.WaitFor(() => m_manager.SiteManager.Sites.Count == 2, Timeout);
            // Home is made active so that choosing Cabin is a real switch.
            m_manager.SiteManager.ActiveSite = m_manager.SiteManager.Sites.First(site => site.SiteName == "Home");

            Form dialog = null;
            DialogResult result = DialogResult.None;
            // The constructor taking a bool is non-public, so it is found by reflection and
            // invoked with false.
            ConstructorInfo create = typeof(ChooseSiteDialog).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null);
            Task ui = Show(() => (Form)create.Invoke(new object[] { false }), shown => dialog = shown, closed => result = closed);
            ProgramSetUp.WaitFor(() => dialog != null, Timeout);
            ComboBox sites = Find<ComboBox>(dialog, "m_sitesFld");
            // Waits until the site list is filled and enabled and the use-existing option can be
            // clicked.
            ProgramSetUp.WaitFor(() => OnUi(dialog, () => sites.Enabled && sites.Items.Count == 2 && Find<RadioButton>(dialog, "m_useExistingFld").Enabled), Timeout);

            OnUi(dialog, () =>
            {
                Find<RadioButton>(dialog, "m_useExistingFld").PerformClick();
                // Finds Cabin by its item text rather than assuming the list's order.
                sites.SelectedIndex = Enumerable.Range(0, 2).First(i => sites.GetItemText(sites.Items[i]).Contains("Cabin"));
                Find<Button>(dialog, "m_okBtn").PerformClick();
                return true;
            });
            Assert.True(ui.Wait(Timeout));
            Assert.Equal(DialogResult.OK, result);
            // The dialog's OK switched the manager's active site to Cabin.
            Assert.Equal("Cabin", m_manager.SiteManager.ActiveSite.SiteName);
        }
    }
}
