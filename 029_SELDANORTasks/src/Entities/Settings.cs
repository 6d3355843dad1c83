using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Entities.Recurrence;
using SELDANOR.Tasks.Resources;
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Entities
{
    /// <summary>
    /// Implements the settings for the operation
    /// </summary>
    public class Settings : IXmlSerializable  
    {
        /// <summary>
        /// Defines if header information exists in the file
        /// </summary>
        [ContainerProperty(DisplayName = "HasHeader", ResourceType = typeof(Resources.Resources))]
        public bool HasHeader { get; set; }
        /// <summary>
        /// Defines if the Null database values should be sent to the output
        /// </summary>
        [ContainerProperty(DisplayName = "SendNullValues", ResourceType = typeof(Resources.Resources))]
        public bool SendNullValues { get; set; }
        /// <summary>
        /// Defines if the operation should import only the last file if more then 1 is executed
        /// </summary>

        [ContainerProperty(DisplayName = "Import_only_last_file_ord_by_name", ResourceType = typeof(Resources.Resources))]
        public bool OnlyLast { get; set; }
        /// <summary>
        /// Defines if the operation should consider only the files created within the number of hours before
        /// </summary>
        [ContainerProperty(DisplayName = "DeltaHours", ResourceType = typeof(Resources.Resources))]
        public int? DeltaHours { get; set; }
        /// <summary>
        /// Defines if the files should be deleted or not after a successful import
        /// </summary>
        [ContainerProperty(DisplayName = "Delete_files_after_import", ResourceType = typeof(Resources.Resources))]
        public bool DeleteFilesAfterImport { get; set; }
        /// <summary>
        /// Defines if the files should be saved to disk or not after having being processed
        /// </summary>
        [ContainerProperty(DisplayName = "Save_processed_files", ResourceType = typeof(Resources.Resources))]
        public bool SaveProcessedFiles { get; set; }
        /// <summary>
        /// Defines the Selection (Xpath) from the XML file
        /// </summary>
        [ContainerProperty(Description = "Select_column_nodes_in_xml", ExampleData = "//Worksheet/Row/Cell", ResourceType = typeof(Resources.Resources))]
        public string XPath { get; set; }
        /// <summary>
        /// Represents the posssibility to filter an entire row after defined alias
        /// </summary>
        [ContainerProperty(DisplayName = "RowAlias", Description = "ImportOnly", ExampleData = "[FirstName], [LastName]", ResourceType = typeof(Resources.Resources))]
        public string RowAlias { get; set; }
        /// <summary>
        /// Represents the delimiter for the csv/txt files
        /// </summary>
        [ContainerProperty(DisplayName = "ColumnDelimiter", ResourceType = typeof(Resources.Resources))]
        public string ColumnDelimiter { get; set; }
        /// <summary>
        /// Represents the decimal delimiter for the csv/txt/xml files
        /// </summary>
        [ContainerProperty(DisplayName = "DecimalDelimiter", ResourceType = typeof(Resources.Resources))]
        public string DecimalSeparator { get; set; }
        /// <summary>
        /// Represents the group delimiter for the csv/txt/xml files
        /// </summary>
        [ContainerProperty(DisplayName = "GroupSeparator", ResourceType = typeof(Resources.Resources))]
        public string GroupSeparator { get; set; }
        /// <summary>
        /// Represents the format for the date in the csv/txt/xml files
        /// </summary>
        [ContainerProperty(DisplayName = "DateFormat",  ExampleData = "dd/MM/yyyy,MM/dd/yyyy,etc", ResourceType = typeof(Resources.Resources))]
        public string DateFormat { get; set; }
        /// <summary>
        /// Represents the number of decimals for the csv/txt/xml files
        /// </summary>
        [ContainerProperty(DisplayName = "DecimalsNumber", ResourceType = typeof(Resources.Resources))]
        public int DecimalsNumber { get; set; }
        /// <summary>
        /// Defines if the lengths should be taken into account of the files
        /// </summary>
        [ContainerProperty(DisplayName = "FixedLength", Description = "Enables_lengths_settings", ResourceType = typeof(Resources.Resources))]
        public bool FixedLength { get; set; }
        /// <summary>
        /// Representes a comma separated list of lengths for the csv/txt/xml files
        /// </summary>
        [ContainerProperty(DisplayName = "Lengths", Description = "Max_nr_characters_column", ResourceType = typeof(Resources.Resources))]
        public string Lengths { get; set; }
        /// <summary>
        /// Represents the setting to append the current date time to file name at the end of the ETL process 
        /// </summary>
        [ContainerProperty(DisplayName = "AppendCurrentDateTimeToFileName", Description = "Append_crt_datetime_to_output_file", ResourceType = typeof(Resources.Resources))]
        public bool AppendCurrentDateTimeToFileName { get; set; }
        /// <summary>
        /// Represents the format for the setting to append the current date time to file name at the end of the ETL process 
        /// </summary>
        [ContainerProperty(DisplayName = "AppendCurrentDateTimeToFileNameFormat", ResourceType = typeof(Resources.Resources))]
        public string AppendCurrentDateTimeToFileNameFormat { get; set; }

        /// <summary>
        /// Represents the template for the sheet name
        /// </summary>
        [ContainerProperty(DisplayName = "Sheet_name_template", Description = "Sheet_name_template_desc", ResourceType = typeof(Resources.Resources), ExampleData = "abc[FirstName]xyz")]
        public string SheetNameTemplate { get; set; }

        /// <summary>
        /// Represents the setting to set the sql command time out 
        /// </summary>
        [ContainerProperty(DisplayName = "SQL_connection_timeout", ResourceType = typeof(Resources.Resources), Description ="seconds", DefaultValue ="60")]
        public int? SqlConnectionTimeout { get; set; }

        [ContainerProperty(DisplayName = "ReplaceSpecialCharacters", ResourceType = typeof(Resources.Resources))]
        public bool ReplaceSpecialCharacters { get; set; }


        public string RowProcessorDll { get; set; }

        public string RowProcessorType { get; set; }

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
            PropertyInfo[] properties = this.GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                var propertyValue = property.GetValue(this);
                if (propertyValue != null)
                {
                    writer.WriteStartElement("Setting");
                    writer.WriteAttributeString("Name", property.Name);
                    writer.WriteString(propertyValue.ToString());
                    writer.WriteEndElement();
                }
            }
        }
    }
}
