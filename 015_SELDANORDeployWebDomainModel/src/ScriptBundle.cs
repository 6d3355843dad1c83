/*
 * A Bundle used for scripts that adds nothing beyond the base constructor.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class ScriptBundle : Bundle {
        public ScriptBundle(string name) : base(name) {
        }
    }
}
