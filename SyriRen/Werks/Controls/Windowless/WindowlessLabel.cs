/*
 * Paints a label by drawing its optional background image, then its text with a fresh solid brush
 * in the foreground colour.
 */
using System.Drawing;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// Windowless text, drawn over an optional background image.
    /// </summary>
    public class WindowlessLabel : WindowlessControl
    {
        private Color m_foreground = Color.Black;

        public WindowlessLabel(IWindowlessHost owner)
            : base(owner)
        {
        }

        public Color Foreground
        {
            get { return m_foreground; }
            set
            {
                // Only a real change repaints, so assigning the same colour costs nothing.
                if (m_foreground != value)
                {
                    m_foreground = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Setting the image does not invalidate; it appears at the next repaint.
        /// </summary>
        public Image BackgroundImage { get; set; }

        public override void Paint(Graphics graphics)
        {
            DrawImage(graphics, BackgroundImage);
            if (!string.IsNullOrEmpty(Text))
            {
                // The brush is created per paint and disposed at once; null or empty text skips
                // it.
                using (Brush brush = new SolidBrush(m_foreground))
                {
                    DrawText(graphics, Text, brush);
                }
            }
        }
    }
}
