/*
 * Checks how the two time wrappers convert. REFERENCE_TIME keeps a TimeSpan's ticks (100 ns
 * units), so one second is 10,000,000 and nothing below a millisecond is lost. CALENDAR_TIME keeps
 * a UTC file time counted from 1601-01-01 UTC, so that instant is 0. A local DateTime given to
 * FromDateTimeUtc is taken as the same moment, and ToDateTime returns it with Local kind.
 */
using System;
using Calbelia.Brarenia.MeldeTo;
using Xunit;

namespace Calbelia.Brarenia.MeldeTo.Tests
{
    public class TimeTypesTests
    {
        [Fact]
        public void ReferenceTimeHoldsTimeSpanIn100nsUnitsWithoutLoss()
        {
            // 1 d 2 h 3 min 4 s 5 ms plus 7 ticks is 937,840,050,007 ticks. The 7 ticks sit below
            // a millisecond, so any conversion through milliseconds would fail the equality
            // checks.
            var span = new TimeSpan(1, 2, 3, 4, 5).Add(TimeSpan.FromTicks(7));

            REFERENCE_TIME referenceTime = REFERENCE_TIME.FromTimeSpan(span);

            Assert.Equal(10000000L, REFERENCE_TIME.FromTimeSpan(TimeSpan.FromSeconds(1)).ReferenceTime);
            Assert.Equal(span.Ticks, referenceTime.ReferenceTime);
            Assert.Equal(span, REFERENCE_TIME.ToTimeSpan(referenceTime));
            // A negated span must keep its sign through both conversions.
            Assert.Equal(-span, REFERENCE_TIME.ToTimeSpan(REFERENCE_TIME.FromTimeSpan(-span)));
        }

        [Fact]
        public void CalendarTimeIsUtcFileTimeAndRoundTripsWithoutLoss()
        {
            // AddTicks(1234567) adds 0.1234567 s, a fraction finer than a millisecond, which the
            // round trip must keep.
            var utc = new DateTime(2012, 3, 4, 5, 6, 7, DateTimeKind.Utc).AddTicks(1234567);

            CALENDAR_TIME calendarTime = CALENDAR_TIME.FromDateTimeUtc(utc);
            DateTime back = CALENDAR_TIME.ToDateTimeUtc(calendarTime);

            // The file-time epoch must give exactly 0.
            Assert.Equal(0UL, CALENDAR_TIME.FromDateTimeUtc(new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc)).CalendarTime);
            Assert.Equal((ulong)utc.ToFileTimeUtc(), calendarTime.CalendarTime);
            Assert.Equal(utc, back);
            Assert.Equal(DateTimeKind.Utc, back.Kind);
        }

        [Fact]
        public void CalendarTimeTakesLocalTimeAsTheSameMomentAndGivesItBackAsLocal()
        {
            var local = new DateTime(2012, 7, 8, 9, 10, 11, DateTimeKind.Local);

            // A Local-kind value is passed to the UTC method on purpose; the next assertion
            // expects the same instant, not the same clock reading.
            CALENDAR_TIME calendarTime = CALENDAR_TIME.FromDateTimeUtc(local);

            Assert.Equal(local.ToUniversalTime(), CALENDAR_TIME.ToDateTimeUtc(calendarTime));
            DateTime asLocal = CALENDAR_TIME.ToDateTime(calendarTime);
            Assert.Equal(local, asLocal);
            Assert.Equal(DateTimeKind.Local, asLocal.Kind);
        }
    }
}
