// Example of the base libraries: zips a folder (007), logs with log4net (020), converts and
// serializes values (006, 028) and, given an SMTP port on 127.0.0.1, mails the result (021).
// Usage: CommonLibraries.exe <folder to zip> [smtp port]
using System;
using System.IO;
using SELDANOR.Common;
using SELDANOR.Common.Time;
using SELDANOR.Compression;
using SELDANOR.Logger;
using SELDANOR.Mailer;
using SELDANOR.Serialization;

/// <summary>
/// Zips a folder, logs facts about it, serializes a small object and, when a port is given, mails
/// the zip. Any exception from these steps is caught below and turned into exit code 1.
/// </summary>
class Program
{
    static int Main(string[] args)
    {
        // Logging is set up first, from log4net.config in the executable's folder, and this call
        // sits outside the try block.
        Log.Configure(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
        try
        {
            var folder = args.Length > 0 ? args[0] : ".";
            // The "N" format gives the GUID as 32 hex digits without hyphens, so each run writes a
            // new zip name in the temp folder.
            var zip = Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid().ToString("N") + ".zip");
            Archiver.CreateArchive(folder, zip);
            Log.Info("Zipped {0} into {1} ({2} bytes)", folder, zip, new FileInfo(zip).Length);

            var quarter = QuarterHelper.GetQuarter(DateTime.Today.Month);
            Log.Info("Quarter {0} ends {1:yyyy-MM-dd}", (int)quarter, QuarterHelper.GetEndOfQuarter(DateTime.Today.Year, quarter));
            // With no second argument, null is passed to ToInt32 along with the fallback 0.
            Log.Info("Serialized: {0}", Serializer.Json.Serialize(new { Zip = zip, Port = DataConverter.ToInt32(args.Length > 1 ? args[1] : null, 0) }));

            if (args.Length > 1)
            {
                new EmailSender(new SmtpConfiguration { From = "example@localhost", To = "ops@localhost", Subject = "Zip ready", Host = "127.0.0.1", Port = args[1].ToInt32(25) })
                    .Send("Created " + zip, false, new System.Collections.Generic.List<string> { zip });
                Log.Info("Mail sent to 127.0.0.1:{0}", args[1]);
            }
            return 0;
        }
        catch (Exception ex)
        {
            // The exception goes through ErrorProcessor, and only the message of the returned
            // response's Exception is printed before exiting with 1.
            var response = new ErrorProcessor().ProcessError<int>(ex);
            Console.Error.WriteLine(response.Exception.Message);
            return 1;
        }
    }
}
