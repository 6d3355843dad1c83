/*
 * Pushes deployment progress to the dashboard's ComponentInstallationItemHub over one shared
 * SignalR connection. Every send first calls canConnect; if that fails, the message is dropped
 * silently. Log lines are queued per installation and sent in batches of logsToSendOnce, so lines
 * short of a full batch go out only when Flush is called. Hub failures are logged and never thrown
 * to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.SignalR.Client;

namespace SELDANOR.Deploy.Soldavik.Realtime
{
    public class ComponentInstallationItemHub
    {
        private static ComponentInstallationItemHub instance;
        /// <summary>
        /// The constructor never throws, so even an unreachable server yields an instance whose
        /// sends are skipped.
        /// </summary>
        public static ComponentInstallationItemHub Instance
        {
            get
            {
                if (instance == null) { instance = new ComponentInstallationItemHub(); }
                return instance;
            }
        }

        private HubConnection messageHubConnection;
        private IHubProxy messageHub;

        /// <summary>
        /// Pending logs keyed by installation id; it is changed only under a lock on this same
        /// dictionary.
        /// </summary>
        private Dictionary<Guid, List<Platform.Entities.Deployment.InstallationLog>> logsToSend = new Dictionary<Guid, List<Platform.Entities.Deployment.InstallationLog>>();
        /// <summary>
        /// A list is sent as soon as it holds this many entries, unless Flush forces an earlier
        /// send.
        /// </summary>
        private int logsToSendOnce = 20;

        private ComponentInstallationItemHub()
        {
            try
            {
                if (messageHubConnection == null)
                {
                    messageHubConnection = new HubConnection(Configuration.DeployWebUrl);
                    messageHub = messageHubConnection.CreateHubProxy("ComponentInstallationItemHub");
                }
                // A failed start is swallowed inside canConnect, so the catch below only sees
                // errors from creating the connection or proxy.
                canConnect();
            }
            catch (Exception)
            {
                SELDANOR.Logger.Log.Error("Cannot connect to signalR hub at " + Configuration.DeployWebUrl + "...");
            }

        }
        /// <summary>
        /// Blocks on Start until the connection is up. If the connection was never created, the
        /// exception is caught and false is returned, so every send becomes a no-op.
        /// </summary>
        private bool canConnect()
        {
            try
            {
                if (messageHubConnection.State != ConnectionState.Connected)
                {
                    messageHubConnection.Start().Wait();
                }
                return messageHubConnection.State == ConnectionState.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SendMessage(Guid installationComponentItemId, int status, string identifier, string version)
        {
            if (!canConnect()) { return; }
            try
            {
                messageHub.Invoke("SendMessage", installationComponentItemId, status, identifier, version);
            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
            }
        }

        public void SendSimpleMessage(string message, int logType = (int)Logger.LogEntryTypes.Info)
        {
            if (!canConnect()) { return; }
            try
            {
                messageHub.Invoke("SendSimpleMessage", message, logType);
            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
            }
        }

        public void SendReapplyConfigMessage(string message, int logType = (int)Logger.LogEntryTypes.Info)
        {
            if (!canConnect()) { return; }
            try
            {
                messageHub.Invoke("SendReapplyConfigMessage", message, logType);
            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
            }
        }

        public void AddInstallationLog(Guid installationId, string message, int type)
        {
            // Blank messages are never queued, and nothing is queued while disconnected, so those
            // lines are lost rather than kept for later.
            if (!canConnect() || string.IsNullOrWhiteSpace(message)) { return; }
            try
            {
                // TrySend takes this lock again on the same thread, and C# locks are reentrant, so
                // the add and the batch check run as one step without deadlocking.
                lock (logsToSend)
                {
                    if (!logsToSend.ContainsKey(installationId))
                    {
                        logsToSend.Add(installationId, new List<Platform.Entities.Deployment.InstallationLog>());
                    }
                    logsToSend[installationId].Add(new Platform.Entities.Deployment.InstallationLog { InstallationId = installationId, Message = message, Type = type, Date=DateTime.Now });
                    // This runs after every add, so on the 20th entry a batch of 20 is sent and
                    // the list is left empty.
                    TrySend(installationId);
                }
                
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        /// <summary>
        /// Sends all queued lines whatever their count; for example, 7 waiting lines go out as one
        /// batch and the list is cleared.
        /// </summary>
        public void Flush(Guid installationId)
        {
            TrySend(installationId, true);
        }

        public void TrySend(Guid installationId, bool force = false)
        {
            if (!canConnect()) { return; }
            try
            {
                if (logsToSend == null || !logsToSend.ContainsKey(installationId)) { return; }
                lock (logsToSend)
                {
                    if (logsToSend[installationId].Count >= logsToSendOnce || force)
                    {
                        var temp = new List<Platform.Entities.Deployment.InstallationLog>();
                        if (force)
                        {
                            temp = logsToSend[installationId].ToList();
                            logsToSend[installationId].Clear();
                        }
                        else
                        {
                            // The count check above guarantees at least logsToSendOnce entries, so
                            // RemoveRange stays in range.
                            temp = logsToSend[installationId].Take(logsToSendOnce).ToList();
                            logsToSend[installationId].RemoveRange(0, logsToSendOnce);
                        }
                        // The entries are already removed from the queue, so if this call fails
                        // they are not sent again.
                        messageHub.Invoke("SendInstallationLogs", installationId, temp);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        public void SendUpdateDatabaseMessage(string database, string version, string message, int status)
        {
            // Skipped when database or version is blank, but the message may be empty.
            if (!canConnect() || string.IsNullOrWhiteSpace(database) || string.IsNullOrWhiteSpace(version)) { return; }
            try
            {
                messageHub.Invoke("SendUpdateDatabaseMessage", database, version, message, status);
            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
            }
        }
    }
}
