/*
 * Carries a token back from authentication, with a flag for whether a client configuration file
 * exists.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class AuthenticationResponse {
        public AuthenticationResponse() { }
        /// <summary>
        /// With this overload ExistsClientConfigurationFile stays false, its default.
        /// </summary>
        public AuthenticationResponse(string token) {
            this.Token = token;
        }

        public AuthenticationResponse(string token, bool existsClientConfigurationFile) {
            this.Token = token;
            this.ExistsClientConfigurationFile = existsClientConfigurationFile;
        }

        public string Token { get; set; }
        public bool ExistsClientConfigurationFile { get; set; }
    }
}
