/*
 * Runs a two-step wizard that builds one module's JSON workflow document. Step 0 binds a dataset
 * and its variable mapping under the dict_data section. Step 1 builds the settings section (lloq,
 * concentration column name and a rule list) and wraps each rule in a pane object. Every step
 * reads and writes one shared JObject, JWorkflowData, which SetInitialParams hands in; it must run
 * first, because the mapping step reads the algorithm it stores. Changing or clearing the dataset
 * once settings exist asks for confirmation and drops the settings section, so step 1 rebuilds it.
 * Before a model is built, the sort and carry lists are reordered, the document is saved into the
 * project archive, and mapping and service validation run.
 */
using CommonServiceLocator;
using CookComputing.XmlRpc;
using GalaSoft.MvvmLight.Command;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Startup.Localization.Languages;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NGettext.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Telerik.Windows.Controls;

namespace DravoLio.ViewModels
{
    public class ModuleImportDocument_BQLViewModel : ViewModelBase, IModuleImportDocument_Module
    {
        /// <summary>
        /// Top-level keys of JWorkflowData: dict_data holds the dataset id and variable mapping,
        /// and settings holds the step-1 options and rules.
        /// </summary>
        public const string DICT_DATA = "dict_data";
        public const string SETTINGS = "settings";

        public ModuleImportDocument_BQLViewModel()
        {
            Init();
            InitCommand();
        }

        #region Property
        private IModuleImportDocument_BQLService service = ServiceLocator.Current.GetInstance<IModuleImportDocument_BQLService>();
        /// <summary>
        /// Exposed through PaneKeyList; it holds exactly the two section keys, in wizard order.
        /// </summary>
        private List<string> _paneKeyList = new List<string>() { DICT_DATA, SETTINGS };

        private string _moduleName = "";
        private WorkflowPojo _selectedWorkflowPojo;

        private Algorithm _algorithm;

        /// <summary>
        /// One-time guards for NextHandler: each step's content is built only on the first pass.
        /// CleanSettingExceptData resets HasSetSettings so the settings step is rebuilt after the
        /// dataset changes.
        /// </summary>
        private bool HasSetDataset = false;
        private bool HasSetSettings = false;
        private string _dataSourcePrompt;

        //Dataset Mapping Variables
        private Dictionary<string, ObservableCollection<RadioInfo>> _defaultHorizontalradioInfosDic = new Dictionary<string, ObservableCollection<RadioInfo>>();
        /// <summary>
        /// Radio options per mapping key, filled once per key by InitMapParams and handed to the
        /// mapping helper in SetDataset.
        /// </summary>
        private ObservableCollection<RadioInfo> _defaultHorizontalradioInfos = new ObservableCollection<RadioInfo>();
        /// <summary>
        /// Dataset or result node passed to SetInitialParams; it is consumed and set to null the
        /// first time NextHandler leaves step 0.
        /// </summary>
        private ProjectPojo _initialDatasetpojo;

        public RelayCommand SelectDataCommand { get; set; }
        public RelayCommand CleanDataCommand { get; set; }

        //Models that two side bars are in need
        private ObservableCollection<MappingItemObject> _mappingDataItemPanes = new ObservableCollection<MappingItemObject>();
        private ObservableCollection<ModuleMapParam> _moduleDataMapParams = new ObservableCollection<ModuleMapParam>();

        public string DataSourcePrompt
        {
            get
            {
                return _dataSourcePrompt;
            }
            set
            {
                if (_dataSourcePrompt != value)
                {
                    _dataSourcePrompt = value;

                    OnPropertyChanged("DataSourcePrompt");
                }
            }
        }

        public ObservableCollection<ModuleMapParam> ModuleDataMapParams
        {
            get
            {
                return _moduleDataMapParams;
            }
            set
            {
                _moduleDataMapParams = value;
                OnPropertyChanged("ModuleDataMapParams");
            }
        }

        public ObservableCollection<MappingItemObject> MappingDataItemPanes
        {
            get
            {
                return _mappingDataItemPanes;
            }
            set
            {
                if (_mappingDataItemPanes != value)
                {
                    _mappingDataItemPanes = value;
                    OnPropertyChanged("MappingDataItemPanes");
                }
            }
        }

        #endregion
        private void Init()
        {
        }

        private void InitCommand()
        {
            SelectDataCommand = new RelayCommand(SelectDataHandler);
            CleanDataCommand = new RelayCommand(CleanDataHandler);
        }
        /// <summary>
        /// Only SetInitialParams replaces this object; every other method edits it in place, so
        /// bound views and the save path all see the same instance.
        /// </summary>
        public JObject JWorkflowData
        {
            get;
            private set;
        }

        public ModuleImportDocumentViewModel DocumentViewModel
        {
            get;
            set;
        }

        public List<string> PaneKeyList
        {
            get
            {
                return _paneKeyList;
            }
        }

        /// <summary>
        /// Always reports Data, and MakeModel passes this to the UI update helper.
        /// </summary>
        public ModuleType ModuleType
        {
            get
            {
                return ModuleType.Data;
            }
        }

        public WorkflowPojo GetWorkflowPojo()
        {
            return _selectedWorkflowPojo;
        }

        #region QP
        /// <summary>
        /// Sets both the formatting culture and the UI culture of the calling thread to the
        /// configured language, then asks the service to build the model from the project archive
        /// and this document. Any error text the service returns by ref, and any exception
        /// (including one from a null _selectedWorkflowPojo), is shown in a dialog and yields
        /// false.
        /// </summary>
        public bool MakeModel()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            string errorString = string.Empty;
            try
            {
                if (service.MakeModel(EnvironmentManager.ZipFilePath, JWorkflowData, _selectedWorkflowPojo.ID, ref errorString))
                {
                    // The service writes the workflow's results into the shared temp directory and
                    // returns them as an XML-RPC struct for the UI update that follows.
                    XmlRpcStruct results = service.BqlResultToFile(Common.AllTempDirectory, EnvironmentManager.ZipFilePath, _selectedWorkflowPojo.Results.ID, "0.00", _selectedWorkflowPojo.ID);

                    Thread.Sleep(200);

                    ModuleImportDocumentHelper.UpdateUIAfterMakeModel(_selectedWorkflowPojo, results, this, ModuleType);
                }
                else
                {
                    if (!string.IsNullOrEmpty(errorString))
                    {
                        ThrowExceptionDialog(errorString);
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                ThrowExceptionDialog(ex.Message);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Advances the wizard from currentIndex and returns the new index. The index stays the
        /// same when validation fails, and any index other than 0 or 1 passes through unchanged.
        /// Example: 1 with a required mapping unset shows a dialog and returns 1.
        /// </summary>
        public int NextHandler(int currentIndex, bool needValidate = true)
        {
            switch (currentIndex)
            {
                case 0:
                    //Dataset
                    {
                        // On the first pass only, the dataset chosen in SetInitialParams (or none,
                        // which makes SetDataset fall back to the workflow's stored data) is
                        // applied.
                        if (!HasSetDataset)
                        {
                            SetDataset(_initialDatasetpojo);

                            _initialDatasetpojo = null;

                            HasSetDataset = true;
                        }

                        currentIndex++;
                    }
                    break;
                case 1:
                    //DataMapping

                    if (!needValidate || ValidateDataMappingValue())
                    {
                        //Aggregation
                        if (!HasSetSettings)
                        {
                            SetSettings();

                            HasSetSettings = true;
                        }

                        currentIndex++;
                    }
                    break;
            }

            // Raised on every call, whether or not the step moved, so bindings to the document
            // refresh.
            OnPropertyChanged("JWorkflowData");

            return currentIndex;
        }

        public void ResetIdByResourceDic(Dictionary<string, string> resourceDic)
        {
        }

        /// <summary>
        /// Saves only once the document has a non-empty model_code. The file is named after the
        /// current workflow's ID while that workflow is still in the project explorer; otherwise it
        /// gets a fresh GUID. Example: ID "abc" writes "abc.masjson" to the temp directory and
        /// stores it in the archive as "data/abc.masjson".
        /// </summary>
        public void SaveHandler()
        {
            if (JWorkflowData != null && JWorkflowData["model_code"] != null && !string.IsNullOrEmpty(JWorkflowData["model_code"].ToString()))
            {
                //SaveWorkflowNode
                string newID = System.Guid.NewGuid().ToString();
                string workflowFileName;
                if (_selectedWorkflowPojo != null && ProjectExplorer.FindWorkflowPojoById(_selectedWorkflowPojo.ID) != null)
                {
                    workflowFileName = _selectedWorkflowPojo.ID + ".masjson";
                }
                else
                {
                    workflowFileName = newID + ".masjson";
                }

                string workflowFilePath = Common.AllTempDirectory + workflowFileName;

                File.WriteAllText(workflowFilePath, JsonConvert.SerializeObject(JWorkflowData));

                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, workflowFilePath, "data/" + workflowFileName);

                // The "data-value" entry records the bound dataset id on the workflow node;
                // SetDataset reads the same key back from ResourcesDic when it reopens the
                // workflow.
                Dictionary<string, string> resourceDic = new Dictionary<string, string>();

                if (JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]).ContainsKey("data_id") &&
                    !string.IsNullOrEmpty(JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]["data_id"].ToString()))
                {
                    string resourceId = JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]["data_id"].ToString();

                    resourceDic.Add("data-value", resourceId);
                }

                // _selectedWorkflowPojo is passed by ref, so the helper can replace it with the
                // saved node.
                ModuleImportDocumentHelper.UpdateWorkflowNode(workflowFileName, ref _selectedWorkflowPojo, resourceDic, _algorithm, this);
            }
        }

        /// <summary>
        /// Set Dataset By Resource From ProjectExplorer Or Result
        /// </summary>
        /// <param name="projectPojo"></param>
        public void SetExternalDataset(ProjectPojo projectPojo, ModuleDataImportListViewModel.ImportMode improtMode)
        {
            // Only the Data import mode is acted on; every other mode is ignored.
            if (improtMode == ModuleDataImportListViewModel.ImportMode.Data)
            {
                SetDataset(projectPojo);
            }
        }

        /// <summary>
        /// Must run before NextHandler: it stores the shared document and the algorithm whose
        /// ModuleMapDic InitMapParams reads. A Workflow node becomes the workflow being edited, and
        /// a Dataset or Result node is held for step 0; any other node type is ignored.
        /// </summary>
        public void SetInitialParams(Algorithm algorithm, JObject jObject, ModuleImportDocumentViewModel documentViewModel, ProjectPojo exteranlPojo = null)
        {
            this.JWorkflowData = jObject;
            //Reset DocumentViewmodel
            this.DocumentViewModel = documentViewModel;

            //ModuleName
            _moduleName = Common.ModuleHashDic[algorithm.Key];

            this._algorithm = algorithm;

            //Find ProjectPojo
            if (exteranlPojo != null)
            {
                switch (exteranlPojo.NodeType)
                {
                    case ProjectPojo.ProjectNodeType.Workflow:
                        _selectedWorkflowPojo = (WorkflowPojo)exteranlPojo;
                        break;
                    case ProjectPojo.ProjectNodeType.Dataset:
                    case ProjectPojo.ProjectNodeType.Result:
                        _initialDatasetpojo = exteranlPojo;
                        break;
                }
            }
        }

        /// <summary>
        /// Puts the sort and carry lists into the order of the mapping panes, or creates them empty
        /// if missing. It then saves the document, whatever the outcome of the validation that
        /// follows. Mapping validation runs before the service check, and the service is not called
        /// when a required mapping is unset.
        /// </summary>
        public bool ValidateParamsBeforeMakeModel()
        {
            if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names"))
            {
                //var_sort
                if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
                {
                    string[] sortVariables = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();

                    SortByDataMappingItems(ref sortVariables, MappingDataItemPanes);

                    JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray(sortVariables);
                }
                else
                {
                    JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray();
                }

                //var_carry
                if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("carry"))
                {
                    string[] carryVariables = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["carry"]).Values<string>().ToArray();

                    SortByDataMappingItems(ref carryVariables, MappingDataItemPanes);

                    JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray(carryVariables);
                }
                else
                {
                    JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray();
                }
            }

            SaveHandler();

            //Validate dataset mapping value does not repeat
            if (!ValidateDataMappingValue() || !ValidateModel())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validate model and retun errors
        /// </summary>
        private bool ValidateModel()
        {
            try
            {
                string errorString = string.Empty;

                // The service checks the document against the project archive and returns error
                // text through the ref string. Empty text on failure gives false without a dialog.
                if (service.ValidateModelData(EnvironmentManager.ZipFilePath, JWorkflowData, ref errorString))
                {
                    return true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(errorString))
                    {
                        ThrowExceptionDialog(errorString);
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                ThrowExceptionDialog(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Rebuilds sort in pane order and keeps only IDs that some pane has. Example: sort
        /// ["b","x","a"] with panes a, b, c becomes ["a","b"], so "x" is dropped.
        /// </summary>
        private void SortByDataMappingItems(ref string[] sort, ObservableCollection<MappingItemObject> mappingItemObjects)
        {
            List<string> sortedVariables = new List<string>();

            foreach (MappingItemObject mappingItemObject in mappingItemObjects)
            {
                if (sort.Contains(mappingItemObject.ID))
                {
                    sortedVariables.Add(mappingItemObject.ID);
                }
            }

            sort = sortedVariables.ToArray();
        }

        #endregion

        #region Dataset Methods
        /// <summary>
        /// With a new dataset, asks for confirmation when settings exist and stops if the user
        /// declines. It then picks the source in this order: the given dataset; the workflow's
        /// recorded "data-value" when it differs from the stored data_id; the stored data_id when
        /// reopening. When no dataset is found it returns before touching the prompt or panes.
        /// </summary>
        public void SetDataset(ProjectPojo newDatasetPojo = null)
        {
            if (this.JWorkflowData == null)
            {
                return;
            }
            //Change dataset
            if (newDatasetPojo != null)
            {
                if (ValidateDataRadioChangeHander())
                {
                    CleanSettingExceptData();
                }
                else
                {
                    return;
                }
            }

            // Must come before the branches below, which cast dict_data to JObject and read
            // data_id from it.
            InitDatasetJObject();

            InitMapParams("data", null, this.ModuleDataMapParams);

            //Init By Resource Or Workflow
            ProjectPojo dataProjectPojo = null;
            if (newDatasetPojo != null)
            {
                dataProjectPojo = newDatasetPojo;
            }
            else if (_selectedWorkflowPojo != null && _selectedWorkflowPojo.ResourcesDic != null &&
                _selectedWorkflowPojo.ResourcesDic.ContainsKey("data-value") &&
                ((JObject)JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]).ContainsKey("data_id") &&
                _selectedWorkflowPojo.ResourcesDic["data-value"] != ((JValue)JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]["data_id"]).ToString())
            {
                dataProjectPojo = ProjectExplorer.FindProjectPojoById(_selectedWorkflowPojo.ResourcesDic["data-value"]);

                if (dataProjectPojo != null)
                {
                    // The workflow's recorded dataset replaces a different stored one, so the old
                    // variable mapping no longer applies and is cleared.
                    JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]["dict_var_names"] = new JObject();
                    JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]["data_id"] = dataProjectPojo.ID;
                }
            }
            //reOpen
            else if (((JObject)JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]).ContainsKey("data_id"))
            {
                dataProjectPojo = ProjectExplorer.FindProjectPojoById(((JObject)JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA])["data_id"].ToString());
            }

            if (dataProjectPojo == null)
            {
                return;
            }
            JObject resultJObject = (JObject)JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA];
            // A stored data_id that differs from the chosen dataset's ID means the saved mapping
            // refers to other columns, so it is reset.
            if (resultJObject["data_id"] != null && resultJObject["data_id"].ToString() != dataProjectPojo.ID)
            {
                resultJObject["dict_var_names"] = new JObject();
            }

            //Init Prompt
            DataSourcePrompt = Translation._("来源") + ": " + ModuleImportDocumentHelper.GetSourcePromptOfProjectPojo(dataProjectPojo);

            // The helper fills the mapping panes for the chosen dataset, writes mappings into
            // resultJObject, and calls ValidateDataRadioChangeHander when a radio choice changes.
            ModuleImportDocumentHelper.InitMappingDoseItemPanes(dataProjectPojo.ID, "data", ref resultJObject, ModuleDataMapParams, MappingDataItemPanes, ValidateDataRadioChangeHander, _defaultHorizontalradioInfosDic, ModuleAutoMappingHelper.MapKey.Default);

            // data_id is written last, so the comparison above still sees the previous id.
            JWorkflowData[ModuleImportDocument_BQLViewModel.DICT_DATA]["data_id"] = dataProjectPojo.ID;
        }

        /// <summary>
        /// Adds any missing part of dict_data → dict_var_names → sort/carry without touching parts
        /// that already exist. This also restores sort and carry after CleanSettingIncludeData
        /// empties dict_var_names.
        /// </summary>
        private void InitDatasetJObject()
        {
            if (!JWorkflowData.ContainsKey(DICT_DATA))
            {
                JWorkflowData[DICT_DATA] = new JObject();
            }

            if (!((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names"))
            {
                JWorkflowData[DICT_DATA]["dict_var_names"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
            {
                JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray();
            }
            if (!((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("carry"))
            {
                JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray();
            }
        }

        /// <summary>
        /// Fills moduleMapParams from copies of the algorithm's templates for key, only while the
        /// collection is empty, so repeated SetDataset calls add no duplicates. It does nothing
        /// when the algorithm has no entry for key.
        /// </summary>
        private void InitMapParams(string key, JObject jObject, ObservableCollection<ModuleMapParam> moduleMapParams)
        {
            if (!_algorithm.ModuleMapDic.ContainsKey(key))
            {
                return;
            }
            if (moduleMapParams.Count == 0)
            {
                foreach (ModuleMapParam param in _algorithm.ModuleMapDic[key])
                {
                    ModuleMapParam temp = param.CopySelf();

                    if (jObject != null)
                    {
                        temp.SetJsonData(jObject);
                    }

                    moduleMapParams.Add(temp.CopySelf());
                }

                //Dose Radio
                if (!_defaultHorizontalradioInfosDic.ContainsKey(key))
                {
                    _defaultHorizontalradioInfosDic[key] = new ObservableCollection<RadioInfo>();
                }

                if (_defaultHorizontalradioInfosDic[key].Count == 0)
                {
                    // One radio option per template with a non-empty Name; the name "None" gives
                    // an option with a null label.
                    foreach (ModuleMapParam param in _algorithm.ModuleMapDic[key])
                    {
                        if (param.Name != "")
                        {
                            RadioInfo radioInfo;
                            if (param.Name == "None")
                            {
                                radioInfo = new RadioInfo(null, param.Key, false);
                            }
                            else
                            {
                                radioInfo = new RadioInfo(param.Name, param.Key, false);
                            }
                            _defaultHorizontalradioInfosDic[key].Add(radioInfo);
                        }
                    }
                }

                OnPropertyChanged("ModuleDataMapParams");
            }
        }

        //View
        private bool ValidateDataRadioChangeHander(RadioInfo info = null)
        {
            bool allowChangeDataset = true;
            //判断当前面板是否有数据输入，有则进行提示
            if (this.JWorkflowData == null || !this.JWorkflowData.ContainsKey(SETTINGS))
            {
                return allowChangeDataset;
            }

            return ReadyToChangeDataset();
        }

        /// <summary>
        /// Stops at the first required mapping parameter that is unset, names it in a dialog
        /// through the mapping-header resources, and returns false.
        /// </summary>
        private bool ValidateDataMappingValue()
        {
            foreach (ModuleMapParam moduleMapParam in _moduleDataMapParams)
            {
                if (moduleMapParam.IsNecessary && !moduleMapParam.HasSet)
                {
                    ThrowExceptionDialog(string.Format(Translation._("请设定 \"{0}\""), DravoLio.Startup.Localization.Languages.MouduleMappingHeader.Resources.GetResourceByKey(moduleMapParam.Name)));

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Empties the variable mapping, blanks data_id, clears the panes and source text, and then
        /// drops the settings as well. Casting dict_var_names assumes InitDatasetJObject has
        /// already run on this document.
        /// </summary>
        private void CleanSettingIncludeData()
        {
            if (DocumentViewModel != null && DocumentViewModel.PromptPojo != null)
            {
                DocumentViewModel.PromptPojo.CleanPrompt();
            }

            if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA))
            {
                ((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).RemoveAll();

                JWorkflowData[DICT_DATA]["data_id"] = "";

                this.MappingDataItemPanes.Clear();

                DataSourcePrompt = string.Empty;
            }

            CleanSettingExceptData();
        }

        /// <summary>
        /// Removing the settings section and resetting HasSetSettings makes the next pass through
        /// step 1 rebuild the rules and options from defaults. The run button stays off until the
        /// UI update after a model build.
        /// </summary>
        private void CleanSettingExceptData()
        {
            if (DocumentViewModel != null && DocumentViewModel.PromptPojo != null)
            {
                DocumentViewModel.PromptPojo.CleanPrompt();
            }

            if (JWorkflowData != null)
            {
                if (JWorkflowData.ContainsKey(SETTINGS))
                {
                    JWorkflowData.Remove(SETTINGS);

                    //Clear UI
                    this.BqlRuleStructPojoPanes.Clear();

                    HasSetSettings = false;
                }

                OnPropertyChanged("JWorkflowData");

                this.DocumentViewModel.RunButtonEnabled = false;
            }
        }

        //Handler
        private void SelectDataHandler()
        {
            // Opens a fixed-size dialog with the data import list and gives that list's view model
            // this instance in Data mode.
            ModuleDataImportList moduleDataImportList = new ModuleDataImportList();

            DialogWindow dialogWindow = new DialogWindow()
            {
                WindowHeader = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.SelectData,
                WindowContent = moduleDataImportList,
                CanResize = ResizeMode.NoResize,
                WindowHeight = 450,
                WindowWidth = 600
            };

            ((ModuleDataImportListViewModel)moduleDataImportList.DataContext).SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.Data);

            OpenWindow(dialogWindow);
        }

        private void CleanDataHandler()
        {
            // Without settings there is nothing to lose, so everything is cleared directly.
            // Otherwise the user confirms first, and acceptance clears the dataset as well as the
            // settings.
            if (this.JWorkflowData == null || !this.JWorkflowData.ContainsKey(ModuleImportDocument_BQLViewModel.SETTINGS))
            {
                CleanSettingIncludeData();
            }
            else
            {
                ReadyToChangeDataset(true);
            }
        }

        /// <summary>
        /// The OK button clears the settings (and the dataset too when cleanDataset is true) and
        /// marks the change as allowed. Cancel leaves everything as is and yields false. The
        /// returned value is what the Closed callback has set by the time OpenConfirmDialog
        /// returns.
        /// </summary>
        private bool ReadyToChangeDataset(bool cleanDataset = false)
        {
            bool readyToChange = true;
            DialogParameters parameters = new DialogParameters
            {
                Header = Translation._("警告"),
                Content = Translation._("改变主数据设置将清空后续设置，是否继续？"),
                OkButtonContent = Translation._("继续"),
                CancelButtonContent = Translation._("还原"),
                Owner = Application.Current.MainWindow,
                Closed = (sender, e) =>
                {
                    if (e.DialogResult == true)
                    {
                        readyToChange = true;

                        if (cleanDataset)
                        {
                            CleanSettingIncludeData();
                        }
                        else
                        {
                            CleanSettingExceptData();
                        }
                    }
                    else
                    {
                        readyToChange = false;
                    }
                }
            };

            OpenConfirmDialog(parameters);

            return readyToChange;
        }
        #endregion

        #region Setting

        private ObservableCollection<BqlRuleStructPojo> _bqlRuleStructPojoPanes = new ObservableCollection<BqlRuleStructPojo>();
        
        public ObservableCollection<BqlRuleStructPojo> BqlRuleStructPojoPanes
        {
            get
            {
                return _bqlRuleStructPojoPanes;
            }
            set
            {
                if (_bqlRuleStructPojoPanes != value)
                {
                    _bqlRuleStructPojoPanes = value;
                    OnPropertyChanged("BqlRuleStructPojoPanes");
                }
            }
        }
    
        /// <summary>
        /// Reads settings.lloq.fixed. Any failure while reading, such as a missing settings
        /// section, gives true, although InitSettingsJObject creates the key as false. The setter
        /// writes and notifies only when the key is missing or its value differs.
        /// </summary>
        public bool LloqFixed
        {
            get
            {
                try
                {
                    return JWorkflowData[SETTINGS]["lloq"]["fixed"].Value<bool>();
                }
                catch
                {
                    return true;
                }
            }

            set
            {
                if (JWorkflowData[SETTINGS]["lloq"]["fixed"] == null || JWorkflowData[SETTINGS]["lloq"]["fixed"].Value<bool>() != value)
                {
                    JWorkflowData[SETTINGS]["lloq"]["fixed"] = value;
                    OnPropertyChanged("LloqFixed");
                }
            }
        }

        /// <summary>
        /// Reads settings.lloq.value as text; it falls back to an empty string when any part of the
        /// path is missing.
        /// </summary>
        public string LloqValue
        {
            get
            {
                try
                {
                    return JWorkflowData[SETTINGS]["lloq"]["value"].ToString();
                }
                catch
                {
                    return string.Empty;
                }
            }

            set
            {
                if (JWorkflowData[SETTINGS]["lloq"]["value"] == null || JWorkflowData[SETTINGS]["lloq"]["value"].ToString() != value)
                {
                    JWorkflowData[SETTINGS]["lloq"]["value"] = value;
                    OnPropertyChanged("LloqValue");
                }
            }
        }

        /// <summary>
        /// Reads settings.column_names.concentration, or "" when the path is missing; the setter
        /// writes only on a change.
        /// </summary>
        public string Concentration
        {
            get
            {
                try
                {
                    return JWorkflowData[SETTINGS]["column_names"]["concentration"].ToString();
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (JWorkflowData[SETTINGS]["column_names"]["concentration"] == null || JWorkflowData[SETTINGS]["column_names"]["concentration"].ToString() != value)
                {
                    JWorkflowData[SETTINGS]["column_names"]["concentration"] = value;
                    OnPropertyChanged("Concentration");
                }
            }
        }
        #endregion

        #region Setting
        /// <summary>
        /// Runs once per settings build, guarded by HasSetSettings, and relies on
        /// CleanSettingExceptData clearing the panes so rules are not added twice. Every pane
        /// shares one parent that holds both the rules JArray and the pane collection.
        /// </summary>
        private void SetSettings()
        {
            if (this.JWorkflowData == null)
            {
                return;
            }
            InitSettingsJObject();

            BqlRuleStructParent bqlRuleStructParent = new BqlRuleStructParent()
            {
                RuleArray = (JArray)JWorkflowData[SETTINGS]["rules"],
                BqlRuleStructurePanes = BqlRuleStructPojoPanes
            };

            foreach (JObject jObject in ((JArray)JWorkflowData[SETTINGS]["rules"]).Values<JObject>())
            {
                BqlRuleStructPojo bqlRuleStructPojo = new BqlRuleStructPojo(jObject);
                bqlRuleStructPojo.SetBqlRuleStructParent(bqlRuleStructParent);

                BqlRuleStructPojoPanes.Add(bqlRuleStructPojo);
            }
        }

        /// <summary>
        /// Adds defaults only for missing keys, so saved settings survive a reopen. The
        /// property-changed calls make bound fields re-read values that may have just been created.
        /// </summary>
        private void InitSettingsJObject()
        {
            if (!JWorkflowData.ContainsKey(SETTINGS))
            {
                JWorkflowData[SETTINGS] = new JObject();
            }

            if (!((JObject)JWorkflowData[SETTINGS]).ContainsKey("lloq"))
            {
                JWorkflowData[SETTINGS]["lloq"] = new JObject();
            }
            if (!((JObject)JWorkflowData[SETTINGS]["lloq"]).ContainsKey("fixed"))
            {
                JWorkflowData[SETTINGS]["lloq"]["fixed"] = false;
            }
            OnPropertyChanged("LloqFixed");
            if (!((JObject)JWorkflowData[SETTINGS]["lloq"]).ContainsKey("value"))
            {
                JWorkflowData[SETTINGS]["lloq"]["value"] = string.Empty;
            }
            OnPropertyChanged("LloqValue");

            if (!((JObject)JWorkflowData[SETTINGS]).ContainsKey("column_names"))
            {
                JWorkflowData[SETTINGS]["column_names"] = new JObject();
            }
            if (!((JObject)JWorkflowData[SETTINGS]["column_names"]).ContainsKey("concentration"))
            {
                // The default concentration column name is derived from the dataset's mapped
                // concentration variable, so dict_data must already be mapped. Example: mapped
                // "CONC3" gives "CONC4".
                JWorkflowData[SETTINGS]["column_names"]["concentration"] = GetNewConcentrainName(JWorkflowData[DICT_DATA]["dict_var_names"]["concentration"].ToString());
            }
            OnPropertyChanged("Concentration");

            if (!((JObject)JWorkflowData[SETTINGS]).ContainsKey("rules"))
            {
                // A new document gets one default rule, whose censor column name comes from the
                // current mapping panes.
                JWorkflowData[SETTINGS]["rules"] = new JArray();

                JObject properties = new JObject();

                // The chained indexers on properties below are read after the BqlRuleStructPojo
                // constructor has run on that object.
                BqlRuleStructPojo temp = new BqlRuleStructPojo(properties);

                properties["replacements"]["options"]["censor_column_names"] = GetNewCensorName(MappingDataItemPanes);
                ((JArray)JWorkflowData[SETTINGS]["rules"]).Add(properties);
            }
        }

        /// <summary>
        /// Derives the next name from a conc/CONC name with optional trailing digits. Examples:
        /// "conc" → "conc1", "CONC3" → "CONC4". A name that does not match, such as "Conc" or
        /// "dose", gives "conc".
        /// </summary>
        private string GetNewConcentrainName(string source)
        {
            Regex conRegex = new Regex("^(conc|CONC)\\d*$");
            Regex numberRegex = new Regex("\\d+");
            Regex variableNameRegex = new Regex("(conc|CONC)");

            if (conRegex.IsMatch(source))
            {
                Match numberMatch = numberRegex.Match(source);

                Match variableNameMatch = variableNameRegex.Match(source);
                // With no digits, the failed number match has an empty Value, which selects the
                // "1" suffix.
                if (string.IsNullOrEmpty(numberMatch.Value))
                {
                    return variableNameMatch.Value + "1";
                }
                else
                {
                    return variableNameMatch.Value + (Int32.Parse(numberMatch.Value) + 1).ToString();
                }
            }
            else
            {
                return "conc";
            }
        }

        /// <summary>
        /// The first pane whose ID is censor/CENSOR with optional digits decides the name. Example:
        /// panes "ID", "censor2", "censor5" give "censor3". With no such pane the result is
        /// "censor".
        /// </summary>
        private string GetNewCensorName(ObservableCollection<MappingItemObject> mappingItemObjects)
        {
            Regex conRegex = new Regex("^(censor|CENSOR)\\d*$");
            Regex numberRegex = new Regex("\\d+");
            Regex variableNameRegex = new Regex("(censor|CENSOR)");

            foreach (MappingItemObject mappingItemObject in mappingItemObjects)
            {
                if (conRegex.IsMatch(mappingItemObject.ID))
                {
                    Match numberMatch = numberRegex.Match(mappingItemObject.ID);

                    Match variableNameMatch = variableNameRegex.Match(mappingItemObject.ID);
                    if (string.IsNullOrEmpty(numberMatch.Value))
                    {
                        return variableNameMatch.Value + "1";
                    }
                    else
                    {
                        return variableNameMatch.Value + (Int32.Parse(numberMatch.Value) + 1).ToString();
                    }
                }
            }
            return "censor";
        }
        #endregion

        public void SetStratifyVariables(string[] stratifyVariables, ModuleSelectStratifyVariableListViewModel.VariableType variableType)
        {
        }
    }
}
