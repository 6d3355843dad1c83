// Example of SELDANOR.Licensing (018): loads a licence file as the deploy master's LicenseManager does,
// says whether it is valid on this machine and what a check of each licensed application answers
// (on Linux/Mono no licence validates: WMI gives no hardware id, so every check answers code 123).
// Usage: Licensing.exe <licence file>
using System;
using SELDANOR.Common;
using SELDANOR.Licensing;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("Usage: Licensing.exe <licence file>");
            return 2;
        }
        var manager = new LicenseManager(args[0]);
        var license = manager.License;
        Console.WriteLine("Licence '{0}' of client {1}, product {2}, for hardware '{3}'", license.Name, license.ClientId, license.ProductId, license.HardwareId);
        Console.WriteLine("This machine's hardware id: '{0}'", LicenseManager.generatedHardwareId);
        Console.WriteLine("Valid: {0}", license.IsValid);

        foreach (var domain in license.Domains.Values)
            foreach (var application in domain.Applications.Values)
            {
                try
                {
                    Console.WriteLine("Application {0} in licence: {1}, users allowed: {2}", application.Name,
                        manager.CheckApplicationInLicense(domain.Id, application.Id), manager.GetLimitNumber(domain.Id, application.Id, "noOfUsers"));
                }
                catch (HandledException ex)
                {
                    Console.WriteLine("Check of application {0} refused: {1} (code {2})", application.Name, ex.Message, ex.Code);
                }
            }
        return license.IsValid ? 0 : 1;
    }
}
