using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.RunOperation
{
    public enum RunType
    {
        None,
        Console,
        HireConsole,
        UnitTest
    }

    /// <summary>
    /// A program or unit test assembly run by the Test and Build operations.
    /// </summary>
    public class Test
    {
        public RunType RunType { get; set; }

        public string Path { get; set; }

        public string Arguments { get; set; }

        public List<string> UnitTests { get; set; }
    }

    public class TestResult
    {
        public string Output { get; set; }

        public string Error { get; set; }

        public Exception Exception { get; set; }

        public int ExitCode { get; set; }
    }
}
