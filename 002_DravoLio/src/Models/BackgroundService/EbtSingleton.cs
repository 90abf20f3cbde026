/*
 * Runs the local ebt.exe helper as one process shared by the whole app. The static constructor
 * runs once on first use: it searches upward from port 5001 for a free port, publishes it to
 * Common.EbtPort and prepares the Process start info. Start launches the process, Dispose asks its
 * server over HTTP to shut down, and Port reports the chosen port to callers such as
 * BackgroundServiceManager.GetUrl. Every member works on static fields, so all instances share one
 * process.
 */
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace DravoLio.Models.BackgroundService
{
    public class EbtSingleton : IBackgroundService
    {
        private static readonly object _locker = new object();
        private static EbtSingleton _instance;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private static string _ebtName = AppDomain.CurrentDomain.BaseDirectory + "\\ebt\\ebt.exe";
        private static string _ebtArgs = "<EBT_ARGS>";
        private static string _showEbtUserConfigFIle = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\ShowBackgroundService.txt";
        private static string _showEbtPassword = "<SHOW_EBT_PASSWORD>";
        private static Int32 _ebtPort= 5001; 
        private static Process _ebtProcess;
        static EbtSingleton()
        {
            // Each taken port moves the search up by one; if 5001 and 5002 are in use, 5003 is
            // chosen.
            while (true)
            {
                if (CmdHelper.PortInUse(_ebtPort))
                    _ebtPort++;
                else
                    break;
            }
            // RealtimeProgressService reads Common.EbtPort for its RPC address, so publishing it
            // here keeps both on the same port.
            DravoLio.Utilities.Commons.Common.EbtPort = _ebtPort;
            EbtSingleton.Init();
        }

        /// <summary>
        /// Created lazily under a lock so concurrent callers get the same object.
        /// </summary>
        public static EbtSingleton Instance()
        {
            lock (_locker)
            {
                return _instance ?? (_instance = new EbtSingleton());
            }
        }

        private static void Init()
        {
            _ebtProcess = new Process();
            _ebtProcess.StartInfo.FileName = _ebtName;
            // The chosen port is passed as the last argument, after the fixed arguments.
            _ebtProcess.StartInfo.Arguments = _ebtArgs + " " + _ebtPort.ToString();
            // The window is shown only when the user config file exists and its content exactly
            // equals _showEbtPassword, with no trimming; otherwise it stays hidden.
            bool hideEbt = true;
            if (File.Exists(_showEbtUserConfigFIle))
            {
                string showEbtPassword = System.IO.File.ReadAllText(_showEbtUserConfigFIle);
                if (_showEbtPassword.Equals(showEbtPassword))
                    hideEbt = false;
            }
            _ebtProcess.StartInfo.CreateNoWindow = hideEbt;
            // CreateNoWindow takes effect only with UseShellExecute false.
            _ebtProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(_ebtName);
            _ebtProcess.StartInfo.UseShellExecute = false;
        }
        /// <summary>
        /// Launch failures, such as a missing executable, are logged rather than thrown.
        /// </summary>
        public void Start()
        {
            try
            {
                _ebtProcess.Start();
            } catch(Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }
        public void Restart()
        {
            try
            {
                _ = _instance;
            } catch(Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }
        /// <summary>
        /// POSTs to /shutdown and releases the Process only if the reply body is exactly "Server
        /// shutting down". Any other reply leaves the process object in place, and request errors
        /// are logged. Close releases the handle without killing the process.
        /// </summary>
        public void Dispose()
        {
            try
            {
                HttpWebRequest request = WebRequest.Create("http://127.0.0.1:" + _ebtPort.ToString() + "/shutdown") as HttpWebRequest;
                request.Method = "POST";
                if (new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd().Equals("Server shutting down"))
                {
                    _ebtProcess.Close();
                    _ebtProcess = null;
                }
            }
            catch(Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }
        public int Port()
        {
            return _ebtPort;
        }

    }
}
