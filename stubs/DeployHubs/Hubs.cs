/*
 * Stand-in for the SignalR 2 hubs of the Deploy web site and of the tasks service, with only the
 * methods the Soldavik deploy master (009 Realtime/ and TasksEngine) invokes or listens to:
 *   ComponentInstallationItemHub: SendMessage, SendSimpleMessage, SendReapplyConfigMessage,
 *     SendInstallationLogs, SendUpdateDatabaseMessage - relayed to the other clients (the dashboards)
 *     under the same name and kept in HubServer.Received.
 *   DatabaseValidationHub: SendMessage(message, entryType) - likewise.
 *   ClientOperationsHub: a client joins the group named by its "ClientId" header; the hub sends
 *     "sendCommand(taskName)" to that group (HubServer.SendCommand, or the console "send" command).
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json.Linq;

namespace SELDANOR.Deploy.Hubs.Stub
{
    public class ComponentInstallationItemHub : Hub
    {
        public void SendMessage(Guid installationComponentItemId, int status, string identifier, string version)
        {
            HubServer.Record(nameof(ComponentInstallationItemHub), nameof(SendMessage), installationComponentItemId, status, identifier, version);
            Clients.Others.sendMessage(installationComponentItemId, status, identifier, version);
        }

        public void SendSimpleMessage(string message, int logType)
        {
            HubServer.Record(nameof(ComponentInstallationItemHub), nameof(SendSimpleMessage), message, logType);
            Clients.Others.sendSimpleMessage(message, logType);
        }

        public void SendReapplyConfigMessage(string message, int logType)
        {
            HubServer.Record(nameof(ComponentInstallationItemHub), nameof(SendReapplyConfigMessage), message, logType);
            Clients.Others.sendReapplyConfigMessage(message, logType);
        }

        public void SendInstallationLogs(Guid installationId, List<JObject> logs)
        {
            HubServer.Record(nameof(ComponentInstallationItemHub), nameof(SendInstallationLogs), installationId, logs);
            Clients.Others.sendInstallationLogs(installationId, logs);
        }

        public void SendUpdateDatabaseMessage(string database, string version, string message, int status)
        {
            HubServer.Record(nameof(ComponentInstallationItemHub), nameof(SendUpdateDatabaseMessage), database, version, message, status);
            Clients.Others.sendUpdateDatabaseMessage(database, version, message, status);
        }
    }

    public class DatabaseValidationHub : Hub
    {
        public void SendMessage(string message, int entryType)
        {
            HubServer.Record(nameof(DatabaseValidationHub), nameof(SendMessage), message, entryType);
            Clients.Others.sendMessage(message, entryType);
        }
    }

    public class ClientOperationsHub : Hub
    {
        public override Task OnConnected()
        {
            var clientId = Context.Headers["ClientId"];
            HubServer.Record(nameof(ClientOperationsHub), nameof(OnConnected), clientId);
            return string.IsNullOrEmpty(clientId) ? base.OnConnected() : Groups.Add(Context.ConnectionId, clientId.ToLowerInvariant());
        }
    }
}
