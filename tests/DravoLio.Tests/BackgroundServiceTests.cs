using DravoLio.Managers;
using DravoLio.Models.BackgroundService;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using NUnit.Framework;
using System;
using System.Net;
using System.Net.Sockets;

namespace DravoLio.Tests
{
    /// <summary>
    /// The backend's address (the first port from 5001 that no listener holds, chosen once per
    /// process, hence the order) and the studio's start-up steps against the stand-in backend
    /// built into ebt\ beside the studio.
    /// </summary>
    [TestFixture]
    public class BackgroundServiceTests
    {
        [Test, Order(1)]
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

        /// <summary>
        /// What StartEbt, InitAlgorithm (LoadAlgorithmModule), the keep-alive timer, the version
        /// check of the main window and the shutdown do, in that order.
        /// </summary>
        [Test, Order(2)]
        public void StudioStartsTalksToAndStopsTheBackend()
        {
            BackgroundServiceManager.Start("ebt");
            try
            {
                // The singleton publishes its port to Common.EbtPort only once; other tests move it.
                Common.EbtPort = EbtSingleton.Instance().Port();
                string keepAlive = BackgroundServiceManager.GetUrl("/keep-alive");

                // InitAlgorithm (LoadAlgorithmModule) waits for check_env_is_active at /env, then
                // sets the studio's version at /utils. Its module part reads the entry assembly's
                // file version, which a test host lacks.
                XmlRpcHandler.IImportModuleRpcProxy proxy = XmlRpcHandler.GetImportModuleProxy();
                proxy.Url = $"http://127.0.0.1:{Common.EbtPort}/env";
                Assert.That(() =>
                {
                    try { return proxy.CheckEnvIsActive(); }
                    catch (Exception) { return false; }
                }, Is.True.After(30000, 300));
                proxy.Url = $"http://127.0.0.1:{Common.EbtPort}/utils";
                proxy.SetDravolioVersion(Common.DravolioVersion);

                // The keep-alive timer, three ticks: a live backend answers 200 every time.
                for (int tick = 0; tick < 3; tick++)
                    Assert.AreEqual(HttpStatusCode.OK, HttpWebHelper.GetRequest(keepAlive));
                // The main window's check: ebt\version.ini against Constants.LOCAL_EBT_VERSION, the
                // AssemblyConfiguration in Properties/AssemblyInfo.cs (not readable here, as Mono
                // then loads the WPF assembly of ThemeInfo).
                Assert.AreEqual("1.0.0", FileHelper.GetEbtVersion());

                BackgroundServiceManager.Dispose("ebt");
                Assert.That(() => HttpWebHelper.GetRequest(keepAlive), Is.Not.EqualTo(HttpStatusCode.OK).After(5000, 100));
            }
            finally
            {
                // Stops the backend if a step above failed; after a shutdown it only logs.
                BackgroundServiceManager.Dispose("ebt");
            }
        }
    }
}
