using CookComputing.XmlRpc;
using Newtonsoft.Json.Linq;

namespace DravoLio.Services
{
    /// <summary>
    /// BQL module contract: check the workflow parameters, build the model, then produce the result
    /// file.
    /// </summary>
    public interface IModuleImportDocument_BQLService
    {

        /// <summary>
        /// 建模
        /// </summary>
        /// <returns></returns>
        /// 汇总相关
        /// <param name="projectPath">工程文件路径</param>
        /// <param name="workflowData">modle下的项目文件</param>
        /// <param name="workflowId">工作流id</param>
        /// 返回值：[success]异常信息
        bool MakeModel(string projectPath, JObject workflowData, string workflowId, ref string failMessage);

        /// <summary>
        /// 得到bql结果文档
        /// </summary>
        /// <returns></returns>
        /// 汇总相关
        /// <param name="tmp_dir">临时文件目录</param>
        /// <param name="path_masproj">工程文件路径</param>
        /// <param name="file_uuid">使用的数据文件的uuid</param>
        /// <param name="cell_farmat">输出的单元格格式</param>
        /// <param name="workflowId">建模的工作流id</param>
        XmlRpcStruct BqlResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId);
        /// <summary>
        /// 数据格式文件：建模前对数据文件进行校验
        /// </summary>
        /// <returns></returns>
        /// 其他模块参数检查
        bool ValidateModelData(string projectPath, JObject workflowData, ref string failMessage);

    }
}
