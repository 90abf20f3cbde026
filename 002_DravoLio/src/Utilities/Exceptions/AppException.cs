using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DravoLio.Utilities.Exceptions
{
    /// <summary>
    /// Last-chance handlers that App wires for unhandled exceptions of the application domain,
    /// the UI dispatcher and unobserved tasks.
    /// </summary>
    public class AppException
    {
        public static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                ExceptionHandler.Handling(exception);
            }
        }

        /// <summary>
        /// The exception is reported and marked handled, so the studio keeps running.
        /// </summary>
        public static void DispatcherUnhandledExpception(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ExceptionHandler.Handling(e.Exception);
            e.Handled = true;
        }

        public static void UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            ExceptionHandler.Handling(e.Exception);
            e.SetObserved();
        }
    }
}
