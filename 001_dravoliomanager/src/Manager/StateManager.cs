/*
 * Runs startup as a chain of steps that each add one bit to a shared flags field: connect, load
 * the user config from disk, save it after login, then fetch the module and update lists from the
 * remote service. Each step checks the bit that its predecessor set. On an exception a step
 * returns quietly and leaves its own bit clear, so later steps and the final check see the
 * failure. Complete is called last: with every bit set it initializes the module and update views,
 * otherwise it builds a warning from the missing bits and shows it on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.IO;
using dravolio_manager.Utility;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Ioc;
using dravolio_manager.Service;
using dravolio_manager.ViewModel;
using GalaSoft.MvvmLight.Threading;
using MainWindowResources = dravolio_manager.Language.MainWindow.Resources;

namespace dravolio_manager.Manager
{
    public class StateManager
    {
        /// <summary>
        /// Bit flags: Completed is 1+2+4+8+16 = 31, the union of all five steps rather than a step
        /// of its own.
        /// </summary>
        public enum ManagerState
        {
            HasConnect = 1,
            InitConfig = 2,
            HasLogin = 4,
            GetModules = 8,
            GetUpdates = 16,
            Completed = 31
        }

        /// <summary>
        /// Starts at zero, meaning no step has succeeded yet; the code shown only ever adds bits
        /// with |=.
        /// </summary>
        private ManagerState _state = 0;
        private static StateManager _instance;
        private JObject _userConfig;
        private JArray _moduleJson;
        private JArray _updateJson;


        /// <summary>
        /// Creates the one shared instance when the type is first touched.
        /// </summary>
        static StateManager()
        {
            _instance = null;
            _instance = new StateManager();
        }

        public static StateManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public JObject UserConfig
        {
            get
            {
                return _userConfig;
            }
        }

        public JArray ModuleJson
        {
            get
            {
                return _moduleJson;
            }
        }

        public JArray UpdateJson
        {
            get
            {
                return _updateJson;
            }
        }

        public ManagerState State
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// Acts only from the initial zero state, so a second call does nothing.
        /// </summary>
        public void ConnectServer()
        {
            if (_state == 0)
            {
                try
                {
                }
                catch (Exception)
                {
                    return;
                }
                _state |= ManagerState.HasConnect;
            }
        }

        public void InitConfig()
        {
            // Without the connect bit this call does nothing and the InitConfig bit stays clear.
            if ((_state & ManagerState.HasConnect) == ManagerState.HasConnect)
            {
                try
                {
                    //添加配置文件
                    try
                    {
                        StreamReader sr = new StreamReader(Commons.UserInfoJsonPath);
                        _userConfig = JObject.Parse(sr.ReadToEnd());
                        sr.Close();
                    }
                    catch
                    {
                        // A missing or unparsable file falls back to a config with empty name, psd
                        // and skip_version, so the step still succeeds.
                        _userConfig = new JObject();
                        _userConfig.Add("name", new JValue(""));
                        _userConfig.Add("psd", new JValue(""));
                        _userConfig.Add("skip_version", new JValue(""));
                    }
                }
                catch (Exception)
                {
                    return;
                }
                _state |= ManagerState.InitConfig;
            }
        }

        public void LoginComplete()
        {
            if ((_state & ManagerState.InitConfig) == ManagerState.InitConfig)
            {
                try
                {
                    //把用户信息，写入到全局配置文件里
                    String jsonString = JsonConvert.SerializeObject(Instance.UserConfig);
                    // FileMode.Create truncates any existing file, so the serialized UserConfig
                    // replaces the file's whole content.
                    FileStream myfs = new FileStream(Commons.UserInfoJsonPath, FileMode.Create);
                    byte[] mybyte = System.Text.Encoding.UTF8.GetBytes(jsonString);

                    if (myfs != null)
                    {
                        myfs.Write(mybyte, 0, mybyte.Length);
                        myfs.Close();
                    }
                }
                catch (Exception)
                {
                    return;
                }
                _state |= ManagerState.HasLogin;
            }
        }

        public void GetModules()
        {
            // Both fetches need only the login bit, so they can run in either order, and one can
            // fail without blocking the other.
            if ((_state & ManagerState.HasLogin) == ManagerState.HasLogin)
            {
                try
                {

                    JObject json = JObject.Parse(RemoteInfoService.GetInstance().GetModulesInfoJson());
                    // If result is an object or a plain value, the cast throws and the GetModules
                    // bit stays clear.
                    _moduleJson = (JArray)json["result"];
                }
                catch (Exception)
                {
                    return;
                }
                _state |= ManagerState.GetModules;
            }
        }

        public void GetUpdateInfos()
        {
            if ((_state & ManagerState.HasLogin) == ManagerState.HasLogin)
            {
                try
                {
                    // The list always starts with app, followed by each subfolder name of the
                    // module directory; folders A and B give [app, A, B].
                    List<string> moduleKeys = new List<string>();
                    moduleKeys.Add("app");
                    DirectoryInfo directoryInfo = new DirectoryInfo(Commons.ModuleDirectory);
                    if (directoryInfo.Exists)
                    {
                        foreach (var dir in directoryInfo.GetDirectories())
                        {
                            moduleKeys.Add(dir.Name);
                        }
                    }

                    JObject json = JObject.Parse(RemoteInfoService.GetInstance().GetUpdateInfoJson(moduleKeys.ToArray()));
                    _updateJson = (JArray)json["result"];
                }
                catch (Exception)
                {
                    return;
                }
                _state |= ManagerState.GetUpdates;
            }
        }

        public void Complete()
        {
            // All five bits must be set; a state of 7 (connect, config, login) fails here and
            // reports both fetches as failed.
            if ((_state & ManagerState.Completed) == ManagerState.Completed)//全部完成
            {

                //更新界面
                ViewModelLocator.GetInstance().Main.ModuleListBoxItemVisibility = Visibility.Visible;//显示模块列表

                ViewModelLocator.GetInstance().Modules.Initialize();
                ViewModelLocator.GetInstance().Update.Initialize();

                // Count() guards the index: the first startup argument picks the tab, 1 for
                // modules and 2 for updates, and any other value leaves it unchanged.
                if (Commons.StartupArgs.Count() > 0)
                {
                    switch (Commons.StartupArgs[0])
                    {
                        case "ReadyToModule":
                            ViewModelLocator.GetInstance().Main.SelectedIndex = 1;
                            break;
                        case "ReadyToUpdate":
                            ViewModelLocator.GetInstance().Main.SelectedIndex = 2;
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                string warnings = string.Empty;
                // Only the last three bits are reported, but a connect or config failure also
                // leaves login unset, so any incomplete state yields at least one line.
                if (!((_state & ManagerState.HasLogin) == ManagerState.HasLogin))
                {
                    warnings += MainWindowResources.LoginFailed;
                    warnings += Environment.NewLine;
                }

                if (!((_state & ManagerState.GetModules) == ManagerState.GetModules))
                {
                    warnings += MainWindowResources.GetModuleInfoFailed;
                    warnings += Environment.NewLine;
                }

                if (!((_state & ManagerState.GetUpdates) == ManagerState.GetUpdates))
                {
                    warnings += MainWindowResources.GetUpdateInfoFailed;
                    warnings += Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(warnings))
                {
                    warnings += MainWindowResources.TryToRestart;
                    // Invoke runs the alert on the UI dispatcher synchronously, so this method
                    // waits until the delegate has run.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new System.Action(() =>
                    {
                        Telerik.Windows.Controls.DialogParameters para = new Telerik.Windows.Controls.DialogParameters();
                        para.Header = MainWindowResources.Warning;
                        para.Content = warnings;
                        para.Owner = Application.Current.MainWindow ;
                        Telerik.Windows.Controls.RadWindow.Alert(para);
                    }));
                }
            }
        }
    }
}
