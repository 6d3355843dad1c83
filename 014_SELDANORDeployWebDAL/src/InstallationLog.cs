using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Platform.Entities;
using System;
using System.ComponentModel.DataAnnotations;


namespace SELDANOR.Deploy.Web.DAL
{
    /// <summary>
    /// Table for installation log
    /// </summary>
    public class InstallationLog
    {
        /// <summary>
        /// Identifier of the Installation log
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Foreign key on the Installation
        /// </summary>
        public Guid InstallationId { get; set; }

        /// <summary>
        /// Log message Date
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Log message text, optional
        /// </summary>
        [StringLength(4000, ErrorMessage = "Message text can't be longer than 4000 characters.")]
        public string Message { get; set; }

        /// <summary>
        /// Log message type
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Comma separated log tags
        /// </summary>
        [StringLength(100, ErrorMessage = "Flags text can't be longer than 100 characters.")]
        public string Tags { get; set; }


        /// <summary>
        /// One InstallationLog is related to one Installation, nav prop
        /// </summary>
        public virtual Installation Installation { get; set; }

    }
}
