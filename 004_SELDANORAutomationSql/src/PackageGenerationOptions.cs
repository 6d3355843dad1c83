/*
 * Holds the settings shared by the package generators. Defaults are the app domain's friendly
 * name, version 1.0, the ".dbp" extension and deletion of temporary data, while ClearFolderAtStart
 * stays false.
 */
using System;

namespace SELDANOR.Automation.Sql
{
    public class PackageGenerationOptions
    {
        public string ApplicationName { get; set; }
        public Version Version { get; set; }
        public String Extension { get; set; }
        public Boolean DeleteTemporaryData { get; set; }
        public Boolean ClearFolderAtStart { get; set; }
        public PackageGenerationOptions()
        {
            ApplicationName = AppDomain.CurrentDomain.FriendlyName;
            Version = new Version(1, 0);
            Extension = ".dbp";
            DeleteTemporaryData = true;
        }
    }
}
