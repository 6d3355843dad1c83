/*
 * Repository over AdminEntities. It opens the context on first use from the stored connection
 * string and reuses that context afterwards. The encode key read from ProfileSettings is cached in
 * a static field, so every repository instance shares the first non-null value found. If no row is
 * found, the value stays null and the query runs again next time.
 */
using SELDANOR.Data;
using System.Linq;

namespace SELDANOR.Deploy.Web.DAL
{
    public class BasicRepository : RepositoryBase<AdminEntities>
    {
        public AdminEntities dataContext;
        public string ConnectionString { get; private set; }

        public AdminEntities DataContext
        {
            get
            {
                if (dataContext != null)
                    return dataContext;

                return dataContext = new AdminEntities(ConnectionString);
            }
        }

        public BasicRepository(string connectionString)
        {
            ConnectionString = connectionString;
        }

        static string cryptokey;
        public string CryptoKey
        {
            get
            {
                var key = cryptokey;
                if (key != null)
                    return key;

                // Reads the Value of the first ProfileSettings row named "password_encode_key".
                // FirstOrDefault gives null when no such row exists.
                return cryptokey = DataContext.ProfileSettings.Where(el => el.Name == "password_encode_key").Select(el => el.Value).FirstOrDefault();
            }
        }

    }
}
