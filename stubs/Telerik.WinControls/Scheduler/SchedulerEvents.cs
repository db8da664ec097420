// Stand-in for the Telerik WinForms controls: the scheduler's event data and edit dialog contract.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Element is what was right-clicked (null for none). The handler picks the menu to show or
    /// cancels; without a menu nothing is shown.
    /// </summary>
    public class SchedulerContextMenuShowingEventArgs : CancelEventArgs
    {
        public SchedulerContextMenuShowingEventArgs(RadElement element)
        {
            Element = element;
        }

        public RadElement Element { get; private set; }

        public RadDropDownMenu ContextMenu { get; set; }
    }

    /// <summary>
    /// Raised when an appointment is double-clicked; the scheduler has no dialog of its own.
    /// </summary>
    public class AppointmentEditDialogShowingEventArgs : CancelEventArgs
    {
        public AppointmentEditDialogShowingEventArgs(IEvent appointment)
        {
            Appointment = appointment;
        }

        public IEvent Appointment { get; private set; }
    }

    public class SchedulerViewChangedEventArgs : EventArgs
    {
        public SchedulerViewChangedEventArgs(SchedulerView oldView, SchedulerView newView)
        {
            OldView = oldView;
            NewView = newView;
        }

        public SchedulerView OldView { get; private set; }

        public SchedulerView NewView { get; private set; }
    }

    public interface ISchedulerData
    {
        SchedulerAppointmentCollection Appointments { get; }
    }
}

namespace Telerik.WinControls.UI.Scheduler.Dialogs
{
    public interface IEditAppointmentDialog
    {
        bool EditAppointment(IEvent appointment, ISchedulerData schedulerData);

        DialogResult ShowDialog();
    }
}
