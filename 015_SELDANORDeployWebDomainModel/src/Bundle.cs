/*
 * Named bundle of files with optional combined Content; Page, ScriptBundle and StyleBundle derive
 * from it.
 */
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Bundle {
        public string Name { get; set; }
        public List<BundleFile> Files { get; set; }
        public string Content { get; set; }

        /// <summary>
        /// Files starts as an empty list so it can be added to directly, while Content stays null.
        /// </summary>
        public Bundle(string name) {
            this.Name = name;
            this.Files = new List<BundleFile>();
        }
    }
}
