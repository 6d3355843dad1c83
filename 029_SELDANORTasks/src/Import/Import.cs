using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Ftp;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using SELDANOR.Tasks.Export;
using System.Xml.Schema;
using SELDANOR.CSharp.Attributes;

namespace SELDANOR.Tasks.Import
{
    /// <summary>
    /// Import from file/database call in tables
    /// </summary>
    public class Import : IXmlSerializable
    {
        List<File> files;
        int fileOrderIndex;

        /// <summary>
        /// Import constructor, sets default Files
        /// </summary>
        public Import()
        {
            files = new List<File>();
            fileOrderIndex = 0;
        }

        /// <summary>
        /// Type of import, <see cref="ImportTypes"/>
        /// </summary>
        [ContainerProperty(DisplayName = "Type", ResourceType = typeof(Resources.Resources))]
        public ImportTypes Type { get; set; }

        /// <summary>
        /// Folder path of files to be imported
        /// </summary>
        [ContainerProperty(DisplayName = "FolderPath", ResourceType = typeof(Resources.Resources))]
        public string FolderPath { get; set; }

        /// <summary>
        /// String representation of the columns used to map the file's columns with the table's columns
        /// </summary>
        [ContainerProperty(DisplayName = "ColumnsConfiguration", ResourceType = typeof(Resources.Resources),
                           EditorType = EditorTypes.XmlEditor, Description = "ColumnsConfigurationDescriptionImport",
                           ExampleData = "<Columns><Column Name=\"Id\" Expression=\"'[Id]'\" ColumnType=\"Guid\" /><Column Name=\"LastName\" Expression=\"'[LastName]'\" ColumnType=\"String\" ColumnLength=\"250\" /><Column Name=\"FirstName\" Expression=\"'[FirstName]'\" ColumnType=\"String\" ColumnLength=\"250\" /><Column Name=\"Age\" Expression=\"[Age]\" ColumnType=\"int\" ColumnLength=\"3\" ColumnDecimals=\"0\" /></Columns>",
                           HasXMLSchemaDefinition = true, XMLRootName = "Columns",
                           XMLNodeName = "Column",
                           XMLNodeProperties = "Name, Expression, ColumnType, ColumnLength, ColumnDecimals",
                           XMLNodeMandatoryFields = "Name, ColumnType",
                           XMLNodeDefaultValues = "ColumnType:string,nvarchar,int,numeric,decimal,datetime,bit,guid,bigint,smallint,smallmoney,float,money,date,datetime2,smalldatetime,char,nchar,ntext,text,uniqueidentifier,varchar,xml")]
        public string ColumnsConfiguration { get; set; }

        /// <summary>
        /// <see cref="FtpConnection"/>
        /// </summary>
        [ContainerProperty(DisplayName = "FtpConnection", ResourceType = typeof(Resources.Resources), IsCollapsed = true)]
        [SubClass]
        public FtpConnection Ftp { get; set; }

        /// <summary>
        /// Settings for the CSV files
        /// </summary>        
        [ContainerProperty(DisplayName = "Settings", ResourceType = typeof(Resources.Resources), IsCollapsed = true)]
        [SubClass]
        public SELDANOR.Tasks.Entities.Settings Settings { get; set; }

        /// <summary>
        /// Get or Set the files which are saved or need to be saved on disk
        /// </summary>
        [ContainerProperty(DisplayName = "Files", ResourceType = typeof(Resources.Resources))]
        [SubClass]
        public List<File> Files
        {
            get
            {
                files.ForEach(file => file.FileOrderIndex = !file.FileOrderIndex.HasValue ? fileOrderIndex++ : file.FileOrderIndex);

                return files;
            }
            set
            {
                files = value;
            }
        }

        /// <summary>
        /// Files order string in which they are to be imported
        /// </summary>
        [ContainerProperty(DisplayName = "FilesOrder", Description = "Custom_files_upload_order", ExampleData = "File5;File1;File3;File2", ResourceType = typeof(Resources.Resources))]
        public string FilesOrder { get; set; }

        /// <summary>
        /// FileNamesInColumnsInOrders is written in the XML file as one FileNamesInColumnsInOrders element per file name
        /// </summary>
        public List<string> FileNamesInColumnsInOrders { get; set; }

        /// <summary>
        /// Import source database call
        /// </summary>
        [ContainerProperty(DisplayName = "Source", ResourceType = typeof(Resources.Resources))]
        public DatabaseCall Source { get; set; }

        /// <summary>
        /// Import target database call
        /// </summary>
        [ContainerProperty(DisplayName = "Target", ResourceType = typeof(Resources.Resources))]
        public DatabaseCall Target { get; set; }
               
        /// <summary>
        /// Name of the httpcall operation
        /// </summary>
        public string HttpCallOperationName { get; internal set; }

        /// <summary>
        /// Assert
        /// </summary>
        [ContainerProperty(DisplayName = "Assert", ResourceType = typeof(Resources.Resources), IsCollapsed = true)]
        [SubClass]
        public Assert Assert { get; set; }

        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Source");
            if (Type != ImportTypes.Database)
                writer.WriteAttributeString("Type", Type.ToString());
            if (Type == ImportTypes.Database && Source != null)
            {
                writer.WriteStartElement("DatabaseCall");
                Source.WriteXml(writer);
                writer.WriteEndElement();
            }            
            else if (Type == ImportTypes.File)
            {
                if (this.Ftp != null && this.Ftp.HostType != FtpHostTypes.None)
                {
                    writer.WriteStartElement("Ftp");
                    this.Ftp.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteStartElement("FolderPath");
                writer.WriteString(FolderPath);
                writer.WriteEndElement();
                writer.WriteStartElement("Files");
                if (Files != null && Files.Count > 0)
                    foreach (var File in Files)
                        File.WriteXml(writer);
                writer.WriteEndElement();
                //writer content for FilesOrder
                if (!string.IsNullOrWhiteSpace(FilesOrder))
                {
                    writer.WriteStartElement("FilesOrder");
                    writer.WriteString(FilesOrder);
                    writer.WriteEndElement();
                }
                //writer content for FileNamesInColumnsInOrders
                if (FileNamesInColumnsInOrders != null && FileNamesInColumnsInOrders.Count > 0)
                {
                    foreach (var fileName in FileNamesInColumnsInOrders)
                    {
                        if (!string.IsNullOrWhiteSpace(fileName))
                        {
                            writer.WriteStartElement("FileNamesInColumnsInOrders");
                            writer.WriteString(fileName);
                            writer.WriteEndElement();
                        }
                    }
                }
            }
            if (this.Assert != null && !this.Assert.VerifyAllLeafObjectsNull())
            {
                this.Assert.WriteXml(writer);
            }
            writer.WriteEndElement();
            if (Target != null && this.Type == ImportTypes.Database)
            {
                writer.WriteStartElement("Target");
                if(Type != ImportTypes.Database)
                    writer.WriteAttributeString("Type", Type.ToString());
                writer.WriteStartElement("DatabaseCall");
                Target.WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            if (!string.IsNullOrWhiteSpace(ColumnsConfiguration))
            {
                writer.WriteRaw(ColumnsConfiguration);
            }
            if (Settings != null)
            {
                writer.WriteStartElement("Settings");
                Settings.WriteXml(writer);
                writer.WriteEndElement();
            }
        }        
    }

    /// <summary>
    /// Helper class with imported information for a file
    /// </summary>
    public class ImportFileResult
    {
        /// <summary>
        /// The file path
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The rows successfully imported
        /// </summary>
        public List<SELDANOR.Tasks.Entities.DataRow> SuccessRows { get; set; }

        /// <summary>
        /// The rows not successfully imported
        /// </summary>
        public List<SELDANOR.Tasks.Entities.DataRow> ErrorRows { get; set; }

        /// <summary>
        /// Error rows number
        /// </summary>
        public int ErrorRowsNo { get; set; }

        /// <summary>
        /// Exception during execution
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// The error file path
        /// </summary>
        public string ErrorFilePath { get; set; }
    }
}
