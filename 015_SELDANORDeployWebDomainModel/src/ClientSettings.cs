/*
 * Per-client switches.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class ClientSettings {
        /// <summary>
        /// Sync defaults to true, while IsOffline and UpdateDatabase default to false.
        /// </summary>
        public ClientSettings() {
            this.Sync = true;
        }
        public bool IsOffline { get; set; }
        public bool Sync { get; set; }
        public bool UpdateDatabase { get; set; }
    }
}
