/*
 * Records a configuration file, by name and relative path, that belongs to one installation
 * component through InstallationComponentId.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public class InstallationComponentConfigurationFile
    {
        public System.Guid Id { get; set; }
        public System.Guid InstallationComponentId { get; set; }
        public string Name { get; set; }
        public string RelativePath { get; set; }
    
        public virtual InstallationComponent InstallationComponent { get; set; }
    }
}
