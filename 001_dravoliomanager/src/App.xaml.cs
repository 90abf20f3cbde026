using System;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;
using GalaSoft.MvvmLight.Threading;
using dravolio_manager.Manager;
using dravolio_manager.Utility;

namespace dravolio_manager
{
    public partial class App : Application
    {
        /// <summary>
        /// Captures the UI dispatcher, starts Cef for the user-center browser and registers the
        /// translation domain before any Translation._ call.
        /// </summary>
        public App()
        {
            DispatcherHelper.Initialize();

            var settings = new CefSettings();
            settings.LogSeverity = LogSeverity.Disable;
            Cef.Initialize(settings);

            NGettext.Wpf.CompositionRoot.Compose("dravolio-manager", null);
        }

        /// <summary>
        /// The studio starts the manager from its own folder, with no argument or with
        /// "ReadyToUpdate" (or "ReadyToModule"). The user config is read before the window binds to
        /// Locator.UserCenter, whose constructor reads it once; the server requests then run off the
        /// UI thread and Complete fills the lists and opens the panel the argument names.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Commons.StartupArgs = e.Args;
            Commons.AppDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');

            StateManager.Instance.ConnectServer();
            StateManager.Instance.InitConfig();

            MainWindow = new MainWindow();
            MainWindow.Show();

            Task.Run(() =>
            {
                StateManager.Instance.LoginComplete();
                StateManager.Instance.GetModules();
                StateManager.Instance.GetUpdateInfos();
                StateManager.Instance.Complete();
            });
        }
    }
}
