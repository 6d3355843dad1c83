/*
 * Application row with display, URL, ordering and feature-flag data, plus links to the companies
 * using it. It also has a single Application1 navigation and an Applications1 collection of the
 * same type, so applications reference each other. The constructor sets both collections to empty
 * sets.
 */
namespace SELDANOR.Deploy.Web.DAL
{
    using System;
    using System.Collections.Generic;
    
    public class Application
    {
        public Application()
        {
            this.Applications1 = new HashSet<Application>();
            this.CompanyApplications = new HashSet<CompanyApplication>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// IsDeleted and IsActive are separate flags, so a row can be inactive without being
        /// deleted.
        /// </summary>
        public bool IsDeleted { get; set; }
        public System.DateTime DateCreated { get; set; }
        public Nullable<System.Guid> UserId { get; set; }
        public string WebServiceUrl { get; set; }
        public string Url { get; set; }
        public bool IsActive { get; set; }
        public Nullable<System.Guid> MasterApplicationId { get; set; }
        public string SecretKey { get; set; }
        public bool HasRoles { get; set; }
        public bool HasCustomAccessData { get; set; }
        public string DefaultDocumentRelativePath { get; set; }
        public Nullable<System.Guid> PictureId { get; set; }
        public string Code { get; set; }
        public int Order { get; set; }
        public bool UseDBManagementSystem { get; set; }
        public string LogoutRelativePath { get; set; }
        public bool UseSubdomains { get; set; }
        public Nullable<System.Guid> DefaultThemeId { get; set; }
        public string FullName { get; set; }
        public string ToolsRelativePath { get; set; }
        public string Color { get; set; }
    
        public virtual ICollection<Application> Applications1 { get; set; }
        public virtual Application Application1 { get; set; }
        public virtual ICollection<CompanyApplication> CompanyApplications { get; set; }
    }
}
