// Stand-in for the Telerik WinForms controls: resizing appointments by dragging their top or bottom edge
// in the scheduler's day view.
using System;

namespace Telerik.WinControls.UI
{
    public class AppointmentResizingBehavior
    {
        private readonly RadSchedulerElement schedulerElement;
        private AppointmentElement element;
        private bool fromTop;
        private SchedulerCellElement lastCell;

        public AppointmentResizingBehavior(RadSchedulerElement schedulerElement)
        {
            this.schedulerElement = schedulerElement;
        }

        /// <summary>
        /// The resize step, which is also the shortest length resizing leaves.
        /// </summary>
        public int ResizeMinutes
        {
            get { return (int)((SchedulerDayViewBase)schedulerElement.Scheduler.ActiveView).RangeFactor; }
        }

        internal bool IsResizing
        {
            get { return element != null; }
        }

        internal void BeginResize(AppointmentElement resizedElement, bool topEdge)
        {
            element = resizedElement;
            fromTop = topEdge;
            lastCell = null;
        }

        internal void EndResize()
        {
            element = null;
        }

        /// <summary>
        /// Moves the dragged edge to the cell under the mouse, never past the other edge.
        /// </summary>
        internal void Resize(SchedulerCellElement cell)
        {
            if (cell == lastCell)
            {
                return;
            }
            lastCell = cell;
            IEvent appointment = element.Appointment;
            if (fromTop)
            {
                DateTime latestStart = appointment.End.AddMinutes(-ResizeMinutes);
                element.Start = cell.Date < latestStart ? cell.Date : latestStart;
                appointment.Start = element.Start;
                return;
            }
            DateTime earliestEnd = appointment.Start.AddMinutes(ResizeMinutes);
            DateTime end = cell.Date.AddMinutes(ResizeMinutes);
            end = end > earliestEnd ? end : earliestEnd;
            bool up = end < element.End;
            element.End = end;
            if (up)
            {
                HandleAppointmentResizeDownToUp(element);
            }
            else
            {
                HandleAppointmentResizeDownToDown(element);
            }
        }

        /// <summary>
        /// The bottom edge moved up to element.End; the appointment's end follows it.
        /// </summary>
        protected virtual bool HandleAppointmentResizeDownToUp(AppointmentElement element)
        {
            element.Appointment.End = element.End;
            return true;
        }

        /// <summary>
        /// The bottom edge moved down to element.End; the appointment's end follows it.
        /// </summary>
        protected virtual bool HandleAppointmentResizeDownToDown(AppointmentElement element)
        {
            element.Appointment.End = element.End;
            return true;
        }
    }
}
