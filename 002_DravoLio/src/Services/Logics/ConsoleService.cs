/*
 * Forwards terminal commands and theme colours to a page hosted in a CefSharp ChromiumWebBrowser
 * by building JavaScript function calls as strings and running them in that page. The caller
 * passes the browser as an untyped context object.
 */
using System.Web;
using CefSharp;
using CefSharp.Wpf;

namespace DravoLio.Services.Logics
{
    public class ConsoleService : IConsoleService
    {
        public async void CallConsoleHandlerAsync(object context, string command)
        {
            var js = context as ChromiumWebBrowser;
            // When the main frame cannot run script yet, the command is dropped rather than
            // queued.
            if (js.CanExecuteJavascriptInMainFrame)
            {
                // JavaScriptStringEncode escapes quotes and backslashes in the command, so they
                // stay inside the single-quoted argument of callTerminal.
                await js.EvaluateScriptAsync("callTerminal('" + HttpUtility.JavaScriptStringEncode(command) + "')");
            }
        }

        public void ThemeChangedHandler(object context, string customForeground, string customBackground, string customCursorColor, string customScrollColor)
        {
            var js = context as ChromiumWebBrowser;
            // Both scripts wait until the page has loaded, so a theme change made before load
            // still reaches the page; the scroll colour goes in a second call of its own.
            js.ExecuteScriptAsyncWhenPageLoaded("themeChanged('" + customForeground + "', '" + customBackground + "', '" + customCursorColor + "')");
            js.ExecuteScriptAsyncWhenPageLoaded("themeScrollChanged('" + customScrollColor + "')");
        }
    }
}
