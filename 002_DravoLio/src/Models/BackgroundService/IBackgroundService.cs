namespace DravoLio.Models.BackgroundService
{
    /// <summary>
    /// 后台服务
    /// </summary>
    public interface IBackgroundService
    {
        /// <summary>
        /// rpc监听端口
        /// </summary>
        /// <returns>端口值</returns>
        int Port();

        /// <summary>
        /// 开启服务
        /// </summary>
        void Start();
        /// <summary>
        /// 重启后台服务当前没有使用
        /// </summary>
        void Restart();

        /// <summary>
        /// 释放服务器资源，关闭服务
        /// </summary>
        void Dispose();
    }
}
