/*
 * Formats and reads XML. PrettyPrintXML reparses a string with LINQ to XML and writes it back
 * indented. The other helpers read and write node text and attributes on the System.Xml DOM, and
 * they turn null or blank arguments into quiet no-ops or default values.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Common
{
    public class XmlHelper
    {
        public static string PrettyPrintXML(string xml, bool newLineOnAttributes = true, bool escape = false)
        {
            if (xml.IsNullOrWhiteSpace())
            {
                // Returns null for blank input, where JsonHelper returns an empty string;
                // malformed XML makes XElement.Parse throw.
                return null;
            }

            StringBuilder sb = new StringBuilder();
            XElement root = XElement.Parse(xml);

            XmlWriterSettings settings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                Indent = true,
                NewLineOnAttributes = newLineOnAttributes,
                Encoding = Encoding.UTF8
            };

            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                root.Save(writer);
            }

            return escape ? sb.ToString().EscapeXML() : sb.ToString();
        }

        public static string GetInnerText(XmlNode parent, string selector)
        {
            if (parent == null || selector.IsNullOrWhiteSpace())
            {
                return null;
            }

            // The selector is an XPath expression evaluated from parent, and only the first match
            // is used.
            XmlNode node = parent.SelectSingleNode(selector);

            if (node == null)
            {
                return null;
            }

            return node.InnerText;
        }

        public static string GetAttributeValue(XmlNode node, string attributeName, string defaultValue = null)
        {
            if (node == null || attributeName.IsNullOrWhiteSpace())
            {
                return defaultValue;
            }

            XmlAttribute attr = node.Attributes?[attributeName];

            if (attr == null)
            {
                return defaultValue;
            }

            // A value that is present but empty or whitespace also yields defaultValue.
            return !attr.Value.IsNullOrWhiteSpace() ? attr.Value : defaultValue;
        }

        public static void SetAttributeValue(XmlNode node, string attributeName, string value, bool escape = false)
        {
            // A blank value returns without any change, so this method cannot clear or blank an
            // attribute.
            if (node == null || attributeName.IsNullOrWhiteSpace() || value.IsNullOrWhiteSpace())
            {
                return;
            }

            // A new attribute is added only to an XmlElement; any other node with an attribute
            // collection is left unchanged.
            if (node.Attributes != null && node.Attributes[attributeName] == null)
            {
                (node as XmlElement)?.SetAttribute(attributeName, escape ? value.EscapeXML() : value);
            }
            else if (node.Attributes != null)
            {
                node.Attributes[attributeName].Value = escape ? value.EscapeXML() : value;
            }
        }
    }
}
