/*
 * Link row joining one installed application to one component, holding both foreign keys and their
 * navigation properties.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    public class InstalledApplicationComponent
    {
        public Guid Id { get; set; }
        public Guid InstalledApplicationId { get; set; }
        public Guid ComponentId { get; set; }
        public virtual Component Component { get; set; }
        public virtual InstalledApplication InstalledApplication { get; set; }
    }
}
