/*
 * Loads run-record rows from the injected IPsNRunRecordsService into ModelItems for a grid, and
 * reloads them on request or when another view model sends a "RefreshRunRecord" notification.
 * Selecting rows opens the matching .mod file from the folder of EnvironmentManager.ZipFilePath in
 * the editor, and the row's report, a default page or a plot in the output area. Commands create a
 * new model file, copy a model through a dialog, or start PsN work, either by sending an execute
 * command over the messenger or by preparing the Modules dialog. Most handlers first write shared
 * static state of other panes, such as working directories, pane flags and Modules choices, and
 * then open windows, so the order of those assignments matters. On each reload, and when a single
 * selected row has a report, UpdateExtWorkflowItem copies the record's statistics into the
 * matching workflow node of the project explorer tree and rebuilds its summary text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Utilities.Exceptions;
using DravoLio.Utilities.Helpers;
using NGettext.Wpf;
using DocType = DravoLio.ViewModels.DocumentViewModelBase.DocumentType;
using System.IO;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Rows in ModelItems come from the injected service; this class arranges them and drives the
    /// panes and dialogs around them.
    /// </summary>
    public class PsNRunRecordsViewModel : ViewModelBase
    {
        #region Fields, Properties

        /// <summary>
        /// Supplies records, model file paths and the highest model number. It is assigned in the
        /// constructor before Init, which already calls it.
        /// </summary>
        private readonly IPsNRunRecordsService _psNRunRecordsService;

        #region Commands

        /// <summary>
        /// Bound to the parameterless AutoRefreshRecordsHandler, so a reload rebuilds the whole
        /// list from GetModelList.
        /// </summary>
        public RelayCommand ReloadCommand { get; set; }

        /// <summary>
        /// AddCopyModelHandler casts its parameter to RadGridView and needs it to be the grid;
        /// AddNewModelHandler ignores its parameter.
        /// </summary>
        public RelayCommand<object> AddNewModelCommand { get; set; }
        public RelayCommand<object> AddCopyModelCommand { get; set; }

        /// <summary>
        /// The three PsN commands start work differently: execute sends one command string for the
        /// whole grid selection, while the other two open the Modules dialog for SelectedModelItem
        /// only.
        /// </summary>
        public RelayCommand<object> PsnExecuteCommand { get; set; }
        public RelayCommand<object> PsnVpcExecuteCommand { get; set; }
        public RelayCommand<object> PsnBootstrapExecuteCommand { get; set; }

        /// <summary>
        /// The parameter must be the grid's SelectionChangeEventArgs, whose OriginalSource is the
        /// RadGridView.
        /// </summary>
        public RelayCommand<object> SelectionChangedCommand { get; set; }

        #endregion Commands

        /// <summary>
        /// Read by AddCopyModelHandler after the copy dialog returns. This class only reads it, and
        /// only a true value adds the copied row.
        /// </summary>
        public bool PressOKFlag { get; set; }

        #region Run Records List

        /// <summary>
        /// True only while exactly one grid row is selected; SelectionChangedHandler sets it to
        /// false for zero or several rows.
        /// </summary>
        private bool _selectedMultipleLineEnabled;
        public bool SelectedMultipleLineEnabled
        {
            get
            {
                return _selectedMultipleLineEnabled;
            }
            set
            {
                if (_selectedMultipleLineEnabled != value)
                {
                    _selectedMultipleLineEnabled = value;
                    OnPropertyChanged("SelectedMultipleLineEnabled");
                }
            }
        }

        /// <summary>
        /// The refresh methods clear and refill this same instance rather than replacing it, so the
        /// grid follows the collection's own change events.
        /// </summary>
        private ObservableCollection<RunRecordsDataPojo> _modelItems;

        public ObservableCollection<RunRecordsDataPojo> ModelItems 
        {
            get 
            { 
                return _modelItems; 
            }
            set 
            {
                if (_modelItems != value)
                {
                    _modelItems = value;
                    OnPropertyChanged("ModelItems");
                }            
            }
        }

        /// <summary>
        /// The row last picked through the grid. PsnVpcExecuteHandler and PsnBoostrapExecuteHandler
        /// work on it and stop when it is null.
        /// </summary>
        private RunRecordsDataPojo _selectedModelItem;

        public RunRecordsDataPojo SelectedModelItem
        {
            get
            {
                return _selectedModelItem;
            }
            set
            {
                if (_selectedModelItem != value)
                {
                    _selectedModelItem = value;
                    OnPropertyChanged("SelectedModelItem");
                }
            }
        }

        /// <summary>
        /// Writes the backing fields directly, without change notifications, because it runs inside
        /// the constructor. Rows are loaded only in project mode; in any other mode the grid starts
        /// empty.
        /// </summary>
        private void Init()
        {
            _selectedMultipleLineEnabled = false;
            _modelItems = new ObservableCollection<RunRecordsDataPojo>();

            // For the zh-CN interface language the Telerik grid gets the application's grid view
            // resource manager, so its built-in texts follow that language. Other languages keep
            // the existing manager.
            if (EnvironmentManager.DravolioEnvironment.CurrrentLanguage.Equals("zh-CN"))
            {
                LocalizationManager.Manager = new LocalizationManager
                {
                    ResourceManager = Startup.Localization.Languages.GridView.GridViewResources.ResourceManager
                };
            }

            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                try
                {
                    // A failure in the service goes to ExceptionHandler and keeps any rows already
                    // added, and construction continues. An empty result leaves the grid empty.
                    List<RunRecordsDataPojo> recordItems = _psNRunRecordsService.InitPsNRunrecord();
                    if (recordItems.Count > 0)
                    {
                        foreach (var item in recordItems)
                        {
                            _modelItems.Add(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.Handling(ex);
                }
            }
        }

        #endregion Run Records List

        #region New Model

        
        /// <summary>
        /// Carries the prompt result of the new-model dialog. AddNewModelHandler clears it,
        /// OnPromptClosed fills it, and a non-empty value afterwards means a file should be
        /// created.
        /// </summary>
        private string _newModelNumber;

        public string NewModelNumber
        {
            get
            {
                return _newModelNumber;
            }
            set
            {
                if (_newModelNumber != value)
                {
                    _newModelNumber = value;
                    OnPropertyChanged("NewModelNumber");
                }
            }
        }
        #endregion New Model

        #region Run Record List Pane Management

        /// <summary>
        /// Set to true by a refresh notification so that the run-record pane is brought forward
        /// before the list reloads.
        /// </summary>
        private bool _runRecordPaneSelected;

        public bool RunRecordPaneSelected
        {
            get
            {
                return _runRecordPaneSelected;
            }
            set
            {
                if (_runRecordPaneSelected != value)
                {
                    _runRecordPaneSelected = value;
                    OnPropertyChanged("RunRecordPaneSelected");
                }
            }
        }

        #endregion Run Record List Pane Management

        #endregion Fields, Properties

        #region Constructor, Initialization

        /// <summary>
        /// The service is stored first because Init calls it. Commands and the messenger
        /// registration follow, so the refresh handler they reach finds ModelItems already created.
        /// </summary>
        public PsNRunRecordsViewModel(IPsNRunRecordsService psNRunRecordsService)
        {
            _psNRunRecordsService = psNRunRecordsService;

            Init();
            InitCommands();
            InitMessages();
        }

        private void InitCommands()
        {
            ReloadCommand = new RelayCommand(AutoRefreshRecordsHandler);

            AddNewModelCommand = new RelayCommand<object>(AddNewModelHandler);
            AddCopyModelCommand = new RelayCommand<object>(AddCopyModelHandler);

            PsnExecuteCommand = new RelayCommand<object>((x) => PsnExecuteHandler(x));
            PsnVpcExecuteCommand = new RelayCommand<object>((x) => PsnVpcExecuteHandler(x));
            PsnBootstrapExecuteCommand = new RelayCommand<object>((x) => PsnBoostrapExecuteHandler(x));

            SelectionChangedCommand = new RelayCommand<object>((x) => SelectionChangedHandler(x));
        }

        /// <summary>
        /// Listen message from other ViewModels.
        /// </summary>
        private void InitMessages()
        {
            // Receives every NotificationMessage<string> sent without a token, including the
            // messages this instance sends itself. NotificationMessageReceived filters them by
            // their notification text.
            Messenger.Default.Register<NotificationMessage<string>>(this, NotificationMessageReceived);
        }

        private void NotificationMessageReceived(NotificationMessage<string> msg)
        {
            // Refresh requests are acted on only in project mode. The work is queued on the UI
            // dispatcher, where it waits 1.5 seconds, then selects the run-record pane and reloads
            // every row.
            if (msg.Notification == "RefreshRunRecord" && EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    Thread.Sleep(1500);
                    RunRecordPaneSelected = true;
                    AutoRefreshRecordsHandler();
                });
            }
            // Sent by ConsoleViewModel when the run record pane is activated: the folder of the
            // project archive becomes the working directory, as for the runs started from here.
            if (msg.Notification == "SetPsNRunTableDirectory" && EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                Explorer.DefaultWorkingDirectory = msg.Content;
                GlobalOptions.DefaultWorkingDirectory = msg.Content;
            }
        }
        #endregion Constructor, Initialization

        #region Handlers

        #region Grid View Handlers <New Model>

        /// <summary>
        /// Asks for a model name, creates the .mod file beside the project archive, opens it and
        /// appends a row. The suggested name is "run" plus one more than the service's highest
        /// number: if GetMaxModelNoIndex returns 7, the prompt offers run8.
        /// </summary>
        private void AddNewModelHandler(object args)
        {
            Content.FilePaneSelected = true;

            int maxNumber = _psNRunRecordsService.GetMaxModelNoIndex();

            DialogParameters parameters = new DialogParameters()
            {
                Header = Translation._("新建模型文件"),
                Content = Translation._("模型编号 (without .mod)："),
                DefaultPromptResultValue = "run" + (maxNumber + 1).ToString(),
                DefaultFocusedButton = ResponseButton.Accept,
                CancelButtonContent = Translation._("取消"),
                OkButtonContent = Translation._("新建模型"),
                Closed = OnPromptClosed,
                Owner = Application.Current.MainWindow
            };
            // Cleared before the prompt opens. A cancelled or blank prompt, for which
            // OnPromptClosed keeps the old value, therefore creates nothing.
            NewModelNumber = string.Empty;
            // The lines below read NewModelNumber, so they rely on the prompt having closed, and
            // OnPromptClosed having run, by the time this call returns.
            OpenPromptDialog(parameters);

            if (!string.IsNullOrEmpty(NewModelNumber))
            {
                string fileName = NewModelNumber + ".mod";

                // The file goes into the archive's folder; for example, an archive proj\p.zip with
                // the name run8 gives proj\run8.mod. The name is used as typed, with ".mod"
                // appended.
                string newModFile = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + fileName;
                FileHelper.Create(newModFile);

                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    DocumentDispatcher.OpenDocument(newModFile, null);
                });

                // The service builds the row from the old maximum, the current row count and the
                // chosen name. A null result adds no row, even though the file has already been
                // created and opened.
                RunRecordsDataPojo newRow = _psNRunRecordsService.AddNewModel(maxNumber, ModelItems.Count, NewModelNumber);
                if (newRow != null)
                {
                    newRow.IsSelected = true;
                    ModelItems.Add(newRow);
                }
            }
        }

        #endregion Grid View Handlers <New Model>

        #region Grid View Handlers <Copy Model>

        /// <summary>
        /// Copies the one selected model through the CopyModel dialog and inserts the new row at
        /// the position the service picks. With zero or several selected rows nothing happens.
        /// </summary>
        private void AddCopyModelHandler(object args)
        {
            RadGridView gridView = args as RadGridView;

            if (gridView.SelectedItems.Count == 1)
            {
                // The source row's container is fetched before the dialog opens so that it can be
                // deselected once the copy is shown.
                GridViewRow row = gridView.GetRowForItem(gridView.SelectedItems[0]);

                RunRecordsDataPojo baseOnModel = gridView.SelectedItems[0] as RunRecordsDataPojo;

                string sourceModFilePath = _psNRunRecordsService.GetModelFilePath(baseOnModel);

                // A record without a model file path stops the copy before any dialog opens.
                if (string.IsNullOrEmpty(sourceModFilePath))
                {
                    return;
                }

                // The source model path and both working directories, set to the archive's folder,
                // are in place before the copy dialog is built and opened.
                Editor.SelectedFilePath = sourceModFilePath;
                Explorer.DefaultWorkingDirectory = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);
                GlobalOptions.DefaultWorkingDirectory = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);

                CopyModel copyModelWindow = new CopyModel();
                DialogWindow window = new DialogWindow();
                window.WindowHeight = 311;
                window.WindowWidth = 487;
                window.HideMaximizeButton = true;
                window.HideMinimizeButton = true;
                window.WindowHeader = Translation._("复制模型");
                window.WindowContent = copyModelWindow;
                window.CanResize = ResizeMode.NoResize;
                OpenWindow(window);

                // Only a confirmed dialog adds a row. The new model number is read from the
                // CopyModelViewModel behind the dialog view.
                if (PressOKFlag)
                {
                    CopyModelViewModel copyModelViewModel = copyModelWindow.DataContext as CopyModelViewModel;

                    try
                    {
                        RunRecordsDataPojo newRow = _psNRunRecordsService.AddCopyModel(copyModelViewModel.NewModelNo, baseOnModel);
                        // RowIndex must lie between 0 and the current row count. Otherwise Insert
                        // throws, the catch below reports the error, and no row is added.
                        ModelItems.Insert(newRow.RowIndex, newRow);
                        row.IsSelected = false;
                        // UpdateLayout makes the grid create a row container for the inserted
                        // item, so GetRowForItem can find it and the selection can move from the
                        // source row to the copy.
                        gridView.UpdateLayout();
                        GridViewRow row2 = gridView.GetRowForItem(newRow);
                        row2.IsSelected = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.Handling(ex);
                    }
                }
            }
        }

        #endregion Grid View Handlers <Copy Model>

        #region Grid View Handlers <PSN Execute/VPC/Boostrap>

        /// <summary>
        /// Builds one execute command from the names of all selected rows and sends it with the
        /// notification "PsnExecute". For example, rows run1 and run2 give "execute run1.mod
        /// run2.mod ", with a trailing space.
        /// </summary>
        private void PsnExecuteHandler(object args)
        {
            RadGridView row = args as RadGridView;

            StringBuilder selectedModelFiles = new StringBuilder();
            foreach (var item in row.SelectedItems)
            {
                RunRecordsDataPojo dataItem = item as RunRecordsDataPojo;

                selectedModelFiles.Append(dataItem.Name + ".mod ");
            }

            // The command holds bare .mod names, so both working directories are set to the
            // archive's folder, where these model files are created and opened from.
            Explorer.DefaultWorkingDirectory = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);
            GlobalOptions.DefaultWorkingDirectory = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);

            Footer.IsBusy = true;
            Footer.BusyContent = Translation._("执行当前脚本");

            string command = "execute " + selectedModelFiles.ToString();

            // This instance also receives the message through its own registration, but
            // NotificationMessageReceived ignores the "PsnExecute" text.
            Messenger.Default.Send(
            new NotificationMessage<string>(
            this,
            command,
            "PsnExecute"));

            Terminal.TerminalPaneSelected = true;

            // The list is reloaded right after the command is sent, so the rows reflect the files
            // as they are at that moment.
            AutoRefreshRecordsHandler();
        }

        /// <summary>
        /// Called from a menu item inside a split button: args must be a RadRoutedEventArgs whose
        /// Source is a RadMenuItem. It closes the drop-down, then prepares the Modules dialog for
        /// the selected model with sub-module "0" and opens it.
        /// </summary>
        private void PsnVpcExecuteHandler(object args)
        {
            RadSplitButton button = ((args as RadRoutedEventArgs).Source as RadMenuItem).ParentOfType<RadSplitButton>();

            if (button != null)
            {
                button.IsOpen = false;
            }

            // The drop-down closes even when no record is selected; only after that does the
            // handler stop.
            if (SelectedModelItem == null)
            {
                return;
            }

            string selectedModFilePath = _psNRunRecordsService.GetModelFilePath(SelectedModelItem);

            Modules.SelectedFileName = Path.GetFileName(selectedModFilePath);
            Modules.SelectedFilePath = selectedModFilePath;
            Modules.OutputRunrecordMode = 1;

            // Unlike the execute and copy paths, this path clears both working directories to
            // empty strings before the dialog opens.
            Explorer.DefaultWorkingDirectory = "";
            GlobalOptions.DefaultWorkingDirectory = "";

            // The module index depends only on WfnEnabled: "1" when it is on and "0" when it is
            // off. The bootstrap handler makes the same choice.
            if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
            {
                Modules.SelectedModuleIndex = "1";
            }
            else
            {
                Modules.SelectedModuleIndex = "0";
            }

            Modules.SelectedSubModuleIndex = "0";

            Modules nonmemWindow = new Modules();

            DialogWindow window = new DialogWindow();
            window.CanResize = ResizeMode.NoResize;
            window.WindowHeader = Translation._("NONMEM 命令行工具");
            window.WindowContent = nonmemWindow;
            OpenWindow(window);

            // After the dialog call returns, the plot and terminal panes are selected and the
            // editor's workflow item is updated for the same model file.
            Output.PlotPaneSelected = true;
            Terminal.TerminalPaneSelected = true;

            Editor.UpdateExtWorkflowItem(selectedModFilePath);
        }

        /// <summary>
        /// Follows PsnVpcExecuteHandler up to the module choice. After the dialog it selects only
        /// the terminal pane and does not update the editor's workflow item.
        /// </summary>
        private void PsnBoostrapExecuteHandler(object args)
        {
            RadSplitButton button = ((args as RadRoutedEventArgs).Source as RadMenuItem).ParentOfType<RadSplitButton>();

            if (button != null)
            {
                button.IsOpen = false;
            }

            if (SelectedModelItem == null)
            {
                return;
            }

            string selectedModFilePath = _psNRunRecordsService.GetModelFilePath(SelectedModelItem);

            Modules.SelectedFileName = Path.GetFileName(selectedModFilePath);
            Modules.SelectedFilePath = selectedModFilePath;
            Modules.OutputRunrecordMode = 1;

            // The bootstrap path uses the same module choice as the predictive check but
            // sub-module "2" (BOOTSTRAP). It does not reset the working directories.
            if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
            {
                Modules.SelectedModuleIndex = "1";
            }
            else
            {
                Modules.SelectedModuleIndex = "0";
            }

            Modules.SelectedSubModuleIndex = "2";

            Modules nonmemWindow = new Modules();

            DialogWindow window = new DialogWindow();
            window.CanResize = ResizeMode.NoResize;
            window.WindowHeader = Translation._("NONMEM 命令行工具");
            window.WindowContent = nonmemWindow;
            OpenWindow(window);

            Terminal.TerminalPaneSelected = true;
        }

        #endregion Grid View Handlers <Psn Execute/VPC/Boostrap>

        /// <summary>
        /// With exactly one selected row it opens that row's model and report, or its plot. With
        /// zero or several rows it takes the else branch, which opens each selected run record in
        /// turn.
        /// </summary>
        private void SelectionChangedHandler(object args)
        {
            RadGridView row = (args as SelectionChangeEventArgs).OriginalSource as RadGridView;

            if (row.SelectedItems.Count == 1)
            {
                // Set to true for any single selection, whatever the type of the row.
                SelectedMultipleLineEnabled = true;

                if (row.SelectedItems[0] is RunRecordsDataPojo)
                {
                    SelectedModelItem = row.SelectedItems[0] as RunRecordsDataPojo;

                    GridViewRow gridRow = row.GetRowForItem(SelectedModelItem);
                    gridRow.IsSelected = true;
                    // Hooks double-click on this row's container so that Row_MouseDoubleClick can
                    // reopen and pin the model.
                    gridRow.MouseDoubleClick += new MouseButtonEventHandler(Row_MouseDoubleClick);

                    // 为了确保mod或report文件在加载前被nonmem写入
                    string modFilePath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + SelectedModelItem.Name + ".mod";

                    // If the file is missing, the handler waits one second once and then opens the
                    // path whether or not the file has appeared.
                    if (!FileHelper.FileExists(modFilePath))
                    {
                        Thread.Sleep(1000);
                    }

                    // Opened as a NONMEM document in the EditorGroupArea, whereas the multi-select
                    // branch and the double-click handler use the two-argument overload.
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        DocumentDispatcher.OpenDocument(DocType.NONMEM, "EditorGroupArea", modFilePath, null);
                    });

                    // The report path is resolved from the record's PsN XML absolute and relative
                    // paths.
                    string reportFileFullPath = LinqToXmlHelper.GetFileFullPath(SelectedModelItem.PsnXmlAbsPath, SelectedModelItem.PsnXmlRelPath);

                    if (FileHelper.FileExists(reportFileFullPath))
                    {
                        // The project tree's workflow node is updated before the report is sent
                        // with Files as target and the notification "Open".
                        UpdateExtWorkflowItem(SelectedModelItem);

                        Messenger.Default.Send(
                        new NotificationMessage<string>(
                            this,
                            Files,
                            reportFileFullPath,
                            "Open"));
                    }
                    else
                    {
                        // Without a report, the output shows the current theme's default page
                        // under the application folder; for a theme whose name is X, that is
                        // <base>Views\Web\Output\Css\X\index.html. Files.CurrentFilePath is then
                        // cleared.
                        string defaultIndexFilePath = AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Output\Css\" + EnvironmentManager.DravolioEnvironment.CurrrentTheme.ToString() + @"\index.html";

                        Messenger.Default.Send(
                        new NotificationMessage<string>(
                            this,
                            Files,
                            defaultIndexFilePath,
                            "OpenDefaultIndex"));

                        Files.CurrentFilePath = String.Empty;
                    }
                }

                // Checked apart from the run-record test above, so a plot row selected in the grid
                // opens its plot by Id in the plot pane.
                if (row.SelectedItem is RunRecordsPlotPojo)
                {
                    RunRecordsPlotPojo selectedPlot = row.SelectedItems[0] as RunRecordsPlotPojo;

                    GridViewRow gridRow = row.GetRowForItem(row.SelectedItems[0]);
                    gridRow.IsSelected = true;

                    Output.PlotPaneSelected = true;

                    Plots.OpenPlotFile(selectedPlot.Id);
                }
            }

            else
            {
                // Also reached when nothing is selected; the loop then runs zero times and nothing
                // opens.
                SelectedMultipleLineEnabled = false;

                // Every selected run record is handled and other rows are skipped. When the loop
                // ends, SelectedModelItem is left on the last selected record.
                foreach (var item in row.SelectedItems.OfType<RunRecordsDataPojo>())
                {
                    SelectedModelItem = item;

                    string modFilePath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + SelectedModelItem.Name + ".mod";

                    // Each record's model is opened, and its editor workflow item updated,
                    // synchronously on the UI dispatcher, one record after another.
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        DocumentDispatcher.OpenDocument(modFilePath, null);
                        Editor.UpdateExtWorkflowItem(modFilePath);
                    });

                    string reportFileFullPath = LinqToXmlHelper.GetFileFullPath(SelectedModelItem.PsnXmlAbsPath, SelectedModelItem.PsnXmlRelPath);

                    // Only existing reports are sent. This branch shows no default page and does
                    // not call UpdateExtWorkflowItem.
                    if (FileHelper.FileExists(reportFileFullPath))
                    {
                        Messenger.Default.Send(new NotificationMessage<string>(this, Files, reportFileFullPath, "Open"));
                    }
                }

            }
        }

        /// <summary>
        /// Re-selects the clicked row, opens its .mod file from the archive's folder, pins that
        /// document's pane and updates the editor's workflow item for the same file.
        /// </summary>
        private void Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GridViewRow row = sender as GridViewRow;

            row.IsSelected = true;

            RunRecordsDataPojo model = ((FrameworkElement)(sender as GridViewRow)).DataContext as RunRecordsDataPojo;

            string newModFile = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + model.Name + ".mod";

            DocumentDispatcher.OpenDocument(newModFile, null);

            DocumentDispatcher.PinDocumentPane(DocType.NONMEM, newModFile);

            Editor.UpdateExtWorkflowItem(newModFile);
        }

        #endregion Handlers

        #region Help methods

        /// <summary>
        /// Auto Refresh the Record list.
        /// </summary>
        public void AutoRefreshRecordsHandler()
        {
            // The collection is cleared before loading, so while the load runs, and after a
            // failure, the grid shows only the rows added so far. Each row passes through
            // UpdateExtWorkflowItem before it is added, and that call selects the project pane
            // every time.
            ModelItems.Clear();

            try
            {
                List<RunRecordsDataPojo> recordItems = _psNRunRecordsService.GetModelList();

                if (recordItems.Count > 0)
                {
                    foreach (var item in recordItems)
                    {
                        UpdateExtWorkflowItem(item);
                        ModelItems.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handling(ex);
            }
        }

        /// <summary>
        /// Auto Refresh the Record list when select a new model.
        /// </summary>
        public void AutoRefreshRecordsHandler(RunRecordsDataPojo selectedItem)
        {
            // Same reload, but rows whose Name equals selectedItem.Name exactly are flagged
            // IsSelected. A null selectedItem throws at the first row, inside the try, so
            // ExceptionHandler receives it and the grid stays empty.
            ModelItems.Clear();

            try
            {
                List<RunRecordsDataPojo> recordItems = _psNRunRecordsService.GetModelList();

                if (recordItems.Count > 0)
                {
                    foreach (var item in recordItems)
                    {
                        if (item.Name.Equals(selectedItem.Name))
                        {
                            item.IsSelected = true;
                        }

                        UpdateExtWorkflowItem(item);
                        ModelItems.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handling(ex);
            }
        }

        private RunRecordsDataPojo AddNewRowWithCopyInfo(RunRecordsDataPojo baseOnRowData, CopyModelViewModel vm)
        {
            RunRecordsDataPojo newRow = new RunRecordsDataPojo();

            newRow.RowIndex = baseOnRowData.RowIndex + 1;

            newRow.SapceCount = baseOnRowData.SapceCount + 4;

            newRow.Name = vm.NewModelNo;
            newRow.AbsPath = "\\" + vm.NewModelNo + ".mod";
            newRow.RelPath = vm.NewModelNo + ".mod";

            string newModelText = "└ " + vm.NewModelNo;
            int totalLength = newModelText.Length + newRow.SapceCount;

            string resultText = newModelText.PadLeft(totalLength);
            newRow.BaseOn = baseOnRowData.BaseOn;
            newRow.Mod = resultText;
            newRow.BaseOn = baseOnRowData.BaseOn;
            newRow.Description = baseOnRowData.Description;
            newRow.Dataset = baseOnRowData.Dataset;
            newRow.Method = baseOnRowData.Method;
            newRow.IDAndObs = baseOnRowData.IDAndObs;
            newRow.Ofv = baseOnRowData.Ofv;
            newRow.Dofv = baseOnRowData.Dofv;
            newRow.S = baseOnRowData.S;
            newRow.B = baseOnRowData.B;
            newRow.C = baseOnRowData.C;
            newRow.Sig = baseOnRowData.Sig;

            return newRow;
        }

        /// <summary>
        /// Keeps the prompt text only when it is non-empty. A cancelled or blank prompt leaves
        /// NewModelNumber as AddNewModelHandler set it.
        /// </summary>
        private void OnPromptClosed(object sender, WindowClosedEventArgs e)
        {
            if ((e.PromptResult != null) && (e.PromptResult != string.Empty))
            {
                NewModelNumber = e.PromptResult;
            }
        }

        private void InitExtWorkflowItem(RunRecordsDataPojo dataPojo)
        {
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;

            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                foreach (var rootNode in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo childNode in rootNode.Child)
                    {
                        if (childNode is WorkflowsPojo)
                        {
                            WorkflowsPojo workflowNode = childNode as WorkflowsPojo;

                            string modelAbsPath = LinqToXmlHelper.GetFileFullPath(dataPojo.AbsPath, dataPojo.RelPath);
                            string modelFileName = System.IO.Path.GetFileName(modelAbsPath);

                            IEnumerable<ProjectPojo> matchingNodes = workflowNode.Child.Where(x => x.Name == modelFileName);

                            if (matchingNodes.FirstOrDefault() != null)
                            {
                                ProjectPojo matchingNode = matchingNodes.FirstOrDefault();

                                if (matchingNode is ExtWorkflowPojo)
                                {
                                    ExtWorkflowPojo workflow = matchingNode as ExtWorkflowPojo;

                                    if (workflow.Lst != null)
                                    {
                                        if (workflow.Lst.ModelAbsPath == modelAbsPath)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        public void UpdateExtWorkflowItem(RunRecordsDataPojo dataPojo)
        {
            // Finds the workflow node for a record's model file in the project explorer tree and
            // pushes the record's results into it. Before the search, which runs synchronously on
            // the UI dispatcher, it selects the project pane and clears FilePaneSelected.
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;

            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // Only the direct children of each Workflows node under each root are searched.
                // Within one Workflows node, only the first child whose Name equals the model file
                // name, such as run3.mod, is used.
                foreach (var rootNode in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo childNode in rootNode.Child)
                    {
                        if (childNode is WorkflowsPojo)
                        {
                            WorkflowsPojo workflowNode = childNode as WorkflowsPojo;

                            // The file name alone picks the candidate node; the full path built
                            // here must also equal Lst.ModelAbsPath before an existing Lst is
                            // changed.
                            string modelAbsPath = LinqToXmlHelper.GetFileFullPath(dataPojo.AbsPath, dataPojo.RelPath);
                            string modelFileName = System.IO.Path.GetFileName(modelAbsPath);

                            IEnumerable<ProjectPojo> matchingNodes = workflowNode.Child.Where(x => x.Name == modelFileName);

                            if (matchingNodes.FirstOrDefault() != null)
                            {
                                ProjectPojo matchingNode = matchingNodes.FirstOrDefault();

                                if (matchingNode is ExtWorkflowPojo)
                                {
                                    ExtWorkflowPojo workflow = matchingNode as ExtWorkflowPojo;

                                    // An existing Lst is updated only when it belongs to the same
                                    // full model path. A Lst for another path is left unchanged,
                                    // and no new one is made.
                                    if (workflow.Lst != null)
                                    {
                                        LstPojo lst = workflow.Lst;

                                        if (lst.ModelAbsPath == modelAbsPath)
                                        {
                                            lst.NoId = dataPojo.NoId;
                                            lst.Method = dataPojo.Method;
                                            lst.NoObs = dataPojo.NoObs;
                                            lst.Ofv = dataPojo.Ofv;
                                            lst.Dofv = dataPojo.Dofv;
                                            lst.Aic = dataPojo.Aic;
                                            lst.Bic = dataPojo.Bic;
                                            lst.Success = dataPojo.S;
                                            lst.Boundry = dataPojo.B;
                                            lst.CovarianceStep = dataPojo.C;
                                            lst.SignificantDigits = dataPojo.Sig;
                                            lst.Notes = dataPojo.Notes;

                                            // The summary has one line per non-empty value, in a
                                            // fixed order. For example, NoId "40", an empty NoObs
                                            // and Ofv "-512.3" give the lines "#ID / #Obs：40 / "
                                            // and "OFV：-512.3"; the ID/Obs line appears when
                                            // either count is present.
                                            StringBuilder resultBuilder = new StringBuilder();

                                            if (!string.IsNullOrEmpty(workflow.Lst.NoId) || !string.IsNullOrEmpty(workflow.Lst.NoObs))
                                            {
                                                resultBuilder.AppendLine("#ID / #Obs：" + workflow.Lst.NoId + " / " + workflow.Lst.NoObs);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.Method))
                                            {
                                                resultBuilder.AppendLine("Method：" + workflow.Lst.Method);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.Ofv))
                                            {
                                                resultBuilder.AppendLine("OFV：" + workflow.Lst.Ofv);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.Dofv))
                                            {
                                                resultBuilder.AppendLine("dOFV：" + workflow.Lst.Dofv);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.Aic))
                                            {
                                                resultBuilder.AppendLine("Aic：" + workflow.Lst.Aic);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.Bic))
                                            {
                                                resultBuilder.AppendLine("Bic：" + workflow.Lst.Bic);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.Success))
                                            {
                                                resultBuilder.AppendLine("S：" + workflow.Lst.Success);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.Boundry))
                                            {
                                                resultBuilder.AppendLine("B：" + workflow.Lst.Boundry);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.CovarianceStep))
                                            {
                                                resultBuilder.AppendLine("C：" + workflow.Lst.CovarianceStep);
                                            }

                                            if (!string.IsNullOrEmpty(workflow.Lst.SignificantDigits))
                                            {
                                                resultBuilder.AppendLine("Sig：" + workflow.Lst.SignificantDigits);
                                            }

                                            // ModelResult is replaced only when at least one line
                                            // was written, so a record with no values keeps the
                                            // earlier summary.
                                            if (!string.IsNullOrEmpty(resultBuilder.ToString()))
                                            {
                                                workflow.ModelResult = resultBuilder.ToString();
                                            }
                                        }
                                    }
                                    else if (dataPojo.PsnXmlAbsPath != null && dataPojo.PsnXmlRelPath != null)
                                    {
                                        // A node without a Lst gets a new one only when the record
                                        // has both PsN XML paths. The new Lst is marked as coming
                                        // from "psn", gets a fresh id, and takes the record's XML
                                        // paths as its own paths.
                                        workflow.Lst = new LstPojo();
                                        workflow.Lst.ID = LinqToXmlHelper.GetNewUuid();
                                        workflow.Lst.From = "psn";
                                        workflow.Lst.ModelAbsPath = modelAbsPath;
                                        workflow.Lst.AbsPath = dataPojo.PsnXmlAbsPath;
                                        workflow.Lst.RelPath = dataPojo.PsnXmlRelPath;
                                        workflow.Lst.NoId = dataPojo.NoId;
                                        workflow.Lst.Method = dataPojo.Method;
                                        workflow.Lst.NoObs = dataPojo.NoObs;
                                        workflow.Lst.Ofv = dataPojo.Ofv;
                                        workflow.Lst.Dofv = dataPojo.Dofv;
                                        workflow.Lst.Aic = dataPojo.Aic;
                                        workflow.Lst.Bic = dataPojo.Bic;
                                        workflow.Lst.Success = dataPojo.S;
                                        workflow.Lst.Boundry = dataPojo.B;
                                        workflow.Lst.CovarianceStep = dataPojo.C;
                                        workflow.Lst.SignificantDigits = dataPojo.Sig;
                                        workflow.Lst.Notes = dataPojo.Notes;

                                        // Built with the same line rules, and the same
                                        // replace-only-when-non-empty rule, as the summary in the
                                        // update branch above.
                                        StringBuilder resultBuilder = new StringBuilder();

                                        if (!string.IsNullOrEmpty(workflow.Lst.NoId) || !string.IsNullOrEmpty(workflow.Lst.NoObs))
                                        {
                                            resultBuilder.AppendLine("#ID / #Obs：" + workflow.Lst.NoId + " / " + workflow.Lst.NoObs);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.Method))
                                        {
                                            resultBuilder.AppendLine("Method：" + workflow.Lst.Method);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.Ofv))
                                        {
                                            resultBuilder.AppendLine("OFV：" + workflow.Lst.Ofv);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.Dofv))
                                        {
                                            resultBuilder.AppendLine("dOFV：" + workflow.Lst.Dofv);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.Aic))
                                        {
                                            resultBuilder.AppendLine("Aic：" + workflow.Lst.Aic);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.Bic))
                                        {
                                            resultBuilder.AppendLine("Bic：" + workflow.Lst.Bic);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.Success))
                                        {
                                            resultBuilder.AppendLine("S：" + workflow.Lst.Success);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.Boundry))
                                        {
                                            resultBuilder.AppendLine("B：" + workflow.Lst.Boundry);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.CovarianceStep))
                                        {
                                            resultBuilder.AppendLine("C：" + workflow.Lst.CovarianceStep);
                                        }

                                        if (!string.IsNullOrEmpty(workflow.Lst.SignificantDigits))
                                        {
                                            resultBuilder.AppendLine("Sig：" + workflow.Lst.SignificantDigits);
                                        }

                                        if (!string.IsNullOrEmpty(resultBuilder.ToString()))
                                        {
                                            workflow.ModelResult = resultBuilder.ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        private void DeleteExtWorkFlow(List<ProjectPojo> deleteNodes, string modeFilePath)
        {
            foreach (var rootNode in ProjectExplorer.ProjectItems)
            {
                foreach (ProjectPojo childNode in rootNode.Child)
                {
                    if (childNode.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        foreach (ProjectPojo item in (childNode as WorkflowsPojo).Child)
                        {
                            if (item.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                            {
                                ExtWorkflowPojo deleteTarget = item as ExtWorkflowPojo;

                                if (LinqToXmlHelper.GetFileFullPath(deleteTarget.AbsPath, deleteTarget.RelPath).Equals(modeFilePath))
                                {
                                    deleteNodes.Add(deleteTarget);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
