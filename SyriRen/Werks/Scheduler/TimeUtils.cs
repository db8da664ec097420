/*
 * Builds lists of weekdays in the order a culture uses. GetOrderedDayIds rotates the DayOfWeek
 * values so that the culture's first day of the week sits at index 0. GetDayNamesWithIds pairs
 * each of those days with its localized name. WeekDayNameIdPair compares by value, using both the
 * name and the id, and shows itself as the name.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace SyriRen.Werks.Scheduler
{
    public class WeekDayNameIdPair
    {
        public WeekDayNameIdPair(string name, DayOfWeek id)
        {
            DayName = name;
            DayId = id;
        }

        public string DayName { get; private set; }
        public DayOfWeek DayId { get; private set; }

        public override bool Equals(object obj)
        {
            bool res = false;
            WeekDayNameIdPair second = obj as WeekDayNameIdPair;
            if (second != null)
            {
                // Two pairs are equal only when both the name and the day match, so the same day
                // under names from different cultures is not equal.
                res = string.Equals(second.DayName, this.DayName) && (second.DayId.CompareTo(this.DayId) == 0);
            }
            return res;
        }

        public override int GetHashCode()
        {
            // A null name adds a fixed 29, so pairs with no name still hash in a consistent way.
            return DayId.GetHashCode() + ((DayName == null) ? 29 : DayName.GetHashCode());
        }

        public override string ToString()
        {
            return DayName;
        }

        public string ToString(string format)
        {
            // The format string gets the name as {0} and the DayOfWeek as {1}.
            return string.Format(format, DayName, DayId);
        }
    }

    public class TimeUtils
    {
        public static WeekDayNameIdPair[] GetDayNamesWithIds(CultureInfo culture)
        {
            var days = new WeekDayNameIdPair[7];
            var allDays = culture.DateTimeFormat.DayNames;

            var dayIds = TimeUtils.GetOrderedDayIds(culture);

            for (int i = 0; i < days.Length; i++)
            {
                // DayNames is indexed in DayOfWeek order starting from Sunday, so the enum value
                // cast to int picks the right name.
                days[i] = new WeekDayNameIdPair(allDays[(int)dayIds[i]], dayIds[i]);
            }

            return days;
        }

        /// <summary>
        /// Returns days ordered by business week with index being id number for day. 
        /// So id of 0 is starts week and so on.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static DayOfWeek[] GetOrderedDayIds(CultureInfo culture)
        {
            var orderedDays = new DayOfWeek[7];
            var firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;
            var calendarDaysOfWeek = (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek));

            calendarDaysOfWeek.CopyTo(orderedDays, 0);

            // When Sunday is the first day, the copy made above is already in the right order.
            if (firstDayOfWeek > DayOfWeek.Sunday)
            {
                int offset;
                foreach (var day in calendarDaysOfWeek)
                {
                    offset = (int)day;
                    if ((int)day < (int)firstDayOfWeek)
                    {
                        // For a Monday start, Sunday (0) is before Monday, so it moves to 0 + 7 -
                        // 1 = 6, the end of the week.
                        offset += 7 - (int)firstDayOfWeek;
                    }
                    else
                    {
                        // For a Monday start, Wednesday (3) goes to 3 - 1 = 2. The full result is
                        // Monday through Sunday.
                        offset -= (int)firstDayOfWeek;
                    }
                    orderedDays[offset] = day;
                }
            }

            return orderedDays;
        }
    }
}
