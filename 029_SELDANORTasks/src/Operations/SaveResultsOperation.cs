/*
 * Records the results of the owning task's operations in a database table. ReadConfiguration reads
 * a SaveOperationType attribute and, for the Database type, a required connection string. Execute
 * then builds one insert statement per operation that has a result and sends them all as a single
 * text command. Any other save type writes nothing, and Execute returns null on every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Database;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Operations.Results;

namespace SELDANOR.Tasks.Operations
{
    public class SaveResultsOperation : Operation
    {
        /// <summary>
        /// Created fresh by ReadConfiguration; while it is null, Execute returns without saving.
        /// </summary>
        private SaveOperation saveOperations;
        public SaveResultsOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            if (saveOperations == null || Task.Operations == null)
                return null;

            if(saveOperations.SaveOperationType == SaveOperationType.Database)
            {
                var call = new DatabaseCall();
                call.ConnectionData = new ConnectionDataAttrs(saveOperations.SaveLocation);
                call.Query = new Query();
                call.Query.Type = CommandType.Text;
                // All inserts are joined into one string, so a single database call writes every
                // row; when no operation has a result, the content is null.
                call.Query.Content = CreateSaveQuery();
                call.Provider = Constants.Providers.MICROSOFT;
                DatabaseCaller databaseCaller = new DatabaseCaller();
                databaseCaller.Call(call);
            }
            return null;
        }

        public override void ReadConfiguration()
        {
            // When the SaveOperations element or its type attribute is missing, the type keeps its
            // initial value; otherwise it is parsed with None as the fallback.
            saveOperations = new SaveOperation();
            XmlNode saveNode = Configuration.SelectSingleNode("//SaveOperations");
            if (saveNode != null)
            {
                XmlAttribute saveOperationType = saveNode.Attributes["SaveOperationType"];
                if (saveOperationType != null)
                {
                    saveOperations.SaveOperationType = EnumUtil.ParseEnum<SaveOperationType>(saveOperationType.Value, SaveOperationType.None);
                }
            }

            if (saveOperations.SaveOperationType == SaveOperationType.Database)
            {
                // //ConnectionString searches the whole document, so it can match an element
                // outside SaveOperations; a missing or blank value throws.
                var connectionString = saveNode.SelectSingleNode("//ConnectionString");
                if (connectionString == null || String.IsNullOrWhiteSpace(connectionString.InnerText))
                    throw new ArgumentNullException("//SaveOperations/ConnectionString");
                else
                    saveOperations.SaveLocation = connectionString.InnerText;
            }
        }

        private string CreateSaveQuery()
        {
            string queryContent = null;
            if (Task == null || Task.Operations == null)
                return queryContent;

            foreach (BaseOperation job in this.Task.Operations)
            {
                // Operations that never produced a result are left out of the table.
                if (job.Result == null)
                    continue;
                // Each row has nine values: a new id, then start and end formatted as MM/dd/yyyy
                // HH:mm:ss with the invariant culture, so the machine's locale does not change
                // them. These are followed by the operation name, instance, database, report text,
                // all exception messages and the task's external id, each inside single quotes.
                queryContent += @"insert into [dbo].[ScheduledTaskResults] " +
                                @"values (newid(), '"
                                + job.Result.StartDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + @"', '"                                                          
                                + job.Result.EndDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + @"', '"                                                             
                                + EscapeSqlLiteral(job.Name) + @"', '"                                                             
                                + EscapeSqlLiteral(job.Result.Instance) + @"', '"                                                          
                                + EscapeSqlLiteral(job.Result.Database) + @"', '"                                                          
                                + EscapeSqlLiteral(job.Result.Report != null ? job.Result.Report.Content : null) + @"', '"                                         
                                + EscapeSqlLiteral(job.Result.Exception != null ? job.Result.Exception.GetAllMessages() : null) + @"', '"                                            
                                + EscapeSqlLiteral(Task.ExternalId) + @"');";
            }
            return queryContent;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, turning it's
        /// into it''s. A null value stays null, and concatenating null adds nothing, which leaves
        /// an empty '' in the statement.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }      
}
