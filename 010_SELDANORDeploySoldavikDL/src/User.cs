/*
 * Entity for a user account: personal and company fields, a salted password hash, confirmation and
 * blocking state, two-factor counters, and links to companies, domains, applications, emails and
 * application access grants. Members ending in 1 are a second relation to the same type.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class User
    {
        public User()
        {
            // Every collection starts empty, so a new user can take related rows without null
            // checks.
            this.Applications = new HashSet<Application>();
            this.Companies = new HashSet<Company>();
            this.Domains = new HashSet<Domain>();
            this.Users1 = new HashSet<User>();
            this.UserApplicationsAccesses = new HashSet<UserApplicationsAccess>();
            this.UserApplicationsAccesses1 = new HashSet<UserApplicationsAccess>();
            this.UserEmails = new HashSet<UserEmail>();
        }
    
        public System.Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string JobTitle { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }
        public string PostalCode { get; set; }
        public System.DateTime DateCreated { get; set; }
        public string PasswordSalt { get; set; }
        public string PasswordHash { get; set; }
        public bool IsDeleted { get; set; }
        public Nullable<System.Guid> PictureId { get; set; }
        /// <summary>
        /// Nullable, so a user can exist without a creating user or application.
        /// </summary>
        public Nullable<System.Guid> CreatedByUserId { get; set; }
        public Nullable<System.Guid> CreatedByApplicationId { get; set; }
        public System.Guid LanguageId { get; set; }
        public Nullable<System.Guid> CompanyEmployeesNumberValueId { get; set; }
        /// <summary>
        /// Counters for two-factor attempts and successes; plain ints that are 0 on a new object.
        /// </summary>
        public int TwoFactorAuthenticationTries { get; set; }
        public int TwoFactorAuthenticationSuccessfull { get; set; }
        public bool IsBlocked { get; set; }
        public bool IsConfirmed { get; set; }
        /// <summary>
        /// Null when no blocking reason is stored.
        /// </summary>
        public Nullable<int> BlockingReason { get; set; }
        public string tPassword { get; set; }
        public string tConfirmPassword { get; set; }
    
        public virtual ICollection<Application> Applications { get; set; }
        public virtual Application Application { get; set; }
        public virtual ICollection<Company> Companies { get; set; }
        public virtual ICollection<Domain> Domains { get; set; }
        /// <summary>
        /// Users1 and User1 both point at User, so the type relates to itself; which side each one
        /// is comes from the mapping.
        /// </summary>
        public virtual ICollection<User> Users1 { get; set; }
        public virtual User User1 { get; set; }
        /// <summary>
        /// Two collections of UserApplicationsAccess, matching its two User navigations, User and
        /// User1.
        /// </summary>
        public virtual ICollection<UserApplicationsAccess> UserApplicationsAccesses { get; set; }
        public virtual ICollection<UserApplicationsAccess> UserApplicationsAccesses1 { get; set; }
        public virtual ICollection<UserEmail> UserEmails { get; set; }
    }
}
