/*
 * Records a message about one installation in several places: the process log at a level matching
 * its type, the installation's log table in the database named by the request's connection data,
 * and a real-time hub notification. It also echoes the message to the console when console output
 * is on. One lazily created instance serves all callers and keeps no state, so each call builds
 * its own repository from the request. AreLogsWithError reads back through the same kind of
 * repository to tell whether error entries exist.
 */
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Deploy.Soldavik.Realtime;
using System;

namespace SELDANOR.Deploy.Soldavik
{
    /// <summary>
    /// A class for adding logs to the current installation
    /// </summary>
    public class InstallLogger
    {
        /// <summary>
        /// Instance of this class
        /// </summary>
        private static InstallLogger instance;

        /// <summary>
        /// Gets the instance of this class
        /// </summary>
        public static InstallLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new InstallLogger();
                }

                return instance;
            }
        }

        /// <summary>
        /// Private constructor
        /// </summary>
        private InstallLogger()
        {
        }

        /// <summary>
        /// Adds a single log to the current installation if any.
        /// The message is also written to the log stream according to its log type
        /// </summary>
        /// <param name="installRequest">Install request for the installation to add the log to</param>
        /// <param name="message">LOG</param>
        public void AddInstallationLog(ApplicationInstallRequest installRequest, string message, InstallLogTypes logType = InstallLogTypes.Info, string tags = null)
        {
            // A request without a usable installation id, or a blank message, is dropped before
            // any output, so nothing is logged anywhere.
            if (installRequest == null || installRequest.InstallationId == null
            || installRequest.InstallationId == Guid.Empty || string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            #region Log to console

            // Any type other than Error and Warning, including values outside the enum, is logged
            // at Info.
            switch (logType)
            {
                case InstallLogTypes.Error:
                    Log.Error(message);
                    break;
                case InstallLogTypes.Info:
                    Log.Info(message);
                    break;
                case InstallLogTypes.Warning:
                    Log.Warn(message);
                    break;
                default:
                    Log.Info(message);
                    break;
            }

            #endregion

            // SkipLogging suppresses only the database row and the hub notification; the level log
            // and the console echo still happen.
            if (!installRequest.SkipLogging)
            {
                #region Add installation log in the database

                InstallationsRepository repo = new InstallationsRepository(Configuration.GetConnectionString(installRequest.ConnectionData));
                // The log type is stored as its integer value; tags may be null.
                repo.AddLog(installRequest.InstallationId.Value, message, (int)logType, tags);

                #endregion

                #region Send print message notification through SignalR

                // Sent only after the database write returns, so if AddLog throws, the hub and the
                // console get nothing.
                ComponentInstallationItemHub.Instance.AddInstallationLog(installRequest.InstallationId.Value, message, (int)logType);

                #endregion
            }

            // Independent of the Log call above, so the message can reach the console by both
            // routes.
            if (Log.OutputToConsole)
            {
                Console.WriteLine(message);
            }
        }

        /// <summary>
        /// Unlike AddInstallationLog, the request is not checked here: a null request throws, and
        /// InstallationId is passed on as it is.
        /// </summary>
        public bool AreLogsWithError(ApplicationInstallRequest installRequest)
        {
            InstallationsRepository repo = new InstallationsRepository(Configuration.GetConnectionString(installRequest.ConnectionData));
            return repo.AreLogsWithError(installRequest.InstallationId);
        }
    }
}
