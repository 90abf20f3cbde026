/*
 * Backs the document editor area and its welcome page. Construction runs Init first, which creates
 * the pane collection and registers it with DocumentDispatcher as "EditorGroupArea", loads news
 * rows from SQLite, and picks theme colours and feature flags. InitCommands then wires the close
 * and sample-project commands. Closing panes takes two handlers: a preview handler that asks to
 * save unsaved documents and may mark the event handled, and a handler that closes each pane
 * through DocumentDispatcher. The public methods add an opened external model file to the project
 * explorer's workflows folders, and supply the editor page address and column labels parsed from a
 * model's $INPUT record.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Utilities.Helpers;
using DravoLio.Services;
using DravoLio.ViewModels;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using System.Windows.Controls;
using DravoLio.Managers;
using System.IO;
using System.Threading.Tasks;
using NGettext.Wpf;

namespace DravoLio.ViewModels
{
    public class EditorViewModel : ViewModelBase
    {
        readonly IEditorService _editorService;

        private ObservableCollection<RadPane> _panes;
        private ObservableCollection<News> _newsItems;
        private bool _wfnEnabled;
        private bool _psnEnabled;

        /// <summary>
        /// Holds the dialog styles that PreviewClosePaneHandler looks up by key
        /// (CustomizedWindowStyle, CustomizedConfirmDialogStyle); Init loads it from
        /// Editor_Resources.xaml.
        /// </summary>
        private ResourceDictionary _resourceDictionary;
        private bool _welcomePaneIsHidden;
        private string _foregroundColor;
        private string _linkColor;
        private string _backgroundColor;
        private string _noteBackgroundColor;
        private string _selectedFilePath;
        private string _wfnRunFileExtension;
        private string _welcomeBackgroundColor;

        public EditorViewModel(IEditorService editorService)
        {
            this._editorService = editorService;

            Init();
            InitCommands();
        }

        public ObservableCollection<RadPane> Panes
        {
            get { return _panes; }
            set
            {
                if (_panes != value)
                {
                    _panes = value;
                    OnPropertyChanged("Panes");
                }
            }
        }

        public bool WelcomePaneIsHidden
        {
            get { return _welcomePaneIsHidden; }
            set
            {
                if (_welcomePaneIsHidden != value)
                {
                    _welcomePaneIsHidden = value;
                    OnPropertyChanged("WelcomePaneIsHidden");
                }
            }
        }

        public ObservableCollection<News> NewsItems
        {
            get { return _newsItems; }
            set
            {
                if (_newsItems != value)
                {
                    _newsItems = value;
                    OnPropertyChanged("NewsItems");
                }
            }
        }

        public string ForegroundColor
        {
            get
            {
                // A null or empty value is replaced by the default and stored without raising
                // PropertyChanged; for example, after setting "", the next read returns "#8D8D8D".
                if (string.IsNullOrEmpty(_foregroundColor))
                {
                    _foregroundColor = "#8D8D8D";
                }
                return _foregroundColor;
            }
            set
            {
                if (_foregroundColor != value)
                {
                    _foregroundColor = value;
                    OnPropertyChanged("ForegroundColor");
                }
            }
        }

        public string LinkColor
        {
            get
            {
                // Same fallback as ForegroundColor, with "#076EB3" as the default.
                if (string.IsNullOrEmpty(_linkColor))
                {
                    _linkColor = "#076EB3";
                }
                return _linkColor;
            }
            set
            {
                if (_linkColor != value)
                {
                    _linkColor = value;
                    OnPropertyChanged("LinkColor");
                }
            }
        }

        public string BackgroundColor
        {
            get
            {
                // Same fallback, defaulting to white.
                if (string.IsNullOrEmpty(_backgroundColor))
                {
                    _backgroundColor = "#FFFFFF";
                }
                return _backgroundColor;
            }
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        public string NoteBackgroundColor
        {
            get
            {
                // The default equals the value Init sets for the dark theme; the light theme
                // replaces it in Init.
                if (string.IsNullOrEmpty(_noteBackgroundColor))
                {
                    _noteBackgroundColor = "#302F40";
                }
                return _noteBackgroundColor;
            }
            set
            {
                if (_noteBackgroundColor != value)
                {
                    _noteBackgroundColor = value;
                    OnPropertyChanged("NoteBackgroundColor");
                }
            }
        }

        public string SelectedFilePath
        {
            get { return _selectedFilePath; }
            set
            {
                if (_selectedFilePath != value)
                {
                    _selectedFilePath = value;
                    OnPropertyChanged("SelectedFilePath");
                }
            }
        }

        public string WfnRunFileExtension
        {
            get { return _wfnRunFileExtension; }
            set
            {
                if (_wfnRunFileExtension != value)
                {
                    _wfnRunFileExtension = value;
                    OnPropertyChanged("WfnRunFileExtension");
                }
            }
        }

        public string WelcomeBackgroundColor
        {
            // There is no default: Init fills the field only for the light theme, so under the
            // dark theme this stays null unless it is set.
            get { return _welcomeBackgroundColor; }
            set
            {
                if (_welcomeBackgroundColor != value)
                {
                    _welcomeBackgroundColor = value;
                    OnPropertyChanged("WelcomeBackgroundColor");
                }
            }
        }

        public bool WfnEnabled
        {
            get { return _wfnEnabled; }
            set
            {
                if (_wfnEnabled != value)
                {
                    _wfnEnabled = value;
                    OnPropertyChanged("WfnEnabled");
                }
            }
        }

        public bool PsnEnabled
        {
            get { return _psnEnabled; }
            set
            {
                if (_psnEnabled != value)
                {
                    _psnEnabled = value;
                    OnPropertyChanged("PsnEnabled");
                }
            }
        }

        public RelayCommand<string> OpenSampleProjectCommand { get; set; }

        public RelayCommand<object> ClosePaneCommand { get; set; }

        public RelayCommand<object> PreviewClosePaneCommand { get; set; }

        private void Init()
        {
            // The collection must exist before RegistWorkArea receives it below; it is assigned to
            // the field, so no change notification is raised.
            this._panes = new ObservableCollection<RadPane>();
            this._resourceDictionary = new ResourceDictionary();
            this._resourceDictionary.Source = new Uri(@"\Views\Resources\Editor_Resources.xaml", UriKind.Relative);

            // The field already starts false, so this assignment raises no PropertyChanged.
            this.WelcomePaneIsHidden = false;

            DocumentDispatcher.RegistWorkArea("EditorGroupArea", this._panes);
            // News is read synchronously during construction and assigned to the field, so
            // bindings get no change notification for it.
            this._newsItems = InitNews();
            
            // 初始化welcome页的当前主题色
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
            {
                NoteBackgroundColor = "#302F40";
            }
            else
            {
                // The light theme also writes the welcome background straight to the field,
                // bypassing PropertyChanged.
                NoteBackgroundColor = "#E8E5E5";
                this._welcomeBackgroundColor = "#FFFFFFFF";
            }

            // The flags are copied once, at construction; later changes in the environment are not
            // picked up here.
            this._wfnEnabled = EnvironmentManager.DravolioEnvironment.WfnEnabled;
            this._psnEnabled = EnvironmentManager.DravolioEnvironment.PsnEnabled;
        }

        private void InitCommands()
        {
            // Both close commands cast their parameter to the docking control's
            // StateChangeEventArgs.
            PreviewClosePaneCommand = new RelayCommand<object>(x => PreviewClosePaneHandler(x));
            ClosePaneCommand = new RelayCommand<object>(x => ClosePaneHandler(x));
            OpenSampleProjectCommand = new RelayCommand<string>(key => OpenSampleProjecByKey(key));
        }

        private void ClosePaneHandler(object sender)
        {
            // Every pane listed in the event is passed to DocumentDispatcher.CloseDocument; a
            // parameter of another type makes the as-cast null.
            foreach (var item in (sender as StateChangeEventArgs).Panes)
            {
                DocumentDispatcher.CloseDocument(item);
            }
        }

        /// <summary>
        /// Prompts once for each pane in the event whose view's DataContext is a
        /// DocumentViewModelBase in neither saved state; other panes get no prompt. Each pane's
        /// Content must be a UserControl, because the direct cast throws otherwise.
        /// </summary>
        private void PreviewClosePaneHandler(object sender)
        {
            var args = sender as StateChangeEventArgs;
            foreach (var pane in args.Panes)
            {
                object vm = ((UserControl)pane.Content).DataContext;
                if (vm is DocumentViewModelBase)
                {
                    DocumentViewModelBase documentViewModelBase = (DocumentViewModelBase)vm;
                    // A fixed, saved pane needs no prompt; later panes in the same event are
                    // still checked.
                    if (documentViewModelBase.DocumentState == DocumentViewModelBase.DocumentPaneState.Fixed_Saved)
                        continue;
                    // An unfixed, saved pane needs no prompt; the remaining panes are still
                    // checked.
                    if (documentViewModelBase.DocumentState == DocumentViewModelBase.DocumentPaneState.Unfixed_Saved)
                        continue;

                    // Removes every asterisk from the header and trims trailing spaces, so
                    // "run1.ctl *" is shown as "run1.ctl"; the message uses the same name in
                    // single quotes, with two line breaks filling {1}.
                    string title = string.Format(Translation._("{0} - 未保存"), pane.Header.ToString().Replace("*", "").TrimEnd());
                    string msg = string.Format(Translation._("文档 \"{0}\" 已更改。{1}确定保存更改？"),
                        "'" + pane.Header.ToString().Replace("*", "").TrimEnd() + "'", System.Environment.NewLine + System.Environment.NewLine);
                    // The Closed callback captures this iteration's vm and the shared args, so the
                    // save or the Handled flag applies to the pane this prompt was built for.
                    RadWindow.Confirm(new DialogParameters
                    {
                        Header = title,
                        Content = msg,
                        Closed = (closeSender, closeE) =>
                        {
                            bool? result = closeE.DialogResult;
                            // A true result saves through IDocument, so the view model must also
                            // implement IDocument. Any other result sets Handled unless
                            // PromptResult is exactly "False" (false.ToString()), so a null
                            // PromptResult sets it too.
                            if (result == true)
                            {
                                (vm as IDocument).SaveHandler();
                            }
                            else if (false.ToString() != closeE.PromptResult)
                            {
                                args.Handled = true;
                            }
                        },
                        WindowStyle = (System.Windows.Style)this._resourceDictionary["CustomizedWindowStyle"],
                        ContentStyle = (System.Windows.Style)this._resourceDictionary["CustomizedConfirmDialogStyle"]
                    });

                }
            }
        }

        /// <summary>
        /// Each row is read as title, description, date and link in columns 0 to 3, with the last
        /// row placed first. With five rows the items are rows 4 and 3; with one row, row 0 alone;
        /// with none, the list is empty and the web refresh is never started.
        /// </summary>
        private ObservableCollection<News> InitNews()
        {
            ObservableCollection<News> newsItems = new ObservableCollection<News>();

            // Each database access is bracketed by InitSqlite and UninitSqlite; the background
            // refresh below opens its own pair.
            SQLiteHelper.InitSqlite();
            List<object[]> datas = SQLiteHelper.GetAllData();
            SQLiteHelper.UninitSqlite();

            if (datas.Count == 0)
            {
                return newsItems;
            }
            if (datas.Count >= 2)
            {
                newsItems.Add(CreateNewsItem(datas[datas.Count - 1][0] as string, datas[datas.Count - 1][1] as string,
                    datas[datas.Count - 1][2] as string, datas[datas.Count - 1][3] as string));

                newsItems.Add(CreateNewsItem(datas[datas.Count - 2][0] as string, datas[datas.Count - 2][1] as string,
                    datas[datas.Count - 2][2] as string, datas[datas.Count - 2][3] as string));
            }
            else
            {
                newsItems.Add(CreateNewsItem(datas[0][0] as string, datas[0][1] as string,
                    datas[0][2] as string, datas[0][3] as string));
            }
            
            // The refresh is started without being awaited; rows it adds are not in the list
            // returned here, which was built from the earlier read.
            Task.Run(() =>
            {
                SQLiteHelper.InitSqlite();
                SQLiteHelper.UpdateFromWeb();
                SQLiteHelper.UninitSqlite();
            });
            
            return newsItems;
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

        /// <summary>
        /// Switches the explorer to its project tab. Then, for every WorkflowsPojo folder directly
        /// under any project, it either refreshes the external workflow entry that resolves to
        /// modelFilePath or adds a new entry.
        /// </summary>
        public void UpdateExtWorkflowItem(string modelFilePath)
        {
            //选中TreeView
            Content.ProjectPaneSelected = true;
            // The project tab is selected before the tree is touched, even when no workflows
            // folder exists.
            Content.FilePaneSelected = false;

            WorkflowsPojo workflows = null;
            // InsertProjectNode reads the captured workflows variable when it runs, so each call
            // adds to the folder the loop has just assigned.
            Action InsertProjectNode = new Action(() =>
            {
                //Add File List in "External Workflows" Folder
                ExtWorkflowPojo extWorkflow = new ExtWorkflowPojo();
                extWorkflow.ID = LinqToXmlHelper.GetNewUuid();
                extWorkflow.Name = Path.GetFileName(modelFilePath);
                extWorkflow.AbsPath = modelFilePath;
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    FileInfo modelFile = new FileInfo(extWorkflow.AbsPath);
                    DirectoryInfo workflowsDir = new DirectoryInfo(Path.GetDirectoryName(EnvironmentManager.ZipFilePath));
                    // A file under the project archive's folder gets its path relative to that
                    // folder as the relative path.
                    string workflowsDirPath = workflowsDir.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // The trailing separator keeps a sibling folder from matching. With the
                    // archive in C:\Work\Proj, C:\Work\Proj\runs\m.ctl gives RelPath runs\m.ctl,
                    // while C:\Work\Proj2\m.ctl fails this case-insensitive prefix test.
                    if (modelFile.FullName.StartsWith(workflowsDirPath, StringComparison.OrdinalIgnoreCase))
                    {
                        extWorkflow.RelPath = modelFile.FullName.Substring(workflowsDirPath.Length);
                    }
                    else
                    {
                        // Outside that folder, and outside project mode below, RelPath simply
                        // repeats the absolute path.
                        extWorkflow.RelPath = modelFilePath;
                    }
                }
                else
                {
                    extWorkflow.RelPath = modelFilePath;
                }
                extWorkflow.CreateTime = LinqToXmlHelper.GetCurrentTime();
                extWorkflow.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                extWorkflow.Selected = true;

                // The new entry is created already selected and is added under the current
                // workflows folder.
                ProjectExplorerViewModel.AddProjectNode(extWorkflow, workflows);
            });

            // Every project is scanned, so with several projects loaded the file is recorded in
            // each project's workflows folder.
            foreach (ProjectPojo project in ProjectExplorer.ProjectItems)
            {
                foreach (ProjectPojo folder in project.Child)
                {
                    if (folder is WorkflowsPojo)
                    {
                        workflows = folder as WorkflowsPojo;
                        // The three InsertProjectNode calls below cover the same outcome, no entry
                        // for this file: an empty folder, a folder without external workflows, or
                        // no entry whose resolved path matches.
                        if (workflows.Child.Count > 0)
                        {
                            IEnumerable<ProjectPojo> extWorkflows = workflows.Child.Where(workflow => workflow.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow);
                            if (extWorkflows.FirstOrDefault() != null)
                            {
                                //如果“External Workflows”文件夹下的文件有添加过的，就只改变其修改日期
                                bool isFileExisted = false;
                                foreach (ProjectPojo extWorkflowPojo in extWorkflows)
                                {
                                    ExtWorkflowPojo item = extWorkflowPojo as ExtWorkflowPojo;
                                    // Resolved paths are compared with ==, which is ordinal and
                                    // case-sensitive, unlike the prefix test above; only the first
                                    // match is updated.
                                    if (LinqToXmlHelper.GetFileFullPath(item.AbsPath, item.RelPath) == modelFilePath)
                                    {
                                        item.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                        item.Selected = true;
                                        isFileExisted = true;
                                        break;
                                    }
                                }
                                if (!isFileExisted)
                                {
                                    InsertProjectNode();
                                }
                            }
                            else
                            {
                                InsertProjectNode();
                            }
                        }
                        else
                        {
                            InsertProjectNode();
                        }
                    }
                }
            }
        }

        private void OpenSampleProjecByKey(string key)
        {
            // An unknown key opens nothing. For a known key, its position becomes the static
            // SelectedModuleIndex before the SampleProject view is constructed.
            if (!SampleProject.ModuleList.Contains(key)) return;
            var keyIndex = SampleProject.ModuleList.IndexOf(key);
            if (keyIndex >=0 && keyIndex < SampleProject.ModuleList.Count)
            {
                SampleProject.SelectedModuleIndex = keyIndex;
            }

            SampleProject sampleProject = new SampleProject();

            DialogWindow sampleProjectDialogWindow = new DialogWindow();
            sampleProjectDialogWindow.WindowHeader = Translation._("示例");
            sampleProjectDialogWindow.WindowContent = sampleProject;
            sampleProjectDialogWindow.CanResize = System.Windows.ResizeMode.NoResize;
            sampleProjectDialogWindow.WindowWidth = 1000;
            sampleProjectDialogWindow.WindowHeight = 780;
            OpenWindow(sampleProjectDialogWindow);
        }

        /// <summary>
        /// Address of the editor page that the control-stream editor loads.
        /// </summary>
        public string GetCtlAddress()
        {
            // BaseDirectory is the application folder, so the page is looked up beside the
            // executable.
            return AppDomain.CurrentDomain.BaseDirectory + "Views/Web/Editor/index.html";
        }

        /// <summary>
        /// Address of the editor page that the R script editor loads; it is the same page as for
        /// control streams.
        /// </summary>
        public string GetRAddress()
        {
            return GetCtlAddress();
        }

        /// <summary>
        /// Column that the $INPUT record of a model labels as ID, e.g. "SUBJ" for "SUBJ=ID";
        /// empty when there is no such label.
        /// </summary>
        public string GetMatchIDValue(string contents)
        {
            return GetMatchInputLabelValue(contents, "ID");
        }

        public string GetMatchTimeValue(string contents)
        {
            return GetMatchInputLabelValue(contents, "TIME");
        }

        public string GetMatchDVValue(string contents)
        {
            return GetMatchInputLabelValue(contents, "DV");
        }

        /// <summary>
        /// Accepts either order on the $INPUT line, "CONC=DV" or "DV=CONC"; only the first match
        /// is kept.
        /// </summary>
        private string GetMatchInputLabelValue(string contents, string label)
        {
            // The lookbehind needs "$INPUT" plus at least one character before the match. The
            // first alternative takes the word before "=label", the second the word after
            // "label="; \b keeps longer names such as IDX or PID from matching. For example,
            // "$INPUT SUBJ=ID TIME DV" with label ID gives "SUBJ" through the first alternative,
            // and "$INPUT ID=SUBJ" gives "SUBJ" through the second.
            string pattern = @"(?<=\$INPUT.+)(\w+(?==" + label + @"\b)|(?<=\b" + label + @"=)\w+)";
            return RegexHelper.GetMatchValue(contents, pattern);
        }
    }
}
