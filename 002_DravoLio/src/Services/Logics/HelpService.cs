/*
 * Implements IHelpService with a parameterless constructor and a class logger, and defines no help
 * behaviour itself.
 */
using NLog;

namespace DravoLio.Services.Logics
{
    public class HelpService : IHelpService
    {
        #region property

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region constructor
        public HelpService()
        {
        }

        #endregion
    }
}
