/*
 * A view model for a dialog where the user chooses a sample project by module, option choices and
 * a text filter. It then extracts the chosen project's zip into a folder the user picks and starts
 * a new process on the extracted project file. Module and option definitions come from one XML
 * file, and template descriptors come from XML files under the sample project directory. Picking a
 * module or changing an option rebuilds the option-key filter and refills the visible template
 * list, which also clears the selection. Helpers turn data-file metadata into replacement values
 * and expand section markers and placeholders in template text. A small notifying class holds the
 * name, image path and log of one entry.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels
{
    public class SampleProjectViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Kept from the constructor for the life of the view model.
        /// </summary>
        private ICodeTemplateImportService _codeTemplateImportService;
        /// <summary>
        /// Maps each module key from the XML file to that module's option groups, so the groups of
        /// the selected module are found as
        /// _moduleOptionGroupsDic[_moduleList[_selectedModuleIndex]].
        /// </summary>
        private Dictionary<string, ObservableCollection<ModuleOptionsGroup>> _moduleOptionGroupsDic;
        /// <summary>
        /// Module keys in dictionary enumeration order; the same index in _moduleListTitle gives
        /// the display title of that key.
        /// </summary>
        private ObservableCollection<string> _moduleList;
        private ObservableCollection<string> _moduleListTitle;
        /// <summary>
        /// Every template read at construction; it is never filtered, so the visible list can be
        /// rebuilt from it at any time.
        /// </summary>
        private ObservableCollection<CodeTemplateFile> _codeTemplateFileResources;
        /// <summary>
        /// The subset of _codeTemplateFileResources that passes the current module, text and option
        /// filters, cleared and refilled in place.
        /// </summary>
        private ObservableCollection<CodeTemplateFile> _codeTemplateFileCollection;
        private ObservableCollection<string> _baseDataFileCollection;

        private int _selectedModuleIndex;
        /// <summary>
        /// -1 means no template is selected, and OKHandler and ValidateOptions refuse to go on in
        /// that state.
        /// </summary>
        private int _selectedCodeTemplateIndex = -1;
        private int _selectedBaseDataFileIndex = -1;
        private string _filterStr;
        private string _baseDataFile;
        private string _saveAsCodeFile;
        private bool _baseDataPopupIsOpen;

        /// <summary>
        /// Maps an option-list key to the key of the option chosen in it, and is rebuilt by
        /// ChangeOptionsKeys; every entry must match a template's key options for the template to
        /// be listed.
        /// </summary>
        private Dictionary<string,string> _optionKeys = new Dictionary<string, string>();
        #endregion

        #region Constructor
        public SampleProjectViewModel(ICodeTemplateImportService codeTemplateImportService)
        {
            _codeTemplateImportService = codeTemplateImportService;

            // Created up front so the filter can clear it and the view has a collection to bind
            // even when no module definitions load.
            _codeTemplateFileCollection = new ObservableCollection<CodeTemplateFile>();

            SelectCodeSavePathCommand = new RelayCommand(SelectCodeSavePathHandler);
            CancelCommand = new RelayCommand<object>(CancelHandler);
            OKCommand = new RelayCommand<object>(OKHandler);
            // The lambda only forwards the raw event arguments, so the handler can read the key
            // and the view that raised it.
            KeyDownCommand = new RelayCommand<object>((x) => { KeyDownHandler(x); });

            // Must run first: it builds _moduleList, or leaves it null when the definition file
            // cannot be read.
            InitModuleOptionGroups();
            // Must run before ChangeOptionsKeys, whose filtering walks the template list this call
            // builds.
            InitCodeTemplateResources();
            // The template list of the selected module is filled once the templates are loaded.
            if (_moduleList != null)
            {
                ChangeOptionsKeys();
            }
        }

        /// <summary>
        /// public method for initialize sample project window
        /// </summary>
        public void Init(string baseDataFile="")
        {
            // Rebuilt on each opening because the data items in the project explorer may have
            // changed since the last time.
            InitBaseDataFileCollection();
            // Clears any template selection left over from an earlier opening of the window.
            SelectedCodeTemplateIndex = -1;
            if (!string.IsNullOrEmpty(baseDataFile))
            {
                // Goes through the property setter, so passing the "import new data" entry opens
                // the import dialog instead of storing the text.
                BaseDataFile = baseDataFile;
            }
            else
            {
                BaseDataFile = _("无");
            }
            // Proposes a free runN.mod name on every opening, so an earlier suggestion is not
            // reused.
            SetDefaultFilePath();
        }
        #endregion
        #region ICommand
        public RelayCommand SelectCodeSavePathCommand { get; set; }
        public RelayCommand<object> CancelCommand { get; set; }
        public RelayCommand<object> OKCommand { get; set; }
        public RelayCommand<object> KeyDownCommand { get; set; }
        #endregion
        #region Public Properties
        public ObservableCollection<string> ModuleList
        {
            get { return _moduleList; }
        }
        public ObservableCollection<string> ModuleListTitle
        {
            get { return _moduleListTitle; }
        }

        /// <summary>
        /// Changing the module makes the view re-read SelectedModuleOptionGroup, which reruns the
        /// enable pass for the new module, and then rebuilds the option filter and the template
        /// list.
        /// </summary>
        public int SelectedModuleIndex
        {
            get { return _selectedModuleIndex; }
            set
            {
                if (_selectedModuleIndex != value)
                {
                    _selectedModuleIndex = value;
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
        /// <summary>
        /// The "import new data" entry acts as a command rather than a value. Before the import
        /// dialog opens, the list size is recorded. Afterwards the list is rebuilt, and if it grew,
        /// the item just before the trailing import entry is selected. For example, [none, a,
        /// import] becoming [none, a, b, import] selects b at index 4 - 2 = 2. If nothing was
        /// imported, the old value stays, but the change is still raised so the view moves off the
        /// import entry.
        /// </summary>
        public string BaseDataFile
        {
            get { return _baseDataFile; }
            set
            {
                if (_baseDataFile != value)
                {
                    if (value == _("导入新数据"))
                    {
                        int baseDataCount = _baseDataFileCollection.Count;
                        DataImport_NmData dataImport = new DataImport_NmData();
                        DialogWindow dialogWindow = new DialogWindow();
                        dialogWindow.WindowHeader = _("导入数据");
                        dialogWindow.WindowContent = dataImport;
                        dialogWindow.CanResize = ResizeMode.NoResize;
                        OpenWindow(dialogWindow);

                        InitBaseDataFileCollection();
                        if (_baseDataFileCollection.Count != baseDataCount)
                        {
                            _baseDataFile = _baseDataFileCollection[_baseDataFileCollection.Count - 2];
                        }
                    }
                    else
                    {
                        _baseDataFile = value;
                    }
                    OnPropertyChanged("BaseDataFile");

                }
            }
        }
        public bool BaseDataPopupIsOpen
        {
            get { return _baseDataPopupIsOpen; }
            set
            {
                if(_baseDataPopupIsOpen != value)
                {
                    _baseDataPopupIsOpen = value;
                    OnPropertyChanged("BaseDataPopupIsOpen");
                }
            }
        }

        /// <summary>
        /// Each read first reapplies the enable and disable rules, so the groups the view gets
        /// reflect the current option choices.
        /// </summary>
        public ObservableCollection<ModuleOptionsGroup> SelectedModuleOptionGroup
        {
            get
            {
                if(_moduleList == null)
                {
                    return null;
                }
                else
                {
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
        /// <summary>
        /// The list is filtered again before the change is raised, so the view sees the new text
        /// and the matching templates together.
        /// </summary>
        public string FilterStr
        {
            get { return _filterStr; }
            set
            {
                if (_filterStr != value)
                {
                    _filterStr = value;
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
        #endregion
        #region Public Method
        /// <summary>
        /// Reads SampleProjectList.xml. Each root child is a module with a key attribute; each
        /// option-resouces child is a group; each option-list in it has a key and a title; each
        /// option has a key and a name, plus optional disable_options and enable_options lists of
        /// option-list keys. A missing attribute or a repeated module key throws inside the try
        /// block, which shows the message and returns with _moduleList still null.
        /// </summary>
        private void InitModuleOptionGroups()
        {
            _moduleOptionGroupsDic = new Dictionary<string, ObservableCollection<ModuleOptionsGroup>>();
            // The file is loaded outside the try block, so a load failure is not handled by the
            // dialog below.
            XDocument xdoc = LinqToXmlHelper.Load(AppDomain.CurrentDomain.BaseDirectory + @"Views\Resources\SampleProjectList.xml");
            try
            {
                foreach (var module in xdoc.Root.Elements())
                {
                    var moduleKey = module.Attribute("key").Value;
                    ObservableCollection<ModuleOptionsGroup> OptionGroups = new ObservableCollection<ModuleOptionsGroup>(); ;
                    _moduleOptionGroupsDic.Add(moduleKey, OptionGroups);
                    //options
                    var options = module.Elements("option-resouces");
                    foreach (XElement optionGroup in options)
                    {
                        ModuleOptionsGroup MOG = new ModuleOptionsGroup();
                        OptionGroups.Add(MOG);
                        var optionTypes = optionGroup.Elements("option-list");
                        foreach (XElement optionType in optionTypes)
                        {
                            var optionKey = optionType.Attribute("key").Value;
                            var optionTitle = optionType.Attribute("title").Value;
                            // Each option list is given ChangeOptionsKeys as a callback, so a new
                            // choice in it can rebuild the filter and the template list.
                            ModuleOptions MO = new ModuleOptions(optionKey, optionTitle,MOG,new ChangeOptionkeys(ChangeOptionsKeys));
                            MOG.ModuleOptionsCollection.Add(MO);
                            var cTrait = optionType.Elements("option");
                            foreach (XElement option in cTrait)
                            {
                                var optionKey2 = option.Attribute("key").Value;
                                var optionName = option.Attribute("name").Value;
                                ModuleOption Mop = new ModuleOption(optionKey2, optionName);
                                MO.OptionsCollection.Add(Mop);

                                // Keys listed here name option lists in the same group that this
                                // option turns off when it is chosen.
                                XElement DisableOtionKeyList = option.Element("disable_options");
                                if(DisableOtionKeyList!=null)
                                {
                                    foreach(XElement DKX in DisableOtionKeyList.Elements())
                                    {
                                        Mop.DisableModuleOptionsList.Add(DKX.Attribute("key").Value);
                                    }
                                }

                                XElement EnableOtionKeyList = option.Element("enable_options");
                                if (EnableOtionKeyList != null)
                                {
                                    foreach (XElement DKX in EnableOtionKeyList.Elements())
                                    {
                                        Mop.EnableModuleOptionsList.Add(DKX.Attribute("key").Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
                return;
            }
            // Built only after parsing succeeds, which is how the constructor and
            // SelectedModuleOptionGroup can tell that definitions loaded.
            _moduleList = new ObservableCollection<string>();
            _moduleListTitle = new ObservableCollection<string>();
            foreach (string x in _moduleOptionGroupsDic.Keys)
            {
                string title = "";
                // Keys not matched below keep an empty title, so the two lists always stay the
                // same length and index-aligned.
                switch (x)
                {
                    case "CA":
                        title = _("房室模型");
                        break;
                    case "NCA":
                        title = _("非房室分析");
                        break;
                    case "BE":
                        title = _("生物等效性分析");
                        break;
                    case "NONMEM":
                        title = _("NONMEM");
                        break;
                    default:
                        break;

                }
                _moduleList.Add(x);
                _moduleListTitle.Add(title);
            }
            // Sets the initial enabled states for the module at index 0, the default selection.
            ValidateOptionGroupVisible();
        }
        #endregion
        #region Private Method
        /// <summary>
        /// For each group of the selected module, this collects key states from the chosen option
        /// of every option list that is enabled at the start of the pass. The first rule seen for a
        /// key wins, and an option's disable keys are read before its enable keys. The states are
        /// applied to the lists they name, and the others keep their state. Because states are read
        /// before they are applied, a list turned back on here adds its rules only on the next
        /// call.
        /// </summary>
        public void ValidateOptionGroupVisible()
        {
            foreach (ModuleOptionsGroup MOG in _moduleOptionGroupsDic[_moduleList[_selectedModuleIndex]])
            {
                Dictionary<string, bool> KeyState = new Dictionary<string, bool>();
                int OptionCount = 0;
                foreach (ModuleOptions MO in MOG.ModuleOptionsCollection)
                {
                    if (MO.Enable)
                    {
                        ModuleOption option= MO.OptionsCollection[MO.SelectedOptionIndex];
                        foreach(string DKey in option.DisableModuleOptionsList)
                        {
                            if(!KeyState.Keys.Contains(DKey))
                            {
                                KeyState.Add(DKey, false);
                            }
                            
                        }
                        foreach (string EKey in option.EnableModuleOptionsList)
                        {
                            if (!KeyState.Keys.Contains(EKey))
                            {
                                KeyState.Add(EKey, true);
                            }
                        }
                    }
                }
                foreach(ModuleOptions MO in MOG.ModuleOptionsCollection)
                {
                    if(KeyState.Keys.Contains(MO.Key))
                    {
                        MO.Enable = KeyState[MO.Key];
                    }
                    if(MO.Enable)
                    {
                        OptionCount++;
                    }
                }
                foreach(ModuleOptions MO in MOG.ModuleOptionsCollection)
                {
                    // Shares a width of 860 among the enabled lists, less 7 for each. With 3
                    // enabled lists, (860 - 21) / 3 = 279 in integer division. The same width is
                    // given to disabled lists too.
                    MO.Width = (860 - OptionCount * 7) / OptionCount;
                }
            }
        }
        /// <summary>
        /// Records the chosen option key of each enabled list. Choices with an empty key add no
        /// entry and so do not narrow the templates. An option-list key must not repeat across the
        /// module's groups, because Add rejects a second entry for the same key.
        /// </summary>
        private void ChangeOptionsKeys()
        {
            _optionKeys.Clear();
            foreach (ModuleOptionsGroup MOG in _moduleOptionGroupsDic[_moduleList[_selectedModuleIndex]])
            {
                foreach (ModuleOptions MO in MOG.ModuleOptionsCollection)
                {
                    if(MO.Enable)
                    {
                        string optionKey = MO.OptionsCollection[MO.SelectedOptionIndex].Key;
                        if (!string.IsNullOrEmpty(optionKey))
                        {
                            _optionKeys.Add(MO.Key, optionKey);
                        }
                    }
                }
            }
            FilterCodeTemplateCollection();
        }

        /// <summary>
        /// Looks at each immediate subfolder of the sample project directory and loads every XML
        /// file there as a template. The codeTemplate/categroy children give key and value pairs,
        /// which are matched against the option filter. The codeTemplate/parameters children give
        /// keys, and the first of them is searched by the text filter. A file without these
        /// elements throws out of the constructor.
        /// </summary>
        private void InitCodeTemplateResources()
        {
            _codeTemplateFileResources = new ObservableCollection<CodeTemplateFile>();
            DirectoryInfo hubFolder = new DirectoryInfo(Common.SampleProjectDirectory);
            foreach (DirectoryInfo hubDir in hubFolder.GetDirectories()) //  Resources列表
            {
                foreach (FileInfo fileInfo in hubDir.GetFiles("*.xml"))
                {
                    CodeTemplateFile template = new CodeTemplateFile(fileInfo);
                    _codeTemplateFileResources.Add(template);
                    XDocument xdoc = XDocument.Load(fileInfo.FullName);
                    var categroyElements = xdoc.Element("codeTemplate").Element("categroy").Elements();
                    foreach (XElement category in categroyElements)
                    {
                        string key = category.Attribute("key").Value;
                        string value = category.Attribute("value").Value;
                        template.KeyOptions.Add(key, value);
                    }
                    var paramsElements = xdoc.Element("codeTemplate").Element("parameters").Elements();
                    foreach (XElement parameter in paramsElements)
                    {
                        string keyWord = parameter.Attribute("key").Value;
                        template.Params.Add(keyWord);
                    }
                }
            }
        }

        /// <summary>
        /// A template is listed when its module matches the selected key, and the filter text is
        /// empty or found in its first parameter. Every entry of _optionKeys must also equal the
        /// template's value for that key. With _optionKeys {A: x}, a template with {A: x, B: y}
        /// passes, while {A: z} or {B: y} fails.
        /// </summary>
        private void FilterCodeTemplateCollection()
        {
            _codeTemplateFileCollection.Clear();
            // Set through the field so no change event fires mid-rebuild; both events are raised
            // once the list is complete.
            _selectedCodeTemplateIndex = -1;

            string module = _moduleList[_selectedModuleIndex];
            foreach (CodeTemplateFile codeTemplateFile in _codeTemplateFileResources)
            {
                bool IsValid = true;
                if (codeTemplateFile.Module == module)
                {
                    if (string.IsNullOrEmpty(_filterStr) || codeTemplateFile.Params[0].Contains(_filterStr))
                    {
                        if(_optionKeys.Count ==0)
                        {
                            _codeTemplateFileCollection.Add(codeTemplateFile);
                        }
                        else
                        {
                            foreach (var KVP in _optionKeys)
                            {
                                if (!codeTemplateFile.KeyOptions.Keys.Contains(KVP.Key))
                                {
                                    IsValid = false;
                                    break;
                                }
                                else
                                {
                                    if(codeTemplateFile.KeyOptions[KVP.Key].ToString() != KVP.Value.ToString())
                                    {
                                        IsValid = false;
                                        break;
                                    }
                                }
                            }
                            if(IsValid)
                            {
                                _codeTemplateFileCollection.Add(codeTemplateFile);
                            }
                        }
                        
                    }
                }
            }
            OnPropertyChanged("CodeTemplateFileCollection");
            OnPropertyChanged("SelectedCodeTemplateIndex");
        }
        /// <summary>
        /// Walks the project tree depth first and adds the name of each external-data node at any
        /// depth, parents before their children.
        /// </summary>
        private void AddBaseDataFile(ProjectPojo item)
        {
            foreach (ProjectPojo child in item.Child)
            {
                if (child is ExtDataPojo)
                {
                    _baseDataFileCollection.Add(child.Name);
                }
                AddBaseDataFile(child);
            }
        }
        /// <summary>
        /// The resulting list is the "none" entry, then the project's data names, then, in project
        /// mode only, the "import new data" entry; the BaseDataFile setter relies on that entry
        /// being last.
        /// </summary>
        private void InitBaseDataFileCollection()
        {
            _baseDataFileCollection = new ObservableCollection<string>();
            _baseDataFileCollection.Add(_("无"));
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                foreach (ProjectPojo item in ProjectExplorer.ProjectItems)
                {
                    AddBaseDataFile(item);
                }
                _baseDataFileCollection.Add(_("导入新数据"));
            }
            OnPropertyChanged("BaseDataFileCollection");
        }
        /// <summary>
        /// Uses the folder of the project zip in project mode, otherwise the directory part of the
        /// default working directory.
        /// </summary>
        private void SetDefaultFilePath()
        {
            string path;
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                path = EnvironmentManager.ZipFilePath;
            }
            else
            {
                path = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            }
            int i = 0;
            // Counts up from 1 until a name is free: if run1.mod and run2.mod exist, the result is
            // run3.mod.
            do
            {
                i++;
                _saveAsCodeFile = Path.GetDirectoryName(path) + @"\run" + i + ".mod";
            }
            while (File.Exists(_saveAsCodeFile));
            OnPropertyChanged("SaveAsCodeFile");
        }
        #endregion
        #region Event Handlers
        private void SelectCodeSavePathHandler()
        {
            // The save path is replaced only when the dialog is confirmed; cancelling keeps the
            // earlier suggestion.
            SaveFileDialog dialog = DialogHelper.GetInstance().SaveFileDialog("All Files (*.*)|*.*");
            if (dialog.ShowDialog() == true)
            {
                SaveAsCodeFile = dialog.FileName;
            }
        }
        private void CancelHandler(object sender)
        {
            // The command parameter is the hosting window, which is closed on the UI thread.
            RadWindow window = sender as RadWindow;
            DispatcherHelper.UIDispatcher.Invoke(() => window.Close());
        }
        /// <summary>
        /// After a template is selected and the prompt is confirmed, this asks for a target folder.
        /// It unpacks the module's zip for that template there and starts the executable in the
        /// base directory on the extracted project file. Whether or not a folder was picked, it
        /// then opens the save path through the explorer and closes the window.
        /// </summary>
        private void OKHandler(object sender)
        {
            if (_selectedCodeTemplateIndex == -1)
            {
                PopupAlertUI(_("请选择示例..."), "信息");
                return;
            }
            // Read before any prompt, while the index still points into the filtered list.
            string sampleProjName = _codeTemplateFileCollection[_selectedCodeTemplateIndex].FileName;
            if (!PopupAlertUIWithEvent(_("请选择演示项目的保存路径，并参考项目中示例进行数据准备和分析"), "信息"))
            {
                return;
            }

            CommonOpenFileDialog SampleDialog = DialogHelper.GetInstance().OpenFolderDialog();
            SampleDialog.IsFolderPicker = true;
            SampleDialog.InitialDirectory = Common.DesktopPath;
            // The zip is looked up as ebt\resources\sample_projects\<module key>\<template file
            // name>.zip under the base directory.
            if(SampleDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                //获取演示项目的路径
                string SampleProjFilePath = AppDomain.CurrentDomain.BaseDirectory + "ebt\\resources\\sample_projects\\" 
                          + _moduleList[_selectedModuleIndex] + "\\" + sampleProjName + ".zip";

                //获取解压的路径
                string ExtractPath = SampleDialog.FileName +"\\" + sampleProjName;
                // Appends " (1)", " (2)" and so on until the folder name is free: if X and "X (1)"
                // exist, the project goes to "X (2)", so an earlier extraction is never unpacked
                // over.
                string SampleProjPath = ExtractPath;
                int num = 0;
                while (Directory.Exists(SampleProjPath))
                {
                    num++;
                    SampleProjPath = ExtractPath + " (" + num + ")";
                }
                //解压
                ZipHelper.Unzip(SampleProjFilePath, SampleProjPath);

                string file = AppDomain.CurrentDomain.BaseDirectory + "DravoLio.exe";
                // The path is quoted so that a folder name with spaces reaches the new process as
                // one argument.
                string arguments = "\"" + SampleProjPath +"\\"+sampleProjName+".masproj" + "\"";
                Process.Start(file, arguments);
            }
            RadWindow window = sender as RadWindow;
            DispatcherHelper.UIDispatcher.Invoke(() => { Explorer.OpenSelectedFileHandler(_saveAsCodeFile); window.Close(); });
        }
        
        /// <summary>
        /// 验证生成编码模板的参数
        /// </summary>
        /// <returns></returns>
        private bool ValidateOptions()
        {
            if (_selectedCodeTemplateIndex == -1)
            {
                DispatcherHelper.UIDispatcher.Invoke(
                    () => PopupAlertUI(_("请指定代码模板"), "信息")
                    );
                return false;
            }
            if (string.IsNullOrEmpty(_baseDataFile))
            {
                DispatcherHelper.UIDispatcher.Invoke(
                    () => PopupAlertUI(_("请指定数据文件"), "信息")
                    );
                return false;
            }

            //验证数据文件是否存在
            if (_baseDataFile != _("无"))
            {
                string sourceFilePath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + _baseDataFile;
                string pojoSourceFilePath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + Path.GetFileNameWithoutExtension(_baseDataFile) + ".masdata";
                if (!File.Exists(sourceFilePath) || !File.Exists(pojoSourceFilePath))
                {
                    PopupAlertUI(string.Format(_("项目目录中不存在文件: {0} 或 {1}"), _baseDataFile, Path.GetFileNameWithoutExtension(_baseDataFile) + ".masdata"), "信息");
                    return false;
                }
            }

            if (string.IsNullOrEmpty(_saveAsCodeFile))
            {
                DispatcherHelper.UIDispatcher.Invoke(
                    () => PopupAlertUI(_("请指定保存路径"), "信息")
                    );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Callers may pass null for either dictionary and get a new one back. Entries are added to
        /// what is passed in. When the .masdata file or its elements are missing, the dictionaries
        /// are left as they were, and a repeated key throws from Add.
        /// </summary>
        private void ReadBaseData(ref Dictionary<string, string> infoDic, ref Dictionary<string, string> columnsDic)
        {
            if (infoDic == null)
            {
                infoDic = new Dictionary<string, string>();
            }
            if (columnsDic == null)
            {
                columnsDic = new Dictionary<string, string>();
            }
            // The metadata is found beside the project zip, using the data file's base name with a
            // .masdata extension.
            string fileName = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + Path.GetFileNameWithoutExtension(_baseDataFile) + ".masdata";
            if (File.Exists(fileName))
            {
                XElement masdataElement = XDocument.Load(fileName).Element("ext-dataframe-meta");
                if (masdataElement != null)
                {
                    XElement infoElement = masdataElement.Element("info");
                    if (infoElement != null)
                    {
                        foreach (XElement info in infoElement.Elements())
                        {
                            infoDic.Add(info.Attribute("key").Value, info.Attribute("value").Value);
                        }
                    }
                    XElement columnsElement = masdataElement.Element("columns");
                    if (columnsElement != null)
                    {
                        foreach (XElement column in columnsElement.Elements())
                        {
                            columnsDic.Add(column.Attribute("name").Value, column.Attribute("mapping").Value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 生成编码模板的替换文本
        /// </summary>
        private Dictionary<string,string> InitReplaceDic(Dictionary<string,string> infoDic, Dictionary<string,string> columnsDic)
        {
            Dictionary<string, string> replaceDic = new Dictionary<string, string>();
            string columnNames = "";
            // Each column adds its name, or "ID" for the ID column, then "=mapping" for a plain
            // renaming, "=DROP" for ignored columns, and a space. For example, TIME→TIME, CONC→DV,
            // X→ignore and SUBJ→ID give "TIME CONC=DV X=DROP ID ".
            foreach (KeyValuePair<string, string> KVP in columnsDic)
            {
                if(KVP.Value!="ID")
                {
                    columnNames += KVP.Key;
                }else
                {
                    columnNames += "ID";
                }
                
                if (KVP.Value != "None" && KVP.Value != "ID" && KVP.Value != "categorical_covariate" && KVP.Value != "continous_covariate"
                    &&KVP.Value != "ignore" && KVP.Key != KVP.Value)
                {
                    columnNames = columnNames + "=" + KVP.Value;
                }
                else if(KVP.Value == "ignore")
                {
                    columnNames += "=DROP";
                }
                columnNames += " ";
            }
            replaceDic.Add("COLUMN-NAMES",columnNames);

            // infoDic must hold "filetype" and "ignore" keys, since both are read with the
            // indexer, which throws on a missing key.
            if (_baseDataFile != _("无"))
            {
                // A data file data.csv with filetype txt gives "data.txt", quoted for the
                // template.
                string dataPath = Path.GetFileNameWithoutExtension(_baseDataFile) + "." + infoDic["filetype"];
                replaceDic.Add("DATA-PATH", "\"" + dataPath + "\"");
            }else
            {
                replaceDic.Add("DATA-PATH", "");
            }

            // Left out when empty, so any {{#IGNORE-INDICATOR}} section in the template is removed
            // instead of kept.
            if(!string.IsNullOrEmpty(infoDic["ignore"]))
            {
                replaceDic.Add("IGNORE-INDICATOR", infoDic["ignore"]);
            }

            string fileName = Path.GetFileName(_saveAsCodeFile);
            // Takes the first run of digits in the save file name: run3.mod gives "3". A failed
            // match still has group 0, whose value is empty, so model.mod gives "".
            Regex NumReg = new Regex(@"\d{1,}");
            var CoolectionRTM = NumReg.Match(fileName);
            if(CoolectionRTM.Groups.Count==0)
            {
                replaceDic.Add("RUN-NUMBER", "");
            }
            else
            {
                replaceDic.Add("RUN-NUMBER", CoolectionRTM.Groups[CoolectionRTM.Groups.Count-1].Value);
            }

            //categorical_covariate
            string categoryString = "";
            // Covariate names are joined by single spaces, and each key is added only when a
            // column has that role, so the matching template sections are dropped otherwise.
            foreach (KeyValuePair<string, string> KVP in columnsDic)
            {
                if (KVP.Value == "categorical_covariate")
                {
                    if (!string.IsNullOrEmpty(categoryString))
                    {
                        categoryString += " ";
                    }
                    categoryString += KVP.Key;
                }
            }
            if (!string.IsNullOrEmpty(categoryString))
            {
                replaceDic.Add("CATEGORICAL-COVARIATES", categoryString);
            }
            //continous_covariate
            string continoutsString = "";
            foreach (KeyValuePair<string, string> KVP in columnsDic)
            {
                if (KVP.Value == "continous_covariate")
                {
                    if (!string.IsNullOrEmpty(continoutsString))
                    {
                        continoutsString += " ";
                    }
                    continoutsString += KVP.Key;
                }
            }
            if (!string.IsNullOrEmpty(continoutsString))
            {
                replaceDic.Add("CONTINOUS-COVARIATES", continoutsString);
            }
            return replaceDic;
        }
        /// <summary>
        /// Works in two passes. First, for each distinct section name in a {{#name}} marker, it
        /// keeps the body and strips the {{#name}} and {{/name}} markers if replaceDic has that
        /// key. Otherwise it removes everything from the marker to the nearest closing marker. Then
        /// each {{name}} placeholder is replaced by its value, or by nothing. With
        /// "A{{#X}}B{{/X}}C", X present gives "ABC" and X absent gives "AC".
        /// </summary>
        private string CreateModelCode(string codeTemplatePath, Dictionary<string, string> replaceDic)
        {
            string modelCode = File.ReadAllText(codeTemplatePath);
            //除去模型代码中没有需要的条件段
            Regex startUsingReg = new Regex(@"(?<=\{\{#)[\w-]*(?=\}\})");
            var startRTM = startUsingReg.Matches(modelCode);
            List<string> RemoveList = new List<string>();
            // The list makes sure each section name is handled once, since a single replace
            // already covers all of that name's occurrences.
            for (int i=0;i < startRTM.Count; i++)
            {
                string str = startRTM[i].Value;
                if(!RemoveList.Contains(str))
                {
                    RemoveList.Add(str);
                    if (replaceDic.Keys.Contains(str))
                    {
                        Regex startRemoveReg = new Regex(@"\{\{#"+str+@"\}\}");
                        modelCode = startRemoveReg.Replace(modelCode, "");
                        Regex EndRemoveReg = new Regex(@"\{\{/" + str + @"\}\}");
                        modelCode = EndRemoveReg.Replace(modelCode, "");
                    }
                    else
                    {
                        Regex removeReg = new Regex(@"\{\{#" + str + @"\}\}[\s\S]*?\{\{/" + str + @"\}\}");
                        modelCode = removeReg.Replace(modelCode, "");
                    }
                }
                
            }

            // Runs after section removal, so placeholders inside dropped sections are already
            // gone; the lookbehind skips the # of section markers.
            Regex usingReg = new Regex(@"(?<=\{\{)[\w-]*(?=\}\})");
            var RTM = usingReg.Matches(modelCode);
            List<string> processList = new List<string>();
            for(int i=0;i<RTM.Count;i++)
            {
                string str = RTM[i].Value;
                if (!processList.Contains(str))
                {
                    processList.Add(str);
                    Regex reg = new Regex(@"\{\{" + str + @"\}\}");
                    if (replaceDic.Keys.Contains(str))
                    {
                        modelCode = reg.Replace(modelCode, replaceDic[str]);
                    }
                    else
                    {
                        modelCode = reg.Replace(modelCode, "");
                    }
                }
            }
            return modelCode;
        }

        /// <summary>
        /// Enter acts like the OK button: it finds the RadWindow around the view that raised the
        /// key event and passes it to OKHandler.
        /// </summary>
        private void KeyDownHandler(object args)
        {
            KeyEventArgs e = args as KeyEventArgs;
            if(e.Key.Equals(Key.Return))
            {
                var window = (e.Source as SampleProject).ParentOfType<RadWindow>();
                OKHandler(window);
            }
        }
        #endregion
    }
    /// <summary>
    /// Holds a display name, an image path and a log value, and raises PropertyChanged for each one
    /// only when its value actually changes.
    /// </summary>
    public class UpdateLogsInfo :INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// The constructor assigns through the property setters, so each one raises a change event
        /// before any view can have subscribed.
        /// </summary>
        public UpdateLogsInfo(string name,string imagePath,string logAddress)
        {
            Name = name;
            ImagePath = imagePath;
            Log = logAddress;
        }

        private  string _name;
        public  string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private  string _imagePath;
        public  string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                if (_imagePath != value)
                {
                    _imagePath = value;
                    OnPropertyChanged("ImagePath");
                }
            }
        }

        private  string _log;
        public  string Log
        {
            get
            {
                return _log;
            }
            set
            {
                if (_log != value)
                {
                    _log = value;
                    OnPropertyChanged("Log");
                }
            }
        }
    }
}
