/*
 * Turns strings into fixed-length lowercase hex digests. GetMd5Hash hashes a string directly.
 * Encrypt DES-encrypts a string with a key and IV derived from a second string, then passes the
 * uppercase hex of the ciphertext through GetMd5Hash. Encrypt's result is therefore always 32 hex
 * characters and cannot be decrypted back.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DravoLio.Utilities.Helpers
{
    public static class DESHelper
    {
        public static string GetMd5Hash(string input)
        {
            MD5 md5Hash = new MD5CryptoServiceProvider();

            // Bytes come from the system default code page, so the same text can hash differently
            // on machines with different code pages.
            byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
                sBuilder.Append(data[i].ToString("x2"));//16进制
            return sBuilder.ToString();
        }
        /// <summary>
        /// 用字符串生成密匙和初试化向量做DES加密,返回加密后的结果
        /// </summary>
        /// <param name="targetValue">需要加密的字符串</param>
        /// <param name="key">加密因子</param>
        public static string Encrypt(string targetValue, string key)
        {

            // Null or empty input gives an empty string, not a digest.
            if (string.IsNullOrEmpty(targetValue))
                return string.Empty;
            StringBuilder strBder = new StringBuilder();

            DESCryptoServiceProvider desCrypt = new DESCryptoServiceProvider();

            byte[] inData = System.Text.Encoding.Default.GetBytes(targetValue);

            // HashPasswordForStoringInConfigFile returns uppercase hex. The key is the first 8
            // characters of the SHA1 of the first 8 characters of the key's MD5, read as ASCII,
            // which gives the 8 bytes DES needs. The IV repeats this with MD5 as the second hash.
            desCrypt.Key = Encoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8), "sha1").Substring(0, 8));
            desCrypt.IV = Encoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8), "md5").Substring(0, 8));

            //输出流对象
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, desCrypt.CreateEncryptor(), CryptoStreamMode.Write);

            //从加密流中将结果写入到输出流中
            //注意先写到缓冲区里，写满之后再向流里写
            cStream.Write(inData, 0, inData.Length);
            cStream.FlushFinalBlock();

            byte[] retB = mStream.ToArray();
            foreach (byte item in retB)
            {
                strBder.AppendFormat("{0:X2}", item);
            }

            return GetMd5Hash(strBder.ToString());

        }
    }
}
