/*
 * Installer picked up by the install tooling through RunInstaller(true). The constructor adds a
 * service installer, named from the configuration value "ServiceName", and a process installer
 * that runs the service as LocalSystem.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using SELDANOR.WindowsServices;


namespace SELDANOR.Deploy.Soldavik
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components = null;

        public ProjectInstaller()
        {
            this.InitializeComponent();

            string serviceName = ServicesManager.GetConfigurationValue("ServiceName", typeof(ProjectInstaller));
            this.Installers.Add(SELDANOR.WindowsServices.ServicesManager.GetServiceInstaller(typeof(ProjectInstaller), serviceName));
            this.Installers.Add(SELDANOR.WindowsServices.ServicesManager.GetServiceProcessInstaller(ServiceAccount.LocalSystem));
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent before the base installer's
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
