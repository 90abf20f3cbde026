/*
 * Holds helpers for a file explorer view. One checks whether an XML file contains a fixed set of
 * nm-prefixed run result elements. Another moves the process working directory up one level, and a
 * third switches hidden-file display in the shared application environment. The last finds the XML
 * file that sits beside a selected file. The methods keep no state of their own; only the
 * hidden-files switch touches shared state, through EnvironmentManager and the user environment
 * singleton.
 */
using System.IO;
using System.Xml;

using NLog;

using DravoLio.Managers;
using DravoLio.Models.EnvironmentService;
using DravoLio.Utilities.Helpers;

namespace DravoLio.Services.Logics
{
    public class ExplorerService : IExplorerService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public ExplorerService()
        {
        }

        /// <summary>
        /// Returns true only when each of the six elements occurs at least once anywhere under the
        /// root. GetElementsByTagName matches the qualified name as written, so the prefix must be
        /// exactly nm. A missing or malformed file makes Load throw instead of returning false.
        /// </summary>
        public bool ValidateNONMEMResultXmlFile(string path)
        {
            //validate existing xml tags
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            XmlNodeList start_datetime = root.GetElementsByTagName("nm:start_datetime");
            XmlNodeList control_stream = root.GetElementsByTagName("nm:control_stream");
            XmlNodeList _nmtran = root.GetElementsByTagName("nm:nmtran");
            XmlNodeList _nmonemn = root.GetElementsByTagName("nm:nonmem");
            XmlNodeList stop_datetime = root.GetElementsByTagName("nm:stop_datetime");
            XmlNodeList total_cputime = root.GetElementsByTagName("nm:total_cputime");
            if (start_datetime.Count > 0 && control_stream.Count > 0 &&
                _nmtran.Count > 0 && _nmonemn.Count > 0 &&
                stop_datetime.Count > 0 && total_cputime.Count > 0)
            {
                return true;
            }
            return false;
        }

        public void BackToPreviousDirectory(string path)
        {
            // For a root directory such as C:\ GetParent returns null, so the current directory is
            // set to the root itself.
            if (Directory.GetParent(path) == null)
            {
                Directory.SetCurrentDirectory(path);
            }
            else
            {
                Directory.SetCurrentDirectory(Directory.GetParent(path).FullName);
            }
        }

        /// <summary>
        /// Writes the flag into the application-wide environment before asking the user environment
        /// singleton to reapply global settings.
        /// </summary>
        public void UpdateShowHiddenFiles(bool flag)
        {
            EnvironmentManager.DravolioEnvironment.ShowHiddenFiles = flag;
            UserEnvironmentSingleton.GetInstance().UpdateGlobalApply();
        }

        /// <summary>
        /// Returns the path of an .xml file in the same directory as selectedPath, named with
        /// FileHelper's short name, or an empty string when no such file exists.
        /// </summary>
        public string GetXmlFilePathWithInLstDirectory(string selectedPath)
        {
            string targetPath = string.Empty;
            string parentDir = Path.GetDirectoryName(selectedPath);
            string fileShortName = FileHelper.GetFileShortName(selectedPath);
            // A forward slash joins the parts; Windows file APIs accept it next to backslash, so
            // File.Exists still resolves the path.
            string xmlPath = parentDir + @"/" + fileShortName + @".xml";
            if (File.Exists(xmlPath))
            {
                targetPath = xmlPath;
            }
            return targetPath;
        }
    }
}
