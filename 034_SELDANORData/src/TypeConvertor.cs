/*
 * Maps SQL Server type names and CLR types to ADO.NET type enumerations.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SELDANOR.Data
{
    public static class TypeConvertor
    {
        static readonly Dictionary<string, SqlDbType> sqlNames = new Dictionary<string, SqlDbType>(StringComparer.OrdinalIgnoreCase)
        {
            { "numeric", SqlDbType.Decimal }, { "rowversion", SqlDbType.Timestamp }, { "sql_variant", SqlDbType.Variant },
            { "table type", SqlDbType.Structured }, { "hierarchyid", SqlDbType.Udt }, { "geography", SqlDbType.Udt }, { "geometry", SqlDbType.Udt },
        };

        static readonly Dictionary<Type, DbType> clrTypes = new Dictionary<Type, DbType>
        {
            { typeof(string), DbType.String }, { typeof(char), DbType.StringFixedLength }, { typeof(bool), DbType.Boolean },
            { typeof(byte), DbType.Byte }, { typeof(sbyte), DbType.SByte }, { typeof(short), DbType.Int16 }, { typeof(ushort), DbType.UInt16 },
            { typeof(int), DbType.Int32 }, { typeof(uint), DbType.UInt32 }, { typeof(long), DbType.Int64 }, { typeof(ulong), DbType.UInt64 },
            { typeof(float), DbType.Single }, { typeof(double), DbType.Double }, { typeof(decimal), DbType.Decimal },
            { typeof(DateTime), DbType.DateTime }, { typeof(DateTimeOffset), DbType.DateTimeOffset }, { typeof(TimeSpan), DbType.Time },
            { typeof(Guid), DbType.Guid }, { typeof(byte[]), DbType.Binary },
        };

        /// <summary>
        /// The SqlDbType of a SQL Server type name as INFORMATION_SCHEMA gives it ("int", "nvarchar",
        /// "numeric", ...); Variant when the name is unknown.
        /// </summary>
        public static SqlDbType Parse(string typeName)
        {
            SqlDbType type;
            if (string.IsNullOrWhiteSpace(typeName))
                return SqlDbType.Variant;
            if (sqlNames.TryGetValue(typeName.Trim(), out type) || Enum.TryParse(typeName.Trim(), true, out type))
                return type;
            return SqlDbType.Variant;
        }

        /// <summary>
        /// The DbType of a CLR type (nullable types as their underlying type); Object when unknown.
        /// </summary>
        public static DbType ToDbType(Type type)
        {
            DbType dbType;
            type = Nullable.GetUnderlyingType(type) ?? type;
            return clrTypes.TryGetValue(type, out dbType) ? dbType : DbType.Object;
        }
    }
}
