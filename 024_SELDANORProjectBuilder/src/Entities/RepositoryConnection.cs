/*
 * Connection details for a source repository, identified by a Guid, with server, account and
 * contact fields and a RepositoryType.
 */
using System;

namespace SELDANOR.ProjectBuilder.Entities
{
    public class RepositoryConnection
    {
        public Guid Id { get; set; }
        public RepositoryType Type { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
