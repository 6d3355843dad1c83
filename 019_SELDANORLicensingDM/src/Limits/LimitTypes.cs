/*
 * Limit kinds, as written in the Type attribute of a licence file's Limit element.
 */
namespace SELDANOR.Licensing.DM.Limits
{
    public enum LimitTypes
    {
        Count = 1,
        Boolean = 2
    }
}
