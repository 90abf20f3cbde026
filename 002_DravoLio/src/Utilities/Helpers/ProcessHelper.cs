using System.Diagnostics;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Opens files, folders and web addresses through the Windows shell, the way a double click in
    /// Explorer would.
    /// </summary>
    public class ProcessHelper
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Opens a file with its associated program, a folder in Explorer, or a URL in the default
        /// browser. Start errors (Win32Exception, FileNotFoundException, ObjectDisposedException,
        /// InvalidOperationException for an empty path) reach the caller.
        /// </summary>
        /// <param name="path">File, folder or URL to open.</param>
        public static void Start(string path)
        {
            _logger.Debug("打开: " + path);
            ProcessStartInfo info = new ProcessStartInfo(path);
            info.UseShellExecute = true;
            using (Process.Start(info))
            {
            }
        }

        /// <summary>
        /// Starts a program with one argument, such as DravoLio.exe with a project path. The argument
        /// is quoted, so a path with spaces arrives as a single argument. Start errors reach the
        /// caller.
        /// </summary>
        /// <param name="fileName">Program to start.</param>
        /// <param name="argument">Argument passed to the program.</param>
        public static void Start(string fileName, string argument)
        {
            argument = "\"" + argument + "\"";
            _logger.Debug("启动: " + fileName + " " + argument);
            ProcessStartInfo info = new ProcessStartInfo(fileName, argument);
            info.UseShellExecute = true;
            using (Process.Start(info))
            {
            }
        }
    }
}
