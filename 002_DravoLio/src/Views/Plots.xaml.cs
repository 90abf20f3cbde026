/*
 * Code-behind for a plots view built around a browser. The constructor wires download and context
 * menu handlers and loads the bundled Plots page with Common.Rdevice_webSocketPort as its port
 * query value. It also shares the browser with the PlotsViewModel and exposes a callback object to
 * page script. A later Rwebserver_init notification either loads the page or restarts its
 * WebSocket on the current port.
 */
using System.Windows.Controls;
using DravoLio.Utilities.Handlers;
using DravoLio.ViewModels;
using DravoLio.Utilities.Commons;
using System;
using GalaSoft.MvvmLight.Messaging;

namespace DravoLio.Views
{
    /// <summary>
    /// Plots.xaml 的交互逻辑
    /// </summary>
    public partial class Plots : UserControl
    {
        public Plots()
        {
            InitializeComponent();
            plotsWebBrowser.DownloadHandler = new DownloadHandler();
            plotsWebBrowser.MenuHandler = new CustomMenuHandler();
            plotsWebBrowser.Address = AppDomain.CurrentDomain.BaseDirectory + "Views\\Web\\Plots\\index.html?port=" + Common.Rdevice_webSocketPort;
            PlotsViewModel plotsViewModel =  (PlotsViewModel)this.DataContext;
            plotsViewModel.PlotsWebBrowser = plotsWebBrowser;
            // Page script reaches CallbackForJs, built on the view model and Common.GlobalHistory,
            // under the name CefSharpObject.
            plotsViewModel.PlotsWebBrowser.JavascriptObjectRepository.Register("CefSharpObject", new CallbackForJs(plotsViewModel,Common.GlobalHistory));
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        void NotificationMessageReceived(NotificationMessage msg)
        {
            if (msg.Notification == "Rwebserver_init")
            {
                // Dispatcher.Invoke runs the update on the UI thread, since the message may come
                // from another thread; if the page cannot run script yet, nothing happens.
                this.Dispatcher.Invoke(new Action(() => {
                    if (plotsWebBrowser.Address == null) plotsWebBrowser.Address = AppDomain.CurrentDomain.BaseDirectory + "Views\\Web\\Plots\\index.html?port=" + Common.Rdevice_webSocketPort;
                    else if (plotsWebBrowser.CanExecuteJavascriptInMainFrame) plotsWebBrowser.EvaluateScriptAsync("restartWebsocket('" + Common.Rdevice_webSocketPort + "')");
                }));
            }
        }
    }
}
