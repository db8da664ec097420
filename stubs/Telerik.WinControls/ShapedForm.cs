// Stand-in for the Telerik WinForms controls: a borderless form cut to the outline of its Shape.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class ShapedForm : Form
    {
        private ElementShape shape;
        private Color borderColor = Color.Black;

        public ShapedForm()
        {
            FormBorderStyle = FormBorderStyle.None;
        }

        /// <summary>
        /// Assigning the shape, even the same one again, cuts the form to its current outline.
        /// </summary>
        public ElementShape Shape
        {
            get { return shape; }
            set
            {
                shape = value;
                UpdateRegion();
                Invalidate();
            }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The form has no sizing border; a false value keeps it that way.
        /// </summary>
        public bool AllowResize { get; set; }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateRegion();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintFrame(e.Graphics);
        }

        /// <summary>
        /// Draws the border along the shape's outline.
        /// </summary>
        protected virtual void PaintFrame(Graphics g)
        {
            Rectangle bounds = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            using (Pen pen = new Pen(BorderColor))
            {
                if (shape == null)
                {
                    g.DrawRectangle(pen, bounds);
                    return;
                }
                using (GraphicsPath path = shape.GetElementContour(bounds))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.DrawPath(pen, path);
                }
            }
        }

        private void UpdateRegion()
        {
            Region old = Region;
            Region = shape == null ? null : shape.CreateRegion(new Rectangle(Point.Empty, Size));
            if (old != null)
            {
                old.Dispose();
            }
        }
    }
}
