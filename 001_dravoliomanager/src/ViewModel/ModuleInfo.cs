/*
 * Models one installable module as a WPF-bound item, with one action button whose text, enabled
 * state and command all follow the Mode property. Setting Mode swaps ClickCommand between
 * DownloadHandler and RemoveHandler. A download shows a user-agreement dialog, except for the
 * "nca" key, and then runs a DownloadHelper on a background task that reports back through
 * ProgressChanged and the Decompress callbacks. After decompression the files are checked against
 * an md5sum list, a license is requested and written, and ActiveVisibility is recalculated. A "pk"
 * module drives its "nca" sibling, found through Parent.ModuleInfoList, through the same download,
 * remove and activate steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using dravolio_manager.Manager;
using dravolio_manager.Service;
using dravolio_manager.Utility;
using dravolio_manager.View;
using dravolio_manager.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NGettext;
using NGettext.Wpf;
using Telerik.Windows.Controls;

namespace dravolio_manager.ViewModel
{
    public class ModuleInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Button states. None is the starting value and has no case in the Mode setter, so the
        /// first assignment of Download, Forbidden or HasDownload always takes effect.
        /// </summary>
        public enum ClickMode
        {
            None,
            Download,
            Forbidden,
            HasDownload,
        };

        /// <summary>
        /// Owning list view model, used only by a "pk" module to find the "nca" sibling by key. It
        /// can be null, and every lookup checks it first.
        /// </summary>
        public ModulesViewModel Parent;

        private string _name;

        private string _key;

        private ClickMode _mode = ClickMode.None;

        private bool _clickEnable = false;

        /// <summary>
        /// The starting label is the same translated text the Download mode sets, so a new item
        /// already reads as downloadable.
        /// </summary>
        private string _btnText = NGettext.Wpf.Translation._("下载");

        /// <summary>
        /// Visible means Description is shown cut to 88 characters; MoreDescription sets Hidden so
        /// the full text is shown.
        /// </summary>
        private Visibility _moreBtnVisibility = Visibility.Visible;

        private string _description;

        private Visibility _wholeVisibility = Visibility.Visible;

        /// <summary>
        /// File list handed unchanged to DownloadHelper; ModulesViewModel fills it from the
        /// "download" array of the module JSON.
        /// </summary>
        private List<string> _downloadList;

        /// <summary>
        /// Becomes Visible only when CheckAcitiveVisibility finds valid files and no license file,
        /// which offers activation.
        /// </summary>
        private Visibility _activeVisibility = Visibility.Collapsed;

        private string _iconSource = "/Images/DravoLio-Studio.png";

        /// <summary>
        /// Static, so every instance uses whichever Mutex the most recent constructor assigned.
        /// DownloadLicense holds it while requesting and writing a license.
        /// </summary>
        private static Mutex _licenseMutex;

        /// <summary>
        /// Assigning the current value does nothing, so the switch runs only on a real change. The
        /// label text depends on _key, so Key must be set before Mode.
        /// </summary>
        public ClickMode Mode
        {
            get { return _mode; }
            set
            {
                if(_mode!=value)
                {
                    _mode = value;
                    switch(_mode)
                    {
                        // The label tells three cases apart: an "app" module, a user still on the
                        // shared TEST_ACCOUNT, and any other user.
                        case ClickMode.Forbidden:
                            ClickEnable = false;
                            if(_key == "app")
                            {
                                BtnText = NGettext.Wpf.Translation._("未支持");
                            }
                            else if(ViewModelLocator.GetInstance().UserCenter.UserName == Utility.Commons.TEST_ACCOUNT)
                            {
                                BtnText = NGettext.Wpf.Translation._("未登录");
                            }
                            else
                            {
                                BtnText = NGettext.Wpf.Translation._("未购买");
                            }
                            break;
                        case ClickMode.Download:
                            ClickEnable = true;
                            BtnText = NGettext.Wpf.Translation._("下载");
                            // ClickCommand is an auto-property without notification, so the
                            // replacement must be announced by hand. Otherwise the bound button
                            // keeps invoking the old command.
                            ClickCommand = new RelayCommand<object>(x => DownloadHandler(x), false);
                            OnPropertyChanged("ClickCommand");
                            break;
                        // An "app" module only gets a disabled button with a done label. Every
                        // other module is wired to RemoveHandler so the same button uninstalls it.
                        case ClickMode.HasDownload:
                            if (_key == "app")
                            {
                                ClickEnable = false;
                                BtnText = NGettext.Wpf.Translation._("已下载");
                            }
                            else
                            {
                                ClickCommand = new RelayCommand<object>(x => RemoveHandler(x), false);
                                OnPropertyChanged("ClickCommand");
                                ClickEnable = true;
                                BtnText = NGettext.Wpf.Translation._("移除");
                            }
                                break;
                    }
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Every item starts with DownloadHandler as its click action; later Mode changes replace
        /// it.
        /// </summary>
        public ModuleInfo()
        {
            ClickCommand = new RelayCommand<object>(x => DownloadHandler(x), false);
            MoreCommand = new RelayCommand<object>(x => MoreDescription(x), false);
            ActiveCommand = new RelayCommand<object>(x => ActiveHandler(x), false);
            _licenseMutex = new Mutex();
        }

        public RelayCommand<object> ClickCommand { get; set; }

        public RelayCommand<object> MoreCommand { get; set; }

        public RelayCommand<object> ActiveCommand { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                if(_name!=value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string Key
        {
            get { return _key; }
            set
            {
                if(_key!=value)
                {
                    _key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// While the More button is visible, text longer than 88 characters is cut to its first 85
        /// plus "...", which gives exactly 88. For example, a 120-character description shows 85
        /// characters and the ellipsis. Text of 88 characters or fewer is returned whole.
        /// </summary>
        public string Description
        {
            get
            {
                string d = this._description;
                if(this._moreBtnVisibility == Visibility.Visible && d.Length > 88)
                {
                    d = d.Substring(0, 85) + "...";
                }
                return d;
            }
            set
            {
                if(_description!=value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// No change notification is raised; the list is read only when a download starts.
        /// </summary>
        public List<string> DownloadList
        {
            get { return _downloadList; }
            set { if(_downloadList != value)  _downloadList = value; }
        }

        public bool ClickEnable
        {
            get { return _clickEnable; }
            set
            {
                if(_clickEnable!=value)
                {
                    _clickEnable = value;
                    OnPropertyChanged("ClickEnable");
                }
            }
        }

        public string BtnText
        {
            get { return _btnText; }
            set
            {
                if(_btnText!=value)
                {
                    _btnText = value;
                    OnPropertyChanged("BtnText");
                }
            }
        }

        public Visibility WholeVisibility
        {
            get { return _wholeVisibility; }
            set
            {
                if(_wholeVisibility!=value)
                {
                    _wholeVisibility = value;
                    OnPropertyChanged("WholeVisibility");
                }
            }
        }

        /// <summary>
        /// The getter itself stores Hidden whenever the description is 88 characters or fewer,
        /// which is the same threshold Description uses. The button therefore appears only for text
        /// that actually gets cut.
        /// </summary>
        public Visibility MoreBtnVisibility
        {
            get
            {
                if (_description.Length <= 88)
                {
                    _moreBtnVisibility = Visibility.Hidden;
                }
                return _moreBtnVisibility;
            }
            set 
            { 
                if(_moreBtnVisibility!=value)
                {
                    _moreBtnVisibility = value;
                    OnPropertyChanged("MoreBtnVisibility");
                }
            }
        }

        public Visibility ActiveVisibility
        {
            get { return _activeVisibility; }
            set
            {
                if (_activeVisibility != value)
                {
                    _activeVisibility = value;
                    OnPropertyChanged("ActiveVisibility");
                }
            }
        }

        public string IconSource
        {
            get { return _iconSource; }
            set
            {
                if (_iconSource != value)
                {
                    _iconSource = value;
                    OnPropertyChanged("IconSource");
                }
            }
        }

        /// <summary>
        /// Set only for the "app" key; ModulesViewModel passes it to RegeditHelper.FindAppPath to
        /// detect an installed application.
        /// </summary>
        public string RegeditPath { get; set; }

        /// <summary>
        /// For every key except "nca", this only opens the agreement dialog, and the download
        /// starts in OnUserAgreementClosed after acceptance. "nca" skips the dialog and downloads a
        /// zip into ModuleDirectory\nca right away.
        /// </summary>
        private void DownloadHandler(object sender)
        {
            if (this.Key != "nca")
            {
                // Loaded only to provide the UserAgreementConfirmStyle used as the dialog's
                // content style.
                ResourceDictionary res = new ResourceDictionary() { Source = new Uri("../Resources/UserAgreement_Resource.xaml", UriKind.Relative) };

                DialogParameters dp = new DialogParameters()
                {
                    Header = NGettext.Wpf.Translation._("用户协议"),
                    Content = new UserAgreement(),
                    OkButtonContent = NGettext.Wpf.Translation._("同意"),
                    CancelButtonContent = NGettext.Wpf.Translation._("拒绝"),
                    Owner = Application.Current.MainWindow,
                    Closed = OnUserAgreementClosed,
                    ContentStyle = (Style)res["UserAgreementConfirmStyle"],

                };

                RadWindow.Confirm(dp);
            }
            else
            {
                string d = Utility.Commons.ModuleDirectory + @"\" + Key;
                // A Key that resolves outside ModuleDirectory, for example one containing "..",
                // stops the download before any file is written.
                if (!IsWithinDirectory(Utility.Commons.ModuleDirectory, d))
                {
                    return;
                }
                DownloadHelper downloadHelper = new DownloadHelper(d, Key, DownloadList, ProgressChanged, DecompressStart, DecompressEnd, DecompressFail, DownloadHelper.FileType.Zip);
                if (downloadHelper != null)
                {
                    // The button is disabled before the background task starts, so a second click
                    // cannot start a parallel download.
                    ClickEnable = false;
                    Task.Run(() =>
                    {
                        downloadHelper.DownLoadFiles();
                    });
                }
            }

            // For "pk", the "nca" sibling is switched to Download and its command is executed in
            // this same call. Because its key is "nca", it starts downloading without a dialog of
            // its own.
            if(Key == "pk" && Parent != null)
            {
                ModuleInfo nca = null;
                var modules = this.Parent.ModuleInfoList;
                foreach(var module in modules)
                {
                    if(module.Key == "nca")
                    {
                        nca = module;
                        break;
                    }
                }
                if(nca != null)
                {
                    nca.Mode = ClickMode.Download;
                    nca.ClickCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// For every module except "nca", CloseRelativeApp is called first and removal stops if it
        /// returns false. Then the module directory is deleted recursively and its license file is
        /// removed.
        /// </summary>
        private void RemoveHandler(object sender)
        {
            //先校验是否有相关程序在运行
            if (Key != "nca")
            {
                if (!DownloadHelper.CloseRelativeApp())
                {
                    return;
                }
            }
            string moduleDirectory = Utility.Commons.ModuleDirectory + @"\" + Key;
            string licenseFilePath = Utility.Commons.LicenseDirectory + @"\" + Key + @"\license";
            // Both paths are checked before any deletion, so a Key that escapes either base
            // directory deletes nothing.
            if (!IsWithinDirectory(Utility.Commons.ModuleDirectory, moduleDirectory) || !IsWithinDirectory(Utility.Commons.LicenseDirectory, licenseFilePath))
            {
                return;
            }
            try
            {
                if (Directory.Exists(moduleDirectory))
                {
                    Directory.Delete(moduleDirectory, true);
                }
                if (File.Exists(licenseFilePath))
                {
                    File.Delete(licenseFilePath);
                }
                // This is reached only if both deletions succeed. After an exception the message
                // is shown and Mode stays as it was, but the sibling handling and the state
                // refresh below still run.
                this.Mode = ClickMode.Download;
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }

            // Setting "nca" to HasDownload wires its RemoveHandler, and executing that removes
            // "nca" too. Because of its key, CloseRelativeApp is not asked a second time.
            if (Key == "pk" && Parent != null)
            {
                ModuleInfo nca = null;
                var modules = this.Parent.ModuleInfoList;
                foreach (var module in modules)
                {
                    if (module.Key == "nca")
                    {
                        nca = module;
                        break;
                    }
                }
                if (nca != null)
                {
                    nca.Mode = ClickMode.HasDownload;
                    nca.ClickCommand.Execute(null);
                }
            }
            // The global module and update state is refreshed, and then ActiveVisibility is
            // recomputed from what is now on disk.
            StateManager.Instance.GetModules();
            StateManager.Instance.GetUpdateInfos();
            StateManager.Instance.Complete();
            CheckAcitiveVisibility();
        }

        /// <summary>
        /// Only a DialogResult of true, meaning the agree button, continues; refusing or closing
        /// the dialog does nothing.
        /// </summary>
        private void OnUserAgreementClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult.HasValue && e.DialogResult.Value)
            {
                DownloadHelper downloadHelper;
                if (!DownloadHelper.CloseRelativeApp())
                {
                    return;
                }

                if (Key == "app")
                {
                    // "app" downloads an executable with no target directory and no decompress
                    // callbacks, so ProgressChanged alone finishes it.
                    downloadHelper = new DownloadHelper(string.Empty, Key, DownloadList, ProgressChanged, null, null, null, DownloadHelper.FileType.Exe);
                }
                else
                {
                    string d = Utility.Commons.ModuleDirectory + @"\" + Key;
                    if (!IsWithinDirectory(Utility.Commons.ModuleDirectory, d))
                    {
                        return;
                    }
                    downloadHelper = new DownloadHelper(d, Key, DownloadList, ProgressChanged, DecompressStart, DecompressEnd, DecompressFail, DownloadHelper.FileType.Zip);
                }
                // The module directory is resolved the same way as in DownloadHandler before the
                // zip download is created.
                if (downloadHelper != null)
                {
                    ClickEnable = false;
                    Task.Run(() =>
                    {
                        downloadHelper.DownLoadFiles();
                    });
                }
            }
        }

        /// <summary>
        /// The label shows the raw percentage, for example 42 becomes "42%". At 100, an "app"
        /// module gets an enabled install button that starts the downloaded file from
        /// DefaultDownloadDic\Key\fileName. Zip modules keep "100%" until the decompress callbacks
        /// replace it.
        /// </summary>
        private void ProgressChanged(string fileName, int index, int cout, int progress)
        {
            BtnText = progress + "%";
            if (progress == 100)
            {
                if(Key == "app")
                {
                    BtnText = NGettext.Wpf.Translation._("安装");
                    ClickEnable = true;
                    ClickCommand = new RelayCommand<object>(x => { System.Diagnostics.Process.Start(DownloadHelper.DefaultDownloadDic + this.Key + "\\" + fileName); }, false);
                    OnPropertyChanged("ClickCommand");
                }
            }
        }

        private void DecompressStart()
        {
            BtnText = NGettext.Wpf.Translation._("解压开始");
        }

        private void DecompressEnd()
        {
            BtnText = NGettext.Wpf.Translation._("解压结束");
            bool isValid = true;
            try
            {
                string mdstring = System.IO.File.ReadAllText(Commons.AppDirectory + @"\ebt\lib\" + this.Key + @"\md5sum");
                string[] items = mdstring.Split('\n');
                foreach (var item in items)
                {
                    if (!String.IsNullOrEmpty(item))
                    {
                        string md5Code = item.Split('*')[0].Trim().ToUpper();
                        string fileName = item.Split('*')[1].Trim();
                        string digitalString = VersionHelper.getMD5Hash(Commons.AppDirectory + @"\ebt\lib\" + this.Key + @"\" + fileName).ToUpper();
                        if (digitalString != md5Code)
                        {
                            isValid = false;
                            break;
                        }
                    }
                }
                if (isValid)
                {
                    BtnText = NGettext.Wpf.Translation._("已下载");
                }
            }
            catch (Exception)
            {
                isValid = false;
            }

            // The Invoke calls run on the UI dispatcher because this callback can arrive from the
            // background download task.
            if (isValid)
            {
                DownloadLicense();
                CheckAcitiveVisibility();
                StateManager.Instance.GetUpdateInfos();
                GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    ViewModelLocator.GetInstance().Update.Initialize();
                });
                return;
            }

            // On failure the button is re-enabled with its existing command, so the next click
            // starts the download again.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                DialogParameters dp = new DialogParameters
                {
                    Header = NGettext.Wpf.Translation._("警告"),
                    Content = NGettext.Wpf.Translation._("校验失败，请重新下载"),
                    Owner = Application.Current.MainWindow,
                };

                RadWindow.Alert(dp);
                BtnText = NGettext.Wpf.Translation._("重新下载");
                ClickEnable = true;
            });
        }

        private void DecompressFail()
        {
            BtnText = NGettext.Wpf.Translation._("解压失败");
        }

        /// <summary>
        /// Hiding the More button makes the Description getter return the full text, and re-raising
        /// Description makes the view read it again.
        /// </summary>
        private void MoreDescription(object sender)
        {
            MoreBtnVisibility = Visibility.Hidden;
            OnPropertyChanged("Description");
        }

        /// <summary>
        /// The mutex is held for the whole request. A user still on TEST_ACCOUNT only sees a login
        /// prompt, and no file is written.
        /// </summary>
        private void DownloadLicense()
        {
            _licenseMutex.WaitOne();
            //如果未登录，则弹窗提示需要登录
            if (ViewModelLocator.GetInstance().UserCenter.UserName == Utility.Commons.TEST_ACCOUNT)
            {
                DialogParameters dp = new DialogParameters()
                {
                    Header = NGettext.Wpf.Translation._("提示"),
                    Content = NGettext.Wpf.Translation._("请登录账户后，再尝试激活!"),
                    Owner = Application.Current.MainWindow,
                };

                RadWindow.Alert(dp);
            }
            else
            {
                //创建License目录
                FileInfo licenseFileInfo = new FileInfo(Commons.LicenseDirectory + @"\" + Key + @"\license");
                // The license path is resolved and checked against LicenseDirectory; the early
                // return releases the mutex itself.
                if (!IsWithinDirectory(Commons.LicenseDirectory, licenseFileInfo.FullName))
                {
                    _licenseMutex.ReleaseMutex();
                    return;
                }
                if (!Directory.Exists(licenseFileInfo.DirectoryName))
                {
                    Directory.CreateDirectory(licenseFileInfo.DirectoryName);
                }

                // The request body has the shape {"params": {...}} and carries the user, module,
                // hardware identifiers and manager version.
                JObject jobj = new JObject();

                JObject param = new JObject();
                param["key"] = RemoteInfoService.PostKey;
                param["request_method"] = RemoteInfoService.get_license;
                param["user_name"] = ViewModelLocator.GetInstance().UserCenter.UserName;
                param["system_user_name"] = Commons.GetCurrentUser();
                param["module_name"] = Key;

                param["hard_info"] = new JObject();
                param["hard_info"]["main_board"] = RemoteInfoService.SerialId;
                param["hard_info"]["bios_uuid"] = RemoteInfoService.BiosId;
                param["hard_info"]["dravolio_regId"] = RemoteInfoService.DravolioRegId;
                param["manager_version"] = VersionHelper.GetManagerVersion();
                param["manager_releaseLine"] = VersionHelper.GetManagerReleaseLine();


                // An empty, whitespace-only or "None" board serial is replaced by a fixed constant
                // before hashing.
                if (RemoteInfoService.SerialId == null || String.IsNullOrEmpty(RemoteInfoService.SerialId) || String.IsNullOrWhiteSpace(RemoteInfoService.SerialId) || RemoteInfoService.SerialId == "None")
                {
                    param["hard_info"]["main_board"] = "DravolioStudio2020";
                }
                // An empty, whitespace-only or all-F BIOS UUID is likewise replaced by a fixed
                // constant.
                if (RemoteInfoService.BiosId == null || String.IsNullOrEmpty(RemoteInfoService.BiosId) || String.IsNullOrWhiteSpace(RemoteInfoService.BiosId) || RemoteInfoService.BiosId == "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF")
                {
                    param["hard_info"]["bios_uuid"] = "WODETIAN-NIDE-BIOS-UUID-ZENMEQUBUDAO";
                }
                // md5_key is computed after the substitutions from main_board, bios_uuid and
                // dravolio_regId joined by '\n', so it matches the values that are actually sent.
                param["hard_info"]["md5_key"] = VersionHelper.MD5Encrypt(param["hard_info"]["main_board"].ToString() + "\n" + param["hard_info"]["bios_uuid"].ToString() + "\n" + param["hard_info"]["dravolio_regId"].ToString(), 32);

                jobj.Add("params", param);

                try
                {
                    var response = HttpRequestHelper.CreatePostHttpResponse(RemoteInfoService.DefaultUrl, Newtonsoft.Json.JsonConvert.SerializeObject(jobj, Newtonsoft.Json.Formatting.Indented));
                    JToken jtoken = JObject.Parse(HttpRequestHelper.GetResponseString(response))["result"];
                    // A "status" of 0 inside "result" means success; any other status is treated
                    // as a failure.
                    if (jtoken.Value<int>("status") == 0)
                    {
                        var license = jtoken.Value<string>("license");
                        var sign = jtoken.Value<string>("sign");
                        // File layout: a 2000-char buffer holds the license from offset 0 and the
                        // sign from offset 1000, and every unused slot stays '\0'. For example, a
                        // 300-char license fills 0–299, zeros follow up to 999, and the sign
                        // starts at 1000. The result is encoded as UTF-8.
                        char[] license_and_sign = new char[2000];
                        Array.Copy(license.ToCharArray(), 0, license_and_sign, 0, license.ToCharArray().Length);
                        Array.Copy(sign.ToCharArray(), 0, license_and_sign, 1000, sign.ToCharArray().Length);
                        var f = new FileStream(licenseFileInfo.FullName, FileMode.Create);
                        byte[] licenseAndSignByte = System.Text.Encoding.UTF8.GetBytes(license_and_sign);
                        f.Write(licenseAndSignByte, 0, licenseAndSignByte.Length);
                        f.Close();
                    }
                    else
                    {
                        // A message box appears only when the server supplies a message; otherwise
                        // the failure is silent.
                        if(!String.IsNullOrEmpty(jtoken.Value<string>("message")))
                        {
                            MessageBox.Show(jtoken.Value<string>("message"), string.Format("License {0}获取失败", Key));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Request and parse errors are caught above, so this release is reached after every
            // attempt that got past the path check.
            _licenseMutex.ReleaseMutex();
        }

        /// <summary>
        /// Uses the same md5sum check as DecompressEnd. Failed or unreadable files hide the
        /// activate control. Valid files show it only while no license file exists for Key.
        /// </summary>
        public void CheckAcitiveVisibility()
        {
            bool isValid = true;
            try
            {
                string mdstring = System.IO.File.ReadAllText(Commons.AppDirectory + @"\ebt\lib\" + this.Key + @"\md5sum");
                string[] items = mdstring.Split('\n');
                foreach(var item in items)
                {
                    if(!String.IsNullOrEmpty(item))
                    {
                        string md5Code = item.Split('*')[0].Trim().ToUpper();
                        string fileName  = item.Split('*')[1].Trim();
                        string digitalString = VersionHelper.getMD5Hash(Commons.AppDirectory + @"\ebt\lib\" + this.Key + @"\" + fileName).ToUpper();
                        if(digitalString != md5Code)
                        {
                            isValid = false;
                            break;
                        }
                    }
                }
            }
            catch(Exception)
            {
                isValid = false;
            }

            if (!isValid)
            {
                ActiveVisibility = Visibility.Collapsed;
                return;
            }

            if (File.Exists(Commons.LicenseDirectory + @"\" + this.Key + @"\license"))
            {
                ActiveVisibility = Visibility.Collapsed;
            }
            else
            {
                ActiveVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// GetFullPath resolves ".." segments before the comparison. The trailing separator stops a
        /// sibling such as "C:\M2" from matching a base of "C:\M", and the length test rejects the
        /// base itself. For example, "C:\M\..\x" becomes "C:\x" and returns false. Any exception,
        /// such as invalid path characters, also returns false.
        /// </summary>
        private static bool IsWithinDirectory(string baseDirectory, string path)
        {
            try
            {
                string basePath = Path.GetFullPath(baseDirectory + @"\");
                string fullPath = Path.GetFullPath(path);
                return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Requests the license for this module. For "pk" it also runs the "nca" ActiveCommand,
        /// which does not go on to a further sibling because its key is "nca". ActiveVisibility is
        /// recomputed last.
        /// </summary>
        private void ActiveHandler(object sender)
        {
            DownloadLicense();
            if(Key == "pk" && Parent != null)
            {
                ModuleInfo nca = null;
                var modules = this.Parent.ModuleInfoList;
                foreach (var module in modules)
                {
                    if (module.Key == "nca")
                    {
                        nca = module;
                        break;
                    }
                }
                if (nca != null)
                {
                    nca.ActiveCommand.Execute(null);
                }
            }
            CheckAcitiveVisibility();
        }
    }


}
