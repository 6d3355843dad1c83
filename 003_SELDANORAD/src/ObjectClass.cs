/*
 * Selects which object-class filter GetObjectDistinguishedName builds for its search.
 */
namespace SELDANOR.AD
{
    public enum ObjectClass
    {
        User,
        Group,
        Computer
    }
}
