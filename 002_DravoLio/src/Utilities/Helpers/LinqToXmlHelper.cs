/*
 * Builds, reads and edits the XML documents that hold a project's metadata: a workspace file, a
 * manifest, an asset repository and a run-record extension file. The Create methods write fresh
 * skeletons to disk. The other methods query or change XDocument instances that callers load with
 * Load and write back with Save, except AppendWorkFlowNode, which saves on its own. Elements that
 * describe files are matched by resolving their "abs-path" and "rel-path" attributes through
 * GetFileFullPath, which reads the shared EnvironmentManager mode and zip file path.
 * ScannerModuleDiretory walks a model's sibling folders, records the result files it finds as
 * "lst" entries in the asset document, and uses GetMaxTime to pick the newest run. Several helpers
 * also pick a name that does not clash with the project tree by appending " (n)".
 */
using DravoLio.Utilities.Commons;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;


namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Only static members, so the class keeps no state of its own beyond the shared logger. Every
    /// path lookup goes through GetFileFullPath and therefore depends on EnvironmentManager being
    /// set up first.
    /// </summary>
    public class LinqToXmlHelper
    {
        #region Save & Update document

        /// <summary>
        /// Most methods catch any exception, log it here and do not rethrow. Callers therefore see
        /// null, false, an empty string or an unchanged document instead of an exception.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Format for every timestamp attribute written by this class; HH is the 24-hour clock, so
        /// 2:05:09 PM renders its time part as 14:05:09.
        /// </summary>
        public const string DateTimeFormatter = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Writes the workspace skeleton and overwrites any file already at path. It holds an
        /// OpenedFiles component with an "editor" and a "data" workspace, each with an empty list
        /// and an empty "active" property, and a WorkingDirectory component holding
        /// workingDirectory. RevertWorkspaceXmlFile later finds these same elements by their name
        /// attributes and resets them, so it relies on this exact shape. If anything fails, the
        /// error is logged and no file is written.
        /// </summary>
        public static void CreateWorkspaceXmlFile(string path, string workingDirectory)
        {
            XDocument doc = null;
            try
            {
                doc = new XDocument();
                // The declaration is written at the top of the saved file; passing null for
                // standalone leaves that attribute out.
                doc.Declaration = new XDeclaration("1.0", "UTF-8", null);
                XElement project = new XElement("project", new XAttribute("version", EnvironmentManager.ProjectVersion));

                #region OpenedFiles component

                XElement componentOpenedFiles = new XElement("component", new XAttribute("name", "OpenedFiles"));

                // The editor and data workspaces share one shape: a list child followed by a
                // property child. RevertWorkspaceXmlFile reaches them through Element("list") and
                // Element("property").
                XElement workspaceEditor = new XElement("workspace", new XAttribute("name", "editor"));
                XElement listEditor = new XElement("list");
                // The "active" property starts with an empty value, the same value
                // RevertWorkspaceXmlFile restores.
                XElement propEditor = new XElement("property", new XAttribute("name", "active"), new XAttribute("value", ""));
                workspaceEditor.Add(listEditor);
                workspaceEditor.Add(propEditor);
                componentOpenedFiles.Add(workspaceEditor);

                XElement workspaceData = new XElement("workspace", new XAttribute("name", "data"));
                XElement listData = new XElement("list");
                XElement propData = new XElement("property", new XAttribute("name", "active"), new XAttribute("value", ""));
                workspaceData.Add(listData);
                workspaceData.Add(propData);
                componentOpenedFiles.Add(workspaceData);

                #endregion


                #region WorkingDirectory component

                // The single property of this component is what RevertWorkspaceXmlFile resets to
                // Common.MyDocumentsPath.
                XElement componentWorkingDirectory = new XElement("component", new XAttribute("name", "WorkingDirectory"));
                XElement propWorkingDirectory = new XElement("property",
                    new XAttribute("name", "current_working_directory"),
                    new XAttribute("value", workingDirectory));
                componentWorkingDirectory.Add(propWorkingDirectory);

                #endregion

                project.Add(componentOpenedFiles);
                project.Add(componentWorkingDirectory);
                doc.Add(project);
                // Save replaces the file at path. A missing directory or a locked file throws,
                // which the catch below logs.
                doc.Save(path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Writes the manifest skeleton: a versioned "manifest" root holding "project" with empty
        /// "data" and "workflows" children. Most manifest methods here go through
        /// Root.Element("project").Element(...) without null checks, so a manifest that lacks these
        /// elements makes them throw NullReferenceException.
        /// </summary>
        public static void CreateManifestXmlFile(string path)
        {
            XDocument doc = null;
            try
            {
                doc = new XDocument();
                doc.Declaration = new XDeclaration("1.0", "UTF-8", null);
                var manifest = new XElement("manifest", new XAttribute("version", EnvironmentManager.ProjectVersion));
                // "data" receives the entries added by AppendDataNode and UpdateExtData.
                // "workflows" receives the workflow entries from AppendWorkFlowNode and holds the
                // "ext-workflow" entries searched by the lookups below.
                manifest.Add(new XElement("project",
                    new XElement("data"),
                    new XElement("workflows")
                ));
                doc.Add(manifest);
                doc.Save(path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Writes the asset repository skeleton. Plot lookups read Root.Element("plots"), and "lst"
        /// entries are read and added under external, then nonmem, then results.
        /// </summary>
        public static void CreateAssetXmlFile(string path)
        {
            try
            {
                XDocument doc = new XDocument();
                doc.Declaration = new XDeclaration("1.0", "UTF-8", null);

                XElement element_assets_repos = new XElement("assets-repo", new XAttribute("version", EnvironmentManager.ProjectVersion));
                // The nesting follows the parentheses: "external" wraps "nonmem", which in turn
                // wraps the sibling elements "results", "tables" and "webpages".
                element_assets_repos.Add(
                    new XElement("plots"),
                    new XElement("external",
                    new XElement("nonmem",
                    new XElement("results"),
                    new XElement("tables"),
                    new XElement("webpages"))
                ));
                doc.Add(element_assets_repos);
                doc.Save(path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Writes an "extension" root, identified by its name attribute, with one empty "models"
        /// child; ValidateExistsModel reads Root.Element("models") from this document.
        /// </summary>
        public static void CreatePsNRunrecordXmlFile(string path)
        {
            try
            {

                XDocument doc = new XDocument();
                doc.Declaration = new XDeclaration("1.0", "UTF-8", null);

                XElement element_extension_tag = new XElement("extension",
                    new XAttribute("name", "psn-runrecord"));

                element_extension_tag.Add(
                   new XElement("models"));

                doc.Add(element_extension_tag);
                doc.Save(path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

        }

        /// <summary>
        /// Load metadata
        /// </summary>
        /// <returns></returns>
        public static XDocument Load(object path)
        {
            // Only a Stream gets the stream overload. Anything else is cast with as to string, so
            // other types arrive as null. Any exception raised while loading is logged and the
            // method returns null, which callers must check before they touch Root.
            XDocument doc = null;
            try
            {
                if (path is Stream)
                {
                    // The stream is read but not closed here; the caller keeps ownership of it.
                    doc = XDocument.Load(path as Stream);
                }
                else
                {
                    doc = XDocument.Load(path as String);
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return doc;
        }

        /// <summary>
        /// Save metadata
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="savePath"></param>
        public static void Save(XDocument doc, string savePath)
        {
            // A null doc or an unwritable path throws inside the try. The error is only logged, so
            // the caller gets no sign that the save failed.
            try
            {
                doc.Save(savePath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Determine whether the node exists
        /// </summary>
        /// <param name="parentNodeElement"></param>
        /// <param name="nodeName"></param>
        /// <param name="absPath"></param>
        /// <param name="relPath"></param>
        /// <returns></returns>
        public static bool ValidateExistNodeByPath(XElement parentNodeElement, string nodeName, string absPath, string relPath)
        {

            // Returns true when some direct child named nodeName resolves, through its own
            // attributes, to the same full path as the absPath and relPath pair. A child without
            // both path attributes throws, and that ends in a logged error and false.
            try
            {
                var elements = parentNodeElement.Elements(nodeName);
                // The target path is resolved again for every child in the lambda, so each
                // comparison touches the file system. FirstOrDefault stops at the first match,
                // because only existence matters here.
                var findNode = elements.Where(target => LinqToXmlHelper.GetRealPathWithElementAttrs(target) == LinqToXmlHelper.GetFileFullPath(absPath, relPath)).FirstOrDefault();
                if (findNode != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Get the node under the parent node according to the node name and path
        /// </summary>
        /// <param name="parentNodeElement"></param>
        /// <param name="nodeName"></param>
        /// <param name="absPath"></param>
        /// <param name="relPath"></param>
        /// <returns></returns>
        public static XElement GetNodeByPath(XElement parentNodeElement, string nodeName, string absPath, string relPath)
        {
            // Applies the same matching rule as ValidateExistNodeByPath but returns the first
            // matching child, or null when none matches or an error is logged.
            XElement nodeElement = null;
            try
            {
                var elements = parentNodeElement.Elements(nodeName);
                // The query is deferred: the two FirstOrDefault calls below each run the filter
                // again from the start and resolve the paths again.
                var findNode = elements.Where(target => LinqToXmlHelper.GetRealPathWithElementAttrs(target) == LinqToXmlHelper.GetFileFullPath(absPath, relPath));
                if (findNode.FirstOrDefault() != null)
                {
                    nodeElement = findNode.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return nodeElement;
        }

        /// <summary>
        /// Local time in DateTimeFormatter form. It is used for modify-time attributes when an
        /// entry is updated.
        /// </summary>
        public static string GetCurrentTime()
        {
            return DateTime.Now.ToString(DateTimeFormatter);
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens; lst entries receive ids in this
        /// form.
        /// </summary>
        public static string GetNewUuid()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Returns null when "plots" has no plot at all. It returns an empty list when plots exist
        /// but none has a matching attach, so callers must handle both. A missing "plots" element,
        /// or an attach without "type" or "key", throws; nothing here catches it.
        /// </summary>
        public static List<XElement> GetPlotAssetsByKey(XDocument assetDocument, string keyFilePath)
        {
            List<XElement> findPlotElements = null;
            var plotElements = assetDocument.Root.Element("plots").Elements("plot");

            if (plotElements.FirstOrDefault() != null)
            {
                findPlotElements = new List<XElement>();
                foreach (var plotElement in plotElements)
                {
                    // Counts the attach children whose type is "nonmem-model" and whose key equals
                    // keyFilePath as an exact, case-sensitive string, with no path resolution. A
                    // plot with two matching attach children gives count 2 and is still added
                    // once.
                    int count = plotElement.Elements("attach")
                        .Where<XElement>(attach => attach.Attribute("type").Value == "nonmem-model")
                        .Where<XElement>(attach => attach.Attribute("key").Value == keyFilePath)
                        .Select<XElement, XElement>(attach => attach).Count();
                    if (count > 0)
                    {
                        findPlotElements.Add(plotElement);
                    }

                }
                return findPlotElements;
            }

            return null;
        }

        /// <summary>
        /// check if the workflow node exists
        /// </summary>
        /// <param name="manifestDocument"></param>
        /// <param name="modelFilePath"></param>
        /// <returns></returns>
        public static bool ValidateExistsExtworkflow(XDocument manifestDocument, string modelFilePath)
        {

            // Loops over every "workflows" element under project and searches each one's
            // descendants at any depth. The resolved path of each "ext-workflow" is compared with
            // modelFilePath exactly as given, so the caller must pass the full, normalized form
            // that GetFileFullPath produces, or nothing matches.
            foreach (XElement extworkflow in manifestDocument.Root.Element("project").Elements("workflows"))
            {
                if (extworkflow.HasElements)
                {
                    // HasElements skips empty workflows elements; Count scans all descendants even
                    // after the first match.
                    int find_count = extworkflow.Descendants("ext-workflow")
                        .Where<XElement>(target => LinqToXmlHelper.GetRealPathWithElementAttrs(target) == modelFilePath).Count();
                    if (find_count > 0)
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Check if the model node exists
        /// </summary>
        /// <param name="psnRunrecordDocument"></param>
        /// <param name="modelFilePath"></param>
        /// <returns></returns>
        public static bool ValidateExistsModel(XDocument psnRunrecordDocument, string modelFilePath)
        {
            // Only direct "model" children of "models" are checked, and each is resolved through
            // its path attributes. A document without "models" throws NullReferenceException,
            // which is not caught here.
            var models = psnRunrecordDocument.Root.Element("models");
            if (models.HasElements)
            {
                int find_count = models.Elements("model").Where<XElement>(target => LinqToXmlHelper.GetRealPathWithElementAttrs(target) == modelFilePath).Count();
                if (find_count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Update or Insert LST node
        /// </summary>
        /// <param name="manifestDocument"></param>
        /// <param name="assetDocument"></param>
        /// <param name="modelFilePath"></param>
        /// <param name="from"></param>
        /// <param name="absPath"></param>
        /// <param name="relPath"></param>
        public static void UpdateOrInsertLst(XDocument manifestDocument, XDocument assetDocument, string modelFilePath, string from, string absPath, string relPath)
        {
            
            XElement assetRootElement = assetDocument.Root;
            // Finds results entries whose "model_abs_path" equals modelFilePath as a raw string.
            // The key is stored unresolved, so it must be passed exactly as it was stored. An
            // "lst" without that attribute throws while the query runs.
            var lst_elements = assetRootElement.Element("external").Element("nonmem").Element("results").Elements("lst").Where(lstNode => lstNode.Attribute("model_abs_path").Value == modelFilePath);

            // On this branch only the first match is updated in place: id and create-time stay,
            // the path attributes take the new values, and modify-time becomes the current time.
            // The manifest is not touched.
            if (lst_elements.FirstOrDefault() != null)
            {
                var lst_element = lst_elements.FirstOrDefault();

                lst_element.Attribute("from").SetValue(from);
                lst_element.Attribute("model_abs_path").SetValue(modelFilePath);
                lst_element.Attribute("abs-path").SetValue(absPath);
                lst_element.Attribute("rel-path").SetValue(relPath);
                lst_element.Attribute("modify-time").SetValue(GetCurrentTime());
            }
            else
            {
                // The "results" element is read again here; the earlier query variable holds a
                // filter over its children, not the element itself.
                var resultElement = assetRootElement.Element("external").Element("nonmem").Element("results");

                // Timestamps for the new entry come straight from absPath. InsertLstNode, by
                // contrast, uses the resolved path.
                FileInfo fileInfo = new FileInfo(absPath);
                // Generate lst node UUID
                string guid = LinqToXmlHelper.GetNewUuid();

                // The new entry gets a fresh id. That id is then added as an "lst" asset to every
                // manifest "ext-workflow" whose resolved path equals modelFilePath, which is how
                // the asset document and the manifest stay linked.
                resultElement.Add(new XElement("lst",
                    new XAttribute("id", guid),
                    new XAttribute("from", from),
                    new XAttribute("model_abs_path", modelFilePath),
                    new XAttribute("abs-path", absPath),
                    new XAttribute("rel-path", relPath),
                    new XAttribute("create-time", fileInfo.CreationTime.ToString(LinqToXmlHelper.DateTimeFormatter)),
                    new XAttribute("modify-time", fileInfo.LastWriteTime.ToString(LinqToXmlHelper.DateTimeFormatter))
            ));

                //Update Extworkflow child assets node
                LinqToXmlHelper.UpdateExtWorkFlowAssetsLstByPath(manifestDocument.Root, modelFilePath, guid);
            }
        }

        /// <summary>
        /// Returns the first element named nodeName at any depth, in document order, or null. The
        /// Select is an identity projection.
        /// </summary>
        public static XElement GetNodeByName(XDocument doc, string nodeName)
        {
            var value = doc.Descendants(nodeName).Select(item => item);

            if (value.FirstOrDefault() != null)
            {
                return value.FirstOrDefault();
            }
            return null;
        }


        /// <summary>
        /// Returns null rather than an empty sequence when nothing matches. Otherwise it returns a
        /// deferred sequence, so later changes to the document show up when the caller enumerates
        /// it.
        /// </summary>
        public static IEnumerable<XElement> GetNodesByName(XDocument doc, string nodeName)
        {
            var value = doc.Descendants(nodeName).Select(item => item);

            if (value.FirstOrDefault() != null)
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Get node element by Uuid
        /// </summary>
        /// <param name="assetDocument"></param>
        /// <param name="plotUuid"></param>
        /// <returns></returns>
        public static XElement GetPlotNodeByUuid(XDocument assetDocument, string plotUuid)
        {
            // Matches direct plot children of "plots" by their "id" attribute; a plot without an
            // id throws. FirstOrDefault runs the filter twice when a match exists.
            var findPlots = assetDocument.Root.Element("plots").Elements("plot").Where(plot => plot.Attribute("id").Value == plotUuid);
            if (findPlots.FirstOrDefault() != null)
            {
                return findPlots.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Get extworkflow node element by uuid
        /// </summary>
        /// <param name="manifestDocument"></param>
        /// <param name="extworkflowUuid"></param>
        /// <returns></returns>
        public static string GetExtworkflowPathByUuid(XDocument manifestDocument, string extworkflowUuid)
        {
            // Searches "ext-workflow" elements anywhere in the manifest. It returns the resolved
            // path of the first one whose id matches, or an empty string when none matches or its
            // file does not resolve.
            string value = string.Empty;
            var findExtworkflow = manifestDocument.Descendants("ext-workflow").Where(ext_workflow => ext_workflow.Attribute("id").Value == extworkflowUuid);
            if (findExtworkflow.FirstOrDefault() != null)
            {
                value = LinqToXmlHelper.GetRealPathWithElementAttrs(findExtworkflow.FirstOrDefault());
            }

            return value;
        }

        /// <summary>
        /// Applies the same document-wide search as GetExtworkflowPathByUuid but returns the
        /// element itself, or null.
        /// </summary>
        public static XElement GetExtworkflowNodeByUuid(XDocument manifestDocument, string extworkflowUuid)
        {
            var findExtworkflow = manifestDocument.Descendants("ext-workflow").Where(ext_workflow => ext_workflow.Attribute("id").Value == extworkflowUuid);
            if (findExtworkflow.FirstOrDefault() != null)
            {
                return findExtworkflow.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// For each "asset" of type "lst" under the given element's "assets", it looks up the asset
        /// document's "lst" entries whose id equals the asset's "ref-id". The element must have an
        /// "assets" child, or this throws.
        /// </summary>
        public static string GetExtworkflowLstByUuid(XDocument assetDocument, XElement extworkFlowElement)
        {
            string value = "";
            // The outer loop never stops early, so the result comes from the last lst asset that
            // still has a matching entry. With assets A (its entry exists) then B (its entry is
            // gone), B yields an empty inner sequence and the value from A is kept.
            foreach (var path in extworkFlowElement.Element("assets").Elements("asset").Where(asset => asset.Attribute("type").Value == "lst")
    .Select(lst_asset => assetDocument.Root.Elements("external").Elements("nonmem").Elements("results").Elements("lst")
    .Where(target => lst_asset.Attribute("ref-id").Value == target.Attribute("id").Value).Select(lst_path => lst_path)))
            {
                // An empty inner sequence leaves value unchanged; a match overwrites it with the
                // entry's resolved path, which may itself be empty if the file no longer exists.
                if (path.FirstOrDefault() != null)
                {
                    value = LinqToXmlHelper.GetRealPathWithElementAttrs(path.FirstOrDefault());
                }
            }
            return value;
        }

        /// <summary>
        /// Update 'lst' node
        /// </summary>
        /// <param name="manifestDocument"></param>
        /// <param name="assetDocument"></param>
        /// <param name="modelFilePath"></param>
        /// <param name="hasErrorFlag"></param>
        public static void UpdateOrInsertLstNode(XDocument manifestDocument, XDocument assetDocument, string modelFilePath, bool hasErrorFlag)
        {
            // When hasErrorFlag is true nothing is recorded; otherwise the model's folder is
            // scanned for result files.
            if (!hasErrorFlag)
            {
                LinqToXmlHelper.ScannerModuleDiretory(manifestDocument, assetDocument, modelFilePath);
            }
        }

        /// <summary>
        /// Update extworkflow child assets node via plot uuid
        /// </summary>
        /// <param name="manifestDocument"></param>
        /// <param name="modelFilePath"></param>
        /// <param name="plotUuid"></param>
        private static void UpdateExtWorkFlowAssetsPlotByPath(XDocument manifestDocument, string modelFilePath, string plotUuid)
        {
            // Adds a "plot" asset pointing at plotUuid to every "ext-workflow" whose resolved path
            // equals modelFilePath. It does not check for an existing asset, so repeated calls add
            // repeated entries. Each matching "ext-workflow" must have an "assets" child.
            foreach (XElement extworkflows in manifestDocument.Root.Element("project").Elements("workflows"))
            {
                if (extworkflows.HasElements)
                {
                    var findExtworkFlows = extworkflows.Descendants("ext-workflow").Where(target => LinqToXmlHelper.GetRealPathWithElementAttrs(target) == modelFilePath);
                    // Count() and the foreach below each run the Where again, so every candidate's
                    // path is resolved twice.
                    if (findExtworkFlows.Count() > 0)
                    {
                        foreach (var element in findExtworkFlows)
                        {
                            // add plot asset
                            element.Element("assets").Add(new XElement("asset", new XAttribute("type", "plot"), new XAttribute("ref-id", plotUuid)));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Both attributes must be present. A missing one makes .Value throw
        /// NullReferenceException, and many callers above rely on an outer catch or let it escape.
        /// </summary>
        public static string GetRealPathWithElementAttrs(XElement element)
        {
            string absPath = element.Attribute("abs-path").Value;
            string relPath = element.Attribute("rel-path").Value;
            return LinqToXmlHelper.GetFileFullPath(absPath, relPath);
        }

        /// <summary>
        /// Applies the same resolution rule to a run record's stored paths, so records and XML
        /// entries with equal stored paths compare equal.
        /// </summary>
        public static string GetRealPathWithElementAttrs(RunRecordsDataPojo record)
        {
            return LinqToXmlHelper.GetFileFullPath(record.AbsPath, record.RelPath);
        }

        /// <summary>
        /// Turns a stored path pair into one existing full path, or an empty string when no
        /// candidate exists. In Project mode only relPath is used: first as given (resolved against
        /// the process's current directory when relative), then joined under the zip file's folder.
        /// In other modes absPath is tried first, then relPath.
        /// </summary>
        public static string GetFileFullPath(string absPath, string relPath)
        {
            var value = string.Empty;
            
            // The mode and ZipFilePath are shared state in EnvironmentManager, so the same stored
            // pair can resolve differently once the mode changes.
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                // Example: with relPath "run1\m.xml" that does not exist from the current
                // directory, and the zip in folder D:\work, the next line checks
                // D:\work\run1\m.xml.
                if (!File.Exists(relPath))
                {
                    // The pieces are joined with a backslash, not Path.Combine. An absolute
                    // relPath would therefore produce a doubled path that fails the check, and
                    // value stays empty.
                    var newRelPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + relPath;
                    if (FileHelper.FileExists(newRelPath))
                    {
                        value = newRelPath;
                    }

                }
                else
                {
                    // This branch runs only after File.Exists has already found relPath, and it
                    // checks it again through FileHelper.
                    if (FileHelper.FileExists(relPath))
                    {
                        value = relPath;
                    }
                }
            }
            else
            {
                // Outside Project mode the stored absolute path wins whenever it exists; relPath
                // is only a fallback.
                if (FileHelper.FileExists(absPath))
                {
                    value = absPath;
                }
                else if (FileHelper.FileExists(relPath))
                {
                    value = relPath;
                }
            }

            // Normalizing to a full path lets callers compare results with == even when relPath
            // was relative. An empty value is left as is, because Path.GetFullPath throws on an
            // empty string.
            if (!string.IsNullOrEmpty(value))
            {
                value = Path.GetFullPath(value);
            }

            return value;
        }

        /// <summary>
        /// Retrieval module folder
        /// </summary>
        /// <param name="manifestDocument"></param>
        /// <param name="assetDcoument"></param>
        /// <param name="modelFilePath"></param>
        public static void ScannerModuleDiretory(XDocument manifestDocument, XDocument assetDcoument, string modelFilePath)
        {
            //当前所有模型文件的完整路径
            string folderFullName = Path.GetDirectoryName(modelFilePath);
            // The full file name is what the info files must mention; the short name is used for
            // folder matching and for the xml file name.
            string modelFileName = FileHelper.GetFileName(modelFilePath);
            string modelFileShortName = FileHelper.GetFileShortName(modelFilePath);
            //里面是否能找到version_and_option_info.txt
            bool isFind = false;//能找到文件
            //是否找到结果文件
            //找到结果文件，进行之后的操作
            //没有找到结果文件，进行下一次循环
            bool needResult = false;
            // These hold the most recently chosen paths and are not cleared between loop
            // iterations, so a later InsertLstNode call can reuse values set by an earlier
            // directory.
            string absFilePath = string.Empty;
            string relFilePath = string.Empty;
            string psnAbsFilePath = string.Empty;
            string psnRelFilePath = string.Empty;

            //单次循环时间起始
            DateTime starttime;
            //单次循环时间终止
            DateTime endtime;
            //单次循环开始时间
            starttime = DateTime.Now;
            //单次循环结束时间
            endtime = DateTime.Now;

            //获取当前目录下所有子目录
            DirectoryInfo[] subFolder = FileHelper.GetSubDirectorys(folderFullName);
            // Each immediate subdirectory of the model's folder is taken either as a direct result
            // folder (its name contains the model's short name) or as a run folder identified by
            // its info file.
            foreach (DirectoryInfo subItem in subFolder)
            {
                // Contains is a substring test, so a model short name "run1" also matches a folder
                // named "run10_out".
                if (subItem.Name.Contains(modelFileShortName))// SourceFile
                {
                    // The absolute path is built under the subdirectory; the relative one is kept
                    // relative to the model's folder.
                    absFilePath = subItem.FullName + "\\" + modelFileShortName + ".xml";
                    relFilePath = subItem.Name + "\\" + modelFileShortName + ".xml";
                    FileInfo fileInfo = new FileInfo(absFilePath);
                    // needResult is not reset at the top of each iteration; only the timestamp
                    // branch below sets it back to false.
                    needResult = true;
                }
                else
                {
                    // isFind must be cleared here, or a hit in an earlier folder would make this
                    // folder look like a run folder.
                    isFind = false;
                    // The info file is found by an exact, case-sensitive name match among the
                    // folder's direct files only.
                    foreach (FileInfo file in subItem.GetFiles())//循环试图寻找有用信息
                    {
                        //找到了version_and_option_info.txt
                        if (file.Name.Equals("version_and_option_info.txt"))
                        {

                            isFind = true;
                            break;
                        }
                    }
                    //这个文件夹内找到了version_and_option_info.txt
                    if (isFind)
                    {
                        // The whole info file is read as text; every test below is a plain
                        // substring or regex check against it.
                        string versionOptionInfoFileContent = FileHelper.ReadTextFile(subItem.FullName + "\\version_and_option_info.txt");//version_and_option_info.txt全部内容
                        //是否还有比这次时间更新的
                        if (versionOptionInfoFileContent.Contains(modelFileName))
                        {
                            // Both keyword tests run. When the text contains "execute" as well as
                            // "vpc" or "bootstrap", the deeper modelfit_dir1 path set next wins.
                            // When neither keyword is present the psn paths keep earlier values or
                            // stay empty, and InsertLstNode then returns without recording
                            // anything.
                            if (versionOptionInfoFileContent.Contains("execute"))
                            {
                                psnAbsFilePath = subItem.FullName + "\\NM_run1\\psn.xml";
                                psnRelFilePath = subItem.Name + "\\NM_run1\\psn.xml";
                            }
                            if (versionOptionInfoFileContent.Contains("vpc") || versionOptionInfoFileContent.Contains("bootstrap"))
                            {
                                psnAbsFilePath = subItem.FullName + "\\modelfit_dir1\\NM_run1\\psn.xml";
                                psnRelFilePath = subItem.Name + "\\modelfit_dir1\\NM_run1\\psn.xml";
                            }
                            // The lookbehind captures the text after "Run started: " up to the
                            // last word boundary before a newline or '?'.
                            if (RegexHelper.IsMatch(versionOptionInfoFileContent, @"(?<=Run started: )[^?\n]+\b"))
                            {
                                // " at " is replaced by a space so that DateTime.Parse, using the
                                // current culture, sees a plain date and time. Text that still
                                // fails to parse throws, and nothing here catches it.
                                DateTime dt = DateTime.Parse(RegexHelper.GetMatchValue(versionOptionInfoFileContent, @"(?<=Run started: )[^?\n]+\b").Replace(" at ", " "));
                                //循环文件夹，寻找更新时间最大的txt文件
                                DateTime maxDateTime = GetMaxTime(subFolder, modelFileName, modelFilePath);
                                // Only the run whose start time exactly equals the newest time is
                                // recorded as "psn". Example: runs started at 10:00 and 11:30 give
                                // a maximum of 11:30, so only the 11:30 folder is recorded. If a
                                // ".nm7" folder's xml was written at 12:00, neither run is equal
                                // to the maximum and no "psn" entry is recorded.
                                if (DateTime.Compare(dt, maxDateTime) == 0)
                                {
                                    // GetMaxTime is called once per matching run folder and each
                                    // call reads every info file again, so the work grows with the
                                    // square of the folder count.
                                    InsertLstNode(manifestDocument.Root, assetDcoument.Root, "psn", modelFilePath, psnAbsFilePath, psnRelFilePath);
                                    needResult = false;
                                }
                                else
                                {
                                    needResult = false;
                                }

                            }
                        }
                    }
                }
                // While the flag is still set, the "wfn" entry is written with whatever
                // absFilePath and relFilePath were last chosen.
                if (needResult)
                {
                    //single model
                    InsertLstNode(manifestDocument.Root, assetDcoument.Root, "wfn", modelFilePath, absFilePath, relFilePath);
                }
            }
        }


        /// <summary>
        /// Updates every "lst" under each "results" element whose "model_abs_path" equals
        /// modelFilePath, or adds a new "lst" when a "results" element has none. Only the asset
        /// document is changed; the manifest root is not touched here. The stored "abs-path" and
        /// "rel-path" keep the unresolved arguments.
        /// </summary>
        private static void InsertLstNode(XElement manifestRootElement, XElement assetRootElement, string from, string modelFilePath, string absPath, string relPath)
        {
            // The timestamps come from the resolved file; when the path does not resolve, nothing
            // is recorded.
            string resolvedPath = LinqToXmlHelper.GetFileFullPath(absPath, relPath);
            if (string.IsNullOrEmpty(resolvedPath))
            {
                return;
            }
            FileInfo fileInfo = new FileInfo(resolvedPath);

            // Every "results" child of "nonmem" is handled on its own, and the match below
            // searches at any depth inside it.
            var lstElements = assetRootElement.Element("external").Element("nonmem").Elements("results");
            foreach (var itemElement in lstElements)
            {
                var lstChildesElement = itemElement.Descendants("lst").Where(target => target.Attribute("model_abs_path").Value == modelFilePath);
                // Count() and the foreach below run the filter twice. On update, id and
                // create-time are kept and modify-time becomes the current time.
                if (lstChildesElement.Count() > 0)
                {
                    foreach (XElement lstElement in lstChildesElement)
                    {
                        lstElement.Attribute("from").SetValue(from);
                        lstElement.Attribute("model_abs_path").SetValue(modelFilePath);
                        lstElement.Attribute("abs-path").SetValue(absPath);
                        lstElement.Attribute("rel-path").SetValue(relPath);
                        lstElement.Attribute("modify-time").SetValue(GetCurrentTime());
                    }
                }
                else
                {
                    // Each inserted entry gets a fresh 32-digit id.
                    string guid = LinqToXmlHelper.GetNewUuid();

                    // The statistic attributes start as empty strings. create-time and modify-time
                    // come from the resolved file's timestamps, not from the current time.
                    itemElement.Add(new XElement("lst",
                        new XAttribute("id", guid),
                        new XAttribute("from", from),
                        new XAttribute("model_abs_path", modelFilePath),
                        new XAttribute("abs-path", absPath),
                        new XAttribute("rel-path", relPath),
                        new XAttribute("no-id", ""),
                        new XAttribute("method", ""),
                        new XAttribute("no-obs", ""),
                        new XAttribute("ofv", ""),
                        new XAttribute("dofv", ""),
                        new XAttribute("aic", ""),
                        new XAttribute("bic", ""),
                        new XAttribute("success", ""),
                        new XAttribute("boundry", ""),
                        new XAttribute("covariance-step", ""),
                        new XAttribute("significant-digits", ""),
                        new XAttribute("notes", ""),
                        new XAttribute("create-time", fileInfo.CreationTime.ToString(LinqToXmlHelper.DateTimeFormatter)),
                        new XAttribute("modify-time", fileInfo.LastWriteTime.ToString(LinqToXmlHelper.DateTimeFormatter))
                        ));
                }
            }
        }

        public static DateTime GetMaxTime(DirectoryInfo[] subFolder, string modelFileName, string modelFileFullName)
        {
            // When no info file qualifies, the starting value of now is what the first pass
            // returns. The first qualifying run always replaces it, even when that run is earlier
            // than now.
            DateTime maxTime = DateTime.Now;
            bool isFind = false;
            //第1个文件夹
            bool isFirst = true;

            /*********获取所有子文件夹中的最大修改时间***********/
            //遍历所有子目录
            foreach (DirectoryInfo subItem in subFolder)
            {
                // The flag is cleared for each folder so that only folders that really contain the
                // info file are read.
                isFind = false;
                foreach (FileInfo subfile in subItem.GetFiles())
                {
                    //找到了version_and_option_info.txt
                    if (subfile.Name.Equals("version_and_option_info.txt"))
                    {
                        isFind = true;
                        break;
                    }
                }
                if (isFind)
                {
                    string versionOptionInfoFileContent = FileHelper.ReadTextFile(subItem.FullName + "\\version_and_option_info.txt");//version_and_option_info.txt全部内容
                    // A run counts only if its info file mentions the model's file name and also
                    // has a parsable "Run started: " line; Parse throws on text it cannot read.
                    bool isCurrent = versionOptionInfoFileContent.Contains(modelFileName);
                    bool containsTime = RegexHelper.IsMatch(versionOptionInfoFileContent, @"(?<=Run started: )[^?\n]+\b");
                    if (isCurrent && containsTime)
                    {
                        DateTime dt = DateTime.Parse(RegexHelper.GetMatchValue(versionOptionInfoFileContent, @"(?<=Run started: )[^?\n]+\b").Replace(" at ", " "));
                        // isFirst makes the first qualifying run the baseline; after that a later
                        // start time replaces the maximum only when it is strictly greater.
                        if (isFirst)
                        {
                            maxTime = dt;
                            isFirst = false;
                        }
                        else
                        {
                            if (DateTime.Compare(dt, maxTime) > 0)
                            {
                                maxTime = dt;
                            }
                        }

                    }
                }
            }
            // The second pass lets the write time of <short name>.xml inside any folder whose name
            // contains ".nm7" raise the maximum. A missing file reports a very early write time,
            // so it never raises it.
            foreach (DirectoryInfo subItem in subFolder)
            {
                if (subItem.Name.Contains(".nm7"))
                {
                    FileInfo fileInfo = new FileInfo(subItem.FullName + "\\" + FileHelper.GetFileShortName(modelFileFullName) + ".xml");
                    DateTime fileTime = fileInfo.LastWriteTime;
                    if (DateTime.Compare(maxTime, fileTime) < 0)
                    {
                        maxTime = fileTime;
                    }
                }
            }
            return maxTime;
        }

        /// <summary>
        /// Insert Extworkflow child assets node via lst uuid
        /// </summary>
        /// <param name="root"></param>
        /// <param name="modelFilePath"></param>
        /// <param name="lstUuid"></param>
        private static void UpdateExtWorkFlowAssetsLstByPath(XElement root, string modelFilePath, string lstUuid)
        {
            // Adds an "lst" asset that references lstUuid to every "ext-workflow", at any depth,
            // whose resolved path equals modelFilePath. Existing assets are not checked, so the
            // same id can be added twice.
            foreach (XElement extworkflows in root.Element("project").Elements("workflows"))
            {
                if (extworkflows.HasElements)
                {
                    // modelFilePath is compared with resolved paths, so it must be in the full,
                    // normalized form for any match to occur.
                    var findExtworkFlows = extworkflows.Descendants("ext-workflow").Where(target => LinqToXmlHelper.GetRealPathWithElementAttrs(target) == modelFilePath);
                    if (findExtworkFlows.Count() > 0)
                    {
                        foreach (var element in findExtworkFlows)
                        {
                            element.Element("assets").Add(new XElement("asset", new XAttribute("type", "lst"), new XAttribute("ref-id", lstUuid)));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns the ids of all plots in document order and then clears everything under "plots",
        /// so the asset document is changed as a side effect. A null document gives an empty list
        /// and changes nothing.
        /// </summary>
        public static List<string> GetAssetUuids(XDocument assetDocument)
        {
            List<string> value = new List<string>();
            if (assetDocument == null)
            {
                return value;
            }

            foreach (XElement asset in assetDocument.Root.Element("plots").Elements("plot"))
            {
                value.Add(asset.Attribute("id").Value);
            }
            // RemoveNodes drops every child of "plots", including text and comments, not only the
            // "plot" elements read above.
            assetDocument.Root.Element("plots").RemoveNodes();

            return value;
        }

        /// <summary>
        ///  根据key获取lst资产
        /// </summary>
        /// <param name="assetDocument"></param>
        /// <param name="keyFilePath"></param>
        /// <returns></returns>
        public static XElement GetLstAssetsByKey(XDocument assetDocument, string keyFilePath)
        {
            // Compares "model_abs_path" to keyFilePath as an exact string and returns the first
            // match or null. Count() and FirstOrDefault each run the query.
            var lst_elements = assetDocument.Root.Element("external").Element("nonmem").Element("results").Elements("lst")
              .Where<XElement>(attach => attach.Attribute("model_abs_path").Value == keyFilePath)
              .Select<XElement, XElement>(lst => lst);
            if (lst_elements.Count() > 0)
            {
                return lst_elements.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Only the first plot with the id is touched, and it must already have a "modify-time"
        /// attribute or SetValue is called on null and throws.
        /// </summary>
        public static void UpdatePlotTimeByUuid(XDocument assetDocument, string uuid)
        {
            var plot_elements = assetDocument.Root.Element("plots").Elements("plot")
                    .Where(plot => plot.Attribute("id").Value == uuid)
                    .Select<XElement, XElement>(plot => plot);

            if (plot_elements.Count() > 0)
            {
                plot_elements.FirstOrDefault().Attribute("modify-time").SetValue(DateTime.Now.ToString(DateTimeFormatter));
            }
        }

        /// <summary>
        /// Puts the workspace back into the state CreateWorkspaceXmlFile writes: both lists
        /// emptied, both "active" values cleared, and the working directory set to
        /// Common.MyDocumentsPath. Only the first component and workspace with each name are
        /// changed, and each workspace must have its list and property children.
        /// </summary>
        public static void RevertWorkspaceXmlFile(XDocument workspaceDocument)
        {
            var componentOpenedFiles = workspaceDocument.Root.Elements("component")
                                        .Where(component => component.Attribute("name").Value == "OpenedFiles")
                                        .Select<XElement, XElement>(component => component);
            if (componentOpenedFiles.Count() > 0)
            {
                var componentElement = componentOpenedFiles.FirstOrDefault();
                var editor_workspace = componentElement.Elements("workspace")
                                        .Where<XElement>(workspace => workspace.Attribute("name").Value == "editor")
                                        .Select<XElement, XElement>(workspace => workspace);

                if (editor_workspace.Count() > 0)
                {
                    XElement editor_workspace_element = editor_workspace.FirstOrDefault();
                    // RemoveNodes would also drop text, but the HasElements guard means a list
                    // that holds only text keeps it.
                    if (editor_workspace_element.Element("list").HasElements)
                    {
                        editor_workspace_element.Element("list").RemoveNodes();
                    }

                    // Element("property") takes the first property child, which in the skeleton is
                    // the "active" one.
                    editor_workspace_element.Element("property").Attribute("value").SetValue("");
                }

                var data_workspace = componentElement.Elements("workspace")
                                        .Where<XElement>(workspace => workspace.Attribute("name").Value == "data")
                                        .Select<XElement, XElement>(workspace => workspace);
                if (data_workspace.Count() > 0)
                {
                    XElement data_workspace_element = data_workspace.FirstOrDefault();
                    if (data_workspace_element.Element("list").HasElements)
                    {
                        data_workspace_element.Element("list").RemoveNodes();
                    }

                    data_workspace_element.Element("property").Attribute("value").SetValue("");
                }
            }

            var componentWorkingDirectory = workspaceDocument.Root.Elements("component")
                                        .Where(component => component.Attribute("name").Value == "WorkingDirectory")
                                        .Select<XElement, XElement>(component => component);

            // The working directory is not cleared; it is reset to the user's documents path.
            if (componentWorkingDirectory.Count() > 0)
            {
                componentWorkingDirectory.FirstOrDefault()
                    .Element("property").Attribute("value").SetValue(Common.MyDocumentsPath);
            }
        }

        public static void RevertManifestXmlFile(XDocument manifestDocument)
        {

            // Empties the manifest's "workflows" and "data" children but keeps the elements
            // themselves, matching the CreateManifestXmlFile skeleton. Both elements must exist
            // under project.
            XElement workflowsNode = manifestDocument.Root.Element("project").Element("workflows");
            if (workflowsNode.HasElements)
            {
                workflowsNode.RemoveNodes();
            }

            XElement datasNode = manifestDocument.Root.Element("project").Element("data");

            if (datasNode.HasElements)
            {
                datasNode.RemoveNodes();
            }

        }

        /// <summary>
        /// Unlike GetExtworkflowPathByUuid, this looks only at direct "ext-workflow" children of
        /// "workflows", so nested entries are not found. It returns an empty string when nothing
        /// matches or the file does not resolve.
        /// </summary>
        public static string GetExtWorkflowNodeRealPathWithUUid(XDocument manifestDocument, string uuid)
        {
            string value = string.Empty;
            var findExtworkflow = manifestDocument.Root.Element("project").Element("workflows").Elements("ext-workflow")
                .Where(extworkflow => extworkflow.Attribute("id").Value == uuid);
            if (findExtworkflow.FirstOrDefault() != null)
            {
                value = LinqToXmlHelper.GetRealPathWithElementAttrs(findExtworkflow.FirstOrDefault());
            }
            return value;
        }

        /// <summary>
        /// Rename Plot Node
        /// </summary>
        /// <param name="plotUuid"></param>
        /// <param name="plotNewName"></param>
        public static void RenamePlotNode(XDocument assetDocument, string plotUuid, string plotNewName)
        {
            // Renames the first plot with the id and stamps modify-time. The plot must already
            // carry "name" and "modify-time" attributes.
            var findPlot = assetDocument.Root.Element("plots").Elements("plot").Where(plot => plot.Attribute("id").Value == plotUuid);
            if (findPlot.Count() > 0)
            {
                XElement plotElement = findPlot.FirstOrDefault();
                plotElement.Attribute("name").SetValue(plotNewName);
                plotElement.Attribute("modify-time").SetValue(DateTime.Now.ToString(LinqToXmlHelper.DateTimeFormatter));

            }
        }

        public static void DeletePlotNodeByUuid(XDocument assetDocument, string plotUuid)
        {
            // Only the first plot with the id is removed. Remove detaches the element from
            // "plots"; the RemoveNodes before it empties the element first.
            var findPlot = assetDocument.Root.Element("plots").Elements("plot").Where(plot => plot.Attribute("id").Value == plotUuid);
            if (findPlot.Count() > 0)
            {
                XElement plotElement = findPlot.FirstOrDefault();
                plotElement.RemoveNodes();
                plotElement.Remove();

            }
        }

        public static void CopyPlotNode(XDocument assetDocument, string curentPlotUuid, string newPlotUuid)
        {
            // The copy gets the new id, the old name plus a fixed suffix, and current create and
            // modify times. Other attributes and children of the source are not carried over.
            var findPlot = assetDocument.Root.Element("plots").Elements("plot").Where(plot => plot.Attribute("id").Value == curentPlotUuid);
            if (findPlot.Count() > 0)
            {
                XElement plotElement = findPlot.FirstOrDefault();
                XElement newPlotElement = new XElement(plotElement.Name);
                newPlotElement.Add(new XAttribute("id", newPlotUuid));
                newPlotElement.Add(new XAttribute("name", plotElement.Attribute("name").Value + " - 副本"));
                newPlotElement.Add(new XAttribute("create-time", DateTime.Now.ToString(DateTimeFormatter)));
                newPlotElement.Add(new XAttribute("modify-time", DateTime.Now.ToString(DateTimeFormatter)));

                // Only the first "attach" child is copied. Because it already has a parent, Add
                // clones it and the source plot keeps its own. A plot without an attach yields
                // null, which Add ignores.
                XElement attachElement = plotElement.Element("attach");
                newPlotElement.Add(attachElement);

                // The copy is appended at the end of "plots", after every existing plot.
                assetDocument.Root.Element("plots").Add(newPlotElement);
            }
        }

        /// <summary>
        /// Get a unique name for external data
        /// </summary>
        /// <param name="pojos"></param>
        /// <param name="sourceShortName"></param>
        /// <returns></returns>
        public static string CheckExtdataName(ObservableCollection<ProjectPojo> pojos, string sourceShortName)
        {
            // Only the first root that has a Datas child is examined, and the method returns
            // inside that loop. With no Datas node the source name comes back unchanged.
            string tempString = sourceShortName;
            int count = 0;
            bool findFlag = false;
            try
            {
                foreach (ProjectPojo item in pojos)
                {
                    foreach (ProjectPojo item1 in item.Child)
                    {
                        if (item1.NodeType == ProjectPojo.ProjectNodeType.Datas)
                        {
                            DataPojo dataPojo = (DataPojo)item1;
                            // Each clash bumps the counter and rebuilds the candidate from the
                            // original name. The loop repeats until a full pass finds no clash.
                            // Example: with children "a (1).csv" then "a.csv" and source "a": pass
                            // one hits "a.csv" and moves to "a (1)", pass two hits "a (1).csv" and
                            // moves to "a (2)", and pass three finds nothing.
                            while (true)
                            {
                                findFlag = false;
                                foreach (ProjectPojo item2 in dataPojo.Child)
                                {
                                    if (item2.NodeType == ProjectPojo.ProjectNodeType.Extdata)
                                    {
                                        // External data is compared by short name as FileHelper
                                        // reports it, while dataset names elsewhere are compared
                                        // whole.
                                        if (FileHelper.GetFileShortName(item2.Name) == tempString)
                                        {
                                            count = count + 1;
                                            tempString = sourceShortName + " (" + count.ToString() + ")";
                                            findFlag = true;
                                        }
                                    }
                                }
                                if (!findFlag)
                                {
                                    break;
                                }
                            }


                            // If the cast above fails, the catch logs the error and the candidate
                            // built so far is returned.
                            return tempString;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }


            return tempString;
        }

        public static string CheckDataName(ObservableCollection<ProjectPojo> pojos, string sourceName)
        {
            // Uses the same suffixing scheme as CheckExtdataName, but compares Dataset children by
            // their full Name; "x" with existing "x" becomes "x (1)".
            string tempString = sourceName;
            int count = 0;
            bool findFlag = false;
            try
            {
                foreach (ProjectPojo item in pojos)
                {
                    foreach (ProjectPojo item1 in item.Child)
                    {
                        if (item1.NodeType == ProjectPojo.ProjectNodeType.Datas)
                        {
                            DataPojo dataPojo = (DataPojo)item1;
                            while (true)
                            {
                                findFlag = false;
                                foreach (ProjectPojo item2 in dataPojo.Child)
                                {
                                    if (item2.NodeType == ProjectPojo.ProjectNodeType.Dataset)
                                    {
                                        if (item2.Name == tempString)
                                        {
                                            count = count + 1;
                                            tempString = sourceName + " (" + count.ToString() + ")";
                                            findFlag = true;
                                        }
                                    }
                                }
                                if (!findFlag)
                                {
                                    break;
                                }
                            }

                            // The result is always built from the first Datas node found; other
                            // roots are never checked.
                            return tempString;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }


            return tempString;
        }

        public static void UpdateExtData(XDocument doc, string name, string abs_path, string type)
        {
            try
            {
                // Updates the first "ext-data" whose name matches, or adds a new one. The document
                // is not saved here.
                XElement datasNode = doc.Root.Element("project").Element("data");
                foreach (XElement x in datasNode.Elements("ext-data"))
                {
                    // The explicit string conversion returns null for a missing attribute, so
                    // entries without a name are skipped instead of throwing.
                    if ((string)x.Attribute("name") == name)
                    {
                        x.SetAttributeValue("type", type);
                        x.SetAttributeValue("name", name);
                        x.SetAttributeValue("abs-path", abs_path);
                        // The relative path is abs_path with the zip folder text removed and its
                        // leading separator dropped: zip folder D:\proj and abs_path
                        // D:\proj\data\x.csv give data\x.csv.
                        x.SetAttributeValue("rel-path", abs_path.Replace(Path.GetDirectoryName(EnvironmentManager.ZipFilePath), "").Remove(0, 1));
                        return;
                    }
                }

                XElement manifestChildNode = new XElement("ext-data");
                manifestChildNode.SetAttributeValue("type", type);
                manifestChildNode.SetAttributeValue("name", name);
                manifestChildNode.SetAttributeValue("abs-path", abs_path);
                manifestChildNode.SetAttributeValue("rel-path", abs_path.Replace(Path.GetDirectoryName(EnvironmentManager.ZipFilePath), "").Remove(0, 1));
                datasNode.Add(manifestChildNode);

            }
            catch (Exception ex)
            {

                _logger.Error(ex);
            }

        }

        public static string CheckWorkFlowName(ObservableCollection<ProjectPojo> pojos, string sourceName)
        {
            // Same suffixing scheme, applied to Workflow children of the first Workflows node; a
            // name clashes only on an exact match.
            string tempString = sourceName;
            int count = 0;
            bool findFlag = false;
            try
            {
                foreach (ProjectPojo item in pojos)
                {
                    foreach (ProjectPojo item1 in item.Child)
                    {
                        if (item1.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            WorkflowsPojo dataPojo = (WorkflowsPojo)item1;
                            while (true)
                            {
                                findFlag = false;
                                foreach (ProjectPojo item2 in dataPojo.Child)
                                {
                                    if (item2.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                                    {
                                        if (item2.Name == tempString)
                                        {
                                            count = count + 1;
                                            tempString = sourceName + " (" + count.ToString() + ")";
                                            findFlag = true;
                                        }
                                    }
                                }
                                if (!findFlag)
                                {
                                    break;
                                }
                            }

                            return tempString;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }


            return tempString;
        }

        public static string CheckDatasetName(ObservableCollection<ProjectPojo> pojos, string sourceName)
        {
            // Same logic as CheckDataName: Dataset children of the first Datas node, compared by
            // full Name.
            string tempString = sourceName;
            int count = 0;
            bool findFlag = false;
            try
            {
                foreach (ProjectPojo item in pojos)
                {
                    foreach (ProjectPojo item1 in item.Child)
                    {
                        if (item1.NodeType == ProjectPojo.ProjectNodeType.Datas)
                        {
                            DataPojo dataPojo = (DataPojo)item1;
                            while (true)
                            {
                                findFlag = false;
                                foreach (ProjectPojo item2 in dataPojo.Child)
                                {
                                    if (item2.NodeType == ProjectPojo.ProjectNodeType.Dataset)
                                    {
                                        if (item2.Name == tempString)
                                        {
                                            count = count + 1;
                                            tempString = sourceName + " (" + count.ToString() + ")";
                                            findFlag = true;
                                        }
                                    }
                                }
                                if (!findFlag)
                                {
                                    break;
                                }
                            }

                            return tempString;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return tempString;
        }

        public static bool AppendWorkFlowNode(XDocument doc, string workflowId, string workflowName, string resultId, string algorithmKey, Dictionary<string, string> resourceDic, string[] resultTable)
        {
            DateTime now;
            DateTime localnow;

            try
            {
                // Navigates from the document's "manifest" element, so the document must have that
                // root with project and workflows beneath it.
                XElement workflowsNode = doc.Element("manifest").Element("project").Element("workflows");

                foreach (var item in workflowsNode.Elements("workflow"))
                {
                    // An existing workflow with the id is updated. The new name, algorithm and
                    // resultTable are not applied; only the times, the results id and the
                    // resources change.
                    if (item.Attribute("id").Value == workflowId)
                    {
                        now = DateTime.Now;
                        // DateTime.Now already has local kind, so ToLocalTime leaves the value
                        // unchanged.
                        localnow = now.ToLocalTime();

                        item.SetAttributeValue("modify-time", localnow.ToString(DateTimeFormatter));

                        // The workflow must already have a "results" child. If it does not, the
                        // exception is logged and the save after the catch still runs.
                        XElement resultsNode_r = item.Element("results");

                        resultsNode_r.SetAttributeValue("modify-time", localnow.ToString(DateTimeFormatter));
                        resultsNode_r.SetAttributeValue("id", resultId);

                        // The save target is always manifest.xml under the user's documents path,
                        // whatever file the document was loaded from.
                        string metaDataFilepath = DravoLio.Utilities.Commons.Common.MyDocumentsPath + "\\manifest.xml";

                        XElement datasetNode = item.Element("resources");
                        // The old resources are removed even when resourceDic is empty, so an
                        // empty dictionary clears them.
                        if (datasetNode != null)
                        {
                            datasetNode.Remove();
                        }

                        if (resourceDic.Count > 0)
                        {
                            datasetNode = new XElement("resources");
                            foreach (KeyValuePair<string, string> entry in resourceDic)
                            {
                                XElement datasetItemNode = new XElement("dataset");
                                datasetItemNode.SetAttributeValue("name", entry.Key);
                                datasetItemNode.SetAttributeValue("id", entry.Value);
                                datasetNode.Add(datasetItemNode);
                            }
                            // AddFirst keeps resources ahead of results, which matches the order
                            // used for new workflows below.
                            item.AddFirst(datasetNode);
                        }

                        doc.Save(metaDataFilepath);

                        return true;
                    }
                }

                // A new workflow gets resources (only when resourceDic has entries) followed by
                // results, with one "result" per resultTable name. It is appended after the
                // existing workflows.
                XElement workflowNode = new XElement("workflow");

                workflowNode.SetAttributeValue("id", workflowId);
                workflowNode.SetAttributeValue("name", workflowName);
                now = DateTime.Now;
                localnow = now.ToLocalTime();
                workflowNode.SetAttributeValue("algorithm", algorithmKey);
                workflowNode.SetAttributeValue("create-time", localnow.ToString(DateTimeFormatter));
                workflowNode.SetAttributeValue("modify-time", localnow.ToString(DateTimeFormatter));

                //resources
                if (resourceDic.Count > 0)
                {
                    XElement datasetNode = new XElement("resources");

                    foreach (KeyValuePair<string, string> entry in resourceDic)
                    {
                        XElement datasetItemNode = new XElement("dataset");
                        datasetItemNode.SetAttributeValue("name", entry.Key);
                        datasetItemNode.SetAttributeValue("id", entry.Value);
                        datasetNode.Add(datasetItemNode);
                    }

                    workflowNode.Add(datasetNode);
                }

                XElement resultsNode = new XElement("results");
                resultsNode.SetAttributeValue("id", resultId);
                resultsNode.SetAttributeValue("create-time", localnow.ToString(DateTimeFormatter));
                resultsNode.SetAttributeValue("modify-time", localnow.ToString(DateTimeFormatter));

                foreach (string item in resultTable)
                {
                    XElement resultNode = new XElement("result");
                    resultNode.SetAttributeValue("name", item);
                    resultsNode.Add(resultNode);

                }

                workflowNode.Add(resultsNode);

                workflowsNode.Add(workflowNode);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            // This save runs after any exception is logged. A save failure here is not caught and
            // reaches the caller, and the method reports true whenever it returns.
            string metadataFilepath = DravoLio.Utilities.Commons.Common.MyDocumentsPath + "\\manifest.xml";

            doc.Save(metadataFilepath);

            return true;
        }

        /// <summary>
        /// nodeType: dataset, ext-data
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <param name="uuid"></param>
        /// <param name="nodeType"></param>
        public static void AppendDataNode(XDocument doc, string name, string uuid, string nodeType = "dataset")
        {
            // Appends an element named nodeType ("dataset" by default) carrying id and name under
            // the manifest's "data" element. It does not check for duplicates and does not save
            // the document.
            try
            {
                if (doc == null)
                {
                    return;
                }

                // A missing "manifest" or "project" element throws and is logged; only a missing
                // "data" element is skipped quietly.
                XElement datasNode = doc.Element("manifest").Element("project").Element("data");

                if (datasNode != null)
                {
                    XElement datasetNode = new XElement(nodeType);
                    datasetNode.SetAttributeValue("id", uuid);
                    datasetNode.SetAttributeValue("name", name);
                    datasNode.Add(datasetNode);
                }

            }
            catch (Exception ex)
            {

                _logger.Error(ex);
            }


        }


        /// <summary>
        /// return plot assets via key
        /// </summary>
        /// <param name="assetDocument"></param>
        /// <param name="type"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static List<XElement> GetPlotAssetsByKey(XDocument assetDocument, string type, string key)
        {
            // A general form of the two-argument overload: passing "nonmem-model" as type gives
            // the same result. It returns null when there are no plots at all and a possibly empty
            // list otherwise. Each plot appears once, however many of its attach children match.
            List<XElement> findPlotElements = null;
            var plotElements = assetDocument.Root.Element("plots").Elements("plot");

            if (plotElements.FirstOrDefault() != null)
            {
                findPlotElements = new List<XElement>();
                foreach (var plotElement in plotElements)
                {
                    int count = plotElement.Elements("attach")
                        .Where<XElement>(attach => attach.Attribute("type").Value == type)
                        .Where<XElement>(attach => attach.Attribute("key").Value == key)
                        .Select<XElement, XElement>(attach => attach).Count();
                    if (count > 0)
                    {
                        findPlotElements.Add(plotElement);
                    }

                }
                return findPlotElements;
            }

            return null;
        }
    }
}
