using System.Collections.Generic;

namespace DravoLio.Services
{
    /// <summary>
    /// 处理菜单命令服务
    /// </summary>
    public interface IMainService
    {
        /// <summary>
        /// 核实更新服务器的版本
        /// </summary>
        /// <returns>版本号</returns>
        bool ValidateUpdateServerVersion();

        /// <summary>
        /// 验证前序操作是否正常
        /// </summary>
        /// <returns>验证结果</returns>
        bool ValidateProjectFile();

        /// <summary>
        /// 退出MaS应用程序处理
        /// </summary>
        /// <param name="editorOpenedDocumentDic">编辑器中打开的文档</param>
        /// <param name="inputOpenedDocumentDic">输入文档中打开的文档</param>
        void Exit(Dictionary<int, List<string>> editorOpenedDocumentDic, Dictionary<int, List<string>> inputOpenedDocumentDic);

        /// <summary>
        /// 更新最新消息
        /// </summary>
        /// <returns>消息集合</returns>
        List<object[]> GetNewsList();

        /// <summary>
        /// 杉湖打开的项目文件
        /// </summary>
        /// <param name="workingDirectory">工作目录</param>
        /// <param name="editorOpenedFiles">编辑器打开的文件</param>
        /// <param name="inputOpenedFiles">输入界面打开的文件</param>
        void OpenProjectFile(out string workingDirectory, out Dictionary<int, List<string>> editorOpenedFiles, out Dictionary<int, List<string>> inputOpenedFiles);
    }
}
