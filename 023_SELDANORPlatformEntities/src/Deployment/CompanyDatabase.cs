/*
 * Describes one company database: instance and name, credentials as strings, version, size, an
 * existence flag and the IsAdmin, IsPM and IsTM flags.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    using System;

    public class CompanyDatabase
    {
        public Guid Id { get; set; }
        public string Instance { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public Guid CompanyId { get; set; }
        public string Version { get; set; }
        public int InstanceId { get; set; }
        public bool Exists { get; set; }
        public int Size { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsPM { get; set; }
        public bool IsTM { get; set; }
    }
}
