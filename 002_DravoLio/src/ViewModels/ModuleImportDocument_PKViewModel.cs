/*
 * Drives a four-step wizard that builds one JSON workflow document for the PK module. The steps
 * are main dataset mapping, dose data, start values, and optimiser settings with output units.
 * NextHandler fills each section once, guarded by HasSet flags. Dose and start values can each
 * come from an imported project dataset or from a CSV that the service generates in the temp
 * directory and that is edited in a CsvGridView. SaveHandler stores the JSON and its CSVs in the
 * project archive. ValidateParamsBeforeMakeModel normalises, saves and checks the document before
 * MakeModel asks the service to build the model.
 */
using CookComputing.XmlRpc;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Startup.Localization.Languages.ModuleImport;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NGettext.Wpf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Telerik.Windows.Controls;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Serves ModuleType.PK. SetInitialParams must run before any other call, because nearly every
    /// member reads JWorkflowData, _algorithm or _moduleName.
    /// </summary>
    public class ModuleImportDocument_PKViewModel : ViewModelBase, IModuleImportDocument_Module
    {
        /// <summary>
        /// Section keys in the order NextHandler fills them. DICT_UNIT_OUTPUT is absent from this
        /// list even though step 3 writes it next to DICT_OPTIM_PARAMS.
        /// </summary>
        private List<string> _paneKeyList = new List<string> { DICT_DATA, DICT_DATA_DOSE, DICT_START_VALUES, DICT_OPTIM_PARAMS };
        public List<string> PaneKeyList { get => _paneKeyList; }
        /// <summary>
        /// Top-level keys of JWorkflowData. Each wizard step creates or fills one of these
        /// sections.
        /// </summary>
        public const string DICT_DATA = "dict_data";
        public const string DICT_DATA_DOSE = "dict_data_dose";
        public const string DICT_START_VALUES = "dict_start_values";
        public const string DICT_OPTIM_PARAMS = "dict_optim_params";
        public const string DICT_UNIT_OUTPUT = "dict_unit_output";

        /// <summary>
        /// Stored by SetInitialParams. Its ModuleMapDic supplies the parameter templates for the
        /// "data", "dose" and "initial" keys used by InitMapParams.
        /// </summary>
        private Algorithm _algorithm;
        /// <summary>
        /// Looked up from Common.ModuleHashDic by the algorithm key. It is passed to the service
        /// calls that create and update the dose and start-value CSVs.
        /// </summary>
        private string _moduleName;
        private List<string> _deleteFiles = new List<string>();

        /// <summary>
        /// Records that NextHandler has already built the dataset section. The flag is set only in
        /// NextHandler and never reset, so step 0 builds the dataset at most once per instance.
        /// </summary>
        private bool HasSetDataset;
        /// <summary>
        /// The dose, initial and settings flags are reset by CleanSettingExceptData when it removes
        /// their sections, so NextHandler rebuilds them after the main dataset changes.
        /// </summary>
        private bool HasSetDose;
        private bool HasSetInitial;
        private bool HasSetSettings;

        /// <summary>
        /// One RadioInfo list per map key ("data", "dose", "initial"). InitMapParams fills each
        /// list once from the algorithm templates, and the lists are handed to
        /// ModuleImportDocumentHelper when mapping panes are built.
        /// </summary>
        private Dictionary<string, ObservableCollection<RadioInfo>> _defaultHorizontalradioInfosDic = new Dictionary<string, ObservableCollection<RadioInfo>>();
        /// <summary>
        /// Resolved from the service locator while the instance is being constructed. Every
        /// model-building, validation and CSV-generation call goes through it.
        /// </summary>
        private Services.IModuleImportDocument_PKService service = CommonServiceLocator.ServiceLocator.Current.GetInstance<Services.IModuleImportDocument_PKService>();

        /// <summary>
        /// The whole workflow document, edited in place. SetInitialParams stores the caller's
        /// JObject reference, so all edits here are visible to whoever passed it in. Most members
        /// return early or throw while it is null.
        /// </summary>
        public JObject JWorkflowData { get; private set; }
        public ModuleImportDocumentViewModel DocumentViewModel { get; set; }
        public ModuleType ModuleType { get { return ModuleType.PK; } }

        /// <summary>
        /// Only wires the commands; no section exists until SetInitialParams and NextHandler run.
        /// </summary>
        public ModuleImportDocument_PKViewModel()
        {
            InitCommand();
        }

        /// <summary>
        /// The dose and initial commands start out as stratification-variable pickers (input mode).
        /// The DoseMode and InitialMode setters later replace them with dataset pickers when import
        /// mode is chosen.
        /// </summary>
        private void InitCommand()
        {
            SelectDataCommand = new RelayCommand(SelectDataHandler);
            CleanDataCommand = new RelayCommand(CleanDataHandler);
            DoseCommand = new RelayCommand(SelectDoseVariablesHandler);
            InitialCommand = new RelayCommand(SelectInitialVariablesHandler);
        }

        /// <summary>
        /// Keeps only the IDs in sort that name a mapping pane, in pane order rather than the
        /// array's order. For example, sort [B, X, A] with panes A, B, C becomes [A, B]. Every
        /// caller runs this before sending a variable list to the service, so column order always
        /// follows the mapping panes.
        /// </summary>
        private void SortByDataMappingItems(ref string[] sort, ObservableCollection<MappingItemObject> mappingItemObjects)
        {
            List<string> sortList = new List<string>();
            foreach (var item in mappingItemObjects)
            {
                if (sort.Contains(item.ID))
                {
                    sortList.Add(item.ID);
                }
            }
            sort = sortList.ToArray();
        }

        /// <summary>
        /// Returns the workflow the document was opened with, or the one UpdateWorkflowNode wrote
        /// back through its ref argument during a save.
        /// </summary>
        public WorkflowPojo GetWorkflowPojo()
        {
            return _selectedWorkflowPojo;
        }

        /// <summary>
        /// Builds the model through the service using the archive, the full JSON and the selected
        /// workflow's ID. On success it fetches the result summary and hands it to
        /// ModuleImportDocumentHelper to refresh the UI. A reported message or any exception is
        /// shown through ThrowExceptionDialog and yields false.
        /// </summary>
        public bool MakeModel()
        {
            // Both the formatting culture and the UI culture of the current thread are switched to
            // the configured language before the service call and any dialog text below.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);

            string msg = string.Empty;
            try
            {
                // msg is filled by reference; it carries the service's explanation when the call
                // returns false.
                if (service.MakeModel(EnvironmentManager.ZipFilePath, JWorkflowData, _selectedWorkflowPojo.ID, ref msg))
                {
                    // Needs _selectedWorkflowPojo and its Results to be non-null. If either is
                    // null, the NullReferenceException lands in the catch below and its message is
                    // shown.
                    XmlRpcStruct rpcResult = service.SummeryRpc(Common.AllTempDirectory, EnvironmentManager.ZipFilePath, _selectedWorkflowPojo.Results.ID, "0.00", _selectedWorkflowPojo.ID);
                    System.Threading.Thread.Sleep(200);
                    ModuleImportDocumentHelper.UpdateUIAfterMakeModel(_selectedWorkflowPojo, rpcResult, this, ModuleType);
                }
                else if (!string.IsNullOrEmpty(msg))
                {
                    ThrowExceptionDialog(msg);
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

        /// <summary>
        /// Advances the wizard from currentIndex and returns the new index. Each step validates the
        /// previous page unless needValidate is false, builds its section only the first time, and
        /// then moves forward. A failed validation returns the same index. For example, from step 1
        /// with a required mapping unset, the message is shown and 1 is returned. Indices 4 and
        /// above pass through unchanged.
        /// </summary>
        public int NextHandler(int currentIndex, bool needValidate = true)
        {
            switch (currentIndex)
            {
                case 0:
                    if (!HasSetDataset)
                    {
                        // Builds the dataset section from the dataset or result the document was
                        // opened with, if any. The field is cleared afterwards so a later
                        // SetDataset(null) falls back to the workflow resources or the stored
                        // data_id.
                        SetDataset(_initialDatasetpojo);
                        _initialDatasetpojo = null;
                        HasSetDataset = true;
                    }
                    ++currentIndex;
                    break;

                case 1:
                    if ((!needValidate || ValidateDataMappingValue()))
                    {
                        if (!HasSetDose)
                        {
                            // SetDose must come first: InitDoseJObject inside it creates the dose
                            // section, "setting" and admin_time that MakeNewFileDose reads and
                            // writes.
                            SetDose(null);
                            MakeNewFileDose();
                            HasSetDose = true;
                        }
                        ++currentIndex;
                    }
                    break;

                case 2:
                    if ((!needValidate || ValidateNewFileDose()))
                    {
                        if (!HasSetInitial)
                        {
                            // SetInitial creates the start-values section and
                            // dict_data_customized_start_values, which MakeNewFileInitial then
                            // points at its CSV.
                            SetInitial();
                            MakeNewFileInitial();
                            HasSetInitial = true;
                        }
                        ++currentIndex;
                    }
                    break;

                case 3:
                    if (!needValidate || ValidateInitialValue())
                    {
                        if (!HasSetSettings)
                        {
                            // Both calls only add keys that are missing, so settings loaded from
                            // an existing workflow are kept.
                            SetSettings();
                            SetUnitOutput();
                            HasSetSettings = true;
                        }
                        ++currentIndex;
                    }
                    break;

                default:
                    break;
            }
            // Raised on every call, even when the index did not move, so bindings always re-read
            // the document.
            OnPropertyChanged("JWorkflowData");
            return currentIndex;
        }

        /// <summary>
        /// Does nothing unless the document carries a non-empty "model_code". Otherwise it writes
        /// the JSON as a .masjson file into the archive, stores or discards the generated dose and
        /// start-value CSVs, records resource IDs on the workflow node, and finally deletes queued
        /// archive files.
        /// </summary>
        public void SaveHandler()
        {
            if (JWorkflowData != null
                && JWorkflowData["model_code"] != null
                && !string.IsNullOrEmpty(JWorkflowData["model_code"].ToString()))
            {
                // workflow saves masjson file
                string guid = Guid.NewGuid().ToString();
                string masjsonFileName;
                // An existing workflow keeps its ID as the file name, so saving again overwrites
                // the same archive entry. A document without a workflow, or whose workflow is no
                // longer in the project explorer, gets a fresh GUID name.
                if (_selectedWorkflowPojo == null || ProjectExplorer.FindWorkflowPojoById(_selectedWorkflowPojo.ID) == null)
                {
                    masjsonFileName = guid + ".masjson";
                }
                else
                {
                    masjsonFileName = _selectedWorkflowPojo.ID + ".masjson";
                }
                // The file is written to the temp directory first, because SaveFile copies from a
                // filesystem path into the archive under "data/".
                File.WriteAllText(Common.AllTempDirectory + masjsonFileName, JsonConvert.SerializeObject(JWorkflowData));
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, Common.AllTempDirectory + masjsonFileName, "data/" + masjsonFileName);
                // workflow saves dose data
                if (DoseMode == DoseImportMode.InputMode && !string.IsNullOrEmpty(DoseCsvFile) && File.Exists(DoseCsvFile))
                {
                    // Flushes grid edits to the CSV before copying it. The archive entry takes the
                    // CSV's own name and extension, so the name matches the data_id that input
                    // mode stores (the file name without extension).
                    DoseCsvGridView.SaveCsvFile();
                    XmlRpcHandler.GetUtilsProxy().CopyDataIntoMasproj(Path.GetDirectoryName(DoseCsvFile), EnvironmentManager.ZipFilePath
                        , Path.GetFileNameWithoutExtension(DoseCsvFile), Path.GetExtension(DoseCsvFile));
                }
                else if (DoseMode == DoseImportMode.ImportMode && !string.IsNullOrEmpty(DoseCsvFile) && File.Exists(DoseCsvFile))
                {
                    // In import mode the dose comes from a project dataset, so any generated dose
                    // CSV is queued for deletion from the archive.
                    _deleteFiles.Add("data/" + Path.GetFileName(DoseCsvFile));
                }
                // workflow saves initial start data
                if (!IsAutoCalculate && InitialMode == DoseImportMode.InputMode && !string.IsNullOrEmpty(InitialCsvFile) && File.Exists(InitialCsvFile))
                {
                    InitialCsvGridView.SaveCsvFile();
                    XmlRpcHandler.GetUtilsProxy().CopyDataIntoMasproj(Path.GetDirectoryName(InitialCsvFile), EnvironmentManager.ZipFilePath
                        , Path.GetFileNameWithoutExtension(InitialCsvFile), Path.GetExtension(InitialCsvFile));
                }
                else if (!string.IsNullOrEmpty(InitialCsvFile) && File.Exists(InitialCsvFile))
                {
                    // This branch covers both auto-calculated start values and import mode; in
                    // either case the generated CSV is not needed and is queued for deletion.
                    _deleteFiles.Add("data/" + Path.GetFileName(InitialCsvFile));
                }

                // Keys "data-value", "dose-value" and "start-value" are the same ones SetDataset,
                // SetDose and SetInitial look up in the workflow's ResourcesDic, and
                // ResetIdByResourceDic writes the first two back into the document.
                Dictionary<string, string> resourceDic = new Dictionary<string, string>();
                if (JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA]["data_id"].ToString()))
                {
                    string data_id = JWorkflowData[DICT_DATA]["data_id"].ToString();
                    resourceDic.Add("data-value", data_id);
                }
                if (JWorkflowData.ContainsKey(DICT_DATA_DOSE) && ((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("data_id") && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString())
                    && !string.IsNullOrEmpty(JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString()))
                {
                    resourceDic.Add("dose-value", JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString());
                }
                // The start-value resource is recorded only when start values are not
                // auto-calculated, matching how the CSV is kept or discarded above.
                if (!IsAutoCalculate && JWorkflowData.ContainsKey(DICT_START_VALUES) && ((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values")
                    && ((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]).ContainsKey("data_id")
                    && !string.IsNullOrEmpty(JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"].ToString())
                    && !string.IsNullOrEmpty(JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"].ToString()))
                {
                    resourceDic.Add("start-value", JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"].ToString());
                }
                // Passed by reference, so the selected workflow may be replaced here. The
                // deletions below run only after the node has been updated.
                ModuleImportDocumentHelper.UpdateWorkflowNode(masjsonFileName, ref _selectedWorkflowPojo, resourceDic, _algorithm, this);
                foreach (var file in _deleteFiles)
                {
                    ProjectHelper.GetInstance().DeleteFile(EnvironmentManager.ZipFilePath, file);
                }
                _deleteFiles.Clear();
            }
        }

        /// <summary>
        /// Target of ModuleDataImportListViewModel.SetTargetViewModel. The picker dialogs opened by
        /// SelectDataHandler, SelectDoseHandler and SelectInitialHandler call back here with their
        /// mode. Modes other than the three listed are ignored.
        /// </summary>
        public void SetExternalDataset(ProjectPojo projectPojo, ModuleDataImportListViewModel.ImportMode importMode)
        {
            switch (importMode)
            {
                case ModuleDataImportListViewModel.ImportMode.Data:
                    SetDataset(projectPojo);
                    break;

                case ModuleDataImportListViewModel.ImportMode.DoseOrSlope:
                    SetDose(projectPojo);
                    break;

                case ModuleDataImportListViewModel.ImportMode.Initial:
                    SetInitial(projectPojo);
                    break;
            }
        }

        /// <summary>
        /// First reorders the main dataset's "sort" and "carry" arrays to mapping-pane order,
        /// creating empty arrays when they are missing. It then copies the main "sort" into the
        /// dose and start-value mappings that lack one, saves, and runs the four validations. The
        /// first one that fails stops the chain and shows its own message.
        /// </summary>
        public bool ValidateParamsBeforeMakeModel()
        {
            if (JWorkflowData != null)
            {
                if (JWorkflowData.ContainsKey(DICT_DATA) && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names"))
                {
                    if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
                    {
                        string[] sort = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();
                        SortByDataMappingItems(ref sort, MappingDataItemPanes);
                        JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray(sort);
                    }
                    else
                    {
                        // Missing arrays become empty, so the reads of "sort" below and in
                        // MakeNewFileDose, MakeNewFileInitial and AdministrationTimes find a
                        // JArray.
                        JWorkflowData[DICT_DATA]["dict_var_names"]["sort"] = new JArray();
                    }
                    if (((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("carry"))
                    {
                        string[] carry = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["carry"]).Values<string>().ToArray();
                        SortByDataMappingItems(ref carry, MappingDataItemPanes);
                        JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray(carry);
                    }
                    else
                    {
                        JWorkflowData[DICT_DATA]["dict_var_names"]["carry"] = new JArray();
                    }
                }
                if (JWorkflowData.ContainsKey(DICT_DATA_DOSE) && ((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("dict_var_names") && !((JObject)JWorkflowData[DICT_DATA_DOSE]["dict_var_names"]).ContainsKey("sort"))
                {
                    // The copy is a new JArray built from the values, so later reordering of the
                    // main "sort" does not change the dose mapping.
                    JWorkflowData[DICT_DATA_DOSE]["dict_var_names"]["sort"] = new JArray(((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray());
                }
                if (JWorkflowData.ContainsKey(DICT_START_VALUES) && ((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values") && ((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]).ContainsKey("dict_var_names") && !((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"]).ContainsKey("sort"))
                {
                    JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"]["sort"] = new JArray(((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray());
                }
            }
            // Saving happens before validation, so the document is stored even when one of the
            // checks below fails.
            SaveHandler();

            if (!ValidateDataMappingValue() || !ValidateNewFileDose() || !ValidateInitialValue() || !ValidateModel())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes both grids to disk so the service validates the current table contents. Both grid
        /// views must be assigned before this runs. The service's message or an exception's message
        /// is shown, and the result is false.
        /// </summary>
        private bool ValidateModel()
        {
            DoseCsvGridView.SaveCsvFile();
            InitialCsvGridView.SaveCsvFile();
            try
            {
                string msg = string.Empty;
                if (service.ValidateModelData(EnvironmentManager.ZipFilePath, JWorkflowData, ref msg))
                {
                    return true;
                }
                else if (!string.IsNullOrEmpty(msg))
                {
                    ThrowExceptionDialog(msg);
                }
                return false;
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
                return false;
            }
        }

        #region dataset
        public RelayCommand SelectDataCommand { get; set; }
        public RelayCommand CleanDataCommand { get; set; }
        /// <summary>
        /// One pane per variable offered by the selected dataset, built by
        /// ModuleImportDocumentHelper.InitMappingDoseItemPanes. Its order is the reference order
        /// for SortByDataMappingItems.
        /// </summary>
        private ObservableCollection<MappingItemObject> _mappingDataItemPanes = new ObservableCollection<MappingItemObject>();
        /// <summary>
        /// Copies of the algorithm's "data" parameter templates. They carry HasSet, Unit, HasUnit
        /// and IsNecessary, which ValidateDataMappingValue checks.
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleDataMapParams = new ObservableCollection<ModuleMapParam>();
        public ObservableCollection<ModuleMapParam> ModuleDataMapParams
        {
            get { return _moduleDataMapParams; }
            set
            {
                _moduleDataMapParams = value;
                OnPropertyChanged("ModuleDataMapParams");
            }
        }
        /// <summary>
        /// Notifies only when a different collection instance is assigned. Clearing or adding items
        /// relies on the collection's own change events.
        /// </summary>
        public ObservableCollection<MappingItemObject> MappingDataItemPanes
        {
            get => _mappingDataItemPanes;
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
        /// Text shown for the chosen dataset: a translated label followed by
        /// ModuleImportDocumentHelper's description of the project node.
        /// </summary>
        private string _dataSourcePrompt;
        public string DataSourcePrompt
        {
            get { return _dataSourcePrompt; }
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
        /// The workflow node the document edits. It is set when opened from a workflow and may be
        /// replaced by SaveHandler; SetDataset, SetDose and SetInitial read its ResourcesDic.
        /// </summary>
        private WorkflowPojo _selectedWorkflowPojo;
        /// <summary>
        /// A dataset or result node the document was opened from. NextHandler uses it once in step
        /// 0 and then clears it.
        /// </summary>
        private ProjectPojo _initialDatasetpojo;
        /// <summary>
        /// Must be the first call. It stores the shared JSON, the parent view model and the
        /// algorithm, and resolves the module name. A workflow node is remembered for saving and
        /// resource lookup. A dataset or result node is held for step 0, and any other node type is
        /// ignored.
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

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the data and dose IDs from a resource dictionary back into the document. It only
        /// overwrites a section that already exists, and nothing happens when either argument is
        /// null.
        /// </summary>
        public void ResetIdByResourceDic(Dictionary<string, string> resourceDic)
        {
            if (JWorkflowData == null || resourceDic == null)
            {
                return;
            }
            if ((JWorkflowData.ContainsKey(DICT_DATA) && resourceDic.ContainsKey("data-value")))
            {
                JWorkflowData[DICT_DATA]["data_id"] = resourceDic["data-value"];
            }
            if (JWorkflowData.ContainsKey(DICT_DATA_DOSE) && resourceDic.ContainsKey("dose-value"))
            {
                JWorkflowData[DICT_DATA_DOSE]["data_id"] = resourceDic["dose-value"];
            }
        }

        private void UpdateDataset(JObject jObj)
        {
            Hashtable workflowDataHashtable = new Hashtable();
            JsonHelper.JObjectToHashtable(JWorkflowData, workflowDataHashtable);

            if (workflowDataHashtable.ContainsKey(DICT_DATA))
            {
                Hashtable loadedDatasetHashtable = (Hashtable)workflowDataHashtable[DICT_DATA];
                if (loadedDatasetHashtable.ContainsKey("data_id"))
                {
                    SetDataset(null);
                }
                if (loadedDatasetHashtable.ContainsKey("dict_units"))
                {
                    var hashUnits = (Hashtable)loadedDatasetHashtable["dict_units"];
                    foreach (var item in _moduleDataMapParams)
                    {
                        if (item.Key != "none" && item.HasUnit)
                        {
                            item.HasSet = true;
                            item.Unit = (string)hashUnits[item.Key];
                        }
                    }
                }
                if (loadedDatasetHashtable.ContainsKey("dict_var_names"))
                {
                    var hashDataMapping = (Hashtable)loadedDatasetHashtable["dict_var_names"];
                    foreach (DictionaryEntry item in hashDataMapping)
                    {
                        foreach (var mappingItem in _mappingDataItemPanes.Where(i => i.ID == (string)item.Value))
                        {
                            foreach (var radioInfo in mappingItem.HorizontalRadioInfos)
                            {
                                if (radioInfo.Key == (string)item.Key)
                                {
                                    var moduleMapParam = _moduleDataMapParams.FirstOrDefault(i => radioInfo.Key == i.Key);
                                    if (moduleMapParam != null)
                                    {
                                        radioInfo.Unit = moduleMapParam.Unit;
                                    }
                                    radioInfo.IsSelected = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates only the missing parts of the dataset section, so mappings and units loaded from
        /// a workflow survive. JWorkflowData must be non-null.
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
            if (!((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_units"))
            {
                JWorkflowData[DICT_DATA]["dict_units"] = new JObject();
            }
        }

        /// <summary>
        /// Handed to the mapping panes as the check run before a radio selection changes. With no
        /// dose section yet there is nothing downstream to lose, so it allows the change without
        /// asking; otherwise the user must confirm. The info argument is not read.
        /// </summary>
        private bool ValidateDataRadioChangeHander(RadioInfo info = null)
        {
            bool result = true;
            if (JWorkflowData == null || !JWorkflowData.ContainsKey(DICT_DATA_DOSE))
            {
                return result;
            }
            return ReadyToChangeDataset();
        }

        /// <summary>
        /// Resets the dataset itself: clears the variable mapping, blanks data_id, empties the
        /// panes, units and source text, and then removes every later section through
        /// CleanSettingExceptData. The cast assumes "dict_var_names" exists whenever the dataset
        /// section does.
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
                MappingDataItemPanes.Clear();
                foreach (var item in ModuleDataMapParams)
                {
                    item.Unit = string.Empty;
                }
                DataSourcePrompt = string.Empty;
            }
            CleanSettingExceptData();
        }

        /// <summary>
        /// Removes the dose, start-value, settings and unit-output sections and resets their HasSet
        /// flags so NextHandler rebuilds them. Generated CSVs are queued for archive deletion, and
        /// the run button is disabled. DocumentViewModel must be non-null whenever JWorkflowData
        /// is.
        /// </summary>
        private void CleanSettingExceptData()
        {
            if (DocumentViewModel != null && DocumentViewModel.PromptPojo != null)
            {
                DocumentViewModel.PromptPojo.CleanPrompt();
            }
            if (JWorkflowData != null)
            {
                if (JWorkflowData.ContainsKey(DICT_DATA_DOSE))
                {
                    JWorkflowData.Remove(DICT_DATA_DOSE);
                    HasSetDose = false;
                    // Only files that still exist on disk are queued; the archive entry is named
                    // after the temp file, matching what SaveHandler copied in.
                    if (!string.IsNullOrEmpty(DoseCsvFile) && File.Exists(DoseCsvFile))
                    {
                        _deleteFiles.Add("data/" + Path.GetFileName(DoseCsvFile));
                    }
                    DoseCsvFile = string.Empty;
                    DoseSourcePrompt = string.Empty;
                    _selectedDosePojo = null;

                    MappingDoseItemPanes.Clear();
                    ModuleDoseMapParams.Clear();
                }
                if (JWorkflowData.ContainsKey(DICT_START_VALUES))
                {
                    JWorkflowData.Remove(DICT_START_VALUES);
                    HasSetInitial = false;
                    if (!string.IsNullOrEmpty(InitialCsvFile) && File.Exists(InitialCsvFile))
                    {
                        _deleteFiles.Add("data/" + Path.GetFileName(InitialCsvFile));
                    }
                    InitialCsvFile = string.Empty;
                    InitialSourcePrompt = string.Empty;
                    _selectedInitialPojo = null;

                    ModuleInitialMapParams.Clear();
                    MappingInitialItemPanes.Clear();
                }
                // Either key triggers removal of both, because SetSettings and SetUnitOutput are
                // always rebuilt together in step 3.
                if (JWorkflowData.ContainsKey(DICT_OPTIM_PARAMS) || JWorkflowData.ContainsKey(DICT_UNIT_OUTPUT))
                {
                    JWorkflowData.Remove(DICT_OPTIM_PARAMS);
                    JWorkflowData.Remove(DICT_UNIT_OUTPUT);
                    HasSetSettings = false;
                }

                OnPropertyChanged("JWorkflowData");
                DocumentViewModel.RunButtonEnabled = false;
            }
        }

        /// <summary>
        /// Asks for confirmation before a dataset change wipes later settings. On confirmation it
        /// clears either everything (cleanDataset true) or only the later sections. The returned
        /// value is whatever the Closed callback has stored in result by the time OpenConfirmDialog
        /// returns.
        /// </summary>
        private bool ReadyToChangeDataset(bool cleanDataset = false)
        {
            bool result = true;

            DialogParameters dialogParameters = new DialogParameters()
            {
                Header = Translation._("警告"),
                Content = Translation._("改变主数据设置将清空后续设置，是否继续？"),
                OkButtonContent = Translation._("继续"),
                CancelButtonContent = Translation._("还原"),
                Owner = Application.Current.MainWindow,
                Closed = (s, e) =>
                {
                    // DialogResult is a nullable bool; comparing with true makes a dialog closed
                    // without either button count as a refusal.
                    result = (e.DialogResult == true);
                    if (result)
                    {
                        if (cleanDataset)
                        {
                            CleanSettingIncludeData();
                        }
                        else
                        {
                            CleanSettingExceptData();
                        }
                    }
                }
            };
            OpenConfirmDialog(dialogParameters);

            return result;
        }

        /// <summary>
        /// Chooses the dataset source in priority order. First comes an explicit pojo, accepted
        /// only after confirmation and with later sections cleared. Next comes the workflow's
        /// "data-value" resource when it differs from the stored data_id. Last comes the stored
        /// data_id. It then builds the mapping panes and records the ID. If no source resolves, the
        /// units are initialised but the panes stay empty.
        /// </summary>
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
                    // Usually finds nothing left to remove, because the confirmation callback has
                    // already cleared the later sections; each section is removed only if still
                    // present.
                    CleanSettingExceptData();
                }
                else
                {
                    return;
                }
            }

            InitDatasetJObject();

            // Fills ModuleDataMapParams only when it is still empty, so calling SetDataset again
            // keeps the user's unit choices.
            InitMapParams("data", (JObject)JWorkflowData[DICT_DATA]["dict_units"], ModuleDataMapParams);

            ProjectPojo projectPojo = null;
            if (newDatasetPojo != null)
            {
                projectPojo = newDatasetPojo;
            }
            else if (_selectedWorkflowPojo != null && _selectedWorkflowPojo.ResourcesDic != null
                && _selectedWorkflowPojo.ResourcesDic.ContainsKey("data-value") && ((JObject)JWorkflowData[DICT_DATA]).ContainsKey("data_id")
                && _selectedWorkflowPojo.ResourcesDic["data-value"] != JWorkflowData[DICT_DATA]["data_id"].ToString())
            {
                // A workflow whose stored resource ID differs from the document's data_id is
                // treated as authoritative; the document is updated to that ID when the node still
                // exists.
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

            JObject jObject = (JObject)this.JWorkflowData[DICT_DATA];
            // A different dataset invalidates the old column mapping, so the mapping is replaced
            // with an empty object before the panes are rebuilt. Re-selecting the same dataset
            // keeps it.
            if (jObject["data_id"] != null && jObject["data_id"].ToString() != projectPojo.ID)
            {
                jObject["dict_var_names"] = new JObject();
            }

            DataSourcePrompt = Translation._("来源") + ": " + ModuleImportDocumentHelper.GetSourcePromptOfProjectPojo(projectPojo);

            // The helper is shared by all three sections, selected by the "data" key. It receives
            // the section by ref together with the radio-change check, so a selection change can
            // trigger the confirmation flow.
            ModuleImportDocumentHelper.InitMappingDoseItemPanes(projectPojo.ID, "data", ref jObject, ModuleDataMapParams, MappingDataItemPanes, ValidateDataRadioChangeHander, _defaultHorizontalradioInfosDic);

            // Written last so the comparison above still sees the previous ID.
            JWorkflowData[DICT_DATA]["data_id"] = projectPojo.ID;
        }

        /// <summary>
        /// Opens a fixed-size 600x450 picker. The chosen node comes back through SetExternalDataset
        /// with ImportMode.Data.
        /// </summary>
        private void SelectDataHandler()
        {
            ModuleDataImportList content = new ModuleDataImportList();
            DialogWindow dialogWindow = new DialogWindow();
            dialogWindow.WindowHeader = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.SelectData;
            dialogWindow.WindowContent = content;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;
            ((ModuleDataImportListViewModel)content.DataContext).SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.Data);
            OpenWindow(dialogWindow);
        }

        /// <summary>
        /// Without a dose section nothing downstream would be lost, so the dataset is cleared at
        /// once; otherwise the user must confirm first.
        /// </summary>
        private void CleanDataHandler()
        {
            if (JWorkflowData == null || !JWorkflowData.ContainsKey(DICT_DATA_DOSE))
            {
                CleanSettingIncludeData();
                return;
            }
            ReadyToChangeDataset(true);
        }

        /// <summary>
        /// Checks only necessary parameters, in collection order, and stops at the first problem. A
        /// parameter that is unset, or that needs a unit whose Unit is empty, produces a message
        /// naming its localised header.
        /// </summary>
        private bool ValidateDataMappingValue()
        {
            foreach (var item in _moduleDataMapParams)
            {
                if (item.IsNecessary)
                {
                    if (!item.HasSet)
                    {
                        ThrowExceptionDialog(
                            string.Format(Translation._("请设定 \"{0}\""),
                            DravoLio.Startup.Localization.Languages.MouduleMappingHeader.Resources.GetResourceByKey(item.Name)));
                        return false;
                    }
                    if (item.HasUnit && item.Unit == "")
                    {
                        ThrowExceptionDialog(
                            string.Format(Translation._("{0} 的单位缺失"),
                            DravoLio.Startup.Localization.Languages.MouduleMappingHeader.Resources.GetResourceByKey(item.Name)));
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        #region dose
        /// <summary>
        /// Label of the dose action button. It starts with the input-mode text, and the DoseMode
        /// setter switches it.
        /// </summary>
        private string _doseCommandPrompt = Translation._("选择分层");
        public string DoseCommandPrompt
        {
            get { return _doseCommandPrompt; }
            set
            {
                if (_doseCommandPrompt != value)
                {
                    _doseCommandPrompt = value;
                    OnPropertyChanged("DoseCommandPrompt");
                }
            }
        }

        /// <summary>
        /// Replaced rather than re-targeted when DoseMode changes, so a PropertyChanged event is
        /// raised for the binding to pick up the new instance.
        /// </summary>
        public RelayCommand DoseCommand { get; set; }

        /// <summary>
        /// Full temp path of the input-mode dose CSV. Its file name without extension doubles as
        /// the dose data_id and the archive entry name.
        /// </summary>
        private string _doseCsvFile;
        public string DoseCsvFile
        {
            get { return _doseCsvFile; }
            set
            {
                if (_doseCsvFile != value)
                {
                    _doseCsvFile = value;
                    OnPropertyChanged("DoseCsvFile");
                }
            }
        }

        /// <summary>
        /// The dataset chosen for import mode. It is kept while the mode is switched so that
        /// switching back to import mode restores its ID.
        /// </summary>
        private ProjectPojo _selectedDosePojo;
        private DoseImportMode _doseMode;
        /// <summary>
        /// Switching mode swaps the button and its command, then swaps the document's dose data_id
        /// and mapping to the copies saved for that mode. For example, a switch to input mode with
        /// the CSV at temp/abc.csv sets data_id to "abc". Setting the current mode again does
        /// nothing.
        /// </summary>
        public DoseImportMode DoseMode
        {
            get { return _doseMode; }
            set
            {
                if (_doseMode != value)
                {
                    _doseMode = value;
                    if (_doseMode == DoseImportMode.InputMode)
                    {
                        DoseCommandPrompt = Translation._("选择分层");
                        DoseCommand = new RelayCommand(SelectDoseVariablesHandler);
                        OnPropertyChanged("DoseCommand");
                    }
                    else
                    {
                        DoseCommandPrompt = Translation._("选择数据");
                        DoseCommand = new RelayCommand(SelectDoseHandler);
                        OnPropertyChanged("DoseCommand");
                    }
                    OnPropertyChanged("DoseMode");
                    if (_doseMode == DoseImportMode.InputMode && !string.IsNullOrEmpty(DoseCsvFile) && File.Exists(DoseCsvFile))
                    {
                        if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA_DOSE))
                        {
                            JWorkflowData[DICT_DATA_DOSE]["data_id"] = Path.GetFileNameWithoutExtension(DoseCsvFile);
                            // Deep copies keep later edits to the document from changing the
                            // mapping saved for each mode.
                            JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = JsonHelper.DeepCopy(dict_var_names_DoseInputMode);
                        }
                    }
                    else if (_doseMode == DoseImportMode.ImportMode)
                    {
                        if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_DATA_DOSE))
                        {
                            if (_selectedDosePojo != null)
                            {
                                JWorkflowData[DICT_DATA_DOSE]["data_id"] = _selectedDosePojo.ID;
                            }
                            else
                            {
                                // Import mode without a selected dataset leaves data_id empty
                                // rather than keeping the CSV's ID.
                                JWorkflowData[DICT_DATA_DOSE]["data_id"] = "";
                            }
                            JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = JsonHelper.DeepCopy(dict_var_names_DoseImportMode);
                        }
                    }
                }
            }
        }

        private string _doseSourcePrompt;
        public string DoseSourcePrompt
        {
            get { return _doseSourcePrompt; }
            set
            {
                if (_doseSourcePrompt != value)
                {
                    _doseSourcePrompt = value;
                    OnPropertyChanged("DoseSourcePrompt");
                }
            }
        }

        /// <summary>
        /// Number of administrations stored under the dose section's "setting". The getter falls
        /// back to 1 when the value is missing or cannot be converted.
        /// </summary>
        public double AdministrationTimes
        {
            get
            {
                try
                {
                    return (double)JWorkflowData[DICT_DATA_DOSE]["setting"]["admin_time"];
                }
                catch
                {
                    return 1;
                }
            }
            // Values below 1 become 1, and the value is stored as an int. For example, 2.9 is
            // saved as 2. A real change regenerates the dose CSV through UpdateFileDose. That
            // requires the dose "setting" object, the main "sort" array and DoseCsvGridView to
            // exist, or the setter throws.
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                // The JToken indexer yields null for a missing key, which counts as a change and
                // writes the value.
                if (JWorkflowData[DICT_DATA_DOSE]["setting"]["admin_time"] == null || (double)JWorkflowData[DICT_DATA_DOSE]["setting"]["admin_time"] != value)
                {
                    JWorkflowData[DICT_DATA_DOSE]["setting"]["admin_time"] = (int)value;
                    OnPropertyChanged("AdministrationTimes");
                    string[] sort = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();
                    SortByDataMappingItems(ref sort, MappingDataItemPanes);
                    UpdateFileDose(sort, _doseStratifyVariables);
                }
            }
        }

        /// <summary>
        /// Copies of the algorithm's "dose" templates, filled by InitMapParams.
        /// CleanSettingExceptData empties the collection so it is rebuilt.
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleDoseMapParams = new ObservableCollection<ModuleMapParam>();
        public ObservableCollection<ModuleMapParam> ModuleDoseMapParams
        {
            get { return _moduleDoseMapParams; }
            set
            {
                _moduleDoseMapParams = value;
                OnPropertyChanged("ModuleDoseMapParams");
            }
        }

        /// <summary>
        /// Dose dataset columns offered for mapping in import mode, built by
        /// ModuleImportDocumentHelper.
        /// </summary>
        private ObservableCollection<MappingItemObject> _mappingDoseItemPanes = new ObservableCollection<MappingItemObject>();
        public ObservableCollection<MappingItemObject> MappingDoseItemPanes
        {
            get => _mappingDoseItemPanes;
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
        /// Stratification columns currently used for the generated dose CSV. It is restored from
        /// the saved "sort" when an existing CSV is reloaded, and replaced by UpdateFileDose.
        /// </summary>
        private string[] _doseStratifyVariables = new string[] { };

        /// <summary>
        /// Dose mappings saved separately for input mode (from the service) and import mode (from
        /// the user's pane choices). The DoseMode setter copies the matching one into the document.
        /// </summary>
        private JObject dict_var_names_DoseInputMode = new JObject();
        private JObject dict_var_names_DoseImportMode = new JObject();
        /// <summary>
        /// Never assigned within this class. It must be set before step 2, SaveHandler and
        /// ValidateModel, all of which dereference it.
        /// </summary>
        public CsvGridView DoseCsvGridView;

        /// <summary>
        /// Creates only missing dose keys; admin_time defaults to 1, matching the
        /// AdministrationTimes fallback.
        /// </summary>
        private void InitDoseJObject()
        {
            if (!JWorkflowData.ContainsKey(DICT_DATA_DOSE))
            {
                JWorkflowData[DICT_DATA_DOSE] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("dict_var_names"))
            {
                JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("dict_units"))
            {
                JWorkflowData[DICT_DATA_DOSE]["dict_units"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("setting"))
            {
                JWorkflowData[DICT_DATA_DOSE]["setting"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_DATA_DOSE]["setting"]).ContainsKey("admin_time"))
            {
                JWorkflowData[DICT_DATA_DOSE]["setting"]["admin_time"] = 1;
            }
        }

        /// <summary>
        /// Fills moduleMapParams once from the algorithm templates for key, each copy loaded with
        /// the given JSON units. It also builds the default radio list for key once. It does
        /// nothing when the algorithm has no templates for key or the collection is not empty.
        /// </summary>
        private void InitMapParams(string key, JObject jObject, ObservableCollection<ModuleMapParam> moduleMapParams)
        {
            if (!_algorithm.ModuleMapDic.ContainsKey(key))
            {
                return;
            }
            if (moduleMapParams.Count == 0)
            {
                foreach (var item in _algorithm.ModuleMapDic[key])
                {
                    ModuleMapParam mapParam = item.CopySelf();
                    mapParam.SetJsonData(jObject);
                    // The added object is a copy of the one that received SetJsonData, so the
                    // template in ModuleMapDic is left untouched.
                    moduleMapParams.Add(mapParam.CopySelf());
                }
                if (!_defaultHorizontalradioInfosDic.ContainsKey(key))
                {
                    _defaultHorizontalradioInfosDic[key] = new ObservableCollection<RadioInfo>();
                }
                if (_defaultHorizontalradioInfosDic[key].Count == 0)
                {
                    foreach (var item in _algorithm.ModuleMapDic[key])
                    {
                        if (item.Name != "")
                        {
                            RadioInfo radioInfo;
                            // A template named "None" yields a RadioInfo with a null name;
                            // templates with an empty name get no radio.
                            if (item.Name == "None")
                            {
                                radioInfo = new RadioInfo(null, item.Key);
                            }
                            else
                            {
                                radioInfo = new RadioInfo(item.Name, item.Key);
                            }
                            _defaultHorizontalradioInfosDic[key].Add(radioInfo);
                        }
                    }
                }
                // Builds the bound property name from the key, for example "dose" gives
                // "ModuleDoseMapParams".
                OnPropertyChanged("Module" + key.Substring(0, 1).ToUpper() + key.Substring(1) + "MapParams");
            }
        }

        /// <summary>
        /// Resolves the dose source in the same priority order as SetDataset, but without asking
        /// for confirmation. When a dataset is found, it enters import mode with that dataset's
        /// mapping. Otherwise it enters input mode, extracting a previously generated CSV when a
        /// data_id is stored or defaulting units from the main dataset when none is.
        /// </summary>
        public void SetDose(ProjectPojo newDatasetPojo = null)
        {
            if (JWorkflowData == null)
            {
                return;
            }

            InitDoseJObject();

            InitMapParams("dose", (JObject)JWorkflowData[DICT_DATA_DOSE]["dict_units"], ModuleDoseMapParams);

            ProjectPojo projectPojo = null;
            if (newDatasetPojo != null)
            {
                projectPojo = newDatasetPojo;
            }
            else if (_selectedWorkflowPojo != null && _selectedWorkflowPojo.ResourcesDic != null
                && _selectedWorkflowPojo.ResourcesDic.ContainsKey("dose-value") && ((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("data_id")
                && _selectedWorkflowPojo.ResourcesDic["dose-value"] != JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString())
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
                    string data_id = JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString();
                    string extractPath = Common.AllTempDirectory + data_id + ".csv";
                    // A stored ID that matches no project node is taken to be a generated CSV
                    // saved in the archive as "data/<id>.csv".
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + data_id + ".csv", extractPath);
                    if (File.Exists(extractPath))
                    {
                        DoseCsvFile = extractPath;
                    }
                }
                else
                {
                    // With no stored dose at all, empty dose units take the main dataset's units
                    // for the same keys.
                    SetDefaultUnit(ModuleDoseMapParams, (JObject)JWorkflowData[DICT_DATA]["dict_units"]);
                }
                DoseMode = DoseImportMode.InputMode;
                return;
            }
            else
            {
                _selectedDosePojo = projectPojo;
            }

            DoseSourcePrompt = Translation._("来源") + ": " + ModuleImportDocumentHelper.GetSourcePromptOfProjectPojo(projectPojo);

            JObject jObject = (JObject)JWorkflowData[DICT_DATA_DOSE];
            if (jObject["data_id"] != null && jObject["data_id"].ToString() != projectPojo.ID)
            {
                // When the import target changed, the document's mapping is taken from the saved
                // import-mode mapping instead of the stale one in the section.
                jObject["dict_var_names"] = dict_var_names_DoseImportMode;
            }
            else
            {
                // Same dataset as before: the section's current mapping becomes the saved
                // import-mode copy.
                dict_var_names_DoseImportMode = JsonHelper.DeepCopy((JObject)jObject["dict_var_names"]);
                jObject["dict_var_names"] = dict_var_names_DoseImportMode;
            }

            ModuleImportDocumentHelper.InitMappingDoseItemPanes(projectPojo.ID, "dose", ref jObject, ModuleDoseMapParams, MappingDoseItemPanes, ValidateDataRadioChangeHander, _defaultHorizontalradioInfosDic);

            JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = dict_var_names_DoseImportMode;
            JWorkflowData[DICT_DATA_DOSE]["data_id"] = projectPojo.ID;

            // Set after data_id is written. If the mode actually changes, the setter writes
            // _selectedDosePojo.ID and a copy of the import mapping again.
            DoseMode = DoseImportMode.ImportMode;
        }

        /// <summary>
        /// Fills only units that are still empty and whose key exists in dict_unit, and marks them
        /// as defaults. Units the user already set are kept.
        /// </summary>
        private void SetDefaultUnit(ObservableCollection<ModuleMapParam> moduleMapParams, JObject dict_unit)
        {
            foreach (var item in moduleMapParams)
            {
                if (string.IsNullOrEmpty(item.Unit) && dict_unit.ContainsKey(item.Key))
                {
                    item.Unit = dict_unit[item.Key].ToString();
                    item.IsDefaultUnit = true;
                }
            }
        }

        /// <summary>
        /// Prepares the input-mode dose CSV. A stored data_id that names no project node is treated
        /// as a CSV saved in the archive. It is extracted and loaded, and its mapping and
        /// stratification are restored. Otherwise a new CSV is generated under a fresh GUID name
        /// with the "create" action.
        /// </summary>
        private void MakeNewFileDose()
        {
            if (JWorkflowData == null)
            {
                return;
            }
            string guid;
            string csvPath;
            if (JWorkflowData.ContainsKey(DICT_DATA_DOSE) && ((JObject)JWorkflowData[DICT_DATA_DOSE]).ContainsKey("data_id"))
            {
                string data_id = JWorkflowData[DICT_DATA_DOSE]["data_id"].ToString();
                ProjectPojo projectPojo = ProjectExplorer.FindProjectPojoById(data_id);
                // An empty data_id or one belonging to a project dataset skips extraction and
                // falls through to generating a new file.
                if (!string.IsNullOrEmpty(data_id) && projectPojo == null)
                {
                    string extractPath = Common.AllTempDirectory + data_id + ".csv";
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + data_id + ".csv", extractPath);
                    DoseCsvFile = extractPath;
                    if (File.Exists(DoseCsvFile))
                    {
                        DoseCsvGridView.CsvFilePath = DoseCsvFile;
                        DoseCsvGridView.LoadCsvfile();
                        dict_var_names_DoseInputMode = JsonHelper.DeepCopy((JObject)JWorkflowData[DICT_DATA_DOSE]["dict_var_names"]);
                        _doseStratifyVariables = ((JArray)dict_var_names_DoseInputMode["sort"]).Values<string>().ToArray();
                        return;
                    }
                }
            }

            // Draws GUIDs until the temp path is unused, so an existing file is never overwritten.
            do
            {
                guid = Guid.NewGuid().ToString();
                csvPath = Common.AllTempDirectory + guid + ".csv";
            }
            while (File.Exists(csvPath));

            try
            {
                string[] sort = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();
                SortByDataMappingItems(ref sort, MappingDataItemPanes);
                // The service receives the target path, the archive, the main dataset ID, the
                // pane-ordered variables, the module name, the administration count and the
                // stratification columns.
                XmlRpcStruct rpcResult = service.NewFileDose(csvPath, EnvironmentManager.ZipFilePath, JWorkflowData["dict_data"]["data_id"].ToString(), sort, _moduleName, (int)AdministrationTimes, _doseStratifyVariables, "create");
                JsonHelper.HashTableToJObject((Hashtable)((Hashtable)rpcResult)["dict_var_names"], dict_var_names_DoseInputMode);
                DoseCsvFile = csvPath;
                DoseCsvGridView.CsvFilePath = csvPath;
                DoseCsvGridView.LoadCsvfile();
                // Only in input mode is the document pointed at the new CSV; in import mode it
                // keeps the dataset ID until the user switches modes.
                if (DoseMode == DoseImportMode.InputMode && JWorkflowData.ContainsKey(DICT_DATA_DOSE))
                {
                    JWorkflowData[DICT_DATA_DOSE]["data_id"] = Path.GetFileNameWithoutExtension(DoseCsvFile);
                    JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = dict_var_names_DoseInputMode;
                }
            }
            catch (Exception e)
            {
                // With PK disabled, a "NOT FOUND" error from the service is swallowed silently;
                // any other error is shown.
                if (!Common.PkEnabled && e.Message == "NOT FOUND")
                {
                    return;
                }
                ThrowExceptionDialog(e.Message);
            }
        }

        private void SelectDoseHandler()
        {
            ModuleDataImportList content = new ModuleDataImportList();
            DialogWindow dialogWindow = new DialogWindow();
            dialogWindow.WindowHeader = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.SelectData;
            dialogWindow.WindowContent = content;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;
            ((ModuleDataImportListViewModel)content.DataContext).SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.DoseOrSlope);
            OpenWindow(dialogWindow);
        }

        /// <summary>
        /// Requires the main dataset's "sort" array. The dialog offers those columns with the
        /// current dose stratification preselected, and the choice comes back through
        /// SetStratifyVariables as VariableType.Dose.
        /// </summary>
        private void SelectDoseVariablesHandler()
        {
            if (JWorkflowData == null || !JWorkflowData.ContainsKey(DICT_DATA) || !((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names") || !((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
            {
                return;
            }
            ModuleSelectStratifyVariableList content = new ModuleSelectStratifyVariableList();
            DialogWindow dialogWindow = new DialogWindow();
            dialogWindow.WindowHeader = Translation._("选择分层变量");
            dialogWindow.WindowContent = content;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;
            ((ModuleSelectStratifyVariableListViewModel)content.DataContext).SetInitialParams(((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray(), _doseStratifyVariables, this, ModuleSelectStratifyVariableListViewModel.VariableType.Dose);
            OpenWindow(dialogWindow);
        }

        private bool ValidateNewFileDose()
        {
            return true;
        }
        #endregion

        #region Initial
        /// <summary>
        /// Text shown for the imported start-value dataset, built like DataSourcePrompt.
        /// </summary>
        private string _initialSourcePrompt;
        public string InitialSourcePrompt
        {
            get { return _initialSourcePrompt; }
            set
            {
                if (_initialSourcePrompt != value)
                {
                    _initialSourcePrompt = value;
                    OnPropertyChanged("InitialSourcePrompt");
                }
            }
        }

        /// <summary>
        /// Label of the start-value action button, switched by InitialMode like DoseCommandPrompt.
        /// </summary>
        private string _initialCommandPrompt = Translation._("选择分层");
        public string InitialCommandPrompt
        {
            get { return _initialCommandPrompt; }
            set
            {
                if (_initialCommandPrompt != value)
                {
                    _initialCommandPrompt = value;
                    OnPropertyChanged("InitialCommandPrompt");
                }
            }
        }

        public RelayCommand InitialCommand { get; set; }

        private DoseImportMode _initialMode;

        /// <summary>
        /// Mirrors DoseMode for the start values inside "dict_data_customized_start_values". It
        /// swaps the command and button text, then the data_id and mapping for the chosen mode.
        /// Nothing is written when that sub-object is missing.
        /// </summary>
        public DoseImportMode InitialMode
        {
            get { return _initialMode; }
            set
            {
                if (_initialMode != value)
                {
                    _initialMode = value;
                    OnPropertyChanged("InitialMode");
                    if (_initialMode == DoseImportMode.InputMode)
                    {
                        InitialCommandPrompt = Translation._("选择分层");
                        InitialCommand = new RelayCommand(SelectInitialVariablesHandler);
                        OnPropertyChanged("InitialCommand");
                    }
                    else
                    {
                        InitialCommandPrompt = Translation._("选择数据");
                        InitialCommand = new RelayCommand(SelectInitialHandler);
                        OnPropertyChanged("InitialCommand");
                    }
                    if (_initialMode == DoseImportMode.InputMode && !string.IsNullOrEmpty(InitialCsvFile) && File.Exists(InitialCsvFile))
                    {
                        if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_START_VALUES) && ((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values"))
                        {
                            JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"] = Path.GetFileNameWithoutExtension(InitialCsvFile);
                            JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"] = JsonHelper.DeepCopy(dict_var_names_InitialInputMode);
                        }
                    }
                    else if (_initialMode == DoseImportMode.ImportMode)
                    {
                        if (JWorkflowData != null && JWorkflowData.ContainsKey(DICT_START_VALUES) && ((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values"))
                        {
                            if (_selectedInitialPojo == null)
                            {
                                JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"] = "";
                            }
                            else
                            {
                                JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"] = _selectedInitialPojo.ID;
                            }
                            JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"] = JsonHelper.DeepCopy(dict_var_names_InitialImportMode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies of the algorithm's "initial" templates. In import mode each entry except "none"
        /// must be set before validation passes.
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleInitialMapParam = new ObservableCollection<ModuleMapParam>();
        public ObservableCollection<ModuleMapParam> ModuleInitialMapParams
        {
            get { return _moduleInitialMapParam; }
            set
            {
                _moduleInitialMapParam = value;
                OnPropertyChanged("ModuleInitialMapParams");
            }
        }

        /// <summary>
        /// Start-value dataset columns offered for mapping in import mode.
        /// </summary>
        private ObservableCollection<MappingItemObject> _mappingInitialItemPanes = new ObservableCollection<MappingItemObject>();
        public ObservableCollection<MappingItemObject> MappingInitialItemPanes
        {
            get => _mappingInitialItemPanes;
            set
            {
                if (_mappingInitialItemPanes != value)
                {
                    _mappingInitialItemPanes = value;
                    OnPropertyChanged("MappingInitialItemPanes");
                }
            }
        }

        /// <summary>
        /// Start-value mappings saved per mode, as with the dose pair.
        /// </summary>
        private JObject dict_var_names_InitialInputMode = new JObject();
        private JObject dict_var_names_InitialImportMode = new JObject();

        /// <summary>
        /// Full temp path of the input-mode start-value CSV. Its name without extension doubles as
        /// the stored data_id.
        /// </summary>
        private string _initiaCsvFile = "";
        public string InitialCsvFile
        {
            get { return _initiaCsvFile; }
            set
            {
                if (_initiaCsvFile != value)
                {
                    _initiaCsvFile = value;
                    OnPropertyChanged("InitialCsvFile");
                }
            }
        }

        /// <summary>
        /// "auto" in the start-values section. It reads as true when missing. While true, the
        /// customised start values are neither validated nor stored, and their CSV is queued for
        /// deletion on save. The setter throws if the section is missing.
        /// </summary>
        public bool IsAutoCalculate
        {
            get { try { return (bool)JWorkflowData[DICT_START_VALUES]["auto"]; } catch { return true; } }
            set
            {
                if ((bool)JWorkflowData[DICT_START_VALUES]["auto"] != value)
                {
                    JWorkflowData[DICT_START_VALUES]["auto"] = value;
                    OnPropertyChanged("IsAutoCalculate");
                }
            }
        }

        private ProjectPojo _selectedInitialPojo;
        /// <summary>
        /// Never assigned within this class; MakeNewFileInitial, SaveHandler, ValidateModel and
        /// ValidateInitialValue read it.
        /// </summary>
        public CsvGridView InitialCsvGridView;
        /// <summary>
        /// Stratification columns for the generated start-value CSV, restored on reload and
        /// replaced by UpdateFileInitial.
        /// </summary>
        private string[] _initialStratifyVariables = new string[] { };
        /// <summary>
        /// Opens the same 600x450 picker as the dataset; the choice returns through
        /// SetExternalDataset with ImportMode.Initial.
        /// </summary>
        private void SelectInitialHandler()
        {
            ModuleDataImportList content = new ModuleDataImportList();
            DialogWindow dialogWindow = new DialogWindow();
            dialogWindow.WindowHeader = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.SelectData;
            dialogWindow.WindowContent = content;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;
            ((ModuleDataImportListViewModel)content.DataContext).SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.Initial);
            OpenWindow(dialogWindow);
        }
        /// <summary>
        /// Same as the dose variant; the choice returns through SetStratifyVariables as
        /// VariableType.Initial.
        /// </summary>
        private void SelectInitialVariablesHandler()
        {
            if (JWorkflowData == null || !JWorkflowData.ContainsKey(DICT_DATA) || !((JObject)JWorkflowData[DICT_DATA]).ContainsKey("dict_var_names") || !((JObject)JWorkflowData[DICT_DATA]["dict_var_names"]).ContainsKey("sort"))
            {
                return;
            }
            ModuleSelectStratifyVariableList content = new ModuleSelectStratifyVariableList();
            DialogWindow dialogWindow = new DialogWindow();
            dialogWindow.WindowHeader = Translation._("选择分层变量");
            dialogWindow.WindowContent = content;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;
            ((ModuleSelectStratifyVariableListViewModel)content.DataContext).SetInitialParams(((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray(), _initialStratifyVariables, this, ModuleSelectStratifyVariableListViewModel.VariableType.Initial);
            OpenWindow(dialogWindow);
        }
        /// <summary>
        /// Prepares the input-mode start-value CSV like MakeNewFileDose, with one difference. If a
        /// stored ID names no project node and its archive file could not be extracted, that ID is
        /// reused as the new file name. For example, data_id "abc" gives temp/abc.csv, unless that
        /// path already exists.
        /// </summary>
        private void MakeNewFileInitial()
        {
            if (JWorkflowData == null)
            {
                return;
            }
            string guid = null;
            string csvPath;
            if (JWorkflowData.ContainsKey(DICT_START_VALUES) && ((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values") && ((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]).ContainsKey("data_id"))
            {
                string data_id = JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"].ToString();
                ProjectPojo projectPojo = ProjectExplorer.FindProjectPojoById(data_id);
                if (!string.IsNullOrEmpty(data_id) && projectPojo == null)
                {
                    string extractPath = Common.AllTempDirectory + data_id + ".csv";
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + data_id + ".csv", extractPath);
                    InitialCsvFile = extractPath;
                    if (File.Exists(InitialCsvFile))
                    {
                        InitialCsvGridView.CsvFilePath = InitialCsvFile;
                        InitialCsvGridView.LoadCsvfile();
                        dict_var_names_InitialInputMode = JsonHelper.DeepCopy((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"]);
                        _initialStratifyVariables = ((JArray)dict_var_names_InitialInputMode["sort"]).Values<string>().ToArray();
                        return;
                    }
                    guid = data_id;
                }
            }

            csvPath = guid == null ? null : Common.AllTempDirectory + guid + ".csv";
            // A null path (no reusable ID) or an existing file draws fresh GUIDs until the path is
            // free.
            while (csvPath == null || File.Exists(csvPath))
            {
                guid = Guid.NewGuid().ToString();
                csvPath = Common.AllTempDirectory + guid + ".csv";
            }

            try
            {
                string[] sort = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();
                SortByDataMappingItems(ref sort, MappingDataItemPanes);
                XmlRpcStruct rpcResult = service.NewFileInitialValue(csvPath, EnvironmentManager.ZipFilePath, JWorkflowData["dict_data"]["data_id"].ToString(), sort, _moduleName, _initialStratifyVariables, "create");
                JsonHelper.HashTableToJObject((Hashtable)((Hashtable)rpcResult)["dict_var_names"], dict_var_names_InitialInputMode);
                InitialCsvFile = csvPath;
                InitialCsvGridView.CsvFilePath = csvPath;
                InitialCsvGridView.LoadCsvfile();
                if (InitialMode == DoseImportMode.InputMode && JWorkflowData.ContainsKey(DICT_START_VALUES) && ((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values"))
                {
                    JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"] = Path.GetFileNameWithoutExtension(InitialCsvFile);
                    JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"] = dict_var_names_InitialInputMode;
                }
            }
            catch (Exception e)
            {
                if (!Common.PkEnabled && e.Message == "NOT FOUND")
                {
                    return;
                }
                ThrowExceptionDialog(e.Message);
            }
        }

        /// <summary>
        /// Resolves the start-value source in the same order as SetDose, using the "start-value"
        /// resource and the data_id under "dict_data_customized_start_values". Without a dataset it
        /// enters input mode, extracting a stored CSV when one is named. Unlike the dose, no
        /// default units are applied.
        /// </summary>
        public void SetInitial(ProjectPojo newDatasetPojo = null)
        {
            if (JWorkflowData == null)
            {
                return;
            }

            InitInitialJObject();

            InitMapParams("initial", (JObject)JWorkflowData[DICT_START_VALUES]["dict_units"], ModuleInitialMapParams);

            ProjectPojo projectPojo = null;
            if (newDatasetPojo != null)
            {
                projectPojo = newDatasetPojo;
            }
            else if (_selectedWorkflowPojo != null && _selectedWorkflowPojo.ResourcesDic != null
                && _selectedWorkflowPojo.ResourcesDic.ContainsKey("start-value") && ((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]).ContainsKey("data_id")
                && _selectedWorkflowPojo.ResourcesDic["start-value"] != JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"].ToString())
            {
                projectPojo = ProjectExplorer.FindProjectPojoById(_selectedWorkflowPojo.ResourcesDic["start-value"]);
                if (projectPojo != null)
                {
                    JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"] = projectPojo.ID;
                }
            }
            else if (((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values") && ((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]).ContainsKey("data_id"))
            {
                projectPojo = ProjectExplorer.FindProjectPojoById(JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"].ToString());
            }

            if (projectPojo == null)
            {
                if (((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values") && ((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]).ContainsKey("data_id"))
                {
                    string data_id = JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"].ToString();
                    string extractPath = Common.AllTempDirectory + data_id + ".csv";
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + data_id + ".csv", extractPath);
                    if (File.Exists(extractPath))
                    {
                        InitialCsvFile = extractPath;
                    }
                }
                InitialMode = DoseImportMode.InputMode;
                return;
            }
            else
            {
                _selectedInitialPojo = projectPojo;
            }

            InitialSourcePrompt = Translation._("来源") + ": " + ModuleImportDocumentHelper.GetSourcePromptOfProjectPojo(projectPojo);

            JObject jObject = (JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"];
            if (jObject["data_id"] != null && jObject["data_id"].ToString() != projectPojo.ID)
            {
                // A changed import target takes the saved import-mode mapping rather than the one
                // tied to the previous ID.
                jObject["dict_var_names"] = dict_var_names_InitialImportMode;
            }
            else
            {
                dict_var_names_InitialImportMode = JsonHelper.DeepCopy((JObject)jObject["dict_var_names"]);
                jObject["dict_var_names"] = dict_var_names_InitialImportMode;
            }

            ModuleImportDocumentHelper.InitMappingDoseItemPanes(projectPojo.ID, "initial", ref jObject, ModuleInitialMapParams, MappingInitialItemPanes, ValidateDataRadioChangeHander, _defaultHorizontalradioInfosDic);

            JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"] = dict_var_names_InitialImportMode;
            JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["data_id"] = projectPojo.ID;

            // As in SetDose, the mode is set after the ID so the setter's import branch writes the
            // same dataset ID.
            InitialMode = DoseImportMode.ImportMode;
        }

        /// <summary>
        /// Adds only missing keys. "auto" defaults to true and raises IsAutoCalculate so the
        /// checkbox reflects it.
        /// </summary>
        private void InitInitialJObject()
        {
            if (!JWorkflowData.ContainsKey(DICT_START_VALUES))
            {
                JWorkflowData[DICT_START_VALUES] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("auto"))
            {
                JWorkflowData[DICT_START_VALUES]["auto"] = true;
                OnPropertyChanged("IsAutoCalculate");
            }

            if (!((JObject)JWorkflowData[DICT_START_VALUES]).ContainsKey("dict_data_customized_start_values"))
            {
                JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]).ContainsKey("dict_var_names"))
            {
                JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"] = new JObject();
            }
        }

        /// <summary>
        /// Passes at once when start values are auto-calculated. In input mode the grid must exist
        /// and every cell must be non-empty; for example, one blank cell in a 3x4 table fails. In
        /// import mode a dataset must be chosen and every parameter other than "none" must be set.
        /// </summary>
        private bool ValidateInitialValue()
        {
            if (!IsAutoCalculate)
            {
                if (InitialMode == DoseImportMode.InputMode)
                {
                    if (InitialCsvGridView == null || string.IsNullOrEmpty(InitialCsvFile))
                    {
                        ThrowExceptionDialog(Translation._("请确保 \"初值表格\" 填写完整"));
                        return false;
                    }
                    else
                    {
                        // Both bounds are the last index, so the loops include the final row and
                        // column.
                        int columnCount = InitialCsvGridView.Data.Columns.Count - 1;
                        int t = InitialCsvGridView.Data.Rows.Count - 1;
                        for (int i = 0; i <= t; i++)
                        {
                            for (int j = 0; j <= columnCount; j++)
                            {
                                if (string.IsNullOrEmpty(InitialCsvGridView.Data.Rows[i][j].ToString()))
                                {
                                    ThrowExceptionDialog(Translation._("请确保 \"初值表格\" 填写完整"));
                                    return false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (_selectedInitialPojo == null)
                    {
                        ThrowExceptionDialog("Target initial item is null");
                        return false;
                    }
                    foreach (var item in _moduleInitialMapParam)
                    {
                        if (item.Key != "none" && !item.HasSet)
                        {
                            ThrowExceptionDialog(
                                string.Format(Translation._("请设定 \"{0}\""),
                                DravoLio.Startup.Localization.Languages.MouduleMappingHeader.Resources.GetResourceByKey(item.Name)));
                            return false;
                        }
                    }
                }
            }

            return true;
        }
        #endregion

        #region settings
        /// <summary>
        /// Static, so every instance shares the same option list.
        /// </summary>
        private static ObservableCollection<string> _weightCoefficientPanes = new ObservableCollection<string> { "1", "1/C", "1/C/C", "1/Cpred", "1/Cpred/Cpred" };
        /// <summary>
        /// "weight_structure" from the settings. It reads as "uniform" when the section or key is
        /// missing; the setter throws if the key is absent.
        /// </summary>
        public string WeightStruct
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIM_PARAMS]["weight_structure"].ToString();
                }
                catch
                {
                    return "uniform";
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIM_PARAMS]["weight_structure"].ToString() != value)
                {
                    JWorkflowData[DICT_OPTIM_PARAMS]["weight_structure"] = value;
                    OnPropertyChanged("WeightStruct");
                }
            }
        }

        /// <summary>
        /// The single offered method is also the default used by the getter and by SetSettings.
        /// </summary>
        private static ObservableCollection<string> _algorithmMethodPanes = new ObservableCollection<string> { "Nelder-Mead" };
        public string AlgorithmMethod
        {
            get
            {
                try
                {
                    return JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["method"].ToString();
                }
                catch
                {
                    return _algorithmMethodPanes[0];
                }
            }
            set
            {
                if (JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["method"].ToString() != value)
                {
                    JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["method"] = value;
                    OnPropertyChanged("AlgorithmMethod");
                }
            }
        }

        /// <summary>
        /// Reads "maxiter.auto" and treats a missing value as true; the setter requires the path to
        /// exist.
        /// </summary>
        public bool IsAutoIterations
        {
            get { try { return (bool)JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"]["auto"]; } catch { return true; } }
            set
            {
                if ((bool)JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"]["auto"] != value)
                {
                    JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"]["auto"] = value;
                    OnPropertyChanged("IsAutoIterations");
                }
            }
        }

        /// <summary>
        /// Reads "maxiter.n" and falls back to 6000, the same default SetSettings writes.
        /// </summary>
        public int MaximumIterations
        {
            get
            {
                try { return (int)JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"]["n"]; } catch
                {
                    return 6000;
                }
            }
            set
            {
                if ((int)JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"]["n"] != value)
                {
                    JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"]["n"] = value;
                    OnPropertyChanged("MaximumIterations");
                }
            }
        }

        public ObservableCollection<string> WeightCoefficientPanes
        {
            get { return _weightCoefficientPanes; }
        }

        public ObservableCollection<string> AlgorithmMethodPanes
        {
            get { return _algorithmMethodPanes; }
        }

        /// <summary>
        /// Fills only missing settings and raises change notifications for the properties whose
        /// backing keys it created. The optimiser "configs" defaults are written only when
        /// "configs" itself is absent. "maxiter" is added on its own, so a loaded "configs" without
        /// it still gains auto true and n 6000.
        /// </summary>
        private void SetSettings()
        {
            if (JWorkflowData == null)
            {
                return;
            }
            if (!JWorkflowData.ContainsKey(DICT_OPTIM_PARAMS))
            {
                JWorkflowData[DICT_OPTIM_PARAMS] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_OPTIM_PARAMS]).ContainsKey("weight_structure"))
            {
                JWorkflowData[DICT_OPTIM_PARAMS]["weight_structure"] = "uniform";
                OnPropertyChanged("WeightStruct");
            }
            if (!((JObject)JWorkflowData[DICT_OPTIM_PARAMS]).ContainsKey("algorithm"))
            {
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]).ContainsKey("method"))
            {
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["method"] = _algorithmMethodPanes[0];
                OnPropertyChanged("AlgorithmMethod");
            }
            if (!((JObject)JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]).ContainsKey("configs"))
            {
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"] = new JObject();
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["disp"] = false;
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["xatol"] = 1.0E-05;
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["fatol"] = 1.0E-05;
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["adaptive"] = true;
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["threshold"] = 0.0001;
            }
            if (!((JObject)JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]).ContainsKey("maxiter"))
            {
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"] = new JObject();
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"]["auto"] = true;
                OnPropertyChanged("IsAutoIterations");
                JWorkflowData[DICT_OPTIM_PARAMS]["algorithm"]["configs"]["maxiter"]["n"] = 6000;
                OnPropertyChanged("MaximumIterations");
            }
        }

        /// <summary>
        /// Adds "default" true and an "unit_output" object with an empty entry for each parameter
        /// name, only where missing. Keys are case-sensitive, so "k01" and "K01" are separate
        /// entries.
        /// </summary>
        private void SetUnitOutput()
        {
            if (JWorkflowData == null)
            {
                return;
            }
            if (!JWorkflowData.ContainsKey(DICT_UNIT_OUTPUT))
            {
                JWorkflowData[DICT_UNIT_OUTPUT] = new JObject();
            }
            if (!((JObject)JWorkflowData[DICT_UNIT_OUTPUT]).ContainsKey("default"))
            {
                JWorkflowData[DICT_UNIT_OUTPUT]["default"] = true;
            }
            if (!((JObject)JWorkflowData[DICT_UNIT_OUTPUT]).ContainsKey("unit_output"))
            {
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"] = new JObject();
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["V_F"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["K01"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["CL"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["k21"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["k31"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["alpha"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["beta"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["gamma"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["Tlag"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["k01"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["A"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["B"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["Alpha"] = "";
                JWorkflowData[DICT_UNIT_OUTPUT]["unit_output"]["Beta"] = "";
            }
        }
        #endregion

        /// <summary>
        /// Ordered element-wise equality. ["A","B"] and ["B","A"] differ, while arrays of different
        /// length return false at once. Null arrays or elements throw.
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
        /// Callback from the stratification dialog. The choice is put in pane order before
        /// comparing, so picking [C, A] with panes A, B, C becomes [A, C]. An unchanged selection,
        /// or one made before any CSV exists, does nothing. Otherwise the matching CSV is
        /// regenerated with "update". Any error is shown.
        /// </summary>
        public void SetStratifyVariables(string[] stratifyVariables, ModuleSelectStratifyVariableListViewModel.VariableType variableType)
        {
            SortByDataMappingItems(ref stratifyVariables, MappingDataItemPanes);
            try
            {
                string[] sort = ((JArray)JWorkflowData[DICT_DATA]["dict_var_names"]["sort"]).Values<string>().ToArray();
                SortByDataMappingItems(ref sort, MappingDataItemPanes);
                switch (variableType)
                {
                    case ModuleSelectStratifyVariableListViewModel.VariableType.Dose:
                        if (CompareStringsIsSame(_doseStratifyVariables, stratifyVariables) || string.IsNullOrEmpty(DoseCsvFile))
                        {
                            return;
                        }
                        UpdateFileDose(sort, stratifyVariables);
                        break;

                    case ModuleSelectStratifyVariableListViewModel.VariableType.Initial:
                        if (CompareStringsIsSame(_initialStratifyVariables, stratifyVariables) || string.IsNullOrEmpty(InitialCsvFile))
                        {
                            return;
                        }
                        UpdateFileInitial(sort, stratifyVariables);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
            }
        }

        /// <summary>
        /// Saves grid edits first so the service's "update" starts from the current table. It then
        /// records the new stratification and rebuilds the input-mode mapping from a fresh object.
        /// The mapping is written into the document whichever dose mode is active, and the grid
        /// reloads the rewritten file.
        /// </summary>
        private void UpdateFileDose(string[] sort, string[] stratifyVariables)
        {
            DoseCsvGridView.SaveCsvFile();
            _doseStratifyVariables = stratifyVariables;
            XmlRpcStruct rpcResult = service.NewFileDose(DoseCsvFile, EnvironmentManager.ZipFilePath, JWorkflowData[DICT_DATA]["data_id"].ToString(), sort, _moduleName, (int)AdministrationTimes, _doseStratifyVariables, "update");
            dict_var_names_DoseInputMode = new JObject();
            JsonHelper.HashTableToJObject((Hashtable)((Hashtable)rpcResult)["dict_var_names"], dict_var_names_DoseInputMode);
            JWorkflowData[DICT_DATA_DOSE]["dict_var_names"] = dict_var_names_DoseInputMode;
            DoseCsvGridView.LoadCsvfile();
        }

        /// <summary>
        /// Same sequence as UpdateFileDose for the start-value CSV. The mapping goes under
        /// "dict_data_customized_start_values" and no administration count is sent.
        /// </summary>
        private void UpdateFileInitial(string[] sort, string[] stratifyVariables)
        {
            InitialCsvGridView.SaveCsvFile();
            _initialStratifyVariables = stratifyVariables;
            XmlRpcStruct rpcResult = service.NewFileInitialValue(InitialCsvFile, EnvironmentManager.ZipFilePath, JWorkflowData[DICT_DATA]["data_id"].ToString(), sort, _moduleName, _initialStratifyVariables, "update");
            dict_var_names_InitialInputMode = new JObject();
            JsonHelper.HashTableToJObject((Hashtable)((Hashtable)rpcResult)["dict_var_names"], dict_var_names_InitialInputMode);
            JWorkflowData[DICT_START_VALUES]["dict_data_customized_start_values"]["dict_var_names"] = dict_var_names_InitialInputMode;
            InitialCsvGridView.LoadCsvfile();
        }
    }
}
