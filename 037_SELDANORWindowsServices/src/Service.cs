/*
 * Base of the suite's Windows services: a ServiceBase whose name comes from the "ServiceName"
 * setting of the service assembly's configuration (the type name when there is none).
 */
using System.ServiceProcess;

namespace SELDANOR.WindowsServices
{
    public class Service : ServiceBase
    {
        public Service()
        {
            ServiceName = ServicesManager.GetConfigurationValue("ServiceName", GetType()) ?? GetType().Name;
        }
    }
}
