using DravoLio.Managers;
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

                Assert.That(url, Does.Match(@"^http://127\.0\.0\.1:\d+/keep-alive$"));
                Assert.AreNotEqual("http://127.0.0.1:5001/keep-alive", url);
            }
            finally
            {
                busy.Stop();
            }
        }
    }
}
