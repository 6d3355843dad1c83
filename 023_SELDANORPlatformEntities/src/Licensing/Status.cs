/*
 * Members take the values 0, 1 and 2 in order, so Active is the default.
 */
namespace SELDANOR.Platform.Entities.Licensing
{
    public enum Status
    {
        Active,
        Inactive,
        Draft
    }
}
