/*
 * Reads the first day of the week from a culture, the current thread's by default, and takes the
 * last day to be the day before it.
 */
using System;
using System.Globalization;
using System.Threading;

namespace SELDANOR.Common.Time
{
    /// <summary>
    /// http://www.codeguru.com/csharp/csharp/cs_data/practicalhints/article.php/c15971/Are-You-Using-the-Right-CultureInfo-in-C-NET.htm
    /// </summary>
    public class CultureHelper
    {
        public static DayOfWeek GetFirstDayOfWeek(CultureInfo culture = null)
        {
            culture = culture ?? Thread.CurrentThread.CurrentCulture;
            int firstDay = (int)culture.DateTimeFormat.FirstDayOfWeek;
            return firstDay < 0 ? (DayOfWeek)(7 + firstDay) : (DayOfWeek)firstDay;
        }

        public static DayOfWeek GetLastDayOfWeek(CultureInfo culture = null)
        {
            culture = culture ?? Thread.CurrentThread.CurrentCulture;
            // Steps back one day and wraps: Monday (1) gives Sunday (0), while Sunday (0) gives -1
            // and so Saturday (6).
            int lastDay = (int)culture.DateTimeFormat.FirstDayOfWeek - 1;
            return lastDay < 0 ? (DayOfWeek)(7 + lastDay) : (DayOfWeek)lastDay;
        }
    }
}
