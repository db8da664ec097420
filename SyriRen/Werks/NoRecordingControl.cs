/*
 * Drawn entirely in OnPaint from three values: Title, IsSelected and Text. Each of them calls
 * Invalidate when it changes, so a change repaints on the next paint cycle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// Fills an image window that has no recording to play: the camera's title above a message,
    /// framed in the accent colour while the window is selected.
    /// </summary>
    public class NoRecordingControl : Control
    {
        private string m_title;
        private bool m_isSelected;

        public NoRecordingControl()
        {
            // Double buffering, with all painting done in WM_PAINT, avoids flicker. ResizeRedraw
            // repaints the whole control on resize, so the centred message stays centred.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            ForeColor = C.Color_CalbeliaGray1;
        }

        public string Title
        {
            get { return m_title; }
            set
            {
                m_title = value;
                Invalidate();
            }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                m_isSelected = value;
                Invalidate();
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var bounds = ClientRectangle;
            // The title strip is inset 4 pixels and is one font line tall. In a 200-pixel-wide
            // control it is 192 pixels wide at (4,4), and longer titles end in an ellipsis.
            TextRenderer.DrawText(e.Graphics, m_title, Font, new Rectangle(bounds.X + 4, bounds.Y + 4, bounds.Width - 8, Font.Height), ForeColor, TextFormatFlags.EndEllipsis);
            // The message is centred over the whole client area, not below the title, so a long
            // wrapped message can overlap the title strip.
            TextRenderer.DrawText(e.Graphics, Text, Font, bounds, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            if (m_isSelected)
            {
                using (var pen = new Pen(C.Color_CalbeliaTealAccent, 2))
                {
                    // The frame is drawn 1 pixel in and 2 pixels smaller so that the 2-pixel
                    // stroke runs along the control's edges.
                    e.Graphics.DrawRectangle(pen, 1, 1, bounds.Width - 2, bounds.Height - 2);
                }
            }
        }
    }
}
