/*
 * Builds a Task from a configuration string and runs it synchronously, routing the task's message
 * and percentage events into a single Messager owned by the runner. GetTask parses the
 * configuration and attaches the default connection. Run then copies PreProcessRows onto the task,
 * subscribes, runs it and returns the same task so callers can read each operation's results.
 */
using SELDANOR.Data;
using SELDANOR.Messager;
using SELDANOR.Tasks.Entities;
using System;
using System.Collections.Generic;
using System.IO;

namespace SELDANOR.Tasks
{
    public class TaskRunner
    {
        /// <summary>
        /// Created once per runner; every task run through this runner adds its handlers to it.
        /// </summary>
        public SELDANOR.Messager.Messager Messager { get; private set; }
        public Func<List<DataRow>, List<DataRow>> PreProcessRows { get; set; }

        public TaskRunner()
        {
            Messager = new SELDANOR.Messager.Messager();
        }

        public Task Run(string configuration, ConnectionData defaultConnectionData = null, Dictionary<string, Stream> fileStreams = null)
        {
            var task = GetTask(configuration, defaultConnectionData); 
            task.PreProcessRows = PreProcessRows;

            return Run(task, fileStreams);
        }

        public Task Run(Task task, Dictionary<string, Stream> fileStreams = null)
        {
            if (task == null) throw new ArgumentNullException("task");

            // Overwrites any value already on the task, even with null.
            task.PreProcessRows = PreProcessRows;

            task.Message += Messager.CallSendMessageFromAnotherHandler;
            task.MessagePercentage += Messager.CallSendPercentageFromAnotherHandler;

            task.Run(fileStreams);

            return task;
        }

        public Task GetTask(string configuration, ConnectionData defaultConnectionData = null)
        {
            var task = ConfigurationReader.Read(configuration);

            task.DefaultConnection = defaultConnectionData;

            return task;
        }
    }
}
