/*
 * Tests three parts of the scheduler: TimeUtils.GetDayNamesWithIds ordering seven days from a
 * culture's first day, ScheduleCollection lookups by id string or Guid, and ScheduleDialog
 * refusing a save that has a blank name. The dialog test runs its own STA thread, where ShowDialog
 * provides the message loop. A BeginInvoke queued from Shown drives the dialog, and a WinForms
 * timer answers the refusal's message box. Results are passed back through captured locals and
 * read after Join.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Werks.Scheduler;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The alert schedules' week days in the culture's order, schedules found by their id, and the schedule dialog
    /// that refuses a save.
    /// </summary>
    public class SchedulerTests
    {
        [Theory]
        [InlineData(DayOfWeek.Sunday)]
        [InlineData(DayOfWeek.Monday)]
        [InlineData(DayOfWeek.Saturday)]
        public void WeekDays_StartOnTheCulturesFirstDay(DayOfWeek first)
        {
            // InvariantCulture is read-only, so a clone is needed before FirstDayOfWeek can be
            // changed.
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.FirstDayOfWeek = first;

            WeekDayNameIdPair[] days = TimeUtils.GetDayNamesWithIds(culture);

            // The expected order wraps modulo 7: Saturday (6) gives 6, 0, 1, … 5, that is Saturday
            // through Friday.
            Assert.Equal(Enumerable.Range(0, 7).Select(i => (DayOfWeek)(((int)first + i) % 7)), days.Select(d => d.DayId));
            // Each entry's name must be the culture's own day name for its id.
            Assert.Equal(days.Select(d => culture.DateTimeFormat.GetDayName(d.DayId)), days.Select(d => d.DayName));
        }

        [Fact]
        public void Schedules_AreFoundByTheirId()
        {
            ScheduleInfo nights = new ScheduleInfo("Nights", Guid.NewGuid(), true, new SpanCollection { new ScheduleSpanInfo(0, 480) });
            // The null entry checks that lookups step over null items; nights sits at index 2.
            ScheduleCollection schedules = new ScheduleCollection { null, new ScheduleInfo("Days", Guid.NewGuid(), true, null), nights };

            Assert.Same(nights, schedules.GetScheduleInfoById(nights.ID.ToString()));
            // The id in upper case must still find index 2, and text that is not a GUID must throw
            // FormatException.
            Assert.Equal(2, schedules.IndexOf(nights.ID.ToString().ToUpperInvariant()));
            // An unknown Guid gives null rather than an exception.
            Assert.Null(schedules.GetScheduleInfoById(Guid.NewGuid()));
            Assert.Throws<FormatException>(() => schedules.IndexOf("Nights"));
        }

        /// <summary>
        /// A save refused for an empty name (its message box answered) leaves the dialog open with the schedule's
        /// times; Cancel then closes it.
        /// </summary>
        [Fact]
        public void ScheduleDialog_RefusedSave_KeepsTheDialogOpen()
        {
            // Starts true, so the assertion fails if the queued steps never run.
            bool closedByRefusedSave = true, refusalShown = false;
            int timesKept = 0;
            DialogResult result = DialogResult.None;
            Exception failure = null;
            // A WinForms dialog needs an STA thread with a message loop, and the test runner's
            // thread is not guaranteed to be one.
            Thread ui = new Thread(() =>
            {
                try
                {
                    using (ScheduleDialog dialog = new ScheduleDialog())
                    {
                        dialog.Schedule = new ScheduleInfo("Nights", Guid.NewGuid(), true, new SpanCollection { new ScheduleSpanInfo(0, 480) });
                        // BeginInvoke delays the steps until Shown has returned and the dialog's
                        // loop is running; PerformClick then runs the click handlers synchronously
                        // on this thread.
                        dialog.Shown += (sender, e) => dialog.BeginInvoke(new MethodInvoker(() =>
                        {
                            bool closed = false;
                            dialog.FormClosed += (s, a) => closed = true;
                            // A WinForms timer ticks on this UI thread, and its ticks still arrive
                            // while the save's message box runs its own modal loop. Each tick
                            // closes every open form other than the dialog, which is the refusal
                            // box.
                            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 };
                            answer.Tick += (s, a) =>
                            {
                                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList())
                                {
                                    refusalShown = true;
                                    box.Close();
                                }
                            };
                            answer.Start();
                            // A single space is expected to be refused as an empty name.
                            dialog.Controls.Find("ScheduleNameTextBox", true)[0].Text = " ";
                            ((Button)dialog.Controls.Find("ButtonSave", true)[0]).PerformClick();
                            // Stopped once the click returns, so the timer cannot close forms
                            // opened later.
                            answer.Stop();
                            closedByRefusedSave = closed;
                            // The schedule's one span, 0 to 480, must still appear as one
                            // appointment after the refused save.
                            timesKept = ((Telerik.WinControls.UI.RadScheduler)dialog.Controls.Find("RadScheduler", true)[0]).Appointments.Count;
                            ((Button)dialog.Controls.Find("ButtonCancel", true)[0]).PerformClick();
                        }));
                        // Blocks this thread in the dialog's loop until Cancel closes it; the
                        // result must be Cancel.
                        result = dialog.ShowDialog();
                    }
                }
                catch (Exception e)
                {
                    // Captured so it can be asserted on the test thread; an unhandled exception on
                    // this thread would end the process instead of failing the test.
                    failure = e;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // The timeout makes a dialog that stays open fail the test rather than hang it.
            Assert.True(ui.Join(TimeSpan.FromSeconds(60)), "the schedule dialog did not close");

            Assert.Null(failure);
            Assert.True(refusalShown);
            Assert.False(closedByRefusedSave);
            Assert.Equal(1, timesKept);
            Assert.Equal(DialogResult.Cancel, result);
        }
    }
}
