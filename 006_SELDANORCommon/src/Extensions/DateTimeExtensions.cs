/*
 * Extension methods that return fixed boundary dates for SQL and JSON use, plus shortcuts for the
 * week start, neighbouring days and RSS-style text. The boundary methods ignore the value they are
 * called on.
 */
using SELDANOR.Common.Time;
using System;
using System.Globalization;

namespace SELDANOR.Common.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Hack because MinValue gives errors in SQL
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime MinSQLValue(this DateTime source)
        {
            // The result has Unspecified kind, unlike the UTC JSON values.
            return DateTime.Parse("1/1/1753");
        }

        /// <summary>
        /// Hack because MaxValue gives errors in SQL
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime MaxSQLValue(this DateTime source)
        {
            // Round-trips the maximum date through the current culture's short date format, which
            // drops the time, so the result is midnight on DateTime's last day.
            return DateTime.Parse(DateTime.MaxValue.ToShortDateString());
        }

        /// <summary>
        /// Hack because MinValue gives errors in JSON
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime MinJSONValue(this DateTime source)
        {
            // The Unix epoch in UTC.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// Hack because MaxValue gives errors in JSON
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime MaxJSONValue(this DateTime source)
        {
            // Midnight of DateTime's last day in UTC, which is earlier than DateTime.MaxValue.
            return new DateTime(9999, 12, 31, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// returns the date for the start of the week of the given date.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime StartOfWeek(this DateTime date, CultureInfo culture = null)
        {
            return WeekHelper.GetFirstDateOfWeek(date, culture);
        }

        /// <summary>
        /// returns a DateTime, next day
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime Tomorrow(this DateTime date)
        {
            // Keeps the time of day, and throws ArgumentOutOfRangeException past the end of
            // DateTime's range.
            return date.AddDays(1);
        }

        /// <summary>
        /// returns a DateTime, last day
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime Yesterday(this DateTime date)
        {
            return date.AddDays(-1);
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/ms951229.aspx
        /// </summary>
        public static string ToRSSFormat(this DateTime date)
        {
            // The "r" pattern formats the value as it stands and always labels it GMT, so pass a
            // UTC value.
            return date.ToString("r");
        }
    }
}
