/*
 * Stands in for Aspose.Cells.Cells, Range and Cell (paid library, not used here), read through NPOI.
 * MaxDisplayRange spans from A1 (row 0, column 0) to the last used row and column; an empty sheet
 * gives a range of no rows and no columns. Cell.Value is null (blank), a string, an int (whole
 * numbers in int range) or a double, a bool, a DateTime (date-formatted numbers) or the error text;
 * a formula gives its cached result.
 */
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    public class Cells
    {
        private readonly ISheet sheet;

        internal Cells(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public Range MaxDisplayRange
        {
            get
            {
                int rowCount = sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 1;
                int columnCount = 0;
                for (int r = 0; r < rowCount; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row != null && row.LastCellNum > columnCount)
                        columnCount = row.LastCellNum;
                }
                return new Range(0, rowCount, 0, columnCount);
            }
        }

        public Cell this[int row, int column]
        {
            get { return new Cell(sheet.GetRow(row)?.GetCell(column)); }
        }
    }

    public class Range
    {
        public int FirstRow { get; private set; }
        public int RowCount { get; private set; }
        public int FirstColumn { get; private set; }
        public int ColumnCount { get; private set; }

        internal Range(int firstRow, int rowCount, int firstColumn, int columnCount)
        {
            FirstRow = firstRow;
            RowCount = rowCount;
            FirstColumn = firstColumn;
            ColumnCount = columnCount;
        }
    }

    public class Cell
    {
        private readonly ICell cell;

        internal Cell(ICell cell)
        {
            this.cell = cell;
        }

        public object Value
        {
            get
            {
                if (cell == null)
                    return null;
                CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                switch (type)
                {
                    case CellType.Numeric:
                        if (DateUtil.IsCellDateFormatted(cell))
                            return cell.DateCellValue;
                        double number = cell.NumericCellValue;
                        return number == System.Math.Floor(number) && number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                    case CellType.String:
                        return cell.StringCellValue;
                    case CellType.Boolean:
                        return cell.BooleanCellValue;
                    case CellType.Error:
                        return FormulaError.ForInt(cell.ErrorCellValue).String;
                    default:
                        return null;
                }
            }
        }
    }
}
