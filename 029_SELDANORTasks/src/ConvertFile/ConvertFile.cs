using System.Collections.Generic;

namespace SELDANOR.Tasks.ConvertFile
{
    /// <summary>
    /// Conversion of XML files (or XML attached to PDF files) into one Excel file.
    /// </summary>
    public class ConvertFile
    {
        public List<Entities.Column> Columns { get; set; }

        public List<string> SourceFiles { get; set; }

        /// <summary>
        /// XPath selecting one node per row.
        /// </summary>
        public string SourceNodeSelector { get; set; }

        public string DestinationFile { get; set; }

        public string ColumnsConfiguration { get; set; }

        public Entities.Settings Settings { get; set; }
    }
}
