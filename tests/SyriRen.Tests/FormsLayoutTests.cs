using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SyriRen.Werks;
using SyriRen.Werks.Diagnostics;
using SyriRen.Werks.RecordedVideo;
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
