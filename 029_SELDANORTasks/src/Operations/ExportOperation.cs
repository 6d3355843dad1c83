/*
 * Builds an export job from an XML configuration and then runs it, writing the data out and
 * packaging the result as an operation report. ReadConfiguration must run before Execute: it fills
 * the Export field with source, target, encryption, assert and settings data, finishing with
 * ReadSettings. Execute then finalises the output file name, hands Export to a DataExporter, and
 * forwards the exporter's messages and progress through the operation's handlers. Execute always
 * builds a report, including on failure, and attaches the produced file or archive when it exists.
 * When an assert is configured, ProcessAssert compares the produced file against the expected
 * result and can delete it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Logger;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Export;
using SELDANOR.Tasks.Ftp;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Tasks.RunOperation;
using File = System.IO.File;

namespace SELDANOR.Tasks.Operations
{
    /// <summary>
    /// Export operation whose state lives in the Export field, which is filled from XML by
    /// ReadConfiguration and then read and partly rewritten by Execute.
    /// </summary>
    [OperationInfo(DisplayName = "Export", IsShown = true)]
    public class ExportOperation : Operation
    {
        /// <summary>
        /// Holds everything ReadConfiguration parsed; Execute changes Target.FileName in place, so
        /// the adjusted name is what the exporter, the assert and the attachment all see.
        /// </summary>
        [Container]
        public Export.Export Export;

        public ExportOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }

        /// <summary>
        /// Runs the export and returns Result with a report in every case, whether it succeeded or
        /// failed. The fileStreams argument is not read here.
        /// </summary>
        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            // A fresh result per call, so the report, exception and files describe only this run.
            Result = new BaseOperationResult(this);

            // A local options object is created before the try so the finally block can still read
            // it if an exception is thrown early.
            var archiveOptions = new ArchiveOption();

            try
            {
                // Stays empty when no format is configured, which gives names like "report_.csv"
                // when appending is switched on.
                var outputDate = string.Empty;

                if (Export.Settings.AppendCurrentDateTimeToFileName)
                {
                    if (!string.IsNullOrWhiteSpace(Export.Settings.AppendCurrentDateTimeToFileNameFormat))
                    {
                        // A bad custom format string makes ToString throw; the error is logged and
                        // the fixed yyyyMMddHHmmss pattern is used instead, so the export
                        // continues.
                        try
                        {
                            outputDate = DateTime.Now.ToString(Export.Settings.AppendCurrentDateTimeToFileNameFormat);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                            outputDate = DateTime.Now.ToString("yyyyMMddHHmmss");
                        }
                    }

                    // The timestamp goes after the first dot-separated part, and all later parts
                    // are joined back on. For example, "report.data.csv" with outputDate "0930"
                    // becomes "report_0930.data.csv", and a name with no dot just becomes
                    // "report_0930".
                    var splitFile = Export.Target.FileName.Split('.');
                    if (splitFile.Any())
                    {
                        Export.Target.FileName = splitFile[0] + "_" + outputDate + (splitFile.Length > 1 ? "." + string.Join(".", splitFile.Skip(1)) : string.Empty);
                    }
                }

                // After the optional timestamp, the name is resolved against a single token,
                // yyyyMMdd, mapped to today's date in that format, and the result is stored back
                // as the target name.
                Export.Target.FileName = Export.Target.FileName.SolveExpression(new Dictionary<string, string>()
                {
                    ["yyyyMMdd"] = DateTime.Now.ToString("yyyyMMdd")
                });

                // The path is built from FilePath and the final FileName, so any rename above must
                // happen before this line.
                var outputFile = Path.Combine(Export.Target.FilePath, Export.Target.FileName);

                // Removing a leftover file from an earlier run means the File.Exists check in
                // finally only finds output written by this call.
                if (File.Exists(outputFile))
                {
                    File.Delete(outputFile);
                }

                var exporter = new DataExporter(Export, Task.Parameters, Task.DefaultConnection);

                // The archive settings are copied into the local options object that is passed to
                // the exporter. The finally block reads this object's ArchiveOutputFile to find
                // the archive.
                archiveOptions.ShouldArchive = Export.Target.ArchiveOption.ShouldArchive;
                archiveOptions.UsePassword = Export.Target.ArchiveOption.UsePassword;
                archiveOptions.Password = Export.Target.ArchiveOption.Password;
                archiveOptions.ArchiveOutputFile = Export.Target.ArchiveOption.ArchiveOutputFile;

                // Handlers are attached before ProcessRequest so that every message and percentage
                // it raises is relayed through this operation's own handlers.
                exporter.Message += CallSendMessageFromAnotherHandler;
                exporter.MessagePercentage += CallSendPercentageFromAnotherHandler;
                exporter.ProcessRequest(Task.ApplicationId, Task.Parameters, Task.Verbose, archiveOptions, Export);

                // For a database source, the report names the instance and database used. If the
                // source had no explicit connection data, it is taken from the connection string
                // of the exporter's stored-procedure request.
                if (Export.Source.DatabaseCall != null)
                {
                    if (Export.Source.DatabaseCall.ConnectionData == null)
                    {
                        Export.Source.DatabaseCall.ConnectionData = new ConnectionDataAttrs(exporter.RequestStoredProcedure.ConnectionString);
                    }

                    Result.Report = new BaseOperationReport()
                    {
                        Content = String.Format(Properties.Strings.ExportExecutedSuccessfully, Export.Source.DatabaseCall.ConnectionData.Instance, Export.Source.DatabaseCall.ConnectionData.Database)
                    };
                }

                // If both a database call and a PM API call are set, this report replaces the one
                // built just above, because it is assigned later.
                if (Export.Source.PmAPICall != null)
                {
                    Result.Report = new BaseOperationReport()
                    {
                        Content = String.Format(Properties.Strings.ExportSuccessFromPM, Export.Source.PmAPICall.ViewId.ToString())
                    };
                }

                // The file is checked only after a successful export. Any exception thrown by the
                // comparison is handled like an export failure by the catch below.
                if (Assert != null)
                {
                    ProcessAssert(Path.Combine(Export.Target.FilePath, Export.Target.FileName));
                    
                }
            }
            catch (Exception ex)
            {
                // The exception is stored on the result rather than rethrown, so the caller always
                // gets a result object back.
                Result.Exception = ex;

                // Verbose tasks send the stack trace, while other tasks get the combined exception
                // messages from GetAllMessages.
                if (Task.Verbose)
                {
                    SendMessage(ex.StackTrace, LogType.ERROR);
                }
                else
                {
                    SendMessage(ex.GetAllMessages(), LogType.ERROR);
                }
             
                // Setting a report here gives the finally block a report to attach files to. The
                // null-conditional chain yields nulls in the text when the source has no database
                // call.
                Result.Report = new BaseOperationReport()
                {
                    Content = String.Format(Properties.Strings.ExportError, Export?.Source?.DatabaseCall?.ConnectionData?.Instance, Export?.Source?.DatabaseCall?.ConnectionData?.Database)
                };
            }
            finally
            {
                // One attachment is always added. If neither the archive nor the plain output file
                // exists, its FilePath and FileName keep BaseReportFile's defaults.
                var attachment = new BaseReportFile();

                // Any files list set earlier is replaced, so the report only lists this run's
                // attachment.
                Result.Report.Files = new List<BaseReportFile>();

                //Add file(s) to report attachments
                if (Export.Target.ArchiveOption.ShouldArchive)
                {
                    // The path is read from the local options passed to the exporter, while the
                    // display name below comes from the configured ArchiveOutputFile with its
                    // extension removed.
                    string archiveOutputFile = archiveOptions.ArchiveOutputFile;

                    if (File.Exists(archiveOutputFile))
                    {
                        attachment.FilePath = archiveOutputFile;
                        attachment.FileName = Path.GetFileNameWithoutExtension(Export.Target.ArchiveOption.ArchiveOutputFile);
                    }
                }
                else
                {
                    // The name is rebuilt from the same FilePath and FileName used for the export.
                    // If ProcessAssert deleted the file, File.Exists is false here and the
                    // attachment stays empty.
                    string outputFile = Path.Combine(Export.Target.FilePath, Export.Target.FileName);
                    if (File.Exists(outputFile))
                    {
                        attachment.FilePath = outputFile;
                        attachment.FileName = Export.Target.FileName;
                    }
                }

                Result.Report.Files.Add(attachment);

                Log.Info($"File {attachment.FilePath} was added to attachements.");

                // The instance and database are set on the result only for database sources,
                // whether the run succeeded or failed.
                if (Export.Source.DatabaseCall != null)
                {
                    Result.Instance = Export?.Source?.DatabaseCall?.ConnectionData?.Instance;
                    Result.Database = Export?.Source?.DatabaseCall?.ConnectionData?.Database;
                }
            }

            return Result;
        }

        /// <summary>
        /// Fills Export from Configuration. Missing or invalid required nodes throw
        /// ArgumentNullException or ArgumentException, naming the XPath that failed. Note that
        /// paths starting with "//" search the whole configuration document from its root, even
        /// when called on a child node, while paths starting with ".//" search only under that
        /// node.
        /// </summary>
        public override void ReadConfiguration()
        {
            // An existing Export is reused, so values from an earlier read stay in place unless
            // this read overwrites them.
            if (Export == null)
            {
                Export = new SELDANOR.Tasks.Export.Export();
            }

            #region Source

            // A Source is required; SourceHelper is asked to parse it, and a null result stops
            // configuration here.
            Export.Source = SourceHelper.ReadSource(Configuration.SelectSingleNode("//Source"), Task);

            if (Export.Source == null)
            {
                throw new ArgumentNullException("//Source");
            }

            #endregion

            #region Target

            // The Target element is required. Its Type attribute picks which branch below fills
            // the remaining target fields.
            var target = Configuration.SelectSingleNode("//Target");

            if (target == null)
            {
                throw new ArgumentNullException("//Target");
            }

            Export.Target = new SELDANOR.Tasks.Export.Target();

            // Target type
            var targetType = target.Attributes["Type"];

            if (targetType == null)
            {
                throw new ArgumentNullException("//Target[Type]");
            }

            // Unknown or missing type text falls back to ExportTypes.None, which is then rejected
            // as an invalid type.
            Export.Target.Type = EnumUtil.ParseEnum(targetType.Value, ExportTypes.None);

            if (Export.Target.Type == ExportTypes.None)
            {
                throw new ArgumentException("Invalid export target type detected.");
            }

            switch (Export.Target.Type)
            {
                // File targets carry archive, file type and name, path, network credentials,
                // layout XML, template parts and optional FTP upload settings.
                case ExportTypes.File:
                    {
                        // Archive
                        var archiveNode = target.SelectSingleNode("//Archive");

                        // A new ArchiveOption is always created for file targets, so Execute can
                        // read ShouldArchive without a null check; simply having an Archive
                        // element turns archiving on.
                        Export.Target.ArchiveOption = new ArchiveOption();

                        Export.Target.ArchiveOption.ShouldArchive = archiveNode != null;

                        if (archiveNode != null)
                        {
                            // Password
                            XmlNode archivePasswordNode = archiveNode.SelectSingleNode(".//Password");
                            // The password and output file are looked up only under the Archive
                            // element, because of the leading dot in their paths.
                            if (archivePasswordNode != null && !string.IsNullOrWhiteSpace(archivePasswordNode.InnerText))
                            {
                                Export.Target.ArchiveOption.Password = archivePasswordNode.InnerText;
                            }

                            // Password
                            Export.Target.ArchiveOption.UsePassword = (!string.IsNullOrWhiteSpace(archivePasswordNode?.InnerText));
                            // Output File
                            XmlNode archiveOutputFileNode = archiveNode.SelectSingleNode(".//OutputFile");

                            if (archiveOutputFileNode != null && !string.IsNullOrWhiteSpace(archiveOutputFileNode.InnerText))
                            {
                                Export.Target.ArchiveOption.ArchiveOutputFile = archiveOutputFileNode.InnerText;
                            }
                        }

                        // FileType and FileName are both required. An unparsable file type falls
                        // back to FileTypes.None and is rejected.
                        var fileTypeNode = target.SelectSingleNode("//FileType");

                        if (fileTypeNode == null || string.IsNullOrWhiteSpace(fileTypeNode.InnerText))
                        {
                            throw new ArgumentNullException("//Target/FileType");
                        }

                        Export.Target.FileType = EnumUtil.ParseEnum(fileTypeNode.InnerText, FileTypes.None);

                        if (Export.Target.FileType == FileTypes.None)
                        {
                            throw new ArgumentException("Invalid target file type.");
                        }

                        var targetFileNameNode = target.SelectSingleNode("//FileName");

                        if (targetFileNameNode == null || string.IsNullOrWhiteSpace(targetFileNameNode.InnerText))
                        {
                            throw new ArgumentNullException("//Target/FileName");
                        }

                        Export.Target.FileName = targetFileNameNode.InnerText;

                        var targetFilePathNode = target.SelectSingleNode("//FilePath");

                        // If no path given, generate random in <exe-dir>/exported_data
                        if (targetFilePathNode == null || string.IsNullOrWhiteSpace(targetFilePathNode.InnerText))
                        {
                            // With no FilePath given, a new GUID-named folder under exported_data
                            // next to the executing assembly is used. Each configuration read
                            // therefore gets its own folder.
                            Export.Target.FilePath = Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName,
                                "exported_data", Guid.NewGuid().ToString());
                        }
                        else
                        {
                            Export.Target.FilePath = targetFilePathNode.InnerText;
                        }

                        #region network

                        // The three network values start as null and are only filled from
                        // non-blank nodes.
                        string networkUser = null;
                        string networkPassword = null;
                        string networkDomain = null;

                        var netUser = target.SelectSingleNode("//NetworkUser");

                        if (netUser != null && !string.IsNullOrWhiteSpace(netUser.InnerText))
                        {
                            networkUser = netUser.InnerText;
                        }

                        var netPassword = target.SelectSingleNode("//NetworkPassword");

                        if (netPassword != null && !string.IsNullOrWhiteSpace(netPassword.InnerText))
                        {
                            networkPassword = netPassword.InnerText;
                        }

                        var netDomain = target.SelectSingleNode("//NetworkDomain");

                        if (netDomain != null && !string.IsNullOrWhiteSpace(netDomain.InnerText))
                        {
                            networkDomain = netDomain.InnerText;
                        }

                        // Credentials are set only when domain, user and password are all present;
                        // if any one is missing, none of them are used.
                        if (!string.IsNullOrWhiteSpace(networkDomain) && !string.IsNullOrWhiteSpace(networkUser) && !string.IsNullOrWhiteSpace(networkPassword))
                        {
                            Export.Target.NetworkCredentials = new NetworkCredentialAttrs(networkUser, networkPassword, networkDomain);
                        }

                        #endregion

                        #region columns

                        // The Columns and OutputParameters elements are stored whole, as their
                        // outer XML, for the exporter to parse. They are skipped when they have no
                        // inner content.
                        XmlNode columnsNode = target.SelectSingleNode("//Columns");

                        if (columnsNode != null && !string.IsNullOrWhiteSpace(columnsNode.InnerXml))
                        {
                            Export.Target.ColumnsConfiguration = columnsNode.OuterXml;
                        }

                        #endregion

                        #region Output params

                        XmlNode outputParameters = target.SelectSingleNode("//OutputParameters");

                        if (outputParameters != null && !string.IsNullOrWhiteSpace(outputParameters.InnerXml))
                        {
                            Export.Target.OutputParametersConfiguration = outputParameters.OuterXml;
                        }

                        #endregion

                        #region Template

                        // The full template is stored as outer XML. Its header, content, body and
                        // footer children are also stored separately as inner XML.
                        var templateNode = target.SelectSingleNode("//Template");
                        if (templateNode != null && !string.IsNullOrWhiteSpace(templateNode.InnerXml))
                        {
                            Export.Target.Template = templateNode.OuterXml;

                            // The union path has no leading slashes, so it matches only direct
                            // children of Template. If a name repeats, the last one wins.
                            var nodeList = templateNode.SelectNodes("header | content | body | footer");

                            if (nodeList != null && nodeList.Count > 0)
                            {
                                foreach (XmlNode node in nodeList)
                                {
                                    if (node.Name == "header")
                                    {
                                        Export.Target.TemplateHeader = node.InnerXml;
                                    }

                                    if (node.Name == "content")
                                    {
                                        Export.Target.TemplateContent = node.InnerXml;
                                    }

                                    if (node.Name == "body")
                                    {
                                        Export.Target.TemplateBody = node.InnerXml;
                                    }

                                    if (node.Name == "footer")
                                    {
                                        Export.Target.TemplateFooter = node.InnerXml;
                                    }
                                }
                            }
                        }

                        #endregion

                        #region ftp

                        // An Ftp element creates the connection settings. Upload, HostType, Host
                        // and Username are required, while RelativePath, Password and
                        // PrivateKeyPath are optional.
                        var ftpTransfer = target.SelectSingleNode("//Ftp");

                        if (ftpTransfer != null)
                        {
                            Export.Target.FtpConnection = new FtpConnection();

                            var uploadNode = ftpTransfer.SelectSingleNode("//Upload");

                            if (uploadNode == null || string.IsNullOrWhiteSpace(uploadNode.InnerText))
                            {
                                throw new ArgumentNullException("//Ftp/Upload");
                            }

                            Export.Target.FtpConnection.Upload = uploadNode.InnerText.ToBoolean(false);

                            var hostType = ftpTransfer.SelectSingleNode("//HostType");

                            if (hostType == null || string.IsNullOrWhiteSpace(hostType.InnerText))
                            {
                                throw new ArgumentNullException("//Ftp/HostType");
                            }

                            // HostType text that cannot be parsed falls back to FtpType.Ftp
                            // instead of throwing.
                            Export.Target.FtpConnection.HostType = EnumUtil.ParseEnum(hostType.InnerText, FtpType.Ftp);

                            var hostNode = ftpTransfer.SelectSingleNode("//Host");

                            if (hostNode == null || string.IsNullOrWhiteSpace(hostNode.InnerText))
                            {
                                throw new ArgumentNullException("//Ftp/Host");
                            }

                            Export.Target.FtpConnection.Host = hostNode.InnerText;

                            var relativePath = ftpTransfer.SelectSingleNode("//RelativePath");

                            if (relativePath != null && !string.IsNullOrWhiteSpace(relativePath.InnerText))
                            {
                                Export.Target.FtpConnection.RelativePath = relativePath.InnerText;
                            }

                            var usernameNode = ftpTransfer.SelectSingleNode("//Username");

                            if (usernameNode == null || string.IsNullOrWhiteSpace(usernameNode.InnerText))
                            {
                                throw new ArgumentNullException("//Ftp/Username");
                            }

                            Export.Target.FtpConnection.Username = usernameNode.InnerText;

                            // Password and PrivateKeyPath are searched only under the Ftp element
                            // and are left null when absent.
                            var passwordNode = ftpTransfer.SelectSingleNode(".//Password");

                            Export.Target.FtpConnection.Password = passwordNode?.InnerText;

                            var privateKeyNode = ftpTransfer.SelectSingleNode(".//PrivateKeyPath");

                            Export.Target.FtpConnection.PrivateKeyPath = privateKeyNode?.InnerText;

                            // The two certificate flags are assigned only when their nodes have
                            // text, with true passed as the ToBoolean default. Otherwise they keep
                            // FtpConnection's own defaults.
                            var validateCertificateNode = ftpTransfer.SelectSingleNode("//ValidateCertificate");

                            if (validateCertificateNode != null && !string.IsNullOrWhiteSpace(validateCertificateNode.InnerText))
                            {
                                Export.Target.FtpConnection.ValidateCertificate = validateCertificateNode.InnerText.ToBoolean(true);
                            }

                            var acceptAnyCertificateNode = ftpTransfer.SelectSingleNode("//AcceptAnyTlsCertificate");

                            if (acceptAnyCertificateNode != null && !string.IsNullOrWhiteSpace(acceptAnyCertificateNode.InnerText))
                            {
                                Export.Target.FtpConnection.AcceptAnyTlsCertificate = acceptAnyCertificateNode.InnerText.ToBoolean(true);
                            }
                        }

                        #endregion
                    }
                    break;
                // DirectToDatabase and every other non-None type share this branch. It needs a
                // connection string and a non-blank query under DatabaseCall.
                case ExportTypes.DirectToDatabase:
                default:
                    {
                        var connectionStringNode = target.SelectSingleNode("//DatabaseCall/ConnectionString");
                        if (connectionStringNode == null || string.IsNullOrWhiteSpace(connectionStringNode.InnerText))
                        {
                            throw new ArgumentNullException("//Target/DatabaseCall/ConnectionString");
                        }

                        Export.Target.DatabaseCall = new DatabaseCall();
                        Export.Target.DatabaseCall.ConnectionData = new ConnectionDataAttrs(connectionStringNode.InnerText);

                        var queryNode = target.SelectSingleNode("//DatabaseCall/Query");

                        // Check query
                        if (queryNode == null)
                        {
                            throw new ArgumentException("//Source/DatabaseCall/Query");
                        }

                        Export.Target.DatabaseCall.Query = new Query();

                        // Query type
                        var queryType = queryNode.Attributes["Type"];
                        // The value "Query" is mapped to CommandType.Text, and other values are
                        // parsed with StoredProcedure as the default. With no Type attribute,
                        // Query.Type keeps its initial value.
                        if (queryType != null)
                        {
                            string type = queryType.Value;
                            if (queryType.Value == "Query")
                            {
                                type = "Text";
                            }
                            Export.Target.DatabaseCall.Query.Type = EnumUtil.ParseEnum(type,
                                CommandType.StoredProcedure);
                        }


                        // The blank-query check runs after the type is parsed, so an empty query
                        // element still throws even when it has a valid Type.
                        if (string.IsNullOrWhiteSpace(queryNode.InnerText))
                        {
                            throw new ArgumentNullException("//Target/DatabaseCall/Query");
                        }

                        Export.Target.DatabaseCall.Query.Content = queryNode.InnerText;
                    }
                    break;
            }

            #endregion

            #region encryption

            // Encryption is optional. When present, it needs a Type attribute, a public key or
            // public key path, a private key or private key path, a PrivateKeyId and a
            // PrivateKeyPassword.
            var encryptionNode = Configuration.SelectSingleNode("//Encryption");

            if (encryptionNode != null)
            {
                Export.Encryption = new Encryption();

                // Encryption type
                var encryptionType = encryptionNode.Attributes["Type"];

                if (encryptionType == null)
                {
                    throw new ArgumentNullException("//Encryption[Type]");
                }

                // A type that cannot be parsed falls back to EncryptionType.PGP.
                Export.Encryption.Type = EnumUtil.ParseEnum(encryptionType.Value, EncryptionType.PGP);

                // An inline PublicKey element takes precedence over PublicKeyPath. An empty
                // PublicKey element is still taken as the key, with empty text.
                var publicKeyNode = encryptionNode.SelectSingleNode("//PublicKey");

                if (publicKeyNode == null)
                {
                    var publicKeyPathNode = encryptionNode.SelectSingleNode("//PublicKeyPath");

                    if (publicKeyPathNode == null)
                    {
                        throw new ArgumentNullException("//Encryption/PublicKeyPath");
                    }
                    Export.Encryption.PublicKeyPath = publicKeyPathNode.InnerText;
                }
                else
                {
                    Export.Encryption.PublicKey = publicKeyNode.InnerText;
                }

                // Private key handling mirrors the public key: an inline key wins, otherwise a
                // path found under the Encryption element is required.
                var privateKeyNode = encryptionNode.SelectSingleNode("//PrivateKey");

                if (privateKeyNode == null)
                {
                    var privateKeyPathNode = encryptionNode.SelectSingleNode(".//PrivateKeyPath");

                    if (privateKeyPathNode == null)
                    {
                        throw new ArgumentNullException("//Encryption/PrivateKeyPath");
                    }
                    Export.Encryption.PrivateKeyPath = privateKeyPathNode.InnerText;
                }
                else
                {
                    Export.Encryption.PrivateKey = privateKeyNode.InnerText;
                }

                var encryptionPrivateKeyId = encryptionNode.SelectSingleNode("//PrivateKeyId");

                if (encryptionPrivateKeyId == null)
                {
                    throw new ArgumentNullException("//Encryption/PrivateKeyId");
                }

                Export.Encryption.PrivateKeyId = encryptionPrivateKeyId.InnerText;

                var privateKeyPasswordNode = encryptionNode.SelectSingleNode("//PrivateKeyPassword");

                if (privateKeyPasswordNode == null)
                {
                    throw new ArgumentNullException("//Encryption/PrivateKeyPassword");
                }

                Export.Encryption.PrivateKeyPassword = privateKeyPasswordNode.InnerText;
            }

            #endregion

            #region Assert
            // Assert is optional. VerifyEquality, ExpectedResult and Settings are each read only
            // when present, and searched only under the Assert element.
            var assertNode = Configuration.SelectSingleNode("//Assert");

            if (assertNode != null)
            {
                Export.Assert = new SELDANOR.Tasks.Export.Assert();

                var verifyEqualityNode = assertNode.SelectSingleNode(".//VerifyEquality");

                if (verifyEqualityNode != null)
                {
                    Export.Assert.VerifyEquality = new SELDANOR.Tasks.Export.VerifyEquality();
                    var expectedResultNode = verifyEqualityNode.SelectSingleNode(".//ExpectedResult");

                    if (expectedResultNode != null)
                    {
                        Export.Assert.VerifyEquality.ExpectedResult = expectedResultNode.InnerText;
                    }
                }

                var settingsNode = assertNode.SelectSingleNode(".//Settings");

                if (settingsNode != null)
                {
                    Export.Assert.Settings = new SELDANOR.Tasks.Export.AssertSettings();
                    var deleteGeneratedFilesNode = settingsNode.SelectSingleNode(".//DeleteGeneratedFiles");
                    if (deleteGeneratedFilesNode != null)
                    {
                        // Only text that lowercases to exactly "true" turns deletion on;
                        // surrounding spaces or other spellings leave it false.
                        Export.Assert.Settings.DeleteGeneratedFiles = deleteGeneratedFilesNode.InnerText.ToLower() == "true";
                    }
                }
            }
            #endregion


            // Settings are read last, and Execute depends on them for the timestamp behaviour.
            ReadSettings();
        }

        /// <summary>
        /// Reads the optional named Setting elements. Each one is applied only when present, so
        /// values already on Export.Settings, or the Settings defaults, remain otherwise. Name
        /// matching in the XPath predicates is case-sensitive.
        /// </summary>
        private void ReadSettings()
        {
            if (Export.Settings == null)
            {
                Export.Settings = new Settings();
            }

            // setting is optional
            var hasHeader = Configuration.SelectSingleNode("//Settings/Setting[@Name='HasHeader']");

            if (hasHeader != null)
            {
                Export.Settings.HasHeader = hasHeader.InnerText.ToBoolean(true);
            }

            // setting is optional
            var columnDelimiter = Configuration.SelectSingleNode("//Settings/Setting[@Name='ColumnDelimiter']");

            if (columnDelimiter != null)
            {
                Export.Settings.ColumnDelimiter = columnDelimiter.InnerText;
            }

            // setting is optional
            var decimalSeparator = Configuration.SelectSingleNode("//Settings/Setting[@Name='DecimalSeparator']");

            if (decimalSeparator != null)
            {
                Export.Settings.DecimalSeparator = decimalSeparator.InnerText;
            }

            // setting is optional
            var groupSeparator = Configuration.SelectSingleNode("//Settings/Setting[@Name='GroupSeparator']");

            if (groupSeparator != null)
            {
                Export.Settings.GroupSeparator = groupSeparator.InnerText;
            }

            // setting is optional
            var dateFormat = Configuration.SelectSingleNode("//Settings/Setting[@Name='DateFormat']");

            if (dateFormat != null)
            {
                Export.Settings.DateFormat = dateFormat.InnerText;
            }

            // setting is optional
            var decimalsNumber = Configuration.SelectSingleNode("//Settings/Setting[@Name='DecimalsNumber']");

            if (decimalsNumber != null)
            {
                // DecimalsNumber text that cannot be converted is passed to ToInt32 with 0 as its
                // default.
                Export.Settings.DecimalsNumber = decimalsNumber.InnerText.ToInt32(0);
            }

            // setting is optional
            var fixedLength = Configuration.SelectSingleNode("//Settings/Setting[@Name='FixedLength']");

            if (fixedLength != null)
            {
                Export.Settings.FixedLength = fixedLength.InnerText.ToBoolean(false);
            }

            // setting is optional
            var lengths = Configuration.SelectSingleNode("//Settings/Setting[@Name='Lengths']");

            if (lengths != null)
            {
                Export.Settings.Lengths = lengths.InnerText;
            }

            // setting is optional
            var appendCurrentDateTimeToFileName = Configuration.SelectSingleNode("//Settings/Setting[@Name='AppendCurrentDateTimeToFileName']");

            if (appendCurrentDateTimeToFileName != null)
            {
                Export.Settings.AppendCurrentDateTimeToFileName = appendCurrentDateTimeToFileName.InnerText.ToBoolean(false);
            }

            // The default format is used in two places: as the fallback argument when the format
            // node is present, and as the value assigned below when appending is on but no format
            // has been set.
            var appendCurrentDateTimeToFileNameFormatDefault = "yyyyMMddHHmmss";

            // setting is optional
            var appendCurrentDateTimeToFileNameFormat = Configuration.SelectSingleNode("//Settings/Setting[@Name='AppendCurrentDateTimeToFileNameFormat']");

            if (appendCurrentDateTimeToFileNameFormat != null)
            {
                Export.Settings.AppendCurrentDateTimeToFileNameFormat = appendCurrentDateTimeToFileNameFormat.InnerText.ToString(appendCurrentDateTimeToFileNameFormatDefault);
            }

            // For example, AppendCurrentDateTimeToFileName set to true with no format setting
            // gives the format "yyyyMMddHHmmss". When appending is off, the format stays null and
            // Execute never reads it.
            if (Export.Settings.AppendCurrentDateTimeToFileName && Export.Settings.AppendCurrentDateTimeToFileNameFormat == null)
            {
                Export.Settings.AppendCurrentDateTimeToFileNameFormat = appendCurrentDateTimeToFileNameFormatDefault;
            }

            var sheetNameTemplate = Configuration.SelectSingleNode("//Settings/Setting[@Name='SheetNameTemplate']");

            if (sheetNameTemplate != null)
            {
                Export.Settings.SheetNameTemplate = sheetNameTemplate.InnerText;
            }

            var sqlConnncetionTimeout = Configuration.SelectSingleNode("//Settings/Setting[@Name='SqlConnectionTimeout']");

            if (sqlConnncetionTimeout != null)
            {
                // The timeout is stored as a nullable integer, so an absent setting and an
                // unconvertible value can be told apart from a real number.
                Export.Settings.SqlConnectionTimeout = sqlConnncetionTimeout.InnerText.ToNullableInt32();
            }
        }

        /// <summary>
        /// Builds one TaskSheet per node, taking its Name attribute and its child Source element. A
        /// null node list throws, and an empty list returns null rather than an empty list. A sheet
        /// node without a Name attribute makes the attribute lookup return null, and reading
        /// InnerText then fails.
        /// </summary>
        private List<TaskSheet> ReadSheets(XmlNodeList sheetNodes)
        {
            if (sheetNodes == null)
            {
                throw new ArgumentNullException("//Sheets");
            }

            List<TaskSheet> sheets = null;

            foreach (XmlNode sheetNode in sheetNodes)
            {
                if (sheets == null)
                {
                    sheets = new List<TaskSheet>();
                }

                var sheet = new TaskSheet()
                {
                    Name = sheetNode.Attributes["Name"].InnerText,
                    Source = SourceHelper.ReadSource(sheetNode.SelectSingleNode("Source"), Task)
                };

                sheets.Add(sheet);
            }

            return sheets;
        }

        /// <summary>
        /// Compares the produced file with Assert.ExpectedResult and records the outcome on Assert.
        /// The comparison used depends on the file extension, which is matched case-sensitively, so
        /// ".CSV" falls through to the byte comparison.
        /// </summary>
        private void ProcessAssert(string actualFilePath)
        {
            var extension = Path.GetExtension(actualFilePath);

            bool checkFile = false;

            // Plain-text formats are compared by content, and xlsx files by their Excel contents.
            if (extension == ".xml" || extension == ".txt" || extension == ".csv")
            {
                checkFile = RunOperation.RunOperation.VerifyFileContentEquality(Assert.ExpectedResult, actualFilePath);
            }
            else if (extension == ".xlsx")
            {
                checkFile = RunOperation.RunOperation.VerifyExcelFilesEquality(Assert.ExpectedResult, actualFilePath);
            }
            else if (extension == ".dbf")
            {
                // DBF files use the byte comparison with 4 as the third argument, while all other
                // extensions pass 0.
                checkFile = RunOperation.RunOperation.VerifyFileBytesEquality(Assert.ExpectedResult, actualFilePath, 4);
            }
            else
            {
                checkFile = RunOperation.RunOperation.VerifyFileBytesEquality(Assert.ExpectedResult, actualFilePath, 0);
            }

            // On success the expected value is cleared and replaced by a message. On failure it is
            // kept alongside the failure message, and each outcome gets its own status and colour.
            if (checkFile)
            {
                Assert.ActualResult = "Files are equal.";
                Assert.ExpectedResult = null;
                Assert.Status = Status.SUCCEEDED;
                Assert.BackgroundColor = KnownColor.Aquamarine;
            }
            else
            {
                Assert.ActualResult = "Files do not match.";
                Assert.Status = Status.FAILED;
                Assert.BackgroundColor = KnownColor.Tomato;
            }

            // Deleting the file here happens before Execute's finally block, so no output file is
            // attached to the report in that case.
            if (Assert.Settings != null && Assert.Settings.DeleteGeneratedFiles)
            {
                File.Delete(actualFilePath);
            }

            // The end time is stamped after any deletion, so it also covers the cleanup.
            Assert.EndDate = DateTime.Now;
        }
    }
}
