using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SyriRen.Werks;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Diagnostics;
using SyriRen.Werks.RecordedVideo;
using Telerik.WinControls.UI;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The program's other forms, laid out by their .resx files as the designer code reads them: every control lies
    /// inside its parent's client area, has a size, and overlaps none of its siblings, in a dialog of at most 800x600.
    /// </summary>
    [Collection("Program")]
    public class FormsLayoutTests
    {
        [Fact]
        public void Forms_LayTheirControlsOutInsideTheClientArea()
        {
            var forms = new Func<Form>[]
            {
                () => new VideoFileOperationDialog(),
                () => new COverloadManagementForm(),
                () => new SendDiagnosticsDialog(),
                () => new DiagnosticsSummaryForm(),
                () => new RemoteVideoUploadProgressForm(null),
                () => new VideoSegmentPropertiesForm(null),
                () => new BandwidthTestForm(),
                () => new FirmwareUpdateArchiveVideoProgressForm(new CCameraCollection()),
                () => new SyriRen.Werks.FirmwareUpdate.HomePlugFirmwareUpdateForm(null),
            };
            foreach (Func<Form> create in forms)
            {
                using (Form form = create())
                {
                    Assert.InRange(form.ClientSize.Width, 300, 800);
                    Assert.InRange(form.ClientSize.Height, 100, 600);
                    LayOut(form);
                    CheckChildren(form, form.GetType().Name);
                }
            }
        }

        /// <summary>
        /// Every label, button, group box, expander, grid column and menu item of a form's designer code (its
        /// fields, each laid out from the form's .resx) that the form shows gets a caption from the .resx, as the
        /// designer code applies it before the form's own code fills some in: those on no parent, hidden by the
        /// .resx or lower than a line of text (spacers, rules) show none.
        /// </summary>
        [Fact]
        public void Forms_ShowACaptionOnEveryCaptionedPart()
        {
            ProgramSetUp.Init();
            CameraSetUp.Init();
            var forms = new Func<Control>[]
            {
                () => new SyriRen.Werks.FirstRunWizard.WizardForm(),
                () => new SyriRen.Werks.Scheduler.ScheduleDialog(),
                () => new SyriRen.Werks.Settings.Pages.MotionSettings(),
                () => new SyriRen.Werks.Settings.Pages.CameraResetItemTemplate(),
                () => new SyriRen.Werks.Settings.Pages.StartupSettings(),
                () => new BandwidthTestForm(),
                () => new FirmwareUpdateForm_All(),
            };
            var blank = new List<string>();
            foreach (Func<Control> create in forms)
            {
                using (Control form = create())
                {
                    var resources = new System.ComponentModel.ComponentResourceManager(form.GetType());
                    foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    {
                        object part = field.GetValue(form);
                        Control control = part as Control;
                        bool captioned = part is DataGridViewColumn || part is RadMenuItem || control is Label || control is ButtonBase || control is GroupBox || control is PanelExpander;
                        bool shown = control == null || (control.Parent != null && control.Height >= control.Font.Height
                            && !false.Equals(resources.GetObject(field.Name + ".Visible")));
                        if (captioned && shown && string.IsNullOrWhiteSpace(resources.GetString(field.Name + (part is DataGridViewColumn ? ".HeaderText" : ".Text"))))
                        {
                            blank.Add(form.GetType().Name + "." + field.Name);
                        }
                    }
                }
            }
            Assert.Empty(blank);
        }

        private static void LayOut(Control control)
        {
            control.PerformLayout();
            foreach (Control child in control.Controls)
            {
                LayOut(child);
            }
            control.PerformLayout();
        }

        private static void CheckChildren(Control parent, string path)
        {
            List<Control> children = parent.Controls.Cast<Control>().Where(c => !(c is ScrollBar)).ToList();
            // A tab page takes its tab control's display area once shown.
            Rectangle client = new Rectangle(Point.Empty, parent is TabPage ? parent.Parent.DisplayRectangle.Size : parent.ClientSize);
            foreach (Control child in children)
            {
                string name = path + "/" + child.Name;
                Assert.True(child.Width > 1 && child.Height > 1, name + " has no size: " + child.Bounds);
                Assert.True(client.Contains(child.Bounds), name + " " + child.Bounds + " lies outside " + client);
                foreach (Control other in children.Where(c => c != child && child.Bounds.IntersectsWith(c.Bounds)))
                {
                    Assert.Fail(name + " " + child.Bounds + " overlaps " + other.Name + " " + other.Bounds);
                }
                if (child is Panel || child is GroupBox || child is TabControl || child is UserControl)
                {
                    CheckChildren(child, name);
                }
            }
        }
    }
}
