/*
 * Reads build outcomes by SId: finds the newest matching build and returns its error log message,
 * or just checks whether any build has that SId.
 */
namespace SELDANOR.Tasks.Tester.DAL
{
    using System;
    using System.Linq;

    public class BuildResultRepository : BasicRepository
    {
        private const int ErrorLogType = 3;

        public BuildResultRepository(string connectionString) : base(connectionString) { }

        public string GetApplicationBuildError(Guid sId)
        {
            // Ordering by descending Id makes FirstOrDefault pick the build with the highest Id
            // among those sharing the SId.
            var builds = DataContext.ApplicationBuilds.OrderByDescending(el => el.Id);
            var build = builds.FirstOrDefault(el => el.SId == sId);

            if (build != null)
            {
                var buildLog = DataContext.ApplicationBuildLogs.FirstOrDefault(el => el.ApplicationBuildId == build.Id && el.Type == ErrorLogType);

                // Null means no error entry was found for that build.
                return buildLog == null ? null : buildLog.Message;
            }

            return null;
        }

        public bool GetBuildBySID(Guid sid)
        {
            return DataContext.ApplicationBuilds.Any(el => el.SId == sid);
        }
    }
}
