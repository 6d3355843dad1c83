/*
 * Runs one configured export from start to finish. The constructor turns the Export configuration
 * into a request object and asks the factory for a file exporter. ProcessRequest then fetches data
 * once per sheet, or once when there are no sheets, and writes it through that exporter. Data
 * comes from SQL Server through a SqlDataReader or, when the source carries a PmAPICall, from an
 * HTTP view call whose JSON result is deserialized into a PaginatedViewResultModel. After all data
 * is written the exporter is disposed, and the output is then optionally PGP-signed and encrypted,
 * archived and FTP-uploaded, with log text and progress relayed through the Message and
 * MessagePercentage events.
 */
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Compression;
using SELDANOR.Data;
using SELDANOR.Logger;
using SELDANOR.Messager;
using SELDANOR.Security;
using SELDANOR.Tasks.DAL;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Export.Exporters;
using SELDANOR.Tasks.Ftp;
using SELDANOR.Tasks.Model.Entities;
using SELDANOR.Tasks.NetworkConnector;
using SELDANOR.Tasks.Resources;
using SELDANOR.Tasks.ViewClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Xml;

namespace SELDANOR.Tasks.Export
{
    public class DataExporter
    {
        public delegate void MessageHandler(object source, Message e);

        /// <summary>
        /// Raised by SendMessage with log text; during ProcessRequest it also re-raises messages
        /// coming from FtpUploader.
        /// </summary>
        public event MessageHandler Message;

        /// <summary>
        /// Raised with only Percentage set, relaying progress reported by the exporter.
        /// </summary>
        public event MessageHandler MessagePercentage;

        public ExportStoredProcedureResultsRequest RequestStoredProcedure { get; private set; }
        /// <summary>
        /// Always created by the constructor; a non-null PmAPICall on it is what switches
        /// SolveRequest from the SQL path to the HTTP view path.
        /// </summary>
        public ExportPMViewResultsRequest RequestPMView { get; private set; }

        /// <summary>
        /// On the HTTP view path this is used to reach the database that stores the PM API
        /// endpoints and keys, so it must be set for those exports or GenerateConnectionString is
        /// called on null.
        /// </summary>
        public ConnectionData ConnectionData { get; set; }

        /// <summary>
        /// Shared by every sheet of one ProcessRequest run. It is created in the constructor; if
        /// the factory returns null there, ExportResultSet retries with the current sheet.
        /// ProcessRequest disposes it at the end.
        /// </summary>
        private SELDANOR.Tasks.Export.Exporters.BaseExporter exporter;

        public DataExporter(Export export, Dictionary<string, SqlParameter> parameters = null, ConnectionData defaultConnectionData = null)
        {
            RequestStoredProcedure = GenerateRequest(export, parameters, defaultConnectionData);
            RequestPMView = new ExportPMViewResultsRequest { PmAPICall= export.Source.PmAPICall };
            ConnectionData = defaultConnectionData;
            // A null sheet lets the factory choose by the request alone; a null result is
            // tolerated here and resolved later per sheet.
            exporter = ExporterFactory.GetExporter(RequestStoredProcedure, null);
        }
         
        /// <summary>
        /// Builds the SQL-side request. When the source has no DatabaseCall, the connection string
        /// stays empty and an empty Query is used. A DatabaseCall without its own ConnectionData
        /// falls back to defaultConnectionData, which must then be non-null.
        /// </summary>
        private ExportStoredProcedureResultsRequest GenerateRequest(Export export, Dictionary<string, SqlParameter> parameters = null, ConnectionData defaultConnectionData=null)
        {
            var connectionString = string.Empty;

            if(export.Source.DatabaseCall!=null)
            {
                connectionString = export.Source.DatabaseCall.ConnectionData != null ? export.Source.DatabaseCall.ConnectionData.GenerateConnectionString() : defaultConnectionData.GenerateConnectionString();
            }

            var query = new Entities.Query();
            if (export.Source.DatabaseCall != null)
            {
                query = export.Source.DatabaseCall.Query;
            }

            // Caller-supplied parameters are matched to the query through ParametersReader; the
            // resulting list is what SolveRequest binds to every SqlCommand.
            var mappedParameters = ParametersReader.GetMappedParameters(parameters, connectionString, query);

            // Output is null for targets other than File (see GetFileRequestOutput).
            var request = new ExportStoredProcedureResultsRequest
            {
                ConnectionString = connectionString,
                Query = query,
                Parameters = mappedParameters,
                Output = GetFileRequestOutput(export, parameters),
                FormatSettings = GetFormatSettings(export.Settings),
                Ftp = export.Target.FtpConnection,
                SqlConnectionTimeout = export.Settings.SqlConnectionTimeout
            };

            return request;
        }

        /// <summary>
        /// Steps run in a fixed order: data export per sheet, exporter disposal, optional PGP,
        /// optional archive, optional FTP upload. PGP receives the same path as source and
        /// destination, so the archive and upload that follow work on whatever file sits at that
        /// path. PGP only runs when the caller passes the Export.
        /// </summary>
        public void ProcessRequest(Guid? applicationId, Dictionary<string, SqlParameter> parameters = null, bool verbose = false, ArchiveOption archiveOption = null, Export export = null)
        {
            SendMessage("Se exporta datele...", LogType.Info);

            // With sheets, each TaskSheet gets its own query run and export pass through the
            // shared exporter; without sheets, a single pass uses the request's own query.
            if (RequestStoredProcedure.Sheets != null)
            {
                foreach(TaskSheet sheet in RequestStoredProcedure.Sheets)
                {
                    SolveRequest(applicationId, parameters, sheet, archiveOption);
                }
            }
            else
            {
                SolveRequest(applicationId, parameters, null, archiveOption);
            }

            // Disposal waits until every sheet has been written, so that all sheets go through one
            // exporter instance.
            if(exporter!=null)
            {
                exporter.Dispose();
            }

            SendMessage("S-a terminat procesul de export.", LogType.Success);

            // FtpUploader is used through static members; subscribing here relays its messages
            // through this object's Message event until the handler is removed at the end of the
            // method.
            FtpUploader.Message += CallSendMessageFromAnotherHandler;

            if (export != null && export.Encryption != null && export.Encryption.Type == EncryptionType.Pgp)
            {
                // The file path is built from the target's configured FilePath and FileName.
                var fileFullPath = Path.Combine(export.Target.FilePath, export.Target.FileName);
                string publicKeyPath = null, privateKeyPath = null;

                // Key file names are resolved under a Keys folder of the current working
                // directory. Explicit full paths, when both are given, win because they are
                // assigned afterwards. If neither pair is complete, both paths stay null.
                if (export.Encryption.PublicKey != null && export.Encryption.PrivateKey != null)
                {
                    var appPath = Directory.GetCurrentDirectory();
                    publicKeyPath = Path.Combine(appPath, "Keys", export.Encryption.PublicKey);
                    privateKeyPath = Path.Combine(appPath, "Keys", export.Encryption.PrivateKey);
                }
                if(export.Encryption.PublicKeyPath != null && export.Encryption.PrivateKeyPath != null)
                {
                    publicKeyPath = export.Encryption.PublicKeyPath;
                    privateKeyPath = export.Encryption.PrivateKeyPath;
                }
                // PrivateKeyId is hexadecimal text, for example "1F" parses to 31; a null or
                // non-hex value makes long.Parse throw.
                var privateKeyId = long.Parse(export.Encryption.PrivateKeyId, System.Globalization.NumberStyles.HexNumber);
                new PGP().SignAndEncryptFile(fileFullPath, privateKeyPath, privateKeyId, export.Encryption.PrivateKeyPassword, publicKeyPath, fileFullPath);
            }
            // archiveOption.ArchiveOutputFile has already been rewritten by ExportFile to a path
            // combined with the output folder. The pattern passed here is '*' followed by the
            // output file name, for example "*report.csv".
            if (archiveOption != null && archiveOption.ShouldArchive)
            {
                Archiver.CreateArchive(RequestStoredProcedure.Output.FolderPath, archiveOption.ArchiveOutputFile, null, '*' + RequestStoredProcedure.Output.FileName, archiveOption.UsePassword, archiveOption.Password);
            }

            // When archiving is on, the archive is uploaded; otherwise the output file is.
            if (RequestStoredProcedure.Ftp != null && RequestStoredProcedure.Ftp.Upload)
            {
                if(archiveOption != null && archiveOption.ShouldArchive)
                {
                    FtpUploader.UploadToFtp(RequestStoredProcedure.Ftp, archiveOption.ArchiveOutputFile, verbose);
                }
                else
                {
                    FtpUploader.UploadToFtp(RequestStoredProcedure.Ftp, RequestStoredProcedure.Output.FilePath, verbose);
                }
            }

            FtpUploader.Message -= CallSendMessageFromAnotherHandler;
        }
        /// <summary>
        /// Fetches the data for one sheet, or for the whole request when sheet is null, and hands
        /// it to ExportResultSet. Without a PmAPICall it runs SQL, and the sheet's connection data
        /// and query override the request's one field at a time. With a PmAPICall it refreshes
        /// endpoint URLs and keys from the database, obtains a consumer token and calls the view.
        /// </summary>
        public void SolveRequest(Guid? applicationId, Dictionary<string, SqlParameter> parameters = null, TaskSheet sheet = null, ArchiveOption archiveOption = null)
        {
            if (RequestPMView == null || RequestPMView.PmAPICall == null)
            {
                var connectionString = string.Empty;
                string script = null;
                CommandType? type = null;
                if (sheet != null && sheet.Source != null && sheet.Source.DatabaseCall != null)
                {
                    if (sheet.Source.DatabaseCall.ConnectionData != null)
                    {
                        connectionString = sheet.Source.DatabaseCall.ConnectionData.GenerateConnectionString();
                    }
                    else
                    {
                        connectionString = RequestStoredProcedure.ConnectionString;
                    }

                    // A sheet Query with blank Content still supplies its Type. For example, a
                    // sheet Query with Content "" and Type Text runs the request's script as Text.
                    if (sheet.Source.DatabaseCall.Query != null)
                    {
                        if (!string.IsNullOrWhiteSpace(sheet.Source.DatabaseCall.Query.Content))
                        {
                            script = sheet.Source.DatabaseCall.Query.Content;
                        }
                        else
                        {
                            script = RequestStoredProcedure.Query.Content;
                        }
                        type = sheet.Source.DatabaseCall.Query.Type;
                    }
                    else
                    {
                        script = RequestStoredProcedure.Query.Content;
                        type = RequestStoredProcedure.Query.Type;
                    }

                }
                else
                {
                    connectionString = RequestStoredProcedure.ConnectionString;
                    script = RequestStoredProcedure.Query.Content;
                    type = RequestStoredProcedure.Query.Type;
                }

                // When no command type was resolved, this sheet is skipped without touching the
                // exporter.
                if (type.HasValue)
                {
                    using (var sqlConnection = new SqlConnection(connectionString))
                    {
                        sqlConnection.Open();
                        var sqlCommand = sqlConnection.CreateCommand();

                        sqlCommand.CommandText = script;
                        sqlCommand.CommandType = type.Value;
                        // The timeout is applied to the command, in seconds, not to the
                        // connection; when it is unset, the SqlCommand default stays.
                        if (RequestStoredProcedure.SqlConnectionTimeout.HasValue)
                        {
                            sqlCommand.CommandTimeout = RequestStoredProcedure.SqlConnectionTimeout.Value;
                        }
                        // The same request-level parameters are bound for every sheet, whichever
                        // script the sheet runs; AddWithValue infers each SQL type from the .NET
                        // value.
                        if (RequestStoredProcedure.Parameters != null && RequestStoredProcedure.Parameters.Any())
                        {
                            foreach (var parameter in RequestStoredProcedure.Parameters)
                            {
                                sqlCommand.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
                            }
                        }
                        // The reader is consumed inside ExportResultSet while the connection is
                        // still open; it must be fully read before this block ends.
                        using (var reader = sqlCommand.ExecuteReader())
                        {
                            ExportResultSet(reader, archiveOption, sheet);
                        }
                    }
                }
            }
            else
            {
                // When a stored row for the company is found, its endpoint URLs and keys overwrite
                // the configured ones; otherwise the configured values are used as they are.
                PmApiCallModel pmCallFromDb = new ExportRepository(ConnectionData.GenerateConnectionString()).GetPmApiCall(RequestPMView.PmAPICall.CompanyId);

                if (pmCallFromDb != null)
                {
                    RequestPMView.PmAPICall.WebServiceSecurityURL = pmCallFromDb.WebServiceSecurityURL;
                    RequestPMView.PmAPICall.RunViewURL = pmCallFromDb.RunViewURL;
                    RequestPMView.PmAPICall.ApiKey = pmCallFromDb.ApiKey;
                    RequestPMView.PmAPICall.SecretKey = pmCallFromDb.SecretKey;
                }

                var token = GetConsumerToken(RequestPMView.PmAPICall.WebServiceSecurityURL, RequestPMView.PmAPICall.CompanyId, RequestPMView.PmAPICall.ApiKey, RequestPMView.PmAPICall.SecretKey);

                // GetConsumerToken logs the error and returns null on any exception; that null is
                // turned into a HandledException here, so the export stops.
                if(token == null)
                {
                    throw new HandledException("Nu s-a putut genera consumerToken-ul pentru apelul PM.API");
                }

                // View parameter values must be filled before Get, which serializes them into the
                // request body.
                FillPmApiViewParameters(parameters);

                PaginatedViewResultModel viewResult =
                    Newtonsoft.Json.JsonConvert.DeserializeObject<PaginatedViewResultModel>(Get(RequestPMView.PmAPICall.RunViewURL, applicationId, new Dictionary<string, string>() { { "Consumer-Token", token } }));

                // The view result is exported as a single result set with no SQL reader.
                ExportResultSet(null, archiveOption, sheet, viewResult);
            }

        }

        /// <summary>
        /// Copies caller values onto view parameters whose Name equals a dictionary key exactly,
        /// with an ordinal, case-sensitive comparison. The conversion is chosen by the view
        /// parameter's DataType string. Unnamed view parameters and unknown DataType strings keep
        /// their current Value, and a null dictionary is treated as empty.
        /// </summary>
        public void FillPmApiViewParameters(Dictionary<string, SqlParameter> parameters)
        {
            foreach (var viewParam in RequestPMView.PmAPICall.ViewParameters)
            {
                if (!string.IsNullOrEmpty(viewParam.Name))
                {
                    foreach (var param in parameters ?? new Dictionary<string, SqlParameter>())
                    {
                        if (param.Key == viewParam.Name)
                        {
                            switch (viewParam.DataType) {
                                case "text":
                                    viewParam.Value = DataConverter.ToString(param.Value.Value, "");
                                    break;
                                case "numeric":
                                    viewParam.Value = DataConverter.ToDouble(param.Value.Value, 0d);
                                    break;
                                case "guid":
                                    viewParam.Value = DataConverter.ToGuid(param.Value.Value);
                                    break;
                                case "boolean":
                                    viewParam.Value = DataConverter.ToBoolean(param.Value.Value, false);
                                    break;
                                // "bit" is handled exactly like "boolean".
                                case "bit":
                                    viewParam.Value = DataConverter.ToBoolean(param.Value.Value, false);
                                    break;
                                // The value must be a string: any other boxed type throws
                                // InvalidCastException, a null throws ArgumentNullException in
                                // DateTime.Parse, and the text is parsed with the current culture.
                                case "datetime":
                                    viewParam.Value = DateTime.Parse((string)param.Value.Value);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Despite its name, this sends a POST with a JSON ViewRequest body and blocks until the
        /// response text arrives.
        /// </summary>
        public string Get(string uri, Guid? applicationId, Dictionary<string, string> headers = null)
        {
            using (var client = new HttpClient())
            {
                var request = new ViewRequest();
                request.ViewId = RequestPMView.PmAPICall.ViewId;
                // A missing applicationId is replaced by a fixed GUID.
                request.ApplicationId = applicationId ?? Guid.Parse("8DAAF10A-15C4-41F9-BE53-545184B962F7");
                // int.MaxValue asks for every row in a single page.
                request.PageSize = int.MaxValue;
                request.Parameters = new Dictionary<Guid, object>();
                foreach(var p in RequestPMView.PmAPICall.ViewParameters)
                {
                    // Parameters are keyed by each view parameter's Key, so two view parameters
                    // with the same Key make Dictionary.Add throw.
                    request.Parameters.Add(p.Key, p.Value);
                }

                // The target URI is uri with its last 11 characters removed; a uri shorter than 11
                // characters makes Remove throw ArgumentOutOfRangeException.
                var httpRequest = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(uri
                    .Remove(uri.Length - 11, 11)),
                    Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json"),
                };
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        httpRequest.Headers.Add(header.Key, header.Value);
                    }
                }

                // Both async calls are awaited synchronously through Result, so any failure
                // surfaces as an AggregateException.
                var response = client.SendAsync(httpRequest);
                return response.Result.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Asks SecurityConsumer for a token using a fixed method-execution GUID. On any exception
        /// it sends the exception text as an Error message and returns null.
        /// </summary>
        private string GetConsumerToken(string apiURL, Guid companyId, string apiKey, string secretKey)
        {
            var response = new Response<string>();

            try
            {
                string webServiceSecurity = apiURL;
                Guid methodExecutionId = Guid.Parse("147e67fb-a1a1-41bb-865e-2de683dcaa04");

                SecurityConsumer consumer = new SecurityConsumer(webServiceSecurity, secretKey);

                return consumer.GenerateConsumerToken(apiKey, companyId, methodExecutionId).Data;
            }
            catch (Exception e)
            {
                SendMessage(e.ToString(), LogType.Error);
            }

            return null;
        }

        /// <summary>
        /// Returns null for targets other than File. Column XML and output-parameter XML are parsed
        /// only when present: missing output parameters give an empty dictionary, while missing
        /// columns give null.
        /// </summary>
        private FileRequestOutput GetFileRequestOutput(Export export, Dictionary<string, SqlParameter> parameters)
        {
            FileRequestOutput fileRequestOutput = null;

            if(export.Target.Type == ExportTypes.File)
            {
                var tempFile = new FileRequestOutput
                {
                    FileName = export.Target.FileName,
                    FileType = export.Target.FileType,

                    FolderPath = export.Target.FilePath,
                    HasHeader = export.Settings.HasHeader,
                    Columns = !string.IsNullOrWhiteSpace(export.Target.ColumnsConfiguration) ? ReadColumns(export.Target.ColumnsConfiguration) : null,
                    OutputParameters = !string.IsNullOrWhiteSpace(export.Target.OutputParametersConfiguration) ? ReadOutputParameters(export.Target.OutputParametersConfiguration) : new Dictionary<string, string>(),
                    FixedLength = export.Settings.FixedLength,
                    Lengths = export.Settings.Lengths,
                    ColumnDelimiter = export.Settings.ColumnDelimiter,
                    Template = export.Target.Template,
                    NetworkCredentials = export.Target.NetworkCredentials
                };

                // FileInfo.Extension is empty when the name has no extension, so the lowercased
                // FileTypes member name is appended. For example, "report" with a member named Csv
                // becomes "report.csv", while "report.txt" is left as it is.
                if(string.IsNullOrEmpty(new FileInfo(tempFile.FileName).Extension))
                {
                    tempFile.FileName = tempFile.FileName + '.' + Enum.GetName(typeof(FileTypes), tempFile.FileType).ToLower();
                }

                // Only host, credentials, host type and key path are copied into the output's own
                // FtpConnection; its other members keep their defaults. The request's Ftp property
                // keeps the original object.
                if (export.Target.FtpConnection != null && export.Target.FtpConnection.Upload == true)
                {
                    tempFile.FtpConnection = new FtpConnection
                    {
                        Host = export.Target.FtpConnection.Host,
                        Password = export.Target.FtpConnection.Password,
                        Username = export.Target.FtpConnection.Username,
                        HostType = export.Target.FtpConnection.HostType,
                        PrivateKeyPath = export.Target.FtpConnection.PrivateKeyPath
                    };
                }
                fileRequestOutput = tempFile;
            }
            
            return fileRequestOutput;
        }

        /// <summary>
        /// Copies the export-wide formatting values; per-column overrides come from ReadColumns.
        /// </summary>
        private FormatSettings GetFormatSettings(Settings settings)
        {
            return new FormatSettings
            {
                DateFormat = settings.DateFormat,
                DecimalSeparator = settings.DecimalSeparator,
                DecimalsNumber = settings.DecimalsNumber,
                GroupSeparator = settings.GroupSeparator,
                SheetNameTemplate = settings.SheetNameTemplate,
            };
        }

        /// <summary>
        /// Needs either a reader (SQL path) or a view result (PM path). If the exporter is still
        /// null, it is created here for the current sheet. The current sheet is then assigned to
        /// the exporter and the file is written, inside a NetworkConnection when the output folder
        /// is a UNC path and credentials are configured.
        /// </summary>
        private void ExportResultSet(SqlDataReader reader, ArchiveOption archiveOption, TaskSheet sheet = null, PaginatedViewResultModel paginatedViewResultModel = null)
        {
            if (reader == null && paginatedViewResultModel == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (exporter == null)
            {
                exporter = ExporterFactory.GetExporter(RequestStoredProcedure, sheet);
            }
            if(exporter==null)
            {
                throw new HandledException("Nu s-a gasit niciun exporter care sa gestioneze aceasta cerere.");
            }
            if(sheet!=null)
            {
                exporter.TaskSheet = sheet;
            }

            exporter.MessagePercentage += CallSendPercentageFromAnotherHandler;

            // The Uri constructor needs an absolute path and throws UriFormatException for a
            // relative FolderPath; IsUnc is true for a path such as \\server\share\out.
            if(new Uri(RequestStoredProcedure.Output.FolderPath).IsUnc && RequestStoredProcedure.Output.NetworkCredentials != null)
            {
                using (new NetworkConnection(RequestStoredProcedure.Output.FolderPath, RequestStoredProcedure.Output.NetworkCredentials)){
                    ExportFile(reader, archiveOption, paginatedViewResultModel);
                }
            }
            else
            {
                ExportFile(reader, archiveOption, paginatedViewResultModel);
            }
        }
        /// <summary>
        /// Turns every Column element anywhere in the XML into an OutputColumn, in document order.
        /// A missing or blank attribute leaves the property at its default. For example, a Column
        /// with Name="Amount", ColumnDecimals="2" and DecimalSeparator="," gets Decimals 2,
        /// ColumnSettings.DecimalsNumber 2 and DecimalSeparator ",".
        /// </summary>
        private List<OutputColumn> ReadColumns(string columnsConfiguration)
        {
            XmlDocument xDocument = new XmlDocument();
            xDocument.LoadXml(columnsConfiguration);
            var columns = new List<OutputColumn>();
            foreach (XmlNode node in xDocument.SelectNodes("//Column"))
            {
                var tempCol = new OutputColumn();

                XmlAttribute nameAttribute = node.Attributes["Name"];
                if (nameAttribute != null && !string.IsNullOrWhiteSpace(nameAttribute.Value))
                {
                    tempCol.Name = nameAttribute.Value;
                }

                XmlAttribute expressionAttribute = node.Attributes["Expression"];
                if (expressionAttribute != null && !string.IsNullOrWhiteSpace(expressionAttribute.Value))
                {
                    tempCol.Expression = expressionAttribute.Value;
                }

                XmlAttribute typeAttribute = node.Attributes["ColumnType"];
                if (typeAttribute != null && !string.IsNullOrWhiteSpace(typeAttribute.Value))
                {
                    tempCol.Type = typeAttribute.Value;
                }

                XmlAttribute lengthAttribute = node.Attributes["ColumnLength"];
                if (lengthAttribute != null && !string.IsNullOrWhiteSpace(lengthAttribute.Value))
                {
                    tempCol.Length = lengthAttribute.Value.ToInt32(0);
                }

                XmlAttribute decimalsAttribute = node.Attributes["ColumnDecimals"];
                if (decimalsAttribute != null && !string.IsNullOrWhiteSpace(decimalsAttribute.Value))
                {
                    tempCol.Decimals = decimalsAttribute.Value.ToInt32(0);
                }

                XmlAttribute dbfTypeAttribute = node.Attributes["DbfType"];
                if (dbfTypeAttribute != null && !string.IsNullOrWhiteSpace(dbfTypeAttribute.Value))
                {
                    tempCol.DbfType = dbfTypeAttribute.Value.ToChar('c');
                }

                //Column Settings
                tempCol.ColumnSettings = new ColumnSettings();

                XmlAttribute decimalSeparatorAttribute = node.Attributes["DecimalSeparator"];
                if (decimalSeparatorAttribute != null && !string.IsNullOrWhiteSpace(decimalSeparatorAttribute.Value))
                {
                    tempCol.ColumnSettings.DecimalSeparator = decimalSeparatorAttribute.Value;
                }

                XmlAttribute groupSeparatorAttribute = node.Attributes["GroupSeparator"];
                if (groupSeparatorAttribute != null && !string.IsNullOrWhiteSpace(groupSeparatorAttribute.Value))
                {
                    tempCol.ColumnSettings.GroupSeparator = groupSeparatorAttribute.Value;
                }

                // ColumnDecimals is read a second time, this time into the per-column settings.
                XmlAttribute numberOfDecimalsAttribute = node.Attributes["ColumnDecimals"];
                if (numberOfDecimalsAttribute != null && !string.IsNullOrWhiteSpace(numberOfDecimalsAttribute.Value))
                {
                    tempCol.ColumnSettings.DecimalsNumber = numberOfDecimalsAttribute.Value.ToInt32(0);
                }

                XmlAttribute dateFormatAttribute = node.Attributes["DateFormat"];
                if (dateFormatAttribute != null && !string.IsNullOrWhiteSpace(dateFormatAttribute.Value))
                {
                    tempCol.ColumnSettings.DateFormat = dateFormatAttribute.Value;
                }

                columns.Add(tempCol);
            }

            return columns;
        }
        /// <summary>
        /// Reads Name and Value attributes of every OutputParameter element into a dictionary.
        /// Entries with a blank name or value are skipped, and a repeated Name makes Dictionary.Add
        /// throw ArgumentException. ExpressionSolver later merges these pairs with the row's
        /// columns.
        /// </summary>
        private Dictionary<string, string> ReadOutputParameters(string outputParametersConfiguration)
        {
            var dict = new Dictionary<string, string>();
            XmlDocument xDocument = new XmlDocument();
            xDocument.LoadXml(outputParametersConfiguration);

            foreach (XmlNode node in xDocument.SelectNodes("//OutputParameter"))
            {
                XmlAttribute nameAttribute = node.Attributes["Name"];
                XmlAttribute valueAttribute = node.Attributes["Value"];
                if (nameAttribute != null && valueAttribute != null && !string.IsNullOrWhiteSpace(nameAttribute.Value) && !string.IsNullOrWhiteSpace(valueAttribute.Value))
                {
                    dict.Add(nameAttribute.Value, valueAttribute.Value);
                }
            }

            return dict;
        }

        /// <summary>
        /// On the SQL path it makes sure the output folder exists, then writes either from a
        /// TemplateManager-built XmlDocument or row by row from the reader, and archives right
        /// after when asked. On the view path it only calls ReadRow with the view result.
        /// </summary>
        private void ExportFile(SqlDataReader reader, ArchiveOption archiveOption, PaginatedViewResultModel paginatedViewResultModel = null)
        {
            if(paginatedViewResultModel == null)
            {
                //Create folder, if does not exist
                if (!Directory.Exists(exporter.Request.Output.FolderPath))
                {                                        
                    Directory.CreateDirectory(exporter.Request.Output.FolderPath);
                }

                if (!string.IsNullOrWhiteSpace(RequestStoredProcedure.Output.Template))
                {
                    var templManager = new TemplateManager(this.RequestStoredProcedure);
                    XmlDocument xDoc = templManager.SolveTemplate(reader);
                    exporter.ReadTemplate(xDoc);
                }
                else
                {
                    exporter.ReadRow(reader);
                }

                if (archiveOption != null && archiveOption.ShouldArchive)
                {
                    var archiveOutputFile = Path.Combine(RequestStoredProcedure.Output.FolderPath, archiveOption.ArchiveOutputFile);
                    Archiver.CreateArchive(RequestStoredProcedure.Output.FolderPath, archiveOutputFile, null, '*' + RequestStoredProcedure.Output.FileName, archiveOption.UsePassword, archiveOption.Password);
                    // The full path is stored back on archiveOption, so the archive and FTP steps
                    // in ProcessRequest use it. Path.Combine returns its second argument unchanged
                    // when that argument is already rooted.
                    archiveOption.ArchiveOutputFile = archiveOutputFile;
                }
            }
            else
            {
                exporter.ReadRow(null, paginatedViewResultModel);
            }
            
        }
        /// <summary>
        /// Drops blank messages and raises Message only when there is a subscriber.
        /// </summary>
        private void SendMessage(string message, LogType type = default(LogType), string fileName = null, bool isLast = false)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            if (Message != null)
                Message.Invoke(this, new Message { LogMessage = message, LogType = type, FileName = fileName, IsLast = isLast });
        }
        /// <summary>
        /// Relays FtpUploader messages unchanged through this object's Message event.
        /// </summary>
        private void CallSendMessageFromAnotherHandler(object source, Message message)
        {
            SendMessage(message.LogMessage, message.LogType, message.FileName, message.IsLast);
        }
        private void SendPercentage(float percentage)
        {
            if (MessagePercentage != null)
                MessagePercentage.Invoke(this, new Message { Percentage = percentage });
        }
        /// <summary>
        /// Relays exporter progress through MessagePercentage.
        /// </summary>
        private void CallSendPercentageFromAnotherHandler(object source, Message message)
        {
            SendPercentage(message.Percentage);
        }
    }
}
