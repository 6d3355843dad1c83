/*
 * Parses enum names read from XML task definitions, ignoring case; blank or unknown text gives the
 * default value.
 */
using System;

namespace SELDANOR.Common
{
    public static class EnumUtil
    {
        public static T ParseEnum<T>(string value, T defaultValue) where T : struct
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }
            return Enum.TryParse(value.Trim(), true, out T result) ? result : defaultValue;
        }
    }
}
