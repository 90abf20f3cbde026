/*
 * Drives the main window's lifetime: start-up checks, reopening a project's documents, the exit
 * confirmation and shutdown sequence, and restarting into another project. Construction checks the
 * engine version and the project file. The Loaded command then checks for updates and news on a
 * worker task while OpenProjectFile reopens the editor and input documents returned by the
 * service. Closing the window is always cancelled in PreviewClosedHandler; once the user confirms,
 * Exit runs on a worker task, and its final Shutdown swaps in a no-op close command so the close
 * passes through. _isExiting guards Exit and Restart against overlapping runs, and _exitFailed
 * tells Restart whether to continue.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using DravoLio.Managers;
using DravoLio.Managers.Services;
using DravoLio.Models.BackgroundService;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Exceptions;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using Newtonsoft.Json;
using NGettext.Wpf;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace DravoLio.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private readonly DravoLio.Services.IMainService _mainService;

        private Visibility _isProjectVisibility;

        /// <summary>
        /// When true at exit, the documents open in both areas are handed to the service; when
        /// false, a workspace.xml is written into the project archive instead and the service
        /// receives nulls.
        /// </summary>
        private bool _exitSavedFlag;
        /// <summary>
        /// Set just before the exit confirm dialog opens, naming either the project or the program
        /// depending on the environment mode.
        /// </summary>
        private string _exitSavedTickText;

        /// <summary>
        /// Snapshots taken when the window starts closing, each keyed by the selected pane index
        /// and holding the open file paths; Exit passes them on only when ExitSavedFlag is set.
        /// </summary>
        private Dictionary<int, List<string>> _editorOpenedDocumentDic;
        private Dictionary<int, List<string>> _inputOpenedDocumentDic;

        /// <summary>
        /// Set for the duration of Exit and cleared in its finally block; Exit and the project-path
        /// Restart return at once while it is set.
        /// </summary>
        private bool _isExiting;

        /// <summary>
        /// Reset at the start of each Exit and set when any step throws; Restart reads it after
        /// Exit(false) to decide whether to launch the new process.
        /// </summary>
        private bool _exitFailed;

        public MainViewModel(DravoLio.Services.IMainService mainService)
        {
            _mainService = mainService;

            Init();
            InitCommands();
        }

        public Visibility IsProjectVisibility
        {
            get { return _isProjectVisibility; }
            set
            {
                if (_isProjectVisibility != value)
                {
                    _isProjectVisibility = value;
                    OnPropertyChanged("IsProjectVisibility");
                }
            }
        }

        public bool ExitSavedFlag
        {
            get { return _exitSavedFlag; }
            set
            {
                if (_exitSavedFlag != value)
                {
                    _exitSavedFlag = value;
                    OnPropertyChanged("ExitSavedFlag");
                }
            }
        }

        public string ExitSavedTickText
        {
            get { return _exitSavedTickText; }
            set
            {
                if (_exitSavedTickText != value)
                {
                    _exitSavedTickText = value;
                    OnPropertyChanged("ExitSavedTickText");
                }
            }
        }

        public RelayCommand<object> HostCreatedCommand { get; set; }

        public RelayCommand<object> LoadedCommand { get; set; }

        public RelayCommand<object> PreviewClosedCommand { get; set; }

        public RelayCommand<object> ExitCommand { get; set; }

        public RelayCommand<object> DoNotSaveCommand { get; set; }

        private void Init()
        {
            //检测版本信息
            var localEBTVersion = FileHelper.GetEbtVersion(); //获取本地计算引擎版本
            // A version mismatch only shows a message; start-up continues.
            if (!Constants.LOCAL_EBT_VERSION.Equals(localEBTVersion)) //判断当前引擎版本号与引擎的版本号是否相同
            {
                var versionMessage = string.Format(NGettext.Wpf.Translation._("版本号不一致：当前版本号 {0}，所需版本号 {1}"), localEBTVersion, Constants.LOCAL_EBT_VERSION);
                PopupAlertUI(versionMessage, "信息");
            }

            // An invalid project stops Init after the alert, so the two flag resets below are
            // skipped; construction still finishes and InitCommands still runs.
            if (!_mainService.ValidateProjectFile())
            {
                PopupAlertUI(NGettext.Wpf.Translation._("打开项目失败"), NGettext.Wpf.Translation._("错误"));
                return;
            }

            _exitSavedFlag = false;
            Common.IsClearWorkflowFlag = false;
        }

        private void InitCommands()
        {
            HostCreatedCommand = new RelayCommand<object>(x => HostCreatedHandler(x));
            LoadedCommand = new RelayCommand<object>(x => LoadedHandler(x));
            PreviewClosedCommand = new RelayCommand<object>(x => PreviewClosedHandler(x));
            DoNotSaveCommand = new RelayCommand<object>(x => DoNotSaveHandler(x));
        }

        private void HostCreatedHandler(object args)
        {
            var hostWindowCreatedEventArgs = args as HostWindowCreatedEventArgs;

            //Set window topmost to get it to Activated
            hostWindowCreatedEventArgs.HostWindow.Topmost = true;
            hostWindowCreatedEventArgs.HostWindow.Topmost = false;
            // Later code that reads Application.Current.MainWindow then gets this newly created
            // host window.
            Application.Current.MainWindow = hostWindowCreatedEventArgs.HostWindow;
        }

        private void LoadedHandler(object args)
        {
            // The update and news checks run on a worker task so they do not block loading, and
            // any exception is handed to ExceptionHandler inside the task; OpenProjectFile below
            // runs at once on the calling thread without waiting for it.
            Task.Run(() =>
            {
                try
                {
                    if (_mainService.ValidateUpdateServerVersion())
                    {
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                        {
                            // The update view and its dialog are WPF objects, so they are built
                            // inside the dispatcher call.
                            var checkUpdate = new CheckUpdate(false);
                            var dialogWindow = new DialogWindow
                            {
                                WindowHeader = NGettext.Wpf.Translation._("检查更新"),
                                WindowContent = checkUpdate
                            };
                            OpenCheckUpdateWindow(dialogWindow);
                        });

                        // News is refreshed only when the update server version check returned
                        // true.
                        UpdateNews();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.Handling(ex);
                }
            });

            OpenProjectFile();
        }

        private void PreviewClosedHandler(object args)
        {
            var eventArgs = args as WindowPreviewClosedEventArgs;
            // The pane snapshots are taken before the user is asked, so they hold the panes as
            // they were when the close was requested.
            _editorOpenedDocumentDic = GetOpenedDocumentList(Editor.Panes);
            _inputOpenedDocumentDic = GetOpenedDocumentList(Input.Panes);
            var exitMessageText = NGettext.Wpf.Translation._("您是否确定关闭 DravoLio Studio?");

            // Both branches show the same dialog; they differ only in the checkbox label naming
            // the project or the program.
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                ExitSavedTickText = string.Format(NGettext.Wpf.Translation._("下次打开{0}时重新打开所有文件"), "项目");
                var result = PopupContainsCheckboxConfirmDialog(exitMessageText , "信息");
                if (result == true)
                {
                    // Exit runs off the UI thread so the dialog handler returns at once; only its
                    // final shutdown is dispatched back to the UI thread.
                    Task.Run(() =>
                    {
                        Exit();
                    });
                }
            }
            else
            {
                ExitSavedTickText = string.Format(NGettext.Wpf.Translation._("下次打开{0}时重新打开所有文件"), "程序");
                var result = PopupContainsCheckboxConfirmDialog(exitMessageText, "信息");
                if (result == true)
                {
                    Task.Run(() =>
                    {
                        Exit();
                    });
                }
            }
      
            // Cancelling on every path keeps the window open while Exit runs or after the user
            // declines; the window actually closes only through Application.Current.Shutdown.
            eventArgs.Cancel = true;
        }

        private void DoNotSaveHandler(object args)
        {
            // The parameter is the RadConfirm content; its parent RadWindow is closed with
            // DialogResult false and PromptResult "False", which InputViewModel's preview handler
            // reads as the choice not to save, so the pane still closes.
            var radWindow = (args as RadConfirm).ParentOfType<RadWindow>();
            radWindow.DialogResult = false;
            radWindow.PromptResult = false.ToString();
            radWindow.Close();
        }

        private void UpdateNews()
        {
            var list = new List<Object[]>();
            try
            {
                list = _mainService.GetNewsList();
            }
            catch(Exception e)
            {
                ExceptionHandler.Handling(e);
                return;
            }

            // An empty list leaves the current news items untouched, because the clear below is
            // reached only when there is something to show.
            if (list.Count == 0)
            {
                return;
            }

            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                Editor.NewsItems.Clear();
            });

            // The last two entries are shown, newest last first: with five entries, index 4 is
            // added and then index 3; a single entry is shown alone. Positions 0 to 3 of each
            // entry are read as title, content, date and address, and a non-string value becomes
            // null through the as cast.
            if (list.Count >= 2)
            {
                UpdateNewItems(list[list.Count - 1][0] as String, list[list.Count - 1][1] as String, list[list.Count - 1][2] as String, list[list.Count - 1][3] as String);
                UpdateNewItems(list[list.Count - 2][0] as String, list[list.Count - 2][1] as String, list[list.Count - 2][2] as String, list[list.Count - 2][3] as String);
            }
            else
            {
                UpdateNewItems(list[0][0] as String, list[0][1] as String, list[0][2] as String, list[0][3] as String);
            }
        }

        private void UpdateNewItems(string title, string content, string date, string address)
        {
            // Caps the news list at two items and skips a title that is already shown, so two
            // entries with the same title yield one item.
            if (Editor.NewsItems.Count >= 2)
            {
                return;
            }

            foreach (News newsItem in Editor.NewsItems)
            {
                if (newsItem.Title == title)
                {
                    return;
                }

            }

            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                var newsItem = CreateNewsItem(title, content, date, address);
                Editor.NewsItems.Add(newsItem);
            });
        }

        private News CreateNewsItem(string title, string description, string date, string linkUrl)
        {
            var newsItem = new News()
            {
                Title = title,
                Description = description,
                Date = date,
                LinkUrl = linkUrl
            };

            return newsItem;
        }

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public void Exit(bool needExit = true)
        {
            if (_isExiting)
            {
                return;
            }
            _isExiting = true;
            _exitFailed = false;

            // Exit may run on a worker task, so that thread's UI culture is set to the configured
            // language before the footer status texts below are built.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);

            //Clock 停止
            RealtimeProgressService.GetInstance().StopTimeTick();
            Footer.IsBusy = true;
            Footer.ProgressValue = -1;
            // Each step updates BusyContent with a percentage suffix, running 10, 30, 70, 90 and
            // 100 through the sequence below.
            Footer.BusyContent = NGettext.Wpf.Translation._("准备退出...") + " 10%";            
            try
            {
                if (!ExitSavedFlag)
                {
                    // The workspace file is written to the project temp directory, then stored
                    // into the project zip under the entry name workspace.xml.
                    var xmlPath = Common.ProjectTempDirectory + @"\workspace.xml";
                    LinqToXmlHelper.CreateWorkspaceXmlFile(xmlPath, EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory);
                    ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, xmlPath, "workspace.xml");

                    _mainService.Exit(null, null);
                }
                else
                {
                    _mainService.Exit(_editorOpenedDocumentDic, _inputOpenedDocumentDic);
                }

                Footer.BusyContent = NGettext.Wpf.Translation._("正在清空命令行环境...") + " 30%";
                Terminal.BrowserManager.CleanTerminals();
               
                Footer.BusyContent = NGettext.Wpf.Translation._("正在保存项目文件...") + " 70%";
                ProjectAutoSaveService.GetInstance().StopTimeTick();
                ProjectExplorerViewModel.SaveProjectNodes();
                
                Footer.BusyContent = NGettext.Wpf.Translation._("正在退出计算引擎...") + " 90%";
                // The engine background service is disposed before the whole temp directory is
                // deleted recursively.
                BackgroundServiceManager.Dispose("ebt");
                if (Directory.Exists(Common.AllTempDirectory))
                {
                    Directory.Delete(Common.AllTempDirectory, true);
                }

                Footer.BusyContent = NGettext.Wpf.Translation._("正在退出...") + " 100%";
                // Exit(false) from Restart stops here without shutting down, so the caller can
                // start the new process first.
                if (needExit)
                {
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        // Replacing the close command with a no-op and raising the change means
                        // the close raised by Shutdown is not cancelled and re-prompted by
                        // PreviewClosedHandler.
                        PreviewClosedCommand = new RelayCommand<object>(x => { });
                        OnPropertyChanged("PreviewClosedCommand");
                        Application.Current.Shutdown();
                    });
                }
                
            }
            catch (Exception exc)
            {
                // Any failing step leaves the application running with the busy indicator off, and
                // _exitFailed tells Restart not to launch a new process.
                _logger.Error(exc);
                _exitFailed = true;
                Footer.IsBusy = false;
                return;
            }
            finally
            {
                // Runs after both success and failure, so Exit can be started again later.
                _isExiting = false;
            }

        }

        public void Restart(string projFileName)
        {
            if (_isExiting)
            {
                return;
            }

            var editorPaneCount = Editor.Panes.Count;
            var inputPaneCount = Input.Panes.Count;

            // Any editor pane counts, but input panes count only above one: with no editor panes
            // and exactly one input pane, no save prompt is shown.
            if (editorPaneCount > 0 || inputPaneCount > 1)
            {
                Header.PopupSaveDialogUI(NGettext.Wpf.Translation._("新建项目将关闭现在所有文件，是否保存？"));
                if (Header.ConfirmDialogFlag)
                {
                    // A confirmed prompt broadcasts Save to every open document before the exit
                    // sequence starts.
                    DocumentDispatcher.BoardcastCommandHandler(Managers.Services.DocumenHanders.Save);
                }
            }

            Task.Run(() =>
            {
                Exit(false);
                if (_exitFailed)
                {
                    return;
                }
                
                var strApp = Application.ResourceAssembly.Location;
                var appPath = Path.Combine(strApp);
                // The project path is quoted so a path containing spaces arrives as one argument,
                // and the new process starts in the project's folder.
                var argument = "\"" + projFileName + "\"";
                var workingDirectory = Path.GetDirectoryName(projFileName);
                Process process = new Process();
                process.StartInfo.FileName = strApp;
                process.StartInfo.Arguments = argument;
                process.StartInfo.WorkingDirectory = workingDirectory;
                // The new instance is started before this one shuts down on the UI thread.
                process.Start();
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    PreviewClosedCommand = new RelayCommand<object>(x => { });
                    OnPropertyChanged("PreviewClosedCommand");
                    Application.Current.Shutdown();
                });
            });
        }

        public void Restart()
        {
            // Starts a new instance with no project argument in the default working directory; the
            // engine is disposed first, but none of Exit's save or cleanup steps run.
            BackgroundServiceManager.Dispose("ebt");
            var strApp = Application.ResourceAssembly.Location;
            var appPath = Path.Combine(strApp);

            Process process = new Process();
            process.StartInfo.FileName = strApp;
            process.StartInfo.WorkingDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            process.Start();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 打开项目文件（*.psn）：新打开文件，创建工作空间
        /// </summary>
        public void OpenProjectFile()
        {
            var workingPath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            Dictionary<int, List<string>> editorFiles = null;
            Dictionary<int, List<string>> inputFiles = null;
            try
            {
                // The service supplies the working path and, for each area, a map from the pane
                // index to activate to the files to open; a failure shows an alert and opens
                // nothing.
                _mainService.OpenProjectFile(out workingPath, out editorFiles, out inputFiles);
            }
            catch (Exception ex)
            {
                PopupAlertUI(NGettext.Wpf.Translation._("打开项目失败。"), NGettext.Wpf.Translation._("错误"));
                ExceptionHandler.Handling(ex);
                return;
            }

            foreach (var item in editorFiles)
            {
                foreach (var file in item.Value)
                {
                    // Files ending in .masjson open as Module documents and every other editor
                    // file as NONMEM, and each is pinned right after opening.
                    if (file.EndsWith(".masjson"))
                    {
                        DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Module, "EditorGroupArea", file);
                        DocumentDispatcher.PinDocumentPane(DocumentViewModelBase.DocumentType.Module, file);
                    }
                    else
                    {
                        DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.NONMEM, "EditorGroupArea", file);
                        DocumentDispatcher.PinDocumentPane(DocumentViewModelBase.DocumentType.NONMEM, file);
                    }
                }
                // After all files of an entry are opened, the pane at the entry's key index is
                // made active.
                DocumentDispatcher.ActiveSpecifedPane(item.Key, "EditorGroupArea");

            }

            foreach (var item in inputFiles)
            {
                foreach (var file in item.Value)
                {
                    DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Xlsx, "InputGroupArea", file);
                    DocumentDispatcher.PinDocumentPane(DocumentViewModelBase.DocumentType.Xlsx, file);
                }
                DocumentDispatcher.ActiveSpecifedPane(item.Key, "InputGroupArea");
            }

            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                if (EnvironmentManager.DravolioEnvironment.PsnEnabled)
                {
                    IsProjectVisibility = Visibility.Visible;
                }
                else
                {
                    IsProjectVisibility = Visibility.Hidden;
                }
                Content.ProjectPaneSelected = true;
                // In project mode the explorer roots at the folder holding the project archive;
                // otherwise it uses the working path returned by the service.
                Explorer.DefaultWorkingDirectory = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);
            }
            else
            {
                Content.FilePaneSelected = true;
                IsProjectVisibility = Visibility.Hidden;
                Explorer.DefaultWorkingDirectory = workingPath;
            }
        }

        private Dictionary<int, List<string>> GetOpenedDocumentList(ObservableCollection<RadPane> documentTabs)
        {
            // Builds a single-entry dictionary: the key is the index of the selected pane, 0 when
            // none is selected, and the value lists every pane's AbsoluteFilePath in order. For
            // panes a, b and c with b selected, the result is {1: [a, b, c]}, the same shape that
            // OpenProjectFile iterates.
            var resultList = new Dictionary<int, List<string>>();
            var selectedIndex = 0;
            var imageKeyList = new List<string>();

            foreach (RadPane item in documentTabs)
            {
                if (item.IsSelected)
                {
                    selectedIndex = documentTabs.IndexOf(item);
                }

                var documentModuleItem = (DocumentViewModelBase)((UserControl)item.Content).DataContext;
                imageKeyList.Add(documentModuleItem.AbsoluteFilePath);
            }
            resultList.Add(selectedIndex, imageKeyList);

            return resultList;
        }
    }
}
