/*
 * Builds a new workspace package. It writes manifest, assets and workspace XML files next to the
 * target zip path, and in project mode also config, data and extensions folders with a PsN
 * run-record file. It zips that folder into the zip path and then deletes the generated files.
 * GlobalEnvironment and ProjectEnvironment call the protected Init with their mode. Failures are
 * logged and swallowed, so callers get no signal.
 */
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using System;
using System.IO;
using System.IO.Compression;

namespace DravoLio.Models.EnvironmentService
{
    public class EnvironmentBase
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        public EnvironmentBase()
        {

        }
        /// <summary>
        /// 初始化全局工程文件内容
        /// </summary>
        protected void Init(EnvironmentMode mode, string zipFilePath)
        {
            try
            {
                _logger.Info("开始创建项目文件");
                string dicName = Path.GetDirectoryName(zipFilePath);
                string workspaceFilePath = dicName + "\\workspace.xml";
                string manifestFilePath = dicName + "\\manifest.xml";
                string assetsFilePath = dicName + "\\assets.xml";
                string recentFilePath = dicName + @"\recent.xml";
                string configDir = dicName + "\\config/";
                string dataDir = dicName + "\\data/";
                string extensionsDir = dicName + "\\extensions/";
                string exportDir = dicName + "\\export";
                string reportDir = dicName + "\\report";
                // The workspace XML records the Documents folder in global mode and the package's
                // own folder in project mode.
                string workingDirectory = Common.MyDocumentsPath;
                if (mode == EnvironmentMode.Project)
                {
                    // Creating these subfolders also creates dicName when it is missing.
                    Directory.CreateDirectory(extensionsDir);
                    Directory.CreateDirectory(configDir);
                    Directory.CreateDirectory(dataDir);
                    LinqToXmlHelper.CreatePsNRunrecordXmlFile(extensionsDir + "psn-runrecord.xml");
                    workingDirectory = dicName;
                }
                else
                {
                    Directory.CreateDirectory(dicName);
                    Directory.CreateDirectory(dicName + "\\data/");
                }
                LinqToXmlHelper.CreateManifestXmlFile(manifestFilePath);
                LinqToXmlHelper.CreateAssetXmlFile(assetsFilePath);
                LinqToXmlHelper.CreateWorkspaceXmlFile(workspaceFilePath, workingDirectory);
                // The whole folder is zipped, including any files already in it, not just the ones
                // written here.
                ZipHelper.ZipFileFromDirectory(dicName, zipFilePath, 4);
                // Only the generated XML files and the data folder are removed. In project mode
                // config and extensions are removed too, and empty export and report folders are
                // left for later output.
                FileHelper.DeleteDirOrFile(workspaceFilePath);
                FileHelper.DeleteDirOrFile(manifestFilePath);
                FileHelper.DeleteDirOrFile(assetsFilePath);
                FileHelper.DeleteDirOrFile(dataDir);
                if (mode == EnvironmentMode.Project)
                {
                    FileHelper.DeleteDirOrFile(configDir);
                    FileHelper.DeleteDirOrFile(extensionsDir);
                    Directory.CreateDirectory(exportDir);
                    Directory.CreateDirectory(reportDir);
                }
                _logger.Info("结束创建项目文件");
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

    }
}
