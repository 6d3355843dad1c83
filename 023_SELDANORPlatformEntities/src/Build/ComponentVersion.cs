/*
 * One version string of a component, with its creation date and package hash.
 */
using System;

namespace SELDANOR.Platform.Entities.Build
{
    public class ComponentVersion
    {
        public Guid Id { get; set; }
        public string Version { get; set; }
        public DateTime DateCreated { get; set; }

        public string PackageHash { get; set; }
    }
}
