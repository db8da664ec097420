using System.Drawing;
using System.Linq;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Controls.Windowless;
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
    }
}
