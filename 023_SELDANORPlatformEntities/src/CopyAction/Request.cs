/*
 * Carries one copy request from a source client environment to a destination one, naming each side
 * both by name and by Guid. It also holds the ticket, change request, status, dates, user,
 * company, XML payload and the admin users to log in or keep. Details holds the per-database
 * requests.
 */
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Projects.DM;
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.CopyAction
{
    public class Request
    {
        public int Id { get; set; }
        public string SourceClient { get; set; }
        public string SourceEnvironment { get; set; }
        public string DestinationClient { get; set; }
        public string DestinationEnvironment { get; set; }
        /// <summary>
        /// Resolves to CopyAction.Ticket, because a type in the enclosing namespace takes
        /// precedence over types brought in by the using directives outside it.
        /// </summary>
        public Ticket Ticket { get; set; }
        public Status Status { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Null when no modification date is set.
        /// </summary>
        public DateTime? DateModified { get; set; }
        /// <summary>
        /// Stored apart from Details.Databases, and nothing here keeps the two counts in step.
        /// </summary>
        public int NoDatabases { get; set; }
        public ClientChangeRequest ChangeRequest { get; set; }
        public RequestDetails Details { get; set; }
        public Guid SourceClientEnviromentId { get; set; }
        public Guid SourceClientId { get; set; }
        public Guid DestinationClientId { get; set; }
        public Guid DestinationClientEnvironmentId { get; set; }
        public int UserId { get; set; }
        public int? ActionId { get; set; }
        public string Source { get; set; }
        public string User { get; set; }
        public Guid CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
        public string XMLData { get; set; }
        public List<AdminUser> UsersToLogin { get; set; }
        public List<AdminUser> UsersToKeep { get; set; }
        public Action Action { get; set; }
        public bool SourceHasPlatform { get; set; }
    }
}
