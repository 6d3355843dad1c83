/*
 * Declares an installer type that has only an empty parameterless constructor.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DomainModel;

namespace SELDANOR.Deploy.Web.DAL
{
    public class DatabasePackageInstaller
    {
        public DatabasePackageInstaller()
        { }
    }
}
