using SELDANOR.Common.Extensions;
using System;

namespace SELDANOR.Excel
{
    public class Helper
    {
        /// <summary>
        /// Replaces each of the characters [ ] * / \ ? : with an underscore, then cuts the name to
        /// 31 characters.
        /// </summary>
        public static string MakeValidExcelSheetName(string sheetName)
        {
            // Null, empty or whitespace-only input is returned unchanged.
            if (sheetName.IsNullOrWhiteSpace())
                return sheetName;

            sheetName = sheetName.Replace('[', '_');
            sheetName = sheetName.Replace(']', '_');
            sheetName = sheetName.Replace('*', '_');
            sheetName = sheetName.Replace('/', '_');
            sheetName = sheetName.Replace(@"\", "_");
            sheetName = sheetName.Replace('?', '_');
            sheetName = sheetName.Replace(':', '_');

            // A 40-character name keeps only its first 31 characters.
            if (sheetName.Length > 31)
                sheetName = sheetName.Substring(0, 31);

            return sheetName;
        }
    }
}
