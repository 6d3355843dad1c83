/*
 * Gives derived managers one test results repository per instance, created on first property
 * access and reused on every later access.
 */
using System.Data.SqlClient;
using SELDANOR.Tasks.Tester.DAL;

namespace SELDANOR.Tasks.Tester.BL
{
    public class BaseManager
    {
        private TestResultsRepository testResultsRepository;
        public TestResultsRepository TestResultsRepository
        {
            get
            {
                return testResultsRepository ?? (testResultsRepository = new TestResultsRepository());
            }
        }
    }
}
