/*
 * Registers deployment infrastructure: servers, SQL instances, stages, release environments and
 * the agents serving them, and encrypts instance passwords. Servers live in two tables,
 * InstanceServers and Servers, both matched by IP. RegisterSqlInstance calls RegisterServer first
 * so the rows it then looks up by IP already exist. RegisterReleaseEnvironment takes the int ids
 * those two methods return and makes sure each server it is given has an agent with the same IP.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Platform.Entities.Deployment;

namespace SELDANOR.Deploy.Soldavik.DL
{
	public class InfrastructureRepository : BasicRepository
	{
		/// <summary>
		/// Retention value given to each newly created Instance row; existing rows keep theirs.
		/// </summary>
		private const int noDaysKeepDatabase = 30;
		public InfrastructureRepository(string connectionString) : base(connectionString) { }

		/// <summary>
		/// Creates or renames the rows for this IP in both InstanceServers and Servers, saving both
		/// in one SaveChanges. Only a new InstanceServer gets Active status. The returned value is
		/// the Servers row's int id, read after saving.
		/// </summary>
		public int RegisterServer(string name, string ip)
		{
			if (String.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentNullException("name");
			}
			if (String.IsNullOrWhiteSpace(ip))
			{
				throw new ArgumentNullException("ip");
			}

			var instanceServer = DataContext.InstanceServers.FirstOrDefault(el => el.IP == ip);
			if (instanceServer == null)
			{
				instanceServer = new InstanceServer()
				{
					Id = Guid.NewGuid(),
					IP = ip,
					Name = name,
					Status = (int)ServerStatus.Active
				};
				DataContext.InstanceServers.Add(instanceServer);
			}
			instanceServer.Name = name;

			var server = DataContext.Servers.FirstOrDefault(el => el.IP == ip);
			if (server == null)
			{
				server = new Server()
				{
					IP = ip,
					Name = name
				};
				DataContext.Servers.Add(server);
			}
			server.Name = name;
			DataContext.SaveChanges();
			return server.Id;
		}

		public int RegisterSqlInstance(ConnectionData connectionData, string ip, string machineName, out int deployServerId, out Guid dbInstanceId)
		{
			if (String.IsNullOrWhiteSpace(connectionData.Instance))
			{
				throw new ArgumentNullException("Instance");
			}
			if (String.IsNullOrWhiteSpace(connectionData.Username))
			{
				throw new ArgumentNullException("Username");
			}
			if (String.IsNullOrWhiteSpace(connectionData.Password))
			{
				throw new ArgumentNullException("Password");
			}
			if (String.IsNullOrWhiteSpace(ip))
			{
				throw new ArgumentNullException("ip");
			}
			if (String.IsNullOrWhiteSpace(machineName))
			{
				throw new ArgumentNullException("machineName");
			}
			this.RegisterServer(machineName, ip);
			var instanceServer = DataContext.InstanceServers.FirstOrDefault(el => el.IP == ip);
			if (instanceServer == null)
			{
				throw new HandledException("Instance server not found");
			}
			var dbInstance = DataContext.Instances.FirstOrDefault(el => el.Name.Equals(connectionData.Instance, StringComparison.InvariantCultureIgnoreCase));
			if (dbInstance == null)
			{
				dbInstance = new Instance()
				{
					AllowAddDatabases = true,
					Id = Guid.NewGuid(),
					Name = connectionData.Instance,
					NoDaysKeepDatabase = noDaysKeepDatabase,
					Password = this.Encode(connectionData.Password),
					ServerId = instanceServer.Id,
					Username = connectionData.Username,
					IsLocal = true
				};
				DataContext.Instances.Add(dbInstance);
			}
			var connector = new SqlConnector(connectionData);
			var serverName = connector.RunQueryFirstValue("select @@SERVERNAME");
			dbInstance.ServerName = serverName;
			dbInstanceId = dbInstance.Id;

			var instanceWebUIServer = DataContext.Servers.FirstOrDefault(el => el.IP == ip);
			if (instanceWebUIServer == null)
			{
				throw new HandledException("Server not found");
			}


			var sqlInstance = DataContext.SQLInstances.FirstOrDefault(el=>el.Name.Equals(connectionData.Instance, StringComparison.InvariantCultureIgnoreCase));
			if(sqlInstance==null)
			{
				sqlInstance = new SQLInstance()
				{
					AuthenticationType = (int)SqlAuthentications.SQLAccount,
					Name = connectionData.Instance,
					Password = connectionData.Password,
					Username = connectionData.Username
				};
				DataContext.SQLInstances.Add(sqlInstance);
			}

			var deployServer = DataContext.Servers.FirstOrDefault(el => el.IP == ip);
			if (deployServer == null)
			{
				deployServer = new Server() { IP = ip };
				DataContext.Servers.Add(deployServer);
			}
			deployServer.Name = machineName;
			DataContext.SaveChanges();
			deployServerId = deployServer.Id;

			return sqlInstance.Id;
		}

		/// <summary>
		/// Adds the stage only when its id is unknown. An existing stage keeps its name even if
		/// stageName differs.
		/// </summary>
		private void RegisterMasterStage(Guid id, string name)
		{
			
			var stage = this.DataContext.Stages.FirstOrDefault(el => el.Id == id);
			if (stage == null)
			{
				stage = new Stage()
				{
					Id = id,
					Name = name
				};
				this.DataContext.Stages.Add(stage);
				this.DataContext.SaveChanges();
			}
			
		}

		/// <summary>
		/// Always creates a new environment and never reuses one by name. It links the main SQL
		/// instance as primary and, when logSqlInstanceId differs, the log instance as non-primary.
		/// It also adds one server link per distinct server id. For example, serverId 5,
		/// deploySqlServerId 5 and deployLogSqlServerId 7 give two server links.
		/// </summary>
		public Guid RegisterReleaseEnvironment(String name, String databaseName, String logDatabaseName, Guid stageId, string stageName, int sqlInstanceId, int deploySqlServerId, int logSqlInstanceId, int deployLogSqlServerId, int serverId, bool needsSync, out Guid applicationsAgentId, out Guid adminAgentId, out Guid logAgentId)
		{
			RegisterMasterStage(stageId, stageName);

			var env = new Environment()
				{
					Id = Guid.NewGuid(),
					Name = name,
					LogDatabase = logDatabaseName,
					Database = databaseName,
					NeedsSync = needsSync,
					StageId = stageId
				};
			this.DataContext.Environments.Add(env);
			
			// The environment was just built, so its EnvironmentInstances set is empty and this
			// first test always passes. The inequality check below is what keeps a single instance
			// row when main and log instances are the same.
			if(env.EnvironmentInstances == null || !env.EnvironmentInstances.Any(el => el.SQLInstance.Id == sqlInstanceId))
			{
				this.DataContext.EnvironmentInstances.Add(new EnvironmentInstance()
				{
					Id = Guid.NewGuid(),
					EnvironmentId = env.Id,
					SQLInstanceId = sqlInstanceId,
					IsPrimary = true
				});
			}
			if(env.EnvironmentInstances == null || !env.EnvironmentInstances.Any(el => el.SQLInstance.Id == logSqlInstanceId))
			{
				if(sqlInstanceId != logSqlInstanceId)
				{
					this.DataContext.EnvironmentInstances.Add(new EnvironmentInstance()
					{
						Id = Guid.NewGuid(),
						EnvironmentId = env.Id,
						SQLInstanceId = logSqlInstanceId,
						IsPrimary = false
					});
				}					
			}
			
			if (!env.ServerEnvironments.Any(el => el.ServerId == serverId))
			{
				// Server links go through the navigation collection, so the following Any checks
				// see them and SaveChanges stores them with the new environment.
				env.ServerEnvironments.Add(new ServerEnvironment()
				{
					DateAdded = DateTime.Now,
					ServerId = serverId
				});
			}
			if (!env.ServerEnvironments.Any(el => el.ServerId == deploySqlServerId))
			{
				env.ServerEnvironments.Add(new ServerEnvironment()
				{
					DateAdded = DateTime.Now,
					ServerId = deploySqlServerId
				});
			}
			if (!env.ServerEnvironments.Any(el => el.ServerId == deployLogSqlServerId))
			{
				env.ServerEnvironments.Add(new ServerEnvironment()
				{
					DateAdded = DateTime.Now,
					ServerId = deployLogSqlServerId
				});
			}

			DataContext.SaveChanges();



			// Each of the three servers gets an agent matched by its IP. When none exists,
			// FirstOrDefault on Guid yields Guid.Empty, and a new active agent named after the
			// server is created and saved at once. Because each save happens before the next
			// lookup, servers sharing an IP end up with the same agent id in the out parameters.
			var server = DataContext.Servers.FirstOrDefault(el => el.Id == serverId);
			applicationsAgentId = DataContext.Agents.Where(el => el.IP == server.IP).Select(el => el.Id).FirstOrDefault();
			if (applicationsAgentId == Guid.Empty)
			{
				applicationsAgentId = Guid.NewGuid();
				DataContext.Agents.Add(new Agent
				{
					DateCreated = DateTime.Now,
					Id = applicationsAgentId,
					IP = server.IP,
					IsActive = true,
					Name = server.Name
				});
				DataContext.SaveChanges();
			}

			var adminDatabaseServer = DataContext.Servers.FirstOrDefault(el => el.Id == deploySqlServerId);
			adminAgentId = DataContext.Agents.Where(el => el.IP == adminDatabaseServer.IP).Select(el => el.Id).FirstOrDefault();
			if (adminAgentId == Guid.Empty)
			{
				adminAgentId = Guid.NewGuid();
				DataContext.Agents.Add(new Agent
				{
					DateCreated = DateTime.Now,
					Id = adminAgentId,
					IP = adminDatabaseServer.IP,
					IsActive = true,
					Name = adminDatabaseServer.Name
				});
				DataContext.SaveChanges();
			}

			var logDatabaseServer = DataContext.Servers.FirstOrDefault(el => el.Id == deployLogSqlServerId);
			logAgentId = DataContext.Agents.Where(el => el.IP == logDatabaseServer.IP).Select(el => el.Id).FirstOrDefault();
			if (logAgentId == Guid.Empty)
			{
				logAgentId = Guid.NewGuid();
				DataContext.Agents.Add(new Agent
				{
					DateCreated = DateTime.Now,
					Id = logAgentId,
					IP = logDatabaseServer.IP,
					IsActive = true,
					Name = logDatabaseServer.Name
				});
				DataContext.SaveChanges();
			}


			return env.Id;
		}

		/// <summary>
		/// Builds an RSA CryptoService keyed from the profile setting password_encode_key and
		/// encrypts the text with it. A missing or empty key raises HandledException instead. The
		/// key is read from the database on every call.
		/// </summary>
		public string Encode (String text)
		{
			var crypto = new SELDANOR.Security.CryptoService(Security.CryptoServiceProviderEnum.RSACryptoServiceProvider);
			crypto.Key = (from x in DataContext.ProfileSettings where x.Name == "password_encode_key" select x.Value).FirstOrDefault(); ;
			if (String.IsNullOrEmpty(crypto.Key)) { throw new HandledException("Password encode key not found!"); }
			return crypto.Encrypt(text);
		}
	}
}
