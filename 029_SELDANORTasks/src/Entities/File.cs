/*
 * Defines one file entry of an operation: pattern name, display name, database call, column
 * configuration XML, settings and order index. It serializes the entry as its own File element.
 * WriteXml writes each scalar as an attribute only when it is set. It then nests DatabaseCall and
 * Settings in their own elements, delegating to their WriteXml, and inserts ColumnsXml unchanged
 * between those two.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Resources;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Entities
{
    [ContainerProperty(DisplayName = "File")]
    public class File :IXmlSerializable
    {

        [ContainerProperty(DisplayName = "FilePattern", ResourceType = typeof(Resources.Resources))]
        public string FilePatternName { get; set; }

        [ContainerProperty(DisplayName = "DisplayName", ResourceType = typeof(Resources.Resources))]
        public string DisplayName { get; set; }

        [ContainerProperty(DisplayName = "DatabaseCall", ResourceType = typeof(Resources.Resources))]
        public Calls.DatabaseCall DatabaseCall { get; set; }

        /// <summary>
        /// The attribute drives an XML editor for this value, giving the Columns root, the Column
        /// node name, the node attributes, which of them are mandatory, and the allowed Type
        /// values.
        /// </summary>
        [ContainerProperty(DisplayName = "ColumnsConfiguration", ResourceType = typeof(Resources.Resources), EditorType= EditorTypes.Xml, Description = "ColumnsConfigurationDescriptionImport",
            ExampleData = "<Columns><Column Name=\"Id\" Alias=\"Id\" Type=\"Guid\" XPath=\"Id\" /><Column Name=\"LastName\" Alias=\"LastName\" Type=\"String\" XPath=\"LastName\" /><Column Name=\"FirstName\" Alias=\"FirstName\" Type=\"String\" XPath=\"FirstName\" /><Column Name=\"Age\" Alias=\"Age\" Type=\"Integer\" XPath=\"Age\" /></Columns>",
            HasXMLSchemaDefinition = true, XMLRootName = "Columns", XMLNodeName = "Column", XMLNodeProperties = "Name, Alias, Type, XPath", XMLNodeMandatoryFields="Name, Alias, Type", XMLNodeDefaultValues= "Type:string,int,integer,numeric,decimal,datetime,bit,boolean,guid,time,time(0)")]
        public string ColumnsXml { get; set; }

        [ContainerProperty(DisplayName = "Settings", ResourceType = typeof(Resources.Resources), IsCollapsed = true)]
        [SubClass]
        public FileSettings Settings { get; set; }

        [ContainerProperty(DisplayName = "FilesOrder", ResourceType = typeof(Resources.Resources))]
        public int? FileOrderIndex { get; set; }

        public XmlSchema GetSchema()
        {
            throw new System.NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Opens and closes the File element itself. For example, with only FilePatternName set to
        /// *.csv, the output is an empty File element with one attribute.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("File");
            if (!string.IsNullOrWhiteSpace(this.FilePatternName))
            {
                writer.WriteAttributeString("FilePatternName", this.FilePatternName);
            }
            if (!string.IsNullOrWhiteSpace(this.DisplayName))
            {
                writer.WriteAttributeString("DisplayName", this.DisplayName);
            }
            // All attributes come before the first child element, because once child content has
            // started an XmlWriter cannot add more attributes to File.
            if (this.FileOrderIndex!= null)
            {
                writer.WriteAttributeString("FileOrderIndex", this.FileOrderIndex.ToString());
            }
            if (this.DatabaseCall != null)
            {
                writer.WriteStartElement("DatabaseCall");
                this.DatabaseCall.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (!string.IsNullOrWhiteSpace(this.ColumnsXml))
            {
                // WriteRaw inserts the text without escaping or checking it, so ColumnsXml must
                // itself be well-formed XML, like the Columns example above, or the written
                // document is malformed.
                writer.WriteRaw(this.ColumnsXml);
            }
            // The Settings wrapper element is written here, because FileSettings.WriteXml emits
            // only the inner Setting elements.
            if (this.Settings!=null)
            {
                writer.WriteStartElement("Settings");
                this.Settings.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

        }
    }
}
