using System;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using NGettext.Wpf;
using NLog;
using Telerik.Windows.Controls;

namespace DravoLio.Utilities.Exceptions
{
    /// <summary>
    /// Reports an exception that a caller has caught: it is logged and its message is shown to
    /// the user on the UI thread.
    /// </summary>
    public class ExceptionHandler
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public static void Handling(Exception exception)
        {
            _logger.Error(exception);
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                RadWindow.Alert(new DialogParameters
                {
                    Header = Translation._("错误"),
                    Content = exception.Message,
                    OkButtonContent = Translation._("确定"),
                    WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style,
                    ContentStyle = Application.Current.Resources["AlertContentStyle"] as Style
                });
            });
        }
    }
}
