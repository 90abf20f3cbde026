/*
 * Decides whether a newer server version should be offered, reads news rows from SQLite, and saves
 * and restores the editor and data workspace of a project zip. Exit rewrites the OpenedFiles and
 * WorkingDirectory components of the archive's workspace.xml from two dictionaries keyed by a
 * workspace number, and OpenProjectFile reads the same components back into dictionaries of that
 * shape. When a listed path can't be resolved, OpenProjectFile extracts the file from the
 * archive's data folder instead. ValidateProjectFile checks the structure of workspace.xml and
 * manifest.xml inside the archive. All archive access goes through EnvironmentManager.ZipFilePath,
 * so it must point to the project zip before any of these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Xml;
using DravoLio.Utilities.Helpers;
using DravoLio.Models.EnvironmentService;
using DravoLio.Managers;
using System.IO.Compression;

namespace DravoLio.Services.Logics
{
    public class MainService : ServiceBase, IMainService
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns true only when the server reports a version, the local version is older than it,
        /// and the user has not skipped that version or a later one. For example, local 1.0, server
        /// 1.2 and skip 1.2 give false, while skip 1.1 or an empty skip gives true.
        /// </summary>
        public bool ValidateUpdateServerVersion()
        {
            //Declare result
            bool result = false;

            //The variables of version are saved in code.
            string currentVersion = VersionHelper.LocalVersion;
            // An empty server Version skips all checks below, so the method returns false.
            string serverVersion = VersionHelper.RemoteVersion.Version;

            //If the version is existed in server.
            if (serverVersion != string.Empty)
            {
                //Get skip version number in config.json.
                string skipVersion = UserEnvironmentSingleton.ConfigJson["version"]["skip"].ToString();

                //If the version of code is less than the version in server.
                if (VersionHelper.CompareVersion(currentVersion, serverVersion) < 0)
                {
                    //If user has skipped the update version in last time and the version number 
                    //is the same with server.
                    if (skipVersion != "" && VersionHelper.CompareVersion(skipVersion, serverVersion) >= 0)
                    {
                        // A skip version equal to or newer than the server's suppresses the update
                        // prompt.
                        return result;
                    }

                    result = true;
                }     
            }

            return result;
        }

        /// <summary>
        /// Get news list.
        /// </summary>
        public List<object[]> GetNewsList()
        {
            // Each call does its own open, read and close of the SQLite store, so no connection is
            // kept between calls.
            SQLiteHelper.InitSqlite();
            List<object[]> newsList = SQLiteHelper.GetAllData();
            SQLiteHelper.UninitSqlite();
            return newsList;
        }

        /// <summary>
        /// Exit This Application,
        /// Save current workspace to ZipFile which is selected as project file.
        /// </summary>
        public void Exit(Dictionary<int, List<string>> editorOpenedDocumentDic, Dictionary<int, List<string>> inputOpenedDocumentDic)
        {
            // When the shared clear-workflow flag is set, nothing is written back to the project
            // archive.
            if (!Utilities.Commons.Common.IsClearWorkflowFlag)
            {
                // A missing dictionary also skips saving, because UpdateWorkspaceXml enumerates
                // both of them.
                if (editorOpenedDocumentDic == null || inputOpenedDocumentDic == null)
                {
                    return;
                }

                //If it is project mode, the last opened direction is means the directory of project file.
                string workingDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                // workspace.xml is loaded from the archive, edited in memory by UpdateWorkspaceXml
                // and then written back with Save, so both calls must use the same ZipFilePath and
                // entry name.
                XDocument workspaceDocument = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath,
                    "workspace.xml");

                // In project mode the stored directory is the folder holding the zip, for example
                // C:\work\proj.zip stores C:\work; otherwise the environment's default working
                // directory is kept.
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    workingDirectory = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);
                }

                UpdateWorkspaceXml(workspaceDocument, editorOpenedDocumentDic, inputOpenedDocumentDic, workingDirectory);
                ProjectHelper.GetInstance().Save(EnvironmentManager.ZipFilePath, "workspace.xml", workspaceDocument);
            }
        }

        /// <summary>
        /// Replaces the file lists of the editor and data workspaces inside the OpenedFiles
        /// component and writes the working directory into the WorkingDirectory component.
        /// Components or workspaces that are absent are left alone, and nothing new is created.
        /// </summary>
        private void UpdateWorkspaceXml(XDocument workspaceDocument, Dictionary<int, List<string>> editorOpenedDocumentDic,
            Dictionary<int, List<string>> inputOpenedDocumentDic, string workingDirectory)
        {
            int editorWorkspaceNumber = 0;
            List<string> editorOpenedDocumentList = new List<string>();

            int dataWorkspaceNumber = 0;
            List<string> dataOpenedDocumentList = new List<string>();

            // Only the last entry enumerated is kept. An empty dictionary leaves the number at 0
            // and the list empty, which clears the saved list below.
            foreach (KeyValuePair<int, List<string>> openedDocument in editorOpenedDocumentDic)
            {
                editorWorkspaceNumber = openedDocument.Key;
                editorOpenedDocumentList = openedDocument.Value;
            }

            foreach (KeyValuePair<int, List<string>> openedDocument in inputOpenedDocumentDic)
            {
                dataWorkspaceNumber = openedDocument.Key;
                dataOpenedDocumentList = openedDocument.Value;
            }

            //Get the opened files component.
            var openedFilesComponent = from component in workspaceDocument.Root.Elements("component")
                                       where component.Attribute("name").Value == "OpenedFiles"
                                       select component;
            
            // Only the first matching component and the first matching workspace element are
            // edited.
            if (openedFilesComponent.Count() > 0)
            {
                XElement openedFileElement = openedFilesComponent.FirstOrDefault();

                //Control scripts.
                var controlWorkspaceElement = from edit in openedFileElement.Elements("workspace")
                                             where edit.Attribute("name").Value == "editor"
                                             select edit;

                if (controlWorkspaceElement.Count() > 0)
                {
                    XElement element = controlWorkspaceElement.FirstOrDefault();
                    XElement fileList = element.Element("list");
                    // Old file nodes are removed so that the list holds exactly the documents
                    // passed in, in their order.
                    if (fileList.HasElements)
                    {
                        fileList.RemoveNodes();
                    }

                    foreach (string fileName in editorOpenedDocumentList)
                    {
                        // abs-path keeps the full path and rel-path keeps what
                        // FileHelper.GetFileName returns for it; OpenProjectFile later uses
                        // rel-path to locate the copy under the archive's data folder.
                        XElement tempElement = new XElement("file",
                            new XAttribute("abs-path", fileName),
                            new XAttribute("rel-path", FileHelper.GetFileName(fileName)));

                        //Add file node to workspace.
                        fileList.Add(tempElement);
                    }

                    //Set the number of opened editorOpen document.
                    element.Element("property").Attribute("value").SetValue(editorWorkspaceNumber.ToString());
                }

                //Data files.
                var dataWorkspaceElement = from data in openedFileElement.Elements("workspace")
                                          where data.Attribute("name").Value == "data"
                                          select data;

                // The data workspace is handled the same way as the editor workspace, using the
                // key and list taken from the input dictionary.
                if (dataWorkspaceElement.Count() > 0)
                {
                    XElement element = dataWorkspaceElement.FirstOrDefault();
                    XElement fileList = element.Element("list");
                    if (fileList.HasElements)
                    {
                        fileList.RemoveNodes();
                    }

                    foreach (string fileName in dataOpenedDocumentList)
                    {
                        XElement tempElement = new XElement("file",
                            new XAttribute("abs-path", fileName),
                            new XAttribute("rel-path", FileHelper.GetFileName(fileName)));

                        //Add file node to workspace.
                        fileList.Add(tempElement);
                    }

                    //Set the number of opened data document.
                    element.Element("property").Attribute("value").SetValue(dataWorkspaceNumber.ToString());
                }
            }

            //Get the last opened folder.
            var lastOpenedFolderComponent = from component in workspaceDocument.Root.Elements("component")
                                            where component.Attribute("name").Value == "WorkingDirectory"
                                            select component;

            // The working directory is written only if the WorkingDirectory component already
            // exists.
            if (lastOpenedFolderComponent.Count() > 0)
            {
                lastOpenedFolderComponent.FirstOrDefault().Element("property").Attribute("value").SetValue(workingDirectory);
            }
        }

        /// <summary>
        /// Validate whether current DravoLio project Zip File is generated by this application.
        /// </summary>
        public bool ValidateProjectFile()
        {
            // Starts as true, so an archive with neither workspace.xml nor manifest.xml passes;
            // only a failed structure check makes it false.
            bool validateResult = true;

            //Validate file integration.
            using (ZipArchive archive = ZipFile.Open(EnvironmentManager.ZipFilePath, ZipArchiveMode.Read))
            {
                // ZipArchiveEntry.Name is the file name without its folder, so an entry with that
                // name in any folder of the archive is checked. The loop stops at the first entry
                // that fails.
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.Name == "workspace.xml")
                    {
                        //Validate the structure of Workspace.xml. Use DocumentElement because there is default Root in xml depended on codes.
                        using (Stream stream = entry.Open())
                        {
                            // Malformed XML makes XmlDocument.Load throw, and nothing here catches
                            // it, so the exception reaches the caller instead of a false result.
                            validateResult = ValidateWorkspaceXml(stream);
                        }

                        if (!validateResult)
                        {
                            break;
                        }
                    }

                    if (entry.Name == "manifest.xml")
                    {
                        using (Stream stream = entry.Open())
                        {
                            validateResult = ValidateManifestXml(stream);
                        }

                        if (!validateResult)
                        {
                            break;
                        }
                    }
                }
            }

            return validateResult;
        }

        /// <summary>
        /// Read the opened files and the last working directory from the project file.
        /// </summary>
        public void OpenProjectFile(out string workingDirectory, out Dictionary<int, List<string>> editorOpenedFiles, out Dictionary<int, List<string>> inputOpenedFiles)
        {
            // The out values default to an empty directory and empty dictionaries, which the
            // caller receives when the components are absent.
            XDocument workspaceDocument = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath,
                "workspace.xml");

            workingDirectory = string.Empty;
            editorOpenedFiles = new Dictionary<int, List<string>>();
            inputOpenedFiles = new Dictionary<int, List<string>>();

            // Each dictionary gets at most one entry, keyed by the number stored in the
            // workspace's property element, which is the shape UpdateWorkspaceXml writes.
            int editorOpenNumber = 0;
            List<string> editorOpenFileList = null;
            int dataOpenNumber = 0;
            List<string> dataOpenFileList = null;

            //Get the opened files component.
            var openedFilesComponent = from component in workspaceDocument.Root.Elements("component")
                                       where component.Attribute("name").Value == "OpenedFiles"
                                       select component;

            //Get the opened files list.
            if (openedFilesComponent.Count() > 0)
            {
                XElement openedFileElement = openedFilesComponent.FirstOrDefault();

                //Compatible with  the old workspace.
                //Save Control scripts.Get the scripts.
                var controlWorkspaceElement = from edit in openedFileElement.Elements("workspace")
                                              where edit.Attribute("name").Value == "editor"
                                              select edit;
                if (controlWorkspaceElement.Count() > 0)
                {
                    XElement element = controlWorkspaceElement.FirstOrDefault();
                    string editorOpenNumberStr;

                    //The rel-path files have priority than abs-path files.
                    if (element.Element("list").HasElements)
                    {
                        // The list is created only when the XML list has child nodes, so an empty
                        // XML list adds no dictionary entry at all.
                        editorOpenFileList = new List<string>();
                        foreach (XElement node in element.Element("list").Elements())
                        {
                            // When the helper resolves nothing from the node's attributes, the
                            // file is taken out of the archive's data folder and placed next to
                            // the zip.
                            string openFileName = LinqToXmlHelper.GetRealPathWithElementAttrs(node);
                            if (string.IsNullOrEmpty(openFileName))
                            {
                                string absPathAttrs = node.Attribute("abs-path").Value;
                                string relPathAttrs = node.Attribute("rel-path").Value;
                                // Only the file-name part of rel-path is kept for the target. For
                                // example, rel-path sub/a.ctl with the zip in C:\proj extracts
                                // data/sub/a.ctl to C:\proj\a.ctl.
                                string extractPath = Path.Combine(Path.GetDirectoryName(EnvironmentManager.ZipFilePath), Path.GetFileName(relPathAttrs));

                                bool result = ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + relPathAttrs,
                                    extractPath);
                                // A failed extraction drops this node and moves on to the next
                                // one.
                                if (!result)
                                {
                                    continue;
                                }

                                // The extracted copy is preferred when it exists on disk;
                                // otherwise the helper is asked again.
                                openFileName = FileHelper.FileExists(extractPath) ? extractPath : LinqToXmlHelper.GetRealPathWithElementAttrs(node);
                                if (string.IsNullOrEmpty(openFileName))
                                {
                                    continue;
                                }
                            }

                            //Only save ctl, mod and masjson files.
                            string fileExtensionName = FileHelper.GetScriptFileSuffix(openFileName);
                            if (fileExtensionName.Equals(".ctl") || fileExtensionName.Equals(".mod")
                                || fileExtensionName.Equals(".masjson"))
                            {
                                // A script whose extension matches is still dropped when it no
                                // longer exists on disk.
                                if (FileHelper.FileExists(openFileName))
                                {
                                    editorOpenFileList.Add(openFileName);
                                }
                            }
                        }
                    }

                    // Convert.ToInt32 throws on a non-numeric value; an empty value leaves the
                    // number at 0.
                    editorOpenNumberStr = element.Element("property").Attribute("value").Value;
                    if (!string.IsNullOrEmpty(editorOpenNumberStr))
                    {
                        editorOpenNumber = Convert.ToInt32(editorOpenNumberStr);
                    }

                    // No entry is added when the XML list had no child nodes, so the dictionary
                    // stays empty.
                    if(editorOpenFileList!=null)
                        editorOpenedFiles.Add(editorOpenNumber, editorOpenFileList);
                }


                //Save Data files.
                var dataWorkspaceElement = from data in openedFileElement.Elements("workspace")
                                           where data.Attribute("name").Value == "data"
                                           select data;
                if (dataWorkspaceElement.Count() > 0)
                {
                    XElement element = dataWorkspaceElement.FirstOrDefault();
                    string dataOpenNumberStr;

                    //The rel-path files have priority than abs-path files.
                    if (element.Element("list").HasElements)
                    {
                        // Paths are resolved and extracted exactly as for the editor list; only
                        // the file filter below differs.
                        dataOpenFileList = new List<string>();
                        foreach (XElement node in element.Element("list").Elements())
                        {
                            string openFileName = LinqToXmlHelper.GetRealPathWithElementAttrs(node);
                            if (string.IsNullOrEmpty(openFileName))
                            {
                                string absPathAttrs = node.Attribute("abs-path").Value;
                                string relPathAttrs = node.Attribute("rel-path").Value;
                                string extractPath = Path.Combine(Path.GetDirectoryName(EnvironmentManager.ZipFilePath), Path.GetFileName(relPathAttrs));

                                bool result = ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + relPathAttrs,
                                    extractPath);
                                if (!result)
                                {
                                    continue;
                                }

                                openFileName = FileHelper.FileExists(extractPath) ? extractPath : LinqToXmlHelper.GetRealPathWithElementAttrs(node);
                                if (string.IsNullOrEmpty(openFileName))
                                {
                                    continue;
                                }
                            }

                            //Only save csv files, xlsx files and output files without extension.
                            string fileExtensionName = FileHelper.GetScriptFileSuffix(openFileName);
                            if (fileExtensionName.Equals(".csv") || fileExtensionName.Equals(".xlsx"))
                            {
                                if (FileHelper.FileExists(openFileName))
                                {
                                    dataOpenFileList.Add(openFileName);
                                }
                            }
                            else if (fileExtensionName.Equals("") && FileHelper.CheckIsNonmemOutputFile(openFileName) && FileHelper.FileExists(openFileName))
                            {
                                // A file with no extension is kept only when
                                // FileHelper.CheckIsNonmemOutputFile accepts it and it exists.
                                dataOpenFileList.Add(openFileName);
                            }
                        }
                    }

                    dataOpenNumberStr = element.Element("property").Attribute("value").Value;
                    if (!string.IsNullOrEmpty(dataOpenNumberStr))
                    {
                        dataOpenNumber = Convert.ToInt32(dataOpenNumberStr);
                    }
                    // As with the editor list, an empty XML list leaves this dictionary without an
                    // entry.
                    if(dataOpenFileList!=null)
                        inputOpenedFiles.Add(dataOpenNumber, dataOpenFileList);
                }
            }

            //Get the last opened folder.
            var lastOpenedFolderComponent = from component in workspaceDocument.Root.Elements("component")
                                            where component.Attribute("name").Value == "WorkingDirectory"
                                            select component;

            if (lastOpenedFolderComponent.Count() > 0)
            {
                XElement element = lastOpenedFolderComponent.FirstOrDefault();
                // The working directory is returned as stored, without checking that the folder
                // exists.
                workingDirectory = element.Element("property").Attribute("value").Value;
            }
        }
        #region Private Method
        /// <summary>
        /// Validate xml structure of workspace.xml.
        /// </summary>
        private bool ValidateWorkspaceXml(Stream stream)
        {
            bool validateResult = false;
            XmlDocument xmlDocument = new XmlDocument();
            // With XmlResolver set to null, loading does not fetch external resources such as a
            // DTD or external entities referenced by the document.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stream);

            XmlElement rootElement = xmlDocument.DocumentElement;
            // GetElementsByTagName searches all descendants, so component and workspace elements
            // count at any depth, not only as direct children of the root.
            XmlNodeList componentElements = rootElement.GetElementsByTagName(@"component");
            XmlNodeList workspaceElements = rootElement.GetElementsByTagName(@"workspace");

            // Passes when the root is named project and at least one component and one workspace
            // element exist; element content and attributes are not checked.
            if (rootElement.Name.Equals(@"project") && componentElements.Count > 0 && workspaceElements.Count > 0)
            {
                validateResult = true;
            }
            else
            {
                validateResult = false;
            }

            return validateResult;
        }

        /// <summary>
        /// Validate xml structure of manifest.xml.
        /// </summary>
        private bool ValidateManifestXml(Stream stream)
        {
            bool validateResult = false;
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stream);

            XmlElement rootElement = xmlDocument.DocumentElement;
            // Passes when the root is named manifest and has at least one project element anywhere
            // below it.
            XmlNodeList projectElements = rootElement.GetElementsByTagName(@"project");

            if (rootElement.Name.Equals(@"manifest") && projectElements.Count > 0)
            {
                validateResult = true;
            }
            else
            {
                validateResult = false;
            }

            return validateResult;
        }
        #endregion
    }
}
