/*
 * Holds the settings of one file entry and writes them as Setting elements: whether the file has a
 * header row, and the XPath that selects column nodes in XML input. WriteXml reflects over the
 * public properties and emits one Setting element for each non-null value, named after the
 * property. A property added to this class therefore appears in the output without further
 * changes.
 */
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
    /// Implements the settings for the file
    /// </summary>
    public class FileSettings : IXmlSerializable  
    {
        /// <summary>
        /// Defines if header information exists in the file
        /// </summary>
        [ContainerProperty(DisplayName = "HasHeader", ResourceType = typeof(Resources.Resources))]
        public bool HasHeader { get; set; }
        /// <summary>
        /// Defines the Selection (Xpath) from the XML file
        /// </summary>
        [ContainerProperty(Description = "Select_column_nodes_in_xml", ExampleData = "//Worksheet/Row/Cell", ResourceType = typeof(Resources.Resources))]
        public string XPath { get; set; }

        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes only child elements. The caller, as in File.WriteXml, opens and closes the
        /// surrounding Settings element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // Reflection does not guarantee the order of the returned properties, so nothing
            // should depend on the order of the Setting elements.
            PropertyInfo[] properties = this.GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                var propertyValue = property.GetValue(this);
                // HasHeader is a bool, so it is never null and is always written, e.g.
                // Name="HasHeader" with the text False. XPath is skipped only when null; an empty
                // string still yields an empty Setting element.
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
