using DravoLio.Utilities.Commons;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Keeps the lists of recently opened files and projects that the header menus show. Each list
    /// lives in its own XML file in the user's DravoLio-Studio folder, one file element per path,
    /// newest first, without duplicates and with at most MAX_RECENT_COUNT entries.
    /// </summary>
    public class RecentFileHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Longest list kept; older entries are dropped when a new one is added.
        /// </summary>
        private const int MAX_RECENT_COUNT = 10;

        private static string _recentFilePath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\" + Constants.RECENT_GLOABL_FILENAME;
        private static string _recentProjectFilePath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\" + Constants.RECENT_GLOABL_PROJ_FILENAME;

        /// <summary>
        /// Recently opened files, newest first.
        /// </summary>
        public static ObservableCollection<string> GetRecentFileLines()
        {
            return new ObservableCollection<string>(ReadLines(_recentFilePath));
        }

        /// <summary>
        /// Recently opened projects, newest first.
        /// </summary>
        public static ObservableCollection<string> GetRecentProjFileLines()
        {
            return new ObservableCollection<string>(ReadLines(_recentProjectFilePath));
        }

        /// <summary>
        /// Puts the file at the top of the recent-files list, removing an older entry of the same
        /// path (compared without case, as Windows paths are).
        /// </summary>
        public static void UpdateRecentFileLines(string filePath)
        {
            AddLine(_recentFilePath, filePath);
        }

        /// <summary>
        /// Puts the project file at the top of the recent-projects list, in the same way as
        /// UpdateRecentFileLines.
        /// </summary>
        public static void UpdateRecentProjFileLines(string projectFilePath)
        {
            AddLine(_recentProjectFilePath, projectFilePath);
        }

        /// <summary>
        /// Removes the path from both lists. Callers use it for any file that no longer exists,
        /// whether it is a project or not, so neither list keeps a dead entry.
        /// </summary>
        public static void RemoveRecentProjeFileLine(string filePath)
        {
            RemoveLine(_recentProjectFilePath, filePath);
            RemoveLine(_recentFilePath, filePath);
        }

        private static void AddLine(string listFilePath, string filePath)
        {
            List<string> lines = ReadLines(listFilePath);
            lines.RemoveAll(line => string.Equals(line, filePath, StringComparison.OrdinalIgnoreCase));
            lines.Insert(0, filePath);
            WriteLines(listFilePath, lines.Take(MAX_RECENT_COUNT));
        }

        private static void RemoveLine(string listFilePath, string filePath)
        {
            List<string> lines = ReadLines(listFilePath);
            if (lines.RemoveAll(line => string.Equals(line, filePath, StringComparison.OrdinalIgnoreCase)) > 0)
            {
                WriteLines(listFilePath, lines);
            }
        }

        /// <summary>
        /// A missing or unreadable list file gives an empty list; the error is only logged.
        /// </summary>
        private static List<string> ReadLines(string listFilePath)
        {
            List<string> lines = new List<string>();
            try
            {
                if (File.Exists(listFilePath))
                {
                    XDocument document = XDocument.Load(listFilePath);
                    foreach (XElement element in document.Root.Elements("file"))
                    {
                        lines.Add((string)element.Attribute("path"));
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
            return lines;
        }

        /// <summary>
        /// Writes &lt;recent&gt;&lt;file path="..."/&gt;...&lt;/recent&gt;, creating the folder if needed.
        /// A failed write is only logged, so the menus never stop the caller.
        /// </summary>
        private static void WriteLines(string listFilePath, IEnumerable<string> lines)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(listFilePath));
                XDocument document = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                    new XElement("recent", lines.Select(line => new XElement("file", new XAttribute("path", line)))));
                document.Save(listFilePath);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
        }
    }
}
