using System.ComponentModel;

namespace DravoLio.Managers
{
    /// <summary>
    /// 环境模式
    /// </summary>
    public enum EnvironmentMode
    {
        /// <summary>
        /// 全局
        /// </summary>
        [Description("全局")]
        Global,
        /// <summary>
        /// 项目
        /// </summary>
        [Description("项目")]
        Project,
        /// <summary>
        /// 未选择
        /// </summary>
        [Description("未选择")]
        UnSelected,
    }

    /// <summary>
    /// 支持的终端类型
    /// </summary>
    public enum SupportTerminalType
    {
        /// <summary>
        /// WFN
        /// </summary>
        [Description("WFN")]
        WFN,
        /// <summary>
        /// PsN
        /// </summary>
        [Description("PsN")]
        PsN,
        /// <summary>
        /// R
        /// </summary>
        [Description("R")]
        R,
    }

    /// <summary>
    /// 主题
    /// </summary>
    public enum Theme
    {
        /// <summary>
        /// 浅色
        /// </summary>
        [Description("浅色")]
        Light,
        /// <summary>
        /// 暗色
        /// </summary>
        [Description("暗色")]
        Dark,
    }
}
