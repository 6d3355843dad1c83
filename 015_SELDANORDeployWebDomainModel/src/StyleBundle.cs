/*
 * A Bundle used for styles that only passes the name to the base.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class StyleBundle : Bundle {
        public StyleBundle(string name) : base(name) {
        }
    }
}
