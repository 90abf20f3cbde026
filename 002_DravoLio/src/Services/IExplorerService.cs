namespace DravoLio.Services
{
    /// <summary>
    /// 资源管理器服务接口
    /// </summary>
    public interface IExplorerService
    {
        /// <summary>
        /// 验证一个NONMEM运行结果是否为XML结果文件
        /// </summary>
        /// <param name="path">NONMEM运行结果文件路径</param>
        /// <returns></returns>
        bool ValidateNONMEMResultXmlFile(string path);

        /// <summary>
        /// 回退到上一个目录
        /// </summary>
        /// <param name="path">当前路径</param>
        void BackToPreviousDirectory(string path);

        /// <summary>
        /// 是否显示隐藏文件或者文件夹
        /// </summary>
        /// <param name="flag">状态</param>
        void UpdateShowHiddenFiles(bool flag);

        /// <summary>
        /// 获取xml文件路径
        /// </summary>
        /// <param name="path">结果文件路径</param>
        /// <returns></returns>
        string GetXmlFilePathWithInLstDirectory(string path);
    }
}
