using DravoLio.ViewModels;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using DravoLio.Views;
using CookComputing.XmlRpc;

namespace DravoLio.Services
{
    /// <summary>
    /// PK module contract: dose and initial-value files, validation, modelling and a summary
    /// report.
    /// </summary>
    interface IModuleImportDocument_PKService
    {
        /// <summary>
        /// 生成dose映射文件
        /// </summary>
        /// <param name="path_csv">最原始的数据文件的路径</param>
        /// <param name="path_masproj">工程文件路径</param>
        /// <param name="data_id">最原始数据文件的id</param>
        /// <param name="sort">排列优先级</param>
        /// <param name="model">模型编号</param>
        /// <param name="n_dose">非0的数量</param>
        /// <param name="stratify_on">分类</param>
        /// <param name="mode">导入模式</param>
        XmlRpcStruct NewFileDose(string path_csv, string path_masproj, string data_id, string[] sort, string model, int n_dose, string[] stratify_on, string mode);

        /// <summary>
        ///  建模前参数对应的dose数据逻辑性检查
        /// </summary>
        /// <param name="doseSpreadsheet"></param>
        /// <param name="doseMapParams"></param>
        /// <param name="failMessage"></param>
        /// <returns></returns>
        ///  dose相关
        bool ValidateNewFileDoseInInputMode(CsvSpreadsheet doseSpreadsheet, ObservableCollection<ModuleMapParam> doseMapParams, ref string failMessage);

        /// <summary>
        /// import模式下建模前参数对应的dose数据逻辑性检查
        /// </summary>
        /// <param name="doseMapParams"></param>
        /// <param name="failMessage"></param>
        /// <returns></returns>
        bool ValidateNewFileDoseInImportMode(ObservableCollection<ModuleMapParam> doseMapParams, ref string failMessage);

        /***** 数据格式文件：建模前对pk模块参数进行校验 *****/

        /// <summary>
        /// pk模型每一个参数的检查
        /// </summary>
        /// <param name="projectPath">工程文件路径</param>
        /// <param name="workflowData">modle下的项目文件</param>
        /// <param name="failMessage">返回值：[success]异常信息</param>
        /// <returns></returns>
        bool ValidateModelData(string projectPath, JObject workflowData, ref string failMessage);


        /// <summary>
        /// 生成模型文件
        /// </summary>
        /// <param name="projectPath">工程文件路径</param>
        /// <param name="workflowData">modle下的项目文件</param>
        /// <param name="workflowId">建模的工作流id</param>
        /// <param name="failMessage">返回值：[success]异常信息</param>
        /// 汇总相关
        bool MakeModel(string projectPath, JObject workflowData, string workflowId, ref string failMessage);

        /// <summary>
        /// 得到“汇总报告”
        /// </summary>
        /// <param name="tmp_dir">临时文件目录</param>
        /// <param name="path_masproj">工程文件路径</param>
        /// <param name="file_uuid">使用的数据文件的uuid</param>
        /// <param name="cell_farmat">输出文件的单元格格式</param>
        /// <param name="workflowId">生成汇总报告的工作流id</param>
        XmlRpcStruct SummeryRpc(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId);

        /// <summary>
        /// 生成“输出给用户的新数据文件——Initial Values”
        /// </summary>
        /// <param name="path_csv">最原始的数据文件的路径</param>
        /// <param name="path_masproj">工程文件路径</param>
        /// <param name="data_id">最原始数据文件的id</param>
        /// <param name="sort">排列优先级</param>
        /// <param name="model">模型编号</param>
        /// <param name="stratify_on">分类</param>
        /// <param name="mode">导入模式</param>
        XmlRpcStruct NewFileInitialValue(string path_csv, string path_masproj, string data_id, string[] sort, string model, string[] stratify_on, string mode);



    }
}
