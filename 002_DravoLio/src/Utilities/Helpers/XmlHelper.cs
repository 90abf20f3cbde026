/*
 * Works on project XML and run folders. It finds the latest analysis time for a model, resolves
 * the file behind an element's path attributes, and renames, deletes or copies workflow entries in
 * a manifest. The three workflow methods follow one pattern: load from the stream, walk
 * manifest/project/workflows, change the workflow elements whose id matches, then save to
 * savePath. Any exception, including a missing level in that walk, is logged instead of rethrown,
 * and an error before Save means nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using DravoLio.Managers;
using NLog;

namespace DravoLio.Utilities.Helpers
{
    public class XmlHelper
    {
        /// <summary>
        /// 日期时间格式
        /// </summary>
        public const string DateTimeFormatter = "yyyy-MM-dd HH:mm:ss";

        #region fields

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion fields

        /// <summary>
        /// get max time
        /// </summary>
        /// <param name="subFolder"></param>
        /// <param name="modelFileName"></param>
        /// <param name="modelFileFullName"></param>
        /// <returns></returns>
        public static DateTime GetMaxTime(DirectoryInfo[] subFolder, string modelFileName, string modelFileFullName)
        {
            // If no folder yields a run time, the first pass leaves the current time here, and the
            // second pass can only move it later.
            DateTime maxTime = DateTime.Now;
            bool flag = false;
            bool isFirst = true;
            foreach (DirectoryInfo subDir in subFolder)
            {
                flag = false;
                // A folder is read only if it holds version_and_option_info.txt, and only when
                // that text contains modelFileName.
                foreach (FileInfo subFile in subDir.GetFiles())
                {
                    if (subFile.Name.Equals("version_and_option_info.txt"))
                    {
                        flag = true;
                        break;
                    }
                }

                if (flag)
                {
                    string versionInfo = FileHelper.ReadTextFile(subDir.FullName + "\\" + "version_and_option_info.txt");
                    if (versionInfo.Contains(modelFileName))
                    {
                        // The pattern takes the text after "Run started: " up to the last word
                        // character before a question mark or line end. Trailing spaces or a
                        // carriage return fall outside the match.
                        if (RegexHelper.IsMatch(versionInfo, @"(?<=Run started: )[^?\n]+\b"))
                        {
                            string time = RegexHelper.GetMatchValue(versionInfo, @"(?<=Run started: )[^?\n]+\b");
                            // Removing " at " lets DateTime.Parse, which uses the current culture,
                            // read the text. Text it cannot read throws, and nothing in this
                            // method catches that.
                            DateTime analysisTime = DateTime.Parse(time.Replace(" at ", " "));

                            // The first run time found replaces the current-time default outright.
                            // Later ones replace it only when they are later.
                            if (isFirst)
                            {
                                maxTime = analysisTime;
                                isFirst = false;
                            }
                            else
                            {
                                if (DateTime.Compare(analysisTime, maxTime) > 0)
                                {
                                    maxTime = analysisTime;
                                }
                            }
                        }
                    }
                }
            }

            // The second pass checks each folder whose name contains .nm7. It reads the last write
            // time of the .xml file named from FileHelper.GetFileShortName(modelFileFullName), and
            // a later write time beats the run time.
            DateTime savedLastTime = maxTime;
            foreach (DirectoryInfo subDir in subFolder)
            {
                if (subDir.Name.Contains(".nm7"))
                {
                    FileInfo fileInfo = new FileInfo(subDir.FullName + "\\" + FileHelper.GetFileShortName(modelFileFullName) + ".xml");
                    // FileInfo reports a fixed very early time for a missing file, so a missing
                    // file never wins the comparison.
                    DateTime lastWriteTime = fileInfo.LastWriteTime;
                    if (DateTime.Compare(savedLastTime, lastWriteTime) < 0)
                    {
                        savedLastTime = lastWriteTime;
                    }
                }
            }

            return savedLastTime;
        }

        /// <summary>
        /// 检查元素是否存在
        /// </summary>
        /// <param name="element">节点元素</param>
        public static string CheckExistsNodePath(XmlElement element)
        {
            // Returns the first path that FileHelper.FileExists accepts, or the empty string when
            // neither attribute qualifies. GetAttribute gives the empty string for a missing
            // attribute.
            string exsitsPath = string.Empty;
            string absPath = element.GetAttribute("abs-path");
            string relPath = element.GetAttribute("rel-path");

            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                // In project mode, rel-path is taken relative to the folder of
                // EnvironmentManager.ZipFilePath, and that location is tried first. When it is
                // accepted, abs-path is rewritten to it, so the element follows the project.
                string absProjectRelPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + relPath;

                if (FileHelper.FileExists(absProjectRelPath))
                {
                    element.SetAttribute("abs-path", absProjectRelPath);
                    exsitsPath = absProjectRelPath;
                }
                else
                {
                    // Otherwise an accepted abs-path is kept, and rel-path is reset to
                    // FileHelper.GetFileName of that path.
                    if (FileHelper.FileExists(absPath))
                    {
                        element.SetAttribute("rel-path", FileHelper.GetFileName(absPath));
                        exsitsPath = absPath;
                    }
                    else if (FileHelper.FileExists(absPath) && !FileHelper.FileExists(absProjectRelPath))
                    {
                        element.SetAttribute("rel-path", FileHelper.GetFileName(absPath));
                        exsitsPath = absPath;
                    }
                    else if (FileHelper.FileExists(absProjectRelPath) && !FileHelper.FileExists(absPath))
                    {
                        element.SetAttribute("abs-path", absProjectRelPath);
                        exsitsPath = absProjectRelPath;
                    }
                }
            }
            else
            {
                // Outside project mode the element is only read, never changed. abs-path is tried
                // first, then rel-path as given, which resolves against the process's current
                // directory.
                if (FileHelper.FileExists(absPath))
                {
                    exsitsPath = absPath;
                }
                else if (FileHelper.FileExists(relPath))
                {
                    exsitsPath = relPath;
                }
            }


            return exsitsPath;
        }

        /// <summary>
        /// 修改工作流名称
        /// </summary>
        /// <param name="path">playground.xml路径</param>
        ///  <param name="savePath">保存路径</param>
        /// <param name="workflowUuid">工作流ID</param>
        /// <param name="newName">修改后名称</param>
        public static void RenameWorkflowNodeWithUUidInProject(Stream path, string savePath, string workflowUuid, string newName)
        {
            XmlDocument xmlDoc = null;
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                foreach (XmlNode node in xmlDoc.SelectSingleNode("manifest")
                    .SelectSingleNode("project")
                    .SelectSingleNode("workflows")
                    .SelectNodes("workflow"))
                {
                    XmlElement xe = (XmlElement)node;
                    if (xe.GetAttribute("id").Equals(workflowUuid))
                    {
                        xe.SetAttribute("name", newName);
                        xe.SetAttribute("modify-time", System.DateTime.Now.ToString(DateTimeFormatter));
                    }
                }

                // The document is saved even when no workflow matched, so savePath receives the
                // loaded content either way unless an error came first.
                xmlDoc.Save(savePath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// 删除工作流
        /// </summary>
        /// <param name="path">manifest.xml</param>
        /// <param name="savePath"></param>
        /// <param name="workflowUuid">工作流ID</param>
        public static void DeleteWorkflowNodeWithUUidInProject(Stream path, string savePath, string workflowUuid)
        {
            XmlDocument xmlDoc = null;
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                XmlNode workflowNodes=xmlDoc.SelectSingleNode("manifest")
                    .SelectSingleNode("project")
                    .SelectSingleNode("workflows");
                foreach (XmlNode node in workflowNodes.ChildNodes)
                {
                    // Children are filtered by name before the cast, so comments or text nodes
                    // among them are skipped.
                    if(node.Name.Equals("workflow")){
                        XmlElement xe = (XmlElement)node;
                        if (xe.GetAttribute("id").Equals(workflowUuid))
                        {
                            // RemoveAll clears the element's attributes and children, then
                            // RemoveChild detaches it from workflows.
                            node.RemoveAll();
                            workflowNodes.RemoveChild(node);
                        }
                    }
                }

                xmlDoc.Save(savePath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Duplicates the workflow whose id is workflowUuid, gives the copy and its results element
        /// new ids and times, and appends the copy to workflows. When newResourcesDic has entries,
        /// the copy's resources are replaced with one dataset per entry, with name from the key and
        /// id from the value.
        /// </summary>
        public static void CopyWorkflowNodeWithUUidInProject(Stream path, string savePath, string workflowUuid, string newWorkflowUUid, string newResultsUUid,Dictionary<string,string> newResourcesDic)
        {
            XmlDocument xmlDoc = null;
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                XmlNode workflowNodes = xmlDoc.SelectSingleNode("manifest")
                    .SelectSingleNode("project")
                    .SelectSingleNode("workflows");

                foreach (XmlNode node in workflowNodes.ChildNodes)
                {
                    if (node.Name.Equals("workflow"))
                    {
                        XmlElement xe = (XmlElement)node;
                        if (xe.GetAttribute("id").Equals(workflowUuid))
                        {
                            // This is a deep clone, so the copy starts with every nested results
                            // and resources node of the source.
                            XmlNode workflow = xe.CloneNode(true);

                            XmlElement newWorkflow = (XmlElement)workflow;
                           
                            newWorkflow.SetAttribute("id", newWorkflowUUid);

                            // Example: a workflow named Fit becomes "Fit - 副本".
                            string workflowNewName = newWorkflow.GetAttribute("name") + " - 副本";
                            newWorkflow.SetAttribute("name", workflowNewName);
                            newWorkflow.SetAttribute("modify-time", System.DateTime.Now.ToString(DateTimeFormatter));

                            // A workflow without a results child makes SetAttribute throw here.
                            // The error is logged and nothing is saved.
                            XmlElement results =(XmlElement) workflow.SelectSingleNode("results");
                            results.SetAttribute("id", newResultsUUid);
                            results.SetAttribute("modify-time", System.DateTime.Now.ToString(DateTimeFormatter));


                            // The copy joins the same live child list the loop walks. It already
                            // carries newWorkflowUUid, so it does not match again as long as that
                            // id differs from workflowUuid.
                            workflowNodes.AppendChild(workflow);

                            XmlElement resources = (XmlElement)workflow.SelectSingleNode("resources");
                            // With an empty dictionary, or no resources element, the copy keeps
                            // the source's resources unchanged.
                            if (resources != null &&newResourcesDic.Count>0)
                            {
                                resources.RemoveAll();
                                foreach (var data in newResourcesDic) {
                                    XmlElement dataset = xmlDoc.CreateElement("dataset");
                                    dataset.SetAttribute("name", data.Key);
                                    dataset.SetAttribute("id", data.Value);
                                    resources.AppendChild(dataset);
                                }
                            }
                        }
                    }

                }

                xmlDoc.Save(savePath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
    
    }
}
