/*
 * Computes MD5 digests as 32 uppercase hex characters, one for a file's content and one for a
 * string's bytes in the system default code page. Either method returns null instead of throwing
 * when anything fails, such as a missing file or a null string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DravoLio.Utilities.Helpers
{
    public static class MD5Helper
    {
        /// <summary>
        /// 对文件做ＭＤ５加密，返回加密后的字符串
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public static string GetFileMD5Hash(string pathName)
        {
            string strResult = "";
            string strHashData = "";
            FileStream fs = null;
            MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();
            try
            {
                byte[] arrbytHashValue;
                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing.
                fs = new FileStream(pathName,
                    System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                //计算指定Stream对象的哈希值
                arrbytHashValue = m5.ComputeHash(fs);
                fs.Close();
                //由以连字符分隔的十六进制对构成的String，其中每一对表示value 中对应的元素；例如“F-2C-4A”
                strHashData = System.BitConverter.ToString(arrbytHashValue);
                //替换－
                strHashData = strHashData.Replace("-", "");
                strResult = strHashData;
            }
            //对I/O异常捕捉
            catch (System.Exception)
            {
                return null;
            }
            return strResult;
        }

        //对字符串进行MD5加密
        public static string GetStringMD5Hash(string str)
        {
            string strResult = "";
            string strHashData = "";

            MD5 m5 = new MD5CryptoServiceProvider();
            try
            {
                // The output is uppercase, unlike DESHelper.GetMd5Hash, which gives lowercase for
                // the same bytes, so the two results are not equal strings.
                byte[] arrbytHashValue = m5.ComputeHash(System.Text.Encoding.Default.GetBytes(str));
                strHashData = System.BitConverter.ToString(arrbytHashValue);
                strHashData = strHashData.Replace("-", "");
                strResult = strHashData;
            }
            catch (System.Exception)
            {
                return null;
            }
            return strResult;
        }
    }
}
