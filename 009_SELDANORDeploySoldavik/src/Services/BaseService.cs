/*
 * Maps a SQL instance id to the deploy agent on that SQL Server's machine. Results are cached in
 * static dictionaries shared by every BaseService and subclass. On a miss it loads the instance
 * from the admin database, asks the server for its IP through the master database, and finds the
 * agent registered at that IP. It then stores both the agent and the instance. Without a platform,
 * the IP lookup skips all of this and returns the configured SQL Server IP.
 */
using SELDANOR.Deploy.Soldavik.DL;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Soldavik.Services
{
    public class BaseService
    {
        protected static Dictionary<int, Platform.Entities.Infrastructure.Agent> sqlServersAgents = new Dictionary<int, Platform.Entities.Infrastructure.Agent>();
        protected static Dictionary<int, Platform.Entities.SQL.Instance> sqlServers = new Dictionary<int, Platform.Entities.SQL.Instance>();


        public Platform.Entities.Infrastructure.Agent GetAgentBySqlInstanceId(int sqlInstanceId)
        {
            // The lock covers only the cache check, so two threads that miss at once both run the
            // lookup below; the update-or-add writes let the later result win without a
            // duplicate-key exception.
            lock (sqlServersAgents)
            {
                if (sqlServersAgents != null && (sqlServersAgents.ContainsKey(sqlInstanceId)))
                {
                    return sqlServersAgents[sqlInstanceId];
                }
            }

              string connectionString = Configuration.GetAdminConnectionString();


            var sqlInstance = new DatabaseRepository(connectionString).GetSqlInstance(sqlInstanceId);
            if (sqlInstance == null)
            {
                throw new SELDANOR.Common.HandledException(string.Format("Unable to find SQL instance with id {0}", sqlInstanceId));
            }

            string userDatabase;
            // Connects to "master" with the instance's stored credentials; the returned user
            // database name is not used here.
            var sqlServerIp = DatabaseManager.GetSqlServerIp(new SELDANOR.Data.ConnectionData(sqlInstance.Name, "master", sqlInstance.User,
                sqlInstance.Password), out userDatabase);
            if (string.IsNullOrWhiteSpace(sqlServerIp))
            {
                throw new SELDANOR.Common.HandledException("Unable to find IP for instance " + sqlInstance.Name);
            }
            // Agents are matched by exact IP string, so an agent registered under another address
            // for the same host is not found.
            var agent = new AgentsRepository(connectionString).GetAgentByIP(sqlServerIp);

            if(agent == null)
            {
                throw new SELDANOR.Common.HandledException("No agent found on IP " + sqlServerIp);
            }

            lock (sqlServersAgents)
            {
                if(sqlServersAgents.ContainsKey(sqlInstanceId))
                {
                    sqlServersAgents[sqlInstanceId] = agent;
                }
                else
                {
                    sqlServersAgents.Add(sqlInstanceId, agent);
                }
            }

            lock (sqlServers)
            {
                if (sqlServers.ContainsKey(sqlInstanceId))
                {
                    sqlServers[sqlInstanceId] = sqlInstance;
                }
                else
                {
                    sqlServers.Add(sqlInstanceId, sqlInstance);
                }
            }
            return agent;
        }

        public string GetAgentIPBySqlInstanceId(int sqlInstanceId)
        {

            if (Configuration.Data.HasPlatform)
            {
                var agent = GetAgentBySqlInstanceId(sqlInstanceId);
                if (agent == null) return null;

                return agent.IP;

            }
            else
            {
                return Configuration.Data.SQLServerIP;
            }
        }
    }
}
