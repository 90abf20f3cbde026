/*
 * Drives a file explorer panel: commands act on an ExplorerControl passed as the command
 * parameter, or on the control captured from an "ExplorerInit" message when the parameter is null.
 * Opening a file routes it by suffix to an editor document, a table document, a Messenger "Open"
 * message or an external process, then refreshes the recent-files list. Setting the working
 * directory writes the path to the environment and GlobalOptions and sends drive and cd commands
 * over the "SetCurrentDiretory" token. The constructor runs Init, InitCommands, then InitMessages.
 * Handlers that fall back to _explorer need the init message to arrive first.
 */
#region 命名空间

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Exceptions;
using DravoLio.Utilities.Helpers;
using NGettext.Wpf;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.IO;
using Telerik.Windows.Controls.FileDialogs;
#endregion

namespace DravoLio.ViewModels
{
    /// <summary>
    /// 资源管理器 :视图模型
    /// </summary>
    public class ExplorerViewModel : ViewModelBase
    {
        #region 成员变量

        /// <summary>
        /// Handles directory navigation, saving the hidden-file setting, NONMEM result XML
        /// validation and finding the XML beside a .lst file; handlers catch its exceptions and
        /// pass them to ExceptionHandler.
        /// </summary>
        private readonly IExplorerService _explorerService;

        #endregion

        #region 成员属性

        /// <summary>
        /// 命令:向上级目录
        /// </summary>
        public RelayCommand<object> UpFolderCommand { get; set; }

        /// <summary>
        /// 命令:设为工作目录
        /// </summary>
        public RelayCommand<object> SetAsWorkingDirCommand { get; set; }

        /// <summary>
        /// 命令:跳转至工作目录
        /// </summary>
        public RelayCommand<object> GoToWorkingDirCommand { get; set; }

        /// <summary>
        /// 命令:在Windows中打开
        /// </summary>
        public RelayCommand<object> ShowWindowExplorerCommand { get; set; }

        /// <summary>
        /// 命令:显示或隐藏隐藏文件夹和文件
        /// </summary>
        public RelayCommand ShowHiddenFilesCommand { get; set; }

        /// <summary>
        /// 命令:双击鼠标
        /// </summary>
        public RelayCommand<object> MouseDoubleClickCommand { get; set; }

        /// <summary>
        /// 命令:拷贝路径
        /// </summary>
        public RelayCommand<object> CopyPathCommand { get; set; }

        /// <summary>
        /// 命令:删除项
        /// </summary>
        public RelayCommand<object> DeleteCommand { get; set; }

        /// <summary>
        /// 命令:打开选择的文件
        /// </summary>
        public RelayCommand<string> OpenSelectedFileCommand { get; set; }

        /// <summary>
        /// 命令:跳转至桌面
        /// </summary>
        public RelayCommand<object> GoToDesktopCommand { get; set; }

        /// <summary>
        /// 命令:过滤器选项改变
        /// </summary>
        public RelayCommand<object> SelectionChangedCommand { get; set; }

        /// <summary>
        /// 默认工作目录
        /// </summary>
        public string DefaultWorkingDirectory
        {
            get => _defaultWorkingDirectory;
            set
            {
                if (_defaultWorkingDirectory != value)
                {
                    _defaultWorkingDirectory = value;
                    OnPropertyChanged("DefaultWorkingDirectory");
                }
            }
        }
        private string _defaultWorkingDirectory;
        /// <summary>
        /// 文字内容:显示或隐藏隐藏文件夹和文件
        /// </summary>
        public string ShowHiddenText
        {
            // Label for the toggle, naming the action the next click performs, so it is the
            // opposite of ShowHiddenFiles: true shows the "不显示隐藏文件" text.
            get => _showHiddenText;
            set
            {
                if (_showHiddenText != value)
                {
                    _showHiddenText = value;
                    OnPropertyChanged("ShowHiddenText");
                }
            }
        }
        private string _showHiddenText;

        /// <summary>
        /// 是否显示Hidden文件夹和文件
        /// </summary>
        public bool ShowHiddenFiles
        {
            get => _showHiddenFiles;
            set
            {
                if (_showHiddenFiles != value)
                {
                    _showHiddenFiles = value;
                    OnPropertyChanged("ShowHiddenFiles");
                }
            }
        }
        private bool _showHiddenFiles;

        /// <summary>
        /// 过滤器选项
        /// </summary>
        public ObservableCollection<string> FilterItems
        {
            // Holds three translated entries whose positions 0 (all), 1 (model) and 2 (result) are
            // the values SelectionChangedHandler writes to SelectedFilterIndex.
            get => _filterItems;
            set
            {
                if (_filterItems != value)
                {
                    _filterItems = value;
                    OnPropertyChanged("FilterItems");
                }
            }
        }
        private ObservableCollection<string> _filterItems;

        /// <summary>
        /// 过滤器选中项index
        /// </summary>
        public int SelectedFilterIndex
        {
            get => _selectedFilterIndex;
            set
            {
                if (_selectedFilterIndex != value)
                {
                    _selectedFilterIndex = value;
                    OnPropertyChanged("SelectedFilterIndex");
                }
            }
        }
        private int _selectedFilterIndex;

        /// <summary>
        /// Null until an "ExplorerInit" message arrives; every handler given a null parameter,
        /// except UpFolderHandler, dereferences it.
        /// </summary>
        private ExplorerControl _explorer;

        #endregion

        #region 构造方法

        /// <summary>
        /// 构造函数
        /// </summary>
        public ExplorerViewModel(IExplorerService explorerService)
        {
            // Init writes backing fields before commands exist, and message registration comes
            // last, so no message is handled before commands are created.
            _explorerService = explorerService;
            Init();
            InitCommands();
            InitMessages();
        }

        #endregion

        #region 公开的方法

        #region handler相关

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommands()
        {
            // Commands typed on object expect an ExplorerControl or null; OpenSelectedFileCommand
            // takes a file path string instead.
            UpFolderCommand = new RelayCommand<object>(x => UpFolderHandler(x));
            SetAsWorkingDirCommand = new RelayCommand<object>(x => SetAsWorkingDirHandler(x));
            GoToWorkingDirCommand = new RelayCommand<object>(x => GoToWorkingDirHandler(x));
            ShowWindowExplorerCommand = new RelayCommand<object>(x => ShowWindowExplorerHandler(x));
            ShowHiddenFilesCommand = new RelayCommand(ShowHiddenFilesHandler);
            MouseDoubleClickCommand = new RelayCommand<object>(x => MouseDoubleClickHandler(x));
            CopyPathCommand = new RelayCommand<object>(x => CopyPathHandler(x));
            DeleteCommand = new RelayCommand<object>(x => DeleteHandler(x));
            OpenSelectedFileCommand = new RelayCommand<string>(x => OpenSelectedFileHandler(x));
            GoToDesktopCommand = new RelayCommand<object>(x => GoToDesktopHandler(x));
            SelectionChangedCommand = new RelayCommand<object>(x => SelectionChangedHandler(x));
        }

        /// <summary>
        /// 向上级
        /// </summary>
        private void UpFolderHandler(object args)
        {
            // A null parameter is ignored here, unlike the other handlers, which fall back to
            // _explorer.
            if (args != null)
            {
                ExplorerControl explorer = args as ExplorerControl;
                string currentFilePath = explorer.CurrentDirectoryPath;
                try
                {
                    // The control is then set from the process current directory, so it follows
                    // whatever directory the service leaves current.
                    _explorerService.BackToPreviousDirectory(currentFilePath);
                    explorer.CurrentDirectoryPath = Directory.GetCurrentDirectory();
                }
                catch (Exception ex)
                {
                    // If the service throws, the path assignment above is skipped and the control
                    // keeps its old directory.
                    ExceptionHandler.Handling(ex);
                }
            }
        }
        /// <summary>
        /// 设为工作目录
        /// </summary>
        private void SetAsWorkingDirHandler(object args)
        {
            // Both branches do the same work; this one uses the captured control, the else branch
            // the control passed in.
            if (args == null)
            {
                EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = _explorer.CurrentDirectoryPath;
                GlobalOptions.DefaultWorkingDirectory = _explorer.CurrentDirectoryPath;
                EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = _explorer.CurrentDirectoryPath;
                // Backslashes are doubled before building command text, e.g. C:\data\run becomes
                // C:\\data\\run.
                string newPath = _explorer.CurrentDirectoryPath.Replace("\\", "\\\\");
                // The prefix length is the index of ':' in the application base directory; with
                // base D:\App\ that index is 1, so path C:\\data gives "C" + ":;" = "C:;".
                string fileDisk = newPath.Substring(0, AppDomain.CurrentDomain.BaseDirectory.IndexOf(':')) + ":;";
                // The drive message is sent before the cd message on the same token, so the
                // receiver switches drive before changing directory.
                Messenger.Default.Send(new NotificationMessage<string>(this, fileDisk, "SetCurrentDiretory"));
                string command = "cd " + newPath;
                Messenger.Default.Send(new NotificationMessage<string>(this, command, "SetCurrentDiretory"));
                // The escaped path, not the raw one, is passed to the environment update.
                EnvironmentManager.UpdateDefaultWorkingDirecotry(newPath);
            }
            else
            {
                var explorer = args as ExplorerControl;
                EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = explorer.CurrentDirectoryPath;
                GlobalOptions.DefaultWorkingDirectory = explorer.CurrentDirectoryPath;
                string newPath = explorer.CurrentDirectoryPath.Replace("\\", "\\\\");
                string fileDisk = newPath.Substring(0, AppDomain.CurrentDomain.BaseDirectory.IndexOf(':')) + ":;";
                Messenger.Default.Send(new NotificationMessage<string>(this, fileDisk, "SetCurrentDiretory"));
                string command = "cd " + newPath;
                Messenger.Default.Send(new NotificationMessage<string>(this, command, "SetCurrentDiretory"));
                EnvironmentManager.UpdateDefaultWorkingDirecotry(newPath);
            }
        }
        /// <summary>
        /// 跳转至已设置工作目录
        /// </summary>
        private void GoToWorkingDirHandler(object args)
        {
            // Reads the value SetAsWorkingDirHandler stores in the environment.
            string changedPath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            if (args == null)
            {
                _explorer.CurrentDirectoryPath = changedPath;
            }
            else
            {
                var explorer = args as ExplorerControl;
                explorer.CurrentDirectoryPath = changedPath;
            }
        }
        /// <summary>
        /// 在Windows中打开
        /// </summary>
        private void ShowWindowExplorerHandler(object args)
        {
            if(args == null)
            {
                // The directory path is handed to ProcessHelper.Start.
                ProcessHelper.Start(_explorer.CurrentDirectoryPath);
            }
            else
            {
                var explorer = args as ExplorerControl;
                ProcessHelper.Start(explorer.CurrentDirectoryPath);
            }
        }

        /// <summary>
        /// 显示或隐藏隐藏文件夹和文件
        /// </summary>
        private void ShowHiddenFilesHandler()
        {
            // Flips the flag and sets the label to describe the reverse action.
            if (this.ShowHiddenFiles)
            {
                ShowHiddenText = Translation._("显示隐藏文件");
                ShowHiddenFiles = false;
            }
            else
            {
                ShowHiddenText = Translation._("不显示隐藏文件");
                ShowHiddenFiles = true;
            }

            try
            {
                // Runs after the property has flipped; if the service throws, the flag and label
                // stay flipped.
                _explorerService.UpdateShowHiddenFiles(ShowHiddenFiles);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handling(ex);
            }
        }

        /// <summary>
        /// 双击鼠标
        /// </summary>
        private void MouseDoubleClickHandler(object args)
        {
            // Forwards the control's SelectedFileName; an empty name makes OpenSelectedFileHandler
            // return at once.
            string currentFilePath = (args as ExplorerControl).SelectedFileName;
            OpenSelectedFileHandler(currentFilePath);
        }

        /// <summary>
        /// 拷贝路径
        /// </summary>
        private void CopyPathHandler(object args)
        {
            if (args == null)
            {
                string currentPath = _explorer.CurrentDirectoryPath;
                // An empty path copies nothing and shows no alert.
                if (string.IsNullOrEmpty(currentPath))
                    return;
                Clipboard.SetDataObject(currentPath);
                PopupAlertUI(Translation._("当前路径已拷贝至粘贴板"), "信息");
            }
            else
            {
                string currentPath = (args as ExplorerControl).CurrentDirectoryPath;
                if (string.IsNullOrEmpty(currentPath))
                    return;
                Clipboard.SetDataObject(currentPath);
                PopupAlertUI(Translation._("当前路径已拷贝至粘贴板"), "信息");
            }

        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteHandler(object args)
        {
            var explorer = args as ExplorerControl;
            // With no selection there is no prompt; the Telerik delete command runs only after
            // confirmation and gets the control as its parameter.
            if (explorer.SelectedFileNames != null)
            {
                bool IsConfirmed = PopupConfirmUI(Translation._("确定删除选中项？"), "信息");
                if (IsConfirmed)
                {
                    FileDialogsCommands.Delete.Execute(explorer);
                }
            }
        }

        /// <summary>
        /// 打开选择的文件
        /// </summary>
        public void OpenSelectedFileHandler(string selectedFileName)
        {
            // Null or empty input returns without any message.
            if (string.IsNullOrEmpty(selectedFileName))
                return;

            // Branches below compare this suffix with exact string equality.
            string fileSuffix = FileHelper.GetScriptFileSuffix(selectedFileName);

            // A missing file only raises an alert; the recent-files update lives in the else
            // branch and is skipped.
            if (!FileHelper.FileExists(selectedFileName))
            {
                PopupAlertUI(Translation._("文件不存在"), "信息");
            }
            else
            {
                // Model files open as NONMEM documents in "EditorGroupArea" and update the
                // editor's workflow item.
                if (fileSuffix.Equals(".ctl") || fileSuffix.Equals(".mod"))
                {
                    DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.NONMEM, "EditorGroupArea", selectedFileName);
                    Editor.UpdateExtWorkflowItem(selectedFileName);
                }
                else if (fileSuffix.Equals(""))
                {
                    // A file with no suffix opens as a table only when the helper recognises it as
                    // NONMEM output; otherwise nothing happens.
                    bool onNonmemOutputFlag = FileHelper.CheckIsNonmemOutputFile(selectedFileName);
                    if (onNonmemOutputFlag)
                    {
                        DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Xlsx, "InputGroupArea", selectedFileName);
                    }
                }
                else if (fileSuffix.Equals(".csv"))
                {
                    DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Xlsx, "InputGroupArea", selectedFileName);
                }
                else if (fileSuffix.Equals(".xml"))
                {
                    try
                    {
                        // Only XML that passes validation is sent as an "Open" message; a
                        // validation exception shows the unsupported-file alert.
                        if (_explorerService.ValidateNONMEMResultXmlFile(selectedFileName))
                        {
                            Messenger.Default.Send(new NotificationMessage<string>(this, Files, selectedFileName, "Open"));
                        }
                    }
                    catch (Exception ex)
                    {
                        PopupAlertUI(Translation._("不支持该文件"), "信息");
                        ExceptionHandler.Handling(ex);
                    }
                }
                else if (fileSuffix.Equals(".lst"))
                {
                    try
                    {
                        // For a listing file, the XML path the service derives is opened if it
                        // exists, otherwise the .lst itself goes to ProcessHelper.Start.
                        string xmlFilePath = _explorerService.GetXmlFilePathWithInLstDirectory(selectedFileName);
                        if (FileHelper.FileExists(xmlFilePath))
                        {
                            Messenger.Default.Send(new NotificationMessage<string>(this, Files, xmlFilePath, "Open"));
                        }
                        else
                        {
                            ProcessHelper.Start(selectedFileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.Handling(ex);
                    }

                }
                else if (selectedFileName.EndsWith(".masproj"))
                {
                    string currentInfo = AppDomain.CurrentDomain.BaseDirectory;
                    ProcessHelper.Start(currentInfo + "DravoLio.exe", selectedFileName);
                }
                else
                {
                    // Any other suffix is handed to ProcessHelper.Start.
                    ProcessHelper.Start(selectedFileName);
                }

                // Only .ctl, .mod, .csv and .xml are recorded, so .lst, suffix-less and .masproj
                // files never enter the recent list.
                if (fileSuffix.Equals(".ctl") || fileSuffix.Equals(".mod")
                  || fileSuffix.Equals(".csv") || fileSuffix.Equals(".xml"))
                {
                    // Existence is checked again: an existing file updates its line, otherwise its
                    // recent entry is removed.
                    if (FileHelper.FileExists(selectedFileName))
                    {
                        RecentFileHelper.UpdateRecentFileLines(selectedFileName);
                    }
                    else
                    {
                        RecentFileHelper.RemoveRecentProjeFileLine(selectedFileName);
                    }

                    // Refreshes the header's recent-files display after the list changes.
                    Header.ShowRecentFilesCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 跳转至桌面
        /// </summary>
        private void GoToDesktopHandler(object args)
        {
            if(args == null)
            {
                // Common.DesktopPath replaces the current directory of the captured control.
                _explorer.CurrentDirectoryPath = Common.DesktopPath;
            }
            else
            {
                var explorer = args as ExplorerControl;
                explorer.CurrentDirectoryPath = Common.DesktopPath;
            }
        }

        /// <summary>
        /// 改变过滤器选项
        /// </summary>
        private void SelectionChangedHandler(object args)
        {
            // Null selects index 0; otherwise the parameter is matched against the translated
            // filter names, so it must be in the current language, e.g. the text for "结果文件" gives
            // 2 and unmatched text gives 0.
            if (args == null)
            {
                SelectedFilterIndex = 0;
            }
            else
            {
                string fileFilter = args as string;
                string modelFilter = Translation._("模型文件");
                string resultFilter = Translation._("结果文件");

                if (fileFilter.Equals(modelFilter))
                {
                    SelectedFilterIndex = 1;
                }
                else if (fileFilter.Equals(resultFilter))
                {
                    SelectedFilterIndex = 2;
                }
                else
                {
                    SelectedFilterIndex = 0;
                }
            }
        }

        #endregion

        #region 初始化相关
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Backing fields are written directly, so no change notifications fire during
            // construction.
            _showHiddenFiles = EnvironmentManager.DravolioEnvironment.ShowHiddenFiles;
            if (EnvironmentManager.DravolioEnvironment.ShowHiddenFiles)
            {
                    _showHiddenText = Translation._("不显示隐藏文件");
            }
            else
                _showHiddenText = Translation._("显示隐藏文件");

            // Insertion order fixes the indices used by SelectedFilterIndex.
            _filterItems = new ObservableCollection<string>();
            _filterItems.Add(Translation._("所有文件"));
            _filterItems.Add(Translation._("模型文件"));
            _filterItems.Add(Translation._("结果文件"));
        }

        private void InitMessages()
        {
            // Receives every NotificationMessage<ExplorerControl> on the default messenger;
            // filtering by notification text happens in the handler.
            Messenger.Default.Register<NotificationMessage<ExplorerControl>>(this, NotificationMessageReceived);
        }
        #endregion
        #endregion

        #region 私有的方法

        #region 消息相关
        /// <summary>
        /// 消息监听:GalaSoft.MvvmLight.Messaging.Messenger
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage<ExplorerControl> msg)
        {
            // Only "ExplorerInit" is kept, and a later one replaces the captured control.
            if (msg.Notification == "ExplorerInit")
            {
                this._explorer = msg.Content;
            }
        }
        #endregion
        #endregion
    }
}
