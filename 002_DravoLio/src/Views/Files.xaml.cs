/*
 * Code-behind for a view hosting a browser control. The constructor gives the browser a context
 * menu handler, passes it to the FilesViewModel held in DataContext, and subscribes to string
 * notifications through the default MvvmLight messenger. Those notifications then decide which
 * page the browser shows.
 */
using System;
using System.Windows.Controls;
using DravoLio.Utilities.Handlers;
using DravoLio.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace DravoLio.Views
{
    /// <summary>
    /// Files.xaml 的交互逻辑
    /// </summary>
    public partial class Files : UserControl
    {
        public Files()
        {
            InitializeComponent();
            filesWebBrowser.MenuHandler = new MenuHandler();
            ((FilesViewModel)this.DataContext).FileWebBrowser = filesWebBrowser;

            Messenger.Default.Register<NotificationMessage<string>>(this, NotificationMessageReceived);
        }

        void NotificationMessageReceived(NotificationMessage<string> msg)
        {
            if (msg.Notification == "RefreshLstPane")
            {
                // Reloads the bundled local Plots page from the application folder; the return
                // skips the check below.
                filesWebBrowser.Address = AppDomain.CurrentDomain.BaseDirectory + "Views\\Web\\Plots\\index.html";
                filesWebBrowser.UpdateLayout();
                return;
            }

            if (msg.Notification == "ShowModuleHtmlResult")
            {
                // Navigates to whatever address the sender put in Content; any other notification
                // text is ignored.
                filesWebBrowser.Address = msg.Content;
                filesWebBrowser.UpdateLayout();
            }
        }
    }
}
