/*
 * Wraps build result lookups for one connection string: each call opens a fresh repository,
 * forwards the given Guid and disposes the repository before returning its answer.
 */
using System;
using System.Data.SqlClient;
using System.Linq.Expressions;
using SELDANOR.Tasks.Tester.DAL;

namespace SELDANOR.Tasks.Tester.BL
{
    public class BuildResultManager
    {
        private string connectionString;
        public BuildResultManager(string connectionString)
        {
            this.connectionString = connectionString;
        }
        
        public string GetApplicationBuildError(Guid sId)
        {
            // The using block disposes the repository even when the lookup throws, so no
            // repository outlives a single call.
            using (var buildResultRepository = new BuildResultRepository(connectionString))
            {
                return buildResultRepository.GetApplicationBuildError(sId);
            }
        }

        public bool GetBuildBySID(Guid sid)
        {
            using (var buildResultRepository = new BuildResultRepository(connectionString))
            {
                return buildResultRepository.GetBuildBySID(sid);
            }
        }
    }
}
