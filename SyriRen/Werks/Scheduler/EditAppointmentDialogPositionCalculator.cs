/*
 * Works out where to place the appointment edit dialog next to an appointment in the scheduler's
 * day view, and on which side of the dialog its pointer triangle sits. The private constructor
 * measures the appointments grid, the appointment (shifted and clipped to grid coordinates) and
 * the free space on each side. The instance Calculate then tries right, then left, then above or
 * below, and the static Calculate converts the result to screen coordinates. PositionHelper offers
 * separate mirror and bit-test helpers over the same Position values.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Scheduler;
using System.Collections;

namespace SyriRen.Werks.Scheduler
{
    public class  DialogPositionInfo
    {
        /// <summary>
        /// Point is a struct, so the setters below replace the whole value to change one
        /// coordinate.
        /// </summary>
        public Point DialogLocation{get;set;}
        public Position TrianglePosition{get;set;}
        public void SetLocationLeft(int value)
        {
            DialogLocation = new Point(value,DialogLocation.Y);
        }
        public void SetLocationTop(int value)
        {
            DialogLocation = new Point(DialogLocation.X, value);
        }
    }

    public class EditAppointmentDialogPositionCalculator
    {
        /// <summary>
        /// Free space in pixels between the adjusted appointment rectangle and each edge of the
        /// grid; it is negative when the appointment sticks out past that edge.
        /// </summary>
        private readonly int leftFreeSpace;
        private readonly int topFreeSpace;
        private readonly int rightFreeSpace;
        private readonly int bottomFreeSpace;
        /// <summary>
        /// True only when the dialog fits strictly inside the free space on that side; a
        /// 300-pixel-wide dialog with exactly 300 pixels free on the right is not accepted.
        /// </summary>
        private readonly bool acceptedRightSide;
        private readonly bool acceptedLeftSide;
        private readonly bool acceptedTopSide;
        private readonly bool acceptedBottomSide;
        private Size dialogSize;
        private readonly Rectangle gridBounds;
        private readonly Rectangle eventBounds;
        private readonly int headerHeight;
        /// <summary>
        /// Computes the location in the scheduler's client coordinates, then converts it with
        /// PointToScreen so that a top-level form can be placed there.
        /// </summary>
        public static DialogPositionInfo Calculate(Size dialogSize, AppointmentElement element)
        {
            var calculator = new EditAppointmentDialogPositionCalculator(dialogSize, element);
            var info = calculator.Calculate();
            info.DialogLocation = element.Scheduler.PointToScreen(info.DialogLocation);
            return info;
        }

        /// <summary>
        /// Distance in pixels between a dialog edge and the point lined up with the appointment's
        /// middle, used when the dialog is placed at a corner instead of centered.
        /// </summary>
        private readonly int CornerTriangleVerticalShift = 15;

        /// <summary>
        /// Maps the dialog's placement relative to the appointment to the side of the dialog that
        /// carries the triangle; a dialog on the Right has its triangle on its Left, pointing back
        /// at the appointment. Center and None have no entry, so indexing with them throws
        /// KeyNotFoundException.
        /// </summary>
        static readonly public IDictionary<Position, Position> MirroredPosition = new Dictionary<Position, Position>
                                                                                      {
                                                                                          { Position.Left, Position.Right },
                                                                                          { Position.Right, Position.Left },
                                                                                          { Position.Top, Position.Bottom },
                                                                                          { Position.Bottom, Position.Top },
                                                                                          { Position.LeftCenter, Position.RightCenter },
                                                                                          { Position.RightCenter, Position.LeftCenter },
                                                                                          { Position.LeftBottom, Position.RightTop },
                                                                                          { Position.RightTop, Position.LeftBottom },
                                                                                          { Position.LeftTop, Position.RightBottom },
                                                                                          { Position.RightBottom, Position.LeftTop },
                                                                                      };

        /// <summary>
        /// Built up step by step by Calculate and AdjustVerticalPosition, each setting one
        /// coordinate at a time.
        /// </summary>
        readonly DialogPositionInfo currentInfo = new DialogPositionInfo();
        
        private EditAppointmentDialogPositionCalculator(Size dialogSize, AppointmentElement element)
        {
            this.dialogSize = dialogSize;


            // Both casts assume a day-view layout; any other parent or view element throws
            // InvalidCastException.
            var parentViewTable = (DayViewAppointmentsTable)element.Parent;
            var dayViewElement = (SchedulerDayViewElement)element.View.Scheduler.SchedulerElement.ViewElement;
            headerHeight = dayViewElement.HeaderElement.HeaderHeight;

            var boundingRect = parentViewTable.BoundingRectangle;
            // gridBounds must be set before AdjustEventBoundingRectangle runs, because the
            // clipping there reads gridBounds.Bottom.
            gridBounds = new Rectangle(boundingRect.Location, parentViewTable.LayoutEngine.AvailableSize);
            eventBounds = AdjustEventBoundingRectangle(element.ControlBoundingRectangle);

            leftFreeSpace = eventBounds.Left - gridBounds.Left;
            topFreeSpace = eventBounds.Top - gridBounds.Top;
            rightFreeSpace = gridBounds.Right - eventBounds.Right;
            bottomFreeSpace = gridBounds.Bottom - eventBounds.Bottom;

            acceptedRightSide = dialogSize.Width < rightFreeSpace;
            acceptedLeftSide = dialogSize.Width < leftFreeSpace;
            acceptedTopSide = dialogSize.Height < topFreeSpace;
            acceptedBottomSide = dialogSize.Height < bottomFreeSpace;
        }

        /// <summary>
        /// Moves the appointment rectangle up by the header height into grid coordinates and clips
        /// it to the grid vertically. With a 30-pixel header, top 10 and bottom 70 become top 0 and
        /// height 40. Top 100 with height 50 becomes top 70 with height 50, and if that bottom
        /// passed gridBounds.Bottom the height would be cut to end there.
        /// </summary>
        private Rectangle AdjustEventBoundingRectangle(Rectangle elementBoundingRect)
        {
            var left = elementBoundingRect.Left ;
            var height = elementBoundingRect.Height ;

            var top = elementBoundingRect.Top;
            if (top < headerHeight)
            {
                height = elementBoundingRect.Bottom - headerHeight;
                top = 0;
            }
            else
            {
                top -= headerHeight;
            }

            if (top + height > gridBounds.Bottom)
            {
                height = gridBounds.Bottom - top;
            }

            var width = elementBoundingRect.Width;
            return new Rectangle(left, top, width, height);
        }


        private DialogPositionInfo Calculate()
        {
            var position = Position.None;

            if (acceptedRightSide)
            {
                position = Position.Right;
                position = AdjustVerticalPosition(position);
                // Set even when AdjustVerticalPosition returned None; a later branch then
                // overwrites it.
                currentInfo.SetLocationLeft(eventBounds.Right);
            }

            if (
                (position == Position.None) &&
                acceptedLeftSide)
            {
                position = Position.Left;
                position = AdjustVerticalPosition(position);
                currentInfo.SetLocationLeft(eventBounds.Left - dialogSize.Width);
            }

            if (position == Position.None)
            {
                //have no free space to the left or right side
                //=>move dialog above or beneath the event
                int leftShift = (dialogSize.Width - eventBounds.Width) / 2;
                // Centers the dialog horizontally on the appointment: a 300-wide dialog over a
                // 100-wide appointment at x 200 starts at 200 - 100 = 100.
                currentInfo.SetLocationLeft(eventBounds.Left - leftShift);

                if (acceptedTopSide)
                {
                    position = Position.Top;
                    currentInfo.SetLocationTop(eventBounds.Top - dialogSize.Height);
                }
                else
                {
                    // Falls back to below even when acceptedBottomSide is false, so the dialog may
                    // extend past the grid.
                    position = Position.Bottom;
                    currentInfo.SetLocationTop(eventBounds.Bottom);
                }
            }

            // Adds the header height back, undoing the shift made in AdjustEventBoundingRectangle.
            currentInfo.SetLocationTop(currentInfo.DialogLocation.Y + headerHeight);
            // position is never None here, because the block above always picks Top or Bottom when
            // no side placement was found.
            currentInfo.TrianglePosition = MirroredPosition[position];
            return currentInfo;
        }

        /// <summary>
        /// Picks the vertical alignment for a side placement and sets the dialog's top. It centers
        /// on the appointment when there is room above and below; otherwise it aligns a corner
        /// toward the side with more free space. It returns None when neither fits, which makes
        /// Calculate try the next option.
        /// </summary>
        private Position AdjustVerticalPosition(Position position)
        {
            // This is half of the height difference, meaning how far a centered dialog overhangs
            // the appointment above and below; for a 200-pixel dialog and a 40-pixel appointment
            // it is (200 - 40) / 2 = 80.
            var halfDialogHeight = (dialogSize.Height - eventBounds.Height) / 2;
            var topFreeSpace = eventBounds.Top - gridBounds.Top;
            var bottomFreeSpace = gridBounds.Bottom - eventBounds.Bottom;

            if ((topFreeSpace >= halfDialogHeight) &&
                (bottomFreeSpace >= halfDialogHeight))
            {
                // Adds Center with bitwise OR; the combined value is later looked up in
                // MirroredPosition.
                position = position | Position.Center;
                currentInfo.SetLocationTop(eventBounds.Top - halfDialogHeight);
                return position;
            }

            var t = CornerTriangleVerticalShift;
            var b = dialogSize.Height - CornerTriangleVerticalShift;
            var h = eventBounds.Height / 2;
            // d is how far the dialog must rise above the appointment's top so that the point
            // CornerTriangleVerticalShift above the dialog's bottom meets the appointment's
            // middle. With a 200-pixel dialog and a 40-pixel appointment, b = 185, h = 20 and d =
            // 165.
            var d = b - h;
            
            // These locals shadow the fields of the same name and compare against d rather than
            // the full dialog height.
            bool acceptedTopSide = (topFreeSpace > d) && (bottomFreeSpace >= 0);
            bool acceptedBottomSide = (bottomFreeSpace > d) && (topFreeSpace >= 0);

            // Once centering has failed, equal free space above and below reaches the else branch
            // and yields None.
            if ((topFreeSpace > bottomFreeSpace) && acceptedTopSide)
            {
                position = position | Position.Top;
                currentInfo.SetLocationTop(eventBounds.Top - d);
            }
            else if ((topFreeSpace < bottomFreeSpace) && acceptedBottomSide)
            {
                position = position | Position.Bottom;
                // Puts the dialog's top CornerTriangleVerticalShift above the appointment's
                // middle, so the dialog hangs downward from there.
                currentInfo.SetLocationTop(eventBounds.Bottom - h - CornerTriangleVerticalShift);
            }
            else
            {
                position = Position.None;
                return position;
            }
            return position;
        }
    }

    /// <summary>
    /// Static helpers over Position: a mirror table that, unlike MirroredPosition, maps Center to
    /// itself, plus bitwise tests for combined values.
    /// </summary>
    public class PositionHelper
    {
        static readonly IDictionary<Position, Position> m_MirrorPositions = new Dictionary<Position, Position>
                                                                                {
                                                                                    { Position.Left, Position.Right },
                                                                                    { Position.Right, Position.Left },
                                                                                    { Position.Top, Position.Bottom },
                                                                                    { Position.Bottom, Position.Top },
                                                                                    { Position.Center, Position.Center },
                                                                                    { Position.LeftCenter, Position.RightCenter },
                                                                                    { Position.RightCenter, Position.LeftCenter },
                                                                                    { Position.LeftBottom, Position.RightTop },
                                                                                    { Position.RightTop, Position.LeftBottom },
                                                                                    { Position.LeftTop, Position.RightBottom },
                                                                                    { Position.RightBottom, Position.LeftTop },
                                                                                };

        /// <summary>
        /// Yields Left, Top, Right, Bottom and then Center, in that order.
        /// </summary>
        public static IEnumerable<Position> GetSimplePositions()
        {
            yield return Position.Left;
            yield return Position.Top;
            yield return Position.Right;
            yield return Position.Bottom;
            yield return Position.Center;
        }

        /// <summary>
        /// Returns None for any value without a table entry, including None itself and any
        /// combination not listed.
        /// </summary>
        public static Position GetMirrorPosition(Position position)
        {
            var result = Position.None;
            if (m_MirrorPositions.ContainsKey(position))
            {
                result = m_MirrorPositions[position];
            }

            return result;
        }

        /// <summary>
        /// True when every bit of target is also set in source, for example when source equals
        /// target.
        /// </summary>
        public static bool IsSourceContains(Position source, Position target)
        {
            return GetCommonPosition(source, target) == target;
        }

        public static Position GetCommonPosition(Position one, Position other)
        {
            return one & other;
        }
    }
}
