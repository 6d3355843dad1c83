/*
 * Links an environment to a SQL instance. RegisterReleaseEnvironment marks the main database
 * instance primary and a separate log instance not primary.
 */
using System;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class EnvironmentInstance
    {
        public System.Guid Id { get; set; }
        public System.Guid EnvironmentId { get; set; }
        public int SQLInstanceId { get; set; }
        public bool IsPrimary { get; set; }
    
        public virtual SQLInstance SQLInstance { get; set; }
        public virtual Environment Environment { get; set; }
    }
}
