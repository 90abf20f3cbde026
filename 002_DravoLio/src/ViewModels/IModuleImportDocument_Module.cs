using System.Collections.Generic;
using DravoLio.Views.Pojo.ProjectExplorer;
using Newtonsoft.Json.Linq;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// 可导入模块（可以读取导入pts文件《数据集，项目》）
    /// </summary>
    internal interface IModuleImportDocument_Module
    {

        /// <summary>
        /// 工作流
        /// </summary>
        JObject JWorkflowData { get; }
        
        /// <summary>
        /// 当前面板的Key列表
        /// </summary>
        List<string> PaneKeyList { get; }

        /// <summary>
        /// 模块类型
        /// </summary>
        ModuleType ModuleType { get; }

        /// <summary>
        /// 文档视图模型
        /// </summary>
        ModuleImportDocumentViewModel DocumentViewModel
        {
            // Settable because SetInitialParams also receives the document view model.
            get;
            set;
        }

        /// <summary>
        /// 生成模型
        /// </summary>
        /// <returns></returns>
        bool MakeModel();

        /// <summary>
        /// 下一步处理
        /// </summary>
        int NextHandler(int currentIndex, bool needValidate = true);


        /// <summary>
        /// 保存处理
        /// </summary>
        void SaveHandler();

        /// <summary>
        /// 设置初始化参数
        /// </summary>
        void SetInitialParams(Algorithm algorithm, JObject jObject, ModuleImportDocumentViewModel documentViewModel, ProjectPojo exteranlPojo = null);


        /// <summary>
        /// 获取算法模块对应的 工作流
        /// </summary>
        /// <returns></returns>
        WorkflowPojo GetWorkflowPojo();

        /// <summary>
        /// 生成模型 前 参数校验
        /// </summary>
        /// <returns></returns>
        bool ValidateParamsBeforeMakeModel();

        /// <summary>
        /// 设置外部数据集
        /// 《MMTSP 中 选择 多个PopPK 节点》
        /// </summary>
        void SetExternalDataset(ProjectPojo projectPojo, ModuleDataImportListViewModel.ImportMode importMode);

        /// <summary>
        /// 根据原Id  和 新Id对应关系  重置控件对应的Id
        /// </summary>
        /// <param name="resourceDic"></param>
        void ResetIdByResourceDic(Dictionary<string, string> resourceDic);

        /// <summary>
        /// Applies stratify variables to the target chosen by variableType, so one call can serve
        /// different kinds of variable.
        /// </summary>
        void SetStratifyVariables(string[] stratifyVariables, ModuleSelectStratifyVariableListViewModel.VariableType variableType);

    }
}
