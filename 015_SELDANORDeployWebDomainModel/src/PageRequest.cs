/*
 * Request that carries only the name of a page.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class PageRequest {
        public string Name { get; set; }
    }
}
