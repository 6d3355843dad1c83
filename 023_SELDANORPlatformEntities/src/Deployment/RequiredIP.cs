/*
 * Names an IP address and a port, both held as strings, with a label.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    public class RequiredIP
    {
        public string IP { get; set; }
        public string Port { get; set; }
        public string Name { get; set; }

        public RequiredIP() { }

        public RequiredIP(string ip, string port, string name)
        {
            IP = ip;
            Port = port;
            Name = name;
            Name = name;
        }
    }
}
