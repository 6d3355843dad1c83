/*
 * Entity granting a user access to a company application, with the grant date, the granting user
 * if any, free-form CustomData and CustomXml payloads, an optional contract and a VisibleInSAAS
 * flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class UserApplicationsAccess
    {
        public System.Guid Id { get; set; }
        public System.Guid UserId { get; set; }
        public System.DateTime DateGranted { get; set; }
        /// <summary>
        /// Nullable, unlike UserId, so a grant may have no granting user recorded.
        /// </summary>
        public Nullable<System.Guid> UserIdGranted { get; set; }
        public System.Guid CompanyApplicationId { get; set; }
        public string CustomData { get; set; }
        public bool VisibleInSAAS { get; set; }
        public string CustomXml { get; set; }
        public Nullable<System.Guid> ContractId { get; set; }
    
        public virtual CompanyApplication CompanyApplication { get; set; }
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
    }
}
