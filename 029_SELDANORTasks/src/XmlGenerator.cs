/*
 * Turns a stored task, loaded by id through OperationsManager, into an XML string: a Task root
 * holding an optional Parameters node and an Operations node with one Operation element per task
 * operation. GenerateTaskXml drives the walk and, for each operation, fetches the type-specific
 * entity and passes it to the matching Create method, which builds child elements and appends them
 * to the node it is given. CreateDatabaseCall is the shared piece reused for parameter
 * provisioning, database operations, import and export sources and targets, file targets and
 * backups. Every method builds on the one XmlDocument passed along, since an element can only be
 * appended within the document that created it.
 */
using System;
using System.Linq;
using System.Xml;
using SELDANOR.Tasks.Model.Entities;

namespace SELDANOR.Tasks
{
    /// <summary>
    /// Has no fields; each method works only on its arguments, so one instance can serve many
    /// calls.
    /// </summary>
    public class XmlGenerator
    {
        /// <summary>
        /// Creates its own OperationsManager and uses it for the task and every operation lookup.
        /// The task is dereferenced without a null check, so GetTask must return a task for taskId.
        /// </summary>
        public string GenerateTaskXml(Guid taskId)
        {
            var xmlDoc = new XmlDocument();
            var operationsManager = new OperationsManager();

            // add root element
            var taskElement = xmlDoc.CreateElement("Task");
            // The Task element is the document root and every other node hangs below it, so it is
            // added first.
            xmlDoc.AppendChild(taskElement);

            #region Parameters

            var task = operationsManager.GetTask(taskId);

            // create the Parameters node
            if (task.Parameters != null && task.Parameters.Any())
            {
                // The Parameters wrapper is written only when the task has at least one parameter;
                // a null or empty list leaves it out.
                var parametersElement = xmlDoc.CreateElement("Parameters");
                taskElement.AppendChild(parametersElement);

                foreach (var parameter in task.Parameters)
                {
                    // Type ids are compared by Guid value. A Static parameter becomes a Parameter
                    // element with a Name attribute and its literal value as text; every other
                    // type id, not just Dynamic, takes the else branch.
                    if (parameter.TypeId == new Guid(XmlGeneratorConstants.ParameterTypes.Static))
                    {
                        var parameterElement = xmlDoc.CreateElement("Parameter");
                        parameterElement.SetAttribute("Name", parameter.Name);
                        parameterElement.InnerText = parameter.Value;
                        parametersElement.AppendChild(parameterElement);
                    }
                    else
                    {
                        // create provisioning node
                        var provisioningElement = xmlDoc.CreateElement("Provisioning");
                        // A non-static parameter is written as a Provisioning element holding a
                        // DatabaseCall built from parameter.Provisioning; its Name is not written
                        // here.
                        parametersElement.AppendChild(provisioningElement);

                        CreateDatabaseCall(xmlDoc, provisioningElement, parameter.Provisioning);
                    }
                }
            }

            #endregion Parameters


            #region Operations

            // create the operations node
            var operationsElement = xmlDoc.CreateElement("Operations");
            taskElement.AppendChild(operationsElement);

            // Operations is enumerated without a null check, so the task needs a non-null
            // collection; the Operations element is written even when it is empty.
            foreach (var operation in task.Operations)
            {
                // create operation node
                var operationElement = xmlDoc.CreateElement("Operation");
                // Name and Type are set before dispatch, so an operation whose TypeId matches no
                // branch still appears with these two attributes and no children.
                operationElement.SetAttribute("Name", operation.Name);
                operationElement.SetAttribute("Type", operation.TypeName);

                // Each branch loads the full type-specific entity by the operation's id and lets
                // its Create method add content under operationElement; the chain stops at the
                // first matching constant.
                if (operation.TypeId == new Guid(XmlGeneratorConstants.OperationTypes.DatabaseCall))
                {
                    CreateDatabaseCall(xmlDoc, operationElement, operationsManager.GetDatabaseCall(operation.Id, true));
                }
                else if (operation.TypeId == new Guid(XmlGeneratorConstants.OperationTypes.HttpCall))
                {
                    CreateHttpCall(xmlDoc, operationElement, operationsManager.GetHttpCall(operation.Id));
                }
                else if (operation.TypeId == new Guid(XmlGeneratorConstants.OperationTypes.Email))
                {
                    CreateEmail(xmlDoc, operationElement, operationsManager.GetEmail(operation.Id));
                }
                else if (operation.TypeId == new Guid(XmlGeneratorConstants.OperationTypes.Import))
                {
                    CreateImport(xmlDoc, operationElement, operationsManager.GetImport(operation.Id));
                }
                else if (operation.TypeId == new Guid(XmlGeneratorConstants.OperationTypes.Export))
                {
                    CreateExport(xmlDoc, operationElement, operationsManager.GetExport(operation.Id));
                }
                else if (operation.TypeId == new Guid(XmlGeneratorConstants.OperationTypes.DeleteFiles))
                {
                    CreateDeleteFiles(xmlDoc, operationElement, operationsManager.GetDeleteFilesOperation(operation.Id));
                }
                else if (operation.TypeId == new Guid(XmlGeneratorConstants.OperationTypes.DatabaseBackup))
                {
                    CreateDatabaseBackup(xmlDoc, operationElement, operationsManager.GetDatabaseBackup(operation.Id));
                }
                // Operation elements come out in the order of task.Operations.
                operationsElement.AppendChild(operationElement);
            }

            #endregion Operations

            // No XML declaration is added, so the string holds only the Task element and its
            // content.
            return xmlDoc.OuterXml.ToString();
        }

        #region Create DatabaseCall Node

        /// <summary>
        /// Writes a DatabaseCall element under parentNode with an optional Provider attribute, a
        /// ConnectionString child and a Query child carrying the query type name. databaseCall is
        /// dereferenced at once, so it must not be null.
        /// </summary>
        public void CreateDatabaseCall(XmlDocument xmlDoc, XmlNode parentNode, DatabaseCall databaseCall)
        {
            var databaseCallElem = xmlDoc.CreateElement("DatabaseCall");

            // Provider is written only when a provider id is set, and it carries the name, not the
            // id.
            if (databaseCall.ProviderId != null)
                databaseCallElem.SetAttribute("Provider", databaseCall.ProviderName);

            var dbConnElem = xmlDoc.CreateElement("ConnectionString");
            // ConnectionString is always present, even when it stays empty.
            databaseCallElem.AppendChild(dbConnElem);

            // Null counts as false: unless UseDefaultConnection is true, a connection string is
            // built from instance, database and credentials, so Instance "srv01" and Database
            // "Sales" give text starting "data source=srv01;initial catalog=Sales;persist security
            // info=True;user id=". When it is true the element stays empty.
            if (databaseCall.UseDefaultConnection == null || databaseCall.UseDefaultConnection == false)
            {
                dbConnElem.InnerText = "data source=" + databaseCall.Instance + ";initial catalog=" + databaseCall.Database + ";persist security info=True;user id=" + databaseCall.Username + ";password=" + databaseCall.Password;
            }

            var dbQueryElem = xmlDoc.CreateElement("Query");
            dbQueryElem.SetAttribute("Type", databaseCall.QueryTypeName);
            dbQueryElem.InnerText = databaseCall.Query;
            databaseCallElem.AppendChild(dbQueryElem);

            // The element is attached only after all its children exist.
            parentNode.AppendChild(databaseCallElem);
        }

        /// <summary>
        /// Writes an HttpCall element with a Method attribute, a Url child and, only when
        /// parameters exist, a Parameters list of Name attributes with values as text.
        /// </summary>
        public void CreateHttpCall(XmlDocument xmlDoc, XmlNode parentNode, HttpCall httpCall)
        {
            var httpCallElem = xmlDoc.CreateElement("HttpCall");
            httpCallElem.SetAttribute("Method", httpCall.MethodName);

            var httpUrlElem = xmlDoc.CreateElement("Url");
            httpUrlElem.InnerText = httpCall.Url;
            httpCallElem.AppendChild(httpUrlElem);

            // add parameters
            if (httpCall.Parameters != null && httpCall.Parameters.Any())
            {
                var httpParamsElem = xmlDoc.CreateElement("Parameters");
                foreach (var parameter in httpCall.Parameters)
                {
                    var httpParamElem = xmlDoc.CreateElement("Parameter");
                    httpParamElem.SetAttribute("Name", parameter.Name);
                    httpParamElem.InnerText = parameter.Value;
                    httpParamsElem.AppendChild(httpParamElem);
                }

                httpCallElem.AppendChild(httpParamsElem);
            }

            parentNode.AppendChild(httpCallElem);
        }

        /// <summary>
        /// Adds Sources and Settings directly under parentNode with no wrapping Email element.
        /// Sources lists each attached operation by name and is left out when there are none;
        /// Settings is always written.
        /// </summary>
        public void CreateEmail(XmlDocument xmlDoc, XmlNode parentNode, Email email)
        {
            // add data sources
            if (email.Operations != null && email.Operations.Any())
            {
                var sourcesElem = xmlDoc.CreateElement("Sources");
                foreach (var op in email.Operations)
                {
                    var sourceElem = xmlDoc.CreateElement("Source");
                    sourceElem.InnerText = op.Name;
                    sourcesElem.AppendChild(sourceElem);
                }

                parentNode.AppendChild(sourcesElem);
            }


            // add email settings
            var settingsElem = xmlDoc.CreateElement("Settings");

            // SendEmail and UseSSL are written through ToString and the other values as they are;
            // the children keep this fixed order.
            settingsElem.AppendChild(CreateNode(xmlDoc, "SendEmail", email.SendEmail.ToString()));

            settingsElem.AppendChild(CreateNode(xmlDoc, "From", email.From));
            settingsElem.AppendChild(CreateNode(xmlDoc, "To", email.To));
            settingsElem.AppendChild(CreateNode(xmlDoc, "Host", email.Host));
            settingsElem.AppendChild(CreateNode(xmlDoc, "Port", email.Port));
            settingsElem.AppendChild(CreateNode(xmlDoc, "Subject", email.Subject));
            settingsElem.AppendChild(CreateNode(xmlDoc, "Username", email.Username));
            settingsElem.AppendChild(CreateNode(xmlDoc, "Password", email.Password));
            settingsElem.AppendChild(CreateNode(xmlDoc, "UseSSL", email.UseSSL.ToString()));

            // Each error entry becomes its own WhenErrors sibling inside Settings with no wrapper,
            // so two entries give two WhenErrors elements.
            if (email.WhenErrors != null && email.WhenErrors.Any())
            {
                foreach (var error in email.WhenErrors)
                {
                    settingsElem.AppendChild(CreateNode(xmlDoc, "WhenErrors", error));
                }
            }

            parentNode.AppendChild(settingsElem);
        }

        /// <summary>
        /// Builds an import's Source element with its Type attribute plus, depending on the source
        /// type, a Target, file definitions, Settings and Columns, all under parentNode. Only the
        /// Database source constant selects a database-to-database import; any other id is treated
        /// as a file source.
        /// </summary>
        public void CreateImport(XmlDocument xmlDoc, XmlNode parentNode, Model.Entities.Import import)
        {
            var sourceElem = xmlDoc.CreateElement("Source");
            sourceElem.SetAttribute("Type", import.SourceTypeName);

            if (import.SourceTypeId == new Guid(XmlGeneratorConstants.SourceTypes.Database))
            {
                CreateDatabaseCall(xmlDoc, sourceElem, import.SourceDatabaseCall);

                // create target element
                var targetElem = xmlDoc.CreateElement("Target");
                // For a database source, the source DatabaseCall goes inside Source, and a
                // separate Target of Type Database holds the target DatabaseCall; Target is
                // attached to parentNode right away.
                targetElem.SetAttribute("Type", "Database");
                CreateDatabaseCall(xmlDoc, targetElem, import.TargetDatabaseCall);

                parentNode.AppendChild(targetElem);
            }
            else // source = File
            {
                // Only the Path constant writes FolderPath; any other path type id reads
                // FtpSource, which must then be non-null.
                if (import.SourcePathTypeId == new Guid(XmlGeneratorConstants.FilesSourceTypes.Path))
                {
                    var folderPathElem = xmlDoc.CreateElement("FolderPath");
                    folderPathElem.InnerText = import.Path;
                    sourceElem.AppendChild(folderPathElem);
                }
                else
                {
                    var ftpElem = xmlDoc.CreateElement("Ftp");

                    ftpElem.AppendChild(CreateNode(xmlDoc, "HostType", import.FtpSource.HostTypeName));
                    ftpElem.AppendChild(CreateNode(xmlDoc, "Host", import.FtpSource.Host));
                    ftpElem.AppendChild(CreateNode(xmlDoc, "RelativePath", import.FtpSource.RelativePath));
                    ftpElem.AppendChild(CreateNode(xmlDoc, "Username", import.FtpSource.Username));
                    ftpElem.AppendChild(CreateNode(xmlDoc, "Password", import.FtpSource.Password));

                    sourceElem.AppendChild(ftpElem);
                }

                // Files node
                if (import.Files != null && import.Files.Any())
                {
                    // One File element per import file; each is reloaded through GetFile by id to
                    // get its pattern, target, columns and settings.
                    var filesElem = xmlDoc.CreateElement("Files");

                    foreach (var file in import.Files)
                    {
                        var operationsManager = new OperationsManager();
                        var fileSource = operationsManager.GetFile(file.Id);

                        var fileElem = xmlDoc.CreateElement("File");
                        // The pattern goes in the FilePatternName attribute, and a DatabaseCall
                        // for FileTarget is written before the file's Columns and Settings.
                        fileElem.SetAttribute("FilePatternName", fileSource.FileName);

                        CreateDatabaseCall(xmlDoc, fileElem, fileSource.FileTarget);


                        // add columns for file
                        if (fileSource.Columns != null && fileSource.Columns.Any())
                        {
                            var columnsElem = xmlDoc.CreateElement("Columns");

                            // Name, Type and Alias are skipped when null or empty; the numeric and
                            // flag values are written from their ToString text, and ValidateCnp
                            // uses the attribute name ValidateCNP.
                            foreach (var column in fileSource.Columns)
                            {
                                var columnElem = xmlDoc.CreateElement("Column");

                                if (!string.IsNullOrEmpty(column.Name))
                                    columnElem.SetAttribute("Name", column.Name);

                                if (!string.IsNullOrEmpty(column.TypeName))
                                    columnElem.SetAttribute("Type", column.TypeName);

                                if (!string.IsNullOrEmpty(column.Scale.ToString()))
                                    columnElem.SetAttribute("Scale", column.Scale.ToString());

                                if (!string.IsNullOrEmpty(column.Precision.ToString()))
                                    columnElem.SetAttribute("Precision", column.Precision.ToString());

                                if (!string.IsNullOrEmpty(column.Alias))
                                    columnElem.SetAttribute("Alias", column.Alias);

                                if (!string.IsNullOrEmpty(column.Index.ToString()))
                                    columnElem.SetAttribute("Index", column.Index.ToString());

                                if (!string.IsNullOrEmpty(column.Required.ToString()))
                                    columnElem.SetAttribute("Required", column.Required.ToString());

                                if (!string.IsNullOrEmpty(column.ValidateCnp.ToString()))
                                    columnElem.SetAttribute("ValidateCNP", column.ValidateCnp.ToString());

                                columnsElem.AppendChild(columnElem);
                            }

                            fileElem.AppendChild(columnsElem);
                        }


                        // add settings for file
                        if (fileSource.Settings != null && fileSource.Settings.Any())
                        {
                            var fileSettingsElem = xmlDoc.CreateElement("Settings");

                            foreach (var setting in fileSource.Settings)
                            {
                                var fileSettingElem = xmlDoc.CreateElement("Setting");
                                fileSettingElem.SetAttribute("Name", setting.Name);
                                fileSettingElem.InnerText = setting.Value;
                                fileSettingsElem.AppendChild(fileSettingElem);
                            }

                            fileElem.AppendChild(fileSettingsElem);
                        }

                        filesElem.AppendChild(fileElem);
                    }

                    // Files sits inside Source, after FolderPath or Ftp.
                    sourceElem.AppendChild(filesElem);
                }
            }

            // settings node
            if (import.Settings != null && import.Settings.Any())
            {
                // Import-level Settings are attached to parentNode, not to Source.
                var settingsElem = xmlDoc.CreateElement("Settings");

                foreach (var setting in import.Settings)
                {
                    var settingElem = xmlDoc.CreateElement("Setting");
                    settingElem.SetAttribute("Name", setting.Name);
                    settingElem.InnerText = setting.Value;
                    settingsElem.AppendChild(settingElem);
                }

                parentNode.AppendChild(settingsElem);
            }

            parentNode.AppendChild(sourceElem);

            // columns node
            if (import.Columns != null && import.Columns.Any())
            {
                // Import-level Columns follow the same attribute rules as the per-file columns and
                // sit directly under parentNode.
                var columnsElem = xmlDoc.CreateElement("Columns");

                foreach (var column in import.Columns)
                {
                    var columnElem = xmlDoc.CreateElement("Column");

                    if (!string.IsNullOrEmpty(column.Name))
                        columnElem.SetAttribute("Name", column.Name);

                    if (!string.IsNullOrEmpty(column.TypeName))
                        columnElem.SetAttribute("Type", column.TypeName);

                    if (!string.IsNullOrEmpty(column.Scale.ToString()))
                        columnElem.SetAttribute("Scale", column.Scale.ToString());

                    if (!string.IsNullOrEmpty(column.Precision.ToString()))
                        columnElem.SetAttribute("Precision", column.Precision.ToString());

                    if (!string.IsNullOrEmpty(column.Alias))
                        columnElem.SetAttribute("Alias", column.Alias);

                    if (!string.IsNullOrEmpty(column.Index.ToString()))
                        columnElem.SetAttribute("Index", column.Index.ToString());

                    if (!string.IsNullOrEmpty(column.Required.ToString()))
                        columnElem.SetAttribute("Required", column.Required.ToString());

                    if (!string.IsNullOrEmpty(column.ValidateCnp.ToString()))
                        columnElem.SetAttribute("ValidateCNP", column.ValidateCnp.ToString());

                    columnsElem.AppendChild(columnElem);
                }

                parentNode.AppendChild(columnsElem);
            }

            parentNode.AppendChild(sourceElem);
        }


        /// <summary>
        /// Writes an export as a database Source and a file Target under parentNode, plus optional
        /// Settings, in that order. export.OutputFile is read without a null check, so it must be
        /// set.
        /// </summary>
        public void CreateExport(XmlDocument xmlDoc, XmlNode parentNode, Model.Entities.Export export)
        {
            // add database source
            var sourceElem = xmlDoc.CreateElement("Source");
            sourceElem.SetAttribute("Type", "Database");
            parentNode.AppendChild(sourceElem);

            CreateDatabaseCall(xmlDoc, sourceElem, export.Source);


            // add target node
            var targetElem = xmlDoc.CreateElement("Target");
            // Target is attached before its children are added; children can still be added to an
            // attached element, so the order of these calls does not change the output.
            parentNode.AppendChild(targetElem);
            targetElem.SetAttribute("Type", "File");


            // add target file type
            var targetFileTypeElem = xmlDoc.CreateElement("FileType");
            // FileType, FileName and FilePath are always written from OutputFile, in this order.
            targetFileTypeElem.InnerText = export.OutputFile.FileTypeName;
            targetElem.AppendChild(targetFileTypeElem);

            // add target file name
            var targetFileNameElem = xmlDoc.CreateElement("FileName");
            targetFileNameElem.InnerText = export.OutputFile.FileName;
            targetElem.AppendChild(targetFileNameElem);

            // add target file path
            var targetFilePathElem = xmlDoc.CreateElement("FilePath");
            targetFilePathElem.InnerText = export.OutputFile.FilePath;
            targetElem.AppendChild(targetFilePathElem);


            // add target FTP
            if (export.FtpConfiguration != null)
            {
                // Ftp is added only when an FTP configuration exists; Upload is written through
                // ToString.
                var targetFtpElem = xmlDoc.CreateElement("Ftp");

                targetFtpElem.AppendChild(CreateNode(xmlDoc, "Upload", export.FtpConfiguration.Upload.ToString()));
                targetFtpElem.AppendChild(CreateNode(xmlDoc, "HostType", export.FtpConfiguration.HostTypeName));
                targetFtpElem.AppendChild(CreateNode(xmlDoc, "Host", export.FtpConfiguration.Host));
                targetFtpElem.AppendChild(CreateNode(xmlDoc, "RelativePath", export.FtpConfiguration.RelativePath));
                targetFtpElem.AppendChild(CreateNode(xmlDoc, "Username", export.FtpConfiguration.Username));
                targetFtpElem.AppendChild(CreateNode(xmlDoc, "Password", export.FtpConfiguration.Password));

                targetElem.AppendChild(targetFtpElem);
            }


            // add target columns
            if (export.Columns != null && export.Columns.Any())
            {
                // Export columns use other attribute names than import columns: TypeName becomes
                // ColumnType, Precision becomes ColumnLength and Scale becomes ColumnDecimals. The
                // format and separator attributes are skipped when null or empty.
                var targetColumnsElem = xmlDoc.CreateElement("Columns");

                foreach (var column in export.Columns)
                {

                    var targetColumnElem = xmlDoc.CreateElement("Column");

                    if (!string.IsNullOrEmpty(column.Name))
                    {
                        targetColumnElem.SetAttribute("Name", column.Name);
                    }

                    if (!string.IsNullOrEmpty(column.TypeName))
                    {
                        targetColumnElem.SetAttribute("ColumnType", column.TypeName);
                    }

                    if (!string.IsNullOrEmpty(column.Precision.ToString()))
                    {
                        targetColumnElem.SetAttribute("ColumnLength", column.Precision.ToString());
                    }

                    if (!string.IsNullOrEmpty(column.Scale.ToString()))
                    {
                        targetColumnElem.SetAttribute("ColumnDecimals", column.Scale.ToString());
                    }

                    if (!string.IsNullOrEmpty(column.DateFormat))
                    {
                        targetColumnElem.SetAttribute("DateFormat", column.DateFormat);
                    }

                    if (!string.IsNullOrEmpty(column.DecimalSeparator))
                    {
                        targetColumnElem.SetAttribute("DecimalSeparator", column.DecimalSeparator);
                    }

                    if (!string.IsNullOrEmpty(column.GroupSeparator))
                    {
                        targetColumnElem.SetAttribute("GroupSeparator", column.GroupSeparator);
                    }

                    // DbfType is added only when the file type name is exactly "dbf",
                    // case-sensitive. TypeName maps to a one-letter code with its quotes kept:
                    // "Decimal" gives 'n' and "DateTime" gives 'd'. A type name outside the switch
                    // leaves dbfType as an empty string, and the attribute is still written.
                    if (export.OutputFile.FileTypeName == "dbf")
                    {
                        var dbfType = string.Empty;

                        switch (column.TypeName)
                        {
                            case "Guid":
                            case "String":
                                dbfType = "'c'";
                                break;
                            case "Integer":
                            case "Decimal":
                                dbfType = "'n'";
                                break;
                            case "DateTime":
                                dbfType = "'d'";
                                break;
                            case "Boolean":
                                dbfType = "'l'";
                                break;
                        }

                        targetColumnElem.SetAttribute("DbfType", dbfType);
                    }

                    targetColumnsElem.AppendChild(targetColumnElem);
                }

                targetElem.AppendChild(targetColumnsElem);
            }

            // add output parameters
            if (export.OutputParameters != null && export.OutputParameters.Any())
            {
                // OutputParameters sits inside Target, and each value goes in a Value attribute
                // rather than in element text.
                var outputParametersElem = xmlDoc.CreateElement("OutputParameters");
                targetElem.AppendChild(outputParametersElem);

                foreach (var parameter in export.OutputParameters)
                {
                    var parameterElem = xmlDoc.CreateElement("OutputParameter");
                    parameterElem.SetAttribute("Name", parameter.Name);
                    parameterElem.SetAttribute("Value", parameter.Value);
                    outputParametersElem.AppendChild(parameterElem);
                }
            }


            // add template
            if (export.Template != null)
            {
                // Template children use lower-case names (content, body, record, footer). content
                // and footer are skipped when null or empty, and body holds one record per Records
                // entry, in order.
                var templateElem = xmlDoc.CreateElement("Template");
                targetElem.AppendChild(templateElem);

                // add content
                if (!string.IsNullOrEmpty(export.Template.Content))
                {
                    var contentElem = xmlDoc.CreateElement("content");
                    templateElem.AppendChild(contentElem);
                    contentElem.InnerText = export.Template.Content;
                }

                // add records
                if (export.Template.Records != null && export.Template.Records.Any())
                {
                    var bodyElem = xmlDoc.CreateElement("body");
                    templateElem.AppendChild(bodyElem);

                    foreach (var rec in export.Template.Records)
                    {
                        var recordElem = xmlDoc.CreateElement("record");
                        bodyElem.AppendChild(recordElem);
                        recordElem.InnerText = rec;
                    }
                }

                // add footer
                if (!string.IsNullOrEmpty(export.Template.Footer))
                {
                    var footerElem = xmlDoc.CreateElement("footer");
                    templateElem.AppendChild(footerElem);
                    footerElem.InnerText = export.Template.Footer;
                }
            }

            // settings node
            if (export.Settings != null && export.Settings.Any())
            {
                // Export Settings sit under parentNode next to Source and Target, not inside
                // Target.
                var settingsElem = xmlDoc.CreateElement("Settings");

                foreach (var setting in export.Settings)
                {
                    var settingElem = xmlDoc.CreateElement("Setting");
                    settingElem.SetAttribute("Name", setting.Name);
                    settingElem.InnerText = setting.Value;
                    settingsElem.AppendChild(settingElem);
                }

                parentNode.AppendChild(settingsElem);
            }
        }

        /// <summary>
        /// Writes a Targets list of path strings and a Settings node holding the single
        /// OlderThanHoursSetting. Each part is left out when its data is null or empty, so an
        /// operation with neither gets no children.
        /// </summary>
        public void CreateDeleteFiles(XmlDocument xmlDoc, XmlNode parentNode, DeleteFilesOperation deleteFiles)
        {
            if (deleteFiles.Targets != null && deleteFiles.Targets.Any())
            {
                // create targets node
                var targetsElem = xmlDoc.CreateElement("Targets");
                parentNode.AppendChild(targetsElem);

                foreach (var target in deleteFiles.Targets)
                {
                    var targetElem = xmlDoc.CreateElement("Target");
                    targetsElem.AppendChild(targetElem);

                    targetElem.InnerText = target;
                }
            }

            if (deleteFiles.OlderThanHoursSetting != null)
            {
                // create settings node
                var settingsElem = xmlDoc.CreateElement("Settings");
                parentNode.AppendChild(settingsElem);

                // create setting element
                var settingElem = xmlDoc.CreateElement("Setting");
                settingElem.SetAttribute("Name", deleteFiles.OlderThanHoursSetting.Name);
                settingElem.InnerText = deleteFiles.OlderThanHoursSetting.Value;
                settingsElem.AppendChild(settingElem);
            }
        }

        /// <summary>
        /// Writes optional Provisioning and Source nodes, each wrapping a DatabaseCall, then
        /// optional Settings, in that order. Every part is null-checked, so a backup with no data
        /// adds nothing.
        /// </summary>
        public void CreateDatabaseBackup(XmlDocument xmlDoc, XmlNode parentNode, Model.Entities.DatabaseBackup databaseBackup)
        {
            if (databaseBackup.Provisioning != null)
            {
                // create provisioning node
                var provisioningNode = xmlDoc.CreateElement("Provisioning");
                parentNode.AppendChild(provisioningNode);

                CreateDatabaseCall(xmlDoc, provisioningNode, databaseBackup.Provisioning);
            }

            if (databaseBackup.Source != null)
            {
                var sourceNode = xmlDoc.CreateElement("Source");
                parentNode.AppendChild(sourceNode);
                CreateDatabaseCall(xmlDoc, sourceNode, databaseBackup.Source);
            }

            // settings
            if (databaseBackup.Settings != null && databaseBackup.Settings.Any())
            {
                // create settings node
                var settingsElem = xmlDoc.CreateElement("Settings");

                foreach (var setting in databaseBackup.Settings)
                {
                    // create setting element
                    var settingElem = xmlDoc.CreateElement("Setting");
                    settingElem.SetAttribute("Name", setting.Name);
                    settingElem.InnerText = setting.Value;
                    settingsElem.AppendChild(settingElem);
                }

                parentNode.AppendChild(settingsElem);
            }
        }

        #endregion



        #region Utils

        /// <summary>
        /// Creates a detached element with the given name and text, which the caller must append.
        /// Text set through InnerText is escaped on output, not parsed as markup.
        /// </summary>
        public XmlNode CreateNode(XmlDocument xmlDoc, string name, string text)
        {
            var node = xmlDoc.CreateElement(name);
            node.InnerText = text;
            return node;
        }

        #endregion
    }
}
