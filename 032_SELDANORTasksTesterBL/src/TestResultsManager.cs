/*
 * Saves test result content through the inherited repository and returns the Guid the repository
 * gives back.
 */
namespace SELDANOR.Tasks.Tester.BL
{
    using System;

    public class TestResultsManager : BaseManager
    {
        public Guid SaveTestResults(string content)
        {
            return this.TestResultsRepository.SaveTestResult(content);
        }
    }
}
