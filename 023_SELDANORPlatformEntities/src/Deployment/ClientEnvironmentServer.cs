/*
 * Links a client server to an environment, with the date it was added and a SQL Server version
 * string.
 */
using SELDANOR.Platform.Entities.Hardware;

namespace SELDANOR.Platform.Entities.Deployment
{
    using System;

    public class ClientEnvironmentServer
    {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        /// <summary>
        /// Resolves to Deployment.Environment, not System.Environment, because members of the
        /// enclosing namespace are found before the using directive inside it.
        /// </summary>
        public Environment Environment { get; set; }
        public ClientServer Server { get; set; }

        public string SQLServerVersion { get; set; }
    }
}
