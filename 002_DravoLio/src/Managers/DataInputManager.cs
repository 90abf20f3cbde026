/*
 * Exposes fit-result file handling as instance methods, each passing its arguments straight to
 * static FileHelper or ExcelHelper methods and returning their result unchanged; the class keeps
 * no state of its own.
 */
using DravoLio.Models.Persistent;
using DravoLio.Utilities.Helpers;
using NLog;
using System;

namespace DravoLio.Managers
{
    public class DataInputManager
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        public DataInputManager()
        {
        }
        public FitResultObject[] ParseFitResultFile(string inputFilePath)
        {
           return FileHelper.ParseFitResultFile(inputFilePath);
        }

        public string GetFitResultFile(FitResultObject[] dataObject, string fitFilePath) {
            return FileHelper.FitResultOutputCsvFile(dataObject, fitFilePath);
        }

        public string WriteIgnoreRuleFileStyle(FitResultObject[] dataObject, string fileName) {
            string tempFileBaseName = AppDomain.CurrentDomain.BaseDirectory;
            // The template path is built from the application base directory, so it does not
            // depend on the process's current working directory.
            string templateFileName = tempFileBaseName + @"\Views\Web\Output\fit.xlsx";
            // Only the short name derived from fileName is passed on.
            return ExcelHelper.WriteFitResultFile(templateFileName, dataObject, FileHelper.GetFileShortName(fileName));
        }
    }
}
