using CookComputing.XmlRpc;
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Xml.Linq;

namespace DravoLio.Services
{
    /// <summary>
    /// Project explorer contract: data exploration, lookup of a model's result path, and building
    /// and updating the project tree.
    /// </summary>
    public interface IProjectExplorerService
    {

        /// <summary>
        /// 数据探索
        /// </summary>
        /// <param name="dataFile"></param>
        /// <param name="masdataFile"></param>
        /// <returns></returns>
        XmlRpcStruct DataExploration(string dataFile, string masdataFile);

        /// <summary>
        /// 校验选择的模型是否为正常的工作流模型
        /// </summary>
        /// <returns></returns>
        string GetLstPathByModelPath(XDocument assetsDocument, string modFilePath);

        /// <summary>
        /// 初始化项目树和项目工作路径
        /// </summary>
        /// <returns></returns>
        ProjectPojo InitTreeView();

        /// <summary>
        /// 更新项目树中的项目节点
        /// </summary>
        /// <param name="projectPojo"></param>
        /// <returns></returns>
        bool UpdateTreeView(ProjectPojo projectPojo);

    }
}
