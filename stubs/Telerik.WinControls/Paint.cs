// Stand-in for the Telerik WinForms controls: the drawing surface handed to renderers.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Telerik.WinControls.Paint
{
    /// <summary>
    /// This stub declares only two of the drawing members of Telerik's IGraphics, and
    /// RadGdiGraphics passes them straight to a GDI+ Graphics.
    /// </summary>
    public interface IGraphics
    {
        SizeF MeasureString(string text, Font font, StringFormat stringFormat);

        /// <summary>
        /// The string format's horizontal alignment is kept; alignment places the text vertically.
        /// </summary>
        void DrawString(string text, RectangleF rectangle, Font font, Color color, ContentAlignment alignment, StringFormat stringFormat, Orientation orientation, bool flipText);
    }

    internal class RadGdiGraphics : IGraphics
    {
        private readonly Graphics graphics;

        public RadGdiGraphics(Graphics graphics)
        {
            this.graphics = graphics;
        }

        public SizeF MeasureString(string text, Font font, StringFormat stringFormat)
        {
            return graphics.MeasureString(text, font, PointF.Empty, stringFormat);
        }

        public void DrawString(string text, RectangleF rectangle, Font font, Color color, ContentAlignment alignment, StringFormat stringFormat, Orientation orientation, bool flipText)
        {
            using (StringFormat format = (StringFormat)stringFormat.Clone())
            using (SolidBrush brush = new SolidBrush(color))
            {
                // ContentAlignment rows: Top* below 16, Middle* below 256, Bottom* from 256.
                format.LineAlignment = (int)alignment >= 256 ? StringAlignment.Far : (int)alignment >= 16 ? StringAlignment.Center : StringAlignment.Near;
                if (orientation == Orientation.Vertical)
                {
                    format.FormatFlags |= StringFormatFlags.DirectionVertical;
                }
                GraphicsState state = graphics.Save();
                if (flipText)
                {
                    graphics.TranslateTransform(rectangle.Left + rectangle.Width / 2, rectangle.Top + rectangle.Height / 2);
                    graphics.RotateTransform(180);
                    graphics.TranslateTransform(-(rectangle.Left + rectangle.Width / 2), -(rectangle.Top + rectangle.Height / 2));
                }
                graphics.DrawString(text, font, brush, rectangle, format);
                graphics.Restore(state);
            }
        }
    }
}
