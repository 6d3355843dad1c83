/*
 * Starts the deploy master either as a console process or as a Windows service. In interactive
 * mode, or under Mono when not launched by mono-service, it parses command-line options and turns
 * on console logging. It then either builds a package and exits, or runs the service in-process
 * and waits in a console loop. Otherwise it hands a DeployMasterWindowsService to the service
 * control manager.
 */
using CommandLine;
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using SELDANOR.Deploy.Soldavik.DL;
using System.Net;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;

namespace SELDANOR.Deploy.Soldavik
{
    class Program
    {

        static void Main(string[] args)
        {
            // Assignment replaces the default protocol set, so outbound HTTPS calls made later in
            // the process negotiate only TLS 1.1 or 1.2.
            System.Net.ServicePointManager.SecurityProtocol =
             SecurityProtocolType.Tls11 |
             SecurityProtocolType.Tls12;

            // Mono reports UserInteractive false always; there only mono-service means a service start.
            if (System.Environment.UserInteractive || (Type.GetType("Mono.Runtime") != null && !System.Environment.GetCommandLineArgs()[0].EndsWith("mono-service.exe")))
            {
                var options = new Options();
                CommandLine.Parser.Default.ParseArguments(args, options);
                SELDANOR.Logger.Log.OutputToConsole = true;
                if (options.CreatePackage)
                {
                    var packageCreator = new PackageCreator();
                    packageCreator.CreatePackage(options.InputFilePath);
                    return;
                }
                var deployMasterWindowsService = new DeployMasterWindowsService();
                deployMasterWindowsService.RunService(options);
                // Without this loop Main would return right after RunService and the console
                // process would end.
                Program.Initialize();
                return;
            }

            // Windows Service
            System.ServiceProcess.ServiceBase.Run(new DeployMasterWindowsService());
        }

        /// <summary>
        /// Reads console lines until "q"; "1" runs Test, and any other text is ignored.
        /// </summary>
        public static void Initialize()
        {
            bool endApp = true;
            while (endApp)
            {
                Console.WriteLine("Press q to exit");
                string text = Console.ReadLine();
                switch (text)
                {
                    case ("1"):
                        {
                            Test();
                            break;
                        }
                    // ReadLine returns null when input ends (for example, closed redirected
                    // stdin); treating it like "q" stops the loop from spinning forever.
                    case null:
                    case ("q"):
                        {
                            endApp = false;
                            break;
                        }

                }
            }
        }

        private static void Test()
        {
            LicensingEngine.Instance.SendEmail();
        }
    }
}
