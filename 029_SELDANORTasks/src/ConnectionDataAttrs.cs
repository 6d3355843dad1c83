/*
 * Extends ConnectionData only to redeclare Instance, Database, Username and Password with
 * ContainerProperty display names taken from Resources. Each redeclared property reads and writes
 * the base property, so both views share one value. The constructors either forward to the base
 * constructors or copy the four values from another ConnectionData.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Data;
using SELDANOR.Tasks.Resources;

namespace SELDANOR.Tasks
{
    public class ConnectionDataAttrs : ConnectionData
    {
        public ConnectionDataAttrs() { }

        /// <summary>
        /// Copies only these four values from the source; a null source throws
        /// NullReferenceException.
        /// </summary>
        public ConnectionDataAttrs(ConnectionData connectionData)
        {
            Database = connectionData.Database;
            Instance = connectionData.Instance;
            Password = connectionData.Password;
            Username = connectionData.Username;
        }

        public ConnectionDataAttrs(string connectionString) : base(connectionString)
        {
        }

        public ConnectionDataAttrs(string instance, string database, string username, string password) : base(instance, database, username, password)
        {
        }

        /// <summary>
        /// Because the property is declared with new, the attribute is seen only through a
        /// ConnectionDataAttrs reference. Code holding a ConnectionData reference uses the base
        /// property, which stores the same value.
        /// </summary>
        [ContainerProperty(DisplayName = "Instance", ResourceType = typeof(Resources.Resources))]
        public new string Instance
        {
            get
            {
                return base.Instance;
            }
            set
            {
                base.Instance = value;
            }
        }

        [ContainerProperty(DisplayName = "Database", ResourceType = typeof(Resources.Resources))]
        public new string Database
        {
            get
            {
                return base.Database;
            }
            set
            {
                base.Database = value;
            }
        }

        [ContainerProperty(DisplayName = "UserName", ResourceType = typeof(Resources.Resources))]
        public new string Username
        {
            get
            {
                return base.Username;
            }
            set
            {
                base.Username = value;
            }
        }

        [ContainerProperty(DisplayName = "Password", ResourceType = typeof(Resources.Resources))]
        public new string Password
        {
            get
            {
                return base.Password;
            }
            set
            {
                base.Password = value;
            }
        }
    }
}
