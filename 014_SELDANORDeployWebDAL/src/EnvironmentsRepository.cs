/*
 * Maps environment rows from the Entity Framework data context to domain environments and writes
 * them back. An environment links to SQL instances through environment-instance rows. The link
 * flagged primary supplies the admin database connection; the log connection comes from a
 * non-primary link, or from the only link when there is just one. SaveEnvironment stores the name,
 * the flag and the stage, and SaveEnvironmentDatabases then rewrites the instance links through
 * SQLInstancesRepository, calling SaveEnvironment first for a new environment. The other methods
 * link servers to environments, list those servers with versions from active agents, and look
 * environments up by id or name.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SELDANOR.Common;
using SELDANOR.Deploy.Web.DomainModel;

namespace SELDANOR.Deploy.Web.DAL
{
	public class EnvironmentsRepository : BasicRepository
	{
		public EnvironmentsRepository(string connectionString) : base(connectionString)
		{
		}

		#region Calralia

		/// <summary>
		/// Builds the whole list as one LINQ projection ordered by name, so the connection data and
		/// the stage are filled inside the query. AdminDatabase is null when no link is primary.
		/// </summary>
		public List<DomainModel.Environment> GetEnvironments()
		{
			return
				DataContext.Environments.OrderBy(el => el.Name)
					.Select(
						el =>
							new DomainModel.Environment
							{
								AdminDatabase = el.EnvironmentInstances.Where(ei => ei.IsPrimary)
									.Select(ei => new SELDANOR.Data.ConnectionData
									{
										Database = el.Database, 
										Instance = ei.SQLInstance.Name, 
										Username = ei.SQLInstance.Username, 
										Password = ei.SQLInstance.Password
									}).FirstOrDefault(),
								Id = el.Id,
								LogDatabase = el.EnvironmentInstances.Where(ei => el.EnvironmentInstances.Count == 1 || !ei.IsPrimary)
									.Select(ei => new SELDANOR.Data.ConnectionData
									{
										Database = el.LogDatabase, 
										Instance = ei.SQLInstance.Name, 
										Username = ei.SQLInstance.Username, 
										Password = ei.SQLInstance.Password
									}).FirstOrDefault(),
								Name = el.Name, 
								IsSSSEnabled = el.IsSSSEnabled, 
								Stage = new DomainModel.Stage
								{
									Id = el.Stage.Id, 
									Name = el.Stage.Name, 
									Order = el.Stage.Order,
									Branch = el.Stage.Branch
								}

							}).ToList();
		}

		/// <summary>
		/// Returns null for an unknown id. Stage and EnvironmentInstances are eagerly included, the
		/// admin and log connections follow the same primary/non-primary rule as GetEnvironments,
		/// and Stage stays null when the row has none.
		/// </summary>
		public DomainModel.Environment GetEnvironment(Guid environmentId)
		{
			var environment = DataContext.Environments.Include(t => t.Stage).Include(t => t.EnvironmentInstances).FirstOrDefault(el =>  el.Id == environmentId);

			if (environment == null)
				return null;

			return new DomainModel.Environment
			{
				Id = environment.Id,
				Name = environment.Name,
				IsSSSEnabled = environment.IsSSSEnabled,
				AdminDatabase = environment.EnvironmentInstances.Where(ei => ei.IsPrimary)
									.Select(ei => new SELDANOR.Data.ConnectionData
									{
										Database = environment.Database, 
										Instance = ei.SQLInstance.Name, 
										Username = ei.SQLInstance.Username, 
										Password = ei.SQLInstance.Password
									}).FirstOrDefault(),
				LogDatabase = environment.EnvironmentInstances.Where(ei => environment.EnvironmentInstances.Count == 1 || !ei.IsPrimary)
									.Select(ei => new SELDANOR.Data.ConnectionData
									{
										Database = environment.LogDatabase, 
										Instance = ei.SQLInstance.Name, 
										Username = ei.SQLInstance.Username, 
										Password = ei.SQLInstance.Password
									}).FirstOrDefault(),
				Stage = environment.Stage == null ? null : new DomainModel.Stage
				{
					Id = environment.Stage.Id,
					Name = environment.Stage.Name,
					Order = environment.Stage.Order,
					Branch = environment.Stage.Branch
				}
			};
		}

		/// <summary>
		/// Throws HandledException before changing anything when another environment (different Id)
		/// already has the name or when the stage id does not exist. The stage's Branch is
		/// overwritten from the input on both the create and update paths, so saving an environment
		/// also updates its stage.
		/// </summary>
		public Guid SaveEnvironment(DomainModel.Environment environment)
		{
			if (DataContext.Environments.Any(el => el.Name == environment.Name && el.Id != environment.Id))
			{
				throw new HandledException("Environment name already exists.");
			}

			var existingStage = DataContext.Stages.FirstOrDefault(el => el.Id == environment.Stage.Id);
			if (existingStage == null)
			{
				throw new HandledException("Cannot find stage by this id.");
			}

			existingStage.Branch = environment.Stage.Branch;

			Guid newId = Guid.Empty;

			// An empty Id means create: a fresh Guid is assigned and returned. Otherwise the
			// existing row is updated and its own Id is returned.
			if (environment.Id == Guid.Empty)
			{
				newId = Guid.NewGuid();
				// Only the name, flag and stage id are set here; database names and instance links
				// are written by SaveEnvironmentDatabases.
				var newEnvironment = new Environment
				{
					Id = newId,
					Name = environment.Name,
					IsSSSEnabled = environment.IsSSSEnabled,
					StageId = environment.Stage.Id
				};

				DataContext.Environments.Add(newEnvironment);
			}
			else
			{
				var existingEnvironment = DataContext.Environments.FirstOrDefault(el => el.Id == environment.Id);
				existingEnvironment.Name = environment.Name;
				existingEnvironment.IsSSSEnabled = environment.IsSSSEnabled;
				existingEnvironment.Stage = existingStage;
				newId = existingEnvironment.Id;
			} 

			DataContext.SaveChanges();

			return newId;
		}

		/// <summary>
		/// Does nothing for an empty id or an unknown environment. Instance links and server links
		/// are queued for removal with the environment and committed in one SaveChanges.
		/// </summary>
		public void DeleteEnvironment(Guid environmentId)
		{
			if(environmentId == Guid.Empty) return;

			var environment = DataContext.Environments.FirstOrDefault(el => el.Id == environmentId);

			if (environment == null) return;

			DataContext.EnvironmentInstances.RemoveRange(environment.EnvironmentInstances);
			DataContext.ServerEnvironments.RemoveRange(environment.ServerEnvironments);
			DataContext.Environments.Remove(environment);

			DataContext.SaveChanges();
		}

		/// <summary>
		/// Reads AdminDatabase and LogDatabase from the input, so both must be set. For a new
		/// environment it first calls SaveEnvironment, which commits the row, and writes the
		/// returned Id back onto the input so the load below finds it.
		/// </summary>
		public void SaveEnvironmentDatabases(DomainModel.Environment environment)
		{
			if (environment.Id == Guid.Empty)
			{
				environment.Id = SaveEnvironment(environment);
			}

			var existingEnvironment =
				DataContext.Environments.Include(t => t.EnvironmentInstances).FirstOrDefault(el => el.Id == environment.Id);

			existingEnvironment.Name = environment.Name;
			existingEnvironment.Database = environment.AdminDatabase.Database;
			existingEnvironment.LogDatabase = environment.LogDatabase.Database;

			var sqlInstancesRepository = new SQLInstancesRepository(ConnectionString);

			// Each connection goes through SQLInstancesRepository.AddOrUpdateInstance, and the
			// returned int becomes the SQLInstanceId used by the links below.
			int adminSqlInstance = sqlInstancesRepository.AddOrUpdateInstance(environment.AdminDatabase);
			int logSqlInstance = sqlInstancesRepository.AddOrUpdateInstance(environment.LogDatabase);

			// Links to any instance other than these two are removed. ToList materializes the
			// selection before RemoveRange.
			DataContext.EnvironmentInstances.RemoveRange(existingEnvironment.EnvironmentInstances.Where(el => el.SQLInstanceId != adminSqlInstance && el.SQLInstanceId != logSqlInstance).ToList());

			// The admin instance is added as primary only when no link to it exists yet; an
			// existing link keeps its current IsPrimary value.
			if (!existingEnvironment.EnvironmentInstances.Any(el => el.SQLInstanceId == adminSqlInstance))
			{
				var instance = new EnvironmentInstance
				{
					Id = Guid.NewGuid(),
					EnvironmentId = environment.Id,
					SQLInstanceId = adminSqlInstance,
					IsPrimary = true
				};
				existingEnvironment.EnvironmentInstances.Add(instance);
			}

			// When both connections resolve to the same instance id, only the primary link exists,
			// and the read methods then take the log connection from that single link. Example:
			// admin 5 and log 5 give one link; admin 5 and log 7 give a primary link to 5 and a
			// non-primary link to 7.
			if (logSqlInstance != adminSqlInstance &&
			    !existingEnvironment.EnvironmentInstances.Any(el => el.SQLInstanceId == logSqlInstance))
			{
				var instance = new EnvironmentInstance
				{
					Id = Guid.NewGuid(),
					EnvironmentId = environment.Id,
					SQLInstanceId = logSqlInstance,
					IsPrimary = false
				};
				existingEnvironment.EnvironmentInstances.Add(instance);
			}

			DataContext.SaveChanges();
		}

		/// <summary>
		/// Adds the given entity only when no row matches both ServerId and EnvironmentId. An empty
		/// EnvironmentId or a zero ServerId skips the lookup and adds. The method returns the
		/// matched row's Id, or else the added entity's Id read after SaveChanges.
		/// </summary>
		public int SaveServerEnvironment(ServerEnvironment serverEnvironment)
		{
			var existingServerEnvironment =
				serverEnvironment.EnvironmentId == Guid.Empty || serverEnvironment.ServerId == 0
					? null
					: DataContext.ServerEnvironments.FirstOrDefault(
						el => el.ServerId == serverEnvironment.ServerId && el.EnvironmentId == serverEnvironment.EnvironmentId);

			if (existingServerEnvironment == null)
			{
				DataContext.ServerEnvironments.Add(serverEnvironment);
			}

			DataContext.SaveChanges();
			return existingServerEnvironment != null ? existingServerEnvironment.Id : serverEnvironment.Id;
		}

		public List<DomainModel.Server> GetEnvironmentServers(DomainModel.Environment environment)
		{
			// Servers linked to the environment, ordered by name, are projected with only id, name
			// and IP.
			var servers = DataContext.ServerEnvironments.OrderBy(el => el.Server.Name).Where(el => el.Environment.Id == environment.Id).Select(el => new DomainModel.Server
			{
				Id = el.Server.Id,
				Name = el.Server.Name,
				IP = el.Server.IP
			}).ToList();

			if (servers != null && servers.Any())
			{
				foreach (var server in servers)
				{
					// The agent is matched to the server by IP and must be active. Servers without
					// such an agent keep CalraliaVersion unset.
					var agent = DataContext.Agents.FirstOrDefault(el => el.IP == server.IP && el.IsActive);

					if (agent == null)
						continue;

					System.Version curCalraliaVersion = null;
					// TryParse sets the out value to null when the stored text is not a valid
					// version, so bad text gives a null version rather than an exception.
					System.Version.TryParse(agent.CalraliaVersion, out curCalraliaVersion);
					server.CalraliaVersion = curCalraliaVersion;					
				}
			}

			return servers;
		}

		/// <summary>
		/// Removing a link that does not exist is a no-op.
		/// </summary>
		public void RemoveEnvironmentServer(int serverId, Guid environmentId)
		{
			var serverEnvironment =
				DataContext.ServerEnvironments.FirstOrDefault(el => el.ServerId == serverId && el.EnvironmentId == environmentId);

			if (serverEnvironment == null) return;

			DataContext.ServerEnvironments.Remove(serverEnvironment);
			DataContext.SaveChanges();
		}

		/// <summary>
		/// Matches the name case-insensitively by lower-casing both sides. Unlike GetEnvironment,
		/// the result carries no Stage.
		/// </summary>
		public DomainModel.Environment GetEnvironmentByName(string environmentName)
		{
			var environment = DataContext.Environments.FirstOrDefault(el => el.Name.ToLower().Equals(environmentName.ToLower()));

			if (environment == null)
				return null;

			return new DomainModel.Environment
			{
				Id = environment.Id,
				Name = environment.Name,
				IsSSSEnabled = environment.IsSSSEnabled,
				AdminDatabase = environment.EnvironmentInstances.Where(ei => ei.IsPrimary)
									.Select(ei => new SELDANOR.Data.ConnectionData
									{
										Database = environment.Database, 
										Instance = ei.SQLInstance.Name, 
										Username = ei.SQLInstance.Username, 
										Password = ei.SQLInstance.Password
									}).FirstOrDefault(),
				LogDatabase = environment.EnvironmentInstances.Where(ei => environment.EnvironmentInstances.Count == 1 || !ei.IsPrimary)
									.Select(ei => new SELDANOR.Data.ConnectionData
									{
										Database = environment.LogDatabase, 
										Instance = ei.SQLInstance.Name, 
										Username = ei.SQLInstance.Username, 
										Password = ei.SQLInstance.Password
									}).FirstOrDefault()
			};
		}

		#endregion

	}
}
