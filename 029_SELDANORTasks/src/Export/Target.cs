/*
 * Describes an export destination: file type, name and path, column and output parameter
 * configurations, template sections, FTP, network credentials, a database call and archive
 * options. WriteXml writes these as XML into an element the caller has already opened. GetSchema
 * and ReadXml throw, so the class is only written, never read back. The raw XML held in the
 * configuration and template strings is inserted without escaping.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Ftp;
using SELDANOR.Tasks.Resources;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Export
{
    public class Target : IXmlSerializable
    {
        /// <summary>
        /// Written as an attribute of the enclosing element; Unknown is left out.
        /// </summary>
        [ContainerProperty(DisplayName = "Type", ResourceType = typeof(Resources.Resources))]
        public ExportTypes Type { get; set; }

        [ContainerProperty(DisplayName = "FileType", ResourceType = typeof(Resources.Resources))]
        public FileTypes FileType { get; set; }

        [ContainerProperty(DisplayName = "FileName", ResourceType = typeof(Resources.Resources))]
        public string FileName { get; set; }

        [ContainerProperty(DisplayName = "FilePath", ResourceType = typeof(Resources.Resources))]
        public string FilePath { get; set; }

        /// <summary>
        /// Holds a raw Columns fragment shaped like the example, where each Column must have a Name
        /// and a ColumnType; WriteXml copies it into the output unchanged.
        /// </summary>
        [ContainerProperty(DisplayName = "ColumnsConfiguration", ResourceType = typeof(Resources.Resources), EditorType = EditorTypes.CodeEditor, Description = "ColumnsConfigurationDescription", ExampleData = "<Columns><Column Name=\"Id\" Expression=\"'[Id]'\" ColumnType=\"Guid\" /><Column Name=\"LastName\" Expression=\"'[LastName]'\" ColumnType=\"String\" ColumnLength=\"250\" /><Column Name=\"FirstName\" Expression=\"'[FirstName]'\" ColumnType=\"String\" ColumnLength=\"250\" /><Column Name=\"Age\" Expression=\"[Age]\" ColumnType=\"int\" ColumnLength=\"3\" ColumnDecimals=\"0\" /></Columns>",
        HasXMLSchemaDefinition = true, XMLRootName = "Columns", XMLNodeName = "Column", XMLNodeProperties = "Name, Expression, ColumnType, ColumnLength, ColumnDecimals", XMLNodeMandatoryFields = "Name, ColumnType", XMLNodeDefaultValues = "ColumnType:string,nvarchar,int,numeric,decimal,datetime,bit,guid,bigint,smallint,smallmoney,float,money,date,datetime2,smalldatetime,char,nchar,ntext,text,uniqueidentifier,varchar,xml; ColumnDecimals:null,0,1,2")]
        public string ColumnsConfiguration { get; set; }

        /// <summary>
        /// Raw OutputParameters fragment of Name and Value pairs, also copied unchanged.
        /// </summary>
        [ContainerProperty(DisplayName = "Output_parameters_configuration", ResourceType = typeof(Resources.Resources), EditorType = EditorTypes.CodeEditor, Description = "Output_parameters_configuration_desc", ExampleData = "<OutputParameters><OutputParameter Name=\"P1\" Value=\"1\" /></OutputParameters>",
        HasXMLSchemaDefinition = true, XMLRootName = "OutputParameters", XMLNodeName = "OutputParameter", XMLNodeProperties = "Name, Value", XMLNodeMandatoryFields = "Name, Value")]
        public string OutputParametersConfiguration { get; set; }

        /// <summary>
        /// WriteXml does not write this property; it writes only the four template parts below.
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// Each template part is markup that WriteXml places inside its own section element of a
        /// generated Template element.
        /// </summary>
        [ContainerProperty(DisplayName = "TemplateHeader", EditorType = EditorTypes.CodeEditor,
            Description = "Template_desc",
            ExampleData = "<Template><body><record>{{INDEX}} {{FirstName}} {{LastName}}</record></body><footer>Numarul de inregistrari: [COUNT]</footer></Template>",
            ResourceType = typeof(Resources.Resources))]
        public string TemplateHeader { get; set; }

        [ContainerProperty(DisplayName = "TemplateContent", EditorType = EditorTypes.CodeEditor, ResourceType = typeof(Resources.Resources))]
        public string TemplateContent { get; set; }

        [ContainerProperty(DisplayName = "TemplateBody", EditorType = EditorTypes.CodeEditor, ResourceType = typeof(Resources.Resources))]
        public string TemplateBody { get; set; }

        [ContainerProperty(DisplayName = "TemplateFooter", EditorType = EditorTypes.CodeEditor, ResourceType = typeof(Resources.Resources))]
        public string TemplateFooter { get; set; }

        /// <summary>
        /// Written only when its HostType is something other than None.
        /// </summary>
        [ContainerProperty(DisplayName = "FtpConnection", IsCollapsed = true, ResourceType = typeof(Resources.Resources))]
        [SubClass]
        public FtpConnection FtpConnection { get; set; }

        [ContainerProperty(DisplayName = "NetworkCredentials", ResourceType = typeof(Resources.Resources), IsCollapsed = true)]
        [SubClass(Whitelist = "*,SecurePassword")]
        public NetworkCredentialAttrs NetworkCredentials { get; set; }

        /// <summary>
        /// Written only when Type is Database, and it must then be set.
        /// </summary>
        [ContainerProperty(DisplayName = "DatabaseCall", ResourceType = typeof(Resources.Resources), IsCollapsed = true)]
        public DatabaseCall DatabaseCall { get; set; }

        [ContainerProperty(DisplayName = "ArchiveOption", ResourceType = typeof(Resources.Resources), IsCollapsed = true)]
        public ArchiveOption ArchiveOption { get; set; }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Type attribute comes first because an attribute can't be written after child content
        /// on the open element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (this.Type != ExportTypes.Unknown)
            {
                writer.WriteAttributeString("Type", this.Type.ToString());
            }

            // FileType, FileName and FilePath elements are always written, in that order.
            writer.WriteStartElement("FileType");
            writer.WriteString(this.FileType.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("FileName");
            writer.WriteString(this.FileName);
            writer.WriteEndElement();

            writer.WriteStartElement("FilePath");
            writer.WriteString(this.FilePath);
            writer.WriteEndElement();

            if (!string.IsNullOrWhiteSpace(this.ColumnsConfiguration))
            {
                // WriteRaw inserts the text without escaping or checking it, so a malformed
                // fragment makes the whole output malformed.
                writer.WriteRaw(this.ColumnsConfiguration);
            }

            if (!string.IsNullOrWhiteSpace(this.OutputParametersConfiguration))
            {
                writer.WriteRaw(this.OutputParametersConfiguration);
            }

            // Non-blank sections are joined in the fixed order header, content, body, footer. For
            // example, with only TemplateBody set to "<record>{{X}}</record>" the output is
            // <Template><body><record>{{X}}</record></body></Template>.
            if (!string.IsNullOrWhiteSpace(this.TemplateHeader) || !string.IsNullOrWhiteSpace(this.TemplateContent) || !string.IsNullOrWhiteSpace(this.TemplateBody) || !string.IsNullOrWhiteSpace(this.TemplateFooter))
            {
                string xml = string.Empty;
                if (!string.IsNullOrWhiteSpace(this.TemplateHeader))
                {
                    xml += "<header>" + this.TemplateHeader + "</header>";
                }
                if (!string.IsNullOrWhiteSpace(this.TemplateContent))
                {
                    xml += "<content>" + this.TemplateContent + "</content>";
                }
                if (!string.IsNullOrWhiteSpace(this.TemplateBody))
                {
                    xml += "<body>" + this.TemplateBody + "</body>";
                }
                if (!string.IsNullOrWhiteSpace(this.TemplateFooter))
                {
                    xml += "<footer>" + this.TemplateFooter + "</footer>";
                }
                writer.WriteRaw("<Template>" + xml + "</Template>");
            }

            if (this.FtpConnection != null && this.FtpConnection.HostType != FtpHostTypes.None)
            {
                writer.WriteStartElement("Ftp");
                this.FtpConnection.WriteXml(writer);
                writer.WriteEndElement();
            }
            // Domain, user and password each become a separate element, and each only when it is
            // not blank.
            if (this.NetworkCredentials != null)
            {
                if (!string.IsNullOrWhiteSpace(this.NetworkCredentials.Domain))
                {
                    writer.WriteStartElement("NetworkDomain");
                    writer.WriteString(this.NetworkCredentials.Domain);
                    writer.WriteEndElement();
                }
                if (!string.IsNullOrWhiteSpace(this.NetworkCredentials.UserName))
                {
                    writer.WriteStartElement("NetworkUser");
                    writer.WriteString(this.NetworkCredentials.UserName);
                    writer.WriteEndElement();
                }
                if (!string.IsNullOrWhiteSpace(this.NetworkCredentials.Password))
                {
                    writer.WriteStartElement("NetworkPassword");
                    writer.WriteString(this.NetworkCredentials.Password);
                    writer.WriteEndElement();
                }
            }

            // DatabaseCall.WriteXml is called without a null check, so DatabaseCall must be set
            // whenever Type is Database; other types skip it.
            if (this.Type == ExportTypes.Database)
            {
                writer.WriteStartElement("DatabaseCall");
                this.DatabaseCall.WriteXml(writer);
                writer.WriteEndElement();
            }

            // ArchiveOption writes its own markup with no wrapper element.
            if (this.ArchiveOption != null)
            {
                this.ArchiveOption.WriteXml(writer);
            }
        }
    }
}
