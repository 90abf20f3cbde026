/*
 * Runs a four-step import wizard for an NCA-type module and builds one shared JSON document,
 * JWorkflowData, with sections for the concentration dataset, the dose table, the slope selection
 * and the settings. SetInitialParams must run first to supply the JSON, the algorithm and an
 * optional starting node. NextHandler then moves forward one step at a time, and the HasSet flags
 * make sure each section is filled only once. Dose and slope tables are temporary CSV files: the
 * NCA service generates them, two CsvGridView fields edit them, and SaveHandler copies them into
 * the project archive together with the JSON. Changing the main dataset after the dose step clears
 * all later sections, and MakeModel sends the saved document to the service to compute and load
 * results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NGettext.Wpf;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using DravoLio.Views;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Services;
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.Utilities.Handlers;
using DravoLio.Startup.Localization.Languages.ModuleImport;
using MappingHeaderResources = DravoLio.Startup.Localization.Languages.MouduleMappingHeader.Resources;
using System.Globalization;
using CommonServiceLocator;
using System.Threading;
using CookComputing.XmlRpc;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels {
    /// <summary>
    /// NCA模块导入
    /// </summary>
    public class ModuleImportDocument_NCAViewModel : ViewModelBase, IModuleImportDocument_Module {

        /// <summary>
        /// 模块索引键值
        /// </summary>
        public List<string> PaneKeyList
        {
            // Returns the live list instance, not a copy, so a caller that edits it changes the
            // keys this view model reports. The four keys name the top-level sections of
            // JWorkflowData in wizard order: data, dose, slope selector, then settings.
            get
            {
                return _paneKeyList;
            }
        }

        /// <summary>
        /// 模块类型
        /// </summary>
        public ModuleType ModuleType
        {
            get
            {
                // Always NCA, whichever of the mapped algorithm keys was passed to
                // SetInitialParams. MakeModel passes this value to the helper that refreshes the
                // UI after results are produced.
                return ModuleType.NCA;
            }
        }
        
        /// <summary>
        /// 键值常量： dict_data
        /// </summary>
        public const string DICT_DATA = "dict_data";

        /// <summary>
        /// 键值常量： dict_data_dose
        /// </summary>
        public const string DICT_DATA_DOSE = "dict_data_dose";

        /// <summary>
        /// 键值常量： dict_data_slope_selector
        /// </summary>
        public const string DICT_DATA_SLOPE_SELECTOR = "dict_data_slope_selector";

        /// <summary>
        /// 键值常量： dict_setting_params
        /// </summary>
        public const string DICT_SETTING_PARAMS = "dict_setting_params";

        /// <summary>
        /// 模块工作状态json数据源
        /// </summary>
        public JObject JWorkflowData { get; private set; }

        /// <summary>
        /// 当前算法
        /// </summary>
        private Algorithm _algorithm;

        /// <summary>
        /// 当前工作流节点
        /// </summary>
        private WorkflowPojo _selectedWorkflowPojo;

        /// <summary>
        /// 初始数据集节点
        /// </summary>
        private ProjectPojo _initialDatasetpojo;

        /// <summary>
        /// 当前模块窗口所在的文档视图
        /// </summary>
        public ModuleImportDocumentViewModel DocumentViewModel { get; set; }

        /// <summary>
        /// 模块索引键值集合
        /// </summary>
        private List<string> _paneKeyList = new List<string> { DICT_DATA, DICT_DATA_DOSE, DICT_DATA_SLOPE_SELECTOR, DICT_SETTING_PARAMS };

        /// <summary>
        /// 给药方式映射
        /// </summary>
        private static readonly Dictionary<string, string> _adminMethodDic = new Dictionary<string, string> {
            { "-2256451426975163961", "iv-bolus" }, 
            { "8759426556715286858", "iv-infusion"}, 
            { "7465213517871810232", "extravascular"} };

        private List<string> _deleteFiles = new List<string>();

        /// <summary>
        /// 模块名
        /// </summary>
        private string _moduleName;
        /// <summary>
        /// 给药方式
        /// </summary>
        private string _adminMethod = "";

        /// <summary>
        /// 服务接口定义
        /// </summary>

        private IModuleImportDocument_NCAService service = ServiceLocator.Current.GetInstance<IModuleImportDocument_NCAService>();

        /// <summary>
        /// 默认单选项缓存集合
        /// </summary>
        private Dictionary<string, ObservableCollection<RadioInfo>> _defaultHorizontalradioInfosDic = new Dictionary<string, ObservableCollection<RadioInfo>>();

        /// <summary>
        /// 命令
        /// </summary>
        public RelayCommand SelectDataCommand { get; set; }

        public RelayCommand CleanDataCommand { get; set; }

        /// <summary>
        /// Column panes built from the concentration dataset. Their order is the reference order
        /// that SortByDataMappingItems uses to reorder sort, carry and stratification lists, and
        /// SetDataset refills them through the mapping helper.
        /// </summary>
        private ObservableCollection<MappingItemObject> _mappingDataItemPanes = new ObservableCollection<MappingItemObject>();

        /// <summary>
        /// Shared by every instance. It is used only to append a random query value to
        /// SlopeGraphAddress, so each read produces a different address.
        /// </summary>
        private static Random _rd = new Random();

        /// <summary>
        /// Mapping parameters for the "data" section, built from the algorithm's ModuleMapDic by
        /// InitMapParams. The setter raises a change notification on every assignment, with no
        /// equality check.
        /// </summary>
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

        /// <summary>
        /// InitMapParams fills this only while it is empty. CleanSettingIncludeData resets the
        /// units on these items but keeps the items, so a dataset change keeps the same parameter
        /// objects.
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleDataMapParams = new ObservableCollection<ModuleMapParam>();

        private ObservableCollection<RadioInfo> _defaultHorizontalradioInfos = new ObservableCollection<RadioInfo>();

        /// <summary>
        /// The setter notifies only when a different collection instance is assigned. Adding or
        /// removing panes relies on ObservableCollection's own change events instead.
        /// </summary>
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

        /// <summary>
        /// The commands exist before SetInitialParams has supplied JWorkflowData, so they can be
        /// bound at once. The clean and dose-variable handlers check for a null document
        /// themselves.
        /// </summary>
        public ModuleImportDocument_NCAViewModel()
        {
            Init();
            InitCommand();
        }

        private void Init()
        {
        }

        /// <summary>
        /// DoseCommand starts on SelectDoseVariablesHandler, which matches the input-mode label
        /// held in _doseCommandPrompt. The DoseMode setter later replaces it with SelectDoseHandler
        /// whenever import mode is chosen.
        /// </summary>
        private void InitCommand()
        {
            SelectDataCommand = new RelayCommand(SelectDataHandler, false);
            CleanDataCommand = new RelayCommand(CleanDataHandler, false);
            DoseCommand = new RelayCommand(SelectDoseVariablesHandler, false);
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="algorithm">算法</param>
        /// <param name="jObject">Json数据源</param>
        /// <param name="documentViewModel">文档视图模型</param>
        /// <param name="exteranlPojo">外部数据源</param>
        public void SetInitialParams(Algorithm algorithm, JObject jObject, ModuleImportDocumentViewModel documentViewModel, ProjectPojo exteranlPojo = null)
        {
            // Stores a reference, not a copy. Every later step edits this same JObject, so the
            // caller's object reflects all wizard changes.
            this.JWorkflowData = jObject;
            this.DocumentViewModel = documentViewModel;

            // Both lookups use the indexer with algorithm.Key. An algorithm missing from either
            // dictionary throws KeyNotFoundException before _algorithm is stored, and the instance
            // is left partly initialised.
            this._adminMethod = _adminMethodDic[algorithm.Key];
            this._moduleName = Common.ModuleHashDic[algorithm.Key];
            this._algorithm = algorithm;

            // A Workflow node means an existing workflow is being reopened, and SaveHandler will
            // reuse its ID as the file name. A Dataset or Result node is only kept until step 0 of
            // NextHandler hands it to SetDataset. Any other node type is ignored.
            if (exteranlPojo != null)
            {
                switch (exteranlPojo.NodeType)
                {
                    case ProjectPojo.ProjectNodeType.Workflow:
                        this._selectedWorkflowPojo = (WorkflowPojo)exteranlPojo;
                        break;
                    case ProjectPojo.ProjectNodeType.Dataset:
                    case ProjectPojo.ProjectNodeType.Result:
                        this._initialDatasetpojo = exteranlPojo;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 根据资源字典重新识别JSON的引用ID
        /// </summary>
        /// <param name="resourceDic">资源ID字典</param>
        public void ResetIdByResourceDic(Dictionary<string, string> resourceDic)
        {
            // The resource keys match those SaveHandler puts into dataReference ("data-value",
            // "dose-value", "slope-selector"), so a dictionary built there maps straight back onto
            // the sections. Each section is rewritten only when both the section and its key
            // exist. For example, a dictionary holding only "dose-value" changes the dose
            // section's data_id and nothing else.
            if (this.JWorkflowData == null || resourceDic == null)
            {
                return;
            }

            if (this.JWorkflowData.ContainsKey(DICT_DATA) && resourceDic.ContainsKey("data-value"))
            {
                this.JWorkflowData[DICT_DATA]["data_id"] = resourceDic["data-value"];
            }

            if (this.JWorkflowData.ContainsKey(DICT_DATA_DOSE) && resourceDic.ContainsKey("dose-value"))
            {
                this.JWorkflowData[DICT_DATA_DOSE]["data_id"] = resourceDic["dose-value"];
            }

            if (this.JWorkflowData.ContainsKey(DICT_DATA_SLOPE_SELECTOR) && resourceDic.ContainsKey("slope-selector"))
            {
                this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["data_id"] = resourceDic["slope-selector"];
            }
        }

        #region 保存

        /// <summary>
        /// Returns null until a workflow node was passed to SetInitialParams or SaveHandler
        /// obtained one from UpdateWorkflowNode through its ref argument.
        /// </summary>
        public WorkflowPojo GetWorkflowPojo()
        {
            return this._selectedWorkflowPojo;
        }

        /// <summary>
        /// Does nothing unless model_code is present and non-empty. The order is: write the JSON to
        /// the temp directory and into the archive, save and copy the dose and slope CSVs, collect
        /// the data references, update the workflow node, and only then apply the queued archive
        /// deletions.
        /// </summary>
        public void SaveHandler()
        {
            if (JWorkflowData != null && JWorkflowData["model_code"] != null && !string.IsNullOrEmpty(JWorkflowData["model_code"].ToString()))
            {
                // A fresh GUID name is used when there is no workflow yet or its ID is no longer
                // found in the project explorer. Otherwise the existing workflow ID is reused, so
                // repeated saves overwrite data/<ID>.masjson instead of adding new entries.
                string key = Guid.NewGuid().ToString();
                string filename;
                if (_selectedWorkflowPojo == null || ProjectExplorer.FindWorkflowPojoById(_selectedWorkflowPojo.ID) == null)
                {
                    filename = key + ".masjson";
                }
                else
                {
                    filename = _selectedWorkflowPojo.ID + ".masjson";
                }
                // The temporary copy and the archive entry share the same file name. SaveFile
                // copies it to the data folder inside the project archive given by
                // EnvironmentManager.ZipFilePath.
                File.WriteAllText(Common.AllTempDirectory + filename, JsonConvert.SerializeObject(JWorkflowData));
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, Common.AllTempDirectory + filename, "data/" + filename);


                // In input mode the grid is written to its CSV before the copy, so table edits
                // reach the archive. In import mode the dose comes from a project dataset instead,
                // so the archive entry of any earlier generated dose CSV is queued for deletion.
                if (DoseMode == DoseImportMode.InputMode && !string.IsNullOrEmpty(DoseCsvFile) && File.Exists(DoseCsvFile))
                {
                    DoseCsvGridView.SaveCsvFile();
                    XmlRpcHandler.GetUtilsProxy().CopyDataIntoMasproj(Path.GetDirectoryName(DoseCsvFile), EnvironmentManager.ZipFilePath, Path.GetFileNameWithoutExtension(DoseCsvFile), Path.GetExtension(DoseCsvFile));
                }
                else if (DoseMode == DoseImportMode.ImportMode && !string.IsNullOrEmpty(DoseCsvFile) && File.Exists(DoseCsvFile))
                {
                    _deleteFiles.Add("data/" + Path.GetFileName(DoseCsvFile));
                }

                // In graph mode the table is first regenerated from the chart selection by
                // MakeOrUpdateForm, so the ranges picked on the graph are what gets stored.
                if (SlopeMode == SlopeMode.GraphMode && !string.IsNullOrEmpty(_slopeCsvFile) && File.Exists(_slopeCsvFile))
                {
                    MakeOrUpdateForm();
                    SlopeCsvGridView.CsvFilePath = _slopeCsvFile;
                    SlopeCsvGridView.SaveCsvFile();
                }

                // Runs in either slope mode. In graph mode the grid was just saved above, so it is
                // saved a second time before the file is copied into the archive.
                if (!string.IsNullOrEmpty(SlopeCsvFile) && File.Exists(SlopeCsvFile))
                {
                    SlopeCsvGridView.SaveCsvFile();
                    XmlRpcHandler.GetUtilsProxy().CopyDataIntoMasproj(Path.GetDirectoryName(SlopeCsvFile), EnvironmentManager.ZipFilePath, Path.GetFileNameWithoutExtension(SlopeCsvFile), Path.GetExtension(SlopeCsvFile));
                }
                
                // Only non-empty data_id values become references. They use the same keys that
                // ResetIdByResourceDic reads, so the node's resources can later be mapped back
                // onto the document.
                Dictionary<string, string> dataReference = new Dictionary<string, string>();
                if (JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA]["data_id"].ToString()))
                {
                    string data_value = JWorkflowData[DICT_DATA]["data_id"].ToString();
                    dataReference.Add("data-value", data_value);
                }

                if (JWorkflowData.ContainsKey(DICT_DATA_SLOPE_SELECTOR) && ((JObject)JWorkflowData[DICT_DATA_SLOPE_SELECTOR]).ContainsKey("data_id") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["data_id"].ToString()))
                {
                    dataReference.Add("slope-selector", JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["data_id"].ToString());
                }

                if (JWorkflowData.ContainsKey(DICT_DATA_DOSE) && ((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("data_id") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString()) && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString()))
                {
                    dataReference.Add("dose-value", JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString());
                }
                // _selectedWorkflowPojo is passed by ref, so the helper can replace it. Once it
                // holds a node that the project explorer can find, later saves take the reuse
                // branch above and keep the same file name.
                ModuleImportDocumentHelper.UpdateWorkflowNode(filename, ref _selectedWorkflowPojo, dataReference, _algorithm, this);
                // Deletions run after the node update, and the list is cleared afterwards, so each
                // queued entry is removed only once.
                foreach (string targetfile in _deleteFiles)
                {
                    ProjectHelper.GetInstance().DeleteFile(EnvironmentManager.ZipFilePath, targetfile);
                }
                _deleteFiles.Clear();
            }
        }
        #endregion

        #region 下一步
        /// <summary>
        /// 下一步处理函数
        /// </summary>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        public int NextHandler(int currentIndex, bool needValidate = true)
        {
            // Each step validates the page being left (unless needValidate is false), initialises
            // the next section once, and returns the new index. A failed validation returns the
            // same index, for example index 1 with an unset required mapping shows a dialog and
            // returns 1. Step 0 never validates, and indexes above 3 are returned unchanged.
            switch (currentIndex)
            {
                case 0:
                    // The HasSet flags limit each initialisation to the first pass.
                    // CleanSettingExceptData resets the dose, slope and settings flags, so those
                    // sections are rebuilt after a dataset change, while HasSetDataset stays set.
                    if (!HasSetDataset)
                    {
                        // The initial dataset node is used once and then dropped. A null node
                        // makes SetDataset fall back to the workflow's "data-value" resource or to
                        // the stored data_id.
                        this.SetDataset(this._initialDatasetpojo);
                        this._initialDatasetpojo = null;
                        HasSetDataset = true;
                    }
                    currentIndex++;
                    break;
                case 1:
                    if (!needValidate || this.ValidateDataMappingValue())
                    {
                        if (!HasSetDose) {
                            // SetDose must come before MakeNewFileDose. It creates the dose
                            // section and sets DoseMode, and MakeNewFileDose reads both when
                            // deciding whether to write the generated file into the section.
                            this.SetDose(null);
                            MakeNewFileDose();
                            HasSetDose = true;
                        }
                        currentIndex++;
                    }
                    break;
                case 2:
                    if (!needValidate || this.ValidateNewFileDose())
                    {
                        if (!HasSetSlope)
                        {
                            // The CSV and the chart are produced before SetSlope, because SetSlope
                            // reads the header row of SlopeCsvFile to record the start, end and
                            // exclusion column names.
                            MakeNewFileSlope();
                            SetSlope();
                            HasSetSlope = true;
                        }
                        currentIndex++;
                    }
                    break;
                case 3:
                    if (!needValidate || this.ValidateNewFileSlope())
                    {
                        if (!HasSetSettings)
                        {
                            SetSettings();
                            HasSetSettings = true;
                        }
                        currentIndex++;
                    }
                    break;
                default:
                    break;
            }
            // Raised on every call, even when validation kept the index unchanged.
            OnPropertyChanged("JWorkflowData");
            return currentIndex;
        }
        #endregion

        #region 外部导入数据集

        /// <summary>
        /// importMode is the mode that SelectDataHandler or SelectDoseHandler passed to the import
        /// list through SetTargetViewModel. Data goes to SetDataset, which may ask for
        /// confirmation, and DoseOrSlope goes to SetDose. Any other value is ignored.
        /// </summary>
        public void SetExternalDataset(ProjectPojo projectPojo, ModuleDataImportListViewModel.ImportMode importMode)
        {
            switch (importMode)
            {
                case ModuleDataImportListViewModel.ImportMode.Data:
                    this.SetDataset(projectPojo);
                    break;
                case ModuleDataImportListViewModel.ImportMode.DoseOrSlope:
                    this.SetDose(projectPojo);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 生成Model

        /// <summary>
        /// 校验模型数据
        /// </summary>
        /// <returns></returns>
        private bool ValidateModel()
        {
            // Both grids are written to their CSV files first, so the service validates what is
            // currently on screen. The view must already have assigned both grid fields, because
            // these calls sit outside the try block.
            this.DoseCsvGridView.SaveCsvFile();
            this.SlopeCsvGridView.SaveCsvFile();
            try
            {
                string message = string.Empty;
                // A false result with an empty message fails without any dialog. An exception
                // thrown by the service is shown with its message and also counts as a failure.
                if (this.service.ValidateModelData(EnvironmentManager.ZipFilePath, this.JWorkflowData, ref message))
                {
                    return true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        ThrowExceptionDialog(message);
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
                return false;
            }
        }

        /// <summary>
        /// 生成模型前校验参数
        /// </summary>
        public bool ValidateParamsBeforeMakeModel()
        {
            // Before validating, the sort and carry lists are put into pane order, and ids with no
            // pane are dropped. For example, sort [c, a, x] with panes a, b, c becomes [a, c]. A
            // missing carry list becomes an empty array, so the service always receives that key
            // when variable names exist.
            if (JWorkflowData != null)
            {
                string[] temp;
                if (JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names"))
                {
                    if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
                    {
                        temp = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();
                        SortByDataMappingItems(ref temp, MappingDataItemPanes);
                        JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray(temp);
                    }

                    if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("carry"))
                    {
                        temp = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["carry"]).Values<string>().ToArray();
                        SortByDataMappingItems(ref temp, MappingDataItemPanes);
                        JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray(temp);
                    }
                    else
                    {
                        JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray();
                    }
                }
                // When the dose section's `dict_var_names` has no sort list, it inherits the
                // concentration dataset's sort list.
                if (JWorkflowData.ContainsKey(DICT_DATA_DOSE) && ((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("dict_var_names") && !((JObject)JWorkflowData[DICT_DATA_DOSE]["dict_var_names"]).ContainsKey("sort"))
                {
                    JWorkflowData[DICT_DATA_DOSE]["dict_var_names"]["sort"] = new JArray(((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray());
                }
            }
            // Saving comes before the checks, so the document and CSVs are written even if a check
            // then fails. The checks stop at the first failure, in wizard order: data mapping,
            // dose, slope, then the service-side model validation.
            this.SaveHandler();
            if (!ValidateDataMappingValue() || !ValidateNewFileDose() || !ValidateNewFileSlope() || !this.ValidateModel())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 产生模块数据
        /// </summary>
        public bool MakeModel()
        {
            // 确保loadlocalizedcharater时读取到正确的语言值
            Thread.CurrentThread.CurrentCulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);

            string message = string.Empty;
            try
            {
                // Needs _selectedWorkflowPojo to be set, normally by the SaveHandler call in
                // ValidateParamsBeforeMakeModel. Its ID identifies the run, and the ID of its
                // Results node tells NcaResultToFile where the results belong.
                if (this.service.MakeModel(EnvironmentManager.ZipFilePath, this.JWorkflowData, this._selectedWorkflowPojo.ID, ref message))
                {
                    XmlRpcStruct iterationResult = this.service.NcaResultToFile(Common.AllTempDirectory, EnvironmentManager.ZipFilePath, _selectedWorkflowPojo.Results.ID, "0.00", _selectedWorkflowPojo.ID);
                    // A fixed pause of 200 milliseconds separates the result export from the UI
                    // update that follows.
                    Thread.Sleep(200);
                    ModuleImportDocumentHelper.UpdateUIAfterMakeModel(this._selectedWorkflowPojo, iterationResult, this, ModuleType);
                }
                else
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        ThrowExceptionDialog(message);
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
                return false;
            }
            return true;
        }

        #endregion

        #region 公共功能

        /// <summary>
        /// The result follows pane order, not input order, and keeps only ids that have a pane.
        /// Each pane is visited once, so duplicates in the input collapse to one entry. For
        /// example, sort [t, id, z] with panes id, t, dv gives [id, t]. Empty panes always give an
        /// empty array.
        /// </summary>
        private void SortByDataMappingItems(ref string[] sort, ObservableCollection<MappingItemObject> mappingItemObjects)
        {
            List<string> tempSorts = new List<string>();
            foreach (var mappingItem in mappingItemObjects)
            {
                if (sort.Contains(mappingItem.ID))
                {
                    tempSorts.Add(mappingItem.ID);
                }
            }
            sort = tempSorts.ToArray();
        }

        #endregion

        #region 导入数据集

        /// <summary>
        /// 导入数据集提示，用于展示未建立数据连接时的数据来源
        /// </summary>
        private string _dataSourcePrompt;

        /// <summary>
        /// 获取或设置导入数据集提示，用于展示未建立数据连接时的数据来源
        /// </summary>
        public string DataSourcePrompt
        {
            get
            {
                return this._dataSourcePrompt;
            }
            set
            {
                if (this._dataSourcePrompt != value)
                {
                    this._dataSourcePrompt = value;
                    OnPropertyChanged("DataSourcePrompt");
                }
            }
        }

        /// <summary>
        /// Replays the stored data section onto the UI. It reloads the dataset when a data_id
        /// exists, copies stored units onto mapping params that have a unit slot, and then selects,
        /// in each pane whose id is mapped in dict_var_names, the radio option for that mapping
        /// key, giving it the matching param's unit.
        /// </summary>
        private void UpdateDataset(JObject jObj)
        {
            Hashtable table = new Hashtable();
            JsonHelper.JObjectToHashtable(JWorkflowData, table);

            if (table.ContainsKey(DICT_DATA))
            {
                Hashtable dictData = (Hashtable)table[DICT_DATA];
                if (dictData.ContainsKey("data_id"))
                {
                    this.SetDataset(null);
                }
                if (dictData.ContainsKey("dict_units"))
                {
                    var dictUnits = (Hashtable)dictData["dict_units"];

                    foreach (var mapItem in this._moduleDataMapParams)
                    {
                        if (mapItem.Key != "none" && mapItem.HasUnit)
                        {
                            mapItem.HasSet = true;
                            // The Hashtable indexer returns null for a missing key, so a param
                            // with no stored unit gets a null unit instead of throwing.
                            mapItem.Unit = (string)dictUnits[mapItem.Key];
                        }
                    }
                }

                if (dictData.ContainsKey("dict_var_names"))
                {
                    foreach (DictionaryEntry item in (Hashtable)dictData["dict_var_names"])
                    {
                        foreach (var mapItem in this._mappingDataItemPanes)
                        {
                            if (mapItem.ID == (string)item.Value)
                            {
                                foreach (var uv in mapItem.HorizontalRadioInfos)
                                {
                                    if (uv.Key == (string)item.Key)
                                    {
                                        foreach (var mapParam in this._moduleDataMapParams)
                                        {
                                            if (uv.Key == mapParam.Key)
                                            {
                                                uv.Unit = mapParam.Unit;
                                                break;
                                            }
                                        }
                                        uv.IsSelected = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the data section, dict_var_names and dict_units exist, so later indexer
        /// chains such as JWorkflowData[DICT_DATA]["dict_units"] never hit a missing object.
        /// Existing content is left as it is.
        /// </summary>
        private void InitDatasetJObject()
        {
            if (!this.JWorkflowData.ContainsKey(DICT_DATA))
            {
                this.JWorkflowData[DICT_DATA] = new JObject();
            }
            if (!((JObject)this.JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names"))
            {
                this.JWorkflowData[DICT_DATA]["dict_var_names"] = new JObject();
            }
            if (!((JObject)this.JWorkflowData[DICT_DATA]).ContainsKey("dict_units"))
            {
                this.JWorkflowData[DICT_DATA]["dict_units"] = new JObject();
            }
        }

        /// <summary>
        /// Builds the list only while it is empty, so repeated calls keep what the user set. The
        /// default radio options are cached once per key from templates with a non-empty name, and
        /// the name "None" gives a null label. The notification name comes from the key, for
        /// example "data" becomes ModuleDataMapParams and "dose" becomes ModuleDoseMapParams.
        /// </summary>
        private void InitMapParams(string key, JObject jObject, ObservableCollection<ModuleMapParam> moduleMapParams)
        {
            // Keys the algorithm does not define leave both the collection and the radio cache
            // untouched.
            if (!this._algorithm.ModuleMapDic.ContainsKey(key))
            {
                return;
            }
            if (moduleMapParams.Count == 0)
            {
                foreach (var mapParam in this._algorithm.ModuleMapDic[key])
                {
                    // Copying leaves the algorithm's shared templates unchanged. SetJsonData loads
                    // stored units into the first copy, and a second copy made after that is what
                    // gets added.
                    ModuleMapParam moduleMapParam = mapParam.CopySelf();
                    moduleMapParam.SetJsonData(jObject);
                    moduleMapParams.Add(moduleMapParam.CopySelf());
                }

                if (!this._defaultHorizontalradioInfosDic.ContainsKey(key))
                {
                    this._defaultHorizontalradioInfosDic[key] = new ObservableCollection<RadioInfo>();
                }

                if (this._defaultHorizontalradioInfosDic[key].Count == 0)
                {
                    foreach (var item in this._algorithm.ModuleMapDic[key])
                    {
                        if (item.Name != "")
                        {
                            RadioInfo radioInfo;
                            if (item.Name == "None")
                            {
                                radioInfo = new RadioInfo(null, item.Key, false);
                            }
                            else
                            {
                                radioInfo = new RadioInfo(item.Name, item.Key, false);
                            }
                            this._defaultHorizontalradioInfosDic[key].Add(radioInfo);
                        }
                    }
                }

                OnPropertyChanged("Module" + key.Substring(0, 1).ToUpper() + key.Substring(1) + "MapParams");
            }
        }

        /// <summary>
        /// Opens the import list in Data mode as a fixed-size 600 by 450 dialog. The selected node
        /// comes back into this view model through SetExternalDataset.
        /// </summary>
        private void SelectDataHandler()
        {
            ModuleDataImportList dataImportList = new ModuleDataImportList();
            DialogWindow dialogWindow = new DialogWindow();
            dialogWindow.WindowHeader = Resources.SelectData;
            dialogWindow.WindowContent = dataImportList;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;
            ((ModuleDataImportListViewModel)dataImportList.DataContext).SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.Data);
            OpenWindow(dialogWindow);
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        private void CleanDataHandler()
        {
            // Without a dose section there is nothing later to lose, so the data is cleared at
            // once. Otherwise the user must confirm through ReadyToChangeDataset, which then
            // clears the data along with everything after it.
            if (this.JWorkflowData == null || !this.JWorkflowData.ContainsKey(DICT_DATA_DOSE))
            {
                CleanSettingIncludeData();
                return;
            }
            ReadyToChangeDataset(true);
        }

        /// <summary>
        /// 确认是否清空后续设置
        /// </summary>
        /// <param name="cleanDataset">是否同时清除数据集</param>
        /// <returns></returns>
        private bool ReadyToChangeDataset(bool cleanDataset = false)
        {
            // result starts as true, and only the dialog's Closed callback changes it. The
            // returned value reflects the user's choice only if that callback has run by the time
            // OpenConfirmDialog returns.
            bool result = true;
            DialogParameters dialogParameters = new DialogParameters
            {
                Header = _("警告"),
                Content = _("改变主数据设置将清空后续设置，是否继续？"),
                OkButtonContent = _("继续"),
                CancelButtonContent = _("还原"),
                Owner = Application.Current.MainWindow,
                Closed = (sender, e) =>
                {
                    // Confirming clears every section after the dataset, and the dataset too when
                    // cleanDataset is true. Cancelling leaves all settings as they are and returns
                    // false.
                    if (e.DialogResult == true)
                    {
                        result = true;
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
                        result = false;
                    }
                }
            };
            OpenConfirmDialog(dialogParameters);
            return result;
        }

        /// <summary>
        /// 校验数据映射
        /// </summary>
        /// <returns></returns>
        private bool ValidateDataMappingValue()
        {
            // Only necessary params are checked. The first one that is unset, or that has a unit
            // slot with an empty-string unit, stops validation with a dialog that names it through
            // the mapping header resources. A null Unit passes the unit check, because only the
            // empty string is rejected.
            foreach (var mapParam in this._moduleDataMapParams)
            {
                if (mapParam.IsNecessary)
                {
                    if (!mapParam.HasSet)
                    {
                        ThrowExceptionDialog(string.Format(_("请设定 \"{0}\""), MappingHeaderResources.GetResourceByKey(mapParam.Name)));
                        return false;
                    }
                    if (mapParam.HasUnit && mapParam.Unit == "")
                    {
                        ThrowExceptionDialog(string.Format(_("单位缺失: {0}"), MappingHeaderResources.GetResourceByKey(mapParam.Name)));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 校验数据源改动
        /// </summary>
        /// <returns></returns>
        private bool ValidateDataRadioChangeHander(RadioInfo info = null)
        {
            // Given to the panes as RadioInfo.ValidateBeforeChangeValue and also called by
            // SetDataset. Changes pass freely until a dose section exists; after that the user
            // must confirm, and the later sections are cleared. The info argument is not read.
            bool result = true;
            if (this.JWorkflowData == null || !this.JWorkflowData.ContainsKey(DICT_DATA_DOSE))
            {
                return result;
            }
            return ReadyToChangeDataset(false);
        }

        /// <summary>
        /// Clears the data section's variable names, data id, panes, units and source prompt, then
        /// everything after it through CleanSettingExceptData. It expects dict_var_names to exist
        /// whenever the data section does, as InitDatasetJObject guarantees.
        /// </summary>
        private void CleanSettingIncludeData()
        {
            if (DocumentViewModel != null && DocumentViewModel.PromptPojo != null)
            {
                DocumentViewModel.PromptPojo.CleanPrompt();
            }

            if (this.JWorkflowData != null && this.JWorkflowData.ContainsKey(DICT_DATA))
            {
                ((JObject)this.JWorkflowData[DICT_DATA]["dict_var_names"]).RemoveAll();
                // data_id is kept as an empty string rather than removed, so the key is still
                // there for later ContainsKey checks.
                this.JWorkflowData[DICT_DATA]["data_id"] = "";
                this.MappingDataItemPanes.Clear();
                foreach (var mmp in this.ModuleDataMapParams)
                {
                    mmp.Unit = string.Empty;
                }
                this.DataSourcePrompt = string.Empty;
            }
            this.CleanSettingExceptData();
        }

        /// <summary>
        /// Removes the dose, slope and settings sections and resets their HasSet flags, so
        /// NextHandler rebuilds them. Archive copies of generated dose and slope CSVs are only
        /// queued for deletion and are removed on the next save. DocumentViewModel must be set
        /// whenever the document is non-null, because the run button is disabled through it.
        /// </summary>
        private void CleanSettingExceptData()
        {
            if (DocumentViewModel != null && DocumentViewModel.PromptPojo != null)
            {
                DocumentViewModel.PromptPojo.CleanPrompt();
            }
            if (this.JWorkflowData != null)
            {
                if (JWorkflowData.ContainsKey(DICT_DATA_DOSE))
                {
                    JWorkflowData.Remove(DICT_DATA_DOSE);
                    HasSetDose = false;

                    if (!string.IsNullOrEmpty(DoseCsvFile) && File.Exists(DoseCsvFile))
                    {
                        _deleteFiles.Add("data/" + Path.GetFileName(DoseCsvFile));
                    }

                    DoseCsvFile = string.Empty;
                    DoseSourcePrompt = string.Empty;
                    // Forgetting the selected dose node means a later switch to import mode writes
                    // an empty data_id into the dose section.
                    _selectedDosePojo = null;
                    MappingDoseItemPanes.Clear();
                    ModuleDoseMapParams.Clear();
                }

                if (JWorkflowData.ContainsKey(DICT_DATA_SLOPE_SELECTOR))
                {
                    JWorkflowData.Remove(DICT_DATA_SLOPE_SELECTOR);
                    HasSetSlope = false;

                    if (!string.IsNullOrEmpty(SlopeCsvFile) && File.Exists(SlopeCsvFile))
                    {
                        _deleteFiles.Add("data/" + Path.GetFileName(SlopeCsvFile));
                    }

                    SlopeCsvFile = string.Empty;
                }

                if (this.JWorkflowData.ContainsKey(DICT_SETTING_PARAMS))
                {
                    this.JWorkflowData.Remove(DICT_SETTING_PARAMS);
                    this.HasSetSettings = false;
                }
                this.OnPropertyChanged("JWorkflowData");
                this.DocumentViewModel.RunButtonEnabled = false;
            }
        }

        /// <summary>
        /// A non-null node is a dataset chosen by the user: the change is confirmed first, and
        /// declining leaves everything unchanged. The source is then chosen in order: the given
        /// node; the workflow's "data-value" resource when it differs from the stored data_id,
        /// which it then replaces; or the stored data_id. When nothing resolves, the section is
        /// initialised but left unmapped.
        /// </summary>
        public void SetDataset(ProjectPojo newDatasetPojo = null)
        {
            if (JWorkflowData == null)
            {
                return;
            }
            if (newDatasetPojo != null)
            {
                // 检查数据是否可更改
                if (this.ValidateDataRadioChangeHander())
                {
                    this.CleanSettingExceptData();
                }
                else
                {
                    return;
                }
            }

            InitDatasetJObject();

            InitMapParams("data", (JObject)JWorkflowData[DICT_DATA]["dict_units"], this.ModuleDataMapParams);

            ProjectPojo projectPojo = null;
            if (newDatasetPojo != null)
            {
                projectPojo = newDatasetPojo;
            }
            else if (_selectedWorkflowPojo != null && _selectedWorkflowPojo.ResourcesDic != null && _selectedWorkflowPojo.ResourcesDic.ContainsKey("data-value") && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id") && _selectedWorkflowPojo.ResourcesDic["data-value"] != JWorkflowData[DICT_DATA]["data_id"].ToString())
            {
                projectPojo = ProjectExplorer.FindProjectPojoById(_selectedWorkflowPojo.ResourcesDic["data-value"]);
                if (projectPojo != null)
                {
                    JWorkflowData[DICT_DATA]["data_id"] = projectPojo.ID;
                }
            }
            else if (((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id"))
            {
                projectPojo = ProjectExplorer.FindProjectPojoById(JWorkflowData[DICT_DATA]["data_id"].ToString());
            }
            if (projectPojo == null)
            {
                return;
            }
            JObject dict_data = (JObject)JWorkflowData[DICT_DATA];
            // Changing to a different dataset discards the old variable mappings, because column
            // ids from the previous dataset no longer apply. Reloading the same id keeps them.
            if (dict_data["data_id"] != null && dict_data["data_id"].ToString() != projectPojo.ID)
            {
                dict_data["dict_var_names"] = new JObject();
            }
            DataSourcePrompt = _("来源") + ": " + ModuleImportDocumentHelper.GetSourcePromptOfProjectPojo(projectPojo);

            // The helper builds the panes for this dataset and receives dict_data by ref. Every
            // radio change in the panes is routed through ValidateDataRadioChangeHander, so
            // remapping after the dose step asks for confirmation.
            ModuleImportDocumentHelper.InitMappingDoseItemPanes(projectPojo.ID, "data", ref dict_data, this.ModuleDataMapParams, this.MappingDataItemPanes, new RadioInfo.ValidateBeforeChangeValue(this.ValidateDataRadioChangeHander), this._defaultHorizontalradioInfosDic, ModuleAutoMappingHelper.MapKey.Default);

            // Written last, so the id comparison above still sees the previous value.
            this.JWorkflowData[DICT_DATA]["data_id"] = projectPojo.ID;
        }
        #endregion

        #region 初值

        private string _doseSourcePrompt;
        private string _doseCsvFile;
        private ProjectPojo _selectedDosePojo;

        /// <summary>
        /// Set by NextHandler after each section's first initialisation. Only the dose, slope and
        /// settings flags are reset, by CleanSettingExceptData.
        /// </summary>
        private bool HasSetDataset = false;
        private bool HasSetDose = false;
        private bool HasSetSlope = false;
        private bool HasSetSettings = false;

        /// <summary>
        /// The stratification columns of the generated dose table. They are passed to the service
        /// when the table is created, and SetStratifyVariables compares against them to skip
        /// regeneration when nothing changed.
        /// </summary>
        private string[] _doseStratifyVariables = { };

        public string DoseCommandPrompt
        {
            get
            {
                return _doseCommandPrompt;
            }
            set
            {
                if (this._doseCommandPrompt != value)
                {
                    this._doseCommandPrompt = value;
                    OnPropertyChanged("DoseCommandPrompt");
                }
            }
        }

        public RelayCommand DoseCommand
        {
            get;
            set;
        }

        public string DoseCsvFile
        {
            get
            {
                return _doseCsvFile;
            }
            set
            {
                if (this._doseCsvFile != value)
                {
                    this._doseCsvFile = value;
                    OnPropertyChanged("DoseCsvFile");
                }
            }
        }

        public DoseImportMode DoseMode
        {
            get
            {
                return _doseMode;
            }
            set
            {
                if (this._doseMode != value)
                {
                    this._doseMode = value;
                    OnPropertyChanged("DoseMode");

                    // Changing the mode swaps the command behind the dose button: import mode
                    // opens the dataset picker, and input mode opens the stratification picker.
                    // DoseCommand has no change notification of its own, so it is raised by hand.
                    if (this._doseMode == DoseImportMode.ImportMode)
                    {
                        DoseCommandPrompt = _("选择数据");
                        DoseCommand = new RelayCommand(SelectDoseHandler);
                        OnPropertyChanged("DoseCommand");
                    }
                    else
                    {
                        DoseCommandPrompt = _("选择分层");
                        DoseCommand = new RelayCommand(SelectDoseVariablesHandler);
                        OnPropertyChanged("DoseCommand");
                    }

                    // The section's data_id and variable names are replaced with the chosen mode's
                    // cached state, so switching back and forth restores each mode's mappings.
                    // Deep copies are stored, so later edits to the section do not change the
                    // caches. Input mode takes the CSV's file name as data_id only when that file
                    // exists.
                    if (this._doseMode == DoseImportMode.InputMode && !string.IsNullOrEmpty(DoseCsvFile) && File.Exists(DoseCsvFile) && JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA_DOSE))
                    {
                        this.JWorkflowData[DICT_DATA_DOSE]["data_id"] = Path.GetFileNameWithoutExtension(DoseCsvFile);
                        this.JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = JsonHelper.DeepCopy(dict_var_names_InputMode);
                    }
                    else if (this._doseMode == DoseImportMode.ImportMode && JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA_DOSE))
                    {
                        if (_selectedDosePojo != null)
                        {
                            this.JWorkflowData[DICT_DATA_DOSE]["data_id"] = _selectedDosePojo.ID;
                        }
                        else
                        {
                            // Without a chosen node, import mode writes an empty data_id.
                            // SaveHandler then leaves it out of the data references.
                            this.JWorkflowData[DICT_DATA_DOSE]["data_id"] = "";
                        }
                        this.JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = JsonHelper.DeepCopy(dict_var_names_ImportMode);
                    }
                }
            }
        }

        public ObservableCollection<ModuleMapParam> ModuleDoseMapParams
        {
            get
            {
                return _moduleDoseMapParam;
            }
            set
            {
                _moduleDoseMapParam = value;
                OnPropertyChanged("ModuleDoseMapParams");
            }
        }
        /// <summary>
        /// Per-mode caches of the dose section's variable names. The DoseMode setter copies from
        /// them on a switch, MakeNewFileDose and SetStratifyVariables fill the input-mode one, and
        /// SetDose fills the import-mode one.
        /// </summary>
        JObject dict_var_names_InputMode = new JObject();
        JObject dict_var_names_ImportMode = new JObject();

        private ObservableCollection<MappingItemObject> _mappingDoseItemPanes = new ObservableCollection<MappingItemObject>();

        private ObservableCollection<ModuleMapParam> _moduleDoseMapParam = new ObservableCollection<ModuleMapParam>();

        private ObservableCollection<RadioInfo> _defaultDoseHorizontalradioInfos = new ObservableCollection<RadioInfo>();

        public string DoseSourcePrompt
        {
            get
            {
                return this._doseSourcePrompt;
            }
            set
            {
                if (this._doseSourcePrompt != value)
                {
                    this._doseSourcePrompt = value;
                    OnPropertyChanged("DoseSourcePrompt");
                }
            }
        }

        public ObservableCollection<MappingItemObject> MappingDoseItemPanes
        {
            get
            {
                return _mappingDoseItemPanes;
            }
            set
            {
                if (_mappingDoseItemPanes != value)
                {
                    _mappingDoseItemPanes = value;
                    OnPropertyChanged("MappingDoseItemPanes");
                }
            }
        }


        /// <summary>
        /// Gives the dose section the same guarantees InitDatasetJObject gives the data section, so
        /// dict_units can be passed to InitMapParams right away.
        /// </summary>
        private void InitDoseJObject()
        {
            if (!this.JWorkflowData.ContainsKey(DICT_DATA_DOSE))
            {
                this.JWorkflowData[DICT_DATA_DOSE] = new JObject();
            }
            if (!((JObject)this.JWorkflowData[DICT_DATA_DOSE]).ContainsKey("dict_var_names"))
            {
                this.JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = new JObject();
            }
            if (!((JObject)this.JWorkflowData[DICT_DATA_DOSE]).ContainsKey("dict_units"))
            {
                this.JWorkflowData[DICT_DATA_DOSE]["dict_units"] = new JObject();
            }
        }

        /// <summary>
        /// Chooses the node the same way SetDataset does, using the "dose-value" resource, but
        /// without a confirmation step. When no node resolves, the dose is treated as a generated
        /// table and the mode becomes input. A resolved node is remembered, its panes are built,
        /// and the mode becomes import.
        /// </summary>
        public void SetDose(ProjectPojo newDatasetPojo = null)
        {
            if (JWorkflowData == null)
            {
                return;
            }

            InitDoseJObject();

            InitMapParams("dose", (JObject)JWorkflowData[DICT_DATA_DOSE]["dict_units"], this.ModuleDoseMapParams);

            ProjectPojo projectPojo = null;
            if (newDatasetPojo != null)
            {
                projectPojo = newDatasetPojo;
            }
            else if (_selectedWorkflowPojo != null && _selectedWorkflowPojo.ResourcesDic != null && _selectedWorkflowPojo.ResourcesDic.ContainsKey("dose-value") && ((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("data_id") && _selectedWorkflowPojo.ResourcesDic["dose-value"] != JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString())
            {
                projectPojo = ProjectExplorer.FindProjectPojoById(_selectedWorkflowPojo.ResourcesDic["dose-value"]);
                if (projectPojo != null)
                {
                    JWorkflowData[DICT_DATA_DOSE]["data_id"] = projectPojo.ID;
                }
            }
            else if (((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("data_id"))
            {
                projectPojo = ProjectExplorer.FindProjectPojoById(JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString());
            }
            
            if (projectPojo == null)
            {
                if (((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("data_id"))
                {
                    // 自动抽取数据集中的Dose文件将其codeID作为dataValue
                    string fileId = JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString();
                    string destFilePath = Common.AllTempDirectory + fileId + ".csv";
                    // For example, data_id "abc" extracts data/abc.csv from the archive to abc.csv
                    // in the temp directory. DoseCsvFile is set only if the extraction actually
                    // produced the file.
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + fileId + ".csv", destFilePath);
                    if (File.Exists(destFilePath))
                    {
                        this.DoseCsvFile = destFilePath;
                    }
                }
                else
                {
                    // Reads the data section's dict_units, so SetDataset must have created the
                    // data section before the dose step.
                    SetDefaultUnit(this.ModuleDoseMapParams, (JObject)this.JWorkflowData[DICT_DATA]["dict_units"]);
                }
                // Setting the mode last lets the setter copy the input-mode cache into the section
                // when a CSV exists, but only if the mode actually changes.
                this.DoseMode = DoseImportMode.InputMode;
                return;
            }

            _selectedDosePojo = projectPojo;

            this.DoseSourcePrompt = _("来源") + ": " + ModuleImportDocumentHelper.GetSourcePromptOfProjectPojo(projectPojo);

            JObject dict_dataDose = (JObject)JWorkflowData[DICT_DATA_DOSE];
            // A different node discards the earlier names and uses the import-mode cache. The same
            // node first refreshes that cache with a deep copy of the stored names, so reopening a
            // workflow keeps its dose mappings.
            if (dict_dataDose["data_id"] != null && dict_dataDose["data_id"].ToString() != projectPojo.ID)
            {
                dict_dataDose["dict_var_names"] = this.dict_var_names_ImportMode;
            } else
            {
                dict_var_names_ImportMode = JsonHelper.DeepCopy((JObject)dict_dataDose["dict_var_names"]);
                dict_dataDose["dict_var_names"] = this.dict_var_names_ImportMode;
            }

            ModuleImportDocumentHelper.InitMappingDoseItemPanes(projectPojo.ID, "dose", ref dict_dataDose, this.ModuleDoseMapParams, this.MappingDoseItemPanes, new RadioInfo.ValidateBeforeChangeValue(this.ValidateDataRadioChangeHander), this._defaultHorizontalradioInfosDic, ModuleAutoMappingHelper.MapKey.Default);

            this.JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = this.dict_var_names_ImportMode;
            this.JWorkflowData[DICT_DATA_DOSE]["data_id"] = projectPojo.ID;

            // The setter only acts on a real change. When it switches here, it writes
            // _selectedDosePojo.ID and a deep copy of the import-mode names into the section.
            this.DoseMode = DoseImportMode.ImportMode;
        }

        /// <summary>
        /// Fills only params whose unit is empty and whose key exists in the given units, and marks
        /// them as defaults. Units already set are kept. For example, a dose param sharing a key
        /// with a data-section unit takes that unit.
        /// </summary>
        private void SetDefaultUnit(ObservableCollection<ModuleMapParam> moduleMapParams, JObject dict_unit)
        {
            foreach (ModuleMapParam mp in moduleMapParams)
            {
                if (string.IsNullOrEmpty(mp.Unit) && dict_unit.ContainsKey(mp.Key))
                {
                    mp.Unit = dict_unit[mp.Key].ToString();
                    mp.IsDefaultUnit = true;
                }
            }
        }

        /// <summary>
        /// When the stored data_id names no project node, it is treated as a dose CSV in the
        /// archive: the file is extracted and loaded, and its variable names and stratification
        /// become the input-mode state. Otherwise the service creates a new table in a temp file
        /// named with an unused GUID, from the data id, the admin method, the sort list in pane
        /// order and the current stratification.
        /// </summary>
        private void MakeNewFileDose()
        {
            if (this.JWorkflowData == null)
            {
                return;
            }

            if (JWorkflowData.ContainsKey(DICT_DATA_DOSE) && ((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("data_id"))
            {
                string dataValue = JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString();
                ProjectPojo projectPojo = ProjectExplorer.FindProjectPojoById(dataValue);
                // An id that resolves to a project node belongs to an imported dataset, so the
                // method goes on to generate a fresh input table.
                if (!string.IsNullOrEmpty(dataValue) && projectPojo == null)
                {
                    // 自动抽取数据集中的Dose文件将其codeID作为dataValue

                    string destFilePath = Common.AllTempDirectory + dataValue + ".csv";
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + dataValue + ".csv", destFilePath);

                    this.DoseCsvFile = destFilePath;
                    if (File.Exists(this.DoseCsvFile))
                    {
                        DoseCsvGridView.CsvFilePath = this.DoseCsvFile;
                        DoseCsvGridView.LoadCsvfile();
                        dict_var_names_InputMode =  JsonHelper.DeepCopy((JObject)JWorkflowData[DICT_DATA_DOSE]["dict_var_names"]);
                        // Expects the stored names to contain a sort list. It restores the
                        // stratification so that SetStratifyVariables compares against the table's
                        // real state.
                        _doseStratifyVariables = dict_var_names_InputMode["sort"].Values<string>().ToArray();
                        return;
                    }
                }
            }

            string guid;
            string destPath;
            // Keeps drawing GUIDs until the name is not already taken in the temp directory.
            do
            {
                guid = System.Guid.NewGuid().ToString();
                destPath = Common.AllTempDirectory + guid + ".csv";
            } while (File.Exists(destPath));
            
            try
            {
                string[] sort = this.JWorkflowData[DICT_DATA]["dict_var_names"]["sort"].Values<string>().ToArray();
                SortByDataMappingItems(ref sort, this.MappingDataItemPanes);
                var temp = service.NewFileDose(destPath, EnvironmentManager.ZipFilePath, this.JWorkflowData[DICT_DATA]["data_id"].ToString(), this._adminMethod, sort, this._doseStratifyVariables, "create");
                // The service reply is a Hashtable whose dict_var_names entry is converted into
                // the input-mode cache.
                JsonHelper.HashTableToJObject((Hashtable)((Hashtable)temp)["dict_var_names"], dict_var_names_InputMode);
                this.DoseCsvFile = destPath;
                DoseCsvGridView.CsvFilePath = destPath;
                DoseCsvGridView.LoadCsvfile();
                // Only input mode writes the new file into the section. In import mode the file is
                // kept ready for a later switch back.
                if (this.DoseMode == DoseImportMode.InputMode && JWorkflowData.ContainsKey(DICT_DATA_DOSE)) {
                    this.JWorkflowData[DICT_DATA_DOSE]["data_id"] = Path.GetFileNameWithoutExtension(DoseCsvFile);
                    this.JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = dict_var_names_InputMode;
                }
            } catch (Exception ex)
            {
                // A "NOT FOUND" error is ignored when Common.PkEnabled is false. Every other error
                // is shown in a dialog.
                if (!Common.PkEnabled && ex.Message == "NOT FOUND")
                {
                    return;
                }
                ThrowExceptionDialog(ex.Message);
            }
        }

        /// <summary>
        /// Same dialog as SelectDataHandler, opened in DoseOrSlope mode so the chosen node reaches
        /// SetDose through SetExternalDataset.
        /// </summary>
        private void SelectDoseHandler()
        {
            ModuleDataImportList dataImportList = new ModuleDataImportList();
            DialogWindow dialogWindow = new DialogWindow();
            dialogWindow.WindowHeader = Resources.SelectData;
            dialogWindow.WindowContent = dataImportList;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;
            ((ModuleDataImportListViewModel)dataImportList.DataContext).SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.DoseOrSlope);
            OpenWindow(dialogWindow);
        }

        /// <summary>
        /// Opens only when the data section has a sort list. The dialog gets those ids, the current
        /// stratification and this view model with VariableType.Dose, which matches the parameters
        /// of SetStratifyVariables.
        /// </summary>
        private void SelectDoseVariablesHandler()
        {
            if (this.JWorkflowData != null && this.JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)this.JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names") && ((JObject)this.JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
            {
                ModuleSelectStratifyVariableList stratifyVariableList = new ModuleSelectStratifyVariableList();
                DialogWindow dialogWindow = new DialogWindow();
                dialogWindow.WindowHeader = _("选择分层变量");
                dialogWindow.WindowContent = stratifyVariableList;
                dialogWindow.CanResize = ResizeMode.NoResize;
                dialogWindow.WindowHeight = 450;
                dialogWindow.WindowWidth = 600;
                ((ModuleSelectStratifyVariableListViewModel)stratifyVariableList.DataContext).SetInitialParams(this.JWorkflowData[DICT_DATA]["dict_var_names"]["sort"].Values<string>().ToArray(), _doseStratifyVariables, this, ModuleSelectStratifyVariableListViewModel.VariableType.Dose);
                OpenWindow(dialogWindow);
            }
        }

        /// <summary>
        /// Input mode needs a grid and a CSV path before the service checks the grid data against
        /// the dose params. Import mode asks the service to check the params alone. Both checks
        /// take the selected dose type, and a failure with no message returns false without a
        /// dialog.
        /// </summary>
        private bool ValidateNewFileDose()
        {
            string message = string.Empty;
            if (DoseMode == DoseImportMode.InputMode)
            {
                if (DoseCsvGridView == null || string.IsNullOrEmpty(_doseCsvFile))
                {
                    message = _("请保证 \"剂量表格\" 填写完整");
                }
                else if (this.service.ValidateNewFileDoseInInputMode(DoseCsvGridView.Data, this._moduleDoseMapParam, this.SelectedDoseType, ref message))
                {
                    return true;
                }
            } else if (this.service.ValidateNewFileDoseInImportMode(this._moduleDoseMapParam, this.SelectedDoseType, ref message)) {
                return true;
            }

            if (!string.IsNullOrEmpty(message))
            {
                ThrowExceptionDialog(message);
            }
            return false;
        }

        #endregion

        #region 斜率选择

        /// <summary>
        /// Temp path of the slope table. Some methods write this field directly and skip the change
        /// notification raised by SlopeCsvFile.
        /// </summary>
        private string _slopeCsvFile;

        /// <summary>
        /// Identifies the chart on the service side. When a stored slope section is loaded, it
        /// equals the CSV's file name.
        /// </summary>
        private string _slopeGraphId;

        /// <summary>
        /// The path returned by SlopeSelectorFigure, which is appended to the local service
        /// address.
        /// </summary>
        private string _slopeGraphUrl;

        /// <summary>
        /// Built on every read from Common.EbtPort and the chart path. The random query value
        /// changes each time, so every SlopeGraphAddress notification hands the view a new address.
        /// </summary>
        public string SlopeGraphAddress
        {
            get
            {
                return "http://127.0.0.1:" + Common.EbtPort + _slopeGraphUrl + "?" + _rd.Next();
            }
        }

        /// <summary>
        /// Public fields that the view must assign before the dose and slope steps. Many methods
        /// here call them without a null check.
        /// </summary>
        public CsvGridView DoseCsvGridView;

        public CsvGridView SlopeCsvGridView;

        public SlopeMode SlopeMode
        {
            get
            {
                return _slopeMode;
            }
            set
            {
                // An unchanged mode does nothing, so SetSlope's switch to graph mode redraws the
                // chart only when it is leaving form mode.
                if (this._slopeMode != value)
                {
                    this._slopeMode = value;
                    // Form mode rebuilds the table from the chart, and graph mode redraws the
                    // chart from the table, so both views show the same ranges after a switch.
                    if (this._slopeMode == SlopeMode.FormMode)
                    {
                        MakeOrUpdateForm();
                    }
                    else if (this._slopeMode == SlopeMode.GraphMode)
                    {
                        UpdateGraphByForm();
                    }
                    OnPropertyChanged("SlopeMode");
                }
            }
        }

        public string SlopeCsvFile
        {
            get
            {
                return this._slopeCsvFile;
            }
            set
            {
                if (this._slopeCsvFile != value)
                {
                    this._slopeCsvFile = value;
                    OnPropertyChanged("SlopeCsvFile");
                }
            }
        }

        /// <summary>
        /// A stored, non-empty slope id is extracted from the archive and loaded; the chart is
        /// rebuilt under that same id and then updated from the table. The method returns
        /// afterwards even if the file was not found. Otherwise a new GUID-named path is reserved,
        /// a new chart is drawn, and the table is generated from it.
        /// </summary>
        private void MakeNewFileSlope()
        {
            if (this.JWorkflowData == null)
            {
                return;
            }

            if (this.JWorkflowData.ContainsKey(DICT_DATA_SLOPE_SELECTOR) && ((JObject)this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]).ContainsKey("data_id"))
            {
                this._slopeGraphId = this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["data_id"].ToString();
                if (!string.IsNullOrEmpty(this._slopeGraphId))
                {
                    string destFilePath = Common.AllTempDirectory + this._slopeGraphId + ".csv";
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + this._slopeGraphId + ".csv", destFilePath);
                    if (File.Exists(destFilePath))
                    {
                        this._slopeCsvFile = destFilePath;
                        this.SlopeCsvGridView.CsvFilePath = this._slopeCsvFile;
                        this.SlopeCsvGridView.LoadCsvfile();
                        MakeGraphByForm(Path.GetFileNameWithoutExtension(destFilePath));
                        UpdateGraphByForm();
                    }
                    return;
                }
            }

            string guid;
            string destPath;
            do
            {
                guid = System.Guid.NewGuid().ToString();
                destPath = Common.AllTempDirectory + guid + ".csv";
            }
            while (File.Exists(destPath));

            SlopeCsvFile = destPath;
            SlopeCsvGridView.CsvFilePath = SlopeCsvFile;

            try
            {
                // The order matters: drawing the chart sets _slopeGraphId, which MakeOrUpdateForm
                // needs before it can build the table.
                MakeGraphByForm();
                MakeOrUpdateForm();
                
                SlopeCsvGridView.LoadCsvfile();
            }
            catch (Exception e) {
                ThrowExceptionDialog(e.Message);
                return;
            }
            
        }

        /// <summary>
        /// Does nothing without a data id. It saves the current table first, then asks the service
        /// to draw the slope chart from the data, using the sort columns in pane order and the time
        /// and dv mappings. A supplied graph id is reused; otherwise a new GUID is made.
        /// </summary>
        private void MakeGraphByForm(string graph_id = null)
        {
            string dataId = string.Empty;
            if (this.JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)this.JWorkflowData[DICT_DATA]).ContainsKey("data_id"))
            {
                dataId = this.JWorkflowData[DICT_DATA]["data_id"].ToString();
            }
            if (!string.IsNullOrEmpty(dataId))
            {
                if (!string.IsNullOrEmpty(_slopeCsvFile))
                {
                    SlopeCsvGridView.SaveCsvFile();
                }
                if (string.IsNullOrEmpty(graph_id))
                {
                    graph_id = Guid.NewGuid().ToString();
                }
                _slopeGraphId = graph_id;
                try
                {
                    string[] sort = this.JWorkflowData[DICT_DATA]["dict_var_names"]["sort"].Values<string>().ToArray();
                    string time = (string)this.JWorkflowData[DICT_DATA]["dict_var_names"]["time"];
                    string dv = (string)this.JWorkflowData[DICT_DATA]["dict_var_names"]["dv"];
                    SortByDataMappingItems(ref sort, this.MappingDataItemPanes);
                    XmlRpcStruct result = service.SlopeSelectorFigure(EnvironmentManager.ZipFilePath, dataId, _slopeGraphId, sort, time, dv);
                    // The reply is a Hashtable, and only its "url" entry is used.
                    _slopeGraphUrl = (string)((Hashtable)result)["url"];
                }
                catch (Exception ex)
                {
                    ThrowExceptionDialog(ex.Message);
                    return;
                }
                OnPropertyChanged("SlopeGraphAddress");
            }
        }

        /// <summary>
        /// Saves the table and pushes it to the chart with the same id. It is skipped while no
        /// slope file exists, for example when the mode changes before step 2.
        /// </summary>
        private void UpdateGraphByForm()
        {
            if (!string.IsNullOrEmpty(_slopeCsvFile))
            {
                this.SlopeCsvGridView.SaveCsvFile();
                try
                {
                    this.service.UpdateSlopeSelectorFigureBySlopeData(_slopeGraphId, _slopeCsvFile);
                }
                catch (Exception ex)
                {
                    ThrowExceptionDialog(ex.Message);
                    return;
                }
                OnPropertyChanged("SlopeGraphAddress");
            }
        }

        /// <summary>
        /// Needs both a chart id and a non-empty data id. The service writes the table for the
        /// chart's current selection to _slopeCsvFile, which is then reloaded into the grid. A
        /// service error leaves the grid as it was.
        /// </summary>
        private void MakeOrUpdateForm()
        {
            if (!string.IsNullOrEmpty(_slopeGraphId) && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA]["data_id"].ToString()))
            {
                try
                {
                    string time = (string)JWorkflowData[DICT_DATA]["dict_var_names"]["time"];
                    string dataId = (string)JWorkflowData[DICT_DATA]["data_id"];
                    string[] sort = JWorkflowData[DICT_DATA]["dict_var_names"]["sort"].Values<string>().ToArray();
                    SortByDataMappingItems(ref sort, this.MappingDataItemPanes);
                    service.NewFileSlope(_slopeCsvFile, EnvironmentManager.ZipFilePath, dataId, _slopeGraphId, sort, time);
                }
                catch (Exception ex)
                {
                    ThrowExceptionDialog(ex.Message);
                    return;
                }
                SlopeCsvGridView.CsvFilePath = _slopeCsvFile;
                SlopeCsvGridView.LoadCsvfile();
            }
        }

        private bool ValidateNewFileSlope()
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
                return false;
            }
        }

        #endregion

        #region 模型设置

        /// <summary>
        /// Switches to graph mode and makes sure the slope section and its variable names exist.
        /// When a slope CSV is present, its file name becomes data_id and column names are read
        /// from its header line.
        /// </summary>
        public void SetSlope()
        {
            if (this.JWorkflowData == null)
            {
                return;
            }

            this.SlopeMode = SlopeMode.GraphMode;

            if (!this.JWorkflowData.ContainsKey(DICT_DATA_SLOPE_SELECTOR))
            {
                this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR] = new JObject();
            }
            if (!((JObject)this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]).ContainsKey("dict_var_names"))
            {
                this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["dict_var_names"] = new JObject();
            }
            if (!string.IsNullOrEmpty(SlopeCsvFile) && File.Exists(SlopeCsvFile))
            {
                this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["data_id"] = Path.GetFileNameWithoutExtension(SlopeCsvFile);
                // The pattern splits the header on commas but keeps each quoted field whole,
                // including commas and doubled quotes inside it.
                MatchCollection fileds = Regex.Matches(File.ReadAllLines(SlopeCsvFile)[0], @"(?<=^|,)(""(?:[^""]|"""")*""|[^,]*)");
                // The slope section takes the data section's sort list. The three header fields
                // right after the sort columns are recorded as start, end and exclusion names. For
                // example, with two sort columns the count is 2, so fields 2, 3 and 4 are used.
                this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["dict_var_names"]["sort"] = this.JWorkflowData[DICT_DATA]["dict_var_names"]["sort"];
                int count = ((JArray)this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["dict_var_names"]["sort"]).Values<string>().Count();
                this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["dict_var_names"]["start_time"] = fileds[count].Value;
                this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["dict_var_names"]["end_time"] = fileds[count + 1].Value;
                this.JWorkflowData[DICT_DATA_SLOPE_SELECTOR]["dict_var_names"]["exclusions"] = fileds[count + 2].Value;
            }
        }

        /// <summary>
        /// The labels are translated once, when the class loads, so they reflect the language
        /// active at that time.
        /// </summary>
        public ObservableCollection<string> DoseTypes {
            get {
                return _doseTypes;
            }
        }

        private static ObservableCollection<string> _doseTypes = new ObservableCollection<string> { _("非稳态"), _("稳态") };

        /// <summary>
        /// Any failure while reading, such as a missing settings section, returns "ns" instead of
        /// throwing. The setter has no such guard and needs SetSettings to have created dict_admin.
        /// </summary>
        public string SelectedDoseType
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_SETTING_PARAMS]["dict_admin"]["dose_type"].ToString();
                }
                catch
                {
                    return "ns";
                }
            }
            set
            {
                JWorkflowData[DICT_SETTING_PARAMS]["dict_admin"]["dose_type"] = value;
                OnPropertyChanged("SelectedDoseType");
            }
        }

        private static ObservableCollection<string> _aucMethods = new ObservableCollection<string> { "Linear", "Log", "Linear Up Log Down" };

        public ObservableCollection<string> AucMethods
        {
            get
            {
                return _aucMethods;
            }
        }

        private static ObservableCollection<string> _dsets= new ObservableCollection<string> { "Obs", "Sim" };
        public ObservableCollection<string> Dsets
        {
            get
            {
                return _dsets;
            }
        }

        /// <summary>
        /// Same pattern as SelectedDoseType, with "obs" as the fallback. It is written by
        /// SetSettings and stored in dict_params.
        /// </summary>
        public string SelectedDset
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["dset"].ToString();
                }
                catch
                {
                    return "obs";
                }
            }
            set
            {
                JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["dset"] = value;
                OnPropertyChanged("SelectedDset");
            }
        }

        /// <summary>
        /// Returns "linear" when the value can't be read, the same default that SetSettings writes
        /// into the document.
        /// </summary>
        public string SelectedAucMethod
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["method"].ToString();
                }
                catch
                {
                    return "linear";
                }
            }
            set
            {
                JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["method"] = value;
                OnPropertyChanged("SelectedAucMethod");
            }
        }

        /// <summary>
        /// The getter returns true when the flag can't be read. The setter casts the stored value
        /// before comparing, so the key must already exist, and SetSettings makes sure it does.
        /// Equal values raise no notification.
        /// </summary>
        public bool IsBackExtrp
        {
            get
            {
                try
                {
                    return (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["back_extrp"];
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                if ((bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["back_extrp"] != value)
                {
                    JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["back_extrp"] = value;
                    OnPropertyChanged("IsBackExtrp");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsBackExtrp, but false is both the read fallback and the default that
        /// SetSettings writes.
        /// </summary>
        public bool IsNegConcExcl
        {
            get
            {
                try
                {
                    return (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["neg_conc_excl"];
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                if ((bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["neg_conc_excl"] != value)
                {
                    JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["neg_conc_excl"] = value;
                    OnPropertyChanged("IsNegConcExcl");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsNegConcExcl, with false as the fallback and the default.
        /// </summary>
        public bool IsSparseCompute
        {
            get
            {
                try
                {
                    return (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sparse_compute"];
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                if ((bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sparse_compute"] != value)
                {
                    JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sparse_compute"] = value;
                    OnPropertyChanged("IsSparseCompute");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsBackExtrp, with true as the fallback and the default.
        /// </summary>
        public bool IsExtrapolate
        {
            get
            {
                try
                {
                    return (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["extrapolate"];
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                if ((bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["extrapolate"] != value)
                {
                    JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["extrapolate"] = value;
                    OnPropertyChanged("IsExtrapolate");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsNegConcExcl. The setter needs the key to exist before any assignment.
        /// </summary>
        public bool IsForceExtrapolate
        {
            get
            {
                try
                {
                    return (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["force_extrapolate"];
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                if ((bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["force_extrapolate"] != value)
                {
                    JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["force_extrapolate"] = value;
                    OnPropertyChanged("IsForceExtrapolate");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsNegConcExcl, with false as the fallback and the default.
        /// </summary>
        public bool IsOnlyNca
        {
            get
            {
                try
                {
                    return (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["only_nca"];
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                if ((bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["only_nca"] != value)
                {
                    JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["only_nca"] = value;
                    OnPropertyChanged("IsOnlyNca");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsNegConcExcl, with false as the fallback and the default.
        /// </summary>
        public bool IsSimFile
        {
            get
            {
                try
                {
                    return (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sim_file"];
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                if ((bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sim_file"] != value)
                {
                    JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sim_file"] = value;
                    OnPropertyChanged("IsSimFile");
                }
            }
        }

        /// <summary>
        /// Creates any missing settings objects and fills each missing key with its default,
        /// raising that property's notification. Existing values are written back through their
        /// properties: the string setters always notify, while the boolean setters compare against
        /// the same stored value and raise nothing.
        /// </summary>
        public void SetSettings()
        {
            if (this.JWorkflowData == null)
            {
                return;
            }
            if (!this.JWorkflowData.ContainsKey(DICT_SETTING_PARAMS))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS] = new JObject();
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]).ContainsKey("dict_admin"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_admin"] = new JObject();
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_admin"]).ContainsKey("dose_type"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_admin"]["dose_type"] = "ns";
                OnPropertyChanged("SelectedDoseType");
            } 
            else {
                SelectedDoseType = JWorkflowData[DICT_SETTING_PARAMS]["dict_admin"]["dose_type"].ToString();
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_admin"]).ContainsKey("admin_type"))
            {
                // admin_type comes from the same algorithm-keyed map that supplies _adminMethod,
                // so it matches the method sent when the dose table was created.
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_admin"]["admin_type"] = _adminMethodDic[this._algorithm.Key];
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]).ContainsKey("dict_params"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"] = new JObject();
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("method"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["method"] = "linear";
                OnPropertyChanged("SelectedAucMethod");
            }
            else
            {
                SelectedAucMethod = JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["method"].ToString();
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("back_extrp"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["back_extrp"] = true;
                OnPropertyChanged("IsBackExtrp");
            }
            else
            {
                IsBackExtrp = (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["back_extrp"];
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("neg_conc_excl"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["neg_conc_excl"] = false;
                OnPropertyChanged("IsNegConcExcl");
            }
            else
            {
                IsNegConcExcl = (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["neg_conc_excl"];
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("sparse_compute"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sparse_compute"] = false;
                OnPropertyChanged("IsSparseCompute");
            }
            else
            {
                IsSparseCompute = (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sparse_compute"];
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("extrapolate"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["extrapolate"] = true;
                OnPropertyChanged("IsExtrapolate");
            }
            else
            {
                IsExtrapolate = (bool) JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["extrapolate"];
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("force_extrapolate"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["force_extrapolate"] = false;
                OnPropertyChanged("IsForceExtrapolate");
            }
            else
            {
                IsForceExtrapolate = (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["force_extrapolate"];
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("only_nca"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["only_nca"] = false;
                OnPropertyChanged("IsOnlyNca");
            }
            else
            {
                IsOnlyNca = (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["only_nca"];
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("sim_file")) {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sim_file"] = false;
                OnPropertyChanged("IsSimFile");
            }
            else {
                IsSimFile = (bool)JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["sim_file"];
            }
            if (!((JObject)this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]).ContainsKey("dset"))
            {
                this.JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["dset"] = "obs";
                OnPropertyChanged("SelectedDset");
            }
            else {
                SelectedDset = JWorkflowData[DICT_SETTING_PARAMS]["dict_params"]["dset"].ToString();
            }
        }

        #endregion

        /// <summary>
        /// An ordered, case-sensitive comparison of elements. For example, [a, b] against [b, a]
        /// gives false. Both arrays must be non-null.
        /// </summary>
        private bool CompareStringsIsSame(string[] str1, string[] str2)
        {
            if (str1.Length != str2.Length)
            {
                return false;
            }

            for (int i = 0; i < str1.Length; i++)
            {
                if (str1[i].ToString() != str2[i].ToString())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The new selection and the data sort list are both put into pane order before use. For
        /// dose, a changed selection with a dose CSV present saves the grid, has the service
        /// regenerate the file in update mode, replaces the input-mode names in the dose section
        /// and reloads the grid. Any other variable type changes nothing, and errors are shown in a
        /// dialog.
        /// </summary>
        public void SetStratifyVariables(string[] stratifyVariables, ModuleSelectStratifyVariableListViewModel.VariableType variableType)
        {
            SortByDataMappingItems(ref stratifyVariables, MappingDataItemPanes);
            try
            {
                string[] sort = this.JWorkflowData[DICT_DATA]["dict_var_names"]["sort"].Values<string>().ToArray();
                SortByDataMappingItems(ref sort, this.MappingDataItemPanes);
                if (variableType == ModuleSelectStratifyVariableListViewModel.VariableType.Dose)
                {
                    if (CompareStringsIsSame(_doseStratifyVariables, stratifyVariables) || string.IsNullOrEmpty(DoseCsvFile))
                    {
                        return;
                    }

                    DoseCsvGridView.SaveCsvFile();

                    // Stored before the service call, so the new selection stays recorded even if
                    // regeneration fails.
                    this._doseStratifyVariables = stratifyVariables;

                    XmlRpcStruct result = service.NewFileDose(DoseCsvFile, EnvironmentManager.ZipFilePath, this.JWorkflowData[DICT_DATA]["data_id"].ToString(), this._adminMethod, sort, this._doseStratifyVariables, "update");

                    dict_var_names_InputMode = new JObject();
                    JsonHelper.HashTableToJObject((Hashtable)((Hashtable)result)["dict_var_names"], dict_var_names_InputMode);
                    this.JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = dict_var_names_InputMode;

                    DoseCsvGridView.LoadCsvfile();
                }
                
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
            }
        }

        private DoseImportMode _doseMode;

        /// <summary>
        /// Matches the input-mode label the DoseMode setter uses, because DoseCommand starts on the
        /// stratification handler.
        /// </summary>
        private string _doseCommandPrompt = _("选择分层");

        /// <summary>
        /// Because graph mode is the starting value, SetSlope's first assignment does not trigger
        /// the setter's redraw.
        /// </summary>
        private SlopeMode _slopeMode = SlopeMode.GraphMode;
    }
}
