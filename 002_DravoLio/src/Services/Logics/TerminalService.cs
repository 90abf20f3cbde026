using CefSharp;
using CefSharp.Wpf;

namespace DravoLio.Services.Logics
{
    /// <summary>
    /// Drives the terminal page of a BrowserManager terminal: its callTerminal function types the
    /// command into the hidden console behind the page. The theme colours are set as for the
    /// console (ConsoleService.ThemeChangedHandler).
    /// </summary>
    public class TerminalService : ConsoleService, ITerminalService
    {
        /// <summary>
        /// Sends the command to the console of the given terminal. obj must be the terminal's
        /// ChromiumWebBrowser. The command goes into a single-quoted JavaScript string as it is,
        /// so the senders double its backslashes (as BrowserManager does for its start-up
        /// commands).
        /// </summary>
        public async void CallTerminalHandlerAsync(object obj, string command)
        {
            var js = obj as ChromiumWebBrowser;
            if (js.CanExecuteJavascriptInMainFrame)
            {
                await js.EvaluateScriptAsync("callTerminal('" + command + "')");
            }
        }
    }
}
