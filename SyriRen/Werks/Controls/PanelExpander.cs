/*
 * A header that keeps the Visible state of an attached Panel in step with Expanded, and paints an
 * image for that state followed by its text. Clicks go through OnClick. An expanded header
 * collapses unless RadioStyle is set. A collapsed header raises Expand and expands unless a
 * handler cancels. The Expanded setter updates the panel and repaints, and the Panel setter
 * applies the current state to a newly attached panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A header that shows or hides its <see cref="Panel"/> when clicked. In radio style a click
    /// only expands; otherwise it toggles. Expanding can be vetoed through <see cref="Expand"/>.
    /// </summary>
    public class PanelExpander : Control
    {
        /// <summary>
        /// The header starts expanded, matching DefaultValue(true).
        /// </summary>
        private bool m_expanded = true;
        private Control m_panel;

        public PanelExpander()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            Cursor = Cursors.Hand;
        }

        public event CancelEventHandler Expand;

        public bool Border { get; set; }
        public bool RadioStyle { get; set; }
        public Image ExpandedImage { get; set; }
        public Image CollapsedImage { get; set; }

        public Control Panel
        {
            get { return m_panel; }
            set
            {
                m_panel = value;
                if (m_panel != null)
                {
                    // A newly attached panel takes on the current state at once. Replacing the
                    // panel does not change the visibility of the one it replaces.
                    m_panel.Visible = m_expanded;
                }
            }
        }

        [DefaultValue(true)]
        public bool Expanded
        {
            get { return m_expanded; }
            set
            {
                if (m_expanded != value)
                {
                    m_expanded = value;
                    if (m_panel != null)
                    {
                        m_panel.Visible = value;
                    }
                    Invalidate();
                }
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (m_expanded)
            {
                // In radio style, clicking an expanded header does nothing; only code that sets
                // Expanded can collapse it.
                if (!RadioStyle)
                {
                    Expanded = false;
                }
                return;
            }
            // Expand is raised only when a click would expand the header. Setting Expanded to true
            // from code skips it.
            CancelEventArgs ce = new CancelEventArgs();
            CancelEventHandler handler = Expand;
            if (handler != null)
            {
                handler(this, ce);
            }
            if (!ce.Cancel)
            {
                Expanded = true;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Text starts 4 px in, or after the image plus 4 px: a 16 px image moves the text to x
            // = 24.
            int x = 4;
            Image image = m_expanded ? ExpandedImage : CollapsedImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, x, (Height - image.Height) / 2, image.Width, image.Height);
                x += image.Width + 4;
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(x, 0, Width - x, Height), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if (Border)
            {
                // The line is drawn at Height - 1 so it falls on the last visible row.
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
            }
        }
    }
}
