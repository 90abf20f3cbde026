namespace DravoLio.Services
{
    /// <summary>
    /// 控制台交互服务
    /// </summary>
    public interface IConsoleService
    {
        /// <summary>
        /// 中控台解析输入的命令
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="command">命令</param>
        void CallConsoleHandlerAsync(object context, string command);
        /// <summary>
        /// 主题改变时，改变字体颜色
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="customForeground">控制台前景色</param>
        /// <param name="customBackground">控制台背景色</param>
        /// <param name="customCursorColor">光标颜色</param>
        /// <param name="customScrollColor">滚动条颜色</param>
        void ThemeChangedHandler(object context, string customForeground, string customBackground, string customCursorColor, string customScrollColor);
    }
}
