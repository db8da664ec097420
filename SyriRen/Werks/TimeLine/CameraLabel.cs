/*
 * Sets up a timeline label with black text, left-aligned and vertically centered, that is cut off
 * with an ellipsis when it is too long.
 */
using System.Drawing;
using SyriRen.Werks.Controls.Windowless;

namespace SyriRen.Werks.TimeLine
{
    public class CameraLabel : WindowlessLabel
    {
        public CameraLabel(IWindowlessHost owner)
            : base(owner)
        {
            Foreground = Color.Black;
            TextAlign = ContentAlignment.MiddleLeft;
            TextTrimming = StringTrimming.EllipsisCharacter;
        }
    }
}
