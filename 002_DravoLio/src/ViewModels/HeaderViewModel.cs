/*
 * Drives the main window's menu and toolbar. Each RelayCommand built in InitCommands calls a
 * private handler, and the handler does one of three things: opens a dialog through the base
 * OpenWindow helpers, acts on the document in the pane that
 * DocumentDispatcher.GetSelectedPane(Content.CurrentArea) returns, or broadcasts to every open
 * document. The constructor needs a set order: Init registers the DocumentDispatcher callbacks,
 * InitCommands builds the commands, and the module headers come from IHeaderService last. Those
 * callbacks keep HasEditableDoc and SavedEnabled in step with the open panes. The update check,
 * the validation run and the reconnect loop run under Task.Run and return to the UI through
 * DispatcherHelper.UIDispatcher.Invoke, while the bool flags _isCheckingUpdate and isValidating
 * turn away a second start that comes while one is still running.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Managers.Services;
using DravoLio.Models.BackgroundService;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;
using static DravoLio.Managers.EnvironmentManager;
using static NGettext.Wpf.Translation;
using ValidationPojo = DravoLio.Views.Pojo;
using HtmlHelper = DravoLio.Helpers.HtmlHelper;
using Microsoft.WindowsAPICodePack.Dialogs;
using NGettext.Wpf;
using DravoLio.ViewModels.ModuleImport.pojo;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// View model behind the header bar. Its state is only the handful of fields below; the
    /// document data it acts on is reached through static helpers such as DocumentDispatcher,
    /// Explorer, Plots and Modules, so the handlers depend on those being initialised before any
    /// command fires.
    /// </summary>
    public class HeaderViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared by every instance; in this class it only records the exception caught during a
        /// validation run.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        private const string INSTALL_GLYPH_CODE = "&#xee3c;";

        private const string NOT_INSTALL_GLYPH_CODE = "&#xee3e;";

        /// <summary>
        /// Static, so every HeaderViewModel and every validation run report through the same
        /// foreground progress entry, and a later run overwrites the text of an earlier one.
        /// </summary>
        private static string progressUUID = Guid.NewGuid().ToString();

        /// <summary>
        /// Injected service that supplies the analysis menu headers and refreshes their state in
        /// RefreshAnalysisMenuHeadsHandler.
        /// </summary>
        private IHeaderService _headerService;

        private ObservableCollection<RadMenuItem> _currentFilePanes;

        /// <summary>
        /// Backing field for AnalysisMenuHeads, filled once in the constructor and afterwards
        /// refreshed in place by the header service.
        /// </summary>
        private ObservableCollection<ValidationPojo.ModuleHeadPojo> _analysisMenuHeads;

        /// <summary>
        /// Read straight from Common on every get, with no cached copy here; the same flag decides
        /// whether "pk" joins the module list in an "all" validation.
        /// </summary>
        public bool PkEnabled
        {
            get { return Common.PkEnabled; }
        }

        /// <summary>
        /// Read straight from Common on every get; the same flag decides whether "be" joins the
        /// module list in an "all" validation.
        /// </summary>
        public bool BeEnabled
        {
            get { return Common.BeEnabled; }
        }

        /// <summary>
        /// Guards CheckUpdateHandler: it is set before the background check starts and cleared at
        /// the end of the task, so clicks during a check do nothing.
        /// </summary>
        private bool _isCheckingUpdate;

        /// <summary>
        /// Backing field for SavedEnabled; only DocumentStateChangedCallBack writes it, through the
        /// property.
        /// </summary>
        private bool _savedEnable;

        /// <summary>
        /// Bound enable state for save actions. The setter raises PropertyChanged only when the
        /// value really changes, so repeated callbacks with the same result cause no binding
        /// refresh.
        /// </summary>
        public bool SavedEnabled
        {
            get { return _savedEnable; }
            set
            {
                if (_savedEnable != value)
                {
                    _savedEnable = value;
                    this.OnPropertyChanged("SavedEnabled");
                }
            }
        }

        private bool _hasEditableDoc;

        /// <summary>
        /// True while the editor or output areas hold at least one pane; DocumentChangedCallBack
        /// recomputes it on every document change.
        /// </summary>
        public bool HasEditableDoc
        {
            get { return _hasEditableDoc; }
            set
            {
                if (_hasEditableDoc != value)
                {
                    _hasEditableDoc = value;
                    this.OnPropertyChanged("HasEditableDoc");
                }
            }
        }

        /// <summary>
        /// The order matters: Init must register the DocumentDispatcher callbacks before documents
        /// open, and the commands must exist before the view binds. AnalysisMenuHeads is assigned
        /// through its setter, so the view receives a change notification for the list it loads.
        /// </summary>
        public HeaderViewModel(IHeaderService headerService)
        {
            this._headerService = headerService;

            Init();
            InitCommands();

            this.AnalysisMenuHeads = this._headerService.GetModuleHeaders();
        }

        /// <summary>
        /// Every command property below is public settable for binding, but InitCommands assigns
        /// each one exactly once and nothing here replaces them afterwards.
        /// </summary>
        public RelayCommand OpenFileCommand { get; set; }

        public RelayCommand<RadRoutedEventArgs> OpenRecentFileCommand { get; set; }

        public RelayCommand GlobalOptionsCommand { get; set; }

        public RelayCommand AboutCommand { get; set; }

        public RelayCommand PreviousPlotCommand { get; set; }

        public RelayCommand NextPlotCommand { get; set; }

        public RelayCommand ZoomPlotCommand { get; set; }

        public RelayCommand RemovePlotCommand { get; set; }

        public RelayCommand ClearPlotsCommand { get; set; }

        public RelayCommand InternalToolsCommand { get; set; }

        public RelayCommand NewModuleByTemplateCommand { get; set; }

        public RelayCommand NewProjectCommand { get; set; }

        public RelayCommand SaveCommand { get; set; }

        public RelayCommand SaveAllCommand { get; set; }

        public RelayCommand<object> ExitCommand { get; set; }

        public RelayCommand OutputRunrecordCommand { get; set; }

        public RelayCommand CheckUpdateCommand { get; set; }

        public RelayCommand ShowUpdateLogsCommand { get; set; }

        public RelayCommand DataImportTestCommand { get; set; }

        public RelayCommand ModuleImportTestCommand { get; set; }

        public RelayCommand OpenSampleProjectCommand { get; set; }

        public RelayCommand SaveAsCommand { get; set; }

        public RelayCommand HelpDocumentCommand { get; set; }

        public RelayCommand UndoCommand { get; set; }

        public RelayCommand RedoCommand { get; set; }

        public RelayCommand CopyCommand { get; set; }

        public RelayCommand CutCommand { get; set; }

        public RelayCommand PasteCommand { get; set; }

        public RelayCommand FindCommand { get; set; }

        public RelayCommand SelectedAllCommand { get; set; }

        public RelayCommand SkipLineNumberCommand { get; set; }

        public RelayCommand CommentCommand { get; set; }

        public RelayCommand OpenExamplesCommand { get; set; }

        public RelayCommand ModuleManageCommand { get; set; }

        public RelayCommand NewDataFileTabCommand { get; set; }

        public RelayCommand NewCtlFileTabCommand { get; set; }

        public RelayCommand ShowRecentProjectCommand { get; set; }

        public RelayCommand ShowRecentFilesCommand { get; set; }

        public RelayCommand<string> ValidateModuleCommand { get; set; }

        public RelayCommand<object> ModuleShortcutCommand { get; set; }


        public RelayCommand DebugCommand { get; set; }

        public RelayCommand<object> RefreshAnalysisMenuHeadsCommand { get; set; }

        /// <summary>
        /// Builds the list from RecentFileHelper on every read instead of caching it, so raising
        /// PropertyChanged("RecentFiles") is enough to make the menu re-read the current list.
        /// </summary>
        public ObservableCollection<string> RecentFiles
        {
            get { return RecentFileHelper.GetRecentFileLines(); }
        }

        /// <summary>
        /// Same pattern as RecentFiles: each get returns the helper's current project list, and
        /// ShowRecentProjectCommand raises the notification to force a re-read.
        /// </summary>
        public ObservableCollection<string> RecentProjectFiles
        {
            get { return RecentFileHelper.GetRecentProjFileLines(); }
        }

        /// <summary>
        /// Headers for the analysis menu. ModuleShortcutHandler receives one of these items as the
        /// command parameter when a menu entry is clicked.
        /// </summary>
        public ObservableCollection<ValidationPojo.ModuleHeadPojo> AnalysisMenuHeads
        {
            get { return this._analysisMenuHeads; }
            set
            {
                if (this._analysisMenuHeads != value)
                {
                    this._analysisMenuHeads = value;
                    this.OnPropertyChanged("AnalysisMenuHeads");
                }
            }
        }

        /// <summary>
        /// Shows debug-only menu items when the release line is exactly "develop" or "alpha"; any
        /// other value, including null, collapses them.
        /// </summary>
        public Visibility DebugVisiblity
        {
            get
            {
                if (Common.DravolioReleaseLine == "develop"
                    || Common.DravolioReleaseLine == "alpha")
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Maps each command to its handler. ExitCommand and ValidateModuleCommand wrap their
        /// handlers in lambdas to pass the parameter through. ShowRecentProjectCommand and
        /// ShowRecentFilesCommand have no handler and only raise the property notification that
        /// makes the recent lists reload when their submenus open.
        /// </summary>
        private void InitCommands()
        {
            OpenFileCommand = new RelayCommand(OpenFileHandler);
            OpenRecentFileCommand = new RelayCommand<RadRoutedEventArgs>(OpenRecentFileHandler);
            GlobalOptionsCommand = new RelayCommand(GlobalOptionsHandler);
            AboutCommand = new RelayCommand(AboutHandler);

            PreviousPlotCommand = new RelayCommand(PreviousPlotHandler);
            NextPlotCommand = new RelayCommand(NextPlotHandler);
            ZoomPlotCommand = new RelayCommand(ZoomPlotHandler);
            RemovePlotCommand = new RelayCommand(RemovePlotHandler);
            ClearPlotsCommand = new RelayCommand(ClearPlotsHandler);
            InternalToolsCommand = new RelayCommand(InternalToolsHandler);

            NewModuleByTemplateCommand = new RelayCommand(NewModuleByTemplateHandler);
            NewProjectCommand = new RelayCommand(NewProjectHandler);
            CheckUpdateCommand = new RelayCommand(CheckUpdateHandler);
            ShowUpdateLogsCommand = new RelayCommand(ShowUpdateLogsHandler);
            ExitCommand = new RelayCommand<object>((x) => ExitHandler(x));
            OutputRunrecordCommand = new RelayCommand(OutputRunrecordHandler);
            OpenSampleProjectCommand = new RelayCommand(OpenSampleProjectHandler);
            SaveAsCommand = new RelayCommand(SaveAsHandler);
            HelpDocumentCommand = new RelayCommand(HelpDocumentHandler);
            SaveCommand = new RelayCommand(SaveHandler);
            SaveAllCommand = new RelayCommand(SaveAllHandler);

            UndoCommand = new RelayCommand(UndoHandler);
            RedoCommand = new RelayCommand(RedoHandler);
            CopyCommand = new RelayCommand(CopyHandler);
            CutCommand = new RelayCommand(CutHandler);
            PasteCommand = new RelayCommand(PasteHandler);
            FindCommand = new RelayCommand(FindHandler);
            SelectedAllCommand = new RelayCommand(SelectedAllHandler);

            SkipLineNumberCommand = new RelayCommand(SkipLineNumberHandler);
            CommentCommand = new RelayCommand(CommentHandler);
            ModuleManageCommand = new RelayCommand(ModuleManageHandler);
            NewDataFileTabCommand = new RelayCommand(NewDataFileTabHandler);
            NewCtlFileTabCommand = new RelayCommand(NewCtlFileTabHandler);
            ShowRecentProjectCommand = new RelayCommand(() => { OnPropertyChanged("RecentProjectFiles"); });
            ShowRecentFilesCommand = new RelayCommand(() => { OnPropertyChanged("RecentFiles"); });

            ValidateModuleCommand = new RelayCommand<string>((x) => ValidateModuleHandler(x));
            ModuleShortcutCommand = new RelayCommand<object>(ModuleShortcutHandler);
            RefreshAnalysisMenuHeadsCommand = new RelayCommand<object>(RefreshAnalysisMenuHeadsHandler);
            DebugCommand = new RelayCommand(DebugHandler);
        }

        /// <summary>
        /// Sets up the initial state and subscribes to document events. It runs before InitCommands
        /// in the constructor, so the callbacks can fire before any command exists.
        /// </summary>
        private void Init()
        {
            _currentFilePanes = new ObservableCollection<RadMenuItem>();

            SolidColorBrush _green = (SolidColorBrush)Application.Current.FindResource("IconGreen");

            SolidColorBrush _red = (SolidColorBrush)Application.Current.FindResource("IconRed");

            // Starts unlocked so the first CheckUpdateHandler call proceeds.
            _isCheckingUpdate = false;

            // Without these two registrations HasEditableDoc and SavedEnabled would never change
            // from their initial false values.
            DocumentDispatcher.RegistDocumentChangedDelegate(DocumentChangedCallBack);
            DocumentDispatcher.RegistDocumentStateChangedDelegate(DocumentStateChangedCallBack);
        }

        /// <summary>
        /// Counts only the panes in "EditorGroupArea" and "OutputGroupArea", so panes in other
        /// areas, such as the input area, never make HasEditableDoc true. A missing key adds
        /// nothing. Example: no editor key and two output panes give paneCount 2, so HasEditableDoc
        /// becomes true.
        /// </summary>
        private void DocumentChangedCallBack(DocumentChangedRoute changedRoute
            , Dictionary<string, ObservableCollection<RadPane>> paneDic)
        {
            int paneCount = 0;

            if (paneDic.ContainsKey("EditorGroupArea"))
            {
                paneCount += paneDic["EditorGroupArea"].Count;
            }

            if (paneDic.ContainsKey("OutputGroupArea"))
            {
                paneCount += paneDic["OutputGroupArea"].Count;
            }

            if (paneCount == 0)
            {
                this.HasEditableDoc = false;
            }
            else
            {
                this.HasEditableDoc = true;
            }
        }

        /// <summary>
        /// Sets SavedEnabled from two sources. If the pane that just changed is now unsaved, fixed
        /// or unfixed, that alone decides the result. Otherwise every pane in every area is
        /// scanned, and one remaining unsaved document keeps saving enabled. Example: with two
        /// modified documents, saving one takes the else path, finds the other one unsaved and
        /// keeps true.
        /// </summary>
        private void DocumentStateChangedCallBack(DocumentStateChangedRoute route
            , Dictionary<string, ObservableCollection<RadPane>> paneDic)
        {
            if (route.changedAfterState == DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved
                || route.changedAfterState == DocumentViewModelBase.DocumentPaneState.Unfixed_Unsaved)
            {
                this.SavedEnabled = true;
            }
            else
            {
                // The early return stops at the first unsaved document found, so SavedEnabled
                // becomes false only when no pane in any area is unsaved.
                foreach (var pair in paneDic)
                {
                    foreach (var pane in pair.Value)
                    {
                        // Panes whose DataContext is not a DocumentViewModelBase, such as tool
                        // panes, are skipped and never count as unsaved.
                        if (pane.DataContext != null && pane.DataContext is DocumentViewModelBase)
                        {
                            var _documentViewModelBase = (DocumentViewModelBase)pane.DataContext;
                            if (_documentViewModelBase.DocumentState == DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved
                                || _documentViewModelBase.DocumentState == DocumentViewModelBase.DocumentPaneState.Unfixed_Unsaved)
                            {
                                this.SavedEnabled = true;
                                return;
                            }
                        }
                    }
                }

                this.SavedEnabled = false;
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        private void OpenFileHandler()
        {
            // ShowDialog returns a nullable bool, and the == true test treats both cancel (false)
            // and no result (null) as "do nothing".
            var _openFileDialog = DialogHelper.GetInstance().OpenFileDialog("All Files (*.*)|*.*");
            var _result = _openFileDialog.ShowDialog();

            if (_result == true)
            {
                var _fileName = _openFileDialog.FileName;
                // The chosen path goes to the explorer's open routine, which decides how to open
                // the file by its type.
                Explorer.OpenSelectedFileHandler(_fileName);
            }
        }

        /// <summary>
        /// 打开最近编辑文件
        /// </summary>
        /// <param name="args"></param>
        private void OpenRecentFileHandler(RadRoutedEventArgs args)
        {
            // The path comes from the DataContext of the menu element that raised the event,
            // meaning the string the recent-files list bound to that item.
            var _filePath = ((Control)args.OriginalSource).DataContext.ToString();

            if (File.Exists(_filePath))
            {
                Explorer.OpenSelectedFileHandler(_filePath);
            }
            else
            {
                // For a missing file the user gets an alert and the entry is removed through
                // RecentFileHelper.RemoveRecentProjeFileLine.
                PopupAlertUI(_("文件不存在"), "信息");
                RecentFileHelper.RemoveRecentProjeFileLine(_filePath);

                var _extension = Path.GetExtension(_filePath);

                // Only the recent-files list is refreshed at once; a missing .masproj entry
                // disappears from the project list the next time ShowRecentProjectCommand raises
                // its notification.
                if (_extension != ".masproj")
                {
                    this.OnPropertyChanged("RecentFiles");
                }
            }
        }

        /// <summary>
        /// 全局配置
        /// </summary>
        private void GlobalOptionsHandler()
        {
            // Opens the global options view as a fixed-size dialog through the base OpenWindow
            // helper.
            var _globalOption = new Views.GlobalOptions();
            var _dialogWindow = new Views.Pojo.DialogWindow()
            {
                WindowHeader = _("全局设置"),
                WindowContent = _globalOption,
                CanResize = ResizeMode.NoResize
            };

            OpenWindow(_dialogWindow);
        }

        /// <summary>
        /// 关于软件
        /// </summary>
        private void AboutHandler()
        {
            // Modal About dialog owned by the main window, so it stays above the window and blocks
            // it until it closes.
            var _dialogAbout = new Views.About()
            {
                Header = _("关于"),
                Owner = (ContentControl)Application.Current.MainWindow
            };

            _dialogAbout.ShowDialog();
        }

        /// <summary>
        /// 图表上一张
        /// </summary>
        private void PreviousPlotHandler()
        {
            // The five plot handlers hand off to the matching commands on the Plots view model,
            // always passing the plot browser as the parameter those commands act on.
            Plots.PreviousPlotCommand.Execute(Plots.PlotsWebBrowser);
        }

        /// <summary>
        /// 图表下一张
        /// </summary>
        private void NextPlotHandler()
        {
            Plots.NextPlotCommand.Execute(Plots.PlotsWebBrowser);
        }

        /// <summary>
        /// 图表打开
        /// </summary>
        private void ZoomPlotHandler()
        {
            Plots.OpenTabBrowserCommand.Execute(Plots.PlotsWebBrowser);
        }

        /// <summary>
        /// 图表移除
        /// </summary>
        private void RemovePlotHandler()
        {
            Plots.RemovePlotCommand.Execute(Plots.PlotsWebBrowser);
        }

        /// <summary>
        /// 图表全部移除
        /// </summary>
        private void ClearPlotsHandler()
        {
            Plots.ClearPlotsCommand.Execute(Plots.PlotsWebBrowser);
        }

        /// <summary>
        /// 内部工具
        /// </summary>
        private void InternalToolsHandler()
        {
            // Opens the internal tools view in a fixed-size dialog; the header joins the
            // translated title to a fixed English suffix.
            var _internalToolsView = new Views.InternalTools();

            var _dialogWindow = new Views.Pojo.DialogWindow()
            {
                WindowHeader = _("内部工具") + " - VPC Results",
                WindowContent = _internalToolsView,
                CanResize = ResizeMode.NoResize
            };

            OpenWindow(_dialogWindow);
        }

        /// <summary>
        /// 通过代码模板新建NONMEM代码
        /// </summary>
        private void NewModuleByTemplateHandler()
        {
            // The template view model is initialised with an empty string before the dialog is
            // shown, so the template picker starts with nothing preselected.
            var _codeTemplateImport = new Views.CodeTemplateImport();
            var _dataContext = (CodeTemplateImportViewModel)_codeTemplateImport.DataContext;
            _dataContext.Init("");

            var _dialogWindow = new Views.Pojo.DialogWindow()
            {
                WindowHeader = _("基于代码模板新建 NONMEM 代码文件 (ctl/mod)"),
                WindowContent = _codeTemplateImport,
                CanResize = ResizeMode.NoResize,
                WindowWidth = 1015
            };
            OpenWindow(_dialogWindow);
        }

        /// <summary>
        /// 新建项目
        /// </summary>
        private void NewProjectHandler()
        {
            // Asks whether to save only when there is work that could be lost: any editor pane, or
            // more than one input pane. Example: zero editor panes and one input pane open the
            // new-project dialog with no prompt.
            if (Editor.Panes.Count > 0 || Input.Panes.Count > 1)
            {
                PopupSaveDialogUI(_("新建项目将关闭现在所有文件，是否保存？"));
                // ConfirmDialogFlag is written by OnConfirmClosed, which PopupSaveDialogUI
                // attaches to the dialog. When the answer is not yes, nothing is saved, and the
                // new-project dialog still opens.
                if (ConfirmDialogFlag == true)
                {//now user want to save all
                    DocumentDispatcher.BoardcastCommandHandler(Managers.Services.DocumenHanders.Save);
                }
            }

            // Fixed 450 by 300 dialog that cannot be resized.
            var _dialogWindow = new Views.Pojo.DialogWindow();
            var _newProject = new Views.NewProject();
            _dialogWindow.WindowHeader = _("新建项目");
            _dialogWindow.WindowContent = _newProject;
            _dialogWindow.WindowHeight = 300;
            _dialogWindow.WindowWidth = 450;
            _dialogWindow.CanResize = ResizeMode.NoResize;
            OpenWindow(_dialogWindow);
        }

        /// <summary>
        /// Opens a file named by a menu item header. Files without a script suffix open only when
        /// they are recognised as output files, which load as an Xlsx document in the input area,
        /// and are ignored otherwise. A .masproj path restarts the main view with that project. Any
        /// other existing file opens through DocumentDispatcher.
        /// </summary>
        private void Item_Click(object sender, RadRoutedEventArgs e)
        {
            var _filePath = ((sender as RadMenuItem).Header as String);

            if (File.Exists(_filePath))
            {
                if (FileHelper.GetScriptFileSuffix(_filePath).Equals(""))
                {
                    if (FileHelper.CheckIsNonmemOutputFile(_filePath))
                    {
                        DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Xlsx, "InputGroupArea", _filePath);
                    }
                    return;
                }

                // This test runs only after the suffix test above, so a .masproj reaches it only
                // if GetScriptFileSuffix returns something non-empty for it.
                if (_filePath.EndsWith(".masproj"))
                {
                    Main.Restart(_filePath);
                    return;
                }

                DocumentDispatcher.OpenDocument(_filePath);
            }
            else
            {
                PopupAlertUI(_("文件不存在。"), "信息");
            }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private void CheckUpdateHandler()
        {
            // A plain bool guard, not a lock. It keeps repeated menu clicks from starting
            // overlapping network checks.
            if (_isCheckingUpdate == false)
            {
                _isCheckingUpdate = true;

                // Both version reads happen off the UI thread, so a slow update server does not
                // freeze the window. Every popup below is sent back through the UI dispatcher.
                Task.Run(() =>
                {
                    var localVersion = VersionHelper.LocalVersion;
                    var remoteVersion = VersionHelper.RemoteVersion.Version;

                    // An empty remote version is the signal that the server could not be reached,
                    // and leads to the network alert in the else branch.
                    if (remoteVersion != string.Empty)
                    {
                        // A result of zero or more means the local version is equal to or newer
                        // than the remote one. Only a negative result opens the update window.
                        if (VersionHelper.CompareVersion(localVersion, remoteVersion) >= 0)
                        {
                            DispatcherHelper.UIDispatcher.Invoke(() =>
                            {
                                PopupAlertUI(_("您使用的是最新版本。"), "信息");
                            });
                        }
                        else
                        {
                            DispatcherHelper.UIDispatcher.Invoke(() =>
                            {
                                // The update HTML is fetched before the CheckUpdate view is built,
                                // which the view's content needs.
                                HtmlHelper.DownloadUpdateHtml();

                                var _checkUpdateView = new Views.CheckUpdate(true);
                                var _dialogWindow = new Views.Pojo.DialogWindow()
                                {
                                    WindowHeader = _("检查更新"),
                                    WindowContent = _checkUpdateView
                                };
                                base.OpenCheckUpdateWindow(_dialogWindow);
                            });
                        }
                    }
                    else
                    {
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                        {
                            PopupAlertUI(_("更新服务器无法访问，请检查您的网络链接，然后再试。"), "信息");
                        });
                    }

                    // Cleared at the end of the task, so a new check may start only after this one
                    // finishes.
                    _isCheckingUpdate = false;
                });
            }
        }

        /// <summary>
        /// 查看NONMEM/PsN更新日志
        /// </summary>
        private void ShowUpdateLogsHandler()
        {
            // Both log files must exist; if either is missing, the command does nothing and shows
            // no message.
            if (File.Exists(Common.UpdateLogsFile_NM) && File.Exists(Common.UpdateLogsFile_PK))
            {
                var _updateLogs = new Views.UpdateLogs();
                var _dialogWindow = new Views.Pojo.DialogWindow();

                _dialogWindow.WindowHeader = _("更新日志");
                _dialogWindow.WindowContent = _updateLogs;

                OpenCheckUpdateWindow(_dialogWindow);
            }
        }

        /// <summary>
        /// 确认对话框关闭
        /// </summary>
        private void OnConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            // DialogResult is a nullable bool. Closing the dialog without pressing OK, which gives
            // false or null, counts as "do not save".
            if (e.DialogResult == true)
            {
                base.ConfirmDialogFlag = true;
            }
            else
            {
                base.ConfirmDialogFlag = false;
            }
        }

        /// <summary>
        /// 退出程序
        /// </summary>
        /// <param name="args"></param>
        private void ExitHandler(Object args)
        {
            (args as RadMenuItem).IsSubmenuOpen = false;

            // The busy text goes on the footer before the exit starts, so the user sees progress
            // while Main.Exit runs on a worker thread and leaves the UI thread free to repaint.
            string _info = _("退出程序...");

            Footer.IsBusy = true;
            Footer.BusyContent = _info;

            Task.Run(() =>
            {
                Main.Exit(true);
            });
        }

        /// <summary>
        /// 生成 NONMEM 运行时执行序列
        /// </summary>
        private void OutputRunrecordHandler()
        {
            // Doubles every backslash, for example D:\work becomes D:\\work, before the path goes
            // into command strings.
            string _workDisk = Explorer.DefaultWorkingDirectory.Replace("\\", @"\\");

            // Takes the prefix of the working path up to the position of ':' in the application's
            // base directory and adds ":;". Example: base C:\App\ has ':' at index 1, so work
            // D:\\work gives "D:;", a drive-switch command for that drive.
            string _disk = _workDisk.Substring(0, AppDomain.CurrentDomain.BaseDirectory.IndexOf(@":")) + ":;";

            // The drive switch is sent before the cd, both under the "SetCurrentDiretory" token,
            // so the receiver changes drive first and then directory.
            Messenger.Default.Send(new NotificationMessage<String>(this, _disk, "SetCurrentDiretory"));

            string _cdDir = @"cd " + _workDisk;

            Messenger.Default.Send(new NotificationMessage<String>(this, _cdDir, "SetCurrentDiretory"));

            // Copies the explorer's working directory into the shared environment; the .lst search
            // below reads it from there.
            Managers.EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = Explorer.DefaultWorkingDirectory;

            var _flag = false;

            // At least one .lst file must exist in the working directory, or runrecord has nothing
            // to read and the dialog is not opened. Its path places a bare res_file name in the
            // working directory, where the run writes it.
            foreach (var item in FileHelper.GetFiles(Managers.EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory))
            {
                if (item.Extension.Equals(".lst"))
                {
                    _flag = true;
                    Modules.SelectedFilePath = item.FullName;
                    break;
                }
            }

            if (_flag == false)
            {
                PopupAlertUI(_("显示目录中没有 lst 文件，无法运行 runrecord 命令"), "信息");
                return;
            }

            // Sets the runrecord mode and module indices, stored as the strings "0", before the
            // Modules view is built, so that view starts with these selections.
            Modules.OutputRunrecordMode = 0;

            Modules.SelectedModuleIndex = "0";

            Modules.SelectedSubModuleIndex = "0";

            var _runRecordWindow = new Views.Modules();

            var _dialogWindow = new Views.Pojo.DialogWindow();
            _dialogWindow.CanResize = ResizeMode.NoResize;
            _dialogWindow.WindowHeader = "NONMEM & PsN - Runrecord";
            _dialogWindow.WindowContent = _runRecordWindow;

            base.OpenWindow(_dialogWindow);
        }

        /// <summary>
        /// 保存确认对话框
        /// </summary>
        /// <param name="content">内容</param>
        public void PopupSaveDialogUI(string content)
        {
            // Public so that other code can also ask this question. OnConfirmClosed turns the
            // user's answer into ConfirmDialogFlag, which the caller reads after this returns.
            var _parameters = new DialogParameters();
            _parameters.Header = _("是否确定关闭 DravoLio Studio?");
            _parameters.Content = content;
            _parameters.OkButtonContent = _("保存所有打开的文件");
            _parameters.CancelButtonContent = _("取消");
            _parameters.Closed = OnConfirmClosed;

            _parameters.Owner = (ContentControl)Application.Current.MainWindow;

            base.OpenConfirmDialog(_parameters);
        }

        /// <summary>
        /// 打开示例项目
        /// </summary>
        private void OpenSampleProjectHandler()
        {
            // The sample project dialog can be resized, and its size comes from the work area,
            // which leaves out the taskbar.
            var _samepleProject = new Views.SampleProject();
            var _dialogWindow = new Views.Pojo.DialogWindow();
            _dialogWindow.WindowHeader = _("示例项目");
            _dialogWindow.WindowContent = _samepleProject;
            _dialogWindow.CanResize = ResizeMode.CanResize;

            double _windowHeight = SystemParameters.WorkArea.Height;

            double _windowWidth = SystemParameters.WorkArea.Width;

            // Height is always 80% of the work area; width is capped at 1015. Example: a 1366 by
            // 728 work area gives 582.4 high and 1015 wide, while a 900-wide work area gives a
            // width of 810 (90%).
            _dialogWindow.WindowHeight = _windowHeight * 0.8;

            if (_windowWidth < 1015)
            {
                _dialogWindow.WindowWidth = _windowWidth * 0.9;
            }
            else
            {
                _dialogWindow.WindowWidth = 1015;
            }

            OpenWindow(_dialogWindow);
        }

        /// <summary>
        /// 另存为
        /// </summary>
        private void SaveAsHandler()
        {
            // Looks up the selected pane in the current content area and goes from its content
            // UserControl to that control's DataContext. Only document view models go on, as
            // IDocument, to run Save As.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene != null)
            {
                var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

                if (_dataContext is DocumentViewModelBase)
                {
                    ((IDocument)_dataContext).SaveAsHandler();
                }
            }
        }

        /// <summary>
        /// 保存所有
        /// </summary>
        private void SaveAllHandler()
        {
            // Sends Save to every open document through the dispatcher, whichever pane is
            // selected.
            DocumentDispatcher.BoardcastCommandHandler(Managers.Services.DocumenHanders.Save);
        }

        /// <summary>
        /// 帮助文档
        /// </summary>
        private void HelpDocumentHandler()
        {
            // Only switches the output area to its help pane; it opens no file or window.
            Output.HelpPaneSelected = true;
        }

        /// <summary>
        /// 撤销
        /// </summary>
        private void UndoHandler()
        {
            // Undo and the edit handlers after it share one pattern. They return quietly when no
            // pane is selected or the pane has no content, then forward to the IDocument of a
            // document view model and do nothing for any other DataContext.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                ((IDocument)_dataContext).UndoHandler();
            }
        }

        /// <summary>
        /// 还原
        /// </summary>
        private void RedoHandler()
        {
            // Forwards Redo to the selected document through IDocument, following the same guards
            // as UndoHandler.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                ((IDocument)_dataContext).RedoHandler();
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        private void CopyHandler()
        {
            // Forwards Copy to the selected document; when nothing is selected or the content is
            // not a document, the command has no effect.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                ((IDocument)_dataContext).CopyHandler();
            }
        }

        /// <summary>
        /// 剪切
        /// </summary>
        private void CutHandler()
        {
            // Forwards Cut to the selected document through IDocument; selections in non-document
            // panes are left alone.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                ((IDocument)_dataContext).CutHandler();
            }
        }

        /// <summary>
        /// 粘贴
        /// </summary>
        private void PasteHandler()
        {
            // Forwards Paste to the selected document under the same lookup and guards as the
            // other edit handlers.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                ((IDocument)_dataContext).PasteHandler();
            }
        }

        /// <summary>
        /// 查找
        /// </summary>
        private void FindHandler()
        {
            // Unlike the generic edit commands, Find is offered only by documents of type NONMEM,
            // so it runs that view model's FindCommand; other document types ignore the request.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.FindCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectedAllHandler()
        {
            // Select-all, like Find, exists only on NONMEM documents. It runs
            // SelectedAllTextCommand with a null parameter and does nothing for other types.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.SelectedAllTextCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 跳转行
        /// </summary>
        private void SkipLineNumberHandler()
        {
            // Go-to-line applies only to NONMEM documents; this handler runs their
            // SkipLineNumberCommand and has no effect elsewhere.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.SkipLineNumberCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 隐藏/显示行
        /// </summary>
        private void CommentHandler()
        {
            // Runs CommentCommand on a selected NONMEM document; other document types and empty
            // selections are ignored.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.CommentCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 模块管理
        /// </summary>
        private void ModuleManageHandler()
        {
            // Launches dravolio-manager.exe from the application directory. A failure to start, such as
            // a missing file, is swallowed and the user sees nothing.
            try
            {
                Process _proc = new Process();
                ProcessStartInfo _info = new ProcessStartInfo();
                String _dravolioPath = AppDomain.CurrentDomain.BaseDirectory + "\\dravolio-manager.exe";
                _info.FileName = _dravolioPath;
                _proc.StartInfo = _info;
                _proc.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 新建数据文件
        /// </summary>
        private void NewDataFileTabHandler()
        {
            // A null path and null extra arguments ask the dispatcher for a new, unsaved Xlsx
            // document in the input area.
            DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Xlsx, "InputGroupArea", null, null);
        }

        /// <summary>
        /// 新建控制文件
        /// </summary>
        private void NewCtlFileTabHandler()
        {
            // Opens a new, unsaved NONMEM document in the editor area, the same way as the data
            // file handler.
            DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.NONMEM, "EditorGroupArea", null, null);
        }

        /// <summary>
        /// WFN 执行
        /// </summary>
        private void WfnExecuteHandler()
        {
            // This and the five run handlers after it are not bound to commands.
            // ModuleShortcutHandler calls them by menu key, and each runs the matching command on
            // the selected NONMEM document, doing nothing for other document types.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.WfnExecuteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// WFN Bootstrap 执行
        /// </summary>
        private void WfnBootstrapExecuteHandler()
        {
            // Runs the bootstrap command on the selected NONMEM document; the lookup and the type
            // check match WfnExecuteHandler.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.WfnBootstrapExecuteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 运行 PsN 的 execute
        /// </summary>
        private void PsnExecuteHandler()
        {
            // Runs PsnExecuteCommand on the selected NONMEM document; nothing happens when no such
            // document is selected.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.PsnExecuteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 运行 PsN 的 vpc
        /// </summary>
        private void PsnVpcExecuteHandler()
        {
            // Runs PsnVpcExecuteCommand on the selected NONMEM document under the same guards.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.PsnVpcExecuteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 运行 PsN 的 bootstrap
        /// </summary>
        private void PsnBootstrapExecuteHandler()
        {
            // Runs PsnBootstrapExecuteCommand on the selected NONMEM document under the same
            // guards.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.PsnBootstrapExecuteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 运行 PsN 的 runrecord
        /// </summary>
        private void PsnRunrecordExecuteHandler()
        {
            // Runs the runrecord command of the selected NONMEM document. This is separate from
            // OutputRunrecordHandler, which uses the working directory rather than a document.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                var _documentViewModelBase = (DocumentViewModelBase)_dataContext;

                if (_documentViewModelBase.DocType == DocumentViewModelBase.DocumentType.NONMEM)
                {
                    var _nonmemDocumentViewModel = _documentViewModelBase as NONMEMDocumentViewModel;

                    _nonmemDocumentViewModel.PsnRunrecordExecuteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void SaveHandler()
        {
            // Saves only the selected document through IDocument; SaveAllHandler covers every open
            // document.
            var _selectedPene = DocumentDispatcher.GetSelectedPane(Content.CurrentArea);

            if (_selectedPene == null || _selectedPene.Content == null)
            {
                return;
            }

            var _dataContext = ((UserControl)((ContentControl)_selectedPene).Content).DataContext;

            if (_dataContext is DocumentViewModelBase)
            {
                ((IDocument)_dataContext).SaveHandler();
            }
        }

        /// <summary>
        /// Set before the background validation starts and cleared on both the success and the
        /// exception path, so a second request during a run only gets the "please wait" dialog.
        /// </summary>
        private bool isValidating = false;

        /// <summary>
        /// 验证模块
        /// </summary>
        /// <param name="args">类型</param>
        private void ValidateModuleHandler(string args)
        {
            // Checked before any prompt, so a request made during a run does not reach the folder
            // picker.
            if (isValidating)
            {
                base.OpenAlertDialog(new DialogParameters()
                {
                    Header = _("信息"),
                    Content = _("验证程序正在执行，请稍后..."),
                    Owner = (ContentControl)Application.Current.MainWindow
                });

                return;
            }

            // A null or empty module argument stops here with an alert and opens no folder dialog.
            if (string.IsNullOrEmpty(args))
            {
                PopupAlertUI(_("请选择示例..."), "信息");
                return;
            }

            // Tells the user the next dialog asks for an output folder, then shows a folder picker
            // that starts on the desktop; cancelling it ends the handler with nothing created.
            PopupAlertUI(_("请选择输出路径"), "信息");

            var _commonOpenFolderDialog = DialogHelper.GetInstance().OpenFolderDialog();

            _commonOpenFolderDialog.IsFolderPicker = true;

            _commonOpenFolderDialog.InitialDirectory = Common.DesktopPath;

            if (_commonOpenFolderDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            var _sb = new StringBuilder();

            var _folorderName = new StringBuilder();
            _folorderName.Append("dravolio_validation_");

            // Builds the argument string "-p <port> -m <modules> -o <folder>". Example: "pk" gives
            // "-p <port> -m pk -o " and a folder named dravolio_validation_pk_<timestamp>.
            _sb.Append(@"-p " + Common.EbtPort);

            if (args.Equals("pk"))
            {
                _sb.Append(@" -m " + args + " -o ");
                _folorderName.Append(args);
            }
            else if (args.Equals("be"))
            {
                _sb.Append(@" -m " + args + " -o ");
                _folorderName.Append(args);
            }
            else if (args.Equals("all"))
            {
                // For "all" the list holds only the enabled modules, for example "-m pk,be" and a
                // folder name ending pk_be when both are on. An argument that is not pk, be or all
                // adds no -m part and only the timestamp to the folder name.
                var _collection = new HashSet<string>();

                if (Common.PkEnabled)
                {
                    _collection.Add("pk");
                }

                if (Common.BeEnabled)
                {
                    _collection.Add("be");
                }

                string _str = String.Join(",", _collection);

                _sb.Append(@" -m " + _str + " -o ");

                string _str2 = String.Join("_", _collection);
                _folorderName.Append(_str2);
            }

            // The timestamp format yyMMdd_hhmmss uses hh, the 12-hour clock, so a 15:04:05 start
            // gives 03 in the hour field.
            _folorderName.Append("_" + DateTime.Now.ToString("yyMMdd_hhmmss"));

            var _subFoloder = _commonOpenFolderDialog.FileName + @"\" + _folorderName.ToString();

            // The subfolder is created before the run so the validation program has a place to
            // write its report.
            if (!FileHelper.ExistsDirectory(_subFoloder))
            {
                Directory.CreateDirectory(_subFoloder);
            }

            // The output path is quoted because it may contain spaces, for example
            // "<chosen>\dravolio_validation_pk_<yyMMdd_hhmmss>".
            _sb.Append(@"""" + _subFoloder + @"""");

            // Set on the UI thread before the task starts, so a second request after this point is
            // already turned away.
            isValidating = true;
            Task.Run(() =>
            {
                try
                {
                    // Progress goes through the shared progressUUID entry on the worker thread,
                    // with the module argument upper-cased in the message.
                    RealtimeProgressService.GetInstance().UpdateForgroundProgress(progressUUID, string.Format(_("正在执行 \"{0}\" 验证程序，请勿执行其他运算操作！"), args.ToUpper()));

                    // Runs the validation program with the arguments built above. The report check
                    // comes after it, so that check only makes sense if this call waits for the
                    // program to end.
                    CmdHelper.ExecuteValidateModule(_sb.ToString());

                    RealtimeProgressService.GetInstance().UpdateForgroundProgress(progressUUID, string.Format(_(" \"{0}\" 验证程序执行完毕，正在输出报告。"), args.ToUpper()), true);

                    // Waits one second before looking for the report file.
                    Thread.Sleep(1000);

                    // The report has a fixed file name inside the new subfolder; its absence is
                    // treated as a failed validation.
                    string _reportFile = _subFoloder + @"\" + @"Modelling and Simulation 功能验证报告.html";

                    if (FileHelper.FileExists(_reportFile))
                    {
                        // Opens the report through ProcessHelper, so it shows in whatever
                        // application handles .html files.
                        ProcessHelper.Start(_reportFile);
                    }
                    else
                    {
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                        {
                            PopupAlertUI(_("数据验证失败，请联系客户服务 (support@vendor.example)"), "信息");
                        });
                    }

                    isValidating = false;
                }
                catch (Exception ex)
                {
                    // The flag is cleared before logging and alerting, so a later request is
                    // accepted even if one of those steps fails.
                    isValidating = false;

                    _logger.Error(ex);

                    RealtimeProgressService.GetInstance().UpdateForgroundProgress(progressUUID, string.Format(_(" \"{0}\" 数据验证失败。"), args.ToUpper()));

                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        PopupAlertUI(_("数据验证失败，请联系客户服务 (support@vendor.example)"), "信息");
                    });
                }
            });
        }

        /// <summary>
        /// Runs one analysis menu entry. Anything other than a ModuleHeadPojo, and any module that
        /// ModuleOptionsHelper reports as disabled for its lower-cased ModuleKey, is ignored
        /// without a message.
        /// </summary>
        private void ModuleShortcutHandler(object args)
        {
            if (args == null || !(args is ValidationPojo.ModuleHeadPojo))
            {
                return;
            }

            var _moduleHeadPojo = (ValidationPojo.ModuleHeadPojo)args;

            if (!ModuleOptionsHelper.ModuleIsEnable(_moduleHeadPojo.ModuleKey.ToLower()))
            {
                return;
            }

            // Six fixed keys run a command on the selected NONMEM document. Any other key opens a
            // new Module document in the editor area, with the module and algorithm keys passed as
            // its extra argument.
            switch (_moduleHeadPojo.Key)
            {
                case "wfn-run":
                    WfnExecuteHandler();
                    break;

                case "wfn-bootstrap":
                    WfnBootstrapExecuteHandler();
                    break;

                case "psn-run":
                    PsnExecuteHandler();
                    break;

                case "psn-vpc":
                    PsnVpcExecuteHandler();
                    break;

                case "psn-bootstrap":
                    PsnBootstrapExecuteHandler();
                    break;

                case "psn-runrecord":
                    PsnRunrecordExecuteHandler();
                    break;

                default:
                    var _moduleAlgorithmStruct = new ModuleAlgorithmStruct
                    {
                        ModuleKey = _moduleHeadPojo.ModuleKey,
                        AlgorithmKey = _moduleHeadPojo.Key
                    };

                    DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Module, "EditorGroupArea", null, new object[] { _moduleAlgorithmStruct });
                    break;
            }
        }

        /// <summary>
        /// Runs only when the routed event came from the menu item whose header equals the
        /// translated "分析" (Analysis) text, and only when headers are loaded. The service then
        /// refreshes the existing items in place by ModuleKey and does not replace the collection.
        /// </summary>
        private void RefreshAnalysisMenuHeadsHandler(object args)
        {
            var _radRoutedEventArgs = (RadRoutedEventArgs)args;

            if (_radRoutedEventArgs.OriginalSource is RadMenuItem)
            {
                // Compares with the translated string, so the match follows the current UI
                // language; a header set in any other form would not match.
                if (((RadMenuItem)_radRoutedEventArgs.OriginalSource).Header.Equals(_("分析")))
                {
                    if (this.AnalysisMenuHeads != null && this.AnalysisMenuHeads.Count > 0)
                    {
                        this._headerService.RefreshModuleHeadPojo(this.AnalysisMenuHeads, "ModuleKey");
                    }
                }
            }
        }

        /// <summary>
        /// Reconnects to the background "ebt" service. It stops the timer, disposes the registered
        /// service, then polls the local endpoint at the current port under /env once a second
        /// until CheckEnvIsActive succeeds. Only after that, on the UI thread, does it restart the
        /// timer and call InitAlgorithm.
        /// </summary>
        private void DebugHandler()
        {
            EbtTimer.Close();

            BackgroundServiceManager.Dispose("ebt");

            // The port is read once for the user messages; the proxy URL below reads
            // Common.EbtPort again.
            int _ebtPort = Common.EbtPort;
            PopupAlertUI(_("Ebt后台已关闭，尝试重新连接。") + Environment.NewLine + string.Format(_("当前端口号为 {0}"), _ebtPort), "信息");

            var _xmlRpcProxy = XmlRpcHandler.GetImportModuleProxy();
            _xmlRpcProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env";

            Task.Run(() =>
            {
                // Every tenth failed attempt shows an alert and resets the count to zero, so the
                // loop has no limit and warns about every ten seconds until the service answers.
                // Example: success on the third try comes after about two seconds of waiting.
                int tryTimes = 0;
                while (true)
                {
                    try
                    {
                        tryTimes++;
                        _xmlRpcProxy.CheckEnvIsActive();

                        break;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(1000);

                        if (tryTimes >= 10)
                        {
                            DispatcherHelper.UIDispatcher.Invoke(() =>
                            {
                                PopupAlertUI(_("未检测到连接，请再次尝试。") + Environment.NewLine + string.Format(_("当前端口号为 {0}"), _ebtPort), "信息");
                            });
                            tryTimes = 0;
                        }
                        continue;
                    }
                }

                // Runs only after a successful check, so the timer and algorithm setup never start
                // against a service that has not answered.
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    EbtTimer.Start();
                    InitAlgorithm();
                });
            });
        }
    }
}
