/*
 * Runs a configured test, either a console executable or a unit-test run, and turns its outcome
 * into the operation's Assert and report. ReadConfiguration must run first to fill in the test's
 * run type, path and unit-test names. Execute runs the test and stores the combined output through
 * TestResultsManager. ProcessAssert then marks the Assert as failed or succeeded, and the report
 * content and error flag are taken from that Assert.
 */
using System;
using System.Text;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Tasks.RunOperation;
using SELDANOR.Tasks.Tester.BL;

namespace SELDANOR.Tasks.Operations
{
    public class TestOperation : Operation
    {
        protected Test test;
        protected TestResultsManager testResultsManager;

        public TestOperation(XmlNode configuration, Task task) 
            : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(System.Collections.Generic.Dictionary<string, System.IO.Stream> fileStreams = null)
        {
            Tasks.RunOperation.TestResult runResult = null;
            // An Assert is created here only when none exists yet, so StartDate marks the start of
            // this run.
            if (Assert == null)
            {
                Assert = new Tasks.RunOperation.Assert();
                Assert.StartDate = DateTime.Now;
            }

            // Console and HireConsole both go through RunExecutable and UnitTest goes through
            // RunUnitTests. Any other run type leaves runResult null, so nothing is saved and the
            // Assert keeps its current status.
            if (test.RunType == Tasks.RunOperation.RunType.Console || test.RunType == RunType.HireConsole)
            {
                runResult = RunApplication.RunExecutable(test.Path, test.RunType);
            }
            else if (test.RunType == RunType.UnitTest)
            {
                runResult = RunApplication.RunUnitTests(test.Path);
            }

            if (runResult != null)
            {
                var testResultId = SaveTestResult(runResult);
                ProcessAssert(runResult, testResultId);
            }

            SendMessage(string.Format("Operation ended."), LogType.INF);
            // IsError is true only when the Assert was marked FAILED.
            Result = new BaseOperationResult(this) { Report = new BaseOperationReport { Content = Assert.ActualResult, IsError = Assert.Status == Status.FAILED } };
            return Result;
        }

        protected virtual Guid SaveTestResult(TestResult testResult)
        {
            // The output, followed by the error text and exception message when present, each
            // ending with a newline, forms one stored record whose id is returned.
            var fullStringForTestResults = new StringBuilder();
            fullStringForTestResults.Append(testResult.Output).Append(Environment.NewLine);

            if (!string.IsNullOrWhiteSpace(testResult.Error))
            {
                fullStringForTestResults.Append(testResult.Error).Append(Environment.NewLine);
            }

            if (testResult.Exception != null)
            {
                fullStringForTestResults.Append(testResult.Exception.Message).Append(Environment.NewLine);
            }

            // The manager is created on first use and reused afterwards.
            testResultsManager = testResultsManager ?? new TestResultsManager();
            return testResultsManager.SaveTestResults(fullStringForTestResults.ToString());
        }


        public override void ReadConfiguration()
        {
            if (test == null)
            {
                test = new Test();
            }
            //TestType . . . . . . . . . . . .
            XmlNode testTypeNode = Configuration.SelectSingleNode("//TestType");
            if (testTypeNode == null || string.IsNullOrWhiteSpace(testTypeNode.InnerText))
            {
                throw new ArgumentNullException("//TestType");
            }

            // The text is parsed with None as the fallback, and None is rejected as an unknown
            // type.
            test.RunType = EnumUtil.ParseEnum<RunType>(testTypeNode.InnerText, RunType.None);
            if (test.RunType == RunType.None)
            {
                throw new HandledException("Unrecognized test type.");
            }

            //Path . . . . . . . . . . . . .
            XmlNode executeableNode = Configuration.SelectSingleNode("//Path");
            if (executeableNode == null || string.IsNullOrWhiteSpace(executeableNode.InnerText))
            {
                throw new ArgumentNullException("//Path");
            }
            test.Path = executeableNode.InnerText;

            //UnitTests . . . . . . . . . . .
            XmlNodeList nodeList = Configuration.SelectNodes("//UnitTest");
            // //UnitTest matches anywhere in the document, and blank entries are skipped; the list
            // is created even when no nodes match.
            if (nodeList != null)
            {
                test.UnitTests = new System.Collections.Generic.List<string>();

                foreach (XmlNode node in nodeList)
                {
                    if (!string.IsNullOrWhiteSpace(node.InnerText))
                    {
                        test.UnitTests.Add(node.InnerText);
                    }
                }
            }
        }
        /// <summary>
        /// The default testResultId is Guid.Empty, which means there is no stored record to link
        /// to.
        /// </summary>
        protected virtual void ProcessAssert(Tasks.RunOperation.TestResult testResult, Guid testResultId = new Guid())
        {
            if (Assert == null)
            {
                Assert = new Tasks.RunOperation.Assert();
                Assert.StartDate = DateTime.Now;
            }

            // A run fails when it has error text, an exception, or output containing "Error". The
            // check is case-sensitive, so output with only "error" passes.
            if (!string.IsNullOrWhiteSpace(testResult.Error) || testResult.Exception != null 
                || (!string.IsNullOrWhiteSpace(testResult.Output) && testResult.Output.Contains("Error")))
            {
                Assert.Status = Status.FAILED;
                Assert.ExpectedResult = null;
                Assert.BackgroundColor = System.Drawing.KnownColor.Tomato;

                // ActualResult prefers a link built from the result endpoint and the stored id,
                // then the error text, then the exception message, then a fixed message.
                if (testResultId != new Guid())
                {
                    Assert.ActualResult = string.Format("{0}{1}", Constants.Config.GetTestResultByIdEndpoint, testResultId);
                }
                else if (!string.IsNullOrWhiteSpace(testResult.Error))
                {
                    Assert.ActualResult = testResult.Error;
                }
                else if (testResult.Exception != null)
                {
                    Assert.ActualResult = testResult.Exception.Message;
                }
                else
                {
                    Assert.ActualResult = "Finished with error.";
                }
            }
            else
            {
                Assert.Status = Status.SUCCEEDED;
                Assert.ExpectedResult = null;
                Assert.BackgroundColor = System.Drawing.KnownColor.Aquamarine;
                Assert.ActualResult = "Finished with success.";
            }
            // EndDate is set on both the failed and the succeeded path, closing the span that
            // StartDate opened.
            Assert.EndDate = DateTime.Now;
        }
    }


}
