/*
 * Tests the FTP transfers of the task engine against local servers: the UploadToFTP operation and
 * FtpDownloader over SFTP, and FtpUploader over FTP with FtpSecure.None. The transfer tests read
 * results straight from the servers' root folders on local disk and delete what they created.
 * Dispose removes the local folder, if the test made one. ImportColumnValidatorTests checks that
 * decimal values fit a column's precision and scale.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using SELDANOR.Data;
using SELDANOR.Tasks.Ftp;
using Xunit;

namespace SELDANOR.Tasks.Tests
{
    /// <summary>
    /// UploadToFTP over SFTP to the test sshd of tests/servers/start-ftp.sh (127.0.0.1:2222, root /srv/seldanor-sftp).
    /// </summary>
    public class UploadToFtpOperationTests : IDisposable
    {
        /// <summary>
        /// Only some tests create this folder, hence the Exists check in Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "seldanor-upload-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UploadsFilesMatchingThePatternOverSftp()
        {
            // A GUID in the name keeps uploads from separate runs apart in the shared remote
            // folder; other.txt lacks the report- prefix and must stay behind.
            var name = "report-" + Guid.NewGuid().ToString("N") + ".csv";
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), "a,b");
            File.WriteAllText(Path.Combine(folder, "other.txt"), "skip");

            var runner = new TaskRunner();
            // The test expects report-<guid>.csv to match FilePatternName report- and other.txt
            // not to; RelativePath files places the upload under files in the server root.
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

        [Fact]
        public void SftpDownloadSkipsSubfoldersOfTheRemoteFolder()
        {
            var dir = "files/" + Guid.NewGuid().ToString("N");
            // The remote folder holds a.csv next to an archive subfolder, and the test expects
            // a.csv to be the only file that comes down.
            Directory.CreateDirectory(Path.Combine("/srv/seldanor-sftp", dir, "archive"));
            File.WriteAllText(Path.Combine("/srv/seldanor-sftp", dir, "a.csv"), "a,b");

            // DownloadFiles returns the local folder it downloaded into; the test deletes it, and
            // then the remote folder.
            var folder = FtpDownloader.DownloadFiles(new FtpConnection(FtpType.Sftp, dir, false, "127.0.0.1:2222", "seldanorftp", "seldanor"));

            Assert.NotNull(folder);
            Assert.Equal(new[] { "a.csv" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            Directory.Delete(folder, true);
            Directory.Delete(Path.Combine("/srv/seldanor-sftp", dir), true);
        }

        [Fact]
        public void FtpsUploadPutsTheFileInsideTheRelativeFolder()
        {
            var dir = "up" + Guid.NewGuid().ToString("N");
            // The remote folder is created first through FTPClient, so the upload targets a
            // relative folder that already exists.
            new SELDANOR.FTP.FTPClient("ftp://127.0.0.1:2121", "seldanorftp", "seldanor").CreateDirectory(dir);
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "report.csv");
            File.WriteAllText(file, "a,b");

            // FtpSecure.None turns TLS off for the session with the local FTP server on port 2121;
            // the file is then read back through that server's root under /tmp.
            FtpUploader.UploadToFtp(new FtpConnection(FtpType.Ftps, dir, true, "ftp://127.0.0.1:2121", "seldanorftp", "seldanor") { FtpSecure = WinSCP.FtpSecure.None }, file);

            Assert.Equal("a,b", File.ReadAllText(Path.Combine("/tmp/seldanor-ftpad/ftp", dir, "report.csv")));
            Directory.Delete(Path.Combine("/tmp/seldanor-ftpad/ftp", dir), true);
        }
    }

    /// <summary>
    /// Validation of imported values (ColumnValidator) against a decimal column's precision.
    /// </summary>
    public class ImportColumnValidatorTests
    {
        [Fact]
        public void NegativeAndFractionalDecimalsFitTheirPrecision()
        {
            string parsed;
            // The tests treat a null return as valid. Precision 3, Scale 1 leaves two integer
            // digits: -12.5 fits, but -123.5 needs three integer digits plus one decimal and is
            // rejected. Precision 2, Scale 2 leaves no integer digits, yet 0.25 fits because its
            // leading zero is not counted.
            Assert.Null(Import.ColumnValidator.Validate(new Entities.Column { Name = "Amount", Type = DbType.Decimal, Precision = 3, Scale = 1 }, "-12.5", out parsed));
            Assert.Null(Import.ColumnValidator.Validate(new Entities.Column { Name = "Rate", Type = DbType.Decimal, Precision = 2, Scale = 2 }, "0.25", out parsed));
            Assert.NotNull(Import.ColumnValidator.Validate(new Entities.Column { Name = "Amount", Type = DbType.Decimal, Precision = 3, Scale = 1 }, "-123.5", out parsed));
        }
    }
}
