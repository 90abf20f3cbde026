using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using NUnit.Framework;
using System.Net;
using System.Net.Sockets;

namespace DravoLio.Tests
{
    /// <summary>
    /// The backend's address: the first port from 5001 that no listener holds.
    /// </summary>
    [TestFixture]
    public class BackgroundServiceTests
    {
        [Test]
        public void BackendUrlSkipsABusyPort()
        {
            TcpListener busy = new TcpListener(IPAddress.Loopback, 5001);
            busy.Start();
            try
            {
                string url = BackgroundServiceManager.GetUrl("/keep-alive");

                Assert.AreNotEqual(5001, Common.EbtPort);
                Assert.AreEqual("http://127.0.0.1:" + Common.EbtPort + "/keep-alive", url);
            }
            finally
            {
                busy.Stop();
            }
        }
    }
}
