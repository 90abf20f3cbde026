/*
 * Reads and rewrites entries inside a project file that is a ZIP archive of XML and data files,
 * and builds a new one from a skeleton folder on disk. Each method that touches an archive first
 * waits on the static Mutex, opens the archive through GetZipArchive in Read or Update mode, works
 * on one entry and disposes the archive before releasing, so two calls through this class never
 * hold it at once. Replacing an entry means adding the new content with CreateEntryFromFile and
 * then deleting the old entry. SaveFile, SavePsNRunrecordFile and Save log and rethrow failures,
 * InitProjectEnvironment lets them propagate, and the rest log them and return null, false or
 * nothing.
 */
using DravoLio.Utilities.Commons;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Xml.Linq;

namespace DravoLio.Utilities.Helpers
{
    public class ProjectHelper
    {
        /// <summary>
        /// File names of the XML documents held at the root of a project archive, except the run
        /// record, which InitProjectEnvironment places in the extensions folder.
        /// </summary>
        public const string ASSETS_PROJECT_FILENAME = "assets.xml";
        public const string MANIFEST_PROJECT_FILENAME = "manifest.xml";
        public const string WORKSPACE_PROJECT_FILENAME = "workspace.xml";
        public const string PSNRUNRECORD_PROJECT_FILENAME = "psn-runrecord.xml";

        /// <summary>
        /// Folder parts for paths on disk, with backslashes on both sides, so projectDirectory C:\p
        /// plus DATA_PROJECT_DIRECTORY gives C:\p\data\.
        /// </summary>
        public const string DATA_PROJECT_DIRECTORY = "\\data\\";
        public const string CONFIG_PROJECT_DIRECTORY = "\\config\\";
        public const string EXTENSIONS_PROJECT_DIRECTORY = "\\extensions\\";

        /// <summary>
        /// Prefixes for entry names inside the archive, which use forward slashes;
        /// DATA_DIRECTORY_NAME + "ab.json" names the entry data/ab.json.
        /// </summary>
        public const string DATA_DIRECTORY_NAME = "data/";
        public const string CONFIG_DIRECTORY_NAME = "config/";
        public const string EXTENSIONS_DIRECTORY_NAME = "extensions/";

        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private static ProjectHelper _singleton = null;

        /// <summary>
        /// An unnamed Mutex, so it only orders threads within this process. A Mutex belongs to the
        /// thread that waited on it, so each method releases it on that same thread; a thread
        /// already holding it can wait again without blocking.
        /// </summary>
        public static Mutex Mutex = new Mutex();
        /// <summary>
        /// Fills _singleton once before first use, so GetInstance never returns null; further
        /// instances can still be made with new, and all of them share the static Mutex.
        /// </summary>
        static ProjectHelper()
        {
            _singleton = new ProjectHelper();
        }

        public static ProjectHelper GetInstance()
        {
            return _singleton;
        }

        /// <summary>
        /// Parses one entry as XML. A missing project file makes GetZipArchive return null, so
        /// GetEntry throws, the catch logs it and null comes back; a missing entry also gives null.
        /// </summary>
        public XDocument OpenFile(string projectPath, string entryName)
        {
            Mutex.WaitOne();
            XDocument doc = null;
            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(entryName);
                    if (entry != null)
                    {
                        doc = LinqToXmlHelper.Load(entry.Open());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
            return doc;
        }

        /// <summary>
        /// Replaces entryName with the contents of the file at tempSavePath, which must exist on
        /// disk. Update mode holds the archive in memory and writes it back when the using block
        /// disposes it.
        /// </summary>
        public void SaveFile(string projectPath, string tempSavePath, string entryName)
        {
            Mutex.WaitOne();

            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Update))
                {
                    ZipArchiveEntry entry = archive.GetEntry(entryName);
                    // The entry name is used exactly as given, so entryName must carry any folder
                    // prefix such as data/.
                    archive.CreateEntryFromFile(tempSavePath, entryName);
                    if (entry != null)
                    {
                        // The existing entry is removed once the new one is written, because
                        // CreateEntryFromFile always adds a new entry and would otherwise leave
                        // two entries with the same name. A failed write leaves the old one.
                        entry.Delete();
                    }
                }

            }
            catch (Exception ex)
            {
                // Passed on, so the caller does not go on as if the entry were saved.
                _logger.Error(ex.Message);
                throw;
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same replacement as SaveFile, but entryName is given without its folder, e.g.
        /// psn-runrecord.xml becomes extensions/psn-runrecord.xml.
        /// </summary>
        public void SavePsNRunrecordFile(string projectPath, string tempSavePath, string entryName)
        {
            Mutex.WaitOne();

            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Update))
                {
                    // The entry lives under extensions/, so the old one is looked up there and replaced.
                    ZipArchiveEntry entry = archive.GetEntry(EXTENSIONS_DIRECTORY_NAME + entryName);
                    archive.CreateEntryFromFile(tempSavePath, EXTENSIONS_DIRECTORY_NAME + entryName);
                    if (entry != null)
                    {
                        entry.Delete();
                    }
                }

            }
            catch (Exception ex)
            {
                // Passed on, so the caller does not go on as if the entry were saved.
                _logger.Error(ex.Message);
                throw;
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Adds the JSON file at newJsonPath as data/&lt;newPlotUUid&gt;.json, e.g. uuid ab12 gives
        /// data/ab12.json. No existing entry is looked up or removed, and failures are only logged.
        /// </summary>
        public void SavePlotFile(string projectPath, string newJsonPath, string newPlotUUid)
        {
            Mutex.WaitOne();

            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Update))
                {
                    archive.CreateEntryFromFile(newJsonPath, DATA_DIRECTORY_NAME + newPlotUUid + ".json");
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
        }

        /// <summary>
        /// Reports whether entryName is present; a missing project file or any read error is logged
        /// and reported as false, the same answer as a missing entry.
        /// </summary>
        public bool ExistsFile(string projectPath, string entryName)
        {
            Mutex.WaitOne();
            bool isExited = false;
            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(entryName);
                    if (entry != null)
                    {
                        isExited = true;
                    }
                    else
                    {
                        isExited = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
            return isExited;
        }

        /// <summary>
        /// Removes entryName if present; an absent entry or a failed open changes nothing and
        /// raises nothing to the caller.
        /// </summary>
        public void DeleteFile(string projectPath, string entryName)
        {
            Mutex.WaitOne();
            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Update))
                {
                    ZipArchiveEntry entry = archive.GetEntry(entryName);
                    if (entry != null)
                    {
                        entry.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
        }

        /// <summary>
        /// Copies one entry to extractPath and returns true; returns false when the entry is
        /// missing or any step throws.
        /// </summary>
        public bool ExtractFile(string projectPath, string entryName, string extractPath)
        {
            Mutex.WaitOne();

            bool success = true;
            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(entryName);
                    if (entry != null)
                    {
                        // ExtractToFile without the overwrite flag throws IOException when the
                        // target exists, so an older copy is deleted first.
                        if (File.Exists(extractPath))
                        {
                            File.Delete(extractPath);
                        }

                        entry.ExtractToFile(extractPath);
                    }
                    else
                    {
                        // A missing entry is not logged, only reported as false.
                        success = false;
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                success = false;
            }

            Mutex.ReleaseMutex();
            return success;
        }

        /// <summary>
        /// Builds a fresh project archive at projectFilePath: creates the config, data and
        /// extensions folders and four XML files under projectDirectory, zips that folder through
        /// ZipHelper, then deletes what it created. Nothing is caught here, so a failure reaches
        /// the caller.
        /// </summary>
        public void InitProjectEnvironment(string projectFilePath, string projectDirectory, string projectName)
        {
            Mutex.WaitOne();
            try
            {
                string configDirectoryPath = projectDirectory + CONFIG_PROJECT_DIRECTORY;
                Directory.CreateDirectory(configDirectoryPath);

                string dataDirectoryPath = projectDirectory + DATA_PROJECT_DIRECTORY;
                Directory.CreateDirectory(dataDirectoryPath);

                string extensionsDirectoryPath = projectDirectory + EXTENSIONS_PROJECT_DIRECTORY;
                Directory.CreateDirectory(extensionsDirectoryPath);

                // Root files are joined with a forward slash while folders use backslashes;
                // Windows file APIs accept the mix, e.g. C:\p/manifest.xml.
                string manifestFilePath = projectDirectory + "/" + MANIFEST_PROJECT_FILENAME;
                LinqToXmlHelper.CreateManifestXmlFile(manifestFilePath);

                string assetsFilePath = projectDirectory + "/" + ASSETS_PROJECT_FILENAME;
                LinqToXmlHelper.CreateAssetXmlFile(assetsFilePath);

                string workspaceFilePath = projectDirectory + "/" + WORKSPACE_PROJECT_FILENAME;
                LinqToXmlHelper.CreateWorkspaceXmlFile(workspaceFilePath, projectDirectory);

                // The run record goes inside the extensions folder rather than the root, matching
                // the extensions/ prefix SavePsNRunrecordFile uses for this entry.
                string psn_runrecordFilePath = projectDirectory + EXTENSIONS_PROJECT_DIRECTORY + PSNRUNRECORD_PROJECT_FILENAME;
                LinqToXmlHelper.CreatePsNRunrecordXmlFile(psn_runrecordFilePath);

                ZipHelper.ZipFileFromDirectory(projectDirectory, projectFilePath, 4);

                // Only the items this method created are removed, and projectDirectory itself is left
                // in place. The psn run record goes away together with the extensions directory. A
                // failure before this point leaves the skeleton on disk; the mutex is released.
                FileHelper.DeleteDirOrFile(dataDirectoryPath);
                FileHelper.DeleteDirOrFile(configDirectoryPath);
                FileHelper.DeleteDirOrFile(extensionsDirectoryPath);
                FileHelper.DeleteDirOrFile(workspaceFilePath);
                FileHelper.DeleteDirOrFile(manifestFilePath);
                FileHelper.DeleteDirOrFile(assetsFilePath);
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 打开ZIP压缩包文件
        /// </summary>
        /// <param name="zipFileName">ZIP压缩包文件名</param>
        /// <param name="entryName">压缩包文件入口名</param>
        /// <returns>返回XML文档对象</returns>
        public XDocument Open(string zipFileName, string entryName)
        {
            // Same steps as OpenFile: null comes back for a missing entry, a missing archive or an
            // XML load error, each failure logged.
            Mutex.WaitOne();
            XDocument doc = null;
            try
            {

                using (ZipArchive archive = GetZipArchive(zipFileName, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(entryName);
                    if (entry != null)
                    {
                        doc = LinqToXmlHelper.Load(entry.Open());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
            return doc;
        }

        /// <summary>
        /// Looks up relDirectoryName + entryName by plain concatenation, so relDirectoryName needs
        /// its trailing slash, as in DATA_DIRECTORY_NAME: "data/" + "a.xml" gives data/a.xml.
        /// </summary>
        public XDocument Open(string zipFileName, string relDirectoryName, string entryName)
        {
            Mutex.WaitOne();
            XDocument doc = null;
            try
            {

                using (ZipArchive archive = GetZipArchive(zipFileName, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(relDirectoryName + entryName);
                    if (entry != null)
                    {
                        doc = LinqToXmlHelper.Load(entry.Open());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
            return doc;
        }

        /// <summary>
        /// Returns the entry's bytes as an in-memory copy, or null if the entry or the archive is
        /// missing or reading fails.
        /// </summary>
        public Stream OpenStream(string zipFileName, string entryName)
        {
            Mutex.WaitOne();
            Stream stream = null;
            try
            {

                using (ZipArchive archive = GetZipArchive(zipFileName, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(entryName);
                    if (entry != null)
                    {
                        // Copying into a MemoryStream lets the result outlive the archive, which
                        // is disposed when the using block ends; the caller owns and disposes the
                        // returned stream.
                        stream = new MemoryStream();
                        using (Stream entryStream = entry.Open())
                        {
                            entryStream.CopyTo(stream);
                        }
                        // The copy left the position at the end, so it is rewound for a reader to
                        // start from the first byte.
                        stream.Position = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
            return stream;
        }

        /// <summary>
        /// 保存文件到ZIP压缩包
        /// </summary>
        /// <param name="zipFileName">ZIP压缩包文件名</param>
        /// <param name="entryName">压缩包文件入口名</param>
        /// <param name="doc">XML文件对象</param>
        public void Save(string zipFileName, string entryName, XDocument doc)
        {
            // Writes doc through a temp file and replaces entryName with it, in the same
            // add-then-delete order as SaveFile; a null doc or a failed write is logged and
            // rethrown.
            Mutex.WaitOne();

            try
            {

                using (ZipArchive archive = GetZipArchive(zipFileName, ZipArchiveMode.Update))
                {
                    ZipArchiveEntry entry = archive.GetEntry(entryName);

                    // The document is staged in the project temp directory under the entry name.
                    // An entryName that contains a folder such as data/x.xml needs that subfolder
                    // to exist there; until the new entry is written the old one stays.
                    string tempDocPath = Common.ProjectTempDirectory + "\\" + entryName;
                    // XDocument.Save overwrites an earlier temp file of the same name, so repeated
                    // saves of one entry reuse the path.
                    doc.Save(tempDocPath);
                    archive.CreateEntryFromFile(tempDocPath, entryName);
                    if (entry != null)
                    {
                        entry.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                // Passed on, so the caller does not go on as if the entry were saved.
                _logger.Error(ex.Message);
                throw;
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 删除ZIP压缩包中指定的文件
        /// </summary>
        /// <param name="zipFileName">ZIP压缩包文件名</param>
        /// <param name="entryName">压缩包文件入口名</param>
        public void Delete(string zipFileName, string relDirectoryName, string entryName)
        {
            // Removes relDirectoryName + entryName if present, joined the same way as the
            // three-argument Open; failures are logged and not raised.
            Mutex.WaitOne();
            try
            {

                using (ZipArchive archive = GetZipArchive(zipFileName, ZipArchiveMode.Update))
                {
                    ZipArchiveEntry entry = archive.GetEntry(relDirectoryName + entryName);
                    if (entry != null)
                    {
                        entry.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
        }

        /// <summary>
        /// Adds the file at newJsonPath as data/&lt;newPlotUUid&gt;&lt;suffix&gt;; the suffix is
        /// appended verbatim with no dot added, so uuid ab12 with suffix .json gives
        /// data/ab12.json. As in SavePlotFile, an existing entry of that name is not removed.
        /// </summary>
        public void SaveWorkflowFile(string projectPath, string newJsonPath, string newPlotUUid, string suffix)
        {
            Mutex.WaitOne();

            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Update))
                {
                    archive.CreateEntryFromFile(newJsonPath, DATA_DIRECTORY_NAME + newPlotUUid + suffix);
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
        }

        /// <summary>
        /// Same as SaveWorkflowFile for the file at newPath, named
        /// data/&lt;newtUUid&gt;&lt;suffix&gt;, with failures only logged.
        /// </summary>
        public void SaveDatasetFile(string projectPath, string newPath, string newtUUid, string suffix)
        {
            Mutex.WaitOne();

            try
            {

                using (ZipArchive archive = GetZipArchive(projectPath, ZipArchiveMode.Update))
                {
                    archive.CreateEntryFromFile(newPath, DATA_DIRECTORY_NAME + newtUUid + suffix);
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            Mutex.ReleaseMutex();
        }

        /// <summary>
        /// Opens the archive in the given mode, retrying while the file is locked. Returns null
        /// when the file does not exist, after the twentieth IOException, or after any other
        /// exception; callers then fail at their first use of the archive and land in their own
        /// catch.
        /// </summary>
        private ZipArchive GetZipArchive(string filePath, ZipArchiveMode mode)
        {
            ZipArchive result = null;
            int times = 0;
            // 如果文件不存在，这里直接返回
            if (!File.Exists(filePath))
            {
                return null;
            }

            while (true)
            {
                times++;
                try
                {
                    result = ZipFile.Open(filePath, mode);
                }
                // 如果任何进程占用文件，这里可能就会出现IOException，线程等待0.3秒后继续尝试，直到20次后直接丢弃掉
                catch (IOException exp)
                {
                    // Attempts 1 to 19 each log and sleep 300 ms, so the last attempt starts about
                    // 5.7 seconds after the first; the twentieth failure returns null without
                    // being logged.
                    if (times >= 20)
                    {
                        return null;
                    }
                    _logger.Error(exp);
                    Thread.Sleep(300);
                    continue;
                }
                // 其他异常只记录日志
                catch (Exception ex)
                {
                    // Not retried; the break below then returns result, which is still null.
                    _logger.Error(ex);
                }
                break;
            }
            return result;
        }
    }
}
