using ClosedXML.Excel;

namespace ExcelExport
{
    public enum ExportStyle
    {
        Default
    }

    public class Export
    {
        /// <summary>
        /// Writes the list as an .xlsx into the Documents folder: a header row with the columns'
        /// values, then one row per item with its properties named by the columns' keys.
        /// </summary>
        /// <returns>the path of the written file</returns>
        public string ExportGenericListToExcel<T>(List<T> list, ExportStyle style, Dictionary<string, string> columns)
        {
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("Export");
            var column = 1;
            foreach (var header in columns.Values)
                sheet.Cell(1, column++).Value = header;
            sheet.Row(1).Style.Font.Bold = style == ExportStyle.Default;

            var row = 2;
            foreach (var item in list ?? new List<T>())
            {
                column = 1;
                foreach (var key in columns.Keys)
                    sheet.Cell(row, column++).Value = XLCellValue.FromObject(item?.GetType().GetProperty(key)?.GetValue(item));
                row++;
            }

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                $"Export-{DateTime.Now:yyyy-MM-dd HH-mm-ss-fff}.xlsx");
            workbook.SaveAs(path);
            return path;
        }
    }
}
