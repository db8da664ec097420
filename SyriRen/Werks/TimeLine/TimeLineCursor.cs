namespace SyriRen.Werks.TimeLine
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using SyriRen.Werks.Controls.Windowless;
    using SyriRen.Werks.Utilities;

    /// <summary>
    /// Class for drawing the cursor.
    /// </summary>
    internal class TimeLineCursor : WindowlessButton
    {
        private int m_position;
        private bool m_disposed;

        /// <summary>
        /// Initializes a new instance of the TimeLineCursor class.
        /// </summary>
        /// <param name="owner">The windowless host.</param>
        public TimeLineCursor(IWindowlessHost owner)
            : base(owner)
        {
            // Outline drawing is off so that only the image and the line mark the cursor.
            AutoOutline = false;
            LineColor = Color.FromArgb(190, 30, 45);
            LineWidth = 3;
            // The image may be null if loading fails; DrawImage and DrawLine both allow for that.
            ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.Cursor.png", false);
            ImageAlign = ContentAlignment.BottomLeft;
            Disposed += TimeLineCursor_Disposed;
        }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        public Bitmap Image
        {
            get
            {
                return ImageNormal;
            }

            set
            {
                ImageNormal = value;
            }
        }

        /// <summary>
        /// Gets or sets the LineColor.
        /// </summary>
        public Color LineColor { get; set; }

        /// <summary>
        /// Gets or sets the LineWidth.
        /// </summary>
        public float LineWidth { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public int Position
        {
            get
            {
                return m_position;
            }

            set
            {
                if (m_position != value)
                {
                    m_position = value;
                    // The button is centred on the position, so Position names the line's x
                    // coordinate and Left trails it by half the width; e.g. position 200 with
                    // width 11 gives Left 195.
                    Left = m_position - Width / 2;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Paint the control.
        /// </summary>
        /// <param name="graphics">A Graphics object.</param>
        public override void Paint(Graphics graphics)
        {
            // The base paints the image first, so the line is drawn over it.
            base.Paint(graphics);
            DrawLine(graphics);
        }

        /// <summary>
        /// Draw the image.
        /// </summary>
        /// <param name="graphics">A Graphics object.</param>
        /// <param name="image">An image to draw.</param>
        protected override void DrawImage(Graphics graphics, Image image)
        {
            if ((graphics != null) && (image != null))
            {
                // The image is drawn unscaled; only its location is adjusted for DPI, so its pixel
                // size stays fixed.
                graphics.DrawImageUnscaled(image, GetDrawImageLocation(image, ImageAlign, graphics.DpiX));
            }
        }

        /// <summary>
        /// Draw the cursor.
        /// </summary>
        /// <param name="graphics">A Graphics object.</param>
        private void DrawLine(Graphics graphics)
        {
            var cursorPosX = Left + (Width / 2.0f);
            // The line stops where the image begins, scaled to the device DPI, so it does not run
            // through the marker image. With no image it reaches the bottom.
            var bottomLeft = Bottom - DpiHelper.GetFloatValue(ImageNormal == null ? 0 : ImageNormal.Height, graphics.DpiY);

            using (var pen = new Pen(LineColor, LineWidth))
            {
                graphics.DrawLine(pen, new PointF(cursorPosX, Top), new PointF(cursorPosX, bottomLeft));
            }
        }

        /// <summary>
        /// Event handle for control disposed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void TimeLineCursor_Disposed(object sender, EventArgs e)
        {
            // The handler unhooks itself first, and the flag keeps the bitmap from being disposed
            // twice if the event is raised again.
            Disposed -= TimeLineCursor_Disposed;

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
