/*
 * Checks the connection strings ConnectionData builds by parsing them with the standard builders,
 * feeds one back into the string constructor, and confirms that Clone returns a separate copy.
 */
using System.Data.Common;
using System.Data.SqlClient;
using SELDANOR.Data;
using Xunit;

namespace SELDANOR.SharedLibs.Tests
{
    public class DataTests
    {
        [Fact]
        public void Connection_string_built_from_connection_data_reads_back_the_same_fields()
        {
            // The password holds a semicolon and an equals sign, so it only reads back intact if
            // the generated string quotes it.
            var data = new ConnectionData(@"SQL01\INST", "Admin", "sa", "p;w=d");

            var builder = new SqlConnectionStringBuilder(data.GenerateConnectionString());

            Assert.Equal(@"SQL01\INST", builder.DataSource);
            Assert.Equal("Admin", builder.InitialCatalog);
            Assert.Equal("sa", builder.UserID);
            Assert.Equal("p;w=d", builder.Password);
            // The form produced with true is fed back into the constructor, and all four fields
            // must survive the round trip.
            var parsed = new ConnectionData(data.GenerateConnectionString(true));
            Assert.Equal(new[] { data.Instance, data.Database, data.Username, data.Password }, new[] { parsed.Instance, parsed.Database, parsed.Username, parsed.Password });
        }

        [Fact]
        public void Provider_form_names_the_ole_db_provider()
        {
            // 029 DatabaseCallOperation with Provider "SQLOLEDB".
            var builder = new DbConnectionStringBuilder { ConnectionString = new ConnectionData("SQL01", "Tasks", "u", "p").GenerateConnectionString(true, "SQLOLEDB") };

            // DbConnectionStringBuilder keys are case-insensitive, so lower-case names match
            // whatever casing the generator writes.
            Assert.Equal("SQLOLEDB", builder["provider"]);
            Assert.Equal("SQL01", builder["data source"]);
            Assert.Equal("Tasks", builder["initial catalog"]);
        }

        [Fact]
        public void Clone_is_independent_of_the_original()
        {
            // 009 DatabaseManager clones the environment's data and points the copy at master.
            var data = new ConnectionData("SQL01", "Admin", "sa", "x");
            var clone = data.Clone();
            clone.Database = "master";

            Assert.Equal("Admin", data.Database);
        }
    }
}
