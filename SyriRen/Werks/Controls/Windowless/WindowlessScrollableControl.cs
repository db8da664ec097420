using System;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// This class provides a basic implementation of <see cref="IWindowlessScrollableHost"/> interface.
    /// </summary>
    public class WindowlessScrollableControl : WindowlessControl, IWindowlessScrollableHost
    {
        /// <summary>
        /// This class provides nested properties names used by <see cref="WindowlessControl"/>.
        /// </summary>
        public static class Property
        {
            /// <summary>
            /// The <see cref="ContentSize"/> name.
            /// </summary>            
            public const string ContentSize = "ContentSize";
            /// <summary>
            /// The <see cref="ContainerScrolled"/> name.
            /// </summary>
            public const string ContainerScrolled = "ContainerScrolled";
            /// <summary>
            /// The <see cref="ContainerSize"/> name.
            /// </summary>
            public const string ContainerSize = "ContainerSize";
        }

        /// <summary>
        /// This property stores the collection of windowless controls presented
        /// in container.
        /// </summary>
        WindowlessControlContainer m_windowlessControls;
        /// <summary>
        /// This property stores the collection of windowless scrollbars presented
        /// in container.
        /// </summary>
        WindowlessControlContainer m_windowlessScrollbars;
        /// <summary>
        /// This store the scrollable content size.
        /// </summary>
        Size m_scrollContentSize;
        /// <summary>
        /// This store the scrollable content image.
        /// </summary>
        Bitmap m_scrollContentImage;
        /// <summary>
        /// This property stores reference to vertical scrollbar.
        /// </summary>
        WindowlessVerticalScrollBar m_verticalScrollbar;
        /// <summary>
        /// This property stores the default cursor that is used when the real
        /// cursor should not be visible.
        /// </summary>
        Cursor m_defaultCursor;
        /// <summary>
        /// This property stores the scrolling position.
        /// </summary>
        Point m_shiftSize;
        /// <summary>
        /// This event is raised when the content size is changed.
        /// </summary>
        public event PropertyValueChangedHandler<Size> ContentSizeChanged;
        /// <summary>
        /// This event is fired when the container size is changed.
        /// </summary>
        public event PropertyValueChangedHandler<Size> ContainerSizeChanged;
        /// <summary>
        /// This property notifies that the shift position has been changed.
        /// </summary>
        public event PropertyValueChangedHandler<Point> ContentScrolled;
        /// <summary>
        /// This constructor initializes the class.
        /// </summary>
        /// <param name="owner">The owner control.</param>
        public WindowlessScrollableControl(IWindowlessHost owner)
            : base(owner)
        {
            // The 1x1 placeholder keeps paint and dispose from meeting a null image before
            // ContentSize is first set; a zero-size Bitmap would throw.
            m_scrollContentImage = new Bitmap(1, 1);
            m_defaultCursor = Cursors.Default;
            m_windowlessControls = new WindowlessControlContainer(this);
            m_windowlessScrollbars = new WindowlessControlContainer(this);
            m_verticalScrollbar = new WindowlessVerticalScrollBar(this);

            // Scrollbars live in their own container so they get mouse input without the scroll
            // offset added, unlike the content controls.
            m_windowlessScrollbars.Add(m_verticalScrollbar);
        }
        /// <summary>
        /// This method determines whether the scrollbar is being pressed.
        /// </summary>
        /// <param name="pt">The checking point.</param>
        /// <returns>If the scrollbar is being pressed...</returns>
        public bool IsScrollbarArea(Point pt)
        {
            return m_verticalScrollbar.Bounds.Contains(pt);
        }
        /// <summary>
        /// This ethod paints all controls presented in <paramref name="graphics"/>.
        /// </summary>
        /// <param name="graphics"></param>
        public override void PaintBackground(Graphics ownerGfx)
        {
            // Background is painted into the off-screen content image, not the owner surface; only
            // Paint copies the image out to the owner.
            using (var contentGfx = CreateContentGraphics())
            {
                var paintArgs = new PaintEventArgs(contentGfx, new Rectangle(Point.Empty, m_scrollContentImage.Size));

                // Content controls go first so the scrollbars are painted over them.
                m_windowlessControls.OnPaintBackground(paintArgs);
                m_windowlessScrollbars.OnPaintBackground(paintArgs);
            }
        }
        /// <summary>
        /// This ethod paints all controls presented in <paramref name="graphics"/>.
        /// </summary>
        /// <param name="graphics"></param>
        public override void Paint(Graphics ownerGfx)
        {
            using (var contentGfx = CreateContentGraphics())
            {
                var paintArgs = new PaintEventArgs(contentGfx, new Rectangle(Point.Empty, m_scrollContentImage.Size));

                // Children paint in content coordinates across the whole image; the scrolled part
                // is picked out afterwards by CalcSourceArea.
                m_windowlessControls.OnPaint(paintArgs);
                m_windowlessScrollbars.OnPaint(paintArgs);
            }

            // Copies only the visible window: source is the image area at the scroll offset with
            // the size of Bounds, so with Bounds height 200 and scroll Y 150 rows 150 to 349 are
            // shown.
            ownerGfx.DrawImage(m_scrollContentImage, Bounds, CalcSourceArea(Bounds), GraphicsUnit.Pixel);
        }
        /// <summary>
        /// This property declares the scrollable content surface.
        /// </summary>
        public Size ContentSize
        {
            get
            {
                return m_scrollContentSize;
            }
            set
            {
                // Setting the same size does nothing, so the image is not recreated and no event
                // is raised.
                if (m_scrollContentSize != value)
                {
                    var oldValue = m_scrollContentSize;

                    m_scrollContentSize = value;

                    // The image must be resized before listeners run, since they may paint or read
                    // the new content size.
                    UpdateScrollableContentImageSize(value);

                    ContentSizeChanged.RaisePropertyChanged(this, "ContentSize", oldValue, m_scrollContentSize);

                    Invalidate();
                }
            }
        }
        /// <summary>
        /// This property returns the font that is used to paint the text of buttons.
        /// </summary>
        public Font ButtonFont
        {
            get
            {
                return Owner.ButtonFont;
            }
            set
            {
                Owner.ButtonFont = value;
            }
        }
        /// <summary>
        /// This property declares <see cref="IWindowlessHost"/> state.
        /// </summary>
        public bool IsHandleCreated
        {
            get { return Owner.IsHandleCreated; }
        }
        /// <summary>
        /// This property declares whether the <see cref="IWindowlessHost"/> object is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return Owner.IsDisposed; }
        }
        /// <summary>
        /// This method returns the given rectangle in screen coordinates.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public Rectangle RectangleToScreen(Rectangle rect)
        {
            return Owner.RectangleToScreen(rect);
        }
        /// <summary>
        /// This method release the capture.
        /// </summary>
        /// <param name="control">The calling control.</param>
        public void ReleaseCapture(WindowlessControl control)
        {
            // Capture is routed to the content container only; scrollbars do not take part in it.
            m_windowlessControls.ReleaseCapture(control);
        }
        /// <summary>
        /// This method capture the mouse.
        /// </summary>
        /// <param name="control"></param>
        public void SetCapture(WindowlessControl control)
        {
            m_windowlessControls.SetCapture(control);
        }
        /// <summary>
        /// This method updates tooltip.
        /// </summary>
        /// <param name="control"></param>
        public void UpdateToolTip(WindowlessControl control)
        {
            Owner.UpdateToolTip(control);
        }
        /// <summary>
        /// This property returns the collection of windowless controls
        /// presented in the container.
        /// </summary>
        public WindowlessControlContainer WindowlessControls
        {
            get
            {
                return m_windowlessControls;
            }
        }
        /// <summary>
        /// This property returns current handle.
        /// </summary>
        public IntPtr Handle
        {
            get { return Owner.Handle; }
        }
        /// <summary>
        /// This method invokes a method asynchroniously.
        /// </summary>
        /// <param name="method">The method to invoke.</param>
        /// <param name="args">The method arguments.</param>
        /// <returns>Result object.</returns>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return Owner.BeginInvoke(method, args);
        }
        /// <summary>
        /// This method gets result of asyn invokation.
        /// </summary>
        /// <param name="result">Listing result.</param>
        /// <returns>the value returned by invoked method.</returns>
        public object EndInvoke(IAsyncResult result)
        {
            return Owner.EndInvoke(result);
        }
        /// <summary>
        /// This method invokes the method.
        /// </summary>
        /// <param name="method"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public object Invoke(Delegate method, object[] args)
        {
            return Owner.Invoke(method, args);
        }
        /// <summary>
        /// This property declares whether the container is called from
        /// another thread.
        /// </summary>
        public bool InvokeRequired
        {
            get { return Owner.InvokeRequired; }
        }
        /// <summary>
        /// This property returns the design-time state.
        /// </summary>
        public bool DesignMode
        {
            get { return Owner.DesignMode; }
        }
        /// <summary>
        /// This event is used to track the cursor change.
        /// </summary>
        public event EventHandler CursorChanged
        {
            add
            {
                Owner.CursorChanged += value;
            }
            remove
            {
                Owner.CursorChanged -= value;
            }
        }
        /// <summary>
        /// This property declares the font of the owner.
        /// </summary>
        Font IWindowlessHost.Font
        {
            get
            {
                return Owner.Font;
            }
            set
            {
                Owner.Font = value;
            }
        }
        /// <summary>
        /// This method invalidates the windowless container.
        /// </summary>
        void IWindowlessHost.Invalidate()
        {
            // Only this control's area on the owner is repainted, not the whole owner.
            Owner.Invalidate(Bounds);
        }
        /// <summary>
        /// This method invalidates the selected portion of container surface.
        /// </summary>
        /// <param name="rect">The invalidating area.</param>
        void IWindowlessHost.Invalidate(Rectangle rect)
        {
            Owner.Invalidate(rect);
        }
        /// <summary>
        /// This method shifts content of control.
        /// </summary>
        /// <param name="value">The destination scroll vector.</param>
        public void TryScroll(Point value)
        {
            //do nothing if scroll is not performed s
            if (m_shiftSize == value)
            {
                return;
            }

            var oldValue = m_shiftSize;

            // The largest scroll offset is content height minus visible height, e.g. 1000 - 200 =
            // 800. It is zero or negative when the content fits.
            var scrollRange = m_scrollContentSize.Height - Height;

            // A target strictly inside the range is taken as is; the ends 0 and scrollRange
            // themselves fall to the clamping branches below.
            if (0 < value.Y && value.Y < scrollRange)
            {
                m_shiftSize = value;
            }
            else
                if (value.Y < m_shiftSize.Y && 0 < m_shiftSize.Y)
                {
                    m_shiftSize = new Point(value.X, 0);
                }
                else
                    if (m_shiftSize.Y < scrollRange && scrollRange <= value.Y)
                    {
                        m_shiftSize = new Point(value.X, scrollRange);
                    }

            // Listeners and repaint are triggered only on a real change, since clamped requests
            // can leave the position unchanged.
            if (oldValue != m_shiftSize)
            {
                ContentScrolled.RaisePropertyChanged(this, "ContainerScrolled", oldValue, m_shiftSize);

                Invalidate();
            }
        }
        /// <summary>
        /// This property returns the scrolling position of content.
        /// </summary>
        public Point ScrollPosition
        {
            get { return m_shiftSize; }
        }
        /// <summary>
        /// This method changes the controls interlayout.
        /// </summary>
        /// <param name="value">The new position.</param>
        protected override void SetBounds(Rectangle value)
        {
            // Same bounds do nothing, so ContainerSizeChanged is not raised twice for one size.
            if (Bounds != value)
            {
                var oldBounds = Bounds;

                base.SetBounds(value);

                if (false == m_shiftSize.IsEmpty)
                {
                    // The offset is adjusted only when the control grows while scrolled down, so
                    // less content is hidden below.
                    if (0 < m_shiftSize.Y && oldBounds.Height < value.Height)
                    {
                        // The height delta is negative here, so the offset moves up by how much
                        // the view grew, e.g. height 200 to 250 turns offset 300 into 250.
                        m_shiftSize.Y += (oldBounds.Height - value.Height);

                        // After the shift the offset is clamped to the new maximum and then to 0,
                        // so the view never goes past either end of the content.
                        if (m_shiftSize.Y > m_scrollContentSize.Height - value.Height)
                        {
                            m_shiftSize.Y = m_scrollContentSize.Height - value.Height;
                        }

                        if (m_shiftSize.Y < 0)
                        {
                            m_shiftSize.Y = 0;
                        }
                    }
                }

                // The old size is passed as Size.Empty rather than the real previous size.
                ContainerSizeChanged.RaisePropertyChanged(this, "ContainerSize", Size.Empty, value.Size);
            }
        }
        /// <summary>
        /// This method creates graphics device for <see cref="m_scrollContentImage"/>.
        /// </summary>
        /// <returns></returns>
        protected Graphics CreateContentGraphics()
        {
            // Callers own the returned Graphics and must dispose it, as both paint methods do with
            // using.
            return Graphics.FromImage(m_scrollContentImage);
        }
        /// <summary>
        /// This method calculates source image for drawing.
        /// </summary>
        /// <param name="bounds">The control boundaries.</param>
        /// <returns>The source rectangle.</returns>
        private Rectangle CalcSourceArea(Rectangle bounds)
        {
            // Source rectangle in image pixels: top-left at the scroll offset, same size as the
            // control.
            var sourceRect = new Rectangle(m_shiftSize, bounds.Size);

            return sourceRect;
        }
        /// <summary>
        /// This method update sizes of composition.
        /// </summary>
        /// <param name="size">The size to update.</param>
        private void UpdateScrollableContentImageSize(Size size)
        {
            if (m_scrollContentImage.Size != size)
            {
                // The old image is disposed before the swap to release its GDI memory; every size
                // change reallocates, with contents lost until the next paint.
                m_scrollContentImage.TryDispose();

                m_scrollContentImage = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            }
        }
        /// <summary>
        /// This method convert the global point to the local.
        /// </summary>
        /// <param name="pt">The global point.</param>
        /// <returns>The point, relative this control</returns>
        public Point PointToHostPoint(Point pt)
        {
            // Converts owner coordinates to coordinates relative to this control's top-left
            // corner.
            return new Point(pt.X - Left, pt.Y - Top);
        }
        /// <summary>
        /// This method is fired when mouse has been pressed.
        /// </summary>
        /// <param name="e">The source even argument.</param>
        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Content controls get points shifted by the scroll offset so hit tests match the full
            // content image; scrollbars get unshifted points.
            m_windowlessControls.OnMouseDown(UpdateMouseArgs(e));
            m_windowlessScrollbars.OnMouseDown(UpdateMouseArgs(e, false));
        }
        /// <summary>
        /// This method is fired when mouse has been relesed.
        /// </summary>
        /// <param name="e">The source even argument.</param>
        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            m_windowlessControls.OnMouseUp(UpdateMouseArgs(e));
            m_windowlessScrollbars.OnMouseUp(UpdateMouseArgs(e, false));
        }
        /// <summary>
        /// This method is fired when mouse has been moved.
        /// </summary>
        /// <param name="e">The source even argument.</param>
        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            m_windowlessControls.OnMouseMove(UpdateMouseArgs(e));
            m_windowlessScrollbars.OnMouseMove(UpdateMouseArgs(e, false));
        }
        /// <summary>
        /// This method is fired when the mouse wheel has been moved. 
        /// </summary>
        /// <param name="e">The source even argument.</param>
        public override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            m_windowlessControls.OnMouseWheel(UpdateMouseArgs(e));
            m_windowlessScrollbars.OnMouseWheel(UpdateMouseArgs(e, false));
        }
        /// <summary>
        /// This method is fired when the mouse cursor leaves current control.
        /// </summary>
        /// <param name="e">The source even argument.</param>
        public override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            m_windowlessControls.OnMouseLeave(e);
            m_windowlessScrollbars.OnMouseLeave(e);
        }
        /// <summary>
        /// This mehotd makes cleanup.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are dropped first so nothing is raised into listeners while the parts
                // below are torn down.
                ContentSizeChanged = null;
                ContainerSizeChanged = null;
                ContentScrolled = null;

                m_windowlessControls.Dispose();
                m_windowlessControls = null;

                m_windowlessScrollbars.Dispose();
                m_windowlessScrollbars = null;

                // The scrollbar is disposed here as well as through its container, so its Dispose
                // runs twice.
                m_scrollContentImage.Dispose();
                m_scrollContentImage = null;

                m_verticalScrollbar.Dispose();
                m_verticalScrollbar = null;
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// This method updates the mouse event argument by adding scrolling vector.
        /// </summary>
        /// <param name="e">The source mouse event argument.</param>
        /// <returns>The updated argument.</returns>
        MouseEventArgs UpdateMouseArgs(MouseEventArgs e, bool addScroll = true)
        {
            var location = PointToHostPoint(e.Location);

            if (addScroll)
            {
                // Adds the scroll offset, e.g. a click at local Y 20 with scroll Y 300 arrives at
                // content Y 320.
                location.Offset(m_shiftSize);
            }

            return new MouseEventArgs(e.Button, e.Clicks, location.X, location.Y, e.Delta);
        }
    }
}
