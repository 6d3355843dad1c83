/*
 * Names integer indices for borders, custom cell styles, fills and fonts, each member set to an
 * explicit value.
 */
namespace SELDANOR.Excel
{
    public enum BorderIndices
    {
        None = 0,
        AllThin = 1,
        TopBotThin = 2
    }

    public enum CustomStyles
    {
        Default = 0,
        Date = 1,
        Number = 2,
        DateTime = 3,
        Decimal4 = 4,
        Decimal2 = 5,
        ForcedText = 6,
        HeaderText = 7,
        ColumnText = 8,
        Coloured2DecimalText = 9,
        ColouredColumnText = 10,
        Decimal1 = 11,
        /// <summary>
        /// Values skip 12 and 14, so an int cast to CustomStyles need not match a named member.
        /// </summary>
        Decimal3 = 13,
        Decimal5 = 15,
        Decimal6 = 16,
        WrappedText = 17,
        RedText = 18,
        GreenText = 19,
        RedFill = 20,
        GreenFill = 21,
        SimpleHeader = 22
    }

    public enum FillIndices
    {
        None = 0,
        Gray = 1,
        Red = 2,
        Green = 3
    }

    public enum FontIndeces
    {
        Default = 0,
        Palatino = 1,
        RedText = 2,
        GreenText = 3
    }
}
