/*
 * View model for a popup window that shows plots in a Chromium browser, sharing its plot history
 * with the global history list. It waits for a messenger notification that carries the popup's
 * browser, binds a JavaScript callback object to it once, then on the UI thread asks the page to
 * load the selected plot path and show the plots. When the popup closes, it broadcasts a reload
 * request, refreshes the main plots browser and lets the window close.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using CefSharp.Wpf;
using System.Collections;
using NLog;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using Kveer.XmlRPC;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using CefSharp;
using Microsoft.WindowsAPICodePack.Dialogs;
using Telerik.Windows.Data;
using DravoLio.Utilities.Commons;

namespace DravoLio.ViewModels
{
    public class PopupPlotsViewModel : ViewModelBase
    {

        #region Fields
        private ChromiumWebBrowser _popupPlotWebBrowser;
        #endregion

        #region Ctor
        public PopupPlotsViewModel()
        {
            // Enables saving on the shared Plots state each time a popup view model is created.
            Plots.SavePlotEnabled = true;
            //invoke when preview the window with plot closed
            PreviewClosedCommand = new RelayCommand<object>((x) => {
                PreviewClosedHandler(x);
            });

            PlotHistroy = Common.GlobalHistory;
            // The handler gets every browser notification, so it filters them by their
            // notification text.
            Messenger.Default.Register<NotificationMessage<ChromiumWebBrowser>>(this, NotificationMessageReceived);
        }

        public void ValidateButtonEnabled(int index, int length)
        {
            Plots.ValidateButtonEnabled(index, length);
        }
        #endregion

        #region Properties
        public ArrayList PlotHistroy { get; set; }

        public ChromiumWebBrowser PopupPlotWebBrowser
        {
            get { return _popupPlotWebBrowser; }
            set
            {
                _popupPlotWebBrowser = value;
            }
        }

        public RelayCommand<object> PreviewClosedCommand { get; set; }
        #endregion

        #region Private Methods

        private void NotificationMessageReceived(NotificationMessage<ChromiumWebBrowser> msg)
        {
            if (msg.Notification == "PopupWebBrowser")
            {
                PopupPlotWebBrowser = msg.Content;
                // Binding only when the name is not yet bound keeps a repeated notification for
                // the same browser from registering it twice.
                if(!PopupPlotWebBrowser.JavascriptObjectRepository.IsBound("CefSharpObject"))
                {
                    PopupPlotWebBrowser.JavascriptObjectRepository.Register("CefSharpObject", new CallbackForJsPopup(this, Common.GlobalHistory));
                }

                Task.Run(() => {
                    // Access UIDispatcher
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        string plotPath = Common.SelectedPlotPath;
                        // With no selected path, no script runs and the popup shows no plots.
                        if (!String.IsNullOrEmpty(plotPath))
                        {
                            // The escaping keeps the path inside the JavaScript string, e.g.
                            // C:\p\a'b becomes insertPlots('C:/p/a\'b'); both scripts wait for
                            // page load and run in this order.
                            PopupPlotWebBrowser.ExecuteScriptAsyncWhenPageLoaded("insertPlots('" + plotPath.Replace("\\", "/").Replace("'", "\\'") + "')");
                            PopupPlotWebBrowser.ExecuteScriptAsyncWhenPageLoaded("showPlotsByIndex()");
                        }
                    });
                });
 
            }
        }


        private void PreviewClosedHandler(Object args)
        {
            Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(
                 this,
                 "",
                 "ReloadWebBrowser"));
            var eventArgs = args as WindowPreviewClosedEventArgs;
            Plots.PlotsWebBrowser.EvaluateScriptAsync("showPlotsByIndex()");
            // Clearing Cancel lets the popup window finish closing.
            eventArgs.Cancel = false;
        }
        #endregion

    }
}
