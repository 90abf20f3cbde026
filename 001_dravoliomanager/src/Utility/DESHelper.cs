/*
 * Encrypts and decrypts strings with DES, storing the cipher bytes as uppercase hex. Both methods
 * derive the key and IV from the key string in the same way, so a value decrypts only with the
 * exact key string used to encrypt it. Text is converted with Encoding.Default, so both sides must
 * share the system code page. Null or empty input returns an empty string without touching the
 * cipher.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace dravolio_manager.Utility
{
    public static class DESHelper
    {
        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="targetValue"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Encrypt(string targetValue, string key)
        {
            if (string.IsNullOrEmpty(targetValue))
            {
                return string.Empty;
            }
            StringBuilder ret = new StringBuilder();
            // The provider's defaults are CBC mode with PKCS7 padding: a 5-byte input becomes one
            // 8-byte block, which is 16 hex characters.
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.Default.GetBytes(targetValue);
            // HashPasswordForStoringInConfigFile returns the hash as uppercase hex. The key's MD5
            // hex is cut to 8 characters and hashed again with SHA1, and the first 8 hex
            // characters of that become the 8 ASCII bytes of the 64-bit DES key.
            DES.Key = ASCIIEncoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8), "sha1").Substring(0, 8));
            // The IV takes the same first step but uses MD5 for the second hash, so key and IV
            // differ while both depend only on the key string.
            DES.IV = ASCIIEncoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8), "md5").Substring(0, 8));
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, DES.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            foreach (byte b in ms.ToArray())
            {
                // X2 writes two hex digits per byte, so the output is twice the cipher length,
                // which Decrypt's pairing depends on.
                ret.AppendFormat("{0:X2}", b);
            }
            return ret.ToString();
        }
        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="targetValue"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Decrypt(string targetValue, string key)
        {
            if (string.IsNullOrEmpty(targetValue))
            {
                return string.Empty;
            }

            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            int len;
            // Integer division drops a trailing odd character; a pair that is not hex makes
            // Convert.ToInt32 throw.
            len = targetValue.Length / 2;
            byte[] inputByteArray = new byte[len];
            int x, i;
            for (x = 0; x < len; x++)
            {
                i = Convert.ToInt32(targetValue.Substring(x * 2, 2), 16);
                inputByteArray[x] = (byte)i;
            }

            // Must match Encrypt's derivation exactly, or the bytes will not decrypt to the
            // original text.
            DES.Key = ASCIIEncoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8), "sha1").Substring(0, 8));
            DES.IV = ASCIIEncoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8), "md5").Substring(0, 8));
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, DES.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // Removes the padding; a wrong key or altered data normally fails here with a
            // CryptographicException.
            cs.FlushFinalBlock();
            return Encoding.Default.GetString(ms.ToArray());
        }
    }
}
