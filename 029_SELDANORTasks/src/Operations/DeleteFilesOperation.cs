/*
 * Deletes files whose last write time is older than a configured number of hours, across one or
 * more directory trees. ReadConfiguration fills the DeleteFiles container with the hour limit and
 * the target paths, both required. Execute then walks each target in turn through the recursive
 * ExecuteDeleteFiles. A failure in one target is logged and flagged but does not stop the
 * remaining targets, and the closing message reports whether any target failed. Directories
 * themselves are never removed, only files within them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Logger;
using SELDANOR.Tasks.DeleteFiles;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Tasks.Operations
{
    /// <summary>
    /// Delete files operation.
    /// </summary>
    [OperationInfo(DisplayName = "DeleteFiles", IsShown = true)]
    public class DeleteFilesOperation : Operation
    {
        [Container]  
        public DeleteFiles.DeleteFiles DeleteFiles;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteFilesOperation"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="task">The task.</param>
        public DeleteFilesOperation(XmlNode configuration, Task task)
            : base(configuration, task)
        {
        }

        /// <summary>
        /// Executes delete operation
        /// </summary>
        /// <param name="fileStreams">Optional parameter which is needed in case there are outputs from task operations</param>
        public override Operations.Results.BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            // A fresh result is created on every run; the error flag below only selects the
            // closing message.
            Result = new BaseOperationResult(this);

            bool error = false;

            foreach (string targetPath in DeleteFiles.Targets.TargetPaths)
            {
                try
                {
                    // An exception escaping the recursion abandons the rest of that target's tree,
                    // so its remaining files and subdirectories are skipped, but the next target
                    // still runs.
                    ExecuteDeleteFiles(targetPath);
                }
                catch (Exception ex)
                {
                    if (Task.Verbose)
                    {
                        SendMessage(ex.StackTrace, LogType.ERR);
                    }
                    else
                    {
                        SendMessage(ex.GetAllMessages(), LogType.ERR);
                    }

                    error = true;
                }
            }

            if (error)
            {
                SendMessage("Delete files operation ended with errors.", LogType.WAR);
            }
            else
            {
                SendMessage("Delete files operation successfully ended.", LogType.INF);
            }

            return Result;
        }

        /// <summary>
        /// Gets delete operation configuration
        /// </summary>
        public override void ReadConfiguration()
        {
            if (DeleteFiles == null)
            {
                DeleteFiles = new DeleteFiles.DeleteFiles();
            }

            // Settings OlderThanHours
            XmlNode olderThanHoursNode = Configuration.SelectSingleNode("//Settings/Setting[@Name='OlderThanHours']");
            // OlderThanHours is required. The //-prefixed path searches the whole owner document,
            // and so does the Targets lookup below.
            if (olderThanHoursNode == null || string.IsNullOrWhiteSpace(olderThanHoursNode.InnerText))
            {
                throw new ArgumentNullException("//Settings/Setting[@Name='OlderThanHours']");
            }

            if (DeleteFiles.Settings == null)
            {
                DeleteFiles.Settings = new Settings();
            }

            // With 0 passed as the converter's fallback, a value it cannot parse would give a
            // limit of 0 hours. The cutoff would then be the current time, so nearly every file
            // would qualify.
            DeleteFiles.Settings.OlderThanHours = DataConverter.ToInt32(olderThanHoursNode.InnerText, 0);

            // Target nodes
            XmlNodeList targetNodes = Configuration.SelectNodes("//Targets/Target");
            if (targetNodes == null || targetNodes.Count == 0)
            {
                throw new ArgumentNullException("//Targets/Target");
            }

            if (DeleteFiles.Targets == null)
            {
                // Existing target paths are kept and the configured ones appended, so reading
                // configuration twice on the same object lists each path twice.
                DeleteFiles.Targets = new Targets { TargetPaths = new List<string>() };
            }

            foreach (XmlNode targetNode in targetNodes)
            {
                // Blank Target elements are skipped; the check below then rejects a configuration
                // whose targets are all blank.
                if(!string.IsNullOrWhiteSpace(targetNode.InnerText))
                {
                    DeleteFiles.Targets.TargetPaths.Add(targetNode.InnerText);
                }
            }

            if (DeleteFiles.Targets.TargetPaths.Count == 0)
            {
                throw new ArgumentException("No target path defined.");
            }
        }

        /// <summary>
        /// Deletes old files in the target directory and its subdirectories
        /// </summary>
        /// <param name="targetPaths">The directory to clean</param>
        private void ExecuteDeleteFiles(string targetPaths)
        {
            // Files in this directory are handled before recursing, because Directory.GetFiles
            // lists only the top level and the recursion below covers subdirectories.
            foreach (var file in Directory.GetFiles(targetPaths))
            {
                FileInfo fileInfo = new FileInfo(file);
                // The cutoff is recomputed for each file from local time, so it moves forward
                // slightly during a long run. For example, OlderThanHours 24 at noon gives a
                // cutoff of noon yesterday: a file last written at 11:00 yesterday is deleted and
                // one written at 13:00 yesterday is kept.
                DateTime fileOldThanDate = DateTime.Now.AddHours(-DeleteFiles.Settings.OlderThanHours);

                if (fileInfo.LastWriteTime < fileOldThanDate)
                {
                    // Only IOException, such as a file in use, is caught per file and logged as a
                    // warning so the walk continues. Other exceptions, such as
                    // UnauthorizedAccessException, propagate to Execute.
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (IOException ex)
                    {
                        if (Task.Verbose)
                        {
                            SendMessage(ex.StackTrace, LogType.WAR);
                        }
                        else
                        {
                            SendMessage(ex.GetAllMessages(), LogType.WAR);
                        }
                    }
                }
            }

            // Each subdirectory is cleaned by the same method, depth first, with no depth limit.
            foreach(string directoryPath in Directory.GetDirectories(targetPaths))
            {
                ExecuteDeleteFiles(directoryPath);
            }
        }
    }
}
