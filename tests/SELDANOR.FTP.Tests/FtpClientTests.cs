/*
 * Integration tests for the FTP and SFTP clients against local servers. Each test gets a client
 * from ClientFactory or a constructor, works in a directory named by a fresh GUID, and checks
 * transfers by reading the files back. Beyond upload, listing, existence, download and deletion,
 * the cases cover wildcard and exact-name downloads, certificate checking scoped to one host,
 * failed logins, absolute working directories and key-based SFTP login.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using SELDANOR.FTP;
using Xunit;

// Needs the servers of tests/servers/start-ftp.sh: FTP on 127.0.0.1:2121 and SFTP on
// 127.0.0.1:2222 (seldanorftp/seldanor; SFTP also the key /tmp/seldanor-ftpad/id_ed25519, chrooted, writable /files).
public class FtpClientTests
{
    const string Ftp = "ftp://127.0.0.1:2121";
    const string Sftp = "sftp://127.0.0.1:2222";

    /// <summary>
    /// Each call makes its own GUID folder, so names can repeat without clashing. The folder of a
    /// dummy file also serves as a download target.
    /// </summary>
    static string LocalFile(string name, string text)
    {
        var dir = Path.Combine(Path.GetTempPath(), "seldanor-ftp-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void FtpUploadsListsDownloadsAndDeletes()
    {
        // as 029 fills it: parameterless constructor and setters
        var client = ClientFactory.GetClient(new FtpConnectionInfo { Host = Ftp, Username = "seldanorftp", Password = "seldanor" });
        var dir = "rt/" + Guid.NewGuid().ToString("N");
        client.CreateDirectory(dir);
        // Only the second upload reports progress, and the last value seen must be 100.
        double lastProgress = 0;
        client.UploadFile(LocalFile("report-1.txt", "one"), dir);
        client.UploadFile(LocalFile("report-2.txt", "two"), dir, p => lastProgress = p);
        client.UploadFile(LocalFile("keep.txt", "keep"), dir);
        Assert.Equal(100d, lastProgress);

        Assert.Equal(new[] { "keep.txt", "report-1.txt", "report-2.txt" }, client.Listfiles(dir).Select(f => f.Name).OrderBy(n => n));
        Assert.True(client.DoesFileExist("report-1.txt", dir));
        Assert.False(client.DoesFileExist("missing.txt", dir));

        // a wildcard picks the alphabetically last match
        var downloaded = client.DownloadFile(dir + "/report-*.txt", Path.GetDirectoryName(LocalFile("x", "")));
        Assert.Equal("two", File.ReadAllText(downloaded));

        // Deletes the txt files except those in the exclusion list.
        client.DeleteFiles(dir, "txt", new[] { "keep.txt" }.ToList());
        Assert.Equal(new[] { "keep.txt" }, client.Listfiles(dir).Select(f => f.Name));
    }

    [Fact]
    public void FtpExactNameDownloadsThatFileNotALongerOne()
    {
        var client = new FTPClient(Ftp, "seldanorftp", "seldanor");
        var dir = "rt/" + Guid.NewGuid().ToString("N");
        client.CreateDirectory(dir);
        client.UploadFile(LocalFile("data.csv", "exact"), dir);
        client.UploadFile(LocalFile("data.csv.old", "other"), dir);

        // data.csv.old begins with the requested name, so reading "exact" shows the name was
        // matched whole, not as a prefix.
        var downloaded = client.DownloadFile(dir + "/data.csv", Path.GetDirectoryName(LocalFile("x", "")));
        Assert.Equal("exact", File.ReadAllText(downloaded));
    }

    [Fact]
    public void FtpWithoutCertificateCheckLeavesOtherConnectionsValidated()
    {
        // The constructor is expected to set a process-wide ServicePointManager callback that
        // ignores certificate errors for this host only; finally clears it for later tests.
        new FTPClient(new FtpConnectionInfo(Ftp, "seldanorftp", "seldanor", enableSSL: true) { ValidateCertificate = false });
        try
        {
            var check = ServicePointManager.ServerCertificateValidationCallback;
            // The callback is probed with a request to the same host, a bare host string and a
            // request elsewhere; only the last must reject the chain error.
            Assert.True(check(WebRequest.Create(Ftp + "/any.txt"), null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.True(check("127.0.0.1", null, null, SslPolicyErrors.RemoteCertificateChainErrors)); // Mono passes the host name
            Assert.False(check(WebRequest.Create("https://other.example/"), null, null, SslPolicyErrors.RemoteCertificateChainErrors));
        }
        finally
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
        }
    }

    [Fact]
    public void FtpExistsCheckFailsOnBadLoginInsteadOfAnsweringTrue()
    {
        var client = new FTPClient(Ftp, "seldanorftp", "wrong");
        // A wrong password must surface as a WebException rather than as an answer.
        Assert.Throws<WebException>(() => client.DoesFileExist("any.txt"));
    }

    [Fact]
    public void FtpAbsoluteWorkingDirectoryKeepsTheHost()
    {
        new FTPClient(Ftp, "seldanorftp", "seldanor").CreateDirectory("wd");
        // The working directory starts with a slash. Calls without a folder must use it and still
        // reach the configured host.
        var client = new FTPClient(new FtpConnectionInfo(Ftp, "seldanorftp", "seldanor", "/wd"));
        client.UploadFile(LocalFile("in-wd.txt", "x"));
        Assert.True(client.DoesFileExist("in-wd.txt"));
    }

    [Fact]
    public void SftpUploadsListsDownloadsAndDeletes()
    {
        var client = ClientFactory.GetClient(new FtpConnectionInfo(Sftp, "seldanorftp", "seldanor"));
        Assert.True(client.IsSFTP);
        var dir = "files/" + Guid.NewGuid().ToString("N");
        client.CreateDirectory(dir);
        client.UploadFile(LocalFile("a.txt", "alpha"), dir);
        client.UploadFile(LocalFile("b.log", "beta"), dir);

        Assert.Equal(new[] { "a.txt", "b.log" }, client.Listfiles(dir, f => f.IsFile).Select(f => f.Name).OrderBy(n => n));
        Assert.True(client.DoesFileExist("a.txt", dir));
        Assert.False(client.DoesFileExist("missing.txt", dir));
        var downloaded = client.DownloadFile(dir + "/a.txt", Path.GetDirectoryName(LocalFile("x", "")));
        Assert.Equal("alpha", File.ReadAllText(downloaded));

        // Without an exclusion list, every txt file goes and the log file stays.
        client.DeleteFiles(dir, "txt");
        Assert.Equal(new[] { "b.log" }, client.Listfiles(dir, f => f.IsFile).Select(f => f.Name));
        client.DeleteFile(dir + "/b.log", true);
        Assert.False(client.DoesFileExist("b.log", dir, true));
    }

    [Fact]
    public void SftpWithPrivateKeyAndUpperCaseScheme()
    {
        // No password is given, so the key file authenticates. The upper-case scheme must still
        // lead to SFTP for these calls to succeed.
        var client = ClientFactory.GetClient(new FtpConnectionInfo("SFTP://127.0.0.1:2222", "seldanorftp", privateKeyPath: "/tmp/seldanor-ftpad/id_ed25519"));
        var dir = "files/" + Guid.NewGuid().ToString("N");
        client.CreateDirectory(dir);
        client.UploadFile(LocalFile("k.txt", "key"), dir);
        Assert.True(client.DoesFileExist("k.txt", dir, true));
    }
}
