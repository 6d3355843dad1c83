/*
 * Holds one spreadsheet cell's value, position, visibility, style index and source-mapping details
 * as settable properties, with no behaviour of its own.
 */
using System;

namespace SELDANOR.Excel.Entities
{
    public class ExcelCell
    {
        public string Value { get; set; }
        public int Index { get; set; }
        public bool Hidden { get; set; }
        public string CellReference { get; set; }
        public string SourceCellReference { get; set; }
        public string Source { get; set; }
        public string SourceType { get; set; }
        public bool HasValidation { get; set; }
        public int SourceResultSetIndex { get; set; }
        public int SourceCellIndexReference { get; set; }
        public Guid? AttributeId { get; set; }
        /// <summary>
        /// StyleIndex and AttributeId are nullable, so a cell may carry neither.
        /// </summary>
        public int? StyleIndex { get; set; }
        public string DataType { get; set; }
    }
}
