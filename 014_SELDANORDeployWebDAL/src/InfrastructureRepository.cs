/*
 * Manages servers and the agent row tied to each server by IP address. Saving a server creates or
 * updates both rows. Deleting removes the agent with its component and installation records, then
 * the server with its environment links. IsServerInUse enforces unique names and IPs by throwing
 * HandledException, and ChangeAgentLocalhostToIP rewrites an agent registered under "localhost" to
 * a given address.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SELDANOR.Common;
using SELDANOR.Deploy.Web.DomainModel;

namespace SELDANOR.Deploy.Web.DAL
{
	public class InfrastructureRepository : BasicRepository
	{
		public InfrastructureRepository(string connectionString) : base(connectionString)
		{
		}
		#region Calralia

		/// <summary>
		/// Each server, sorted by name, carries the ids and names of the environments it is linked
		/// to, built inside the query.
		/// </summary>
		public List<DomainModel.Server> GetInfrastructure()
		{
			return
				DataContext.Servers.Include(t => t.ServerEnvironments).OrderBy(el => el.Name)
					.Select(
						el =>
							new DomainModel.Server
							{
								Id = el.Id,
								Name = el.Name,
								IP = el.IP,
								Environments = el.ServerEnvironments.Select(item => new DomainModel.Environment
								{
									Id = item.Environment.Id,
									Name = item.Environment.Name
								}).ToList()
							})
					.ToList();
		}

		/// <summary>
		/// A server whose Id matches no row is created. For an existing server, the agent is looked
		/// up by the stored IP before that IP is overwritten, so changing a server's IP updates its
		/// agent rather than adding a second one; a new server looks up by the incoming IP. The
		/// agent is renamed, re-addressed and set active, and the server Id is returned after one
		/// SaveChanges.
		/// </summary>
		public int SaveInfrastructureServer(Server server)
		{
			var existingServer = DataContext.Servers.FirstOrDefault(el => el.Id == server.Id);
			//get agent
			var existingAgent = existingServer != null ? DataContext.Agents.FirstOrDefault(el => el.IP == existingServer.IP) : DataContext.Agents.FirstOrDefault(el => el.IP == server.IP);
			if (existingServer == null)
			{
				existingServer = new Server();
				DataContext.Servers.Add(existingServer);
			}

			existingServer.IP = server.IP;
			existingServer.Name = server.Name;

			//add agent
			if (existingAgent == null)
			{
				existingAgent = new Agent
				{
					Id = Guid.NewGuid(),
					DateCreated = DateTime.Now
				};
				DataContext.Agents.Add(existingAgent);
			}

			existingAgent.IP = server.IP;
			existingAgent.Name = server.Name;
			existingAgent.IsActive = true;


			DataContext.SaveChanges();

			return existingServer.Id;
		}

		/// <summary>
		/// Ignores zero. Logs are queued for removal before the installation components they
		/// reference, and the agent's dependents before the agent. Everything is committed in one
		/// SaveChanges.
		/// </summary>
		public void DeleteInfrastructureServer(int serverId)
		{
			if(serverId == 0) return;

			var server = DataContext.Servers.FirstOrDefault(el => el.Id == serverId);

			var agent = server != null ? DataContext.Agents.FirstOrDefault(el => el.IP == server.IP) : null;

			//delete all components
			if (agent != null)
			{
				var agentComponents = DataContext.AgentComponents.Where(el => el.AgentId == agent.Id);
				DataContext.AgentComponents.RemoveRange(agentComponents);

				var agentInstallationComponents = DataContext.AgentInstallationComponents.Where(el => el.AgentId == agent.Id);
				var logs = DataContext.AgentInstallationComponentsLogs.Where(el => agentInstallationComponents.Select(aic => aic.Id).Contains(el.AgentInstallationComponentId));
				DataContext.AgentInstallationComponentsLogs.RemoveRange(logs);
				DataContext.AgentInstallationComponents.RemoveRange(agentInstallationComponents);

				DataContext.Agents.Remove(agent);
			}

			if (server != null)
			{
				DataContext.ServerEnvironments.RemoveRange(server.ServerEnvironments);
				DataContext.Servers.Remove(server);
			}
			
			DataContext.SaveChanges();

		}

		/// <summary>
		/// Returns normally unless another server (different Id) has the same name, compared
		/// without case, or the same IP.
		/// </summary>
		public void IsServerInUse(Server server)
		{
			if(DataContext.Servers.Any(el => (el.Name.ToLower() == server.Name.ToLower() || el.IP == server.IP) && el.Id != server.Id))
			{
				throw new HandledException("This name or IP is already in use!");
			}
		}

		/// <summary>
		/// Only the first agent whose IP is the literal "localhost" is changed; with none the call
		/// does nothing.
		/// </summary>
		public void ChangeAgentLocalhostToIP(string ip)
		{
			var agent = DataContext.Agents.FirstOrDefault(el => el.IP == "localhost");

			if (agent == null)
				return;

			agent.IP = ip;
			DataContext.SaveChanges();
		}

		#endregion
	}
}
