// Example of SELDANOR.FTP (017): uploads a file, lists the folder, downloads the file back and deletes it,
// through the client ClientFactory picks for the address (FTP, or SFTP for sftp://).
// Usage: FileTransfer.exe <ftp://host:port> <user> <password> [remote folder, default "example"]
using System;
using System.IO;
using SELDANOR.FTP;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("Usage: FileTransfer.exe <ftp://host:port> <user> <password> [remote folder]");
            return 2;
        }
        var folder = args.Length > 3 ? args[3] : "example";
        var client = ClientFactory.GetClient(new FtpConnectionInfo { Host = args[0], Username = args[1], Password = args[2] });

        var local = Path.Combine(Path.GetTempPath(), "seldanor-example-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(local);
        var file = Path.Combine(local, "report.txt");
        File.WriteAllText(file, "Deployed at " + DateTime.Now);

        client.CreateDirectory(folder);
        client.UploadFile(file, folder, p => Console.WriteLine("Upload {0:0}%", p));
        foreach (var f in client.Listfiles(folder))
            Console.WriteLine("Listed: {0}", f.Name);

        var back = client.DownloadFile(folder + "/report.txt", Directory.CreateDirectory(Path.Combine(local, "down")).FullName);
        Console.WriteLine("Downloaded {0}: {1}", back, File.ReadAllText(back));

        client.DeleteFile(folder + "/report.txt", true);
        Console.WriteLine("Deleted; still there: {0}", client.DoesFileExist("report.txt", folder, true));
        return 0;
    }
}
