/*
 * Updates three packages and reports progress to UpdaterHubCommunicator, using the choco command
 * run through PowerShell to find or install newer versions. For "calralia", each server of an
 * environment is reached over HTTP through its updater service. Outdated servers are told to
 * update, and current ones are marked confirmed in a static per-IP dictionary. PollCetas later
 * re-reads the installed versions against that dictionary. "soldavik" and "web" are upgraded on
 * this machine when choco lists them as outdated.
 */
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Logger;
using SELDANOR.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Environment = SELDANOR.Deploy.Web.DomainModel.Environment;
using Version = System.Version;

namespace SELDANOR.Deploy.Web.BL
{
    public class UpdateManager : BaseManager
    {
        /// <summary>
        /// Static, so all instances share it: maps each server IP of the last calralia run to
        /// whether it is confirmed current. UpdateEnvironment recreates it for calralia and clears
        /// it for soldavik, while PollCetas reads and sets entries.
        /// </summary>
        static Dictionary<string, bool> calraliaStatus;
        /// <summary>
        /// While this static flag is set, UpdateEnvironment returns true at once. The calralia
        /// branch sets and clears it, and the other branches clear it only on some outcomes.
        /// </summary>
        public static bool isRunning;
        public UpdateManager(ConnectionData connectionData) : base(connectionData) { }

        /// <summary>
        /// Returns false for a calralia server failure, a failed soldavik upgrade or an unknown
        /// package name, and true otherwise. For web, true comes back as soon as the upgrade is
        /// queued.
        /// </summary>
        public bool UpdateEnvironment(string packageName, Guid environmentId)
        {
            if (isRunning)
                return true;
            if (packageName == "calralia")
            {
                calraliaStatus = new Dictionary<string, bool>();
                // This check runs after the dictionary is replaced, so even a rejected call
                // discards the previous statuses.
                if (environmentId == Guid.Empty)
                {
                    throw new ArgumentNullException("environmentId");
                }
                var repository = new EnvironmentsRepository(ConnectionString);
                var servers = repository.GetEnvironmentServers(new Environment { Id = environmentId });

                if (servers == null)
                    throw new Exception("The environment has no servers to update!");

                bool result = true;
                isRunning = true;
                // Starts at 0.0. Each output line containing "calralia" overwrites it with the
                // parse of its last space-separated token, so the last matching line wins.
                // Example: the line "rs-deploy-calralia 2.1.0" yields 2.1.0.
                Version lastCalraliaVersion = new Version();
                Shell.ExecuteShellCommand("powershell", "choco search rs-deploy-calralia", (Common.ShellOutput output) =>
                {
                    if (output.Message.Contains("calralia"))
                        Version.TryParse(output.Message.Split(' ').Last(), out lastCalraliaVersion);
                });

                foreach (var server in servers)
                {
                    // Every server starts as unconfirmed. Only the up-to-date branch below sets it
                    // true, so servers told to update stay false until PollCetas sees the new
                    // version.
                    if (calraliaStatus.ContainsKey(server.IP))
                    {
                        calraliaStatus[server.IP] = false;
                    }
                    else
                    {
                        calraliaStatus.Add(server.IP, false);
                    }
                    string agentUrl = "http://" + server.IP + "/" + Configurator.Calralia.UpdaterService;
                    server.IsOnline = false;
                    try
                    {
                        server.IsOnline = new ServiceConsumer(agentUrl).GetResponse<bool>(null, null, "IsWorking");
                    }
                    catch (Exception ex) { Log.Error(ex); }

                    try
                    {
                        if (!server.IsOnline)
                            throw new Exception("Server is offline!");

                        Version current;
                        Version.TryParse(new ServiceConsumer(agentUrl).GetResponse(null, "GetInstalledVersion").Trim('"'), out current);

                        // A null Version means the reply did not parse, and then the version
                        // already on the server object is kept.
                        if (current != default(Version))
                        {
                            server.CalraliaVersion = current;
                        }
                        // When the installed version is older, the agent is told to update and the
                        // status stays false. Example: with 2.0.5 installed and 2.1.0 found, the
                        // message reads "Updating from 2.0.5 to 2.1.0".
                        if (server.CalraliaVersion < lastCalraliaVersion)
                        {
                            UpdaterHubCommunicator.Instance.SendMessage("Calralia | " + server.IP, string.Format("Updating from {0} to {1}", server.CalraliaVersion, lastCalraliaVersion), Logger.LogEntryTypes.Info);
                            new ServiceConsumer(agentUrl).GetResponse(null, "Update");
                        }
                        else
                        {
                            calraliaStatus[server.IP] = true;
                            new ServersManager(BaseConnection).SetAgentVersion(server.IP, server.CalraliaVersion.ToString());
                            UpdaterHubCommunicator.Instance.SendMessage("Calralia | " + server.IP, "Is up to date!", Logger.LogEntryTypes.Info);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one server, including being offline, makes the whole result
                        // false, but the loop continues with the remaining servers.
                        Log.Error(ex);
                        UpdaterHubCommunicator.Instance.SendMessage("Calralia | " + server.IP, "An error occured, please verify that the service is online", Logger.LogEntryTypes.Error);
                        result = false;
                    }
                }
                isRunning = false;
                return result;
            }
            else if (packageName == "soldavik")
            {
                // Clearing the calralia statuses makes PollCetas return true right away.
                calraliaStatus?.Clear();
                bool result;
                try
                {
                    var package = "rs-deploy-soldavik";
                    if (HasNewVersion(package))
                    {
                        UpdaterHubCommunicator.Instance.SendMessage("Soldavik", "Updating...", Logger.LogEntryTypes.Info);
                        int installResult = Shell.ExecuteShellCommand("powershell", $"choco upgrade {package} -y", (Common.ShellOutput output) =>
                        {
                            if (output.IsError)
                                Log.Error(output.Message);
                            else
                                Log.Info(output.Message);
                        });

                        // Exit code 0 from choco upgrade counts as success, and any other code is
                        // reported as a warning.
                        if (installResult == 0)
                        {
                            UpdaterHubCommunicator.Instance.SendMessage("Soldavik", "Updated", Logger.LogEntryTypes.Info);
                            result = true;
                        }
                        else
                        {
                            UpdaterHubCommunicator.Instance.SendMessage("Soldavik", "Did not update!", Logger.LogEntryTypes.Warning);
                            result = false;
                            isRunning = false;
                        }
                    }
                    else
                    {
                        result = true;
                        UpdaterHubCommunicator.Instance.SendMessage("Soldavik", "Up to date!", Logger.LogEntryTypes.Info);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    UpdaterHubCommunicator.Instance.SendMessage("Soldavik", "Failed to update.", Logger.LogEntryTypes.Error);
                    result = false;
                    isRunning = false;
                }

                return result;
            }
            else if (packageName == "web")
            {
                var package = "rs-deploy-web";
                if (HasNewVersion(package))
                {
                    UpdaterHubCommunicator.Instance.SendMessage("Web", "Updating, it will be unresponsive for a minute!", Logger.LogEntryTypes.Info);
                    // The upgrade runs on a thread-pool thread, so this method returns true
                    // without waiting. Errors from that thread are only sent as hub messages.
                    ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
                    {
                        try
                        {
                            Shell.ExecuteShellCommand("powershell", $"choco upgrade {package} -y", null, false, true, true, false);
                        }
                        catch (Exception ex)
                        {
                            UpdaterHubCommunicator.Instance.SendMessage("Web", ex.Message, Logger.LogEntryTypes.Info);
                        }
                    }));
                }
                else
                {
                    UpdaterHubCommunicator.Instance.SendMessage("Web", "Up to date!", Logger.LogEntryTypes.Info);
                    UpdateManager.isRunning = false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs choco outdated and returns true when any output line contains the package name as a
        /// substring. Blank input returns false without running the command.
        /// </summary>
        public bool HasNewVersion(string package)
        {
            if (string.IsNullOrWhiteSpace(package))
                return false;

            bool hasNewVersion = false;
            Shell.ExecuteShellCommand("powershell", "choco outdated", (Common.ShellOutput output) =>
            {
                if (output.Message.Contains(package))
                    hasNewVersion = true;
            });
            return hasNewVersion;
        }

        /// <summary>
        /// Re-reads the installed calralia version of each server in the environment and reports
        /// whether all are confirmed current. Returns true at once when no statuses are tracked,
        /// and throws when the environment has no servers.
        /// </summary>
        public bool PollCetas(Guid environmentId)
        {
            if (calraliaStatus == null || !calraliaStatus.Any())
                return true;

            var repository = new EnvironmentsRepository(ConnectionString);
            var servers = repository.GetEnvironmentServers(new Environment { Id = environmentId });

            if (servers == null || servers.Count == 0)
                throw new Exception("The environment has no servers to update!");

            Version lastCalraliaVersion = new Version();
            Shell.ExecuteShellCommand("powershell", "choco search rs-deploy-calralia", (Common.ShellOutput output) =>
            {
                if (output.Message.Contains("calralia"))
                    Version.TryParse(output.Message.Split(' ').Last(), out lastCalraliaVersion);
            });

            foreach (var server in servers)
            {
                string agentUrl = "http://" + server.IP + "/" + Configurator.Calralia.UpdaterService;
                var version = string.Empty;
                // A failed call is ignored: the version stays empty and does not parse, so the
                // server's CalraliaVersion becomes null for this round.
                try
                {
                    version = new ServiceConsumer(agentUrl).GetResponse(null, "GetInstalledVersion").Trim('"');
                }
                catch (Exception)
                {
                }

                bool status;
                calraliaStatus.TryGetValue(server.IP, out status);
                Version current;
                Version.TryParse(version, out current);

                server.CalraliaVersion = current;

                // A server counts as confirmed only when its installed version equals the latest
                // exactly. The Success message is sent once, on the first poll that sees it.
                if (current != default(Version) && current == lastCalraliaVersion)
                {
                    if (!status)
                    {
                        UpdaterHubCommunicator.Instance.SendMessage("Calralia | " + server.IP, "Success", Logger.LogEntryTypes.Info);
                        calraliaStatus[server.IP] = true;
                    }
                }
            }

            // Returns false while any tracked IP of this environment's servers is still
            // unconfirmed. Example: {A: true, B: false} gives false until B reports the latest
            // version.
            if (calraliaStatus.Any(el => servers.Select(s => s.IP).Contains(el.Key) && !el.Value))
            {
                return false;
            }
            return true;
        }
    }
}
