/*
 * Names an initialization server and its IP as strings.
 */
namespace SELDANOR.Platform.Entities.Deployment.Initialization
{
    public class Server
    {
        public string Name { get; set; }
        public string IP { get; set; }
    }
}
