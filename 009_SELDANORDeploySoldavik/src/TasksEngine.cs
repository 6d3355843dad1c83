/*
 * Connects to a SignalR hub as this client and runs the named task definitions the hub sends.
 * Start opens the connection with a ClientId header, registers the sendCommand handler and starts
 * a background loop that only idles once a second until Stop clears the flag. Each command name is
 * resolved to an XML file under Content\tasks next to the executing assembly. That file is loaded
 * into a TaskRunner with the configured connection data and run.
 */
using Microsoft.AspNet.SignalR.Client;
using SELDANOR.Logger;
using SELDANOR.Tasks;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace SELDANOR.Deploy.Soldavik
{
    public class TasksEngine
    {
        private static TasksEngine instance;
        private bool isRunning;
        private IHubProxy proxy;
        private HubConnection connection;
        private readonly object runningLock = new object();
        /// <summary>
        /// Names of the tasks currently executing, used to ignore a repeat command for the same task;
        /// each is removed in ProcessCommand's finally.
        /// </summary>
        private readonly HashSet<string> runningTasks = new HashSet<string>();

        /// <summary>
        /// Read once from the app settings when the instance is created.
        /// </summary>
        public string Host { get; private set; } = ConfigurationManager.AppSettings["TASKS:ServiceUrl"];

        public static TasksEngine Instance => instance ?? (instance = new TasksEngine());

        private TasksEngine() { }

        private string clientId;

        public void Start()
        {
            isRunning = true;

            connection = new HubConnection(Host);
            proxy = connection.CreateHubProxy("ClientOperationsHub");

            clientId = Configuration.Data.ClientId.ToString();
            // The hub receives the client id through this header, which must be added before
            // connection.Start.
            connection.Headers.Add("ClientId", clientId);

            // The payload arrives as dynamic and is bound at runtime to the string parameter of
            // ProcessCommand.
            proxy.On<dynamic>("sendCommand", message => ProcessCommand(message));

            connection.StateChanged += Connection_StateChanged;
            // Start is not awaited; a successful connection is reported through
            // Connection_StateChanged.
            connection.Start();

            //wait while the  operation is in progress
            System.Threading.Tasks.Task tasksTask = new System.Threading.Tasks.Task(() =>
            {
                while (isRunning)
                {
                    System.Threading.Thread.CurrentThread.Join(new TimeSpan(0, 0, 1));
                }
            });
            tasksTask.Start();
        }

        private void ProcessCommand(string taskName)
        {
            if (string.IsNullOrWhiteSpace(taskName))
            {
                // Thrown before the try, so it is not logged here and leaves runningTasks
                // untouched.
                throw new ArgumentNullException("taskName");
            }

            Log.Info("Received command: " + taskName);

            // Only a repeat of the same name is skipped; a command with a different name is
            // processed even while another task runs.
            lock (runningLock)
            {
                if (!runningTasks.Add(taskName))
                {
                    Log.Info("Task {0} already running.", taskName);
                    return;
                }
            }

            try
            {
                string appLocation = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                string tasksLocation = Path.GetFullPath(Path.Combine(appLocation, "Content\\tasks"));
                string taskConfigLocation = Path.GetFullPath(Path.Combine(tasksLocation, taskName + ".xml"));

                // The name is combined into a full path that must stay inside the tasks folder;
                // e.g. "deploy" resolves to Content\tasks\deploy.xml and passes, while "..\app"
                // resolves to Content\app.xml and is rejected. Appending the separator keeps a
                // sibling folder such as Content\tasks2 from matching the prefix.
                if (!taskConfigLocation.StartsWith(tasksLocation.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("Task name does not resolve to a task definition in the tasks folder.", "taskName");

                if(!File.Exists(taskConfigLocation))
                    throw new FileNotFoundException(taskConfigLocation);

                string xml = File.ReadAllText(taskConfigLocation);
                TaskRunner runner = new TaskRunner();
                SELDANOR.Tasks.Task task = runner.GetTask(xml, SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData);

                runner.Run(task);
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return;
            }
            finally
            {
                // Runs on success and on failure, so a later command with the same name is
                // accepted again.
                lock (runningLock)
                {
                    runningTasks.Remove(taskName);
                }
            }
        }

        private void Connection_StateChanged(StateChange obj)
        {
            if (obj.NewState == ConnectionState.Connected)
            {
                Log.Info("Connected to task hub with id: " + this.clientId);
            }
        }

        public void Stop()
        {
            isRunning = false;
            connection?.Stop();
        }
    }
}
