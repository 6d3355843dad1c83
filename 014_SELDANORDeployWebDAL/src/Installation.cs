/*
 * Entity classes for installations, their components, component configuration files and component
 * items, plus a repository that reads agent logs for a component item. Installation and
 * InstallationComponent create empty HashSet child collections in their constructors, so new
 * objects can take children without null checks. The repository resolves an item id to its
 * installation component and returns the logs written by agent runs of that component.
 */
namespace SELDANOR.Deploy.Web.DAL
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using SELDANOR.Common;

	/// <summary>
	/// One installation run with optional start, end, application and version ids, an integer
	/// Status, the user, the stage and branch as plain strings, and child logs, installed
	/// applications, components and schedules.
	/// </summary>
	public class Installation
    {
        public Installation()
        {
            InstallationLogs = new HashSet<InstallationLog>();
            InstalledApplications = new HashSet<InstalledApplication>();
            InstallationComponents = new HashSet<InstallationComponent>();
            ScheduledInstallations = new HashSet<ScheduledInstallation>();
        }
    
        public System.Guid Id { get; set; }

        public Nullable<System.DateTime> StartDate { get; set; }

        public Nullable<System.DateTime> EndDate { get; set; }

        public Nullable<System.Guid> ApplicationId { get; set; }

        public Nullable<int> ApplicationVersionId { get; set; }

        public System.DateTime DateAdded { get; set; }

        public string VersionName { get; set; }

        public int Status { get; set; }

        public string UserName { get; set; }

        public bool IsVerified { get; set; }

        public string Stage { get; set; }

        public string Branch { get; set; }
    
        public virtual ICollection<InstallationLog> InstallationLogs { get; set; }

        public virtual ICollection<InstalledApplication> InstalledApplications { get; set; }

        public virtual ICollection<InstallationComponent> InstallationComponents { get; set; }

        public virtual ICollection<ScheduledInstallation> ScheduledInstallations { get; set; }
    }

	/// <summary>
	/// Ties one component, at the given Version string, to an installation through InstallationId
	/// and ComponentId. It owns the per-agent runs, configuration files, items, platform
	/// applications and settings for that pairing.
	/// </summary>
	public class InstallationComponent
	{
		public InstallationComponent()
		{
			AgentInstallationComponents = new HashSet<AgentInstallationComponent>();
			InstallationComponentConfigurationFiles = new HashSet<InstallationComponentConfigurationFile>();
			InstallationComponentItems = new HashSet<InstallationComponentItem>();
			InstallationComponentPlatformApplications = new HashSet<InstallationComponentPlatformApplication>();
			InstallationComponentSettings = new HashSet<InstallationComponentSetting>();
		}

		public System.Guid Id { get; set; }

		public System.Guid InstallationId { get; set; }

		public System.Guid ComponentId { get; set; }

		public string Version { get; set; }

		public virtual ICollection<AgentInstallationComponent> AgentInstallationComponents { get; set; }

		public virtual Component Component { get; set; }

		public virtual ICollection<InstallationComponentConfigurationFile> InstallationComponentConfigurationFiles
		{
			get; set;
		}

		public virtual ICollection<InstallationComponentItem> InstallationComponentItems { get; set; }

		public virtual ICollection<InstallationComponentPlatformApplication>
			InstallationComponentPlatformApplications { get; set; }

		public virtual Installation Installation { get; set; }

		public virtual ICollection<InstallationComponentSetting> InstallationComponentSettings { get; set; }
	}

	/// <summary>
	/// A configuration file of an installation component, recorded by name and relative path.
	/// </summary>
	public class InstallationComponentConfigurationFile
	{
		public System.Guid Id { get; set; }

		public System.Guid InstallationComponentId { get; set; }

		public string Name { get; set; }

		public string RelativePath { get; set; }

		public virtual InstallationComponent InstallationComponent { get; set; }
	}

	/// <summary>
	/// An item of an installation component with its own integer Status, identifier, date and
	/// version; items share logs through their parent component.
	/// </summary>
	public class InstallationComponentItem
	{
		public System.Guid Id { get; set; }

		public System.Guid InstallationComponentId { get; set; }

		public int Status { get; set; }

		public string Identifier { get; set; }

		public DateTime Date { get; set; }

		public string Version { get; set; }

		public virtual InstallationComponent InstallationComponent { get; set; }
	}
}

namespace SELDANOR.Deploy.Web.DAL
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using SELDANOR.Common;
	using SELDANOR.Deploy.Web.DomainModel;

	public class InstallationComponentItemsRepository : BasicRepository
	{
		public InstallationComponentItemsRepository(string connectionString) : base(connectionString)
		{
		}

		#region Calralia 6

		/// <summary>
		/// Returns null rather than an empty list when the item id is unknown, because
		/// FirstOrDefault over a Guid yields Guid.Empty.
		/// </summary>
		public List<DomainModel.InstallationLog> GetInstallationComponentItemLogs(Guid installationComponentItemId, string tags, int filter)
		{
			var installationComponentId =
				DataContext.InstallationComponentItems.Where(el => el.Id == installationComponentItemId).Select(el => el.InstallationComponentId).FirstOrDefault();

			if (installationComponentId == Guid.Empty)
				return null;

			// Logs come from every agent run of the item's installation component, not just one
			// agent. Tags must equal the argument exactly, and the result is sorted by date. A
			// filter of 0 keeps all types; any other value keeps only that Type. Example: filter 2
			// returns only logs whose Type is 2.
			var query = DataContext.AgentInstallationComponentsLogs.Where(el => el.AgentInstallationComponent.InstallationComponentId == installationComponentId && el.Tags == tags)
					.Select(el => new DomainModel.InstallationLog

						{
							Id = el.Id,
							Date = el.Date,
							Message = el.Message,
							Type = el.Type
						}).Where(el => (filter == 0 || el.Type == filter)).OrderBy(el => el.Date);

			return query.ToList();
		}

		#endregion
	}
}
