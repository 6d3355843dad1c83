/*
 * Reads stored procedure parameter names and types from SQL Server through OLE DB, or from Oracle
 * through the managed Oracle client. The side is chosen from the Provider keyword of an OLE DB
 * style connection string. GetProvider classifies the string, and CreateConnection builds the
 * matching DbConnection. GetStoredProcedureParameters opens that connection, queries the catalog
 * view for the procedure name and maps each row's type to SqlDbType. AddProviderToConnectionString
 * produces strings in the form these methods expect.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Logger;
using SELDANOR.Tasks.Entities;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using System;

namespace SELDANOR.Tasks
{
    public class DatabaseReader
    {
        /// <summary>
        /// Returns null for blank input, a query that is not a stored procedure, or a procedure
        /// with no catalog rows. Otherwise it maps each parameter name to its type, without the @
        /// on SQL Server.
        /// </summary>
        public static Dictionary<string, SqlDbType> GetStoredProcedureParameters(string connectionString, Query query)
        {
            if (string.IsNullOrWhiteSpace(connectionString) || query == null || string.IsNullOrWhiteSpace(query.Content))
            {
                return null;
            }

            Log.InfoSerialized("query: {0}", query);

            Dictionary<string, SqlDbType> parameters = null;
            Log.Info("GetStoredProcedureParameters: creating connection");
            // The connection is opened before the query type is checked, and the using blocks
            // close it again on the early return.
            using (var connection = CreateConnection(connectionString))
            {
                Log.Info("GetStoredProcedureParameters: connection created");
                connection.Open();
                Log.Info("GetStoredProcedureParameters: connection opened");

                using (DbCommand command = connection.CreateCommand())
                {

                //get provider
                Entities.Providers provider = GetProvider(connectionString);
                // The input was checked as non-blank above, so provider here is Microsoft or
                // Oracle, never None.
                Log.Info("provider identified: " + provider.ToString());
                if (query.Type == CommandType.StoredProcedure)
                {
                    //parameters
                    string name = string.Empty;
                    if (provider == Entities.Providers.Microsoft)
                    {
                        #region get MSSQL parameters
                        // Brackets are removed and the last dot-separated part is kept, so
                        // [dbo].[ImportPerson] becomes ImportPerson and the schema plays no part
                        // in the lookup.
                        name = query.Content.Replace("[", string.Empty).Replace("]", string.Empty).Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                        // OLE DB uses positional ? placeholders, so the single parameter is bound
                        // by position without a name.
                        command.CommandText = "select * from information_schema.parameters where specific_name = ?";
                        var nameParameter = command.CreateParameter();
                        nameParameter.Value = (object)name ?? DBNull.Value;
                        command.Parameters.Add(nameParameter);
                        #endregion
                    }
                    else if (provider == Entities.Providers.Oracle)
                    {
                        #region get Oracle parameters

                        // Oracle stores unquoted names in upper case, so the name is upper-cased;
                        // dbo.importperson becomes IMPORTPERSON.
                        name = query.Content.Replace("[", string.Empty).Replace("]", string.Empty).Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault()?.ToUpper();
                        
                        command.CommandText = "SELECT * FROM SYS.ALL_ARGUMENTS where OBJECT_NAME = :name";
                        var nameParameter = command.CreateParameter();
                        nameParameter.ParameterName = "name";
                        nameParameter.Value = (object)name ?? DBNull.Value;
                        command.Parameters.Add(nameParameter);
                        #endregion
                    }
                    Log.Info("GetStoredProcedureParameters command: "+command.CommandText);
                }
                else
                {
                    return null;
                }

                Log.Info("Starting reading parameters");
                //reader it
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string parameterName = null;
                        if (provider == Entities.Providers.Microsoft)
                        {
                            // SQL Server parameter names start with @, which Substring(1) removes.
                            parameterName = DataConverter.ToString(reader["PARAMETER_NAME"], "").Substring(1);
                        }
                        else if (provider == Entities.Providers.Oracle)
                        {
                            parameterName = DataConverter.ToString(reader["ARGUMENT_NAME"], "");
                        }
                        string parameterTypeName = DataConverter.ToString(reader["DATA_TYPE"], "");
                        // SQL Server type names go through TypeConvertor.Parse, and Oracle names
                        // through ParseOracleTypeName below.
                        SqlDbType type = (provider == Entities.Providers.Microsoft) ? TypeConvertor.Parse(parameterTypeName) : ParseOracleTypeName(parameterTypeName);

                        // The dictionary is created on the first row, so the result stays null
                        // when the catalog returns nothing.
                        if (parameters == null)
                        {
                            parameters = new Dictionary<string, SqlDbType>();
                        }
                        // A repeated name takes the type from the last row read.
                        if (parameters.ContainsKey(parameterName))
                        {
                            parameters[parameterName] = type;
                        }
                        else
                        {
                            parameters.Add(parameterName, type);
                        }
                    }
                }
                Log.Info("Ended reading parameters");
                }
            }
            return parameters;
        }

        /// <summary>
        /// Returns None for a blank string. Otherwise it reads the Provider keyword and treats
        /// anything other than the Oracle provider, including a missing one, as Microsoft. A
        /// malformed string makes the builder throw.
        /// </summary>
        public static Entities.Providers GetProvider(string connectionString)
        {
            if(string.IsNullOrWhiteSpace(connectionString))
            {
                return Entities.Providers.None;
            }
            OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder(connectionString);

            switch (builder.Provider)
            {
                case Constants.Providers.ORACLE:
                    {
                        return Entities.Providers.Oracle;
                    }
                case Constants.Providers.MICROSOFT:
                    {
                        return Entities.Providers.Microsoft;
                    }
                default:
                    {
                        return Entities.Providers.Microsoft;
                    }
            }
        }

        /// <summary>
        /// Returns an unopened connection, which the caller must dispose.
        /// </summary>
        public static DbConnection CreateConnection(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new System.ArgumentNullException("connectionString");
            }
            OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder(connectionString);
            Entities.Providers provider = GetProvider(connectionString);
            if (provider == Entities.Providers.Oracle)
            {
                if(!string.IsNullOrWhiteSpace(builder.Provider))
                {
                    // OracleConnection receives the string rebuilt without the Provider keyword,
                    // which belongs to OLE DB syntax.
                    builder.Remove("Provider");
                }
                return new OracleConnection(builder.ToString());
            }
            else if (provider == Entities.Providers.Microsoft)
            {
                // SQLOLEDB is added only when no provider is given; an explicit provider leaves
                // the original string unchanged.
                if (string.IsNullOrWhiteSpace(builder.Provider))
                {
                    builder.Provider = Constants.Providers.MICROSOFT;
                    connectionString = builder.ToString();
                }
            }

            return new OleDbConnection(connectionString);
        }

        public static string AddProviderToConnectionString(ConnectionData connectionData, string provider)
        {
            // Example: provider SQLOLEDB gives provider=SQLOLEDB; followed by the generated
            // string. A null provider gives provider=; which GetProvider treats as Microsoft.
            return string.Format("provider={0};{1}", provider, connectionData.GenerateConnectionString(true, provider));
        }

        /// <summary>
        /// Upper-cases the name, then maps Oracle type families: binary types to Binary, character
        /// types to NVarChar, dates and timestamps to DateTime, and numbers to Decimal. INTERVAL
        /// YEAR TO MONTH maps to Int, and null or unknown names fall back to NVarChar.
        /// </summary>
        static SqlDbType ParseOracleTypeName(string typeName)
        {
            if (!string.IsNullOrWhiteSpace(typeName))
            {
                typeName = typeName.ToUpper();
            }

            switch (typeName)
            {
                case "BFILE":
                case "BLOB":
                case "LONG RAW":
                case "RAW":
                    return SqlDbType.Binary;

                case "CHAR":
                case "CLOB":
                case "LONG":
                case "NCHAR":
                case "NCLOB":
                case "NVARCHAR2":
                case "ROWID":
                case "VARCHAR2":
                    return SqlDbType.NVarChar;

                case "DATE":
                case "TIMESTAMP":
                case "TIMESTAMP WITH LOCAL TIME ZONE":
                case "TIMESTAMP WITH TIME ZONE":
                    return SqlDbType.DateTime;

                case "FLOAT":
                case "INTEGER":
                case "NUMBER":
                case "UNSIGNED INTEGER":
                    return SqlDbType.Decimal;
                case "INTERVAL YEAR TO MONTH":
                    return SqlDbType.Int;
                default:
                    return SqlDbType.NVarChar;
            }
        }
    }
}
