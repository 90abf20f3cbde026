/*
 * Backs a help view that shows the local HTML help documents in a CefSharp browser. Address
 * resolves the docs index against the application base directory, and each command receives the
 * browser control itself as its parameter. Back and forward delegate to that browser's own
 * navigation commands. Opening in a tab builds a second browser at the same page and shows it in
 * an 800 by 600 dialog on the UI thread.
 */
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Services;
using DravoLio.Utilities.Handlers;
using DravoLio.Views.Pojo;
using NGettext;
using System;
using Telerik.Windows.Controls;

namespace DravoLio.ViewModels
{
    public class HelpViewModel : ViewModelBase
    {
        /// <summary>
        /// Appended directly after AppDomain.CurrentDomain.BaseDirectory in Address with no
        /// separator inserted, so the path carries no leading backslash.
        /// </summary>
        private const string ADDRESS_FILE_PATH = @"Views\Web\Help\docs\index.html";

        private readonly IHelpService _helpService;

        public HelpViewModel(IHelpService helpService)
        {
            _helpService = helpService;

            InitCommands();
        }

        public string Address
        {
            get
            {
                var result = AppDomain.CurrentDomain.BaseDirectory + ADDRESS_FILE_PATH;
                return result;
            }
        }

        public RelayCommand<object> PreviousCommand { get; set; }

        public RelayCommand<object> NextCommand { get; set; }

        public RelayCommand<object> OpenTabBrowserCommand { get; set; }

        private void InitCommands()
        {
            PreviousCommand = new RelayCommand<object>(x => PreviousHandler(x));
            NextCommand = new RelayCommand<object>(x => NextHandler(x));
            OpenTabBrowserCommand = new RelayCommand<object>(x => OpenTabBrowserHandler(x));
        }

        private void PreviousHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            browser.BackCommand.Execute(browser);
        }

        private void NextHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            browser.ForwardCommand.Execute(browser);
        }

        private void OpenTabBrowserHandler(object args)
        {
            var fromBrowser = args as ChromiumWebBrowser;
            // WPF controls and windows must be created on the UI thread, so the new browser and
            // its dialog are both built inside the dispatcher call.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // The copy opens the page the source browser currently shows rather than the index
                // file, so navigation already done in the help pane carries into the new window.
                var toBrowser = new ChromiumWebBrowser(fromBrowser.Address)
                {
                    MenuHandler = new MenuHandler()
                };
                var dialogWindow = new DialogWindow
                {
                    WindowHeader = NGettext.Wpf.Translation._("帮助文档"),
                    WindowHeight = 600d,
                    WindowWidth = 800d,
                    WindowContent = toBrowser
                };
                OpenWindow(dialogWindow);
            });
        }
    }
}
