/*
 * Connection string and stored procedure that export output is sent to.
 */
namespace SELDANOR.Tasks.Export
{
    public class SqlOutput
    {
        public string OutputConnectionString { get; set; }
        public string OutputStoredProcedure { get; set; }
    }
}
