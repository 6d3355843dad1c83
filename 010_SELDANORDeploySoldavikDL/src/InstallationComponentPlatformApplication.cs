/*
 * Links one installation component to a platform application by pairing InstallationComponentId
 * with PlatformApplicationId.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public class InstallationComponentPlatformApplication
    {
        public System.Guid Id { get; set; }
        public System.Guid InstallationComponentId { get; set; }
        public System.Guid PlatformApplicationId { get; set; }
    
        public virtual InstallationComponent InstallationComponent { get; set; }
    }
}
