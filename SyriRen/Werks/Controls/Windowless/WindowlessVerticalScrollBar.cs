using System;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// This class describes the vertical scrollbar of container.
    /// </summary>
    public class WindowlessVerticalScrollBar : WindowlessBaseScrollBarControl
    {
        /// <summary>
        /// This const stores the corner radius of small rounded rectangle
        /// </summary>
        const float s_radius = 3f;
        /// <summary>
        /// This const stores the width of scroll bar.
        /// </summary>
        const int s_scrollerWidth = 7;
        /// <summary>
        /// This property stores the pen useded to draw the slider.
        /// </summary>
        Pen m_pen;
        /// <summary>
        /// This property stores the alignment of scrollbar.
        /// </summary>
        LeftRightAlignment m_alignment;
        /// <summary>
        /// This property stores the position and size of slider.
        /// </summary>
        Rectangle m_buttonRect;
        /// <summary>
        /// This property indicates that scrolling is being performed.
        /// </summary>
        bool m_dragging;
        /// <summary>
        /// This property stores the mouse location within control when
        /// scrolling starts.
        /// </summary>
        int m_startMouseY;
        /// <summary>
        /// This property stores the value of mouse down operation.
        /// </summary>
        int m_startScrollY;
        /// <summary>
        /// This property stores current cursor of control.
        /// </summary>
        Cursor m_originalCursor;
        /// <summary>
        /// This constructor initializes the class.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="alignment"></param>
        public WindowlessVerticalScrollBar(IWindowlessScrollableHost owner, LeftRightAlignment alignment = LeftRightAlignment.Right)
            : base(owner)
        {
            m_alignment = alignment;
            // Alpha 190 of 255 makes the slider outline partly see-through.
            m_pen = new Pen(Color.FromArgb(190, Color.Black), 1.5f);
        }

        /// <summary>
        /// This property declares the alignment of container.
        /// </summary>
        public LeftRightAlignment Alignment
        {
            get
            {
                return m_alignment;
            }
        }
        /// <summary>
        /// This method draw the container.
        /// </summary>
        /// <param name="graphics">The grpahics device.</param>
        public override void Paint(Graphics graphics)
        {
            base.Paint(graphics);

            var scrollButtonRect = (RectangleF) m_buttonRect;

            using (var path = GraphicsHelpers.GetRoundedRectangle(scrollButtonRect, s_radius, s_radius, s_radius, s_radius))
            {
                graphics.DrawPath(m_pen, path);
            }

            // The second outline is drawn 1.6 px inside the first, giving a double border around
            // the slider.
            scrollButtonRect.Inflate(-1.6f, -1.6f);

            using (var path = GraphicsHelpers.GetRoundedRectangle(scrollButtonRect, s_radius, s_radius, s_radius, s_radius))
            {
                graphics.DrawPath(m_pen, path);
            }
        }
        /// <summary>
        /// This method applies margins to control's area
        /// </summary>
        /// <param name="controlArea"></param>
        /// <returns></returns>
        public static Rectangle ApplyMargins(Rectangle controlArea)
        {
            var result = Rectangle.FromLTRB(
                controlArea.Left + s_margins.Left, controlArea.Top + s_margins.Top, 
                controlArea.Right - s_margins.Right, controlArea.Bottom - s_margins.Bottom);

            return result;
        }
        /// <summary>
        /// This method is called by MouseEnter event.
        /// </summary>
        /// <param name="e">The source mouse event argument.</param>
        public override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // The host cursor is saved on enter and put back on leave, so the scrollbar always
            // shows the default arrow.
            m_originalCursor = Owner.Cursor;

            Owner.Cursor = Cursors.Default;
        }
        /// <summary>
        /// This method is called when mouse leaves control.
        /// </summary>
        /// <param name="e">The source event argument.</param>
        public override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            Owner.Cursor = m_originalCursor;
        }
        /// <summary>
        /// This method is called when mouse has been clicked.
        /// </summary>
        /// <param name="e">The source event argument</param>
        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            m_dragging = true;
            // The mouse start point and scroll start point are kept so each move computes from the
            // drag start, not from the last step, and rounding does not build up.
            m_startMouseY = e.Y;
            m_startScrollY = Owner.ScrollPosition.Y;
        }
        /// <summary>
        /// This method is called when mouse is being moved;
        /// </summary>
        /// <param name="e">The source event argument.</param>
        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (false == m_dragging)
            {
                return;
            }

            // Mouse travel is divided by Ratio to turn slider pixels into content pixels;
            // TryScroll then clamps the result.
            Owner.TryScroll(new Point(0, m_startScrollY +
                Convert.ToInt32((e.Y - m_startMouseY) / Ratio)));
        }
        /// <summary>
        /// This method is called when mouse button has been released.
        /// </summary>
        /// <param name="e">The source event argument.</param>
        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (true == m_dragging)
            {
                m_dragging = false;
            }
        }
        /// <summary>
        /// This method is fired when the container size is changed.
        /// </summary>
        /// <param name="containerSize">The container size.</param>
        protected sealed override void OnContainerSizeChanged(Size containerSize)
        {
            // The scrollbar spans the full content height, and its bounds are in content
            // coordinates.
            var bounds = CalculateScrollerBounds(m_alignment, containerSize, ContentSize);

            SetBounds(bounds);

            m_buttonRect = CalculateScrollButtonBounds(Owner.ScrollPosition);
        }
        /// <summary>
        /// This method is fired when the content size is changed.
        /// </summary>
        /// <param name="contentSize">The content size.</param>
        protected sealed override void OnContentSizeChanged(Size contentSize)
        {
            m_buttonRect = CalculateScrollButtonBounds(Owner.ScrollPosition);
        }
        /// <summary>
        /// This method is fired when the container is scrolled.
        /// </summary>
        /// <param name="scrollPos">The new scroll position.</param>
        protected sealed override void OnContentScrolled(Point scrollPos)
        {
            base.OnContentScrolled(scrollPos);

            // Bounds are computed again on scroll too, because they depend on container width and
            // content height.
            var bounds = CalculateScrollerBounds(m_alignment, ContainerSize, ContentSize);

            SetBounds(bounds);

            m_buttonRect = CalculateScrollButtonBounds(scrollPos);
        }
        /// <summary>
        /// This methgod creates the scrollbar bounds with desired alignment and 
        /// current container cize.
        /// </summary>
        /// <param name="aligment">The scrollbar aligment.</param>
        /// <param name="containerSize">The container size.</param>
        /// <returns>The scroll bounds.</returns>
        static Rectangle CalculateScrollerBounds(LeftRightAlignment aligment, Size containerSize, Size contentSize)
        {
            // Right aligned places the bar at containerSize.Width - 19, since the area width is 7
            // + 6 + 6.
            var vertOrigin = (aligment == LeftRightAlignment.Left) ? 0 : containerSize.Width - s_scrollAreaWidth;
            var size = new Rectangle(vertOrigin, 0, s_scrollAreaWidth, contentSize.Height);
            return size;
        }
        /// <summary>
        /// This method makes cleanup.
        /// </summary>
        /// <param name="disposing"></param>
        protected sealed override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_pen.TryDispose();
                m_pen = null;
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// This method calculates bounds of scroll button.
        /// </summary>
        /// <param name="scrollPos">Current scroll position.</param>
        /// <returns>The new bounds of scroll button.</returns>
        Rectangle CalculateScrollButtonBounds(Point scrollPos)
        {
            // The slider top adds scrollPos.Y so it stays in view within the content-tall bar,
            // plus the scaled offset; its height is the visible height scaled by Ratio.
            var scrollButtonSize = new Rectangle(Bounds.Left + scrollPos.X, 
                Bounds.Top + scrollPos.Y + Convert.ToInt32(scrollPos.Y * Ratio), Bounds.Width,
                Convert.ToInt32(ContainerSize.Height * Ratio));

            // Margins of 6 horizontal and 4 vertical cut the 19-pixel area down to a 7-pixel
            // slider.
            var result = ApplyMargins(scrollButtonSize);

            return result;
        }
        /// <summary>
        /// This property stores the scroll content margins
        /// </summary>
        static Padding s_margins = new Padding(6, 4, 6, 4);
        /// <summary>
        /// This property stores the scroll area width
        /// </summary>
        static int s_scrollAreaWidth = s_scrollerWidth + s_margins.Left + s_margins.Right;
    }
}
