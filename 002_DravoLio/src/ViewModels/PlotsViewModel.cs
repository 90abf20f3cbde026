/*
 * Runs the plot viewer pane and the plot and table nodes of the project tree. Messenger
 * notifications and commands build XML-RPC argument structs per plot type and hand them to
 * _plotsService along with three callbacks. The callbacks push insertPlots/showPlotsByIndex
 * scripts into PlotsWebBrowser or add uniquely numbered asset nodes under a workflow. Plot
 * generation runs on thread-pool tasks, while tree edits and script calls go through
 * DispatcherHelper.UIDispatcher. If a model or workflow already has assets, the user is asked
 * whether to delete them first, and generation proceeds either way.
 */
using CefSharp;
using CefSharp.Wpf;
using CookComputing.XmlRpc;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Exceptions;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using Newtonsoft.Json.Linq;
using NGettext.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// View model behind the plot viewer. Every project-tree search here walks
    /// ProjectExplorer.ProjectItems, then each item's children, then the children of Workflows
    /// nodes. Plots and tables are therefore only found or attached at that third level and
    /// directly below it.
    /// </summary>
    public class PlotsViewModel : ViewModelBase
    {
        /// <summary>
        /// Receives every plot request assembled here. Faults it throws are caught around each
        /// call. Some of its methods return the fault instead, and those are checked by type.
        /// </summary>
        private readonly IPlotsService _plotsService;

        private ObservableCollection<string> _plotsMessage;
        /// <summary>
        /// Callback through which the service reports finished plots. DelegateShowPlotInWindow, the
        /// implementation assigned in Init, reads only the paths, one insertPlots call per path.
        /// </summary>
        public delegate void ShowPlotInWebBrowserDelegate(string[] uuids, string[] paths);
        /// <summary>
        /// One shape serves both tree callbacks. DelegateUpdateUI treats the third string as a
        /// model file path, while DelegateUpdateUIById treats it as a workflow ID.
        /// </summary>
        public delegate void AddPlotAssetInTreeViewDelegate(string uuid, string name, string modelFilePath);

        /// <summary>
        /// 初始化
        /// </summary>
        public PlotsViewModel(IPlotsService plotsService)
        {
            // Init must run first because it creates the delegate instances the handlers later
            // pass to the service and resets the shared GlobalHistory list.
            _plotsService = plotsService;
            Init();
            InitCommands();          //命令初始化
            // Registration comes last, so no notification can reach NotificationMessageReceived
            // before the delegates it passes on exist.
            InitMessages();          //消息初始化
        }

        private string _plotsAddress;
        /// <summary>
        /// Assigned from outside after construction. Most handlers dereference PlotsWebBrowser
        /// without a null check, so it must be set before plots are requested; RefreshWindowSize is
        /// the one place that tests it for null.
        /// </summary>
        private ChromiumWebBrowser _plotsWebBrowser;

        /// <summary>
        /// 图形浏览器
        /// </summary>
        public ChromiumWebBrowser PlotsWebBrowser
        {
            get { return _plotsWebBrowser; }
            set
            {
                _plotsWebBrowser = value;
            }
        }

        /// <summary>
        /// When false, a CreateVpcPlot notification skips plot generation but still refreshes the
        /// model's VPC table nodes in the tree.
        /// </summary>
        public bool PsnVpcGeneratePlot
        {
            get; set;
        }

        public int CurrentPlotIndex
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Button-state flags. Init resets them through the fields, so construction raises no
        /// change notifications.
        /// </summary>
        private bool _previousPlotEnabled;
        private bool _nextPlotEnabled;
        private bool _removePlotEnabled;
        private bool _clearPlotsEnabled;
        private bool _viewerPopoutEnabled;
        private bool _savePlotEnabled;
        private string _currentFilePath;

        /// <summary>
        /// Each flag setter raises PropertyChanged only when the value actually changes, so
        /// repeated assignments from ValidateButtonEnabled or background tasks produce no extra
        /// binding updates.
        /// </summary>
        public bool PreviousPlotEnabled
        {
            get { return _previousPlotEnabled; }
            set
            {
                if (_previousPlotEnabled != value)
                {
                    _previousPlotEnabled = value;
                    OnPropertyChanged(nameof(PreviousPlotEnabled));
                }
            }
        }

        public bool NextPlotEnabled
        {
            get { return _nextPlotEnabled; }
            set
            {
                if (_nextPlotEnabled != value)
                {
                    _nextPlotEnabled = value;
                    OnPropertyChanged(nameof(NextPlotEnabled));
                }
            }
        }

        public bool RemovePlotEnabled
        {
            get { return _removePlotEnabled; }
            set
            {
                if (_removePlotEnabled != value)
                {
                    _removePlotEnabled = value;
                    OnPropertyChanged(nameof(RemovePlotEnabled));
                }
            }
        }

        public bool ClearPlotsEnabled
        {
            get { return _clearPlotsEnabled; }
            set
            {
                if (_clearPlotsEnabled != value)
                {
                    _clearPlotsEnabled = value;
                    OnPropertyChanged(nameof(ClearPlotsEnabled));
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
                    OnPropertyChanged(nameof(ViewerPopoutEnabled));
                }
            }
        }

        public ObservableCollection<string> PlotsMessage
        {
            get { return _plotsMessage; }
            set
            {
                if (_plotsMessage != value)
                {
                    _plotsMessage = value;
                    OnPropertyChanged(nameof(PlotsMessage));
                }
            }
        }

        public string PlotsAddress
        {
            get { return _plotsAddress; }
            set { _plotsAddress = value; }
        }

        public string CurrentFilePath
        {
            get { return _currentFilePath; }
            set
            {
                if (_currentFilePath != value)
                {
                    _currentFilePath = value;
                    OnPropertyChanged(nameof(CurrentFilePath));
                }
            }
        }

        /// <summary>
        /// Turned on when a plot task finishes. It is turned off again only after SaveDashFigure
        /// reports status 0 in SavePlotHandler.
        /// </summary>
        public bool SavePlotEnabled
        {
            get { return _savePlotEnabled; }
            set
            {
                if (_savePlotEnabled != value)
                {
                    _savePlotEnabled = value;
                    OnPropertyChanged(nameof(SavePlotEnabled));
                }
            }
        }

        /// <summary>
        /// The commands are built in InitCommands with no CanExecute predicate, so the commands
        /// themselves never refuse to run. Availability is carried only by the matching *Enabled
        /// properties.
        /// </summary>
        public RelayCommand<object> PreviousPlotCommand { get; set; }

        public RelayCommand<object> NextPlotCommand { get; set; }

        public RelayCommand<object> RemovePlotCommand { get; set; }

        public RelayCommand<object> ClearPlotsCommand { get; set; }

        /// <summary>
        /// Besides any bound control, OpenPlotFile executes this command through Plots when Ctrl is
        /// held while a plot is opened.
        /// </summary>
        public RelayCommand<object> OpenTabBrowserCommand { get; set; }

        public RelayCommand<object> SavePlotCommand { get; set; }

        /// <summary>
        /// Created once in Init and handed to the plot-creating service calls, so the service
        /// always receives the same delegate instances from this view model.
        /// </summary>
        private ShowPlotInWebBrowserDelegate _showPlotDelegate;
        private AddPlotAssetInTreeViewDelegate _addPlotAssetDelegate;
        /// <summary>
        /// Same type as _addPlotAssetDelegate but bound to DelegateUpdateUIById.
        /// CreateDiagnosticPlot uses it because diagnostic plots are attached under a workflow
        /// found by ID rather than by model path.
        /// </summary>
        private AddPlotAssetInTreeViewDelegate _addPlotAssetByIdDelegate;

        private void Init()
        {
            // GlobalHistory is shared static state, so each new PlotsViewModel replaces it with an
            // empty list and drops whatever it held before.
            Common.GlobalHistory = new System.Collections.ArrayList();
            _previousPlotEnabled = false;
            _nextPlotEnabled = false;
            _removePlotEnabled = false;
            _clearPlotsEnabled = false;
            _viewerPopoutEnabled = false;
            _savePlotEnabled = false;

            // Method-group conversions bind the callbacks to this instance. The calls that pass
            // them are issued from thread-pool tasks, which is why each implementation marshals
            // its tree and browser work onto the UI dispatcher.
            _showPlotDelegate = DelegateShowPlotInWindow;
            _addPlotAssetDelegate = DelegateUpdateUI;
            _addPlotAssetByIdDelegate = DelegateUpdateUIById;
        }

        private void InitCommands()
        {
            PreviousPlotCommand = new RelayCommand<object>(x => { PreviousPlotHandler(x); });
            NextPlotCommand = new RelayCommand<object>(x => { NextPlotHandler(x); });
            RemovePlotCommand = new RelayCommand<object>(x => { RemovePlotHandler(x); });
            ClearPlotsCommand = new RelayCommand<object>(x => { ClearPlotsHandler(x); });
            OpenTabBrowserCommand = new RelayCommand<object>(x => { OpenTabBrowserHandler(x); });
            SavePlotCommand = new RelayCommand<object>(x => { SavePlotHandler(x); });
        }

        private void InitMessages()
        {
            // With this instance as recipient and string as content type, only
            // NotificationMessage<string> messages arrive. The handler then branches on the
            // Notification text.
            Messenger.Default.Register<NotificationMessage<string>>(this, NotificationMessageReceived);
        }

        /// <summary>
        /// 验证上一张，下一张，删除，删除所有按钮状态
        /// </summary>
        /// <param name="index">当前索引    </param>
        /// <param name="length">Chromium缓存图形数</param>
        public void ValidateButtonEnabled(int index, int length)
        {
            // length is the number of plots cached in the browser. Zero turns every button off and
            // returns early.
            if (length == 0)
            {
                RemovePlotEnabled = false;
                ClearPlotsEnabled = false;
                ViewerPopoutEnabled = false;
                PreviousPlotEnabled = false;
                NextPlotEnabled = false;
                ViewerPopoutEnabled = false;
                SavePlotEnabled = false;
                return;
            }

            // Once at least one plot exists, remove, clear and pop-out are always enabled; only
            // previous and next depend on the position.
            RemovePlotEnabled = true;
            ClearPlotsEnabled = true;
            ViewerPopoutEnabled = true;

            // index is 1-based, with 1 the first plot and length the last. Examples: (1,1) turns
            // both off, (3,3) enables previous only, (1,3) enables next only, and (2,3) falls to
            // the last branch with both on.
            if (index == 1 && length == 1)
            {
                PreviousPlotEnabled = false;
                NextPlotEnabled = false;
            }
            else if (index != 1 && index == length)
            {
                PreviousPlotEnabled = true;
                NextPlotEnabled = false;
            }
            else if (index == 1 && index != length)
            {
                PreviousPlotEnabled = false;
                NextPlotEnabled = true;
            }
            else
            {
                PreviousPlotEnabled = true;
                NextPlotEnabled = true;
            }
            return;
        }

        /// <summary>
        /// 接收通知
        /// </summary>
        /// <param name="msg"></param>
        private void NotificationMessageReceived(NotificationMessage<string> msg)
        {
            // For CreateVpcPlot, msg.Content holds a command line. The tab-file index and the run
            // file name are extracted from it by regular expressions.
            if (msg.Notification == "CreateVpcPlot")
            {
                // Absolute output directory, built as the working directory joined with
                // Modules.PsnVpcOutputDirectory. The same relative value later becomes the RelPath
                // prefix of the VPC table nodes.
                string psnVpcOutputDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + Modules.PsnVpcOutputDirectory;
                string args = msg.Content;
                // The lookbehind needs 'vpc', whitespace and word characters before the digits.
                // For Content 'vpc run12.mod' the match is '12.mod' and the index becomes '12'.
                // Without such digits the index stays empty, and the plain 'vpctab' file name is
                // used later.
                bool matched = RegexHelper.IsMatch(args, @"(?<=vpc\s\w+)\d+\.mod");
                string psnVpcTabFileIndex = "";
                if (matched)
                {
                    psnVpcTabFileIndex = RegexHelper.GetMatchValue(args, @"(?<=vpc\s\w+)\d+\.mod");
                    psnVpcTabFileIndex = psnVpcTabFileIndex.Replace(".mod", "");
                }
                // The lazy \w+? still stretches to the nearest '.ctl' or '.mod', so 'vpc
                // run12.mod' yields 'run12.mod'.
                string runFileName = RegexHelper.GetMatchValue(args, @"\b\w+?\.(ctl|mod)");

                if (PsnVpcGeneratePlot)
                {
                    // Plot creation starts on a pool thread and is not awaited. The table update
                    // below therefore proceeds at once and may finish before the plot does.
                    Task.Run(() =>
                    {
                        CreateVpcPlotFile("vpc", psnVpcOutputDirectory, psnVpcTabFileIndex, runFileName);
                        SavePlotEnabled = true;
                    });
                }
                // Made absolute because UpdateExtWorkflowTables finds the model node by comparing
                // this string with each ExtWorkflow's full path.
                string modelFilePath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + runFileName;
                UpdateExtWorkflowTables(modelFilePath, psnVpcOutputDirectory, Modules.PsnVpcOutputDirectory, psnVpcTabFileIndex);
            }

            //作图-GOF
            if (msg.Notification == "WFNCtlPlot")
            {
                // The content with 'nmgo' removed is the run's base name. The control file adds
                // Editor.WfnRunFileExtension, and CreateWFNPlotFile adds '.nm7' for the results
                // file.
                string command = msg.Content.Replace("nmgo", "").Trim();
                string fileName = command + Editor.WfnRunFileExtension;
                // Nothing happens unless the control file contains a ';; $PLOT' comment recognised
                // by IsContainsPlotCode.
                if (IsContainsPlotCode(fileName))
                {
                    // Wrapped in an Action so the same work can start either immediately or after
                    // the overwrite question. SavePlotEnabled becomes true even if creation
                    // failed, because CreateWFNPlotFile catches its own exceptions.
                    Action action = new Action(() =>
                    {
                        CreateWFNPlotFile(command, fileName);
                        SavePlotEnabled = true;
                    });
                    string ctlFilePath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + fileName;
                    // Asks only when the model node already has asset children. The dialog runs
                    // synchronously on the UI dispatcher, and the plot task starts whatever the
                    // answer; a yes just deletes the old assets first.
                    if (ValidateExistsPlots(ctlFilePath))
                    {
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                        {
                            if (PopupCoverConfirmDialog(Translation._("是否覆盖原分析结果下所有保存的图形？"), "信息"))
                            {
                                DeletePlotsByModelFIle(ctlFilePath);
                            }
                            Task.Run(action);
                        });
                    }
                    else
                    {
                        Task.Run(action);
                    }
                }
            }
            //作图-PsN_Vpc
            if (msg.Notification == "PsNCtlPlot")
            {
                // For PsN, the content with 'execute' removed is already the full control file
                // name, so no extension is appended.
                string command = msg.Content.Replace("execute", "").Trim();
                if (IsContainsPlotCode(command))
                {
                    Action action = new Action(() =>
                    {
                        CreatePsNPlotFile(command);
                        SavePlotEnabled = true;
                    });
                    // A flagged PsN run returns here, after the plot-code check but before any
                    // dialog or task is started.
                    if (Files.PsnRunHasErrorFlag)
                    {
                        return;
                    }
                    string ctlFilePath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + command;
                    if (ValidateExistsPlots(ctlFilePath))
                    {
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                        {
                            if (PopupCoverConfirmDialog(Translation._("是否覆盖原分析结果下所有保存的图形？"), "信息"))
                            {
                                DeletePlotsByModelFIle(ctlFilePath);
                            }
                            Task.Run(action);
                        });
                    }
                    else
                    {
                        Task.Run(action);
                    }
                }
            }
            //重新加载浏览器
            if (msg.Notification == "ReloadWebBrowser")
            {
                // ExecuteScriptAsyncWhenPageLoaded defers the script until the page has loaded, so
                // a reload request made before the viewer is ready is still carried out.
                PlotsWebBrowser.ExecuteScriptAsyncWhenPageLoaded("showPlotsByIndex()");
            }
        }

        //加载已保存图形
        public async void CreatePlots(Dictionary<string, GraphBuilderTemplateViewModel> dic)
        {
            // Each key selects a plot type. Awaiting every Task.Run makes the plots generate one
            // after another, in the dictionary's enumeration order, rather than concurrently. Keys
            // not listed are skipped. Being async void, callers cannot await completion.
            foreach (var item in dic)
            {
                GraphBuilderTemplateViewModel args = item.Value;

                if (item.Key.Equals("gof"))
                {
                    await Task.Run(() =>
                    {
                        CreateGofPlotFile("gof", args);
                    });
                }
                else if (item.Key.Equals("ind_fig"))
                {
                    await Task.Run(() =>
                    {
                        CreateIndFitPlotFile("ind", args);
                    });
                }
                else if (item.Key.Equals("vpc"))
                {
                    await Task.Run(() =>
                    {
                        CreateVpcPlotFile("vpc", args);
                    });
                }
                else if (item.Key.Equals("matrix"))
                {
                    await Task.Run(() =>
                    {
                        CreateMatrixPlotFile("random-param-mat", args);
                    });
                }
                else if (item.Key.Equals("B-A"))
                {
                    await Task.Run(() =>
                    {
                        CreateBAPlotFile("B-A", args);
                    });
                }
                else if (item.Key.Equals("vpc-Lines"))
                {
                    // Key 'vpc-Lines' is sent as plot type 'vpc-lines'.
                    await Task.Run(() =>
                    {
                        CreateVpcLinesPlotFile("vpc-lines", args);
                    });
                }
                else if (item.Key.Equals("vpc-MBMA"))
                {
                    await Task.Run(() =>
                    {
                        CreateVpcMBMAPlotFile("vpc-MBMA", args);
                    });
                }
                else if (item.Key.Equals("contour"))
                {
                    await Task.Run(() =>
                    {
                        CreateContourPlotFile("contour", args);
                    });
                }

            }
        }

        /// <summary>
        /// 上一张
        /// </summary>
        /// <param name="args"></param>
        private void PreviousPlotHandler(object args)
        {
            // Navigation is left entirely to the service, and the second argument is always null
            // from here.
            _plotsService.PreviousPlotHandler(args, null);
        }

        /// <summary>
        /// 下一张
        /// </summary>
        /// <param name="args"></param>
        private void NextPlotHandler(object args)
        {
            _plotsService.NextPlotHandler(args, null);
        }

        /// <summary>
        /// 删除当前显示图形
        /// </summary>
        /// <param name="args"></param>
        private void RemovePlotHandler(object args)
        {
            try
            {
                // The command parameter has to be the browser itself. Any other argument becomes
                // null, the property access below throws, and the generic catch handles it.
                var plotsWebBrowser = args as ChromiumWebBrowser;
                if (plotsWebBrowser.CanExecuteJavascriptInMainFrame)
                {
                    // Dispatcher.Invoke with an async lambda returns at the first await.
                    // RemovePlot below is therefore called without waiting for removePlots() to
                    // finish in the page.
                    DispatcherHelper.UIDispatcher.Invoke(async () =>
                    {
                        await plotsWebBrowser.EvaluateScriptAsync("removePlots()");
                    });
                }
                // The service-side removal runs even when the page could not execute JavaScript.
                _plotsService.RemovePlot();
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                Utilities.Exceptions.ExceptionHandler.Handling(e);
            }
        }

        /// <summary>
        /// Same flow as RemovePlotHandler, except that it uses the PlotsWebBrowser property instead
        /// of the command parameter and calls clearPlots().
        /// </summary>
        private void ClearPlotsHandler(object args)
        {
            try
            {
                if (PlotsWebBrowser.CanExecuteJavascriptInMainFrame)
                {
                    DispatcherHelper.UIDispatcher.Invoke(async () =>
                    {
                        await PlotsWebBrowser.EvaluateScriptAsync("clearPlots()");
                    });
                }
                _plotsService.ClearPlots();
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        /// <summary>
        /// If the page can already run scripts, the tab window opens at once. Otherwise a one-shot
        /// FrameLoadEnd handler asks the service again after the next frame load.
        /// </summary>
        private async void OpenTabBrowserHandler(object args)
        {
            if (PlotsWebBrowser.CanExecuteJavascriptInMainFrame)
            {
                // The service decides whether a window is needed, and any result that is not a
                // DialogWindow is ignored.
                if (_plotsService.OpenTabBrowserHandler(args, Plots.CurrentFilePath) is DialogWindow windowArgs)
                {
                    OpenWindow(windowArgs);
                }
            }
            else
            {
                EventHandler<FrameLoadEndEventArgs> handler = null;
                handler = (sender, e) =>
                {
                    if (_plotsService.OpenTabBrowserHandler(args, Plots.CurrentFilePath) is DialogWindow windowArgs)
                    {
                        // Marshalled to the UI dispatcher because the browser's load event may be
                        // raised off the WPF thread.
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                        {
                            OpenWindow(windowArgs);
                        });
                    }
                    // The handler unsubscribes itself, so later frame loads in the viewer cannot
                    // open further windows.
                    PlotsWebBrowser.FrameLoadEnd -= handler;
                };
                PlotsWebBrowser.FrameLoadEnd += handler;
            }
        }

        private void ShowError(XmlRpcFaultException e)
        {
            // Fault code 1 is shown as a fixed translated message. Every other code shows the
            // fault string the backend returned.
            if (e.FaultCode == 1)
            {
                ShowError(Translation._("后端未定义异常"));
                return;
            }

            ShowError(e.FaultString);
        }

        private void ShowError(string message)
        {
            // InvokeAsync queues the alert without blocking, so the plot tasks on pool threads can
            // report errors without waiting for the UI.
            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                ResourceDictionary skinDictionary = new ResourceDictionary();
                skinDictionary.Source = new Uri(@"\Views\Resources\Resources.xaml", UriKind.Relative);
                PopupAlertUI(message, "信息");
            });
        }

        private void CreateGofPlotFile(string plotType, GraphBuilderTemplateViewModel args)
        {
            // The struct keys reach CreatePlotByGraphBuilder unchanged, so renaming one changes
            // what the service receives. Regression line, axis scale and subplot set are fixed
            // here; the data path, output path and column names come from the saved template.
            XmlRpcStruct argsDict = new XmlRpcStruct();
            argsDict.Add("str_data_path", args.SdtabFilePath);
            argsDict.Add("str_output_path", args.OutputPath);
            argsDict.Add("regression_line_type", "linear");
            argsDict.Add("axis_scale", "linear");
            argsDict.Add("str_var_name_dv", args.CommonDv);
            argsDict.Add("str_var_name_id", args.CommonId);
            argsDict.Add("x_var_name", args.CommonTime);
            argsDict.Add("types_of_subplots", "extended");
            try
            {
                // Passes the template's model file path and both callbacks. DelegateUpdateUI
                // matches tree nodes by comparing a model file path with each ExtWorkflow's full
                // path.
                _plotsService.CreatePlotByGraphBuilder(plotType, argsDict, args.ModelFilePath, _showPlotDelegate, _addPlotAssetDelegate, PlotsWebBrowser);
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        private void CreateIndFitPlotFile(string plotType, GraphBuilderTemplateViewModel args)
        {
            XmlRpcStruct argsDict = new XmlRpcStruct();
            argsDict.Add("str_data_path", args.SdtabFilePath);
            argsDict.Add("str_output_path", args.OutputPath);
            // Individual plots are split into pages of 3 rows by 3 plots, so at most 9 per page.
            argsDict.Add("bool_split", true);
            argsDict.Add("int_rows_per_page", 3);
            argsDict.Add("int_plots_per_row", 3);
            argsDict.Add("str_var_name_dv", args.CommonDv);
            argsDict.Add("str_var_name_id", args.CommonId);
            argsDict.Add("x_var_name", args.CommonTime);

            try
            {
                _plotsService.CreatePlotByGraphBuilder(plotType, argsDict, args.ModelFilePath, _showPlotDelegate, _addPlotAssetDelegate, PlotsWebBrowser);
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        public void CreateVpcPlotFile(string plotType, GraphBuilderTemplateViewModel args)
        {
            // Unlike the PsN overload further down, every column name and file path here comes
            // from the saved template, with no Modules defaults.
            XmlRpcStruct args_list = new XmlRpcStruct();
            args_list.Add("str_output_path", args.OutputPath);
            args_list.Add("str_var_name_id", args.CommonId);
            args_list.Add("str_var_name_dv", args.CommonDv);
            args_list.Add("x_var_name", args.CommonTime);
            args_list.Add("str_vpc_results_file", args.VpcResultsFilePath);
            args_list.Add("str_vpc_bins_file", args.VpcBinsFilePath);
            args_list.Add("str_vpctab_file", args.VpcTabFilePath);

            try
            {
                _plotsService.CreatePlotByGraphBuilder(plotType, args_list, args.ModelFilePath, _showPlotDelegate, _addPlotAssetDelegate, PlotsWebBrowser);
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        public void CreateMatrixPlotFile(string plotType, GraphBuilderTemplateViewModel args)
        {
            XmlRpcStruct patabData = new XmlRpcStruct();
            XmlRpcStruct catabData = new XmlRpcStruct();
            XmlRpcStruct cotabData = new XmlRpcStruct();
            // A missing tab file still contributes an empty struct under its dict_data_* key; only
            // its data_path entry is left out.
            if (FileHelper.FileExists(args.PatabFilePath))
            {
                patabData.Add("data_path", args.PatabFilePath);
            }
            if (FileHelper.FileExists(args.CatabFilePath))
            {
                catabData.Add("data_path", args.CatabFilePath);
            }
            if (FileHelper.FileExists(args.CotabFilePath))
            {
                cotabData.Add("data_path", args.CotabFilePath);
            }

            XmlRpcStruct argsDict = new XmlRpcStruct();
            argsDict.Add("str_output_path", args.OutputPath);
            argsDict.Add("id_var_name", args.CommonId);
            argsDict.Add("dict_data_patab", patabData);
            argsDict.Add("dict_data_catab", catabData);
            argsDict.Add("dict_data_cotab", cotabData);

            try
            {
                _plotsService.CreatePlotByGraphBuilder(plotType, argsDict, args.ModelFilePath, _showPlotDelegate, _addPlotAssetDelegate, PlotsWebBrowser);
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        private void CreateBAPlotFile(string plotType, GraphBuilderTemplateViewModel args)
        {
            // This service method returns its failure instead of throwing it. A fault result goes
            // to ShowError, any other Exception goes to the global handler, and a non-exception
            // result counts as success.
            var result = _plotsService.CreateBAPlotFile(plotType, args, PlotsWebBrowser);
            if (result is XmlRpcFaultException || result is Exception)
            {
                if (result is XmlRpcFaultException fault)
                {
                    ShowError(fault);
                }
                else
                {
                    ExceptionHandler.Handling(result as Exception);
                }
            }
        }

        public void CreateVpcLinesPlotFile(string plotType, GraphBuilderTemplateViewModel args)
        {
            // This plot type uses keys without the 'str_' prefix used by the plain VPC request,
            // though it reads the same template fields.
            XmlRpcStruct argsDict = new XmlRpcStruct();
            argsDict.Add("output_path", args.OutputPath);
            argsDict.Add("var_name_id", args.CommonId);
            argsDict.Add("var_name_dv", args.CommonDv);
            argsDict.Add("x_var_name", args.CommonTime);
            argsDict.Add("vpc_results_file", args.VpcResultsFilePath);
            argsDict.Add("vpc_bins_file", args.VpcBinsFilePath);
            argsDict.Add("vpctab_file", args.VpcTabFilePath);
            try
            {
                _plotsService.CreatePlotByGraphBuilder(plotType, argsDict, args.ModelFilePath, _showPlotDelegate, _addPlotAssetDelegate, PlotsWebBrowser);
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        public void CreateVpcMBMAPlotFile(string plotType, GraphBuilderTemplateViewModel args)
        {
            // Same returned-failure handling as CreateBAPlotFile.
            var result = _plotsService.CreateVpcMBMAPlotFile(plotType, args, PlotsWebBrowser);
            if (result is XmlRpcFaultException || result is Exception)
            {
                if (result is XmlRpcFaultException fault)
                {
                    ShowError(fault);
                }
                else
                {
                    ExceptionHandler.Handling(result as Exception);
                }
            }
        }

        private void CreateContourPlotFile(string plotType, GraphBuilderTemplateViewModel args)
        {
            // Same returned-failure handling as CreateBAPlotFile.
            var result = _plotsService.CreateContourPlotFile(plotType, args, PlotsWebBrowser);
            if (result is XmlRpcFaultException || result is Exception)
            {
                if (result is XmlRpcFaultException fault)
                {
                    ShowError(fault);
                }
                else
                {
                    ExceptionHandler.Handling(result as Exception);
                }
            }
        }

        /// <summary>
        /// Returns true only when the service result is not a JObject. A non-zero status or a
        /// caught exception shows a message but still returns false.
        /// </summary>
        private bool CreatePlot(JObject configJson, string outputFilePath)
        {
            bool isException = false;
            try
            {
                var result = _plotsService.CreatePlot(configJson, outputFilePath, null);
                if (!(result is JObject resultJson))
                {
                    isException = true;
                    return isException;
                }

                // Both keys must exist in the result. A missing one makes the indexer give null,
                // ToString then throws, and the generic catch handles it.
                string statusString = resultJson["status"].ToString();
                string error_message = resultJson["error_message"].ToString();
                if (statusString.Equals("0"))
                {
                    // Backslashes become forward slashes before the path is inserted, so
                    // 'C:\out\p.json' becomes 'C:/out/p.json'. UpdatePlots then runs only after a
                    // successful insert.
                    _plotsService.InsertPlots(outputFilePath.Replace("\\", "/"), PlotsWebBrowser);
                    _plotsService.UpdatePlots(PlotsWebBrowser);
                }
                else
                {
                    ShowError(error_message);
                }
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }

            return isException;
        }


        public void InsertAndUpdateUrl(string url)
        {
            // Pass-through that ties the call to the current viewer browser.
            _plotsService.InsertAndUpdateUrl(url, PlotsWebBrowser);
        }

        //Only for WFN
        public void CreateWFNPlotFile(string command, string fileName)
        {
            // Both inputs are in the working directory. fileName is the control file (base name
            // plus the WFN run extension), and command plus '.nm7' is the results file.
            string inputCtlFilePath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + fileName;
            string inputNM7FilePath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + command + ".nm7";

            try
            {
                _plotsService.CreatePlotByCode(inputCtlFilePath, inputNM7FilePath, _showPlotDelegate, _addPlotAssetDelegate, PlotsWebBrowser);
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        //Only for PsN
        public void CreatePsNPlotFile(string command)
        {
            string inputCtlFilePath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + command;
            // For PsN, the second argument is the working directory itself rather than an '.nm7'
            // file path.
            string inputNM7FilePath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            try
            {
                _plotsService.CreatePlotByCode(inputCtlFilePath, inputNM7FilePath, _showPlotDelegate, _addPlotAssetDelegate, PlotsWebBrowser);
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        /// <summary>
        /// Builds the VPC request from a PsN output directory. The fourth parameter is a run file
        /// name relative to the working directory, and it is joined here into the absolute path
        /// passed as the model path.
        /// </summary>
        public void CreateVpcPlotFile(string plotType, string psnVpcOutputDirectory, string psnVpcTabFileIndex, string modelFilePath)
        {
            string command = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + modelFilePath;
            string vpcResultsFilePath = psnVpcOutputDirectory + @"\vpc_results.csv";
            string vpcBinsFilePath = psnVpcOutputDirectory + @"\vpc_bins.txt";
            string vpcTabFilePath = string.Empty;
            // Uses the same naming as UpdateModelFileTables: index '12' gives '<dir>\vpctab12',
            // and an empty index gives '<dir>\vpctab'.
            if (!string.IsNullOrEmpty(psnVpcTabFileIndex))
            {
                vpcTabFilePath = psnVpcOutputDirectory + @"\vpctab" + psnVpcTabFileIndex;
            }
            else
            {
                vpcTabFilePath = psnVpcOutputDirectory + @"\vpctab";
            }

            string str_var_name_dv = null;
            string x_var_name = null;
            string str_var_name_id = null;

            // Each column name falls back to 'ID', 'TIME' or 'DV' when the matching Modules value
            // is null.
            if (Modules.CommonId != null)
            {
                str_var_name_id = Modules.CommonId;
            }
            else
            {
                str_var_name_id = "ID";
            }

            if (Modules.CommonTime != null)
            {
                x_var_name = Modules.CommonTime;
            }
            else
            {
                x_var_name = "TIME";
            }

            if (Modules.CommonDv != null)
            {
                str_var_name_dv = Modules.CommonDv;
            }
            else
            {
                str_var_name_dv = "DV";
            }

            XmlRpcStruct args_list = new XmlRpcStruct();
            args_list.Add("str_vpc_results_file", vpcResultsFilePath);
            args_list.Add("str_vpc_bins_file", vpcBinsFilePath);
            args_list.Add("str_vpctab_file", vpcTabFilePath);
            // The output path is the project archive path, not the VPC directory. The two unit
            // labels are sent as empty strings.
            args_list.Add("str_output_path", EnvironmentManager.ZipFilePath);
            args_list.Add("str_var_name_dv", str_var_name_dv);
            args_list.Add("x_var_name", x_var_name);
            args_list.Add("str_var_name_id", str_var_name_id);
            args_list.Add("str_unit_conc", "");
            args_list.Add("str_unit_time", "");

            try
            {
                _plotsService.CreatePlotByGraphBuilder(plotType, args_list, command, _showPlotDelegate, _addPlotAssetDelegate, PlotsWebBrowser);
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        /// <summary>
        /// 验证是否包含打开作图文件代码
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool IsContainsPlotCode(string fileName)
        {
            // Returns false when the control file does not exist. Otherwise it looks for a comment
            // line such as ';; $PLOT GOF all'. GOF and INDIVIDUAL need at least one character
            // after the keyword, while the CORR pattern accepts 'COR' followed by one or more 'R'.
            bool result = false;
            string ctlFilePath = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory + @"\" + fileName;
            if (System.IO.File.Exists(ctlFilePath))
            {
                string content = FileHelper.ReadTextFile(ctlFilePath);
                string gofPattern = ";; *\\$PLOT GOF.+";
                string indPattern = ";; *\\$PLOT INDIVIDUAL.+";
                string corrPattern = ";; *\\$PLOT CORR+";

                bool ind = RegexHelper.IsMatch(content, indPattern);
                bool gof = RegexHelper.IsMatch(content, gofPattern);
                bool corr = RegexHelper.IsMatch(content, corrPattern);

                if (gof | ind | corr)
                {
                    result = true;
                }
            }
            return result;
        }

        public void OpenPlotFile(string uuid)
        {
            // Output.PlotPaneSelected is set first, so it stays set even if opening the plot
            // fails.
            Output.PlotPaneSelected = true;
            // The service receives the explorer and the browser, in that order, as its parent
            // objects.
            List<object> parentList = new List<object>();
            parentList.Add(Explorer);
            parentList.Add(PlotsWebBrowser);
            try
            {
                // Read before the service call, so Ctrl must be held when the open is triggered,
                // not when the service returns.
                bool ctlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                _plotsService.OpenPlotFile(uuid, parentList);
                //打开tab浏览
                if (ctlKeyDown)
                {
                    if (PlotsWebBrowser.CanExecuteJavascriptInMainFrame)
                    {
                        Plots.OpenTabBrowserCommand.Execute(PlotsWebBrowser);
                    }
                    else
                    {
                        // When the page cannot run scripts yet, the code waits for the browser's
                        // Loaded event and removes the handler so it runs once. It then sleeps one
                        // second on a pool thread and executes the command on the UI dispatcher.
                        RoutedEventHandler handler = null;
                        handler = (sender, e) =>
                        {
                            PlotsWebBrowser.Loaded -= handler;
                            System.Threading.Tasks.Task.Run(() =>
                            {
                                Thread.Sleep(1000);
                                DispatcherHelper.UIDispatcher.Invoke(() =>
                                {
                                    Plots.OpenTabBrowserCommand.Execute(PlotsWebBrowser);
                                });
                            });
                        };
                        PlotsWebBrowser.Loaded += handler;
                    }
                }
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }

        /// <summary>
        /// 打开数据探索页面
        /// </summary>
        /// <param name="uuid"></param>
        public void DataExploration(ExtDataPojo extDataPojo, string uuid)
        {
            //工程树上显示节点
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // The new node gets the given uuid and the translated label, and it is handed to
                // AddProjectNode together with extDataPojo on the UI thread.
                AssetPojo asset = new AssetPojo
                {
                    ID = uuid,
                    Name = Translation._("数据探索"),
                    CreateTime = LinqToXmlHelper.GetCurrentTime(),
                    ModifyTime = LinqToXmlHelper.GetCurrentTime()
                };

                ProjectExplorerViewModel.AddProjectNode(asset, extDataPojo);
            });
        }

        /// <summary>
        /// 保存图形
        /// </summary>
        /// <param name="args"></param>
        private void SavePlotHandler(object args)
        {
            try
            {
                // Calls the background service directly rather than through _plotsService,
                // pointing the proxy at the '/plot' endpoint before the call.
                XmlRpcHandler.IPlotXmlRpcProxy proxy = XmlRpcHandler.GetProxy();
                proxy.Url = BackgroundServiceManager.GetUrl("/plot");
                // Removing '.json' from SelectedPlotPath gives the ID that asset nodes carry, so
                // 'a1b2.json' becomes 'a1b2'.
                string plotId = Common.SelectedPlotPath.Replace(".json", "");

                XmlRpcStruct saveRet = proxy.SaveDashFigure(EnvironmentManager.ZipFilePath, plotId, true);

                // Only status 0 turns the save button off and refreshes the asset's modify time.
                // Any other status leaves both unchanged and shows no message.
                int status = Convert.ToInt32(saveRet["status"]);
                if (status == 0)
                {
                    SavePlotEnabled = false;
                    UpdateUIByPlotId(plotId);
                }
            }
            catch (XmlRpcFaultException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }
        }


        /// <summary>
        /// 创建诊断图形（种类固定，存储到项目的二进制文件）
        /// </summary>
        /// <param name="workflowId"></param>
        public void CreateDiagnosticPlot(string workflowId, string modelType)
        {
            Output.PlotPaneSelected = true;
            // action() only starts a pool task and returns. The confirmation and any deletion
            // below therefore finish before generation begins.
            Action action = new Action(() =>
            {
                Task.Run(() =>
                {
                    try
                    {
                        // NCA workflows get three plot types and any other model type gets five.
                        // They are created one after another on the same task, so a fault stops
                        // the remaining types.
                        if (modelType.Equals("nca"))
                        {
                            _plotsService.CreateDiagnosticPlot("ct-mean", workflowId, _showPlotDelegate, _addPlotAssetByIdDelegate);
                            _plotsService.CreateDiagnosticPlot("ct-obs", workflowId, _showPlotDelegate, _addPlotAssetByIdDelegate);
                            _plotsService.CreateDiagnosticPlot("inf-obs", workflowId, _showPlotDelegate, _addPlotAssetByIdDelegate);
                        }
                        else
                        {
                            _plotsService.CreateDiagnosticPlot("gof", workflowId, _showPlotDelegate, _addPlotAssetByIdDelegate);
                            _plotsService.CreateDiagnosticPlot("ind", workflowId, _showPlotDelegate, _addPlotAssetByIdDelegate);
                            _plotsService.CreateDiagnosticPlot("ct-mean", workflowId, _showPlotDelegate, _addPlotAssetByIdDelegate);
                            _plotsService.CreateDiagnosticPlot("ct-obs", workflowId, _showPlotDelegate, _addPlotAssetByIdDelegate);
                            _plotsService.CreateDiagnosticPlot("ct-pred", workflowId, _showPlotDelegate, _addPlotAssetByIdDelegate);
                        }

                    }
                    catch (XmlRpcFaultException e)
                    {
                        ShowError(e);
                    }
                    // Placed after the try, so the save button is enabled even when a fault cut
                    // the sequence short.
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        SavePlotEnabled = true;
                    });
                });
            });

            try
            {
                // Unlike the notification handlers, the check and the dialog run on the calling
                // thread with no dispatcher hop, while DeletePlotsByPKFIle marshals itself.
                if (ValidateExistsPKPlots(workflowId))
                {

                    if (PopupCoverConfirmDialog(Translation._("是否覆盖原分析结果下所有保存的图形？"), "信息"))
                    {
                        DeletePlotsByPKFIle(workflowId);
                    }
                    action();
                }
                else
                {
                    action();
                }

            }
            catch (Exception e)
            {
                ExceptionHandler.Handling(e);
            }

        }

        public void DelegateShowPlotInWindow(string[] uuids, string[] paths)
        {
            // The pane flags are set on the calling thread, before the dispatcher hop.
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;
            DispatcherHelper.UIDispatcher.Invoke(async () =>
            {
                // When the page cannot run scripts yet, the new paths are dropped, because nothing
                // queues them for later.
                if (PlotsWebBrowser.CanExecuteJavascriptInMainFrame)
                {
                    foreach (string path in paths)
                    {
                        // Paths are relative to the archive's data folder: 'data/p1.json' becomes
                        // insertPlots('p1.json'), with backslashes turned into forward slashes.
                        // showPlotsByIndex() runs once after all inserts.
                        string strPath = path.Replace("data/", "");
                        string jsAddNewPlot = "insertPlots('" + strPath.Replace("\\", "/") + "')";
                        await PlotsWebBrowser.EvaluateScriptAsync(jsAddNewPlot);
                    }
                    await PlotsWebBrowser.EvaluateScriptAsync("showPlotsByIndex()");

                }
            });
        }

        /// <summary>
        /// 图形生成时更新工程树
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="name"></param>
        /// <param name="modelFilePath"></param>
        public void DelegateUpdateUI(string uuid, string name, string modelFilePath)
        {
            // Every ExtWorkflow node whose full path equals modelFilePath under ordinal,
            // case-sensitive comparison gets the new asset. A model listed twice therefore
            // receives two nodes with the same uuid.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                foreach (ProjectPojo obj in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo child in obj.Child)
                    {
                        if (child is WorkflowsPojo)
                        {
                            IEnumerable<ProjectPojo> extWorkflowNode = (child as WorkflowsPojo).Child
                                .Where(workflow => workflow.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow);
                            if (extWorkflowNode.FirstOrDefault() != null)
                            {
                                foreach (ProjectPojo extWorkflow in extWorkflowNode)
                                {
                                    ExtWorkflowPojo nodeEW = extWorkflow as ExtWorkflowPojo;
                                    if (LinqToXmlHelper.GetFileFullPath(nodeEW.AbsPath, nodeEW.RelPath) == modelFilePath)
                                    {
                                        nodeEW.Selected = true;
                                        nodeEW.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                        AssetPojo nodeA = new AssetPojo();
                                        nodeA.ID = uuid;
                                        // Picks a free display name. A sibling asset named exactly
                                        // name adds one to maxNumber, and a sibling that merely
                                        // contains name raises it to that sibling's first number
                                        // plus one. Siblings 'gof' then 'gof (1)' give 1 then 2,
                                        // so the new node is 'gof (2)'.
                                        int maxNumber = 0;

                                        foreach (ProjectPojo asset in nodeEW.Child)
                                        {
                                            if (asset.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                            {
                                                AssetPojo ap = asset as AssetPojo;
                                                if (ap.Name.Equals(name))
                                                {
                                                    maxNumber++;
                                                }
                                                else if (ap.Name.Contains(name))
                                                {
                                                    // The first run of digits in the sibling's name is
                                                    // taken, so 'gof (3)' yields 3 and maxNumber becomes
                                                    // at least 4.
                                                    String pattern = @"\d+\.?\d*";      // 正则提取后范围数字
                                                    if (RegexHelper.IsMatch(ap.Name, pattern))
                                                    {
                                                        int number = Convert.ToInt32(RegexHelper.GetMatchValue(ap.Name, pattern));
                                                        number++;
                                                        if (number > maxNumber)
                                                        {
                                                            maxNumber = number;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (maxNumber > 0)
                                        {
                                            nodeA.Name = name + " (" + maxNumber + ")";
                                        }
                                        // Name is still unset only when maxNumber stayed 0,
                                        // meaning no sibling matched, so the plain name is used.
                                        if (string.IsNullOrEmpty(nodeA.Name))
                                        {
                                            nodeA.Name = name;
                                        }
                                        // The new asset is marked selected, which
                                        // DelegateUpdateUIById does not do.
                                        nodeA.Selected = true;
                                        nodeA.CreateTime = LinqToXmlHelper.GetCurrentTime();
                                        nodeA.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                        ProjectExplorerViewModel.AddProjectNode(nodeA, nodeEW);
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 创建诊断-plots节点
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="name"></param>
        /// <param name="id"></param>
        public void DelegateUpdateUIById(string uuid, string name, string id)
        {
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                foreach (ProjectPojo obj in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo child in obj.Child)
                    {
                        if (child is WorkflowsPojo)
                        {
                            // Matches direct children of a Workflows node by ID. Only the first
                            // match is used, and it must be a WorkflowPojo, otherwise no asset is
                            // added.
                            IEnumerable<ProjectPojo> workflowNode = (child as WorkflowsPojo).Child
                                .Where(m => m.ID == id);

                            if (workflowNode.FirstOrDefault() != null)
                            {
                                ProjectPojo workflow = workflowNode.FirstOrDefault();
                                if (workflow is WorkflowPojo)
                                {
                                    WorkflowPojo nodeW = workflow as WorkflowPojo;
                                    nodeW.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                    nodeW.Selected = true;

                                    AssetPojo nodeA = new AssetPojo();
                                    nodeA.ID = uuid;
                                    // Same numbering rule as DelegateUpdateUI: exact-name siblings
                                    // add one, and containing siblings raise the count to their
                                    // number plus one.
                                    int maxNumber = 0;

                                    foreach (ProjectPojo asset in nodeW.Child)
                                    {
                                        if (asset.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            AssetPojo ap = asset as AssetPojo;
                                            if (ap.Name.Equals(name))
                                            {
                                                maxNumber++;
                                            }
                                            else if (ap.Name.Contains(name))
                                            {
                                                String pattern = @"\d+\.?\d*";      // 正则提取后范围数字
                                                if (RegexHelper.IsMatch(ap.Name, pattern))
                                                {
                                                    int number = Convert.ToInt32(RegexHelper.GetMatchValue(ap.Name, pattern));
                                                    number++;
                                                    if (number > maxNumber)
                                                    {
                                                        maxNumber = number;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (maxNumber > 0)
                                    {
                                        nodeA.Name = name + " (" + maxNumber + ")";
                                    }
                                    if (string.IsNullOrEmpty(nodeA.Name))
                                    {
                                        nodeA.Name = name;
                                    }
                                    nodeA.CreateTime = LinqToXmlHelper.GetCurrentTime();
                                    nodeA.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                    ProjectExplorerViewModel.AddProjectNode(nodeA, nodeW);
                                }

                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 根据作图ID更新工程树（Analysis，调用UpdateModifyTime()）
        /// </summary>
        /// <param name="uuid"></param>
        public void UpdateUIByPlotId(string uuid)
        {
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;
            // Only assets that are direct children of Workflow or ExtWorkflow nodes get a new
            // ModifyTime. An unknown uuid changes nothing.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                foreach (ProjectPojo obj in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo child in obj.Child)
                    {
                        if (child.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            foreach (ProjectPojo workflowFile in (child as WorkflowsPojo).Child)
                            {
                                if (workflowFile.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                                {
                                    IEnumerable<ProjectPojo> assetNode = (workflowFile as WorkflowPojo).Child
                                        .Where(m => m.ID == uuid);
                                    if (assetNode.FirstOrDefault() != null)
                                    {
                                        ProjectPojo asset = assetNode.FirstOrDefault();
                                        if (asset.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            (asset as AssetPojo).ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                        }
                                    }
                                }
                                if (workflowFile.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                                {
                                    IEnumerable<ProjectPojo> assetNode = (workflowFile as ExtWorkflowPojo).Child
                                        .Where(m => m.ID == uuid);
                                    if (assetNode.FirstOrDefault() != null)
                                    {
                                        ProjectPojo asset = assetNode.FirstOrDefault();
                                        if (asset.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            (asset as AssetPojo).ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 刷新工程树（table节点）
        /// </summary>
        /// <param name="modelAbsPath"></param>
        /// <param name="runFileAbsDir"></param>
        /// <param name="runFIleRelDir"></param>
        /// <param name="tabFileIndex"></param>
        private void UpdateExtWorkflowTables(string modelAbsPath, string runFileAbsDir, string runFIleRelDir, string tabFileIndex)
        {
            Content.ProjectPaneSelected = true;
            Content.FilePaneSelected = false;
            // The whole update runs on the UI dispatcher because it edits tree nodes and their
            // RadMenuItem context menus. Project nodes are saved at the end even when no model
            // matched.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                foreach (ProjectPojo obj in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo child in obj.Child)
                    {
                        if (child.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            foreach (ProjectPojo workflowFile in (child as WorkflowsPojo).Child)
                            {
                                if (workflowFile.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                                {
                                    ExtWorkflowPojo extWorkflow = workflowFile as ExtWorkflowPojo;
                                    string modelFilePath = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                                    if (modelFilePath.Equals(modelAbsPath))
                                    {
                                        UpdateModelFileTables(extWorkflow, modelFilePath, runFileAbsDir, runFIleRelDir, tabFileIndex);
                                        // Once the node has any table, the menu item whose header
                                        // equals the translated '作图' label is enabled. The
                                        // comparison is against translated text, so the header
                                        // must come from the same translation.
                                        if (extWorkflow.TblList.Count > 0)
                                        {
                                            extWorkflow.HasTabel = true;
                                            foreach (RadMenuItem item in extWorkflow.ContextMenu.Items)
                                            {
                                                if (item.Header.Equals(Translation._("作图")))
                                                {
                                                    item.IsEnabled = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                //保存工程文件
                ProjectExplorerViewModel.SaveProjectNodes();
            });
        }

        /// <summary>
        /// 刷新工程树（table节点-模型）
        /// </summary>
        /// <param name="psnVpcOutputDirectory">vpc配置文件输出绝对路径</param>
        /// <param name="psnVpcTabFileIndex">vpc的tab文件的后缀</param>
        /// <param name="modelFilePath">模型绝对路径</param>
        private void UpdateModelFileTables(ExtWorkflowPojo extWorkflow, string modelFilePath, string psnVpcOutputDirectory, string runFileRelDir, string psnVpcTabFileIndex)
        {
            // File names match those used in the VPC plot request: vpc_results.csv, vpc_bins.txt,
            // and vpctab plus the optional index.
            string vpcResultsFilePath = psnVpcOutputDirectory + @"\vpc_results.csv";
            string vpcBinsFilePath = psnVpcOutputDirectory + @"\vpc_bins.txt";
            string vpcTabFilePath = string.Empty;
            if (!string.IsNullOrEmpty(psnVpcTabFileIndex))
            {
                vpcTabFilePath = psnVpcOutputDirectory + @"\vpctab" + psnVpcTabFileIndex;
            }
            else
            {
                vpcTabFilePath = psnVpcOutputDirectory + @"\vpctab";
            }

            // If none of the three VPC output files is on disk (the run wrote nothing), the table
            // list is left as it is.
            if (!FileHelper.FileExists(vpcResultsFilePath) && !FileHelper.FileExists(vpcBinsFilePath) && !FileHelper.FileExists(vpcTabFilePath))
            {
                return;
            }

            // With existing tables, each of the three types is upserted by its Type key
            // ('vpc_results', 'vpcbins', 'vpctab'). The first match gets new paths; if none exists
            // a node is added, whether or not that particular file is on disk.
            if (extWorkflow.TblList.Count > 0)
            {
                IEnumerable<TablePojo> vpc_results = extWorkflow.TblList
                    .Where(r => r.Type == "vpc_results");
                if (vpc_results.FirstOrDefault() != null)
                {
                    TablePojo tbl = vpc_results.FirstOrDefault();
                    tbl.AbsPath = vpcResultsFilePath;
                    // RelPath is built from the relative output directory, so a directory
                    // 'vpc_dir' gives 'vpc_dir\vpc_results.csv'.
                    tbl.RelPath = runFileRelDir + "\\vpc_results.csv";
                }
                else
                {
                    TablePojo vpc_results_file = new TablePojo();
                    vpc_results_file.ID = LinqToXmlHelper.GetNewUuid();
                    vpc_results_file.Type = "vpc_results";
                    vpc_results_file.AbsPath = vpcResultsFilePath;
                    vpc_results_file.RelPath = runFileRelDir + "\\vpc_results.csv";

                    // In project mode, the attachment key is the archive name without extension, a
                    // dash, and the model file name, so 'study.zip' and 'run12.mod' give
                    // 'study-run12.mod'. Otherwise the key is the absolute model path, marked
                    // 'abs-dir'.
                    AttachPojo modelFile = new AttachPojo();
                    if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        string modelFilePath2 = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                        string prefix = System.IO.Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "rel-dir";
                        modelFile.Key = prefix + "-" + System.IO.Path.GetFileName(modelFilePath2);
                    }
                    else
                    {
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "abs-dir";
                        modelFile.Key = modelFilePath;
                    }

                    vpc_results_file.Child.Add(modelFile);
                    extWorkflow.TblList.Add(vpc_results_file);
                }

                IEnumerable<TablePojo> vpc_bins_file = extWorkflow.TblList
                    .Where(r => r.Type == "vpcbins");
                if (vpc_bins_file.FirstOrDefault() != null)
                {
                    TablePojo tbl = vpc_bins_file.FirstOrDefault();
                    tbl.AbsPath = vpcBinsFilePath;
                    tbl.RelPath = runFileRelDir + "\\vpc_bins.txt";
                }
                else
                {
                    TablePojo vpc_bins = new TablePojo();
                    vpc_bins.ID = LinqToXmlHelper.GetNewUuid();
                    vpc_bins.Type = "vpcbins";
                    vpc_bins.AbsPath = vpcBinsFilePath;
                    vpc_bins.RelPath = runFileRelDir + "\\vpc_bins.txt";

                    AttachPojo modelFile = new AttachPojo();
                    if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        string modelFilePath2 = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                        string prefix = System.IO.Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "rel-dir";
                        modelFile.Key = prefix + "-" + System.IO.Path.GetFileName(modelFilePath2);
                    }
                    else
                    {
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "abs-dir";
                        modelFile.Key = modelFilePath;
                    }

                    vpc_bins.Child.Add(modelFile);
                    extWorkflow.TblList.Add(vpc_bins);
                }

                IEnumerable<TablePojo> vpctab_file = extWorkflow.TblList
                    .Where(r => r.Type == "vpctab");
                if (vpctab_file.FirstOrDefault() != null)
                {
                    TablePojo tbl = vpctab_file.FirstOrDefault();
                    // The index is appended even when empty, which gives plain 'vpctab' and
                    // matches vpcTabFilePath.
                    tbl.AbsPath = psnVpcOutputDirectory + @"\vpctab" + psnVpcTabFileIndex;
                    tbl.RelPath = runFileRelDir + "\\vpctab" + psnVpcTabFileIndex;
                }
                else
                {
                    TablePojo vpctab = new TablePojo();
                    vpctab.ID = LinqToXmlHelper.GetNewUuid();
                    vpctab.Type = "vpctab";
                    vpctab.AbsPath = psnVpcOutputDirectory + @"\vpctab" + psnVpcTabFileIndex;
                    vpctab.RelPath = runFileRelDir + "\\vpctab" + psnVpcTabFileIndex;

                    AttachPojo modelFile = new AttachPojo();
                    if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        string modelFilePath2 = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                        string prefix = System.IO.Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "rel-dir";
                        modelFile.Key = prefix + "-" + System.IO.Path.GetFileName(modelFilePath2);
                    }
                    else
                    {
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "abs-dir";
                        modelFile.Key = modelFilePath;
                    }

                    vpctab.Child.Add(modelFile);
                    extWorkflow.TblList.Add(vpctab);
                }
            }
            else
            {
                // With no tables yet, only the files that exist on disk are added, each as a new
                // node with a fresh UUID and its own model attachment.
                if (FileHelper.FileExists(vpcResultsFilePath))
                {
                    TablePojo vpc_results = new TablePojo();
                    vpc_results.ID = LinqToXmlHelper.GetNewUuid();
                    vpc_results.Type = "vpc_results";
                    vpc_results.AbsPath = psnVpcOutputDirectory + @"\vpc_results.csv";
                    vpc_results.RelPath = runFileRelDir + "\\vpc_results.csv";

                    AttachPojo modelFile = new AttachPojo();
                    if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        string modelFilePath2 = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                        string prefix = System.IO.Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "rel-dir";
                        modelFile.Key = prefix + "-" + System.IO.Path.GetFileName(modelFilePath2);
                    }
                    else
                    {
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "abs-dir";
                        modelFile.Key = modelFilePath;
                    }

                    vpc_results.Child.Add(modelFile);

                    extWorkflow.TblList.Add(vpc_results);
                }


                if (FileHelper.FileExists(vpcBinsFilePath))
                {
                    TablePojo vpc_bins_file = new TablePojo();
                    vpc_bins_file.ID = LinqToXmlHelper.GetNewUuid();
                    vpc_bins_file.Type = "vpcbins";
                    vpc_bins_file.AbsPath = psnVpcOutputDirectory + @"\vpc_bins.txt";
                    vpc_bins_file.RelPath = runFileRelDir + "\\vpc_bins.txt";

                    AttachPojo modelFile = new AttachPojo();
                    if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        string modelFilePath2 = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                        string prefix = System.IO.Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "rel-dir";
                        modelFile.Key = prefix + "-" + System.IO.Path.GetFileName(modelFilePath2);
                    }
                    else
                    {
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "abs-dir";
                        modelFile.Key = modelFilePath;
                    }

                    vpc_bins_file.Child.Add(modelFile);
                    extWorkflow.TblList.Add(vpc_bins_file);
                }

                if (FileHelper.FileExists(vpcTabFilePath))
                {
                    TablePojo vpctab_file = new TablePojo();
                    vpctab_file.ID = LinqToXmlHelper.GetNewUuid();
                    vpctab_file.Type = "vpctab";
                    vpctab_file.AbsPath = psnVpcOutputDirectory + @"\vpctab" + psnVpcTabFileIndex;
                    vpctab_file.RelPath = runFileRelDir + "\\vpctab" + psnVpcTabFileIndex;

                    AttachPojo modelFile = new AttachPojo();
                    if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        string modelFilePath2 = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                        string prefix = System.IO.Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "rel-dir";
                        modelFile.Key = prefix + "-" + System.IO.Path.GetFileName(modelFilePath2);
                    }
                    else
                    {
                        modelFile.Type = "nonmem-model";
                        modelFile.Attribute = "abs-dir";
                        modelFile.Key = modelFilePath;
                    }

                    vpctab_file.Child.Add(modelFile);
                    extWorkflow.TblList.Add(vpctab_file);
                }

            }
        }

        /// <summary>
        /// 验证是否存在作图节点
        /// </summary>
        /// <param name="modelAbsPath"></param>
        /// <returns></returns>
        private bool ValidateExistsPlots(string modelAbsPath)
        {
            // Returns true as soon as an ExtWorkflow whose full path equals modelAbsPath has at
            // least one direct Asset child. The tree is read on the calling thread.
            foreach (ProjectPojo obj in ProjectExplorer.ProjectItems)
            {
                foreach (ProjectPojo child in obj.Child)
                {
                    if (child.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        foreach (ProjectPojo workflowFile in (child as WorkflowsPojo).Child)
                        {
                            if (workflowFile.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                            {
                                ExtWorkflowPojo extWorkflow = workflowFile as ExtWorkflowPojo;
                                string modelFilePath = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                                if (modelFilePath.Equals(modelAbsPath) && extWorkflow.Child.Count > 0)
                                {
                                    foreach (ProjectPojo plotFile in extWorkflow.Child)
                                    {
                                        if (plotFile.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 验证是否存在作图节点
        /// </summary>
        /// <param name="workflowID"></param>
        /// <returns></returns>
        private bool ValidateExistsPKPlots(string workflowID)
        {
            // Same search as ValidateExistsPlots, but it matches Workflow nodes by ID instead of
            // ExtWorkflow nodes by path.
            foreach (ProjectPojo obj in ProjectExplorer.ProjectItems)
            {
                foreach (ProjectPojo child in obj.Child)
                {
                    if (child.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        foreach (ProjectPojo workflowFile in (child as WorkflowsPojo).Child)
                        {
                            if (workflowFile.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                            {
                                WorkflowPojo workflow = workflowFile as WorkflowPojo;
                                if (workflow.ID.Equals(workflowID) && workflow.Child.Count > 0)
                                {
                                    foreach (ProjectPojo plotFile in workflow.Child)
                                    {
                                        if (plotFile.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 删除模型节点下的作图节点
        /// </summary>
        /// <param name="modelAbsPath"></param>
        public void DeletePlotsByModelFIle(string modelAbsPath)
        {
            // Runs on the UI dispatcher, so it blocks the calling thread until both the archive
            // entries and the tree nodes for the matching model are removed.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                foreach (ProjectPojo obj in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo child in obj.Child)
                    {
                        if (child.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            foreach (ProjectPojo workflowFile in (child as WorkflowsPojo).Child)
                            {
                                if (workflowFile.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                                {
                                    ExtWorkflowPojo extWorkflow = workflowFile as ExtWorkflowPojo;
                                    string modelFilePath = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);
                                    if (modelFilePath.Equals(modelAbsPath) && extWorkflow.Child.Count > 0)
                                    {
                                        List<ProjectPojo> assets = new List<ProjectPojo>();
                                        foreach (ProjectPojo plotFile in extWorkflow.Child)
                                        {
                                            if (plotFile.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                            {
                                                AssetPojo asset = plotFile as AssetPojo;
                                                string plotID = asset.ID + ".json";
                                                assets.Add(asset);
                                                // Each asset's plot is stored in the project archive
                                                // as '<ID>.json' under 'data/'. The entry is deleted
                                                // there at once, while the tree node is only
                                                // collected.
                                                ProjectHelper.GetInstance().Delete(EnvironmentManager.ZipFilePath, @"data/", plotID);
                                            }
                                        }
                                        // The nodes are removed together after the loop, so this
                                        // code does not change Child while it is enumerating it.
                                        ProjectExplorerViewModel.DeleteProjectNodes(assets);
                                    }
                                }
                            }
                        }
                    }
                }
            });

        }

        /// <summary>
        /// 删除PK（NCA）下的作图节点
        /// </summary>
        /// <param name="workflowID"></param>
        private void DeletePlotsByPKFIle(string workflowID)
        {
            // Same deletion as DeletePlotsByModelFIle, for the Workflow node whose ID equals
            // workflowID.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                foreach (ProjectPojo obj in ProjectExplorer.ProjectItems)
                {
                    foreach (ProjectPojo child in obj.Child)
                    {
                        if (child.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                        {
                            foreach (ProjectPojo workflowFile in (child as WorkflowsPojo).Child)
                            {
                                if (workflowFile.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                                {
                                    WorkflowPojo workflow = workflowFile as WorkflowPojo;
                                    if (workflow.ID.Equals(workflowID) && workflow.Child.Count > 0)
                                    {
                                        List<ProjectPojo> assets = new List<ProjectPojo>();
                                        foreach (ProjectPojo plotFile in workflow.Child)
                                        {
                                            if (plotFile.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                            {
                                                AssetPojo asset = plotFile as AssetPojo;
                                                string plotID = asset.ID + ".json";
                                                assets.Add(asset);
                                                ProjectHelper.GetInstance().Delete(EnvironmentManager.ZipFilePath, @"data/", plotID);
                                            }
                                        }
                                        ProjectExplorerViewModel.DeleteProjectNodes(assets);
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 刷新图形窗口大小
        /// </summary>
        public void RefreshWindowSize()
        {
            // The only browser access here guarded against null; when the page is not ready
            // nothing is sent. The caller does not wait for getSize() to finish in the page.
            if (_plotsWebBrowser != null && _plotsWebBrowser.CanExecuteJavascriptInMainFrame)
            {
                DispatcherHelper.UIDispatcher.Invoke(async () =>
                {
                    await _plotsWebBrowser.EvaluateScriptAsync("getSize()");
                });
            }
        }
    }
}
