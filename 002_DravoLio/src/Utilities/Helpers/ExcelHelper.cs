/*
 * Writes fit results into an xlsx copy of a template in the temporary folder, and turns worksheet
 * protection on or off in existing workbooks. The async entry point runs the synchronous writer on
 * a pool task and hands back its path. The protect routine also recolours the used cells when the
 * dark theme is active, while the unprotect routine only lifts protection.
 */
using DravoLio.Managers;
using DravoLio.Models.Persistent;
using NLog;
using OfficeOpenXml;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace DravoLio.Utilities.Helpers
{
    public class ExcelHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 导出拟合表格
        /// </summary>
        /// <param name="templateFilePath"></param>
        /// <param name="dataObject"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static async Task<string> AsyncWriteFitXlsxFile(string templateFilePath,FitResultObject[] dataObject, string fileName) {
            // WriteFitResultFile catches its own errors and returns null when no file was
            // written. Null also comes back if the task itself throws.
            string resultPath = null;
            try {
                await Task.Run(() => { resultPath = WriteFitResultFile(templateFilePath, dataObject, fileName); });
            }
            catch (Exception ex) {
                _logger.Error(ex.Message);
            }
            return resultPath;
        }

        /// <summary>
        /// 导出拟合表格
        /// </summary>
        /// <param name="templateFilePath"></param>
        /// <param name="records"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string WriteFitResultFile(string templateFilePath, FitResultObject[] records, string fileName) {
            string xlsxPath = Path.GetTempPath() + "\\" + fileName + ".xlsx";
            try {
                // The template is opened but saved under a new name below, so the template file
                // itself is not overwritten.
                using (OfficeOpenXml.ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage(new FileInfo(templateFilePath))) {
                    OfficeOpenXml.ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets[1];
                    worksheet.Cells.Clear();
                    worksheet.Name = fileName;
                        // records[0] is never read, records[1] supplies the header row, and
                        // records[2] onward are data. Example: five records give headers in row 1
                        // and data in rows 3 to 5, which leaves row 2 empty.
                        string[] headers = records[1].Values;
                        for (int i = 0; i < headers.Length; i++) {
                            worksheet.Cells[1, (i + 1)].Value = headers[i];
                        }
                        for (int i = 2; i < records.Length; i++) {
                            for (int j = 0; j < records[i].Values.Length; j++) {
                                // Each data cell is stored as a decimal through ConvertDouble, so
                                // text that is not a number lands as 0.
                                worksheet.Cells[i + 1, (j + 1)].Value = ConvertDouble(records[i].Values[j]);
                            }
                        }
                    // Deleting the empty row 2 shifts the data up. In the five-record example the
                    // data ends in rows 2 to 4, directly under the headers.
                    worksheet.DeleteRow(2);
                    FileInfo xlsxSavePath = new FileInfo(xlsxPath);
                    excelPackage.SaveAs(xlsxSavePath);
                }
            }
            catch(Exception e) {
                _logger.Error(e.Message);
                // Any failure is logged and gives null instead of a path. That includes fewer than
                // two records, where records[1] does not exist.
                return null;
            }
            return xlsxPath;
        }

        /// <summary>
        /// 转化中文科学计数法'1.23E-05'
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static decimal ConvertDouble(string str) {
            // Text is parsed in the current culture, with or without "E+" or "E-". Text that is not
            // a number, and any parse failure, yields 0.
            decimal value = 0.0M;
            try {
                if (str.Contains("E+") || str.Contains("E-")) {
                    value = decimal.Parse(str, System.Globalization.NumberStyles.Float);
                }
                else {
                    decimal.TryParse(str, System.Globalization.NumberStyles.Float, CultureInfo.CurrentCulture, out value);
                }
            }
            catch (Exception e) {
                _logger.Error(e.Message);
            }
            return value;
        }

        /// <summary>
        /// 导出的模块执行表格 只读 且内容为红色，仅在拟合页显示
        /// </summary>
        /// <param name="path"></param>
        public static void ExcelSetProtected(string path) {
            // Turns protection on for every worksheet and saves the workbook over the same file.
            System.IO.FileInfo fi = new System.IO.FileInfo(path);
            using (ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage(fi)) {
                foreach (var sheet in excelPackage.Workbook.Worksheets) {
                    sheet.Protection.IsProtected = true;
                    // Under the dark theme each cell gets a light grey font. The loop runs from A1
                    // across as many rows and columns as the used range spans.
                    if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Managers.Theme.Dark) {
                        int rowNum = sheet.Dimension.Rows;
                        int colNum = sheet.Dimension.Columns;
                        for (int i = 1; i <= rowNum; i++) {
                            for (int j = 1; j <= colNum; j++) {
                                sheet.Cells[i, j].Style.Font.Color.SetColor(Color.FromArgb(241, 241, 241));
                            }
                        }
                    }
                }
                excelPackage.SaveAs(fi);
            }

        }

        /// <summary>
        /// Turns protection off on every worksheet and saves in place. Font colours set by
        /// ExcelSetProtected stay as they are.
        /// </summary>
        public static void ExcelCancelProtected(string path) {
            System.IO.FileInfo fi = new System.IO.FileInfo(path);
            using (ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage(fi)) {
                foreach (var sheet in excelPackage.Workbook.Worksheets) {
                    sheet.Protection.IsProtected = false;
                }
                excelPackage.SaveAs(fi);
            }
        }
    }
}
