/*
 * Formats one value for output by SQL type name. Numeric types get a number format, date types get
 * a date format, and any other type comes back unchanged. Column settings override request
 * settings one field at a time.
 */
using SELDANOR.Tasks.Entities;
using System;
using System.Globalization;

namespace SELDANOR.Tasks.Export
{
    public class ValuePostProcessor
    {
        public static string ProcessValue(string dataType, FormatSettings requestSettings, string value, ColumnSettings columnSettings = null)
        {
            // Null, empty or whitespace values are returned as given.
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
            // A new culture is built on each call, so its number format can be changed without
            // affecting any shared settings.
            CultureInfo cultureInfo = new CultureInfo(Constants.DefaultCulture.Name);
            switch (dataType.ToLower())
            {
                case "int":
                case "decimal":
                case "real":
                case "float":
                case "money":
                case "smallmoney":
                case "numeric":
                    // With no request settings, the group separator is empty and the decimal
                    // separator is ","; when settings exist, their null fields leave the culture's
                    // own defaults in place.
                    string groupSeparator = requestSettings != null ? requestSettings.GroupSeparator : string.Empty;
                    string decimalSeparator = requestSettings != null ? requestSettings.DecimalSeparator : ",";
                    int? decimalsNumber = requestSettings?.DecimalsNumber;

                    if (columnSettings != null)
                    {
                        if (!string.IsNullOrWhiteSpace(columnSettings.GroupSeparator))
                        {
                            groupSeparator = columnSettings.GroupSeparator;
                        }
                        if (!string.IsNullOrWhiteSpace(columnSettings.DecimalSeparator))
                        {
                            decimalSeparator = columnSettings.DecimalSeparator;
                        }
                        if (columnSettings.DecimalsNumber.HasValue && columnSettings.DecimalsNumber.HasValue)
                        {
                            decimalsNumber = columnSettings.DecimalsNumber;
                        }
                    }

                    if (groupSeparator != null)
                    {
                        cultureInfo.NumberFormat.NumberGroupSeparator = groupSeparator;
                    }
                    if (decimalSeparator != null)
                    {
                        cultureInfo.NumberFormat.NumberDecimalSeparator = decimalSeparator;
                    }
                    if (decimalsNumber.HasValue && decimalsNumber.HasValue)
                    {
                        cultureInfo.NumberFormat.NumberDecimalDigits = decimalsNumber.Value;
                    }
                    decimal d;
                    // Parsing uses the current culture, and text that doesn't parse is returned
                    // unchanged. "N" always groups digits and pads decimals, so an int "5" with 2
                    // digits and a "," separator becomes "5,00".
                    if (decimal.TryParse(value, out d))
                    {
                        value = d.ToString("N", cultureInfo);
                    }
                    break;
                case "date":
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                    string dateFormat = requestSettings != null ? requestSettings.DateFormat : null;
                    if (columnSettings != null && !string.IsNullOrWhiteSpace(columnSettings.DateFormat))
                    {
                        dateFormat = columnSettings.DateFormat;
                    }
                    // Convert.ToDateTime parses with the current culture and throws
                    // FormatException on text it can't parse. Without a date format, the default
                    // ToString is used.
                    value = !string.IsNullOrWhiteSpace(dateFormat) ? Convert.ToDateTime(value).ToString(dateFormat) : Convert.ToDateTime(value).ToString();
                    break;
            }

            return value;
        }
    }
}
