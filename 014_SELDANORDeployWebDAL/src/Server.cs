/*
 * Entity for a machine known by name and IP, with an optional Windows version. The environments it
 * belongs to are reached through ServerEnvironment rows, and that collection starts empty.
 */
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DAL
{
    public class Server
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
