/*
 * Test verdict read from a .trx file; any outcome other than "Passed" maps to Failed.
 */
namespace SELDANOR.ProjectBuilder.UnitTests
{

    public enum Outcome
    {
        Passed,
        Failed
    }
}
