/*
 * Groups the per-database script deployment results.
 */
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class ScriptDeployResultSet
    {
        public List<ScriptDeployResult> Results { get; set; }
    }
}
