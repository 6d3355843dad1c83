/*
 * Turns a task configuration XML string into a Task. Parameters are read first, then the
 * provisioning database call and the Verbose flag. Next come the root's ExternalId, UserId,
 * CompanyId and ApplicationId attributes, each of which also fills a same-named parameter that was
 * declared without a value. Finally, each Operations child that is not a comment and not an
 * excluded type becomes a BaseOperation, which may be loaded from an external file.
 * GetProvisioningParameters is called separately with a Provisioning built here and passes its
 * database call to ParametersReader.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Operations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;

namespace SELDANOR.Tasks
{
    public static class ConfigurationReader
    {
        public static Task Read(string configuration)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the configuration are not
            // fetched while loading.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(configuration);

            // The overrides below depend on Parameters being filled first. They replace only
            // entries whose value is still DBNull, which ReadParameters sets when an element's
            // text is blank.
            Task task = new Task(null);
            // read parameters
            task.Parameters = ReadParameters(xmlDocument);

            // read provisioning
            task.Provisioning = ReadProvisioning(xmlDocument);

            // set verbose
            task.Verbose = IsVerboseEnabled(xmlDocument);

            // set parameter TaskId if defined in parameters
            if (task.Parameters.ContainsKey("TaskId") && task.Parameters["TaskId"].Value == DBNull.Value)
            {
                // task.Id comes from the Task constructor. The @-prefixed name matches what
                // ReadParameters builds, while the dictionary key stays without the @.
                task.Parameters["TaskId"] = new SqlParameter("@TaskId", task.Id);
            }

            // read ScheduledTaskId
            task.ExternalId = GetGuidValueFromXmlElementAttribute(xmlDocument.DocumentElement, "ExternalId");
            // ExternalId feeds the ScheduledTaskId parameter. When the attribute is missing, the
            // parameter receives a null Guid? value.
            if (task.Parameters.ContainsKey("ScheduledTaskId") && task.Parameters["ScheduledTaskId"].Value == DBNull.Value)
            {
                task.Parameters["ScheduledTaskId"] = new SqlParameter("@ScheduledTaskId", task.ExternalId);
            }

            // read UserId
            task.UserId = GetGuidValueFromXmlElementAttribute(xmlDocument.DocumentElement, "UserId");
            if (task.Parameters.ContainsKey("UserId") && task.Parameters["UserId"].Value == DBNull.Value)
            {
                task.Parameters["UserId"] = new SqlParameter("@UserId", task.UserId);
            }

            // read CompanyId
            task.CompanyId = GetGuidValueFromXmlElementAttribute(xmlDocument.DocumentElement, "CompanyId");
            if (task.Parameters.ContainsKey("CompanyId") && task.Parameters["CompanyId"].Value == DBNull.Value)
            {
                task.Parameters["CompanyId"] = new SqlParameter("@CompanyId", task.CompanyId);
            }

            // read ApplicationId
            task.ApplicationId = GetGuidValueFromXmlElementAttribute(xmlDocument.DocumentElement, "ApplicationId");
            if (task.Parameters.ContainsKey("ApplicationId") && task.Parameters["ApplicationId"].Value == DBNull.Value)
            {
                task.Parameters["ApplicationId"] = new SqlParameter("@ApplicationId", task.ApplicationId);
            }

            // find all operations to set
            var operations = xmlDocument.SelectSingleNode("//Operations");
            // SelectSingleNode with //Operations takes the first Operations element anywhere in
            // the document, and the exception is raised only when none exists.
            if (operations == null)
            {
                throw new HandledException("Operations node not defined or defined multiple times.");
            }
            // operationIndex counts only operations that reach creation, because comments and
            // excluded types skip the increment. The error message shows it one-based, so a
            // failure on the third created operation reports 3.
            int operationIndex = 0;
            foreach (XmlNode operation in operations.ChildNodes)
            {
                // exclude comments
                if (operation.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }

                // A deep copy of the inline node is what gets passed on, unless ExternalPath
                // replaces it.
                XmlNode operationToAdd = operation.CloneNode(true);
                string operationType = operation.Attributes["Type"].Value;
                // The Type attribute is read before anything else. Types listed in
                // Constants.OperationTypesToExclude are dropped before any external file is
                // loaded.
                if (Constants.OperationTypesToExclude.Any(el => el == operationType))
                {
                    continue;
                }

                #region get operation ExternalPath
                var externalPathAttribute = operation.Attributes["ExternalPath"];
                if (externalPathAttribute != null)
                {
                    // The root element of the external file replaces the inline node entirely, so
                    // no other attribute of the inline element reaches the operation.
                    operationToAdd = LoadFromExternalFile(externalPathAttribute.Value);
                }
                #endregion

                #region create operation and add to collection
                // CreateFromConfiguration receives the task as well as the node. A null result
                // stops the whole read.
                BaseOperation baseOperation = BaseOperation.CreateFromConfiguration(operationToAdd, task);
                if (baseOperation == null)
                {
                    throw new HandledException("Unable to read operation with index" + (operationIndex + 1).ToString());
                }
                // Operations is created only when the first operation is added, so an Operations
                // node with no usable children leaves it as the Task constructor set it.
                if (task.Operations == null)
                {
                    task.Operations = new OperationCollection();
                }
                task.Operations.Add(baseOperation);
                #endregion

                operationIndex++;
            }

            return task;
        }

        /// <summary>
        /// Builds the parameter dictionary keyed by the bare Name attribute, with ParameterName
        /// carrying the @ prefix. It returns an empty dictionary when /Task/Parameters is absent.
        /// </summary>
        private static Dictionary<string, SqlParameter> ReadParameters(XmlDocument doc)
        {
            Dictionary<string, SqlParameter> parameters = new System.Collections.Generic.Dictionary<string, SqlParameter>();

            var parametersNode = doc.SelectSingleNode("/Task/Parameters");
            if (parametersNode != null)
            {
                foreach (XmlNode node in parametersNode.ChildNodes)
                {
                    // Provisioning sits inside Parameters but is read by ReadProvisioning, so it
                    // is skipped here.
                    if (node.NodeType == XmlNodeType.Comment || node.Name == "Provisioning")
                    {
                        continue;
                    }
                    SqlParameter parameterToAdd = new SqlParameter();
                    string name = XmlHelper.GetAttributeValue(node, "Name", null);
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        throw new HandledException("Parameter defined without Name attribute.");
                    }
                    parameterToAdd.ParameterName = "@" + name;
                    // DBNull marks an empty parameter, which Read later fills from task attributes
                    // for TaskId, ScheduledTaskId, UserId, CompanyId and ApplicationId.
                    parameterToAdd.Value = DBNull.Value;
                    if (!string.IsNullOrWhiteSpace(node.InnerText))
                    {
                        string value = node.InnerText;

                        // if value is date and :: then take today date and append time.
                        if (string.Equals(XmlHelper.GetAttributeValue(node, "Type", null), "datetime", StringComparison.OrdinalIgnoreCase))
                        {
                            // DateTime.Parse uses the current culture and gives today's date for a
                            // time-only string, so 08:30 becomes today's date followed by
                            // 08:30:00. Unparsable text throws FormatException and aborts the
                            // read.
                            value = DateTime.Parse(value).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }

                        parameterToAdd.Value = value;
                    }
                    // When a Name repeats, the first definition wins and later ones are silently
                    // dropped.
                    if (!parameters.ContainsKey(name))
                    {
                        parameters.Add(name, parameterToAdd);
                    }
                }
            }

            return parameters;
        }

        public static Dictionary<string, SqlParameter> GetProvisioningParameters(Provisioning provisioning)
        {
            Dictionary<string, SqlParameter> parameters = null;
            // Returns null, not an empty dictionary, when the call, its connection data or its
            // query is missing.
            if (provisioning.DatabaseCall == null || provisioning.DatabaseCall.ConnectionData == null || provisioning.DatabaseCall.Query == null)
            {
                return null;
            }

            if (provisioning != null && provisioning.DatabaseCall != null)
            {
                // The connection string gets a provider= prefix, which DatabaseReader.GetProvider
                // and CreateConnection read to choose between Oracle and OLE DB.
                string connectionString = DatabaseReader.AddProviderToConnectionString(provisioning.DatabaseCall.ConnectionData, provisioning.DatabaseCall.Provider);
                parameters = ParametersReader.GetParameters(connectionString, provisioning.DatabaseCall.Query);
            }

            return parameters;
        }

        private static Provisioning ReadProvisioning(XmlDocument doc)
        {
            // Always returns an instance. DatabaseCall stays unset when no Provisioning element
            // exists under a Parameters element.
            Provisioning provisioning = new Provisioning();

            XmlNode parametersNode = doc.SelectSingleNode("//Parameters/Provisioning");
            if (parametersNode != null)
            {
                #region databaseCall
                provisioning.DatabaseCall = new DatabaseCall();
                // Paths starting with // search from the document root, so the first DatabaseCall,
                // ConnectionString and Query in the whole document are used, not necessarily those
                // inside Provisioning.
                var providerAttribute = parametersNode.SelectSingleNode("//DatabaseCall").Attributes["Provider"];
                if (providerAttribute != null)
                {
                    provisioning.DatabaseCall.Provider = providerAttribute.Value;
                }
                var connectionString = parametersNode.SelectSingleNode("//ConnectionString");
                if (connectionString != null && !string.IsNullOrWhiteSpace(connectionString.InnerText))
                {
                    provisioning.DatabaseCall.ConnectionData = new ConnectionDataAttrs(connectionString.InnerText);
                }



                XmlNode queryNode = parametersNode.SelectSingleNode("//Query");
                // The query needs non-blank text and a Type attribute. EnumUtil.ParseEnum is given
                // CommandType.Text as its default value.
                if (queryNode == null || string.IsNullOrWhiteSpace(queryNode.InnerText) || queryNode.Attributes["Type"] == null)
                {
                    throw new ArgumentNullException("//Query");
                }
                provisioning.DatabaseCall.Query = new Query
                {
                    Type = EnumUtil.ParseEnum(queryNode.Attributes["Type"].Value, CommandType.Text),
                    Content = queryNode.InnerText
                };
                #endregion
            }

            return provisioning;
        }

        /// <summary>
        /// Resolves the path with PathUtil.GetWorkingPathOfFile, reads the whole file and returns
        /// its root element. A missing file or invalid XML raises the usual IO or XML exception.
        /// </summary>
        private static XmlNode LoadFromExternalFile(string externalPath)
        {
            externalPath = PathUtil.GetWorkingPathOfFile(externalPath);
            string fileContent = System.IO.File.ReadAllText(externalPath);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(fileContent);

            return doc.DocumentElement;
        }

        private static Guid? SetExternalId(XmlDocument doc)
        {
            var externalIdAttribute = doc.DocumentElement.Attributes["ExternalId"];
            if (externalIdAttribute == null)
            {
                return null;
            }

            return DataConverter.ToNullableGuid(externalIdAttribute.Value);
        }

        /// <summary>
        /// Returns null when the attribute is absent; otherwise conversion of its text is left to
        /// DataConverter.ToNullableGuid.
        /// </summary>
        private static Guid? GetGuidValueFromXmlElementAttribute(XmlElement xmlElement, string attributeName)
        {
            var externalIdAttribute = xmlElement.Attributes[attributeName];
            if (externalIdAttribute == null)
            {
                return null;
            }

            return DataConverter.ToNullableGuid(externalIdAttribute.Value);
        }

        /// <summary>
        /// Verbose is false for a null document, a root not named Task, or a missing or blank
        /// Verbose attribute. Otherwise DataConverter.ToBoolean decides, with false as its default.
        /// </summary>
        private static bool IsVerboseEnabled(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                return false;
            }

            var taskNode = xmlDocument.SelectSingleNode("/Task");
            if (taskNode == null)
            {
                return false;
            }

            var attrVerbose = taskNode.Attributes["Verbose"];
            if (attrVerbose == null || string.IsNullOrWhiteSpace(attrVerbose.InnerText))
            {
                return false;
            }



            return DataConverter.ToBoolean(attrVerbose.InnerText, false);
        }
    }
}
