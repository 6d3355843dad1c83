/*
 * Builds the first and the last date of a given month, both at midnight.
 */
using System;

namespace SELDANOR.Common.Time
{
    public static class MonthHelper
    {
        /// <summary>
        /// return DataTime with the first date of a year and month
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        public static DateTime GetFirstDateOfMonth(int year, int month)
        {
            return new DateTime(year, month, 1);
        }

        /// <summary>
        /// return DataTime with the last date of a year and month
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        public static DateTime GetLastDateOfMonth(int year, int month)
        {
            // DaysInMonth handles leap years, so a leap-year February ends on day 29. The time is
            // midnight, not the end of that day, and months outside 1 to 12 throw
            // ArgumentOutOfRangeException.
            return new DateTime(year, month, DateTime.DaysInMonth(year, month));
        }
    }
}
