/*
 * Three windowless controls turn pointer input on a pan-tilt-zoom panel into calls on the owner's
 * PtzEditAndPreviewControl. Each control keeps its PtzControls owner from construction and reaches
 * the preview control through it on every action. Reposition buttons hold an arrow direction that
 * gives both a unit step offset and a half-ellipse clickable outline. Zoom buttons are circular
 * and ask for one zoom step per click. The slider stores its value inverted and passes the public
 * value on as the zoom range percent. Outlines are rebuilt each time bounds are set, after the
 * base class has updated Bounds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Controls.Windowless;
using Telerik.WinControls;
using System.Drawing.Drawing2D;

namespace SyriRen.Werks.PanTiltZoom
{
    public class PtzWindowlessRepositionButton : WindowlessRepeatButton
    {
        private PtzControls m_ptzOwner;
        private System.Windows.Forms.ArrowDirection m_direction;
        public PtzWindowlessRepositionButton(PtzControls owner, System.Windows.Forms.ArrowDirection direction)
            : base(owner)
        {
            m_ptzOwner = owner;
            m_direction = direction;
            // AutoOutline is off here; SetBounds assigns the Outline path itself.
            AutoOutline = false;
        }

        public System.Windows.Forms.ArrowDirection Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }
        /// <summary>
        /// Maps the direction to a one-unit step in screen coordinates, where y grows downward: Up
        /// gives (0,-1) and Right gives (1,0). Any value outside the four cases leaves (0,0).
        /// </summary>
        public Size RepositionOffsetUnscaled
        {
            get
            {
                Size offset = new Size(0, 0);

                switch (m_direction)
                {
                    case System.Windows.Forms.ArrowDirection.Left:
                        {
                            offset = new Size(-1, 0);
                            break;
                        }
                    case System.Windows.Forms.ArrowDirection.Right:
                        {
                            offset = new Size(1, 0);
                            break;
                        }
                    case System.Windows.Forms.ArrowDirection.Up:
                        {
                            offset = new Size(0, -1);
                            break;
                        }
                    case System.Windows.Forms.ArrowDirection.Down:
                        {
                            offset = new Size(0, 1);
                            break;
                        }

                }

                return offset;
            }
        }

        /// <summary>
        /// Runs the same action as a click from code, but only while Enabled, so a disabled button
        /// does nothing.
        /// </summary>
        public void DoClick()
        {
            if (Enabled)
            {
                OnClick(EventArgs.Empty);
            }
        }
        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // The button passes itself, so the preview control can read its Direction and
            // RepositionOffsetUnscaled.
            m_ptzOwner.PtzEditAndPreviewControl.PerformPtzRepositionButtonAction(this);
        }

        protected override void SetBounds(Rectangle value)
        {
            base.SetBounds(value);

            // Bounds is read only after base.SetBounds, so the path uses the new rectangle.
            Rectangle bounds = Bounds;

            GraphicsPath path = new GraphicsPath();

            path.StartFigure();

            switch (m_direction)
            {
                case System.Windows.Forms.ArrowDirection.Left:
                    // The ellipse is twice the button's width and starts at its left edge. The arc
                    // runs from 90° clockwise to 270°, which is the left half. For example, a
                    // 20x40 button gets a 40x40 ellipse whose left half fills the button.
                    path.AddArc(bounds.Left, bounds.Top,
                                        bounds.Width * 2, bounds.Height,
                                        90, 180);
                    break;
                case System.Windows.Forms.ArrowDirection.Right:
                    // The same wide ellipse is shifted one width left, so its right half (270°
                    // through 0° to 90°) lies over the button.
                    path.AddArc(bounds.Left - bounds.Width, bounds.Top,
                        bounds.Width * 2, bounds.Height,
                        270, 180);


                    break;
                case System.Windows.Forms.ArrowDirection.Up:
                    // Up keeps the top half (180° to 360°) of an ellipse twice the button's
                    // height. Down shifts that ellipse up one height and keeps its bottom half (0°
                    // to 180°).
                    path.AddArc(bounds.Left, bounds.Top,
                                        bounds.Width, bounds.Height * 2,
                                        180, 180);
                    break;
                case System.Windows.Forms.ArrowDirection.Down:
                    path.AddArc(bounds.Left, bounds.Top - bounds.Height,
                                        bounds.Width, bounds.Height * 2,
                                        0, 180);
                    break;
            }

            // Closing the figure joins the arc's ends with a straight chord along the flat side.
            path.CloseFigure();

            Outline = path;
        }
    }

    public class PtzWindowlessZoomButton : WindowlessRepeatButton
    {
        public enum ZoomDirection
        {
            ZoomIn,
            ZoomOut
        }

        private PtzControls m_ptzOwner;
        private ZoomDirection m_direction;

        public PtzWindowlessZoomButton(PtzControls owner, ZoomDirection direction)
            : base(owner)
        {
            m_ptzOwner = owner;
            m_direction = direction;
        }

        public ZoomDirection Direction
        {
            get { return m_direction; }
        }


        protected override void SetBounds(Rectangle value)
        {
            base.SetBounds(value);

            GraphicsPath path = new GraphicsPath();
            // The outline is the ellipse inscribed in Bounds, a circle when the bounds are square.
            path.AddEllipse(Bounds);

            Outline = path;

        }

        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            if (m_direction == ZoomDirection.ZoomIn)
            {
                m_ptzOwner.PtzEditAndPreviewControl.PerformPtzZoomInStep();
            }
            else if (m_direction == ZoomDirection.ZoomOut)
            {
                m_ptzOwner.PtzEditAndPreviewControl.PerformPtzZoomOutStep();
            }
        }
    }

    public class PtzWindowlessZoomRangeControl : WindowlessSlider
    {
        private PtzControls m_ptzOwner;

        public PtzWindowlessZoomRangeControl(PtzControls owner)
            : base(owner)
        {
            // The owner is stored before Value is set, so a value-changed notification raised by
            // that set can already reach it.
            m_ptzOwner = owner;
            Value = 0;
        }

        /// <summary>
        /// The public value v is kept as 1 - v in the base slider. The constructor's 0 stores 1,
        /// and a public 0.25 stores 0.75.
        /// </summary>
        public override float Value
        {
            get
            {
                return 1 - base.Value;
            }

            set
            {
                base.Value = 1 - value;
            }
        }

        protected override void OnValueChanged(System.EventArgs args)
        {
            base.OnValueChanged(args);

            // come from the display the opposite way,
            // so the user dragging the slider knob down means the zoom factor
            // decreases
            m_ptzOwner.PtzEditAndPreviewControl.PerformPtzSetZoomRangePercent(Value);
        }
    }
}
