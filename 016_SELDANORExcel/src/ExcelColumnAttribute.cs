using System;

namespace SELDANOR.Excel
{
    /// <summary>
    ///     This attribute does nothing for the moment, need to be used only to distinguish properties to export in excel
    /// </summary>
    public class ExcelColumnAttribute : Attribute
    {
        /// <summary>
        ///     Position of the attribute that need to be exported
        /// </summary>
        public int ColumnIndex { get; }

        /// <summary>
        ///     Column constructor
        /// </summary>
        public ExcelColumnAttribute(int columnIndex)
        {
            ColumnIndex = columnIndex;
        }
    }
}
