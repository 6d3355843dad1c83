/*
 * Updates or inserts one key/value entry in the appSettings section of an XML configuration file,
 * then writes the file back in place. The file is loaded fresh on each call, so nothing is kept
 * between updates.
 */
using System;
using System.Xml;

namespace SELDANOR.Deploy.Web.BL
{
    public class AppConfigParser
    {
        /// <summary>
        /// Should be used only after the configuration file in support directory was updated.
        /// Otherwise the setting is not found there and it is added like new setting, in the end of the file. 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void UpdateConfigSetting(string key, string value, string filePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, Load does not fetch any external DTD or entity that the file
            // refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filePath);

            XmlNode appSettingsNode = xmlDoc.SelectSingleNode("//appSettings");

            if (appSettingsNode == null)
            {
                throw new InvalidOperationException("appSettings section not found in config file.");
            }

            // Example: key "WEB:Port" selects the add element whose key attribute is WEB:Port. A
            // missing key yields null, and the else branch appends a new element.
            XmlElement elem = (XmlElement)appSettingsNode.SelectSingleNode(string.Format("add[@key='{0}']", key));

            if (elem != null)
            {
                // if key is found, only change the value
                elem.SetAttribute("value", value);
            }
            else
            {
                // key not found, create it with specitif attributes
                elem = xmlDoc.CreateElement("add");
                elem.SetAttribute("key", key);
                elem.SetAttribute("value", value);
                appSettingsNode.AppendChild(elem);
            }

            // The change is written only here, so a missing appSettings section leaves the file
            // untouched.
            xmlDoc.Save(filePath);
        }

    }
}
