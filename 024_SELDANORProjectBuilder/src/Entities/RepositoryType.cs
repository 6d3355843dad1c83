/*
 * Source-control systems a RepositoryConnection can point at, with None as the default value.
 */
namespace SELDANOR.ProjectBuilder.Entities
{
    public enum RepositoryType
    {
        None,
        Git,
        TFS,
        SVN
    }
}
