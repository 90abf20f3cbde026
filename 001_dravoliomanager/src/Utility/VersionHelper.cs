/*
 * Collects version strings for an installed application, its ebt component and ebt modules, and
 * the running manager, and provides MD5 hex digests for files and strings. The text-file readers
 * build paths from Commons.AppDirectory, open the file, read only its first line and pull out a
 * digit pattern with a regex. Every failure on the way yields an empty string. The release-line
 * methods read file version resources instead. GetHigherVersion compares two such strings, and the
 * methods share no state and need no call order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace dravolio_manager.Utility
{
    public static class VersionHelper
    {
        public static String GetAppVersion()
        {
            String versionString = "";
            // An empty string is returned if the directory is missing, the file cannot be opened,
            // the file has no first line, or that line has no match.
            if (Directory.Exists(Commons.AppDirectory))
            {
                StreamReader txt;
                try
                {
                    txt = new StreamReader(Commons.AppDirectory + "\\VersionConfig");
                }
                catch
                {
                    txt = null;
                }
                if (txt != null)
                {
                    string tmp;
                    using (txt)
                    {
                        tmp = txt.ReadLine();
                    }
                    if (tmp != null)
                    {
                        Regex reg = new Regex(@"(\d)+.(\d)+.(\d)+.(\d)+");
                        Match match = reg.Match(tmp);

                        if (match.Success)
                        {
                            versionString = match.Value;
                        }
                    }
                }
            }

            return versionString;
        }
        public static String GetAppReleaseLine()
        {
            string LocationFilePath = Commons.AppDirectory + "\\DravoLio.exe";
            // GetVersionInfo throws if DravoLio.exe is absent. FileVersion comes from the file's
            // version resource and can be null.
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(LocationFilePath);
            string FileVersion = info.FileVersion;
            return FileVersion;
        }
        public static String GetManagerVersion()
        {
            // This is the assembly version of the code running this method. It is not the file
            // version that GetManagerReleaseLine reads from the entry assembly, so the two can
            // differ.
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            Version version = asm.GetName().Version;
            return version.ToString();
        }

        public static String GetManagerReleaseLine()
        {
            string LocationFilePath = Assembly.GetEntryAssembly().Location;
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(LocationFilePath);
            string FileVersion = info.FileVersion;
            return FileVersion;
        }

        public static String GetEbtVersion()
        {
            String versionString = "";

            if (Directory.Exists(Commons.AppDirectory))
            {
                StreamReader txt;
                try
                {
                    txt = new StreamReader(Commons.AppDirectory + "\\ebt\\version.ini");
                }
                catch
                {
                    txt = null;
                }
                if (txt != null)
                {
                    string tmp;
                    using (txt)
                    {
                        tmp = txt.ReadLine();
                    }
                    if (tmp != null)
                    {
                        // Unlike the app and module readers, ebt's version.ini uses a three-group
                        // pattern, such as 2.0.1.
                        Regex reg = new Regex(@"(\d)+.(\d)+.(\d)+");
                        Match match = reg.Match(tmp);

                        if (match.Success)
                        {
                            versionString = match.Value;
                        }
                    }
                }
            }
            return versionString;
        }

        public static String GetModuleVersion(string moduleName)
        {
            String versionString = "";

            if (Directory.Exists(Commons.AppDirectory))
            {
                StreamReader txt;
                try
                {
                    // The module name is placed directly into the path
                    // ebt\lib\<moduleName>\version.ini.
                    txt = new StreamReader(Commons.AppDirectory+"\\ebt\\lib\\"+ moduleName + "\\version.ini");
                }
                catch
                {
                    txt = null;
                }
                if (txt != null)
                {
                    string tmp;
                    using (txt)
                    {
                        tmp = txt.ReadLine();
                    }
                    if (tmp != null)
                    {
                        Regex reg = new Regex(@"(\d)+.(\d)+.(\d)+.(\d)+");
                        Match match = reg.Match(tmp);

                        if (match.Success)
                        {
                            versionString = match.Value;
                        }
                    }
                }
            }
            return versionString;
        }

        public static String GetHigherVersion(string version1,string version2)
        {
            // version1 is the fallback. It is returned when neither string matches the format,
            // when the parts counts differ, or when all parts are equal.
            string result = version1;

            Regex versionFormat = new Regex(@"(\d)+.(\d)+.(\d)+(.(\d)+)?");
            if (versionFormat.Match(version1).Success && !versionFormat.Match(version2).Success)
            {
                result = version1;
            }
            if (!versionFormat.Match(version1).Success && versionFormat.Match(version2).Success)
            {
                result = version2;
            }

            if (versionFormat.Match(version1).Success && versionFormat.Match(version2).Success)
            {
                // Parts are compared numerically, not as text. For "1.2.10" against "1.2.9", the
                // first two parts are equal, then 10 > 9, so version1 is returned.
                string[] version1Split = version1.Split('.');
                string[] version2Split = version2.Split('.');

                if (version1Split.Length == version2Split.Length)
                {
                    for (int i = 0; i < version1Split.Length; i++)
                    {
                        if (int.Parse(version1Split[i]) == int.Parse(version2Split[i]))
                        {
                            continue;
                        }
                        else
                        {
                            if (int.Parse(version1Split[i]) > int.Parse(version2Split[i]))
                            {
                                result = version1;
                                break;
                            }
                            else
                            {
                                result = version2;
                                break;
                            }
                        }
                    }
                }

            }

            return result;
        }

        public static String getMD5Hash(string pathName)
        {
            string sMD5 = "";
            string sHashCode = "";
            byte[] hash;
            FileStream fs = null;
            System.Security.Cryptography.MD5CryptoServiceProvider MD5CSP =
                new System.Security.Cryptography.MD5CryptoServiceProvider();

            // calculate MD5 hash from stream and get hex representation
            try
            {
                // FileShare.ReadWrite lets the file be hashed while other processes hold it open
                // for writing.
                fs = new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                hash = MD5CSP.ComputeHash(fs);
                fs.Close();
                sHashCode = BitConverter.ToString(hash);
                // BitConverter gives "AB-CD-..." in uppercase. Removing the dashes leaves a
                // 32-character uppercase hex string.
                sHashCode = sHashCode.Replace("-", "");
                sMD5 = sHashCode;
            }
            catch (System.Exception)
            {
                // Any failure, including a missing file or denied access, is reported as null
                // rather than an empty string.
                return null;
            }


            return sMD5;
        }

        public static string MD5Encrypt(string password, int bit = 32)
        {

            System.Security.Cryptography.MD5CryptoServiceProvider MD5CSP =

     new System.Security.Cryptography.MD5CryptoServiceProvider();

            // The bytes depend on Encoding.Default, so non-ASCII input can hash differently where
            // the default encoding differs.
            byte[] result = MD5CSP.ComputeHash(System.Text.Encoding.Default.GetBytes(password));

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (var item in result)
            {

                // "x2" gives two lowercase hex digits per byte, so the 16-byte digest becomes 32
                // characters. This is lowercase, unlike getMD5Hash.
                sb.Append(item.ToString("x2"));

            }


            // The 16-character form is the middle of the 32-character hex string, characters 8
            // through 23. Any bit value other than 16 or 32 returns an empty string.
            if (bit == 16) return sb.ToString().Substring(8, 16);

            else if (bit == 32) return sb.ToString();

            else return string.Empty;

        }
    }
}
