/*
 * Sets up the whole process and then routes the first launch. The constructor registers global
 * exception handlers and initializes the dispatcher helper, the embedded Chromium engine, NLog's
 * file path, Telerik's automation and touch settings, and the translation domain. On startup the
 * app shows a loading window and subscribes to power-mode changes. On a first install it prepares
 * the global environment and opens the setup wizard. Otherwise it opens the project given on the
 * command line, or the global one, starts the engines, and shows the main window if the
 * environment reports Complete.
 */
using System;
using System.Globalization;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using GalaSoft.MvvmLight.Threading;
using CefSharp.Wpf;
using CefSharp;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using System.Windows;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Input.Touch;
using DravoLio.Managers;
using DravoLio.ViewModels;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Win32;

namespace DravoLio
{
    public partial class App : Application
    {
        public App()
        {
            // These handlers are registered first, so exceptions raised by the CEF, NLog and
            // translation setup below also reach them.
            AppDomain.CurrentDomain.UnhandledException += DravoLio.Utilities.Exceptions.AppException.UnhandledException;
            System.Windows.Application.Current.DispatcherUnhandledException += DravoLio.Utilities.Exceptions.AppException.DispatcherUnhandledExpception;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += DravoLio.Utilities.Exceptions.AppException.UnobservedTaskException;

            // This captures the current thread's dispatcher, so it must run on the UI thread
            // before Application_Startup uses DispatcherHelper.UIDispatcher.
            DispatcherHelper.Initialize();

            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            var settings = new CefSettings();
            settings.LogSeverity = LogSeverity.Disable;
            settings.CefCommandLineArgs.Add("--disable-gpu-shader-disk-cache", "0");

            // Cef.Initialize may run only once per process, so every CEF setting must be in place
            // before this call.
            Cef.Initialize(settings);

            //init NLog configuration
            string logTimelyDirPath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\Logs";

            // If no target is named log_file, the lookup gives null and the configured file name
            // stays unchanged.
            var target = (FileTarget)LogManager.Configuration.FindTargetByName("log_file");
            if (target != null)
            {
                // This gives one folder per day under Logs, with one file per level named after
                // it, such as Error.log.
                target.FileName = logTimelyDirPath + "/${shortdate}/${level:uppercase=false}.log";
            }
            //isable type of accessibility
            AutomationManager.AutomationMode = AutomationMode.Disabled;
            //Disable touchscreen capabilities
            TouchManager.IsTouchEnabled = false;

            // Registers the "dravolio-studio" translation domain. It must run before any Translation._
            // call in startup.
            NGettext.Wpf.CompositionRoot.Compose("dravolio-studio", null);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // SystemEvents is static, so this handler stays attached for the life of the process.
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            base.OnStartup(e);
            Application_Startup(null, e);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The as-cast gives null when the window's DataContext is not a LoadViewModel, and the
            // later LoadMessage assignments depend on it.
            LoadWindow loadWindow = new LoadWindow();
            LoadViewModel loadModel = loadWindow.DataContext as LoadViewModel;
            this.MainWindow = loadWindow;
            loadWindow.Show();
            EnvironmentManager.IsFirstStart = true;
            if (EnvironmentManager.IsFirstInstall)
            {
                string path = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\global\\global.masproj";
                EnvironmentManager.InitMode(EnvironmentMode.Global, path);
                EnvironmentManager.InitTheme();
                EnvironmentManager.InitConfigFile();
                loadModel.LoadMessage = NGettext.Wpf.Translation._("启动配置助手...");
                // Startup already runs on the UI thread, so Invoke runs this delegate at once. The
                // wizard opens before the load window closes.
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    WizardWindow wizard = new WizardWindow();
                    wizard.Show();
                    loadWindow.Close();
                });
            }
            else
            {
                try
                {
                    string path = string.Empty;
                    // For example, "D:\p\a.masproj" opens that project, while no argument or
                    // "a.txt" falls back to the global project. EndsWith is case-sensitive, so
                    // "A.MASPROJ" also falls back.
                    if (e.Args.Length != 0 && e.Args[0].EndsWith(".masproj"))
                    {
                        path = e.Args[0];
                        EnvironmentManager.InitMode(EnvironmentMode.Project, path);
                    }
                    else
                    {
                        path = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\global\\global.masproj";
                        EnvironmentManager.InitMode(EnvironmentMode.Global, path);
                    }

                    loadModel.LoadMessage = NGettext.Wpf.Translation._("正在启动算法引擎...");

                    // The steps run in this order, and an exception at any step skips all later
                    // ones and goes to the handlers below. Startup then continues past the try
                    // block.
                    EnvironmentManager.InitConfigFile();
                    EnvironmentManager.UpdateConfigFile();
                    EnvironmentManager.InitTheme();
                    EnvironmentManager.InitEbtTimer();
                    EnvironmentManager.StartEbt();
                    EnvironmentManager.InitAlgorithm();
                    EnvironmentManager.InitOthers();
                }
                catch (Utilities.Exceptions.EnvironmentSetttingException exception)
                {
                    DravoLio.Utilities.Exceptions.ExceptionHandler.Handling(exception);
                }
                catch (Exception exception)
                {
                    DravoLio.Utilities.Exceptions.ExceptionHandler.Handling(exception);
                }

                // The message is cleared, then one line is appended for each enabled algorithm.
                // With both enabled it holds a PK line and then a BE line, each ending in a
                // newline.
                loadModel.LoadMessage = "";

                if (Common.PkEnabled)
                    loadModel.LoadMessage += string.Format(NGettext.Wpf.Translation._("{0} 算法加载成功...{1}"), "PK", Environment.NewLine);
                if (Common.BeEnabled)
                    loadModel.LoadMessage += string.Format(NGettext.Wpf.Translation._("{0} 算法加载成功...{1}"), "BE", Environment.NewLine);

                // Only a Complete environment opens the main window. Otherwise the loading window
                // just closes.
                if (EnvironmentManager.State == EnvironmentManager.EnvironmentState.Complete)
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(EnvironmentManager.DravolioEnvironment.CurrrentLanguage);
                    NGettext.Wpf.ChangeCultureCommand setCulture = new NGettext.Wpf.ChangeCultureCommand();
                    // Any language other than "zh-CN" switches the translations to "en-US". For
                    // example, "fr-FR" gets English texts while CurrentUICulture stays fr-FR.
                    if (EnvironmentManager.DravolioEnvironment.CurrrentLanguage != "zh-CN")
                    {
                        setCulture.Execute("en-US");
                    }
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        MainWindow dialog = new MainWindow();
                        dialog.Content = new Views.Content();
                        //设备分辨率
                        double sheight = SystemParameters.WorkArea.Height;
                        double swidth = SystemParameters.WorkArea.Width;

                        // Both work-area dimensions must fit. A 1920×1040 area sizes the window to
                        // it and maximizes it, while a 2560×1400 area keeps the window's own size.
                        if (swidth <= 1920 && sheight <= 1080)
                        {
                            dialog.Width = swidth;
                            dialog.Height = sheight;
                            dialog.WindowState = WindowState.Maximized;
                        }

                        dialog.Show();
                        loadWindow.Close();
                    });
                }
                else
                {
                    loadWindow.Close();
                }
            }
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // The lowercased mode name becomes the path, so Suspend sends "/suspend" and Resume
            // sends "/resume". The response is not used.
            HttpWebHelper.GetRequest(BackgroundServiceManager.GetUrl("/" + e.Mode.ToString().ToLower()));
        }
    }
}
