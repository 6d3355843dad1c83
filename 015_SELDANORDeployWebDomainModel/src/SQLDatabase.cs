/*
 * Carries a SQL database name, given at construction or set later.
 */
namespace SELDANOR.Deploy.Web.DomainModel
{
    public class SQLDatabase
    {
        public string Name { get; set; }

        /// <summary>
        /// Name stays null until set.
        /// </summary>
        public SQLDatabase()
        {

        }

        public SQLDatabase(string name)
        {
            Name = name;

        }
    }
}
