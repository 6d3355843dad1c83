namespace SELDANOR.Security
{
    /// <summary>
    /// Security settings of an administration database, bound to its connection string.
    /// </summary>
    public class SecurityManager
    {
        private readonly string connectionString;

        public SecurityManager(string connectionString)
        {
            this.connectionString = connectionString;
        }
    }
}
