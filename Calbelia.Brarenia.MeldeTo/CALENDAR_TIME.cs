using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// A moment in UTC as a Windows file time: 100 nanosecond increments since 1.1.1601 (UTC).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CALENDAR_TIME
    {
        public UInt64 CalendarTime;

        /// <summary>
        /// A local or unspecified dateTime is taken for what it says: local is converted to UTC,
        /// unspecified is read as UTC.
        /// </summary>
        public static CALENDAR_TIME FromDateTimeUtc(DateTime dateTime)
        {
            CALENDAR_TIME calendarTime;
            calendarTime.CalendarTime = (UInt64)dateTime.ToFileTimeUtc();
            return (calendarTime);
        }

        /// <summary>
        /// Returns the moment as local time.
        /// </summary>
        public static DateTime ToDateTime(CALENDAR_TIME calendarTime)
        {
            return (DateTime.FromFileTime((Int64)calendarTime.CalendarTime));
        }

        public static DateTime ToDateTimeUtc(CALENDAR_TIME calendarTime)
        {
            return (DateTime.FromFileTimeUtc((Int64)calendarTime.CalendarTime));
        }
    }
}
