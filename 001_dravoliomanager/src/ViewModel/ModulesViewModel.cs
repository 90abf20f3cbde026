/*
 * Builds the collection of ModuleInfo items shown in the modules view from the JSON array in
 * StateManager.Instance.ModuleJson. Initialize must be called to fill the list: each entry becomes
 * a ModuleInfo whose Parent is this instance. ValidateVersion then moves each non-forbidden item
 * to Download or HasDownload according to what is installed, using the module directory or, for
 * the "app" key, the registry path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;//依赖包中的使用
using GalaSoft.MvvmLight.Command;//依赖包中的使用
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dravolio_manager.Manager;
using System.ComponentModel;
using System.Collections.ObjectModel;
using dravolio_manager.Utility;
using Telerik.Windows.Controls;
using NGettext.Wpf;

namespace dravolio_manager.ViewModel
{
    public class ModulesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private ObservableCollection<ModuleInfo> _moduleInfoList;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }

        public ModulesViewModel()
        {

        }

        /// <summary>
        /// If an exception escapes UpdateModulesList, the list becomes empty, so ValidateVersion
        /// and the view still have a collection. ValidateVersion runs in both cases.
        /// </summary>
        public void Initialize()
        {
            try
            {
                UpdateModulesList(StateManager.Instance.ModuleJson);
            }
            catch
            {
                ModuleInfoList = new ObservableCollection<ModuleInfo>();
            }
            ValidateVersion();
        }

        /// <summary>
        /// Forbidden items are never changed. "app" counts as installed only when the registry
        /// lookup returns a path to an existing directory. Any other module counts as downloaded
        /// only if ModuleDirectory\key holds at least one file at its top level, so a folder with
        /// only subfolders reads as not downloaded.
        /// </summary>
        private void ValidateVersion()
        {
            if (_moduleInfoList == null)
            {
                return;
            }
            foreach(var moduleInfo in _moduleInfoList)
            {
                if(moduleInfo.Key == "app")
                {
                    //校验是否已经安装了应用程序
                    string exePath = RegeditHelper.FindAppPath(moduleInfo.RegeditPath);
                    if (moduleInfo.Mode != ModuleInfo.ClickMode.Forbidden)
                    {
                        if (!String.IsNullOrEmpty(exePath) && Directory.Exists(exePath))
                        {
                            moduleInfo.Mode = ModuleInfo.ClickMode.HasDownload;
                        }
                        else
                        {
                            moduleInfo.Mode = ModuleInfo.ClickMode.Download;
                        }
                    }
                    continue;
                }
                string key = moduleInfo.Key;
                DirectoryInfo dirInfo = new DirectoryInfo(Utility.Commons.ModuleDirectory + @"\" + key);
                if(moduleInfo.Mode != ModuleInfo.ClickMode.Forbidden)
                {
                    if (dirInfo.Exists && dirInfo.GetFiles().Length > 0)
                    {
                        moduleInfo.Mode = ModuleInfo.ClickMode.HasDownload;
                    }
                    else
                    {
                        moduleInfo.Mode = ModuleInfo.ClickMode.Download;
                    }
                }
            }
        }

        /// <summary>
        /// The required fields are name, key, description and download, plus regeditPath for "app".
        /// A missing field or wrong type throws, which discards the whole batch and leaves
        /// ModuleInfoList unchanged. Building into a local collection and assigning it once gives
        /// the view a single change.
        /// </summary>
        private void UpdateModulesList(JArray array)
        {
            ObservableCollection<ModuleInfo> infoList = new ObservableCollection<ModuleInfo>();
            try
            {
                foreach (JToken jt in array)
                {
                    var jobj = (JObject)jt;
                    ModuleInfo module = new ModuleInfo();
                    module.Name = ((JValue)jobj["name"]).ToString();
                    // Key is set before Mode so that the Mode setter can choose the "app" specific
                    // labels.
                    module.Key = ((JValue)jobj["key"]).ToString();
                    module.Parent = this;
                    if(module.Key == "app")
                    {
                        module.RegeditPath = ((JValue)jobj["regeditPath"]).ToString();
                    }
                    module.Description = ((JValue)jobj["description"]).ToString();
                    List<string> downloadList = new List<string>();
                    JArray downJa = (JArray)jobj["download"];
                    foreach (JToken jtemp in downJa)
                    {
                        JValue jv = (JValue)jtemp;
                        downloadList.Add(jv.Value.ToString());
                    }
                    module.DownloadList = downloadList;
                    //判断是否为可下载模块
                    if (jobj.Value<bool>("canDownload"))
                    {
                        module.Mode = ModuleInfo.ClickMode.Download;
                        module.CheckAcitiveVisibility();
                    }
                    else
                        module.Mode = ModuleInfo.ClickMode.Forbidden;

                    // An absent "visible" keeps the item shown; only an explicit false collapses
                    // it.
                    if (jobj["visible"] != null && !jobj.Value<bool>("visible"))
                    {
                        module.WholeVisibility = Visibility.Collapsed;
                    }

                    if (!String.IsNullOrEmpty(jobj.Value<string>("icon")))
                    {
                        module.IconSource = jobj.Value<string>("icon");
                    }
                    infoList.Add(module);
                }
            }
            catch(Exception )
            {
                return;
            }
            ModuleInfoList = infoList;
        }



        /// <summary>
        /// Notification fires only when a different collection instance is assigned, not when items
        /// inside it change.
        /// </summary>
        public ObservableCollection<ModuleInfo> ModuleInfoList
        {
            get { return _moduleInfoList; }
            set
            {
                if(_moduleInfoList!=value)
                {
                    _moduleInfoList = value;
                    OnPropertyChanged("ModuleInfoList");
                }
            }
        }
    }
}
