/*
 * Instance name and login credentials for a SQL server.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class SQLInstance {
        public string Instance { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
