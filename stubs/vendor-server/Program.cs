// Stands in here for the vendor's web server that the manager (001_dravoliomanager) calls; written
// for this project from the manager's requests, not the vendor's code. It answers each request_method
// from the JSON file of the same name beside it, and always refuses a licence (get_license).

using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    public static class Program
    {
        /// <summary>The request methods answered from a file &lt;method&gt;.json beside the program.</summary>
        private static readonly string[] FileMethods = { "get_remote_version_info", "get_module_info", "update_dravolio", "get_user_agreement" };

        /// <param name="args">Optional listener prefix; default http://127.0.0.1:8765/.</param>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8765/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("vendor-server stand-in listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                string reply;
                try
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        reply = Answer((string)JObject.Parse(reader.ReadToEnd())["params"]["request_method"]);
                    }
                    if (reply == null)
                    {
                        status = 404;
                        reply = "{\"error\":\"unknown request_method\"}";
                    }
                }
                catch (Exception e)
                {
                    status = 400;
                    reply = new JObject { ["error"] = e.Message }.ToString();
                }
                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>The reply to one request method, or null for a method it does not know.</summary>
        private static string Answer(string method)
        {
            if (method == "get_license")
            {
                // A licence server stand-in issues no licence.
                return new JObject
                {
                    ["result"] = new JObject { ["status"] = 1, ["message"] = "The stand-in server issues no licence." }
                }.ToString();
            }
            if (Array.IndexOf(FileMethods, method) < 0)
            {
                return null;
            }
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, method + ".json"), Encoding.UTF8);
        }
    }
}
