/*
 * Connection string and stored procedure name for sending output to SQL.
 */
namespace SELDANOR.Tasks.Entities
{
    public class SqlOutput
    {
        public string OutputConnectionString { get; set; }
        public string OutputStoredProcedure { get; set; }
    }
}
