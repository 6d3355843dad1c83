/*
 * Runs an import in one of two modes chosen by Import.Type, with ReadConfiguration filling Import
 * first. The database mode saves each request that DatabaseImporter.GetData yields. The file mode
 * lists matching files per configured file entry, then for each one reads rows (extracting the XML
 * from PDFs) and lets Task.PreProcessRows change them. It then turns each row into a validated
 * parameters element through CreateParameter, reports the row results and saves. All text
 * accumulates in one report, and the run counts as failed when any file had invalid or unsaved
 * rows or an exception was caught.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Logger;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.FileReaders;
using SELDANOR.Tasks.Ftp;
using SELDANOR.Tasks.Import;
using SELDANOR.Tasks.Operations.Results;

namespace SELDANOR.Tasks.Operations
{
    /// <summary>
    /// Imports rows into a database: from a database call (DatabaseImporter) or from the XML/PDF files of a folder or an
    /// FTP/SFTP source (XmlDataReader, PdfAttachmentReader), each row validated by ColumnValidator and handed to the
    /// target's query by DatabaseImporter.SolveRequest. With OnlyValidate="true" the rows are read and validated only.
    /// </summary>
    [OperationInfo(DisplayName = "Import", IsShown = true)]
    public class ImportOperation : Operation
    {
        [Container]
        public Import.Import Import;

        public ImportOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            Result = new BaseOperationResult(this);
            var report = new StringBuilder();
            var isError = false;

            var importer = new DatabaseImporter(Task);
            // Messages and progress raised by the importer are forwarded through this operation's
            // handlers.
            importer.Message += CallSendMessageFromAnotherHandler;
            importer.MessagePercentage += CallSendPercentageFromAnotherHandler;

            try
            {
                if (Import.Type == ImportTypes.Database)
                {
                    foreach (var request in importer.GetData(Import, null, Task.Parameters))
                    {
                        report.Append(Save(importer, request));
                    }
                }
                else
                {
                    foreach (var file in Import.Files)
                    {
                        // With an FTP source, the files are first downloaded and the returned
                        // local folder is scanned; a null folder yields no files.
                        var folder = Import.Ftp != null ? FtpDownloader.DownloadFiles(Import.Ftp, Task.Verbose, file.FilePatternName) : Import.FolderPath;
                        // Files are filtered by the pattern and, when DeltaHours is set, by age:
                        // DeltaHours = 24 keeps files last written within the past 24 hours.
                        // Sorting is by name, so "last" below means last by name, not newest.
                        var paths = folder == null ? new List<FileInfo>() : new DirectoryInfo(folder).GetFiles(file.FilePatternName)
                            .Where(f => Import.Settings.DeltaHours == null || f.LastWriteTime >= DateTime.Now.AddHours(-Import.Settings.DeltaHours.Value))
                            .OrderBy(f => f.Name).ToList();
                        if (Import.Settings.OnlyLast)
                        {
                            // Three files keep only the third; with none, Skip(-1) returns the
                            // empty list unchanged.
                            paths = paths.Skip(paths.Count - 1).ToList();
                        }
                        SendMessage(paths.Any() ? paths.Count + Properties.Strings.FilesFound : Properties.Strings.NoFilesFound);

                        foreach (var path in paths.Select(f => f.FullName))
                        {
                            report.AppendLine(path);
                            // A failing file is logged and reported but doesn't stop the rest;
                            // each caught exception replaces the one kept in Result.Exception.
                            try
                            {
                                bool failed;
                                report.Append(ImportFile(importer, file, path, out failed));
                                isError |= failed;
                            }
                            catch (Exception ex)
                            {
                                Result.Exception = ex;
                                report.AppendLine(ex.GetAllMessages());
                                SendMessage(Task.Verbose ? ex.StackTrace : ex.GetAllMessages(), LogType.ERROR);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here, such as one from GetData or from the file listing, ends the
                // whole run.
                Result.Exception = ex;
                SendMessage(Task.Verbose ? ex.StackTrace : ex.GetAllMessages(), LogType.ERROR);
            }

            // The success text is appended only when nothing failed and rows were really saved,
            // not just validated.
            Result.Report = new BaseOperationReport()
            {
                Content = Result.Exception == null && !isError && !ValidateOnly ? report + Properties.Strings.ImportExecutedSuccessfully : report.ToString(),
                IsError = isError || Result.Exception != null
            };

            return Result;
        }

        /// <summary>
        /// Reads, validates and imports the rows of one file; returns the lines that report its rows.
        /// </summary>
        private string ImportFile(DatabaseImporter importer, Entities.File file, string path, out bool failed)
        {
            if (file.DatabaseCall.ConnectionData == null)
            {
                // The default connection is stored on the file entry itself, so later files of the
                // same entry reuse it.
                file.DatabaseCall.ConnectionData = new ConnectionDataAttrs(Task.DefaultConnection);
            }

            var request = Configurations.GetRequest(Import, file, path, null);
            request.ConnectionString = DatabaseReader.AddProviderToConnectionString(file.DatabaseCall.ConnectionData, file.DatabaseCall.Provider);

            SendMessage(Properties.Strings.ReadingLinesFrom + path);
            // A PDF is replaced by the XML embedded in it, saved beside it; a PDF without one
            // gives zero rows.
            var source = Path.GetExtension(path).Equals(".pdf", StringComparison.OrdinalIgnoreCase) ? new PdfAttachmentReader().Convert(path) : path;
            DataRow header;
            // A file-level XPath selector overrides the import-level one; no namespace manager is
            // passed, so selectors and column XPaths can't use prefixes.
            var rows = source == null ? new List<DataRow>() : new XmlDataReader(source).ReadFile(request, out header, null, file.Settings.XPath ?? Import.Settings.XPath);
            if (Task.PreProcessRows != null)
            {
                rows = Task.PreProcessRows(rows);
            }

            // CreateParameter fills row.Errors, so the error count below must come after this line
            // or it would always be zero.
            request.XmlParameters = rows.Select(row => CreateParameter(row, request.Columns)).ToList();

            var errorRows = rows.Count(row => row.Errors != null);
            var lines = new StringBuilder();
            lines.AppendLine(string.Format(Properties.Strings.RowsWithSuccess, rows.Count - errorRows, rows.Count));
            lines.AppendLine(string.Format(Properties.Strings.RowsWithErrors, errorRows, rows.Count));
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Errors != null)
                {
                    // Row numbers in the report are 1-based positions in the list that was read.
                    lines.AppendLine(Properties.Strings.ValidationRow + (i + 1) + " " + string.Join(" ", rows[i].Errors));
                }
            }
            SendMessage(lines.ToString(), errorRows > 0 ? LogType.Warn : LogType.INFO);

            // Rows with validation errors are still passed on in XmlParameters, each carrying its
            // Errors.
            var saveErrors = Save(importer, request);
            // Deletion needs a real save with no save errors and DeleteFilesAfterImport on;
            // validation errors alone don't keep the file.
            if (!ValidateOnly && string.IsNullOrWhiteSpace(saveErrors) && Import.Settings.DeleteFilesAfterImport)
            {
                System.IO.File.Delete(path);
            }

            failed = errorRows > 0 || !string.IsNullOrWhiteSpace(saveErrors);
            return lines + saveErrors;
        }

        /// <summary>
        /// Hands the rows to the target's query (nothing when only validating); returns the records that failed.
        /// </summary>
        private string Save(DatabaseImporter importer, ImportDataRequest request)
        {
            // When only validating, nothing is sent, and the empty result counts as no save
            // errors.
            if (ValidateOnly)
            {
                return string.Empty;
            }

            // A new connection is opened per request and closed when SolveRequest returns.
            using (var connection = DatabaseReader.CreateConnection(request.ConnectionString))
            {
                connection.Open();
                return importer.SolveRequest(request, Import, connection);
            }
        }

        /// <summary>
        /// One row as the &lt;parameters&gt; XML that DatabaseImporter hands to the target query, with its validation errors.
        /// </summary>
        private XmlParameter CreateParameter(DataRow row, List<Column> columns)
        {
            var element = new XElement("parameters");
            var errors = new List<string>();
            // Indexes row.Values by column position, so each row needs at least columns.Count
            // values, as XmlDataReader produces when it reads with the same request.
            for (int i = 0; i < columns.Count; i++)
            {
                string value;
                var error = ColumnValidator.Validate(columns[i], row.Values[i], out value);
                if (!string.IsNullOrWhiteSpace(error))
                {
                    errors.Add(error);
                }
                // Blank values are left out unless SendNullValues is set; in that case a null
                // value is sent as Value="".
                if (Import.Settings.SendNullValues || !string.IsNullOrWhiteSpace(value))
                {
                    element.Add(new XElement("parameter", new XAttribute("Name", columns[i].Name), new XAttribute("Value", value ?? string.Empty)));
                }
            }
            // A TaskId task parameter is appended to every row as an extra parameter.
            if (Task.Parameters != null && Task.Parameters.ContainsKey("TaskId"))
            {
                element.Add(new XElement("parameter", new XAttribute("Name", "TaskId"), new XAttribute("Value", Task.Parameters["TaskId"].SqlValue)));
            }

            row.Errors = errors.Any() ? errors.ToArray() : null;
            // The alias expression is solved against a map from column name to value; two columns
            // with the same name make ToDictionary throw.
            row.Alias = Import.Settings.RowAlias.SolveExpression(columns.Select((c, i) => i).ToDictionary(i => columns[i].Name, i => row.Values[i]));
            // E.g. a row with Cnp = "123" yields a parameters element holding a parameter with
            // Name="Cnp" and Value="123".
            return new XmlParameter(element.ToString(), row.Alias) { Errors = errors.Any() ? errors : null };
        }

        public override void ReadConfiguration()
        {
            Import = new SELDANOR.Tasks.Import.Import() { Settings = new Settings() };
            ReadSettings(Configuration.SelectNodes("Settings/Setting"), Import.Settings);

            var source = Configuration.SelectSingleNode("Source");
            if (source == null)
            {
                // Missing sections are reported with their XPath as the parameter name.
                throw new ArgumentNullException("//Source");
            }

            Import.Type = EnumUtil.ParseEnum(source.Attributes["Type"]?.Value, ImportTypes.Database);

            // The database mode needs Target and Columns and returns here, so the FTP, folder and
            // file settings are not read.
            if (Import.Type == ImportTypes.Database)
            {
                var target = Configuration.SelectSingleNode("Target");
                if (target == null)
                {
                    throw new ArgumentNullException("//Target");
                }

                Import.Source = SourceHelper.ReadDatabaseCall(source);
                Import.Target = SourceHelper.ReadDatabaseCall(target);
                Import.ColumnsConfiguration = Configuration.SelectSingleNode("Columns")?.OuterXml;
                if (Import.ColumnsConfiguration == null)
                {
                    throw new ArgumentNullException("//Columns");
                }
                return;
            }

            var ftp = source.SelectSingleNode("Ftp");
            if (ftp != null)
            {
                // FtpType.Ftp is given as the fallback for HostType.
                Import.Ftp = new FtpConnection(EnumUtil.ParseEnum(ftp.SelectSingleNode("HostType")?.InnerText, FtpType.Ftp), ftp.SelectSingleNode("RelativePath")?.InnerText, false,
                    ftp.SelectSingleNode("Host")?.InnerText, ftp.SelectSingleNode("Username")?.InnerText, ftp.SelectSingleNode("Password")?.InnerText, ftp.SelectSingleNode("PrivateKeyPath")?.InnerText);
            }

            Import.FolderPath = source.SelectSingleNode("FolderPath")?.InnerText;
            // A file source needs an FTP connection or a folder path.
            if (Import.Ftp == null && string.IsNullOrWhiteSpace(Import.FolderPath))
            {
                throw new ArgumentNullException("//Source/FolderPath");
            }

            foreach (XmlNode fileNode in source.SelectNodes("Files/File"))
            {
                var file = new Entities.File()
                {
                    FilePatternName = fileNode.Attributes["FilePatternName"]?.Value,
                    DisplayName = fileNode.Attributes["DisplayName"]?.Value,
                    DatabaseCall = SourceHelper.ReadDatabaseCall(fileNode),
                    ColumnsXml = fileNode.SelectSingleNode("Columns")?.OuterXml,
                    Settings = new FileSettings()
                };
                // Each file entry needs a FilePatternName, which drives the file listing in
                // Execute.
                if (string.IsNullOrWhiteSpace(file.FilePatternName))
                {
                    throw new HandledException(Properties.Strings.NoFilePattern);
                }
                ReadSettings(fileNode.SelectNodes("Settings/Setting"), file.Settings);
                Import.Files.Add(file);
            }
        }

        /// <summary>
        /// Sets each &lt;Setting Name="Property"&gt;value&lt;/Setting&gt; on the property of that name.
        /// </summary>
        private static void ReadSettings(XmlNodeList settings, object target)
        {
            foreach (XmlNode setting in settings)
            {
                // GetProperty matches names case-sensitively; unknown names and blank values are
                // skipped, leaving the property as it was.
                var property = target.GetType().GetProperty(setting.Attributes["Name"]?.Value ?? string.Empty);
                if (property != null && !string.IsNullOrWhiteSpace(setting.InnerText))
                {
                    // A nullable setting such as DeltaHours is converted to its underlying type,
                    // so "24" becomes a number before being set; text that doesn't convert throws.
                    property.SetValue(target, Convert.ChangeType(setting.InnerText, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
