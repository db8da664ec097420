/*
 * Draws a rounded rectangle with a small triangular pointer sticking out of one side, used as a
 * shape for an edit-appointment dialog. CreatePath looks up the current TrianglePosition in a
 * table filled by the constructor and runs the matching builder. A left-side position that is not
 * in the table falls back to the left-center builder, and any other unlisted position falls back
 * to the right-center one. Each builder shrinks the bounds to leave room for the pointer and gets
 * the rounded outline from the base class. It then splices three extra points into that outline: a
 * base corner, the tip, and the other base corner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Telerik.WinControls;

namespace SyriRen.Werks.Scheduler
{
    public class EditAppointmentDialogShape : RoundRectShape
    {
        /// <summary>
        /// Default distance from the shrunken rectangle's top or bottom edge to the pointer's
        /// center line, used for corner positions.
        /// </summary>
        public const int CornerTriangleVerticalShift = 15;

        /// <summary>
        /// Read by CalculateVerticalTrianglePoint only for positions carrying the Top or Bottom
        /// flag; center positions ignore it.
        /// </summary>
        public int TriangleVerticalShift { get; set; }

        /// <summary>
        /// Builders keyed by the supported pointer positions. The table is filled once in the
        /// constructor, and CreatePath depends on its keys to pick a fallback.
        /// </summary>
        private readonly IDictionary<Position, AddTriangleDelegate> AddTriangleStrategies = new Dictionary<Position, AddTriangleDelegate>();

        public EditAppointmentDialogShape()
        {
            // Defaults give a 5 px corner radius, a pointer that sticks out 10 px with a 10 px
            // base, and a 15 px corner shift.
            Radius = 5;
            TriangleWidth = 10;
            TriangleHeight = 10;
            TriangleVerticalShift = CornerTriangleVerticalShift;

            AddTriangleStrategies[Position.LeftTop] = AddTriangleOnLeftTopSide;
            AddTriangleStrategies[Position.LeftCenter] = AddTriangleOnLeftCenterSide;            
            AddTriangleStrategies[Position.LeftBottom] = AddTriangleOnLeftBottomSide;            
            
            AddTriangleStrategies[Position.RightTop] = AddTriangleOnRightTopSide;
            AddTriangleStrategies[Position.RightCenter] = AddTriangleOnRightCenterSide;            
            AddTriangleStrategies[Position.RightBottom] = AddTriangleOnRightBottomSide;

            AddTriangleStrategies[Position.Top] = AddTriangleOnTopSide;
            AddTriangleStrategies[Position.Bottom] = AddTriangleOnBottomSide;

            // Set after the table is filled, so the default position always has a builder.
            TrianglePosition = Position.LeftCenter;
        }

        /// <summary>
        /// How far the tip sticks out past the rounded body: the body rectangle is inset by this
        /// amount on the pointer's side.
        /// </summary>
        public int TriangleWidth { get; set; }

        /// <summary>
        /// Length of the pointer's base along the body edge; half of it goes on each side of the
        /// pointer's center line.
        /// </summary>
        public int TriangleHeight { get; set; }

        public Position TrianglePosition { get; set; }
        
        public override GraphicsPath CreatePath(RectangleF bounds)
        {
            Position position = TrianglePosition;

            if (!AddTriangleStrategies.ContainsKey(position))
            {
                // Combined flag values that have no entry land here. Any value with the Left bit
                // set becomes LeftCenter, and everything else becomes RightCenter.
                if ((TrianglePosition & Position.Left) == Position.Left)
                {
                    position = Position.LeftCenter;
                }
                else
                {
                    position = Position.RightCenter;
                }
            }

            return AddTriangleStrategies[position](bounds);
        }
        
        public override Region CreateRegion(Rectangle bounds)
        {
            Region region;
            // The Rectangle converts implicitly to RectangleF. The region keeps its own copy of
            // the geometry, so disposing the path here still leaves the returned region usable.
            using (GraphicsPath path = this.CreatePath(bounds))
            {
                region = new Region(path);
            }
            return region;
        }

        private GraphicsPath AddTriangleOnLeftSide(RectangleF bounds, Position position)
        {
            if ((position & Position.Left) != Position.Left)
            {
                return null;
            }

            // Insets only the left edge. Example: bounds from x 0 to 200 with TriangleWidth 10
            // give a body from x 10 to 200, and the tip sits back at x 0.
            RectangleF rect = RectangleF.FromLTRB(bounds.Left + TriangleWidth, bounds.Top, bounds.Right, bounds.Bottom);

            GraphicsPath path = base.CreatePath(rect);

            // An empty outline has no last point to re-flag, so it is returned as is.
            if (path.PointCount == 0)
            {
                return path;
            }

            // Three extra slots at the end hold the pointer's points; the copied outline fills the
            // front of the array.
            PointF[] roundRectPoints = new PointF[path.PointCount + 3];
            path.PathPoints.CopyTo(roundRectPoints, 0);

            byte[] types = new byte[path.PointCount + 3];
            path.PathTypes.CopyTo(types, 0);

            int last = path.PointCount - 1;

            // last point closes the path, so the close flag is dropped
            types[last] = (int)PathPointType.Bezier;


            // With TriangleHeight 10, yDelta is 5, so the base runs from yTri + 5 to yTri - 5 on
            // the body's left edge.
            float yTri = CalculateVerticalTrianglePoint(rect, position);
            float yDelta = TriangleHeight / 2f;

            // Points are appended lower corner, tip, upper corner. The CloseSubpath flag on the
            // upper corner joins it back to the outline's first point.
            roundRectPoints[last + 1] = new PointF(rect.Left, yTri + yDelta);
            types[last + 1] = (int)PathPointType.Line;

            roundRectPoints[last + 2] = new PointF(bounds.Left, yTri);
            types[last + 2] = (int)PathPointType.Line;

            roundRectPoints[last + 3] = new PointF(rect.Left, yTri - yDelta);
            types[last + 3] = (int)PathPointType.Line | (int)PathPointType.CloseSubpath;

            return new GraphicsPath(roundRectPoints, types);
        }

        private GraphicsPath AddTriangleOnRightSide(RectangleF bounds, Position position)
        {
            if ((position & Position.Right) != Position.Right)
            {
                return null;
            }

            // Only the right edge is inset, so the tip at bounds.Right protrudes by TriangleWidth.
            RectangleF rect = RectangleF.FromLTRB(bounds.Left, bounds.Top, bounds.Right - TriangleWidth, bounds.Bottom);

            GraphicsPath path = base.CreatePath(rect);

            if (path.PointCount == 0)
            {
                return path;
            }

            PointF[] roundRectPoints = path.PathPoints;
            byte[] types = path.PathTypes;

            PointF[] newRoundRectPoints = new PointF[roundRectPoints.Length + 3];
            byte[] newTypes = new byte[roundRectPoints.Length + 3];

            // Computed from the inset rectangle, so corner shifts are measured from the body's top
            // or bottom edge, not the outer bounds.
            float yTri = CalculateVerticalTrianglePoint(rect, position);

            int arcCount = 0;
            int roundRectPointIndex = 0;
            int newRoundRectPointIndex = 0;

            while (roundRectPointIndex < roundRectPoints.Length)
            {
                // Only points whose type is exactly Line are counted; arc points and any point
                // carrying extra flags are skipped by this test.
                if (types[roundRectPointIndex] == (int)PathPointType.Line)
                {
                    // The three pointer points are written before the second Line point is copied,
                    // so the pointer sits in the outline ahead of that point.
                    if (++arcCount == 2) // second line: right side
                    {
                        float yDelta = TriangleHeight / 2f;

                        // Order is upper corner, tip, lower corner, running downward along the
                        // right edge.
                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(rect.Right, yTri - yDelta);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;

                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(bounds.Right, yTri);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;

                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(rect.Right, yTri + yDelta);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;
                    }
                }

                // Every original point is copied exactly once, so the new arrays end up holding
                // the original points plus the three inserted ones.
                newRoundRectPoints[newRoundRectPointIndex] = roundRectPoints[roundRectPointIndex];
                newTypes[newRoundRectPointIndex] = types[roundRectPointIndex];

                ++roundRectPointIndex;
                ++newRoundRectPointIndex;
            }

            return new GraphicsPath(newRoundRectPoints, newTypes);
        }
        
        private GraphicsPath AddTriangleOnTopSide(RectangleF bounds)
        {
            // Both the top and the bottom are inset by TriangleWidth, which leaves the body
            // vertically centered inside the bounds.
            RectangleF rect = RectangleF.FromLTRB(bounds.Left, bounds.Top + TriangleWidth, bounds.Right, bounds.Bottom - TriangleWidth);

            GraphicsPath path = base.CreatePath(rect);

            if (path.PointCount == 0)
            {
                return path;
            }

            PointF[] roundRectPoints = path.PathPoints;
            byte[] types = path.PathTypes;

            PointF[] newRoundRectPoints = new PointF[roundRectPoints.Length + 3];
            byte[] newTypes = new byte[roundRectPoints.Length + 3];

            // Horizontal center of the body. Example: a body from x 10 to 110 gives xTri 60 and,
            // with TriangleHeight 10, base corners at 55 and 65.
            float xTri = rect.Left + rect.Width / 2f;

            int arcCount = 0;
            int roundRectPointIndex = 0;
            int newRoundRectPointIndex = 0;

            while (roundRectPointIndex < roundRectPoints.Length)
            {
                if (types[roundRectPointIndex] == (int)PathPointType.Line)
                {
                    // The pointer is inserted before the first Line point is copied.
                    if (++arcCount == 1) // first line: top center
                    {
                        float xDelta = TriangleHeight / 2f;

                        // Order is left corner, tip at bounds.Top, right corner.
                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(xTri - xDelta, rect.Top);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;

                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(xTri, bounds.Top);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;

                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(xTri + xDelta, rect.Top);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;
                    }
                }

                newRoundRectPoints[newRoundRectPointIndex] = roundRectPoints[roundRectPointIndex];
                newTypes[newRoundRectPointIndex] = types[roundRectPointIndex];

                ++roundRectPointIndex;
                ++newRoundRectPointIndex;
            }

            return new GraphicsPath(newRoundRectPoints, newTypes);
        }
        
        private GraphicsPath AddTriangleOnBottomSide(RectangleF bounds)
        {
            // Only the bottom is inset, so the tip at bounds.Bottom protrudes by TriangleWidth.
            RectangleF rect = RectangleF.FromLTRB(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom - TriangleWidth);

            GraphicsPath path = base.CreatePath(rect);

            if (path.PointCount == 0)
            {
                return path;
            }

            PointF[] roundRectPoints = path.PathPoints;
            byte[] types = path.PathTypes;

            PointF[] newRoundRectPoints = new PointF[roundRectPoints.Length + 3];
            byte[] newTypes = new byte[roundRectPoints.Length + 3];

            float xTri = rect.Left + rect.Width / 2f;

            int arcCount = 0;
            int roundRectPointIndex = 0;
            int newRoundRectPointIndex = 0;

            while (roundRectPointIndex < roundRectPoints.Length)
            {
                if (types[roundRectPointIndex] == (int)PathPointType.Line)
                {
                    // The pointer is inserted before the third Line point is copied.
                    if (++arcCount == 3) // third line: bottom center
                    {
                        float xDelta = TriangleHeight / 2f;

                        // Order is right corner, tip, left corner, running right to left along the
                        // bottom edge.
                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(xTri + xDelta, rect.Bottom);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;

                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(xTri, bounds.Bottom);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;

                        newRoundRectPoints[newRoundRectPointIndex] = new PointF(xTri - xDelta, rect.Bottom);
                        newTypes[newRoundRectPointIndex] = (int)PathPointType.Line;

                        ++newRoundRectPointIndex;
                    }
                }

                newRoundRectPoints[newRoundRectPointIndex] = roundRectPoints[roundRectPointIndex];
                newTypes[newRoundRectPointIndex] = types[roundRectPointIndex];

                ++roundRectPointIndex;
                ++newRoundRectPointIndex;
            }

            return new GraphicsPath(newRoundRectPoints, newTypes);
        }

        /// <summary>
        /// Returns the y of the pointer's center line within the given rectangle. Example: Top 0,
        /// Height 100 and a shift of 15 give 15 for Top, 85 for Bottom and 50 otherwise.
        /// </summary>
        private float CalculateVerticalTrianglePoint(RectangleF rectangle, Position position)
        {
            float yTri;

            // Top is tested first, so a value carrying both the Top and the Bottom flags is placed
            // as Top.
            if ((position & Position.Top) == Position.Top)
            {
                yTri = rectangle.Top + TriangleVerticalShift;
            }
            else if ((position & Position.Bottom) == Position.Bottom)
            {
                yTri = rectangle.Top + rectangle.Height - TriangleVerticalShift;
            }
            else
            {
                yTri = rectangle.Top + rectangle.Height / 2f;
            }

            return yTri;
        }

        /// <summary>
        /// This wrapper and the five below fix the position argument so the two-argument side
        /// builders match AddTriangleDelegate.
        /// </summary>
        private GraphicsPath AddTriangleOnLeftCenterSide(RectangleF bounds)
        {
            return AddTriangleOnLeftSide(bounds, Position.LeftCenter);
        }

        private GraphicsPath AddTriangleOnLeftTopSide(RectangleF bounds)
        {
            return AddTriangleOnLeftSide(bounds, Position.LeftTop);
        }

        private GraphicsPath AddTriangleOnLeftBottomSide(RectangleF bounds)
        {
            return AddTriangleOnLeftSide(bounds, Position.LeftBottom);
        }

        private GraphicsPath AddTriangleOnRightCenterSide(RectangleF bounds)
        {
            return AddTriangleOnRightSide(bounds, Position.RightCenter);
        }

        private GraphicsPath AddTriangleOnRightTopSide(RectangleF bounds)
        {
            return AddTriangleOnRightSide(bounds, Position.RightTop);
        }

        private GraphicsPath AddTriangleOnRightBottomSide(RectangleF bounds)
        {
            return AddTriangleOnRightSide(bounds, Position.RightBottom);
        }

        /// <summary>
        /// Signature that every table entry must have: it takes the outer bounds and returns the
        /// finished outline.
        /// </summary>
        private delegate GraphicsPath AddTriangleDelegate(RectangleF bounds);
    }
}
