/*
 * Drives TaskRunner end to end from task XML. Run wraps operation fragments and parameters in a
 * Task document, subscribes to the runner's Messager to collect log lines, then calls GetTask and
 * Run and returns the task. The tests then check each operation's Result, Report or Assert. Most
 * operations work inside a per-test temp folder that Dispose deletes. The HTTP tests answer a
 * single request from a background HttpListener thread on a free loopback port. The cases cover
 * ordering with parameter substitution, blocking failures, execute conditions, recurrence, file
 * conversion, deletion by age, HTTP calls, XML import with validation, PowerShell scripts and the
 * shared Shell error flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using NPOI.XSSF.UserModel;
using SELDANOR.Data;
using SELDANOR.Tasks;
using SELDANOR.Tasks.Operations;
using Xunit;

namespace SELDANOR.Tasks.Tests
{
    /// <summary>
    /// Runs task definitions the way 009 TasksEngine does: TaskRunner.GetTask(xml, connection) then Run(task).
    /// </summary>
    public class TaskRunnerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "seldanor-tasks-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// xUnit creates a new test class instance for each test, so this list only ever holds the
        /// log lines of the current test.
        /// </summary>
        private readonly List<string> messages = new List<string>();

        public TaskRunnerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private Task Run(string operations, string parameters = "")
        {
            var xml = "<Task><Parameters>" + parameters + "</Parameters><Operations>" + operations + "</Operations></Task>";
            var runner = new TaskRunner();
            // Subscribing before GetTask means messages raised while the task is parsed are
            // captured too.
            runner.Messager.Message += (source, e) => messages.Add(e.LogMessage);
            var task = runner.GetTask(xml, new ConnectionData());
            return runner.Run(task);
        }

        private string Shell(string name, string command, string extra = "")
        {
            // The command is wrapped in double quotes after -c, so a command may not contain a
            // double quote itself. extra is inserted inside the Operation element, for example
            // IsBlocking or ExecuteCondition.
            return "<Operation Name=\"" + name + "\" Type=\"Shell\"><Executable>/bin/sh</Executable><Arguments>-c \"" + command + "\"</Arguments>" + extra + "</Operation>";
        }

        [Fact]
        public void RunsOperationsInOrderWithParametersAndReportsThem()
        {
            var output = Path.Combine(dir, "out.txt");
            // [Word] in each command is replaced by the Word parameter, so with Word=hello the
            // file gets hello-1 and then hello-2; the line order proves the operations ran in
            // sequence and both appended (>>) to one file.
            var task = Run(
                Shell("first", "echo [Word]-1 >> " + output) + Shell("second", "echo [Word]-2 >> " + output),
                "<Parameter Name=\"Word\">hello</Parameter>");

            Assert.Equal(new[] { "hello-1", "hello-2" }, File.ReadAllLines(output));
            // Contains on a List<string> needs an exact match, so the runner must log exactly
            // "Operation first".
            Assert.Contains("Operation first", messages);
            Assert.Contains("Operation second", messages);
            Assert.All(task.Operations, op => Assert.Null(op.Result.Exception));
        }

        [Fact]
        public void FailingBlockingOperationStopsTheRestAndIsReported()
        {
            var marker = Path.Combine(dir, "after.txt");
            var task = Run(
                Shell("broken", "exit 3", "<IsBlocking>true</IsBlocking>") + Shell("after", "touch " + marker));

            Assert.Contains("returned: 3", task.Operations[0].Result.Exception.Message);
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void ParameterConditionSkipsOperation()
        {
            var skipped = Path.Combine(dir, "skipped.txt");
            var run = Path.Combine(dir, "run.txt");
            var condition = "<ExecuteCondition><Parameter><Name>{0}</Name><Operator>{1}</Operator><Value>{2}</Value></Parameter></ExecuteCondition>";
            // Empty is given an empty value and Full the value x. The test expects the operation
            // guarded by Empty IsNull to be skipped and the one guarded by Full == 'y' to run.
            Run(
                Shell("skipped", "touch " + skipped, string.Format(condition, "Empty", "IsNull", "")) + Shell("run", "touch " + run, string.Format(condition, "Full", "==", "'y'")),
                "<Parameter Name=\"Empty\"></Parameter><Parameter Name=\"Full\">x</Parameter>");

            Assert.False(File.Exists(skipped));
            Assert.True(File.Exists(run));
        }

        [Fact]
        public void RecurrentOperationIsParkedAndDisabledRecurrenceRuns()
        {
            var parked = Path.Combine(dir, "parked.txt");
            var disabled = Path.Combine(dir, "disabled.txt");
            // {0} fills Enabled. The assertions expect an enabled recurrence to park the operation
            // with RecurrenceEngine instead of running it now, and Enabled false to run it at
            // once.
            var recurrence = "<Recurrence Enabled=\"{0}\"><Frequency Type=\"Daily\" Interval=\"1\"/><StartDate Value=\"2026-01-01\" Hour=\"08:00\"/></Recurrence>";
            Run(Shell("parked", "touch " + parked, string.Format(recurrence, "true")) + Shell("disabled", "touch " + disabled, string.Format(recurrence, "false")));

            Assert.False(File.Exists(parked));
            Assert.True(File.Exists(disabled));
            // RecurrenceEngine.Instance is a single shared object, so the test checks for the
            // parked operation by name rather than comparing a whole list.
            Assert.Contains(RecurrenceEngine.Instance.RecurrentOperations, op => op.Name == "parked");
        }

        [Fact]
        public void ConvertFileReadsXmlAndWritesExcel()
        {
            var source = Path.Combine(dir, "d112.xml");
            var target = Path.Combine(dir, "out", "d112.xlsx");
            // Two asigurat nodes under a root with luna_r=5 should give a header row plus two data
            // rows.
            File.WriteAllText(source, "<declaratieUnica luna_r=\"5\"><asigurat cnpAsig=\"1800101123456\"/><asigurat cnpAsig=\"2800101123456\"/></declaratieUnica>");

            // SelectNode turns each asigurat into a row. Luna climbs to the root attribute through
            // ancestor::, so each row gets 5 as a number, and CNP keeps the 13 digits as text. The
            // out folder does not exist yet, so the operation has to create it.
            Run("<Operation Name=\"convert\" Type=\"ConvertFile\"><Source><Files>" + source + "</Files><SelectNode>//asigurat</SelectNode></Source>" +
                "<Destination><FilePath>" + target + "</FilePath><Columns><Column Name=\"Luna\" XPath=\"ancestor::declaratieUnica/@luna_r\" Type=\"Decimal\"/>" +
                "<Column Name=\"CNP\" XPath=\"@cnpAsig\" Type=\"String\"/></Columns></Destination></Operation>");

            using (var stream = File.OpenRead(target))
            {
                var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal("Luna", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal(5, sheet.GetRow(1).GetCell(0).NumericCellValue);
                // Row 0 is the header, row 1 the first asigurat and row 2 the second, whose CNP is
                // in column 1.
                Assert.Equal("2800101123456", sheet.GetRow(2).GetCell(1).StringCellValue);
            }
        }

        [Fact]
        public void DeleteFilesRemovesOnlyOldFiles()
        {
            var old = Path.Combine(dir, "old.txt");
            var nestedOld = Path.Combine(dir, "sub", "old.txt");
            var fresh = Path.Combine(dir, "fresh.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(nestedOld));
            foreach (var file in new[] { old, nestedOld, fresh }) File.WriteAllText(file, "x");
            // Files dated three hours back pass the two-hour limit, while fresh, just written,
            // does not; nestedOld shows that deletion reaches subfolders.
            File.SetLastWriteTime(old, DateTime.Now.AddHours(-3));
            File.SetLastWriteTime(nestedOld, DateTime.Now.AddHours(-3));

            Run("<Operation Name=\"clean\" Type=\"DeleteFiles\"><Targets><Target>" + dir + "</Target></Targets>" +
                "<Settings><Setting Name=\"OlderThanHours\">2</Setting></Settings></Operation>");

            Assert.False(File.Exists(old));
            Assert.False(File.Exists(nestedOld));
            Assert.True(File.Exists(fresh));
        }

        [Fact]
        public void HttpCallGetsWithParametersAndVerifiesTheAssert()
        {
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // AnswerOnce serves one request on a background thread, while the Run call below
                // makes the request on the test thread.
                var server = AnswerOnce(listener, request => "pong " + request.QueryString["name"]);

                // [Who] becomes tasks, so the GET carries name=tasks in its query string; the
                // server answers "pong tasks", which VerifyEquality compares with ExpectedResult.
                var task = Run("<Operation Name=\"call\" Type=\"HttpCall\"><HttpCall Method=\"Get\"><Url>http://127.0.0.1:" + port + "/ping</Url>" +
                    "<Parameters><Parameter Name=\"name\">[Who]</Parameter></Parameters></HttpCall>" +
                    "<Assert><VerifyEquality><ExpectedResult>pong tasks</ExpectedResult></VerifyEquality></Assert></Operation>",
                    "<Parameter Name=\"Who\">tasks</Parameter>");
                // Join with a 5000 ms limit waits for the server thread without hanging the test
                // if no request ever arrives.
                server.Join(5000);

                var operation = task.Operations[0];
                Assert.Equal("pong tasks", operation.Result.Report.Content);
                Assert.Equal(RunOperation.Status.SUCCEEDED, operation.Assert.Status);
            }
        }

        [Fact]
        public void HttpCallToAJsonServiceByPostKeepsTheReply()
        {
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                var server = AnswerOnce(listener, request => "service reply " + request.HttpMethod);

                // The reply echoes the HTTP method, so "service reply POST" shows that
                // Method="Post" is used when IsServiceCall is set; the id parameter is sent but
                // never checked.
                var task = Run("<Operation Name=\"call\" Type=\"HttpCall\"><HttpCall Method=\"Post\"><Url>http://127.0.0.1:" + port + "/orders</Url>" +
                    "<IsServiceCall>true</IsServiceCall><Parameters><Parameter Name=\"id\">42</Parameter></Parameters></HttpCall></Operation>");
                server.Join(5000);

                Assert.Equal("service reply POST", task.Operations[0].Result.Report.Content);
            }
        }

        /// <summary>
        /// GetContext blocks until one request arrives; the reply is written as UTF-8 and closing
        /// the response ends it, so each listener serves exactly one request here.
        /// </summary>
        private static Thread AnswerOnce(HttpListener listener, Func<HttpListenerRequest, string> reply)
        {
            var server = new Thread(() =>
            {
                var context = listener.GetContext();
                var body = System.Text.Encoding.UTF8.GetBytes(reply(context.Request));
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            server.Start();
            return server;
        }

        [Fact]
        public void ImportReadsAndValidatesTheXmlFilesOfAFolderAndHandsThemToTheTarget()
        {
            var source = Path.Combine(dir, "in");
            Directory.CreateDirectory(source);
            // In people1.xml the age "old" is not an int, so validation should report 1 of 2 rows
            // and name row 2's Age column. people2.xml is fully valid (1 of 1), and notes.txt does
            // not match people*.xml.
            File.WriteAllText(Path.Combine(source, "people1.xml"), "<people><person id=\"1\" name=\"Ana\" age=\"30\"/><person id=\"2\" name=\"Ion\" age=\"old\"/></people>");
            File.WriteAllText(Path.Combine(source, "people2.xml"), "<people><person id=\"3\" name=\"Eva\" age=\"41\"/></people>");
            File.WriteAllText(Path.Combine(source, "notes.txt"), "not a source");
            // {0} is the operation name and {1} extra attributes, so one definition runs once with
            // OnlyValidate="true" and once as a real load.
            var import = "<Operation Name=\"{0}\" Type=\"Import\"{1}><Settings><Setting Name=\"DeleteFilesAfterImport\">true</Setting></Settings>" +
                "<Source Type=\"File\"><FolderPath>" + source + "</FolderPath><Files><File FilePatternName=\"people*.xml\">" +
                "<DatabaseCall><ConnectionString>data source=127.0.0.1;initial catalog=crm;user id=crm;password=crm</ConnectionString><Query Type=\"StoredProcedure\">[dbo].[ImportPerson]</Query></DatabaseCall>" +
                "<Columns><Column Name=\"Id\" XPath=\"@id\" Type=\"int\"/><Column Name=\"Name\" XPath=\"@name\" Type=\"string\" Required=\"true\"/><Column Name=\"Age\" XPath=\"@age\" Type=\"int\"/></Columns>" +
                "<Settings><Setting Name=\"XPath\">//person</Setting></Settings></File></Files></Source></Operation>";

            var task = Run(string.Format(import, "check", " OnlyValidate=\"true\"") + string.Format(import, "load", ""));

            var check = task.Operations[0].Result;
            Assert.Null(check.Exception);
            // The report is marked IsError while Result.Exception stays null: failed rows flag the
            // report instead of failing the validation operation.
            Assert.True(check.Report.IsError);
            Assert.Contains("Rows with success: 1 of 2.", check.Report.Content);
            Assert.Contains("Row number: 2 Column: Age", check.Report.Content);
            Assert.Contains("Rows with success: 1 of 1.", check.Report.Content);
            Assert.DoesNotContain("notes.txt", check.Report.Content);
            // "2 files were found." counts only the two files that match the pattern.
            Assert.Contains("2 files were found.", messages);
            // The target is a SQL Server procedure called through OLE DB, which Mono does not implement: the files stay.
            Assert.Equal("OleDb is not implemented.", task.Operations[1].Result.Exception.Message);
            // The report should list the file name with the error on the next line, and the later
            // existence check shows DeleteFilesAfterImport left the file in place after its load
            // failed.
            Assert.Contains("people2.xml" + Environment.NewLine + "OleDb is not implemented.", task.Operations[1].Result.Report.Content);
            Assert.True(File.Exists(Path.Combine(source, "people2.xml")));
        }

        [Fact]
        public void RunPowerShellPassesTheArgumentsAndFailsOnAnErrorLine()
        {
            var script = Path.Combine(dir, "check.ps1");
            // The script always prints a "checking" line and adds an "error: ..." line only when
            // Level is strict, so normal must succeed and strict must fail with that line as the
            // exception message.
            File.WriteAllText(script, "param([string]$Server, [string]$Level)\nWrite-Output \"checking $Server\"\n" +
                "if ($Level -eq 'strict') { Write-Output \"error: $Server is not reachable\" }\n");
            // {0} fills both the operation name and the Level value, giving operations named
            // normal and strict.
            var operation = "<Operation Name=\"{0}\" Type=\"RunPowerShell\"><FilePath>" + script + "</FilePath>" +
                "<Arguments><Argument Name=\"Server\" Value=\"db01\"/><Argument Name=\"Level\" Value=\"{0}\"/></Arguments></Operation>";

            var task = Run(string.Format(operation, "normal") + string.Format(operation, "strict"));

            Assert.Null(task.Operations[0].Result.Exception);
            Assert.Equal("error: db01 is not reachable", task.Operations[1].Result.Exception.Message);
        }

        [Fact]
        public void RunPowerShellOutputWithBracesIsNotAFailure()
        {
            var script = Path.Combine(dir, "json.ps1");
            // The script's only output is a JSON line in braces, and the test requires that this
            // output alone does not fail the operation.
            File.WriteAllText(script, "Write-Output '{\"status\":\"ok\"}'\n");

            var task = Run("<Operation Name=\"json\" Type=\"RunPowerShell\"><FilePath>" + script + "</FilePath></Operation>");

            Assert.Null(task.Operations[0].Result.Exception);
        }

        [Fact]
        public void ShellWithIgnoreStdErrorThatFailsToStartRestoresTheSharedErrorFlag()
        {
            // The executable does not exist, so it cannot start. RaiseExceptionOnOutputError is a
            // static flag that every later Shell run reads. After this failure with IgnoreStdError
            // set, the test expects the flag to be true again.
            var task = Run("<Operation Name=\"missing\" Type=\"Shell\"><Executable>seldanor-no-such-tool</Executable><IgnoreStdError>true</IgnoreStdError></Operation>");

            Assert.NotNull(task.Operations[0].Result.Exception);
            Assert.True(SELDANOR.Common.Shell.RaiseExceptionOnOutputError);
        }

        /// <summary>
        /// Binding port 0 makes the OS assign a free loopback port, which is read and then released
        /// for the caller; EmailOperationTests uses this as well.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
