/*
 * Drives a multi-step wizard that builds or updates an analysis workflow on a backend reached over
 * XML-RPC. The user maps the columns of a chosen dataset to module parameters. Dose data comes
 * either from a generated CSV or from a second mapped dataset, and a slope-selection table is
 * edited next to its graph. The user then sets the computation options. SetTargetProjectPojo must
 * run first: it resets state, resolves the selected algorithm and fills the mapping panes, either
 * from the dataset's column XML or from a stored workflow's saved parameters. NextHandler checks
 * each step before creating the dose and slope files; on the last step it calls ValidateModel and
 * then runs MakeModel on a worker thread, which creates or updates the workflow, computes it and
 * writes result tables. MakeModel then adds or refreshes the workflow node in the project tree on
 * the UI dispatcher, and errors are shown in alert dialogs marshalled to the UI thread instead of
 * being rethrown.
 */
using CookComputing.XmlRpc;
using FileHelpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using HtmlAgilityPack;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Services.Logics;
using DravoLio.Startup.Localization.Languages.ModuleImport;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;

using NGettext;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

using Telerik.Windows.Documents.Spreadsheet.Model;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// ModuleNcaDataImportViewModel for the canonical view model in MVVM.
    /// </summary>
    public class ModuleNcaDataImportViewModel : ViewModelBase, IDisposable
    {
       
        /// <summary>
        /// Algorithm resolved by InitParams; its Key becomes the Algorithm of the workflow node
        /// that AddWorkFlowPojo creates.
        /// </summary>
        private Algorithm _algorithm;
        /// <summary>
        /// Set from Common.ModuleHashDic by the algorithm key in init; if the key is absent the
        /// lookup throws, and init's empty catch skips the rest of the setup.
        /// </summary>
        private string _moduleName;

        /// <summary>
        /// Guards Dispose(bool) so its body runs at most once, whether it is reached through
        /// Dispose() or the finalizer.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// ID of the concentration dataset, set by initMappingItems. It is sent as params_data
        /// data_id, used to generate the dose file, and required by the slope graph and form calls,
        /// which do nothing while it is empty.
        /// </summary>
        private string _dataId;
        /// <summary>
        /// Project node the wizard was opened on. A Dataset node makes MakeModel create a new
        /// workflow, a Workflow node makes it update that workflow, and any other node type makes
        /// it stop.
        /// </summary>
        private Views.Pojo.ProjectExplorer.ProjectPojo _targetPojo;

        /// <summary>
        /// One MappingItemObject per dataset column, each holding one RadioInfo per module
        /// parameter; the selected radio in a row says which parameter that column supplies.
        /// </summary>
        private ObservableCollection<MappingItemObject> _mappingItemPanes;
        /// <summary>
        /// Copies (CopySelf) of the algorithm's data map parameters, so edits to units and flags
        /// here leave the algorithm's own list unchanged.
        /// </summary>
        private ObservableCollection<ModuleMapParam> _moduleMapParam;
        /// <summary>
        /// Template radio row built once per algorithm in init; initMappingItems clones it for
        /// every column.
        /// </summary>
        private ObservableCollection<RadioInfo> _defaultHorizontalradioInfos;
        /// <summary>
        /// Text bound to the view that shows which dataset the mapping comes from.
        /// </summary>
        private string _dataSourcePrompt;

        /// <summary>
        /// The default value Visible, together with _doseImportVisibility starting Collapsed,
        /// matches DoseMode starting false (input mode).
        /// </summary>
        private Visibility _doseInputVisibility;
        /// <summary>
        /// Dose-side counterparts of the three collections above; they are only filled when a dose
        /// dataset is chosen in import mode.
        /// </summary>
        private ObservableCollection<MappingItemObject> _mappingDoseItemPanes;
        private ObservableCollection<ModuleMapParam> _moduleDoseMapParam;
        private ObservableCollection<RadioInfo> _defaultDoseHorizontalradioInfos;
        /// <summary>
        /// Temp-directory path of the dose CSV used in input mode; when it is empty, switching
        /// DoseMode to false generates a new file.
        /// </summary>
        private string _doseCsvFile;
        /// <summary>
        /// ID of the dose CSV inside the project's data folder. When it is set, MakeNewFileDose
        /// extracts that file again instead of generating a new one.
        /// </summary>
        private string _doseCsvId;
        private string _doseSourcePrompt;

        /// <summary>
        /// True means dose columns come from an imported dataset (_doseTargetPojo); false means the
        /// generated CSV with fixed Dose/Time/Tau/Duration headers.
        /// </summary>
        private bool _doseMode;
        /// <summary>
        /// Dataset chosen for dose data in import mode; ValidateModel and MakeModel stop with an
        /// alert when it is null in that mode.
        /// </summary>
        private Views.Pojo.ProjectExplorer.ProjectPojo _doseTargetPojo;
        /// <summary>
        /// Spreadsheet control for the dose CSV, assigned from outside; ValidateModel and
        /// NextHandler call SaveCsvFile on it, so it must be set before the last step.
        /// </summary>
        public Views.CsvSpreadsheet DoseSpreadsheet;

        /// <summary>
        /// Temp path of the slope-selection CSV; MakeOrUpdateForm writes it and the graph update
        /// reads it.
        /// </summary>
        private string _slopeCsvFile;
        /// <summary>
        /// ID of the slope CSV, sent as slope_selector data_id and stored as the workflow's
        /// "slope-selector" resource.
        /// </summary>
        private string _slopeCsvId;
        /// <summary>
        /// Backend ID of the slope graph. MakeOrUpdateForm does nothing while it is empty, so
        /// MakeGraphByForm must run first.
        /// </summary>
        private string _slopeGraphId;
        /// <summary>
        /// Path returned by the graph call; SlopeGraphAddress appends it to the local host and
        /// port.
        /// </summary>
        private string _slopeGraphUrl;

        /// <summary>
        /// True shows the editable slope form; false shows the graph. Each switch first syncs one
        /// view from the other.
        /// </summary>
        private bool _slopeMode;
        private Visibility _doseImportVisibility = Visibility.Collapsed;

        /// <summary>
        /// Every backend call in this class goes through this service instance.
        /// </summary>
        private IModuleNcaDataImportService _moduleNcaDataImportService = new ModuleNcaDataImportService();

        private string _doseModeContent = Resources.InputMode;
        private string _slopeModeContent = Resources.GraphMode;
        private string _slopeGraphAddress = "https://www.baidu.com/";

        /// <summary>
        /// Defaults to Visible while the form starts Collapsed, which matches SlopeMode starting
        /// false.
        /// </summary>
        private Visibility _slopeGraphVisibility;
        private Visibility _slopeFormVisibility = Visibility.Collapsed;

        /// <summary>
        /// Spreadsheet control for the slope CSV, assigned from outside. Its header row provides
        /// slope_selector_var_names, and its rows are checked by ValidateNewFileSlope.
        /// </summary>
        public Views.CsvSpreadsheet SlopeSpreadsheet;

        /// <summary>
        /// Source of the random query suffix in SlopeGraphAddress.
        /// </summary>
        private Random _rd = new Random();
        /// <summary>
        /// Administration type string sent as admin_type and passed to NewFileDose. It comes from
        /// _adminMethodDic, or from the saved settings when a workflow is restored.
        /// </summary>
        private string _adminMethod = "";
        /// <summary>
        /// Static, so it is shared by all instances; the constructor adds each entry only when
        /// missing, which keeps a second construction from throwing on a duplicate key.
        /// </summary>
        private static readonly Dictionary<string, string> _adminMethodDic = new Dictionary<string, string>();

        /// <summary>
        /// Maps the six slope keys to the column headers of the slope sheet; MakeOrUpdateForm
        /// rebuilds it and UpdateMappingItemPanes restores it from saved data.
        /// </summary>
        private XmlRpcStruct slope_selector_var_names = new XmlRpcStruct();

        #region PK配置部分
        /// <summary>
        /// Localized labels; ValidateModel and MakeModel turn them into "ss" or "ns" by comparing
        /// with the same resource strings.
        /// </summary>
        private ObservableCollection<string> _doseTypes;
        /// <summary>
        /// Values sent to the backend as "method"; _aucMethodShowTexts holds the display text at
        /// the same index, so the two lists must stay in the same order.
        /// </summary>
        private ObservableCollection<string> _aucMethods;
        private ObservableCollection<string> _aucMethodShowTexts;
        /// <summary>
        /// Values sent as "dset", selected through SelectDsetsIndex.
        /// </summary>
        private ObservableCollection<string> _dsets;

        /// <summary>
        /// Indices into the lists above, used directly as indexers when the request is built, so
        /// they must stay within list bounds.
        /// </summary>
        private int _selectedAucMethodIndex;
        private int _selectedDsetIndex;
        private int _selectedDoseTypeIndex;

        /// <summary>
        /// Defaults: back extrapolation and extrapolation on, every other option off;
        /// CleanDataHandler restores exactly these values.
        /// </summary>
        private bool _isBackExtrp = true;
        private bool _isNegConcExcl;
        private bool _isSparseCompute;
        private bool _isExtrapolate = true;
        private bool _isForceExtrapolate;
        private bool _isOnlyNca;
        private bool _isSimFile;
        #endregion
        
        /// <summary>
        /// Fills the lookup tables and option lists and wires the commands; the mapping state
        /// itself is built later by SetTargetProjectPojo.
        /// </summary>
        public ModuleNcaDataImportViewModel()
        {
            // Adds are guarded because the dictionary is static and survives earlier instances.
            if (!_adminMethodDic.Keys.Contains("-2256451426975163961"))
            {
                _adminMethodDic.Add("-2256451426975163961", "iv-bolus");
            }
            if (!_adminMethodDic.Keys.Contains("8759426556715286858"))
            {
                _adminMethodDic.Add("8759426556715286858", "iv-infusion");
            }
            if (!_adminMethodDic.Keys.Contains("7465213517871810232"))
            {
                _adminMethodDic.Add("7465213517871810232", "extravascular");
            }

            // Index 0 is non-steady state, so the reset to index 0 in CleanDataHandler selects
            // non-steady state.
            _doseTypes = new ObservableCollection<string>();
            _doseTypes.Add(Resources.NonSteadyState);
            _doseTypes.Add(Resources.SteadyState);

            // Order matches _aucMethodShowTexts: index 1 sends "log" and displays "Log".
            _aucMethods = new ObservableCollection<string>();
            _aucMethods.Add("linear");
            _aucMethods.Add("log");
            _aucMethods.Add("linearup-logdown");
            _aucMethodShowTexts = new ObservableCollection<string>();
            _aucMethodShowTexts.Add("Linear");
            _aucMethodShowTexts.Add("Log");
            _aucMethodShowTexts.Add("Linear Up Log Down");

            // "obs" at index 0 is the default after a reset.
            _dsets = new ObservableCollection<string>();
            _dsets.Add("obs");
            _dsets.Add("sim");

            // Both handlers take the dialog window as their parameter; SelectDataHandler does
            // nothing without a RadWindow.
            SelectDataCommand = new RelayCommand<object>(SelectDataHandler);
            CleanDataCommand = new RelayCommand<object>(CleanDataHandler);

            // Parameterless because the dose dialog is opened without an owning window.
            SelectDoseCommand = new RelayCommand(SelectDoseHandler);
        }

        /// <summary>
        /// Replaces all six mapping collections with empty ones and then resolves
        /// ModuleImport.SelectedAlgorithm, which holds either an Algorithm or a ModuleGroup. A
        /// ModuleGroup is wrapped in a new Algorithm that shares its data and dose maps.
        /// </summary>
        private void InitParams()
        {
            MappingItemPanes = new ObservableCollection<MappingItemObject>();
            ModuleMapParams = new ObservableCollection<ModuleMapParam>();
            _defaultHorizontalradioInfos = new ObservableCollection<RadioInfo>();

            MappingDoseItemPanes = new ObservableCollection<MappingItemObject>();
            ModuleDoseMapParams = new ObservableCollection<ModuleMapParam>();
            _defaultDoseHorizontalradioInfos = new ObservableCollection<RadioInfo>();

            Algorithm algorithm;
            if (ModuleImport.SelectedAlgorithm is Algorithm)
            {
                algorithm = (Algorithm)ModuleImport.SelectedAlgorithm;
            }
            else
            {
                // A direct cast, so a selection of any other type throws here; InitParams has no
                // handler of its own.
                ModuleGroup moduleGroup = (ModuleGroup)ModuleImport.SelectedAlgorithm;
                algorithm = new Algorithm(moduleGroup.Name, moduleGroup.Key, moduleGroup.ModuleKey, moduleGroup.DescriptionDic);
                algorithm.ModuleDataMapDic = moduleGroup.ModuleDataMapDic;
                algorithm.ModuleDoseMapDic = moduleGroup.ModuleDoseMapDic;
            }

            // init fills the collections created above, so those collections must exist before
            // this call.
            init(algorithm);
        }         

        /// <summary>
        /// Copies the parameter maps, builds the default radio rows and then fills the panes. Any
        /// exception, such as a key missing from either lookup dictionary, is swallowed, leaving
        /// the collections partly or wholly empty.
        /// </summary>
        private void init(Algorithm selectedAlgorithm)
        {
            try
            {
                // Both lookups index by the algorithm key and throw when it is absent, which ends
                // init before anything is copied.
                _adminMethod = _adminMethodDic[selectedAlgorithm.Key];
                _moduleName = Common.ModuleHashDic[selectedAlgorithm.Key];

                _algorithm = selectedAlgorithm;
                // Copies of each parameter, so units typed by the user never change the
                // algorithm's shared list.
                foreach (ModuleMapParam moduleMapParam in selectedAlgorithm.ModuleDataMapDic)
                {
                    ModuleMapParams.Add(moduleMapParam.CopySelf());
                }

                foreach (ModuleMapParam moduleMapParam in selectedAlgorithm.ModuleDoseMapDic)
                {
                    ModuleDoseMapParams.Add(moduleMapParam.CopySelf());
                }

                // 水平配置
                foreach (ModuleMapParam moduleMapParam in selectedAlgorithm.ModuleDataMapDic)
                {
                    // A parameter with an empty Name gets no radio column. The name "None" becomes
                    // a null group name, while any other name is used as the group name.
                    if (moduleMapParam.Name != "")
                    {
                        RadioInfo radioInfo;
                        if(moduleMapParam.Name == "None")
                        {
                            radioInfo = new RadioInfo(null, moduleMapParam.Key, false);
                        }
                        else
                        {
                            radioInfo = new RadioInfo(moduleMapParam.Name, moduleMapParam.Key, false);
                        }
                        _defaultHorizontalradioInfos.Add(radioInfo);
                    }
                }

                // Same rule for the dose parameters, building the dose template row.
                foreach (ModuleMapParam moduleMapParam in selectedAlgorithm.ModuleDoseMapDic)
                {
                    if (moduleMapParam.Name != "")
                    {
                        RadioInfo radioInfo;
                        if (moduleMapParam.Name == "None")
                        {
                            radioInfo = new RadioInfo(null, moduleMapParam.Key, false);
                        }
                        else
                        {
                            radioInfo = new RadioInfo(moduleMapParam.Name, moduleMapParam.Key, false);
                        }
                        _defaultDoseHorizontalradioInfos.Add(radioInfo);
                    }
                }

                // Runs last because it reads _targetPojo and the template rows built just above.
                InitMappingItemPanes();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Standard dispose pattern; GC.SuppressFinalize stops the finalizer from running
        /// Dispose(false) again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, clears the unit on each data map parameter; the finalizer path sets
        /// only the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    foreach(ModuleMapParam item in _moduleMapParam)
                    {
                        item.Unit = "";
                    }
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Finalizer path; managed collections are left alone there.
        /// </summary>
        ~ModuleNcaDataImportViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// Unboxes "status" as int, so the backend must return an integer there. Any non-zero value
        /// shows a generic error alert and returns false; zero returns true. Callers check the
        /// return value and stop on false.
        /// </summary>
        private bool ValidateXmlRpcResult(XmlRpcStruct xmlRpcStruct)
        {
            int status = (int)xmlRpcStruct["status"];
            if (status != 0)
            {
                // Invoke blocks until the dialog call returns and lets this run from MakeModel's
                // worker thread as well as from the UI thread.
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    Telerik.Windows.Controls.DialogParameters alertDialogParams = new Telerik.Windows.Controls.DialogParameters
                    {
                        Header = Startup.Localization.Languages.Common.Resources.Error,
                        Content = "Status is illegal",
                        Owner = Application.Current.MainWindow,
                    };
                    OpenAlertDialog(alertDialogParams);
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows msg in an error alert on the UI dispatcher and returns; despite its name, nothing
        /// is thrown.
        /// </summary>
        private void ThrowExceptionDialog(string msg)
        {
            DispatcherHelper.UIDispatcher.Invoke(
               new Action(() =>
               {
                   Telerik.Windows.Controls.DialogParameters alertDialogParams = new Telerik.Windows.Controls.DialogParameters
                   {
                       Header = Startup.Localization.Languages.Common.Resources.Error,
                       Content = msg,
                       Owner = Application.Current.MainWindow,
                   };
                   OpenAlertDialog(alertDialogParams);
               }
            ));
        }

        /// <summary>
        /// Extracts data/filePath from the project archive into the model-import temp directory,
        /// then opens it on the UI thread as the display mode chooses. Example: resultId "r1" in
        /// "html" mode gives filePath "r1.html" and view address temp + "r1.html#table1". An
        /// extraction error shows an alert and nothing is opened.
        /// </summary>
        private void ShowResultFile(string filePath, string projPath, Views.Pojo.ProjectExplorer.ProjectPojo pojo)
        {
            string targetPath = Common.ModelImportTempDirectory + filePath;
            try { 
                _ = ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + filePath, targetPath);
            }
            catch(Exception e)
            {
                ThrowExceptionDialog(e.Message);
                return;
            }
            DispatcherHelper.UIDispatcher.Invoke(
                new Action(() =>
                {
                    // Only "html" and "xlsx" modes open anything; any other mode leaves the
                    // extracted file unshown.
                    if (GlobalOptions.SelectedWorkflowDisplayMode == "html")
                    {
                        string sheetId = "table1";
                        string viewPath = Common.ModelImportTempDirectory + filePath + "#" + sheetId;
                        Files.FilesAddress = viewPath;
                        Output.ListPaneSelected = true;
                    }
                    else if (GlobalOptions.SelectedWorkflowDisplayMode == "xlsx")
                    {
                        string viewPath = Common.ModelImportTempDirectory + filePath + "#0";
                        DocumentDispatcher.OpenProjectPojoFile(pojo, true);
                    }
                }
            ));
        }

        /// <summary>
        /// 进行前后端之间的参数检查，后端会检测参数是否符合要求，简要检查用户是否未输入
        /// 设置时间单位、剂量单位
        /// </summary>
        /// <returns></returns>
        private bool ValidateModel() {

            // Saves both sheets first so the CSV files on disk hold the user's latest edits before
            // they are copied into the project below.
            DoseSpreadsheet.SaveCsvFile();
            SlopeSpreadsheet.SaveCsvFile();
            
            // Builds the same four request structs as MakeModel (data, dose, slope selector,
            // settings), so a change to one builder must be made in the other.
            XmlRpcStruct params_data = new XmlRpcStruct();
            XmlRpcStruct dict_units = new XmlRpcStruct();
            XmlRpcStruct dict_var_names = new XmlRpcStruct();

            // Each data parameter except "none" starts with an empty column name, so a parameter
            // no column selected is still sent, with "".
            foreach (ModuleMapParam moduleMapParam in _moduleMapParam)
            {
                if (moduleMapParam.Key == "none")
                {
                    continue;
                }
                dict_var_names.Add(moduleMapParam.Key, "");
                if (moduleMapParam.HasUnit)
                {
                    // Units are sent in lower case, for example "mg/L" as "mg/l".
                    dict_units.Add(moduleMapParam.Key, moduleMapParam.Unit.ToLower());
                }
            }

            params_data.Add("data_id", _dataId);
            params_data.Add("dict_var_names", dict_var_names);
            params_data.Add("dict_units", dict_units);


            // Each column's selected radio writes that column's ID under the radio's key; if two
            // columns pick the same key, the later column wins. Example: column "SUBJ" with "id"
            // selected gives dict_var_names["id"] = "SUBJ".
            foreach (MappingItemObject mappingItemObject in _mappingItemPanes)
            {
                foreach (RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                {
                    if (radioInfo.Key == "none")
                    {
                        continue;
                    }
                    if (radioInfo.IsSelected)
                    {
                        dict_var_names[radioInfo.Key] = mappingItemObject.ID;
                    }
                }
            }

            // The dose struct is preloaded with five var-name keys and four unit keys, so the
            // backend receives all of them even when the dose map defines fewer.
            XmlRpcStruct admin_Data = new XmlRpcStruct();
            XmlRpcStruct admin_dict_units = new XmlRpcStruct();
            XmlRpcStruct admin_dict_var_names = new XmlRpcStruct();

            admin_dict_units.Add("time", "");
            admin_dict_units.Add("dose", "");
            admin_dict_units.Add("tau", "");
            admin_dict_units.Add("duration", "");

            admin_dict_var_names.Add("id", "");
            admin_dict_var_names.Add("dose", "");
            admin_dict_var_names.Add("time", "");
            admin_dict_var_names.Add("tau", "");
            admin_dict_var_names.Add("duration", "");
            foreach (ModuleMapParam moduleMapParam in this._moduleDoseMapParam)
            {
                if (moduleMapParam.Key == "none")
                {
                    continue;
                }
                // A dose parameter with no name uses its key in upper case as the column name, so
                // "tau" becomes "TAU".
                if (!moduleMapParam.HasName)
                {
                    admin_dict_var_names[moduleMapParam.Key] = moduleMapParam.Key.ToUpper();
                }
                if (moduleMapParam.HasUnit)
                {
                    admin_dict_units[moduleMapParam.Key] = moduleMapParam.Unit.ToLower();
                }
            }
            

            // Input mode. The generated CSV has fixed headers, and the subject id column reuses
            // the one chosen for the concentration data. The data_id is the CSV file name without
            // extension, and the file is stored in the project under data/ so the backend can read
            // it.
            if (!DoseMode)
            {
                admin_dict_var_names["id"] = ((XmlRpcStruct)params_data["dict_var_names"])["id"];
                admin_dict_var_names["dose"] = "Dose";
                admin_dict_var_names["time"] = "Time";
                admin_dict_var_names["tau"] = "Tau";
                admin_dict_var_names["duration"] = "Duration";

                FileInfo doseFileInfo = new FileInfo(_doseCsvFile);
                admin_Data.Add("data_id", Path.GetFileNameWithoutExtension(doseFileInfo.Name));
                if (doseFileInfo.Exists)
                {
                    ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, doseFileInfo.FullName, "data/" + doseFileInfo.Name);
                }
            }
            else
            {
                // Import mode: only keys already preloaded above can be overwritten, so a selected
                // dose radio with any other key is ignored.
                foreach (MappingItemObject mappingItemObject in _mappingDoseItemPanes)
                {
                    foreach (RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                    {
                        if (radioInfo.Key == "none")
                        {
                            continue;
                        }
                        if (radioInfo.IsSelected && admin_dict_var_names.ContainsKey(radioInfo.Key))
                        {
                            admin_dict_var_names[radioInfo.Key] = mappingItemObject.ID;
                        }
                    }
                }
                // Import mode needs a chosen dose dataset, whose ID becomes the dose data_id.
                if (_doseTargetPojo == null)
                {
                    ThrowExceptionDialog("Target dose item is null");
                    return false;
                }
                admin_Data.Add("data_id", _doseTargetPojo.ID);
            }

            admin_Data.Add("dict_var_names", admin_dict_var_names);
            admin_Data.Add("dict_units", admin_dict_units);

            // The slope column map comes from the last form build or from restored data, not from
            // this method.
            XmlRpcStruct slope_selector = new XmlRpcStruct();
            slope_selector.Add("dict_var_names", slope_selector_var_names);
            slope_selector.Add("data_id", _slopeCsvId);
            // Copies the slope CSV into the project's data folder under its own file name, so its
            // data_id matches the stored file.
            if (!string.IsNullOrEmpty(_slopeCsvFile))
            {
                FileInfo slopeSelectorFileInfo = new FileInfo(_slopeCsvFile);
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, slopeSelectorFileInfo.FullName, "data/" + slopeSelectorFileInfo.Name);
            }

            XmlRpcStruct params_setting = new XmlRpcStruct();
            XmlRpcStruct dict_admin = new XmlRpcStruct();
            // If the selected label matches neither resource string, dose_type is left out of
            // dict_admin.
            if (_doseTypes[_selectedDoseTypeIndex] == Resources.SteadyState)
            {
                dict_admin.Add("dose_type", "ss");
            }
            else if (_doseTypes[_selectedDoseTypeIndex] == Resources.NonSteadyState)
            {
                dict_admin.Add("dose_type", "ns");
            }
            dict_admin.Add("admin_type", _adminMethod);
            params_setting.Add("dict_admin", dict_admin);

            XmlRpcStruct dict_params = new XmlRpcStruct();
            // Each option goes out under a fixed key the backend reads; the list-based ones send
            // the value at the selected index, such as "linear" for index 0.
            dict_params.Add("method", _aucMethods[_selectedAucMethodIndex]);
            dict_params.Add("back_extrp", _isBackExtrp);
            dict_params.Add("neg_conc_excl", _isNegConcExcl);
            dict_params.Add("sparse_compute", _isSparseCompute);
            dict_params.Add("extrapolate", _isExtrapolate);
            dict_params.Add("force_extrapolate", _isForceExtrapolate);
            dict_params.Add("only_nca", _isOnlyNca);
            dict_params.Add("sim_file", _isSimFile);
            dict_params.Add("dset", _dsets[_selectedDsetIndex]);
            params_setting.Add("dict_params", dict_params);

            // The backend checks every struct without creating anything. An illegal status is
            // reported first; on success false, the message table is read using the UI culture
            // name with "-" replaced by "_", so "en-US" looks up "en_US".
            try
            {
                string projPath = EnvironmentManager.ZipFilePath;
                XmlRpcStruct xmlRpcStruct = _moduleNcaDataImportService.ValidateModelData(
                    projPath, params_data, admin_Data, slope_selector, params_setting
                );
                if (!ValidateXmlRpcResult(xmlRpcStruct))
                {
                    return false;
                }
                bool success = (bool)xmlRpcStruct["success"];
                if (!success)
                {
                    Hashtable msg = (Hashtable)xmlRpcStruct["message"];
                    ThrowExceptionDialog((string)msg[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")]);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
                return false;
            }
        }

        private void MakeModel()
        {
            // Sets both cultures on the current thread from the configured language, because this
            // method runs on a pool thread started by NextHandler and looks up localized
            // resources.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);

            string projPath = EnvironmentManager.ZipFilePath;

            // Holds the dose data_id chosen below, so it can be recorded later as the workflow's
            // "dose-value" resource.
            string doseID = string.Empty;
            try
            {
                // Same request assembly as ValidateModel; the two builders must stay in step.
                XmlRpcStruct params_data = new XmlRpcStruct();
                XmlRpcStruct dict_units = new XmlRpcStruct();
                XmlRpcStruct dict_var_names = new XmlRpcStruct();

                foreach (ModuleMapParam moduleMapParam in _moduleMapParam)
                {
                    if(moduleMapParam.Key == "none")
                    {
                        continue;
                    }
                    dict_var_names.Add(moduleMapParam.Key, "");
                    if (moduleMapParam.HasUnit)
                    {
                        dict_units.Add(moduleMapParam.Key, moduleMapParam.Unit.ToLower());
                    }
                }

                params_data.Add("data_id", _dataId);
                params_data.Add("dict_var_names", dict_var_names);
                params_data.Add("dict_units", dict_units);

                foreach (MappingItemObject mappingItemObject in _mappingItemPanes)
                {
                    foreach(RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                    {
                        if (radioInfo.Key == "none")
                        {
                            continue;
                        }
                        if (radioInfo.IsSelected)
                        {
                            dict_var_names[radioInfo.Key] = mappingItemObject.ID;
                        }
                    }
                }


                XmlRpcStruct admin_Data = new XmlRpcStruct();
                XmlRpcStruct admin_dict_units = new XmlRpcStruct();
                XmlRpcStruct admin_dict_var_names = new XmlRpcStruct();

                admin_dict_units.Add("time", "");
                admin_dict_units.Add("dose", "");
                admin_dict_units.Add("tau", "");
                admin_dict_units.Add("duration", "");

                admin_dict_var_names.Add("id", "");
                admin_dict_var_names.Add("dose", "");
                admin_dict_var_names.Add("time", "");
                admin_dict_var_names.Add("tau", "");
                admin_dict_var_names.Add("duration", "");
               

                foreach (ModuleMapParam moduleMapParam in this._moduleDoseMapParam)
                {
                    if (moduleMapParam.Key == "none")
                    {
                        continue;
                    }
                    if (!moduleMapParam.HasName)
                    {
                        admin_dict_var_names[moduleMapParam.Key] = moduleMapParam.Key.ToUpper();
                    }
                    if (moduleMapParam.HasUnit)
                    {
                        admin_dict_units[moduleMapParam.Key] = moduleMapParam.Unit.ToLower();
                    }
                }
                

                if (!DoseMode)
                {
                    // Input mode: fixed headers of the generated CSV, with the id column taken
                    // from the data mapping.
                    admin_dict_var_names["id"] = ((XmlRpcStruct)params_data["dict_var_names"])["id"];
                    admin_dict_var_names["dose"] = "Dose";
                    admin_dict_var_names["time"] = "Time";
                    admin_dict_var_names["tau"] = "Tau";
                    admin_dict_var_names["duration"] = "Duration";


                    FileInfo doseFileInfo = new FileInfo(_doseCsvFile);
                    admin_Data.Add("data_id", Path.GetFileNameWithoutExtension(doseFileInfo.Name));
                    if (doseFileInfo.Exists)
                    {
                        ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, doseFileInfo.FullName, "data/" + doseFileInfo.Name);
                    }
                }
                else
                {
                    foreach(MappingItemObject mappingItemObject in _mappingDoseItemPanes)
                    {
                        foreach (RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                        {
                            if (radioInfo.Key == "none")
                            {
                                continue;
                            }
                            if (radioInfo.IsSelected && admin_dict_var_names.ContainsKey(radioInfo.Key))
                            {
                                admin_dict_var_names[radioInfo.Key] = mappingItemObject.ID;
                            }
                        }
                    }
                    // Import mode without a dose dataset stops the whole run after the alert.
                    if(_doseTargetPojo== null)
                    {
                        ThrowExceptionDialog("Target dose item is null");
                        return;
                    }
                    admin_Data.Add("data_id", _doseTargetPojo.ID);
                }

                admin_Data.Add("dict_var_names", admin_dict_var_names);
                admin_Data.Add("dict_units", admin_dict_units);
                // Read back here so both dose modes yield the ID that goes into resourceDic.
                doseID = (string)admin_Data["data_id"];

                XmlRpcStruct slope_selector = new XmlRpcStruct();
                

                slope_selector.Add("dict_var_names", slope_selector_var_names);
                slope_selector.Add("data_id", _slopeCsvId);
                if (!string.IsNullOrEmpty(_slopeCsvFile))
                {
                    FileInfo slopeSelectorFileInfo = new FileInfo(_slopeCsvFile);
                    ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, slopeSelectorFileInfo.FullName, "data/" + slopeSelectorFileInfo.Name);
                }


                XmlRpcStruct params_setting = new XmlRpcStruct();
                XmlRpcStruct dict_admin = new XmlRpcStruct();
                if (_doseTypes[_selectedDoseTypeIndex] == Resources.SteadyState)
                {
                    dict_admin.Add("dose_type", "ss");
                }
                else if (_doseTypes[_selectedDoseTypeIndex] == Resources.NonSteadyState)
                {
                    dict_admin.Add("dose_type", "ns");
                }
                dict_admin.Add("admin_type", _adminMethod);
                params_setting.Add("dict_admin", dict_admin);

                XmlRpcStruct dict_params = new XmlRpcStruct();
                dict_params.Add("method", _aucMethods[_selectedAucMethodIndex]);
                dict_params.Add("back_extrp", _isBackExtrp);
                dict_params.Add("neg_conc_excl", _isNegConcExcl);
                dict_params.Add("sparse_compute", _isSparseCompute);
                dict_params.Add("extrapolate", _isExtrapolate);
                dict_params.Add("force_extrapolate", _isForceExtrapolate);
                dict_params.Add("only_nca", _isOnlyNca);
                dict_params.Add("sim_file", _isSimFile);
                dict_params.Add("dset", _dsets[_selectedDsetIndex]);
                params_setting.Add("dict_params", dict_params);

                XmlRpcStruct jsonData = new XmlRpcStruct();
                string workflowId;
                // New workflow: New_obj creates it under the "model-nca" type and returns a URL
                // whose last path segment is the workflow ID. For example, ".../workflow/42" gives
                // "42". That ID is then computed.
                if (_targetPojo.NodeType == Views.Pojo.ProjectExplorer.ProjectPojo.ProjectNodeType.Dataset)
                {
                    string url;
                    try
                    {
                        url = _moduleNcaDataImportService.New_obj(
                            "model-nca", projPath, params_data, admin_Data, slope_selector, params_setting
                        );
                    }
                    catch (Exception e)
                    {
                        ThrowExceptionDialog(e.Message);
                        return;
                    }

                    string[] arr = url.Split('/');
                    workflowId = arr[arr.Length - 1];

                    try
                    {
                        jsonData = _moduleNcaDataImportService.Compute(workflowId);
                    }
                    catch (Exception e)
                    {
                        ThrowExceptionDialog(e.Message);
                        return;
                    }
                    if (!ValidateXmlRpcResult(jsonData))
                    {
                        return;
                    }
                }
                else if (_targetPojo.NodeType == Views.Pojo.ProjectExplorer.ProjectPojo.ProjectNodeType.Workflow)
                {
                    // Existing workflow: its parameters are replaced under the same ID, then it is
                    // recomputed; each step stops on an exception or an illegal status.
                    try
                    {
                        workflowId = _targetPojo.ID;
                        jsonData = _moduleNcaDataImportService.Update(
                            projPath, params_data, admin_Data, slope_selector, params_setting, workflowId
                        );
                        if (!ValidateXmlRpcResult(jsonData))
                        {
                            return;
                        }

                        try
                        {
                            jsonData = _moduleNcaDataImportService.Compute(workflowId);
                        }
                        catch (Exception e)
                        {
                            ThrowExceptionDialog(e.Message);
                            return;
                        }
                        if (!ValidateXmlRpcResult(jsonData))
                        {
                            return;
                        }
                        workflowId = _targetPojo.ID;
                    }
                    catch (Exception e)
                    {
                        ThrowExceptionDialog(e.Message);
                        return;
                    }
                }
                else
                {
                    // Any other node type ends the run without calling the backend.
                    workflowId = "";
                    return;
                }
                

                bool success = false;
                // Continues only when the last compute reported status 0; otherwise the run ends
                // with no dialog.
                if ((int)jsonData["status"] == 0)
                {
                    _ = ProjectHelper.GetInstance().OpenFile(projPath, "manifest.xml");
                    XmlRpcStruct jsonDataStruct = new XmlRpcStruct();
                    try
                    {
                        // Serializes the computed workflow for the project file; an illegal status
                        // stops before any result files are written.
                        jsonDataStruct = _moduleNcaDataImportService.JsonSerialize(EnvironmentManager.ZipFilePath, workflowId);
                    }
                    catch(Exception e)
                    {
                        ThrowExceptionDialog(e.Message);
                        return;
                    }
                    if (!ValidateXmlRpcResult(jsonDataStruct))
                    {
                        return;
                    }

                    // A new workflow gets a fresh result ID. An existing workflow reuses its
                    // Results ID, so its result files are written again under the same name.
                    string resultId = Guid.NewGuid().ToString();
                    if (_targetPojo.NodeType == Views.Pojo.ProjectExplorer.ProjectPojo.ProjectNodeType.Workflow)
                    {
                        resultId = ((Views.Pojo.ProjectExplorer.WorkflowPojo)_targetPojo).Results.ID;
                    }

                    XmlRpcStruct resultsDataStruct = new XmlRpcStruct();

                    try
                    { 
                        // Writes the result tables to the model-import temp directory under
                        // resultId; the returned "tables" array names the tables, and
                        // AddWorkFlowPojo turns each of them into a result node.
                        resultsDataStruct = _moduleNcaDataImportService.NcaResultToFile(
                            Common.ModelImportTempDirectory, projPath, resultId, "0.00", workflowId
                        );

                    }
                    catch (Exception e)
                    {
                        ThrowExceptionDialog(e.Message);
                        return;
                    }
                    if (!ValidateXmlRpcResult(resultsDataStruct))
                    {
                        return;
                    }


                    // The backend's "module" value names the workflow. For a new workflow,
                    // CheckWorkFlowName adjusts it against the existing project items.
                    XmlRpcStruct tablesDictStruct = _moduleNcaDataImportService.GetModuleType(workflowId);
                    if (!ValidateXmlRpcResult(tablesDictStruct))
                    {
                        return;
                    }
                    string workflowName = (string)tablesDictStruct["module"];
                    if (_targetPojo.NodeType == Views.Pojo.ProjectExplorer.ProjectPojo.ProjectNodeType.Dataset)
                    {
                        workflowName = LinqToXmlHelper.CheckWorkFlowName(ProjectExplorer.ProjectItems, workflowName);
                    }

                    // Only non-empty IDs become resources. The slope selector is recorded only
                    // when its CSV exists on disk.
                    Dictionary<string, string> resourceDic = new Dictionary<string, string>();

                    if (!string.IsNullOrEmpty(_dataId))
                    {
                        resourceDic.Add("data-value", _dataId);
                    }
                    if (!string.IsNullOrEmpty(doseID))
                    {
                        resourceDic.Add("dose-value", doseID);
                    }
                    if (!string.IsNullOrEmpty(_slopeCsvFile) && File.Exists(_slopeCsvFile))
                    {
                        resourceDic.Add("slope-selector", _slopeCsvId);
                    }

                    // Verification string computed from the workflow ID and its resources; it is
                    // stored on the workflow node and its results node.
                    string verfication = ProjectExplorer.GetWorkflowVerification(
                        workflowId, resourceDic);

                    AddWorkFlowPojo(workflowId, workflowName, resultId, _algorithm.Key, verfication, resourceDic, resultsDataStruct["tables"] as string[]);
                    success = true;

                    // The extension follows the display mode, so "html" mode gives
                    // "<resultId>.html".
                    string filePath = resultId + "." + GlobalOptions.SelectedWorkflowDisplayMode;
                    // Runs off this thread. AddWorkFlowPojo's Invoke has already returned, so the
                    // new node can be found by ID; if it is not found, nothing is shown.
                    Task.Run(new Action(
                        () =>
                        {
                            Views.Pojo.ProjectExplorer.ProjectPojo projectPojo = ProjectExplorer.FindWorkflowPojoById(workflowId);
                            if (projectPojo != null)
                            {
                                ShowResultFile(filePath, projPath, projectPojo);
                            }
                        }
                    ));

                    // Diagnostic plots are requested for the workflow just computed.
                    Plots.CreateDiagnosticPlot(workflowId, "nca");
                }
            }
            catch (CookComputing.XmlRpc.XmlRpcException e)
            {
                ThrowExceptionDialog(e.Message);
            }
        }

        /// <summary>
        /// Moves the wizard on from step currentIndex when that step's checks pass, and returns the
        /// new index; a failed check returns the same index so the view stays put. Example: 2 with
        /// a valid dose step generates the slope file and returns 3.
        /// </summary>
        public int NextHandler(int currentIndex)
        {
            switch (currentIndex)
            {
                // 数据表映射 -> 给出剂量数据
                case 1:
                    // Mapping step: the dose CSV is generated only after the data mapping is
                    // complete, because generation needs the selected id column.
                    if (ValidateDataMappingValue())
                    {
                        MakeNewFileDose();
                        currentIndex++;
                    }
                    break;

                // 剂量数据 -> 斜率选择
                case 2:
                    if (ValidateNewFileDose())
                    {
                        MakeNewFileSlope();
                        currentIndex++;
                    }
                    break;

                // 斜率选择 -> 算法配置
                case 3:
                    if (ValidateNewFileSlope())
                    {
                        currentIndex++;
                    }
                    break;

                //跳转到Workflow生成界面
                case 4:
                    // In graph mode the form is first rebuilt from the graph, so the slope table
                    // reflects the graph's selections before it is checked.
                    if (!SlopeMode)
                    {
                        MakeOrUpdateForm();
                    }
                    // Checks short-circuit left to right, so ValidateModel, the only one that
                    // calls the backend, runs only after the local checks pass.
                    if (ValidateDataMappingValue() && ValidateNewFileDose() && ValidateNewFileSlope() && ValidateModel())
                    {
                        DoseSpreadsheet.SaveCsvFile();
                        SlopeSpreadsheet.SaveCsvFile();
                        // MakeModel runs in the background and the index moves on at once; results
                        // and errors reach the user later through the dispatcher.
                        _ = Task.Run(() =>
                        {
                            MakeModel();
                        });
                        currentIndex++;
                    }
                    break;
                default:
                    break;
            }

            return currentIndex;
        }

        /// <summary>
        /// Runs on the UI thread and visits every WorkflowsPojo category under the top-level
        /// project items. When no child has workflowId, it builds a new workflow node with
        /// timestamps, resources and one result node per table. Otherwise it updates and reselects
        /// the existing node.
        /// </summary>
        private void AddWorkFlowPojo(string workflowId, string workflowName, string resultId, string algorithmKey, string verfication, Dictionary<string, string> resourceDic, string[] resultTable)
        {
            DispatcherHelper.UIDispatcher.Invoke(
                new Action(() =>
                {
                    foreach (Views.Pojo.ProjectExplorer.ProjectPojo projectPojo in ProjectExplorer.ProjectItems)
                    {
                        foreach (Views.Pojo.ProjectExplorer.ProjectPojo categoryNode in projectPojo.Child)
                        {
                            if (categoryNode is Views.Pojo.ProjectExplorer.WorkflowsPojo)
                            {
                                Views.Pojo.ProjectExplorer.WorkflowsPojo workflowsNode = categoryNode as Views.Pojo.ProjectExplorer.WorkflowsPojo;

                                var queryResult = workflowsNode.Child.Where(
                                    m => m.ID == workflowId
                                );

                                // No match means a new workflow: the node is built fully before it
                                // is attached to the tree.
                                if (queryResult.FirstOrDefault() == null)
                                {
                                    Views.Pojo.ProjectExplorer.WorkflowPojo workflowPojo = new Views.Pojo.ProjectExplorer.WorkflowPojo();
                                    workflowPojo.ID = workflowId;
                                    workflowPojo.Name = workflowName;
                                    workflowPojo.Algorithm = algorithmKey;
                                    workflowPojo.Verification = verfication;
                                    workflowPojo.CreateTime = LinqToXmlHelper.GetCurrentTime();
                                    workflowPojo.ModifyTime = LinqToXmlHelper.GetCurrentTime();

                                    foreach (KeyValuePair<string, string> keyValuePair in resourceDic)
                                    {
                                        workflowPojo.ResourcesDic.Add(keyValuePair.Key, keyValuePair.Value);
                                    }
                                    
                                    workflowPojo.Results.ID = resultId;
                                    workflowPojo.Results.CreateTime = LinqToXmlHelper.GetCurrentTime();
                                    workflowPojo.Results.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                    workflowPojo.Results.Verification = verfication;
                                    // Each table becomes a ResultPojo sharing resultId; the same
                                    // object is added under the Results node and under the
                                    // workflow node.
                                    foreach (string tableName in resultTable)
                                    {
                                        Views.Pojo.ProjectExplorer.ResultPojo resultPojo = new Views.Pojo.ProjectExplorer.ResultPojo()
                                        {
                                            ID = resultId,
                                            Name = tableName,
                                        };
                                        ProjectExplorerViewModel.AddProjectNode(resultPojo, workflowPojo.Results);
                                        ProjectExplorerViewModel.AddProjectNode(resultPojo, workflowPojo);
                                    }
                                    ProjectExplorerViewModel.AddProjectNode(workflowPojo, workflowsNode);
                                }
                                else
                                {
                                    // Existing workflow: the modify time, selection, verification
                                    // and resources are replaced, then the node and each child
                                    // refresh their display.
                                    Views.Pojo.ProjectExplorer.ProjectPojo pojo = queryResult.FirstOrDefault();
                                    if (pojo is Views.Pojo.ProjectExplorer.WorkflowPojo)
                                    {
                                        (pojo as Views.Pojo.ProjectExplorer.WorkflowPojo).ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                        (pojo as Views.Pojo.ProjectExplorer.WorkflowPojo).Selected = true;
                                        (pojo as Views.Pojo.ProjectExplorer.WorkflowPojo).Verification = verfication;
                                        Views.Pojo.ProjectExplorer.WorkflowPojo workflowPojo = pojo as Views.Pojo.ProjectExplorer.WorkflowPojo;
                                        workflowPojo.Results.Verification = verfication;
                                        workflowPojo.ResourcesDic = resourceDic;
                                        workflowPojo.RefreshSelf();
                                        foreach (Views.Pojo.ProjectExplorer.ProjectPojo child in workflowPojo.Child)
                                        {
                                            child.RefreshSelf();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            ));
        }

        #region 数据表映射

        /// <summary>
        /// Raises a change only when the text differs.
        /// </summary>
        public string DataSourcePrompt
        {
            get
            {
                return _dataSourcePrompt;
            }
            set
            {
                if (DataSourcePrompt != value)
                {
                    _dataSourcePrompt = value;
                    OnPropertyChanged("DataSourcePrompt");
                }
            }
        }

        /// <summary>
        /// Opens a fixed 600 by 450 dataset picker in Data mode, handing over this view model and
        /// the owning window so the picker can report the choice back. Without a RadWindow sender
        /// the dialog is built but not opened.
        /// </summary>
        private void SelectDataHandler(object sender)
        {
            Views.ModuleDataImportList moduleImport = new Views.ModuleDataImportList();
            Views.Pojo.DialogWindow dialogWindow = new Views.Pojo.DialogWindow();
            dialogWindow.WindowHeader = Resources.SelectData;
            dialogWindow.WindowContent = moduleImport;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;

            ModuleDataImportListViewModel viewModel = (ModuleDataImportListViewModel)moduleImport.DataContext;
            if (sender != null && sender is Telerik.Windows.Controls.RadWindow)
            {
                viewModel.SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.Data, sender as Telerik.Windows.Controls.RadWindow);
                OpenWindow(dialogWindow);
            }
        }

        /// <summary>
        /// Returns the wizard to its first state: options back to constructor defaults, dose and
        /// slope state cleared, mapping panes emptied and every parameter unit blanked.
        /// </summary>
        private void CleanDataHandler(object sender)
        {
            // 重置算法配置相关控件
            SelectDoseTypeIndex = 0;
            SelectAucMethodIndex = 0;
            SelectDsetsIndex = 0;
            IsBackExtrp = true;
            IsNegConcExcl = false;
            IsSparseCompute = false;
            IsExtrapolate = true;
            IsForceExtrapolate = false;
            IsOnlyNca = false;
            IsSimFile = false;
            
            // 重置剂量数据控件
            DoseCsvFile = null;
            // Clearing the ID makes the next MakeNewFileDose generate a new file instead of
            // extracting a stored one.
            _doseCsvId = null;

            // 重置斜率选择控件
            SlopeMode = false;
            SlopeCsvFile = null;
            _slopeCsvId = null;
            _slopeGraphId = null;
            _slopeGraphUrl = null;
            // The graph URL has just been cleared, so the bound address is told to refresh.
            OnPropertyChanged("SlopeGraphAddress");

            MappingItemPanes = new ObservableCollection<MappingItemObject>();
            if (ModuleMapParams != null)
            {
                foreach (ModuleMapParam moduleMapParam in ModuleMapParams)
                {
                    moduleMapParam.Unit = string.Empty;
                }
            }

            // The setter acts only when the value changes. When it was true, switching to input
            // mode with the dose path now cleared asks MakeNewFileDose for a new file.
            DoseMode = false;
            DoseModeContent = Resources.InputMode;
            MappingDoseItemPanes = new ObservableCollection<MappingItemObject>();
            if (ModuleDoseMapParams != null)
            {
                foreach (ModuleMapParam moduleMapParam in ModuleDoseMapParams)
                {
                    moduleMapParam.Unit = string.Empty;
                }
            }

            if (sender != null && sender is Telerik.Windows.Controls.RadWindow)
            {
                Views.ModuleImport moduleImport = (sender as Telerik.Windows.Controls.RadWindow).Content as Views.ModuleImport;
                var paneGroup = (moduleImport.Content as System.Windows.Controls.Grid).FindName("PaneGroup");
            }
        }

        /// <summary>
        /// Fills the data mapping panes for the target node. A Dataset reads its columns directly.
        /// A Workflow restores its saved parameters from the backend, and when that call fails with
        /// "NOT FOUND", the workflow is first loaded from the project file and then fetched under
        /// the ID that load returns.
        /// </summary>
        private void InitMappingItemPanes()
        {
            if (_targetPojo == null)
            {
                return;
            }
            if (_targetPojo.NodeType == Views.Pojo.ProjectExplorer.ProjectPojo.ProjectNodeType.Workflow)
            {
                string workflowId = _targetPojo.ID;

                try
                {
                    XmlRpcStruct jsonDeserializeStruct = _moduleNcaDataImportService.FetchParams(workflowId);
                    if (!ValidateXmlRpcResult(jsonDeserializeStruct))
                    {
                        return;
                    }
                    UpdateMappingItemPanes(jsonDeserializeStruct["params"] as Hashtable);
                }
                catch (Exception e)
                {
                    // Only the exact message "NOT FOUND" takes the reload path; any other failure
                    // is shown as an alert.
                    if (e.Message == "NOT FOUND")
                    {

                        try
                        {
                            XmlRpcStruct jsonDeserializeStruct = _moduleNcaDataImportService.JsonDeserialize(EnvironmentManager.ZipFilePath, workflowId);
                            if (!ValidateXmlRpcResult(jsonDeserializeStruct))
                            {
                                return;
                            }
                            // 判断Json数据是否为空
                            if ((string)jsonDeserializeStruct["url"] != "")
                            {
                                // Backslashes are removed before the split. "a\/b\/7" becomes
                                // "a/b/7", whose last segment "7" is the workflow ID to fetch.
                                string[] arr = ((string)jsonDeserializeStruct["url"]).Replace("\\", "").Split('/');
                                string nextWorkflowId = arr[arr.Length - 1];
                                jsonDeserializeStruct = _moduleNcaDataImportService.FetchParams(nextWorkflowId);
                                if (!ValidateXmlRpcResult(jsonDeserializeStruct))
                                {
                                    return;
                                }
                                UpdateMappingItemPanes(jsonDeserializeStruct["params"] as Hashtable);
                            }
                        }
                        catch (Exception exception)
                        {
                            ThrowExceptionDialog(exception.Message);
                        }

                        return;
                    }
                    ThrowExceptionDialog(e.Message);
                }
            }
            else if (_targetPojo.NodeType == Views.Pojo.ProjectExplorer.ProjectPojo.ProjectNodeType.Dataset)
            {
                initMappingItems(_targetPojo.ID);
            }
        }

        /// <summary>
        /// Rebuilds the whole wizard from a saved parameter table: the data columns and their
        /// selections and units, dose mode and dose mapping or dose CSV, the slope CSV and graph,
        /// and the computation options. It expects _targetPojo to be a WorkflowPojo.
        /// </summary>
        private void UpdateMappingItemPanes(Hashtable hashtable)
        {
            string model_code = hashtable["model_code"] as string;
            string path_masproj = hashtable["path_masproj"] as string;
            Hashtable dict_data = hashtable["dict_data"] as Hashtable;
            string data_id = dict_data["data_id"] as string;

            // The source prompt shows the saved dataset's name rather than the workflow's.
            Views.Pojo.ProjectExplorer.DatasetPojo dataset = ProjectExplorer.FindDatasetPojoById(data_id);
            if (_targetPojo != null)
            {
                DataSourcePrompt = Startup.Localization.Languages.ModuleImport.Resources.Source + ": "
                    + Startup.Localization.Languages.ModuleImport.Resources.Data + " > " + dataset.Name;
            }

            // Panes must be rebuilt before the saved selections below are applied to them.
            initMappingItems(data_id);

            Hashtable dict_units = (Hashtable)dict_data["dict_units"];
            foreach (ModuleMapParam moduleMapParam in _moduleMapParam)
            {
                if(moduleMapParam.Key == "none")
                {
                    continue;
                }
                // Parameters with units take their saved unit and are marked set, which lets
                // ValidateDataMappingValue accept them.
                if (moduleMapParam.HasUnit)
                {
                    moduleMapParam.HasSet = true;
                    moduleMapParam.Unit = (string)dict_units[moduleMapParam.Key];
                }

            }

            Hashtable dict_var_names = (Hashtable)dict_data["dict_var_names"];
            // Each saved key-to-column pair selects the matching radio in the pane with that
            // column ID and copies the parameter's unit onto it. Example: {"time": "TIME"} selects
            // the time radio in the TIME column.
            foreach (DictionaryEntry entry in dict_var_names)
            {
                foreach (MappingItemObject mappingItemObject in _mappingItemPanes)
                {
                    if (mappingItemObject.ID == (string)entry.Value)
                    {
                        foreach (RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                        {
                            if (radioInfo.Key == (string)entry.Key)
                            {
                                foreach (ModuleMapParam moduleMapParam in _moduleMapParam)
                                {
                                    if (radioInfo.Key == moduleMapParam.Key)
                                    {
                                        radioInfo.Unit = moduleMapParam.Unit;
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

            // The workflow's own "dose-value" resource is preferred. If the lookup or the cast
            // fails, the dose data_id stored in the saved parameters is used instead.
            Hashtable dict_data_dose = (Hashtable)hashtable["dict_data_dose"];
            String dose_data_id;
            try
            {
                dose_data_id = ((Views.Pojo.ProjectExplorer.WorkflowPojo)_targetPojo).ResourcesDic["dose-value"];
            }
            catch
            {
                dose_data_id = (string)dict_data_dose["data_id"];
            }
           
            var dosePojo= ProjectExplorer.FindDatasetPojoById(dose_data_id);
            // A dose ID that names an existing dataset means import mode, and SetTargetDosePojo
            // rebuilds the dose panes before the saved selections are applied.
            if ( dosePojo != null)
            {
                DoseMode = true;
                SetTargetDosePojo(dosePojo);
                Hashtable dict_var_names_dose = (Hashtable)dict_data_dose["dict_var_names"];
                foreach (DictionaryEntry dict_var_nameEntry in dict_var_names_dose)
                {
                    foreach (MappingItemObject mappingItemObject in _mappingDoseItemPanes)
                    {
                        if (mappingItemObject.ID == (string)dict_var_nameEntry.Value)
                        {
                            foreach (RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                            {
                                if (radioInfo.Key == (string)dict_var_nameEntry.Key)
                                {
                                    foreach (ModuleMapParam moduleMapParam in _moduleDoseMapParam)
                                    {
                                        if (radioInfo.Key == moduleMapParam.Key)
                                        {
                                            // Here the unit flows from the radio to the parameter,
                                            // the opposite direction to the data loop above.
                                            moduleMapParam.Unit = radioInfo.Unit;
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
                {
                    // Saved dose units are applied after the selections and overwrite any unit
                    // copied from the radios.
                    Hashtable dict_units_dose = (Hashtable)dict_data_dose["dict_units"];
                    foreach (ModuleMapParam moduleMapParam in _moduleDoseMapParam)
                    {
                        if (moduleMapParam.Key == "none")
                        {
                            continue;
                        }
                        if (moduleMapParam.HasUnit)
                        {
                            moduleMapParam.HasSet = true;
                            moduleMapParam.Unit = (string)dict_units_dose[moduleMapParam.Key];
                        }
                    }
                }
            }
            else
            {
                // Otherwise the dose came from a generated CSV, which is extracted from
                // data/<id>.csv into the temp directory so the input sheet can show it.
                DoseMode = false;

                Hashtable dict_units_dose = (Hashtable)dict_data_dose["dict_units"];
                foreach (ModuleMapParam moduleMapParam in _moduleDoseMapParam)
                {
                    if (moduleMapParam.Key == "none")
                    {
                        continue;
                    }
                    if (moduleMapParam.HasUnit)
                    {
                        moduleMapParam.Unit = (string)dict_units_dose[moduleMapParam.Key];
                    }
                }

                if (!string.IsNullOrEmpty(dose_data_id))
                {
                    _doseCsvFile = Common.AllTempDirectory + dose_data_id + ".csv";
                    _ = ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + dose_data_id + ".csv", _doseCsvFile);

                    OnPropertyChanged("DoseCsvFile");
                }
            }

            Hashtable dict_data_slope_selector = hashtable["dict_data_slope_selector"] as Hashtable;
            // A workflow without a "slope-selector" resource leaves the slope ID empty.
            ((Views.Pojo.ProjectExplorer.WorkflowPojo)_targetPojo).ResourcesDic.TryGetValue("slope-selector", out _slopeCsvId);
            // The slope CSV is extracted and loaded into the sheet only when the workflow has a
            // slope resource.
            if (!string.IsNullOrEmpty(_slopeCsvId))
            {
                _slopeCsvFile = Common.AllTempDirectory + _slopeCsvId + ".csv";
                _ = ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + _slopeCsvId + ".csv", _slopeCsvFile);

                OnPropertyChanged("SlopeCsvFile");
                SlopeSpreadsheet.LoadCsvfile();
            }
            // Passing the slope ID as the graph ID keeps the graph and the CSV under one ID; the
            // update then pushes the loaded table into the graph.
            MakeGraphByForm(_slopeCsvId);
            UpdateGraphByForm();

            slope_selector_var_names = dict_data_slope_selector["dict_var_names"] as XmlRpcStruct;

            Hashtable params_setting = hashtable["dict_setting_params"] as Hashtable;

            Hashtable admins = params_setting["dict_admin"] as Hashtable;
            string doseType = "";
            // Saved codes map back to labels, "ss" to steady state and "ns" to non-steady state.
            if ((admins["dose_type"] as string) == "ss")
            {
                doseType = Resources.SteadyState;
            }
            else if ((admins["dose_type"] as string) == "ns")
            {
                doseType = Resources.NonSteadyState;
            }
            SelectDoseTypeIndex = _doseTypes.IndexOf(doseType);
            // The saved administration type replaces the value looked up from the algorithm key in
            // init.
            _adminMethod = admins["admin_type"] as string;

            Hashtable _params = params_setting["dict_params"] as Hashtable;
            // Saved values are turned back into indices by IndexOf against the same lists used to
            // send them.
            SelectAucMethodIndex = _aucMethods.IndexOf(_params["method"] as string);
            SelectDsetsIndex = _dsets.IndexOf(_params["dset"] as string);
            // Each flag is unboxed directly, so the saved table must hold a boolean under every
            // key.
            IsBackExtrp = (bool)_params["back_extrp"];
            IsNegConcExcl = (bool)_params["neg_conc_excl"];
            IsSparseCompute = (bool)_params["sparse_compute"];
            IsExtrapolate = (bool)_params["extrapolate"];
            IsForceExtrapolate = (bool)_params["force_extrapolate"];
            IsOnlyNca = (bool)_params["only_nca"];
            IsSimFile = (bool)_params["sim_file"];


        }
        /// <summary>
        /// Command objects are created in the constructor; the setters are not used by this class.
        /// </summary>
        public RelayCommand<object> SelectDataCommand
        {
            get ;
            set ;
        }
        public RelayCommand<object> CleanDataCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike most setters here, this one raises a change even when the same collection is
        /// assigned.
        /// </summary>
        public ObservableCollection<ModuleMapParam> ModuleMapParams
        {
            get
            {
                return _moduleMapParam;
            }
            set
            {
                _moduleMapParam = value;
                OnPropertyChanged("ModuleMapParams");
            }
        }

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

        /// <summary>
        /// Opens data/&lt;data_id&gt;.xml from the project. Each "column" element with name, unit
        /// and dtype attributes becomes a pane with a cloned radio row; a unit of "None" becomes
        /// empty. Each radio is then grouped with the radios of the same key in other columns, and
        /// auto-mapping runs last. When the XML is missing, the panes stay empty but _dataId is
        /// already set.
        /// </summary>
        private void initMappingItems(string data_id)
        {
            _dataId = data_id;
            MappingItemPanes = new ObservableCollection<MappingItemObject>();
            string projPath = EnvironmentManager.ZipFilePath;

            var xDocument = ProjectHelper.GetInstance().OpenFile(projPath, "data/" + data_id + ".xml");
            if (xDocument == null)
            {
                return;
            }
            
            ObservableCollection<RadioInfo> allRadioInfoOb = new ObservableCollection<RadioInfo>();

            foreach (XElement xElement in xDocument.Root.Elements())
            {
                if (xElement.Name.ToString() == "column" && xElement.Attribute("name") != null
                                                    && xElement.Attribute("unit") != null
                                                    && xElement.Attribute("dtype") != null)
                {
                    string name = xElement.Attribute("name").Value;
                    string unit = xElement.Attribute("unit").Value;
                    ObservableCollection<ModuleMapParam> mappingParamList = _moduleMapParam;

                    if (unit == "None")
                    {
                        unit = "";
                    }

                    ObservableCollection<RadioInfo> mappingRadioInfo = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo defaultRadioInfo in _defaultHorizontalradioInfos)
                    {
                        RadioInfo curRadioInfo;
                        if(defaultRadioInfo.Key == "none")
                        {
                            // Every new column starts with its "none" radio selected, so a column
                            // counts as unmapped until the user or the auto-mapper picks a
                            // parameter.
                            curRadioInfo = new RadioInfo(defaultRadioInfo.GroupName, defaultRadioInfo.Key, unit, true);
                        }
                        else
                        {
                            curRadioInfo = new RadioInfo(defaultRadioInfo.GroupName, defaultRadioInfo.Key, unit, false);
                        }

                        allRadioInfoOb.Add(curRadioInfo);
                        mappingRadioInfo.Add(curRadioInfo);
                    }

                    MappingItemObject mappingItemObject = new MappingItemObject(name, unit, mappingRadioInfo);
                    foreach (RadioInfo radioInfo in mappingRadioInfo)
                    {
                        // Each radio gets its own row and the shared data parameter list, so a
                        // selection can update its siblings and the matching parameter.
                        radioInfo.SetHorizontalRadioInfos(mappingRadioInfo);
                        radioInfo.SetModuleMapParam(ModuleMapParams);
                    }

                    _mappingItemPanes.Add(mappingItemObject);
                }

                // 垂直匹配值列表
                foreach (RadioInfo radioInfo in allRadioInfoOb)
                {
                    ObservableCollection<RadioInfo> verticalMappingRadioInfo = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo verticalRadioInfo in allRadioInfoOb)
                    {
                        if (radioInfo.Key == verticalRadioInfo.Key)
                        {
                            verticalMappingRadioInfo.Add(verticalRadioInfo);
                        }
                    }

                    radioInfo.SetVerticalRadioInfos(verticalMappingRadioInfo);
                }
            }
            
            // Runs after all panes exist so the helper can choose among every column.
            ModuleAutoMappingHelper.AutoMapMappingItemPanes(MappingItemPanes);
        }
        
        /// <summary>
        /// Checks every data parameter except "none": it must have a name or have been set, and a
        /// parameter with a unit needs a non-empty unit. The first failure shows a formatted alert
        /// naming the parameter and returns false.
        /// </summary>
        private bool ValidateDataMappingValue()
        {
            foreach (ModuleMapParam moduleMapParam in _moduleMapParam)
            {
                if(moduleMapParam.Key == "none")
                {
                    continue;
                }
                if (!moduleMapParam.HasName && !moduleMapParam.HasSet)
                {
                    ThrowExceptionDialog(
                        string.Format(Resources.MissingSetting, moduleMapParam.Name));
                    return false;
                }
                if (moduleMapParam.HasUnit)
                {
                    if (moduleMapParam.Unit == "")
                    {
                        ThrowExceptionDialog(
                            string.Format(Resources.MissingUnit, moduleMapParam.Name));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Entry point for a new target node. Order matters: the target is stored, old state is
        /// reset, the prompt is set, and then InitParams rebuilds everything for the target.
        /// </summary>
        public void SetTargetProjectPojo(Views.Pojo.ProjectExplorer.ProjectPojo pojo, object sender = null)
        {
            _targetPojo = pojo;

            // Runs before InitParams, so it resets units on the previous collections, which
            // InitParams then replaces.
            CleanDataHandler(sender);
           
                if (_targetPojo != null)
                {
                   DataSourcePrompt = Startup.Localization.Languages.ModuleImport.Resources.Source + ": "
                        + Startup.Localization.Languages.ModuleImport.Resources.Data + " > " + _targetPojo.Name;
                }
            InitParams();
            
            OnPropertyChanged("ModuleMapParams");
        }

        #endregion

        #region 剂量数据
        
        /// <summary>
        /// Raises a change only when the path differs; several methods write the field directly and
        /// raise the change themselves.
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

        public string DoseSourcePrompt
        {
            get
            {
                return _doseSourcePrompt;
            }
            set
            {
                if (_doseSourcePrompt != value)
                {
                    _doseSourcePrompt = value;
                    OnPropertyChanged("DoseSourcePrompt");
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

        public Visibility DoseInputVisibility
        {
            get
            {
                return _doseInputVisibility;
            }
            set
            {
                if (_doseInputVisibility != value)
                {
                    _doseInputVisibility = value;
                    OnPropertyChanged("DoseInputVisibility");
                }
            }
        }

        public Visibility DoseImportVisibility
        {
            get
            {
                return _doseImportVisibility;
            }
            set
            {
                if (_doseImportVisibility != value)
                {
                    _doseImportVisibility = value;
                    OnPropertyChanged("DoseImportVisibility");
                }
            }
        }
        public RelayCommand SelectDoseCommand 
        { get;
          set;
        }

        /// <summary>
        /// True switches the dose step to import mode; false switches it to input mode and first
        /// generates a dose CSV if none exists. The caption and the two visibilities change with
        /// the mode.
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

        public string DoseModeContent
        {
            get
            {
                return _doseModeContent;
            }
            set
            {
                if (_doseModeContent != value)
                {
                    _doseModeContent = value;
                    OnPropertyChanged("DoseModeContent");
                }
            }
        }

        /// <summary>
        /// Same picker as SelectDataHandler, but in DoseOrSlope mode and with no owning window, so
        /// it always opens.
        /// </summary>
        private void SelectDoseHandler()
        {
            Views.ModuleDataImportList moduleImport = new Views.ModuleDataImportList();
            Views.Pojo.DialogWindow dialogWindow = new Views.Pojo.DialogWindow();
            dialogWindow.WindowHeader = Resources.SelectData;
            dialogWindow.WindowContent = moduleImport;
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeight = 450;
            dialogWindow.WindowWidth = 600;

            ModuleDataImportListViewModel viewModel = (ModuleDataImportListViewModel)moduleImport.DataContext;
            viewModel.SetTargetViewModel(this, ModuleDataImportListViewModel.ImportMode.DoseOrSlope, null);
            OpenWindow(dialogWindow);
        }
        
        /// <summary>
        /// Reuses a stored dose CSV when an ID is known. Otherwise it picks a new GUID path not yet
        /// used in the temp directory and asks the backend to write a dose file from the
        /// concentration data, keyed by the selected id column. With no id column selected, it
        /// shows an alert and stops.
        /// </summary>
        private void MakeNewFileDose()
        {
            if (!string.IsNullOrEmpty(_doseCsvId))
            {
                _doseCsvFile = Common.AllTempDirectory + _doseCsvId + ".csv";
                _ = ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + _doseCsvId + ".csv", _doseCsvFile);

                OnPropertyChanged("DoseCsvFile");
                return;
            }

            string csvFile;
            while (true)
            {
                // A new GUID is drawn until no file with that name exists.
                _doseCsvId = Guid.NewGuid().ToString();
                csvFile = Common.AllTempDirectory + _doseCsvId + ".csv";
                if (File.Exists(csvFile))
                {
                    continue;
                }
                else
                {
                    _doseCsvFile = csvFile;
                    break;
                }
            }

            string ID = "";
            // The break leaves only the inner loop, so the last column with "id" selected wins.
            foreach (MappingItemObject mappingItemObject in _mappingItemPanes)
            {
                foreach (RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                {
                    if (radioInfo.Key == "id" && radioInfo.IsSelected)
                    {
                        ID = mappingItemObject.ID;
                        break;
                    }
                }
            }
            if (ID == "")
            {
                DispatcherHelper.UIDispatcher.Invoke(new Action(
                    () =>
                    {
                        Telerik.Windows.Controls.DialogParameters alertDialogParams = new Telerik.Windows.Controls.DialogParameters
                        {
                            Header = Startup.Localization.Languages.Common.Resources.Error,
                            Content = "id_var_name is null",
                            Owner = Application.Current.MainWindow,
                        };
                        OpenAlertDialog(alertDialogParams);
                    }
                ));
                return;
            }

            try
            {
                XmlRpcStruct xmlRpcStruct = _moduleNcaDataImportService.NewFileDose(
                csvFile, EnvironmentManager.ZipFilePath, _dataId, _adminMethod, ID
            );

                // The status check shows an alert on failure, but the change notification still
                // follows.
                ValidateXmlRpcResult(xmlRpcStruct);
                OnPropertyChanged("DoseCsvFile");
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
            }
            
        }

        private bool ValidateNewFileDose()
        {
            return true;
        }

        /// <summary>
        /// Dose counterpart of initMappingItems: it builds panes from the dose dataset's columns
        /// against the dose parameters. It leaves _dataId unchanged and adds to
        /// MappingDoseItemPanes.
        /// </summary>
        private void initDoseMappingItems(string data_id)
        {
            var xDocument = ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "data/" + data_id + ".xml");
            if (xDocument == null)
            {
                return;
            }
            ObservableCollection<RadioInfo> allRadioInfoOb = new ObservableCollection<RadioInfo>();
            foreach (XElement xElement in xDocument.Root.Elements())
            {
                if (xElement.Name.ToString() == "column" && xElement.Attribute("name") != null
                                                    && xElement.Attribute("unit") != null
                                                    && xElement.Attribute("dtype") != null)
                {
                    string name = xElement.Attribute("name").Value;
                    string unit = xElement.Attribute("unit").Value;
                    ObservableCollection<ModuleMapParam> mappingParamList = _moduleMapParam;

                    if (unit == "None")
                    {
                        unit = "";
                    }

                    ObservableCollection<RadioInfo> mappingRadioInfo = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo defaultRadioInfo in _defaultDoseHorizontalradioInfos)
                    {
                        RadioInfo curRadioInfo;
                        if (defaultRadioInfo.Key == "none")
                        {
                            curRadioInfo = new RadioInfo(defaultRadioInfo.GroupName, defaultRadioInfo.Key, unit, true);
                        }
                        else
                        {
                            curRadioInfo = new RadioInfo(defaultRadioInfo.GroupName, defaultRadioInfo.Key, unit, false);
                        }

                        allRadioInfoOb.Add(curRadioInfo);
                        mappingRadioInfo.Add(curRadioInfo);
                    }

                    MappingItemObject mappingItemObject = new MappingItemObject(name, unit, mappingRadioInfo);
                    foreach (RadioInfo radioInfo in mappingRadioInfo)
                    {
                        radioInfo.SetHorizontalRadioInfos(mappingRadioInfo);
                        radioInfo.SetModuleMapParam(ModuleDoseMapParams);
                    }

                    MappingDoseItemPanes.Add(mappingItemObject);
                }
                
                // 垂直匹配值列表
                foreach (RadioInfo radioInfo in allRadioInfoOb)
                {
                    ObservableCollection<RadioInfo> verticalMappingRadioInfo = new ObservableCollection<RadioInfo>();
                    foreach (RadioInfo verticalRadioInfo in allRadioInfoOb)
                    {
                        if (radioInfo.Key == verticalRadioInfo.Key)
                        {
                            verticalMappingRadioInfo.Add(verticalRadioInfo);
                        }
                    }

                    radioInfo.SetVerticalRadioInfos(verticalMappingRadioInfo);
                }
            }
            ModuleAutoMappingHelper.AutoMapMappingItemPanes(MappingDoseItemPanes);
        }

        /// <summary>
        /// Accepts only Dataset nodes; any other node type is ignored and the dose state stays as
        /// it was. The dose panes and units are cleared before they are rebuilt.
        /// </summary>
        public void SetTargetDosePojo(Views.Pojo.ProjectExplorer.ProjectPojo pojo)
        {
            if (pojo.NodeType == Views.Pojo.ProjectExplorer.ProjectPojo.ProjectNodeType.Dataset)
            {
                _doseTargetPojo = pojo;
                DoseSourcePrompt = Startup.Localization.Languages.ModuleImport.Resources.Source + ": "
              + Startup.Localization.Languages.ModuleImport.Resources.Data + " > " + _doseTargetPojo.Name;

                MappingDoseItemPanes = new ObservableCollection<MappingItemObject>();
                if (ModuleDoseMapParams != null)
                {
                    foreach (ModuleMapParam moduleMapParam in ModuleDoseMapParams)
                    {
                        moduleMapParam.Unit = string.Empty;
                    }
                }
                initDoseMappingItems(pojo.ID);
            }
        }
        #endregion

        #region 斜率选择

        public Visibility SlopeGraphVisibility
        {
            get
            {
                return _slopeGraphVisibility;
            }
            set
            {
                if (_slopeGraphVisibility != value)
                {
                    _slopeGraphVisibility = value;
                    OnPropertyChanged("SlopeGraphVisibility");
                }
            }
        }

        public Visibility SlopeFormVisibility
        {
            get
            {
                return _slopeFormVisibility;
            }
            set
            {
                if (_slopeFormVisibility != value)
                {
                    _slopeFormVisibility = value;
                    OnPropertyChanged("SlopeFormVisibility");
                }
            }
        }

        /// <summary>
        /// Turning the form on regenerates it from the graph; turning it off pushes the form's
        /// edits into the graph. Each switch shows only one of the two views.
        /// </summary>
        public bool SlopeMode
        {
            get
            {
                return _slopeMode;
            }
            set
            {
                if (_slopeMode != value)
                {
                    _slopeMode = value;
                    if (_slopeMode)
                    {
                        MakeOrUpdateForm();
                        SlopeModeContent = Resources.FormMode;
                        SlopeFormVisibility = Visibility.Visible;
                        SlopeGraphVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        UpdateGraphByForm();
                        SlopeModeContent = Resources.GraphMode;
                        SlopeFormVisibility = Visibility.Collapsed;
                        SlopeGraphVisibility = Visibility.Visible;
                    }
                    OnPropertyChanged("SlopeMode");
                }
            }
        }

        public string SlopeModeContent
        {
            get
            {
                return _slopeModeContent;
            }
            set
            {
                if (_slopeModeContent != value)
                {
                    _slopeModeContent = value;
                    OnPropertyChanged("SlopeModeContent");
                }
            }
        }

        public string SlopeGraphAddress
        {
            get
            {

                return "http://127.0.0.1:" + Common.EbtPort + _slopeGraphUrl + "?" + _rd.Next();
            }
        }

        public string SlopeCsvFile
        {
            get
            {
                return _slopeCsvFile;
            }
            set
            {
                if (_slopeCsvFile != value)
                {
                    _slopeCsvFile = value;
                    OnPropertyChanged("SlopeCsvFile");
                }
            }
        }

        /// <summary>
        /// Reuses a stored slope CSV when an ID is known. Otherwise it picks an unused GUID path
        /// and creates a graph and then a form from it; a failure in either step is shown as an
        /// alert.
        /// </summary>
        private void MakeNewFileSlope()
        {
            if (!string.IsNullOrEmpty(_slopeCsvId))
            {
                var slopeFileInfo = new FileInfo(_slopeCsvFile);
                _slopeCsvFile = Common.AllTempDirectory + _slopeCsvId + ".csv";
                _ = ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + _slopeCsvId + ".csv", _slopeCsvFile);
                OnPropertyChanged("SlopeCsvFile");
                return;
            }
            string csvFile;
            while (true)
            {
                _slopeCsvId = Guid.NewGuid().ToString();
                csvFile = Common.AllTempDirectory + _slopeCsvId + ".csv";
                if (File.Exists(csvFile))
                {
                    continue;
                }
                else
                {
                    _slopeCsvFile = csvFile;
                    break;
                }
            }

            //Graph图
            try
            {
                MakeGraphByForm();
                //Form表
                MakeOrUpdateForm();
            }
            catch (Exception e)
            {
                ThrowExceptionDialog(e.Message);
            }

        }

        /// <summary>
        /// Collects the columns selected as id, time and dv. When a dataset is loaded, it saves any
        /// open slope sheet and asks the backend for a graph under graph_id, or under a new GUID
        /// when none is given. The returned URL is stored and the bound address refreshed.
        /// </summary>
        private void MakeGraphByForm(string graph_id = null)
        {
            string id_var_name = "";
            string time_var_name = "";
            string dv_var_name = "";

            foreach (MappingItemObject mappingItemObject in _mappingItemPanes)
            {
                foreach (RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                {
                    if (radioInfo.Key == "id" && radioInfo.IsSelected)
                    {
                        id_var_name = mappingItemObject.ID;
                    }
                    if (radioInfo.Key == "time" && radioInfo.IsSelected)
                    {
                        time_var_name = mappingItemObject.ID;
                    }
                    if (radioInfo.Key == "dv" && radioInfo.IsSelected)
                    {
                        dv_var_name = mappingItemObject.ID;
                    }
                }
            }

            if (!string.IsNullOrEmpty(_dataId))
            {
                if (!string.IsNullOrEmpty(_slopeCsvFile))
                {
                    SlopeSpreadsheet.SaveCsvFile();
                }
                if (String.IsNullOrEmpty(graph_id))
                {
                    graph_id = Guid.NewGuid().ToString();
                }
                
                _slopeGraphId = graph_id;

                try
                {
                    XmlRpcStruct xmlRpcStruct = _moduleNcaDataImportService.SlopeSelectorFigure(
                        EnvironmentManager.ZipFilePath, _dataId, _slopeGraphId, id_var_name, time_var_name, dv_var_name
                    );
                    // The status result is not acted on; the URL is read either way.
                    ValidateXmlRpcResult(xmlRpcStruct);
                    _slopeGraphUrl = (string)xmlRpcStruct["url"];
                }
                catch (Exception e)
                {
                    ThrowExceptionDialog(e.Message);
                    return;
                }
                OnPropertyChanged("SlopeGraphAddress");

            }
        }

        /// <summary>
        /// Pushes the saved slope table into the existing graph; it needs both a dataset and a
        /// slope file.
        /// </summary>
        private void UpdateGraphByForm()
        {
            if (!string.IsNullOrEmpty(_dataId) && !string.IsNullOrEmpty(_slopeCsvFile))
            {
                SlopeSpreadsheet.SaveCsvFile();

                try
                {
                    XmlRpcStruct xmlRpcStruct = _moduleNcaDataImportService.UpdateSlopeSelectorFigureBySlopeData(
                _slopeGraphId, _slopeCsvFile);

                    ValidateXmlRpcResult(xmlRpcStruct);
                }
                catch (Exception e)
                {
                    ThrowExceptionDialog(e.Message);
                    return;
                }

                OnPropertyChanged("SlopeGraphAddress");
            }

        }

        /// <summary>
        /// Has the backend write the slope CSV for the current graph using the selected id and time
        /// columns, then reloads the sheet. Its header row becomes the column map for the six slope
        /// keys, and dropdown rules are added to the data rows.
        /// </summary>
        private void MakeOrUpdateForm()
        {
            string id_var_name = "";
            string time_var_name = "";

            foreach (MappingItemObject mappingItemObject in _mappingItemPanes)
            {
                foreach (RadioInfo radioInfo in mappingItemObject.HorizontalRadioInfos)
                {
                    if (radioInfo.Key == "id" && radioInfo.IsSelected)
                    {
                        id_var_name = mappingItemObject.ID;
                    }
                    if (radioInfo.Key == "time" && radioInfo.IsSelected)
                    {
                        time_var_name = mappingItemObject.ID;
                    }
                }
            }

            if (!string.IsNullOrEmpty(_dataId) && !string.IsNullOrEmpty(_slopeGraphId))
            {
                try
                {
                    XmlRpcStruct xmlRpcStruct = _moduleNcaDataImportService.NewFileSlope(
                _slopeCsvFile, EnvironmentManager.ZipFilePath, _dataId, _slopeGraphId, id_var_name, time_var_name);

                    ValidateXmlRpcResult(xmlRpcStruct);
                }
                catch (Exception e)
                {
                    ThrowExceptionDialog(e.Message);
                    return;
                }


                OnPropertyChanged("SlopeCsvFile");
                SlopeSpreadsheet.LoadCsvfile();
                slope_selector_var_names = new XmlRpcStruct();
                // Row 0 holds the headers, and the cells in columns 0 to 5 map in order to id,
                // start_time, end_time, exclusions, fit_method and selection.
                slope_selector_var_names.Add("id", SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[0,0].GetValue().Value.RawValue);
                slope_selector_var_names.Add("start_time", SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[0, 1].GetValue().Value.RawValue);
                slope_selector_var_names.Add("end_time", SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[0, 2].GetValue().Value.RawValue);
                slope_selector_var_names.Add("exclusions", SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[0, 3].GetValue().Value.RawValue);
                slope_selector_var_names.Add("fit_method", SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[0, 4].GetValue().Value.RawValue);
                slope_selector_var_names.Add("selection", SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[0, 5].GetValue().Value.RawValue);
                SetSlopeCsvDataValidation();
            }
        }

        private bool ValidateNewFileSlope()
        {
            // Rows 1 through the last used row are checked; a row whose fit method in column 4 is
            // "Best Fit" or its localized label passes without further checks.
            var useableRange = SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.UsedCellRange;
            int column_index = useableRange.ToIndex.ColumnIndex;
            int rowCnt = useableRange.ToIndex.RowIndex;
            for(int i = 1; i <= rowCnt; i++)
            {
                string graphMethod = SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[i, 4].GetValue().Value.RawValue;
                if(graphMethod == "Best Fit" || graphMethod == "最佳拟合")
                {
                    continue;
                }
                else
                {
                    string message = String.Format(Resources.SlopeTableUncomplete, i);
                    // When the UI culture's LCID is not 2052, the row number gets an English
                    // ordinal suffix: row 2 reads "2nd" and row 5 reads "5th".
                    if (System.Globalization.CultureInfo.CurrentUICulture.LCID != 2052)
                    {
                        switch (i)
                        {
                            case 1:
                                message = String.Format(Resources.SlopeTableUncomplete, 1 + "st");
                                break;
                            case 2:
                                message = String.Format(Resources.SlopeTableUncomplete, 2 + "nd");
                                break;
                            case 3:
                                message = String.Format(Resources.SlopeTableUncomplete, 3 + "rd");
                                break;
                            default:
                                message = String.Format(Resources.SlopeTableUncomplete, i + "th");
                                break;
                        }
                    }
                    
                    // Any other row fails when any of its first three cells (id, start time, end
                    // time) is empty.
                    for (int j = 0; j <= 2; j++)
                    {
                        if (SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[i, j].GetValue().Value.ValueType== CellValueType.Empty)
                        {
                            ThrowExceptionDialog(message);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        //设置表三，用户的四五列为可选项
        public void SetSlopeCsvDataValidation()
        {
            // For each data row, columns 4 and 5 get in-cell dropdown rules with the Stop error
            // style, so values outside each list are rejected with the localized alert.
            if (!string.IsNullOrEmpty(_slopeCsvFile))
            {
                var useableRange = SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.UsedCellRange;
                int rowCnt = useableRange.ToIndex.RowIndex;

                for (int index = 1;index <= rowCnt;index++) {
                    CellIndex cellIndex = new CellIndex(index, 4);

                    var listContext = new Telerik.Windows.Documents.Spreadsheet.Model.DataValidation.ListDataValidationRuleContext(SlopeSpreadsheet.Spreadsheet.ActiveWorksheet, cellIndex);
                    listContext.ErrorStyle = Telerik.Windows.Documents.Spreadsheet.Model.DataValidation.ErrorStyle.Stop;
                    listContext.ErrorAlertTitle = Resources.SlopeErrorAlertTitle;
                    listContext.ErrorAlertContent = Resources.SlopeErrorAlertContent;
                    listContext.InCellDropdown = true;
                    listContext.Argument1 = "最佳拟合,时间区域";

                    var rule = new Telerik.Windows.Documents.Spreadsheet.Model.DataValidation.ListDataValidationRule(listContext);
                    SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[cellIndex].SetDataValidationRule(rule);


                    CellIndex cellIndexTwo = new CellIndex(index, 5);

                    var listContextTwo = new Telerik.Windows.Documents.Spreadsheet.Model.DataValidation.ListDataValidationRuleContext(
                        SlopeSpreadsheet.Spreadsheet.ActiveWorksheet, cellIndexTwo);
                    listContextTwo.ErrorStyle = Telerik.Windows.Documents.Spreadsheet.Model.DataValidation.ErrorStyle.Stop;
                    listContextTwo.ErrorAlertTitle = Resources.SlopeErrorAlertTitle;
                    listContextTwo.ErrorAlertContent = Resources.SlopeErrorAlertContent;
                    listContextTwo.InCellDropdown = true;
                    listContextTwo.Argument1 = "系统选择,用户选择";

                    var ruleTwo = new Telerik.Windows.Documents.Spreadsheet.Model.DataValidation.ListDataValidationRule(listContextTwo);
                    SlopeSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[cellIndexTwo].SetDataValidationRule(ruleTwo);

                }
                
            }
        }

        #endregion

        #region PK配置数据
        /// <summary>
        /// Labels for the dose type selector; the selected index chooses the dose_type sent to the
        /// backend.
        /// </summary>
        public ObservableCollection<string> DoseTypes
        {
            get
            {
                return this._doseTypes;
            }
        }
        /// <summary>
        /// The remaining option flags raise a change only when the value differs and are sent as-is
        /// in dict_params.
        /// </summary>
        public bool IsBackExtrp
        {
            get
            {
                return _isBackExtrp;
            }
            set
            {
                if(_isBackExtrp != value)
                {
                    _isBackExtrp = value;
                    OnPropertyChanged("IsBackExtrp");
                }
            }
        }
        public bool IsNegConcExcl
        {
            get
            {
                return _isNegConcExcl;
            }
            set
            {
                if (_isNegConcExcl != value)
                {
                    _isNegConcExcl = value;
                    OnPropertyChanged("IsNegConcExcl");
                }
            }
        }
        public bool IsSparseCompute
        {
            get
            {
                return _isSparseCompute;
            }
            set
            {
                if (_isSparseCompute != value)
                {
                    _isSparseCompute = value;
                    OnPropertyChanged("IsSparseCompute");
                }
            }
        }
        public bool IsExtrapolate
        {
            get
            {
                return _isExtrapolate;
            }
            set
            {
                if (_isExtrapolate != value)
                {
                    _isExtrapolate = value;
                    OnPropertyChanged("IsExtrapolate");
                }
            }
        }
        public bool IsForceExtrapolate
        {
            get
            {
                return _isForceExtrapolate;
            }
            set
            {
                if (_isForceExtrapolate != value)
                {
                    _isForceExtrapolate = value;
                    OnPropertyChanged("IsForceExtrapolate");
                }
            }
        }
        public bool IsOnlyNca
        {
            get
            {
                return _isOnlyNca;
            }
            set
            {
                if (_isOnlyNca != value)
                {
                    _isOnlyNca = value;
                    OnPropertyChanged("IsOnlyNca");
                }
            }
        }
        public bool IsSimFile
        {
            get
            {
                return _isSimFile;
            }
            set
            {
                if (_isSimFile != value)
                {
                    _isSimFile = value;
                    OnPropertyChanged("IsSimFile");
                }
            }
        }
        /// <summary>
        /// Bound to the selectors and used directly as indices into the matching lists when the
        /// request is built.
        /// </summary>
        public int SelectDoseTypeIndex
        {
            get
            {
                return this._selectedDoseTypeIndex;
            }
            set
            {
                if (this._selectedDoseTypeIndex != value)
                {
                    _selectedDoseTypeIndex = value;
                    OnPropertyChanged("SelectDoseTypeIndex");
                }
            }
        }
        public int SelectAucMethodIndex
        {
            get
            {
                return _selectedAucMethodIndex;
            }
            set
            {
                if (this._selectedAucMethodIndex != value)
                {
                    _selectedAucMethodIndex = value;
                    OnPropertyChanged("SelectAucMethodIndex");
                }
            }
        }
        public int SelectDsetsIndex
        {
            get
            {
                return _selectedDsetIndex;
            }
            set
            {
                if (this._selectedDsetIndex != value)
                {
                    _selectedDsetIndex = value;
                    OnPropertyChanged("SelectDsetsIndex");
                }
            }
        }
        /// <summary>
        /// Values the backend receives; AucMethodShowTexts gives the text shown at each index.
        /// </summary>
        public ObservableCollection<string> AucMethods
        {
            get
            {
                return this._aucMethods;
            }
        }
        public ObservableCollection<string> AucMethodShowTexts
        {
            get
            {
                return this._aucMethodShowTexts;
            }
        }
        /// <summary>
        /// Choices sent under "dset", with "obs" as the default after a reset.
        /// </summary>
        public ObservableCollection<string> Dsets
        {
            get
            {
                return _dsets;
            }
        }
        #endregion
    }
}
