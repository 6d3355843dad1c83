/*
 * Maps months to quarters and gives each quarter's first moment and its last millisecond.
 */
using System;

namespace SELDANOR.Common.Time
{
    public class QuarterHelper
    {
        public static DateTime GetStartOfQuarter(int year, Quarter quarter)
        {
            switch (quarter)
            {
                case Quarter.First:
                    return YearHelper.GetFirstDateOfYear(year);
                case Quarter.Second:
                    // Quarters start three months apart, counted from the first day of the year at
                    // midnight.
                    return YearHelper.GetFirstDateOfYear(year).AddMonths(3);
                case Quarter.Third:
                    return YearHelper.GetFirstDateOfYear(year).AddMonths(6);
                case Quarter.Fourth:
                    return YearHelper.GetFirstDateOfYear(year).AddMonths(9);
                default:
                    throw new ArgumentException("quarter");
            }
        }

        public static DateTime GetEndOfQuarter(int year, Quarter quarter)
        {
            switch (quarter)
            {
                case Quarter.First:
                    // Ends at 23:59:59.999, so ticks later in that final millisecond fall outside
                    // the quarter.
                    return new DateTime(year, 3, DateTime.DaysInMonth(year, 3), 23, 59, 59, 999);
                case Quarter.Second:
                    return new DateTime(year, 6, DateTime.DaysInMonth(year, 6), 23, 59, 59, 999);
                case Quarter.Third:
                    return new DateTime(year, 9, DateTime.DaysInMonth(year, 9), 23, 59, 59, 999);
                case Quarter.Fourth:
                    return new DateTime(year, 12, DateTime.DaysInMonth(year, 12), 23, 59, 59, 999);
                default:
                    throw new ArgumentException("quarter");
            }
        }

        public static Quarter GetQuarter(int month)
        {
            // Integer division groups the months in threes: month 5 gives (4/3)+1 = 2 and month 12
            // gives 4. The result is cast without any check, so month 13 becomes 5.
            return (Quarter)(((month - 1) / 3) + 1);
        }
    }
}
