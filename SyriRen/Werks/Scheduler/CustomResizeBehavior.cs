using System;
using Telerik.WinControls.UI;
using Telerik.WinControls;

namespace SyriRen.Werks.Scheduler
{
    /// <summary>
    /// Reworks day-view resizes so an appointment's end can cross into the next day and never gets
    /// shorter than ResizeMinutes.
    /// </summary>
    public class CustomResizeBehavior : AppointmentResizingBehavior
    {
        public CustomResizeBehavior(RadScheduler scheduler)
            : base(scheduler.SchedulerElement)
        {
        }

        protected override bool HandleAppointmentResizeDownToUp(AppointmentElement element)
        {
            var ap = element.Appointment;
            var result = base.HandleAppointmentResizeDownToUp(element);

            // ensure the possibility to expand the event to the next day - same time or later
            if (ap.End.Date.Day != element.End.Date.Day)
            {
                ap.End = element.End.Date + ap.End.TimeOfDay;
                // An end at exactly midnight is pushed ResizeMinutes past it, so the appointment
                // shows on the new day.
                if (ap.End.TimeOfDay == TimeSpan.Zero)
                    ap.End = ap.End.AddMinutes(ResizeMinutes);
            }

            // ensure the possibility to expand the event to the end of the day - same time or later
            if (DateHelper.GetEndOfDay(ap.End) == ap.End)
                if (element.End.TimeOfDay == TimeSpan.Zero)
                    ap.End = element.End.Date.AddMinutes(ResizeMinutes);

            return result;
        }

        protected override bool HandleAppointmentResizeDownToDown(AppointmentElement element)
        {
            var ap = element.Appointment;
            var result = base.HandleAppointmentResizeDownToDown(element);

            // ensure the possibility to expand the event to the next day - moved ResizeMinutes later
            if (ap.End.Day < element.End.Day)
                ap.End = element.End.Date.AddMinutes(ResizeMinutes);

            // keep the event at least ResizeMinutes long
            if (ap.End - ap.Start < TimeSpan.FromMinutes(ResizeMinutes))
                ap.End = ap.Start.AddMinutes(ResizeMinutes);

            return result;
        }
    }
}
