/*
 * Flat result row carrying the DatabaseCall columns plus the provider and query type names. It has
 * no navigation properties, so reading it loads nothing further.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class GetDatabaseCall_Result
    {
        public System.Guid Id { get; set; }
        public string Instance { get; set; }
        public string DatabaseName { get; set; }
        public Nullable<System.Guid> ProviderId { get; set; }
        public string ProviderName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public Nullable<bool> UseDefaultConnection { get; set; }
        public Nullable<System.Guid> QueryTypeId { get; set; }
        public string QueryTypeName { get; set; }
        public string Query { get; set; }
    }
}
