namespace SELDANOR.Projects.DM
{
    /// <summary>Bug as returned by the Projects API (Bugs/GetByCode, Bugs/GetAllBugs).</summary>
    public class BugsModel
    {
    }
}
