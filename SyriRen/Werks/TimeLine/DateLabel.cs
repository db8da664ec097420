/*
 * Shows a date as just day and month, putting them in the order the current culture's month-day
 * pattern uses.
 */
using System;
using System.Globalization;
using System.Drawing;
using SyriRen.Werks.Controls.Windowless;

namespace SyriRen.Werks.TimeLine
{
    internal class DateLabel : WindowlessLabel
    {
        private DateTime m_date;
        private static readonly char[] _monthChars = { 'm', 'M' };
        private static readonly char[] _dayChars = { 'd', 'D' };

        public DateLabel(IWindowlessHost owner)
            : base(owner)
        {
            Foreground = Color.Black;
            TextAlign = ContentAlignment.TopCenter;
        }

        public DateTime Date
        {
            get { return m_date; }
            set
            {
                // An unchanged date leaves Text alone, so the string is rebuilt only on a real
                // change.
                if (m_date == value) return;

                m_date = value;
                Text = ToVeryShortDateString(m_date);
            }
        }

        private static string ToVeryShortDateString(DateTime dateTime)
        {
            var dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            var dayLocation = dateTimeFormat.MonthDayPattern.IndexOfAny(_dayChars);
            var monthLocation = dateTimeFormat.MonthDayPattern.IndexOfAny(_monthChars);
            // Day comes first when its letter precedes the month's: pattern "d MMMM" with
            // separator "." formats 5 March as "5.3", while "MMMM d" gives "3.5".
            if (dayLocation < monthLocation)
                return dateTime.ToString("d" + dateTimeFormat.DateSeparator + "M");
            return dateTime.ToString("M" + dateTimeFormat.DateSeparator + "d");
        }
    }
}
