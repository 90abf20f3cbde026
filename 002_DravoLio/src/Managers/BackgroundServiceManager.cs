/*
 * Static entry point that forwards Start, Restart and Dispose to a background service chosen by
 * name. Only the name "ebt" is recognized, and it resolves to the shared EbtSingleton. GetUrl
 * builds a loopback HTTP address on that service's port, so asking for a URL also creates the
 * singleton.
 */
using DravoLio.Models.BackgroundService;

namespace DravoLio.Managers
{
    public class BackgroundServiceManager
    {
        private static IBackgroundService _serviceIntance;

        /// <summary>
        /// Any other name returns the cached field unchanged, which stays null until "ebt" has been
        /// requested once.
        /// </summary>
        private static IBackgroundService GetServiceInstance(string serviceName)
        {
            if (serviceName.Equals("ebt"))
            {
                _serviceIntance = EbtSingleton.Instance();
            }
            return _serviceIntance;
        }
        public static string GetUrl(string url)
        {
            return "http://127.0.0.1:" + GetServiceInstance("ebt").Port() + url;
        }
        public static void Start(string serviceName)
        {
            if (serviceName.Equals("ebt"))
                GetServiceInstance("ebt").Start();
        }
        public static void Restart(string serviceName)
        {
            if (serviceName.Equals("ebt"))
                GetServiceInstance("ebt").Restart();
        }
        public static void Dispose(string serviceName)
        {
            if (serviceName.Equals("ebt"))
                GetServiceInstance("ebt").Dispose();
        }
    }
}
