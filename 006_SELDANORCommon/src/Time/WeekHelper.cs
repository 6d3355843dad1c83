/*
 * Finds week boundaries: the first and last day of the week around a date, the Monday that starts
 * a numbered week, last week's bounds and the days left in the week. The date-based methods move
 * by whole days and keep the input's time of day.
 */
using System;
using System.Globalization;
using System.Threading;

namespace SELDANOR.Common.Time
{
    /// <summary>
    /// http://stackoverflow.com/questions/662379/calculate-date-from-week-number
    /// http://stackoverflow.com/questions/38039/how-can-i-get-the-datetime-for-the-start-of-the-week
    /// </summary>
    public static class WeekHelper
    {
        /// <summary>
        /// return DataTime with the first date (day) of the week that the given 'dateTime' is in,
        /// according to the first day of the week of the given culture.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static DateTime GetFirstDateOfWeek(DateTime dateTime, CultureInfo culture = null)
        {
            culture = culture ?? Thread.CurrentThread.CurrentCulture;

            // if it is already 
            if (dateTime.DayOfWeek == culture.DateTimeFormat.FirstDayOfWeek)
            {
                return dateTime;
            }
            else
            {
                // Counts the days since the week's start, and a negative value wraps by 7. With
                // Monday first, a Wednesday goes back 2 days, while a Sunday gives -1 and so goes
                // back 6 days.
                int diff = ((int)dateTime.DayOfWeek) - ((int)culture.DateTimeFormat.FirstDayOfWeek);

                if (diff <= 0)
                {
                    return dateTime.Subtract(new TimeSpan(7 + diff, 0, 0, 0));
                }
                else
                {
                    return dateTime.Subtract(new TimeSpan(diff, 0, 0, 0));
                }
            }
        }

        public static DateTime GetFirstDateOfWeek(int year, int weekOfYear, CultureInfo culture = null)
        {
            culture = culture ?? Thread.CurrentThread.CurrentCulture;

            var jan1 = new DateTime(year, 1, 1);
            // DayOfWeek counts Sunday as 0, so the offset lands on the Thursday of the
            // Sunday-to-Saturday week that holds the first of January; a Tuesday start gives an
            // offset of 2.
            int daysOffset = 4 - (int)jan1.DayOfWeek;
            DateTime firstThursday = jan1.AddDays(daysOffset);
            // The culture supplies only its calendar; the week rule and the Monday start are fixed
            // here.
            int firstWeek = culture.Calendar.GetWeekOfYear(firstThursday, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

            int weekNum = weekOfYear;

            // When that Thursday falls in week 1, the count starts at zero. With a Tuesday start,
            // week 1 gives that Thursday minus 3 days, the Monday in the previous year.
            if (firstWeek <= 1)
            {
                weekNum -= 1;
            }

            var result = firstThursday.AddDays(weekNum * 7);
            return result.AddDays(-3);
        }

        public static DateTime GetLastDateOfWeek(DateTime dateTime, CultureInfo culture = null)
        {
            culture = culture ?? Thread.CurrentThread.CurrentCulture;
            DayOfWeek lastDay = CultureHelper.GetLastDayOfWeek(culture);

            // if it is already 
            if (dateTime.DayOfWeek == lastDay)
            {
                return dateTime;
            }
            else
            {
                // Measures the forward distance to the culture's last day. With Monday first the
                // last day is Sunday, so a Wednesday gives 0-3 = -3 and moves ahead 4 days.
                int diff = ((int)lastDay) - ((int)dateTime.DayOfWeek);

                if (diff <= 0)
                {
                    return dateTime.AddDays(7 + diff);
                }
                else
                {
                    return dateTime.AddDays(diff);
                }
            }
        }

        public static DateTime GetFirstDateOfLastWeek(CultureInfo culture = null)
        {
            // The day before this week's start lies in the previous week, whose start is taken
            // next; both results keep the current time of day.
            return GetFirstDateOfWeek(GetFirstDateOfWeek(DateTime.Now, culture).AddDays(-1), culture);
        }

        public static DateTime GetLastDateOfLastWeek(CultureInfo culture = null)
        {
            return GetFirstDateOfWeek(DateTime.Now, culture).AddDays(-1);
        }

        /// <summary>
        /// returns the number of days from the given date until the first day of the next week;
        /// 7 if the given date is itself the first day of the week.
        /// </summary>
        public static int GetRemainingDaysInWeek(DateTime dateTime, CultureInfo culture = null)
        {
            culture = culture ?? Thread.CurrentThread.CurrentCulture;
            // With Monday first, a Friday gives (7-5+1)%7 = 3.
            return dateTime.DayOfWeek != culture.DateTimeFormat.FirstDayOfWeek
                ? (7 - ((int)dateTime.DayOfWeek) + (int)culture.DateTimeFormat.FirstDayOfWeek) % 7
                : 7;
        }
    }
}
