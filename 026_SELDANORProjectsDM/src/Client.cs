/*
 * Plain data holder pairing a client Guid identifier with a name.
 */
namespace SELDANOR.Projects.DM
{
    public class Client
    {
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    }
}
