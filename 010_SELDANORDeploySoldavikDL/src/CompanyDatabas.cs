/*
 * Entity for a database attached to a company application on an instance, with an optional
 * Version.
 */
using System;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class CompanyDatabas
    {
        public System.Guid Id { get; set; }
        public System.Guid InstanceId { get; set; }
        public string DatabaseName { get; set; }
        public System.DateTime DateAdded { get; set; }
        public System.Guid CompanyApplicationId { get; set; }
        /// <summary>
        /// Nullable; repository lookups treat only true as initialized, so rows with null or false
        /// are hidden.
        /// </summary>
        public Nullable<bool> IsInitialized { get; set; }
        public string Version { get; set; }

        public virtual CompanyApplication CompanyApplication { get; set; }
        public virtual Instance Instance { get; set; }
    }
}
