using SELDANOR.CSharp.Attributes;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Export
{
    /// <summary>
    /// Verify Equality
    /// </summary>
    public class Assert : IXmlSerializable
    {
        /// <summary>
        /// VerifyEquality
        /// </summary>
        [ContainerProperty(DisplayName = "VerifyEquality", ResourceType = typeof(Resources.Resources))]
        public VerifyEquality VerifyEquality { get; set; }

        /// <summary>
        /// AssertSettings
        /// </summary>
        [ContainerProperty(DisplayName = "AssertSettings", ResourceType = typeof(Resources.Resources))]
        public AssertSettings Settings { get; set; }

        /// <summary>
        /// Write XML
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Assert");
            if (this.VerifyEquality != null)
            {
                if (!string.IsNullOrWhiteSpace(this.VerifyEquality?.ExpectedResult))
                {
                    this.VerifyEquality.WriteXml(writer);
                }
            }
            if (Settings != null)
            {
                Settings.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Get XML Schema
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Read XML
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Verify if all leaf objects null
        /// </summary>
        /// <returns></returns>
        public bool VerifyAllLeafObjectsNull()
        {
            if (!string.IsNullOrWhiteSpace(this.VerifyEquality?.ExpectedResult))
            {
                return false;
            }

            if (this.Settings?.DeleteGeneratedFiles != null)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Verifies if the generated CSV File under TaskResult stays the same.
    /// </summary>
    public class VerifyEquality : IXmlSerializable
    {
        /// <summary>
        /// The path of the expected result file
        /// </summary>
        [ContainerProperty(DisplayName = "ExpectedResult", ResourceType = typeof(Resources.Resources))]
        public string ExpectedResult { get; set; }

        /// <summary>
        /// Write XML
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("VerifyEquality");

            if (!string.IsNullOrWhiteSpace(ExpectedResult))
            {
                writer.WriteStartElement("ExpectedResult");
                writer.WriteString(ExpectedResult);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Get XML Schema
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Read XML
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }
    }

    public class AssertSettings : IXmlSerializable
    {
        /// <summary>
        /// Deletes generated files
        /// </summary>
        [ContainerProperty(DisplayName = "DeleteGeneratedFiles", ResourceType = typeof(Resources.Resources))]
        public bool? DeleteGeneratedFiles { get; set; }

        /// <summary>
        /// Write Xml
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Settings");
            if (DeleteGeneratedFiles != null)
            {
                writer.WriteStartElement("DeleteGeneratedFiles");
                writer.WriteString(this.DeleteGeneratedFiles.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Get schema
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Read Xml
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }
    }
}
