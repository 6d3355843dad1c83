namespace SELDANOR.Excel
{
    /// <summary>
    /// Enumerates custom formats
    /// </summary>
    public enum CellFormatIndices
    {
        /// <summary>
        /// Default format
        /// </summary>
        Default       = 0,

        /// <summary>
        /// Normal date format
        /// </summary>
        Date          = 1,

        /// <summary>
        /// Normal number format
        /// </summary>
        Number        = 2,

        /// <summary>
        /// Normal format with date AND time
        /// </summary>
        DateTime      = 3,

        /// <summary>
        /// A number with four decimal place accuracy
        /// </summary>
        Decimal4      = 4,

        /// <summary>
        /// A number with two decimal place accuracy
        /// </summary>
        Decimal2      = 5,  

        /// <summary>
        /// Forces the text included in the cell to be text only; ie - Excel will not attempt to convert the data
        /// </summary>
        ForcedText    = 6,

        /// <summary>
        /// Text that appears in a cell with a blue fill format.
        /// </summary>
        HeaderText    = 7,

        /// <summary>
        /// Text that appears in a cell with the standard column header format.
        /// </summary>
        ColumnText    = 8,

        /// <summary>
        /// Text that appears in a red cell with green text and two decimal place accuracy.
        /// </summary>
        Coloured2DecimalText = 9,

        /// <summary>
        /// Text that appears in a red cell with white text.
        /// </summary>
        ColouredColumnText   = 10,      

        /// <summary>
        /// A number with one decimal place accuracy
        /// </summary>
        Decimal1           = 11,

        /// <summary>
        /// A number with three decimal place accuracy
        /// </summary>
        Decimal3           = 13,
 
        /// <summary>
        /// A number with five decimal place accuracy
        /// </summary>
        Decimal5           = 15,

        /// <summary>
        /// A number with six decimal place accuracy
        /// </summary>
        Decimal6 = 16,

        /// <summary>
        /// Wrapped text that will allow line breaks with the cell
        /// </summary>
        WrappedText        = 17,

        /// <summary>
        /// Text that appears in a red loaded cell in Excel.  Foreground text style is also Red.
        /// </summary>
        RedText           = 18,

        /// <summary>
        /// Text that appears in a green loaded cell in Excel. Foreground text style is also Green
        /// </summary>
        GreenText         = 19,

        /// <summary>
        /// A red loaded cell in Excel.  Foreground can be anything
        /// </summary>
        RedFill           = 20,

        /// <summary>
        /// A green loaded cell in Excel. Foreground can be anything.
        /// </summary>
        GreenFill         = 21,

        /// <summary>
        /// Text that appears in a cell with a gray fill format - designed to be a less ostentacious header
        /// for column/row headers.
        /// </summary>
        SimpleHeader        = 22
    }
}
