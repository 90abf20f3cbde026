/*
 * Requests plots from a local XML-RPC plotting service and shows the resulting figures in an
 * embedded Chromium page. In the model-file path, CreatePlotByCode reads the model text and finds
 * the table file and the ";; $PLOT" directive lines. GetGofArgs, GetIndArgs or GetCorrArgs turn
 * those lines into an argument struct, CreatePlotHandler sends it, and ShowPlotInUI registers the
 * first returned uuid with ShowFigInDash and passes the uuids and paths to the view-model
 * delegates. The browser-facing methods drive the page by calling its script functions
 * (insertPlots, updatePlots, showPlotsByIndex, previousPlots, nextPlots, cleanShow) on the UI
 * dispatcher. EnvironmentManager.ZipFilePath and CurrentEnvironmentMode are shared by all of them:
 * in Project mode figures are registered against the zip with flag true and "data/" is stripped
 * from paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using CefSharp;
using CefSharp.Wpf;
using CookComputing.XmlRpc;
using GalaSoft.MvvmLight.Threading;
using HtmlAgilityPack;
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using static NGettext.Wpf.Translation;

namespace DravoLio.Services.Logics
{
    /// <summary>
    /// Holds no per-instance state: every method builds its own RPC proxy, and all shared settings
    /// come from static managers and Common.
    /// </summary>
    public class PlotsService : IPlotsService
    {
        /// <summary>
        /// Shared by all instances; the catch blocks that swallow exceptions log only the exception
        /// message here.
        /// </summary>
        static NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        #region 定义常量

        /// <summary>
        /// Plot-type keys sent as the first argument of PlotHandler; CreatePlotByGraphBuilder also
        /// matches them to choose the display name.
        /// </summary>
        private const string GOF_KEY = "gof";

        private const string IND_KEY = "ind";

        private const string RANDOM_PARAM_MAT_KEY = "random-param-mat";

        private const string VPC_KEY = "vpc";

        private const string VPC_LINES_KEY = "vpc-lines";

        /// <summary>
        /// Column names used when the model's $INPUT line does not rename ID, TIME or DV.
        /// </summary>
        private const string ID_KEY = "ID";

        private const string TIME_KEY = "TIME";

        private const string DV_KEY = "DV";

        /// <summary>
        /// The lookbehind needs "$TABLE" earlier in the text and a "FILE =" lazily after it. The
        /// match runs from "SDTAB" to the end of that line, and "." keeps any carriage return.
        /// Example: "$TABLE ID TIME DV FILE=SDTAB001\r\n" yields "SDTAB001\r".
        /// </summary>
        private const string SDTAB_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)SDTAB.*";

        /// <summary>
        /// Both alternatives need "$INPUT" earlier on the same line, because ".+" does not cross a
        /// newline. "$INPUT ID TIME CONC=DV" gives "CONC", and "$INPUT ID TIME DV=OBS" gives "OBS".
        /// </summary>
        private const string DV_PATTERN = @"(?<=\$INPUT.+)(\w+(?==DV)|(?<=DV=)\w+)";

        /// <summary>
        /// Matches a whole comment line such as ";; $PLOT GOF XAXIS=TAD"; at least one character
        /// must follow "GOF". The matched text is what the option patterns below are run against.
        /// </summary>
        private const string GOF_PLOT_PATTERN = @";; *\$PLOT GOF.+";

        private const string IND_PLOT_PATTERN = @";; *\$PLOT INDIVIDUAL.+";

        /// <summary>
        /// Unlike the GOF and INDIVIDUAL patterns, this one needs no text after the keyword; the
        /// line only switches the plot on and supplies no options.
        /// </summary>
        private const string CORR_PLOT_PATTERN = @";; *\$PLOT CORR+";

        /// <summary>
        /// The option patterns take the shortest run between two word boundaries after "NAME =",
        /// which is one word. In "XAXIS = TAD BINS=8", XAXIS gives "TAD" and BINS gives "8".
        /// </summary>
        private const string XAXIS_PLOT_PATTERN = @"(?<=XAXIS\s*=\s*)\b.+?\b";

        private const string STRATIFY_PLOT_PATTERN = @"(?<=STRATIFY\s*=\s*)\b.+?\b";

        private const string BINS_PLOT_PATTERN = @"(?<=BINS\s*=\s*)\b.+?\b";

        private const string OUTLIERS_PLOT_PATTERN = @"(?<=OUTLIERS\s*=\s*)\b.+?\b";

        private const string COLS_PLOT_PATTERN = @"(?<=COLS\s*=\s*)\b.+?\b";

        private const string ROWS_PLOT_PATTERN = @"(?<=ROWS\s*=\s*)\b.+?\b";

        /// <summary>
        /// Same shape as SDTAB_PATTERN. GetCorrArgs uses these three to find the parameter,
        /// categorical and continuous table files, and trims the trailing carriage return there.
        /// </summary>
        private const string PATAB_STR_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)PATAB.*";

        private const string CATAB_STR_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)CATAB.*";

        private const string COTAB_STR_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)COTAB.*";

        /// <summary>
        /// Keys read from the Hashtable returned by PlotHandler: one uuid array and one array of
        /// plot file paths, matched by index.
        /// </summary>
        private const string RPC_UUIDS_KEY = "uuids";

        private const string RPC_PATHS_PLOTS_KEY = "paths_plots";

        #endregion

        /// <summary>
        /// Nothing to initialise; every call creates its own proxy.
        /// </summary>
        public PlotsService()
        {
        }

        /// <summary>
        /// 在 模型文件编辑区域中的代码中创建绘图
        /// </summary>
        /// <param name="modelFilePath"></param>
        /// <param name="dataFileDirectory"></param>
        /// <param name="showPlotDelegate"></param>
        /// <param name="addAssetDelegate"></param>
        /// <param name="browser"></param>
        public void CreatePlotByCode(string modelFilePath, string dataFileDirectory, PlotsViewModel.ShowPlotInWebBrowserDelegate showPlotDelegate, PlotsViewModel.AddPlotAssetInTreeViewDelegate addAssetDelegate, ChromiumWebBrowser browser)
        {
            // The model text is read once, and every pattern in this method and in the Get*Args
            // helpers runs on this one string.
            var modelFileContent = FileHelper.ReadTextFile(modelFilePath);

            var isMatch = RegexHelper.IsMatch(modelFileContent, SDTAB_PATTERN);
            var sdtabStr = string.Empty;
            // "SDTAB" stays the file name when no $TABLE line names an SDTAB file.
            sdtabStr = "SDTAB";
            if (isMatch)
            {
                // Strips the "\r" that SDTAB_PATTERN keeps, so the joined path has no control
                // character.
                sdtabStr = RegexHelper.GetMatchValue(modelFileContent, SDTAB_PATTERN).Replace("\r", "");
            }
            // The table file is expected directly in the data directory. If it does not exist the
            // method returns without any RPC call and with no error, so none of the three plots is
            // produced.
            var filePath = dataFileDirectory + "\\" + sdtabStr;
            if (!FileHelper.FileExists(filePath))
            {
                return;
            }
            // The DV column name is shared by the GOF and IND plots; the correlation plot does not
            // use it.
            string dv = DV_KEY;
            if (RegexHelper.IsMatch(modelFileContent, DV_PATTERN))
            {
                dv = RegexHelper.GetMatchValue(modelFileContent, DV_PATTERN);
            }

            // TIME may be replaced by an XAXIS option inside GetGofArgs or GetIndArgs. Strings are
            // passed by value, so an override for GOF does not reach the IND call.
            string cmnID = ID_KEY;
            string cmnTIME = TIME_KEY;

            // One proxy serves up to three requests. A fault rethrown by CreatePlotHandler or
            // ShowPlotInUI escapes this method and skips the directives that follow.
            var proxy = XmlRpcHandler.GetProxy();
            proxy.Url = BackgroundServiceManager.GetUrl("/plot");

            // The directives are checked independently in the fixed order GOF, IND, CORR. Each one
            // present produces its own plot and its own asset entry.
            if (RegexHelper.IsMatch(modelFileContent, GOF_PLOT_PATTERN))
            {
                var gofArgs = this.GetGofArgs(modelFileContent, filePath, GOF_PLOT_PATTERN, cmnID, cmnTIME, dv);
                var gofResult = this.CreatePlotHandler(proxy, GOF_KEY, gofArgs);
                this.ShowPlotInUI(gofResult, proxy, _("拟合优度图"), modelFilePath, showPlotDelegate, addAssetDelegate);
            }

            if (RegexHelper.IsMatch(modelFileContent, IND_PLOT_PATTERN))
            {
                var indArgs = this.GetIndArgs(modelFileContent, filePath, IND_PLOT_PATTERN, cmnID, cmnTIME, dv);
                var indResult = this.CreatePlotHandler(proxy, IND_KEY, indArgs);
                this.ShowPlotInUI(indResult, proxy, _("个体拟合图"), modelFilePath, showPlotDelegate, addAssetDelegate);
            }

            if (RegexHelper.IsMatch(modelFileContent, CORR_PLOT_PATTERN))
            {
                // Takes the data directory rather than the SDTAB path, because GetCorrArgs finds
                // its own PATAB, CATAB and COTAB files.
                var randomArgs = this.GetCorrArgs(modelFileContent, dataFileDirectory);
                var randomResult = this.CreatePlotHandler(proxy, RANDOM_PARAM_MAT_KEY, randomArgs);
                this.ShowPlotInUI(randomResult, proxy, _("协变量筛选图"), modelFilePath, showPlotDelegate, addAssetDelegate);
            }
        }

        /// <summary>
        /// 在 图形构建器中创建绘图
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="modelFilePath"></param>
        /// <param name="showPlotDelegate"></param>
        /// <param name="addAssetDelegate"></param>
        /// <param name="browser"></param>
        public void CreatePlotByGraphBuilder(string plotType, XmlRpcStruct args, string modelFilePath, PlotsViewModel.ShowPlotInWebBrowserDelegate showPlotDelegate, PlotsViewModel.AddPlotAssetInTreeViewDelegate addAssetDelegate, ChromiumWebBrowser browser)
        {          
            // The caller's args struct is forwarded unchanged; only the plot type decides the
            // label below.
            var proxy = XmlRpcHandler.GetProxy();
            proxy.Url = BackgroundServiceManager.GetUrl("/plot");

            var result = this.CreatePlotHandler(proxy, plotType, args);

            // A type outside the five keys leaves the name empty, and the empty name still goes to
            // addAssetDelegate.
            var plotName = string.Empty;
            switch (plotType)
            {
                case GOF_KEY:
                    plotName = _("拟合优度图");
                    break;

                case IND_KEY:
                    plotName = _("个体拟合图");
                    break;

                case RANDOM_PARAM_MAT_KEY:
                    plotName = _("协变量筛选图");
                    break;

                case VPC_KEY:
                    plotName = _("VPC 图");
                    break;

                case VPC_LINES_KEY:
                    plotName = _("VPC 连线图");
                    break;
                default:
                    break;
            }

            this.ShowPlotInUI(result, proxy, plotName, modelFilePath, showPlotDelegate, addAssetDelegate);
        }
        /// <summary>
        /// 执行 js 代码插入一个图形
        /// </summary>
        public object InsertPlots(string filePath, object context)
        {
            // If context is not a ChromiumWebBrowser, the cast gives null and the property access
            // throws. That exception is caught and logged, and the method still returns null.
            try
            {
                var browser = context as ChromiumWebBrowser;
                // When the main frame cannot run script yet, nothing is queued and the insert is
                // simply dropped; InsertAndUpdateUrl instead waits for page load.
                if (browser.CanExecuteJavascriptInMainFrame)
                {
                    // Invoke runs the async lambda on the UI thread and returns once the lambda
                    // reaches its first await, so the script may still be running when this method
                    // returns.
                    DispatcherHelper.UIDispatcher.Invoke(async () =>
                    {
                        // The path is placed between single quotes in the script text as given,
                        // with no backslash conversion here.
                        await browser.EvaluateScriptAsync(string.Format("insertPlots('{0}')", filePath));
                    });
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
            // Always null; the object return type only fits a handler-style signature.
            return null;
        }

        /// <summary>
        /// 执行 js 代码更新和显示当前图形
        /// </summary>
        public object UpdatePlots(object context)
        {
            try
            {
                var browser = context as ChromiumWebBrowser;
                if (browser.CanExecuteJavascriptInMainFrame)
                {
                    DispatcherHelper.UIDispatcher.Invoke(async () =>
                    {
                        // Asks the page to redraw with the plots already inserted; the server is
                        // not contacted.
                        await browser.EvaluateScriptAsync(string.Format("updatePlots()"));
                    });
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
            return null;
        }

        /// <summary>
        /// The browser comes from args here, not from context. There is no try/catch, so a
        /// non-browser argument throws to the caller.
        /// </summary>
        public object PreviousPlotHandler(object args, object context)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                DispatcherHelper.UIDispatcher.Invoke(async () =>
                {
                    // Only the page's own index moves; no server call is made.
                    await browser.EvaluateScriptAsync(string.Format("previousPlots()"));
                });
            }
            return null;
        }

        public object NextPlotHandler(object args, object context)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                DispatcherHelper.UIDispatcher.Invoke(async () =>
                {
                    await browser.EvaluateScriptAsync(string.Format("nextPlots()"));
                });
            }
            return null;
        }

        /// <summary>
        /// Deletes the figure behind Common.SelectedPlotPath on the plot service.
        /// </summary>
        public void RemovePlot()
        {
            try
            {
                var proxy = XmlRpcHandler.GetProxy();
                proxy.Url = BackgroundServiceManager.GetUrl("/plot");
                // In Project mode only the ".json" text is removed ("abc.json" becomes "abc");
                // otherwise directory and extension are both dropped ("C:\tmp\abc.json" becomes
                // "abc").
                var uuid = string.Empty;
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    uuid = Common.SelectedPlotPath.Replace(".json", "");

                }
                else
                {
                    uuid = Path.GetFileNameWithoutExtension(Common.SelectedPlotPath);
                }
                proxy.DeleteFigureByUuid(uuid);
            }
            catch (XmlRpcFaultException xe)
            {
                // An XML-RPC fault reaches the caller; other exceptions are not caught either.
                throw xe;
            }
        }

        public void ClearPlots()
        {
            try
            {
                var proxy = XmlRpcHandler.GetProxy();
                proxy.Url = BackgroundServiceManager.GetUrl("/plot");
                // Clears every figure the service keeps for the current environment, not just the
                // selected one.
                proxy.ClearEnvFigure();
            }
            catch (XmlRpcFaultException xe)
            {
                throw xe;
            }
        }

        public object OpenTabBrowserHandler(object args, object context)
        {
            var browser = args as ChromiumWebBrowser;
            // Replaces the calling browser's context-menu handler on every call.
            browser.MenuHandler = new CustomMenuHandler();
            string address;
            string type;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                // Blocks the calling thread until the page's getCurrentPlotsIndexFile returns. The
                // inner Result is the script's return value, and a null there would make ToString
                // throw.
                var scriptTask = browser.EvaluateScriptAsync("getCurrentPlotsIndexFile()");
                scriptTask.Wait();
                address = scriptTask.Result.Result.ToString();
                var arr = address.Split('.');
                // The type is the text after the last dot, so "fig.PNG" gives "PNG". The
                // comparisons below are case-sensitive, so "png" falls to the final else branch.
                type = arr[arr.Length - 1];
            }
            else
            {
                return null;
            }
            if (type == "PNG")
            {
                // The zoom window is 60% of the primary screen in each direction, for example 1152
                // x 648 on a 1920 x 1080 screen.
                var radio = 0.6;
                var height = SystemParameters.PrimaryScreenHeight * radio;
                var width = SystemParameters.PrimaryScreenWidth * radio;

                var chromium = new ChromiumWebBrowser();
                chromium.MenuHandler = new CustomMenuHandler();
                // plotZoom.html receives the R device websocket port and the plot file through the
                // query string.
                chromium.Address = AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Plots\plotZoom.html?port=" + Common.Rdevice_webSocketPort + "&file=" + address;
                var zoomPop = new DialogWindow()
                {
                    WindowHeader = "Plot Zoom",
                    WindowHeight = height,
                    WindowWidth = width,
                    WindowContent = chromium
                };
                // The PNG and html branches return a window for the caller to show; the json and
                // fallback branches show a modal dialog here and return null.
                return zoomPop;
            }
            else if (type == "json")
            {
                // cleanShow is not awaited; ShowDialog then blocks until the popup closes.
                browser.EvaluateScriptAsync("cleanShow()");
                var popup = new PopupPlots();
                popup.ShowDialog();
            }
            else if (type == "html")
            {
                string szURL = address;
                WebClient Client = new WebClient();
                byte[] Buffer;
                // Downloads the plot page synchronously only to measure it; the browser below
                // loads the same URL again.
                Buffer = Client.DownloadData(szURL);
                string html = Encoding.GetEncoding("UTF-8").GetString(Buffer);

                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(html);
                // Takes the style of the first div whose class is exactly "plotly-graph-div". If
                // there is no such div or no style attribute, the null dereference throws to the
                // caller.
                var divStyle = doc.DocumentNode.SelectSingleNode("//div[@class='plotly-graph-div']").Attributes["style"].Value;

                string width = "";
                string height = "";
                // Captures the text from "width:" up to the next ";". A style of "width:700px;"
                // gives "700", and "width:100%;" is replaced by 600.
                Regex rx = new Regex(@"(?<=width:).+?(?=;)");
                Match mc = rx.Match(divStyle);
                if (mc.Success)
                {
                    if (!mc.Value.Equals("100%"))
                    {
                        width = mc.Value;
                        width = width.Replace("px", "");
                    }
                    else
                    {
                        width = "600";
                    }
                }

                Regex rxs = new Regex(@"(?<=height:).+?(?=;)");
                Match mcs = rxs.Match(divStyle);
                if (mcs.Success)
                {
                    if (!mcs.Value.Equals("100%"))
                    {
                        height = mcs.Value;
                        height = height.Replace("px", "");
                    }
                    else
                    {
                        height = "600";
                    }
                }

                
                var chromium = new ChromiumWebBrowser(szURL);
                chromium.MenuHandler = new CustomMenuHandler();
                // Lets downloads started from the plotly toolbar go through the project's download
                // handler.
                chromium.DownloadHandler = new DravoLio.Utilities.Handlers.DownloadHandler();

                double iheight = Convert.ToDouble(height);
                double iweigth = Convert.ToDouble(width);
                //去除标题栏的高度和边框的宽度
                double mheight = System.Windows.SystemParameters.WorkArea.Height - 35;
                double mweigth = System.Windows.SystemParameters.WorkArea.Width;
                // The size is capped at the work area, then 35 for height and 16 for width are
                // added back for window chrome. A 700 x 500 plot gets a 716 x 535 window; a
                // 2000-pixel height on a 1040 work area becomes 1005, which gives a 1040 window.
                if (iheight >= mheight)
                {
                    iheight = mheight;
                }
                if (iweigth >= mweigth)
                {
                    iweigth = mweigth;
                }
                var zoomPop = new DialogWindow()
                {
                    WindowHeader = _("视图查看器"),
                    WindowHeight = iheight + 35,
                    WindowWidth = iweigth + 16,
                    WindowContent = chromium
                };
                return zoomPop;
            }
            else
            {
                // Any type other than PNG, json or html is treated like json.
                browser.EvaluateScriptAsync("cleanShow()");
                var popup = new PopupPlots();
                popup.ShowDialog();
            }
            return null;
        }

        /// <summary>
        /// 创建矩阵图
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        public object CreateMatrixPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context)
        {
            try
            {
                // context must be a List<object> holding the control-file path at index 0 and the
                // browser at index 1; any other object makes the indexing throw, and that
                // exception is logged.
                var list = context as List<object>;
                var ctlFilePath = list[0] as string;
                var browser = list[1] as ChromiumWebBrowser;
                XmlRpcStruct result = null;
                var proxy = XmlRpcHandler.GetProxy();
                // Builds the endpoint from Common.EbtPort directly instead of
                // BackgroundServiceManager.GetUrl.
                proxy.Url = String.Format("http://127.0.0.1:{0}/plot", Common.EbtPort);
                try
                {
                    // Every field except the output path is an empty string; the output path
                    // points the service at the current zip.
                    XmlRpcStruct xmlRpcStruct = new XmlRpcStruct();
                    xmlRpcStruct.Add("str_data_path", "");
                    xmlRpcStruct.Add("str_out_path", EnvironmentManager.ZipFilePath);
                    xmlRpcStruct.Add("lst_classification_var", "");
                    xmlRpcStruct.Add("lst_continuous_var", "");
                    xmlRpcStruct.Add("lst_order", "");
                    xmlRpcStruct.Add("str_categorical_plot", "");
                    xmlRpcStruct.Add("dataset_format", "");
                    result = this.CreatePlotHandler(proxy, "mat", xmlRpcStruct);
                }
                catch (XmlRpcFaultException e)
                {
                    // An XML-RPC fault is returned as the result rather than thrown, so callers
                    // must check whether the returned object is an exception. Other failures are
                    // logged and give null.
                    return e;
                }
                // Uses the browser overload, which inserts every returned path into the page
                // rather than going through the view-model delegates.
                this.ShowPlotInUI(result, proxy, browser);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }

            return null;
        }

        /// <summary>
        /// 创建BA PLOT算法图
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        public object CreateBAPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context)
        {
            try
            {
                var proxy = XmlRpcHandler.GetProxy();
                proxy.Url = String.Format("http://127.0.0.1:{0}/plot", Common.EbtPort);

                try
                {
                    // Calls a dedicated RPC method instead of PlotHandler, and its result is not
                    // shown in the browser.
                    proxy.GetBAPlotFit("", EnvironmentManager.ZipFilePath, "", "", "", "");
                }
                catch (XmlRpcFaultException e)
                {
                    return e;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }

            return null;
        }

        /// <summary>
        /// 创建VPC连线图
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        public object CreateVpcLinesPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context)
        {
            try
            {
                // Here context is the browser itself, not the two-item list that
                // CreateMatrixPlotFile expects.
                var browser = context as ChromiumWebBrowser;
                XmlRpcStruct result = null;

                var proxy = XmlRpcHandler.GetProxy();
                proxy.Url = String.Format("http://127.0.0.1:{0}/plot", Common.EbtPort);
                try
                {
                    XmlRpcStruct xmlRpcStruct = new XmlRpcStruct();
                    xmlRpcStruct.Add("vpc_results_file", "");
                    xmlRpcStruct.Add("vpc_bins_file", "");
                    xmlRpcStruct.Add("vpctab_file", "");
                    xmlRpcStruct.Add("output_path", EnvironmentManager.ZipFilePath);
                    xmlRpcStruct.Add("var_name_dv", "");
                    xmlRpcStruct.Add("x_var_name", "");
                    xmlRpcStruct.Add("var_name_id", "");
                    xmlRpcStruct.Add("unit_conc", "");
                    xmlRpcStruct.Add("unit_time", "");
                    result = this.CreatePlotHandler(proxy, "vpc-lines", xmlRpcStruct);
                }
                catch (XmlRpcFaultException e)
                {
                    return e;
                }
                this.ShowPlotInUI(result, proxy, browser);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }

            return null;
        }

        /// <summary>
        /// 创建VPC MBMA图
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        public object CreateVpcMBMAPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context)
        {
            try
            {
                var proxy = XmlRpcHandler.GetProxy();
                proxy.Url = String.Format("http://127.0.0.1:{0}/plot", Common.EbtPort);

                try
                {
                    proxy.VpcMBMAPsnPlot("", "", "",
                        EnvironmentManager.ZipFilePath, "", "", "", "", "", "");
                }
                catch (XmlRpcFaultException e)
                {
                    return e;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }

            return null;
        }

        /// <summary>
        /// 创建GOF-Plot图
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        public object CreateGofPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context)
        {
            try
            {
                var browser = context as ChromiumWebBrowser;
                XmlRpcStruct result = null;
                var proxy = XmlRpcHandler.GetProxy();
                proxy.Url = String.Format("http://127.0.0.1:{0}/plot", Common.EbtPort);
                try
                {
                    XmlRpcStruct xmlRpcStruct = new XmlRpcStruct();
                    xmlRpcStruct.Add("str_data_path", "");
                    xmlRpcStruct.Add("str_output_path", EnvironmentManager.ZipFilePath);
                    xmlRpcStruct.Add("str_unit_conc", "");
                    xmlRpcStruct.Add("str_unit_time", "");
                    // 6 and 0 match the defaults that GetGofArgs sends when the directive line has
                    // no OUTLIERS or BINS option.
                    xmlRpcStruct.Add("int_outliers_thred", 6);
                    xmlRpcStruct.Add("regression_line_type", "");
                    xmlRpcStruct.Add("axis_scale", "");
                    xmlRpcStruct.Add("str_var_name_dv", "");
                    xmlRpcStruct.Add("str_var_name_id", "");
                    xmlRpcStruct.Add("x_var_name", "");
                    xmlRpcStruct.Add("types_of_subplots", "");
                    xmlRpcStruct.Add("stratify_on", "");
                    xmlRpcStruct.Add("auto_bin", "");
                    xmlRpcStruct.Add("n_bins", 0);

                    result = this.CreatePlotHandler(proxy, "gof", xmlRpcStruct);
                }
                catch (XmlRpcFaultException e)
                {
                    return e;
                }
                this.ShowPlotInUI(result, proxy, browser);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }

            return null;
        }

        /// <summary>
        /// 创建Ind-Fit图
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        public object CreateIndFitPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context)
        {
            try
            {
                var browser = context as ChromiumWebBrowser;
                XmlRpcStruct result = null;
                var proxy = XmlRpcHandler.GetProxy();
                proxy.Url = String.Format("http://127.0.0.1:{0}/plot", Common.EbtPort);
                try
                {
                    XmlRpcStruct xmlRpcStruct = new XmlRpcStruct();
                    xmlRpcStruct.Add("str_data_path", "");
                    xmlRpcStruct.Add("str_output_path", EnvironmentManager.ZipFilePath);
                    xmlRpcStruct.Add("bool_split", "");
                    // A 3 x 3 grid per page, the same default that GetIndArgs uses without COLS or
                    // ROWS.
                    xmlRpcStruct.Add("int_rows_per_page", 3);
                    xmlRpcStruct.Add("int_plots_per_row", 3);
                    xmlRpcStruct.Add("str_unit_conc", "");
                    xmlRpcStruct.Add("str_unit_time", "");
                    xmlRpcStruct.Add("str_var_name_id", "");
                    xmlRpcStruct.Add("x_var_name", "");
                    xmlRpcStruct.Add("str_var_name_dv", "");
                    result = this.CreatePlotHandler(proxy, "ind", xmlRpcStruct);
                }
                catch (XmlRpcFaultException e)
                {
                    return e;
                }
                this.ShowPlotInUI(result, proxy, browser);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }

            return null;
        }

        /// <summary>
        /// 创建contour图
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        public object CreateContourPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context)
        {
            try
            {
                var browser = context as ChromiumWebBrowser;
                XmlRpcStruct result = null;
                var proxy = XmlRpcHandler.GetProxy();
                proxy.Url = String.Format("http://127.0.0.1:{0}/plot", Common.EbtPort);
                try
                {
                    XmlRpcStruct xmlRpcStruct = new XmlRpcStruct();
                    xmlRpcStruct.Add("data_path", "");
                    xmlRpcStruct.Add("out_path", EnvironmentManager.ZipFilePath);
                    xmlRpcStruct.Add("unit_conc", "");
                    xmlRpcStruct.Add("unit_time", "");
                    xmlRpcStruct.Add("scale_y_axis", "");
                    xmlRpcStruct.Add("split_group", "");
                    xmlRpcStruct.Add("var_name_group", "");
                    xmlRpcStruct.Add("var_name_dv", "");
                    xmlRpcStruct.Add("x_var_name", "");
                    xmlRpcStruct.Add("figure_style", "");
                    result = this.CreatePlotHandler(proxy, "contour", xmlRpcStruct);
                }
                catch (XmlRpcFaultException e)
                {
                    return e;
                }
                this.ShowPlotInUI(result, proxy, browser);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }

            return null;
        }

        /// <summary>
        /// 创建图形
        /// </summary>
        /// <param name="configJson"></param>
        /// <param name="outputFilePath"></param>
        /// <returns></returns>
        public object CreatePlot(JObject configJson, string outputFilePath, object context)
        {
            JObject jsonObject = null;
            StreamReader sr = null;

            try
            {
                // Unlike the other creators, this one posts the JSON config over plain HTTP to the
                // same "/plot" endpoint and returns the parsed reply.
                var param = JsonHelper.JsonToStr(configJson);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(BackgroundServiceManager.GetUrl("/plot"));
                //修改ContentType
                req.ContentType = "application/json";
                // The body is encoded as UTF-8 to match the JSON content type set above.
                byte[] data = Encoding.UTF8.GetBytes(param);
                req.Method = "POST";
                //POST写入这两句就可以了 
                req.GetRequestStream().Write(data, 0, data.Length);

                //Response
                HttpWebResponse rep = (HttpWebResponse)req.GetResponse();
                sr = new StreamReader(rep.GetResponseStream(), Encoding.UTF8);
                // The whole reply must be a JSON object; any other JSON shape makes the conversion
                // throw, and that exception is rethrown.
                jsonObject = JsonConvert.DeserializeObject<JObject>(sr.ReadToEnd());
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closes the reader, and with it the response stream, whether or not parsing
                // succeeded.
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
            }

            return jsonObject;
        }

        public void OpenPlotFile(string uuid, object context)
        {
            // context has the same two-item layout as in CreateMatrixPlotFile: control-file path
            // first, browser second.
            var list = context as List<object>;
            var ctlFilePath = list[0] as string;
            var browser = list[1] as ChromiumWebBrowser;

            try
            {
                var proxy = XmlRpcHandler.GetProxy();
                // This path always registers against the zip with flag true, whatever the
                // environment mode, unlike ShowPlotInUI.
                proxy.Url = BackgroundServiceManager.GetUrl("/plot");
                /* global zip file path */
                var result = proxy.ShowFigInDash(EnvironmentManager.ZipFilePath, uuid, true);

                /* real file path */
                var path = uuid + ".json";

                // ExecuteScriptAsyncWhenPageLoaded holds both scripts until the page has loaded,
                // so opening a plot works even while the page is still loading.
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    browser.ExecuteScriptAsyncWhenPageLoaded(string.Format("insertPlots('{0}')", path.Replace(@"\", "/")));
                    browser.ExecuteScriptAsyncWhenPageLoaded("showPlotsByIndex()");
                });
            }
            catch (XmlRpcFaultException xe)
            {
                throw xe;
            }
        }

        #region private methods

        private void InsertAndUpdateVPCPlots(XmlRpcStruct result, string ctlFilePath, XmlRpcHandler.IPlotXmlRpcProxy proxy,
                        ChromiumWebBrowser browser, string plotsName)
        {
            // Reads the uuid and path arrays from the PlotHandler result; both must hold at least
            // one element, or indexing [0] throws.
            var dict = result as Hashtable;
            var uuids = dict[RPC_UUIDS_KEY] as string[];
            var paths = dict[RPC_PATHS_PLOTS_KEY] as string[];

            XmlRpcStruct result1 = null;
            /* global zip file path */
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                // Only the first uuid is registered. Project mode uses the zip with flag true;
                // otherwise the first plot path is used with flag false.
                result1 = proxy.ShowFigInDash(EnvironmentManager.ZipFilePath, uuids[0], true);
            }
            else
            {
                result1 = proxy.ShowFigInDash(paths[0], uuids[0], false);
            }
            DispatcherHelper.UIDispatcher.Invoke(async () =>
            {
                foreach (var p in paths)
                {
                    var p1 = p;
                    if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        // In Project mode "data/" is removed from each path, so "data/abc.json" is
                        // inserted as "abc.json".
                        p1 = p.Replace(@"data/", "");
                    }

                    await browser.EvaluateScriptAsync(string.Format("insertPlots('{0}')", p1.Replace(@"\", "/")));
                }
                // Ends with updatePlots, whereas the ShowPlotInUI browser overload ends with
                // showPlotsByIndex.
                await browser.EvaluateScriptAsync("updatePlots()");
            });
        }

        public void InsertAndUpdateUrl(string url, ChromiumWebBrowser browser)
        {
            // If the frame can run script now, both calls go out directly from the current thread
            // and are not awaited. Otherwise they are queued on the UI thread until the page
            // loads.
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                browser.EvaluateScriptAsync(string.Format("insertPlots('{0}')", url.Replace(@"\", "/")));
                browser.EvaluateScriptAsync("showPlotsByIndex()");
            }
            else
            {
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    browser.ExecuteScriptAsyncWhenPageLoaded(string.Format("insertPlots('{0}')", url.Replace(@"\", "/")));
                    browser.ExecuteScriptAsyncWhenPageLoaded("showPlotsByIndex()");
                });
            }
        }

        public void CreateDiagnosticPlot(string plotType, string workflowId, PlotsViewModel.ShowPlotInWebBrowserDelegate showPlotDelegate, PlotsViewModel.AddPlotAssetInTreeViewDelegate addAssetDelegate)
        {
            try
            {
                // The diagnostic request carries an empty options struct; only the plot type and
                // uuid choose what is drawn.
                var xmlRpcStruct = new XmlRpcStruct();
                // The uuid is made on the client and given to the service, so the figure id is
                // known before the reply arrives.
                var uuid = LinqToXmlHelper.GetNewUuid();

                var proxy = XmlRpcHandler.GetModuleImporterProxy();
                // The request goes to the workflow's own environment endpoint rather than to
                // "/plot".
                proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env/" + workflowId;

                // The project mutex serialises zip access with other holders of
                // ProjectHelper.Mutex. The finally block releases it even when the RPC throws.
                ProjectHelper.Mutex.WaitOne();
                Hashtable result;
                try
                {
                    result = (Hashtable)proxy.DiagnosticPlot(EnvironmentManager.ZipFilePath, uuid, plotType, xmlRpcStruct);
                }
                finally
                {
                    ProjectHelper.Mutex.ReleaseMutex();
                }
                
                var path = result["plot_path"] as string;
                // A status of 0 means success. Any other value ends the method quietly, with
                // nothing shown and no exception.
                var status = Convert.ToInt32(result["status"]);

                string[] paths = new string[1];
                string[] uuids = new string[1];
                uuids[0] = uuid;
                paths[0] = path;

                if (status == 0)
                {
                    var proxy2 = XmlRpcHandler.GetProxy();
                    proxy2.Url = BackgroundServiceManager.GetUrl("/plot");
                    // Only Project mode registers the figure, against the zip and again under the
                    // mutex; in the other mode the delegates receive the path directly.
                    if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        ProjectHelper.Mutex.WaitOne();
                        try
                        {
                            proxy2.ShowFigInDash(EnvironmentManager.ZipFilePath, uuid, true);
                        }
                        finally
                        {
                            ProjectHelper.Mutex.ReleaseMutex();
                        }
                    }

                    showPlotDelegate.Invoke(uuids, paths);
                    // The label depends on the plot type. A type not listed here is still shown in
                    // the browser but gets no tree entry.
                    if (plotType.Equals(GOF_KEY))
                    {
                        addAssetDelegate.Invoke(uuids[0], _("拟合优度图"), workflowId);
                    }
                    if (plotType.Equals(IND_KEY))
                    {
                        addAssetDelegate.Invoke(uuids[0], _("个体拟合图"), workflowId);
                    }
                    if (plotType.Equals("ct-mean"))
                    {
                        addAssetDelegate.Invoke(uuids[0], _("C-T 均数曲线图"), workflowId);
                    }
                    if (plotType.Equals("ct-obs"))
                    {
                        addAssetDelegate.Invoke(uuids[0], _("C-T 实测值群体曲线图"), workflowId);
                    }
                    if (plotType.Equals("ct-pred"))
                    {
                        addAssetDelegate.Invoke(uuids[0], _("C-T 拟合值群体曲线图"), workflowId);
                    }
                    if (plotType.Equals("inf-obs"))
                    {
                        addAssetDelegate.Invoke(uuids[0], _("C-T 实测值个体曲线图"), workflowId);
                    }
                }
            }
            catch (XmlRpcFaultException xe)
            {
                throw xe;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private XmlRpcStruct CreatePlotHandler(XmlRpcHandler.IPlotXmlRpcProxy proxy, string plotType, XmlRpcStruct args)
        {
            XmlRpcStruct result = null;
            try
            {
                // All plot types go through this single RPC method, keyed by plotType; a fault
                // propagates unchanged.
                result = proxy.PlotHandler(plotType, args);
            }
            catch (XmlRpcFaultException xe)
            {
                throw xe;
            }
            return result;
        }

        /// <summary>
        /// 构建拟合优度图参数
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct GetGofArgs(string modelFileContent, string dataFIlePath, string gofPatternStr, string cmnID, string cmnTIME, string cmnDV)
        {
            // Defaults: no stratification, automatic binning, zero bins. auto_bin is sent as the
            // string "True" or "False", not as a boolean.
            var argument = new XmlRpcStruct();
            var stratifyOn = "";
            var auto_bin = "True";
            var n_bins = "0";

            // gofStr is the single directive line that GOF_PLOT_PATTERN matched, so options on
            // other lines are ignored.
            var gofStr = RegexHelper.GetMatchValue(modelFileContent, gofPatternStr);
            if (gofStr.Contains("XAXIS"))
            {
                cmnTIME = RegexHelper.GetMatchValue(gofStr, XAXIS_PLOT_PATTERN);
            }

            if (gofStr.Contains("STRATIFY"))
            {
                stratifyOn = RegexHelper.GetMatchValue(gofStr, STRATIFY_PLOT_PATTERN);
            }

            // Giving BINS turns automatic binning off and uses its value. A non-integer such as
            // "BINS=auto" makes Convert.ToInt32 throw later.
            if (gofStr.Contains("BINS"))
            {
                auto_bin = "False";
                n_bins = RegexHelper.GetMatchValue(gofStr, BINS_PLOT_PATTERN);
            }

            var subplotTypes = "extended";
            if (RegexHelper.IsMatch(gofStr, @"/*MINIMAL"))
            {
                subplotTypes = "minimal";
            }

            var outliers_thred = "6";
            if (RegexHelper.IsMatch(gofStr, OUTLIERS_PLOT_PATTERN))
            {
                outliers_thred = RegexHelper.GetMatchValue(gofStr, OUTLIERS_PLOT_PATTERN);
            }

            var smooth = "linear";
            if (RegexHelper.IsMatch(gofStr, @"/*LOESS"))
            {
                smooth = "smooth";
            }

            var axis_scale = "linear";
            if (RegexHelper.IsMatch(gofStr, @"/*LOG"))
            {
                axis_scale = "log";
            }

            // Example: ";; $PLOT GOF XAXIS=TAD STRATIFY=SEX BINS=8 /LOG" gives x_var_name TAD,
            // stratify_on SEX, auto_bin "False", n_bins 8 and axis_scale "log", with the other
            // options left at their defaults.
            argument.Add("str_data_path", dataFIlePath);
            argument.Add("str_output_path", EnvironmentManager.ZipFilePath);
            argument.Add("str_unit_conc", "");
            argument.Add("str_unit_time", "");
            // Converted here, so a non-numeric OUTLIERS value throws FormatException.
            argument.Add("int_outliers_thred", Convert.ToInt32(outliers_thred));//离群点个数
            argument.Add("regression_line_type", smooth);
            argument.Add("axis_scale", axis_scale);
            argument.Add("str_var_name_dv", cmnDV);//DV
            argument.Add("str_var_name_id", cmnID);//ID
            argument.Add("x_var_name", cmnTIME);//TIME
            argument.Add("types_of_subplots", subplotTypes);//subplotTypes ? "minimal" : "extended"
            argument.Add("stratify_on", stratifyOn);//STRATIFY
            argument.Add("auto_bin", auto_bin);
            argument.Add("n_bins", Convert.ToInt32(n_bins));//BINS

            return argument;
        }


        /// <summary>
        /// 构建个体拟合图参数
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct GetIndArgs(string modelFileContent, string dataFIlePath, string indFitPatternStr, string cmnID, string cmnTIME, string cmnDV)
        {
            XmlRpcStruct argument = new XmlRpcStruct();
            // Options come only from the matched ";; $PLOT INDIVIDUAL" line.
            var indFitStr = RegexHelper.GetMatchValue(modelFileContent, indFitPatternStr);
            if (indFitStr.Contains("XAXIS"))
            {
                cmnTIME = RegexHelper.GetMatchValue(indFitStr, XAXIS_PLOT_PATTERN);
            }

            bool bool_split = true;
            string cols = "3";
            string rows = "3";
            // Rows and cols default to 3. Example: "COLS=4 ROWS=2" gives 2 rows per page and 4
            // plots per row.
            if (RegexHelper.IsMatch(indFitStr, COLS_PLOT_PATTERN))
            {
                cols = RegexHelper.GetMatchValue(indFitStr, COLS_PLOT_PATTERN);
            }
            if (RegexHelper.IsMatch(indFitStr, ROWS_PLOT_PATTERN))
            {
                bool_split = true;
                rows = RegexHelper.GetMatchValue(indFitStr, ROWS_PLOT_PATTERN);
            }

            argument.Add("str_data_path", dataFIlePath);
            argument.Add("str_output_path", EnvironmentManager.ZipFilePath);
            argument.Add("bool_split", bool_split);
            // Both values are converted here; a non-integer option throws FormatException.
            argument.Add("int_rows_per_page", Convert.ToInt32(rows));
            argument.Add("int_plots_per_row", Convert.ToInt32(cols));
            argument.Add("str_unit_conc", "");
            argument.Add("str_unit_time", "");
            argument.Add("str_var_name_id", cmnID);//ID
            argument.Add("x_var_name", cmnTIME);//TIME
            argument.Add("str_var_name_dv", cmnDV);//DV

            return argument;
        }

        /// <summary>
        /// 构建协变量筛选图参数
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct GetCorrArgs(string modelFileContent, string dataFileDirectory)
        {
            XmlRpcStruct argument = new XmlRpcStruct();
            string id = ID_KEY;
            // Takes the word renamed to ID on the $INPUT line, so "$INPUT SUBJ=ID TIME DV" gives
            // "SUBJ".
            var idStr = @"(?<=\$INPUT.+)\w+(?==ID)";
            if (RegexHelper.IsMatch(modelFileContent, idStr))
            {
                id = RegexHelper.GetMatchValue(modelFileContent, idStr);
            }

            string patabPath = string.Empty;
            string catabPath = string.Empty;
            string cotabPath = string.Empty;

            // Each table is optional. A missing table still sends an empty struct without a
            // data_path key, so the service receives all three dictionary keys.
            var patabArgs = new XmlRpcStruct();
            var catabArgs = new XmlRpcStruct();
            var cotabArgs = new XmlRpcStruct();

            if (RegexHelper.IsMatch(modelFileContent, PATAB_STR_PATTERN))
            {
                var patabStr = RegexHelper.GetMatchValue(modelFileContent, PATAB_STR_PATTERN);
                // Example: with directory "C:\run" and match "patab1\r", the path becomes
                // "C:\run\patab1".
                patabPath = dataFileDirectory + "\\" + patabStr.TrimEnd('\r');
                patabArgs.Add("data_path", patabPath);
            }

            if (RegexHelper.IsMatch(modelFileContent, CATAB_STR_PATTERN))
            {
                var catabStr = RegexHelper.GetMatchValue(modelFileContent, CATAB_STR_PATTERN);
                catabPath = dataFileDirectory + "\\" + catabStr.TrimEnd('\r');
                catabArgs.Add("data_path", catabPath);
            }

            if (RegexHelper.IsMatch(modelFileContent, COTAB_STR_PATTERN))
            {
                var cotabStr = RegexHelper.GetMatchValue(modelFileContent, COTAB_STR_PATTERN);
                cotabPath = dataFileDirectory + "\\" + cotabStr.TrimEnd('\r');
                cotabArgs.Add("data_path", cotabPath);
            }

            argument.Add("str_output_path", EnvironmentManager.ZipFilePath);
            argument.Add("id_var_name", id);//ID
            argument.Add("dict_data_patab", patabArgs);//PATAB
            argument.Add("dict_data_catab", catabArgs);//CATAB
            argument.Add("dict_data_cotab", cotabArgs);//COTAB

            return argument;
        }

        private void ShowPlotInUI(XmlRpcStruct result, XmlRpcHandler.IPlotXmlRpcProxy proxy, string plotName, string modelFilePath,
                            PlotsViewModel.ShowPlotInWebBrowserDelegate showPlotDelegate, PlotsViewModel.AddPlotAssetInTreeViewDelegate addAssetDelegate)
        {
            try
            {
                // The result must contain a non-empty "uuids" array, or indexing [0] throws.
                var dict = result as Hashtable;
                var uuids = dict["uuids"] as string[];
                var paths = dict["paths_plots"] as string[];
                var plotPath = dict["plot_path"];

                var status = Convert.ToInt32(dict["status"]);

                // Registration happens before the status check, so a non-zero status still
                // registers the figure; only the delegates are skipped.
                proxy.ShowFigInDash(EnvironmentManager.ZipFilePath, uuids[0], true);
                // Only on status 0 are the plots shown and a tree asset added under the given name
                // and model path.
                if (status == 0)
                {
                    showPlotDelegate.Invoke(uuids, paths);
                    addAssetDelegate.Invoke(uuids[0], plotName, modelFilePath);
                }
            }
            catch (XmlRpcFaultException xe)
            {
                throw xe;
            }
        }

        private void ShowPlotInUI(XmlRpcStruct result, XmlRpcHandler.IPlotXmlRpcProxy proxy,
                        ChromiumWebBrowser browser)
        {
            // Used by the Create*PlotFile methods. It registers only the first uuid but inserts
            // every returned path into the page.
            var dict = result as Hashtable;
            var uuids = dict[RPC_UUIDS_KEY] as string[];
            var paths = dict[RPC_PATHS_PLOTS_KEY] as string[];

            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)//项目模式
            {
                proxy.ShowFigInDash(EnvironmentManager.ZipFilePath, uuids[0], true);
                
                DispatcherHelper.UIDispatcher.Invoke(async () =>
                {
                    foreach (var p in paths)
                    {
                        // Project-mode paths lose "data/" and get forward slashes, so
                        // "data\abc.json" becomes "abc.json".
                        var p1 = p.Replace(@"data/", "");
                        await browser.EvaluateScriptAsync(string.Format("insertPlots('{0}')", p1.Replace(@"\", "/")));
                    }
                    await browser.EvaluateScriptAsync("showPlotsByIndex()");
                });
            }
            else
            {
                // Outside Project mode the figure is registered from the temporary plots directory
                // as "<uuid>.json" with flag false, and paths are inserted unchanged apart from
                // slashes.
                proxy.ShowFigInDash(Common.PlotsTempDirectory + uuids[0] + ".json", uuids[0], false);
                DispatcherHelper.UIDispatcher.Invoke(async () =>
                {
                    foreach (var p in paths)
                    {
                        await browser.EvaluateScriptAsync(string.Format("insertPlots('{0}')", p.Replace(@"\", "/")));
                    }
                    // showPlotsByIndex runs only after every insert has been awaited, though
                    // Invoke itself returns before then.
                    await browser.EvaluateScriptAsync("showPlotsByIndex()");
                });
            }
        }
        #endregion
    }
}
