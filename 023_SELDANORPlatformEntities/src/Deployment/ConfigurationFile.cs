/*
 * Names a configuration file and an optional relative path, which stays null when only a name is
 * passed.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    public class ConfigurationFile
    {
        public ConfigurationFile() { }

        public ConfigurationFile(string name, string relativePath = null)
        {
            Name = name;
            RelativePath = relativePath;
        }

        public string Name { get; set; }
        public string RelativePath { get; set; }
    }
}
