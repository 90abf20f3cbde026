/*
 * Drives a multi-step module import wizard shown in a RadWindow. InitModuleList reads
 * ModuleList.xml into a list of named modules, each holding groups of algorithms. InitViewModle
 * trims that list by the PK and NCA feature flags and can preselect an algorithm by key. Selecting
 * an algorithm fills a preview and enables Next. On the first Next, ImportModuleDataUI builds the
 * PK or NCA import view and moves its RadPanes into the wizard's pane group; later steps pass
 * PaneGroupIndex to that view's model and close the window once the last step reports success.
 * _selectedAlgorithm, _currentSelectedAlgorithmKey, _currentVm and _groupCount carry state between
 * these calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using DravoLio.Managers;
using DravoLio.Models;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Views;
using DravoLio.Views.Pojo.ProjectExplorer;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Telerik.Windows.Controls;
using System.Xml.Linq;
using System.Windows.Controls;

namespace DravoLio.ViewModels
{
    public class ModuleImportViewModel : ViewModelBase
    {
        /// <summary>
        /// Pane count of the wizard group after import panes were loaded; PaneGroupIndex treats
        /// index _groupCount - 1 as the Run step. Starts at 1 for the lone selection pane.
        /// </summary>
        private int _groupCount = 1;
        private readonly IModuleImportService _moduleImportService;
        private ResourceDictionary _resourceDictionary;
        /// <summary>
        /// Pane group delivered by the ModuleImportInit message.
        /// </summary>
        private RadPaneGroup _radPaneGroup;
        private BitmapImage _simpleImg;
        private string _formulaText;
        private string _titleText;
        private string _descriptionText;
        private string _nextButtonContent;
        private int _paneGroupIndex;
        /// <summary>
        /// Each pair's key is a module element's name attribute and its value the groups under it;
        /// the PK and NCA filters match these keys literally.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>> _moduleList;
        /// <summary>
        /// Holds an Algorithm, a ModuleGroup that stands for a single algorithm, or null; every
        /// reader branches or casts on the runtime type.
        /// </summary>
        private object _selectedAlgorithm;
        private KeyValuePair<string, ObservableCollection<ModuleGroup>> _selectedModule;
        /// <summary>
        /// Key of the algorithm whose panes are loaded now. ImportModuleDataUI skips rebuilding
        /// when the selection has this key; clearing it forces a rebuild.
        /// </summary>
        private string _currentSelectedAlgorithmKey;
        /// <summary>
        /// These public fields back properties; writing them directly skips change notification.
        /// </summary>
        public bool _canSelectModule = true;
        public bool _nextButtonEnabled;
        public bool _backButtonEnabled;
        private ProjectPojo _targetPojo;
        /// <summary>
        /// View model of the loaded PK or NCA import view. It receives NextHandler calls and is
        /// disposed when its panes are replaced.
        /// </summary>
        public ViewModelBase _currentVm;
        /// <summary>
        /// Image folder prefix, chosen from the theme on the first preview. It is static, so all
        /// instances share it and it keeps the first theme's folder.
        /// </summary>
        private static string sourceDic;

        public ModuleImportViewModel(IModuleImportService moduleImportService)
        {
            // Messages whose notification is ModuleImportInit hand over the wizard's pane group;
            // see NotificationMessageReceived.
            Messenger.Default.Register<NotificationMessage<RadPaneGroup>>(this, NotificationMessageReceived);
            _moduleImportService = moduleImportService;
            _resourceDictionary = new ResourceDictionary
            {
                Source = new Uri(@"\Views\Resources\ModuleImport_Resources.xaml", UriKind.Relative)
            };
            _selectedModule = new KeyValuePair<string, ObservableCollection<ModuleGroup>>();
            _nextButtonContent = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.Next;
            _currentSelectedAlgorithmKey = "";
            _selectedAlgorithm = new Algorithm();
            _currentVm = new ViewModelBase();
            CancelCommand = new RelayCommand<object>(CancelHandler);
            NextCommand = new RelayCommand<object>(NextHandler);
            BackCommand = new RelayCommand<object>(BackHandler);
            ChangeModuleCommand = new RelayCommand<object>(ChangeModuleHandler);
            // Must be created before InitViewModle runs, because InitModuleList clears and refills
            // it.
            ModuleGroup = new ObservableCollection<ModuleGroup>();
            InitViewModle();
        }

        /// <summary>
        /// Resets the wizard to step 0 and reloads the module catalog. canSelectModule feeds
        /// CanSelectModule, targetPojo goes to the import view model later, and a non-empty
        /// algorithmKey preselects the matching algorithm.
        /// </summary>
        public void InitViewModle(bool canSelectModule = true, string algorithmKey = null,
            ProjectPojo targetPojo = null)
        {
            _targetPojo = targetPojo;

            // The setter acts only on change, so calling this at index 0 raises nothing.
            PaneGroupIndex = 0;

            SimpleImg = null;
            FormulaText = "";
            TitleText = "";
            DescriptionText = "";
            _currentSelectedAlgorithmKey = "";

            _selectedModule = new KeyValuePair<string, ObservableCollection<ModuleGroup>>();

            CanSelectModule = canSelectModule;

            // The setter runs ValidateModuleEanbled, which turns Next off for null.
            SelectedAlgorithm = null;

            NextButtonEnabled = false;
            BackButtonEnabled = false;

            InitModuleList();

            // Only the first entry keyed PK is removed. The break is needed because removing from
            // _moduleList inside its foreach would make the next iteration throw.
            if (!Common.PkEnabled)
            {
                foreach (KeyValuePair<string, ObservableCollection<ModuleGroup>> moduleItem in _moduleList)
                {
                    if (moduleItem.Key == "PK")
                    {
                        _moduleList.Remove(moduleItem);
                        break;
                    }
                }
            }
            if (!Common.NcaEnabled)
            {
                foreach (KeyValuePair<string, ObservableCollection<ModuleGroup>> moduleItem in _moduleList)
                {
                    if (moduleItem.Key == "NCA")
                    {
                        _moduleList.Remove(moduleItem);
                        break;
                    }
                }
            }

            // InitModuleList already filled ModuleGroup from the first module, but that module may
            // just have been filtered out, so the groups are rebuilt from the new first entry;
            // with no modules left it stays empty.
            ModuleGroup.Clear();
            if (_moduleList.Count > 0)
            {
                foreach (ModuleGroup item in _moduleList[0].Value)
                {
                    ModuleGroup.Add(item);
                }
            }

            // A group without algorithms is itself an algorithm entry and is matched by its own
            // key; other groups are matched per algorithm. Each break leaves only the innermost
            // loop, so the search goes on and a later match replaces an earlier one.
            if (algorithmKey != null && algorithmKey != "")
            {
                foreach (KeyValuePair<string, ObservableCollection<ModuleGroup>> moduleKVItem in _moduleList)
                {
                    foreach (ModuleGroup moduleItem in moduleKVItem.Value)
                    {
                        if (moduleItem.Algorithms.Count == 0)
                        {
                            if (algorithmKey == moduleItem.Key)
                            {
                                SelectedModule = moduleKVItem;
                                // Wrapping the group in an Algorithm, with its three map
                                // collections, sends the preview down the Algorithm branch of
                                // ValidateModuleEanbled.
                                var alg = new Algorithm(moduleItem.Name, moduleItem.Key, moduleItem.ModuleKey,
                                    moduleItem.DescriptionDic)
                                {
                                    ModuleDataMapDic = moduleItem.ModuleDataMapDic,
                                    ModuleDoseMapDic = moduleItem.ModuleDoseMapDic,
                                    ModuleInitialMapDic = moduleItem.ModuleInitialMapDic
                                };
                                SelectedAlgorithm = alg;
                                break;
                            }
                        }
                        else
                        {
                            foreach (Algorithm algorithm in moduleItem.Algorithms)
                            {
                                if (algorithmKey == algorithm.Key)
                                {
                                    SelectedModule = moduleKVItem;
                                    SelectedAlgorithm = algorithm;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds _moduleList from ModuleList.xml under the application base directory. Each
        /// child of module-list carries name and key attributes and holds either type elements,
        /// each grouping algorithm elements, or algorithm elements directly. In the second form
        /// every algorithm becomes its own ModuleGroup with an empty Algorithms list.
        /// </summary>
        private void InitModuleList()
        {
            _moduleList = new ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>>();

            // The load is outside the try, so a missing or malformed file throws out of this
            // method.
            var xdoc = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "Views\\Resources\\ModuleList.xml");
            try
            {
                // Any exception below, such as a missing element or attribute, lands in the empty
                // catch. Parsing then stops and the modules read so far stay in _moduleList.
                foreach (XElement moduleItem in xdoc.Element("module-list").Elements())
                {
                    var moduleItemName = moduleItem.Attribute("name").Value;
                    var moduleItemKey = moduleItem.Attribute("key").Value;
                    var moduleList = new ObservableCollection<ModuleGroup>();
                    // KeyValuePair keeps a reference to moduleList, so groups added to it
                    // afterwards still show up in the pair stored here.
                    var module = new KeyValuePair<string, ObservableCollection<ModuleGroup>>(moduleItemName, moduleList);
                    _moduleList.Add(module);

                    // The presence of type children picks the layout: grouped algorithms here,
                    // standalone algorithms in the else branch.
                    if (moduleItem.Elements("type").Count() != 0)
                    {
                        foreach (XElement typeItem in moduleItem.Elements("type"))
                        {
                            var typeList = new ModuleGroup {Name = typeItem.Attribute("name").Value};

                            var algorithmList = typeItem.Elements("algorithm");
                            if (algorithmList.Count() != 0)
                            {
                                foreach (XElement algorithmItem in algorithmList)
                                {
                                    var algorithmItemName = algorithmItem.Attribute("name").Value;
                                    var algorithmItemKey = algorithmItem.Attribute("key").Value;

                                    // Maps description name to value. Dictionary.Add throws on a
                                    // duplicate name, which the outer catch turns into an early
                                    // end of parsing. ValidateModuleEanbled later reads SimpleImg,
                                    // TitleText, ProjectPath, FormulaText and DescriptionText from
                                    // it.
                                    var descriptionDic = new Dictionary<string, string>();
                                    XElement descriptionList = algorithmItem.Element("descriptions");
                                    if (descriptionList != null && descriptionList.HasElements)
                                    {
                                        foreach (
                                            XElement descriptionItem in descriptionList.Elements("description"))
                                        {
                                            descriptionDic.Add(descriptionItem.Attribute("name").Value,
                                                descriptionItem.Attribute("value").Value);
                                        }
                                    }

                                    var itemAlgorithm = new Algorithm(
                                        algorithmItemName, algorithmItemKey,
                                        moduleItemKey, descriptionDic);

                                    // A missing or empty list leaves ModuleDataMapDic as the
                                    // Algorithm constructor set it. Each child needs key, name and
                                    // unit attributes, or the catch ends parsing.
                                    XElement dataMapList = algorithmItem.Element("data-map-list");
                                    if (dataMapList != null && dataMapList.HasElements)
                                    {
                                        itemAlgorithm.ModuleDataMapDic = new ObservableCollection<ModuleMapParam>();
                                        foreach (
                                            XElement dataMapItem in dataMapList.Elements())
                                        {
                                            string key = dataMapItem.Attribute("key").Value;
                                            string name = dataMapItem.Attribute("name").Value;
                                            string unit = dataMapItem.Attribute("unit").Value;
                                            bool hasUnit = false;
                                            // The "unit" attribute says whether the parameter
                                            // has a unit. Only the exact string "True" sets it, so
                                            // "true" or "1" yields false.
                                            if (unit == "True")
                                            {
                                                hasUnit = true;
                                            }
                                            // Arguments go in the order name, key, unit flag, then
                                            // an empty string.
                                            var dataMapParam = new ModuleMapParam(name, key, hasUnit, "");
                                            itemAlgorithm.ModuleDataMapDic.Add(dataMapParam);
                                        }
                                    }

                                    // Same pattern as the data map list, for dose parameters.
                                    XElement doseMapList = algorithmItem.Element("dose-map-list");
                                    if (doseMapList != null && doseMapList.HasElements)
                                    {
                                        itemAlgorithm.ModuleDoseMapDic = new ObservableCollection<ModuleMapParam>();
                                        foreach (
                                            XElement doseMapItem in doseMapList.Elements())
                                        {
                                            string key = doseMapItem.Attribute("key").Value;
                                            string name = doseMapItem.Attribute("name").Value;
                                            string unit = doseMapItem.Attribute("unit").Value;
                                            bool hasUnit = false;
                                            if (unit == "True")
                                            {
                                                hasUnit = true;
                                            }
                                            var doseMapParam = new ModuleMapParam(name, key, hasUnit, "");
                                            itemAlgorithm.ModuleDoseMapDic.Add(doseMapParam);
                                        }
                                    }

                                    // Same pattern again, for initial-value parameters.
                                    XElement initialMapList = algorithmItem.Element("initial-map-list");
                                    if (initialMapList != null && initialMapList.HasElements)
                                    {
                                        itemAlgorithm.ModuleInitialMapDic = new ObservableCollection<ModuleMapParam>();
                                        foreach (
                                            XElement initMapItem in initialMapList.Elements())
                                        {
                                            string key = initMapItem.Attribute("key").Value;
                                            string name = initMapItem.Attribute("name").Value;
                                            string unit = initMapItem.Attribute("unit").Value;
                                            bool hasUnit = false;
                                            if (unit == "True")
                                            {
                                                hasUnit = true;
                                            }
                                            var initialMapParam = new ModuleMapParam(name, key, hasUnit, "");
                                            itemAlgorithm.ModuleInitialMapDic.Add(initialMapParam);
                                        }
                                    }

                                    // The algorithm is added to its type group, so a type heading
                                    // lists all its algorithms in file order.
                                    typeList.Algorithms.Add(itemAlgorithm);
                                }
                            }
                            moduleList.Add(typeList);
                        }
                    }
                    else
                    {
                        // Standalone algorithms: each one becomes a ModuleGroup that carries its
                        // own key, module key, descriptions and maps.
                        var algorithmList = moduleItem.Elements("algorithm");
                        if (algorithmList.Count() != 0)
                        {
                            foreach (XElement algorithmItem in algorithmList)
                            {
                                var algorithmItemName = algorithmItem.Attribute("name").Value;
                                var algorithmItemKey = algorithmItem.Attribute("key").Value;

                                var typeList = new ModuleGroup
                                {
                                    Name = algorithmItemName,
                                    Key = algorithmItemKey,
                                    ModuleKey = moduleItemKey
                                };

                                var descriptionDic = new Dictionary<string, string>();
                                XElement descriptionList = algorithmItem.Element("descriptions");
                                if (descriptionList != null && descriptionList.HasElements)
                                {
                                    foreach (
                                        XElement descriptionItem in descriptionList.Elements("description"))
                                    {
                                        descriptionDic.Add(descriptionItem.Attribute("name").Value,
                                            descriptionItem.Attribute("value").Value);
                                    }
                                }
                                // The group keeps its descriptions so the preview can read them as
                                // it does for an Algorithm.
                                typeList.DescriptionDic = descriptionDic;

                                XElement dataMapList = algorithmItem.Element("data-map-list");
                                if (dataMapList != null && dataMapList.HasElements)
                                {
                                    typeList.ModuleDataMapDic = new ObservableCollection<ModuleMapParam>();
                                    foreach (
                                        XElement dataMapItem in dataMapList.Elements())
                                    {
                                        string key = dataMapItem.Attribute("key").Value;
                                        string name = dataMapItem.Attribute("name").Value;
                                        string unit = dataMapItem.Attribute("unit").Value;
                                        bool hasUnit = false;
                                        if (unit == "True")
                                        {
                                            hasUnit = true;
                                        }
                                        var dataMapParam = new ModuleMapParam(name, key, hasUnit, "");
                                        typeList.ModuleDataMapDic.Add(dataMapParam);
                                    }
                                }

                                XElement doseMapList = algorithmItem.Element("dose-map-list");
                                if (doseMapList != null && doseMapList.HasElements)
                                {
                                    typeList.ModuleDoseMapDic = new ObservableCollection<ModuleMapParam>();
                                    foreach (
                                        XElement doseMapItem in doseMapList.Elements())
                                    {
                                        string key = doseMapItem.Attribute("key").Value;
                                        string name = doseMapItem.Attribute("name").Value;
                                        string unit = doseMapItem.Attribute("unit").Value;
                                        bool hasUnit = false;
                                        if (unit == "True")
                                        {
                                            hasUnit = true;
                                        }
                                        var doseMapParam = new ModuleMapParam(name, key, hasUnit, "");
                                        typeList.ModuleDoseMapDic.Add(doseMapParam);
                                    }
                                }

                                XElement initialMapList = algorithmItem.Element("initial-map-list");
                                if (initialMapList != null && initialMapList.HasElements)
                                {
                                    typeList.ModuleInitialMapDic = new ObservableCollection<ModuleMapParam>();
                                    foreach (
                                        XElement initMapItem in initialMapList.Elements())
                                    {
                                        string key = initMapItem.Attribute("key").Value;
                                        string name = initMapItem.Attribute("name").Value;
                                        string unit = initMapItem.Attribute("unit").Value;
                                        bool hasUnit = false;
                                        if (unit == "True")
                                        {
                                            hasUnit = true;
                                        }
                                        var initialMapParam = new ModuleMapParam(name, key, hasUnit, "");
                                        typeList.ModuleInitialMapDic.Add(initialMapParam);
                                    }
                                }

                                moduleList.Add(typeList);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            // Throws when nothing was parsed, because _moduleList[0] does not exist then.
            ModuleGroup.Clear();
            foreach (ModuleGroup item in _moduleList[0].Value)
            {
                ModuleGroup.Add(item);
            }
        }

        #region 绑定属性

        /// <summary>
        /// ValidateModuleEanbled runs even when the value is unchanged, so setting the same
        /// algorithm again still refreshes the preview and Next.
        /// </summary>
        public object SelectedAlgorithm
        {
            get { return _selectedAlgorithm; }
            set
            {
                if (_selectedAlgorithm != value)
                {
                    _selectedAlgorithm = value;
                    OnPropertyChanged("SelectedAlgorithm");
                }
                ValidateModuleEanbled();
            }
        }

        /// <summary>
        /// The switch happens only when both the key and the collection reference differ, so a
        /// module whose name equals the current key is ignored.
        /// </summary>
        public KeyValuePair<string, ObservableCollection<ModuleGroup>> SelectedModule
        {
            get { return _selectedModule; }
            set
            {
                if (_selectedModule.Key != value.Key && _selectedModule.Value != value.Value)
                {
                    _selectedModule = value;
                    ModuleGroup.Clear();
                    foreach (ModuleGroup item in _selectedModule.Value)
                    {
                        ModuleGroup.Add(item);
                    }
                    OnPropertyChanged("SelectedModule");
                }
            }
        }

        public ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>> ModuleList => _moduleList;

        /// <summary>
        /// Groups of the selected module. It is cleared and refilled in place, so bindings keep the
        /// same instance.
        /// </summary>
        public ObservableCollection<ModuleGroup> ModuleGroup { get; set; }

        public ViewModelBase ModuleVM { get; set; }

        public bool CanSelectModule
        {
            get { return _canSelectModule; }
            private set
            {
                if (_canSelectModule != value)
                {
                    _canSelectModule = value;
                    OnPropertyChanged("CanSelectModule");
                }
            }
        }

        /// <summary>
        /// Back is off at index 0, and the label changes to Run at index _groupCount - 1. For
        /// example, with 4 panes, index 3 shows Run with Back on, and indexes 1 and 2 show Next
        /// with Back on. With one pane, index 0 hits the first branch and the label stays Next.
        /// </summary>
        public int PaneGroupIndex
        {
            get { return _paneGroupIndex; }
            set
            {
                if (_paneGroupIndex != value)
                {
                    _paneGroupIndex = value;
                    NextButtonContent = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.Next;
                    if (_paneGroupIndex == 0)
                    {
                        BackButtonEnabled = false;
                    }
                    else if (_paneGroupIndex == _groupCount - 1)
                    {
                        NextButtonContent = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.Run;
                        BackButtonEnabled = true;
                    }
                    else
                    {
                        BackButtonEnabled = true;
                    }

                    OnPropertyChanged("PaneGroupIndex");
                }
            }
        }

        public RelayCommand<object> CancelCommand { get; set; }
        public RelayCommand<object> NextCommand { get; set; }
        public RelayCommand<object> BackCommand { get; set; }
        public RelayCommand<object> ChangeModuleCommand { get; set; }

        public BitmapImage SimpleImg
        {
            get { return _simpleImg; }
            set
            {
                if (_simpleImg != value)
                {
                    _simpleImg = value;
                    OnPropertyChanged("SimpleImg");
                }
            }
        }

        public string FormulaText
        {
            get { return _formulaText; }
            set
            {
                if (_formulaText != value)
                {
                    _formulaText = value;
                    OnPropertyChanged("FormulaText");
                }
            }
        }

        public string TitleText
        {
            get { return _titleText; }
            set
            {
                if (_titleText != value)
                {
                    _titleText = value;
                    OnPropertyChanged("TitleText");
                }
            }
        }

        /// <summary>
        /// Taken from the ProjectPath description of the previewed algorithm.
        /// </summary>
        public string SelectedAlgorithmProject { get; private set; }

        /// <summary>
        /// CA for an Algorithm selection, NCA for a standalone group selection.
        /// </summary>
        public string SelectedAlgorithmFolderName { get; private set; }

        public string DescriptionText
        {
            get { return _descriptionText; }
            set
            {
                if (_descriptionText != value)
                {
                    _descriptionText = value;
                    OnPropertyChanged("DescriptionText");
                }
            }
        }

        public bool NextButtonEnabled
        {
            get { return _nextButtonEnabled; }
            set
            {
                if (_nextButtonEnabled != value)
                {
                    _nextButtonEnabled = value;
                    OnPropertyChanged("NextButtonEnabled");
                }
            }
        }

        public string NextButtonContent
        {
            get { return _nextButtonContent; }
            set
            {
                if (_nextButtonContent != value)
                {
                    _nextButtonContent = value;
                    OnPropertyChanged("NextButtonContent");
                }
            }
        }

        public bool BackButtonEnabled
        {
            get { return _backButtonEnabled; }
            set
            {
                if (_backButtonEnabled != value)
                {
                    _backButtonEnabled = value;
                    OnPropertyChanged("BackButtonEnabled");
                }
            }
        }

        #endregion

        /// <summary>
        /// The command parameter is expected to be the hosting RadWindow. Clearing the key makes
        /// the next import rebuild its panes even for the same algorithm.
        /// </summary>
        private void CancelHandler(object sender)
        {
            var window = sender as RadWindow;
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                _currentSelectedAlgorithmKey = null;
                window?.Close();
            });
        }


        /// <summary>
        /// 改变界面的ui
        /// </summary>
        private bool ImportModuleDataUI(RadPaneGroup group, ProjectPojo dataPojo)
        {
            Algorithm algorithm;
            if (_selectedAlgorithm is Algorithm)
            {
                algorithm = (Algorithm)_selectedAlgorithm;
            }
            else
            {
                // A standalone group is turned into an Algorithm without its map collections,
                // unlike the preselection path in InitViewModle.
                var moduleGroup = ((ModuleGroup)_selectedAlgorithm);
                algorithm = new Algorithm(moduleGroup.Name, moduleGroup.Key, moduleGroup.ModuleKey, moduleGroup.DescriptionDic);
            }

            if (_currentSelectedAlgorithmKey == algorithm.Key)
            {
                return false;
            }
            else if (group.Items.Count > 1)
            {
                while (true)
                {
                    if (group.Items.Count == 1)
                    {
                        break;
                    }
                    group.Items.RemoveAt(group.Items.Count - 1);
                }
                (_currentVm as IDisposable).Dispose();
            }
            
            Grid grid;
            // Only model-pk and model-NCA create a view. For any other key the method returns
            // before recording the key, after any old panes were already removed.
            switch (algorithm.ModuleKey)
            {
                case "model-pk":
                    var modulePkDataImport = new ModulePkDataImport();
                    // The view's DataContext must be the matching import view model, and it gets
                    // the target project before its panes are taken.
                    _currentVm = (ModulePkDataImportViewModel)modulePkDataImport.DataContext;
                    ((ModulePkDataImportViewModel)_currentVm).SetTargetProjectPojo(dataPojo);
                    grid = (modulePkDataImport.Content as Grid);
                    break;
                case "model-NCA":
                    var moduleNcaDataImport = new ModuleNcaDataImport();
                    _currentVm = (ModuleNcaDataImportViewModel)moduleNcaDataImport.DataContext;
                    ((ModuleNcaDataImportViewModel)_currentVm).SetTargetProjectPojo(dataPojo);
                    grid = (moduleNcaDataImport.Content as Grid);
                    break;
                default:
                    return false;
            }

            _currentSelectedAlgorithmKey = algorithm.Key;

            // Moves every RadPane from the view's grid into the wizard group in grid order.
            // Enumeration restarts after each move, because removing from Children during foreach
            // would break the enumerator. The flags stop the user from dragging, floating, closing
            // or pinning the panes.
            while (true)
            {
                bool moved = false;
                foreach (UIElement uiElement in grid.Children)
                {
                    if (uiElement is RadPane)
                    {
                        grid.Children.Remove(uiElement);
                        var pane = uiElement as RadPane;
                        pane.AllowDrop = false;
                        pane.CanFloat = false;
                        pane.CanUserClose = false;
                        pane.CanUserPin = false;
                        group.Items.Add(pane);
                        moved = true;
                        break;
                    }
                }
                if (!moved)
                {
                    break;
                }
            }

            // For example, the selection pane plus three moved panes gives 4, so index 3 becomes
            // the Run step.
            _groupCount = group.Items.Count;

            return true;
        }

        /// <summary>
        /// The command parameter is the RadWindow. Its ModuleImport content must hold a Grid that
        /// contains an element named PaneGroup.
        /// </summary>
        private void NextHandler(object sender)
        {
            Algorithm algorithm;
            if (_selectedAlgorithm is Algorithm)
            {
                algorithm = (Algorithm)_selectedAlgorithm;
            }
            else
            {
                var moduleGroup = ((ModuleGroup)_selectedAlgorithm);
                algorithm = new Algorithm(moduleGroup.Name, moduleGroup.Key, moduleGroup.ModuleKey, moduleGroup.DescriptionDic);
            }            

            var window = sender as RadWindow;
            var content = (window?.Content as Views.ModuleImport)?.Content as Grid;
            var group = content?.FindName("PaneGroup") as RadPaneGroup;
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                if (PaneGroupIndex == 0)  //处于step 1 - 选择模块处
                {
                    bool Result;
                    Result = ImportModuleDataUI(group, _targetPojo); //调出参数输入界面，true：有
                    if (Result == true)
                    {
                        PaneGroupIndex = 1;
                        // Panes after the first import step are hidden and are shown one by one as
                        // later steps are reached.
                        for (int i = (PaneGroupIndex + 1); i < group.Items.Count; i++)
                            ((RadPane)group.Items[i]).Visibility = Visibility.Hidden;
                    }
                    else if (Result != true || _groupCount > 1)
                        PaneGroupIndex = 1;
                }
                else
                {
                    // On the last page the import view model runs the import and returns the next
                    // index. Only index + 1 counts as success and closes the window: with 4 panes
                    // at index 3, a return of 4 closes. Any other value leaves the wizard on the
                    // same page.
                    if (PaneGroupIndex == (group.Items.Count - 1)) //处于最后一页
                    {
                        int Next = 0;
                        switch (algorithm.ModuleKey) //点击运行
                        {
                            case "model-pk":
                                Next = ((ModulePkDataImportViewModel)_currentVm).NextHandler(PaneGroupIndex);
                                break;
                            case "model-NCA":
                                Next = ((ModuleNcaDataImportViewModel)_currentVm).NextHandler(PaneGroupIndex);
                                break;
                            default:
                                return;
                        }

                        if (Next == (PaneGroupIndex + 1))
                        {
                            // Clearing the selection turns Next off, and clearing the key forces a
                            // rebuild the next time the wizard is used.
                            SelectedAlgorithm = null;
                            _currentSelectedAlgorithmKey = null;
                            window?.Close();
                            return;
                        }
                    }
                    else //不是最后一页，点击下一步
                    {
                        // The import view model decides the next index, and the PaneGroupIndex
                        // setter updates the button label and Back.
                        switch (algorithm.ModuleKey)
                        {
                            case "model-pk":
                                PaneGroupIndex = ((ModulePkDataImportViewModel)_currentVm).NextHandler(PaneGroupIndex);
                                break;
                            case "model-NCA":
                                PaneGroupIndex = ((ModuleNcaDataImportViewModel)_currentVm).NextHandler(PaneGroupIndex);
                                break;
                            default:
                                return;
                        }

                        // Reveals a pane that was hidden after step 1 when it is reached for the
                        // first time.
                        if ((group.Items[PaneGroupIndex] as RadPane).Visibility == Visibility.Hidden)
                            (group.Items[PaneGroupIndex] as RadPane).Visibility = Visibility.Visible;
                    }
                }
            });
        }

        /// <summary>
        /// No lower bound is checked here; Back is disabled at index 0. Panes already revealed stay
        /// visible.
        /// </summary>
        private void BackHandler(object sender)
        {
            PaneGroupIndex -= 1;
        }

        private void ChangeModuleHandler(object sender)
        {
        }

        /// <summary>
        /// Next is enabled for any non-null selection except a ModuleGroup with an empty key. The
        /// preview fields are then filled from the description dictionary, whose indexer throws
        /// when one of the five names is missing.
        /// </summary>
        private void ValidateModuleEanbled()
        {
            if (_selectedAlgorithm != null)
            {
                if (_selectedAlgorithm is ModuleGroup)
                {
                    var algorithm = (ModuleGroup)_selectedAlgorithm;
                    if (string.IsNullOrEmpty(algorithm.Key))
                    {
                        NextButtonEnabled = false;
                        return;
                    }
                }
                NextButtonEnabled = true;
            }
            else
            {
                NextButtonEnabled = false;
                return;
            }
            if (string.IsNullOrEmpty(sourceDic))
            {
                if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == DravoLio.Managers.Theme.Dark)
                    sourceDic = @"..\Views\Images\Module\Dark\";
                else
                    sourceDic = @"..\Views\Images\Module\Light\";
            }

            if (_selectedAlgorithm is Algorithm)
            {
                // The path is the folder prefix plus the SimpleImg value plus .png; for example,
                // the value abc in the light theme gives ..\Views\Images\Module\Light\abc.png.
                SimpleImg =
                    new BitmapImage(new Uri(
                        sourceDic + ((Algorithm)_selectedAlgorithm).DescriptionDic["SimpleImg"] +
                        ".png", UriKind.Relative));
                TitleText = ((Algorithm)_selectedAlgorithm).DescriptionDic["TitleText"];
                SelectedAlgorithmProject = ((Algorithm)_selectedAlgorithm).DescriptionDic["ProjectPath"];
                SelectedAlgorithmFolderName = "CA";
                if (string.IsNullOrEmpty(((Algorithm)_selectedAlgorithm).DescriptionDic["FormulaText"]))
                {
                    FormulaText = "";
                }
                else
                {
                    // A formula F becomes \matrix{F}, and in the dark theme
                    // \color{white}{\matrix{F}}.
                    FormulaText = "\\matrix{" + ((Algorithm)_selectedAlgorithm).DescriptionDic["FormulaText"] + "}";
                    if(EnvironmentManager.DravolioEnvironment.CurrrentTheme == DravoLio.Managers.Theme.Dark)
                    {
                        FormulaText = "\\color{white}{" + FormulaText + "}";
                    }
                }
                DescriptionText = ((Algorithm)_selectedAlgorithm).DescriptionDic["DescriptionText"];
                NextButtonEnabled = true;
            }
            else if (_selectedAlgorithm is ModuleGroup && ((ModuleGroup) _selectedAlgorithm).Algorithms.Count == 0)
            {
                SimpleImg =
                    new BitmapImage(new Uri(
                        sourceDic + ((ModuleGroup)_selectedAlgorithm).DescriptionDic["SimpleImg"] +
                        ".png", UriKind.Relative));
                TitleText = ((ModuleGroup) _selectedAlgorithm).DescriptionDic["TitleText"];
                SelectedAlgorithmProject = ((ModuleGroup) _selectedAlgorithm).DescriptionDic["ProjectPath"];
                SelectedAlgorithmFolderName = "NCA";
                if (string.IsNullOrEmpty(((ModuleGroup)_selectedAlgorithm).DescriptionDic["FormulaText"]))
                {
                    FormulaText = "";
                }
                else
                {
                    // Standalone groups use their formula as written, with no wrapping or theme
                    // color.
                    FormulaText =((ModuleGroup)_selectedAlgorithm).DescriptionDic["FormulaText"];
                }
                DescriptionText = ((ModuleGroup)_selectedAlgorithm).DescriptionDic["DescriptionText"];
                NextButtonEnabled = true;
            }
            else
            {
                // A group that still holds algorithms, such as a type heading, shows an empty
                // preview.
                SimpleImg = null;
                TitleText = "";
                FormulaText = "";
                DescriptionText = "";
            }
        }

        /// <summary>
        /// When the pane group arrives with a selection already made, for example one preselected
        /// by InitViewModle, the import panes are built at once and the wizard jumps to the last
        /// pane. This happens even when nothing was rebuilt.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage<RadPaneGroup> msg)
        {
            if (msg.Notification == "ModuleImportInit")
            {

                _radPaneGroup = msg.Content;
                if (_radPaneGroup != null && _selectedAlgorithm != null)
                {
                    ImportModuleDataUI(_radPaneGroup, _targetPojo);
                    PaneGroupIndex = _radPaneGroup.Items.Count - 1;
                }
            }
        }
    }
}
