/*
 * Join entity that pairs one installed application with one component through two Guid foreign
 * keys, each mirrored by a navigation property.
 */
using System;

namespace SELDANOR.Deploy.Web.DAL
{
    public class InstalledApplicationComponent
    {
        public System.Guid Id { get; set; }
        public System.Guid InstalledApplicationId { get; set; }
        public System.Guid ComponentId { get; set; }
    
        public virtual Component Component { get; set; }
        public virtual InstalledApplication InstalledApplication { get; set; }
    }
}
