/*
 * Each test gets its own aiosmtpd SMTP sink, started as a child process on a free loopback port.
 * The sink stores the mail it receives in a Maildir under a per-test temp folder. Each test runs a
 * task whose last operation is an Email pointed at that port. The constructor polls until the port
 * accepts connections, and Dispose kills the sink and removes the folder. RunAndReceive is the
 * path every test shares: it parses and runs the task, requires the last operation to have no
 * exception, then waits for the expected number of message files and returns their text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using SELDANOR.Data;
using Xunit;

namespace SELDANOR.Tasks.Tests
{
    /// <summary>
    /// The Email operation reports an earlier operation to an SMTP sink (Debian python3-aiosmtpd) on 127.0.0.1.
    /// </summary>
    public class EmailOperationTests : IDisposable
    {
        /// <summary>
        /// A new GUID folder for each test instance keeps the Maildir and work folder of separate
        /// runs apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "seldanor-mail-" + Guid.NewGuid().ToString("N"));
        private readonly int port = TaskRunnerTests.FreePort();
        private readonly Process sink;

        public EmailOperationTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "work"));
            // The Mailbox handler writes each received message as its own file in a Maildir at
            // dir/mail; RunAndReceive polls that Maildir's new subfolder.
            sink = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + Path.Combine(dir, "mail")) { UseShellExecute = false });
            // Waits at most 100 × 100 ms = 10 s for the sink to accept a connection; if it never
            // does, the constructor does not throw, and the test fails later at sending or at the
            // message count.
            for (int i = 0; i < 100 && !Listening(); i++) Thread.Sleep(100);
        }

        public void Dispose()
        {
            if (!sink.HasExited) sink.Kill();
            sink.Dispose();
            Directory.Delete(dir, true);
        }

        private bool Listening()
        {
            // A connection that succeeds and is closed right away shows the sink is ready; a
            // SocketException means nothing is listening yet.
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        [Fact]
        public void EmailReportsTheSourceOperation()
        {
            // clean deletes files older than one hour from the empty work folder, and mail lists
            // clean as its only Source, so the message reports that operation.
            var xml = "<Task><Parameters/><Operations>" +
                "<Operation Name=\"clean\" Type=\"DeleteFiles\"><Targets><Target>" + Path.Combine(dir, "work") + "</Target></Targets>" +
                "<Settings><Setting Name=\"OlderThanHours\">1</Setting></Settings></Operation>" +
                "<Operation Name=\"mail\" Type=\"Email\"><Sources><Source>clean</Source></Sources><Settings><SendEmail>true</SendEmail>" +
                "<From>tasks@seldanor.test</From><To>ops@seldanor.test</To><Host>127.0.0.1</Host><Port>" + port + "</Port>" +
                "<Subject>Nightly clean</Subject><Username>tasks</Username><Password>secret</Password></Settings></Operation>" +
                "</Operations></Task>";

            var mail = RunAndReceive(xml);
            Assert.Contains("Subject: Nightly clean", mail);
            Assert.Contains("ops@seldanor.test", mail);
            // The search starts at the first blank line, which begins the body, so the operation
            // name must appear in the report text and not only in a header; without a blank line
            // the whole message is searched.
            Assert.Contains("clean", mail.Substring(mail.IndexOf("\n\n", StringComparison.Ordinal) < 0 ? 0 : mail.IndexOf("\n\n", StringComparison.Ordinal)));
        }

        [Fact]
        public void EmailReportsTestAndBuildOperations()
        {
            var script = Path.Combine(dir, "smoke.sh");
            // The script prints a line starting with "Error:" and exits 0; the assertions still
            // expect smoke to be reported as Failed, with a TestResults link.
            File.WriteAllText(script, "#!/bin/sh\necho Error: boom\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            var xml = "<Task><Parameters/><Operations>" +
                "<Operation Name=\"smoke\" Type=\"Test\"><TestType>Console</TestType><Path>" + script + "</Path></Operation>" +
                "<Operation Name=\"build\" Type=\"Build\"><TestType>Console</TestType><UseDatabase>false</UseDatabase>" +
                "<Parameters><Parameter Name=\"Solution\" option=\"--solution\">App.sln</Parameter></Parameters></Operation>" +
                "<Operation Name=\"mail\" Type=\"Email\"><Sources><Source>smoke</Source><Source>build</Source></Sources><Settings><SendEmail>true</SendEmail>" +
                "<From>tasks@seldanor.test</From><To>ops@seldanor.test</To><Host>127.0.0.1</Host><Port>" + port + "</Port>" +
                "<Subject>Nightly tests</Subject><Username>tasks</Username><Password>secret</Password></Settings></Operation>" +
                "</Operations></Task>";

            var body = RunAndReceive(xml);
            // The link must end in a 36-character lowercase hyphenated GUID, and any whitespace
            // may separate the name, the status and the link.
            Assert.Matches(@"smoke\s+- Failed\s+http://127\.0\.0\.1/TestResults/[0-9a-f-]{36}", body);
            Assert.Contains("build", body);
            Assert.Contains("Succesfully built solution.", body);
        }

        [Fact]
        public void EmailsOnFailureGoToTheirOwnErrorRecipients()
        {
            var script = Path.Combine(dir, "fail.sh");
            // exit 3 makes both Shell operations fail, so each Email operation reports a failed
            // source.
            File.WriteAllText(script, "#!/bin/sh\nexit 3\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            var settings = "<From>tasks@seldanor.test</From><Host>127.0.0.1</Host><Port>" + port + "</Port><Username>tasks</Username><Password>secret</Password>";
            // mailSmoke sets ToSuccess, ToError and WhenErrors, and mailLint sets only WhenErrors.
            // The assertions expect a failed source to be mailed to ToError plus WhenErrors, never
            // to ToSuccess, and each mail to name only its own Source.
            var xml = "<Task><Parameters/><Operations>" +
                "<Operation Name=\"smoke\" Type=\"Shell\"><Executable>" + script + "</Executable></Operation>" +
                "<Operation Name=\"lint\" Type=\"Shell\"><Executable>" + script + "</Executable></Operation>" +
                "<Operation Name=\"mailSmoke\" Type=\"Email\"><Sources><Source>smoke</Source></Sources><Settings><SendEmail>true</SendEmail>" + settings +
                "<ToSuccess>ok@seldanor.test</ToSuccess><ToError>err@seldanor.test</ToError><WhenErrors>lead@seldanor.test</WhenErrors><Subject>Smoke run</Subject></Settings></Operation>" +
                "<Operation Name=\"mailLint\" Type=\"Email\"><Sources><Source>lint</Source></Sources><Settings><SendEmail>true</SendEmail>" + settings +
                "<WhenErrors>oncall@seldanor.test</WhenErrors><Subject>Lint run</Subject></Settings></Operation>" +
                "</Operations></Task>";

            // RunAndReceive joins the message files with NUL, so splitting on '\0' gives one
            // string per message; Single then requires exactly one message per subject.
            var mails = RunAndReceive(xml, 2).Split('\0');
            var smoke = mails.Single(m => m.Contains("Subject: Smoke run"));
            var lint = mails.Single(m => m.Contains("Subject: Lint run"));
            Assert.Contains("To: err@seldanor.test, lead@seldanor.test", smoke);
            Assert.DoesNotContain("ok@seldanor.test", smoke);
            Assert.Contains("Operatia smoke", smoke);
            Assert.DoesNotContain("Operatia lint", smoke);
            Assert.Contains("To: oncall@seldanor.test", lint);
            Assert.Contains("Operatia lint", lint);
            Assert.DoesNotContain("Operatia smoke", lint);
        }

        private string RunAndReceive(string xml, int count = 1)
        {
            var runner = new TaskRunner();
            var task = runner.Run(runner.GetTask(xml, new ConnectionData()));

            // Only the last operation, the Email, has to succeed; the earlier operations may fail,
            // because their failures are what gets reported.
            Assert.Null(task.Operations.Last().Result.Exception);
            var newMail = Path.Combine(dir, "mail", "new");
            string[] mails = new string[0];
            // Polls up to 50 × 100 ms = 5 s. The new folder may not exist until the first message
            // is stored, hence the Exists check. The Equal check after the loop also fails if more
            // messages arrived than expected.
            for (int i = 0; i < 50 && mails.Length < count; i++)
            {
                if (Directory.Exists(newMail)) mails = Directory.GetFiles(newMail);
                if (mails.Length < count) Thread.Sleep(100);
            }
            Assert.Equal(count, mails.Length);
            // Directory.GetFiles gives no fixed order, so callers search the joined text instead
            // of relying on positions.
            return string.Join("\0", mails.Select(File.ReadAllText));
        }
    }
}
