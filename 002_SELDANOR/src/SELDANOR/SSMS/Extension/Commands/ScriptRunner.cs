/*
 * Opens a new SQL query window, fills it with script text and runs it by sending F5.
 */
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.Shell;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace SELDANOR.SSMS.Extension.Commands
{
    public class ScriptRunner
    {
        public ScriptRunner()
        {

        }

        /// <summary>
        /// The new blank script becomes the active document, and its text buffer is read from
        /// there.
        /// </summary>
        public void CreateNewScriptWindow(string content, string selectedDatabase = null)
        {
            ServiceCache.ScriptFactory.CreateNewBlankScript(ScriptType.Sql);

            var doc = (EnvDTE.TextDocument)ServiceCache.ExtensibilityModel.Application.ActiveDocument.Object(null);

            // For example, database Sales with the text "select 1" becomes "use [Sales]", "go", a
            // blank line, then "select 1". Text that already starts with a "use" statement, in any
            // case, is left unchanged.
            if (!string.IsNullOrWhiteSpace(selectedDatabase) && !content.StartsWith("use ", StringComparison.OrdinalIgnoreCase))
            {
                content = $"use [{selectedDatabase.Replace("]", "]]")}]\ngo\n\n{content}";
            }

            doc.EndPoint.CreateEditPoint().Insert(content);

            // An empty script is opened but not run. A script with a database selected is never
            // empty here, because of the use prefix.
            if (!string.IsNullOrWhiteSpace(content))
            {
                RunScript();
            }
        }

        public void RunScript()
        {
            // SendKeys sends F5 to whichever window has focus.
            System.Windows.Forms.SendKeys.Send("{F5}");
        }
    }
}
