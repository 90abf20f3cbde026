/*
 * Backs the global options dialog. It loads the selectable lists from IGlobalOptionsService plus
 * two fixed languages, copies the current values from EnvironmentManager.DravolioEnvironment into
 * its fields, and exposes them as bindable properties. OK validates the WFN and PsN install
 * directories and sends console commands through the MvvmLight Messenger when those tools are
 * switched on. It then calls ApplyHandler, which writes every setting back and persists it, and
 * closes the window. Cancel reloads the stored settings into the properties so the view drops
 * unapplied edits, and the Return key in the dialog acts like OK.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
 
using System.Timers;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
 
using DravoLio.Managers;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using NGettext.Wpf;
using Telerik.Windows.Controls;
using DravoLio.Services;
using DravoLio.Utilities.Exceptions;
using DravoLio.Models.EnvironmentService;
using static NGettext.Wpf.Translation;
using Theme = DravoLio.Managers.Theme;

namespace DravoLio.ViewModels
{
    public class GlobalOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// This service supplies every option list and the WFN/PsN directory checks, and is used by
        /// Init, OKHandler and ApplyHandler.
        /// </summary>
        private readonly IGlobalOptionsService _globalOptionsService;
        #region 配置参数
        //左侧导航菜单容器
        private ObservableCollection<Option> _optionItems;

        //主题列表容器
        private ObservableCollection<Dictionary<string, string>> _themeItems;
        //当前系统对应的主题
        private Dictionary<string, string> _selectedTheme;
        //当前系统对应的主题的下拉列表框的索引
        private string _selectedThemeIndex;

        private ObservableCollection<string> _editorFontFamilyItems;
        private string _selectedEditorFontFamily;

        private ObservableCollection<string> _editorFontSizeItems;
        private string _selectedEditorFontSize;

        private ObservableCollection<string> _nonmemScriptSuffixItems;
        private string _selectedNonmemScriptSuffix;
        /// <summary>
        /// The index is kept as a string: "1" when the stored suffix is ".mod", and "0" for
        /// anything else.
        /// </summary>
        private string _selectedNonmemScriptSuffixIndex;
        
        private ObservableCollection<String> _workflowDisplayModeItems;
        private string _selectedWorkflowDisplayMode;
        /// <summary>
        /// InitUserSettings sets this from the stored mode: "0" for "html", and "1" for any other
        /// value.
        /// </summary>
        private string _selectedWorkflowDisplayModeIndex;
        private bool _autoOpenDataInCtlChecked;
        /// <summary>
        /// This value is passed to EnvironmentManager.UpdateDefaultWorkingDirecotry on Apply and to
        /// Explorer on OK. Cancel refreshes it from the project working directory when in project
        /// mode.
        /// </summary>
        private string _defaultWorkingDirectory;
        /// <summary>
        /// When one of these flags is true, OK and Apply first check the matching install directory
        /// taken from Wizard.
        /// </summary>
        private bool _wfnEnabled;
        private bool _psnEnabled;
        //语言切换列表容器
        private ObservableCollection<Dictionary<string, string>> _languageItems;
        private Dictionary<string, string> _selectedLanguage;
        private string _selectedLanguageIndex;
        #endregion

        #region 字段属性
        /// <summary>
        /// The commands are created in InitCommands. Cancel and OK take the dialog's RadWindow as
        /// their parameter, KeyDown takes the key event, and Apply takes no parameter.
        /// </summary>
        public RelayCommand<object> CancelCommand { get; set; }
        public RelayCommand ApplyCommand { get; set; }
        public RelayCommand<object> OKCommand { get; set; }
        public RelayCommand<object> KeyDownCommand { get; set; }
        public bool AutoOpenDataInCtlChecked
        {
            get
            {
                return _autoOpenDataInCtlChecked;
            }
            set
            {
                if (_autoOpenDataInCtlChecked != value)
                {
                    _autoOpenDataInCtlChecked = value;
                    this.OnPropertyChanged(nameof(AutoOpenDataInCtlChecked));
                }
            }
        }


        //左侧
        public ObservableCollection<Option> OptionItems
        {
            get{
                return _optionItems;
            }
            set{
                if (_optionItems != value)
                {
                    _optionItems = value;

                    this.OnPropertyChanged("OptionItems");
                }
            }
        }

        //外观
        public ObservableCollection<Dictionary<string, string>> ThemeItems
        {
            get
            {
                return _themeItems;
            }
            set
            {
                if (_themeItems != value)
                {
                    _themeItems = value;

                    this.OnPropertyChanged("ThemeItems");
                }
            }
        }

        //外观->切换器
        public Dictionary<string, string> SelectedTheme
        {
            get {
                return _selectedTheme;
            }
            set {
                // Dictionaries compare by reference here, so assigning a different dictionary with
                // the same entries still raises PropertyChanged. ApplyHandler reads this
                // dictionary's keys to decide whether the theme changed.
                if (_selectedTheme != value)
                {
                    _selectedTheme = value;

                    this.OnPropertyChanged("SelectedTheme");
                }
            }
        }

        //外观->索引
        public string SelectedThemeIndex {
            get {
                return _selectedThemeIndex;
            }
            set {
                // This only records the list position; the theme that is actually applied comes
                // from SelectedTheme's key.
                if (_selectedThemeIndex != value)
                {
                    _selectedThemeIndex = value;

                    this.OnPropertyChanged("SelectedThemeIndex");

                }
            }
        }

        public ObservableCollection<string> EditorFontFamilyItems
        {
            get
            {
                return _editorFontFamilyItems;
            }
            set
            {
                if (_editorFontFamilyItems != value)
                {
                    _editorFontFamilyItems = value;

                    this.OnPropertyChanged("EditorFontFamilyItems");
                }
            }
        }

        public string SelectedEditorFontFamily
        {
            get {
                return _selectedEditorFontFamily;
            }
            set {
                if (_selectedEditorFontFamily != value)
                {
                    _selectedEditorFontFamily = value;

                    this.OnPropertyChanged("SelectedEditorFontFamily");
                }
            }
        }

        public ObservableCollection<string> EditorFontSizeItems
        {
            get
            {
                return _editorFontSizeItems;
            }
            set
            {
                if (_editorFontSizeItems != value)
                {
                    _editorFontSizeItems = value;

                    this.OnPropertyChanged("EditorFontSizeItems");
                }
            }
        }

        public string SelectedEditorFontSize {
            get {
                return _selectedEditorFontSize;
            }
            set {
                if (_selectedEditorFontSize != value)
                {
                    _selectedEditorFontSize = value;

                    this.OnPropertyChanged("SelectedEditorFontSize");
                }
            }
        }

        public ObservableCollection<string> NonmemScriptSuffixItems
        {
            get
            {
                return _nonmemScriptSuffixItems;
            }
            set
            {
                if (_nonmemScriptSuffixItems != value)
                {
                    _nonmemScriptSuffixItems = value;

                    this.OnPropertyChanged("NonmemScriptSuffixItems");
                }
            }
        }

        public string SelectedNonmemScriptSuffix {
            get {
                return _selectedNonmemScriptSuffix;
            }
            set {
                if (_selectedNonmemScriptSuffix != value)
                {
                    _selectedNonmemScriptSuffix = value;

                    this.OnPropertyChanged("SelectedNonmemScriptSuffix");
                }
            }
        }

        public string SelectedNonmemScriptSuffixIndex {
            get {
                return _selectedNonmemScriptSuffixIndex;
            }
            set {
                if (_selectedNonmemScriptSuffixIndex != value)
                {
                    _selectedNonmemScriptSuffixIndex = value;

                    this.OnPropertyChanged("SelectedNonmemScriptSuffixIndex");

                }
            }
        }

        public string DefaultWorkingDirectory
        {
            get
            {
                return _defaultWorkingDirectory;
            }
            set
            {
                if (_defaultWorkingDirectory != value)
                {
                    _defaultWorkingDirectory = value;

                    this.OnPropertyChanged("DefaultWorkingDirectory");
                }
            }
        }


        public string SelectedWorkflowDisplayModeIndex
        {
            get
            {
                return _selectedWorkflowDisplayModeIndex;
            }
            set
            {
                if (_selectedWorkflowDisplayModeIndex != value)
                {
                    _selectedWorkflowDisplayModeIndex = value;

                    this.OnPropertyChanged("SelectedWorkflowDisplayModeIndex");

                }
            }
        }
        #endregion


        #region 属性
        public ObservableCollection<string> WorkflowDisplayModeItems
        {
            get
            {
                return _workflowDisplayModeItems;
            }
            set
            {
                if (_workflowDisplayModeItems != value)
                {
                    _workflowDisplayModeItems = value;

                    this.OnPropertyChanged("WorkflowDisplayModeItems");
                }
            }
        }

        public string SelectedWorkflowDisplayMode {
            get {
                return _selectedWorkflowDisplayMode;
            }
            set {
                if (_selectedWorkflowDisplayMode != value)
                {
                    _selectedWorkflowDisplayMode = value;

                    this.OnPropertyChanged("SelectedWorkflowDisplayMode");
                }
            }
        }

        public bool WfnEnabled
        {
            get
            {
                return _wfnEnabled;
            }
            set
            {
                if (_wfnEnabled != value)
                {
                    _wfnEnabled = value;

                    this.OnPropertyChanged("WfnEnabled");
                }
            }
        }

        public bool PsnEnabled
        {
            get
            {
                return _psnEnabled;
            }
            set
            {
                if (_psnEnabled != value)
                {
                    _psnEnabled = value;

                    this.OnPropertyChanged("PsnEnabled");
                }
            }
        }

        public ObservableCollection<Dictionary<string, string>> LanguageItems
        {
            get
            {
                return _languageItems;
            }
            set
            {
                if (_languageItems != value)
                {
                    _languageItems = value;

                    this.OnPropertyChanged("LanguageItems");
                }
            }
        }

        public Dictionary<string, string> SelectedLanguage {
            get {
                return _selectedLanguage;
            }
            set {
                if (_selectedLanguage != value)
                {
                    _selectedLanguage = value;

                    this.OnPropertyChanged("SelectedLanguage");
                }
            }
        }

        /// <summary>
        /// ApplyHandler decides the stored language from this index rather than from
        /// SelectedLanguage: "1" means English, and any other value means Chinese.
        /// </summary>
        public string SelectedLanguageIndex {
            get {
                return _selectedLanguageIndex;
            }
            set {
                if (_selectedLanguageIndex != value)
                {
                    _selectedLanguageIndex = value;

                    this.OnPropertyChanged("SelectedLanguageIndex");
                }
            }
        }
        #endregion


        /// <summary>
        /// All fields are filled by Init before InitCommands creates the commands, so no command
        /// exists while the settings are still unloaded.
        /// </summary>
        public GlobalOptionsViewModel(IGlobalOptionsService globalOptionsService)
        {
            _globalOptionsService = globalOptionsService;
            Init();
            InitCommands();
        }

        #region 初始化方法
        /// <summary>
        /// 初始化方法
        /// </summary>
        private void Init()
        {
            // If any service call throws, the exception goes to ExceptionHandler and the lists not
            // yet assigned stay null. InitUserSettings still runs afterwards.
            try
            {
                //从JSON文件加载数据
                this._optionItems = _globalOptionsService.InitOptionList(null);

                this._themeItems = _globalOptionsService.InitThemeDic(null);

                this._editorFontFamilyItems = _globalOptionsService.InitEditorFontFamilyList(null);

                this._editorFontSizeItems = _globalOptionsService.InitEditorFontSizeList(null);

                this._nonmemScriptSuffixItems = _globalOptionsService.InitNONMEMScriptSuffixList(null);

                this._workflowDisplayModeItems = _globalOptionsService.InitWorkflowDisplayModeList(null);

                // There are two fixed entries, each a one-pair dictionary mapping a culture name
                // to its translated label. Their order, Chinese then English, matches the indexes
                // 0 and 1 used by SelectedLanguageIndex.
                this._languageItems = new ObservableCollection<Dictionary<string, string>>();

                Dictionary<string, string> item = new Dictionary<string, string>();
                item.Add(EnvironmentManager.ChinaCultureName, _("中文简体"));
                this._languageItems.Add(item);


                Dictionary<string, string> item1 = new Dictionary<string, string>();
                item1.Add(EnvironmentManager.EnglishCultureName, _("英语"));
                this._languageItems.Add(item1);
            }
            catch (Exception exp)
            {
                ExceptionHandler.Handling(exp);
            }

            //初始化用户配置
            InitUserSettings();
        }

        /// <summary>
        /// 初始化默认设置
        /// </summary>
        private void InitUserSettings()
        {
            //从配置文件加载用户配置
            //外观
            this._selectedTheme = EnvironmentManager.DravolioEnvironment.CurrrentThemeDictionary;
            // Backing fields are written directly here, so no PropertyChanged is raised, which is
            // enough during construction. A Dark theme maps to index "1" and any other theme to
            // "0". In the same way, an English language maps to "1" and any other to "0".
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
            {
                this._selectedThemeIndex = "1";
            }
            else
            {
                this._selectedThemeIndex = "0";
            }

            //语言设置
            if (EnvironmentManager.DravolioEnvironment.CurrrentLanguage.Equals(EnvironmentManager.EnglishCultureName))
            {
                this._selectedLanguageIndex = "1";
            }
            else
            {
                this._selectedLanguageIndex = "0";
            }
            
            // This is read from the stored setting. ReloadUserSettings instead chooses between the
            // project directory and the default directory.
            this._defaultWorkingDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            this._autoOpenDataInCtlChecked = EnvironmentManager.DravolioEnvironment.AutoOpenDataInCtl;

            //编辑器
            this._selectedEditorFontFamily = EnvironmentManager.DravolioEnvironment.EditorFontFamily;
            this._selectedEditorFontSize = EnvironmentManager.DravolioEnvironment.EditorFontSize;
            this._selectedNonmemScriptSuffix = EnvironmentManager.DravolioEnvironment.WfnScriptSuffix;
            if(_selectedNonmemScriptSuffix == ".mod")
            {
                this._selectedNonmemScriptSuffixIndex = "1";
            }
            else
            {
                this._selectedNonmemScriptSuffixIndex = "0";
            }
            this._wfnEnabled = EnvironmentManager.DravolioEnvironment.WfnEnabled;
            this._psnEnabled = EnvironmentManager.DravolioEnvironment.PsnEnabled;

            this._selectedWorkflowDisplayMode = EnvironmentManager.DravolioEnvironment.WorkflowDisplayMode;
            // Equals is called on the stored mode itself, so WorkflowDisplayMode must not be null
            // when the dialog is built.
            if(EnvironmentManager.DravolioEnvironment.WorkflowDisplayMode.Equals("html"))
            {
                this._selectedWorkflowDisplayModeIndex = "0";
            }
            else
            {
                this._selectedWorkflowDisplayModeIndex = "1";
            }
        }

        /// <summary>
        /// 重载全局配置
        /// </summary>
        private void ReloadUserSettings()
        {
            //从配置文件加载用户配置
            //外观
            this.SelectedTheme = EnvironmentManager.DravolioEnvironment.CurrrentThemeDictionary;
            // Unlike InitUserSettings, this goes through the property setters, so every value that
            // differs from the edited one raises PropertyChanged and the open view shows the
            // stored settings again.
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
            {
                this.SelectedThemeIndex = "1";
            }
            else
            {
                this.SelectedThemeIndex = "0";
            }

            //语言
            if (EnvironmentManager.DravolioEnvironment.CurrrentLanguage == EnvironmentManager.EnglishCultureName)
            {
                this.SelectedLanguageIndex = "1";
            }
            else
            {
                this.SelectedLanguageIndex = "0";
            }
            
            // In project mode the project's working directory is shown, rather than the default
            // from EnvironmentManager.
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                this.DefaultWorkingDirectory = EnvironmentManager.ProjectWorkingDirectory;
            }
            else
            {
                this.DefaultWorkingDirectory = EnvironmentManager.GetDefaultWorkingDirecotry();
            }
            this.AutoOpenDataInCtlChecked = EnvironmentManager.DravolioEnvironment.AutoOpenDataInCtl;
            this.WfnEnabled = EnvironmentManager.DravolioEnvironment.WfnEnabled;
            this.SelectedEditorFontFamily = EnvironmentManager.DravolioEnvironment.EditorFontFamily;
            this.SelectedEditorFontSize = EnvironmentManager.DravolioEnvironment.EditorFontSize;
            this.SelectedNonmemScriptSuffix = EnvironmentManager.DravolioEnvironment.WfnScriptSuffix;
            this.SelectedWorkflowDisplayMode = EnvironmentManager.DravolioEnvironment.WorkflowDisplayMode;
            this.PsnEnabled = EnvironmentManager.DravolioEnvironment.PsnEnabled;
        }

        private void InitCommands()
        {
            CancelCommand = new RelayCommand<object>(x => CancelHandler(x), false);

            ApplyCommand = new RelayCommand(ApplyHandler, false);

            OKCommand = new RelayCommand<object>(x => OKHandler(x), false);

            KeyDownCommand = new RelayCommand<object>(x => KeyDownHandler(x), false);
        }
        #endregion

        #region 绑定操作
        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="args"></param>
        private void OKHandler(object args)
        {

            //激活 WFN 执行环境
            bool isFirstTimeWfnEnabled = EnvironmentManager.DravolioEnvironment.WfnEnabled;
            // A failed directory check shows an alert and returns, leaving the dialog open with
            // nothing saved. An exception thrown by the check is only reported, and the method
            // carries on.
            if (WfnEnabled ){
                //校验 WFN 目录
                string busyBarContent = string.Format(_("{0} 安装目录不正确"), "WFN");
                try
                {
                    if (!_globalOptionsService.ValidateWFNDirectory(Wizard.WfnInstallDirectory))
                    {
                        PopupAlertUI(busyBarContent, _("错误"));
                        return;
                    }
                }
                catch (Exception exp)
                {
                    ExceptionHandler.Handling(exp);
                }
            }

            // PsN follows the same rule as WFN; each check runs only when its flag is on.
            if (PsnEnabled)
            {
                //校验 PsN 目录
                try
                {
                    string busyBarContent = string.Format(_("{0} 安装目录不正确"), "PsN");
                    if (!_globalOptionsService.ValidatePsNDirectory(Wizard.PsnInstallDirectory))
                    {
                        PopupAlertUI(busyBarContent, _("错误"));
                        return;
                    }
                }
                catch (Exception exp)
                {
                    ExceptionHandler.Handling(exp);
                }
            }

            // The directory is stored before the commands below are built, because they read it
            // back from DravolioEnvironment.
            EnvironmentManager.DravolioEnvironment.WfnDirectory = Wizard.WfnInstallDirectory;
            // isFirstTimeWfnEnabled holds the stored flag from before this dialog's edits. Only a
            // false-to-true change sends the start commands, so pressing OK again with WFN already
            // on does not rerun wfn.bat.
            if (isFirstTimeWfnEnabled == false && WfnEnabled)
            {
                // 设置当前目录并运行 wfn.bat
                string tmpPath = EnvironmentManager.DravolioEnvironment.WfnDirectory.Replace(@"\", @"\\");
                // This builds a drive-switch command from as many leading characters of the WFN
                // path as come before the colon in the application's base directory, followed by
                // ":;". For example, a base directory C:\App\ with WFN path D:\\wfn gives "D:;".
                string indexOpera = tmpPath.Substring(0, System.AppDomain.CurrentDomain.BaseDirectory.IndexOf(':')) + @":;";
                // All three messages share the "SetCurrentDiretory" token and are sent in this
                // order: drive switch, cd into the directory, then wfn.bat.
                Messenger.Default.Send(new NotificationMessage<string>(this, indexOpera, "SetCurrentDiretory"));

                string cdDirectoryCommand = @"cd " + tmpPath;
                Messenger.Default.Send(new NotificationMessage<string>(this, cdDirectoryCommand, "SetCurrentDiretory"));
                string startWfn = @"wfn.bat";
                Messenger.Default.Send(new NotificationMessage<string>(this, startWfn, "SetCurrentDiretory"));
            }

            //激活PSN执行环境
            //set path=c:/program files/PsN1006/site/bin;%path%;
            EnvironmentManager.DravolioEnvironment.PsnDirectory = Wizard.PsnInstallDirectory;
            if (PsnEnabled)
            {
                string psnInstallDirectory = EnvironmentManager.DravolioEnvironment.PsnDirectory;

                DirectoryInfo psnInstallDirectoryInfo = new DirectoryInfo(psnInstallDirectory);
                // The install folder's parent holds site\bin. For example, an install folder
                // C:\PsN\bin has parent C:\PsN, which gives "C:\PsN\site\bin;". A root directory
                // has no parent, so Parent would be null.
                string parentPath = psnInstallDirectoryInfo.Parent.FullName;
                string psnBinPath = parentPath + @"\site\bin;";


                // Puts site\bin and the install folder ahead of the existing PATH, e.g. "path
                // C:\PsN\site\bin;C:\PsN\bin;%path%;".
                // Backslashes are doubled for the terminal's JavaScript string, as for the WFN commands.
                string path = @"path " + psnBinPath + psnInstallDirectory + ";%path%;";
                Messenger.Default.Send(new NotificationMessage<string>(this, path.Replace(@"\", @"\\"), "SetEnvironmentVariable"));
            }

            // ApplyHandler then repeats both directory checks before it writes the remaining
            // settings and persists them.
            EnvironmentManager.DravolioEnvironment.WfnEnabled = WfnEnabled;
            Editor.WfnEnabled = WfnEnabled;
            Editor.PsnEnabled = PsnEnabled;
            this.ApplyHandler();

            // Explorer and the PsN docs are refreshed after the settings are saved, and then the
            // RadWindow passed as the command parameter is closed.
            Explorer.DefaultWorkingDirectory = DefaultWorkingDirectory;

            EnvironmentManager.InitPsNDocs();

            ((args as RadWindow)).Close();
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="args"></param>
        private void CancelHandler(object args)
        {
            // The stored settings are reloaded first, so the Editor flags below receive the saved
            // WFN/PsN values rather than the unapplied ones.
            this.ReloadUserSettings();
            Editor.WfnEnabled = WfnEnabled;
            Editor.PsnEnabled = PsnEnabled;
            ((args as RadWindow)).Close();
        }

        /// <summary>
        /// 应用按钮
        /// </summary>
        private void ApplyHandler()
        {
            // Apply stops before saving anything when a directory check fails. An exception thrown
            // by the check is reported through ExceptionHandler, and saving continues.
            if (WfnEnabled)
            {
                //校验 WFN 目录
                try
                {
                    string busyBarContent = string.Format(_("{0} 安装目录不正确"), "WFN");
                    if (!_globalOptionsService.ValidateWFNDirectory(Wizard.WfnInstallDirectory))
                    {
                        PopupAlertUI(busyBarContent, _("错误"));
                        return;
                    }
                }
                catch (Exception exp)
                {
                    ExceptionHandler.Handling(exp);
                }
            }

            if (PsnEnabled)
            {
                //校验 PsN 目录
                try
                {
                    string busyBarContent = string.Format(_("{0} 安装目录不正确"), "PsN");
                    if (!_globalOptionsService.ValidatePsNDirectory(Wizard.PsnInstallDirectory))
                    {
                        PopupAlertUI(busyBarContent, _("错误"));
                        return;
                    }
                }
                catch (Exception exp)
                {
                    ExceptionHandler.Handling(exp);
                }
            }

            // This collects the names of the settings that only take effect after a restart, so
            // they appear in one combined message.
            string unAffectedItem = String.Empty;

            //外观
            foreach (KeyValuePair<string, string> pair in this.SelectedTheme)
            {
                // Each key of the chosen theme dictionary is compared with the current theme's
                // name. A differing key switches the stored theme to Dark, or to Light for any
                // other key, and stores a fresh one-entry dictionary for it.
                if (!pair.Key.Equals(EnvironmentManager.DravolioEnvironment.CurrrentTheme.ToString()))
                {
                    unAffectedItem += _("外观");

                    if (pair.Key.Equals("Dark"))
                    {
                        EnvironmentManager.DravolioEnvironment.CurrrentTheme = Theme.Dark;
                        EnvironmentManager.DravolioEnvironment.CurrrentThemeDictionary = new Dictionary<string, string>();
                        EnvironmentManager.DravolioEnvironment.CurrrentThemeDictionary.Add("Dark", "暗色主题");
                    }
                    else
                    {
                        EnvironmentManager.DravolioEnvironment.CurrrentTheme = Theme.Light;
                        EnvironmentManager.DravolioEnvironment.CurrrentThemeDictionary = new Dictionary<string, string>();
                        EnvironmentManager.DravolioEnvironment.CurrrentThemeDictionary.Add("Light", "浅色主题");
                    }
                }
            }


            // 语言: index "1" is English, any other the Chinese entry (the order of LanguageItems).
            string selectedLanguage = SelectedLanguageIndex == "1" ? EnvironmentManager.EnglishCultureName : EnvironmentManager.ChinaCultureName;
            // A changed language is added to the restart list. When the theme also changed, a
            // comma separates the two labels; with only the language changed, no comma is added.
            if (!selectedLanguage.Equals(EnvironmentManager.DravolioEnvironment.CurrrentLanguage))
            {
                unAffectedItem += string.IsNullOrEmpty(unAffectedItem) ? _("语言") : ", " + _("语言");
                EnvironmentManager.DravolioEnvironment.CurrrentLanguage = selectedLanguage;
            }

            if (!string.IsNullOrEmpty(unAffectedItem))
            {
                PopupAlertUI(string.Format(_("{0}已切换，重启后生效。"), unAffectedItem), "信息");
            }


            // Every remaining value is copied into DravolioEnvironment whether or not it changed.
            EnvironmentManager.DravolioEnvironment.WfnEnabled = WfnEnabled;
            EnvironmentManager.DravolioEnvironment.PsnEnabled = PsnEnabled;
          
            EnvironmentManager.DravolioEnvironment.WfnDirectory = Wizard.WfnInstallDirectory;
            EnvironmentManager.DravolioEnvironment.PsnDirectory = Wizard.PsnInstallDirectory;

            EnvironmentManager.DravolioEnvironment.AutoOpenDataInCtl = AutoOpenDataInCtlChecked;

            EnvironmentManager.DravolioEnvironment.EditorFontFamily = SelectedEditorFontFamily;
            EnvironmentManager.DravolioEnvironment.EditorFontSize = SelectedEditorFontSize;
            EnvironmentManager.DravolioEnvironment.WfnScriptSuffix = SelectedNonmemScriptSuffix;

            EnvironmentManager.DravolioEnvironment.WorkflowDisplayMode = SelectedWorkflowDisplayMode;

            //切换项目环境默认工作目录
            EnvironmentManager.UpdateDefaultWorkingDirecotry(DefaultWorkingDirectory);
            // EnvironmentManager.UpdateDefaultWorkingDirecotry receives the new directory before
            // DravolioEnvironment stores it.
            EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = DefaultWorkingDirectory;

            //更新配置信息
            try
            {
                // This persists the updated environment. A failure here is reported through
                // ExceptionHandler and leaves the in-memory changes above in place.
                UserEnvironmentSingleton.GetInstance().UpdateGlobalApply();
            }
            catch(Exception exp)
            {
                ExceptionHandler.Handling(exp);
            }

        }


        private void KeyDownHandler(object args)
        {
            // Only the Return key acts. The window is found by walking up from the event source
            // with Telerik's ParentOfType and is passed to OKHandler as if OK had been pressed.
            // args must be a KeyEventArgs whose Source is a DependencyObject.
            KeyEventArgs keyEvent = args as KeyEventArgs;
            if (keyEvent.Key.Equals(Key.Return))
            {
                object tmpObj = (keyEvent.Source as System.Windows.DependencyObject).ParentOfType<RadWindow>();
                this.OKHandler(tmpObj);
            }
        }
        #endregion
    }
}
