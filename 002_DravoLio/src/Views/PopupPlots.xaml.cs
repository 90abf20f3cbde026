/*
 * A Telerik window that hosts a CefSharp browser showing the local plots page. The constructor
 * sizes the window to a fraction of the primary screen and picks a free port above
 * Common.Rdevice_webSocketPort, passing it to the page as a query parameter. It then sends the
 * browser through the MvvmLight Messenger with the token "PopupWebBrowser" so listeners receive
 * this instance. The browser is disposed when the window unloads.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;

using System.Runtime.InteropServices;
using System.Security.Permissions;
using DravoLio.Utilities.Commons;
using GalaSoft.MvvmLight.Messaging;
using Telerik.Windows.Controls;
using CefSharp.Wpf;

namespace DravoLio.Views
{
    /// <summary>
    /// PopupPlots.xaml 的交互逻辑
    /// </summary>
    public partial class PopupPlots : RadWindow
    {

        public PopupPlots()
        {
            this.InitializeComponent();

            //弹出视图窗口
            popupWindow.Owner = Application.Current.MainWindow;
            popupWindow.Header = NGettext.Wpf.Translation._("视图查看器");

            // Both sides are 80% of the primary screen, so a 1920 by 1080 screen gives a 1536 by
            // 864 window.
            var wRatio = 0.8;
            popupWindow.Height = SystemParameters.PrimaryScreenHeight * wRatio;
            popupWindow.Width = SystemParameters.PrimaryScreenWidth * wRatio;

            //弹出窗口Web浏览器
            popupWebBrowser.DownloadHandler = new Utilities.Handlers.DownloadHandler();
            popupWebBrowser.MenuHandler = new Utilities.Handlers.CustomMenuHandler();

            // Probing starts one above the base port, so the popup never asks for the base port
            // itself.
            var webSocketPort = Common.Rdevice_webSocketPort + 1;
            var isPortInUse = Utilities.Helpers.CmdHelper.PortInUse(webSocketPort);
            // Counts up from the port above the main plots page's until PortInUse reports it free;
            // there is no upper bound.
            while (isPortInUse)
            {
                webSocketPort++;
                isPortInUse = Utilities.Helpers.CmdHelper.PortInUse(webSocketPort);
            }
            // The page is loaded from the application's base directory, with the chosen port
            // appended as the port query value.
            popupWebBrowser.Address = AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Plots\index.html?port=" + webSocketPort;

            //注册释放浏览器资源事件，防止GC清理资源时失败
            popupWindow.Unloaded += PopupWindow_Unloaded;

            //发送一个通知
            Messenger.Default.Send(
                 new NotificationMessage<ChromiumWebBrowser>(this,
                 popupWebBrowser,
                 "PopupWebBrowser"));
        }

        /// <summary>
        /// Disposing on Unloaded frees the browser's native resources as soon as the window closes.
        /// </summary>
        private void PopupWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            //popupWebBrowser webbrowser自动释放资源
            popupWebBrowser.Dispose();
        }
    }
}
