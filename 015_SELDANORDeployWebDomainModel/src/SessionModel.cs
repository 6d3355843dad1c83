/*
 * Session data made of a token and a name.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class SessionModel {
        public string Token { get; set; }
        public string Name { get; set; }
    }
}
