/*
 * A network with an int id and a name.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class Network {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
