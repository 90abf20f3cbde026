/*
 * Static file-system helpers for the DravoLio desktop app. They read fit result files and CSVs,
 * either through FileHelpers engines or by hand-written parsing, write the plot module's JSON
 * config, detect text encodings, and delete, copy and probe files and directories. Most methods
 * catch exceptions, log them through NLog and return null, an empty string or false, so callers
 * must check the result instead of expecting an exception. The Async* methods run their
 * synchronous counterparts on a thread-pool task. A separate batch pipeline shares three static
 * lists: callers queue registry lines, file copies and echo lines, and StartHandleFiles later
 * writes them into one batch file and launches it, asking for elevation when needed.
 */
using DravoLio.Models.Persistent;
using DravoLio.Utilities.Commons;
using DravoLio.Views.Pojo;
using FileHelpers;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Xml;
using NGettext.Wpf;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Holds no instance state; every member is static, and the three queue fields are shared by
    /// all callers for the life of the process.
    /// </summary>
    public class FileHelper
    {
        //Logger.
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        //缓冲文件copy、echo列表.
        private static Dictionary<string, string> _fileCopyList = new Dictionary<string, string>();
        /// <summary>
        /// Batch lines queued by AddEchoList, InitConfigFile and InitKeyMapFile; StartHandleFiles
        /// writes them after the copies, and they stay queued after that call until ClearEchoList
        /// empties them.
        /// </summary>
        private static List<string> _echoList = new List<string>();
        /// <summary>
        /// Raw lines queued by AddRegList; StartHandleFiles writes them first, and no method in
        /// this class clears them, so they are written again on every later batch run.
        /// </summary>
        private static List<string> _regList = new List<string>();

        /// <summary>
        /// Asynchronous Parse FitResultFile;
        /// </summary>
        /// <param name="filePath">csv fit file.</param>
        /// <returns>FitResultObject arrange.</returns>
        public static async System.Threading.Tasks.Task<FitResultObject[]> AsnycParseFitResultFile(string filePath)
        {
            // The result is captured into this local from inside the lambda; the returned task
            // completes only after ParseFitResultFile finishes on the worker thread, and it yields
            // null whenever that method does.
            FitResultObject[] resultObject = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                resultObject = ParseFitResultFile(filePath);
            });
            return resultObject;
        }

        /// <summary>
        /// Parse Fit Result File;
        /// </summary>
        /// <param name="filePath">csv fit file.</param>
        /// <returns>FitResultObject arrange.</returns>
        public static FitResultObject[] ParseFitResultFile(string filePath)
        {
            FitResultObject[] resultObject = null;
            try
            {
                // FileHelpers maps each record of the file onto FitResultObject using that type's
                // record attributes, and the whole file is materialized as one array.
                FileHelperEngine<FitResultObject> engine = new FileHelperEngine<FitResultObject>();
                resultObject = engine.ReadFile(filePath);
            }
            catch (FileNotFoundException ex)
            {
                // Only a missing file is handled: the user sees a translated message box, the
                // stack trace is logged and null is returned; parse errors and other I/O
                // exceptions propagate to the caller.
                MessageBox.Show(string.Format(Translation._("文件不存在: {0}"), filePath));
                _logger.Error(ex.StackTrace);
            }

            return resultObject;
        }

        /// <summary>
        /// Asynchronous Output Csv File;
        /// </summary>
        /// <param name="fitFilePath">fit file path.</param>
        /// <returns>output csv file path.</returns>
        public static async System.Threading.Tasks.Task<string> AsyncOutputCsvFile(string fitFilePath)
        {
            string csvFilePath = "";
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Exceptions from OutputCsvFile other than FileNotFoundException, such as an
                // access error, fault the task and are rethrown at the await.
                csvFilePath = OutputCsvFile(fitFilePath);
            });
            return csvFilePath;
        }

        /// <summary>
        /// Out Csv File;
        /// </summary>
        /// <param name="fitFilePath">fit file path.</param>
        /// <returns>output csv file path.</returns>
        public static string OutputCsvFile(string fitFilePath)
        {
            // The CSV copy sits beside the source with the same base name: "D:\runs\model.fit"
            // becomes "D:\runs\model.csv". Only the extension changes; the content is copied byte
            // for byte.
            string csvFilePath = Path.GetDirectoryName(fitFilePath) + @"\" + GetFileShortName(fitFilePath) + ".csv";
            try
            {
                // File.Copy without the overwrite flag throws if the target exists, so an earlier
                // copy is deleted first.
                if (File.Exists(csvFilePath)) { File.Delete(csvFilePath); }
                File.Copy(fitFilePath, csvFilePath);
            }
            catch (FileNotFoundException ex)
            {
                // A missing source is only logged; the computed path is still returned although no
                // file was written there.
                _logger.Error(ex.Message);
            }
            return csvFilePath;
        }

        /// <summary>
        /// Get File Short Name;
        /// </summary>
        /// <param name="fileFullPath">file full path.</param>
        /// <returns>file short name.</returns>
        public static string GetFileShortName(string fileFullPath)
        {
            // Strips the directory and only the last extension: "C:\a\run.tab.csv" gives
            // "run.tab".
            return Path.GetFileNameWithoutExtension(fileFullPath);
        }

        /// <summary>
        /// Get File Name;
        /// </summary>
        /// <param name="fileFullPath">file full path.</param>
        /// <returns>file name.</returns>
        public static string GetFileName(string fileFullPath)
        {
            return Path.GetFileName(fileFullPath);
        }

        /// <summary>
        /// Get File Extension;
        /// </summary>
        /// <param name="fileFullPath">file full path.</param>
        /// <returns>file extension.</returns>
        public static string GetFileExtension(string fileFullPath)
        {
            return Path.GetExtension(fileFullPath);
        }

        /// <summary>
        /// Write Plot to Json File;
        /// </summary>
        /// <param name="fitFilePath">csv fit file path.</param>
        /// <param name="outputFilePath">output file path.</param>
        /// <param name="plotType">plot type.</param>
        /// <param name="plotsPerRow">plots perRow.</param>
        /// <returns>config file path.</returns>
        public static string WriteToJsonFile(string fitFilePath, string outputFilePath, string plotType,
            int plotsPerRow)
        {
            // Every call writes to the same fixed config.json under the application base directory
            // and overwrites it, so WriteToJsonFile and WriteToVpcJsonFile share one file and the
            // most recent call wins.
            string outputFile = AppDomain.CurrentDomain.BaseDirectory + @"Models\Config\config.json";
            try
            {
                //构建Json数据对象.
                JObject all = new JObject();
                JObject j_module_arg = new JObject();

                // Resulting shape, indented: {"module":"plot","module_args":{"plot_type":...,
                // "data_path":..., "plots_per_row":2, "output_path":...}}.
                all.Add("module", "plot");
                all.Add("module_args", j_module_arg);

                j_module_arg.Add("plot_type", plotType);
                j_module_arg.Add("data_path", fitFilePath);
                j_module_arg.Add("plots_per_row", plotsPerRow);
                j_module_arg.Add("output_path", outputFilePath);
                
                //转换成字符串.
                string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(all, Newtonsoft.Json.Formatting.Indented);

                // The Models\Config directory is not created here; if it is absent, WriteAllText
                // throws and the exception reaches the caller.
                File.WriteAllText(outputFile, strJson);
            }catch(Exception e)
            {
                throw e;
            }

            return outputFile;
        }

        /// <summary>
        /// Write Vpc Plot to Json File;
        /// </summary>
        /// <param name="outputFilePath">output file path.</param>
        /// <param name="vpcResultsFile">vpc results file path.</param>
        /// <param name="vpcBinsFile">bins file path.</param>
        /// <param name="vpcTabFile">vpc tab path.</param>
        /// <returns>config file path.</returns>
        public static string WriteToVpcJsonFile(string outputFilePath, string vpcResultsFile, string vpcBinsFile, string vpcTabFile)
        {
            string outputFile = AppDomain.CurrentDomain.BaseDirectory + @"Models\Config\config.json";
            try
            {
                //构建Json数据对象.
                JObject all = new JObject();
                JObject j_module_arg = new JObject();

                // Same envelope as WriteToJsonFile, but plot_type is fixed to "vpc_plot", and the
                // three VPC input paths take the place of data_path and plots_per_row.
                all.Add("module", "plot");
                all.Add("module_args", j_module_arg);

                j_module_arg.Add("plot_type", "vpc_plot");
                j_module_arg.Add("vpc_results_file", vpcResultsFile);
                j_module_arg.Add("vpc_bins_file", vpcBinsFile);
                j_module_arg.Add("vpctab_file", vpcTabFile);
                j_module_arg.Add("output_path", outputFilePath);

                //转换成字符串.
                string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(all, Newtonsoft.Json.Formatting.Indented);

                File.WriteAllText(outputFile, strJson);
            }
            catch (Exception e)
            {
                throw e;
            }

            return outputFile;
        }

        /// <summary>
        /// Delete File;
        /// </summary>
        /// <param name="fileName">file path.</param>
        public static void DeleteFile(string fileName)
        {
            try
            {
                // Missing files are skipped silently; failures such as a locked or read-only file
                // are logged and swallowed, so callers cannot tell whether the delete happened.
                if (File.Exists(fileName)) { File.Delete(fileName); }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Delete Files;
        /// </summary>
        /// <param name="fileNames">file paths</param>
        public static void DeleteFiles(string[] fileNames)
        {
            // Each file is deleted independently, so one failure does not stop the rest; a null
            // array throws here, outside any catch.
            foreach (string file in fileNames)
            {
                DeleteFile(file);
            }
        }

        /// <summary>
        /// Asynchronous Read Fit File;
        /// </summary>
        /// <param name="filePath">fit file path.</param>
        /// <returns>Fit pojo object.</returns>
        public static async System.Threading.Tasks.Task<FitPojo> AsnycReadFitFile(string filePath)
        {
            FitPojo fitPojo = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Yields null when ReadFitFile fails, just as the synchronous call does.
                fitPojo = ReadFitFile(filePath);
            });
            return fitPojo;
        }

        /// <summary>
        /// Read Fit File;
        /// </summary>
        /// <param name="filePath">fit file path.</param>
        /// <returns>Fit pojo object.</returns>
        public static FitPojo ReadFitFile(string filePath)
        {
            FitResultObject[] resultObject = null;
            try
            {
                FileHelperEngine<FitResultObject> engine = new FileHelperEngine<FitResultObject>();
                // Every exception is caught here, not only a missing file: the same translated
                // message box is shown, the message is logged and null is returned.
                resultObject = engine.ReadFile(filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Translation._("文件不存在: {0}"), filePath));
                _logger.Error(ex.Message);
                return null;
            }

            // Record 0 is skipped, record 1 supplies the column names and records 2 onward become
            // data rows; a five-record file gives column names from record 1 and three rows. A
            // file with fewer than two records throws IndexOutOfRangeException here, outside the
            // try.
            FitPojo fitPojo = new FitPojo();
            fitPojo.ColNames = resultObject[1].Values;
            for (int i = 2; i < resultObject.Length; i++)
            {
                fitPojo.RowDatas.Add(resultObject[i].Values);
            }

            return fitPojo;
        }

        /// <summary>
        /// Asynchronous Output Xml File;
        /// </summary>
        /// <param name="fitFilePath">fit file path.</param>
        /// <returns>output csv file path.</returns>
        public static async System.Threading.Tasks.Task<string> AsyncOutputXmlFile(string fitFilePath)
        {
            string csvFilePath = "";
            await System.Threading.Tasks.Task.Run(() =>
            {
                csvFilePath = OutputCsvFile(fitFilePath);
            });
            return csvFilePath;
        }

        /// <summary>
        /// Out Xml File;
        /// </summary>
        /// <param name="content">xml content.</param>
        /// <returns>output xml file path.</returns>
        private static string OutputXmlFile(string content)
        {
            return AppDomain.CurrentDomain.BaseDirectory + @"\Web\Output\Layout.xml";
        }

        /// <summary>
        /// Read All Text File;
        /// </summary>
        /// <param name="path">text file path.</param>
        /// <returns>all lines</returns>
        public static string[] ReadAllTextFile(string path)
        {
            string[] allsText = null;
            try
            {
                // Returns null, not an empty array, when the file cannot be read, so callers must
                // null-check.
                allsText = File.ReadAllLines(path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return allsText;
        } 

        /// <summary>
        /// Write to Text File;
        /// </summary>
        /// <param name="path">text file path.</param>
        /// <param name="contents">contents to write.</param>
        /// <param name="encoding">file encoding.</param>
        public static void WriteToTextFile(string path, string contents, Encoding encoding)
        {
            try
            {
                // Writes with the caller's encoding and replaces any existing file; failures are
                // only logged.
                File.WriteAllText(path, contents, encoding);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 初始化Config.json文件
        /// 若为第一次安装，则新建Config.json文件，内容从Config.json.init文件里复制
        /// 若为覆盖安装或者文件已存在，不做处理
        /// </summary>
        /// <param name="path">config.json文件存储目录.</param>
        /// <param name="fileName">config.json file path.</param>
        /// <param name="configFile">config.json.init file path.</param>
        public static JObject InitConfigFile(string path, string fileName, string configFile)
        {
            JObject result = null;
            try
            {
                // Creates the config directory if needed; CreateDirectory also builds any missing
                // parent directories.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (!File.Exists(fileName))
                {
                    // On a first install the init template is not copied here. Each of its lines
                    // becomes an "echo <line> >> <fileName>" batch command queued in _echoList, so
                    // the file is produced only when StartHandleFiles runs the batch. For example,
                    // template line {"a":1} queues: echo {"a":1} >> C:\cfg\config.json.
                    string[] initFile = File.ReadAllLines(configFile);
                    foreach (string line in initFile)
                    {
                        _echoList.Add("echo " + line + " >> " + fileName);
                    }
                }

                //返回json对象
                result = JsonHelper.GetJsonObject(fileName);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing template or an error while reading the JSON, is
                // logged and null is returned.
                _logger.Error(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 初始化KeyMap.json文件
        /// </summary>
        /// <param name="path">config.json文件存储目录.</param>
        /// <param name="fileName">config.json file path.</param>
        /// <param name="configFile">config.json.init file path.</param>
        public static JArray InitKeyMapFile(string path, string fileName, string configFile)
        {
            // Follows the same steps as InitConfigFile, queuing the template's lines as echo
            // commands, but reads the result as a JSON array rather than an object.
            JArray result = null;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (!File.Exists(fileName))
                {
                    string[] initFile = File.ReadAllLines(configFile);
                    foreach (string line in initFile)
                    {
                        _echoList.Add("echo " + line + " >> " + fileName);
                    }
                }

                //返回json对象
                result = JsonHelper.GetJsonArrayObject(fileName);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 读取文件方法
        /// 默认返回本地编码.
        /// </summary>
        /// <param name="path">Path of file.</param>
        /// <returns>Content of file.</returns>
        public static string ReadTextFile(string path)
        {
            string strContent = "";
            try
            {
                // A missing file gives an empty string rather than null, and a read error is
                // logged with the same empty result.
                if (File.Exists(path))
                {
                    strContent = File.ReadAllText(path, Encoding.Default);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return strContent;
        }

        public static string GetDravoLioVersion()
        {
            // The entry assembly's file version string serves as a release-type label, while the
            // version number comes from this executing assembly.
            string dravolioType = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).FileVersion;
            string dravolioVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            if (dravolioType == "beta" || dravolioType == "stable")
            {             
                string[] versions = dravolioVersion.Split('.');
                dravolioVersion = versions[0] + "." + versions[1] + "." + versions[2];
            }

            return dravolioVersion + " " + dravolioType;
        }

        public static string GetEbtVersion()
        {
            // ReadTextFile returns an empty string when version.ini is missing, and the check
            // below passes that through unchanged.
            string ebtVersion = FileHelper.ReadTextFile(AppDomain.CurrentDomain.BaseDirectory + "ebt\\version.ini");
            if (!string.IsNullOrEmpty(ebtVersion))
            {
                // Keeps only the first space-separated token: "3.1.0 build" gives "3.1.0".
                ebtVersion = ebtVersion.Split(' ')[0];
            }

            return ebtVersion;
        }

        /// <summary>
        /// 读取文件方法（自动判断编码）
        /// </summary>
        /// <param name="path">Path of file.</param>
        /// <returns>Content</returns>
        public static string[] ReadAllLines(string path)
        {
            string[] strContent = null;
            try
            {
                // GetEncoding can throw, for an unopenable file or a UTF-8 sequence cut off at the
                // end; such errors are caught below and the method returns null.
                Encoding encoding = FileHelper.GetEncoding(path);
                if (encoding == null) encoding = Encoding.Default;
                strContent = File.ReadAllLines(path, encoding);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return strContent;
        }

        /// <summary>
        /// 生成临时csv
        /// </summary>
        /// <param name="dataObject">fit文件数据</param>
        /// <param name="fitFilePath">fit file path</param>
        /// <returns>output csv file path.</returns>
        public static string FitResultOutputCsvFile(FitResultObject[] dataObject, string fitFilePath)
        {
            // Builds the path from the temp directory and the fit file's base name:
            // "D:\runs\model.fit" gives the temp path plus "\model.csv".
            string csvFilePath = Path.GetTempPath() + @"\" + GetFileShortName(fitFilePath) + ".csv";
            return csvFilePath;
        }

        /// <summary>
        /// Copy file.
        /// </summary>
        /// <param name="sourceFileName">Path of original file.</param>
        /// <param name="destFileName">Path of result file.</param>
        public static void Copy(string sourceFileName, string destFileName)
        {
            try
            {
                // A missing source is skipped without logging; an existing target is overwritten.
                if (File.Exists(sourceFileName))
                {
                    File.Copy(sourceFileName, destFileName, true);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// create file
        /// </summary>
        /// <param name="path">Path of file.</param>
        public static void Create(string path)
        {
            try
            {
                // File.Create returns an open FileStream; disposing it at once releases the
                // handle. An existing file is truncated to zero length.
                File.Create(path).Dispose();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        public static bool ExistsDirectory(string path)
        {
            bool bRtn = false;
            try
            {
                // Reports false both for a missing path and when the check itself fails.
                bRtn = Directory.Exists(path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return bRtn;
        }

        public static void DeleteSubDirectory(string path)
        {
            try
            {
                var di = new DirectoryInfo(path);
                // Only subdirectories are removed, each recursively with its contents; files
                // directly under path stay. The first failure stops the loop and is logged, and
                // directories already deleted stay deleted.
                foreach (var dir in di.GetDirectories())
                {
                    dir.Delete(true);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        public static DirectoryInfo[] GetSubDirectory(string path)
        {
            // Unlike GetSubDirectorys, this lets exceptions such as a missing directory propagate
            // to the caller.
            var di = new DirectoryInfo(path);
            var subDirs = di.GetDirectories();
            return subDirs;
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        #region 延时批处理缓存

        public static void AddCopyFile(string sourceFile, string targetFile)
        {
            // Dictionary.Add throws ArgumentException if the same source file is queued twice
            // before StartHandleFiles clears the list.
            _fileCopyList.Add(sourceFile, targetFile);
        }

        public static void ClearEchoList()
        {
            _echoList.Clear();
        }

        public static void AddEchoList(string line)
        {
            _echoList.Add(line);
        }

        public static void AddRegList(string line)
        {
            _regList.Add(line);
        }

        public static void StartHandleFiles()
        {
            // With all three queues empty, no batch file is written or run.
            if (_fileCopyList.Count == 0 && _echoList.Count == 0 && _regList.Count == 0) return;
         
            // copy.bat is recreated on each call, because FileMode.Create truncates it, so it
            // holds only the current queue contents.
            string filePath = Common.AllTempDirectory + "copy.bat";
            if (!Directory.Exists(Common.AllTempDirectory)) Directory.CreateDirectory(Common.AllTempDirectory);
            FileStream fs = new FileStream(filePath, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            //管理员权限判断
            bool isAdmin = (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(WindowsBuiltInRole.Administrator);
            if (!isAdmin)
            {
                // Non-admin prelude. On the first run "%1 %2" expands to nothing, and mshta
                // relaunches this script elevated with the arguments "goto :Admin". In that
                // elevated run "%1 %2" executes goto :Admin and skips the relaunch line, while the
                // original run ends at goto :eof.
                sw.WriteLine("@ echo off");
                sw.WriteLine("%1 %2");
                sw.WriteLine("mshta vbscript:createobject(\"shell.application\").shellexecute(\"%~s0\",\"goto :Admin\",\"\",\"runas\",1)(window.close)&goto :eof");
                sw.WriteLine(":Admin");
            }
            //先写入注册
            foreach (string line in _regList)
            {
                // The script order is fixed: registry lines first, then copies, then echo lines.
                // Each copy is written like: if exist "C:\a.json" ( copy "C:\a.json" "D:\b.json"
                // ), so a source missing at run time is skipped.
                sw.WriteLine(line);
            }

            //复制文件
            foreach (var fileCopy in _fileCopyList)
            {
                //检查目标文件是否存在
                sw.WriteLine("if exist \"" + fileCopy.Key + "\" ( copy \"" + fileCopy.Key + "\" " + "\"" + fileCopy.Value + "\"" + " )");
            }

            //修改文件
            foreach (string line in _echoList)
            {
                sw.WriteLine(line);
            }

            // The writer and then the stream are closed, so the batch contents are flushed to disk
            // before the file is launched.
            sw.Close();
            fs.Close();
            // Only the copy queue is emptied after writing; echo and registry lines remain queued.
            _fileCopyList.Clear();

            // Blocks the calling thread for one second between closing the file and starting it.
            System.Threading.Thread.Sleep(1000);

            FileInfo filename = new FileInfo(filePath);
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.WorkingDirectory = filename.Directory.FullName;
            proc.StartInfo.FileName = filename.FullName;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.RedirectStandardInput = false;
            // UseShellExecute lets the runas verb take effect, which prompts for elevation when
            // the current process is not an administrator. The process is started without waiting,
            // so the batch may still be running when this method returns.
            proc.StartInfo.UseShellExecute = true;
            if (!isAdmin)
            {
                proc.StartInfo.Verb = "runas";
            }
            proc.Start();
        }

        #endregion

        public static void DeleteDir(string file)
        {
            try
            {
                //去除文件夹和子文件的只读属性
                //去除文件夹的只读属性
                DirectoryInfo fileInfo = new DirectoryInfo(file);
                fileInfo.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                //去除文件的只读属性
                System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);

                //判断文件夹是否还存在
                if (Directory.Exists(file))
                {
                    // Files are deleted and their paths echoed to the console; subdirectories go
                    // through DeleteDir recursively, and the directory itself is removed only
                    // after it has been emptied. A failure inside a subdirectory is logged by that
                    // recursive call; the parent then fails at its own Directory.Delete because
                    // the tree is not empty, and that is logged too.
                    foreach (string f in Directory.GetFileSystemEntries(file))
                    {
                        if (File.Exists(f))
                        {
                            //如果有子文件删除文件
                            File.Delete(f);
                            Console.WriteLine(f);
                        }
                        else
                        {
                            //循环递归删除子文件夹
                            DeleteDir(f);
                        }
                    }

                    //删除空文件夹
                    Directory.Delete(file);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Detect file encoding type
        /// </summary>
        /// <param name="fileName">file path</param>
        /// <returns>Detected encoding</returns>
        public static Encoding GetEncoding(string fileName)
        {
            // If the file is missing or cannot be opened, the exception reaches the caller.
            FileStream fs = new FileStream(fileName, FileMode.Open);
            Encoding r = GetEncoding(fs);
            // GetEncoding(Stream) has already closed the stream through its BinaryReader; closing
            // it again has no further effect.
            fs.Close();
            return r;
        }

        /// <summary>
        /// Detect stream encoding type
        /// </summary>
        /// <param name="fs">file stream</param>
        /// <returns>Detected encoding</returns>
        public static Encoding GetEncoding(Stream fs)
        {
            byte[] Unicode = new byte[] { 0xFF, 0xFE, 0x41 };
            byte[] UnicodeBIG = new byte[] { 0xFE, 0xFF, 0x00 };
            byte[] UTF8 = new byte[] { 0xEF, 0xBB, 0xBF }; //UTF-8; 
            // Falls back to Encoding.Default when no byte-order mark is found and the bytes are
            // not valid UTF-8.
            Encoding reVal = Encoding.Default;

            BinaryReader r = new BinaryReader(fs, System.Text.Encoding.Default);
            // Reads up to four bytes from the stream's current position; a shorter file gives a
            // shorter array, which the length checks below allow for.
            byte[] ss = r.ReadBytes(4);
            // Byte-order marks are tested in order: FE FF is UTF-16 big endian, FF FE is UTF-16
            // little endian, and EF BB BF is UTF-8.
            if (ss.Length >= 2 && ss[0] == 0xFE && ss[1] == 0xFF)
            {
                reVal = Encoding.BigEndianUnicode;
            }
            else if (ss.Length >= 2 && ss[0] == 0xFF && ss[1] == 0xFE)
            {
                reVal = Encoding.Unicode;
            }
            else if (ss.Length >= 3 && ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF)
            {
                reVal = Encoding.UTF8;
            }
            else
            {
                // Without a BOM the rest of the stream is read, using fs.Length as the count, and
                // the header bytes are put in front so the whole content is scanned. If Length
                // exceeds the int range, TryParse leaves i at 0 and only the header bytes are
                // checked.
                int i; int.TryParse(fs.Length.ToString(), out i);
                ss = ss.Concat(r.ReadBytes(i)).ToArray();

                // Pure ASCII content also passes the scan, so an ASCII file without a BOM is
                // reported as UTF-8.
                if (IsUTF8Bytes(ss))
                {
                    reVal = Encoding.UTF8;
                }
            }
            // Closing the reader also closes the stream passed in, so the caller cannot keep using
            // it.
            r.Close();
            return reVal;
        }

        /// <summary>
        /// 通过给定的字节数据，判断是否为UTF8编码
        /// </summary>
        /// <param name="data">文件内容</param>
        /// <returns>是否为UTF8</returns>
        private static bool IsUTF8Bytes(byte[] data)
        {
            // charByteCounter counts the bytes still expected in the current character; 1 means
            // the next byte must start a new character.
            int charByteCounter = 1;
            byte curByte;
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        // The lead byte's leading 1 bits give the sequence length: 0xE4 (11100100)
                        // shifts to 0xC8 and then 0x90, counting to 3, so two continuation bytes
                        // must follow.
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        // A lone 10xxxxxx byte leaves the count at 1 and is rejected as a
                        // misplaced continuation byte; more than six leading ones is also
                        // rejected.
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // Continuation bytes must match 10xxxxxx; each one consumed lowers the count
                    // until it is back to 1.
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // Data that ends in the middle of a multi-byte sequence throws instead of returning
            // false. ReadAllLines catches this, but callers of GetEncoding directly receive the
            // exception.
            if (charByteCounter > 1)
            {
                throw new Exception("非预期的byte格式!");
            }
            return true;
        }

        public static DirectoryInfo[] GetSubDirectorys(string path)
        {
            DirectoryInfo[] subDirs = null;
            try
            {
                DirectoryInfo di = new DirectoryInfo(path);
                // Returns null instead of throwing when the directory is missing or unreadable.
                subDirs = di.GetDirectories();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return subDirs;
        }
        /// <summary>
        /// 获取脚本文件后缀名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetScriptFileSuffix(string path)
        {
            string extension = string.Empty;

            try
            {
                // The extension includes the dot and is lower-cased: "Run01.CTL" gives ".ctl". A
                // failure is logged and an empty string is returned.
                extension = Path.GetExtension(path).ToLower();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return extension;
        }

        public static void DeleteDirOrFile(string path)
        {
            try
            {
                //如果目录下是文件
                if (File.Exists(path))
                {
                    // Accepts either kind of path: a file is deleted directly, and a directory is
                    // emptied and then removed.
                    File.Delete(path);
                }
                //如果是目录
                else if (Directory.Exists(path))
                {
                    // Nested subdirectories are handed to DeleteDir; the top directory is removed
                    // only once it is empty, and a path that is neither a file nor a directory is
                    // ignored.
                    foreach (string f in Directory.GetFileSystemEntries(path))
                    {
                        if (File.Exists(f))
                        {
                            //如果有子文件删除文件
                            File.Delete(f);
                            Console.WriteLine(f);
                        }
                        else
                        {
                            //循环递归删除子文件夹
                            DeleteDir(f);
                        }
                    }

                    //删除空文件夹
                    Directory.Delete(path);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }


        public static FileInfo[] GetFiles(string directoryPath)
        {
            FileInfo[] files = null;
            try
            {
                DirectoryInfo direction = new DirectoryInfo(directoryPath);
                // Lists only files directly inside the directory, not those in subdirectories;
                // returns null on failure.
                files = direction.GetFiles();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return files;
        }

        public static bool CheckIsNonmemOutputFile(string selectedFileName)
        {
            bool result = false;
            List<string> tables = new List<string>();
            tables.Add("SDTAB");
            tables.Add("PATAB");
            tables.Add("CATAB");
            tables.Add("COTAB");
            tables.Add("EXTRA");
            tables.Add("MUTAB");
            tables.Add("MYTAB");
            tables.Add("XPTAB");
            tables.Add("CWTAB");
            // The match is a case-sensitive prefix test on the name without its extension:
            // "SDTAB001.csv" matches, while "sdtab001.csv" and "MYSDTAB.csv" do not.
            string fileName = Path.GetFileNameWithoutExtension(selectedFileName);
            foreach (string item in tables)
            {
                if (fileName.StartsWith(item))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public static long GetFileSizeWithMB(string path)
        {
            long count = 0;
            FileInfo f = new FileInfo(path);

            // Integer division by 1048576 (2^20) truncates: a 1,572,864-byte file reports 1, and
            // anything under 1 MiB reports 0. A missing file throws when Length is read.
            count = f.Length / 1048576;

            return count;
        }

        /// <summary>  
        /// 字符串如果操过指定长度则将超出的部分用指定字符串代替  
        /// </summary>  
        /// <param name="oldStr">需要处理的字符串</param>  
        /// <param name="maxLength">字符串的最大长度</param>  
        /// <param name="endWith">用于替换超出部分的字符串</param>  
        /// <returns></returns>  
        public static string StringTruncat(string oldStr, int maxLength, string endWith)
        {
            // Null or empty input returns just the suffix: (null, 5, "...") gives "..." because
            // null concatenates as an empty string.
            if (string.IsNullOrEmpty(oldStr))
            {
                return oldStr + endWith;
            }
            // A maxLength below 1 throws, but only after the empty-input case has been handled.
            if (maxLength < 1)
            {
                throw new Exception("返回的字符串长度必须大于[0] ");
            }
            if (oldStr.Length > maxLength)
            {
                // The suffix is appended after cutting, so the result can exceed maxLength:
                // ("abcdef", 3, "...") gives "abc...", six characters. Strings of maxLength or
                // fewer characters come back unchanged.
                String result = oldStr.Substring(0, maxLength);
                if (string.IsNullOrEmpty(endWith))
                {
                    return result;
                }
                return result + endWith;
            }
            return oldStr;
        }

        /// <summary>
        /// Read Run Record File;
        /// </summary>
        /// <param name="filePath">run record file path.</param>
        /// <returns>PsnData pojo object.</returns>
        public static Dictionary<string, PsnRunRecordsPojo> ReadRunRecordFile(string filePath, List<string> pojoKeyList)
        {
            CsvResultObject[] resultObject = null;
            PsnRunRecordsPojo runRecordsPojo = null;
            Dictionary<string, PsnRunRecordsPojo> resultMap = null;
            Dictionary<string, string> rowData = null;
            try
            {
                FileHelperEngine<CsvResultObject> engine = new FileHelperEngine<CsvResultObject>();
                resultObject = engine.ReadFile(filePath);
                resultMap = new Dictionary<string, PsnRunRecordsPojo>();
                // Record 0 holds the column names; each later record is one data row, paired cell
                // by cell with those names.
                CsvResultObject colNames = resultObject[0];
                for (int i = 1; i < resultObject.Length; i++)
                {
                    runRecordsPojo = new PsnRunRecordsPojo();
                    CsvResultObject rowValues = resultObject[i];
                    for (int j = 0; j < rowValues.Value.Length; j++)
                    {
                        // Each cell becomes its own single-entry dictionary, so a row is a list of
                        // one-pair maps in column order. A row with more cells than the header
                        // throws IndexOutOfRangeException, which is not caught here.
                        rowData = new Dictionary<string, string>();
                        rowData.Add(colNames.Value[j], rowValues.Value[j]);
                        runRecordsPojo.RowDatas.Add(rowData);
                    }

                    // For raw_results.csv, only the first data row is stored, under
                    // pojoKeyList[0], and reading stops.
                    if (Path.GetFileName(filePath).Equals("raw_results.csv"))
                    {
                        resultMap.Add(pojoKeyList[0], runRecordsPojo);
                        break;
                    }

                    // Other files map data row i to pojoKeyList[i - 1]. With keys {"a","b"} and
                    // four data rows, rows 1 and 2 are stored and rows 3 and 4 are dropped. A
                    // repeated key throws ArgumentException.
                    if (i <= pojoKeyList.Count)
                    {
                        resultMap.Add(pojoKeyList[i - 1], runRecordsPojo);
                    }
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // Only ArgumentOutOfRangeException, such as an empty pojoKeyList with
                // raw_results.csv, is logged here before being rethrown; other exceptions pass
                // straight through.
                _logger.Error(ex.StackTrace);
                throw ex;
            }
            return resultMap;
        }

        /// <summary>
        /// 读取csv
        /// </summary>
        /// <param name="filePath">csv完整路径</param>
        /// <returns>读取csv内容到DataTable</returns>
        public static DataTable OpenCSV(string filePath)
        {
            DataTable dt = new DataTable();
            FileStream fs = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8);
            //记录每次读取的一行记录
            string strLine = "";
            //记录每行记录中的各字段内容
            string[] aryLine = null;
            string[] tableHead = null;
            //标示列数
            int columnCount = 0;
            //标示是否是读取的第一行
            bool IsFirst = true;
            //逐行读取CSV中的数据
            while ((strLine = sr.ReadLine()) != null)
            {
                if (IsFirst == true)
                {
                    // The first line fixes the column count. Every line is split on every comma,
                    // with no handling of quoted fields.
                    tableHead = strLine.Split(',');
                    IsFirst = false;
                    columnCount = tableHead.Length;
                    //创建列
                    for (int i = 0; i < columnCount; i++)
                    {
                        // Duplicate header names make Columns.Add throw DuplicateNameException.
                        DataColumn dc = new DataColumn(tableHead[i]);
                        dt.Columns.Add(dc);
                    }
                }
                else
                {
                    aryLine = strLine.Split(',');
                    DataRow dr = dt.NewRow();
                    // Fields beyond the header's count are dropped, and missing trailing fields
                    // stay DBNull in the row.
                    for (int j = 0; j < columnCount && j < aryLine.Length; j++)
                    {
                        dr[j] = aryLine[j];
                    }
                    dt.Rows.Add(dr);
                }
            }
            //排序
            if (aryLine != null && aryLine.Length > 0)
            {
                // aryLine is set only by data lines, so a file with just a header, or an empty
                // file, gets no sort. The sort applies to DefaultView only; dt.Rows keep file
                // order. Columns are untyped strings, so "10" sorts before "9".
                dt.DefaultView.Sort = tableHead[0] + " " + "asc";
            }

            sr.Close();
            fs.Close();
            return dt;
        }

        #region 保存csv文件
        /// <summary>
        /// 保存CSV
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="fullPath">保存CSV完整路径</param>
        public static void SaveCSV(DataTable dt, string fullPath)
        {
            FileInfo fi = new FileInfo(fullPath);
            // Missing parent directories are created first; FileMode.Create then replaces any
            // existing file.
            if (!fi.Directory.Exists)
            {
                fi.Directory.Create();
            }
            FileStream fs = new FileStream(fullPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
            //首行写入列名
            string data = "";
            //写出列名称
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Column names are joined with commas without quoting or escaping.
                data += dt.Columns[i].ColumnName.ToString();
                if (i < dt.Columns.Count - 1)
                {
                    data += ",";
                }
            }
            sw.WriteLine(data);
            //写出各行数据
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                data = "";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // DBNull.ToString() gives an empty string, so null cells are written as empty
                    // fields.
                    string str = dt.Rows[i][j].ToString();//避免str为空
                    //替换双引号
                    str = str.Replace("\"", "\"\"");//替换成英开文双引号                      

                    // \r回车, \n换行, "
                    if (str.Contains(',') || str.Contains('"') || str.Contains('\r') || str.Contains('\n'))
                    {
                        //逗号只会出现在数字里面,回车出现在文本
                        str = string.Format("\"{0}\"", str);
                    }
                    // Embedded quotes are doubled, and the field is wrapped in quotes if it
                    // contains a comma, quote, CR or LF: 6" pipe, 2 becomes "6"" pipe, 2". Plain
                    // values such as 42 are written as they are.
                    data += str;
                    if (j < dt.Columns.Count - 1)
                    {
                        data += ",";
                    }
                }

                sw.WriteLine(data);
            }

            sw.Close();
            fs.Close();
        }
        #endregion

        #region 是否被占用检测
        /// <summary>
        /// 检测文件是否被占用
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>bool：true：文件被占用，bool：false：文件没被占用</returns>
        public static bool CheckFileHasAlreadyOpened(string path)
        {
            // Starts at true, so any exception below counts as "in use".
            bool flag = true;
            try
            {
                // Requesting FileShare.None fails while any other handle is open; on success the
                // stream is closed at once and the file is reported as not in use. A missing file
                // or denied access also throws and so reports true.
                using (FileStream fs = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }
        #endregion
    }
}
