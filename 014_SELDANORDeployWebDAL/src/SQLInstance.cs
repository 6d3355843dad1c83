/*
 * Entity for a SQL Server instance login: name, credentials and an integer AuthenticationType,
 * plus the environment links that use it. The constructor starts that collection empty.
 */
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DAL
{
    public class SQLInstance
    {
        public SQLInstance()
        {
            this.EnvironmentInstances = new HashSet<EnvironmentInstance>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int AuthenticationType { get; set; }
    
        public virtual ICollection<EnvironmentInstance> EnvironmentInstances { get; set; }
    }
}
