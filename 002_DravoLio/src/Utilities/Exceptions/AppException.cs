using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using DravoLio.Views;
using GalaSoft.MvvmLight.Threading;
using NLog;

namespace DravoLio.Utilities.Exceptions
{
    /// <summary>
    /// Last-chance handlers that App wires for unhandled exceptions of the application domain,
    /// the UI dispatcher and unobserved tasks: each is logged and shown in the error report.
    /// </summary>
    public class AppException
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                ShowErrorReport(exception);
            }
        }

        /// <summary>
        /// The exception is reported and marked handled, so the studio keeps running.
        /// </summary>
        public static void DispatcherUnhandledExpception(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ShowErrorReport(e.Exception);
            e.Handled = true;
        }

        public static void UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            ShowErrorReport(e.Exception);
            e.SetObserved();
        }

        private static void ShowErrorReport(Exception exception)
        {
            _logger.Error(exception);
            DispatcherHelper.UIDispatcher.Invoke(() => new ErrorReport(exception).ShowDialog());
        }
    }
}
