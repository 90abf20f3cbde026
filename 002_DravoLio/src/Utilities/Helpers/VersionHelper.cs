using DravoLio.Utilities.Commons;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Version of the running studio, the newest version on the update server, and the comparison
    /// of the two. The server publishes Common.RemoteVersionUrl, an XML file that this class
    /// reads as:
    /// &lt;version&gt;1.3.0.0&lt;/version&gt; (first such element anywhere in the file) and
    /// &lt;changelog key="app|pk|be"&gt;URL of the update log&lt;/changelog&gt; elements; a changelog
    /// without key is the application's ("app").
    /// </summary>
    public class VersionHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Version of the server's release and the addresses of its update logs.
        /// </summary>
        public class RemoteVersionInfo
        {
            /// <summary>
            /// string.Empty when the server could not be reached or sent no version.
            /// </summary>
            public string Version { get; internal set; }

            /// <summary>
            /// Update log address by product key ("app", "pk", "be").
            /// </summary>
            public Dictionary<string, string> Logs { get; private set; }

            internal RemoteVersionInfo()
            {
                Version = string.Empty;
                Logs = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Numeric version of the running studio, "major.minor.build.revision".
        /// </summary>
        public static string LocalVersion
        {
            get { return Common.DravolioVersionOnlyNumber; }
        }

        /// <summary>
        /// Reads the update server's version file. A failure is logged and gives a
        /// RemoteVersionInfo whose Version is string.Empty.
        /// </summary>
        public static RemoteVersionInfo RemoteVersion
        {
            get { return ReadRemoteVersion(Common.RemoteVersionUrl); }
        }

        /// <summary>
        /// Compares two dotted versions number by number; a missing or non-numeric part counts as
        /// 0, so "1.2" equals "1.2.0.0" and null equals "". Returns a negative number when
        /// version1 is older, 0 when equal, a positive number when version1 is newer.
        /// </summary>
        public static int CompareVersion(string version1, string version2)
        {
            int[] parts1 = SplitVersion(version1);
            int[] parts2 = SplitVersion(version2);
            int length = Math.Max(parts1.Length, parts2.Length);
            for (int i = 0; i < length; i++)
            {
                int part1 = i < parts1.Length ? parts1[i] : 0;
                int part2 = i < parts2.Length ? parts2[i] : 0;
                if (part1 != part2)
                {
                    return part1 < part2 ? -1 : 1;
                }
            }
            return 0;
        }

        private static int[] SplitVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return new int[0];
            }
            return version.Split('.').Select(part =>
            {
                int number;
                return int.TryParse(part, out number) ? number : 0;
            }).ToArray();
        }

        private static RemoteVersionInfo ReadRemoteVersion(string url)
        {
            RemoteVersionInfo remoteVersion = new RemoteVersionInfo();
            try
            {
                XDocument document = XDocument.Load(url);
                XElement versionElement = document.Descendants("version").FirstOrDefault();
                if (versionElement == null)
                {
                    _logger.Error("更新服务器的版本文件中没有 version: " + url);
                    return remoteVersion;
                }
                foreach (XElement changelog in document.Descendants("changelog"))
                {
                    string key = (string)changelog.Attribute("key") ?? "app";
                    remoteVersion.Logs[key] = changelog.Value.Trim();
                }
                remoteVersion.Version = versionElement.Value.Trim();
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
            return remoteVersion;
        }
    }
}
