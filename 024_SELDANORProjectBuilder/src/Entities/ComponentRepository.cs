/*
 * Where a component's files are: each relative path is combined with the component's DownloadPath,
 * and a blank test-project path turns unit tests off.
 */
namespace SELDANOR.ProjectBuilder.Entities
{
    public class ComponentRepository
    {
        public RepositoryConnection Connection { get; set; }
        public string RelativePath { get; set; }
        public string SolutionFileRelativePath { get; set; }
        public string ProjectFileRelativePath { get; set; }
        public string TestProjectFileRelativePath { get; set; }
    }
}
