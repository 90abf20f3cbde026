namespace DravoLio.Services
{
    /// <summary>
    /// 关于菜单服务接口
    /// </summary>
    public interface IAboutService
    {
        /// <summary>
        /// 开源组件例外文件
        /// </summary>
        string GetOpenSourceComponentText();
    }
}
