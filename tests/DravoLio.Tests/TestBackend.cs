/*
 * Runs an in-process XML-RPC endpoint for tests. The constructor claims a free loopback port,
 * publishes it in the shared static Common.EbtPort, and starts a background loop. That loop parses
 * each methodCall into a Call, records it and answers with whatever Reply returns. Tests swap
 * Reply to script answers and read Calls or Trace afterwards, while the static helpers Ok,
 * Response and Struct build answer text and Member digs into struct arguments. Because the port
 * lives in one static field, the newest instance is the one that field points to; Dispose ends the
 * loop.
 */
using DravoLio.Utilities.Commons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DravoLio.Tests
{
    /// <summary>
    /// A small XML-RPC server on 127.0.0.1 at Common.EbtPort that records every call and answers
    /// it through Reply. A null answer is an HTTP 404 "NOT FOUND", as the backend gives for a
    /// workflow object it does not hold.
    /// </summary>
    internal sealed class TestBackend : IDisposable
    {
        /// <summary>
        /// One recorded request: the URL path, the methodName and each param's value element. The
        /// params stay as XML so struct and array arguments can still be read with Member.
        /// </summary>
        internal sealed class Call
        {
            public string Path;
            public string Method;
            public XElement[] Params;

            /// <summary>
            /// Returns the concatenated text inside the parameter's value element, so
            /// &lt;value&gt;&lt;string&gt;abc&lt;/string&gt;&lt;/value&gt; gives "abc"; an index
            /// past the last parameter throws.
            /// </summary>
            public string Text(int index)
            {
                return Params[index].Value;
            }
        }

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Appended from the Serve thread and read from the test thread, so every access goes
        /// through lock (Calls), as Trace does.
        /// </summary>
        public readonly List<Call> Calls = new List<Call>();

        /// <summary>
        /// Runs per call on the Serve thread. The default answers every call with a struct holding
        /// only status 0; returning null sends a 404 instead.
        /// </summary>
        public Func<Call, string> Reply = call => Ok();

        public TestBackend()
        {
            // Binding to port 0 lets the OS pick an unused port, and the probe is then stopped so
            // HttpListener can take that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Common.EbtPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + Common.EbtPort + "/");
            _listener.Start();
            Task.Run(() => Serve());
        }

        private void Serve()
        {
            // Requests are handled one at a time on this single thread, so a Reply that blocks
            // delays every later call.
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // Close in Dispose makes the blocked GetContext throw, which ends the loop
                    // here.
                    return;
                }
                XDocument document = XDocument.Load(context.Request.InputStream);
                Call call = new Call
                {
                    Path = context.Request.Url.AbsolutePath,
                    Method = document.Root.Element("methodName").Value,
                    Params = document.Root.Element("params").Elements("param").Select(p => p.Element("value")).ToArray()
                };
                // The call is recorded before Reply runs, so a Reply that reads Calls already sees
                // it.
                lock (Calls)
                {
                    Calls.Add(call);
                }
                string reply = Reply(call);
                if (reply == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.StatusDescription = "NOT FOUND";
                }
                else
                {
                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    context.Response.ContentType = "text/xml";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                // Finishes the response in both branches, the empty 404 and the XML body.
                context.Response.Close();
            }
        }

        /// <summary>Path and method of each call so far, e.g. "/env/wf update".</summary>
        public string[] Trace()
        {
            lock (Calls)
            {
                return Calls.Select(c => c.Path + " " + c.Method).ToArray();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>A methodResponse holding a struct with status 0 and the given members.</summary>
        public static string Ok(params object[] nameValuePairs)
        {
            // Puts status 0 ahead of the caller's pairs, so Ok("id", 5) yields a struct with
            // members status 0 and id 5.
            return Response(Struct(new object[] { "status", 0 }.Concat(nameValuePairs).ToArray()));
        }

        /// <summary>A methodResponse holding one value (string, int, bool, struct or array).</summary>
        public static string Response(object value)
        {
            return "<?xml version=\"1.0\"?><methodResponse><params><param>" + Value(value) + "</param></params></methodResponse>";
        }

        /// <summary>A struct from name, value, name, value, ...</summary>
        public static Hashtable Struct(params object[] nameValuePairs)
        {
            Hashtable result = new Hashtable();
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                // Pairs are read two at a time, so the argument count must be even; a repeated
                // name makes Hashtable.Add throw.
                result.Add(nameValuePairs[i], nameValuePairs[i + 1]);
            }
            return result;
        }

        private static string Value(object value)
        {
            // The string test must come before the sequence fallback at the end, because a string
            // is itself enumerable and would otherwise become an array of chars.
            if (value is string)
            {
                return "<value><string>" + SecurityElement.Escape((string)value) + "</string></value>";
            }
            if (value is int)
            {
                return "<value><int>" + value + "</int></value>";
            }
            if (value is bool)
            {
                // XML-RPC booleans are written as 1 or 0.
                return "<value><boolean>" + ((bool)value ? 1 : 0) + "</boolean></value>";
            }
            if (value is Hashtable)
            {
                StringBuilder members = new StringBuilder();
                // Hashtable enumeration does not follow insertion order, so members may come out
                // in any order; XML-RPC struct members are looked up by name.
                foreach (DictionaryEntry entry in (Hashtable)value)
                {
                    members.Append("<member><name>" + entry.Key + "</name>" + Value(entry.Value) + "</member>");
                }
                return "<value><struct>" + members + "</struct></value>";
            }
            // Any other value is treated as a sequence and each element is converted recursively,
            // so new object[] { 1, "a" } becomes an array holding an int and a string.
            return "<value><array><data>" + string.Concat(((IEnumerable)value).Cast<object>().Select(Value)) + "</data></array></value>";
        }

        /// <summary>The value of a member of a struct value sent to the server, or null.</summary>
        public static XElement Member(XElement structValue, string name)
        {
            // Takes the first member with that name; yields null when structValue holds no struct
            // or no member has the name.
            XElement member = structValue.Element("struct")?.Elements("member").FirstOrDefault(m => m.Element("name").Value == name);
            return member?.Element("value");
        }
    }
}
