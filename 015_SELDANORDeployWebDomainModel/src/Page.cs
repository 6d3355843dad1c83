/*
 * A Bundle that also names a script bundle and a style bundle.
 */
namespace SELDANOR.Deploy.Web.DomainModel {
    public class Page : Bundle {
        public string ScriptBundle { get; set; }
        public string StyleBundle { get; set; }
 
        /// <summary>
        /// Both bundle names are optional and default to null, and the base constructor sets up an
        /// empty Files list.
        /// </summary>
        public Page(string name, string scriptsBundle = null, string stylesBundle = null) : base(name) {
            ScriptBundle = scriptsBundle;
            StyleBundle = stylesBundle;
        }
    }
}
