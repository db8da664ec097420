/*
 * Hosts windowless controls in a user control: it owns their container and acts as its
 * IWindowlessHost for capture, tooltips and design-mode checks. Each paint, mouse and key override
 * runs the base handling, so the host's own event subscribers see input first, and then forwards
 * the event to the container. Capture is mirrored on the real window. Subclasses can lay out a row
 * of buttons with CenterHorizontally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// User control which can contain windowless controls.
    /// </summary>
    public class WindowlessHost : UserControl, IWindowlessHost
    {
        /// <summary>
        /// One tooltip shared by all windowless controls and shown at the cursor for whichever
        /// control asks.
        /// </summary>
        private readonly ToolTip m_toolTip = new ToolTip();

        public WindowlessHost()
        {
            // The container gets this host as owner so it can hide the tooltip on presses.
            WindowlessControls = new WindowlessControlContainer(this);
            // With user painting done wholly in WM_PAINT and double buffered, background and
            // controls are composed off-screen in one pass; ResizeRedraw repaints the whole client
            // area on every resize.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// Gets the windowless controls.
        /// </summary>
        [Browsable(false)]
        public WindowlessControlContainer WindowlessControls { get; private set; }

        /// <summary>
        /// Gets or sets the font of the buttons' text.
        /// </summary>
        public Font ButtonFont { get; set; }

        public void SetCapture(WindowlessControl control)
        {
            WindowlessControls.SetCapture(control);
            // Window capture is taken as well, so moves and the release still arrive when the
            // pointer leaves the host.
            Capture = true;
        }

        public void ReleaseCapture(WindowlessControl control)
        {
            WindowlessControls.ReleaseCapture(control);
            // Window capture is dropped even when the container ignores the release because
            // another control holds the capture.
            Capture = false;
        }

        public void UpdateToolTip(WindowlessControl control)
        {
            // Hides the tooltip for null, for empty text, or while the window handle is not yet
            // created.
            if (control == null || String.IsNullOrEmpty(control.ToolTipText) || !IsHandleCreated)
            {
                m_toolTip.Hide(this);
                return;
            }
            Point pt = PointToClient(Cursor.Position);
            // Placed at the cursor's client position, 20 pixels lower so the text sits below the
            // pointer.
            m_toolTip.Show(control.ToolTipText, this, pt.X, pt.Y + 20);
        }

        /// <summary>
        /// Sizes the buttons to their normal image and lays them out in one row, <paramref name="spacing"/>
        /// apart, centred across the host (moved by <paramref name="xOffset"/>) at <paramref name="top"/>.
        /// </summary>
        protected void CenterHorizontally(int top, int spacing, int xOffset, params WindowlessButton[] buttons)
        {
            // Spacing counts the gaps between buttons: three buttons 40, 50 and 40 wide with
            // spacing 10 give 20 + 130 = 150. On a host 300 wide, they start at x = 75 + xOffset,
            // then 125 and 185; an odd leftover is rounded down by integer division.
            int rowWidth = spacing * (buttons.Length - 1);
            foreach (WindowlessButton button in buttons)
            {
                rowWidth += button.ImageNormal.Width;
            }
            int x = (Width - rowWidth) / 2 + xOffset;
            foreach (WindowlessButton button in buttons)
            {
                button.Bounds = new Rectangle(x, top, button.ImageNormal.Width, button.ImageNormal.Height);
                x += button.ImageNormal.Width + spacing;
            }
        }

        /// <summary>
        /// Explicit implementation exposes the protected DesignMode through the host interface.
        /// </summary>
        bool IWindowlessHost.DesignMode
        {
            get { return DesignMode; }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Base painting comes first so the windowless controls are drawn over the host's own
            // background and content.
            base.OnPaintBackground(e);
            WindowlessControls.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            WindowlessControls.OnPaint(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            WindowlessControls.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            WindowlessControls.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            WindowlessControls.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            WindowlessControls.OnMouseMove(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            WindowlessControls.OnMouseWheel(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            WindowlessControls.OnKeyDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the container disposes every windowless control and the hover timer.
                WindowlessControls.Dispose();
                m_toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
