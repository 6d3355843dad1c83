/*
 * Records an item of one installation component with its identifier, version text, date and an
 * integer status, linked through InstallationComponentId.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public class InstallationComponentItem
    {
        public System.Guid Id { get; set; }
        public System.Guid InstallationComponentId { get; set; }
        public int Status { get; set; }
        public string Identifier { get; set; }
        public System.DateTime Date { get; set; }
        public string Version { get; set; }
    
        public virtual InstallationComponent InstallationComponent { get; set; }
    }
}
