/*
 * Runs a configured list of operations in order and relays their log and progress messages through
 * its own Message and MessagePercentage events. Run first registers template helpers and merges
 * provisioning parameters into Parameters. For each operation it then wires the operation's
 * events, prepares its assert, checks its execute condition or hands it to the recurrence engine,
 * executes it, and records timing and the assert outcome. An exception thrown by a blocking
 * operation leaves only email operations running for the rest of the loop. Operations,
 * Provisioning and Parameters should be set before Run, and results are left on each operation.
 */
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Data;
using SELDANOR.Logger;
using SELDANOR.Messager;
using SELDANOR.Tasks.Condition;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Operations;
using SELDANOR.Tasks.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using Operation = SELDANOR.Tasks.Operations.BaseOperation;

namespace SELDANOR.Tasks
{
    public class Task
    {
        /// <summary>
        /// Read once per instance from app settings, and a missing or unconvertible value leaves
        /// messaging on. When true, every text message from the task and its operations is dropped,
        /// but percentage updates still go out.
        /// </summary>
        private readonly bool isMessagingDisabled = DataConverter.ToBoolean(ConfigurationManager.AppSettings["TESTER:DisableMessaging"], false);

        public delegate void MessageHandler(object source, Message e);
        public event MessageHandler Message;
        public event MessageHandler MessagePercentage;

        public ConnectionData DefaultConnection { get; set; }
        public Guid Id { get; private set; }
        public Guid? ExternalId { get; set; }
        public Guid? UserId { get; set; }
        public Guid? CompanyId { get; set; }
        public Guid? ApplicationId { get; set; }
        public bool Verbose { get; set; }
        /// <summary>
        /// Not read in this class; TaskRunner overwrites it before each run, even with null.
        /// </summary>
        public Func<List<DataRow>, List<DataRow>> PreProcessRows { get; set; }

        /// <summary>
        /// Id is a fresh Guid for every instance. The connection can also be assigned later, but it
        /// has to be in place before Run when provisioning relies on it as a fallback.
        /// </summary>
        public Task(ConnectionData defaultConnection = null)
        {
            Id = Guid.NewGuid();
            DefaultConnection = defaultConnection;
        }

        // the configuration
        public OperationCollection Operations { get; set; }
        public Dictionary<string, SqlParameter> Parameters { get; set; }
        public Provisioning Provisioning { get; set; }

        public void Run(Dictionary<string, Stream> fileStreams = null)
        {
            if (Operations == null) return;

            // Set only in the catch block, for blocking operations, and never reset for the rest
            // of the loop.
            var executionFailed = false;

            HandlebarsHelpers.RegisterAll();
            // Runs before the loop so that parameter conditions and operations see the merged
            // provisioning values.
            BuildParameters();

            foreach (var operation in Operations)
            {
                // After a blocking failure, operations other than EmailOperation are passed over
                // without being wired, executed or given a result.
                if (executionFailed && !(operation is EmailOperation)) continue;

                // Handlers are attached on every pass, and each operation's messages come back out
                // through this task's events.
                operation.Message += CallSendMessageFromAnotherHandler;
                operation.MessagePercentage += CallSendPercentageFromAnotherHandler;

                var result = new SELDANOR.Tasks.Operations.Results.BaseOperationResult(operation);
                SendMessage(string.Format(Strings.Operation, operation.Name));

                try
                {
                    operation.FileStreams = fileStreams;
                    if (operation.Assert != null && !operation.ValidateOnly)
                        operation.Assert = RunOperation.RunOperation.InitializeAssert(operation.Assert, operation);

                    var isOperationSkipped = false;
                    if (operation.ExecuteCondition != null && !operation.ValidateOnly)
                        isOperationSkipped = CheckOperationExecuteCondition(operation.ExecuteCondition, operation);

                    // A repeating operation is never executed here, whatever its condition says.
                    // It joins the shared RecurrenceEngine list only if no entry with the same
                    // name exists, so a second operation with that name is not added.
                    if (operation.Frequency != null && operation.Frequency.Repeat)
                    {
                        isOperationSkipped = true;
                        if (RecurrenceEngine.Instance.RecurrentOperations == null)
                            RecurrenceEngine.Instance.RecurrentOperations = new OperationCollection();

                        if (RecurrenceEngine.Instance.RecurrentOperations.Any(el => el.Name == operation.Name) == false)
                            RecurrenceEngine.Instance.RecurrentOperations.Add(operation);
                    }

                    // Leaving at this point skips the timing, the assert update and DoAfter.
                    if (isOperationSkipped) continue;

                    var startDate = DateTime.Now;
                    // If Execute returns null, Result keeps its earlier value and no start or end
                    // time is stored.
                    result = operation.Execute(fileStreams);
                    if(result != null)
                    {
                        operation.Result = result;
                        result.StartDate = startDate;
                        result.EndDate = DateTime.Now;
                    }

                    // An exception carried in the returned result marks the assert failed, but it
                    // does not set executionFailed. Only an exception thrown out of this try block
                    // can stop later operations.
                    if (operation.Assert != null)
                    {
                        if (result != null && result.Exception != null)
                        {
                            operation.Assert.ActualResult = result.Exception.Message;
                            operation.Assert.Status = RunOperation.Status.FAILED;
                            operation.Assert.BackgroundColor = KnownColor.Tomato;
                            operation.Assert.EndDate = DateTime.Now;
                        }
                        else
                        {
                            operation.Assert.OperationName = operation.Name;
                        }
                    }

                    if(operation.DoAfter != null)
                    {
                        // Runs only when execution returned normally. An exception here is caught
                        // below and treated as a failure of the operation.
                        operation.DoAfter(operation);
                    }
                }
                catch (Exception e)
                {
                    // Replaces any result from Execute with one that carries the exception.
                    // Verbose sends the stack trace instead of the chained messages, and both
                    // cases are also logged.
                    operation.Result = new SELDANOR.Tasks.Operations.Results.BaseOperationResult(operation, e);

                    if (Verbose)
                        SendMessage(e.StackTrace, LogType.Error);
                    else
                        SendMessage(e.GetAllMessages(), LogType.Error);

                    Log.Error(e);

                    if (operation.Assert != null)
                    {
                        operation.Assert.ActualResult = e.Message;
                        operation.Assert.Status = RunOperation.Status.FAILED;
                        operation.Assert.BackgroundColor = KnownColor.Tomato;
                        operation.Assert.EndDate = DateTime.Now;
                    }

                    if (operation.IsBlocking)
                        executionFailed = true;
                }
            }
        }

        /// <summary>
        /// Merges the parameters read from Provisioning into Parameters and creates the dictionary
        /// only when there is something to add.
        /// </summary>
        private void BuildParameters()
        {
            Dictionary<string, SqlParameter> provParams = null;

            if (Provisioning != null)
            {
                if (Provisioning.DatabaseCall != null)
                {
                    // A database call without connection data or with a blank instance falls back
                    // to the task's DefaultConnection.
                    if (Provisioning.DatabaseCall.ConnectionData == null ||
                        string.IsNullOrWhiteSpace(Provisioning.DatabaseCall.ConnectionData.Instance))
                    {
                        Provisioning.DatabaseCall.ConnectionData = new ConnectionDataAttrs(DefaultConnection);
                    }
                }

                provParams = ConfigurationReader.GetProvisioningParameters(Provisioning);
            }

            if (provParams != null && provParams.Any())
            {
                if (Parameters == null)
                    Parameters = new Dictionary<string, SqlParameter>();

                // Provisioning values overwrite configured parameters that have the same name.
                foreach (var param in provParams)
                {
                    if (!Parameters.ContainsKey(param.Key))
                        Parameters.Add(param.Key, param.Value);
                    else
                        Parameters[param.Key] = param.Value;
                }
            }
        }

        /// <summary>
        /// Messages are dropped when messaging is disabled, when the text is blank or when nobody
        /// subscribes.
        /// </summary>
        private void SendMessage(string message, LogType type = LogType.Info, string fileName = null, bool isLast = false)
        {
            if (isMessagingDisabled) return;

            if (string.IsNullOrWhiteSpace(message)) return;

            if (Message != null)
            {
                // The sender is the Task type rather than this instance.
                Message(typeof(Task), new Message
                {
                    LogMessage = message,
                    LogType = type,
                    FileName = fileName,
                    IsLast = isLast
                });
            }
        }

        private void CallSendMessageFromAnotherHandler(object source, Message message)
        {
            // IsLast is not passed on, so forwarded operation messages always arrive with it
            // false.
            SendMessage(message.LogMessage, message.LogType, message.FileName);
        }

        private void SendPercentage(float percentage)
        {
            // Unlike SendMessage, this ignores the disable-messaging setting.
            if (MessagePercentage != null)
            {
                MessagePercentage(this, new Message
                {
                    Percentage = percentage
                });
            }
        }

        private void CallSendPercentageFromAnotherHandler(object source, Message message)
        {
            SendPercentage(message.Percentage);
        }

        /// <summary>
        /// Returns true when the operation should be skipped.
        /// </summary>
        private bool CheckOperationExecuteCondition(ExecuteCondition executeCondition, Operation operation)
        {
            var shouldSkipIteration = false;

            if (executeCondition == null || (executeCondition.OperationCondition == null && executeCondition.ParameterConditions == null))
                return shouldSkipIteration;

            if (executeCondition.OperationCondition != null)
            {
                // The source is looked up by name among this task's operations. If no operation
                // matches, or the type is not IsNull, this part never causes a skip.
                var currentOperation = Operations.FirstOrDefault(el => el.Name == operation.ExecuteCondition.OperationCondition.Source);
                if (currentOperation != null && operation.ExecuteCondition.OperationCondition.ConditionType == OperationConditionType.IsNull)
                    if (currentOperation.Result?.Report?.DataSetResponse == null)
                        shouldSkipIteration = true;
            }

            // Parameter conditions are ignored entirely when Parameters is null or empty.
            if (executeCondition.ParameterConditions != null && executeCondition.ParameterConditions.Count > 0 && Parameters != null && Parameters.Count > 0)
            {
                var isConditionEvaluated = false;
                foreach (var item in executeCondition.ParameterConditions)
                {
                    // A missing key yields the default pair, whose null key causes this condition
                    // to be passed over.
                    var parameter = Parameters.FirstOrDefault(el => el.Key == item.Name);
                    if (!string.IsNullOrWhiteSpace(parameter.Key) && !string.IsNullOrWhiteSpace(item.ConditionOperator))
                    {
                        switch (item.ConditionOperator)
                        {
                            case "IsNull":
                                // IsNull asks for a skip when the parameter holds null or DBNull.
                                if (parameter.Value.Value == null || parameter.Value.Value == DBNull.Value)
                                    shouldSkipIteration = true;
                                else
                                    isConditionEvaluated = true;
                                break;
                            case "IsNotNull":
                                // IsNotNull is the inverse and asks for a skip when the parameter
                                // holds a value.
                                if (parameter.Value.Value == null || parameter.Value.Value == DBNull.Value)
                                    isConditionEvaluated = true;
                                else
                                    shouldSkipIteration = true;
                                break;
                            default:
                                var left = parameter.Value.Value != null ? parameter.Value.Value.ToString() : null;
                                // A numeric value is used bare and anything else is quoted. For
                                // example, 5 with ">" and "3" gives "5>3", which is true and so
                                // skips. "abc" with "==" and "'abc'" gives "'abc'=='abc'", and a
                                // null value becomes "''".
                                var e = new NCalc.Expression((decimal.TryParse(left, out var number) ? left : "'" + left + "'") + item.ConditionOperator + item.Value);
                                // A result that does not convert to a boolean counts as false, so
                                // the operation runs.
                                if (DataConverter.ToBoolean(e.Evaluate(), false))
                                    shouldSkipIteration = true;
                                else
                                    isConditionEvaluated = true;
                                break;
                        }

                        // The first applicable condition that does not call for a skip ends the
                        // loop and clears the flag, including a skip set by the operation
                        // condition. A skip therefore stands only if no applicable condition came
                        // out false.
                        if (isConditionEvaluated)
                        {
                            shouldSkipIteration = false;
                            break;
                        }
                    }
                }
            }

            return shouldSkipIteration;
        }
    }
}
