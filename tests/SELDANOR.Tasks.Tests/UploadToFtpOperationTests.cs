using System;
using System.IO;
using SELDANOR.Data;
using Xunit;

namespace SELDANOR.Tasks.Tests
{
    /// <summary>
    /// UploadToFTP over SFTP to the test sshd of tests/servers/start-ftp.sh (127.0.0.1:2222, root /srv/seldanor-sftp).
    /// </summary>
    public class UploadToFtpOperationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "seldanor-upload-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void UploadsFilesMatchingThePatternOverSftp()
        {
            var name = "report-" + Guid.NewGuid().ToString("N") + ".csv";
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), "a,b");
            File.WriteAllText(Path.Combine(folder, "other.txt"), "skip");

            var runner = new TaskRunner();
            var task = runner.Run(runner.GetTask("<Task><Parameters/><Operations><Operation Name=\"upload\" Type=\"UploadToFTP\">" +
                "<HostType>Sftp</HostType><Host>127.0.0.1:2222</Host><Username>seldanorftp</Username><Password>seldanor</Password>" +
                "<RelativePath>files</RelativePath><FolderPath>" + folder + "</FolderPath><FilePatternName>report-</FilePatternName>" +
                "</Operation></Operations></Task>", new ConnectionData()));

            Assert.Null(task.Operations[0].Result.Exception);
            var uploaded = Path.Combine("/srv/seldanor-sftp/files", name);
            Assert.Equal("a,b", File.ReadAllText(uploaded));
            Assert.False(File.Exists("/srv/seldanor-sftp/files/other.txt"));
            File.Delete(uploaded);
        }
    }
}
