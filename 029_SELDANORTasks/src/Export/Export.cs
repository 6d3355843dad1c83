/*
 * Describes an export task made of optional Source, Settings, Target, Encryption and Assert parts
 * and turns it into XML; reading XML back is not supported and throws. WriteXml writes only child
 * elements, leaving the enclosing element to the caller, and skips each part that is null.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Export
{
    [Container]
    public class Export : IXmlSerializable
    {
        [ContainerProperty(IsCollapsed = false, DisplayName = "Source", ResourceType = typeof(Resources.Resources))]
        public Source Source { get; set; }

        [ContainerProperty(IsCollapsed = true, DisplayName = "Settings", ResourceType = typeof(Resources.Resources))]
        [SubClass]
        public Settings Settings { get; set; }

        [ContainerProperty(DisplayName = "Target", ResourceType = typeof(Resources.Resources))]
        [SubClass]
        public Target Target { get; set; }

        [ContainerProperty(IsCollapsed =true, DisplayName="Encryption", ResourceType=typeof(Resources.Resources))]
        [SubClass]
        public Encryption Encryption { get; set; }

        [ContainerProperty(DisplayName = "Assert", IsCollapsed = true, ResourceType = typeof(Resources.Resources))]
        [SubClass]
        public Assert Assert { get; set; }
        public XmlSchema GetSchema()
        {
            throw new System.NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The output order is Source, Target, Settings, Assert, Encryption, which differs from the
        /// property order; changing it changes the produced document.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (this.Source != null)
            {
                // The wrapping element is written here, around what Source.WriteXml writes.
                writer.WriteStartElement("Source");
                this.Source.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (this.Target != null)
            {
                writer.WriteStartElement("Target");
                this.Target.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (this.Settings != null)
            {
                writer.WriteStartElement("Settings");
                this.Settings.WriteXml(writer);
                writer.WriteEndElement();
            }

            // An Assert with a blank ExpectedResult and no DeleteGeneratedFiles value is left out
            // entirely, so no empty Assert element appears.
            if (this.Assert != null && !this.Assert.VerifyAllLeafObjectsNull())
            {
                this.Assert.WriteXml(writer);
            }

            if(this.Encryption != null)
            {
                // Unlike Source, Target and Settings, Encryption gets no wrapping element here.
                this.Encryption.WriteXml(writer);
            }
        }
    }
}
