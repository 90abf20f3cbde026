using CookComputing.XmlRpc;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.Data;
using DravoLio.ViewModels;

namespace DravoLio.Services
{
    /// <summary>
    /// NCA module contract: create dose and slope data files, a slope point-selection figure,
    /// validation and modelling, plus result export. RPC calls return an XmlRpcStruct.
    /// </summary>
    internal interface IModuleImportDocument_NCAService
    {
        /// <summary>
        /// NCA建模
        /// </summary>
        /// <returns></returns>
        /// 汇总相关
        /// <param name="projectPath">工程文件路径</param>
        /// <param name="workflowData">modle下的项目文件</param>
        /// <param name="workflowId">工作流id</param>
        /// 返回值：[success]异常信息
        bool MakeModel(string projectPath, JObject workflowData, string workflowId, ref string failMessage);

        /// <summary>
        /// 获得dose汇总表
        /// </summary>
        /// <param name="tmp_dir">临时文件目录</param>
        /// <param name="path_masproj">工程文件路径</param>
        /// <param name="file_uuid">使用的csv文件中dose相关的数字id</param>
        /// <param name="cell_farmat">输出的单元格格式</param>
        /// <param name="workflowId">workflowId</param>
        XmlRpcStruct NcaResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId);

        /// <summary>
        /// 生成“输出给用户的新数据文件——Dose”
        /// </summary>
        /// <param name="path_csv">最原始的数据文件的路径</param>
        /// <param name="path_masproj">工程文件路径</param>
        /// <param name="data_id">最原始数据文件的id</param>
        /// <param name="admin_type">admin类型，N：nominal time matching ；A：actual time matching </param>
        /// <param name="sort">排列优先级 c </param>
        /// <param name="stratify_on">分类汇总 s</param>
        /// <param name="mode">Import from file ；Pass variables from previous steps ；Input variables</param>
        XmlRpcStruct NewFileDose(string path_csv, string path_masproj, string data_id, string admin_type, string[] sort, string[] stratify_on, string mode);

        /// <summary>
        /// 生成“输出给用户的新数据文件——Slope”
        /// </summary>
        /// <param name="path_csv">最原始的数据文件的路径</param>
        /// <param name="path_masproj">工程文件路径</param>
        /// <param name="data_id">最原始数据文件的id</param>
        /// <param name="slope_graph_id">选点图的图形id</param>
        /// <param name="time_var_name">自变量在csv文件数据中的列名</param>
        XmlRpcStruct NewFileSlope(string path_csv, string path_masproj, string data_id, string slope_graph_id, string[] sort, string time_var_name);

        /// <summary>
        /// slope选点图
        /// </summary>
        /// <param name="path_masproj">工程文件路径</param>
        /// <param name="data_id">data文件的uuid</param>
        /// <param name="graph_id">数据图形的uuid</param>
        /// <param name="sort">排列優先級</param>
        /// <param name="time_var_name">自变量名称</param>
        /// <param name="dv_var_name">因变量名称</param>
        XmlRpcStruct SlopeSelectorFigure(string path_masproj, string data_id, string graph_id, string[] sort, string time_var_name, string dv_var_name);

        /// <summary>
        /// 根据Slope转储文件更新选点图
        /// </summary>
        /// <param name="slope_graph_id"></param>
        /// <param name="slope_file_path"></param>
        XmlRpcStruct UpdateSlopeSelectorFigureBySlopeData(string slope_graph_id, string slope_file_path);

        /// <summary>
        /// Input模式下，Dose转储结果的校验
        /// </summary>
        /// <param name="dataTable">Dose转储结果</param>
        /// <param name="doseMapParams">Dose转储映射关系</param>
        /// <returns></returns>
        bool ValidateNewFileDoseInInputMode(DataTable dataTable, ObservableCollection<ModuleMapParam> doseMapParams, string selectedDoseType, ref string failMessage);

        /// <summary>
        /// Import模式下，Dose转储结果的校验
        /// </summary>
        /// <param name="doseMapParams"></param>
        /// <returns></returns>
        
        bool ValidateNewFileDoseInImportMode(ObservableCollection<ModuleMapParam> doseMapParams, string selectedDoseType, ref string failMessage);

        /// <summary>
        /// 数据格式文件：建模前对数据文件进行校验
        /// </summary>
        /// <returns></returns>
        /// 其他模块参数检查
        bool ValidateModelData(string projectPath, JObject workflowData, ref string failMessage);
    }
}
