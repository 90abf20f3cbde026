using System.Collections.Generic;
using DravoLio.Views.Pojo;

namespace DravoLio.Services
{
    /// <summary>
    /// Contract for the run-record list of project models: adding, copying and deleting model rows,
    /// and mapping a model file path to its related file or load-action id.
    /// </summary>
    public interface IPsNRunRecordsService
    {

        /// <summary>
        /// 添加模型中的本行复制
        /// </summary>
        /// <param name="newModelNo"></param>
        /// <param name="copyRow"></param>
        /// <returns></returns>
        RunRecordsDataPojo AddCopyModel(string newModelNo, RunRecordsDataPojo copyRow);
        /// <summary>
        /// 添加新模型
        /// </summary>
        /// <param name="maxIndex"></param>
        /// <param name="modelItemsCount"></param>
        RunRecordsDataPojo AddNewModel(int maxIndex, int modelItemsCount, string newModelNo);
        /// <summary>
        /// 删除选中模型
        /// </summary>
        /// <param name="selectedDataRow"></param>
        void DeleteSelectedModel(List<RunRecordsDataPojo> selectedDataRow);
        /// <summary>
        /// 根据选中节点获取项目模型文件地址
        /// </summary>
        /// <param name="dataRowPojo">选中节点数据</param>
        /// <returns></returns>
        string GetModelFilePath(RunRecordsDataPojo dataRowPojo);
        /// <summary>
        /// 获取当前项目中，模型index最大的模型
        /// </summary>
        /// <returns></returns>
        int GetMaxModelNoIndex();
        /// <summary>
        /// 根据当前文件路径获取plt文件地址
        /// </summary>
        /// <param name="modFilePath"></param>
        /// <returns></returns>
        string GetLstPathByModelPath(string modFilePath);
        /// <summary>
        /// 初始化模型运行情况列表
        /// </summary>
        /// <returns></returns>
        List<RunRecordsDataPojo> InitPsNRunrecord();
        /// <summary>
        /// 在存储读取Project过程中调用
        /// </summary>
        /// <returns></returns>
        List<RunRecordsDataPojo> GetModelList();
        /// <summary>
        /// 根据模型的完整文件路径字符串，遍历项目节点，获取当前运行模型的 loadaction 节点
        /// </summary>
        /// <param name="modFilePath"></param>
        /// <returns></returns>
        string GetLstIdByModelPath(string modFilePath);
    }
}
