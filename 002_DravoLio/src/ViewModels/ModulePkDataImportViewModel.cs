/*
 * Runs a multi-step import wizard that maps dataset columns onto a module's parameters, gathers
 * dose and start-value tables plus weighting and optimiser settings, and sends them to a backend
 * service as XmlRpcStruct trees. SetTargetProjectPojo starts each session: CleanDataHandler resets
 * state, InitParams builds the parameter lists and radio grids, and for an existing workflow the
 * saved settings are fetched and replayed onto them. NextHandler validates one step at a time and,
 * on the last step, runs ValidateModel and then MakeModel on a worker task. MakeModel creates or
 * updates the workflow, fits it, summarises the result and adds or refreshes its project-explorer
 * node.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CefSharp;
using CefSharp.Wpf;
using CookComputing.XmlRpc;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Services;
using DravoLio.Services.Logics;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Utilities.Helpers;
using DravoLio.Startup.Localization.Languages.ModuleImport;
using DravoLio.Utilities.Commons;
using DravoLio.Managers;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Holds one import session. Each of the three mapping areas (data, dose, initial) pairs a list
    /// of ModuleMapParam copies with a grid of MappingItemObject rows, one row per dataset column,
    /// whose RadioInfo buttons tie that column to a parameter key. The grids are rebuilt from
    /// scratch whenever a new target is chosen, so nothing in them outlives a call to
    /// SetTargetProjectPojo, SetTargetDosePojo or SetTargetInitialPojo.
    /// </summary>
    public class ModulePkDataImportViewModel : ViewModelBase, IDisposable
    {
        #region properties

        /// <summary>
        /// Created per instance; every backend call in this class (FetchParams, Update, FitRpc,
        /// ValidateModelData, NewFileDoseFromModel and the rest) goes through this one service
        /// object.
        /// </summary>
        private IModulePkDataImportService _modulePkDataImportService = new ModulePkDataImportService();
        /// <summary>
        /// Set by init to the algorithm chosen in ModuleImport; only its Key is used later, stored
        /// on a newly created workflow node by AddWorkFlowPojo.
        /// </summary>
        private Algorithm _algorithm;
        /// <summary>
        /// Looked up in Common.ModuleHashDic from the algorithm key inside init, then passed as the
        /// module name to every backend call that builds, validates or generates files for the
        /// model.
        /// </summary>
        private string _moduleName;
        private int _paneGroupIndex;

        private DataTable _gridViewTable;
        /// <summary>
        /// The dataset or workflow the wizard was opened on. Its NodeType decides the whole path: a
        /// Dataset target builds a new model in MakeModel, a Workflow target first restores saved
        /// settings and later sends an Update for the same workflow id.
        /// </summary>
        private ProjectPojo _targetPojo;

        /// <summary>
        /// Guards Dispose so that the unit-clearing loops run at most once, however many times
        /// Dispose is called.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// Id of the dataset whose columns fill the data grid. initDataMappingItems sets it; it is
        /// then sent as data_id in the model payload, used as the source for generated dose and
        /// start-value files, and stored as the data-value resource of the workflow.
        /// </summary>
        private string _dataId;

        /// <summary>
        /// Both spreadsheets are public fields that nothing in this class assigns. ValidateModel
        /// and NextHandler call SaveCsvFile on each of them without a null check, so both must be
        /// set before the final wizard step.
        /// </summary>
        public CsvSpreadsheet DoseSpreadsheet;
        public CsvSpreadsheet CsvSpreadsheet;

        private string _startValueFileId;

        #endregion

        #region dataPane

        /// <summary>
        /// Creates the commands and fills the two option lists. The order of the weight labels
        /// matters: WeightCoefficientIndex is an index into this list, and ValidateModel, MakeModel
        /// and UpdateMappingItemPanes translate between these display labels and the names the
        /// backend uses.
        /// </summary>
        public ModulePkDataImportViewModel()
        {
            ImportCommand = new RelayCommand(ImportHandler, false);
            SelectDataCommand = new RelayCommand<object>(SelectDataHandler, false);
            CleanDataCommand = new RelayCommand<object>(CleanDataHandler, false);
            SelectDoseCommand = new RelayCommand(SelectDoseHandler, false);
            SelectInitialCommand = new RelayCommand(SelectInitialHandler, false);
            _weightCoefficientPanes = new ObservableCollection<string>();
            _algorithmPanes = new ObservableCollection<string>();
            // Index 0 is "1", which CleanDataHandler selects by resetting WeightCoefficientIndex
            // to 0; it is sent to the backend as "uniform".
            _weightCoefficientPanes.Add("1");
            _weightCoefficientPanes.Add("1/C");
            _weightCoefficientPanes.Add("1/C/C");
            _weightCoefficientPanes.Add("1/Cpred");
            _weightCoefficientPanes.Add("1/Cpred/Cpred");
            // The algorithm list has a single entry, so AlgorithmIndex 0 is the only position that
            // _algorithmPanes[_algorithmIndex] can read when the payload is built.
            _algorithmPanes.Add("Nelder-Mead");
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so rebinding the same index
        /// does not notify the view.
        /// </summary>
        public int PaneGroupIndex
        {
            get { return _paneGroupIndex; }
            set
            {
                if (_paneGroupIndex != value)
                {
                    _paneGroupIndex = value;
                    OnPropertyChanged("PaneGroupIndex");
                }
            }
        }

        /// <summary>
        /// Replaces all six parameter collections and the three default radio lists with empty ones
        /// before init fills them, so that choosing a second target does not add its entries to
        /// those of the first.
        /// </summary>
        private void InitParams()
        {
            MappingItemPanes = new ObservableCollection<MappingItemObject>();
            MappingDoseItemPanes = new ObservableCollection<MappingItemObject>();
            MappingInitialItemPanes = new ObservableCollection<MappingItemObject>();
            ModuleMapParams = new ObservableCollection<ModuleMapParam>();
            ModuleDoseMapParams = new ObservableCollection<ModuleMapParam>();
            ModuleInitialMapParams = new ObservableCollection<ModuleMapParam>();
            _defaultHorizontalradioInfos = new ObservableCollection<RadioInfo>();
            _defaultDoseHorizontalradioInfos = new ObservableCollection<RadioInfo>();
            _defaultInitialHorizontalradioInfos = new ObservableCollection<RadioInfo>();
            
            // ModuleImport.SelectedAlgorithm holds either an Algorithm or a ModuleGroup; any value
            // that is not an Algorithm is cast to ModuleGroup and wrapped in a new Algorithm built
            // from its name, key, module key and description dictionary, so init always receives
            // an Algorithm.
            Algorithm importAlgorithm;
            if (ModuleImport.SelectedAlgorithm is Algorithm)
            {
                importAlgorithm = (Algorithm)ModuleImport.SelectedAlgorithm;
            }
            else
            {
                ModuleGroup tmp = (ModuleGroup)ModuleImport.SelectedAlgorithm;
                importAlgorithm = new Algorithm(tmp.Name, tmp.Key, tmp.ModuleKey, tmp.DescriptionDic);
            }
            init(importAlgorithm);
        }

        /// <summary>
        /// Treats status 0 as success and returns true. Any other status shows a fixed error alert
        /// on the UI thread and returns false; Invoke is synchronous, so a worker thread such as
        /// the one running MakeModel waits until the dialog call has been dispatched before it
        /// continues.
        /// </summary>
        private bool ValidateXmlRpcResult(XmlRpcStruct xmlRpcStruct)
        {
            if ((int)xmlRpcStruct["status"] != 0)
            {
                DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
                {
                    var l_Args = new Telerik.Windows.Controls.DialogParameters
                    {
                        Header = Startup.Localization.Languages.Common.Resources.Error,
                        Content = "Status is illegal",
                        Owner = Application.Current.MainWindow
                    };

                    OpenAlertDialog(l_Args);
                }));
                return false;

            }
            return true;
        }


        #region Dispose

        // Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern. On the managed path it only blanks the Unit of each data and
        /// dose parameter copy; the initial parameter copies are not touched. The finalizer passes
        /// false, so collections are never walked from the finalizer thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.m_disposed)
            {
                if (disposing)
                {
                    // Free any managed objects here.
                    // Release unit name
                    foreach(ModuleMapParam m in _moduleMapParam)
                    {
                        m.Unit = "";
                    }
                    foreach (ModuleMapParam m2 in _moduleDoseMapParam)
                    {
                        m2.Unit = "";
                    }

                }
                this.m_disposed = true;
            }
        }

        /// <summary>
        /// Finalizer route into Dispose(false); it skips the managed loops and just marks the
        /// instance disposed.
        /// </summary>
        ~ModulePkDataImportViewModel()
        {
            Dispose(false);
        }

        #endregion

        #region Command

        public RelayCommand ImportCommand { get; set; }

        private void ImportHandler()
        {

        }

        /// <summary>
        /// Despite the name it throws nothing: it shows the message in an alert dialog owned by the
        /// main window, marshalled through the UI dispatcher so callers on worker threads can use
        /// it too.
        /// </summary>
        private void ThrowExceptionDialog(string msg)
        {
            DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
            {
                var args = new Telerik.Windows.Controls.DialogParameters
                {
                    Header = Startup.Localization.Languages.Common.Resources.Error,
                    Content = msg,
                    Owner = Application.Current.MainWindow
                };

                OpenAlertDialog(args);
            }));
        }

        /// <summary>
        /// Copies of the selected algorithm's data parameters; ModuleMapParams exposes this same
        /// field, and units and HasSet flags written during mapping live on these copies.
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleMapParam;

        /// <summary>
        /// Template radio buttons for the data grid: one per data parameter with a non-empty name.
        /// initDataMappingItems clones the whole list for each dataset column.
        /// </summary>
        ObservableCollection<RadioInfo> _defaultHorizontalradioInfos;

        /// <summary>
        /// Fills the three parameter lists with CopySelf copies, so editing a unit or HasSet flag
        /// during mapping never changes the algorithm's own parameters. Any exception, for example
        /// a key missing from Common.ModuleHashDic, makes it return false with the lists possibly
        /// half filled; InitParams ignores that result.
        /// </summary>
        private bool init(Algorithm selectedAlgorithm)
        {
            try
            {
                _moduleName = Common.ModuleHashDic[selectedAlgorithm.Key];
                _algorithm = selectedAlgorithm;
                foreach (ModuleMapParam paramName in selectedAlgorithm.ModuleDataMapDic)
                {
                    ModuleMapParams.Add(paramName.CopySelf());
                }
                foreach (ModuleMapParam paramName in selectedAlgorithm.ModuleDoseMapDic)
                {
                    ModuleDoseMapParams.Add(paramName.CopySelf());
                }
                foreach (ModuleMapParam paramName in selectedAlgorithm.ModuleInitialMapDic)
                {
                    ModuleInitialMapParams.Add(paramName.CopySelf());
                }
                // Builds the data radio templates. Parameters with an empty Name get no radio at
                // all; a Name of "None" gives a radio whose first argument, read back later as
                // GroupName, is null.
                foreach (ModuleMapParam paramName in selectedAlgorithm.ModuleDataMapDic)
                {
                    if (paramName.Name != "")
                    {
                        RadioInfo info;
                        if (paramName.Name == "None")
                        {
                            info = new RadioInfo(null, paramName.Key, false);
                        }
                        else
                        {
                            info = new RadioInfo(paramName.Name, paramName.Key, false);
                        }
                        _defaultHorizontalradioInfos.Add(info);
                    }
                }
                // Same template building for the dose parameters, feeding initDoseMappingItems.
                foreach (ModuleMapParam paramName in selectedAlgorithm.ModuleDoseMapDic)
                {
                    if (paramName.Name != "")
                    {
                        RadioInfo info;
                        if (paramName.Name == "None")
                        {
                            info = new RadioInfo(null, paramName.Key, false);
                        }
                        else
                        {
                            info = new RadioInfo(paramName.Name, paramName.Key, false);
                        }
                        _defaultDoseHorizontalradioInfos.Add(info);
                    }
                }
                // Same template building for the initial-value parameters, feeding
                // initInitialMappingItems.
                foreach (ModuleMapParam paramName in selectedAlgorithm.ModuleInitialMapDic)
                {
                    if (paramName.Name != "")
                    {
                        RadioInfo info;
                        if (paramName.Name == "None")
                        {
                            info = new RadioInfo(null, paramName.Key, false);
                        }
                        else
                        {
                            info = new RadioInfo(paramName.Name, paramName.Key, false);
                        }
                        _defaultInitialHorizontalradioInfos.Add(info);
                    }
                }
                // Must run after all three template lists are filled, because it may build the
                // data grid (and, for a workflow, the dose and initial grids) by cloning those
                // templates.
                InitMappingItemPanes();
            }
            catch (Exception e)
            {
                return false;
            }
            selectedAlgorithm = null;
            return true;
        }

        /// <summary>
        /// Replays the settings saved on an existing workflow. The hashtable holds dict_data (data
        /// id, units, column names), dict_start_values, dict_optim_params and dict_data_dose, which
        /// are the same sections ValidateModel and MakeModel send. The data grid is built first so
        /// that the saved column choices have radio buttons to select.
        /// </summary>
        private void UpdateMappingItemPanes(Hashtable hashtable)
        {
            var model_code = hashtable["model_code"];
            var path_masproj = hashtable["path_masproj"];
            var dict_data = hashtable["dict_data"] as Hashtable;

            //data pane init for display
            string data_id = dict_data["data_id"] as string;
            // The prompt is only rewritten when the saved dataset still exists in the project
            // explorer; otherwise it keeps the workflow name that SetTargetProjectPojo set.
            DatasetPojo dataPojo = ProjectExplorer.FindDatasetPojoById(data_id);
            if (_targetPojo != null && dataPojo != null)
            {
                // The prompt is shown only when a target is set and the dataset still exists.
                DataSourcePrompt = Resources.Source + ": " + Resources.Data + " > " + dataPojo.Name;
            }
            // Builds the data grid from the saved data id and sets _dataId, which the later steps
            // and the generated files depend on.
            initDataMappingItems(data_id);
            var dictUnits = (Hashtable)dict_data["dict_units"];

            // Copies saved units onto every data parameter that has a key other than "none" and
            // takes a unit, and marks it HasSet so ValidateMappingValue treats it as mapped. A key
            // missing from dict_units gives a null unit.
            foreach (ModuleMapParam p in _moduleMapParam)
            {
                if (p.Key != "none" && p.HasUnit)
                {
                    p.HasSet = true;
                    p.Unit = (string)dictUnits[p.Key];
                }
            }
            // dict_var_names maps a parameter key to a column name. For a saved pair such as key
            // "time" with value "TIME", the row whose ID is "TIME" gets its "time" radio selected
            // and given the unit now stored on the "time" parameter.
            var varNames = (Hashtable)dict_data["dict_var_names"];
            foreach (DictionaryEntry item in varNames)
            {
                foreach (MappingItemObject mappingItem in _mappingItemPanes)
                {
                    if (mappingItem.ID == (string)item.Value)
                    {
                        foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                        {
                            if (radioInfo.Key == (string)item.Key)
                            {
                                foreach (ModuleMapParam mapParam in _moduleMapParam)
                                {
                                    if (radioInfo.Key == mapParam.Key)
                                    {
                                        radioInfo.Unit = mapParam.Unit;
                                        break;
                                    }
                                }

                                radioInfo.IsSelected = true;
                                break;
                            }
                        }
                    }
                }
            }

            //initial pane init for display
            var dict_start_values = hashtable["dict_start_values"] as Hashtable;
            // Setting this runs the IsAutoCalculate setter. CleanDataHandler left it true, so a
            // saved false fires the setter, which validates the mapping just restored and, if that
            // passes, generates a fresh start-value csv under a new _csvId; the branches below
            // then decide which source is really shown.
            IsAutoCalculate = (bool)dict_start_values["auto"];
            {
                var dict_data_customized_start_values = (Hashtable)dict_start_values["dict_data_customized_start_values"];
                if (!IsAutoCalculate)
                {
                    // The start-value resource id of the workflow is first looked up as a dataset.
                    // This cast is safe only because InitMappingItemPanes calls this method for
                    // Workflow targets alone.
                    string workflowId = ((WorkflowPojo)_targetPojo).ResourcesDic["start-value"];
                    ProjectPojo workflow = ProjectExplorer.FindDatasetPojoById(workflowId);
                    if ((workflow != null))
                    {
                        // The saved start values come from a dataset that still exists, so the
                        // initial pane switches to import mode and its grid is rebuilt from that
                        // dataset before the saved column choices are selected.
                        InitialMode = true;
                        SetTargetInitialPojo(workflow);
                        foreach (DictionaryEntry item in (Hashtable)dict_data_customized_start_values["dict_var_names"])
                        {
                            foreach (MappingItemObject mappingItem in _mappingInitialItemPanes)
                            {
                                if (mappingItem.ID == (string)item.Value)
                                {
                                    foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                                    {
                                        if (radioInfo.Key == (string)item.Key)
                                        {
                                            radioInfo.IsSelected = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                         //Show new file
                        InitialMode = false;
                        // No such dataset exists, so the id is treated as a csv stored in the
                        // project archive under data/<id>.csv; it replaces the _csvId chosen by
                        // the setter above and is extracted into the temp directory for the input
                        // pane.
                        _csvId = ((WorkflowPojo)_targetPojo).ResourcesDic["start-value"];
                        this._startValueCsvFile = Common.AllTempDirectory + _csvId + ".csv";
                        DravoLio.Utilities.Helpers.ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + _csvId + ".csv", this._startValueCsvFile);
                        OnPropertyChanged("StartValueCsvFile");
                    }
                }

                //weight
                //pk algorithm

                var dict_optim_params = hashtable["dict_optim_params"] as Hashtable;
                // Translates the backend weight name back to its display label, the reverse of
                // ValidateModel. For example "y_observed_sqt" becomes "1/C/C", which sits at index
                // 2. An unknown name matches no label and leaves WeightCoefficientIndex where it
                // was.
                string weight_structure = (string)dict_optim_params["weight_structure"];
                switch (weight_structure)
                {
                    case "uniform":
                        weight_structure = "1";
                        break;
                    case "y_observed":
                        weight_structure = "1/C";
                        break;
                    case "y_hat":
                        weight_structure = "1/Cpred";
                        break;
                    case "y_observed_sqt":
                        weight_structure = "1/C/C";
                        break;
                    case "y_hat_sqt":
                        weight_structure = "1/Cpred/Cpred";
                        break;
                }
                for (int i = 0; i < _weightCoefficientPanes.Count; i++)
                {
                    if (_weightCoefficientPanes[i] == weight_structure)
                    {
                        WeightCoefficientIndex = i;
                        break;
                    }
                }

                //algorithm
                this.AlgorithmIndex = this._algorithmPanes.IndexOf((string)((Hashtable)dict_optim_params["algorithm"])["method"]);

                //iterations
                var configs = (Hashtable)((Hashtable)((Hashtable)dict_optim_params["algorithm"])["configs"])["maxiter"];
                IsAutoIterations = (bool)configs["auto"];
                MaximumIterations = (int)configs["n"];


                //default
                var dict_unit_output = hashtable["dict_unit_output"];
                var datadose = hashtable["dict_data_dose"] as Hashtable;
                
                //dose pane init for display
                {
                    // The workflow's dose-value resource id is looked up as a dataset, just as the
                    // start values were: an existing dataset selects import mode, anything else is
                    // treated as a dose csv stored in the archive.
                    string dose_data_id = ((WorkflowPojo)_targetPojo).ResourcesDic["dose-value"];
                    {
                        ProjectPojo doseProject = ProjectExplorer.FindDatasetPojoById(dose_data_id);
                        if ((doseProject != null))
                        {
                            // DoseMode is set before SetTargetDosePojo so the import pane is
                            // visible while its grid is rebuilt; SetTargetDosePojo only accepts
                            // Dataset nodes.
                            DoseMode = true;
                            SetTargetDosePojo(doseProject);
                            foreach (DictionaryEntry item in (Hashtable)datadose["dict_var_names"])
                            {
                                foreach (MappingItemObject mappingItem in _mappingDoseItemPanes)
                                {
                                    if (mappingItem.ID == (string)item.Value)
                                    {
                                        foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                                        {
                                            if (radioInfo.Key == (string)item.Key)
                                            {
                                                foreach (ModuleMapParam mapParam in _moduleDoseMapParam)
                                                {
                                                    if (radioInfo.Key == mapParam.Key)
                                                    {
                                                        // For the dose grid the unit is copied from the
                                                        // radio onto the parameter, the opposite direction
                                                        // to the data grid; the radio holds the column's
                                                        // unit from the dataset file, and dict_units below
                                                        // then overwrites it with the saved unit.
                                                        mapParam.Unit = radioInfo.Unit;
                                                        break;
                                                    }
                                                }
                                                radioInfo.IsSelected = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            //dose unit
                            {
                                // Saved dose units override whatever the column selection copied,
                                // and HasSet marks each such parameter as mapped.
                                var doseUnit = (Hashtable)datadose["dict_units"];
                                foreach (ModuleMapParam p in _moduleDoseMapParam)
                                {
                                    if (p.Key != "none" && p.HasUnit)
                                    {
                                        p.HasSet = true;
                                        p.Unit = (string)doseUnit[p.Key];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On the SetTargetProjectPojo path CleanDataHandler has already
                            // cleared _doseMode, so this assignment does not run the setter and
                            // does not generate a new dose file.
                            DoseMode = false;
                            // Saved units are still restored in input mode, but HasSet is not set,
                            // since no dose columns are mapped in this mode.
                            var doseUnit = (Hashtable)datadose["dict_units"];
                            foreach (ModuleMapParam p in _moduleDoseMapParam)
                            {
                                if (p.Key != "none" && p.HasUnit)
                                {
                                    p.Unit = (string)doseUnit[p.Key];
                                }
                            }
                            // An empty dose id means no dose file was saved; otherwise the stored
                            // csv is extracted to the temp directory under the same id, and that
                            // path becomes the dose table shown in the input pane.
                            if (!string.IsNullOrEmpty(dose_data_id))
                            {
                                //show dose csv file
                                this._doseCsvFile = Common.AllTempDirectory + dose_data_id + ".csv";
                                DravoLio.Utilities.Helpers.ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + dose_data_id + ".csv", this._doseCsvFile);
                                OnPropertyChanged("DoseCsvFile");
                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Builds the panes for the current target. Without a target it does nothing. A Dataset
        /// target only gets the data grid. A Workflow target has its saved parameters fetched from
        /// the service and replayed through UpdateMappingItemPanes.
        /// </summary>
        private void InitMappingItemPanes()
        {
            //init disgram
            if (_targetPojo == null)
            {
                return;
            }

            if (_targetPojo.NodeType == ProjectPojo.ProjectNodeType.Workflow)
            {
                string workflowId = _targetPojo.ID;
                XmlRpcStruct fetch_params_resp;
                try
                {
                    fetch_params_resp = _modulePkDataImportService.FetchParams(workflowId);
                    if (!ValidateXmlRpcResult(fetch_params_resp))
                    {
                        return;
                    }

                    var hashtable = ((Hashtable)fetch_params_resp)["params"] as Hashtable;
                    UpdateMappingItemPanes(hashtable);
                }
                catch (Exception e)
                {
                    // A "NOT FOUND" message from FetchParams means the service does not hold this
                    // workflow; the workflow's saved state is then read from the project archive
                    // through JsonDeserialize, and its url names the workflow id to fetch from.
                    if (e.Message == "NOT FOUND")
                    {
                        try
                        {
                            fetch_params_resp = _modulePkDataImportService.JsonDeserialize(EnvironmentManager.ZipFilePath, workflowId);
                            if (!ValidateXmlRpcResult(fetch_params_resp))
                            {
                                return;
                            }

                            if ((string)((Hashtable)fetch_params_resp)["url"] != "")
                            {
                                // Backslashes are stripped and the last path segment is taken as
                                // the workflow id; for example a url of "a/b/wf7" gives "wf7". An
                                // empty url leaves the panes as they were.
                                string[] splitString = ((string)((Hashtable)fetch_params_resp)["url"]).Replace("\\", "").Split('/');
                                string nextWorkflowId = splitString[splitString.Length - 1];

                                fetch_params_resp = _modulePkDataImportService.FetchParams(nextWorkflowId);
                                if (!ValidateXmlRpcResult(fetch_params_resp))
                                {
                                    return;
                                }

                                var hashtable = ((Hashtable)fetch_params_resp)["params"] as Hashtable;
                                UpdateMappingItemPanes(hashtable);
                            }
                        }
                        catch (Exception e2)
                        {
                            // Errors in the fallback path are reported here; the return that
                            // follows keeps the original "NOT FOUND" message from also being
                            // shown.
                            ThrowExceptionDialog(e2.Message);
                        }

                        return;
                    }

                    // Any failure other than "NOT FOUND", including one thrown while replaying the
                    // settings, is shown to the user and leaves the panes as far as they were
                    // built.
                    ThrowExceptionDialog(e.Message);
                }


            }
            else if (_targetPojo.NodeType == ProjectPojo.ProjectNodeType.Dataset)
            {
                //just display dataset
                initDataMappingItems(_targetPojo.ID);
            }
        }


        /// <summary>
        /// Builds the full model payload from the current wizard state and asks the backend to
        /// validate it without creating anything. It returns true only when the status is 0 and the
        /// success flag is true. The payload is built the same way as in MakeModel, so a change to
        /// one builder must be made in the other.
        /// </summary>
        bool ValidateModel()
        {
            //enable re-edit dose
            DoseSpreadsheet.SaveCsvFile();
            CsvSpreadsheet.SaveCsvFile();

            //weight
            //pk algorithm
            string weight_structure = _weightCoefficientPanes[WeightCoefficientIndex];
            // Maps the display label to the backend name, for example "1/Cpred" to "y_hat". The
            // labels are the five entries added in the constructor, so every index yields a known
            // name.
            switch (weight_structure)
            {
                case "1":
                    weight_structure = "uniform";
                    break;
                case "1/C":
                    weight_structure = "y_observed";
                    break;
                case "1/C/C":
                    weight_structure = "y_observed_sqt";
                    break;
                case "1/Cpred":
                    weight_structure = "y_hat";
                    break;
                case "1/Cpred/Cpred":
                    weight_structure = "y_hat_sqt";
                    break;
            }

            // Despite its name this is the outgoing data section: data_id, the column chosen for
            // each parameter key, and the units.
            XmlRpcStruct new_model_resp = new XmlRpcStruct();

            //data
            var dict_var_names = new XmlRpcStruct();
            var dict_units = new XmlRpcStruct();
            {
                // Every data key other than "none" starts with an empty column name, and units are
                // sent in lower case, so "mg/L" goes out as "mg/l". Each selected radio then
                // writes its row's column name over that empty value; if two rows selected the
                // same key, the later row in the grid would win.
                foreach (ModuleMapParam p in _moduleMapParam)
                {
                    if (p.Key != "none")
                    {
                        dict_var_names.Add(p.Key, "");
                        if (p.HasUnit)
                        {
                            dict_units.Add(p.Key, p.Unit.ToLower());
                        }
                    }
                }
                foreach (MappingItemObject mappingItem in _mappingItemPanes)
                {
                    foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                    {
                        if (radioInfo.Key != "none" && radioInfo.IsSelected)
                        {
                            dict_var_names[radioInfo.Key] = mappingItem.ID;
                        }
                    }
                }
            }
            ((Hashtable)new_model_resp).Add("data_id", _dataId);
            ((Hashtable)new_model_resp).Add("dict_var_names", dict_var_names);
            ((Hashtable)new_model_resp).Add("dict_units", dict_units);

            //datadose
            var dict_data_dose = new XmlRpcStruct();
            {
                // The dose section always carries these five name keys and four unit keys, empty
                // by default, so the backend receives the same shape whether or not they are
                // mapped.
                var dose_units = new XmlRpcStruct();
                {
                    dose_units.Add("time", "");
                    dose_units.Add("dose", "");
                    dose_units.Add("rate", "");
                    dose_units.Add("duration", "");

                    var dose_var_names = new XmlRpcStruct();
                    {
                        dose_var_names.Add("id", "");
                        dose_var_names.Add("dose", "");
                        dose_var_names.Add("time", "");
                        dose_var_names.Add("rate", "");
                        dose_var_names.Add("duration", "");

                        // A dose parameter without a name of its own gets its key in upper case as
                        // the column name, for example "rate" becomes "RATE"; units are
                        // lower-cased as in the data section.
                        foreach (ModuleMapParam p in _moduleDoseMapParam)
                        {
                            if (p.Key != "none")
                            {
                                if (!p.HasName)
                                {
                                    dose_var_names[p.Key] = p.Key.ToUpper();
                                }
                                if (p.HasUnit)
                                {
                                    dose_units[p.Key] = p.Unit.ToLower();
                                }
                            }
                        }
                        // Input mode: the id column is the same column chosen as id in the data
                        // mapping, and dose, time and duration are given fixed literal column
                        // names; rate keeps the value set above. The file name without its
                        // extension becomes data_id, so ".../abc.csv" gives "abc".
                        if (!DoseMode)
                        {
                            dose_var_names["id"] = ((Hashtable)new_model_resp["dict_var_names"])["id"];
                            dose_var_names["dose"] = "剂量";
                            dose_var_names["time"] = "给药时间";
                            dose_var_names["duration"] = "滴注时长";

                            var fileInfo2 = new FileInfo(_doseCsvFile);
                            dict_data_dose.Add("data_id", System.IO.Path.GetFileNameWithoutExtension(fileInfo2.Name));
                            // The generated dose csv is copied into the archive's data folder only
                            // if it exists on disk.
                            if (fileInfo2.Exists)
                            {
                                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, fileInfo2.FullName, "data/" + fileInfo2.Name);
                            }
                        }
                        else
                        {
                            // Import mode: only keys already present in the dose names can be
                            // overwritten, so a radio key outside the five defaults is ignored.
                            foreach (MappingItemObject mappingItem in _mappingDoseItemPanes)
                            {
                                foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                                {
                                    if (radioInfo.Key != "none" && radioInfo.IsSelected && dose_var_names.ContainsKey(radioInfo.Key))
                                    {
                                        dose_var_names[radioInfo.Key] = mappingItem.ID;
                                    }
                                }
                            }
                            if (_doseTargetPojo == null)
                            {
                                ThrowExceptionDialog("Target dose item is null");
                                return false;
                            }
                            dict_data_dose.Add("data_id", _doseTargetPojo.ID);
                        }
                        dict_data_dose.Add("dict_var_names", dose_var_names);
                        dict_data_dose.Add("dict_units", dose_units);

                    }
                }
            }


            //start value
            var dict_start_values = new XmlRpcStruct();
            {
                // The start-value section always carries the auto flag and a customised
                // sub-section with its own dict_var_names, even when auto is on.
                var dict_data_customized_start_values = new XmlRpcStruct();
                dict_start_values.Add("auto", _isAutoCalculate);
                dict_start_values.Add("dict_data_customized_start_values", dict_data_customized_start_values);
                var start_var_names = new XmlRpcStruct();
                dict_data_customized_start_values.Add("dict_var_names", start_var_names);
                // When the start values are typed in rather than imported, the data id is _csvId
                // for manual input and a fixed literal when auto is on; the id column comes from
                // the data mapping and the other four names are fixed literal column names.
                if (!InitialMode)
                {
                    if (!_isAutoCalculate)
                    {
                        dict_data_customized_start_values.Add("data_id", _csvId);
                    }
                    else
                    {
                        dict_data_customized_start_values.Add("data_id", "111");
                    }
                    start_var_names.Add("id", ((Hashtable)new_model_resp["dict_var_names"])["id"]);
                    start_var_names.Add("parameter", "参数");
                    start_var_names.Add("initial_name", "初值");
                    start_var_names.Add("bound_l", "初值下限");
                    start_var_names.Add("bound_u", "初值上限");
                }
                else
                {
                    // Import mode needs a chosen start-value dataset. Each initial key other than
                    // "none" starts empty and is then filled with the column whose radio is
                    // selected for it.
                    if (_initialTargetPojo == null)
                    {
                        ThrowExceptionDialog("Target initial item is null");
                        return false;
                    }
                    foreach (ModuleMapParam p in _moduleInitialMapParam)
                    {
                        if (p.Key != "none")
                        {
                            start_var_names.Add(p.Key, "");
                        }
                    }

                    foreach (MappingItemObject mappingItem in _mappingInitialItemPanes)
                    {
                        foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                        {
                            if (radioInfo.Key != "none" && radioInfo.IsSelected && start_var_names.ContainsKey(radioInfo.Key))
                            {
                                start_var_names[radioInfo.Key] = mappingItem.ID;
                            }
                        }
                    }

                    dict_data_customized_start_values.Add("data_id", _initialTargetPojo.ID);
                }

                // The start-value csv is written into the archive only in manual input mode, and
                // only when a file id exists.
                if (!string.IsNullOrEmpty(_csvId))
                {
                    FileInfo fileInfo2 = new FileInfo(this._startValueCsvFile);
                    if (!IsAutoCalculate && !InitialMode)
                    {
                        ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, fileInfo2.FullName, "data/" + fileInfo2.Name);
                    }
                }

                //optim_params
                var dict_optim_params = new XmlRpcStruct();
                {
                    // Optimiser settings: the method name from the algorithm list, the iteration
                    // limit and its auto flag, and fixed tolerance and threshold values sent
                    // unchanged on every call.
                    var algorithm = new XmlRpcStruct();
                    dict_optim_params.Add("algorithm", algorithm);
                    algorithm.Add("method", _algorithmPanes[_algorithmIndex]);
                    {
                        var configs = new XmlRpcStruct();
                        algorithm.Add("configs", configs);
                        {
                            var maxiter = new XmlRpcStruct();
                            configs.Add("maxiter", maxiter);
                            maxiter.Add("n", _maximumIterations);
                            maxiter.Add("auto", _isAutoIterations);
                            configs.Add("disp", false);
                            configs.Add("xatol", 1e-05);
                            configs.Add("fatol", 1e-05);
                            configs.Add("adaptive", true);
                            configs.Add("threshold", 0.0001);

                            dict_optim_params.Add("weight_structure", weight_structure);

                            //default
                            var dict_default = new XmlRpcStruct();
                            // Default output section: the default flag plus a fixed set of output
                            // parameter names, all with empty units.
                            dict_default.Add("default", true);
                            {
                                var unit_output = new XmlRpcStruct();
                                dict_default.Add("unit_output", unit_output);
                                unit_output.Add("V_F", "");
                                unit_output.Add("K01", "");
                                unit_output.Add("CL", "");
                                unit_output.Add("k21", "");
                                unit_output.Add("k31", "");
                                unit_output.Add("alpha", "");
                                unit_output.Add("beta", "");
                                unit_output.Add("gamma", "");
                                unit_output.Add("Tlag", "");
                                unit_output.Add("k01", "");
                                unit_output.Add("A", "");
                                unit_output.Add("B", "");
                                unit_output.Add("Alpha", "");
                                unit_output.Add("Beta", "");

                                XmlRpcStruct verify_param_resp;
                                try
                                {
                                    string projPath = EnvironmentManager.ZipFilePath;
                                    // Synchronous backend call taking the module name, the archive
                                    // path and the four payload sections built above.
                                    verify_param_resp = _modulePkDataImportService.ValidateModelData(_moduleName, projPath, new_model_resp,
                                        dict_start_values, dict_optim_params, dict_default, dict_data_dose);
                                    if (!ValidateXmlRpcResult(verify_param_resp))
                                    {
                                        return false;
                                    }

                                    // A status of 0 only says the call itself worked; success says
                                    // whether the model settings are valid.
                                    if ((bool)((Hashtable)verify_param_resp)["success"])
                                    {
                                        return true;
                                    }

                                    var messages = (Hashtable)((Hashtable)verify_param_resp)["message"];
                                    // Messages are keyed by culture name with '-' replaced by '_',
                                    // so a UI culture of "en-US" reads the "en_US" entry.
                                    this.ThrowExceptionDialog((string)messages[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")]);
                                    return false;

                                }
                                catch (Exception e)
                                {
                                    ThrowExceptionDialog(e.Message);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }




        }

        /// <summary>
        /// Runs on the worker task started by NextHandler. It rebuilds the same payload as
        /// ValidateModel, then either creates a new model (Dataset target) or updates the existing
        /// workflow, runs the fit, serialises and summarises the result, registers or refreshes the
        /// workflow node, and opens the result file. Failures show a dialog and end the method
        /// early.
        /// </summary>
        private void MakeModel()
        {
            // The worker thread's culture and UI culture are set to the application's language, so
            // culture-dependent formatting and resource lookups on this thread follow the user's
            // chosen language.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            string projPath = EnvironmentManager.ZipFilePath;
            // These record which dose and start-value files were used; they become the dose-value
            // and start-value resources of the workflow.
            string _csvStartValuesFileId = string.Empty;
            string _csvDoseValuesFileId = string.Empty;
            try
            {
                string workflowId;
                XmlRpcStruct progre_resp = null;

                //weight
                //pk algorithm
                string weight_structure = _weightCoefficientPanes[WeightCoefficientIndex];
                // Same label-to-name mapping as in ValidateModel.
                switch (weight_structure)
                {
                    case "1":
                        weight_structure = "uniform";
                        break;
                    case "1/C":
                        weight_structure = "y_observed";
                        break;
                    case "1/C/C":
                        weight_structure = "y_observed_sqt";
                        break;
                    case "1/Cpred":
                        weight_structure = "y_hat";
                        break;
                    case "1/Cpred/Cpred":
                        weight_structure = "y_hat_sqt";
                        break;
                }

                // From here until the optimiser settings, the payload is built exactly as in
                // ValidateModel.
                XmlRpcStruct new_model_resp = new XmlRpcStruct();

                //data
                var dict_var_names = new XmlRpcStruct();
                var dict_units = new XmlRpcStruct();
                {
                    foreach (ModuleMapParam p in _moduleMapParam)
                    {
                        if (p.Key != "none")
                        {
                            dict_var_names.Add(p.Key, "");
                            if (p.HasUnit)
                            {
                                dict_units.Add(p.Key, p.Unit.ToLower());
                            }
                        }
                    }
                    foreach (MappingItemObject mappingItem in _mappingItemPanes)
                    {
                        foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                        {
                            if (radioInfo.Key != "none" && radioInfo.IsSelected)
                            {
                                dict_var_names[radioInfo.Key] = mappingItem.ID;
                            }
                        }
                    }
                }
                ((Hashtable)new_model_resp).Add("data_id", _dataId);
                ((Hashtable)new_model_resp).Add("dict_var_names", dict_var_names);
                ((Hashtable)new_model_resp).Add("dict_units", dict_units);

                //datadose
                var dict_data_dose = new XmlRpcStruct();
                {
                    var dose_units = new XmlRpcStruct();
                    {
                        dose_units.Add("time", "");
                        dose_units.Add("dose", "");
                        dose_units.Add("rate", "");
                        dose_units.Add("duration", "");

                        var dose_var_names = new XmlRpcStruct();
                        {
                            dose_var_names.Add("id", "");
                            dose_var_names.Add("dose", "");
                            dose_var_names.Add("time", "");
                            dose_var_names.Add("rate", "");
                            dose_var_names.Add("duration", "");

                            foreach (ModuleMapParam p in _moduleDoseMapParam)
                            {
                                if (p.Key != "none")
                                {
                                    if (!p.HasName)
                                    {
                                        dose_var_names[p.Key] = p.Key.ToUpper();
                                    }
                                    if (p.HasUnit)
                                    {
                                        dose_units[p.Key] = p.Unit.ToLower();
                                    }
                                }
                            }
                        }
                        if (!DoseMode)
                        {
                            dose_var_names["id"] = ((Hashtable)new_model_resp["dict_var_names"])["id"];
                            dose_var_names["dose"] = "剂量";
                            dose_var_names["time"] = "给药时间";
                            dose_var_names["duration"] = "滴注时长";

                            var fileInfo2 = new FileInfo(_doseCsvFile);
                            dict_data_dose.Add("data_id", System.IO.Path.GetFileNameWithoutExtension(fileInfo2.Name));
                            if (fileInfo2.Exists)
                            {
                                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, fileInfo2.FullName, "data/" + fileInfo2.Name);
                            }
                        }
                        else
                        {
                            foreach (MappingItemObject mappingItem in _mappingDoseItemPanes)
                            {
                                foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                                {
                                    if (radioInfo.Key != "none" && radioInfo.IsSelected && dose_var_names.ContainsKey(radioInfo.Key))
                                    {
                                        dose_var_names[radioInfo.Key] = mappingItem.ID;
                                    }
                                }
                            }
                            if (_doseTargetPojo == null)
                            {
                                ThrowExceptionDialog("Target dose item is null");
                                return;
                            }
                            dict_data_dose.Add("data_id", _doseTargetPojo.ID);
                        }
                        dict_data_dose.Add("dict_var_names", dose_var_names);
                        dict_data_dose.Add("dict_units", dose_units);

                        // Records the dose data id from either mode: the generated file name in
                        // input mode or the dataset id in import mode.
                        _csvDoseValuesFileId = (string)dict_data_dose["data_id"];
                    }
                }


                //start value
                var dict_start_values = new XmlRpcStruct();
                {
                    var dict_data_customized_start_values = new XmlRpcStruct();
                    dict_start_values.Add("auto", _isAutoCalculate);
                    dict_start_values.Add("dict_data_customized_start_values", dict_data_customized_start_values);
                    var start_var_names = new XmlRpcStruct();
                    dict_data_customized_start_values.Add("dict_var_names", start_var_names);
                    if (!InitialMode)
                    {
                        if (!_isAutoCalculate)
                        {
                            dict_data_customized_start_values.Add("data_id", _csvId);
                            // Only a manual start-value file is recorded; with auto on no
                            // start-value resource is stored on the workflow.
                            _csvStartValuesFileId = (string)dict_data_customized_start_values["data_id"];
                        }
                        else
                        {
                            dict_data_customized_start_values.Add("data_id", "111");
                        }
                        start_var_names.Add("id", ((Hashtable)new_model_resp["dict_var_names"])["id"]);
                        start_var_names.Add("parameter", "参数");
                        start_var_names.Add("initial_name", "初值");
                        start_var_names.Add("bound_l", "初值下限");
                        start_var_names.Add("bound_u", "初值上限");
                    }
                    else
                    {
                        if (_initialTargetPojo == null)
                        {
                            ThrowExceptionDialog("Target initial item is null");
                            return;
                        }
                        foreach (ModuleMapParam p in _moduleInitialMapParam)
                        {
                            if (p.Key != "none")
                            {
                                start_var_names.Add(p.Key, "");
                            }
                        }

                        foreach (MappingItemObject mappingItem in _mappingInitialItemPanes)
                        {
                            foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                            {
                                if (radioInfo.Key != "none" && radioInfo.IsSelected && start_var_names.ContainsKey(radioInfo.Key))
                                {
                                    start_var_names[radioInfo.Key] = mappingItem.ID;
                                }
                            }
                        }

                        dict_data_customized_start_values.Add("data_id", _initialTargetPojo.ID);
                        // In import mode the chosen dataset id becomes the start-value resource,
                        // which UpdateMappingItemPanes later finds as a dataset and restores in
                        // import mode.
                        _csvStartValuesFileId = (string)dict_data_customized_start_values["data_id"];
                    }

                    if (!string.IsNullOrEmpty(_csvId))
                    {
                        FileInfo fileInfo2 = new FileInfo(this._startValueCsvFile);
                        if (!IsAutoCalculate && !InitialMode)
                        {
                            ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, fileInfo2.FullName, "data/" + fileInfo2.Name);
                        }
                    }

                    //optim_params
                    var dict_optim_params = new XmlRpcStruct();
                    {
                        var algorithm = new XmlRpcStruct();
                        dict_optim_params.Add("algorithm", algorithm);
                        algorithm.Add("method", _algorithmPanes[_algorithmIndex]);
                        {
                            var configs = new XmlRpcStruct();
                            algorithm.Add("configs", configs);
                            {
                                var maxiter = new XmlRpcStruct();
                                configs.Add("maxiter", maxiter);
                                maxiter.Add("n", _maximumIterations);
                                maxiter.Add("auto", _isAutoIterations);
                                configs.Add("disp", false);
                                configs.Add("xatol", 1e-05);
                                configs.Add("fatol", 1e-05);
                                configs.Add("adaptive", true);
                                configs.Add("threshold", 0.0001);

                                dict_optim_params.Add("weight_structure", weight_structure);

                                //default
                                var dict_default = new XmlRpcStruct();
                                dict_default.Add("default", true);
                                {
                                    var unit_output = new XmlRpcStruct();
                                    dict_default.Add("unit_output", unit_output);
                                    unit_output.Add("V_F", "");
                                    unit_output.Add("K01", "");
                                    unit_output.Add("CL", "");
                                    unit_output.Add("k21", "");
                                    unit_output.Add("k31", "");
                                    unit_output.Add("alpha", "");
                                    unit_output.Add("beta", "");
                                    unit_output.Add("gamma", "");
                                    unit_output.Add("Tlag", "");
                                    unit_output.Add("k01", "");
                                    unit_output.Add("A", "");
                                    unit_output.Add("B", "");
                                    unit_output.Add("Alpha", "");
                                    unit_output.Add("Beta", "");
                                    {
                                        // A Dataset target creates a new model object and fits it;
                                        // a Workflow target sends Update for its own id and then
                                        // fits; any other node type stops here without a dialog.
                                        if (_targetPojo.NodeType == ProjectPojo.ProjectNodeType.Dataset)
                                        {
                                            //create new model
                                            var new_obj_resp = "";
                                            try
                                            {
                                                new_obj_resp = _modulePkDataImportService.New_obj("model-pk",
                                                                                    _moduleName,
                                                                                    projPath,
                                                                                    new_model_resp,
                                                                                    dict_start_values,
                                                                                    dict_optim_params,
                                                                                    dict_default,
                                                                                    dict_data_dose);
                                            }
                                            catch (Exception e)
                                            {
                                                ThrowExceptionDialog(e.Message);
                                                return;
                                            }
                                            // New_obj returns a path whose last segment is the new
                                            // workflow id, for example "objs/wf9" gives "wf9".
                                            var splitString = new_obj_resp.Split('/');
                                            workflowId = splitString[splitString.Length - 1];

                                            try
                                            {
                                                progre_resp = _modulePkDataImportService.FitRpc(workflowId);
                                            }
                                            catch (Exception e)
                                            {
                                                ThrowExceptionDialog(e.Message);
                                                return;
                                            }
                                            if (!ValidateXmlRpcResult(progre_resp))
                                            {
                                                return;
                                            }

                                        }
                                        else if (_targetPojo.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                                        {
                                            workflowId = _targetPojo.ID;

                                            // Unlike the other service calls, Update and the
                                            // following FitRpc are not wrapped in their own try
                                            // block; an XmlRpcException from them is caught by the
                                            // outer handler, and other exception types are not
                                            // caught in this method.
                                            progre_resp = _modulePkDataImportService.Update(
                                                                                _moduleName,
                                                                                projPath,
                                                                                new_model_resp,
                                                                                dict_start_values,
                                                                                dict_optim_params,
                                                                                dict_default,
                                                                                dict_data_dose,
                                                                                workflowId);
                                            if (!ValidateXmlRpcResult(progre_resp))
                                            {
                                                return;
                                            }

                                            progre_resp = _modulePkDataImportService.FitRpc(workflowId);
                                            if (!ValidateXmlRpcResult(progre_resp))
                                            {
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            //wrong node type
                                            workflowId = string.Empty;
                                            return;
                                        }

                                        //fit and fitRPC both return progress only
                                        //summary also returns tables

                                        if ((int)progre_resp["status"] == 0)
                                        {
                                            ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "manifest.xml");

                                            var jsonResp = new XmlRpcStruct();
                                            try
                                            {
                                                // The workflow is serialised into the project
                                                // archive; its status must be 0 before the summary
                                                // is produced.
                                                jsonResp = _modulePkDataImportService.JsonSerialize(EnvironmentManager.ZipFilePath, workflowId);
                                            }
                                            catch (Exception e)
                                            {
                                                ThrowExceptionDialog(e.Message);
                                                return;
                                            }
                                            if (!ValidateXmlRpcResult(jsonResp))
                                            {
                                                return;
                                            }

                                            // A new model gets a fresh GUID for its results, while
                                            // an existing workflow reuses its Results.ID so the
                                            // summary overwrites the previous results under the
                                            // same id.
                                            string resultId = Guid.NewGuid().ToString();
                                            if (_targetPojo.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                                            {
                                                resultId = ((WorkflowPojo)_targetPojo).Results.ID;
                                            }

                                            try
                                            {
                                                // Produces the summary tables for the workflow; the
                                                // returned tables array gives the names of the
                                                // result nodes created in AddWorkFlowPojo.
                                                var summaryResp = _modulePkDataImportService.SummeryRpc(Common.ModelImportTempDirectory, projPath,
                                                resultId, "0.00", workflowId);
                                                if (!ValidateXmlRpcResult(summaryResp))
                                                {
                                                    return;
                                                }


                                                // The name the service reports for the module
                                                // becomes the workflow's display name; for a new
                                                // model it is passed through CheckWorkFlowName
                                                // together with the current project items.
                                                var moduleResp = _modulePkDataImportService.GetModuleName(workflowId);
                                                if (!ValidateXmlRpcResult(moduleResp))
                                                {
                                                    return;
                                                }
                                                string workflowName = (string)((Hashtable)moduleResp)["module"];
                                                if (_targetPojo.NodeType == ProjectPojo.ProjectNodeType.Dataset)
                                                {
                                                    workflowName = LinqToXmlHelper.CheckWorkFlowName(ProjectExplorer.ProjectItems, workflowName);
                                                }
                                                // Only non-empty ids are stored. The start-value and
                                                // dose-value keys are the ones
                                                // UpdateMappingItemPanes reads when the workflow is
                                                // reopened.
                                                Dictionary<string, string> resourcesDic = new Dictionary<string,string>();
                                                if (!string.IsNullOrEmpty(_dataId))
                                                {
                                                    resourcesDic.Add("data-value", this._dataId);
                                                }
                                                if (!string.IsNullOrEmpty(_csvStartValuesFileId))
                                                {
                                                    resourcesDic.Add("start-value", _csvStartValuesFileId);
                                                }
                                                if (!string.IsNullOrEmpty(_csvDoseValuesFileId))
                                                {
                                                    resourcesDic.Add("dose-value", _csvDoseValuesFileId);
                                                }
                                                string verification = ProjectExplorer.GetWorkflowVerification(workflowId, resourcesDic);
                                                AddWorkFlowPojo(workflowId, workflowName, resultId, this._algorithm.Key, verification, resourcesDic, 
                                                    summaryResp["tables"] as string[]);
                                            }
                                            catch (Exception e)
                                            {
                                                ThrowExceptionDialog(e.Message);
                                                return;
                                            }

                                            // The result file is named by result id and display
                                            // mode, for example "abc.html" or "abc.xlsx".
                                            string filePath = resultId + "." + GlobalOptions.SelectedWorkflowDisplayMode;
                                            // AddWorkFlowPojo has already run synchronously on the
                                            // UI thread, so the node can be found here; extracting
                                            // and opening the file happens on another task so this
                                            // method does not wait for it.
                                            Task.Run((Action)(() =>
                                            {
                                                ProjectPojo pojo = ProjectExplorer.FindWorkflowPojoById(workflowId);
                                                if (pojo != null)
                                                {
                                                    ShowResultFile(filePath, projPath, pojo);
                                                }
                                            }));

                                            // Diagnostic plots are requested for the new or
                                            // updated workflow only after a status-0 fit.
                                            Plots.CreateDiagnosticPlot(workflowId, "pk");
                                        }

                                    }
                                }

                            }
                        }
                    }


                }
            }
            catch (CookComputing.XmlRpc.XmlRpcException ex)
            {
                ThrowExceptionDialog(ex.Message);
            }

        }

        /// <summary>
        /// Extracts the result file from the archive's data folder into the model-import temp
        /// directory, then on the UI thread either points the file view at its first table and
        /// selects the list pane (html mode) or opens the workflow node as a document (xlsx mode).
        /// An extraction failure shows a dialog and nothing is opened.
        /// </summary>
        private void ShowResultFile(string filePath, string projPath, ProjectPojo pojo)
        {
            string address = Common.ModelImportTempDirectory + filePath;
            try
            {
                DravoLio.Utilities.Helpers.ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + filePath, address);
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
                return;
            }
            DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
            {
                if (GlobalOptions.SelectedWorkflowDisplayMode == "html")
                {
                    string tableName = "table1";
                    string filesAdrress = Common.ModelImportTempDirectory + filePath + "#" + tableName;
                    Files.FilesAddress = filesAdrress;
                    Output.ListPaneSelected = true;
                }
                else if (GlobalOptions.SelectedWorkflowDisplayMode == "xlsx")
                {
                    string sheetName = "0";
                    string filesAdrress = Common.ModelImportTempDirectory + filePath + "#" + sheetName;
                    DocumentDispatcher.OpenProjectPojoFile(pojo, true);
                }
            }));
        }

        /// <summary>
        /// Returns the next wizard step index, or the same index when that step's validation fails
        /// and the dialog explains why. Steps 1 to 3 each check their own pane; step 4 re-checks
        /// everything, validates with the backend and then starts MakeModel on a worker task,
        /// returning 5 at once without waiting for the model. Any other index is returned
        /// unchanged.
        /// </summary>
        public int NextHandler(int currentIndex)
        {
            switch (currentIndex)
            {
                case 1:
                    if (ValidateMappingValue())
                    {
                        currentIndex++;
                        // Called after the mapping is accepted so the dose pane has a table on
                        // arrival: a new one generated from the data mapping, or for a workflow
                        // target the stored file extracted again.
                        MakeNewFileDose();
                    }
                    break;
                case 2:
                    if (ValidateNewFileDose())
                    {
                        currentIndex++;
                    }
                    break;
                case 3:
                    if (ValidateNewStartValue())
                    {
                        currentIndex++;
                    }
                    break;
                case 4:
                    // The checks short-circuit in order, so only the first failing one shows its
                    // dialog; ValidateModel also saves both spreadsheets and writes the csv files
                    // into the archive.
                    if (ValidateMappingValue() && ValidateNewStartValue() && ValidateNewFileDose() && ValidateModel())
                    {
                        // Saved again just before the build, so MakeModel works from the files
                        // exactly as the user left them.
                        DoseSpreadsheet.SaveCsvFile();
                        CsvSpreadsheet.SaveCsvFile();
                        Task.Run(() =>
                        {
                            MakeModel();
                        });
                        currentIndex++;
                    }
                    break;
            }
            return currentIndex;
        }

        /// <summary>
        /// Runs synchronously on the UI thread. It extracts the result workbook to the temp
        /// directory, then for each WorkflowsPojo child of each project item either creates a
        /// workflow node with the given resources and one result node per summary table, or, when a
        /// node with this id already exists, updates its time, selection, verification and
        /// resources and refreshes it with its children.
        /// </summary>
        private void AddWorkFlowPojo(string workflowId, string workflowName, string resultId, string algorithmKey, string verfication, Dictionary<string, string> resourceDic, string[] resultTable)
        {
            DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
            {
                string resultFile = Common.AllTempDirectory + resultId;
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + resultId + ".xlsx", resultFile);
                foreach (ProjectPojo project in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo child in project.Child)
                    {
                        if (child is WorkflowsPojo)
                        {
                            WorkflowsPojo workflows = child as WorkflowsPojo;
                            // Matching is by ID only; the query is lazy and is evaluated again by
                            // each FirstOrDefault call.
                            IEnumerable<ProjectPojo> matches = workflows.Child.Where(m => m.ID == workflowId);
                            if (matches.FirstOrDefault() == null)
                            {
                                WorkflowPojo workflow = new WorkflowPojo();
                                workflow.ID = workflowId;
                                workflow.Name = workflowName;
                                workflow.Algorithm = algorithmKey;
                                workflow.Verification = verfication;
                                workflow.CreateTime = LinqToXmlHelper.GetCurrentTime();
                                workflow.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                foreach (KeyValuePair<string, string> resource in resourceDic)
                                {
                                    workflow.ResourcesDic.Add(resource.Key, resource.Value);
                                }
                                workflow.Results.ID = resultId;
                                workflow.Results.CreateTime = LinqToXmlHelper.GetCurrentTime();
                                workflow.Results.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                workflow.Results.Verification = verfication;
                                foreach (string tableName in resultTable)
                                {
                                    // Every table gets one ResultPojo sharing the result id, and
                                    // that same instance is added under both the Results node and
                                    // the workflow node.
                                    ResultPojo result = new ResultPojo { ID = resultId, Name = tableName };
                                    ProjectExplorerViewModel.AddProjectNode(result, workflow.Results);
                                    ProjectExplorerViewModel.AddProjectNode(result, workflow);
                                }
                                ProjectExplorerViewModel.AddProjectNode(workflow, workflows);
                            }
                            else
                            {
                                ProjectPojo existing = matches.FirstOrDefault();
                                // An existing node that is not a WorkflowPojo is left unchanged.
                                if (existing is WorkflowPojo)
                                {
                                    WorkflowPojo existingWorkflow = existing as WorkflowPojo;
                                    existingWorkflow.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                    existingWorkflow.Selected = true;
                                    existingWorkflow.Verification = verfication;
                                    existingWorkflow.Results.Verification = verfication;
                                    // The existing resources are replaced by the dictionary passed
                                    // in, not merged, so a resource missing from this run
                                    // disappears from the workflow.
                                    existingWorkflow.ResourcesDic = resourceDic;
                                    existingWorkflow.RefreshSelf();
                                    foreach (ProjectPojo item in existingWorkflow.Child)
                                    {
                                        item.RefreshSelf();
                                    }
                                }
                            }
                        }
                    }
                }
            }));
        }

        #endregion

        #endregion

        #region Algorithm Parameters

        /// <summary>
        /// Gets or sets the prompt of the data source shown in ModuleImport View
        /// </summary>
        public string DataSourcePrompt
        {
            // Text of the data-source prompt shown in the view; null clears it.
            get { return _dataSourcePrompt; }
            set
            {
                if (DataSourcePrompt != value)
                {
                    _dataSourcePrompt = value;
                    OnPropertyChanged("DataSourcePrompt");
                }
            }
        }
        private string _dataSourcePrompt;

        /// <summary>
        /// Gets or sets the collection of mapping parameters which is binding to the second part which is Mapping ListBox in ModuleImport View
        /// </summary>
        public ObservableCollection<ModuleMapParam> ModuleMapParams
        {
            // Unlike most properties here, the setter raises PropertyChanged even when the same
            // collection is assigned again.
            get { return this._moduleMapParam; }
            set
            {
                this._moduleMapParam = value;
                OnPropertyChanged("ModuleMapParams");
            }
        }

        /// <summary>
        /// Gets or sets the collection of mapping parameters items which is binding to the second part which is Mapping ListBox in ModuleImport View
        /// </summary>
        public ObservableCollection<MappingItemObject> MappingItemPanes
        {
            get
            {
                return _mappingItemPanes;
            }
            set
            {
                if (_mappingItemPanes != value)
                {
                    _mappingItemPanes = value;
                    OnPropertyChanged("MappingItemPanes");
                }
            }
        }

        private ObservableCollection<MappingItemObject> _mappingItemPanes;

        /// <summary>
        /// Gets or sets the command which is executing the actions of loading data handler in ModuleImport View. 
        /// </summary> 
        public RelayCommand<object> SelectDataCommand { get; set; }

        public RelayCommand<object> CleanDataCommand { get; set; }

        /// <summary>
        /// Opens the data-selection dialog only when the sender is a RadWindow; a null or other
        /// sender does nothing. The list's view model receives this view model, Data mode and the
        /// window.
        /// </summary>
        private void SelectDataHandler(object sender)
        {
            ModuleDataImportList moduleDataImportList = new ModuleDataImportList();

            DialogWindow _dialogWindow = new DialogWindow();
            _dialogWindow.WindowHeader = Resources.SelectData;
            _dialogWindow.WindowContent = moduleDataImportList;
            _dialogWindow.CanResize = ResizeMode.NoResize;
            _dialogWindow.WindowHeight = 450;
            _dialogWindow.WindowWidth = 600;

            ModuleDataImportListViewModel viewModel = (ModuleDataImportListViewModel)moduleDataImportList.DataContext;

            if (sender != null && sender is RadWindow)
            {
                viewModel.SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.Data, sender as RadWindow);
                this.OpenWindow(_dialogWindow);
            }
        }


        /// <summary>
        /// When select dialog window is closed, the data need to be cleared
        /// </summary>
        /// <param name="sender"></param>
        private void CleanDataHandler(object sender)
        {
            // Clearing the flag and the id means the next switch to manual start values generates
            // a new file instead of reusing the old one.
            _hasNewFileStartValue = false;
            _csvId = null;

            WeightCoefficientIndex = 0;
            AlgorithmIndex = 0;
            // Going back to auto never starts file generation, and if the value changes the setter
            // collapses both initial panes.
            IsAutoCalculate = true;
            IsAutoIterations = false;
            // 6000 matches the field's initial value, so a cleared session and a new instance
            // start with the same limit.
            MaximumIterations = 6000;

            DoseCsvFile = null;
            StartValueCsvFile = null;

            DataSourcePrompt = null;
            DoseSourcePrompt = null;
            InitialSourcePrompt = null;

            MappingItemPanes = new ObservableCollection<MappingItemObject>();
            if (ModuleMapParams != null)
            {
                foreach (ModuleMapParam p in ModuleMapParams)
                {
                    p.Unit = string.Empty;
                }
            }

            // The field is written directly so that the DoseMode setter, which would call
            // MakeNewFileDose once _doseCsvFile is empty, does not run; the change is raised by
            // hand and the label reset instead.
            _doseMode = false;
            OnPropertyChanged("DoseMode");
            DoseModeContent = Resources.InputMode;

            MappingDoseItemPanes = new ObservableCollection<MappingItemObject>();
            if (ModuleDoseMapParams != null)
            {
                foreach (ModuleMapParam p in ModuleDoseMapParams)
                {
                    p.Unit = string.Empty;
                }
            }


            InitialMode = false;
            InitialModeContent = Resources.InputMode;

            MappingInitialItemPanes = new ObservableCollection<MappingItemObject>();


            if (sender != null && sender is RadWindow)
            {
                // The sender's content must be a ModuleImport view whose content is a Grid holding
                // a RadPaneGroup named "PaneGroup"; panes from index 2 onward are hidden, leaving
                // the first two visible.
                RadPaneGroup paneGroup = (((sender as RadWindow).Content as DravoLio.Views.ModuleImport).Content as Grid).FindName("PaneGroup") as RadPaneGroup;
                for (int i = 2; i < paneGroup.Items.Count; i++)
                {
                    ((RadPane)paneGroup.Items[i]).Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Reads the column list from data/&lt;id&gt;.xml in the project archive and builds one
        /// grid row per column element that has name, unit and dtype attributes. Each row gets a
        /// fresh copy of every data radio template, with the "none" radio selected, and every radio
        /// is linked to its own row, to the same-key radios of all rows and to ModuleMapParams. If
        /// the file cannot be opened only _dataId changes and the grid stays empty.
        /// </summary>
        private void initDataMappingItems(string data_id)
        {
            _dataId = data_id;

            //xml column read
            System.Xml.Linq.XDocument xdoc = DravoLio.Utilities.Helpers.ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "data/" + data_id + ".xml");
            if (xdoc == null)
            {
                return;
            }

            // Collects the radios of all rows so the same-key groups can span the whole grid; for
            // example 3 columns and 4 templates give 12 radios, each in a group of 3.
            ObservableCollection<RadioInfo> _horizontalradioInfosAll = new ObservableCollection<RadioInfo>();

            foreach (System.Xml.Linq.XElement templateElement in xdoc.Root.Elements())
            {
                if (templateElement.Name.ToString() == "column" && templateElement.Attribute("name") != null
                    && templateElement.Attribute("unit") != null
                    && templateElement.Attribute("dtype") != null)
                {
                    string name = templateElement.Attribute("name").Value;
                    string unit = templateElement.Attribute("unit").Value;

                    // A unit of "None" in the dataset file means no unit and is stored as an empty
                    // string.
                    if (unit == "None")
                    {
                        unit = "";
                    }
                    ObservableCollection<RadioInfo> radioInfosTmp = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo radio in _defaultHorizontalradioInfos)
                    {
                        RadioInfo r;
                        if (radio.Key == "none")
                        {
                            r = (new RadioInfo(radio.GroupName, radio.Key, unit, true));//the id is const
                        }
                        else
                        {
                            r = (new RadioInfo(radio.GroupName, radio.Key, unit, false));//the id is const
                        }
                        _horizontalradioInfosAll.Add(r);
                        radioInfosTmp.Add(r);
                    }
                    MappingItemObject mappingItem = new MappingItemObject(name, unit, radioInfosTmp);//the id is const
                    foreach (RadioInfo radio in radioInfosTmp)
                    {
                        radio.SetHorizontalRadioInfos(radioInfosTmp);
                        radio.SetModuleMapParam(this.ModuleMapParams);
                    }

                    MappingItemPanes.Add(mappingItem);

                }

                // This loop sits inside the element loop, so it runs after every child of the
                // root; the pass after the last child leaves each radio grouped with all same-key
                // radios of every row.
                foreach (RadioInfo radioInfo in _horizontalradioInfosAll)
                {
                    ObservableCollection<RadioInfo> verticalRadioInfos = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo r in _horizontalradioInfosAll)
                    {
                        if (radioInfo.Key == r.Key)
                        {
                            verticalRadioInfos.Add(r);
                        }
                    }
                    radioInfo.SetVerticalRadioInfos(verticalRadioInfos);
                }
            }

            //mapping
            DravoLio.Utilities.Helpers.ModuleAutoMappingHelper.AutoMapMappingItemPanes(MappingItemPanes);

        }

        /// <summary>
        /// Check whether the mapping items which have been set are full set and the units are correct.
        /// </summary>       
        /// <returns>bool</returns> 
        private bool ValidateMappingValue()
        {
            foreach (ModuleMapParam mapParam in _moduleMapParam)
            {
                if (mapParam.Key != "none")
                {
                    if (!mapParam.HasName && mapParam.HasSet == false)
                    {
                        ThrowExceptionDialog(string.Format(Resources.MissingSetting, mapParam.Name));
                        return false;
                    }
                    else if (mapParam.HasUnit)
                    {
                        if (mapParam.Unit == "")
                        {
                            ThrowExceptionDialog(string.Format(Resources.MissingUnit, mapParam.Name));
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Entry point for a new session: it sets the target, clears all state, writes the prompt,
        /// then rebuilds everything through InitParams. For a workflow target that rebuild also
        /// restores the saved settings and may replace the prompt with the name of the saved
        /// dataset.
        /// </summary>
        public void SetTargetProjectPojo(ProjectPojo pojo, object sender = null)
        {
            _targetPojo = pojo;
            CleanDataHandler(sender);
            if (_targetPojo != null)
            {
                DataSourcePrompt = Resources.Source + ": " + Resources.Data + " > " + _targetPojo.Name;
            }


            InitParams();
            // Raised by hand because InitParams assigns the collection through the property before
            // init fills it.
            OnPropertyChanged("ModuleMapParams");
        }

        #region Dose
        public string DoseSourcePrompt
        {
            // Text of the dose-source prompt, set by SetTargetDosePojo and cleared by
            // CleanDataHandler.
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
        private string _doseSourcePrompt;

        /// <summary>
        /// Gets or sets the collection of dose mapping parameters which is binding to the second part which is Mapping ListBox in ModuleImport View
        /// </summary>
        public ObservableCollection<ModuleMapParam> ModuleDoseMapParams
        {
            get { return this._moduleDoseMapParam; }
            set
            {
                this._moduleDoseMapParam = value;
                OnPropertyChanged("ModuleDoseMapParams");
            }
        }
        /// <summary>
        /// Copies of the dose parameters; units written here during mapping are what the dose
        /// payload sends.
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleDoseMapParam;

        /// <summary>
        /// Template radio buttons for the dose grid, cloned per column by initDoseMappingItems.
        /// </summary>
        ObservableCollection<RadioInfo> _defaultDoseHorizontalradioInfos;

        /// <summary>
        /// Gets or sets the collection of dose mapping parameters items which is binding to the second part which is Mapping ListBox in ModuleImport View
        /// </summary>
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
        private ObservableCollection<MappingItemObject> _mappingDoseItemPanes;

        /// <summary>
        /// Gets or sets the visibility of the dose input pane in ModuleImport View. 
        /// </summary> 
        public Visibility DoseInputVisibility
        {
            get { return _doseInputVisibility; }
            set
            {
                if (_doseInputVisibility != value)
                {
                    _doseInputVisibility = value;
                    OnPropertyChanged("DoseInputVisibility");
                }
            }
        }
        /// <summary>
        /// Starts as the enum's default value, Visible, so the dose input pane shows until import
        /// mode is switched on.
        /// </summary>
        private Visibility _doseInputVisibility;

        private Visibility _doseImportVisibility = Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the visibility of the dose import pane in ModuleImport View. 
        /// </summary> 
        public Visibility DoseImportVisibility
        {
            get { return _doseImportVisibility; }
            set
            {
                if (_doseImportVisibility != value)
                {
                    _doseImportVisibility = value;
                    OnPropertyChanged("DoseImportVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the csv file name which is generated from model. 
        /// </summary> 
        public string DoseCsvFile
        {
            get
            {
                return _doseCsvFile;
            }
            set
            {
                if (_doseCsvFile != value)
                {
                    _doseCsvFile = value;
                    OnPropertyChanged("DoseCsvFile");
                }
            }
        }
        private string _doseCsvFile;

        public RelayCommand SelectDoseCommand { get; set; }

        /// <summary>
        /// Switching to import mode shows the dataset-mapping pane. Switching back to input mode
        /// shows the table pane and first generates a dose table if no file path is held.
        /// </summary>
        public bool DoseMode
        {
            get
            {
                return _doseMode;
            }
            set
            {
                if (_doseMode != value)
                {
                    _doseMode = value;
                    if (_doseMode)
                    {
                        DoseModeContent = Resources.ImprotMode;
                        DoseImportVisibility = Visibility.Visible;
                        DoseInputVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(_doseCsvFile))
                        {
                            MakeNewFileDose();
                        }
                        DoseModeContent = Resources.InputMode;
                        DoseImportVisibility = Visibility.Collapsed;
                        DoseInputVisibility = Visibility.Visible;
                    }
                    
                    OnPropertyChanged("DoseMode");
                }
            }
        }
        private bool _doseMode;

        public string DoseModeContent
        {
            get { return _doseModeContent; }
            set
            {
                if (_doseModeContent != value)
                {
                    _doseModeContent = value;
                    OnPropertyChanged("DoseModeContent");
                }
            }
        }
        private string _doseModeContent = Resources.InputMode;

        /// <summary>
        /// Opens the same selection dialog in DoseOrSlope mode without an owning window.
        /// </summary>
        private void SelectDoseHandler()
        {
            ModuleDataImportList moduleDataImportList = new ModuleDataImportList();

            DialogWindow _dialogWindow = new DialogWindow();
            _dialogWindow.WindowHeader = Resources.SelectData;
            _dialogWindow.WindowContent = moduleDataImportList;
            _dialogWindow.CanResize = ResizeMode.NoResize;
            _dialogWindow.WindowHeight = 450;
            _dialogWindow.WindowWidth = 600;

            ModuleDataImportListViewModel viewModel = (ModuleDataImportListViewModel)moduleDataImportList.DataContext;
            viewModel.SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.DoseOrSlope, null);

            this.OpenWindow(_dialogWindow);
        }

        private ProjectPojo _doseTargetPojo;

        /// <summary>
        /// Same grid building as initDataMappingItems, but from the dose templates into
        /// MappingDoseItemPanes, linked to the dose parameters; it does not change _dataId.
        /// </summary>
        private void initDoseMappingItems(string data_id)
        {
            //xml column read
            System.Xml.Linq.XDocument xdoc = DravoLio.Utilities.Helpers.ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "data/" + data_id + ".xml");
            if (xdoc == null)
            {
                return;
            }

            ObservableCollection<RadioInfo> _horizontalradioInfosAll = new ObservableCollection<RadioInfo>();

            foreach (System.Xml.Linq.XElement templateElement in xdoc.Root.Elements())
            {
                if (templateElement.Name.ToString() == "column" && templateElement.Attribute("name") != null
                    && templateElement.Attribute("unit") != null
                    && templateElement.Attribute("dtype") != null)
                {
                    string name = templateElement.Attribute("name").Value;
                    string unit = templateElement.Attribute("unit").Value;

                    if (unit == "None")
                    {
                        unit = "";
                    }
                    ObservableCollection<RadioInfo> radioInfosTmp = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo radio in _defaultDoseHorizontalradioInfos)
                    {
                        RadioInfo r;
                        if (radio.Key == "none")
                        {
                            r = (new RadioInfo(radio.GroupName, radio.Key, unit, true));//the id is const
                        }
                        else
                        {
                            r = (new RadioInfo(radio.GroupName, radio.Key, unit, false));//the id is const
                        }
                        _horizontalradioInfosAll.Add(r);
                        radioInfosTmp.Add(r);
                    }
                    MappingItemObject mappingItem = new MappingItemObject(name, unit, radioInfosTmp);//the id is const
                    foreach (RadioInfo radio in radioInfosTmp)
                    {
                        radio.SetHorizontalRadioInfos(radioInfosTmp);
                        radio.SetModuleMapParam(this.ModuleDoseMapParams);
                    }

                    MappingDoseItemPanes.Add(mappingItem);

                }

                // As in the data grid, this runs after every root child so the last pass leaves
                // complete same-key groups.
                foreach (RadioInfo radioInfo in _horizontalradioInfosAll)
                {
                    ObservableCollection<RadioInfo> verticalRadioInfos = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo r in _horizontalradioInfosAll)
                    {
                        if (radioInfo.Key == r.Key)
                        {
                            verticalRadioInfos.Add(r);
                        }
                    }
                    radioInfo.SetVerticalRadioInfos(verticalRadioInfos);
                }
            }


            //mapping
            DravoLio.Utilities.Helpers.ModuleAutoMappingHelper.AutoMapMappingItemPanes(MappingDoseItemPanes);

        }

        /// <summary>
        /// Gives the dose pane a csv to show. A workflow target that already holds a dose path gets
        /// the stored file of that name extracted again. Otherwise a new GUID file name not yet
        /// present in the temp directory is picked and the service writes a dose table built from
        /// the data set and its id column.
        /// </summary>
        private void MakeNewFileDose()
        {
            if (!string.IsNullOrEmpty(_doseCsvFile) && _targetPojo.NodeType == ProjectPojo.ProjectNodeType.Workflow)
            {
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + System.IO.Path.GetFileName(_doseCsvFile), this._doseCsvFile);
                OnPropertyChanged("DoseCsvFile");
                return;
            }

            string data_file_id;
            do
            {
                data_file_id = Guid.NewGuid().ToString();
                _doseCsvFile = Common.AllTempDirectory + data_file_id + ".csv";
            } while (File.Exists(_doseCsvFile));


            string id_var_name = "";
            // Finds the column chosen as id in the data grid; the break leaves only the inner
            // loop, so if several rows had id selected the last one would win.
            foreach (MappingItemObject mappingItem in _mappingItemPanes)
            {
                foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                {
                    if (radioInfo.Key == "id" && radioInfo.IsSelected)
                    {
                        id_var_name = mappingItem.ID;
                        break;
                    }
                }
            }

            // Without an id column no table can be generated, so an alert is shown and no service
            // call is made.
            if (id_var_name == "")
            {
                DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
                {
                    var args = new Telerik.Windows.Controls.DialogParameters
                    {
                        Header = Startup.Localization.Languages.Common.Resources.Error,
                        Content = "id_var_name is null",
                        Owner = Application.Current.MainWindow
                    };

                    OpenAlertDialog(args);
                }));
                return;
            }

            try
            {
                // _moduleName, resolved in init, covers both an Algorithm and a ModuleGroup.
                XmlRpcStruct generate_new_doses_csv_resp = _modulePkDataImportService.NewFileDoseFromModel(_doseCsvFile,
                    EnvironmentManager.ZipFilePath, _dataId, id_var_name, _moduleName);
                // A non-zero status only shows the alert; the property change is raised either
                // way.
                ValidateXmlRpcResult(generate_new_doses_csv_resp);
                OnPropertyChanged("DoseCsvFile");
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
            }
        }

        /// <summary>
        /// Only Dataset nodes are accepted; any other node type leaves the dose source unchanged.
        /// The grid and the dose units are cleared before being rebuilt from the chosen dataset.
        /// </summary>
        public void SetTargetDosePojo(ProjectPojo pojo)
        {
            if (pojo.NodeType == ProjectPojo.ProjectNodeType.Dataset)
            {
                _doseTargetPojo = pojo;
                DoseSourcePrompt = Resources.Source + ": " + Resources.Data + " > " + _doseTargetPojo.Name;

                this.MappingDoseItemPanes = new ObservableCollection<MappingItemObject>();
                if (ModuleDoseMapParams != null)
                {
                    foreach (ModuleMapParam p in ModuleDoseMapParams)
                    {
                        p.Unit = string.Empty;
                    }
                }

                initDoseMappingItems(pojo.ID);
            }
        }

        #endregion

        #region initial
        public Visibility InitialInputVisibility
        {
            get { return _initialInputVisibility; }
            set
            {
                if (_initialInputVisibility != value)
                {
                    _initialInputVisibility = value;
                    OnPropertyChanged("InitialInputVisibility");
                }
            }
        }
        /// <summary>
        /// Both initial panes start collapsed because start values begin on auto.
        /// </summary>
        private Visibility _initialInputVisibility = Visibility.Collapsed;

        public Visibility InitialImportVisibility
        {
            get { return _initialImportVisibility; }
            set
            {
                if (_initialImportVisibility != value)
                {
                    _initialImportVisibility = value;
                    OnPropertyChanged("InitialImportVisibility");
                }
            }
        }
        private Visibility _initialImportVisibility = Visibility.Collapsed;

        public RelayCommand SelectInitialCommand { get; set; }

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
        /// The dataset chosen for imported start values; ValidateNewStartValue, ValidateModel and
        /// MakeModel all require it in import mode.
        /// </summary>
        private ProjectPojo _initialTargetPojo;

        /// <summary>
        /// Template radio buttons for the initial-value grid, cloned per column by
        /// initInitialMappingItems.
        /// </summary>
        private ObservableCollection<RadioInfo> _defaultInitialHorizontalradioInfos;

        public ObservableCollection<ModuleMapParam> ModuleInitialMapParams
        {
            get { return this._moduleInitialMapParam; }
            set
            {
                this._moduleInitialMapParam = value;
                OnPropertyChanged("ModuleInitialMapParams");
            }
        }
        private ObservableCollection<ModuleMapParam> _moduleInitialMapParam;

        public ObservableCollection<MappingItemObject> MappingInitialItemPanes
        {
            get
            {
                return _mappingInitialItemPanes;
            }
            set
            {
                if (_mappingInitialItemPanes != value)
                {
                    _mappingInitialItemPanes = value;
                    OnPropertyChanged("MappingInitialItemPanes");
                }
            }
        }
        private ObservableCollection<MappingItemObject> _mappingInitialItemPanes;


        /// <summary>
        /// Gets or sets the csv file name which is generated from model. 
        /// </summary> 
        public string StartValueCsvFile
        {
            get
            {
                return _startValueCsvFile;
            }
            set
            {
                if (_startValueCsvFile != value)
                {
                    _startValueCsvFile = value;
                    OnPropertyChanged("StartValueCsvFile");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the initial values are imported from a dataset. 
        /// </summary> 
        public bool InitialMode
        {
            // Import mode shows the dataset-mapping pane and input mode shows the table pane. The
            // IsAutoCalculate setter can override these visibilities, collapsing both panes while
            // auto is on.
            get
            {
                return _initialMode;
            }
            set
            {
                if (_initialMode != value)
                {
                    _initialMode = value;

                    if (_initialMode)
                    {
                        InitialModeContent = Resources.ImprotMode;
                        this.InitialImportVisibility = Visibility.Visible;
                        this.InitialInputVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        InitialModeContent = Resources.InputMode;
                        this.InitialImportVisibility = Visibility.Collapsed;
                        this.InitialInputVisibility = Visibility.Visible;
                    }
                    
                    OnPropertyChanged("InitialMode");
                }
            }
        }
        private bool _initialMode;

        /// <summary>
        /// Gets or sets the content of the mode button of initial mode
        /// </summary>
        public string InitialModeContent
        {
            get { return _initialModeContent; }
            set
            {
                if (_initialModeContent != value)
                {
                    _initialModeContent = value;
                    OnPropertyChanged("InitialModeContent");
                }
            }
        }
        private string _initialModeContent = Resources.InputMode;

        /// <summary>
        /// Turning auto off for the first time needs a valid data mapping, because it generates the
        /// start-value table from that mapping; if validation fails the value reverts to true and
        /// the change notification carries true, so the bound control goes back to auto.
        /// </summary>
        public bool IsAutoCalculate
        {
            get
            {
                return _isAutoCalculate;
            }
            set
            {
                if (_isAutoCalculate != value)
                {
                    _isAutoCalculate = value;

                    if (!_isAutoCalculate && !_hasNewFileStartValue)
                    {
                        if (ValidateMappingValue())
                        {
                            MakeNewFileStart();
                            _hasNewFileStartValue = true;
                        }
                        else
                        {
                            _isAutoCalculate = true;
                        }
                    }

                    OnPropertyChanged("IsAutoCalculate");
                    // Auto hides both initial panes; otherwise InitialMode chooses between the
                    // import pane and the input pane.
                    if (_isAutoCalculate)
                    {
                        this.InitialImportVisibility = Visibility.Collapsed;
                        this.InitialInputVisibility = Visibility.Collapsed;
                    }
                    else if (InitialMode)
                    {
                        this.InitialImportVisibility = Visibility.Visible;
                        this.InitialInputVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.InitialImportVisibility = Visibility.Collapsed;
                        this.InitialInputVisibility = Visibility.Visible;
                    }
                }
            }
        }

        private bool _hasNewFileStartValue = false;
        private bool _isAutoCalculate = true;
        private string _initialSourcePrompt;
        private string _startValueCsvFile = "";
        /// <summary>
        /// Starts empty but CleanDataHandler sets it to null; every check uses IsNullOrEmpty, so
        /// both mean no start-value file.
        /// </summary>
        private string _csvId = "";

        /// <summary>
        /// Opens the selection dialog in Initial mode without an owning window.
        /// </summary>
        private void SelectInitialHandler()
        {
            ModuleDataImportList moduleDataImportList = new ModuleDataImportList();

            DialogWindow _dialogWindow = new DialogWindow();
            _dialogWindow.WindowHeader = Resources.SelectData;
            _dialogWindow.WindowContent = moduleDataImportList;
            _dialogWindow.CanResize = ResizeMode.NoResize;
            _dialogWindow.WindowHeight = 450;
            _dialogWindow.WindowWidth = 600;

            ModuleDataImportListViewModel viewModel = (ModuleDataImportListViewModel)moduleDataImportList.DataContext;
            viewModel.SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.Initial, null);

            this.OpenWindow(_dialogWindow);
        }

        /// <summary>
        /// Same grid building as initDataMappingItems, but from the initial templates into
        /// MappingInitialItemPanes, linked to the initial parameters.
        /// </summary>
        private void initInitialMappingItems(string data_id)
        {
            //xml column read
            System.Xml.Linq.XDocument xdoc = DravoLio.Utilities.Helpers.ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "data/" + data_id + ".xml");
            if (xdoc == null)
            {
                return;
            }

            ObservableCollection<RadioInfo> _horizontalradioInfosAll = new ObservableCollection<RadioInfo>();

            foreach (System.Xml.Linq.XElement templateElement in xdoc.Root.Elements())
            {
                if (templateElement.Name.ToString() == "column" && templateElement.Attribute("name") != null
                    && templateElement.Attribute("unit") != null
                    && templateElement.Attribute("dtype") != null)
                {
                    string name = templateElement.Attribute("name").Value;
                    string unit = templateElement.Attribute("unit").Value;

                    if (unit == "None")
                    {
                        unit = "";
                    }
                    ObservableCollection<RadioInfo> radioInfosTmp = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo radio in _defaultInitialHorizontalradioInfos)
                    {
                        RadioInfo r;
                        if (radio.Key == "none")
                        {
                            r = (new RadioInfo(radio.GroupName, radio.Key, unit, true));//the id is const
                        }
                        else
                        {
                            r = (new RadioInfo(radio.GroupName, radio.Key, unit, false));//the id is const
                        }
                        _horizontalradioInfosAll.Add(r);
                        radioInfosTmp.Add(r);
                    }
                    MappingItemObject mappingItem = new MappingItemObject(name, unit, radioInfosTmp);//the id is const
                    foreach (RadioInfo radio in radioInfosTmp)
                    {
                        radio.SetHorizontalRadioInfos(radioInfosTmp);
                        radio.SetModuleMapParam(this.ModuleInitialMapParams);
                    }

                    MappingInitialItemPanes.Add(mappingItem);

                }

                // Runs after every root child; the last pass leaves complete same-key groups.
                foreach (RadioInfo radioInfo in _horizontalradioInfosAll)
                {
                    ObservableCollection<RadioInfo> verticalRadioInfos = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo r in _horizontalradioInfosAll)
                    {
                        if (radioInfo.Key == r.Key)
                        {
                            verticalRadioInfos.Add(r);
                        }
                    }
                    radioInfo.SetVerticalRadioInfos(verticalRadioInfos);
                }
            }

            //mapping
            DravoLio.Utilities.Helpers.ModuleAutoMappingHelper.AutoMapMappingItemPanes(MappingInitialItemPanes);

        }

        /// <summary>
        /// Only Dataset nodes are accepted. The initial grid is replaced and rebuilt, but unlike
        /// SetTargetDosePojo the parameter units are not cleared.
        /// </summary>
        public void SetTargetInitialPojo(ProjectPojo pojo)
        {
            if (pojo.NodeType == ProjectPojo.ProjectNodeType.Dataset)
            {
                _initialTargetPojo = pojo;
                InitialSourcePrompt = Resources.Source + ": " + Resources.Data + " > " + _initialTargetPojo.Name;

                this.MappingInitialItemPanes = new ObservableCollection<MappingItemObject>();

                initInitialMappingItems(pojo.ID);
            }
        }

        /// <summary>
        /// Gives the start-value pane a csv to show. When an id is already known the stored file is
        /// extracted again under that id; otherwise, if the data grid exists, a new GUID file name
        /// not yet present in the temp directory is picked and the service writes a table built
        /// from the data set and its id column.
        /// </summary>
        private void MakeNewFileStart()
        {
            if (!string.IsNullOrEmpty(_csvId))
            {
                this._startValueCsvFile = Common.AllTempDirectory + _csvId + ".csv";
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + _csvId + ".csv", this._startValueCsvFile);
                OnPropertyChanged("StartValueCsvFile");
                return;
            }

            if (_mappingItemPanes == null)
            {
                return;
            }

            do
            {
                this._csvId = Guid.NewGuid().ToString();
                this._startValueCsvFile = Common.AllTempDirectory + _csvId + ".csv";
            } while (File.Exists(this._startValueCsvFile));

            string id_var_name = "";
            foreach (MappingItemObject mappingItem in _mappingItemPanes)
            {
                foreach (RadioInfo radioInfo in mappingItem.HorizontalRadioInfos)
                {
                    if (radioInfo.Key == "id" && radioInfo.IsSelected)
                    {
                        id_var_name = mappingItem.ID;
                        break;
                    }
                }
            }

            // Without an id column no table can be generated; an alert is shown and the flag is
            // cleared.
            if (id_var_name == "")
            {
                DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
                {
                    var args = new Telerik.Windows.Controls.DialogParameters
                    {
                        Header = Startup.Localization.Languages.Common.Resources.Error,
                        Content = "id_var_name is null",
                        Owner = Application.Current.MainWindow
                    };

                    OpenAlertDialog(args);
                }));
                _hasNewFileStartValue = false;
                return;
            }

            try
            {
                XmlRpcStruct generate_new_start_value_csv_resp = _modulePkDataImportService.NewFileStartValue(_startValueCsvFile,
                    EnvironmentManager.ZipFilePath, _dataId, id_var_name, _moduleName);
                ValidateXmlRpcResult(generate_new_start_value_csv_resp);
                OnPropertyChanged("StartValueCsvFile");
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
                _hasNewFileStartValue = false;
            }
        }

        /// <summary>
        /// Input mode passes when a spreadsheet or a dose file path is present and every visible
        /// dose unit is filled. Import mode needs a dose dataset, filled units, and for each dose
        /// key other than "none" at least one row that selects it.
        /// </summary>
        private bool ValidateNewFileDose()
        {
            if (!DoseMode)
            {
                if (DoseSpreadsheet == null && string.IsNullOrEmpty(this._doseCsvFile))
                {
                    ThrowExceptionDialog(Resources.NewStartValueTableUncomplete);
                    return false;
                }
                foreach (ModuleMapParam item in _moduleDoseMapParam)
                {
                    if (item.Key != "none" && item.UnitVisibility == Visibility.Visible && string.IsNullOrEmpty(item.Unit))
                    {
                        ThrowExceptionDialog(string.Format(Resources.MissingSetting, item.Name));
                        return false;
                    }
                }
            }
            else
            {
                if (_doseTargetPojo == null)
                {
                    ThrowExceptionDialog("Target dose item is null");
                    return false;
                }
                foreach (ModuleMapParam item in _moduleDoseMapParam)
                {
                    if (item.Key != "none" && item.UnitVisibility == Visibility.Visible && string.IsNullOrEmpty(item.Unit))
                    {
                        ThrowExceptionDialog(string.Format(Resources.MissingSetting, item.Name));
                        return false;
                    }
                }
                //Check the dose variable names are all set.
                if (_mappingDoseItemPanes != null)
                {
                    // Only the first row's radios are walked, since each radio's vertical group
                    // holds the same-key radios of every row; for example a "dose" key with no row
                    // selecting it fails with that key in the message.
                    if (_mappingDoseItemPanes[0] != null)
                    {
                        foreach (RadioInfo hori in _mappingDoseItemPanes[0].HorizontalRadioInfos)
                        {
                            if (hori.Key != "none")
                            {
                                bool hasSelected = false;
                                foreach (RadioInfo radioinfo in hori.GetVerticalRadioInfos())
                                {
                                    if (radioinfo.IsSelected)
                                    {
                                        hasSelected = true;
                                        break;
                                    }
                                }
                                if (!hasSelected)
                                {
                                    //missing setting
                                    ThrowExceptionDialog(string.Format(Resources.MissingSetting, hori.Key));
                                    return false;
                                }
                            }
                        }
                    }
                }


            }
            return true;
        }

        /// <summary>
        /// Check whether the mapping items which have been set are full set and the units are correct.
        /// </summary>       
        /// <returns>bool</returns> 
        private bool ValidateNewStartValue()
        {
            if (!IsAutoCalculate)
            {
                //if the feature won't select csv files, check the table is full or not

                if (!InitialMode)
                {
                    if (CsvSpreadsheet == null || string.IsNullOrEmpty(this._startValueCsvFile))
                    {
                        ThrowExceptionDialog(Resources.NewStartValueTableUncomplete);
                        return false;
                    }
                    //check the content first
                    int columnCount = CsvSpreadsheet.Spreadsheet.ActiveWorksheet.UsedCellRange.ToIndex.ColumnIndex - 1;
                    int rowCount = CsvSpreadsheet.Spreadsheet.ActiveWorksheet.UsedCellRange.ToIndex.RowIndex;
                    for (int j = 0; j <= rowCount; j++)
                    {
                        for (int i = 0; i <= columnCount; i++)
                        {
                            if (CsvSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[j, i].GetValue().Value.ValueType == CellValueType.Empty)
                            {
                                ThrowExceptionDialog(Resources.NewStartValueTableUncomplete);
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    if (_initialTargetPojo == null)
                    {
                        ThrowExceptionDialog("Target initial item is null");
                        return false;
                    }
                    foreach (ModuleMapParam p in _moduleInitialMapParam)
                    {
                        if (p.Key != "none" && !p.HasSet)
                        {
                            ThrowExceptionDialog(string.Format(Resources.MissingSetting, p.Name));
                            return false;
                        }
                    }
                }
            }
            return true;
        }



        #endregion

        #region PkAlgorithmParam

        /// <summary>
        /// Gets or sets the index of the selected weight coefficient
        /// </summary>
        public int WeightCoefficientIndex
        {
            // Index into WeightCoefficientPanes; the label at this index is translated to the
            // backend weight name when the payload is built.
            get { return _weightCoefficientIndex; }
            set
            {
                if (_weightCoefficientIndex != value)
                {
                    _weightCoefficientIndex = value;
                    OnPropertyChanged("WeightCoefficientIndex");
                }
            }
        }
        private int _weightCoefficientIndex;

        /// <summary>
        /// Gets or sets the index of the selected algorithm
        /// </summary>
        public int AlgorithmIndex
        {
            // Index into AlgorithmPanes; the entry at this index is sent as the method name.
            get { return _algorithmIndex; }
            set
            {
                if (_algorithmIndex != value)
                {
                    _algorithmIndex = value;
                    OnPropertyChanged("AlgorithmIndex");
                }
            }
        }
        private int _algorithmIndex;

        /// <summary>
        /// MaximumIterationsVisibility depends on this flag, so its change is raised here as well.
        /// </summary>
        public bool IsAutoIterations
        {
            get { return _isAutoIterations; }
            set
            {
                if (_isAutoIterations != value)
                {
                    _isAutoIterations = value;
                    OnPropertyChanged("IsAutoIterations");
                    OnPropertyChanged("MaximumIterationsVisibility");
                }
            }
        }
        private bool _isAutoIterations;

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the count field keeps its space in the layout
        /// while automatic iterations are on.
        /// </summary>
        public Visibility MaximumIterationsVisibility
        {
            get
            {
                if (_isAutoIterations)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        private ObservableCollection<string> _weightCoefficientPanes;

        public ObservableCollection<string> WeightCoefficientPanes
        {
            get
            {
                return _weightCoefficientPanes;
            }

            set
            {
                if (_weightCoefficientPanes != value)
                {
                    _weightCoefficientPanes = value;
                    OnPropertyChanged("WeightCoefficientPanes");
                }
            }
        }

        private ObservableCollection<string> _algorithmPanes;

        public ObservableCollection<string> AlgorithmPanes
        {
            get
            {
                return _algorithmPanes;
            }

            set
            {
                if (_algorithmPanes != value)
                {
                    _algorithmPanes = value;
                    OnPropertyChanged("AlgorithmPanes");
                }
            }
        }

        /// <summary>
        /// Values below 1 are clamped to 1, so 0 or -5 both store 1; the clamped value is then
        /// compared, so setting -5 when the value is already 1 raises nothing.
        /// </summary>
        public int MaximumIterations
        {
            get
            {
                return _maximumIterations;
            }
            set
            {
                if(value < 1)
                {
                    value = 1;
                }
                if (_maximumIterations != value)
                {
                    _maximumIterations = value;
                    OnPropertyChanged("MaximumIterations");
                }
            }
        }
        private int _maximumIterations = 6000;
        #endregion
    }
}
