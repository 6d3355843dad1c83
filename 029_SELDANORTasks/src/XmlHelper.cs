/*
 * Lookups into parsed XML that return null or a caller-supplied default instead of throwing when
 * the node, selector or target is missing.
 */
using System.Xml;

namespace SELDANOR.Tasks
{
    public class XmlHelper
    {
        /// <summary>
        /// Gets inner text value for the select single node of the selector argument
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static string GetInnerText(XmlNode parent, string selector)
        {
            // selector is an XPath expression evaluated against parent. Only the first match is
            // read, and its InnerText includes the text of all descendants.
            if (parent == null || string.IsNullOrWhiteSpace(selector))
                return null;

            var node = parent.SelectSingleNode(selector);
            if (node == null) return null;

            return node.InnerText;
        }

        /// <summary>
        /// Returns defaultValue when node is null, the name is blank, the attribute is absent, or
        /// its value is empty or whitespace.
        /// </summary>
        public static string GetAttributeValue(XmlNode node, string attributeName, string defaultValue = null)
        {
            if (node == null || string.IsNullOrWhiteSpace(attributeName))
                return defaultValue;

            var attribute = node.Attributes[attributeName];
            if (attribute == null) return defaultValue;

            if (!string.IsNullOrWhiteSpace(attribute.Value))
                return attribute.Value;

            return defaultValue;
        }
    }
}
