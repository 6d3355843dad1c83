/*
 * Pushes dashboard status messages to two SignalR hubs on the configured site address, one for
 * profile settings and one for updater progress. Each class keeps a single lazily created instance
 * that holds its own connection and hub proxy, both built once in the private constructor. Callers
 * go through Instance.SendMessage, which opens the connection when needed and passes the key, the
 * text and the entry type to the hub's SendMessage method. Setup and send failures are logged
 * rather than thrown.
 */
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using SELDANOR.Common;
using SELDANOR.Logger;
using System;

namespace SELDANOR.Deploy.Web.BL
{
    public class ProfileSettingsHubCommunicator
    {
        private static ProfileSettingsHubCommunicator instance;
        private static readonly object instanceLock = new object();
        private HubConnection messageHubConnection;
        private IHubProxy messageHub;

        public static ProfileSettingsHubCommunicator Instance
        {
            // The instance is created on first access and then reused, so every caller shares one
            // connection.
            get { lock (instanceLock) { return instance ?? (instance = new ProfileSettingsHubCommunicator()); } }
        }

        private ProfileSettingsHubCommunicator()
        {
            try
            {
                if (messageHubConnection == null)
                {
                    messageHubConnection = new HubConnection(Configurator.Web.CompleteUrl);
                    messageHub = messageHubConnection.CreateHubProxy("ProfileSettingsHub");
                }
            }
            catch (Exception ex)
            {
                // When construction fails the fields can stay null, and every later SendMessage
                // then returns without sending.
                Log.Error(ex);
            }
        }

        public void SendMessage(string setting, string message, LogEntryTypes messageType = LogEntryTypes.Information)
        {
            // A blank setting or message, or a failed setup, drops the message silently.
            if (string.IsNullOrWhiteSpace(setting) || string.IsNullOrWhiteSpace(message) || messageHub == null ||
                messageHubConnection == null)
                return;

            try
            {
                // Only a Disconnected connection is started. Wait blocks the caller until the
                // start completes, and a failed start throws into the catch below.
                if (messageHubConnection.State == ConnectionState.Disconnected)
                    messageHubConnection.Start().Wait();

                // A connection that is still Connecting or Reconnecting ends up here, and the
                // message is dropped with a warning.
                if (messageHubConnection.State != ConnectionState.Connected)
                {
                    Log.Warn("Unable to open connection to ProfileSettingsHub.");
                    return;
                }

                // The returned task is not waited on, so the method returns before the hub has
                // handled the call.
                messageHub.Invoke("SendMessage", setting, message, messageType);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }

    public class UpdaterHubCommunicator
    {
        private static UpdaterHubCommunicator instance;
        private static readonly object instanceLock = new object();
        private HubConnection messageHubConnection;
        private IHubProxy messageHub;

        public static UpdaterHubCommunicator Instance
        {
            get { lock (instanceLock) { return instance ?? (instance = new UpdaterHubCommunicator()); } }
        }

        private UpdaterHubCommunicator()
        {
            try
            {
                if (messageHubConnection == null)
                {
                    messageHubConnection = new HubConnection(Configurator.Web.CompleteUrl);
                    messageHub = messageHubConnection.CreateHubProxy("UpdaterHub");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void SendMessage(string service, string message, LogEntryTypes messageType = LogEntryTypes.Information)
        {
            // The guards, the on-demand start and the drop-with-warning rules match the profile
            // settings sender, keyed by service name instead.
            if (string.IsNullOrWhiteSpace(service) || string.IsNullOrWhiteSpace(message) || messageHub == null ||
                messageHubConnection == null)
                return;

            try
            {
                if (messageHubConnection.State == ConnectionState.Disconnected)
                    messageHubConnection.Start().Wait();

                if (messageHubConnection.State != ConnectionState.Connected)
                {
                    Log.Warn("Unable to open connection to UpdaterHub.");
                    return;
                }

                messageHub.Invoke("SendMessage", service, message, messageType);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
