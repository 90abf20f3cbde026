/*
 * Drives the output viewer for model runs: it renders run results into pages shown in an embedded
 * Chromium browser and mirrors finished runs into the project tree. Work arrives as MvvmLight
 * messages. An "ExecuteTime" DateTime message records when a run began. A later "RefreshLstFile"
 * string message then locates that run's output in the default working directory, displays it, and
 * updates the matching external-workflow node with a result item, table nodes or a bootstrap
 * webpage node. Other string messages targeted at this instance open an XML result, the themed
 * index page or an HTML file. XML is rendered through the XSLT chosen in ChangedTemplateHandler,
 * and FilesAddress, CurrentFilePath and the flags are the state the view binds to.
 */
using CefSharp;
using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;
using CookComputing.XmlRpc;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Utilities.Exceptions;
using DravoLio.Services;
using DravoLio.Views.Pojo;
using DravoLio.Helpers;
using System.Windows.Input;
using System.Windows;
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Linq;
using Telerik.Windows.Controls;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.Managers;
using NGettext.Wpf;
using Environment = DravoLio.Managers.EnvironmentManager;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Exposes bindable viewer state (address, current file, pop-out and template visibility, error
    /// flag) and two commands, and reacts to run notifications sent through the default Messenger.
    /// </summary>
    public class FilesViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the template dictionary list, bootstrap result structs and table parameter
        /// maps; assigned once in the constructor.
        /// </summary>
        private IFilesService _filesService;

        /// <summary>
        /// Markers searched for in notification content: "nmgo" and "execute" pick the run kind by
        /// prefix, and "ERROR" marks a failed run.
        /// </summary>
        const string ERROR_KEY = "ERROR";
        const string NMGO_KEY = "nmgo";
        const string EXECUTE_KEY = "execute";
        /// <summary>
        /// A content prefix of "vpc" switches the expected output folders to the modelfit_dir1
        /// subtree.
        /// </summary>
        const string VPC_KEY = "vpc";

        //Output html file templates.
        private const string LST_COMPLETE_TEMPLATE_PATH = @"Views\Web\Output\complete.xslt";
        /// <summary>
        /// Relative to the application base directory; ChangedTemplateHandler prefixes
        /// AppDomain.CurrentDomain.BaseDirectory to one of these to form CurrentTemplatePath.
        /// </summary>
        private const string LST_SIMPLIFIED_TEMPLATE_PATH = @"Views\Web\Output\simplified.xslt";
        private const string LST_PREDICTION_TEMPLATE_PATH = @"Views\Web\Output\prediction.xslt";

        /// <summary>
        /// Themed placeholder page shown when a run produced nothing to display; built once in
        /// Init, whereas the execute and bootstrap error paths rebuild the same path from the theme
        /// at that moment.
        /// </summary>
        private string _indexFileFullPath;
        private string _filesAddress;
        /// <summary>
        /// Enables the pop-out viewer; set true whenever a page is loaded and false when falling
        /// back to the index page.
        /// </summary>
        private bool _viewerPopoutEnabled;
        /// <summary>
        /// Template option dictionaries produced by the files service in Init.
        /// </summary>
        private ObservableCollection<Dictionary<string,string>> _lstTemplateItems;
        private string _currentFilePath;
        /// <summary>
        /// Start time of the latest run, received through the "ExecuteTime" message. An nmgo result
        /// is accepted only if written after it, and execute and bootstrap folders only if their
        /// recorded start lies within 3 seconds of it. Until that message arrives it holds
        /// default(DateTime).
        /// </summary>
        private DateTime _runTime;

        /// <summary>
        /// Marks that the last run yielded no usable result; the refresh handler passes it to the
        /// workflow table update.
        /// </summary>
        private bool _psnRunHasErrorFlag = false;

        //remain List Template setting blank, when open HTML.
        private Visibility _lstTemplateVisibility;

        /// <summary>
        /// The constructor runs Init before InitCommands, so the index page path and the template
        /// list exist before the Messenger registrations can deliver any message.
        /// </summary>
        public FilesViewModel(IFilesService filesService)
        {
            _filesService = filesService;

            Init();
            InitCommands();
        }

        #region properties.

        /// <summary>
        /// Current List output templates path.
        /// </summary>
        public string CurrentTemplatePath { get; set; }

        /// <summary>
        /// Current List output file path.
        /// </summary>
        public string CurrentLstFilePath { get; set; }

        #endregion

        #region Commands

        public RelayCommand<object> OpenTabBrowserCommand { get; set; }

        public RelayCommand<object> ChangedTemplateCommand { get; set; }

        private ChromiumWebBrowser _fileWebBrowser;

        /// <summary>
        /// Browser control supplied by the view; the OpenHtml path reads it through
        /// Files.FileWebBrowser as the address source for a pop-out tab.
        /// </summary>
        public ChromiumWebBrowser FileWebBrowser
        {
            get { return _fileWebBrowser; }
            set { _fileWebBrowser = value; }
        }
        #endregion

        // Flags

        public string CurrentFilePath
        {
            get
            {
                return _currentFilePath;
            }
            set
            {
                // Notifies only on a real change, so assigning the same path twice raises no
                // PropertyChanged; the other notifying setters follow the same rule.
                if (_currentFilePath != value)
                {
                    _currentFilePath = value;
                    OnPropertyChanged("CurrentFilePath");
                }
            }
        }

        public ObservableCollection<Dictionary<string,string>> LstTemplateItems
        {
            get
            {
                return _lstTemplateItems;
            }
            set
            {
                if (_lstTemplateItems != value)
                {
                    _lstTemplateItems = value;
                }
            }
        }

        public bool ViewerPopoutEnabled
        {
            get { return _viewerPopoutEnabled; }
            set
            {
                if (_viewerPopoutEnabled != value)
                {
                    _viewerPopoutEnabled = value;
                    OnPropertyChanged("ViewerPopoutEnabled");
                }
            }
        }

        public string FilesAddress
        {
            get
            {
                // An empty address is normalised to null on read, so bindings see either a real
                // address or null; e.g. after FilesAddress = "" the getter returns null.
                if (string.IsNullOrEmpty(_filesAddress))
                {
                    _filesAddress = null;
                }
                return _filesAddress;
            }
            set
            {
                if (_filesAddress != value)
                {
                    _filesAddress = value;
                    OnPropertyChanged("FilesAddress");
                }
            }
        }

        /// <summary>
        /// the key to determine whether fitting result is noncomplete
        /// </summary>
        public bool PsnRunHasErrorFlag
        {
            get
            {
                return _psnRunHasErrorFlag;
            }
            set
            {
                if (_psnRunHasErrorFlag != value)
                {
                    _psnRunHasErrorFlag = value;
                    OnPropertyChanged("PsnRunHasErrorFlag");
                }
            }
        }

        /// <summary>
        /// Hidden when an HTML page (OpenHtml or a bootstrap result) is shown, since templates
        /// apply only to XML output; set Visible again on the other display paths.
        /// </summary>
        public Visibility LstTemplateVisibility
        {
            get
            {
                return _lstTemplateVisibility;
            }
            set
            {
                if (_lstTemplateVisibility != value)
                {
                    _lstTemplateVisibility = value;
                    OnPropertyChanged("LstTemplateVisibility");
                }
            }
        }
        #region Methods

        /// <summary>
        /// Must run before any handler fires, because the refresh and fallback paths read the index
        /// path and the template list set here.
        /// </summary>
        private void Init()
        {
            // init index.html fullpath for launching display control when no fitting result exists.
            _indexFileFullPath = AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Output\Css\"
                                 + Environment.DravolioEnvironment.CurrrentTheme + @"\index.html";

            // CurrentTemplatePath is not set here; within this class it is assigned only in
            // ChangedTemplateHandler, so XML loaded before any template change is transformed with
            // a null template path.
            _lstTemplateItems = _filesService.InitLstDic();
            _viewerPopoutEnabled = false;
            _psnRunHasErrorFlag = false;
            _lstTemplateVisibility = Visibility.Visible;
        }

        /// <summary>
        /// The commands wrap the private handlers. The two Messenger registrations differ only by
        /// message type, and that type selects the NotificationMessageReceived overload.
        /// </summary>
        private void InitCommands()
        {
            OpenTabBrowserCommand = new RelayCommand<Object>(
                (x) =>
                {
                    OpenTabBrowserHandler(x);
                }
            );

            ChangedTemplateCommand = new RelayCommand<Object>(
                (x) =>
                {
                    ChangedTemplateHandler(x);
                }
            );

            // Any sender of NotificationMessage<string> on the default Messenger reaches this
            // instance; only some notifications below check msg.Target.
            Messenger.Default.Register<NotificationMessage<string>>(this, NotificationMessageReceived);
            Messenger.Default.Register<NotificationMessage<DateTime>>(this, NotificationMessageReceived);
        }

        /// <summary>
        /// Handles all string notifications. "RefreshLstFile" is processed regardless of Target,
        /// while "Open", "OpenDefaultIndex" and "OpenHtml" act only when targeted at this instance.
        /// The refresh path gathers the model file path, the run output directory (absolute and
        /// relative) and an optional LstPojo as it goes, and hands them to the workflow update at
        /// the end.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage<string> msg)
        {
            // the refresh filelist method for fitting.
            if (msg.Notification == "RefreshLstFile")
            {
                // These stay empty when a branch finds no output, and the final table update then
                // receives empty run directories.
                string modelAbsPath = string.Empty;

                string runFileAbsDir = string.Empty;
                string runFileRelDir = string.Empty;

                LstPojo lst = null;

                //nmgo
                if (msg.Content.StartsWith(NMGO_KEY))
                {
                    // nmgo with error content.
                    string modelName = msg.Content.Replace(NMGO_KEY, "").Trim();
                    // Example: content "nmgo run1" gives modelName "run1". Content "nmgo run1
                    // ERROR" sets the error flag, strips the marker back to "run1" and shows the
                    // index page.
                    if (modelName.Contains(ERROR_KEY))
                    {
                        PsnRunHasErrorFlag = true;
                        modelName = modelName.Replace(ERROR_KEY, "").Trim();
                        NoFittingResult();
                    }
                    //nmgo interactive run
                    else
                    {
                        // For model "run1" this resolves to <working dir>\run1.nm7\run1.xml, the
                        // XML result expected inside the run folder.
                        string runLstPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + modelName + ".nm7" + "\\" + modelName + ".xml";

                        // A result no newer than _runTime belongs to an earlier run, so it is
                        // rejected: the index page is shown and the error flag is set. A missing
                        // file falls back to the index page through NoFittingResult.
                        if (File.Exists(runLstPath))
                        {
                            FileInfo fi = new FileInfo(runLstPath);
                            //.lst file modified time should > run time
                            if (fi.LastWriteTime > _runTime)
                            {
                                // Rendering happens before CurrentFilePath is set. The LstPojo
                                // built next records this result with source "wfn" and its path
                                // relative to the working directory.
                                LoadLstFile(runLstPath);
                                CurrentFilePath = runLstPath;
                                fi.Refresh();

                                lst = new LstPojo();
                                lst.ID = LinqToXmlHelper.GetNewUuid();
                                lst.From = "wfn";
                                lst.AbsPath = runLstPath;
                                lst.RelPath = modelName + ".nm7" + "\\" + modelName + ".xml";

                                PsnRunHasErrorFlag = false;

                                // Table files named in the model are later looked up in this run
                                // folder.
                                runFileAbsDir = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + modelName + ".nm7";
                                runFileRelDir = modelName + ".nm7";
                            }
                            //.lst file modified time <= run time
                            else
                            {
                                FilesAddress = _indexFileFullPath;
                                ViewerPopoutEnabled = false;
                                CurrentFilePath = string.Empty;

                                PsnRunHasErrorFlag = true;
                            }
                        }
                        //"...lst" file is not exist.
                        else
                        {
                            NoFittingResult();
                        }
                    }

                    // Built from Editor.WfnRunFileExtension, so for "run1" it is <working
                    // dir>\run1 plus that extension. It is computed for error runs too, so the
                    // workflow update still finds the node.
                    modelAbsPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + modelName + Editor.WfnRunFileExtension;
                }

                //tools weave execute
                if (msg.Content.StartsWith(EXECUTE_KEY))
                {
                    // In the execute branch the ERROR marker may appear anywhere in the content,
                    // not only after the model name.
                    if (msg.Content.Contains(ERROR_KEY))
                    {
                        PsnRunHasErrorFlag = true;
                        NoFittingResult();
                    }
                    //tools weave execute interactive run
                    else
                    {
                        string updatedTime = _runTime.ToString();

                        // The message carries no output path, so the run folder is found by
                        // scanning every subfolder of the working directory for
                        // version_and_option_info.txt and reading its "Run started:" line.
                        DirectoryInfo root = new DirectoryInfo(Environment.DravolioEnvironment.DefaultWorkingDirectory);
                        DirectoryInfo[] dirs = root.GetDirectories();
                        //get provided dirs.
                        bool hasVerInfo = false;
                        foreach (DirectoryInfo dir in dirs)
                        {
                            hasVerInfo = false;
                            //there need version_and_option_info.txt for erver info judge.
                            FileInfo[] tfs = dir.GetFiles();
                            foreach (FileInfo fi in tfs)
                            {
                                if (fi.Name.Equals("version_and_option_info.txt"))
                                {
                                    hasVerInfo = true;
                                    break;
                                }
                            }

                            if (hasVerInfo)
                            {
                                string verCont = FileHelper.ReadTextFile(dir.FullName + "\\version_and_option_info.txt");
                                if (RegexHelper.IsMatch(verCont, @"(?<=Run started: )[^?\n]+\b"))
                                {
                                    // The captured start text has " at " turned into a space so
                                    // DateTime.Parse accepts it. A folder matches when its start
                                    // lies less than 3 seconds from _runTime; e.g. 2 s apart
                                    // matches, exactly 3 s does not. An unparsable start text
                                    // makes DateTime.Parse throw, and nothing in this method
                                    // catches it.
                                    if (Math.Abs((DateTime.Parse((RegexHelper.GetMatchValue(verCont, @"(?<=Run started: )[^?\n]+\b")).Replace(" at ", " ")) - _runTime).TotalSeconds) < 3)
                                    {
                                        // When tools weave execute has error by PSN or NONMEM settings.
                                        string psnErrorMessagesPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + dir.Name + @"\NM_run1\psn_nonmem_error_messages.txt";
                                        string psnSummaryPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + dir.Name + @"\NM_run1\psn.xml";

                                        if (msg.Content.StartsWith(VPC_KEY))
                                        {
                                            psnSummaryPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + dir.Name + @"\modelfit_dir1\NM_run1\psn.xml";
                                            psnErrorMessagesPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + dir.Name + @"\modelfit_dir1\NM_run1\psn_nonmem_error_messages.txt";
                                        }

                                        // An error-messages file in the matched folder means the
                                        // run failed: the themed index page is shown and the scan
                                        // stops. Otherwise the loop continues, so if several
                                        // folders match, the last one fills lst and the run
                                        // directories.
                                        if (FileHelper.FileExists(psnErrorMessagesPath))
                                        {
                                            FilesAddress = AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Output\Css\"
                                                                + Environment.DravolioEnvironment.CurrrentTheme + @"\index.html";
                                            CurrentFilePath = string.Empty;

                                            // Assigning the field skips the PropertyChanged
                                            // notification, but UpdateExtWorkflowTables later
                                            // reads PsnRunHasErrorFlag and sees this value.
                                            _psnRunHasErrorFlag = true;
                                            break;
                                        }
                                        else
                                        {
                                            _psnRunHasErrorFlag = false;

                                            // psn.xml is rendered with the current template like
                                            // any XML result, and the LstPojo records source
                                            // "psn".
                                            LoadLstFile(psnSummaryPath);

                                            CurrentFilePath = psnSummaryPath;

                                            lst = new LstPojo();
                                            lst.ID = LinqToXmlHelper.GetNewUuid();
                                            lst.From = "psn";
                                            lst.AbsPath = psnSummaryPath;
                                            lst.RelPath = dir.Name + @"\NM_run1\psn.xml";

                                            runFileAbsDir = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + dir.Name + @"\NM_run1";
                                            runFileRelDir = dir.Name + @"\NM_run1";
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // get model file path. trim out *.mod or *.ctl in psn console
                    if (RegexHelper.IsMatch(msg.Content, @"\b\w+?\.(ctl|mod)"))
                    {
                        // Example: content "execute run1.mod -dir=x" yields "run1.mod", so
                        // modelAbsPath becomes <working dir>\run1.mod. Without a .ctl or .mod name
                        // the path stays empty and no workflow node can match.
                        modelAbsPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + RegexHelper.GetMatchValue(msg.Content, @"\b\w+?\.(ctl|mod)");
                    }
                }

                // Only a located result is attached. UpdateExtWorkflowItem gives the same object
                // to every ext-workflow node whose resolved path equals modelAbsPath.
                if (lst != null)
                {
                    lst.ModelAbsPath = modelAbsPath;
                    UpdateExtWorkflowItem(modelAbsPath, lst);
                }

                //when fitting bootstrap runs over.
                if (msg.Content.StartsWith("bootstrap"))
                {
                    string updatedTime = _runTime.ToString();

                    // Bootstrap messages get their own folder scan; the model name is extracted
                    // the same way as for execute.
                    if (RegexHelper.IsMatch(msg.Content, @"\b\w+?\.(ctl|mod)"))
                    {
                        modelAbsPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + RegexHelper.GetMatchValue(msg.Content, @"\b\w+?\.(ctl|mod)");
                    }

                    // The scan repeats the execute one, with the same file lookup and the same
                    // 3-second start-time match.
                    DirectoryInfo root = new DirectoryInfo(Environment.DravolioEnvironment.DefaultWorkingDirectory);
                    DirectoryInfo[] dirs = root.GetDirectories();
                    //get provided dirs.
                    bool hasVerInfo = false;
                    foreach (DirectoryInfo dir in dirs)
                    {
                        hasVerInfo = false;
                        //there need version_and_option_info.txt for erver info judge.
                        FileInfo[] tfs = dir.GetFiles();
                        foreach (FileInfo fi in tfs)
                        {
                            if (fi.Name.Equals("version_and_option_info.txt"))
                            {
                                hasVerInfo = true;
                                break;
                            }
                        }

                        if (hasVerInfo)
                        {
                            string verCont = FileHelper.ReadTextFile(dir.FullName + "\\version_and_option_info.txt");
                            if (RegexHelper.IsMatch(verCont, @"(?<=Run started: )[^?\n]+\b"))
                            {
                                if (Math.Abs((DateTime.Parse((RegexHelper.GetMatchValue(verCont, @"(?<=Run started: )[^?\n]+\b")).Replace(" at ", " ")) - _runTime).TotalSeconds) < 3)
                                {
                                    // When tools weave execute has error by PSN or NONMEM settings.
                                    string psnErrorMessagesPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + dir.Name + @"\NM_run1\psn_nonmem_error_messages.txt";

                                    // This branch is reached only for content starting with
                                    // "bootstrap", so the error file is always sought under
                                    // modelfit_dir1\NM_run1.
                                    if (msg.Content.StartsWith(VPC_KEY) || msg.Content.StartsWith("bootstrap"))
                                    {
                                        psnErrorMessagesPath = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + dir.Name + @"\modelfit_dir1\NM_run1\psn_nonmem_error_messages.txt";
                                    }

                                    if (FileHelper.FileExists(psnErrorMessagesPath))
                                    {
                                        FilesAddress = AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Output\Css\"
                                                            + Environment.DravolioEnvironment.CurrrentTheme + @"\index.html";
                                        CurrentFilePath = string.Empty;

                                        _psnRunHasErrorFlag = true;
                                        break;
                                    }
                                    else
                                    {
                                        string resultDir = Environment.DravolioEnvironment.DefaultWorkingDirectory + "\\" + dir.Name;

                                        // LoadBootstrapResultFile displays the result page and
                                        // sets CurrentFilePath to it; the webpage node is updated
                                        // only when it reports success.
                                        if (LoadBootstrapResultFile(resultDir))
                                        {
                                            // parse bootstrap number.
                                            string bootstrapNum = string.Empty;
                                            if (RegexHelper.IsMatch(msg.Content, @"(?<=-samples=)[^-]+?\b"))
                                            {
                                                // Example: "-samples=200" captures "200", so the
                                                // webpage node is named "bootstrap (n=200)". Content
                                                // without "-samples=" gives 0.
                                                bootstrapNum = RegexHelper.GetMatchValue(msg.Content, @"(?<=-samples=)[^-]+?\b");
                                            }

                                            // CurrentFilePath was just set to the service-reported
                                            // result page, so the node's absolute path is that
                                            // page, while its relative path is
                                            // <folder>\bootstrap_results.html.
                                            runFileAbsDir = CurrentFilePath;
                                            runFileRelDir = dir.Name + @"\bootstrap_results.html";

                                            // A bootstrap message without "-samples=" passes 0.
                                            UpdateExtWorkflowWebpages(modelAbsPath, runFileAbsDir, runFileRelDir, string.IsNullOrEmpty(bootstrapNum) ? 0 : Convert.ToInt32(bootstrapNum));
                                        }

                                        // Reached for any matching folder without an error file,
                                        // whether or not the page loaded.
                                        _psnRunHasErrorFlag = false;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-bootstrap refreshes rebuild the workflow's table nodes. With the error
                    // flag set, that update only removes old tables and may offer to delete saved
                    // plots.
                    UpdateExtWorkflowTables(modelAbsPath, runFileAbsDir, runFileRelDir, PsnRunHasErrorFlag);

                    LstTemplateVisibility = Visibility.Visible;
                }
            }

            // Opens an XML result chosen elsewhere and renders it through the current template.
            if (msg.Target == this && msg.Notification == "Open")
            {
                string lstOppenPath = msg.Content;
                LoadLstFile(lstOppenPath);
                CurrentFilePath = lstOppenPath;

                LstTemplateVisibility = Visibility.Visible;
            }

            // launch html page without fitting result.
            if (msg.Target == this && msg.Notification == "OpenDefaultIndex")
            {
                // The sender supplies the page address itself. Unlike NoFittingResult, this path
                // leaves the pop-out enabled.
                FilesAddress = msg.Content;

                Output.ListPaneSelected = true;

                ViewerPopoutEnabled = true;
                CurrentFilePath = string.Empty;

                LstTemplateVisibility = Visibility.Visible;
            }

            if (msg.Target == this && msg.Notification == "OpenHtml")
            {
                // The Ctrl state is sampled when the message is handled, not when the triggering
                // click happened.
                bool isCtrlPress = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
                Output.ListPaneSelected = true;

                ViewerPopoutEnabled = true;

                CurrentFilePath = msg.Content;

                LstTemplateVisibility = Visibility.Hidden;

                // set pc default theme css file
                WebClient myWebClient = new WebClient();

                // WebClient accepts the local file path here; the raw bytes are decoded as UTF-8.
                byte[] responseArray = myWebClient.DownloadData(CurrentFilePath);
                string htmltext = Encoding.GetEncoding("UTF-8").GetString(responseArray);

                // Unescapes entities so embedded markup becomes real tags. &amp; is replaced last,
                // so "&amp;lt;" ends as "&lt;" rather than "<".
                htmltext = htmltext.Replace("&gt;", @">").Replace("&lt;", @"<").Replace("&amp;", @"&");
                HtmlAgilityPack.HtmlDocument htmlDocument = new HtmlAgilityPack.HtmlDocument();
                htmlDocument.LoadHtml(htmltext);
                // The first link element anywhere in the page is repointed to the current theme's
                // style.css. The page must contain a link element, since a null node makes this
                // line throw.
                htmlDocument.DocumentNode.SelectSingleNode("//link").Attributes["href"].Value
                    = AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Output\Css\" + Environment.DravolioEnvironment.CurrrentTheme + @"\style.css";

                // The edited page overwrites the original file before it is shown, so the theme
                // link persists on disk.
                htmlDocument.Save(CurrentFilePath);
                FilesAddress = CurrentFilePath;

                ViewerPopoutEnabled = true;
                FilesAddress = CurrentFilePath;

                // When Open html is triggered by tools weave io2files .. with ctrl down , then launch new webbrowser tab.
                if (isCtrlPress)
                {
                    // Opens the same address again in a pop-out dialog through the command, using
                    // the Files instance's browser as the address source.
                    Files.OpenTabBrowserCommand.Execute(Files.FileWebBrowser);
                }
            }
        }

        /// <summary>
        /// Only "ExecuteTime" is used. It must arrive before the matching "RefreshLstFile", or the
        /// start-time checks compare against a previous or default time.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage<DateTime> msg)
        {
            if (msg.Notification == "ExecuteTime")
            {
                _runTime = msg.Content;
            }
        }

        /// <summary>
        /// Renders an XML result through CurrentTemplatePath into an HTML file and points the
        /// viewer at its "#final" anchor. A failed transform goes to ExceptionHandler and leaves
        /// FilesAddress unchanged. The file is still recorded as CurrentLstFilePath, so a later
        /// template change retries it.
        /// </summary>
        private void LoadLstFile(string inputFilePath)
        {
            try
            {
                string tmpHtmlPath = HtmlHelper.XmlTransToHtml(inputFilePath, CurrentTemplatePath);
                //display corresponding html file in file control and list file control.
                FilesAddress = tmpHtmlPath + "#final";
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }

            ViewerPopoutEnabled = true;
            CurrentLstFilePath = inputFilePath;

            Output.ListPaneSelected = true;
        }

        /// <summary>
        /// Public entry point. On the UI thread it finds a child with the table's ID under any
        /// ext-workflow node and copies ModifyTime onto it if that child is an asset; children of
        /// other kinds with that ID are left alone. The pane flags switch to the project pane
        /// first.
        /// </summary>
        public void UpdateUIByTableId(TablePojo table)
        {
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;

            DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
            {
                #region Update extworkflow nodes
                foreach (ProjectPojo p in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo c in p.Child)
                    {
                        if (c.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            foreach (ProjectPojo extworkflow in ((c as WorkflowsPojo).Child))
                            {
                                if (extworkflow.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                                {
                                    // Only the first child with a matching ID is used.
                                    var l = (from projects in ((ExtWorkflowPojo)extworkflow).Child
                                             where projects.ID == table.ID
                                             select projects);

                                    // if created table exist in corresponding extworkflow.
                                    if (l.FirstOrDefault() != null)
                                    {
                                        ProjectPojo pro = l.FirstOrDefault();

                                        if (pro.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            ((AssetPojo)pro).ModifyTime = table.ModifyTime;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }));
        }

        // load bootstrap result html file.
        private bool LoadBootstrapResultFile(string resultDir)
        {
            // Returns true only when the service's struct reports status 0. A service exception is
            // handled and yields false, and a non-zero status also yields false with the viewer
            // unchanged.
            XmlRpcStruct bootstrapResult = null;
            try
            {
                bootstrapResult = _filesService.PsnBootstrapResult(resultDir);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }

            if (bootstrapResult != null)
            {
                int code = (int)bootstrapResult["status"];
                // On status 0 the "path" entry is the generated HTML page, which is re-themed and
                // shown like pages on the OpenHtml path.
                string absPathOfResult = bootstrapResult["path"] as string;

                if (code == 0)
                {
                    Output.ListPaneSelected = true;
                    LstTemplateVisibility = Visibility.Hidden;

                    // set pc default theme css file
                    CurrentFilePath = absPathOfResult;

                    WebClient myWebClient = new WebClient();

                    byte[] responseArray = myWebClient.DownloadData(CurrentFilePath);
                    string htmltext = Encoding.GetEncoding("UTF-8").GetString(responseArray);

                    htmltext = htmltext.Replace("&gt;", @">").Replace("&lt;", @"<").Replace("&amp;", @"&");

                    HtmlAgilityPack.HtmlDocument htmlDocument = new HtmlAgilityPack.HtmlDocument();
                    htmlDocument.LoadHtml(htmltext);

                    // Unlike OpenHtml, only a link whose href is exactly "style.css" is repointed,
                    // and the page must contain such a link.
                    htmlDocument.DocumentNode.SelectSingleNode("//link[@href='style.css']").Attributes["href"].Value
                    = AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Output\Css\" + Environment.DravolioEnvironment.CurrrentTheme + @"\style.css";

                    // The page is saved in place before it is displayed, as on the OpenHtml path.
                    htmlDocument.Save(CurrentFilePath);
                    FilesAddress = CurrentFilePath;
                    ViewerPopoutEnabled = true;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// launch browser tab for viewer in right menu display area.
        /// </summary>
        /// <param name="args"></param>
        private void OpenTabBrowserHandler(Object args)
        {
            //as the same address.
            ChromiumWebBrowser tabWebBrowser = new ChromiumWebBrowser((args as ChromiumWebBrowser).Address);
            // The pop-out gets its own browser at the same address, so navigating in it does not
            // move the docked viewer. args must be a ChromiumWebBrowser, or reading its Address
            // throws.
            tabWebBrowser.MenuHandler = new MenuHandler();

            DialogWindow childWindow = new DialogWindow();
            childWindow.WindowHeader = Translation._("视图查看器");
            // The dialog is 800 by 600 with a translated header, and OpenWindow shows it.
            childWindow.WindowHeight = 600;
            childWindow.WindowWidth = 800;
            childWindow.WindowContent = tabWebBrowser;

            OpenWindow(childWindow);
        }

        /// <summary>
        /// display output of lst file after checked and changed template.
        /// </summary>
        /// <param name="args"></param>
        private void ChangedTemplateHandler(Object args)
        {
            // Example: a dictionary with key "simplified" selects simplified.xslt. Several
            // recognised keys are applied in enumeration order and the last one wins; no
            // recognised key leaves the template unchanged.
            Dictionary<string, string> para = args as Dictionary<string, string>;
            if (para == null)
            {
                return;
            }

            foreach (string key in para.Keys)
            {
                if (key.Equals("complete"))
                {
                    CurrentTemplatePath = AppDomain.CurrentDomain.BaseDirectory + LST_COMPLETE_TEMPLATE_PATH;
                }
                else if (key.Equals("simplified"))
                {
                    CurrentTemplatePath = AppDomain.CurrentDomain.BaseDirectory + LST_SIMPLIFIED_TEMPLATE_PATH;
                }
                else if (key.Equals("prediction"))
                {
                    CurrentTemplatePath = AppDomain.CurrentDomain.BaseDirectory + LST_PREDICTION_TEMPLATE_PATH;
                }
            }

            // Re-renders the last XML result with the new template. Unlike LoadLstFile, a
            // transform failure here is not caught.
            if (CurrentLstFilePath != null)
            {
                string tmpHtmlPath = HtmlHelper.XmlTransToHtml(CurrentLstFilePath, CurrentTemplatePath);
                //display corresponding html file in file control and list file control.
                FilesAddress = tmpHtmlPath + "#final";
            }
        }

        /// <summary>
        /// Attaches the result to each ext-workflow whose resolved path string equals modelAbsPath.
        /// string.Equals compares ordinally and case-sensitively, so a path differing only in case
        /// does not match. Unlike the table and webpage updates, this runs on the caller's thread.
        /// </summary>
        private void UpdateExtWorkflowItem(string modelAbsPath, LstPojo lst)
        {
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;

            foreach (ProjectPojo p in ProjectExplorer.ProjectItems)
            {
                foreach (ProjectPojo c in p.Child)
                {
                    if (c.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        foreach (ProjectPojo workflow in ((c as WorkflowsPojo).Child))
                        {
                            if (workflow.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                            {
                                ExtWorkflowPojo ext = ((ExtWorkflowPojo)workflow);
                                string extworkflowAbsPath = LinqToXmlHelper.GetFileFullPath(ext.AbsPath, ext.RelPath);
                                if (extworkflowAbsPath.Equals(modelAbsPath))
                                    ext.Lst = lst;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks projects, then Workflows containers, then ext-workflow nodes on the UI thread and
        /// rebuilds tables for each node matching modelAbsPath. The project tree is saved after the
        /// dispatcher call returns.
        /// </summary>
        private void UpdateExtWorkflowTables(string modelAbsPath, string runFileAbsDir, string runFIleRelDir, bool hasErrorFlag)
        {
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;

            DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
            {
                #region Update extworkflow nodes
                foreach (ProjectPojo p in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo c in p.Child)
                    {
                        if (c.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            foreach (ProjectPojo workflow in ((c as WorkflowsPojo).Child))
                            {
                                if (workflow.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                                {
                                    ExtWorkflowPojo extworkflow = ((ExtWorkflowPojo)workflow);
                                    string extworkflowAbsPath = LinqToXmlHelper.GetFileFullPath(extworkflow.AbsPath, extworkflow.RelPath);

                                    if (extworkflowAbsPath.Equals(modelAbsPath))
                                    {
                                        // Tables are rebuilt first, so the checks below see the
                                        // new TblList.
                                        UpdateModelFileTables(extworkflow, extworkflowAbsPath, runFileAbsDir, runFIleRelDir, hasErrorFlag);

                                        if (extworkflow.TblList.Count > 0)
                                        {
                                            // When tables exist, the context-menu entry whose
                                            // header equals the translated text compared below is
                                            // enabled. The foreach casts every menu item to
                                            // RadMenuItem.
                                            extworkflow.HasTabel = true;

                                            // enable plot scheme in context menu if XPredict or NMGO run has benn finished.
                                            foreach (RadMenuItem item in ((System.Windows.Controls.ItemsControl)extworkflow.ContextMenu).Items)
                                            {
                                                if (item.Header.Equals(Translation._("作图")))
                                                {
                                                    item.IsEnabled = true;
                                                }
                                            }

                                            // A running index 0, 1, 2 and so on is passed only for
                                            // the four plot table types; e.g. sdtab gets 0 and
                                            // patab gets 1, and other types are skipped.
                                            int tableBasicIndex = 0;
                                            foreach (TablePojo table in extworkflow.TblList)
                                            {
                                                string absPath = LinqToXmlHelper.GetFileFullPath(table.AbsPath, table.RelPath);
                                                // The name comes from the resolved file name, e.g.
                                                // "SDTAB001" for a path ending in \SDTAB001.
                                                table.Name = Path.GetFileName(absPath);

                                                if(table.Type == "sdtab" || 
                                                    table.Type == "patab" ||
                                                    table.Type == "catab" ||
                                                    table.Type == "cotab")
                                                {                                                    
                                                    ProjectExplorerViewModel.AddProjectNode(table, extworkflow, tableBasicIndex);
                                                    tableBasicIndex++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }));

            ProjectExplorerViewModel.SaveProjectNodes();
        }

        /// <summary>
        /// check if exists table node under extworkflow node.
        /// </summary>
        /// <param name="extWorkflow"></param>
        /// <param name="absPath"></param>
        /// <returns></returns>
        private bool ValidateExistsTable(ExtWorkflowPojo extWorkflow, string absPath)
        {
            // Returns true as soon as any Table child resolves to the same full path. Other node
            // kinds are skipped, and an empty Child list gives false.
            foreach (ProjectPojo v in extWorkflow.Child)
            {
                if (v.NodeType == ProjectPojo.ProjectNodeType.Table)
                {
                    TablePojo t = (TablePojo)v;
                    string aPath = LinqToXmlHelper.GetFileFullPath(t.AbsPath, t.RelPath);
                    if (aPath == absPath)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the plot table entries of one ext-workflow from its model file. It detects
        /// which of SDTAB, PATAB, CATAB and COTAB the $TABLE records name, then removes existing
        /// entries of those types. Unless the run failed, it adds one TablePojo for each named file
        /// that exists in the run folder.
        /// </summary>
        private void UpdateModelFileTables(ExtWorkflowPojo extWorkflow, string modelFilePath, string runFileAbsDir, string runFileRelDir, bool hasErrorFlag)
        {
            #region - SDTAB
            string modelFileContent = FileHelper.ReadTextFile(modelFilePath);
            string SDTABName = "SDTAB";
            // Matches the rest of the line after FILE= in a $TABLE record when it begins with
            // SDTAB; [^\$]+? keeps FILE= within the same record. Example: "$TABLE ID TIME
            // FILE=SDTAB001\r\n" matches "SDTAB001\r", and the "\r" is removed later.
            string SDTABPathPattern = @"(?<=\n\s*\$TABLE[^\$]+?FILE *= *)SDTAB.*";
            bool hasSDTABNode = RegexHelper.IsMatch(modelFileContent, SDTABPathPattern);

            string PATABName = "PATAB";
            string PATABPathPattern = @"(?<=\n\s*\$TABLE[^\$]+?FILE *= *)PATAB.*";
            bool hasPATABNode = RegexHelper.IsMatch(modelFileContent, PATABPathPattern);

            string CATABName = "CATAB";
            string CATABPathPattern = @"(?<=\n\s*\$TABLE[^\$]+?FILE *= *)CATAB.*";
            bool hasCATABNode = RegexHelper.IsMatch(modelFileContent, CATABPathPattern);

            string COTABName = "COTAB";
            string COTABPathPattern = @"(?<=\n\s*\$TABLE[^\$]+?FILE *= *)COTAB.*";
            bool hasCOTABNode = RegexHelper.IsMatch(modelFileContent, COTABPathPattern);
            #endregion

            #region remove unexisted plotTable node
            // The old plot tables are copied into a list before TblList is replaced below.
            var oldTables = from tb in extWorkflow.TblList
                            where
                            tb.Type == "sdtab" || 
                            tb.Type == "patab" || 
                            tb.Type == "catab" || 
                            tb.Type == "cotab"
                            select tb;

            // old table node list
            List<ProjectPojo> oldTableList = new List<ProjectPojo>();
            if (oldTables.FirstOrDefault() != null)
            {
                foreach (var table in oldTables)
                {
                    oldTableList.Add(table);
                }             
            }

            // old project node list
            List<ProjectPojo> oldProjectNodes = new List<ProjectPojo>();
            // Every Table child is deleted from the tree, including ones of other types, because
            // this collects by node type only.
            foreach (ProjectPojo node in extWorkflow.Child)
            {
                if(node.NodeType == ProjectPojo.ProjectNodeType.Table)
                {
                    oldProjectNodes.Add(node);
                }
            }
            // remove unexisted table nodes
            ProjectExplorerViewModel.DeleteProjectNodes(oldProjectNodes);

            // If every entry was a plot table, the list is simply cleared. Otherwise entries are
            // kept by ID; e.g. 5 entries with 3 plot tables leave the 2 others.
            if (extWorkflow.TblList.Count == oldTableList.Count)
            {
                extWorkflow.TblList.Clear();
            }
            else
            {
                List<TablePojo> newTablelist = new List<TablePojo>();
                foreach (TablePojo extTable in extWorkflow.TblList)
                {
                    bool hasNode = false;
                    foreach (ProjectPojo oldTable in oldTableList)
                    {
                        if (extTable.ID.Equals(oldTable.ID))
                        {
                            hasNode = true;
                        }
                    }

                    if (!hasNode)
                    {
                        newTablelist.Add(extTable);
                    }
                }

                extWorkflow.TblList = newTablelist;
            }
            #endregion

            // A failed run adds no tables. If the node already has asset children, a confirmation
            // is shown on the UI thread, and on confirmation all plots saved for this model file
            // are deleted. Either way the method returns with the plot tables already removed.
            if(hasErrorFlag)
            {
                bool hasAsset = false;
                foreach (ProjectPojo p in extWorkflow.Child)
                {
                    if(p.NodeType == ProjectPojo.ProjectNodeType.Asset)
                    {
                        hasAsset = true;
                    }
                }
                if (hasAsset)
                {
                    DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
                    {
                        if (PopupCoverConfirmDialog(Translation._("是否覆盖原分析结果下所有保存的图形？"), "信息"))
                        {
                            // Remove all plot nodes whose PlotDataDescription xml file.
                            Plots.DeletePlotsByModelFIle(modelFilePath);
                        }
                    }));
                }

                return;
            }

            #region Create SDTAB Table Item

            // The name is the matched line with "\r" removed, and the paths join it to the run
            // folder. The entry is added only if that file exists.
            if (hasSDTABNode)
            {
                SDTABName = RegexHelper.GetMatchValue(modelFileContent, SDTABPathPattern).Replace("\r", "");

                TablePojo sdtab = new TablePojo();
                sdtab.ID = LinqToXmlHelper.GetNewUuid();
                sdtab.Type = "sdtab";
                sdtab.AbsPath = runFileAbsDir + @"\" + SDTABName;
                sdtab.RelPath = runFileRelDir + @"\" + SDTABName;
                sdtab.CreateTime = LinqToXmlHelper.GetCurrentTime();

                FileInfo fi = new FileInfo(sdtab.AbsPath);
                // Read before the existence check below; an entry whose file is missing is
                // discarded anyway.
                sdtab.ModifyTime = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");

                // Add param map
                sdtab.ParamMap = _filesService.GetParamsMap(modelFileContent);

                AttachPojo attach = new AttachPojo();
                if (Environment.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    string nm_model_filepath = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                    // In project mode the attachment keys the model as <zip name>-<model file
                    // name>, e.g. study.zip and run1.mod give "study-run1.mod", marked rel-dir.
                    // Otherwise the absolute model path is stored, marked abs-dir.
                    string file_name_with_zip = Path.GetFileNameWithoutExtension(Environment.ZipFilePath) + "-" + Path.GetFileName(nm_model_filepath);

                    attach.Type = "nonmem-model";
                    attach.Attribute = "rel-dir";
                    attach.Key = file_name_with_zip;
                }
                else
                {
                    attach.Type = "nonmem-model";
                    attach.Attribute = "abs-dir";
                    attach.Key = modelFilePath;
                }

                if (FileHelper.FileExists(runFileAbsDir + @"\" + SDTABName))
                {
                    sdtab.Child.Add(attach);
                    extWorkflow.TblList.Add(sdtab);
                }
            }
            #endregion

            #region Create PATAB Table Item

            // PATAB follows the same steps as SDTAB, differing only in pattern and type string.
            if (hasPATABNode)
            {
                PATABName = RegexHelper.GetMatchValue(modelFileContent, PATABPathPattern).Replace("\r", "");

                TablePojo patab = new TablePojo();
                patab.ID = LinqToXmlHelper.GetNewUuid();
                patab.Type = "patab";
                patab.AbsPath = runFileAbsDir + @"\" + PATABName;
                patab.RelPath = runFileRelDir + @"\" + PATABName;
                patab.CreateTime = LinqToXmlHelper.GetCurrentTime();

                FileInfo fi = new FileInfo(patab.AbsPath);
                patab.ModifyTime = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");

                // Add param map
                patab.ParamMap = _filesService.GetParamsMap(modelFileContent);

                AttachPojo attach = new AttachPojo();
                if (Environment.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    string nm_model_filepath = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                    string file_name_with_zip = Path.GetFileNameWithoutExtension(Environment.ZipFilePath) + "-" + Path.GetFileName(nm_model_filepath);

                    attach.Type = "nonmem-model";
                    attach.Attribute = "rel-dir";
                    attach.Key = file_name_with_zip;
                }
                else
                {
                    attach.Type = "nonmem-model";
                    attach.Attribute = "abs-dir";
                    attach.Key = modelFilePath;
                }

                if (FileHelper.FileExists(runFileAbsDir + @"\" + PATABName))
                {
                    patab.Child.Add(attach);
                    extWorkflow.TblList.Add(patab);
                }
            }
            #endregion

            #region Create CATAB Table Item

            if (hasCATABNode)
            {
                CATABName = RegexHelper.GetMatchValue(modelFileContent, CATABPathPattern).Replace("\r", "");

                TablePojo catab = new TablePojo();
                catab.ID = LinqToXmlHelper.GetNewUuid();
                catab.Type = "catab";
                catab.AbsPath = runFileAbsDir + @"\" + CATABName;
                catab.RelPath = runFileRelDir + @"\" + CATABName;
                catab.CreateTime = LinqToXmlHelper.GetCurrentTime();

                FileInfo fi = new FileInfo(catab.AbsPath);
                catab.ModifyTime = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");

                // Add param map
                catab.ParamMap = _filesService.GetParamsMap(modelFileContent);

                AttachPojo attach = new AttachPojo();
                if (Environment.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    string nm_model_filepath = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                    string file_name_with_zip = Path.GetFileNameWithoutExtension(Environment.ZipFilePath) + "-" + Path.GetFileName(nm_model_filepath);

                    attach.Type = "nonmem-model";
                    attach.Attribute = "rel-dir";
                    attach.Key = file_name_with_zip;
                }
                else
                {
                    attach.Type = "nonmem-model";
                    attach.Attribute = "abs-dir";
                    attach.Key = modelFilePath;
                }

                // A table named in the model but not written by the run yields no entry.
                if (FileHelper.FileExists(runFileAbsDir + @"\" + CATABName))
                {
                    catab.Child.Add(attach);
                    extWorkflow.TblList.Add(catab);
                }
            }
            #endregion

            #region Create COTAB Table Item

            // COTAB is handled last, so new entries end in the order sdtab, patab, catab, cotab
            // after any kept non-plot entries.
            if (hasCOTABNode)
            {
                COTABName = RegexHelper.GetMatchValue(modelFileContent, COTABPathPattern).Replace("\r", "");

                TablePojo cotab = new TablePojo();
                cotab.ID = LinqToXmlHelper.GetNewUuid();
                cotab.Type = "cotab";
                cotab.AbsPath = runFileAbsDir + @"\" + COTABName;
                cotab.RelPath = runFileRelDir + @"\" + COTABName;
                cotab.CreateTime = LinqToXmlHelper.GetCurrentTime();

                FileInfo fi = new FileInfo(cotab.AbsPath);
                cotab.ModifyTime = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");

                // Add param map
                cotab.ParamMap = _filesService.GetParamsMap(modelFileContent);

                AttachPojo attach = new AttachPojo();
                if (Environment.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    string nm_model_filepath = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                    string file_name_with_zip = Path.GetFileNameWithoutExtension(Environment.ZipFilePath) + "-" + Path.GetFileName(nm_model_filepath);

                    attach.Type = "nonmem-model";
                    attach.Attribute = "rel-dir";
                    attach.Key = file_name_with_zip;
                }
                else
                {
                    attach.Type = "nonmem-model";
                    attach.Attribute = "abs-dir";
                    attach.Key = modelFilePath;
                }

                if (FileHelper.FileExists(runFileAbsDir + @"\" + COTABName))
                {
                    cotab.Child.Add(attach);
                    extWorkflow.TblList.Add(cotab);
                }
            }
            #endregion

        }

        /// <summary>
        /// Updates the bootstrap webpage node of each ext-workflow matching modelAbsPath on the UI
        /// thread, then saves the project tree.
        /// </summary>
        private void UpdateExtWorkflowWebpages(string modelAbsPath, string runFileAbsDir, string runFIleRelDir, int count)
        {
            DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
            {
                #region Update extworkflow nodes
                foreach (ProjectPojo p in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo c in p.Child)
                    {
                        if (c.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            foreach (ProjectPojo workflow in ((c as WorkflowsPojo).Child))
                            {
                                if (workflow.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                                {
                                    ExtWorkflowPojo extworkflow = ((ExtWorkflowPojo)workflow);
                                    string extworkflowAbsPath = LinqToXmlHelper.GetFileFullPath(extworkflow.AbsPath, extworkflow.RelPath);

                                    if (extworkflowAbsPath.Equals(modelAbsPath))
                                    {
                                        UpdateModelFileWebpages(extworkflow, runFileAbsDir, runFIleRelDir, count);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }));

            ProjectExplorerViewModel.SaveProjectNodes();
        }

        private void UpdateModelFileWebpages(ExtWorkflowPojo extWorkflow, string runFileAbsDir, string runFileRelDir, int count)
        {
            // If a Webpage child exists, the first one is reused and renamed, e.g. to "bootstrap
            // (n=200)", so repeated bootstraps keep a single node; its Type is not checked before
            // it is overwritten. Otherwise a new "bootstrap" webpage node is added.
            if (extWorkflow.Child.Count > 0)
            {
                var webpage = from web in extWorkflow.Child
                              where web.NodeType == ProjectPojo.ProjectNodeType.Webpage
                              select web;

                // Webpage node is exist. Just update it.
                if (webpage.FirstOrDefault() != null)
                {
                    WebpagePojo webpageExist = webpage.FirstOrDefault() as WebpagePojo;
                    webpageExist.Name = "bootstrap (n=" + count + ")";
                    webpageExist.AbsPath = runFileAbsDir;
                    webpageExist.RelPath = runFileRelDir;
                    webpageExist.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                    webpageExist.Selected = true;
                }
                // Not exist. Add new webpage node.
                else
                {
                    WebpagePojo webpage1 = new WebpagePojo();
                    webpage1.ID = LinqToXmlHelper.GetNewUuid();
                    webpage1.Name = "bootstrap (n=" + count + ")";
                    webpage1.Type = "bootstrap";
                    webpage1.AbsPath = runFileAbsDir;
                    webpage1.RelPath = runFileRelDir;
                    webpage1.CreateTime = LinqToXmlHelper.GetCurrentTime();
                    webpage1.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                    webpage1.Selected = true;

                    ProjectExplorerViewModel.AddProjectNode(webpage1, extWorkflow);
                }
            }
            else
            {
                // A node with no children always gets a new webpage node.
                WebpagePojo webpage1 = new WebpagePojo();
                webpage1.ID = LinqToXmlHelper.GetNewUuid();
                webpage1.Name = "bootstrap (n=" + count + ")";
                webpage1.Type = "bootstrap";
                webpage1.AbsPath = runFileAbsDir;
                webpage1.RelPath = runFileRelDir;
                webpage1.CreateTime = LinqToXmlHelper.GetCurrentTime();
                webpage1.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                webpage1.Selected = true;

                ProjectExplorerViewModel.AddProjectNode(webpage1, extWorkflow);
            }
        }

        /// <summary>
        /// Fallback after a failed or missing run: shows the themed index page, turns the pop-out
        /// off and clears the current file.
        /// </summary>
        private void NoFittingResult()
        {
            // When run raise exception.
            ViewerPopoutEnabled = false;
            CurrentFilePath = string.Empty;
            FilesAddress = _indexFileFullPath;
        }

        #endregion
    }
}
