/*
 * Keeps an in-memory map of future scheduled installations and starts each one when its scheduled
 * time arrives. Start launches two background loops that share that map under a lock on it. One
 * loop periodically reads every environment's scheduled installations from its database, marks
 * past-due ones expired and adds new future ones. The other checks the map every ten seconds and
 * hands due requests to DeployEngine. RemoveInstallationFromList lets other code drop an entry,
 * and Stop clears the flag both loops test, so they end after their current wait.
 */
using SELDANOR.Platform.Entities.Deployment.Requests;
using ScheduledInstallation = SELDANOR.Platform.Entities.Deployment.ScheduledInstallation;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using System.Configuration;


namespace SELDANOR.Deploy.Soldavik
{
    /// <summary>
    /// Scheduler to run installations.
    /// Periodically fetches installation requests from all environements.
    /// </summary>
    public class SchedulerEngine
    {
        /// <summary>
        /// Private so that the single shared object is only reached through Instance.
        /// </summary>
        private SchedulerEngine()
        {
        }

        private static SchedulerEngine instance;
        private bool isRunning;

        /// <summary>
        /// Default interval between discovery passes; Start replaces it with the configured number
        /// of minutes.
        /// </summary>
        private TimeSpan discoverWaitMinutes = new TimeSpan(0, 30, 0);

        public static SchedulerEngine Instance
        {
            get { return instance ?? (instance = new SchedulerEngine()); }
        }


        /// <summary>
        /// Pending installations keyed by the request that will be queued, with the scheduled
        /// record holding its time and id; every read or change of this map happens inside
        /// lock(installRequests).
        /// </summary>
        private Dictionary<InstallRequest, ScheduledInstallation> installRequests = new Dictionary<InstallRequest, ScheduledInstallation>();

        public void Start()
        {
            // Set before the tasks start so both loops pass their while check on the first
            // iteration.
            isRunning = true;
            // The configured value is whole minutes, so a setting of 15 gives a 15-minute
            // interval.
            discoverWaitMinutes = new TimeSpan(0, Configuration.SchedulerDiscoverMinutes, 0);

            Log.Info("Starting scheduler engine");

            //start operation to discover scheduled updates
            Task retrieveTask = new Task(() =>
            {
                while (isRunning)
                {
                    // Runs at once on start and then after each wait; the Join on the current
                    // thread that follows can never see that thread end, so it simply blocks for
                    // the full discovery interval.
                    try
                    {
                        DiscoverScheduledTasks();
                    }
                    catch (Exception ex)
                    {
                        // A pass that fails before its per-environment try (e.g. the admin database
                        // briefly unreachable) is logged; the next pass runs after the wait.
                        Log.Error(ex);
                    }

                    //wait until next discover time
                    Thread.CurrentThread.Join(this.discoverWaitMinutes);
                }
            });
            // A Task built with new Task does nothing until Start is called.
            retrieveTask.Start();


            //start operation to run scheduled updates
            Task runTask = new Task(() =>
            {
                while (isRunning)
                {
                    // Holding the lock for the whole scan keeps discovery and
                    // RemoveInstallationFromList from changing the map meanwhile.
                    lock (installRequests)
                    {
                        //get all scheduled requests
                        foreach (var installRequest in installRequests.Keys.ToList())
                        {
                            //get scheduled date for corresponding request
                            var scheduledInstallation = installRequests[installRequest];

                            // A request is due from 10 seconds before its scheduled date on; e.g.
                            // scheduled for 14:00:00 and checked at 13:59:55 gives -5 seconds, so it
                            // starts. A poll that comes later than 10 seconds after the date (slow
                            // scan holding the lock) still starts it instead of leaving it behind.
                            if (DateTime.Now.Subtract(scheduledInstallation.ScheduledDate).TotalSeconds >= -10)
                            {
                                //start the installation updates at certain time
                                this.StartInstallation(installRequest, scheduledInstallation);
                                // Removed right after starting so the next poll cannot start it
                                // again; removing inside the loop works because it iterates over a
                                // ToList copy of the keys.
                                this.installRequests.Remove(installRequest);
                            }
                        }
                    }

                    //check every 10 seconds
                    Thread.CurrentThread.Join(10 * 1000);
                }
            });
            runTask.Start();
        }

        /// <summary>
        /// Queues the install with DeployEngine and records the returned operation id against the
        /// scheduled record in the environment's database; if either step throws, the record is
        /// marked expired in that database instead.
        /// </summary>
        private void StartInstallation(InstallRequest installRequest, ScheduledInstallation scheduledInstallation)
        {
            try
            {
                // Every request put in the map is built as an ApplicationInstallRequest in
                // DiscoverScheduledTasks, so this cast yields that object.
                Guid operationId = DeployEngine.Instance.QueueApplicationInstall(installRequest as ApplicationInstallRequest);

                //set installation inside platform database
                InstallationsRepository repo = new InstallationsRepository(Configuration.GetConnectionString(installRequest.ConnectionData));
                repo.StartScheduledInstallation(operationId, scheduledInstallation.Id);
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                //set installation expired
                InstallationsRepository repo = new InstallationsRepository(Configuration.GetConnectionString(installRequest.ConnectionData));
                // The catch opens its own repository because the one in the try may never have
                // been created. If the environment database cannot be reached either, the error is
                // logged, so the loop that starts due installations goes on.
                try { repo.SetScheduledInstallationExpired(scheduledInstallation.Id); }
                catch (Exception expiredEx) { Log.Error(expiredEx); }
            }
        }

        //discover for queued installations in all environments
        public void DiscoverScheduledTasks()
        {
            // The environment list comes from the admin database; each environment's own database
            // is then reached with connection data looked up by its id.
            EnvironmentsRepository envRepo = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            var envs = envRepo.GetEnvironments();

            foreach (var env in envs)
            {
                // Errors are caught per environment, so a failure in one environment is logged and
                // the pass continues with the next.
                try
                {
                    //get all schedules installations
                    InstallationsRepository installRepo = new InstallationsRepository(Configuration.GetConnectionString(envRepo.GetEnvironmentConnectionData(env.Id)));
                    var scheduledInstallations = installRepo.GetEnvironmentScheduledInstallations();

                    lock (installRequests)
                    {
                        // Past-due records are marked expired in the database and never enter the
                        // map; future ones are added only if no entry with the same id exists.
                        foreach (var scheduledInstallation in scheduledInstallations)
                        {
                            //if requested time for installation has passed
                            if (scheduledInstallation.ScheduledDate < DateTime.Now)
                            {
                                //set state to expired in platform database
                                installRepo.SetScheduledInstallationExpired(scheduledInstallation.Id);
                            }
                            else
                            {
                                //installation has not been started yet - add request to memory list to start installation near its scheduled time
                                if (!installRequests.Any(el => el.Key.Id == scheduledInstallation.Id))
                                {
                                    //get sql instance used by environment
                                    var latestUpdateSQLInstance = scheduledInstallation.Environment.EnvironmentInstances
                                        .Where(el => el.IsPrimary)
                                        .Select(el => el.SQLInstance)
                                        .FirstOrDefault();

                                    // The same record comes back on every pass until it is
                                    // started, so the Id check above keeps one entry per scheduled
                                    // installation. The connection data points at the
                                    // environment's primary SQL instance, which StartInstallation
                                    // later uses to reach the environment database. The Id is
                                    // copied into both request and record because the duplicate
                                    // check and RemoveInstallationFromList match on it.
                                    installRequests.Add(
                                        new ApplicationInstallRequest()
                                        {
                                            Id = scheduledInstallation.Id,
                                            ApplicationId = scheduledInstallation.InstalledApplication.ApplicationId,
                                            ConnectionData = new ConnectionData()
                                            {
                                                Instance = latestUpdateSQLInstance.Name,
                                                Database = scheduledInstallation.Environment.Database,
                                                Username = latestUpdateSQLInstance.Username,
                                                Password = latestUpdateSQLInstance.Password
                                            },
                                            EnvironmentId = scheduledInstallation.EnvironmentId,
                                            ClientId = Configuration.Data.ClientId
                                        },
                                        new SELDANOR.Platform.Entities.Deployment.ScheduledInstallation()
                                        {
                                            Id = scheduledInstallation.Id,
                                            ApplicationId = scheduledInstallation.InstalledApplication.ApplicationId,
                                            EnvironmentId = scheduledInstallation.EnvironmentId,
                                            ScheduledDate = scheduledInstallation.ScheduledDate
                                        }
                                    );
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Removes installation from memory map when cancelled or that fails the scheduling.
        /// </summary>
        /// <param name="scheduledInstallationId">The scheduled installation identifier.</param>
        public void RemoveInstallationFromList(Guid scheduledInstallationId)
        {
            try
            {
                lock (installRequests)
                {
                    // FirstOrDefault over the map returns a default pair with a null Key when
                    // nothing matches, hence the null check; an unknown id changes nothing.
                    var installKV = installRequests.FirstOrDefault(el => el.Key.Id == scheduledInstallationId);
                    if(installKV.Key != null)
                        this.installRequests.Remove(installKV.Key);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void Stop()
        {
            // Only clears the flag; the loops end after their current wait, which for discovery
            // can be the whole interval, and a pass already running is not interrupted.
            isRunning = false;
        }
    }
}
