using CookComputing.XmlRpc;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DravoLio.Services
{
    /// <summary>
    /// 模型
    /// </summary>
    public interface IFilesService
    {
        /// <summary>
        /// 加载lst文件中表格展示
        /// </summary>
        /// <returns>表格内容</returns>
        ObservableCollection<Dictionary<string, string>> InitLstDic();

        /// <summary>
        /// psn模型运行结果
        /// </summary>
        /// <param name="resultDirectory">psn运行结果目录</param>
        XmlRpcStruct PsnBootstrapResult(string resultDirectory);

        /// <summary>
        /// 获取模型文件对应的信息
        /// </summary>
        /// <param name="modelFileContent"></param>
        /// <returns></returns>
        Dictionary<string, string> GetParamsMap(string modelFileContent);
    }
}
