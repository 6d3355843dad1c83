/*
 * Evaluates operation assertions in two calls. InitializeAssert stamps the start and fixes the
 * expected result, taken either from a database query or from VerifyEquality. VerifyEquality then
 * compares it with ActualResult, records the verdict and colour, and runs any clean-up query. The
 * other methods compare a produced file with an expected one as text, as spreadsheet cell values
 * or as bytes, and each returns false when either file is missing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;
using SELDANOR.Tasks.Database;
using SELDANOR.Tasks.Operations;

namespace SELDANOR.Tasks.RunOperation
{
    /// <summary>
    /// Prepares and evaluates the assertions of the operations.
    /// </summary>
    public static class RunOperation
    {
        /// <summary>
        /// Starts the assertion of an operation; an expected result given as a query is read from the database.
        /// </summary>
        public static Assert InitializeAssert(Assert assert, BaseOperation operation)
        {
            assert.StartDate = DateTime.Now;
            assert.OperationName = operation.Name;
            assert.Status = Status.NONE;

            if (assert.DatabaseCall != null)
            {
                var dataSet = new DatabaseCaller().Call(assert.DatabaseCall);
                // All whitespace, including spaces inside values, is stripped from the dataset
                // XML, so "<Table>\n  <Id>1</Id>" becomes "<Table><Id>1</Id>". A dataset with no
                // data gives an empty string.
                assert.ExpectedResult = DataSetUtil.IsEmpty(dataSet) ? string.Empty : Regex.Replace(dataSet.GetXml(), @"\s+", "");
            }
            else if (assert.ExpectedResult == null && assert.VerifyEquality != null)
            {
                // This applies only when there is no query and no preset expected result. The
                // query branch above overwrites any preset value.
                assert.ExpectedResult = assert.VerifyEquality.ExpectedResult;
            }

            return assert;
        }

        /// <summary>
        /// Compares the actual result with the expected one, sets the verdict and runs the clean-up query.
        /// </summary>
        public static Assert VerifyEquality(Assert assert)
        {
            var expected = assert.ExpectedResult ?? assert.VerifyEquality?.ExpectedResult;
            // Nulls count as empty and both sides are trimmed, then compared case-sensitively. Two
            // missing results therefore count as a success.
            var equal = string.Equals((expected ?? string.Empty).Trim(), (assert.ActualResult ?? string.Empty).Trim(), StringComparison.Ordinal);

            assert.Status = equal ? Status.SUCCEEDED : Status.FAILED;
            assert.BackgroundColor = equal ? KnownColor.Aquamarine : KnownColor.Tomato;
            assert.EndDate = DateTime.Now;

            if (assert.CleanUp != null && assert.CleanUp.DatabaseCall != null)
            {
                // The clean-up runs whatever the verdict, after EndDate is set, so its time is not
                // counted in the run.
                new DatabaseCaller().Call(assert.CleanUp.DatabaseCall);
            }

            return assert;
        }

        public static bool VerifyFileContentEquality(string expectedFilePath, string actualFilePath)
        {
            if (!File.Exists(expectedFilePath) || !File.Exists(actualFilePath))
            {
                return false;
            }
            // Both files are read whole as text and compared exactly, line endings included.
            return File.ReadAllText(expectedFilePath) == File.ReadAllText(actualFilePath);
        }

        public static bool VerifyExcelFilesEquality(string expectedFilePath, string actualFilePath)
        {
            if (!File.Exists(expectedFilePath) || !File.Exists(actualFilePath))
            {
                return false;
            }

            using (var expectedStream = File.OpenRead(expectedFilePath))
            using (var actualStream = File.OpenRead(actualFilePath))
            {
                var expected = WorkbookFactory.Create(expectedStream);
                var actual = WorkbookFactory.Create(actualStream);
                if (expected.NumberOfSheets != actual.NumberOfSheets)
                {
                    return false;
                }

                var formatter = new DataFormatter();
                for (int s = 0; s < expected.NumberOfSheets; s++)
                {
                    // Sheets are matched by position only; their names are never compared.
                    ISheet expectedSheet = expected.GetSheetAt(s), actualSheet = actual.GetSheetAt(s);
                    if (expectedSheet.LastRowNum != actualSheet.LastRowNum)
                    {
                        return false;
                    }
                    for (int r = 0; r <= expectedSheet.LastRowNum; r++)
                    {
                        IRow expectedRow = expectedSheet.GetRow(r), actualRow = actualSheet.GetRow(r);
                        // A missing row counts as empty, and Cells lists only existing cells, so a
                        // value in A1 and the same value in C1 compare equal. Values are compared
                        // as DataFormatter displays them.
                        var expectedCells = expectedRow == null ? new string[0] : expectedRow.Cells.Select(c => formatter.FormatCellValue(c)).ToArray();
                        var actualCells = actualRow == null ? new string[0] : actualRow.Cells.Select(c => formatter.FormatCellValue(c)).ToArray();
                        if (!expectedCells.SequenceEqual(actualCells))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Compares two files byte by byte, leaving out the first bytes (a dBase header keeps its write date there).
        /// </summary>
        public static bool VerifyFileBytesEquality(string expectedFilePath, string actualFilePath, int skipBytes)
        {
            if (!File.Exists(expectedFilePath) || !File.Exists(actualFilePath))
            {
                return false;
            }
            var expected = File.ReadAllBytes(expectedFilePath);
            var actual = File.ReadAllBytes(actualFilePath);
            // Lengths must match first, then the first skipBytes bytes are ignored. With skipBytes
            // 4, files that differ only in bytes 1 to 3 count as equal.
            return expected.Length == actual.Length && expected.Skip(skipBytes).SequenceEqual(actual.Skip(skipBytes));
        }
    }
}
