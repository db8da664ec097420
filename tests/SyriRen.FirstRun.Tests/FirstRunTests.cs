/*
 * Drives the first-run wizard as a user would, after the fixture has started the program without
 * Commander.ini. The test finds the visible WizardForm and waits for each page by name before
 * clicking its button. It skips the online account, chooses PoE, names the site "Home", waits
 * until the camera search has found every camera, and renames the first listed camera "Porch". It
 * then finishes the wizard and checks that Commander.ini records the completed wizard, the
 * no-account mode, the site name and the camera name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SyriRen.Start.Tests;
using SyriRen.Werks;
using SyriRen.Werks.FirstRunWizard;
using Xunit;

namespace SyriRen.FirstRun.Tests
{
    /// <summary>
    /// The program's first start: no Commander.ini, so the first-run wizard shows.
    /// </summary>
    public sealed class FirstStart : RunningProgram
    {
        /// <summary>
        /// false means a start that is not hidden; true means a first start, for which
        /// RunningProgram deletes Commander.ini and waits until the wizard is active.
        /// </summary>
        public FirstStart()
            : base(false, true)
        {
        }
    }

    /// <summary>
    /// A first start: the first-run wizard, which a new user goes through by its buttons; finishing it
    /// writes Commander.ini.
    /// </summary>
    public class FirstRunTests : IClassFixture<FirstStart>
    {
        /// <summary>
        /// This is the same file RunningProgram deletes before the start and puts back afterwards.
        /// </summary>
        private readonly string m_settingsFile = Path.Combine(G.GetSettingsPerApplicationFolder(), "Commander.ini");
        /// <summary>
        /// Set once the wizard shows; OnUi, Find and Buttons all need it, so they work only after
        /// that first wait.
        /// </summary>
        private WizardForm m_wizard;

        private T OnUi<T>(Func<T> call)
        {
            // Invoke runs the call on the wizard's UI thread and blocks until it returns; the cast
            // takes the object result back to T.
            return (T)m_wizard.Invoke(call);
        }

        private T Find<T>(string name) where T : Control
        {
            // The search includes nested controls; First throws if no control has the name.
            return OnUi(() => (T)m_wizard.Controls.Find(name, true).First());
        }

        private Gui.Wizard.Wizard Buttons
        {
            // The inner wizard control holds the current page and the navigation buttons, btnNext,
            // btnBack and btnUsingPoE.
            get { return Find<Gui.Wizard.Wizard>("m_wizard"); }
        }

        /// <summary>
        /// Waits for the page, then clicks the button as a user does.
        /// </summary>
        private void Click(string page, Func<Gui.Wizard.Wizard, Button> button)
        {
            Gui.Wizard.Wizard wizard = Buttons;
            // Wait polls every 200 ms for up to 120 s. The click happens only once this page is
            // current and the button is enabled and visible, so a button still shown for the
            // previous page is not clicked. The button is fetched through the delegate on each
            // poll.
            RunningProgram.Wait(() => OnUi(() => wizard.Page != null && wizard.Page.Name == page && button(wizard).Enabled && button(wizard).Visible), "the wizard did not reach " + page);
            OnUi(() => { button(wizard).PerformClick(); return true; });
        }

        [Fact]
        public void FirstStart_SetUpLater_TheWizardNamesTheCamerasAndWritesTheSettings()
        {
            // OpenForms is read on the main form's thread; only a visible WizardForm counts.
            RunningProgram.Wait(() => (m_wizard = (WizardForm)G.MainForm.Invoke(new Func<WizardForm>(() => Application.OpenForms.OfType<WizardForm>().FirstOrDefault(form => form.Visible)))) != null,
                 "the first-run wizard did not show");
            Assert.Same(G.MainForm, OnUi(() => m_wizard.Owner));
            // The presenter is a private field of the base form, read by reflection. Its
            // CameraSearch state is polled below.
            var presenter = (WizardPresenter)typeof(WizardBaseForm).GetField("m_presenter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_wizard);

            Click("m_getStartedPage", wizard => wizard.btnNext);
            RunningProgram.Wait(() => OnUi(() => Buttons.Page.Name == "m_onlineSetupOptionsPage"), "the account options did not show");
            // The skip choice is selected before Next, which leads to the disclaimed-account page.
            OnUi(() => { Find<RadioButton>("m_accountSetupSkipRadioBtn").PerformClick(); return true; });
            Click("m_onlineSetupOptionsPage", wizard => wizard.btnNext);
            // Going on without an account: Back reads "Set up later".
            Click("m_onlineSetupClarifyDisclaimedPage", wizard => wizard.btnBack);
            Click("m_plugInBridgePage", wizard => wizard.btnUsingPoE);

            RunningProgram.Wait(() => OnUi(() => Buttons.Page.Name == "m_createSitePage"), "the new site page did not show");
            OnUi(() => Find<TextBox>("m_siteNameFld").Text = "Home");
            Click("m_createSitePage", wizard => wizard.btnNext);

            // Both conditions are needed: leaving the search page before AllCamerasFound could
            // name a shorter list of cameras.
            RunningProgram.Wait(() => OnUi(() => Buttons.Page.Name == "m_cameraSearchPage" && presenter.CameraSearch.AllCamerasFound), "no camera was found");
            Click("m_cameraSearchPage", wizard => wizard.btnNext);
            RunningProgram.Wait(() => OnUi(() => Buttons.Page.Name == "m_cameraNamesPage"), "the camera names page did not show");
            // The name fields can exist before they are filled, so the wait is for an enabled one
            // with text.
            RunningProgram.Wait(() => OnUi(() => m_wizard.Controls.Find("m_nameFld", true).Any(name => name.Enabled && name.Text.Length > 0)), "the cameras found are not listed");
            OnUi(() =>
            {
                TextBox first = m_wizard.Controls.Find("m_nameFld", true).OfType<TextBox>().First(name => name.Enabled && name.Text.Length > 0);
                first.Text = "Porch";
                return true;
            });
            Click("m_cameraNamesPage", wizard => wizard.btnNext);
            Click("m_diskQuotaPage", wizard => wizard.btnNext);
            Click("m_thatsItPage", wizard => wizard.btnNext);
            Click("m_finishPage", wizard => wizard.btnNext);

            // The wait is for the completion flag, not just the file. The settings lines have the
            // form Object:1:Key:Value, which is the form the next assertions look for.
            RunningProgram.Wait(() => File.Exists(m_settingsFile) && File.ReadAllText(m_settingsFile).Contains("FirstRunWizardComplete:True"), "finishing did not write Commander.ini");
            string settings = File.ReadAllText(m_settingsFile);
            Assert.Contains("CalbeliaAlertOnline:1:NoOnlineAccountMode:True", settings);
            Assert.Contains("OnlineSite:1:LastActiveSiteName:Home", settings);
            Assert.Contains("Porch", settings);
        }
    }
}
