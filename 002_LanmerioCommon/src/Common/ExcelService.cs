/*
 * Writes a single-sheet Excel workbook through EPPlus. PrepareWorksheet adds a sheet named Log
 * with the headers in row 1. Each inner list of values then fills the next row from column 1, and
 * the package is saved to filepath and disposed.
 */
using System.Collections.Generic;
using System.IO;

using OfficeOpenXml;

namespace Lanmerio.Common.Common
{
    public class ExcelService : IExcelService
    {
        public void CreateExcelDoc(string filepath, List<string> headers, List<List<string>> values)
        {
            FileInfo file = new FileInfo(filepath);

            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet worksheet = PrepareWorksheet(package, headers);
                for (int row = 0; row < values.Count; row++)
                {
                    for (int col = 0; col < values[row].Count; col++)
                    {
                        // EPPlus cells are 1-based and row 1 holds the headers, so values[0][2]
                        // lands in row 2, column 3 (C2); inner lists may differ in length.
                        worksheet.Cells[row + 2, col + 1].Value = values[row][col];
                    }
                }
                package.SaveAs(file);
            }
        }

        private static ExcelWorksheet PrepareWorksheet(ExcelPackage package, List<string> headers)
        {
            var worksheet = package.Workbook.Worksheets.Add("Log");
            for (int i = 0; i < headers.Count; i++)
            {
                worksheet.Cells[1, i + 1].Value = headers[i];
            }
            return worksheet;
        }
    }
}
