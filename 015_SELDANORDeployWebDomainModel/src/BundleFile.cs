/*
 * Name of one bundle file plus an optional relative path.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class BundleFile {
        public string Name { get; set; }
        public string RelativePath { get; set; }

        /// <summary>
        /// When relativePath is omitted it defaults to null.
        /// </summary>
        public BundleFile(string name, string relativePath = null) {
            this.Name = name;
            this.RelativePath = relativePath;
        }
    }
}
