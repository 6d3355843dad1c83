/*
 * Bundles one application version's components with an FTP connection, the version id and name,
 * stage, branch and a DACPAC flag.
 */
using System;
using System.Collections.Generic;
namespace SELDANOR.Platform.Entities.Deployment
{
    public class DeployPackage
    {
        public List<Component> Components { get; set; }
        public FTPServer FTPConnection { get; set; }
        public int ApplicationVersionId { get; set; }
        public bool UseDacPac { get; set; }
        public string VersionName { get; set; }
        public Guid StageId { get; set; }
        public string Stage { get; set; }

        public string Branch { get; set; }
    }
}
