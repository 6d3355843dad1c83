/*
 * Entity for one email address of a user, with flags for active, primary, confirmed and test
 * addresses and whether the address can authenticate.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class UserEmail
    {
        public System.Guid Id { get; set; }
        public System.Guid UserId { get; set; }
        public string Email { get; set; }
        public System.DateTime DateAdded { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Type is free text here, not an enum.
        /// </summary>
        public string Type { get; set; }
        public bool IsPrimary { get; set; }
        public bool CanAuthenticate { get; set; }
        public bool IsTest { get; set; }
        public bool IsConfirmed { get; set; }
    
        public virtual User User { get; set; }
    }
}
