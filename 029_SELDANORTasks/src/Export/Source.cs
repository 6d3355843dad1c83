/*
 * Describes where export data comes from: an export type plus a database call or a PM API call,
 * labelled for display through resources. Only writing to XML works; GetSchema and ReadXml throw.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Resources;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Export
{
    [Container]
    public class Source : IXmlSerializable
    {
        [ContainerProperty(DisplayName = "Type", ResourceType = typeof(Resources.Resources))]
        public ExportTypes Type { get; set; }
        [ContainerProperty(DisplayName = "DatabaseCall", ResourceType = typeof(Resources.Resources))]
        public DatabaseCall DatabaseCall { get; set; }
        [ContainerProperty(DisplayName = "PmAPICall", ResourceType = typeof(Resources.Resources))]
        public PmAPICall PmAPICall { get; set; }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs inside an element the caller has already opened, so Type becomes an attribute of
        /// that element and has to be written before any child element. Unknown is left out.
        /// DatabaseCall gets its own wrapper element, while PmAPICall writes its own markup.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (this.Type != ExportTypes.Unknown)
            {
                writer.WriteAttributeString("Type", this.Type.ToString());
            }
            if (this.DatabaseCall != null)
            {
                writer.WriteStartElement("DatabaseCall");
                this.DatabaseCall.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (this.PmAPICall != null)
            {
                this.PmAPICall.WriteXml(writer);
            }
        }
    }
}
