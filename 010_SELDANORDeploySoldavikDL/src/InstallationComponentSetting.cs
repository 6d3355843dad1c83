/*
 * Stores one code and value pair for an installation component, tied to it through
 * InstallationComponentId.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public class InstallationComponentSetting
    {
        public System.Guid Id { get; set; }
        public System.Guid InstallationComponentId { get; set; }
        public string Code { get; set; }
        public string Value { get; set; }
    
        public virtual InstallationComponent InstallationComponent { get; set; }
    }
}
