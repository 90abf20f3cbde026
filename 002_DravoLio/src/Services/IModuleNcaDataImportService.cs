using CookComputing.XmlRpc;

namespace DravoLio.Services
{
    /// <summary>
    /// XML-RPC contract for the non-compartmental analysis backend; method names and parameter
    /// order must match the server side.
    /// </summary>
    public interface IModuleNcaDataImportService
    {
        #region UI

        /// <summary>
        /// 向后台发起fetchNcaParams请求，获取用户模块的配置信息 在弹出UI窗口页面时使用
        /// </summary>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns>配置信息</returns>
        XmlRpcStruct FetchParams(string workflowId);

        /// <summary>
        /// 向后台发起NcaJsonDeserialize请求，反序列化已存在的模块配置文件
        /// </summary>
        /// <param name="projPath">模块配置文件地址</param>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns>反序列化数据</returns>
        XmlRpcStruct JsonDeserialize(string projPath, string workflowId);

        #endregion


        #region 核心方法

        /// <summary>
        /// 向后台发起NcaJsonSerialize请求，序列化已存在的模块配置文件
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
        XmlRpcStruct Compute(string workflowId);

        /// <summary>
        /// 执行更新配置文件请求
        /// </summary>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="dict_data">基本参数配置信息</param>
        /// <param name="dict_data_dose">给药设计表格配置信息</param>
        /// <param name="dict_data_slope_selector">末端指数回归筛选点</param>
        /// <param name="dict_setting_params">设置框配置参数</param>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns></returns>
        XmlRpcStruct Update(
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_data_dose,
            XmlRpcStruct dict_data_slope_selector,
            XmlRpcStruct dict_setting_params,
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
        XmlRpcStruct NcaResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId);

        /// <summary>
        /// 获取模块类型
        /// </summary>
        /// <param name="workflowId">用户模块识别码</param>
        /// <returns></returns>
        XmlRpcStruct GetModuleType(string workflowId);

        #endregion

        #region 导入模块(给药设计)文件配置

        /// <summary>
        /// (导入模块)给药设计数据文件配置
        /// </summary>
        /// <param name="path_csv">给药设计数据文件配置</param>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="data_id">给药设计数据文件配置编号</param>
        /// <param name="admin_type">给药类型</param>
        /// <param name="id_var_name">个体变量</param>
        /// <returns></returns>
        XmlRpcStruct NewFileDose(string path_csv, string path_masproj, string data_id, string admin_type, string id_var_name);

        /// <summary>
        /// 斜率判定图的数据文件配置
        /// </summary>
        /// <param name="path_csv">数据文件路径</param>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="data_id">数据编号</param>
        /// <param name="slope_graph_id">图编号</param>
        /// <param name="id_var_name">个体变量</param>
        /// <param name="time_var_name">时间变量</param>
        /// <returns></returns>
        XmlRpcStruct NewFileSlope(string path_csv, string path_masproj, string data_id, string slope_graph_id, string id_var_name,
            string time_var_name);


        #endregion

        #region 斜率选择器图

        /// <summary>
        /// Asks the backend for slope selector plot data for one graph, using the named ID, time
        /// and concentration columns.
        /// </summary>
        XmlRpcStruct SlopeSelectorFigure(string path_masproj, string data_id, string graph_id, string id_var_name,
            string time_var_name, string dv_var_name);

        /// <summary>
        /// Refreshes a slope selector plot from a saved file of chosen slope points.
        /// </summary>
        XmlRpcStruct UpdateSlopeSelectorFigureBySlopeData(string slope_graph_id, string slope_file_path);

        #endregion

        #region 参数校验

        /// <summary>
        /// 新建对象
        /// </summary>
        /// <param name="api_name">模块名称</param>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="dict_data">基本参数配置信息</param>
        /// <param name="dict_data_dose">给药设计表格配置信息</param>
        /// <param name="dict_data_slope_selector">末端指数回归筛选点</param>
        /// <param name="dict_setting_params">设置框配置参数</param>
        /// <returns></returns>
        string New_obj(
            string api_name,
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_data_dose,
            XmlRpcStruct dict_data_slope_selector,
            XmlRpcStruct dict_setting_params);

        /// <summary>
        /// 执行校验请求
        /// </summary>
        /// <param name="path_masproj">模块配置文件地址</param>
        /// <param name="dict_data">基本参数配置信息</param>
        /// <param name="dict_data_dose">给药设计表格配置信息</param>
        /// <param name="dict_data_slope_selector">末端指数回归筛选点</param>
        /// <param name="dict_setting_params">设置框配置参数</param>
        /// <returns></returns>
        XmlRpcStruct ValidateModelData(
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_data_dose,
            XmlRpcStruct dict_data_slope_selector,
            XmlRpcStruct dict_setting_params);

        #endregion
    }
}
