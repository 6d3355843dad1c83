/*
 * Stores test result content as a new row on the default connection and returns its key.
 */
namespace SELDANOR.Tasks.Tester.DAL
{
    using System;

    public class TestResultsRepository : BasicRepository
    {
        public TestResultsRepository() : base(null) { }

        public Guid SaveTestResult(string content)
        {
            // The key is generated here, not by the database.
            var testResult = new TestResult { Id = Guid.NewGuid(), Content = content };

            this.DataContext.TestResults.Add(testResult);
            this.DataContext.SaveChanges();

            return testResult.Id;
        }
    }
}
