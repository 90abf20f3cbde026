using CookComputing.XmlRpc;
using CefSharp.Wpf;
using DravoLio.ViewModels;

namespace DravoLio.Services
{
    /// <summary>
    /// 绘图调用接口
    /// </summary>
    public interface IPlotsService
    {
        /// <summary>
        /// 插入一组图表
        /// </summary>
        /// <param name="filePath">图表路径</param>
        /// <returns></returns>
        object InsertPlots(string filePath, object context);
        /// <summary>
        /// 更新图表显示
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        object UpdatePlots(object context);

        /// <summary>
        /// 上一个图表
        /// </summary>
        /// <param name="ars"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        object PreviousPlotHandler(object ars, object context);

        /// <summary>
        /// 下一个图表
        /// </summary>
        /// <param name="args"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        object NextPlotHandler(object args, object context);

        /// <summary>
        /// 移除一个图表
        /// </summary>
        /// <returns></returns>
        void RemovePlot();

        /// <summary>
        /// 清除全部图表
        /// </summary>
        void ClearPlots();

        /// <summary>
        /// 绘图菜单的功能
        /// </summary>
        /// <param name="args"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        object OpenTabBrowserHandler(object args, object context);

        /// <summary>
        /// 创建 matrix的绘图脚本调用
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        object CreateMatrixPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context);
        /// <summary>
        /// 创建 ba plot的绘图脚本调用
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        object CreateBAPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context);

        /// <summary>
        /// 创建 基于物理信号量的绘图脚本调用
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        object CreateVpcLinesPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context);

        /// <summary>
        /// 创建 基于经验Bayesian的绘图脚本调用
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        object CreateVpcMBMAPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context);

        /// <summary>
        /// 创建 goodness of fit的绘图脚本调用
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        object CreateGofPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context);

        /// <summary>
        /// 创建 Individual Fits的绘图脚本调用
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        object CreateIndFitPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context);

        /// <summary>
        /// 创建 Contour Plots的绘图脚本调用
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="args"></param>
        /// <param name="context"></param>
        object CreateContourPlotFile(string plotType, GraphBuilderTemplateViewModel args, object context);

        /// <summary>
        /// Builds a plot from a JSON configuration and writes it to outputFilePath.
        /// </summary>
        object CreatePlot(Newtonsoft.Json.Linq.JObject configJson, string outputFilePath, object context);

        /// <summary>
        /// 打开图表文件
        /// </summary>
        /// <param name="uuid">图表文件的UUID</param>
        void OpenPlotFile(string uuid, object context);

        /// <summary>
        /// Inserts the url into the given embedded browser and refreshes it.
        /// </summary>
        void InsertAndUpdateUrl(string url, ChromiumWebBrowser browser);

        /// <summary>
        /// 创建诊断图形
        /// </summary>
        /// <param name="plotType">选择的图形类型</param>
        /// <param name="workflowId">选中工作流UUID</param>
        /// <param name="showPlotDelegate">委托，展示图形</param>
        /// <param name="addAssetDelegate">委托，展示图形资产</param>
        void CreateDiagnosticPlot(string plotType, string workflowId, PlotsViewModel.ShowPlotInWebBrowserDelegate showPlotDelegate, PlotsViewModel.AddPlotAssetInTreeViewDelegate addAssetDelegate);

        /// <summary>
        /// Builds plots from a model file and its data directory, then shows them in the browser
        /// and adds the assets to the tree through the two delegates.
        /// </summary>
        void CreatePlotByCode(string modelFilePath, string dataFileDirectory, PlotsViewModel.ShowPlotInWebBrowserDelegate showPlotDelegate, PlotsViewModel.AddPlotAssetInTreeViewDelegate addAssetDelegate, ChromiumWebBrowser browser);

        /// <summary>
        /// As CreatePlotByCode, but the plot type and its XML-RPC arguments come from the graph
        /// builder.
        /// </summary>
        void CreatePlotByGraphBuilder(string plotType, XmlRpcStruct args, string modelFilePath, PlotsViewModel.ShowPlotInWebBrowserDelegate showPlotDelegate, PlotsViewModel.AddPlotAssetInTreeViewDelegate addAssetDelegate, ChromiumWebBrowser browser);

    }
}
