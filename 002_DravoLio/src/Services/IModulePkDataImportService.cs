using CookComputing.XmlRpc;

namespace DravoLio.Services
{
    /// <summary>
    /// XML-RPC contract for the model-fitting backend; unlike the NCA contract, FetchParams takes a
    /// url rather than a workflow id.
    /// </summary>
    public interface IModulePkDataImportService
    {
        #region UI

        /// <summary>
        /// 向后台发起fetchPkParams请求，获取用户模块的配置信息 在弹出UI窗口页面时使用
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        XmlRpcStruct FetchParams(string url);

        /// <summary>
        /// 向后台发起JsonDeserialize请求，反序列化已存在的模块配置文件
        /// </summary>
        /// <param name="projPath">模块配置文件地址</param>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns>反序列化数据</returns>
        XmlRpcStruct JsonDeserialize(string projPath, string workflowId);

        #endregion

        #region 核心方法

        /// <summary>
        /// 向后台发起JsonSerialize请求，序列化已存在的模块配置文件
        /// </summary>
        /// <param name="projPath">模块配置文件地址</param>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns></returns>
        XmlRpcStruct JsonSerialize(string projPath, string workflowId);

        /// <summary>
        /// 执行计算
        /// </summary>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        XmlRpcStruct FitRpc(string workflowId);

        /// <summary>
        /// 执行修改参数表请求
        /// </summary>
        /// <param name="model_name">模型</param>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="dict_data">数据文件参数</param>
        /// <param name="dict_start_values">起始值参数</param>
        /// <param name="dict_optim_params">最优化参数</param>
        /// <param name="dict_unit_output">单位与输出文件参数</param>
        /// <param name="dict_data_dose">导入剂量文件参数</param>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns></returns>
        XmlRpcStruct Update(
            string model_name,
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_start_values,
            XmlRpcStruct dict_optim_params,
            XmlRpcStruct dict_unit_output,
            XmlRpcStruct dict_data_dose,
            string workflowId);

        /// <summary>
        /// 执行输出结果表格
        /// </summary>
        /// <param name="tmp_dir">临时文件夹目录</param>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="file_uuid">临时文件名</param>
        /// <param name="cell_farmat">数值小数位数</param>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns></returns>
        XmlRpcStruct SummeryRpc(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId);

        /// <summary>
        /// 获取模块名称
        /// </summary>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns></returns>
        XmlRpcStruct GetModuleName(string workflowId);

        #endregion

        #region 导入模块(初始值)文件配置

        /// <summary>
        /// Registers a CSV of starting values for the given model in the module config file under
        /// data_id.
        /// </summary>
        XmlRpcStruct NewFileStartValue(string path_csv, string path_masproj, string data_id, string id_var_name, string model);


        #endregion

        #region 剂量文件

        /// <summary>
        /// Registers a dose CSV for the given model in the module config file, keyed by subject ID
        /// column.
        /// </summary>
        XmlRpcStruct NewFileDoseFromModel(
            string path_csv, string path_masproj, string data_id, string id_var_name, string model);

        #endregion

        #region 参数校验

        /// <summary>
        /// 新建对象
        /// </summary>
        /// <param name="api_name">API类名</param>
        /// <param name="model_name">模型名称</param>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="dict_data">数据文件参数</param>
        /// <param name="dict_start_values">起始值参数</param>
        /// <param name="dict_optim_params">最优化参数</param>
        /// <param name="dict_unit_output">单位与输出文件参数</param>
        /// <param name="dict_data_dose">数据文件参数</param>
        /// <returns></returns>
        string New_obj(string api_name,
            string model_name,
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_start_values,
            XmlRpcStruct dict_optim_params,
            XmlRpcStruct dict_unit_output,
            XmlRpcStruct dict_data_dose);

        /// <summary>
        /// 执行校验请求
        /// </summary>
        /// <param name="model_name">模型名称</param>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="dict_data">数据文件参数</param>
        /// <param name="dict_start_values">起始值参数</param>
        /// <param name="dict_optim_params">最优化参数</param>
        /// <param name="dict_unit_output">单位与输出文件参数</param>
        /// <param name="dict_data_dose">数据文件参数</param>
        /// <returns></returns>
        XmlRpcStruct ValidateModelData(
            string model_name,
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_start_values,
            XmlRpcStruct dict_optim_params,
            XmlRpcStruct dict_unit_output,
            XmlRpcStruct dict_data_dose);

        #endregion
    }
}
