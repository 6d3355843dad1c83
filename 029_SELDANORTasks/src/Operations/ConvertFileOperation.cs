/*
 * Converts one or more PDF or XML source files into a single spreadsheet. ReadConfiguration must
 * run first: it fills the ConvertFile container with the source paths, node selector, destination,
 * columns and an optional row-processor setting from the configuration XML. Execute reads each
 * source into rows, turning a PDF into an XML file first. It passes the rows through the task's
 * optional PreProcessRows hook and an optional ProcessRow method loaded from a DLL, then appends
 * them to one list. After the loop, every collected row is written out under a header built from
 * the configured column names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.ConvertFile;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.FileReaders;
using SELDANOR.Tasks.FileWriters;
using SELDANOR.Tasks.Operations.Results;

namespace SELDANOR.Tasks.Operations
{
    [OperationInfo(DisplayName = "ConvertFile", IsShown = true)]
    public class ConvertFileOperation : Operation
    {
        [Container]
        public ConvertFile.ConvertFile ConvertFile;

        public ConvertFileOperation(XmlNode configuration, Task task)
            : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            Result = new BaseOperationResult(this);
            List<DataRow> content = new List<DataRow>();
            DataRow HeaderRow = null;

            ImportDataRequest importDataRequest = new ImportDataRequest();
            // The same request, carrying the configured columns, is used both to read every source
            // and to write the output, so the columns read and written match.
            importDataRequest.Columns = ConvertFile.Columns;

            foreach (string sourceFile in ConvertFile.SourceFiles)
            {
                // The extension check ignores case, so "Report.PDF" passes. Any other extension,
                // such as ".csv", throws and stops the whole run, including the files after it.
                if (!(new List<String> { ".pdf", ".xml" }.Contains(Path.GetExtension(sourceFile).ToLower())))
                {
                    throw new InvalidOperationException("Conversion Not available");
                }


                List<DataRow> rows = null;
                if (Path.GetExtension(sourceFile).ToLower() == ".pdf")
                {
                    PdfAttachmentReader reader = new PdfAttachmentReader();
                    // The PDF is converted to a file whose path is then read as XML; a null path
                    // skips this source without an error.
                    string path = reader.Convert(sourceFile);
                    if (path == null)
                    {
                        continue;
                    }
                    rows = new XmlDataReader(path).ReadFile(importDataRequest, out HeaderRow, null, ConvertFile.SourceNodeSelector);
                }
                else
                {
                    rows = new XmlDataReader(sourceFile).ReadFile(importDataRequest, out HeaderRow, null, ConvertFile.SourceNodeSelector);

                }

                // The task-level hook may return a different row list, and whatever it returns is
                // what the row processor and the output see.
                if (Task.PreProcessRows != null)
                {
                    rows = Task.PreProcessRows(rows);
                }

                // The header is rebuilt from the configured column names on every pass, replacing
                // whatever the reader returned through out HeaderRow; columns A and B give the
                // values ["A", "B"].
                HeaderRow = new DataRow();
                HeaderRow.Values = new string[ConvertFile.Columns.Count];
                for (int i = 0; i < ConvertFile.Columns.Count; i++)
                {
                    HeaderRow.Values[i] = ConvertFile.Columns[i].Name;
                }
                if (this.ConvertFile.Settings.RowProcessorDll != null)
                {
                    // The DLL name is resolved against the folder of the running assembly, and the
                    // type is matched by its short name without the namespace.
                    string rowProcessorDll = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), this.ConvertFile.Settings.RowProcessorDll);
                    Assembly loadFile = Assembly.LoadFile(rowProcessorDll);
                    Type type = loadFile.GetTypes().Where(e => e.Name == this.ConvertFile.Settings.RowProcessorType).FirstOrDefault();

                    Type typeToExecute = type;

                    MethodInfo miToExecute = typeToExecute.GetMethod("ProcessRow");

                    object instanceToExecute = Activator.CreateInstance(typeToExecute);

                    if (miToExecute == null)
                        throw new InvalidOperationException();

                    // ProcessRow is called once per row with the row as its only argument and its
                    // return value is ignored, so a processor can only act by changing the row it
                    // receives.
                    foreach (var row in rows)
                    {
                        miToExecute.Invoke(instanceToExecute, new[] { row });
                    }
                }
                content.AddRange(rows);
            }

            //create excel file with the data concatenated
            new SELDANOR.Tasks.FileWriters.ExcelDataWriter(importDataRequest, ConvertFile.DestinationFile).Write(content, HeaderRow);


            return Result;
        }

        public override void ReadConfiguration()
        {
            if (ConvertFile == null)
            {
                ConvertFile = new ConvertFile.ConvertFile();
            }

            // An XPath starting with // searches the whole document that Configuration belongs to,
            // not only its own subtree; the same holds for //Columns and //ProcessRow below.
            var node = Configuration.SelectSingleNode("//Source");
            if (node == null)
                throw new ArgumentNullException("//Source");

            var multipleFiles = node.SelectSingleNode("Files");
            if (multipleFiles == null)
                throw new ArgumentNullException("//Source/Files");
            // Files holds a comma-separated list, so "a.xml,b.pdf" gives two source entries.
            ConvertFile.SourceFiles = CodeUtils.ConvertStringArrayToList(multipleFiles.InnerText.Split(new[] { ',' }));

            var selectNode = node.SelectSingleNode("SelectNode");
            if (selectNode == null)
                throw new ArgumentNullException("//Source/SelectNode");
            ConvertFile.SourceNodeSelector = selectNode.InnerText;

            var destination = Configuration.SelectSingleNode("//Destination");
            if (destination == null)
                throw new ArgumentNullException("//Destination");

            var destinationFilePath = destination.SelectSingleNode("FilePath");
            if (destinationFilePath == null)
                throw new ArgumentNullException("//Destination/FilePath");
            ConvertFile.DestinationFile = destinationFilePath.InnerText;

            var columns = destination.SelectSingleNode("//Columns");
            if (columns == null)
                throw new ArgumentNullException("//Columns");

            var columnsDoc = new XmlDocument();
            columnsDoc.LoadXml(columns.OuterXml);
            // Columns are resolved against the first source file only and then applied to all of
            // them.
            ConvertFile.Columns = Configurations.GetColumns(ConvertFile.SourceFiles[0], columnsDoc, null);
            ConvertFile.ColumnsConfiguration = columns.OuterXml;


            // Settings is always replaced, so without a ProcessRow element RowProcessorDll stays
            // null and Execute skips the row processor; when the element is present it needs both
            // a Dll and a Type attribute.
            this.ConvertFile.Settings = new Settings();
            var processRowElements = Configuration.SelectSingleNode("//ProcessRow");
            if (processRowElements != null)
            {
                this.ConvertFile.Settings.RowProcessorDll = processRowElements.Attributes["Dll"].Value;
                this.ConvertFile.Settings.RowProcessorType = processRowElements.Attributes["Type"].Value;
            }
            
        }
    }
}
