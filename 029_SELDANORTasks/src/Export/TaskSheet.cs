/*
 * Names one output sheet and its data Source. WriteXml produces a Sheet element with a Name
 * attribute containing a Source element, on which the source's Type is written as an attribute.
 * SheetId is not serialized, and reading from XML throws.
 */
using SELDANOR.CSharp.Attributes;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Export
{
    [ContainerProperty(DisplayName = "Sheet")]
    public class TaskSheet : IXmlSerializable
    {
        [ContainerProperty]
        public string Name { get; set; }
        public int? SheetId { get; set; }
        [ContainerProperty]
        public Source Source { get; set; }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Sheet");

            writer.WriteAttributeString("Name", this.Name);

            writer.WriteStartElement("Source");
            // Source must be set; its WriteXml runs inside the open Source element.
            this.Source.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
}
