/*
 * Turns an operation's XML configuration into a concrete operation object and gives every
 * operation a shared way to report messages and progress. CreateFromConfiguration resolves the
 * operation class by name, first with Type.GetType and then by scanning DLLs on disk. It invokes
 * the class's (XmlNode, Task) constructor, then fills in name, assert, execute condition,
 * validation flag, responsible and recurrence from the same XML through the static Read helpers.
 * The constructor stores the configuration and task before calling the subclass's
 * ReadConfiguration. Subclasses do their work in Execute and report through SendMessage and
 * SendPercentage, which raise the Message and MessagePercentage events.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Logger;
using SELDANOR.Messager;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Condition;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Tasks.RunOperation;
using SELDANOR.Tasks.Entities.Recurrence;

namespace SELDANOR.Tasks.Operations
{
    /// <summary>
    /// Operations interface.
    /// </summary>
    public abstract class BaseOperation
    {
        /// <summary>
        /// The base assembly namespace
        /// </summary>
        private static string baseAssemblyNamespace = ConfigurationManager.AppSettings["APP:BaseAssemblyNamespace"];

        /// <summary>
        /// The DLL search pattern
        /// </summary>
        private static string dllSearchPattern = ConfigurationManager.AppSettings["APP:DllSearchPattern"];

        /// <summary>
        /// Gets a value indicating whether [validate only].
        /// </summary>
        /// <value>
        /// <c>true</c> if [validate only]; otherwise, <c>false</c>.
        /// </value>
        public bool ValidateOnly { get; set; }

        /// <summary>
        /// Gets or sets the responsible.
        /// </summary>
        /// <value>
        /// The responsible.
        /// </value>
        public Responsible Responsible { get; set; }

        /// <summary>
        /// Gets the name of the operation configuration used to create the operation.
        /// </summary>
        /// <value>
        /// The name of the operation configuration.
        /// </value>
        public XmlNode Configuration { get; private set; }

        /// <summary>
        /// Gets the assert.
        /// </summary>
        /// <value>
        /// The assert.
        /// </value>
        public Assert Assert { get; set; }

        /// <summary>
        /// Gets the execute condition.
        /// </summary>
        /// <value>
        /// The execute condition.
        /// </value>
        public ExecuteCondition ExecuteCondition { get; set; }

        /// <summary>
        /// Gets the frequency.
        /// </summary>
        /// <value>
        /// The frequency.
        /// </value>
        public Frequency Frequency { get; set; }

        /// <summary>
        /// Gets the name of the operation.
        /// </summary>
        /// <value>
        /// The name of the operation.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the result of the operation.
        /// </summary>
        /// <value>
        /// The result of the operation.
        /// </value>
        public BaseOperationResult Result { get; internal set; }

        /// <summary>
        /// Gets or sets the file streams.
        /// </summary>
        /// <value>
        /// The file streams.
        /// </value>
        public Dictionary<string, Stream> FileStreams { get; set; }

        /// <summary>
        /// The task
        /// </summary>
        public Task Task { get; private set; }

        /// <summary>
        /// Gets or sets the do after.
        /// </summary>
        /// <value>
        /// The do after.
        /// </value>
        public Func<BaseOperation, bool> DoAfter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is blocking.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is blocking; otherwise, <c>false</c>.
        /// </value>
        public bool IsBlocking { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Operation" /> class.
        /// </summary>
        /// <param name="configuration">The name of the operation configuration.</param>
        public BaseOperation(XmlNode configuration, Task task)
        {
            // Configuration and Task are assigned before ReadConfiguration runs because subclass
            // overrides read them; calling it earlier would hand the override null values.
            Configuration = configuration;
            this.Task = task;
            IsBlocking = false;

            // ReadConfiguration is dispatched to the subclass override from this base constructor,
            // so it runs before the subclass constructor body and also before
            // CreateFromConfiguration sets Name, Assert, ExecuteCondition, ValidateOnly and
            // Frequency, which are therefore still unset inside it.
            ReadConfiguration();

            // The XPath begins with //, so it matches the first IsBlocking element anywhere in the
            // owning document, not only under this node; Convert.ToBoolean throws FormatException
            // for text that is not a boolean literal.
            var isBlockingNode = Configuration.SelectSingleNode("//IsBlocking");
            if (isBlockingNode != null)
            {
                IsBlocking = Convert.ToBoolean(isBlockingNode.InnerText);
            }

            // The DEFAULT:ResponsibleName and DEFAULT:ResponsibleEmail app settings are used only
            // when ReadConfiguration left Responsible unset.
            if (this.Responsible == null)
            {
                this.Responsible = new Responsible(ConfigurationManager.AppSettings["DEFAULT:ResponsibleName"], ConfigurationManager.AppSettings["DEFAULT:ResponsibleEmail"]);
            }

        }

        /// <summary>
        /// Creates the operation from provided configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>
        /// An instance of BaseOperation.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">configuration</exception>
        public static BaseOperation CreateFromConfiguration(XmlNode configuration, Task task)
        {
            // Failures come in two kinds: ArgumentNullException for a null node, and
            // HandledException when the Type attribute, the class or its (XmlNode, Task)
            // constructor cannot be found.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            var operationTypeE = configuration.Attributes["Type"];
            if (operationTypeE == null || string.IsNullOrWhiteSpace(operationTypeE.Value))
            {
                throw new HandledException("Operation type is not specified.");
            }

            // The namespace falls back to SELDANOR.Tasks when the APP:BaseAssemblyNamespace
            // setting is absent or blank, and the fallback is stored in the static field for later
            // calls.
            if (string.IsNullOrWhiteSpace(baseAssemblyNamespace))
            {
                baseAssemblyNamespace = "SELDANOR.Tasks";
            }

            // Example: a Type attribute of UploadToFTP with the default namespace gives
            // SELDANOR.Tasks.Operations.UploadToFTPOperation.
            var operationTypeName = baseAssemblyNamespace + ".Operations." + operationTypeE.Value + "Operation";

            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and mscorlib, so classes in other assemblies are found only by the DLL
            // scan, which matches on the simple class name alone.
            var type = Type.GetType(operationTypeName);
            if (type == null)
            {
                type = SearchDllsForOperation(operationTypeE.Value + "Operation");

                if (type == null)
                {
                    throw new HandledException("Unable to identify operation type " + operationTypeName);
                }
            }

            // Every operation class needs a public instance constructor taking exactly (XmlNode,
            // Task), since GetConstructor with a type array looks only at public instance
            // constructors.
            var constructor = type.GetConstructor(new[] { typeof(XmlNode), typeof(Task) });
            if (constructor == null)
            {
                throw new HandledException("Unable to get default operation constructor.");
            }

            // Invoking the constructor runs ReadConfiguration, so exceptions thrown there reach
            // the caller wrapped in a TargetInvocationException.
            var instance = constructor.Invoke(new object[] { configuration, task }) as BaseOperation;

            // From here on, properties are filled in after construction; Name stays null when the
            // Name attribute is missing or blank.
            var nameE = configuration.Attributes["Name"];
            if (nameE != null && !string.IsNullOrWhiteSpace(nameE.Value))
            {
                instance.Name = nameE.Value;
            }

            // Like the other lookups here, //Assert searches the whole owning document, and an
            // Assert element whose inner XML is blank is treated as absent.
            var assertNode = configuration.SelectSingleNode("//Assert");
            if (assertNode != null && !string.IsNullOrWhiteSpace(assertNode.InnerXml))
            {
                instance.Assert = ReadAssert(assertNode);
            }

            var executeConditionNode = configuration.SelectSingleNode("//ExecuteCondition");
            if (executeConditionNode != null && !string.IsNullOrWhiteSpace(executeConditionNode.InnerText))
            {
                instance.ExecuteCondition = ReadExecuteCondition(executeConditionNode);
            }

            // bool.Parse accepts only true or false, ignoring case, and throws FormatException for
            // anything else.
            var onlyValidate = configuration.Attributes["OnlyValidate"];
            if (onlyValidate != null && !string.IsNullOrWhiteSpace(onlyValidate.Value))
            {
                instance.ValidateOnly = bool.Parse(onlyValidate.Value);
            }

            // A Responsible element replaces whatever the constructor chose. Its FullName and
            // Email elements must both exist, because their InnerText is read straight from the
            // lookups.
            var responsibleNode = configuration.SelectSingleNode("//Responsible");
            if (responsibleNode != null)
            {
                var fullName = responsibleNode.SelectSingleNode("//FullName").InnerText;
                var email = responsibleNode.SelectSingleNode("//Email").InnerText;
                instance.Responsible = new Responsible(fullName, email);
            }

            if (instance.Responsible == null)
            {
                instance.Responsible = new Responsible(ConfigurationManager.AppSettings["DEFAULT:ResponsibleName"], ConfigurationManager.AppSettings["DEFAULT:ResponsibleEmail"]);
            }

            // Frequency stays null when there is no Recurrence element or its inner XML is blank,
            // so ReadRecurrence is never handed null from here.
            var recurrenceNode = configuration.SelectSingleNode("//Recurrence");
            if (recurrenceNode != null && !string.IsNullOrWhiteSpace(recurrenceNode.InnerXml))
            {
                instance.Frequency = ReadRecurrence(recurrenceNode);
            }

            return instance;
        }

        /// <summary>
        /// Reads the assert.
        /// </summary>
        /// <param name="assertNode">The assert node.</param>
        /// <returns>An instance of Assert.</returns>
        public static Assert ReadAssert(XmlNode assertNode)
        {
            // Returns null for a null node, and also when the document holds no
            // Assert/VerifyEquality/ExpectedResult, even if a CleanUp section exists.
            if (assertNode == null)
            {
                return null;
            }

            // Every path in this method is absolute from the document root, so the passed node
            // matters only for the null check above.
            var expectedValue = assertNode.SelectSingleNode("//Assert/VerifyEquality/ExpectedResult");
            if (expectedValue == null)
            {
                return null;
            }
            var assert = new Assert();
            var databaseCall = assertNode.SelectSingleNode("//Assert/VerifyEquality/ExpectedResult/DatabaseCall");
            // A DatabaseCall child under ExpectedResult takes precedence: the element's text is
            // then not stored in ExpectedResult, and the call's provider, connection and query are
            // recorded instead.
            if (databaseCall != null)
            {
                assert.DatabaseCall = new DatabaseCall();
                // Provider stays unset without the attribute, and ConnectionData stays unset when
                // ConnectionString is missing or blank.
                var provider = databaseCall.Attributes["Provider"];
                if (provider != null)
                {
                    assert.DatabaseCall.Provider = provider.Value;
                }

                var connDataNode = databaseCall.SelectSingleNode("//Assert/VerifyEquality/ExpectedResult/DatabaseCall/ConnectionString");
                if (connDataNode != null && !string.IsNullOrWhiteSpace(connDataNode.InnerText))
                {
                    assert.DatabaseCall.ConnectionData = new ConnectionDataAttrs(connDataNode.InnerText);
                }

                var queryNode = databaseCall.SelectSingleNode("//Assert/VerifyEquality/ExpectedResult/DatabaseCall/Query");
                // A Query element with non-blank text and a Type attribute is mandatory inside the
                // DatabaseCall; without one the whole read fails with ArgumentNullException naming
                // //Query.
                if (queryNode == null || string.IsNullOrWhiteSpace(queryNode.InnerText) || queryNode.Attributes["Type"] == null)
                {
                    throw new ArgumentNullException("//Query");
                }

                // Type is parsed by EnumUtil.ParseEnum against CommandType (Text, StoredProcedure
                // or TableDirect), with CommandType.Text passed as the default argument.
                assert.DatabaseCall.Query = new Query()
                {
                    Type = EnumUtil.ParseEnum<CommandType>(queryNode.Attributes["Type"].Value, CommandType.Text),
                    Content = queryNode.InnerText
                };


            }
            else
            {
                assert.ExpectedResult = expectedValue.InnerText;
            }

            // CleanUp is optional and independent of which ExpectedResult form was used; when
            // present it follows the same Provider, ConnectionString and mandatory Query rules as
            // above.
            var cleanUpNode = assertNode.SelectSingleNode("//Assert/CleanUp/DatabaseCall");
            if (cleanUpNode != null)
            {
                assert.CleanUp = new CleanUp();
                assert.CleanUp.DatabaseCall = new DatabaseCall();
                var provider = cleanUpNode.Attributes["Provider"];
                if (provider != null)
                {
                    assert.CleanUp.DatabaseCall.Provider = provider.Value;
                }

                var connDataNode = cleanUpNode.SelectSingleNode("//Assert/CleanUp/DatabaseCall/ConnectionString");
                if (connDataNode != null && !string.IsNullOrWhiteSpace(connDataNode.InnerText))
                {
                    assert.CleanUp.DatabaseCall.ConnectionData = new ConnectionDataAttrs(connDataNode.InnerText);
                }

                var queryNode = cleanUpNode.SelectSingleNode("//Assert/CleanUp/DatabaseCall/Query");
                if (queryNode == null || string.IsNullOrWhiteSpace(queryNode.InnerText) || queryNode.Attributes["Type"] == null)
                {
                    throw new ArgumentNullException("//Query");
                }

                assert.CleanUp.DatabaseCall.Query = new Query()
                {
                    Type = EnumUtil.ParseEnum<CommandType>(queryNode.Attributes["Type"].Value, CommandType.Text),
                    Content = queryNode.InnerText
                };
            }

            // Settings is always created, so a returned Assert never has null Settings, even when
            // the XML has no Settings element.
            assert.Settings = new AssertSettings();

            var deleteGeneratedFilesNode = assertNode.SelectSingleNode("//Assert/Settings/DeleteGeneratedFiles");
            if (deleteGeneratedFilesNode != null && !string.IsNullOrWhiteSpace(deleteGeneratedFilesNode.InnerText))
            {
                assert.Settings.DeleteGeneratedFiles = DataConverter.ToBoolean(deleteGeneratedFilesNode.InnerText, false);
            }

            return assert;
        }

        /// <summary>
        /// Reads the execute condition.
        /// </summary>
        /// <param name="executeConditionNode">The execute condition node.</param>
        /// <returns>An instance of ExecuteCondition.</returns>
        public static ExecuteCondition ReadExecuteCondition(XmlNode executeConditionNode)
        {
            // Any non-null node yields a non-null ExecuteCondition, even one with neither an
            // Operation nor a Parameter element, in which case both parts stay unset.
            if (executeConditionNode == null)
            {
                return null;
            }

            var excuteCondition = new ExecuteCondition();

            // OperationCondition is created whenever an Operation element exists; Source and
            // ConditionType keep their defaults when the matching child is missing or blank, and
            // OperationConditionType.Any is passed to ParseEnum as the fallback.
            if (executeConditionNode.SelectSingleNode("//ExecuteCondition/Operation") != null)
            {
                excuteCondition.OperationCondition = new OperationCondition();

                var sourceNode = executeConditionNode.SelectSingleNode("//ExecuteCondition/Operation/Source");
                if (sourceNode != null && !string.IsNullOrWhiteSpace(sourceNode.InnerText))
                {
                    excuteCondition.OperationCondition.Source = sourceNode.InnerText;
                }

                var conditionNode = executeConditionNode.SelectSingleNode("//ExecuteCondition/Operation/Condition");
                if (conditionNode != null && !string.IsNullOrWhiteSpace(conditionNode.InnerText))
                {
                    excuteCondition.OperationCondition.ConditionType = EnumUtil.ParseEnum<OperationConditionType>(conditionNode.InnerText, OperationConditionType.Any);
                }
            }

            // ParameterConditions stays null when there are no Parameter elements, but becomes an
            // empty list if every Parameter is dropped by the filter below.
            var parametersNodes = executeConditionNode.SelectNodes("//ExecuteCondition/Parameter");
            if (parametersNodes != null && parametersNodes.Count > 0)
            {
                excuteCondition.ParameterConditions = new List<ParameterCondition>();

                foreach (XmlNode pn in parametersNodes)
                {
                    var paramCondition = new ParameterCondition();

                    // Name, Operator and Value are relative paths, so each is looked up under its
                    // own Parameter element, unlike the document-wide paths elsewhere; blank text
                    // becomes null.
                    var nameNode = pn.SelectSingleNode("Name");
                    paramCondition.Name = nameNode != null && !string.IsNullOrWhiteSpace(nameNode.InnerText) ? nameNode.InnerText : null;

                    var operatorNode = pn.SelectSingleNode("Operator");
                    paramCondition.ConditionOperator = operatorNode != null && !string.IsNullOrWhiteSpace(operatorNode.InnerText) ? operatorNode.InnerText : null;

                    var valueNode = pn.SelectSingleNode("Value");
                    paramCondition.Value = valueNode != null && !string.IsNullOrWhiteSpace(valueNode.InnerText) ? valueNode.InnerText : null;


                    // A parameter is kept only with both Name and Operator, while Value may remain
                    // null; a Parameter without an Operator is skipped without any error.
                    if (!string.IsNullOrWhiteSpace(paramCondition.Name) && !string.IsNullOrWhiteSpace(paramCondition.ConditionOperator))
                    {
                        excuteCondition.ParameterConditions.Add(paramCondition);
                    }
                }

            }

            return excuteCondition;
        }

        /// <summary>
        /// Reads the recurrence node.
        /// </summary>
        /// <param name="recurrenceNode">The recurrence node.</param>
        /// <returns>
        /// An instance of Frequency.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// //Recurrence/Frequency
        /// or
        /// //Recurrence/StartDate
        /// </exception>
        public static Frequency ReadRecurrence(XmlNode recurrenceNode)
        {
            // Repeat starts true and is turned off only by a null node or by an Enabled attribute
            // whose value converts to false; a missing or blank Enabled leaves it true.
            var frequencyObject = new Frequency();

            frequencyObject.Repeat = true;
            if (recurrenceNode == null)
            {
                frequencyObject.Repeat = false;
                return frequencyObject;
            }

            // The Frequency element must carry a Type attribute, and Interval is read from it
            // directly, so that attribute has to be present as well.
            var frequencyNode = recurrenceNode.SelectSingleNode("//Recurrence/Frequency");
            if (frequencyNode == null || frequencyNode.Attributes["Type"] == null)
            {
                throw new ArgumentNullException("//Recurrence/Frequency");
            }
            frequencyObject.Type = EnumUtil.ParseEnum<RecurrenceType>(frequencyNode.Attributes["Type"].Value, RecurrenceType.None);
            frequencyObject.Interval = DataConverter.ToInt32(frequencyNode.Attributes["Interval"].Value, 0);

            // StartDate must carry both Value and Hour attributes, otherwise ArgumentNullException
            // naming //Recurrence/StartDate is thrown.
            var startDateNode = recurrenceNode.SelectSingleNode("//Recurrence/StartDate");
            if (startDateNode == null || startDateNode.Attributes["Value"] == null || startDateNode.Attributes["Hour"] == null)
            {
                throw new ArgumentNullException("//Recurrence/StartDate");
            }

            frequencyObject.StartDate = DataConverter.ToDateTime(startDateNode.Attributes["Value"].Value, DateTime.Now);
            // Hour is split on the colon and needs at least two parts: 08:30 gives hour 8 and
            // minute 30, so StartHour becomes 08:30:00; text without a colon fails with
            // IndexOutOfRangeException.
            var startHourValue = startDateNode.Attributes["Hour"].Value.Split(':');
            var startHour = DataConverter.ToInt32(startHourValue[0], 0);
            var startMinute = DataConverter.ToInt32(startHourValue[1], 0);
            frequencyObject.StartHour = new TimeSpan(startHour, startMinute, 0);
            // EndDate is optional and is assigned only when the element has a non-blank Value
            // attribute.
            var endDateNode = recurrenceNode.SelectSingleNode("//Recurrence/EndDate");
            if (endDateNode != null && endDateNode.Attributes["Value"] != null && !string.IsNullOrWhiteSpace(endDateNode.Attributes["Value"].Value))
            {
                frequencyObject.EndDate = DataConverter.ToNullableDateTime(endDateNode.Attributes["Value"].Value);
            }

            // Example: Enabled="false" turns Repeat off even though the Frequency and StartDate
            // were read successfully above.
            if (recurrenceNode.Attributes["Enabled"] != null && !string.IsNullOrWhiteSpace(recurrenceNode.Attributes["Enabled"].Value) &&
                !DataConverter.ToBoolean(recurrenceNode.Attributes["Enabled"].Value, true))
            {
                frequencyObject.Repeat = false;
            }

            return frequencyObject;
        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        /// <returns>Returns the result of the operation.</returns>
        public abstract BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null);

        /// <summary>
        /// Reads the configuration.
        /// </summary>
        public abstract void ReadConfiguration();


        /// <summary>
        /// Generates the report.
        /// </summary>
        /// <returns>An instance of BaseOperationReport.</returns>
        public virtual BaseOperationReport GenerateReport()
        {
            // The base yields null; subclasses that produce a report override this.
            return null;
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="isLast">if set to <c>true</c> [is last].</param>
        public void SendMessage(string message, LogType type = LogType.Info, string fileName = null, bool isLast = false)
        {
            // Blank or whitespace messages are dropped before any subscriber sees them, and with
            // no subscriber the call does nothing.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }
            if (Message != null)
            {
                Message(this, new Message()
                {
                    LogMessage = message,
                    LogType = type,
                    FileName = fileName,
                    IsLast = isLast
                });
            }
        }

        /// <summary>
        /// Calls the send message from another handler.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="message">The message.</param>
        public void CallSendMessageFromAnotherHandler(object source, Message message)
        {
            // Has the MessageHandler signature, so it can be attached to another component's event
            // to relay its messages through this operation's Message event; IsLast is not passed
            // on, so relayed messages carry false.
            SendMessage(message.LogMessage, message.LogType, message.FileName);
        }

        /// <summary>
        /// Sends the percentage.
        /// </summary>
        /// <param name="percentage">The percentage.</param>
        internal void SendPercentage(float percentage)
        {
            // The raised Message carries only Percentage; its other fields keep their defaults.
            if (MessagePercentage != null)
            {
                MessagePercentage(this, new Message()
                {
                    Percentage = percentage
                });
            }
        }

        /// <summary>
        /// Calls the send percentage from another handler.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="message">The message.</param>
        public void CallSendPercentageFromAnotherHandler(object source, Message message)
        {
            // Progress counterpart of the message relay above, for subscribing to another
            // component's percentage events.
            SendPercentage(message.Percentage);
        }

        /// <summary>
        /// Searches the DLLS for operation.
        /// </summary>
        /// <param name="operationTypeName">Name of the operation type.</param>
        /// <returns></returns>
        public static Type SearchDllsForOperation(string operationTypeName)
        {
            // Falls back to SELDANOR*.dll when APP:DllSearchPattern is absent or blank, storing
            // the fallback in the static field for later calls.
            if (string.IsNullOrWhiteSpace(dllSearchPattern))
            {
                dllSearchPattern = "SELDANOR*.dll";
            }

            // The scan covers AssemblyHelpers.AssemblyDirectory and all its subdirectories, and
            // each candidate file is loaded into the process with Assembly.LoadFrom, whether or
            // not it holds a match.
            var files = Directory.GetFiles(AssemblyHelpers.AssemblyDirectory, dllSearchPattern, SearchOption.AllDirectories);
            if (files != null)
            {
                foreach (var fileName in files)
                {
                    // A match is a class whose simple name equals operationTypeName and which
                    // derives from BaseOperation; namespaces are ignored, so the first such class
                    // in file enumeration order wins.
                    var type = Assembly.LoadFrom(fileName).GetTypes().FirstOrDefault(t => t.IsClass && t.Name == operationTypeName && t.IsSubclassOf(typeof(BaseOperation)));

                    if (type != null)
                    {
                        return type;
                    }
                }
            }

            // A null return makes CreateFromConfiguration throw its unable-to-identify
            // HandledException.
            return null;
        }

        /// <summary>
        /// Raised by SendMessage with log text, type, file name and the last-message flag.
        /// </summary>
        public event MessageHandler Message;

        /// <summary>
        /// Raised by SendPercentage with a progress value only.
        /// </summary>
        public event MessageHandler MessagePercentage;

        /// <summary>
        /// Shared signature for both events and for the relay methods above.
        /// </summary>
        public delegate void MessageHandler(object source, Message e);

    }
}
