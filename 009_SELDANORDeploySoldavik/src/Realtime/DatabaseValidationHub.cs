/*
 * Sends database validation messages to the dashboard's DatabaseValidationHub over one shared
 * SignalR connection, which is created and started the first time Instance is read. A failed start
 * is logged and the instance is still returned. SendMessage retries the start later and logs any
 * failure instead of throwing it.
 */
using System;
using Microsoft.AspNet.SignalR.Client;
using SELDANOR.Logger;

namespace SELDANOR.Deploy.Soldavik.Realtime
{
    public class DatabaseValidationHub
    {
        private static DatabaseValidationHub instance;
        public static DatabaseValidationHub Instance
        {
            get
            {
                if (instance == null) { instance = new DatabaseValidationHub(); }
                return instance;
            }
        }

        private HubConnection messageHubConnection;
        private IHubProxy messageHub;

        /// <summary>
        /// If creating the connection or proxy throws, messageHub stays null and every later
        /// SendMessage returns at once.
        /// </summary>
        private DatabaseValidationHub()
        {
            if (messageHubConnection == null)
            {
                try
                {
                    messageHubConnection = new HubConnection(Configuration.DeployWebUrl);
                    messageHub = messageHubConnection.CreateHubProxy("DatabaseValidationHub");
                    if (messageHubConnection.State != ConnectionState.Connected)
                    {
                        messageHubConnection.Start().Wait();
                    }
                }
                catch (Exception e)
                {
                    SELDANOR.Logger.Log.Error(e);
                }
            }
        }

        public void SendMessage(string message, LogEntryTypes entryType = LogEntryTypes.Default)
        {
            if (string.IsNullOrWhiteSpace(message) || messageHub == null || messageHubConnection == null) { return; }
            try
            {
                // Only the Disconnected state triggers a restart; a connection that is still
                // connecting or reconnecting is used as it is.
                if (messageHubConnection.State == ConnectionState.Disconnected)
                {
                    messageHubConnection.Start().Wait();
                }
                messageHub.Invoke("SendMessage", message, entryType);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
    }
}
