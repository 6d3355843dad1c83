using System;

namespace SELDANOR.Tasks.Model.Entities
{
    public class DatabaseBackup
    {
        /// <summary>
        /// Provisioning database call identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Provisioning database call.
        /// </summary>
        public DatabaseCall Provisioning { get; set; }

        /// <summary>
        /// Source database call.
        /// </summary>
        public DatabaseCall Source { get; set; }

        /// <summary>
        /// Settings database call.
        /// </summary>
        public System.Collections.Generic.List<Setting> Settings { get; set; }
    }

    public class DatabaseCall
    {
        /// <summary>
        /// Database call identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Database call instance.
        /// </summary>
        public string Instance { get; set; }

        /// <summary>
        /// Database call database.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Database call provider identifier.
        /// </summary>
        public Nullable<Guid> ProviderId { get; set; }

        /// <summary>
        /// Database call provider name.
        /// </summary>
        public string ProviderName { get; set; }

        /// <summary>
        /// Database call username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Database call password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Database call use default connection.
        /// </summary>
        public Nullable<bool> UseDefaultConnection { get; set; }

        /// <summary>
        /// Database call query type identifier.
        /// </summary>
        public Nullable<Guid> QueryTypeId { get; set; }

        /// <summary>
        /// Database call query type name.
        /// </summary>
        public string QueryTypeName { get; set; }

        /// <summary>
        /// Database call query.
        /// </summary>
        public string Query { get; set; }
    }
}
