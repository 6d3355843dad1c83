/*
 * Points a component installation item at one company database and a version to start from.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class DatabasesToRun
    {
        public Guid CompanyDatabaseId { get; set; }
        public Guid InstallationComponentItemId { get; set; }
        public string VersionToStart { get; set; }
    }
}
