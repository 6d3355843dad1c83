/*
 * Converts loosely typed values, such as database column values that may be null or DBNull, into
 * typed values. Most To... methods follow one pattern: null or DBNull gives the caller's fallback,
 * a value already of the target type is returned as it is, and anything else is parsed from its
 * ToString() text. A failed parse gives the fallback too. Several methods are extension methods on
 * object. There are also helpers for decimals, colours, raw UTF-16 bytes and MD5-derived Guids.
 */
namespace SELDANOR.Common
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;
    using Extensions;

    public static class DataConverter
    {
        public static string DecimalToString(decimal? number)
        {
            // null gives "0" and whole values drop decimals, so 12.00m gives "12"; others use two
            // places, so 12.5m gives "12.50". Math.Round(12.5m) is 12, which differs from 12.5.
            return !number.HasValue ? "0" : Math.Round(number.Value) == number.Value ? number.Value.ToString("f0") : number.Value.ToString("f2");
        }

        public static DateTime? StringToDateTime(string date)
        {
            DateTime? time = null;
            if (!string.IsNullOrEmpty(date))
            {
                // Unlike ToDateTime, this throws on unparseable text, whitespace included; only
                // null or "" give null.
                time = DateTime.Parse(date);
            }
            return time;
        }

        public static bool ToBoolean(this object data, bool nullValue = false)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is bool)
            {
                return (bool)data;
            }
            // "1" is taken as true before the TryParse, which reads "true" or "False" in any case;
            // "0" fails that parse and falls back to nullValue.
            if (data.ToString() == "1")
            {
                return true;
            }
            bool result;
            if (bool.TryParse(data.ToString(), out result))
            {
                return result;
            }
            return nullValue;
        }

        public static byte[] ToByteArray(object data)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return null;
            }
            // The cast throws InvalidCastException when data is anything other than a byte array.
            return (byte[])data;
        }

        public static char ToChar(object data, char nullValue)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is char)
            {
                return (char)data;
            }
            // char.TryParse succeeds only for one-character text, so 5 gives '5' but "ab" gives
            // nullValue.
            if (!char.TryParse(data.ToString(), out char result))
            {
                result = nullValue;
            }
            return result;
        }

        public static string ToColor(string color)
        {
            if (string.IsNullOrEmpty(color))
                return "#000000";

            // A leading '#' is removed, and eight-digit values lose their first two characters, so
            // "#FF112233" gives "#112233". Shorter text is kept, so "abc" gives "#abc".
            if (color[0] == '#')
                color = color.Substring(1);

            if (color.Length == 8)
                color = color.Substring(2);

            return "#" + color;
        }

        public static DateTime ToDateTime(object data, DateTime nullValue, IFormatProvider formatProvider = null)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is DateTime)
            {
                return (DateTime)data;
            }
            DateTime result;
            // With a provider the text is parsed with DateTimeStyles.None under that provider's
            // format; without one, the current culture is used.
            if (formatProvider != null)
            {
                if (DateTime.TryParse(data.ToString(), formatProvider, DateTimeStyles.None, out result))
                {
                    return result;
                }
                return nullValue;
            }
            if (DateTime.TryParse(data.ToString(), out result))
            {
                return result;
            }
            return nullValue;
        }

        public static decimal ToDecimal(object data, decimal nullValue = 0)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is decimal)
            {
                return (decimal)data;
            }
            decimal num;
            // Parsing uses the current culture, so "1,5" may read differently on different
            // machines.
            if (decimal.TryParse(data.ToString(), out num))
            {
                return num;
            }
            return nullValue;
        }

        public static double ToDouble(object data, double nullValue = 0)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is double)
            {
                return (double)data;
            }
            double result;
            if (double.TryParse(data.ToString(), out result))
            {
                return result;
            }
            return nullValue;
        }

        public static T ToEnum<T>(object value)
        {
            // null or DBNull becomes "", which Enum.Parse rejects with an exception; numeric text
            // such as "2" is accepted.
            return (T)Enum.Parse(typeof(T), ToString(value, ""));
        }

        /// <summary>
        /// The fallback is an int, widened to float on return. NumberStyles.Any accepts currency
        /// symbols, thousands separators and exponents, and a null culture means the current one.
        /// </summary>
        public static float ToFloat(this object data, int nullValue = 0, CultureInfo culture = null)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is float)
            {
                return (float)data;
            }
            if (float.TryParse(data.ToString(), NumberStyles.Any, culture, out float result))
            {
                return result;
            }
            return nullValue;
        }

        public static Guid ToGuid(this object data, Guid nullValue)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is Guid)
            {
                return (Guid)data;
            }
            // The Guid constructor throws on badly formed text; the catch turns that into
            // nullValue.
            try
            {
                return new Guid(data.ToString());
            }
            catch
            {
                return nullValue;
            }
        }

        public static Guid ToGuid(this object data)
        {
            // Guid.Empty is the fallback, so a failed conversion cannot be told apart from an
            // empty Guid.
            return ToGuid(data, Guid.Empty);
        }

        public static int ToInt32(this object data, int nullValue = 0)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is int)
            {
                return (int)data;
            }
            if (int.TryParse(data.ToString(), out int result))
            {
                return result;
            }
            return nullValue;
        }

        public static long ToLong(object data, long nullValue = 0)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            if (data is long)
            {
                return (long)data;
            }
            if (long.TryParse(data.ToString(), out long result))
            {
                return result;
            }
            return nullValue;
        }

        public static bool? ToNullableBoolean(object data)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return null;
            }
            if ((data is bool) || (data is bool?))
            {
                return (bool?)data;
            }
            if (bool.TryParse(data.ToString(), out bool result))
            {
                return result;
            }
            return null;
        }

        public static DateTime? ToNullableDateTime(object data, IFormatProvider formatProvider = null)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return null;
            }
            if ((data is DateTime) || (data is DateTime?))
            {
                return (DateTime?)data;
            }
            DateTime result;
            if (formatProvider != null)
            {
                if (DateTime.TryParse(data.ToString(), formatProvider, DateTimeStyles.None, out result))
                {
                    return result;
                }
                return null;
            }
            if (DateTime.TryParse(data.ToString(), out result))
            {
                return result;
            }
            return null;
        }

        public static decimal? ToNullableDecimal(object data)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return null;
            }
            if ((data is decimal) || (data is decimal?))
            {
                return (decimal?)data;
            }
            if (decimal.TryParse(data.ToString(), out decimal result))
            {
                return result;
            }
            return null;
        }

        public static Guid? ToNullableGuid(this object data)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return null;
            }
            if ((data is Guid) || (data is Guid?))
            {
                return (Guid?)data;
            }
            try
            {
                // Badly formed text throws inside the constructor and is caught to give null.
                return new Guid?(new Guid(data.ToString()));
            }
            catch
            {
                return null;
            }
        }

        public static int? ToNullableInt32(object data)
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return null;
            }
            if ((data is int) || (data is int?))
            {
                return (int?)data;
            }
            if (int.TryParse(data.ToString(), out int result))
            {
                return result;
            }
            return null;
        }

        public static string ToString(this object data, string nullValue = "")
        {
            if ((data == null) || (data == (object)DBNull.Value))
            {
                return nullValue;
            }
            // Text that converts to "" also gives nullValue, not an empty string.
            string str = data.ToString();
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
            return nullValue;
        }

        public static byte[] GetBytes(string str)
        {
            if (str.IsNullOrWhiteSpace())
                return null;

            // Copies the raw UTF-16 code units, two bytes per char in machine byte order, so "AB"
            // gives 4 bytes. Blank or whitespace-only text gives null, so a round trip of "  "
            // comes back as null.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes)
        {
            if (bytes == null)
                return null;

            // Reverses GetBytes and expects an even byte count, two bytes per char.
            char[] chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        public static Guid StringToGuid(string value)
        {
            // The MD5 digest is always 16 bytes, as the Guid constructor needs, so equal strings
            // map to equal Guids. The bytes come from Encoding.Default, so the result depends on
            // that encoding, and null text throws inside GetBytes.
            var hash = MD5.Create().ComputeHash(System.Text.Encoding.Default.GetBytes(value));

            return new Guid(hash);
        }
    }
}
