namespace DravoLio.Utilities.Commons
{
    /// <summary>
    /// Routes of the local background service; each route is appended to LOCALHOST plus a port
    /// chosen elsewhere.
    /// </summary>
    public class BackgroundServiceConstants
    {
        /// <summary>
        /// EBT后台服务名称
        /// </summary>
        public const string EBT_SERVICE_NAME = "ebt";

        /// <summary>
        /// 本地loopback地址
        /// </summary>
        public const string LOCALHOST = "http://127.0.0.1:";

        /// <summary>
        /// EBT保持活性的路由
        /// </summary>
        public const string EBT_KEEP_ALIVE = "/keep-alive";

        /// <summary>
        /// EBT关闭服务的路由
        /// </summary>
        public const string EBT_SHUTDOWN = "/shutdown";

        /// <summary>
        /// EBT环境检测的路由
        /// </summary>
        public const string EBT_ENV = "/env";

        /// <summary>
        /// EBT画图的路由
        /// </summary>
        public const string EBT_PLOT = "/plot";

        /// <summary>
        /// EBT探索性分析的路由
        /// </summary>
        public const string EBT_EDA = "/eda";

        /// <summary>
        /// EBT无房室分析的路由
        /// </summary>
        public const string EBT_NCA = "/nca";

        /// <summary>
        /// EBT数学建模的路由
        /// </summary>
        public const string EBT_PK = "/pk";

        /// <summary>
        /// EBT文件图片获取的路由
        /// </summary>
        public const string EBT_FIGURE = "/figure/";

        /// <summary>
        /// EBT探索性分析文件图片获取的路由
        /// </summary>
        public const string EBT_FIGURE_EDA = "/figure/eda";

        /// <summary>
        /// EBT运行XML文件的路由
        /// </summary>
        public const string EBT_PSN_PROCESS = "/psn-process";
    }
}
