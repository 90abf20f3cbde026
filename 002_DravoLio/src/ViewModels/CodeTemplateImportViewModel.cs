/*
 * Drives a dialog that turns a code template into a model file. The constructor reads the option
 * groups of every module from CodeTemplateList.xml, and the key/value categories and parameters of
 * every template XML under the template directory. Init rebuilds the base data choices, clears the
 * template selection and proposes a free runN.mod save path. Changing the module or an option
 * recomputes which option lists are visible and which option keys apply, and those keys filter the
 * template list shown. On OK the choices are checked, a placeholder dictionary is built from the
 * chosen data's .masdata metadata in project mode, and the template's .txt text is expanded in
 * three passes, written to the save path and opened.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using CommonServiceLocator;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using NGettext.Wpf;
using DravoLio.Managers;

namespace DravoLio.ViewModels
{
    public class CodeTemplateImportViewModel : ViewModelBase
    {
        private ICodeTemplateImportService _codeTemplateImportService;
        /// <summary>
        /// Maps each module key from CodeTemplateList.xml to its option groups; _moduleList holds
        /// the same keys, so SelectedModuleIndex indexes the list and then looks up the dictionary.
        /// </summary>
        private Dictionary<string, ObservableCollection<ModuleOptionsGroup>> _moduleOptionGroupsDic;
        private ObservableCollection<string> _moduleList;
        /// <summary>
        /// Every template found on disk, loaded once in the constructor;
        /// _codeTemplateFileCollection is the filtered subset shown to the view, cleared and
        /// refilled in place.
        /// </summary>
        private ObservableCollection<CodeTemplateFile> _codeTemplateFileResources;
        private ObservableCollection<CodeTemplateFile> _codeTemplateFileCollection;
        /// <summary>
        /// Base data choices: a leading '无' entry, every external data item in the project tree,
        /// and a trailing '导入新数据' entry, which BaseDataFile treats as a command rather than a file.
        /// </summary>
        private ObservableCollection<string> _baseDataFileCollection;

        private int _selectedModuleIndex;
        /// <summary>
        /// -1 means no template is chosen; FilterCodeTemplateCollection resets to it and
        /// ValidateOptions refuses it.
        /// </summary>
        private int _selectedCodeTemplateIndex = -1;
        private string _filterStr;
        private int _selectedBaseDataFileIndex = -1;
        private string _baseDataFile;
        private string _saveAsCodeFile;
        private bool _baseDataPopupIsOpen;

        /// <summary>
        /// For each enabled option list with a non-empty selected option key, maps the list key to
        /// that option key; a template is listed only if its categories carry every pair.
        /// </summary>
        private Dictionary<string, string> _optionKeys = new Dictionary<string, string>();

        public CodeTemplateImportViewModel(ICodeTemplateImportService codeTemplateImportService)
        {
            _codeTemplateImportService = codeTemplateImportService;
            _codeTemplateFileCollection = new ObservableCollection<CodeTemplateFile>();
            SelectCodeSavePathCommand = new RelayCommand(SelectCodeSavePathHandler);
            CancelCommand = new RelayCommand<object>(CancelHandler);
            OKCommand = new RelayCommand<object>(OKHandler);
            // If CodeTemplateList.xml fails to parse, _moduleList stays null, and Init and
            // SelectedModuleOptionGroup then skip everything that needs a module.
            InitModuleOptionGroups();
            InitCodeTemplateResources();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(string baseDataFile = "")
        {
            // Rebuilding here makes the choices reflect data items added to the project since the
            // last time the list was built.
            InitBaseDataFileCollection();
            SelectedCodeTemplateIndex = -1;
            if (!String.IsNullOrEmpty(baseDataFile))
            {
                // Set through the property, so a caller passing the import entry's text would open
                // the import dialog.
                BaseDataFile = baseDataFile;
            }
            else
            {
                // An empty argument selects the leading entry, which ValidateOptions and OKHandler
                // read as no base data.
                BaseDataFile = Translation._(("无"));
            }
            // Proposes the first runN.mod path that does not exist yet.
            SetDefaultFilePath();
            // The template list of the selected module is filled when the window opens.
            if (_moduleList != null)
            {
                // Rebuilds the option keys, which also refilters the templates for the current
                // module.
                ChangeOptionsKeys();
            }
        }

        //********************************Property********************************

        public RelayCommand SelectCodeSavePathCommand { get; set; }

        public RelayCommand<object> CancelCommand { get; set; }

        public RelayCommand<object> OKCommand { get; set; }

        public ObservableCollection<string> ModuleList { get { return _moduleList; } }

        public int SelectedModuleIndex
        {
            get { return _selectedModuleIndex; }
            set
            {
                if (_selectedModuleIndex != value)
                {
                    _selectedModuleIndex = value;
                    // SelectedModuleOptionGroup is announced so the view rereads it, and the read
                    // recomputes visibility for the new module; ChangeOptionsKeys then refilters
                    // the templates.
                    OnPropertyChanged("SelectedModuleIndex");
                    OnPropertyChanged("SelectedModuleOptionGroup");
                    ChangeOptionsKeys();
                }
            }
        }

        public int SelectedCodeTemplateIndex
        {
            get { return _selectedCodeTemplateIndex; }
            set
            {
                if (_selectedCodeTemplateIndex != value)
                {
                    _selectedCodeTemplateIndex = value;
                    OnPropertyChanged("SelectedCodeTemplateIndex");
                }
            }
        }

        public string BaseDataFile
        {
            get { return _baseDataFile; }
            set
            {
                if (_baseDataFile != value)
                {
                    // The trailing import entry is never stored: choosing it opens the data import
                    // dialog, and afterwards the choices are rebuilt from the project tree.
                    if (value == Translation._("导入新数据"))
                    {
                        // The count before the import tells whether the import added a data item.
                        var preCount = _baseDataFileCollection.Count;

                        var dataImportNMView = new Views.DataImport_NmData();
                        var importDataDialogWindow = new DialogWindow();
                        importDataDialogWindow.WindowHeader = Translation._("导入数据");
                        importDataDialogWindow.WindowContent = dataImportNMView;
                        importDataDialogWindow.CanResize = System.Windows.ResizeMode.NoResize;
                        OpenWindow(importDataDialogWindow);
                        InitBaseDataFileCollection();

                        // When the list grew, the entry just before the trailing import entry is
                        // chosen: [无, a, 导入] becoming [无, a, b, 导入] selects index 2, b. When it
                        // did not grow, the old value stays.
                        if (_baseDataFileCollection.Count != preCount)
                        {
                            _baseDataFile = _baseDataFileCollection[_baseDataFileCollection.Count - 2];
                        }
                    }
                    else
                    {
                        _baseDataFile = value;
                    }

                    // Raised even when _baseDataFile kept its old value, so a bound selector moves
                    // back off the import entry.
                    OnPropertyChanged("BaseDataFile");
                }
            }
        }

        public bool BaseDataPopupIsOpen
        {
            get { return _baseDataPopupIsOpen; }
            set
            {
                if (_baseDataPopupIsOpen != value)
                {
                    _baseDataPopupIsOpen = value;

                    OnPropertyChanged("BaseDataPopupIsOpen");
                }
            }
        }

        public ObservableCollection<ModuleOptionsGroup> SelectedModuleOptionGroup
        {
            get
            {
                if (_moduleList == null)
                {
                    return null;
                }
                else
                {
                    // Each read recomputes Enable and Width of every option list in the module, so
                    // visibility follows the current selections whenever the view rereads this.
                    ValidateOptionGroupVisible();
                    return _moduleOptionGroupsDic[_moduleList[_selectedModuleIndex]];
                }
            }
        }

        public ObservableCollection<CodeTemplateFile> CodeTemplateFileCollection
        {
            get { return _codeTemplateFileCollection; }
            set
            {
                if (_codeTemplateFileCollection != value)
                {
                    _codeTemplateFileCollection = value;
                    OnPropertyChanged("CodeTemplateFileCollection");
                }
            }
        }

        public ObservableCollection<string> BaseDataFileCollection
        {
            get { return _baseDataFileCollection; }
            set
            {
                if (_baseDataFileCollection != value)
                {
                    _baseDataFileCollection = value;
                    OnPropertyChanged("BaseDataFileCollection");
                }
            }
        }

        public string FilterStr
        {
            get { return _filterStr; }
            set
            {
                if (_filterStr != value)
                {
                    _filterStr = value;
                    // The filter runs on every change; the text must occur, case-sensitively,
                    // inside the template file name.
                    FilterCodeTemplateCollection();
                    OnPropertyChanged("FilterStr");
                }
            }
        }

        public string SaveAsCodeFile
        {
            get { return _saveAsCodeFile; }
            set
            {
                if (_saveAsCodeFile != value)
                {
                    _saveAsCodeFile = value;
                    OnPropertyChanged("SaveAsCodeFile");
                }
            }
        }

        //********************************Method********************************

        private void InitModuleOptionGroups()
        {
            _moduleOptionGroupsDic = new Dictionary<string, ObservableCollection<ModuleOptionsGroup>>();
            // Root children are modules keyed by 'key'. Each holds 'option-resouces' groups of
            // 'option-list' elements (key, title), and each list holds 'option' elements (key,
            // name) with optional disable_options and enable_options children that name
            // option-list keys.
            XDocument doc = LinqToXmlHelper.Load(System.AppDomain.CurrentDomain.BaseDirectory + @"Views\Resources\CodeTemplateList.xml");
            try
            {
                foreach (var optionGroup in doc.Root.Elements())
                {
                    //module key
                    var moduleKey = optionGroup.Attribute("key").Value;
                    ObservableCollection<ModuleOptionsGroup> optionGroups = new ObservableCollection<ModuleOptionsGroup>();
                    // A repeated module key makes Add throw, which ends in the catch below.
                    _moduleOptionGroupsDic.Add(moduleKey, optionGroups);

                    foreach (var optionResources in optionGroup.Elements("option-resouces"))
                    {
                        ModuleOptionsGroup moduleOptionsGroup = new ModuleOptionsGroup();
                        optionGroups.Add(moduleOptionsGroup);

                        foreach (var optionlist in optionResources.Elements("option-list"))
                        {
                            //attribute
                            var optionKey = optionlist.Attribute("key").Value;
                            var title = optionlist.Attribute("title").Value;
                            // Each option list is handed a delegate bound to ChangeOptionsKeys.
                            ModuleOptions moduleOptions = new ModuleOptions(optionKey, title, moduleOptionsGroup, new ChangeOptionkeys(this.ChangeOptionsKeys));
                            moduleOptionsGroup.ModuleOptionsCollection.Add(moduleOptions);

                            foreach (var option in optionlist.Elements("option"))
                            {
                                var key = option.Attribute("key").Value;
                                var name = option.Attribute("name").Value;
                                ModuleOption p = new ModuleOption(key, name);
                                moduleOptions.OptionsCollection.Add(p);

                                // disable options
                                var disableOptions = option.Element("disable_options");
                                if (disableOptions != null)
                                {
                                    foreach (var disableOption in disableOptions.Elements())
                                    {
                                        p.DisableModuleOptionsList.Add(disableOption.Attribute("key").Value);
                                    }
                                }

                                // enable options
                                var enableOptions = option.Element("enable_options");
                                if (enableOptions != null)
                                {
                                    foreach (var enableOption in enableOptions.Elements())
                                    {
                                        p.EnableModuleOptionsList.Add(enableOption.Attribute("key").Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse error, such as a missing attribute, shows a dialog and returns before
                // _moduleList is created, so it stays null while the dictionary keeps what was
                // added so far.
                ThrowExceptionDialog(ex.Message);
                return;
            }

            // The list copies the dictionary keys, so a module index maps back to its dictionary
            // entry.
            _moduleList = new ObservableCollection<string>();
            //init module list
            foreach (var key in _moduleOptionGroupsDic.Keys)
            {
                _moduleList.Add(key);
            }

            //validate option group visible
            ValidateOptionGroupVisible();
        }

        /// <summary>
        /// Works per option group of the selected module: the selected option of each enabled list
        /// marks other list keys in the same group as shown or hidden, later marks overriding
        /// earlier ones, and then Enable and Width are applied.
        /// </summary>
        public void ValidateOptionGroupVisible()
        {
            foreach (var optionGroup in _moduleOptionGroupsDic[_moduleList[_selectedModuleIndex]])
            {
                Dictionary<string, bool> visibleDic = new Dictionary<string, bool>();
                int visibleNum = 0;

                foreach (ModuleOptions optionlist in optionGroup.ModuleOptionsCollection)
                {
                    if (optionlist.Enable)
                    {
                        // A list that an earlier list hid in this pass contributes no rules; a
                        // list that is unmarked or marked shown has its selected option's rules
                        // applied.
                        if (!visibleDic.ContainsKey(optionlist.Key) || (visibleDic.ContainsKey(optionlist.Key) && visibleDic[optionlist.Key]))
                        {
                            var option = optionlist.OptionsCollection[optionlist.SelectedOptionIndex];

                            // Disable marks are written before enable marks, so an option that
                            // names the same key in both lists leaves that key shown.
                            foreach (var disableKey in option.DisableModuleOptionsList)
                            {
                                if (visibleDic.Keys.Contains(disableKey))
                                {
                                    visibleDic[disableKey] = false;
                                }
                                else
                                {
                                    visibleDic.Add(disableKey, false);
                                }
                            }

                            foreach (var enableKey in option.EnableModuleOptionsList)
                            {
                                if (visibleDic.Keys.Contains(enableKey))
                                {
                                    visibleDic[enableKey] = true;
                                }
                                else
                                {
                                    visibleDic.Add(enableKey, true);
                                }
                            }
                        }
                    }
                }

                foreach (var option in optionGroup.ModuleOptionsCollection)
                {
                    // Lists that no rule mentions keep their previous Enable.
                    if (visibleDic.Keys.Contains(option.Key))
                    {
                        option.Enable = visibleDic[option.Key];
                    }

                    if (option.Enable == true)
                    {
                        visibleNum++;
                    }
                }

                foreach (var option in optionGroup.ModuleOptionsCollection)
                {
                    // The visible lists share 860 units less 7 per visible list, with integer
                    // division: 3 visible lists give (860 - 21) / 3 = 279. Hidden lists get the
                    // same width.
                    option.Width = (860 - (visibleNum * 7)) / visibleNum;
                }
            }
        }

        /// <summary>
        /// Rebuilds _optionKeys from the selected option of each enabled list in the selected
        /// module, then refilters the templates.
        /// </summary>
        private void ChangeOptionsKeys()
        {
            _optionKeys.Clear();

            foreach (var optionGroup in _moduleOptionGroupsDic[_moduleList[_selectedModuleIndex]])
            {
                foreach (ModuleOptions optionlist in optionGroup.ModuleOptionsCollection)
                {
                    if (optionlist.Enable == true)
                    {
                        var key = optionlist.OptionsCollection[optionlist.SelectedOptionIndex].Key;
                        // An option with an empty key adds no condition, so it matches any
                        // template.
                        if (!String.IsNullOrEmpty(key))
                        {
                            // List keys must differ across the module's enabled lists, because Add
                            // throws on a repeat.
                            _optionKeys.Add(optionlist.Key, key);
                        }
                    }
                }
            }

            FilterCodeTemplateCollection();
        }

        /// <summary>
        /// 初始化所有的代码模板
        /// </summary>
        private void InitCodeTemplateResources()
        {
            // Scans each direct subdirectory of the template directory. Each XML file there
            // becomes a template whose 'categroy' children fill KeyOptions and whose 'parameters'
            // children fill Params.
            _codeTemplateFileResources = new ObservableCollection<CodeTemplateFile>();

            var codeTemplateDir = new DirectoryInfo(Common.CodeTemplateDirectory);
            foreach (var dir in codeTemplateDir.GetDirectories())
            {
                //init all code template file

                //加载xml
                foreach (FileInfo file in dir.GetFiles("*.xml"))
                {
                    CodeTemplateFile codeTemplate = new CodeTemplateFile(file);
                    _codeTemplateFileResources.Add(codeTemplate);

                    //key,value
                    XDocument doc = XDocument.Load(file.FullName);
                    // Each file must contain codeTemplate with both categroy and parameters, since
                    // a missing element throws here and this method catches nothing.
                    foreach (var category in doc.Element("codeTemplate").Element("categroy").Elements())
                    {
                        var key = category.Attribute("key").Value;
                        var value = category.Attribute("value").Value;
                        // A repeated category key in one file makes Add throw.
                        codeTemplate.KeyOptions.Add(key, value);
                    }

                    //params
                    foreach (var param in doc.Element("codeTemplate").Element("parameters").Elements())
                    {
                        var key = param.Attribute("key").Value;
                        codeTemplate.Params.Add(key);
                    }
                }
            }
        }

        /// <summary>
        /// 过滤代码模版
        /// </summary>
        private void FilterCodeTemplateCollection()
        {
            // The bound collection is refilled in place. The selection field is reset directly,
            // and both properties are announced once at the end, after the refill.
            _codeTemplateFileCollection.Clear();
            _selectedCodeTemplateIndex = -1;
            var selectedModule = _moduleList[_selectedModuleIndex];
            foreach (var codeTemplate in _codeTemplateFileResources)
            {
                bool isMatch = true;

                if (codeTemplate.Module == selectedModule)
                {
                    // An empty filter lets every template of the module through.
                    if (String.IsNullOrEmpty(_filterStr) || codeTemplate.FileName.Contains(_filterStr))
                    {
                        // Every pair in _optionKeys must be found in the template's KeyOptions
                        // with an equal value, and extra template keys are ignored: with {A: x}, a
                        // template with {A: x, B: y} matches, while one with {A: z} or without A
                        // does not.
                        if (_optionKeys.Count != 0)
                        {
                            foreach (var optionKey in _optionKeys)
                            {
                                //key是否存在
                                if (!codeTemplate.KeyOptions.Keys.Contains(optionKey.Key))
                                {
                                    isMatch = false;
                                    break;
                                }

                                //value是否匹配
                                if (codeTemplate.KeyOptions[optionKey.Key].ToString() != optionKey.Value.ToString())
                                {
                                    isMatch = false;
                                    break;
                                }
                            }
                        }

                        if (isMatch)
                        {
                            _codeTemplateFileCollection.Add(codeTemplate);
                        }
                    }
                }
            }
            OnPropertyChanged("CodeTemplateFileCollection");
            OnPropertyChanged("SelectedCodeTemplateIndex");
        }

       /// <summary>
        /// 递归添加_baseDataFileCollection
        /// </summary>
        /// <param name="item"></param>
        private void AddBaseDataFile(ProjectPojo item)
        {
            // Depth-first walk: the name of each ExtDataPojo at any depth is added, and the walk
            // also descends into every child, data items included.
            foreach (var child in item.Child)
            {
                if (child is ExtDataPojo)
                {
                    _baseDataFileCollection.Add(child.Name);
                }

                AddBaseDataFile(child);
            }
        }

        /// <summary>
        ///初始化基础数据选项列表
        /// </summary>
        private void InitBaseDataFileCollection()
        {
            // A new collection is built on each call, so the change is announced by hand at the
            // end. The fixed first and last entries are the values that BaseDataFile and
            // ValidateOptions compare against.
            _baseDataFileCollection = new ObservableCollection<string>();
            _baseDataFileCollection.Add(Translation._("无"));

            foreach (var projectItem in ProjectExplorer.ProjectItems)
            {
                AddBaseDataFile(projectItem);
            }

            _baseDataFileCollection.Add(Translation._("导入新数据"));
            OnPropertyChanged("BaseDataFileCollection");
        }

        /// <summary>
        /// 设置默认保存路径
        /// </summary>
        private void SetDefaultFilePath()
        {
            string projectDir;
            // In project mode the directory of the project file is used; otherwise the directory
            // part of the default working directory is used.
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                projectDir = EnvironmentManager.ZipFilePath;
            }
            else
            {
                projectDir = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            }
            // Numbering starts at 1 and steps up until no file exists: with run1.mod and run2.mod
            // present the proposal is run3.mod.
            int i = 0;
            do
            {
                i += 1;
                _saveAsCodeFile = System.IO.Path.GetDirectoryName(projectDir) + @"\run" + i + ".mod";
            } while (File.Exists(_saveAsCodeFile));

            OnPropertyChanged("SaveAsCodeFile");
        }

        /// <summary>
        /// select save path
        /// </summary>
        private void SelectCodeSavePathHandler()
        {
            SaveFileDialog saveFileDialog = DialogHelper.GetInstance().SaveFileDialog(@"All Files (*.*)|*.*");
            var result = saveFileDialog.ShowDialog();
            // Only a confirmed dialog replaces the path; cancelling keeps the proposed one.
            if (result == true)
            {
                SaveAsCodeFile = saveFileDialog.FileName;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        private void CancelHandler(object sender)
        {
            // The command parameter is expected to be the dialog window, and closing it is
            // marshalled to the UI dispatcher.
            RadWindow window = sender as RadWindow;

            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                window.Close();
            });
        }

        /// <summary>
        /// 生成模型代码
        /// </summary>
        /// <param name="sender"></param>
        private void OKHandler(object sender)
        {
            if (!ValidateOptions())
            {
                return;
            }
            // Outside project mode the dictionary stays empty, so CreateModelCode drops every
            // {{#...}} section, keeps every {{^...}} section and blanks every {{...}} placeholder.
            var dic = new Dictionary<string, string>();

            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                var infoDic = new Dictionary<string, string>();
                var columnsDic = new Dictionary<string, string>();

                if (_baseDataFile != Translation._("无"))
                {
                    ReadBaseData(ref infoDic, ref columnsDic);
                }
                else
                {
                    // Without base data these keys exist with empty values, so InitReplaceDic
                    // finds filetype and ignore, and the empty ignore adds no IGNORE-INDICATOR.
                    infoDic.Add("filetype", "");
                    infoDic.Add("ignore", "");
                    infoDic.Add("column-row", "");
                }

                dic = InitReplaceDic(infoDic, columnsDic);
            }

            // The template text lies in the selected module's folder under the template directory
            // and is named like the chosen file with a .txt extension; the index refers to the
            // filtered list.
            string code = CreateModelCode(Common.CodeTemplateDirectory + @"\" + _moduleList[_selectedModuleIndex] + @"\" + _codeTemplateFileCollection[_selectedCodeTemplateIndex].FileName + ".txt", dic);

            // Creates or overwrites the file at the save path.
            StreamWriter streamWriter = new StreamWriter(_saveAsCodeFile);
            streamWriter.Write(code);
            streamWriter.Close();

            RadWindow window = sender as RadWindow;

            // Opening the written file and closing the dialog both run on the UI dispatcher.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                Explorer.OpenSelectedFileHandler(_saveAsCodeFile);
                window.Close();
            });
        }

        /// <summary>
        /// 验证选项
        /// </summary>
        /// <returns></returns>
        private bool ValidateOptions()
        {
            //validate input
            if (_selectedCodeTemplateIndex == -1) 
            {
                // The checks run in order and stop at the first failure: a template, a base data
                // entry, the data files, then a save path.
                PopupAlertUI(Translation._("请指定代码模板"), "信息");
                return false;
            }

            if (String.IsNullOrEmpty(_baseDataFile))
            {
                PopupAlertUI(Translation._("请指定数据"), "信息");
                return false;
            }

            if (_baseDataFile != Translation._("无"))
            {
                // The data file and a .masdata file with the same base name must both be in the
                // project file's directory: d1.csv needs d1.csv and d1.masdata there.
                if (!File.Exists((System.IO.Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"\" + _baseDataFile)) ||
                    !File.Exists((System.IO.Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"\" + System.IO.Path.GetFileNameWithoutExtension(_baseDataFile) + ".masdata")))
                {
                    DialogParameters parms = new DialogParameters
                    {
                        Header = Translation._("信息"),
                        Content = String.Format(Translation._("项目目录中不存在文件: {0} 或 {1}"), _baseDataFile, (System.IO.Path.GetFileNameWithoutExtension(_baseDataFile) + ".masdata")),
                        Owner = Application.Current.MainWindow
                    };

                    OpenAlertDialog(parms);
                    return false;
                }
            }
            
            

            if (String.IsNullOrEmpty(_saveAsCodeFile))
            {
                PopupAlertUI(Translation._("请指定保存路径"), "信息");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 读取base data
        /// </summary>
        /// <param name="infoDic"></param>
        /// <param name="columnsDic"></param>
        private void ReadBaseData(ref Dictionary<string, string> infoDic, ref Dictionary<string, string> columnsDic)
        {
            // Null arguments are replaced with empty dictionaries, and passing by ref hands the
            // new instances back to the caller.
            if (infoDic == null)
            {
                infoDic = new Dictionary<string, string>();
            }

            if (columnsDic == null)
            {
                columnsDic = new Dictionary<string, string>();
            }

            // The path is built the same way as in ValidateOptions; a missing file, root or
            // element leaves the dictionaries as they came in.
            var dataMetaPath = System.IO.Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"\" + System.IO.Path.GetFileNameWithoutExtension(_baseDataFile) + ".masdata";
            if (File.Exists(dataMetaPath))
            {
                XElement dravolioDataElement = XDocument.Load(dataMetaPath).Element("ext-dataframe-meta");
                if (dravolioDataElement != null)
                {
                    XElement infoElement = dravolioDataElement.Element("info");
                    if (infoElement != null)
                    {
                        foreach (var info in infoElement.Elements())
                        {
                            // A repeated info key or column name makes Add throw.
                            infoDic.Add(info.Attribute("key").Value, info.Attribute("value").Value);
                        }
                    }

                    XElement columnsElement = dravolioDataElement.Element("columns");
                    if (columnsElement != null)
                    {
                        foreach (var column in columnsElement.Elements())
                        {
                            columnsDic.Add(column.Attribute("name").Value, column.Attribute("mapping").Value);
                        }
                    }

                 }
            }
        }

        /// <summary>
        /// 初始化替换字典
        /// </summary>
        /// <param name="infoDic"></param>
        /// <param name="columnsDic"></param>
        /// <returns></returns>
        private Dictionary<string, string> InitReplaceDic(Dictionary<string, string> infoDic, Dictionary<string, string> columnsDic)
        {
            // Builds the placeholder dictionary that CreateModelCode expands; its keys decide
            // which template sections survive.
            var replaceDic = new Dictionary<string, string>();

            string str = "";
            // Every column is listed in dictionary order with a trailing space. A column mapped to
            // ID is written as ID, a mapping that is neither a role keyword nor the column's own
            // name adds =mapping, and ignore adds =DROP: SUBJ:ID, TIME:TIME, CONC:DV,
            // WT:continous_covariate, X:ignore gives "ID TIME CONC=DV WT X=DROP ".
            foreach (var item in columnsDic)
            {
                if (item.Value != "ID")
                {
                    str += item.Key;
                }
                else
                {
                    str += "ID";
                }

                if (item.Value != "None" && item.Value != "ID" && item.Value != "regressor" && item.Value != "categorical_covariate" && item.Value != "continous_covariate" && item.Value != "ignore" && item.Key != item.Value)
                {
                    str += "=" + item.Value;
                }
                else if (item.Value == "ignore")
                {
                    str += "=DROP";
                }

                str += " ";
            }
            replaceDic.Add("COLUMN-NAMES", str);

            if (_baseDataFile != Translation._("无"))
            {
                // Base name plus the metadata filetype, in quotes: d1.csv with filetype csv gives
                // "d1.csv".
                var dataName = System.IO.Path.GetFileNameWithoutExtension(_baseDataFile) + "." + infoDic["filetype"];
                replaceDic.Add("DATA-PATH", "\"" + dataName + "\"");
            }
            else
            {
                // The key still exists, so {{#DATA-PATH}} sections are kept even though the value
                // is empty.
                replaceDic.Add("DATA-PATH", "");
            }

            if (!String.IsNullOrEmpty(infoDic["ignore"]))
            {
                // Added only when non-empty, so {{#IGNORE-INDICATOR}} sections are dropped
                // otherwise.
                replaceDic.Add("IGNORE-INDICATOR", infoDic["ignore"]);
            }

            var runName = System.IO.Path.GetFileName(_saveAsCodeFile);
            // Groups always contains group 0, so the value taken is the first run of digits in the
            // file name, or empty when there is none: run12.mod gives 12, model2_run5.mod gives 2.
            Regex regex = new Regex(@"\d{1,}");
            var match = regex.Match(runName);
            if (match.Groups.Count == 0)
            {
                replaceDic.Add("RUN-NUMBER", "");
            }
            else
            {
                replaceDic.Add("RUN-NUMBER", match.Groups[match.Groups.Count - 1].Value);
            }

            //分类型协变量categorical-covariate、连续型协变量continous-covariate
            string categoricalCovariates = "";
            string continousCovariates = "";
            // Covariate columns are joined with single spaces into one entry each. Every other
            // role except None becomes a placeholder named by the upper-cased role, mapped to the
            // column name, e.g. AMT -> C. With two columns of the same role, the first is kept.
            foreach (var item in columnsDic)
            {
                if (item.Value == "categorical_covariate")
                {
                    if (!String.IsNullOrEmpty(categoricalCovariates))
                    {
                        categoricalCovariates += " ";
                    }
                    categoricalCovariates += item.Key;
                }
                else if (item.Value == "continous_covariate")
                {
                    if (!String.IsNullOrEmpty(continousCovariates))
                    {
                        continousCovariates += " ";
                    }
                    continousCovariates += item.Key;
                }
                else if (item.Value != "None" && !replaceDic.ContainsKey(item.Value.ToUpper()))
                {
                    replaceDic.Add(item.Value.ToUpper(), item.Key);
                }
            }
            // The covariate keys exist only when such columns exist, so template sections can test
            // for their presence.
            if (!String.IsNullOrEmpty(categoricalCovariates))
            {
                replaceDic.Add("CATEGORICAL-COVARIATES", categoricalCovariates);
            }
            if (!String.IsNullOrEmpty(continousCovariates))
            {
                replaceDic.Add("CONTINOUS-COVARIATES", continousCovariates);
            }

            return replaceDic;
        }

        /// <summary>
        /// 生成代码
        /// </summary>
        /// <param name="codeTemplatePath"></param>
        /// <param name="replaceDic"></param>
        /// <returns></returns>
        private string CreateModelCode(string codeTemplatePath, Dictionary<string, string> replaceDic)
        {
            // Expands the template in three passes; sections are decided only by whether a key is
            // present in replaceDic, and only the last pass uses the values.
            string codeContent = File.ReadAllText(codeTemplatePath);

            //模版替换-1
            Regex regex = new Regex(@"(?<=\{\{#)[\w-]*(?=\}\})");
            // Names are collected once from the text before this pass changes it, and matchList
            // skips names already handled.
            MatchCollection matchCollection = regex.Matches(codeContent);

            List<string> matchList = new List<string>();
            for (int i = 0; i < matchCollection.Count; i++)
            {
                string matchFront = matchCollection[i].Value;
                if (!matchList.Contains(matchFront))
                {
                    matchList.Add(matchFront);
                    // One newline after the opening tag and one before the closing tag are removed
                    // with the tags, and the lazy body pairs each opening tag with the nearest
                    // closing tag of the same name.
                    Regex regex2 = new Regex(@"(\{\{#" + matchFront + @"\}\}\n?)([\s\n\S]*?)(\n?\{\{/" + matchFront + @"\}\})");

                    if (replaceDic.Keys.Contains(matchFront))
                    {
                        codeContent = regex2.Replace(codeContent, "$2");
                    }
                    else
                    {
                        codeContent = regex2.Replace(codeContent, "");
                    }

                }
            }


            //模版替换-2
            Regex regex3 = new Regex(@"(?<=\{\{\^)[\w-]*(?=\}\})");
            MatchCollection matchCollection3 = regex3.Matches(codeContent);

            List<string> matchList3 = new List<string>();
            for (int i = 0; i < matchCollection3.Count; i++)
            {
                string matchFront = matchCollection3[i].Value;
                if (!matchList3.Contains(matchFront))
                {
                    matchList3.Add(matchFront);
                    Regex regex4 = new Regex(@"(\{\{\^" + matchFront + @"\}\}\n?)([\s\n\S]*?)(\n?\{\{/" + matchFront + @"\}\})");

                    if (!replaceDic.Keys.Contains(matchFront))
                    {
                        codeContent = regex4.Replace(codeContent, "$2");
                    }
                    else
                    {
                        //反向
                        codeContent = regex4.Replace(codeContent, "");
                    }
                }
            }


            //模版替换-3
            Regex regex5 = new Regex(@"(?<=\{\{)[\w-]*(?=\}\})");
            MatchCollection matchCollection2 = regex5.Matches(codeContent);

            List<string> matchList2 = new List<string>();
            for (int i = 0; i < matchCollection2.Count; i++)
            {
                string matchFront = matchCollection2[i].Value;
                if (!matchList2.Contains(matchFront))
                {
                    matchList2.Add(matchFront);
                    Regex regex6 = new Regex(@"\{\{" + matchFront + @"\}\}");

                    if (replaceDic.Keys.Contains(matchFront))
                    {
                        codeContent = regex6.Replace(codeContent, replaceDic[matchFront]);
                    }
                    else
                    {
                        codeContent = regex6.Replace(codeContent, "");
                    }
                }
            }
            return codeContent;
        }
    }
}
