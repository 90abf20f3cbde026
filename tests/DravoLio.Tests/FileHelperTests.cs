using DravoLio.Utilities.Helpers;
using NUnit.Framework;
using System.IO;
using System.Text;

namespace DravoLio.Tests
{
    /// <summary>
    /// Encoding detection used when the studio opens text files.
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
        }
    }
}
