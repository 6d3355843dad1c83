/*
 * Entity holding one database call's connection details and query text. It points to an optional
 * provider and an optional query type. It also collects the exports, imports, files, parameters
 * and operation links that use the call.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class DatabaseCall
    {
        public DatabaseCall()
        {
            this.DatabaseCallOperationsDetails = new HashSet<DatabaseCallOperationsDetail>();
            this.Exports = new HashSet<Export>();
            this.Files = new HashSet<File>();
            this.Imports = new HashSet<Import>();
            // Import refers to DatabaseCall twice, through DatabaseCall and DatabaseCall1, so
            // there is one inverse set for each of those references.
            this.Imports1 = new HashSet<Import>();
            this.Parameters = new HashSet<Parameter>();
        }
    
        public System.Guid Id { get; set; }
        public string Instance { get; set; }
        public string DatabaseName { get; set; }
        /// <summary>
        /// ProviderId and QueryTypeId are nullable, so Provider and QueryType can be null.
        /// </summary>
        public Nullable<System.Guid> ProviderId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Null, false and true are distinct states that callers must handle.
        /// </summary>
        public Nullable<bool> UseDefaultConnection { get; set; }
        public Nullable<System.Guid> QueryTypeId { get; set; }
        public string Query { get; set; }
    
        public virtual Provider Provider { get; set; }
        public virtual QueryType QueryType { get; set; }
        public virtual ICollection<DatabaseCallOperationsDetail> DatabaseCallOperationsDetails { get; set; }
        public virtual ICollection<Export> Exports { get; set; }
        public virtual ICollection<File> Files { get; set; }
        public virtual ICollection<Import> Imports { get; set; }
        public virtual ICollection<Import> Imports1 { get; set; }
        public virtual ICollection<Parameter> Parameters { get; set; }
    }
}
