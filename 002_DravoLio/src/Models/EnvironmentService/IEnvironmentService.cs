namespace DravoLio.Models.EnvironmentService
{
    /// <summary>
    /// 此处用于获取在MasApp的资源目录下的文件
    /// </summary>
    public interface IEnvironmentService
    {
        /// <summary>
        /// 获取模型解释说明压缩文件
        /// </summary>
        /// <returns>文件路径</returns>
        string GetZipFilePath();
    }
}
