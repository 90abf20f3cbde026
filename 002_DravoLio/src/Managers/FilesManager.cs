/*
 * Holds only a static class logger and an empty constructor.
 */
using NLog;

namespace DravoLio.Managers
{
    public class FilesManager
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        public FilesManager()
        {
        }
    }
}
