/*
 * Reads and writes deployment component data through the DataContext inherited from
 * BasicRepository. That data covers component rows, per-component name/value settings, links from
 * installed applications to components, and links from agents to components. Register methods look
 * rows up by key, add them only when absent, and call SaveChanges themselves. GetComponentSettings
 * is the shared settings reader, so GetComponentSetting and GetWindowsServicesUrls must handle its
 * null result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SELDANOR.Common;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Initialization;
using Component = SELDANOR.Platform.Entities.Deployment.Initialization.Component;

namespace SELDANOR.Deploy.Soldavik.DL
{
	public class ComponentsRepository : BasicRepository
	{
		public ComponentsRepository(string connectionString) : base(connectionString) { }

		/// <summary>
		/// Returns only active components that have at least one active agent link, which is why
		/// IsActive is set to true rather than read. A component installed for the application but
		/// attached to no active agent is left out.
		/// </summary>
		public List<InstalledComponent> GetInstalledComponents(Guid applicationId)
		{
			return
				DataContext.InstalledApplicationComponents
					.Include(t => t.Component)
					.Where(el => el.InstalledApplication.ApplicationId == applicationId 
						&& el.Component.IsActive
						&& el.Component.AgentComponents.Any(ac => ac.IsActive))
					.Select(
						el =>
						new InstalledComponent
							{
								Id = el.ComponentId, 
								Name = el.Component.Name,
								IsActive = true,
								Type = el.Component.Type,
							})
					.ToList();
		}

		public List<Guid> GetActiveComponentIds()
		{
			return DataContext.Components.Where(el=>el.IsActive).Select(el => el.Id).ToList();
		}

		/// <summary>
		/// Returns null, not an empty dictionary, when the component has no setting with a
		/// non-blank name, so callers test for null first. When a name occurs twice, the value read
		/// later wins. The query has no ordering, so which row that is depends on the database.
		/// </summary>
		public Dictionary<string, string> GetComponentSettings(Guid componentId)
		{
			Dictionary<string,string> dictionary = null;
			foreach(var setting in DataContext.ComponentSettings.Where(el=>el.ComponentId==componentId))
			{
				//Sa evitam erorile in care cheile pot fi null sau pot sa se repete
				if(!String.IsNullOrWhiteSpace(setting.Name))
				{
					if(dictionary == null)
					{
						dictionary = new Dictionary<string, string>();	
					}
					if(dictionary.ContainsKey(setting.Name))
					{
						dictionary[setting.Name]=setting.Value;
					}
					else
					{
						dictionary.Add(setting.Name, setting.Value);
					}
				}
			}
			return dictionary;
		}

		public string GetComponentSetting(Guid componentId, string name)
		{
			var settings = GetComponentSettings(componentId);
			if(settings == null)
			{
				return null;
			}
			// When the name is absent, FirstOrDefault yields the default KeyValuePair, whose Value
			// is null. Both a missing setting and a missing settings list therefore give null. The
			// match is case-sensitive.
			var keyvalue = settings.FirstOrDefault(el => el.Key == name);

			return keyvalue.Value;
		}

		/// <summary>
		/// Upserts each component by Id. A missing row is created; an existing one has its deploy
		/// path, deploy name, name and type overwritten and is set active again. A null or empty
		/// list returns before touching the database, and all changes are saved in one SaveChanges.
		/// </summary>
		public void RegisterComponents(List<Platform.Entities.Deployment.Initialization.Component> components)
		{
			if(components == null || !components.Any())
			{
				return;
			}
			foreach(var component in components)
			{
				var comp = this.DataContext.Components.FirstOrDefault(el => el.Id == component.Id);
				if(comp == null)
				{
					comp = new Component()
					{
						Id = component.Id
					};
					DataContext.Components.Add(comp);
				}
				comp.DeployRelativePath = component.DeployRelativePath;
				comp.DeployName = component.DeployName;
				comp.Name = component.Name;
				comp.IsActive = true;
				comp.Type = (short)component.Type;
			}
			DataContext.SaveChanges();
		}

		/// <summary>
		/// Does nothing when either id is Guid.Empty or the pair is already linked, so repeated
		/// calls add at most one row.
		/// </summary>
		public void RegisterInstalledApplicationComponent(Guid componentId, Guid InstalledApplicationId)
		{
			if(componentId==Guid.Empty || InstalledApplicationId==Guid.Empty)
			{
				return;
			}
			var comp =
				DataContext.InstalledApplicationComponents.Where(
					el => el.ComponentId == componentId && el.InstalledApplicationId == InstalledApplicationId)
					.FirstOrDefault();
			if(comp != null)
			{
				return;
			}
			DataContext.InstalledApplicationComponents.Add(
				new InstalledApplicationComponent()
				{
					Id = Guid.NewGuid(),
					ComponentId = componentId,
					InstalledApplicationId = InstalledApplicationId
				}
				);
			DataContext.SaveChanges();
		}

		public void RegisterComponentToAgent(Guid agentId, Platform.Entities.Deployment.Initialization.Component component)
		{
			if(component==null)
			{
				return;
			}
			var agent = DataContext.Agents.FirstOrDefault(el => el.Id == agentId);
			if(agent==null)
			{
				throw new HandledException("Unable to find agent " + agentId + " to register component " + component.Name);
			}

			if(DataContext.Components.FirstOrDefault(el=>el.Id==component.Id)==null)
			{
				throw new HandledException("Unable to find component " + component.Name);
			}

			// An existing link is left untouched, so a changed deploy path is not written back.
			// Only ApplicationSourceCode components start with version 1.0.0; others start with no
			// version.
			if(!agent.AgentComponents.Any(el=>el.ComponentId==component.Id))
			{
				agent.AgentComponents.Add(new AgentComponent()
				{
					ComponentId = component.Id,
					Id = Guid.NewGuid(),
					DeployRelativePath = component.DeployRelativePath,
					IsActive = true,
					Version = component.Type == ComponentTypes.ApplicationSourceCode ? "1.0.0" : null
				});
				DataContext.SaveChanges();
			}

		}

		public List<Component> GetComponentsOfType(ComponentTypes type)
		{
			return DataContext.Components.Where(c => (ComponentTypes)c.Type == type && c.IsActive).ToList();
		}

		/// <summary>
		/// Maps each active WindowsService component to a URL. Its ProfileSettingsUrl setting names
		/// a profile setting, whose value is read and then passed with profileId to SolveSetting.
		/// Components without settings or without that key are left out.
		/// </summary>
		public Dictionary<Guid, string> GetWindowsServicesUrls(Guid? profileId)
		{
			Dictionary<Guid, string> windowsServiceUrls = new Dictionary<Guid, string>();
			foreach(var service in GetComponentsOfType(ComponentTypes.WindowsService))
			{
				var settings = GetComponentSettings(service.Id);
				if(settings != null)
				{
					var url = settings.ContainsKey("ProfileSettingsUrl") ? settings["ProfileSettingsUrl"] : null;
					if(url != null)
					{
                        var componentId = service.Id;
						var profileSettingRepository = new ProfileSettingsRepository(ConnectionString);
						var urlWithMacro = profileSettingRepository.GetProfileSettingValue(url);
						string realUrl = profileSettingRepository.SolveSetting(urlWithMacro, profileId);
						windowsServiceUrls.Add(componentId, realUrl);
					}
				}					
			}
			return windowsServiceUrls;
		}

		public void NullAgentComponentVersions(List<Guid> componentIdsToIgnore)
		{
			// Targets every component not in componentIdsToIgnore and not of type
			// ApplicationSourceCode. Versions are cleared only where the component or the link is
			// inactive. For example, an inactive component loses the version on all its links,
			// while an active component keeps it on its active links.
			foreach(Guid componentId in DataContext.Components.Where(el => !componentIdsToIgnore.Contains(el.Id) && el.Type!=(short)ComponentTypes.ApplicationSourceCode).Select(el=>el.Id).ToList())
			{
				var component = DataContext.Components.FirstOrDefault(el => el.Id == componentId);
				if(component != null)
				{
					foreach (var agentComponent in DataContext.AgentComponents.Where(el => el.ComponentId == componentId && (component.IsActive == false || el.IsActive == false)))
					{
						agentComponent.Version = null;
					}
				}				
			}
			DataContext.SaveChanges();
		}
	}
}
