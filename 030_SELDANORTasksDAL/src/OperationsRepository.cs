/*
 * Loads the stored settings of a task and of each operation kind (database call, HTTP call, email,
 * import, file, export, file deletion, database backup). Each kind runs one stored procedure in
 * the Tasks schema and maps its result sets, in order, onto Model.Entities objects; one static
 * method instead queues an email through its own connection. Every Get method uses the DataContext
 * connection inherited from BasicRepository: it opens the connection when it is not open, moves
 * one forward-only DbDataReader through the result sets with NextResult, and closes the connection
 * in finally. Nothing is cached, so each call makes a fresh round trip. Column values are read as
 * text through ToString and converted back, so NULL columns arrive as empty strings.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Tasks.Model.Entities;
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    /// <summary>
    /// Holds no state of its own; each Get method builds a new object graph per call, and nothing
    /// here adds those objects to DataContext, so changing them saves nothing.
    /// </summary>
    public class OperationsRepository : BasicRepository
    {
        #region [Get]

        /// <summary>
        /// Obtine task-ul dupa identificatorul acestuia
        /// </summary>
        /// <param name="taskId">System.Guid</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.Task</returns>
        public Model.Entities.Task GetTask(Guid taskId)
        {
            // The try/finally closes the shared connection on every path, including a failing
            // ExecuteReader or an unparsable Guid. It also closes when the connection was already
            // open on entry, so a caller that had opened it will find it closed afterwards.
            try
            {
                // Open is called only when the state is not Open, because Open on a connection
                // that is already open throws InvalidOperationException.
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                // The command comes from the context's connection, but the SqlParameter added
                // below ties it to the SQL Server client provider.
                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetTask]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@taskId", taskId));

                // The Task is created before reading, so this method never returns null: an
                // unknown taskId gives a Task whose Operations and Parameters lists are empty and
                // whose other fields are not set here.
                Model.Entities.Task result = new Model.Entities.Task();

                // The procedure must return two result sets in this order: operations, then
                // parameters. Reading rdr by a column name the current set lacks throws
                // IndexOutOfRangeException, so a change of order or columns in the procedure must
                // be mirrored here.
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    result.Operations = new List<Model.Entities.Operation>();
                    while (rdr.Read())
                    {
                        // Guid columns go through ToString and new Guid, so a NULL there arrives
                        // as the empty string and throws FormatException; Id and TypeId must
                        // always be filled.
                        result.Operations.Add(new Model.Entities.Operation()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            TypeId = new Guid(rdr["TypeId"].ToString()),
                            TypeName = rdr["TypeName"].ToString(),
                        });
                    }

                    // Moves to the parameter set. If the procedure returned only one set,
                    // NextResult returns false, the loop below reads nothing and Parameters stays
                    // empty.
                    rdr.NextResult();

                    result.Parameters = new List<Model.Entities.Parameter>();
                    while (rdr.Read())
                    {
                        // Provisioning is built only when DatabaseCallId is non-empty;
                        // DBNull.ToString() is the empty string, so a NULL id gives null
                        // Provisioning and the Source* columns are ignored. The DatabaseCall built
                        // here gets no Id. For UseDefaultConnection, empty means false; otherwise
                        // the text is parsed, e.g. a bit column read as true prints "True", which
                        // Convert.ToBoolean turns back into true, while text such as "1" would
                        // throw FormatException.
                        result.Parameters.Add(new Model.Entities.Parameter()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Value = rdr["Value"].ToString(),
                            TypeId = new Guid(rdr["TypeId"].ToString()),
                            TypeName = rdr["TypeName"].ToString(),
                            Provisioning = string.IsNullOrEmpty(rdr["DatabaseCallId"].ToString()) ? null : new Model.Entities.DatabaseCall()
                            {
                                Instance = rdr["SourceInstance"].ToString(),
                                Database = rdr["SourceDatabaseName"].ToString(),
                                ProviderName = rdr["SourceProviderName"].ToString(),
                                Username = rdr["SourceUserName"].ToString(),
                                Password = rdr["SourcePassword"].ToString(),
                                UseDefaultConnection = string.IsNullOrEmpty(rdr["SourceUseDefaultConnection"].ToString()) ? false : Convert.ToBoolean(rdr["SourceUseDefaultConnection"].ToString()),
                                QueryTypeName = rdr["SourceQueryTypeName"].ToString(),
                                Query = rdr["SourceQuery"].ToString(),
                            },
                        });
                    }
                }
                return result;
            }
            finally
            {
                // Any state other than Closed leads to Close, so the connection is left closed
                // whether the work succeeded or threw.
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Obtine operatia de tip DatabaseCall
        /// </summary>
        /// <param name="itemId">System.Guid</param>
        /// <param name="isOperationId">bool</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.DatabaseCall</returns>
        public Model.Entities.DatabaseCall GetDatabaseCallOperation(Guid itemId, bool isOperationId)
        {
            try
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetDatabaseCall]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@itemId", itemId));
                // isOperationId is only forwarded; how itemId is matched under each flag value is
                // decided inside [Tasks].[GetDatabaseCall], not in this method.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@isOperationId", isOperationId));

                // Stays null when the procedure returns no row, so callers must handle a null
                // result. With several rows each one overwrites the previous and the last row
                // wins.
                Model.Entities.DatabaseCall result = null;
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Unlike the nested DatabaseCall objects built elsewhere in this class,
                        // this one carries its own Id and a QueryTypeId, both parsed as Guids, so
                        // a NULL in either throws FormatException.
                        result = new Model.Entities.DatabaseCall()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Instance = rdr["Instance"].ToString(),
                            Database = rdr["DatabaseName"].ToString(),
                            ProviderName = rdr["ProviderName"].ToString(),
                            Username = rdr["Username"].ToString(),
                            Password = rdr["Password"].ToString(),
                            UseDefaultConnection = string.IsNullOrEmpty(rdr["UseDefaultConnection"].ToString()) ? false : Convert.ToBoolean(rdr["UseDefaultConnection"].ToString()),
                            QueryTypeId = new Guid(rdr["QueryTypeId"].ToString()),
                            QueryTypeName = rdr["QueryTypeName"].ToString(),
                            Query = rdr["Query"].ToString()
                        };
                    }
                    // Returning inside the using still disposes the reader first; the finally then
                    // closes the connection.
                    return result;
                }
            }
            finally
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Obtine operatia de tip HttpCall
        /// </summary>
        /// <param name="operationId">System.Guid</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.HttpCall</returns>
        public Model.Entities.HttpCall GetHttpCallOperation(Guid operationId)
        {
            try
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetHttpCall]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // operationId is sent as a uniqueidentifier parameter, the type SqlParameter
                // infers from a Guid value.
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@operationId", operationId));

                Model.Entities.HttpCall result = null;
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Parameters is created together with the header, and the second result
                        // set is appended to it, so the procedure must return a header row in the
                        // first set. If that set has several rows, the last one is kept.
                        result = new Model.Entities.HttpCall()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            MethodTypeId = new Guid(rdr["MethodTypeId"].ToString()),
                            Url = rdr["Url"].ToString(),
                            MethodName = rdr["MethodName"].ToString(),
                            Parameters = new List<Model.Entities.Parameter>()
                        };
                    }

                    // The second set holds the call's parameters, one row each.
                    rdr.NextResult();

                    while (rdr.Read())
                    {
                        // HTTP-call parameters carry only Id, Name and Value; TypeId, TypeName and
                        // Provisioning stay unset, unlike the parameters loaded by GetTask.
                        result.Parameters.Add(new Model.Entities.Parameter()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Value = rdr["Value"].ToString()
                        });
                    }
                    return result;
                }
            }
            finally
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Obtine operatia de tip Email
        /// </summary>
        /// <param name="operationId">System.Guid</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.Email</returns>
        public Model.Entities.Email GetEmailOperation(Guid operationId)
        {
            try
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetEmail]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@operationId", operationId));

                Model.Entities.Email result = null;
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // SendEmail and UseSSL use the empty-means-false rule: NULL becomes "" and
                        // then false, while "True" or "False" parse normally. Port is kept as text
                        // and is not checked here. The Operations and WhenErrors lists are created
                        // with the header because the next two sets are appended to them, so a
                        // header row must come first.
                        result = new Model.Entities.Email()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            SendEmail = string.IsNullOrEmpty(rdr["SendEmail"].ToString()) ? false : Convert.ToBoolean(rdr["SendEmail"].ToString()),
                            From = rdr["FromAddress"].ToString(),
                            To = rdr["ToAddress"].ToString(),
                            Host = rdr["Host"].ToString(),
                            Port = rdr["Port"].ToString(),
                            Subject = rdr["Subject"].ToString(),
                            Username = rdr["Username"].ToString(),
                            Password = rdr["Password"].ToString(),
                            UseSSL = string.IsNullOrEmpty(rdr["UseSSL"].ToString()) ? false : Convert.ToBoolean(rdr["UseSSL"].ToString()),
                            Operations = new List<Model.Entities.Operation>(),
                            WhenErrors = new List<string>(),
                        };
                    }

                    // Result sets come in the order header, linked operations, error addresses.
                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        // Linked operations carry only Id and Name.
                        result.Operations.Add(new Model.Entities.Operation()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString()
                        });
                    }

                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        // Each row adds one string; duplicates are kept, in the order the
                        // procedure returns them.
                        result.WhenErrors.Add(rdr["WhenErrorsEmail"].ToString());
                    }
                    return result;
                }
            }
            finally
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Obtine operatia de tip Import
        /// </summary>
        /// <param name="operationId">System.Guid</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.Import</returns>
        public Model.Entities.Import GetImport(Guid operationId)
        {
            try
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetImport]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@operationId", operationId));

                Model.Entities.Import result = null;
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Four result sets follow in order: header, files, settings, columns.
                        // SourceDatabaseCall is built from the Source* columns only when
                        // SourceDatabaseCallId is non-empty. SourcePathTypeId is never null: an
                        // empty column gives Guid.Empty, and the (Guid?) cast only gives both
                        // branches of the conditional a common type. FtpSource is built only when
                        // SourcePathTypeId is non-empty. The three lists are created here so the
                        // later sets can be appended.
                        result = new Model.Entities.Import()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            SourceTypeId = new Guid(rdr["SourceTypeId"].ToString()),
                            SourceTypeName = rdr["SourceTypeName"].ToString(),
                            TargetDatabaseCall = string.IsNullOrEmpty(rdr["SourceDatabaseCallId"].ToString()) ? null : (new Model.Entities.DatabaseCall()
                            {
                                Instance = rdr["TargetInstance"].ToString(),
                                Database = rdr["TargetDatabaseName"].ToString(),
                                ProviderName = rdr["TargetProviderName"].ToString(),
                                Username = rdr["TargetUserName"].ToString(),
                                Password = rdr["TargetPassword"].ToString(),
                                UseDefaultConnection = string.IsNullOrEmpty(rdr["TargetUseDefaultConnection"].ToString()) ? false : Convert.ToBoolean(rdr["TargetUseDefaultConnection"].ToString()),
                                QueryTypeName = rdr["TargetQueryTypeName"].ToString(),
                                Query = rdr["TargetQuery"].ToString(),
                            }),
                            SourceDatabaseCall = string.IsNullOrEmpty(rdr["SourceDatabaseCallId"].ToString()) ? null : (new Model.Entities.DatabaseCall()
                            {
                                Instance = rdr["SourceInstance"].ToString(),
                                Database = rdr["SourceDatabaseName"].ToString(),
                                ProviderName = rdr["SourceProviderName"].ToString(),
                                Username = rdr["SourceUserName"].ToString(),
                                Password = rdr["SourcePassword"].ToString(),
                                UseDefaultConnection = string.IsNullOrEmpty(rdr["SourceUseDefaultConnection"].ToString()) ? false : Convert.ToBoolean(rdr["SourceUseDefaultConnection"].ToString()),
                                QueryTypeName = rdr["SourceQueryTypeName"].ToString(),
                                Query = rdr["SourceQuery"].ToString(),
                            }),
                            SourcePathTypeId = string.IsNullOrEmpty(rdr["SourcePathTypeId"].ToString()) ? Guid.Empty : (Guid?)new Guid(rdr["SourcePathTypeId"].ToString()),
                            Path = rdr["FilesPath"].ToString(),
                            FtpSource = string.IsNullOrEmpty(rdr["SourcePathTypeId"].ToString()) ? null : new Model.Entities.Ftp()
                            {
                                HostTypeName = rdr["FtpHostTypeName"].ToString(),
                                Host = rdr["FtpHost"].ToString(),
                                RelativePath = rdr["FtpRelativePath"].ToString(),
                                Username = rdr["FtpUserName"].ToString(),
                                Password = rdr["FtpPassword"].ToString(),
                            },
                            Files = new List<Model.Entities.File>(),
                            Settings = new List<Model.Entities.Setting>(),
                            Columns = new List<Model.Entities.Column>(),
                        };
                    }

                    // Files carry only their Id, which is the key GetFile takes to load that
                    // file's target, columns and settings.
                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        result.Files.Add(new Model.Entities.File()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                        });
                    }

                    // Settings are plain Id, Name, Value triples, kept in the order the procedure
                    // returns them.
                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        result.Settings.Add(new Model.Entities.Setting()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Value = rdr["Value"].ToString()
                        });
                    }

                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        // Index, Scale and Precision are passed as text to
                        // DataConverter.ToNullableInt32; Required and ValidateCnp use the
                        // empty-means-false rule, so a NULL flag becomes false.
                        result.Columns.Add(new Model.Entities.Column()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Alias = rdr["Alias"].ToString(),
                            TypeName = rdr["TypeName"].ToString(),
                            Index = DataConverter.ToNullableInt32(rdr["ColumnIndex"].ToString()),
                            Required = string.IsNullOrEmpty(rdr["Required"].ToString()) ? false : Convert.ToBoolean(rdr["Required"].ToString()),
                            Scale = DataConverter.ToNullableInt32(rdr["Scale"].ToString()),
                            Precision = DataConverter.ToNullableInt32(rdr["Precision"].ToString()),
                            ValidateCnp = string.IsNullOrEmpty(rdr["ValidateCnp"].ToString()) ? false : Convert.ToBoolean(rdr["ValidateCnp"].ToString()),
                            DateFormat = rdr["DateFormat"].ToString(),
                            DecimalSeparator = rdr["DecimalSeparator"].ToString(),
                            GroupSeparator = rdr["GroupSeparator"].ToString()
                        });
                    }
                    return result;
                }
            }
            finally
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Obtine operatia de tip File
        /// </summary>
        /// <param name="fileId">System.Guid</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.File</returns>
        public Model.Entities.File GetFile(Guid fileId)
        {
            try
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetFile]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@fileId", fileId));

                Model.Entities.File result = null;
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // FileTarget is built from the Target* columns only when DatabaseCallId is
                        // non-empty, and gets no Id. The Columns and Settings lists are created
                        // with the header and filled from the next two sets.
                        result = new Model.Entities.File()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            FileTarget = string.IsNullOrEmpty(rdr["DatabaseCallId"].ToString()) ? null : (new Model.Entities.DatabaseCall()
                            {
                                Instance = rdr["TargetInstance"].ToString(),
                                Database = rdr["TargetDatabaseName"].ToString(),
                                ProviderName = rdr["TargetProviderName"].ToString(),
                                Username = rdr["TargetUserName"].ToString(),
                                Password = rdr["TargetPassword"].ToString(),
                                UseDefaultConnection = string.IsNullOrEmpty(rdr["TargetUseDefaultConnection"].ToString()) ? false : Convert.ToBoolean(rdr["TargetUseDefaultConnection"].ToString()),
                                QueryTypeName = rdr["TargetQueryTypeName"].ToString(),
                                Query = rdr["TargetQuery"].ToString(),
                            }),
                            FileName = rdr["FileName"].ToString(),
                            FilePath = rdr["FilePath"].ToString(),
                            FileTypeName = rdr["FileTypeName"].ToString(),
                            Columns = new List<Model.Entities.Column>(),
                            Settings = new List<Model.Entities.Setting>(),
                        };
                    }

                    // Here columns come before settings, the reverse of GetImport's
                    // settings-then-columns; each method must match the order of its own
                    // procedure.
                    rdr.NextResult();

                    while (rdr.Read())
                    {
                        result.Columns.Add(new Model.Entities.Column()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Alias = rdr["Alias"].ToString(),
                            TypeName = rdr["TypeName"].ToString(),
                            Index = DataConverter.ToNullableInt32(rdr["ColumnIndex"].ToString()),
                            Required = string.IsNullOrEmpty(rdr["Required"].ToString()) ? false : Convert.ToBoolean(rdr["Required"].ToString()),
                            Scale = DataConverter.ToNullableInt32(rdr["Scale"].ToString()),
                            Precision = DataConverter.ToNullableInt32(rdr["Precision"].ToString()),
                            ValidateCnp = string.IsNullOrEmpty(rdr["ValidateCnp"].ToString()) ? false : Convert.ToBoolean(rdr["ValidateCnp"].ToString()),
                            DateFormat = rdr["DateFormat"].ToString(),
                            DecimalSeparator = rdr["DecimalSeparator"].ToString(),
                            GroupSeparator = rdr["GroupSeparator"].ToString()
                        });
                    }

                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        // Settings close the sequence; no further result set is read.
                        result.Settings.Add(new Model.Entities.Setting()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Value = rdr["Value"].ToString()
                        });
                    }
                    return result;
                }
            }
            finally
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Obtine operatia de tip Export
        /// </summary>
        /// <param name="operationId">System.Guid</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.Export</returns>
        public Model.Entities.Export GetExport(Guid operationId)
        {
            try
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetExport]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@operationId", operationId));

                Model.Entities.Export result = null;
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Source depends on SourceDatabaseCallId and FtpConfiguration on FtpId;
                        // each is null when its id column is empty. Upload is converted from the
                        // raw column value, not from its text. OutputFile is always created from
                        // the header's file columns and has no Id.
                        result = new Model.Entities.Export()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Source = string.IsNullOrEmpty(rdr["SourceDatabaseCallId"].ToString()) ? null : (new Model.Entities.DatabaseCall()
                            {
                                Instance = rdr["SourceInstance"].ToString(),
                                Database = rdr["SourceDatabaseName"].ToString(),
                                ProviderName = rdr["SourceProviderName"].ToString(),
                                Username = rdr["SourceUserName"].ToString(),
                                Password = rdr["SourcePassword"].ToString(),
                                UseDefaultConnection = string.IsNullOrEmpty(rdr["SourceUseDefaultConnection"].ToString()) ? false : Convert.ToBoolean(rdr["SourceUseDefaultConnection"].ToString()),
                                QueryTypeName = rdr["SourceQueryTypeName"].ToString(),
                                Query = rdr["SourceQuery"].ToString(),
                            }),
                            FtpConfiguration = string.IsNullOrEmpty(rdr["FtpId"].ToString()) ? null : (new Model.Entities.Ftp()
                            {
                                HostTypeName = rdr["FtpHostTypeName"].ToString(),
                                Host = rdr["FtpHost"].ToString(),
                                RelativePath = rdr["FtpRelativePath"].ToString(),
                                Username = rdr["FtpUserName"].ToString(),
                                Password = rdr["FtpPassword"].ToString(),
                                Upload = Convert.ToBoolean(rdr["Upload"]),
                            }),
                            OutputFile = new Model.Entities.File()
                            {
                                FileName = rdr["FileName"].ToString(),
                                FilePath = rdr["FilePath"].ToString(),
                                FileTypeName = rdr["FileTypeName"].ToString()
                            },
                            Columns = new List<Model.Entities.Column>(),
                            Settings = new List<Model.Entities.Setting>(),
                            OutputParameters = new List<Model.Entities.Parameter>(),
                        };
                    }

                    // After the header the sets come in order: settings, columns, output
                    // parameters, template, template records.
                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        result.Settings.Add(new Model.Entities.Setting()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Value = rdr["Value"].ToString()
                        });
                    }

                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        // Export columns carry an Expression and no Alias, Index, Required or
                        // ValidateCnp, unlike the columns loaded for imports and files.
                        result.Columns.Add(new Model.Entities.Column()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            TypeName = rdr["TypeName"].ToString(),
                            Scale = DataConverter.ToNullableInt32(rdr["Scale"].ToString()),
                            Precision = DataConverter.ToNullableInt32(rdr["Precision"].ToString()),
                            Expression = rdr["Expression"].ToString(),
                            DateFormat = rdr["DateFormat"].ToString(),
                            DecimalSeparator = rdr["DecimalSeparator"].ToString(),
                            GroupSeparator = rdr["GroupSeparator"].ToString(),
                        });
                    }

                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        result.OutputParameters.Add(new Model.Entities.Parameter()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Value = rdr["Value"].ToString()
                        });
                    }

                    // Template is replaced on each row, so only the last template row is kept;
                    // with no rows Template stays unset.
                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        result.Template = new Model.Entities.Template()
                        {
                            Content = rdr["TemplateContent"].ToString(),
                            Footer = rdr["Footer"].ToString(),
                            Records = new List<string>()
                        };
                    }

                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        // Records are appended to the Template built from the previous set, so a
                        // template row must come before any record rows.
                        result.Template.Records.Add(rdr["Record"].ToString());
                    }
                    return result;
                }
            }
            finally
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Obtine operatia de tip DeleteFile
        /// </summary>
        /// <param name="operationId">System.Guid</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.DeleteFilesOperation</returns>
        public Model.Entities.DeleteFilesOperation GetDeleteFileOperation(Guid operationId)
        {
            try
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetDeleteFile]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@operationId", operationId));

                // Created before reading, so the method never returns null: an unknown operationId
                // gives an empty Targets list and leaves OlderThanHoursSetting unset.
                Model.Entities.DeleteFilesOperation result = new Model.Entities.DeleteFilesOperation();
                result.Targets = new List<string>();
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Each row of the first set adds one target string, in the order the
                        // procedure returns them.
                        result.Targets.Add(rdr["Target"].ToString());
                    }

                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        // Only the last row of the second set is kept as the age setting.
                        result.OlderThanHoursSetting = new Model.Entities.Setting()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Value = rdr["Value"].ToString()
                        };
                    }
                    return result;
                }
            }
            finally
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Obtine operatia de tip DatabaseBackup
        /// </summary>
        /// <param name="operationId">System.Guid</param>
        /// <returns>SELDANOR.Tasks.Model.Entities.DatabaseBackup</returns>
        public Model.Entities.DatabaseBackup GetDatabaseBackup(Guid operationId)
        {
            try
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    DataContext.Database.Connection.Open();
                }

                System.Data.Common.DbCommand cmd = DataContext.Database.Connection.CreateCommand();
                cmd.CommandText = "[Tasks].[GetDatabaseBackup]";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@operationId", operationId));

                Model.Entities.DatabaseBackup result = null;
                using (System.Data.Common.DbDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Source and Provisioning are independent: each is built from its own
                        // prefixed columns only when its id column is non-empty, so a backup may
                        // have either, both or neither. Settings is created here and filled from
                        // the second set.
                        result = new Model.Entities.DatabaseBackup()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Source = string.IsNullOrEmpty(rdr["SourceDatabaseCallId"].ToString()) ? null : (new Model.Entities.DatabaseCall()
                            {
                                Instance = rdr["SourceInstance"].ToString(),
                                Database = rdr["SourceDatabaseName"].ToString(),
                                ProviderName = rdr["SourceProviderName"].ToString(),
                                Username = rdr["SourceUserName"].ToString(),
                                Password = rdr["SourcePassword"].ToString(),
                                UseDefaultConnection = string.IsNullOrEmpty(rdr["SourceUseDefaultConnection"].ToString()) ? false : Convert.ToBoolean(rdr["SourceUseDefaultConnection"].ToString()),
                                QueryTypeName = rdr["SourceQueryTypeName"].ToString(),
                                Query = rdr["SourceQuery"].ToString(),
                            }),
                            Provisioning = string.IsNullOrEmpty(rdr["ProvisioningDatabaseCallId"].ToString()) ? null : (new Model.Entities.DatabaseCall()
                            {
                                Instance = rdr["ProvisioningInstance"].ToString(),
                                Database = rdr["ProvisioningDatabaseName"].ToString(),
                                ProviderName = rdr["ProvisioningProviderName"].ToString(),
                                Username = rdr["ProvisioningUserName"].ToString(),
                                Password = rdr["ProvisioningPassword"].ToString(),
                                UseDefaultConnection = string.IsNullOrEmpty(rdr["ProvisioningUseDefaultConnection"].ToString()) ? false : Convert.ToBoolean(rdr["ProvisioningUseDefaultConnection"].ToString()),
                                QueryTypeName = rdr["ProvisioningQueryTypeName"].ToString(),
                                Query = rdr["ProvisioningQuery"].ToString(),
                            }),
                            Settings = new List<Model.Entities.Setting>()
                        };
                    }

                    // The second and last set holds the backup's settings.
                    rdr.NextResult();
                    while (rdr.Read())
                    {
                        result.Settings.Add(new Model.Entities.Setting()
                        {
                            Id = new Guid(rdr["Id"].ToString()),
                            Name = rdr["Name"].ToString(),
                            Value = rdr["Value"].ToString()
                        });
                    }
                    return result;
                }
            }
            finally
            {
                if (DataContext.Database.Connection.State != System.Data.ConnectionState.Closed)
                {
                    DataContext.Database.Connection.Close();
                }
            }
        }

        #endregion

        #region [Save]

        /// <summary>
        /// Static and independent of DataContext: it opens its own SqlConnection from
        /// connectionString, so it needs no repository instance and can target another database. It
        /// runs dbo.InsertEmailsIntoEmailsToSend once, and the row count from ExecuteNonQuery is
        /// discarded.
        /// </summary>
        public static void EmailsToSentOperation(string connectionString, string to, string body, string subject, bool isBodyHtml)
        {
            // The using disposes the connection even when Open or the insert throws; the exception
            // still reaches the caller.
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                try
                {
                    if (conn.State != System.Data.ConnectionState.Open)
                    {
                        conn.Open();
                    }
                    System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "dbo.InsertEmailsIntoEmailsToSend";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@to", to));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@body", body));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@subject", subject));
                    // isBodyHtml is sent as a bit parameter, the type SqlParameter infers from a
                    // bool; to, body and subject are sent as given.
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@isBodyHtml", isBodyHtml));
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    if (conn.State != System.Data.ConnectionState.Closed)
                    {
                        conn.Close();
                    }
                }
            }
        }

        #endregion
    }
}
