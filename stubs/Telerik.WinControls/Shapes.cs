// Stand-in for the Telerik WinForms controls: element shapes, the outlines shaped forms take.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Telerik.WinControls
{
    public abstract class ElementShape
    {
        public abstract GraphicsPath CreatePath(RectangleF bounds);

        public virtual Region CreateRegion(Rectangle bounds)
        {
            using (GraphicsPath path = CreatePath(bounds))
            {
                return new Region(path);
            }
        }

        public GraphicsPath GetElementContour(RectangleF bounds)
        {
            return CreatePath(bounds);
        }
    }

    public class RoundRectShape : ElementShape
    {
        public RoundRectShape()
        {
            Radius = 5;
        }

        public int Radius { get; set; }

        /// <summary>
        /// One closed figure, clockwise from the top-left corner: the top, right and bottom edges are
        /// lines between the corner arcs, and closing the figure draws the left edge.
        /// </summary>
        public override GraphicsPath CreatePath(RectangleF bounds)
        {
            GraphicsPath path = new GraphicsPath();
            float diameter = Math.Min(2 * Radius, Math.Min(bounds.Width, bounds.Height));
            if (diameter <= 0)
            {
                path.AddRectangle(bounds);
                return path;
            }
            path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
            path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
            path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
