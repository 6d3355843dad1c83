/*
 * Runs a configured build executable, builds an outcome message, saves it and records it on the
 * operation's Assert. ReadConfiguration must run before Execute, because it creates the test, sets
 * the application-build flag, generates the sId and picks the connection string that Execute
 * relies on. Execute first fills the [SID] and [LINK] placeholders, or blanks the application
 * template when the database has no build record. SaveTestResult then fills [OUTCOME], and
 * ProcessAssert stores the resulting text. For blocking operations, any failure of the run is
 * rethrown after the result is logged.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Tasks.RunOperation;
using SELDANOR.Tasks.Tester.BL;

namespace SELDANOR.Tasks.Operations
{
    public class BuildOperation : Operation
    {
        /// <summary>
        /// Holds the run type, executable path and accumulated argument string built by
        /// ReadConfiguration; Execute dereferences it without a null check.
        /// </summary>
        private Test test;
        private TestResultsManager testResultsManager;
        /// <summary>
        /// Generated once per ReadConfiguration for application builds; it is passed to the
        /// executable as "-s" and keys the database lookups and the logs link.
        /// </summary>
        private Guid sId;
        private string connectionString;
        private bool isApplicationBuild = false;
        /// <summary>
        /// Set only by Execute's database lookup; it decides whether the application template is
        /// filled or blanked.
        /// </summary>
        private bool applicationBuildInDB = false;
        private bool useDatabase = true;

        /// <summary>
        /// Three placeholders: Execute fills [SID] and [LINK], and SaveTestResult fills [OUTCOME].
        /// </summary>
        private string applicationResultString =
            "[OUTCOME] built application with sId: [SID].\r\nView build logs at [LINK]";

        private string solutionResultString = "[OUTCOME] built solution.";

        public BuildOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            TestResult testResult = null;

            if (Assert == null)
            {
                Assert = new Assert();
                Assert.StartDate = DateTime.Now;
                Assert.OperationName = Name;
            }


            // Only these two run types launch the executable; otherwise testResult stays null, so
            // saving, assert processing and the blocking throws are all skipped.
            if (test.RunType == RunType.Console || test.RunType == RunType.HireConsole)
            {
                testResult = RunApplication.RunExecutable(test.Path, test.RunType, test.Arguments, null, true);
            }

            if (isApplicationBuild)
            {
                applicationBuildInDB = new BuildResultManager(connectionString).GetBuildBySID(sId);
            }

            if (applicationBuildInDB)
            {
                // With endpoint "E/" and sId g, the link is "E/g".
                var buildLogsLink = $"{Constants.Config.GetBuildLogsEndpoint}{sId.ToString()}";
                applicationResultString = applicationResultString.Replace("[SID]", sId.ToString()).Replace("[LINK]", buildLogsLink);
            }
            else
            {
                // Blanked so that SaveTestResult appends nothing for an application build that has
                // no database record.
                applicationResultString = string.Empty;
            }

            if (useDatabase && isApplicationBuild && testResult != null)
            {
                var errorReceived = new BuildResultManager(connectionString).GetApplicationBuildError(sId);
                // If both texts are empty, Error becomes "\n", which the whitespace checks below
                // still treat as no error.
                testResult.Error = testResult.Error + "\n" + (errorReceived == null ? string.Empty : errorReceived);
            }

            if (testResult != null)
            {
                // Must run before ProcessAssert, because its returned text becomes the Assert
                // content.
                string testResultString = SaveTestResult(testResult);
                ProcessAssert(testResult, testResultString);
            }



            SendMessage("Operation ended.", LogType.Info);

            // Throw the errors only if the operation is blocking.
            if (IsBlocking && testResult != null)
            {
                // Precedence is error text first, then the captured exception, then a nonzero exit
                // code.
                if (!string.IsNullOrWhiteSpace(testResult.Error))
                {
                    throw new Exception(testResult.Error);
                }
                else if (testResult.Exception != null)
                {
                    throw testResult.Exception;
                }
                else if (testResult.ExitCode != 0)
                {
                    throw new Exception("Program returned exitcode: " + testResult.ExitCode);
                }
            }

            // The report content is the accumulated ActualResult, and IsError mirrors a FAILED
            // status.
            Result = new BaseOperationResult(this) { Report = new BaseOperationReport { Content = Assert.ActualResult, IsError = Assert.Status == Status.FAILED } };
            return Result;
        }


        public override void ReadConfiguration()
        {
            if (test == null)
            {
                test = new Test();
            }

            // A leading "//" makes the XPath search the whole owning document, not only below
            // Configuration.
            var n = Configuration.SelectSingleNode("//TestType");
            if (n == null || string.IsNullOrWhiteSpace(n.InnerText))
            {
                throw new ArgumentNullException("//TestType");
            }

            test.RunType = EnumUtil.ParseEnum(n.InnerText, RunType.None);
            // The None fallback of ParseEnum is treated as an unrecognized type.
            if (test.RunType == RunType.None)
            {
                throw new HandledException("Unrecognized test type.");
            }

            test.Path = ConfigurationManager.AppSettings["VersionCreatorPath"];

            var p = Configuration.SelectNodes("//Parameter");

            if (p != null)
            {
                foreach (XmlNode p1 in p)
                {
                    if (p1.Attributes.GetNamedItem("Name").Value == "ApplicationStageId")
                    {
                        isApplicationBuild = true;
                    }
                    // Each Parameter appends "option text ", so option "-a" with text "x" adds "-a
                    // x ".
                    test.Arguments +=
                        p1.Attributes.GetNamedItem("option").Value + " " + p1.InnerText + " ";
                }
            }

            // UseDatabase is required; Convert.ToBoolean throws unless the text parses as a
            // boolean such as "true" or "False".
            useDatabase = Convert.ToBoolean(Configuration.SelectSingleNode("//UseDatabase").InnerText);

            if (isApplicationBuild)
            {
                sId = Guid.NewGuid();
                // Follows the parameters' trailing space, giving for example "-a x -s <guid>".
                test.Arguments += "-s " + sId.ToString();

                XmlNode connectionStringNode = Configuration.SelectSingleNode("//ConnectionString");

                if (connectionStringNode != null)
                {
                    // A ConnectionString node in the configuration takes precedence over the app
                    // setting.
                    connectionString = connectionStringNode.Attributes.GetNamedItem("connectionString").Value;
                }
                else
                {
                    connectionString = ConfigurationManager.AppSettings["DEFAULT:ConnectionString"];
                }
            }

            var responsibleNode = Configuration.SelectSingleNode("//Responsible");
            if (responsibleNode != null)
            {
                // When Responsible exists, FullName and Email must also exist, or InnerText is
                // read from null.
                var fullName = responsibleNode.SelectSingleNode("//FullName").InnerText;
                var email = responsibleNode.SelectSingleNode("//Email").InnerText;

                Responsible = new Responsible(fullName, email);
            }
        }

        /// <summary>
        /// Builds the error text plus a newline, when there is one, followed by the outcome
        /// sentence. The outcome is "Unsuccessfully" for whitespace-free error text and
        /// "Succesfully" otherwise. Application templates are substituted only when a database
        /// record exists. The text is persisted and then returned.
        /// </summary>
        private string SaveTestResult(TestResult testResult)
        {
            StringBuilder builder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(testResult.Error))
            {
                builder.Append(testResult.Error).Append(Environment.NewLine);
                if (isApplicationBuild)
                {
                    if (applicationBuildInDB)
                    {
                        applicationResultString = applicationResultString.Replace("[OUTCOME]", "Unsuccessfully");
                    }
                    builder.Append(applicationResultString);
                }
                else
                {
                    solutionResultString = solutionResultString.Replace("[OUTCOME]", "Unsuccessfully");
                    builder.Append(solutionResultString);
                }
            }
            else
            {
                if (isApplicationBuild)
                {
                    if (applicationBuildInDB)
                    {
                        applicationResultString = applicationResultString.Replace("[OUTCOME]", "Succesfully");
                    }
                    builder.Append(applicationResultString);
                }
                else
                {
                    solutionResultString = solutionResultString.Replace("[OUTCOME]", "Succesfully");
                    builder.Append(solutionResultString);
                }
            }



            testResultsManager = new TestResultsManager();
            testResultsManager.SaveTestResults(builder.ToString());
            return builder.ToString();
        }

        /// <summary>
        /// Status is judged only by Error text, not by the exit code or an exception.
        /// </summary>
        protected void ProcessAssert(TestResult testResult, string testResultString)
        {
            if (Assert == null)
            {
                Assert = new Assert();
                Assert.StartDate = DateTime.Now;
            }

            if (!string.IsNullOrWhiteSpace(testResult.Error))
            {

                Assert.Status = Status.FAILED;
                Assert.ExpectedResult = null;
                Assert.BackgroundColor = System.Drawing.KnownColor.Tomato;
            }
            else
            {
                Assert.Status = Status.SUCCEEDED;
                Assert.ExpectedResult = null;
                Assert.BackgroundColor = System.Drawing.KnownColor.Aquamarine;
            }

            // Appends, so repeated calls accumulate text on the same Assert.
            Assert.ActualResult += testResultString;
            Assert.EndDate = DateTime.Now;
        }
    }
}
