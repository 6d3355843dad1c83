/*
 * Backs up one or more SQL Server databases by running the configured backup query once per
 * database through DatabaseCaller, with parameters built for each database. ReadConfiguration and
 * its helper ReadSettings fill the DatabaseBackup container and the call timeout from the XML
 * configuration. Execute reads those values, so it expects configuration to have been read first.
 * Execute gathers database names from an explicit list, an optional provisioning query and an
 * optional name pattern, then backs up each one; when no names are found it backs up the source
 * connection's own database. Each outcome goes to a text report and to messages, and a failure on
 * one database does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Logger;
using SELDANOR.Tasks.DatabaseBackup;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Database;
using System.Linq;
using SELDANOR.Common.Extensions;
using SELDANOR.Tasks.Operations.Results;
using DataSet = System.Data.DataSet;

namespace SELDANOR.Tasks.Operations
{
    /// <summary>
    /// Database backup operation.
    /// </summary>
    [OperationInfo(DisplayName = "DatabaseBackup", IsShown = true)]
    public class DatabaseBackupOperation : Operation
    {
        [Container]
        public DatabaseBackup.DatabaseBackup DatabaseBackup;
        /// <summary>
        /// Stays null unless the SqlConnectionTimeout setting is present; the same value is passed
        /// to every DatabaseCaller.Call that Execute makes.
        /// </summary>
        private int? databaseCallTimeout = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseBackupOperation"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="task">The task.</param>
        public DatabaseBackupOperation(XmlNode configuration, Task task)
            : base(configuration, task)
        {
        }

        /// <summary>
        /// Executes database backup opration based on read configuration
        /// </summary>
        /// <param name="fileStreams">Optional parameter which is needed in case there are outputs from task operations</param>
        /// <returns>Returns a result set by the operation</returns>
        public override Operations.Results.BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            DatabaseCaller dbCaller = new DatabaseCaller();
            List<OleDbParameter> parameters = null;

            try
            {
                // The backup call always connects to the master database of the configured
                // instance, using the source's credentials and query. Only the parameters change
                // per database, so the database to back up is chosen by parameter, not by
                // connection.
                DatabaseCall dbCall = new DatabaseCall
                {
                    ConnectionData = new ConnectionDataAttrs
                        (
                            DatabaseBackup.DatabaseCall.ConnectionData.Instance,
                            "master",
                            DatabaseBackup.DatabaseCall.ConnectionData.Username,
                            DatabaseBackup.DatabaseCall.ConnectionData.Password
                        ),
                    Query = new Entities.Query(DatabaseBackup.DatabaseCall.Query.Type, DatabaseBackup.DatabaseCall.Query.Content)
                };

                // Names may already come from the Databases setting; this ensures a list exists so
                // the provisioning and pattern lookups below can append to it.
                if (DatabaseBackup.Settings.DatabaseNameList == null)
                    DatabaseBackup.Settings.DatabaseNameList = new List<string>();

                // Provisioning runs only when its call, its connection and a non-blank query are
                // all configured; it uses its own connection data as read, not the master
                // connection.
                if (DatabaseBackup.Provisioning != null
                        && DatabaseBackup.Provisioning.DatabaseCall != null
                        && DatabaseBackup.Provisioning.DatabaseCall.ConnectionData != null
                        && DatabaseBackup.Provisioning.DatabaseCall.Query != null
                        && !string.IsNullOrWhiteSpace(DatabaseBackup.Provisioning.DatabaseCall.Query.Content)
                    )
                {
                    DataSet dataSet = dbCaller.Call(DatabaseBackup.Provisioning.DatabaseCall, null, databaseCallTimeout);

                    foreach (DataTable dt in dataSet.Tables)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // Only the first column of each row of every returned table is used,
                            // so the provisioning query must return database names first. Names
                            // are appended without removing duplicates, so a database listed twice
                            // is backed up twice.
                            DatabaseBackup.Settings.DatabaseNameList.Add(row[0].ToString());
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(DatabaseBackup.Settings.DatabaseNamePattern))
                {
                    // The pattern lookup reuses the master connection built above.
                    DatabaseCall dbCallDatabases = new DatabaseCall();
                    dbCallDatabases.ConnectionData = dbCall.ConnectionData;
                    // The pattern is matched as a substring: with pattern Sales the filter becomes
                    // like '%Sales%', which matches Sales and OldSales2. Single quotes are doubled
                    // so that a quote in the pattern stays inside the SQL string literal; % and _
                    // in the pattern still act as LIKE wildcards.
                    dbCallDatabases.Query = new Entities.Query(CommandType.Text, string.Format("select name from master.dbo.sysdatabases where name like '%{0}%'", DatabaseBackup.Settings.DatabaseNamePattern.Replace("'", "''")));
    
                    DataSet dataSet = dbCaller.Call(dbCallDatabases, null, databaseCallTimeout);

                    foreach (DataTable dt in dataSet.Tables)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            DatabaseBackup.Settings.DatabaseNameList.Add(dr["name"].ToString());
                        }
                    }
                }
                
                // The outer catch also creates a result when none exists, so Result is non-null on
                // every return.
                if (Result == null)
                {
                    Result = new BaseOperationResult(this);
                }

                if (Result.Report == null)
                {
                    Result.Report = new BaseOperationReport();
                }

                StringBuilder reportContent = new StringBuilder();

                // An empty list means no names came from settings, provisioning or pattern, and
                // the else branch then backs up the database named in the source connection.
                if (DatabaseBackup.Settings.DatabaseNameList != null && DatabaseBackup.Settings.DatabaseNameList.Count > 0)
                {
                    foreach (string databaseName in DatabaseBackup.Settings.DatabaseNameList)
                    {
                        try
                        {
                            // BackupUtility builds the parameters from the shared settings and
                            // this database name; the same master call is reused for every
                            // database.
                            parameters = new BackupUtility().BuildBackupStoredProcedureParameters(DatabaseBackup, databaseName);
                            dbCaller.Call(dbCall, parameters, databaseCallTimeout);

                            var successMessage = string.Format("Database {0} successfully backed up!", databaseName);
                            reportContent.AppendLine(successMessage);

                            SendMessage(successMessage, LogType.INF);
                        }
                        catch (Exception ex)
                        {
                            // The catch works per database: the failure is written to the report,
                            // IsError is set and the loop moves on to the next name.
                            var failMessage = string.Format("Database {0} back up failed: {1}", databaseName, ex.GetAllMessages());

                            reportContent.AppendLine(failMessage);

                            SendMessage(failMessage, LogType.ERR);

                            Result.Report.IsError = true;

                            if (Task.Verbose) 
                            {
                                SendMessage(ex.StackTrace, LogType.DBG);
                            }
                        }
                    }
                } 
                else
                {
                    try
                    {
                        // As a fallback, backs up the database named in the source connection
                        // data, while still calling through master.
                        parameters = new BackupUtility().BuildBackupStoredProcedureParameters(DatabaseBackup, DatabaseBackup.DatabaseCall.ConnectionData.Database);
                        dbCaller.Call(dbCall, parameters, databaseCallTimeout);

                        var successMessage = string.Format("Database {0} successfully backed up!", DatabaseBackup.DatabaseCall.ConnectionData.Database);

                        reportContent.AppendLine(successMessage);

                        SendMessage(successMessage, LogType.INF);
                    }
                    catch (Exception ex)
                    {
                        var failMessage = string.Format("Database {0} back up failed: {1}", DatabaseBackup.DatabaseCall.ConnectionData.Database, ex.GetAllMessages());

                        reportContent.AppendLine(failMessage);

                        SendMessage(failMessage, LogType.ERR);

                        Result.Report.IsError = true;

                        if (Task.Verbose)
                        {
                            SendMessage(ex.StackTrace, LogType.DBG);
                        }
                    }
                }

                // The report holds one line per attempted database, success or failure, in the
                // order attempted.
                Result.Report.Content = reportContent.ToString();
            }
            catch (Exception ex)
            {
                // A failing provisioning or pattern query ends the operation here before any
                // backup is attempted.
                if (Result == null)
                {
                    Result = new BaseOperationResult();
                }

                Result.Exception = ex;

                // In verbose mode only the stack trace is sent, not the message text.
                if (Task.Verbose)
                {
                    SendMessage(ex.StackTrace, LogType.ERR);
                }
                else
                {
                    SendMessage(ex.GetAllMessages(), LogType.ERR);
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets database backup operation configuration
        /// </summary>
        public override void ReadConfiguration()
        {
            // Existing container objects are kept and only missing ones are created, so values set
            // before this call survive unless the XML overrides them.
            if (DatabaseBackup == null)
            {
                DatabaseBackup = new DatabaseBackup.DatabaseBackup();
            }

            if (DatabaseBackup.DatabaseCall == null)
            {
                DatabaseBackup.DatabaseCall = new DatabaseCall();
            }

            // An XPath starting with // searches the whole owner document, not only this
            // operation's node, so the first Source element anywhere is used. When found, it
            // replaces the empty DatabaseCall created above.
            XmlNode sourceNode = Configuration.SelectSingleNode("//Source");
            if (sourceNode != null)
            {
                DatabaseBackup.DatabaseCall = SourceHelper.ReadDatabaseCall(sourceNode);
            }

            // Provisioning is optional. Without it the container's Provisioning keeps its previous
            // value, and Execute skips the provisioning lookup when that value is null.
            XmlNode provisioningNode = Configuration.SelectSingleNode("//Provisioning");
            if (provisioningNode != null)
            {
                DatabaseBackup.Provisioning = new Entities.Provisioning();
                DatabaseBackup.Provisioning.DatabaseCall = SourceHelper.ReadDatabaseCall(provisioningNode);
            }

            // Settings are read last; a missing required setting throws out of ReadConfiguration.
            ReadSettings();
        }

        /// <summary>
        /// Read backup operation configuration
        /// </summary>
        private void ReadSettings()
        {
            if (DatabaseBackup.Settings == null)
            {
                DatabaseBackup.Settings = new BackupSettings();
            }

            // Settings paths start with .// and so, unlike Source, search only below this
            // configuration node.
            XmlNode settingBackuptype = Configuration.SelectSingleNode(".//Settings/Setting[@Name='Type']");
            if (settingBackuptype == null || string.IsNullOrWhiteSpace(settingBackuptype.InnerText))
            {
                throw new ArgumentNullException(".//Settings/Setting[@Name='Type']");
            }

            // With None as the fallback, a type that does not parse is rejected just below, so an
            // unknown type fails while reading configuration rather than at backup time.
            DatabaseBackup.Settings.Type = EnumUtil.ParseEnum<BackupTypes>(settingBackuptype.InnerText, BackupTypes.None);
            if (DatabaseBackup.Settings.Type == BackupTypes.None)
            {
                throw new HandledException("Could not determine database backup type.");
            }

            XmlNode savePathNode = Configuration.SelectSingleNode(".//Settings/Setting[@Name='SavePath']");
            // SavePath is optional and left null when the setting is absent; an empty element
            // gives an empty string.
            DatabaseBackup.Settings.SavePath = savePathNode != null ? savePathNode.InnerText : null;

            XmlNode backupFilePatternNode = Configuration.SelectSingleNode(".//Settings/Setting[@Name='BackupFilePattern']");
            if (backupFilePatternNode == null || string.IsNullOrWhiteSpace(backupFilePatternNode.InnerText))
            {
                throw new ArgumentNullException(".//Settings/Setting[@Name='BackupFilePattern']");
            }

            DatabaseBackup.Settings.BackupFilePattern = backupFilePatternNode.InnerText;

            // Format
            XmlNode formatNode = Configuration.SelectSingleNode(".//Settings/Setting[@Name='Format']");
            // A missing setting passes null to the converter, with false as the fallback; Compress
            // below is handled the same way.
            DatabaseBackup.Settings.Format = DataConverter.ToBoolean(formatNode?.InnerText, false);

            // Compress
            XmlNode compressNode = Configuration.SelectSingleNode(".//Settings/Setting[@Name='Compress']");
            DatabaseBackup.Settings.Compress = DataConverter.ToBoolean(compressNode?.InnerText, false);
            XmlNode databaseNamePatternNode = Configuration.SelectSingleNode(".//Settings/Setting[@Name='DatabaseNamePattern']");

            if (databaseNamePatternNode != null && !string.IsNullOrWhiteSpace(databaseNamePatternNode.InnerText))
            {
                DatabaseBackup.Settings.DatabaseNamePattern = databaseNamePatternNode.InnerText;
            }

            XmlNode databasesListNode = Configuration.SelectSingleNode(".//Settings/Setting[@Name='Databases']");
            if (databasesListNode != null && !string.IsNullOrWhiteSpace(databasesListNode.InnerText))
            {
                // Splits on commas without trimming, so "db1, db2" yields "db1" and " db2". This
                // replaces any earlier list, and Execute later appends provisioned and
                // pattern-matched names to it.
                DatabaseBackup.Settings.DatabaseNameList = databasesListNode.InnerText.Split(',').ToList();
            }

            // Unlike the other settings, this path starts with // and is looked up across the
            // whole document. When the node is present it sets the timeout for every database
            // call, and the converted value may still be null.
            var sqlTimeOutNode = Configuration.SelectSingleNode("//Settings/Setting[@Name='SqlConnectionTimeout']");

            if (sqlTimeOutNode != null)
            {
                databaseCallTimeout = DataConverter.ToNullableInt32(sqlTimeOutNode.InnerText);
            }
        }
    }
}
