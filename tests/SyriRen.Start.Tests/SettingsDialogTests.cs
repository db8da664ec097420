/*
 * Drives the settings dialog through private fields and protected handlers reached by reflection.
 * Field walks base classes to find a field, and Raise calls an On... method. UI work goes through
 * OnUi, which blocks, or BeginInvoke, which queues, whenever a click may open something modal.
 * InSettings opens the dialog once both cameras are detected, runs the test and cancels the
 * dialog, failing if Cancel prompted to save. Visit expands a section, clicks an item, polls until
 * the page is loaded and answers any message boxes. It tells an error box (one button) from a save
 * prompt by the number of buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SyriRen.Werks;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Settings.Controls;
using SyriRen.Werks.Settings.Pages;
using Xunit;

namespace SyriRen.Start.Tests
{
    /// <summary>
    /// The settings dialog of the started program with its two cameras, opened with the main
    /// window's settings button and driven through its accordion the way the mouse does (a click on a section
    /// header, then on an item).
    /// </summary>
    public partial class StartTests
    {
        /// <summary>
        /// GetField with NonPublic does not return private fields declared on base classes, so each
        /// type up the chain is asked in turn. The exception names the runtime type.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>A mouse click's OnClick, or another protected On... handler of a control.</summary>
        private static void Raise(Control control, string handler, EventArgs args)
        {
            // The overload is picked by the exact runtime type of args: a MouseEventArgs finds
            // OnMouseDown(MouseEventArgs), while EventArgs.Empty finds OnClick(EventArgs).
            control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }

        private static SettingsForm OpenSettings()
        {
            // Both cameras must be detected first, so the dialog lists an item for each.
            RunningProgram.Wait(() => G.CameraMgr.MacAddress2Camera(RunningProgram.FrontDoor) != null && G.CameraMgr.MacAddress2Camera(RunningProgram.FrontDoor).IsDetected
                && G.CameraMgr.MacAddress2Camera(RunningProgram.BackYard) != null && G.CameraMgr.MacAddress2Camera(RunningProgram.BackYard).IsDetected, "the cameras were not discovered");
            Button settings = RunningProgram.OnUi(() => Field<Button>(Field<ControlsPanel>(G.MainForm, "m_controlsPanel"), "m_settingsButton"));
            // The click is queued rather than invoked, so the test thread does not wait on a click
            // that may return only when the dialog closes.
            G.MainForm.BeginInvoke(new MethodInvoker(settings.PerformClick));
            SettingsForm form = null;
            RunningProgram.Wait(() => (form = RunningProgram.OnUi(() => Application.OpenForms.OfType<SettingsForm>().FirstOrDefault(f => f.Visible))) != null, "the settings dialog did not open", 30);
            // Opening counts as done once any page in the form is no longer busy.
            RunningProgram.Wait(() => RunningProgram.OnUi(() => form.Controls.OfType<SettingsPage>().Any(p => !p.ViewModel.IsBusy)), "the first page did not load", 60);
            return form;
        }

        /// <summary>Cancels the dialog, which closes it without asking to save.</summary>
        /// <summary>
        /// Runs the test on the settings dialog opened for it, and closes the dialog after.
        /// </summary>
        private static void InSettings(Action<SettingsForm> test)
        {
            // This is opened outside the try block: if opening fails there is nothing to close.
            SettingsForm form = OpenSettings();
            try
            {
                test(form);
            }
            finally
            {
                // Closing in finally keeps a failed assertion from leaving the dialog open for the
                // next test in the shared program.
                CloseSettings(form);
            }
        }

        private static void CloseSettings(SettingsForm form)
        {
            // asked keeps the largest button count seen across polls; any box at all during Cancel
            // fails the test.
            int asked = 0;
            G.MainForm.BeginInvoke(new MethodInvoker(Field<Button>(form, "CancelBtn").PerformClick));
            RunningProgram.Wait(() => RunningProgram.OnUi(() => { asked = Math.Max(asked, CloseMessageBoxes()); return form.IsDisposed; }), "the settings dialog did not close", 30);
            Assert.True(asked == 0, "Cancel asked to save");
        }

        /// <summary>
        /// Answers the message boxes shown (Mono's are forms) with their first button; the most buttons one had
        /// (a save prompt has three), 0 for none.
        /// </summary>
        private static int CloseMessageBoxes()
        {
            int buttons = 0;
            // ToArray copies the list before clicking, because answered boxes leave OpenForms.
            // Boxes are matched by type name.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
            {
                // The buttons are ordered by Left, so the first answer is the leftmost button.
                Button[] choices = box.Controls.OfType<Button>().OrderBy(b => b.Left).ToArray();
                buttons = Math.Max(buttons, choices.Length);
                choices.First().PerformClick();
            }
            return buttons;
        }

        private static AccordionSectionControl[] Sections(SettingsForm form)
        {
            // The index into this array is the section number that Visit and the tests use, for
            // example 0 for cameras and 1 for motion.
            return Field<Accordion>(form, "Accordion").Controls.OfType<AccordionSectionControl>().ToArray();
        }

        /// <summary>
        /// Clicks the section header, then its item, and waits for the page's load to end; the page shown. The
        /// message boxes shown meanwhile are answered: an error (one button) is allowed, a save prompt is not.
        /// </summary>
        private static SettingsPage Visit(SettingsForm form, int section, Func<AccordionSectionItem, bool> item, List<string> errors = null)
        {
            SettingsPage page = null;
            int asked = 0;
            // The clicks are queued because loading a page can show a modal box, which would keep
            // a blocking Invoke from returning.
            G.MainForm.BeginInvoke(new MethodInvoker(() =>
            {
                AccordionSectionControl control = Sections(form)[section];
                // The item is chosen through the Tag of each radio button. If none matches, First
                // throws inside the queued call, page stays null and the wait below times out.
                RadioButton button = Field<FlowLayoutPanel>(control, "Panel").Controls.OfType<RadioButton>().First(b => item((AccordionSectionItem)b.Tag));
                page = ((AccordionSectionItem)button.Tag).Page;
                // The header's expander is clicked before the item, as with the mouse.
                Raise(Field<Control>(control, "Expander"), "OnClick", EventArgs.Empty);
                Raise(button, "OnClick", EventArgs.Empty);
            }));
            RunningProgram.Wait(() => RunningProgram.OnUi(() =>
            {
                // Boxes are answered on every poll; the page counts as shown once the form
                // contains it and its load has ended.
                asked = Math.Max(asked, CloseMessageBoxes());
                return page != null && form.Controls.Contains(page) && !page.ViewModel.IsBusy;
            }), "the page did not load: " + RunningProgram.OnUi(() => (page == null ? "none" : page.Name + " busy " + page.ViewModel.IsBusy + " in " + form.Controls.Contains(page)) + " shown " + string.Join(",", form.Controls.OfType<SettingsPage>().Select(p => p.Name))), 60);
            // Two or more buttons means a prompt, not an error. A single error box is allowed only
            // when the caller passes a list, where the page's type name is recorded.
            Assert.True(asked < 2, "leaving the page asked to save");
            if (asked == 1)
            {
                Assert.NotNull(errors);
                errors.Add(page.GetType().Name);
            }
            return page;
        }

        /// <summary>
        /// Shows the camera's page of the section, coming from the section's first page (the page a reopened
        /// dialog starts on may be a camera's).
        /// </summary>
        private static SettingsPage VisitCamera(SettingsForm form, int section, string mac)
        {
            // s8CameraNumber is the number that camera items carry as CameraInfo.Number.
            int number = G.CameraMgr.MacAddress2Camera(mac).s8CameraNumber;
            // Visiting another page of the section first makes the second visit always a change of
            // page, even if the dialog reopened on this camera's page.
            Visit(form, section, i => !(i is AccordionSectionCameraItem) || ((AccordionSectionCameraItem)i).CameraInfo.Number != number);
            return Visit(form, section, i => i is AccordionSectionCameraItem && ((AccordionSectionCameraItem)i).CameraInfo.Number == number);
        }

        /// <summary>The visible controls that do not fit in their parent's client area.</summary>
        private static IEnumerable<string> Unfit(Control parent)
        {
            // Only visible children are checked; each child is measured against its own parent's
            // client area, recursively.
            foreach (Control child in parent.Controls.Cast<Control>().Where(c => c.Visible))
            {
                // For example, a child with X 0 and Width 210 in a client area 200 wide has Right
                // 210 > 200 and is reported.
                if (child.Left < 0 || child.Top < 0
                    || child.Right > parent.ClientSize.Width || child.Bottom > parent.ClientSize.Height)
                {
                    yield return parent.Name + "/" + child.Name + " " + child.Bounds + " in " + parent.ClientSize;
                }
                foreach (string unfit in Unfit(child))
                {
                    yield return unfit;
                }
            }
        }

        [Fact]
        public void SettingsDialog_WithCameras_ShowsEveryPageInFull()
        {
            InSettings(form =>
            {
                var notLoaded = new List<string>();
                int sections = RunningProgram.OnUi(() => Sections(form).Length);
                // With the two cameras the accordion must hold seven sections.
                Assert.Equal(7, sections);
                // Each section must be laid out larger than 150 by 20 pixels.
                Assert.All(RunningProgram.OnUi(() => Sections(form)), section => Assert.True(section.Width > 150 && section.Height > 20, section.Bounds.ToString()));
                for (int section = 0; section < sections; section++)
                {
                    // The item count is read once per section; each item is then fetched afresh on
                    // the UI thread by its index.
                    int items = RunningProgram.OnUi(() => ((AccordionSection)Sections(form)[section].Tag).Items.Length);
                    for (int index = 0; index < items; index++)
                    {
                        AccordionSectionItem item = RunningProgram.OnUi(() => ((AccordionSection)Sections(form)[section].Tag).Items[index]);
                        // A page that cannot load reports it (the e-mail alerts need an online account).
                        SettingsPage page = Visit(form, section, i => i == item, notLoaded);
                        RunningProgram.OnUi(() =>
                        {
                            // A page must be enabled exactly when its view model is loaded.
                            Assert.True(page.Enabled == page.ViewModel.IsLoaded, page.Name);
                            // The page must lie inside the form and to the right of the accordion.
                            Assert.True(form.ClientRectangle.Contains(page.Bounds) && page.Left >= Field<Accordion>(form, "Accordion").Right, page.Name + " " + page.Bounds);
                            Assert.Empty(Unfit(page));
                            // Painting the whole page into a bitmap fails the test if drawing
                            // throws; the bitmap is disposed right after.
                            using (Bitmap shot = new Bitmap(page.Width, page.Height))
                            {
                                page.DrawToBitmap(shot, new Rectangle(Point.Empty, page.Size));
                            }
                            return 0;
                        });
                    }
                }
                // Only the e-mail alerts page may have reported an error box.
                Assert.Equal(new[] { typeof(EmailAlertSettings).Name }, notLoaded);
            });
        }
        /// <summary>Applies the page's changes with the dialog's Apply button and waits for the save.</summary>
        private static void Apply(SettingsForm form, SettingsPage page)
        {
            // The page must be dirty before Apply: otherwise the wait below would pass at once
            // without any save.
            RunningProgram.OnUi(() => { Assert.True(page.ViewModel.IsDirty); Field<Button>(form, "ApplyBtn").PerformClick(); return 0; });
            RunningProgram.Wait(() => RunningProgram.OnUi(() => !page.ViewModel.IsBusy && !page.ViewModel.IsDirty), page.Name + " was not saved", 60);
        }

        [Fact]
        public void SitePage_ShowsTheLoadedSiteNameAndSavesAChange()
        {
            InSettings(form =>
            {
                // Section 0's item with PageIndex 0 whose page is an AddFindSettings is the site
                // page.
                SettingsPage page = Visit(form, 0, i => i.PageIndex == 0 && i.Page is AddFindSettings);
                RunningProgram.OnUi(() => Field<TextBox>(page, "m_siteNameFld").Text = "Cabin");
                Apply(form, page);
            });
            // The name must still be set after the dialog was cancelled, because Apply had already
            // saved it.
            Assert.Equal("Cabin", G.RemoteViewing.SiteManager.LastActiveSiteName);

            InSettings(form =>
            {
                SettingsPage page = Visit(form, 0, i => i.PageIndex == 0 && i.Page is AddFindSettings);
                // null is returned for a disabled page, so an unloaded page fails the check
                // instead of showing stale text.
                Assert.Equal("Cabin", RunningProgram.OnUi(() => page.Enabled ? Field<TextBox>(page, "m_siteNameFld").Text : null));
            });
        }

        [Fact]
        public void CameraPage_RenamesTheCamera()
        {
            InSettings(form =>
            {
                SettingsPage page = VisitCamera(form, 0, RunningProgram.FrontDoor);
                RunningProgram.OnUi(() => Field<TextBox>(page, "m_nameFld").Text = "Porch light");
                Apply(form, page);
                // The rename must reach the camera object itself, not just the page.
                Assert.Equal("Porch light", G.CameraMgr.MacAddress2Camera(RunningProgram.FrontDoor).strAssignedName);
            });
        }

        [Fact]
        public void CameraPage_ShowsTheLightsOfACameraThatHasThem()
        {
            InSettings(form =>
            {
                SettingsPage page = VisitCamera(form, 0, RunningProgram.BackYard);
                Assert.True(RunningProgram.OnUi(() => Field<CheckBox>(page, "m_statusLedFld").Visible && Field<CheckBox>(page, "m_motionLedFld").Visible));
            });
        }

        [Fact]
        public void CameraPage_AudioSwitchedOnIsShownOnAfterReopening()
        {
            InSettings(form =>
            {
                SettingsPage page = VisitCamera(form, 0, RunningProgram.BackYard);
                CheckBox audio = RunningProgram.OnUi(() => Field<CheckBox>(page, "m_audioEnabledFld"));
                // Switching audio on asks for the disclaimer, a message box answered Yes.
                G.MainForm.BeginInvoke(new MethodInvoker(() => audio.Checked = true));
                // This polls until a two-button box has been answered with its leftmost button;
                // boxes of other sizes are answered too on each poll.
                RunningProgram.Wait(() => RunningProgram.OnUi(CloseMessageBoxes) == 2, "the audio disclaimer was not asked", 30);
                // The answered box's modal loop ends before the switch reaches the page.
                RunningProgram.Wait(() => RunningProgram.OnUi(() => page.ViewModel.IsDirty), "audio was not switched on", 30);
                Apply(form, page);
            });
            // Checked after the dialog has closed, so the saved value is what counts.
            Assert.True(G.CameraMgr.MacAddress2Camera(RunningProgram.BackYard).AudioEnabled);

            InSettings(form =>
            {
                SettingsPage page = VisitCamera(form, 0, RunningProgram.BackYard);
                // A freshly opened dialog must read the saved switch back.
                Assert.True(RunningProgram.OnUi(() => Field<CheckBox>(page, "m_audioEnabledFld").Checked));
            });
        }

        [Fact]
        public void MotionPage_DrawsTwoZonesOnThePicture()
        {
            InSettings(form =>
            {
                // Section 1 holds the motion pages.
                SettingsPage page = VisitCamera(form, 1, RunningProgram.FrontDoor);
                MotionZoneEditor editor = RunningProgram.OnUi(() => Field<MotionZoneEditor>(page, "motionZoneEditor"));
                int before = RunningProgram.OnUi(() =>
                {
                    // Choosing user zones comes first; before is the count after clearing, so
                    // exactly the two drawn zones are expected.
                    Raise(Field<RadioButton>(page, "userZonesFld"), "OnClick", EventArgs.Empty);
                    editor.MotionZones.Clear();
                    return editor.MotionZones.Count;
                });
                RunningProgram.OnUi(() =>
                {
                    foreach (Rectangle zone in new[] { new Rectangle(20, 20, 60, 50), new Rectangle(150, 120, 100, 80) })
                    {
                        // Each zone is drawn as a drag with the left button, in editor client
                        // pixels: the first goes from (20,20) to (80,70), the second from
                        // (150,120) to (250,200).
                        Raise(editor, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, zone.Left, zone.Top, 0));
                        Raise(editor, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, zone.Right, zone.Bottom, 0));
                        Raise(editor, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, zone.Right, zone.Bottom, 0));
                    }
                    return 0;
                });
                RunningProgram.OnUi(() =>
                {
                    Assert.True(editor.Enabled);
                    Assert.Equal(before + 2, editor.MotionZones.Count);
                    // The picture must fill the client area, so zone coordinates match what is
                    // shown.
                    Assert.Equal(editor.ClientSize, editor.BackgroundImage.Size);
                    // Each zone, mapped back to control coordinates, must lie inside the client
                    // rectangle.
                    Assert.All(editor.MotionZones, zone => Assert.True(editor.ClientRectangle.Contains(editor.ZoneToControl(zone)), editor.ZoneToControl(zone).ToString()));
                    return 0;
                });
            });
        }
    }
}
