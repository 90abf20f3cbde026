/*
 * Runs a step-by-step wizard that builds and runs an analysis workflow. The user picks a module
 * and an algorithm from a list loaded from an XML file, and the algorithm's panes are moved into a
 * Telerik pane group. Next and Back then step through those panes until the last one turns Next
 * into Run. PaneGroupIndex drives the button state and which handler NextCommand runs. Work
 * specific to each module goes to the IModuleImportDocument_Module found in the DataContext of the
 * module's UserControl. Workflow settings live in JWorkflowData, read from a .masjson file
 * extracted from the project zip or filled in as the user goes, and externalPojo records the
 * project node the document was opened from.
 */
using CefSharp;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Converts;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using DravoLio.Views.Pojo.ProjectExplorer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NGettext.Wpf;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;
using static DravoLio.Utilities.Commons.Common;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels
{
    public class ModuleImportDocumentViewModel : DocumentViewModelBase, IDocument
    {
        #region Field
        /// <summary>
        /// Shared by every instance; used to log failures from masjson conversion and from the
        /// module-enable lookup.
        /// </summary>
        private static NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One converter instance serves every Visibility binding that ImportModuleDataUI creates
        /// for moved toolbar items.
        /// </summary>
        private static TrueToVisiableConvert trueToVisiableConvert = new TrueToVisiableConvert();
        /// <summary>
        /// Index of the current pane in PaneGroup; 0 is the algorithm selection pane, which stays
        /// in the group across cleanups.
        /// </summary>
        private int _paneGroupIndex;
        private bool _nextButtonEnabled;
        private bool _backButtonEnabled;
        private bool _runButtonEnabled;
        /// <summary>
        /// Key of the algorithm whose panes are loaded now; ImportModuleDataUI compares against it
        /// to skip rebuilding, and Open resets it to empty so a reopen always rebuilds.
        /// </summary>
        private string _currentSelectedAlgorithmKey;

        /// <summary>
        /// Pane count after the last load, selection pane included; it starts at 1, and because
        /// PaneGroupIndex tests index 0 first, pane 0 never gets the Run label.
        /// </summary>
        private int _groupCount = 1;
        private bool _canSelectModule = true;
        private bool _controlEnable = true;
        /// <summary>
        /// Translated "Next" label; RunButtonEnabled compares the current label with the translated
        /// "Run" label to know whether the last pane is showing.
        /// </summary>
        private string _nextButtonContent = _("下一步");
        /// <summary>
        /// Resolved when the instance is created; supplies the module list and converts the stored
        /// workflow JSON into a masjson file when extraction fails.
        /// </summary>
        private Services.IModuleImportDocumentService service = ServiceLocator.Current.GetInstance<Services.IModuleImportDocumentService>();
        /// <summary>
        /// Workflow settings keyed by pane key, where a pane entry may hold a data_id;
        /// CleanExistedModule replaces it with an empty object whenever it removes panes.
        /// </summary>
        private JObject JWorkflowData = new JObject();
        private DatasetPojo dataPojo;
        /// <summary>
        /// View model behind the loaded module UI; null until ImportModuleDataUI succeeds and set
        /// back to null by CleanExistedModule.
        /// </summary>
        private IModuleImportDocument_Module moduleService;
        /// <summary>
        /// Project node the document was opened from, or null for a new workflow; it decides
        /// whether NextHandler auto-saves and whether resource IDs are remapped, and it is cleared
        /// when that node is deleted.
        /// </summary>
        private ProjectPojo externalPojo;

        /// <summary>
        /// Extension used both for the zip entry under "data/" and for the copy in the temp
        /// directory.
        /// </summary>
        public const string DRAVOLIO_JSON = ".masjson";
        /// <summary>
        /// Host for the panes; NextHandler reads its Items without a null check, so it must be set
        /// before Next runs or a workflow is imported.
        /// </summary>
        public RadPaneGroup PaneGroup;
        /// <summary>
        /// Receives the toolbar items taken out of each module pane, so every pane shares this one
        /// toolbar.
        /// </summary>
        public RadToolBar ToolBar;
        #endregion

        #region Property
        /// <summary>
        /// Also raises DocumentState, and rebuilds DisplayPath only when a module workflow exists;
        /// e.g. zip "study.zip" and workflow "Run1" give "study &gt; &lt;translated label&gt; &gt;
        /// Run1".
        /// </summary>
        public override string Header {
            get {
                return _header;
            }
            set {
                if (_header != value)
                {
                    _header = value;
                    OnPropertyChanged("Header");
                    OnPropertyChanged("DocumentState");
                    if (moduleService != null && moduleService.GetWorkflowPojo()!=null)
                    {
                        DisplayPath = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath)  + " > " + NGettext.Wpf.Translation._("分析轨迹") +" > " +moduleService.GetWorkflowPojo().Name;
                    }
                }
            }
        }
        /// <summary>
        /// Holds either an Algorithm or a ModuleGroup; NextHandler and ImportModuleDataUI convert a
        /// ModuleGroup into an Algorithm when needed.
        /// </summary>
        object _selectedAlgorithm = null;
        /// <summary>
        /// Key is the module name, matched in Open against ModuleKey with its "module-" prefix
        /// removed; Value is that module's groups.
        /// </summary>
        KeyValuePair<string, ObservableCollection<ModuleGroup>> _selectedModule;
        ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>> _moduleList;

        public string NextButtonContent {
            get {
                return _nextButtonContent;
            }
            set
            {
                if (_nextButtonContent != value)
                {
                    _nextButtonContent = value;
                    OnPropertyChanged("NextButtonContent");
                }
            }
        }

        public bool CanSelectModule {
            get {
                return _canSelectModule;
            }
            set
            {
                if (_canSelectModule != value)
                {
                    _canSelectModule = value;
                    OnPropertyChanged("CanSelectModule");
                }
            }
        }

        /// <summary>
        /// List of the selected module's groups; SelectedModule refills it in place, so any binding
        /// keeps the same collection instance.
        /// </summary>
        public ObservableCollection<ModuleGroup> ModuleGroup { get; set; }
        /// <summary>
        /// No change notification is needed because the list is replaced only in InitModuleList,
        /// which runs in the constructor.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>> ModuleList {
            get {
                return _moduleList;
            }
        }
        public RelayCommand SaveFileCommand { get; set; }
        public RelayCommand UndoCommand { get; set; }
        public RelayCommand RedoCommand { get; set; }
        public RelayCommand CopyCommand { get; set; }
        public RelayCommand PasteCommand { get; set; }
        public RelayCommand CutCommand { get; set; }
        /// <summary>
        /// Reassigned by the PaneGroupIndex setter to NextHandler or RunHandler, which raises the
        /// NextCommand change itself because this is an auto-property.
        /// </summary>
        public RelayCommand NextCommand { get; set; }
        public RelayCommand BackCommand { get; set; }
        public RelayCommand RunCommand { get; set; }
        public RelayCommand<object> OpenSourceFileCommand { get; set; }
        public RelayCommand<object> PreviewAlgorithmChangedCommand { get; set; }
        public bool NextButtonEnabled {
            get
            {
                return _nextButtonEnabled;
            }
            set
            {
                if (_nextButtonEnabled != value)
                {
                    _nextButtonEnabled = value;
                    OnPropertyChanged("NextButtonEnabled");
                }
            }
        }
        public bool BackButtonEnabled {
            get
            {
                return _backButtonEnabled;
            }
            set
            {
                if (_backButtonEnabled != value)
                {
                    _backButtonEnabled = value;
                    OnPropertyChanged("BackButtonEnabled");
                }
            }
        }
        /// <summary>
        /// While Next shows the Run label, Next's enabled state mirrors Run; the field is written
        /// directly and NextButtonEnabled is raised here by hand.
        /// </summary>
        public bool RunButtonEnabled {
            get
            {
                return _runButtonEnabled;
            }
            set
            {
                if (_runButtonEnabled != value)
                {
                    _runButtonEnabled = value;
                    if (NextButtonContent == _("运行"))
                    {
                        _nextButtonEnabled = _runButtonEnabled;
                    }
                    OnPropertyChanged("RunButtonEnabled");
                    OnPropertyChanged("NextButtonEnabled");
                }
            }
        }

        public bool ControlEnable {
            get {
                return _controlEnable;
            }
            set
            {
                if (_controlEnable != value)
                {
                    _controlEnable = value;
                    OnPropertyChanged("ControlEnable");
                }
            }
        }

        /// <summary>
        /// Changing the index reconfigures Back, Next and NextCommand. With 4 panes, index 0 gives
        /// Back off and Next, 1 and 2 give Back on and Next, and 3 gives Run. Setting the same
        /// value changes nothing.
        /// </summary>
        public int PaneGroupIndex
        {
            get
            {
                return _paneGroupIndex;
            }
            set
            {
                if (_paneGroupIndex != value)
                {
                    _paneGroupIndex = value;
                    if (_paneGroupIndex == 0)
                    {
                        BackButtonEnabled = false;
                        // Next depends on whether the selected module's options are complete, per
                        // ModuleOptionsHelper.
                        NextButtonEnabled = GetEnableBySelectedModule();
                        NextButtonContent = _("下一步");
                        NextCommand = new RelayCommand(NextHandler);
                        OnPropertyChanged("NextCommand");
                    }
                    else if(_paneGroupIndex == _groupCount - 1)
                    {
                        BackButtonEnabled = true;
                        // On the last pane Next takes Run's state, and later RunButtonEnabled
                        // changes keep the two in step.
                        NextButtonEnabled = RunButtonEnabled;
                        NextButtonContent = _("运行");
                        NextCommand = new RelayCommand(RunHandler);
                        OnPropertyChanged("NextCommand");
                    }
                    else
                    {
                        BackButtonEnabled = true;
                        NextButtonEnabled = GetEnableBySelectedModule();
                        NextButtonContent = _("下一步");
                        NextCommand = new RelayCommand(NextHandler);
                        OnPropertyChanged("NextCommand");
                    }
                    OnPropertyChanged("PaneGroupIndex");
                }
            }
        }

        ViewModelBase _moduleVm = null;

        public ViewModelBase ModuleVm
        {
            get
            {
                return _moduleVm;
            }
            set
            {
                if (_moduleVm != value)
                {
                    _moduleVm = value;
                    OnPropertyChanged("ModuleVm");
                }
            }
        }

        /// <summary>
        /// A ModuleGroup with an empty Key disables Next and returns before the module check; any
        /// other non-null value enables Next by module readiness, and null disables it.
        /// </summary>
        public object SelectedAlgorithm
        {
            get
            {
                return _selectedAlgorithm;
            }
            set
            {
                if (_selectedAlgorithm != value)
                {
                    _selectedAlgorithm = value;
                    OnPropertyChanged("SelectedAlgorithm");
                    if (_selectedAlgorithm != null)
                    {
                        if (_selectedAlgorithm is ModuleGroup && string.IsNullOrEmpty(((ModuleGroup)_selectedAlgorithm).Key))
                        {
                            NextButtonEnabled = false;
                            return;
                        }
                        NextButtonEnabled = GetEnableBySelectedModule();                       
                    }
                    else
                    {
                        NextButtonEnabled = false;
                    }
                }
            }
        }


        /// <summary>
        /// The new pair is taken only when both its Key and its Value differ from the current ones;
        /// its groups are then copied into ModuleGroup.
        /// </summary>
        public KeyValuePair<String, ObservableCollection<ModuleGroup>> SelectedModule
        {
            get
            {
                return _selectedModule;
            }
            set
            {
                if ((_selectedModule.Key != value.Key) && (_selectedModule.Value != value.Value))
                {
                    _selectedModule = value;
                    ModuleGroup.Clear();
                    foreach (ModuleGroup mg in _selectedModule.Value)
                    {
                        ModuleGroup.Add(mg);
                    }
                    OnPropertyChanged("SelectedModule");
                }
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Init runs before InitCommand, so NextCommand ends up as the one from InitCommand;
        /// PaneGroupIndex does not replace it here.
        /// </summary>
        public ModuleImportDocumentViewModel()
        {
            this.DocType = DocumentType.Module;
            Init();
            InitCommand();
        }
        #endregion

        #region Method
        /// <summary>
        /// Unregistering stops deleted-node notifications from reaching an instance that is no
        /// longer in use.
        /// </summary>
        public void Dispose()
        {
            Messenger.Default.Unregister(this);
        }

        private void Init()
        {
            // The field already holds 0, so the setter returns at once without configuring the
            // buttons.
            PaneGroupIndex = 0;
            InitModuleList();
            // DeletePorjectPojoMessageReceived receives every NotificationMessage carrying a
            // string list; it filters by notification text itself.
            Messenger.Default.Register<NotificationMessage<List<string>>>(this, DeletePorjectPojoMessageReceived);
        }

        //当删除projectpojo节点的时候，检查是否有对应的打开的doc
        private void DeletePorjectPojoMessageReceived(NotificationMessage<List<string>> msg)
        {
            // Content is a list of open document headers that this handler adds to, and Target
            // carries the deleted node IDs as a string array.
            if (msg.Notification == "GetReferenceModuleDoc")
            {
                List<String> opendDocHeads = msg.Content;
                string[] DeleteIdList = (string[])msg.Target;
                // Dropping the link makes a later first-pane build auto-save as if this were a new
                // workflow.
                if (externalPojo != null && DeleteIdList.Contains(externalPojo.ID))
                {
                    externalPojo = null;
                }
                if (moduleService == null)
                {
                    return;
                }
                // Stops this header being added twice when another document has already reported
                // it.
                if (opendDocHeads.Contains(this.Header))
                {
                    return;
                }
                List<string> keyList = moduleService.PaneKeyList;
                foreach (string key in keyList)
                {
                    // Pane entries without a data_id are skipped; e.g. keys [a, b] where only b
                    // has data_id "7", and "7" is deleted, adds this header once.
                    if (JWorkflowData.ContainsKey(key) && ((JObject)JWorkflowData[key]).ContainsKey("data_id"))
                    {
                        string id = JWorkflowData[key]["data_id"].ToString();

                        if (DeleteIdList.Contains(id))
                        {
                            opendDocHeads.Add(Header);
                            break;
                        }
                    }
                }

            }
        }

        private void InitCommand()
        {
            SaveFileCommand = new RelayCommand(SaveHandler);
            UndoCommand = new RelayCommand(UndoHandler);
            RedoCommand = new RelayCommand(RedoHandler);
            CopyCommand = new RelayCommand(CopyHandler);
            CutCommand = new RelayCommand(CutHandler);
            PasteCommand = new RelayCommand(PasteHandler);
            NextCommand = new RelayCommand(NextHandler);
            BackCommand = new RelayCommand(BackHandler);
            RunCommand = new RelayCommand(RunHandler);
            OpenSourceFileCommand = new RelayCommand<object>(OpenSourceFileHandler);
            PreviewAlgorithmChangedCommand = new RelayCommand<object>(PreviewAlgorithmChangedHandler);
        }

        /// <summary>
        /// Resets state from any earlier open and then branches on the argument type; only the
        /// workflow branch can return false, and every other path returns true even when nothing
        /// matched.
        /// </summary>
        public bool Open(string header, object[] args = null)
        {
            Header = header;
            CanSelectModule = true;
            DisplayPath = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath)+ " > " + NGettext.Wpf.Translation._("分析轨迹") + " > " + header;
            AbsoluteFilePath = String.Empty;
            _currentSelectedAlgorithmKey = String.Empty;
            ControlEnable = true;
            // Removes the panes of any algorithm that was loaded before, so a reopened document
            // starts from the selection pane.
            CleanExistedModule();
            if (args != null && args.Count() > 0)
            {
                //选择数据导入轨迹时传入数据pojo
                if (args[0] is ProjectPojo)
                {
                    var type = ((ProjectPojo)args[0]).NodeType;
                    switch (type)
                    {
                        // A node of type Workflow is cast to WorkflowPojo, and its stored workflow
                        // is loaded at once.
                        case ProjectPojo.ProjectNodeType.Workflow:
                            externalPojo = (WorkflowPojo)args[0];
                            return ImportModuleByWorkflowPojo((WorkflowPojo)args[0]);                           
                        default:
                            // Other nodes, such as datasets or results, are only remembered; their
                            // panes are built later when the user presses Next.
                            externalPojo = (ProjectPojo)args[0];
                            break;
                    }
                }
                //选择whatif导入轨迹时直接传算法
                else if (args[0] is DravoLio.ViewModels.ModuleImport.pojo.ModuleAlgorithmStruct)
                {
                    // Algorithm structs carry the prefixed key, e.g. "module-nca", while
                    // ModuleList keys do not, so "module-nca" becomes "nca".
                    var moduleKey = ((DravoLio.ViewModels.ModuleImport.pojo.ModuleAlgorithmStruct)args[0]).ModuleKey.Replace("module-", "");
                    var algorithmKey = ((DravoLio.ViewModels.ModuleImport.pojo.ModuleAlgorithmStruct)args[0]).AlgorithmKey;
                    foreach (var item in ModuleList)
                    {
                        if (item.Key == moduleKey)
                        {
                            this.SelectedModule = item;
                            // An algorithm key that ModuleHashDic does not know leaves the module
                            // selected but no algorithm chosen.
                            if (!ModuleHashDic.ContainsKey(algorithmKey)) break;
                            // Each top-level group is tested before its nested Algorithms, and the
                            // first match is selected and ends the method.
                            foreach (var algorithm in item.Value)
                            {
                                if (!string.IsNullOrEmpty(algorithm.Key) && algorithm.Key == algorithmKey)
                                {
                                    this.SelectedAlgorithm = algorithm;
                                    return true;
                                }
                                if (algorithm.Algorithms != null && algorithm.Algorithms.Count > 0)
                                {
                                    foreach (var item2 in algorithm.Algorithms)
                                    {
                                        if (!string.IsNullOrEmpty(item2.Key))
                                        {
                                            if (item2.Key == algorithmKey)
                                            {
                                                this.SelectedAlgorithm = item2;
                                                return true;
                                            }
                                        }
                                    }
                                }

                            }
                            // Only the first module with a matching key is searched.
                            break;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps pane 0 and removes every later pane from the end. With a null group or only one
        /// item, moduleService and JWorkflowData are left as they are.
        /// </summary>
        private void CleanExistedModule()
        {
            if (PaneGroup != null && PaneGroup.Items.Count > 1)
            {
                while (true)
                {
                    if (PaneGroup.Items.Count == 1) break; 
                    PaneGroup.Items.RemoveAt(PaneGroup.Items.Count - 1);
                }
                PaneGroupIndex = 0;
                this.moduleService = null;
                this.JWorkflowData = new JObject();
            }
        }


        /*
         * 通过选择数据pojo开启时候调用,先从pojo中的masjson解析出model_code，然后走正常流程打开
         * <param name="pojo">数据pojo</param>
         * <returns>操作成功or失败</returns>
         */
        private bool ImportModuleByWorkflowPojo(WorkflowPojo pojo)
        {
          
            if (pojo == null)
            {
                return false;
            }
            Header = pojo.Name;
            CanSelectModule = false;
            DisplayPath = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath) + " > " + NGettext.Wpf.Translation._("分析轨迹") + " > " + pojo.Name;
            // The temp copy and the zip entry share the node ID; e.g. ID "42" reads
            // "data/42.masjson" into "<temp>42.masjson".
            string filePath = AllTempDirectory + pojo.ID + ModuleImportDocumentViewModel.DRAVOLIO_JSON;
            // Extraction is retried once after JsonDeserializeToMasjson reports success. The loop
            // exits when extraction succeeds, when the conversion returns false or throws, or when
            // extraction fails again after a conversion.
            bool converted = false;
            while (!ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + pojo.ID + DRAVOLIO_JSON, filePath))
            {
                try
                {
                    if (converted || !service.JsonDeserializeToMasjson(EnvironmentManager.ZipFilePath, pojo)) return false;
                    converted = true;
                }
                catch (Exception e)
                {
                    _logger.Error(e.Message);
                    return false;
                }
            }
            AbsoluteFilePath = filePath;
            string text = File.ReadAllText(filePath);
            // Replaces any earlier workflow data with the file's contents; the later
            // CleanExistedModule keeps it because only the selection pane is present.
            JWorkflowData = JsonConvert.DeserializeObject<JObject>(text);
            if (JWorkflowData.ContainsKey("model_code"))
            {
                string modelCode = JWorkflowData["model_code"].ToString();
                if (modelCode != null && modelCode != "")
                {
                    // A break leaves only the innermost loop, so scanning goes on through the
                    // remaining groups and modules, and a later entry with the same key would
                    // replace the selection.
                    foreach (var item in _moduleList) //遍历匹配算法位置
                    {
                        foreach (var item2 in item.Value)
                        {
                            // Groups without sub-algorithms are matched on their own key, and the
                            // others only through their Algorithms.
                            if (item2.Algorithms.Count == 0)
                            {
                                if (modelCode == item2.Key)
                                {
                                    SelectedModule = item;
                                    SelectedAlgorithm = item2;
                                    break;
                                }
                            }
                            else
                            {
                                foreach (var item3 in item2.Algorithms)
                                {
                                    if (modelCode == item3.Key)
                                    {
                                        SelectedModule = item;
                                        SelectedAlgorithm = item3;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Builds the panes for the matched algorithm and takes the first step;
                // CanSelectModule is false here, so the build relies on PaneGroup holding only the
                // selection pane.
                NextHandler();
                List<string> keyList = null;
                if (moduleService != null)
                {
                    keyList = moduleService.PaneKeyList;
                    if (keyList != null)
                    {
                        // Replays steps already done: each consecutive pair of pane keys found in
                        // the saved data advances once. E.g. keys [a, b, c] with data for a and b
                        // advance once, with all three twice, and with a and c not at all.
                        for (int i = 0; i < keyList.Count - 1; i++)
                        {
                            if (JWorkflowData.ContainsKey(keyList[i]) && JWorkflowData.ContainsKey(keyList[i + 1]))
                            {
                                // Passes false where the interactive NextHandler passes true, and
                                // the index only changes when the module returns a different one.
                                int indext = moduleService.NextHandler(PaneGroupIndex, false);
                                if (PaneGroupIndex != indext)
                                {
                                    PaneGroupIndex = indext;
                                    // Reaching the last pane during the replay enables Run, just
                                    // as an interactive step would.
                                    if (PaneGroupIndex == PaneGroup.Items.Count - 1)
                                    {
                                        RunButtonEnabled = true;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            //如果是从数据导入，不允许导出改变算法
            CanSelectModule = false;
            return true;
        }

        //双击打开工作流
        public bool OpenFile(string filePath, object[] args = null)
        {
            //双击打开工作流不允许修改算法
            CanSelectModule = false;
            ControlEnable = true;
            CleanExistedModule();
            if (args != null && args.Count() > 0 && args[0] is WorkflowPojo)
            {
                externalPojo = (WorkflowPojo)args[0];
                return ImportModuleByWorkflowPojo((WorkflowPojo)args[0]);
            }
            // The file name is taken as the workflow ID, e.g. "...\42.masjson" gives "42"; a
            // missing node or a node that is not a workflow returns false.
            String strId = Path.GetFileNameWithoutExtension(filePath);
            ProjectPojo pojo = ProjectExplorer.FindWorkflowPojoById(strId);
            if (pojo != null && pojo.NodeType == ProjectPojo.ProjectNodeType.Workflow)
            {
                externalPojo = pojo;
                return ImportModuleByWorkflowPojo((WorkflowPojo)pojo);
            }
            return false;
        }

        /// <summary>
        /// Closing is never refused.
        /// </summary>
        public bool Close()
        {
            return true;
        }

        public void RedoHandler()
        {

        }

        public void UndoHandler()
        {

        }

        public void CopyHandler()
        {

        }

        public void CutHandler()
        {

        }

        public void PasteHandler()
        {

        }

        public void SaveHandler()
        {
            // With no module loaded, only the state flag and the selection lock below are applied.
            if (moduleService != null)
            {
                moduleService.SaveHandler();
                WorkflowPojo pojo = moduleService.GetWorkflowPojo();
                if (pojo != null)
                {
                    // The Header setter also rebuilds DisplayPath, and the next line rewrites it
                    // with the same value.
                    Header = pojo.Name;
                    DisplayPath = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath)+ " > " + NGettext.Wpf.Translation._("分析轨迹") + " > " + pojo.Name;
                    // Points the document at the temp masjson copy, which RunHandler later uses to
                    // close the document.
                    AbsoluteFilePath = AllTempDirectory + pojo.ID + DRAVOLIO_JSON;
                }
            }
            // OR-ing adds the unsaved flag and keeps the other state bits.
            DocumentState = DocumentState | DocumentPaneState.Fixed_UnSaved;
            CanSelectModule = false;
        }

        public void SaveAsHandler()
        {

        }
        /// <summary>
        /// On pane 0 this builds the panes for the selected algorithm, then asks the module for the
        /// next index, and enables Run if that index is the last pane.
        /// </summary>
        private void NextHandler()
        {
            //如果是第一条引导模块
            Algorithm algorithm;
            if (PaneGroupIndex == 0)
            {
                //如果是新建工作流会运行下面代码重新初始化PaneGroup， 如果是又数据pojoor直接计算indexpojo直接显示
                if (CanSelectModule || PaneGroup.Items.Count==1)
                {
                    if (_selectedAlgorithm is Algorithm)
                    {
                        algorithm = (Algorithm)_selectedAlgorithm;
                    }
                    else
                    {
                        // Any selection that is not an Algorithm is taken to be a ModuleGroup; the
                        // local algorithm is used only to store model_code.
                        ModuleGroup moduleGroup = (ModuleGroup)_selectedAlgorithm;
                        algorithm = new Algorithm(moduleGroup.Name, moduleGroup.Key, moduleGroup.ModuleKey, moduleGroup.DescriptionDic);
                    }
                    // 加载界面放在这里； 如果是从数据导入的工作轨迹，直接第去下一步；
                    if (ImportModuleDataUI(PaneGroup, ToolBar, dataPojo) == true)
                    {
                        ControlEnable = GetEnableBySelectedModule();
                        // Records the algorithm so a saved workflow can reselect it through
                        // ImportModuleByWorkflowPojo.
                        JWorkflowData["model_code"] = algorithm.Key;
                        //添加完pane之后设置到第一个pane
                        this.PaneGroupIndex = 0;
                        //打开时不自动保存
                        if (this.externalPojo == null || externalPojo.NodeType == ProjectPojo.ProjectNodeType.Dataset || externalPojo.NodeType == ProjectPojo.ProjectNodeType.Result)
                            this.SaveHandler();
                    }
                }
            }
            if (moduleService != null)
            {
                // The module chooses the next index, which lets it skip or hold panes; the setter
                // then reconfigures the buttons.
                this.PaneGroupIndex = moduleService.NextHandler(this.PaneGroupIndex, true);
            }
            //如果是最后一个pane，运行按钮可用 
            if (PaneGroupIndex == PaneGroup.Items.Count - 1)
            {
                RunButtonEnabled = true;
            }
        }

        private void BackHandler()
        {
            // The setter restores the Next label and handler when leaving the last pane, and
            // disables Back on reaching pane 0.
            PaneGroupIndex--;
        }

        //创建模型
        private void RunHandler()
        {
            if (moduleService != null && moduleService.ValidateParamsBeforeMakeModel())
            {
                // Run stays disabled while MakeModel runs on a worker thread. It is re-enabled on
                // the UI thread, where the document is also closed by its masjson path after a
                // successful run; a failed run leaves it open for correction.
                RunButtonEnabled = false;
                WorkflowPojo pojo = moduleService.GetWorkflowPojo();
                if (pojo != null)
                {
                    Header = pojo.Name;
                    DisplayPath = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath) + " > " + NGettext.Wpf.Translation._("分析轨迹") + " > " + pojo.Name;
                    AbsoluteFilePath = AllTempDirectory + pojo.ID + DRAVOLIO_JSON;
                }
                DocumentState = DocumentState | DocumentPaneState.Fixed_UnSaved;
                // MakeModel runs off the UI thread, and the result is marshalled back through
                // DispatcherHelper before any bound property is touched.
                Task.Run(() =>
                {
                    bool succeeded = moduleService.MakeModel();
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        RunButtonEnabled = true;
                        //点击运行后保存并关闭
                        if (succeeded)
                        {
                            // Uses the AbsoluteFilePath set above, so the document is found by its
                            // temp masjson path.
                            DocumentDispatcher.CloseDocument(AbsoluteFilePath);
                        }
                    });
                });
            }
        }
        /// <summary>
        /// The argument is a ';'-separated path of keys into JWorkflowData; e.g. "p1;input" walks
        /// JWorkflowData["p1"]["input"]. A missing key or a step that is not an object ends
        /// silently, and a non-empty data_id at the end opens that node.
        /// </summary>
        private void OpenSourceFileHandler(object obj)
        {
            if (obj is string && this.JWorkflowData != null)
            {
                string[] keyList = ((string)obj).Split(';');
                if (keyList.Length == 0) return;
                JObject obj2 = this.JWorkflowData;
                foreach (var key in keyList)
                {
                    if (obj2.ContainsKey(key) && obj2[key] is JObject)
                    {
                        obj2 = (JObject)obj2[key];
                    }
                    else
                    {
                        return;
                    }
                }
                if (obj2.ContainsKey("data_id") == true && !String.IsNullOrEmpty(obj2["data_id"].ToString()))
                {
                    string dataId = obj2["data_id"].ToString();
                    if (!string.IsNullOrEmpty(dataId))
                    {
                        ProjectPojo pojo = ProjectExplorer.FindProjectPojoById(dataId);
                        DocumentDispatcher.OpenProjectPojoFile(pojo, false);
                    }
                }

            }
        }
        /// <summary>
        /// 改变当前算法的方法
        /// </summary>
        /// <param name="args">当前算法</param>
        private void PreviewAlgorithmChangedHandler(object args)
        {

            // Acts only once a module is loaded and only when the newly added item is a
            // ModuleGroup with a key, compared by reference with the current selection.
            if (this.moduleService == null || JWorkflowData == null || !(args is SelectionChangedEventArgs))
            {
                return;
            }           
            SelectionChangedEventArgs eArgs = (SelectionChangedEventArgs)args;
            if (eArgs.AddedItems.Count == 0) 
                return;
            object newItem = (eArgs.AddedItems)[0];
            if (!(newItem is ModuleGroup) || (newItem is ModuleGroup && string.IsNullOrEmpty(((ModuleGroup)newItem).Key)))
            {
                return;
            }
            if (this._selectedAlgorithm != newItem)
            {
                // Confirming resets to pane 0 and removes the module panes; cancelling marks the
                // selection event handled.
                DialogParameters dp = new DialogParameters() { Header = _("警告"),
                    Content = _("\"模型算法\" 变更将清除原先所有设定，是否继续？"),
                    OkButtonContent = _("确定"),
                    CancelButtonContent = _("取消"),
                    Closed = delegate (object sender, WindowClosedEventArgs e){
                        if (e.DialogResult == true)
                        {
                            this.PaneGroupIndex = 0;
                            CleanExistedModule();
                        }
                        else
                        {
                            eArgs.Handled = true;
                        }
                    },
                    Owner = Application.Current.MainWindow
                };
                base.OpenConfirmDialog(dp);
            }
            return;
        }
        //初始化算法列表
        private void InitModuleList()
        {
            // A placeholder Algorithm and a default pair with null Key and Value are set first;
            // the null pair makes the first SelectedModule assignment always pass its inequality
            // test.
            _selectedAlgorithm = new Algorithm();
            _selectedModule = new KeyValuePair<string, ObservableCollection<ModuleGroup>>();
            _moduleList = new ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>>();
            ModuleGroup = new ObservableCollection<ModuleGroup>();
            // Loaded from the application's base directory, and the list must have at least one
            // entry because the first module's groups seed ModuleGroup.
            _moduleList = this.service.LoadModuleList(AppDomain.CurrentDomain.BaseDirectory + @"Views\Resources\ModuleList.xml");
            foreach (ModuleGroup mg in _moduleList[0].Value)
            {
                ModuleGroup.Add(mg);
            }
        }

        //加载算法_UI
        private bool ImportModuleDataUI(RadPaneGroup group, RadToolBar toolBar, ProjectPojo dataPojo)
        {
            // Picks a UserControl by the algorithm's ModuleKey and takes its DataContext as both
            // ModuleVm and moduleService. It then moves each RadPane out of the control's root
            // Grid into the group. Returns false for an algorithm that is already loaded or a
            // module that is not known.
            UserControl moduleUI;
            //获取当前选中的算法Algorithm
            Algorithm algorithm;
            if (_selectedAlgorithm is Algorithm)
            {
                algorithm = (Algorithm)_selectedAlgorithm;
            }
            else
            {
                ModuleGroup moduleGroup = (ModuleGroup)_selectedAlgorithm;
                algorithm = new Algorithm(moduleGroup.Name, moduleGroup.Key, moduleGroup.ModuleKey, moduleGroup.DescriptionDic);
                // Only this path copies ModuleMapDic, because the algorithm built here is the one
                // handed to SetInitialParams.
                algorithm.ModuleMapDic = ((ModuleGroup)_selectedAlgorithm).ModuleMapDic;
            }
            //如果和之前选择的算法一致，不操作
            if (_currentSelectedAlgorithmKey == algorithm.Key) return false;
            CleanExistedModule();
            //判断当前算法是否存在
            switch (algorithm.ModuleKey)
            {
                // Under module-data, two specific algorithm keys choose their own controls; any
                // other key returns false after the cleanup above has already run.
                case "module-pk":
                    moduleUI = new ModuleImportDocument_PK();
                    break;
                case "module-nca":
                    moduleUI = new ModuleImportDocument_NCA();
                    break;
                case "module-be":
                    moduleUI = new ModuleImportDocument_BE();
                    break;
                case "module-data":
                    switch (algorithm.Key)
                    {
                        case "7511394060500855282":
                            moduleUI = new ModuleImportDocument_BQL();
                            break;
                        case "4705280565519751535":
                            moduleUI = new ModuleImportDocument_Split();
                            break;
                        default:
                            return false;
                    }
                    break;
                default:
                    return false;
            }
            //初始化ModuleVm
            ModuleVm = (ViewModelBase)moduleUI.DataContext;
            //初始化ModuleService
            this.moduleService = (IModuleImportDocument_Module)moduleUI.DataContext;
            //设置算法的初始参数
            this.moduleService.SetInitialParams(algorithm, this.JWorkflowData, this, this.externalPojo);           
            // For a stored workflow, the module rewrites its IDs from the workflow's ResourcesDic.
            if (externalPojo != null && externalPojo.NodeType== ProjectPojo.ProjectNodeType.Workflow)
            {
                moduleService.ResetIdByResourceDic(((WorkflowPojo)externalPojo).ResourcesDic);
            }
            Grid rootNode = moduleUI.Content as Grid;
            //将模块放到group里面
            _currentSelectedAlgorithmKey = algorithm.Key;
            // Removing an element while enumerating would break the enumerator, so each pass moves
            // one pane and restarts; the loop ends when no RadPane is left.
            while (true)
            {
                bool paneFound = false;
                foreach (UIElement node in rootNode.Children)
                {
                    if (node is RadPane)
                    {
                        paneFound = true;
                        rootNode.Children.Remove(node);
                        RadPane temp = (RadPane)node;
                        if (((ContentControl)temp).Content is DockPanel)
                        {
                            DockPanel panel = (DockPanel)((ContentControl)temp).Content;
                            // A pane's controls stay disabled until the selected module's options
                            // are ready.
                            panel.IsEnabled = GetEnableBySelectedModule();
                            RadToolBar toolBar_child = panel.FindChildByType<RadToolBar>();
                            if (toolBar_child != null)
                            {
                                // Same restart-after-each-removal pattern, which moves toolbar
                                // items one at a time into the shared toolbar.
                                while (true)
                                {
                                    bool itemFound = false;
                                    foreach (UIElement child in toolBar_child.Items)
                                    {
                                        itemFound = true;
                                        toolBar_child.Items.Remove(child);
                                        // The item's Visibility follows its source pane's
                                        // IsSelected through the shared converter, so items from
                                        // several panes can share one toolbar.
                                        Binding trueToVisiableBinding = new Binding();
                                        trueToVisiableBinding.Path = new PropertyPath("IsSelected");
                                        trueToVisiableBinding.Source = temp;
                                        trueToVisiableBinding.Mode = BindingMode.OneWay;
                                        trueToVisiableBinding.Converter = trueToVisiableConvert;
                                        ((FrameworkElement)child).SetBinding(UIElement.VisibilityProperty, trueToVisiableBinding);
                                        toolBar.Items.Add(child);
                                        break;
                                    }
                                    if (!itemFound) break;
                                }
                                // The emptied toolbar is taken out of the panel once all its items
                                // have moved.
                                panel.Children.Remove(toolBar_child);
                            }
                        }
                        // Locks the pane into the group so it cannot be dragged, floated, closed
                        // or pinned.
                        temp.AllowDrop = false;
                        temp.CanFloat = false;
                        temp.CanUserClose = false;
                        temp.CanUserPin = false;
                        group.Items.Add(temp);
                        break;
                    }
                }
                if (!paneFound) break;
            }
            // Includes the selection pane; e.g. one selection pane plus three module panes gives
            // 4, so index 3 shows Run.
            _groupCount = group.Items.Count;
            return true;
        }

        /// <summary>
        /// 判断当前算法是否可用（主要是参数准备是否完整）
        /// </summary> 
        private bool GetEnableBySelectedModule()
        {
            try
            {
                // With the default pair from InitModuleList the Key is null, so ToLower throws;
                // the catch below logs the error and returns false.
                return ModuleOptionsHelper.ModuleIsEnable(_selectedModule.Key.ToLower());
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                return false;
            }
        }

        #endregion
    }
}
