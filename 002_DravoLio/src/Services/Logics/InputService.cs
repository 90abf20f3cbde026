/*
 * Forwards existence and already-opened checks on a file path to FileHelper and returns its
 * answers unchanged, holding no state of its own.
 */
namespace DravoLio.Services.Logics
{
    public class InputService : IInputService
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public InputService()
        {
              
        }

        public bool CheckExistFile(string path)
        {
            return Utilities.Helpers.FileHelper.FileExists(path);
        }

        public bool CheckFileHasAlreadyOpened(string path)
        {
            return Utilities.Helpers.FileHelper.CheckFileHasAlreadyOpened(path);
        }
    }
}
