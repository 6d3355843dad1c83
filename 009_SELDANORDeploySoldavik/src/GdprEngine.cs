/*
 * Polls a central deploy web service on a fixed interval for pending copy requests for this client
 * and environment, and hands each request to the database service to copy. The Instance property
 * creates one engine lazily, and its constructor sets the wait from configuration. Start launches
 * a background loop that calls CheckForRequests and then waits. The running flag is shared between
 * Stop and that loop, and the loop only sees it change after the current check and wait have
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Platform.Entities.CopyAction;
using Newtonsoft.Json;
using SELDANOR.Deploy.Soldavik.PlatformServicesServiceReference;
using SELDANOR.Web;
using SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference;

namespace SELDANOR.Deploy.Soldavik
{
    public class GdprEngine
    {
        /// <summary>
        /// Instance of this class
        /// </summary>
        private static GdprEngine instance;

        /// <summary>
        /// Gets the instance of this class
        /// </summary>
        public static GdprEngine Instance
        {
            get
            {
                // Created on first access, so the configuration read in the constructor happens
                // once, and the interval cannot change afterwards.
                if (instance == null)
                {
                    instance = new GdprEngine();
                }

                return instance;
            }
        }

        /// <summary>
        /// Wait between two checks, in whole minutes, set only in the constructor.
        /// </summary>
        TimeSpan interval;

        /// <summary>
        /// Starts true so the first Start loops at once; Start sets it back to true, so Start
        /// after Stop runs checks again.
        /// </summary>
        bool running = true;

        private GdprEngine()
        {
            // Kept when configuration is missing or its value is zero or negative; for example,
            // SSSIntervalMinutes of 5 gives a five-minute wait, while 0 keeps the default.
            int defaultMinutes = Constants.DefaultRequestCheckIntervalMinutes;
            
            try
            {
                if (Configuration.Data != null)
                {
                    if (Configuration.Data.SSSIntervalMinutes > 0)
                    {
                        defaultMinutes = Configuration.Data.SSSIntervalMinutes;
                    }
                }
            }
            catch (Exception ex) { Logger.Log.Error(ex); }

            //creates the time span
            interval = new TimeSpan(0, defaultMinutes, 0);
        }

        public void Start()
        {
            try
            {
                running = true;
                // The loop runs on its own task so Start returns at once; each call to Start
                // launches another loop.
                new Task(() =>
                {
                    while (running)
                    {
                        CheckForRequests();
                        // A thread joining itself never sees itself end, so this blocks for the
                        // full interval and acts as a sleep; the first check runs before any wait.
                        System.Threading.Thread.CurrentThread.Join(interval);
                    }
                }).Start();
            }
            catch (Exception ex) { Logger.Log.Error(ex); }
        }

        /// <summary>
        /// Returns how many requests were found and forwarded, or 0 when the service gives no list
        /// or an exception reaches the catch.
        /// </summary>
        public int CheckForRequests()
        {
            try
            {
                List<SELDANOR.Platform.Entities.CopyAction.Action> actions = new List<Platform.Entities.CopyAction.Action>();

                Guid cId = Configuration.Data.ClientId;
                Guid envId = Configuration.Data.EnvironmentId;

                Logger.Log.Info($"Checking for sss requests...");

                UsingServiceClient.Do(new DeployWebServiceClient(), client =>
                {
                    // Round-tripping through JSON turns the service-reference result into the
                    // platform Action entity, matching properties by name.
                    actions =
                    JsonConvert.DeserializeObject<List<Platform.Entities.CopyAction.Action>>(
                        JsonConvert.SerializeObject(client.GetClientCopyRequests(cId, envId)));
                });

                if (actions == null) // skipps empty actions
                {
                    Logger.Log.Info($"DeployWebService returned null, clientId or environmentId is probably not set!");
                    return 0;
                }
                else
                {
                    Logger.Log.Info($"Found {actions.Count} requests waiting.");
                }

                if (actions != null && actions.Any()) // skipps empty actions
                {
                    foreach (var action in actions)
                    {
                        // A new client is made for each action; if an exception reaches the catch,
                        // later actions are not sent and 0 is returned instead of the count.
                        UsingServiceClient.Do(new DatabaseServiceClient(), client =>
                        {
                            client.CopyDatabases(action, true);
                        });
                    }
                }

                return actions.Count;
            }
            catch (Exception ex) { Logger.Log.Error(ex); }

            return 0;
        }

        public void Stop()
        {
            // Only clears the flag, so a check or wait already under way completes first, and
            // stopping can take up to one interval.
            running = false;
        }
    }
}
