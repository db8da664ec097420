/*
 * Acts as the scheduler's appointment edit dialog: the scheduler hands it an appointment, a time
 * range, the appointment element and a culture, then calls ShowDialog. ShowDialog shows an
 * EditAppointmentDialogView wrapped in MacShadowForm, placed beside the appointment by
 * EditAppointmentDialogPositionCalculator. On OK it writes the chosen start and end back to the
 * appointment. EditAppointment must have stored a non-null appointment before ShowDialog runs.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls.UI.Scheduler.Dialogs;
using Telerik.WinControls.UI;
using SyriRen.Werks;
using System.Globalization;

namespace SyriRen.Werks.Scheduler
{
    internal class EditAppointmentDialogController : IEditAppointmentDialog, IDisposable
    {
        public EditAppointmentDialogController()
        {
        }

        IEvent m_activeAppointment;
        AppointmentElement m_activeAppointmentElement;
        DateTime m_rangeMin;
        DateTime m_rangeMax;
        private CultureInfo m_culture;

        public event EventHandler Shown;

        /// <summary>
        /// A null appointment returns false and keeps any appointment stored earlier.
        /// </summary>
        public bool EditAppointment(IEvent appointment, ISchedulerData schedulerData)
        {
            if (appointment != null)
            {
                m_activeAppointment = appointment;
            }
            return appointment != null;
        }

        public void SetRange(DateTime rangeMin, DateTime rangeMax)
        {
            m_rangeMin = rangeMin;
            m_rangeMax = rangeMax;
        }

        public void SetActiveAppointmentElement(AppointmentElement appointmentElement)
        {
            m_activeAppointmentElement = appointmentElement;
        }

        public void SetCulture(CultureInfo culture)
        {
            m_culture = culture;
        }

        public void ShowRecurrenceDialog()
        {
        }

        public DialogResult ShowDialog()
        {
            DialogResult result;
            using (var dialog = new MacShadowForm<EditAppointmentDialogView>(
                new EditAppointmentDialogView(m_rangeMin, m_rangeMax)))
            {
                dialog.InnerForm.ScheduleName = string.Empty;
                dialog.InnerForm.ValidateRange += Validate;
                dialog.InnerForm.Culture = m_culture;

                // FromTicks on the full DateTime gives a span counted from DateTime.MinValue, with
                // the date included and not just the time of day; UpdateAppointment turns it back
                // with new DateTime(ticks), so the round trip keeps the date.
                var startTime = TimeSpan.FromTicks(m_activeAppointment.Start.Ticks);
                var endTime = TimeSpan.FromTicks(m_activeAppointment.End.Ticks);
                // Rounds the end up to the next whole minute: 10:15:20 gets 40 seconds added and
                // becomes 10:16:00. Sub-second parts are not touched.
                if (endTime.Seconds != 0)
                {
                    endTime = endTime.Add(new TimeSpan(0, 0, 60 - endTime.Seconds));
                }
                dialog.InnerForm.TimeFrom = startTime;
                dialog.InnerForm.TimeTo = endTime;
                var windowInfo = CalculatePosition(dialog);
                dialog.Location = windowInfo.DialogLocation;
                dialog.InnerForm.TrianglePosition = windowInfo.TrianglePosition;
                // The dialog is owned by the appointment's scheduler control when an element is
                // set and is shown without an owner otherwise.
                result = dialog.ShowDialog(m_activeAppointmentElement != null ? m_activeAppointmentElement.Scheduler : null);
                if (result == DialogResult.OK)
                {
                    UpdateAppointment(dialog.InnerForm.TimeFrom, dialog.InnerForm.TimeTo);
                }
            }
            return result;
        }

        /// <summary>
        /// With no active element, this returns a default DialogPositionInfo whose location is the
        /// origin (0, 0).
        /// </summary>
        private DialogPositionInfo CalculatePosition(Form dialogView)
        {
            DialogPositionInfo windowInfo = null;
            if (m_activeAppointmentElement != null)
            {
                windowInfo = EditAppointmentDialogPositionCalculator.Calculate(
                    dialogView.Size,
                    m_activeAppointmentElement);
            }
            else
            {
                windowInfo = new DialogPositionInfo();
            }
            return windowInfo;
        }

        private void UpdateAppointment(TimeSpan timeFrom, TimeSpan timeTo)
        {
            DateTime val1 = new DateTime(timeFrom.Ticks);
            DateTime val2 = new DateTime(timeTo.Ticks);

            m_activeAppointment.Start = val1;
            m_activeAppointment.End = val2;
        }

        private void RaiseShownEvent()
        {
            if (Shown != null)
            {
                Shown(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            // Detaches all Shown handlers.
            Shown = null;
        }

        private void Validate(object sender, ValidateRangeEventArgs<TimeSpan> e)
        {
            // Accepts every range the view reports.
            e.IsValid = true;
        }
    }
}
