/*
 * Drives a data-module step that keeps a workflow JSON object whose "dict_data" section records
 * the chosen dataset id and the variable mapping with its "sort" and "ignore" lists.
 * SetInitialParams must run first, supplying the JSON, the algorithm and an optional workflow or
 * dataset node; NextHandler at step 0 applies the dataset once through SetDataset, which builds
 * the mapping parameters and panes. ValidateParamsBeforeMakeModel reorders the mapping lists,
 * saves the workflow into the project zip and validates; MakeModel then asks the service to build
 * the model, replaces the old result files and refreshes the UI.
 */
using CommonServiceLocator;
using CookComputing.XmlRpc;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Startup.Localization;
using DravoLio.Startup.Localization.Languages;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo.ProjectExplorer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace DravoLio.ViewModels
{
    public class ModuleImportDocument_SplitViewModel : ViewModelBase, IModuleImportDocument_Module
    {
        /// <summary>
        /// Key of the section in JWorkflowData holding the dataset id and mapping; also the only
        /// entry of PaneKeyList.
        /// </summary>
        public const string DICT_DATA = "dict_data";

        public JObject JWorkflowData { get; private set; }
        public ModuleImportDocumentViewModel DocumentViewModel { get; set; }

        private List<string> _paneKeyList = new List<string> { DICT_DATA };
        public List<string> PaneKeyList
        {
            get { return _paneKeyList; }
        }

        /// <summary>
        /// Radio options per mapping key, filled once by InitMapParams and handed to the mapping
        /// helper by SetDataset.
        /// </summary>
        private Dictionary<string, ObservableCollection<RadioInfo>> _defaultHorizontalradioInfosDic = new Dictionary<string, ObservableCollection<RadioInfo>>();

        private string _moduleName = "";
        /// <summary>
        /// Resolved from the service locator when this object is constructed; model building and
        /// validation both go through it.
        /// </summary>
        private IModuleImportDocument_SplitService service = ServiceLocator.Current.GetInstance<IModuleImportDocument_SplitService>();

        /// <summary>
        /// Set by SetInitialParams; InitMapParams and SaveHandler read it, so they require that
        /// call first.
        /// </summary>
        private Algorithm _algorithm;

        public ModuleType ModuleType
        {
            get { return ModuleType.Data; }
        }

        /// <summary>
        /// Makes NextHandler apply the initial dataset only on the first pass through step 0.
        /// </summary>
        private bool HasSetDataset = false;

        private WorkflowPojo _selectedWorkflowPojo;
        public WorkflowPojo GetWorkflowPojo()
        {
            return _selectedWorkflowPojo;
        }

        /// <summary>
        /// Switches the current thread's culture to the configured language before calling the
        /// service. On success it removes the previous result files for this workflow, writes the
        /// new split results and updates the UI; a failure with a report, or any exception, shows a
        /// dialog and returns false.
        /// </summary>
        public bool MakeModel()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);

            string reportStr = string.Empty;
            try
            {
                // Needs a selected workflow; with none, the null dereference lands in the catch
                // and the method returns false after a dialog.
                if (service.MakeModel(EnvironmentManager.ZipFilePath, JWorkflowData, _selectedWorkflowPojo.ID, ref reportStr))
                {
                    // Each existing child result's "data/<ID>.json" entry is deleted from the zip
                    // before the new results are written.
                    foreach (ProjectPojo item in _selectedWorkflowPojo.Results.Child)
                    {
                        ProjectHelper.GetInstance().DeleteFile(EnvironmentManager.ZipFilePath, "data/" + item.ID + ".json");
                    }
                    XmlRpcStruct xmlRpcStruct = service.SplitResultToFile(Common.AllTempDirectory, EnvironmentManager.ZipFilePath,
                        _selectedWorkflowPojo.Results.ID, "0.00", _selectedWorkflowPojo.ID);
                    System.Threading.Thread.Sleep(200);
                    ModuleImportDocumentHelper.UpdateUIAfterMakeModel(_selectedWorkflowPojo, xmlRpcStruct, this, this.ModuleType);
                }
                else if (!string.IsNullOrEmpty(reportStr))
                {
                    ThrowExceptionDialog(reportStr);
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
        /// Only index 0 advances, to 1; any other index is returned as given. The first time, the
        /// stored initial dataset is applied (null lets SetDataset fall back to the saved data id)
        /// and then dropped. A JWorkflowData change is raised on every call.
        /// </summary>
        public int NextHandler(int currentIndex, bool needValidate = true)
        {
            if (currentIndex == 0)
            {
                if (!HasSetDataset)
                {
                    this.SetDataset(_initialDatasetpojo);
                    _initialDatasetpojo = null;
                    HasSetDataset = true;
                }
                currentIndex++;
            }
            this.OnPropertyChanged("JWorkflowData");
            return currentIndex;
        }

        public void ResetIdByResourceDic(Dictionary<string, string> resourceDic)
        {

        }

        /// <summary>
        /// Saves only when "model_code" is non-empty. The workflow JSON goes to a temp file and
        /// then into the zip under "data/". A workflow found in the project explorer keeps its ID
        /// as the file name, e.g. ID w1 gives "w1.masjson"; otherwise a new GUID names the file.
        /// </summary>
        public void SaveHandler()
        {
            if (JWorkflowData != null && JWorkflowData["model_code"] != null && !string.IsNullOrEmpty(JWorkflowData["model_code"].ToString()))
            {
                string id = Guid.NewGuid().ToString();
                string fileName;
                if (_selectedWorkflowPojo == null || ProjectExplorer.FindWorkflowPojoById(_selectedWorkflowPojo.ID) == null)
                {
                    fileName = id + ".masjson";
                }
                else
                {
                    fileName = _selectedWorkflowPojo.ID + ".masjson";
                }
                File.WriteAllText(Common.AllTempDirectory + fileName, JsonConvert.SerializeObject(JWorkflowData));
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, Common.AllTempDirectory + fileName, "data/" + fileName);

                // Records the dataset as the "data-value" resource when a data id is set, the same
                // key SetDataset later reads from the workflow's resources.
                Dictionary<string, string> resourceDic = new Dictionary<string, string>();
                if (JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA]["data_id"].ToString()))
                {
                    string dataID = JWorkflowData[DICT_DATA]["data_id"].ToString();
                    resourceDic.Add("data-value", dataID);
                }
                // _selectedWorkflowPojo is passed by reference, so the helper can assign the
                // selected workflow.
                ModuleImportDocumentHelper.UpdateWorkflowNode(fileName, ref _selectedWorkflowPojo, resourceDic, _algorithm, this);
            }
        }
        /// <summary>
        /// Only the data import mode changes the dataset; other modes are ignored.
        /// </summary>
        public void SetExternalDataset(ProjectPojo projectPojo, ModuleDataImportListViewModel.ImportMode importMode)
        {
            if (importMode == ModuleDataImportListViewModel.ImportMode.Data)
            {
                SetDataset(projectPojo);
            }
        }

        /// <summary>
        /// Stores the JSON and algorithm used by every later call. A workflow node becomes the
        /// selected workflow; a dataset or result node is held until NextHandler applies it; other
        /// node types are ignored.
        /// </summary>
        public void SetInitialParams(Algorithm algorithm, JObject jObject, ModuleImportDocumentViewModel documentViewModel, ProjectPojo exteranlPojo = null)
        {
            JWorkflowData = jObject;
            DocumentViewModel = documentViewModel;
            _moduleName = Common.ModuleHashDic[algorithm.Key];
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


        /// <summary>
        /// Rewrites the mapping lists in the order of the mapping panes, creating empty ones where
        /// absent, then saves the workflow. The save happens before validation, so the JSON is
        /// stored even if validation then fails. Required mappings are checked before the service
        /// validation.
        /// </summary>
        public bool ValidateParamsBeforeMakeModel()
        {
            //Sorting
            if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA)
                && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names"))
            {
                string[] sort;
                if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
                {
                    // Variable ids not present in the mapping panes are dropped here.
                    sort = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();
                    SortByDataMappingItems(ref sort, MappingDataItemPanes);
                    JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray(sort);
                }
                else
                {
                    JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray();
                }
                if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("ignore"))
                {
                    sort = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["ignore"]).Values<string>().ToArray();
                    SortByDataMappingItems(ref sort, MappingDataItemPanes);
                    JWorkflowData[DICT_DATA]["dict_var_names"]["ignore"] = new JArray(sort);
                }
                else
                {
                    JWorkflowData[DICT_DATA]["dict_var_names"]["ignore"] = new JArray();
                }
            }
            SaveHandler();

            if (!ValidateDataMappingValue() || !ValidateModel())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the ids from sort that appear in the panes, in pane order. Example: sort [c, a, x]
        /// with panes a, b, c yields [a, c]; x is dropped and b is not added.
        /// </summary>
        private void SortByDataMappingItems(ref string[] sort, ObservableCollection<MappingItemObject> mappingItemObjects)
        {
            List<string> resultIDs = new List<string>();
            foreach (MappingItemObject item in mappingItemObjects)
            {
                if (sort.Contains(item.ID))
                {
                    resultIDs.Add(item.ID);
                }
            }
            sort = resultIDs.ToArray();
        }

        /// <summary>
        /// Stops at the first required parameter that has no value and shows its localised name in
        /// a dialog.
        /// </summary>
        private bool ValidateDataMappingValue()
        {
            foreach (ModuleMapParam item in _moduleDataMapParams)
            {
                if (item.IsNecessary && !item.HasSet)
                {
                    ThrowExceptionDialog(string.Format(NGettext.Wpf.Translation._("请设定 \"{0}\""), DravoLio.Startup.Localization.Languages.MouduleMappingHeader.Resources.GetResourceByKey(item.Name)));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True passes; false shows the service report when there is one; an exception shows its
        /// message. Both failures return false.
        /// </summary>
        private bool ValidateModel()
        {
            try
            {
                string reportStr = string.Empty;
                if (service.ValidateModelData(EnvironmentManager.ZipFilePath, JWorkflowData, ref reportStr))
                {
                    return true;
                }
                if (!string.IsNullOrEmpty(reportStr))
                {
                    ThrowExceptionDialog(reportStr);
                }
                return false;
            }
            catch (Exception ex)
            {
                ThrowExceptionDialog(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Source label for the chosen dataset, set by SetDataset.
        /// </summary>
        private string _dataSourcePrompt;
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
        /// Mapping parameters copied from the algorithm by InitMapParams; ValidateDataMappingValue
        /// checks them.
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleDataMapParams = new ObservableCollection<ModuleMapParam>();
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
        /// Mapping panes filled by the mapping helper in SetDataset; their order defines the order
        /// of the sort and ignore lists.
        /// </summary>
        private ObservableCollection<MappingItemObject> _mappingDataItemPanes = new ObservableCollection<MappingItemObject>();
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
        /// Dataset or result node from SetInitialParams, consumed by the first NextHandler call.
        /// </summary>
        private ProjectPojo _initialDatasetpojo;

        /// <summary>
        /// Picks the dataset in this order: the argument; else the workflow's "data-value" resource
        /// when it differs from a stored data id, which it also writes back; else the stored data
        /// id. The JSON skeleton and mapping parameters are set up first, so they exist even when
        /// no dataset is found and the method returns early.
        /// </summary>
        public void SetDataset(ProjectPojo newDatasetPojo = null)
        {
            if (JWorkflowData == null)
            {
                return;
            }
            InitDatasetJObject();
            InitMapParams("data", null, ModuleDataMapParams);
            ProjectPojo datasetPojo = null;
            if (newDatasetPojo != null)
            {
                datasetPojo = newDatasetPojo;
            }
            else if (_selectedWorkflowPojo != null && _selectedWorkflowPojo.ResourcesDic != null
                && _selectedWorkflowPojo.ResourcesDic.ContainsKey("data-value") &&
                ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id") &&
                _selectedWorkflowPojo.ResourcesDic["data-value"] != JWorkflowData[DICT_DATA]["data_id"].ToString())
            {
                datasetPojo = ProjectExplorer.FindProjectPojoById(_selectedWorkflowPojo.ResourcesDic["data-value"]);
                if (datasetPojo != null)
                {
                    JWorkflowData[DICT_DATA]["data_id"] = datasetPojo.ID;
                }
            }
            else if (((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id"))
            {
                datasetPojo = ProjectExplorer.FindProjectPojoById(JWorkflowData[DICT_DATA]["data_id"].ToString());
            }

            if (datasetPojo == null)
            {
                return;
            }

            //新设置的数据源与上一次Workflow的数据源不同，则清空mapping中所有内容
            JObject data = (JObject)JWorkflowData[DICT_DATA];
            // A different stored id clears the whole mapping: stored d1 and new d2 reset
            // "dict_var_names" to an empty object, and ValidateParamsBeforeMakeModel later
            // recreates empty sort and ignore lists.
            if (data["data_id"] != null && ((JValue)data["data_id"]).ToString() != datasetPojo.ID)
            {
                data["dict_var_names"] = new JObject();
            }
            DataSourcePrompt = NGettext.Wpf.Translation._("来源") + ": " + ModuleImportDocumentHelper.GetSourcePromptOfProjectPojo(datasetPojo);
            // The helper fills the parameters and panes from the dataset and the mapping section;
            // data goes by reference so the helper can reassign it.
            ModuleImportDocumentHelper.InitMappingDoseItemPanes(datasetPojo.ID, "data", ref data, ModuleDataMapParams, MappingDataItemPanes,
                new RadioInfo.ValidateBeforeChangeValue(ValidateDataRadioChangeHander), _defaultHorizontalradioInfosDic, ModuleAutoMappingHelper.MapKey.Default);

            // The id is written last, after the mapping is rebuilt, so the next call compares
            // against this dataset.
            JWorkflowData[DICT_DATA]["data_id"] = datasetPojo.ID;

        }
        /// <summary>
        /// Creates dict_data, dict_var_names and its empty sort and ignore arrays where absent,
        /// never replacing existing values.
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
            if (!((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("ignore"))
            {
                JWorkflowData[DICT_DATA]["dict_var_names"]["ignore"] = new JArray();
            }
        }

        /// <summary>
        /// Runs only while the parameter collection is empty, so a second SetDataset keeps existing
        /// parameters; a key absent from the algorithm does nothing. Each template from the
        /// algorithm is copied, leaving the templates unchanged.
        /// </summary>
        private void InitMapParams(string key, JObject jObject, ObservableCollection<ModuleMapParam> moduleMapParams)
        {
            if (!_algorithm.ModuleMapDic.ContainsKey(key))
            {
                return;
            }
            if (moduleMapParams.Count == 0)
            {
                foreach (ModuleMapParam item in _algorithm.ModuleMapDic[key])
                {
                    ModuleMapParam moduleMapParam = item.CopySelf();
                    if (jObject != null)
                    {
                        moduleMapParam.SetJsonData(jObject);
                    }
                    moduleMapParams.Add(moduleMapParam.CopySelf());
                }
                if (!_defaultHorizontalradioInfosDic.ContainsKey(key))
                {
                    _defaultHorizontalradioInfosDic[key] = new ObservableCollection<RadioInfo>();
                }
                if (_defaultHorizontalradioInfosDic[key].Count == 0)
                {
                    foreach (ModuleMapParam item in _algorithm.ModuleMapDic[key])
                    {
                        // Radio options skip parameters with an empty name, and a "None" name gets
                        // a null label.
                        if (item.Name != "")
                        {
                            RadioInfo radioInfo;
                            if (item.Name == "None")
                            {
                                radioInfo = new RadioInfo((string)null, item.Key, false);
                            }
                            else
                            {
                                radioInfo = new RadioInfo(item.Name, item.Key, false);
                            }
                            _defaultHorizontalradioInfosDic[key].Add(radioInfo);
                        }
                    }
                }
                this.OnPropertyChanged("ModuleDataMapParams");
            }
        }

        /// <summary>
        /// Allows every radio change.
        /// </summary>
        private bool ValidateDataRadioChangeHander(RadioInfo info = null)
        {
            return true;
        }

        public void SetStratifyVariables(string[] stratifyVariables, ModuleSelectStratifyVariableListViewModel.VariableType variableType)
        {

        }
        private ObservableCollection<RadioInfo> _defaultHorizontalradioInfos = new ObservableCollection<RadioInfo>();
    }
}
