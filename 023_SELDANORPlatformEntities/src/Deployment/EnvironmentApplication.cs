/*
 * Records an application assigned to a client environment. It holds the client, network and
 * application ids, an optional version id, names, an optional date added and the installations run
 * for it.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class EnvironmentApplication
    {
        public Guid Id { get; set; }
        public Guid ClientId { get; set; }
        public Guid ClientEnvironmentId { get; set; }
        public int NetworkId { get; set; }
        public Guid ApplicationId { get; set; }
        public int? ApplicationVersionId { get; set; }
        public DateTime? DateAdded { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public List<ClientEnvironmentApplicationInstallation> ClientEnvironmentApplicationInstallations { get; set; }
    }
}
