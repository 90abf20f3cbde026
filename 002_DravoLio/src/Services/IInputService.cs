namespace DravoLio.Services
{
    /// <summary>
    /// 数据输入文档服务
    /// </summary>
    public interface IInputService
    {
        /// <summary>
        /// 验证输入的path是否为文件且存在
        /// </summary>
        /// <param name="path">余验证的文件路径</param>
        /// <returns>验证结果</returns>
        bool CheckExistFile(string path);

        /// <summary>
        /// 验证选中的文件是否已经被打开
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        bool CheckFileHasAlreadyOpened(string path);
    }
}
