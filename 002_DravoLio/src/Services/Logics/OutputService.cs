/*
 * Implements IOutputService with no members besides its class logger.
 */
namespace DravoLio.Services.Logics
{
    public class OutputService : IOutputService
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public OutputService()
        {
           
        }
    }
}
