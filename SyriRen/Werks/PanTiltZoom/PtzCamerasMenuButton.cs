/*
 * Menu row for one camera: it draws the camera's status icon in the left margin and the camera's
 * name, greyed when the camera is not detected. Tag must hold a CameraInfo before painting, since
 * Camera casts it.
 */
using System;
using System.Drawing;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Settings;

namespace SyriRen.Werks.PanTiltZoom
{
    public class PtzCamerasMenuButton : WindowlessCheckButton
    {
        public PtzCamerasMenuButton(IWindowlessHost host)
            : base(host)
        {
        }

        protected override void DrawCurrentImage(Graphics graphics)
        {
            base.DrawCurrentImage(graphics);

            Image image = Camera.Icon;
            if (image != null)
            {
                int x = 2;
                int width = LeftMargin - 2;

                // A narrower icon is centred. With LeftMargin 30 the bound is 28, so a 16-pixel
                // icon gives x = 2 + round((28 - 2 - 16) / 2.0) = 7. A wider icon stays at x 2 and
                // is clipped.
                if ((x + image.Width) < width)
                {
                    x = x + Convert.ToInt32((width - x - image.Width) / 2.0f);
                    width = image.Width;
                }

                graphics.DrawImageUnscaledAndClipped(image, new Rectangle(x, Top, width, Height));

                image.Dispose();
            }
        }

        protected override void DrawCurrentText(Graphics graphics)
        {
            if (Text == null)
            {
                return;
            }

            if (Camera.IsDetected)
            {
                base.DrawCurrentText(graphics);
            }
            else // offline
            {
                using (var brush = new SolidBrush(C.Color_CalbeliaGray4))
                {
                    DrawText(graphics, Text, brush);
                }
            }
        }

        private CameraInfo Camera { get { return (CameraInfo)Tag; } }
    }
}
