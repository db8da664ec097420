/*
 * Draws a disabled windowless button whose image is painted at the top and a vertical line runs
 * down its horizontal centre from below the image to its bottom edge. The line's color and width
 * can be set, and the bitmap loaded in the constructor is disposed once when the control raises
 * Disposed.
 */
using System;
using System.Drawing;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.TimeLine
{
    internal class DayDivider : WindowlessButton
    {
        public DayDivider(IWindowlessHost owner)
            : base(owner)
        {
            LineColor = Color.Black;
            LineWidth = 3;
            Enabled = false;
            // The load may yield null; painting then skips the image and the line starts at Top.
            ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.DayDivider.png", false);
            Disposed += new EventHandler(DayDivider_Disposed);
        }

        public Bitmap Image
        {
            get { return ImageNormal; }
            set { ImageNormal = value; }
        }

        public Color LineColor { get; set; }
        public float LineWidth { get; set; }

        public override void Paint(Graphics graphics)
        {
            base.Paint(graphics);
            DrawLine(graphics);
        }

        protected override void DrawImage(Graphics graphics, Image image)
        {
            // Draws at native pixel size; GetDrawImageLocation places it by ImageAlign and
            // horizontal DPI.
            if (graphics != null && image != null)
            {
                graphics.DrawImageUnscaled(image, GetDrawImageLocation(image, ImageAlign, graphics.DpiX));
            }
        }

        private void DrawLine(Graphics graphics)
        {
            float x = Left + Width / 2f;
            // The line starts below the image, with its pixel height converted by DpiHelper for
            // the vertical DPI.
            float y = Top + DpiHelper.GetFloatValue(ImageNormal == null ? 0 : ImageNormal.Height, graphics.DpiY);
            using (Pen pen = new Pen(LineColor, LineWidth))
            {
                graphics.DrawLine(pen, x, y, x, Bottom);
            }
        }

        private bool m_disposed;
        private void DayDivider_Disposed(object sender, EventArgs e)
        {
            // Unsubscribing first and the m_disposed flag together keep the bitmap from being
            // disposed twice; afterwards Image returns null.
            Disposed -= new EventHandler(DayDivider_Disposed);
            if (!m_disposed)
            {
                m_disposed = true;
                if (ImageNormal != null)
                {
                    ImageNormal.Dispose();
                    ImageNormal = null;
                }
            }
        }
    }
}
