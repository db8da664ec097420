// Stand-in for the Telerik WinForms controls: helpers over the scheduler's cells and appointments.
using System.Collections.Generic;
using System.Linq;

namespace Telerik.WinControls.UI
{
    public static class SchedulerUIHelper
    {
        public static List<SchedulerCellElement> GetCells(RadScheduler scheduler)
        {
            return scheduler.Table.Children.OfType<SchedulerCellElement>().ToList();
        }

        public static List<AppointmentElement> GetAppointmentElements(RadScheduler scheduler)
        {
            return scheduler.Table.Children.OfType<AppointmentElement>().ToList();
        }

        public static void DeleteAppointment(IEvent appointment, RadScheduler scheduler)
        {
            scheduler.Appointments.Remove((Appointment)appointment);
        }

        public static void ResetCellsSelection(RadScheduler scheduler)
        {
            foreach (SchedulerCellElement cell in GetCells(scheduler))
            {
                cell.Selected = false;
            }
            scheduler.Invalidate();
        }

        /// <summary>
        /// Selects the appointment, or with select false takes the selection off it.
        /// </summary>
        public static void SelectAppointment(RadScheduler scheduler, IEvent appointment, bool select)
        {
            if (select || scheduler.SelectedAppointment == appointment)
            {
                scheduler.SelectedAppointment = select ? appointment : null;
            }
        }
    }
}
