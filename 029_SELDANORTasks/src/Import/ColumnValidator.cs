/*
 * Checks one text value against a column's configured rules and reports the outcome as a message
 * rather than an exception. Validate puts the column default in place of an empty value and
 * enforces requiredness. It then switches on column.Type to parse the value and apply the rules
 * for that type: allowed values, minimum and maximum, maximum length, precision and scale, and the
 * IsCNP check. Every failure inside the try, including a null column, is raised as
 * HandledException and turned into one returned string. A null return means the value passed, and
 * ToBoolean serves the Boolean case.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Common.Extensions;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Properties;
using System;
using System.Data;
using System.Linq;
using System.Resources;

namespace SELDANOR.Tasks.Import
{
    public static class ColumnValidator
    {
        /// <summary>
        /// parsedValue is set to the input first, so an error or the early null return leaves the
        /// caller with the original text. Only after every check passes does it receive the
        /// processed value, such as the default used for an empty input or converted date text.
        /// Types the switch does not list, for example Int64, pass with no check.
        /// </summary>
        public static string Validate(Column column, string value, out string parsedValue)
        {
            parsedValue = value;
            
            try
            {
                if (column == null)
                {
                    throw new SELDANOR.Common.HandledException(Strings.NotNullableColumn);
                }

                // The default applies to both null and empty input. The required check below fires
                // only when the default is empty as well.
                if (string.IsNullOrEmpty(value))
                {
                    value = column.DefaultValue;
                }

                if (string.IsNullOrEmpty(value))
                {
                    if (column.IsRequired)
                    {
                        throw new SELDANOR.Common.HandledException(Strings.MandatoryValue);
                    }
                    return null;
                }
                
                switch (column.Type)
                {
                    case DbType.Int32:
                        int resultInt = 0;
                        // int.TryParse uses the current culture and accepts only whole numbers, so
                        // "12.5" is rejected here.
                        if (!int.TryParse(value, out resultInt))
                        {
                            throw new SELDANOR.Common.HandledException(Strings.NotIntValue + value);
                        }
                        // Allowed values are compared with the parsed integer's text, so "007" or
                        // "+7" matches an entry "7". An entry written as "07" can never match.
                        if (column.AllowedValues != null && column.AllowedValues.Count > 0 && !column.AllowedValues.Any(el => el == resultInt.ToString()))
                        {
                            throw new SELDANOR.Common.HandledException(Strings.NotAllowedValue);
                        }
                        if (column.Minimum != null)
                        {
                            if (resultInt < column.Minimum.Value)
                            {
                                throw new SELDANOR.Common.HandledException(Strings.ValueLowerThanMin + column.Minimum.Value.ToString());
                            }
                        }
                        if (column.Maximum != null)
                        {
                            if (resultInt > column.Maximum.Value)
                            {
                                throw new SELDANOR.Common.HandledException(Strings.ValueHigherThanMax + column.Maximum.Value.ToString());
                            }
                        }
                        break;
                    case DbType.String:
                        // Length counts UTF-16 characters and the limit is inclusive: with
                        // MaxLength 5, "abcde" passes and "abcdef" fails. The allowed-value
                        // comparison for strings is exact and case-sensitive.
                        if (column.MaxLength != null)
                        {
                            if (value.Length > column.MaxLength)
                            {
                                throw new SELDANOR.Common.HandledException(Strings.ValueCannotBeLongerThanMax + column.MaxLength.Value.ToString());
                            }
                        }
                        if (column.AllowedValues != null && column.AllowedValues.Count > 0 && !column.AllowedValues.Any(el => el == value))
                        {
                            throw new SELDANOR.Common.HandledException(Strings.NotAllowedValue);
                        }
                        break;
                    case DbType.Decimal:
                        decimal resultDecimal = 0;
                        if (!decimal.TryParse(value, out resultDecimal))
                        {
                            throw new SELDANOR.Common.HandledException(Strings.NotDecimalValue);
                        }
                        // Precision counts integer digits plus decimal places, and an integer part
                        // of zero contributes no digits. The scale is read from
                        // decimal.GetBits()[3], which keeps it in bits 16–23, and those bits are
                        // byte 2 of BitConverter's little-endian output. For example, "-123.450"
                        // gives 3 integer digits and scale 3, because decimal keeps the trailing
                        // zero. That total of 6 fails a Precision of 5, and the scale of 3 fails a
                        // Scale of 2.
                        decimal integerPart = Math.Truncate(Math.Abs(resultDecimal));
                        int precission = integerPart == 0 ? 0 : integerPart.ToString().Length;
                        byte scale = BitConverter.GetBytes(decimal.GetBits(resultDecimal)[3])[2];
                        if (column.Precision != null)
                        {
                            if (column.Precision < precission + scale)
                            {
                                throw new SELDANOR.Common.HandledException(Strings.ValueHasHigherPrecision + column.Precision.Value.ToString());
                            }
                        }
                        if (column.Scale != null)
                        {
                            if (column.Scale < scale)
                            {
                                throw new SELDANOR.Common.HandledException(Strings.ValueHasLargerScale + column.Scale.Value.ToString());
                            }
                        }
                        // resultDecimal.ToString() keeps the parsed scale and uses the current
                        // culture. So "1.50" matches only an allowed entry "1.50", not "1.5".
                        if (column.AllowedValues != null && column.AllowedValues.Count > 0 && !column.AllowedValues.Any(el => el == resultDecimal.ToString()))
                        {
                            throw new SELDANOR.Common.HandledException(Strings.NotAllowedValue);
                        }
                        if (column.Minimum != null)
                        {
                            if (resultDecimal < column.Minimum.Value)
                            {
                                throw new SELDANOR.Common.HandledException(Strings.ValueLowerThanMin + column.Minimum.Value.ToString());
                            }
                        }
                        if (column.Maximum != null)
                        {
                            if (resultDecimal > column.Maximum.Value)
                            {
                                throw new SELDANOR.Common.HandledException(Strings.ValueHigherThanMax + column.Maximum.Value.ToString());
                            }
                        }
                        // The IsCNP check runs only for Decimal-typed columns whose ValidateCNP
                        // flag is set, and it is applied to the original text.
                        if (column.ValidateCNP && !string.IsNullOrWhiteSpace(value) && !value.IsCNP())
                        {
                            throw new SELDANOR.Common.HandledException(Strings.InvalidCNP);
                        }
                        break;
                    case DbType.DateTime:
                        double d;
                        // Text that parses as a number is treated as an OLE Automation date, such
                        // as a spreadsheet serial like 45000. It is rewritten as date text in the
                        // current culture, and that converted text is what parsedValue returns.
                        if (double.TryParse(value, out d))
                        {
                            value = DateTime.FromOADate(d).ToString();
                        }
                        DateTime resultDateTime;
                        if (!DateTime.TryParse(value, out resultDateTime))
                        {
                            throw new SELDANOR.Common.HandledException(Strings.ValueNotDateTime + value);
                        }
                        break;
                    case DbType.Time:
                        TimeSpan resultTimeSpan;
                        DateTime dateTime;
                        // The TryParse result is ignored on purpose. On failure dateTime stays at
                        // DateTime.MinValue, and that selects parsing the raw text as a TimeSpan
                        // instead. For "14:30", which parses as a DateTime, the time of day
                        // "14:30:00" is checked. value is not reassigned, so parsedValue keeps the
                        // original text.
                        DateTime.TryParse(value, out dateTime);
                        if (!TimeSpan.TryParse(DateTime.MinValue != dateTime ? dateTime.TimeOfDay.ToString() : value, out resultTimeSpan))
                        {
                            throw new SELDANOR.Common.HandledException(Strings.ValueNotTime + value);
                        }
                        break;
                    case DbType.Boolean:
                        bool? resultBool = ToBoolean(value);
                        if (resultBool == null)
                        {
                            throw new SELDANOR.Common.HandledException(Strings.ValueNotBoolean);
                        }
                        break;
                    case DbType.Guid:
                        // The Guid constructor throws on bad input, and that error is swapped for
                        // the ValueNotGuid message. The parsed Guid itself is discarded.
                        try
                        {
                            Guid g = new Guid(value);
                        }
                        catch
                        {
                            throw new SELDANOR.Common.HandledException(Strings.ValueNotGuid);
                        }
                        break;
                    default:
                        break;
                }
                parsedValue = value;
            }
            catch (Exception ex)
            {
                // The message takes the form "<Column>: Amount (Total) . <Error>: <messages>",
                // with text from the Strings resources. With a null column the name and alias come
                // out empty.
                string error = ex.GetAllMessages();
                error = Strings.Column + ": " + column?.Name + " (" + column?.Alias + ") . " + Strings.Error + ": " + error;
                return error;
            }
            return null;
        }

        /// <summary>
        /// Accepts a bool, "1", "0", or anything bool.TryParse accepts, which covers "true" and
        /// "False" in any letter case. Other text, such as "yes", gives null, which Validate
        /// reports as ValueNotBoolean.
        /// </summary>
        private static bool? ToBoolean(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            if (value.ToString() == "1")
            {
                return true;
            }
            if (value.ToString() == "0")
            {
                return false;
            }
            bool result;
            if (bool.TryParse(value.ToString(), out result))
            {
                return result;
            }
            return null;
        }
    }
}
