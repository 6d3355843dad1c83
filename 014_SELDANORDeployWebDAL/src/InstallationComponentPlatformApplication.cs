/*
 * Row linking one installation component to one platform application through their Guid keys; only
 * the component side has a navigation property, so the application is known here by its id alone.
 */
using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Platform.Entities;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELDANOR.Deploy.Web.DAL
{
    public class InstallationComponentPlatformApplication
    {
        /// <summary>
        /// Indentifier of InstallationComponentPlatformApplication
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// InstallationComponent property
        /// </summary>
        public Guid InstallationComponentId { get; set; }
        /// <summary>
        /// Object form of the InstallationComponentId key above; keep the two pointing at the same
        /// component.
        /// </summary>
        public virtual InstallationComponent InstallationComponent { get; set; }

        /// <summary>
        /// PlatformApplication property
        /// </summary>
        public Guid PlatformApplicationId { get; set; }
    }
}
