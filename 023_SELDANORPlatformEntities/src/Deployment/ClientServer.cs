/*
 * Describes a server in a client network: name, internal, public and deploy addresses, optional
 * port, SSL and master flags, version strings and hardware.
 */
using SELDANOR.Platform.Entities.Hardware;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class ClientServer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string IP { get; set; }
        public string PublicIP { get; set; }
        /// <summary>
        /// Null when no port is set.
        /// </summary>
        public int? Port { get; set; }
        public bool IsSSL { get; set; }
        public bool IsMaster { get; set; }
        public string DeployIP { get; set; }
        public string CalraliaVersion { get; set; }
        public string WindowsVersion { get; set; }
        public ServerHardware ServerHardware { get; set; }
    }
}
