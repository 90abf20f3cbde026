/*
 * Downloads a list of files one at a time into a per-version temp folder, reporting progress, and
 * for zip jobs joins the pieces and extracts them into a target folder. DownLoadFiles starts the
 * download at _index. The completion handler reports 100%, advances _index and calls DownLoadFiles
 * again, so the list is walked strictly in order with one WebClient per file. Once _index passes
 * the end, a zip job extracts on a background task and calls the start, fail and end callbacks. A
 * failed or cancelled download calls fail and end and stops the chain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace dravolio_manager.Utility
{
    public class DownloadHelper
    {
        /// <summary>
        /// Cancel returns false. OK kills every process with either listed name (case-insensitive)
        /// and rescans every 300 ms until a scan finds none; the loop has no limit on attempts.
        /// </summary>
        public static bool CloseRelativeApp()
        {
            bool isCloseSucceed = false;
            if (MessageBox.Show(Language.MainWindow.Resources.CloseDravolioWarning, Language.MainWindow.Resources.Warning, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                while (true)
                {
                    bool exited = false;
                    var processes = System.Diagnostics.Process.GetProcesses();
                    foreach (var p in processes)
                    {

                        if (p.ProcessName.ToLower() == "dravolio" || p.ProcessName.ToLower() == "ebt")
                        {
                            exited = true;
                            p.Kill();
                        }
                    }
                    if (!exited)
                    {
                        isCloseSucceed = true;
                        break;
                    }
                    Thread.Sleep(300);
                }
            }
            return isCloseSucceed;
        }

        public enum FileType
        {
            Exe,
            Zip
        }
        public static string DefaultDownloadDic = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Temp\\DravoLio-Studio\\download\\";

        private string _xmlUrl = "http://www.updates.example/website/static/AutoUpdater.xml";
        private string _remoteVersion;
        private string _downloadFloder = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Temp\\DravoLio-Studio\\download\\";
        private string _targetFolder = "";
        private List<string> _fileList;
        private int _index = 0;
        private DownloadState _state = DownloadState.Ready;

        private ProgressChangedDelegate _processChanged;
        private DecompressStartDelegate _decompressStart;
        private DecompressEndDelegate _decompressEnd;
        private DecompressFailDelegate _decompressFail;
        private FileType _downloadFileTye = FileType.Zip;

        /// <summary>
        /// remoteVersion is appended to the download folder: "2.1" gives "...\download\2.1\", which
        /// is created if missing, so files of different versions stay apart.
        /// </summary>
        public DownloadHelper(string targetDecompressFolder, string remoteVersion,
            List<string> fileList,
            ProgressChangedDelegate processDelegate,
            DecompressStartDelegate decompressStart,
            DecompressEndDelegate decompressEnd,
            DecompressFailDelegate decompressFail,
            FileType fileType = FileType.Zip
            )
        {
            this._targetFolder = targetDecompressFolder;
            this._remoteVersion = remoteVersion;
            this._processChanged = processDelegate;
            this._decompressStart = decompressStart;
            this._decompressEnd = decompressEnd;
            this._decompressFail = decompressFail;
            this._fileList = fileList;
            this._downloadFileTye = fileType;
            _downloadFloder = _downloadFloder + _remoteVersion + "\\";
            if (!Directory.Exists(_downloadFloder))
            {
                Directory.CreateDirectory(_downloadFloder);
            }
        }

        public DownloadState State { get { return _state; } }
        /// <summary>
        /// Returns the text after the last '/': "a/b/c.zip" gives "c.zip"; a query string stays
        /// part of the name.
        /// </summary>
        private string getFileNameFromUrl(string url)
        {
            string[] strs = url.Split(new char[] { '/' });
            return strs[strs.Length - 1];
        }
        /// <summary>
        /// Rebuilds the archive in memory and extracts it. Each non-zip entry of fileNames is read
        /// from _downloadFloder (not sourceDir) and appended in list order, and the zip file is
        /// appended last: for ["p1","p2","x.zip"] the stream holds p1, then p2, then x.zip. Names
        /// are compared in lower case.
        /// </summary>
        public void ZIPDecompress(string sourceDir, string targetPath, string zipfileName, string[] fileNames)
        {
            zipfileName = zipfileName.ToLower();

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            if (!sourceDir.EndsWith("\\")) sourceDir += "\\";
            if (!targetPath.EndsWith("\\")) targetPath += "\\";

            if (!File.Exists(sourceDir + zipfileName))
            {
                throw new FileNotFoundException(string.Format("未能找到文件 '{0}' ", sourceDir));
            }

            // An empty list is rejected even when the zip file exists.
            if (fileNames == null || fileNames.Length == 0)
                throw new Exception("压缩文件异常");

            MemoryStream ms = new MemoryStream();
            byte[] data = null;
            string fName = null;
            foreach (var s in fileNames)
            {
                fName = Path.GetFileName(s).ToLower();
                if (zipfileName == fName)
                    continue;

                data = File.ReadAllBytes(_downloadFloder + s);
                ms.Write(data, 0, data.Length);
            }

            data = File.ReadAllBytes(sourceDir + zipfileName);
            ms.Write(data, 0, data.Length);
            ms.Position = 0;

            string targetRoot = Path.GetFullPath(targetPath);

            using (ICSharpCode.SharpZipLib.Zip.ZipInputStream zipInput = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(ms))
            {
                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                while ((theEntry = zipInput.GetNextEntry()) != null)
                {
                    // Entries whose resolved path falls outside targetPath, such as a name
                    // beginning with "..\", are skipped.
                    string entryFullPath = Path.GetFullPath(targetPath + theEntry.Name);
                    if (!entryFullPath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    // Subfolders are created before the file is written; entries that name only a
                    // folder have an empty file name and just create it.
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(targetPath + directoryName);
                    }
                    if (!directoryName.EndsWith("\\")) directoryName += "\\";
                    if (fileName != String.Empty)
                    {
                        try
                        {
                            // File.Create overwrites existing files; the entry is copied in 2 KB
                            // chunks until Read returns 0, which marks the end of the entry.
                            using (FileStream streamWriter = File.Create(targetPath + theEntry.Name))
                            {
                                int size = 2048;
                                byte[] data1 = new byte[2048];
                                while (true)
                                {
                                    size = zipInput.Read(data1, 0, data1.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data1, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        catch(Exception E)
                        {
                            throw;
                        }
                    }
                }
            }
            ms.Close();
        }

        /// <summary>
        /// fileName ends up as the last URL ending in ".zip". If there is none it stays "",
        /// File.Exists fails, and ZIPDecompress throws FileNotFoundException, which DownLoadFiles
        /// reports through _decompressFail.
        /// </summary>
        private void startUnzip()
        {
            string fileName = "";
            List<string> fileNames = new List<string>();
            foreach (string s in _fileList)
            {
                if (s.EndsWith(".zip"))
                {
                    fileName = getFileNameFromUrl(s);
                }
                // Every name is added, the zip included; ZIPDecompress skips the zip by name.
                fileNames.Add(getFileNameFromUrl(s));
            }

            ZIPDecompress(_downloadFloder, _targetFolder, fileName, fileNames.ToArray());
        }

        public void DownLoadFiles()
        {
            _state = DownloadState.Runing;
            // An Exe job only downloads: nothing more runs, and _state stays Runing.
            if (_index >= _fileList.Count)
            {
                if (_downloadFileTye == FileType.Zip)
                {
                    // The callbacks run on a thread-pool thread, not the caller's.
                    Task.Run(() =>
                    {
                        Thread.Sleep(500);
                        this._decompressStart();
                        try
                        {
                            startUnzip();
                        }
                        catch (Exception E)
                        {
                            // _decompressEnd still runs after a failure, so every start is
                            // followed by an end.
                            this._decompressFail();
                        }
                        this._decompressEnd();
                        _state = DownloadState.Completed;
                    });
                }

                return;
            }
            WebClient _client = new WebClient();
            _client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(_client_DownloadProgressChanged);
            _client.DownloadFileCompleted += new AsyncCompletedEventHandler(_client_DownloadFileCompleted);
            string target = _downloadFloder + getFileNameFromUrl(_fileList[_index]);
            string url = _fileList[_index];
            // Progress and completion events arrive after this returns; the handlers read _index,
            // which stays unchanged until the file completes.
            _client.DownloadFileAsync(new Uri(_fileList[_index]), _downloadFloder + getFileNameFromUrl(_fileList[_index]));
        }

        private void _client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Remaining files are skipped and nothing is extracted.
            if (e.Error != null || e.Cancelled)
            {
                this._decompressFail?.Invoke();
                this._decompressEnd?.Invoke();
                _state = DownloadState.Completed;
                return;
            }
            // With 3 files, finishing the second reports (name, 2, 3, 100) before _index advances
            // to 2.
            this._processChanged(getFileNameFromUrl(_fileList[_index]), _index + 1, _fileList.Count, 100);
            _index++;
            DownLoadFiles();
        }

        private void _client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // Exceptions thrown by the progress callback are swallowed, so they cannot
                // interrupt the download.
                this._processChanged(getFileNameFromUrl(_fileList[_index]), _index + 1, _fileList.Count, e.ProgressPercentage);
            }
            catch
            {

            }
        }
    }
}
