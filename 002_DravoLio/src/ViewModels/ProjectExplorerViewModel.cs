/*
 * Backs the project explorer tree. It holds the root ProjectPojo built by IProjectExplorerService
 * and turns tree clicks and context commands into opened documents, dialogs and edits, keeping
 * entries under data/ in the project archive in step with the nodes. A click goes through
 * ItemClickHandler, which waits 500 ms so that ItemDoubleClickHandler can set ClickMode to 2, and
 * then routes by node type to a *_Click method; several of those pin their document on a double
 * click. Node edits go through the static Add, Insert and Delete helpers, which call the shared
 * toSaveProjectNode delegate; the autosave timer calls the same delegate, which is this instance's
 * UpdateZipFile. Deletes are refused while CheckPojoHasReferences finds users, and hashes from
 * GetWorkflowVerification are pushed downstream by UpdateRefrencePojoVerifactionByIdSync.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using DravoLio.Managers;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using DravoLio.Services;
using Telerik.Windows.Controls;
using System.Threading;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Utilities.Commons;
using System.IO;
using ProjectPojo = DravoLio.Views.Pojo.ProjectExplorer.ProjectPojo;
using DravoLio.Utilities.Helpers;
using System.Windows.Controls;
using DravoLio.Views;
using Telerik.Windows;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;
using NGettext.Wpf;
using CookComputing.XmlRpc;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using System.Windows;
using Telerik.Windows.Controls.Primitives;
using DravoLio.Models.BackgroundService;
using DravoLio.Utilities.Exceptions;

namespace DravoLio.ViewModels
{
    public class ProjectExplorerViewModel : ViewModelBase
    {
        #region Constructor
        /// <summary>
        /// InitCommands runs before Init. Init catches tree-loading errors itself, so construction
        /// still completes, with an empty ProjectItems, when the service throws.
        /// </summary>
        public ProjectExplorerViewModel(IProjectExplorerService projectExplorerService)
        {
            this._projectExplorerService = projectExplorerService;
            InitCommands();
            Init();
        }
        #endregion

        #region Init Methods
        /// <summary>
        /// Builds the bound collection, loads the root node and hooks this instance's save routine
        /// into the autosave timer.
        /// </summary>
        private void Init()
        {
            _projectItems = new ObservableCollection<ProjectPojo>();
            try
            {
                // The root is added only when InitTreeView returns normally; on an exception
                // ProjectItems stays empty and the error goes to ExceptionHandler.
                ProjectPojo rootPojo = _projectExplorerService.InitTreeView();
                _projectItems.Add(rootPojo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handling(ex);
            }
            // toSaveProjectNode is static, so every newly constructed instance overwrites it, and
            // the static node helpers then save through the newest instance's UpdateZipFile. The
            // same delegate is registered with the autosave singleton, so timer ticks and explicit
            // node edits run one code path.
            toSaveProjectNode = new ProjectAutoSaveService.TimerTickDelegate(UpdateZipFile);
            ProjectAutoSaveService.GetInstance().RegistTimerTickDelegate(toSaveProjectNode);
        }
        /// <summary>
        /// CopyCommand and CopyOnGlyphCommand share CopyHandler, and the two plot commands and the
        /// two code-template commands also share one handler per pair, so each pair behaves the
        /// same whichever control fires it. The static command fields are reassigned by each
        /// instance, so they call into the instance constructed last.
        /// </summary>
        private void InitCommands()
        {
            DataImportCommand = new RelayCommand(DataImportHandler);
            ModuleImportCommand = new RelayCommand<object>(ModuleImportHandler);
            ChooseModuleImportCommand = new RelayCommand(ChooseModuleImportHandler);
            CreateModelByCodeTemplateCommand = new RelayCommand<object>(CreateModelByCodeTemplateHandler);
            UpdateDataCommand = new RelayCommand<object>(UpdateDataHandler);
            DataExploreCommand = new RelayCommand<object>(DataExploreHandler);
            ClearWorkflowCommand = new RelayCommand(ClearWorkflowHandler);
            ItemClickCommand = new RelayCommand<object>(ItemClickHandler);
            ItemDoubleClickCommand = new RelayCommand<object>(ItemDoubleClickHandler);
            RenameCommand = new RelayCommand<object>(RenameHandler);
            DeleteCommand = new RelayCommand<object>(DeleteHandler);
            CopyCommand = new RelayCommand<object>(CopyHandler);
            CopyOnGlyphCommand = new RelayCommand<object>(CopyHandler);
            CreatePlotCommand = new RelayCommand<object>(CreatePlotHandler);
            CreatePlotClickCommand = new RelayCommand<object>(CreatePlotHandler);
            CreateModelByCodeTemplateClickCommand = new RelayCommand<object>(CreateModelByCodeTemplateHandler);
            ExportResultCommand = new RelayCommand<object>(ExportResultHandler);
            PutawayCommand = new RelayCommand(PutawayHandler);
            PutexpendCommand = new RelayCommand<object>(PutexpendHandler);
        }
        #endregion

        #region Binding Properties
        private readonly IProjectExplorerService _projectExplorerService;
        /// <summary>
        /// Static save callback shared by all instances; it stays null until the first Init.
        /// InsertProjectNode, both AddProjectNode overloads, DeleteProjectNode and
        /// DeleteProjectNodes invoke it without a null check, so an instance must be constructed
        /// before they are called; only SaveProjectNodes checks for null.
        /// </summary>
        private static ProjectAutoSaveService.TimerTickDelegate toSaveProjectNode;
        private ObservableCollection<ProjectPojo> _projectItems;
        /// <summary>
        /// Set only by ModuleImportHandler, which stores the node passed from the tree before it
        /// checks for null.
        /// </summary>
        public ProjectPojo CurrentTreeItemPojo { get ; private set;}
        /// <summary>
        /// Not read or written by the code shown here; kept for binding.
        /// </summary>
        public string CurrentJsonUuid { get; set; }

        /// <summary>
        /// Both flags are always read because the operator is the non-short-circuit | . By C#
        /// precedence this evaluates as (BeEnabled | PkEnabled) &amp;&amp; mode == Project, so one
        /// flag plus project mode is enough.
        /// </summary>
        public bool CanImportModule
        {
            get
            {
                return Common.BeEnabled|Common.PkEnabled && EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project;
            }
        }
        public RelayCommand DataImportCommand { get; set; }
        /// <summary>
        /// The static commands can be bound or executed without a reference to an instance; they
        /// call the handlers of whichever instance ran InitCommands last.
        /// </summary>
        public static RelayCommand<object> ModuleImportCommand { get; set; }
        public RelayCommand ChooseModuleImportCommand { get; set; }

        public static RelayCommand<object> CreatePlotCommand;
        public RelayCommand<object> CreatePlotClickCommand { get; set; }
        public static RelayCommand<object> CreateModelByCodeTemplateCommand;
        public RelayCommand<object> CreateModelByCodeTemplateClickCommand { get; set; }
        public static RelayCommand<object> UpdateDataCommand;
        public static RelayCommand<object> DataExploreCommand;
        public static RelayCommand<object> RenameCommand;
        public static RelayCommand<object> DeleteCommand;
        public static RelayCommand<object> CopyCommand;
        public RelayCommand<object> CopyOnGlyphCommand { get; set; }
        public static RelayCommand<object> ExportResultCommand;
        /// <summary>
        /// Root collection bound to the tree. In practice it holds the single root from
        /// InitTreeView. The tree walks below iterate every item in it, so a replacement collection
        /// set here is searched in the same way.
        /// </summary>
        public ObservableCollection<ProjectPojo> ProjectItems
        {
            get
            {
                return _projectItems;
            }
            set
            {
                if (this._projectItems != value)
                {
                    this._projectItems = value;
                    OnPropertyChanged("ProjectItems");
                }
            }
        }
        public RelayCommand<object> ItemClickCommand { get; set; }
        public RelayCommand<object> ItemDoubleClickCommand { get; set; }
        #endregion

        #region Action Methods
        /// <summary>
        /// Opens the data-import view in a fixed-size dialog; the import itself is handled by the
        /// DataImport view, not by this class.
        /// </summary>
        public void DataImportHandler()
        {
            DataImport view = new DataImport();
            DialogWindow dialog = new DialogWindow();
            dialog.WindowHeader = NGettext.Wpf.Translation._("导入数据");
            dialog.WindowContent = view;
            dialog.CanResize = ResizeMode.NoResize;
            this.OpenWindow(dialog);
        }
        /// <summary>
        /// A HeaderViewModel sender opens an empty module document with no node context. Any other
        /// sender is cast to ProjectPojo, so a sender of another type throws InvalidCastException.
        /// </summary>
        private void ModuleImportHandler(object sender)
        {
            if (sender is HeaderViewModel)
            {
                DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Module, "EditorGroupArea", null, null);
                return;
            }
            ProjectPojo projectPojo = (ProjectPojo)sender;
            CurrentTreeItemPojo = projectPojo;
            // CurrentTreeItemPojo is already updated at this point, so a null sender clears it.
            // Nothing opens unless Common.ExitModule is true.
            if (projectPojo == null || !Common.ExitModule) return;

            DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Module, "EditorGroupArea", null, new object[] { projectPojo });
        }
        private void ChooseModuleImportHandler()
        {
            DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Module, "EditorGroupArea", null, null);
        }
        /// <summary>
        /// Copies the dataset CSV out of the archive into the temp folder and opens that copy. For
        /// ID "d1" the entry "data/d1.csv" is extracted to AllTempDirectory + "d1.csv".
        /// </summary>
        private void DatasetTreeViewItem_Click(object sender, RadRoutedEventArgs e)
        {
            DatasetPojo pojo = (DatasetPojo)((RadTreeViewItem)sender).DataContext;
            string destFileName = Common.AllTempDirectory + pojo.ID + ".csv";
            ProjectHelper.GetInstance().ExtractFile(
                EnvironmentManager.ZipFilePath,
                "data/" + pojo.ID + ".csv",
                destFileName);
            DocumentDispatcher.OpenDatasetFile(destFileName, pojo);
            // ClickMode is 2 only when ItemDoubleClickHandler ran during the 500 ms wait started
            // by ItemClickHandler. The pin call uses the same path the document was opened with,
            // so that the pane can be found.
            if (ClickMode == 2)
            {
                DocumentDispatcher.PinDocumentPane(DocumentViewModelBase.DocumentType.CustomCsvSpreadsheet, destFileName);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Opens the workflow's module document through OpenWorkflowDocument, which extracts
        /// "&lt;ID&gt;.masjson" into the temp folder.
        /// </summary>
        private void WorkflowTreeViewItem_Click(object sender, RadRoutedEventArgs e)
        {
            WorkflowPojo pojo = (WorkflowPojo)((RadTreeViewItem)sender).DataContext;
            OpenWorkflowDocument(pojo);
            // This path must match the one OpenWorkflowDocument extracts to, or the pin call would
            // not find the opened pane.
            string filePath = Common.AllTempDirectory + pojo.ID + ".masjson";
            if (ClickMode == 2)
            {
                DocumentDispatcher.PinDocumentPane(DocumentViewModelBase.DocumentType.Module, filePath);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Repairs the stored paths of an external model file before opening it. The relative path
        /// is tried first; when it is missing, the absolute path is rebuilt from it (in project
        /// mode) or copied into it (otherwise).
        /// </summary>
        private void ExtWorkflowTreeViewItem_Click(object sender, RadRoutedEventArgs e)
        {
            ExtWorkflowPojo pojo = (ExtWorkflowPojo)((RadTreeViewItem)sender).DataContext;
            if (!File.Exists(pojo.RelPath)) //相对路径优先
            {
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    // In project mode, when the two paths differ, AbsPath is rebuilt as the
                    // archive's folder + "\" + RelPath. For example, an archive in C:\p with
                    // RelPath "m\run1.ctl" gives AbsPath "C:\p\m\run1.ctl", and the tooltip is
                    // refreshed to show it.
                    if (pojo.RelPath.ToString() != pojo.AbsPath.ToString())
                    {
                        pojo.AbsPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + pojo.RelPath;
                        pojo.RefreshToolTips();
                    }
                }
                else
                    if (File.Exists(pojo.AbsPath))
                {
                    pojo.RelPath = pojo.AbsPath;
                }
            }

            // GetFileFullPath chooses the final path from the two repaired values; a missing file
            // triggers the prompt to drop the node instead of opening anything.
            string filePath = LinqToXmlHelper.GetFileFullPath(pojo.AbsPath, pojo.RelPath);

            if (!FileHelper.FileExists(filePath))
            {
                ShowFileNotExistConfrimMessage(pojo);
                return;
            }
            // When the node has a listing (Lst), the listing path is looked up in the archive's
            // assets.xml and sent to the Files pane with "Open". Otherwise, or when that file is
            // gone, the Files pane shows the theme's default index page and its current path is
            // cleared.
            if (pojo.Lst != null)
            {
                XDocument assetsDocument = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath, "assets.xml");
                string plotFilePath = _projectExplorerService.GetLstPathByModelPath(assetsDocument, filePath);
                if (FileHelper.FileExists(plotFilePath))
                {
                    Messenger.Default.Send(new NotificationMessage<string>(this, Files, plotFilePath, "Open"));
                }
                else
                {
                    // Built as the application base folder + Views\Web\Output\Css\ + the current
                    // theme name + \index.html, so each theme has its own default page.
                    string _fileActixCsUrl = AppDomain.CurrentDomain.BaseDirectory
                        + @"Views\Web\Output\Css\"
                        + EnvironmentManager.DravolioEnvironment.CurrrentTheme.ToString() + @"\index.html";
                    Messenger.Default.Send(new NotificationMessage<string>(this, Files, _fileActixCsUrl, "OpenDefaultIndex"));
                    Files.CurrentFilePath = string.Empty;
                }
            }
            else
            {
                string _fileActixCsUrl = AppDomain.CurrentDomain.BaseDirectory
                        + @"Views\Web\Output\Css\"
                        + EnvironmentManager.DravolioEnvironment.CurrrentTheme.ToString() + @"\index.html";
                Messenger.Default.Send(new NotificationMessage<string>(this, Files, _fileActixCsUrl, "OpenDefaultIndex"));
                Files.CurrentFilePath = string.Empty;
            }

            // The model file is opened in EditorGroupArea whichever branch above ran, after the
            // Files pane has been updated.
            DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.NONMEM, "EditorGroupArea", filePath, null);
            if (ClickMode == 2)
            {
                DocumentDispatcher.PinDocumentPane(DocumentViewModelBase.DocumentType.NONMEM, filePath);
            }
        }
        /// <summary>
        /// Runs when a tree item loses focus. It selects that item again, so the last clicked node
        /// keeps its selection.
        /// </summary>
        private void item_LostFocus(object sender, RoutedEventArgs e)
        {
            RadTreeViewItem item = e.OriginalSource as RadTreeViewItem;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }
        /// <summary>
        /// Opens an external data file as an Xlsx document in InputGroupArea after checking that
        /// the resolved path exists; a missing file triggers the prompt to drop the node instead.
        /// </summary>
        private void ExtDataTreeViewItem_Click(object sender, RadRoutedEventArgs e)
        {
            ExtDataPojo pojo = (ExtDataPojo)((RadTreeViewItem)sender).DataContext;
            string filePath = LinqToXmlHelper.GetFileFullPath(pojo.AbsPath, pojo.RelPath);
            if (!FileHelper.FileExists(filePath))
            {
                ShowFileNotExistConfrimMessage(pojo);
                return;
            }
            DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Xlsx, "InputGroupArea", filePath, null);

            if (ClickMode == 2)
            {
                DocumentDispatcher.PinDocumentPane(DocumentViewModelBase.DocumentType.Xlsx, filePath);
            }
        }
        /// <summary>
        /// Renames table columns to carry their units. dic maps a column name to its attributes.
        /// For "CONC" with unit "ng/mL" the column becomes "CONC (ng/mL)"; a unit of "None" or no
        /// "unit" entry leaves the name as it is.
        /// </summary>
        private void UpdateCustomDataHeaders(System.Data.DataTable csvDataResult, Dictionary<string, Dictionary<string, string>> dic)
        {
            var keys = new System.Collections.Generic.List<string>();
            foreach (var item in dic)
            {
                string columnName = item.Key;
                string columnKey = item.Key;
                foreach (var inItem in item.Value)
                {
                    // The continue only skips the rest of the current inner pass, so every
                    // attribute is still visited and the last "unit" entry seen wins.
                    if ("unit".Equals(inItem.Key))
                    {
                        if (!"None".Equals(inItem.Value))
                        {
                            columnKey = columnKey + " (" + inItem.Value + ")";
                        }
                        continue;
                    }
                }
                // Matching is exact and case-sensitive on the original name, so a column already
                // renamed with its unit is not matched again.
                foreach (System.Data.DataColumn column in csvDataResult.Columns)
                {
                    if (column.ColumnName.Equals(columnName))
                    {
                        column.ColumnName = columnKey;
                    }
                }
            }
        }
        /// <summary>
        /// Opens a result item in the form chosen in GlobalOptions. In "html" mode it jumps to an
        /// anchor inside the shared results page; otherwise it opens the result file as a document.
        /// </summary>
        private void ResultWorkflowPlotTreeViewItem_Click(object sender, RadRoutedEventArgs e)
        {
            var item = sender as RadTreeViewItem;
            ResultPojo pojo = (ResultPojo)((RadTreeViewItem)sender).DataContext;
            if (pojo == null) return;
            string workflowDisplayMode = GlobalOptions.SelectedWorkflowDisplayMode;
            string tmpID = pojo.ID;
            // Any "@" suffix is dropped before the file name is built: "r1@2" with display mode
            // "xlsx" gives "r1.xlsx".
            if (tmpID.Contains('@'))
            {
                tmpID = tmpID.Split('@')[0];
            }
            string fileName = tmpID + "." + workflowDisplayMode;
            if (workflowDisplayMode == "html")
            {
                // The anchor number is the item's 1-based position among its siblings: the third
                // child gives "table3", so the address becomes AllTempDirectory +
                // "<id>.html#table3".
                string tableId = "table" + ((item.ParentItem.Items.IndexOf(pojo)) + 1);
                string filePath = Common.AllTempDirectory + fileName + "#" + tableId;
                Files.FilesAddress = filePath;
                Output.ListPaneSelected = true;
            }
            else
            {
                // The pin key below is built from the display mode, so it names the file that
                // OpenProjectPojoFile is expected to open for this mode.
                DocumentDispatcher.OpenProjectPojoFile((DravoLio.Views.Pojo.ProjectExplorer.ProjectPojo)((RadTreeViewItem)sender).DataContext, false);
                if (ClickMode == 2)
                {
                    DocumentDispatcher.PinDocumentPane(DocumentViewModelBase.DocumentType.Xlsx, Common.AllTempDirectory + fileName);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Opens the plot stored under the asset's ID and turns on every plot-pane action.
        /// CurrentFilePath is set to null, since no file name is built here.
        /// </summary>
        private void ExtWorkflowPlotTreeViewItem_Click(object sender, RadRoutedEventArgs e)
        {
            AssetPojo pojo = (AssetPojo)((RadTreeViewItem)sender).DataContext;
            string fileName = null;
            Plots.OpenPlotFile(pojo.ID);
            Plots.CurrentFilePath = fileName;
            Plots.SavePlotEnabled = true;
            Plots.PreviousPlotEnabled = true;
            Plots.NextPlotEnabled = true;
            Plots.ViewerPopoutEnabled = true;
            Plots.RemovePlotEnabled = true;
            Plots.ClearPlotsEnabled = true;
        }
        /// <summary>
        /// Opens a result table as an Xlsx document once its resolved path exists; a missing file
        /// triggers the prompt to drop the node instead. Unlike the other openers, it does not pin
        /// on a double click.
        /// </summary>
        private void ExtWorkflowTableTreeViewItem_Click(object sender, RadRoutedEventArgs e)
        {
            TablePojo pojo = (TablePojo)((RadTreeViewItem)sender).DataContext;
            string filePath = LinqToXmlHelper.GetFileFullPath(pojo.AbsPath, pojo.RelPath);
            if (!FileHelper.FileExists(filePath))
            {
                ShowFileNotExistConfrimMessage(pojo);
                return;
            }
            DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Xlsx, "InputGroupArea", filePath, null);
        }
        /// <summary>
        /// Sends the page path to the Files pane with the "OpenHtml" action rather than opening a
        /// document pane.
        /// </summary>
        private void ExtWorkflowWebpageTreeViewItem_Click(object sender, RadRoutedEventArgs e)
        {
            WebpagePojo pojo = (WebpagePojo)((RadTreeViewItem)sender).DataContext;
            string filePath = LinqToXmlHelper.GetFileFullPath(pojo.AbsPath, pojo.RelPath);
            if (!FileHelper.FileExists(filePath))
            {
                ShowFileNotExistConfrimMessage(pojo);
                return;
            }
            Messenger.Default.Send(new NotificationMessage<string>(this, Files, filePath, "OpenHtml"));
        }
        /// <summary>
        /// Builds where a plot's JSON lives from the element's "id" attribute: in project mode it
        /// is the archive folder + "/data/&lt;id&gt;.json", otherwise "&lt;id&gt;.json" under the
        /// per-user DravoLio-Studio\plots folder.
        /// </summary>
        private string CheckPlotNodePath(XmlElement plotExtWorkflowElement)
        {
            string plotNodeFullPath = string.Empty;
            string plotExtWorkflowElementId = plotExtWorkflowElement.GetAttribute("id");
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                plotNodeFullPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "/data/" + plotExtWorkflowElementId + @".json";
            }
            else
            {
                plotNodeFullPath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\plots\\" + plotExtWorkflowElementId + ".json";
            }
            return plotNodeFullPath;
        }
        /// <summary>
        /// Closed callback for the rename prompts. Only a non-empty result is stored, so cancelling
        /// leaves CurrentJsonNewName at the empty value the caller set before opening the prompt.
        /// </summary>
        private void OnPromptClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                CurrentJsonNewName = e.PromptResult;
            }
        }
        /// <summary>
        /// Carries the prompt result from OnPromptClosed back to the rename code that opened the
        /// prompt.
        /// </summary>
        public string CurrentJsonNewName { get; set; }
        public RelayCommand ClearWorkflowCommand { get; set; }
        public RelayCommand PutawayCommand { get; set; }
        public RelayCommand<object> PutexpendCommand { get; set; }
        /// <summary>
        /// Expects an ExtDataPojo; any other argument makes datasetPojo null, and the Name read
        /// below then throws. The template view is seeded with the data file's name before the
        /// dialog opens.
        /// </summary>
        private void CreateModelByCodeTemplateHandler(object args)
        {
            var datasetPojo = args as ExtDataPojo;
            CodeTemplateImport view = new CodeTemplateImport();
            var viewModel = view.DataContext as CodeTemplateImportViewModel;
            viewModel.Init(datasetPojo.Name);
            DialogWindow dialog = new DialogWindow();
            dialog.WindowHeader = NGettext.Wpf.Translation._("基于代码模板新建 NONMEM 代码文件 (ctl/mod)");
            dialog.WindowContent = view;
            dialog.CanResize = ResizeMode.NoResize;
            dialog.WindowWidth = 1000;
            dialog.WindowHeight = 680;
            this.OpenWindow(dialog);
        }
        /// <summary>
        /// Chooses the update dialog by node type: external data goes to the NONMEM-data view and
        /// internal datasets go to the DravoLio-data view. Other node types do nothing.
        /// </summary>
        private void UpdateDataHandler(object args)
        {
            if ((args as ProjectPojo).NodeType == ProjectPojo.ProjectNodeType.Extdata)
            {
                var extDataPojo = args as ExtDataPojo;
                DataImport_NmData view = new DataImport_NmData();
                var viewModel = view.DataContext as DataImport_NmDataViewModel;

                // The CSV is taken from the archive's folder by file name only, and the .masdata
                // sidecar sits beside it, named after AbsPath without its extension. The same
                // derivation appears in DataExploreHandler.
                var csvPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + Path.GetFileName(extDataPojo.RelPath);
                var masdataFilePath = Path.GetDirectoryName(csvPath) + "\\" + Path.GetFileNameWithoutExtension(extDataPojo.AbsPath) + ".masdata";

                viewModel.UpdateColumns(csvPath, masdataFilePath);

                DialogWindow dialog = new DialogWindow();
                dialog.WindowHeader = NGettext.Wpf.Translation._("更新数据");
                dialog.WindowContent = view;

                dialog.CanResize = ResizeMode.NoResize;
                this.OpenWindow(dialog);
            }
            else if ((args as ProjectPojo).NodeType == ProjectPojo.ProjectNodeType.Dataset)
            {
                DatasetPojo datasetPojo = args as DatasetPojo;

                DataImport_DravolioData view = new DataImport_DravolioData();
                var viewModel = view.DataContext as DataImport_DravolioDataViewModel;
                viewModel.Update(datasetPojo.ID);
                DialogWindow dialog = new DialogWindow();
                dialog.WindowHeader = NGettext.Wpf.Translation._("更新数据");

                dialog.WindowContent = view;

                dialog.CanResize = ResizeMode.NoResize;
                this.OpenWindow(dialog);
            }
        }
        /// <summary>
        /// Runs data exploration on an external data file. Both the data file and its .masdata
        /// sidecar must exist; otherwise an alert names the missing path and nothing starts.
        /// </summary>
        private void DataExploreHandler(object args)
        {
            var pojo = args as ExtDataPojo;
            // With the archive in C:\p, RelPath "sub\pk.csv" and AbsPath "D:\x\pk.csv", dataFile
            // is "C:\p\pk.csv" and masdataFile is "C:\p\pk.masdata".
            var dataFile = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + Path.GetFileName(pojo.RelPath);
            var masdataFile = Path.GetDirectoryName(dataFile) + "\\" + Path.GetFileNameWithoutExtension(pojo.AbsPath) + ".masdata";
            if (!File.Exists(dataFile))
            {
                PopupAlertUI(string.Format(NGettext.Wpf.Translation._("丢失文件 : {0}"), dataFile), "信息");
                return;
            }
            if (!File.Exists(masdataFile))
            {
                PopupAlertUI(string.Format(NGettext.Wpf.Translation._("丢失文件 : {0}"), masdataFile), "信息");
                return;
            }

            // The XML-RPC call runs on a pool thread so the UI stays responsive. Every UI change
            // inside it is marshalled through UIDispatcher.Invoke.
            Task.Run(() =>
            {
                XmlRpcStruct returnValue = _projectExplorerService.DataExploration(dataFile, masdataFile);
                // The status value is unboxed as int, so the service must return it as an integer;
                // 0 means success and provides "uuid", and any other status shows the returned
                // "exception" text.
                if (returnValue["status"] != null && (int)returnValue["status"] == 0)
                {
                    string uuid = returnValue["uuid"] as string;
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        Output.PlotPaneSelected = true;
                        Plots.OpenPlotFile(uuid);
                    });
                    // Invoke has returned by this point, so the plot is already open when
                    // Plots.DataExploration is called from the pool thread.
                    Plots.DataExploration(pojo, uuid);
                }
                else
                {
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        PopupAlertUI((string)returnValue["exception"], "信息");
                    });
                }
            });
        }

        /// <summary>
        /// After confirmation, removes every child of each Workflows group and deletes its archive
        /// entries. The nodes are collected first and removed afterwards.
        /// </summary>
        private void ClearWorkflowHandler()
        {
            if (PopupConfirmUI(NGettext.Wpf.Translation._("确定清空所有分析轨迹吗?"), NGettext.Wpf.Translation._("清空分析轨迹")))
            {
                // The flag is set before any deletion and is not reset in this method.
                Common.IsClearWorkflowFlag = true;
                foreach (ProjectPojo projectPojo in ProjectItems)
                {
                    foreach (ProjectPojo pojo in projectPojo.Child)
                    {
                        if (pojo.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            List<string> deleteItemIds = new List<string>();
                            List<ProjectPojo> deleteChildPojo = new List<ProjectPojo>();
                            // The children are gathered into deleteChildPojo and removed only
                            // after the loop, because removing from the ObservableCollection being
                            // enumerated would throw InvalidOperationException.
                            foreach (ProjectPojo pojo1 in (pojo as WorkflowsPojo).Child)
                            {
                                deleteChildPojo.Add(pojo1);
                                if (pojo1.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                                {
                                    WorkflowPojo workflowPojo = pojo1 as WorkflowPojo;
                                    deleteItemIds.Add(workflowPojo.ID + ".json");
                                    deleteItemIds.Add(workflowPojo.ID + ".masjson");
                                    // A workflow owns four entries: its JSON and masjson, plus the
                                    // HTML and XLSX of its Results node. Asset plots under Results
                                    // add their own JSON files.
                                    deleteItemIds.Add(workflowPojo.Results.ID + ".html");
                                    deleteItemIds.Add(workflowPojo.Results.ID + ".xlsx");
                                    foreach (ProjectPojo resultsPojo in workflowPojo.Results.Child)
                                    {
                                        if (resultsPojo.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            AssetPojo assetsPojo = resultsPojo as AssetPojo;
                                            deleteItemIds.Add(assetsPojo.ID + ".json");
                                        }
                                    }
                                }
                                if (pojo1.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                                {
                                    foreach (ProjectPojo resultsPojo in (pojo1 as ExtWorkflowPojo).Child)
                                    {
                                        if (resultsPojo.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            AssetPojo assetsPojo = resultsPojo as AssetPojo;
                                            deleteItemIds.Add(assetsPojo.ID + ".json");
                                        }
                                    }
                                }
                            }
                            // Entries are deleted one at a time under "data/" before the nodes go,
                            // and DeleteProjectNodes then triggers a single save for the whole
                            // batch.
                            foreach (string id in deleteItemIds)
                            {
                                ProjectHelper.GetInstance().Delete(EnvironmentManager.ZipFilePath, "data/", id);
                            }
                            DeleteProjectNodes(deleteChildPojo);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Renames the dataset only in manifest.xml inside the archive; the tree node's Name is
        /// left unchanged by this method.
        /// </summary>
        private void RenameDatasetNodeHandler(object args)
        {
            DatasetPojo pojo = args as DatasetPojo;
            DialogParameters dialog = new DialogParameters
            {
                Header = Translation._("重命名"),
                Content = Translation._("名称将被更改为："),
                DefaultPromptResultValue = pojo.Name,
                DefaultFocusedButton = ResponseButton.Accept,
                OkButtonContent = Translation._("确定"),
                CancelButtonContent = Translation._("取消"),
                Closed = OnPromptClosed,
                Owner = Application.Current.MainWindow
            };
            // The prompt result arrives through OnPromptClosed into CurrentJsonNewName, cleared
            // first so a cancelled prompt does not reuse an earlier name. The manifest is
            // touched only in project mode and only when the archive exists on disk.
            CurrentJsonNewName = string.Empty;
            OpenPromptDialog(dialog);
            if (!string.IsNullOrEmpty(CurrentJsonNewName)
                && EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project
                && File.Exists(EnvironmentManager.ZipFilePath))
            {
                // manifest.xml is read from the archive, edited in memory, written to the project
                // temp folder and then stored back into the archive under the same entry name.
                XDocument manifestDocument = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath, "manifest.xml");
                RenameDataset(manifestDocument, pojo.ID, CurrentJsonNewName);
                string destNamePath = Common.ProjectTempDirectory + "\\manifest.xml";
                LinqToXmlHelper.Save(manifestDocument, destNamePath);
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, destNamePath, "manifest.xml");
            }
        }
        /// <summary>
        /// Sets the name attribute of the first &lt;dataset&gt; under root/project/data whose id
        /// matches. The manifest must contain the project and data elements, or the query throws
        /// NullReferenceException; an unknown id changes nothing.
        /// </summary>
        private void RenameDataset(XDocument manifestDocument, string uuid, string datasetNewName)
        {
            IEnumerable<XElement> datasets =
                  from dataset in manifestDocument.Root.Element("project").Element("data").Elements("dataset")
                  where dataset.Attribute("id").Value == uuid
                  select dataset;
            if (datasets.Count() > 0)
            {
                datasets.FirstOrDefault().Attribute("name").SetValue(datasetNewName);
            }
        }

        /// <summary>
        /// Works only in project mode with the archive on disk. The edited manifest is saved to
        /// temp first, then the dataset's JSON and CSV entries are deleted, and finally the
        /// manifest is written back into the archive.
        /// </summary>
        private void DeleteDatasetNodeHandler(object args)
        {
            DatasetPojo pojo = args as DatasetPojo;
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project
                && File.Exists(EnvironmentManager.ZipFilePath))
            {
                XDocument manifestDocument = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath, "manifest.xml");
                DeleteDataset(manifestDocument, pojo.ID);
                string destNamePath = Common.ProjectTempDirectory + "\\manifest.xml";
                LinqToXmlHelper.Save(manifestDocument, destNamePath);
                List<string> deleteItemIds = new List<string>();
                deleteItemIds.Add(pojo.ID + ".json");
                deleteItemIds.Add(pojo.ID + ".csv");
                foreach (string id in deleteItemIds)
                {
                    ProjectHelper.GetInstance().Delete(EnvironmentManager.ZipFilePath, "data/", id);
                }
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, destNamePath, "manifest.xml");
            }
        }
        /// <summary>
        /// Removes the first &lt;dataset&gt; element with the given id, with all its children; an
        /// unknown id leaves the document as it was.
        /// </summary>
        private void DeleteDataset(XDocument manifestDocument, string uuid)
        {
            IEnumerable<XElement> datasets =
                  from dataset in manifestDocument.Root.Element("project").Element("data").Elements("dataset")
                  where dataset.Attribute("id").Value == uuid
                  select dataset;
            if (datasets.Count() > 0)
            {
                XElement element = datasets.FirstOrDefault();
                element.RemoveNodes();
                element.Remove();
            }
        }
        /// <summary>
        /// Tells single clicks from double clicks. The first click sets ClickMode to 1 and starts
        /// one task that waits 500 ms and then, on the UI thread, runs the single- or double-click
        /// logic depending on whether ItemDoubleClickHandler has set ClickMode to 2 in the
        /// meantime.
        /// </summary>
        private void ItemClickHandler(object args)
        {
            RadRoutedEventArgs e = args as RadRoutedEventArgs;
            RadTreeViewItem item = (RadTreeViewItem)e.OriginalSource;
            ProjectPojo ProjectPojo = (ProjectPojo)item.DataContext;
            ProjectPojo.ProjectNodeType projectNodeType = ProjectPojo.NodeType;
            try
            {
                // While a wait is pending, ClickTimer is non-null, so further clicks start no
                // second task; only the mode flag can change during the window.
                if (ClickTimer == null)
                {
                    ClickMode = 1;
                    // The task is created cold and started explicitly below, so the field is
                    // assigned before the task body can run and clear it.
                    ClickTimer = new Task(() =>
                    {
                        //等待双击的时间
                        Thread.Sleep(500);
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                         {
                             if (ClickMode == 1)
                             {
                                 ItemClickLogic(args);
                             }
                             else
                             {
                                 ItemDoubleClickLogic(args);
                             }
                         });
                        // This is cleared on the pool thread only after Invoke has returned, so a
                        // click arriving while the handler runs is still ignored.
                        ClickTimer = null;
                    });
                    ClickTimer.Start();
                }
            }
            catch (ArgumentNullException ex)
            {
                ExceptionHandler.Handling(ex);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handling(ex);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Routes a confirmed single click to the opener for the node's type. Node types without an
        /// opener fall through to default and only get the focus handler.
        /// </summary>
        private void ItemClickLogic(object args)
        {
            RadRoutedEventArgs _e = args as RadRoutedEventArgs;
            RadTreeViewItem _item = (RadTreeViewItem)_e.OriginalSource;
            ProjectPojo projectPojo = (ProjectPojo)_item.DataContext;
            ProjectPojo.ProjectNodeType _projectNodeType = ((ProjectPojo)_item.DataContext).NodeType;

            switch (_projectNodeType)
            {
                case ProjectPojo.ProjectNodeType.Dataset:
                    DatasetTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Extdata:
                    ExtDataTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Workflow:
                    WorkflowTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.ExtWorkflow:
                    ExtWorkflowTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Asset:
                    ExtWorkflowPlotTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Result:
                    ResultWorkflowPlotTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Table:
                    ExtWorkflowTableTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Webpage:
                    ExtWorkflowWebpageTreeViewItem_Click(_item, _e);
                    break;
                default:
                    break;
            }
            // Passing true registers the handler for handled events too, so item_LostFocus still
            // runs although the click handlers mark their events handled.
            _item.AddHandler(RadTreeViewItem.LostFocusEvent, new RoutedEventHandler(item_LostFocus), true);
            _e.Handled = true;

        }

        /// <summary>
        /// Uses the same routing as ItemClickLogic. The double click differs only through
        /// ClickMode, which is 2 here, so the openers that check it also pin their pane.
        /// </summary>
        private void ItemDoubleClickLogic(object args)
        {
            RadRoutedEventArgs _e = args as RadRoutedEventArgs;
            RadTreeViewItem _item = (RadTreeViewItem)_e.OriginalSource;
            ProjectPojo.ProjectNodeType _projectNodeType = ((ProjectPojo)_item.DataContext).NodeType;

            switch (_projectNodeType)
            {
                case ProjectPojo.ProjectNodeType.Dataset:
                    DatasetTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Extdata:
                    ExtDataTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Workflow:
                    WorkflowTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.ExtWorkflow:
                    ExtWorkflowTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Asset:
                    ExtWorkflowPlotTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Result:
                    ResultWorkflowPlotTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Table:
                    ExtWorkflowTableTreeViewItem_Click(_item, _e);
                    break;
                case ProjectPojo.ProjectNodeType.Webpage:
                    ExtWorkflowWebpageTreeViewItem_Click(_item, _e);
                    break;
                default:
                    break;
            }
            _item.AddHandler(RadTreeViewItem.LostFocusEvent, new RoutedEventHandler(item_LostFocus), true);
            _e.Handled = true;
        }
        /// <summary>
        /// Does not open anything itself. It sets ClickMode to 2 so that the pending 500 ms task in
        /// ItemClickHandler takes the double-click path.
        /// </summary>
        private void ItemDoubleClickHandler(object args)
        {
            RoutedEventArgs e = (RoutedEventArgs)(args as RadRoutedEventArgs);
            RadTreeViewItem item = (RadTreeViewItem)e.OriginalSource;
            ProjectPojo.ProjectNodeType projectNodeType = ((ProjectPojo)item.DataContext).NodeType;
            ClickMode = 2;
            e.Handled = true;
        }

        /// <summary>
        /// Save routine behind toSaveProjectNode, run by autosave ticks and node edits. When the
        /// archive's XML validates, each root is passed to UpdateTreeView; a failed validation
        /// always offers recovery, while a failed update offers it only when a recovery copy
        /// exists.
        /// </summary>
        private void UpdateZipFile()
        {
            if (ProjectFileRecoveryHelper.ValidateXmlInMasproj(EnvironmentManager.ZipFilePath, EnvironmentManager.CurrentEnvironmentMode, false))
            {
                foreach (ProjectPojo item in ProjectItems)
                {
                    if (!_projectExplorerService.UpdateTreeView(item)
                        && File.Exists(Common.AllTempDirectory + ProjectFileRecoveryHelper.PathToMD5(EnvironmentManager.ZipFilePath)))
                    {
                        ShowRecoveryDialog();
                        return;
                    }
                }
            }
            else
            {
                ShowRecoveryDialog();
            }
        }

        /// <summary>
        /// Set while the recovery prompt is being shown so that repeated failures do not stack more
        /// prompts.
        /// </summary>
        private bool isShowingRecoveryDialog = false;
        /// <summary>
        /// May be called from the timer thread; the prompt is built and shown through
        /// UIDispatcher.Invoke. The guard flag is read before the dispatch and written inside it.
        /// </summary>
        private void ShowRecoveryDialog()
        {
            if (isShowingRecoveryDialog) return;

            DispatcherHelper.UIDispatcher.Invoke(delegate {
                isShowingRecoveryDialog = true;
                DialogParameters dialog = new DialogParameters
                {
                    Header = Translation._("错误"),
                    Content = Translation._("文件被损毁，是否恢复到最近保存状态？"),
                    OkButtonContent = Translation._("确定"),
                    CancelButtonContent = Translation._("取消"),
                    Closed = (object sender, WindowClosedEventArgs e) => {
                        // Accepting stops the autosave timer first, so no further save runs
                        // against the damaged archive, then restores the archive from the recovery
                        // copy and restarts the application on it.
                        if (e.DialogResult == true)
                        {
                            ProjectAutoSaveService.GetInstance().StopTimeTick();
                            ProjectFileRecoveryHelper.RecoveryMasproj(EnvironmentManager.ZipFilePath);
                            Main.Restart(EnvironmentManager.ZipFilePath);
                        }
                    },
                    Owner = Application.Current.MainWindow
                };
                try
                {
                    OpenConfirmDialog(dialog);
                }
                catch
                {
                    // If the prompt cannot be opened, another attempt is scheduled from a pool
                    // thread after 300 ms; the finally block has reset the flag by then, so that
                    // retry is not blocked.
                    Task.Run(() =>
                    {
                        Thread.Sleep(300);
                        ShowRecoveryDialog();
                    });
                }
                finally
                {
                    isShowingRecoveryDialog = false;
                }
            });
        }
        #endregion

        #region Outer call Methods
        /// <summary>
        /// Inserts newNode into parent.Child at index, which must lie in 0..Count or Insert throws
        /// ArgumentOutOfRangeException. A null node, parent or Child list returns false, but the
        /// save callback still runs.
        /// </summary>
        public static bool InsertProjectNode(ProjectPojo newNode, ProjectPojo parent, int index)
        {
            bool result = true;
            if (newNode == null || parent == null || parent.Child == null)
            {
                result = false;
            }
            else
            {
                parent.Child.Insert(index, newNode);
            }
            toSaveProjectNode.Invoke();
            return result;
        }
        /// <summary>
        /// Same checks and insertion as InsertProjectNode but without the save, for callers that
        /// batch several changes and save once through SaveProjectNodes.
        /// </summary>
        public static bool InsertProjectNodeWithoutSaveHandler(ProjectPojo newNode, ProjectPojo parent, int index)
        {
            bool result = true;
            if (newNode == null || parent == null || parent.Child == null)
            {
                result = false;
            }
            else
            {
                parent.Child.Insert(index, newNode);
            }
            return result;
        }
        /// <summary>
        /// Appends newNode to parent.Child and saves. Null arguments give false, and the save still
        /// runs.
        /// </summary>
        public static bool AddProjectNode(ProjectPojo newNode, ProjectPojo parent)
        {
            bool result = true;
            if (newNode == null || parent == null || parent.Child == null)
            {
                result = false;
            }
            else
            {
                parent.Child.Add(newNode);
            }
            toSaveProjectNode.Invoke();
            return result;
        }
        /// <summary>
        /// Appends without saving; callers must call SaveProjectNodes afterwards for the change to
        /// reach the archive.
        /// </summary>
        public static bool AddProjectNodeWithoutSaveHandler(ProjectPojo newNode, ProjectPojo parent)
        {
            bool result = true;
            if (newNode == null || parent == null || parent.Child == null)
            {
                result = false;
            }
            else
            {
                parent.Child.Add(newNode);
            }
            return result;
        }
        /// <summary>
        /// Same as InsertProjectNode: inserts at index (0..Count) and then saves.
        /// </summary>
        public static bool AddProjectNode(ProjectPojo newNode, ProjectPojo parent, int index)
        {
            bool result = true;
            if (newNode == null || parent == null || parent.Child == null)
            {
                result = false;
            }
            else
            {
                parent.Child.Insert(index, newNode);
            }
            toSaveProjectNode.Invoke();
            return result;
        }
        /// <summary>
        /// Removes the node from its parent's Child list and saves. Returns false when the node,
        /// its Parent or the Parent's Child list is null; the save callback runs in every case.
        /// </summary>
        public static bool DeleteProjectNode(ProjectPojo deleteNode)
        {
            bool result = true;
            if (deleteNode == null || deleteNode.Parent == null || deleteNode.Parent.Child == null)
            {
                result = false;
            }
            else
            {
                deleteNode.Parent.Child.Remove(deleteNode);
            }
            toSaveProjectNode.Invoke();
            return result;
        }
        /// <summary>
        /// Renames any node through the prompt dialog. The new name is read right after
        /// OpenPromptDialog returns, so this relies on the Closed callback having run by then.
        /// </summary>
        private void RenameHandler(object args)
        {
            ProjectPojo.ProjectNodeType _projectNodeType = ((ProjectPojo)args).NodeType;
            ProjectPojo projectPojo = (ProjectPojo)args;
            // These casts only check the runtime type: projectPojo keeps referring to the same
            // object, and a mismatch throws InvalidCastException.
            if (_projectNodeType == ProjectPojo.ProjectNodeType.Dataset)
            {
                projectPojo = (DatasetPojo)args;
            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.Asset)
            {
                projectPojo = (AssetPojo)args;
            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.Workflow)
            {
                projectPojo = (WorkflowPojo)args;
            }
            DialogParameters dialog = new DialogParameters
            {
                Header = Translation._("重命名"),
                Content = Translation._("名称将被更改为："),
                DefaultPromptResultValue = projectPojo.Name,
                DefaultFocusedButton = ResponseButton.Accept,
                OkButtonContent = Translation._("确定"),
                CancelButtonContent = Translation._("取消"),
                Closed = OnPromptClosed,
                Owner = Application.Current.MainWindow
            };
            CurrentJsonNewName = string.Empty;
            OpenPromptDialog(dialog);
            if (!string.IsNullOrEmpty(CurrentJsonNewName))
            {
                projectPojo.Name = CurrentJsonNewName;
                // The modify time is refreshed only when a non-empty name was entered; a cancelled
                // prompt leaves the node untouched.
                projectPojo.ModifyTime = LinqToXmlHelper.GetCurrentTime();

                if (projectPojo.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                {
                    // Open document tabs are renamed only in xlsx display mode: the Results
                    // workbook and the workflow's masjson, each only when its temp file exists.
                    if (GlobalOptions.SelectedWorkflowDisplayMode == "xlsx")
                    {
                        ResultsPojo workflowResultsPojo = (projectPojo as WorkflowPojo).Results;
                        string openDocumentFileNamePath = Common.AllTempDirectory + workflowResultsPojo.ID + "." + GlobalOptions.SelectedWorkflowDisplayMode;
                        if (File.Exists(openDocumentFileNamePath))
                        {
                            DocumentDispatcher.RenameDocumentHeader(openDocumentFileNamePath, projectPojo.Name);
                        }
                        string masjsonFileNamePath = Common.AllTempDirectory + projectPojo.ID + ".masjson";
                        if (File.Exists(masjsonFileNamePath))
                        {
                            DocumentDispatcher.RenameDocumentHeader(masjsonFileNamePath, projectPojo.Name);
                        }
                    }
                }
                if (projectPojo.NodeType == ProjectPojo.ProjectNodeType.Dataset)
                {
                    string openDocumentFileNamePath = Common.AllTempDirectory + projectPojo.ID + ".csv";
                    if (File.Exists(openDocumentFileNamePath))
                    {
                        DocumentDispatcher.RenameDocumentHeader(openDocumentFileNamePath, projectPojo.Name);
                    }
                }
                // The node change is persisted through the static save callback, which is this
                // tree's UpdateZipFile.
                SaveProjectNodes();
            }
        }

        /// <summary>
        /// Deletes a node and its archive entries according to its type. Datasets and workflows are
        /// kept when CheckPojoHasReferences finds users; assets, external data and tables are
        /// removed without that check.
        /// </summary>
        private void DeleteHandler(object args)
        {
            ProjectPojo.ProjectNodeType _projectNodeType = ((ProjectPojo)args).NodeType;
            ProjectPojo projectPojo = (ProjectPojo)args;
            if (_projectNodeType == ProjectPojo.ProjectNodeType.Dataset)
            {
                projectPojo = (DatasetPojo)args;
                // The reference check shows its own alert, so a referenced dataset is neither
                // deleted nor reported again here.
                if (!CheckPojoHasReferences(new string[] { projectPojo.ID }))
                {
                    List<string> deleteItemIds = new List<string>();
                    deleteItemIds.Add((projectPojo as DatasetPojo).ID + ".json");
                    deleteItemIds.Add((projectPojo as DatasetPojo).ID + ".csv");
                    foreach (string id in deleteItemIds)
                    {
                        ProjectHelper.GetInstance().Delete(EnvironmentManager.ZipFilePath, "data/", id);
                    }
                    DocumentDispatcher.CloseDocument(Common.AllTempDirectory + projectPojo.ID + ".csv");
                    DeleteProjectNode(projectPojo);
                }

            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.Asset)
            {
                projectPojo = (AssetPojo)args;
                string id = (projectPojo as AssetPojo).ID + ".json";
                ProjectHelper.GetInstance().Delete(EnvironmentManager.ZipFilePath, "data/", id);
                DeleteProjectNode(projectPojo);
            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.Workflow)
            {

                projectPojo = (WorkflowPojo)args;
                WorkflowPojo wfPojo = projectPojo as WorkflowPojo;

                // The workflow's own ID and the IDs of its Results children are all checked,
                // because other workflows may consume either of them as resources.
                List<string> data_idList = new List<string>();
                data_idList.Add(wfPojo.ID);
                foreach (ProjectPojo pojo in wfPojo.Results.Child)
                {
                    data_idList.Add(pojo.ID);
                }
                if (!CheckPojoHasReferences(data_idList.ToArray()))
                {
                    List<string> deleteItemIds = new List<string>();
                    deleteItemIds.Add((projectPojo as WorkflowPojo).ID + ".json");
                    deleteItemIds.Add((projectPojo as WorkflowPojo).ID + ".masjson");
                    deleteItemIds.Add((projectPojo as WorkflowPojo).Results.ID + ".html");
                    deleteItemIds.Add((projectPojo as WorkflowPojo).Results.ID + ".xlsx");

                    // Resources that no tree node carries are private copies made for this
                    // workflow (CopyHandler creates such copies), so their CSV and JSON entries
                    // are deleted along with it.
                    foreach (var item in wfPojo.ResourcesDic)
                    {
                        var dataresult = FindProjectPojoById(item.Value);
                        if (dataresult == null)
                        {
                            deleteItemIds.Add(item.Value + ".csv");
                            deleteItemIds.Add(item.Value + ".json");
                        }

                    }
                    // Child assets and results each store one JSON entry under their own ID.
                    foreach (ProjectPojo pojo in (projectPojo as WorkflowPojo).Child)
                    {
                        if (pojo.NodeType == ProjectPojo.ProjectNodeType.Asset)
                        {
                            AssetPojo assetsPojo = pojo as AssetPojo;
                            deleteItemIds.Add(assetsPojo.ID + ".json");
                        }
                        if (pojo.NodeType == ProjectPojo.ProjectNodeType.Result)
                        {
                            deleteItemIds.Add(pojo.ID + ".json");
                        }
                    }
                    // Open documents for the workflow and its results workbook are closed before
                    // their archive entries are deleted.
                    DocumentDispatcher.CloseDocument(Common.AllTempDirectory + (projectPojo as WorkflowPojo).ID + ".masjson");
                    DocumentDispatcher.CloseDocument(Common.AllTempDirectory + (projectPojo as WorkflowPojo).Results.ID + ".xlsx");
                    foreach (string id in deleteItemIds)
                    {
                        ProjectHelper.GetInstance().Delete(EnvironmentManager.ZipFilePath, "data/", id);
                    }
                    DeleteProjectNode(projectPojo);
                }
            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.Extdata)
            {
                // Only the .masdata sidecar next to the archive is deleted; the external data file
                // stays. An archive in C:\p and Name "pk.csv" give "C:\p/pk.masdata". File.Delete
                // does not throw when the file is absent.
                var path = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"/" + Path.GetFileNameWithoutExtension(projectPojo.Name) + ".masdata";
                File.Delete(path);
                DeleteProjectNode(projectPojo);
            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.Table)
            {
                // The table node's Parent must be an ExtWorkflowPojo whose TblList holds an entry
                // with the same ID; otherwise index ends at the list's Count and RemoveAt throws.
                TablePojo tblPojo = (TablePojo)projectPojo;
                ExtWorkflowPojo wfPojo = (ExtWorkflowPojo)tblPojo.Parent;
                List<TablePojo> tbllist = wfPojo.TblList;
                int index = 0;
                foreach (TablePojo tab in tbllist)
                {
                    if (tab.ID == tblPojo.ID)
                    {
                        break;
                    }
                    index++;
                }
                wfPojo.TblList.RemoveAt(index);
                DeleteProjectNode(projectPojo);
            }
        }
        /// <summary>
        /// Returns true, after an alert, when any of the IDs is in use. Users are collected from
        /// workflow resources in the tree and from module documents reported through the messenger;
        /// workflows A and B plus module M give the list "A", "B", "M".
        /// </summary>
        private bool CheckPojoHasReferences(string[] uuid)
        {
            WorkflowPojo[] wfPojos = GetWorflowPojosByResourceId(uuid);
            List<string> modelPojos = new List<string>();
            string message = "";
            if (wfPojos.Count() > 0)
            {
                for (int i = 0; i < wfPojos.Count(); i++)
                {
                    if (i != 0)
                    {
                        message += ", ";
                    }
                    // The verbatim interpolated string doubles its quote characters, so each name
                    // is wrapped in plain double quotes.
                    message += $@"""{wfPojos[i].Name}""";
                }
            }
            // Recipients of "GetReferenceModuleDoc" fill modelPojos during Send, so the list is
            // read right after the call.
            Messenger.Default.Send(new NotificationMessage<List<string>>(this, uuid, modelPojos, "GetReferenceModuleDoc"));
            if (modelPojos.Count > 0)
            {
                if (message != "")
                {
                    message += ", ";
                }
                for (int i = 0; i < modelPojos.Count(); i++)
                {
                    if (i != 0)
                    {
                        message += ", ";
                    }
                    message += $@"""{modelPojos[i]}""";
                }
            }
            if (!string.IsNullOrEmpty(message))
            {
                PopupAlertUI(string.Format(NGettext.Wpf.Translation._("当前文件或节点已在 {0} 中引用, 无法删除。"), message), "信息");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Duplicates a node under a new UUID, copying its archive entries through the temp folder.
        /// Assets, workflows and datasets are copied directly; external workflows open the
        /// copy-model dialog instead.
        /// </summary>
        private void CopyHandler(object args)
        {
            ProjectPojo.ProjectNodeType _projectNodeType = ((ProjectPojo)args).NodeType;
            ProjectPojo projectPojo = (ProjectPojo)args;
            ProjectPojo copyPojo = null;
            if (_projectNodeType == ProjectPojo.ProjectNodeType.Asset)
            {
                projectPojo = (AssetPojo)args;
                // The clone gets a fresh UUID, and the plot JSON is extracted to temp under that
                // UUID and then stored back into the archive with SavePlotFile, so the copy has
                // its own entry.
                copyPojo = (AssetPojo)((AssetPojo)projectPojo).CopySelf();
                string NewUuid = LinqToXmlHelper.GetNewUuid();
                copyPojo.ID = NewUuid;
                AssetPojo asset = projectPojo as AssetPojo;
                string filePath = "data/" + asset.ID + ".json";
                string outPath = Common.AllTempDirectory + "\\" + NewUuid + ".json";
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, filePath, outPath);
                ProjectHelper.GetInstance().SavePlotFile(EnvironmentManager.ZipFilePath, outPath, NewUuid);

                copyPojo.Name = projectPojo.Name + " - 副本";
                copyPojo.CreateTime = LinqToXmlHelper.GetCurrentTime();
                copyPojo.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                // AddProjectNode saves the tree before the copy is selected and opened in the plot
                // pane.
                AddProjectNode(copyPojo, projectPojo.Parent);
                copyPojo.Selected = true;
                Plots.OpenPlotFile(copyPojo.ID);

            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.Workflow)
            {
                // A new WorkflowPojo is built rather than cloned. Its JSON and masjson are copied
                // under the new UUID only when extraction produced a file.
                WorkflowPojo wfPojo = projectPojo as WorkflowPojo;
                projectPojo = (WorkflowPojo)args;
                string workflowNewUuid = LinqToXmlHelper.GetNewUuid();
                string resultNewUuid = LinqToXmlHelper.GetNewUuid();
                WorkflowPojo workflowPojo = new WorkflowPojo();
                copyPojo = workflowPojo;
                string filePath = "data/" + wfPojo.ID + ".json";
                string outPath = Common.AllTempDirectory + "\\" + workflowNewUuid + ".json";
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, filePath, outPath);
                if (File.Exists(outPath))
                {
                    ProjectHelper.GetInstance().SaveWorkflowFile(EnvironmentManager.ZipFilePath, outPath, workflowNewUuid, ".json");
                }
                string workflowResultFilePath = "data/" + wfPojo.ID + ".masjson";
                string workflowResultoutPath = Common.AllTempDirectory + "\\" + workflowNewUuid + ".masjson";
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, workflowResultFilePath, workflowResultoutPath);
                if (File.Exists(workflowResultoutPath))
                {
                    ProjectHelper.GetInstance().SaveWorkflowFile(EnvironmentManager.ZipFilePath, workflowResultoutPath, workflowNewUuid, ".masjson");
                }
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // Resources found in the tree stay shared and keep their IDs. Private ones (no
                // node) are copied under a fresh UUID each, and the new map points to those
                // copies, so deleting either workflow later leaves the other's data intact.
                foreach (var item in wfPojo.ResourcesDic)
                {
                    var dataresult = FindProjectPojoById(item.Value);
                    if (dataresult != null)
                    {
                        dic.Add(item.Key, item.Value);
                    }
                    else
                    {
                        string randomUuid = LinqToXmlHelper.GetNewUuid();

                        string data_csv_filePath = "data/" + item.Value + ".csv";
                        string data_json_filePath = "data/" + item.Value + ".json";
                        string data_csv_outPath = Common.AllTempDirectory + "\\" + randomUuid + ".csv";
                        string data_json_outPath = Common.AllTempDirectory + "\\" + randomUuid + ".json";
                        ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, data_csv_filePath, data_csv_outPath);
                        ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, data_json_filePath, data_json_outPath);
                        ProjectHelper.GetInstance().SaveWorkflowFile(EnvironmentManager.ZipFilePath, data_csv_outPath, randomUuid, ".csv");
                        ProjectHelper.GetInstance().SaveWorkflowFile(EnvironmentManager.ZipFilePath, data_json_outPath, randomUuid, ".json");
                        dic.Add(item.Key, randomUuid);
                    }
                }
                // The copy starts with an empty Results node under its own UUID. Algorithm and
                // Verification are taken from the original workflow, while Results.Verification is
                // not set here.
                ResultsPojo resultsPojo = new ResultsPojo();
                resultsPojo.Parent = workflowPojo;
                resultsPojo.ID = resultNewUuid;
                resultsPojo.CreateTime = LinqToXmlHelper.GetCurrentTime();
                resultsPojo.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                resultsPojo.Child = new ObservableCollection<ProjectPojo>();
                workflowPojo.Algorithm = wfPojo.Algorithm;
                workflowPojo.Verification = wfPojo.Verification;
                workflowPojo.ResourcesDic = dic;
                workflowPojo.Results = resultsPojo;
                workflowPojo.Child = new ObservableCollection<ProjectPojo>();
                workflowPojo.ID = workflowNewUuid;
                // CheckWorkFlowName is given the original name plus a translated copy suffix and
                // the whole tree, and its result becomes the copy's name.
                workflowPojo.Name = LinqToXmlHelper.CheckWorkFlowName(ProjectExplorer.ProjectItems, projectPojo.Name + " - " + Translation._("副本"));
                workflowPojo.CreateTime = LinqToXmlHelper.GetCurrentTime();
                workflowPojo.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                AddProjectNode(workflowPojo, projectPojo.Parent);
                workflowPojo.Selected = true;
                OpenWorkflowDocument(workflowPojo);
            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.Dataset)
            {
                // Copies the dataset's CSV and JSON under a new UUID, adds a node named through
                // CheckDatasetName, and opens the copied CSV from a fresh temp extraction.
                DatasetPojo pojo = projectPojo as DatasetPojo;
                string newDataSetuuid = LinqToXmlHelper.GetNewUuid();
                string data_csv_outPath = Common.AllTempDirectory + "\\" + newDataSetuuid + ".csv";
                string data_json_outPath = Common.AllTempDirectory + "\\" + newDataSetuuid + ".json";
                string data_csv_filePath = "data/" + pojo.ID + ".csv";
                string data_json_filePath = "data/" + pojo.ID + ".json";
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, data_csv_filePath, data_csv_outPath);
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, data_json_filePath, data_json_outPath);
                ProjectHelper.GetInstance().SaveDatasetFile(EnvironmentManager.ZipFilePath, data_csv_outPath, newDataSetuuid, ".csv");
                ProjectHelper.GetInstance().SaveDatasetFile(EnvironmentManager.ZipFilePath, data_json_outPath, newDataSetuuid, ".json");
                DatasetPojo datasetPojo = new DatasetPojo();
                copyPojo = datasetPojo;
                datasetPojo.ID = newDataSetuuid;
                datasetPojo.Name = LinqToXmlHelper.CheckDatasetName(ProjectExplorer.ProjectItems, pojo.Name);
                datasetPojo.Expanded = pojo.Expanded;
                datasetPojo.Selected = pojo.Selected;
                datasetPojo.Parent = pojo.Parent;
                datasetPojo.Assets = pojo.Assets;
                datasetPojo.Workspace = pojo.Workspace;
                datasetPojo.CreateTime = LinqToXmlHelper.GetCurrentTime();
                datasetPojo.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                AddProjectNode(datasetPojo, pojo.Parent);
                datasetPojo.Selected = true;
                var destFileName = Common.AllTempDirectory + datasetPojo.ID + ".csv";
                ProjectHelper.GetInstance().ExtractFile(
                    EnvironmentManager.ZipFilePath,
                    "data/" + datasetPojo.ID + ".csv",
                    destFileName);
                DocumentDispatcher.OpenDatasetFile(destFileName, datasetPojo);
            }
            else if (_projectNodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
            {
                // A missing model file ends the copy with no message. Otherwise the editor's
                // selected file and every default working directory point at the model's folder
                // before the copy dialog opens.
                ExtWorkflowPojo extWorkflowPojo = (ExtWorkflowPojo)projectPojo;
                string filePath = LinqToXmlHelper.GetFileFullPath(extWorkflowPojo.AbsPath, extWorkflowPojo.RelPath);
                if (!FileHelper.FileExists(filePath))
                {
                    return;
                }
                else
                {
                    Editor.SelectedFilePath = filePath;
                    EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = Path.GetDirectoryName(filePath);
                    Explorer.DefaultWorkingDirectory = Path.GetDirectoryName(filePath);
                    GlobalOptions.DefaultWorkingDirectory = Path.GetDirectoryName(filePath);
                }
                CopyModel view = new CopyModel();
                DialogWindow dialog = new DialogWindow();
                dialog.WindowHeight = 311;
                dialog.WindowWidth = 487;
                dialog.HideMaximizeButton = true;
                dialog.HideMinimizeButton = true;
                dialog.WindowHeader = NGettext.Wpf.Translation._("复制模型");
                dialog.WindowContent = view;
                dialog.CanResize = ResizeMode.NoResize;
                this.OpenWindow(dialog);
            }
        }
        /// <summary>
        /// Removes each node from its parent in list order. At the first null node or missing
        /// parent list it stops and returns false, keeping the removals already done; one save runs
        /// afterwards in either case.
        /// </summary>
        public static bool DeleteProjectNodes(List<ProjectPojo> deleteNodes)
        {
            bool result = true;
            foreach (ProjectPojo deleteNode in deleteNodes)
            {
                if (deleteNode == null || deleteNode.Parent == null || deleteNode.Parent.Child == null)
                {
                    result = false;
                    break;
                }
                else
                {
                    deleteNode.Parent.Child.Remove(deleteNode);
                }
            }
            toSaveProjectNode.Invoke();
            return result;
        }
        /// <summary>
        /// Null-checked entry point to the save callback, so it can be called before any instance
        /// has registered one.
        /// </summary>
        public static void SaveProjectNodes()
        {
            if (toSaveProjectNode != null)
            {
                toSaveProjectNode.Invoke();
            }
        }
        #endregion
        #region Other Methods


        /// <summary>
        /// The dialog is built inside UIDispatcher.Invoke, so it is created on the UI thread
        /// whichever thread the command runs on.
        /// </summary>
        private void CreatePlotHandler(object args)
        {
            ExtWorkflowPojo extWorkflow = args as ExtWorkflowPojo;
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                Views.GraphBuilder view = new Views.GraphBuilder(extWorkflow);
                DialogWindow dialog = new DialogWindow();
                dialog.WindowHeight = 550;
                dialog.WindowWidth = 610;
                dialog.HideMaximizeButton = true;
                dialog.HideMinimizeButton = true;
                dialog.WindowHeader = NGettext.Wpf.Translation._("作图");
                dialog.WindowContent = view;
                dialog.CanResize = ResizeMode.NoResize;
                this.OpenWindow(dialog);
            });
        }
        /// <summary>
        /// Finds Workflow nodes under each root's Workflows groups whose ResourcesDic values
        /// contain any of the IDs. A workflow that references several of the IDs is added once per
        /// match.
        /// </summary>
        public WorkflowPojo[] GetWorflowPojosByResourceId(string[] data_id)
        {
            List<WorkflowPojo> result = new List<WorkflowPojo>();
            foreach (ProjectPojo projectPojo in ProjectItems)
            {
                foreach (ProjectPojo pojo in projectPojo.Child)
                {
                    if (pojo.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        foreach (ProjectPojo pojo1 in pojo.Child)
                        {
                            if (pojo1.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                            {
                                WorkflowPojo workflowPojo = pojo1 as WorkflowPojo;
                                foreach (string s in data_id)
                                {
                                    if (workflowPojo.ResourcesDic.Values.Contains(s))
                                    {
                                        result.Add(workflowPojo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// Searches only the direct Dataset children of each root's Datas groups and returns the
        /// first with a matching ID, or null.
        /// </summary>
        public DatasetPojo FindDatasetPojoById(string data_id)
        {
            foreach (ProjectPojo projectPojo in ProjectItems)
            {
                foreach (ProjectPojo pojo in projectPojo.Child)
                {
                    if (pojo.NodeType == ProjectPojo.ProjectNodeType.Datas)
                    {
                        foreach (ProjectPojo pojo1 in pojo.Child)
                        {
                            if (pojo1.NodeType == ProjectPojo.ProjectNodeType.Dataset
                                && pojo1.ID == data_id)
                            {
                                return (DatasetPojo)pojo1;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Extracts "&lt;ID&gt;.masjson" into the temp folder and opens it as a module document
        /// with the node as context. When extraction produced no file, a null path is passed
        /// instead.
        /// </summary>
        private void OpenWorkflowDocument(WorkflowPojo pojo)
        {
            string filePath = null;
            string fileName = pojo.ID + ".masjson";
            filePath = Common.AllTempDirectory + fileName;
            ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + fileName, filePath);
            if (!File.Exists(filePath))
            {
                filePath = null;
            }
            DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Module, "EditorGroupArea", filePath, new object[] { pojo });
        }
        /// <summary>
        /// Looks only at direct children of Workflows groups and returns the first Workflow node
        /// with a matching ID, or null.
        /// </summary>
        public ProjectPojo FindWorkflowPojoById(string workflow_id)
        {
            foreach (ProjectPojo projectPojo in ProjectItems)
            {
                foreach (ProjectPojo pojo in projectPojo.Child)
                {
                    if (pojo.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        foreach (ProjectPojo pojo1 in pojo.Child)
                        {
                            if (pojo1.NodeType == ProjectPojo.ProjectNodeType.Workflow
                                && pojo1.ID == workflow_id)
                            {
                                return pojo1;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Depth-first search over every root, stopping at the first hit. For a Workflow node, a
        /// match on its Results ID returns the workflow itself.
        /// </summary>
        public ProjectPojo FindProjectPojoById(string id)
        {
            ProjectPojo tpj = null;
            foreach (ProjectPojo pj in ProjectItems)
            {
                FindProjectPojo(pj, id, ref tpj);
                if (tpj != null) { break; }
            }
            return tpj;
        }

        /// <summary>
        /// Recursive helper that writes the result through outPojo; callers start with it null and
        /// stop as soon as it is set.
        /// </summary>
        private void FindProjectPojo(ProjectPojo source, string id, ref ProjectPojo outPojo)
        {
            if (source.ID != id && source.Child != null)
            {
                if (source.NodeType == ProjectPojo.ProjectNodeType.Workflow
                    && ((WorkflowPojo)source).Results.ID == id)
                {
                    outPojo = source;
                    return;
                }
                foreach (ProjectPojo pj in source.Child)
                {
                    FindProjectPojo(pj, id, ref outPojo);
                    if (outPojo != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                outPojo = source;
            }
        }
        /// <summary>
        /// Returns the workflow whose Results node has the given ID. GetWorkflowVerification uses
        /// it to spot resources that are another workflow's results.
        /// </summary>
        public ProjectPojo FindWorkflowPojoByResultsId(string resultId)
        {
            foreach (ProjectPojo projectPojo in ProjectItems)
            {
                foreach (ProjectPojo pojo in projectPojo.Child)
                {
                    if (pojo.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        foreach (ProjectPojo pojo1 in pojo.Child)
                        {
                            if (pojo1.NodeType == ProjectPojo.ProjectNodeType.Workflow
                                && (pojo1 as WorkflowPojo).Results.ID == resultId)
                            {
                                return pojo1;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Exports a workflow's results workbook by copying "data/&lt;ResultsID&gt;.xlsx" straight
        /// from the archive to the chosen file. The save dialog proposes the workflow's name.
        /// </summary>
        private void ExportResultHandler(object args)
        {
            WorkflowPojo workflow = args as WorkflowPojo;
            if (workflow.Results == null)
                return;

            Action exportHandle = () => {
                string fileName = workflow.Results.ID + ".xlsx";
                string filter = "Xlsx Files (*.xlsx)|*.xlsx";
                SaveFileDialog saveFileDialog = DialogHelper.GetInstance().SaveFileDialog(filter);

                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    // Only the first export of this instance sets an initial folder: in project
                    // mode an "export" folder next to the archive when it exists, otherwise the
                    // default working directory. Later exports leave the dialog's default.
                    if (_isFirstExport)
                    {
                        var exportPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"\export";
                        if (Directory.Exists(exportPath))
                            saveFileDialog.InitialDirectory = exportPath;
                        else
                            saveFileDialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                        _isFirstExport = false;
                    }
                }
                else
                {
                    if (_isFirstExport)
                    {
                        saveFileDialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                        _isFirstExport = false;
                    }
                }
                saveFileDialog.FileName = workflow.Name + ".xlsx";
                if (saveFileDialog.ShowDialog() == false)
                {
                    return;
                }
                else
                {
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + fileName, saveFileDialog.FileName);
                }
            };

            // When the workflow's Verification differs from the one stored with its results, the
            // export runs only after the user confirms in the Closed callback.
            if (workflow.Verification != workflow.Results.Verification)
            {
                DialogParameters dialog = new DialogParameters
                {
                    Header = Translation._("信息"),
                    Content = Translation._("该数据结果与原始数据或参数设置不符，是否仍要导出？"),
                    Owner = Application.Current.MainWindow,
                    Closed = (sender, e) => {
                        if (e.DialogResult == true)
                        {
                            exportHandle();
                        }
                    }
                };
                OpenConfirmDialog(dialog);
            }
            else
            {
                exportHandle();
            }


        }
        /// <summary>
        /// Cleared by the first export, so the initial folder is chosen only once per instance.
        /// </summary>
        private bool _isFirstExport = true;
        /// <summary>
        /// 1 for a single click, 2 once ItemDoubleClickHandler has run during the pending click
        /// wait. It is set back to 1 only when the next click wait starts.
        /// </summary>
        private int ClickMode = 1;
        /// <summary>
        /// Pending 500 ms click task; non-null while a click is waiting to be classified.
        /// </summary>
        private Task ClickTimer;

        /// <summary>
        /// Collapses every child of each Workflows group; the group nodes themselves keep their
        /// expanded state.
        /// </summary>
        private void PutawayHandler()
        {
            foreach (ProjectPojo projectPojo in ProjectItems)
            {
                foreach (ProjectPojo pojo in projectPojo.Child)
                {
                    if (pojo.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        foreach (ProjectPojo pojo1 in pojo.Child)
                        {
                            pojo1.Expanded = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Expands every item of the RadTreeView passed as the command parameter; a null parameter
        /// does nothing.
        /// </summary>
        private void PutexpendHandler(object args)
        {
            if (args != null)
            { (args as RadTreeView).ExpandAll(); };
        }

        /// <summary>
        /// Asks whether to drop a node whose file is gone. Accepting removes the node through
        /// DeleteProjectNode, which also saves the tree.
        /// </summary>
        private void ShowFileNotExistConfrimMessage(ProjectPojo pojo)
        {
            if (PopupConfirmUI(NGettext.Wpf.Translation._("该文件路径不存在，是否删除对应记录？"), "信息"))
            {
                DeleteProjectNode(pojo);
            }
        }
        /// <summary>
        /// Recomputes verification for all users of uuid on a pool thread and then saves the tree
        /// once the walk finishes.
        /// </summary>
        public void UpdateReferencePojoVerifcationById(string uuid)
        {
            Task.Run(() => {
                UpdateRefrencePojoVerifactionByIdSync(uuid);
                SaveProjectNodes();
            });
        }

        /// <summary>
        /// For each workflow that uses uuid, recomputes its hash, refreshes it and its children,
        /// then recurses on each of its result IDs so that workflows consuming those results are
        /// updated in turn.
        /// </summary>
        public void UpdateRefrencePojoVerifactionByIdSync(string uuid)
        {
            WorkflowPojo[] workflowPojoArray = ProjectExplorer.GetWorflowPojosByResourceId(new string[] { uuid });

            foreach (WorkflowPojo pojo in workflowPojoArray)
            {
                string workflowId = pojo.ID;
                string verification = GetWorkflowVerification(workflowId, pojo.ResourcesDic);
                pojo.Verification = verification;
                pojo.RefreshSelf();
                foreach (ProjectPojo itempojo in pojo.Child)
                {
                    itempojo.RefreshSelf();
                }
                foreach (ProjectPojo item in pojo.Results.Child)
                {
                    UpdateRefrencePojoVerifactionByIdSync(item.ID);
                }
            }
        }

        /// <summary>
        /// Builds a verification hash from the MD5 of the workflow's masjson, then for each
        /// resource its data file, its JSON and, when the resource is another workflow's results,
        /// that workflow's Verification. The parts are concatenated in that order and hashed again,
        /// and files missing from the archive are skipped.
        /// </summary>
        public string GetWorkflowVerification(string workflowId, Dictionary<string, string> resourcesDic)
        {
            List<string> hashMd5List = new List<string>();
            string dataFileNameWithExtension = $"{workflowId}.masjson";
            string dataDirectQueryMasterFileNamedDataOutPath = Common.AllTempDirectory + dataFileNameWithExtension;
            ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + dataFileNameWithExtension, dataDirectQueryMasterFileNamedDataOutPath);
            if (File.Exists(dataDirectQueryMasterFileNamedDataOutPath))
            {
                hashMd5List.Add(MD5Helper.GetFileMD5Hash(dataDirectQueryMasterFileNamedDataOutPath));
            }
            foreach (var item in resourcesDic)
            {
                string idWithoutExtensiom = item.Value;
                string actualFileName;
                // A plain ID names a dataset CSV; an ID with "@" names a workbook, so "r1@2" reads
                // "r1.xlsx" and "r1.json".
                if (!item.Value.Contains('@'))
                {
                    actualFileName = $"{idWithoutExtensiom}.csv";
                }
                else
                {
                    idWithoutExtensiom = item.Value.Split('@').FirstOrDefault();
                    actualFileName = $"{idWithoutExtensiom}.xlsx";
                }
                string dataFilePath = Common.AllTempDirectory + actualFileName;
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + actualFileName, dataFilePath);
                if (File.Exists(dataFilePath))
                {
                    hashMd5List.Add(MD5Helper.GetFileMD5Hash(dataFilePath));
                }
                string jsonFileName = $"{idWithoutExtensiom}.json";
                string jsonFilePath = Common.AllTempDirectory + jsonFileName;
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + jsonFileName, jsonFilePath);
                if (File.Exists(jsonFilePath))
                {
                    hashMd5List.Add(MD5Helper.GetFileMD5Hash(jsonFilePath));
                }
                // Chaining the producing workflow's Verification means that a change upstream
                // changes this hash even when the extracted files are identical.
                WorkflowPojo shareWorkflowPojo = FindWorkflowPojoByResultsId(idWithoutExtensiom) as WorkflowPojo;
                if (shareWorkflowPojo != null)
                {
                    hashMd5List.Add(shareWorkflowPojo.Verification);
                }
            }
            string allVerificationContent = string.Empty;
            for (int i = 0, li = hashMd5List.Count; i < li; i++)
            {
                allVerificationContent += hashMd5List[i];
            }
            return MD5Helper.GetStringMD5Hash(allVerificationContent);
        }


        #endregion
    }
}
