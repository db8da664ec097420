// Stand-in for the Telerik WinForms controls: the scheduler's day and week views and their time types.
using System;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Minutes per row of a day view.
    /// </summary>
    public enum ScaleRange
    {
        Hour = 60,
        HalfHour = 30
    }

    public enum SchedulerViewType
    {
        Day,
        Week
    }

    public enum GroupType
    {
        None
    }

    public class TimeInterval
    {
        public TimeInterval(TimeSpan start, TimeSpan end)
        {
            Start = start;
            End = end;
        }

        public TimeSpan Start { get; private set; }

        public TimeSpan End { get; private set; }
    }

    public class DateTimeInterval
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }

    public static class DateHelper
    {
        /// <summary>
        /// The last tick of the date's day.
        /// </summary>
        public static DateTime GetEndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }
    }

    public abstract class SchedulerView
    {
        internal SchedulerView(RadScheduler scheduler)
        {
            Scheduler = scheduler;
        }

        public RadScheduler Scheduler { get; private set; }

        internal abstract int DayCount { get; }

        /// <summary>
        /// A week view starts on the first day of the week of the scheduler's culture.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                DateTime date = Scheduler.CurrentDate;
                if (DayCount < 7)
                {
                    return date;
                }
                return date.AddDays(-((7 + (int)date.DayOfWeek - (int)Scheduler.Culture.DateTimeFormat.FirstDayOfWeek) % 7));
            }
        }

        /// <summary>
        /// The date of the last day shown.
        /// </summary>
        public DateTime EndDate
        {
            get { return StartDate.AddDays(DayCount - 1); }
        }
    }

    public abstract class SchedulerDayViewBase : SchedulerView
    {
        private ScaleRange rangeFactor = ScaleRange.HalfHour;
        private int rulerWidth = 45;
        private int rulerScaleSize = 10;
        private TimeInterval workTime = new TimeInterval(TimeSpan.FromHours(8), TimeSpan.FromHours(17));

        internal SchedulerDayViewBase(RadScheduler scheduler) : base(scheduler)
        {
        }

        public ScaleRange RangeFactor
        {
            get { return rangeFactor; }
            set
            {
                rangeFactor = value;
                Scheduler.RefreshLayout();
            }
        }

        public int RulerWidth
        {
            get { return rulerWidth; }
            set
            {
                rulerWidth = value;
                Scheduler.RefreshLayout();
            }
        }

        /// <summary>
        /// Length of the ruler's marks between hours.
        /// </summary>
        public int RulerScaleSize
        {
            get { return rulerScaleSize; }
            set
            {
                rulerScaleSize = value;
                Scheduler.Invalidate();
            }
        }

        /// <summary>
        /// Hours outside the work time are shaded.
        /// </summary>
        public TimeInterval WorkTime
        {
            get { return workTime; }
            set
            {
                workTime = value;
                Scheduler.Invalidate();
            }
        }

        /// <summary>
        /// No all-day area is shown; a false value keeps it that way.
        /// </summary>
        public bool ShowAllDayArea { get; set; }
    }

    public class SchedulerDayView : SchedulerDayViewBase
    {
        internal SchedulerDayView(RadScheduler scheduler) : base(scheduler)
        {
        }

        internal override int DayCount
        {
            get { return 1; }
        }
    }

    public class SchedulerWeekView : SchedulerDayViewBase
    {
        internal SchedulerWeekView(RadScheduler scheduler) : base(scheduler)
        {
        }

        internal override int DayCount
        {
            get { return 7; }
        }
    }
}
