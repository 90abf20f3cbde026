// A plain stand-in for the vendor's analysis backend (ebt), written for this project; not the
// vendor's code. It computes no models: it only answers the studio's start-up, keep-alive,
// version and shutdown requests, and every XML-RPC method the studio declares, with a neutral
// reply of the declared type, so that the studio starts. Module import always fails (no licence
// is passed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Ebt
{
    /// <summary>
    /// Started as <c>ebt.exe "&lt;args&gt;" &lt;port&gt;</c>; the last argument is the port, the
    /// others are ignored. Serves HTTP on 127.0.0.1:&lt;port&gt; until POST /shutdown. A plain
    /// TCP listener rather than HttpListener: it needs no URL reservation on Windows, and it
    /// takes a POST without Content-Length, which the studio's shutdown request is under Mono.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0 || !int.TryParse(args[args.Length - 1], out int port))
            {
                Console.Error.WriteLine("usage: ebt.exe <args> <port>");
                return 1;
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("ebt stand-in listening on 127.0.0.1:" + port + " (computes no models)");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        /// <summary>One request per connection; the reply closes it.</summary>
        private static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string[] head = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] requestLine = head[0].Split(' ');
                    string method = requestLine[0];
                    string path = requestLine[1].Split('?')[0];
                    int length = 0;
                    foreach (string line in head)
                    {
                        int colon = line.IndexOf(':');
                        if (colon < 0) continue;
                        string name = line.Substring(0, colon).Trim().ToLowerInvariant();
                        string value = line.Substring(colon + 1).Trim();
                        if (name == "content-length")
                            length = int.Parse(value);
                        else if (name == "expect" && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                            Send(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n == 0) throw new EndOfStreamException("request body cut short");
                        read += n;
                    }

                    if (method == "GET" && path == "/keep-alive")
                        Reply(stream, "200 OK", "text/plain", "OK");
                    else if (method == "GET" && path == "/version")
                        Reply(stream, "200 OK", "text/plain", File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "version.ini").Trim());
                    else if (method == "POST" && path == "/shutdown")
                    {
                        Reply(stream, "200 OK", "text/plain", "Server shutting down");
                        client.Close();
                        Environment.Exit(0);
                    }
                    else if (method == "POST")
                        Reply(stream, "200 OK", "text/xml", XmlRpc.Answer(new MemoryStream(body), Dispatch));
                    else
                        Reply(stream, "404 Not Found", "text/plain", "Not found");
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>The request line and headers, up to the empty line.</summary>
        private static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0) throw new EndOfStreamException("request head cut short");
                head.Append((char)b);
            }
            return head.ToString();
        }

        /// <summary>
        /// The reply to one XML-RPC method, whatever the route: a route for new_obj/create_obj,
        /// true for check_env_is_active, "no task" for task_progress, a non-zero status for
        /// import_module_to_env, and status 0 for every other method the studio declares.
        /// </summary>
        private static object Dispatch(string methodName)
        {
            switch (methodName)
            {
                case "check_env_is_active":
                    return true;
                case "new_obj":
                case "create_obj":
                    return "/env/" + Guid.NewGuid().ToString("N");
                case "task_progress":
                    return new Dictionary<string, object> { { "status", -1 }, { "progress", -1 }, { "message", "" } };
                case "import_module_to_env":
                    return new Dictionary<string, object>
                    {
                        { "status", 1 },
                        { "message", new Dictionary<string, object>
                            {
                                { "zh_CN", "替代后端不加载算法模块" },
                                { "en_US", "The stand-in backend imports no module." },
                            } },
                    };
                case "get_columns": case "ba_plot_fit": case "vpc_mbma_plot": case "show_figure_in_dash":
                case "save_dash_figure": case "clear_env_figure": case "delete_figure_by_uuid":
                case "covariates_and_random_param_mat_plot": case "plot_handler":
                case "validation_factory_model_pk": case "validation_nca": case "validate_factory_model_be":
                case "validation_bql": case "validation_split":
                case "data_exploration":
                case "read_csv": case "get_unit_row": case "validate_unit_row": case "import_to_masproj":
                case "update_dtype": case "update_unit": case "get_info_from_data_id": case "check_dtype":
                case "validate_input":
                case "dravolio_version_set":
                case "fetch_params": case "get_module_name": case "new_file_dose_from_model":
                case "new_file_start_value_from_model": case "fit_rpc": case "update": case "summary_rpc":
                case "get_module_type": case "new_file_dose": case "compute": case "new_file_slope_selector_data":
                case "slope_selector_figure": case "update_slope_selector_figure_by_slope_data":
                case "nca_result_to_file": case "get_supported_structures": case "get_categorical_levels":
                case "process_bql_data": case "bql_result_to_file": case "split_data": case "split_result_to_file":
                case "get_be_crossover_study_design": case "json_serialize": case "deserialize": case "diagnostic_plot":
                case "export_vpc_results_to_csv": case "psn_bootstrap_result_handler":
                case "unit_check": case "update_json_dtypes": case "load_config": case "upgrade_masproj":
                case "copy_data_into_masproj":
                    return new Dictionary<string, object> { { "status", 0 } };
                default:
                    throw new MissingMethodException("unknown method: " + methodName);
            }
        }

        private static void Reply(Stream stream, string status, string contentType, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            Send(stream, Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType
                + "; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
            Send(stream, body);
        }

        private static void Send(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
