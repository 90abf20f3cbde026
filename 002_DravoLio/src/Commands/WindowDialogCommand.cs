/*
 * Provides two lazily created static relay commands. One shows its parameter as the content of a
 * fixed-size modal Telerik window centered on the application's main window. The other shows its
 * parameter in a Telerik alert.
 */
using Telerik.Windows.Controls;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;

namespace DravoLio.Commands
{
    class WindowDialogCommand
    {
        private static RelayCommand<object> _openWindowCommand;
        /// <summary>
        /// 打开一个WindowDialog
        /// </summary>
        public static RelayCommand<object> OpenWindowCommand
        {
            get
            {
                // The command is created on the first read and the same instance is returned on
                // every later read.
                if (_openWindowCommand == null)
                {
                    _openWindowCommand = new RelayCommand<object>((x) =>
                    {
                        OpenWindowHandler(x);
                    });
                }
                return _openWindowCommand;
            }

        }
        private static RelayCommand<object> _openAlertCommand;
        /// <summary>
        /// 打开一个AlertDialog
        /// </summary>
        public static RelayCommand<object> OpenAlertCommand
        {
            get
            {
                if (_openAlertCommand == null)
                {
                    _openAlertCommand = new RelayCommand<object>((x) =>
                    {
                        OpenAlertHandler(x);
                    });
                }
                return _openAlertCommand;
            }
        }
        private static void OpenWindowHandler(object args)
        {
            RadWindow window = new RadWindow();
            window.Header = "";
            window.Owner = Application.Current.MainWindow;
            // CenterOwner positions the window relative to Owner, which is whatever window is the
            // application's MainWindow when the command runs.
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Height = 600;
            window.Width = 800;
            window.HideMinimizeButton = true;
            window.HideMaximizeButton = true;
            window.ResizeMode = ResizeMode.NoResize;
            window.Content = args;
            // ShowDialog blocks until the window closes, so the command's execution returns only
            // then.
            window.ShowDialog();
        }
        private static void OpenAlertHandler(object args)
        {
            // The parameter itself is passed as the alert's content.
            RadWindow.Alert(args);
        }
    }
}
