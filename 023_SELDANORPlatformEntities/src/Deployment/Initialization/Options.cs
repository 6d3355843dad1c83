/*
 * Holds the default server for each kind: web application, web service, Windows service and
 * database.
 */
namespace SELDANOR.Platform.Entities.Deployment.Initialization
{
    public class Options
    {
        public Server DefaultWebApplicationServer { get; set; }
        public Server DefaultWebServiceServer { get; set; }
        public Server DefaultWindowsServiceServer { get; set; }
        public Server DefaultDatabaseServer { get; set; }
    }
}
