using System;
using System.Globalization;
using System.Linq;
using SyriRen.Werks.Scheduler;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The alert schedules' week days in the culture's order, and schedules found by their id.
    /// </summary>
    public class SchedulerTests
    {
        [Theory]
        [InlineData(DayOfWeek.Sunday)]
        [InlineData(DayOfWeek.Monday)]
        [InlineData(DayOfWeek.Saturday)]
        public void WeekDays_StartOnTheCulturesFirstDay(DayOfWeek first)
        {
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.FirstDayOfWeek = first;

            WeekDayNameIdPair[] days = TimeUtils.GetDayNamesWithIds(culture);

            Assert.Equal(Enumerable.Range(0, 7).Select(i => (DayOfWeek)(((int)first + i) % 7)), days.Select(d => d.DayId));
            Assert.Equal(days.Select(d => culture.DateTimeFormat.GetDayName(d.DayId)), days.Select(d => d.DayName));
        }

        [Fact]
        public void Schedules_AreFoundByTheirId()
        {
            ScheduleInfo nights = new ScheduleInfo("Nights", Guid.NewGuid(), true, new SpanCollection { new ScheduleSpanInfo(0, 480) });
            ScheduleCollection schedules = new ScheduleCollection { null, new ScheduleInfo("Days", Guid.NewGuid(), true, null), nights };

            Assert.Same(nights, schedules.GetScheduleInfoById(nights.ID.ToString()));
            Assert.Equal(2, schedules.IndexOf(nights.ID.ToString().ToUpperInvariant()));
            Assert.Null(schedules.GetScheduleInfoById(Guid.NewGuid()));
            Assert.Throws<FormatException>(() => schedules.IndexOf("Nights"));
        }
    }
}
