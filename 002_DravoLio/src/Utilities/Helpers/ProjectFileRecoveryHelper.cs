/*
 * Checks that a project archive, a zip file, holds the entries its project tree refers to, and
 * keeps a backup copy of it in the temp directory for restoring. ValidateMasproj checks that the
 * fixed top-level XML entries exist and walks the node tree for each node's data files.
 * ValidateXmlInMasproj opens those XML entries and checks their element structure. Both hold
 * ProjectHelper.Mutex while reading the archive and release it before returning. BackUpMasproj and
 * RecoveryMasproj copy the file to and from a temp name derived from its path by PathToMD5, so the
 * same path always maps to the same backup.
 */
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Views.Pojo.ProjectExplorer;
using NGettext.Wpf;
using NLog;
using System;
using System.Data.SqlTypes;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using static DravoLio.Views.Pojo.ProjectExplorer.ProjectPojo;
using Translation = NGettext.Wpf.Translation;

namespace DravoLio.Utilities.Helpers
{
    public static class ProjectFileRecoveryHelper
    {
        /// <summary>
        /// Fixed key that PathToMD5 passes to DESHelper.Encrypt. Changing it changes every backup
        /// file name, so existing backups would no longer be found.
        /// </summary>
        private static string DESKey = "MASPROJ";
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        #region private method

        //获取ZipArchive的帮助类方法
        private static ZipArchive GetZipArchive(string filePath, ZipArchiveMode mode = ZipArchiveMode.Read)
        {
            // Opens the archive, retrying on IOException, such as a file held by another process.
            // It makes up to 20 attempts with 300 ms pauses, about 5.7 s of waiting, then returns
            // null. A missing file returns null at once, and any other exception is logged and
            // also gives null without retry.
            ZipArchive result = null;

            int retryTime = 0;
            if (!File.Exists(filePath))
                return null;
            while (true)
            {
                retryTime++;
                try
                {
                    result = ZipFile.Open(filePath, mode);
                }
                catch (IOException e)
                {
                    if (retryTime < 20)
                    {
                        _logger.Error(e);
                        Thread.Sleep(300);
                        continue;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
                break;
            }

            return result;
        }

        //对树状的节点进行遍历检测
        private static void RecurseValidateDataById(ProjectPojo pojo, ZipArchive zipArchive, ref bool result)
        {
            // Checks one node and then its children depth-first. The result is shared through ref
            // and starts true from the caller; once any node fails, every remaining call returns
            // at once, so only the first missing file is logged.
            if (result == false)
                return;
            if (pojo.NodeType == ProjectNodeType.Dataset)
            {
                //检测ISD里Dataset的数据文件是否存在
                if (zipArchive.GetEntry("data/" + pojo.ID + ".csv") == null || zipArchive.GetEntry("data/" + pojo.ID + ".json") == null)
                {
                    _logger.Info(string.Format(Translation._("Dataset节点 <{0},{1}> 缺少对应的xml或csv文件"), pojo.Name, pojo.ID));
                    result = false;
                    return;
                }
            }

            if (pojo.NodeType == ProjectNodeType.Workflow)
            {
                // 检测ISD里的WorkFlow节点中的Resources是否都存在

                var workFlowPojo = pojo as WorkflowPojo;
                foreach (var resourcePair in workFlowPojo.ResourcesDic)
                {
                    string itemId = resourcePair.Value;

                    // Only the part before the first '@' names the data file. For example, "abc@x"
                    // checks data/abc.csv or data/abc.xlsx, and either one is enough.
                    if (resourcePair.Value.Contains('@'))
                    {
                        itemId = resourcePair.Value.Split('@').FirstOrDefault();
                    }
                    if (zipArchive.GetEntry("data/" + itemId + ".csv") == null && zipArchive.GetEntry("data/" + itemId + ".xlsx") == null)
                    {
                        _logger.Info(string.Format(Translation._("Workflow节点 <{0},{1}> 中的关联资源 {2} 缺少对应的csv或xlsx文件"), pojo.Name, pojo.ID, itemId));
                        result = false;
                        return;
                    }


                }
            }

            if (pojo.NodeType == ProjectNodeType.Asset)
            {
                if (zipArchive.GetEntry("data/" + pojo.ID + ".json") == null)
                {
                    _logger.Info(string.Format(Translation._("Assest节点 <{0},{1}> 缺少对应的json文件"), pojo.Name, pojo.ID));
                    result = false;
                    return;
                }
            }

            if (pojo.NodeType == ProjectNodeType.Results)
            {
                // 检测ISD里的Results节点中的数据是否都存在
                if (zipArchive.GetEntry("data/" + pojo.ID + ".html") == null || zipArchive.GetEntry("data/" + pojo.ID + ".xlsx") == null)
                {
                    _logger.Info(string.Format(Translation._("results节点 <{0},{1}> 缺少对应的html或xlsx文件"), pojo.Name, pojo.ID));
                    result = false;
                    return;
                }
            }
            // Nodes of any other type are not checked themselves, but their children are.
            if (pojo.Child != null)
            {
                foreach (var tmp in pojo.Child)
                {
                    RecurseValidateDataById(tmp, zipArchive, ref result);
                }
            }
        }

        #endregion

        #region public method
        /// <summary>
        /// Returns true when the archive has the required XML entries and every data file the tree
        /// refers to. A missing or unopenable archive fails only when isFirst is set; otherwise it
        /// passes unchecked. psn-runrecord.xml is required only in Project mode.
        /// </summary>
        public static bool ValidateMasproj(string projectPath, ProjectPojo pojo, EnvironmentMode environmentMode, bool isFirst = false)
        {
            DravoLio.Utilities.Helpers.ProjectHelper.Mutex.WaitOne();
            bool result = true;
            try
            {
                // 检测文件是否存在
                var zipArchive = GetZipArchive(projectPath);
                if (isFirst && zipArchive == null)
                {
                    result = false;
                }

                if (zipArchive != null)
                {

                    // 检测manifest.xml,    assets.xml,    workspace.xml,  extensions/psn-runrecord.xml是否存在
                    if (zipArchive.GetEntry(@"manifest.xml") == null ||
                        zipArchive.GetEntry(@"assets.xml") == null ||
                        zipArchive.GetEntry(@"workspace.xml") == null ||
                        (environmentMode == EnvironmentMode.Project && zipArchive.GetEntry(@"extensions/psn-runrecord.xml") == null))
                    {
                        _logger.Info(string.Format(Translation._("项目文件中缺少 {0}，{1}，{2} 或{3}"), "manifest.xml",
                            "assets.xml", "workspace.xml", "extensions/psn-runrecord.xml"));
                        result = false;
                    }
                    // 检测manifest.xml里的Dataset, Workflow, Asset, Results节点对应的文件
                    if (pojo != null)
                    {
                        RecurseValidateDataById(pojo, zipArchive, ref result);
                    }

                }
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }
            catch (Exception e)
            {
                // An exception while checking releases the mutex and returns true, the same as a
                // passing archive.
                _logger.Info("项目文件校验异常 " + e.Message);
                _logger.Error(e.Message);
                DravoLio.Utilities.Helpers.ProjectHelper.Mutex.ReleaseMutex();
                return true;
            }

            if (result)
            {
                _logger.Info("项目文件校验成功");
            }
            else
            {
                _logger.Info("项目文件校验失败");
            }
            DravoLio.Utilities.Helpers.ProjectHelper.Mutex.ReleaseMutex();

            return result;
        }

        /// <summary>
        /// Returns true when manifest.xml has root/project/data and root/project/workflows, and
        /// assets.xml has root/plots and root/external/nonmem with results and tables.
        /// workspace.xml must have root/component, and in Project mode only, psn-runrecord.xml must
        /// have a root. The first failure jumps to Cleanup and skips the remaining documents.
        /// </summary>
        public static bool ValidateXmlInMasproj(string projectPath, EnvironmentMode environmentMode, bool isFirst = false)
        {
            DravoLio.Utilities.Helpers.ProjectHelper.Mutex.WaitOne();
            bool result = true;
            // 检测文件是否存在
            var zipArchive = GetZipArchive(projectPath);
            if (isFirst && zipArchive == null)
            {
                result = false;
            }
            if (zipArchive != null)
            {
                try
                {
                    // 检测manifest.xml结构是否正确
                    var manifestXDocument = LinqToXmlHelper.Load(zipArchive.GetEntry(@"manifest.xml").Open());
                    if (manifestXDocument == null ||
                        manifestXDocument.Root == null ||
                        manifestXDocument.Root.Element("project") == null ||
                        manifestXDocument.Root.Element("project").Element("data") == null ||
                        manifestXDocument.Root.Element("project").Element("workflows") == null)
                    {
                        result = false;
                        goto Cleanup;
                    }
                    // 检测assets.xml结构是否正确
                    var assetsXDocument = LinqToXmlHelper.Load(zipArchive.GetEntry(@"assets.xml").Open());
                    if (assetsXDocument == null ||
                        assetsXDocument.Root == null ||
                        assetsXDocument.Root.Element("plots") == null ||
                        assetsXDocument.Root.Element("external") == null ||
                        assetsXDocument.Root.Element("external").Element("nonmem") == null ||
                        assetsXDocument.Root.Element("external").Element("nonmem").Element("results") == null ||
                        assetsXDocument.Root.Element("external").Element("nonmem").Element("tables") == null)
                    {
                        result = false;
                        goto Cleanup;
                    }

                    // 检测workspace.xml结构是否正确
                    var workspaceXDocument = LinqToXmlHelper.Load(zipArchive.GetEntry(@"workspace.xml").Open());
                    if (workspaceXDocument == null ||
                        workspaceXDocument.Root == null ||
                        workspaceXDocument.Root.Element("component") == null)
                    {
                        result = false;
                        goto Cleanup;
                    }

                    // 检测psn-runrecord.xml结构是否正确
                    if (environmentMode == EnvironmentMode.Project)
                    {
                        var psnRunrecordXDocument = LinqToXmlHelper.Load(zipArchive.GetEntry(@"extensions/psn-runrecord.xml").Open());
                        if (psnRunrecordXDocument == null ||
                            psnRunrecordXDocument.Root == null)
                        {
                            result = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Info("xml文件校验异常 " + e.Message);
                    _logger.Error(e.Message);
                    result = false;
                }

            }
        // Every path through the method ends here. It disposes the archive before releasing the
        // mutex, so the archive is closed before another holder of the mutex opens it.
        Cleanup:
            if (zipArchive != null)
            {
                zipArchive.Dispose();
            }
            DravoLio.Utilities.Helpers.ProjectHelper.Mutex.ReleaseMutex();
            return result;
        }

        /// <summary>
        /// Copies the project file over its previous backup, if any. The backup name is PathToMD5
        /// of the path appended directly to Common.AllTempDirectory. Any copy failure is logged and
        /// returns false.
        /// </summary>
        public static bool BackUpMasproj(string projectPath)
        {
            try
            {
                var md5File = PathToMD5(projectPath);
                var backupPath = Common.AllTempDirectory + md5File;
                File.Copy(projectPath, backupPath, true);
                _logger.Info("文件备份成功 ");
                return true;
            }
            catch (Exception e)
            {
                _logger.Info("文件备份异常 " + e.Message);
                _logger.Error(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Restores the backup made by BackUpMasproj over the project file. The path string must
        /// match the one used for the backup exactly, since a different spelling or case yields a
        /// different name.
        /// </summary>
        public static bool RecoveryMasproj(string projectPath)
        {
            try
            {
                var md5File = PathToMD5(projectPath);
                var backupPath = Common.AllTempDirectory + md5File;
                if (!File.Exists(backupPath))
                {
                    _logger.Info("文件恢复失败, 备份文件不存在");
                    return false;
                }

                try
                {
                    // A failed copy, such as when the project file is still open elsewhere, gets
                    // one more try after 300 ms. A second failure goes to the outer catch and
                    // returns false.
                    File.Copy(backupPath, projectPath, true);
                }
                catch (Exception e)
                {
                    _logger.Info("文件恢复异常 " + e.Message);
                    _logger.Error(e.Message);
                    Thread.Sleep(300);
                    File.Copy(backupPath, projectPath, true);
                }

                _logger.Info("文件恢复成功");
                return true;
            }
            catch (Exception e)
            {
                _logger.Info("文件恢复异常 " + e.Message);
                _logger.Error(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Derives a 32-character lowercase hex file name from the path through DESHelper.Encrypt
        /// with the fixed key. The same path always gives the same name, and an empty path gives an
        /// empty string.
        /// </summary>
        public static string PathToMD5(string projectPath)
        {
            return DESHelper.Encrypt(projectPath, DESKey);
        }
        #endregion
    }
}
