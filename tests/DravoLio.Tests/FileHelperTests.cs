using DravoLio.Models.Persistent;
using DravoLio.Utilities.Helpers;
using FileHelpers;
using NUnit.Framework;
using OfficeOpenXml;
using System;
using System.IO;
using System.Text;

namespace DravoLio.Tests
{
    /// <summary>
    /// Encoding detection used when the studio opens text files, and the NONMEM table reader.
    /// </summary>
    [TestFixture]
    public class FileHelperTests
    {
        [Test]
        public void Utf8WithoutBomIsDetectedFromTheFirstByte()
        {
            byte[] bytes = new UTF8Encoding(false).GetBytes("浓度,时间\n1,2\n");
            Assert.AreEqual(Encoding.UTF8, FileHelper.GetEncoding(new MemoryStream(bytes)));
        }

        [Test]
        public void ByteOrderMarksDecide()
        {
            Assert.AreEqual(Encoding.UTF8, FileHelper.GetEncoding(new MemoryStream(new byte[] { 0xEF, 0xBB, 0xBF, 0x41 })));
            Assert.AreEqual(Encoding.BigEndianUnicode, FileHelper.GetEncoding(new MemoryStream(new byte[] { 0xFE, 0xFF, 0x00, 0x41 })));
            // UTF-16 text whose first character is not "A", here "中".
            Assert.AreEqual(Encoding.BigEndianUnicode, FileHelper.GetEncoding(new MemoryStream(new byte[] { 0xFE, 0xFF, 0x4E, 0x2D })));
            Assert.AreEqual(Encoding.Unicode, FileHelper.GetEncoding(new MemoryStream(new byte[] { 0xFF, 0xFE, 0x2D, 0x4E })));

            // The data import's detector reads a file.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xFE, 0x2D, 0x4E });
            try
            {
                Assert.AreEqual(Encoding.Unicode, EncodingHelper.GetType(new FileStream(path, FileMode.Open, FileAccess.Read)));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Test]
        public void ListingSubdirectoriesKeepsThem()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(path, "run1"));
            File.WriteAllText(Path.Combine(path, "run1", "psn.lst"), "lst");
            try
            {
                CollectionAssert.AreEqual(new[] { "run1" }, Array.ConvertAll(FileHelper.GetSubDirectory(path), d => d.Name));
                Assert.IsTrue(File.Exists(Path.Combine(path, "run1", "psn.lst")));
            }
            finally
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// A NONMEM table is read with the engine FileHelper.ParseFitResultFile uses (that method
        /// itself shows a WPF message box on a missing file, so Mono cannot load it) and written
        /// into the fit.xlsx template as the spreadsheet document does.
        /// </summary>
        [Test]
        public void NonmemTableRowsReachTheSheet()
        {
            string name = Guid.NewGuid().ToString("N");
            string path = Path.Combine(Path.GetTempPath(), name + ".1.fit");
            File.WriteAllText(path, "TABLE NO.  1\n ID          TIME        DV          AMT\n  1.0000E+00  5.0000E-01  1.2300E+01  100\n");
            try
            {
                FitResultObject[] records = new FileHelperEngine<FitResultObject>().ReadFile(path);
                string xlsx = ExcelHelper.WriteFitResultFile(AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Output\fit.xlsx", records, name);
                using (ExcelPackage package = new ExcelPackage(new FileInfo(xlsx)))
                {
                    ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                    Assert.AreEqual("TIME", sheet.Cells[1, 2].Value);
                    Assert.AreEqual(0.5m, Convert.ToDecimal(sheet.Cells[2, 2].Value));
                    Assert.AreEqual(12.3m, Convert.ToDecimal(sheet.Cells[2, 3].Value));
                    // A value without an exponent is kept too.
                    Assert.AreEqual(100m, Convert.ToDecimal(sheet.Cells[2, 4].Value));
                }
                File.Delete(xlsx);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
