/*
 * Models the assert section of an import task as a small tree and writes it out as nested XML.
 * Assert holds an optional VerifyEquality and CleanUp, VerifyEquality holds an ExpectedResult, and
 * ExpectedResult and CleanUp each hold a DatabaseCall. Each WriteXml opens its own element, hands
 * the writer to any non-null child, then closes its element, so a null child leaves no trace in
 * the output. VerifyAllLeafObjectsNull walks the same tree to tell whether any connection or query
 * text was filled in.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Calls;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Import
{
    public class Assert : IXmlSerializable
    {
        [ContainerProperty(DisplayName = "VerifyEquality",
            ResourceType = typeof(Resources.Resources))]
        public VerifyEquality VerifyEquality
        { get; set; }

        [ContainerProperty]
        public CleanUp CleanUp
        { get; set; }

        /// <summary>
        /// Children are written in a fixed order, VerifyEquality before CleanUp. With both null the
        /// result is an empty Assert element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Assert");
            if (VerifyEquality != null)
            {
                VerifyEquality.WriteXml(writer);
            }
            if (CleanUp != null)
            {
                CleanUp.WriteXml(writer);
            }

            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Checks ten strings: the database, instance, password and username of the connection data
        /// plus the query content, for both the clean-up call and the expected-result call. A null
        /// anywhere along a chain counts as empty through the null-conditional operators. It
        /// returns false at the first string that has non-whitespace text, so a CleanUp whose only
        /// set value is a Query.Content of "  " still yields true.
        /// </summary>
        public bool VerifyAllLeafObjectsNull()
        {
            if (!string.IsNullOrWhiteSpace(CleanUp?.DatabaseCall?.ConnectionData?.Database))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(CleanUp?.DatabaseCall?.ConnectionData?.Instance))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(CleanUp?.DatabaseCall?.ConnectionData?.Password))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(CleanUp?.DatabaseCall?.ConnectionData?.Username))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(CleanUp?.DatabaseCall?.Query?.Content))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(VerifyEquality?.ExpectedResult?.DatabaseCall?.ConnectionData?.Database))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(VerifyEquality?.ExpectedResult?.DatabaseCall?.ConnectionData?.Instance))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(VerifyEquality?.ExpectedResult?.DatabaseCall?.ConnectionData?.Password))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(VerifyEquality?.ExpectedResult?.DatabaseCall?.ConnectionData?.Username))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(VerifyEquality?.ExpectedResult?.DatabaseCall?.Query?.Content))
            {
                return false;
            }
            return true;
        }
    }

    public class VerifyEquality : IXmlSerializable
    {
        [ContainerProperty(DisplayName = "ExpectedResult",
            ResourceType = typeof(Resources.Resources))]
        public ExpectedResult ExpectedResult
        { get; set; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("VerifyEquality");
            if (ExpectedResult != null)
            {
                ExpectedResult.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }
    }

    public class ExpectedResult : IXmlSerializable
    {
        [ContainerProperty]
        public DatabaseCall DatabaseCall
        { get; set; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ExpectedResult");
            if (DatabaseCall != null)
            {
                // This class writes the DatabaseCall wrapper element itself, so whatever
                // DatabaseCall.WriteXml emits ends up inside it.
                writer.WriteStartElement("DatabaseCall");
                DatabaseCall.WriteXml(writer);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }
    }

    public class CleanUp : IXmlSerializable
    {
        [ContainerProperty(DisplayName = "DatabaseCall",
            ResourceType = typeof(Resources.Resources))]
        public DatabaseCall DatabaseCall
        { get; set; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("CleanUp");
            if (DatabaseCall != null)
            {
                // As in ExpectedResult, the DatabaseCall element is opened here around the call's
                // own output.
                writer.WriteStartElement("DatabaseCall");
                DatabaseCall.WriteXml(writer);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }
    }

}
