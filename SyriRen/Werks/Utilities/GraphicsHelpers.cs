using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SyriRen.Werks.Utilities
{
	/// <summary>
	/// Handy static methods for performing common useful GDI+ graphics operations that may not be available on WinForms objects
	/// </summary>
	internal static class GraphicsHelpers
	{
        /// <summary>
        /// Given a Rectangle and radius in pixels, constructs a gaphics path for a rectangle
        /// having rounded corners for use in constructing a Region. For example, call:
        /// Region region = new Region(GraphicsHelpers.GetRoundedRectangle(rect, rad));
        /// </summary>
        /// <param name="rect">The rectangle from which to create the rounded rectangle</param>
        /// <param name="rad">The radius to use for the corners</param>
        /// <returns>GraphicsPath to use to construct a region</returns>
        static internal GraphicsPath GetRoundedRectangle(Rectangle rect, int rad)
		{
			// Each corner arc sits in a diameter-by-diameter box. For example, rad 5 gives a 10 x
			// 10 box, and the arcs overlap if the diameter exceeds the rectangle's width or
			// height.
			int diameter = (2 * rad);
			
			GraphicsPath graphicsPath = new GraphicsPath();
			// The arcs run clockwise, starting with top-left at 180 degrees. GraphicsPath joins
			// consecutive arcs with straight edges.
			graphicsPath.AddArc(rect.X, rect.Y, diameter, diameter, 180, 90);
			graphicsPath.AddArc(rect.X + rect.Width - diameter, rect.Y, diameter, diameter, 270, 90);
			graphicsPath.AddArc(rect.X + rect.Width - diameter, rect.Y + rect.Height - diameter, diameter, diameter, 0, 90);
			graphicsPath.AddArc(rect.X, rect.Y + rect.Height - diameter, diameter, diameter, 90, 90);
			// This closing line ends at Y + diameter/2, which equals Y + rad, and not at the
			// top-left arc's start point of Y + rad. The figure is never closed explicitly.
			graphicsPath.AddLine(rect.X, rect.Y + rect.Height - diameter, rect.X, rect.Y + diameter / 2);

			return graphicsPath;
		}

        /// <summary>
        /// Given a RectangleF and radius in pixels, constructs a gaphics path for a rectangle
        /// having rounded corners for use in constructing a Region. For example, call:
        /// Region region = new Region(GraphicsHelpers.GetRoundedRectangle(rect, rad));
        /// </summary>
        /// <param name="r">The RectangleF to use for constructing the graphics path</param>
        /// <param name="radius">The radius to use for all 4 of the corners</param>
        /// <returns></returns>
        static internal GraphicsPath GetRoundedRectangle(RectangleF r, float radius)
		{
			return GetRoundedRectangle(r, radius, radius, radius, radius);
		}

        /// <summary>
        /// Given a RectangleF and radius for each corner in pixels, constructs a gaphics
        /// path for a rectangle having rounded corners for use in constructing a Region.
        /// For example, call:
        /// Region region = new Region(GraphicsHelpers.GetRoundedRectangle(rect, rad));
        /// </summary>
		/// <param name="r">The RectangleF to use for constructing the graphics path</param>
        /// <param name="tlRadius">The radius to use for the top-left corner</param>
        /// <param name="trRadius">The radius to use for the top-right corner</param>
        /// <param name="brRadius">The radius to use for the bottom-right corner</param>
        /// <param name="blRadius">The radius to use for the bottom-left corner</param>
        /// <returns></returns>
        static internal GraphicsPath GetRoundedRectangle(
			RectangleF r, float tlRadius, float trRadius, float brRadius, float blRadius)
        {
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.StartFigure();

			// Each corner's box is clamped to the rectangle's width and height. For example, a
			// radius of 30 on a 40-high rect gives a 60 x 40 box, producing an elliptical corner.
			PointF tlLoc = new PointF(Math.Min(tlRadius *2, r.Width), Math.Min(tlRadius *2, r.Height));
			// The corners are added clockwise from top-left. AddArc lines connect them, and
			// CloseFigure adds the final left edge.
			graphicsPath.AddArc(r.X, r.Y, tlLoc.X, tlLoc.Y, 180, 90);

			PointF trLoc = new PointF(Math.Min(trRadius *2, r.Width), Math.Min(trRadius *2, r.Height));
			graphicsPath.AddArc(r.Right - trLoc.X, r.Y, trLoc.X, trLoc.Y, 270, 90);

			PointF brLoc = new PointF(Math.Min(brRadius *2, r.Width), Math.Min(brRadius *2, r.Height));
			graphicsPath.AddArc(r.Right - brLoc.X, r.Bottom - brLoc.Y, brLoc.X, brLoc.Y, 0, 90);

			PointF blLoc = new PointF(Math.Min(blRadius *2, r.Width), Math.Min(blRadius *2, r.Height));
			graphicsPath.AddArc(r.X, r.Bottom - blLoc.Y, blLoc.X, blLoc.Y, 90, 90);

			// Closing the figure draws the left edge back to the top-left arc, so Region and Fill
			// see a closed shape.
			graphicsPath.CloseFigure();

            return graphicsPath;
        }
    }
}
