/*
 * String helpers used across the suite: null/blank checks, formatting, XML escaping, the Romanian
 * personal numeric code (CNP) check, loose conversions (handing on to DataConverter), "a=b;c=d"
 * to dictionary and replacement of [Key] placeholders in expressions and templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;

namespace SELDANOR.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string FormatWith(this string format, params object[] args)
        {
            // Without arguments the text is returned as is, so messages holding braces do not throw.
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        public static string EscapeXML(this string value)
        {
            return SecurityElement.Escape(value);
        }

        /// <summary>
        /// Romanian CNP: 13 digits, S YY MM DD JJ NNN C, the last one a check digit computed with
        /// the key 279146358279 (sum mod 11, 10 becomes 1).
        /// </summary>
        public static bool IsCNP(this string value)
        {
            if (value == null || value.Length != 13 || !value.All(char.IsDigit) || value[0] == '0')
            {
                return false;
            }
            int month = int.Parse(value.Substring(3, 2)), day = int.Parse(value.Substring(5, 2));
            if (month < 1 || month > 12 || day < 1 || day > 31)
            {
                return false;
            }
            const string key = "279146358279";
            int sum = 0;
            for (int i = 0; i < 12; i++)
            {
                sum += (value[i] - '0') * (key[i] - '0');
            }
            int check = sum % 11 == 10 ? 1 : sum % 11;
            return check == value[12] - '0';
        }

        public static bool ToBoolean(this string value, bool nullValue = false)
        {
            return DataConverter.ToBoolean(value, nullValue);
        }

        public static int ToInt32(this string value, int nullValue = 0)
        {
            return DataConverter.ToInt32(value, nullValue);
        }

        public static int? ToNullableInt32(this string value)
        {
            return DataConverter.ToNullableInt32(value);
        }

        public static char ToChar(this string value, char nullValue)
        {
            return DataConverter.ToChar(value, nullValue);
        }

        public static string ToString(this string value, string nullValue)
        {
            return DataConverter.ToString(value, nullValue);
        }

        /// <summary>
        /// "a=b;c=d" (pairs separated by ';', ',' or new lines) into a dictionary; a pair without
        /// '=' maps the key to an empty string.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this string value)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in value.Split(new[] { ';', ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = pair.IndexOf('=');
                string key = (index < 0 ? pair : pair.Substring(0, index)).Trim();
                if (key.Length > 0)
                {
                    result[key] = index < 0 ? string.Empty : pair.Substring(index + 1).Trim();
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces each [Key] with its value from <paramref name="values"/>, or else from
        /// <paramref name="resolver"/>; placeholders neither knows are left in place.
        /// </summary>
        public static string SolveExpression(this string expression, Dictionary<string, string> values, bool ignoreCase = false, Func<string, string> resolver = null)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return expression;
            }
            var comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            var lookup = values == null ? null : new Dictionary<string, string>(values, comparer);
            return Regex.Replace(expression, @"\[([^\[\]]+)\]", match =>
            {
                string key = match.Groups[1].Value;
                if (lookup != null && lookup.TryGetValue(key, out string found))
                {
                    return found;
                }
                return resolver != null ? resolver(key) : match.Value;
            });
        }
    }
}
