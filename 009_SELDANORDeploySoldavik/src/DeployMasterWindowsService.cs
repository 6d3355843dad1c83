/*
 * Hosts six WCF service endpoints and a set of background engines inside a service process.
 * RunService closes any host already held in a field before creating and opening a new one for
 * each service type, then starts the engines in a fixed order. The licensing steps each sit in
 * their own try/catch, so one failing does not stop the next, while any other exception ends the
 * remaining steps and goes to the error processor. OnStart parses the command-line arguments into
 * Options for RunService; OnStop stops the engines first, then closes the hosts and clears their
 * fields.
 */
using CommandLine;
using SELDANOR.Deploy.Soldavik.APM.Service;
using SELDANOR.Deploy.Soldavik.Services;
using SELDANOR.Logger;
using SELDANOR.WindowsServices;
using System;
using System.ServiceModel;


namespace SELDANOR.Deploy.Soldavik
{
	public class DeployMasterWindowsService : Service
	{
		/// <summary>
		/// Receives any exception that escapes the startup sequence in RunService.
		/// </summary>
		private ErrorProcessor errorProcessor = new ErrorProcessor();

		/// <summary>
		/// Each host field stays null until RunService opens it, and is reset to null by OnStop, so
		/// a later RunService only closes hosts that are still open.
		/// </summary>
		private ServiceHost deployMasterServiceHost = null;
		private ServiceHost licensingServiceHost = null;
		private ServiceHost deployMasterRestServiceHost = null;
		private ServiceHost databaseServiceHost = null;
		private ServiceHost apmMasterAgentServiceHost = null;
		private ServiceHost streamServiceHost;

		public DeployMasterWindowsService()
		{
		}

		/// <summary>
		/// Calling this again replaces every host: each existing host is closed before a new one
		/// for the same type is opened in its place.
		/// </summary>
		public void RunService(Options options = null)
		{
			try
			{
				Log.Info("Creating service host...");

				if (deployMasterServiceHost != null)
				{
					deployMasterServiceHost.Close();
				}
				deployMasterServiceHost = new ServiceHost(typeof(DeployMasterService));
				deployMasterServiceHost.Open();

				if (licensingServiceHost != null)
				{
					licensingServiceHost.Close();
				}
				licensingServiceHost = new ServiceHost(typeof(LicensingService));
				licensingServiceHost.Open();

				if (deployMasterRestServiceHost != null)
				{
					deployMasterRestServiceHost.Close();
				}
				deployMasterRestServiceHost = new ServiceHost(typeof(DeployMasterRestService));
				deployMasterRestServiceHost.Open();

				if (databaseServiceHost != null)
				{
					databaseServiceHost.Close();
				}
				databaseServiceHost = new ServiceHost(typeof(DatabaseService));
				databaseServiceHost.Open();

				if (streamServiceHost != null)
				{
					streamServiceHost.Close();
				}

				streamServiceHost = new ServiceHost(typeof(StreamService));
				streamServiceHost.Open();

				if (apmMasterAgentServiceHost != null)
				{
					apmMasterAgentServiceHost.Close();

				}

				apmMasterAgentServiceHost = new ServiceHost(typeof(MasterAgentService));
				apmMasterAgentServiceHost.Open();
				// Mono: opening a config-defined host leaves an ambient Serializable transaction on this thread; the engines'
				// DB work below would enlist in it and never commit.
				System.Transactions.Transaction.Current = null;

				Log.Info("Host created, starting engines...");
				// Not wrapped on its own, so an exception here skips licensing and every later
				// engine and is passed to the error processor.
				DeployEngine.Instance.Start(options);

				try
				{
					LicenseManager.Start();
				}
				catch (Exception e)
				{
					Log.Error(e);
				}
				try
				{
					LicenseManager.CreateLicenses();//Create licenses
				}
				catch (Exception e)
				{
					Log.Error(e);
				}
				try
				{
					LicensingEngine.Instance.Start();
				}
				catch (Exception e)
				{
					Log.Error(e);
				}
				try
				{
					LicenseStore.Instance.StartWatching();
				}
				catch (Exception e)
				{
					Log.Error(e);
				}
				// The video engine runs only when video sync is enabled; OnStop checks the same
				// flag.
				if (Configuration.EnableVideoSync)
				{
					VideoEngine.Instance.Start();
				}

				// Starts for any ClientId other than Guid.Empty; because the comparison is lifted
				// to Guid?, it also holds when Configuration.Data is null.
				if (Configuration.Data?.ClientId != default(Guid))
				{
					TasksEngine.Instance.Start();
				}

				GdprEngine.Instance.Start();
				SchedulerEngine.Instance.Start();
			}
			catch (Exception e)
			{
				errorProcessor.ProcessError(e);
			}
		}

		protected override void OnStart(string[] args)
		{
			Options commandLineOptions = new Options();
			// The parse result is not checked; RunService receives the Options instance as the
			// parser left it.
			Parser.Default.ParseArguments(args, commandLineOptions);

			RunService(commandLineOptions);
			// mono-service calls OnStart/OnStop across AppDomains; the log4net context left on this thread cannot travel back.
			System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("log4net.Util.LogicalThreadContextProperties");
		}

		/// <summary>
		/// Engines are stopped before the hosts are closed. DeployEngine.Stop is unguarded, so an
		/// exception there skips every step after it, and TasksEngine is stopped even if it was
		/// never started.
		/// </summary>
		protected override void OnStop()
		{
			Log.Info("Stopping windows service");
			DeployEngine.Instance.Stop();
			try
			{
				LicenseManager.Stop();
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
			try
			{
				LicensingEngine.Instance.Stop();
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
			try
			{
				LicenseStore.Instance.StopWatching();
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
			if (Configuration.EnableVideoSync)
			{
				VideoEngine.Instance.Stop();
			}
			GdprEngine.Instance.Stop();
			TasksEngine.Instance.Stop();
			SchedulerEngine.Instance.Stop();
			if (deployMasterServiceHost != null)
			{
				deployMasterServiceHost.Close();
				deployMasterServiceHost = null;
			}
			if (licensingServiceHost != null)
			{
				licensingServiceHost.Close();
				licensingServiceHost = null;
			}
			if (deployMasterRestServiceHost != null)
			{
				deployMasterRestServiceHost.Close();
				deployMasterRestServiceHost = null;
			}
			if (databaseServiceHost != null)
			{
				databaseServiceHost.Close();
				databaseServiceHost = null;
			}
			if (streamServiceHost != null)
			{
				streamServiceHost.Close();
				streamServiceHost = null;
			}
			if (apmMasterAgentServiceHost != null)
			{
				apmMasterAgentServiceHost.Close();
				apmMasterAgentServiceHost = null;
			}
			System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("log4net.Util.LogicalThreadContextProperties");
		}
	}
}
