/*
 * Central entity for one step of a task. It has a name, a type, a parent Task and an optional date
 * added. The work it performs, such as database calls, emails, exports, HTTP calls, imports, files
 * and settings, hangs off it through the collections below. Every collection starts empty, so
 * callers can add to it right away.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class Operation
    {
        public Operation()
        {
            this.DatabaseCallOperationsDetails = new HashSet<DatabaseCallOperationsDetail>();
            this.EmailOperations = new HashSet<EmailOperation>();
            // Emails and EmailOperations are separate paths: an Email carries its own OperationId,
            // while an EmailOperation is a join row pairing an email with an operation.
            this.Emails = new HashSet<Email>();
            this.Exports = new HashSet<Export>();
            this.HttpCalls = new HashSet<HttpCall>();
            this.Imports = new HashSet<Import>();
            this.OperationFiles = new HashSet<OperationFile>();
            this.OperationSettings = new HashSet<OperationSetting>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public System.Guid TypeId { get; set; }
        public System.Guid TaskId { get; set; }
        /// <summary>
        /// DateAdded is nullable, so readers must allow for a missing date.
        /// </summary>
        public Nullable<System.DateTime> DateAdded { get; set; }
    
        public virtual ICollection<DatabaseCallOperationsDetail> DatabaseCallOperationsDetails { get; set; }
        public virtual ICollection<EmailOperation> EmailOperations { get; set; }
        public virtual ICollection<Email> Emails { get; set; }
        public virtual ICollection<Export> Exports { get; set; }
        public virtual ICollection<HttpCall> HttpCalls { get; set; }
        public virtual ICollection<Import> Imports { get; set; }
        public virtual ICollection<OperationFile> OperationFiles { get; set; }
        public virtual OperationsType OperationsType { get; set; }
        public virtual Task Task { get; set; }
        public virtual ICollection<OperationSetting> OperationSettings { get; set; }
    }
}
