using SELDANOR.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class EnvironmentsRepository : BasicRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentsRepository"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public EnvironmentsRepository(string connectionString = null) : base(connectionString)
        {
            //EMPTY
        }

        /// <summary>
        /// Gets the environment connection data.
        /// </summary>
        /// <param name="environmentId">The environment identifier.</param>
        /// <param name="isPrimary">if set to <c>true</c> [is primary].</param>
        public ConnectionData GetEnvironmentConnectionData(Guid environmentId, bool isPrimary = true)
        {
            var environmentEnvironmentInstance = DataContext.EnvironmentInstances.FirstOrDefault(el => el.EnvironmentId == environmentId && el.IsPrimary == isPrimary);

            if (environmentEnvironmentInstance == null)
                return null;

            return new ConnectionData()
            {
                Database = environmentEnvironmentInstance.Environment.Database,
                Instance = environmentEnvironmentInstance.SQLInstance.Name,
                Username = environmentEnvironmentInstance.SQLInstance.Username,
                Password = environmentEnvironmentInstance.SQLInstance.Password
            };
        }

        /// <summary>
        /// Gets the stage connection data.
        /// </summary>
        /// <param name="stageId">The stage identifier.</param>
        public ConnectionData GetStageConnectionData(Guid stageId)
        {
            var stageEnvironmentInstance = DataContext.EnvironmentInstances.FirstOrDefault(el => el.Environment.StageId == stageId);

            if (stageEnvironmentInstance == null)
                return null;

            return new ConnectionData()
            {
                Database = stageEnvironmentInstance.Environment.Database,
                Instance = stageEnvironmentInstance.SQLInstance.Name,
                Username = stageEnvironmentInstance.SQLInstance.Username,
                Password = stageEnvironmentInstance.SQLInstance.Password
            };
        }

        /// <summary>
        /// Gets the name of the environment.
        /// </summary>
        /// <param name="environmentId">The environment identifier.</param>
        public string GetEnvironmentName(Guid environmentId)
        {
            return DataContext.Environments.Where(el => el.Id == environmentId).Select(el=> el.Name).FirstOrDefault();
        }

        /// <summary>
        /// Gets the SQL instance.
        /// </summary>
        /// <param name="environmentId">The environment identifier.</param>
        /// <param name="isPrimary">if set to <c>true</c> [is primary].</param>
        public SQLInstance GetSQLInstance(Guid environmentId, bool isPrimary = true)
        {
            return DataContext.EnvironmentInstances.Where(el => el.EnvironmentId == environmentId && el.IsPrimary == isPrimary && el.SQLInstance != null).Select(el => el.SQLInstance).FirstOrDefault();
        }

        /// <summary>
        /// Gets the environment.
        /// </summary>
        /// <param name="environmentId">The environment identifier.</param>
        public Environment GetEnvironment(Guid environmentId)
        {
            return DataContext.Environments.FirstOrDefault(el => el.Id == environmentId);
        }

        /// <summary>
        /// Gets the platform instance id.
        /// </summary>
        /// <param name="connectionData">The connection data.</param>
        public Instance GetPlatformInstanceId(ConnectionData connectionData)
        {
            if (connectionData == null)
                return null;

            var serverName = new SqlConnector(connectionData).RunQueryFirstValue("select @@servername", null);

            if (string.IsNullOrWhiteSpace(serverName)) return null;

            return DataContext.Instances.Where(el => el.ServerName == serverName).FirstOrDefault();
        }

        /// <summary>
        /// Gets the environments.
        /// </summary>
        public List<Environment> GetEnvironments()
        {
            return DataContext.Environments.ToList();
        }

        /// <summary>
        /// Gets the environment stage.
        /// </summary>
        /// <param name="environmentId">The environment identifier.</param>
        public Stage GetEnvironmentStage(Guid environmentId)
        {
            var stageId = DataContext.Environments.Where(el => el.Id == environmentId).Select(el => el.StageId).FirstOrDefault();

            return DataContext.Stages.FirstOrDefault(el => el.Id == stageId);
        }
    }
}
