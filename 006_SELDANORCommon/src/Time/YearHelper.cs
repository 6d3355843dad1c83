/*
 * Gives a year's first and last date at midnight, and numbers weeks by the culture's own week rule
 * and first day of the week.
 */
using System;
using System.Globalization;
using System.Threading;

namespace SELDANOR.Common.Time
{
    public class YearHelper
    {
        public static DateTime GetFirstDateOfYear(int year)
        {
            return new DateTime(year, 1, 1);
        }

        public static DateTime GetLastDateOfYear(int year)
        {
            return MonthHelper.GetLastDateOfMonth(year, 12);
        }

        public static int GetWeekOfYear(DateTime date, CultureInfo culture = null)
        {
            culture = culture ?? Thread.CurrentThread.CurrentCulture;
            return culture.Calendar.GetWeekOfYear(date, culture.DateTimeFormat.CalendarWeekRule, culture.DateTimeFormat.FirstDayOfWeek);
        }

        public static int GetWeeksInYear(int year, CultureInfo culture = null)
        {
            // Equals the week number that Calendar.GetWeekOfYear gives the year's last day under
            // those rules, or the day before its week when that week belongs to the next year.
            culture = culture ?? Thread.CurrentThread.CurrentCulture;
            DateTime lastDate = GetLastDateOfYear(year);
            if (culture.DateTimeFormat.CalendarWeekRule == CalendarWeekRule.FirstFourDayWeek)
            {
                int daysIntoWeek = ((int)lastDate.DayOfWeek - (int)culture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
                if (daysIntoWeek < 3)
                    lastDate = lastDate.AddDays(-(daysIntoWeek + 1));
            }
            return GetWeekOfYear(lastDate, culture);
        }
    }
}
