/*
 * A context-menu handler that suppresses the menu: RunContextMenu returns true without showing
 * anything, OnContextMenuCommand reports every command as handled without acting, and dismissal
 * only clears the WPF browser's ContextMenu on its dispatcher thread.
 */
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Utilities.Handlers
{
    internal class MenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// This two-argument overload always returns false and takes no part in the other methods.
        /// </summary>
        public bool OnBeforeContextMenu(IWebBrowser browser, IContextMenuParams parameters)
        {
            return false;
        }

        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, IMenuModel model)
        {
        }

        public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return true;
        }

        public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
            // The cast fails for any browser that is not the WPF ChromiumWebBrowser.
            var webBrowser = (ChromiumWebBrowser)chromiumWebBrowser;
            webBrowser.Dispatcher.Invoke(() =>
            {
                webBrowser.ContextMenu = null;
            });
        }

        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return true;
        }
    }
}
