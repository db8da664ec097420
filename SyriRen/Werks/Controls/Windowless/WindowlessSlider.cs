/*
 * Implements a horizontal slider that is drawn and driven through an IWindowlessHost instead of
 * its own window, holding a value from 0 to 1. Setting the value clamps it, repositions the thumb
 * rectangle and raises ValueChanged. Mouse handlers turn pixel positions into values: a press off
 * the thumb jumps there, a drag adds pixel offsets to the start value, and Escape restores that
 * start value. Painting reads the thumb rectangle to size the fill and place the thumb image. The
 * thumb size comes only from ThumbImageNormal, so that image should be assigned before the bounds.
 */
namespace SyriRen.Werks.Controls.Windowless {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class WindowlessSlider : WindowlessControl {
        /// <summary>
        /// Current position: 0 is the left end and 1 is the right end.
        /// </summary>
        private float   m_value;
        private Rectangle m_thumbRect;
        private bool    m_draggingThumb;
        private float   m_dragStartValue;
        private Point   m_dragStartPoint;
        /// <summary>
        /// Backs ThumbImageNormal, whose setter also records the thumb size used for layout, hit
        /// tests and invalidation.
        /// </summary>
        private Bitmap  m_imageThumb_Normal;
        /// <summary>
        /// Zero until ThumbImageNormal is set.
        /// </summary>
        private int     m_thumbWidth;
        private int     m_thumbHeight;

        public WindowlessSlider(IWindowlessHost owner) : base(owner) {
        }

        public Bitmap BackgroundImage { get; set; }

        public Bitmap FillImage { get; set; }
        
        public Bitmap ThumbImageHot { get; set; }

        public Bitmap ThumbImagePressed { get; set; }

        public Bitmap ThumbImageNormal {
            get { return m_imageThumb_Normal; }
            set {
                // Every layout calculation uses this width and height, so replacing the normal
                // image resizes the thumb for all states.
                m_imageThumb_Normal = value;
                m_thumbWidth = value.Width;
                m_thumbHeight = value.Height;
            }
        }

        public int ThumbHorizontalAdj { get; set; }
        public int ThumbVerticalAdj { get; set; }
        
        public virtual float Value {
            get { return DoGetValue(); }
            set { DoSetValue(value); }
        }

        private float DoGetValue() {
            return m_value;
        }

        private void DoSetValue(float value) {
            // Changes of 0.01 or less are ignored and raise nothing. Values under 0.01 snap to 0
            // and over 0.99 snap to 1, so 1.3 stores 1 and -0.2 stores 0.
            if (Math.Abs(m_value - value) > 0.01) {
                if (value < 0.01f) {
                    m_value = 0;
                } else if (value > 0.99f) {
                    m_value = 1;
                } else {
                    m_value = value;
                }
                RecalculateThumbRect(); 
                this.Invalidate();
                OnValueChanged(EventArgs.Empty);
            }
        }

        public event EventHandler ValueChanged;

        private bool m_handlingValueChanged;

        /// <summary>
        /// While handlers run, the flag makes any Value change they cause update the thumb without
        /// raising ValueChanged again.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs args) {
            if (this.ValueChanged != null && !m_handlingValueChanged) {
                try {
                    m_handlingValueChanged = true;
                    this.ValueChanged(this, args);
                } finally {
                    m_handlingValueChanged = false;
                }
            }
        }

        public override void PaintBackground(Graphics graphics) {
            if (!this.Visible) {
                return;
            }

            // Centres the background image vertically in the bounds. DrawImageUnscaled draws it at
            // its own size from the rectangle's corner.
            int top = this.Bounds.Top + ((this.Bounds.Height) / 2) - (BackgroundImage.Height / 2);
            Rectangle rect = new Rectangle(this.Bounds.Left, top,
                Bounds.Width, Bounds.Height);
            graphics.DrawImageUnscaled(BackgroundImage, rect);
        }

        public override void Paint(Graphics graphics) {
            if (!this.Visible) {
                return;
            }

            if (Enabled &&      // Normal painting of filled region
                FillImage != null) {
                // The fill is stretched horizontally from the left edge to the thumb centre. With
                // Bounds.Left 10, thumb left 60 and thumb width 10, the width is 60 - 10 + 5 = 55.
                int top = this.Bounds.Top + ((this.Bounds.Height)/2) - (FillImage.Height/2);
                graphics.DrawImage(FillImage, this.Bounds.Left, top, 
                    Math.Max(0, m_thumbRect.Left - Bounds.Left + m_thumbWidth/2), FillImage.Height);
            }

            // A disabled slider draws neither the fill nor the thumb.
            if (!Enabled) {
                return;
            }

            // Each state falls back to a plainer image that exists: pressed, then hot, then
            // normal.
            if (IsMouseDown) {
                if (ThumbImagePressed != null) {
                    graphics.DrawImageUnscaled(ThumbImagePressed, m_thumbRect);
                } else if (ThumbImageHot != null) {
                    graphics.DrawImageUnscaled(ThumbImageHot, m_thumbRect);
                } else if (ThumbImageNormal != null) {
                    graphics.DrawImageUnscaled(ThumbImageNormal, m_thumbRect);
                }
            } else if (IsMouseOver) {
                if (ThumbImageHot != null) {
                    graphics.DrawImageUnscaled(ThumbImageHot, m_thumbRect);
                } else if (ThumbImageNormal != null) {
                    graphics.DrawImageUnscaled(ThumbImageNormal, m_thumbRect);
                }
            } else {
                if (ThumbImageNormal != null) {
                    graphics.DrawImageUnscaled(ThumbImageNormal, m_thumbRect);
                }
            }           
        }

        public override void OnMouseEnter(System.EventArgs e) {
            base.OnMouseEnter(e);
        }

        public override void OnMouseLeave(System.EventArgs e) {
            base.OnMouseLeave(e);
            // Leaving the control ends any drag and hands mouse capture back to the host.
            if (m_draggingThumb) {
                m_draggingThumb = false;
                Owner.ReleaseCapture(this);
            }
            Owner.Cursor = Cursors.Arrow;
        }

        public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
            base.OnMouseDown(e);

            if (Enabled) {
                // Off the thumb, the value is chosen so the thumb centre lands under the click.
                // With Bounds.Left 10, width 110, thumb 10 and a click at x 65: (65 - 10 - 5) /
                // 100 = 0.5.
                if (!m_thumbRect.Contains(e.Location)) {
                    // Clicked on a spot off the thumb rect
                    // Snap thumb to point clicked and initiate drag
                    Rectangle rect = this.Bounds;
                    DoSetValue((e.Location.X - rect.Left - m_thumbWidth / 2) * 1.0f / (rect.Width - m_thumbWidth));
                    OnValueChanged(EventArgs.Empty);
                }
                // A press on the thumb keeps the value and starts dragging from it. The start
                // value and point are stored for relative drag and for Escape.
                m_draggingThumb = true;
                m_dragStartValue = DoGetValue();
                m_dragStartPoint = e.Location;
                Owner.Cursor = Cursors.SizeWE;
                Owner.SetCapture(this);
            }
        }

        public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
            base.OnMouseUp(e);
            if (m_draggingThumb) {
                m_draggingThumb = false;
                Owner.ReleaseCapture(this);
            }
            // Cursor.Position is in screen coordinates, so both rectangles are converted before
            // the hit test. The cursor shows resize over the thumb, a hand over the track and an
            // arrow elsewhere.
            Rectangle screenRect = Owner.RectangleToScreen(m_thumbRect);
            if (screenRect.Contains(Cursor.Position)) {
                Owner.Cursor = Cursors.SizeWE;
            } else if (Owner.RectangleToScreen(this.Bounds).Contains(Cursor.Position)) {
                Owner.Cursor = Cursors.Hand;
            } else {
                Owner.Cursor = Cursors.Arrow;
            }
        }

        public override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
            base.OnMouseMove(e);
            if (m_draggingThumb) {
                Rectangle rect = this.Bounds;
                // Movement is relative to the press: 25 pixels on a 110-wide slider with a 10-wide
                // thumb adds 25 / 100 = 0.25 to the start value.
                DoSetValue(m_dragStartValue + (e.Location.X - m_dragStartPoint.X) * 1.0f / (rect.Width - m_thumbWidth));
                OnValueChanged(EventArgs.Empty);
            } else {
                Owner.Cursor = Cursors.Hand;
            }
        }

        public override void OnMouseCaptureChanged(System.EventArgs e) {
            base.OnMouseCaptureChanged(e);
            if (m_draggingThumb) {
                // We get this event if the user drags the mouse off the slider then hovers
                // again over it. We don't get a MouseUp event in this case so we'll treat 
                // mouse capture changed as an end of drag event
                m_draggingThumb = false;
                Rectangle screenRect = Owner.RectangleToScreen(m_thumbRect);
                if (screenRect.Contains(Cursor.Position)) {
                    Owner.Cursor = Cursors.SizeWE;
                } else if (Owner.RectangleToScreen(this.Bounds).Contains(Cursor.Position)) {
                    Owner.Cursor = Cursors.Hand;
                } else {
                    Owner.Cursor = Cursors.Arrow;
                }
            }
        }

        protected override void OnEnabledChanged(bool newValue) {
            base.OnEnabledChanged(newValue);
        }

        public override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            // Escape cancels a drag by releasing capture and putting back the value from when the
            // drag started.
            if (e.KeyCode == Keys.Escape && m_draggingThumb) {
                m_draggingThumb = false;
                Owner.ReleaseCapture(this);
                DoSetValue(m_dragStartValue);
                OnValueChanged(EventArgs.Empty);

                Rectangle screenRect = Owner.RectangleToScreen(m_thumbRect);
                if (screenRect.Contains(Cursor.Position)) {
                    Owner.Cursor = Cursors.SizeWE;
                } else if (Owner.RectangleToScreen(this.Bounds).Contains(Cursor.Position)) {
                    Owner.Cursor = Cursors.Hand;
                } else {
                    Owner.Cursor = Cursors.Arrow;
                }
            }
        }

        public override void Invalidate() {
            // The invalidated area extends one thumb width past each side of the bounds
            // so that the thumb is fully repainted wherever it is drawn.
            Rectangle invalidRect = new Rectangle(this.Bounds.Left - m_thumbWidth, this.Bounds.Top,
                                                  this.Bounds.Width + 2 * m_thumbWidth, this.Bounds.Height);
            base.Invalidate(invalidRect);
        }

        protected override void SetBounds(Rectangle value) {
            // A new size changes the pixel range the value maps onto, so the thumb is recalculated
            // and repainted.
            base.SetBounds(value);
            RecalculateThumbRect();
            Invalidate();
        }

        private void RecalculateThumbRect() {
            Rectangle rc = this.Bounds;
            // If the bounds are narrower than the thumb, the previous thumb rectangle is kept.
            if (rc.Width >= m_thumbWidth) {
                // ThumbHorizontalAdj widens the travel by that many pixels on each side. With
                // width 110, thumb 10, adjustment 0 and value 0.5, the range is 100 and the
                // thumb's left edge is Left + 50.
                int offset_range = rc.Width - m_thumbWidth + 2 * ThumbHorizontalAdj;
                int hoffset = rc.Left - ThumbHorizontalAdj + (int)(offset_range * DoGetValue());
                int top = this.Bounds.Top + ((this.Bounds.Height) / 2) - (m_thumbHeight / 2) + ThumbVerticalAdj;
                // The thumb height is used only for vertical centring, plus ThumbVerticalAdj. The
                // rectangle takes the full control height, which hit tests use.
                m_thumbRect = new Rectangle(hoffset, top, m_thumbWidth, rc.Height);
            }
        }
    }
}
