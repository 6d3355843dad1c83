/*
 * Checks that XmlFileManager edits a config file in place. A temporary file holds a Port key in
 * two sections and a client endpoint, three calls change it, and the file is reloaded to assert
 * that only the appSettings entry and the endpoint attribute changed.
 */
using System.IO;
using System.Xml.Linq;
using SELDANOR.Deploy.Web.BL;
using Xunit;

namespace SELDANOR.DeployWeb.Tests
{
    // Host admin: editing a service's config file (an attribute, and an appSettings key).
    public class XmlFileManagerTests
    {
        [Fact]
        public void UpdatesOnlyTheAppSettingsKey_AndTheAttribute()
        {
            // GetTempFileName creates the file, and the finally block deletes it even when an
            // assertion fails.
            var path = Path.GetTempFileName();
            File.WriteAllText(path,
                "<configuration><cacheConfiguration><add key=\"Port\" value=\"6379\" /></cacheConfiguration>" +
                "<appSettings><add key=\"Port\" value=\"80\" /></appSettings>" +
                "<system.serviceModel><client><endpoint address=\"http://old/\" /></client></system.serviceModel></configuration>");
            try
            {
                var manager = new XmlFileManager();
                manager.UpdateConfigSetting("Port", "8080", path);
                manager.UpdateConfigSetting("New", "1", path);
                manager.UpdateXmlAttribute(path, "client", "endpoint", "address", "http://127.0.0.1:8733/");

                var doc = XDocument.Load(path);
                Assert.Equal("6379", (string)doc.Root.Element("cacheConfiguration").Element("add").Attribute("value"));
                var settings = doc.Root.Element("appSettings").Elements("add");
                // Assert.Collection also fixes the count at two, so the new key is appended after
                // Port rather than replacing it.
                Assert.Collection(settings,
                    el => Assert.Equal("8080", (string)el.Attribute("value")),
                    el => Assert.Equal("New", (string)el.Attribute("key")));
                Assert.Equal("http://127.0.0.1:8733/", (string)doc.Root.Element("system.serviceModel").Element("client").Element("endpoint").Attribute("address"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
