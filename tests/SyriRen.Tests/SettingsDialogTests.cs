using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Settings.Pages;
using SyriRen.Werks.Site;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The e-mail alert page of the settings dialog: its address dialog, and the recipients it
    /// saves to the online service stand-in (on loopback, free ports) and reads back; the desktop alert page's sounds.
    /// </summary>
    [Collection("Program")]
    public class SettingsDialogTests : IDisposable
    {
        private readonly OnlineStandIns m_online;
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the global models
        /// before they are replaced, and Dispose restores them.
        /// </summary>
        private readonly IAlertModel m_previousAlerts = G.AlertDomainModel;
        private readonly IScheduleModel m_previousSchedules = G.ScheduleDomainModel;
        private readonly ISiteModel m_previousSites = G.SiteDomainModel;
        private readonly RemoteViewingManager m_manager;

        public SettingsDialogTests()
        {
            ProgramSetUp.Init();
            // The new GUID gives each test instance's site a name no other instance has.
            m_online = new OnlineStandIns(false, "site " + OnlineStandIns.User + " " + Guid.NewGuid().ToString("D") + " Home");
            m_manager = m_online.Manager;
            // The program's models of the online alert settings, schedules and site status (internal classes).
            G.AlertDomainModel = (IAlertModel)Model("SyriRen.Werks.Alerts.AlertModel");
            G.ScheduleDomainModel = (IScheduleModel)Model("SyriRen.Werks.Scheduler.ScheduleModel");
            G.SiteDomainModel = (ISiteModel)Model("SyriRen.Werks.Site.SiteModel");
        }

        private static object Model(string type)
        {
            // Passing true to GetType throws if the name is not in the program's assembly, instead
            // of returning null; passing true to CreateInstance lets it call a non-public
            // constructor.
            return Activator.CreateInstance(typeof(G).Assembly.GetType(type, true), true);
        }

        public void Dispose()
        {
            m_online.Dispose();
            G.AlertDomainModel = m_previousAlerts;
            G.ScheduleDomainModel = m_previousSchedules;
            G.SiteDomainModel = m_previousSites;
        }

        /// <summary>
        /// Runs the call, answering the address dialogs it shows with the addresses in turn (typed, then OK) and
        /// the warnings shown over them with OK; the number of warnings.
        /// </summary>
        private static int Answer(Action call, params string[] addresses)
        {
            // Addresses are used in order; once the queue is empty, any further dialog is left
            // alone.
            var next = new Queue<string>(addresses);
            int warnings = 0;
            // A WinForms timer ticks on the thread pumping messages, so it keeps firing inside the
            // modal loop that call() enters; disposing it stops the ticks.
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // A warning box is checked before the dialog, because the dialog cannot take
                    // another address until the warning over it is closed.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    SetupEmailAddressForm dialog = Application.OpenForms.OfType<SetupEmailAddressForm>().FirstOrDefault(f => f.Visible);
                    if (box != null)
                    {
                        warnings++;
                        // The first button of the warning box is the one clicked; each click is
                        // counted as one warning.
                        box.Controls.OfType<Button>().First().PerformClick();
                    }
                    else if (dialog != null && next.Count > 0)
                    {
                        dialog.EmailAddress = next.Dequeue();
                        // Clicked after the tick, as the warning it may show holds the tick until closed.
                        dialog.BeginInvoke(new MethodInvoker(((Button)dialog.AcceptButton).PerformClick));
                    }
                };
                timer.Start();
                call();
            }
            return warnings;
        }

        /// <summary>Waits for a load or save of the page's view model, pumping the messages its end is posted with.</summary>
        private static void Await(Action<Action, Action<Exception>> start)
        {
            bool done = false;
            Exception error = null;
            // Both callbacks set done; the failure callback also keeps the exception so that
            // Assert.Null reports it.
            start(() => done = true, e => { error = e; done = true; });
            // 800 rounds of 25 ms is a cap of about 20 seconds; if it passes, done stays false and
            // Assert.True fails.
            for (int i = 0; i < 800 && !done; i++)
            {
                Application.DoEvents();
                Thread.Sleep(25);
            }
            Assert.True(done);
            Assert.Null(error);
        }

        private void LogInToSite()
        {
            m_online.LogIn(OnlineStandIns.Password, new Fake<ITaskStatus>().Object);
            // This waits up to 20000 ms for the login to list exactly one site, then makes that
            // site active for the pages to load against.
            ProgramSetUp.WaitFor(() => m_manager.SiteManager.Sites.Count == 1, 20000);
            m_manager.SiteManager.ActiveSite = m_manager.SiteManager.Sites[0];
        }

        [Fact]
        public void AddressDialog_RefusesAWrongAddressAndStaysOpenForAnother()
        {
            using (var page = new EmailAlertSettings())
            {
                var recipient = new RecipientInfo();
                DialogResult result = DialogResult.None;

                int warnings = Answer(() => result = page.EditRecipient(recipient), "not-an-address", "pat@home.example");

                Assert.Equal(1, warnings);
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("pat@home.example", recipient.Email);
            }
        }

        [Fact]
        public void EmailAlertPage_AddedRecipientSurvivesAReload()
        {
            LogInToSite();
            using (var page = new EmailAlertSettings())
            {
                var model = (EmailAlertSettingsViewModel)page.ViewModel;
                Await(model.LoadFromModelAsync);
                // AddNewRecipient opens the address dialog, so it is run through Answer.
                Answer(model.AddNewRecipient, "pat@home.example");
                Await(model.SaveToModelAsync);
            }

            using (var page = new EmailAlertSettings())
            {
                var model = (EmailAlertSettingsViewModel)page.ViewModel;
                Await(model.LoadFromModelAsync);
                // A second page loads afresh from the model, so the recipient appears only if the
                // save reached the model.
                Assert.Equal(new[] { "pat@home.example" }, model.Recipients.Select(r => r.Email));
            }
        }

        [Fact]
        public void EmailAlertPage_FirstRecipientOfASiteCanBeAdded()
        {
            LogInToSite();
            using (var page = new EmailAlertSettings())
            {
                Await(((EmailAlertSettingsViewModel)page.ViewModel).LoadFromModelAsync);

                // Find searches nested controls; indexing [0] throws if there is no control with
                // that name.
                Assert.True(page.Controls.Find("m_addRecipientBtn", true)[0].Enabled);
            }
        }

        /// <summary>
        /// Runs a test with a camera manager of its own in place of the program's, which is put back afterwards.
        /// </summary>
        private static void WithOwnCameraManager(Action test)
        {
            CameraSetUp.Init();
            CCameraMgr cameras = G.CameraMgr;
            // A new manager keeps the test's cameras apart from the program's; the finally block
            // restores the old one even when an assertion fails.
            G.CameraMgr = new CCameraMgr();
            try
            {
                test();
            }
            finally
            {
                G.CameraMgr = cameras;
            }
        }

        [Fact]
        public void DesktopAlertPage_ShowsTheSoundsNameAndKeepsTheChosenSound()
        {
            WithOwnCameraManager(() =>
            {
                // This is the only camera of the new manager, so it fills grid row 0.
                CCamera camera = G.CameraMgr.GetOrAddCamera("00-12-AB-0A-0B-04");
                using (var form = new Form())
                using (var page = new DesktopAlertSettings { Dock = DockStyle.Fill })
                {
                    form.Controls.Add(page);
                    Await(page.ViewModel.LoadFromModelAsync);
                    form.Show();
                    var grid = (DataGridView)page.Controls.Find("m_camerasGrid", true)[0];
                    grid.CurrentCell = grid.Rows[0].Cells["m_soundColumn"];
                    // The cell displays the sound's readable name, while the editing combo box
                    // below holds its id.
                    Assert.Equal("Motion Detected", grid.CurrentCell.FormattedValue);

                    // The user picks Camera Found and leaves the cell.
                    grid.BeginEdit(false);
                    Assert.Equal("MotionDetected", ((ComboBox)grid.EditingControl).SelectedValue);
                    ((ComboBox)grid.EditingControl).SelectedValue = BuiltInAlertSoundId.CameraFound.ToString();
                    // EndEdit commits the combo box's value to the cell before the save reads it.
                    grid.EndEdit();
                    Await(page.ViewModel.SaveToModelAsync);
                }
                // The check runs after the page is disposed and reads the setting kept per camera
                // MAC address and alert type.
                Assert.Equal("CameraFound", AlertsManager.CameraAlertSettings[camera.strMacAddress_Camera][AlertType.MotionDetected].Sound.Id);
            });
        }

        [Fact]
        public void DiagnosticsPage_ListsEachCameraWithItsNameAndNumber()
        {
            WithOwnCameraManager(() =>
            {
                CCamera camera = G.CameraMgr.GetOrAddCamera("00-12-AB-0A-0B-06");
                camera.strAssignedName = "Porch";
                using (var page = new DiagnosticsSettings())
                {
                    object model = page.ViewModel;
                    Await(page.ViewModel.LoadFromModelAsync);
                    // The view model's members are reached by name through reflection; Single
                    // fails unless exactly one camera is listed.
                    object entry = ((System.Collections.IList)model.GetType().GetProperty("Cameras").GetValue(model)).Cast<object>().Single();
                    Assert.Equal("Porch", entry.GetType().GetProperty("Name").GetValue(entry));
                    // The cast makes both boxed values the same type, since Assert.Equal on
                    // objects would otherwise see different types as unequal.
                    Assert.Equal((int)camera.s8CameraNumber, entry.GetType().GetProperty("Number").GetValue(entry));
                }
            });
        }

        [Fact]
        public void CameraStoragePage_LoadsWhenACameraIsRemovedAsThePageListsIt()
        {
            WithOwnCameraManager(() =>
            {
                CCamera camera = G.CameraMgr.GetOrAddCamera("00-12-AB-0A-0B-05");
                using (var page = new CameraStorageSettings())
                {
                    object model = page.ViewModel;
                    var list = (System.ComponentModel.IBindingList)model.GetType().GetProperty("Cameras").GetValue(model);
                    // The camera is taken away just after the page has listed it, before its card is asked about.
                    list.ListChanged += (sender, e) => G.CameraMgr.ClearCameraObject(camera.s8Index);

                    Await(page.ViewModel.LoadFromModelAsync);
                }
            });
        }

        [Fact]
        public void StoragePage_AFolderTypedKeyByKeyIsTakenAsTyped()
        {
            var previous = G.VideoFileManager;
            // A new video file manager is used for this page, and the finally block restores the
            // previous one.
            G.VideoFileManager = new SyriRen.Werks.RecordedVideo.VideoFileManager();
            try
            {
                using (var form = new Form())
                using (var page = new ComputerStorageSettings())
                {
                    object model = page.ViewModel;
                    form.Controls.Add(page);
                    form.Show();
                    TextBox folder = (TextBox)page.Controls.Find("m_diskQuotaPathFld", true).Single();
                    // Setting SelectedText with nothing selected inserts at the caret, so each
                    // character is added the way a keystroke would add it.
                    folder.Text = "";
                    foreach (char key in "/tmp/videos")
                    {
                        folder.SelectedText = key.ToString();
                    }
                    Assert.Equal("/tmp/videos", folder.Text);
                    // The view model's DiskQuota must hold the same path, so each edit must reach
                    // the model without altering the text.
                    Assert.Equal("/tmp/videos", ((DiskQuota)model.GetType().GetProperty("DiskQuota").GetValue(model)).VideoPath);
                }
            }
            finally
            {
                G.VideoFileManager = previous;
            }
        }
    }
}
