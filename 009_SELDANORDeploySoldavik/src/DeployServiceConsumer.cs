/*
 * Wraps calls to a remote deploy service, with each method creating a new DeployClient and running
 * a single call through UsingServiceClient.Do, with the result captured from the lambda.
 * GetComponentsToUpdate loads the client package if none is passed, requests the packages to
 * install, and copies the reply into a new DeployPackage, writing install log entries around the
 * call.
 */
using SELDANOR.Deploy.Soldavik.DeployServiceReference;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Web;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELDANOR.Deploy.Soldavik
{
	public class DeployServiceConsumer
	{
		public DeployPackage GetComponentsToUpdate(ApplicationInstallRequest request, ClientPackage clientPackage = null)
		{
			if (clientPackage == null)
			{
				clientPackage = AdminConnector.GetClientPackageInfo(request);
			}

			InstallLogger.Instance.AddInstallationLog(request, "Getting package to install from web service...",
				InstallLogTypes.Info, request.ComponentId.ToString());

			// A version id already on the package is kept; the request's id is used only when the
			// package has none.
			if (!clientPackage.ApplicationVersionId.HasValue)
			{
				clientPackage.ApplicationVersionId = request.ApplicationVersionId;
			}

			DeployPackage deployPackageReceived = null;

			UsingServiceClient.Do<DeployClient>(new DeployClient(), client =>
			{
				deployPackageReceived = client.GetPackagesToInstall(clientPackage);
			});

			// A null reply returns null without writing the closing install log entry.
			if (deployPackageReceived == null)
			{
				return null;
			}

			// A null Components list stays null. For database components, CurrentVersion is the
			// highest version compared as System.Version, so "1.10.0" beats "1.9.2", where a
			// string compare would not; a version string with fewer than two parts, such as "3",
			// makes the Version constructor throw.
			var deployPackage = new DeployPackage()
			{
				Components = deployPackageReceived.Components?.Select(el => new Component()
				{
					Id = el.Id,
					Versions = el.Versions,
					Name = el.Name,
					SourceRelativePath = el.SourceRelativePath,
					ConfigurationFiles = el.ConfigurationFiles?.Select(cc => new ConfigurationFile()
					{
						Name = cc.Name,
						RelativePath = cc.RelativePath
					}).ToList(),
					Settings = el.Settings,
					Type = el.Type,
					PlatformApplications = el.PlatformApplications,
					DeployName = el.DeployName,
					DeployRelativePath = el.DeployRelativePath,
					Order = el.Order,
					IsBlocking = el.IsBlocking,
					CurrentVersion = el.Versions != null && el.Type == ComponentTypes.Database
						? el.Versions.OrderByDescending(v => new Version(v.Version)).Select(v => v.Version).FirstOrDefault()
						: null
				}).ToList(),

				FTPConnection = deployPackageReceived.FTPConnection,
				ApplicationVersionId = deployPackageReceived.ApplicationVersionId,
				UseDacPac = deployPackageReceived.UseDacPac,
				Stage = deployPackageReceived.Stage,
				Branch = deployPackageReceived.Branch
			};

			InstallLogger.Instance.AddInstallationLog(request, "Got packages to install.",
				InstallLogTypes.Info, request.ComponentId.ToString());

			return deployPackage;
		}

		public ApplicationVersion GetApplicationVersion(Guid applicationId, Guid stageId, string branch, int? applicationVersionId = null,
			Guid? clientId = null)
		{
			// Stays null unless the call assigns a result.
			ApplicationVersion applicationVersion = null;
			UsingServiceClient.Do<DeployClient>(new DeployClient(), client =>
			{
				applicationVersion = client.GetApplicationVersion(applicationId, stageId,
					branch, applicationVersionId, clientId);
			});

			return applicationVersion;
		}

		public Dictionary<string, string> GetComponentSettings(Guid componentId, Guid? stageId = null)
		{
			// This empty dictionary is replaced by whatever the service returns, so the caller
			// gets the service's value, not a merged one.
			Dictionary<string, string> settings = new Dictionary<string, string>();
			UsingServiceClient.Do<DeployClient>(new DeployClient(), client =>
			{
				settings = client.GetComponentSettings(componentId, stageId);
			});

			return settings;
		}
	}
}
