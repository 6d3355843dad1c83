using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Platform.Entities;
using System;
using System.ComponentModel.DataAnnotations;


namespace SELDANOR.Deploy.Web.DAL
{
    /// <summary>
    /// Table for InstallationComponent settings (Extensions)
    /// </summary>
    public class InstallationComponentSetting
    {
        /// <summary>
        /// Indentifier of InstallationComponentSetting
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// InstallationComponent property
        /// </summary>
        public Guid InstallationComponentId { get; set; }
        public virtual InstallationComponent InstallationComponent { get; set; }

        /// <summary>
        /// Setting Code, character length is up to 100 symbols 
        /// </summary>
        [StringLength(100, ErrorMessage = "Description can't be longer than 100 characters.")]
        public string Code { get; set; }

        /// <summary>
        /// Setting Value, null or character length is up to 200 symbols 
        /// </summary>
        [StringLength(200, ErrorMessage = "Value text can't be longer than 200 characters.")]
        public string Value { get; set; }
    }
}
