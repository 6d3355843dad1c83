/*
 * Turns one result row, from a SqlDataReader or a DataRow, into a map from column name to string.
 * Single quotes are escaped, bit values lowercased and empty numeric values replaced by "0", and
 * each value is optionally formatted through ValuePostProcessor. When aggregation is requested,
 * each non-empty numeric value also updates running SUM, MIN, MAX, COUNT and AVG totals per column
 * in AggregateValues, so one instance accumulates across every row it processes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SELDANOR.Tasks.Export
{
    public class DataProcessor
    {
        public Dictionary<string, double> AggregateValues
        {
            get { return aggregateValues; }
        }

        private Dictionary<string, double> aggregateValues = new Dictionary<string, double>();

        /// <summary>
        /// Matched with an exact, case-sensitive comparison against the reader's SQL type name, or
        /// against the name GetSqlTypeName gives for a DataRow column.
        /// </summary>
        public static readonly string[] NumericTypes = new[] { "decimal", "int", "float", "numeric", "bigint", "real", "shortint", "smallint", "tinyint", "money", "smallmoney" };

        /// <summary>
        /// For example, typeof(int) gives "int", while typeof(string) falls through to Type.Name
        /// and gives "String", which is not numeric.
        /// </summary>
        private static string GetSqlTypeName(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return "bit";
                case TypeCode.Byte: return "tinyint";
                case TypeCode.Int16: return "smallint";
                case TypeCode.Int32: return "int";
                case TypeCode.Int64: return "bigint";
                case TypeCode.Single: return "real";
                case TypeCode.Double: return "float";
                case TypeCode.Decimal: return "decimal";
                default: return type.Name;
            }
        }

        /// <summary>
        /// DBNull.ToString gives "", so a NULL in a numeric column is never aggregated and is
        /// written as "0". Two columns with the same name make result.Add throw.
        /// </summary>
        public Dictionary<string, string> ProcessData(SqlDataReader reader, bool processValue = false, bool shouldAggregate = false, FormatSettings formatSettings = null)
        {
            var result = new Dictionary<string, string>();

            for (var i = 0; i < reader.FieldCount; i++)
            {
                var columnType = reader.GetDataTypeName(i);
                var columnName = reader.GetName(i);
                var value = reader.GetValue(i) != null ? reader.GetValue(i).ToString() : null;

                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Escaping happens before aggregation, so SetAggregateValues receives
                    // already-escaped text.
                    value = value.Replace("'", @"\'");

                    if (columnType.Equals("bit"))
                    {
                        value = value.ToLower();
                    }
                }

                // Aggregation sees the value before the "0" substitution, so blank values add
                // nothing to COUNT or AVG.
                if (Array.IndexOf(NumericTypes, columnType) > -1)
                {
                    if (shouldAggregate)
                    {
                        SetAggregateValues(value, columnName);
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        value = "0";
                    }
                }

                if (processValue)
                {
                    value = ValuePostProcessor.ProcessValue(columnType, formatSettings, value, null);
                }

                result.Add(columnName, value);
            }

            return result;
        }

        /// <summary>
        /// Follows the same rules as the reader overload. The SQL name from GetSqlTypeName drives
        /// the numeric and bit checks, while ValuePostProcessor receives the CLR name, such as
        /// "Decimal"; a Boolean "True" ends up as "true".
        /// </summary>
        public Dictionary<string, string> ProcessData(DataRow dataRow, bool processValue = false, bool shouldAggregate = false, FormatSettings formatSettings = null)
        {
            var result = new Dictionary<string, string>();
            foreach (DataColumn column in dataRow.Table.Columns)
            {
                var columnType = column.DataType.Name;
                var sqlType = GetSqlTypeName(column.DataType);
                var columnName = column.ColumnName;
                var value = dataRow[column] != null ? dataRow[column].ToString() : null;

                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = value.Replace("'", @"\'");

                    if (sqlType.Equals("bit"))
                    {
                        value = value.ToLower();
                    }
                }

                if (Array.IndexOf(NumericTypes, sqlType) > -1)
                {
                    if (shouldAggregate)
                    {
                        SetAggregateValues(value, columnName);
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        value = "0";
                    }
                }

                if (processValue)
                {
                    value = ValuePostProcessor.ProcessValue(columnType, formatSettings, value, null);
                }

                result.Add(columnName, value);
            }

            return result;
        }

        public void SetAggregateValues(string value, string columnName)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(columnName))
            {
                return;
            }

            // All columns share one dictionary, told apart by keys such as "SUM(Qty)".
            var sumKey = "SUM(" + columnName + ")";
            var minKey = "MIN(" + columnName + ")";
            var maxKey = "MAX(" + columnName + ")";
            var avgKey = "AVG(" + columnName + ")";
            var cntKey = "COUNT(" + columnName + ")";

            if (!aggregateValues.ContainsKey(sumKey))
            {
                aggregateValues.Add(sumKey, Convert.ToDouble(value));
            }
            else
            {
                aggregateValues[sumKey] = aggregateValues[sumKey] + Convert.ToDouble(value);
            }

            if (!aggregateValues.ContainsKey(minKey))
            {
                aggregateValues.Add(minKey, Convert.ToDouble(value));
            }
            else
            {
                aggregateValues[minKey] = aggregateValues[minKey] <= Convert.ToDouble(value) ? aggregateValues[minKey] : Convert.ToDouble(value);
            }

            if (!aggregateValues.ContainsKey(maxKey))
            {
                aggregateValues.Add(maxKey, Convert.ToDouble(value));
            }
            else
            {
                aggregateValues[maxKey] = aggregateValues[maxKey] >= Convert.ToDouble(value) ? aggregateValues[maxKey] : Convert.ToDouble(value);
            }

            if (!aggregateValues.ContainsKey(cntKey))
            {
                aggregateValues.Add(cntKey, Convert.ToDouble(1));
            }
            else
            {
                aggregateValues[cntKey] = aggregateValues[cntKey] + 1;
            }

            if (!aggregateValues.ContainsKey(avgKey))
            {
                aggregateValues.Add(avgKey, Convert.ToDouble(value));
            }
            else
            {
                // COUNT is updated before AVG, so the division already includes the current value.
                aggregateValues[avgKey] = aggregateValues[sumKey] / aggregateValues[cntKey];
            }
        }
    }
}
