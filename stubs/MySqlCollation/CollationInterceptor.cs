// Stands in for a fix of MySql.Data 6.9.5, the connector under the EF6 provider MySql.Data.Entity that runs the
// database-first models on MariaDB here (SQL Server, the product's database, cannot be had).
// On opening a connection the connector reads `SHOW COLLATION` and converts every Id to an int; MariaDB 10.10 and later
// list collations with a NULL Id, so the read fails and no connection opens. Switched on by
// `commandinterceptors=MySqlCollation.CollationInterceptor,MySqlCollation` in the connection string, this interceptor
// sends `SHOW COLLATION WHERE Id IS NOT NULL` instead and lets every other command through unchanged.
using System.Data;
using MySql.Data.MySqlClient;

namespace MySqlCollation
{
    public class CollationInterceptor : BaseCommandInterceptor
    {
        public override bool ExecuteReader(string sql, CommandBehavior behavior, ref MySqlDataReader returnValue)
        {
            if (sql == null || sql.Trim().ToUpperInvariant() != "SHOW COLLATION")
                return false;
            returnValue = new MySqlCommand("SHOW COLLATION WHERE Id IS NOT NULL", ActiveConnection).ExecuteReader(behavior);
            return true;
        }
    }
}
