/*
 * Guesses a file's text encoding from its bytes. It picks UTF-8 if the whole content is valid
 * UTF-8 or starts with the UTF-8 byte order mark, then UTF-16 big or little endian by byte order
 * mark, and GB2312 otherwise.
 */
using System;
using System.IO;
using System.Text;

namespace DravoLio.Utilities.Helpers
{
    public class EncodingHelper
    {
        //自动检测文件编码方式
        //根据二进制流的前几个字节判断编码方式
        public static Encoding GetType(FileStream fs)
        {
            Encoding encoding = Encoding.Default;
            BinaryReader r = new BinaryReader(fs, Encoding.Default);
            int i;
            int.TryParse(fs.Length.ToString(), out i);
            // Reads the whole file from the stream's current position. An empty file passes
            // IsUTF8Bytes and is reported as UTF-8 without ss[0] being read.
            byte[] ss = r.ReadBytes(i);
            if (IsUTF8Bytes(ss) || (ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
            {
                encoding = Encoding.UTF8;
            }
            else if (ss[0] == 0xFE && ss[1] == 0xFF)
            {
                encoding = Encoding.BigEndianUnicode;
            }
            else if (ss[0] == 0xFF && ss[1] == 0xFE)
            {
                encoding = Encoding.Unicode;
            }
            else
            {
                encoding = Encoding.GetEncoding("gb2312");
            }
            // Closing the reader also closes fs.
            r.Close();
            return encoding;
        }
        private static bool IsUTF8Bytes(byte[] data)
        {
            int charByteCounter = 1;
            byte curByte;
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        // Counts the lead byte's high 1 bits. For example, 0xE4 (11100100) shifts
                        // to 0xC8 and then 0x90 before a 0 bit, giving 3, so two bytes of the form
                        // 10xxxxxx must follow. A lone 10xxxxxx byte leaves the count at 1 and is
                        // rejected.
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // Input that ends inside a multi-byte sequence throws instead of returning false.
            if (charByteCounter > 1)
            {
                throw new Exception("非预期的byte格式");
            }
            return true;
        }
    }
}
