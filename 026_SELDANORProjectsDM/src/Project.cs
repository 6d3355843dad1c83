/*
 * Plain data holder pairing a project Guid with a code string.
 */
namespace SELDANOR.Projects.DM
{
    public class Project
    {
        public System.Guid Id { get; set; }
        public string Code { get; set; }
    }
}
