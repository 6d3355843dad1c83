/*
 * Builds a complete SpreadsheetML stylesheet inside the constructor of a Stylesheet subclass,
 * which has no other members. Fonts, fills, borders and custom number formats are created first.
 * The cell formats that follow refer to fonts, fills and borders by their zero-based position, and
 * to number formats by id. Custom number format ids come from a counter starting at 164. Each
 * collection's Count is set from its child count once it is filled, and the collections are then
 * appended to the stylesheet in the order the schema requires.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using SAV = DocumentFormat.OpenXml.Spreadsheet;

namespace SELDANOR.Excel
{
    /// <summary>
    /// The class is itself the Stylesheet element, so every collection built in the constructor is
    /// appended to this, and a newly constructed instance already carries the whole style tree.
    /// </summary>
    public class CustomStylesheet : SAV.Stylesheet
    {
        /// <summary>
        /// Create a custom stylesheet
        /// </summary>
        public CustomStylesheet()
            : base()
        {
            #region Add fonts

            //Using "typical" 11 pt Calibri as normal font
            SAV.Fonts fonts = new SAV.Fonts();
            // Appended first, this becomes font 0. Cell style format 0 and every cell format
            // except indexes 7, 18 and 19 point to it through FontId = 0, so it is the base font
            // of the sheet.
            SAV.Font font = new SAV.Font();
            SAV.FontName fontName = new SAV.FontName() { Val = StringValue.FromString("Calibri") };
            SAV.FontSize fontSize = new SAV.FontSize() { Val = DoubleValue.FromDouble(11) };
            font.FontName = fontName;
            font.FontSize = fontSize;
            fonts.Append(font);

            //Using 18 pt Palatino Linotype for Title
            font = new SAV.Font();
            // Becomes font 1; only cell format 7 uses it.
            fontName = new SAV.FontName() { Val = StringValue.FromString("Palatino Linotype") };
            fontSize = new SAV.FontSize() { Val = DoubleValue.FromDouble(18) };
            font.FontName = fontName;
            font.FontSize = fontSize;
            fonts.Append(font);

            //Using 11 pt Calibri with red font color for Filter Titles
            font = new SAV.Font();
            fontName = new SAV.FontName() { Val = StringValue.FromString("Calibri") };
            fontSize = new SAV.FontSize() { Val = DoubleValue.FromDouble(11) };
            font.FontName = fontName;
            font.FontSize = fontSize;
            // Becomes font 2, used by cell format 18; the Color child is its only difference from
            // font 0.
            font.Color = new SAV.Color() { Rgb = HexBinaryValue.FromString("00AA0000") };
            fonts.Append(font);

            //Using 11 pt Calibri with green font color for Filter Information
            font = new SAV.Font();
            fontName = new SAV.FontName() { Val = StringValue.FromString("Calibri") };
            fontSize = new SAV.FontSize() { Val = DoubleValue.FromDouble(11) };
            font.FontName = fontName;
            font.FontSize = fontSize;
            // Becomes font 3, used by cell format 19.
            font.Color = new SAV.Color() { Rgb = HexBinaryValue.FromString("0000AA00") };
            fonts.Append(font);

            //Collection Count and Append To Fonts
            fonts.Count = UInt32Value.FromUInt32((uint)fonts.ChildElements.Count);

            #endregion

            #region Add Fills

            //Default required first 2 fill definitions, not actually used.
            SAV.Fills fills = new SAV.Fills();
            // Fill 0, with pattern None, is the fill every cell format without ApplyFill points
            // to.
            SAV.Fill fill = new SAV.Fill();
            SAV.PatternFill patternFill = new SAV.PatternFill() { PatternType = SAV.PatternValues.None };
            fill.PatternFill = patternFill;
            fills.Append(fill);
            fill = new SAV.Fill();
            // Fill 1 holds the Gray125 pattern; no cell format here references it.
            patternFill = new SAV.PatternFill() { PatternType = SAV.PatternValues.Gray125 };
            fill.PatternFill = patternFill;
            fills.Append(fill);

            //Red Pattern Fill for Filter Titles
            fill = new SAV.Fill();
            patternFill = new SAV.PatternFill();
            patternFill.PatternType = SAV.PatternValues.Solid;
            // Becomes fill 2, which cell format 20 uses together with border 1.
            patternFill.ForegroundColor = new SAV.ForegroundColor() { Rgb = HexBinaryValue.FromString("00ff5528") };
            // The background reuses the foreground's Rgb value, so both colors of this solid
            // pattern are the same.
            patternFill.BackgroundColor = new SAV.BackgroundColor() { Rgb = patternFill.ForegroundColor.Rgb };
            fill.PatternFill = patternFill;
            fills.Append(fill);

            //Green Pattern Fill for Filter Information
            fill = new SAV.Fill();
            patternFill = new SAV.PatternFill();
            patternFill.PatternType = SAV.PatternValues.Solid;
            // Becomes fill 3, used by cell format 21; as with fill 2, background and foreground
            // share one Rgb value.
            patternFill.ForegroundColor = new SAV.ForegroundColor() { Rgb = HexBinaryValue.FromString("0000c800") };
            patternFill.BackgroundColor = new SAV.BackgroundColor() { Rgb = patternFill.ForegroundColor.Rgb };
            fill.PatternFill = patternFill;
            fills.Append(fill);

            //Collection Count and Append To Fills
            fills.Count = UInt32Value.FromUInt32((uint)fills.ChildElements.Count);

            #endregion

            #region Add Borders

            //Default needed first cell without any border
            SAV.Borders borders = new SAV.Borders();
            // Border 0 has every side element present but no Style on any of them, so no line is
            // drawn; all cell formats without a border point here through BorderId = 0.
            SAV.Border border = new SAV.Border();
            border.LeftBorder = new SAV.LeftBorder();
            border.RightBorder = new SAV.RightBorder();
            border.TopBorder = new SAV.TopBorder();
            border.BottomBorder = new SAV.BottomBorder();
            border.DiagonalBorder = new SAV.DiagonalBorder();
            borders.Append(border);

            //All Around Thin Border
            border = new SAV.Border();
            // Border 1 sets Thin on all four sides and leaves the diagonal empty; cell formats 8
            // and 20 use it.
            border.LeftBorder = new SAV.LeftBorder();
            border.LeftBorder.Style = SAV.BorderStyleValues.Thin;
            border.RightBorder = new SAV.RightBorder();
            border.RightBorder.Style = SAV.BorderStyleValues.Thin;
            border.TopBorder = new SAV.TopBorder();
            border.TopBorder.Style = SAV.BorderStyleValues.Thin;
            border.BottomBorder = new SAV.BottomBorder();
            border.BottomBorder.Style = SAV.BorderStyleValues.Thin;
            border.DiagonalBorder = new SAV.DiagonalBorder();
            borders.Append(border);

            //Top and Bottom Thin Border
            border = new SAV.Border();
            // Border 2 creates left and right without a style and gives only top and bottom a Thin
            // line; it is used only by cell format 22.
            border.LeftBorder = new SAV.LeftBorder();
            border.RightBorder = new SAV.RightBorder();
            border.TopBorder = new SAV.TopBorder();
            border.TopBorder.Style = SAV.BorderStyleValues.Thin;
            border.BottomBorder = new SAV.BottomBorder();
            border.BottomBorder.Style = SAV.BorderStyleValues.Thin;
            border.DiagonalBorder = new SAV.DiagonalBorder();
            borders.Append(border);

            //Collection Count and Append To Borders
            borders.Count = UInt32Value.FromUInt32((uint)borders.ChildElements.Count);

            #endregion

            #region Add CellFormats (CellFormats reference above defined Fonts, Fills, Numbering Formats, and Border by Zero Based Index)

            //Minimal requirement CellFormat #0 (apply custom font, border, and fill)
            SAV.CellStyleFormats cellStyleFormats = new SAV.CellStyleFormats();
            // This single cell style format is the target of FormatId = 0 on every cell format and
            // of the Normal cell style added at the end.
            SAV.CellFormat cellFormat = new SAV.CellFormat();
            cellFormat.NumberFormatId = 0;
            cellFormat.FontId = 0;
            cellFormat.FillId = 0;
            cellFormat.BorderId = 0;
            cellStyleFormats.Append(cellFormat);
            // Computed after the single append, so Count is 1.
            cellStyleFormats.Count = UInt32Value.FromUInt32((uint)cellStyleFormats.ChildElements.Count);

            // Ids below 164 belong to the built-in number formats, so custom ones start here. Each
            // NumberingFormat takes the current value and post-increments it: the first gets 164,
            // the ninth gets 172, and the counter ends at 173.
            uint iExcelIndex = 164;
            SAV.NumberingFormats numberingFormats = new SAV.NumberingFormats();
            // A cell's style index is the position of a CellFormat in this list. The appends below
            // are therefore numbered 0 through 22, and inserting or removing one shifts every
            // later number seen by any code that uses a format by its index.
            SAV.CellFormats cellFormats = new SAV.CellFormats();

            //Default CellFormat #0
            cellFormat = new SAV.CellFormat();
            cellFormat.NumberFormatId = 0;
            cellFormat.FontId = 0;
            cellFormat.FillId = 0;
            cellFormat.BorderId = 0;
            cellFormat.FormatId = 0;
            // Every cell format except the last gets this top vertical alignment.
            cellFormat.Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top };
            cellFormat.ApplyAlignment = true;
            // Appended first, so it is style index 0, which applies to cells that carry no style
            // index.
            cellFormats.Append(cellFormat);

            #region Led

            SAV.NumberingFormat ledNumberingFormat = new SAV.NumberingFormat();
            // Takes id 164 and leaves the counter at 165. In the format code, the day comes before
            // the month, and hh without an AM/PM marker shows the hour on a 24-hour clock.
            ledNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            ledNumberingFormat.FormatCode = StringValue.FromString("dd/mm/yyyy hh:mm:ss");
            numberingFormats.Append(ledNumberingFormat);
            #endregion

            #region NoLed

            SAV.NumberingFormat noledNumberingFormat = new SAV.NumberingFormat();
            // Takes id 165. The "#" code rounds to a whole number with no thousands separator, so
            // 2.7 shows as 3.
            noledNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            noledNumberingFormat.FormatCode = StringValue.FromString("#");
            numberingFormats.Append(noledNumberingFormat);

            SAV.NumberingFormat nold_oneDigitNumberingFormat = new SAV.NumberingFormat();
            // Takes id 166 and shows one decimal, so 3.14159 shows as 3.1.
            nold_oneDigitNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            nold_oneDigitNumberingFormat.FormatCode = StringValue.FromString("#.0");
            numberingFormats.Append(nold_oneDigitNumberingFormat);

            SAV.NumberingFormat nold_twoDigitNumberingFormat = new SAV.NumberingFormat();
            // Takes id 167 and shows two decimals, so 3.14159 shows as 3.14.
            nold_twoDigitNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            nold_twoDigitNumberingFormat.FormatCode = StringValue.FromString("#.00");
            numberingFormats.Append(nold_twoDigitNumberingFormat);

            SAV.NumberingFormat nold_threeDigitNumberingFormat = new SAV.NumberingFormat();
            // Takes id 168 for three decimals.
            nold_threeDigitNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            nold_threeDigitNumberingFormat.FormatCode = StringValue.FromString("#.000");
            numberingFormats.Append(nold_threeDigitNumberingFormat);

            SAV.NumberingFormat nold_fourDigitNumberingFormat = new SAV.NumberingFormat();
            // Takes id 169 for four decimals.
            nold_fourDigitNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            nold_fourDigitNumberingFormat.FormatCode = StringValue.FromString("#.0000");
            numberingFormats.Append(nold_fourDigitNumberingFormat);

            SAV.NumberingFormat nold_fiveDigitNumberingFormat = new SAV.NumberingFormat();
            // Takes id 170 for five decimals.
            nold_fiveDigitNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            nold_fiveDigitNumberingFormat.FormatCode = StringValue.FromString("#.00000");
            numberingFormats.Append(nold_fiveDigitNumberingFormat);

            SAV.NumberingFormat nold_sixDigitNumberingFormat = new SAV.NumberingFormat();
            // Takes id 171 for six decimals.
            nold_sixDigitNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            nold_sixDigitNumberingFormat.FormatCode = StringValue.FromString("#.000000");
            numberingFormats.Append(nold_sixDigitNumberingFormat);

            #endregion

            #region Date

            SAV.NumberingFormat ashortDateNumberingFormat = new SAV.NumberingFormat();
            // Takes id 172, the last custom id. The code "@" is the text placeholder, and many of
            // the cell formats below reference it.
            ashortDateNumberingFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            ashortDateNumberingFormat.FormatCode = StringValue.FromString("@");
            numberingFormats.Append(ashortDateNumberingFormat);

            //Date CellFormat #1 apply short date format + top
            cellFormat = new SAV.CellFormat()
            {
                NumberFormatId = 14,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top },
                ApplyNumberFormat = true,
                ApplyAlignment = true
            };
            // Cell format 1 uses built-in id 14 directly, so it needs no entry in
            // numberingFormats.
            cellFormats.Append(cellFormat);

            #endregion          

            //INFORME
            //Int32 #2 apply standard int32 formatting
            cellFormat = new SAV.CellFormat()
            {
                NumberFormatId = 4,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top },
                ApplyNumberFormat = true,
                ApplyAlignment = true
            };
            // Cell format 2 also uses a built-in id, 4, with no matching NumberingFormat.
            cellFormats.Append(cellFormat);

            //Date time #3 apply date time formatting
            cellFormat = new SAV.CellFormat() { NumberFormatId = ledNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 3 reads the id back from ledNumberingFormat (164) instead of hard-coding
            // it, so it stays correct if the counter's start changes.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = nold_fourDigitNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 4 uses id 169, four decimals.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = nold_twoDigitNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 5 uses id 167, two decimals.
            cellFormats.Append(cellFormat);

            //String CellFormat #6 apply text cell format + top
            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 6 uses id 172 with font 0.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 1, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 7 is format 6 with font 1.
            cellFormats.Append(cellFormat);

            //Bordered String CellFormat #8 apply border All around
            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 1, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 8 is format 6 with border 1.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = noledNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 9 uses id 165, whole numbers.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 10 has exactly the same settings as format 6.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = nold_oneDigitNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Indexes 11 through 16 give one to six decimals in order, so the index for n decimals
            // is 10 + n. For three decimals that is 13, which is id 168.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = nold_twoDigitNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 12 has the same settings as format 5.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = nold_threeDigitNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 13 uses id 168, three decimals.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = nold_fourDigitNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 14 has the same settings as format 4.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = nold_fiveDigitNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 15 uses id 170, five decimals.
            cellFormats.Append(cellFormat);

            cellFormat = new SAV.CellFormat() { NumberFormatId = nold_sixDigitNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 16 uses id 171, six decimals, and closes the run of decimal formats.
            cellFormats.Append(cellFormat);

            //Wrapped text CellFormat apply wrap + top
            cellFormat = new SAV.CellFormat() { FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top, WrapText = true }, ApplyAlignment = true };
            // Cell format 17 sets neither NumberFormatId nor ApplyNumberFormat; it carries only
            // top alignment with wrapping.
            cellFormats.Append(cellFormat);

            //Red font Filter Title
            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 2, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 18 is text with font 2.
            cellFormats.Append(cellFormat);

            //Green font Filter Description Title
            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 3, FillId = 0, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyAlignment = true };
            // Cell format 19 is text with font 3.
            cellFormats.Append(cellFormat);

            //Red color pattern Filters
            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 0, FillId = 2, BorderId = 1, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyFill = true, ApplyAlignment = true };
            // Cell format 20 combines fill 2 with border 1 and sets ApplyFill.
            cellFormats.Append(cellFormat);

            //Green color pattern Filter information
            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 0, FillId = 3, BorderId = 0, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Top }, ApplyNumberFormat = true, ApplyFill = true, ApplyAlignment = true };
            // Cell format 21 uses fill 3 with no border.
            cellFormats.Append(cellFormat);

            //Top and bottom border, vertically centered
            cellFormat = new SAV.CellFormat() { NumberFormatId = ashortDateNumberingFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 2, FormatId = 0, Alignment = new SAV.Alignment() { Vertical = SAV.VerticalAlignmentValues.Center }, ApplyNumberFormat = true, ApplyBorder = true, ApplyAlignment = true };
            // Cell format 22 is the only one with centered vertical alignment, and the only one
            // that sets ApplyBorder; it uses border 2.
            cellFormats.Append(cellFormat);

            //Collection Count and Append To CellFormats and NumberingFormats
            numberingFormats.Count = UInt32Value.FromUInt32((uint)numberingFormats.ChildElements.Count);
            // Both counts are taken after the last append, giving 9 numbering formats and 23 cell
            // formats. Any append made afterwards would leave Count behind the real number of
            // children unless it is recomputed.
            cellFormats.Count = UInt32Value.FromUInt32((uint)cellFormats.ChildElements.Count);
            #endregion

            #region Finalize

            //Append Elements to Stylesheet in Order
            this.Append(numberingFormats);
            // The SpreadsheetML schema fixes the child sequence as numFmts, fonts, fills, borders,
            // cellStyleXfs, cellXfs, cellStyles, dxfs and tableStyles. Reordering these appends
            // produces a styles part that does not validate against that schema.
            this.Append(fonts);
            this.Append(fills);
            this.Append(borders);
            this.Append(cellStyleFormats);
            // The cell formats appended here refer to ids in numberingFormats and to positions in
            // fonts, fills, borders and cellStyleFormats, all of which are fully built before this
            // point.
            this.Append(cellFormats);

            SAV.CellStyles cellStyles = new SAV.CellStyles();
            // FormatId 0 ties the Normal style to the single cell style format, and BuiltinId 0
            // marks it as the built-in Normal style.
            SAV.CellStyle cellStyle = new SAV.CellStyle() { Name = StringValue.FromString("Normal"), FormatId = 0, BuiltinId = 0 };
            cellStyles.Append(cellStyle);
            // Computed after the one append, so Count is 1.
            cellStyles.Count = UInt32Value.FromUInt32((uint)cellStyles.ChildElements.Count);
            this.Append(cellStyles);

            SAV.DifferentialFormats differentialFormats = new SAV.DifferentialFormats();
            // No differential formats are defined, and Count is written explicitly as 0.
            differentialFormats.Count = 0;
            this.Append(differentialFormats);

            SAV.TableStyles tableStyles = new SAV.TableStyles();
            tableStyles.Count = 0;
            // With Count 0 no custom table styles exist, so these defaults name built-in table and
            // pivot styles.
            tableStyles.DefaultTableStyle = StringValue.FromString("TableStyleMedium9");
            tableStyles.DefaultPivotStyle = StringValue.FromString("PivotStyleLight16");
            this.Append(tableStyles);

            #endregion
        }
    }
}
