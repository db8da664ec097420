using System.ComponentModel;
using System.Drawing;
using System.Linq;
using SyriRen.Werks;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.PanTiltZoom;
using SyriRen.Werks.Settings;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// Image buttons take their click area from their image's opaque pixels.
    /// </summary>
    public class WindowlessButtonTests
    {
        /// <summary>
        /// Every button of the camera window's title bar and of the playback controls, laid out as the program
        /// lays them out, is the control a click finds at some point of its bounds.
        /// </summary>
        [Fact]
        public void EveryImageButtonTakesClicks()
        {
            using (var titleBar = new TitlebarControls { Size = new Size(300, 40) })
            using (var playback = new PlaybackControls { Size = new Size(300, 120) })
            {
                foreach (WindowlessHost host in new WindowlessHost[] { titleBar, playback })
                {
                    host.PerformLayout();
                    Assert.NotEmpty(host.WindowlessControls);
                    foreach (WindowlessControl button in host.WindowlessControls)
                    {
                        Rectangle bounds = button.Bounds;
                        bool clickable = Enumerable.Range(bounds.Left, bounds.Width)
                            .Any(x => Enumerable.Range(bounds.Top, bounds.Height).Any(y => host.WindowlessControls.FindControl(new Point(x, y)) == button));
                        Assert.True(clickable, host.GetType().Name + " has a button at " + bounds + " that no click reaches");
                    }
                }
            }
        }

        /// <summary>
        /// The pan/tilt camera menu shows one button per camera of its list, in list order, as cameras are removed
        /// or the list is emptied, and disposes only the cameras that left the list.
        /// </summary>
        [Fact]
        public void CamerasMenu_FollowsItsListAndDisposesOnlyRemovedCameras()
        {
            var a = new CameraInfo("A", 1, true, FirmwareDeviceType.UnknownDevice);
            var b = new CameraInfo("B", 2, true, FirmwareDeviceType.UnknownDevice);
            var c = new CameraInfo("C", 3, true, FirmwareDeviceType.UnknownDevice);
            var cameras = new BindingList<CameraInfo> { a, b, c };
            using (var menu = new CamerasMenu())
            {
                menu.DataSource = cameras;
                Assert.Equal(new[] { "A", "B", "C" }, menu.WindowlessControls.Select(button => button.Text));

                cameras.RemoveAt(0);
                Assert.Equal(new[] { "B", "C" }, menu.WindowlessControls.Select(button => button.Text));
                Assert.Equal(new[] { true, false, false }, new[] { a, b, c }.Select(camera => camera.IsDisposed));

                cameras.Clear();
                Assert.Empty(menu.WindowlessControls);
                Assert.True(b.IsDisposed && c.IsDisposed);
            }
        }
    }
}
