namespace dravolio_manager.ViewModel
{
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows;

    using Utility;
    using NGettext.Wpf;
    using Telerik.Windows.Controls;
    using Newtonsoft.Json.Linq;
    using dravolio_manager.Manager;
    using System.Threading;
    using Newtonsoft.Json;
    using dravolio_manager.Service;
    using dravolio_manager.View;
    using System.Text;
    using GalaSoft.MvvmLight.Threading;

    /// <summary>
    /// View model for the update window. It turns the remote update list into queued
    /// DownloadHelpers and runs them one after another on a background poller. When they finish it
    /// fetches licenses and checks the installed modules.
    /// </summary>
    public class UpdateViewModel : GalaSoft.MvvmLight.ViewModelBase, INotifyPropertyChanged
    {
        //下载完成后，对下载文件做MD5校验
        private List<Utility.DownloadHelper> _downloadHelperList;
        private ObservableCollection<UpdateInfo> _updateInfoList;
        private string _downloadDescription;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        private Visibility _progressVisibility = Visibility.Collapsed;
        private Visibility _downloadVisibility = Visibility.Visible;
        private bool _skipBtnEnabled = true;
        private bool _updateAndStartEnabled = true;
        private double _progressPercentage;
        private string _updateAndStartText = Translation._("更新");
        //构造各种委托
        public UpdateViewModel()
        {
            UpdateAndStartCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.UpdateHandler);
            SkipVersionCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.SkipVersionHandler);
            _downloadHelperList = new List<Utility.DownloadHelper>();
            // Runs once per instance and polls every second. The scan stops at the first Running
            // helper, or starts the first Ready one, so helpers run strictly in the order they
            // were added. With an empty list it only sleeps until the agreement is accepted and
            // helpers are queued.
            Task t = new Task(() =>
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(1000);
                    for (int i = 0; i < _downloadHelperList.Count; i++)
                    {
                        if (_downloadHelperList[i].State == DownloadState.Runing)
                        {
                            ProgressVisibility = Visibility.Visible;
                            break;
                        }
                        else if (_downloadHelperList[i].State == DownloadState.Ready)
                        {
                            ProgressVisibility = Visibility.Visible;
                            // Both buttons lock as soon as the first helper starts, so nothing can
                            // be skipped or queued twice while downloads run.
                            SkipBtnEnabled = false;
                            UpdateAndStartEnabled = false;
                            _downloadHelperList[i].DownLoadFiles();
                            break;
                        }
                        else if (i == _downloadHelperList.Count - 1 && _downloadHelperList[i].State == DownloadState.Completed)
                        {
                            //下载license文件
                            try
                            {
                                foreach (UpdateInfo info in _updateInfoList)
                                {
                                    // The "app" entry is the manager's own program and gets no
                                    // license. Every other key is a module and is licensed under
                                    // that key.
                                    if (info.Key != "app")
                                    {
                                        DownloadLicense(info.Key);
                                    }
                                }
                            }
                            finally
                            {
                                // This runs even if fetching licenses throws, so the button still
                                // switches to launching the studio and the post-download check
                                // still runs.
                                ProgressVisibility = Visibility.Hidden;
                                UpdateAndStartText = Translation._("开始");
                                // The command is replaced, not changed, so the explicit
                                // notification below is needed for the bound button to pick up the
                                // new handler.
                                UpdateAndStartCommand = new RelayCommand(this.StartDravolioStudioHandler);
                                OnPropertyChanged("UpdateAndStartCommand");
                                UpdateAndStartEnabled = true;
                                this.ValidateVersionAfterDownloaded();
                            }

                            // Ends the background task, and it never polls again for this
                            // instance.
                            return;
                        }
                    }
                }
            });
            t.Start();
        }

        /// <summary>
        /// The version check runs first to decide whether the download area shows. The list falls
        /// back to empty, so bindings never see a null list.
        /// </summary>
        public void Initialize()
        {
            //验证远程版本是否为最新
            ValidateRemoteVersion();
            //获取远程update.json，解析出在updateInfoList中
            try
            {
                UpdateUpdateList(StateManager.Instance.UpdateJson);
            }
            catch
            {
                UpdateInfoList = new ObservableCollection<UpdateInfo>();
            }
        }

        /// <summary>
        /// Shows the download area when GetHigherVersion picks the remote app version over both the
        /// local and skipped versions, or picks the remote ebt version over the local one.
        /// </summary>
        public void ValidateRemoteVersion()
        {
            // Starts hidden, so a result that matches neither branch below, or any exception,
            // leaves the download area hidden.
            DownloadVisibility = Visibility.Collapsed;
            try
            {
                JObject answer = JObject.Parse(RemoteInfoService.GetInstance().GetRemoteVersionInfoJson());
                JObject result = (JObject)answer["result"];
                string dravolio_version = result.Value<string>("dravolio_verison");
                // Only the part before the first underscore is compared, e.g. "1.2.0_x64" compares
                // as "1.2.0".
                string ebt_version = result.Value<string>("ebt").Split('_')[0];

                // && binds tighter than ||, so this reads as (both versions current) or (remote
                // app version is the skipped one).
                if (dravolio_version == VersionHelper.GetAppVersion() && ebt_version == VersionHelper.GetEbtVersion() ||
                    dravolio_version == ViewModelLocator.GetInstance().UserCenter.SkipVersion)
                {
                    DownloadVisibility = Visibility.Collapsed;
                    return;
                }
                if ((dravolio_version == VersionHelper.GetHigherVersion(dravolio_version, VersionHelper.GetAppVersion()) &&
                    dravolio_version == VersionHelper.GetHigherVersion(dravolio_version, ViewModelLocator.GetInstance().UserCenter.SkipVersion)) ||
                    ebt_version == VersionHelper.GetHigherVersion(ebt_version, VersionHelper.GetEbtVersion()))
                {
                    DownloadVisibility = Visibility.Visible;
                    return;
                }
            }
            catch (Exception)
            {
                DownloadVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs on the background task after all downloads finish. It alerts if the app or ebt
        /// version still differs from the remote one, or if any module fails IsModulesVerified.
        /// </summary>
        public void ValidateVersionAfterDownloaded()
        {
            //验证远程版本对应Lib是否为安装号
            JObject answer = JObject.Parse(RemoteInfoService.GetInstance().GetRemoteVersionInfoJson());
            JObject result = (JObject)answer["result"];
            string dravolio_version = result.Value<string>("dravolio_verison");
            string ebt_version = result.Value<string>("ebt").Split('_')[0];
            if (dravolio_version == VersionHelper.GetAppVersion() && ebt_version == VersionHelper.GetEbtVersion() &&
                IsModulesVerified(dravolio_version))
            {
                return;
            }
            // The alert goes through the UI dispatcher because this method is called from the
            // background download task.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                RadWindow.Alert(new DialogParameters
                {
                    Header = Translation._("警告"),
                    Content = Translation._("安装失败, 请重启电脑后再次运行更新程序. 如果仍然无法正常更新, 请联系客户支持."),
                    Owner = Application.Current.MainWindow
                });
            });
        }

        /// <summary>
        /// Every non-"app" module must report the remote app version, and every file listed in its
        /// md5sum must hash to the listed value. The first mismatch returns false, and an empty
        /// list counts as verified.
        /// </summary>
        private bool IsModulesVerified(string dravolio_version)
        {
            foreach (UpdateInfo info in UpdateInfoList)
            {
                if (info.Key != "app")
                {
                    if (dravolio_version != VersionHelper.GetModuleVersion(info.Key))
                    {
                        return false;
                    }
                    //进一步验证md5
                    string md5Content = File.ReadAllText(Commons.AppDirectory + @"\ebt\lib\" + info.Key + @"\md5sum");
                    string[] md5Lines = md5Content.Split('\n');
                    foreach (string md5Line in md5Lines)
                    {
                        if (!string.IsNullOrEmpty(md5Line))
                        {
                            string md5Value = md5Line.Split('*')[0].Trim().ToUpper();
                            string fileName = md5Line.Split('*')[1].Trim();
                            string md5Local = VersionHelper.getMD5Hash(Commons.AppDirectory + @"\ebt\lib\" + info.Key + "\\" + fileName).ToUpper();
                            // Both sides are upper-cased, so hex case differences never count as a
                            // mismatch.
                            if (md5Local != md5Value)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        public System.Windows.Visibility DownloadVisibility
        {
            get
            {
                return _downloadVisibility;
            }
            set
            {
                if (_downloadVisibility != value)
                {
                    _downloadVisibility = value;
                    OnPropertyChanged("DownloadVisibility");
                }
            }
        }
        public bool UpdateAndStartEnabled
        {
            get
            {
                return _updateAndStartEnabled;
            }
            set
            {
                if (_updateAndStartEnabled != value)
                {
                    _updateAndStartEnabled = value;

                    OnPropertyChanged("UpdateAndStartEnabled");
                }
            }
        }
        public System.Windows.Visibility ProgressVisibility
        {
            get
            {
                return _progressVisibility;
            }
            set
            {
                if (_progressVisibility != value)
                {
                    _progressVisibility = value;
                    OnPropertyChanged("ProgressVisibility");
                }
            }
        }
        public bool SkipBtnEnabled
        {
            get
            {
                return _skipBtnEnabled;
            }
            set
            {
                if (_skipBtnEnabled != value)
                {
                    _skipBtnEnabled = value;
                    OnPropertyChanged("SkipBtnEnabled");
                }
            }
        }
        public string UpdateAndStartText
        {
            get
            {
                return _updateAndStartText;
            }
            set
            {
                if (_updateAndStartText != value)
                {
                    _updateAndStartText = value;
                    OnPropertyChanged("UpdateAndStartText");
                }
            }
        }
        public string DownloadDescription
        {
            get
            {
                return _downloadDescription;
            }
            set
            {
                if (_downloadDescription != value)
                {
                    _downloadDescription = value;
                    OnPropertyChanged("DownloadDescription");
                }
            }
        }
        public double ProgressPercentage
        {
            get
            {
                return _progressPercentage;
            }
            set
            {
                if (_progressPercentage != value)
                {
                    _progressPercentage = value;
                    OnPropertyChanged("ProgressPercentage");
                }
            }
        }


        public RelayCommand UpdateAndStartCommand { get; set; }
        public RelayCommand SkipVersionCommand { get; set; }

        /// <summary>
        /// Every entry needs name, key, updateDate, version, releaseLine, updateLog and download.
        /// Any missing or mistyped field, or a null array, replaces the whole list with an empty
        /// one. The list is assigned only after all entries parse, so a partial list is never
        /// bound.
        /// </summary>
        public void UpdateUpdateList(JArray array)
        {
            ObservableCollection<UpdateInfo> tempUpdateInfoList = new ObservableCollection<UpdateInfo>();
            try
            {
                foreach (JToken jToken in array)
                {
                    JObject jObj = (JObject)jToken;
                    UpdateInfo item = new UpdateInfo();
                    item.Name = ((JValue)jObj["name"]).ToString();
                    item.Key = ((JValue)jObj["key"]).ToString();
                    item.UpdateData = ((JValue)jObj["updateDate"]).ToString();
                    item.Version = ((JValue)jObj["version"]).ToString();
                    item.ReleaseLine = ((JValue)jObj["releaseLine"]).ToString();
                    item.UpdateLog = ((JValue)jObj["updateLog"]).ToString();
                    if (!string.IsNullOrEmpty(jObj.Value<string>("icon")))
                    {
                        item.IconSource = jObj.Value<string>("icon");
                    }
                    // "visible" is optional, and only an explicit false hides the entry.
                    if (jObj["visible"] != null)
                    {
                        if (!jObj.Value<bool>("visible"))
                        {
                            item.WholeVisibility = Visibility.Collapsed;
                        }
                    }
                    //远端返回解析成相应的DownloadHelper数组
                    List<List<string>> downloadList = new List<List<string>>();
                    // "download" is an array of string arrays, and each inner array becomes one
                    // DownloadHelper later. For example, [["a","b"],["c"]] yields two helpers.
                    JArray downloadArray = (JArray)jObj["download"];
                    for (int i = 0; i < downloadArray.Count; i++)
                    {
                        List<string> tempList = new List<string>();
                        JArray subArary = (JArray)downloadArray[i];
                        for (int j = 0; j < subArary.Count; j++)
                        {
                            tempList.Add(((JValue)(subArary[j])).Value.ToString());
                        }
                        downloadList.Add(tempList);
                    }
                    item.DownloadList = downloadList;
                    tempUpdateInfoList.Add(item);
                }
            }
            catch (Exception)
            {
                this.UpdateInfoList = new ObservableCollection<UpdateInfo>();
                return;
            }
            this.UpdateInfoList = tempUpdateInfoList;
        }

        public ObservableCollection<UpdateInfo> UpdateInfoList
        {
            get
            {
                return _updateInfoList;
            }
            set
            {
                if (_updateInfoList != value)
                {
                    _updateInfoList = value;
                    OnPropertyChanged("UpdateInfoList");
                }
            }
        }
        /// <summary>
        /// The update button only shows the user agreement. Downloads are queued in
        /// OnUserAgreementClosed, and only if the user accepts.
        /// </summary>
        private void UpdateHandler()
        {
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new Uri(@"../Resources/UserAgreement_Resource.xaml",UriKind.Relative);
            DialogParameters paras = new DialogParameters
                    {
                        Header = Translation._("用户协议"),
                        Content = new UserAgreement(),
                        OkButtonContent = Translation._("同意"),
                        CancelButtonContent = Translation._("拒绝"),
                        Owner = Application.Current.MainWindow,
                        Closed = OnUserAgreementClosed,
                        ContentStyle = (Style)res["UserAgreementConfirmStyle"]
                    };
            RadWindow.Confirm(paras);
        }
        /// <summary>
        /// 下载进度，更新进度条的值
        /// </summary>
        /// <param name="progress">具体进度值</param>
        private void ProgressChanged(string fileName, int index, int cout, int progress)
        {
            //剩下还没有下载的文件比例
            ProgressPercentage = progress;
            //剩余兄佑加载的文件
            DownloadDescription = index + " / " + cout;
        }
        private void DecompressStart()
        {
            DownloadDescription = Translation._("解压开始");
        }
        private void DecompressEnd()
        {
            DownloadDescription = Translation._("解压结束");
        }
        private void DecompressFail()
        {
            DownloadDescription = Translation._("解压失败");
        }
        /// <summary>
        /// The skip button asks to confirm skipping the current remote app version, and the answer
        /// is handled in OnConfirmClosed.
        /// </summary>
        private void SkipVersionHandler()
        {
            //验证远程版本版本相关
            JObject answer = JObject.Parse(RemoteInfoService.GetInstance().GetRemoteVersionInfoJson());
            JObject result = (JObject)answer["result"];
            string dravolio_version = result.Value<string>("dravolio_verison");
            string ebt_version = result.Value<string>("ebt").Split('_')[0];
            DialogParameters paras = new DialogParameters
            {
                Header = Translation._("警告"),
                Content = string.Format(Translation._("是否跳过版本 : \"{ 0 }\"").Replace("{ 0 }", "{0}"), dravolio_version),
                Owner = Application.Current.MainWindow,
                Closed = OnConfirmClosed
            };
            RadWindow.Confirm(paras);
        }
        private void StartDravolioStudioHandler()
        {
            System.Diagnostics.Process.Start(Commons.AppDirectory + "\\DravoLio.exe");
            RadWindowManager.Current.CloseAllWindows();
            System.Threading.Thread.Sleep(1000);
            Application.Current.Shutdown();
        }
        /// <summary>
        /// On confirm, stores the remote app version as skipped. The recheck then hides the
        /// download area, because the remote version now equals SkipVersion.
        /// </summary>
        private void OnConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                //验证远程版本版本相关
                JObject answer = JObject.Parse(RemoteInfoService.GetInstance().GetRemoteVersionInfoJson());
                JObject result = (JObject)answer["result"];
                string dravolio_version = result.Value<string>("dravolio_verison");
                string ebt_version = result.Value<string>("ebt").Split('_')[0];
                ViewModelLocator.GetInstance().UserCenter.SkipVersion = dravolio_version;
                StateManager.Instance.LoginComplete();
                this.ValidateRemoteVersion();
            }
        }
        /// <summary>
        /// Only an explicit accept queues downloads, while a false or null result does nothing.
        /// Queued helpers are picked up by the background poller.
        /// </summary>
        private void OnUserAgreementClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult != null)
            {
                if (e.DialogResult.Value)
                {
                    //关闭由所有模块刷新本地版本引起的mas占用
                    if (!DownloadHelper.CloseRelativeApp())
                    {
                        // If CloseRelativeApp fails, nothing is queued and the poller keeps
                        // idling.
                        return;
                    }
                    //下载
                    foreach (UpdateInfo info in _updateInfoList)
                    {
                        string decompressFolder = "";
                        List<List<string>> downloadFileInfoList = info.DownloadList;
                        foreach (List<string> fileUrls in downloadFileInfoList)
                        {
                            string fileVersion = info.Version;
                            //暂时写死几个部分 app jupyter 表示文件路径
                            if (info.Key == "app")
                            {
                                decompressFolder = Commons.AppDirectory;
                            }
                            else
                            {
                                decompressFolder = Commons.ModuleDirectory + @"\" + info.Key;
                            }
                            if (string.IsNullOrEmpty(decompressFolder) || downloadFileInfoList.Count == 0)
                            {
                                continue;
                            }
                            // One helper per inner download list, added in list order, which is
                            // the order the poller runs them.
                            DownloadHelper download = new DownloadHelper(decompressFolder, fileVersion, fileUrls,
                                                            ProgressChanged, DecompressStart,
                                                            DecompressEnd, DecompressFail,
                                                            DownloadHelper.FileType.Zip);
                            _downloadHelperList.Add(download);
                        }
                    }

                }
            }
        }




        /// <summary>
        /// One static mutex serialises license requests and writes across instances. Mutex
        /// ownership is per thread, and WaitOne and ReleaseMutex both run on the calling thread
        /// here.
        /// </summary>
        private static Mutex _licenseMutex = new Mutex();
        private void DownloadLicense(string Key)
        {
            _licenseMutex.WaitOne();


            /***************    获取License文件        ***************/
            FileInfo licenseFile = new FileInfo(Commons.LicenseDirectory + @"\" + Key + @"\license");

            if (!Directory.Exists(licenseFile.DirectoryName))
            {
                Directory.CreateDirectory(licenseFile.DirectoryName);
            }
            //获取httppost要请求的json数据
            JObject paramJob = new JObject();
            JObject requestJob = new JObject();
            requestJob["key"] = RemoteInfoService.PostKey;
            requestJob["request_method"] = RemoteInfoService.get_license;
            requestJob["user_name"] = ViewModelLocator.GetInstance().UserCenter.UserName;
            requestJob["system_user_name"] = Commons.GetCurrentUser();
            requestJob["module_name"] = Key;
            requestJob["hard_info"] = new JObject();
            requestJob["hard_info"]["main_board"] = RemoteInfoService.SerialId;
            requestJob["hard_info"]["bios_uuid"] = RemoteInfoService.BiosId;
            requestJob["hard_info"]["dravolio_regId"] = RemoteInfoService.DravolioRegId;
            requestJob["manager_version"] = VersionHelper.GetManagerVersion();
            requestJob["manager_releaseLine"] = VersionHelper.GetManagerReleaseLine();
            // Blank, "None" or all-F identifiers are replaced with fixed placeholder strings
            // before md5_key is computed, so the hash covers the values actually sent.
            if (string.IsNullOrEmpty(RemoteInfoService.SerialId) || string.IsNullOrWhiteSpace(RemoteInfoService.SerialId)
                || RemoteInfoService.SerialId == "None")
            {
                requestJob["hard_info"]["main_board"] = "DravolioStudio2020";
            }
            if (string.IsNullOrEmpty(RemoteInfoService.BiosId) || string.IsNullOrWhiteSpace(RemoteInfoService.BiosId)
                || RemoteInfoService.BiosId == "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF")
            {
                requestJob["hard_info"]["bios_uuid"] = "WODETIAN-NIDE-BIOS-UUID-ZENMEQUBUDAO";
            }
            // md5_key hashes the three sent hardware values joined by "\n", in this order.
            requestJob["hard_info"]["md5_key"] = VersionHelper.MD5Encrypt(
                requestJob["hard_info"]["main_board"] + "\n" +
                requestJob["hard_info"]["bios_uuid"] + "\n" +
                requestJob["hard_info"]["dravolio_regId"],
                32);

            paramJob.Add("params", requestJob);
            try
            {
                // Request, parse and write errors are caught below, so one failing module does not
                // stop licenses for the others. The finally block always releases the mutex.
                HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(RemoteInfoService.DefaultUrl,
                                                                                    JsonConvert.SerializeObject(paramJob, Newtonsoft.Json.Formatting.Indented));
                JObject licenseJob = JObject.Parse(HttpRequestHelper.GetResponseString(response));
                JToken statusToken = licenseJob["result"];
                // Only status 0 writes the file. FileMode.Create then overwrites any previous
                // license, and any other status leaves it untouched.
                if (statusToken.Value<int>("status") == 0)
                {
                    //向License文件中写数据,密文,签名
                    string licenseStr = statusToken.Value<string>("license");
                    string singStr = statusToken.Value<string>("sign");

                    // Layout is 2000 chars, with license from offset 0 and sign from offset 1000,
                    // and unused slots stay '\0'. Each part is assumed to fit in 1000 chars. For
                    // ASCII content the UTF-8 file is exactly 2000 bytes.
                    char[] licenseChar = new char[2000];
                    //设置前1000位最为license
                    Array.Copy(licenseStr.ToCharArray(), 0, licenseChar, 0, licenseStr.ToCharArray().Length);
                    Array.Copy(singStr.ToCharArray(), 0, licenseChar, 1000, singStr.ToCharArray().Length);

                    FileStream fileStream = new FileStream(licenseFile.FullName, FileMode.Create);
                    byte[] data = Encoding.UTF8.GetBytes(licenseChar);
                    fileStream.Write(data, 0, data.Length);
                    fileStream.Close();
                    //写完License文件
                }

            }
            catch (Exception)
            {

            }
            finally
            {
                _licenseMutex.ReleaseMutex();
            }
        }
    }
}
