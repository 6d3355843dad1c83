/*
 * Records the outcome of deploying scripts to one database on one SQL instance, and Exception
 * stays null unless a failure is stored.
 */
using System;
using SELDANOR.Platform.Entities.SQL;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class ScriptDeployResult
    {
        public ScriptDeployResult() { }

        public ScriptDeployResult(Instance instance, Database database)
        {
            Instance = instance;
            Database = database;
        }

        public Instance Instance { get; set; }
        public Database Database { get; set; }
        public Exception Exception { get; set; }
    }
}
