/*
 * Presents an available update to the user. The constructor builds a summary line comparing
 * VersionHelper.RemoteVersion with the running version, and fills UpdateLogsItems with one entry
 * per remote change log, hiding the pk and be logs when those editions are disabled. Selecting a
 * log entry copies its Log value into LogAddress for binding. The three commands act on the
 * hosting RadWindow: Ignore only closes it, SkipCurrentVersion records the remote version as
 * skipped in the user environment and closes it, and Update launches dravolio-manager.exe beside
 * the application and then closes the window showing this view model.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Threading;
using DravoLio.Models.EnvironmentService;
using DravoLio.Utilities.Commons;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// 检测更新视图模型类
    /// </summary>
    public class CheckUpdateViewModel : ViewModelBase
    {
        #region Private Fields

        private DispatcherTimer _timer;
        private string _summaryText;
        private ObservableCollection<UpdateLogsInfo> _updateLogsItems;
        private UpdateLogsInfo _selectedLogsItem;
        private string _logAddress;
        /// <summary>
        /// Static, so the first instance builds it and every later instance shares it; it maps
        /// change-log keys to display names.
        /// </summary>
        private static Dictionary<string, string> KeyToNameDic;

        public ObservableCollection<UpdateLogsInfo> UpdateLogsItems
        {
            get { return _updateLogsItems; }
        }

        public UpdateLogsInfo SelectedLogsItem
        {
            get { return _selectedLogsItem; }
            set
            {
                if (_selectedLogsItem != value)
                {
                    _selectedLogsItem = value;
                    // Clearing the selection also clears LogAddress, whose own change notification
                    // is raised before the one for SelectedLogsItem.
                    LogAddress = _selectedLogsItem == null ? null : _selectedLogsItem.Log;
                    this.OnPropertyChanged("SelectedLogsItem");
                }
            }
        }

        public string LogAddress
        {
            get { return _logAddress; }
            set
            {
                if (_logAddress != value)
                {
                    _logAddress = value;
                    OnPropertyChanged("LogAddress");
                }
            }
        }
        /// <summary>
        /// 汇总信息
        /// </summary>
        public string SummaryText
        {
            // A null backing value is reported as an empty string, so bindings never receive null.
            get { return (String.IsNullOrEmpty(_summaryText)) ? string.Empty : _summaryText; }
            set
            {
                if (_summaryText != value)
                {
                    _summaryText = value;
                    base.OnPropertyChanged("SummaryText");
                }
            }
        }

        /// <summary>
        /// 忽略命令
        /// </summary>
        public RelayCommand<object> IgnoreCommand { get; set; }
        /// <summary>
        /// 更新命令
        /// </summary>
        public RelayCommand UpdateCommand { get; set; }

        /// <summary>
        /// 跳过当前版本命令
        /// </summary>
        public RelayCommand<object> SkipCurrentVersionCommand { get; set; }
        #endregion

        #region Ctor
        /// <summary>
        /// 检测更新视图模型
        /// </summary>
        public CheckUpdateViewModel()
        {
            if (KeyToNameDic == null)
            {
                KeyToNameDic = new Dictionary<string, string>();
                KeyToNameDic.Add("app", "DravoLio for NM");
                KeyToNameDic.Add("pk", "DravoLio for PK");
                KeyToNameDic.Add("be", "DravoLio for BE");
            }
            // Assigned to the field directly, so no change notification is raised during
            // construction; {0} is the remote version and {1} the running version.
            _summaryText = string.Format(NGettext.Wpf.Translation._("DravoLio Studio {0} 可以下载 -- 您使用的是 {1}，是否现在下载更新？"), VersionHelper.RemoteVersion.Version, ViewModelLocator.DravoLioVersion);
            _updateLogsItems = new ObservableCollection<UpdateLogsInfo>();
            foreach (KeyValuePair<string, string> logUri in VersionHelper.RemoteVersion.Logs)
            {
                var log = new UpdateLogsInfo(logUri.Key, '\ue600'.ToString(), logUri.Value);
                // The entry is created before the edition check, so a disabled pk or be log is
                // built and then dropped without being added.
                if (logUri.Key == "pk" && !Common.PkEnabled)
                {
                    continue;
                }
                if (logUri.Key == "be" && !Common.BeEnabled)
                {
                    continue;
                }
                // Log.Name holds the key at this point; the indexer throws for any key other than
                // app, pk or be.
                log.Name = KeyToNameDic[log.Name];
                _updateLogsItems.Add(log);
            }
            LoadCommands();
        }
        #endregion

        #region Private Method
        private void LoadCommands()
        {
            IgnoreCommand = new RelayCommand<object>((x) => { IgnoreHandler(x); });
            UpdateCommand = new RelayCommand(UpdateHandler);
            SkipCurrentVersionCommand = new RelayCommand<object>((x) => { SkipCurrentVersionHandler(x); });
        }

        /// <summary>
        /// The command parameter is expected to be the RadWindow hosting this view.
        /// </summary>
        private void IgnoreHandler(object args)
        {
            (args as RadWindow).Close();
        }

        private void SkipCurrentVersionHandler(object args)
        {
            // Recording the skipped version runs on a worker thread, and the window is closed at
            // once without waiting for that work to finish.
            Task.Run(()=> {
                var skipVersion = VersionHelper.RemoteVersion.Version;
                EnvironmentManager.DravolioEnvironment.SkipVersion = skipVersion;
                UserEnvironmentSingleton.GetInstance().UpdateGlobalApply();
            });
            (args as RadWindow).Close();
        }

        private void UpdateHandler()
        {
            try//尝试运行外部进程需要操作系统当前账户具有足够的权限
            {
                Process p = new Process();
                ProcessStartInfo info = new ProcessStartInfo();
                // The updater is looked up next to the running application and receives
                // ReadyToUpdate as its only argument.
                string executableFilePath = AppDomain.CurrentDomain.BaseDirectory + @"\dravolio-manager.exe";
                info.FileName = executableFilePath;
                info.Arguments = "ReadyToUpdate";
                p.StartInfo = info;
                p.Start();
            }
            catch (Exception)
            {
                // If the updater cannot be started, the dialog stays open and the user can still
                // ignore or retry.
                return;
            }
            // The window to close is found by matching its content's DataContext to this instance,
            // because this command receives no window parameter.
            foreach (RadWindow w in RadWindowManager.Current.GetWindows())
            {
                if ((w.Content as UserControl).DataContext == this)
                {
                    w.Close();
                    break;
                }
            }
        }
        #endregion
    }
}
