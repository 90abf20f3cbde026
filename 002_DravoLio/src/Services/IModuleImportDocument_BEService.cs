using CookComputing.XmlRpc;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DravoLio.Services
{
    // BE类建模相关接口
    internal interface IModuleImportDocument_BEService
    {
        // 校验单格的输入数据合法性（后续可能调用R函数）
        bool ValidateInput(string input_str, string input_type, string[] column_names);

        // 判定种子列表是否为重复交叉设计
        bool IsReplicatedCrossoverStudyDesign(string path_masproj, JObject workflowData);

        // 获取因子变量各变量取值的水平值
        Dictionary<string, string[]> GetCategoricalLevels(string projectPath, string uuid, string[] columnNames);

        /***** 以下为“主要子模块流程”中的方法 *****/

        /***** 数据格式文件：建模前对数据文件进行校验 *****/

        // 数据格式文件：建模前个参数是否有填写
        bool ValidateModelData(string projectPath, JObject workflowData, ref string failMessage);

        /***** 数据格式文件：建模 *****/

        // 建模，报告建模结果
        bool MakeModel(string projectPath, JObject workflowData, string workflowId, ref string failMessage);

        /***** 结果格式文件：由建模结果生成 *****/

        // 生成结果文件并产生汇总报告
        XmlRpcStruct SummeryRpc(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId);
    }
}
