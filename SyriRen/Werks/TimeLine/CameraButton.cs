/*
 * Sets up a check button for the timeline that draws a camera image, with a separate image for the
 * checked state, centered under a hand cursor and with no automatic outline.
 */
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Controls.Windowless;

namespace SyriRen.Werks.TimeLine
{
    public class CameraButton : WindowlessCheckButton
    {
        public CameraButton(IWindowlessHost owner)
            : base(owner)
        {
            ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.ViewCamera.png", false);
            ImageChecked = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.ViewCamera_Checked.png", false);
            ImageAlign = ContentAlignment.MiddleCenter;
            Cursor = Cursors.Hand;
            AutoOutline = false;
        }
    }
}
