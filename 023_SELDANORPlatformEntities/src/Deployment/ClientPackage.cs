/*
 * Describes what a client has for one application. ClientComponent gives each component's id, name
 * and current version, and ClientPackage groups those under a client, application, optional
 * version, stage and branch.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    using System;
    using System.Collections.Generic;

    public class ClientComponent
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string CurrentVersion { get; set; }
    }

    public class ClientPackage
    {
        public Guid ClientId { get; set; }
        public Guid ApplicationId { get; set; }
        public int? ApplicationVersionId { get; set; }
        public Guid StageId { get; set; }
        public string Branch { get; set; }
        public List<ClientComponent> Components { get; set; }
    }
}
