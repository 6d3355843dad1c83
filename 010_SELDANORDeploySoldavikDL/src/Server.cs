/*
 * Entity for a server with its IP and Windows version. ServerEnvironments holds its links to
 * environments and starts as an empty set.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public partial class Server
    {
        public Server()
        {
            this.ServerEnvironments = new HashSet<ServerEnvironment>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string IP { get; set; }
        public string WindowsVersion { get; set; }
    
        public virtual ICollection<ServerEnvironment> ServerEnvironments { get; set; }
    }
}
