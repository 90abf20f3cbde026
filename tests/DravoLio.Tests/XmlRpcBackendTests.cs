/*
 * Tests how XmlRpcHandler's utils proxy encodes calls and reads replies, against a listener that
 * answers exactly one request per test with the text in _reply. SetUp picks a free loopback port,
 * stores it in Common.EbtPort and starts that listener on a background task. The task records the
 * method name and argument texts before replying. Each test then sets _reply, makes one call, and
 * checks what was sent and how the result was read; TearDown closes the listener.
 */
using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using NUnit.Framework;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DravoLio.Tests
{
    /// <summary>
    /// The studio's backend proxies (XmlRpcHandler) against a small XML-RPC server on
    /// 127.0.0.1 at Common.EbtPort.
    /// </summary>
    [TestFixture]
    public class XmlRpcBackendTests
    {
        private HttpListener _listener;
        /// <summary>
        /// Read by the server task only after a request arrives, so each test can assign it before
        /// calling the proxy even though SetUp has already started the task.
        /// </summary>
        private string _reply;
        private string _method;
        /// <summary>
        /// Holds only the text of each parameter's value, so a struct or array argument would
        /// appear flattened into one string.
        /// </summary>
        private string[] _arguments;

        [SetUp]
        public void SetUp()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Common.EbtPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + Common.EbtPort + "/");
            _listener.Start();
            // Serves a single request and then ends, so nothing accepts a second call made in the
            // same test.
            Task.Run(() =>
            {
                HttpListenerContext context = _listener.GetContext();
                XDocument call = XDocument.Load(context.Request.InputStream);
                // Set before the response is written, so these hold the call's values once the
                // proxy call has returned.
                _method = call.Root.Element("methodName").Value;
                _arguments = call.Root.Element("params").Elements("param").Select(p => p.Element("value").Value).ToArray();
                byte[] body = Encoding.UTF8.GetBytes(_reply);
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
        }

        [TearDown]
        public void TearDown()
        {
            _listener.Close();
        }

        /// <summary>
        /// Builds a status struct whose message is a nested struct keyed by en_US, the shape
        /// NonZeroStatusFailsAndCarriesTheMessage reads back.
        /// </summary>
        private static string StatusReply(int status, string message)
        {
            return "<?xml version=\"1.0\"?><methodResponse><params><param><value><struct>"
                + "<member><name>status</name><value><int>" + status + "</int></value></member>"
                + "<member><name>message</name><value><struct><member><name>en_US</name><value><string>" + message + "</string></value></member></struct></value></member>"
                + "</struct></value></param></params></methodResponse>";
        }

        [Test]
        public void UpgradeReachesTheUtilsRouteAndStatusZeroIsSuccess()
        {
            _reply = StatusReply(0, "");

            XmlRpcStruct result = XmlRpcHandler.GetUtilsProxy().UpgradeMasproj(@"C:\study\study.masproj");

            Assert.AreEqual("upgrade_masproj", _method);
            CollectionAssert.AreEqual(new[] { @"C:\study\study.masproj" }, _arguments);
            // Status 0 is what ValidateXmlRpcResult counts as success here.
            Assert.IsTrue(XmlRpcHandler.ValidateXmlRpcResult(result));
        }

        [Test]
        public void NonZeroStatusFailsAndCarriesTheMessage()
        {
            _reply = StatusReply(2, "project too new");

            XmlRpcStruct result = XmlRpcHandler.GetUtilsProxy().UpgradeMasproj("p.masproj");

            Assert.IsFalse(XmlRpcHandler.ValidateXmlRpcResult(result));
            // The nested message struct comes back as an XmlRpcStruct, so it is indexed twice.
            Assert.AreEqual("project too new", ((XmlRpcStruct)result["message"])["en_US"]);
        }

        [Test]
        public void AFaultIsRaised()
        {
            _reply = "<?xml version=\"1.0\"?><methodResponse><fault><value><struct>"
                + "<member><name>faultCode</name><value><int>1</int></value></member>"
                + "<member><name>faultString</name><value><string>no such unit</string></value></member>"
                + "</struct></value></fault></methodResponse>";

            // A methodResponse holding a fault element surfaces as an XmlRpcFaultException from
            // the proxy instead of a returned struct. Its FaultString carries the server's
            // faultString text.
            XmlRpcFaultException fault = Assert.Throws<XmlRpcFaultException>(() => XmlRpcHandler.GetUtilsProxy().CheckUnit("mg/L"));
            Assert.AreEqual("unit_check", _method);
            Assert.AreEqual("no such unit", fault.FaultString);
        }
    }
}
