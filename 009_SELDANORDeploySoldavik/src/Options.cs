/*
 * Command-line options bound through the CommandLine library's Option attributes, each with a
 * short and a long name.
 */
using CommandLine;
using CommandLine.Text;

namespace SELDANOR.Deploy.Soldavik
{
    public class Options
    {
        /// <summary>
        /// The value is kept as one raw string; nothing in this class splits it on the semicolons.
        /// </summary>
        [Option('U', "uninstall", Required = false, HelpText = "Uninstall components. Values: webs;weba;wins;db")]
        public string Uninstall { get; set; }

        [Option('C', "createpackage", Required = false, HelpText = "Create installation package from an install request.")]
        public bool CreatePackage { get; set; }

        [Option('I', "input", Required = false, HelpText = "Input filepath")]
        public string InputFilePath { get; set; }
    }
}
