/*
 * Looks up and upserts SQL instance records keyed by the pair of instance name and username taken
 * from ConnectionData, and registers agents. Each write method saves at once through the
 * DataContext of BasicRepository.
 */
using System.Linq;
using SELDANOR.Data;

namespace SELDANOR.Deploy.Web.DAL
{
    public class SQLInstancesRepository : BasicRepository
    {
        public SQLInstancesRepository(string connectionString)
            : base(connectionString)
        { }

        public SQLInstance GetSQLInstance(int id)
        {
            // Returns null when no row has this id.
            return DataContext.SQLInstances.FirstOrDefault(el => el.Id == id);
        }

        public SQLInstance GetSQLInstance(ConnectionData connectionData)
        {
            // Matches name and username together, so one instance reached with two logins gives
            // two separate records.
            return DataContext.SQLInstances.FirstOrDefault(el => el.Name == connectionData.Instance && el.Username == connectionData.Username);
        }

        /// <summary>
        /// Inserts a record when none matches the name and username pair, and otherwise overwrites
        /// it; either way AuthenticationType is set to SQL. The Id is read after SaveChanges, when
        /// a new row's key is known.
        /// </summary>
        public int AddOrUpdateInstance(ConnectionData connectionData)
        {
            var instance = DataContext.SQLInstances.FirstOrDefault(el => el.Name == connectionData.Instance && el.Username == connectionData.Username);
            if (instance == null)
            {
                instance = new SQLInstance()
                {
                    Name = connectionData.Instance,
                    Username = connectionData.Username,
                    Password = connectionData.Password,
                    AuthenticationType = (int)Platform.Entities.AuthenticationType.SQL
                };
                DataContext.SQLInstances.Add(instance);
            }
            else
            {
                // Name and Username are written back with the same values just matched, so only
                // Password and AuthenticationType can change.
                instance.Name = connectionData.Instance;
                instance.Username = connectionData.Username;
                instance.Password = connectionData.Password;
                instance.AuthenticationType = (int)Platform.Entities.AuthenticationType.SQL;
            }
            DataContext.SaveChanges();
            return instance.Id;
        }

        /// <summary>
        /// Adds a Server and an Agent carrying the same name and IP in a single SaveChanges.
        /// Calling it twice with the same values adds two of each.
        /// </summary>
        public void RegisterAgent(string name, string ip)
        {
            Server server = new Server { Name = name, IP = ip };
            Agent agent = new Agent { Id = System.Guid.NewGuid(), Name = name, IP = ip, DateCreated = System.DateTime.Now, IsActive = true };
            DataContext.Servers.Add(server);
            DataContext.Agents.Add(agent);
            DataContext.SaveChanges();
        }
    }
}
