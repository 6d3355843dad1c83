/*
 * Runs one configured database query or procedure through OLE DB as a task operation.
 * ReadConfiguration must run first: it parses the XML into DatabaseCall (provider, connection
 * string, query and command type, parameter names, timeout), and Execute dereferences that object.
 * Execute falls back to the task's default connection and assembles OLE DB parameters from the
 * task's parameters. It then calls DatabaseCaller, sends the result XML as a message, fills the
 * report and optionally checks an assertion. Any exception is turned into an error result rather
 * than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Logger;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Database;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Tasks.RunOperation;
using DataSet = System.Data.DataSet;

namespace SELDANOR.Tasks.Operations
{
    [OperationInfo(DisplayName = "DatabaseCall", IsShown = true)]
    public class DatabaseCallOperation : Operation
    {
        [Container]
        public DatabaseCall DatabaseCall;

        /// <summary>
        /// Default of 1800 (30 minutes). Whenever the SqlConnectionTimeout setting exists,
        /// ReadConfiguration replaces it with whatever ToNullableInt32 returns for that setting's
        /// text.
        /// </summary>
        private int? databaseCallTimeout = 1800; //30 minutes

        public DatabaseCallOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            try
            {
                // A blank Instance counts as no connection, so the task's default connection is
                // used.
                if (DatabaseCall.ConnectionData == null || String.IsNullOrWhiteSpace(DatabaseCall.ConnectionData.Instance))
                {
                    DatabaseCall.ConnectionData = new ConnectionDataAttrs(this.Task.DefaultConnection);
                }

                string basicConnectionString = null;

                // Only these two provider strings produce a connection string. Any other provider
                // leaves it null, and that null is passed on to ParametersReader.
                if (DatabaseCall.Provider == "SQLOLEDB")
                {
                    basicConnectionString = DatabaseCall.ConnectionData.GenerateConnectionString(true, DatabaseCall.Provider);
                }
                else if (DatabaseCall.Provider == "OraOLEDB.Oracle")
                {
                    basicConnectionString = DatabaseReader.AddProviderToConnectionString(DatabaseCall.ConnectionData, DatabaseCall.Provider);
                }

                // This list may come back null, which is why the two blocks below check for null
                // before adding.
                List<OleDbParameter> dbParameters = ParametersReader.GetMappedParameters(this.Task.Parameters, basicConnectionString, DatabaseCall.Query);

                DataSet retrievedData = null;

                DatabaseCaller caller = new DatabaseCaller();

                // Only the presence of the UserId key is checked. The value added is Task.UserId,
                // not the parameter's own value.
                if (this.Task.Parameters.ContainsKey("UserId"))
                {
                    if (dbParameters == null)
                    {
                        dbParameters = new List<OleDbParameter>();
                        dbParameters.Add(new OleDbParameter("UserId", this.Task.UserId));
                    }
                    else
                    {
                        dbParameters.Add(new OleDbParameter("UserId", this.Task.UserId));
                    }
                }


                // Configured names other than UserId are added only if no existing parameter has
                // the same name after its leading '@' is trimmed. The match is case-sensitive, so
                // "@Region" blocks "Region" but not "region".
                if (DatabaseCall.Parameters?.Count > 0)
                {
                    if (dbParameters == null)
                    {
                        dbParameters = new List<OleDbParameter>();
                    }
                    foreach (var parameter in DatabaseCall.Parameters.Where(p => p != "UserId"))
                    {
                        if (!dbParameters.Any(p => p.ParameterName.TrimStart('@').Equals(parameter)))
                        {
                            dbParameters.Add(new OleDbParameter(parameter, this.Task.Parameters[parameter]?.Value));
                        }
                    }
                }

                retrievedData = caller.Call(DatabaseCall, dbParameters, databaseCallTimeout);

                string resultXml = null;

                // resultXml stays null for an empty DataSet, so nothing is sent and the assertion
                // later gets an empty string.
                if (!DataSetUtil.IsEmpty(retrievedData))
                {
                    resultXml = retrievedData.GetXml();
                    this.SendMessage(resultXml);
                }

                // An existing Result and Report are reused, so fields set on them earlier survive.
                if (Result == null)
                {
                    Result = new BaseOperationResult();
                }

                if (Result.Report == null)
                {
                    Result.Report = new BaseOperationReport();
                }

                // DataSetResponse is set only when at least one table came back.
                if (retrievedData.Tables.Count != 0)
                {
                    Result.Report.DataSetResponse = caller.CreateDataSetResponse(retrievedData);
                }

                // Instance "SRV1" and database "Sales" give "Success (SRV1 - Sales)".
                Result.Report.Content = String.Format("Success ({0} - {1})", DatabaseCall.ConnectionData.Instance, DatabaseCall.ConnectionData.Database);
                this.SendMessage(Result.Report.Content);
                Result.Instance = DatabaseCall.ConnectionData.Instance;
                Result.Database = DatabaseCall.ConnectionData.Database;

                //If assertion was configure
                if (Assert != null)
                {
                    ProcessAssert(resultXml ?? String.Empty);
                }
            }
            catch (Exception ex)
            {
                // Replaces Result entirely, dropping any report built before the failure.
                // AdditionalInfo becomes "(instance - database)".
                Result = new BaseOperationResult(this, ex, String.Format("({0} - {1})", DatabaseCall.ConnectionData.Instance, DatabaseCall.ConnectionData.Database));
                Result.Instance = DatabaseCall.ConnectionData.Instance;
                Result.Database = DatabaseCall.ConnectionData.Database;
                // Verbose tasks log the stack trace instead of the combined exception messages.
                if (this.Task.Verbose)
                {
                    this.SendMessage(ex.StackTrace, LogType.ERROR);
                }
                else
                {
                    this.SendMessage(ex.GetAllMessages(), LogType.ERROR);
                }
            }

            return Result;
        }

        public override void ReadConfiguration()
        {
            if (DatabaseCall == null)
            {
                DatabaseCall = new DatabaseCall();
            }

            // An XPath starting with "//" searches the whole owner document, not only below
            // Configuration. A missing or blank Provider keeps the current value.
            var providerAttr = Configuration.SelectSingleNode("//DatabaseCall").Attributes["Provider"];

            if (providerAttr != null && !String.IsNullOrWhiteSpace(providerAttr.Value))
            {
                DatabaseCall.Provider = providerAttr.Value;
            }

            // A non-blank ConnectionString overrides whatever connection data was set before.
            var connectionStringNode = Configuration.SelectSingleNode("//DatabaseCall/ConnectionString");

            if (connectionStringNode != null && !String.IsNullOrWhiteSpace(connectionStringNode.InnerText))
            {
                DatabaseCall.ConnectionData = new ConnectionDataAttrs(connectionStringNode.InnerText);
            }

            //Parse query
            var queryNode = Configuration.SelectSingleNode("//DatabaseCall/Query");

            if (queryNode != null)
            {
                // A Type of "Query" is mapped to CommandType.Text. Other values such as
                // "StoredProcedure" are parsed by enum name, with Text as the fallback.
                DatabaseCall.Query = new Entities.Query();
                DatabaseCall.Query.Content = queryNode.InnerText;

                var commandTypeAttr = queryNode.Attributes["Type"];
                if (commandTypeAttr != null)
                {
                    var commandTypeValue = commandTypeAttr.Value;

                    if (commandTypeAttr.Value == "Query")
                    {
                        commandTypeValue = "Text";
                    }

                    DatabaseCall.Query.Type = EnumUtil.ParseEnum<CommandType>(commandTypeValue, CommandType.Text);
                }
            }

            // Only parameter names are read here; their values are taken from the task's
            // parameters in Execute. Non-element children such as comments are skipped, and a
            // missing or empty Name attribute throws.
            var emptyParameters = new List<string>();
            //Parse parameters
            var parametersNode = Configuration.SelectSingleNode("//DatabaseCall/Parameters");

            if (parametersNode != null)
            {
                foreach (XmlNode node in parametersNode.ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element)
                        continue;
                    var parameterName = node.Attributes["Name"];

                    if (parameterName == null)
                    {
                        throw new HandledException("Parameter defined without Name attribute.");
                    }

                    if (string.IsNullOrEmpty(parameterName.Value))
                    {
                        throw new HandledException("Parameter defined without Name attribute.");
                    }

                    emptyParameters.Add(parameterName.Value);
                }
            }

            // An empty list is stored as null, which Execute's "?.Count > 0" check treats as no
            // parameters.
            DatabaseCall.Parameters = emptyParameters.Count == 0 ? null : emptyParameters;

            var databaseCallTimeoutNode = Configuration.SelectSingleNode("//Settings/Setting[@Name='SqlConnectionTimeout']");
            if (databaseCallTimeoutNode != null)
            {
                databaseCallTimeout = DataConverter.ToNullableInt32(databaseCallTimeoutNode.InnerText);
            }
        }

        /// <summary>
        /// All whitespace is stripped from the result XML, so indentation and line breaks do not
        /// affect the comparison. VerifyEquality returns the assertion that replaces Assert.
        /// </summary>
        private void ProcessAssert(string actualResult)
        {
            actualResult = Regex.Replace(actualResult, @"\s+", "");
            Assert.ActualResult = actualResult;

            Assert = RunOperation.RunOperation.VerifyEquality(Assert);
        }
    }
}
