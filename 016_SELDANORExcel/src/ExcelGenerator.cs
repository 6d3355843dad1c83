/*
 * Builds .xlsx workbooks with the Open XML SDK in two ways. Generate writes a whole file in one
 * pass from an array of sheet templates. It creates the workbook and a stylesheet, then for each
 * template adds a worksheet part with column definitions, a header in row 1 and data from row 2,
 * and registers it in Sheets. CreateValidation reopens such a file to add a drop-down list. The
 * protected helpers build a workbook cell by cell instead; InitializeDocument must run first,
 * since it creates the shared string table and fills columnLetters, which the other helpers read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;

using SELDANOR.Common.Extensions;
using SELDANOR.Excel.Entities;

using Font = DocumentFormat.OpenXml.Spreadsheet.Font;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;

namespace SELDANOR.Excel
{
	public class ExcelGenerator
	{
		public const int MaxCellLength = 50;

		/// <summary>
		/// Each value's number is the position of the matching cell format in GenerateStyleSheet
		/// (Default 0 through GreenFill 8). Generate casts Header and Default to int as fallback
		/// style indexes, so reordering either list shifts the styles cells get.
		/// </summary>
		public enum GeneratedStyles
		{
			Default,
			Header,
			Italic,
			TNR16,
			BeigeFill,
			Centered,
			Bordered,
			RedFill,
			GreenFill
		}

		/// <summary>
		/// Holds 100 entries, "A" through "CV", indexed by zero-based column. It stays null until
		/// GenerateColumnLetters runs, and GetCellReferenceBeforeAppend indexes it directly, so the
		/// helper path supports at most 100 cells per row.
		/// </summary>
		private List<string> columnLetters;

		/// <summary>
		/// Creates a workbook with an empty Sheets list, a styles part saved from CustomStylesheet
		/// and an empty shared string table, then saves. Column letters are built only once per
		/// instance.
		/// </summary>
		protected void InitializeDocument(SpreadsheetDocument doc,
			out WorkbookPart workbookPart)
		{
			workbookPart = doc.AddWorkbookPart();
			workbookPart.Workbook = new Workbook();
			workbookPart.Workbook.AppendChild(new Sheets());

			WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
			CustomStylesheet stylesheet = new CustomStylesheet();
			stylesheet.Save(stylesPart);

			SharedStringTablePart sharedStringTablePart = workbookPart.AddNewPart<SharedStringTablePart>();
			sharedStringTablePart.SharedStringTable = new SharedStringTable();

			if (columnLetters == null)
			{
				GenerateColumnLetters();
			}

			workbookPart.Workbook.Save();
		}

		/// <summary>
		/// Converts 1..100 to bijective base-26 letters. For i = 27, alpha is 28: mod = 1 gives "B"
		/// and alpha becomes (28 - 2) / 26 = 1; then mod = 0 prepends "A", giving "AB".
		/// </summary>
		protected void GenerateColumnLetters()
		{
			columnLetters = new List<string>();

			for (int i = 0; i < 100; ++i)
			{
				string colName = string.Empty;
				decimal alpha = i + 1;

				while (alpha > 0)
				{
					decimal mod = ((alpha - 1) % 26);
					colName = Convert.ToChar((int) mod + 65) + colName;
					alpha = (alpha - (mod + 1)) / 26;
				}

				columnLetters.Add(colName);
			}
		}

		/// <summary>
		/// The relationship id is based on the workbook part's current child-part count. After
		/// InitializeDocument that part already holds the styles and shared string parts, so the
		/// first sheet gets "rId3". SheetId is the current sheet count plus one.
		/// </summary>
		protected WorksheetPart AddSheetToDocument(WorkbookPart workbookPart,
			out SheetData sheetData, string sheetTitle)
		{
			sheetData = new SheetData();

			string worksheetPartId = "rId" + (workbookPart.Parts.Count() + 1);

			WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>(worksheetPartId);
			worksheetPart.Worksheet = new Worksheet(sheetData);

			// Cuts titles to 30 characters, which keeps them within Excel's 31-character sheet
			// name limit.
			sheetTitle = sheetTitle.Length > 30 ?
				sheetTitle.Substring(0, 30) : sheetTitle;

			Sheet sheet = new Sheet()
			{
				Id = worksheetPartId,
				SheetId = (UInt32) workbookPart.Workbook.Sheets.Count() + 1,
				Name = sheetTitle
			};

			workbookPart.Workbook.Sheets.Append(sheet);
			workbookPart.Workbook.Save();

			return worksheetPart;
		}

		/// <summary>
		/// Deduplicates by scanning every item for equal InnerText, which is linear in table size.
		/// A match returns its existing index. Otherwise the text is appended and the old count is
		/// returned, which is the new item's index: with 3 items, new text lands at index 3. The
		/// table is saved on every insert.
		/// </summary>
		protected int InsertSharedStringItem(string text, WorkbookPart workbookPart)
		{
			SharedStringTablePart sharedStringTablePart = workbookPart.SharedStringTablePart;

			var items = sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ToList();
			var item = items.FirstOrDefault(el => el.InnerText == text);

			if (item != null)
			{
				return items.IndexOf(item);
			}

			sharedStringTablePart.SharedStringTable.AppendChild(
				new SharedStringItem(new DocumentFormat.OpenXml.Spreadsheet.Text(text)));
			sharedStringTablePart.SharedStringTable.Save();

			return items.Count;
		}

		/// <summary>
		/// The style is applied only when styleIndex is non-null and non-negative. The reference is
		/// computed before appending, so it describes the position the cell is about to take. The
		/// reference is returned so callers can point hyperlinks or formulas at the cell.
		/// </summary>
		protected string AddCellToRow(Row row, CellValues type,
			CellValue value, int? styleIndex = null)
		{
			var cell = new DocumentFormat.OpenXml.Spreadsheet.Cell() { DataType = type, CellValue = value };

			if ((styleIndex != null) && styleIndex != null && (styleIndex >= 0))
			{
				cell.StyleIndex = (UInt32) styleIndex;
			}

			cell.CellReference = GetCellReferenceBeforeAppend(row);
			row.AppendChild(cell);

			return cell.CellReference;
		}

		protected string AddCellToRow(Row row,
			DocumentFormat.OpenXml.Spreadsheet.Cell cell)
		{
			cell.CellReference = GetCellReferenceBeforeAppend(row);
			row.AppendChild(cell);

			return cell.CellReference;
		}

		/// <summary>
		/// The number of cells already in the row is the zero-based column of the next cell; the
		/// row number comes from row.RowIndex. A row with RowIndex 5 and two cells yields "C5".
		/// Cells must therefore be appended left to right with no gaps.
		/// </summary>
		protected string GetCellReferenceBeforeAppend(Row row)
		{
			var cellCount = row.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>().Count();
			string cellReference = string.Format("{0}{1}", columnLetters[cellCount], row.RowIndex);

			return cellReference;
		}

		/// <summary>
		/// Returns an unattached cell whose value is the shared string index; the caller appends
		/// it, for example through the AddCellToRow overload that takes a cell.
		/// </summary>
		protected DocumentFormat.OpenXml.Spreadsheet.Cell AddCellToSharedString(string value, WorkbookPart workbookpart, int? styleIndex = null)
		{
			value = GetColumnValue(value);
			DocumentFormat.OpenXml.Spreadsheet.Cell cell = new DocumentFormat.OpenXml.Spreadsheet.Cell();

			cell.DataType = CellValues.SharedString;
			int index = InsertSharedStringItem(value, workbookpart);

			cell.CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(index.ToString());

			if ((styleIndex != null) && styleIndex != null && (styleIndex >= 0))
			{
				cell.StyleIndex = (UInt32) styleIndex;
			}

			return cell;
		}

		/// <summary>
		/// A null value becomes the literal text "null", and values the IsNullOrWhiteSpace
		/// extension flags become a single space. Any other value passes unchanged.
		/// </summary>
		protected string GetColumnValue(string value)
		{
			if (value == null)
			{
				return "null";
			}
			else if (value.IsNullOrWhiteSpace())
			{
				return " ";
			}

			return value;
		}

		/// <summary>
		/// Reuses the sheet's first Hyperlinks element, or creates one placed right after
		/// SheetData. The id counts the existing hyperlink children, so the first link is "lrId1".
		/// The display cell is appended to the row, and its reference ties the hyperlink to an
		/// external file relationship with the same id.
		/// </summary>
		protected void InsertHyperLinkCell(Row row, string displayText,
			string link, int? styleindex, WorkbookPart workbookPart,
			WorksheetPart worksheetPart)
		{
			var hyperlinks = worksheetPart.Worksheet.Descendants<Hyperlinks>();
			var hyperlink = hyperlinks.Count() <= 0 ? null : hyperlinks.First();

			if (hyperlink == null)
			{
				hyperlink = new Hyperlinks();
				var sheetData = worksheetPart.Worksheet.Descendants<SheetData>().First();

				worksheetPart.Worksheet.InsertAfter(hyperlink, sheetData);
			}

			var hyperlinkId = "lrId" + (hyperlink.Count() + 1);
			var cell = AddCellToSharedString(displayText, workbookPart, styleindex);
			var cellreference = AddCellToRow(row, cell);

			var hlink = new Hyperlink() { Reference = cellreference, Id = hyperlinkId };
			hyperlink.Append(hlink);

			worksheetPart.AddHyperlinkRelationship(new Uri(@"file:\\" + link), true, hyperlinkId);
		}

		/// <summary>
		/// Creates or overwrites filePath. With fixSize, each column is sized to the longest text
		/// among its header and data cells; otherwise only the header text sets the width. Returns
		/// the same path.
		/// </summary>
		public string Generate(ExcelTemplateSheet[] excelDoc, string filePath,
			bool fixSize = false, bool useCustomStyleSheet = false)
		{
			using (var document = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
			{
				document.AddWorkbookPart();
				document.WorkbookPart.Workbook = new Workbook();

				WorkbookStylesPart stylesPart = document.WorkbookPart.AddNewPart<WorkbookStylesPart>();
				stylesPart.Stylesheet = useCustomStyleSheet ? new CustomStylesheet() : GenerateStyleSheet();
				stylesPart.Stylesheet.Save();

				document.WorkbookPart.Workbook.AppendChild(new Sheets());
				int iterator = 1;

				foreach (var sheetDoc in excelDoc)
				{
					var wsPart = document.WorkbookPart.AddNewPart<WorksheetPart>();

					var excelSheet = new Worksheet();
					var excelColumns = new Columns();

					var excelSheetData = new SheetData();
					// The header row. excelSheetData.Last() points at it until the data rows are
					// appended.
					excelSheetData.AppendChild(new Row());

					for (int j = 0; j < sheetDoc.Header.Length; j++)
					{
						// A null header entry gets neither a column definition nor a cell, but
						// later columns keep their index j, so a gap is left.
						if (sheetDoc.Header[j] != null)
						{
							var headerCell = sheetDoc.Header[j];
							var cellValue = headerCell.Value;
							string largestCellValue = cellValue ?? string.Empty;

							if ((sheetDoc.Rows != null && sheetDoc.Rows.Count > 0) && fixSize)
							{
								foreach (var row in sheetDoc.Rows)
								{
									if (row.Length > j && row[j] != null &&
										row[j].Value?.Length > largestCellValue.Length)
									{
										largestCellValue = row[j].Value;
									}
								}
							}

							double width = ExcelGenerator.GetWidthOfString(largestCellValue);
							var excelColumn = new Column()
							{
								Min = (UInt32) (j + 1),
								Max = (UInt32) (j + 1),
								Width = width,
								CustomWidth = true,
								Hidden = headerCell.Hidden
							};

							// Define Columns (set width & hidden)
							excelColumns.AppendChild(excelColumn);

							// Define Header Cells
							var excelCell = new DocumentFormat.OpenXml.Spreadsheet.Cell()
							{
								CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(cellValue)
							};

							excelCell.SetAttribute(new OpenXmlAttribute("t", null,
								headerCell.DataType ?? "str"));
							// References are built with GetColumnNameFromIndex rather than
							// columnLetters, so Generate has no 100-column cap and does not need
							// InitializeDocument.
							excelCell.SetAttribute(new OpenXmlAttribute("r", null,
								GetColumnNameFromIndex(j + 1) + "1"));
							// Falls back to the Header format (index 1) when the template gives no
							// style. The cell type falls back to "str".
							excelCell.StyleIndex = (UInt32) (headerCell.StyleIndex != null ?
								headerCell.StyleIndex : (int) GeneratedStyles.Header);

							excelSheetData.Last().AppendChild(excelCell);
						}

					}

					excelSheet.AppendChild(excelColumns);

					if (sheetDoc.Rows != null)
					{
						// Data row i becomes spreadsheet row i + 2 because row 1 is the header;
						// its first cell at i = 0 is "A2". Rows carry no RowIndex, and each cell
						// carries its own reference.
						for (int i = 0; i < sheetDoc.Rows.Count; i++)
						{
							excelSheetData.AppendChild(new Row());

							// Excel Cells
							for (int j = 0; j < sheetDoc.Rows[i].Length; j++)
							{
								var cell = sheetDoc.Rows[i][j];

								// Null cells are skipped, leaving that position empty in the
								// sheet.
								if (cell != null)
								{
									var excelCell = new DocumentFormat.OpenXml.Spreadsheet.Cell()
									{
										CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(cell.Value)
									};

									excelCell.SetAttribute(new OpenXmlAttribute("t", null,
										cell.DataType ?? "str"));
									excelCell.SetAttribute(new OpenXmlAttribute("r", null,
										GetColumnNameFromIndex(j + 1) + (i + 2).ToString()));
									excelCell.StyleIndex = (UInt32) (cell.StyleIndex != null ?
										cell.StyleIndex : (int) GeneratedStyles.Default);

									excelSheetData.Last().AppendChild(excelCell);
								}
							}
						}
					}

					excelSheet.AppendChild(excelSheetData);

					// The last worksheet part is the one just added as wsPart, so the new
					// worksheet is attached to it. Its relationship id links the Sheet entry.
					// SheetId counts up from 1, and the name is used without truncation.
					document.WorkbookPart.WorksheetParts.Last().Worksheet = excelSheet;
					document.WorkbookPart.WorksheetParts.Last().Worksheet.Save();
					document.WorkbookPart.Workbook.GetFirstChild<Sheets>().AppendChild(
						new Sheet()
						{
							Id = document.WorkbookPart.GetIdOfPart(document.WorkbookPart.WorksheetParts.Last()),
							SheetId = (UInt32) iterator++,
							Name = sheetDoc.SheetName
						}
					);
					document.WorkbookPart.Workbook.Save();
				}
			}

			return filePath;
		}

		/// <summary>
		/// The destination sheet is located by name, and First throws if no sheet has that name.
		/// The list source is a column on the source sheet, from row 2 down to the last row whose
		/// indexColumn cell has text. Changes are written when the using block disposes the
		/// document.
		/// </summary>
		public void CreateValidation(string filePath, ExcelTemplateSheet destinationSheet,
			string destinationColumn, ExcelTemplateSheet sourceSheet, string sourceColumn, int indexColumn)
		{
			using (var document = SpreadsheetDocument.Open(filePath, true))
			{
				var destination = document.WorkbookPart.Workbook.Descendants<Sheet>().First(s => s.Name == destinationSheet.SheetName);
				var worksheetPart = (WorksheetPart) document.WorkbookPart.GetPartById(destination.Id);
				Formula1 formula1 = new Formula1();
				// FindLastIndex returns a zero-based row index, and adding 2 skips the header and
				// converts it to a spreadsheet row. If the last match is at index 4, last is 6 and
				// the formula reads 'Src'!$B$2:$B$6. With no match it returns -1, so last is 1.
				int last = sourceSheet.Rows.FindLastIndex(e => e.Length > indexColumn && e[indexColumn] != null && !string.IsNullOrEmpty(e[indexColumn].Value)) + 2;

				if (last == 1)
				{
					return;
				}

				var dataValidations = worksheetPart.Worksheet.GetFirstChild<DataValidations>();

				if (dataValidations == null)
				{
					dataValidations = new DataValidations();
					worksheetPart.Worksheet.AppendChild(dataValidations);
				}

				// The rule covers the entire destination column, rows 1 to 1048576 (Excel's
				// maximum), header cell included. Blanks are allowed.
				var dataValidation = new DataValidation()
				{
					Type = DataValidationValues.List,
					AllowBlank = true,
					SequenceOfReferences = new ListValue<StringValue>()
					{
						InnerText = destinationColumn + "1:" + destinationColumn + "1048576"
					}
				};

				formula1.Text = "'" + sourceSheet.SheetName + "'!$" + sourceColumn +
					"$2" + ":$" + sourceColumn + "$" + last;

				dataValidation.Append(formula1);
				dataValidations.Append(dataValidation);
			}
		}

		/// <summary>
		/// Measures digits in 11-point Calibri through GDI+ to find the widest digit w in pixels.
		/// The result depends only on the character count n: truncate((n*w + 5) / w * 256) / 256 +
		/// 2. With n = 10 and w = 8, (80 + 5) / 8 = 10.625, which times 256 is exactly 2720, giving
		/// 10.625 + 2 = 12.625.
		/// </summary>
		public static double GetWidthOfString(string value)
		{
			var numericCharWidth = 0.0;
			var maxNumericCharWidth = 0.0;
			var factor = 0.0;
			var font = new System.Drawing.Font("Calibri", 11);

			using (var image = new Bitmap(200, 200))
			using (var graphics = Graphics.FromImage(image))
			{
				numericCharWidth = graphics.MeasureString("0", font).Width;

				factor = graphics.MeasureString(value, font).Width / numericCharWidth;
				// Find out the max size of numeric chars
				for (int i = 0; i < 10; i++)
				{
					var charWidth = graphics.MeasureString(i.ToString(), font).Width;

					if (charWidth > maxNumericCharWidth)
					{ maxNumericCharWidth = charWidth; }
				}
			}

			return Math.Truncate(
				(value.ToCharArray().Count() * maxNumericCharWidth + 5) /
				maxNumericCharWidth * 256) / 256 + 2;
		}

		/// <summary>
		/// Takes a one-based index and uses the same letter algorithm as GenerateColumnLetters, so
		/// 28 gives "AB". Zero or negative input returns an empty string.
		/// </summary>
		private static string GetColumnNameFromIndex(int column)
		{
			string colName = "";

			while (column > 0)
			{
				decimal mod = ((column - 1) % 26);
				colName = Convert.ToChar((int) mod + 65) + colName;
				column = (column - (int) (mod + 1)) / 26;
			}

			return colName;
		}

		/// <summary>
		/// Builds a stylesheet with four fonts, five fills, two borders and nine cell formats. The
		/// formats are ordered to match GeneratedStyles. Fills 0 and 1 are the none and gray125
		/// entries Excel expects at those positions.
		/// </summary>
		private static Stylesheet GenerateStyleSheet()
		{
			return new Stylesheet(
				// Define fonts
				new Fonts(
					// Fonts index 0 - default
					new Font(
						new FontSize() { Val = 11 },
						new Color() {Rgb = "FF000000"},
						new FontName() {Val = "Calibri"}),

					// Fonts index 1 - bold
					new Font(
						new Bold(),
						new FontSize() { Val = 11 },
						new Color() {Rgb = "FF000000"},
						new FontName() {Val = "Calibri"}),

					// Fonts index 2 - italic
					new Font(
						new Italic(),
						new FontSize() { Val = 11 },
						new Color() {Rgb  = "FF000000"},
						new FontName() {Val = "Calibri"}),

					// Font index 3 - size 16, Times New Roman
					new Font(
						new FontSize() { Val = 16 },
						new Color() {Rgb = "FF000000"},
						new FontName() {Val = "Times New Roman"})
				),

				// Define fills
				new Fills(
					// Fills index 0 - none
					new Fill(
						new PatternFill()
						{
							PatternType = PatternValues.None
						}),

					// Fills index 1 - gray125
					new Fill(
						new PatternFill()
						{
							PatternType = PatternValues.Gray125
						}),

					// Fills index 2 - solid ("light yellow")
					new Fill(
						new PatternFill(
							new ForegroundColor { Rgb = "FFFFCC99" }
						)
						{
							// A solid pattern makes the foreground color the visible cell
							// background.
							PatternType = PatternValues.Solid
						}),

					// Fills index 3 - solid ("tomato" red)
					new Fill(
						new PatternFill(
							new ForegroundColor { Rgb = "FFFF6347" }
						)
						{
							PatternType = PatternValues.Solid
						}),

					// Fills index 4 - solid ("aquamarine" green)
					new Fill(
						new PatternFill(
							new ForegroundColor { Rgb = "FF7FFFD4" }
						)
						{
							PatternType = PatternValues.Solid
						})
				),

				// Define borders
				new Borders(
					// Border index 0 - none
					new Border(
						new LeftBorder(),
						new RightBorder(),
						new TopBorder(),
						new BottomBorder(),
						new DiagonalBorder()
					),

					// Border index 1 - thin black border
					new Border(
						new LeftBorder(
							new Color() { Auto = true }
						) { Style = BorderStyleValues.Thin },
						new RightBorder(
							new Color() { Auto = true }
						) { Style = BorderStyleValues.Thin },
						new TopBorder(
							new Color() { Auto = true }
						) { Style = BorderStyleValues.Thin },
						new BottomBorder(
							new Color() { Auto = true }
						) { Style = BorderStyleValues.Thin },
						new DiagonalBorder()
					)
				),

				// Define cell style formats
				new CellFormats(
					// Cell format index 0 - default
					new CellFormat()
					{
						FontId = 0,
						FillId = 0,
						BorderId = 0
					},

					// Cell format index 1 - header
					new CellFormat()
					{
						FontId = 1,
						FillId = 2,
						BorderId = 1,
						ApplyFont = true,
						ApplyFill = true,
						ApplyBorder = true
					},

					// Cell format index 2 - italic
					new CellFormat()
					{
						FontId = 2,
						FillId = 0,
						BorderId = 0,
						ApplyFont = true
					},

					// Cell format index 3 - Times New Roman 16
					new CellFormat()
					{
						FontId = 3,
						FillId = 0,
						BorderId = 0,
						ApplyFont = true
					},

					// Cell format index 4 - fill
					new CellFormat()
					{
						FontId = 0,
						FillId = 2,
						BorderId = 0,
						ApplyFill = true
					},

					// Cell format index 5 - center
					new CellFormat(
						new DocumentFormat.OpenXml.Spreadsheet.Alignment()
						{
							Horizontal = HorizontalAlignmentValues.Center,
							Vertical = VerticalAlignmentValues.Center
						}
					)
					{
						// Only alignment is applied; the default font, fill and border stay in
						// effect.
						FontId = 0,
						FillId = 0,
						BorderId = 0,
						ApplyAlignment = true
					},

					// Cell format index 6 - bordered
					new CellFormat()
					{
						FontId = 0,
						FillId = 0,
						BorderId = 1,
						ApplyBorder = true
					},

					// Cell format index 7 - red fill
					new CellFormat()
					{
						FontId = 0,
						FillId = 3,
						BorderId = 0,
						ApplyFill = true
					},

					// Cell format index 8 - green fill
					new CellFormat()
					{
						FontId = 0,
						FillId = 4,
						BorderId = 0,
						ApplyFill = true
					}
				)
			);
		}
	}
}
