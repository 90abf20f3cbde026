/*
 * Contract for passing a command to the terminal and recoloring it when the theme changes.
 */
namespace DravoLio.Services
{
    public interface ITerminalService
    {

        void CallTerminalHandlerAsync(object obj, string command);
        /// <summary>
        /// 终端主题改变处理
        /// </summary>
        /// <param name="obj"></param>
        void ThemeChangedHandler(object obj, string customForeground, string customBackground, string customCursorColor, string customScrollColor);
    }
}
