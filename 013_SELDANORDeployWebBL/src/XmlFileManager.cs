/*
 * Edits XML configuration files on disk in place. One method sets an attribute on a chosen
 * element, and the other sets or adds an appSettings entry. Both load the whole file, change it in
 * memory and save it back to the same path.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SELDANOR.Deploy.Web.BL
{
    public class XmlFileManager
    {
        public void UpdateXmlAttribute(string configPath, string nodeName, string elementName, string attributeName, string value)
        {
            // Every argument must be non-blank, so this method cannot clear an attribute to an
            // empty value.
            if(string.IsNullOrWhiteSpace(configPath))
                throw new ArgumentNullException("configPath");
            if(string.IsNullOrWhiteSpace(nodeName))
                throw new ArgumentNullException("nodeName");
            if(string.IsNullOrWhiteSpace(elementName))
                throw new ArgumentNullException("elementName");
            if(string.IsNullOrWhiteSpace(attributeName))
                throw new ArgumentNullException("attributeName");
            if(string.IsNullOrWhiteSpace(value))
                throw new ArgumentNullException("value");
            var xmlDoc = XDocument.Load(configPath);
            // Takes the first elementName child under any element named nodeName anywhere in the
            // document; names are matched without a namespace.
            var xElement = xmlDoc.Descendants(nodeName).Elements(elementName).FirstOrDefault();
            xElement.SetAttributeValue(attributeName, value);
            xmlDoc.Save(configPath);
        }

        public void UpdateConfigSetting(string key, string value, string filePath)
        {
            // A blank path, such as the null GetConfigFilePath returns for an unknown service, is
            // ignored without error.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }
            var doc = new XmlDocument();
            // Setting XmlResolver to null keeps the load from resolving external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(filePath);
            var appSettingsNode = doc.SelectSingleNode("//appSettings");

            if (appSettingsNode == null)
            {
                throw new InvalidOperationException("appSettings section not found in config file.");
            }

            // Looks for the first add element whose key equals the given key exactly; a null key
            // is compared as an empty string. An existing entry gets its value replaced. Otherwise
            // a new add element is appended at the end of the first appSettings section found.
            var settingElement = appSettingsNode.SelectNodes("add").OfType<XmlElement>().FirstOrDefault(el => el.HasAttribute("key") && el.GetAttribute("key") == (key ?? string.Empty));
            if (settingElement != null)
                settingElement.SetAttribute("value", value);
            else
            {
                settingElement = doc.CreateElement("add");
                settingElement.SetAttribute("key", key);
                settingElement.SetAttribute("value", value);
                appSettingsNode.AppendChild(settingElement);
            }
            doc.Save(filePath);
        }
    }
}
