/*
 * Runs database deployment work for the service layer: it builds, installs, uploads and deletes
 * database packages through a remote agent, runs company-info and anonymization stored procedures,
 * and reads companies, domains and databases. Most methods first pick connection settings, from
 * the platform's administration repository when Configuration.Data.HasPlatform is true or from the
 * locally configured ConnectionData otherwise. They then pass the work to an agent client, a local
 * processor client or a SqlConnector. Agent calls find the agent IP from the SQL instance id and
 * run inside UsingServiceClient.Do, keeping the result in a captured local variable.
 * DeployMasterRestService is a thin facade that forwards each call to a new DatabaseManager or to
 * the DeployEngine and GdprEngine instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.SolsaVo.DL;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.FTP;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Platform.Entities.Tasks;
using SELDANOR.Web;
using SELDANOR.Automation.Sql;
using SELDANOR.Platform.Entities.SQL;
using System.Data.SqlClient;
using Company = SELDANOR.Platform.Entities.Deployment.Company;
using Domain = SELDANOR.Platform.Entities.Deployment.Domain;
using Instance = SELDANOR.Platform.Entities.SQL.Instance;

namespace SELDANOR.Deploy.Soldavik.Services
{
    /// <summary>
    /// Relies on GetAgentIPBySqlInstanceId and on the sqlServers collection; every read of
    /// sqlServers in this class takes a lock on it first.
    /// </summary>
    public class DatabaseService : BaseService, IDatabaseService
    {
        #region generate/install database package service calls
        /// <summary>
        /// Asks the agent that serves the given SQL instance to start building a package of one
        /// database, and returns the Guid the agent hands back; GetTaskStatus and the install,
        /// upload and delete methods all take such a Guid.
        /// </summary>
        public Guid GenerateDatabasePackage(int sqlInstanceId, string database, DatabaseDeploymentStrategy strategy = DatabaseDeploymentStrategy.None)
        {
            // Only Name, User and Password of this instance are sent on to the agent.
            Instance sqlInstance = null;
            // Stays Guid.Empty unless the agent callback assigns it.
            Guid taskId = Guid.Empty;
            string agentIP = GetAgentIPBySqlInstanceId(sqlInstanceId);
            // With a platform, sqlInstanceId must be a key in sqlServers. Without one, the id only
            // locates the agent, and the credentials come from the single locally configured
            // connection.
            if (Configuration.Data.HasPlatform)
                lock (sqlServers) sqlInstance = sqlServers[sqlInstanceId];
            else
            {    sqlInstance = new Instance();
                 sqlInstance.Name = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Instance;
                 sqlInstance.User = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Username;
                 sqlInstance.Password = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Password;
            }

            // UsingServiceClient.Do runs the lambda with the client from
            // BuildAgentDatabaseServiceConsumer; the result leaves the lambda only through the
            // captured taskId.
            UsingServiceClient.Do(AgentCommunicator.BuildAgentDatabaseServiceConsumer(agentIP), client => {
                // strategy defaults to DatabaseDeploymentStrategy.None and is passed to the agent
                // unchanged.
                taskId = client.GenerateDatabasePackage(new ConnectionData{
                    Database = database,
                    Instance = sqlInstance.Name,
                    Password = sqlInstance.Password,
                    Username = sqlInstance.User
                }, strategy);
            });
            return taskId;
        }

        /// <summary>
        /// Polls the agent for a task's progress and forwards logIndex unchanged with the task id;
        /// null comes back if the callback never sets taskProgress.
        /// </summary>
        public TaskProgress GetTaskStatus(int sqlInstanceId, Guid taskId,  int logIndex = 0)
        {
            string agentIP = GetAgentIPBySqlInstanceId(sqlInstanceId);
            TaskProgress taskProgress = null;
            UsingServiceClient.Do(AgentCommunicator.BuildAgentDatabaseServiceConsumer(agentIP), client => {
                taskProgress = client.GetTaskStatus(taskId, logIndex);});
            return taskProgress;
        }

        /// <summary>
        /// Starts installing a package on the same agent, with the target connection built as in
        /// GenerateDatabasePackage. packageGenerationTaskId, processorUrl, strategy and overwrite
        /// (default false) go to the agent untouched, and the agent's new task id is returned.
        /// </summary>
        public Guid InstallDatabasePackage(int sqlInstanceId, string database, string processorUrl, Guid packageGenerationTaskId, 
            DatabaseDeploymentStrategy strategy = DatabaseDeploymentStrategy.None, bool overwrite = false)
        {
            string agentIP = GetAgentIPBySqlInstanceId(sqlInstanceId);
            Instance sqlInstance = null;
            // Credentials are chosen as in GenerateDatabasePackage: a platform lookup under the
            // lock, or else the locally configured instance, user and password.
            if (Configuration.Data.HasPlatform)
                lock (sqlServers) sqlInstance = sqlServers[sqlInstanceId];
            else
            {
                sqlInstance = new Instance();
                sqlInstance.Name = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Instance;
                sqlInstance.User = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Username;
                sqlInstance.Password = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Password;
            }
            Guid taskId = Guid.Empty;
            UsingServiceClient.Do(AgentCommunicator.BuildAgentDatabaseServiceConsumer(agentIP), client =>{
                taskId = client.InstallDatabasePackage(packageGenerationTaskId, new ConnectionData {
                    Database = database,
                    Instance = sqlInstance.Name,
                    Password = sqlInstance.Password,
                    Username = sqlInstance.User
                }, processorUrl, strategy, overwrite);
            });
            return taskId;
        }

        /// <summary>
        /// Delegates to the two-argument overload, so the package is found by its task id alone.
        /// </summary>
        public void DeleteDatabasePackage(int sqlInstanceId, string database, Guid packageGenerationTaskId)
        {
            DeleteDatabasePackage(sqlInstanceId, packageGenerationTaskId);
        }

        /// <summary>
        /// Finds the agent for the instance and asks it to remove the package with this task id;
        /// nothing is returned.
        /// </summary>
        public void DeleteDatabasePackage(int sqlInstanceId, Guid packageGenerationTaskId)
        {
            string agentIP = GetAgentIPBySqlInstanceId(sqlInstanceId);
            UsingServiceClient.Do(AgentCommunicator.BuildAgentDatabaseServiceConsumer(agentIP), client =>{
                client.DeleteDatabasePackage(packageGenerationTaskId);
            });
        }
        #endregion
        #region XML Related Service Calls
        /// <summary>
        /// Runs dbo.GetCompanyInfo as a stored procedure against the environment's database and
        /// returns the first value of the result as a string.
        /// </summary>
        public string GetCompanyInfoByProcedure(Guid environmentId, Guid companyId, string usersToLogin = null)
        {
            // There is no HasPlatform check here, so the environment is always looked up through
            // the administration connection string.
            SqlConnector connector =new SqlConnector( new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId,true));
            List<SqlParameter> parameters =new List<SqlParameter>();
            parameters.Add(new SqlParameter("@companyId",companyId));
            // This parameter is added even when usersToLogin is null, unlike
            // GetCompanyInfoFromSolsaVo, which leaves its users parameter out when it is blank.
            parameters.Add(new SqlParameter("@usersToLogin", usersToLogin));
            
            // Switches the connector to procedure mode, so the name passed next is run as a
            // procedure and not as query text.
            connector.RunAsProcedure = true;
            return connector.RunQueryFirstValue("dbo.GetCompanyInfo",parameters);
        }

        /// <summary>
        /// Sends a company-info string to dbo.SetCompanyInfo on the environment's database; any
        /// failure is logged and rethrown.
        /// </summary>
        public void SetCompanyInfoByProcedure(Guid environmentId, string companyInfo)
        {
           try
           {
               SqlConnector connector = new SqlConnector(new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true));
               List<SqlParameter> parameters = new List<SqlParameter>();
               parameters.Add(new SqlParameter("@companyInfo", companyInfo));

               connector.RunAsProcedure = true;
               connector.RunQuery("dbo.SetCompanyInfo", parameters);
           }
           catch (Exception ex)
           {
               Log.Error(ex);
               throw ex;
           }
        }
        #endregion

        /// <summary>
        /// Hands a copy action to the local processor service through CopyDatabases, with the
        /// second argument fixed to true; any failure is logged and rethrown to the caller.
        /// </summary>
        public void QueueAction(SELDANOR.Platform.Entities.CopyAction.Action action)
        {
            try
            {
                Log.Info("Calling local PP to queue action.");
                // The parameterless constructor takes the endpoint from the client configuration,
                // and the address is logged so the log shows which processor was called.
                var processor = new ProcessorDatabaseServiceReference.DatabaseServiceClient();               
                Log.Debug("PP Client: " + processor.Endpoint.Address.ToString());
                UsingServiceClient.Do(processor, client => client.CopyDatabases(action, true));
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Asks the local processor to cancel the action with this id, with the same client setup
        /// and error handling as QueueAction.
        /// </summary>
        public void CancelAction(int actionId)
        {
            try
            {
                Log.Info("Calling local PP to cancel action.");
                var processor = new ProcessorDatabaseServiceReference.DatabaseServiceClient();
                Log.Debug("PP Client: " + processor.Endpoint.Address.ToString());
                UsingServiceClient.Do(processor, client => client.CancelAction(actionId));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Forwards a retry request for an action to the local processor; requestId may be null,
        /// and gdprEndpoint and force pass through unchanged.
        /// </summary>
        public void RetryCopy(int actionId, int? requestId, string gdprEndpoint, bool force)
        {
            try
            {
                Log.Info("Calling local PP to retry action.");
                var processor = new ProcessorDatabaseServiceReference.DatabaseServiceClient();
                Log.Debug("PP Client: " + processor.Endpoint.Address.ToString());
                UsingServiceClient.Do(processor, client => client.RetryCopy(actionId, requestId, gdprEndpoint, force));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }
        }
        #region SolsaVo

        /// <summary>
        /// Reads company info for a company code by calling dbo.GetCompanyInfo in a fixed database
        /// on the environment's server. It returns the first value, or null when no connection data
        /// is found.
        /// </summary>
        public string GetCompanyInfoFromSolsaVo(Guid environmentId, string companyCode, string users)
        {
            // Null, empty or whitespace-only codes are rejected with HandledException before any
            // connection is made.
            if(String.IsNullOrWhiteSpace(companyCode))
            {
                throw new HandledException("CompanyCode is null");
            }
            // Starts from a Clone of the locally configured connection; with a platform, the
            // environment's data from the administration repository replaces it.
            ConnectionData data = Configuration.Data.ConnectionData.Clone();
            if (Configuration.Data.HasPlatform)
                data = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);

            // Unlike SetCompanyInfoInSolsaVo, a missing environment here yields null instead of an
            // exception.
            if(data == null)
            {
                return null;
            }
            // Only the database name is overridden; the server and credentials stay as resolved
            // above.
            data.Database = "SolsaVo";
            SqlConnector connector = new SqlConnector(data);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@sct_cod", companyCode));
            // @usersToLogin is sent only when users has non-whitespace content, so blank input
            // sends no such parameter at all.
            if (!String.IsNullOrWhiteSpace(users))
            {
                parameters.Add(new SqlParameter("@usersToLogin", users));
            }

            connector.RunAsProcedure = true;
            return connector.RunQueryFirstValue("dbo.GetCompanyInfo", parameters);
        }

        /// <summary>
        /// Writes a company-info string through dbo.SetCompanyInfo in the same fixed database that
        /// GetCompanyInfoFromSolsaVo reads.
        /// </summary>
        public void SetCompanyInfoInSolsaVo(Guid environmentId, string companyInfo)
        {
            try
            {
                Log.Debug("Attempting to set companyinfo in sal.");
                ConnectionData data = Configuration.Data.ConnectionData.Clone();
                if (Configuration.Data.HasPlatform)
                    data = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);

                // A null environment lookup becomes an exception, so the write never runs on a
                // connection that was not resolved.
                if (data == null)
                {
                    throw new Exception("EnvironmentData is null for! EnvironmentId is " + environmentId.ToString());
                }
                data.Database = "SolsaVo";
                SqlConnector connector = new SqlConnector(data);

                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@companyInfo", companyInfo));

                connector.RunAsProcedure = true;
                connector.RunQuery("dbo.SetCompanyInfo", parameters);
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Anonymizes a database in three stored-procedure steps on one connector: Anon.Setup with
        /// a fresh seed, Anon.[Update] with the assembled parameters, then Anon.TearUp.
        /// </summary>
        public void AnonymizeDatabase(Guid environmentId, string databaseName, int level, bool deletefiles, string users, bool withSal = false)
        {
            try
            {
                Log.Debug("Attempting to anonymize " + databaseName + ".");
                // The connection is chosen as in SetCompanyInfoInSolsaVo, but the database is the
                // one named by databaseName.
                ConnectionData data = Configuration.Data.ConnectionData.Clone();
                if (Configuration.Data.HasPlatform)
                    data = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);

                if (data == null)
                {
                    throw new Exception(String.Format("EnvironmentData is null for! EnvironmentId is {0}", environmentId));
                }
                data.Database = databaseName;
                SqlConnector connector = new SqlConnector(data);

                connector.RunAsProcedure = true;

                Log.Debug("Calling anon.setup");
                // Each call passes a new Guid as @seed.
                connector.RunQuery("Anon.Setup", new SqlParameter[] { new SqlParameter("@seed", Guid.NewGuid()) }.ToList());
                List <SqlParameter> parameters = new List<SqlParameter>();
                // @commit = 1 is always sent; the other parameters depend on the checks below.
                parameters.Add(new SqlParameter("@commit", 1));

                connector.RunAsProcedure = false; // Nu e stocata procedura, e un query
                // Loads the text of the embedded HasFileTable.sql resource from this assembly and
                // runs it as plain SQL, reading its first value.
                string query = AssemblyHelper.GetAssemblyResourceContent("Content\\HasFileTable.sql", Assembly.GetExecutingAssembly());
                // ToBoolean is given false as its fallback value, and only a result that converts
                // to true adds the file-related parameters.
                if (DataConverter.ToBoolean(connector.RunQueryFirstValue(query), false))
                {
                    // @deleteFiles is sent only when the check passes and deletefiles is true. For
                    // example, check true, deletefiles false and withSal true give @commit=1,
                    // @taskId=NULL, @deleteLogs=1, @withSal=1, @level, and @users if it is not
                    // blank.
                    if (deletefiles)
                    {
                        parameters.Add(new SqlParameter("@deleteFiles", 1));
                    }
                    parameters.Add(new SqlParameter("@taskId", DBNull.Value));
                    parameters.Add(new SqlParameter("@deleteLogs", 1));
                    parameters.Add(new SqlParameter("@withSal", withSal ? 1 : 0));
                }
                parameters.Add(new SqlParameter("@level", level));
                if (!String.IsNullOrWhiteSpace(users))
                {
                    parameters.Add(new SqlParameter("@users", users));
                }
                // Procedure mode is turned back on after the plain query, because the last two
                // calls are procedure names.
                connector.RunAsProcedure = true;
                Log.Debug("calling anon.update");
                // Update is bracket-quoted because it is a T-SQL keyword.
                connector.RunQuery("Anon.[Update]", parameters);

                Log.Debug("calling anon.tearup");
                // TearUp runs only if Setup and Update returned without throwing; an exception in
                // either goes to the catch and skips this step.
                connector.RunQuery("Anon.TearUp");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Clears stored file contents in the target database and then shrinks it, running one
        /// T-SQL batch directly rather than a procedure.
        /// </summary>
        public void DeleteFiles(Guid environmentId, string databaseName)
        {
            try
            {
                Log.Debug("Attempting to delete files.");
                ConnectionData data = Configuration.Data.ConnectionData.Clone();
                if (Configuration.Data.HasPlatform)
                    data = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);

                if (data == null)
                {
                    throw new Exception("EnvironmentData is null for! EnvironmentId is " + environmentId.ToString());
                }
                data.Database = databaseName;
                SqlConnector connector = new SqlConnector(data);

                // Each single quote is doubled so the name stays inside the N'...' literal; for
                // example, a'b becomes a''b, and a null name stays null.
                string escapedName = databaseName == null ? null : databaseName.Replace("'", "''");

                // The UPDATE runs only if a user table dbo.File exists, and then it sets FileData
                // to null in every row. Both DBCC SHRINKDATABASE calls run in either case, the
                // second with TRUNCATEONLY.
                connector.RunQuery(
@"if exists (select * from sys.objects where object_id = object_id(N'[dbo].[File]') and type in (N'U'))
	update[dbo].[File] set FileData = null
DBCC SHRINKDATABASE(N'" + escapedName + @"')
DBCC SHRINKDATABASE(N'" + escapedName + @"', TRUNCATEONLY)");
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Drops a database through BackupManager; a database that does not exist is only logged as
        /// a warning and is not treated as an error.
        /// </summary>
        public void DeleteDatabase(Guid environmentId, string databaseName)
        {
            try
            {
                Log.Debug("Attempting to delete database.");
                ConnectionData data = Configuration.Data.ConnectionData.Clone();
                if (Configuration.Data.HasPlatform)
                    data = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);

                if (data == null)
                {
                    throw new Exception("EnvironmentData is null for! EnvironmentId is " + environmentId.ToString());
                }
                // Connects to master, so the database being dropped is not the current database of
                // this connection.
                data.Database = "master";
                SqlConnector connector = new SqlConnector(data);
                BackupManager backupManager = new BackupManager(connector);

                if (backupManager.DatabaseExists(databaseName))
                {
                    backupManager.DeleteDatabase(databaseName);
                }
                else
                {
                    Log.Warn("Selected database " + databaseName + " doesn't exist.");
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw;
            }
        }
        #endregion
        
        #region Admin/Master

        /// <summary>
        /// Returns the environment's companies. With a platform, they come from the environment
        /// database found through the administration repository; without one, they come from
        /// SocietatiRepository on the locally configured connection.
        /// </summary>
        public List<Company> GetCompanies(Guid environmentId)
        {
            try
            {
                if (Configuration.Data.HasPlatform)
                {
                    ConnectionData data = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);
                    if (data == null)
                    {
                        // A missing environment entry becomes a HandledException, which the catch
                        // below logs and rethrows.
                        throw new HandledException("Unable to get environment connection string to administration database.");
                    }
                    return new DatabaseRepository(Configuration.GetConnectionString(data, true)).GetCompanies();
                }
                else
                {
                    return new SocietatiRepository(Configuration.GetSolsaVoConnectionString(Configuration.Data.ConnectionData)).GetCompanies();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Always uses the administration repository, with no local-configuration branch, and
        /// returns the domains that DatabaseRepository reports for licensing.
        /// </summary>
        public List<Domain> GetActiveDomainsForLicensing(Guid environmentId)
        {
            try
            {
                ConnectionData data = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);
                if (data == null)
                {
                    throw new HandledException("Unable to get environment connection string to administration database.");
                }
                return new DatabaseRepository(Configuration.GetConnectionString(data, true)).GetActiveDomainsForLicensing();
            }
            catch (Exception e)
            {
                 Log.Error(e);
                 throw;
            }
        }

        /// <summary>
        /// In platform mode, databases are listed by companyId; in local mode, a single database is
        /// looked up by sct_cod and companyId plays no part.
        /// </summary>
        public List<SELDANOR.Platform.Entities.SSS.Database> GetDatabases(Guid environmentId, Guid companyId, string sct_cod)
        {
            try
            {
                if (Configuration.Data.HasPlatform)
                {
                    ConnectionData data = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);
                    if (data == null)
                    {
                        throw new HandledException("Unable to get environment connection string to administration database.");
                    }

                    // Builds the connection string with data.GenerateConnectionString(true) rather
                    // than Configuration.GetConnectionString, which GetCompanies uses.
                    return new DatabaseRepository(data.GenerateConnectionString(true)).GetDatabases(companyId);
                }
                else
                {
                    var database = new DatabaseManager().GetSocietateDatabase(sct_cod);
                    // No match gives null rather than an empty list; a match is wrapped in a
                    // one-item list.
                    return database == null ? null : new List<SELDANOR.Platform.Entities.SSS.Database>(){database};
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw;
            }
        }
        
        /// <summary>
        /// Asks the agent to upload the package with this task id to the client's FTP target, and
        /// returns the agent's task id.
        /// </summary>
        public Guid UploadPackageToFtp(int sqlInstanceId, Guid packageGenerationTaskId, SELDANOR.Platform.Entities.CopyAction.ClientFTP clientFtp)
        {
            string agentIP = GetAgentIPBySqlInstanceId(sqlInstanceId);
            if (Configuration.Data.HasPlatform)
            {
                lock (sqlServers) { var sqlInstance = sqlServers[sqlInstanceId]; }
            }
            else
            {
                var sqlInstance = new Instance();
                sqlInstance.Name = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Instance;
                sqlInstance.User = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Username;
                sqlInstance.Password = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Password;
            }  
            Guid taskId = Guid.Empty;
            // Only the agent address, the task id and clientFtp reach the agent here; no database
            // connection data is sent.
            UsingServiceClient.Do(AgentCommunicator.BuildAgentDatabaseServiceConsumer(agentIP), client => {taskId = client.UploadPackageToFtp(packageGenerationTaskId, clientFtp);});
            return taskId;
        }

        /// <summary>
        /// Installs a package that travels over FTP. If neither the agent nor this machine already
        /// has the package, it is first downloaded here, and then the agent installs from filePath.
        /// </summary>
        public Guid InstallFTPDatabasePackage(int sqlInstanceId, string database, string filePath, SELDANOR.Platform.Entities.CopyAction.ClientFTP clientFtp,
            Guid packageGenerationTaskId, DatabaseDeploymentStrategy strategy = DatabaseDeploymentStrategy.None, bool overwrite = false)
        {
            string agentIP = GetAgentIPBySqlInstanceId(sqlInstanceId);
            Instance sqlInstance = null;
            if (Configuration.Data.HasPlatform)
            {
                lock (sqlServers) sqlInstance = sqlServers[sqlInstanceId];
            }
            else
            {
                sqlInstance = new Instance();
                sqlInstance.Name = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Instance;
                sqlInstance.User = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Username;
                sqlInstance.Password = SELDANOR.Deploy.Soldavik.Configuration.Data.ConnectionData.Password;
            }

            bool calraliaHasFile = false; 
            // HasFTPDatabasePackage reports whether the agent already holds the package for this
            // task id.
            UsingServiceClient.Do(AgentCommunicator.BuildAgentDatabaseServiceConsumer(agentIP), client =>{calraliaHasFile = client.HasFTPDatabasePackage(packageGenerationTaskId);});
            // File.Exists checks this process's own file system, not the agent's; the download
            // happens only when both checks fail.
            if (!calraliaHasFile && !File.Exists(filePath))
            {
                // Downloads go to a folder named after the task id under DatabasePackageFolder,
                // such as DatabasePackageFolder\{packageGenerationTaskId}, which is created on
                // first use.
                string packageFolder = Path.Combine(Configuration.DatabasePackageFolder, packageGenerationTaskId.ToString());
                if(!Directory.Exists(packageFolder))
                {
                    Directory.CreateDirectory(packageFolder);
                }

                // EnableSsl drives both the SSL setting and certificate validation, so the two are
                // always on or off together.
                var ftpClient = SELDANOR.FTP.ClientFactory.GetClient(new FtpConnectionInfo(clientFtp.ConnectionInfo.Host,
                    clientFtp.ConnectionInfo.Username, clientFtp.ConnectionInfo.Password)
                    .SetSSLValue(clientFtp.ConnectionInfo.EnableSsl).SetValidateCertificateValue(clientFtp.ConnectionInfo.EnableSsl));
                 // filePath becomes the path that DownloadFile returns, and the agent receives
                 // that path; in the other cases the caller's filePath is sent as given.
                 filePath =  ftpClient.DownloadFile(clientFtp.DestinationFilePath, packageFolder);
            }
            Guid taskId = Guid.Empty;
            // Uses the same target connection as InstallDatabasePackage, plus the resolved file
            // path.
            UsingServiceClient.Do(AgentCommunicator.BuildAgentDatabaseServiceConsumer(agentIP), client => {taskId = client.InstallFTPDatabasePackage(packageGenerationTaskId, new ConnectionData
                {
                    Database = database,
                    Instance = sqlInstance.Name,
                    Password = sqlInstance.Password,
                    Username = sqlInstance.User
                }, filePath, strategy, overwrite);});

            return taskId;
        }

        /// <summary>
        /// Returns the relative FTP path the agent reports for the package; it stays an empty
        /// string if the callback never assigns it.
        /// </summary>
        public string GetFTPDatabaseRelativePath(int sqlInstanceId, Guid packageGenerationTaskId)
        {
            string path = String.Empty;
            string agentIP = GetAgentIPBySqlInstanceId(sqlInstanceId);
            UsingServiceClient.Do(AgentCommunicator.BuildAgentDatabaseServiceConsumer(agentIP), client => {path = client.GetFTPDatabaseRelativePath(packageGenerationTaskId);});
            return path;
        }

        /// <summary>
        /// Returns the users to log in from DatabaseManager for the given company and databases
        /// string, without conversion.
        /// </summary>
        public List<AdminUser> GetCompanyUsers(Guid environmentId, Guid companyId, string databases)
        {
            var companyUsers = new DatabaseManager().GetUsersToLogin(environmentId, companyId, databases);
            return companyUsers;
        }

        /// <summary>
        /// Works like GetCompanyUsers but returns the users to keep;
        /// DeployMasterRestService.GetUsersToKeep returns the same data as JSON text.
        /// </summary>
        public List<AdminUser> GetUsersToKeep(Guid environmentId, Guid companyId, string databases)
        {
            var usersToKeep = new DatabaseManager().GetUsersToKeep(environmentId, companyId, databases);
                
            return usersToKeep;
        }

        #endregion
    }

    /// <summary>
    /// REST-facing facade in which every method is a single call into a new DatabaseManager, the
    /// DeployEngine or GdprEngine instance, or configuration. It has no error handling of its own,
    /// so exceptions reach the caller.
    /// </summary>
    public class DeployMasterRestService : IDeployMasterRestService
    {
        #region GetMethods

        public List<Company> GetCompanies(Guid environmentId)
        {
            return new DatabaseManager().GetCompanies(environmentId);
        }

        public List<Company> GetDomains(Guid environmentId)
        {
            return new DatabaseManager().GetDomains(environmentId);
        }

        public List<CompanyDatabase> GetCompanyDatabases(Guid environmentId, Guid companyId, string sct_cod)
        {
            return new DatabaseManager().GetCompanyDatabases(environmentId, companyId, sct_cod);
        }

        #endregion

        public bool DatabaseExists(Guid environmentId, string database, string companyName)
        {
            return new DatabaseManager().DatabaseExists(environmentId, database, companyName);
        }

        /// <summary>
        /// Parses the request as a JSON CommandRequest and forwards its EnvironmentId, Command and
        /// Data to DeployEngine; invalid JSON makes JsonConvert throw before anything is sent.
        /// </summary>
        public void SendCommand(string request)
        {
            CommandRequest command = JsonConvert.DeserializeObject<CommandRequest>(request);
            DeployEngine.Instance.SendCommand(command.EnvironmentId, command.Command, command.Data);
        }

        /// <summary>
        /// Passes the List&lt;Company&gt; result from DatabaseManager through unchanged.
        /// </summary>
        public List<Company> GetSAASSQLInstances(Guid environmentId)
        {
            var companies = new DatabaseManager().GetSAASSQLInstances(environmentId);
            return companies;
        }

        public bool DatabaseIsTaken(Guid environmentId, string database, Guid companyId)
        {
            return new DatabaseManager().DatabaseIsTaken(environmentId, database, companyId);
        }

        public List<CompanyDatabase> GetDatabases(Guid environmentId)
        {
            return new DatabaseManager().GetDatabases(environmentId);
        }

        public int CheckForRequests()
        {
            return GdprEngine.Instance.CheckForRequests();
        }

        /// <summary>
        /// Serializes the list to JSON text for the REST caller, unlike
        /// DatabaseService.GetUsersToKeep, which returns the list itself.
        /// </summary>
        public string GetUsersToKeep(Guid environmentId, Guid companyId, string databases)
        {
            var usersToKeep = new DatabaseManager().GetUsersToKeep(environmentId, companyId, databases);

            return JsonConvert.SerializeObject(usersToKeep);
        }

        public string GetUsersToLogin(Guid environmentId, Guid companyId, string databases)
        {
            return JsonConvert.SerializeObject(new DatabaseManager().GetUsersToLogin(environmentId, companyId, databases));
        }

        /// <summary>
        /// Reads the client id from local configuration; the environment and instance lookups below
        /// go to DeployEngine by server name.
        /// </summary>
        public Guid GetClientId()
        {
            return Configuration.Data.ClientId;
        }

        public Guid GetEnvironmentId(string server)
        {
            return DeployEngine.Instance.GetPlatformEnvironmentId(server);
        }

        public Guid GetInstanceId(Guid environmentId, string server)
        {
            return DeployEngine.Instance.GetPlatformInstanceId(environmentId, server);
        }



        #region Team Manager

        public int GetTMUpdateStatus(Guid environmentId, Guid installationId)
        {
            return DeployEngine.Instance.GetTMUpdateStatus(environmentId, installationId);
        }

        /// <summary>
        /// count and take are forwarded to DeployEngine unchanged, along with the installation id.
        /// </summary>
        public string GetTMUpdateLogs(Guid environmentId, Guid installationId, int count, int take)
        {
            return DeployEngine.Instance.GetTMUpdateLogs(environmentId, installationId, count, take);
        }

        /// <summary>
        /// Returns the Guid produced by DeployEngine.StartTMDatabaseUpdate for this database and
        /// instance.
        /// </summary>
        public Guid StartTMUpdate(Guid environmentId, string databaseName, Guid instanceId)
        {
            return DeployEngine.Instance.StartTMDatabaseUpdate(environmentId, databaseName, instanceId);
        }

        public bool GetTMIsActive(Guid environmentId)
        {
            return DeployEngine.Instance.GetTMIsActive(environmentId);
        }

        public bool DatabaseHasUpdate(Guid environmentId, string server, string database)
        {
            return DeployEngine.Instance.DatabaseHasUpdate(environmentId, server, database);
        }

        #endregion
    }
}
