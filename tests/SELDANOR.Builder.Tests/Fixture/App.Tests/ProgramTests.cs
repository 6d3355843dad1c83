/*
 * A single passing MSTest; the builder test looks for its Passed line in the logs.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

[TestClass]
public class ProgramTests
{
    [TestMethod]
    public void AddsTwoNumbers()
    {
        Assert.AreEqual(3, Program.Add(1, 2));
    }
}
