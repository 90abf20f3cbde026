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
using NGettext;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;
using NGettext.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using static DravoLio.Utilities.Commons.Common;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels
{
    public class ModuleImportDocument_BEViewModel : ViewModelBase, IModuleImportDocument_Module
    {
        public enum StudyDesignMode
        {
            /// <summary>
            /// 平行组设计
            /// </summary>
            Parallel = 0,
            /// <summary>
            /// 交叉设计-无重复
            /// </summary>
            UnRepetitive_Crossover = 2,
            /// <summary>
            /// 交叉设计-重复
            /// </summary>
            Repetitive_Crossover = 3
        }

        #region Fields

        public const string DICT_DATA = "dict_data";
        public const string DICT_FIXED_EFFECTS = "dict_fixed_effects";
        public const string DICT_VARIANCE_STRUCTURE = "dict_variance_structure";
        public const string DICT_OPTIONS = "dict_options";

        private List<string> _paneKeyList = new List<string>()
        {
            DICT_DATA,
            DICT_FIXED_EFFECTS,
            DICT_VARIANCE_STRUCTURE,
            DICT_OPTIONS
        };

        /// <summary>
        /// 临时文件待删除列表
        /// </summary>
        private readonly List<string> _deleteFiles = new List<string>();

        private Dictionary<string, ObservableCollection<RadioInfo>> _defaultHorizontalradioInfosDic = new Dictionary<string, ObservableCollection<RadioInfo>>();

        private Algorithm _algorithm;
        private string _moduleName = "";

        private IModuleImportDocument_BEService service = ServiceLocator.Current.GetInstance<IModuleImportDocument_BEService>();

        /// <summary>
        /// 记录是否已完成数据集的设定
        /// </summary>
        private bool HasSetDataset;
        /// <summary>
        /// 记录是否已完成固定效应部分的设定
        /// </summary>
        private bool HasSetFixedEffects;
        /// <summary>
        /// 记录是否已完成变异结构的设定
        /// </summary>
        private bool HasSetVarianceStructure;
        /// <summary>
        /// 记录是否已完成计算选项的设定
        /// </summary>
        private bool HasSetOptions;

        /// <summary>
        /// 可选项数据
        /// </summary>
        private ObservableCollection<MappingItemObject> _mappingDataItemPanes = new ObservableCollection<MappingItemObject>();

        /// <summary>
        /// 映射关系数据
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleDataMapParams = new ObservableCollection<ModuleMapParam>();

        private ObservableCollection<RadioInfo> _defaultHorizontalradioInfos = new ObservableCollection<RadioInfo>();

        private ObservableCollection<string> _referenceFormulationPanes = new ObservableCollection<string>();

        private WorkflowPojo _selectedWorkflowPojo;
        private ObservableCollection<string> _directionPanes = new ObservableCollection<string>() { _("从低到高"), _("从高到低") };

        private ObservableCollection<string> _studyDesignPanes = new ObservableCollection<string>() { _("交叉设计"), _("平行设计") };

        private ObservableCollection<CategoricalCovariencePojo> _categoricalCovariencePanes = new ObservableCollection<CategoricalCovariencePojo>();
        private Dictionary<string, string[]> _categoricalCovarienceDic = new Dictionary<string, string[]>();

        private string _dataSourcePrompt;
        private List<string> _columnsNames = new List<string>();
        private ObservableCollection<string> _transformationPanes = new ObservableCollection<string>() { _("Ln 转换"), _("Log10 转换"), _("已进行 Ln 转换"), _("已进行 Log10 转换") };
        private ObservableCollection<VarianceStructurePojo> _randomVarianceStructurePojoPanes = new ObservableCollection<VarianceStructurePojo>();
        private ObservableCollection<VarianceStructurePojo> _repeatVarianceStructurePojoPanes = new ObservableCollection<VarianceStructurePojo>();

        private ProjectPojo _initialDatasetpojo;
        private CategoricalCovariencePojo _selectedCategoricalCovarience;
        private StudyDesignMode _designMode = StudyDesignMode.Repetitive_Crossover;
        private VarianceStructurePojo _repeatVarianceStructurePojo;
        #endregion

        #region Constructor
        public ModuleImportDocument_BEViewModel()
        {
            Init();
            InitCommand();
        }

        private void Init()
        {
        }

        private void InitCommand()
        {
            SelectDataCommand = new RelayCommand(SelectDataHandler);
            CleanDataCommand = new RelayCommand(CleanDataHandler);
        }
        #endregion

        #region Public Properties/Methods

        public List<string> PaneKeyList => _paneKeyList;

        /// <summary>
        /// 模块类型
        /// </summary>
        public ModuleType ModuleType => ModuleType.BE;

        /// <summary>
        /// 工作流文件数据
        /// </summary>
        public JObject JWorkflowData { get; private set; }

        /// <summary>
        /// DocumentViewModel
        /// </summary>
        public ModuleImportDocumentViewModel DocumentViewModel { get; set; }

        public WorkflowPojo GetWorkflowPojo()
        {
            return _selectedWorkflowPojo;
        }

        /// <summary>
        /// 模拟
        /// </summary>
        /// <returns></returns>
        public bool MakeModel()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);

            string errmsg = string.Empty;
            try
            {
                if (service.MakeModel(EnvironmentManager.ZipFilePath, JWorkflowData, _selectedWorkflowPojo.ID, ref errmsg))
                {
                    XmlRpcStruct res = service.SummeryRpc(AllTempDirectory, EnvironmentManager.ZipFilePath, _selectedWorkflowPojo.Results.ID, "0.000", _selectedWorkflowPojo.ID);
                    Thread.Sleep(200);
                    ModuleImportDocumentHelper.UpdateUIAfterMakeModel(_selectedWorkflowPojo, res, this, this.ModuleType);
                }
                else
                {
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        ThrowExceptionDialog(errmsg);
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
        /// 下一步
        /// </summary>
        public int NextHandler(int currentIndex, bool needValidate = true)
        {
            switch (currentIndex)
            {
                case 0:
                    //数据集未设定则设定数据集的映射
                    if (!HasSetDataset)
                    {
                        SetDataset(_initialDatasetpojo);
                        _initialDatasetpojo = null;
                        HasSetDataset = true;
                    }
                    currentIndex++;
                    break;
                case 1:
                    //参数设定
                    if (needValidate == false || ValidateDataMappingValue())
                    {
                        if (!HasSetFixedEffects)
                        {
                            RefreshColumnsNames();
                            CheckDesignMode();
                            SetFixedEffects();
                            HasSetFixedEffects = true;
                        }
                        currentIndex++;
                    }
                    break;
                case 2:
                    //固定效应
                    if (needValidate == false || ValidateFixedEffectsValue())
                    {
                        if (!HasSetVarianceStructure)
                        {
                            SetVarianceStructure();
                            HasSetVarianceStructure = true;
                        }
                        currentIndex++;
                    }
                    break;
                case 3:
                    //变异结构
                    if (needValidate == false || ValidateVarianceStructureValue())
                    {
                        if (!HasSetOptions)
                        {
                            SetOptions();
                            HasSetOptions = true;
                        }
                        currentIndex++;
                    }
                    break;
            }

            OnPropertyChanged("JWorkflowData");
            return currentIndex;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void SaveHandler()
        {
            if (JWorkflowData != null && JWorkflowData["model_code"] != null && !string.IsNullOrEmpty(JWorkflowData["model_code"].ToString()))
            {
                string guid = Guid.NewGuid().ToString();
                string fileName = "";
                if (_selectedWorkflowPojo == null || ProjectExplorer.FindWorkflowPojoById(_selectedWorkflowPojo.ID) == null)
                {
                    fileName = guid + ".masjson";
                }
                else
                {
                    fileName = _selectedWorkflowPojo.ID + ".masjson";
                }
                File.WriteAllText(AllTempDirectory + fileName, Newtonsoft.Json.JsonConvert.SerializeObject(JWorkflowData));

                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, AllTempDirectory + fileName, "data/" + fileName);

                Dictionary<string, string> dic = new Dictionary<string, string>();

                if (JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA]["data_id"].ToString()))
                {
                    string data_id = JWorkflowData[DICT_DATA]["data_id"].ToString();
                    dic.Add("data-value", data_id);
                }

                ModuleImportDocumentHelper.UpdateWorkflowNode(fileName, ref _selectedWorkflowPojo, dic, _algorithm, this);

                foreach (var file in _deleteFiles)
                {
                    ProjectHelper.GetInstance().DeleteFile(EnvironmentManager.ZipFilePath, file);
                }
                _deleteFiles.Clear();
            }
        }

        /// <summary>
        /// 设置外部数据集
        /// </summary>
        public void SetExternalDataset(ProjectPojo datasetPojo, ModuleDataImportListViewModel.ImportMode importMode)
        {
            if (importMode == ModuleDataImportListViewModel.ImportMode.Data)
            {
                //数据集映射
                SetDataset(datasetPojo);
            }
        }

        /// <summary>
        /// 设置初始化数据
        /// </summary>
        /// <param name="algorithm"></param>
        /// <param name="jObject"></param>
        /// <param name="documentViewModel"></param>
        /// <param name="exteranlPojo"></param>
        public void SetInitialParams(Algorithm algorithm, JObject jObject, ModuleImportDocumentViewModel documentViewModel, ProjectPojo exteranlPojo = null)
        {
            JWorkflowData = jObject;
            DocumentViewModel = documentViewModel;
            _moduleName = ModuleHashDic[algorithm.Key];
            _algorithm = algorithm;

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

        public void ResetIdByResourceDic(Dictionary<string, string> resourceDic)
        {
        }

        /// <summary>
        /// 验证模型
        /// </summary>
        /// <returns></returns>
        public bool ValidateParamsBeforeMakeModel()
        {
            //排序变量 & carry 变量需按照设定界面的先行顺序存储
            if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names"))
            {
                if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
                {
                    var sort = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();
                    SortByDataMappingItems(ref sort, MappingDataItemPanes);
                    JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray(sort);
                }
                if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("carry"))
                {
                    var carry = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["carry"]).Values<string>().ToArray();
                    SortByDataMappingItems(ref carry, MappingDataItemPanes);
                    JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray(carry);
                }
                else
                {
                    JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray();
                }
            }

            SaveHandler();
            if (!ValidateDataMappingValue() || !ValidateFixedEffectsValue() || !ValidateVarianceStructureValue() || !ValidateOptions() || !ValidateModel())
            {
                return false;
            }

            return true;
        }

        private void SortByDataMappingItems(ref string[] sort, ObservableCollection<MappingItemObject> mappingItemObjects)
        {
            List<string> reSort = new List<string>();
            foreach (var item in mappingItemObjects)
            {
                if (sort.Contains(item.ID))
                {
                    reSort.Add(item.ID);
                }
            }
            sort = reSort.ToArray();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// 模型验证.
        /// </summary>
        /// <returns></returns>
        private bool ValidateModel()
        {
            try
            {
                string errmsg = string.Empty;
                if (service.ValidateModelData(EnvironmentManager.ZipFilePath, JWorkflowData, ref errmsg))
                {
                    return true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        ThrowExceptionDialog(errmsg);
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
        /// 初始化MMRM算法的数据类型映射
        /// </summary>
        /// <param name="key"></param>
        /// <param name="moduleMapParams"></param>
        private void InitMapParams(string key, JObject jObject, ObservableCollection<ModuleMapParam> moduleMapParams)
        {
            if (!_algorithm.ModuleMapDic.ContainsKey(key))
            {
                return;
            }

            if (moduleMapParams.Count == 0)
            {
                foreach (var temp in _algorithm.ModuleMapDic[key])
                {
                    ModuleMapParam param = temp.CopySelf();
                    if (jObject != null)
                    {
                        param.SetJsonData(jObject);
                    }
                    moduleMapParams.Add(param.CopySelf());
                }
#if !SILVERLIGHT
                if (!_defaultHorizontalradioInfosDic.ContainsKey(key))
                {
                    _defaultHorizontalradioInfosDic[key] = new ObservableCollection<RadioInfo>();
                }
                if (_defaultHorizontalradioInfosDic[key].Count == 0)
                {
                    foreach (var var in _algorithm.ModuleMapDic[key])
                    {
                        if (var.Name != "")
                        {
                            RadioInfo radioInfo;
                            if (var.Name == "None")
                            {
                                radioInfo = new RadioInfo(null, var.Key, false);
                            }
                            else
                            {
                                radioInfo = new RadioInfo(var.Name, var.Key, false);
                            }
                            _defaultHorizontalradioInfosDic[key].Add(radioInfo);
                        }
                    }
                }
#endif
                OnPropertyChanged("ModuleDataMapParams");
            }
        }

        private void CleanDataHandler()
        {
            if (JWorkflowData == null || !JWorkflowData.ContainsKey(DICT_FIXED_EFFECTS))
            {
                CleanSettingIncludeData();
                return;
            }

            ReadyToChangeDataset(true);
        }

        /// <summary>
        /// 清除包括数据集在内的后续步骤的设定
        /// </summary>
        private void CleanSettingIncludeData()
        {
            //提示信息
            if (DocumentViewModel != null && DocumentViewModel.PromptPojo != null)
            {
                DocumentViewModel.PromptPojo.CleanPrompt();
            }

            if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA))
            {
                ((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).RemoveAll();
                JWorkflowData[DICT_DATA]["data_id"] = "";
                MappingDataItemPanes.Clear();
                DataSourcePrompt = string.Empty;
            }
            CleanSettingExceptData();
        }

        /// <summary>
        /// 清除除数据集外的后续步骤的设定
        /// </summary>
        private void CleanSettingExceptData()
        {
            //提示信息
            if (DocumentViewModel != null && DocumentViewModel.PromptPojo != null)
            {
                DocumentViewModel.PromptPojo.CleanPrompt();
            }

            if (JWorkflowData != null)
            {
                if (JWorkflowData.ContainsKey(DICT_FIXED_EFFECTS))
                {
                    JWorkflowData.Remove(DICT_FIXED_EFFECTS);
                    HasSetFixedEffects = false;
                }
                if (JWorkflowData.ContainsKey(DICT_VARIANCE_STRUCTURE))
                {
                    RandomVarianceStructurePojoPanes.Clear();
                    RepeatVarianceStructurePojoPanes.Clear();

                    JWorkflowData.Remove(DICT_VARIANCE_STRUCTURE);
                    HasSetVarianceStructure = false;
                }
                if (JWorkflowData.ContainsKey(DICT_OPTIONS))
                {
                    JWorkflowData.Remove(DICT_OPTIONS);
                    HasSetOptions = false;
                }

                OnPropertyChanged("JWorkflowData");

                DocumentViewModel.RunButtonEnabled = false;
            }
        }

        /// <summary>
        /// 是否准备好改变数据集.
        /// </summary>
        /// <returns></returns>
        private bool ReadyToChangeDataset(bool cleanDataset = false)
        {
            bool result = true;
            DialogParameters param = new DialogParameters
            {
                Header = _("警告"),
                Content = _("改变主数据设置将清空后续设置，是否继续？"),
                OkButtonContent = _("继续"),
                CancelButtonContent = _("还原"),
                Owner = System.Windows.Application.Current.MainWindow,
                Closed = (sender, e) =>
                {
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
            OpenConfirmDialog(param);

            return result;
        }

        public List<string> ColumnsNames => _columnsNames;
        #endregion

        #region Step 1: Import Data
        /// <summary>
        /// 数据来源Prompt.
        /// </summary>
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

        /// <summary>
        /// 混合效应模型算法的data数据类型映射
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
        /// 参考处方Panes
        /// </summary>
        public ObservableCollection<string> ReferenceFormulationPanes
        {
            get
            {
                return _referenceFormulationPanes;
            }
            set
            {
                if (_referenceFormulationPanes != value)
                {
                    _referenceFormulationPanes = value;
                    OnPropertyChanged("ReferenceFormulationPanes");
                }
            }
        }

        /// <summary>
        /// 优效性方向Panes
        /// </summary>
        public ObservableCollection<string> DirectionPanes => _directionPanes;

        /// <summary>
        /// 设计类型.
        /// </summary>
        public string StudyDesign
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_DATA]["study_design"].ToString();
                }
                catch
                {
                    return "crossover";
                }
            }
            set
            {
                if (JWorkflowData[DICT_DATA]["study_design"] == null || JWorkflowData[DICT_DATA]["study_design"].ToString() != value)
                {
                    if (JWorkflowData != null && HasSetFixedEffects)
                    {
                        if (!ReadyToChangeDataset())
                        {
                            OnPropertyChanged("StudyDesign");
                            return;
                        }
                    }

                    JWorkflowData[DICT_DATA]["study_design"] = value;
                    OnPropertyChanged("StudyDesign");

                    if (value == "crossover")
                    {
                        DesignMode = StudyDesignMode.UnRepetitive_Crossover;
                    }
                    else if (value == "parallel")
                    {
                        DesignMode = StudyDesignMode.Parallel;
                    }

                    if (((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id"))
                    {
                        if (value == "parallel")
                        {
                            JWorkflowData[DICT_DATA]["dict_var_names"]["sequence"] = "";
                            JWorkflowData[DICT_DATA]["dict_var_names"]["period"] = "";
                        }

                        ProjectPojo projectPojo = ProjectExplorer.FindProjectPojoById(JWorkflowData[DICT_DATA]["data_id"].ToString());
                        ModuleDataMapParams.Clear();
                        InitMapParams(value, null, ModuleDataMapParams);
                        // A cleared dataset leaves an empty data_id, which finds no node.
                        if (projectPojo == null)
                        {
                            return;
                        }
                        JObject dict_data = (JObject)JWorkflowData[DICT_DATA];
                        if (((JValue)dict_data["data_id"]) != null && ((JValue)dict_data["data_id"]).ToString() != projectPojo.ID)
                        {
                            dict_data["dict_var_names"] = new JObject();
                        }
                        ModuleImportDocumentHelper.InitMappingDoseItemPanes(projectPojo.ID, value, ref dict_data, ModuleDataMapParams, MappingDataItemPanes, ValidateDataRadioChangeHander, _defaultHorizontalradioInfosDic, ModuleAutoMappingHelper.MapKey.BE);

                        ReferenceFormulationPanes.Clear();
                        CategoricalCovariencePanes.Clear();

                        foreach (var i in MappingDataItemPanes)
                        {
                            foreach (var j in i.HorizontalRadioInfos)
                            {
                                if (j.Key != "none" && j.IsSelected)
                                {
                                    j.IsSelected = false;
                                    j.IsSelected = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 研究设计类型.
        /// </summary>
        public ObservableCollection<string> StudyDesignPanes => _studyDesignPanes;

        /// <summary>
        /// 优效性方向.
        /// </summary>
        public string Direction
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_DATA]["class"]["direction"].ToString();
                }
                catch
                {
                    return _directionPanes[0];
                }
            }
            set
            {
                if (JWorkflowData[DICT_DATA]["class"]["direction"] == null || JWorkflowData[DICT_DATA]["class"]["direction"].ToString() != value)
                {
                    JWorkflowData[DICT_DATA]["class"]["direction"] = value;
                    OnPropertyChanged("Direction");
                }
            }
        }

        /// <summary>
        /// 参考处方.
        /// </summary>
        public string ReferenceFormulation
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_DATA]["reference_formulation"].ToString();
                }
                catch
                {
                    if (_referenceFormulationPanes.Count > 0)
                        return ReferenceFormulationPanes[0];
                    return null;
                }
            }
            set
            {
                if (JWorkflowData[DICT_DATA]["reference_formulation"] == null || JWorkflowData[DICT_DATA]["reference_formulation"].ToString() != value)
                {
                    JWorkflowData[DICT_DATA]["reference_formulation"] = value;
                    OnPropertyChanged("ReferenceFormulation");
                }
            }
        }

        /// <summary>
        /// 分类协变量.
        /// </summary>
        public ObservableCollection<CategoricalCovariencePojo> CategoricalCovariencePanes
        {
            get
            {
                return _categoricalCovariencePanes;
            }
            set
            {
                if (_categoricalCovariencePanes != value)
                {
                    _categoricalCovariencePanes = value;
                    OnPropertyChanged("CategoricalCovariencePanes");
                }
            }
        }

        public CategoricalCovariencePojo SelectedCategoricalCovarience
        {
            get
            {
                return _selectedCategoricalCovarience;
            }
            set
            {
                if (_selectedCategoricalCovarience != value)
                {
                    _selectedCategoricalCovarience = value;
                    OnPropertyChanged("SelectedCategoricalCovarience");
                }
            }
        }

        public RelayCommand SelectDataCommand { get; set; }
        public RelayCommand CleanDataCommand { get; set; }

        /// <summary>
        /// 设置数据集.
        /// </summary>
        /// <param name="newDatasetPojo"></param>
        public void SetDataset(ProjectPojo newDatasetPojo = null)
        {
            if (JWorkflowData == null)
            {
                return;
            }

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

            _categoricalCovarienceDic.Clear();

            InitDatasetJObject();
            if (StudyDesign == "crossover")
            {
                DesignMode = StudyDesignMode.UnRepetitive_Crossover;
            }
            else if (StudyDesign == "parallel")
            {
                DesignMode = StudyDesignMode.Parallel;
            }

            string studyDesign = JWorkflowData[DICT_DATA]["study_design"].ToString();
            InitMapParams(studyDesign, null, ModuleDataMapParams);


            ProjectPojo projectPojo = null;
            if (newDatasetPojo != null)
            {
                projectPojo = newDatasetPojo;
            }
            else
            {
                if (_selectedWorkflowPojo != null && _selectedWorkflowPojo.ResourcesDic != null && _selectedWorkflowPojo.ResourcesDic.ContainsKey("data-value") && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id") && _selectedWorkflowPojo.ResourcesDic["data-value"] != ((JValue)JWorkflowData[DICT_DATA]["data_id"]).ToString())
                {
                    projectPojo = ProjectExplorer.FindProjectPojoById(_selectedWorkflowPojo.ResourcesDic["data-value"]);
                    if (projectPojo != null)
                    {
                        JWorkflowData[DICT_DATA]["data_id"] = projectPojo.ID;
                    }
                }
                else
                {
                    if (((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id"))
                    {
                        projectPojo = ProjectExplorer.FindProjectPojoById(JWorkflowData[DICT_DATA]["data_id"].ToString());
                    }
                }
            }

            if (projectPojo == null)
            {
                return;
            }

            JObject dict_data = (JObject)JWorkflowData[DICT_DATA];
            if (((JValue)dict_data["data_id"]) != null && ((JValue)dict_data["data_id"]).ToString() != projectPojo.ID)
            {
                dict_data["dict_var_names"] = new JObject();
            }
            DataSourcePrompt = _("来源") + ": " + ModuleImportDocumentHelper.GetSourcePromptOfProjectPojo(projectPojo);
            ModuleImportDocumentHelper.InitMappingDoseItemPanes(projectPojo.ID, studyDesign, ref dict_data, ModuleDataMapParams, MappingDataItemPanes, ValidateDataRadioChangeHander, _defaultHorizontalradioInfosDic, ModuleAutoMappingHelper.MapKey.BE);
            //更新当前数据集关联
            JWorkflowData[DICT_DATA]["data_id"] = projectPojo.ID;

            ReferenceFormulationPanes.Clear();
            CategoricalCovariencePanes.Clear();

            foreach (var i in MappingDataItemPanes)
            {
                foreach (var j in i.HorizontalRadioInfos)
                {
                    if (j.Key != "none" && j.IsSelected)
                    {
                        j.IsSelected = false;
                        j.IsSelected = true;
                    }
                }
            }
        }

        private void RefreshColumnsNames()
        {
            if (JWorkflowData == null || !JWorkflowData.ContainsKey(DICT_DATA) || !((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names"))
            {
                return;
            }

            _columnsNames.Clear();
            var dtor_var = ((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).GetEnumerator();
            string[] excludeKeys = { "sort", "dv" };
            while (dtor_var.MoveNext())
            {
                if (!excludeKeys.Contains(dtor_var.Current.Key))
                {
                    if (dtor_var.Current.Value is JArray)
                    {
                        foreach (var i in ((JArray)dtor_var.Current.Value).Values())
                        {
                            if (i is JValue && ((JValue)i).Value is string && !string.IsNullOrEmpty((string)((JValue)i).Value))
                            {
                                _columnsNames.Add((string)((JValue)i).Value);
                            }
                        }
                    }
                    else if (dtor_var.Current.Value is JValue)
                    {
                        if (((JValue)dtor_var.Current.Value).Value is string)
                        {
                            if (!string.IsNullOrEmpty((string)((JValue)dtor_var.Current.Value).Value))
                            {
                                _columnsNames.Add((string)((JValue)dtor_var.Current.Value).Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 初始化数据集映射JObject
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
            if (!((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("dv"))
            {
                JWorkflowData[DICT_DATA]["dict_var_names"]["dv"] = new JArray();
            }
            if (!((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("cluster"))
            {
                JWorkflowData[DICT_DATA]["dict_var_names"]["cluster"] = "";
            }
            if (!((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("categorical_covariance"))
            {
                JWorkflowData[DICT_DATA]["dict_var_names"]["categorical_covariance"] = new JArray();
            }
            if (!((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("continuous_covariance"))
            {
                JWorkflowData[DICT_DATA]["dict_var_names"]["continuous_covariance"] = new JArray();
            }
            if (!((JObject)JWorkflowData[DICT_DATA]).ContainsKey("study_design"))
            {
                JWorkflowData[DICT_DATA]["study_design"] = "crossover";
            }
            OnPropertyChanged("StudyDesign");

            if (!((JObject)JWorkflowData[DICT_DATA]).ContainsKey("class"))
            {
                JWorkflowData[DICT_DATA]["class"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_DATA]["class"]).ContainsKey("levels"))
            {
                JWorkflowData[DICT_DATA]["class"]["levels"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_DATA]["class"]).ContainsKey("direction"))
            {
                JWorkflowData[DICT_DATA]["class"]["direction"] = "ascending";
            }
            OnPropertyChanged("Direction");
            if (((JObject)JWorkflowData[DICT_DATA]).ContainsKey("reference_formulation") && ((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("formulation"))
            {
                ReferenceFormulationPanes.Clear();
                string[] levels = GetCategoricalCovarienceLevels(JWorkflowData[DICT_DATA]["dict_var_names"]["formulation"].ToString());
                foreach (var i in levels)
                {
                    ReferenceFormulationPanes.Add(i);
                }
                ReferenceFormulation = JWorkflowData[DICT_DATA]["reference_formulation"].ToString();
            }

            if (((JObject)JWorkflowData[DICT_DATA]["class"]["levels"]).HasValues)
            {
                foreach (JProperty jpty in ((JObject)((JObject)JWorkflowData[DICT_DATA]["class"]["levels"]).DeepClone()).Children<JProperty>())
                {
                    CategoricalCovariencePojo pojo = new CategoricalCovariencePojo(jpty.Name, jpty.Value.Values<string>().ToArray(), (JObject)JWorkflowData[DICT_DATA]["class"]["levels"]);
                    CategoricalCovariencePanes.Add(pojo);
                }
            }
        }

        /// <summary>
        /// 选择数据集
        /// </summary>
        private void SelectDataHandler()
        {
            ModuleDataImportList view = new ModuleDataImportList();
            DialogWindow window = new DialogWindow
            {
                WindowHeader = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.SelectData,
                WindowContent = view,
                CanResize = System.Windows.ResizeMode.NoResize,
                WindowHeight = 450,
                WindowWidth = 600
            };
            ((ModuleDataImportListViewModel)view.DataContext).SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.Data, null);
            OpenWindow(window);
        }

        private bool ValidateDataRadioChangeHander(RadioInfo info = null)
        {
            if (JWorkflowData != null && HasSetFixedEffects)
            {
                if (info != null)
                {
                    string[] keys = new string[3] { "sort", "dv", "none" };
                    RadioInfo selectedInfoInSameHorizontal = GetSelectedInfoInSameHorizontal(info);
                    if (selectedInfoInSameHorizontal != null)
                    {
                        if (keys.Contains(info.ModuleMapParam.Key) && keys.Contains(selectedInfoInSameHorizontal.ModuleMapParam.Key))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (keys.Contains(info.ModuleMapParam.Key))
                        {
                            return true;
                        }
                    }
                }
                if (ReadyToChangeDataset())
                {
                    ValidateDataRadioChangeHander(info);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (info == null || info.ModuleMapParam == null)
                {
                    return true;
                }

                RadioInfo target = GetSelectedInfoInSameHorizontal(info);
                if (target != null)
                {
                    switch (target.Key)
                    {
                        case "formulation":
                            string[] categoricalLevels1 = GetCategoricalCovarienceLevels(target.MappingItemObject.ID);

                            for (int i = 0; i < categoricalLevels1.Length; i++)
                            {
                                string level = categoricalLevels1[i];
                                if (ReferenceFormulationPanes.Contains(level))
                                {
                                    ReferenceFormulationPanes.Remove(level);
                                }
                            }
                            break;
                        case "sequence":
                        case "cluster":
                        case "period":
                        case "categorical_covariance":
                            CategoricalCovariencePojo beRemovePojo = null;
                            foreach (var pojo in CategoricalCovariencePanes)
                            {
                                if (pojo.Name == target.MappingItemObject.ID)
                                {
                                    beRemovePojo = pojo;
                                    break;
                                }
                            }
                            if (beRemovePojo != null)
                            {
                                CategoricalCovariencePanes.Remove(beRemovePojo);
                                ((JObject)JWorkflowData[DICT_DATA]["class"]["levels"]).Remove(beRemovePojo.Name);

                                if (CategoricalCovariencePanes.Count > 0)
                                {
                                    SelectedCategoricalCovarience = CategoricalCovariencePanes[0];
                                }
                            }
                            break;
                    }
                }

                if (info.ModuleMapParam.Key == "formulation")
                {
                    ReferenceFormulationPanes.Clear();
                    string mapStr;
                    {
                        mapStr = info.MappingItemObject.ID;
                        string[] categoricalLevels2 = GetCategoricalCovarienceLevels(mapStr);

                        for (int i = 0; i < categoricalLevels2.Length; i++)
                        {
                            string level = categoricalLevels2[i];
                            ReferenceFormulationPanes.Add(level);
                        }
                    }
                    if (ReferenceFormulationPanes.Count > 0)
                    {
                        ReferenceFormulation = ReferenceFormulationPanes[0];
                    }
                    OnPropertyChanged("ReferenceFormulationPanes");
                }
                else if (info.ModuleMapParam.Key == "sequence" || info.ModuleMapParam.Key == "cluster" || info.ModuleMapParam.Key == "period" || info.ModuleMapParam.Key == "categorical_covariance")
                {
                    string mapStr = info.MappingItemObject.ID;
                    string[] categoricalLevels = GetCategoricalCovarienceLevels(mapStr);

                    CategoricalCovariencePojo newPojo = new CategoricalCovariencePojo(info.MappingItemObject.ID, categoricalLevels, (JObject)JWorkflowData[DICT_DATA]["class"]["levels"]);

                    int targetIndex = GetTargetIndex(newPojo);
                    if (targetIndex >= 0)
                    {
                        CategoricalCovariencePanes.Insert(targetIndex, newPojo);
                        SelectedCategoricalCovarience = CategoricalCovariencePanes[0];
                    }
                }
            }
            return true;
        }

        private string[] GetCategoricalCovarienceLevels(string headerName)
        {
            if (_categoricalCovarienceDic.ContainsKey(headerName))
            {
                return _categoricalCovarienceDic[headerName];
            }

            string data_id = ((JValue)JWorkflowData[DICT_DATA]["data_id"]).ToString();
            Dictionary<string, string[]> dic = service.GetCategoricalLevels(EnvironmentManager.ZipFilePath, data_id, new string[] { headerName });

            if (dic.ContainsKey(headerName))
            {
                _categoricalCovarienceDic.Add(headerName, dic[headerName]);
                return dic[headerName];
            }
            else
            {
                return new string[] { };
            }
        }

        private int GetTargetIndex(CategoricalCovariencePojo newPojo)
        {
            List<string> names = new List<string>();
            List<string> sortedNames = new List<string>();
            names.Add(newPojo.Name);
            foreach (var pojo in CategoricalCovariencePanes)
            {
                names.Add(pojo.Name);
            }
            //以映射关系设定下面区域的排列方式
            foreach (var item in MappingDataItemPanes)
            {
                if (names.Contains(item.ID))
                {
                    sortedNames.Add(item.ID);
                }
            }
            return sortedNames.IndexOf(newPojo.Name);
        }

        private RadioInfo GetSelectedInfoInSameHorizontal(RadioInfo info)
        {
            foreach (var r in info.GetHorizontalRadioInfos())
            {
                if (r.IsSelected && r.Key != "none")
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// 验证重要参数是否填写
        /// </summary>
        /// <returns></returns>
        private bool ValidateDataMappingValue()
        {
            foreach (var p in _moduleDataMapParams)
            {
                if (p.IsNecessary && !p.HasSet)
                {
                    ThrowExceptionDialog(string.Format(_("请设定 \"{0}\""), DravoLio.Startup.Localization.Languages.MouduleMappingHeader.Resources.GetResourceByKey(p.Name)));
                    return false;
                }
            }
            return true;
        }

        private void CheckDesignMode()
        {
            if (DesignMode != StudyDesignMode.Parallel)
            {
                if (service.IsReplicatedCrossoverStudyDesign(EnvironmentManager.ZipFilePath, JWorkflowData))
                {
                    DesignMode = StudyDesignMode.Repetitive_Crossover;
                }
                else
                {
                    DesignMode = StudyDesignMode.UnRepetitive_Crossover;
                }
            }
        }
        #endregion

        #region Step 2 : Set Fixed Effects
        /// <summary>
        /// 对数变化.
        /// </summary>
        public ObservableCollection<string> TransformationPanes => _transformationPanes;
        /// <summary>
        /// 对数变化属性.
        /// </summary>
        public string Transformation
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_FIXED_EFFECTS]["dv"]["transformation"].ToString();
                }
                catch
                {
                    return "ln";
                }
            }
            set
            {
                if (JWorkflowData[DICT_FIXED_EFFECTS]["dv"]["transformation"] == null || JWorkflowData[DICT_FIXED_EFFECTS]["dv"]["transformation"].ToString() != value)
                {
                    JWorkflowData[DICT_FIXED_EFFECTS]["dv"]["transformation"] = value;
                    OnPropertyChanged("Transformation");
                }
            }
        }
        /// <summary>
        /// 固定效应.
        /// </summary>
        public string Formula
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_FIXED_EFFECTS]["fixed"]["formula"].ToString();
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (JWorkflowData[DICT_FIXED_EFFECTS]["fixed"]["formula"] == null || JWorkflowData[DICT_FIXED_EFFECTS]["fixed"]["formula"].ToString() != value)
                {
                    JWorkflowData[DICT_FIXED_EFFECTS]["fixed"]["formula"] = value;
                    OnPropertyChanged("Formula");
                }
            }
        }

        /// <summary>
        /// 设置固定效应部分
        /// </summary>
        private void SetFixedEffects()
        {
            if (JWorkflowData == null)
            {
                return;
            }
            InitFixedEffectsJObject();
        }

        /// <summary>
        /// 初始化固定效应部分JObject
        /// </summary>
        private void InitFixedEffectsJObject()
        {
            if (!JWorkflowData.ContainsKey(DICT_FIXED_EFFECTS))
            {
                JWorkflowData[DICT_FIXED_EFFECTS] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_FIXED_EFFECTS]).ContainsKey("dv"))
            {
                JWorkflowData[DICT_FIXED_EFFECTS]["dv"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_FIXED_EFFECTS]["dv"]).ContainsKey("transformation"))
            {
                JWorkflowData[DICT_FIXED_EFFECTS]["dv"]["transformation"] = "ln";
            }
            OnPropertyChanged("Transformation");

            if (!((JObject)JWorkflowData[DICT_FIXED_EFFECTS]).ContainsKey("fixed"))
            {
                JWorkflowData[DICT_FIXED_EFFECTS]["fixed"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_FIXED_EFFECTS]["fixed"]).ContainsKey("formula"))
            {
                string formula = "";
                GetFormulaFromJObject(ref formula, (JObject)JWorkflowData[DICT_DATA]["dict_var_names"]);
                Formula = formula;
            }
            OnPropertyChanged("Formula");
        }

        /// <summary>
        /// 根据JObject固定效应和附加效应
        /// </summary>
        /// <param name="formula"></param>
        /// <param name="jObject"></param>
        /// <returns></returns>
        private void GetFormulaFromJObject(ref string formula, JObject jObject)
        {
            string[] conditions1 = new string[] { "sequence", "formulation", "cluster", "period", "categorical_covariance", "continuous_covariance" };

            bool hasCluster = ((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("cluster") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA]["dict_var_names"]["cluster"].ToString());

            foreach (string condition in conditions1)
            {
                if (jObject.ContainsKey(condition))
                {
                    JToken child = jObject[condition];

                    if (condition == "period" && hasCluster)
                    {
                        string cluster = ((JValue)jObject["cluster"]).Value<string>();
                        string period = ((JValue)jObject["period"]).Value<string>();
                        formula += period + "<" + cluster + ">";
                        formula += " + ";
                    }
                    else if (child is JArray)
                    {
                        foreach (string childItem in ((JArray)child).Values<string>())
                        {
                            if (!string.IsNullOrEmpty(childItem))
                            {
                                formula += childItem;
                                formula += " + ";
                            }
                        }
                    }
                    else if (child is JValue)
                    {
                        string v = ((JValue)child).Value<string>();
                        if (!string.IsNullOrEmpty(v))
                        {
                            formula += v;
                            formula += " + ";
                        }
                    }
                }
            }
            formula = formula.Remove(formula.Length - 3, 3);
        }

        /// <summary>
        /// 验证固定效应页面的参数的值
        /// </summary>
        /// <returns></returns>
        private bool ValidateFixedEffectsValue()
        {
            string errmsg = string.Empty;
            if (!FormulaHelper.CheckInput(Formula, "formula", _columnsNames.ToArray(), ref errmsg))
            {
                ThrowExceptionDialog(_("固定效应校验未通过"));
                return false;
            }
            return true;
        }
        #endregion

        #region Step3 : Set Variance Structure.
        /// <summary>
        /// 重复效应
        /// </summary>
        public VarianceStructurePojo RepeatVarianceStructurePojo
        {
            get
            {
                return _repeatVarianceStructurePojo;
            }
            set
            {
                if (_repeatVarianceStructurePojo != value)
                {
                    _repeatVarianceStructurePojo = value;
                    OnPropertyChanged("RepeatVarianceStructurePojo");
                }
            }
        }

        /// <summary>
        /// 随机效应.
        /// </summary>
        public ObservableCollection<VarianceStructurePojo> RandomVarianceStructurePojoPanes
        {
            get
            {
                return _randomVarianceStructurePojoPanes;
            }
            set
            {
                if (_randomVarianceStructurePojoPanes != value)
                {
                    _randomVarianceStructurePojoPanes = value;
                    OnPropertyChanged("RandomVarianceStructurePojoPanes");
                }
            }
        }

        /// <summary>
        /// 重复效应.
        /// </summary>
        public ObservableCollection<VarianceStructurePojo> RepeatVarianceStructurePojoPanes
        {
            get
            {
                return _repeatVarianceStructurePojoPanes;
            }
            set
            {
                if (_repeatVarianceStructurePojoPanes != value)
                {
                    _repeatVarianceStructurePojoPanes = value;
                    OnPropertyChanged("RepeatVarianceStructurePojoPanes");
                }
            }
        }

        public StudyDesignMode DesignMode
        {
            get
            {
                return _designMode;
            }
            set
            {
                if (_designMode != value)
                {
                    _designMode = value;
                    OnPropertyChanged("DesignMode");
                }
            }
        }

        /// <summary>
        /// 设置变异结构部分
        /// </summary>
        private void SetVarianceStructure()
        {
            if (JWorkflowData == null)
            {
                return;
            }

            RandomVarianceStructurePojoPanes.Clear();
            string[] var = _columnsNames.ToArray();
            SortByDataMappingItems(ref var, MappingDataItemPanes);
            InitVarianceStructureJObject();
            RepeatVarianceStructurePojo = new VarianceStructurePojo((JObject)JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"], var, VarianceStructureMode.Repeat);
            RepeatVarianceStructurePojoPanes.Add(RepeatVarianceStructurePojo);

            RandomVarianceStructureParent structureParent = new RandomVarianceStructureParent()
            {
                RandomArray = (JArray)JWorkflowData[DICT_VARIANCE_STRUCTURE]["random"],
                RandomVarianceStructurePanes = RandomVarianceStructurePojoPanes
            };
            foreach (JObject jObj in ((JArray)JWorkflowData[DICT_VARIANCE_STRUCTURE]["random"]).Values<JObject>())
            {
                VarianceStructurePojo pojo = new VarianceStructurePojo(jObj, var, VarianceStructureMode.Random);
                pojo.SetRandomVarianceStructureParent(structureParent);
                RandomVarianceStructurePojoPanes.Add(pojo);
            }
        }

        /// <summary>
        /// 初始化变异结构JObject
        /// </summary>
        private void InitVarianceStructureJObject()
        {
            if (!JWorkflowData.ContainsKey(DICT_VARIANCE_STRUCTURE))
            {
                JWorkflowData[DICT_VARIANCE_STRUCTURE] = new JObject();
            }

            if (!((JObject)JWorkflowData[DICT_VARIANCE_STRUCTURE]).ContainsKey("repeat"))
            {
                JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"] = new JObject();

                string formulation = JWorkflowData[DICT_DATA]["dict_var_names"]["formulation"].ToString();
                string subject = JWorkflowData[DICT_DATA]["dict_var_names"]["subject"].ToString();
                string period = JWorkflowData[DICT_DATA]["dict_var_names"]["period"].ToString();
                switch (DesignMode)
                {
                    case StudyDesignMode.Repetitive_Crossover:
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["formula"] = period;
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["subject"] = subject;
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["group"] = formulation;
                        break;
                    case StudyDesignMode.UnRepetitive_Crossover:
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["formula"] = "";
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["subject"] = "";
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["group"] = "";
                        break;
                    case StudyDesignMode.Parallel:
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["formula"] = "";
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["subject"] = "";
                        JWorkflowData[DICT_VARIANCE_STRUCTURE]["repeat"]["group"] = "";
                        break;
                }
            }

            if (!((JObject)JWorkflowData[DICT_VARIANCE_STRUCTURE]).ContainsKey("random") || ((JArray)JWorkflowData[DICT_VARIANCE_STRUCTURE]["random"]).Children().Count() == 0)
            {
                bool hasCluster = ((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("cluster") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA]["dict_var_names"]["cluster"].ToString());
                JWorkflowData[DICT_VARIANCE_STRUCTURE]["random"] = new JArray();
                JObject randomObject = new JObject();
                randomObject["structure"] = new JObject();
                randomObject["structure"]["args"] = new JObject();

                {
                    string formulation = JWorkflowData[DICT_DATA]["dict_var_names"]["formulation"].ToString();
                    string subject = JWorkflowData[DICT_DATA]["dict_var_names"]["subject"].ToString();
                    string sequence = JWorkflowData[DICT_DATA]["dict_var_names"]["sequence"].ToString();
                    string cluster = string.Empty;
                    if (hasCluster)
                    {
                        cluster = JWorkflowData[DICT_DATA]["dict_var_names"]["cluster"].ToString();
                    }
                    switch (DesignMode)
                    {
                        case StudyDesignMode.Repetitive_Crossover:
                            randomObject["formula"] = formulation;
                            randomObject["subject"] = subject;
                            randomObject["structure"]["type"] = "FA0";
                            randomObject["structure"]["args"]["x"] = 2;
                            break;
                        case StudyDesignMode.UnRepetitive_Crossover:
                            randomObject["formula"] = "1";
                            if (hasCluster)
                            {
                                randomObject["subject"] = subject + "<" + cluster + "*" + sequence + ">";
                            }
                            else
                            {
                                randomObject["subject"] = subject + "<" + sequence + ">";
                            }
                            break;
                        case StudyDesignMode.Parallel:
                            randomObject["formula"] = "";
                            randomObject["subject"] = "";
                            break;
                    }
                }
                ((JArray)JWorkflowData[DICT_VARIANCE_STRUCTURE]["random"]).Add(randomObject);
            }
        }

        /// <summary>
        /// 验证变异结构页面的参数的值
        /// </summary>
        /// <returns></returns>
        private bool ValidateVarianceStructureValue()
        {
            string[] columns = _columnsNames.ToArray();

            //重复效应
            string[] repeatValues = new string[] { RepeatVarianceStructurePojo.Formula, RepeatVarianceStructurePojo.Subject, RepeatVarianceStructurePojo.Group };
            string[] repeatTypes = new string[] { "group", "subject", "group" };
            string[] repeatNames = new string[] { "效应", "对象", "分组" };
            bool hasRepeatValue = false;
            foreach (string value in repeatValues)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    hasRepeatValue = true;
                }
            }
            if (hasRepeatValue)
            {
                for (int i = 0; i < repeatValues.Length; i++)
                {
                    string errmsg = string.Empty;
                    if (!FormulaHelper.CheckInput(repeatValues[i], repeatTypes[i], columns, ref errmsg))
                    {
                        ThrowExceptionDialog(string.Format(_("\"重复效应\" 中 \"{0}\" 校验未通过"), _(repeatNames[i])));
                        return false;
                    }
                }
            }

            //随机效应
            for (int index = 0; index < RandomVarianceStructurePojoPanes.Count; index++)
            {
                VarianceStructurePojo pojo = RandomVarianceStructurePojoPanes[index];
                string[] randomValues = new string[] { pojo.Formula, pojo.Subject };
                string[] randomTypes = new string[] { "formula", "subject" };
                string[] randomNames = new string[] { "效应", "对象" };
                bool hasRandomValue = false;
                foreach (string value in randomValues)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        hasRandomValue = true;
                    }
                }
                if (hasRandomValue)
                {
                    for (int i = 0; i < randomValues.Length; i++)
                    {
                        string errmsg = string.Empty;
                        if (!FormulaHelper.CheckInput(randomValues[i], randomTypes[i], columns, ref errmsg))
                        {
                            ThrowExceptionDialog(string.Format(_("第 {0} 组的随机效应中 \"{1}\" 校验未通过"), index + 1, _(randomNames[i])));
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        #region Step 4 : Set Adjust
        /// <summary>
        /// 优化方法.
        /// </summary>
        public ObservableCollection<string> MethodPanes => _methodPanes;
        /// <summary>
        /// 置信度.
        /// </summary>
        public double TostConfit
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIONS]["output"]["tost_confit"].Value<double>();
                }
                catch
                {
                    return 90;
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIONS]["output"]["tost_confit"].Value<double>() != value)
                {
                    JWorkflowData[DICT_OPTIONS]["output"]["tost_confit"] = (int)value;
                    OnPropertyChanged("TostConfit");
                }
            }
        }
        /// <summary>
        /// 置信度.
        /// </summary>
        public double PercReferenceToDetect
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIONS]["output"]["perc_of_reference_to_detect"].Value<double>();
                }
                catch
                {
                    return 90;
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIONS]["output"]["perc_of_reference_to_detect"].Value<double>() != value)
                {
                    JWorkflowData[DICT_OPTIONS]["output"]["perc_of_reference_to_detect"] = (int)value;
                    OnPropertyChanged("PercReferenceToDetect");
                }
            }
        }
        /// <summary>
        /// 置信度.
        /// </summary>
        public double EffectConfit
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIONS]["output"]["effect_confit"].Value<double>();
                }
                catch
                {
                    return 95;
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIONS]["output"]["effect_confit"].Value<double>() != value)
                {
                    JWorkflowData[DICT_OPTIONS]["output"]["effect_confit"] = (int)value;
                    OnPropertyChanged("EffectConfit");
                }
            }
        }
        private static ObservableCollection<string> _methodPanes = new ObservableCollection<string>() { "Powell", "Nelder-Mead", "Newton-CG" };
        /// <summary>
        /// 优化方法.
        /// </summary>
        public string Method
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIONS]["optimization"]["method"].ToString();
                }
                catch
                {
                    return _methodPanes[0];
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIONS]["optimization"]["method"] == null || JWorkflowData[DICT_OPTIONS]["optimization"]["method"].ToString() != value)
                {
                    JWorkflowData[DICT_OPTIONS]["optimization"]["method"] = value;
                    OnPropertyChanged("Method");
                }
            }
        }
        /// <summary>
        /// 截断值.
        /// </summary>
        public double Maxiter
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["maxiter"].Value<double>();
                }
                catch
                {
                    return 50;
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["maxiter"].Value<double>() != value)
                {
                    JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["maxiter"] = (int)value;
                    OnPropertyChanged("Maxiter");
                }
            }
        }
        /// <summary>
        /// 奇点界值.
        /// </summary>
        public string Singtol
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIONS]["eval"]["singtol"].ToString();
                }
                catch
                {
                    return "1E-8";
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIONS]["eval"]["singtol"].ToString() != value)
                {
                    JWorkflowData[DICT_OPTIONS]["eval"]["singtol"] = value;
                    OnPropertyChanged("Singtol");
                }
            }
        }
        /// <summary>
        /// 收敛界值.
        /// </summary>
        public string Tol
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["tol"].ToString();
                }
                catch
                {
                    return "1E-8";
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["tol"].ToString() != value)
                {
                    JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["tol"] = value;
                    OnPropertyChanged("Tol");
                }
            }
        }

        /// <summary>
        /// 监管限度公式
        /// </summary>
        public string RegulatoryLimitFormula
        {
            get
            {
                if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
                {
                    return "\\color[rgb]{1,1,1}{\\sigma_{w0}}";
                }
                else
                {
                    return "\\color[rgb]{0,0,0}{\\sigma_{w0}}";
                }
            }
        }

        /// <summary>
        /// 监管限度
        /// </summary>
        public double RegulatoryLimit
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIONS]["output"]["regulatory_limit"].Value<double>();
                }
                catch
                {
                    return 0.25;
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIONS]["output"]["regulatory_limit"].Value<double>() != value)
                {
                    JWorkflowData[DICT_OPTIONS]["output"]["regulatory_limit"] = value;
                    OnPropertyChanged("RegulatoryLimit");
                }
            }
        }

        /// <summary>
        /// 设置模型计算选项部分
        /// </summary>
        private void SetOptions()
        {
            if (JWorkflowData == null)
            {
                return;
            }

            if (!JWorkflowData.ContainsKey(DICT_OPTIONS))
            {
                JWorkflowData[DICT_OPTIONS] = new JObject();

            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]).ContainsKey("optimization"))
            {
                JWorkflowData[DICT_OPTIONS]["optimization"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["optimization"]).ContainsKey("method"))
            {
                JWorkflowData[DICT_OPTIONS]["optimization"]["method"] = _methodPanes[0];
            }
            OnPropertyChanged("Method");
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["optimization"]).ContainsKey("configs"))
            {
                JWorkflowData[DICT_OPTIONS]["optimization"]["configs"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]).ContainsKey("eps"))
            {
                JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["eps"] = "1E-8";
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]).ContainsKey("tol"))
            {
                JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["tol"] = "1E-8";
            }
            OnPropertyChanged("Tol");
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]).ContainsKey("ftol"))
            {
                JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["ftol"] = "1E-8";
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]).ContainsKey("maxiter"))
            {
                JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["maxiter"] = 50;
            }

            if (!((JObject)JWorkflowData[DICT_OPTIONS]).ContainsKey("eval"))
            {
                JWorkflowData[DICT_OPTIONS]["eval"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["eval"]).ContainsKey("reml"))
            {
                JWorkflowData[DICT_OPTIONS]["eval"]["reml"] = true;
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["eval"]).ContainsKey("singtol"))
            {
                JWorkflowData[DICT_OPTIONS]["eval"]["singtol"] = "1E-10";
            }
            OnPropertyChanged("Singtol");

            if (!((JObject)JWorkflowData[DICT_OPTIONS]).ContainsKey("output"))
            {
                JWorkflowData[DICT_OPTIONS]["output"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["output"]).ContainsKey("effect_confit"))
            {
                JWorkflowData[DICT_OPTIONS]["output"]["effect_confit"] = 95;
            }
            OnPropertyChanged("EffectConfit");

            if (!((JObject)JWorkflowData[DICT_OPTIONS]["output"]).ContainsKey("tost_confit"))
            {
                JWorkflowData[DICT_OPTIONS]["output"]["tost_confit"] = 90;
            }
            OnPropertyChanged("TostConfit");

            if (!((JObject)JWorkflowData[DICT_OPTIONS]["output"]).ContainsKey("perc_of_reference_to_detect"))
            {
                JWorkflowData[DICT_OPTIONS]["output"]["perc_of_reference_to_detect"] = 20;
            }
            OnPropertyChanged("PercReferenceToDetect");

            if (!((JObject)JWorkflowData[DICT_OPTIONS]["output"]).ContainsKey("ah_limits"))
            {
                JWorkflowData[DICT_OPTIONS]["output"]["ah_limits"] = new JArray() { 0.8, 1.25 };
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["output"]).ContainsKey("df"))
            {
                JWorkflowData[DICT_OPTIONS]["output"]["df"] = "satterthwaite";
            }
            if (!((JObject)JWorkflowData[DICT_OPTIONS]["output"]).ContainsKey("regulatory_limit"))
            {
                JWorkflowData[DICT_OPTIONS]["output"]["regulatory_limit"] = 0.25;
            }
            OnPropertyChanged("RegulatoryLimit");
        }

        private bool ValidateOptions()
        {
            if (!ToleranceHelper.CheckTolerance(JWorkflowData[DICT_OPTIONS]["eval"]["singtol"].ToString()))
            {
                ThrowExceptionDialog(string.Format(_("{0} 的校验未通过"), _("奇点界值")));
                return false;
            }
            if (!ToleranceHelper.CheckTolerance(JWorkflowData[DICT_OPTIONS]["optimization"]["configs"]["tol"].ToString()))
            {
                ThrowExceptionDialog(string.Format(_("{0} 的校验未通过"), _("收敛界值")));
                return false;
            }
            return true;
        }
        #endregion

        #region Select Stratify Variables
        public void SetStratifyVariables(string[] stratifyVariables, ModuleSelectStratifyVariableListViewModel.VariableType variableType)
        {
        }
        #endregion
    }
}
